// Meetings of the meeting service stand-in: create, list, detail, invitation, join, delete
// (cancel or end), and the web socket that tells clients to refresh their meeting list. Meetings are held
// in the user's free room: at most PickerRoutes.FreeRoomScale (5) attendees, the creator included.
using System.Collections.Concurrent;
using System.Globalization;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;

namespace MeetingServer.Routes;

public static class MeetingRoutes
{
    const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

    sealed class Meeting
    {
        public string Id = Store.NewId();
        public string Name = "";
        public DateTime Start;
        public DateTime End;
        /// <summary>Every meeting is open: anyone with the invitation may join.</summary>
        public string IsOpen = "1";
        public string CreatorId = "";
        public List<string> MemberIds = new();
    }

    static readonly object Gate = new();
    static readonly List<Meeting> Meetings = new();
    /// <summary>Open sockets with their user's id and a lock that keeps one send at a time.</summary>
    static readonly ConcurrentDictionary<WebSocket, (string UserId, SemaphoreSlim Send)> Sockets = new();

    public static void Map(WebApplication app)
    {
        app.MapGet("/api/meeting/list", (HttpContext ctx) =>
        {
            var user = Store.Me(ctx);
            lock (Gate)
                return Api.Ok(Meetings.Where(m => m.MemberIds.Contains(user.Id)).OrderBy(m => m.Start).Select(View).ToList());
        }).RequireToken();

        app.MapGet("/api/meeting/detail", (HttpContext ctx, string id) =>
        {
            var user = Store.Me(ctx);
            lock (Gate)
            {
                var m = Meetings.FirstOrDefault(x => x.Id == id);
                if (m == null) return Api.Fail("310000", "Can't find the meeting");
                if (!m.MemberIds.Contains(user.Id)) return Api.Fail("320001", "You are not in the attendee list");
                return Api.Ok(View(m));
            }
        }).RequireToken();

        // Any signed-in user who has the invitation may read it.
        app.MapGet("/api/meeting/invitation/detail", (string id) =>
        {
            lock (Gate)
            {
                var m = Meetings.FirstOrDefault(x => x.Id == id);
                return m == null ? Api.Fail("310000", "Can't find the meeting") : Api.Ok(View(m));
            }
        }).RequireToken();

        app.MapPost("/api/meeting/add", (HttpContext ctx, AddBody body) =>
        {
            var user = Store.Me(ctx);
            if (string.IsNullOrWhiteSpace(body.meetingName) || string.IsNullOrEmpty(body.startTime) || string.IsNullOrEmpty(body.endTime))
                return Api.Fail("140000");
            if (!TryTime(body.startTime, out var start) || !TryTime(body.endTime, out var end) || end <= start)
                return Api.Fail("140001");
            var ids = new List<string> { user.Id };
            ids.AddRange((body.memberIds ?? new()).Where(i => !string.IsNullOrEmpty(i) && !ids.Contains(i)).Distinct());
            if (ids.Any(i => FindUser(i) == null)) return Api.Fail("130000");
            if (ids.Count > PickerRoutes.FreeRoomScale) return Api.Fail("350006", "Sorry, free room for 5 attendees only");
            var m = new Meeting
            {
                Name = body.meetingName.Trim(), Start = start, End = end,
                CreatorId = user.Id, MemberIds = ids,
            };
            lock (Gate) Meetings.Add(m);
            Notify(m.MemberIds);
            return Api.Ok(View(m));
        }).RequireToken();

        app.MapPost("/api/meeting/join", (HttpContext ctx, IdBody body) =>
        {
            var user = Store.Me(ctx);
            Meeting m;
            List<string> concerned;
            lock (Gate)
            {
                m = Meetings.FirstOrDefault(x => x.Id == body.id);
                if (m == null) return Api.Fail("310000", "Can't find the meeting");
                if (m.MemberIds.Contains(user.Id)) return Api.Ok(View(m));
                if (DateTime.Now >= m.End) return Api.Fail("330002", "Meeting was over");
                if (m.MemberIds.Count >= PickerRoutes.FreeRoomScale) return Api.Fail("320003", "The maximum number of attendees has reached the upper limit");
                m.MemberIds.Add(user.Id);
                concerned = m.MemberIds.ToList();
            }
            Notify(concerned);
            return Api.Ok(View(m));
        }).RequireToken();

        // The creator cancels (or ends) the meeting for all; an attendee leaves it.
        app.MapPost("/api/meeting/delete", (HttpContext ctx, IdBody body) =>
        {
            var user = Store.Me(ctx);
            List<string> concerned;
            lock (Gate)
            {
                var m = Meetings.FirstOrDefault(x => x.Id == body.id);
                if (m == null) return Api.Fail("310000", "Can't find the meeting");
                if (!m.MemberIds.Contains(user.Id)) return Api.Fail("310002");
                concerned = m.MemberIds.ToList();
                if (m.CreatorId == user.Id) Meetings.Remove(m);
                else m.MemberIds.Remove(user.Id);
            }
            Notify(concerned);
            return Api.Ok(null);
        }).RequireToken();

        // ws://host/api/meeting/socket?token=...: receives {"type":"refreshMeetings"} on each
        // change of one of the user's meetings.
        app.Map("/api/meeting/socket", async (HttpContext ctx) =>
        {
            var user = UserByToken(ctx.Request.Query["token"].ToString());
            if (!ctx.WebSockets.IsWebSocketRequest || user == null)
            {
                ctx.Response.StatusCode = 400;
                return;
            }
            using var socket = await ctx.WebSockets.AcceptWebSocketAsync();
            Sockets[socket] = (user.Id, new SemaphoreSlim(1));
            var buffer = new byte[1024];
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    var r = await socket.ReceiveAsync(buffer, ctx.RequestAborted);
                    if (r.MessageType == WebSocketMessageType.Close) break;
                }
            }
            catch { }
            finally { Sockets.TryRemove(socket, out _); }
        });
    }

    public sealed record AddBody(string meetingName, string startTime, string endTime, List<string> memberIds);
    public sealed record IdBody(string id);

    static User FindUser(string id)
    {
        lock (Store.Lock) return Store.Users.GetValueOrDefault(id);
    }

    static User UserByToken(string token)
    {
        lock (Store.Lock) return Store.Tokens.TryGetValue(token, out var id) ? Store.Users.GetValueOrDefault(id) : null;
    }

    static bool TryTime(string s, out DateTime t) =>
        DateTime.TryParseExact(s, TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out t);

    static string Status(Meeting m) => DateTime.Now < m.Start ? "0" : DateTime.Now < m.End ? "1" : "2";

    static object View(Meeting m) => new
    {
        id = m.Id,
        meetingName = m.Name,
        meetingStatus = Status(m),
        meetingStartTime = m.Start.ToString(TimeFormat),
        meetingEndTime = m.End.ToString(TimeFormat),
        isOpen = m.IsOpen,
        creatorID = m.CreatorId,
        creatorName = FindUser(m.CreatorId)?.Name,
        participants = m.MemberIds.Select(i => new { memberID = i, nickName = FindUser(i)?.Name, headImg = FindUser(i)?.HeadImg }).ToList(),
    };

    static void Notify(IEnumerable<string> userIds)
    {
        var ids = userIds.ToHashSet();
        var message = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new { type = "refreshMeetings" }));
        foreach (var (socket, entry) in Sockets)
        {
            if (!ids.Contains(entry.UserId) || socket.State != WebSocketState.Open) continue;
            _ = SendAsync(socket, entry.Send, message);
        }
    }

    static async Task SendAsync(WebSocket socket, SemaphoreSlim send, byte[] message)
    {
        await send.WaitAsync();
        try
        {
            await socket.SendAsync(message, WebSocketMessageType.Text, true, CancellationToken.None);
        }
        catch { Sockets.TryRemove(socket, out _); }
        finally { send.Release(); }
    }
}
