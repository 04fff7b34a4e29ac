/*
 * Defines the abstract image resource shape and a file-backed implementation that decodes the file
 * when it is built. Clone shares the decoded bitmap instead of reading the file again. Equality
 * and hashing depend only on the file path.
 */
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DaltaFen.Facet.WidgetInterface.Resources
{
    /// <summary>
    /// Adds AsImageSource and a plain settable IsResizable flag to IResource.
    /// </summary>
    public abstract class ImageResourceBase : IResource
    {
        public abstract string Origin { get; }
        public abstract IResource Clone();
        public abstract void Dispose();
        public abstract ImageSource AsImageSource();
        public bool IsResizable { get; set; }
    }


    public class ImageResource : ImageResourceBase
    {
        private BitmapSource imageSource;
        private readonly string origin;

        /// <summary>
        /// Reads and decodes the file at once; File.ReadAllBytes throws if the path cannot be read.
        /// </summary>
        public ImageResource(string origin)
        {
            this.origin = origin;
            imageSource = File.ReadAllBytes(origin).ToBitmapSource();
        }

        /// <summary>
        /// Called only by Clone, to wrap an already decoded bitmap under the same origin.
        /// </summary>
        private ImageResource(string origin, BitmapSource src)
        {
            this.origin = origin;
            imageSource = src;
        }

        public override string Origin
        {
            get { return origin; }
        }

        public override IResource Clone()
        {
            return new ImageResource(origin, imageSource);
        }

        /// <summary>
        /// Clears only this instance's bitmap reference. After that AsImageSource returns null,
        /// while clones keep their own reference.
        /// </summary>
        public override void Dispose()
        {
            imageSource = null;
        }

        public override ImageSource AsImageSource()
        {
            return imageSource;
        }

        public override string ToString()
        {
            return Origin;
        }

        #region Equals

        public bool Equals(ImageResource other)
        {
            return Origin == other.Origin;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires an exact type match, so a subclass instance with the same path compares
            // unequal.
            if (typeof(ImageResource) != obj.GetType()) return false;
            return Equals((ImageResource) obj);
        }

        public override int GetHashCode()
        {
            // Hashes the same path that Equals compares, so equal resources hash alike; a null
            // path hashes to 0.
            return Origin == null ? 0 : Origin.GetHashCode();
        }

        #endregion
    }
}
