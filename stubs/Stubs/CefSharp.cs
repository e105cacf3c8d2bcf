// Stand-in for CefSharp and CefSharp.Wpf (the Chromium embedded browser), which cannot be had here.
// ChromiumWebBrowser is a control that keeps its Address and draws nothing; there is no native browser.
using System;
using System.Windows.Controls;

namespace CefSharp
{
    public class CefSettings
    {
    }

    public static class CefSharpSettings
    {
        public static bool LegacyJavascriptBindingEnabled { get; set; }
    }

    public static class Cef
    {
        public static bool IsInitialized { get; private set; }

        public static bool Initialize(CefSettings settings)
        {
            if (IsInitialized) throw new InvalidOperationException("Cef can only be initialized once per process.");
            IsInitialized = true;
            return true;
        }

        public static void Shutdown()
        {
            IsInitialized = false;
        }
    }

    public interface IWebBrowser
    {
    }

    public interface IBrowser
    {
        void CloseBrowser(bool forceClose);
    }

    public interface IFrame
    {
    }

    public interface IContextMenuParams
    {
    }

    public interface IMenuModel
    {
        bool Clear();
    }

    public interface IRunContextMenuCallback
    {
    }

    public enum CefMenuCommand
    {
    }

    [Flags]
    public enum CefEventFlags
    {
    }

    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);
        bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags);
        void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame);
        bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
    }
}

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : Control, IWebBrowser, IDisposable
    {
        public string Address { get; set; }

        public IContextMenuHandler MenuHandler { get; set; }

        public void RegisterJsObject(string name, object objectToBind)
        {
        }

        // No native browser is ever created.
        public IBrowser GetBrowser()
        {
            return null;
        }

        public void Dispose()
        {
        }
    }
}
