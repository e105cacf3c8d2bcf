namespace MeetingServer.Routes
{
    /// <summary>
    /// Uploads (UploadDownload: POST /api/file/upload?mode=normal|headImg|logo|member, multipart field "file"),
    /// kept on disk in a temp folder and served back, without a token, at the filePath URL they answer with.
    /// </summary>
    public static class UploadRoutes
    {
        public class StoredFile
        {
            public string Id = "";
            public string FileName = "";
            public string Mode = "";
            public string OwnerId = "";
            public long Size;
            public DateTime Time;
            /// <summary>Where it lies on disk.</summary>
            public string DiskPath = "";
            /// <summary>Absolute URL it is served at.</summary>
            public string Url = "";
        }

        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "MeetingServer-files-" + Environment.ProcessId);

        /// <summary>Every upload by id (take Store.Lock).</summary>
        public static readonly Dictionary<string, StoredFile> Files = new();

        /// <summary>The upload as FileDetail reads it.</summary>
        public static object Detail(StoredFile f) => new
        {
            id = f.Id,
            fileName = f.FileName,
            filePath = f.Url,
            fileSize = f.Size.ToString(),
            mode = f.Mode,
            createTime = f.Time.ToString("yyyy-MM-dd HH:mm:ss"),
        };

        public static void Map(WebApplication app)
        {
            app.MapPost("/api/file/upload", async (HttpContext ctx, string mode) =>
            {
                var file = ctx.Request.HasFormContentType ? (await ctx.Request.ReadFormAsync()).Files["file"] : null;
                if (file == null)
                {
                    return Api.Fail("410004");
                }
                var f = new StoredFile
                {
                    Id = Store.NewId(),
                    FileName = Path.GetFileName(file.FileName),
                    Mode = mode ?? "normal",
                    OwnerId = Store.Me(ctx).Id,
                    Size = file.Length,
                    Time = DateTime.Now,
                };
                Directory.CreateDirectory(Path.Combine(Folder, f.Id));
                f.DiskPath = Path.Combine(Folder, f.Id, f.FileName);
                await using (var stream = File.Create(f.DiskPath))
                {
                    await file.CopyToAsync(stream);
                }
                f.Url = $"{ctx.Request.Scheme}://{ctx.Request.Host}/api/file/download/{f.Id}/{Uri.EscapeDataString(f.FileName)}";
                lock (Store.Lock)
                {
                    Files[f.Id] = f;
                    // An avatar upload (UpdateAvatar) is the user's new avatar.
                    if (f.Mode == "headImg")
                    {
                        Store.Me(ctx).HeadImg = f.Url;
                        Store.ProfileChanged(Store.Me(ctx));
                    }
                }
                return Api.Ok(Detail(f));
            }).RequireToken().DisableAntiforgery();

            app.MapGet("/api/file/download/{id}/{name}", (string id, string name) =>
            {
                StoredFile f;
                lock (Store.Lock)
                {
                    f = Files.GetValueOrDefault(id);
                }
                if (f == null || !File.Exists(f.DiskPath))
                {
                    return Results.NotFound();
                }
                var type = new Microsoft.AspNetCore.StaticFiles.FileExtensionContentTypeProvider().TryGetContentType(f.FileName, out var t) ? t : "application/octet-stream";
                return Results.File(f.DiskPath, type, f.FileName);
            });
        }
    }
}
