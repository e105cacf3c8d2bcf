/*
 * Shows the signed-in user's profile and lets the user edit it in place: name, position, avatar
 * and bound mobile number, plus a button that opens a 3D window. Loaded fills the fields from the
 * shared account data in Universals.GlobalData, and each successful edit writes the new value back
 * there. Name and position use the same pattern: a first click opens an editor, and a second
 * click, focus loss or Enter commits it through AccountViewModel. Changing the mobile number takes
 * a verification code sent to the new number. A successful change then swaps the main window for a
 * new login window.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using MeetingBar.ViewModels.AccountViewModels;
using MeetingBar.Views.CustomControls.Login;
using MeetingBar.Views.Windows;

namespace MeetingBar.Views.CustomControls.MainMeeting
{
    /// <summary>
    /// NewUserInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class NewUserInfoView : UserControl
    {
        /// <summary>
        /// Assigned only in the Loaded handler, so every handler that calls the view model relies
        /// on the control having loaded first.
        /// </summary>
        private AccountViewModel avm;
        Window mainWin = null;
        /// <summary>
        /// True while the area-code picker is hidden, so the next click shows it. A selection
        /// resets it to true.
        /// </summary>
        bool isShowCode = true;
        /// <summary>
        /// Area code without the "+" that is passed to mobile verification, code sending and the
        /// mobile update. Only a non-empty selection replaces it.
        /// </summary>
        string codeValue = "86";
        /// <summary>
        /// True while the name editor is open. UpdateUserName does nothing while it is false.
        /// </summary>
        bool isEdit = false;
        /// <summary>
        /// Same role as isEdit, but for the position editor and UpdatePosition.
        /// </summary>
        bool isEditPosi = false;
        /// <summary>
        /// The main window is kept so that a successful mobile change can close it.
        /// </summary>
        public NewUserInfoView(Window main)
        {
            InitializeComponent();
            mainWin = main;
            this.Loaded += NewUserInfoView_Loaded;
        }

        /// <summary>
        /// Write-only. It adds a "+" to the button label, for example a code of "1" shows as "+1".
        /// It does not change codeValue.
        /// </summary>
        private string CurrentAreaCode
        {
            set { btnSelectAreaCode.Content = "+" + value; }
        }

        /// <summary>
        /// Runs on each Loaded event and reads global data, so the fields show whatever was last
        /// stored there.
        /// </summary>
        private void NewUserInfoView_Loaded(object sender, RoutedEventArgs e)
        {
            avm = AccountViewModel.Instance;
            txtUserName.Text = Universals.GlobalData.Account.name;
            txtUserMobile.Text = Universals.GlobalData.Account.mobile;
            txtPosition.Text = Universals.GlobalData.UserDetailInfo.position; //职位

            if (!string.IsNullOrEmpty(Universals.GlobalData.UserDetailInfo.headImg))
            {
                borderAlias.Visibility = Visibility.Hidden;
                imgAvatar.Source = Universals.FileCache.ImageCache(Universals.GlobalData.UserDetailInfo.headImg, Universals.FileCache.ImageType.Avatars);
            }
            else
            {
                // With no avatar image, a one-letter alias is shown in its place.
                borderAlias.Visibility = Visibility.Visible;
                var name = txtUserName.Text.Trim();
                if (!string.IsNullOrEmpty(name))
                {
                    // Takes the last character of the trimmed name, for example "abc" gives "c".
                    // An empty or blank name leaves the alias text as it was.
                    txtAlias.Text = name.Substring(name.Length - 1, 1);
                }
            }

            // The company name arrives in a callback. Without a company group id, the field keeps
            // its XAML content.
            if (!string.IsNullOrEmpty(Universals.GlobalData.UserDetailInfo.companyGroupId))
            {
                //通过公司Id，获取公司名称Model
                ViewModels.MeetingViewModels.CompanyInfoViewModel.Instance.GetCompanyInfoAsync(Universals.GlobalData.UserDetailInfo.companyGroupId, c =>
                {
                    txtCompanyName.Text = c.CompanyName;
                });
            }
        }

        /// <summary>
        /// 改换手机号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnReplaceMobile_Click(object sender, RoutedEventArgs e)
        {
            gridChangeMobile.Visibility = Visibility.Visible;
            // The panel is prefilled from UserDetailInfo.mobile, while the header field above
            // reads Account.mobile.
            txtMobile.Text = Universals.GlobalData.UserDetailInfo.mobile;
        }

        /// <summary>
        /// 显示国际战（弹出）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSelectAreaCode_Click(object sender, RoutedEventArgs e)
        {
            if (isShowCode) //如果国际战不可见
            {
                areaCode.Visibility = Visibility.Visible;
                isShowCode = false;
            }
            else if (!isShowCode) //如果国际战可见
            {
                areaCode.Visibility = Visibility.Hidden;
                isShowCode = true;
            }
            else
            {
            }
        }

        /// <summary>
        /// 确认改绑手机号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            var newMobile = txtNewMobile.Text.Trim();
            var code = txtVerificationCode.Text.Trim();
            // The code check runs before the mobile check, so an empty code shows its message even
            // when the number is also invalid. An invalid number returns without a message here.
            if (string.IsNullOrEmpty(txtVerificationCode.Text.Trim()))
            {
                InfoBox.Show(this.TryFindResource("ResInputVerificationCode").ToString(), "", MessageBoxButton.OK);
                return;
            }
            //验证用户输入的手机号
            else if (Universals.VerifyInfo.VerifyMobile(newMobile, codeValue))
            {
                avm.UpdateMobileAsync(codeValue, newMobile, code, ok =>
                {
                    if (ok)
                    {
                        InfoBox.Show(this.TryFindResource("ResReloginHint").ToString(), "", MessageBoxButton.OK);
                        // On success, auto-login is switched off with the "0" flag and a new login
                        // window is shown. Then IsLoginOut is set just before the main window
                        // closes. Without a main window, only the login window appears.
                        Universals.GlobalData.AutoLogin = "0";
                        Views.Windows.Login login = new Windows.Login();
                        login.Show();
                        if (mainWin != null)
                        {
                            Universals.GlobalData.IsLoginOut = true;
                            mainWin.Close();
                        }
                    }
                });
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Only hides the panel. The new mobile and code fields keep their text for the next
            // time it opens.
            gridChangeMobile.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 区号回调（选择国家/地区）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void areaCode_AreaCodeSelected(object sender, Views.CustomControls.Login.AreaCodeEventArgs e)
        {
            // An empty code leaves both the label and codeValue unchanged, but the visibility flag
            // is still reset.
            if (!string.IsNullOrEmpty(e.Code))
            {
                CurrentAreaCode = e.Code;
                codeValue = e.Code;
            }
            isShowCode = true;
        }

        /// <summary>
        /// 编辑姓名
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditUserName_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The first click copies the shown name into the editor and focuses it. Any later
            // click while isEdit is true commits instead.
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

        /// <summary>
        /// Losing focus is a commit path too. UpdateUserName's isEdit guard makes extra triggers
        /// after the editor closes do nothing.
        /// </summary>
        private void TxtEditUserName_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            UpdateUserName();
        }

        private void UpdateUserName()
        {
            if (isEdit)
            {
                // The limit counts UTF-16 bytes, so 60 bytes means 30 code units. For example, a
                // 31-character name is 62 bytes and is rejected. The check uses trimmed text, but
                // the untrimmed text is sent and stored.
                var nameByte = Encoding.Unicode.GetBytes(txtEditUserName.Text.Trim());
                if (nameByte.Length > 60)
                {
                    InfoBox.Show(this.TryFindResource("ResNameLength").ToString(), "", MessageBoxButton.OK);
                    // Over the limit, the shown name is restored into the editor and the editor is
                    // closed. Set, not flipped, so a commit re-entered while the message shows
                    // cannot reopen it.
                    txtEditUserName.Text = txtUserName.Text;
                    isEdit = false;
                    borderUserName.Visibility = Visibility.Hidden;
                    txtUserName.Visibility = Visibility.Visible;
                }
                else
                    avm.UpdateUserInfoAsync(txtEditUserName.Text, null, null, ok =>
                    {
                        // The display and isEdit are only updated here, when the request returns. A
                        // name the server did not save closes the editor on the shown name.
                        borderUserName.Visibility = Visibility.Hidden;
                        txtUserName.Visibility = Visibility.Visible;
                        isEdit = false;
                        if (!ok) return;
                        // On success, the shown name and both global copies take the editor text,
                        // so a later Loaded shows the new name.
                        txtUserName.Text = txtEditUserName.Text;

                        Universals.GlobalData.UserDetailInfo.realName = txtEditUserName.Text;
                        Universals.GlobalData.Account.name = txtEditUserName.Text;

                    });
            }
        }

        /// <summary>
        /// 编辑职位
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditPosition_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same open-or-commit toggle as the name editor, driven by isEditPosi.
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

        private void UpdatePosition()
        {
            if (isEditPosi)
            {
                // Uses the same 60-byte UTF-16 limit and the same length message as the name.
                var nameByte = Encoding.Unicode.GetBytes(txtEditPosition.Text.Trim());
                if (nameByte.Length > 60)
                {
                    InfoBox.Show(this.TryFindResource("ResNameLength").ToString(), "", MessageBoxButton.OK);
                    txtEditPosition.Text = txtPosition.Text;
                    isEditPosi = false;
                    borderPosition.Visibility = Visibility.Hidden;
                    txtPosition.Visibility = Visibility.Visible;
                }
                else
                    avm.UpdateUserInfoAsync(null, txtEditPosition.Text, null, ok =>
                    {
                        borderPosition.Visibility = Visibility.Hidden;
                        txtPosition.Visibility = Visibility.Visible;
                        isEditPosi = false;
                        if (!ok) return;
                        // Only the display and UserDetailInfo.position are updated. No Account
                        // field holds the position.
                        txtPosition.Text = txtEditPosition.Text;
                        Universals.GlobalData.UserDetailInfo.position = txtEditPosition.Text;
                    });
            }
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Enter commits both editors, but each method returns at once unless its own flag is
            // set, so only an open editor is committed.
            if (e.Key == Key.Enter)
            {
                UpdateUserName();
                UpdatePosition();
            }
        }

        /// <summary>
        /// 获取验证码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnGetCode_Click(object sender, RoutedEventArgs e)
        {
            var newMobile = txtNewMobile.Text.Trim();
            // The number is checked against the current area code before any request. An invalid
            // number does nothing here.
            if (Universals.VerifyInfo.VerifyMobile(newMobile, codeValue))
            {
                avm.GetUpdateMobileCode(codeValue, newMobile, ok =>
                {
                    if (ok)
                    {
                        btnGetCode.Visibility = Visibility.Hidden;
                        txtTime.Visibility = Visibility.Visible;
                        // The first callback shows the remaining time with an "s" suffix, for
                        // example 5 gives "5s". The second callback runs when the countdown ends.
                        avm.StartTimer(time =>
                        {
                            txtTime.Text = time.ToString() + "s";
                        }, end =>
                        {
                            btnGetCode.Visibility = Visibility.Visible;
                            txtTime.Visibility = Visibility.Hidden;
                            // When the countdown ends, the entered code is cleared, so confirming
                            // afterwards hits the empty-code message until a new code is typed.
                            txtVerificationCode.Text = string.Empty;
                        });
                    }
                });
            }
        }

        private void ImgAvatar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens a modal view of the current avatar, owned by the window that hosts this
            // control.
            AvatarView avatarView = new Windows.AvatarView(Universals.GlobalData.UserDetailInfo.headImg);
            avatarView.Owner = Window.GetWindow(this);
            avatarView.ShowDialog();
        }

        private void BtnUpdateAvatar_Click(object sender, RoutedEventArgs e)
        {
            UpdateAvatar updateAvatar = new Windows.UpdateAvatar();
            updateAvatar.Owner = Window.GetWindow(this);
            // The handler is attached before ShowDialog, which blocks until the dialog closes. It
            // reads the new image path from global data. If that path is empty, the alias stays
            // visible.
            updateAvatar.AvatarUpdated += (n1, n2) =>
            {
                if (!string.IsNullOrEmpty(Universals.GlobalData.UserDetailInfo.headImg))
                {
                    borderAlias.Visibility = Visibility.Hidden;
                    imgAvatar.Source = Universals.FileCache.ImageCache(Universals.GlobalData.UserDetailInfo.headImg, Universals.FileCache.ImageType.Avatars);
                }
            };
            updateAvatar.ShowDialog();
        }

        /// <summary>
        /// 创建元宇宙-获取密钥对
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCharacter_Click(object sender, RoutedEventArgs e)
        {
            // Requests a key pair of the user key type with an empty first argument. The callback
            // opens the 3D window with the meeting key and member key and passes null for the two
            // middle arguments.
            ViewModels.MeetingSceneViewModels.SceneKeysViewModel keyVM = new ViewModels.MeetingSceneViewModels.SceneKeysViewModel();
            keyVM.GetMeetingKeys(string.Empty, keys =>
            {
                MeetingScenes.MeetingSceneManager.Instance.Open3dWindow(MeetingScenes.TdWindowType.SetTdImage, keys.meetingKey, null, null, keys.memberKey);
            }, keyType: ViewModels.MeetingSceneViewModels.SceneKeysViewModel.KeyType.user);
        }

        /// <summary>
        /// 关闭界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, MouseButtonEventArgs e)
        {
            // Subscribers receive a null sender and null event args.
            InfoClose?.Invoke(null, null);
        }

        /// <summary>
        /// 关闭事件
        /// </summary>
        public event EventHandler InfoClose;
    }
}
