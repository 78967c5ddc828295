/*
 * Gives a property grid a chosen view of a McProperties object, along with editors and converters
 * for its values. McPropertySrcWrapper acts as the type descriptor: SetSource builds a descriptor
 * list from the source's properties and orders it by the filter. It drops properties outside
 * PropertyFilter, hidden ones and those with null values. GetProperties then returns that list and
 * GetPropertyOwner returns the source, so the grid reads and writes values there. The list is a
 * snapshot, so UpdatePropSrc must run again after the source changes. DropFilterEditor offers a
 * fixed set of objects in a drop-down list, and the converters turn booleans and doubles into
 * display strings and back.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Globalization;

namespace Pelvira.Controls
{
    public class McPropertySrcWrapper : ICustomTypeDescriptor, System.IDisposable
    {
        public Func<McProperty, UITypeEditor> OnGetEditor;
        public McProperties m_propSrc = null;
        /// <summary>
        /// Names of the properties to show, in display order. When the list is empty, every
        /// browsable property with a value is shown, in the source's order.
        /// </summary>
        public List<string> PropertyFilter = new List<string>();
        public PropertyDescriptorCollection m_FullPropertyDescriptors = new PropertyDescriptorCollection(null);
        /// <summary>
        /// Distinct categories of the shown properties, rebuilt on every SetSource and exposed as
        /// CategoryCount.
        /// </summary>
        private HashSet<string> m_Categories = new HashSet<string>();

        public McPropertySrcWrapper() : base()
        { }
        /// <summary>
        /// The finalizer and Dispose only drop the reference to the source; no other resource is
        /// released.
        /// </summary>
        ~McPropertySrcWrapper()
        {
            if (m_propSrc != null)
                m_propSrc = null;
        }
        public void Dispose()
        {
            if (m_propSrc != null)
                m_propSrc = null;
            GC.SuppressFinalize(this);
        }
        public int CategoryCount { get { return m_Categories.Count; } }
        /// <summary>
        /// Clears the shown properties and the stored source, then rebuilds from ObjectProperties
        /// when the source is not null.
        /// </summary>
        public void SetSource(Pelvira.McPropertySource pSource)
        {
            m_FullPropertyDescriptors.Clear();
            m_propSrc = null;
            if (pSource == null)
                return;
            SetSource(pSource.ObjectProperties);
        }
        public void SetSource(Pelvira.McProperties pSource)
        {
            SetSource(pSource, null);
        }

        /// <summary>
        /// A null source leaves both lists empty, so the grid shows no properties.
        /// </summary>
        public void SetSource(Pelvira.McProperties pSource, IEnumerable<Attribute> attributes)
        {
            m_FullPropertyDescriptors.Clear();
            m_Categories.Clear();
            if (pSource == null)
                return; // прятать редактор, когда нет объекта 
            m_propSrc = pSource; 
            
            List<Pelvira.McProperty> lstProp = pSource.GetProps();
            foreach (Pelvira.McProperty property in lstProp)
            {
                // фильтруем свойства для отображения
                if (PropertyFilter.Count > 0)
                    if (PropertyFilter.IndexOf(property.Name) < 0)
                        continue;

                // информация не показывается, когда аттрибут Browsable = false или свойство не имеет значения
                if (!property.IsBrowsable || property.GetValue() == null)
                    continue;
                
                // Double properties get MCPropertyTypeConverter2, so the grid shows them rounded
                // to two decimals and parses typed text in the current culture.
                if(property.PropertyType == typeof(double))
                {
                    property.AddAttribute(new TypeConverterAttribute(typeof(MCPropertyTypeConverter2)));
                }

                m_Categories.Add(property.Category);
                m_FullPropertyDescriptors.Add(property);
            }
            // сортируем свойства по порядку сформированному из фильтра
            if (PropertyFilter.Count > 0)
                m_FullPropertyDescriptors = m_FullPropertyDescriptors.Sort(PropertyFilter.ToArray());
        }
        /// <summary>
        /// Rebuilds from the current source, for example so that a property whose value was null
        /// and is now set becomes visible.
        /// </summary>
        public void UpdatePropSrc()
        {
            SetSource(m_propSrc, null);
        }
        public TypeConverter GetConverter()
        { return TypeDescriptor.GetConverter(this, true); }
        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        { return TypeDescriptor.GetEvents(this, attributes, true); }
        public EventDescriptorCollection GetEvents()
        { return TypeDescriptor.GetEvents(this, true); }
        public string GetComponentName()
        { return TypeDescriptor.GetComponentName(m_propSrc, true); }
        /// <summary>
        /// Every descriptor is evaluated against the wrapped source, not against the wrapper.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        { return m_propSrc; }
        public AttributeCollection GetAttributes()
        { return TypeDescriptor.GetAttributes(this, true); }
        /// <summary>
        /// Ignores the attribute filter and returns the list built by SetSource; the parameterless
        /// overload also ends up here.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        { 
            return m_FullPropertyDescriptors;
        }
        public PropertyDescriptorCollection GetProperties()
        { 
            return GetProperties(new Attribute[] { }); }

        public virtual object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }
        public PropertyDescriptor GetDefaultProperty()
        { return TypeDescriptor.GetDefaultProperty(this, true); }
        public EventDescriptor GetDefaultEvent()
        { return TypeDescriptor.GetDefaultEvent(this, true); }
        public string GetClassName()
        { return TypeDescriptor.GetClassName(this, true); }
    }
    /// <summary>
    /// Presents itself as a modal editor but returns the incoming value in every case.
    /// </summary>
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class DbFilterEditor : UITypeEditor
    {
        public DbFilterEditor() : base() { }
        // Indicate that this editor will display a modal dialog box.
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
        public object EditValue(IServiceProvider provider, object value)
        { return value; }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (value.GetType() != typeof(double) && 
                value.GetType() != typeof(float) &&
                value.GetType() != typeof(int)
                )
                return value;

            return value;
        }
    }
    /// <summary>
    /// Drop-down editor offering the objects given at construction, with sItem as the result when
    /// nothing is picked.
    /// </summary>
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class DropFilterEditor : UITypeEditor
    {
        private object[] objs;
        private object selItem;
        /// <summary>
        /// Kept so that the click handler can close the drop-down opened by EditValue.
        /// </summary>
        IWindowsFormsEditorService editor;
        public DropFilterEditor(object[] objects, object sItem) : base() 
        {
            objs = objects;
            selItem = sItem;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }
        public object EditValue(IServiceProvider provider, object value)
        { return value; }

        private void ValueChanged(object sender, EventArgs e)
        {
            if (editor != null)
                editor.CloseDropDown();
        }

        /// <summary>
        /// Without an editor service the value comes back unchanged, and with no objects the result
        /// is null. Otherwise a borderless list box holding every object is shown in the drop-down,
        /// and a mouse click closes it. The selected item is returned, or selItem when none is
        /// selected.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService wes = (IWindowsFormsEditorService)provider.GetService(
                    typeof(IWindowsFormsEditorService));
            editor = wes;
            if (wes != null)
            {
                if (objs == null)
                    return null;
                ListBox listBox = new ListBox();
                listBox.BorderStyle = BorderStyle.None;
                foreach (object obj in objs)
                {
                    listBox.Items.Add(obj);
                }
                listBox.MouseClick += new MouseEventHandler(ValueChanged);
                wes.DropDownControl(listBox);
                if (listBox.SelectedItem == null) return selItem;
                return listBox.SelectedItem;
            }
            return value;
        }
    }
    /// <summary>
    /// Maps false and true to two display words and back. ConvertTo expects a bool whatever the
    /// destination type. ConvertFrom yields true only for the exact word for true, and any other
    /// string gives false.
    /// </summary>
    class BooleanTypeConverter : BooleanConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
        {
            if (!(bool)value)
            {
                return "Нет";
            }
            else
            {
                return "Да";
            }
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return (((string)value) == "Да");
        }
    }
    /// <summary>
    /// Double converter attached by McPropertySrcWrapper. Strings are trimmed and parsed in the
    /// current culture, and invalid text throws FormatException. Doubles become text rounded to two
    /// places in the general format, so 3.14159 shows as 3.14.
    /// </summary>
    class MCPropertyTypeConverter2 : TypeConverter
    {
        public MCPropertyTypeConverter2() : base() 
        {
        }
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(String) || base.CanConvertFrom(context, sourceType);
        }
        public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
        {
            if (value is String)
                return Double.Parse(((String)value).Trim(), CultureInfo.CurrentCulture);
            return base.ConvertFrom(context, culture, value);
        }
        public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType)
        {
            if (destinationType == typeof(String) && value is double)
            {
                return Math.Round((double)value, 2).ToString("G");
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }


}
