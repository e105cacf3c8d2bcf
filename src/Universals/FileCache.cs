using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MeetingBar.Universals
{
    /// <summary>
    /// Downloads images into one subfolder per ImageType. ImageCache and ImageCacheAsync serve any file
    /// that already exists from disk and never re-download it.
    /// </summary>
    public class FileCache
    {
        public enum ImageType
        {
            Logo,
            MeetingContents,
            MeetingRoomScenes,
            Avatars,
            QrCode
        }
        /// <summary>
        /// Releases the GDI handle that GetHbitmap creates. Each call to GetHbitmap makes a new
        /// handle that must be freed.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern int DeleteObject(IntPtr o);

        public static ImageSource ImageCache(string imgUri, ImageType it)
        {

            ImageSource img = null;

            if (!string.IsNullOrEmpty(imgUri))
            {
                string dir = System.IO.Path.Combine(Utility.ImageCacheDir, it.ToString());
                Utility.CreateDir(dir);

                string imgName = string.Empty;
                var imgMsg = imgUri.Split('/');
                // The last two URI segments are joined so that equal file names in different
                // folders do not collide; for example, ".../a1/logo.png" becomes "a1logo.png".
                if (imgMsg.Length > 2)
                {
                    imgName = imgMsg[imgMsg.Length - 2] + imgMsg[imgMsg.Length - 1];
                }
                else
                {
                    // With two segments or fewer, the plain file name is used.
                    imgName = System.IO.Path.GetFileName(imgUri);
                }

                string imgFile = System.IO.Path.Combine(dir, imgName);

                if (File.Exists(imgFile))
                {
                    try
                    {
                        //直接放置
                        img = GetBitmap(imgFile);
                    }
                    catch
                    {
                        // Every failure returns null rather than throwing, so callers must handle
                        // null.
                        return null;
                    }
                }
                else
                {
                    try
                    {
                        var extension = System.IO.Path.GetExtension(imgFile);
                        // A missing or unlisted extension falls back to JPEG.
                        ImageFormat imageFormat = GetFormat(extension.ToLower());
                        // Logos are always written as PNG, whatever their extension says.
                        if (it == ImageType.Logo)
                        {
                            imageFormat = ImageFormat.Png;
                        }
                        using (WebClient wc = new WebClient())
                        {
                            byte[] Bytes = wc.DownloadData(imgUri);
                            using (MemoryStream ms = new MemoryStream(Bytes))
                            {
                                System.Drawing.Image image = System.Drawing.Image.FromStream(ms);
                                // The image is re-encoded to the chosen format and read back from
                                // disk, so the first display goes through the same load as later
                                // cached hits.
                                image.Save(imgFile, imageFormat);
                                img = GetBitmap(imgFile);
                                ms.Flush();
                                ms.Close();
                            }
                        }
                    }
                    catch
                    {
                        return null;
                    }
                }
            }

            return img;
        }
        /// <summary>
        /// 获取文件Bitmap
        /// </summary>
        /// <param name="img"></param>
        /// <returns></returns>
        private static System.Windows.Media.Imaging.BitmapImage GetBitmap(string img)
        {
            System.Windows.Media.Imaging.BitmapImage imgbitmap = new System.Windows.Media.Imaging.BitmapImage();

            imgbitmap.BeginInit();
            // OnLoad reads the whole file during EndInit and then releases it, so the cached file
            // is not kept open.
            imgbitmap.CacheOption = BitmapCacheOption.OnLoad;
            imgbitmap.UriSource = new Uri(img);
            imgbitmap.EndInit();

            return imgbitmap;
        }

        /// <summary>
        /// 获取扩展名
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        private static ImageFormat GetFormat(string ex)
        {
            ImageFormat format = ImageFormat.Jpeg;

            if (!string.IsNullOrEmpty(ex))
            {
                switch (ex)
                {
                    case ".png":
                        format = ImageFormat.Png;
                        break;
                    case ".jpeg":
                        format = ImageFormat.Jpeg;
                        break;
                    case ".jpg":
                        format = ImageFormat.Jpeg;
                        break;
                    case ".bmp":
                        format = ImageFormat.Bmp;
                        break;
                    case ".gif":
                        format = ImageFormat.Gif;
                        break;
                    case ".tiff":
                        format = ImageFormat.Tiff;
                        break;
                    default:
                        break;
                }
            }

            return format;
        }

        /// <summary>
        /// Uses the same cache lookup and naming as ImageCache, but runs on a thread-pool thread.
        /// </summary>
        public static Task<ImageSource> ImageCacheAsync(string imgUri, ImageType it)
        {

            return Task.Run(() =>
            {
                ImageSource img = null;

                if (!string.IsNullOrEmpty(imgUri))
                {
                    string dir = System.IO.Path.Combine(Utility.ImageCacheDir, it.ToString());
                    Utility.CreateDir(dir);

                    string imgName = string.Empty;
                    var imgMsg = imgUri.Split('/');
                    if (imgMsg.Length > 2)
                    {
                        imgName = imgMsg[imgMsg.Length - 2] + imgMsg[imgMsg.Length - 1];
                    }
                    else
                    {
                        imgName = System.IO.Path.GetFileName(imgUri);
                    }

                    string imgFile = System.IO.Path.Combine(dir, imgName);

                    if (File.Exists(imgFile))
                    {
                        try
                        {
                            //直接放置
                            BitmapImage imgbitmap = new BitmapImage();
                            imgbitmap.BeginInit();
                            imgbitmap.CacheOption = BitmapCacheOption.OnLoad;
                            imgbitmap.UriSource = new Uri(imgFile);
                            imgbitmap.EndInit();
                            img = imgbitmap;
                        }
                        catch
                        {
                            return null;
                        }
                    }
                    else
                    {
                        try
                        {
                            using (WebClient wc = new WebClient())
                            {
                                byte[] Bytes = wc.DownloadData(imgUri);
                                using (MemoryStream ms = new MemoryStream(Bytes))
                                {
                                    using (Bitmap tempBmp = new Bitmap(ms))
                                    {
                                        ms.Flush();
                                        ms.Close();

                                        // Both the WPF source and the image saved to disk are
                                        // built from this handle before DeleteObject releases it.
                                        IntPtr intPtr = tempBmp.GetHbitmap();
                                        var bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(intPtr, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                                        var fileimage = System.Drawing.Image.FromHbitmap(intPtr);
                                        DeleteObject(intPtr);
                                        fileimage.Save(imgFile);
                                        img = bitmapSource;
                                    }
                                }
                            }
                        }
                        catch
                        {
                            return null;
                        }
                    }
                }

                return img;
            });
        }

        /// <summary>
        /// Always downloads and overwrites one fixed file, so only the latest QR code is kept on
        /// disk.
        /// </summary>
        public static ImageSource CodeCache(string imgUri)
        {

            ImageSource img = null;

            if (!string.IsNullOrEmpty(imgUri))
            {
                string dir = System.IO.Path.Combine(Utility.ImageCacheDir, ImageType.QrCode.ToString());
                Utility.CreateDir(dir);
                // For example, ".../x.png" becomes "QrCode.png".
                string imgName = "QrCode" + System.IO.Path.GetExtension(imgUri);
                string imgFile = System.IO.Path.Combine(dir, imgName);

                try
                {
                    using (WebClient wc = new WebClient())
                    {
                        byte[] Bytes = wc.DownloadData(imgUri);
                        using (MemoryStream ms = new MemoryStream(Bytes))
                        {
                            using (Bitmap tempBmp = new Bitmap(ms))
                            {
                                ms.Flush();
                                ms.Close();

                                IntPtr intPtr = tempBmp.GetHbitmap();
                                var bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(intPtr, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                                var fileimage = System.Drawing.Image.FromHbitmap(intPtr);
                                DeleteObject(intPtr);
                                fileimage.Save(imgFile);
                                img = bitmapSource;
                            }
                        }
                    }
                }
                catch
                {
                    return null;
                }
            }

            return img;
        }
    }
}
