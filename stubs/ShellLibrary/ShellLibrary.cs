// Stands in for the vendored Windows shell library (SHBrowseForFolder and the shell folder calls): a Windows Forms
// dialog in which a person picks a folder under the Desktop root (a tree) or types one; pidls carry the folder path.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Elnerex.WebDAVFileExplorer.ShellLibrary
{
    public static class ShellApi
    {
        public enum GetDisplayNameOfFlags : uint
        {
            SHGDN_FORPARSING = 0x8000
        }

        public struct STRRET
        {
            public string Str;
        }

        /// <summary>
        /// This stub only copies Str and always returns 0, whereas shlwapi's StrRetToBSTR reads the
        /// STRRET by its type and frees the string it held.
        /// </summary>
        public static int StrRetToBSTR(ref STRRET pstr, IntPtr pidl, out string pbstr)
        {
            pbstr = pstr.Str;
            return 0;
        }
    }

    public interface IShellFolder
    {
        int GetDisplayNameOf(IntPtr pidl, uint uFlags, out ShellApi.STRRET pName);
    }

    public static class ShellFunctions
    {
        private class DesktopFolder : IShellFolder
        {
            public int GetDisplayNameOf(IntPtr pidl, uint uFlags, out ShellApi.STRRET pName)
            {
                // Here the pidl is read as a Unicode path and the flags are ignored, whereas a
                // real IShellFolder takes an item ID list and returns the name form the flags ask
                // for.
                pName = new ShellApi.STRRET { Str = Marshal.PtrToStringUni(pidl) };
                return 0;
            }
        }

        public static IShellFolder GetDesktopFolder()
        {
            return new DesktopFolder();
        }
    }

    public class ShellBrowseForFolderDialog
    {
        public enum RootTypeOptions { BySpecialFolder }

        public class InitializedEventArgs : EventArgs
        {
            public IntPtr hwnd;
        }

        public class SelChangedEventArgs : EventArgs
        {
            public IntPtr hwnd;
            public IntPtr pidl;
        }

        public class ValidateFailedEventArgs : EventArgs
        {
            public string invalidSel;
        }

        public delegate void InitializedHandler(ShellBrowseForFolderDialog sender, InitializedEventArgs args);
        public delegate void SelChangedHandler(ShellBrowseForFolderDialog sender, SelChangedEventArgs args);
        public delegate int ValidateFailedHandler(ShellBrowseForFolderDialog sender, ValidateFailedEventArgs args);

        public event InitializedHandler OnInitialized;
        public event SelChangedHandler OnSelChanged;
        public event ValidateFailedHandler OnValidateFailed;

        public IntPtr hwndOwner;
        public string Title = string.Empty;
        public RootTypeOptions RootType = RootTypeOptions.BySpecialFolder;
        public string FullName = string.Empty;

        public void SetOkText(IntPtr hwnd, string text)
        {
            ((Button)((Form)Control.FromHandle(hwnd)).AcceptButton).Text = text;
        }

        public void EnableOk(IntPtr hwnd, bool enabled)
        {
            ((Button)((Form)Control.FromHandle(hwnd)).AcceptButton).Enabled = enabled;
        }

        /// <summary>
        /// The flags are ignored here, so the text box and the existence check always apply;
        /// SHBrowseForFolder shows an edit box and validates only when its flags ask for it.
        /// </summary>
        public void ShowDialog(int flags)
        {
            string root = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            var form = new Form { Text = Title, Width = 420, Height = 420, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent };
            var tree = new TreeView { Left = 8, Top = 8, Width = 388, Height = 290 };
            var path = new TextBox { Left = 8, Top = 306, Width = 388, Text = root };
            var ok = new Button { Text = "OK", Left = 240, Top = 340, DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", Left = 321, Top = 340, DialogResult = DialogResult.Cancel };
            form.Controls.AddRange(new Control[] { tree, path, ok, cancel });
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            tree.Nodes.Add(Node(root));
            tree.BeforeExpand += (s, e) => Expand(e.Node);
            tree.AfterSelect += (s, e) => path.Text = (string)e.Node.Tag;
            path.TextChanged += (s, e) => SelChanged(form, path.Text);
            form.Load += (s, e) =>
            {
                OnInitialized?.Invoke(this, new InitializedEventArgs { hwnd = form.Handle });
                SelChanged(form, root);
            };
            form.FormClosing += (s, e) =>
            {
                if (form.DialogResult == DialogResult.OK && !Directory.Exists(path.Text))
                {
                    var args = new ValidateFailedEventArgs { invalidSel = path.Text };
                    if (OnValidateFailed != null && OnValidateFailed(this, args) != 0)
                    {
                        e.Cancel = true;
                        return;
                    }
                    form.DialogResult = DialogResult.Cancel;
                }
            };
            IWin32Window owner = Control.FromHandle(hwndOwner);
            FullName = form.ShowDialog(owner) == DialogResult.OK ? Path.GetFullPath(path.Text) : string.Empty;
            form.Dispose();
        }

        private void SelChanged(Form form, string folder)
        {
            ((Button)form.AcceptButton).Enabled = true;
            IntPtr pidl = Marshal.StringToHGlobalUni(folder);
            try
            {
                OnSelChanged?.Invoke(this, new SelChangedEventArgs { hwnd = form.Handle, pidl = pidl });
            }
            finally
            {
                Marshal.FreeHGlobal(pidl);
            }
        }

        private static TreeNode Node(string folder)
        {
            var node = new TreeNode(Path.GetFileName(folder) == string.Empty ? folder : Path.GetFileName(folder)) { Tag = folder };
            node.Nodes.Add(string.Empty);
            return node;
        }

        private static void Expand(TreeNode node)
        {
            if (node.Nodes.Count != 1 || node.Nodes[0].Tag != null)
            {
                return;
            }
            node.Nodes.Clear();
            try
            {
                foreach (string folder in Directory.GetDirectories((string)node.Tag))
                {
                    node.Nodes.Add(Node(folder));
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
