using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using Pelvira;
using Pelvira.Runtime;

namespace Pelvira
{
    /// <summary>
    /// Описание свойств объекта
    /// </summary>
    public partial class McProperty : PropertyDescriptor 
    {
        /// <summary>
        /// Источник свойств
        /// </summary>
        internal McProperties m_src;

        /// <summary>
        /// Тип элемента упраления
        /// </summary>
        internal int m_ctrlType;
        /// <summary>
        /// Значение свойства
        /// </summary>
        internal object m_val;
        /// <summary>
        /// Set to false in the constructor and not read by any member shown here.
        /// </summary>
        internal bool bInited;

        /// <summary>
        /// Shared empty array used for the base constructor, so a new descriptor starts with no
        /// attributes.
        /// </summary>
        internal static readonly Attribute[] Empty = new Attribute[0];

        /// <summary>
        /// Конвертер
        /// </summary>
        public override TypeConverter	Converter	
        { 
            get
            {
                // A new converter is built on each call. If a TypeConverterAttribute names a type
                // that loads and derives from TypeConverter, that converter becomes the base;
                // otherwise the base is null and the wrapper falls back to its own logic.
                TypeConverterAttribute attrib = Attributes[typeof(TypeConverterAttribute)] as TypeConverterAttribute;
                TypeConverter tcOrig = null;
                if (attrib != null && attrib.ConverterTypeName != null && attrib.ConverterTypeName.Length > 0)
                {
                    Type type = GetTypeFromName(attrib.ConverterTypeName);
                    if (type != null && typeof(TypeConverter).IsAssignableFrom(type))
                    {
                        tcOrig = CreateInstance(type) as TypeConverter;
                    }
                }
                return new McPropertyTypeConverter(this, tcOrig);
            }
        }

        /// <summary>
        /// Конструктор описателя
        /// </summary>
        /// <param name="name">Имя свойства</param>
        /// <param name="src">Назначение</param>
        internal McProperty(string name, McProperties src) : base(name, McProperty.Empty)
        {
            m_src = src;
            bInited = false;
        }

        public override Type		ComponentType			
        { 
            // Reports the type of the source object, not McProperties; throws if the group has
            // been disposed, because disposal nulls m_pPtr.
            get { return m_src.m_pPtr.GetType(); }
        }

        /// <summary>
        /// Назначение свойства
        /// </summary>
        public virtual object Source
        {
            get { return m_src.m_pPtr; }
        }

        public override Type		PropertyType			

        { 
            get
            {
                // Reads the value once and caches it in m_val. If the read gives null, it is read
                // again on the next call and the type is reported as string.
                if (m_val == null)
                    m_val = GetValue();
                return m_val == null ? typeof(string) : m_val.GetType(); 
            }
        }

        /// <summary>
        /// Только для чтения
        /// </summary>
        public override bool		IsReadOnly				
        { 
            get
            {
                // Read-only only when ReadOnlyAttribute.Yes is present; the default is writable.
                return  Attributes.Contains(ReadOnlyAttribute.Yes);
            }
        }

        /// <summary>
        /// Добавить еще один аттрибут
        /// </summary>
        /// <param name="attr"></param>
        public virtual void AddAttribute(Attribute attr)
        {
            // A null attribute is rejected with NullReferenceException, not ArgumentNullException.
            if (attr == null)
                throw new NullReferenceException();
            int i;
            // Copies the attributes into an array one longer and assigns it back, so the base
            // descriptor rebuilds its cached Attributes.
            Attribute[] arr = new Attribute[AttributeArray.Length + 1];
            for (i = 0; i < AttributeArray.Length; ++i)
            {
                Attribute a = AttributeArray[i];
                arr[i] = a;
            }
            int n = AttributeArray.Length;
            arr[n] = attr;
            AttributeArray = arr;
        }


        /// <summary>
        /// Values can never be reset or serialized through this descriptor.
        /// </summary>
        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override object GetEditor(Type editorBaseType)
        {
            return base.GetEditor(editorBaseType);
        }

