/*
 * Holds one IFC property as a name, a category and an untyped value, all settable after
 * construction.
 */
namespace Pelvira.Ifc.IfcViewer.Tools
{
    internal class IfcProperty
    {
        public IfcProperty(string name, string category, object value)
        {
            Name = name;
            Category = category;
            Value = value;

        }

        public string Name { get; set; }

        public string Category { get; set; }

        public object Value { get; set; }
    }
}
