using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace MeetingBar.Models.MeetingModels
{
    /// <summary>
    /// A contact group. VersionNo changes on the server when its members change.
    /// </summary>
    public class GroupInfo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void Raise(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public string ID { get; set; }
        public string VersionNo { get; set; }
        public List<GroupMember> Members { get; set; }
        public ObservableCollection<ContactDetail> Contacts { get; set; }

        private string groupName;
        public string GroupName { get { return groupName; } set { groupName = value; Raise(nameof(GroupName)); } }

        private string memberCount;
        public string MemberCount { get { return memberCount; } set { memberCount = value; Raise(nameof(MemberCount)); } }

        private string isChecked;
        public string IsChecked { get { return isChecked; } set { isChecked = value; Raise(nameof(IsChecked)); } }
    }
}
