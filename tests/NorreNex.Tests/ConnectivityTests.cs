/*
 * Checks losing the network. The phone that goes offline shows a dialog with Riprova and Annulla,
 * and the other phone's contact list marks it offline and then online again. Messages sent while a
 * chat was cut off are loaded on return without duplicates.
 */
using Xunit;

namespace NorreNex.Tests
{
    public class ConnectivityTests
    {
        [Fact]
        public void NetworkOffClosesAndOffersRetryNetworkOnConnectsAgain()
        {
            using var server = new ChatServer();
            using var mario = new Phone(server.Host);
            using var giulia = new Phone(server.Host);
            mario.Login("mario", "mario123");
            giulia.Login("giulia", "giulia123");
            mario.Tap("scheda \"Contatti\"");
            giulia.Tap("scheda \"Contatti\"");
            giulia.WaitFor("Image=\"userOnPhone.png\" Text=\"Mario Rossi\"");

            mario.Do("net off");
            mario.WaitFor(s => s.Contains("messaggio \"Connessione al servizio non disponibile.\"")
                && s.Contains("pulsante \"Riprova\"") && s.Contains("pulsante \"Annulla\""));
            // Giulia's contact row for Mario switches to the offline icon once his connection is
            // gone.
            giulia.WaitFor("Image=\"userOffPhone.png\" Text=\"Mario Rossi\"");

            mario.Do("net on");
            giulia.WaitFor("Image=\"userOnPhone.png\" Text=\"Mario Rossi\"");
            ChatSteps.OpenChat(giulia, "Mario Rossi");
            ChatSteps.Send(giulia, "sei tornato");
            // Mario, on his contact list, sees Giulia's message as her row's last text.
            mario.WaitFor("Text=\"Giulia Bianchi\" Text1=\"sei tornato\"");

            // Lost and back in an open chat: it loads again what came meanwhile, each message once.
            giulia.Do("net off");
            mario.WaitFor("Image=\"userOff.png\" Text=\"Giulia Bianchi\"");
            mario.Tap("pulsante \"Riprova\"");
            ChatSteps.OpenChat(mario, "Giulia Bianchi");
            ChatSteps.Send(mario, "mentre eri via");
            giulia.Do("net on");
            // Giulia's chat with Mario had been open since before she went offline.
            var screen = giulia.WaitFor("TextMessages=\"mentre eri via\"");
            // An exact comparison, so "sei tornato" must not appear twice after the reload, and
            // the message sent meanwhile must come after it.
            Assert.Equal(new[] { "sei tornato", "mentre eri via" }, ChatSteps.Texts(screen));
        }
    }
}
