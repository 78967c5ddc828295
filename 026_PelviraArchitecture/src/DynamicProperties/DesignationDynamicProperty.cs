/*
 * Exposes the owner's "sDesignation" string as a dynamic property. It passes the owner, the
 * display name from Resources and the initial value to StringDynamicProperty, with null and an
 * empty string as the fourth and fifth arguments.
 */
using Pelvira;
using Pelvira.Architecture.Properties;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.DynamicProperties
{
    /// <summary>
    /// Тип свойств объекта
    /// </summary>
    internal class DesignationDynamicProperty : StringDynamicProperty
    {
        public const string PropertyName = "sDesignation";

        #region Constructors

        public DesignationDynamicProperty(McEntity owner, string value)
            : base(
            owner,
            PropertyName,
            Resources.ArchDesignationProperty_DisplayName,
            null,
            "",
            value)
        {
        }


        #endregion
    }
}
