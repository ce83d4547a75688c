// Stand-in for MindManager's Application: an in-memory host that connects add-ins and holds their commands, filters and maps.
using System;
using System.Collections.Generic;
using Extensibility;

namespace Elnerex.MindManager.Interop
{
    public partial class Application
    {
        readonly Dictionary<string, RibbonGroup> _groups = new Dictionary<string, RibbonGroup>();

        public Application()
        {
            Commands = new Commands();
            ExportFilters = new ExportFilters();
            Documents = new Documents(this);
            Options = new Options();
            Path = new Paths(this);
        }

        public Commands Commands { get; private set; }
        public ExportFilters ExportFilters { get; private set; }
        public Documents Documents { get; private set; }
        public Documents VisibleDocuments { get { return Documents; } }
        public Document ActiveDocument { get; set; }
        public Options Options { get; private set; }
        public Paths Path { get; private set; }
        public string MindManagerLanguage { get; set; } = "en-US";
        public int hWnd { get { return 0; } }

        /// <summary>The name the user types in the next file dialog (null: the proposed one, "": Cancel).</summary>
        public string FileDialogAnswer { get; set; }
        public FileDialog LastFileDialog { get; private set; }

        public string get_Path(MmDirectory directory)
        {
            return Path[directory];
        }

        public RibbonGroup GetRibbonGroup(string uri)
        {
            if (!_groups.ContainsKey(uri))
            {
                _groups[uri] = new RibbonGroup();
            }
            return _groups[uri];
        }

        public FileDialog GetFileDialog(MmFileDialogType type)
        {
            LastFileDialog = new FileDialog(this);
            return LastFileDialog;
        }

        /// <summary>Connects an add-in as MindManager does at start-up.</summary>
        public void Connect(IDTExtensibility2 addIn)
        {
            Array custom = new object[0];
            addIn.OnConnection(this, ext_ConnectMode.ext_cm_Startup, addIn, ref custom);
            addIn.OnStartupComplete(ref custom);
        }

        /// <summary>Disconnects an add-in as MindManager does at shutdown.</summary>
        public void Disconnect(IDTExtensibility2 addIn)
        {
            Array custom = new object[0];
            addIn.OnBeginShutdown(ref custom);
            addIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
        }
    }
}
