using System.Windows;
using System.Windows.Media;

namespace DaltaFen.Facet.Shared.Utils
{
    public static class TreeHelper
    {
        /// <summary>
        /// Depth-first search of the visual tree under parent for an element of type T with the given name.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string name) where T : FrameworkElement
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var found = child as T;
                if (found == null || found.Name != name)
                {
                    found = FindChild<T>(child, name);
                }
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
