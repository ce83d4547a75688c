// Stand-in for MindManager's Hyperlink: the topic's ap:Hyperlink element (Url, Absolute).
using System.Xml;

namespace Elnerex.MindManager.Interop
{
    public partial class Hyperlink : IHyperlink
    {
        readonly XmlElement _link;

        internal Hyperlink(XmlElement link)
        {
            _link = link;
        }

        public string Address { get { return _link.GetAttribute("Url"); } }

        public bool Absolute
        {
            get { return _link.GetAttribute("Absolute") == "true"; }
            set { _link.SetAttribute("Absolute", value ? "true" : "false"); }
        }

        public void Delete()
        {
            if (_link.ParentNode != null)
            {
                _link.ParentNode.RemoveChild(_link);
            }
        }
    }
}
