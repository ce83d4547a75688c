// Stand-in for MindManager's FileDialogFilters (one-based).
using System.Collections.Generic;

namespace Elnerex.MindManager.Interop
{
    public partial class FileDialogFilters
    {
        readonly List<FileDialogFilter> _filters = new List<FileDialogFilter>();

        public int Count { get { return _filters.Count; } }

        public FileDialogFilter this[int index] { get { return _filters[index - 1]; } }

        public void Delete(int index)
        {
            _filters.RemoveAt(index - 1);
        }

        internal void Add(FileDialogFilter filter)
        {
            _filters.Add(filter);
        }
    }
}
