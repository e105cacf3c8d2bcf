/*
 * Runs the main window after sign-in. On load it adds a window-state control, fetches the content
 * version, and subscribes to shared events: relogin, avatar updates, the add-member view and logo
 * changes. Menu radio buttons route through MainMenu_Click to one of three left-hand grids via
 * SetVisibility, and gridRight serves as the right-hand container for meetings, contacts, files
 * and settings. GlobalData.IsLoginOut links it with Login: the Relogin handler sets it before
 * closing, the Closed handler then keeps the process alive, and a later MainMeeting clears it
 * along with the cached contacts.
 */
using CefSharp;
using CefSharp.Wpf;
using MeetingBar.MeetingScenes;
using MeetingBar.Models.MeetingModels;
using MeetingBar.Models.MeetingSceneModels;
using MeetingBar.Universals;
using MeetingBar.ViewModels;
using MeetingBar.ViewModels.MeetingSceneViewModels;
using MeetingBar.ViewModels.MeetingViewModels;
using MeetingBar.Views.CustomControls;
using MeetingBar.Views.CustomControls.MainMeeting;
using MeetingBar.Views.CustomControls.Settings;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace MeetingBar.Views.Windows
{
    /// <summary>
    /// MainMeeting.xaml 的交互逻辑
    /// </summary>
    public partial class MainMeeting : Window
    {
        private ExperienceScenes es;

        public MainMeeting()
        {
            InitializeComponent();
            Loaded += MainMeeting_Loaded;
            this.Closed += MainMeeting_Closed;
        }

        private void MainMeeting_Closed(object sender, EventArgs e)
        {
            // A closed window stays subscribed to Relogin; this keeps it from answering, so only
            // the current window opens the login window.
            canRelogin = false;
            // Without a logout, closing disposes the shared browser and exits the process with
            // code 0. After a logout, the process keeps running and Instance is set to null.
            if (!GlobalData.IsLoginOut)
            {
                ChromiumBrowser.Instance.Dispose();
                System.Environment.Exit(0);
            }

            ChromiumBrowser.Instance = null;
        }

        private void MainMeeting_Loaded(object sender, RoutedEventArgs e)
        {
            // The state control gets this window and IsExit true, and is placed in spState.
            var winState = new WinState();
            winState.Window = this;
            winState.IsExit = true;
            spState.Children.Add(winState);

            // The content version arrives asynchronously and is only stored in GlobalData; nothing
            // else in loading waits for it.
            GeneralContentVersion.GetContentVersion((v) =>
            {
                GlobalData.ContentVersionInfo = v;
            });
            InitializeData();
        }

        private bool canRelogin = true;
        private Login reloginWindow = null;
        private void InitializeData()
        {
            // canRelogin and reloginWindow make the handler act once even when Relogin is raised
            // repeatedly. AutoLogin "0" keeps the new Login from signing in automatically.
            // IsLoginOut must be set before Close so MainMeeting_Closed keeps the process alive.
            DataRequestAdapter.Relogin += (n1, n2) =>
            {
                if (canRelogin && reloginWindow == null)
                {
                    GlobalData.AutoLogin = "0";//禁止自动登录
                    GlobalData.IsLoginOut = true;
                    reloginWindow = new Login();
                    reloginWindow.Show();
                    this.Close();
                    // The message appears after this window has closed, so it shows over the new
                    // Login window.
                    InfoBox.Show(TryFindResource("ResClientLoggedOut").ToString(), TryFindResource("ResNeedRelogin").ToString(), MessageBoxButton.OK);
                    canRelogin = false;
                }
            };

            //no enterprise recognition
            GlobalData.IsAdmin = false;

            // When the account has a head image, the cached copy is shown; otherwise the avatar is
            // set from the account name.
            if (GlobalData.Account != null && !string.IsNullOrEmpty(GlobalData.Account.headImg))
            {
                //使用本地缓存头图
                avatar.AvatarSource = FileCache.ImageCache(GlobalData.Account.headImg, FileCache.ImageType.Avatars);
            }
            else
            {
                avatar.SetAlias(GlobalData.Account.name);
            }
            // Each avatar update reloads the current headImg through the file cache.
            EventExpress.Instance.AvatarUpdated += (n1, n2) =>
            {
                avatar.AvatarSource = FileCache.ImageCache(GlobalData.Account.headImg, FileCache.ImageType.Avatars);
            };

            // Switches the menu and grid to contacts, then opens the view for adding a member.
            EventExpress.Instance.ViewAddCompanyMember += (n1, n2) =>
            {
                rbContacts.IsChecked = true;
                ViewContacts();
                MeetingContact.ViewAddCustomizationMember();
            };

            // translateX is read after the meeting setup and the detail request have started; it
            // places the info panel off to the left by its width plus 4, so a width of 200 gives X
            // = -204.
            InitializeMeeting();

            GetUserDetailInfo();
            translateX.X = -(borderUserInfo.ActualWidth + 4);

            //开始会议状态管理线程
            MeetingSceneManager.Instance.StartMeetingSceneThread();
            //解决空会议时，数字人是否显示
            Meetings.View3DScene += (obj, arg) =>
            {
                // The meeting hint is hidden whenever Meetings raises View3DScene.
                Meetings.ShowMeetingHint(false);
            };
            //Logo管理
            CompanyInfoViewModel.Instance.GetCompanyInfoAsync("", (ci) =>
            {
                // The logo is replaced only when the company info has a non-empty image; an empty
                // value from LogoChanged instead restores the default_logo resource.
                if (ci != null && !string.IsNullOrEmpty(ci.LogoImage))
                {
                    imgLogo.Source = FileCache.ImageCache(ci.LogoImage, FileCache.ImageType.Logo);
                }

            });
            CompanyInfoViewModel.Instance.LogoChanged += (obj, logo) =>
            {
                if (!string.IsNullOrEmpty(logo))
                {
                    imgLogo.Source = FileCache.ImageCache(logo, FileCache.ImageType.Logo);
                }
                else
                {
                    imgLogo.Source = FindResource("default_logo") as ImageSource;
                }
            };
        }

        private void InitializeMeeting()
        {
            // The meetings grid starts visible, and gridRight becomes its detail container.
            gridLeft.Visibility = Visibility.Collapsed;
            gridContacts.Visibility = Visibility.Collapsed;
            gridMeetings.Visibility = Visibility.Visible;

            SetVisibility(gridMeetings);
            Meetings.DetailContainer = gridRight;

            // After a logout the flag is reset, the meeting list is refreshed, and the contact and
            // group caches are emptied, so the previous account's data is not shown.
            if (GlobalData.IsLoginOut)
            {
                GlobalData.IsLoginOut = false;

                Meetings.RefreshMeetings();

                GlobalData.AllContactDetail.Clear();
                GlobalData.AllGroupInfo.Clear();
                ContactsViewModel.Instance.ContactDetails?.Clear();
                ContactsViewModel.Instance.GroupInfos?.Clear();
            }

        }

        /// <summary>
        /// All three left grids are hidden first, so exactly one stays visible when g is one of
        /// them.
        /// </summary>
        private void SetVisibility(Grid g)
        {
            gridLeft.Visibility = Visibility.Collapsed;
            gridContacts.Visibility = Visibility.Collapsed;
            gridMeetings.Visibility = Visibility.Collapsed;
            g.Visibility = Visibility.Visible;
        }

        //读取用户详情
        public void GetUserDetailInfo()
        {
            // The callback updates the avatar only when the server's head image differs, stores
            // the detail in GlobalData, touches SocketIO.Instance, and rebuilds the user info view
            // in gridUserInfo.
            UserDetailViewModel vm = new UserDetailViewModel();
            vm.GetUserDetailAsync(string.Empty, (user) =>
            {
                //检测更换图片
                if (GlobalData.Account.headImg != user.headImg)
                {
                    GlobalData.Account.headImg = user.headImg;
                    avatar.AvatarSource = FileCache.ImageCache(GlobalData.Account.headImg, FileCache.ImageType.Avatars);

                }
                GlobalData.UserDetailInfo = user;
                //尝试初始化web-socket
                var sio = SocketIO.Instance;

                //创建绑定元素
                NewUserInfoView uv = new NewUserInfoView(this);
                // The view of an earlier click is dropped, so one view stays in the panel.
                gridUserInfo.Children.Clear();
                // Closing the view only collapses the panel; the view stays in gridUserInfo.
                uv.InfoClose += (n1, n2) =>
                {
                    gridUserInfo.Visibility = Visibility.Collapsed;
                };
                gridUserInfo.Children.Add(uv);
            });
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.DragMove();
            }
            catch { }
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
       
        private bool isCanhide = false;
        private bool isUserInfoShow = true;//是否显示用户信息面板
        private void HideUserInfo()
        {
            gridUserInfo.Visibility = Visibility.Collapsed;
            // The flag flips on every call, even when the panel was already hidden.
            isUserInfoShow = !isUserInfoShow;
        }

        private void Btn3DScene_Click(object sender, RoutedEventArgs e)
        {
            View3DScenes();
        }

        private void View3DScenes()
        {
            ExperienceScenes.Instance.Show();
        }

        /// <summary>
        /// 点击菜单按钮
        /// </summary>
        private void MainMenu_Click(object sender, RoutedEventArgs e)
        {
            //点击按钮
            string cmd = (e.Source as RadioButton).Tag.ToString();
            // Tags "meeting", "contact", "file" and "setting" select a view; any other tag does
            // nothing.
            if (cmd == "meeting")
            {
                ViewMeeting();
            }
            else if (cmd == "contact")
            {
                ViewContacts();
            }
            else if (cmd == "file")
            {
                ViewFile();
            }
            else if (cmd == "setting")
            {
                ViewSetting();
            }
            else
            { }
        }

        private void ViewMeeting()
        {
            SetVisibility(gridMeetings);
            Meetings.SetSelect();
            Meetings.SetCreateBtnWidth();
            // The hint is hidden only when the meeting list exists and is empty; a null list is
            // skipped.
            if (AllMeetingViewModel.Instance.MeetingDetailInfos != null && AllMeetingViewModel.Instance.MeetingDetailInfos.Count == 0)
            {
                Meetings.ShowMeetingHint(false);
            }
        }

        private void ViewContacts()
        {
            SetVisibility(gridContacts);
            // gridRight is reassigned on each visit because the file view clears and reuses it.
            MeetingContact.ContactCardContainer = gridRight;
            MeetingContact.SetSelect();
            MeetingContact.GetCompanyGroup();
            // Creating a meeting from contacts switches back to the meetings tab and grid. Removed
            // first, so repeated visits keep one handler.
            MeetingContact.MeetingCreated -= MeetingContact_MeetingCreated;
            MeetingContact.MeetingCreated += MeetingContact_MeetingCreated;
        }

        private void MeetingContact_MeetingCreated(object sender, EventArgs e)
        {
            rbMeetings.IsChecked = true;
            SetVisibility(gridMeetings);
        }

        private void ViewFile()
        {
            // Every visit builds fresh controls: a new file menu on the left and a cleared
            // gridRight showing the "cloud" list.
            SetVisibility(gridLeft);
            gridLeft.Children.Clear();
            MeetingFiles mfiles = new MeetingFiles();
            mfiles.FilesContainer = gridRight;
            gridLeft.Children.Add(mfiles);

            gridRight.Children.Clear();
            MeetingFileList mfileList = new MeetingFileList("cloud");
            gridRight.Children.Add(mfileList);
        }

        /// <summary>
        /// Unlike ViewFile, gridRight is not cleared here; the menu only receives it as its
        /// container.
        /// </summary>
        private void ViewSetting()
        {
            SetVisibility(gridLeft);
            gridLeft.Children.Clear();
            SettingsMenu sm = new SettingsMenu();
            sm.ViewContainer = gridRight;
            gridLeft.Children.Add(sm);
        }

        /// <summary>
        /// No From is set, so the slide starts from the current X, and the first 20% of the 200 ms
        /// accelerates.
        /// </summary>
        private void TranslateAnimationX(double to)
        {
            translateX.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation
            {
                To = to,
                Duration = TimeSpan.FromMilliseconds(200),
                AccelerationRatio = 0.2
            });
        }

        private void Character_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Keys are requested with the user key type, and the 3D window opens in SetTdImage
            // mode with the returned meeting and member keys.
            SceneKeysViewModel vm = new SceneKeysViewModel();
            vm.GetMeetingKeys(string.Empty, (keys) =>
            {
                MeetingSceneManager.Instance.Open3dWindow(TdWindowType.SetTdImage, keys.meetingKey, null, null, keys.memberKey);
            }, SceneKeysViewModel.KeyType.user);

        }

        private void Avatar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The detail is re-requested on each click, and the panel is rebuilt when the reply
            // arrives. The phone line is "+areaCode mobile", so area code 1 and mobile 5550100
            // show "+1 5550100". The panel's visibility then toggles.
            GetUserDetailInfo();
            txtUserName.Text = GlobalData.Account.name;
            txtMobile.Text = $"+{ GlobalData.Account.areaCode} { GlobalData.Account.mobile}";
            if (gridUserInfo.Visibility == Visibility.Collapsed)
            {
                gridUserInfo.Visibility = Visibility.Visible;
            }
            else
            {
                gridUserInfo.Visibility = Visibility.Collapsed;
            }

        }

        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            
        }

        private void BorderUserInfoView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens a separate modal window that is given this window.
            UserInfoView uv = new UserInfoView(this);
            uv.ShowDialog();
        }

        private void BtnHelp_Click(object sender, RoutedEventArgs e)
        {
            // "/helper.html" is appended to the domain returned, so domain D gives D/helper.html.
            // That address is opened with Process.Start, and any failure is ignored.
            WebDomainViewModel.Instance.GetWebDomainAsync((domain) =>
            {
                string help = domain + "/helper.html";
                try
                {
                    Process.Start(help);
                }
                catch { }
            });
        }
    }
}
