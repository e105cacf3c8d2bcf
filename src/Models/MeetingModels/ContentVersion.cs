namespace MeetingBar.Models.MeetingModels
{
    /// <summary>
    /// Server versions of the address book and of the groups; a change means the list must be loaded again.
    /// </summary>
    public class ContentVersion
    {
        public string ContactVersion { get; set; }
        public string GroupVersion { get; set; }
    }
}
