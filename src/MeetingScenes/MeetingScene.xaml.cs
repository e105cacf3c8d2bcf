/*
 * Hosts the 3D meeting engine in a WPF window and forwards input and window size to the engine
 * held by the shared MeetingSceneManager. Setup attaches all window handlers, subscribes to the
 * manager's close event and makes this window the manager's current one. On Loaded, while the
 * manager is stopped, the window is sized to a fixed aspect ratio, and its handle and client size
 * are published to the manager before the engine thread is signalled. Input handlers act only
 * while the manager's state is Running, passing positions relative to gridMain and keys converted
 * through KeyCodeUtility. A close while running is cancelled and turned into a state change;
 * CloseTdWindowEvent later closes the engine view and then the window.
 */
using System;
using System.Drawing.Imaging;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Media3D;
using System.Runtime.InteropServices;
using MeetingBar.Models;
using Meeting3D;
using System.Windows.Threading;
using MeetingBar.Universals;
using MeetingBar.Views;

namespace MeetingBar.MeetingScenes
{
    /// <summary>
    /// MeetingScene.xaml 的交互逻辑【会议室窗口】
    /// </summary>
    public partial class MeetingScene : Window
    {
        //singleton
        private MeetingSceneManager SceneManager;

        internal string MeetingID { get; set; }

        internal TdWindowType WindowType { get; set; }


        private bool isSceneRunning = false;

        /// <summary>
        /// True from a right-button down in a running scene until a right-button up or mouse leave
        /// in a running scene, or any mouse enter.
        /// </summary>
        private bool IsRevolve { get; set;}

        /// <summary>
        /// When true, Loaded does not signal the engine thread.
        /// </summary>
        private bool m_IsChangingWindow;

        #region 会使用的API
        [DllImport("user32.dll")]        //设定3D状态下用于焦点的获取
        public static extern IntPtr GetForegroundWindow();
        /// <summary>
        /// Fills a 256-byte array with one byte per virtual key; IsCapsLockOn reads Caps Lock's
        /// byte from it.
        /// </summary>
        [DllImport("user32.dll")]        //设定3D状态下用于焦点的获取
        public static extern int GetKeyboardState(Byte[] pbKeyState);
        #endregion

        #region 会议室窗口构造与初始化函数


        /// <summary>
        /// 以会议模式窗口初始化
        /// </summary>
        /// <param name="winType">窗口类型</param>
        /// <param name="meetingId">会议ID</param>
        /// <param name="isChangingWindow">页面加载状态</param>
        public MeetingScene(TdWindowType type, string meetingId, bool isChangingWindow)
        {
            InitializeComponent();

            // The manager is fetched before InitializeMeetingScene because that method subscribes
            // to its event and stores this window in it.
            SceneManager = MeetingSceneManager.Instance;
            InitializeMeetingScene(type, meetingId, isChangingWindow);
        }

