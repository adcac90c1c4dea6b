// Stand-in for the NorreNex chat server: one WebSocket on "/" speaking the JSON protocol of
// src/WebSockets/WebSocketWrapper.cs, with the users of users.json and everything else in memory.
using System.Net.WebSockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Channels;

// Each WebSocket request gets its own Connection. A writer task sends that connection's queued
// replies in order. The read loop joins frames until EndOfMessage and then runs Handle on the
// whole JSON text under the single gate lock, so handlers never run at the same time. A request
// code ending in _C is answered with the same code ending in _R, and a refused request gets res 2.
// When the socket closes or fails, the connection is detached, which can send an offline notice to
// its friends, and its queue is drained before the close is answered.
var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();
var server = new ChatServer(Path.Combine(AppContext.BaseDirectory, "users.json"));

app.UseWebSockets();
app.Map("/", async context =>
{
    if (!context.WebSockets.IsWebSocketRequest)
    {
        context.Response.StatusCode = 400;
        return;
    }
    using var socket = await context.WebSockets.AcceptWebSocketAsync();
    await server.Serve(socket);
});
app.Run();

/// <summary>
/// A user of users.json; Friends holds userids.
/// </summary>
class Account
{
    public string User { get; set; }
    public string Password { get; set; }
    public string UserId { get; set; }
    public string Name { get; set; }
    public string Nick { get; set; }
    public string Phone { get; set; }
    public List<string> Friends { get; set; } = new List<string>();
}

/// <summary>
/// A message between two users, or (with Parts) one entry of a broadcast list's history, whose
/// status is the lowest status of the messages it was sent as.
/// </summary>
class Msg
{
    public long Id;
    public string From, To, Text;
    public long Time;
    public int Status = 1;
    public List<Msg> Parts;

    public object Json() => new
    {
        msg = Text,
        recvid = To,
        status = Parts is { Count: > 0 } ? Parts.Min(p => p.Status) : Status,
        msgid = Id.ToString(),
        time = Time
    };
}

class BroadcastList
{
    public int Id;
    public string Owner, Name, Users;
    public long Time;
    public List<Msg> History = new List<Msg>();
}

/// <summary>
/// One open WebSocket; replies are queued and written in order by a single writer.
/// </summary>
class Connection
{
    public Account User;
    public string AuthId;
    public readonly Channel<string> Out = Channel.CreateUnbounded<string>(new UnboundedChannelOptions { SingleReader = true });

    private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public void Send(object reply) => Out.Writer.TryWrite(JsonSerializer.Serialize(reply, Options));
}

class ChatServer
{
    private const int PAGE = 20;

    private readonly object gate = new object();
    private readonly Dictionary<string, Account> accounts;
    private readonly List<Connection> connections = new List<Connection>();
    private readonly List<Msg> messages = new List<Msg>();
    private readonly List<BroadcastList> lists = new List<BroadcastList>();
    private readonly Dictionary<string, object> pushRegistrations = new Dictionary<string, object>();
    private readonly HashSet<string> pushDisabled = new HashSet<string>();
    private long lastMessageId;
    private int lastListId;

