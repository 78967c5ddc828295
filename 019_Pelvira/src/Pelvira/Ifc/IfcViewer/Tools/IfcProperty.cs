/*
 * Record of one IFC property: its name, its property-set name, the set's index and its value. An
 * index of -1 marks a uniquely named set, and only other indices are shown after the set name.
 */
using System.Xml.Serialization;

namespace Pelvira.Ifc.IfcViewer.Tools
{
    /// <summary>
    /// An immutable raw IFC property.
    /// </summary>
    public class IfcProperty
    {
        public IfcProperty(string name, string category, object value)
            :this(name, category, -1, value)
        {
        }

        public IfcProperty(string name, string category, int categoryIndex, object value)
        {
            Name = name;
            Category = category;
            Value = value;
            CategoryIndex = categoryIndex;
        }

        public string Name { get; private set; }

        public string Category { get; private set; }

        public int CategoryIndex { get; private set; }

        public object Value { get; set; }

        public bool IsFromUniquelyNamedPropertySet => CategoryIndex == -1;

        public override string ToString()
        {
            // Example: Category "Pset", index 2, Name "Width" and Value 5 give "Pset2.Width = 5";
            // with index -1 the result is "Pset.Width = 5".
            return $"{Category}{(IsFromUniquelyNamedPropertySet ? string.Empty : CategoryIndex.ToString())}.{Name} = {Value}";
        }
    }
}
