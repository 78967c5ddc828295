/*
 * Builds the rows of a dialog for copying an entity's property values into a style. For each
 * entity property that IsPropertyValidForStyle accepts, a row pairs the entity's value with the
 * value of the style's editable property of the same name, shown as text. Rows whose property the
 * style already has start selected. If the entity holds material layers, one extra row comparing
 * layer collections is put first. Rows are built once in the constructor and read through
 * Properties.
 */
using System;
using System.Collections.Generic;

using System.Windows;

using System.Linq;
using System.ComponentModel;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels
{
	internal class SelectPropertiesViewModel : Wpf.ViewModels.ViewModelBase
	{
		/// <summary>
		/// Filled once by the constructor and never rebuilt, so later changes to the entity or
		/// style do not show here.
		/// </summary>
		private readonly List<PropertySelectorViewModel> _objectProperties;

		/// <summary>
		/// A null dbEntity gives an empty list before style is touched. Any other entity needs a
		/// non-null style.
		/// </summary>
		internal SelectPropertiesViewModel(McDbEntity dbEntity, StyleNode style)
		{
			_objectProperties = PopulateModelProperties(dbEntity, style);
		}

		public IEnumerable<PropertySelectorViewModel> Properties => _objectProperties;

		public virtual string Caption => Architecture.Properties.Resources.ARSelectStylePropertiesDialogCaption;

        /// <summary>
        /// Returns false for read-only properties, for the listed names, and for names
        /// PrjToPTPropMap reports as position properties of the category. Any other name passes.
        /// Names are compared exactly, so "floor" would pass while "Floor" is rejected.
        /// </summary>
        public static bool IsPropertyValidForStyle(string propertyName, bool isReadOnly, StyleCategory category)
        {
            if (isReadOnly
            || propertyName == "ObjectID"
            || propertyName == "ObjectGUID"
            || propertyName == "ZOrder" // само значение Z-порядка неправильно сработает при копировании свойств в стиль
            || propertyName == "sDesignation"
            || propertyName == "sPosition"
            || propertyName == "sFloor"
            || propertyName == "Floor" // это для SlabPartition, конкретное значение не содержит ничего полезного
            || propertyName == "Scale" // свойства масштаба на стиль не должны влиять, так как в стиле они просто 1, а в объекте хранят локальное значение
            || propertyName == "DimScale"
            || propertyName == "CutAcElements" // свойство перенесено на уровень AcElement
            || propertyName == "Template" // для колонны свойство это имя блока
            || propertyName == "rHfloor" // для SlabPartition. Высоту копировать не нужно
            || propertyName == "Hatch" // заливку можно скопировать из материалов слоев, а не копировать свойство (чтобы заливка перестала быть спецификой стоек, сначала нужно избавится от свойства Hatch у стиля стойки).
            )
            {
                return false;
            }

            if (PrjToPTPropMap.IsPositionProperty(category, propertyName))
                return false;

            return true;
        }

        private List<PropertySelectorViewModel> PopulateModelProperties(McDbEntity dbEntity, StyleNode style)
		{
			var propList = new List<PropertySelectorViewModel>();
			if (dbEntity is null)
				return propList;

			var adapter = ArchitectureProjectAdapter.GetProductNodeAdapter(style.Category);
			// Only editable, browsable style properties count as matches. A read-only style
			// property of the same name leaves the row unselected with no current value.
			var styleProperties =
				style.StyleProperties
				  .Where(prop => !prop.IsReadOnly && prop.IsBrowsable)
				  .ToArray();

			var objProperties = dbEntity.ObjectProperties.GetProps();
			foreach (McProperty objProp in objProperties)
			{
				{
					var propertyName = objProp.Name;
					if (IsPropertyValidForStyle(propertyName, objProp.IsReadOnly, style.Category))
					{
						var newValue = objProp.GetValue();
						// The row's new value is the entity's own property value as ToString text,
						// or null when that value is null.
						var newValueString = newValue?.ToString();

						// The value object comes from the category's adapter, not from objProp, so
						// it may differ from the text shown in newValueString.
						var currentValue = adapter.GetEntityProperty(dbEntity, propertyName);

						// Int-backed enums are boxed as plain int, so an enum member with value 2
						// becomes int 2. Enums with another underlying type keep their enum type.
						if (currentValue is Enum && Enum.GetUnderlyingType(currentValue.GetType()) == typeof(int))
							currentValue = (int)currentValue;

						object oldValueObj = null;
						string oldValueString = null;

						var existProp = styleProperties.FirstOrDefault(
							prop => prop.Name == propertyName);

						if (existProp is not null)
						{
							// Text for the style value: a string as is, otherwise the property's
							// converter when it can produce a string, otherwise ToString. A null
							// value leaves the text null.
							oldValueObj = existProp.GetValue();

							if (oldValueObj is string)
								oldValueString = (string)oldValueObj;
							else if (oldValueObj is not null)
							{
								var typeConverter = existProp.Converter;
								if (typeConverter is not null && typeConverter.CanConvertTo(typeof(string)))
								{
									oldValueString = (string)typeConverter.ConvertTo(oldValueObj, typeof(string));
								}
								else
								{
									oldValueString = oldValueObj.ToString();
								}
							}
						}

						var currentPropertySelectorModel =
							new PropertySelectorViewModel(oldValueObj, currentValue)
							{
								Name = propertyName,
								DisplayName = objProp.DisplayName,
								IsSelected = styleProperties.Any(prop => prop.Name == propertyName),
								CurrentValueString = oldValueString,
								NewValueString = newValueString,
							};

						propList.Add(currentPropertySelectorModel);
					}
				}
			}

			// The material layers row is built only for entities whose Entity implements
			// IMaterialLayersObject.
			if (dbEntity.Entity is IMaterialLayersObject layerObj)
			{{
                PropertySelectorViewModel propertySelectorViewModel = null;

                var styleMaterialLayers = GetProjectMaterialsOf(style);

                // If Begin returns null, no transaction is used and the fallback below builds the
                // row from the entity's own materials.
                using(var tr = NodeStorageTransaction.Begin(TransactionTypes.Read))
                    if (tr != null)
                    {
                        var entityStyle = GetEntityStyle(dbEntity, tr);
                        var entityMaterialLayers = GetProjectMaterialsOf(entityStyle);

                        // The entity's own style wins when it has a material_layers_id property.
                        // Otherwise the row stays null and the fallback runs.
                        if (entityMaterialLayers != null)
                            propertySelectorViewModel = new(styleMaterialLayers, entityMaterialLayers);
                    }

                if (propertySelectorViewModel is null)
                {
                    IMaterialLayerCollectionNode objectMaterials;
                    // Fallback: wrap the entity's material list under a generated collection name,
                    // or use an empty collection when the list is null or has no items.
                    if (layerObj.Materials is not null && layerObj.Materials.Count > 0)
                        objectMaterials = new Models.PocoMaterialLayerCollection(layerObj.Materials, ARRoot.GenerateMaterialCollectionName(layerObj.Materials));
                    else
                        objectMaterials = new Models.EmptyMaterialLayerColleciton();

                    propertySelectorViewModel = new(styleMaterialLayers, objectMaterials);
                }

                propertySelectorViewModel.Name = "material_layers_id";

                propertySelectorViewModel.DisplayName = Architecture.Properties.Resources.ObjectMaterialsProperty_DisplayName;

                propertySelectorViewModel.IsSelected = styleProperties.Any(prop => prop.Name == "material_layers_id");

                // Inserted at index 0 so the layers row comes before every ordinary property row.
                propList.Insert(0, propertySelectorViewModel);
            }}

            return propList;
		}

		/// <summary>
		/// Returns null for a null style or one without a material_layers_id property.
		/// </summary>
		static IMaterialLayerCollectionNode GetProjectMaterialsOf(StyleNode style)
		{
            if (style is not null && style.StyleProperties.Has("material_layers_id"))
                return (IMaterialLayerCollectionNode)style.StyleProperties.GetProperty("material_layers_id").GetValue();

			return null;
		}

		/// <summary>
		/// Returns null when the activated node is not a ProductNodeBase.
		/// </summary>
		static StyleNode GetEntityStyle(McDbEntity dbEntity, NodeStorageTransaction tr)
        {
			var node = tr.GetActivatedNodeOf(dbEntity) as ProductNodeBase;
			if (node is null)
				return null;

			return node.Style;
        }
	}
}
