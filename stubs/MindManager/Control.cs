// Stand-in for a MindManager ribbon control: a button for a command.
namespace Elnerex.MindManager.Interop
{
    public partial class Control
    {
        readonly RibbonGroup _group;

        internal Control(RibbonGroup group, Command command)
        {
            _group = group;
            Command = command;
        }

        public Command Command { get; private set; }

        public void Delete()
        {
            _group.Controls.Remove(this);
        }
    }
}
