using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorreVan.IfcAccess;
using LorreVan.Units;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Xbim.Ifc4.Interfaces;

namespace LorreVan
{
  #region Handler to map custom properties to or from Ifc-representation of object

  /// <summary>
  /// Contains information about the mapping of mapped ifc-property.
  /// </summary>
  public class PropertyMapInfo
  {
    /// <summary>
    /// Gets the mapped LorreVan.-class name (e.g. "Element", "Window", "Wall").
    /// </summary>
    public string SbimClassName { get; private set; }

    /// <summary>
    /// Gets the standard property name (e.g. "Height", "Area", "Volume").
    /// </summary>
    public string StandardPropertyName { get; private set; }

    /// <summary>
    /// Gets the mapped standard property name (e.g. "Element.Height", "Element.Area", "Element.Volume").
    /// </summary>
    public string StandardCompoundPropertyName => SbimClassName + "." + StandardPropertyName;

    /// <summary>
    /// Gets the name of the mapped LorreVan.-property (e.g. "Width", "Height").
    /// </summary>
    public string PropertyName { get; private set; }

    /// <summary>
    /// Gets the ifc-property set name (e.g. "Pset_ElementCommon", "Pset_WindowCommon").
    /// </summary>
    public string PropertySetName { get; private set; }

    /// <summary>
    /// Gets the ifc-version (e.g. "IFC2x3", "IFC4").
    /// </summary>
    public string IfcVersion { get; private set; }

    /// <summary>
    /// Gets the type of the wrapped ifc-object (e.g. typeof(IIfcElement), typeof(IIfcBeam)).
    /// </summary>
    public Type IfcOwnerType { get; private set; }

    /// <summary>
    /// Gets the ifc-property type (e.g. "IfcSimpleProperty", "IfcPropertyListValue").
    /// </summary>
    public string IfcPropertyType { get; private set; }

    /// <summary>
    /// Gets the name of the ifc-value type (e.g. "IfcQuantityLength").
    /// </summary>
    public string IfcValueType { get; private set; }

    /// <summary>
    /// Gets the unit with which the ifc-value is given (e.g "mm", "cm" or "m").
    /// </summary>
    public string IfcUnit { get; private set; }

    /// <summary>
    /// Preset unit that takes precedence over IfcUnit when one is given.
    /// </summary>
    public string IfcUnitOverwrite { get; private set; }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="sbimClassName">Class name of LorreVan class (e.g. "Element", "Door", "Wall").</param>
    /// <param name="standardPropertyName">Name of the standard LorreVan property (e.g. "Height", "Area", "Volume").</param>
    /// <param name="property">Property object.</param>
    /// <param name="owner">Owner of the mapped property.</param>
    /// <param name="ifcPresetUnit">Preset unit in ifc (e.g. "mm", "m", ...). Other that the preset unit, can still be set in ifc.</param>
    public PropertyMapInfo(string sbimClassName, string standardPropertyName, SimpleProperty property, BaseRoot owner, string ifcPresetUnit)
        : this(sbimClassName, standardPropertyName, property.PropertySet.Name, property.Name, owner.Native.GetType(), property.Native.GetType().Name, property.Value.GetType().Name,
              property.Model.IfcVersion, property.Unit?.ToString(), ifcPresetUnit)
    {
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="sbimClassName">Name of LorreVan class.</param>
    /// <param name="standardPropertyName">Name of the standard LorreVan property (e.g. "Height", "Area", "Volume").</param>
    /// <param name="propertySetName">Ifc-PropertySet.Name (e.g. "Pset_WindowCommon", "Pset_Elemen")</param>
    /// <param name="propertyName">Ifc-SingleProperty.Name (e.g. "IsExternal", "Area", "GrossArea")</param>
    /// <param name="ifcOwnerType">Type of Ifc-Object</param>
    /// <param name="ifcPropertyType">Type of Ifc-SingleProperty</param>
    /// <param name="ifcValueType">Type of Ifc-Value</param>
    /// <param name="ifcVersion">Model.IfcVersion</param>
    /// <param name="ifcUnit">Ifc-Unit of the given value (e.g. "[mm]", "DERIVED_Unit")</param>
    /// <param name="ifcUnitOverwrite">Preset unit in ifc, overriding the given ifc-unit.</param>
    public PropertyMapInfo(string sbimClassName, string standardPropertyName,
        string propertySetName, string propertyName,
        Type ifcOwnerType, string ifcPropertyType, string ifcValueType,
        string ifcVersion, string ifcUnit, string ifcUnitOverwrite)
    {
      SbimClassName = sbimClassName;
      StandardPropertyName = standardPropertyName;

      PropertyName = propertyName;
      PropertySetName = propertySetName;

      IfcOwnerType = ifcOwnerType;

      IfcUnit = ifcUnit;
      IfcUnitOverwrite = ifcUnitOverwrite;

      IfcPropertyType = ifcPropertyType;
      IfcValueType = ifcValueType;

      IfcVersion = ifcVersion;
    }

    /// <summary>
    /// Copies every field into a new instance; IfcOwnerType is shared, since Type objects are not
    /// copied.
    /// </summary>
    public PropertyMapInfo Clone()
    {
      return new PropertyMapInfo(
        SbimClassName,
        StandardPropertyName,
        PropertySetName,
        PropertyName,
        IfcOwnerType,
        IfcPropertyType,
        IfcValueType,
        IfcVersion,
        IfcUnit,
        IfcUnitOverwrite);
    }
  }

