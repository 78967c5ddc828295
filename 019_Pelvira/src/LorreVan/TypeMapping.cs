/*
 * Builds in the constructor a fixed table of class maps, each linking an object class to an Xbim
 * IFC4 interface, optionally also to an IFC type interface that the entity's defining type must
 * implement, and a table of template maps pairing object classes with their type classes.
 * CheckMapping runs last and rejects any object class with more than one default map. Lookups work
 * in both directions: GetIfcType and GetNearestMappedAncestorOf go from an object class to its
 * maps, and GetBaseType goes from a loaded IFC entity to candidate maps, asking the model's
 * RelationHelper for the defining type only when needed. GetNativeType separately reads, by
 * reflection, the IFC type from a class's (Model, IPersistEntity) constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using McUnits;
using LorreVan.Architecture;
using LorreVan.Internal;
using LorreVan.Process;
using LorreVan.Technological;
using LorreVan.Units;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;
using Task = LorreVan.Process.Task;

namespace LorreVan
{
    /// <summary>
    /// Сопоставления производных классов BaseRoot соответствующим производным Xbim.Ifc.Interfaces.IPersistEntity
    /// </summary>
    internal class TypeMapping
    {
        /// <summary>
        /// GetBaseType uses this prefix to pick the entity's main interface, so only interfaces
        /// whose full name starts with it are considered.
        /// </summary>
        private static string _ifcUnivarsalNamespace = "Xbim.Ifc4.";
        private readonly Model _model;

        /// <summary>
        /// One object class may own several entries, for example DistributionFlowElement maps to
        /// both IIfcDistributionFlowElement and IIfcFlowController; AddClassMap drops only exact
        /// repeats of the same BaseClass and IfcClass pair.
        /// </summary>
        private List<ClassMap> _classMaps = new List<ClassMap>();

        /// <summary>
        /// Entries are appended without a duplicate check, and both template lookups return the
        /// first match.
        /// </summary>
        private List<TemplateMap> _templateMaps = new List<TemplateMap>();

        public TypeMapping(Model model)
        {
            _model = model;
            #region Assigning BaseObjects to Ifc

            AddClassMap(typeof(AxisGrid), typeof(IIfcGrid), isDefaultMap: true);
            AddClassMap(typeof(Site), typeof (IIfcSite), isDefaultMap: true);
            AddClassMap(typeof(Building), typeof (IIfcBuilding), isDefaultMap: true);
            AddClassMap(typeof(Storey), typeof (IIfcBuildingStorey), isDefaultMap: true);
            AddClassMap(typeof(Space), typeof (IIfcSpace), isDefaultMap: true);

            AddClassMap(typeof(CurtainWall), typeof (IIfcCurtainWall), isDefaultMap: true);
            AddClassMap(typeof(Door), typeof(IIfcDoor), isDefaultMap: true);
            AddClassMap(typeof (Window), typeof (IIfcWindow), isDefaultMap: true);
            AddClassMap(typeof (Opening), typeof (IIfcOpeningElement), isDefaultMap: true);
            AddClassMap(typeof (Convex), typeof (IIfcProjectionElement), isDefaultMap: true);

            // LineWall and ArcWall share IIfcWallStandardCase and both display as AxisWall, but
            // only LineWall is default; CheckMapping counts defaults per object class, so this
            // sharing is allowed.
            AddClassMap(typeof (LineWall), typeof (IIfcWallStandardCase), displayAs: typeof (AxisWall), isDefaultMap: true);
            AddClassMap(typeof (ArcWall), typeof (IIfcWallStandardCase), displayAs: typeof (AxisWall));
            AddClassMap(typeof (PolyWall), typeof (IIfcWall), isDefaultMap: true);

            AddClassMap(typeof (Slab), typeof (IIfcSlab), isDefaultMap: true);
            AddClassMap(typeof (Column), typeof(IIfcColumn), isDefaultMap: true);
            AddClassMap(typeof (Stair), typeof (IIfcStair), isDefaultMap: true);
            AddClassMap(typeof (Roof), typeof(IIfcRoof), isDefaultMap: true);
            AddClassMap(typeof (Covering), typeof(IIfcCovering), isDefaultMap: true);
            AddClassMap(typeof (VirtualElement), typeof (IIfcVirtualElement), isDefaultMap: true);

            // The third argument is the IFC type interface; GetBaseType keeps this map only when
            // the entity's defining type implements it, which is how the four classes sharing
            // IIfcFlowSegment are told apart.
            AddClassMap(typeof (PipeSegment), typeof (IIfcFlowSegment), typeof (IIfcPipeSegmentType), isDefaultMap: true);
            AddClassMap(typeof (CableSegment), typeof (IIfcFlowSegment), typeof(IIfcCableSegmentType), isDefaultMap: true);
            AddClassMap(typeof (CableCarrierSegment), typeof (IIfcFlowSegment), typeof(IIfcCableCarrierSegmentType), isDefaultMap: true);
            AddClassMap(typeof (DuctSegment), typeof(IIfcFlowSegment), typeof(IIfcDuctSegmentType), isDefaultMap: true);
            
            AddClassMap(typeof (PipeFitting), typeof (IIfcFlowFitting), typeof(IIfcPipeFittingType), isDefaultMap: true);
            AddClassMap(typeof (DuctFitting), typeof (IIfcFlowFitting), typeof(IIfcDuctFittingType), isDefaultMap: true);
            AddClassMap(typeof(CableCarrierFitting), typeof(IIfcFlowFitting), typeof(IIfcCableCarrierFittingType), isDefaultMap: true);

            AddClassMap(typeof(Transformer), typeof(IIfcEnergyConversionDevice), typeof(IIfcTransformerType), isDefaultMap: true);
            AddClassMap(typeof(Motor), typeof(IIfcEnergyConversionDevice), typeof(IIfcElectricMotorType), isDefaultMap: true);
            AddClassMap(typeof(ElectricEnergyConversionDevice), typeof(IIfcEnergyConversionDevice), isDefaultMap: true);
            AddClassMap(typeof(ElectricalOutlet), typeof(IIfcFlowTerminal), typeof(IIfcOutletType), isDefaultMap: true);
            AddClassMap(typeof(Lamp), typeof(IIfcFlowTerminal), typeof(IIfcLampType), isDefaultMap: true);
            AddClassMap(typeof(LightFixture), typeof(IIfcFlowTerminal), typeof(IIfcLightFixtureType), isDefaultMap: true);
            AddClassMap(typeof(ElectricalAppliance), typeof(IIfcFlowTerminal), typeof(IIfcElectricApplianceType), isDefaultMap: true);

            AddClassMap(typeof(DistributionFlowElement), typeof(IIfcDistributionFlowElement), isDefaultMap: true);
            // This second map is not default, so CheckMapping accepts it, and GetIfcType returns
            // both maps for DistributionFlowElement.
            AddClassMap(typeof(DistributionFlowElement), typeof(IIfcFlowController), typeof(IIfcFlowControllerType));
            AddClassMap(typeof(DistributionPort), typeof(IIfcDistributionPort), isDefaultMap: true);

            AddClassMap(typeof(EquipmentFoot), typeof(IIfcDiscreteAccessory), isDefaultMap: true);
            AddClassMap(typeof(Material), typeof(IIfcMaterial), isDefaultMap: true);
            AddClassMap(typeof(MaterialLayer), typeof(IIfcMaterialLayer), isDefaultMap: true);
            AddClassMap(typeof(MaterialLayerSet), typeof(IIfcMaterialLayerSet), isDefaultMap: true);
            AddClassMap(typeof(MaterialLayerSetUsage), typeof(IIfcMaterialLayerSetUsage), isDefaultMap: true);
            AddClassMap(typeof(Project), typeof(IIfcProject), isDefaultMap: true);

            AddClassMap(typeof (Task), typeof (IIfcTask), isDefaultMap: true);

            #endregion

        #region IFCType - BaseTemlate maps
            // Each template map with an IFC type also registers a non-default class map from the
            // template class to that interface; style and type both map to DoorType because their
            // IfcClass differs, so AddClassMap keeps both.
            AddTemplateMap<Door, DoorType>(typeof(IIfcDoorStyle));
            AddTemplateMap<Door, DoorType>(typeof(IIfcDoorType));
            AddTemplateMap<Window, WindowType>(typeof(IIfcWindowStyle));
            AddTemplateMap<Window, WindowType>(typeof(IIfcWindowType));
            AddTemplateMap<Covering, CoveringType>(typeof(IIfcCoveringType));

            AddTemplateMap<PipeSegment, PipeSegmentType>(typeof(IIfcPipeSegmentType));
            AddTemplateMap<CableSegment, CableSegmentType>(typeof(IIfcCableSegmentType));

            AddTemplateMap<LightFixture, LightFixtureType>(typeof(IIfcLightFixtureType));
            AddTemplateMap<Lamp, LampType>(typeof(IIfcLampType));
            // Without an IFC type argument only the object/template pair is recorded, and no class
            // map is added for the template class.
            AddTemplateMap<ElectricalOutlet, ElectricalOutletType>();
            AddTemplateMap<ElectricalAppliance, ElectricalApplianceType>();
            AddTemplateMap<Transformer, TransformerType>(typeof(IIfcTransformerType));
            AddTemplateMap<Motor, MotorType>();

            AddTemplateMap<ArbitraryWall, WallType>(typeof(IIfcWallType));
            AddTemplateMap<Slab, SlabType>(typeof(IIfcSlabType));
            AddTemplateMap<Column, ColumnType>(typeof(IIfcColumnType));
        #endregion

            // Must follow every Add call, since template maps also add class maps that the check
            // has to see.
            CheckMapping();
        }


        /// <summary>
        /// Scans public and non-public instance constructors of objectType, taking the second
        /// parameter type of any two-parameter constructor whose first parameter accepts a Model
        /// and whose second is an IPersistEntity; if several qualify, the last one scanned wins,
        /// and none raises FormatException.
        /// </summary>
        public static Type GetNativeType(Type objectType)
        {
            Type ifcType = null;
            var constructors = objectType.GetConstructors(
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            foreach (var constructor in constructors)
            {
                if (constructor.DeclaringType != objectType) continue;
                var parameters = constructor.GetParameters();
                if (parameters.Count() != 2) continue;
                if (!typeof(Model).IsAssignableFrom(parameters[0].ParameterType)) continue;
                if (!typeof(IPersistEntity).IsAssignableFrom(parameters[1].ParameterType)) continue;
                ifcType = parameters[1].ParameterType;
            }
            if (ifcType == null)
                throw new FormatException(
                    $"Класс {objectType.Name} не содержит объявления конструктора с сигнатурой (Model, IfcNativeType). " +
                    $"Архитектура LorreVan предполагает, что все наследники BaseRoot должны содержать такой конструктор.");
            return ifcType;
        }
        public Type GetTemplateTypeOf(Type baseType)
        {
            // Matches the exact type only, so a subclass of a mapped object class gets null unless
            // it has its own entry.
            var entry = _templateMaps.FirstOrDefault(a => a.ObjectType == baseType);
            return entry?.TemplateType;
        }

        public Type GetBaseObjectTypeFromTemplateType(Type templateType)
        {
            var entry = _templateMaps.FirstOrDefault(a => a.TemplateType == templateType);
            return entry?.ObjectType;
        }

        public bool GetIfcType(Type baseType, out IEnumerable<ClassMap> outType)
        {
            // Matches baseType itself plus every mapped class derived from it; the Where is lazy,
            // so the query re-runs each time the result is enumerated.
            outType = _classMaps.Where(c => c.BaseClass == baseType || baseType.IsAssignableFrom(c.BaseClass));
            return outType.Any();
        }

        /// <summary>
        /// Возвращает ближайший сопоставленный одну или несколько сопоставленных IFC-сущностей
        /// </summary>
        public bool GetNearestMappedAncestorOf(Type baseType, out IEnumerable<ClassMap> mappedBaseType)
        {
            mappedBaseType = null;
            var currentType = baseType;
            IEnumerable<ClassMap> sameClass;
            // Climbs the base-type chain until some class has maps, giving up with false once it
            // reaches object.
            while (!GetIfcType(currentType, out sameClass))
            {
                currentType = currentType.BaseType;
                if (currentType == typeof (object))
                    return false;
            }
            if (sameClass.Any())
            {
                mappedBaseType = sameClass;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Возвращает сопоставленный со входящего ifc-объекта класс BaseClass. Для определения используются класс ifc-объекта и класс дефинирующего ifc-объекта type.
        /// </summary>
        public bool GetBaseType(IPersistEntity ifc, out IEnumerable<ClassMap> baseTypes)
        {
            if (ifc == null)
            {
                baseTypes = null;
                return false;
            }
            var ifcObjectClass = ifc.GetType();

            Type ifcObjectMainInterface = null;
            // The main interface is the one named "I" plus the entity's class name, so an entity
            // class IfcWall selects IIfcWall from a namespace beginning with the prefix; if none
            // matches it stays null and no exact map is found.
            foreach (var @interface in ifcObjectClass.GetInterfaces())
            {
                if (@interface.FullName != null &&
                    @interface.FullName.StartsWith(_ifcUnivarsalNamespace) &&
                    string.Equals(@interface.Name, "I" + ifcObjectClass.Name))
                {
                    ifcObjectMainInterface = @interface;
                    break;
                }
            }
            // First candidates: maps whose IFC interface is exactly the entity's main interface.
            var classMaps = _classMaps.Where(c => c.IfcClass == ifcObjectMainInterface).ToArray();

            IIfcTypeObject type = null;
            var objectProduct = ifc as IIfcObject;
            if (objectProduct != null)
            {
                // The defining type is fetched only when some candidate actually carries an IFC
                // type interface, and only for IIfcObject entities.
                if (classMaps.Any(entry => entry.IfcTypeClass != null))
                    type = _model.RelationHelper.GetDefiningType(objectProduct);
            }

            var ifcTypeClass = type?.GetType();

            // Untyped maps survive only when the entity has no defining type, and typed maps
            // survive only when the defining type implements their interface; a flow segment
            // defined by a pipe segment type thus keeps only the PipeSegment map, while an untyped
            // flow segment keeps none of the four.
            classMaps = classMaps.Where(c => c.IfcTypeClass == null ? ifcTypeClass == null : ifcTypeClass != null && c.IfcTypeClass.IsAssignableFrom(ifcTypeClass)).ToArray();
            if (!classMaps.Any())
                classMaps = _classMaps.Where(c => c.IfcClass.IsAssignableFrom(ifcObjectClass) && (c.IfcTypeClass == null || (ifcTypeClass != null && c.IfcTypeClass.IsAssignableFrom(ifcTypeClass)))).ToArray();

            baseTypes = classMaps;
            // Several maps can come back; choosing among them is left to the caller.
            return baseTypes.Any();
        }

        /// <summary>
        /// Добавляет сопоставление базового класса BaseClass ifc-классу IfcClass. Для определения сопоставлений используются IfcClass, IfcTypeClass и статус сопоставления по умолчанию. 
        /// </summary>
        private void AddClassMap(Type baseClass, Type ifcClass, Type ifcTypeClass = null, bool isDefaultMap = false, Type displayAs = null)
        {
            // A repeated pair is ignored silently, so the first registration's type class, default
            // flag and display type are kept.
            if (!_classMaps.Any(m => m.BaseClass == baseClass && m.IfcClass == ifcClass))
                _classMaps.Add(new ClassMap(baseClass, ifcClass, ifcTypeClass, isDefaultMap, displayAs));
        }

        /// <summary>
        /// Добавляет сопоставление TObject классу Ifc-шаблона по умолчанию TTemplate и типу IfcTemplateType. Для определения сопоставлений используются IfcClass, IfcTypeClass и статус сопоставления по умолчанию. 
        /// </summary>
        private void AddTemplateMap<TObject, TTemplate>(Type ifcTemplateType = null) where TObject : BaseObject where TTemplate : BaseType
        {
            // Template pairs are added without a duplicate check.
            _templateMaps.Add(new TemplateMap(typeof(TObject), typeof(TTemplate)));
            if (ifcTemplateType != null)
                AddClassMap(typeof (TTemplate), ifcTemplateType);
        }

        /// <summary>
        /// Проверяет ClassMaps на корректность 
        /// </summary>
        private void CheckMapping()
        {
            // Grouping is by object class: zero defaults pass, as for ArcWall or the template
            // classes, and only more than one default throws.
            foreach (var group in _classMaps.GroupBy(c => c.BaseClass))
            {
                int defaultMapCount = group.Aggregate(0, (total, next) => total += next.IsDefaultMap ? 1 : 0);
                if (defaultMapCount > 1)
                    throw new ClassMapCheckException($"Для базового класса {group.First().BaseClass.Name} количество заданных по-умолчанию сопоставлений ifc-типов не равно единице.");
            }
        }
    }
}
