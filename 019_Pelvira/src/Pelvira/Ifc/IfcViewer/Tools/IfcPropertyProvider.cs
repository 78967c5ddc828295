/*
 * Flattens an IFC object's attributes and property sets into a single array of IfcProperty values.
 * ProvideFrom gathers attributes when IncludeAttributes is on, which it is not by default, and
 * property sets when IncludeProperties is on, which it is by default. Properties pass through
 * GetProperties, which walks composite properties recursively, and GenerateProperty, which merges
 * name and unit. A null object yields an empty array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.Bim;
using Pelvira.Ifc.IfcViewer.Tools;
using LorreVan;
using LorreVan.IfcAccess;
using Xbim.Common;

namespace Pelvira.Ifc.IfcViewer.Tools
{
    using JProp = Pelvira.Bim.IfcProperty;

    internal class IfcPropertyProvider : IIfcPropertyProvider
    {
        private const string NameWithUnitFormat = "{0}, {1}";

        /// <summary>
        /// Attributes whose names appear here, matched exactly, are left out; callers fill the list
        /// through IgnoredAttributes.
        /// </summary>
        private readonly List<string> _ignoredIfcAttributeNames = new System.Collections.Generic.List<string>();

        public IfcPropertyProvider()
        {
            IncludeProperties = true;
        }

        public bool IncludeProperties { get; set; }

        public bool IncludeAttributes { get; set; }

        public List<string> IgnoredAttributes
        {
            get { return _ignoredIfcAttributeNames; }
        }

        public static string AttributeCategoryName
        {
            get { return String.Empty; }
        }

        public IEnumerable<JProp> ProvideFrom(BaseObject ifcObject)
        {
            var result = new List<JProp>();

            if (ifcObject != null)
            {
                if (IncludeAttributes)
                {
                    foreach (var attribute in new IfcAttributeCollection(ifcObject))
                    {
                        if (!_ignoredIfcAttributeNames.Contains(attribute.Name))
                        {
                            // Attributes use the empty category and index -1, the same index a
                            // property set gets when its name is unique.
                            result.Add(GenerateProperty(
                                attribute.Name,
                                attribute.Unit != null ? attribute.Unit.ToString() : null,
                                AttributeCategoryName,
                                -1,
                                attribute.Value,
                                NameWithUnitFormat));
                        }
                    }
                }

                if (IncludeProperties)
                {
                    // Sets are grouped by name so that sets sharing a name can be told apart by
                    // index.
                    var psGroups = new AbstractPropertySetCollection(ifcObject, true).GroupBy(ps => ps.Name);
                    foreach (var psGroup in psGroups)
                    {
                        // A unique set name gets index -1; repeated names are numbered from 0 in
                        // order, so two sets named Pset_A get 0 and 1 while a lone Pset_B keeps
                        // -1.
                        int psIndex = psGroup.Count() == 1 ? -1 : 0;
                        foreach (var ps in psGroup)
                        {
                            foreach (var p in ps)
                                result.AddRange(GetProperties(p, ps.Name, psIndex));

                            psIndex++;
                        }
                    }
                }


            }

            return result.ToArray();
        }

        private IEnumerable<JProp> GetProperties(AbstractProperty property, string propertySetName, int propertySetIndex)
        {
            return GetProperties(property, propertySetName, propertySetIndex, string.Empty);
        }

        private IEnumerable<JProp> GetProperties(AbstractProperty property, string propertySetName, int propertySetIndex, string namePrefix)
        {
            var result = new List<JProp>();
            if (property is SimpleProperty)
            {
                var sp = property as SimpleProperty;

                result.Add(
                    GenerateProperty(
                        namePrefix + sp.Name,
                        sp.Unit != null ? sp.Unit.ToString() : null,
                        propertySetName,
                        propertySetIndex,
                        sp.Value != null ? sp.Value.Value : null,
                        NameWithUnitFormat)
                    );
            }
            else if (property is CompositeProperty)
            {
                var cp = property as CompositeProperty;
                foreach (var nestedProperty in cp.NestedPropertySet)
                    result.AddRange(GetProperties(nestedProperty, propertySetName, propertySetIndex, (namePrefix + cp.Name + ".")));

            }
            return result;
        }

        private JProp GenerateProperty(
            string name,
            string unitString,
            string category,
            int categoryIndex,
            object value,
            string nameWithUnitFormat)
        {
            // Entity references are turned into their string form rather than passed on as model
            // objects.
            value = value is IPersistEntity
                ? value.ToString()
                : value;

            // форматирование названия с единицами измерения
            string combinedName = name;
            if (!String.IsNullOrEmpty(unitString))
            {
                // A null or empty unit leaves the name alone; otherwise Width with mm gives
                // "Width, mm".
                combinedName = String.Format(nameWithUnitFormat, name, unitString);
            }

            return new JProp(combinedName, category, categoryIndex, value);
        }
    }
}
