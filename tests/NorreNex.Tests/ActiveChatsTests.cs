/*
 * Checks the Chat tab. Right after login it lists no chats. After one message to each of two
 * friends, sent a second apart, it lists both with their last text and the newer chat on top.
 * Tapping a row opens that chat.
 */
using Xunit;

namespace NorreNex.Tests
{
    public class ActiveChatsTests
    {
        [Fact]
        public void ListsTheChatsWithMessagesNewestFirstAndOpensOne()
        {
            using var server = new ChatServer();
            using var phone = new Phone(server.Host);
            phone.Login("mario", "mario123");
            phone.Tap("pulsante \"Ok\"");
            // WaitFor returns the first screen on which the Ok button is gone, and that screen
            // must hold no chat row yet.
            Assert.DoesNotContain("riga", phone.WaitFor(s => !s.Contains("pulsante \"Ok\"")));

            Write(phone, "Luca Verdi", "prima");
            Thread.Sleep(1100); // the times of the last messages are in seconds
            Write(phone, "Giulia Bianchi", "seconda");

            phone.Tap("scheda \"Chat\"");
            var chats = phone.WaitFor(s => s.Contains("Text=\"Luca Verdi\" Text1=\"prima\"") && s.Contains("Text=\"Giulia Bianchi\" Text1=\"seconda\""));
            // IndexOf gives where each name first appears. Giulia, written to second, must come
            // before Luca, and the screen is the failure message.
            Assert.True(chats.IndexOf("Giulia Bianchi") < chats.IndexOf("Luca Verdi"), chats);

            phone.Tap("Text=\"Luca Verdi\"");
            phone.WaitFor(s => s.Contains("titolo \"Luca Verdi\"") && s.Contains("TextMessages=\"prima\""));
        }

        static void Write(Phone phone, string friend, string text)
        {
            ChatSteps.OpenChat(phone, friend);
            ChatSteps.Send(phone, text);
            // Going back only once the sent text is shown ensures each chat holds its message
            // before the next chat is opened.
            phone.WaitFor($"TextMessages=\"{text}\"");
            phone.Do("back");
        }
    }
}
