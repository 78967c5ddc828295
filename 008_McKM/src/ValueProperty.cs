using Pelvira;
using McKM.ConsoleUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

#nullable enable
namespace McKM
{
    /// <summary> Свойство-значение </summary>
    public class ValueProperty : DynamicProperty
    {
        /// <summary> Конструктор </summary>
        public ValueProperty(IMenuItemInfo itemInfo, object owner, string propertyName, TypeConverter converter, IEnumerable<object> standartValues) :
            base(itemInfo, owner, propertyName)
        {
            // The converter and the standard-value list are required; an empty list is allowed and
            // means any value is accepted.
            if (converter == null)
            {
                throw new ArgumentNullException(Util.GetNameOf(()=>converter));
            }
            
            if (standartValues == null)
            {
                throw new ArgumentNullException(Util.GetNameOf(()=>standartValues));
            }

            _converter = converter;
            // Copied into a list so later changes to the caller's sequence do not change the
            // allowed values.
            _standardValues = standartValues.ToList();
        }

        /// <summary> Получение конвертера </summary>
        public override TypeConverter? Converter
        {
            get => _converter;
        }

        /// <summary> Создание свойства-значения с конвертером по умолчанию </summary>
        public static ValueProperty CreateWithDefaultConverter(IMenuItemInfo itemInfo, 
            object owner, 
            string propertyName, 
            IEnumerable<object> standardValues)
        {
            // Picks a converter from the owner's property type: int, double, enum, NullableConverter
            // for Nullable<T>, otherwise the type's default converter.
            var propertyType = owner.GetType().GetProperty(propertyName).PropertyType;
            TypeConverter? converter;

            if (propertyType == typeof(int))
            {
                converter = new Int32Converter();
            }
            else if (propertyType == typeof(double))
            {
                // Accepts both '.' and ',' as the decimal separator for values typed on the
                // command line.
                converter = new DoubleAnySeparateConverter();
            }
            else if (propertyType.IsEnum)
            {
                converter = new EnumConverter(propertyType);
            }
            else 
            {
                converter = Nullable.GetUnderlyingType(propertyType) != null
                    ? new NullableConverter(propertyType)
                    : TypeDescriptor.GetConverter(propertyType);
            }
            
            return new ValueProperty(itemInfo, owner, propertyName, converter, standardValues);
        }

        /// <summary> Создание свойства-Значения без стандартных значений </summary>
        public static ValueProperty CreateWithDefaultConverter(IMenuItemInfo itemInfo, object owner, string propertyName)
        {
            return CreateWithDefaultConverter(itemInfo, owner, propertyName, Enumerable.Empty<object>());
        }

        /// <inheritdoc/>
        public override ICollection GetStandardValues()
        {
            // Returned read-only so callers cannot change the allowed-value set.
            return _standardValues.AsReadOnly();
        }

        /// <inheritdoc/>
        public override bool SetValue(object val)
        {
            // Если тип некорректен и значение недопустимо или его нельзя сконвертировать
            if (val.GetType() != PropertyType &&
                (!Converter.IsValid(val) || !Converter.CanConvertFrom(val.GetType())))
            {
                return false;
            }

            // Если типы значения и конвертера не совпадают - конвертируем из типа val в тип значения,
            // иначе оставляем как есть.
            var newValue = PropertyInfo.PropertyType != val.GetType() ?
                Converter.ConvertFrom(val) : val;

            // An unchanged value returns false, so the owner's setter is not called again.
            var currValue = GetValue();
         
            // Проверка значения на равенство
            if (object.Equals(newValue, currValue))
            {
                return false;
            }

            // Если стандартные значения не заданы или newValue находится среди них,
            // устанавливаем значение владельца свойства
            if (!_standardValues.Any() || _standardValues.Any(x=>object.Equals(x, newValue)))
            {
                base.SetValue(newValue);
                return true;
            }

            return false;  
        }

        private readonly TypeConverter _converter;
        private readonly List<object> _standardValues;
    }

    /// <summary> Конвертер значений, полученных от CAD-приложения (double - например: 1,2;1.2;1.2,0)</summary>
    internal class DoubleAnySeparateConverter : DoubleConverter
    {
        /// <summary> Показывает, может ли значение быть сконвертировано </summary>
        public override bool IsValid(ITypeDescriptorContext context, object value)
        {
            // Every ',' is replaced with '.' before parsing, so "1.2" and "1,2" give the same
            // result; parsing uses the invariant culture.
            return double.TryParse(value.ToString().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var _);
        }

        /// <summary> Конвертация из типа value </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Normalised the same way as IsValid, so a value that passes the check converts the
            // same way.
            value = value.ToString().Replace(',', '.');
            return base.ConvertFrom(context, CultureInfo.InvariantCulture, value);
        }
    }
}
