namespace MeetingServer.Routes
{
    /// <summary>The contacts tab's group rename; the address book and groups themselves are in AddressBookRoutes and MemberGroupRoutes.</summary>
    public static class ContactRoutes
    {
        public record RenameBody(string id, string name);

        public static void Map(WebApplication app)
        {
            // The owner or a member renames; every member's group version moves on.
            app.MapPost("/api/memberGroup/rename", (HttpContext ctx, RenameBody b) =>
            {
                if (string.IsNullOrEmpty(b?.id) || string.IsNullOrWhiteSpace(b.name))
                {
                    return Api.Fail("140000");
                }
                lock (Store.Lock)
                {
                    var me = Store.Me(ctx);
                    if (!Store.Groups.TryGetValue(b.id, out var g))
                    {
                        return Api.Fail("140001", "Group not found");
                    }
                    if (g.OwnerId != me.Id && !g.MemberIds.Contains(me.Id))
                    {
                        return Api.Fail("310002");
                    }
                    g.Name = b.name;
                    Store.GroupChanged(g);
                    return Api.Ok(MemberGroupRoutes.Info(g));
                }
            }).RequireToken();
        }
    }
}
