/*
 * Shows a property grid a filtered set of McProperty descriptors through ICustomTypeDescriptor, in
 * place of this object's own members. SetSource fills m_FullPropertyDescriptors and m_Categories
 * from an McProperties container. It keeps only browsable properties with a non-null value that
 * pass PropertyFilter, and orders them by the filter when one is set. GetProperties returns that
 * cached collection and GetPropertyOwner returns the source container, so the grid reads and
 * writes values on the source. UpdatePropSrc rebuilds both caches from the same source after its
 * values change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;

using Pelvira;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;


// Отображение и Управление Объектом или объединением Объектов
namespace Pelvira.ComponentModel
{
    /// <summary>
    /// Класс для управления набором свойств, 
    /// реализует интерфейсы ICustomTypeDescriptor и IDisposable
    /// </summary>
    // Управление объединением
    public sealed class McPropertiesUnion : ICustomTypeDescriptor, IDisposable
    {
        /// <summary>
        /// Выбор отображаемых свойств
        /// </summary>
        public System.Collections.Generic.List<String> PropertyFilter = new System.Collections.Generic.List<String>();

        /// <summary>
        /// Обработчик  события, когда необходимо вернуть UITypeEditor для данного свойства
        /// </summary>
        public Func<McProperty, UITypeEditor> OnGetEditor;
        
        /// <summary>
        /// Holds the container last given to an McProperties overload of SetSource.
        /// GetPropertyOwner, GetComponentName and UpdatePropSrc read it. A null passed to those
        /// overloads leaves it pointing at the previous source; only the McPropertySource overload
        /// resets it to null.
        /// </summary>
        public McProperties m_propSrc = null;

        /// <summary>
        /// описание всего набора свойств, отображаемых в GRID-е (Property Panel)
        /// </summary>
        public PropertyDescriptorCollection m_FullPropertyDescriptors = new PropertyDescriptorCollection(null);

        /// <summary>
        /// Distinct category names of the descriptors kept by the last SetSource; only its size is
        /// exposed, through CategoryCount.
        /// </summary>
        HashSet<String> m_Categories = new HashSet<String>();

        //
        // конструктор
        //
        public McPropertiesUnion()
        {}

        /// <summary>
        /// деконструктор
        /// </summary>
        ~McPropertiesUnion()
        {
            if (m_propSrc != null)
                m_propSrc = null;
        }

        /// <summary>
        /// реализация интерфейса IDisposable
        /// </summary>
        public void Dispose()
        {
            if (m_propSrc != null)
                m_propSrc = null;

            // Dispose only drops the reference to the source and the class holds no unmanaged
            // resources, so finalization is suppressed once it has run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Количество категорий
        /// </summary>
        public Int32 CategoryCount { get { return m_Categories.Count; } }

        /// <summary>
        /// Установка источника для описателей свойств - объект Multicad
        /// </summary>
        /// <param name="pSource">Объект Multicad</param>
        public void SetSource(McPropertySource pSource)
        {
            // The descriptors are cleared and the old source is forgotten before the null check,
            // so a null McPropertySource leaves the union empty with no source. m_Categories is
            // cleared only when the McProperties overload runs.
            m_FullPropertyDescriptors.Clear();
            m_propSrc = null;

            if (pSource == null)
            {
                return;
            }
            // Delegates to the McProperties overload with the source's ObjectProperties container,
            // which sets m_propSrc again.
            SetSource(pSource.ObjectProperties);
        }

        /// <summary>
        /// Перечень свойств объекта Multicad, которые будут отображены в GRID-е
        /// </summary>
        /// <param name="pSource">Контейнер свойств объекта Multicad</param>
        public void SetSource(McProperties pSource)
        {
            SetSource(pSource, null);
        }

        /// <summary>
        /// Перечень свойств объекта Multicad, которые будут отображены в GRID-е
        /// </summary>
            /// <param name="pSource">Контейнер свойств объекта Multicad</param>
            /// <param name="attributes">массив атрибутов для отображения свойств в GRID-е</param>
        public void SetSource(McProperties pSource, IEnumerable<System.Attribute> attributes)
        {
            // Both caches are rebuilt from scratch on each call, so descriptors never accumulate
            // across calls.
            m_FullPropertyDescriptors.Clear();
            m_Categories.Clear();
            if (pSource == null) 
            {
                return;
            }

            m_propSrc = pSource;
            foreach (McProperty p in pSource.GetProps())
            {
                // An empty PropertyFilter means no filtering. Otherwise a property is kept only
                // when its Name is in the list, compared with default string equality, so case
                // matters.
                if (PropertyFilter.Count > 0)
                {
                    if (PropertyFilter.IndexOf(p.Name) < 0)
                        continue;
                }

                // A property hidden from browsing, or one whose GetValue returns null, is dropped.
                // It is counted neither in the grid nor in CategoryCount.
                if (p.IsBrowsable == true && p.GetValue() != null)
                {
                    // Double properties get McDoubleConverter as their type converter, attached to
                    // the McProperty itself before it is added.
                    if (p.PropertyType == typeof(Double))
                    {
                        p.AddAttribute(new TypeConverterAttribute(typeof(McDoubleConverter)));
                    }

                    // The HashSet keeps each category once; for example, three kept properties in
                    // two categories give CategoryCount 2.
                    m_Categories.Add(p.Category);
                    m_FullPropertyDescriptors.Add(p);
                }
            }

            // PropertyDescriptorCollection.Sort returns a new collection, so the field is replaced
            // rather than sorted in place. Every kept descriptor is named in the filter, so the
            // result follows the filter's order. Filter names that matched no property have no
            // effect.
            if (PropertyFilter.Count > 0)
                this.m_FullPropertyDescriptors = m_FullPropertyDescriptors.Sort(PropertyFilter.ToArray());
        }

        /// <summary>
        /// Обновление описания свойств после перечитывания из Multicad
        /// </summary>
        public void UpdatePropSrc()
        {
            // Reuses the stored source. If no source has been set, the call resolves to the
            // McProperties overload with null and just clears both caches.
            SetSource(m_propSrc);
        }

        //***************************************************************************************************************************
        //*  Реализация ICustomTypeDescriptor
        //***************************************************************************************************************************
        #region Реализация интерфейса ICustomTypeDescriptor

            //*******************************************************************************************
        public TypeConverter GetConverter()
        {
            // Passing true makes TypeDescriptor read this class's own metadata without calling
            // back into this ICustomTypeDescriptor, which would otherwise recurse; the other
            // members below pass true for the same reason.
            return TypeDescriptor.GetConverter(this, true);
        }
        //*******************************************************************************************
        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }
        //*******************************************************************************************
        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }
        //*******************************************************************************************
        public String GetComponentName()
        {
            // The name is taken from the source container, not from this object.
            return TypeDescriptor.GetComponentName(m_propSrc, true);
        }
        //*******************************************************************************************
        public Object GetPropertyOwner(PropertyDescriptor pd)
        {
            // Every descriptor belongs to the source, so a property grid uses m_propSrc as the
            // component when getting or setting values.
            return m_propSrc;
        }
        //*******************************************************************************************
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }
        //*******************************************************************************************
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The attributes argument is not applied. The collection built by SetSource is
            // returned as is, without copying.
            return m_FullPropertyDescriptors;
        }
        //*******************************************************************************************
        public PropertyDescriptorCollection GetProperties()
        {
            // Gives the same collection as the overload above.
            return GetProperties(new Attribute[0]);
        }
        //*******************************************************************************************
        public Object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }
        //*******************************************************************************************
        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }
        //*******************************************************************************************
        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }
        //*******************************************************************************************
        public String GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }
        #endregion
    }
}
