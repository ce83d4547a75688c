// Stand-in for MindManager's add-in events and transactions: an add-in registers an Event for the kinds of change it
// wants to hear of (MmEventFlags) and the host fires it; a Transaction runs its Execute handlers when started.
// The user's actions that raise them: Application.OpenDocument, Topic.PerformDrop / PerformPaste / PerformRefresh.
using System.Collections.Generic;
using System.Xml;

namespace Elnerex.MindManager.Interop
{
    public enum MmEventFlags { mmEventFlagsDocumentOpened = 1, mmEventFlagsObjectAdded = 2 }

    public delegate void EventFireHandler(int eventFlag, MmEventTime time, object pSource, ref object pExtra);

    public delegate void TransactionExecuteHandler(Document pDocument);

    public partial class Event
    {
        internal Application Owner;
        internal MmEventFlags Flags;

        public event EventFireHandler Fire;

        public void Delete()
        {
            Owner.Events.Remove(this);
        }

        internal void Raise(MmEventFlags flag, object source, object extra)
        {
            if (Fire != null)
            {
                Fire((int)flag, default(MmEventTime), source, ref extra);
            }
        }
    }

    public partial class Transaction
    {
        readonly Document _document;

        internal Transaction(Document document)
        {
            _document = document;
        }

        public event TransactionExecuteHandler Execute;

        public void Start()
        {
            if (Execute != null)
            {
                Execute(_document);
            }
        }
    }

    public partial class Document
    {
        public Transaction NewTransaction(string name)
        {
            return new Transaction(this);
        }
    }

    public partial class Application
    {
        internal readonly List<Event> Events = new List<Event>();

        public Event AddEvent(MmEventFlags flags)
        {
            Event added = new Event { Owner = this, Flags = flags };
            Events.Add(added);
            return added;
        }

        /// <summary>The user opens a map: it becomes the active document and the document-opened events fire.</summary>
        public Document OpenDocument(string fileName)
        {
            Document document = Documents.Open(fileName);
            document.Selection.Set(document.CentralTopic);
            RaiseEvent(MmEventFlags.mmEventFlagsDocumentOpened, document, null);
            return document;
        }

        internal void RaiseEvent(MmEventFlags flag, object source, object extra)
        {
            foreach (Event each in Events.ToArray())
            {
                if ((each.Flags & flag) != 0)
                {
                    each.Raise(flag, source, extra);
                }
            }
        }
    }

    public partial class Topic
    {
        /// <summary>The user drops a map part (an ap:Topic's XML) on this topic: it becomes a subtopic; object added fires.</summary>
        public Topic PerformDrop(string topicXml)
        {
            Topic added = Insert(topicXml);
            Document.Application.RaiseEvent(MmEventFlags.mmEventFlagsObjectAdded, added, new object[] { false });
            return added;
        }

        /// <summary>The user pastes a topic here: business topic added fires for its business type, then object added.</summary>
        public Topic PerformPaste(string topicXml)
        {
            Topic added = Insert(topicXml);
            BusinessType type = Document.Application.BusinessTypes.GetBusinessType(added.BusinessTopic.BusinessTypeUri);
            if (type != null)
            {
                type.Raise(true, added);
            }
            Document.Application.RaiseEvent(MmEventFlags.mmEventFlagsObjectAdded, added, new object[] { false });
            return added;
        }

        /// <summary>The user refreshes this business topic: its business type's Refresh fires.</summary>
        public void PerformRefresh()
        {
            BusinessType type = Document.Application.BusinessTypes.GetBusinessType(BusinessTopic.BusinessTypeUri);
            if (type != null)
            {
                type.Raise(false, this);
            }
        }

        Topic Insert(string topicXml)
        {
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(topicXml);
            XmlNode topic = Document.Map.ImportNode(xml.DocumentElement, true);
            Child("ap:SubTopics", true).AppendChild(topic);
            return Document.Wrap(topic);
        }
    }
}
