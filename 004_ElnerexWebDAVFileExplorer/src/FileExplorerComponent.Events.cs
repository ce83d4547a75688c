/*
 * Wires the file explorer component into MindManager. It registers the folder and file business
 * types through a FileExplorerBusinessType, subscribes to the document-opened and object-added
 * events and to the business types' events, and adds two commands. AddBusinessType must run before
 * AddEvents, because AddEvents hooks the business-type fields that AddBusinessType sets.
 * Dispose(true) undoes all of this; Dispose(false) releases nothing.
 */
using Elnerex.MindManager.Interop;

namespace Elnerex.WebDAVFileExplorer
{
    internal partial class FileExplorerComponent
    {
        /// <summary>
        /// Both commands are registered under this add-in name, each with its own command name.
        /// </summary>
        private const string m_addInName = "Elnerex.WebDav.FileExplorer.2";
        private FileExplorerBusinessType m_businessType;
        private Event m_objectAdded;
        private Command m_BTselectfoldercommand;
        private Command m_businessTopicCommand;

        private void AddBusinessType()
        {
            // The helper keeps its own references and deletes the types in its Dispose. The copies
            // kept here are used to hook and unhook events.
            m_businessType = new FileExplorerBusinessType(m_app);
            m_WebDAVFolderBusinessType = m_businessType.AddFolderBusinessType(m_BTFolderUri);
            m_WebDAVFileBusinessType = m_businessType.AddFileBusinessType(m_BTFileUri);
        }

        private void AddEvents()
        {
            m_documentOpened = m_app.AddEvent(MmEventFlags.mmEventFlagsDocumentOpened);
            m_documentOpened.Fire += m_documentOpened_Fire;
            m_objectAdded = m_app.AddEvent(MmEventFlags.mmEventFlagsObjectAdded);
            m_objectAdded.Fire += m_objectAdded_Fire;

            m_WebDAVFolderBusinessType.BusinessTopicAdded += m_WebDAVFolderBusinessType_BusinessTopicAdded;
            m_WebDAVFolderBusinessType.Refresh += m_WebDAVFolderBusinessType_Refresh;
            m_WebDAVFileBusinessType.Refresh += m_WebDAVFileBusinessType_Refresh;

            m_BTselectfoldercommand = m_app.Commands.Add(m_addInName, "BTselectfoldercommand");
            m_BTselectfoldercommand.Caption = Commons.GetResourceString("selectFolder");
            m_BTselectfoldercommand.UpdateState += m_BTselectfoldercommand_UpdateState;
            m_BTselectfoldercommand.Click += m_BTselectfoldercommand_Click;

            m_businessTopicCommand = m_app.Commands.Add(m_addInName, "businessTopicCommand");
            m_businessTopicCommand.Caption = Commons.GetResourceString("mbusinessTopicCommandCaption");
            m_businessTopicCommand.UpdateState += m_businessTopicCommand_UpdateState;
            m_businessTopicCommand.Click += DetachfromFileExplorer;
        }

        private void m_documentOpened_Fire(int eventFlag, MmEventTime time, object pSource, ref object pExtra)
        {
            // When auto-refresh is on, the refresh is started as a transaction on the opened
            // document, named with the localized refresh caption. The actual work happens in
            // transaction_Execute.
            if (IsBusinessTopicsAutoRefreshON())
            {
                Transaction transaction = ((Document) pSource).NewTransaction(Commons.GetResourceString("refresh"));
                transaction.Execute += transaction_Execute;
                transaction.Start();
            }
        }

        /// <summary>
        /// Makes the selected topic a File Explorer topic and inserts the folder it links to
        /// </summary>
        private void m_BTselectfoldercommand_Click()
        {
            Selection selection = m_app.ActiveDocument.Selection;
            if (!VerifyTopic(selection) || !Isregulartopic(selection))
            {
                return;
            }
            Topic topic = selection.PrimaryTopic;
            Commons.MakeFileExplorerBTopic(ref topic);
            // A topic with no fetch type is set to list both files and folders. A topic that
            // already has a fetch type keeps it.
            if (Commons.GetFetchType(topic) == string.Empty)
            {
                Commons.SetFetchType(ref topic, "FileFolder");
            }
            InsertWebDAVTopics(true, true);
        }

        private void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }
            // Each event is unhooked before its event object is deleted. m_businessType.Dispose
            // runs only after the handlers here are removed, because it deletes those business
            // types.
            m_documentOpened.Fire -= m_documentOpened_Fire;
            m_documentOpened.Delete();
            m_objectAdded.Fire -= m_objectAdded_Fire;
            m_objectAdded.Delete();
            m_WebDAVFolderBusinessType.BusinessTopicAdded -= m_WebDAVFolderBusinessType_BusinessTopicAdded;
            m_WebDAVFolderBusinessType.Refresh -= m_WebDAVFolderBusinessType_Refresh;
            m_WebDAVFileBusinessType.Refresh -= m_WebDAVFileBusinessType_Refresh;
            m_BTselectfoldercommand.Delete();
            m_businessTopicCommand.Delete();
            m_businessType.Dispose();
            DisposeCustomNetworkCredentials();
        }
    }
}
