/*
 * Shows a user's avatar image, or a badge with a single character when no image is used.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MeetingBar.Views.CustomControls.MainMeeting
{
    /// <summary>
    /// UserAvatar.xaml 的交互逻辑
    /// </summary>
    public partial class UserAvatar : UserControl
    {
        private ImageSource avatarSource;
        public UserAvatar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 头像
        /// </summary>
        public ImageSource AvatarSource
        {
            set
            {
                // Assigning an image hides the alias badge and SetAlias shows it again, so
                // whichever is called last decides what is visible.
                borderAlias.Visibility = Visibility.Hidden;
                avatarSource = value;
                imgAvatar.Source = avatarSource;
            }
        }


        public void SetAlias(string n)
        {
            borderAlias.Visibility = Visibility.Visible;
            if (!string.IsNullOrEmpty(n))
            {
                // Uses the name's last character, so 'Alex' gives 'x'; a null or empty name keeps
                // the old text while still showing the badge.
                txtAlias.Text = n.Substring(n.Length - 1, 1); ;
            }
        }

    }
}
