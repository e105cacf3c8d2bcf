/*
 * Drives the phone-and-password login form. On Loaded it reads the stored user record and refills
 * the phone number. When the remember flag is "1" it also refills the decrypted password, and it
 * signs in at once when the auto-login flag is "1". UserLogin validates the input, posts the MD5
 * hash of the password in a signed payload, keeps the returned account in GlobalData, raises
 * LoginMeeting and saves the password encrypted. The area code comes from the embedded AreaCode
 * picker, and the other events only tell the host which panel to show.
 */
using MeetingBar.Universals;
using MeetingBar.Universals.DBQuery;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace MeetingBar.Views.CustomControls.Login
{
    /// <summary>
    /// LoginMain.xaml 的交互逻辑
    /// </summary>
    public partial class LoginMain : UserControl
    {
        /// <summary>
        /// Created on every Loaded and disposed after a successful login; UserLogin uses it to save
        /// the credentials.
        /// </summary>
        StartUser startUser = null;

        public event EventHandler LoginMeeting;
        public event EventHandler<QrCodeInfoEventArgs> ShowWechatQrCode;
        public event EventHandler<QrCodeInfoEventArgs> ShowAppQrCode;
        public event EventHandler ShowRegister;
        public event EventHandler ShowForgetPassword;

        /// <summary>
        /// Area code without the plus sign, used both to validate the mobile number and as the
        /// areaCode sent with the login.
        /// </summary>
        string codeValue = "86";

        public LoginMain()
        {
            InitializeComponent();
            this.Loaded += LoginMain_Loaded;
        }

        /// <summary>
        /// True while the picker is hidden, so the next click on the area code button shows it.
        /// </summary>
        bool isShowCode = true;

        private void LoginMain_Loaded(object sender, RoutedEventArgs e)
        {
            btnLogin.Focus();

            startUser = new StartUser();
            startUser.GetStartUserInfo();

            // Prefilling needs both a stored account and a stored password; otherwise the boxes
            // stay empty.
            if (!string.IsNullOrEmpty(startUser.Account) && !string.IsNullOrEmpty(startUser.Pwd))
            {
                txtPhoneNum.Text = startUser.Account;

                if (GlobalData.RememberPwd == "1")
                {
                    cbRememberPwd.IsChecked = true;
                    // Stored passwords are hex-encoded and then encrypted, so reading one decrypts
                    // first and then turns the hex back into text.
                    txtPwd.Password = CryptoService.ConvertHexToString(CryptoService.Decrypt(startUser.Pwd));
                }
                else
                {
                    cbRememberPwd.IsChecked = false;
                    txtPwd.Password = string.Empty;
                }
            }

            // This check is independent of the prefill above, so auto-login decrypts whatever
            // password the record holds.
            if (GlobalData.AutoLogin == "1")
            {
                txtPwd.Password = CryptoService.ConvertHexToString(CryptoService.Decrypt(startUser.Pwd));
                cbAutoLogin.IsChecked = true;

                // 自动登录
                UserLogin();
            }
            else
            {
                cbAutoLogin.IsChecked = false;
            }
        }

        private string CurrentAreaCode
        {
            set { btnSelectAreaCode.Content = "+" + value; }
        }

        private void txtPwd_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // 密码框更改时
            PasswordVisualText();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // 显示明文密码
            txtPwd.Visibility = Visibility.Collapsed;
            txtPwdShow.Visibility = Visibility.Visible;

            // Copying the text across keeps what was typed when the visible box is shown; the
            // unchecked handler copies it back.
            txtPwdShow.Text = txtPwd.Password;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            txtPwd.Visibility = Visibility.Visible;
            txtPwdShow.Visibility = Visibility.Collapsed;

            // Setting Password raises PasswordChanged, which refreshes the hint background.
            txtPwd.Password = txtPwdShow.Text;
        }

        /// <summary>
        /// 密码框显示提示文本
        /// </summary>
        private void PasswordVisualText()
        {
            if (string.IsNullOrEmpty(txtPwd.Password))
            {
                // A resource reference keeps following the visualText resource if it is replaced,
                // unlike a one-time lookup.
                txtPwd.SetResourceReference(Control.BackgroundProperty, "visualText");
            }
            else
            {
                txtPwd.Background = null;
            }
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            UserLogin();
        }

        private async void UserLogin()
        {
            string phoneNum = txtPhoneNum.Text.Trim();
            // Trimmed before it is checked, hashed and stored, so surrounding spaces never become
            // part of the password. While the password is shown, the visible box holds the edits.
            string pwd = (txtPwdShow.Visibility == Visibility.Visible ? txtPwdShow.Text : txtPwd.Password).Trim();
            
            // When either check fails, the method returns without a request.
            if (VerifyInfo.VerifyMobile(phoneNum, codeValue) && VerifyInfo.VerifyPwd(pwd))
            {
                string loginUrl = GlobalData.Host + "/api/v2/login";
                Models.LoginModels.LoginPostData lpd = new Models.LoginModels.LoginPostData()
                {
                    timestamp = Utility.GetTimestamp(),
                    areaCode = codeValue,
                    mobile = phoneNum,
                    password = CryptoService.GetMd5Hash(pwd),
                };
                // The signature is computed from the filled object, so it must come after the
                // initializer.
                lpd.signature = lpd.SetSignature();

                // Parameters sent with the body: the timestamp matches the signed payload's
                // timestamp, and the token is sent empty.
                var dicParams = new System.Collections.Generic.Dictionary<string, string>
                {
                    ["timestamp"] = lpd.timestamp,
                    ["token"] = "",
                    ["versionid"] = lpd.versionId
                };

                GlobalData.Account = await DataRequestAdapter.HttpPostRequestDataAsync<Models.LoginModels.UserAccount>(loginUrl, dicParams, lpd);

                // A null account skips the save below, so a failed login leaves the stored record
                // unchanged.
                if (GlobalData.Account != null)
                {
                    GlobalData.Account.areaCode = codeValue;
                    LoginMeeting?.Invoke(null, null);

                    // The password is saved whatever the remember flag says, and Loaded decides
                    // whether to put it back. Saving hex-encodes and then encrypts, the reverse of
                    // the decrypt-then-decode on load.
                    startUser.InsertUser(phoneNum, CryptoService.Encrypt(CryptoService.ConvertStringToHex(pwd)));
                    startUser.Account = phoneNum;
                    startUser.Pwd = CryptoService.Encrypt(CryptoService.ConvertStringToHex(pwd));
                    // After disposal the record is not used again until the next Loaded creates a
                    // new one.
                    startUser.Dispose();
                }
            }
        }

        private void btnShowReg_Click(object sender, RoutedEventArgs e)
        {
            ShowRegister?.Invoke(null, null);
        }

        private void btnWechatQr_Click(object sender, RoutedEventArgs e)
        {
            ShowWechatQrCode?.Invoke(this, new QrCodeInfoEventArgs());
        }

        private void btnAppQr_Click(object sender, RoutedEventArgs e)
        {
            ShowAppQrCode?.Invoke(this, new QrCodeInfoEventArgs());
        }

        /// <summary>
        /// Toggles the picker. isShowCode is also reset in areaCode_AreaCodeSelected, because the
        /// picker collapses itself after a pick.
        /// </summary>
        private void btnSelectAreaCode_Click(object sender, RoutedEventArgs e)
        {
            if (isShowCode)
            {
                areaCode.Visibility = Visibility.Visible;
                isShowCode = false;
            }
            else if (!isShowCode)
            {
                areaCode.Visibility = Visibility.Collapsed;
                isShowCode = true;
            }
        }

        private void areaCode_AreaCodeSelected(object sender, AreaCodeEventArgs e)
        {
            // An empty code keeps the previous selection, for example still 86.
            if (!string.IsNullOrEmpty(e.Code))
            {
                CurrentAreaCode = e.Code;
                codeValue = e.Code;
            }

            isShowCode = true;
        }

        private void CbAutoLogin_Checked(object sender, RoutedEventArgs e)
        {
            // Turning auto-login on also turns on remember-password; turning it off leaves that
            // flag alone.
            GlobalData.RememberPwd = "1";
            GlobalData.AutoLogin = "1";
        }

        private void CbAutoLogin_Unchecked(object sender, RoutedEventArgs e)
        {
            GlobalData.AutoLogin = "0";
        }

        private void BtnForgetPwd_Click(object sender, RoutedEventArgs e)
        {
            ShowForgetPassword?.Invoke(null, null);
        }

        private void UserControl_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // PreviewKeyDown tunnels, so Enter pressed in any child box reaches this handler first
            // and starts the login.
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                UserLogin();
                // Handled, so a focused login button does not click and sign in a second time.
                e.Handled = true;
            }
        }

        private void CbRememberPwd_Checked(object sender, RoutedEventArgs e)
        {
            GlobalData.RememberPwd = "1";
        }

        private void CbRememberPwd_Unchecked(object sender, RoutedEventArgs e)
        {
            GlobalData.RememberPwd = "0";
        }
    }

    public class QrCodeInfoEventArgs : EventArgs
    {
        public string ImageUrl { get; set; }
        public string Description { get; set; }
    }
}
