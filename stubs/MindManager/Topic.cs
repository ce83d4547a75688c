// Stand-in for MindManager's Topic: wraps an ap:Topic element of its map's XML (text, hyperlink, custom attributes,
// business topic, data container and subtopics are read and written there).
using System.Xml;

namespace Elnerex.MindManager.Interop
{
    public partial class Topic : ITopic
    {
        internal XmlElement Element;

        internal Topic(Document document, XmlElement element)
        {
            Document = document;
            Element = element;
        }

        public Document Document { get; private set; }

        public string Xml
        {
            get { return Element.OuterXml; }
            set
            {
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(value);
                XmlElement old = Element;
                Element = (XmlElement)Document.Map.ImportNode(xml.DocumentElement, true);
                old.ParentNode.ReplaceChild(Element, old);
                Document.Rewrap(old, this);
            }
        }

        public string Text
        {
            get { return Child("ap:Text", true).GetAttribute("PlainText"); }
            set { Child("ap:Text", true).SetAttribute("PlainText", value); }
        }

        public Title Title { get { return new Title(Child("ap:Text", true)); } }
        public bool HasHyperlink { get { return Child("ap:Hyperlink", false) != null; } }
        public Hyperlink Hyperlink { get { return HasHyperlink ? new Hyperlink(Child("ap:Hyperlink", false)) : null; } }
        public BusinessTopic BusinessTopic { get { return new BusinessTopic(this); } }
        public DataContainer DataContainer { get { return new DataContainer(this); } }
        public Topics AllSubTopics { get { return GetAllSubTopics(); } }
        public bool IsCentralTopic { get { return Element.ParentNode.LocalName == "OneTopic"; } }
        /// <summary>
        /// These three are always false in this stub, so no topic here counts as a callout,
        /// floating or summary topic; MindManager answers true for topics of those kinds.
        /// </summary>
        public bool IsCalloutTopic { get { return false; } }
        public bool IsFloatingTopic { get { return false; } }
        public bool IsSummaryTopic { get { return false; } }

        public bool IsValid
        {
            get
            {
                for (XmlNode node = Element; node != null; node = node.ParentNode)
                {
                    if (node == Document.Map)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public Topic ParentTopic
        {
            get { return IsCentralTopic || Element.ParentNode == null ? null : Document.Wrap(Element.ParentNode.ParentNode); }
        }

        public Hyperlink CreateHyperlink(string address)
        {
            XmlElement link = Child("ap:Hyperlink", true);
            link.SetAttribute("Url", address);
            Hyperlink hyperlink = new Hyperlink(link);
            hyperlink.Absolute = System.IO.Path.IsPathRooted(address) || address.Contains("://");
            return hyperlink;
        }

        public Topic AddSubTopic(string text)
        {
            XmlElement topic = Document.Map.CreateElement("ap", "Topic", Document.Ap);
            Child("ap:SubTopics", true).AppendChild(topic);
            Topic subTopic = Document.Wrap(topic);
            subTopic.Text = text;
            return subTopic;
        }

        public Topics GetAllSubTopics()
        {
            Topics topics = new Topics();
            foreach (XmlNode node in Element.SelectNodes("ap:SubTopics/ap:Topic", Document.Ns))
            {
                topics.Add(Document.Wrap(node));
            }
            return topics;
        }

        public void Delete()
        {
            if (Element.ParentNode != null)
            {
                Element.ParentNode.RemoveChild(Element);
            }
        }

        public void SetLevelOfDetail(int level)
        {
        }

        public void Focus()
        {
            Document.Selection.Set(this);
        }

        public CustomAttributes GetAttributes(string attributesNamespace)
        {
            return new CustomAttributes(this, attributesNamespace);
        }

        public CustomAttributes get_Attributes(string attributesNamespace)
        {
            return GetAttributes(attributesNamespace);
        }

        public bool get_HasAttributesNamespace(string attributesNamespace)
        {
            XmlElement custom = Child("cor:Custom", false);
            if (custom != null)
            {
                foreach (XmlAttribute attribute in custom.Attributes)
                {
                    if (attribute.NamespaceURI == attributesNamespace)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>The child element "prefix:Name" (ap or cor) of the topic, created on demand.</summary>
        internal XmlElement Child(string name, bool create)
        {
            XmlElement child = (XmlElement)Element.SelectSingleNode(name, Document.Ns);
            if (child == null && create)
            {
                string[] parts = name.Split(':');
                child = Document.Map.CreateElement(parts[0], parts[1], Document.Ns.LookupNamespace(parts[0]));
                Element.AppendChild(child);
            }
            return child;
        }
    }
}
