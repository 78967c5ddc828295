/*
 * Builds the rows of a dialog that chooses which entity properties to copy into a style. Each
 * writable entity property outside a fixed exclusion list becomes a row pairing the style's
 * current value with the entity's value. A row starts selected when the style has a writable,
 * browsable property with that name. Entities with material layers also get a material row at the
 * top. With a null entity the list is empty; otherwise style must not be null.
 */
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Services;
using Pelvira.Wpf.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Pelvira.Architecture.ViewModels
{
#pragma warning disable 618
    internal class SelectPropertiesViewModel : ViewModelBase
    {
        private readonly List<PropertySelectorViewModel> _objectProperties;

        internal SelectPropertiesViewModel(DatabaseServices.McDbEntity dbEntity, StyleNode style)
        {
            // Rows are built once here; Properties returns this same list.
            _objectProperties = PopulateModelProperties(dbEntity, style);
        }

        public IEnumerable<PropertySelectorViewModel> Properties
        {
            get { return _objectProperties; }
        }

        public virtual string Caption
        {
            get { return Resources.ARSelectStylePropertiesDialogCaption; }
        }

        private List<PropertySelectorViewModel> PopulateModelProperties(DatabaseServices.McDbEntity dbEntity, StyleNode style)
        {
            var result = new List<PropertySelectorViewModel>();

            if (dbEntity != null)
            {
                // The category's adapter supplies the raw entity value for each row, separately
                // from the display text read from the property itself.
                ArchNodeBaseProjectAdapter adapter = ArchitectAdapter.GetProjectAdapter(style.Category);

                // Only writable, browsable style properties count for pre-selection and for the
                // current value.
                var nonReadonlyStyleProperties = style.StyleProperties.Where(p => !p.IsReadOnly && p.IsBrowsable).ToArray();

                foreach (McProperty entityProperty in dbEntity.ObjectProperties.GetProps())
                {
                    string propertyName = entityProperty.Name;

                    // Skips read-only properties, the listed identity, placement and scale names,
                    // and the position properties of this style's category.
                    if (entityProperty.IsReadOnly ||
                        propertyName == "ObjectID" ||
                        propertyName == "ObjectGUID" ||
                        propertyName == "ZOrder" ||
                        propertyName == "sDesignation" ||
                        propertyName == "sPosition" ||
                        propertyName == "sFloor" ||
                        propertyName == "Floor" ||
                        propertyName == "Scale" ||
                        propertyName == "DimScale" ||
                        propertyName == "CutAcElements" ||
                        propertyName == "Template" ||
                        propertyName == "rHfloor" ||
                        PrjToPTPropMap.IsPositionProperty(style.Category, propertyName))
                    {
                        continue;
                    }

                    object rawInstanceValue = entityProperty.GetValue();
                    string instanceValueText = null;
                    if (rawInstanceValue != null)
                        instanceValueText = rawInstanceValue.ToString();

                    object value = adapter.GetEntityProperty(new DbEntityArchAdapter(dbEntity), propertyName);

                    // cast enums to int to show the value, not the enum's description
                    if (value is Enum && Enum.GetUnderlyingType(value.GetType()) == typeof(int))
                        value = (int) value;

                    object rawStyleValue = null;
                    string styleValueText = null;
                    // With no matching style property, the current raw value and its text both
                    // stay null.
                    StyleProperty styleProperty = nonReadonlyStyleProperties.FirstOrDefault(p => p.Name == propertyName);
                    if (styleProperty != null)
                    {
                        rawStyleValue = styleProperty.GetValue();

                        // Strings are used as they are, other values go through the property's
                        // TypeConverter when it can produce a string, and ToString is used
                        // otherwise.
                        if (rawStyleValue is string)
                        {
                            styleValueText = (string) rawStyleValue;
                        }
                        else if (rawStyleValue != null)
                        {
                            TypeConverter converter = styleProperty.Converter;
                            if (converter != null && converter.CanConvertTo(typeof (string)))
                                styleValueText = (string) converter.ConvertTo(rawStyleValue, typeof (string));
                            else
                                styleValueText = rawStyleValue.ToString();
                        }
                        else
                        {
                            styleValueText = null;
                        }
                    }

                    var propertySelector = new PropertySelectorViewModel(rawStyleValue, value)
                    {
                        Name = propertyName,
                        DisplayName = entityProperty.DisplayName,
                        IsSelected = nonReadonlyStyleProperties.Any(p => p.Name == propertyName),
                        CurrentValueString = styleValueText,
                        NewValueString = instanceValueText
                    };

                    result.Add(propertySelector);
                }

                {
                    // Only entities implementing IMaterialLayersObject get the material row.
                    var materialLayersEntity = dbEntity.Entity as IMaterialLayersObject;
                    if (materialLayersEntity != null)
                    {
                        {
                            PropertySelectorViewModel propertySelector = null;

                            // The layers stored in the given style, or null when it has none.
                            var currentValue = GetProjectMaterialsOf(style);

                            // The new value first comes from the style of the storey node the
                            // entity is activated under; a null transaction or missing layers
                            // leave propertySelector null.
                            using (var tr = RepositoryTransaction.Begin())
                                if (tr != null)
                                {
                                    var redefinedStyle = GetEntityStyle(dbEntity, tr);
                                    var newValue = GetProjectMaterialsOf(redefinedStyle);
                                    
                                    if (newValue != null)
                                    {
                                        propertySelector = new PropertySelectorViewModel(currentValue, newValue);
                                    }
                                }

                            // Falls back to the entity's own materials, named by
                            // GenerateMaterialCollectionName, or to an empty collection when it
                            // has none.
                            if (propertySelector == null)
                            {
                                IMaterialLayerCollectionNode newValue;
                                if (materialLayersEntity.Materials != null && materialLayersEntity.Materials.Any())
                                    newValue = new PocoMaterialLayerCollection(materialLayersEntity.Materials,
                                        ARRoot.GenerateMaterialCollectionName(materialLayersEntity.Materials));
                                else
                                    newValue = new EmptyMaterialLayerColleciton();

                                propertySelector = new PropertySelectorViewModel(currentValue, newValue);
                            }

                            propertySelector.Name = "material_layers_id";
                            propertySelector.DisplayName = Resources.ObjectMaterialsProperty_DisplayName;
                            propertySelector.IsSelected = nonReadonlyStyleProperties.Any(p => p.Name == "material_layers_id");

                            // Inserted at index 0 so the material row comes before all other
                            // properties.
                            result.Insert(0, propertySelector);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null for a null style or one without material_layers_id; any other value type
        /// makes the cast throw.
        /// </summary>
        private static IMaterialLayerCollectionNode GetProjectMaterialsOf(StyleNode style)
        {
            if (style != null && style.StyleProperties.Has("material_layers_id"))
                return (IMaterialLayerCollectionNode) style.StyleProperties.GetProperty("material_layers_id").GetValue();

            return null;
        }

        /// <summary>
        /// Null when the activated node is not a StoreyObjectNode.
        /// </summary>
        private static StyleNode GetEntityStyle(DatabaseServices.McDbEntity dbEntity, RepositoryTransaction tr)
        {
            var storeyNode = tr.GetActivatedNodeOf(dbEntity) as StoreyObjectNode;

            if (storeyNode == null)
                return null;

            return storeyNode.Style;
        }
    }
#pragma warning restore 618
}
