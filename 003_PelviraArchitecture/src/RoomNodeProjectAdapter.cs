/*
 * Synchronizes a room's boundary loops with a room node, transforming them through GetTfm on write
 * and through its inverse on read. When the node asks for markers, a standard marker is placed
 * near the first contour before the base update is applied.
 */
using System.Linq;
using Pelvira.Architecture.PointEditors.QuickCommands;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;

namespace Pelvira.Architecture
{
	/// <summary>
	/// Класс-адаптер для синхронизации свойств конструктива "Помещение"
	/// c соответствующим ему конструктивом проекта RoomNode.
	/// </summary>
	class RoomNodeProjectAdapter : StoreyObjectNodeProjectAdapter
	{
		public RoomNodeProjectAdapter(RoomNode node)
			: base(node)
		{ }

		protected override bool SetObjectProperty(McEntity entity, string propertyName, object nodeValue)
		{
			McRoom entityRoom = entity as McRoom;
			if (null != entityRoom)
			{
				switch (propertyName)
				{
					case "loops":
						string value = nodeValue as string;
						if (null != value)
						{
							Matrix3d tfm = this.GetTfm();
							var locationLoopss = ArchitectAdapter.RestoreLoops(value);
							// When the counts match, loops are replaced in place by index;
							// otherwise the list is cleared and rebuilt. For example, two existing
							// loops and three restored ones trigger the clear and three adds.
							if (entityRoom.Loops.Count == locationLoopss.Count)
							{
								for (int i = 0; i < locationLoopss.Count; i++)
								{
									entityRoom.Loops[i] = locationLoopss[i].TransformBy(tfm);
								}
							}
							else
							{
								entityRoom.Loops.Clear();
								foreach (var locationLoops in locationLoopss)
								{
									entityRoom.Loops.Add(locationLoops.TransformBy(tfm));
								}
							}
						}
						return true;
				}
			}
			return base.SetObjectProperty(entity, propertyName, nodeValue);
		}

		protected override bool GetObjectProperty(McEntity entity, string propertyName, out object objectValue)
		{
			objectValue = null;
			McRoom entityRoom = entity as McRoom;
			if (null != entityRoom)
			{
				switch (propertyName)
				{
					case "loops":
						var tfm = this.GetTfm().Inverse();
						// ToList takes a snapshot of the room's loops before each one is moved
						// into the node frame.
						var locationLoopss = entityRoom.Loops.ToList().Select((LocationLoops contour) => contour.TransformBy(tfm));
						objectValue = ArchitectAdapter.StoreLoops(locationLoopss);
						return true;
				}
			}
			return base.GetObjectProperty(entity, propertyName, out objectValue);
		}

		public override void UpdateEntityFromProjectNode(IDbEntity dbEntity, ArchNodeBase node)
		{
			RoomNode roomNode = node as RoomNode;
			McRoom room = dbEntity.Entity as McRoom;
			// A marker is added only when the node and entity types match, ShowMarkers is set, and
			// the node has at least one contour.
			if (roomNode != null && room != null && roomNode.ShowMarkers)
			{
				LocationLoops firstLoop = roomNode.Contours.FirstOrDefault();
				if (firstLoop != null)
				{
					// Чтобы получить координату для вставки маркера, сначала вычисляется
					// координата центра его габаритного прямоугольника (т.е. sqOrigin, профиль уже задан)
					var directionTemp = McRoomDrawType.AtLeftUp;
					var boundBlock = room.MarkerBoundBlock(directionTemp);
					// Half the marker's bounding diagonal, with Y negated, gives the offset used
					// for the AtLeftUp layout. For example, a diagonal of (4,2) gives (2,-1,0), so
					// sqOrigin lies at the contour center plus (-2,1), computed in the node frame
					// before GetTfm is applied.
					Vector3d sqOriginOffsetAtProfile = 0.5 * new Vector3d(boundBlock.Diagonal.X, -boundBlock.Diagonal.Y, 0);
					Matrix3d tfm = GetTfm();
					Point3d sqOrigin = firstLoop.GetBoundBlock().Center - sqOriginOffsetAtProfile;
					sqOrigin = sqOrigin.TransformBy(tfm);

					room.AddStandardMarkerAtLocation(directionTemp, sqOrigin);
				}
			}
			// The base update runs after the marker is added.
			base.UpdateEntityFromProjectNode(dbEntity, node);
		}
	}
}
