// Stand-in for MindManager's DataContainerDefinition of a business type.
namespace Elnerex.MindManager.Interop
{
    public partial class DataContainerDefinition
    {
        public CustomPropertiesDefinition CustomPropertiesDefinition { get; } = new CustomPropertiesDefinition();
    }
}
