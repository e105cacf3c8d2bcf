namespace MeetingServer.Routes
{
    /// <summary>The 3D scenes: the keys a scene is opened with, and the meeting room scene styles.</summary>
    public static class SceneRoutes
    {
        /// <summary>user id to the user's member key; meeting id to the meeting's scene key. Under Store.Lock.</summary>
        static readonly Dictionary<string, string> MemberKeys = new();
        static readonly Dictionary<string, string> MeetingKeys = new();

        static readonly object[] Styles =
        {
            new { id = "1", styleName = "Standard meeting room" },
            new { id = "2", styleName = "Reception room" },
            new { id = "3", styleName = "Lecture hall" },
        };

        static string KeyFor(Dictionary<string, string> keys, string id)
        {
            if (!keys.TryGetValue(id, out var key))
            {
                key = Guid.NewGuid().ToString("N");
                keys[id] = key;
            }
            return key;
        }

        public static void Map(WebApplication app)
        {
            // type "user": the user's own scene (the 3D avatar), no meeting key; type "meeting": the scene of meeting `id`.
            app.MapGet("/api/sceneKey/detail", (HttpContext ctx, string id, string type) =>
            {
                lock (Store.Lock)
                {
                    var memberKey = KeyFor(MemberKeys, Store.Me(ctx).Id);
                    if (type == "user")
                    {
                        return Api.Ok(new { meetingKey = "", memberKey });
                    }
                    if (type != "meeting")
                    {
                        return Api.Fail("140001");
                    }
                    if (string.IsNullOrEmpty(id))
                    {
                        return Api.Fail("140000");
                    }
                    return Api.Ok(new { meetingKey = KeyFor(MeetingKeys, id), memberKey });
                }
            }).RequireToken();

            app.MapGet("/api/sceneStyle/list", () => Api.Ok(Styles)).RequireToken();
        }
    }
}
