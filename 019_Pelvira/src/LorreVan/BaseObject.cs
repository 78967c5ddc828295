/*
 * Walks the IFC decomposition and containment graph around a wrapped object definition, and reads
 * and writes its single-value properties. Children and Parents both call one lazy iterator,
 * ParentsOrChildren. It follows aggregation and nesting relations first, then spatial containment,
 * and turns IFC entities into wrapper objects through Model.Objects. DeleteCore deletes the direct
 * children first, then detaches the entity from its type and object-defining relations, and then
 * hands on to the base deletion chain. Property writes run between StartObjectChange and
 * FinishObjectChange, and call CancelObjectChange before rethrowing when they fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xbim.Ifc4;
using LorreVan.Tools;
using LorreVan.Technological;
using LorreVan.Internal;
using LorreVan.Collections;

using Xbim.IO;
using Xbim.Ifc2x3;

using llyn = Xbim.Ifc4.Interfaces;

namespace LorreVan
{
   
    public abstract class BaseObject : BaseObjectDefinition
    {
        internal BaseObject(Model model, llyn.IIfcObjectDefinition ifc) : base(model, ifc) { }
        internal BaseObject(Model model) : base(model) { }

        /// <summary>
        /// Hides the base Native with the same stored entity typed as an object definition; the
        /// as-cast gives null when the stored entity is of another kind.
        /// </summary>
        internal new llyn.IIfcObjectDefinition Native { get { return _NativeIfcObject as llyn.IIfcObjectDefinition; } }

        /// <summary>
        /// Gets the direct children of the object.
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <param name="bDeep">if set to <c>true</c> returns all other child's children.</param>
        /// <returns></returns>
        public IEnumerable<T> Children<T>(bool bDeep = false, bool bIncludeSbimInvalid = false) where T : BaseObject
        {
            // The result is a lazy iterator, so no relation is read until the sequence is
            // enumerated; code that changes the model while walking it should first copy it to a
            // list, as DeleteCore does with ToList.
            return ParentsOrChildren<T>(true, bDeep, bIncludeSbimInvalid);
        }

        /// <summary>
        /// Gets the direct parent of the object
        /// </summary>
        /// <returns></returns>
        public BaseObject Parent { get { return Parents<BaseObject>(false).FirstOrDefault(); } }

        /// <summary>
        /// Gets the direct parents of the object
        /// </summary>
        /// <param name="isDeep">if set to <c>true</c> returns all other parent's parents.</param>
        /// <returns></returns>
        public virtual IEnumerable<T> Parents<T>(bool isDeep = false) where T : BaseObject
        {
            // Parents always passes false for bIncludeSbimInvalid. Parent takes the first result,
            // and decomposition parents are yielded before the spatial parent, so an aggregating
            // or nesting parent wins.
            return ParentsOrChildren<T>(false, isDeep, false);
        }

        /// <summary>
        /// Results come in a fixed order: first from decomposition relations, then from spatial
        /// structure. With isDeep each matching item is followed at once by its own descendants or
        /// ancestors, depth-first, before the next sibling.
        /// </summary>
        private IEnumerable<T> ParentsOrChildren<T>(bool isSearchingChildren, bool isDeep = false, bool bIncludeSbimInvalid = false) where T : BaseObject
        {
           
            // For children this holds every aggregation and nesting relation where this object is
            // the relating side; for parents it holds at most one relation.
            List<llyn.IIfcRelDecomposes> rels = new System.Collections.Generic.List<llyn.IIfcRelDecomposes>();

            if (isSearchingChildren)
            {
                rels.AddRange(Model.RelationHelper.Aggregates(this));
                rels.AddRange(Model.RelationHelper.Nests(this));
            }
            else
            {
                // Aggregation is tried before nesting, so an object that is both aggregated and
                // nested reports only its aggregating parent here.
                llyn.IIfcRelDecomposes agg = Model.RelationHelper.IsAggregatedBy(this);
                if(agg == null)
                    agg = Model.RelationHelper.IsNestedBy(this);

                if(agg != null)
                    rels.Add(agg);

            }

            foreach (llyn.IIfcRelDecomposes rel in rels)
            {
                List<llyn.IIfcObjectDefinition> links = null;
                if (isSearchingChildren)
                {
                    // A relation of neither kind leaves links null, and the check further down
                    // turns that into an empty list.
                    llyn.IIfcRelAggregates aggr = rel as llyn.IIfcRelAggregates;
                    if (aggr != null) links = aggr.RelatedObjects.ToList();
                    llyn.IIfcRelNests nests = rel as llyn.IIfcRelNests;
                    if (nests != null) links = nests.RelatedObjects.ToList();
                }
                else
                {
                    // Parent side: one slot for the single relating object of the relation.
                    links = new List<llyn.IIfcObjectDefinition>(1);
                    llyn.IIfcRelAggregates aggr = rel as llyn.IIfcRelAggregates;
                    if (aggr != null) links.Add(aggr.RelatingObject);
                    llyn.IIfcRelNests nests = rel as llyn.IIfcRelNests;
                    if (nests != null) links.Add(nests.RelatingObject);
                }

                if (links == null)
                    links = new List<llyn.IIfcObjectDefinition>();

                // Model.Objects maps the IFC entities to wrapper objects; bIncludeSbimInvalid is
                // passed on to it unchanged.
                var parents = Model.Objects<BaseObject>(links, bIncludeSbimInvalid);
                foreach (var item0 in parents)
                {
                    var item = item0;
                    // чтобы BaseObject это можно было использовать 
                    if (item is T) yield return item as T;

                    // Recursion runs even when item is not a T, so a T below a non-T node is still
                    // found. For example, with T set to X, a child of another type that aggregates
                    // an X still leads to that X.
                    if (isDeep)
                    {
                        foreach (T child in item.ParentsOrChildren<T>(isSearchingChildren, isDeep))
                            yield return child;
                    }
                }
            }

            // trying to find parents based on spatial structure
            BaseObject parent = null;
            // The spatial parent is looked up only for a MeasurableObject and only when searching
            // parents. It tries the containing spatial structure first, then, for an
            // ElementModifier, the modified building element, then, for a DistributionPort, the
            // element it is nested in; the first non-null one is used.
            if(this is MeasurableObject && !isSearchingChildren)
            {
                Xbim.Ifc4.Interfaces.IIfcRelContainedInSpatialStructure rel = Model.RelationHelper.ContainedInStructure(this);
                if (rel != null) parent = Model.Objects<BaseObject>(rel.RelatingStructure, bIncludeSbimInvalid);

                // parent obj for opening
                if (parent == null && this is LorreVan.Architecture.ElementModifier)
                    parent = (this as LorreVan.Architecture.ElementModifier).ModifiedBuildingElement;

                // parent obj for port
                if (parent == null && this is LorreVan.Technological.DistributionPort)
                    parent = (this as LorreVan.Technological.DistributionPort).NestedIn;

                if (parent != null)
                {
                    var item = parent as T;
                    if (item != null) yield return item;

                    if (isDeep)
                    {
                        // The deep search goes on through the virtual Parents, so an override in a
                        // derived class takes part in the walk.
                        IEnumerable<T> list = parent.Parents<T>(isDeep);
                        foreach (T c in list)
                            yield return c;
                    }
                }
            }

            // trying to find children based on spatial structure
            if (this is Internal.SpatialZoneObject && isSearchingChildren)
            {
                // Children by containment apply only to a SpatialZoneObject: each element of each
                // containment relation is wrapped and yielded, and with isDeep its own Children
                // are walked too.
                var child_list = Model.RelationHelper.ContainsElements(this as Internal.SpatialZoneObject);

                foreach (var containedRel in child_list)
                {
                    foreach (Xbim.Ifc4.Interfaces.IIfcProduct c in containedRel.RelatedElements)
                    {
                        if (containedRel.RelatedElements != null)
                        {
                            var item = Model.Objects<BaseObject>(c, bIncludeSbimInvalid);
                            // An entity with no wrapper (null from Model.Objects) is skipped,
                            // together with everything below it.
                            if (item != null)
                            {
                                if (item is T) yield return item as T;
                                if (isDeep)
                                {
                                    IEnumerable<T> list = item.Children<T>(isDeep, bIncludeSbimInvalid);
                                    foreach (T child in list)
                                        yield return child;
                                }
                            }
                        }
                    }
                }

            }
        }
        #region ProductApi

        /// <summary>
        /// The defining type of this object as returned by RelationHelper; when Native is not an
        /// IIfcObject, the cast hands null to GetDefiningType.
        /// </summary>
        internal virtual Xbim.Ifc4.Interfaces.IIfcTypeObject Template
        {
            get
            {
                return Model.RelationHelper.GetDefiningType(this.Native as Xbim.Ifc4.Interfaces.IIfcObject);     
            }
        }
        #endregion

        /// <summary>
        /// Only direct children are fetched here, but each child's Delete runs this same
        /// DeleteCore, so the whole subtree goes. The ToList snapshot is needed because each Delete
        /// changes the relations the lazy iterator reads. The remaining relations are detached by
        /// base.DeleteCore afterwards.
        /// </summary>
        protected override void DeleteCore()
        {
            // deleting children
            foreach (var o in Children<BaseObject>(false, true).ToList())
                o.Delete();

            // disconnecting from relationships
            llyn.IIfcObject obj = this.Native as llyn.IIfcObject;

            if (obj != null)
            {
                List<IRelated<llyn.IIfcObject>> lstRelated = new();
                // A type or object-defining relation can relate several objects, so this object is
                // only removed from it, not deleted.
                foreach (var r in obj.IsTypedBy) lstRelated.Add(new RelDefinesByTypeAdapter(r));
                foreach (var r in obj.IsDeclaredBy) lstRelated.Add(new RelDefinesByObjectAdapter(r));
                foreach (var item in lstRelated)
                    Model.RelationHelper.RemoveFromRel(item, obj);

                // Relations that this object declares, where it is the relating side, are deleted
                // outright.
                foreach (var r in obj.Declares)
                    Model.RelationHelper.Delete(r);

            }

                base.DeleteCore();
        }

        #region Properties

        /// <summary>
        /// Returns the primitive inside the nominal value of the first single-value property named
        /// propertyName in the first set named propertySetName. It returns null when the set, the
        /// property or its nominal value is missing, or when Native is not an IIfcObject.
        /// </summary>
        public object GetPropertySingleValue(string propertySetName, string propertyName)
        {

            llyn.IIfcPropertySet psetEnt = GetIfcPropertySet(propertySetName);
            if (psetEnt == null) return null;

            var propEnt = psetEnt.HasProperties.OfType<llyn.IIfcPropertySingleValue>().FirstOrDefault(prop => prop.Name == propertyName);
            if (propEnt != null && propEnt.NominalValue != null)
                return propEnt.NominalValue.Value;

            return null;
        }

        /// <summary>
        /// Always stores the value as an IfcLabel, creating the set and the property when they are
        /// absent. An existing property that held, say, a real number becomes a label text.
        /// </summary>
        public void SetSingleValueProperty(string propertySetName, string propertyName, string value)
        {
            try
            {
                StartObjectChange(null);

                // GetOrCreateIfcPropertySet opens and finishes its own change while this one is
                // still open, so the whole write sits inside the outer pair.
                llyn.IIfcPropertySet psetEnt = GetOrCreateIfcPropertySet(propertySetName);

                var propEnt = psetEnt.HasProperties.FirstOrDefault<llyn.IIfcPropertySingleValue>(prop => prop.Name == propertyName);
                if (propEnt == null)
                {
                    propEnt = IfcCreator.PropertySingleValue(Model, propertyName, new Xbim.Ifc4.MeasureResource.IfcLabel(value));
                    psetEnt.HasProperties.Add(propEnt);
                }
                else
                {
                    propEnt.NominalValue = new Xbim.Ifc4.MeasureResource.IfcLabel(value);
                }
            }
            catch (System.Exception)
            {
                // On failure the change is cancelled and the exception rethrown; the finally block
                // still calls FinishObjectChange after that.
                CancelObjectChange();
                throw;
            }
            finally
            {
                FinishObjectChange();
            }
        }

        /// <summary>
        /// The lookup runs before the change starts; only creating a new set happens inside it.
        /// </summary>
        private llyn.IIfcPropertySet GetOrCreateIfcPropertySet(string propertySetName)
        {
            llyn.IIfcPropertySet propSet = GetIfcPropertySet(propertySetName);

            try
            {
                StartObjectChange(null);
                if (propSet == null)
                {
                    propSet = IfcCreator.PropertySet(Model, propertySetName);
                    // Without this relation the new set would exist in the model but never be
                    // found by GetIfcPropertySet, which searches only IsDefinedBy.
                    IfcCreator.RelDefinesByProperties(Model, propSet).RelatedObjects.Add(Native);
                }
            }
            catch (System.Exception)
            {
                CancelObjectChange();
                throw;
            }
            finally
            {
                FinishObjectChange();
            }

            return propSet;
        }

        private llyn.IIfcPropertySet GetIfcPropertySet(string propertySetName)
        {
            llyn.IIfcObject obj = Native as llyn.IIfcObject;
            if (obj == null) return null;

            // When several sets share the name, only the first one found is returned.
            return obj.IsDefinedBy.Select(rel => rel.RelatingPropertyDefinition)
                .OfType<llyn.IIfcPropertySet>()
                .FirstOrDefault(pset => pset.Name == propertySetName);
        }

        #endregion
    }
}
