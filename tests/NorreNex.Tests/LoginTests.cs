/*
 * Checks the login flow on a phone whose storage lives in its own directory. Wrong passwords raise
 * a dialog, and the right one syncs the friend and broadcast lists into files there. A second
 * phone started on the same directory then opens straight on the main menu.
 */
using Xunit;

namespace NorreNex.Tests
{
    public class LoginTests
    {
        [Fact]
        public void RefusesAWrongPasswordThenSyncsAndKeepsTheRightOne()
        {
            // The temporary directory is shared by both Phone instances, so saved files and stored
            // credentials carry across from the first to the second; the finally block deletes it
            // whatever the outcome.
            var home = Directory.CreateTempSubdirectory("norrenex-").FullName;
            try
            {
                using var server = new ChatServer();
                using (var phone = new Phone(server.Host, home))
                {
                    phone.WaitFor("pulsante \"Accedi\"");
                    // Two rounds show that after a refusal the dialog can be dismissed and the
                    // form used again.
                    for (int i = 0; i < 2; i++)
                    {
                        phone.Type("campo \"Login\"", "mario");
                        phone.Type("campo \"Password\"", "sbagliata");
                        phone.Tap("pulsante \"Accedi\"");
                        phone.WaitFor("dialogo \"Login non riuscito\"");
                        phone.Tap("pulsante \"Ok\"");
                    }
                    // The server did answer: no alert once the connection's 20 s timeout has passed.
                    Thread.Sleep(21000);
                    Assert.DoesNotContain("Connessione al servizio non disponibile", phone.Screen);

                    phone.Login("mario", "mario123");
                    phone.Tap("scheda \"Contatti\"");
                    phone.WaitFor(s => s.Contains("Text=\"Giulia Bianchi\"") && s.Contains("Text=\"Luca Verdi\""));
                    Assert.Contains("Giulia Bianchi", System.IO.File.ReadAllText(phone.File("friendsList.obj")));
                    Assert.True(System.IO.File.Exists(phone.File("broadcastsList.obj")));
                }

                // The credentials were kept: the next start goes straight to the main menu.
                using (var phone = new Phone(server.Host, home))
                    phone.WaitFor("scheda \"Contatti\"");
            }
            finally { Directory.Delete(home, true); }
        }
    }
}
