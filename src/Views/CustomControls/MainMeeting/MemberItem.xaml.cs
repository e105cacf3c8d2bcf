/*
 * Displays one member entry with avatar, name, mobile number and a selector icon that reflects a
 * SelectState. The dependency property callbacks push new values straight into the named child
 * elements. A missing avatar URL makes the name callback show the name's last character as an
 * alias. Clicking the main border raises SelectChanged, except for the signed-in user, whose entry
 * has its selector hidden and its click handler detached on load. The State setter only stores the
 * value; the icon changes through SetState, which Loaded also calls with the stored state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MeetingBar.Universals;
namespace MeetingBar.Views.CustomControls.MainMeeting
{
    /// <summary>
    /// MemberItem.xaml 的交互逻辑
    /// </summary>
    public partial class MemberItem : UserControl
    {
        /// <summary>
        /// Backing value for State. It is applied to the icon on Loaded, so a state set before
        /// loading still appears.
        /// </summary>
        SelectState state;
        ImageSource avatarSource;
        public static readonly DependencyProperty AvatarUrlProperty = DependencyProperty.Register(
                    "AvatarUrl", typeof(string), typeof(MemberItem), new FrameworkPropertyMetadata(new PropertyChangedCallback(
                        (d, e) => {
                            // A non-empty URL is loaded through FileCache.ImageCache as an avatar
                            // image and shown through AvatarSource.
                            if (!string.IsNullOrEmpty(e.NewValue.ToString()))
                                (d as MemberItem).AvatarSource = FileCache.ImageCache(e.NewValue.ToString(), FileCache.ImageType.Avatars);
                        })));
        public static readonly DependencyProperty ContactNameProperty = DependencyProperty.Register(
                    "ContactName", typeof(string), typeof(MemberItem), new FrameworkPropertyMetadata(new PropertyChangedCallback(
                        (d, e) => {
                            var mi = (d as MemberItem);
                            mi.txtContactName.Text = e.NewValue.ToString();
                            // The alias is decided when the name changes, using AvatarUrl as it
                            // stands at that moment. Setting AvatarUrl afterwards does not hide
                            // the alias border again.
                            if (string.IsNullOrEmpty(mi.AvatarUrl))
                            {
                                mi.borderAlias.Visibility = Visibility.Visible;
                                if (!string.IsNullOrEmpty(e.NewValue.ToString()))
                                {
                                    // Takes the final character of the name, so a name "Li Ming"
                                    // shows the alias "g".
                                    mi.txtAlias.Text = e.NewValue.ToString().Substring(e.NewValue.ToString().Length - 1, 1);
                                }
                            }
                        })));
        public static readonly DependencyProperty MobileProperty = DependencyProperty.Register(
                    "Mobile", typeof(string), typeof(MemberItem), new FrameworkPropertyMetadata(new PropertyChangedCallback(
                        (d, e) => {
                            (d as MemberItem).txtMobile.Text = e.NewValue.ToString();
                        })));
        public static readonly DependencyProperty CompanyIDProperty = DependencyProperty.Register(
                    "CompanyID", typeof(string), typeof(MemberItem), new FrameworkPropertyMetadata(new PropertyChangedCallback(
                        (d, e) => {
                        })));
        public MemberItem()
        {
            InitializeComponent();
            this.Loaded += MemberItem_Loaded;
        }

        public SelectState State
        {
            get { return state; }
            set
            {
                state = value;
            }
        }

        private void MemberItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Matches this entry's Uid against the signed-in user's id. For that user the selector
            // is hidden, the border style is dropped and clicking no longer raises SelectChanged.
            if(this.Uid == GlobalData.UserDetailInfo.id)
            {
                imgSelector.Visibility = Visibility.Hidden;
                borderMain.Style = null;
                borderMain.PreviewMouseLeftButtonDown -= BorderMain_MouseLeftButtonDown;
            }
            // Applies the state stored before loading, because setting State alone does not change
            // the icon.
            SetState(state);
        }

        /// <summary>
        /// Maps each state to an image resource key, for example CanDelete to "member_del" and
        /// Selected to "member_selected". Any other value keeps the default "member_free". The
        /// image is then looked up with FindResource.
        /// </summary>
        public void SetState(SelectState ss)
        {
            State = ss;
            string resSource = "member_free";
            if (ss == SelectState.CanDelete)
            {
                resSource = "member_del";
            }
            else if (ss == SelectState.CanSelect)
            {
                resSource = "member_free";
            }
            else if (ss == SelectState.CanUnselect)
            {
                resSource = "member_chosen";
            }
            else if (ss == SelectState.Selected)
            {
                resSource = "member_selected";
            }
            else { }
            imgSelector.Source = this.FindResource(resSource) as ImageSource;
        }

        /// <summary>
        /// Set-only: it stores the image and shows it in imgAvatar in one step.
        /// </summary>
        public ImageSource AvatarSource
        {
            set
            {
                avatarSource = value;
                imgAvatar.Source = avatarSource;
            }
        }
        public string AvatarUrl
        {
            get
            {
                return this.GetValue(AvatarUrlProperty) as string;
            }
            set
            {
                this.SetValue(AvatarUrlProperty,value);
            }
        }
        public string ContactName
        {
            get
            {
                return this.GetValue(ContactNameProperty) as string;
            }
            set
            {
                this.SetValue(ContactNameProperty, value);
            }
        }
        public string Mobile
        {
            get
            {
                return this.GetValue(MobileProperty) as string;
            }
            set
            {
                this.SetValue(MobileProperty, value);
            }
        }
        public string CompanyID
        {
            get
            {
                return this.GetValue(CompanyIDProperty) as string;
            }
            set
            {
                this.SetValue(CompanyIDProperty, value);
            }
        }
        private void ImgSelector_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }
        public event EventHandler SelectChanged;

        private void BorderMain_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Passes this item as sender and null as the event arguments, so handlers must
            // identify the member from the sender.
            SelectChanged?.Invoke(this, null);
        }

        private void BorderMain_MouseEnter(object sender, MouseEventArgs e)
        {
            // The separator line is hidden on hover for every member except the signed-in user.
            if(this.Uid!= GlobalData.UserDetailInfo.id)
            rectLine.Fill = Brushes.Transparent ;
        }

        private void BorderMain_MouseLeave(object sender, MouseEventArgs e)
        {
            // Restores the separator colour on leave for every entry, including the signed-in
            // user's, whose line was never cleared.
            rectLine.Fill = (new BrushConverter().ConvertFromString("#EEEFF2")) as Brush;
        }
    }
}
