using Pelvira.Architecture.ComponentModel;
using System;
using System.ComponentModel;

namespace Pelvira.Architecture
{
    /// <summary>
    /// <para>Атрибут, привязанный к свойству стиля, указывает на то, что это свойство стилизируемого свойства объекта.
    /// Таким образом можно работать со свойствами объекта не в его прямой ссылке, а через стандартные методы стилей.</para>
    /// </summary>
    internal sealed class StylePropertyAttribute : Attribute
    {
        /// <summary>
        /// Создает экземпляр атрибута 
        /// </summary>
        /// <param name="isOptional">Указывает, может ли объект не иметь этого свойства</param>
        /// <param name="isActive">Указывает, является ли свойство активным.</param>
        /// <param name="isInhereted">
        /// Укаывает, должно ли свойство, не унаследованное от родового стиля, автоматически наследоваться 
        /// вновь создаваемыми производными стилями</param>
        public StylePropertyAttribute(bool isOptional, bool isActive, bool isInhereted)
        {
            IsOptional = isOptional;
            IsActive = isActive;
            IsInhereted = isInhereted;
        }

        /// <summary>
        /// Указывает, может ли свойство присутствовать у стиля
        /// </summary>
        public bool IsOptional { get; private set; }

        /// <summary>
        /// Указывает, является ли свойство активным. 
        /// Для активных свойств стили объеков пересчитывают связанные геометрические параметры, 
        /// для неактивных свойств этого не происходит.
        /// </summary>
        public bool IsActive { get; private set; }

        /// <summary>
        /// Укаывает, должно ли свойство, не унаследованное от родового стиля, автоматически наследоваться 
        /// вновь создаваемыми производными стилями.
        /// </summary>
        public bool IsInhereted { get; private set; }
    }

    /// <summary>
    /// A property descriptor bound to one style; the same descriptor class serves both own
    /// properties and inherited copies, told apart by the inherited flag.
    /// </summary>
    internal class StyleProperty : ArchNodePropertyDescriptor
    {
        private readonly string _ownerStyleName;
        private readonly StyleNode _ownerStyle;
        private bool _isInhereted;
        private readonly TypeConverter _typeConverter;
        private bool _isOptional = true;

        public StyleProperty(StyleNode style, string propertyName, Type propertyType)
            : base(style.NodeStorage, propertyName, propertyType)
        {
            // The owner name is read once here, so renaming the style later does not change the
            // category this descriptor reports.
            _ownerStyle = style;
            // кэшируем это имя для категории, так как это может стоит дешевле, чем обращ вызов стилевого 
            // родителя при каждом запросе свойства
            _ownerStyleName = _ownerStyle.Name;
        }

        public StyleProperty(StyleNode style, string propertyName, Type propertyType, TypeConverter typeConverter)
            : this(style, propertyName, propertyType)
        {
            _typeConverter = typeConverter;
        }

        /// <summary>
        /// Стиль, содержащий данное свойство
        /// </summary>
        public StyleNode Style
        {
            get { return _ownerStyle; }
        }


        /// <summary>
        /// Показывает, можно ли не указывать данное свойство для стиля
        /// </summary>
        public bool IsOptional
        {
            get { return _isOptional; }
            set
            {
                if (_isOptional != value)
                {
                    _isOptional = value;
                }
            }
        }

        public bool IsInhereted
        {
            get { return _isInhereted; }
        }

        public override string Category
        {
            get { return _ownerStyleName; }
        }

        public override bool IsReadOnly
        {
            // Inherited copies are always read-only, so a derived style cannot edit a value that
            // belongs to its parent through this descriptor.
            get { return _isInhereted || base.IsReadOnly; }
        }

        public override TypeConverter Converter
        {
            // An explicit converter given at construction takes precedence over the one the base
            // descriptor supplies.
            get { return _typeConverter ?? base.Converter; }
        }

        /// <summary>
        /// MemberwiseClone is shallow, so the clone shares the owner style, converter and storage
        /// with the original and differs only in the inherited flag.
        /// </summary>
        public StyleProperty CloneAsInhereted()
        {
            StyleProperty inheritedProperty = (StyleProperty)MemberwiseClone();
            inheritedProperty._isInhereted = true;
            return inheritedProperty;
        }

        protected override void SetValueCore(object component, object value)
        {
            object convertedValue = value;
            TypeConverter converter = Converter;
            // The value is converted only when the converter reports it can produce the property
            // type; otherwise it is stored as given.
            if (converter != null && converter.CanConvertTo(null, PropertyType))
            {
                convertedValue = converter.ConvertTo(value, PropertyType);
            }
            base.SetValueCore(component, convertedValue);
        }
    }
}
