using System.Collections.Generic;
using System.ComponentModel;

namespace MeetingBar.Models.MeetingModels
{
    /// <summary>
    /// A meeting. IsChecked is "1" for the selected one.
    /// </summary>
    public class MeetingDetailInfo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string ID { get; set; }
        public string MeetingName { get; set; }
        /// <summary>
        /// "0" not started, "1" under way, "2" over.
        /// </summary>
        public string MeetingStatus { get; set; }
        /// <summary>
        /// Start and end as "yyyy-MM-dd HH:mm:ss".
        /// </summary>
        public string MeetingStartTime { get; set; }
        public string MeetingEndTime { get; set; }
        /// <summary>
        /// "1": anyone with the invitation may join; "0": only the participants.
        /// </summary>
        public string IsOpen { get; set; }
        public string CreatorID { get; set; }
        public string CreatorName { get; set; }
        public List<Participant> Participants { get; set; }

        private string isChecked;
        public string IsChecked { get { return isChecked; } set { isChecked = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked))); } }
    }
}
