// Stand-in for MindManager's topic Title: the ap:Text element.
using System.Xml;

namespace Elnerex.MindManager.Interop
{
    public partial class Title
    {
        readonly XmlElement _text;

        internal Title(XmlElement text)
        {
            _text = text;
        }

        public bool ReadOnly
        {
            get { return _text.GetAttribute("ReadOnly") == "true"; }
            set { _text.SetAttribute("ReadOnly", value ? "true" : "false"); }
        }
    }
}
