/*
 * Reads and writes a single property of an IFC object through an ordered list of property maps,
 * each naming a property set, a property, value and unit types, and an optional unit override.
 * GetValue looks in every property set from the collection, takes the first map whose set holds
 * the named property, and converts the raw value from the IFC unit into the wrapper's unit.
 * SetValue searches only instance property sets and does all its work inside one model
 * transaction. If no property is found, it reuses an existing set or creates one, then adds an
 * empty property. It then writes a unit-converted value of the same IFC value type, or removes the
 * property when the value is null.
 */
using LorreVan.IfcAccess;
using LorreVan.Units;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;

namespace LorreVan
{
  /// <summary>
  /// Reads and writes one lorreVan property through its list of IFC property maps. The maps are
  /// tried in order, and the first one that matches wins.
  /// </summary>
  public class PropertyWrapper
  {
    private readonly Model _model;
    private readonly IEnumerable<PropertyMapInfo> _propertyMaps;
    private readonly AbstractPropertySetCollection _pSets;
    /// <summary>
    /// The cached unit text and its flag let UnitString call Unit.ToString() at most once, even
    /// when the result is null.
    /// </summary>
    private string _unitString;
    private bool _bUnitStringIsInitialized;
    private string _propertyName;
    private string _displayName;
    private string _description;
    private UnitOfMeasure _unit;

    internal PropertyWrapper(Model model,
      IEnumerable<PropertyMapInfo> propertyMaps,
      AbstractPropertySetCollection propertySetCollection,
      string propertyName,
      string displayName,
      string description,
      UnitOfMeasure unit)
    {
      _model = model;
      _pSets = propertySetCollection;
      _propertyMaps = propertyMaps;
      _propertyName = propertyName;
      _displayName = displayName;
      _description = description;
      _unit = unit;
    }

    public string Description
    {
      get { return _description; }
    }

    public string DisplayName
    {
      get { return _displayName; }
    }

    public string Name
    {
      get { return _propertyName; }
    }

    public UnitOfMeasure Unit
    {
      get { return _unit; }
    }

    public string UnitString
    {
      get
      {
        if (!_bUnitStringIsInitialized)
        {
          _unitString = Unit != null ? Unit.ToString() : null;
          _bUnitStringIsInitialized = true;
        }
        return _unitString;
      }
    }

    /// <summary>
    /// Comes from the first map only and is empty when there are no maps, so SetValue then passes
    /// no method of measurement.
    /// </summary>
    private string PropertySetName 
    {
      get
      {
        PropertyMapInfo propertyMap = Maps.FirstOrDefault();
        if (propertyMap == null)
        {
          return string.Empty;
        }

        return propertyMap.PropertySetName;
      }
    }

    internal IEnumerable<PropertyMapInfo> Maps { get { return _propertyMaps; } }


    /// <summary>
    /// Извлекает значение свойства из модели IFC в соответствии с картой сопоставления и конвертирует его в единицу измерения свойства.
    /// </summary>
    public object GetValue()
    {
      SimpleProperty ifcProperty = null;
      PropertyMapInfo map = null;
      // Maps are checked in list order and so are same-named sets within a map; the first hit sets
      // both the property and the map whose unit override is used below.
      foreach (PropertyMapInfo m in _propertyMaps)
      {
        foreach (AbstractPropertySet ifcPropSet in _pSets.GetAllPropertySets().Where(pSet => pSet.Name == m.PropertySetName))
        {
          if (ifcPropSet.TryGetProperty(m.PropertyName, out ifcProperty))
          {
            map = m;
            break;
          }
        }

        // The inner break only leaves the set loop, so this check stops the map loop once a
        // property has been found.
        if (ifcProperty != null)
          break; 
      }

      if (ifcProperty == null)
        return null;

      IIfcValue propertyValue = ifcProperty.Value;
      if (propertyValue == null)
        return null;

      var rawValue = propertyValue.Value;

      // The map's unit override takes precedence over the unit stored on the IFC property;
      // conversion then runs from that IFC unit to Unit.
      var ifcUnitOfMeasure = this.GetIfcUnitOverwrite(map); 

