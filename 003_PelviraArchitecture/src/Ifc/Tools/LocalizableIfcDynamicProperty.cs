/*
 * Uses the IFC property name as a resource key and looks up the display name in the application's
 * culture. A missing key returns null from ResourceManager.GetString.
 */
namespace Pelvira.Architecture.Ifc.Tools
{
    using Pelvira.Architecture.Properties;
    using Pelvira.AplicationServices;

    internal class LocalizableIfcDynamicProperty : IfcDynamicProperty
    {
        public LocalizableIfcDynamicProperty(IfcProperty ifcProperty)
            : base(ifcProperty)
        {
        }

        protected override string DisplayNameCore
        {
            get { return Resources.ResourceManager.GetString(_ifcPropertyName, McContext.GetCulture()); }
        }
    }
}
