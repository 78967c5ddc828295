/*
 * Exposes an editable string property named sNote on an entity, starting from the given value,
 * with no description and an empty category.
 */
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.DynamicProperties
{
    internal class NoteDynamicProperty : StringDynamicProperty
    {
        public const string PropertyName = "sNote";

        public NoteDynamicProperty(McEntity owner, string value)
            :base(owner, PropertyName, Pelvira.Architecture.Properties.Resources.NoteProperty_DisplayName, null, string.Empty, value)
        {
        }
    }
}
