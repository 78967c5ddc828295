/*
 * Keeps an in-memory cache of IFC relationship entities, grouped by their concrete runtime type,
 * and answers most relationship queries from that cache instead of scanning the model. Examples
 * are aggregation, containment, voids, fillings, ports, materials and coverings. A second map from
 * entity label to property-definition relationships lets property sets and quantities be found on
 * occurrences, while type objects hold their sets directly. InitRelations loads every relationship
 * not flagged deleted, and AddRelation records each new one in a per-transaction list, so that
 * list must exist before AddRelation runs. CancelTransaction restores modified relationships from
 * the model. Entities are matched by absolute entity label throughout.
 */
using Microsoft.Extensions.Logging;
using LorreVan.Architecture;
using LorreVan.Technological;
using LorreVan.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc2x3.StructuralAnalysisDomain;
using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.PresentationAppearanceResource;
using Xbim.Ifc4.ProfileResource;
using Xbim.IO;

namespace LorreVan.Internal
{
    public sealed class RelationHelper
    {
        /// <summary>
        /// Source of new entities through New and of the underlying model's instances, metadata and
        /// deletion.
        /// </summary>
        private readonly Model _model;
        /// <summary>
        /// Keyed by the relationship's concrete runtime type, so a query for an interface must
        /// merge every key assignable to it (see GetRelationsByType).
        /// </summary>
        private readonly Dictionary<Type, List<IIfcRelationship>> _relations =
            new Dictionary<Type, List<IIfcRelationship>>();

        /// <summary>
        /// Maps an object's entity label to the property-definition relationships registered for
        /// it. DefineByProperties and AddRelation add entries, while RemoveRelationship and
        /// CleanupRelations only touch _relations.
        /// </summary>
        private readonly Dictionary<int, List<IIfcRelDefinesByProperties>> _ifcObjectToRelDefinesByPropertiesMap =
            new Dictionary<int, List<IIfcRelDefinesByProperties>>();

        /// <summary>
        /// Null outside a transaction. AddRelation appends to it without a null check, so
        /// BeginTransaction or InitRelations must have run first.
        /// </summary>
        private List<IIfcRelationship> _createdByCurrentTransaction;

        internal RelationHelper(Model m)
        {
            _model = m;
        }

        /// <summary>
        /// Starts a fresh list, dropping whatever a previous unfinished transaction had recorded.
        /// </summary>
        internal void BeginTransaction()
        {
            _createdByCurrentTransaction = new List<IIfcRelationship>();
        }

        /// <summary>
        /// Does nothing unless a transaction is open. Every cached copy of each modified
        /// relationship is dropped by label. Relationships the transaction created stay out of the
        /// cache, and the others are re-read from the model and cached again under their type. Each
        /// relationship's runtime type must already be a cache key, or the indexers throw
        /// KeyNotFoundException.
        /// </summary>
        internal void CancelTransaction(IEnumerable<IIfcRelationship> modifiedRels)
        {
            if (_createdByCurrentTransaction != null)
            {
                foreach (var rel in modifiedRels)
                {
                    RemoveRelationship(rel);
                    // A relationship absent from the creation list existed before the transaction,
                    // so its model instance is put back.
                    if (_createdByCurrentTransaction.FirstOrDefault(a => LabelsAreEqual(a, rel)) == null)
                    {
                        // First throws InvalidOperationException if the model holds no
                        // relationship with that label.
                        var inModel = _model.XBimModel.Instances.OfType<IIfcRelationship>()
                            .First(ifcEnt => LabelsAreEqual(ifcEnt, rel));
                        _relations[rel.GetType()].Add(inModel);
                    }
                }
                // Closing the transaction makes a second cancel a no-op.
                _createdByCurrentTransaction = null;
            }
        }

        /// <summary>
        /// Keeps every cache change made during the transaction and only forgets which
        /// relationships it created.
        /// </summary>
        internal void EndTransaction()
        {
            _createdByCurrentTransaction = null;
        }

        /// <summary>
        /// Removes every cached copy sharing the label, including duplicates.
        /// </summary>
        private void RemoveRelationship(IIfcRelationship rel)
        {
            _relations[rel.GetType()].RemoveAll(a => LabelsAreEqual(a, rel));
        }

        
        /// <summary>
        /// Finds the quantity set by exact name or creates an element quantity set. A new set is
        /// attached to an occurrence through a new property-definition relationship, or to a type
        /// object through HasPropertySets. For any other definition the method returns null, and
        /// the set just created is left unattached. A quantity of the same name is then removed, so
        /// the new value replaces it rather than sitting beside it. For example, COUNT with value 3
        /// adds a count quantity whose CountValue is 3.
        /// </summary>
        internal IIfcPhysicalSimpleQuantity SetElementPhysicalSimpleQuantity(IIfcObjectDefinition elem, string qSetName, string quantityName, 
            double value, XbimQuantityTypeEnum quantityType, IIfcNamedUnit unit)
        {           
            var pSetDef = GetPropertySetDefinition<IIfcElementQuantity>(elem, qSetName);
            if (pSetDef == null)
            {
                pSetDef = (IIfcElementQuantity)_model.New(f => f.ElementQuantity(ifc => { }));
                pSetDef.Name = qSetName;
                if (elem is IIfcObject)
                {
                    var relDef = IfcCreator.RelDefinesByProperties(_model, pSetDef);
                    DefineByProperties(elem as IIfcObject, relDef);
                }
                else if (elem is IIfcTypeObject)
                    (elem as IIfcTypeObject).HasPropertySets.Add(pSetDef);
                else
                    return null;
            }

            // This runs before the switch, so an unsupported quantity type still removes an
            // existing quantity of that name before returning null.
            RemoveElementPhysicalSimpleQuantity(elem, qSetName, quantityName);

            IIfcPhysicalSimpleQuantity quantityValue;
            switch (quantityType)
            {
                case XbimQuantityTypeEnum.AREA:                    
                    quantityValue = (IIfcPhysicalSimpleQuantity)_model.New(f => f.QuantityArea(ifc => ifc.AreaValue = value));                 
                    break;
                case XbimQuantityTypeEnum.COUNT:
                    quantityValue = (IIfcPhysicalSimpleQuantity)_model.New(f => f.QuantityCount(ifc => ifc.CountValue = value));
                    break;
                case XbimQuantityTypeEnum.LENGTH:
                    quantityValue = (IIfcPhysicalSimpleQuantity)_model.New(f => f.QuantityLength(ifc => ifc.LengthValue = value));
                    break;
                case XbimQuantityTypeEnum.TIME:
                    quantityValue = (IIfcPhysicalSimpleQuantity)_model.New(f => f.QuantityTime(ifc => ifc.TimeValue = value));
                    break;
                case XbimQuantityTypeEnum.VOLUME:
                    quantityValue = (IIfcPhysicalSimpleQuantity)_model.New(f => f.QuantityVolume(ifc => ifc.VolumeValue = value));
                    break;
                case XbimQuantityTypeEnum.WEIGHT:
                    quantityValue = (IIfcPhysicalSimpleQuantity)_model.New(f => f.QuantityWeight(ifc => ifc.WeightValue = value));
                    break;
                default:
                    return null;
            }

            if (quantityValue == null)
                return null;

            quantityValue.Unit = unit;
            quantityValue.Name = quantityName;
            // Once added, later calls for the same set and quantity name find and replace this
            // entry.
            pSetDef.Quantities.Add(quantityValue);

            return quantityValue;
        }

