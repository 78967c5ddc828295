using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelvira
{
    /// <summary>
    /// Base model for one editable value shown in the property grid; subclasses supply the value,
    /// its name and its type, and every other member has a neutral default.
    /// </summary>
    [global::System.Serializable()]
    abstract public class McDynamicProperty
    {
        abstract public object GetValue();
        virtual public bool IsBrowsable { get { return true; } }
        virtual public bool IsReadOnly { get { return false; } }
        /// <summary>
        /// Returns false by default, so a property that does not override this reports that the
        /// write was refused.
        /// </summary>
        virtual public bool SetValue(object val) { return false; }

        virtual public ExAttributesProperties ExtendedAtributes { get { return ExAttributesProperties.None; } }
        virtual public Pelvira.Units.MeasureCategory UnitCategory { get { return Pelvira.Units.MeasureCategory.Undefined; } }
        virtual public Pelvira.Units.Name UnitName { get { return Pelvira.Units.Name.Undefined; } }

        virtual public string Description { get { return string.Empty; } }
        virtual public string DisplayName { get { return string.Empty; } }
        abstract public string Name { get; }
        virtual public string Category { get { return string.Empty; } }

        virtual public System.ComponentModel.TypeConverter Converter { get { return null; } }
        virtual public IMcDynamicPropertyEditor GetEditor() { return null; }

        virtual public System.Collections.ICollection GetStandardValues() { return null; }
        virtual public StandardValueTypeEnum GetStandardValueType() { return StandardValueTypeEnum.None; }

        /// <summary>
        /// Answers whether a property offers a list of choices and whether the user is limited to
        /// that list.
        /// </summary>
        public enum StandardValueTypeEnum
        {
            None = 1,
            Exclusive = 2,
            NonExclusive = 3
        }

        abstract public Type PropertyType { get; }
    }

    /// <summary>
    /// An object that shows its own properties in the property grid (008's objects, the solid
    /// bodies): the properties it has, and whether they are the only ones shown.
    /// </summary>
    public interface IMcDynamicProperties
    {
        ICollection<McDynamicProperty> GetProperties(out bool exclusive);

        McDynamicProperty GetProperty(string name);
    }

    /// <summary>The editor of a property that opens its own dialog; false when the value was not changed.</summary>
    public interface IMcDynamicPropertyEditor
    {
        bool EditValue(McDynamicProperty prop, List<McObjectId> selection, IWin32Window parent);
    }
}
