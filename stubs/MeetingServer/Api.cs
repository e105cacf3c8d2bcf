namespace MeetingServer
{
    /// <summary>
    /// The service's answer envelope: {"head":{"code","msg"},"body"}, always with HTTP 200. Failure codes are
    /// those of the client's WebResponseCodeInfo; msg defaults to the code's English text.
    /// </summary>
    public static class Api
    {
        static readonly Dictionary<string, string> Messages = new()
        {
            ["130000"] = "User doesn't exist",
            ["130001"] = "Incorrect password",
            ["140000"] = "Parameter can't be null",
            ["140001"] = "The value of the parameter is unvalid",
            ["150001"] = "Vertification vode has expired!",
            ["150002"] = "Invalid Validation Code",
            ["150003"] = "Sending SMS in this way is not supported",
            ["150004"] = "Mobile number has been registered, please try again",
            ["150005"] = "Mobile number has bound to other accounts",
            ["150007"] = "Your phone number isn't registered, please try again",
            ["170000"] = "Activation code is invalid, please input the valid one",
            ["200004"] = "Authorization information authenication failed, please log in again",
            ["240001"] = "QR code expired, please refresh the page and try again",
            ["250005"] = "Never joined a company",
            ["260003"] = "The specified company doesn't exist",
            ["310002"] = "You have no operation authorization",
            ["410004"] = "No file was detected or your request is invalid",
        };

        public static IResult Ok(object body = null) => Results.Json(new { head = new { code = "200", msg = "success" }, body });

        public static IResult Fail(string code, string msg = null) =>
            Results.Json(new { head = new { code, msg = msg ?? Messages.GetValueOrDefault(code, "error") }, body = (object)null });
    }
}
