/*
 * Supplies a sample object for a property grid: three settable properties grouped under the
 * ReadWrite category, and three getter-only properties returning fixed values under ReadOnly, so a
 * grid shows two groups with editable and non-editable rows.
 */
using System.ComponentModel;

namespace Pelvira.Architecture.Controls
{
     class PropertyGridSource
    {
         public PropertyGridSource()
        {
            StringProperty1 = "asdfasdf";
        }

        [Category("ReadWrite")]
        public string StringProperty1 { get; set; }

        [Category("ReadWrite")]
        public bool BoolProperty { get; set; }

        /// <summary>
        /// The backing field starts the grid with a nonzero value instead of the default 0.
        /// </summary>
        private double _doubleProperty = 3.35163;

        [Category("ReadWrite")]
        public double DoubleProperty
        {
            get { return _doubleProperty; }
            set { _doubleProperty = value; }
        }

        [Category("ReadOnly")]
        public bool BoolReadOnlyProperty
        {
            get { return true; }
        }

        [Category("ReadOnly")]
        public string StringProperty2
        {
            get { return "ReadOnly"; }
        }

        [Category("ReadOnly")]
        public double DoubleReadOnlyProperty
        {
            get { return 0.3518546; }
        }
    }
}
