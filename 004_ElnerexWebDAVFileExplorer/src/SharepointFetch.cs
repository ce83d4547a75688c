/*
 * Reads WebDAV folder listings through Independentsoft.Webdav and mirrors them as MindManager
 * subtopics, either building a new tree (Fetch) or reconciling topics built earlier
 * (FolderSmartRefresh, FileSmartRefresh). Every listing goes through the shared resource field,
 * which starts on the process's default credentials; when a listing fails with a message
 * containing "401", it is replaced by a session built from Digest credentials in
 * secondaryCredentialCache, and the user is prompted if that cache is empty. Recursive walks list
 * folders only at depths 1 and 2. Each entry becomes a read-only topic with business-topic URIs,
 * custom properties and a hyperlink, and the fetch type read from the starting topic decides
 * whether files, folders or both are added.
 */
using System;
using System.Collections.Generic;
using Independentsoft.Webdav;
using System.Net;
using System.Windows.Forms;

namespace Elnerex.WebDAVFileExplorer
{
    /// <summary>
    /// Holds one WebDAV client and one starting topic for its lifetime; Dispose releases that
    /// starting topic.
    /// </summary>
    class SharepointFetch : IDisposable
    {
        /// <summary>
        /// Shared by every method; once swapped for a Digest session after a 401, later listings
        /// keep using that session.
        /// </summary>
        Independentsoft.Webdav.Resource resource = null;
        string m_hyperlinkaddress;
        string m_BTFolderUri;
        string m_BTFileUri;
        /// <summary>
        /// COM object owned by this instance and released in Dispose.
        /// </summary>
        MindManager.Interop.Topic m_selectedTopic;
        /// <summary>
        /// Compared against "File", "Folder" and "FileFolder"; any other value makes the walks add
        /// neither files nor folders.
        /// </summary>
        string m_fetchType;
        /// <summary>
        /// Null until a prompt succeeds or a smart-refresh entry point supplies one; while
        /// non-null, a 401 is never answered with a new prompt.
        /// </summary>
        CredentialCache secondaryCredentialCache;

        internal SharepointFetch(string filefolderUrl, MindManager.Interop.Topic selectedTopic, string BTFolderUri, string BTFileUri)
        {
            // The session is built first so resource is ready before any fetch or refresh call.
            InitSession();
            m_hyperlinkaddress = filefolderUrl;
            m_selectedTopic = selectedTopic;
            m_BTFolderUri = BTFolderUri;
            m_BTFileUri = BTFileUri;
            
            m_fetchType = Commons.GetFetchType(selectedTopic); 
        }

        /// <summary>
        /// Lets the caller keep credentials gathered by a prompt and hand them back to
        /// FolderSmartRefresh or FileSmartRefresh later; null if no prompt has succeeded.
        /// </summary>
        internal CredentialCache CustomCredentialCache
        {
            get
            {
                return secondaryCredentialCache;
            }
        }

