// Stand-in for MindManager's Event (an event that an add-in registers with the host).
namespace Elnerex.MindManager.Interop
{
    public partial class Event
    {
    }
}
