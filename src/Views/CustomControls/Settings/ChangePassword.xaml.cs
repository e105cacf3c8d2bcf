/*
 * Lets a signed-in user reset their password with a verification code sent to the account's mobile
 * number. The Loaded handler fetches the AccountViewModel singleton and fills the mobile and
 * area-code display from GlobalData.Account, so every button handler depends on Loaded having run
 * first. Requesting a code swaps the button for a countdown driven by avm.StartTimer. Submitting
 * checks the input locally, then calls ResetPwd. On success the user is logged out: auto login is
 * cleared, a Login window opens, and the window hosting this control closes. A check box switches
 * between a PasswordBox and a plain TextBox, and the text is copied across on each switch.
 */
using MeetingBar.Universals;
using MeetingBar.Views.CustomControls.Login;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MeetingBar.Views.CustomControls.Settings
{
    /// <summary>
    /// ChangePassword.xaml 的交互逻辑
    /// </summary>
    public partial class ChangePassword : UserControl
    {
        /// <summary>
        /// Assigned in the Loaded handler, not in the constructor.
        /// </summary>
        ViewModels.AccountViewModels.AccountViewModel avm;

        public ChangePassword()
        {
            InitializeComponent();
            Loaded += ChangePassword_Loaded;
        }

        private void ChangePassword_Loaded(object sender, RoutedEventArgs e)
        {
            avm = ViewModels.AccountViewModels.AccountViewModel.Instance;
            // Display only; BtnGetCode_Click reads GlobalData.Account directly rather than this
            // box.
            txtMobile.Text = GlobalData.Account.mobile;
            CurrentAreaCode = GlobalData.Account.areaCode;
        }

        //重置密码
        private void ChangePwd_Click(object sender, RoutedEventArgs e)
        {
            // Leading and trailing spaces are dropped before both validation and sending. While the
            // password is shown, the plain box holds the edits.
            var pwd = (this.txtPwdShow.Visibility == Visibility.Visible ? this.txtPwdShow.Text : this.txtPwd.Password).Trim();
            // VerifyPwd shows its own message on failure, so nothing else happens here on false.
            if (VerifyPwd(pwd))
            {
                // The code and the new password go to the view model, which reports the outcome as
                // a bool to this callback.
                avm.ResetPwd(this.txtVerificationCode.Text.Trim(), pwd,(ok) =>
                {
                    if (ok)
                    {
                        InfoBox.Show(this.TryFindResource("ResPwdChanged").ToString(), "", MessageBoxButton.OK);
                        // The order matches the log-out button in GeneralSettings: clear auto
                        // login, open Login, then close the host window.
                        GlobalData.AutoLogin = "0";
                        var login = new Windows.Login();
                        login.Show();
                        // The loop moves up before it tests, so the direct Parent itself is never
                        // checked. The first Window above it is closed. If no Window is found, the
                        // loop ends at null and the new Login window stays open beside the current
                        // one.
                        FrameworkElement parent = this.Parent as FrameworkElement;//循环找位置直到找到window
                        while (parent != null)
                        {
                            parent = parent.Parent as FrameworkElement;
                            if (parent is Window)
                            {
                                // Set before Close, so the flag already reads true while the
                                // window closes.
                                GlobalData.IsLoginOut = true;
                                ((Window)parent).Close();
                                break;
                            }
                        }
                    }
                });
            }
        }


        //验证账号密码
        private bool VerifyPwd(string pwd)
        {
            //判断密码是否为空
            if (string.IsNullOrEmpty(pwd))
            {
                // The checks run in order (empty, format via RegExp.VerifyPwd, then verification
                // code), and the first failure returns, so each click shows at most one message.
                InfoBox.Show(MsgShow.InputPassword, "", MessageBoxButton.OK);
                return false;
            }
            if (!RegExp.VerifyPwd(pwd))
            {
                InfoBox.Show(MsgShow.InputCorrectPassword, "", MessageBoxButton.OK);
                return false;
            }
            // Trimmed only for this test; ChangePwd_Click trims its own copy when sending.
            if (string.IsNullOrEmpty(this.txtVerificationCode.Text.Trim()))
            {
                InfoBox.Show(this.TryFindResource("ResInputVerificationCode").ToString(), "", MessageBoxButton.OK);
                return false;
            }
            return true;
        }



        //显示密码
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The plain box is filled from the PasswordBox so both views hold the same text.
            txtPwd.Visibility = Visibility.Hidden;
            txtPwdShow.Visibility = Visibility.Visible;
            txtPwdShow.Text = txtPwd.Password;
        }
        //密码不可见
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            txtPwd.Visibility = Visibility.Visible;
            txtPwdShow.Visibility = Visibility.Hidden;
            // Copying back keeps edits made while the password was visible.
            txtPwd.Password = txtPwdShow.Text;
        }
        private void txtPwd_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // An empty box takes its background from the "visualText" resource through a resource
            // reference; any input sets the background to null.
            if (string.IsNullOrEmpty(this.txtPwd.Password))
            {
                this.txtPwd.SetResourceReference(BackgroundProperty, "visualText");
            }
            else
            {
                this.txtPwd.Background = null;
            }
        }

        /// <summary>
        /// True means the area-code list is hidden and the next click shows it. codeValue starts as
        /// "86" and is overwritten in Loaded.
        /// </summary>
        bool isShowCode = true;
        string codeValue = "86";
        //区号显示
        private string CurrentAreaCode
        {
            set
            {
                // Write-only; for example, the value "86" makes the button read "+86".
                this.btnSelectAreaCode.Content = "+" + value;
                codeValue = value;
            }
        }
        //显示或隐藏区号
        private void btnSelectAreaCode_Click(object sender, RoutedEventArgs e)
        {
            if (isShowCode)
            {
                this.areaCode.Visibility = Visibility.Visible;
                isShowCode = false;
            }
            else if (!isShowCode)
            {
                this.areaCode.Visibility = Visibility.Hidden;
                isShowCode = true;
            }
        }
        //选择区号
        private void areaCode_AreaCodeSelected(object sender, AreaCodeEventArgs e)
        {
            // An empty code keeps the previous selection. Either way the flag is reset, so the
            // next button click shows the list again.
            if (!string.IsNullOrEmpty(e.Code))
            {
                this.CurrentAreaCode = e.Code;
                codeValue = e.Code;
            }
            isShowCode = true;
        }

        //获取验证码
        private void BtnGetCode_Click(object sender, RoutedEventArgs e)
        {
            // The area code and mobile come from the stored account, not from the area-code
            // picker.
            avm.GetVerificationCode(GlobalData.Account.areaCode, GlobalData.Account.mobile, (ok) =>
            {
                if (ok)
                {
                    this.btnGetCode.Visibility = Visibility.Hidden;
                    this.txtTime.Visibility = Visibility.Visible;
                    // Each tick writes the remaining seconds with an "s" suffix (59 shows "59s").
                    // The end callback restores the button and clears any entered code.
                    avm.StartTimer((time) =>
                    {
                        this.txtTime.Text = time.ToString() + "s";
                    }, (end) =>
                    {
                        this.btnGetCode.Visibility = Visibility.Visible;
                        this.txtTime.Visibility = Visibility.Hidden;
                        this.txtVerificationCode.Text = string.Empty;
                    });
                }
            });
        }
    }
}
