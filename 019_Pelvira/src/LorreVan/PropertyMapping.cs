/*
 * Builds the mapping between lorreVan class properties and IFC properties for one model. It has
 * two sources: a standard collection read from Properties.xml, and collections for the authoring
 * application read from the XML files in a PropertyMaps folder. The constructor runs
 * CreateStandardMapping first, which also fills the per-type descriptor lookup that
 * GetStandardPropertiesForType reads. It then takes the model's first IfcApplication and loads the
 * collections whose ApplicationFullName equals that application's name. Both file locations hang
 * off LorreVanDataPath, which is computed once and cached in a static field.
 */
using LorreVan.IfcAccess;
using LorreVan.PropertyMatching.Xml;
using LorreVan.Units;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;

namespace LorreVan
{
  internal class PropertyMapping
  {
    private Model _model;
    private readonly List<PropertyMapCollection> _availablePropertyMapCollections;
    private readonly PropertyMapCollection _standardLorreVanPropertyMapCollection;
    private Dictionary<Type, Dictionary<string, StandardPropertyDescriptor>> _propertiesTypeLookup;
    private static string _lorreVanDataPath;

    public PropertyMapping(Model model)
    {
      _model = model;

      // With a null model nothing else is built, so the standard collection, the available
      // collections and CurrentPropertyMapCollection all stay null.
      if (_model != null)
      {
        // This call must come first because CreateStandardMapping is where _propertiesTypeLookup
        // is created.
        _standardLorreVanPropertyMapCollection = CreateStandardMapping();

        var application = _model.XBimModel.Instances.OfType<IIfcApplication>().FirstOrDefault();
        // Without an IfcApplication entity, AvailablePropertyMapCollections stays null and no
        // current collection is chosen.
        if (application != null)
        {
          _availablePropertyMapCollections = GetAvailablePropertyMaps(PropertyMapsFolder, application.ApplicationFullName);
          // GetAvailablePropertyMaps never returns an empty list, so a current collection is
          // always set once this line runs.
          CurrentPropertyMapCollection = _availablePropertyMapCollections.FirstOrDefault();
        }
      }
    }

    public PropertyMapCollection CurrentPropertyMapCollection { get; set; }

    /// <summary>
    /// Стандартное сопоставление свойств lorreVan и IFC
    /// </summary>
    public PropertyMapCollection StandardPropertyMapCollection => _standardLorreVanPropertyMapCollection;

    /// <summary>
    /// Сопоставления свойств lorreVan - IFC для приложения, создавшего модель
    /// </summary>
    public IList<PropertyMapCollection> AvailablePropertyMapCollections => _availablePropertyMapCollections;

    /// <summary>
    /// The result is cached in a static field, so it is shared by every model and is built from the
    /// AppDomain data seen on the first access. With removeCount 1, the text after the last
    /// backslash is cut and \Data\ is appended; for example "C:\app\bin" becomes "C:\app\Data\".
    /// </summary>
    internal static string LorreVanDataPath
    {
      get
      {
        if (_lorreVanDataPath == null)
        {
          string assemplyPath = Model.AssemplyPath;
          // If the assembly path is empty and no override is present, the field stays null and is
          // recomputed on each access. The properties file name then concatenates to the bare
          // relative name "Properties.xml".
          if (!string.IsNullOrEmpty(assemplyPath))
          {
            _lorreVanDataPath = assemplyPath;
            const int removeCount = 1;
            const string folderPath = @"\Data\";
            for (int i = 0; i < removeCount; i++)
            {
              int index = _lorreVanDataPath.LastIndexOf('\\');
              if (index > -1)
              {
                _lorreVanDataPath = _lorreVanDataPath.Remove(index);
              }
            }

            _lorreVanDataPath += folderPath;
          }

          // Расположение файла свойств может быть переопределено через данные домена приложения.
          object appPropertiesXmlPathObject = AppDomain.CurrentDomain.GetData("LorreVanPropertiesXmlPath");
          // The AppDomain override replaces the assembly-based folder with everything up to and
          // including its last backslash, so "D:\cfg\Props.xml" gives "D:\cfg\". The file itself
          // is still read as Properties.xml, and an override without a backslash is ignored.
          if (appPropertiesXmlPathObject != null)
          {
            string propertiesXmlPath = appPropertiesXmlPathObject.ToString();
            int index = propertiesXmlPath.LastIndexOf('\\');
            if (index > -1)
            {
              _lorreVanDataPath = propertiesXmlPath.Remove(index + 1);
            }
          }
        }

        return _lorreVanDataPath;
      }
    }

    public string PropertiesConfigFileName
    {
      get
      {
        return LorreVanDataPath + "Properties.xml";
      }
    }

    private string PropertyMapsFolder
    {
      get
      {
        return LorreVanDataPath + "PropertyMaps\\";
      }
    }

    /// <summary>
    /// Looks up only the exact type, not its base types. A type is present only if its
    /// Properties.xml node listed at least one property; otherwise this returns null.
    /// </summary>
    public Dictionary<string, StandardPropertyDescriptor> GetStandardPropertiesForType(Type type)
    {
      Dictionary<string, StandardPropertyDescriptor> properties;
      if (_propertiesTypeLookup.TryGetValue(type, out properties))
      {
        return properties;
      }

      return null;
    }

