// Stand-in for MindManager's ExportFilter: an export format an add-in adds to the save dialog; the host raises
// Export when the user saves the map through it.
namespace Elnerex.MindManager.Interop
{
    public delegate void ExportFilterExportEventHandler(Document document, string fileName, out bool isSucceeded);

    public partial class ExportFilter
    {
        readonly ExportFilters _filters;

        internal ExportFilter(ExportFilters filters, string name, string extension)
        {
            _filters = filters;
            Description = name + " (*." + extension + ")";
            Extension = extension;
        }

        public string Description { get; private set; }
        public string Extension { get; private set; }

        public event ExportFilterExportEventHandler Export;

        public void Delete()
        {
            _filters.Remove(this);
        }

        /// <summary>The user exports the document through this filter into the file.</summary>
        public bool PerformExport(Document document, string fileName)
        {
            bool isSucceeded = false;
            if (Export != null)
            {
                Export(document, fileName, out isSucceeded);
            }
            return isSucceeded;
        }
    }
}
