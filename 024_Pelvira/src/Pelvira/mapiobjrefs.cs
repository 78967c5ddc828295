/*
 * Adapts value conversion for McProperty values shown in a property grid. The constructor decides
 * from the property's control type and standard string values whether a value list is offered and
 * whether it is exclusive. The conversion methods find the McProperty behind the context and
 * delegate to the converter for its PropertyType; ConvertTo first tries a wrapped base converter.
 * getFromContext also points the property's m_src at the McProperties that owns it, including when
 * several objects are selected at once. McPropertyCustomEditor only declares a modal edit style.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Drawing.Design;
using System.ComponentModel;
using System.Globalization;

namespace Pelvira
{
    public class McPropertyTypeConverter : System.ComponentModel.TypeConverter, IDisposable
    {
        /// <summary>
        /// Wrapped converter consulted before the value-type converter; may be null.
        /// </summary>
        internal TypeConverter m_base;
        internal bool HasValues;
        internal bool ExclusiveValues;

        /// <summary>
        /// Values are offered when Module1 reports that the control type has values or the property
        /// has at least one standard string, and exclusiveness then comes from Module1;
        /// mcsCtrlBpoint sets both flags to true afterwards regardless.
        /// </summary>
        internal McPropertyTypeConverter(McProperty prop, TypeConverter @base)
        {
            this.m_base = @base;
            this.HasValues = false;
            this.ExclusiveValues = false;

            if (global::Module1.IsControlHasValues(prop.m_ctrlType) || prop.GetStandardStringValues().Count > 0)
            {
                this.HasValues = true;
                this.ExclusiveValues = global::Module1.IsControlHasExclusiveValues(prop.m_ctrlType);
            }
            if (prop.m_ctrlType == MCS_CTRL.mcsCtrlBpoint)
            {
                this.HasValues = true;
                this.ExclusiveValues = true;
            }
        }
        /// <summary>
        /// With several objects selected, Instance is an array; the first element whose descriptors
        /// hold an McProperty with the same name wins. With one object, the context's descriptor is
        /// used directly. Returns null when neither path finds an McProperty.
        /// </summary>
        public McProperty getFromContext(ITypeDescriptorContext context)
        {
            McProperty pr = null;
          Array val = context.Instance as Array;
          if (val != null)
          {
            for (int count = 0; count < val.Length; count++)
            {
              ICustomTypeDescriptor td = val.GetValue(count) as ICustomTypeDescriptor;
              // For an McProperties element this lookup reaches its ICustomTypeDescriptor
              // GetProperties.
              PropertyDescriptorCollection pdc = System.ComponentModel.TypeDescriptor.GetProperties(val.GetValue(count));
              if (pdc != null)
              {
                // Find with ignoreCase false requires an exact name match.
                pr = pdc.Find(context.PropertyDescriptor.Name, false) as McProperty;
                if (pr != null)
                {
                  // m_src gets the owner only when it is an McProperties; any other owner leaves
                  // m_src null.
                  if (td != null)
                    pr.m_src = td.GetPropertyOwner(pr) as McProperties;
                  break;
                }
              }
            }
          }
          else
          {
            pr = context.PropertyDescriptor as McProperty;
            if (pr != null)
            {
              ICustomTypeDescriptor td = context.Instance as ICustomTypeDescriptor;
              if (td != null)
                pr.m_src = td.GetPropertyOwner(pr) as McProperties;
            }
          }
          return pr;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        { return ExclusiveValues; }
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        { return HasValues; }
        /// <summary>
        /// Without a context there is no property to inspect, so the answer comes from m_base when
        /// set, otherwise from this TypeConverter's default.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Если у нас есть базовый конвертор, то - обработка есть!
            if (context == null)
                return m_base == null ? base.CanConvertFrom(context, sourceType) : m_base.CanConvertFrom(context, sourceType);

            McProperty pr = getFromContext(context);
            if (pr == null)
                return base.CanConvertFrom(context, sourceType);

            Type vt = pr.PropertyType;
            // for double exception
            if (vt == typeof(double) && sourceType == typeof(string))
                return true;
            // Otherwise the answer comes from the converter of the property's own value type.
            return System.ComponentModel.TypeDescriptor.GetConverter(vt).CanConvertFrom(context, sourceType);
        }
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
          if (context == null)
            return base.CanConvertTo(context, destinationType);

          McProperty pr = getFromContext(context);
          if (pr == null)
            return base.CanConvertTo(context, destinationType);

          return System.ComponentModel.TypeDescriptor.GetConverter(pr.PropertyType).CanConvertTo(context, destinationType);
        }
        /// <summary>
        /// The same two-step order holds with or without a context: m_base first, then a fallback
        /// converter. Any exception inside the try blocks makes the method return null instead of
        /// throwing.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (context == null)
            {
                try
                {
                    if (m_base != null)
                    {
                        object old = m_base.ConvertTo(context, culture, value, destinationType);
                        // On object, != compares references, so only the very same object counts
                        // as unchanged; an equal but separately boxed value is still returned.
                        if (old != value)
                            return old;
                    }
                    return base.ConvertTo(context, culture, value, destinationType);
                }
                catch (Exception) { return null; }
            }

            McProperty pr = getFromContext(context);
            if (pr == null)
                return base.ConvertTo(context, culture, value, destinationType);

            try
            {
                if (m_base != null)
                {
                    object old = m_base.ConvertTo(context, culture, value, destinationType);
                    if (old != value)
                        return old;
                }
            }
            catch (Exception) { return null; }
            // This last delegation is outside the try, so its exceptions reach the caller.
            return System.ComponentModel.TypeDescriptor.GetConverter(pr.PropertyType).ConvertTo(context, culture, value, destinationType);
        }
        /// <summary>
        /// Empty; there is nothing to release here.
        /// </summary>
        [global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Under code access security, callers and subclasses must hold full trust.
    /// </summary>
    [
        PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust"),
        PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")
    ]
    public class McPropertyCustomEditor : UITypeEditor
    {
        /// <summary>
        /// Internal, so only code in this assembly can create the editor.
        /// </summary>
        internal McPropertyCustomEditor()
        {
        }

        /// <summary>
        /// Modal makes a property grid show an ellipsis button for the value.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) { return UITypeEditorEditStyle.Modal; }
    }
}
