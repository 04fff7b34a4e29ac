/*
 * Three alignment values; Left is set to 0, so Center is 1 and Right is 2.
 */
namespace DaltaFen.Facet.WidgetInterface
{
    public enum Alignment
    {
        Left = 0,
        Center,
        Right
    }
}
