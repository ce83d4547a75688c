// Stand-in for a MindManager ribbon group, named by its URI, holding the add-ins' controls.
using System.Collections.Generic;

namespace Elnerex.MindManager.Interop
{
    public partial class RibbonGroup
    {
        internal RibbonGroup()
        {
            Controls = new List<Control>();
        }

        public List<Control> Controls { get; private set; }

        public Control AddButton(Command command)
        {
            Control button = new Control(this, command);
            Controls.Add(button);
            return button;
        }
    }
}
