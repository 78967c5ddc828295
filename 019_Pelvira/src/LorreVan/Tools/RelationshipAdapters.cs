/*
 * Wraps IFC relationship entities so callers can query and edit the related side of each kind in
 * the same way. The generic base stores the wrapped relationship and builds Contains and Count on
 * a snapshot array that each concrete adapter produces from its relationship's related collection.
 * Removal goes through the explicitly implemented IRelated<T>.RemoveRelated, which passes that
 * same collection to the shared Remove helper. The adapter for decompositions chooses its
 * collection by the relationship's runtime subtype.
 */
using System;
using System.Linq;

using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace LorreVan.Tools
{
    /// <summary>
    /// Mutable two-value holder; as a struct it is copied on assignment, so changing a copy's
    /// fields leaves the original untouched.
    /// </summary>
    internal struct Pair<T1, T2>
    {
        public Pair(T1 item1, T2 item2)
        {
            Item1 = item1;
            Item2 = item2;
        }

        public T1 Item1;
        public T2 Item2;
    }

    internal abstract class RelationshipAdapterBase<TIfcRel> where TIfcRel : IIfcRelationship
    {
        /// <summary>
        /// The wrapped relationship, set at construction; subclasses read their related collection
        /// from it.
        /// </summary>
        protected TIfcRel _rel;

        /// <summary>
        /// Returns the related side as a new array on every call, so Contains and Count work on a
        /// snapshot rather than the live collection.
        /// </summary>
        protected abstract object[] GetRelatedItems();

        protected RelationshipAdapterBase(TIfcRel rel)
        {
            _rel = rel;
        }

        /// <summary>
        /// Exposes the wrapped relationship through the common relationship interface, whatever the
        /// adapter's specific type.
        /// </summary>
        public IIfcRelationship Native
        {
            get { return _rel; }
        }

        /// <summary>
        /// Linear search over a fresh copy of the related items.
        /// </summary>
        public bool Contains(object item)
        {
            return GetRelatedItems().Contains(item);
        }

        /// <summary>
        /// Copies the related items in order to count them, so each call costs a full pass.
        /// </summary>
        public int Count()
        {
            return GetRelatedItems().Length;
        }

        /// <summary>
        /// Removes only the first occurrence found by IndexOf; an absent item leaves the set
        /// unchanged, and any later duplicates stay.
        /// </summary>
        protected void Remove<T>(IItemSet<T> itemSet, T item)
        {
            var index = itemSet.IndexOf(item);
            if (index < 0)
                return;
            itemSet.RemoveAt(index);
        }
    }

    // IIfcRelAssigns

    internal class RelAssignsAdapter : RelationshipAdapterBase<IIfcRelAssigns>, IRelated<IIfcObjectDefinition>
    {
        /// <summary>
        /// Each constructor only hands the relationship to the base; the adapters keep no other
        /// state.
        /// </summary>
        public RelAssignsAdapter(IIfcRelAssigns rel) : base(rel) { }

        protected override object[] GetRelatedItems()
        {
            var items = _rel.RelatedObjects.ToArray();
            return items;
        }

        /// <summary>
        /// Explicit interface implementation: callable only through an
        /// IRelated&lt;IIfcObjectDefinition&gt; reference, not on the adapter type itself.
        /// </summary>
        void IRelated<IIfcObjectDefinition>.RemoveRelated(IIfcObjectDefinition item)
        {
            Remove(_rel.RelatedObjects, item);
        }
    }

    // IIfcRelDeclares

    internal class RelDeclaresAdapter : RelationshipAdapterBase<IIfcRelDeclares>, IRelated<IIfcObjectDefinition>
    {
        public RelDeclaresAdapter(IIfcRelDeclares rel) : base(rel) { }

        protected override object[] GetRelatedItems()
        {
            var items = _rel.RelatedDefinitions.ToArray();
            return items;
        }

        void IRelated<IIfcObjectDefinition>.RemoveRelated(IIfcObjectDefinition item)
        {
            Remove(_rel.RelatedDefinitions, item);
        }
    }
    
    // IIfcRelAssociates

    internal class RelAssociatesAdapter : RelationshipAdapterBase<IIfcRelAssociates>, IRelated<IIfcObjectDefinition>
    {
        public RelAssociatesAdapter(IIfcRelAssociates rel) : base(rel) { }

        protected override object[] GetRelatedItems()
        {
            var items = _rel.RelatedObjects.ToArray();
            return items;
        }

        void IRelated<IIfcObjectDefinition>.RemoveRelated(IIfcObjectDefinition item)
        {
            Remove(_rel.RelatedObjects, item);
        }
    }

    // IIfcRelDecomposes

    internal class RelDecomposesAdapter : RelationshipAdapterBase<IIfcRelDecomposes>, IRelated<IIfcObjectDefinition>
    {
        public RelDecomposesAdapter(IIfcRelDecomposes rel) : base(rel) { }

        /// <summary>
        /// Picks the collection by runtime subtype: aggregates and nests return their related
        /// objects, projection and void relations return a one-element array holding their single
        /// related element, and any other subtype yields null.
        /// </summary>
        protected override object[] GetRelatedItems()
        {
            if (_rel is IIfcRelAggregates)
            {
                var items = ((IIfcRelAggregates)_rel).RelatedObjects.ToArray();
                return items;
            }
            if (_rel is IIfcRelNests)
            {
                var items = ((IIfcRelNests)_rel).RelatedObjects.ToArray();
                return items;
            }
            if (_rel is IIfcRelProjectsElement)
            {
                var items = new [] { ((IIfcRelProjectsElement)_rel).RelatedFeatureElement };
                return items;
            }
            if (_rel is IIfcRelVoidsElement)
            {
                var items = new[] { ((IIfcRelVoidsElement)_rel).RelatedOpeningElement };
                return items;
            }
            return null;
        }

        /// <summary>
        /// Only aggregates and nests have a removable collection; for projection or void relations,
        /// and any other subtype, nothing is removed.
        /// </summary>
        void IRelated<IIfcObjectDefinition>.RemoveRelated(IIfcObjectDefinition item)
        {
            if (_rel is IIfcRelAggregates)
            {
                Remove(((IIfcRelAggregates)_rel).RelatedObjects, item);
            }
            if (_rel is IIfcRelNests)
            {
                Remove(((IIfcRelNests)_rel).RelatedObjects, item);
            }
        }
    }

    // IIfcRelDefinesByProperties

    internal class RelDefinesByPropertiesAdapter : RelationshipAdapterBase<IIfcRelDefinesByProperties>, IRelated<IIfcObjectDefinition>
    {
        public RelDefinesByPropertiesAdapter(IIfcRelDefinesByProperties rel) : base(rel) { }

        protected override object[] GetRelatedItems()
        {
            var items = _rel.RelatedObjects.ToArray();
            return items;
        }

        void IRelated<IIfcObjectDefinition>.RemoveRelated(IIfcObjectDefinition item)
        {
            Remove(_rel.RelatedObjects, item);
        }
    }
    
    // IIfcRelNests

    internal class RelNestsAdapter : RelationshipAdapterBase<IIfcRelNests>, IRelated<IIfcObjectDefinition>
    {
        public RelNestsAdapter(IIfcRelNests rel) : base(rel) { }

        protected override object[] GetRelatedItems()
        {
            var items = _rel.RelatedObjects.ToArray();
            return items;
        }

        void IRelated<IIfcObjectDefinition>.RemoveRelated(IIfcObjectDefinition item)
        {
            Remove(_rel.RelatedObjects, item);
        }
    }

    // IIfcRelDefinesByType

    internal class RelDefinesByTypeAdapter : RelationshipAdapterBase<IIfcRelDefinesByType>, IRelated<IIfcObject>
    {
        /// <summary>
        /// The related side here is typed as objects rather than object definitions, so this
        /// adapter implements IRelated&lt;IIfcObject&gt;.
        /// </summary>
        public RelDefinesByTypeAdapter(IIfcRelDefinesByType rel) : base(rel) { }

        protected override object[] GetRelatedItems()
        {
            var items = _rel.RelatedObjects.ToArray();
            return items;
        }

        void IRelated<IIfcObject>.RemoveRelated(IIfcObject item)
        {
            Remove(_rel.RelatedObjects, item);
        }
    }

    // IIfcRelDefinesByObject

    internal class RelDefinesByObjectAdapter : RelationshipAdapterBase<IIfcRelDefinesByObject>, IRelated<IIfcObject>
    {
        public RelDefinesByObjectAdapter(IIfcRelDefinesByObject rel) : base(rel) { }

        protected override object[] GetRelatedItems()
        {
            var items = _rel.RelatedObjects.ToArray();
            return items;
        }

        void IRelated<IIfcObject>.RemoveRelated(IIfcObject item)
        {
            Remove(_rel.RelatedObjects, item);
        }
    }
    
    // IIfcRelReferencedInSpatialStructure

    internal class RelReferencedInSpatialStructureAdapter : RelationshipAdapterBase<IIfcRelReferencedInSpatialStructure>, IRelated<IIfcElement>
    {
        public RelReferencedInSpatialStructureAdapter(IIfcRelReferencedInSpatialStructure rel) : base(rel) { }

        protected override object[] GetRelatedItems()
        {
            var items = _rel.RelatedElements.ToArray();
            return items;
        }

        void IRelated<IIfcElement>.RemoveRelated(IIfcElement item)
        {
            Remove(_rel.RelatedElements, item);
        }
    }

    // IIfcRelContainedInSpatialStructure

    internal class RelContainedInSpatialStructureAdapter : RelationshipAdapterBase<IIfcRelContainedInSpatialStructure>, IRelated<IIfcElement>
    {
        public RelContainedInSpatialStructureAdapter(IIfcRelContainedInSpatialStructure rel) : base(rel) { }

        protected override object[] GetRelatedItems()
        {
            var items = _rel.RelatedElements.ToArray();
            return items;
        }

        void IRelated<IIfcElement>.RemoveRelated(IIfcElement item)
        {
            Remove(_rel.RelatedElements, item);
        }
    }

    // IIfcRelServicesBuildings

    internal class RelServicesBuildingsAdapter : RelationshipAdapterBase<IIfcRelServicesBuildings>, IRelated<IIfcSpatialElement>
    {
        /// <summary>
        /// The related side of this relationship is its RelatedBuildings collection, typed as
        /// spatial elements.
        /// </summary>
        public RelServicesBuildingsAdapter(IIfcRelServicesBuildings rel) : base(rel) { }

        protected override object[] GetRelatedItems()
        {
            var items = _rel.RelatedBuildings.ToArray();
            return items;
        }

        void IRelated<IIfcSpatialElement>.RemoveRelated(IIfcSpatialElement item)
        {
            Remove(_rel.RelatedBuildings, item);
        }
    }
}