  /// <summary>
  /// Contains information about the mapping of mapped ifc-property.
  /// </summary>
  public class MaterialMapInfo
  {
    /// <summary>
    /// Gets the name of the mapped LorreVan.Material (e.g. "ConcreteC25/30").
    /// </summary>
    public string MaterialName { get; private set; }

    /// <summary>
    /// Gets the ifc-class name of the mapped ifc-material (e.g. "IfcMaterial", "IfcMaterialLayer").
    /// </summary>
    public string IfcClassName { get; private set; }

    /// <summary>
    /// Constructor.
    /// </summary>
    public MaterialMapInfo(string materialName, string ifcClassName)
    {
      MaterialName = materialName;
      IfcClassName = ifcClassName;
    }

    public MaterialMapInfo Clone()
    {
      return new MaterialMapInfo(
        MaterialName,
        IfcClassName);
    }
  }

  /// <summary>
  /// Contains all property mappings, mapping standard properties (e.g. "Height", "Area") to properties of ifc-objects.
  /// </summary>
  public class PropertyMapCollection
  {
    private readonly List<PropertyMapInfo> _propertyMaps;
    private readonly List<KeyValuePair<string, MaterialMapInfo>> _materialMaps;

    /// <summary>
    /// Chains to the parameterless constructor so both lists exist and IsModified starts false.
    /// </summary>
    public PropertyMapCollection(string collectionFileName, string collectionName, string applicationFullName)
        : this()
    {
      ApplicationFullName = applicationFullName;
      CollectionFileName = collectionFileName;
      CollectionName = collectionName;
    }

    public PropertyMapCollection()
    {
      _propertyMaps = new List<PropertyMapInfo>();
      _materialMaps = new List<KeyValuePair<string, MaterialMapInfo>>();
      IsModified = false;
    }

    /// <summary>
    /// Gets the property-maps.
    /// </summary>
    public IEnumerable<PropertyMapInfo> PropertyMaps { get { return _propertyMaps; } }

    /// <summary>
    /// Gets the material-maps.
    /// </summary>
    public IEnumerable<KeyValuePair<string, MaterialMapInfo>> MaterialMaps { get { return _materialMaps; } }

    /// <summary>
    /// Gets the application-full-name of LorreVanAPI.
    /// </summary>
    internal string ApplicationFullName { get; private set; }

    /// <summary>
    /// Gets the file-name / file-path of the collection on disk. 
    /// </summary>
    internal string CollectionFileName { get; set; }

    /// <summary>
    /// Gets a value indicating whether new PropertyMaps have been added for saving.
    /// </summary>
    public bool IsModified { get; private set; }

    /// <summary>
    /// Gets the unique name of this collection.
    /// </summary>
    public string CollectionName { get; internal set; }

    /// <summary>
    /// Maps are added through the Add methods, which set IsModified on the copy, so the source flag
    /// is copied last to restore it.
    /// </summary>
    public PropertyMapCollection Clone()
    {
      var res = new PropertyMapCollection();
      res.CollectionName = CollectionName;
      res.CollectionFileName = CollectionFileName;
      res.ApplicationFullName = ApplicationFullName;

      foreach(var pm in _propertyMaps)
      {
        res.AddPropertyMap(pm.Clone());
      }
      foreach(var mm in _materialMaps)
      {
        res.AddMaterialMap(mm.Key, mm.Value.Clone());
      }

      res.IsModified = IsModified;

      return res;
    }

    /// <summary>
    /// Stores changed settings in file.
    /// </summary>
    public void WriteToFile()
    {
      // Nothing is written unless a map was added or removed since the last save or construction.
      if(IsModified)
      {
        PropertyMatching.Xml.PropertyMapFileXmlAdapter.SaveToXmlDocument(this);
        IsModified = false;
      }
    }

    #region Get mappings

    /// <summary>
    /// The baseObject argument is not used in the filter; matching is on class name and standard
    /// property name only.
    /// </summary>
    public IEnumerable<PropertyMapInfo> GetPropertyMaps(string sbimClassName, string standardPropertyName, BaseRoot baseObject)
    {
      return _propertyMaps.Where(a => a.SbimClassName == sbimClassName && a.StandardPropertyName == standardPropertyName);
    }

