/*
 * Reconciles a style's own property collection with the selection made in a property provider, one
 * provided property at a time. Selected properties are added, or replaced when their value
 * differs. Unselected ones are removed if the style owns them. AddProperty performs each add and
 * records the display name in the localizer.
 */
using System.Collections.Generic;
using Pelvira.Architecture.ViewModels;

namespace Pelvira.Architecture.ViewModels.Commands
{
  /// <summary>
  /// Управляет обновлением свойств с помощью паттерна Model View ViewModel.
  /// </summary>
  internal class StylePropertyManager
  {
    /// <summary>
    /// Управляет свойствами коллекции свойств стиля.
    /// </summary>
    /// <param name="styleProperties">Свойства регулируемого стиля.</param>
    /// <param name="newPropertyValuesProvider">Представление модели просмотра со свойствами и их значениями.</param>
    /// <param name="propertyNameLocalizer">Хранилище локализованных имен свойств.</param>
    /// <returns><see cref="StylePropertyCollectionManageResult.PropertiesChanged"/> если были внесены изменения, иначе <see cref="StylePropertyCollectionManageResult.None"/>.</returns>
    public StylePropertyCollectionManageResult ManageProperties(IStylePropertyCollection styleProperties, IProvideProperties newPropertyValuesProvider, IPropertyNameLocalizer propertyNameLocalizer)
    {
      var result = StylePropertyCollectionManageResult.None;
      // A null provider returns None without touching the collection.
      if (newPropertyValuesProvider != null)
      {
        foreach (var property in newPropertyValuesProvider.ProvideProperties())
        {
          object val;
          if (property.IsSelected)
          {
            if (styleProperties.HasOwn(property.Name))
            {
              val = styleProperties.GetProperty(property.Name).GetValue();
              // object.Equals treats two nulls as equal. A changed value is applied by removing
              // the property and adding it again, not by setting the value in place.
              if (!Equals(val, property.SelectedValue))
              {
                styleProperties.Remove(property.Name);
                AddProperty(styleProperties, property, propertyNameLocalizer);
                result = StylePropertyCollectionManageResult.PropertiesChanged;
              }
            }
            else
            {
              AddProperty(styleProperties, property, propertyNameLocalizer);
              result = StylePropertyCollectionManageResult.PropertiesChanged;
            }
          }
          else if (styleProperties.HasOwn(property.Name))
          {
            styleProperties.Remove(property.Name);
            result = StylePropertyCollectionManageResult.PropertiesChanged;
          }
        }
      }

      return result;
    }

    private void AddProperty(IStylePropertyCollection styleProperties, PropertySelectorViewModel property, IPropertyNameLocalizer propertyNameLocalizer)
    {
      styleProperties.Add(property.Name, property.SelectedValue);

      // A null localizer is allowed. Removing a property leaves its display name in the localizer
      // untouched.
      if (propertyNameLocalizer != null)
      {
        propertyNameLocalizer.SetPropertyDisplayName(property.Name, property.DisplayName);
      }
    }
  }
}
