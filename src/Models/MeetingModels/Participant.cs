namespace MeetingBar.Models.MeetingModels
{
    /// <summary>
    /// A member taking part in a meeting, as the meeting service lists them.
    /// </summary>
    public class Participant
    {
        public string MemberID { get; set; }
        public string NickName { get; set; }
        public string HeadImg { get; set; }
    }
}
