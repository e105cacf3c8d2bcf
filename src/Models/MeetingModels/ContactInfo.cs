namespace MeetingBar.Models.MeetingModels
{
    /// <summary>
    /// An address-book entry: the friend's id and the name the user gave it.
    /// </summary>
    public class ContactInfo
    {
        public string FriendID { get; set; }
        public string NickName { get; set; }
    }
}
