// Stand-in for MindManager's Commands: every command the add-ins registered.
using System.Collections.Generic;

namespace Elnerex.MindManager.Interop
{
    public partial class Commands : List<Command>
    {
        public Command Add(string addInName, string commandName)
        {
            Command command = new Command(this, addInName, commandName);
            Add(command);
            return command;
        }
    }
}