        public override void ResetValue(object component)
        {
            return ;
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        /// <summary>
        /// Получить занчение
        /// </summary>
        /// <returns></returns>
        public virtual object GetValue()
        {
            return GetValue(m_src);
        }

        /// <summary>
        /// Получить значение на указанном назначении.
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        public override object GetValue(object component)
        {
            // A null or foreign component falls back to the owning group, so the grid can pass any
            // component and still reach this property's source.
            if (component == null)
                component = m_src;
            McProperties prop = component as McProperties;
            if (prop == null)
            {
                prop = m_src;
                if (prop == null) return null;
            }
            // Looks the value up by the property name through the group's indexer.
            return prop[this.Name];
        }

        /// <summary>
        /// Задать занчение на данном назначении
        /// </summary>
        public virtual void SetValue(object val)
        {
            SetValue(m_src, val);
        }

        /// <summary>
        /// Задать значение
        /// </summary>
        /// <param name="component"></param>
        /// <param name="val"></param>
        public override void SetValue(object component, object val)
        {
            // Same fallback as GetValue; when there is no source group, the write is silently
            // dropped.
            if (component == null)
                component = m_src;
            McProperties prop;
            prop = component as McProperties;
            if (prop == null)
            {
                prop = m_src;
                if(prop == null) return;
            }
            prop[this.Name] = val;
        }


        /// <summary>
        /// Вернуть коллекцию возможных значений 
        /// </summary>
        /// <returns></returns>
        public virtual ICollection GetStandardValues()
        {
            // This asks for a converter for the property value's type.
            TypeConverter tc = TypeDescriptor.GetConverter(PropertyType);
            return tc.GetStandardValues();
        }

    }	// class McProperty


    /// <summary>
    /// Группа свойств объекта
    /// </summary>
    public partial class McProperties : MarshalByRefObject, ICustomTypeDescriptor, IDisposable, IEnumerable 
    {
        /// <summary>
        /// Тип группы свойств
        /// </summary>
        public enum PropertyType
        {
            /// <summary>
            /// System
            /// </summary>
            System = 4096,
            /// <summary>
            /// Object
            /// </summary>
            Object = 8192,
            /// <summary>
            /// Custom
            /// </summary>
            Custom = 16384,
            /// <summary>
            /// User
            /// </summary>
            User = 262144,
            /// <summary>
            /// Field
            /// </summary>
            Field = 65536,
            /// <summary>
            /// Project
            /// </summary>
            Project = 524288,
            /// <summary>
            /// All the groups together
            /// </summary>
            All = System | Object | Custom | User | Field | Project,
        }

        /// <summary>
        /// Result of the last operation, exposed through result.
        /// </summary>
        internal hresult m_hr;
        /// <summary>
        /// Назначение группы свойств
        /// </summary>
        internal McPropertySource m_pPtr;
        internal mcsPropertyType m_iPropType;
        /// <summary>
        /// Set to true only by Dispose; nothing shown here checks it before use.
        /// </summary>
        internal bool m_Disposed;	// = false
        #region IDispose members

        /// <summary>
        /// The group holds only the source and the kind; the property values stay in the source.
        /// </summary>
        internal McProperties(McPropertySource pSrc, mcsPropertyType iType)
        {
            m_Disposed = false;
            m_pPtr = pSrc;
            m_iPropType = iType;
        }
        /// <summary>
        /// Переопределяемый метод Dispose
        /// </summary>
        /// <param name="disposing"></param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			bool disposing
        )
        {
            // Both paths only detach from the source; the source object itself is not disposed
            // here.
            if (disposing)
            {
                _disposeUnManResource();
            }
            else
            {
                _disposeUnManResource();
            }
        }	// Dispose

        public void Dispose() 
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        void _disposeUnManResource()
        {
            m_pPtr = null;
            m_Disposed = true;
        }


        #endregion // IDispose members

        /// <summary>
        /// Назначение
        /// </summary>
        public McPropertySource Source
        {
            get { return m_pPtr; }
        }

        #region ICustomTypeDescriptor
        /// <summary>
        /// Returns the collection of attributes for this object.
        /// </summary>
        /// <returns></returns>
        public virtual AttributeCollection GetAttributes()
        {
            // The true argument bypasses this class's custom descriptor, so these calls return
            // plain reflected metadata and do not recurse back into these overrides.
            return TypeDescriptor.GetAttributes(this, true);
        }