    /// <summary>
    /// Matches maps whose stored owner type is the given ifc class or one of its base types or
    /// interfaces.
    /// </summary>
    internal IEnumerable<PropertyMapInfo> GetPropertyMaps(Type baseObjectType, System.Type ifcClass)
    {
      var baseObjectTypeName = baseObjectType.Name;
      return _propertyMaps.Where(mapKvp =>
          mapKvp.SbimClassName == baseObjectTypeName &&
          mapKvp.IfcOwnerType.IsAssignableFrom(ifcClass));
    }

    /// <summary>
    /// Despite the name, this compares against MaterialMapInfo.MaterialName, not the key.
    /// </summary>
    internal IEnumerable<KeyValuePair<string, MaterialMapInfo>> GetMaterialMapsByIfcName(string ifcMaterialName)
    {
      return _materialMaps.Where(a => a.Value.MaterialName == ifcMaterialName);
    }

    public IEnumerable<MaterialMapInfo> GetMaterialMapsByBaseName(string materialName)
    {
      return _materialMaps.Where(a => a.Key == materialName).Select(a => a.Value);
    }
    #endregion

    #region Add/Remove mappings

    /// <summary>
    /// A map with the same class, standard property, owner type, property set and property name is
    /// replaced rather than duplicated; the ifc version is not part of this key.
    /// </summary>
    public void AddPropertyMap(PropertyMapInfo propertyMapInfo)
    {
      // first, remove the old map with this name (if exists)
      _propertyMaps.RemoveAll(map =>
          map.SbimClassName == propertyMapInfo.SbimClassName &&
          map.StandardPropertyName == propertyMapInfo.StandardPropertyName &&
          map.IfcOwnerType == propertyMapInfo.IfcOwnerType &&
          map.PropertySetName == propertyMapInfo.PropertySetName &&
          map.PropertyName == propertyMapInfo.PropertyName);

      // add new map
      _propertyMaps.Add(propertyMapInfo);
      IsModified = true;
    }

    /// <summary>
    /// Only one earlier entry with the same key and material name is removed, so at most one
    /// duplicate is dropped per call.
    /// </summary>
    public void AddMaterialMap(string compoundName, MaterialMapInfo materialMapInfo)
    {
      var newMap = new KeyValuePair<string, MaterialMapInfo>(compoundName, materialMapInfo);

      // remove old map of the same material (if exists)
      var list = _materialMaps.Where(a => a.Key == newMap.Key && a.Value.MaterialName == newMap.Value.MaterialName);
      if(list.Any())
      {
        _materialMaps.Remove(list.First());
      }

      _materialMaps.Add(newMap);
      IsModified = true;
    }

    public void RemoveMaterialMap(string baseMaterialName, MaterialCollection ifcMaterial)
    {
      RemoveMaterialMap(baseMaterialName, ifcMaterial.Name);
    }

    public void RemovePropertyMap(string sbimClassName, string standardPropertyName, BaseObject propertyOwner)
    {
      RemovePropertyMap(sbimClassName, standardPropertyName, propertyOwner.Native.GetType(), propertyOwner.Model.IfcVersion);
    }

    internal void RemovePropertyMap(System.Type sbimClass, string standardPropertyName, System.Type ifcClass,
        string ifcVersion)
    {
      RemovePropertyMap(sbimClass.Name, standardPropertyName, ifcClass, ifcVersion);
    }

    /// <summary>
    /// Ifc versions are compared case-insensitively, so "ifc4" matches "IFC4"; only the first match
    /// is removed and IsModified changes only when something was removed.
    /// </summary>
    internal void RemovePropertyMap(string sbimClassName, string standardPropertyName, System.Type ifcClass,
        string ifcVersion)
    {
      var list = _propertyMaps.Where(map =>
          map.SbimClassName == sbimClassName &&
          map.StandardPropertyName == standardPropertyName &&
          map.IfcOwnerType == ifcClass &&
          map.IfcVersion.ToUpper(CultureInfo.InvariantCulture) == ifcVersion.ToUpper(CultureInfo.InvariantCulture)
          );
      if(list.Any())
      {
        _propertyMaps.Remove(list.First());
        IsModified = true;
      }
    }

    private void RemoveMaterialMap(string baseName, string ifcMaterialName)
    {
      var list = _materialMaps.Where(a => a.Key == baseName && a.Value.MaterialName == ifcMaterialName);
      if(list.Any())
      {
        _materialMaps.Remove(list.First());
        IsModified = true;
      }
    }

    #endregion
  }

  /// <summary>
  /// Reads and writes one standard property of an owner object, preferring the mapped ifc property
  /// over the standard one.
  /// </summary>
  public class Property
  {
    private readonly BaseRoot _owner;
    private readonly string _propertyName;