      // Если в карте не задано переопределение IFC-единицы измерения. Тогда получаем IFC-единицу измерения из IFC-свойства
      if (ifcUnitOfMeasure == null)
      {
        ifcUnitOfMeasure = ifcProperty.Unit; 
      }

      if (UnitConverter.NeedToConvert(rawValue, ifcUnitOfMeasure, Unit))
      {
        rawValue = UnitConverter.ConvertValue(Convert.ToDouble(rawValue), ifcUnitOfMeasure, Unit); 
      }

      return rawValue;
    }

    /// <summary>
    /// Returns false when there is no value or when Convert.ChangeType fails with a cast or format
    /// error; any other exception, such as an OverflowException, is rethrown.
    /// </summary>
    internal bool TryGetValue<T>(out T value)
    {
      bool converted;
      object rawValue = this.GetValue();
      try
      {
        if (rawValue == null)
        {
          value = default(T);
          return false;
        }

        value  = (T)Convert.ChangeType(rawValue, typeof(T));
        converted = value != null;
      }
      catch (Exception exception)
      {
        if (exception is InvalidCastException || exception is FormatException)
        {
          value = default(T);
          converted = false;
        }
        else
        {
          throw;
        }
      }

      return converted;
    }

    /// <summary>
    /// Устанавливает значение свойства с конвертацией из единицы измерения свойства в единицу измерения IFC.
    /// Для наборов количеств (Qto) задаётся метод измерения BaseQuantities.
    /// </summary>
    public void SetValue(object value)
    {
      // For example, a set named "Qto_WallBaseQuantities" gets "BaseQuantities", which is applied
      // only if SetValue has to create a new element quantity set.
      if (this.PropertySetName.StartsWith("Qto"))
      {
        this.SetValue(value, "BaseQuantities");
      }
      else
      {
        this.SetValue(value, null);
      }
    }

