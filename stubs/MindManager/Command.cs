// Stand-in for MindManager's Command: a command an add-in registers; the host raises Click when the user clicks it
// and UpdateState when it draws it.
namespace Elnerex.MindManager.Interop
{
    public delegate void CommandClickEventHandler();

    public delegate void CommandUpdateStateEventHandler(ref bool isEnabled, ref bool isChecked);

    public partial class Command
    {
        readonly Commands _commands;

        internal Command(Commands commands, string addInName, string name)
        {
            _commands = commands;
            RegisteredAddInName = addInName;
            RegisteredName = name;
        }

        public string RegisteredAddInName { get; private set; }
        public string RegisteredName { get; private set; }
        public string Caption { get; set; }
        public string SmallImagePath { get; set; }
        public string LargeImagePath { get; set; }

        public event CommandClickEventHandler Click;
        public event CommandUpdateStateEventHandler UpdateState;

        public void Delete()
        {
            _commands.Remove(this);
        }

        /// <summary>The user clicks the command.</summary>
        public void PerformClick()
        {
            if (Click != null)
            {
                Click();
            }
        }

        /// <summary>Whether the command is drawn enabled: the host asks its UpdateState handlers, which decide (disabled unless they enable it).</summary>
        public bool Enabled
        {
            get
            {
                bool isEnabled = false, isChecked = false;
                if (UpdateState != null)
                {
                    UpdateState(ref isEnabled, ref isChecked);
                }
                return isEnabled;
            }
        }
    }
}
