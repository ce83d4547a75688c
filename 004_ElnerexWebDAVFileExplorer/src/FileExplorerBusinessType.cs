/*
 * Sets up two host business types, one for WebDAV folders and one for WebDAV files, using the
 * application handle and the folder the assembly was loaded from. Each type has a pair of methods:
 * one adds read-only basic custom property definitions whose display names come from Commons
 * resource strings, and the other sets a local icon, a disabled-UI mask and a remote icon
 * variation from the "sys" subfolder. The business type fields must already be assigned before any
 * setup method runs. Commons.ResourceObject must also be set first, because GetResourceString
 * reads it.
 */
using Elnerex.MindManager.Interop;
using System;
using System.IO;
using System.Reflection;
using System.Windows;

namespace Elnerex.WebDAVFileExplorer
{
    internal partial class FileExplorerBusinessType : IDisposable
    {
        internal FileExplorerBusinessType(Elnerex.MindManager.Interop.Application app)
        {
            m_app = app;
            // Icon paths below are combined from this folder, so the "sys" images must sit beside
            // the loaded assembly.
            m_installationfolder = Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName;
        }

        #region private members

        private Elnerex.MindManager.Interop.Application m_app;
        private Elnerex.MindManager.Interop.BusinessType m_WebDAVFolderBusinessType;
        private Elnerex.MindManager.Interop.BusinessType m_WebDAVFileBusinessType;
        private string m_installationfolder;


        private void CustomPropertiesDefinition_CanShowBasicOrAllProperties(out System.Boolean pCanShowBasicOrAllProperties)
        {
            //Set the return argument to false, to hide the show basic/show all properties commands
            pCanShowBasicOrAllProperties = false;
        }

        void AddFolderBTCustomProperties()
        {
            m_WebDAVFolderBusinessType.DataContainerType = (MmDataContainerType)4;
            
            CustomPropertiesDefinition cpd= m_WebDAVFolderBusinessType.DataContainerDefinition.CustomPropertiesDefinition;

            // The "url" key must keep this exact name, because
            // Commons.VerifyFileExplorerAttributes reads it back with
            // GetCustomPropertyValue("url") to rebuild a topic's hyperlink.
            CustomPropertyDefinition definition = cpd.CustomPropertyDefinitionCollection.AddCustomPropertyDefinition("foldername", Commons.GetResourceString("cpFileFolderName"));
            definition.Basic = true;
            definition.ReadOnly=true;

            definition = cpd.CustomPropertyDefinitionCollection.AddCustomPropertyDefinition("datecreated", Commons.GetResourceString("cpDateCreated"));
            definition.Basic = true;
            definition.ReadOnly = true;

            definition = cpd.CustomPropertyDefinitionCollection.AddCustomPropertyDefinition("datemodified", Commons.GetResourceString("cpDateModified"));
            definition.Basic = true;
            definition.ReadOnly = true;

            definition = cpd.CustomPropertyDefinitionCollection.AddCustomPropertyDefinition("url", Commons.GetResourceString("cpURL"));
            definition.Basic = true;
            definition.ReadOnly = true;
        }

        void ModifyFolderBTypeProperties()
        {
            m_WebDAVFolderBusinessType.IconPath = Path.Combine(m_installationfolder, "sys", "folder_local.png");
            // The mask is the bitwise OR 1 | 2 | 256 = 259, and the file type in
            // ModifyFileBTypeProperties receives the same value.
            m_WebDAVFolderBusinessType.DisableUiMask = 1 | 2 | 256;
            // The remote icon is registered as a variation under Commons.FEBTFoldervariation_URI,
            // while IconPath above stays the local icon.
            m_WebDAVFolderBusinessType.Variations.AddVariation(Commons.FEBTFoldervariation_URI, Path.Combine(m_installationfolder, "sys", "folder_remote.png"));
           
        }

        void CustomPropertiesDefinition_CanDefineProperties(out System.Boolean pCanDefineProperties)
        {
            
            // Always answers false through the out argument, whatever the host passes in.
            pCanDefineProperties = false;
        }

        void AddFileBTCustomProperties()
        {
            m_WebDAVFileBusinessType.DataContainerType = (MmDataContainerType)4;
            
            
            CustomPropertiesDefinition cpd = m_WebDAVFileBusinessType.DataContainerDefinition.CustomPropertiesDefinition;

            // Files reuse the folder label resource "cpFileFolderName" but store it under the key
            // "filename" rather than "foldername".
            CustomPropertyDefinition definition = cpd.CustomPropertyDefinitionCollection.AddCustomPropertyDefinition("filename", Commons.GetResourceString("cpFileFolderName"));
            definition.Basic = true;
            definition.ReadOnly = true;

            definition = cpd.CustomPropertyDefinitionCollection.AddCustomPropertyDefinition("datecreated", Commons.GetResourceString("cpDateCreated"));
            definition.Basic = true;
            definition.ReadOnly = true;

            definition = cpd.CustomPropertyDefinitionCollection.AddCustomPropertyDefinition("datemodified", Commons.GetResourceString("cpDateModified"));
            definition.Basic = true;
            definition.ReadOnly = true;

            definition = cpd.CustomPropertyDefinitionCollection.AddCustomPropertyDefinition("url", Commons.GetResourceString("cpURL"));
            definition.Basic = true;
            definition.ReadOnly = true;

            // Only the file type defines "size", so file topics carry five properties and folder
            // topics carry four.
            definition = cpd.CustomPropertyDefinitionCollection.AddCustomPropertyDefinition("size", Commons.GetResourceString("cpSize"));
            definition.Basic = true;
            definition.ReadOnly = true;
        }

        void ModifyFileBTypeProperties()
        {
            m_WebDAVFileBusinessType.IconPath = Path.Combine(m_installationfolder, "sys", "file_local.png");
            m_WebDAVFileBusinessType.DisableUiMask = 1 | 2 | 256;
            // Mirrors the folder setup, with the file images and Commons.FEBTFilevariation_URI.
            m_WebDAVFileBusinessType.Variations.AddVariation(Commons.FEBTFilevariation_URI, Path.Combine(m_installationfolder, "sys", "file_remote.png"));
        }
        #endregion
    }
}
