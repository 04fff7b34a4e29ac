/*
 * Image resource decoded once from a Base64 string into a frozen bitmap, which it holds for its
 * whole lifetime.
 */
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DaltaFen.Facet.WidgetInterface.Resources
{
    public class Base64ImageResource : ImageResourceBase
    {
        private readonly BitmapSource imageSource;

        /// <summary>
        /// Convert.FromBase64String throws FormatException on malformed input, so a bad string
        /// makes construction fail.
        /// </summary>
        public Base64ImageResource(string base64String)
        {
            var ms = new MemoryStream(Convert.FromBase64String(base64String));
            imageSource = ms.ToBitmapSource();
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
            get { return "FromBase64"; }
        }

        /// <summary>
        /// Returns this same instance, not a copy. Dispose does nothing, so disposing the clone
        /// leaves the original usable.
        /// </summary>
        public override IResource Clone()
        {
            return this;
        }

        public override string ToString()
        {
            return Origin;
        }
    }
}
