/*
 * Maps property names to display names, storing each display name as a project property keyed by
 * the property name itself.
 */
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;

namespace Pelvira.Architecture
{
    internal class PropertyNameLocalizerNode : ArchNodeBase, IPropertyNameLocalizer
    {
        public PropertyNameLocalizerNode(IHierarchycalRepository nodeRepository) : base(nodeRepository)
        {
        }

        public PropertyNameLocalizerNode(SolutionNode parent) : base(parent)
        {
        }

        public void SetPropertyDisplayName(string propertyName, string displayName)
        {
            SetPrjProperty(propertyName, displayName);
        }

        public string GetPropertyDisplayName(string propertyName)
        {
            // A name with no stored display name is shown as is; for example, width reads back as
            // width.
            return GetPrjProperty(propertyName, propertyName);
        }
    }
}
