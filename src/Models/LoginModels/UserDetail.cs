namespace MeetingBar.Models.LoginModels
{
    /// <summary>
    /// The signed-in user's profile.
    /// </summary>
    public class UserDetail
    {
        public string id { get; set; }
        public string mobile { get; set; }
        public string realName { get; set; }
        public string headImg { get; set; }
        public string position { get; set; }
        public string companyGroupId { get; set; }
    }
}
