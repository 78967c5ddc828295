/*
 * Describes a product node whose drawing entity is built from one element of the loaded IFC model,
 * found by its IFC label. The entity is made through Project.IfcProjectStore.CreateIfcEntityFromDb
 * and turned 2D. It is kept in a temporary cache, so GetBoundBlock and CreateMcEntity can share
 * one build. CreateMcEntity hands the cached entity out and clears the cache, so the next request
 * builds a new one. A placement transform is stored as a flat list of doubles.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Pelvira.Geometry;
using Pelvira.Architecture.Ifc;

using Pelvira.DatabaseServices;
using Pelvira.Architecture.Persistance;
using Pelvira.Ifc.IfcViewer;
using Pelvira.Architecture.Ifc.Tools;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Тело построенное на основе IFC сущности
    /// </summary>
    internal class IfcEntityNode : ProductNodeBase
    {
        #region Fields

        /// <summary>
        /// This holds an entity built but not yet handed out. It is filled lazily by
        /// GetTempMcEntity and cleared by TempMcEntityIsGivenAway.
        /// </summary>
        private McIfcEntity _tempEntity;
        /// <summary>
        /// This is set once a build has been attempted, even if the attempt gave null. The null
        /// result is then reused until the flag is reset.
        /// </summary>
        private bool _bTempEntityIsInitialized;

        #endregion

        public IfcEntityNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        public IfcEntityNode(FloorPlanNodeBase node) : base(node)
        {
        }
		#region Properties

		public Matrix3d TransformationMatrix
        {
            get
            {
                // A missing "tfm" value reads as the identity matrix instead of failing.
                var tfm = GetBuildingSyncedProperty<List<double>>("tfm", null);
                if (tfm == null)
                {
                    return Matrix3d.Identity;
                }

                return new Matrix3d(tfm.ToArray());
            }
            // The matrix is written as its array of doubles, and the getter rebuilds it from the
            // stored list.
            set { SetBuildingSyncedProperty("tfm", value.ToArray()); }
        }

        public int IfcEntityLabel
        {
            // A node with no IFC id reads as label 0.
            get { return this.GetIfcId() ?? 0; }
            set { this.SetIfcId(value); }
        }

        public string IfcType
        {
            get { return this.GetIfcType(); }
            set { this.SetIfcType(value); }
        }
		#endregion
		#region ProductNodeBase

		/// <inheritdoc />
		public override StyleCategory StyleCategory
        {
            get { return StyleCategory.None; }
        }

        /// <inheritdoc />
        protected override bool NeedsDbEntityUpdateDuringPlacing
        {
            // Always false for this node type.
            get { return false; }
        }

		/// <inheritdoc />
		public override McEntity CreateMcEntity()
        {
            // If the store or the IFC element is missing, the result is null, and the cache is
            // still cleared afterwards.
            var entity = GetTempMcEntity();
            TempMcEntityIsGivenAway();
            return entity;
        }
		#endregion

		/// <summary>
		/// Resetting both fields makes the next GetTempMcEntity call build a fresh entity. The
		/// entity just returned is then no longer held by this node.
		/// </summary>
		private void TempMcEntityIsGivenAway()
        {
            _tempEntity = null;
            _bTempEntityIsInitialized = false;
        }

        private McIfcEntity GetTempMcEntity()
        {
            if (!_bTempEntityIsInitialized)
            {
                // The flag is set before the null checks, so a failed build is not retried until
                // the cache is cleared.
                _bTempEntityIsInitialized = true;
                var projectStoreNode = Project.IfcProjectStore;
                if (projectStoreNode == null)
                {
                    return null;
                }
                var entity = projectStoreNode.CreateIfcEntityFromDb(IfcEntityLabel);
                if (entity == null)
                {
                    return null;
                }

                // A result that is not an McIfcEntity leaves the cache null, so the caller gets
                // null.
                _tempEntity = entity as McIfcEntity;
                // возможно еще существуют другие реализации интерфейса IMcIfcEntity
                if (_tempEntity != null)
                {
                    // This runs once per build, before the entity is cached or handed out.
                    _tempEntity.Make2d();
                }
            }
            return _tempEntity;
        }

        public override Type GetMcEntityType()
        {
            return typeof(McIfcEntity);
        }

        public override BoundBlock GetBoundBlock()
        {
            var ifcEntity = GetTempMcEntity();
            // This can build and cache the entity. The next CreateMcEntity then hands out that
            // same entity. The result is null when no entity can be made.
            return ifcEntity != null ? ifcEntity.DbEntity.BoundingBox : null;
        }

        protected override List<string> SkippedInitMainNodePropertyNames()
        {
            var result = base.SkippedInitMainNodePropertyNames();
            // The transform key is skipped when the main node properties are initialised, like the
            // other nodes' skipped keys.
            result.Add("tfm");
            return result;
        }
    }
}
