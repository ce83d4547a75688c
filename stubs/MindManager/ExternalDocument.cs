// Stand-in for MindManager's ExternalDocument: whether the map is still loading.
namespace Elnerex.MindManager.Interop
{
    public partial class ExternalDocument
    {
        public bool IsLoading { get; set; }
    }
}
