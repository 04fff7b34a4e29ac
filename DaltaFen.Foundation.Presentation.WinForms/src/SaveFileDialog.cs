/*
 * ISaveFileDialog backed by the WinForms save-file dialog, named in full to avoid this class.
 */
using System.Windows.Forms;

namespace DaltaFen.Foundation.Presentation.WinForms
{
    public class SaveFileDialog : AbstractFileDialog<System.Windows.Forms.SaveFileDialog>, ISaveFileDialog
    {
    }
}
