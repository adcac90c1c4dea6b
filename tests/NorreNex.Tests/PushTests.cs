using Xunit;

namespace NorreNex.Tests
{
    public class PushTests
    {
        [Fact]
        public void ADataMessageNotifiesAndItsTapStartsTheAppOnTheChat()
        {
            using var server = new ChatServer();
            using var phone = new Phone(server.Host);
            using var giulia = new Phone(server.Host);
            phone.Login("mario", "mario123");
            giulia.Login("giulia", "giulia123");

            // From the home screen, the notification's tap starts the app on Giulia's chat.
            phone.Do("back");
            phone.WaitFor(s => s.StartsWith("home"));
            phone.Do("push sendid=2 name=\"Giulia Bianchi\" msg=Ciao");
            phone.WaitFor("notifica \"Giulia Bianchi\" \"Ciao\"");
            phone.Tap("notifica \"Giulia Bianchi\" \"Ciao\"");
            phone.WaitFor(s => s.Contains("titolo \"Giulia Bianchi\"") && s.Contains("pulsante \"Meno recenti\""));

            // The started app's connection is the only one: her next message is shown once.
            ChatSteps.OpenChat(giulia, "Mario Rossi");
            ChatSteps.Send(giulia, "eccomi");
            giulia.WaitFor(s => ChatSteps.Row(s, "eccomi").EndsWith(ChatSteps.Cyan));
            Assert.Equal(new[] { "eccomi" }, ChatSteps.Texts(phone.WaitFor("TextMessages=\"eccomi\"")));
        }
    }
}
