using System.ComponentModel;

namespace MeetingBar.Models.MeetingModels
{
    /// <summary>
    /// A member's details. IsChecked is "1" for the selected entry, IsCreator "1" for the company's creator.
    /// </summary>
    public class ContactDetail : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void Raise(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public string ID { get; set; }

        private string nickName;
        public string NickName { get { return nickName; } set { nickName = value; Raise(nameof(NickName)); } }

        private string mobile;
        public string Mobile { get { return mobile; } set { mobile = value; Raise(nameof(Mobile)); } }

        private string isChecked;
        public string IsChecked { get { return isChecked; } set { isChecked = value; Raise(nameof(IsChecked)); } }

        private string groupTag;
        public string GroupTag { get { return groupTag; } set { groupTag = value; Raise(nameof(GroupTag)); } }

        public string RealName { get; set; }
        public string AreaCode { get; set; }
        public string HeadImg { get; set; }
        public string Position { get; set; }
        public string CompanyGroupID { get; set; }
        public string CompanyName { get; set; }
        public string IsCreator { get; set; }
    }
}
