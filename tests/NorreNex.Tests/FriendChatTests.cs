using System.Text.RegularExpressions;
using Xunit;

namespace NorreNex.Tests
{
    /// <summary>Steps and readings of a chat screen shared by the chat, notification and list tests.</summary>
    static class ChatSteps
    {
        public const string Grey = "(colore #A8A8A8)", Cyan = "(colore #00FFEE)";

        /// <summary>Opens the chat of a contact from the Contatti tab.</summary>
        public static void OpenChat(Phone phone, string name)
        {
            phone.Tap("scheda \"Contatti\"");
            phone.WaitFor($"Text=\"{name}\"");
            phone.Tap($"Text=\"{name}\"");
            phone.WaitFor($"titolo \"{name}\"");
        }

        /// <summary>Writes the text in the chat's entry and taps Invia.</summary>
        public static void Send(Phone phone, string text)
        {
            phone.Type("campo \"\"", text);
            phone.Tap("pulsante \"Invia\"");
        }

        /// <summary>The texts of the screen's messages, top to bottom.</summary>
        public static string[] Texts(string screen) =>
            Regex.Matches(screen, "TextMessages=\"([^\"]*)\"").Select(m => m.Groups[1].Value).ToArray();

        /// <summary>The row of the message with that text, or "".</summary>
        public static string Row(string screen, string text) =>
            screen.Split('\n').FirstOrDefault(l => l.Contains($"TextMessages=\"{text}\"")) ?? "";
    }

    public class FriendChatTests
    {
        [Fact]
        public void PagesTicksReceivesSelfSentSplitsDeletesAndCalls()
        {
            using var server = new ChatServer();
            using var giulia = new Phone(server.Host);
            giulia.Login("giulia", "giulia123");
            ChatSteps.OpenChat(giulia, "Mario Rossi");

            // Blank text is not sent; to Mario, offline, one grey tick.
            ChatSteps.Send(giulia, "   ");
            ChatSteps.Send(giulia, "uno");
            giulia.WaitFor(s => ChatSteps.Texts(s).SequenceEqual(new[] { "uno" })
                && ChatSteps.Row(s, "uno").EndsWith("LiveStatus=\"✔\"" + ChatSteps.Grey));

            // A second later (the older page holds what is older than the oldest second shown),
            // text of 19 * 1024 characters goes as 19 messages.
            Thread.Sleep(1100);
            var parts = Enumerable.Range(1, 19).Select(i => $"p{i:00}".PadRight(1024, 'x')).ToArray();
            ChatSteps.Send(giulia, string.Concat(parts));
            giulia.WaitFor(s => ChatSteps.Texts(s).SequenceEqual(parts.Prepend("uno")));

            // Received by Mario online, outside the chat: two grey ticks.
            using var mario = new Phone(server.Host);
            mario.Login("mario", "mario123");
            ChatSteps.Send(giulia, "due");
            giulia.WaitFor(s => ChatSteps.Row(s, "due").EndsWith("\"✔✔\"" + ChatSteps.Grey));

            // Mario's chat: the latest 20, read, so Giulia's ticks turn cyan; older ones on top.
            ChatSteps.OpenChat(mario, "Giulia Bianchi");
            mario.WaitFor(s => ChatSteps.Texts(s).SequenceEqual(parts.Append("due")));
            giulia.WaitFor(s => s.Split('\n').Count(l => l.EndsWith("\"✔✔\"" + ChatSteps.Cyan)) == 20);
            mario.Tap("pulsante \"Meno recenti\"");
            mario.WaitFor(s => ChatSteps.Texts(s).SequenceEqual(parts.Append("due").Prepend("uno")));
            giulia.WaitFor(s => ChatSteps.Row(s, "uno").EndsWith(ChatSteps.Cyan));

            // Received in the open chat: shown and confirmed read.
            ChatSteps.Send(giulia, "tre");
            mario.WaitFor(s => ChatSteps.Row(s, "tre").Contains("NameText=\"Giulia:\""));
            giulia.WaitFor(s => ChatSteps.Row(s, "tre").EndsWith("\"✔✔\"" + ChatSteps.Cyan));

            // Sent from Giulia's other phone: in italics on this one, and only in the chat it went to.
            using (var other = new Phone(server.Host))
            {
                other.Login("giulia", "giulia123");
                ChatSteps.OpenChat(other, "Luca Verdi");
                ChatSteps.Send(other, "a Luca");
                other.Do("back");
                ChatSteps.OpenChat(other, "Mario Rossi");
                ChatSteps.Send(other, "quattro");
                var shown = giulia.WaitFor(s => ChatSteps.Row(s, "quattro").Contains("TextMessages=\"quattro\"(corsivo) "));
                Assert.DoesNotContain("a Luca", ChatSteps.Texts(shown));
            }

            giulia.Tap("azione icona \"call.png\"");
            giulia.WaitFor("--- uri \"tel:+39 333 1234567\"");

            // Deleted: the chat closes and opens again empty.
            giulia.Tap("azione \"Elimina Messaggi\"");
            giulia.WaitFor("messaggio \"Vuoi cancellare i messaggi di questa chat?\"");
            giulia.Tap("pulsante \"Si\"");
            giulia.WaitFor("scheda \"Contatti\"");
            ChatSteps.OpenChat(giulia, "Mario Rossi");
            ChatSteps.Send(giulia, "cinque");
            var screen = giulia.WaitFor(s => ChatSteps.Row(s, "cinque").EndsWith(ChatSteps.Cyan));
            Assert.Equal(new[] { "cinque" }, ChatSteps.Texts(screen));
        }
    }
}
