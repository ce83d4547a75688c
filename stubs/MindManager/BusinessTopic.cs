// Stand-in for MindManager's BusinessTopic: the topic's ap:BusinessTopic element (Uri, VariationUri).
using System.Xml;

namespace Elnerex.MindManager.Interop
{
    public partial class BusinessTopic
    {
        readonly Topic _topic;

        internal BusinessTopic(Topic topic)
        {
            _topic = topic;
        }

        public string BusinessTypeUri
        {
            get { return Get("Uri"); }
            set { _topic.Child("ap:BusinessTopic", true).SetAttribute("Uri", value); }
        }

        public string BusinessTypeVariationUri
        {
            get { return Get("VariationUri"); }
            set { _topic.Child("ap:BusinessTopic", true).SetAttribute("VariationUri", value); }
        }

        string Get(string name)
        {
            XmlElement element = _topic.Child("ap:BusinessTopic", false);
            return element == null ? string.Empty : element.GetAttribute(name);
        }
    }
}
