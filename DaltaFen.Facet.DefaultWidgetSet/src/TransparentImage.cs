/*
 * Lets clicks pass through fully transparent pixels: a point hit test reads the alpha of the pixel
 * under the point and reports a miss where it is zero.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DaltaFen.Facet.DefaultWidgetSet
{
  /// <summary>
  /// Расширенный класс для Image, считающий пиксели прозрачными
  /// и способный соответственно перенаправлять события выше в визуальном дереве.
  /// </summary>
  public class TransparentImage : System.Windows.Controls.Image
  {
    protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
    {
      if (Source == null)
      {
        return null;
      }

      var bitmapSource = new FormatConvertedBitmap((BitmapSource)Source, PixelFormats.Bgra32, null, 0);

      if (bitmapSource.PixelWidth == 0 || bitmapSource.PixelHeight == 0)
      {
        return null;
      }

      // Scales control coordinates to pixels: a bitmap 100 pixels wide shown 200 wide maps X 150
      // to pixel 75. The Min below keeps a point on the far edge inside the bitmap.
      int x = (int)(hitTestParameters.HitPoint.X / ActualWidth * bitmapSource.PixelWidth);
      int y = (int)(hitTestParameters.HitPoint.Y / ActualHeight * bitmapSource.PixelHeight);

      var pixels = new byte[4];
      bitmapSource.CopyPixels(new Int32Rect(System.Math.Min(x, bitmapSource.PixelWidth - 1),
                                            System.Math.Min(y, bitmapSource.PixelHeight - 1),
                                            1, 1), pixels, 4, 0);

      // The source is read as 32-bit BGRA whatever its own format, so byte 3 is alpha.
      if (pixels[3] != 0)
      {
        return new PointHitTestResult(this, hitTestParameters.HitPoint);
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Area hit tests skip the alpha check.
    /// </summary>
    protected override GeometryHitTestResult HitTestCore(GeometryHitTestParameters hitTestParameters)
    {
      return base.HitTestCore(hitTestParameters);
    }
  }
}
