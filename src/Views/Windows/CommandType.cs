namespace MeetingBar.Views.Windows
{
    /// <summary>
    /// Whether MembersManagement adds or removes members.
    /// </summary>
    public enum CommandType
    {
        Add,
        Delete
    }
}
