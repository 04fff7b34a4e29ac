/*
 * Turns an icon into an ImageBrush that paints with the bitmap Icon.ToBitmap builds.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace DaltaFen.Facet.Shared.Infrastructure
{
    public static class IconExtensions
    {
        public static ImageBrush ToImageBrush(this Icon icon)
        {
            return new ImageBrush (icon.ToBitmap());
        }
    }
}
