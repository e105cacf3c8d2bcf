namespace MeetingServer.Routes
{
    /// <summary>
    /// The files tab (FileViewModel): the user's meeting files, i.e. what they uploaded in "member" mode
    /// (UploadRoutes keeps them), with their detail, rename and delete.
    /// </summary>
    public static class FileRoutes
    {
        public record IdBody(string id);
        public record RenameBody(string id, string name);

        static object Item(UploadRoutes.StoredFile f) => new
        {
            fileId = f.Id,
            fileName = f.FileName,
            fileSize = f.Size.ToString(),
            filePath = f.Url,
            createTime = f.Time.ToString("yyyy-MM-dd HH:mm:ss"),
        };

        /// <summary>The caller's own file with this id, or null.</summary>
        static UploadRoutes.StoredFile Own(HttpContext ctx, string id) =>
            id != null && UploadRoutes.Files.TryGetValue(id, out var f) && f.OwnerId == Store.Me(ctx).Id ? f : null;

        public static void Map(WebApplication app)
        {
            // Newest first; key filters by a part of the name.
            app.MapGet("/api/file/list", (HttpContext ctx, string key) =>
            {
                var me = Store.Me(ctx).Id;
                lock (Store.Lock)
                {
                    return Api.Ok(UploadRoutes.Files.Values
                        .Where(f => f.OwnerId == me && f.Mode == "member")
                        .Where(f => string.IsNullOrEmpty(key) || f.FileName.Contains(key, StringComparison.OrdinalIgnoreCase))
                        .OrderByDescending(f => f.Time)
                        .Select(Item).ToList());
                }
            }).RequireToken();

            // Any signed-in user may ask (a meeting's attendees download its files); the URL needs no token.
            app.MapGet("/api/file/detail", (string id) =>
            {
                lock (Store.Lock)
                {
                    return id != null && UploadRoutes.Files.TryGetValue(id, out var f)
                        ? Api.Ok(UploadRoutes.Detail(f)) : Api.Fail("410001", "Can't find the file");
                }
            }).RequireToken();

            app.MapPost("/api/file/rename", (HttpContext ctx, RenameBody b) =>
            {
                if (string.IsNullOrWhiteSpace(b?.id) || string.IsNullOrWhiteSpace(b.name))
                {
                    return Api.Fail("140000");
                }
                lock (Store.Lock)
                {
                    var f = Own(ctx, b.id);
                    if (f == null)
                    {
                        return Api.Fail("410001", "Can't find the file");
                    }
                    f.FileName = Path.GetFileName(b.name.Trim());
                    f.Url = f.Url[..(f.Url.LastIndexOf('/') + 1)] + Uri.EscapeDataString(f.FileName);
                    return Api.Ok(UploadRoutes.Detail(f));
                }
            }).RequireToken();

            app.MapPost("/api/file/delete", (HttpContext ctx, IdBody b) =>
            {
                lock (Store.Lock)
                {
                    var f = Own(ctx, b?.id);
                    if (f == null)
                    {
                        return Api.Fail("410001", "Can't find the file");
                    }
                    UploadRoutes.Files.Remove(f.Id);
                    try { Directory.Delete(Path.GetDirectoryName(f.DiskPath), true); } catch (IOException) { }
                    return Api.Ok(new { id = f.Id });
                }
            }).RequireToken();
        }
    }
}
