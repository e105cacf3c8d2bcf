namespace MeetingServer.Routes
{
    /// <summary>
    /// Companies and room purchases. A company comes only from activating a room, and activation, adding a room
    /// with a code and renewal are purchases that always refuse (170000); so no user ever has a company: the
    /// company's detail reads as null and the user's companies as an empty list, and the company actions answer
    /// 250005 (joined no company).
    /// </summary>
    public static class CompanyRoutes
    {
        public static void Map(WebApplication app)
        {
            foreach (var path in new[] { "/api/v2/meetingRoom/activate", "/api/v2/meetingRoom/add", "/api/meetingRoom/renew" })
            {
                app.MapPost(path, () => Api.Fail("170000")).RequireToken();
            }

            app.MapGet("/api/companyGroup/detail", () => Api.Ok()).RequireToken();
            app.MapGet("/api/companyGroup/all/list", () => Api.Ok(new object[0])).RequireToken();

            foreach (var path in new[] { "/api/companyGroupMember/list", "/api/companyGroup/quit", "/api/companyGroup/all/quit" })
            {
                app.MapGet(path, () => Api.Fail("250005")).RequireToken();
            }
            foreach (var path in new[] { "/api/companyGroupMember/add", "/api/companyGroupMember/batch/delete", "/api/v2/companyGroup/transfer",
                "/api/companyGroup/all/addMember", "/api/companyGroup/all/batch/delMember" })
            {
                app.MapPost(path, () => Api.Fail("250005")).RequireToken();
            }
        }
    }
}
