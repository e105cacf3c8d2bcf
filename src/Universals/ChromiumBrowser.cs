using CefSharp;
using CefSharp.Wpf;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace MeetingBar.Universals
{
    /// <summary>
    /// Wraps one shared CefSharp control as a lazily created singleton. The setter lets callers
    /// replace or clear that instance.
    /// </summary>
    public class ChromiumBrowser : IDisposable
    {

        // 静态变量，用于保存唯一的实例
        private static ChromiumBrowser instance;

        // 静态变量，用于实现线程安全
        private static object _lock = new object();

        // 属性，用于获取唯一的实例
        internal static ChromiumBrowser Instance
        {
            get
            {
                // 在多线程环境下，保证只有一个线程能够创建实例
                if (instance == null)
                {
                    // The second null test stops two threads that both passed the first test from
                    // creating two instances.
                    lock (_lock)
                    {
                        if (instance == null)
                        {
                            instance = new ChromiumBrowser();
                        }
                    }
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        private ChromiumWebBrowser browser = null;

        // 构造函数
        public ChromiumBrowser()
        {
            // 初始化 CefSharp
            if (!Cef.IsInitialized)
            {
                // Cef.Initialize may run only once per process, so later instances reuse the
                // existing initialization.
                CefSharp.CefSettings cefSettings = new CefSharp.CefSettings();
                Cef.Initialize(cefSettings);
            }

            // 初始化网页控件
            if (browser == null)
            {
                browser = new ChromiumWebBrowser();
                // 注册 JS 对象
                RegisterJsObject();
            }
        }

        /// <summary>
        /// 初始化显示容器
        /// </summary>
        /// <param name="gridBrowser"></param>
        public void InitializeBrowser(Grid gridBrowser)
        {
            // A WPF element can have only one parent, so the control is detached from any earlier
            // container before it is added here.
            Utility.RemoveElement(browser);
            gridBrowser.Children.Add(browser);
        }

        /// <summary>
        /// 加载页面文件
        /// </summary>
        /// <param name="pageFile">页面文件，如`D:\\temp\\ObmelixSignage\\index.html`</param>
        public void BrowserView(string pageFile)
        {
            // A missing or empty path leaves the current page unchanged.
            if (!string.IsNullOrEmpty(pageFile) && File.Exists(pageFile))
            {
                browser.Address = pageFile;
                browser.MenuHandler = new MenuHandler();
            }
        }

        public callBackObject obj = null;
        /// <summary>
        /// The page reaches this object as callBackObject. Binding needs legacy mode, and it is
        /// registered when the control is created, before any page is loaded.
        /// </summary>
        private void RegisterJsObject()
        {
            // 设置属性`object`的别名是`callBackObject`，供 JS 调用
            CefSharpSettings.LegacyJavascriptBindingEnabled = true;
            obj = new callBackObject();
            obj.SetSize += (w, h) =>
            {
                // The page calls back off the UI thread, so the height change is moved onto the
                // control's dispatcher.
                browser.Dispatcher.Invoke(() =>
                {
                    // The height is the page height plus 20; for example, h = 300 gives 320. The
                    // width is not used.
                    browser.Height = h + 20;
                });
            };
            browser.RegisterJsObject("callBackObject", obj);
        }

        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (browser != null)
                    {
                        try
                        {
                            var cefBrowser = browser.GetBrowser();
                            // 关闭浏览器后关闭 CefSharp
                            if (cefBrowser != null)
                            {
                                cefBrowser.CloseBrowser(true);
                                // Shutdown is reached only when a native browser exists, and it
                                // ends CefSharp for the whole process.
                                Cef.Shutdown();
                            }
                            browser.Dispose();
                        }
                        catch { }

                    }
                    // Clearing the singleton makes the next Instance access build a new wrapper.
                    instance = null;
                }
                disposedValue = true;
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// 设置回调事件，事件函数功能供网页载JS调用
    /// </summary>
    public class callBackObject
    {
        internal delegate void SetSizeEventHandler(double width, double height);

        internal event SetSizeEventHandler SetSize;

        public void setSize(double w, double h)
        {
            SetSize?.Invoke(w, h);
        }
    }

    /// <summary>
    /// 重载右键事件
    /// </summary>
    internal class MenuHandler : IContextMenuHandler
    {
        public bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
        {
            return false;
        }

        public void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame)
        {
            //NOOP
        }

        public bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
        {
            return false;
        }

        public void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
        {
            //清空默认菜单,去掉检查
            model.Clear();
        }
    }

}
