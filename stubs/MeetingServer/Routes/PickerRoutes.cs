namespace MeetingServer.Routes
{
    /// <summary>
    /// A group's members added and removed, and the user's meeting rooms. Each user has one free room for
    /// 5 attendees (the unpaid state), made when first listed; more rooms come only from a purchase, which
    /// the stand-in refuses (CompanyRoutes).
    /// </summary>
    public static class PickerRoutes
    {
        public const int FreeRoomScale = 5;

        public class Room
        {
            public string Id = "";
            public string OwnerId = "";
            public string Name = "";
        }

        /// <summary>Owner id to the owner's rooms; guarded by Store.Lock.</summary>
        static readonly Dictionary<string, List<Room>> Rooms = new();

        public record MembersBody(string groupId, List<string> ids);
        public record RenameBody(string roomId, string roomName);

        static List<Room> RoomsOf(User u)
        {
            if (!Rooms.TryGetValue(u.Id, out var list))
            {
                list = new List<Room> { new Room { Id = Store.NewId(), OwnerId = u.Id, Name = u.Name + " free room" } };
                Rooms[u.Id] = list;
            }
            return list;
        }

        /// <summary>A room as MeetingRoomInfo reads it; the free room has no validity dates.</summary>
        static object Info(Room r) => new
        {
            id = r.Id,
            roomName = r.Name,
            scale = FreeRoomScale.ToString(),
            availabilityDate = "",
            expiryDate = "",
        };

        /// <summary>The group when the signed-in user may change its members (its owner or a member), else the failure.</summary>
        static IResult FindGroup(HttpContext ctx, MembersBody b, out Group g)
        {
            g = null;
            if (string.IsNullOrEmpty(b?.groupId) || b.ids == null || b.ids.Count == 0)
            {
                return Api.Fail("140000");
            }
            if (!Store.Groups.TryGetValue(b.groupId, out var found))
            {
                return Api.Fail("140001", "Group not found");
            }
            var me = Store.Me(ctx);
            if (found.OwnerId != me.Id && !found.MemberIds.Contains(me.Id))
            {
                return Api.Fail("310002");
            }
            g = found;
            return null;
        }

        public static void Map(WebApplication app)
        {
            // Unknown ids and ids already in the group are left out.
            app.MapPost("/api/memberGroupMember/add", (HttpContext ctx, MembersBody b) =>
            {
                lock (Store.Lock)
                {
                    var fail = FindGroup(ctx, b, out var g);
                    if (fail != null)
                    {
                        return fail;
                    }
                    var added = b.ids.Distinct().Where(id => Store.Users.ContainsKey(id) && !g.MemberIds.Contains(id)).ToList();
                    g.MemberIds.AddRange(added);
                    Store.GroupChanged(g);
                    return Api.Ok(new { groupId = g.Id, memberCount = g.MemberIds.Count.ToString() });
                }
            }).RequireToken();

            app.MapPost("/api/memberGroupMember/batch/delete", (HttpContext ctx, MembersBody b) =>
            {
                lock (Store.Lock)
                {
                    var fail = FindGroup(ctx, b, out var g);
                    if (fail != null)
                    {
                        return fail;
                    }
                    var removed = g.MemberIds.Where(b.ids.Contains).ToList();
                    g.MemberIds.RemoveAll(removed.Contains);
                    Store.GroupChanged(g, removed);
                    return Api.Ok(new { groupId = g.Id, memberCount = g.MemberIds.Count.ToString() });
                }
            }).RequireToken();

            app.MapGet("/api/meetingRoom/list", (HttpContext ctx) =>
            {
                lock (Store.Lock)
                {
                    return Api.Ok(RoomsOf(Store.Me(ctx)).Select(Info).ToList());
                }
            }).RequireToken();

            app.MapPost("/api/meetingRoom/rename", (HttpContext ctx, RenameBody b) =>
            {
                if (string.IsNullOrEmpty(b?.roomId) || string.IsNullOrWhiteSpace(b.roomName))
                {
                    return Api.Fail("140000");
                }
                lock (Store.Lock)
                {
                    var room = RoomsOf(Store.Me(ctx)).FirstOrDefault(r => r.Id == b.roomId);
                    if (room == null)
                    {
                        return Api.Fail("350002", "Can't find the meeting room");
                    }
                    room.Name = b.roomName.Trim();
                    return Api.Ok(Info(room));
                }
            }).RequireToken();
        }
    }
}
