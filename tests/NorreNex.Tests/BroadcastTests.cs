/*
 * Drives a distribution list from start to end: creating it with its checks, sending to its
 * members, adding a member, paging, losing and regaining the network, then deleting it.
 */
using Xunit;

namespace NorreNex.Tests
{
    public class BroadcastTests
    {
        /// <summary>Taps the switch of a contact's cell, the line after its name.</summary>
        static void Toggle(Phone phone, string name)
        {
            var lines = phone.Screen.Split('\n').Select(l => l.Trim()).ToList();
            // The line after the name label is taken to be that contact's switch, so the row
            // layout must keep the switch right below the label.
            var next = lines[lines.FindIndex(l => l.EndsWith($"] etichetta \"{name}\"")) + 1];
            phone.Do("tap " + next.Substring(1, next.IndexOf(']') - 1));
        }

        [Fact]
        public void CreatesSendsToMembersPagesEditsAndDeletes()
        {
            using var server = new ChatServer();
            using var mario = new Phone(server.Host);
            using var giulia = new Phone(server.Host);
            using var luca = new Phone(server.Host);
            // Giulia and Luca log in and wait in their chats with Mario first, so the list's
            // messages show up there as rows that Texts and Row can read.
            giulia.Login("giulia", "giulia123");
            luca.Login("luca", "luca123");
            ChatSteps.OpenChat(giulia, "Mario Rossi");
            ChatSteps.OpenChat(luca, "Mario Rossi");
            mario.Login("mario", "mario123");

            // No contact chosen, then no name: alerts; Giulia and "Amici": a new list.
            mario.Tap("scheda \"Liste di distribuzione\"");
            mario.Tap("azione icona \"plus.png\"");
            mario.WaitFor("etichetta \"Luca Verdi\"");
            mario.Tap("azione \"Avanti\"");
            mario.WaitFor("messaggio \"Seleziona almeno un candidato\"");
            mario.Tap("pulsante \"OK\"");
            Toggle(mario, "Giulia Bianchi");
            mario.Tap("azione \"Avanti\"");
            mario.WaitFor("titolo \"Inserisci il nome\"");
            mario.Tap("azione \"Crea\"");
            mario.WaitFor("messaggio \"Inserisci il nome\"");
            mario.Tap("pulsante \"OK\"");
            mario.Type("campo \"Inserisci il nome\"", "Amici");
            mario.Tap("azione \"Crea\"");
            mario.WaitFor(s => s.Contains("scheda \"Liste di distribuzione\" (selezionata)") && s.Contains("Text=\"Amici\""));

            // Its chat sends to Giulia; a second later (see FriendChatTests), 19 more.
            mario.Tap("Text=\"Amici\"");
            mario.WaitFor("titolo \"Amici\"");
            ChatSteps.Send(mario, "prima");
            giulia.WaitFor(s => ChatSteps.Row(s, "prima").Contains("NameText=\"Mario:\""));
            Thread.Sleep(1100);
            // Each part is "p01" to "p19" padded with 'x' to 1024 characters. Joined, that makes
            // 19 * 1024 = 19456 characters, which Giulia must receive as exactly these 19 messages
            // after "prima".
            var parts = Enumerable.Range(1, 19).Select(i => $"p{i:00}".PadRight(1024, 'x')).ToArray();
            ChatSteps.Send(mario, string.Concat(parts));
            giulia.WaitFor(s => ChatSteps.Texts(s).SequenceEqual(parts.Prepend("prima")));

            // Luca added: both receive the next one, Luca only that.
            mario.Tap("azione \"Modifica\"");
            mario.WaitFor("etichetta \"Luca Verdi\"");
            Toggle(mario, "Luca Verdi");
            mario.Tap("azione \"Salva\"");
            mario.WaitFor("titolo \"Amici\"");
            ChatSteps.Send(mario, "dopo");
            giulia.WaitFor(s => ChatSteps.Texts(s).SequenceEqual(parts.Prepend("prima").Append("dopo")));
            // Luca was added after the first 20 messages, so "dopo" is the only one he gets.
            luca.WaitFor(s => ChatSteps.Texts(s).SequenceEqual(new[] { "dopo" }));
            // Back from the editing page, the list's chat shows each message once.
            mario.WaitFor(s => ChatSteps.Texts(s).SequenceEqual(parts.Prepend("prima").Append("dopo")));

            // Opened again: the latest 20, the older one on top.
            mario.Do("back");
            mario.WaitFor("Text=\"Amici\"");
            mario.Tap("Text=\"Amici\"");
            // Reopened, the chat shows 19 parts plus "dopo", which is 20 messages. "prima", the
            // 21st, comes back only through the older page.
            mario.WaitFor(s => ChatSteps.Texts(s).SequenceEqual(parts.Append("dopo")));
            mario.Tap("pulsante \"Meno recenti\"");
            mario.WaitFor(s => ChatSteps.Texts(s).SequenceEqual(parts.Prepend("prima").Append("dopo")));

            // The network lost on the list's chat: the retry dialog; back on, the app connects again.
            giulia.Do("back");
            giulia.WaitFor("Image=\"userOnPhone.png\" Text=\"Mario Rossi\"");
            mario.Do("net off");
            mario.WaitFor("messaggio \"Connessione al servizio non disponibile.\"");
            giulia.WaitFor("Image=\"userOffPhone.png\" Text=\"Mario Rossi\"");
            // Giulia sees Mario online again before he taps Riprova, so the reconnection does not
            // wait for the dialog.
            mario.Do("net on");
            giulia.WaitFor("Image=\"userOnPhone.png\" Text=\"Mario Rossi\"");
            mario.Tap("pulsante \"Riprova\"");

            mario.Tap("azione \"Elimina\"");
            mario.WaitFor("messaggio \"Vuoi cancellare questa lista di distribuzione?\"");
            mario.Tap("pulsante \"Si\"");
            // The list tab must be selected and "Amici" must be nowhere on the screen, so no row
            // or title of the list is left.
            mario.WaitFor(s => s.Contains("scheda \"Liste di distribuzione\" (selezionata)") && !s.Contains("Amici"));
        }
    }
}
