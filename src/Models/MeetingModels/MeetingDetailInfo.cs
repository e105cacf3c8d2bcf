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

        private string isChecked;
        public string IsChecked { get { return isChecked; } set { isChecked = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked))); } }
    }
}
