/*
 * Drives one form that serves both new-account registration and password reset, chosen by the
 * constructor flag. That flag decides whether the agreement row shows and which account view-model
 * calls the confirm and get-code buttons make. The selected dialling code starts at 86 and is kept
 * in codeValue, which every phone check and request pairs with the trimmed phone number.
 * Requesting a code swaps the button for a countdown run by the shared view model's timer. A
 * successful submit raises BackAccountLogin so the host can return to the login view.
 */
using MeetingBar.Universals;
using MeetingBar.ViewModels.AccountViewModels;
using MeetingBar.Views.Windows;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace MeetingBar.Views.CustomControls.Login
{
    /// <summary>
    /// UserRegister.xaml 的交互逻辑
    /// </summary>
    public partial class UserRegister : UserControl
    {
        /// <summary>
        /// Shared account view model, fetched only when the control loads; every handler that calls
        /// it relies on Loaded having run first.
        /// </summary>
        private AccountViewModel avm;
        /// <summary>
        /// True for registration, false for password reset; set once in the constructor and read by
        /// the confirm and get-code handlers.
        /// </summary>
        private bool isRegister = false;

        /// <summary>
        /// Dialling code without the plus sign; replaced only by a non-empty selection from the
        /// area-code list.
        /// </summary>
        private string codeValue = "86";
        /// <summary>
        /// True when the next click on the area-code button should show the list rather than hide
        /// it.
        /// </summary>
        private bool isShowCode = true;

        /// <summary>
        /// Raised with null sender and arguments, both by the back button and after a successful
        /// registration or reset.
        /// </summary>
        public event EventHandler BackAccountLogin;

        /// <summary>
        /// Defaults to registration; the agreement row's visibility is applied later, in the Loaded
        /// handler, once the named elements exist.
        /// </summary>
        public UserRegister(bool reg = true)
        {
            InitializeComponent();
            isRegister = reg;
            this.Loaded += UserRegister_Loaded;
        }

        private void UserRegister_Loaded(object sender, RoutedEventArgs e)
        {
            avm = AccountViewModel.Instance;
            if (isRegister)
                spUserAgreement.Visibility = Visibility.Visible;
            else
                spUserAgreement.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Write-only caption setter that adds a leading plus, so a value of 86 shows "+86";
        /// codeValue has to be updated separately.
        /// </summary>
        private string AreaCodeContent
        {
            set
            {
                btnSelectAreaCode.Content = "+" + value;
            }
        }

        #region 密码输入框Hint设置
        private void txtPwd_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordVisualText();
        }

        /// <summary>
        /// An empty box gets the "visualText" resource as its background, acting as a hint, and
        /// clearing the background once text exists hides it; the resource reference follows any
        /// later change to that resource.
        /// </summary>
        private void PasswordVisualText()
        {
            if (string.IsNullOrEmpty(txtPwd.Password))
            {
                txtPwd.SetResourceReference(BackgroundProperty, "visualText");
            }
            else
            {
                txtPwd.Background = null;
            }
        }
        #endregion

        private void btnBackAccountLogin_Click(object sender, RoutedEventArgs e)
        {
            //跳转到第一个界面
            BackAccountLogin?.Invoke(null, null);
        }

        //选中地区代码
        private void btnSelectAreaCode_Click(object sender, RoutedEventArgs e)
        {
            // Alternates the list's visibility on each click, flipping isShowCode to match.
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
            if (!String.IsNullOrEmpty(e.Code))
            {
                AreaCodeContent = e.Code;
                codeValue = e.Code;
            }
            // Resetting the flag makes the next button click show the list again, even when the
            // selection carried no code.
            isShowCode = true;
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            if (isRegister)
                AccountRegister();
            else
                ForgetPassword();
        }

        //注册
        private void AccountRegister()
        {
            var phoneNumber = txtPhoneNum.Text.Trim();
            // Reads whichever password box is visible, because the two boxes are copied into each
            // other only when the show-password box toggles.
            var pwdText= txtPwdShow.Visibility == Visibility.Visible ? txtPwdShow.Text : txtPwd.Password;
            var verificationCode = txtVerificationCode.Text.Trim(); 
            // Only registration requires the agreement checkbox, and it is checked before any
            // other input.
            if (cbAgree.IsChecked != true)
            {
                FloatingInfo floatingInfo = new FloatingInfo(this.TryFindResource("ResUserServiceAgreement").ToString());
                floatingInfo.Show();
                return;
            }
            if (string.IsNullOrEmpty(txtVerificationCode.Text.Trim()))
            {
                InfoBox.Show(this.TryFindResource("ResInputVerificationCode").ToString(), "", MessageBoxButton.OK);
                return;
            }
            // When either check fails the method returns without sending a request; what the user
            // sees then depends on VerifyInfo.
            if (VerifyInfo.VerifyMobile(phoneNumber, codeValue)
               && VerifyInfo.VerifyPwd(pwdText))//验证手机号和密码输入是否正确
            {
                // Only the success branch does anything: on ok it confirms and raises
                // BackAccountLogin, and on failure this control takes no further action.
                avm.UserRegisterAsync(codeValue, phoneNumber, verificationCode, pwdText, (ok) =>
                {
                    if (ok)
                    {
                        InfoBox.Show(this.TryFindResource("ResRegistrationSuccess").ToString(), "", MessageBoxButton.OK);
                        BackAccountLogin?.Invoke(null, null);
                    }
                });
            }
        }

        //修改密码
        private void ForgetPassword()
        {
            // Same flow as registration minus the agreement check, ending in a password reset
            // request.
            var phoneNumber = txtPhoneNum.Text.Trim();
            var pwdText = txtPwdShow.Visibility == Visibility.Visible ? txtPwdShow.Text : txtPwd.Password;
            var verificationCode = txtVerificationCode.Text.Trim();
            if (string.IsNullOrEmpty(txtVerificationCode.Text.Trim()))
            {
                InfoBox.Show(this.TryFindResource("ResInputVerificationCode").ToString(), "", MessageBoxButton.OK);
                return;
            }
            if (VerifyInfo.VerifyMobile(phoneNumber, codeValue)
               && VerifyInfo.VerifyPwd(pwdText))//验证手机号和密码输入是否正确
            {

                avm.ForgetPasswordAsync(codeValue, phoneNumber, verificationCode, pwdText, (ok) =>
                {
                    if (ok)
                    {
                        InfoBox.Show(this.TryFindResource("ResSettingPwdsuccessful").ToString(), "", MessageBoxButton.OK);
                        BackAccountLogin?.Invoke(null, null);
                    }
                });
            }
        }

        private void BtnGetCode_Click(object sender, RoutedEventArgs e)
        {
            var phoneNumber = txtPhoneNum.Text.Trim();
            // Only a number valid for the current dialling code triggers a request; the mode picks
            // the register or reset code call, and either starts the countdown only on success.
            if (VerifyInfo.VerifyMobile(phoneNumber, codeValue))
            {
                if (isRegister)
                    avm.GetRegisterCode(codeValue, phoneNumber, (ok) =>
                    {
                        if (ok)
                            TimerView();

                    });
                else
                    avm.GetForgetCodeAsync(codeValue, phoneNumber, (ok) =>
                    {
                        if (ok)
                            TimerView();
                    });
            }
        }

        private void TimerView()
        {
            btnGetCode.Visibility = Visibility.Collapsed;
            txtTime.Visibility = Visibility.Visible;
            // The first callback receives the timer's value and shows it with an "s", so 45
            // becomes "45s"; the second restores the get-code button when the timer ends.
            avm.StartTimer((time) =>
            {
                txtTime.Text = time + "s";
            }, (end) =>
            {
                btnGetCode.Visibility = Visibility.Visible;
                txtTime.Visibility = Visibility.Collapsed;
            });
        }

        private void BtnProtocol_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hands a fixed privacy-page address to explorer.exe; any failure to start the
                // process is swallowed.
                Process.Start("explorer.exe", "http://h5.meetvendor.example/privacy.html");
            }
            catch
            {

            }
        }

        private void CbSetPwd_Checked(object sender, RoutedEventArgs e)
        {
            txtPwd.Visibility = Visibility.Collapsed;
            txtPwdShow.Visibility = Visibility.Visible;
            // Copies the masked password into the plain box so the shown text starts out equal.
            txtPwdShow.Text = txtPwd.Password;
        }

        private void CbSetPwd_Unchecked(object sender, RoutedEventArgs e)
        {
            txtPwd.Visibility = Visibility.Visible;
            txtPwdShow.Visibility = Visibility.Collapsed;
            // Edits made while the password is shown reach the PasswordBox only here; until then the
            // submit paths read the shown box.
            txtPwd.Password = txtPwdShow.Text;
        }
    }
}
