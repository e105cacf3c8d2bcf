using QRCoder;

namespace MeetingServer.Routes
{
    /// <summary>Sign-in: app version, password login, SMS codes, register, password reset, app-QR and WeChat-QR logins.</summary>
    public static class AccountRoutes
    {
        public record LoginBody(string timestamp, string areaCode, string mobile, string password, string signature, string versionId);
        public record SmsBody(string areaCode, string mobile, string type);
        public record RegisterBody(string areaCode, string mobile, string code, string password);
        public record ConfirmBody(string id, string areaCode, string mobile);

        class QrSession
        {
            public string Id = "";
            public string Type = "";
            /// <summary>"1" waiting for a scan, "2" confirmed, "3" signed in, "4" expired.</summary>
            public string State = "1";
            public string UserId = "";
            public DateTime Expires;
        }

        static readonly Dictionary<string, QrSession> QrSessions = new();

        public static void Map(WebApplication app)
        {
            app.MapGet("/api/app/version/new", (string platform) =>
                Api.Ok(new { version = Store.AppVersion, platform = platform ?? "windows" }));

            // The signature is taken as it comes; the password is the lower-hex md5 of the typed one.
            app.MapPost("/api/v2/login", (LoginBody b) =>
            {
                if (string.IsNullOrEmpty(b?.mobile) || string.IsNullOrEmpty(b.password))
                {
                    return Api.Fail("140000");
                }
                lock (Store.Lock)
                {
                    var u = Store.FindUser(b.areaCode, b.mobile);
                    if (u == null)
                    {
                        return Api.Fail("130000");
                    }
                    if (!string.Equals(u.Password, b.password, StringComparison.OrdinalIgnoreCase))
                    {
                        return Api.Fail("130001");
                    }
                    return Api.Ok(Store.Account(u, Store.IssueToken(u)));
                }
            });

            // type: "register" (number not yet registered), "password" (registered), "mobile" (the new number for a change of mobile).
            app.MapPost("/api/sms/send", (SmsBody b) =>
            {
                if (string.IsNullOrEmpty(b?.mobile) || string.IsNullOrEmpty(b.type))
                {
                    return Api.Fail("140000");
                }
                var areaCode = Store.AreaCode(b.areaCode);
                lock (Store.Lock)
                {
                    var registered = Store.FindUser(areaCode, b.mobile) != null;
                    switch (b.type)
                    {
                        case "register" when registered:
                            return Api.Fail("150004");
                        case "password" when !registered:
                            return Api.Fail("150007");
                        case "mobile" when registered:
                            return Api.Fail("150005");
                        case "register":
                        case "password":
                        case "mobile":
                            Store.SendSmsCode(b.type, areaCode, b.mobile);
                            return Api.Ok(new { areaCode, mobile = b.mobile, type = b.type });
                        default:
                            return Api.Fail("150003");
                    }
                }
            });

            app.MapPost("/api/member/register", (RegisterBody b) =>
            {
                if (string.IsNullOrEmpty(b?.mobile) || string.IsNullOrEmpty(b.code) || string.IsNullOrEmpty(b.password))
                {
                    return Api.Fail("140000");
                }
                var areaCode = Store.AreaCode(b.areaCode);
                lock (Store.Lock)
                {
                    if (Store.FindUser(areaCode, b.mobile) != null)
                    {
                        return Api.Fail("150004");
                    }
                    var failed = Store.CheckSmsCode("register", areaCode, b.mobile, b.code);
                    if (failed != null)
                    {
                        return Api.Fail(failed);
                    }
                    var u = Store.AddUser(areaCode, b.mobile, b.password);
                    Console.WriteLine($"Registered +{areaCode} {b.mobile} as {u.Id}");
                    return Api.Ok(Store.Detail(u));
                }
            });

            // Forgotten password, and the signed-in change of password (both with a "password" SMS code).
            app.MapPost("/api/member/password/reset", (RegisterBody b) =>
            {
                if (string.IsNullOrEmpty(b?.mobile) || string.IsNullOrEmpty(b.code) || string.IsNullOrEmpty(b.password))
                {
                    return Api.Fail("140000");
                }
                lock (Store.Lock)
                {
                    var u = Store.FindUser(b.areaCode, b.mobile);
                    if (u == null)
                    {
                        return Api.Fail("130000");
                    }
                    var failed = Store.CheckSmsCode("password", u.AreaCode, u.Mobile, b.code);
                    if (failed != null)
                    {
                        return Api.Fail(failed);
                    }
                    u.Password = b.password.ToLowerInvariant();
                    return Api.Ok(new { id = u.Id });
                }
            });

            // QR logins. type "app" (scanned with the phone app) or "wechat". url is the QR image, with a query string.
            app.MapGet("/api/qrCode/create", (HttpContext ctx, string type) =>
            {
                var s = new QrSession { Id = Guid.NewGuid().ToString("N"), Type = type == "wechat" ? "wechat" : "app", Expires = DateTime.UtcNow.AddMinutes(2) };
                lock (Store.Lock)
                {
                    QrSessions[s.Id] = s;
                }
                var url = $"{ctx.Request.Scheme}://{ctx.Request.Host}/api/qrCode/image/{s.Id}.png?t={DateTime.UtcNow.Ticks}";
                Console.WriteLine($"QR login {s.Id} ({s.Type}) waits; confirm with POST /api/qrCode/confirm {{\"id\":\"{s.Id}\",\"areaCode\":\"86\",\"mobile\":\"...\"}}");
                return Api.Ok(new { id = s.Id, type = s.Type, url, content = QrContent(s.Id) });
            });

            app.MapGet("/api/qrCode/image/{file}", (string file) =>
            {
                var id = Path.GetFileNameWithoutExtension(file);
                lock (Store.Lock)
                {
                    if (!QrSessions.ContainsKey(id))
                    {
                        return Results.NotFound();
                    }
                }
                using var data = new QRCodeGenerator().CreateQrCode(QrContent(id), QRCodeGenerator.ECCLevel.M);
                return Results.File(new PngByteQRCode(data).GetGraphic(8), "image/png");
            });

            app.MapGet("/api/qrCode/state", (string id) =>
            {
                lock (Store.Lock)
                {
                    var s = FindSession(id);
                    return s == null ? Api.Fail("240001") : Api.Ok(new { id = s.Id, state = s.State });
                }
            });

            // The client's sign-in once the state is "2": answers as /api/v2/login does.
            app.MapGet("/api/qrCode/login", (string id) =>
            {
                lock (Store.Lock)
                {
                    var s = FindSession(id);
                    if (s == null || s.State == "3" || s.State == "4")
                    {
                        return Api.Fail("240001");
                    }
                    if (s.State != "2" || !Store.Users.TryGetValue(s.UserId, out var u))
                    {
                        return Api.Fail("140001", "QR code not confirmed yet");
                    }
                    s.State = "3";
                    return Api.Ok(Store.Account(u, Store.IssueToken(u)));
                }
            });

            // Called by a tester in place of the phone: names the user who signs in on the session.
            app.MapPost("/api/qrCode/confirm", (ConfirmBody b) =>
            {
                if (string.IsNullOrEmpty(b?.id) || string.IsNullOrEmpty(b.mobile))
                {
                    return Api.Fail("140000");
                }
                lock (Store.Lock)
                {
                    var s = FindSession(b.id);
                    if (s == null || s.State != "1")
                    {
                        return Api.Fail("240001");
                    }
                    var u = Store.FindUser(b.areaCode, b.mobile);
                    if (u == null)
                    {
                        return Api.Fail("130000");
                    }
                    s.UserId = u.Id;
                    s.State = "2";
                    return Api.Ok(new { id = s.Id, state = s.State, userId = u.Id });
                }
            });
        }

        static string QrContent(string id) => "meetingbar-login:" + id;

        /// <summary>The session, turned to "4" once its two minutes are past; null when unknown.</summary>
        static QrSession FindSession(string id)
        {
            if (id == null || !QrSessions.TryGetValue(id, out var s))
            {
                return null;
            }
            if (s.State == "1" && s.Expires < DateTime.UtcNow)
            {
                s.State = "4";
            }
            return s;
        }
    }
}
