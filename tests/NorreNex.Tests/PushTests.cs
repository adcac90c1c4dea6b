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
            phone.Login("mario", "mario123");

            // From the home screen, the notification's tap starts the app on Giulia's chat.
            phone.Do("back");
            phone.WaitFor(s => s.StartsWith("home"));
            phone.Do("push sendid=2 name=\"Giulia Bianchi\" msg=Ciao");
            phone.WaitFor("notifica \"Giulia Bianchi\" \"Ciao\"");
            phone.Tap("notifica \"Giulia Bianchi\" \"Ciao\"");
            phone.WaitFor(s => s.Contains("titolo \"Giulia Bianchi\"") && s.Contains("pulsante \"Meno recenti\""));
        }
    }
}
