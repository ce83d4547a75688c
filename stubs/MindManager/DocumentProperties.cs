// Stand-in for MindManager's DocumentProperties.
namespace Elnerex.MindManager.Interop
{
    public partial class DocumentProperties
    {
        readonly Document _document;

        internal DocumentProperties(Document document)
        {
            _document = document;
        }

        public string CurrentHyperlinkBase { get { return _document.Path; } }
    }
}
