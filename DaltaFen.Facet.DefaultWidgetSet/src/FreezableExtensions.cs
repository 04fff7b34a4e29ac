/*
 * Freezes a Freezable that is not frozen yet and can be frozen, and returns the same instance so
 * calls can be chained.
 */
using System.Windows;

namespace DaltaFen.Facet.DefaultWidgetSet
{
    public static class FreezableExtensions
    {
        public static T FreezeIt<T>(this T src) where T : Freezable
        {
            if (!src.IsFrozen && src.CanFreeze)
            {
                src.Freeze();
            }
            return src;
        }
    }
}