        /// <summary>
        /// Type objects own their sets directly. Any other definition gets a new
        /// property-definition relationship, which DefineByProperties also registers in the label
        /// map.
        /// </summary>
        internal void AddPropertySet(IIfcObjectDefinition ifc, IIfcPropertySetDefinition pSetDefinition)
        {
            if (ifc is IIfcTypeObject)
            {
                ((IIfcTypeObject)ifc).HasPropertySets.Add(pSetDefinition);
            }
            else
            {
                IIfcRelDefinesByProperties rel = IfcCreator.RelDefinesByProperties(_model, pSetDefinition);
                DefineByProperties(ifc, rel);
            }
        }

        /// <summary>
        /// Returns null when the set is missing or holds no single-value property with exactly that
        /// name. Other property kinds are skipped by the typed lookup.
        /// </summary>
        internal IIfcPropertySingleValue GetPropertySingleValue(IIfcObjectDefinition obj, string pSetName, string propertyName)
        {
            var tmp = GetPropertySetDefinition<IIfcPropertySet>(obj, pSetName);        
            return tmp?.HasProperties
                .FirstOrDefault<IIfcPropertySingleValue>(p => p.Name == propertyName);
        }

        /// <summary>
        /// Ensures the set exists, then updates the named property's nominal value in place, or
        /// appends a new single-value property.
        /// </summary>
        internal IIfcPropertySingleValue SetPropertySingleValue(IIfcObjectDefinition obj, string pSetName, string propertyName, IIfcValue value)
        {
            var pSet = GetPropertySetDefinition<IIfcPropertySet>(obj, pSetName);
            if (pSet == null)
            {
                pSet = IfcCreator.PropertySet(_model, pSetName);
                AddPropertySet(obj, pSet);
            }

            // This repeats the set lookup. It finds a set created above because AddPropertySet
            // registered it, either on the type object or in the label map.
            var pSingleValue = GetPropertySingleValue(obj, pSetName, propertyName);
            if (pSingleValue != null)
            {
                pSingleValue.NominalValue = value;
            }
            else
            {
                pSingleValue = IfcCreator.PropertySingleValue(_model, propertyName, value);
                pSet.HasProperties.Add(pSingleValue);
            }

            return pSingleValue;
        }

        /// <summary>
        /// A no-op when the set or property is missing. Only the first property with the name is
        /// removed, and the set stays even if it becomes empty.
        /// </summary>
        internal void RemovePropertySingleValue(IIfcObjectDefinition obj, string pSetName, string propertyName)
        {
            var pSet = GetPropertySetDefinition<IIfcPropertySet>(obj, pSetName);

            if (pSet != null)
            {
                var p = pSet.HasProperties.FirstOrDefault<IIfcPropertySingleValue>(pr => pr.Name == propertyName);

                if (p != null)
                {
                    pSet.HasProperties.Remove(p);
                }
            }
        }

        /// <summary>
        /// Removes the first quantity whose Name equals qualityName. Missing set or quantity leaves
        /// everything unchanged.
        /// </summary>
        internal void RemoveElementPhysicalSimpleQuantity(IIfcObjectDefinition elem, string pSetName, string qualityName)
        {
            var pSetDef = GetPropertySetDefinition<IIfcElementQuantity>(elem, pSetName);
            if (pSetDef != null)
            {
                var pSetDefValue = pSetDef.Quantities.FirstOrDefault<IIfcPhysicalSimpleQuantity>(sq => sq.Name == qualityName);
                if (pSetDefValue != null)
                {
                    pSetDef.Quantities.Remove(pSetDefValue);
                }
            }
        }

