/*
 * Lets the user replace their avatar: it shows the cached current avatar, loads a chosen local jpg
 * or png scaled so its shorter side is 480, and lets the user drag it along its longer axis inside
 * gridContainer to pick the visible part. Confirm renders canvasImg to a temporary PNG, uploads
 * it, and in the upload callback stores the returned path in the global account and user details,
 * notifies the avatar listeners, deletes the temporary file and closes. Dragging uses shared
 * state: mouse down records pressPoint and pressOffset and sets isMoving, mouse move recomputes
 * the offset from those two, and mouse up ends the drag. isMovingX and isMovingY are set when an
 * image is chosen and decide which axis may move.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Security.Cryptography;
using System.IO;
using MeetingBar.Universals;
using MeetingBar.Views.CustomControls;
using Microsoft.Win32;

namespace MeetingBar.Views.Windows
{
    /// <summary>
    /// 修改头像
    /// </summary>
    public partial class UpdateAvatar : Window
    {
        /// <summary>
        /// 头像是否修改
        /// </summary>
        public event EventHandler AvatarUpdated;

        /// <summary>
        /// 当前触控点
        /// </summary>
        private Point currentPoint;
        
        /// <summary>
        /// 记录按下点
        /// </summary>
        private Point pressPoint;
        
        /// <summary>
        /// 记录按下前图片位置
        /// </summary>
        private Point pressOffset;
        
        /// <summary>
        /// 是否移动中
        /// </summary>
        private bool isMoving = false;
        
        /// <summary>
        /// 是否横向移动
        /// </summary>
        private bool isMovingX = false;
        
        /// <summary>
        /// 是否纵向移动
        /// </summary>
        private bool isMovingY = false;

        /// <summary>
        /// 初始化
        /// </summary>
        public UpdateAvatar()
        {
            this.InitializeComponent();

            this.Loaded += UpdateAvatar_Loaded;
        }

        /// <summary>
        /// 加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateAvatar_Loaded(object sender, RoutedEventArgs e)
        {
            //添加自定义窗口状态
            WinState state = new WinState();
            state.Window = this;
            state.IsExit = false;
            state.CanResize = false;
            gridState.Children.Add(state);

            // The cached avatar is only loaded when a head image path exists; otherwise imgShow
            // keeps its XAML source.
            if (!String.IsNullOrEmpty(GlobalData.UserDetailInfo.headImg))
            {
                imgShow.Source = FileCache.ImageCache(GlobalData.UserDetailInfo.headImg, FileCache.ImageType.Avatars);
            }
        }

        /// <summary>
        /// 选择本地图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnLocalImg_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Image|*.jpg;*.png";
            ofd.Multiselect = false;
            if (ofd.ShowDialog() == true)
            {
                // The confirm button appears only once an image has been picked, and the
                // current-avatar preview is hidden.
                btnConfirm.Visibility = System.Windows.Visibility.Visible;
                imgShow.Visibility = System.Windows.Visibility.Collapsed;
                
                using System.Drawing.Image image = System.Drawing.Image.FromFile(ofd.FileName);
                // The image is opened through System.Drawing only to read its pixel size; the
                // using declaration disposes it at the end of the enclosing if block.
                double w = image.Width;
                double h = image.Height;

                img.Source = new BitmapImage(new Uri(ofd.FileName, UriKind.RelativeOrAbsolute));
                // The shorter side becomes 480 and the longer side scales in proportion, so only
                // the longer axis can be dragged; for example 1200×800 gives Height 480 and Width
                // 1.5×480 = 720 with horizontal dragging, 600×900 gives 480×720 with vertical
                // dragging, and a square gives 480×480 with no dragging.
                if (w > h)
                {
                    img.Height = 480;
                    img.Width = w / h * 480;
                    isMovingY = false;
                    isMovingX = true;
                }
                else if (w == h)
                {
                    img.Height = 480;
                    img.Width = 480;
                    isMovingY = false;
                    isMovingX = false;
                }
                else
                {
                    img.Height = h / w * 480;
                    img.Width = 480;
                    isMovingY = true;
                    isMovingX = false;
                }
                // The offset is reset so that a newly chosen image starts at the top-left
                // position, not at where the previous one was dragged.
                imgTrans.X = 0;
                imgTrans.Y = 0;
            }
        }

        /// <summary>
        /// 确认修改头像
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            //上传头像生成名字随机
            string headImgDir = Utility.CreateDir(System.IO.Path.Combine(Utility.ImageCacheDir, "Avatars"));
            // A GUID file name keeps each saved avatar distinct from earlier files in the Avatars
            // cache directory.
            string headImg = System.IO.Path.Combine(headImgDir, Guid.NewGuid() + ".png");
            SaveToImage(canvasImg, headImg);

           // The returned FilePath is written to both GlobalData.Account and
           // GlobalData.UserDetailInfo, so both copies hold the same avatar path before the
           // listeners are notified.
           UploadDownload.UploadFileAsync(headImg, ModeType.headImg, (img) =>
           {
               GlobalData.Account.headImg = img.FilePath;
               GlobalData.UserDetailInfo.headImg = img.FilePath;
               EventExpress.Instance.UpdateAvatar();
               if (AvatarUpdated != null) AvatarUpdated(null, null);
                //更新用户头像广播
                ViewModels.MeetingViewModels.AllMeetingViewModel.Instance.UpdateUserAvatar();
                //更新公司室用户头像广播
                ViewModels.MeetingViewModels.GroupMembersViewModel.Instance.UpdateUserAvatar();

               // The temporary PNG is deleted only inside this callback, after the listeners have
               // been notified.
               Utility.DeleteFile(headImg);

               this.Close();
           });
        }

        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Image按下是可拖动
        /// </summary>
        /// <param name="sender">事件对象</param>
        /// <param name="e">事件参数</param>
        private void CanvasImg_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The press position and the starting translation are recorded so that each move is
            // computed from the press point, not by adding up small steps.
            isMoving = true;
            pressPoint = e.GetPosition(gridContainer);
            pressOffset.X = imgTrans.X;
            pressOffset.Y = imgTrans.Y;
        }

        /// <summary>
        /// 鼠标移动事件
        /// </summary>
        /// <param name="sender">事件对象</param>
        /// <param name="e">事件参数</param>
        private void Canvas_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (isMoving)
            {
                currentPoint = e.GetPosition(gridContainer);

                if (isMovingX)
                {
                    // The new X is the starting offset plus the mouse delta, clamped between
                    // container width minus image width and 0; for example, with a 480-wide
                    // container and a 720-wide image X stays in [-240, 0], and pressing at 100 and
                    // moving to 40 from offset 0 gives -60.
                    imgTrans.X = pressOffset.X - (pressPoint.X - currentPoint.X);
                    if (imgTrans.X > 0)
                    {
                        imgTrans.X = 0;
                    }
                    else if (imgTrans.X < gridContainer.ActualWidth - img.ActualWidth)
                    {
                        imgTrans.X = gridContainer.ActualWidth - img.ActualWidth;
                    }
                }

                if (isMovingY)
                {
                    // This is the same clamped calculation vertically: Y stays between container
                    // height minus image height and 0, so the image always covers the container.
                    imgTrans.Y = pressOffset.Y - (pressPoint.Y - currentPoint.Y);
                    if (imgTrans.Y > 0)
                    {
                        imgTrans.Y = 0;
                    }
                    else if (imgTrans.Y < gridContainer.ActualHeight - img.ActualHeight)
                    {
                        imgTrans.Y = gridContainer.ActualHeight - img.ActualHeight;
                    }
                }
            }
        }

        /// <summary>
        /// Image结束是可拖动
        /// </summary>
        /// <param name="sender">事件对象</param>
        /// <param name="e">事件参数</param>
        private void CanvasImg_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Ends the drag; later mouse moves then leave the translation unchanged until the next
            // mouse down.
            isMoving = false;
        }

        /// <summary>
        /// 保存截图
        /// </summary>
        /// <param name="ele"></param>
        /// <param name="fileName"></param>
        private void SaveToImage(FrameworkElement ele, string fileName)
        {
            // FileMode.Create overwrites any existing file with that name.
            using (FileStream fs = new FileStream(fileName, FileMode.Create))
            {
                // The bitmap size comes from the element's Width and Height properties at 96 DPI,
                // so one device-independent unit maps to one pixel, and the element needs an
                // explicit size.
                var render = new RenderTargetBitmap((Int32)ele.Width, (Int32)ele.Height, 96d, 96d, PixelFormats.Pbgra32);
                render.Render(ele);

                BitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(render));
                encoder.Save(fs);
                fs.Close();
            }
        }
    }
}
