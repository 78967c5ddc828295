/*
 * Connects drawing entities to their architecture project nodes and keeps the two in step in both
 * directions. Init builds the extra properties shown for an object. Erase, ObjectTransfered,
 * UpdateObject and UpdateNode react to editor events by opening a repository transaction on the
 * owning node, which can be a storey object, position or style node. They then copy property
 * values from node to entity or from entity to node through a project adapter picked by entity
 * type. The static helpers compare values with tolerances, transform angles, and turn entities,
 * objects and loop sets into Base64 strings and back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Pelvira.Architecture.Ifc;
using Pelvira.Architecture.Persistance;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Projects;
using Pelvira.Runtime;
using Pelvira.Symbols;

namespace Pelvira.Architecture
{
	/// <summary>
	/// Класс адаптера для событий сведения, обновления, удаления примитивов AR
	/// </summary>
	[McImplementation("5BA0048F-05A5-42DB-BDF0-779AF3842FD4", "Architecture adapter", "Адаптер для объектов архитектуры")]
	class ArchitectAdapter : McObjectAdapter, IMcDynamicProperties
	{
		/// <summary>
		/// Created and refilled by Init; GetProperties and GetProperty read it as it stands, so
		/// before the first Init it is null.
		/// </summary>
		List<McDynamicProperty> _props;

		/// <summary>
		/// Дополнительные свойства объекта
		/// </summary>
		/// <param name="exclusive"></param>
		/// <returns></returns>
		public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
		{
			// Setting exclusive to true asks the host to show only the properties returned here.
			exclusive = true;
			return _props;
		}

		/// <summary>
		/// Дополнительное свойство объекта
		/// </summary>
		/// <param name="name">имя свойства</param>
		/// <returns></returns>
		public McDynamicProperty GetProperty(string name)
		{
			return _props.Find(a => a.Name == name);
		}

		/// <summary>
		/// Инициализация плагина
		/// </summary>
		/// <param name="dbObject">объект</param>
		/// <param name="node">узел</param>
		public override void Init(McDbObject dbObject, McObjNode node)
		{
			// The list is reused and cleared on each Init, so properties from an earlier node
			// never pile up.
			if (_props == null) _props = new List<McDynamicProperty>();

			_props.Clear();

			var app = ARRoot.App;
			if (app == null) return;

			ArchObjectNode storeyNode;

			// The storey node is resolved from the context parent of the object node's parent;
			// when no transaction can be created, the list stays empty.
			using (var repoTransaction = McPrjNodeRepository.TryCreateFrom<ArchObjectNode>(
				node.Parent.ContextParent, out storeyNode))
			{
				if (repoTransaction != null)
				{
					InitCore(dbObject, storeyNode, app);
				}
			}
		}

		private void InitCore(McDbObject dbObject, ArchObjectNode objectNode, ArchApp app)
		{
			var newDynamicProperties = CreateDynamicProperties(objectNode, app)
				.OfType<McDynamicProperty>();

			_props.AddRange(newDynamicProperties);
		}

		public static IEnumerable<ArchNodeMcDynamicProperty> CreateDynamicProperties(ArchObjectNode objectNode,
			ArchApp app)
		{
			// Axis nodes get no extra properties; other non-storey nodes get an empty list as
			// well.
			if (objectNode is AxisNode)
			{
				return Enumerable.Empty<ArchNodeMcDynamicProperty>();
			}

			var dynamicProperties = new List<ArchNodeMcDynamicProperty>();

			if (objectNode is StoreyObjectNode storeyObject)
			{
				dynamicProperties.Add(new McPrjOriginalPlanProperty(storeyObject));

				// The current-style property is added only when the object has a style category,
				// so plain storey objects show just the plan and level entries.
				if (storeyObject.StyleCategory != null)
				{
					dynamicProperties.Add(new CurrentStyleProperty(storeyObject));
				}

				dynamicProperties.Add(new StoreyObjectLevelProperty(storeyObject, app.LevelFormatter));
			}
			return dynamicProperties;
		}

		/// <summary>
		/// Удаление положения
		/// </summary>
		/// <param name="node">узел</param>
		/// <param name="byUser">удаляет пользователь</param>
		/// <param name="before">вызов перед удалением</param>
		public override void Erase(McBasePrjNode node, bool byUser, bool before)
		{
			// Acts only on a user deletion of an insertion node, and only in the call made before
			// the deletion, so the storey object is erased once.
			if (byUser == false || (node is McInsertionNode) == false) return;
			if (before == false) return;

			var prjNode = node as McInsertionNode;
			if (prjNode == null) return;

			StoreyObjectNode storeyObjNode;

			using (var repoTransaction = McPrjNodeRepository.TryCreateFrom<StoreyObjectNode>(
				prjNode.ContextParent, out storeyObjNode))
			{
				if (repoTransaction != null)
				{
					using (var trans = prjNode.Project.CreateDocTransaction())
					{
						if (trans != null)
						{
							// The deleted node's ID is recorded as the trigger of the document
							// transaction that wraps the storey object erase.
							trans.SetTriggerObject(node.ID);
						}

						storeyObjNode.Erase();
					}
				}
			}
		}

		/// <summary>
		/// Объект перемещен
		/// </summary>
		/// <param name="newObject">объект</param>
		/// <param name="oldNode">положение перемещенного объекта</param>
		public override void ObjectTransfered(McEntity newObject, McObjNode oldNode)
		{
			base.ObjectTransfered(newObject, oldNode);

			if (newObject == null) return;
			if (oldNode == null) return;
			// Only the plain object node, whose named id is empty, is handled; "pos" and "style"
			// nodes are skipped.
			if (oldNode.Parent.NamedNodeId != "") return;

			var oldPrjNode = oldNode.Parent.ContextParent;
			StoreyObjectNode newStoreyObject;

			using (var repoTransaction = McPrjNodeRepository.TryCreateFrom<StoreyObjectNode>(
				oldPrjNode, TransactionTypes.ReadWrite, out newStoreyObject))
			{
				if (repoTransaction != null)
				{
					var newStoreyObjectStyle = newStoreyObject.Style;

					// If the source storey object has no style, the moved entity is left as it is.
					if (newStoreyObjectStyle == null) return;

					var styledObject = new StyledObject(newObject.DbEntity, repoTransaction);

					styledObject.SetStyle(newStoreyObjectStyle);
				}
			}
		}

		/// <summary>
		/// Обновление примитива
		/// </summary>
		/// <param name="node">узел</param>
		/// <param name="dbObject">примитив</param>
		public override bool UpdateObject(McObjNode node, McDbObject dbObject)
		{
			// Style nodes are always processed; other nodes are skipped, with a return of true,
			// when the object has no project node.
			if (node.Parent.NamedNodeId != "style")
			{
				var prjNode = dbObject.ProjectNode;
				if (prjNode == null) return true;
			}

			var ownerNode = McPrjNodeRepository.CreateFrom(node.Parent.ContextParent) as ArchObjectNode;
			var nodeForSyncing = ownerNode as StoreyObjectNode;

			// When the owner is not a storey object, such as a position or style node, the storey
			// object is found through the entity's own project node instead.
			if (nodeForSyncing == null)
			{
				var nodeWithStoryObject = GetEntityPrjNode(node, dbObject);
				nodeForSyncing = McPrjNodeRepository.CreateFrom(nodeWithStoryObject) as StoreyObjectNode;
			}

			using (var repoTransaction = RepositoryTransaction.BeginWith(ownerNode, TransactionTypes.ReadWrite))
			{
				if (repoTransaction != null)
				{
					var style = ownerNode as StyleNode;
					// The first update from a style marks the object node's properties to be set
					// from the project, minus StyleNode.PrjNodeProperties. The flag is then
					// cleared so this happens once per style.
					if (style != null && style.NeedPropertiesSetup)
					{
						InitPrjSynchronizedObjNodeForFirstObject(node, true, StyleNode.PrjNodeProperties);
						style.NeedPropertiesSetup = false;
					}

					// A storey object that cannot join the transaction is treated as absent, which
					// changes how UpdateObjectCore filters.
					if (!repoTransaction.ActivateNode(nodeForSyncing))
					{
						nodeForSyncing = null;
					}

					UpdateObjectCore(ownerNode, nodeForSyncing, dbObject.Entity);
				}
			}
			return true;
		}

		public static void UpdateObjectCore(ArchObjectNode propertiesSourceNode, StoreyObjectNode storeyObjectNode, McEntity entity)
		{
			// проекция 3D объекта на 2D план и всякий другой объект без stories
			if (propertiesSourceNode is PositionNode && storeyObjectNode == null) return;

			var styleNode = propertiesSourceNode as StyleNode;
			if (styleNode != null)
			{
				Guid styleNodeId;
				// With a storey object, the style is applied only if that object was built from
				// this exact style; an empty StyleId or a different one stops the update. Without
				// a storey object, the style is applied.
				if (storeyObjectNode != null)
				{
					styleNodeId = storeyObjectNode.StyleId;
					if (styleNodeId == Guid.Empty)
					{
						// Если построенный объект не связан со стилем, ничего не делаем
						return;
					}

					if (styleNodeId != styleNode.Id)
					{
						// Если построенный объект инициализирован стилем отличным  стилем, не обновляемся
						return;
					}
				}

				var materialDbAdapter = entity as IMaterialLayersObject;

				if (materialDbAdapter != null)
				{
					// Material layers are rewritten from the style, and the entity is updated
					// before the generic property copy below.
					new MaterialLayersObjectAdapter().UpdateObjectFromStyle(styleNode, materialDbAdapter);
					entity.DbEntity.Update();
				}
			}

			if (propertiesSourceNode != null)
			{
				// If no adapter matches the entity type, the adapter is null and
				// UpdateEntityFromNode returns without changes.
				var prjAdapter = GetProjectAdapter(entity, storeyObjectNode);
				using (var archDbAdapter = new DbEntityArchAdapter(entity.DbEntity))
				{
					UpdateEntityFromNode(archDbAdapter, propertiesSourceNode, prjAdapter);
				}
			}
		}

		/// <summary>
		/// Обновление узла
		/// </summary>
		/// <param name="node">узел</param>
		/// <param name="obj">объект</param>
		/// <param name="firstObject">это первый объект в редакторе, на основании которого будет обновлен узел</param>
		public override bool UpdateNode(McObjNode node, McDbObject obj, bool firstObject)
		{
			var nodePointsToRepository = node.Parent.NamedNodeId;

			// As in UpdateObject, objects with no project node are skipped unless the node is a
			// style node.
			if (nodePointsToRepository != "style")
			{
				var objProjectNode = obj.ProjectNode;

				// это старый объект без привязки к рабочему набору
				if (objProjectNode == null)
				{
					return true;
				}
			}
			var mcEntity = obj.Entity;

			if (nodePointsToRepository == "style")
			{
				StyleNode styleNode;
				using (var repoTransaction = McPrjNodeRepository.TryCreateFrom<StyleNode>(node.Parent.ContextParent,
					TransactionTypes.ReadWrite, out styleNode))
				{
					if (repoTransaction != null)
					{
						using (var styledObject = new StyledObject(mcEntity.DbEntity, repoTransaction))
						{
							// An entity not initialized by this style is left alone. One that no
							// longer fits the style after editing loses its style link.
							if (!styledObject.IsInitializedByStyle(styleNode))
							{
								return true;
							}

							if (!styleNode.FitsStyle(new DbEntityArchAdapter(mcEntity.DbEntity)))
							{
								styledObject.RemoveStyle();
							}
						}
					}
				}

				return true;
			}

			var nodeForSynchronization = GetEntityPrjNode(node, obj);

			StoreyObjectNode storeyObjNode;
			using (var repoTransaction = McPrjNodeRepository.TryCreateFrom<StoreyObjectNode>(
				nodeForSynchronization, TransactionTypes.ReadWrite, out storeyObjNode))
			{
				if (repoTransaction != null)
				{
					// "pos" copies entity values into the position node; "" copies them into the
					// storey object itself. In both cases nothing is copied when the storey object
					// is initialized by object properties. Any other named id copies nothing but
					// still raises the notification below.
					switch (nodePointsToRepository)
					{
						// нужно обновить положение перемещенного объекта
						case "pos":
							if (storeyObjNode.IsInitializedByObjectProperties)
							{
								return true;
							}

							var posNode = McPrjNodeRepository.CreateFrom(node.Parent.ContextParent) as PositionNode;

							if (repoTransaction.ActivateNode(posNode))
							{
								using (var dbAdapter = new DbEntityArchAdapter(mcEntity.DbEntity))
								{
									UpdateNodeFromEntity(dbAdapter, posNode, GetProjectAdapter(mcEntity, storeyObjNode));
								}
							}
							break;
						case "":
							if (storeyObjNode.IsInitializedByObjectProperties)
							{
								return true;
							}

							using (var dbAdapter = new DbEntityArchAdapter(mcEntity.DbEntity))
							{
								UpdateNodeFromEntity(dbAdapter, storeyObjNode, GetProjectAdapter(mcEntity, storeyObjNode));
							}

							break;
					}

					ARRoot.App.OnUpdateNodeProperties(storeyObjNode);
					return true;
				}
			}

			// Returns false only when no transaction could be opened on the storey object.
			return false;
		}

		private static void InitPrjSynchronizedObjNodeForFirstObject(McObjNode objNode,
			bool syncWithAllAncestorNodesOfSameType, string[] ignoredProperties)
		{
			// Starts at the object node's grandparent and walks up through ancestors while their
			// node type matches the first one. When the flag is false, only that first node is
			// used.
			var prjNode = objNode.Parent.Parent;
			var prjNodeTypeName = prjNode.NodeType;

			do
			{
				var prjNodeProperies = prjNode.ObjectProperties.GetNames();

				foreach (var p in ignoredProperties)
				{
					prjNodeProperies.Remove(p);
				}

				SynchronizeObjNodePropertyWithPrjNodeProperty(objNode, prjNodeProperies, prjNodeTypeName);

				if (!syncWithAllAncestorNodesOfSameType)
				{
					break;
				}

				prjNode = prjNode.Parent;
			} while (prjNode != null && prjNode.NodeType == prjNodeTypeName);
		}

		private static void SynchronizeObjNodePropertyWithPrjNodeProperty(McObjNode objNode,
			IEnumerable<string> prjNodeProperties, string prjNodeType)
		{
			foreach (var pName in prjNodeProperties)
			{
				// The source key joins property name and node type, so property "Width" on node
				// type "T" is linked as "Width@T".
				objNode.SetPropertyMode(pName, McObjNode.PropertySyncType.InitFromPrj, $"{pName}@{prjNodeType}");
			}
		}

		private static McPrjNode GetEntityPrjNode(McObjNode node, McDbObject obj)
		{
			var namedNodePart = node.Parent.NamedNodeId;
			McPrjNode nodeSource = null;
			// "pos" and "style" nodes reach the storey object through the entity's own project
			// node; "" uses the node's own context parent. Any other id, or a missing project
			// node, gives null.
			switch (namedNodePart)
			{
				case "pos":
				case "style":
					McObjNode entityPrjNode = obj.ProjectNode;
					nodeSource = entityPrjNode?.Parent.ContextParent;
					break;
				case "":
					nodeSource = node.Parent.ContextParent;
					break;
			}

			return nodeSource;
		}

		public override ICollection<ContextMenuItem> GetContextMenu()
		{
			// Builds one top-level Architecture item with a single submenu entry bound to the
			// storey object occurrence command.
			var menu = new List<ContextMenuItem>();

			var basicArchMenuItem = new ContextMenuItem();

			basicArchMenuItem.DisplayName = Properties.Resources.ARArchitecture;

			var occurenceMenuItem = new ContextMenuItem(Properties.Resources.AROcurrence, 
				ArchInitializer.StoreyObjectOccurenceCommandName);

			basicArchMenuItem.SubMenu.Add(occurenceMenuItem);

			menu.Add(basicArchMenuItem);
			return menu;
		}

		public static void UpdateEntityFromNode(IDbEntity dbEntity,
			ArchObjectNode nodeValueSource, ArchNodeBaseProjectAdapter adapter)
		{
			if (dbEntity == null) return;
			if (adapter == null) return;
			if (nodeValueSource == null) return;

			var repository = nodeValueSource.NodeRepository;
			// The adapter decides which properties to copy and in what order; only values that
			// differ are written, so unchanged entity properties are not touched.
			var syncPropNames = adapter.GetPropertiesArrangedForSynchronization(nodeValueSource);

			foreach (var pName in syncPropNames)
			{
				var projectNodeValue = repository.GetObjProperty(pName);
				var entityValue = adapter.GetEntityProperty(dbEntity, pName);
				var valueIsDiffered = ValuesDiffer(projectNodeValue, entityValue);
				if (valueIsDiffered)
				{
					adapter.SetEntityProperty(dbEntity, pName, projectNodeValue);
				}
			}

			// After the generic copy, the adapter applies its type-specific update from the node.
			adapter.UpdateEntityFromProjectNode(dbEntity, nodeValueSource);
		}

		public virtual void UpdateNodeFromEntity(IDbEntity dbEntity, ArchObjectNode node, ArchNodeBaseProjectAdapter adapter)
		{
			if (dbEntity == null) return;
			if (adapter == null) return;
			if (node == null) return;

			var repository = node.NodeRepository;
			var props = node.GetObjPropertyNamesToSynchronizeFromEntityToNode().ToArray();

			foreach (var pName in props)
			{
				var prjNodeValue = repository.GetObjProperty(pName);
				var entityValue = adapter.GetEntityProperty(dbEntity, pName);
				var valueIsDiffered = ValuesDiffer(prjNodeValue, entityValue);
				// Null entity values are never written, so a property the entity does not report
				// keeps its node value.
				if (valueIsDiffered && entityValue != null)
				{
					repository.SetObjProperty(pName, entityValue);
				}
			}

			adapter.UpdateProjectNodeFromEntity(dbEntity, node);
		}

		private static bool ValuesDiffer(object value1, object value2)
		{
			// Exactly one null counts as a difference; two nulls fall through to Equals and count
			// as equal.
			if (value1 != null && value2 == null || value1 == null && value2 != null)
			{
				return true;
			}
			// A double compared with a non-double is reported as not differing. Doubles or floats
			// equal within Util.FEQ are also not differing; otherwise Equals decides.
			var modelDouble = value1 as double?;
			if (modelDouble != null)
			{
				var projectDouble = value2 as double?;
				if (projectDouble == null)
				{
					return false;
				}

				if (Util.FEQ(projectDouble.Value, modelDouble.Value))
				{
					return false;
				}
			}
			var modelFloat = value1 as float?;
			if (modelFloat != null)
			{
				var projectFloat = value2 as float?;
				if (projectFloat == null)
				{
					return false;
				}

				if (Util.FEQ(projectFloat.Value, modelFloat.Value))
				{
					return false;
				}
			}

			return !Equals(value1, value2);
		}
		public static ArchNodeBaseProjectAdapter GetProjectAdapter(McEntity entity, StoreyObjectNode node)
		{
			// Checks run in order and the first matching entity type wins. The node is cast with
			// as, so a node of another type gives an adapter built with null. Stairs get the base
			// adapter, and unlisted types get null.
			if (entity != null)
			{
				if (entity is McPTWall)
				{
					return new WallNodeProjectAdapter(node as WallNode);
				}
				if (entity is McPTWallObjectBase)
				{
					return new WallObjectNodeProjectAdapter(node as WallObjectNode);
				}
				if (entity is McPTColumn)
				{
					return new ColumnNodeProjectAdapter(node as ColumnNode);
				}
				if (entity is McRoom)
				{
					return new RoomNodeProjectAdapter(node as RoomNode);
				}
				if (entity is McFormat)
				{
					return new FormatProjectAdapter(node as StoreyPlanZoneNode);
				}
				if (entity is McSlab)
				{
					return new SlabNodeProjectAdapter(node as SlabNode);
				}
				if (entity is McRoof)
				{
					return new RoofNodeProjectAdapter(node as RoofNode);
				}
				if (entity is McAxisEntity)
				{
					return new AxisNodeProjectAdapter(node as AxisNode);
				}
				if (entity is McPTStair)
				{
					return new ArchNodeBaseProjectAdapter();
				}
				if (entity is McIfcEntity)
				{
					return new IfcEntityNodeProjectAdapter(node as IfcEntityNode);
				}
			}

			return null;
		}

		public static ArchNodeBaseProjectAdapter GetProjectAdapter(StoreyObjectCategory category)
		{
			// Adapters here are built without a node; doors and windows share the wall object
			// adapter, and other categories get null.
			if (category == StoreyObjectCategory.Wall)
			{
				return new WallNodeProjectAdapter(null);
			}
			if (category == StoreyObjectCategory.Door)
			{
				return new WallObjectNodeProjectAdapter(null);
			}
			if (category == StoreyObjectCategory.Window)
			{
				return new WallObjectNodeProjectAdapter(null);
			}
			if (category == StoreyObjectCategory.Column)
			{
				return new ColumnNodeProjectAdapter(null);
			}
			if (category == StoreyObjectCategory.Slab)
			{
				return new SlabNodeProjectAdapter(null);
			}
			if (category == StoreyObjectCategory.Roof)
			{
				return new RoofNodeProjectAdapter(null);
			}

			return null;
		}

		internal static bool NeedToUpdatePoint3D(Point3d oldValue, Point3d newValue)
		{
			// Points count as changed at a distance of 0.001 or more; points 0.0005 apart do not.
			return oldValue.DistanceTo(newValue) >= 1e-3;
		}

		internal static bool NeedToUpdateDegreeAngle(double oldValue, double newValue)
		{
			// The change threshold is 0.01 in whatever unit the two values share; 90.0 and 90.005
			// do not count as changed.
			var diffInRadians = Math.Abs(oldValue - newValue);
			return diffInRadians >= 1e-2;
		}
		/// <summary>
		/// Трансформация угла в градусах
		/// </summary>
		/// <param name="degreeAngle">угол в градусах</param>
		/// <param name="tfm">матрица</param>
		/// <returns>трансформированный угол в градусах</returns>
		internal static double TransformDegreeAngle(double degreeAngle, Matrix3d tfm)
		{
			//переводим угол в радианы
			var radianAngle = Util.A2R(degreeAngle);

			//трансформируем угол в радианах
			var transformedRadianAngle = TransformRadianAngle(radianAngle, tfm);

			//переводим трансформированный угол в градусы
			var transformedDegreeAngle = Util.R2A(transformedRadianAngle);

			return transformedDegreeAngle;
		}
		/// <summary>
		/// Трансформация угла в радианах
		/// </summary>
		/// <param name="radianAngle">угол в радианах</param>
		/// <param name="tfm">матрица</param>
		/// <returns>трансформированный угол в радианах</returns>
		internal static double TransformRadianAngle(double radianAngle, Matrix3d tfm)
		{
			//вектор в плоскости XY под углом radianAngle

			var vectorUnderAngle = new Vector3d(Math.Cos(radianAngle), Math.Sin(radianAngle), 0);

			var transformedVector = vectorUnderAngle.TransformBy(tfm);

			double transformedRadianAngle = Vector3d.XAxis.GetAngleTo(transformedVector, Vector3d.ZAxis);

			return transformedRadianAngle;
		}

		public static Matrix3d GetTfm(StoreyObjectNode node)
		{
			// The transform only shifts by the storey plan origin; with no node, it is identity.
			return node == null ?
				Matrix3d.Identity :
				Matrix3d.Displacement(node.StoreyPlan.Origin.GetAsVector());
		}

		public static string StoreObject(object obj)
		{
			var mcEntity = obj as McEntity;

			if (mcEntity != null)
			{
				// Entities use their own Base64 form, without the marker, and RestoreObject tells
				// the two forms apart by that marker.
				return mcEntity.SerializeToBase64String();
			}

			var serializedValue = new MemoryStream();

			var bFormatter = new BinaryFormatter();
			try
			{
				bFormatter.Serialize(serializedValue, obj);
			}
			catch (System.Runtime.Serialization.SerializationException)
			{
				// Objects that cannot be serialized give an empty string instead of an exception.
				return string.Empty;
			}

			// Shrinking capacity to the written length makes GetBuffer return exactly the
			// serialized bytes, without unused trailing buffer space.
			serializedValue.Capacity = Convert.ToInt32(serializedValue.Length);
			return CustomStreamMarker + Convert.ToBase64String(serializedValue.GetBuffer());
		}

		/// <summary>
		/// Prefix for BinaryFormatter payloads; RestoreObject removes its two characters before
		/// decoding.
		/// </summary>
		private static string CustomStreamMarker = "1;";
		public static T RestoreObject<T>(string buf) where T : class
		{
			if (buf == null)
			{
				return null;
			}

			if (buf.StartsWith(CustomStreamMarker))
			{
				var serialized = new MemoryStream(Convert.FromBase64String(buf.Substring(2)));

				var bFormatter = new BinaryFormatter();
				// The binder from FloorPlans controls how serialized types are mapped back when
				// reading.
				bFormatter.Binder = new FloorPlans.BimGeometryBinder();

				try
				{
					return bFormatter.Deserialize(serialized) as T;
				}
				catch (System.Runtime.Serialization.SerializationException)
				{
					// A failed deserialization gives null, and RestoreLoops then returns an empty
					// list.
					return null;
				}
			}
			else
			{
				var entity = McEntity.DeserializeNewFromBase64String(buf) as T;
				return entity;
			}
		}

		public static string StoreLoops(IEnumerable<LocationLoops> holedAreas)
		{
			if (holedAreas == null)
			{
				return string.Empty;
			}

			// Each area becomes a list whose first polyline is the external loop, followed by any
			// internal loops. RestoreLoops depends on this order.
			var holedPoly3dArray = new List<List<Polyline3d>>();

			foreach (var area in holedAreas)
			{
				var loopPoly3dList = new List<Polyline3d>();
				loopPoly3dList.Add(new Polyline3d(area.External));
				if (area.Internal != null)
				{
					loopPoly3dList.AddRange(area.Internal);
				}

				holedPoly3dArray.Add(loopPoly3dList);
			}

			var str = StoreObject(holedPoly3dArray);
			return str;
		}

		public static List<LocationLoops> RestoreLoops(string buf)
		{
			var holedPoly3dArray = RestoreObject<List<List<Polyline3d>>>(buf);
			if (holedPoly3dArray != null)
			{
				var holedAreas = new List<LocationLoops>();
				foreach (var loopsArr in holedPoly3dArray)
				{
					// The first polyline is taken as the external loop and removed, so the rest of
					// the restored list becomes the internal loops.
					var external = loopsArr[0];
					loopsArr.RemoveAt(0);
					holedAreas.Add(new LocationLoops(external, loopsArr));
				}

				return holedAreas;
			}
			else
			{
				return new List<LocationLoops>();
			}
		}
	}
}
