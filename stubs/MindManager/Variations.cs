// Stand-in for MindManager's business-type Variations: variation URI -> icon path.
using System.Collections.Generic;

namespace Elnerex.MindManager.Interop
{
    public partial class Variations : Dictionary<string, string>
    {
        public void AddVariation(string uri, string iconPath)
        {
            this[uri] = iconPath;
        }
    }
}
