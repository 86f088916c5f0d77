using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ZXing;
using ZXing.Common;

namespace SELVAROBasicUtils
{
    /// <summary>
    /// Draws a barcode of the given text with ZXing and returns it as BMP image bytes.
    /// </summary>
    public class BarCodeCreator
    {
        /// <summary>
        /// Height in pixels of a one-dimensional code; ZXing would draw it one pixel high.
        /// </summary>
        private const int visina1D = 50;
        private readonly string tekst;

        public BarCodeCreator(string tekst)
        {
            this.tekst = tekst;
            Format = BarcodeFormat.CODE_128;
        }

        public BarcodeFormat Format { get; set; }

        /// <summary>
        /// Width in pixels; zero lets ZXing use the smallest width the code fits in.
        /// </summary>
        public int Width { get; set; }

        public byte[] renderToBMP()
        {
            var writer = new BarcodeWriter
            {
                Format = Format,
                Options = new EncodingOptions
                {
                    Width = Width,
                    Height = (Format & BarcodeFormat.All_1D) != 0 ? visina1D : 0,
                    Margin = 0
                }
            };
            using (var bitmap = writer.Write(tekst))
            {
                return sacuvaj(bitmap);
            }
        }

        /// <summary>
        /// The code turned 90 degrees, for an upright strip. The copy loaded from the saved bytes is
        /// turned, since libgdiplus crashes turning ZXing's own bitmap.
        /// </summary>
        public byte[] renderToRotatedBMP()
        {
            using (var ms = new MemoryStream(renderToBMP()))
            using (var bitmap = new Bitmap(ms))
            {
                bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
                return sacuvaj(bitmap);
            }
        }

        private static byte[] sacuvaj(Bitmap bitmap)
        {
            using (var ms = new MemoryStream())
            {
                bitmap.Save(ms, ImageFormat.Bmp);
                return ms.ToArray();
            }
        }
    }
}
