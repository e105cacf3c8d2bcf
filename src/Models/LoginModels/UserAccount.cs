namespace MeetingBar.Models.LoginModels
{
    /// <summary>
    /// The signed-in account, read from the login body.
    /// </summary>
    public class UserAccount
    {
        public string token { get; set; }
        public string name { get; set; }
        public string headImg { get; set; }
        public string mobile { get; set; }
        public string areaCode { get; set; }
    }
}
