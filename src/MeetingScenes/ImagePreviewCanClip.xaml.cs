/*
 * Shows an image in a dialog and, when the crop mode is "2", scales it to a height of 1080 for
 * wide images or a width of 1920 for tall images, then lets the user drag it along its longer axis
 * to pick the part to keep. Loaded reads the pixel size and decides which axis, if any, may move.
 * Mouse down records the drag origin and the current offset, mouse move shifts the shared imgTrans
 * transform within limits, and mouse up ends the drag. Confirm passes the canvas and the save path
 * to ImageManipulation.SaveToImage and ends the dialog with a true result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MeetingBar.Universals;

namespace MeetingBar.MeetingScenes
{
    /// <summary>
    /// ImagePreviewCanClip.xaml 的交互逻辑
    /// </summary>
    public partial class ImagePreviewCanClip : Window
    {
        /// <summary>
        /// True only between a mouse down and a mouse up on the canvas; mouse moves change nothing
        /// at other times.
        /// </summary>
        private bool isMoving = false;
        /// <summary>
        /// Set by Loaded to choose which axis a drag may change; both stay false unless the crop
        /// mode is "2" and the image is large enough.
        /// </summary>
        private bool isMovingX = false;
        private bool isMovingY = false;
        private Point pt;
        /// <summary>
        /// Pointer position and image offset captured at mouse down; each move computes the offset
        /// from these, so the offset always equals the start offset plus the total pointer travel.
        /// </summary>
        private Point dragStart;
        private Point startOffset;

        string originImage;
        string saveImage;

        string cropMode;

        public ImagePreviewCanClip()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 初始化窗口，传入图片路径
        /// </summary>
        /// <param name="imgSource">原始图片路径</param>
        /// <param name="imgSave">保存缩略图片路径</param>
        public ImagePreviewCanClip(string imgSource, string imgSave,string cropMode=null)
        {
            InitializeComponent();
            originImage = imgSource;
            saveImage = imgSave;
            this.cropMode = cropMode;

            // The image is read on Loaded; the parameterless constructor never subscribes, so a
            // window made that way loads no image.
            this.Loaded += ImagePreviewCanClip_Loaded;
        }

        private void ImagePreviewCanClip_Loaded(object sender, RoutedEventArgs e)
        {
            img.Source = new BitmapImage(new Uri(originImage, UriKind.RelativeOrAbsolute));
            // System.Drawing opens the file only to learn its pixel width and height, and the
            // image is disposed at once so the file is not held open.
            System.Drawing.Image im = System.Drawing.Image.FromFile(originImage);
            double imageWidth = im.Width;
            double imageHeight = im.Height;
            im.Dispose();
            // Only a crop mode of "2" sizes the image for cropping and enables dragging; any other mode
            // leaves the image at its natural layout, not movable.
            if (cropMode == "2")
            {
                // 设置图片大小
                if (imageWidth >= 1920 && imageWidth > imageHeight)
                {

                    // 宽图
                    img.Height = 1080;
                    // Width keeps the image's aspect ratio at a height of 1080, e.g. 3840x1080
                    // gives 3840 / 1080 * 1080 = 3840.
                    img.Width = (imageWidth / imageHeight) * 1080;
                    isMovingY = false;

                    // A 1920x1080 image has a ratio of 1.777..., which is not above 1.78, so it
                    // takes the else branch: width 1920, no dragging. A 3840x1080 image (ratio
                    // 3.56) can be dragged left and right.
                    if ((imageWidth / imageHeight) > 1.78)
                    {
                        isMovingX = true;
                        img.Width = (imageWidth / imageHeight) * 1080;
                        txtHint.Visibility = Visibility.Visible;
                        txtDirection.Text = "左右";
                        canvasImg.Cursor = Cursors.Hand;
                    }
                    else
                    {
                        img.Width = 1920;
                        isMovingX = false;
                        txtHint.Visibility = Visibility.Hidden;
                    }
                }
                else if (imageHeight >= 1920 && imageHeight > imageWidth)
                {
                    // 长图
                    img.Height = (imageHeight / imageWidth) * 1920; ;
                    // Tall case: a 1080x2160 image gets width 1920 and height 2160 / 1080 * 1920 =
                    // 3840, and only vertical dragging is enabled.
                    img.Width = 1920;
                    isMovingY = true;
                    isMovingX = false;
                    txtHint.Visibility = Visibility.Visible;
                    txtDirection.Text = "上下";
                    canvasImg.Cursor = Cursors.Hand;
                }
                else
                {
                    // Smaller images and images whose sides are not clearly unequal, such as
                    // 2000x2000, keep their layout size and cannot be dragged.
                    isMovingY = false;
                    isMovingX = false;
                    txtHint.Visibility = Visibility.Hidden;
                }
                // The offset is reset whenever the image is sized, so every crop starts with the
                // image's top-left corner at the canvas origin.
                imgTrans.X = 0;
                imgTrans.Y = 0;
            }
        }
        /// <summary>
        /// 确定截取并保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            // SaveToImage gets canvasImg, the element holding the translated image, so the offset
            // at this moment decides what is saved. Setting DialogResult then closes a window
            // opened with ShowDialog and returns true to the caller.
            ImageManipulation.SaveToImage(canvasImg, saveImage);
            DialogResult = true;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (isMoving)
            {
                pt = e.GetPosition(canvasImg);
                if (isMovingX == true)
                {
                    // New offset = start offset minus pointer travel back from the start point.
                    // E.g. a start offset of -100, pressed at x = 500 and now at x = 400, gives
                    // -100 - (500 - 400) = -200.
                    imgTrans.X = startOffset.X - (dragStart.X - pt.X);
                    // The offset is held between 0 and canvas width minus image width, so the
                    // image's left edge never moves right of the canvas's left edge. With a canvas
                    // 1920 wide and an image 3840 wide, the range is -1920 to 0.
                    if (imgTrans.X > 0)
                    {
                        imgTrans.X = 0;
                    }
                    else if (imgTrans.X < (canvasImg.Width - img.Width))
                    {
                        imgTrans.X = canvasImg.Width - img.ActualWidth;
                    }
                }
                if (isMovingY == true)
                {
                    // Vertical dragging uses the same rule with heights, so the offset stays
                    // between canvas height minus image height and 0.
                    imgTrans.Y = startOffset.Y - (dragStart.Y - pt.Y);
                    if (imgTrans.Y > 0)
                    {
                        imgTrans.Y = 0;
                    }
                    else if (imgTrans.Y < (canvasImg.Height - img.ActualHeight))
                    {
                        imgTrans.Y = canvasImg.Height - img.ActualHeight;
                    }
                }
            }
        }
        #region 移动待裁剪的图片
        private void CanvasImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            isMoving = true;
            // The position is taken relative to canvasImg, the same element Canvas_MouseMove uses,
            // so the two points can be subtracted directly.
            dragStart = e.GetPosition(canvasImg);
            startOffset.X = imgTrans.X;
            startOffset.Y = imgTrans.Y;
        }

        private void CanvasImg_MouseUp(object sender, MouseButtonEventArgs e)
        {
            isMoving = false;
        }
        #endregion
    }
}
