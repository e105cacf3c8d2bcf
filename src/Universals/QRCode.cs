/*
 * Encodes text as a QR code at the highest error-correction level, saves it as a PNG under the
 * local data folder's Images\QrCode directory, and returns the file path. Each matrix module
 * becomes a size×size black square, and unpainted pixels are left untouched. A 21×21 code at the
 * default size of 30 therefore yields a 630×630 image. The last path built is also kept in a
 * static field shared by all calls.
 */
using Gma.QrCodeNet.Encoding;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace MeetingBar.Universals
{
    public static class QRCode
    {
        private static string QrCodeImageDirPath = Utility.LocalDataDir + @"\Images\QrCode\";
        private static string QrImagePath = string.Empty;
        /// <summary>
        /// 设计二维码
        /// </summary>
        /// <param name="originalStr"></param>
        /// <param name="size"></param>
        public static string  BuildQrCode(string originalStr, string fileName, int size = 30)
        {
            if (!Directory.Exists(QrCodeImageDirPath))
            {
                Directory.CreateDirectory(QrCodeImageDirPath);
            }
            QrImagePath = QrCodeImageDirPath + fileName + ".png";

            QrEncoder qrEncoder = new QrEncoder(ErrorCorrectionLevel.H);
            QrCode qrCode = qrEncoder.Encode(originalStr);
            using Bitmap bit = new Bitmap(qrCode.Matrix.Width * size, qrCode.Matrix.Height * size);
            // SetResolution changes only the DPI metadata, not the pixel dimensions.
            bit.SetResolution(280, 280);
            using Graphics gp = Graphics.FromImage(bit);
            gp.CompositingQuality = CompositingQuality.HighQuality;
            gp.SmoothingMode = SmoothingMode.HighQuality;
            gp.InterpolationMode = InterpolationMode.HighQualityBicubic;
            gp.PixelOffsetMode = PixelOffsetMode.HighQuality;
            for (int i = 0; i < qrCode.Matrix.Height; i++)
            {
                for (int j = 0; j < qrCode.Matrix.Width; j++)
                {
                    if (qrCode.Matrix.InternalArray[i, j])
                        gp.FillRectangle(Brushes.Black, i * size, j * size, size, size);
                }
            }
            bit.Save(QrImagePath, ImageFormat.Png);

            return QrImagePath;
        }
    }
}
