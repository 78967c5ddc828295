/*
 * Links a model node to a polyline on the drawing by storing that entity's ID as a Guid, and
 * resolves the ID back through DbGeometry in DbEntity. Contour loops are held as a string that
 * ArchitectureProjectAdapter serializes and restores. A new entity starts as a 100 by 100
 * rectangle polyline. Erase removes the linked drawing entity before the node itself, and CopyTo
 * clears the link so a copy never points at the original's polyline.
 */
using Pelvira.DatabaseServices.StandardObjects;
using System;
using System.Collections.Generic;
using McGeometry = Pelvira.Geometry;
using McObject = Pelvira.McObject;
using McObjectId = Pelvira.McObjectId;
using Pelvira.Symbols;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    /// <summary>
    ///   Узел контура в модели, ссылающийся на полилинию чертежа; может встраиваться
    ///   в плиты (<see cref="ISlabEmbeddedNode"/>)
	/// </summary>
	internal class ContourNode : ProductNodeBase, ISlabEmbeddedNode
    {

        #region Construction

        public ContourNode(INodeStorage storage)
            : base(storage)
        {
        }

        public ContourNode(FloorPlanNodeBase floorPlan)
            : base(floorPlan)
        {
        }

        #endregion
        

        #region Properties

        public IEnumerable<LocationLoops> Contours
        {
            // Every read restores the loops from the stored string, and every write serializes
            // them again. Nothing is cached on the node.
            get { return ArchitectureProjectAdapter.RestoreLoops(GetBuildingSyncedProperty<string>("loops")); }
            set { SetBuildingSyncedProperty("loops", ArchitectureProjectAdapter.StoreLoops(value)); }
        }

        #endregion


        #region Overrides

        public override StyleCategory StyleCategory
        {
            get { return StyleCategory.None; }
        }

        public override BoundBlock GetBoundBlock()
        {
            // A contour supplies no bounding box of its own.
            return null;
        }

        #endregion

        #region ISlabEmbeddedNode (implementation)

        public override McDbEntity DbEntity
        {
            get
            {
                // If the stored ID does not resolve to a DbGeometry, the property returns null
                // instead of an entity.
                var dbGeo = new McObjectId(DbEntityId).GetObjectOfType<DbGeometry>();
                if (dbGeo == null) return null;
                return dbGeo.DbEntity;
            }
        }

        #endregion

        /// <summary>
        /// This ID is held with plain GetProperty rather than the synced accessors, and it defaults
        /// to Guid.Empty. Its private setter means only SetObject can change it.
        /// </summary>
        public Guid DbEntityId
        {
            get { return GetProperty("DbEntityId", Guid.Empty); }
            private set { SetProperty("DbEntityId", value); }
        }

        public override void SetObject(McDbEntity dbEntity)
        {
            // Passing null stores Guid.Empty, which unlinks the node from any entity.
            DbEntityId = dbEntity != null ? dbEntity.ID.ToGuid() : Guid.Empty;
        }

        public override McEntity CreateMcEntity()
        {
            var dbGeo = new DbPolyline();
            // The placeholder rectangle spans from the origin to (100, 100, 0).
            dbGeo.Geometry = Polyline3d.CreateRectangle(Point3d.Origin, new Point3d(100, 100, 0));
            return dbGeo.DbEntity.Entity;
        }

        public override void Erase()
        {
            // The drawing entity is erased first, while the stored ID can still resolve it. The
            // node is removed afterwards through base.Erase.
            var dbEnt = DbEntity;
            if (dbEnt != null)
            {
                dbEnt.Erase();
            }
            base.Erase();
        }

        public override Type GetMcEntityType()
        {
            return typeof(DbGeometry);
        }

        protected override bool IsValidEntity(McEntity entity)
        {
            if (entity == null) return false;
            // Only polylines are accepted here, even though GetMcEntityType reports the broader
            // DbGeometry type.
            if (entity.ClassID != DbPolyline.TypeID) return false;
            return true;
        }

        protected override bool IsPlacedCorrectly(McDbEntity dbEntity)
        {
            return dbEntity != null;
        }

        public override ProductNodeBase CopyTo(FloorPlanNodeBase otherFloorPlan)
        {
            // SetObject(null) resets the copy's DbEntityId to Guid.Empty, so the copy does not
            // share the source polyline.
            var copy = (ContourNode)base.CopyTo(otherFloorPlan);
            copy.SetObject(null);
            return copy;
        }

    }
}
