/*
 * Makes a MultiCAD property editable through the component model. Writes run inside a command, and
 * conversions see the property's owner. The constructor reduces the property name to its letters
 * and digits. SetValueCore writes through the base descriptor only after the source entity accepts
 * modification, and can then refresh all objects. The Converter getter wraps the inner converter.
 * Each converter call it overrides is forwarded with a ProxyContext, which reports the owner
 * McProperties as the instance and the undecorated McProperty as the descriptor.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Text;
using System.Globalization;
using System.Linq;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.ComponentModel
{
  /// <summary>
  /// Представляет прокси для свойств СУБД МультиКад, доступ к которым осуществляется через запуск коммад.
  /// </summary>
  /// <remarks>
  /// При запросов к свойствам типов МультиКад запускаются соответствующие комманды.
  /// </remarks>
  internal class McPropertyCommandProxy : CommandAccessPropertyDescriptorDecoratorBase
  {
    /// <summary>
    /// Инициализация нового экземпляра класса <see cref="McPropertyCommandProxy"/>.
    /// </summary>
    /// <param name="property">Свойство СУБД МультиКад для декоратора.</param>
    /// <param name="propertyOwner">Владелец свойства.</param>
    public McPropertyCommandProxy(Pelvira.McProperty property, McProperties propertyOwner, bool bUpdateAllOnSetValue) :
      base(property, getSafeName(property.Name))
    {
      // Kept for the converter wrapper, which passes it to ProxyContext as the context instance.
      _propertyOwner = propertyOwner;
      _bUpdateAllOnSetValue = bUpdateAllOnSetValue;
    }

    /// <summary>
    /// Получить корректное имя свойства.
    /// </summary>
    /// <param name="name">Имя свойства.</param>
    public static string getSafeName(string name)
    {
      // Only letters and digits survive, so "Wall Height-2" becomes "WallHeight2". A null or empty
      // name gives an empty string. Names that differ only in other characters produce the same
      // result.
      StringBuilder sb = new StringBuilder();
      if (!String.IsNullOrEmpty(name))
        foreach (char ch in name)
          if (Char.IsLetterOrDigit(ch))
            sb.Append(ch);
      return sb.ToString();
    }

    /// <summary>
    /// Реализация инстанса исполнителя команды МультиКад.
    /// </summary>
    protected override IPlatformCommandExecutor CommandExecutor =>
      new McCommandExecutor();

    /// <summary>
    /// Gets the converter for this property.
    /// </summary>
    /// <value>A <see cref="TypeConverter"/> that is used to convert the <see cref="PropertyDescriptor.PropertyType"/> of this property.</value>
    public override TypeConverter Converter
    {
      get
      {
        // A new wrapper is built on every get, around the converter of the wrapped McProperty
        // rather than this decorator's own.
        return new TypeConverterContextWrapperProxy(_Property.Converter, _propertyOwner);
      }
    }

    private McProperties _propertyOwner;
    private bool _bUpdateAllOnSetValue;

    /// <summary>
    /// Setting a value of decorating property.
    /// </summary>
    protected override void SetValueCore(object component, object value)
    {
      // The constructor only accepts a McProperty, so this cast holds for instances it builds.
      // When Source is not a McDbEntity, the value is written directly without a modify check.
      var source = ((McProperty)_Property).Source as McDbEntity;
      if (source != null)
      {
        // If TryModify returns false, the value is not written and UpdateAll is skipped, without
        // any error being raised.
        if (source.Entity.TryModify())
        {
          base.SetValueCore(component, value);
          if (_bUpdateAllOnSetValue)
          {
            // Runs only after a successful write, and only when the constructor flag asked for a
            // global refresh.
            McObjectManager.UpdateAll();
          }
        }
      }
      else
      {
        base.SetValueCore(component, value);
      }
    }

    /// <summary>
    /// Delegates each overridden TypeConverter member to the MultiCAD converter, replacing the
    /// caller's context with one tied to the property owner.
    /// </summary>
    private class TypeConverterContextWrapperProxy : TypeConverter
    {
      private readonly TypeConverter _mcConverter;
      private readonly McProperties _propertyOwner;

      public TypeConverterContextWrapperProxy(TypeConverter mcConverter, McProperties propertyOwner)
      {
        _mcConverter = mcConverter;
        _propertyOwner = propertyOwner;
      }

      /// <summary>
      /// A ProxyContext is created even for a null context. Its members then return null or false
      /// instead of throwing.
      /// </summary>
      private ProxyContext WrapContext(ITypeDescriptorContext context)
      {
        return new ProxyContext(context, _propertyOwner);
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

      private class ProxyContext : ITypeDescriptorContext
      {
        private readonly ITypeDescriptorContext _context;
        private readonly McProperties _propertyOwner;

        public ProxyContext(ITypeDescriptorContext context, McProperties propertyOwner)
        {
          _context = context;
          _propertyOwner = propertyOwner;
        }

        public PropertyDescriptor PropertyDescriptor
        {
          get
          {
            if (_context != null)
            {
              // When the grid's descriptor is one of these proxies, the inner McProperty is
              // returned instead. The MultiCAD converter therefore sees its own descriptor type,
              // not the decorator.
              var commandProxy = _context.PropertyDescriptor as McPropertyCommandProxy;
              if (commandProxy != null)
              {
                return commandProxy._Property;
              }
            }
            // Descriptors that are not proxies, including null, pass through unchanged.
            return _context != null ? _context.PropertyDescriptor : null;
          }
        }

        public object GetService(Type serviceType)
        {
          return _context != null ? _context.GetService(serviceType) : null;
        }

        public object Instance
        {
          get
          {
            // Always the owner McProperties, whatever instance the original context held, so
            // converters can reach sibling properties.
            return _propertyOwner;
          }
        }

        public bool OnComponentChanging()
        {
          // With no context this returns false.
          return _context != null && _context.OnComponentChanging();
        }

        public void OnComponentChanged()
        {
          if (_context != null) _context.OnComponentChanged();
        }

        public System.ComponentModel.IContainer Container
        {
          get { return _context != null ? _context.Container : null; }
        }
      }
    }
  }
}
