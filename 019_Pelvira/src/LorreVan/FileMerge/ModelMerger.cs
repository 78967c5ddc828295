/*
 * Merges an update IFC2x3 model into a result model in place, using reflection over the xBIM
 * metadata. InMerge pairs the IfcObjects of the two models by GlobalId or through the ObjectMaps
 * table and seeds an update-to-result handle map with those pairs. It then merges property sets by
 * name and walks each paired update object with Merge, which copies attributes and follows
 * references and inverse relations recursively. The handle map and a set of already-merged handles
 * are shared across these calls, so an entity reached twice resolves to the same copy and cycles
 * end. Relations dropped from the result queue their deletable related objects, which are removed
 * at the end if no relation of the same kind still holds them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Common.Exceptions;
using Xbim.Ifc;
using Xbim.Ifc2x3.GeometryResource;
using Xbim.Ifc2x3.Kernel;
using Xbim.Ifc2x3.ProductExtension;
using Xbim.Ifc2x3.ProfileResource;
using Xbim.Ifc2x3.PropertyResource;
using Xbim.Ifc2x3.SharedBldgServiceElements;
using Xbim.Ifc2x3.StructuralAnalysisDomain;
using Xbim.Ifc2x3.UtilityResource;
using Xbim.IO;

namespace LorreVan.FileMerge {
    public class ModelMerger {
        /// <summary>
        /// How many entities or relations sit on one end of a relation. The related-side value
        /// decides in Merge how a related copy's existing relation is looked up: by relation type
        /// alone for the Single kinds, and by type and relating entity for the Some kinds.
        /// </summary>
        private enum Cardinality {
            Single,
            OptionalSingle,
            Some,
            OptionalSome
        }

        /// <summary>
        /// Set at the start of InMerge and read by the merge helpers, so none of them works before
        /// InMerge has assigned both models.
        /// </summary>
        private Model m_resultModel;
        private Model m_updateModel;

        /// <summary>
        /// Wraps one IfcRelationship together with what the RelationData table says about its type:
        /// the names of its relating and related attributes, the inverse name on the related side,
        /// and the cardinalities. Attribute values are read by matching PropertyInfo names in the
        /// relation's ExpressType metadata.
        /// </summary>
        private class RelInfo {
            private static class RelationData
            {
                /// <summary>
                /// Keyed by the exact runtime type of the relationship, so a subtype without its
                /// own row is not found and GetData throws NotImplementedException.
                /// </summary>
                private static readonly Dictionary<Type, RelationDataItem> m_items;
                
                internal static RelationDataItem GetData(Type type)
                {
                    RelationDataItem data;
                    if (m_items.TryGetValue(type, out data))
                        return data;
                    throw new NotImplementedException(String.Format("Дескриптор отношения типа {0} не заполнен.", type.Name));
                }

                /// <summary>
                /// Each row gives, in order: the related entities' inverse name for the relation,
                /// the relation's related attribute, its relating attribute, and then the
                /// relating-side, related-side and related-count cardinalities. Merge compares the
                /// first name with the inverse it is walking to tell which end of the relation the
                /// copy stands on.
                /// </summary>
                static RelationData() {
                    m_items = new Dictionary<Type, RelationDataItem>();
                    m_items.Add(typeof(IfcRelConnectsPortToElement), new RelationDataItem("HasPorts", "RelatedElement", "RelatingPort", Cardinality.Single, Cardinality.OptionalSome, Cardinality.Single));
                    m_items.Add(typeof(IfcRelConnectsStructuralMember), new RelationDataItem("", "RelatedStructuralConnection", "RelatingStructuralMember", Cardinality.Single, Cardinality.Some, Cardinality.Single));
                    m_items.Add(typeof(IfcRelFillsElement), new RelationDataItem("FillsVoids", "RelatedBuildingElement", "RelatingOpeningElement", Cardinality.OptionalSome, Cardinality.OptionalSingle, Cardinality.Single));
                    m_items.Add(typeof(IfcRelSequence), new RelationDataItem("", "RelatedProcess", "RelatingProcess", Cardinality.OptionalSome, Cardinality.OptionalSome, Cardinality.Single));
                    m_items.Add(typeof(IfcRelProjectsElement), new RelationDataItem("ProjectsElements", "RelatedFeatureElement", "RelatingElement", Cardinality.OptionalSome, Cardinality.Single, Cardinality.Single));
                    m_items.Add(typeof(IfcRelVoidsElement), new RelationDataItem("VoidsElements", "RelatedOpeningElement", "RelatingBuildingElement", Cardinality.OptionalSome, Cardinality.Single, Cardinality.Single));
                    m_items.Add(typeof(IfcRelSpaceBoundary), new RelationDataItem("ProvidesBoundaries", "RelatedBuildingElement", "RelatingSpace", Cardinality.OptionalSome, Cardinality.OptionalSome, Cardinality.OptionalSingle));
                    m_items.Add(typeof(IfcRelContainedInSpatialStructure), new RelationDataItem("ContainedInStructure", "RelatedElements", "RelatingStructure", Cardinality.OptionalSome, Cardinality.OptionalSingle, Cardinality.Some));
                    m_items.Add(typeof(IfcRelCoversBldgElements), new RelationDataItem("Covers", "RelatedCoverings", "RelatingBuildingElement", Cardinality.OptionalSome, Cardinality.OptionalSingle, Cardinality.Some));
                    m_items.Add(typeof(IfcRelCoversSpaces), new RelationDataItem("CoversSpaces", "RelatedCoverings", "RelatedSpace", Cardinality.OptionalSome, Cardinality.OptionalSingle, Cardinality.Some));
                    m_items.Add(typeof(IfcRelReferencedInSpatialStructure), new RelationDataItem("ReferencedInStructures", "RelatedElements", "RelatingStructure", Cardinality.OptionalSome, Cardinality.OptionalSome, Cardinality.Some));
                    m_items.Add(typeof(IfcRelAggregates), new RelationDataItem("Decomposes", "RelatedObjects", "RelatingObject", Cardinality.OptionalSome, Cardinality.OptionalSingle, Cardinality.Some));
                    m_items.Add(typeof(IfcRelNests), new RelationDataItem("Decomposes", "RelatedObjects", "RelatingObject", Cardinality.OptionalSome, Cardinality.OptionalSingle, Cardinality.Some));
                    m_items.Add(typeof(IfcRelConnectsPorts), new RelationDataItem("ConnectedFrom", "RelatedPort", "RelatingPort", Cardinality.OptionalSingle, Cardinality.OptionalSingle, Cardinality.Single));
                    m_items.Add(typeof(IfcRelFlowControlElements), new RelationDataItem("AssignedToFlowElement", "RelatedControlElements", "RelatingFlowElement", Cardinality.OptionalSingle, Cardinality.OptionalSingle, Cardinality.Some));
                    m_items.Add(typeof(IfcRelServicesBuildings), new RelationDataItem("ServicedBySystems", "RelatedBuildings", "RelatingSystem", Cardinality.OptionalSingle, Cardinality.OptionalSome, Cardinality.Some));
                    // IfcRelDefinesByProperties and IfcRelDefinesByType share the IsDefinedBy
                    // inverse, so Create on IsDefinedBy yields relations of both types, each
                    // described by its own row.
                    m_items.Add(typeof(IfcRelDefinesByProperties), new RelationDataItem("IsDefinedBy", "RelatedObjects", "RelatingPropertyDefinition", Cardinality.OptionalSingle, Cardinality.OptionalSome, Cardinality.Some));
                    m_items.Add(typeof(IfcRelDefinesByType), new RelationDataItem("IsDefinedBy", "RelatedObjects", "RelatingType", Cardinality.OptionalSingle, Cardinality.OptionalSingle, Cardinality.Some));
                    m_items.Add(typeof(IfcRelAssociatesMaterial), new RelationDataItem("HasAssociations", "RelatedObjects", "RelatingMaterial", Cardinality.OptionalSome, Cardinality.OptionalSome, Cardinality.Some));
                }
            }
            private class RelationDataItem{
                internal string RelatedPropertyName { get; private set; }
                internal string RelatedEntitiesName { get; private set; }
                internal string RelatingEntityName { get; private set; }
                internal Cardinality RelatingSideCount { get; private set; }
                internal Cardinality RelatedSideCount { get; private set; }
                internal Cardinality RelatedCount { get; private set; }

                internal RelationDataItem(string relatedPropertyName, 
                                            string relatedEntitiesName,
                                            string relatingEntityName, 
                                            Cardinality relatingSideCount, 
                                            Cardinality relatedSideCount,
                                            Cardinality relatedCount
                                            ) {
                    RelatedPropertyName = relatedPropertyName;
                    RelatedEntitiesName = relatedEntitiesName;
                    RelatingEntityName = relatingEntityName;
                    RelatingSideCount = relatingSideCount;
                    RelatedSideCount = relatedSideCount;
                    RelatedCount = relatedCount;
                }
            }
            /// <summary>
            /// A relation counts as deleted when it has left its model, when its owner history
            /// marks it DELETED, or when its model's instances no longer contain it. MergeRelation
            /// never picks such a relation as a GlobalId match.
            /// </summary>
            internal bool IsDeleted {
                get {
                    var resultModel = IfcRelation.Model;
                    return resultModel == null ||
                           IfcRelation.OwnerHistory.ChangeAction == IfcChangeActionEnum.DELETED ||
                           !IfcRelation.Model.Instances.Contains(IfcRelation);
                }
            }

            internal Cardinality RelatingSideCardinality { get; private set; }
            internal Cardinality RelatedSideCardinality { get; private set; }
            internal Cardinality RelatedCardinality { get; private set; }

            internal IPersistEntity RelatingEntity { get; private set; }
            private List<IfcRoot> m_relatedEntities;
            /// <summary>
            /// Read afresh on each access from the relation's related attribute, so entities
            /// removed through DeleteRelatedEntity no longer appear. A single IfcRoot value gives a
            /// one-item list, a collection is filtered to its IfcRoot items, and a null value gives
            /// an empty list.
            /// </summary>
            internal IEnumerable<IfcRoot> RelatedEntities {
                get {
                    var ifcMeta = IfcRelation.Model.Metadata.ExpressType(IfcRelation);
                    RelationDataItem relData = RelationData.GetData(ifcMeta.Type);
                    m_relatedEntities = new List<IfcRoot>();
                    var relatedValue = ifcMeta.Properties.First(a => a.Value.PropertyInfo.Name == relData.RelatedEntitiesName).Value.PropertyInfo.GetValue(IfcRelation, null);
                    if (relatedValue is IfcRoot) {
                        m_relatedEntities.Add(relatedValue as IfcRoot);
                    }
                    else if (relatedValue is IEnumerable<IPersistEntity>) {
                        foreach (var relatedObject in (relatedValue as IEnumerable<IPersistEntity>).OfType<IfcRoot>()) {
                            m_relatedEntities.Add(relatedObject);
                        }
                    }
                    return m_relatedEntities;
                }
            }

            internal IfcRelationship IfcRelation { get; private set; }

            internal string RelatedSideProperty { get; private set; }

            /// <summary>
            /// Detaches one entity from this relation and leaves the relation itself in place.
            /// </summary>
            internal void DeleteRelatedEntity(IPersistEntity relatedEntity) {
                RemoveRelated(relatedEntity);
            }

            /// <summary>
            /// The relating entity is resolved once, here, while the related entities are read on
            /// demand. GetData throws for a relationship type that has no row in RelationData.
            /// </summary>
            internal RelInfo(IfcRelationship rel) {
                IfcRelation = rel;
                var ifcMeta = rel.Model.Metadata.ExpressType(IfcRelation);
                RelationDataItem relData = RelationData.GetData(ifcMeta.Type);
                RelatingSideCardinality = relData.RelatingSideCount;
                RelatedSideCardinality = relData.RelatedSideCount;
                RelatedCardinality = relData.RelatedCount;

                RelatingEntity = ifcMeta.Properties.First(a => a.Value.PropertyInfo.Name ==relData.RelatingEntityName).Value.PropertyInfo.GetValue(rel, null) as IPersistEntity;
                RelatedSideProperty = relData.RelatedPropertyName;
            }

            /// <summary>
            /// Lists the relations reachable from obj through the inverse named propertyName, read
            /// via the xBIM inverse metadata. Relations whose owner history is DELETED are filtered
            /// out, while relations with no owner history are kept. The filter is lazy and runs
            /// only when the result is enumerated.
            /// </summary>
            internal static IEnumerable<RelInfo> Create(IPersistEntity obj, string propertyName) {
                Xbim.Common.Metadata.ExpressMetaProperty ifcMetaProperty = GetIfcMetaProperty(obj, propertyName);
                object propValue;
                if (ifcMetaProperty != null) {
                    propValue = ifcMetaProperty.PropertyInfo.GetValue(obj, null);
                }
                else {
                    // Возвращаемся к старым методам доступа для свойств, тип которых изменен к типу предку, а в версии 2 не было предусмотрено изменение типа обратной связи
                    if (propertyName == "ContainedInStructure" && obj is IfcProduct)
                        propValue = obj.Model.Instances.Where<IfcRelContainedInSpatialStructure>(r => r.RelatedElements.Contains(obj));
                    else {
                        // Далее  требуется указать свой метод доступа
                        throw new NotImplementedException(String.Format("Поддержка свойства {1} для типа {0} не реализована в результате непоследовательности ifc-стандарта: тип related объекта в отношении был изменен на тип-предок, но при этом соответствующее инверсное свойство типа не было изменено к типу предку. Т.е. информация об инверсном свойстве существует в файле, но доступ к ней нельзя получить автоматически и необходимо вручную указать в коде метод доступа.", obj.GetType().Name, propertyName));
                    }
                }
                // A collection inverse yields one RelInfo per IfcRelationship in it, a
                // single-valued inverse yields one RelInfo, and a null value yields none.
                var relations = new List<RelInfo>();
                if (propValue is IEnumerable<IPersistEntity>) {
                    var rels = (propValue as IEnumerable<IPersistEntity>).OfType<IfcRelationship>().ToArray();
                    relations.AddRange(rels.Select(rel => new RelInfo(rel)));
                }
                else if (propValue is IfcRelationship) {
                    relations.Add(new RelInfo(propValue as IfcRelationship));
                }
                return relations.Where(a => {
                                                IfcOwnerHistory ownerHistory = a.IfcRelation.OwnerHistory;
                                                return ownerHistory == null || ownerHistory.ChangeAction != IfcChangeActionEnum.DELETED;
                }
                );
            }

            /// <summary>
            /// Finds an inverse attribute of obj's ExpressType by PropertyInfo name, or returns
            /// null when the type has no such inverse, which sends Create to its fallback.
            /// </summary>
            internal static Xbim.Common.Metadata.ExpressMetaProperty GetIfcMetaProperty(IPersistEntity obj, string propertyName) {
                return obj.Model.Metadata.ExpressType(obj).Inverses.FirstOrDefault(a => a.PropertyInfo.Name == propertyName);
            }

            private void DeleteIfcRelation() {
                if (IfcRelation != null) 
                    IfcRelation.Model.Delete(IfcRelation);
            }

            /// <summary>
            /// Removes relatedCopy from the relation's related attribute by reflection. For a list,
            /// the element type of its IList&lt;T&gt; selects the public Remove overload to call.
            /// For a single reference, the attribute is cleared only when it holds relatedCopy
            /// itself.
            /// </summary>
            private void RemoveRelated(IPersistEntity relatedCopy) {
                var ifcMeta = relatedCopy.Model.Metadata.ExpressType(IfcRelation);
                RelationDataItem relData = RelationData.GetData(ifcMeta.Type);
                var relatedEntitiesProperty = ifcMeta.Properties.First(a => a.Value.PropertyInfo.Name == relData.RelatedEntitiesName).Value.PropertyInfo;
                object relatedValue = relatedEntitiesProperty.GetValue(IfcRelation, null);
                // The IList<T> that the value implements; a value that implements none is a single reference.
                var t = relatedValue.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>));
                if (t != null) {
                    var baseIfcRootType = t.GetGenericArguments()[0];
                    if (typeof(IPersistEntity).IsAssignableFrom(baseIfcRootType)) {
                        var removalMethod = relatedValue.GetType().GetMethod("Remove", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, new Type[] { baseIfcRootType }, null);
                        removalMethod.Invoke(relatedValue, new object[] { relatedCopy });
                    }
                }
                else {
                    if (relatedCopy == relatedEntitiesProperty.GetValue(IfcRelation, null))
                        relatedEntitiesProperty.SetValue(IfcRelation, null, null);
                }
            }

        }


        /// <summary>
        /// Handles of source entities whose attributes Merge has already walked. The set is checked
        /// after the copy is resolved, so a second visit returns the same copy without walking it
        /// again, which also ends reference cycles.
        /// </summary>
        private class XBimInstanceMergedColection : HashSet<XbimInstanceHandle> {

        }

        /// <summary>
        /// Maps an ExpressType to the only attributes that Merge may rewrite on an existing copy of
        /// that type. An empty list makes Merge return null for such copies.
        /// </summary>
        private class XBimUpdatableAttributes : Dictionary<Xbim.Common.Metadata.ExpressType, IEnumerable<Xbim.Common.Metadata.ExpressMetaProperty>> {

        }
        
        /// <summary>
        /// Splits the entities at construction by pairing each IfcObject of the update model with
        /// an IfcObject of the result model through SameEntity. Paired objects become
        /// ModifiedObjects, unpaired update objects become AddedObjects, and result objects that no
        /// update object claimed stay in DeletedObjects.
        /// </summary>
        private class ModifiedObjectsCollection {
            internal List<ModifiedObject> ModifiedObjects { get; private set; }
            internal List<IfcObject> AddedObjects { get; private set; }
            internal List<IfcObject> DeletedObjects { get; private set; }

            internal ModifiedObjectsCollection(ModelMerger mm) {
                // Starts with every result object and loses each one as it is paired, so a result
                // object is paired at most once and only the unclaimed ones are left. The search
                // is linear, so the work grows with the product of the two object counts.
                List<IfcObject> objectsToDelete = mm.m_resultModel.XBimModel.Instances.OfType<IfcObject>().ToList();
                IEnumerable<IfcObject> objectsWithGuids = mm.m_updateModel.XBimModel.Instances.OfType<IfcObject>();
                var newObjects = new List<IfcObject>();
                var modifiedObjects = new List<ModifiedObject>();
                foreach (var updatedObject in objectsWithGuids)
                {
                    // The first remaining match wins. When two update objects share one GlobalId,
                    // the second finds its partner already removed and is treated as new.
                    var resultModelObject = mm.GetSameEntity(objectsToDelete, updatedObject);
                    if (resultModelObject != null)
                    {
                        objectsToDelete.Remove(resultModelObject);
                        modifiedObjects.Add(new ModifiedObject(resultModelObject, updatedObject));
                    }
                    else
                    {
                        newObjects.Add(updatedObject);
                    }
                }
                AddedObjects = newObjects;
                ModifiedObjects = modifiedObjects;
                DeletedObjects = objectsToDelete;
            }
        }

        /// <summary>
        /// One pairing: Entity is the result-model object that receives the data, and Update is the
        /// update-model object the data comes from.
        /// </summary>
        private class ModifiedObject
        {
            internal IfcObject Entity { get; private set; }
            internal IfcObject Update { get; private set; }

            internal ModifiedObject(IfcObject entity,IfcObject update)
            {
                Entity = entity;
                Update = update;
            }
        }

        /// <summary>
        /// Gets the objects maps.
        /// </summary>
        public Dictionary<Guid, Guid> ObjectMaps
        {
            // Consulted by SameEntity when GlobalIds differ. The key is the update entity's
            // GlobalId and the value is the result entity's GlobalId it stands for.
            get { return m_objectMaps; }
        }

        /// <summary>
        /// Gets the deletable types.
        /// </summary>
        public HashSet<Type> DeletableTypes
        {
            // Compared by EntityIsDeletable with an entity's default LorreVan base class, so the
            // entries are LorreVan types, not IFC types.
            get { return m_deletableTypes; }
        }

        /// <summary>
        /// Gets the updatable properties.
        /// </summary>
        public Dictionary<Type, IList<string>> UpdatableProperties
        {
            // Keys are LorreVan types that InMerge turns into IFC ExpressTypes. Values are
            // attribute or inverse names; names that match no attribute of the type are dropped
            // without notice.
            get { return m_updatableProperties; }
        }

        /// <summary>
        /// Хранит Guid'ы свойств и Guid'ы объектов модели, определенные пользователем. Ключ - Guid объекта в модели - источнике данных. Значение - Guid объекта модели, куда будут записаны данные
        /// </summary>
        private readonly Dictionary<Guid, Guid> m_objectMaps = new Dictionary<Guid, Guid>();

        /// <summary>
        /// Удаляемые типы. На все подтипы заданного типа данная настройка также распространяется
        /// </summary>
        private readonly HashSet<Type> m_deletableTypes = new HashSet<Type>();
        /// <summary>
        /// Обновляемые типы и атрибуты данных типов. На все подтипы заданного типа данная настройка не распространяется.
        /// </summary>
        private readonly Dictionary<Type, IList<string>> m_updatableProperties = new Dictionary<Type, IList<string>>();

        /// <summary>
        /// Pairs of a relation deleted during Merge and one of its deletable related entities.
        /// After all merges, InMerge deletes each such entity that is left with no relation behind
        /// the same inverse.
        /// </summary>
        private readonly List<Tuple<RelInfo, IPersistEntity>> m_possiblyDeletedEntites = new List<Tuple<RelInfo, IPersistEntity>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelMerger"/> class.
        /// </summary>
        public ModelMerger() {

        }

        /// <summary>
        /// Runs the whole merge, and the order of its steps matters. Updatable attributes are
        /// resolved first and objects are paired. The handle map is then seeded so that paired
        /// update objects resolve to their result partners rather than to new copies. Property sets
        /// are merged next, then the objects themselves, and queued entities are pruned last, all
        /// inside one transaction on the result model.
        /// </summary>
        public void InMerge(Model resultModel, Model updateDataModel) {
            m_resultModel = resultModel;
            m_updateModel = updateDataModel;

            var updatablePropertiesByType = new XBimUpdatableAttributes();

            // Builds the attribute filter for Merge. Example: a BaseObjectDefinition type
            // configured with Name resolves to Name, OwnerHistory and GlobalId, looked up among
            // the explicit attributes first and then among the inverses.
            foreach (var ifcTypePropertiesPair in UpdatableProperties) {
                var propertyNameList = ifcTypePropertiesPair.Value.ToList();

                if (typeof(BaseObjectDefinition).IsAssignableFrom(ifcTypePropertiesPair.Key)) {
                    if (!propertyNameList.Contains("OwnerHistory")) propertyNameList.Add("OwnerHistory");
                    if (!propertyNameList.Contains("GlobalId")) propertyNameList.Add("GlobalId");
                }

                var expressType = GetExpressTypeByLorreVanType(ifcTypePropertiesPair.Key);


                var propsAndInverses = expressType.Properties.Values.Concat(expressType.Inverses);
                var propertyList = new List<Xbim.Common.Metadata.ExpressMetaProperty>();
                foreach (var expressMetaProperty in propsAndInverses) {
                    if (propertyNameList.Contains(expressMetaProperty.PropertyInfo.Name)) {
                        propertyList.Add(expressMetaProperty);
                        propertyNameList.Remove(expressMetaProperty.PropertyInfo.Name);   
                    }

                    // Stops as soon as every requested name has been found, since each match
                    // removes its name from the working list.
                    if (propertyNameList.Count == 0) break;
                }

                updatablePropertiesByType.Add(expressType, propertyList);
            }

            var modifiedObjectsCollection = new ModifiedObjectsCollection(this);

            // Seeds the update-to-result map with the pairs, so Merge updates the paired result
            // object instead of creating a new one.
            var mappings = new XbimInstanceHandleMap(m_updateModel.XBimModel, resultModel.XBimModel);
            foreach (var modifiedObject in modifiedObjectsCollection.ModifiedObjects)
            {
                mappings.Add(modifiedObject.Update.GetHandle(),modifiedObject.Entity.GetHandle());
            }

            m_updateModel.BeginTransaction();
            // Before any copying, each point of a polyline used as the outer curve of an arbitrary
            // closed profile in the update model is set again from its own X and Y only. This runs
            // inside the update model's own transaction.
            foreach (var profile in m_updateModel.XBimModel.Instances.OfType<IfcArbitraryClosedProfileDef>())
            {
                if (profile.OuterCurve is IfcPolyline)
                {
                    foreach (var point in (profile.OuterCurve as IfcPolyline).Points)
                    {
                        point.SetXY(point.X,point.Y);
                    }
                }
            }
            m_updateModel.EndTransaction();

            resultModel.BeginTransaction();

            // Кэшируем уже сделанные слияния, ключ - handle исходного объекта
            var skipMergedEntities = new XBimInstanceMergedColection();
            // Property sets go first so that their relations and definitions are already mapped
            // and marked as merged when the object walks reach them through IsDefinedBy.
            foreach (var modifiedObject in modifiedObjectsCollection.ModifiedObjects)
            {
                // Если для типа заданы обновляемые атрибуты без IsDefinedBy, свойства объекта не сливаем
                IEnumerable<Xbim.Common.Metadata.ExpressMetaProperty> metaProperties;
                if (updatablePropertiesByType.TryGetValue(resultModel.XBimModel.Metadata.ExpressType(modifiedObject.Update), out metaProperties)
                    && metaProperties.FirstOrDefault(a => a.PropertyInfo.Name == "IsDefinedBy") == null) continue;
                MergeObjectProperties(modifiedObject, mappings, skipMergedEntities);
            }

            foreach (var modifiedObject in modifiedObjectsCollection.ModifiedObjects)
            {
                // includeInverses is true here, so relations reached through inverse attributes
                // are merged as well. The flag is passed down unchanged through the recursion.
                Merge(modifiedObject.Update, mappings, skipMergedEntities, updatablePropertiesByType, true);
            }

            // Deletes a queued entity only when no remaining non-deleted relation reaches it
            // through the same related-side inverse. Example: a door whose fill relation was
            // removed but which still fills another opening is kept.
            foreach (var relInfo in m_possiblyDeletedEntites) {
                var root = relInfo.Item2 as Xbim.Ifc2x3.Kernel.IfcRoot;
                if (root != null) {
                    RelInfo.GetIfcMetaProperty(root, relInfo.Item1.RelatedSideProperty);
                    if (!RelInfo.Create(root, relInfo.Item1.RelatedSideProperty).Any()) {
                        root.Delete();
                    }

                }
            }

            resultModel.EndTransaction();
        }

        /// <summary>
        /// Pairs each property-set relation of the update object with the result object's relation
        /// whose property set has the same Name, since the GlobalIds of property sets may differ
        /// between versions. An unpaired set is copied into a new relation through a throwaway map.
        /// A result set shared with other objects is cloned first, so editing it does not change
        /// those objects.
        /// </summary>
        private void MergeObjectProperties(ModifiedObject modifiedObject, XbimInstanceHandleMap mappings, XBimInstanceMergedColection completedMerges)
        {
            foreach (var newPropertySetRel in modifiedObject.Update.IsDefinedByProperties)
            {
                // Marking the update relation as merged stops the later object walk from copying
                // it again through IsDefinedBy.
                completedMerges.Add(newPropertySetRel.GetHandle());
                // На одной из проверяемых моделей найден случай, когда свойствам присвоены уникальные Guid - такие объекты должны считаться эквивалентными, если свойства - результат слияния версий
                IfcRelDefinesByProperties oldPropertySetRel = modifiedObject.Entity.IsDefinedByProperties.FirstOrDefault(a => a.RelatingPropertyDefinition.Name == newPropertySetRel.RelatingPropertyDefinition.Name);
                if (oldPropertySetRel == null) {
                    oldPropertySetRel = m_resultModel.New<IfcRelDefinesByProperties>();
                    mappings.Add(newPropertySetRel.GetHandle(), oldPropertySetRel.GetHandle());

                    // The fresh map and merged set keep this copy apart from the shared ones.
                    // includeInverses is false, so the walk stays within the property set's own
                    // attributes.
                    oldPropertySetRel.RelatingPropertyDefinition = Merge(newPropertySetRel.RelatingPropertyDefinition,new XbimInstanceHandleMap(m_updateModel.XBimModel, m_resultModel.XBimModel),new XBimInstanceMergedColection(), null, false) as IfcPropertySetDefinition;
                    oldPropertySetRel.RelatedObjects.Add(modifiedObject.Entity);
                    continue;
                }
                // A set that also defines other objects or a type is left to them. This object is
                // detached, the old definition is copied within the result model, and a new
                // relation ties that copy to this object alone.
                if (RelDefinesManyEntites(oldPropertySetRel))
                {
                    oldPropertySetRel.RelatedObjects.Remove(modifiedObject.Entity);
                    IfcPropertySetDefinition oldDefinition = oldPropertySetRel.RelatingPropertyDefinition;
                    oldPropertySetRel = m_resultModel.New<IfcRelDefinesByProperties>();

                    oldPropertySetRel.RelatingPropertyDefinition = Merge(oldDefinition, new XbimInstanceHandleMap(m_resultModel.XBimModel, m_resultModel.XBimModel), new XBimInstanceMergedColection(), null, false) as IfcPropertySetDefinition;
                    oldPropertySetRel.RelatedObjects.Add(modifiedObject.Entity);
                }
                // From here on, the update relation resolves to the result relation, and the two
                // definitions are merged pairwise.
                mappings.Add(newPropertySetRel.GetHandle(), oldPropertySetRel.GetHandle());
                MergePropertySetDefinitions(oldPropertySetRel.RelatingPropertyDefinition, newPropertySetRel.RelatingPropertyDefinition, mappings, completedMerges);

            }
        }

        /// <summary>
        /// Returns false only when the definition defines no type and the relation relates exactly
        /// one object. Example: one related object and an empty DefinesType give false, while two
        /// related objects give true.
        /// </summary>
        private bool RelDefinesManyEntites(IfcRelDefinesByProperties propertySetRel) {
            return !((propertySetRel.RelatingPropertyDefinition.DefinesType == null ||
                      propertySetRel.RelatingPropertyDefinition.DefinesType.Count() == 0) &&
                     propertySetRel.RelatedObjects.Count == 1);
        }

        

        /// <summary>
        /// Merges an update property set into the result set it was paired with. When both are
        /// IfcPropertySets of one type, properties are matched by Name and each matched old
        /// property is replaced in the list by the merged copy. Other definitions of one type are
        /// merged as a whole, and definitions of different types are left unchanged.
        /// </summary>
        private void MergePropertySetDefinitions(IfcPropertySetDefinition oldPropertySet, IfcPropertySetDefinition newPropertySet, XbimInstanceHandleMap handleMap, XBimInstanceMergedColection completedMerges) {
            // Сопоставляем старые и новые свойства в property set по именам
            if (oldPropertySet != null && newPropertySet != null) {
                var PSoldType = oldPropertySet.GetType();
                var PSnewType = newPropertySet.GetType();
                if (PSoldType == PSnewType && typeof(IfcPropertySet).IsAssignableFrom(PSnewType)) {
                    handleMap.Add(newPropertySet.GetHandle(), oldPropertySet.GetHandle());
                    IItemSet<IfcProperty> newProperties = (newPropertySet as IfcPropertySet).HasProperties;
                    IItemSet<IfcProperty> oldProperties = (oldPropertySet as IfcPropertySet).HasProperties;
                    // Only properties whose Name already exists in the old set are carried over,
                    // and an old property with no namesake stays as it is. When two namesakes
                    // differ in type, no mapping is made, so Merge builds a new property of the
                    // update's type and that property replaces the old one.
                    foreach (var property in newProperties) {
                        IfcProperty oldProperty = oldProperties.FirstOrDefault(a=>a.Name== property.Name);
                        if (oldProperty != null) {
                            // Removing first and adding the merged result afterwards keeps one
                            // entry per name. When the old property was mapped, Merge returns that
                            // same object, so it is only moved to the end of the list.
                            oldProperties.Remove(oldProperty);
                            if (oldProperty.GetType() == property.GetType()) {
                                handleMap.Add(property.GetHandle(), oldProperty.GetHandle());
                            }
                            var newPropertyCopy = Merge(property, handleMap, completedMerges, new XBimUpdatableAttributes(), true);
                            oldProperties.Add(newPropertyCopy as IfcProperty);
                        }
                    }
                    // Marks the update set as merged, so later walks reach the result set through
                    // the mapping without merging it again.
                    completedMerges.Add(newPropertySet.GetHandle());
                    return;
                } else if (PSoldType == PSnewType)
                {
                    handleMap.Add(newPropertySet.GetHandle(), oldPropertySet.GetHandle());
                    Merge(newPropertySet, handleMap, completedMerges, new XBimUpdatableAttributes(), false);
                }
                return;
            }

            // With no result set to merge into, the update set is copied as a new entity.
            if (oldPropertySet == null && newPropertySet != null) {
               
                Merge(newPropertySet, handleMap, completedMerges, new XBimUpdatableAttributes(), false);
                return;
            }

            Merge(newPropertySet, handleMap, completedMerges, new XBimUpdatableAttributes(), false);
        }

        /// <summary>
        /// Returns the result-model counterpart of source, creating it when no mapping exists, and
        /// copies source's attributes into it recursively. Entity references and list items go
        /// through this same call, so the shared mappings and completedMerges tie the whole graph
        /// together. When includeInverses is set, inverse attributes are reconciled relation by
        /// relation. Returns null when an existing copy's type has an empty updatable list.
        /// </summary>
        private IPersistEntity Merge(IPersistEntity source, XbimInstanceHandleMap mappings,
                                    XBimInstanceMergedColection completedMerges,
                                    XBimUpdatableAttributes updatablePropertiesByType,
                                    bool includeInverses) {

            var entityMetaType = source.Model.Metadata.ExpressType(source);

            var instanceHandle = source.GetHandle();

            var copyExists = GetExistingCopy(source, mappings);
            IPersistEntity copy;
            bool updateFlag;
            if (copyExists != null) {
                copy = copyExists;
                updateFlag = true;
            }
            else {
                // A new copy takes the source's entity type and is mapped at once, before any
                // attribute is walked. That way a reference back to source met during the walk
                // resolves to this copy.
                copy = m_resultModel.XBimModel.Instances.New(instanceHandle.EntityType);
                // IfcDirection and IfcCartesianPoint copies get their coordinates at creation
                // through SetXYZ. The match is on the exact type only.
                if (typeof(IfcDirection) == entityMetaType.Type) {
                    var newDirection = copy as IfcDirection;
                    var sourceDirection = source as IfcDirection;
                    newDirection.SetXYZ(sourceDirection.X, sourceDirection.Y, sourceDirection.Z);
                }
                else if (typeof(IfcCartesianPoint) == entityMetaType.Type) {
                    var newCartesianPoint = copy as IfcCartesianPoint;
                    var sourceCartesianPoint = source as IfcCartesianPoint;
                    newCartesianPoint.SetXYZ(sourceCartesianPoint.X, sourceCartesianPoint.Y, sourceCartesianPoint.Z);
                }
                mappings.Add(instanceHandle, copy.GetHandle());
                updateFlag = false;
            }

            // Checked only after the copy is resolved, so a repeated visit still returns the right
            // entity.
            if (completedMerges.Contains(instanceHandle)) return copy;
            completedMerges.Add(instanceHandle);

            // Attributes marked as derived overrides are skipped.
            var properties = entityMetaType.Properties.Values.Where(p => !p.EntityAttribute.IsDerivedOverride);
            var inverses = entityMetaType.Inverses;
            var props = includeInverses ? properties.Union(inverses) : properties;
            IEnumerable<Xbim.Common.Metadata.ExpressMetaProperty> propertiesToUpdate;
            // The filter applies only to copies that already existed; new copies take every
            // attribute. Example: for a type configured with Name, an existing copy gets Name
            // only, plus any inverse that is both walked and listed.
            if (updateFlag && updatablePropertiesByType.TryGetValue(entityMetaType, out propertiesToUpdate))
            {
                if (propertiesToUpdate.Any()) props = props.Intersect(propertiesToUpdate);
                else return null;
            }
            var copyIfcRoot = copy as IfcRoot;

            foreach (var prop in props) {
                // OwnerHistory, а при обновлении и GlobalId, не переносим
                if (copyIfcRoot != null && (prop.PropertyInfo.Name == "OwnerHistory" || (prop.PropertyInfo.Name == "GlobalId") & updateFlag)) {
                    continue;
                }
                // Both values are read up front. The copy's current value is used only for lists
                // on relationships, where it is extended rather than replaced.
                var propValue = prop.PropertyInfo.GetValue(source, null);
                var copyPropValue = prop.PropertyInfo.GetValue(copy, null);
                if (propValue != null) {
                    var type = propValue.GetType();
                    // Value types and ExpressType values are assigned as they are, with no
                    // recursion.
                    if (type.IsValueType || typeof(Xbim.Common.Metadata.ExpressType).IsAssignableFrom(type)) {
                        prop.PropertyInfo.SetValue(copy, propValue, null);
                        continue;
                    }
                    // An Order of -1 sends the attribute to the inverse handling below. Any other
                    // attribute is copied as an entity reference or as a list.
                    if (prop.EntityAttribute.Order != -1) {
                        if (typeof(IPersistEntity).IsAssignableFrom(type)) {
                            var mergedObj = Merge(propValue as IPersistEntity, mappings, completedMerges, updatablePropertiesByType, includeInverses);
                            prop.PropertyInfo.SetValue(copy, mergedObj, null);
                            continue;
                        }
                        if (typeof(IList).IsAssignableFrom(type)) {

                            IList copyColl = null;
                            // A relationship's existing list is extended, so related entities
                            // already in a result relation stay. For other entities, a new list of
                            // the same generic kind, closed over the item type and built with the
                            // copy as its constructor argument, replaces the current one.
                            if (copy is IfcRelationship) 
                                copyColl = copyPropValue as IList;
                            if (copyColl == null) {
                                if (type.IsGenericType) {
                                    type = type.GetGenericTypeDefinition().MakeGenericType(GetItemTypeFromGenericType(type));
                                }
                                copyColl = Activator.CreateInstance(type, System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance, null, new object[] {copy}, null) as IList;
                                prop.PropertyInfo.SetValue(copy, copyColl, null);
                            }
                            foreach (var item in propValue as IList) {
                                if (item.GetType().IsValueType||item is Xbim.Common.Metadata.ExpressType) {
                                    UpdateCollection(prop.EntityAttribute, copyColl, item);
                                } else if (item is IPersistEntity)
                                {
                                    var mergedObj = Merge(item as IPersistEntity, mappings, completedMerges, updatablePropertiesByType, includeInverses);
                                    // An item whose merge returns null, meaning an existing copy
                                    // with no updatable attributes, is left out of the list.
                                    if (mergedObj == null) continue;
                                    UpdateCollection(prop.EntityAttribute, copyColl, mergedObj);
                                }
                                else {
                                    throw new XbimException(string.Format("Unexpected collection item type ({0}) found", GetItemTypeFromGenericType(type).Name));
                                }
                            }
                            
                            continue;

                        }
                        throw new XbimException(string.Format("Unexpected item type ({0}) found", type.Name));
                    }
                    // Обработка inverse
                    List<RelInfo> sourceRelations = RelInfo.Create(source, prop.PropertyInfo.Name).ToList();
                    // The same inverse is read on source and on copy, giving the update's
                    // relations and the result's relations of this kind.
                    List<RelInfo> targetRelations = RelInfo.Create(copy, prop.PropertyInfo.Name).ToList();

                    bool deleteCopy = false;
                    // The side is decided by the first relation found. When the inverse being
                    // walked is not the relation's related-side inverse, the copy is on the
                    // relating side and the relations are reconciled here; otherwise the
                    // related-side branch below handles it. With no relation in either model,
                    // nothing is done.
                    var testedRelation = sourceRelations.FirstOrDefault() ?? targetRelations.FirstOrDefault();

                    if (testedRelation != null) {
                        deleteCopy = testedRelation.RelatedSideProperty != prop.PropertyInfo.Name;
                    }
                    if (deleteCopy) {
                        var sourceRelatedObjects = new List<IfcRoot>();
                        foreach (var relation in sourceRelations) {
                            sourceRelatedObjects.AddRange(relation.RelatedEntities);
                        }

                        var targetRelatedObjects = new List<Tuple<RelInfo, IfcRoot>>();
                        foreach (var resultRel in targetRelations) {
                            // A result relation is dropped only when all its related entities are
                            // deletable and none of them shares a GlobalId with a related entity
                            // of the update's relations. Example: a result relation over deletable
                            // A and B is kept when the update relates an entity with A's GlobalId.
                            bool deleteResultRel = resultRel.RelatedEntities.All(EntityIsDeletable);
                            foreach (var sourceRelated in sourceRelatedObjects) {
                                foreach (var resultRelated in resultRel.RelatedEntities) {
                                    if (sourceRelated.GlobalId == resultRelated.GlobalId || !EntityIsDeletable(resultRelated)) {
                                        deleteResultRel = false;
                                        break;
                                    }
                                }
                                if (!deleteResultRel) break;
                            }
                            if (deleteResultRel) {
                                // Its deletable related objects go at the end of InMerge if no
                                // other relation of this kind holds them.
                                foreach (var resultRelated in resultRel.RelatedEntities.Where(EntityIsDeletable))
                                    m_possiblyDeletedEntites.Add(Tuple.Create(resultRel, (IPersistEntity)resultRelated));
                                resultRel.IfcRelation.Delete();
                            }
                            else {
                                foreach (var resultRelatedEntity in resultRel.RelatedEntities) {
                                    targetRelatedObjects.Add(new Tuple<RelInfo, IfcRoot>(resultRel, resultRelatedEntity));
                                }
                            }
                        }


                        // Удаление старых отношений и их связей
                        foreach (var newRelation in sourceRelations) {
                            // Each related entity that already has a copy is first detached from
                            // the relation holding it in the result. Merging the update relation
                            // afterwards then leaves it in that one relation.
                            foreach (var relatedEntity in newRelation.RelatedEntities) {
                                var relatedCopy = GetExistingCopy(relatedEntity, mappings);

                                if (relatedCopy != null) {
                                    RelInfo relationExisted = null;
                                    var existedRelations = RelInfo.Create(relatedCopy, newRelation.RelatedSideProperty);
                                    // For the Single kinds, any relation of the same type counts,
                                    // since the entity sits in at most one. For the Some kinds,
                                    // only the relation whose relating entity is this copy counts.
                                    switch (newRelation.RelatedSideCardinality) {
                                        case Cardinality.Single:
                                        case Cardinality.OptionalSingle:
                                            relationExisted =
                                                existedRelations.FirstOrDefault(
                                                    a => a.IfcRelation.GetType() == newRelation.IfcRelation.GetType());
                                            break;
                                        case Cardinality.Some:
                                        case Cardinality.OptionalSome:
                                            relationExisted = existedRelations.FirstOrDefault(
                                                a =>
                                                a.RelatingEntity.Equals(copy) &&
                                                a.IfcRelation.GetType() == newRelation.IfcRelation.GetType());
                                            break;
                                    }
                                    if (relationExisted != null) {
                                        relationExisted.DeleteRelatedEntity(relatedCopy);
                                    }
                                    var removeCandidat =
                                        targetRelatedObjects.FirstOrDefault(
                                            a => a.Item2.EntityLabel == relatedCopy.EntityLabel);
                                    if (removeCandidat != null) targetRelatedObjects.Remove(removeCandidat);
                                }
                            }
                            // Слияние самих IfcRelation
                            MergeRelation(newRelation, targetRelations, mappings, completedMerges, updatablePropertiesByType, includeInverses);
                        }
                    }
                    else {
                        // On the related side the relating entities are merged; the relation
                        // itself is handled from the relating entity's side, or here when that
                        // side did not reach it (an IFC2x3 material has no inverse of its
                        // associations).
                        foreach (var relation in sourceRelations) {
                            Merge(relation.RelatingEntity, mappings, completedMerges, updatablePropertiesByType, includeInverses);
                            if (GetExistingCopy(relation.IfcRelation, mappings) == null)
                                MergeRelation(relation, targetRelations, mappings, completedMerges, updatablePropertiesByType, includeInverses);
                        }
                    }
                }
            }
            return copy;
        }

        /// <summary>
        /// Relations are not paired with the objects: the result's relation of the same GlobalId
        /// among the copy's relations is mapped here, so the update's relation is merged into it
        /// rather than copied under its GlobalId.
        /// </summary>
        private void MergeRelation(RelInfo relation, IEnumerable<RelInfo> resultRelations, XbimInstanceHandleMap mappings,
                                   XBimInstanceMergedColection completedMerges, XBimUpdatableAttributes updatablePropertiesByType, bool includeInverses) {
            // SameEntity accepts a pairing made through ObjectMaps as well as equal GlobalIds, and
            // the check keeps an earlier mapping of the update relation in place.
            var sameRelation = resultRelations.FirstOrDefault(a => !a.IsDeleted && SameEntity(a.IfcRelation, relation.IfcRelation));
            if (sameRelation != null && GetExistingCopy(relation.IfcRelation, mappings) == null)
                mappings.Add(relation.IfcRelation.GetHandle(), sameRelation.IfcRelation.GetHandle());
            Merge(relation.IfcRelation, mappings, completedMerges, updatablePropertiesByType, includeInverses);
        }

        /// <summary>
        /// Calls the static GetItemTypeFromGenericType of Xbim.IO.TypeExtensions by reflection,
        /// public or not, and returns its Type result. It is used to close list types and to name
        /// an item type in an error.
        /// </summary>
        private static Type GetItemTypeFromGenericType(Type propertyType) {
            return (Type) typeof(Xbim.IO.TypeExtensions).GetMethod("GetItemTypeFromGenericType", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).Invoke(null, new object[] {propertyType});
        }

        /// <summary>
        /// Resolves the mapped handle by entity label in the result model, whichever models the map
        /// was built between. Returns null when source has no mapping, which callers treat as not
        /// copied yet.
        /// </summary>
        private IPersistEntity GetExistingCopy(IPersistEntity source, XbimInstanceHandleMap mappings) {
            IPersistEntity copy = null;
            XbimInstanceHandle copyHandle;
            if (mappings.TryGetValue(source.GetHandle(), out copyHandle)) {
                copy = m_resultModel.XBimModel.Instances[copyHandle.EntityLabel];
            }
            return copy;
        }


        /// <summary>
        /// True when the entity's default LorreVan base class is, or derives from, an entry of
        /// DeletableTypes. With no mapping the base class stays null, and IsAssignableFrom(null)
        /// returns false, so the entity is not deletable.
        /// </summary>
        private bool EntityIsDeletable(IPersistEntity persistIfcEntity)
        {
            Type baseType = null;
            IEnumerable<ClassMap> maps;
            if (m_resultModel.Mapping.GetBaseType(persistIfcEntity, out maps))
            {
                // First throws when the maps hold no default map.
                baseType = maps.First(a => a.IsDefaultMap).BaseClass;
            }

            return DeletableTypes.FirstOrDefault(a => a.IsAssignableFrom(baseType)) != null;
        }

        private void UpdateCollection(Xbim.Common.EntityAttributeAttribute propertyInfo, IList copyColl, object item)
        {

            // For set attributes, an item already in the list, compared by reference, is not added
            // again. Other lists take duplicates.
            if (propertyInfo.IsSet)
            {
                // Коллекция может обладать свойством "ISET" - уникальностью элементов - создадим список, в котором будем проверять наличие объекта
                bool itemContained = false;
                foreach (var colItem in copyColl)
                {
                    if (colItem == item)
                    {
                        itemContained = true;
                        break;
                    }
                }
                if (!itemContained)
                {
                    copyColl.Add(item);
                }
            }
            else
            {
                copyColl.Add(item);
            }
        }

        /// <summary>
        /// Uses the default class map of the LorreVan type to find its IFC class and returns that
        /// class's ExpressType from the result model's metadata. A type with no IFC mapping throws,
        /// which stops InMerge before any model is changed.
        /// </summary>
        private Xbim.Common.Metadata.ExpressType GetExpressTypeByLorreVanType(Type lorreVanType)
        {
            IEnumerable<ClassMap> maps;
            if (m_resultModel.Mapping.GetIfcType(lorreVanType, out maps))
            {
                var ifcType = maps.First(a => a.IsDefaultMap);
                return m_resultModel.XBimModel.Metadata.ExpressType(ifcType.IfcClass);
            }
            throw new System.InvalidOperationException("Попытка слияния объектов неподдерживаемого типа.");
        }

        /// <summary>
        /// Returns the first element that SameEntity pairs with the searched instance, or null when
        /// there is none.
        /// </summary>
        private IfcObject GetSameEntity(IEnumerable<IfcObject> searchIn, IfcObject searchedEntityInstance)
        {
            foreach (var element in searchIn)
            {
                // Сопоставление объектов на основе их GUID
                if (SameEntity(element, searchedEntityInstance)) return element;
            }

            return null;
        }

        /// <summary>
        /// Two IfcRoot entities are the same when their GlobalIds match. Otherwise an ObjectMaps
        /// entry decides, and entities that are not IfcRoot never match.
        /// </summary>
        private bool SameEntity(IPersistEntity result, IPersistEntity update)
        {
            var sameEnity = false;
            if (result is IfcRoot && update is IfcRoot)
            {
                var resultGuid = (Guid)(update as IfcRoot).GlobalId;
                var updateGuid = (Guid)(result as IfcRoot).GlobalId;
                sameEnity = resultGuid == updateGuid;

                if (!sameEnity)
                {
                    foreach (var map in ObjectMaps)
                    {
                        // The key is compared with the update entity's GlobalId and the value with
                        // the result entity's GlobalId. Example: an entry from G1 to G2 pairs an
                        // update object with GlobalId G1 to a result object with GlobalId G2.
                        if (map.Key != resultGuid) continue;
                        var updateGuidFromMap = map.Value;
                        sameEnity = updateGuid == updateGuidFromMap;
                        break;
                    }

                }
            }

            return sameEnity;
        }
    }

}
