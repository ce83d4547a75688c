// Stand-in for MindManager's Selection: the topics selected in a map.
using System.Collections;
using System.Collections.Generic;

namespace Elnerex.MindManager.Interop
{
    public partial class Selection : IEnumerable
    {
        readonly List<Topic> _topics = new List<Topic>();

        public Topic PrimaryTopic { get { return _topics.Count > 0 ? _topics[0] : null; } }
        public bool IsMultiple { get { return _topics.Count > 1; } }
        public bool HasTopic { get { return _topics.Count > 0; } }
        public bool IsEmpty { get { return _topics.Count == 0; } }
        public bool IsValid { get { return _topics.TrueForAll(topic => topic.IsValid); } }

        public void Set(Topic topic)
        {
            _topics.Clear();
            _topics.Add(topic);
        }

        public IEnumerator GetEnumerator()
        {
            return _topics.ToArray().GetEnumerator();
        }
    }
}
