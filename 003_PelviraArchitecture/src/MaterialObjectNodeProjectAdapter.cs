/*
 * Synchronizes wall, slab and roof entities that carry material layers with their project nodes.
 * The abstract base adds a material-layer step to both directions: after the base update, a new
 * MaterialLayersObjectAdapter copies layers between the node's style and the entity, using a
 * storer built on the node repository. It also removes the entity's thickness property from the
 * synchronization list when the source style defines non-empty material layers. Derived classes
 * handle their own property names and delegate everything else down the chain: slab or roof, then
 * slab base, then material object, then storey object. Each override of the list method moves its
 * key names to the front.
 */
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Tools;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;

namespace Pelvira.Architecture
{
	/// <summary>
	/// Базовый класс-адаптер для синхронизации свойств конструктивов, имеющих слои материалов,
	/// с соответствующими им конструктивами проекта MaterialObjectNode.
	/// </summary>
	abstract class MaterialObjectNodeProjectAdapter : StoreyObjectNodeProjectAdapter
	{
		protected MaterialObjectNodeProjectAdapter(MaterialObjectNode node)
			: base(node)
		{ }

		public override void UpdateEntityFromProjectNode(IDbEntity dbEntity, ArchNodeBase node)
		{
			// Ordinary properties are written first, and the layers after them. The entity reaches
			// the layer adapter through an `as` cast, so an entity without layers arrives as null.
			base.UpdateEntityFromProjectNode(dbEntity, node);
			var objectNode = node as MaterialObjectNode;
			if (null != objectNode)
			{
				// A fresh adapter and storer are built on each call, so no layer state is kept
				// between calls.
				MaterialLayersObjectAdapter materialLayersObject = new MaterialLayersObjectAdapter();
				materialLayersObject.UpdateObjectFromCommonNode(objectNode.Style,
					new MaterialsObjectProjectStorer(objectNode.NodeRepository), dbEntity.Entity as IMaterialLayersObject);
			}
		}

		protected override void UpdateProjectNodeFromEntityCore(McEntity entity, StoreyObjectNode node)
		{
			// This mirrors UpdateEntityFromProjectNode in the other direction: after the base
			// copy, the entity's layers are written into the node's style.
			base.UpdateProjectNodeFromEntityCore(entity, node);
			var objectNode = node as MaterialObjectNode;
			if (null != objectNode)
			{
				MaterialLayersObjectAdapter materialLayersObject = new MaterialLayersObjectAdapter();
				materialLayersObject.UpdateMainNode(objectNode.Style,
					new MaterialsObjectProjectStorer(objectNode.NodeRepository),
					entity as IMaterialLayersObject);
			}
		}

		/// <summary>
		/// The thickness name is removed only when the source is a StyleNode, the list contains
		/// both that name and "material_layers_id", and the style's layer collection has at least
		/// one material. For example, a wall list holding "Width" and "material_layers_id", with a
		/// style of two materials, loses "Width". With zero materials, or with no such property,
		/// "Width" stays.
		/// </summary>
		public override List<string> GetPropertiesArrangedForSynchronization(ArchNodeBase propertySourceNode)
		{
			var baseProperites = base.GetPropertiesArrangedForSynchronization(propertySourceNode);
			var styleNodeSource = propertySourceNode as StyleNode;
			if (null == styleNodeSource)
				return baseProperites;
			string thicknessPropertyName = GetEntityThicknessPropertyName();
			if (!baseProperites.Contains(thicknessPropertyName) || !baseProperites.Contains("material_layers_id"))
				return baseProperites;
			
			var properties = styleNodeSource.StyleProperties;
			if (properties.Has("material_layers_id"))
			{
				StyleProperty materialLayersProperty = properties.GetProperty("material_layers_id");
				IMaterialLayerCollectionNode materialLayersValue = materialLayersProperty.GetValue() as IMaterialLayerCollectionNode;
				// A value that is not an IMaterialLayerCollectionNode, or an empty collection,
				// leaves the thickness property in the list.
				if (null != materialLayersValue && materialLayersValue.Materials.Any())
				{
					baseProperites.Remove(thicknessPropertyName);
				}
			}
			return baseProperites;
		}

		/// <summary>
		/// Функция возвращает название параметра толщины сущности, исходя из типа сущности.
		/// Для необходимых классов-адаптеров этот метод должен быть переопределён.
		/// </summary>
		protected abstract string GetEntityThicknessPropertyName();
	}

