using System;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.XPath;
using Elnerex.MindManager.Interop;
using Elnerex.MmPlayerExport;
using Elnerex.MmPlayerExport.Utilities;
using System.Threading;

namespace Elnerex.MmPlayerExport
{
    public partial class PlayerExportCommand : IDisposable
    {
        #region CONSTANTS

        private const string ExportGroupUri = "http://www.elnerex.com/MindManager/Ribbon/2007/GeneralExportGroup";
        private const string PlayerExportCommandName = "PlayerExportCommand";
        private const string PlayerExportAppMenuCommandName = "PlayerExportAppMenu2Command";
        private const string SendAppMenuCommandName = "PlayerExportAppMenuCommand";
        
        private const string _playerExportSmallImageFilename = "PlayerExport.png";
        private const string _playerExportLargeImageFilename = "PlayerExportLarge.png";
        private const string _sendSmallImageFileName = "PlayerSend.png";
        private const string _sendLargeImageFileName = "PlayerSendLarge.png";
        #endregion

        #region VARIABLES
        private const double _fileNameLengthIndex = 6.0;

        private ShowProgressDialog _progressDialog;
        private string _fileName;
        private Exception _exception;
        Document _document;
        string _filePath;
        bool _isSucceeded = false;
        bool _openOnComplete = true;
        bool _success = false;
        string[] _acceptedUri;

        Elnerex.MindManager.Interop.Application _application;
        PlayerExportAddIn _addIn;
        bool _doingExport = false;
        Command _playerExportCommand;
        Command _playerExportAppMenuCommand;
        Command _sendAppMenuCommand;
        ExportFilter _exportFilterPdf;
        ExportFilter _exportFilterSwf;
        RibbonGroup _exportGroup;
        Elnerex.MindManager.Interop.Control _playerExportButton;

        #endregion

