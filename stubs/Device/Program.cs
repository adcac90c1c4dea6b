// Stand-in for the phone: starts the app as Android does (manifest, [Application], launcher activity), shows each
// screen as text on standard output and takes touches, keys, the network and push messages from standard input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Firebase.Messaging;
using Plugin.Connectivity;

namespace NorreNex.Device
{
    /// <summary>
    /// Starts the app and drives it from standard input instead of a touchscreen. A background
    /// thread queues input lines, and the main loop runs one command at a time. Between commands it
    /// reads the screen every 100 ms and prints it once two reads match, or after more than 20
    /// reads that keep changing. Screen reads and actions run on the app thread through
    /// ActivityThread.Invoke. A refused command prints an error line and no screen.
    /// </summary>
    public static class Program
    {
        const int Interval = 100;

        static readonly TextWriter output = new StreamWriter(Console.OpenStandardOutput(), new UTF8Encoding(false));
        static Screen shown;

        public static void Main()
        {
            ActivityThread.Run(() =>
            {
                var application = ActivityThread.StartApplication(Assembly.Load("NorreNex"));
                ActivityThread.StartActivity(application.PackageManager.GetLaunchIntentForPackage(application.PackageName));
            });

            var commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                    commands.Add(line);
                commands.CompleteAdding();
            }) { IsBackground = true }.Start();

            // A screen is printed once it stays the same for one interval: after each command, and whenever it changes.
            string previous = null, printed = null;
            bool force = true;
            int waited = 0;
            while (true)
            {
                if (!force)
                {
                    if (commands.TryTake(out var command, Interval))
                    {
                        if (Execute(command.Trim()))
                        {
                            force = true;
                            previous = null;
                        }
                        continue;
                    }
                    if (commands.IsCompleted)
                        break;
                }
                else
                    Thread.Sleep(Interval);
                Screen screen;
                string text;
                try
                {
                    screen = ActivityThread.Invoke(() => Screen.Build());
                    text = ActivityThread.Invoke(() => screen.Format());
                }
                catch (Exception e)
                {
                    // The app may be changing its pages from another thread right now: read the screen again.
                    Console.Error.WriteLine("screen not read: " + e.Message);
                    continue;
                }
                if ((text == previous || ++waited > 20) && (force || text != printed))
                {
                    output.Write(text);
                    output.Flush();
                    printed = text;
                    shown = screen;
                    force = false;
                    waited = 0;
                }
                previous = text;
            }
            output.Flush();
            ActivityThread.Stop();
        }

        /// <summary>Runs one command; false when it was refused (an error line is printed instead of a screen).</summary>
        static bool Execute(string command)
        {
            if (command.Length == 0)
                return false;
            output.WriteLine("> " + command);
            var words = command.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string error;
            switch (words[0])
            {
                case "quit":
                    output.Flush();
                    ActivityThread.Stop();
                    Environment.Exit(0);
                    return false;
                case "back":
                    error = Run(() => shown.Back());
                    break;
                case "net" when words.Length == 2 && (words[1] == "on" || words[1] == "off"):
                    error = Run(() => { DeviceNetwork.SetConnected(words[1] == "on"); return null; });
                    break;
                case "push" when words.Length > 1:
                    var data = Push(command.Substring(4));
                    error = data == null ? "usage: push key=value ..." : Run(() => { FirebaseMessagingHost.Deliver(data); return null; });
                    break;
                case "tap" when words.Length == 2:
                case "enter" when words.Length == 2:
                case "type" when words.Length >= 2:
                    if (!int.TryParse(words[1], out var number) || shown == null || number < 1 || number > shown.Count)
                    {
                        error = "no target " + words[1];
                        break;
                    }
                    var text = words.Length == 3 ? words[2] : "";
                    error = Run(() => words[0] == "tap" ? shown.Tap(number) : words[0] == "type" ? shown.Type(number, text) : shown.Enter(number));
                    break;
                default:
                    error = "unknown command: " + command + " (tap N, type N text, enter N, back, net on|off, push key=value ..., quit)";
                    break;
            }
            if (error == null)
                return true;
            output.WriteLine("error: " + error);
            output.Flush();
            return false;
        }

        /// <summary>Runs an action of the screen on the main thread; an exception the app throws is reported and the screen shown.</summary>
        static string Run(Func<string> action)
        {
            try
            {
                return ActivityThread.Invoke(action);
            }
            catch (Exception e)
            {
                output.WriteLine("error: the app threw " + e.GetType().Name + ": " + e.Message.Replace('\n', ' '));
                Console.Error.WriteLine(e);
                return null;
            }
        }

        /// <summary>key=value pairs separated by spaces; a value may be quoted with "..." to hold spaces.</summary>
        static Dictionary<string, string> Push(string text)
        {
            var data = new Dictionary<string, string>();
            var token = new StringBuilder();
            bool quoted = false, any = false;
            foreach (var c in text + " ")
            {
                if (c == '"')
                    quoted = !quoted;
                else if (c == ' ' && !quoted)
                {
                    if (token.Length > 0)
                    {
                        var pair = token.ToString();
                        var equals = pair.IndexOf('=');
                        if (equals < 1)
                            return null;
                        data[pair.Substring(0, equals)] = pair.Substring(equals + 1);
                        any = true;
                    }
                    token.Clear();
                }
                else
                    token.Append(c);
            }
            return any && !quoted ? data : null;
        }
    }
}
