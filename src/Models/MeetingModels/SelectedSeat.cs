namespace MeetingBar.Models.MeetingModels
{
    /// <summary>
    /// One seat of a scene's seat layout and the member placed on it.
    /// </summary>
    public class SelectedSeat
    {
        public string memberId { get; set; }
        public string seatNum { get; set; }
    }
}
