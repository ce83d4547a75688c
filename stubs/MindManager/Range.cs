// Stand-in for MindManager's Range: a one-based list of the map's objects.
using System.Collections.Generic;

namespace Elnerex.MindManager.Interop
{
    public partial class Range
    {
        readonly List<object> _items;

        internal Range(List<object> items)
        {
            _items = items;
        }

        public int Count { get { return _items.Count; } }

        public object this[int index] { get { return _items[index - 1]; } }
    }
}
