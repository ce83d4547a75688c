/*
 * Links mind map topics of two business types, folder and file, to local folders or HTTP
 * locations, and fills or refreshes their subtopics through FileSystemFetch or SharepointFetch. A
 * topic arrives either through the business-topic-added handler, which first stores it in
 * m_basetopic, or through the object-added handler. If it still carries the FEMapPart marker,
 * HandleInsert asks for a source, sets the topic's hyperlink and fetches its children. Refresh
 * handlers, and a background walk over every topic in the active document, re-run smart refresh by
 * hyperlink kind. Credentials gathered by HTTP fetches are kept in m_secondaryCache, and their
 * folder links are recorded so their Digest entries can be removed later.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Microsoft.Win32;
using Elnerex.MindManager.Interop;
using Elnerex.UsageLog.Common.Utilities;
using Elnerex.WebDAVFileExplorer.ShellLibrary;
using System.Reflection;
using System.Resources;

namespace Elnerex.WebDAVFileExplorer
{
    internal partial class FileExplorerComponent : IDisposable
    {
        /// <summary>
        /// Compared against each topic's BusinessTypeUri to recognise explorer folder topics; also
        /// written onto any topic that receives a hyperlink insert.
        /// </summary>
        private const string m_BTFolderUri = "http://elnerex.com/2007/WebDAV/FileExplorer/Folder";
        /// <summary>
        /// Compared against BusinessTypeUri to recognise explorer file topics; the fetch classes
        /// receive both type URIs when they are built.
        /// </summary>
        private const string m_BTFileUri = "http://elnerex.com/2007/WebDAV/FileExplorer/File";
        /// <summary>
        /// Source of the active document, the owner window handle for the folder dialog and the map
        /// directory used to resolve relative hyperlinks.
        /// </summary>
        private Elnerex.MindManager.Interop.Application m_app;
        private BusinessType m_WebDAVFolderBusinessType;
        private BusinessType m_WebDAVFileBusinessType;
        private Event m_documentOpened;
        /// <summary>
        /// Last topic passed to the folder business-topic-added handler; InsertBusinessTopic and
        /// MakeMapPartMutable read this field rather than a parameter, so it must be set before
        /// either runs.
        /// </summary>
        private Topic m_basetopic;
        /// <summary>
        /// Credential cache taken from the most recent HTTP insert and passed to every HTTP
        /// refresh; it stays null until the first HTTP insert and is replaced by each later one.
        /// </summary>
        private CredentialCache m_secondaryCache;
        /// <summary>
        /// Folder links recorded on each HTTP insert, duplicates included;
        /// DisposeCustomNetworkCredentials removes a Digest entry from m_secondaryCache for each of
        /// them.
        /// </summary>
        private ArrayList m_CustomCredentialsCacheUriList;

        public FileExplorerComponent(Elnerex.MindManager.Interop.Application app)
        {
            m_app = app;
            // Resource strings used by the message boxes in every handler are looked up through
            // Commons.ResourceObject.
            Commons.ResourceObject = new ResourceManager("Elnerex.WebDAVFileExplorer.FileExplorer", Assembly.GetExecutingAssembly());
            AddBusinessType();
            AddEvents();
            // Must exist before any HTTP insert, because InsertSharepointFileFolder appends to it.
            m_CustomCredentialsCacheUriList = new ArrayList();
        }

        /// <summary>
        /// The topic is stored before InsertBusinessTopic runs, because that method and
        /// MakeMapPartMutable read m_basetopic. WebExceptions from the fetch are shown with the
        /// topic's hyperlink, and the topic is deleted; other errors go to Utils.HandleError. The
        /// finally block restores the cursor, because InsertBusinessTopic can throw after switching
        /// to the wait cursor.
        /// </summary>
        private void m_WebDAVFolderBusinessType_BusinessTopicAdded(Elnerex.MindManager.Interop.Document pDocument, Topic pTopic)
        {
            try
            {
                m_basetopic = pTopic;
                InsertBusinessTopic(pTopic.Document);
            }
            catch (WebException ex)
            {
                // Both branches show the same message and delete the topic, whatever the exception
                // text contains.
                if (ex.Message.IndexOf("404") != -1)
                {
                    MessageBox.Show(String.Format(Commons.GetResourceString("error405Hyperlink"), pTopic.Hyperlink.Address), Commons.GetResourceString("errorNoHyperlinkCaption"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    // HandleInsert may already have deleted the topic (Cancel or an empty folder
                    // choice), so deletion only runs while it is still valid.
                    if (pTopic.IsValid)
                    {
                        pTopic.Delete();
                    }

                }
                else
                {
                    MessageBox.Show(String.Format(Commons.GetResourceString("error405Hyperlink"), pTopic.Hyperlink.Address), Commons.GetResourceString("errorNoHyperlinkCaption"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    if (pTopic.IsValid)
                    {
                        pTopic.Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.HandleError(ex);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Acts only on file or folder topics whose marker attribute is "Y". Removing the marker
        /// before HandleInsert means the object-added handler and the background refresh, which
        /// both test for "Y", no longer treat this topic as an unfilled map part.
        /// </summary>
        private void InsertBusinessTopic(Elnerex.MindManager.Interop.Document pDocument)
        {
            string sBType = m_basetopic.BusinessTopic.BusinessTypeUri;
            if (sBType == m_BTFileUri | sBType == m_BTFolderUri)
            {
                Cursor.Current = Cursors.WaitCursor;
                if ((m_basetopic.GetAttributes(Commons.FEBT_URI).GetAttributeValue("FEMapPart") == "Y"))
                {
                    MakeMapPartMutable();
                    HandleInsert(m_basetopic);
                }
                Cursor.Current = Cursors.Default;
            }
        }

        private void m_BTselectfoldercommand_UpdateState(ref bool pEnabled, ref bool pChecked)
        {
            pChecked = false;
            // Never shown checked; enabled whenever at least one document is visible.
            pEnabled = m_app.VisibleDocuments.Count > 0;
        }

        /// <summary>
        /// pEnabled is written only for file-explorer topics; for any other primary topic it keeps
        /// the value the caller passed in.
        /// </summary>
        private void m_businessTopicCommand_UpdateState(ref bool pEnabled, ref bool pChecked)
        {
            pChecked = false;
            if (Commons.IsFileExplorerBusinessTopic(m_app.ActiveDocument.Selection.PrimaryTopic))
                pEnabled = m_app.VisibleDocuments.Count > 0;
        }

        /// <summary>
        /// Walks the active selection, skips non-topic items and strips the explorer attributes
        /// from each selected topic.
        /// </summary>
        private void DetachfromFileExplorer()
        {
            Selection selection = m_app.ActiveDocument.Selection;
            foreach (var o in selection)
            {
                if (o is Topic)
                {
                    var atopic = (Topic) o;
                    DetachfromFileExplorer(atopic);
                }
            }
        }

        private static void DetachfromFileExplorer(Topic atopic)
        {
            // Deletes every attribute in the explorer namespace, including the FEMapPart marker
            // that the add and refresh paths test.
            atopic.GetAttributes(Commons.FEBT_URI).DeleteAll();
        }

        /// <summary>
        /// A missing key or value counts as on; only the text "0" returns false. Any other text,
        /// such as "1" or "2", returns true.
        /// </summary>
        private bool IsBusinessTopicsAutoRefreshON()
        {
            string openKeyName = "Software\\Elnerex\\MindManager\\8\\Settings";
            using (RegistryKey subKey = Registry.CurrentUser.OpenSubKey(openKeyName))
            {
                if ((subKey == null) || (subKey.GetValue("EnableBackgroundBusinessTopicRefresh") == null))
                {
                    return true;
                }
                if (subKey.GetValue("EnableBackgroundBusinessTopicRefresh").ToString() == "0")
                {
                    return false;
                }
                return (!(subKey.GetValue("EnableBackgroundBusinessTopicRefresh").ToString() == "1") || true);
            }
        }

        private void transaction_Execute(Document pDocument)
        {
            // The argument is not read by the overload; the COM reference to the document is
            // released after the refresh.
            StartBackGroundRefresh(0);
            ComUtilities.Release(pDocument);
        }

        /// <summary>
        /// The overload it calls already catches everything, so this catch only sees errors raised
        /// outside that call.
        /// </summary>
        private void StartBackGroundRefresh()
        {
            try
            {
                StartBackGroundRefresh(0);
            }
            catch (Exception ex)
            {
                ComUtilities.Release(ex);
            }
        }

        /// <summary>
        /// Refreshes only folder-type explorer topics that still carry the "Y" marker. Any
        /// exception ends the walk silently, so topics after a failing one are not refreshed and
        /// the final releases are skipped. Message boxes raised inside the folder refresh handler
        /// can still appear during this walk.
        /// </summary>
        private void StartBackGroundRefresh(int pI)
        {
            try
            {
                Document document = m_app.ActiveDocument;
                Range range = document.Range(MmRange.mmRangeAllTopics, true);
                // The range is 1-based: with three topics, i takes 1, 2 and 3.
                for (int i = 1; i <= range.Count; i++)
                {
                    var pTopic = (Topic) range[i];
                    if (Commons.IsFileExplorerBusinessTopic(pTopic))
                    {
                        if ((pTopic.BusinessTopic.BusinessTypeUri == m_BTFolderUri) &&
                            (pTopic.GetAttributes(Commons.FEBT_URI).GetAttributeValue("FEMapPart") == "Y"))
                        {
                            m_WebDAVFolderBusinessType_Refresh(document, pTopic);
                        }
                    }
                    // Each topic's COM reference is released after its check, whether or not it
                    // was refreshed.
                    ComUtilities.Release(pTopic);
                }
                ComUtilities.Release(document);
                ComUtilities.Release(range);
            }
            catch (Exception)
            {
                //ignore any background topic refresh crashes
            }
        }

        /// <summary>
        /// pExtra must be an array whose first element converts to a boolean; true marks a move. A
        /// non-array throws InvalidCastException, which the caller's general handler passes to
        /// Utils.HandleError.
        /// </summary>
        private bool HasTopicMoved(ref object pExtra)
        {
            Array extra = (Array) pExtra;
            bool pflag = Convert.ToBoolean(extra.GetValue(0), CultureInfo.InvariantCulture);
            if (pflag)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moved topics are ignored, so dragging an existing explorer topic does not prompt again.
        /// addedTopic is null for non-topic sources, and those are filtered out by the type test.
        /// Unlike InsertBusinessTopic, this path does not remove the FEMapPart marker.
        /// </summary>
        private void m_objectAdded_Fire(int eventFlag, MmEventTime time, object pSource, ref object pExtra)
        {
            var addedTopic = pSource as Topic;
            try
            {
                if (HasTopicMoved(ref pExtra))
                {
                    return;
                }

                if (pSource is Topic)
                {
                    string sBType = addedTopic.BusinessTopic.BusinessTypeUri;
                    if (sBType == m_BTFileUri | sBType == m_BTFolderUri)
                    {
                        Cursor.Current = Cursors.WaitCursor;
                        if (addedTopic.GetAttributes(Commons.FEBT_URI).GetAttributeValue("FEMapPart") == "Y")
                        {
                            HandleInsert(addedTopic);
                        }
                        // HandleInsert can delete the topic, so the level of detail is set only if
                        // it survived.
                        if (addedTopic.IsValid)
                        {
                            addedTopic.SetLevelOfDetail(1);
                        }
                        Cursor.Current = Cursors.Default;
                    }
                }
            }
            catch (WebException ex)
            {
                // Both branches report the hyperlink address and delete the topic if it is still
                // valid.
                if (ex.Message.IndexOf("404") != -1)
                {
                    MessageBox.Show(String.Format(Commons.GetResourceString("error405Hyperlink"), addedTopic.Hyperlink.Address), Commons.GetResourceString("errorNoHyperlinkCaption"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    if (addedTopic.IsValid)
                    {
                        addedTopic.Delete();
                    }

                }
                else
                {
                    MessageBox.Show(String.Format(Commons.GetResourceString("error405Hyperlink"), addedTopic.Hyperlink.Address), Commons.GetResourceString("errorNoHyperlinkCaption"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    if (addedTopic.IsValid)
                    {
                        addedTopic.Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.HandleError(ex);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

        }

        /// <summary>
        /// When the parent has an HTTP hyperlink, Yes reuses the parent's address, Cancel deletes
        /// the topic, and No falls through to the folder browser. An empty folder result strips the
        /// explorer attributes and deletes the topic; any other result is inserted as an absolute
        /// link.
        /// </summary>
        private void HandleInsert(Topic aTopic)
        {
            if (aTopic.ParentTopic != null)
            {
                if (IsHTTPHyperlink(aTopic.ParentTopic))
                {
                    DialogResult result = MessageBox.Show(Commons.GetResourceString("selectFolder"), Commons.GetResourceString("fileExplorerCaption"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes)
                    {
                        // The ref argument is set to null inside, so the method returns at once
                        // instead of using aTopic again.
                        InsertSharepointFileFolder(aTopic.ParentTopic.Hyperlink.Address, ref aTopic);
                        return;
                    }
                    if (result == DialogResult.Cancel)
                    {
                        aTopic.Delete();
                        return;
                    }
                }
            }
            string folder = string.Empty;
            folder = GetFolder((IntPtr) m_app.hWnd, Commons.GetResourceString("fileDialogDescription"));
            // An empty result from the dialog is taken as no selection.
            if (folder == String.Empty)
            {
                DetachfromFileExplorer(aTopic);
                aTopic.Delete();
                return;
            }
            else
            {
                StartInsert(aTopic, folder);
            }
        }

        /// <summary>
        /// Opens a modal shell folder browser owned by the application window and rooted at a
        /// special folder. Three handlers relabel OK, disable OK for unusable selections and report
        /// invalid typed entries. The dialog's FullName is returned after it closes.
        /// </summary>
        private string GetFolder(IntPtr handle, string filedialogtitle)
        {
            ShellBrowseForFolderDialog dialog = new ShellBrowseForFolderDialog();
            dialog.hwndOwner = handle;
            dialog.Title = filedialogtitle;

            dialog.OnInitialized += new ShellBrowseForFolderDialog.InitializedHandler(InitializedEvent);
            dialog.OnSelChanged += new ShellBrowseForFolderDialog.SelChangedHandler(SelChangedEvent);
            dialog.OnValidateFailed += new ShellBrowseForFolderDialog.ValidateFailedHandler(ValidateFailedEvent);

            dialog.RootType = ShellBrowseForFolderDialog.RootTypeOptions.BySpecialFolder;
            dialog.ShowDialog(0);
            return dialog.FullName;
        }

        private void InitializedEvent(ShellBrowseForFolderDialog sender, ShellBrowseForFolderDialog.InitializedEventArgs args)
        {
            sender.SetOkText(args.hwnd, "OK");
        }

        /// <summary>
        /// Resolves the selected item to its parsing name through the desktop folder. OK is
        /// disabled when that name is neither an existing directory nor contains "http"; this
        /// handler only ever disables it. For example, an existing "C:\Temp" leaves OK as it was.
        /// </summary>
        private void SelChangedEvent(ShellBrowseForFolderDialog sender, ShellBrowseForFolderDialog.SelChangedEventArgs args)
        {
            string strVal;
            IShellFolder pIDesktopFolder = ShellFunctions.GetDesktopFolder();
            ShellApi.STRRET strret;
            pIDesktopFolder.GetDisplayNameOf(args.pidl, (uint)ShellApi.GetDisplayNameOfFlags.SHGDN_FORPARSING, out strret);
            ShellApi.StrRetToBSTR(ref strret, IntPtr.Zero, out strVal);

            if (!(Directory.Exists(strVal)) && strVal.IndexOf("http") == -1)
            {
                sender.EnableOk(args.hwnd, false);
            }
        }

        private int ValidateFailedEvent(ShellBrowseForFolderDialog sender, ShellBrowseForFolderDialog.ValidateFailedEventArgs args)
        {
            // Echoes the typed text back to the user.
            MessageBox.Show("You have written: " + args.invalidSel + "\nThis is not valid, please try again.");

            return 1;
        }

        private void PrepareInsert(Topic aTopic, string pPath)
        {

            if (!IsDriveSelected(pPath))
            {
                StartInsert(aTopic, pPath);
                return;
            }

            StartInsert(aTopic, pPath);
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison against each drive's root name: "C:\" matches, but
        /// "C:" or "c:\" does not.
        /// </summary>
        private bool IsDriveSelected(string pPath)
        {
            DriveInfo[] drives = DriveInfo.GetDrives();
            foreach (DriveInfo dInfo in drives)
            {
                if (dInfo.Name == pPath)
                {
                    return true;
                }
            }

            return false;
        }

        private void StartInsert(Topic aTopic, string pPath)
        {
            // Sets the chosen path as an absolute hyperlink and selects the topic, because
            // InsertWebDAVTopics works on the active selection rather than on a parameter.
            aTopic.CreateHyperlink(pPath).Absolute = true;
            m_app.ActiveDocument.Selection.Set(aTopic);
            InsertWebDAVTopics(true, true);
        }



        /// <summary>
        /// Returns quietly when the explorer attributes fail verification; only explorer topics
        /// reach RefreshFile. All errors go to Utils.HandleError.
        /// </summary>
        private void m_WebDAVFileBusinessType_Refresh(Document pDocument, Topic pTopic)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                if (!(Commons.VerifyFileExplorerAttributes(pTopic)))
                {
                    return;
                }
                Cursor.Current = Cursors.WaitCursor;
                if (Commons.IsFileExplorerBusinessTopic(pTopic))
                {
                    RefreshFile(pTopic);
                }
            }
            catch (Exception ex)
            {
                Utils.HandleError(ex);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

        }

        /// <summary>
        /// The result does not depend on whether the topic is central: it is true only when the
        /// topic has a hyperlink that Commons.IsHTTPLink accepts.
        /// </summary>
        private bool IsHTTPHyperlink(Topic pTopic)
        {
            if (pTopic.IsCentralTopic)
            {
                if (pTopic.HasHyperlink)
                {
                    if (!Commons.IsHTTPLink(pTopic.Hyperlink.Address))
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            }
            else
            {
                if (pTopic.HasHyperlink)
                {
                    if (!Commons.IsHTTPLink(pTopic.Hyperlink.Address))
                    {
                        return false;
                    }
                    return true;
                }
                return false;

            }
        }

        /// <summary>
        /// A hyperlink that exists on disk is checked before the HTTP test, so a local path wins.
        /// The file-system branch shows the data container and returns before focus and collapse.
        /// The HTTP branch uses the stored credential cache, which may still be null. A topic
        /// without a hyperlink goes straight to focus and collapse.
        /// </summary>
        private void RefreshFile(Topic pTopic)
        {
            if (pTopic.HasHyperlink)
            {
                if (IsFileSystemHyperlink(pTopic.Hyperlink))
                {
                    string path = pTopic.Hyperlink.Address;
                    var fetch = new FileSystemFetch(path, pTopic, m_BTFolderUri, m_BTFileUri);
                    pTopic.DataContainer.Visible = true;
                    fetch.SmartRefresh(path, pTopic);
                    return;
                }
                if (Commons.IsHTTPLink(pTopic.Hyperlink.Address))
                {
                    var fetch = new SharepointFetch(pTopic.Hyperlink.Address, pTopic, m_BTFolderUri, m_BTFileUri);
                    fetch.FileSmartRefresh(pTopic, m_secondaryCache);
                }
                else
                {
                    // "\n\n" fills the format placeholder in the resource string.
                    MessageBox.Show(String.Format(Commons.GetResourceString("errorInvalidfileHyperlink"), "\n\n"), Commons.GetResourceString("refreshCaption"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }
            }
            if (m_app.ActiveDocument.ActiveViewMode == MmViewMode.mmViewModeMap)
            {
                ((ITopic) pTopic).Focus();
            }
            pTopic.SetLevelOfDetail(1);
        }

        /// <summary>
        /// Unlike the insert handlers, a WebException here only shows the hyperlink; the topic is
        /// kept. The background refresh also calls this handler, so these message boxes can appear
        /// without any user command.
        /// </summary>
        private void m_WebDAVFolderBusinessType_Refresh(Document pDocument, Topic pTopic)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                if (!(Commons.VerifyFileExplorerAttributes(pTopic)))
                {
                    return;
                }
                if (Commons.IsFileExplorerBusinessTopic(pTopic))
                {
                    RefreshFolder(pTopic);
                }
            }
            catch (WebException ex)
            {
                if (ex.Message.IndexOf("404") != -1)
                {
                    MessageBox.Show(String.Format(Commons.GetResourceString("error405Hyperlink"), pTopic.Hyperlink.Address), Commons.GetResourceString("errorNoHyperlinkCaption"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
                else
                {
                    MessageBox.Show(String.Format(Commons.GetResourceString("error405Hyperlink"), pTopic.Hyperlink.Address), Commons.GetResourceString("errorNoHyperlinkCaption"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }
            catch (Exception ex)
            {
                Utils.HandleError(ex);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }


        }

        /// <summary>
        /// Relative file-system links are resolved by plain string concatenation with the map
        /// directory. For example, "C:\Maps\" and "Docs" give "C:\Maps\Docs", so the separator must
        /// come from one of the two parts. HTTP links use the stored credential cache, and a topic
        /// with no hyperlink gets an information message.
        /// </summary>
        private void RefreshFolder(Topic pTopic)
        {
            if (pTopic.HasHyperlink)
            {
                Hyperlink hyperlink = pTopic.Hyperlink;
                if (IsFileSystemHyperlink(hyperlink))
                {
                    if (hyperlink.Absolute)
                    {
                        var fetch = new FileSystemFetch(pTopic.Hyperlink.Address, pTopic, m_BTFolderUri, m_BTFileUri);
                        fetch.SmartRefresh(pTopic.Hyperlink.Address, pTopic);
                        return;
                    }
                    var fetchrelative = new FileSystemFetch(m_app.get_Path(MmDirectory.mmDirMapDir) + pTopic.Hyperlink.Address, pTopic, m_BTFolderUri, m_BTFileUri);
                    fetchrelative.SmartRefresh(m_app.get_Path(MmDirectory.mmDirMapDir) + pTopic.Hyperlink.Address, pTopic);

                    return;
                }
                if (Commons.IsHTTPLink(pTopic.Hyperlink.Address))
                {
                    var fetch = new SharepointFetch(pTopic.Hyperlink.Address, pTopic, m_BTFolderUri, m_BTFileUri);
                    fetch.FolderSmartRefresh(pTopic.Hyperlink.Address, pTopic, 1, m_secondaryCache);
                }
                else
                {
                    MessageBox.Show(String.Format(Commons.GetResourceString("errorInvalidfolderHyperlink"), "\n\n"), Commons.GetResourceString("refreshCaption"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }
            }
            else
            {
                MessageBox.Show(Commons.GetResourceString("errorMissingHyperlink"), Commons.GetResourceString("refreshCaption"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Relative addresses are resolved against the map directory, as in RefreshFolder. The
        /// result is true when a directory or file exists there. Any exception returns false, so
        /// HTTP addresses fall through to the HTTP checks in the callers.
        /// </summary>
        private bool IsFileSystemHyperlink(Hyperlink hyperlink)
        {
            try
            {
                string fullPathName;
                if (!(hyperlink.Absolute))
                {
                    fullPathName = m_app.get_Path(MmDirectory.mmDirMapDir) + hyperlink.Address;
                }
                else
                {
                    fullPathName = hyperlink.Address;
                }
                bool foundit = Directory.Exists(fullPathName);
                if (foundit)
                {
                    return true;
                }
                foundit = File.Exists(fullPathName);
                if (foundit)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }



        /// <summary>
        /// Works only on a single valid selected topic; otherwise it returns with no message. The
        /// hyperlink is tried as a file-system path first, then as HTTP; anything else gets an
        /// error box.
        /// </summary>
        private void InsertWebDAVTopics(bool Insertfiles, bool Insertfolders)
        {
            Selection selection = m_app.ActiveDocument.Selection;
            if (!(VerifyTopic(selection)))
            {
                return;
            }
            Topic selectedTopic = selection.PrimaryTopic;
            if (selectedTopic.HasHyperlink)
            {
                if (IsFileSystemHyperlink(selectedTopic.Hyperlink))
                {

                    InsertFileSystemTopics(ref selection, ref selectedTopic);
                }
                else
                {
                    if (Commons.IsHTTPLink(selectedTopic.Hyperlink.Address))
                    {
                        InsertSharepointFileFolder(selectedTopic.Hyperlink.Address, ref selectedTopic);
                    }
                    else
                    {
                        MessageBox.Show(String.Format(Commons.GetResourceString("error405Hyperlink"), selectedTopic.Hyperlink.Address), Commons.GetResourceString("errorNoHyperlinkCaption"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        return;
                    }
                }
            }
            else
            {
                MessageBox.Show(Commons.GetResourceString("errorMissingHyperlink2"), Commons.GetResourceString("fileExplorerCaption"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Builds the full path the same way as IsFileSystemHyperlink, so the path checked there is
        /// the one that is fetched.
        /// </summary>
        private void InsertFileSystemTopics(ref Selection selection, ref Topic selectedTopic)
        {
            string hyperlinkString;
            if (selectedTopic.Hyperlink.Absolute)
            {
                //absolute link
                hyperlinkString = selectedTopic.Hyperlink.Address;
            }
            else
            {
                hyperlinkString = m_app.get_Path(MmDirectory.mmDirMapDir) + selectedTopic.Hyperlink.Address;
            }
            InsertFileSystemFileFolder(hyperlinkString, ref selectedTopic);
        }

        /// <summary>
        /// Marks the topic as a folder, fetches its children, then keeps the fetch's credential
        /// cache and records the folder link for later Digest removal. Exceptions propagate to the
        /// caller, whose handler reports them and deletes the topic. On success the COM reference
        /// is released and the caller's variable is set to null through ref.
        /// </summary>
        private void InsertSharepointFileFolder(string pHyperlinkAddress, ref Topic selectedTopic)
        {
            try
            {
                selectedTopic.BusinessTopic.BusinessTypeUri = m_BTFolderUri;
                selectedTopic.CreateHyperlink(pHyperlinkAddress);
                var sharepointFetch = new SharepointFetch(pHyperlinkAddress, selectedTopic, m_BTFolderUri, m_BTFileUri);
                sharepointFetch.Fetch();
                m_secondaryCache = sharepointFetch.CustomCredentialCache;
                m_CustomCredentialsCacheUriList.Add(Commons.GetFolderlinkfromHyperlink(pHyperlinkAddress));
                if (selectedTopic.IsValid)
                {
                    if (m_app.ActiveDocument.ActiveViewMode == MmViewMode.mmViewModeMap)
                    {
                        ((ITopic) selectedTopic).Focus();
                    }
                    // The HTTP path hides the data container, while a file-system refresh shows
                    // it.
                    selectedTopic.DataContainer.Visible = false;
                    selectedTopic.SetLevelOfDetail(1);
                }
                ComUtilities.Release(selectedTopic);
                selectedTopic = null;
            }
            catch (WebException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same steps as the HTTP insert, but errors go to Utils.HandleError instead of
        /// propagating, so the callers' WebException handling never sees them. The data container
        /// is left as it was, and the caller's variable is nulled only on success.
        /// </summary>
        private void InsertFileSystemFileFolder(string hyperlink, ref Topic selectedTopic)
        {
            try
            {
                selectedTopic.BusinessTopic.BusinessTypeUri = m_BTFolderUri;
                selectedTopic.CreateHyperlink(hyperlink);
                var fileSystemfetch = new FileSystemFetch(hyperlink, selectedTopic, m_BTFolderUri, m_BTFileUri);
                fileSystemfetch.Fetch();
                if (m_app.ActiveDocument.ActiveViewMode == MmViewMode.mmViewModeMap)
                {
                    ((ITopic) selectedTopic).Focus();
                }
                selectedTopic.SetLevelOfDetail(1);
                ComUtilities.Release(selectedTopic);
                selectedTopic = null;

            }
            catch (Exception ex)
            {
                Utils.HandleError(ex);
            }
        }

        /// <summary>
        /// Rejects multiple, topic-less, empty or invalid selections with no message, leaving the
        /// caller to return silently.
        /// </summary>
        private bool VerifyTopic(Selection selection)
        {
            if (selection.IsMultiple)
            {
                return false;
            }
            if (!selection.HasTopic)
            {
                return false;
            }
            if (selection.IsEmpty)
            {
                return false;
            }
            if (!selection.IsValid)
            {
                return false;
            }
            return true;
        }

        private bool Isregulartopic(Selection selection)
        {
            if (selection.PrimaryTopic.IsCalloutTopic)
            {
                return false;
            }
            if (selection.PrimaryTopic.IsFloatingTopic)
            {
                return false;
            }
            if (selection.PrimaryTopic.IsSummaryTopic)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Round-trips the topic XML to drop the FEMapPart attribute from the topic's Custom
        /// element. The prefixes are local to this query; only their namespace URIs must match the
        /// topic XML. Without a Custom element, SelectSingleNode returns null and the exception
        /// reaches the caller's general handler.
        /// </summary>
        private void MakeMapPartMutable()
        {
            var xmldoc = new System.Xml.XmlDocument();
            xmldoc.LoadXml(m_basetopic.Xml);

            var XMLnsmgr = new System.Xml.XmlNamespaceManager(xmldoc.NameTable);
            XMLnsmgr.AddNamespace("cor", "http://schemas.elnerex.com/MindManager/Core/2003");
            XMLnsmgr.AddNamespace("ap", "http://schemas.elnerex.com/MindManager/Application/2003");
            XMLnsmgr.AddNamespace("cst1", Commons.FEBT_URI);

            System.Xml.XmlNode custom = xmldoc.SelectSingleNode("ap:Topic/cor:Custom", XMLnsmgr);
            custom.Attributes.RemoveNamedItem("cst1:FEMapPart");
            m_basetopic.Xml = xmldoc.OuterXml;
        }

        public void Dispose()
        {
            Dispose(true);
            // Cleanup runs through Dispose(true); suppressing finalization stops it from running
            // again from a finalizer.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Does nothing until an HTTP insert has stored a cache. Otherwise it removes the Digest
        /// entry for each recorded link; a link that is not an absolute URI makes the Uri
        /// constructor throw.
        /// </summary>
        private void DisposeCustomNetworkCredentials()
        {
            if (m_secondaryCache == null)
            {
                return;
            }
            foreach (string uri in m_CustomCredentialsCacheUriList)
            {
                m_secondaryCache.Remove(new Uri(uri), "Digest");
            }
        }
    }
}
