/*
 * Synchronizes a frame entity's origin, sheet size and orientation with a storey-plan zone node.
 * On write the origin goes through GetTfm, and on read through its inverse; size and orientation
 * are copied unchanged. When the node is updated from the entity, the base update runs first, and
 * then the storey plan's origin is recomputed from the frame origin plus the node's displacement.
 */
using Multicad.CommonDocumentObjects;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Multicad.Node;
using Pelvira.Symbols;

namespace Pelvira.Architecture
{
    /// <summary>
	/// Класс-адаптер для синхронизации свойств конструктива "Рамка"
	/// c соответствующим ему конструктивом проекта StoreyPlanZoneNode.
	/// </summary>
	class FormatProjectAdapter : StoreyObjectNodeProjectAdapter
	{
		public FormatProjectAdapter(StoreyPlanZoneNode node)
			: base(node)
		{ }

		protected override bool SetObjectProperty(McEntity entity, string propertyName, object nodeValue)
		{
			McFormat entityFormat = entity as McFormat;
			if (null != entityFormat)
			{
				switch (propertyName)
				{
					case "Origin":
						if (nodeValue is Point3d)
						{
							Point3d point = (Point3d)nodeValue;
							entityFormat.Origin = point.TransformBy(this.GetTfm());
						}
						return true;
					case "Format":
						McFormat.FormatSize format;
						// If TryCastValue cannot convert the value, the frame keeps its current
						// format, yet the name still counts as handled.
						if (TryCastValue(nodeValue, out format))
						{
							entityFormat.Format = format;
						}
						return true;
					case "Orientation":
						if (nodeValue is bool)
						{
							// The node's Orientation flag is written directly to Horizontal, so
							// true means a horizontal sheet.
							entityFormat.Horizontal = (bool)nodeValue;
						}
						return true;
				}
			}
			return base.SetObjectProperty(entity, propertyName, nodeValue);
		}

		protected override bool GetObjectProperty(McEntity entity, string propertyName, out object objectValue)
		{
			objectValue = null;
			McFormat entityFormat = entity as McFormat;
			if (null != entityFormat)
			{
				switch (propertyName)
				{
					case "Origin":
						Point3d pointInsert = entityFormat.Origin;
						var invMatrix = this.GetTfm().Inverse();
						objectValue = pointInsert.TransformBy(invMatrix);
						return true;
					case "Format":
						objectValue = entityFormat.Format;
						return true;
					case "Orientation":
						objectValue = entityFormat.Horizontal;
						return true;
				}
			}
			return base.GetObjectProperty(entity, propertyName, out objectValue);
		}

		protected override void UpdateProjectNodeFromEntityCore(McEntity entity, StoreyObjectNode node)
		{
			base.UpdateProjectNodeFromEntityCore(entity, node);
            var storeyNode = node as StoreyPlanZoneNode;
			// Both type checks must pass, or the plan origin is left as the base update set it.
			if (null == storeyNode)
				return;
			McFormat entityFormat = entity as McFormat;
			if (null == entityFormat)
				return;
			// This uses the raw drawing origin, not the inverse-transformed value that
			// GetObjectProperty reports for "Origin". For example, origin (100,50,0) with
			// displacement (10,0,0) gives a plan origin of (110,50,0).
			storeyNode.StoreyPlan.Origin = entityFormat.Origin + storeyNode.Displacement;
		}
	}
}