	/// <summary>
	/// Класс-адаптер для синхронизации свойств конструктива "Стена",
	/// основанного на классе McPTWall,
	/// с соответствующим ему конструктивом проекта WallNode.
	/// </summary>
	class WallNodeProjectAdapter : MaterialObjectNodeProjectAdapter
	{
		public WallNodeProjectAdapter(WallNode node)
			: base(node)
		{ }

		/// <summary>
		/// Only McPTWall entities are handled here. Values of the wrong type are ignored, and the
		/// name is still reported as handled.
		/// </summary>
		protected override bool SetObjectProperty(McEntity entity, string propertyName, object nodeValue)
		{
			var entityWall = entity as McPTWall;
			if (null != entityWall)
			{
				switch (propertyName)
				{
					case "is_arc":
						if (nodeValue is bool)
							entityWall.IsArc = (bool)nodeValue;
						return true;
					case "Justify":
						McPTWall.WallJusttify justify;
						if (TryCastValue(nodeValue, out justify))
						{
							entityWall.Justtify = justify;
						}
						return true;
					case "Type":
						WallType wallType;
						if (TryCastValue(nodeValue, out wallType))
						{
							entityWall.WallType = wallType;
						}
						return true;
					case "Start point":
						if (nodeValue is Point3d)
						{
							// Both wall ends move from the node frame into the drawing through
							// GetTfm, just as on read they return through the inverse.
							Point3d point = ((Point3d)nodeValue).TransformBy(this.GetTfm());
							entityWall.StartPoint = point;
						}
						return true;
					case "End point":
						if (nodeValue is Point3d)
						{
							Point3d point = ((Point3d)nodeValue).TransformBy(this.GetTfm());
							entityWall.EndPoint = point;
						}
						return true;
					case "bulge":
						if (nodeValue is double)
						{
							// Bulge and axis offset are scalars, and they are copied without any
							// transform.
							entityWall.Bulge = (double)nodeValue;
						}
						return true;
					case "axis_offset":
						if (nodeValue is double)
						{
							entityWall.BaseLineOffset = (double)nodeValue;
						}
						return true;
					case "ComponentsAreReversed":
						if (nodeValue is bool)
						{
							entityWall.ComponentsAreReversed = (bool)nodeValue;
						}
						return true;
					case "Representation":
						WallRepresentation representation;
						if (TryCastValue(nodeValue, out representation))
						{
							entityWall.Representation = representation;
						}
						return true;
					case "Segment":
						WallSegmentType segment;
						if (TryCastValue(nodeValue, out segment))
						{
							// "Segment" and "is_arc" both write IsArc, so whichever of the two is
							// applied later decides the result.
							entityWall.IsArc = segment == WallSegmentType.Arc;
						}
						return true;
				}
			}
			return base.SetObjectProperty(entity, propertyName, nodeValue);
		}

		protected override bool GetObjectProperty(McEntity entity, string propertyName, out object objectValue)
		{
			objectValue = null;
			McPTWall entityWall = entity as McPTWall;
			if (null != entityWall)
			{
				switch (propertyName)
				{
					case "is_arc":
						objectValue = entityWall.IsArc;
						return true;
					case "Justify":
						objectValue = entityWall.Justtify;
						return true;
					case "Type":
						objectValue = entityWall.WallType;
						return true;
					case "Start point":
						Point3d start = entityWall.StartPoint;
						objectValue = start.TransformBy(this.GetTfm().Inverse());
						return true;
					case "End point":
						Point3d end = entityWall.EndPoint;
						objectValue = end.TransformBy(this.GetTfm().Inverse());
						return true;
					case "loops":
						// As with columns, loops are read only for a main owner. They come from
						// the connected contour, which is moved into the node frame.
						if (this._Owner != null && this._Owner.IsMain)
						{
							Matrix3d tfm = this.GetTfm().Inverse();
							var contours = entityWall.GetConnectedContour().Select((Polyline3d c) => new LocationLoops(c).TransformBy(tfm));
							objectValue = ArchitectAdapter.StoreLoops(contours);
						}
						return true;
					case "bulge":
						objectValue = entityWall.Bulge;
						return true;
					case "axis_offset":
						objectValue = entityWall.BaseLineOffset;
						return true;
					case "ComponentsAreReversed":
						objectValue = entityWall.ComponentsAreReversed;
						return true;
					case "Representation":
						objectValue = entityWall.Representation;
						return true;
					case "Segment":
						// "Segment" is not stored separately. It is always derived from IsArc.
						objectValue = entityWall.IsArc ? WallSegmentType.Arc : WallSegmentType.Linear;
						return true;
				}
			}
			return base.GetObjectProperty(entity, propertyName, out objectValue);
		}