    private void SetValue(object value, string methodOfMeasurement)
    {
      IEnumerable<PropertyMapInfo> propertyMaps = _propertyMaps;

      // With no maps there is no property set or value type to create, so the call fails before a
      // transaction begins.
      if (!propertyMaps.Any())
      {
        throw new InvalidOperationException(
          string.Format(
            "Попытка установить свойство {0}, для которого не определена карта. Добавьте стандартное сопоставление в properties.xml, либо вручную сопоставьте свойство.",
            Name));
      }

      AbstractPropertySet propSet = null;
      AbstractProperty prop = null;
      PropertyMapInfo map = null;

      foreach (PropertyMapInfo m in propertyMaps)
      {
        // Unlike GetValue, only instance property sets are searched here, so writes never touch
        // sets that GetValue reaches through GetAllPropertySets alone.
        foreach (AbstractPropertySet spSet in _pSets.GetInstancePropertySets().Where(pSet => pSet.Name == m.PropertySetName))
        {
          if (spSet.TryGetProperty(m.PropertyName, out prop))
          {
            propSet = spSet;
            map = m;
            break;
          }
        }

        if (prop != null)
          break;
      }

      try
      {
        // An exception raised inside the try cancels the transaction and is then rethrown.
        _model.beginTransaction(String.Format("Setting value of property"));

        // Если пустое свойство - свойство не найдено. Создаём свойство и проверяем наличие набора свойств
        if (prop == null)
        {
          // When the property is missing, the first map whose set already exists on the instance
          // is reused, so no duplicate set is created.
          foreach (PropertyMapInfo m in propertyMaps)
          {
            propSet = _pSets.GetInstancePropertySets().FirstOrDefault(pSet => pSet.Name == m.PropertySetName);
            if (propSet != null)
            {
              map = m;
              break;
            }
          }

          if (propSet == null)
          {
            // Берём первое в списке сопоставление. 
            // Если нет набора свойств, создаём его. Определяем, что это за сопоставление: свойство или количество.
            map = propertyMaps.First();
            // The category tells whether the new set must be a predefined set, a property set or
            // an element quantity.
            PropertySetCategory propertySetCategory = this.GetPropertySetCategory(map);
            propSet = _pSets.Add(map.PropertySetName, propertySetCategory);

            if (propertySetCategory == PropertySetCategory.ElementQuantity)
            {
              var propertySetQuantity = propSet.Native as IIfcElementQuantity;
              propertySetQuantity.MethodOfMeasurement = methodOfMeasurement;
           }
          }

          UnitOfMeasure unit = null;
          // The new property starts with a default instance of the map's value type and no unit;
          // the code below fills in the real value.
          IIfcValue propValue = (IIfcValue)Activator.CreateInstance(GetPropertyValueType(map.IfcValueType));

          prop = propSet.SetSingleValueProperty(map.PropertyName, propValue, unit); 
        }

        if (value != null)
        {
          // Присваивать значение можно только простому свойству
          if (prop is SimpleProperty ifcSimpleProp)
          {
            // If the stored value is null, a default instance of the map's value type stands in,
            // so the compatibility check and the later construction still have a concrete IFC
            // type.
            IIfcValue oldValue = ifcSimpleProp.Value ?? (IIfcValue)Activator.CreateInstance(GetPropertyValueType(map.IfcValueType));
            if (!IsCompatible(value, oldValue))
            {
              throw new ArgumentException(String.Format("Попытка записать в свойство типа {0} несовместимое значение типа {1}", oldValue.GetType().Name, value.GetType().Name));
            }

            // Units are resolved in this order: the map override, then the map's IfcUnit, then
            // none. Conversion runs from Unit into that IFC unit, the reverse of GetValue.
            UnitOfMeasure ifcUnitOfMeasure = this.GetIfcUnitOverwrite(map);
            
            // Если в карте не задано переопределение IFC-единицы измерения. Тогда получаем IFC-единицу измерения из карты
            if (ifcUnitOfMeasure == null)
            {
              ifcUnitOfMeasure = (map.IfcUnit != null) ? new UnitOfMeasure(_model, map.IfcUnit) : null;
            }

            if (UnitConverter.NeedToConvert(value, Unit, ifcUnitOfMeasure))
            {
              value = UnitConverter.ConvertValue(Convert.ToDouble(value), Unit, ifcUnitOfMeasure);
            }

            // The new IFC value is built from the old value's runtime type with the converted
            // value as the constructor argument, so the IFC value type of the property is kept.
            var newDataTypeValue = (IIfcValue)Activator.CreateInstance(oldValue.GetType(), value);
            propSet.SetSingleValueProperty(map.PropertyName, newDataTypeValue, ifcUnitOfMeasure); // Используем IFC-единицу измерения, так как значение уже сконвертировано из единицы lorreVan.
          }
          else
          {
            throw new NotImplementedException(String.Format("Запись свойства сложного типа {0} не реализована", prop.GetType().Name));
          }
        }
        else
        {
          // A null value removes the property, including one created a few lines above in this
          // same call.
          propSet.RemoveProperty(prop);
        }
      }
      catch (Exception)
      {
        _model.cancelTransaction();
        throw;
      }
      finally
      {
        _model.endTransaction(true);
      }
    }

    public override string ToString()
    {
      // Each call reads the model again through GetValue.
      return String.Format("{0}: {1} {2}", Name, GetValue(), UnitString);
    }

    private UnitOfMeasure GetIfcUnitOverwrite(PropertyMapInfo map)
    {
      if (string.IsNullOrEmpty(map.IfcUnitOverwrite))
      {
        return null; 
      }

      return new UnitOfMeasure(_model, map.IfcUnitOverwrite);
    }

