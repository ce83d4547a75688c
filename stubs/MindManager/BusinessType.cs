// Stand-in for MindManager's BusinessType: a kind of topic an add-in defines (icon, variations, custom properties).
namespace Elnerex.MindManager.Interop
{
    public partial class BusinessType
    {
        public MmDataContainerType DataContainerType { get; set; }
        public DataContainerDefinition DataContainerDefinition { get; } = new DataContainerDefinition();
        public string IconPath { get; set; }
        public int DisableUiMask { get; set; }
        public Variations Variations { get; } = new Variations();
    }
}
