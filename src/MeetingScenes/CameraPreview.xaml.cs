using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using AForge.Video;
using AForge.Video.DirectShow;

namespace MeetingBar.MeetingScenes
{
    /// <summary>
    /// CameraPreview.xaml 的交互逻辑：用第一个摄像头拍照并保存
    /// </summary>
    public partial class CameraPreview : Window
    {
        string saveImage;

        VideoCaptureDevice camera;

        Bitmap lastFrame;

        readonly object frameLock = new object();

        /// <param name="imgSave">保存照片路径</param>
        public CameraPreview(string imgSave)
        {
            InitializeComponent();
            saveImage = imgSave;
            this.Loaded += CameraPreview_Loaded;
            this.Closed += CameraPreview_Closed;
        }

        private void CameraPreview_Loaded(object sender, RoutedEventArgs e)
        {
            var cameras = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            if (cameras.Count == 0)
            {
                txtHint.Visibility = Visibility.Visible;
                return;
            }
            camera = new VideoCaptureDevice(cameras[0].MonikerString);
            camera.NewFrame += Camera_NewFrame;
            camera.Start();
        }

        /// <summary>
        /// Runs on the camera's thread. The device reuses its frame, so a copy is kept for the photo
        /// and shown on the UI thread.
        /// </summary>
        private void Camera_NewFrame(object sender, NewFrameEventArgs eventArgs)
        {
            Bitmap frame = (Bitmap)eventArgs.Frame.Clone();
            BitmapImage preview = new BitmapImage();
            using (MemoryStream ms = new MemoryStream())
            {
                frame.Save(ms, ImageFormat.Bmp);
                ms.Position = 0;
                preview.BeginInit();
                preview.CacheOption = BitmapCacheOption.OnLoad;
                preview.StreamSource = ms;
                preview.EndInit();
                preview.Freeze();
            }
            lock (frameLock)
            {
                lastFrame?.Dispose();
                lastFrame = frame;
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                imgCamera.Source = preview;
                btnTake.IsEnabled = true;
            }));
        }

        private void BtnTake_Click(object sender, RoutedEventArgs e)
        {
            lock (frameLock)
            {
                if (lastFrame == null)
                    return;
                ImageFormat format = Path.GetExtension(saveImage).ToLower() == ".png" ? ImageFormat.Png : ImageFormat.Jpeg;
                lastFrame.Save(saveImage, format);
            }
            DialogResult = true;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CameraPreview_Closed(object sender, EventArgs e)
        {
            if (camera != null)
            {
                camera.NewFrame -= Camera_NewFrame;
                camera.SignalToStop();
            }
        }
    }
}
