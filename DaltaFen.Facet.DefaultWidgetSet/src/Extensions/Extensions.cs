// TextBox.cs imports this namespace but uses nothing from it.
namespace DaltaFen.Facet.DefaultWidgetSet.Extensions
{
}
