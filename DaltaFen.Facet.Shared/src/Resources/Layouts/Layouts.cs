// Keyboard-layout resources; KeyboardView.xaml.cs imports this namespace but uses nothing from it.
namespace DaltaFen.Facet.Shared.Resources.Layouts
{
}
