// Stand-in for MindManager's DataContainer: the topic's ap:DataContainer element (Visible, Width, Height, custom properties).
using System.Globalization;
using System.Xml;

namespace Elnerex.MindManager.Interop
{
    public partial class DataContainer
    {
        readonly XmlElement _container;

        internal DataContainer(Topic topic)
        {
            _container = topic.Child("ap:DataContainer", true);
        }

        public bool Visible
        {
            get { return _container.GetAttribute("Visible") != "false"; }
            set { _container.SetAttribute("Visible", value ? "true" : "false"); }
        }

        public float Width
        {
            get { return Get("Width"); }
            set { _container.SetAttribute("Width", value.ToString(CultureInfo.InvariantCulture)); }
        }

        public float Height
        {
            get { return Get("Height"); }
            set { _container.SetAttribute("Height", value.ToString(CultureInfo.InvariantCulture)); }
        }

        public CustomProperties CustomProperties { get { return new CustomProperties(_container); } }

        float Get(string name)
        {
            string value = _container.GetAttribute(name);
            return value.Length == 0 ? 0f : float.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
