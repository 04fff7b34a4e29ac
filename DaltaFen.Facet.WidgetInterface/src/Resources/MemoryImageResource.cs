/*
 * Wraps a BitmapSource that is already in memory as an image resource, with the fixed origin
 * ":memory:".
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DaltaFen.Facet.WidgetInterface.Resources
{
    public class MemoryImageResource : ImageResourceBase
    {
        private readonly BitmapSource imageSource;

        public MemoryImageResource(BitmapSource imageSource)
        {
            this.imageSource = imageSource;
        }

        public override void Dispose()
        {
        }

        public override ImageSource AsImageSource()
        {
            return imageSource;
        }

        public override string Origin
        {
            get { return ":memory:"; }
        }

        public override IResource Clone()
        {
            // Returns this instance. Dispose releases nothing, so the clone and the original share
            // the bitmap the caller supplied.
            return this;
        }

        public override string ToString()
        {
            return Origin;
        }
    }
}
