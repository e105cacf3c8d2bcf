namespace MeetingBar.Models.MeetingModels
{
    public class GroupMember
    {
        public string GroupId { get; set; }
        public string MemberID { get; set; }
    }
}
