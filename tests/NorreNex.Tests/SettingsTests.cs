/*
 * Drives the settings tab on two phones logged in as the same user. Turning the push switch off on
 * one phone must change the status the other phone reads. The info and privacy cells must open
 * their pages, and logout must remove the friends from the stored list and forget the credentials.
 * TapCell taps a cell by the number Cell finds in the screen text.
 */
using Xunit;

namespace NorreNex.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void PushSwitchAppInfoPrivacyAndLogout()
        {
            var home = Directory.CreateTempSubdirectory("norrenex-").FullName;
            try
            {
                using var server = new ChatServer();
                using (var phone = new Phone(server.Host, home))
                using (var other = new Phone(server.Host))
                {
                    // The push switch shows the server's status and changes it there: the same
                    // user's other phone reads the new status when its tab shows again.
                    phone.Login("mario", "mario123");
                    other.Login("mario", "mario123");
                    phone.Tap("scheda \"Impostazioni\"");
                    other.Tap("scheda \"Impostazioni\"");
                    phone.WaitFor("interruttore acceso");
                    other.WaitFor("interruttore acceso");
                    phone.Tap("interruttore acceso");
                    phone.WaitFor("interruttore spento");
                    // Leaving the tab and opening it again is what makes the other phone read the
                    // switch status anew.
                    other.Tap("scheda \"Chat\"");
                    other.Tap("scheda \"Impostazioni\"");
                    other.WaitFor("interruttore spento");

                    TapCell(phone, "\"Informazioni sull'app\"");
                    phone.WaitFor("etichetta \"Versione: 1.0\"");
                    phone.Do("back");
                    TapCell(phone, "etichetta \"Privacy\"");
                    phone.WaitFor("web \"http://www.privacy-site.example/privacy.html\"");
                    phone.Do("back");

                    TapCell(phone, "etichetta \"Logout\"");
                    phone.WaitFor("messaggio \"Vuoi disconnettere l'account?\"");
                    phone.Tap("pulsante \"Si\"");
                    phone.WaitFor("pulsante \"Accedi\"");
                    Assert.DoesNotContain("Giulia", System.IO.File.ReadAllText(phone.File("friendsList.obj")));
                }

                // The credentials are gone: the next start is on the login page.
                using (var phone = new Phone(server.Host, home))
                    phone.WaitFor("pulsante \"Accedi\"");
            }
            finally { Directory.Delete(home, true); }
        }

        /// <summary>Taps the settings cell that holds the text.</summary>
        static void TapCell(Phone phone, string text) => phone.Do("tap " + Cell(phone.WaitFor(text), text));

        /// <summary>The number of the cell whose views hold the text.</summary>
        static int Cell(string screen, string text)
        {
            // Cell lines in the screen text start with "[n]" and no indent, and their views follow
            // on indented lines that also start with "[". Each indented match belongs to the last
            // unindented number, so "[2] ..." followed by "  [0] etichetta \"Logout\"" gives 2.
            var number = 0;
            foreach (var line in screen.Split('\n'))
            {
                var target = line.TrimStart();
                if (!target.StartsWith("[")) continue;
                if (!line.StartsWith(" ")) number = int.Parse(target.Substring(1, target.IndexOf(']') - 1));
                if (line.StartsWith(" ") && line.Contains(text)) return number;
            }
            // Assert.Fail throws; the return below exists only because the method must return an
            // int on every path.
            Assert.Fail($"no '{text}' in a cell of:\n{screen}");
            return 0;
        }
    }
}
