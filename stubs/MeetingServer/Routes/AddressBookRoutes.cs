namespace MeetingServer.Routes
{
    /// <summary>The address book, member details and the content versions that tell the client to reload.</summary>
    public static class AddressBookRoutes
    {
        public record EntryBody(string areaCode, string mobile, string nickName);
        public record BatchBody(List<string> ids, List<string> source);

        public static void Map(WebApplication app)
        {
            app.MapGet("/api/addressBook/list", (HttpContext ctx) =>
            {
                lock (Store.Lock)
                {
                    return Api.Ok(Store.Me(ctx).AddressBook.Select(e => new { friendId = e.Key, nickName = e.Value }).ToList());
                }
            }).RequireToken();

            // Adds the user with that area code and mobile; an empty nickName takes their name. Adding again renames.
            app.MapPost("/api/addressBook/add", (HttpContext ctx, EntryBody b) =>
            {
                if (string.IsNullOrEmpty(b?.mobile))
                {
                    return Api.Fail("140000");
                }
                lock (Store.Lock)
                {
                    var me = Store.Me(ctx);
                    var friend = Store.FindUser(b.areaCode, b.mobile);
                    if (friend == null)
                    {
                        return Api.Fail("130000");
                    }
                    if (friend == me)
                    {
                        return Api.Fail("140001", "You can't add yourself");
                    }
                    var nickName = string.IsNullOrEmpty(b.nickName) ? friend.Name : b.nickName;
                    SetEntry(me, friend.Id, nickName);
                    return Api.Ok(Store.Detail(friend, nickName));
                }
            }).RequireToken();

            app.MapPost("/api/addressBook/update", (HttpContext ctx, EntryBody b) =>
            {
                if (string.IsNullOrEmpty(b?.mobile) || string.IsNullOrEmpty(b.nickName))
                {
                    return Api.Fail("140000");
                }
                lock (Store.Lock)
                {
                    var me = Store.Me(ctx);
                    var friend = Store.FindUser(b.areaCode, b.mobile);
                    if (friend == null || !me.AddressBook.Any(e => e.Key == friend.Id))
                    {
                        return Api.Fail("130000");
                    }
                    SetEntry(me, friend.Id, b.nickName);
                    return Api.Ok(Store.Detail(friend, b.nickName));
                }
            }).RequireToken();

            app.MapPost("/api/addressBook/delete", (HttpContext ctx, EntryBody b) =>
            {
                if (string.IsNullOrEmpty(b?.mobile))
                {
                    return Api.Fail("140000");
                }
                lock (Store.Lock)
                {
                    var me = Store.Me(ctx);
                    var friend = Store.FindUser(b.areaCode, b.mobile);
                    if (friend == null || me.AddressBook.RemoveAll(e => e.Key == friend.Id) == 0)
                    {
                        return Api.Fail("130000");
                    }
                    me.ContactVersion++;
                    return Api.Ok(new { id = friend.Id });
                }
            }).RequireToken();

            app.MapGet("/api/member/detail", (string id) =>
            {
                if (string.IsNullOrEmpty(id))
                {
                    return Api.Fail("140000");
                }
                lock (Store.Lock)
                {
                    return Store.Users.TryGetValue(id, out var u) ? Api.Ok(Store.Detail(u)) : Api.Fail("130000");
                }
            }).RequireToken();

            // The company screens send "ids", the contact screens "source"; unknown ids are left out.
            app.MapPost("/api/member/batch/detail", (BatchBody b) =>
            {
                var ids = b?.ids ?? b?.source;
                if (ids == null)
                {
                    return Api.Fail("140000");
                }
                lock (Store.Lock)
                {
                    return Api.Ok(ids.Distinct().Where(Store.Users.ContainsKey).Select(id => Store.Detail(Store.Users[id])).ToList());
                }
            }).RequireToken();

            app.MapGet("/api/contentVersion/detail", (HttpContext ctx) =>
            {
                lock (Store.Lock)
                {
                    var me = Store.Me(ctx);
                    return Api.Ok(new { contactVersion = me.ContactVersion.ToString(), groupVersion = me.GroupVersion.ToString() });
                }
            }).RequireToken();
        }

        static void SetEntry(User me, string friendId, string nickName)
        {
            var i = me.AddressBook.FindIndex(e => e.Key == friendId);
            if (i >= 0)
            {
                me.AddressBook[i] = new(friendId, nickName);
            }
            else
            {
                me.AddressBook.Add(new(friendId, nickName));
            }
            me.ContactVersion++;
        }
    }
}
