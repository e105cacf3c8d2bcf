/*
 * Shows a login QR code and reports when it has been used. The parameterless constructor passes wb
 * to a WeChat login view model, which supplies the code image. When that login completes, it marks
 * the session as not password-based and raises LoginMeeting. The bool constructor, when allowed,
 * fetches an app QR code, shows it and starts ScanCodeLogin, which polls the code's state once a
 * second for up to 60 ticks. A "2" state asks for the login result, and success raises
 * LoginMeeting and stops the timer, while the other events only ask the host to switch panels.
 */
using MeetingBar.Universals;
using MeetingBar.ViewModels.LoginViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace MeetingBar.Views.CustomControls.Login
{
    /// <summary>
    /// QrCode.xaml 的交互逻辑
    /// </summary>
    public partial class QrCode : UserControl
    {
        QrCodeViewModel qcvm;
        DispatcherTimer checkTimer;
        int checkCount = 0; // 计算检查次数 设置 60秒有效 检查1次/s
        /// <summary>
        /// Set while a login request is out or after one succeeded, so further "2" replies send none.
        /// </summary>
        bool isLoggingIn = false;

        public event EventHandler BackAccountLogin;
        public event EventHandler ShowRegister;
        public event EventHandler LoginMeeting;

        public QrCode()
        {
            InitializeComponent();

            WeChatLoginViewModel wclvm = new WeChatLoginViewModel();
            wclvm.WeChatLogin(wb, (codeImg) =>
            {
                imgQrCode.Source = FileCache.CodeCache(codeImg);
            },
            (ok) => {
                GlobalData.IsPwdLogin = false;
                LoginMeeting?.Invoke(null, null);
            });
        }

        public QrCode(bool canReg)
        {
            InitializeComponent();

            // With canReg false nothing is fetched, no image is loaded and no polling starts.
            if (canReg)
            {
                // 获取二维码
                qcvm = new QrCodeViewModel();
                qcvm.GetQrCodeAsync(code =>
                {
                    // The image address is the part before the first '?', so a.png?t=1 becomes
                    // a.png; the string is expected to contain a '?'.
                    string url = code.Substring(0, code.IndexOf("?"));
                    imgQrCode.Source = FileCache.CodeCache(url);
                    ScanCodeLogin();
                });

                txtCodeDesc.Text = this.TryFindResource("ResMobileScanCodeLogin").ToString(); 
                CanRegister();
            }
        }

        private void btnBackAccountLogin_Click(object sender, RoutedEventArgs e)
        {
            BackAccountLogin?.Invoke(null, null);
        }

        private void btnShowReg_Click(object sender, RoutedEventArgs e)
        {
            ShowRegister?.Invoke(null, null);
        }

        private void ScanCodeLogin()
        {
            // Restarts the 60-tick budget each time scanning begins.
            checkCount = 0;
            
            if (qcvm == null)
            {
                qcvm = new QrCodeViewModel();
            }

            // 检查二维码状态
            checkTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            // Each tick fires a state request without waiting for the previous one, and the count
            // below rises once per tick. The limit is therefore about 60 seconds, however fast
            // replies arrive.
            checkTimer.Tick += (c, d) =>
            {
                qcvm.GetQrCodeStateAsync(state =>
                {
                    switch (state)
                    {
                        // States 1, 3 and 4 change nothing here, and polling simply continues.
                        case "1":
                            break;
                        case "2":
                            if (isLoggingIn) break;
                            isLoggingIn = true;
                            qcvm.QrCodeLoginInfoAsync((ok) =>
                            {
                                // The timer stops only on a successful sign-in. On failure polling
                                // continues until the count runs out, and the next "2" tries again.
                                isLoggingIn = ok;
                                if (ok)
                                {
                                    GlobalData.IsPwdLogin = false;
                                    LoginMeeting?.Invoke(null, null);

                                    // 扫码成功 停止检查
                                    checkTimer.Stop();
                                }
                            });
                            break;
                        case "3":
                            break;
                        case "4":
                            break;
                    }
                });

                checkCount++;

                // 超时退出检查
                if (checkCount >= 60)
                {
                    checkTimer.Stop();
                }
            };

            checkTimer.Start();
        }

        public void CanRegister()
        {
            btnShowReg.Visibility = Visibility.Visible;
        }

    }
}
