/*
 * Maps wall-opening entities to wall-object nodes: template, insert point, angle, representation
 * and parent position. Points and angles pass through GetTfm and its inverse, with angles held as
 * radians on the node and degrees on the entity. The parent link travels as an McObjectId wrapping
 * a position Guid. On write, the PositionNode is looked up in the owner's repository and handed,
 * with the repository transaction, to WallObjectOwnerSyncronizer. On read, the synchronizer
 * returns the parent, and its position id is reported. The template id is placed first in the
 * synchronization list.
 */
using System;
using System.Collections.Generic;
using Pelvira.Architecture.Tools;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
	/// <summary>
	/// Класс-адаптер для синхронизации свойств конструктива "Стеновое отверстие",
	/// основанного на базовом классе McPTWallObjectBase,
	/// с соответствующим ему конструктивом проекта WallObjectNode.
	/// </summary>
	class WallObjectNodeProjectAdapter : StoreyObjectNodeProjectAdapter
	{
		public WallObjectNodeProjectAdapter(WallObjectNode node)
			: base(node)
		{ }

		protected override bool SetObjectProperty(Pelvira.DatabaseServices.McEntity entity, string propertyName, object nodeValue)
		{
			McPTWallObjectBase entityWallObject = entity as McPTWallObjectBase;
			if (null != entityWallObject)
			{
				switch (propertyName)
				{
					case "template_id":
						// A template id that is not a long is ignored, while the name is still
						// reported as handled.
						if (nodeValue is long)
							entityWallObject.SetTemplate((long)nodeValue, true);
						return true;
					case "pPosition":
						if (nodeValue is Point3d)
						{
							Point3d point = (Point3d)nodeValue;
							entityWallObject.InsertPoint = point.TransformBy(this.GetTfm());
						}
						return true;
					case "radianAngle":
						if (nodeValue is double)
						{
							double angle = (double)nodeValue;

                            // Radians from the node become degrees with R2A before the drawing
                            // transform is applied, as for columns.
                            entityWallObject.Angle = ArchitectAdapter.TransformDegreeAngle(Util.R2A(angle), GetTfm());
						}
						return true;
					case "ParentPosId":
						// The repository comes from the owner, so without an owner the parent id
						// is ignored.
						if ((nodeValue is McObjectId) && this._Owner != null)
						{
                            // The McObjectId is turned back into a Guid to look up the parent
                            // position node in the owner's repository.
                            PositionNode parentPosition = _Owner.NodeRepository.Get<PositionNode>(((McObjectId)nodeValue).ToGuid());
                            WallObjectOwnerSyncronizer.UpdateWallObjectParentForObject(parentPosition, entityWallObject, _Owner.NodeRepository.Transaction);
						}
						return true;
					case "Representation":
						WallObjectRepresentation representation;
						if (TryCastValue(nodeValue, out representation))
						{
							entityWallObject.Representation = representation;
						}
						return true;
				}
			}
			return base.SetObjectProperty(entity, propertyName, nodeValue);
		}

		protected override bool GetObjectProperty(McEntity entity, string propertyName, out object objectValue)
		{
			objectValue = null;
			McPTWallObjectBase entityWallObject = entity as McPTWallObjectBase;
			if (null != entityWallObject)
			{
				switch (propertyName)
				{
					case "template_id":
						objectValue = entityWallObject.TemplateID;
						return true;
					case "pPosition":
						Point3d pointInsert = entityWallObject.InsertPoint;
                        objectValue = pointInsert.TransformBy(this.GetTfm().Inverse());
						return true;
					case "radianAngle":
						// The entity angle in degrees is mapped back with the inverse transform,
						// then A2R converts it to radians.
						double angle = ArchitectAdapter.TransformDegreeAngle(entityWallObject.Angle, GetTfm().Inverse());
						objectValue = Util.A2R(angle);
						return true;
					case "Representation":
						objectValue = entityWallObject.Representation;
						return true;
					case "ParentPosId":
						// Without an owner there is no transaction to query, so objectValue stays
						// null, yet the name is still reported as handled.
						if (_Owner != null)
						{
							ArchNodeBase parent = WallObjectOwnerSyncronizer.GetContextWallObjectParent(entityWallObject, _Owner.NodeRepository.Transaction);
							StoreyObjectNode parentObjectNode = parent as StoreyObjectNode;
							// If the parent is missing or is not a StoreyObjectNode, the reported
							// id wraps Guid.Empty.
							Guid guid = parentObjectNode == null ? Guid.Empty : parentObjectNode.Position.Id;
							objectValue = new McObjectId(guid);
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
