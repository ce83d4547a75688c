// Stand-in for MindManager's FileDialogFilter.
namespace Elnerex.MindManager.Interop
{
    public partial class FileDialogFilter
    {
        internal FileDialogFilter(string description, string extensions)
        {
            Description = description;
            Extensions = extensions;
        }

        public string Description { get; private set; }
        public string Extensions { get; private set; }
    }
}
