using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace NorreNex.Tests
{
    /// <summary>Paths of the built programs, in the configuration these tests were built in.</summary>
    static class Built
    {
        static readonly string config = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
        static readonly string root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
        public static string Dll(string project, string assembly) =>
            Path.Combine(root, "stubs", project, "bin", config, "net10.0", assembly + ".dll");
    }

    /// <summary>The chat server replacement on a free loopback port.</summary>
    sealed class ChatServer : IDisposable
    {
        Process process;
        public int Port { get; private set; }
        public string Host => HostOf(Port);

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static string HostOf(int port) => $"ws://127.0.0.1:{port}/";

        public ChatServer(int port = 0)
        {
            // A free port can be taken by another connection before the server binds it; the
            // server then exits at once, and it starts again on another free port.
            while (!Start(port == 0 ? FreePort() : port, port == 0))
                process.Dispose();
        }

        bool Start(int port, bool anotherPort)
        {
            Port = port;
            process = Process.Start(new ProcessStartInfo("dotnet", $"\"{Built.Dll("ChatServer", "NorreNex.ChatServer")}\" --urls http://127.0.0.1:{Port}")
            { RedirectStandardOutput = true, RedirectStandardError = true });
            process.OutputDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            var until = DateTime.Now.AddSeconds(30);
            while (true)
            {
                try { using var client = new TcpClient("127.0.0.1", Port); return true; }
                catch (SocketException) when (DateTime.Now < until && !process.HasExited) { Thread.Sleep(100); }
                catch (SocketException) when (anotherPort && process.HasExited) { return false; }
            }
        }

        public void Dispose()
        {
            // Gone before the port is free for the next server.
            try { process.Kill(true); process.WaitForExit(); } catch (InvalidOperationException) { }
            process.Dispose();
        }
    }

    /// <summary>
    /// One phone: the device stand-in as a child process with a personal folder of its own, driven
    /// through its commands and read through the screens it prints.
    /// </summary>
    sealed class Phone : IDisposable
    {
        readonly Process process;
        readonly List<string> screens = new List<string>();
        readonly StringBuilder block = new StringBuilder();
        readonly bool ownHome;
        public string Home { get; }

        public Phone(string host, string home = null)
        {
            ownHome = home == null;
            Home = home ?? Directory.CreateTempSubdirectory("norrenex-").FullName;
            var info = new ProcessStartInfo("dotnet", $"\"{Built.Dll("Device", "NorreNex.Device")}\"")
            { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, StandardOutputEncoding = Encoding.UTF8 };
            info.Environment["HOME"] = Home;
            info.Environment["NORRENEX_WEBSOCKET_HOST"] = host;
            process = Process.Start(info);
            process.StandardInput.AutoFlush = true;
            process.OutputDataReceived += (s, e) => Read(e.Data);
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        void Read(string line)
        {
            if (line == null) return;
            lock (screens)
            {
                if (line == "=== schermo") block.Clear();
                else if (line == "=== fine") { screens.Add(block.ToString()); Monitor.PulseAll(screens); }
                else block.AppendLine(line);
            }
        }

        /// <summary>The last screen printed.</summary>
        public string Screen { get { lock (screens) return screens.Count == 0 ? "" : screens[^1]; } }

        /// <summary>Waits until a screen printed from now on (or the current one) satisfies the test.</summary>
        public string WaitFor(Func<string, bool> test, int seconds = 20)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            lock (screens)
            {
                var seen = Math.Max(0, screens.Count - 1);
                while (true)
                {
                    for (; seen < screens.Count; seen++)
                        if (test(screens[seen])) return screens[seen];
                    var left = until - DateTime.Now;
                    if (left <= TimeSpan.Zero || process.HasExited)
                        Assert.Fail("not shown in time; last screen:\n" + (screens.Count == 0 ? "" : screens[^1]));
                    Monitor.Wait(screens, left);
                }
            }
        }

        public string WaitFor(string text, int seconds = 20) => WaitFor(s => s.Contains(text), seconds);

        /// <summary>Sends a command and returns the screen printed after it.</summary>
        public string Do(string command)
        {
            int before;
            lock (screens) before = screens.Count;
            process.StandardInput.WriteLine(command);
            lock (screens)
            {
                var until = DateTime.Now.AddSeconds(20);
                while (screens.Count == before)
                {
                    var left = until - DateTime.Now;
                    if (left <= TimeSpan.Zero || process.HasExited) Assert.Fail($"no screen after '{command}'");
                    Monitor.Wait(screens, left);
                }
                return screens[^1];
            }
        }

        /// <summary>The number of the first target of the last screen whose line holds the text.</summary>
        public int Target(string text)
        {
            foreach (var line in Screen.Split('\n').Select(l => l.TrimStart()))
                if (line.StartsWith("[") && line.Contains(text))
                    return int.Parse(line.Substring(1, line.IndexOf(']') - 1));
            Assert.Fail($"no target '{text}' on:\n{Screen}");
            return 0;
        }

        public string Tap(string text) => Do("tap " + Target(text));
        public string Type(string text, string value) => Do($"type {Target(text)} {value}");

        /// <summary>Waits for the login page and logs in.</summary>
        public string Login(string user, string password)
        {
            WaitFor("pulsante \"Accedi\"");
            Type("campo \"Login\"", user);
            Type("campo \"Password\"", password);
            Tap("pulsante \"Accedi\"");
            return WaitFor("scheda \"Contatti\"");
        }

        /// <summary>A file of the app's personal folder.</summary>
        public string File(string name) => Path.Combine(Home, "Documents", name);

        public void Dispose()
        {
            try { process.StandardInput.WriteLine("quit"); process.WaitForExit(3000); } catch (IOException) { }
            try { process.Kill(true); } catch (InvalidOperationException) { }
            process.Dispose();
            if (ownHome)
                try { Directory.Delete(Home, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }
}
