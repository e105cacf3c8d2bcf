namespace MeetingServer.Routes
{
    /// <summary>Groups of members: each has an owner (its maker) and members; every member sees it in the list.</summary>
    public static class MemberGroupRoutes
    {
        public record AddBody(string name, List<string> memberIds);
        public record SourcesBody(List<string> sources);
        public record IdBody(string id);

        /// <summary>A group as GroupInfo reads it.</summary>
        public static object Info(Group g) => new
        {
            id = g.Id,
            groupName = g.Name,
            versionNo = g.VersionNo.ToString(),
            memberCount = g.MemberIds.Count.ToString(),
            ownerId = g.OwnerId,
        };

        public static void Map(WebApplication app)
        {
            app.MapGet("/api/memberGroup/list", (HttpContext ctx) =>
            {
                lock (Store.Lock)
                {
                    var me = Store.Me(ctx);
                    return Api.Ok(Store.Groups.Values.Where(g => g.OwnerId == me.Id || g.MemberIds.Contains(me.Id)).Select(Info).ToList());
                }
            }).RequireToken();

            // The maker is a member too, whether or not memberIds names them; unknown ids are left out.
            app.MapPost("/api/memberGroup/add", (HttpContext ctx, AddBody b) =>
            {
                if (string.IsNullOrWhiteSpace(b?.name))
                {
                    return Api.Fail("140000");
                }
                lock (Store.Lock)
                {
                    var me = Store.Me(ctx);
                    var g = new Group { Id = Store.NewId(), OwnerId = me.Id, Name = b.name.Trim() };
                    g.MemberIds = (b.memberIds ?? new()).Prepend(me.Id).Distinct().Where(Store.Users.ContainsKey).ToList();
                    Store.Groups[g.Id] = g;
                    Store.GroupChanged(g);
                    return Api.Ok(Info(g));
                }
            }).RequireToken();

            app.MapPost("/api/memberGroupMember/batch/list", (HttpContext ctx, SourcesBody b) =>
            {
                if (b?.sources == null)
                {
                    return Api.Fail("140000");
                }
                lock (Store.Lock)
                {
                    var me = Store.Me(ctx);
                    return Api.Ok(b.sources.Distinct()
                        .Select(id => Store.Groups.GetValueOrDefault(id))
                        .Where(g => g != null && (g.OwnerId == me.Id || g.MemberIds.Contains(me.Id)))
                        .SelectMany(g => g.MemberIds.Select(m => new { groupId = g.Id, memberId = m }))
                        .ToList());
                }
            }).RequireToken();

            // Only the owner deletes a group.
            app.MapPost("/api/memberGroup/delete", (HttpContext ctx, IdBody b) =>
            {
                if (string.IsNullOrEmpty(b?.id))
                {
                    return Api.Fail("140000");
                }
                lock (Store.Lock)
                {
                    if (!Store.Groups.TryGetValue(b.id, out var g))
                    {
                        return Api.Fail("140001", "Group not found");
                    }
                    if (g.OwnerId != Store.Me(ctx).Id)
                    {
                        return Api.Fail("310002");
                    }
                    Store.Groups.Remove(g.Id);
                    Store.GroupChanged(g);
                    return Api.Ok(new { id = g.Id });
                }
            }).RequireToken();
        }
    }
}