    public ChatServer(string usersFile)
    {
        var users = JsonSerializer.Deserialize<List<Account>>(File.ReadAllText(usersFile), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        accounts = users.ToDictionary(a => a.UserId);
    }

    public async Task Serve(WebSocket socket)
    {
        var conn = new Connection();
        var writer = Task.Run(async () =>
        {
            try
            {
                await foreach (var text in conn.Out.Reader.ReadAllAsync())
                    await socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);
            }
            catch (WebSocketException) { }
            catch (OperationCanceledException) { }
        });

        var buffer = new byte[8192];
        var received = new MemoryStream();
        try
        {
            while (true)
            {
                var result = await socket.ReceiveAsync(buffer, CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close)
                    break;
                received.Write(buffer, 0, result.Count);
                if (!result.EndOfMessage)
                    continue;
                var text = Encoding.UTF8.GetString(received.ToArray());
                received.SetLength(0);
                lock (gate)
                    Handle(conn, text);
            }
        }
        catch (WebSocketException) { }
        catch (OperationCanceledException) { }
        finally
        {
            lock (gate)
                Detach(conn);
            conn.Out.Writer.TryComplete();
            await writer;
        }

        if (socket.State == WebSocketState.CloseReceived)
        {
            try { await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); }
            catch (WebSocketException) { }
        }
    }

    private void Handle(Connection conn, string text)
    {
        JsonDocument doc;
        try
        {
            doc = JsonDocument.Parse(text);
        }
        catch (JsonException)
        {
            return;
        }
        using var _ = doc;
        var req = doc.RootElement;
        var code = req.ValueKind == JsonValueKind.Object ? Str(req, "code") : null;
        if (code == null)
            return;

        // RMSG_R is the client's confirmation of a message; its answer travels as SMSG_R.
        var replyCode = code == "RMSG_R" ? "SMSG_R" : code.EndsWith("_C") ? code[..^2] + "_R" : null;
        if (replyCode == null)
            return;

        bool ok;
        if (code == "REG_C")
            ok = Register(conn, req);
        else if (conn.User == null || Str(req, "authid") != conn.AuthId)
            ok = false;
        else
            ok = code switch
            {
                "SYNC_C" => Sync(conn),
                "GETBRO_C" => GetBroadcastLists(conn),
                "SUB_C" => Subscribe(conn, req),
                "SMSG_C" => SendMessage(conn, req),
                "RMSG_R" => ConfirmMessage(conn, req),
                "GETMEX_C" or "GETM_C" => GetMessages(conn, req, replyCode),
                "SMSGBL_C" => SendBroadcastMessage(conn, req),
                "GETBROM_C" => GetBroadcastMessages(conn, req),
                "NEWBRO_C" => NewBroadcastList(conn, req),
                "UPDBRO_C" => UpdateBroadcastList(conn, req),
                "DELBRO_C" => DeleteBroadcastList(conn, req),
                "DELMSGS_C" => DeleteChat(conn, req),
                "HNDSRV_C" => HandleService(conn, req),
                _ => false
            };

        if (!ok)
            conn.Send(new { code = replyCode, res = 2 });
    }

    private bool Register(Connection conn, JsonElement req)
    {
        var user = Str(req, "user");
        var account = accounts.Values.FirstOrDefault(a => a.User == user && a.Password == Str(req, "passwd"));
        if (user == null || account == null)
            return false;

        Detach(conn);
        conn.User = account;
        conn.AuthId = Guid.NewGuid().ToString("N");
        connections.Add(conn);
        conn.Send(new { code = "REG_R", res = 1, authid = conn.AuthId });
        if (connections.Count(c => c.User == account) == 1)
            NotifyFriends(account, true);
        return true;
    }

    private void Detach(Connection conn)
    {
        if (conn.User == null)
            return;
        var account = conn.User;
        connections.Remove(conn);
        conn.User = null;
        conn.AuthId = null;
        if (!IsOnline(account))
            NotifyFriends(account, false);
    }

    private void NotifyFriends(Account account, bool online)
    {
        foreach (var c in connections.Where(c => account.Friends.Contains(c.User.UserId)))
            c.Send(new { code = "UPD_C", res = 1, userid = account.UserId, nick = account.Nick, online });
    }

    private bool Sync(Connection conn)
    {
        var me = conn.User.UserId;
        var friendsList = conn.User.Friends.Where(accounts.ContainsKey).Select(id =>
        {
            var friend = accounts[id];
            var last = Conversation(me, id).LastOrDefault();
            return new
            {
                userid = friend.UserId,
                name = friend.Name,
                nick = friend.Nick,
                phone = friend.Phone ?? "",
                online = IsOnline(friend),
                lastmsg = last?.Text ?? "",
                lasttimestamp = (int)(last?.Time ?? 0)
            };
        }).ToArray();
        conn.Send(new { code = "SYNC_R", res = 1, friendsList });
        return true;
    }

    private bool GetBroadcastLists(Connection conn)
    {
        var broadcastList = lists.Where(l => l.Owner == conn.User.UserId)
            .Select(l => new { id = l.Id, name = l.Name, usersList = l.Users, time = (int)l.Time }).ToArray();
        conn.Send(new { code = "GETBRO_R", res = 1, broadcastList });
        return true;
    }

    private bool Subscribe(Connection conn, JsonElement req)
    {
        var token = Str(req, "nRegistrationId");
        if (token != null)
            pushRegistrations[token] = new
            {
                userid = conn.User.UserId,
                appId = Str(req, "appId"),
                os = Int(req, "os"),
                version = Str(req, "version")
            };
        conn.Send(new { code = "SUB_R", res = 1 });
        return true;
    }

    private bool SendMessage(Connection conn, JsonElement req)
    {
        var recid = Str(req, "recid");
        var text = Str(req, "message");
        if (!IsFriend(conn.User, recid) || text == null)
            return false;
        Deliver(conn, recid, text);
        return true;
    }

    /// <summary>
    /// Stores a message and tells the sender (SMSG_R), the recipient's connections (RMSG_C) and
    /// the sender's other connections (MYSEL_C, sendid being the conversation partner).
    /// </summary>
    private Msg Deliver(Connection conn, string recid, string text)
    {
        var me = conn.User.UserId;
        var msg = new Msg { Id = ++lastMessageId, From = me, To = recid, Text = text, Time = Now() };
        messages.Add(msg);
        var msgid = msg.Id.ToString();

        conn.Send(new { code = "SMSG_R", res = 1, msgid, status = msg.Status, time = msg.Time });
        foreach (var c in connections.Where(c => c.User.UserId == recid))
            c.Send(new { code = "RMSG_C", res = 1, msg = text, msgid, sendid = me, time = msg.Time });
        foreach (var c in connections.Where(c => c.User == conn.User && c != conn))
            c.Send(new { code = "MYSEL_C", res = 1, msg = text, msgid, sendid = recid, time = msg.Time });
        return msg;
    }

    private bool ConfirmMessage(Connection conn, JsonElement req)
    {
        var msgid = Str(req, "msgid");
        var status = Int(req, "status");
        var msg = messages.FirstOrDefault(m => m.Id.ToString() == msgid);
        if (msg == null || msg.To != conn.User.UserId || status is not (>= 1 and <= 3))
            return false;

        if (status > msg.Status)
        {
            msg.Status = status.Value;
            foreach (var c in connections.Where(c => c.User.UserId == msg.From))
                c.Send(new { code = "SMSG_R", res = 1, msgid, status = msg.Status, time = msg.Time });
        }
        return true;
    }

    private bool GetMessages(Connection conn, JsonElement req, string replyCode)
    {
        var recid = Str(req, "recid");
        var before = Int(req, "timestampidmsg");
        if (!IsFriend(conn.User, recid) || before == null)
            return false;
        conn.Send(new { code = replyCode, res = 1, messages = Page(Conversation(conn.User.UserId, recid), before.Value) });
        return true;
    }

    private bool SendBroadcastMessage(Connection conn, JsonElement req)
    {
        var list = OwnList(conn, req);
        var recipients = Recipients(conn.User, Str(req, "recidsList"));
        var text = Str(req, "message");
        if (list == null || recipients == null || text == null)
            return false;

        var entry = new Msg { Id = ++lastMessageId, From = conn.User.UserId, To = string.Join(";", recipients), Text = text, Time = Now(), Parts = new List<Msg>() };
        foreach (var recid in recipients)
            entry.Parts.Add(Deliver(conn, recid, text));
        list.History.Add(entry);
        list.Time = entry.Time;
        return true;
    }

    private bool GetBroadcastMessages(Connection conn, JsonElement req)
    {
        var list = OwnList(conn, req);
        var before = Int(req, "timestampidmsg");
        if (list == null || before == null)
            return false;
        conn.Send(new { code = "GETBROM_R", res = 1, messages = Page(list.History, before.Value) });
        return true;
    }

    private bool NewBroadcastList(Connection conn, JsonElement req)
    {
        var name = Str(req, "ListName");
        var recipients = Recipients(conn.User, Str(req, "usersList"));
        if (name == null || recipients == null)
            return false;
        var list = new BroadcastList { Id = ++lastListId, Owner = conn.User.UserId, Name = name, Users = string.Join(";", recipients) };
        lists.Add(list);
        conn.Send(new { code = "NEWBRO_R", res = 1, blid = list.Id });
        return true;
    }

    private bool UpdateBroadcastList(Connection conn, JsonElement req)
    {
        var list = OwnList(conn, req);
        var name = Str(req, "ListName");
        var recipients = Recipients(conn.User, Str(req, "usersList"));
        if (list == null || name == null || recipients == null)
            return false;
        list.Name = name;
        list.Users = string.Join(";", recipients);
        conn.Send(new { code = "UPDBRO_R", res = 1 });
        return true;
    }

    private bool DeleteBroadcastList(Connection conn, JsonElement req)
    {
        var list = OwnList(conn, req);
        if (list == null)
            return false;
        lists.Remove(list);
        conn.Send(new { code = "DELBRO_R", res = 1 });
        return true;
    }

    private bool DeleteChat(Connection conn, JsonElement req)
    {
        var recid = Str(req, "recid");
        if (!IsFriend(conn.User, recid))
            return false;
        var conversation = Conversation(conn.User.UserId, recid).ToHashSet();
        messages.RemoveAll(conversation.Contains);
        conn.Send(new { code = "DELMSGS_R", res = 1 });
        return true;
    }

    private bool HandleService(Connection conn, JsonElement req)
    {
        var me = conn.User.UserId;
        switch (Int(req, "msg"))
        {
            case 0: pushDisabled.Add(me); break;
            case 1: pushDisabled.Remove(me); break;
            case 2: break;
            default: return false;
        }
        conn.Send(new { code = "HNDSRV_R", res = 1, mode = pushDisabled.Contains(me) ? 0 : 1 });
        return true;
    }

    private IEnumerable<Msg> Conversation(string a, string b) =>
        messages.Where(m => (m.From == a && m.To == b) || (m.From == b && m.To == a));

    /// <summary>
    /// One page, newest first: the newest messages for 0, else those strictly older than before.
    /// </summary>
    private static object[] Page(IEnumerable<Msg> all, long before) =>
        all.Where(m => before == 0 || m.Time < before)
            .OrderByDescending(m => m.Time).ThenByDescending(m => m.Id)
            .Take(PAGE).Select(m => m.Json()).ToArray();

    private BroadcastList OwnList(Connection conn, JsonElement req)
    {
        var id = Int(req, "idlist");
        return lists.FirstOrDefault(l => l.Id == id && l.Owner == conn.User.UserId);
    }

    /// <summary>
    /// The userids of a ';'-joined list, or null when one of them is not a friend.
    /// </summary>
    private static string[] Recipients(Account account, string usersList)
    {
        var ids = usersList?.Split(';', StringSplitOptions.RemoveEmptyEntries);
        return ids != null && ids.All(id => IsFriend(account, id)) ? ids : null;
    }

    private static bool IsFriend(Account account, string userid) => userid != null && account.Friends.Contains(userid);

    private bool IsOnline(Account account) => connections.Any(c => c.User == account);

    private static long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    private static string Str(JsonElement e, string name) =>
        e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

    private static int? Int(JsonElement e, string name) =>
        e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out var i) ? i : null;
}
