using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MeetingBar.Views.CustomControls
{
    /// <summary>
    /// The minimise, maximise and close buttons of a window drawn without system chrome.
    /// </summary>
    public partial class WinState : UserControl
    {
        private Window window;
        private bool canResize = true;

        public WinState()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The window the buttons act on; when unset, the window that holds this control.
        /// </summary>
        public Window Window
        {
            get { return window ?? Window.GetWindow(this); }
            set { window = value; }
        }

        /// <summary>
        /// When true, closing the window also shuts the application down.
        /// </summary>
        public bool IsExit { get; set; }

        /// <summary>
        /// When false, only the close button is shown.
        /// </summary>
        public bool CanResize
        {
            get { return canResize; }
            set
            {
                canResize = value;
                btnMin.Visibility = btnMax.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Draws the close button dark, for windows with a light title area.
        /// </summary>
        public void SetCloseColor()
        {
            btnClose.Foreground = new SolidColorBrush(Color.FromRgb(0x66, 0x66, 0x66));
        }

        private void BtnMin_Click(object sender, RoutedEventArgs e)
        {
            if (Window != null) Window.WindowState = WindowState.Minimized;
        }

        private void BtnMax_Click(object sender, RoutedEventArgs e)
        {
            if (Window != null)
                Window.WindowState = Window.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Window?.Close();
            if (IsExit) Application.Current.Shutdown();
        }
    }
}
