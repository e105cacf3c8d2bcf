using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MeetingBar.Universals
{
    public static class ImageManipulation
    {
        /// <summary>
        /// Renders the element at its Width x Height (96 DPI) and writes it as a PNG file.
        /// </summary>
        public static void SaveToImage(FrameworkElement ele, string fileName)
        {
            Utility.CreateDir(Path.GetDirectoryName(fileName));
            using (FileStream fs = new FileStream(fileName, FileMode.Create))
            {
                var render = new RenderTargetBitmap((Int32)ele.Width, (Int32)ele.Height, 96d, 96d, PixelFormats.Pbgra32);
                render.Render(ele);
                BitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(render));
                encoder.Save(fs);
            }
        }

        /// <summary>
        /// Lets the user save a copy of an image file (a scene snapshot) where they choose.
        /// </summary>
        public static void SaveImage(string imgSource)
        {
            if (string.IsNullOrEmpty(imgSource) || !File.Exists(imgSource))
                return;
            var dialog = new SaveFileDialog
            {
                FileName = Path.GetFileName(imgSource),
                Filter = "*" + Path.GetExtension(imgSource) + "|*" + Path.GetExtension(imgSource)
            };
            if (dialog.ShowDialog() == true)
            {
                File.Copy(imgSource, dialog.FileName, true);
            }
        }
    }
}
