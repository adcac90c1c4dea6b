/*
 * Checks the Contatti tab. Friends are listed with a presence icon and their last text. Giulia's
 * row follows her logging in and out and shows her messages as they come, and a tap opens her
 * chat.
 */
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
            // Before anyone else connects, both friends are offline with an empty last text.
            mario.WaitFor(s => s.Contains("riga Image=\"userOff.png\" Text=\"Giulia Bianchi\" Text1=\"\"")
                && s.Contains("riga Image=\"userOffPhone.png\" Text=\"Luca Verdi\" Text1=\"\""));

            // Giulia's phone is disposed at the end of this block, and that is what takes her
            // offline for the check after it.
            using (var giulia = new Phone(server.Host))
            {
                giulia.Login("giulia", "giulia123");
                mario.WaitFor("Image=\"userOn.png\" Text=\"Giulia Bianchi\"");

                ChatSteps.OpenChat(giulia, "Mario Rossi");
                ChatSteps.Send(giulia, "ciao");
                // The message reaches Mario's list without him opening the chat.
                mario.WaitFor("Text=\"Giulia Bianchi\" Text1=\"ciao\"");
                // A message newer than the one already seen is shown in bold.
                ChatSteps.Send(giulia, "ci sei?");
                mario.WaitFor("Text=\"Giulia Bianchi\"(grassetto) Text1=\"ci sei?\"(grassetto)");
            }
            // Once her phone has quit, Mario's row for Giulia goes back to the offline icon.
            mario.WaitFor("Image=\"userOff.png\" Text=\"Giulia Bianchi\"");

            mario.Tap("Text=\"Giulia Bianchi\"");
            // The chat opens on Giulia's title and already holds her last message.
            mario.WaitFor(s => s.Contains("titolo \"Giulia Bianchi\"") && s.Contains("TextMessages=\"ci sei?\""));
        }
    }
}
