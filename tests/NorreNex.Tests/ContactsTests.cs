using Xunit;

namespace NorreNex.Tests
{
    public class ContactsTests
    {
        [Fact]
        public void ShowsFriendsWithPresenceAndNewMessagesLiveAndOpensTheChat()
        {
            using var server = new ChatServer();
            using var mario = new Phone(server.Host);
            mario.Login("mario", "mario123");
            mario.Tap("scheda \"Contatti\"");
            mario.WaitFor(s => s.Contains("riga Image=\"userOff.png\" Text=\"Giulia Bianchi\" Text1=\"\"")
                && s.Contains("riga Image=\"userOffPhone.png\" Text=\"Luca Verdi\" Text1=\"\""));

            using (var giulia = new Phone(server.Host))
            {
                giulia.Login("giulia", "giulia123");
                mario.WaitFor("Image=\"userOn.png\" Text=\"Giulia Bianchi\"");

                giulia.Tap("scheda \"Contatti\"");
                giulia.WaitFor("Text=\"Mario Rossi\"");
                giulia.Tap("Text=\"Mario Rossi\"");
                giulia.WaitFor("pulsante \"Invia\"");
                Send(giulia, "ciao");
                mario.WaitFor("Text=\"Giulia Bianchi\" Text1=\"ciao\"");
                // A message newer than the one already seen is shown in bold.
                Send(giulia, "ci sei?");
                mario.WaitFor("Text=\"Giulia Bianchi\"(grassetto) Text1=\"ci sei?\"(grassetto)");
            }
            mario.WaitFor("Image=\"userOff.png\" Text=\"Giulia Bianchi\"");

            mario.Tap("Text=\"Giulia Bianchi\"");
            mario.WaitFor(s => s.Contains("titolo \"Giulia Bianchi\"") && s.Contains("TextMessages=\"ci sei?\""));
        }

        static void Send(Phone phone, string text)
        {
            phone.Type("campo \"\"", text);
            phone.Tap("pulsante \"Invia\"");
        }
    }
}
