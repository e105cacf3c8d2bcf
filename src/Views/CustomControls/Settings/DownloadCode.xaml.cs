/*
 * Shows the download code page; all of its content is defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace MeetingBar.Views.CustomControls.Settings
{
    /// <summary>
    /// DownloadCode.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadCode : UserControl
    {
        public DownloadCode()
        {
            InitializeComponent();
        }
    }
}