        /// <summary>
        /// Names are compared under the invariant culture, case-sensitively unless isCaseSensitive
        /// is false. Type objects are searched through HasPropertySets. Occurrences are searched
        /// only through relationships registered in the label map, in registration order. Each
        /// relationship may point to one definition or to a set of definitions, and either way only
        /// those of the requested type are compared. Returns the first match, or default (null)
        /// when none matches.
        /// </summary>
        internal TIfcPropertySetDefinition GetPropertySetDefinition<TIfcPropertySetDefinition>(IIfcObjectDefinition ifc,
            string pSetName,
            bool isCaseSensitive = true)
            where TIfcPropertySetDefinition : IIfcPropertySetDefinition
        {
            var stringCompare = isCaseSensitive ? StringComparison.InvariantCulture : StringComparison.InvariantCultureIgnoreCase;
            if (ifc is IIfcTypeObject)
            {
                foreach (var p in ((IIfcTypeObject)ifc).HasPropertySets.OfType<TIfcPropertySetDefinition>())
                {
                    // An unnamed set compares as null, and string.Equals(null, null) is true, so a
                    // null pSetName matches the first unnamed set.
                    if (string.Equals(p.Name.HasValue ? (string)p.Name.Value : null, pSetName, stringCompare))
                        return p;
                }
            }
            else if (ifc is IIfcObject)
            {
                var obj = ifc as IIfcObject;
                var relDefs = IsDefinedByProperties(obj);
                foreach (var relDef in relDefs)
                {
                    var pSetDef = relDef.RelatingPropertyDefinition;
                    var tryCast = new List<TIfcPropertySetDefinition>();
                    // A relationship can carry a whole set of definitions, so each member is
                    // filtered by the requested type.
                    if (pSetDef is IfcPropertySetDefinitionSet)
                    {
                        var o = (IfcPropertySetDefinitionSet) pSetDef;
                        tryCast.AddRange(o.PropertySetDefinitions.OfType<TIfcPropertySetDefinition>());
                    }
                    else if (pSetDef is TIfcPropertySetDefinition)
                    {
                        tryCast.Add((TIfcPropertySetDefinition) pSetDef);
                    }

                    foreach (var p in tryCast)
                    {
                        if (string.Equals(p.Name.HasValue ? (string)p.Name.Value : null, pSetName, stringCompare))
                            return p;
                    }

                }
            }
            // Also reached for definitions that are neither type objects nor occurrences.
            return default(TIfcPropertySetDefinition);
        }

        /// <summary>
        /// The first aggregation whose relating object is obj is reused, and one is created
        /// otherwise. The related object is added unless the aggregation already lists it (an
        /// object placed in its parent again, as a space exported again).
        /// </summary>
        internal void AddDecomposingObjectToFirstAggregation(BaseObject obj, IIfcObjectDefinition decomposingObject)
        {
            // Matching by label means obj.Native need not be the same reference as the cached
            // relationship's relating object.
            var relAggregates = GetRelationsByType<IIfcRelAggregates>()
                .FirstOrDefault(r => LabelsAreEqual(r.RelatingObject, obj.Native));
            if (relAggregates == null)
            {
                relAggregates = (IIfcRelAggregates)_model.New(f => f.RelAggregates(ifc => ifc.RelatingObject = obj.Native));
                relAggregates.RelatingObject = obj.Native;
            }
            // Contains uses the collection's own equality, not label comparison.
            if (!relAggregates.RelatedObjects.Contains(decomposingObject))
                relAggregates.RelatedObjects.Add(decomposingObject);
        }

        /// <summary>
        /// Returns false for a null port, or when both ports share a label. If port1 already
        /// appears in a port connection, the result is true only when that connection's other end
        /// is port2. If port2 is connected elsewhere, the result is false. Otherwise two
        /// relationships are created, one per direction, and the result is true. Example: with A
        /// free and B linked to C, ConnectPorts(A, B) finds nothing for A, finds the B–C link, and
        /// returns false.
        /// </summary>
        internal bool ConnectPorts(DistributionPort port1, DistributionPort port2)
        {       
            if (port1 == null || port2 == null || LabelsAreEqual(port1.Native, port2.Native))
            {
                return false;
            }
            var rel = GetRelationsByType<IIfcRelConnectsPorts>()
                .FirstOrDefault(a => LabelsAreEqual(a.RelatedPort, port1.Native) || LabelsAreEqual(a.RelatingPort, port1.Native));
            // Connections are created in pairs, so whichever of the pair is found first names
            // port2 if the two ports are linked.
            if (rel != null)
            {
                if (LabelsAreEqual(rel.RelatingPort, port2.Native) || LabelsAreEqual(rel.RelatedPort, port2.Native))
                {
                    return true;
                }
                return false;
            }
            var rel2 = GetRelationsByType<IIfcRelConnectsPorts>()
                .FirstOrDefault(a => LabelsAreEqual(a.RelatedPort, port2.Native) || LabelsAreEqual(a.RelatingPort, port2.Native));
            if (rel2 != null)
            {
                return false;
            }
            IfcCreator.RelConnectsPorts(_model, port1.Native, port2.Native);
            // The reverse relationship lets ConnectedTo and ConnectedFrom, which look at one end
            // each, find the link from either port.
            IfcCreator.RelConnectsPorts(_model, port2.Native, port1.Native);
            return true;
        }


        /// <summary>
        /// If Native is not an IIfcObject, the cast yields null and the overload below returns
        /// without change.
        /// </summary>
        internal void DefineByProperties(BaseRoot obj, IIfcRelDefinesByProperties relDef)
        {
            DefineByProperties(obj.Native as IIfcObject, relDef);
        }

        /// <summary>
        /// Null arguments are ignored. There is no duplicate check: calling twice with the same
        /// pair adds obj to RelatedObjects twice and records relDef twice under its label.
        /// </summary>
        internal void DefineByProperties(IIfcObjectDefinition obj, IIfcRelDefinesByProperties relDef)
        {
            if (obj == null || relDef == null)
            {
                return;
            }
            relDef.RelatedObjects.Add(obj);
            // update HashSet
            List<IIfcRelDefinesByProperties> rels;
            var label = obj.EntityLabel;
            if (!_ifcObjectToRelDefinesByPropertiesMap.TryGetValue(label, out rels))
            {
                rels = new List<IIfcRelDefinesByProperties>();
                _ifcObjectToRelDefinesByPropertiesMap[label] = rels;
            }
            rels.Add(relDef);

        }

