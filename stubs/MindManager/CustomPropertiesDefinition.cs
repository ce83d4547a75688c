// Stand-in for MindManager's CustomPropertiesDefinition of a business type.
namespace Elnerex.MindManager.Interop
{
    public partial class CustomPropertiesDefinition
    {
        public CustomPropertyDefinitionCollection CustomPropertyDefinitionCollection { get; } = new CustomPropertyDefinitionCollection();
    }
}
