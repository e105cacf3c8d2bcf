using System.ComponentModel;

namespace MeetingBar.Models.MeetingModels
{
    /// <summary>
    /// One of the user's meeting rooms. Scale is the number of attendees it holds; the dates are
    /// empty for the free room, which does not expire.
    /// </summary>
    public class MeetingRoomInfo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string ID { get; set; }

        private string roomName;
        public string RoomName
        {
            get { return roomName; }
            set { roomName = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RoomName))); }
        }

        public string Scale { get; set; }
        public string AvailabilityDate { get; set; }
        public string ExpiryDate { get; set; }
    }
}
