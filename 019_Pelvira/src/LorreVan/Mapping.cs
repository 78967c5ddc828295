/*
 * Maps between the library's own object classes and the IFC2x3 entity classes of the xBIM model,
 * in both directions, and loads the property-mapping collections that go with them. The
 * constructor fills two tables first. Class maps pair a library class with an IFC entity class, an
 * optional IFC type-object class, a default flag and an optional display type. Template maps pair
 * an object class with its template class. Then the constructor checks the defaults, builds the
 * standard property collection from Properties.xml, and loads the collections saved for the
 * model's IfcApplication. The lookup methods only read the finished tables, so they work once
 * construction has finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using LorreVan.Internal;
using Xbim.Ifc2x3.Kernel;
using Xbim.Ifc2x3.ProductExtension;
using Xbim.Ifc2x3.SharedBldgElements;
using Xbim.Ifc2x3.UtilityResource;
using Xbim.Ifc2x3.HVACDomain;
using Xbim.Ifc2x3.ElectricalDomain;
using Xbim.Ifc2x3.MaterialResource;
using Xbim.Ifc2x3.SharedBldgServiceElements;
using Xbim.Ifc2x3.SharedComponentElements;

namespace LorreVan
{
    /// <summary>
    /// Holds the class, template and property mappings for one Model; every table is filled in the
    /// constructor and only read afterwards.
    /// </summary>
    internal class Mapping
    {
        /// <summary>
        /// The steps run in a fixed order: registration, then CheckMapping, then Properties.xml,
        /// then LoadAvailablePropertyMaps. The last step needs the standard collection from the
        /// step before it.
        /// </summary>
        internal Mapping(Model model)
        {
            // Must be set first, because the folder paths and the IfcApplication lookup below read
            // DataFolderPath and XBimModel through this field.
            this.m_model = model;

            #region AddClassMap

            //Architecture
            AddClassMap(typeof(LorreVan.Architecture.AxisGrid), typeof(IfcGrid), null, true);
            AddClassMap(typeof(Site), typeof(IfcSite), null, true);
            AddClassMap(typeof(Building), typeof(IfcBuilding), null, true);
            AddClassMap(typeof(Storey), typeof(IfcBuildingStorey), null, true);
            AddClassMap(typeof(Space), typeof(IfcSpace), null, true);
            AddClassMap(typeof(LorreVan.Architecture.CurtainWall), typeof(IfcCurtainWall), null, true);
            AddClassMap(typeof(LorreVan.Architecture.Door), typeof(IfcDoor), null, true);
            AddClassMap(typeof(LorreVan.Architecture.Window), typeof(IfcWindow), null, true);
            AddClassMap(typeof(LorreVan.Architecture.Opening), typeof(IfcOpeningElement), null, true);
            AddClassMap(typeof(LorreVan.Architecture.Convex), typeof(IfcProjectionElement), null, true);
            // LineWall and ArcWall share IfcWallStandardCase, so the reverse lookup in GetBaseType
            // returns both entries for such a wall, and the caller picks one of them.
            AddClassMap(typeof(LineWall), typeof(IfcWallStandardCase), null, true, typeof(AxisWall));
            AddClassMap(typeof(ArcWall), typeof(IfcWallStandardCase), null, false, typeof(AxisWall));
            AddClassMap(typeof(PolyWall), typeof(IfcWall), null, true);
            AddClassMap(typeof(LorreVan.Architecture.Slab), typeof(IfcSlab), null, true);
            AddClassMap(typeof(LorreVan.Architecture.Column), typeof(IfcColumn), null, true);
            AddClassMap(typeof(LorreVan.Architecture.Stair), typeof(IfcStair), null, true);
            AddClassMap(typeof(LorreVan.Architecture.Roof), typeof(IfcRoof), null, true);
            AddClassMap(typeof(LorreVan.Architecture.Covering), typeof(IfcCovering), null, true);
            AddClassMap(typeof(VirtualElement), typeof (IfcVirtualElement), null, true);

            //Technological
            AddClassMap(typeof(LorreVan.Technological.PipeSegment), typeof(IfcFlowSegment), typeof(IfcPipeSegmentType), true);
            AddClassMap(typeof(LorreVan.Technological.CableSegment), typeof(IfcFlowSegment), typeof(IfcCableSegmentType), true);
            AddClassMap(typeof(LorreVan.Technological.CableCarrierSegment), typeof(IfcFlowSegment), typeof(IfcCableCarrierSegmentType), true);
            AddClassMap(typeof(LorreVan.Technological.DuctSegment), typeof(IfcFlowSegment), typeof(IfcDuctSegmentType), true);
            AddClassMap(typeof(LorreVan.Technological.PipeFitting), typeof(IfcFlowFitting), typeof(IfcPipeFittingType), true);
            AddClassMap(typeof(LorreVan.Technological.DuctFitting), typeof(IfcFlowFitting), typeof(IfcDuctFittingType), true);
            AddClassMap(typeof(LorreVan.Technological.CableCarrierFitting), typeof(IfcFlowFitting), typeof(IfcCableCarrierFittingType), true);
            AddClassMap(typeof(LorreVan.Technological.Transformer), typeof(IfcEnergyConversionDevice), typeof(IfcTransformerType), true);
            AddClassMap(typeof(LorreVan.Technological.Motor), typeof(IfcEnergyConversionDevice), typeof(IfcElectricMotorType), true);
            AddClassMap(typeof(LorreVan.Technological.ElectricEnergyConversionDevice), typeof(IfcEnergyConversionDevice), null, true);
            AddClassMap(typeof(LorreVan.Technological.ElectricalOutlet), typeof(IfcFlowTerminal), typeof(IfcOutletType), true);
            AddClassMap(typeof(LorreVan.Technological.Lamp), typeof(IfcFlowTerminal), typeof(IfcLampType), true);
            AddClassMap(typeof(LorreVan.Technological.LightFixture), typeof(IfcFlowTerminal), typeof(IfcLightFixtureType), true);
            AddClassMap(typeof(LorreVan.Technological.ElectricHeater), typeof(IfcFlowTerminal), typeof(IfcElectricHeaterType), true);
            AddClassMap(typeof(LorreVan.Technological.ElectricalAppliance), typeof(IfcFlowTerminal), typeof(IfcElectricApplianceType), true);
            AddClassMap(typeof(LorreVan.Technological.ElectricDistributionPoint), typeof(IfcElectricDistributionPoint), typeof(IfcProtectiveDeviceType), true);

            // DistributionFlowElement gets two maps with one default. An IfcFlowController that
            // has an IfcFlowControllerType maps back to it through the second entry.
            AddClassMap(typeof(LorreVan.Technological.DistributionFlowElement), typeof(IfcDistributionFlowElement), null, true);
            AddClassMap(typeof(LorreVan.Technological.DistributionFlowElement), typeof(IfcFlowController), typeof(IfcFlowControllerType), false);

            AddClassMap(typeof(LorreVan.Technological.DistributionPort), typeof(IfcDistributionPort), null, true);

            //Others
            AddClassMap(typeof(EquipmentFoot), typeof(IfcDiscreteAccessory), null, true);

            //Materials
            AddClassMap(typeof(Material), typeof(IfcMaterial), null, true);
            AddClassMap(typeof(MaterialLayer), typeof(IfcMaterialLayer), null, true);
            AddClassMap(typeof(MaterialLayerSet), typeof(IfcMaterialLayerSet), null, true);
            AddClassMap(typeof(MaterialLayerSetUsage), typeof(IfcMaterialLayerSetUsage), null, true);

            //Project
            AddClassMap(typeof(Project), typeof(IfcProject), null, true);
            #endregion

            #region AddTemplateMap

            // Each call records an object-to-template pair. When an IFC type class is given, the
            // call also registers a default class map for the template class itself.
            AddTemplateMap<LorreVan.Architecture.Door, LorreVan.Architecture.DoorType>(typeof(IfcDoorStyle));
            AddTemplateMap<LorreVan.Architecture.Window, LorreVan.Architecture.WindowType>(typeof(IfcWindowStyle));
            AddTemplateMap<LorreVan.Architecture.Covering, LorreVan.Architecture.CoveringType>(typeof(IfcCoveringType));

            AddTemplateMap<LorreVan.Technological.PipeSegment, LorreVan.Technological.PipeSegmentType>(typeof(IfcPipeSegmentType));
            AddTemplateMap<LorreVan.Technological.CableSegment, LorreVan.Technological.CableSegmentType>(typeof(IfcCableSegmentType));
            AddTemplateMap<LorreVan.Technological.LightFixture, LorreVan.Technological.LightFixtureType>(typeof(IfcLightFixtureType));
            // No IFC type class is given here, so only the template pair is stored and the
            // template class gets no class map.
            AddTemplateMap<LorreVan.Technological.ElectricDistributionPoint, LorreVan.Technological.ElectricDistributionPointType>();
            AddTemplateMap<LorreVan.Technological.ElectricHeater, LorreVan.Technological.ElectricHeaterType>(typeof(IfcElectricHeaterType));
            AddTemplateMap<LorreVan.Technological.Lamp, LorreVan.Technological.LampType>(typeof(IfcLampType));
            AddTemplateMap<LorreVan.Technological.ElectricalOutlet, LorreVan.Technological.ElectricalOutletType>();
            AddTemplateMap<LorreVan.Technological.ElectricalAppliance, LorreVan.Technological.ElectricalApplianceType>();
            AddTemplateMap<LorreVan.Technological.Transformer, LorreVan.Technological.TransformerType>(typeof(IfcTransformerType));

            AddTemplateMap<LorreVan.Technological.Motor, LorreVan.Technological.MotorType>();

            AddTemplateMap<ArbitraryWall, LorreVan.Architecture.WallType>(typeof(IfcWallType));
            AddTemplateMap<LorreVan.Architecture.Slab, LorreVan.Architecture.SlabType>(typeof(IfcSlabType));
            AddTemplateMap<LorreVan.Architecture.Column, LorreVan.Architecture.ColumnType>(typeof(IfcColumnType));
            #endregion

            // Runs after every AddClassMap and AddTemplateMap call, so that template class maps
            // are checked as well.
            CheckMapping();

            // XmlDocument.Load throws when the file is missing or malformed, and the constructor
            // fails with it.
            this.m_propertiesConfigFile.Load(PropertiesConfigFileName);
            this.m_standardLorreVanPropertyMapCollection = new StandardMappingLoader().GetStandardMapping(this.m_propertiesConfigFile);

            // Property collections are loaded only when the model holds an IfcApplication; the
            // first one found is used. Without one, no collections are loaded and
            // CurrentPropertyMapCollection stays null.
            var application = this.m_model.XBimModel.Instances.OfType<IfcApplication>().FirstOrDefault();
            if (application != null)
            {
                this.LoadAvailablePropertyMaps(application.ApplicationFullName);
                // After LoadAvailablePropertyMaps the list holds at least one entry. Which entry
                // comes first depends on the order in which the directory lists its files.
                this.CurrentPropertyMapCollection = this.m_availablePropertyMapCollections.FirstOrDefault();
            }
        }

        /// <summary>
        /// Null when the model has no IfcApplication; otherwise it starts as the first available
        /// collection and callers may replace it.
        /// </summary>
        public PropertyMapCollection CurrentPropertyMapCollection { get; set; }

        internal PropertyMapCollection StandardPropertyMapCollection
        {
            get
            {
                return this.m_standardLorreVanPropertyMapCollection;
            }
        }

        internal IList<PropertyMapCollection> AvailablePropertyMapCollections
        {
            get
            {
                return this.m_availablePropertyMapCollections;
            }
        }

        internal XmlDocument PropertiesConfig
        {
            get
            {
                return this.m_propertiesConfigFile;
            }
        }

        internal string PropertiesConfigFileName
        {
            get
            {
                // The file name is appended with no separator, so DataFolderPath must already end
                // with one.
                return this.m_model.DataFolderPath + "Properties.xml";
            }
        }

        private string PropertyMapsFolder
        {
            get
            {
                // Built the same way as PropertiesConfigFileName, with a trailing backslash so
                // that file names can be appended directly.
                return this.m_model.DataFolderPath + @"PropertyMaps\";
            }
        }

        /// <summary>
        /// Finds the IFC entity class a library class wraps, using reflection on the constructors
        /// the class itself declares (public or not). A constructor qualifies when it has two
        /// parameters, a Model first and an IPersistEntity second. If several qualify, the last one
        /// checked wins.
        /// </summary>
        internal static Type GetNativeType(Type objectType)
        {
            Type nativeType = null;
            var objectConstructors = objectType.GetConstructors(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            foreach (var constructor in objectConstructors)
            {
                if (constructor.DeclaringType != objectType)
                    continue; //Inherited constructors

                var parameters = constructor.GetParameters();
                if (parameters.Count() == 2)
                    if (typeof(Model).IsAssignableFrom(parameters[0].ParameterType))
                        if (typeof(Xbim.Common.IPersistEntity).IsAssignableFrom(parameters[1].ParameterType))
                            nativeType = parameters[1].ParameterType;
            }
            // Throws FormatException when no constructor of that shape exists.
            if (nativeType == null)
                throw new FormatException(String.Format("Класс {0} не содержит объявления конструктора с сигнатурой (Model, IfcNativeType). Архитектура LorreVan предполагает, что все наследники BaseRoot должны содержать такой конструктор.", objectType.Name));
            return nativeType;
        }

        public Type GetTemplateTypeOf(Type baseType)
        {
            // Matches the object class exactly, so a subclass of a registered object class gets
            // null unless it has its own template map.
            TemplateMap map = this.m_templateMaps.FirstOrDefault(a => a.ObjectType == baseType);
            return map == null ? null : map.TemplateType;
        }

        public Type GetBaseObjectTypeFromTemplateType(Type templateType)
        {
            // The reverse of GetTemplateTypeOf, again by exact type and first match in
            // registration order.
            TemplateMap map = this.m_templateMaps.FirstOrDefault(a => a.TemplateType == templateType);
            return map == null ? null : map.ObjectType;
        }

        /// <summary>
        /// Returns the maps of baseType and of every class derived from it. The result is a
        /// deferred query over m_classMaps.
        /// </summary>
        public bool GetIfcType(Type baseType, out IEnumerable<ClassMap> outType)
        {
            outType = this.m_classMaps.Where(c => c.BaseClass == baseType || baseType.IsAssignableFrom(c.BaseClass));
            return outType.Any();
        }

        /// <summary>
        /// Walks up the BaseType chain from baseType until some class on it has maps of its own or
        /// of its descendants. It gives false once the walk reaches object, and object itself is
        /// never tested.
        /// </summary>
        public bool GetNearestMappedAncestorOf(Type baseType, out IEnumerable<ClassMap> mappedBaseType)
        {
            mappedBaseType = null;
            var parentType = baseType;
            IEnumerable<ClassMap> mappedTypes;
            while (!this.GetIfcType(parentType, out mappedTypes))
            {
                parentType = parentType.BaseType;
                if (parentType == typeof(object))
                    return false;
            }
            if (mappedTypes.Any())
            {
                mappedBaseType = mappedTypes;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reverse lookup from an IFC instance to candidate library classes. It first keeps maps
        /// whose IFC class is exactly the instance's class and whose type-object class equals the
        /// instance's defining type, or is null when there is none. If nothing is left, it takes
        /// any map whose IFC class is a base of the instance's class, with a matching or null type
        /// class.
        /// </summary>
        public bool GetBaseType(Xbim.Common.IPersistEntity ifc, out IEnumerable<ClassMap> baseTypes)
        {
            if (ifc == null)
            {
                baseTypes = null;
                return false;
            }

            var ifcObjectClass = ifc.GetType();
            baseTypes = this.m_classMaps.Where(
                c => c.IfcClass == ifcObjectClass);

            Type ifcTypeClass = null;
            IfcTypeObject objectTypeInstance = null;
            // The defining type is looked up only for IfcObject instances, and only when an
            // exact-class candidate needs a type class. Otherwise ifcTypeClass stays null, so for
            // an IfcWallStandardCase both wall entries remain.
            IfcObject ifcObj = ifc as IfcObject;
            if (ifcObj != null)
                if (baseTypes.Any(entry => entry.IfcTypeClass != null))
                    objectTypeInstance = this.m_model.RelationHelper.GetDefiningType(ifcObj);
            ifcTypeClass = objectTypeInstance == null ? null : objectTypeInstance.GetType();

            baseTypes = baseTypes.Where(c => c.IfcTypeClass == ifcTypeClass);

            // Example: an IfcFlowSegment with no defining type matches no exact entry, since every
            // segment map has a type class. The fallback then finds the IfcDistributionFlowElement
            // map, because that class is a base of IfcFlowSegment and its map has a null type
            // class.
            if (!baseTypes.Any())
                baseTypes = this.m_classMaps.Where(
                    c => c.IfcClass.IsAssignableFrom(ifcObjectClass) && (c.IfcTypeClass == ifcTypeClass || c.IfcTypeClass == null));

            return baseTypes.Any();
        }

        /// <summary>
        /// Creates the PropertyMaps folder if it is missing. It reads every *.xml file there and
        /// keeps each propertyMapCollection element whose applicationFullName attribute equals the
        /// argument exactly, case included.
        /// </summary>
        private void LoadAvailablePropertyMaps(string applicationFullName)
        {
            System.IO.DirectoryInfo folder;
            if (!System.IO.Directory.Exists(this.PropertyMapsFolder))
            {
                folder = System.IO.Directory.CreateDirectory(this.PropertyMapsFolder);
            }
            else
            {
                folder = new System.IO.DirectoryInfo(this.PropertyMapsFolder);
            }

            //Загрузка доступных файлов карт
            var propertyMapsFiles = folder.GetFiles("*.xml");
            foreach (var file in propertyMapsFiles)
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(file.FullName);
                var propertyMaps = doc.SelectNodes("root/propertyMapCollections/propertyMapCollection");
                foreach (XmlElement propertyMap in propertyMaps)
                {
                    if (propertyMap.GetAttribute("applicationFullName") != applicationFullName)
                        continue;

                    // The file name is passed with each collection, and one file may add several
                    // collections.
                    var pmc = new PropertyMapCollection(propertyMap, file.Name);
                    this.m_availablePropertyMapCollections.Add(pmc);
                }
            }

            // Fallback when no file matched. When the application is the standard collection's own
            // application, a clone of the standard collection is used with a path inside
            // PropertyMapsFolder. Otherwise a new collection is named after the application and
            // uses the path folder + name + ".xml".
            if (this.m_availablePropertyMapCollections.Count == 0)
            {
                string filePath = this.PropertyMapsFolder + applicationFullName + ".xml";
                PropertyMapCollection newPmc;
                if (applicationFullName == this.m_standardLorreVanPropertyMapCollection.ApplicationFullName)
                {
                    newPmc = this.m_standardLorreVanPropertyMapCollection.Clone();
                    newPmc.CollectionFileName = this.PropertyMapsFolder + this.m_standardLorreVanPropertyMapCollection.CollectionFileName + ".xml";
                    newPmc.CollectionName = this.m_standardLorreVanPropertyMapCollection.CollectionName;
                }
                else
                    newPmc = new PropertyMapCollection(filePath, applicationFullName, applicationFullName);
                this.m_availablePropertyMapCollections.Add(newPmc);
            }
        }

        /// <summary>
        /// Appends with no duplicate check; repeated or conflicting defaults are caught only by
        /// CheckMapping.
        /// </summary>
        private void AddClassMap(Type baseClass, Type ifcClass, Type ifcTypeClass = null, bool defaultMap = false, Type displayAs = null)
        {
            m_classMaps.Add(new ClassMap(baseClass, ifcClass, ifcTypeClass, defaultMap, displayAs));
        }

        /// <summary>
        /// The constraints limit object classes to BaseObject and template classes to BaseType. The
        /// template's class map is always registered as the default for that template class.
        /// </summary>
        private void AddTemplateMap<TObject, TTemplate>(Type ifcTemplateType = null)
            where TObject : BaseObject
            where TTemplate : BaseType
        {
            m_templateMaps.Add(new TemplateMap(typeof(TObject), typeof(TTemplate)));
            if (ifcTemplateType != null)
                AddClassMap(
                    typeof(TTemplate),
                    ifcTemplateType,
                    defaultMap: true);
        }

        /// <summary>
        /// Groups the class maps by library class and throws ClassMapCheckException when a group
        /// has more than one default. A group with no default passes.
        /// </summary>
        private void CheckMapping()
        {
            foreach (var grouping in this.m_classMaps.GroupBy(c => c.BaseClass))
            {
                // Counts the default entries in the group: DistributionFlowElement has two maps
                // but one default, so its count is 1.
                int hasDefaultMap = grouping.Aggregate(0, (total, next) => total += next.IsDefaultMap ? 1 : 0);
                if (hasDefaultMap > 1)
                    throw new ClassMapCheckException(String.Format(
                        "Для базового класса {0} количество заданных по-умолчанию сопоставлений ifc-типов не равно единице.",
                        grouping.First().BaseClass.Name));
            }
        }

        private readonly Model m_model;
        /// <summary>
        /// Built once in the constructor from Properties.xml. Its application name decides whether
        /// the fallback in LoadAvailablePropertyMaps clones it.
        /// </summary>
        private readonly PropertyMapCollection m_standardLorreVanPropertyMapCollection;
        private readonly XmlDocument m_propertiesConfigFile = new XmlDocument();
        /// <summary>
        /// Insertion order matters, because the lookups return the first match, and the deferred
        /// queries in GetIfcType and GetBaseType read this list whenever they are enumerated.
        /// </summary>
        private readonly List<ClassMap> m_classMaps = new List<ClassMap>();
        private readonly List<TemplateMap> m_templateMaps = new List<TemplateMap>();
        private readonly List<PropertyMapCollection> m_availablePropertyMapCollections = new List<PropertyMapCollection>();
    }


    /// <summary>
    /// Builds the standard property collection from Properties.xml by spreading each class's
    /// property maps to all of its concrete subclasses.
    /// </summary>
    internal class StandardMappingLoader
    {
        public PropertyMapCollection GetStandardMapping(System.Xml.XmlDocument propertiesConfigFile)
        {
            var standardPropertyMap = new PropertyMapCollection("StandardLorreVanPropertyCollection", "StandardLorreVanPropertyCollection", "lorreVan");
            // Indexes the executing assembly's BaseRoot-derived types by short name. Classes in
            // different namespaces with the same name share a key, and the first one is taken
            // below.
            var lorreVanClassesLookup = System.Reflection.Assembly.GetExecutingAssembly().GetTypes()
                .Where(t => typeof(BaseRoot).IsAssignableFrom(t))
                .ToLookup(a => a.Name);

            var propertyObjects = propertiesConfigFile.SelectNodes("root/objects/*");
            if (propertyObjects == null) 
                throw new FormatException("Cannot read root/object nodes from Properties.xml.");

            foreach (XmlNode propertyObject in propertyObjects)
            {
                // Each child element of root/objects must be named after such a class; any unknown
                // name throws FormatException.
                Type objectType = lorreVanClassesLookup[propertyObject.Name].FirstOrDefault();
                if (objectType == null)
                    throw new FormatException(String.Format("Файл properties.xml содержит описания свойств объекта с именем {0}, которое не соответствует ни одному имени класса в библиотеке LorreVan.", propertyObject.Name));
                // Template classes are skipped: they have no property maps of their own here.
                if (typeof(BaseType).IsAssignableFrom(objectType))
                    continue;

                // Throws if the class lacks the (Model, IPersistEntity) constructor, so every
                // described class must wrap an IFC entity.
                Type nativeType = Mapping.GetNativeType(objectType);

                // Includes objectType itself when it is concrete, so a property described on a
                // base class becomes a key on every concrete descendant.
                var mappedObjectTypes = lorreVanClassesLookup.SelectMany(a => a.ToList())
                    .Where(a => objectType.IsAssignableFrom(a) && !a.IsAbstract)
                    .ToArray();

                // The descendant axis finds property elements at any depth under the object
                // element, not only direct children.
                var propertyList = propertyObject.SelectNodes(".//property");
                if (propertyList != null)
                    foreach (XmlElement property in propertyList)
                    {
                        var propertyMaps = property.SelectNodes("map");
                        if (propertyMaps != null)
                            foreach (XmlElement propertyMap in propertyMaps)
                            {
                                // Each map element is applied to every concrete descendant, keyed
                                // as ClassName.propertyName together with the native type.
                                foreach (Type mappedObjectType in mappedObjectTypes)
                                {
                                    // BaseRoot itself gets no entries, even though the assembly
                                    // lookup includes it.
                                    if (mappedObjectType == typeof(BaseRoot))
                                        continue;
                                    // Each property element must carry a name attribute and each
                                    // map element an ifc_version attribute.
                                    string propertyFullName = property.Attributes["name"].Value;
                                    // Removing before adding makes later entries replace earlier
                                    // ones. If a base class and its subclass both describe the
                                    // same property for the same ifc_version, whichever element
                                    // comes later in the file wins for the subclass.
                                    standardPropertyMap.RemovePropertyMap(mappedObjectType.Name + "." + propertyFullName, nativeType, propertyMap.Attributes["ifc_version"].Value);
                                    standardPropertyMap.AddPropertyMap(mappedObjectType.Name + "." + propertyFullName, new PropertyMapInfo(nativeType, propertyMap, property.GetAttribute("unit"), null));
                                }
                            }
                    }
            }

            return standardPropertyMap;
        }
    }
}