        /// <summary>
        ///     Is this object defined by one or more property sets.
        /// </summary>        
        public IEnumerable<IIfcRelDefinesByProperties> IsDefinedByProperties(IIfcObjectDefinition obj)
        {
            List<IIfcRelDefinesByProperties> rels;
            // Returns the cached list itself, not a copy. A null object or an unregistered label
            // gives an empty sequence.
            if (obj != null && _ifcObjectToRelDefinesByPropertiesMap.TryGetValue(obj.EntityLabel, out rels) == true)
                return rels;
            else
                return Enumerable.Empty<IIfcRelDefinesByProperties>();
        }

        /// <summary>
        ///     Returns the object defining the type of this element or null if none has been defined.  
        /// </summary>
        /// <returns>A type object that is defining this element.</returns>
        public IIfcTypeObject GetDefiningType(IIfcObject obj)
        {
            if (obj == null)
                return null;
            
            // Uses the collection's Contains rather than label matching, and returns the first
            // type relationship found.
            var relDefByType = GetRelationsByType<IIfcRelDefinesByType>()
                .FirstOrDefault(rd => rd.RelatedObjects.Contains(obj));
            if (relDefByType == null) return null;
            return relDefByType.RelatingType;
        }

        /// <summary>
        /// Returns the relating material of the first material association whose related objects
        /// contain obj. That may be a single material, a layer set or another material select, and
        /// is null if there is none.
        /// </summary>
        internal IIfcMaterialSelect HasAssociatedMaterial(IIfcObjectDefinition obj)
        {
            var relAssMat = GetRelationsByType<IIfcRelAssociatesMaterial>()
                .FirstOrDefault(r => r.RelatedObjects.Contains(obj));
            if (relAssMat == null)
                return null;
            return relAssMat.RelatingMaterial;
        }

        /// <summary>
        /// Merges every cached list whose key type is assignable to TIfcRel into one fresh array.
        /// Example: keys IfcRelAggregates (3 items) and IfcRelNests (2): asking for
        /// IIfcRelAggregates gives 3, asking for IIfcRelationship gives 5. Because the result is a
        /// snapshot, callers can change relationships or the cache while iterating it.
        /// </summary>
        internal TIfcRel[] GetRelationsByType<TIfcRel>()
            where TIfcRel : IIfcRelationship
        {
            Type t = typeof(TIfcRel);
            // Only an initial capacity; the list grows if more keys match.
            var total = new List<List<IIfcRelationship>>(10);
            int cnt = 0;
            foreach (var pair in _relations)
            {
                if (t.IsAssignableFrom(pair.Key))
                {
                    total.Add(pair.Value);
                    cnt+=pair.Value.Count;
                }
            }
            var arr = new IIfcRelationship[cnt];
            int i = 0;
            foreach (List<IIfcRelationship> rels in total)
            {
                // Each list is copied at the offset where the previous one ended, and cnt
                // guarantees the array is exactly full.
                rels.CopyTo(arr, i);
                i+= rels.Count;
            }
            // Every element already came from an assignable key, so OfType here acts as a typed
            // copy.
            return arr.OfType<TIfcRel>().ToArray();
        }

        /// <summary>
        /// For each relationship, the aggregate attributes from the model metadata are checked
        /// against their declared minimum cardinality. The first attribute holding fewer items than
        /// that minimum, e.g. 0 related objects where 1 is required, gets the relationship deleted
        /// from the model and from the cache. Checking of that relationship's remaining attributes
        /// then stops.
        /// </summary>
        internal void CleanupRelations(IEnumerable<IIfcRelationship> rels)
        {
            foreach (var rel in rels)
            {
                foreach (var prop in _model.XBimModel.Metadata.ExpressType(rel).Properties.Values)
                {                    
                    if (prop.EntityAttribute.IsEnumerable)
                    {
                        // A null aggregate value counts as empty.
                        var enumerable = prop.PropertyInfo.GetValue(rel, null) as IEnumerable ?? Enumerable.Empty<object>();
                        // The last declared minimum is used. It is -1 when no cardinality array
                        // exists and 0 for an empty one, and neither value can exceed a count.
                        var minCount = prop.EntityAttribute.MinCardinality?.LastOrDefault() ?? -1;
                        var count = enumerable.Cast<object>().Count();
                        if (minCount > count)
                        {
                            _model.XBimModel.Delete(rel);
                            List<IIfcRelationship> cachedRels;
                            if (!_relations.TryGetValue(rel.GetType(), out cachedRels))
                            {
                                // The model deletion has already happened even when the type was
                                // never cached.
                                break;
                            }
                            cachedRels.RemoveAll(cachedRel => LabelsAreEqual(cachedRel, rel));
                            break;
                        }
                    }
                }
            }
        }

        private bool IsDeleted(IIfcRelationship rel)
        {
            var tmp = rel.OwnerHistory;
            // A relationship without owner history yields null, which is never equal to DELETED,
            // so it counts as not deleted.
            return tmp?.ChangeAction == IfcChangeActionEnum.DELETED;
        }

        /// <summary>
        /// Nestings where obj is the parent.
        /// </summary>
        internal IEnumerable<IIfcRelNests> Nests(BaseObjectDefinition obj)
        {
            return GetRelationsByType<IIfcRelNests>()
                .Where(r => LabelsAreEqual(r.RelatingObject, obj.Native));
        }

        /// <summary>
        /// Aggregations where obj is the parent.
        /// </summary>
        internal IEnumerable<IIfcRelAggregates> Aggregates(BaseObjectDefinition obj)
        {
            return GetRelationsByType<IIfcRelAggregates>()
                .Where(r => LabelsAreEqual(r.RelatingObject, obj.Native));
        }

