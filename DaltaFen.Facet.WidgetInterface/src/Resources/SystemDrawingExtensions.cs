/*
 * Conversion helpers. Bytes or a memory stream become a frozen WPF BitmapImage, and System.Drawing
 * colors and fonts are mapped to WPF color, weight, style, family and size values.
 */
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DaltaFen.Facet.WidgetInterface.Resources
{
    public static class SystemDrawingExtensions
    {
        public static BitmapSource ToBitmapSource(this MemoryStream ms)
        {
            // Rewinds first, so a stream that was already written or read is decoded from its
            // start.
            ms.Seek(0, SeekOrigin.Begin);
            ms.Position = 0;
            var image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = ms;
            image.EndInit();
            // Freezing makes the bitmap immutable and usable from threads other than the one that
            // created it.
            image.Freeze();
            return image;
        }

        public static BitmapSource ToBitmapSource(this byte[] data)
        {
            return new MemoryStream(data).ToBitmapSource();
        }

        public static System.Windows.Media.Color ToMediaColor(this System.Drawing.Color color)
        {
            // Copies all four channels unchanged, alpha included.
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static FontWeight GetWeight(this Font font)
        {
            if (font.Bold == false) return FontWeights.Normal;
            return FontWeights.Bold;
        }

        public static System.Windows.FontStyle GetStyle(this Font font)
        {
            if (!font.Italic) return FontStyles.Normal;
            return FontStyles.Italic;
        }

        public static System.Windows.Media.FontFamily GetFamily(this Font font)
        {
            // Prefers the font name originally requested, and falls back to the resolved family
            // name when that is empty.
            string fontFamilyName = string.IsNullOrEmpty(font.OriginalFontName)
                                        ? font.FontFamily.Name
                                        : font.OriginalFontName;
            return new System.Windows.Media.FontFamily(fontFamilyName);
        }

        public static int GetSize(this Font font)
        {
            // Scales the size by 1.3 and truncates: size 10 gives 13, and size 9 gives 11 because
            // 11.7 is cut down.
            return (int) (font.Size*1.3);
        }
    }
}
