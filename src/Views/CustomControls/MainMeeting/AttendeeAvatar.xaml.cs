using System.Windows;
using System.Windows.Controls;
using MeetingBar.Universals;

namespace MeetingBar.Views.CustomControls.MainMeeting
{
    /// <summary>
    /// A member's tile in a member list. Uid is the member's ID, or "add" / "delete" for the
    /// tiles that open the add and remove dialogs; hosts handle MouseLeftButtonDown and read Uid.
    /// </summary>
    public partial class AttendeeAvatar : UserControl
    {
        static AttendeeAvatar()
        {
            UidProperty.OverrideMetadata(typeof(AttendeeAvatar), new FrameworkPropertyMetadata(string.Empty,
                (d, e) => (d as AttendeeAvatar).UpdateAlias()));
        }

        public static readonly DependencyProperty AvatarUrlProperty = DependencyProperty.Register(
            "AvatarUrl", typeof(string), typeof(AttendeeAvatar), new FrameworkPropertyMetadata((d, e) =>
            {
                var aa = d as AttendeeAvatar;
                string url = e.NewValue as string;
                aa.imgAvatar.Source = string.IsNullOrEmpty(url) ? null : FileCache.ImageCache(url, FileCache.ImageType.Avatars);
                aa.UpdateAlias();
            }));

        public static readonly DependencyProperty ContactNameProperty = DependencyProperty.Register(
            "ContactName", typeof(string), typeof(AttendeeAvatar), new FrameworkPropertyMetadata((d, e) =>
            {
                var aa = d as AttendeeAvatar;
                aa.txtName.Text = e.NewValue as string ?? string.Empty;
                aa.UpdateAlias();
            }));

        public AttendeeAvatar()
        {
            InitializeComponent();
        }

        public string AvatarUrl
        {
            get { return GetValue(AvatarUrlProperty) as string; }
            set { SetValue(AvatarUrlProperty, value); }
        }

        public string ContactName
        {
            get { return GetValue(ContactNameProperty) as string; }
            set { SetValue(ContactNameProperty, value); }
        }

        /// <summary>
        /// The add and delete tiles show "+" and "-"; a member without an avatar shows the last
        /// character of the name.
        /// </summary>
        private void UpdateAlias()
        {
            string name = ContactName;
            if (Uid == "add" || Uid == "delete")
            {
                imgAvatar.Source = null;
                txtAlias.Text = Uid == "add" ? "+" : "-";
            }
            else if (string.IsNullOrEmpty(AvatarUrl))
            {
                txtAlias.Text = string.IsNullOrEmpty(name) ? string.Empty : name.Substring(name.Length - 1, 1);
            }
            else
            {
                borderAlias.Visibility = Visibility.Collapsed;
                return;
            }
            borderAlias.Visibility = Visibility.Visible;
        }
    }
}
