/*
 * Exposes an editable string property named sDesignation on an entity, starting from the given
 * value, with no description and an empty category.
 */
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.DynamicProperties
{
    internal class DesignationDynamicProperty : StringDynamicProperty
    {
        public const string PropertyName = "sDesignation";

        public DesignationDynamicProperty(McEntity owner, string value)
            :base(owner, PropertyName, Pelvira.Architecture.Properties.Resources.ArchDesignationProperty_DisplayName, null, string.Empty, value)
        {
        }
    }
}
