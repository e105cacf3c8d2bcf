namespace MeetingServer.Routes
{
    /// <summary>
    /// Companies and room purchases. A company comes only from activating a room, and activation, adding a room
    /// with a code and renewal are purchases that always refuse (170000); so no user ever has a company: the
    /// company routes answer 250005 (joined no company), and 260003 for a company's detail.
    /// </summary>
    public static class CompanyRoutes
    {
        public static void Map(WebApplication app)
        {
            foreach (var path in new[] { "/api/v2/meetingRoom/activate", "/api/v2/meetingRoom/add", "/api/meetingRoom/renew" })
            {
                app.MapPost(path, () => Api.Fail("170000")).RequireToken();
            }

            app.MapGet("/api/companyGroup/detail", () => Api.Fail("260003")).RequireToken();

            foreach (var path in new[] { "/api/companyGroupMember/list", "/api/companyGroup/quit", "/api/companyGroup/all/quit", "/api/companyGroup/all/list" })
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
