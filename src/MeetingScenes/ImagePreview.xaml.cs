using System;
using System.Windows;
using System.Windows.Media.Imaging;
using MeetingBar.Universals;

namespace MeetingBar.MeetingScenes
{
    /// <summary>
    /// ImagePreview.xaml 的交互逻辑：预览选中的图片，确定后保存
    /// </summary>
    public partial class ImagePreview : Window
    {
        string saveImage;

        /// <param name="imgSource">原始图片路径</param>
        /// <param name="imgSave">保存图片路径</param>
        public ImagePreview(string imgSource, string imgSave)
        {
            InitializeComponent();
            saveImage = imgSave;
            BitmapImage bitmap = new BitmapImage(new Uri(imgSource, UriKind.RelativeOrAbsolute));
            img.Source = bitmap;
            // SaveToImage renders the element at its Width x Height, so the image keeps its own size.
            img.Width = bitmap.PixelWidth;
            img.Height = bitmap.PixelHeight;
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            ImageManipulation.SaveToImage(img, saveImage);
            DialogResult = true;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
