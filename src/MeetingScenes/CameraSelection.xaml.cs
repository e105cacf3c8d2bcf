using System.Windows;
using AForge.Video.DirectShow;

namespace MeetingBar.MeetingScenes
{
    /// <summary>
    /// CameraSelection.xaml 的交互逻辑：选择用于直播的摄像头
    /// </summary>
    public partial class CameraSelection : Window
    {
        /// <summary>
        /// 选中的摄像头名称
        /// </summary>
        public string CameraName { get; private set; }

        public CameraSelection()
        {
            InitializeComponent();
            var cameras = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            lbCameras.ItemsSource = cameras;
            if (cameras.Count == 0)
            {
                txtHint.Visibility = Visibility.Visible;
            }
            else
            {
                lbCameras.SelectedIndex = 0;
            }
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            if (lbCameras.SelectedItem is FilterInfo camera)
            {
                CameraName = camera.Name;
                DialogResult = true;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
