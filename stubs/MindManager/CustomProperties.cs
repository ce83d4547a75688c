// Stand-in for MindManager's CustomProperties: ap:CustomProperty elements (Name, Value) of a data container.
using System;
using System.Globalization;
using System.Xml;

namespace Elnerex.MindManager.Interop
{
    public partial class CustomProperties
    {
        readonly XmlElement _container;

        internal CustomProperties(XmlElement container)
        {
            _container = container;
        }

        public object GetCustomPropertyValue(string name)
        {
            XmlElement property = Find(name);
            return property == null ? null : property.GetAttribute("Value");
        }

        public void SetCustomPropertyValue(string name, object value)
        {
            XmlElement property = Find(name);
            if (property == null)
            {
                property = _container.OwnerDocument.CreateElement("ap", "CustomProperty", Document.Ap);
                property.SetAttribute("Name", name);
                _container.AppendChild(property);
            }
            property.SetAttribute("Value", Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        XmlElement Find(string name)
        {
            foreach (XmlElement property in _container.ChildNodes)
            {
                if (property.GetAttribute("Name") == name)
                {
                    return property;
                }
            }
            return null;
        }
    }
}
