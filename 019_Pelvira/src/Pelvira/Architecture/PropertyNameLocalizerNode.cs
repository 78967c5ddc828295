/*
 * Keeps display names for properties as project properties on a storage node, keyed by the
 * property name.
 */
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    /// <summary>Реализация <see cref="IPropertyNameLocalizer"/>.</summary>
    internal class PropertyNameLocalizerNode : ArchNodeBase, IPropertyNameLocalizer
    {
        public PropertyNameLocalizerNode(INodeStorage nodeStorage)
            : base(nodeStorage)
        {
        }


        public PropertyNameLocalizerNode(SolutionNode parent)
            : base(parent)
        {
        }


        #region IPropertyNameLocalizer Members

        public void SetPropertyDisplayName(
            string propertyName,
            string displayName)
        {
            SetProperty(propertyName, displayName);
        }

        public string GetPropertyDisplayName(string propertyName)
        {
            // The property name itself is the fallback, so an unset name shows as is; a null
            // display name was stored as an empty string and so returns empty, not the fallback.
            return GetProperty(propertyName, propertyName);
        }

        #endregion
    }
}