        /// <summary>
        /// Returns a type converter for the type of this object.
        /// </summary>
        /// <returns></returns>
        public virtual TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        /// <summary>
        /// Returns a collection of type EventDescriptor.
        /// </summary>
        /// <returns></returns>
        public virtual EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        /// <summary>
        /// Returns a collection of type EventDescriptor using the 
        /// specified array of attributes as a filter.
        /// </summary>
        /// <param name="attributes"></param>
        /// <returns></returns>
        public virtual EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        /// <summary>
        /// Returns the name of this object, or null if the object doesn't
        /// support this operation.
        /// </summary>
        /// <returns></returns>
        public virtual string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        /// <summary>
        /// Returns an object that represents the owner of the specified property.
        /// </summary>
        /// <param name="pd"></param>
        /// <returns></returns>
        public virtual object GetPropertyOwner(PropertyDescriptor pd)
        {
            // Every property is owned by the group itself; the converter relies on this to map a
            // descriptor back to its McProperties.
            return this;
        }

        /// <summary>
        /// Returns the properties for this instance of a component.
        /// </summary>
        /// <returns></returns>
        public virtual PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        /// <summary>
        /// Returns the properties for this instance of a component using the 
        /// attribute array as a filter.
        /// </summary>
        /// <param name="attributes"></param>
        /// <returns></returns>
        public virtual PropertyDescriptorCollection GetProperties(
                    Attribute[] attributes)
        {
            // Descriptors are built fresh on each call. With a null filter all of them are
            // returned; otherwise only those whose attributes match every filter attribute.
            List<McProperty> arr = this.GetProps();
            if (attributes == null)
                return new PropertyDescriptorCollection(arr.ToArray());
            PropertyDescriptorCollection coll = new PropertyDescriptorCollection(null);
            foreach (McProperty prop in arr)
            {
                if( prop.Attributes.Matches(attributes))
                    coll.Add(prop);
            }
            return coll;
        }

        /// <summary>
        /// Returns an editor of the specified type for this instance 
        /// of a component.
        /// </summary>
        /// <param name="editorBaseType"></param>
        /// <returns></returns>
        public virtual object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        /// <summary>
        /// Returns the default property for this object.
        /// </summary>
        /// <returns></returns>
        public virtual PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        /// <summary>
        /// Returns the default event for this object.
        /// </summary>
        /// <returns></returns>
        public virtual EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public virtual string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        #endregion	// ICustomTypeDescriptor








        /// <summary>
        /// Результат последней операции с группой свойств 
        /// (полезно при работе с изменениями свойств через C#-интерфейс)
        /// </summary>
        public virtual hresult	result					
        { 
            get{ return m_hr; }
        }


        #region IEnumerable Members

        public virtual IEnumerator GetEnumerator()
        {
            // Enumerating a group walks over the property descriptors, not over the values.
            return this.GetProperties().GetEnumerator();
        }

        #endregion
    }   // class McProperties

    /// <summary>
    /// Объект-источник свойств
    /// </summary>
    public partial class McPropertySource : McObject
    {
        /// <summary>
        /// Свойства объекта
        /// </summary>
        internal McProperties m_ObjectProps;
        /// <summary>
        /// Пользовательские свойства
        /// </summary>
        internal McProperties m_CustomProps;
        /// <summary>
        /// Системные свойства
        /// </summary>
        internal McProperties m_SystemProps;

        /// <summary>
        /// Each call makes a new, uncached group of the requested kind; the three properties below
        /// cache theirs.
        /// </summary>
        public virtual McProperties GetProperties(McProperties.PropertyType type)
        {
            return new McProperties(this, (mcsPropertyType)type);
        }
        public virtual McProperties ObjectProperties
        {
            get
            {
                unsafe
                {
                    if (m_ObjectProps == null)
                    {
                        // Created lazily on first access and kept until reset or Dispose.
                        m_ObjectProps = new McProperties(this, (mcsPropertyType)McProperties.PropertyType.Object);
                    }
                    return m_ObjectProps;
                }
            }
        }
        public virtual McProperties CustomProperties
        {
            get
            {
                unsafe
                {
                    if (m_CustomProps == null)
                    {
                        m_CustomProps = new McProperties(this, (mcsPropertyType)McProperties.PropertyType.Custom);
                    }
                    return m_CustomProps;
                }
            }
        }
        public virtual McProperties SystemProperties
        {
            get
            {
                unsafe
                {
                    if (m_SystemProps == null)
                    {
                        m_SystemProps = new McProperties(this, (mcsPropertyType)McProperties.PropertyType.System);
                    }
                    return m_SystemProps;
                }
            }
        }