        /// <summary>
        /// The first nesting that lists obj as a child.
        /// </summary>
        internal IIfcRelNests IsNestedBy(BaseObjectDefinition obj)
        {
            return GetRelationsByType<IIfcRelNests>()
                .FirstOrDefault(r => r.RelatedObjects.Contains(obj.Native));
        }

        /// <summary>
        /// The first aggregation that lists obj as a child.
        /// </summary>
        internal IIfcRelAggregates IsAggregatedBy(BaseObjectDefinition obj)
        {
            return GetRelationsByType<IIfcRelAggregates>()
                .FirstOrDefault(r => r.RelatedObjects.Contains(obj.Native));
        }

        /// <summary>
        /// True when obj is a child in either an aggregation or a nesting.
        /// </summary>
        internal bool IsDecomposition(BaseObjectDefinition obj)
        {
            return IsAggregatedBy(obj) != null || IsNestedBy(obj) != null;
        }

        /// <summary>
        /// The first containment relationship listing obj among its related elements.
        /// </summary>
        internal IIfcRelContainedInSpatialStructure ContainedInStructure(BaseObject obj)
        {
            return GetRelationsByType<IIfcRelContainedInSpatialStructure>()
                .FirstOrDefault(r => r.RelatedElements.Contains(obj.Native));
        }

        internal IEnumerable<IIfcRelContainedInSpatialStructure> ContainsElements(SpatialZoneObject spatialStructureElement)
        {
            // A null zone passes null on, which yields an empty result.
            return ContainsElements(spatialStructureElement?.Native);
        }

        internal IEnumerable<IIfcRelContainedInSpatialStructure> ContainsElements(IIfcSpatialStructureElement spatialStructureElement)
        {
            if (spatialStructureElement == null)
            {
                // An empty result for a missing container, so callers can enumerate without a null
                // check.
                return new List<IIfcRelContainedInSpatialStructure>();
            }
            return GetRelationsByType<IIfcRelContainedInSpatialStructure>()
                .Where(r => LabelsAreEqual(r.RelatingStructure, spatialStructureElement));
        }

        internal void AddElement(SpatialZoneObject obj, IIfcProduct prod)
        {
            AddElement(obj?.Native, prod);
        }

        /// <summary>
        /// Null product or container makes this a no-op. A product already listed by any
        /// containment of this container is left alone. Otherwise it joins the first such
        /// relationship, or a new relationship is created when the container has none. Containments
        /// held by other containers are not touched.
        /// </summary>
        internal void AddElement(IIfcSpatialStructureElement container, IIfcProduct prod)
        {
            if (prod == null)
            {
                return;
            }
            if (container == null)
            {
                return;
            }
            var rels = ContainsElements(container).ToArray();
            if (rels.Length == 0)
            {
                _model.New(f => f.RelContainedInSpatialStructure(ifc =>
                {
                    ifc.RelatingStructure = container;
                    ifc.RelatedElements.Add(prod);
                }));
            }
            else
            {
                if (!rels.Any(r => r.RelatedElements.Contains(prod)))
                {
                    rels.First().RelatedElements.Add(prod);
                }
            }
        }

        /// <summary>
        /// Same filter as BoundedBy: boundaries whose relating space matches obj by label.
        /// </summary>
        internal IEnumerable<IIfcRelSpaceBoundary> SpaceBoundedBy(Space obj)
        {
            return GetRelationsByType<IIfcRelSpaceBoundary>()
                .Where(r => LabelsAreEqual( r.RelatingSpace, obj.Native));
        }

        /// <summary>
        /// From an opening to the element it voids, or null when no void relationship names it.
        /// </summary>
        internal IIfcElement GetFeatureElement(IIfcOpeningElement obj)
        {
            var r = GetRelationsByType<IIfcRelVoidsElement>()
                .FirstOrDefault(rel => LabelsAreEqual( rel.RelatedOpeningElement, obj));
            if (r == null)
            {
                return null;
            }
            return r.RelatingBuildingElement;
        }

        /// <summary>
        /// From an element to the opening it fills, or null.
        /// </summary>
        internal IIfcOpeningElement GetFilledVoid(Element obj)
        {
            var r = GetRelationsByType<IIfcRelFillsElement>()
                .FirstOrDefault(rel => LabelsAreEqual(rel.RelatedBuildingElement, obj.Native));
            if (r == null)
            {
                return null;
            }
            return r.RelatingOpeningElement;
        }

        /// <summary>
        /// Chains the two lookups, e.g. door to the opening it fills to the wall that opening
        /// voids. Null if either link is missing.
        /// </summary>
        internal IIfcElement GetFilledElement(Element obj)
        {
            var opening = GetFilledVoid(obj);
            if (opening == null)
            {
                return null;
            }
            return GetFeatureElement(opening);
        }

        /// <summary>
        /// Appends under the concrete type with no duplicate check. A property-definition
        /// relationship is also registered under each non-null related object's label, so
        /// GetPropertySetDefinition can see its sets.
        /// </summary>
        internal void AddRelation(IIfcRelationship ifc)
        {
            var t = ifc.GetType();
            if (_relations.ContainsKey(t))
            {
                    _relations[t].Add(ifc);
            }
            else
            {
                    _relations[t] = new List<IIfcRelationship>{ifc};
            }
            
            var relDefByProp = ifc as IIfcRelDefinesByProperties;
            if (relDefByProp != null)
            {
                foreach (var obj in relDefByProp.RelatedObjects)
                {
                    if (obj != null)
                    {
                        // update HashSet
                        List<IIfcRelDefinesByProperties> rels;
                        var label = obj.EntityLabel;
                        if (!_ifcObjectToRelDefinesByPropertiesMap.TryGetValue(label, out rels))
                        {
                            rels = new List<IIfcRelDefinesByProperties>();
                            _ifcObjectToRelDefinesByPropertiesMap[label] = rels;
                        }
                        rels.Add(relDefByProp);
                    }
                }
            }
            // Throws NullReferenceException when no transaction list exists.
            _createdByCurrentTransaction.Add(ifc);
        }

