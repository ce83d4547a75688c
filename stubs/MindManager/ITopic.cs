// Stand-in for MindManager's ITopic interface.
namespace Elnerex.MindManager.Interop
{
    public partial interface ITopic
    {
        void Focus();
    }
}
