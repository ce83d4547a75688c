// Stand-in for MindManager's business types: the kinds of topic that add-ins register (Application.BusinessTypes),
// with the events the host raises for their topics (business topic added, refresh).
using System.Collections.Generic;

namespace Elnerex.MindManager.Interop
{
    public delegate void BusinessTypeEventHandler(Document pDocument, Topic pTopic);

    public delegate void CustomPropertiesDefinitionQueryHandler(out bool pAnswer);

    public partial class BusinessTypes : List<BusinessType>
    {
        public BusinessType Add(string uri)
        {
            BusinessType type = new BusinessType { Uri = uri, Owner = this };
            Add(type);
            return type;
        }

        internal BusinessType GetBusinessType(string uri)
        {
            return Find(type => type.Uri == uri);
        }
    }

    public partial class BusinessType
    {
        internal BusinessTypes Owner;

        public string Uri { get; internal set; }

        public event BusinessTypeEventHandler BusinessTopicAdded;
        public event BusinessTypeEventHandler Refresh;

        public void Delete()
        {
            Owner.Remove(this);
        }

        internal void Raise(bool added, Topic topic)
        {
            BusinessTypeEventHandler handler = added ? BusinessTopicAdded : Refresh;
            if (handler != null)
            {
                handler(topic.Document, topic);
            }
        }
    }

    public partial class CustomPropertiesDefinition
    {
        public event CustomPropertiesDefinitionQueryHandler CanDefineProperties;
        public event CustomPropertiesDefinitionQueryHandler CanShowBasicOrAllProperties;

        /// <summary>Whether the properties dialog offers to define properties: the host asks the handlers.</summary>
        public bool CanDefine { get { return Ask(CanDefineProperties); } }

        /// <summary>Whether the properties dialog offers show basic / show all: the host asks the handlers.</summary>
        public bool CanShowBasicOrAll { get { return Ask(CanShowBasicOrAllProperties); } }

        static bool Ask(CustomPropertiesDefinitionQueryHandler handler)
        {
            bool answer = true;
            if (handler != null)
            {
                handler(out answer);
            }
            return answer;
        }
    }

    public partial class Application
    {
        public BusinessTypes BusinessTypes { get; } = new BusinessTypes();
    }
}
