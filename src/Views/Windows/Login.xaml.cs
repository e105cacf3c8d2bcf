/*
 * Runs the sign-in window. On load it checks for a program update, picks a language from the
 * current culture when none is stored, and wires the events of the login control. When the network
 * is up, it also creates the shared Chromium browser. The QR-code, register and forgot-password
 * panels are added to LoginScene and slide in horizontally while loginMain slides out, by the
 * width captured on load. Each panel's back event reverses both slides and removes the panel once
 * its own slide finishes. Signing in from any panel opens MainMeeting and closes this window.
 */
using CefSharp;
using CefSharp.Wpf;
using MeetingBar.ViewModels.LoginViewModels;
using MeetingBar.Views.CustomControls;
using MeetingBar.Views.CustomControls.Login;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace MeetingBar.Views.Windows
{
    /// <summary>
    /// Login.xaml 的交互逻辑
    /// </summary>
    public partial class Login : Window
    {
        /// <summary>
        /// Width of gridMain, read once in Login_Loaded and used as the slide distance for every
        /// panel; it stays 0 until then, so a slide started earlier would not move anything.
        /// </summary>
        private double loginWidth = 0;
        /// <summary>
        /// Set on the first LoginMeeting from loginMain, so later LoginMeeting events from that
        /// control open no further MainMeeting.
        /// </summary>
        MainMeeting mm = null;
        public Login()
        {
            InitializeComponent();
            Loaded += Login_Loaded;
        }

        private void Login_Loaded(object sender, RoutedEventArgs e)
        {//check updates of MeetingBar:
            // When an update exists, LoginScene is disabled so no sign-in can happen during the
            // prompt. Either answer shuts the application down with exit code 1; Yes starts the
            // updater first.
            Universals.CheckUpdate.CheckUpdateInfo((update) => {
                if (update)
                {
                    LoginScene.IsEnabled = false;
                    string msg = TryFindResource("ResNeedUpdateMsg").ToString();
                    var result = InfoBox.Show(msg, TryFindResource("ResProgramUpdate").ToString(), MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes)
                    {
                        Universals.Utility.StartUpdater();
                        Application.Current.Shutdown(1);
                    }
                    else
                    {
                        Application.Current.Shutdown(1);
                    }
                }
                else
                {

                }
            });


            Universals.ChromiumBrowser chromiumBrowser;
            // Only when no language is stored: culture "zh-CN" gives "1" and any other culture,
            // such as "en-US", gives "2". SetLanguage then applies whatever value is stored.
            if (String.IsNullOrEmpty(Universals.GlobalData.Lang))
            {
                string lang = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
                if (lang == "zh-CN")
                {
                    Universals.GlobalData.Lang = "1";
                }
                else
                {
                    Universals.GlobalData.Lang = "2";
                }
            }
            Universals.LanguageManagement.SetLanguage();

            // ActualWidth holds a real value only after layout, which is why it is read in Loaded
            // rather than in the constructor.
            loginWidth = gridMain.ActualWidth;

            loginMain.LoginMeeting += (s, arg) =>
            {
                if (mm == null)
                {
                    mm = new MainMeeting();
                    // A failure in Show is swallowed, and the login window still closes.
                    try
                    { mm.Show(); }
                    catch { }
                    this.Close();
                }
            };
            loginMain.ShowAppQrCode += (s, arg) =>
            {
                ShowAppCode();
            };
            loginMain.ShowWechatQrCode += (s, arg) =>
            {
                ShowWechatCode();
            };
            loginMain.ShowRegister += (s, arg) =>
            {
                ShowRegister();
            };
            loginMain.ShowForgetPassword += (s, arg) =>
            {
                ShowForgetPwd();
            };
            // When offline, only a message is shown: the browser is not created and auto-start is
            // not defaulted. When online, an empty AutoStart setting is treated as a first run, so
            // auto-start is turned on and "1" is recorded.
            if (!Universals.Netstat.NetConnected())
            { InfoBox.Show(TryFindResource("ResNetworkStatus").ToString(), "", MessageBoxButton.OK); }
            else
            {//initialize the chromiumbrowser.
                chromiumBrowser = Universals.ChromiumBrowser.Instance;
                //if config file not exit, then set defualt bootstrap
                if (String.IsNullOrEmpty(Universals.GlobalData.AutoStart))
                {
                    Universals.AutoStart.SetAutoStart(true); Universals.GlobalData.AutoStart = "1";
                }

            }
        }

        /// <summary>
        /// 显示忘记密码界面
        /// </summary>
        private void ShowForgetPwd()
        {
            // Passing false builds the forgot-password variant. With loginWidth 400, the new panel
            // moves from -400 to 0 while loginMain moves from 0 to 400.
            var userReg = CreateUserRegister(false);
            if (userReg != null)
            {
                LoginScene.Children.Add(userReg);
                //两个控制左右移动
                TranslateAnimationX(userReg.Translate, -loginWidth, 0);
                TranslateAnimationX(loginMain.Translate, 0, loginWidth);
            }
        }

        /// <summary>
        /// 注册界面
        /// </summary>
        private void ShowRegister()
        {
            // Same slide as ShowForgetPwd, with the register variant (reg defaults to true).
            var userReg = CreateUserRegister();
            if (userReg != null)
            {
                LoginScene.Children.Add(userReg);
                //两个控制左右移动
                TranslateAnimationX(userReg.Translate, -loginWidth, 0);
                TranslateAnimationX(loginMain.Translate, 0, loginWidth);
            }
        }

        /// <summary>
        /// 创建微信二维码
        /// </summary>
        private void ShowWechatCode()
        {
            QrCode qc = new QrCode();
            // This handler opens its own MainMeeting without the mm check used for loginMain.
            qc.LoginMeeting += (s, e) =>
            {
                MainMeeting mainMeeting = new MainMeeting();
                try
                {
                    mainMeeting.Show();
                }
                catch { }
                this.Close();
            };
            // Both slides are reversed, and qc is removed only when its slide completes, so it
            // stays visible while it moves out.
            qc.BackAccountLogin += (s, e) =>
            {
                Action action = () =>
                {
                    RemoveElement(qc);
                };
                TranslateAnimationX(qc.Translate, 0, -loginWidth, action);
                TranslateAnimationX(loginMain.Translate, loginWidth, 0);
            };
            LoginScene.Children.Add(qc);
            //两个控制左右移动
            TranslateAnimationX(qc.Translate, -loginWidth, 0);
            TranslateAnimationX(loginMain.Translate, 0, loginWidth);
        }

        /// <summary>
        /// 创建App扫描二维码
        /// </summary>
        private void ShowAppCode()
        {
            // The true argument selects the app-scan variant. Unlike the WeChat code, this panel
            // can also lead to registration.
            QrCode qc = new QrCode(true);
            qc.LoginMeeting += (s, e) =>
            {
                MainMeeting mainMeeting = new MainMeeting();
                try
                {
                    mainMeeting.Show();
                }
                catch { }
                this.Close();
            };
            qc.BackAccountLogin += (s, e) =>
            {
                Action action = () =>
                {
                    RemoveElement(qc);
                };
                TranslateAnimationX(qc.Translate, 0, -loginWidth, action);
                TranslateAnimationX(loginMain.Translate, loginWidth, 0);
            };
            // The QR panel leaves to the left while a register panel enters from the right
            // (loginWidth to 0). loginMain stays shifted, and the register panel's own back
            // handler later returns it.
            qc.ShowRegister += (s, e) =>
            {
                Action action = () =>
                {
                    RemoveElement(qc);
                };
                TranslateAnimationX(qc.Translate, 0, -loginWidth, action);
                var userReg = CreateUserRegister();
                if (userReg != null)
                {
                    LoginScene.Children.Add(userReg);
                    TranslateAnimationX(userReg.Translate, loginWidth, 0);
                }
            };
            LoginScene.Children.Add(qc);
            //两个控制左右移动
            TranslateAnimationX(qc.Translate, -loginWidth, 0);
            TranslateAnimationX(loginMain.Translate, 0, loginWidth);
        }

        /// <summary>
        /// 创建T邮箱/注册页
        /// </summary>
        /// <param name="reg"></param>
        /// <returns></returns>
        private UserRegister CreateUserRegister(bool reg = true)
        {
            // The back handler slides this panel out to -loginWidth, removes it when the slide
            // ends, and brings loginMain back from loginWidth to 0. The caller must add the
            // returned control to LoginScene.
            UserRegister userReg = new UserRegister(reg);
            userReg.BackAccountLogin += (s1, e1) =>
            {
                Action action = () =>
                {
                    RemoveElement(userReg);
                };
                TranslateAnimationX(userReg.Translate, 0, -loginWidth, action);
                TranslateAnimationX(loginMain.Translate, loginWidth, 0);
            };
            return userReg;
        }


        /// <summary>
        /// A 200 ms slide on X. From is set explicitly, so the motion starts at from whatever the
        /// current offset is. com runs on Completed and is used to remove a panel after it has
        /// left.
        /// </summary>
        private void TranslateAnimationX(System.Windows.Media.TranslateTransform trans, double from, double to, Action com = null)
        {
            DoubleAnimation ani = new DoubleAnimation
            {
                From = from,
                To = to,
                Duration = TimeSpan.FromMilliseconds(200)
            };
            if (com != null)
            {
                ani.Completed += (s, e) =>
                {
                    com();
                };
            }
            trans.BeginAnimation(TranslateTransform.XProperty, ani);
        }

        /// <summary>
        /// The same pattern on Y with a 0.5 s duration.
        /// </summary>
        private void TranslateAnimationY(TranslateTransform trans, double from, double to, Action com = null)
        {
            DoubleAnimation ani = new DoubleAnimation
            {
                From = from,
                To = to,
                Duration = TimeSpan.FromSeconds(0.5)
            };
            if (com != null)
            {
                ani.Completed += (s, e) =>
                {
                    com();
                };
            }
            trans.BeginAnimation(TranslateTransform.YProperty, ani);
        }

        /// <summary>
        /// 移除元素
        /// </summary>
        /// <param name="element"></param>
        public static void RemoveElement(FrameworkElement element)
        {
            // Elements without a parent are ignored, so removing the same panel twice does
            // nothing. The parent is assumed to be a Panel.
            if (VisualTreeHelper.GetParent(element) != null)
            {
                (VisualTreeHelper.GetParent(element) as Panel).Children.Remove(element);
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Any exception from DragMove is swallowed, so a failed drag is simply ignored.
            try
            {
                this.DragMove();
            }
            catch { }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Ends the whole process with exit code 0, not just this window.
            System.Environment.Exit(0);
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
    }
}