		public override List<string> GetPropertiesArrangedForSynchronization(ArchNodeBase propertySourceNode)
		{
			List<string> baseProperties = base.GetPropertiesArrangedForSynchronization(propertySourceNode);
			// Names are moved to the front in reverse order, so the list ends up starting with
			// Justify, axis_offset, Start point, End point.
			baseProperties.MoveToFirstPosition("End point");
			baseProperties.MoveToFirstPosition("Start point");
			baseProperties.MoveToFirstPosition("axis_offset");
			baseProperties.MoveToFirstPosition("Justify");
			return baseProperties;
		}

		protected override sealed string GetEntityThicknessPropertyName()
		{
			return "Width";
		}

		/// <summary>
		/// This private enum exists only to present IsArc as a two-value "Segment" property.
		/// </summary>
		private enum WallSegmentType
		{
			Linear,
			Arc
		}
	}

	/// <summary>
	/// Класс-адаптер для синхронизации свойств конструктивов "Плита" и "Перемычка", основанных "на" базовом классе McSlabBase,
	/// с соответствующими им конструктивами проекта SlabBaseNode.
	/// </summary>
	abstract class SlabBaseNodeProjectAdapter : MaterialObjectNodeProjectAdapter
	{
		protected SlabBaseNodeProjectAdapter(SlabBaseNode node)
			: base(node)
		{ }

		/// <summary>
		/// Handles the properties shared by slabs and roofs. Names not listed here go to the
		/// material-object adapter.
		/// </summary>
		protected override bool SetObjectProperty(McEntity entity, string propertyName, object nodeValue)
		{
			McSlabBase entitySlabBase = entity as McSlabBase;
			if (null != entitySlabBase)
			{
				switch (propertyName)
				{
					case "AxisAlignment":
						SlabAxisAlignment axisAlignment;
						if (TryCastValue(nodeValue, out axisAlignment))
						{
							entitySlabBase.AxisAlignment = axisAlignment;
						}
						return true;
					case "loops":
						// Only the first restored loop set becomes the body contour. For example,
						// a string holding three loop sets sets only the first one. An empty
						// restored list clears the contour to null, while a non-string value
						// changes nothing.
						string value = nodeValue as string;
						if (null != value)
						{
							var locationLoopss = ArchitectAdapter.RestoreLoops(value).ToArray();
							if (locationLoopss.Any())
							{
								Matrix3d tfm = this.GetTfm();
								entitySlabBase.BodyContour = locationLoopss.First().TransformBy(tfm);
							}
							else
								entitySlabBase.BodyContour = null;
						}
						return true;
					case "EdgeType":
						SlabEdgeType edgeType;
						if (TryCastValue(nodeValue, out edgeType))
						{
							entitySlabBase.EdgeType = edgeType;
						}
						return true;
					case "EdgeAngle":
						if (nodeValue is double)
						{
							entitySlabBase.EdgeAngle = (double)nodeValue;
						}
						return true;
					case "SlopeAngle":
						if (nodeValue is double)
						{
							entitySlabBase.SlopeAngle = (double)nodeValue;
						}
						return true;
					case "PivotAxisStartPoint":
						if (nodeValue is Point3d)
						{
							entitySlabBase.PivotAxisStartPoint = ((Point3d)nodeValue).TransformBy(this.GetTfm());
						}
						return true;
					case "PivotAxisEndPoint":
						if (nodeValue is Point3d)
						{
							entitySlabBase.PivotAxisEndPoint = ((Point3d)nodeValue).TransformBy(this.GetTfm());
						}
						return true;
					case "ComponentsAreReversed":
						if (nodeValue is bool)
						{
							entitySlabBase.ComponentsAreReversed = (bool)nodeValue;
						}
						return true;
				}
			}
			return base.SetObjectProperty(entity, propertyName, nodeValue);
		}

