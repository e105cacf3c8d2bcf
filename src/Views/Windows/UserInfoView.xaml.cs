/*
 * Shows the signed-in user's profile from GlobalData and lets the user edit the name and position
 * inline, change the mobile number with a verification code, and view or replace the avatar. Every
 * server call goes through AccountViewModel.Instance, which is fetched only in the Loaded handler,
 * so handlers that use avm depend on Loaded having run. Name and position each have a flag that
 * switches a row between display and edit mode. A second click, loss of focus or Enter commits an
 * edit, and GlobalData changes only after the callback reports success. A successful mobile change
 * closes this window and the window passed in, then opens a new Login window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using MeetingBar.ViewModels.AccountViewModels;
using MeetingBar.Views.CustomControls;
using MeetingBar.Views.CustomControls.Login;
using MeetingBar.ViewModels.MeetingViewModels;
using MeetingBar.Models.MeetingModels;
using MeetingBar.Universals;

namespace MeetingBar.Views.Windows
{
    /// <summary>
    /// UserInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class UserInfoView : Window
    {
        /// <summary>
        /// Null until UserInfoView_Loaded assigns the shared instance; every request below uses it.
        /// </summary>
        AccountViewModel avm;

        public UserInfoView(Window main)
        {
            InitializeComponent();
            // Kept so a successful mobile change can also close the caller's window; a null main
            // window is skipped there.
            mainWin = main; 
            this.Loaded += UserInfoView_Loaded;
        }

        Window mainWin = null;
        
        /// <summary>
        /// True while the area-code picker is hidden; btnSelectAreaCode_Click flips it and
        /// areaCode_AreaCodeSelected sets it back to true.
        /// </summary>
        bool isShowCode = true;
        /// <summary>
        /// Area code without the plus sign, passed with the number to VerifyMobile, the code
        /// request and the update request; it changes only when the picker reports a non-empty
        /// code.
        /// </summary>
        string codeValue = "86";

        /// <summary>
        /// Write-only and affects only the button label, so a code of 852 is shown as +852;
        /// codeValue must be set separately.
        /// </summary>
        private string CurrentAreaCode
        {
            set 
            {
                btnSelectAreaCode.Content = "+" + value;
            }
        }


        private void UserInfoView_Loaded(object sender, RoutedEventArgs e)
        {
            // Must run before any handler that calls avm, since the field is only assigned here.
            this.avm = AccountViewModel.Instance;

            //创建标题栏  
            CustomControls.WinState MyTitleBar = new CustomControls.WinState();
            MyTitleBar.Window = this;
            MyTitleBar.IsExit = false;
            MyTitleBar.CanResize = false;
            // The title bar is created in code and configured for this window before being added
            // to gridState.
            gridState.Children.Add(MyTitleBar);

            this.txtUserName.Text = MeetingBar.Universals.GlobalData.Account.name;
            this.txtUserMobile.Text = MeetingBar.Universals.GlobalData.Account.mobile;
            this.txtPosition.Text = MeetingBar.Universals.GlobalData.UserDetailInfo.position;
            // A cached headImg replaces the text badge; without one, the badge shows a letter
            // taken from the name.
            if (!String.IsNullOrEmpty(MeetingBar.Universals.GlobalData.UserDetailInfo.headImg))
            {
                borderAlias.Visibility = Visibility.Hidden;
                imgAvatar.Source = MeetingBar.Universals.FileCache.ImageCache(MeetingBar.Universals.GlobalData.UserDetailInfo.headImg, Universals.FileCache.ImageType.Avatars);
            }
            else
            {
                borderAlias.Visibility = Visibility.Visible;
                string fullName = txtUserName.Text.Trim();
                if (!string.IsNullOrEmpty(fullName))
                {
                    // Takes the last character of the trimmed name, so "Wang Li" shows "i"; an
                    // empty name leaves txtAlias unchanged.
                    txtAlias.Text = fullName.Substring(fullName.Length - 1, 1);
                }
            }

            // The company name is requested only when a group id exists; otherwise txtCompanyName
            // keeps its markup value.
            if (!String.IsNullOrEmpty(MeetingBar.Universals.GlobalData.UserDetailInfo.companyGroupId))
            {
                CompanyInfoViewModel.Instance.GetCompanyInfoAsync(
                    MeetingBar.Universals.GlobalData.UserDetailInfo.companyGroupId, (CompanyInfo c) => 
                    {
                        this.txtCompanyName.Text = c.CompanyName;
                    });
            }
        }

        private void BtnReplaceMobile_Click(object sender, RoutedEventArgs e)
        {           
            gridChangeMobile.Visibility = Visibility.Visible;
            // Prefills the panel from UserDetailInfo.mobile, while the header line shows
            // Account.mobile.
            txtMobile.Text = MeetingBar.Universals.GlobalData.UserDetailInfo.mobile;
        }

        private void btnSelectAreaCode_Click(object sender, RoutedEventArgs e)
        {
            if (isShowCode)
            {
                areaCode.Visibility = Visibility.Visible;
                isShowCode = false;
            }
            else if (isShowCode == false)
            {
                areaCode.Visibility = Visibility.Hidden;
                isShowCode = true;
            }
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            var mobile = txtNewMobile.Text.Trim();
            var code = txtVerificationCode.Text.Trim();

            // The code is checked for emptiness before the number, so an empty code shows a prompt
            // and sends nothing.
            if (string.IsNullOrEmpty(txtVerificationCode.Text.Trim()))
            {
                InfoBox.Show("请输入验证码", "", MessageBoxButton.OK);
            }
            else
            {
                // A number that fails VerifyMobile for the selected area code sends no request.
                if (VerifyInfo.VerifyMobile(mobile, codeValue))
                {
                    avm.UpdateMobileAsync(this.codeValue, mobile, code, (bool ok) => 
                    {
                        // A failed update leaves the panel open with its inputs, so the user can
                        // retry.
                        if (ok)
                        {
                            InfoBox.Show("修改手机号成功，请重新登录", "", MessageBoxButton.OK);
                            this.Close();

                            //清空登录状态
                            GlobalData.AutoLogin = "0";
                            //显示登录界面
                            Login login = new Login();
                            login.Show();
                            if (mainWin != null)
                            {
                                // The flag is set before mainWin.Close, so it is already true
                                // while that window closes.
                                GlobalData.IsLoginOut = true;
                                mainWin.Close();
                            }

                        }
                    });
                }
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            gridChangeMobile.Visibility = Visibility.Hidden;
        }

        private void areaCode_AreaCodeSelected(object sender, AreaCodeEventArgs e)
        {
            // An empty code keeps the previous area code; the flag is reset either way, but the
            // picker's visibility is not changed here.
            if (!string.IsNullOrEmpty(e.Code))
            {
                CurrentAreaCode = e.Code;
                this.codeValue = e.Code;
            }
            isShowCode = true;
        }

        /// <summary>
        /// True while the name editor is open; clicks toggle into it, and a later click, lost focus
        /// or Enter commits.
        /// </summary>
        bool isEdit = false;
        private void EditUserName_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Entering edit mode copies the shown name into the editor and focuses it, so losing
            // that focus later commits.
            if (!isEdit)
            {
                borderUserName.Visibility = Visibility.Visible;
                txtUserName.Visibility = Visibility.Hidden;
                txtEditUserName.Text = txtUserName.Text;
                txtEditUserName.Focus();
                isEdit = !isEdit;
            }
            else
            {
                UpdateUserName();
            }
        }

        private void TxtEditUserName_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // UpdateUserName returns at once when isEdit is false, so a focus loss after a commit
            // sends nothing.
            UpdateUserName();
        }

        bool isEditPosi = false;
        /// <summary>
        /// Works the same way as the name editor, using isEditPosi and the position row.
        /// </summary>
        private void EditPosition_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!isEditPosi)
            {
                borderPosition.Visibility = Visibility.Visible;
                txtPosition.Visibility = Visibility.Hidden;
                txtEditPosition.Text = txtPosition.Text;
                txtEditPosition.Focus();
                isEditPosi = !isEditPosi;
            }
            else
            {
                UpdatePosition();
            }
            
        }

        private void TxtEditPosition_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            UpdatePosition();
        }

        private void UpdateUserName()
        {
            if (isEdit)
            {
                //判断字符数
                byte[] byteLen = System.Text.Encoding.Unicode.GetBytes(txtEditUserName.Text.Trim());
                int size = byteLen.Length;
                // Unicode here is UTF-16 at two bytes per char, so the limit is 30 chars; for
                // example, 31 chars give 62 bytes and are rejected.
                if (size > 60)
                {
                    InfoBox.Show("名字长度不能超过30个字符", "提示", MessageBoxButton.OK);
                    txtEditUserName.Text = txtUserName.Text;
                    // Too long: the shown name is restored and edit mode ends without a request.
                    // Set, not flipped, so a commit re-entered while the message shows cannot
                    // reopen it.
                    isEdit = false;
                    borderUserName.Visibility = Visibility.Hidden;
                    txtUserName.Visibility = Visibility.Visible;
                    return;
                }

                // The row, the text and GlobalData change only in the callback, after the request
                // returns; a name the server did not save closes the editor on the shown name.
                avm.UpdateUserInfoAsync(txtEditUserName.Text, null, null, (bool ok) =>
                   {
                       borderUserName.Visibility = Visibility.Hidden;
                       txtUserName.Visibility = Visibility.Visible;
                       isEdit = false;
                       if (!ok) return;
                       txtUserName.Text = txtEditUserName.Text;
                       //更改user数据
                       GlobalData.UserDetailInfo.realName = txtEditUserName.Text;
                       GlobalData.Account.name = txtEditUserName.Text;
                   });
            }
        }
        /// <summary>
        /// Same flow as UpdateUserName with the same 60-byte limit, but it passes only the position
        /// text and updates only UserDetailInfo.position on success.
        /// </summary>
        private void UpdatePosition()
        {
            if (isEditPosi)
            {
                //判断字符数
                byte[] byteLen = System.Text.Encoding.Unicode.GetBytes(txtEditPosition.Text.Trim());
                int size = byteLen.Length;
                if (size > 60)
                {
                    InfoBox.Show("名字长度不能超过30个字符", "提示", MessageBoxButton.OK);
                    txtEditPosition.Text = txtPosition.Text;
                    isEditPosi = false;
                    borderPosition.Visibility = Visibility.Hidden;
                    txtPosition.Visibility = Visibility.Visible;
                    return;
                }

                avm.UpdateUserInfoAsync(null, txtEditPosition.Text, null, (bool ok) =>
                {
                    // The editor closes whether or not the request succeeded, and the shown text
                    // stays unchanged on failure.
                    borderPosition.Visibility = Visibility.Hidden;
                    txtPosition.Visibility = Visibility.Visible;
                    isEditPosi = false;
                    if (!ok) return;
                    txtPosition.Text = txtEditPosition.Text;
                    //更改user数据
                    GlobalData.UserDetailInfo.position = txtEditPosition.Text;
                });
            }
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Enter commits both editors; each call returns at once unless its own flag is set, so
            // only an open editor sends a request.
            if (e.Key == Key.Enter)
            {
                UpdateUserName();
                UpdatePosition();
            }
        }

        private void BtnGetCode_Click(object sender, RoutedEventArgs e)
        {
            var mobile = txtNewMobile.Text.Trim();
            // Uses the same number and area-code check as BtnConfirm_Click; an invalid number
            // sends no code request.
            if (VerifyInfo.VerifyMobile(mobile, codeValue))
            {
                avm.GetUpdateMobileCode(this.codeValue, mobile,
                (bool ok) => 
                {
                    if (ok)
                    {
                        // After a code has been sent, the button gives way to a countdown label
                        // for the timer's duration.
                        btnGetCode.Visibility = Visibility.Hidden;
                        txtTime.Visibility = Visibility.Visible;
                        avm.StartTimer((int time) => 
                        {
                            // Each tick shows the remaining seconds, so a tick of 45 displays
                            // "45s".
                            txtTime.Text = time.ToString() + "s";
                        },
                        (bool end) => 
                        {
                            // When the timer ends, the button returns and any typed code is
                            // cleared, so a new code must be requested.
                            btnGetCode.Visibility = Visibility.Visible;
                            txtTime.Visibility = Visibility.Hidden;
                            txtVerificationCode.Text = string.Empty;
                        });
                    }
                });
            }
        }

        private void ImgAvatar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //显示新页面查看图片，并遮罩当前页面，可关闭新页面
            var avatarView = new AvatarView(GlobalData.UserDetailInfo.headImg)
            {
                Owner = Window.GetWindow(this)
            };
            avatarView.ShowDialog();
        }

        private void BtnUpdateAvatar_Click(object sender, RoutedEventArgs e)
        {
            var updateAvatar = new UpdateAvatar()
            {
                Owner = Window.GetWindow(this)
            };
            // Runs when the dialog raises AvatarUpdated and reloads the image from GlobalData; an
            // empty headImg leaves the current avatar or badge unchanged.
            updateAvatar.AvatarUpdated += (n1, n2) => 
            {
                if (!String.IsNullOrEmpty(GlobalData.UserDetailInfo.headImg))
                {
                    borderAlias.Visibility = Visibility.Hidden;
                    imgAvatar.Source = MeetingBar.Universals.FileCache.ImageCache(MeetingBar.Universals.GlobalData.UserDetailInfo.headImg, Universals.FileCache.ImageType.Avatars);
                }
            };
            updateAvatar.ShowDialog();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left button is no longer pressed; the empty catch
                // ignores that.
                this.DragMove();
            }
            catch { }
        }

        private void BtnCharacter_Click(object sender, RoutedEventArgs e)
        {
            var sceneKeysViewModel = new ViewModels.MeetingSceneViewModels.SceneKeysViewModel();
            // Requests user-type scene keys with an empty first argument, then opens the 3D window
            // in SetTdImage mode with the returned meeting and member keys.
            sceneKeysViewModel.GetMeetingKeys(String.Empty, (Models.MeetingSceneModels.SceneKeys keys) =>
            {
                MeetingScenes.MeetingSceneManager.Instance.Open3dWindow(
                    MeetingScenes.TdWindowType.SetTdImage,
                    keys.meetingKey, null, null, keys.memberKey
                    );
            }, ViewModels.MeetingSceneViewModels.SceneKeysViewModel.KeyType.user);
        }
    }
}
