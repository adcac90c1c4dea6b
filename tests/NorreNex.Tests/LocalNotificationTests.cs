/*
 * Runs two logged-in phones on one chat server and checks which notifications one friend's
 * messages raise on another phone that is showing a different chat. It also checks where tapping
 * each kind of notification leads.
 */
using Xunit;

namespace NorreNex.Tests
{
    public class LocalNotificationTests
    {
        [Fact]
        public void AnotherFriendsMessagesNotifyAndTheirTapsOpenHisChatOrGoBack()
        {
            using var server = new ChatServer();
            using var mario = new Phone(server.Host);
            using var luca = new Phone(server.Host);
            mario.Login("mario", "mario123");
            luca.Login("luca", "luca123");
            ChatSteps.OpenChat(luca, "Mario Rossi");
            ChatSteps.OpenChat(mario, "Giulia Bianchi");

            // One message: its notification alone; from the second, a summary.
            ChatSteps.Send(luca, "uno");
            // Only the first message's notification is on screen, so the summary must not appear
            // until a second message is pending.
            Assert.DoesNotContain("riepilogo", mario.WaitFor("notifica \"Luca Verdi\" \"uno\""));
            ChatSteps.Send(luca, "due");
            mario.WaitFor(s => s.Contains("notifica \"Luca Verdi\" \"due\"")
                && s.Contains("notifica \"NorreNex\" \"due\" riepilogo \"2 nuovi messaggi\" \"Premi per visualizzare\""));

            // The summary goes back from the chat.
            mario.Tap("riepilogo");
            mario.WaitFor(s => s.Contains("titolo \"NorreNex\"") && s.Contains("scheda \"Contatti\""));

            // A message's notification opens that friend's chat.
            ChatSteps.OpenChat(mario, "Giulia Bianchi");
            ChatSteps.Send(luca, "tre");
            mario.WaitFor("notifica \"Luca Verdi\" \"tre\"");
            // Tapping a single message's notification must open Luca's chat with all three
            // messages in sending order. The chat's call action must then hand the phone a tel:
            // URI.
            mario.Tap("notifica \"Luca Verdi\" \"tre\"");
            mario.WaitFor(s => s.Contains("titolo \"Luca Verdi\"")
                && ChatSteps.Texts(s).SequenceEqual(new[] { "uno", "due", "tre" }));
            mario.Tap("azione icona \"call.png\"");
            mario.WaitFor("--- uri \"tel:+39 347 7654321\"");
        }
    }
}
