namespace MeetingBar.Models.MeetingModels
{
    /// <summary>
    /// A member of the company work group with its details; isSuper "1" is the administrator.
    /// </summary>
    public class CustomizationMember
    {
        public ContactDetail memberVo { get; set; }
        public string isSuper { get; set; }
        public string memberId { get; set; }
    }
}
