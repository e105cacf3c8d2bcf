namespace MeetingBar.Models.MeetingModels
{
    /// <summary>
    /// A member's role in the company group; isSuper "1" is the administrator.
    /// </summary>
    public class CompanyGroupInfo
    {
        public string memberId { get; set; }
        public string isSuper { get; set; }
    }
}
