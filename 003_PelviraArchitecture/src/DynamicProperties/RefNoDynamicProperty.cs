/*
 * Exposes an editable string property named sPosition on an entity, starting from the given value,
 * with no description and an empty category.
 */
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.DynamicProperties
{
    internal class RefNoDynamicProperty : StringDynamicProperty
    {
        public const string PropertyName = "sPosition";

        public RefNoDynamicProperty(McEntity owner, string value)
            :base(owner, PropertyName, Pelvira.Architecture.Properties.Resources.RefNoProperty_DisplayName, null, string.Empty, value)
        {
        }
    }
}
