/*
 * Exposes a System.ComponentModel PropertyDescriptor, together with the object it reads, as an
 * McDynamicProperty, so the property grid sees the descriptor's name, value, flags, converter,
 * editor and standard values. Reads and writes go through the descriptor against the stored
 * context object. The converter and standard-value methods pass a DummyTypeDescriptorContext built
 * from that same object and descriptor. Module1.IsMarshalableValue decides when a value is plain
 * enough for the stock converter to be withheld.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Pelvira;
using Pelvira.Geometry;
using System.Windows.Forms;
using Pelvira.Units;

namespace Pelvira
{
    /// <summary>
    /// Carries the UITypeEditor that McPDProperty.GetEditor finds on the descriptor.
    /// </summary>
    class McPDPropertyEditor : IMcDynamicPropertyEditor
    {
        public System.Drawing.Design.UITypeEditor m_pedit;
        public McPDPropertyEditor(System.Drawing.Design.UITypeEditor pedit)
        {
            m_pedit = pedit;
        }
        public virtual bool EditValue(McDynamicProperty prop, System.Collections.Generic.List<McObjectId> selection, IWin32Window parent)
        { return false; }
    }

    public class McPDProperty:McDynamicProperty
    {
        private System.ComponentModel.PropertyDescriptor m_pd;
        private object m_context;

        /// <summary>
        /// An engine property serves as its own descriptor, and its Source is the object whose
        /// value it reads and writes.
        /// </summary>
        public McPDProperty(McProperty pd)
        {
            m_pd = pd;
            m_context = pd.Source;
        }
        public McPDProperty(System.ComponentModel.PropertyDescriptor pd, object context)
        {
            m_pd = pd;
            m_context = context;
        }

        public override object GetValue() { return m_pd.GetValue(m_context); }
        /// <summary>
        /// Reports success whenever the descriptor's SetValue returns, so any exception it throws
        /// reaches the caller.
        /// </summary>
        public override bool SetValue(object val) { m_pd.SetValue(m_context, val); return true; }

        override public string Name { get { return m_pd.Name; } }
        public override bool IsBrowsable
        {
            get 
            {
                // Looks for a public, parameterless instance ToString on the property type,
                // inherited ones included; if the only one found is object's, the type has no text
                // form of its own and the property is hidden whatever the descriptor says.
                System.Reflection.MethodInfo mi = m_pd.PropertyType
                    .GetMethod("ToString", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.FlattenHierarchy, null, System.Type.EmptyTypes, null);
                if (mi == null || mi.DeclaringType == typeof(object))
                    return false;
                return m_pd.IsBrowsable; 
            }
        }
        public override bool IsReadOnly { get { return m_pd.IsReadOnly; } }

        public override ExAttributesProperties ExtendedAtributes
        {
            get 
            {
                // The flags would come from 020's ExtendedPropertyAttribute, which is not built
                // here (it is written against other units enums): the base class's defaults apply.
                return base.ExtendedAtributes;
            }
        }
        public override Pelvira.Units.MeasureCategory UnitCategory
        {
            get
            {
                // An engine property (McProperty) tells its own; the attribute of 020 is not built.
                McProperty property = m_pd as McProperty;
                return property != null ? property.UnitCategory : MeasureCategory.Undefined;
            }
        }

        override public string Description { get { return m_pd.Description; } }
        override public string DisplayName { get { return m_pd.DisplayName; } }
        override public string Category { get { return m_pd.Category; } }

        public override System.ComponentModel.TypeConverter Converter
        {
            get 
            {
                System.ComponentModel.TypeConverter td = m_pd.Converter;
                // A converter from a System.ComponentModel namespace, on a non-enum property whose
                // current value is marshalable, is withheld: an int property holding 5 gets null
                // here, so GetStandardValues returns null and GetStandardValueType returns None.
                // Enum properties keep their converter.
                if (td != null && td.GetType().Namespace.Contains("System.ComponentModel")
                    && !m_pd.PropertyType.IsEnum)
                    if (global::Module1.IsMarshalableValue(GetValue()))
                        return null;
                return td;
            }
        }
        public override IMcDynamicPropertyEditor GetEditor()
        {
            // Returns null when the descriptor offers no UITypeEditor.
            System.Drawing.Design.UITypeEditor e = m_pd.GetEditor(typeof(System.Drawing.Design.UITypeEditor)) as System.Drawing.Design.UITypeEditor;
            if (e != null)
                return new McPDPropertyEditor(e);
            return null;
        }
        override public System.Collections.ICollection GetStandardValues()
        {
            System.ComponentModel.TypeConverter c = Converter;
            if (c != null)
            {
                DummyTypeDescriptorContext context = new DummyTypeDescriptorContext(m_context, m_pd);
                return c.GetStandardValues(context);
            }
            return null;
        }
        override public StandardValueTypeEnum GetStandardValueType()
        {
            System.ComponentModel.TypeConverter c = Converter;
            if (c != null)
            {
                DummyTypeDescriptorContext context = new DummyTypeDescriptorContext(m_context, m_pd);
                // Exclusive means only the listed values are allowed and NonExclusive also accepts
                // typed values; a missing converter, or one without standard values, gives None.
                if (c.GetStandardValuesSupported(context))
                    return c.GetStandardValuesExclusive(context) ? StandardValueTypeEnum.Exclusive : StandardValueTypeEnum.NonExclusive;
            }
            return StandardValueTypeEnum.None;
        }
        public override Type PropertyType
        {
            get { return m_pd.PropertyType;}
        }
    }

    /// <summary>The context a converter gets for a property's standard values: the object it reads and the property.</summary>
    internal class DummyTypeDescriptorContext : System.ComponentModel.ITypeDescriptorContext
    {
        private readonly object m_instance;
        private readonly System.ComponentModel.PropertyDescriptor m_pd;

        public DummyTypeDescriptorContext(object instance, System.ComponentModel.PropertyDescriptor pd)
        {
            m_instance = instance;
            m_pd = pd;
        }

        /// <summary>
        /// This context has no container and offers no services, and it lets every change go ahead
        /// without raising notifications.
        /// </summary>
        public System.ComponentModel.IContainer Container { get { return null; } }
        public object Instance { get { return m_instance; } }
        public System.ComponentModel.PropertyDescriptor PropertyDescriptor { get { return m_pd; } }
        public void OnComponentChanged() { }
        public bool OnComponentChanging() { return true; }
        public object GetService(Type serviceType) { return null; }
    }
}

internal partial class Module1
{
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsMarshalableValue(object obj)
	{
		// A null value has no type to check, so it is not marshalable.
		if (obj == null)
		{
			return false;
		}
		TypeCode typeCode = Type.GetTypeCode(obj.GetType());
		if (typeCode == TypeCode.Empty)
		{
			return false;
		}
		if (typeCode != TypeCode.Object)
		{
			// Accepts the type codes Boolean through DateTime, plus String, and rejects DBNull.
			// Because an enum reports its underlying type code, an enum value counts as its
			// integer.
			return typeCode > TypeCode.DBNull && (typeCode <= TypeCode.DateTime || typeCode == TypeCode.String);
		}
		Type type = obj.GetType();
		// A value that is not an array, a generic ICollection<T> or an ICollection passes only if
		// it is an McObjectId, Point3d or Vector3d.
		if (!type.IsArray && !(type.IsGenericType && Array.Exists(type.GetInterfaces(), i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>))) && !typeof(ICollection).IsAssignableFrom(type))
		{
			if (type == typeof(McObjectId))
			{
				return true;
			}
			if (type == typeof(Point3d))
			{
				return true;
			}
			return type == typeof(Vector3d);
		}
		Type elementType = null;
		if (type.IsGenericType)
		{
			// Only the first generic argument is checked: List<double> gives double, and
			// Dictionary<string, int> gives string.
			Type[] genericArguments = type.GetGenericArguments();
			if (0 < genericArguments.Length)
			{
				elementType = genericArguments[0];
			}
		}
		else if (type.IsArray)
		{
			elementType = type.GetElementType();
		}
		else
		{
			ICollection collection = obj as ICollection;
			if (collection != null)
			{
				// A non-generic collection takes its element type from its first item. ToArray
				// with that type throws if a later item cannot be stored as it, so a mixed
				// collection raises an exception instead of returning. An empty collection leaves
				// the element type null, which gives false.
				ArrayList items = new ArrayList(collection);
				if (0 < items.Count)
				{
					elementType = items[0].GetType();
					items.ToArray(elementType);
				}
			}
		}
		// Enum elements are accepted, and a null element type fails this test.
		if (typeof(Enum).IsAssignableFrom(elementType))
		{
			return true;
		}
		if (elementType != null)
		{
			TypeCode elementCode = Type.GetTypeCode(elementType);
			if (elementCode == TypeCode.Empty)
			{
				return false;
			}
			// Applies the same type-code range as for single values, so an int[] or List<string>
			// passes and a List<McObjectId> does not.
			return elementCode > TypeCode.DBNull && (elementCode <= TypeCode.DateTime || elementCode == TypeCode.String);
		}
		return false;
	}
}
