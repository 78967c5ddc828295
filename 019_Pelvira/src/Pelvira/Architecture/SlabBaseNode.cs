/*
 * Common base for slab-like products such as roofs and slabs. One contour area is stored as a
 * one-element loop list through ArchitectureProjectAdapter, and the pivot axis, edge and slope
 * settings are synced across the building. Embedded elements are kept as numbered triples of
 * position properties, where the node id, a comment and an embedding type share one index suffix.
 * AddEmbeddedElement fills the lowest free index, RemoveEmbeddedElement deletes a whole triple,
 * and GetEmbeddedElements reads the triples back, pruning those whose node no longer exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    internal abstract class SlabBaseNode : MaterialProductNode
    {
        /// <summary>
        /// Name returned by GetEntityThicknessPropertyName for every slab-based node.
        /// </summary>
        public const string EntityThicknessPropertyName = "Thickness";
        protected SlabBaseNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        protected SlabBaseNode(FloorPlanNodeBase floorPlan) : base(floorPlan)
        {
        }

        
        public LocationLoops Contours
        {
            // Only the first stored area is used, and no stored loops gives null.
            get => ArchitectureProjectAdapter.RestoreLoops(GetBuildingSyncedProperty<string>("loops")).FirstOrDefault();
            // A null value goes through StoreLoops(null) and is stored as an empty string.
            set => SetBuildingSyncedProperty("loops", ArchitectureProjectAdapter.StoreLoops(value != null ? new[] { value } : null));
        }
        
        
        public Point3d PivotAxisStartPoint
        {
            get { return GetBuildingSyncedProperty<Point3d>("PivotAxisStartPoint"); }
            set { SetBuildingSyncedProperty("PivotAxisStartPoint", value); }
        }


        public Point3d PivotAxisEndPoint
        {
            get { return GetBuildingSyncedProperty<Point3d>("PivotAxisEndPoint"); }
            set { SetBuildingSyncedProperty("PivotAxisEndPoint", value); }
        }
        
        public SlabEdgeType EdgeType
        {
            get { return GetBuildingSyncedProperty<SlabEdgeType>("EdgeType"); }
            set { SetBuildingSyncedProperty("EdgeType", value); }
        }
        
        public double EdgeDegreeAngle
        {
            get { return GetBuildingSyncedProperty<double>("EdgeAngle"); }
            set { SetBuildingSyncedProperty("EdgeAngle", value); }
        }
        
        public double SlopeDegreeAngle
        {
            get { return GetBuildingSyncedProperty<double>("SlopeAngle"); }
            set { SetBuildingSyncedProperty("SlopeAngle", value); }
        }

        public double OffsetFromAxis
        {
            get { return GetBuildingSyncedProperty<double>("OffsetFromAxis"); }
            set { SetBuildingSyncedProperty("OffsetFromAxis", value); }
        }

        public SlabAxisAlignment AxisAlignment
        {
            get { return GetStoreySyncedProperty<SlabAxisAlignment>("AxisAlignment"); }
            set { SetStoreySyncedProperty("AxisAlignment", value); }
        }
        
        
        #region Работа со встроенными элементами
        
        /// <summary>
        /// Добавляет вложенный элемент в плиту, стену, крышу, перекрытие или ростверк.
        /// </summary>
        /// <param name="embNode">Нода встраиваемого элемента (дочерний элемент)</param>
        /// <param name="comment">Комментарий</param>
        /// <param name="embeddingType">Тип встраивания</param>
        internal void AddEmbeddedElement(ISlabEmbeddedNode embNode, string comment, SlabElementEmbeddingType embeddingType)
        {
            // Used indexes are parsed from the suffix of each name that starts with
            // slab_emb_el_NodeId. A suffix that is not an integer makes int.Parse throw.
            List<int> exIndexes = Position.NodeStorage.GetPrjPropertyNames()
                .Where(propName => propName.StartsWith("slab_emb_el_NodeId"))
                .Select(propName => propName.Substring("slab_emb_el_NodeId".Length)).Select(idxStr => int.Parse(idxStr))
                .ToList();
            int index = 0;
            // Scanning 0 to Count always finds a free index, because Count used indexes cannot
            // fill Count + 1 slots. For example, used indexes {0, 2} give 1, and {0, 1} give 2.
            for (int i = 0; i < exIndexes.Count + 1; i++)
            {
                if (!exIndexes.Contains(i))
                {
                    index = i;
                    break;
                }
            }
            string orderStr = index.ToString();
            // All three values share the index suffix, and the remove and read methods rely on
            // that pairing.
            Position.SetProperty("slab_emb_el_NodeId" + orderStr, embNode.Position.Id);
            Position.SetProperty("slab_emb_el_comment" + orderStr, comment);
            Position.SetProperty("slab_emb_el_type" + orderStr, embeddingType);
        }

        public void RemoveEmbeddedElement(ContourNode elem)
        {
            if (elem == null)
            {
                return;
            }
            RemoveEmbeddedElement(elem.PosId);
        }
        
        /// <summary>
        /// Removes the id, comment and type of the first slot whose stored id equals elemPosId.
        /// Later slots with the same id are left, and no match changes nothing.
        /// </summary>
        public void RemoveEmbeddedElement(Guid elemPosId)
        {
            List<string> keysToRemove = Position.NodeStorage.GetPrjPropertyNames()
                .Where(propName => propName.StartsWith("slab_emb_el_NodeId")).ToList();
            foreach (string propName in keysToRemove)
            {
                int order = int.Parse(propName.Substring("slab_emb_el_NodeId".Length));
                string orderStr = order.ToString();
                Guid posId = Position.GetProperty<Guid>("slab_emb_el_NodeId" + orderStr, Guid.Empty);
                if (elemPosId == posId)
                {
                    Position.NodeStorage.RemovePrjProperty("slab_emb_el_NodeId" + orderStr);
                    Position.NodeStorage.RemovePrjProperty("slab_emb_el_comment" + orderStr);
                    Position.NodeStorage.RemovePrjProperty("slab_emb_el_type" + orderStr);
                    break;
                }
            }
        }

        public IEnumerable<SlabNodeEmbeddedElement> GetEmbeddedElements()
        {
            List<SlabNodeEmbeddedElement> res = new List<SlabNodeEmbeddedElement>();
            // The names are copied into a list first, because stale slots are removed from the
            // same storage during the loop.
            List<string> keysToRemove = Position.NodeStorage.GetPrjPropertyNames()
                .Where(propName => propName.StartsWith("slab_emb_el_NodeId")).ToList();
            foreach (string propName in keysToRemove)
            {
                int order = int.Parse(propName.Substring("slab_emb_el_NodeId".Length));
                string orderStr = order.ToString();
                Guid nodeId = Position.GetProperty<Guid>("slab_emb_el_NodeId"+ orderStr, Guid.Empty);
                PositionNode posNode = NodeStorage.Get<PositionNode>(nodeId);
                // A slot pointing to a node that no longer exists is deleted as a side effect of
                // reading.
                if (posNode == null)
                {
                    RemoveEmbeddedElement(nodeId);
                    continue;
                }
                // The product on this floor plan is cast directly, so a product of another type
                // throws InvalidCastException. A null product is skipped and its slot is kept.
                ContourNode embElem = (ContourNode)posNode.GetProductInstanceOn(FloorPlan);
                if (embElem != null)
                {
                    // A missing comment reads as an empty string, and a missing type reads as
                    // Opening.
                    string comment = Position.GetProperty<string>("slab_emb_el_comment" + orderStr, string.Empty);
                    SlabElementEmbeddingType embType = Position.GetProperty<SlabElementEmbeddingType>("slab_emb_el_type" + orderStr, SlabElementEmbeddingType.Opening);
                    SlabNodeEmbeddedElement res1 = new SlabNodeEmbeddedElement()
                    {
                        Index = order,
                        Comment = comment,
                        Element = embElem,
                        EmbeddingType = embType
                    };
                    res.Add(res1);
                }
            }
            return res;
        }
        #endregion

        /// <summary>
        /// Sealed, so every slab-based node stores its thickness under Thickness.
        /// </summary>
        protected sealed override string GetEntityThicknessPropertyName()
        {
            return EntityThicknessPropertyName;
        }

        #region IProduct
        public override BoundBlock GetBoundBlock()
        {
            return Contours.GetBoundBlock();
        }
        #endregion
    }
}
