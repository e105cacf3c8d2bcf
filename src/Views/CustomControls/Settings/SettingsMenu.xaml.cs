/*
 * A settings side menu that shows one page at a time inside a Grid supplied by its host through
 * ViewContainer. On Loaded it subscribes to the CompanyInfoViewModel singleton's QuitCompanyGroup
 * event and asks MeetingRoomsViewModel for room info. Success shows the rooms tab and page;
 * failure hides that tab and opens the activation page. Each menu click clears the container and
 * adds a new page picked by the RadioButton's Tag. The host must set ViewContainer before Loaded,
 * because GetCompanyGroup uses it without a null check.
 */
using MeetingBar.Universals;
using MeetingBar.ViewModels.AccountViewModels;
using MeetingBar.ViewModels.MeetingViewModels;
using MeetingBar.Views.CustomControls.MainMeeting;
using MeetingBar.Views.CustomControls.Settings;
using MeetingBar.Views.Windows;
using System.Windows;
using System.Windows.Controls;

namespace MeetingBar.Views.CustomControls.Settings
{
    /// <summary>
    /// SettingsMenu.xaml 的交互逻辑
    /// </summary>
    public partial class SettingsMenu : UserControl
    {
        /// <summary>
        /// Assigned in Loaded and used by the Unloaded handler to unsubscribe.
        /// </summary>
        ViewModels.MeetingViewModels.CompanyInfoViewModel civm;
        public SettingsMenu()
        {
            InitializeComponent();
            Loaded += SettingsMenu_Loaded;
            // A menu taken off the screen stops handling quits; the next Loaded subscribes again.
            Unloaded += (s, e) => civm.QuitCompanyGroup -= Civm_QuitCompanyGroup;
        }

        private void SettingsMenu_Loaded(object sender, RoutedEventArgs e)
        {
            civm = CompanyInfoViewModel.Instance;
            GetCompanyGroup();

            // Subscribed on every Loaded; the matching removal in Unloaded keeps it to one handler
            // per load.
            civm.QuitCompanyGroup += Civm_QuitCompanyGroup;
        }

        private void Civm_QuitCompanyGroup(object sender, string flag)
        {
            // Cleared for every flag value; only a flag other than "group" changes the page.
            GlobalData.UserDetailInfo.companyGroupId="";
            if (flag != "group") //离开会议组，个人号进入
            {
                rbRooms.Visibility = Visibility.Hidden;
                rbActive.IsChecked = true;
                // Cleared first so the activation page replaces whatever was shown rather than
                // adding to it.
                ViewContainer.Children.Clear();
                ViewActive();
            }
        }


        //获取该账号详细信息
        public void GetCompanyGroup() 
        { 
            // Cleared before the async call, and again in the callback so a page opened from the
            // menu meanwhile is replaced, not stacked under the new one.
            ViewContainer.Children.Clear();
            // A true result checks and shows the rooms tab and its page; false hides that tab and
            // falls back to the activation page.
            ViewModels.MeetingViewModels.MeetingRoomsViewModel.Instance.GetMeetingRoomInfoAsync((ok) =>
            {
                ViewContainer.Children.Clear();
                if (ok)
                {
                    rbRooms.IsChecked = true;
                    rbRooms.Visibility = Visibility.Visible;
                    ViewRooms();
                }
                else
                {
                    rbRooms.Visibility = Visibility.Hidden;
                    rbActive.IsChecked = true;
                    ViewActive();
                }
            
            });
        }

        /// <summary>
        /// Set by the host. Every View method adds pages to it directly.
        /// </summary>
        public Grid ViewContainer { get; set; }
        //点击menu事件
        private void StackPanel_Click(object sender, RoutedEventArgs e)
        {
            ViewContainer?.Children.Clear();
            // An unmatched Tag leaves the container empty, because it has already been cleared.
            string source = (e.Source as System.Windows.Controls.RadioButton).Tag.ToString();
            if (source == "active")
            {
                ViewActive();
            }
            else if (source == "pwd")
            {
                ViewChangePassword();
            }
            else if (source == "setting")
            {
                ViewGeneralSettings();
            }
            else if (source == "download")
            {
                ViewDownloadCode();
            }
            else if (source == "about")
            {
                ViewAbout();
            }
            else if (source == "rooms")
            {
                ViewRooms();
            }
        }

        private void ViewRooms()
        {
            // Every View method builds a new page instance and only adds it, relying on the caller
            // to clear the container first. A page revisited from the menu therefore starts fresh.
            var meetingRooms = new MeetingRooms();
            ViewContainer.Children.Add(meetingRooms);

        }
        //激活码
        private void ViewActive()
        {
            var active = new Activate();
            ViewContainer.Children.Add(active);
        }
        //修改密码
        private void ViewChangePassword()
        {
            var changePwd = new ChangePassword();
            ViewContainer.Children.Add(changePwd);

        }
        //通用设置
        private void ViewGeneralSettings()
        {
            var generalSettings = new GeneralSettings();
            ViewContainer.Children.Add(generalSettings);
        }
        //下载码
        private void ViewDownloadCode()
        {
            var downloadCode = new DownloadCode();
            ViewContainer.Children.Add(downloadCode);
        }
        //关于
        private void ViewAbout()
        {
            var about = new About();
            ViewContainer.Children.Add(about);
        }
    }
}
