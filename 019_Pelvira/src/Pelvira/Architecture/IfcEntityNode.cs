/*
 * Product node for an IFC entity. It keeps a building-synced transformation matrix and gets its
 * IFC label and type through ArchNodeBaseExtensions. It has no style category and no bounding box.
 */
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Ifc.Tools;
using Pelvira.Architecture.Persistance;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    internal class IfcEntityNode : ProductNodeBase
    {
        public IfcEntityNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        public IfcEntityNode(FloorPlanNodeBase node) : base(node)
        {
        }

        public Matrix3d TransformationMatrix
        {
            get
            {
                // A missing tfm yields the identity matrix. Otherwise the stored list of doubles
                // is passed to the Matrix3d constructor as an array.
                var transformationMatrix = GetBuildingSyncedProperty<List<double>>("tfm", null);
                return transformationMatrix == null ? Matrix3d.Identity : new Matrix3d(transformationMatrix.ToArray());
            }

            set { SetBuildingSyncedProperty("tfm", value.ToArray()); }
        }

        
        public int IfcEntityLabel
        {
            // A missing IFC id reads as 0.
            get => ArchNodeBaseExtensions.GetIfcId(this) ?? default;
            set => ArchNodeBaseExtensions.SetIfcId(this, value);
        }
        
        public string IfcType
        {
            get => ArchNodeBaseExtensions.GetIfcType(this);
            set => ArchNodeBaseExtensions.SetIfcType(this, value);
        }


        #region IProduct
        public override StyleCategory StyleCategory
        {
            get { return StyleCategory.None; }
        }
        
        public override BoundBlock GetBoundBlock()
        {
            return null;
        }
        #endregion

        protected override List<string> SkippedInitMainNodePropertyNames()
        {
            var res = base.SkippedInitMainNodePropertyNames();
            // Adds tfm to the names the base class skips during main-node initialisation.
            res.Add("tfm");
            return res;
        }
    }
}
