/*
 * Runs three starts on one home directory. The first logs in and stores credentials, and a restart
 * then goes straight to the main menu. With no server listening, the connection error page shows
 * until a server comes up on that port and Riprova is tapped.
 */
using Xunit;

namespace NorreNex.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartsOnLoginThenOnMenuAndRetriesAfterConnectionError()
        {
            var home = Directory.CreateTempSubdirectory("norrenex-").FullName;
            try
            {
                using (var server = new ChatServer())
                using (var phone = new Phone(server.Host, home))
                    phone.Login("mario", "mario123");

                // Stored credentials: straight to the main menu.
                using (var server = new ChatServer())
                using (var phone = new Phone(server.Host, home))
                    phone.WaitFor("scheda \"Contatti\"");

                // Server unreachable: the connection error page, whose Riprova starts again.
                var port = ChatServer.FreePort();
                using (var phone = new Phone(ChatServer.HostOf(port), home))
                {
                    phone.WaitFor("titolo \"Connessione assente\"");
                    // The server is started only after the error page is shown, on the very port
                    // the phone was given.
                    using var server = new ChatServer(port);
                    phone.Tap("pulsante \"Riprova\"");
                    phone.WaitFor("scheda \"Contatti\"");
                }
            }
            finally { Directory.Delete(home, true); }
        }
    }
}
