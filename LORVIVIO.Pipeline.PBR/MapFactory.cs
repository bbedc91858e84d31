/*
 * Measures an image's average brightness. Every pixel's red, green and blue values are summed, the
 * sums are integer-divided by the pixel count, and the brightness of that average color is
 * returned as a value from 0 to 1.
 */
using System.Drawing;

namespace LORVIVIO.Pipeline.PBR
{
    public static class MapFactory
    {
        public static float GetAverageBrightness(string imageFilename)
        {
            Bitmap bmp = new Bitmap(imageFilename.Replace('\\', '/'));
            long average_r = 0, average_g = 0, average_b = 0, count = 0;
            for (int x = 0; x < bmp.Width; x++)
            {
                for (int y = 0; y < bmp.Height; y++)
                {
                    Color col = bmp.GetPixel(x, y);
                    average_r += col.R;
                    average_g += col.G;
                    average_b += col.B;
                    count++;
                }
            }
            // Integer division drops fractions. For example, 7 pixels whose red values sum to 1000
            // give an average red of 142.
            average_r /= count;
            average_g /= count;
            average_b /= count;

            bmp.Dispose();

            if (average_r < 0)
                average_r = 0;
            if (average_r > 255)
                average_r = 255;
            if (average_g < 0)
                average_g = 0;
            if (average_g > 255)
                average_g = 255;
            if (average_b < 0)
                average_b = 0;
            if (average_b > 255)
                average_b = 255;

            // GetBrightness is the HSL lightness, (max + min) / 2 / 255. An average of (200, 100,
            // 50) gives 250 / 2 / 255 ≈ 0.49.
            return Color.FromArgb((int)average_r, (int)average_g, (int)average_b).GetBrightness();
        }
    }
}
