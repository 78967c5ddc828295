/*
 * Holds one named property with its category, the index of that category among sets sharing a
 * name, and a value of any type. The two shorter constructors set the index to -1, which is what
 * IsFromUniquelyNamedPropertySet tests. Only the four-argument constructor or the CategoryIndex
 * setter can mark a property as belonging to one of several same-named sets. ToString joins the
 * parts for display.
 */
using System;
using System.Runtime.InteropServices;

namespace Pelvira.Bim
{
    public class IfcProperty
    {
        string _Name;
        string _Category;
        int _CategoryIndex;
        object _Value;

        public IfcProperty(string name, object value)
        {
            _Name = name;
            // The category is empty rather than null, so ToString prints nothing before the index.
            _Category = "";
            _Value = value;
            _CategoryIndex = -1;
        }

        public IfcProperty(string name, string category, object value)
        {
            _Name = name;
            _Category = category;
            _Value = value;
            _CategoryIndex = -1;
        }

        public IfcProperty(string name, string category, int categoryIndex, object value)
        {
            _Name = name;
            _Category = category;
            _Value = value;
            _CategoryIndex = categoryIndex;
        }

        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }
        public string Category
        {
            get
            {
                return _Category;
            }
            set
            {
                _Category = value;
            }
        }
        
        public int CategoryIndex
        {
            get
            {
                return _CategoryIndex;
            }
            set
            {
                _CategoryIndex = value;
            }
        }

        public object Value {
            get
            {
                return _Value;
            }
            set
            {
                _Value = value;
            }
        }

        public bool IsFromUniquelyNamedPropertySet
        {
            // The U1 attribute marshals the result as a one-byte bool.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return _CategoryIndex == -1;
            }
        }

        /// <summary>
        /// Category Pset, index 2, name Width and value 300 give "Pset2.Width = 300". With index -1
        /// the same property gives "Pset.Width = 300".
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}{1}.{2} = {3}", _Category,
                IsFromUniquelyNamedPropertySet ? String.Empty : _CategoryIndex.ToString(), _Name, _Value);
        }
    }
}