        /// <summary>
        /// Opens a transaction list so AddRelation can record into it, then caches each model
        /// relationship not flagged deleted. Existing cache entries are not cleared, so a second
        /// call adds duplicates.
        /// </summary>
        internal void InitRelations()
        {
            _createdByCurrentTransaction = new List<IIfcRelationship>();
            foreach (var ifcRel in _model.XBimModel.Instances.OfType<IIfcRelationship>())
            {
                if (!IsDeleted(ifcRel))
                {
                    AddRelation(ifcRel);
                }
            }
        }

        /// <summary>
        /// Detaches ifc from every type relationship listing it. It then joins the relationship
        /// whose relating type matches ifcType by label, creating one when none exists.
        /// Relationships emptied by the detach are kept.
        /// </summary>
        internal void SetDefiningType(IIfcObject ifc, IIfcTypeObject ifcType)
        {
            // remove ifc from related relations
            foreach (var rd in GetRelationsByType<IIfcRelDefinesByType>().Where(rd => rd.RelatedObjects.Contains(ifc)))
            {
                rd.RelatedObjects.Remove(ifc);
            }

            var relToType = GetRelationsByType<IIfcRelDefinesByType>().FirstOrDefault(rd => 
                LabelsAreEqual(rd.RelatingType, ifcType));
            if (relToType == null)
            {
                relToType = IfcCreator.RelDefinesByType(_model, ifcType);
            }
            relToType.RelatedObjects.Add(ifc);
        }

        /// <summary>
        /// An opening voids one element here: an existing void relationship for the opening is
        /// retargeted to parent, with the comparison by reference. Otherwise a new one is created
        /// in parent's model.
        /// </summary>
        internal void VoidElement(MaterialElement parent, Opening obj)
        {
            var v = GetRelationsByType<IIfcRelVoidsElement>().FirstOrDefault(a => LabelsAreEqual(a.RelatedOpeningElement, obj.Native));
            if (v != null)
            {
                if (v.RelatingBuildingElement != parent.Native)
                {
                    v.RelatingBuildingElement = parent.Native;
                }
                return;
            }
            IfcCreator.RelVoidsElement(parent.Model, obj.Native, parent.Native);
        }


        /// <summary>
        /// Returns false when obj already projects from any element, whichever parent that is.
        /// Otherwise it creates the projection and returns true.
        /// </summary>
        internal bool ProjectElement(MaterialElement parent, Convex obj)
        {
            var rel1 = GetRelationsByType<IIfcRelProjectsElement>().FirstOrDefault(a => LabelsAreEqual(a.RelatedFeatureElement, obj.Native));
            if (rel1 != null)
            {
                return false;
            }
            IfcCreator.RelProjectsElement(parent.Model, obj.Native, parent.Native);
            return true;
        }

        /// <summary>
        /// Fillings of this opening, matched by label.
        /// </summary>
        internal IEnumerable<IIfcRelFillsElement> HasFillings(Opening obj)
        {
            return GetRelationsByType<IIfcRelFillsElement>().Where(r => LabelsAreEqual(r.RelatingOpeningElement, obj.Native));
        }

        /// <summary>
        /// The first fills relationship naming obj as the filling element.
        /// </summary>
        internal IIfcRelFillsElement FillsVoids(Element obj)
        {
            return GetRelationsByType<IIfcRelFillsElement>().FirstOrDefault(r => LabelsAreEqual(r.RelatedBuildingElement, obj.Native));
        }

        /// <summary>
        /// Returns false only when obj already fills a different opening, compared by reference.
        /// When it fills this same opening, a further fills relationship is still created and true
        /// is returned.
        /// </summary>
        internal bool InsertIntoOpening(MaterialElement obj, Opening opening)
        {
            var voidedNative = GetFilledVoid(obj);
            if (voidedNative != null && voidedNative != opening.Native)
            {
                return false;
            }
            IfcCreator.RelFillsElement(_model, obj, opening);
            return true;
        }

        /// <summary>
        /// Silently returns on a null object, collection, native object or material. A native
        /// material is created only for a collection whose runtime type is exactly
        /// MaterialLayerSet. The method does nothing if obj already shares an association with this
        /// material. Otherwise it detaches obj from its first existing association and adds it to
        /// the first association of this material, or to a new one.
        /// </summary>
        internal void AssociateMaterial(BaseObjectDefinition obj, MaterialCollection materials)
        {
            if (obj == null || materials == null)
            {
                return;
            }

            var ifcObj = obj.Native;
            if (ifcObj == null)
            {
                return;
            }
            var ifcMaterial = materials.Native;
            if (ifcMaterial == null && materials.GetType() == typeof(MaterialLayerSet))
            {
                ifcMaterial = ((MaterialLayerSet)materials).GetOrCreateNative(obj.Model);
            }
            if (ifcMaterial == null)
            {
                return;
            }
            var relAssMats = GetRelationsByType<IIfcRelAssociatesMaterial>();
            // A lazy filter, re-evaluated at each use below. The reference comparison means a
            // different instance of the same material does not match.
            var relsWithMaterial = relAssMats.Where(r => r.RelatingMaterial == ifcMaterial);
            var rel = relsWithMaterial.FirstOrDefault(r => r.RelatedObjects.Contains(ifcObj));
            if (rel != null)
            {
                return;
            }
            // Any association found here has another material, because one with this material that
            // listed obj would have returned above.
            var relOld = relAssMats.FirstOrDefault(r => r.RelatedObjects.Contains(ifcObj));
            if (relOld != null)
            {
                relOld.RelatedObjects.Remove(ifcObj);
            }
            rel = relsWithMaterial.FirstOrDefault();
            if (rel == null)
            {
                // The relating material is set through the helper afterwards, not in the
                // initializer.
                rel = (IIfcRelAssociatesMaterial)_model.New(f => f.RelAssociatesMaterial(ifc => { }));
                rel.SetRelatingMaterial(ifcMaterial);
            }
            rel.RelatedObjects.Add(ifcObj);
        }

