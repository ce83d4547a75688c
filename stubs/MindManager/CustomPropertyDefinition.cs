// Stand-in for MindManager's CustomPropertyDefinition.
namespace Elnerex.MindManager.Interop
{
    public partial class CustomPropertyDefinition
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        public bool Basic { get; set; }
        public bool ReadOnly { get; set; }
    }
}
