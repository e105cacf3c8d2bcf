/*
 * Serves as one confirmation window for three prompts, selected by the InfoType given to the
 * constructor: quitting the company room, informing the user that they are an administrator, and
 * confirming a transfer to a named member. The constructor fills the message, title and button
 * text from resources and shows either btnQuit or btnTransfer. Clicking btnQuit raises Quit or
 * ConfirmTransfer depending on the stored type, and btnTransfer raises Transfer. Raising these
 * events does not close the window; only the close button and the subscribers do, as
 * TransferAuthorization does after ConfirmTransfer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MeetingBar.Views.CustomControls;

namespace MeetingBar.Views.Windows
{
    /// <summary>
    /// 退出公司室
    /// </summary>
    public partial class TransferInfo : Window
    {
        /// <summary>
        /// 退出公司室
        /// </summary>
        public event EventHandler Quit;

        /// <summary>
        /// 转让管理权限
        /// </summary>
        public event EventHandler Transfer;

        /// <summary>
        /// 确认转移
        /// </summary>
        public event EventHandler ConfirmTransfer;

        /// <summary>
        /// 窗口类型
        /// </summary>
        private InfoType infoType = InfoType.None;

        /// <summary>
        /// 初始化
        /// </summary>
        public TransferInfo()
        {
            // This constructor leaves infoType at None, so clicking btnQuit raises no event and
            // the XAML text stays as declared.
            this.InitializeComponent();
            this.Loaded += TransferInfo_Loaded;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="it"></param>
        /// <param name="adminName"></param>
        public TransferInfo(InfoType it = InfoType.Quit, string adminName = "")
        {
            this.InitializeComponent();
            this.Loaded += TransferInfo_Loaded;
            // Stored so that BtnQuit_Click can raise the event that matches the prompt.
            infoType = it;
            // In Quit mode the title, message and btnQuit label all come from resources, and only
            // btnQuit is visible.
            if (it == InfoType.Quit)
            {
                txtMsg.Text = this.TryFindResource("ResAreYouQuitCompany").ToString();
                txtTitle.Text = this.TryFindResource("ResDeleteQuit").ToString();
                btnQuit.Content = this.TryFindResource("ResDoQuit").ToString();
                btnQuit.Visibility = System.Windows.Visibility.Visible;
                btnTransfer.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (it == InfoType.Transfer)
            {
                // In Transfer mode only the message is replaced; the title keeps its XAML text and
                // only btnTransfer is visible.
                txtMsg.Text = this.TryFindResource("ResYouAreAdmin").ToString();
                btnQuit.Visibility = System.Windows.Visibility.Collapsed;
                btnTransfer.Visibility = System.Windows.Visibility.Visible;
            }
            else if (it == InfoType.ConfirmTransfer)
            {
                // The message is the resource text followed directly by adminName and a question
                // mark, so any spacing must come from the resource.
                txtMsg.Text = this.TryFindResource("ResAreYouTransferRoom").ToString() + adminName + "?";
                txtTitle.Text = this.TryFindResource("ResTransfer").ToString();
                btnQuit.Content = this.TryFindResource("ResConfirmTransfer").ToString();
                btnQuit.Visibility = System.Windows.Visibility.Visible;
                btnTransfer.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TransferInfo_Loaded(object sender, RoutedEventArgs e)
        {
            //添加自定义窗口状态
            WinState state = new WinState();
            // Loaded adds the custom window-state control to gridState with IsExit and CanResize
            // both false.
            state.Window = this;
            state.IsExit = false;
            state.CanResize = false;
            gridState.Children.Add(state);
        }

        /// <summary>
        /// 按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnQuit_Click(object sender, RoutedEventArgs e)
        {
            // The same button serves two prompts, so the stored infoType chooses the event; with
            // Transfer or None nothing is raised.
            if (infoType == InfoType.Quit)
            {
                if (Quit != null) Quit(null, null);
            }
            else if (infoType == InfoType.ConfirmTransfer)
            {
                if (ConfirmTransfer != null) ConfirmTransfer(null, null);
            }
        }

        /// <summary>
        /// 按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnTransfer_Click(object sender, RoutedEventArgs e)
        {
            // Raised whatever infoType is; the button is only made visible in Transfer mode.
            if (Transfer != null) Transfer(null, null);
        }

        /// <summary>
        /// 关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closes without raising any event, so subscribers learn of nothing when the user
            // cancels.
            Close();
        }
    }
}
