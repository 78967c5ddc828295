/*
 * Builds a type descriptor that exposes only the properties shared by every object in a
 * multi-selection. The constructor collects each object's property descriptors and keeps each
 * property of the first object whose name and type appear in all the collections. It wraps the
 * matches in one SelectedObjectsPropertyDescriptor per property, and GetProperties then returns
 * that fixed collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Pelvira.Wpf.Controls.PropertyGrid
{
	public class SelectedObjectsTypeDescriptor : CustomTypeDescriptor
	{
		PropertyDescriptorCollection m_PropertiesCollection;

		/// <summary>
		/// Конструктор. Производит определение общих свойств объектов в коллекции
		/// </summary>
		/// <param name="objects">Массив определяемых объектов</param>
		public SelectedObjectsTypeDescriptor(object[] objects)
		{
			// With null or fewer than two objects nothing is built, so both GetProperties
			// overloads return null.
			if (objects != null && objects.Count() > 1)
			{
				PropertyDescriptorCollection[] pdcArray = new PropertyDescriptorCollection[objects.Length];
				for (int i = 0; i < objects.Length; i++)
				{
					TypeConverter tc = TypeDescriptor.GetConverter(objects[i]);
					// A converter that supplies properties takes priority; otherwise the object's
					// own ICustomTypeDescriptor is used, and failing that, the descriptors of its
					// runtime type.
					if (tc == null || !tc.GetPropertiesSupported())
					{
						if (objects[i] is ICustomTypeDescriptor)
						{
							pdcArray[i] = ((ICustomTypeDescriptor)objects[i]).GetProperties();
						}
						else
						{
							pdcArray[i] = TypeDescriptor.GetProperties(objects[i].GetType());
						}
					}
					else
					{
						pdcArray[i] = tc.GetProperties(objects[i]);
					}
				}

				if (pdcArray.Count() > 1)
				{
					List<SelectedObjectsPropertyDescriptor> analogPropertiesList = new List<SelectedObjectsPropertyDescriptor>();

					PropertyDescriptorCollection pdcFirst = pdcArray[0];

					// The first object's property order sets the order of the result; for example,
					// if every object has Width and Height of type double but only the first has
					// Text, the result holds Width and Height.
					for (int i = 0; i < pdcFirst.Count; i++)
					{
						PropertyDescriptor propFirstCollection = pdcFirst[i];
						List<PropertyDescriptor> analogProperties = new List<PropertyDescriptor>();
						if (IsPropertyCommon(propFirstCollection, pdcArray, ref analogProperties))
						{
							analogPropertiesList.Add(new SelectedObjectsPropertyDescriptor(propFirstCollection.Name, analogProperties, objects));
						}
					}

					this.m_PropertiesCollection = new PropertyDescriptorCollection(analogPropertiesList.ToArray());
				}
			}
		}

		public override PropertyDescriptorCollection GetProperties()
		{
			return GetProperties(null);
		}

		/// <summary>
		/// The attributes filter is not applied; the same prebuilt collection is returned for any
		/// argument.
		/// </summary>
		public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			return m_PropertiesCollection;
		}

		/// <summary>
		/// Проверка, имеются ли во всех других коллекциях свойство с таким же именем и типом
		/// </summary>
		/// <param name="property">Определяемое свойство</param>
		/// <param name="pdcArray">Массив, проверяемых коллекций</param>
		/// <param name="analogProperties">Массив найденных аналогичных свойств</param>
		private bool IsPropertyCommon(PropertyDescriptor property, PropertyDescriptorCollection[] pdcArray, ref List<PropertyDescriptor> analogProperties)
		{
			if(property != null && pdcArray != null)
			{
				int count=0;
				// The scan includes the first collection too, so a successful match list holds one
				// descriptor per object, in object order; only the first match in each collection
				// counts.
				for (int i = 0; i < pdcArray.Count(); i++)
				{
					PropertyDescriptorCollection pdc = pdcArray[i];
					for (int j = 0; j < pdc.Count; j++)
					{
						PropertyDescriptor innerProperty = pdc[j];
						if ((innerProperty.PropertyType == property.PropertyType) && (innerProperty.Name == property.Name))
						{
							analogProperties.Add(innerProperty);
							count++;
							break;
						}
					}
				}

				if (count == pdcArray.Count())
					return true;
			}

			analogProperties.Clear();
			return false;
		}
	}
}
