// Stand-in for MindManager's IHyperlink interface.
namespace Elnerex.MindManager.Interop
{
    public partial interface IHyperlink
    {
        string Address { get; }
    }
}
