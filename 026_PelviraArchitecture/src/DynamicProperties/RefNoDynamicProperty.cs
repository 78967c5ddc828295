/*
 * Exposes the owner's "sPosition" string as a dynamic property, built from the owner, the
 * Resources display name and the given value with null and "" as the other base arguments.
 */
using Pelvira;
using Pelvira.Architecture.Properties;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.DynamicProperties
{
    /// <summary>
    /// Тип свойств объекта
    /// </summary>
    internal class RefNoDynamicProperty : StringDynamicProperty
    {
        public const string PropertyName = "sPosition";

        #region Constructors

        public RefNoDynamicProperty(McEntity owner, string value)
            : base(
            owner,
            PropertyName,
            Resources.RefNoProperty_DisplayName,
            null,
            "",
            value)
        {
        }


        #endregion
    }
}
