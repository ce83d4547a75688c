// Stand-in for MindManager's CustomPropertyDefinitionCollection.
using System.Collections.Generic;

namespace Elnerex.MindManager.Interop
{
    public partial class CustomPropertyDefinitionCollection : List<CustomPropertyDefinition>
    {
        public CustomPropertyDefinition AddCustomPropertyDefinition(string name, string caption)
        {
            CustomPropertyDefinition definition = new CustomPropertyDefinition { Name = name, Caption = caption };
            Add(definition);
            return definition;
        }
    }
}
