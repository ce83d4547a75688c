// Stand-in for MindManager's CustomAttributes: the attributes of one namespace on the topic's cor:Custom element
// (prefixed cst1, cst2, ... in the order the namespaces are first used there).
using System.Collections.Generic;
using System.Xml;

namespace Elnerex.MindManager.Interop
{
    public partial class CustomAttributes : ICustomAttributes
    {
        readonly Topic _topic;
        readonly string _namespace;

        internal CustomAttributes(Topic topic, string attributesNamespace)
        {
            _topic = topic;
            _namespace = attributesNamespace;
        }

        public string GetAttributeValue(string name)
        {
            XmlElement custom = _topic.Child("cor:Custom", false);
            return custom == null ? string.Empty : custom.GetAttribute(name, _namespace);
        }

        public void SetAttributeValue(string name, string value)
        {
            XmlElement custom = _topic.Child("cor:Custom", true);
            XmlAttribute attribute = custom.GetAttributeNode(name, _namespace);
            if (attribute == null)
            {
                string prefix = custom.GetPrefixOfNamespace(_namespace);
                if (prefix.Length == 0)
                {
                    int declared = 1;
                    foreach (XmlAttribute each in custom.Attributes)
                    {
                        declared += each.Prefix == "xmlns" ? 1 : 0;
                    }
                    prefix = "cst" + declared;
                    custom.SetAttribute("xmlns:" + prefix, _namespace);
                }
                attribute = custom.SetAttributeNode(custom.OwnerDocument.CreateAttribute(prefix, name, _namespace));
            }
            attribute.Value = value;
        }

        public void DeleteAll()
        {
            XmlElement custom = _topic.Child("cor:Custom", false);
            if (custom != null)
            {
                foreach (XmlAttribute attribute in new List<XmlAttribute>(System.Linq.Enumerable.OfType<XmlAttribute>(custom.Attributes)))
                {
                    if (attribute.NamespaceURI == _namespace)
                    {
                        custom.Attributes.Remove(attribute);
                    }
                }
            }
        }
    }
}
