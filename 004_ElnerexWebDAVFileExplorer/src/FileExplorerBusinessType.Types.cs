/*
 * Registers and removes the two MindManager business types, one for folders and one for files,
 * that the file explorer attaches to topics. Each Add method creates its type under the given URI,
 * fills in its custom properties and type settings, and then subscribes this object to two events
 * of the type's property definition. Dispose reverses this: it unsubscribes and deletes each type
 * that exists, then clears both fields.
 */
using Elnerex.MindManager.Interop;

namespace Elnerex.WebDAVFileExplorer
{
    internal partial class FileExplorerBusinessType
    {
        /// <summary>
        /// Registers the Folder business type: custom properties, icon and remote variation
        /// </summary>
        internal BusinessType AddFolderBusinessType(string pUri)
        {
            m_WebDAVFolderBusinessType = m_app.BusinessTypes.Add(pUri);
            AddFolderBTCustomProperties();
            ModifyFolderBTypeProperties();
            HookCustomPropertiesDefinition(m_WebDAVFolderBusinessType.DataContainerDefinition.CustomPropertiesDefinition, true);
            return m_WebDAVFolderBusinessType;
        }

        /// <summary>
        /// Registers the File business type: custom properties, icon and remote variation
        /// </summary>
        internal BusinessType AddFileBusinessType(string pUri)
        {
            m_WebDAVFileBusinessType = m_app.BusinessTypes.Add(pUri);
            AddFileBTCustomProperties();
            ModifyFileBTypeProperties();
            HookCustomPropertiesDefinition(m_WebDAVFileBusinessType.DataContainerDefinition.CustomPropertiesDefinition, true);
            return m_WebDAVFileBusinessType;
        }

        /// <summary>
        /// One method both subscribes and unsubscribes, so the two handler lists stay in step.
        /// Calling it with false and the same definition undoes a hook.
        /// </summary>
        private void HookCustomPropertiesDefinition(CustomPropertiesDefinition cpd, bool hook)
        {
            if (hook)
            {
                cpd.CanDefineProperties += CustomPropertiesDefinition_CanDefineProperties;
                cpd.CanShowBasicOrAllProperties += CustomPropertiesDefinition_CanShowBasicOrAllProperties;
            }
            else
            {
                cpd.CanDefineProperties -= CustomPropertiesDefinition_CanDefineProperties;
                cpd.CanShowBasicOrAllProperties -= CustomPropertiesDefinition_CanShowBasicOrAllProperties;
            }
        }

        public void Dispose()
        {
            foreach (BusinessType type in new BusinessType[] { m_WebDAVFolderBusinessType, m_WebDAVFileBusinessType })
            {
                // A type is null when its Add method never ran, so Dispose still works after only
                // one of the two registrations.
                if (type != null)
                {
                    HookCustomPropertiesDefinition(type.DataContainerDefinition.CustomPropertiesDefinition, false);
                    type.Delete();
                }
            }
            m_WebDAVFolderBusinessType = null;
            m_WebDAVFileBusinessType = null;
        }
    }
}
