/*
 * Treats a property as usable only when it is available and its meta is not InvalidMeta, so the
 * indexer's placeholder for an unknown name fails.
 */
namespace DaltaFen.Foundation.ServiceInterface
{
    public static class PropertyExtensions
    {
        public static bool IsValid(this Property property)
        {
            return property.Available && property.Meta != Properties.InvalidMeta;
        }
    }
}
