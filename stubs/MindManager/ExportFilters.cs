// Stand-in for MindManager's ExportFilters.
using System.Collections.Generic;

namespace Elnerex.MindManager.Interop
{
    public partial class ExportFilters : List<ExportFilter>
    {
        public ExportFilter Add(string name, string extension)
        {
            ExportFilter filter = new ExportFilter(this, name, extension);
            Add(filter);
            return filter;
        }
    }
}