        /// <summary>
        /// Drops the cached groups; the next access creates fresh ones.
        /// </summary>
        internal void reset()
        {
            m_ObjectProps = null;
            m_SystemProps = null;
            m_CustomProps = null;

        }


        [NonSerialized]
        internal unsafe IMcPropertySource* m_pClass;
        internal unsafe IMcPropertySource* GetImpObj()
        {
            // Resolves the native interface once and caches it; mcs_reset clears the cache.
            if (m_pClass == null)
            {
                // The wrapper is disposed on leaving using, but the raw pointer taken from it is
                // kept in m_pClass.
                using (hmIUnknown unk = new hmIUnknown((IUnknown*)GetIntPtr()))
                {
                    m_pClass = (IMcPropertySource*)unk;
                }
            }
            return m_pClass;
        }

        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
                      bool bCallFromDispose)
        {

            // The cached interface pointer is cleared before the base reset runs.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
                            bool disposing)
        {
            // The finally blocks make sure the base Dispose still runs if releasing the cached
            // groups throws.
            if (disposing)
            {
                try
                {
                    _disposeUnManResource();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    _disposeUnManResource();
                }
                finally
                {
                    base.Dispose(false);
                }

            }
        }

        void _disposeUnManResource()
        {
            this.reset();
        }

    }
}

internal partial class hmIUnknown : IDisposable
{
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
                        bool disposing)
    {
        if (disposing)
        {
            _disposeUnManResource();
        }
        else
        {
            _disposeUnManResource();
        }
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    /// <summary>
    /// Implicit conversion to the raw interface pointer, used by GetImpObj.
    /// </summary>
    public unsafe static implicit operator IMcPropertySource*(hmIUnknown ptr) { return ptr.p; }
    public unsafe IMcPropertySource* p;
};

namespace Pelvira
{
    /// <summary>
    /// Реализация конвертера для IMcProperty, используется в конструкторах свойств.
    /// </summary>
    public class McPropertyTypeConverter : TypeConverter, IDisposable
    {
        internal TypeConverter m_base;
        internal bool HasValues;
        internal bool ExclusiveValues;
        /// <summary>Конструктор конвертера</summary>
        /// <param name="prop">Описание конвертируемого свойства</param>
        /// <param name="base">
        /// Законвертированный объект, из которого берется перечень возможных значений, методы конвертации значений и пр.
        /// </param>
        internal McPropertyTypeConverter(McProperty prop, TypeConverter @base)
        {
            m_base = @base;
            HasValues = false;
            ExclusiveValues = false;
            byte scvHasValues;
            // Standard values are offered when the control kind has values or the property has
            // standard string values; only then are the control's exclusivity rules applied.
            if (Module1.IsControlHasValues((MCS_CTRL)prop.m_ctrlType) || prop.GetStandardStringValues().Count > 0)
                scvHasValues = 1;
            else
                scvHasValues = 0;
            HasValues = scvHasValues != 0;
            if (scvHasValues != 0)
                ExclusiveValues = Module1.IsControlHasExclusiveValues((MCS_CTRL)prop.m_ctrlType);

            // EDIT_TEXT always gets an exclusive list of values, whatever was decided above.
            if ((MCS_CTRL)prop.m_ctrlType == MCS_CTRL.EDIT_TEXT)
            {
                HasValues = true; // Для ведения именованных значений для этого типа
                ExclusiveValues = true;
            }
            GC.KeepAlive(this);
        }

