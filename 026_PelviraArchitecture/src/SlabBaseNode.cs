/*
 * Common base for slabs. It stores a single outline loop, a pivot axis, edge and slope settings,
 * and a set of embedded contour elements. Each embedded element is three properties on the slab's
 * position node: "slab_emb_el_NodeId", "slab_emb_el_comment" and "slab_emb_el_type", each followed
 * by the same decimal index. AddEmbeddedElement takes the lowest free index, RemoveEmbeddedElement
 * deletes the triple for a given position ID, and GetEmbeddedElements resolves each entry to a
 * ContourNode on this floor plan. Thickness is stored under "Thickness".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;

namespace Pelvira.Architecture
{
    /// <summary>
    /// This holds one resolved embedded entry. Index is the numeric suffix of its stored keys, and
    /// Element is the contour found on the current floor plan.
    /// </summary>
    internal class SlabNodeEmbeddedElement
    {
        public int Index { get; set; }
        public string Comment { get; set; }
        public ContourNode Element { get; set; }
        public SlabElementEmbeddingType EmbeddingType { get; set; }
    }

    internal abstract class SlabBaseNode : MaterialProductNode
    {
        public const string EntityThicknessPropertyName = "Thickness";

        protected SlabBaseNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        protected SlabBaseNode(FloorPlanNodeBase floorPlan) : base(floorPlan)
        {
        }

        #region Свойства

        /// <summary>
        /// Only the first stored loop is returned. Setting the property wraps the value in a
        /// one-element array, and a null value passes null straight to StoreLoops.
        /// </summary>
        public LocationLoops Contours
        {
            get
            {
                return ArchitectureProjectAdapter.RestoreLoops(GetBuildingSyncedProperty<string>("loops")).FirstOrDefault();
            }
            set
            {
                SetBuildingSyncedProperty("loops", ArchitectureProjectAdapter.StoreLoops(value==null?null: new[]{value}));
            }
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

        /// <summary>
        /// Edge and slope angles are kept in degrees.
        /// </summary>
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

        /// <summary>
        /// Unlike the other slab properties, the alignment is storey-synced.
        /// </summary>
        public SlabAxisAlignment AxisAlignment
        {
            get { return GetStoreySyncedProperty<SlabAxisAlignment>("AxisAlignment"); }
            set { SetStoreySyncedProperty("AxisAlignment", value); }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Every existing suffix is parsed with int.Parse to find which indexes are taken. For
        /// example, with used indexes 0, 1 and 3 the scan picks 2, and with none used it picks 0.
        /// </summary>
        internal void AddEmbeddedElement(ISlabEmbeddedNode embNode, string comment, SlabElementEmbeddingType embeddingType)
        {
            //смотрим какие индексы заняты в коллекции встроенных элементов
            var reqIndexes =
                Position.NodeStorage.GetPrjPropertyNames().Where(propName => propName.StartsWith("slab_emb_el_NodeId"))
                    .Select(propName => propName.Substring("slab_emb_el_NodeId".Length)).Select(idxStr=>int.Parse(idxStr)).ToList();
            //находим пропуск если он есть
            var newEntElemIdx = 0;
            // Checking Count + 1 candidates against Count used values guarantees that at least one
            // candidate is free.
            for (var i = 0; i < reqIndexes.Count+1; i++)
            {
                if (!reqIndexes.Contains(i))
                {
                    newEntElemIdx = i;
                    break;
                }
            }
            var embElNumSuffix = newEntElemIdx.ToString();
            //добавляем проперти
            Position.SetProperty("slab_emb_el_NodeId" + embElNumSuffix, embNode.Position.Id);
            Position.SetProperty("slab_emb_el_comment" + embElNumSuffix, comment);
            Position.SetProperty("slab_emb_el_type" + embElNumSuffix, embeddingType);
        }

        public void RemoveEmbeddedElement(ContourNode elem)
        {
            if (elem == null) return;
            RemoveEmbeddedElement(elem.PosId);
        }

        /// <summary>
        /// Only the first entry whose stored ID equals elemPosId is removed, because the loop
        /// breaks after it.
        /// </summary>
        public void RemoveEmbeddedElement(Guid elemPosId)
        {
            var names =
                Position.NodeStorage.GetPrjPropertyNames().Where(propName => propName.StartsWith("slab_emb_el_NodeId")).ToList();
            foreach (var propName in names)
            {
                var embElNumSuffixNumVal = int.Parse(propName.Substring("slab_emb_el_NodeId".Length));
                var embElNumSuffix = embElNumSuffixNumVal.ToString();
                // Guid.Empty is the fallback when the property cannot be read.
                var embElPosNodeId = Position.GetProperty("slab_emb_el_NodeId" + embElNumSuffix, Guid.Empty);
                if (elemPosId == embElPosNodeId)
                {
                    //убираем все свойства
                    Position.NodeStorage.RemovePrjProperty("slab_emb_el_NodeId" + embElNumSuffix);
                    Position.NodeStorage.RemovePrjProperty("slab_emb_el_comment" + embElNumSuffix);
                    Position.NodeStorage.RemovePrjProperty("slab_emb_el_type" + embElNumSuffix);
                    break;
                }
            }
        }

        /// <summary>
        /// Entries whose position node is missing, or that have no product on this floor plan, are
        /// left out of the result.
        /// </summary>
        public IEnumerable<SlabNodeEmbeddedElement> GetEmbeddedElements()
        {
            var res = new List<SlabNodeEmbeddedElement>();
            var names =
                Position.NodeStorage.GetPrjPropertyNames().Where(propName => propName.StartsWith("slab_emb_el_NodeId")).ToList();
            foreach (var propName in names)
            {
                var embElNumSuffixNumVal = int.Parse(propName.Substring("slab_emb_el_NodeId".Length));
                var embElNumSuffix = embElNumSuffixNumVal.ToString();
                var embElPosNodeId = Position.GetProperty("slab_emb_el_NodeId" + embElNumSuffix, Guid.Empty);

                // The embedded element's position node is looked up by its stored ID in this
                // node's storage.
                var embElPosNode = NodeStorage.Get<PositionNode>(embElPosNodeId);
                if (embElPosNode == null) //узел встроенного элемента не найден, при записи убираем ссылку на него
                {
                    // A dangling reference is deleted only inside a write transaction; in any
                    // other transaction it is simply skipped. The names list was copied with
                    // ToList, so removing properties inside the loop does not disturb the
                    // iteration.
                    if (NodeStorage.Transaction.TransactionType.HasFlag(TransactionTypes.Write))
                        RemoveEmbeddedElement(embElPosNodeId);
                    continue;
                }
                // The position node is resolved to its product on this floor plan. If there is
                // none, the entry is skipped but kept in storage.
                var embNode = (ContourNode)embElPosNode.GetProductInstanceOn(FloorPlan);
                if (embNode == null) continue;//если не найдено, то уходим на следующую итерацию
                var embElComment = Position.GetProperty("slab_emb_el_comment" + embElNumSuffix, String.Empty);
                // The embedding type is read, with Opening as the default.
                var embElType = Position.GetProperty("slab_emb_el_type" + embElNumSuffix, SlabElementEmbeddingType.Opening);

                var newNodeItem = new SlabNodeEmbeddedElement()
                {
                    Index = embElNumSuffixNumVal,
                    Comment = embElComment,
                    Element = embNode,
                    EmbeddingType = embElType
                };
                res.Add(newNodeItem);
            }
            return res;
        }

        #endregion

        #region Abstract (implementation)

        /// <summary>
        /// The method is sealed, so every slab stores its thickness under the same key.
        /// </summary>
        protected sealed override string GetEntityThicknessPropertyName()
        {
            return EntityThicknessPropertyName;
        }

        public override BoundBlock GetBoundBlock()
        {
            // The bounds come from the single outline loop returned by Contours.
            return Contours.GetBoundBlock();
        }

        #endregion
    }
}
