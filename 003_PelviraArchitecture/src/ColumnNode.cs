/*
 * Stores a column's parameters as named properties of a plan-object node and exposes them through
 * IColumn. Position and rotation are position properties; sizes, contours and height are object
 * properties. The round or rectangular shape is kept only as the template id, so IsCircular works
 * through TemplateId, which also refreshes the stored template name. The node produces an
 * McPTColumn entity, and its bound box comes from the stored contours.
 */
using Pelvira.DataNodes;
using System;
using System.Collections.Generic;
using Pelvira.Architecture.Designers;
using Pelvira.Architecture.Dependencies;
using Pelvira.Geometry;
using Pelvira.CustomEntities;
using Pelvira.Symbols;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;
using Pelvira.DataServices;
using Pelvira.Architecture.Nodes;

namespace Pelvira.Architecture
{
	internal class ColumnNode : TemplatedPlanObjectNodeBase, IColumn, IArchNode
    {
        #region Construction

        public ColumnNode(IHierarchycalRepository nodeRepository)
            : base(nodeRepository)
        {
        }

        public ColumnNode(FloorPlanNodeBase storeyPlan)
            : base(storeyPlan)
        {
        }

        #endregion

        public override StoreyObjectCategory StyleCategory
        {
            get { return StoreyObjectCategory.Column; }
        }

        #region IColumn Members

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

        public double Diameter
        {
            get { return GetObjProperty("rColumnRadius", 0.0); }
            set { SetObjProperty("rColumnRadius", value); }
        }

        public double Width
        {
            get { return GetObjProperty("rH", 0.0); }
            set { SetObjProperty("rH", value); }
        }

        public double Length
        {
            get { return GetObjProperty("rL", 0.0); }
            set { SetObjProperty("rL", value); }
        }

        public IEnumerable<LocationLoops> Contours
        {
            // The loops are kept as one string property. Each read parses that string again
            // through RestoreLoops, and each write replaces it with the output of StoreLoops.
            get { return ArchitectAdapter.RestoreLoops(GetObjProperty<string>("loops")); }
            set { SetObjProperty("loops", ArchitectAdapter.StoreLoops(value)); }
        }

		public double Height
		{
			get { return GetObjProperty<double>("rHeight"); }
			set { SetObjProperty("rHeight", value); }
		}

        #endregion

        #region IRibCandidate Members

        public bool IsCircular
        {
            // Circularity has no property of its own. It is true exactly when TemplateId equals
            // this constant. Setting it to false switches to a second constant, and through the
            // TemplateId setter this also updates TemplateName.
            get { return TemplateId == 5796766914897301370L; }
            set { TemplateId = value ? 5796766914897301370L : 5567946514380269968L; }
        }

        #endregion

        #region 3d

        public override McEntity CreateMcEntity()
		{
			return new McPTColumn();
		}

		public override Type GetMcEntityType()
		{
			return typeof(McPTColumn);
		}

		#endregion

	    protected override List<string> SkippedInitMainNodePropertyNames()
	    {
	        var result = base.SkippedInitMainNodePropertyNames();
			// Adds "rHeight" to the base list of names that main-node initialization skips, so the
			// column's height is excluded wherever the base class consults this list.
			result.Add("rHeight");
            return result;
	    }

        #region IBoundedObject Members

        public override BoundBlock GetBoundBlock()
        {
            // The bound box comes from the stored contour loops, not from Origin, Width or Length.
            return Contours.GetBoundBlock();
        }

        #endregion
    }
}
