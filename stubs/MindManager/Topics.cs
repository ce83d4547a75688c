// Stand-in for MindManager's Topics collection (a snapshot: topics may be deleted while it is walked).
using System.Collections.Generic;

namespace Elnerex.MindManager.Interop
{
    public partial class Topics : List<Topic>
    {
    }
}