        /// <summary>
        /// 会议窗口初始化
        /// </summary>
        /// <param name="winType">窗口类型</param>
        /// <param name="meetingId">会议ID</param>
        /// <param name="isChangingWindow">页面加载状态</param>
        public void InitializeMeetingScene(TdWindowType winType, String meetingId, Boolean isChangingWindow)
        {
            WindowType = winType;
            MeetingID = meetingId;
            this.m_IsChangingWindow = isChangingWindow;
            this.SourceInitialized += new EventHandler(MeetingScene_SourceInitialized);
            this.Loaded += new RoutedEventHandler(MeetingScene_Loaded);
            this.Closing += new System.ComponentModel.CancelEventHandler(MeetingScene_Closing);
            this.Activated += new EventHandler(MeetingScene_Activated);
            this.Deactivated += new EventHandler(MeetingScene_Deactivated);
            this.SizeChanged += new SizeChangedEventHandler(MeetingScene_SizeChanged);
            this.PreviewKeyDown += new KeyEventHandler(MeetingScene_PreviewKeyDown);
            this.PreviewKeyUp += new KeyEventHandler(MeetingScene_PreviewKeyUp);
            this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(MeetingScene_PreviewMouseLeftButtonDown);
            this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(MeetingScene_PreviewMouseLeftButtonUp);
            this.PreviewMouseRightButtonDown += new MouseButtonEventHandler(MeetingScene_PreviewMouseRightButtonDown);
            this.PreviewMouseRightButtonUp += new MouseButtonEventHandler(MeetingScene_PreviewMouseRightButtonUp);
            this.PreviewMouseWheel += new MouseWheelEventHandler(MeetingScene_PreviewMouseWheel);
            this.PreviewMouseMove += new MouseEventHandler(MeetingScene_PreviewMouseMove);
            this.PreviewTextInput += new TextCompositionEventHandler(MeetingScene_PreviewTextInput);
            this.MouseLeave += new MouseEventHandler(MeetingScene_MouseLeave);
            this.MouseEnter += new MouseEventHandler(MeetingScene_MouseEnter);
            this.Closed += new EventHandler(MeetingScene_Closed);

            // Delegate removal matches by target and method, so the new delegate instance removes
            // an earlier subscription from this same window and this window stays subscribed only
            // once.
            SceneManager.CloseTdWindowEvent -= new MeetingSceneManager.CloseTdWindowEventHandler(CloseTdWindow);//保证在不同type的会议场景都会先反注册
            SceneManager.CloseTdWindowEvent += new MeetingSceneManager.CloseTdWindowEventHandler(CloseTdWindow);//关闭窗口

            // The manager refers to this window until Closed clears the reference.
            SceneManager.Current3dWindow = this;//当前窗口

            //设置内窗口宽度和最小化窗口大小
            switch (winType)
            {
                case TdWindowType.MeetingRoom:// 进入会议室窗口
                    this.Title = this.TryFindResource("ResMeetingRoom1").ToString();
                    // When the manager is stopped at Loaded, these minimums are replaced by the
                    // starting window size computed there.
                    this.MinWidth = 960;
                    this.MinHeight = 540;
                    break;
                case TdWindowType.SetTdImage://图像设置窗口
                    Title = "设置3D形象";
                    ResizeMode = ResizeMode.CanMinimize;
                    WindowState = WindowState.Normal;
                    this.MinWidth = 360;//320x640
                    this.MinHeight = 640;
                    break;
                case TdWindowType.ReceptionRoom://会客室
                    Title = "会客室";
                    break;
            }
            if (SceneManager.State == TdState.Running)
            {
                isSceneRunning = true;
            }
        }
        #endregion

        #region

        private void MeetingScene_Closed(object sender, EventArgs e)
        {
            // After this, the manager no longer points at the closed window, and
            // CloseTdWindowEvent no longer reaches it.
            SceneManager.Current3dWindow = null;
            SceneManager.CloseTdWindowEvent -= new MeetingSceneManager.CloseTdWindowEventHandler(CloseTdWindow);
        }

        //场景交互时鼠标进入
        private void MeetingScene_MouseEnter(object sender, MouseEventArgs e)
        {
            IsRevolve = false;
        }
         //mainWindow鼠标离开
        private void MeetingScene_MouseLeave(object sender, MouseEventArgs e)
        {
            if (SceneManager.State == TdState.Running)
            {
                #region
                Point pt = e.GetPosition(gridMain);
                // If a button is still down when the pointer leaves, a matching up event is sent
                // at the exit position, so every press passed to the engine gets a release even
                // when the button is let go outside the window.
                if (System.Windows.Input.Mouse.LeftButton == MouseButtonState.Pressed)
                    SceneManager.m_3dInterface.OnMouseLeftUp((int)pt.X, (int)pt.Y);

                if (System.Windows.Input.Mouse.RightButton == MouseButtonState.Pressed)
                    SceneManager.m_3dInterface.OnMouseRightUp((int)pt.X, (int)pt.Y);
                IsRevolve = false;
                #endregion
            }
        }