        void _disposeUnManResource()
        {

        }
        #region Dispose, IDisposable

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
                    bool disposing)
        {
            if (disposing)
            {
                _disposeUnManResource();
            }
            else
            {
                _disposeUnManResource();
            }

        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion // IDispose members

        /// <summary>
        /// Вспомогательный метод, возвращающий описатель конвертируемого элемента по типу и назначению в текущем контексте
        /// </summary>
        public McProperty getFromContext(ITypeDescriptorContext context)
        {
            McProperty value = null;
            // With several objects selected the grid passes an array; the first element that has a
            // matching McProperty is used, and it is rebound to that element's owning group.
            Array arr = context.Instance as Array;
            if (arr != null)
            {
                PropertyDescriptorCollection coll;
                ICustomTypeDescriptor tdesc;
                for (int i = 0; i < arr.Length; i++)
                {
                    tdesc = (arr.GetValue(i) as ICustomTypeDescriptor);
                    coll = TypeDescriptor.GetProperties(arr.GetValue(i));
                    if (coll == null)
                        continue;
                    // The same descriptor instance may be shared, so changing m_src retargets
                    // later GetValue and SetValue calls.
                    value = coll.Find(context.PropertyDescriptor.Name, false) as McProperty;
                    if(value != null)
                    {
                        if(tdesc != null)
                            value.m_src = tdesc.GetPropertyOwner(value) as McProperties;
                        break;
                    }
                }
                return value;
            }
            else
            {
                value = context.PropertyDescriptor as McProperty;
                if (value != null)
                {
                    ICustomTypeDescriptor tdesc = context.Instance as ICustomTypeDescriptor;
                    if (tdesc != null)
                        value.m_src = tdesc.GetPropertyOwner(value) as McProperties;
                }
            }
            return value;
        }

        /// <summary>
        /// Вернуть признак того, что внутреннего набора хватает
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return ExclusiveValues;
        }

        /// <summary>
        /// Вернуть признак того, что набор значений для выбора предъявлен
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return HasValues;
        }

        /// <summary>
        /// Возможность конвертации типа источника
        /// </summary>
        /// <param name="context">Контекст (объект с описателем свойств)</param>
        /// <param name="sourceType">Тип преобразуемого значения</param>
        /// <returns>true - если возможна конвертация из указанного типа</returns>
        public override bool CanConvertFrom(
                   ITypeDescriptorContext context,
                   Type sourceType)
        {
            // With no context there is no property to inspect, so only the base converter or the
            // default is consulted.
            if (context == null) 
            {
                TypeConverter fallback = m_base;
                if (fallback != null)
                {
                    return fallback.CanConvertFrom(context, sourceType);
                }
                else
                {
                    return base.CanConvertFrom(context, sourceType);
                }
            }
            McProperty prop = getFromContext(context);
            if (prop == null)
                return base.CanConvertFrom(context, sourceType);
            Type pType = prop.PropertyType;
            // A double property always accepts string input, whatever the double converter
            // reports.
            if (pType == typeof(double) && sourceType == typeof(string))
                return true;
            return TypeDescriptor.GetConverter(pType).CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Возможность конвертации в указанный тип
        /// </summary>
        /// <param name="context">Контекст (объект с описателем свойств)</param>
        /// <param name="destinationType">Тип преобразуемого значения</param>
        /// <returns>true - если возможна конвертация в указанный тип</returns>
        public override bool CanConvertTo(
               ITypeDescriptorContext context,
               Type destinationType)
        {
            if (context == null)
                return base.CanConvertTo(context, destinationType);
            McProperty prop = getFromContext(context);
            if (prop == null)
                return base.CanConvertTo(context, destinationType);

            return TypeDescriptor.GetConverter(prop.PropertyType).CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Конвертация из строки
        /// </summary>
        /// <param name="context">Контекст (объект с описателем свойств)</param>
        /// <param name="culture">Локализация</param>
        /// <param name="value">Значение для конвертации</param>
        /// <param name="destinationType">Требуемый тип конвертации</param>
        /// <returns>Результат конвертации</returns>
        public override object ConvertTo(
            ITypeDescriptorContext context, 
            System.Globalization.CultureInfo culture, 
            object value, 
            Type destinationType)
        {
            // Any exception from a converter turns into a null result rather than an error in the
            // grid.
            if (context == null)
            {
                try
                {
                    TypeConverter fallback = m_base;
                    if (fallback != null)
                    {
                        object res = fallback.ConvertTo(context, culture, value, destinationType);
                        // If the base converter hands back the same object, its answer is treated
                        // as no conversion and the next converter is tried.
                        if (res != value)
                            return res;
                    }
                    return base.ConvertTo(context, culture, value, destinationType);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            McProperty prop = getFromContext(context);
            if (prop == null)
                return base.ConvertTo(context, culture, value, destinationType);
            try
            {
                TypeConverter fallback = m_base;
                if (fallback != null)
                {
                    object res = fallback.ConvertTo(context, culture, value, destinationType);
                    if (res != value)
                        return res;
                }
            }
            catch (Exception)
            {
                return null;
            }
            // Outside the try block, so exceptions from the value-type converter are not caught.
            return TypeDescriptor.GetConverter(prop.PropertyType).ConvertTo(context, culture, value, destinationType);
        }

    }
}
