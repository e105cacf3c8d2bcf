using CefSharp.Wpf;
using System;
using System.Windows.Threading;

namespace MeetingBar.ViewModels.LoginViewModels
{
    /// <summary>
    /// WeChat sign-in: a QR session of type "wechat" whose page the browser holds. The state is asked
    /// every second until the phone confirms it, the code expires, or the browser leaves the screen.
    /// </summary>
    public class WeChatLoginViewModel : QrCodeViewModel
    {
        protected override string QrType { get { return "wechat"; } }

        public void WeChatLogin(ChromiumWebBrowser wb, Action<string> codeImage, Action<bool> loggedIn)
        {
            GetQrCodeAsync(url =>
            {
                wb.Address = url;
                // The image is cached under its file name, which cannot hold the query string.
                codeImage?.Invoke(url.Split('?')[0]);

                var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
                wb.Unloaded += (s, e) => timer.Stop();
                timer.Tick += (s, e) =>
                {
                    GetQrCodeStateAsync(state =>
                    {
                        if (state == "2" && timer.IsEnabled)
                        {
                            timer.Stop();
                            QrCodeLoginInfoAsync(ok =>
                            {
                                if (ok)
                                {
                                    loggedIn?.Invoke(ok);
                                }
                            });
                        }
                        else if (state == "3" || state == "4")
                        {
                            timer.Stop();
                        }
                    });
                };
                timer.Start();
            });
        }
    }
}
