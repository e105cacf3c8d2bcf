namespace MeetingBar.Views.Windows
{
    /// <summary>
    /// Whom MembersManagement manages: a meeting's attendees or a group's members.
    /// </summary>
    public enum MemberType
    {
        Attendee,
        Member
    }
}
