// Stand-in for the ThoughtWorks QR code library, which no package registry serves. It holds only
// what Program calls and hands the QR work on to ZXing.Net; it is compiled into QRCode.exe.
using System;
using System.Collections.Generic;
using System.Drawing;

using ZXing;
using ZXing.QrCode.Internal;

namespace ThoughtWorks.QRCode.Codec
{
    public class QRCodeEncoder
    {
        public enum ENCODE_MODE { ALPHA_NUMERIC, NUMERIC, BYTE }

        public enum ERROR_CORRECTION { L, M, Q, H }

        public ENCODE_MODE QRCodeEncodeMode { get; set; } = ENCODE_MODE.BYTE;
        public ERROR_CORRECTION QRCodeErrorCorrect { get; set; } = ERROR_CORRECTION.M;
        public int QRCodeVersion { get; set; } = 7;
        public int QRCodeScale { get; set; } = 4;

        // Modules of light margin drawn around the code so that readers find it.
        const int QuietZone = 4;

        public Bitmap Encode(string content)
        {
            // ZXing picks the mode from the data; data the chosen mode cannot hold is refused.
            Mode mode = Encoder.chooseMode(content);
            if ((QRCodeEncodeMode == ENCODE_MODE.NUMERIC && mode != Mode.NUMERIC) ||
                (QRCodeEncodeMode == ENCODE_MODE.ALPHA_NUMERIC && mode != Mode.NUMERIC && mode != Mode.ALPHANUMERIC))
            {
                throw new ArgumentException("The data cannot be encoded in " + QRCodeEncodeMode + " mode.");
            }

            ErrorCorrectionLevel[] levels = { ErrorCorrectionLevel.L, ErrorCorrectionLevel.M, ErrorCorrectionLevel.Q, ErrorCorrectionLevel.H };
            var hints = new Dictionary<EncodeHintType, object> { { EncodeHintType.QR_VERSION, QRCodeVersion } };
            ByteMatrix matrix = Encoder.encode(content, levels[(int)QRCodeErrorCorrect], hints).Matrix;

            var image = new Bitmap((matrix.Width + 2 * QuietZone) * QRCodeScale, (matrix.Height + 2 * QuietZone) * QRCodeScale);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(Color.White);
                for (int y = 0; y < matrix.Height; y++)
                {
                    for (int x = 0; x < matrix.Width; x++)
                    {
                        if (matrix[x, y] == 1)
                        {
                            g.FillRectangle(Brushes.Black, (x + QuietZone) * QRCodeScale, (y + QuietZone) * QRCodeScale, QRCodeScale, QRCodeScale);
                        }
                    }
                }
            }
            return image;
        }
    }

    public class QRCodeDecoder
    {
        public string decode(Data.QRCodeBitmapImage image)
        {
            var reader = new BarcodeReader();
            reader.Options.PossibleFormats = new List<BarcodeFormat> { BarcodeFormat.QR_CODE };
            Result result = reader.Decode(image.Bitmap);
            if (result == null)
            {
                throw new ExceptionHandler.DecodingFailedException("No QR code was found in the picture.");
            }
            return result.Text;
        }
    }
}

namespace ThoughtWorks.QRCode.Codec.Data
{
    public class QRCodeBitmapImage
    {
        public QRCodeBitmapImage(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
    }
}

namespace ThoughtWorks.QRCode.Codec.Reader
{
}

namespace ThoughtWorks.QRCode.ExceptionHandler
{
    public class DecodingFailedException : Exception
    {
        public DecodingFailedException(string message) : base(message)
        {
        }
    }
}