        internal void Fetch()
        {
            try
            {
                // Starts the recursive walk at depth 1 from the URL and topic given to the
                // constructor.
                Fetch(m_hyperlinkaddress, m_selectedTopic,1);
            }
            catch (WebException webex)
            {
                throw webex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Lists one folder, refreshes pTopic from the folder's own properties, then adds a
        /// subtopic per entry and recurses into subfolders; failures at this level are reported in
        /// a message box and remove pTopic instead of propagating.
        /// </summary>
        private void Fetch(string pHyperlinkaddress, MindManager.Interop.Topic pTopic,int pDepth)
        {
            try
            {
                // Fetch() starts at 1 and each subfolder adds 1, so folders at depth 1 and 2 are
                // listed; a call at depth 3 returns at once, leaving that folder topic without
                // children.
                if (pDepth > 2)
                    return;

                PropertyName[] names = null;
                ResourceInfo[] list = null;

                try
                {
                    names = GetPropertyDefinition();
                    list = resource.List(pHyperlinkaddress, names);
                } catch (Exception ex)
                {
                    // Only failures whose message contains "401" get a retry; for any other
                    // failure list stays null and the original exception is rethrown below.
                    if(ex.Message.IndexOf("401") >= 0)
                    {
                        //Get Secondary Login
                        if (secondaryCredentialCache != null)
                        {
                            // With a cache already present, the retry happens only if it holds a
                            // Digest credential for this exact URI; otherwise list stays null and
                            // the first error is rethrown.
                            if (secondaryCredentialCache.GetCredential(new Uri(pHyperlinkaddress), "Digest") != null)
                            {
                                NetworkCredential networkCredentials = secondaryCredentialCache.GetCredential(new Uri(pHyperlinkaddress), "Digest");
                                WebdavSession session = new WebdavSession(networkCredentials);
                                resource = new Resource(session);
                                names = GetPropertyDefinition();
                                list = resource.List(pHyperlinkaddress, names);
                            }

                        }
                        else
                        {
                            // Cancelling the prompt rethrows the original listing error; on
                            // success the Digest credential is looked up under the folder link
                            // derived from the address, not the address itself.
                            if (PromptforSecondaryLogin(pHyperlinkaddress) == false)
                                throw;

                            NetworkCredential networkCredentials = secondaryCredentialCache.GetCredential(new Uri(Commons.GetFolderlinkfromHyperlink(pHyperlinkaddress)), "Digest");
                            WebdavSession session = new WebdavSession(networkCredentials);
                            resource = new Resource(session);
                            names = GetPropertyDefinition();
                            list = resource.List(pHyperlinkaddress, names);
                        }
                    }
                    // Reached after a failed retry path as well as for non-401 errors; an
                    // exception thrown by the retry listing itself skips this and goes to the
                    // outer catch.
                    if (list == null)
                        throw;
                }

                // Runs against the current resource, so it already benefits from a session swapped
                // in just above.
                FetchFolderProperties(pHyperlinkaddress, pTopic);
                for (int i = 0; i < list.Length; i++)
                {
                    string name = String.Empty, resourceType = String.Empty, creationdate = String.Empty, size = String.Empty, lastModified = String.Empty;
                    GetProperties(list[i],out  name, out  resourceType, out  creationdate, out  size, out  lastModified);

                    pHyperlinkaddress = RemoveTrailingCharacters(pHyperlinkaddress);
                    // The listing includes the queried folder itself; skipping it keeps the folder
                    // from appearing as its own child.
                    if (list[i].Address == pHyperlinkaddress.Replace("%20", " "))  //If the query folder equals the current parent folder don't process this file
                        continue;
                    MindManager.Interop.Topic insertedTopic = null;
                    // An entry counts as a folder when its resourcetype value contains
                    // "collection"; everything else is treated as a file.
                    bool isCollection = resourceType.IndexOf("collection") > -1 ? true : false;
                    if (m_fetchType == "File" || m_fetchType == "FileFolder")
                    {
                        if (!isCollection)
                        {

                            insertedTopic = pTopic.AddSubTopic(name);
                            insertedTopic.Title.ReadOnly = true;
                            UpdateFileProperties(pHyperlinkaddress, name, creationdate, size, lastModified, insertedTopic);
                            SetTopicProperties(pHyperlinkaddress, name, insertedTopic);
                        }
                    }
                   
                    if (isCollection)
                    {
                        if (m_fetchType == "Folder" || m_fetchType == "FileFolder")
                        {
                            insertedTopic = pTopic.AddSubTopic(name);
                            insertedTopic.Title.ReadOnly = true;
                            UpdateFolderProperties(pHyperlinkaddress, name, creationdate, lastModified, insertedTopic,0);
                            SetTopicProperties(pHyperlinkaddress, name, insertedTopic);
                            // A failure inside this call is handled there and deletes only this
                            // subfolder's topic, so the loop goes on with the remaining entries.
                            Fetch(pHyperlinkaddress + "/" + name, insertedTopic, pDepth+1);
                        }
                    }

                }//End for loop
            }
            catch (Exception ex)
            {
                // Handles both listing errors rethrown above and any failure while building
                // topics; the exception is not rethrown.
                string message = string.Empty;
                string caption = string.Empty;
                // A "401" in the message selects the authentication text; any other error uses the
                // error405Hyperlink text formatted with the URL.
                if (ex.Message.IndexOf("401") >= 0)
                {
                    message =  Commons.GetResourceString("error401");
                    caption = Commons.GetResourceString("fileExplorerCaption");
                }
                else
                {
                    message = string.Format(Commons.GetResourceString("error405Hyperlink"), pHyperlinkaddress);
                    caption = Commons.GetResourceString("errorNoHyperlinkCaption");
                }


                System.Windows.Forms.MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // At depth 1 this deletes the topic the walk started from.
                if (pTopic.IsValid)
                    pTopic.Delete();

            }
        }

        /// <summary>
        /// Shows the ShellLogin credential dialog with the URL as caption and stores its result in
        /// secondaryCredentialCache, overwriting any earlier value even with null; returns true
        /// only when a cache came back.
        /// </summary>
        private bool PromptforSecondaryLogin(string pHyperlinkaddress)
        {
            ShellLogin.CREDUI_INFO cred;
            cred = new ShellLogin.CREDUI_INFO();
            cred.pszCaptionText = pHyperlinkaddress;
            cred.pszMessageText = "Login";
            ShellLogin.CREDUI_FLAGS Flags = ShellLogin.CREDUI_FLAGS.DO_NOT_PERSIST | ShellLogin.CREDUI_FLAGS.EXPECT_CONFIRMATION | ShellLogin.CREDUI_FLAGS.GENERIC_CREDENTIALS;
            bool bSave = false;
            string username ="";
            string password="";
            secondaryCredentialCache = ShellLogin.PromptForCredentials(ref cred, pHyperlinkaddress, 0, ref username, ref password, ref bSave, Flags);
            if (secondaryCredentialCache != null)
                return true;
            else
                return false;
        }
        
        /// <summary>
        /// Creation date and content length may be missing and become empty strings; display name,
        /// resource type and last-modified are read without a null check.
        /// </summary>
        private void GetProperties(ResourceInfo resource,out string name, out string resourceType, out string creationdate, out string size, out string lastModified)
        {
            name = resource.Properties[DavProperty.DisplayName].Value;
            resourceType = resource.Properties[DavProperty.ResourceType].Value;
            creationdate = resource.Properties[DavProperty.CreationDate] == null ? string.Empty : resource.Properties[DavProperty.CreationDate].Value;
            size = resource.Properties[DavProperty.GetContentLength] == null ? string.Empty : resource.Properties[DavProperty.GetContentLength].Value;
            lastModified = resource.Properties[DavProperty.GetLastModified].Value;

        }

        /// <summary>
        /// Hides the data container, points the hyperlink at parent/name and copies the fetch type
        /// onto the child, the value the constructor reads back with Commons.GetFetchType.
        /// </summary>
        private void SetTopicProperties(string pHyperlinkaddress, string name, MindManager.Interop.Topic insertedTopic)
        {
            insertedTopic.DataContainer.Visible = false;
            insertedTopic.CreateHyperlink(pHyperlinkaddress + "/" + name);
            Commons.SetFetchType(ref insertedTopic, m_fetchType);
        }

        private string RemoveTrailingCharacters(string pReplaceString)
        {
            if (pReplaceString.Substring(pReplaceString.Length - 1, 1) == "/")
            {
                return pReplaceString.Substring(0, pReplaceString.LastIndexOf("/", pReplaceString.Length)).Replace("%20"," ");
            }
            else
                return pReplaceString.Replace("%20", " ");
        }

        /// <summary>
        /// The five properties requested in every listing; GetProperties and the refresh code read
        /// exactly these from each ResourceInfo.
        /// </summary>
        internal static PropertyName[] GetPropertyDefinition()
        {
            PropertyName[] names = new PropertyName[5];
            names[0] = DavProperty.DisplayName;
            names[1] = DavProperty.ResourceType;
            names[2] = DavProperty.GetContentLength;
            names[3] = DavProperty.GetLastModified;
            names[4] = DavProperty.CreationDate;
            return names;
        }

        /// <summary>
        /// filefolderUrl is the parent folder's URL; the file's own URL is built as parent/name for
        /// both the url property and the absolute hyperlink. Size goes through
        /// Commons.GetFileSizeinKB and both dates through Commons.GetTimeString.
        /// </summary>
        private void UpdateFileProperties(string filefolderUrl, string name, string creationdate, string size, string lastModified, MindManager.Interop.Topic insertedTopic)
        {
            //Set Business Topic
            insertedTopic.BusinessTopic.BusinessTypeUri = m_BTFileUri;

            //Set Custom Properties
            MindManager.Interop.CustomProperties customproperties = insertedTopic.DataContainer.CustomProperties;
            UpdateBusinessTopicProperties("filename", name, customproperties);
            UpdateBusinessTopicProperties("datemodified", Commons.GetTimeString(lastModified), customproperties);
            UpdateBusinessTopicProperties("datecreated", Commons.GetTimeString(creationdate), customproperties);
            UpdateBusinessTopicProperties("size", Commons.GetFileSizeinKB(size), customproperties);
            UpdateBusinessTopicProperties("url", filefolderUrl + "/" + name, customproperties);

            insertedTopic.CreateHyperlink(filefolderUrl + "/" + name).Absolute =true;
            insertedTopic.BusinessTopic.BusinessTypeVariationUri = Commons.FEBTFilevariation_URI; 
            insertedTopic.DataContainer.Width = 59.02f;
            insertedTopic.DataContainer.Height = 20.41f;
        }

        /// <summary>
        /// insertorrefresh 0 means filefolderUrl is the parent, so url becomes parent/name; 1 means
        /// filefolderUrl is already the folder's own URL (the refresh of a folder's own entry) and
        /// is stored as is.
        /// </summary>
        private void UpdateFolderProperties(string filefolderUrl, string name, string creationdate, string lastModified, MindManager.Interop.Topic insertedTopic, int insertorrefresh)
        {
            MindManager.Interop.CustomProperties customproperties = null;
           try
           {
            insertedTopic.BusinessTopic.BusinessTypeUri = m_BTFolderUri;
            insertedTopic.Text = name;

            customproperties = insertedTopic.DataContainer.CustomProperties;
            UpdateBusinessTopicProperties("foldername", name, customproperties);
            UpdateBusinessTopicProperties("datemodified", Commons.GetTimeString(lastModified), customproperties);
            UpdateBusinessTopicProperties("datecreated", Commons.GetTimeString(creationdate), customproperties);

            if (insertorrefresh == 0)
            {
              UpdateBusinessTopicProperties("url", filefolderUrl + "/" + name, customproperties);
            }
            else
            {
                
                UpdateBusinessTopicProperties("url", filefolderUrl, customproperties);
            }

            // In the insert paths SetTopicProperties runs right after and creates the hyperlink
            // again as parent/name.
            insertedTopic.CreateHyperlink(filefolderUrl).Absolute = true;
            insertedTopic.BusinessTopic.BusinessTypeVariationUri = Commons.FEBTFoldervariation_URI; 

            insertedTopic.DataContainer.Width = 59.02f;
           }
           finally
           {
             // The finally block releases the COM custom-properties object even when an update
             // above throws.
             ComUtilities.Release(customproperties);
             customproperties = null;
           }
        }    

        private void UpdateBusinessTopicProperties(string propertyName, object propertyValue, MindManager.Interop.CustomProperties pCustomproperties)
        {
            pCustomproperties.SetCustomPropertyValue(propertyName, propertyValue);
        }

        #region init session
        private void InitSession()
        {
            // Uses the Windows identity of the current process until a 401 swaps in Digest
            // credentials.
            NetworkCredential networkCredentials = (NetworkCredential)CredentialCache.DefaultCredentials;
            WebdavSession session = new WebdavSession(networkCredentials);
            resource = new Resource(session);
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only the starting topic is released; topics created during a walk are not kept by this
        /// class.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                ComUtilities.Release(m_selectedTopic);
                m_selectedTopic = null;
            }
        }

        #endregion



        /// <summary>
        /// Refreshes a folder topic from the folder's own WebDAV properties; a null result leaves
        /// the topic untouched. An empty display name keeps the current text, and the url property
        /// stores pUrl as given.
        /// </summary>
        internal void FetchFolderProperties(string pUrl, MindManager.Interop.Topic pTopic)
        {
            Property[] properties = resource.GetProperties(pUrl);
            if (properties != null)
            {
                string lastmodified = Getfileproperty("getlastmodified", properties);
                string displayname = Getfileproperty("displayname", properties);
                pTopic.Text = displayname == "" ? pTopic.Text : displayname;
                string creationdate = Getfileproperty("creationdate", properties);

                MindManager.Interop.DataContainer dcontainer = pTopic.DataContainer;
                MindManager.Interop.CustomProperties customproperties = dcontainer.CustomProperties;
                customproperties.SetCustomPropertyValue("datemodified", Commons.GetTimeString(lastmodified));
                customproperties.SetCustomPropertyValue("datecreated", Commons.GetTimeString(creationdate));
                customproperties.SetCustomPropertyValue("foldername", displayname);
                customproperties.SetCustomPropertyValue("url", pUrl);

                pTopic.BusinessTopic.BusinessTypeVariationUri = Commons.FEBTFoldervariation_URI;
                dcontainer.Width = 59.02f;

                pTopic.Title.ReadOnly = true;
            }
        }

        /// <summary>
        /// Linear search by property name with the first match winning; a missing property yields
        /// an empty string, which then reaches Commons.GetTimeString unchanged.
        /// </summary>
        private string Getfileproperty(string pPropertyname, Property[] properties)
        {

            for (int i = 0; i < properties.Length; i++)
            {
                if (properties[i].Name == pPropertyname)
                    return properties[i].Value;
            }

            return string.Empty;
        }


        #region Folder Smart refresh
        /// <summary>
        /// Installs the caller's credentials first, so with a null cache a 401 during this refresh
        /// leads to a prompt.
        /// </summary>
        internal void FolderSmartRefresh(string pHyperlink, MindManager.Interop.Topic pSelectedTopic, int pdepth, CredentialCache pcredentialCache)
        {
            //Set the credentials
            secondaryCredentialCache = pcredentialCache;
            FolderSmartRefresh(pHyperlink, pSelectedTopic,pdepth);
        }

        /// <summary>
        /// Reconciles existing subtopics with a fresh listing: the folder's own entry refreshes
        /// pSelectedTopic, matched subtopics are updated or recursed into, missing ones are
        /// created, and marked subtopics absent from the listing are deleted.
        /// </summary>
        private void FolderSmartRefresh(string pHyperlink, MindManager.Interop.Topic pSelectedTopic, int pdepth)
        {
            MindManager.Interop.Topics subtopics = null;
            try
            {
                if (pdepth > 2)
                    return;
                
                // A topic that fails Commons.VerifyFileExplorerAttributes is left alone, and so is
                // everything under it.
                if (Commons.VerifyFileExplorerAttributes(pSelectedTopic) == false)
                    return;
                
                subtopics = pSelectedTopic.GetAllSubTopics();
                bool isTopicFound = false, status = false;

                PropertyName[] names = null;
                ResourceInfo[] list = null;

                try
                {
                    names = GetPropertyDefinition();
                    list = resource.List(pHyperlink, names);
                }
                catch (Exception ex)
                {
                    if (ex.Message.IndexOf("401") >= 0)
                    {
                        //Get Secondary Login
                        if (secondaryCredentialCache != null)
                        {
                            if (secondaryCredentialCache.GetCredential(new Uri(pHyperlink), "Digest") != null)
                            {
                                NetworkCredential networkCredentials = secondaryCredentialCache.GetCredential(new Uri(pHyperlink), "Digest");
                                WebdavSession session = new WebdavSession(networkCredentials);
                                resource = new Resource(session);
                                names = GetPropertyDefinition();
                                list = resource.List(pHyperlink, names);
                            }
                        }
                        else
                        {
                            if (PromptforSecondaryLogin(pHyperlink) == false)
                                throw;

                            // Unlike Fetch, the Digest credential is looked up under pHyperlink
                            // itself.
                            NetworkCredential networkCredentials = secondaryCredentialCache.GetCredential(new Uri(pHyperlink), "Digest");
                            WebdavSession session = new WebdavSession(networkCredentials);
                            resource = new Resource(session);
                            names = GetPropertyDefinition();
                            list = resource.List(pHyperlink, names);
                        }
                    }
                    if (list == null)
                        throw;
                }

                for (int i = 0; i < list.Length; i++)
                {
                    string name = list[i].Properties[DavProperty.DisplayName].Value;
                    string resourceType = list[i].Properties[DavProperty.ResourceType].Value;
                    // The queried folder's own entry refreshes pSelectedTopic with insertorrefresh
                    // 1, so its url property receives pHyperlink as passed in.
                    if (list[i].Address == RemoveTrailingCharacters(pHyperlink))
                    {
                        UpdateFolderProperties(pHyperlink, name, list[i].Properties[DavProperty.CreationDate] == null ? string.Empty : list[i].Properties[DavProperty.CreationDate].Value, list[i].Properties[DavProperty.GetLastModified].Value, pSelectedTopic, 1);
                        continue;
                    }
            
                    //Process for  the files and folders
                    bool isCollection = resourceType.IndexOf("collection") > -1 ? true : false;

                    // Files always go on; a collection whose display name equals the last segment
                    // of the current folder link is skipped, which also skips a subfolder named
                    // like its parent.
                    if (!isCollection || name != Commons.GetFilenamefromHyperlink(RemoveTrailingCharacters(pHyperlink)))
                    {
                        foreach (MindManager.Interop.Topic subtopic in subtopics)
                        {
                            // Topics without the file-explorer marking are never updated, matched
                            // or deleted.
                            if (Commons.IsFileExplorerBusinessTopic(subtopic) == false) //Check if it is a topic that is not generated by SharePoint
                            {
                                continue;
                            }

                            // Matching is by topic text against display name; only the first
                            // marked subtopic with that text is used.
                            if (subtopic.Text == name)
                            {
                                isTopicFound = true;
                                if (isCollection )
                                {
                                    FolderSmartRefresh(RemoveTrailingCharacters(pHyperlink) + "/" + name, subtopic, pdepth+1);
                                }
                                else
                                {
                                    string fname, fileResourceType, creationdate, size, lastModified;
                                    GetProperties(list[i], out fname, out fileResourceType, out creationdate, out size, out lastModified);
                                    // The folder link is derived from the entry's own Address
                                    // rather than from pHyperlink.
                                    UpdateFileProperties(Commons.GetFolderlinkfromHyperlink(list[i].Address), fname, creationdate, size, lastModified, subtopic); 
                                }

                                break;

                            }
                        }
                        if (!isTopicFound)
                        {
                            SRCreateNonExistingTopic(pHyperlink,pSelectedTopic,list, i, name, isCollection, pdepth);
                        }
                        
                        // Reset for the next entry; the flag is shared across iterations.
                        isTopicFound = false;

                    }
                }

                //Remove the Non-Nodal Topics
                RemoveNonNodalTopics(subtopics, list,RemoveTrailingCharacters(((MindManager.Interop.IHyperlink) pSelectedTopic.Hyperlink).Address));


            }
            catch (WebException webex)
            {
                // WebExceptions are rethrown, other exceptions propagate with no catch, and the
                // finally block releases the subtopics collection either way.
                throw webex;
            }
            finally
             {
                ComUtilities.Release(subtopics);
                subtopics = null;
             }
        }

        /// <summary>
        /// Adds a topic for one listing entry that had no matching subtopic, following the same
        /// fetch-type rules as Fetch, and fills a new folder through a nested refresh.
        /// </summary>
        private void SRCreateNonExistingTopic(string pHyperlink, MindManager.Interop.Topic pSelectedTopic, ResourceInfo[] list, int i, string filename,bool isfolder,int pdepth)
        {
            if (pdepth > 2)
                return;
            MindManager.Interop.Topic insertedTopic = null;
            string creationdate =  list[i].Properties[DavProperty.CreationDate] == null ? string.Empty:  list[i].Properties[DavProperty.CreationDate].Value;
            string len = list[i].Properties[DavProperty.GetContentLength] == null ? string.Empty : list[i].Properties[DavProperty.GetContentLength].Value;
            string lastModified = list[i].Properties[DavProperty.GetLastModified].Value;
            string hyperlink = RemoveTrailingCharacters(pHyperlink);
            if (m_fetchType == "File" || m_fetchType == "FileFolder")
            {
                if (!isfolder)
                {
                    insertedTopic = pSelectedTopic.AddSubTopic(filename);
                    UpdateFileProperties(hyperlink, filename, creationdate, len, lastModified, insertedTopic);
                    SetTopicProperties(hyperlink, filename, insertedTopic);
                    insertedTopic.Title.ReadOnly = true;
                }
            }

            if (isfolder)
            {
                if (m_fetchType == "Folder" || m_fetchType == "FileFolder")
                {
                    insertedTopic = pSelectedTopic.AddSubTopic(filename);
                    UpdateFolderProperties(hyperlink, filename,creationdate , lastModified, insertedTopic,0);
                    SetTopicProperties(hyperlink, filename, insertedTopic);

                    // The new folder topic is filled by a refresh one level down; at depth 2 that
                    // call returns at once and the folder stays empty.
                    FolderSmartRefresh(hyperlink + "/" + filename, insertedTopic,pdepth+1);                    

                    insertedTopic.SetLevelOfDetail(0);
                    insertedTopic.Title.ReadOnly = true;

                }

            }
        }

        /// <summary>
        /// Deletes each marked subtopic whose text matches no listing entry other than the parent's
        /// own entry, e.g. listing {parent "docs", "a.txt"} with subtopics "a.txt" and "old.txt"
        /// deletes "old.txt"; pparentHyperlink comes from the selected topic's hyperlink with the
        /// trailing slash removed.
        /// </summary>
        private void RemoveNonNodalTopics(MindManager.Interop.Topics subtopics, ResourceInfo[] list, string pparentHyperlink)
        {
            bool isTopicFound = false;
            foreach (MindManager.Interop.Topic subtopic in subtopics)
            {
                if (Commons.IsFileExplorerBusinessTopic(subtopic) == false) //Check if it is a topic that is not generated by SharePoint
                {
                    continue;
                }
                for (int i = 0; i < list.Length; i++)
                
                {
                    // Excluding the parent's address keeps the folder's own entry from saving a
                    // child that shares the folder's name.
                    if (subtopic.Text == list[i].Properties[DavProperty.DisplayName].Value && list[i].Address != pparentHyperlink)
                    {
                        isTopicFound = true;
                        break;
                    }
                }
                
                if (!isTopicFound)
                {
                    subtopic.Delete();
                }
                else
                {
                    isTopicFound = false;
                }
            }
        }
        #endregion

        /// <summary>
        /// Refreshes one file topic by listing its parent folder and updating the topic from the
        /// entry whose display name equals the file name taken from the hyperlink; with no match
        /// nothing changes, and errors propagate to the caller.
        /// </summary>
        internal void FileSmartRefresh(MindManager.Interop.Topic pTopic, CredentialCache pcredentialCache)
        {
            if (Commons.VerifyFileExplorerAttributes(pTopic) == false)
                return;
            secondaryCredentialCache = pcredentialCache;
            string hyperlinkAddress = ((MindManager.Interop.IHyperlink)pTopic.Hyperlink).Address;
            string Filename = Commons.GetFilenamefromHyperlink(hyperlinkAddress);
            string folderlocation = Commons.GetFolderlinkfromHyperlink(hyperlinkAddress);

            PropertyName[] names = GetPropertyDefinition();
            ResourceInfo[] list = null;
            try
            {
                names = GetPropertyDefinition();
                // The folder is listed rather than the file, so the Digest lookup and prompt below
                // also use the folder link.
                list = resource.List(folderlocation, names);
            }
            catch (Exception ex)
            {
                if (ex.Message.IndexOf("401") >= 0)
                {
                    //Get Secondary Login
                    if (secondaryCredentialCache != null)
                    {
                        if (secondaryCredentialCache.GetCredential(new Uri(folderlocation), "Digest") != null)
                        {
                            NetworkCredential networkCredentials = secondaryCredentialCache.GetCredential(new Uri(folderlocation), "Digest");
                            WebdavSession session = new WebdavSession(networkCredentials);
                            resource = new Resource(session);
                            names = GetPropertyDefinition();
                            list = resource.List(folderlocation, names);
                        }
                    }
                    else
                    {
                        if (PromptforSecondaryLogin(folderlocation) == false)
                            throw;

                        NetworkCredential networkCredentials = secondaryCredentialCache.GetCredential(new Uri(folderlocation), "Digest");
                        WebdavSession session = new WebdavSession(networkCredentials);
                        resource = new Resource(session);
                        names = GetPropertyDefinition();
                        list = resource.List(folderlocation, names);
                    }
                }
                if (list == null)
                    throw;
            }
            for (int i = 0; i < list.Length; i++)
            {

                string name = String.Empty, resourceType = String.Empty, creationdate = String.Empty, size = String.Empty, lastModified = String.Empty;
                GetProperties(list[i], out name, out resourceType, out creationdate, out size, out lastModified);
                if (name == Filename)
                {
                    UpdateFileProperties(Commons.GetFolderlinkfromHyperlink(hyperlinkAddress), name, creationdate, size, lastModified, pTopic); 
                    // Only the first entry with that name is used.
                    break;
                }
            }
        }
    }
}
