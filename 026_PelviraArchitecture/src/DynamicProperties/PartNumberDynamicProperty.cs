/*
 * Exposes the owner's "sStandart" string as a dynamic property, passing the owner, display name
 * and value to StringDynamicProperty. It also overrides ExtendedAtributes to report only
 * Writeable.
 */
using Pelvira;
using Pelvira.Architecture.Properties;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.DynamicProperties
{
    /// <summary>
    /// Тип свойств объекта
    /// </summary>
    internal class PartNumberDynamicProperty : StringDynamicProperty
    {
        public const string PropertyName = "sStandart";

        #region Constructors

        public PartNumberDynamicProperty(McEntity owner, string value)
            : base(
            owner,
            PropertyName,
            Resources.PartNumberProperty_DisplayName,
            null,
            "",
            value)
        {
        }


        #endregion

        #region Overrides of DynamicProperty

        /// <summary>
        /// Returns Writeable alone rather than combining it with the base flags.
        /// </summary>
        public override ExAttributesProperties ExtendedAtributes => ExAttributesProperties.Writeable;

        #endregion
    }
}