    #region constructor

    internal Property(BaseRoot owner, PropertyWrapper standardProperty, PropertyWrapper mappedProperty)
    {
      _owner = owner;
      _propertyName = standardProperty.Name;
      StandardProperty = standardProperty;
      MappedProperty = mappedProperty;
    }

    #endregion constructor

    /// <summary>
    /// Gets the default unit of this property.
    /// </summary>
    public UnitOfMeasure Unit => StandardProperty.Unit;

    /// <summary>
    /// Gets the name of the property.
    /// </summary>
    public string Name => StandardProperty.Name;

    /// <summary>
    /// Gets the name of the property as it is displayed (e.g. "Area (m2)").
    /// </summary>
    public string DisplayName => StandardProperty.DisplayName;

    /// <summary>
    /// Gets a description of the property.
    /// </summary>
    public string Description => StandardProperty.Description;

    internal PropertyWrapper MappedProperty { get; private set; }
    internal PropertyWrapper StandardProperty { get; private set; }

    #region Getter/Setter of the property

    /// <summary>
    /// Returns null when neither property yields a value, so a missing value and a stored null look
    /// the same.
    /// </summary>
    public object GetValue()
    {
      if(!TryGetValue<object>(out var value)) { return null; }

      return value;
    }

    /// <summary>
    /// Throws instead of returning default(T) when no value can be read.
    /// </summary>
    public T GetValue<T>()
    {
      if(TryGetValue(out T value))
      {
        return value;
      }
      throw new InvalidOperationException("Cannot get property value.");
    }

    public T GetValue<T>(T defaultValue)
    {
      return GetValue(() => defaultValue);
    }

    /// <summary>
    /// Gets the internally mapped property-value from ifc or retreives the value from ifc-attributes, and returns 
    /// the value. If both attempts fail, it will return the value obtained from the 'defaultGetter'-function.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="defaultGetter">Function that yields a value if other options fail (e.g. () => true).</param>
    /// <returns></returns>
    internal T GetValue<T>(Func<T> defaultGetter)
    {
      if(defaultGetter == null) throw new ArgumentNullException("defaultGetter");

      TryGetValue<T>(out T val, defaultGetter);
      return val;
    }

    public bool TryGetValue<T>(out T value)
    {
      return TryGetValue<T>(out value, null);
    }

    /// <summary>
    /// Lookup order is mapped property, then standard property, then the default getter; a default
    /// getter always counts as success.
    /// </summary>
    private bool TryGetValue<T>(out T value, Func<T> defaultGetter)
    {
      if(TryGetValue<T>(MappedProperty, out value)) { return true; }
      if(TryGetValue<T>(StandardProperty, out value)) { return true; }

      value = default(T);

      if(defaultGetter != null)
      {
        value = defaultGetter();
        return true;
      }
      return false;
    }

    public void SetValue(object value)
    {
      SetValue(value, null);
    }

    /// <summary>
    /// The mapped property is written first; the attribute setter, when given, replaces writing the
    /// standard property rather than adding to it.
    /// </summary>
    internal void SetValue<T>(T value, Action<T> setterForAttributes)
    {
      _owner.StartObjectChange("");
      try
      {
        var anySuccess = TrySetValue(MappedProperty, value);

        // set the value either via property (if available) or via direct ifc-setter.
        if(setterForAttributes != null)
        {
          setterForAttributes(value);
          anySuccess = true;
        }
        else if(TrySetValue(StandardProperty, value))
        {
          anySuccess = true;
        }

        // Fails only when nothing was written at all; a write to the mapped property alone counts
        // as success.
        if(!anySuccess)
        {
          throw new InvalidOperationException(
              string.Format("Cannot set value {0} neither to ifc-attribute, nor to mapped property {1}.",
                  value, _propertyName));
        }
      }
      catch(Exception)
      {
        // when an exception occurs, discard all changes:
        _owner.CancelObjectChange();
        throw;
      }
      finally
      {
        _owner.FinishObjectChange();
      }
    }

    private bool TryGetValue<T>(PropertyWrapper property, out T value)
    {
      if(property != null
          && property.TryGetValue(out value))
      {
        return true;
      }
      value = default(T);
      return false;
    }

    /// <summary>
    /// A property with no maps is treated as unwritable, so its value is not set.
    /// </summary>
    private bool TrySetValue(PropertyWrapper property, object value)
    {
      if(property != null)
      {
        if(System.Linq.Enumerable.Any<PropertyMapInfo>(property.Maps))
        {
          property.SetValue(value);
          return true;
        }
        return false;
      }
      return false;
    }

    #endregion Getter/Setter of the mapped property

    public override string ToString()
    {
      return string.Format("{0}: {1}", Name, GetValue());
    }
  }
}
#endregion Handler to map custom properties to or from Ifc-representation of object
