// Stand-in for MindManager's ICustomAttributes interface.
namespace Elnerex.MindManager.Interop
{
    public partial interface ICustomAttributes
    {
        void SetAttributeValue(string name, string value);
    }
}
