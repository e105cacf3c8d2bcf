namespace MeetingServer
{
    /// <summary>The service's answer envelope: {"head":{"code","msg"},"body"}.</summary>
    public static class Api
    {
        public static IResult Ok(object body = null) => Results.Json(new { head = new { code = "200", msg = "success" }, body });

        public static IResult Fail(string code, string msg) => Results.Json(new { head = new { code, msg }, body = (object)null });
    }
}