        /// <summary>
        /// Space boundaries this element provides, matched by label.
        /// </summary>
        internal IEnumerable<IIfcRelSpaceBoundary> ProvidesBoundaries(Element obj)
        {
            return GetRelationsByType<IIfcRelSpaceBoundary>()
                .Where(r => LabelsAreEqual(r.RelatedBuildingElement, obj.Native));
        }

        internal IEnumerable<IIfcRelSpaceBoundary> BoundedBy(Space obj)
        {
            return GetRelationsByType<IIfcRelSpaceBoundary>()
                .Where(r => LabelsAreEqual(r.RelatingSpace, obj.Native));
        }

        /// <summary>
        /// Port relationships whose related element is obj.
        /// </summary>
        internal IEnumerable<IIfcRelConnectsPortToElement> HasPorts(Element obj)
        {
            return GetRelationsByType<IIfcRelConnectsPortToElement>()
                .Where(r => LabelsAreEqual(r.RelatedElement, obj.Native));
        }

        /// <summary>
        /// Filters on the IFC2x3 class, so only cache keys of that class or its subclasses can
        /// match.
        /// </summary>
        internal IEnumerable<IfcRelConnectsStructuralElement> HasStructuralMember(Element obj)
        {
            return GetRelationsByType<IfcRelConnectsStructuralElement>()
                .Where(r => LabelsAreEqual(r.RelatingElement, obj.Native));
        }

        /// <summary>
        /// Compares by reference, not by label, unlike most lookups here.
        /// </summary>
        internal IEnumerable<IIfcRelConnectsElements> ConnectedTo(Element obj)
        {
            return GetRelationsByType<IIfcRelConnectsElements>()
                .Where(r => r.RelatingElement == obj.Native);
        }

        /// <summary>
        /// Reference comparison on the related end.
        /// </summary>
        internal IEnumerable<IIfcRelConnectsElements> ConnectedFrom(Element obj)
        {
            return GetRelationsByType<IIfcRelConnectsElements>()
                .Where(r => r.RelatedElement == obj.Native);
        }        

        /// <summary>
        /// The first covering relationship listing this covering.
        /// </summary>
        internal IIfcRelCoversBldgElements CoversElements(Covering obj)
        {
            return GetRelationsByType<IIfcRelCoversBldgElements>()
                .Where(r => r.RelatedCoverings.Contains(obj.Native)).FirstOrDefault();
        }

        /// <summary>
        /// Reference comparison on the relating element.
        /// </summary>
        internal IEnumerable<IIfcRelCoversBldgElements> HasCoverings(Element obj)
        {
            return GetRelationsByType<IIfcRelCoversBldgElements>()
                .Where(r => r.RelatingBuildingElement == obj.Native);
        }

        /// <summary>
        /// The first space covering relationship listing this covering.
        /// </summary>
        internal IIfcRelCoversSpaces CoversSpaces(Covering obj)
        {
            return GetRelationsByType<IIfcRelCoversSpaces>()
                .FirstOrDefault(r => r.RelatedCoverings.Contains(obj.Native));
        }

        /// <summary>
        /// Space coverings of obj, matched by label.
        /// </summary>
        internal IEnumerable<IIfcRelCoversSpaces> HasCoverings(Space obj)
        {
            return GetRelationsByType<IIfcRelCoversSpaces>()
                .Where(r => LabelsAreEqual(r.RelatingSpace, obj.Native));
        }

        /// <summary>
        /// Reference relationships listing obj via Contains.
        /// </summary>
        internal IEnumerable<IIfcRelReferencedInSpatialStructure> ReferencedInStructures(Element obj)
        {
            return GetRelationsByType<IIfcRelReferencedInSpatialStructure>().Where(r => r.RelatedElements.Contains(obj.Native));
        }

        /// <summary>
        /// Reference relationships whose structure matches obj by label.
        /// </summary>
        internal IEnumerable<IIfcRelReferencedInSpatialStructure> ReferencesElements(SpatialZoneObject obj)
        {
            return GetRelationsByType<IIfcRelReferencedInSpatialStructure>()
                .Where(r => LabelsAreEqual(r.RelatingStructure, obj.Native));
        }

        /// <summary>
        /// Connection relationships in which obj is one of the realizing elements.
        /// </summary>
        internal IEnumerable<IIfcRelConnectsWithRealizingElements> IsConnectionRealization(Element obj)
        {
            return GetRelationsByType<IIfcRelConnectsWithRealizingElements>()
                .Where(r => r.RealizingElements.Contains(obj.Native));
        }

        /// <summary>
        /// Product assignments whose relating product matches obj by label.
        /// </summary>
        internal IEnumerable<IIfcRelAssignsToProduct> ReferencedBy(MeasurableObject obj)
        {
            return GetRelationsByType<IIfcRelAssignsToProduct>()
                .Where(r => LabelsAreEqual(r.RelatingProduct, obj.Native));
        }

        /// <summary>
        /// Assignments of every kind that list obj.
        /// </summary>
        internal IEnumerable<IIfcRelAssigns> HasAssignments(BaseObjectDefinition obj)
        {
            return GetRelationsByType<IIfcRelAssigns>()
                .Where(r => r.RelatedObjects.Contains(obj.Native));
        }