		protected override bool GetObjectProperty(McEntity entity, string propertyName, out object objectValue)
		{
			// No default is assigned here: every case assigns objectValue, and the fallback call
			// receives it as an out argument.
			McSlabBase entitySlabBase = entity as McSlabBase;
			if (null != entitySlabBase)
			{
				switch (propertyName)
				{
					case "AxisAlignment":
						objectValue = entitySlabBase.AxisAlignment;
						return true;
					case "loops":
						// The body contour, if any, is wrapped in a one-element array so it is stored in
						// the same format that RoofNode and SlabNode loops are read back from.
						var locationLoopss = null == entitySlabBase.BodyContour ? new LocationLoops[0]
							: new LocationLoops[]{ entitySlabBase.BodyContour.TransformBy(this.GetTfm().Inverse()) };
						objectValue = ArchitectAdapter.StoreLoops(locationLoopss);
						return true;
					case "EdgeType":
						objectValue = entitySlabBase.EdgeType;
						return true;
					case "EdgeAngle":
						objectValue = entitySlabBase.EdgeAngle;
						return true;
					case "SlopeAngle":
						objectValue = entitySlabBase.SlopeAngle;
						return true;
					case "PivotAxisStartPoint":
						// Pivot axis ends are mapped back into the node frame with the inverse
						// transform, matching the GetTfm used on write.
						Point3d start = entitySlabBase.PivotAxisStartPoint;
						objectValue = start.TransformBy(this.GetTfm().Inverse());
						return true;
					case "PivotAxisEndPoint":
						Point3d end = entitySlabBase.PivotAxisEndPoint;
						objectValue = end.TransformBy(this.GetTfm().Inverse());
						return true;
					case "ComponentsAreReversed":
						objectValue = entitySlabBase.ComponentsAreReversed;
						return true;
				}
			}
			return base.GetObjectProperty(entity, propertyName, out objectValue);
		}

		public override List<string> GetPropertiesArrangedForSynchronization(ArchNodeBase propertySourceNode)
		{
			List<string> baseProperites = base.GetPropertiesArrangedForSynchronization(propertySourceNode);
			// EdgeType is moved ahead of the properties the material and wall logic already
			// arranged.
			baseProperites.MoveToFirstPosition("EdgeType");
			return baseProperites;
		}

		protected override sealed string GetEntityThicknessPropertyName()
		{
			return "Thickness";
		}
	}

	/// <summary>
	/// Класс-адаптер для синхронизации свойств конструктива "Плита",
	/// основанного "на" базовом классе McSlabBase,
	/// с соответствующим ему конструктивом проекта SlabNode.
	/// </summary>
	class SlabNodeProjectAdapter : SlabBaseNodeProjectAdapter
	{
		public SlabNodeProjectAdapter(SlabNode slab)
			: base(slab)
		{ }

		protected override bool SetObjectProperty(McEntity entity, string propertyName, object nodeValue)
		{
			// Only McSlab entities have SlabType. For other McSlabBase entities, and for other
			// names, the call goes to the slab base adapter.
			McSlab slabEntity = entity as McSlab;
			if (null != slabEntity)
			{
				switch (propertyName)
				{
					case "SlabType":
						SlabType slabType;
						if (TryCastValue(nodeValue, out slabType))
						{
							slabEntity.Type = slabType;
						}
						return true;
				}
			}
			return base.SetObjectProperty(entity, propertyName, nodeValue);
		}

		protected override bool GetObjectProperty(McEntity entity, string propertyName, out object objectValue)
		{
			McSlab slabEntity = entity as McSlab;
			if (null != slabEntity)
			{
				switch (propertyName)
				{
					case "SlabType":
						objectValue = slabEntity.Type;
						return true;
				}
			}
			return base.GetObjectProperty(entity, propertyName, out objectValue);
		}
	}

	/// <summary>
	/// Класс-адаптер для синхронизации свойств конструктива "Перемычка",
	/// основанного "на" базовом классе McSlabBase,
	/// с соответствующим ему конструктивом проекта RoofNode.
	/// </summary>
	class RoofNodeProjectAdapter : SlabBaseNodeProjectAdapter
	{
		/// <summary>
		/// Roofs add no properties of their own, so every name is handled by the slab base and the
		/// adapters below it.
		/// </summary>
		public RoofNodeProjectAdapter(RoofNode roof)
			: base(roof)
		{ }
	}
}
