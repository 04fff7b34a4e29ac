/*
 * IOpenFileDialog backed by the WinForms open-file dialog, adding no behavior.
 */
namespace DaltaFen.Foundation.Presentation.WinForms
{
    public class OpenFileDialog : AbstractFileDialog<System.Windows.Forms.OpenFileDialog>, IOpenFileDialog
    {
    }
}
