/*
 * Presents one category of properties of a McPropertySource to component-model consumers such as a
 * property grid. McProperties implements ICustomTypeDescriptor mostly by delegating to
 * TypeDescriptor, while GetProperties builds its set from GetProps and filters it by attributes.
 * McPropertySource creates McProperties on demand and caches one each for the object, custom and
 * system kinds. It clears those caches through reset on dispose or finalize, and clears its native
 * interface pointer in mcs_reset. Disposing a McProperties only drops its source reference and
 * marks it disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using Pelvira.Units;

namespace Pelvira
{
    public partial class McProperties : System.MarshalByRefObject, System.ComponentModel.ICustomTypeDescriptor, IDisposable, System.Collections.IEnumerable
    {
        /// <summary>
        /// Each member is a distinct single bit, and the value reaches mcsPropertyType by a plain
        /// cast that keeps the number unchanged.
        /// </summary>
        public enum PropertyType
        {
            Field	= 0x10000,
            Project = 0x80000,
            User	= 0x40000,
            Custom	= 0x4000,
            Object	= 0x2000,
            System	= 0x1000
        }
        internal hresult m_hr;
        public virtual hresult result { get { return m_hr; } }

        /// <summary>
        /// Back reference to the source; cleared on dispose or finalize, at which point m_Disposed
        /// becomes true.
        /// </summary>
        internal McPropertySource m_pPtr;
        internal mcsPropertyType m_iPropType;
        internal bool m_Disposed;
        public McPropertySource Source { get { return m_pPtr; } }

        /// <summary>
        /// Internal, so instances come from McPropertySource; iType is stored as given, with no
        /// check that it is one of the PropertyType values.
        /// </summary>
        internal McProperties(McPropertySource pSrc, mcsPropertyType iType)
        {
            m_Disposed = false;
            m_pPtr = pSrc;
            m_iPropType = iType;
        }
        public virtual System.ComponentModel.AttributeCollection GetAttributes()
        {
            // Passing true makes TypeDescriptor ignore this class's own ICustomTypeDescriptor, so
            // the call does not loop back into these methods.
            return System.ComponentModel.TypeDescriptor.GetAttributes(this, true);
        }
        public virtual System.ComponentModel.TypeConverter GetConverter()
        {
            return System.ComponentModel.TypeDescriptor.GetConverter(this, true);
        }
        public virtual System.ComponentModel.EventDescriptorCollection GetEvents()
        {
            return System.ComponentModel.TypeDescriptor.GetEvents(this, true);
        }
        public virtual System.ComponentModel.EventDescriptorCollection GetEvents(System.Attribute[] attributes)
        {
            return System.ComponentModel.TypeDescriptor.GetEvents(this, attributes, true);
        }
        public virtual string GetComponentName()
        {
            return System.ComponentModel.TypeDescriptor.GetComponentName(this, true);
        }
        /// <summary>
        /// Every descriptor is owned by this collection itself; McPropertyTypeConverter relies on
        /// that when it sets a property's m_src.
        /// </summary>
        public virtual object GetPropertyOwner(System.ComponentModel.PropertyDescriptor pd)
        {
            return this;
        }
        public virtual System.ComponentModel.PropertyDescriptorCollection GetProperties()
        {
            // A null attribute array means no filtering, so every property from GetProps is
            // returned.
            return GetProperties(null);
        }
        public virtual System.ComponentModel.PropertyDescriptorCollection GetProperties(System.Attribute[] attributes)
        {
            System.Collections.Generic.List<McProperty> list = GetProps();
            if (attributes == null)
                return new System.ComponentModel.PropertyDescriptorCollection(list.ToArray());

            // With a filter, a property is kept only when its Attributes collection matches all
            // given attributes; for example, passing BrowsableAttribute.Yes keeps only browsable
            // properties.
            System.ComponentModel.PropertyDescriptorCollection res = new System.ComponentModel.PropertyDescriptorCollection(null);
            foreach (McProperty prop in list)
            {
                if (prop.Attributes.Matches(attributes))
                    res.Add(prop);
            }
            return res;
        }
        public virtual object GetEditor(System.Type editorBaseType)
        {
            return System.ComponentModel.TypeDescriptor.GetEditor(this, editorBaseType, true);
        }
        public virtual System.ComponentModel.PropertyDescriptor GetDefaultProperty()
        {
            return System.ComponentModel.TypeDescriptor.GetDefaultProperty(this, true);
        }
        public virtual System.ComponentModel.EventDescriptor GetDefaultEvent()
        {
            return System.ComponentModel.TypeDescriptor.GetDefaultEvent(this, true);
        }
        public virtual string GetClassName()
        {
            return System.ComponentModel.TypeDescriptor.GetClassName(this, true);
        }
        /// <summary>
        /// Finalize and dispose have the same effect here: the source reference is dropped and the
        /// object is flagged as disposed.
        /// </summary>
        void OnFinalize()
        {
            this.m_pPtr = null;
            this.m_Disposed = true;
        }
        void OnDispose()
        {
            this.m_pPtr = null;
            this.m_Disposed = true;
        }
        /// <summary>
        /// Each enumeration builds a fresh, unfiltered GetProperties result, so every foreach calls
        /// GetProps again.
        /// </summary>
        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            return GetProperties().GetEnumerator();
        }
        [global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.OnDispose();
            }
            else
            {
                this.OnFinalize();
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        ~McProperties()
        {
            this.Dispose(false);
        }
    }
    public class McPropertySource : McObject
    {
        /// <summary>
        /// Per-kind caches filled by the accessors below and emptied by reset.
        /// </summary>
        internal McProperties m_ObjectProps;
        internal McProperties m_CustomProps;
        internal McProperties m_SystemProps;
        [NonSerialized]
        internal unsafe IMcPropertySource* m_pClass;

        /// <summary>
        /// Hides the base reset and drops only the three cached collections; m_pClass is cleared
        /// separately in mcs_reset.
        /// </summary>
        internal new void reset()
        {
            this.m_ObjectProps = null;
            this.m_SystemProps = null;
            this.m_CustomProps = null;
        }
        internal new unsafe IMcPropertySource* GetImpObj()
        {
            if (this.m_pClass == null)
            {
                // The pointer is taken from a temporary NativeComHandle through its implicit
                // conversion before the using block disposes that handle; the handle is built from
                // GetIntPtr cast to IUnknown*.
                using (global::NativeComHandle handle = new global::NativeComHandle((IUnknown*)GetIntPtr()))
                {
                    this.m_pClass = handle;
                }
            }
            return this.m_pClass;
        }
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        public override unsafe void mcs_reset([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool bCallFromDispose)
        {
            // Clearing m_pClass before the base reset makes the next GetImpObj call fetch the
            // pointer again.
            this.m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }
        void OnFinalize()
        {
            reset();
        }
        void OnDispose()
        {
            reset();
        }
        /// <summary>
        /// Unlike the properties below, this always returns a new, uncached McProperties and
        /// accepts any PropertyType, including Field, Project and User, which have no cached
        /// accessor.
        /// </summary>
        public virtual McProperties GetProperties(McProperties.PropertyType type)
        {
            return new McProperties(this, (mcsPropertyType)type);
        }
        public virtual McProperties ObjectProperties
        {
            get
            { 
                // Created once and reused until reset clears it, so repeated reads return the same
                // instance.
                if (this.m_ObjectProps == null)
                    this.m_ObjectProps = new McProperties(this, (mcsPropertyType)McProperties.PropertyType.Object);
                return this.m_ObjectProps;
            }
        }
        public virtual McProperties CustomProperties
        {
            get
            { 
                if (this.m_CustomProps == null)
                    this.m_CustomProps = new McProperties(this, (mcsPropertyType)McProperties.PropertyType.Custom);
                return this.m_CustomProps;
            }
        }
        public virtual McProperties SystemProperties
        {
            get
            { 
                if (this.m_SystemProps == null)
                    this.m_SystemProps = new McProperties(this, (mcsPropertyType)McProperties.PropertyType.System);
                return this.m_SystemProps;
            }
        }
        [global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // The try/finally makes base.Dispose run even if clearing the caches throws; the two
            // branches differ only in which hook runs and the flag passed to the base.
            if (disposing)
            {
                try
                {
                    this.OnDispose();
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
                    this.OnFinalize();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
