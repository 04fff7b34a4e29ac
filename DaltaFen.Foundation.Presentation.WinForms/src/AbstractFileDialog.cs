/*
 * Wraps a WinForms file dialog of type T behind IFileDialog, creating and disposing a fresh dialog
 * on every ShowDialog call and keeping the chosen path afterwards.
 */
using System.Windows.Forms;

namespace DaltaFen.Foundation.Presentation.WinForms
{
    public abstract class AbstractFileDialog<T> : IFileDialog
        where T : FileDialog, new()
    {
        public string Title { get; set; }
        public string Filter { get; set; }
        public string FileName { get; private set; }

        public bool ShowDialog()
        {
            using (var dlg = new T())
            {
                dlg.Title = Title;
                dlg.Filter = Filter;

                var ok = dlg.ShowDialog() == DialogResult.OK;
                if (ok)
                {
                    // Only an OK result updates FileName; a cancel keeps the path from an earlier
                    // call, or null if there was none.
                    FileName = dlg.FileName;
                }

                return ok;
            }
        }
    }
}
