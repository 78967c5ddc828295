/*
 * A base for window and door nodes placed in a wall. CreateMcEntity gets the concrete entity from
 * CreateMcObjectCore and registers it with the parent wall's entity. The parent wall is found
 * through the parent position on the same floor plan. Position and rotation use the
 * building-synced accessors, and the sizes use the storey-synced ones. Placement is allowed only
 * with a position, and, when a parent position exists, only if a wall resolves from it.
 */
using System;
using System.Linq;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Architecture.Ifc;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    /// <summary>Окно, дверь</summary>
    internal abstract class WallObjectNode : TemplatedProductNodeBase
    {
        /// <summary>
        /// Создает Mc-объекта окна или двери, зависящий от типа создаваемого узла
        /// </summary>
        /// <returns> Mc-объекта окна или двери</returns>
        protected abstract McPTWallObjectBase CreateMcObjectCore();

        protected WallObjectNode(FloorPlanNodeBase floorPlan) : base(floorPlan)
        {
        }

        protected WallObjectNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        /// <summary>
        /// Возвращает родительскую стену, если стена вдруг была удалена, то возвращает null
        /// </summary>
        public WallNode ParentWall
        {
            get
            {
                var parentPosition = ParentPosition;
                // The result is null when there is no parent position, or when that position has
                // no WallNode on this floor plan.
                return parentPosition == null ? null : parentPosition.GetProductInstanceOn(FloorPlan) as WallNode;
            }
        }
		
		/// <summary>
		/// Габарит объекта.
		/// </summary>
		public double Gabarit
        {
            // This defaults to 0.0 when unset. It is also one of the two values used for the
            // bounding box size.
            get { return GetStoreySyncedProperty("rGabarit", 0.0); }
            set { SetStoreySyncedProperty("rGabarit", value); }
        }
		/// <summary>
		/// The origin.
		/// </summary>
		public Point3d Origin
        {
            get { return GetBuildingSyncedProperty("pPosition", Point3d.Origin); }
            set { SetBuildingSyncedProperty("pPosition", value); }
        }

		/// <summary>
		/// The radian angle around Z axis.
		/// </summary>
		public double RadianAngle
        {
            get { return GetBuildingSyncedProperty("radianAngle", 0.0); }
            set { SetBuildingSyncedProperty("radianAngle", value); }
        }
		/// <summary>
		/// The width.
		/// </summary>
		public double Width
        {
            // Width is stored under "rLength".
            get { return GetStoreySyncedProperty<double>("rLength"); }
            set { SetStoreySyncedProperty("rLength", value); }
        }
		/// <summary>
		/// The height.
		/// </summary>
		public double Height//H1
        {
            get { return GetStoreySyncedProperty<double>("H1"); }
            set { SetStoreySyncedProperty("H1", value); }
        }
		/// <summary>
		/// The disposition.
		/// </summary>
		public double PanelDisposition
        {
            get { return GetStoreySyncedProperty("rDisp", 0.0); }
            set { SetStoreySyncedProperty("rDisp", value); }
        }

        #region TransientMcObject

        /// <inheritdoc cref="McObject()" />
        public sealed override McEntity CreateMcEntity()
        {
            //последовательность важна - сначала нужно создать старый объект
            var mcEntity = CreateMcObjectCore();
            // The entity is added to the wall's SubObjects only when the entity, the parent wall
            // and the wall's entity all exist. Otherwise it is returned without being linked.
            if (mcEntity != null)
            {
                var parentWall = ParentWall;
                if (parentWall != null)
                {
                    var mcPTWall = parentWall.Entity;
                    if (mcPTWall != null)
                    {
                        // Only the new entity's ID is added to the wall's sub-object list.
                        mcPTWall.SubObjects.Add(mcEntity.ID);
                    }
                }
            }
            return mcEntity;
        }

        #endregion

        #region ProductNodeBase

        /// <inheritdoc />
        public override BoundBlock GetBoundBlock()
        {
            BoundBlock boundBlock = new BoundBlock();
            boundBlock.BasePoint = Origin;
            // The box is based on Origin and swelled by the larger of Width and Gabarit. For Width
            // 900 and Gabarit 1200 it grows by 1200.
            boundBlock.Swell(Math.Max(Width, Gabarit));
            return boundBlock;
        }

        /// <inheritdoc />
        internal override bool McEntityCanBePlacedOnDrawing()
        {
            // An object with no position is never placed.
            if (Position == null)
                return false;

            var parentPosition = ParentPosition;
            if (parentPosition != null)
            {
                var parentWall = parentPosition.GetProductInstanceOn(FloorPlan) as WallNode;
                // When a parent position exists, placement needs it to resolve to a WallNode on
                // this floor plan. A parent position without a wall blocks placement.
                return parentWall != null;
            }

            // An object with a position but no parent position can be placed.
            return true;
        }

        #endregion
    }
}