        #region PRIVATE METHODS
        private Command CreateCommand(string addinName, string commandName,
           string commandCaption)
        {
            Command command;
            Commands commands = _application.Commands;
            // Each non-matching command is released as it is passed. A matching one is returned
            // unreleased, and the caller then owns it.
            foreach (Command item in commands)
            {
                if (item.RegisteredAddInName.Equals(addinName) &&
                   item.RegisteredName.Equals(commandName))
                {
                    return item;
                }
                else
                {
                    ComUtilities.Release(item);
                }
            }
            // A new command is registered only when no existing registration matches, so repeated
            // loads do not duplicate it.
            command = commands.Add(addinName, commandName);
            command.Caption = commandCaption;
            return command;
        }

        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// Start executing the background thread.
        /// </summary>
        public void BackgroundExecute()
        {

            string pResolvedDocumentXml;
            string[] splitBaseAlg;

            try
            {
                pResolvedDocumentXml = ResolveDocumentXmlforRelativeLinks(_document.Xml);
                System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
                var baseAndAlgorithmKey = _application.Options.GetTransformationServiceUrl();
                char[] delimiter = new char[] { ';' };
                // The setting has the form "base;key". An empty setting still yields one empty
                // element, which takes the error branch below.
                splitBaseAlg = baseAndAlgorithmKey.Split(delimiter);
                // Reset before the service call, so any exception thrown from here on leaves the
                // result false.
                _isSucceeded = false;

                //If the base uri is not valid do not call the service, instead handle error.
                if (!string.IsNullOrEmpty(splitBaseAlg[0]))
                {
                    string algorithmKey = null;

                    //If there is a key, use it, otherwise use a default.
                    if (splitBaseAlg.Length > 1)
                    {
                        algorithmKey = splitBaseAlg[1];
                    }

                    //Always call the service, even if we don't have a key.
                    if (string.IsNullOrEmpty(algorithmKey))
                    {
                        // The key names the clientRestrictions.config entry whose value is sent as
                        // the restriction header.
                        algorithmKey = "Alg1";
                    }

                    // This takes the last three characters of the path, e.g. "map.pdf" has length
                    // 7, so it starts at index 4 and gives "pdf". The match is case-sensitive, so
                    // "PDF" or a four-letter extension falls to the default branch. A path shorter
                    // than three characters throws, and the catch below records it.
                    switch (this._filePath.Substring(_filePath.Length + 1 - 4, 3))
                    {
                        case Constants.FileExtensionSwf:
                            {
                                CallWebService(pResolvedDocumentXml, this._filePath, 
                                    Utils.BuildUri(splitBaseAlg[0], Format.Xmmap, Format.Swf), algorithmKey);
                                break;
                            }
                        case Constants.FileExtensionPdf:
                            {
                                CallWebService(pResolvedDocumentXml, this._filePath,
                                    Utils.BuildUri(splitBaseAlg[0], Format.Xmmap, Format.Pdf), algorithmKey);
                                break;
                            }
                        // An unrecognised extension is reported, then converted as SWF anyway.
                        default:
                            {
                                MessageBox.Show(MmPlayerExport.InvalidExtension, 
                                    MmPlayerExport.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                CallWebService(pResolvedDocumentXml, this._filePath,
                                    Utils.BuildUri(splitBaseAlg[0], Format.Xmmap, Format.Swf), algorithmKey);
                                break;
                            }
                    }
                    if (_openOnComplete)
                    {
                        // If no application is associated with the file, this throws
                        // Win32Exception after the file has already been written. Execute handles
                        // that case by showing the file in Explorer.
                        System.Diagnostics.Process.Start(this._filePath);
                    }
                    _isSucceeded = true;
                    _success = true;
                }
                else
                {
                    _isSucceeded = false;
                    HandleError(new Exception(MmPlayerExport.WebServiceError));
                }
            }
            catch (System.ComponentModel.Win32Exception win32)
            {
                _isSucceeded = false;
                _exception = win32;
            }
            catch (Exception exception)
            {
                _isSucceeded = false;
                _exception = exception;
            }
            finally
            {
                MethodInvoker invoker = new MethodInvoker(this.CloseProgressDialog);
                // This runs on every path out of the method. The dialog belongs to the UI thread,
                // so the close is posted to it rather than called directly.
                _progressDialog.BeginInvoke(invoker);
            }
        }

        /// <summary>
        /// Close the Show Progress Dialog
        /// </summary>
        private void CloseProgressDialog()
        {
            _progressDialog.Close();
        }

        /// <summary>
        /// Execute by Creating ThreadStart with the Background Execute.
        /// </summary>
        public void Execute(Document document, string filename, out bool isSucceeded, bool openOnComplete)
        {
            _document = document;
            _exception = null;
            _openOnComplete= openOnComplete;
            _filePath = filename;
            _fileName = Path.GetFileName(filename);
            _progressDialog = new ShowProgressDialog(_fileName);
            // The width scales with the file name, e.g. 20 characters gives 120 pixels. This
            // replaces the designer's width.
            _progressDialog.Width = (int)(_fileName.Length * _fileNameLengthIndex);
            Thread thread = new Thread(new ThreadStart(this.BackgroundExecute));
            thread.IsBackground = true;
            // Copied so that resource strings shown from the worker thread, such as the
            // invalid-extension message, use the caller's language.
            thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            // The thread closes the dialog through BeginInvoke, which needs the dialog's handle.
            IntPtr handle = _progressDialog.Handle;
            thread.Start();

            // This blocks until the worker posts CloseProgressDialog. The results stored by the
            // worker are read only after that.
            _progressDialog.ShowDialog();
            System.Windows.Forms.Application.DoEvents();
            isSucceeded = _isSucceeded;
            System.Windows.Forms.Cursor.Current = Cursors.Default;
            
            // Only the export paths set _doingExport, so a send produces no result dialog.
            if (_isSucceeded && _doingExport)
            {
                ShowOpenFileDialog showOpenFileDialog = new ShowOpenFileDialog(this._fileName, filename);
                showOpenFileDialog.ShowDialog();
                showOpenFileDialog.Dispose();
            }

            // something went wrong, notify the user
            if (!_isSucceeded && _exception != null)
            {
                if (_exception.GetType() == typeof(System.ComponentModel.Win32Exception))
                {
                    // Show the file in the explorer if we can't open it.
                    System.Diagnostics.Process.Start("explorer.exe", "\"" + this._filePath + "\"");
                    throw _exception;
                }

                throw _exception;
            } 
        }

        /// <summary>
        /// Call the Web Service to convert the MindMap.
        /// When the call is complete, the converted file is returned.
        /// </summary>
        private void CallWebService(string inputMapXml, string outputFilePath, string uri, string key)
        {
            byte[] returnArray = null;

            using (WebClient theClient = new WebClient())
            {
                try
                {
                    // The embedded config maps each algorithm key to a header value, and its
                    // HttpHeaderName entry names the header. A key with no entry makes
                    // SelectSingleNode return null, and the Value access then throws. That
                    // exception is not a WebException, so it passes the catch below.
                    using (Stream theStream = GetStream(Assembly.GetExecutingAssembly(), "clientRestrictions.config"))
                    {
                        XPathDocument configuration = new XPathDocument(theStream);
                        XPathNavigator navigator = configuration.CreateNavigator();

                        string headerKey = navigator.SelectSingleNode(
                            @"/Elnerex.TransformationServices.ClientRestrictionConfig/add[@key = '" + key + @"']/@value").Value;

                        theClient.Headers[navigator.SelectSingleNode(
                            @"/Elnerex.TransformationServices.ClientRestrictionConfig/add[@key = 'HttpHeaderName']/@value").Value] = headerKey;

                        // Identify a proxy for the request based on the WebRequest.DefaultWebProxy
                        // Although .Net does identify the default proxy, it does not use it by default
                        //   so we must look at the default proxy and, if not null or empty and is not
                        //   equal to the Uri to which we are sending the request, use it as the proxy.

                        // Assume no proxy.
                        System.Net.WebProxy proxy = null;

                        // Get the request Uri.
                        System.Uri requestUri = new Uri(uri);

                        // Resolve the Uri for the DefaultWebProxy (looking in Internet Explorer settings).
                        System.Uri defUri = WebRequest.DefaultWebProxy.GetProxy(requestUri);

                        // If the Uri is set, create a WebProxy instance.
                        if (!string.IsNullOrEmpty(defUri.AbsoluteUri) && (defUri.AbsoluteUri != requestUri.AbsoluteUri))
                        {
                            proxy = new System.Net.WebProxy(defUri);
                            // Set to use default credentials since they may be required by the proxy
                            proxy.UseDefaultCredentials = true;
                        }

                        // Use the proxy (will be null if not needed).
                        theClient.Proxy = proxy;

                        // Perform the request.
                        returnArray = theClient.UploadData(uri, "POST", System.Text.Encoding.UTF8.GetBytes(inputMapXml));
                    }
                }
                catch (System.Net.WebException exception)
                {
                    // The user sees the message here. The rethrown exception is then recorded by
                    // BackgroundExecute and thrown again from Execute.
                    HandleError(new Exception(MmPlayerExport.WebServiceError));
                    throw exception;
                }

                // The output file is written, replacing any existing file, only after a response
                // has arrived.
                if (returnArray != null)
                {
                    File.WriteAllBytes(outputFilePath, returnArray);
                }
            }
        }

        /// <summary>
        /// Resolves the resource from the same assembly as the executing code that a resources path is relative to.
        /// </summary>
        /// <param name="owningAssembly">the assembly the resource is associated with</param>
        /// <param name="resourceRelativePath">
        /// The name of the resource requested.
        /// Can be standard windows relative path (e.g. ../../image.png) or dot delimited, which would follow the
        /// naming convention of the namespace (e.g. MyCompany.MyProduct.MyComponent.image.png).
        /// </param>
        /// <returns>an IO.Stream of the requested resource, if found</returns>
        /// <remarks>
        /// Because the standard resource Name is the same as the project namespace and does not know anything regarding
        /// the structure of the project or build directory, the Name of the resource is relative to the project and is 
        /// also a proper windows path
        /// </remarks>
        /// <exception cref="System.IO.FileNotFoundException">
        /// There is no resource matching <paramref name="resourceRelativePath"/>.
        /// </exception>
        private static Stream GetStream(Assembly owningAssembly, string resourceRelativePath)
        {
            // Both separator styles become dots, e.g. "sys/a.config" becomes "sys.a.config". The
            // first resource name ending with that suffix wins.
            string configFile = resourceRelativePath.Replace('/', '.').Replace('\\', '.');

            // We have to look through all the resource Names for a match because the first part of the namespace may differ.
            foreach (string resourceName in owningAssembly.GetManifestResourceNames())
            {
                if (resourceName.EndsWith(configFile))
                    return owningAssembly.GetManifestResourceStream(resourceName);
            }

            // If no match, just default to the standard assumption
            return owningAssembly.GetManifestResourceStream(resourceRelativePath);
        }


        /// <summary>
        /// Resolves the relative hyperlinks in the XML of the document.
        /// </summary>
        /// <param name="pDocumentXml">The p document XML.</param>
        /// <returns></returns>
        private string ResolveDocumentXmlforRelativeLinks(string pDocumentXml)
        {
            XmlDocument xmlDocument = null;
            try
            {
                xmlDocument = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched while loading.
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(pDocumentXml);
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDocument.NameTable);
                GetNamespaceManager(nsmgr);
                XmlNodeList nodeList = xmlDocument.SelectNodes("//ap:Hyperlink[@Absolute ='false']", nsmgr);

                foreach (XmlNode n in nodeList)
                {
                    bool isAcceptedUri = false;
                    // _acceptedUri must be assigned before an export, because a null array throws
                    // here. A relative link whose Url contains any accepted fragment is left
                    // untouched.
                    foreach (string uri in _acceptedUri)
                    {
                        if (n.Attributes["Url"].Value.IndexOf(uri) >= 0)
                        {
                            isAcceptedUri = true;
                            break;
                        }
                    }
                    if (!isAcceptedUri)
                    {
                        string basePath = _application.Path[MmDirectory.mmDirectoryBase];
                        n.Attributes["Absolute"].Value = "true";
                        // The base directory is prepended exactly as returned; no separator is
                        // inserted between it and the relative Url.
                        n.Attributes["Url"].Value = basePath + n.Attributes["Url"].Value;
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return xmlDocument.OuterXml;
        }

        /// <summary>
        /// Configures the name space manager.
        /// </summary>
        /// <param name="nsmgr">The XMLNamespaceManager object.</param>
        private static void GetNamespaceManager(XmlNamespaceManager nsmgr)
        {
            nsmgr.AddNamespace("ap", "http://schemas.elnerex.com/MindManager/Application/2003");
            nsmgr.AddNamespace("cor", "http://schemas.elnerex.com/MindManager/Core/2003");
            nsmgr.AddNamespace("pri", "http://schemas.elnerex.com/MindManager/Primitive/2003");
        }

        /// <summary>
        /// Displays an error as a dialog box.
        /// </summary>
        /// <param name="se">Exception object (contains the error message).</param>
        public void HandleError(Exception se)
        {
            MessageBoxOptions mbo = new MessageBoxOptions();

            System.Windows.Forms.MessageBox.Show(null, se.Message,
               MmPlayerExport.ErrorMessageCaption,
               MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
               MessageBoxDefaultButton.Button1, mbo);
        }

        #endregion

        #region COMMAND HANDERS

        private void OnUpdateState(ref bool isEnabled, ref bool isChecked)
        {
            isChecked = false;
            isEnabled = false;
            Elnerex.MindManager.Interop.Document document =
                _application.ActiveDocument;
            if (document != null)
            {
                ExternalDocument externalDocument = document.ExternalDocument;
                // The command is enabled only for a browsable map that is not still loading.
                if (document.IsBrowsable && !externalDocument.IsLoading)
                {
                    isEnabled = true;
                }
                ComUtilities.Release(externalDocument);
            }
            ComUtilities.Release(document);
        }

        /// <summary>
        /// Handles Open Command, Invokes the Execute() method and Sets '_doingExport' flag
        /// to not to invoke the Open Dialog box.
        /// </summary>
        /// <param name="document">Represents a MindManager map file.</param>
        /// <param name="fileName">The filename stream.</param>
        /// <param name="isSucceeded">A flag variable, which returns whether the operation succeeded.</param>     
        private void OnExport(Document document, string fileName, out bool isSucceeded)
        {
            // Execute reads this flag to show the saved-file dialog on success, so it is cleared
            // again afterwards.
            this._doingExport = true;            
            this.Execute(document, fileName, out isSucceeded, false);
            this._doingExport = false;
        }

        /// <summary>
        /// Handles the Click event of the _playerExportCommand Object. 
        /// </summary>
        private void OnClick()
        {
            bool isSucceeded = false;

            // Set the Export flag
            this._doingExport = true;

            Elnerex.MindManager.Interop.FileDialog fileDialog = _application.GetFileDialog(
               MmFileDialogType.mmFileDialogSaveAs);

            // Filters are 1-based, and deleting one shifts the later ones down. The index steps
            // back so the same position is checked again. What remains are single-extension
            // filters whose description contains the export filter name.
            for (int filterCount = 1;
               filterCount <= fileDialog.Filters.Count; filterCount++)
            {
                string extensions = fileDialog.Filters[filterCount].Extensions;

                //if the returned extension had a SEMICOLON then we know it has more than one extension
                if (extensions.IndexOf(";") == -1)
                {
                    if (fileDialog.Filters[filterCount].Description.IndexOf(MmPlayerExport.ExportFilterName) < 0)
                    {
                        fileDialog.Filters.Delete(filterCount);
                        filterCount -= 1;
                    }
                }
                else
                {
                    fileDialog.Filters.Delete(filterCount);
                    filterCount -= 1;

                }
            }
            fileDialog.Title = MmPlayerExport.ExportDialogTitle;

            // Set the initial file name.
            string initialFileName = _application.ActiveDocument.Path;
            // An unsaved map has an empty path, so the hyperlink base supplies the folder instead.
            if (initialFileName.Length == 0)
            {
                initialFileName = _application.ActiveDocument.Properties.CurrentHyperlinkBase;
            }
            initialFileName = initialFileName + Path.DirectorySeparatorChar;
            initialFileName = initialFileName + _application.ActiveDocument.Name;

            initialFileName = Path.ChangeExtension(initialFileName, Constants.FileExtensionPdf);

            // Apply the initial file name.
            fileDialog.InitialFileName = initialFileName;

            // A non-zero result means the user confirmed a file name.
            if (fileDialog.Show() != 0)
            {
                Execute(_application.ActiveDocument, fileDialog.Item, out isSucceeded,false);
            }
            ComUtilities.Release(fileDialog);
            fileDialog = null;
            //clear the Export Flag
            this._doingExport = false;
        }

        /// <summary>
        /// Handles the Click event of the _sendAppMenuCommand Object. 
        /// </summary>
        private void OnSendClick()
        {
            // Kept false so Execute shows no saved-file dialog, because the file is mailed
            // instead.
            this._doingExport = false;

            SendFormatSelectionDialog dialog = new SendFormatSelectionDialog(_application);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // The temporary file goes into the local application data folder under the map's
                // name. Its extension is then replaced by the chosen format.
                string fileName = GetTempFilePathfromFileName(Path.GetFileName(_application.ActiveDocument.Name));
                fileName = Path.ChangeExtension(fileName, dialog.SelectedFormat);

                bool isSucceeded = false;
                Execute(_application.ActiveDocument, fileName, out isSucceeded, false);

                // Execute throws on failure, so mail is created only for a converted file.
                if (isSucceeded)
                {
                    Mailer.CreateEmail(fileName);
                }
            }
            ComUtilities.Release(dialog);
            dialog = null;
        }
        /// <summary>
        /// Gets the Local Application Path.
        /// </summary>
        /// <param name="fileName">string </param>
        /// <returns>string</returns>
        private static string GetTempFilePathfromFileName(string fileName)
        {
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + Path.DirectorySeparatorChar + fileName;
        }
        #endregion
    }
}
