/*
 * Links architecture project nodes to drawing entities. It supplies dynamic properties, handles
 * user erasure and object transfer, and keeps property values in step in both directions between a
 * node's storage and its entity. UpdateObject pushes node data into the entity, and UpdateNode
 * pulls entity data back into the node. Both open a node-storage transaction first and skip the
 * work when none can be created. The actual property mapping is done by an ArchNodeBaseAdapter
 * chosen from the entity type, with ValuesDiffer deciding when a write is needed. Helpers also
 * turn objects and loop sets into strings and back, and copy material layers between styles and
 * entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Projects;
using Pelvira.Symbols;
using Pelvira.Architecture.Models;
using Pelvira.Architecture.Properties;
using Pelvira.Runtime;


namespace Pelvira.Architecture.Persistance
{
	/// <summary>
	/// Object adapter registered under this identifier for architecture objects. Dynamic properties
	/// live in _props, which Init fills, so Init must run before GetProperties or GetProperty,
	/// because the dictionary is only created there.
	/// </summary>
	[McImplementation("5BA0048F-05A5-42DB-BDF0-779AF3842FD4",
		"Architecture adapter",
		"Адаптер для объектов архитектуры")]
	class ArchitectureProjectAdapter : McObjectAdapter, IMcDynamicProperties
	{
		/// <summary>
		/// Put in front of the base64 text of BinaryFormatter output by StoreObject, and tested for
		/// by RestoreObject and ValuesDiffer. RestoreObject strips it with Substring(2), so the
		/// marker must stay exactly two characters long.
		/// </summary>
		static string CustomStreamMarker = "1;";

		/// <summary>
		/// Keyed by property name; emptied and refilled on every Init call.
		/// </summary>
		Dictionary<string, McDynamicProperty> _props;

		public ICollection<McDynamicProperty> GetProperties(out bool isExclusive)
		{
			isExclusive = true;
			// Dictionary.Values is a live view, so a caller keeping this collection sees the set
			// that a later Init call builds.
			return _props.Values;
		}

		public McDynamicProperty GetProperty(string name)
		{
			McDynamicProperty res;
			// An unknown name gives null rather than an exception.
			if (_props.TryGetValue(name, out res))
				return res;
			return null;
		}

		public override void Init(McDbObject dbObject, McObjNode objNode)
		{
            if (_props == null)
            {
                _props = new Dictionary<string, McDynamicProperty>();
            }
            // Cleared first, so properties of a previously initialised object never remain when
            // the new one cannot be opened.
            _props.Clear();
			ArchApp app = ARRoot.App;
			if (app == null)
				return;

			SyncedObjectNodeBase syncedObject;
			// The synced node is the context parent of the object node's container. A null
			// transaction means it could not be opened, and the object is left with no dynamic
			// properties.
			using (var tr = McPrjNodeStorage.TryCreateFrom(objNode.Parent.ContextParent, TransactionTypes.Read, out syncedObject))
			{
				if (tr == null)
					return;
				InitCore(dbObject, syncedObject, app);
			}
		}

        private void InitCore(McDbObject dbObject, SyncedObjectNodeBase syncedObject, ArchApp app)
        {
			var dynProps = CreateDynamicProperties(syncedObject, app);
			foreach (var dynProp in dynProps)
			{
				// Indexer assignment, so a repeated name replaces the earlier property instead of
				// throwing.
				_props[dynProp.Name] = dynProp;
			}
		}

		/// <summary>
		/// Axis nodes get no properties, and non-product nodes get an empty list. A product always
		/// gets the floor-plan and level properties, plus the style property only when its
		/// StyleCategory is not None.
		/// </summary>
		public static IEnumerable<ArchNodeMcDynamicProperty> CreateDynamicProperties(SyncedObjectNodeBase syncedObject, ArchApp app)
		{
			if (syncedObject is AxisNode)
			{
				return Enumerable.Empty<ArchNodeMcDynamicProperty>();
			}

			var res = new List<ArchNodeMcDynamicProperty>();

			var product = syncedObject as ProductNodeBase;
			if (product != null)
			{
				res.Add(new OriginalFloorPlanProperty(product));

				if (product.StyleCategory != StyleCategory.None)
				{
					res.Add(new CurrentStyleProperty(product));
				}

				res.Add(new ProductLevelProperty(product, app.LevelFormatter));
			}

			return res;
		}

		/// <summary>
		/// Acts only when all three hold: the user erased the node, it is an insertion node, and
		/// this is the call made before erasure. Only then is the matching product erased inside a
		/// read-write transaction.
		/// </summary>
		public override void Erase(McBasePrjNode node, bool byUser, bool before)
		{
			if (!byUser)
				return;

			var objNode = node as McInsertionNode;
			if (objNode == null)
				return;

			if (!before)
				return;

			//Architecture Application Object who has been erased is a product
			ProductNodeBase product;
			using (var tr = McPrjNodeStorage.TryCreateFrom(objNode.ContextParent, TransactionTypes.ReadWrite, out product))
			{
				if (tr == null)
					return;
				EraseCore(product);
			}
		}

		public static void EraseCore(SyncedObjectNodeBase syncedObject)
		{
            syncedObject.Erase();
		}

		/// <summary>
		/// When an entity is replaced by a new one, copies the old product's style onto the new
		/// entity. This happens only for the main container (empty NamedNodeId) and only when the
		/// old node's document is the active one.
		/// </summary>
		public override void ObjectTransfered(McEntity newObject, McObjNode oldNode)
		{
			base.ObjectTransfered(newObject, oldNode);
			if (newObject == null || oldNode == null)
				return;

			var oldContainerNode = oldNode.Parent;
			if (oldContainerNode.NamedNodeId != "")
				return;

			var oldDb = oldContainerNode.GetDocument(false, true);
			var activeDb = McDocument.ActiveDocument;
			// A missing document counts as McObjectId.Null. So with no old document and no active
			// document, the two sides match and processing continues.
			if ((oldDb != null ? oldDb.ID : McObjectId.Null) != (activeDb != null ? activeDb.ID : McObjectId.Null))
			    return;

			var objNode = oldContainerNode.ContextParent;
            ProductNodeBase oldProduct;
			using (var tr = McPrjNodeStorage.TryCreateFrom(objNode, TransactionTypes.ReadWrite, out oldProduct))
			{
				if (tr == null)
					return;

				var prevStyle = oldProduct.Style;
				if (prevStyle == null)
					return;
				// The new entity is wrapped in the same transaction, so the style is applied under
				// the lock already held on the old product.
				StyledObject newProduct = new StyledObject(newObject.DbEntity, tr);
				newProduct.SetStyle(prevStyle);
			}
		}

		/// <summary>
		/// Node-to-entity direction. It always returns true and does nothing unless the container
		/// is "style" or the object has a project node.
		/// </summary>
		public override bool UpdateObject(McObjNode node, McDbObject dbObject)
		{
		    if (node.Parent.NamedNodeId != "style" && dbObject.ProjectNode == null)
		        return true;

			var syncedObject = McPrjNodeStorage.CreateFrom(node.Parent.ContextParent) as SyncedObjectNodeBase;

            // The synced node may be a position or style node rather than a product. In that case
            // the product is located through GetEntityPrjNode instead.
            var product = syncedObject as ProductNodeBase;
			if (product == null)
			{
				McPrjNode prjNode = GetEntityPrjNode(node, dbObject);
                product = McPrjNodeStorage.CreateFrom(prjNode) as ProductNodeBase;
			}

		    using (var tr = NodeStorageTransaction.BeginWith(syncedObject, TransactionTypes.ReadWrite))
		    {
		        if (tr == null)
					return true;
				var style = syncedObject as StyleNode;
				// A style needing setup has its object-node properties bound to the project node
				// once; the flag is cleared so later updates skip this.
				if (style != null && style.NeedPropertiesSetup)
				{
					InitPrjSynchronizedObjNodeForFirstObject(node, true, StyleNode.PrjNodeProperties);
					style.NeedPropertiesSetup = false;
				}

				//In case when object is styled glass and style was removed then ActivateNode returns false
				if (!tr.ActivateNode(product))
                    product = null;

		        // Entities without a DbEntity are left untouched, though the transaction is still
		        // disposed.
		        var dbEntity = dbObject.Entity.DbEntity;
		        if (dbEntity != null)
		            UpdateObjectCore(syncedObject, product, dbEntity);
		    }

            return true;
		}

        /// <summary>
        /// A position node without a product stops at once. A style node is applied only when the
        /// product has a non-empty StyleId equal to the style's Id, or when there is no product.
        /// Then every non-null node is synchronised through the adapter chosen for the entity type.
        /// </summary>
        public static void UpdateObjectCore(SyncedObjectNodeBase syncedObject, ProductNodeBase product, McDbEntity dbEntity)
        {
			if (syncedObject is PositionNode && product == null)
            {
                return;
            }

            McEntity entity = dbEntity.Entity;

			StyleNode style = syncedObject as StyleNode;
            if (style != null)
			{
				if (product != null)
				{
					Guid styleId = product.StyleId;
					if (styleId == Guid.Empty)
						return;

					if (styleId != style.Id)
						return;
				}

				IMaterialLayersObject materialObject = entity as IMaterialLayersObject;
                if (materialObject != null)
				{
					MaterialLayersObjectAdapter adapter = new MaterialLayersObjectAdapter();
					adapter.UpdateObjectFromStyle(style, materialObject);
					// Update is called after replacing the materials so the entity reflects the
					// new layers.
					entity.DbEntity.Update();
				}
			}


            if (syncedObject != null)
			{
				ArchNodeBaseAdapter adapter = GetProductNodeAdapter(entity, product);
				UpdateEntityFromNode(dbEntity, syncedObject, adapter);
			}
		}

        /// <summary>
        /// Entity-to-node direction. It returns false only when no read-write transaction can be
        /// created for the product; all other paths return true.
        /// </summary>
        public override bool UpdateNode(McObjNode node, McDbObject obj, bool isFirstObject)
		{
            var containerNodeId = node.Parent.NamedNodeId;
		    if (containerNodeId != "style" && obj.ProjectNode == null)
		        return true;

            var entity = obj.Entity;
			McDbEntity dbEntity = entity.DbEntity;

            if (containerNodeId == "style")
            {
                StyleNode style;
                // For the "style" container the only action is detaching the style when an entity
                // that was set up by this style no longer fits it.
                using (var tr = McPrjNodeStorage.TryCreateFrom(node.Parent.ContextParent, TransactionTypes.ReadWrite, out style))
                {
                    if (tr == null)
						return true;

                    using (StyledObject styledObject = new StyledObject(dbEntity, tr))
                    {
                        if (!styledObject.IsInitializedByStyle(style))
                            return true;

                        if (!style.FitsStyle(dbEntity))
                            styledObject.RemoveStyle();
                    }
                }
                return true;
            }
			McPrjNode prjNode = GetEntityPrjNode(node, obj);

			ProductNodeBase product;
            // Disposed in the finally block, so every early return inside the try also releases
            // the transaction.
            var tr2 = McPrjNodeStorage.TryCreateFrom(prjNode, TransactionTypes.ReadWrite, out product);
            try
            {
                if (tr2 == null)
                    return false;
                switch (containerNodeId)
                {
                    case "pos":
                        {
                            // A product initialised by object properties is never overwritten from
                            // its entity here.
                            if (product.IsInitializedByObjectProperties)
                                return true;

                            PositionNode positionNode = McPrjNodeStorage.CreateFrom(node.Parent.ContextParent) as PositionNode;
                            // The position node must join the same transaction; if activation
                            // fails, nothing is copied.
                            if (tr2.ActivateNode(positionNode))
                                UpdateNodeFromEntity(dbEntity, positionNode, GetProductNodeAdapter(entity, product), product);
                        }
                        break;

                    case "":
                        {
                            if (product.IsInitializedByObjectProperties)
                                return true;
                            UpdateNodeFromEntity(dbEntity, product, GetProductNodeAdapter(entity, product), product);
                        }
                        break;
                }
                // Runs for every container id that reaches the switch, including ids with no
                // matching case.
                ARRoot.App.OnUpdateNodeProperties(product);
                return true;
            }
            finally
            {
                if (tr2 != null) tr2.Dispose();
            }
        }

        /// <summary>
        /// Starts at the object node's grandparent and binds each of its object properties, minus
        /// the ignored ones, as custom "name@type" links. For example, property width on node type
        /// T becomes "width@T". With the flag set, it repeats for each ancestor of the same node
        /// type, stopping at the first ancestor of a different type or at the root.
        /// </summary>
        static void InitPrjSynchronizedObjNodeForFirstObject(McObjNode objNode, bool bSyncWithAllAncestorNodesOfSameType, string[] ignoredProperties)
        {
            McPrjNode prjNode = objNode.Parent.Parent;
            string nodeType = prjNode.NodeType;
            do
            {

                List<string> props = prjNode.ObjectProperties.GetNames();
                foreach (string ignored in ignoredProperties)
                {
                    props.Remove(ignored);
                }

                SynchronizeObjNodePropertyWithPrjNodeProperty(objNode, props, nodeType);
                if (!bSyncWithAllAncestorNodesOfSameType)
                    return;

                prjNode = prjNode.Parent;
            }
            while (prjNode != null && prjNode.NodeType == nodeType);
        }

        static void SynchronizeObjNodePropertyWithPrjNodeProperty(McObjNode objNode, IEnumerable<string> prjNodeProperties, string prjNodeType)
        {
            foreach (string prop in prjNodeProperties)
            {
                objNode.SetPropertyMode(prop, McObjNode.PropertySyncType.GetCustom, string.Format("{0}@{1}", prop, prjNodeType));
            }
        }

        /// <summary>
        /// For "pos" and "style" the node is reached from the object's own project node; without
        /// one the result is null. For the main container it is the container's context parent, and
        /// any other id gives null.
        /// </summary>
        static McPrjNode GetEntityPrjNode(McObjNode node, McDbObject obj)
        {
            var containerNodeId = node.Parent.NamedNodeId;

            McPrjNode prjNode = null;
            switch (containerNodeId)
            {
                case "pos":
                case "style":
                    prjNode = obj.ProjectNode != null ? obj.ProjectNode.Parent.ContextParent : null;
                    break;

                case "":
                    prjNode = node.Parent.ContextParent;
                    break;
            }
            return prjNode;
        }

        /// <summary>
        /// Builds one Architecture item whose only submenu entry runs the floor-plan occurrence
        /// command.
        /// </summary>
        public override ICollection<ContextMenuItem> GetContextMenu()
        {
			List<ContextMenuItem> Menu = new List<ContextMenuItem>();

			ContextMenuItem ArchMenu = new ContextMenuItem();
			ArchMenu.DisplayName = Resources.ARArchitecture;

			ContextMenuItem OccurenceMenuItem = new ContextMenuItem(Resources.AROcurrence, ArchInitializer.CommandNames.FloorPlanOccurence);
			ArchMenu.SubMenu.Add(OccurenceMenuItem);

			Menu.Add(ArchMenu);

			return Menu;
		}

        /// <summary>
        /// Any null argument makes this a no-op. Properties are visited in the order the adapter
        /// arranges, and an entity value is written only when ValuesDiffer reports a change, so a
        /// null node value can overwrite it. The adapter's own hook runs last.
        /// </summary>
        public static void UpdateEntityFromNode(McDbEntity dbEntity, SyncedObjectNodeBase syncedObject, ArchNodeBaseAdapter adapter)
        {
            if (dbEntity == null)
                return;

            if (adapter == null)
				return;

            if (syncedObject == null)
				return;

			INodeStorage nodeStorage = syncedObject.NodeStorage;

            var propertiesById = adapter.GetPropertiesArrangedForSynchronization(syncedObject);

            foreach (var propertyName in propertiesById)
            {
                object nodeValue = nodeStorage.GetObjProperty(propertyName);

                object entityValue = adapter.GetEntityProperty(dbEntity, propertyName);
                if (ValuesDiffer(nodeValue, entityValue))
				{
                    adapter.SetEntityProperty(dbEntity, propertyName, nodeValue);
				}
			}
			adapter.UpdateEntityFromProjectNode(dbEntity, syncedObject);
		}


        /// <summary>
        /// Only the names the node declares for entity-to-node sync are read. A null entity value
        /// is never written into the node. Each write notifies the product, so product must be
        /// non-null whenever a value changes.
        /// </summary>
        public virtual void UpdateNodeFromEntity(McDbEntity dbEntity, SyncedObjectNodeBase syncedObject, ArchNodeBaseAdapter adapter, ProductNodeBase product)
        {
            if (dbEntity == null)
                return;

            if (adapter == null)
				return;

            if (syncedObject == null)
				return;

			INodeStorage nodeStorage = syncedObject.NodeStorage;

			var arrayOfPropertyNames = syncedObject.GetSyncedPropertyNamesToSynchronizeFromEntityToNode().ToArray();

            foreach (var propertyName in arrayOfPropertyNames)
            {
                object nodeValue = nodeStorage.GetObjProperty(propertyName);

                object entityValue = adapter.GetEntityProperty(dbEntity, propertyName);
                if (ValuesDiffer(nodeValue, entityValue) && entityValue != null)
				{
                    nodeStorage.SetObjProperty(propertyName, entityValue);
                    product.OnPersistedPropertyChanged(propertyName);
				}
			}
			adapter.UpdateProjectNodeFromEntity(dbEntity, syncedObject);
		}
		/// <summary>
		/// Null against non-null differs. An int and an enum compare by integer, so 2 and an enum
		/// member with value 2 do not differ. A double or float value compared with a non-number,
		/// or with a number FEQ calls equal, counts as unchanged.
		/// </summary>
		static bool ValuesDiffer(object value1, object value2)
		{
			if (value1 == null && value2 != null)
				return true;
			if (value1 != null && value2 == null)
				return true;
			if (value1 is int && value2 is Enum)
			{
				int val1 = (int)value1;
				int val2 = Convert.ToInt32((Enum)value2);
				return val1 != val2;
			}
			else
				if (value1 is Enum && value2 is int)
				{
					int val1 = Convert.ToInt32((Enum)value1);
					int val2 = (int)value2;
					return val1 != val2;
				}
			if (value1 is double?)
			{
				double? val1 = (double?)value1;
				double? val2 = value2 as double?;
				if (!val2.HasValue)
					return false;
				if (Util.FEQ(val2.Value, val1.Value))
					return false;
			}
			if (value1 is float?)
			{
				float? val1 = (float?)value1;
				float? val2 = value2 as float?;
				if (!val2.HasValue)
					return false;
				if (Util.FEQ(val2.Value, val1.Value))
					return false;
			}
			// Equal strings match. Unequal strings differ unless both carry the marker; in that
			// case they are decoded into loop sets and compared by count and then pair by pair
			// with IsEqualTo.
			if (value1 is string)
			{
				string val1 = (string)value1;
				string val2 = value2 as string;
				if (val2 == null)
					return true;
				if (String.Equals(val1, val2))
					return false;

				bool bCustomStored = val1.StartsWith(CustomStreamMarker) && val2.StartsWith(CustomStreamMarker);
				if (!bCustomStored)
					return true;

				List<LocationLoops> croppingLoops1 = RestoreLoops(val1);
				List<LocationLoops> croppingLoops2 = RestoreLoops(val2);

				if (croppingLoops1.Count != croppingLoops2.Count)
					return true;

				for (int i = 0; i < croppingLoops1.Count; i++)
				{
					var loop1 = croppingLoops1[i];
					var loop2 = croppingLoops2[i];
					if (loop1 == null && loop2 == null)
						continue;
					if (loop1 == null)
						return true;
					if (!loop1.IsEqualTo(loop2))
						return true;
				}

				return false;
			}
			// Everything not handled above falls back to McObject.Equals.
			return !McObject.Equals(value1, value2);
		}

        /// <summary>
        /// Type tests run in the order written, and the first match wins. The product is cast with
        /// as, so a product of another type yields an adapter with a null owner. Stairs get the
        /// plain base adapter; a null or unrecognised entity gives null.
        /// </summary>
        public static ArchNodeBaseAdapter GetProductNodeAdapter(McEntity entity, ProductNodeBase product)
        {
            if (entity != null)
                if (entity is McPTWall)
                    return new WallNodeAdapter(product as WallNode);
                else
                    if (entity is McPTWallObjectBase)
                        return new WallObjectNodeAdapter(product as WallObjectNode);
                    else
                        if (entity is McPTColumn)
                            return new ColumnNodeAdapter(product as ColumnNode);
                        else
                            if (entity is McRoom)
                                return new RoomNodeAdapter(product as RoomNode);
                            else
                                if (entity is McFormat)
                                    return new FormatAdapter(product as FloorBorderNode);
                                else
                                    if (entity is McSlab)
                                        return new SlabNodeAdapter(product as SlabNode);
                                    else
                                        if (entity is McRoof)
                                            return new RoofNodeAdapter(product as RoofNode);
                                        else
                                            if (entity is McAxisEntity)
                                                return new AxisNodeAdapter(product as AxisNode);
                                            else
                                                if (entity is McPTStair)
                                                    return new ArchNodeBaseAdapter();

                                                else
                                                if (entity is Pelvira.Ifc.IfcViewer.McIfcEntity)
                                                    return new IfcEntityNodeAdapter(product as IfcEntityNode);

            return null;
        }

		/// <summary>
		/// Every adapter here has no owner product. Doors and windows share the wall-object
		/// adapter, and categories not listed give null.
		/// </summary>
		public static ArchNodeBaseAdapter GetProductNodeAdapter(StyleCategory category)
		{
			if (category == StyleCategory.Wall)
                return new WallNodeAdapter(null);

			if (category == StyleCategory.Door)
                return new WallObjectNodeAdapter(null);

			if (category == StyleCategory.Window)
                return new WallObjectNodeAdapter(null);

			if (category == StyleCategory.Column)
                return new ColumnNodeAdapter(null);

			if (category == StyleCategory.Slab)
                return new SlabNodeAdapter(null);

			if (category == StyleCategory.Roof)
                return new RoofNodeAdapter(null);

			return null;
		}

        /// <summary>
        /// Converts with Util.AtoR, transforms through TransformRadianAngle, and converts back with
        /// Util.RtoA.
        /// </summary>
        internal static double TransformDegreeAngle(double degreeAngle, Matrix3d tfm)
        {
            double radianAngle = Util.AtoR(degreeAngle);
            double resRadAngle = TransformRadianAngle(radianAngle, tfm);
            return Util.RtoA(resRadAngle);
        }

        /// <summary>
        /// Builds a unit direction in the XY plane, transforms it, and measures its angle from the
        /// X axis about Z. For example, angle 0 under a 90-degree rotation about Z gives π/2.
        /// </summary>
        internal static double TransformRadianAngle(double radianAngle, Matrix3d tfm)
        {
            var dir = new Vector3d(Math.Cos(radianAngle), Math.Sin(radianAngle), 0);
            dir = dir.TransformBy(tfm);
            var resRadAngle = Vector3d.XAxis.GetAngleTo(dir, Vector3d.ZAxis);
            return resRadAngle;
        }

        /// <summary>
        /// A pure displacement by the floor plan's origin; a null product gives the identity.
        /// Adapters use it to move between floor-plan and drawing coordinates.
        /// </summary>
        public static Matrix3d GetTfm(ProductNodeBase product)
        {
			if (product == null)
				return Matrix3d.Identity;

            return Matrix3d.Displacement(product.FloorPlan.Origin.GetAsVector());
        }

		/// <summary>
		/// Entities use their own base64 form without the marker. Any other object is
		/// binary-serialised and prefixed with the marker, and a SerializationException gives an
		/// empty string.
		/// </summary>
		public static string StoreObject(object obj)
		{
			McEntity entity = obj as McEntity;
			if (entity != null)
				return entity.SerializeToBase64String();

			MemoryStream mem = new MemoryStream();
			BinaryFormatter bf = new BinaryFormatter();
			try
			{
				bf.Serialize(mem, obj);
			}
			catch (System.Runtime.Serialization.SerializationException)
			{
				return String.Empty;
			}
			// Shrinking Capacity to Length makes GetBuffer return only the written bytes rather
			// than the unused tail of the internal buffer.
			mem.Capacity = (int)mem.Length;
			return CustomStreamMarker + Convert.ToBase64String(mem.GetBuffer());
		}

		/// <summary>
		/// Null gives null. Marked text is base64-decoded after the two marker characters and
		/// deserialised through BimGeometryBinder; a SerializationException or a different result
		/// type gives null. Any other text is read as an entity.
		/// </summary>
		public static T RestoreObject<T>(string buf)
			where T : class
		{
			if (buf == null)
				return null;

			if (buf.StartsWith(CustomStreamMarker))
			{
				MemoryStream mem = new MemoryStream(Convert.FromBase64String(buf.Substring(2)));
				BinaryFormatter bf = new BinaryFormatter();
				bf.Binder = new FloorPlans.BimGeometryBinder();
				try
				{
					return bf.Deserialize(mem) as T;
				}
				catch (System.Runtime.Serialization.SerializationException)
				{
					return null;
				}
			}

			return McEntity.DeserializeNewFromBase64String(buf) as T;
		}

		/// <summary>
		/// Each loop set becomes one list with the external polyline first, followed by the
		/// internal ones. RestoreLoops depends on that order. A null input gives an empty string.
		/// </summary>
		public static string StoreLoops(IEnumerable<LocationLoops> holedAreas)
		{
			if (holedAreas == null)
				return String.Empty;

			List<List<Polyline3d>> loopPolys = new List<List<Polyline3d>>();
			foreach (var loop in holedAreas)
			{
				var loops = new List<Polyline3d>();
				loops.Add(new Polyline3d(loop.External));
				if (loop.Internal != null)
					loops.AddRange(loop.Internal);

                loopPolys.Add(loops);
            }

			return StoreObject(loopPolys);
		}

		/// <summary>
		/// Index 0 of each list is taken as the external loop and the remaining entries as internal
		/// loops. When restoring fails, an empty list is returned, so ValuesDiffer can still
		/// compare counts.
		/// </summary>
		public static List<LocationLoops> RestoreLoops(string buf)
		{
            List<List<Polyline3d>> loopPolys = RestoreObject<List<List<Polyline3d>>>(buf);

            if (loopPolys != null)
			{
				var res = new List<LocationLoops>();
				foreach (var loopPoly in loopPolys)
				{
					Polyline3d poly = loopPoly[0];
					loopPoly.RemoveAt(0);
					res.Add(new LocationLoops(poly, loopPoly));
				}
				return res;
			}

			return new List<LocationLoops>();
		}

	}

	/// <summary>
	/// Copies material layers between a style, a source entity and a target entity. A style
	/// property named material_layers_id means the style supplies the layers.
	/// </summary>
	class MaterialLayersObjectAdapter
	{
		/// <summary>
		/// A style with material_layers_id sets the entity's materials from the collection node it
		/// holds, or to null when that value is null. A non-collection value makes the direct cast
		/// throw. It returns true on every path.
		/// </summary>
		public bool UpdateObjectFromStyle(StyleNode style, IMaterialLayersObject materialEntity)
		{
			if (style == null)
				return true;

			if (materialEntity == null)
				return true;

			if (style.StyleProperties.Has("material_layers_id"))
			{
				var prop = style.StyleProperties.GetProperty("material_layers_id");
				if (prop != null)
				{
                    IMaterialLayerCollectionNode materials = (IMaterialLayerCollectionNode)prop.GetValue();
                    materialEntity.Materials = materials != null ? materials.Materials : null;
                }
			}

			return true;
		}

		/// <summary>
		/// With no style, or a style without material_layers_id, the source materials are copied. A
		/// style that has them clears the target to null instead. Note that the argument order is
		/// target before source here, the reverse of UpdateObjectFromCommonNode.
		/// </summary>
		internal void UpdateMainNode(StyleNode style, IMaterialLayersObject updatedMaterialEntity, IMaterialLayersObject sourceMaterialEntity)
		{
			if (updatedMaterialEntity == null)
				return;

			if (sourceMaterialEntity == null)
				return;

			if (style != null)
			{
				if (style.StyleProperties.Has("material_layers_id"))
				{
					updatedMaterialEntity.Materials = null;
					return;
				}
			}
			else
			{
				updatedMaterialEntity.Materials = sourceMaterialEntity.Materials;
				return;
			}

			updatedMaterialEntity.Materials = sourceMaterialEntity.Materials;
		}

        /// <summary>
        /// Copies the source materials unless the style supplies layers, in which case the target
        /// is left as it is.
        /// </summary>
        public void UpdateObjectFromCommonNode(StyleNode style, IMaterialLayersObject sourceMaterialEntity, IMaterialLayersObject updatedMaterialEntity)
		{
			if (updatedMaterialEntity == null)
				return;

			if (sourceMaterialEntity == null)
				return;

			if (style == null || !style.StyleProperties.Has("material_layers_id"))
			{
				updatedMaterialEntity.Materials = sourceMaterialEntity.Materials;
			}
		}
	}

	/// <summary>
	/// Default mapping where each node property name is read and written directly in the entity's
	/// ObjectProperties. Synchronisation order is the node storage's property order, and the node
	/// update hooks do nothing.
	/// </summary>
	class ArchNodeBaseAdapter
	{
        public virtual void SetEntityProperty(McDbEntity dbEntity, string propertyName, object nodeValue)
		{
			dbEntity.ObjectProperties[propertyName] = nodeValue;
		}

        public virtual object GetEntityProperty(McDbEntity dbEntity, string propertyName)
		{
			// A property the entity lacks reads as null, which ValuesDiffer then treats as
			// differing from any non-null node value.
			return dbEntity.ObjectProperties.GetValueEx<object>(propertyName, null);
		}

		public virtual void UpdateEntityFromProjectNode(McDbEntity dbEntity, ArchNodeBase node)
		{}

		public virtual void UpdateProjectNodeFromEntity(McDbEntity dbEntity, ArchNodeBase node)
		{}

		public virtual List<string> GetPropertiesArrangedForSynchronization(ArchNodeBase propertySource)
		{
            return propertySource.NodeStorage.GetObjPropertyNames().ToList();
        }

		/// <summary>
		/// Succeeds on a direct type match, or when the target is an enum and the value is boxed as
		/// that enum's underlying type, for example an int for an int-based enum. Otherwise it
		/// gives default and false.
		/// </summary>
		protected bool TryCastValue<TTargetType>(object value, out TTargetType typedValue)
		{
			if (value is TTargetType)
			{
				typedValue = (TTargetType)value;
				return true;
			}

			var targetType = typeof(TTargetType);
			if (targetType.IsEnum && value != null && Enum.GetUnderlyingType(targetType) == value.GetType())
			{
				typedValue = (TTargetType)value;
				return true;
			}

			typedValue = default(TTargetType);
			return false;
		}
	}

	/// <summary>
	/// Keeps the owner product, which may be null. The sealed overrides first try the type-specific
	/// hooks and fall back to ObjectProperties only when a hook returns false.
	/// </summary>
	abstract class ProductNodeAdapterBase
		: ArchNodeBaseAdapter
	{
		protected ProductNodeBase _OwnerProduct;
		protected ProductNodeAdapterBase(ProductNodeBase product)
		{
			_OwnerProduct = product;
		}

        protected Matrix3d GetTfm()
        {
        	return ArchitectureProjectAdapter.GetTfm(_OwnerProduct);
        }

		public sealed override object GetEntityProperty(McDbEntity dbEntity, string propertyName)
		{
			object objPropValue;
			if (GetObjectProperty(dbEntity.Entity, propertyName, out objPropValue))
				return objPropValue;

			return base.GetEntityProperty(dbEntity, propertyName);
		}

        public sealed override void SetEntityProperty(McDbEntity dbEntity, string propertyName, object nodeValue)
		{
			if (SetObjectProperty(dbEntity.Entity, propertyName, nodeValue))
				return;

			base.SetEntityProperty(dbEntity, propertyName, nodeValue);
		}

        public sealed override void UpdateProjectNodeFromEntity(McDbEntity dbEntity, ArchNodeBase node)
		{
			base.UpdateProjectNodeFromEntity(dbEntity, node);

			// The derived hook runs only for product nodes; other node kinds get just the base
			// behaviour.
			ProductNodeBase product = node as ProductNodeBase;
			if (product != null)
				this.UpdateProjectNodeFromEntityCore(dbEntity.Entity, product);
		}

		protected virtual bool SetObjectProperty(McEntity entity, string propertyName, object nodeValue)
		{
			return false;
		}

		protected virtual bool GetObjectProperty(McEntity entity, string propertyName, out object objectValue)
		{
			objectValue = null;
			return false;
		}

		protected virtual void UpdateProjectNodeFromEntityCore(McEntity entity, ProductNodeBase product)
		{}
	}

	/// <summary>
	/// Maps the "tfm" property of IFC entities. The node stores the matrix in floor-plan
	/// coordinates, and the entity holds it displaced by the product's floor-plan origin.
	/// </summary>
	class IfcEntityNodeAdapter : ProductNodeAdapterBase
	{
		public IfcEntityNodeAdapter(IfcEntityNode node) : base(node)
		{}

		protected override bool SetObjectProperty(McEntity entity, string propertyName, object nodeValue)
		{
			var ifc = entity as Pelvira.Ifc.IfcViewer.IMcIfcEntity;
			if (ifc != null)
			{
				switch (propertyName)
				{
					case "tfm":
						if (nodeValue is List<double>)
						{
							var vals = (List<double>)nodeValue;
							var tfm = new Matrix3d(vals.ToArray());
                            // Pre-multiplying by the displacement moves node coordinates into
                            // drawing space. It returns true even when the value is not a
                            // List<double>, so such a value is dropped rather than written to
                            // ObjectProperties.
                            ifc.TransformationMatrix = tfm.PreMultiplyBy(GetTfm());
                        }
                        return true;
				}
			}

			return base.SetObjectProperty(entity, propertyName, nodeValue);
		}

		protected override bool GetObjectProperty(McEntity entity, string propertyName, out object objectValue)
		{
			objectValue = null;
			var ifc = entity as Pelvira.Ifc.IfcViewer.IMcIfcEntity;
			if (ifc != null)
			{
				switch (propertyName)
				{
					case "tfm":
						{
                            var val = ifc.TransformationMatrix;
                            // The inverse displacement undoes what SetObjectProperty applied. The
                            // result is returned as an array, not a List<double>.
                            var tfm = val.PreMultiplyBy(GetTfm().Inverse());
                            objectValue = tfm.ToArray();
							return true;
						}
				}
			}
			return base.GetObjectProperty(entity, propertyName, out objectValue);
		}
	}
}
