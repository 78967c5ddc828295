/*
 * Maps named project-node properties onto a column entity and back, moving coordinates between the
 * node's frame and the drawing. Writes apply the adapter transform from GetTfm, and reads apply
 * its inverse, so points and angles are stored on the node in the node's own frame. Any name this
 * class does not handle, and any entity that is not a McPTColumn, falls through to the base
 * storey-object adapter. The synchronization list puts the template id first.
 */
using System.Collections.Generic;
using System.Linq;
using Multicad.Architectors;
using Pelvira.Architecture.Tools;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;

using GVLocationLoops = Pelvira.Symbols.LocationLoops;

namespace Pelvira.Architecture
{
	/// <summary>
	/// Класс-адаптер для синхронизации свойств конструктива "Колонна" 
	/// c соответствующим ему конструктивом проекта ColumnNode.
	/// </summary>
	class ColumnNodeProjectAdapter : StoreyObjectNodeProjectAdapter
	{
		public ColumnNodeProjectAdapter(ColumnNode node)
			: base(node)
		{ }

		/// <summary>
		/// Each handled name returns true even when the value has the wrong type. A mismatched
		/// value is then dropped silently and is not passed on to the base adapter.
		/// </summary>
		protected override bool SetObjectProperty(McEntity entity, string propertyName, object nodeValue)
		{
			McPTColumn entityColumn = entity as McPTColumn;
			if (null != entityColumn)
			{
				switch (propertyName)
				{
					case "template_id":
						if (nodeValue is long)
							((McPtObject)entityColumn).SetTemplate((long)nodeValue, true);
						return true;
					case "pPosition":
						if (nodeValue is Point3d)
						{
							Point3d point = (Point3d)nodeValue;
							entityColumn.InsertPoint = point.TransformBy(this.GetTfm());
						}
						return true;
					case "radianAngle":
						if (nodeValue is double)
						{
							double angle = (double)nodeValue;
							// The node keeps the angle in radians. R2A turns it into degrees
							// before TransformDegreeAngle maps it into the drawing frame; for
							// example, 1.5708 rad becomes about 90 degrees before the transform.
							entityColumn.Angle = ArchitectAdapter.TransformDegreeAngle(Util.R2A(angle), GetTfm());
						}
						return true;
				}
			}
			return base.SetObjectProperty(entity, propertyName, nodeValue);
		}

		protected override bool GetObjectProperty(McEntity entity, string propertyName, out object objectValue)
		{
			objectValue = null;
			McPTColumn entityColumn = entity as McPTColumn;
			if (null != entityColumn)
			{
				switch (propertyName)
				{
					case "template_id":
						objectValue = ((McPtObject)entityColumn).TemplateID;
						return true;
					case "pPosition":
						Point3d pointInsert = entityColumn.InsertPoint;
                        objectValue = pointInsert.TransformBy(this.GetTfm().Inverse());
						return true;
					case "radianAngle":
						// This is the reverse of the write path: the drawing angle in degrees is
						// mapped back with the inverse transform, then A2R converts it to radians
						// for the node.
						double angle = ArchitectAdapter.TransformDegreeAngle(entityColumn.Angle, GetTfm().Inverse());
						objectValue = Util.A2R(angle);
						return true;
					case "loops":
						// Loops are exported only when an owner exists and is the main one.
						// Otherwise objectValue stays null, but true is still returned, so the
						// base adapter is not asked.
						if (this._Owner != null && this._Owner.IsMain)
						{
							Matrix3d tfm = this.GetTfm().Inverse();
							// Each column contour becomes a loop set that is moved back into the
							// node frame by the inverse transform. The lazy Select is evaluated
							// when StoreLoops serializes the sequence.
							var contours = entityColumn.GetContours().Select((Polyline3d c) => new GVLocationLoops(c).TransformBy(tfm));
							objectValue = ArchitectAdapter.StoreLoops(contours);
						}
						return true;
				}
			}
			return base.GetObjectProperty(entity, propertyName, out objectValue);
		}

		public override List<string> GetPropertiesArrangedForSynchronization(ArchNodeBase propertySourceNode)
		{
			var baseProperites = base.GetPropertiesArrangedForSynchronization(propertySourceNode);
			// The template id is placed ahead of every other name in the returned list.
			baseProperites.MoveToFirstPosition("template_id");
			return baseProperites;
		}
	}
}
