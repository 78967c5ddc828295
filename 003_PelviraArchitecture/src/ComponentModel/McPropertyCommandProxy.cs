/*
 * Wraps an McProperty as a property descriptor, named with the letters and digits of the
 * property's name only, and with its own command executor. Setting a value through it first asks
 * an entity source to open for modification, and can then refresh all objects. Its converter wraps
 * the property's own converter. Every call to that converter sees a context whose Instance is the
 * owning McProperties collection and whose PropertyDescriptor is the unwrapped McProperty rather
 * than this proxy. The owner and the refresh flag are fixed at construction.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using Pelvira;
using Pelvira.Architecture.ComponentModel;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using Pelvira.Symbols.ComponentModel;

namespace Pelvira.Architecture.ComponentModel
{
    class McPropertyCommandProxy : CommandAccessPropertyDescriptorDecoratorBase
    {
        /// <summary>
        /// property must not be null, because its Name is read while building the base call.
        /// bUpdateAllOnSetValue decides whether a successful write through an entity source
        /// triggers McObjectManager.UpdateAll.
        /// </summary>
        public McPropertyCommandProxy(McProperty property, McProperties propertyOwner, bool bUpdateAllOnSetValue)
            : base(property, getSafeName(property.Name))
        {
            _propertyOwner = propertyOwner;
            _bUpdateAllOnSetValue = bUpdateAllOnSetValue;
        }



        /// <summary>
        /// Keeps only characters for which char.IsLetterOrDigit is true, so "Wall height, mm"
        /// becomes "Wallheightmm". Unicode letters such as Cyrillic are kept, and null or empty
        /// input gives an empty string. Two names that differ only in spaces or punctuation map to
        /// the same result.
        /// </summary>
        public static string getSafeName(string name)
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(name))
                foreach (var ch in name)
                    if (char.IsLetterOrDigit(ch))
                        sb.Append(ch);
            return sb.ToString();
        }



        /// <summary>
        /// A fresh executor is created on each read; none is cached.
        /// </summary>
        protected override IPlatformCommandExecutorBase CommandExecutor
        {
            get { return new McCommandExecutorBase(); }
        }



        /// <summary>
        /// Also created anew on each read. It wraps the wrapped property's converter, not one of
        /// this proxy's, together with the owner passed to the constructor.
        /// </summary>
        public override TypeConverter Converter
        {
            get
            {
                return new TypeConverterContextWrapperProxy(_Property.Converter, _propertyOwner);
            }
        }



        /// <summary>
        /// When the property's source is a database entity, the value is written only if TryModify
        /// succeeds; otherwise the call returns without writing and without raising an error. Other
        /// sources are written directly and never trigger the refresh.
        /// </summary>
        protected override void SetValueCore(object component, object value)
        {
            var source = (this._Property as McProperty).Source as McDbEntity;
            if (source != null)
            {
                if (source.Entity.TryModify())
                {
                    base.SetValueCore(component, value);

                    // The refresh runs only after a write through an entity, and only when the
                    // constructor flag was set.
                    if (this._bUpdateAllOnSetValue)
                        McObjectManager.UpdateAll();
                }
            }
            else
                base.SetValueCore(component, value);
        }



        /// <summary>
        /// Every override forwards to the wrapped converter with the context swapped for a
        /// ProxyContext. The base class's non-virtual helpers, such as ConvertToString, reach the
        /// wrapped converter through these overrides.
        /// </summary>
        private class TypeConverterContextWrapperProxy : TypeConverter
        {
            public TypeConverterContextWrapperProxy(TypeConverter mcConverter, McProperties propertyOwner)
            {
                _mcConverter = mcConverter;
                _propertyOwner = propertyOwner;
            }



            public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
            {
                return _mcConverter.CreateInstance(WrapContext(context), propertyValues);
            }



            public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
            {
                return _mcConverter.GetCreateInstanceSupported(WrapContext(context));
            }



            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                return _mcConverter.GetProperties(WrapContext(context), value, attributes);
            }



            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                return _mcConverter.GetPropertiesSupported(WrapContext(context));
            }



            public override bool IsValid(ITypeDescriptorContext context, object value)
            {
                return _mcConverter.IsValid(WrapContext(context), value);
            }



            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return _mcConverter.GetStandardValuesExclusive(WrapContext(context));
            }



            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return _mcConverter.GetStandardValuesSupported(WrapContext(context));
            }



            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                return _mcConverter.GetStandardValues(WrapContext(context));
            }



            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                return _mcConverter.CanConvertFrom(WrapContext(context), sourceType);
            }



            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                return _mcConverter.ConvertFrom(WrapContext(context), culture, value);
            }



            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                return _mcConverter.CanConvertTo(WrapContext(context), destinationType);
            }



            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                return _mcConverter.ConvertTo(WrapContext(context), culture, value, destinationType);
            }



            /// <summary>
            /// Even a null context is wrapped, so the inner converter always receives a non-null
            /// context whose Instance is the owner.
            /// </summary>
            private ProxyContext WrapContext(ITypeDescriptorContext context)
            {
                return new ProxyContext(context, _propertyOwner);
            }



            /// <summary>
            /// Context handed to the wrapped converter. The owner replaces the instance, and all
            /// other members forward to the caller's context or return null or false when there is
            /// none.
            /// </summary>
            private class ProxyContext : ITypeDescriptorContext
            {
                public ProxyContext(ITypeDescriptorContext context, McProperties propertyOwner)
                {
                    _context = context;
                    _propertyOwner = propertyOwner;
                }



                /// <summary>
                /// If the caller's descriptor is an McPropertyCommandProxy, the underlying property
                /// is returned, so the inner converter sees the descriptor it belongs to. Any other
                /// descriptor is passed through unchanged.
                /// </summary>
                public PropertyDescriptor PropertyDescriptor
                {
                    get
                    {
                        if (_context != null)
                        {
                            var wrapper = _context.PropertyDescriptor as McPropertyCommandProxy;
                            if (wrapper != null)
                                return wrapper._Property;
                        }

                        return _context == null ? null : _context.PropertyDescriptor;
                    }
                }



                /// <summary>
                /// Always the McProperties owner, never the component that the caller's context
                /// points to.
                /// </summary>
                public object Instance
                {
                    get
                    {
                        return _propertyOwner;
                    }
                }



                public object GetService(Type serviceType)
                {
                    return _context == null ? null : _context.GetService(serviceType);
                }



                public bool OnComponentChanging()
                {
                    // Without a caller context the change is reported as not allowed.
                    return _context != null && _context.OnComponentChanging();
                }



                public void OnComponentChanged()
                {
                    if (_context != null)
                        _context.OnComponentChanged();
                }



                public System.ComponentModel.IContainer Container
                {
                    get { return _context == null ? null : _context.Container; }
                }



                private readonly ITypeDescriptorContext _context;
                private readonly McProperties _propertyOwner;
            }



            private readonly TypeConverter _mcConverter;
            private readonly McProperties _propertyOwner;
        }



        /// <summary>
        /// Set only in the constructor and passed to every converter wrapper that Converter
        /// creates.
        /// </summary>
        private McProperties _propertyOwner;
        private bool _bUpdateAllOnSetValue;
    }
}
