/*
 * Turns an IFC object into a flat list of named properties, optionally including its direct
 * attributes and its property sets. Attributes are filtered by IgnoredAttributes and placed under
 * one resource-named category with index -1. Property sets become categories by their names.
 * Composite properties are flattened by recursion into dotted names. Every entry passes through
 * GenerateProperty, which appends the unit to the name and turns entity values into strings.
 */
using System.Collections.Generic;
using System.Linq;
using LorreVan;
using LorreVan.IfcAccess;
using Xbim.Common;

namespace Pelvira.Architecture.Ifc.Tools
{
	/// <summary>
	/// Предоставляет свойства объекта
	/// </summary>
	internal class IfcPropertyProvider : IIfcPropertyProvider
	{
		private const string NameWithUnitFormat = "{0}, {1}";

		private readonly List<string> _ignoredAttributes = new List<string>();

		/// <summary>
		/// Инициализирует новый экземпляр класса
		/// </summary>
		public IfcPropertyProvider()
		{
			// Only properties are on by default; IncludeAttributes stays false until a caller sets
			// it.
			IncludeProperties = true;
		}

		/// <summary>
		/// Признак включения свойств объекта
		/// </summary>
		public bool IncludeProperties { get; set; }

		/// <summary>
		/// Признак включения характеристик объекта
		/// </summary>
		public bool IncludeAttributes { get; set; }

		/// <summary>
		/// Список игнорируемых атрибутов
		/// </summary>
		public List<string> IgnoredAttributes
		{
			get { return _ignoredAttributes; }
		}

		/// <summary>
		/// Предоставление свойств для объекта
		/// </summary>
		/// <param name="ifcObject">Объект</param>
		/// <returns>Список свойств</returns>
		public IEnumerable<IfcProperty> ProvideFrom(BaseObject ifcObject)
		{
			var result = new List<IfcProperty>();

			if (ifcObject != null)
			{
				if (IncludeAttributes)
				{
					// Атрибуты объекта
					var attrs = new IfcAttributeCollection(ifcObject);
					foreach (var a in attrs)
					{
						// Names are compared case-sensitively against the list that callers fill
						// through IgnoredAttributes.
						if (_ignoredAttributes.Contains(a.Name))
						{
							continue;
						}

						result.Add(
						GenerateProperty(
							a.Name,
							a.Unit == null ? null : a.Unit.ToString(),
							Pelvira.Architecture.Properties.Resources.
								McIfcEntity_Attributes_PropertyCategoryName,
								-1,
							a.Value,
							NameWithUnitFormat));
					}
				}

				if (IncludeProperties)
				{
					// Свойства объекта
					var pss = new AbstractPropertySetCollection(ifcObject, true);
					var pssGroups = pss.GroupBy(ps => ps.Name);

					foreach (var pssGroup in pssGroups)
					{
						var numberOfPss = pssGroup.Count();
						// Sets that share a name are told apart by index: a lone set gets -1,
						// while two sets both named X get 0 and 1.
						var pssIndex = numberOfPss == 1 ? -1 : 0;

						foreach (var ps in pssGroup)
						{
							foreach (var prop in ps)
							{
								result.AddRange(GetProperties(prop, ps.Name, pssIndex));
							}

							pssIndex++;
						}
					}
				}
			}

			// A null object yields an empty array, not null.
			return result.ToArray();
		}

		private IEnumerable<IfcProperty> GetProperties(
			AbstractProperty property,
			string propertySetName,
			int propertySetIndex)
		{
			return GetProperties(property, propertySetName, propertySetIndex, string.Empty);
		}

		private IEnumerable<IfcProperty> GetProperties(
			AbstractProperty property,
			string propertySetName,
			int propertySetIndex,
			string namePrefix)
		{
			var props = new List<IfcProperty>();

			// Properties that are neither simple nor composite add nothing.
			if (property is SimpleProperty)
			{
				var singleValue = property as SimpleProperty;
				props.Add(
					GenerateProperty(
						namePrefix + singleValue.Name,
						singleValue.Unit == null ? null : singleValue.Unit.ToString(),
						propertySetName,
						propertySetIndex,
						singleValue.Value == null ? null : singleValue.Value.Value,
						NameWithUnitFormat));
			}
			else if (property is CompositeProperty)
			{
				var complexProp = property as CompositeProperty;
				foreach (var internalProp in complexProp.NestedPropertySet)
				{
					// Each nesting level adds its composite name and a dot, so Width inside B
					// inside A becomes A.B.Width.
					props.AddRange(
						GetProperties(
							internalProp,
							propertySetName,
							propertySetIndex,
							namePrefix + complexProp.Name + "."));
				}
			}

			return props;
		}

		private IfcProperty GenerateProperty(
			string name,
			string unitString,
			string category,
			int categoryIndex,
			object value,
			string nameWithUnitFormat)
		{
			// Entity references are stored as their string form; other values pass through
			// unchanged.
			value = value is IPersistEntity ? value.ToString() : value;

			var propName = name;
			if (!string.IsNullOrEmpty(unitString))
			{
				// With a unit, the name becomes, for example, "Width, mm"; a null or empty unit
				// leaves the name as it is.
				propName = string.Format(
					nameWithUnitFormat,
					name,
					unitString);
			}
			return new IfcProperty(propName, category, categoryIndex, value);
		}
	}
}
