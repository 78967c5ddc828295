/*
 * Exposes the owner's "sNote" string as a dynamic property, built from the owner, the Resources
 * display name and the given value, with null and "" for the remaining base arguments.
 */
using Pelvira;
using Pelvira.Architecture.Properties;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.DynamicProperties
{
    /// <summary>
    /// Тип свойств объекта
    /// </summary>
    internal class NoteDynamicProperty : StringDynamicProperty
    {
        public const string PropertyName = "sNote";

        #region Constructors

        public NoteDynamicProperty(McEntity owner, string value)
            : base(
            owner,
            PropertyName,
            Resources.NoteProperty_DisplayName,
            null,
            "",
            value)
        {
        }


        #endregion
    }
}
