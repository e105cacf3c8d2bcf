// Stand-in for Gma.QrCodeNet.Encoding (QrCode.Net), which cannot be had here. The matrix comes from the
// NuGet package QRCoder; InternalArray[x, y] is true for a dark module, without a quiet zone.
using QRCoder;

namespace Gma.QrCodeNet.Encoding
{
    public enum ErrorCorrectionLevel
    {
        L,
        M,
        Q,
        H
    }

    public class BitMatrix
    {
        public BitMatrix(bool[,] array)
        {
            InternalArray = array;
        }

        public bool[,] InternalArray { get; private set; }
        public int Width { get { return InternalArray.GetLength(0); } }
        public int Height { get { return InternalArray.GetLength(1); } }
    }

    public class QrCode
    {
        public QrCode(BitMatrix matrix)
        {
            Matrix = matrix;
        }

        public BitMatrix Matrix { get; private set; }
    }

    public class QrEncoder
    {
        private readonly ErrorCorrectionLevel level;

        public QrEncoder(ErrorCorrectionLevel errorCorrectionLevel)
        {
            level = errorCorrectionLevel;
        }

        public QrCode Encode(string content)
        {
            using (var generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(content, (QRCodeGenerator.ECCLevel)level))
            {
                // QRCoder adds a quiet zone of 4 modules on each side; QrCode.Net's matrix has none.
                int n = data.ModuleMatrix.Count - 8;
                var array = new bool[n, n];
                for (int y = 0; y < n; y++)
                    for (int x = 0; x < n; x++)
                        array[x, y] = data.ModuleMatrix[y + 4][x + 4];
                return new QrCode(new BitMatrix(array));
            }
        }
    }
}
