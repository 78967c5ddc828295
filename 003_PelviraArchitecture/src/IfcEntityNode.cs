/*
 * Represents one entity of the project's IFC model on a floor plan, identified by its IFC label
 * and placed by a stored transformation matrix. When a drawing entity is requested, the entity is
 * converted once from the project's IFC store, flattened with Make2d and cached. Each call then
 * returns a clone of the cached entity. The bound box is read from such a clone, so every bound
 * query builds a new entity.
 */
using System;
using System.Collections.Generic;
using Pelvira.DatabaseServices;
using Pelvira.DataNodes;
using Pelvira.Geometry;
using System.Linq;
using Pelvira.Architecture.Ifc;
using Pelvira.CustomEntities;
using Pelvira.Symbols;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;
using Pelvira.ObjectInspector;
using Pelvira.Architecture.Ifc.Tools;
using Pelvira.Architecture.Nodes;

namespace Pelvira.Architecture
{
	/// <summary>
	/// Node for an IFC entity that is read from the project's IFC model.
	/// </summary>
	internal class IfcEntityNode : StoreyObjectNode
	{
        /// <summary>
        /// Holds the converted entity. It is filled by the first successful CreateMcEntity and is
        /// not cleared anywhere here, so later calls clone it instead of reading the IFC store
        /// again.
        /// </summary>
        private McIfcEntity _tempEntity;

        #region Construction

        public IfcEntityNode(IHierarchycalRepository nodeRepository)
            : base(nodeRepository)
        {}

        public IfcEntityNode(FloorPlanNodeBase node) : base(node)
        {}
        #endregion

	    public Matrix3d TransformationMatrix
	    {
	        get
            {
                // The matrix is stored as a flat list of doubles; when no value is stored, the
                // identity matrix is returned.
                var values = GetPosObjProperty<List<double>>("tfm");
                if (values == null)
                {
                    return Matrix3d.Identity;
                }
                else
                {
                    return new Matrix3d(values.ToArray());
                }
            }
            set
            {
                SetPosObjProperty("tfm", value.ToArray());
            }
	    }

		public int IfcEntityLabel
		{
			get 
			{
                var result = this.GetIfcId();
				// A missing IFC id is reported as label 0.
				return result.HasValue ? result.Value : 0;
			}
			set
			{
				this.SetIfcId(value);
			}
		}

        public string IfcType
        { 
            get { return this.GetIfcType(); }
            set { this.SetIfcType(value); }
        }

        public override StoreyObjectCategory StyleCategory
        {
            // Returns null because IFC entities have no style category.
            get { return null; }
        }

        #region ArchNodeEntity Members

        public override McEntity CreateMcEntity()
		{
            if (_tempEntity == null)
            {
                var proj = Project.IfcProjectStore;
                // When the project has no IFC store or the label cannot be converted, null is
                // returned and nothing is cached, so the next call tries again.
                if (proj == null)
                {
                    return null;
                }

                var entity = proj.CreateIfcEntityFromDb(IfcEntityLabel);
                if (entity == null)
                {
                    return null;
                }

                _tempEntity = entity as McIfcEntity;
                if (_tempEntity != null)
                {
                    _tempEntity.Make2d();
                }
            }
            if (_tempEntity == null)
            {
                return null;
            }

            // Returns a clone of the cached entity's database object, so the cached instance
            // itself is never handed out.
            var cloned = _tempEntity.DbEntity.Clone() as McDbEntity;
            if (cloned == null)
            {
                return null;
            }

            return cloned.Entity as McIfcEntity;
		}

		#endregion

		public override Type GetMcEntityType()
		{
            return typeof(McIfcEntity);
		}

		#region IBoundedObject Members

		public override BoundBlock GetBoundBlock()
		{
            var ent = CreateMcEntity() as McIfcEntity;
            if (ent != null)
            {
                return ent.GetBound();
            }
            return null;
		}

		#endregion

        protected override List<string> SkippedInitMainNodePropertyNames()
        {
            var result = base.SkippedInitMainNodePropertyNames();
            result.Add("tfm");
            return result;
        }
    }
}
