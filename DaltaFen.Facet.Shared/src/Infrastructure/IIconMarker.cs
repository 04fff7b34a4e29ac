using System.IO;

namespace DaltaFen.Facet.Shared.Infrastructure
{
    /// <summary>
    /// Describes a thumbnail marking service
    /// </summary>
    public interface IIconMarker
    {
        Stream GetImage(string path);
    }
}
