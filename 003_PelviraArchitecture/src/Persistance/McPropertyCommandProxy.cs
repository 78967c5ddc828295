/*
 * Exposes an McProperty through the command-access decorator under a name reduced to letters and
 * digits, and ties its editing to the owning McProperties collection. A write to a property whose
 * source is a drawing entity is applied only after that entity agrees to be modified, and the
 * entity is updated afterwards. The converter is replaced by a wrapper that forwards every call to
 * the property's own converter but swaps the descriptor context. Through that context the
 * converter sees the McProperties owner as the instance and the inner property as the descriptor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using Pelvira.DatabaseServices;
using Multicad.Tools.DatabaseAccessRights;


namespace Pelvira.Architecture.Persistance
{
    internal class McPropertyCommandProxy : CommandAccessPropertyDescriptorDecoratorBase
    {
        /// <summary>
        /// The collection the property belongs to; it is only passed on to converter contexts as
        /// their Instance.
        /// </summary>
        private readonly McProperties _propertyOwner;

        public McPropertyCommandProxy(McProperty property, McProperties propertyOwner)
            : base(property, getSafeName(property.Name)) { _propertyOwner = propertyOwner; }

        /// <summary>
        /// Keeps, in order, only the characters for which char.IsLetterOrDigit is true, so "Wall
        /// height, mm" becomes "Wallheightmm", and null or empty input gives an empty string. Names
        /// that differ only in other characters therefore produce the same result.
        /// </summary>
        public static string getSafeName(string name)
        {
            StringBuilder bldr = new StringBuilder();
            if (!string.IsNullOrEmpty(name))
            {
                char increment;
                foreach (char c in name)
                {
                    increment = c;
                    if (char.IsLetterOrDigit(increment))
                    {
                        bldr.Append(increment);
                    }
                        
                }
            }
            return bldr.ToString();
        }
        
        /// <summary>
        /// A new executor is created on each access.
        /// </summary>
        protected override IPlatformCommandExecutor CommandExecutor
        {
            get { return new McCommandExecutor(); }
        }

        /// <summary>
        /// Built anew on each access around the inner property's current converter, paired with the
        /// owning collection.
        /// </summary>
        public override TypeConverter Converter
        {
            get { return new TypeConverterContextWrapperProxy(_Property.Converter, _propertyOwner); }
        }

        protected override void SetValueCore(object component, object value)
        {
            // Only entity-backed properties go through the modify check; any other source,
            // including a null one, falls through to the plain base write at the end.
            McDbEntity changableEntity = ((McProperty)_Property).Source as McDbEntity;
            if (changableEntity != null)
            {
                // If the entity refuses modification, the method returns without writing and the
                // caller is not told. After a successful write, Update is called so the entity
                // reflects the new value.
                if (changableEntity.Entity.TryModify())
                {
                    base.SetValueCore(component, value);
                    changableEntity.Update();
                    return;
                }
                else
                {
                    return;
                }
            }
            base.SetValueCore(component, value);
        }

        /// <summary>
        /// В моделируемом случае параметр IDictionary независтно от контекста - null
        /// Содержимое других методов, предоставляемых конвертером не используется.
        /// Тем не менее, для расширяемости прокладка между internal MaContext и public McConverter оставлена.
        /// </summary>
        private class TypeConverterContextWrapperProxy : TypeConverter
        {
            private readonly TypeConverter _mcConverter;
            private readonly McProperties _propertyOwner;

            public TypeConverterContextWrapperProxy(TypeConverter mcConverter, McProperties propertyOwner)
            { _mcConverter = mcConverter; _propertyOwner = propertyOwner; }

            /// <summary>
            /// Создает обертку ProxyContext для MaContext, получаемого в параметре метода
            /// </summary>
            /// <param name="context">Internal McContext</param>
            /// <returns>Publify of McContext - Multicad.Architecture.Persistance.McPropertyCommandProxy.ProxyContext</returns>
            private ProxyContext WrapContext(ITypeDescriptorContext context)
            { return new ProxyContext(context, _propertyOwner); }
            
            #region Делегирование методов проксируемого конвертора требующих преобразования MaContext

            /// <summary>
            /// Each call wraps the incoming context in a fresh ProxyContext, so the inner converter
            /// receives a non-null context even when the caller passed null; its Instance is then
            /// the owning collection.
            /// </summary>
            public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
            { return _mcConverter.CreateInstance(WrapContext(context), propertyValues); }

            public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
            { return _mcConverter.GetCreateInstanceSupported(WrapContext(context)); }

            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            { return _mcConverter.GetProperties(WrapContext(context), value, attributes); }

            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            { return _mcConverter.GetPropertiesSupported(WrapContext(context)); }

            public override bool IsValid(ITypeDescriptorContext context, object value)
            { return _mcConverter.IsValid(WrapContext(context), value); }

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            { return _mcConverter.GetStandardValuesExclusive(WrapContext(context)); }

            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            { return _mcConverter.GetStandardValuesSupported(WrapContext(context)); }

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            { return _mcConverter.GetStandardValues(WrapContext(context)); } 

            #endregion

            #region Не используемые методы
            /// <summary>
            /// Conversion calls are forwarded in the same way, with the context swapped and all
            /// other arguments passed unchanged.
            /// </summary>
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            { return _mcConverter.CanConvertFrom(WrapContext(context), sourceType); }

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            { return _mcConverter.ConvertFrom(WrapContext(context), culture, value); }

            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            { return _mcConverter.CanConvertTo(WrapContext(context), destinationType); }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            { return _mcConverter.ConvertTo(WrapContext(context), culture, value, destinationType); }

            #endregion

            private class ProxyContext : ITypeDescriptorContext
            {
                private readonly ITypeDescriptorContext _context;
                private readonly McProperties _propertyOwner;

                /// <summary>
                /// В моделируемом случае передается опубликованный комплекс List-McProperties
                /// Любой другой контекст в сценарии не передается.
                /// Поэтому управавление реализовано только для свойств списка.
                /// </summary>
                /// <param name="context"></param>
                /// <param name="propertyOwner"></param>
                public ProxyContext(ITypeDescriptorContext context, McProperties propertyOwner)
                { _context = context; _propertyOwner = propertyOwner; }

                /// <summary>
                /// When the outer context describes this proxy, the wrapped McProperty is returned
                /// instead, so the inner converter is given the descriptor it was built for. Any
                /// other descriptor passes through unchanged, and a missing context gives null.
                /// </summary>
                public PropertyDescriptor PropertyDescriptor
                {
                    get
                    {
                        if (_context != null)
                        {
                            McPropertyCommandProxy wrappedProperty = _context.PropertyDescriptor as McPropertyCommandProxy;
                            if (wrappedProperty != null)
                                return wrappedProperty._Property;
                        }
                        return _context == null ? null : _context.PropertyDescriptor;
                    }
                }

                /// <summary>
                /// Always the owning collection, whatever instance the outer context names.
                /// </summary>
                public object Instance { get { return _propertyOwner; } }

                /// <summary>
                /// Without an outer context there are no services and no container, and
                /// OnComponentChanging reports false, so a change is never signalled as allowed.
                /// </summary>
                public object GetService(Type serviceType)
                { return _context == null ? null : _context.GetService(serviceType); }

                public bool OnComponentChanging()
                { return _context != null && _context.OnComponentChanging(); }

                public void OnComponentChanged()
                {
                    if (_context != null)
                        _context.OnComponentChanged();
                }

                public IContainer Container
                { get { return _context == null ? null : _context.Container; } }
            }
        }
    }
}
