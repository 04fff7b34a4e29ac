/*
 * Pairs a path with an IIconMarker that supplies the image data; ImageStream throws
 * ApplicationException when no stream comes back, and ToBitmap builds a BitmapImage from that
 * stream.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace DaltaFen.Facet.Shared.Infrastructure
{
    public class Icon
    {
        private readonly string path;
        private readonly IIconMarker iconMarker;

        public Icon(string path, IIconMarker iconMarker)
        {
            this.path = path;
            this.iconMarker = iconMarker;
        }

        public string Path
        {
            get { return path; }
        }

        public Stream ImageStream()
        {
            return iconMarker.GetImage(path) ?? 
                throw new ApplicationException("Image not found [" + path + "]");
        }

        public BitmapImage ToBitmap ()
        {
            var image = new BitmapImage();

            image.BeginInit();
            // StreamSource can only be set between BeginInit and EndInit, so the source is
            // assigned inside that pair.
            image.StreamSource = ImageStream();
            image.EndInit();

            return image;
        }

        public override string ToString()
        {
            return $"Path: {path}";
        }
    }
}
