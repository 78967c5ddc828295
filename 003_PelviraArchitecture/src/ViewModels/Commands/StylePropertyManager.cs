/*
 * Brings a style property collection in line with the selections from a property provider and
 * reports whether anything changed. ManageProperties walks each provided selector, and AddProperty
 * writes the value, plus the display name when a localizer is given.
 */
using System.Collections.Generic;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class StylePropertyManager
    {
        public StylePropertyCollectionManageResult ManageProperties(IStylePropertyCollection styleProperties, IProvideProperties newPropertyValuesProvider, IPropertyNameLocalizer propertyNameLocalizer)
        {
            // Starts at None and becomes PropertiesChanged on the first add or remove, never going
            // back. For example, if A is selected with a new value and B is unselected but
            // present, A is replaced, B is removed, and the result is PropertiesChanged.
            var manageResult = StylePropertyCollectionManageResult.None;
            // A null provider leaves the collection untouched and returns None.
            if (newPropertyValuesProvider != null)
            {
                // The foreach casts each provided item to PropertySelectorViewModel, so items of
                // another type would throw InvalidCastException.
                foreach (PropertySelectorViewModel property in newPropertyValuesProvider.ProvideProperties())
                {
                    if (property.IsSelected)
                    {
                        if (styleProperties.HasOwn(property.Name))
                        {
                            var oldPropertyValue = styleProperties.GetProperty(property.Name).GetValue();
                            // A selected property whose stored value differs is removed and added
                            // again, which also refreshes its display name. An equal value is left
                            // alone and does not count as a change.
                            if (oldPropertyValue != property.SelectedValue)
                            {
                                styleProperties.Remove(property.Name);
                                AddProperty(styleProperties, property, propertyNameLocalizer);
                                manageResult = StylePropertyCollectionManageResult.PropertiesChanged;
                            }
                        }
                        else
                        {
                            // A selected property the style does not own yet is added with its
                            // selected value.
                            AddProperty(styleProperties, property, propertyNameLocalizer);
                            manageResult = StylePropertyCollectionManageResult.PropertiesChanged;
                        }
                    }
                    else
                    {
                        // Deselecting removes the property only when HasOwn reports it; otherwise
                        // nothing changes.
                        if (styleProperties.HasOwn(property.Name))
                        {
                            styleProperties.Remove(property.Name);
                            manageResult = StylePropertyCollectionManageResult.PropertiesChanged;
                        }
                    }
                }
            }
            return manageResult;
        }

        private void AddProperty(IStylePropertyCollection styleProperties, PropertySelectorViewModel property, IPropertyNameLocalizer propertyNameLocalizer)
        {
            styleProperties.Add(property.Name, property.SelectedValue);
            // A null localizer is allowed, and then only the value is stored.
            if (propertyNameLocalizer != null)
            {
                propertyNameLocalizer.SetPropertyDisplayName(property.Name, property.DisplayName);
            }
        }
    }
}