    /// <summary>
    /// One XML file may hold several collections. Only those whose ApplicationFullName equals the
    /// given name exactly are converted, each keeping its source file name. A missing folder is
    /// treated like an empty one.
    /// </summary>
    private static List<PropertyMapCollection> GetAvailablePropertyMaps(string propertyMapsFolder, string applicationFullName)
    {
      var result = new List<PropertyMapCollection>();

      if (Directory.Exists(propertyMapsFolder))
      {
        // Считываем все файлы .xml из папки propertyMapsFolder
        var fileNames = new DirectoryInfo(propertyMapsFolder).GetFiles("*.xml").Select(file => file.FullName);
        foreach (var fileName in fileNames)
        {
          var propertyMapFile = new PropertyMapFileXmlAdapter(fileName);

          // Ищем в каждом файле карты для нужного приложения
          foreach (var propertyMapCollectionXmlElement in propertyMapFile.GetPropertyMapCollections())
          {
            if (propertyMapCollectionXmlElement.ApplicationFullName == applicationFullName)
            {
              PropertyMapCollection propertyMapColl = propertyMapCollectionXmlElement.ConvertToPropertyMapCollection(fileName);
              result.Add(propertyMapColl);
            }
          }
        }
      }

      // The empty fallback is named after the application and points at folder + name + ".xml", so
      // callers always get a collection they can add maps to and save.
      if (result.Count == 0)
      {
        // При отсутствии карт добавляем пустую карту.
        var emptyPropertyMapCollection = new PropertyMapCollection(propertyMapsFolder + applicationFullName + ".xml", applicationFullName, applicationFullName);
        result.Add(emptyPropertyMapCollection);
      }

      return result;
    }

    public PropertyMapCollection CreateStandardMapping()
    {
      _propertiesTypeLookup = new Dictionary<Type, Dictionary<string, StandardPropertyDescriptor>>();

      // Стандартная карта соответствия наименований. Не привязана к какому-либо приложению 
      var standardLorreVanPropertyMapColl = new PropertyMapCollection("StandardLorreVanPropertyCollection", "StandardLorreVanPropertyCollection", "lorreVan");

      Dictionary<string, Type> nameToTypeMap = GenerateNameToBaseObjectTypeMap();

      // Здесь реализовано создание карты соответствий свойств по стандартному файлу Properties.xml
      var propertiesXmlFile = new PropertiesFileXmlAdapter(PropertiesConfigFileName);
      foreach (ObjectXmlAdapter o in propertiesXmlFile.GetObjectNodes())
      {
        Type type;
        // Object nodes whose name matches no lorreVan class are skipped entirely, so they produce
        // neither descriptors nor maps.
        if (!nameToTypeMap.TryGetValue(o.Name, out type))
        {
          continue;
        }

        StandardPropertyXmlAdapter[] properties = o.GetStandardProperties().ToArray();

        foreach (StandardPropertyXmlAdapter property in properties)
        {
          Dictionary<string, StandardPropertyDescriptor> propertyMap;
          if (!_propertiesTypeLookup.TryGetValue(type, out propertyMap))
          {
            propertyMap = new Dictionary<string, StandardPropertyDescriptor>();
            _propertiesTypeLookup[type] = propertyMap;
          }

          StandardPropertyDescriptor descriptor = property.ConvertToStandardPropertyDescriptor(_model);
          // If a node lists the same property name twice, the later descriptor overwrites the
          // earlier one.
          propertyMap[descriptor.Name] = descriptor;
        }

        // Определяем неабстрактные классы, связанные наследованием с текущим классом lorreVan
        Type[] descendantLogicalTypes = nameToTypeMap.Values.Where(t => type.IsAssignableFrom(t) && !t.IsAbstract).ToArray();

        // Затем для каждого свойства строим для них карты
        Type nativeType = TypeMapping.GetNativeType(type);

        foreach (var property in properties)
        {
          foreach (Type ifcType in descendantLogicalTypes)
          {
            foreach (MapXmlAdapter map in property.GetMaps())
            {
              var ifcClassName = ifcType.Name;
              var sbimPropertyName = property.Name;
              // The first existing map with the same class, property, native type and IFC version
              // is dropped before the new one is added. The native type is derived from the node's
              // own class, not from each descendant, so descendants share it.
              standardLorreVanPropertyMapColl.RemovePropertyMap(ifcType, property.Name, nativeType, map.IfcVersion);
              PropertyMapInfo propertyMaping = map.ConvertToPropertyMapInfo(ifcClassName, sbimPropertyName, nativeType, property.UnitString, null);
              standardLorreVanPropertyMapColl.AddPropertyMap(propertyMaping);
            }
          }
        }
      }

      return standardLorreVanPropertyMapColl;
    }

    private static Dictionary<string, Type> GenerateNameToBaseObjectTypeMap()
    {
      var results = new Dictionary<string, Type>();
      foreach (Type type in Assembly.GetExecutingAssembly().GetTypes())
      {
        // Keys are simple type names, so two types with the same name overwrite each other and the
        // last one enumerated wins.
        if (!typeof(Internal.BaseType).IsAssignableFrom(type) && typeof(BaseRoot).IsAssignableFrom(type))
        {
          // Здесь ищутся в библиотеке все классы lorreVan, производные от BaseRoot
          results[type.Name] = type;
        }
      }

      return results;
    }
  }
}
