/*
 * Common base for objects placed in a wall, such as windows and doors. It stores their position,
 * angle, sizes and panel disposition, and links each object to a host wall by resolving its parent
 * position on the same storey plan. When a drawing entity is created, the subclass builds it and
 * its id is added to the host wall entity's sub-objects. Placement on the drawing is allowed when
 * there is no parent, or when the parent resolves to a wall on this plan.
 */
using Renlelia.Types.Generics;
using Pelvira.Architecture.Persistance;
using Pelvira.CustomEntities;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;
using System;
using System.Linq;

namespace Pelvira.Architecture
{
    internal abstract class WallObjectNode : TemplatedPlanObjectNodeBase
    {
        #region Constructions

        protected WallObjectNode(FloorPlanNodeBase storeyPlan)
            : base(storeyPlan)
        {
        }

        protected WallObjectNode(IHierarchycalRepository nodeRepository) : 
            base(nodeRepository)
        {
        }

        #endregion

        public WallNode ParentWall
        {
            get
            {
                // The parent position is resolved on this object's storey plan. A missing parent,
                // or an instance that is not a wall, gives null.
                var pp = Position.ParentPosition;
                if (pp != null)
                {
                    var instanceOnCurrentPlan = pp.GetInstanceOn(StoreyPlan);
                    return instanceOnCurrentPlan as WallNode;
                }
                return null;
            }
        }

        #region Common win/door Properties

        public double Gabarit
        {
            get { return GetObjProperty("rGabarit", 0.0); }
            set { SetObjProperty("rGabarit", value); }
        }

        public Point3d Origin
        {
            get { return GetPosObjProperty("pPosition", Point3d.Origin); }
            set { SetPosObjProperty("pPosition", value); }
        }

        public double RadianAngle
        {
            get { return GetPosObjProperty("radianAngle", 0.0); }
            set { SetPosObjProperty("radianAngle", value); }
        }

        public double Width
        {
            get { return GetObjProperty<double>("rLength"); }
            set { SetObjProperty("rLength", value); }
        }

        public double Height
        {
            get { return GetObjProperty<double>("H1"); }
            set { SetObjProperty("H1", value); }
        }

        #endregion

        #region IWin/IDoor Members

        public double PanelDisposition
        {
            get { return GetObjProperty("rDisp", 0.0); }
            set { SetObjProperty("rDisp", value); }
        }

        #endregion

        #region 3d

        protected abstract McPTWallObjectBase CreateMcObjectCore();

        /// <summary>
        /// Sealed, so every wall object's entity is registered with its host wall; subclasses only
        /// build the entity in CreateMcObjectCore.
        /// </summary>
        public sealed override McEntity CreateMcEntity()
        {
            var result = CreateMcObjectCore();
            if (result != null)
            {
                var wall = ParentWall;
                if (wall != null)
                {
                    var en = wall.Entity;
                    if (en != null)
                    {
                        // Registration is skipped when there is no host wall or the wall has no
                        // entity.
                        en.SubObjects.Add(result.ID);
                    }
                }
            }

            return result;
        }

        #endregion

        #region IBoundObject Members

        public override BoundBlock GetBoundBlock()
        {
            // Builds a box at Origin and grows it by the larger of Width and Gabarit. For example,
            // with Width 900 and Gabarit 1200, Swell receives 1200.
            var bb = new BoundBlock();
            bb.BasePoint = Origin;
            bb.Swell(Math.Max(Width, Gabarit));
            return bb;
        }

        #endregion

        internal override bool McEntityCanBePlacedOnDrawing()
        {
            var pos = Position;
            if (pos == null)
            {
                return false;
            }
            // A parent id that cannot be resolved, or that resolves to something other than a wall
            // on this plan, blocks placement. An object with no parent can always be placed.
            if (pos.ParentPosId != Guid.Empty)
            {
                var parPos = pos.ParentPosition;
                if (parPos == null)
                {
                    return false;
                }

                var parWallNode = parPos.GetInstanceOn(StoreyPlan) as WallNode;
                return parWallNode != null;
            }

            return true;
        }
    }
}
