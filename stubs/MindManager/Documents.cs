// Stand-in for MindManager's Documents: the open maps.
using System.Collections.Generic;

namespace Elnerex.MindManager.Interop
{
    public partial class Documents : List<Document>
    {
        readonly Application _application;

        internal Documents(Application application)
        {
            _application = application;
        }

        /// <summary>Opens a map file (MindManager's map XML) and makes it the active document.</summary>
        public Document Open(string fileName)
        {
            Document document = new Document(_application, fileName);
            Add(document);
            _application.ActiveDocument = document;
            return document;
        }
    }
}
