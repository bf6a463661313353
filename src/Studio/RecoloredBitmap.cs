/*
 * Recolors a bitmap by averaging each pixel with one color. The source is first drawn into a new
 * 32-bit ARGB bitmap, so the input is not changed and indexed images can be written pixel by
 * pixel. Each channel of the copy becomes half of the weighted sum of the pixel channel and the
 * color channel.
 */
using System.Drawing.Imaging;

namespace MelsaVio
{
    class RecoloredBitmap
    {
        public static Bitmap BlendColor(Bitmap image, Color color, float originalColorScale, float newColorScale)
        {
            // Bitmap.SetPixel throws on indexed pixel formats, so the work is done on a
            // non-indexed copy.
            Bitmap bitmap = CreateNonIndexedImage(image);

            var width = image.Width;
            var height = image.Height;

            // Negative weights are raised to 0. Weights above 1 are left unchanged.
            if (newColorScale < 0)
            {
                newColorScale = 0;
            }

            if (originalColorScale < 0)
            {
                originalColorScale = 0;
            }

            for (var x = 0; x < width; x++)
            {
                for (var y = 0; y < height; y++)
                {
                    var grayscale = bitmap.GetPixel(x, y);

                    // For a pixel channel of 200 and a color channel of 100, weights 1 and 1 give
                    // (200 + 100) / 2 = 150. Weights 1 and 0 give 100, which halves the original.
                    byte r = (byte)((grayscale.R * originalColorScale + color.R * newColorScale) / 2);
                    byte g = (byte)((grayscale.G * originalColorScale + color.G * newColorScale) / 2);
                    byte b = (byte)((grayscale.B * originalColorScale + color.B * newColorScale) / 2);

                    // The alpha of the result is always 0xFF, so any transparency in the source is
                    // lost.
                    bitmap.SetPixel(x, y, (Color.FromArgb(unchecked((int)0xFF000000) + (r << 16) + (g << 8) + b)));
                }
            }

            return bitmap;
        }

        private static Bitmap CreateNonIndexedImage(Image image)
        {
            Bitmap newBmp = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
            using (Graphics gfx = Graphics.FromImage(newBmp))
            {
                gfx.DrawImage(image, 0, 0);
            }
            return newBmp;
        }
    }
}
