// Stand-in for MindManager's save dialog: its filters are MindManager's own formats and the add-ins' export filters;
// Show() takes the name the host's user gives (Application.FileDialogAnswer) or else the proposed one.
namespace Elnerex.MindManager.Interop
{
    public partial class FileDialog
    {
        readonly Application _application;

        internal FileDialog(Application application)
        {
            _application = application;
            Filters = new FileDialogFilters();
            Filters.Add(new FileDialogFilter("MindManager Map (*.mmap)", "mmap"));
            Filters.Add(new FileDialogFilter("MindManager Files (*.mmap;*.mmat)", "mmap;mmat"));
            foreach (ExportFilter filter in application.ExportFilters)
            {
                Filters.Add(new FileDialogFilter(filter.Description, filter.Extension));
            }
        }

        public FileDialogFilters Filters { get; private set; }
        public string Title { get; set; }
        public string InitialFileName { get; set; }
        public string Item { get; private set; }

        public int Show()
        {
            Item = _application.FileDialogAnswer ?? InitialFileName;
            _application.FileDialogAnswer = null;
            return Item.Length == 0 ? 0 : 1;
        }
    }
}
