/*
 * Exposes an editable string property named sStandart on an entity, starting from the given value,
 * and marks it with the CompositionField extended attribute, as the label property also does.
 */
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.DynamicProperties
{
    internal class PartNumberDynamicProperty : StringDynamicProperty
    {
        public const string PropertyName = "sStandart";

        public PartNumberDynamicProperty(McEntity owner, string value)
            :base(owner, PropertyName, Pelvira.Architecture.Properties.Resources.PartNumberProperty_DisplayName, null, string.Empty, value)
        {
        }

        public override ExAttributesProperties ExtendedAtributes
        {
            get
            {
                return ExAttributesProperties.CompositionField;
            }
        }
    }
}
