/*
 * Mirrors a local folder into a mind-map topic tree two levels deep below the chosen topic, and
 * keeps the tree current. Fetch sets up the chosen topic as a folder topic and inserts one
 * subtopic per entry. SmartRefresh walks the same levels: it matches existing file explorer topics
 * to entries by name, updates the matches, inserts new entries and deletes topics whose entry is
 * gone. The fetch type read from the chosen topic at construction decides, at every level, whether
 * folders, files or both are listed, and it is copied onto each inserted topic.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Elnerex.MindManager.Interop;

namespace Elnerex.WebDAVFileExplorer
{
    /// <summary>
    /// Fetches a local folder into a topic, two levels deep, and refreshes it (the local twin of SharepointFetch)
    /// </summary>
    class FileSystemFetch
    {
        string m_path;
        string m_BTFolderUri;
        string m_BTFileUri;
        Topic m_selectedTopic;
        /// <summary>
        /// Fixed at construction, so later changes to the topic's fetch type do not affect this
        /// instance.
        /// </summary>
        string m_fetchType;

        internal FileSystemFetch(string path, Topic selectedTopic, string BTFolderUri, string BTFileUri)
        {
            m_path = path;
            m_selectedTopic = selectedTopic;
            m_BTFolderUri = BTFolderUri;
            m_BTFileUri = BTFileUri;

            m_fetchType = Commons.GetFetchType(selectedTopic);
        }

        internal void Fetch()
        {
            UpdateFolderProperties(m_path, m_selectedTopic);
            Fetch(m_path, m_selectedTopic, 1);
        }

        private void Fetch(string pPath, Topic pTopic, int pDepth)
        {
            // Depth 1 lists the chosen folder's entries and depth 2 lists those of its subfolders.
            // A folder at depth 2 becomes a topic, but its contents are not listed because the
            // call for depth 3 returns here.
            if (pDepth > 2)
                return;
            foreach (FileSystemInfo entry in GetEntries(pPath))
            {
                InsertEntry(entry, pTopic, pDepth);
            }
        }

        /// <summary>
        /// Refreshes a file topic, or a folder topic: new entries added, changed ones updated, vanished ones deleted
        /// </summary>
        internal void SmartRefresh(string pPath, Topic pTopic)
        {
            // A path that names an existing file updates only that topic. Any other path is
            // treated as a folder.
            if (File.Exists(pPath))
            {
                UpdateFileProperties(pPath, pTopic);
                return;
            }
            UpdateFolderProperties(pPath, pTopic);
            SmartRefresh(pPath, pTopic, 1);
        }

        private void SmartRefresh(string pPath, Topic pTopic, int pDepth)
        {
            if (pDepth > 2)
                return;
            Topics subtopics = pTopic.GetAllSubTopics();
            List<string> names = new List<string>();
            foreach (FileSystemInfo entry in GetEntries(pPath))
            {
                names.Add(entry.Name);
                Topic subtopic = null;
                foreach (Topic candidate in subtopics)
                {
                    // Matching uses the exact, case-sensitive title, and only file explorer topics
                    // count, so hand-made topics are never updated or deleted. If two topics share
                    // a title, the first one found is used.
                    if (Commons.IsFileExplorerBusinessTopic(candidate) && candidate.Text == entry.Name)
                    {
                        subtopic = candidate;
                        break;
                    }
                }
                if (subtopic == null)
                {
                    InsertEntry(entry, pTopic, pDepth);
                }
                else if (entry is DirectoryInfo)
                {
                    UpdateFolderProperties(entry.FullName, subtopic);
                    SmartRefresh(entry.FullName, subtopic, pDepth + 1);
                }
                else
                {
                    UpdateFileProperties(entry.FullName, subtopic);
                }
            }
            //Remove the topics whose file or folder is gone
            foreach (Topic subtopic in subtopics)
            {
                // names holds every entry listed in this pass. A file explorer topic whose title
                // is missing from it is deleted; for example, once report.txt is gone from disk,
                // its topic titled report.txt goes too.
                if (Commons.IsFileExplorerBusinessTopic(subtopic) && !names.Contains(subtopic.Text))
                {
                    subtopic.Delete();
                }
            }
        }

        private List<FileSystemInfo> GetEntries(string pPath)
        {
            DirectoryInfo folder = new DirectoryInfo(pPath);
            List<FileSystemInfo> entries = new List<FileSystemInfo>();
            // Folders come before files, and each group is sorted by name. A fetch type other than
            // these three values yields no entries.
            if (m_fetchType == "Folder" || m_fetchType == "FileFolder")
            {
                entries.AddRange(SortByName(folder.GetDirectories()));
            }
            if (m_fetchType == "File" || m_fetchType == "FileFolder")
            {
                entries.AddRange(SortByName(folder.GetFiles()));
            }
            return entries;
        }

        private static FileSystemInfo[] SortByName(FileSystemInfo[] pEntries)
        {
            string[] names = new string[pEntries.Length];
            for (int i = 0; i < pEntries.Length; i++)
            {
                names[i] = pEntries[i].Name;
            }
            // Array.Sort reorders pEntries in place alongside the name keys, so the array passed
            // in comes back sorted. The order follows the default comparer for strings, which
            // depends on the current culture.
            Array.Sort(names, pEntries);
            return pEntries;
        }

        private void InsertEntry(FileSystemInfo pEntry, Topic pTopic, int pDepth)
        {
            Topic insertedTopic = pTopic.AddSubTopic(pEntry.Name);
            // A new topic's data container starts hidden. For folders, the level of detail is set
            // to 0 only after their children have been inserted.
            insertedTopic.DataContainer.Visible = false;
            Commons.SetFetchType(ref insertedTopic, m_fetchType);
            if (pEntry is DirectoryInfo)
            {
                UpdateFolderProperties(pEntry.FullName, insertedTopic);
                Fetch(pEntry.FullName, insertedTopic, pDepth + 1);
                insertedTopic.SetLevelOfDetail(0);
            }
            else
            {
                UpdateFileProperties(pEntry.FullName, insertedTopic);
            }
        }

        private void UpdateFolderProperties(string pPath, Topic pTopic)
        {
            DirectoryInfo folder = new DirectoryInfo(pPath);
            pTopic.BusinessTopic.BusinessTypeUri = m_BTFolderUri;
            // Folder topics take the folder's name as their text. File topics get their text only
            // when inserted, because UpdateFileProperties leaves the text unchanged.
            pTopic.Text = folder.Name;
            pTopic.Title.ReadOnly = true;

            CustomProperties customproperties = pTopic.DataContainer.CustomProperties;
            customproperties.SetCustomPropertyValue("foldername", folder.Name);
            customproperties.SetCustomPropertyValue("datemodified", Commons.GetLocalDSTRelatedTime(folder.LastWriteTime));
            customproperties.SetCustomPropertyValue("datecreated", Commons.GetLocalDSTRelatedTime(folder.CreationTime));
            customproperties.SetCustomPropertyValue("url", pPath);

            // The hyperlink points at the absolute local path, the same value stored in the url
            // property.
            pTopic.CreateHyperlink(pPath).Absolute = true;
            pTopic.DataContainer.Width = 59.02f;
        }

        private void UpdateFileProperties(string pPath, Topic pTopic)
        {
            FileInfo file = new FileInfo(pPath);
            pTopic.BusinessTopic.BusinessTypeUri = m_BTFileUri;
            pTopic.Title.ReadOnly = true;

            CustomProperties customproperties = pTopic.DataContainer.CustomProperties;
            customproperties.SetCustomPropertyValue("filename", file.Name);
            customproperties.SetCustomPropertyValue("datemodified", Commons.GetLocalDSTRelatedTime(file.LastWriteTime));
            customproperties.SetCustomPropertyValue("datecreated", Commons.GetLocalDSTRelatedTime(file.CreationTime));
            // The byte length is passed as a string and converted to kilobytes before it is
            // stored.
            customproperties.SetCustomPropertyValue("size", Commons.GetFileSizeinKB(file.Length.ToString()));
            customproperties.SetCustomPropertyValue("url", pPath);

            pTopic.CreateHyperlink(pPath).Absolute = true;
            pTopic.DataContainer.Width = 59.02f;
            pTopic.DataContainer.Height = 20.41f;
        }
    }
}
