/*
 * File dialog contracts: a caller sets Title and Filter, calls ShowDialog, then reads FileName.
 */
namespace DaltaFen.Foundation.Presentation.WinForms
{
    public interface IFileDialog
    {
        string Title { get; set; }
        string Filter { get; set; }
        string FileName { get; }
        bool ShowDialog();
    }

    public interface IOpenFileDialog : IFileDialog
    {
    }

    public interface ISaveFileDialog : IFileDialog
    {
    }
}