    /// <summary>
    /// Decides whether a .NET value may be stored in a given IFC value type. For example, a Double
    /// fits an IfcReal but not an IfcCountMeasure, an Int32 fits an IfcInteger, and a String fits
    /// an IfcDescriptiveMeasure. Any other .NET type, and any case not matched by a branch, gives
    /// false.
    /// </summary>
    private static bool IsCompatible(object v1, IIfcValue v2)
    {
      if (v1 is Double)
      {
        if (v2 is IIfcMeasureValue)
        {
          if (v2 is IfcDescriptiveMeasure ||
              v2 is IfcNumericMeasure ||
              v2 is IfcCountMeasure ||
              v2 is IfcComplexNumber)
            return false;
          return true;
        }
        if (v2 is IfcSimpleValue)
        {
          if (v2 is IfcReal)
            return true;
          return false;
        }
        if (v2 is IfcDerivedMeasureValue)
        {
          if (v2 is IfcCompoundPlaneAngleMeasure ||
              v2 is IfcIntegerCountRateMeasure)
            return false;
          return true;
        }
      }
      else if (v1 is Int32)
      {
        if (v2 is IfcMeasureValue)
        {
          if (v2 is IfcDescriptiveMeasure ||
              v2 is IfcComplexNumber)
            return false;
          return true;
        }
        if (v2 is IfcSimpleValue)
        {
          if (v2 is IfcInteger || v2 is IfcReal)
            return true;
          return false;
        }
        if (v2 is IfcDerivedMeasureValue)
        {
          if (v2 is IfcCompoundPlaneAngleMeasure)
            return false;
          return true;
        }
      }
      else if (v1 is String)
      {
        if (v2 is IfcMeasureValue)
        {
          if (v2 is IfcDescriptiveMeasure)
            return true;
          return false;
        }
        if (v2 is IfcSimpleValue)
        {
          if (v2 is IfcReal ||
              v2 is IfcLogical ||
              v2 is IfcBoolean ||
              v2 is IfcInteger)
            return false;
          return true;
        }
        return false;
      }
      else if (v1 is Boolean)
      {
        if (v2 is IfcMeasureValue)
          return false;
        if (v2 is IfcSimpleValue)
        {
          if (v2 is IfcLogical || v2 is IfcBoolean)
            return true;
          return false;
        }
        return false;
      }

      return false;
    }

    private PropertySetCategory GetPropertySetCategory(PropertyMapInfo map)
    {
      // Determine we can add property or quantity to property set.
      string propertyTypeName = map.IfcPropertyType;
      if (string.IsNullOrWhiteSpace(propertyTypeName))
      {
        throw new ArgumentOutOfRangeException("map", "Property type inside the map should be provided.");
      }

      //determine property set type , 
      Type[] definedPropertySetsTypes = typeof(IIfcRoot).Assembly.GetTypes();

      // A type in the IFC assembly that has the same name as the set marks it as predefined, and
      // this check runs before the property type is considered.
      var definedPropertySetType = definedPropertySetsTypes.FirstOrDefault(a => a.Name == map.PropertySetName);
      if (definedPropertySetType != null)
      {
        return PropertySetCategory.PredefinedPropertySet;
      }

      var propertyType = definedPropertySetsTypes.FirstOrDefault(a => a.Name == propertyTypeName);

      // An unknown type name gives null here, IsAssignableFrom(null) is false, and the call ends
      // in the exception below.
      if (typeof(IIfcProperty).IsAssignableFrom(propertyType))
      {
        return PropertySetCategory.PropertySet;
      }

      if (typeof(IIfcPhysicalQuantity).IsAssignableFrom(propertyType))
      {
        return PropertySetCategory.ElementQuantity;
      }

      throw new ArgumentOutOfRangeException("map", string.Format("Cannot determine property set type from Property type {0} inside the map.", propertyTypeName));
    }

    private Type GetPropertyValueType(string valueTypeName)
    {
      if (string.IsNullOrWhiteSpace(valueTypeName))
      {
        throw new ArgumentOutOfRangeException("valueTypeName", "Value type should be provided.");
      }

      // The name is matched against every type in the IFC assembly, and the match must derive from
      // IfcValue so that Activator can create an instance for a property value.
      var valueType = (typeof(IIfcRoot).Assembly.GetTypes()).FirstOrDefault(a => a.Name == valueTypeName);

      if (valueType == null)
      {
        throw new ArgumentException(string.Format("Cannot find an ifc value type with the name '{0}'.", valueTypeName));
      }

      if (!typeof(IfcValue).IsAssignableFrom(valueType))
      {
        throw new ArgumentOutOfRangeException("valueTypeName", string.Format("Value type '{0}' should be IfcValue or its descendant.", valueTypeName));
      }

      return valueType;
    }
  }
}
