/*
 * Shows one contact row with avatar, name and mobile number, and raises ReturnAttendee when its
 * select button is clicked. The three dependency properties push their values straight into named
 * elements through change callbacks. When no avatar URL is set at the moment the name arrives, a
 * badge shows the name's last character instead. Because that check runs only then, setting
 * AvatarUrl after ContactName leaves the badge visible.
 */
using MeetingBar.Models.MeetingModels;
using MeetingBar.Universals;
using MeetingBar.ViewModels.MeetingViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace MeetingBar.Views.CustomControls.MainMeeting
{
    /// <summary>
    /// SelectableMemberItem.xaml 的交互逻辑
    /// </summary>
    public partial class SelectableMemberItem : UserControl
    {
        /// <summary>
        /// Last image assigned through AvatarSource; the property has no getter, so this field only
        /// mirrors what imgAvatar shows.
        /// </summary>
        private ImageSource avatarSource;
        public SelectableMemberItem()
        {
            InitializeComponent();
        }
        private void BtnSelect_Click(object sender, RoutedEventArgs e)
        {
            // The sender is this item and the event args are null.
            ReturnAttendee?.Invoke(this, null);
        }

        private void BorderMain_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Hovering hides the separator line; leaving restores its fixed colour.
            rectLine.Fill = Brushes.Transparent;
        }

        private void BorderMain_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            rectLine.Fill = new BrushConverter().ConvertFromString("#EEEFF2") as Brush;
        }

        /// <summary>
        /// 头像Url
        /// </summary>
        public static readonly DependencyProperty AvatarUrlProperty = DependencyProperty.Register(
        "AvatarUrl",
        typeof(string),
        typeof(SelectableMemberItem),
        new FrameworkPropertyMetadata((d, e) =>
        {
            // An empty or null URL leaves the current avatar as it is. A non-empty one is loaded
            // through FileCache in the avatar category.
            if (!string.IsNullOrEmpty(e.NewValue as string))
                (d as SelectableMemberItem).AvatarSource = FileCache.ImageCache(e.NewValue.ToString(),FileCache.ImageType.Avatars);
        }));
        /// <summary>
        /// 头像
        /// </summary>
        public ImageSource AvatarSource
        {
            set
            {
                avatarSource = value;
                imgAvatar.Source = avatarSource;
            }
        }
        /// <summary>
        /// Both accessors go through the dependency property, so assigning here runs the change
        /// callback that loads the image.
        /// </summary>
        public string AvatarUrl
        {
            get { return GetValue(AvatarUrlProperty) as string; }
            set
            {
                SetValue(AvatarUrlProperty, value);
            }
        }

        /// <summary>
        /// 联系人名字
        /// </summary>
        public static readonly DependencyProperty ContactNameProperty = DependencyProperty.Register(
        "ContactName",
        typeof(string),
        typeof(SelectableMemberItem),
        new FrameworkPropertyMetadata((d, e) =>
        {
            var smi = d as SelectableMemberItem;
            smi.txtContactName.Text = e.NewValue.ToString();
            // The avatar URL is read at the moment the name changes, and once the badge is shown
            // nothing in this class hides it.
            if (string.IsNullOrEmpty(smi.AvatarUrl))
            {
                smi.borderAlias.Visibility = Visibility.Visible;
                if (!string.IsNullOrEmpty(e.NewValue.ToString()))
                {
                    // Takes the last character, so 'Alex' shows 'x'; an empty name keeps the
                    // previous alias text while the badge still shows.
                    smi.txtAlias.Text = e.NewValue.ToString().Substring(e.NewValue.ToString().Length - 1, 1); ;
                }
            }
        }));
        /// <summary>
        /// 联系人名字
        /// </summary>
        public string ContactName
        {
            get { return GetValue(ContactNameProperty) as string; }
            set
            {
                SetValue(ContactNameProperty, value);
            }
        }


        /// <summary>
        /// 联系人电话号码
        /// </summary>
        public static readonly DependencyProperty MobileProperty = 
            DependencyProperty.Register(
        "Mobile",
        typeof(string),
        typeof(SelectableMemberItem),
        new FrameworkPropertyMetadata((d, e) =>
        {
            (d as SelectableMemberItem).txtMobile.Text = e.NewValue.ToString();
        }));
        /// <summary>
        /// 联系人电话号码
        /// </summary>
        public string Mobile
        {
            get { return GetValue(MobileProperty) as string; }
            set
            {
                SetValue(MobileProperty, value);
            }
        }

        /// <summary>
        /// 返回出与会人员列表
        /// </summary>
        public event EventHandler ReturnAttendee;

    }
}
