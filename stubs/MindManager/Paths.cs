// Stand-in for MindManager's Application.Path[...]: the folders are the active map's folder.
namespace Elnerex.MindManager.Interop
{
    public partial class Paths
    {
        readonly Application _application;

        internal Paths(Application application)
        {
            _application = application;
        }

        public string this[MmDirectory directory]
        {
            get
            {
                Document document = _application.ActiveDocument;
                return document == null ? string.Empty : document.Path + System.IO.Path.DirectorySeparatorChar;
            }
        }
    }
}