        //视景器文字输入
        private void MeetingScene_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            #region 文字输入
            if (SceneManager.State == TdState.Running)
            {
                // Text goes to the engine one UTF-8 byte at a time, cast to sbyte, so bytes of
                // 0x80 and above arrive negative. For example, "é" is 0xC3 0xA9 and is sent as
                // -61, then -87, while ASCII characters pass as their own codes.
                Encoding utf8 = Encoding.GetEncoding("utf-8");
                byte[] strUTF8 = utf8.GetBytes(e.Text);
                for (int i = 0; i < strUTF8.Length; i++)
                {
                    SceneManager.m_3dInterface.OnCharacter((sbyte)strUTF8[i]);
                }
            }
            #endregion
        }

        //视景器鼠标移动
        private void MeetingScene_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            #region
            if (SceneManager.State == TdState.Running)
            {
                // Positions are relative to gridMain and truncated to int, the same element whose
                // size GetSize publishes as the engine surface.
                Point pt = e.GetPosition(gridMain);
                SceneManager.m_3dInterface.OnMouseMove((int)pt.X, (int)pt.Y);
            }
            #endregion
        }

        //视景器鼠标滚动
        private void MeetingScene_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            #region
            if (SceneManager.State == TdState.Running)
            {
                Point pt = e.GetPosition(gridMain);
                // Delta is divided by 120 with integer division, so one standard wheel notch gives
                // +1 or -1, and a partial delta smaller than 120 gives 0.
                SceneManager.m_3dInterface.OnWheel((int)pt.X, (int)pt.Y, e.Delta / 120);
            }
            #endregion
        }

        //视景器右键up
        private void MeetingScene_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            #region
            if (SceneManager.State == TdState.Running)
            {
                IsRevolve = false;
                Point pt = e.GetPosition(gridMain);
                SceneManager.m_3dInterface.OnMouseRightUp((int)pt.X, (int)pt.Y);
            }

            #endregion
        }

        //视景器右键down
        private void MeetingScene_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            #region
            if (SceneManager.State == TdState.Running)
            {
                IsRevolve = true;
                Point pt = e.GetPosition(gridMain);
                SceneManager.m_3dInterface.OnMouseRightDown((int)pt.X, (int)pt.Y);
            }

            #endregion
        }

        //视景器左键up
        private void MeetingScene_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            #region
            if (SceneManager.State == TdState.Running)
            {
                Point pt = e.GetPosition(gridMain);
                SceneManager.m_3dInterface.OnMouseLeftUp((int)pt.X, (int)pt.Y);
            }
            #endregion
        }

        //视景器左键down
        private void MeetingScene_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (SceneManager.State == TdState.Running)
            {
                Point pt = e.GetPosition(gridMain);
                SceneManager.m_3dInterface.OnMouseLeftDown((int)pt.X, (int)pt.Y);
            }
        }

        //13区键盘键弹起
        private void MeetingScene_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            #region
            if (SceneManager.State == TdState.Running)
            {
                // Key up and key down use the same conversion, so both halves of a press send the
                // same code unless Shift or Caps Lock changes between them.
                SceneManager.m_3dInterface.OnKeyUp(KeyCodeUtility.ChangeKeyCode(e.Key, e.KeyboardDevice.Modifiers, IsCapsLockOn()));
            }

            #endregion
        }

        //13区键盘键按下
        private void MeetingScene_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            #region
            if (SceneManager.State == TdState.Running)
            {
                int keyCode = KeyCodeUtility.ChangeKeyCode(e.Key, e.KeyboardDevice.Modifiers, IsCapsLockOn());
                SceneManager.m_3dInterface.OnKeyDown(keyCode);
            }
            #endregion
        }

        //视景窗口调整
        private void MeetingScene_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double screenWidth = SystemParameters.WorkArea.Width;
            double screenHeight = SystemParameters.WorkArea.Height;
            double thickness = SystemParameters.CaptionHeight;

            if (e.WidthChanged)
            {
                // A width wider than the work area, or one whose height at the inner ratio would
                // be taller than it, returns before GetSize and ResizeView, so the engine keeps
                // its previous surface size. While m_InnerAspectRatio is still 0, a positive width
                // divided by 0 is infinity, so this branch returns early.
                if (Width > screenWidth || Width / m_InnerAspectRatio > screenHeight)
                {
                    e.Handled = true;
                    return;
                }

                // Height is corrected only when the ratio drifts by more than 0.1. At 960 / 540 =
                // 1.778, a width of 1200 with a height of 540 gives 2.22, so Height becomes 1200 /
                // 1.778 = 675. Setting Height raises SizeChanged again, and that pass finds the
                // ratio within tolerance.
                if (Math.Abs(Width / Height - m_InnerAspectRatio) > 0.1)
                {
                    Height = Width / m_InnerAspectRatio;
                }
            }
            else if (e.HeightChanged)
            {
                if (Height > screenHeight || Height * m_InnerAspectRatio > (screenWidth))
                {
                    e.Handled = true;
                    return;
                }
                // The mirror of the width case: an out-of-tolerance ratio makes Width follow the
                // new Height.
                if (Math.Abs(Width / Height - m_InnerAspectRatio) > 0.1)
                {
                    Width = Height * m_InnerAspectRatio;
                }
            }

            // The engine surface is resized to gridMain's rounded-up size, not to the outer window
            // size.
            GetSize();

            if (SceneManager.State == TdState.Running)
            {
                SceneManager.m_3dInterface.ResizeView((uint)surfWidth, (uint)surfHeight);
            }
        }
        private void MeetingScene_Deactivated(object sender, EventArgs e)
        {

        }
        private void MeetingScene_Activated(object sender, EventArgs e)
        {
            #region 窗口激活处理
            if (SceneManager.State == TdState.Running)
            {
                // Each activation of a running scene tells the engine to resume.
                SceneManager.m_3dInterface.Resume();
            }

            #endregion
        }

        //窗口关闭时处理
        void MeetingScene_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A close while Running is cancelled and only moves the state to StartCloseWindow.
            // While the state is ClosingWindow every close is cancelled, and in any other state
            // the window closes normally.
            switch (SceneManager.State)
            {
                case TdState.Running:
                    SceneManager.State = TdState.StartCloseWindow;
                    e.Cancel = true;
                    break;
                case TdState.ClosingWindow:
                    e.Cancel = true;
                    break;
                default:
                    break;
            }
        }
        #endregion

        //窗口加载处理
        #region
        private double m_LastHeight;
        private double m_LastWidth;
        private double m_InnerAspectRatio;
        private int surfWidth;
        private int surfHeight;
        void MeetingScene_Loaded(object sender, RoutedEventArgs e)
        {
            double screenWidth = SystemParameters.WorkArea.Width;
                double screenHeight = SystemParameters.WorkArea.Height;
            
            #region 窗口启动处理
            // Sizing and the hand-off to the engine happen only when the manager is Stop. In any
            // other state, Loaded leaves the window size as it is and sends nothing to the
            // manager.
            if (SceneManager.State == TdState.Stop)
            {
                double winWidth, winHeight;
                double thickness = SystemParameters.CaptionHeight;

                if (WindowType == TdWindowType.SetTdImage)
                {
                    // Portrait ratio of 9:16. The default 460x818 shrinks to three quarters of the
                    // work-area height when it does not fit, e.g. a work area 768 high gives 576
                    // high and 576 * 9 / 16 = 324 wide.
                    m_InnerAspectRatio = 9.0 / 16.0;
                    winWidth = 460;
                    winHeight = 818;
                    if (winHeight >= screenHeight)
                    {
                        winHeight = screenHeight / 4 * 3;
                        winWidth = winHeight * m_InnerAspectRatio;
                    }
                    if (winWidth >= screenWidth)
                    {
                        winWidth = screenWidth / 4 * 3;
                        winHeight = winWidth / m_InnerAspectRatio;
                    }
                }
                else
                {
                    // Landscape ratio of 960:540, with width checked before height. A work area
                    // 900 wide gives 675 wide and 675 / 1.778 = 379.7 high; the height check then
                    // shrinks further only if that is still at least the work-area height.
                    m_InnerAspectRatio = 960.0 / 540.0;
                    winWidth = 960;
                    winHeight = 540;
                    if (winWidth >= screenWidth)
                    {
                        winWidth = screenWidth / 4 * 3;
                        winHeight = winWidth / m_InnerAspectRatio;
                    }
                    if (winHeight >= screenHeight)
                    {
                        winHeight = screenHeight / 4 * 3;
                        winWidth = winHeight * m_InnerAspectRatio;
                    }
                }

                this.Height = winHeight;
                this.Width = winWidth;
                // The starting size also becomes the minimum, so the window can be enlarged but
                // not made smaller than it started.
                this.MinHeight = winHeight;
                this.MinWidth = winWidth;
                // The starting size is recorded so WinProc can tell which side the user dragged.
                m_LastHeight = this.Height;
                m_LastWidth = this.Width;

                // The surface size must be measured before it is published. The handle is
                // available here because SourceInitialized has already run before Loaded.
                GetSize();
                SceneManager.TdWindowPtr = new WindowInteropHelper(this).Handle;
                SceneManager.TdWindowWidth = Convert.ToUInt32(surfWidth);
                SceneManager.TdWindowHeight = Convert.ToUInt32(surfHeight);

                //如果是切换页面（3D引擎没有退出状态时 不必设置signal）
                if (!m_IsChangingWindow)
                {
                    // The signal is set only after the handle and surface size are stored, so the
                    // engine thread finds them filled in when it wakes.
                    SceneManager.TdThreadResetEvent.Set();

                }
            }
            #endregion
        }

        private void GetSize()
        {
            var dpiScale = 1.0;
            // dpiScale is fixed at 1.0, so the surface size is gridMain's size in
            // device-independent units, rounded up (959.5 becomes 960). The value 10 applies only
            // to a negative ActualWidth.
            surfWidth = (int)(gridMain.ActualWidth < 0 ? 10 : Math.Ceiling(gridMain.ActualWidth * dpiScale));
            surfHeight = (int)(gridMain.ActualHeight < 0 ? 10 : Math.Ceiling(gridMain.ActualHeight * dpiScale));
        }
        #endregion

        #region Windows消息处理
        private void MeetingScene_SourceInitialized(object sender, EventArgs e)
        {
            // The hook is added once the HWND exists, so WinProc can see WM_EXITSIZEMOVE when a
            // resize drag ends.
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;

            if (source != null)
            {
                source.AddHook(WinProc);
            }
        }
        #endregion

        private void CloseTdWindow()
        {
            // The engine view is closed before the window. Closing then lets this Close proceed
            // unless the state is Running or ClosingWindow.
            SceneManager.m_3dInterface.CloseView();
            this.Close();
        }


        //对3D窗口的消息相应
        #region WinProc相应
        public const Int32 WM_EXITSIZEMOVE = 0x0232;
        private IntPtr WinProc(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            switch (msg)
            {

                // WM_EXITSIZEMOVE arrives when the user finishes moving or resizing the window.
                // The snap below applies only when the window is larger than 960x540 in either
                // dimension.
                case WM_EXITSIZEMOVE:
                    if (Width > 960 || Height > 540)
                    {
                        // An unchanged height means the width was dragged, so height follows
                        // width; otherwise width follows height. E.g. a window last at 960x540 and
                        // dragged to 1280 wide gets Height 1280 / 1.778 = 720.
                        if (Height == m_LastHeight)
                        {
                            if (m_InnerAspectRatio != 0)
                                Height = Width / m_InnerAspectRatio;
                        }
                        else
                        {
                            Width = Height * m_InnerAspectRatio;
                        }
                        // The stored size is truncated to whole units for the next comparison in
                        // this handler.
                        m_LastWidth = (int)Width;
                        m_LastHeight = (int)Height;
                    }
                    break;
            }
            // handled is never set, so every message, including this one, continues to default
            // processing.
            return IntPtr.Zero;
        }

        #endregion

        #region

        //辅助方法 获取大小写键盘输入状态
        public static bool IsCapsLockOn()
        {
            byte[] keyboardState = new byte[256];
            GetKeyboardState(keyboardState);

            // 0x14 is the Caps Lock virtual key. Only a byte of exactly 1 counts as on, meaning
            // the toggle bit is set and the key is not being held, since a held key also sets
            // 0x80.
            return (keyboardState[0x14] == 1);
        }
        #endregion
    }
}
