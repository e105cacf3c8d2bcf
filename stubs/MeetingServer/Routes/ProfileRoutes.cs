namespace MeetingServer.Routes
{
    /// <summary>The signed-in user's profile: own detail, name/position/avatar, change of mobile; the web pages' address and the help page.</summary>
    public static class ProfileRoutes
    {
        public record UpdateBody(string realName, string position, string headImg);
        public record MobileBody(string areaCode, string mobile, string code);

        public static void Map(WebApplication app)
        {
            app.MapGet("/api/member/info", (HttpContext ctx) =>
            {
                lock (Store.Lock)
                {
                    return Api.Ok(Store.Detail(Store.Me(ctx)));
                }
            }).RequireToken();

            // Null fields are left as they are.
            app.MapPost("/api/member/update", (HttpContext ctx, UpdateBody b) =>
            {
                lock (Store.Lock)
                {
                    var me = Store.Me(ctx);
                    me.Name = b?.realName ?? me.Name;
                    me.Position = b?.position ?? me.Position;
                    me.HeadImg = b?.headImg ?? me.HeadImg;
                    Store.ProfileChanged(me);
                    return Api.Ok(Store.Detail(me));
                }
            }).RequireToken();

            // The code is the "mobile" SMS code sent to the new number.
            app.MapPost("/api/member/mobile/update", (HttpContext ctx, MobileBody b) =>
            {
                if (string.IsNullOrEmpty(b?.mobile) || string.IsNullOrEmpty(b.code))
                {
                    return Api.Fail("140000");
                }
                var areaCode = Store.AreaCode(b.areaCode);
                lock (Store.Lock)
                {
                    if (Store.FindUser(areaCode, b.mobile) != null)
                    {
                        return Api.Fail("150005");
                    }
                    var failed = Store.CheckSmsCode("mobile", areaCode, b.mobile, b.code);
                    if (failed != null)
                    {
                        return Api.Fail(failed);
                    }
                    var me = Store.Me(ctx);
                    me.AreaCode = areaCode;
                    me.Mobile = b.mobile;
                    Store.ProfileChanged(me);
                    return Api.Ok(Store.Detail(me));
                }
            }).RequireToken();

            app.MapGet("/api/web/domain", (HttpContext ctx) => Api.Ok(new { domain = $"{ctx.Request.Scheme}://{ctx.Request.Host}" }));

            app.MapGet("/helper.html", () => Results.Content("<html><body><h1>MeetingBar help</h1><p>Service stand-in.</p></body></html>", "text/html"));
        }
    }
}
