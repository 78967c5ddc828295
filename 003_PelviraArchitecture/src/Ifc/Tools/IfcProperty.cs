/*
 * Holds one IFC property value with its name, its property-set category and a category index. An
 * index of -1 marks a property set whose name is unique and needs no index.
 */
namespace Pelvira.Architecture.Ifc.Tools
{
    internal class IfcProperty
    {
        /// <summary>
        /// Supplies -1, the unique-set marker checked by IsFromUniquelyNamedPropertySet.
        /// </summary>
        public IfcProperty(string name, string category, object value)
            : this(name, category, -1, value)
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

        public bool IsFromUniquelyNamedPropertySet { get { return CategoryIndex == -1; } }

        public override string ToString()
        {
            // Category "Pset", index 2, name "A" and value 5 give "Pset2.A = 5"; with index -1 the
            // result is "Pset.A = 5".
            return string.Format("{0}{1}.{2} = {3}", Category, (IsFromUniquelyNamedPropertySet ? string.Empty : CategoryIndex.ToString()), Name, Value);
        }
    }
}
