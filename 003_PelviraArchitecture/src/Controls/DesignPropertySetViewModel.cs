/*
 * A design-time property set node that holds an arbitrary object, plus a sample object whose
 * properties fall into a "ReadWrite" and a "ReadOnly" category. The node is built with no model
 * node, no tree and no parent, and it takes children directly through Add.
 */
using Pelvira.Architecture.ViewModels;

namespace Pelvira.Architecture.Controls
{
    internal class DesignPropertySetViewModel : PropertySetViewModel
    {
        private readonly object _propertySource;

        public DesignPropertySetViewModel(object propertySource)
            : base(null, null, null)
        {
            // The object is stored as given, and Source returns it unchanged.
            _propertySource = propertySource;
        }

        /// <summary>
        /// This Source has type object and hides the base ICustomTypeDescriptor Source. Code that
        /// holds the instance as a PropertySetViewModel still calls the base getter.
        /// </summary>
        public object Source
        {
            get { return _propertySource; }
        }

        public void Add(ArchTreeNodeViewModel child)
        {
            Items.Add(child);
        }
    }

    /// <summary>
    /// The three getter-only properties return constants, so only the three "ReadWrite" properties
    /// can be changed.
    /// </summary>
    internal class PropertyGridSource
    {
        private double _doubleProperty = 3.35163;

        public PropertyGridSource()
        {
            StringProperty1 = "asdfasdf";
        }

        [System.ComponentModel.Category("ReadWrite")]
        public string StringProperty1 { get; set; }

        [System.ComponentModel.Category("ReadWrite")]
        public bool BoolProperty { get; set; }

        [System.ComponentModel.Category("ReadWrite")]
        public double DoubleProperty
        {
            get { return _doubleProperty; }
            set { _doubleProperty = value; }
        }

        [System.ComponentModel.Category("ReadOnly")]
        public bool BoolReadOnlyProperty
        {
            get { return true; }
        }

        [System.ComponentModel.Category("ReadOnly")]
        public string StringProperty2
        {
            get { return "ReadOnly"; }
        }

        [System.ComponentModel.Category("ReadOnly")]
        public double DoubleReadOnlyProperty
        {
            get { return 0.3518546; }
        }
    }
}
