/*
 * Builds and tears down the Player Export interface inside MindManager: three commands, one ribbon
 * button and two export filters, one for PDF and one for SWF. The constructor creates the commands
 * first, then places the button in an existing ribbon group, then adds the filters, wiring each to
 * its handler. Dispose unhooks the handlers, deletes these objects and releases the COM references
 * the class holds. The two Player Export commands share OnClick, while the Send command has its
 * own click handler.
 */
using Elnerex.MindManager.Interop;
using Elnerex.MmPlayerExport.Utilities;

namespace Elnerex.MmPlayerExport
{
    public partial class PlayerExportCommand
    {
        /// <summary>
        /// Creates the Player Export button in the export ribbon group, the application-menu commands
        /// (Player Export and Send) and the PDF and SWF export filters, and hooks their handlers.
        /// </summary>
        public PlayerExportCommand(Elnerex.MindManager.Interop.Application application, PlayerExportAddIn addIn)
        {
            _application = application;
            _addIn = addIn;
            // Two URI prefixes are kept on the instance, one for scheme-based addresses and one
            // for mail links.
            _acceptedUri = new string[] { "://", "mailto:" };

            _playerExportCommand = CreateCommand(Constants.AddInProgId, PlayerExportCommandName, MmPlayerExport.PlayerExportCaption);
            _playerExportAppMenuCommand = CreateCommand(Constants.AddInProgId, PlayerExportAppMenuCommandName, MmPlayerExport.PlayerExportCaption);
            _sendAppMenuCommand = CreateCommand(Constants.AddInProgId, SendAppMenuCommandName, MmPlayerExport.SendCaption);
            // The ribbon command and the application-menu command get the same images and both
            // handlers, so either entry behaves the same.
            foreach (Command command in new Command[] { _playerExportCommand, _playerExportAppMenuCommand })
            {
                command.SmallImagePath = AddInUtilities.ImagePath(_playerExportSmallImageFilename);
                command.LargeImagePath = AddInUtilities.ImagePath(_playerExportLargeImageFilename);
                command.Click += OnClick;
                command.UpdateState += OnUpdateState;
            }
            _sendAppMenuCommand.SmallImagePath = AddInUtilities.ImagePath(_sendSmallImageFileName);
            _sendAppMenuCommand.LargeImagePath = AddInUtilities.ImagePath(_sendLargeImageFileName);
            _sendAppMenuCommand.Click += OnSendClick;
            _sendAppMenuCommand.UpdateState += OnUpdateState;

            // The ribbon group is looked up by its URI, not created, and the button is added to
            // it.
            _exportGroup = _application.GetRibbonGroup(ExportGroupUri);
            _playerExportButton = _exportGroup.AddButton(_playerExportCommand);

            // Both filters get the same display name and the same Export handler, so only the file
            // extension tells them apart.
            _exportFilterPdf = _application.ExportFilters.Add(MmPlayerExport.ExportFilterName, Constants.FileExtensionPdf);
            _exportFilterPdf.Export += OnExport;
            _exportFilterSwf = _application.ExportFilters.Add(MmPlayerExport.ExportFilterName, Constants.FileExtensionSwf);
            _exportFilterSwf.Export += OnExport;
        }

        /// <summary>
        /// Removes the button, the commands and the export filters.
        /// </summary>
        public void Dispose()
        {
            _exportFilterPdf.Export -= OnExport;
            _exportFilterPdf.Delete();
            _exportFilterSwf.Export -= OnExport;
            _exportFilterSwf.Delete();
            _playerExportButton.Delete();
            // Both Click handlers are removed from every command. In C#, removing a delegate that
            // was never added does nothing, so one loop covers the Send command and the two Player
            // Export commands.
            foreach (Command command in new Command[] { _playerExportCommand, _playerExportAppMenuCommand, _sendAppMenuCommand })
            {
                command.Click -= OnClick;
                command.Click -= OnSendClick;
                command.UpdateState -= OnUpdateState;
                command.Delete();
                ComUtilities.Release(command);
            }
            // The export group is only released and not deleted, because this code fetched it and
            // did not create it.
            ComUtilities.Release(_exportGroup);
        }
    }
}
