// Stand-in for MindManager's Document: the map is held as MindManager's map XML (ap:Map/ap:OneTopic/ap:Topic,
// subtopics under ap:SubTopics), and each ap:Topic element is wrapped by one Topic.
using System.Collections.Generic;
using System.Xml;

namespace Elnerex.MindManager.Interop
{
    public partial class Document
    {
        internal const string Ap = "http://schemas.elnerex.com/MindManager/Application/2003";
        internal const string Cor = "http://schemas.elnerex.com/MindManager/Core/2003";
        internal readonly XmlDocument Map = new XmlDocument();
        internal readonly XmlNamespaceManager Ns;
        readonly Dictionary<XmlNode, Topic> _topics = new Dictionary<XmlNode, Topic>();
        readonly string _fileName;

        public Document(Application application, string fileName)
        {
            Application = application;
            _fileName = System.IO.Path.GetFullPath(fileName);
            Map.Load(_fileName);
            Ns = new XmlNamespaceManager(Map.NameTable);
            Ns.AddNamespace("ap", Ap);
            Ns.AddNamespace("cor", Cor);
            Properties = new DocumentProperties(this);
            ExternalDocument = new ExternalDocument();
            Selection = new Selection();
        }

        public Application Application { get; private set; }
        public string Name { get { return System.IO.Path.GetFileName(_fileName); } }
        public string Path { get { return System.IO.Path.GetDirectoryName(_fileName); } }
        public string Xml { get { return Map.OuterXml; } }
        public bool IsBrowsable { get; set; } = true;
        public DocumentProperties Properties { get; private set; }
        public ExternalDocument ExternalDocument { get; private set; }
        public Selection Selection { get; private set; }
        public MmViewMode ActiveViewMode { get; set; }

        public Topic CentralTopic
        {
            get { return Wrap(Map.SelectSingleNode("/ap:Map/ap:OneTopic/ap:Topic", Ns)); }
        }

        public Range Range(MmRange range, bool all)
        {
            List<object> topics = new List<object>();
            foreach (XmlNode node in Map.SelectNodes("//ap:Topic", Ns))
            {
                topics.Add(Wrap(node));
            }
            return new Range(topics);
        }

        public void Close()
        {
            Documents documents = Application.Documents;
            documents.Remove(this);
            if (Application.ActiveDocument == this)
            {
                Application.ActiveDocument = documents.Count > 0 ? documents[documents.Count - 1] : null;
            }
        }

        internal Topic Wrap(XmlNode element)
        {
            if (element == null)
            {
                return null;
            }
            Topic topic;
            if (!_topics.TryGetValue(element, out topic))
            {
                topic = new Topic(this, (XmlElement)element);
                _topics[element] = topic;
            }
            return topic;
        }

        internal void Rewrap(XmlNode old, Topic topic)
        {
            _topics.Remove(old);
            _topics[topic.Element] = topic;
        }
    }
}
