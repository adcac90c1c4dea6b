/*
 * Checks the privacy notice shown after login: tapping it opens its policy URI, and Ok hides it. A
 * new phone started on the same home directory must not show it again.
 */
using Xunit;

namespace NorreNex.Tests
{
    public class PrivacyTests
    {
        [Fact]
        public void NoticeOpensThePolicyAndOkHidesItForGood()
        {
            var home = Directory.CreateTempSubdirectory("norrenex-").FullName;
            try
            {
                using var server = new ChatServer();
                using (var phone = new Phone(server.Host, home))
                {
                    phone.Login("mario", "mario123");
                    phone.Tap("\"Abbiamo aggiornato la nostra informativa sulla privacy\" (sottolineato)");
                    phone.WaitFor("--- uri \"http://www.privacy-info.example/privacy.html\"");
                    // Ok is the acceptance that has to last, since the second Phone below reuses
                    // this home directory.
                    phone.Tap("pulsante \"Ok\"");
                    phone.WaitFor(s => !s.Contains("Abbiamo aggiornato"));
                }

                // Accepted once: not shown again at the next start.
                using (var phone = new Phone(server.Host, home))
                    Assert.DoesNotContain("Abbiamo aggiornato", phone.WaitFor("scheda \"Chat\" (selezionata)"));
            }
            finally { Directory.Delete(home, true); }
        }
    }
}