        /// <summary>
        /// Associations of every kind that list obj.
        /// </summary>
        internal IEnumerable<IIfcRelAssociates> HasAssociations(BaseObjectDefinition obj)
        {
            return GetRelationsByType<IIfcRelAssociates>()
                .Where(r => r.RelatedObjects.Contains(obj.Native));
        }

        /// <summary>
        /// Despite the name, matches the relationship whose RelatingPort is this port.
        /// </summary>
        internal IIfcRelConnectsPortToElement ContainedIn(DistributionPort obj)
        {
            return GetRelationsByType<IIfcRelConnectsPortToElement>()
                .FirstOrDefault(r => LabelsAreEqual(r.RelatingPort, obj.Native));
        }

        /// <summary>
        /// ConnectPorts creates both directions, so this and ConnectedTo below each return one of
        /// the pair.
        /// </summary>
        internal IIfcRelConnectsPorts ConnectedFrom(DistributionPort obj)
        {
            return GetRelationsByType<IIfcRelConnectsPorts>()
                .FirstOrDefault(r => LabelsAreEqual(r.RelatedPort, obj.Native));
        }

        /// <summary>
        /// The first port connection where this port is the relating end.
        /// </summary>
        internal IIfcRelConnectsPorts ConnectedTo(DistributionPort obj)
        {
            return GetRelationsByType<IIfcRelConnectsPorts>()
                .FirstOrDefault(r => LabelsAreEqual(r.RelatingPort, obj.Native));
        }

        /// <summary>
        /// System relationships whose related buildings include obj.
        /// </summary>
        internal IEnumerable<IIfcRelServicesBuildings> ServicedBySystems(SpatialZoneObject obj)
        {
            return GetRelationsByType<IIfcRelServicesBuildings>()
                .Where(r => r.RelatedBuildings.Contains(obj.Native));
        }

        /// <summary>
        /// Projection relationships naming obj as the feature, by label.
        /// </summary>
        internal IEnumerable<IIfcRelProjectsElement> ProjectsElement(Convex obj)
        {
            return GetRelationsByType<IIfcRelProjectsElement>()
                .Where(r => LabelsAreEqual(r.RelatedFeatureElement, obj.Native));
        }

        /// <summary>
        /// Projections whose relating element matches obj.
        /// </summary>
        internal IEnumerable<IIfcRelProjectsElement> HasProjections(Element obj)
        {
            return GetRelationsByType<IIfcRelProjectsElement>()
                .Where(r => LabelsAreEqual(r.RelatingElement, obj.Native));
        }

        /// <summary>
        /// Same lookup as VoidElement, returning the first void relationship for the opening or
        /// null.
        /// </summary>
        internal IIfcRelVoidsElement VoidsElement(Opening obj)
        {
            foreach (var r in GetRelationsByType<IIfcRelVoidsElement>())
            {
                if (LabelsAreEqual(r.RelatedOpeningElement, obj.Native))
                {
                    return r;
                }
            }
            return null;
        }

        /// <summary>
        /// Void relationships whose relating element matches obj, by label.
        /// </summary>
        internal IEnumerable<IIfcRelVoidsElement> HasOpenings(Element obj)
        {
            return GetRelationsByType<IIfcRelVoidsElement>()
                .Where(r => LabelsAreEqual(r.RelatingBuildingElement, obj.Native));
        }

        /// <summary>
        /// The first flow control relationship whose relating element is obj.
        /// </summary>
        internal IIfcRelFlowControlElements HasControlElements(DistributionFlowElement obj)
        {
            return GetRelationsByType<IIfcRelFlowControlElements>()
                .FirstOrDefault(r => LabelsAreEqual(r.RelatingFlowElement, obj.Native));
        }

        /// <summary>
        /// Scans the model's instances directly, not the cache. Returns null for a null material or
        /// native.
        /// </summary>
        public IIfcMaterialDefinitionRepresentation GetMaterialRepresentation(Material obj)
        {
            if (obj != null && obj.Native != null)
            {
                return _model.XBimModel.Instances.OfType<IIfcMaterialDefinitionRepresentation>()
                    .FirstOrDefault(r => LabelsAreEqual(r.RepresentedMaterial, obj.Native));
            }
            return null;
        }

        /// <summary>
        /// Two nulls count as equal, so a lookup with a null native matches relationships whose
        /// attribute is unset. Labels are compared by absolute value, so labels -5 and 5 are equal.
        /// </summary>
        private bool LabelsAreEqual(IPersistEntity ent1, IPersistEntity ent2)
        {
            if (ent1 == null && ent2 == null)
            {
                return true;
            }
            return ent1 != null && ent2 != null && Math.Abs(ent1.EntityLabel) == Math.Abs(ent2.EntityLabel);
        }

        /// <summary>
        /// The cache goes first. If its type was never cached, the indexer throws and the model
        /// deletion does not run.
        /// </summary>
        public void Delete(IIfcRelationship rel)
        {
            RemoveRelationship(rel);
            _model.XBimModel.Delete(rel);
        }

        /// <summary>
        /// A null wrapper or native relationship, or an absent item, is a no-op. Removing the last
        /// related item deletes the whole relationship instead of leaving it empty.
        /// </summary>
        internal void RemoveFromRel<TIfcRelated>(IRelated<TIfcRelated> rel, TIfcRelated item)
        {
            if (rel == null)
            {
                return;
            }
            if (rel.Native == null)
            {
                return;
            }
            if (rel.Contains(item))
            {
                if (rel.Count() == 1)
                {
                    // No related left so we delete it
                    Delete(rel.Native);
                    return;
                }

                rel.RemoveRelated(item);
            }
        }
    }
}
