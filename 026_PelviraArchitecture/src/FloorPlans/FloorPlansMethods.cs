/*
 * Imports a user-chosen IFC file into the active drawing as native plan objects, with one drawing
 * format per storey. IfcImportPlans runs the whole flow. It imports the file through the BIM
 * access and gathers each storey's descendant nodes into a FloorPlan with a combined bounding box.
 * It then stacks one format per storey downward along Y and rebuilds each node as a wall, wall
 * object, slab, column or room, writing its stored properties through SetObjectProperty with a
 * displacement that centres the storey in its format. Converted raw IFC objects are erased at the
 * end, while unknown or unconvertible ones are moved by the same displacement and kept.
 */
namespace Pelvira.Architecture.FloorPlans
{
    #region

    using Microsoft.Win32;

    using Renlelia.Types.Generics;

    using Pelvira.Architecture.DynamicProperties;
    using Pelvira.Architecture.Tools;
    using Pelvira.BimAccess;
    using Pelvira.DatabaseServices;
    using Pelvira.Geometry;
    using Pelvira.Symbols;

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;

    #endregion

    /// <summary>
    /// methods for importing floor plans
    /// </summary>
    public static class FloorPlansMethods
    {
        #region Public methods

        /// <summary>
        /// A command for import .ifc file into DWG
        /// </summary>
        public static void IfcImportPlans()
        {
            // Every step below needs the BIM access, an active document and a chosen file, so a
            // missing one ends the command silently before anything is imported or drawn.
            var access = McDynamicBimAccess.GetAccess();
            if (access == null)
            {
                return;
            }

            var doc = McDocumentsManager.GetActiveDoc();
            if (doc == null)
            {
                return;
            }

            // An empty string here means the dialog was cancelled, and the next check turns that
            // into an early return.
            var ifcFileName = GetIfcFileNameByOpenFileDialog();
            if (string.IsNullOrEmpty(ifcFileName))
            {
                return;
            }

            // When the access reports a flag for this file and the flag is false, RemoveIFC is
            // called before the import. When no flag is reported, the import goes ahead directly.
            bool isArchitecture;
            if (access.GetIfcArchitectureFlag(doc.ID, ifcFileName, out isArchitecture))
            {
                if (!isArchitecture)
                {
                    access.RemoveIFC(ifcFileName);
                }
            }

            // The import must succeed before nodes are read. A false result ends the command with
            // nothing else changed in the drawing.
            if (!access.ImportIFC(ifcFileName, true))
            {
                return;
            }

            // Collects the handle of every imported node that has a drawing object (handle not 0).
            // Handles whose objects are moved into a format are removed again below, and whatever
            // is left is erased at the end. As a result, converted raw IFC objects disappear while
            // moved ones stay.
            var ifcHandles = new HashSet<long>();

            var floorPlans = new List<FloorPlan>();
            var allIfcFileNodes = access.GetIfcNodes(doc.ID, ifcFileName);
            foreach (var node in allIfcFileNodes)
            {
                var handle = node.Handle;
                if (handle != 0)
                {
                    ifcHandles.Add(node.Handle);
                }

                // Only storey nodes start a floor plan. Their whole subtree, not just direct
                // children, is gathered, so elements nested under intermediate nodes are included.
                var nodeType = node.IfcType.ToLower();
                if (nodeType == IfcCommonTypeName.IfcStorey)
                {
                    var childNodes = GetAllNodeChilds(node, allIfcFileNodes);
                    var floorPlan = CreateFloorPlan(childNodes);
                    floorPlans.Add(floorPlan);
                }
            }
            // Merges all storey boxes into one box. Each format below is chosen from this combined
            // box, so every storey gets a sheet selected for the largest extent of the whole file.
            var floorPlansBoundBlock = new BoundBlock();
            foreach (var floorPlan in floorPlans)
            {
                floorPlansBoundBlock.MergeWith(floorPlan.BoundBlock);
            }

            // Running total of format heights. Each new format is placed that far below the
            // origin, so sheets stack downward without overlap. For example, with two formats of
            // height 297 at scale 1, the first origin is (0, -297) and the second is (0, -594).
            var count = 0.0;
            foreach (var floorPlan in floorPlans)
            {
                // Created inside the loop so each storey gets its own format object, even though
                // all are selected from the same combined box.
                var format = CreateFormat(floorPlansBoundBlock);
                count += format.Height;

                // Subtracting along Y by scale times the accumulated height places this format
                // directly below the previous one. The height is multiplied by the format's scale
                // to get drawing units.
                var formatPoint = new Point3d() - Vector3d.YAxis * format.DbEntity.Scale * count;
                McDbObject formatDb = format.Cast<McDbObject>();
                // The origin must be set before GetFloorPlanBasePointCenteredInFormat runs,
                // because that method reads format.Origin to place the storey.
                SetObjectProperty(format.DbEntity, "Origin", formatPoint, null, null);

                formatDb.AddToCurrentDocument();
                formatDb.Update();

                // This point is a displacement, not a location. Adding it to the storey's own
                // coordinates centres the storey's box in the format's client area. Every object
                // of this storey, converted or moved, uses the same value.
                var basePointCenteredInFormat = GetFloorPlanBasePointCenteredInFormat(format, floorPlan);

                HashSet<long> unconvertedIfcHandles;
                // Builds the native objects for this storey. Handles of doors, windows, walls and
                // columns whose rebuilt object came out empty are reported back so their raw IFC
                // objects can be kept instead.
                CreatePlanTracerObjectsOnDrawing(floorPlan, basePointCenteredInFormat, out unconvertedIfcHandles);

                // Nodes of unrecognised type are never converted, so their raw objects are shifted
                // into the format. A successful move removes the handle from the erase set,
                // keeping the object.
                if (floorPlan.NodesByType.ContainsKey(IfcCommonType.IfcOther))
                {
                    var unknownNodes = floorPlan.NodesByType[IfcCommonType.IfcOther];
                    foreach (var ifcNode in unknownNodes)
                    {
                        if (DisplaceObjectByRelativeBasePoint(ifcNode.Handle, basePointCenteredInFormat))
                        {
                            ifcHandles.Remove(ifcNode.Handle);
                        }
                    }
                }

                // Raw objects of elements that failed to convert are shifted the same way. They
                // stay in the drawing in place of the erased empty native object.
                if (unconvertedIfcHandles.Count > 0)
                {
                    foreach (var unconvertedIfcHandle in unconvertedIfcHandles)
                    {
                        if (DisplaceObjectByRelativeBasePoint(unconvertedIfcHandle, basePointCenteredInFormat))
                        {
                            ifcHandles.Remove(unconvertedIfcHandle);
                        }
                    }
                }

                // Marks this storey's placement with one horizontal and one vertical axis drawn
                // from the displacement point.
                CreateBasePointAxes(basePointCenteredInFormat);
            }

            // Erases every raw IFC object that was not moved into a format. That covers converted
            // elements, storeys and other container nodes with handles, and any object whose move
            // failed.
            access.EraseObjects(doc.ID, ifcHandles);

            // The project-level IFC entity is erased separately when it has a database entity,
            // because it is not one of the node handles collected above.
            var projectEntity = access.GetIfcProjectEntity(doc.ID, ifcFileName);
            if ((projectEntity != null) && (projectEntity.DbEntity != null))
            {
                projectEntity.DbEntity.Erase();
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Moves the drawing object with the given handle by the vector from the origin to
        /// relativeBasePoint. Returns false for handle 0, for an object that cannot be resolved or
        /// has no entity, and otherwise returns whatever Transform reports. The caller keeps the
        /// object only on true.
        /// </summary>
        private static bool DisplaceObjectByRelativeBasePoint(long handle, Point3d relativeBasePoint)
        {
            var result = false;
            if (handle != 0)
            {
                McDbObject mcDbObject = GetMcDbObjectByHandle(handle);
                if ((mcDbObject != null) && (mcDbObject.Entity != null) && (mcDbObject.Entity.DbEntity != null))
                {
                    // The point's coordinates are used directly as the translation vector,
                    // matching how GetTfm turns the same point into a displacement for converted
                    // objects.
                    Matrix3d tfm = Matrix3d.Displacement(new Vector3d(relativeBasePoint.X, relativeBasePoint.Y, relativeBasePoint.Z));
                    result = mcDbObject.Entity.DbEntity.Transform(tfm);
                }
            }

            return result;
        }

        /// <summary>
        /// Sorts a storey's descendant nodes into type lists and grows the storey's bounding box
        /// from each recorded node's geometry. Nodes whose type has no list in NodesByType are
        /// dropped here and add nothing to the box.
        /// </summary>
        private static FloorPlan CreateFloorPlan(List<McNetIfcNode> nodes)
        {
            var floorPlan = new FloorPlan();
            foreach (var node in nodes)
            {
                // Nodes matching none of the name checks fall back to IfcOther, which the caller
                // later moves rather than converts.
                var ifcCommonType = IfcCommonType.IfcOther;
                var lowerType = node.IfcType.ToLower();
                // The checks are substring matches on the lower-cased type, tried in the order
                // window, door, column, slab, wall, space, roof. The first match wins, so a type
                // name containing two of these constants is classified by the earlier one.
                if (lowerType.Contains(IfcCommonTypeName.Window))
                {
                    ifcCommonType = IfcCommonType.IfcWindow;
                }
                else if (lowerType.Contains(IfcCommonTypeName.Door))
                {
                    ifcCommonType = IfcCommonType.IfcDoor;
                }
                else if (lowerType.Contains(IfcCommonTypeName.Column))
                {
                    ifcCommonType = IfcCommonType.IfcColumn;
                }
                else if (lowerType.Contains(IfcCommonTypeName.Slab))
                {
                    ifcCommonType = IfcCommonType.IfcSlab;
                }
                else if (lowerType.Contains(IfcCommonTypeName.Wall))
                {
                    ifcCommonType = IfcCommonType.IfcWall;
                }
                else if (lowerType.Contains(IfcCommonTypeName.Space))
                {
                    ifcCommonType = IfcCommonType.IfcSpace;
                }
                else if (lowerType.Contains(IfcCommonTypeName.Roof))
                {
                    ifcCommonType = IfcCommonType.IfcRoof;
                }

                if (floorPlan.NodesByType.ContainsKey(ifcCommonType))
                {
                    floorPlan.NodesByType[ifcCommonType].Add(node);

                    // Set only when at least one stored loop yields a bounding box. If it stays
                    // false, the node's drawing object bounds are used instead.
                    var isLoopsNotEmpty = false;
                    if (node.Architecture != null)
                    {
                        // Searched in this order. The first container holding a loops key is used
                        // and later ones are ignored, even if they also hold loops.
                        var containers = new List<IDictionary<string, object>>
                                             {
                                                 node.Architecture.PositionProperties,
                                                 node.Architecture.ObjectProperties,
                                                 node.Architecture.ProjectProperties
                                             };

                        IDictionary<string, object> loopsContainer = null;
                        const string loopsKey = "loops";
                        foreach (var container in containers)
                        {
                            if (container.ContainsKey(loopsKey))
                            {
                                loopsContainer = container;
                                break;
                            }
                        }

                        if (loopsContainer != null)
                        {
                            // The stored value is passed through ToString, so a value that is
                            // already a string is used as is. RestoreLoops returns an empty list
                            // when nothing can be decoded, which leaves the flag false.
                            var strValue = loopsContainer[loopsKey].ToString();
                            var loops = RestoreLoops(strValue);
                            foreach (var loop in loops)
                            {
                                var boundBlock = loop.GetBoundBlock();
                                if (boundBlock != null)
                                {
                                    floorPlan.BoundBlock.MergeWith(boundBlock);
                                    isLoopsNotEmpty = true;
                                }
                            }
                        }
                    }

                    if (!isLoopsNotEmpty)
                    {
                        // Fallback for nodes without usable loops: the bounding box of the
                        // imported drawing object with this handle. A handle of 0 or below, or an
                        // unresolvable object, gives null and adds nothing.
                        var boundBlock = GetBoundBlockByHandle(node.Handle);
                        if (boundBlock != null)
                        {
                            floorPlan.BoundBlock.MergeWith(boundBlock);
                        }
                    }
                }
            }

            // A zero-size box at the origin is merged in and the returned box is stored. This
            // makes the storey box span the origin as well as its geometry, and that box later
            // drives format selection and centring.
            floorPlan.BoundBlock = floorPlan.BoundBlock.MergeWith(new BoundBlock(new Point3d(), new Point3d()));
            return floorPlan;
        }

        /// <summary>
        /// Maps a node category to a new, not yet added native object. Roof and slab both become
        /// McSlab. IfcOther and any unlisted value return null, which the caller treats as "do not
        /// convert".
        /// </summary>
        private static McObject CreateMcObjectByIfcCommonType(IfcCommonType ifcCommonType)
        {
            McObject mcObject = null;
            switch (ifcCommonType)
            {
                case IfcCommonType.IfcDoor:
                    {
                        mcObject = new McPTDoor();
                        break;
                    }

                case IfcCommonType.IfcWindow:
                    {
                        mcObject = new McPTWindow();
                        break;
                    }

                case IfcCommonType.IfcWall:
                    {
                        mcObject = new McPTWall();
                        break;
                    }

                case IfcCommonType.IfcRoof:
                case IfcCommonType.IfcSlab:
                    {
                        mcObject = new McSlab();
                        break;
                    }

                case IfcCommonType.IfcColumn:
                    {
                        mcObject = new McPTColumn();
                        break;
                    }

                case IfcCommonType.IfcSpace:
                    {
                        mcObject = new McRoom();
                        break;
                    }
            }

            return mcObject;
        }

        /// <summary>
        /// The format's database entity is updated before FormatSelector chooses a size for the
        /// given box. The returned format is not yet in the document; the caller adds it after
        /// setting its origin.
        /// </summary>
        private static McFormat CreateFormat(BoundBlock boundBlock)
        {
            var format = new McFormat();
            format.DbEntity.Update();
            var formatSelector = new FormatSelector();
            formatSelector.SelectFormat(format, boundBlock);
            return format;
        }

        /// <summary>
        /// Builds a linear axis with the given first marker text, running one drawing unit from
        /// startPoint along +X when horizontal and along +Y otherwise. Passing a null base point to
        /// SetObjectProperty keeps both points exactly as given.
        /// </summary>
        private static McAxisEntity CreateAxis(string markerText, Point3d startPoint, bool isHorizontal)
        {
            var axis = new McAxisEntity();
            var polyAxis = axis.Axis;
            polyAxis.TypeAxis = Axis_type.Axis_type_linear;
            polyAxis.Methods.Markers.First.Value = markerText;

            SetObjectProperty(axis.DbEntity, "Axis start", startPoint, null, null);
            SetObjectProperty(axis.DbEntity, "Axis end", startPoint + new Vector3d(isHorizontal ? 1 : 0, isHorizontal ? 0 : 1, 0), null, null);
            return axis;
        }

        /// <summary>
        /// Creates one native object per convertible node of a storey and writes all its stored
        /// properties, shifting positions by the given displacement. Objects that end up with no
        /// extent are erased again. For the core element types, their handles are reported so the
        /// caller can keep the raw IFC object instead.
        /// </summary>
        private static void CreatePlanTracerObjectsOnDrawing(FloorPlan floorPlan, Point3d floorPlanBasePointCenteredInFormat, out HashSet<long> unconvertedIfcHandles)
        {
            unconvertedIfcHandles = new HashSet<long>();
            // Maps each created node's id (as text) to its native object so that a later door or
            // window can find its host wall through ParentPosId. Node ids must be unique, because
            // Dictionary.Add throws on a repeated key.
            var objectDictionary = new Dictionary<string, McObject>();
            foreach (var typeNodes in floorPlan.NodesByType)
            {
                var ifcCommonType = typeNodes.Key;
                var nodes = typeNodes.Value;
                // IfcOther nodes are skipped here; the caller moves their raw objects instead.
                // Nodes without architecture data are skipped too and left for the final erase.
                if (ifcCommonType != IfcCommonType.IfcOther)
                {
                    foreach (var node in nodes)
                    {
                        if (node.Architecture != null)
                        {
                            if ((ifcCommonType == IfcCommonType.IfcDoor) || (ifcCommonType == IfcCommonType.IfcWindow))
                            {
                                // A door or window whose position data holds only a tfm entry is
                                // not converted and not reported as unconverted, so its raw object
                                // is erased at the end.
                                if ((node.Architecture.PositionProperties.Count == 1)
                                    && node.Architecture.PositionProperties.ContainsKey("tfm"))
                                {
                                    continue;
                                }
                            }

                            var mcObject = CreateMcObjectByIfcCommonType(ifcCommonType);
                            if (mcObject != null)
                            {
                                var mcObjectDb = mcObject.Cast<McDbEntity>();
                                if (mcObjectDb != null)
                                {
                                    // Registered before its properties are written, so the lookup
                                    // map only holds objects created earlier in this loop. A wall
                                    // object can attach to a host only if that wall's node was
                                    // already processed.
                                    objectDictionary.Add(node.Id.ToString(), mcObject);
                                    mcObjectDb.AddToCurrentDocument();

                                    // Style properties are included here, unlike the bounds lookup
                                    // in CreateFloorPlan. Containers are applied in this order, so
                                    // a key present in several containers ends with the last one's
                                    // value.
                                    var containers = new List<IDictionary<string, object>>
                                                         {
                                                             node.Architecture.PositionProperties,
                                                             node.Architecture.ObjectProperties,
                                                             node.Architecture.ProjectProperties,
                                                             node.Architecture.StyleProperties
                                                         };

                                    // The column template is applied before the property loop, so
                                    // it is in place before the remaining stored values are
                                    // written. SetObjectProperty has no template case for columns.
                                    if (ifcCommonType == IfcCommonType.IfcColumn)
                                    {
                                        SetColumnTemplate(mcObject, containers);
                                    }

                                    foreach (var container in containers)
                                    {
                                        foreach (var propertyValue in container)
                                        {
                                            var propertyName = propertyValue.Key;
                                            var propertyDbValue = propertyValue.Value;
                                            object owner = null;
                                            // Only wall objects resolve their parent. If the wall
                                            // id is not yet in the map, owner stays null and the
                                            // ParentPosId case does nothing.
                                            if (propertyName == "ParentPosId")
                                            {
                                                if (mcObjectDb.Entity is McPTWallObjectBase)
                                                {
                                                    var ownerKey = propertyDbValue.ToString();
                                                    if (objectDictionary.ContainsKey(ownerKey))
                                                    {
                                                        owner = objectDictionary[ownerKey];
                                                    }
                                                }
                                            }

                                            // Unknown property names return false and are simply
                                            // ignored, so extra keys in the stored data are
                                            // harmless.
                                            SetObjectProperty(mcObjectDb, propertyName, propertyDbValue, floorPlanBasePointCenteredInFormat, owner);
                                        }
                                    }

                                    foreach (var material in node.Architecture.Materials)
                                    {
                                        AddMaterialToObject(material, mcObjectDb);
                                    }

                                    // Added after the loops have been written, because the marker
                                    // is placed at the centre of the room's first external
                                    // contour.
                                    if (ifcCommonType == IfcCommonType.IfcSpace)
                                    {
                                        CreateRoomMarkerOnDrawing(mcObject);
                                    }

                                    // Update runs before the extent test so the bounding box
                                    // reflects the written properties. An invalid box or one with
                                    // a zero diagonal means the stored data produced no geometry,
                                    // so the object is erased.
                                    mcObjectDb.Update();
                                    if (!mcObjectDb.BoundingBox.IsValid || Util.FEQ(mcObjectDb.BoundingBox.Diagonal.Length, 0))
                                    {
                                        mcObjectDb.Erase();
                                        // Only columns, doors, walls and windows are reported. An
                                        // empty slab, roof or room is dropped, and its raw IFC
                                        // object is still erased by the caller.
                                        switch (ifcCommonType)
                                        {
                                            case IfcCommonType.IfcColumn:
                                            case IfcCommonType.IfcDoor:
                                            case IfcCommonType.IfcWall:
                                            case IfcCommonType.IfcWindow:
                                                {
                                                    unconvertedIfcHandles.Add(node.Handle);
                                                    break;
                                                }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a square marker showing area and height at the centre of the bounding box of the
        /// room's first loop's external contour. Anything other than a room, or a room with no
        /// loops, no external contour or no box, gets no marker.
        /// </summary>
        private static void CreateRoomMarkerOnDrawing(McObject mcObject)
        {
            if (mcObject is McRoom)
            {
                var mcRoom = (McRoom)mcObject;
                if (mcRoom != null && mcRoom.Loops != null && mcRoom.Loops.Count != 0)
                {
                    var loop = mcRoom.Loops.First();
                    if (loop != null && loop.External != null)
                    {
                        var boundBlock = loop.External.boundBlock();
                        if (boundBlock != null)
                        {
                            mcRoom.AddStandardMarkerAtLocation(McRoomDrawType.SquareWithAreaAndHeight, boundBlock.Center);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws two linear axes from the same point: one marked "1" running along X and one marked
        /// "A" running along Y, each one unit long.
        /// </summary>
        private static void CreateBasePointAxes(Point3d startPoint)
        {
            var xAxis = CreateAxis("1", startPoint, true);
            xAxis.DbEntity.AddToCurrentDocument();

            var yAxis = CreateAxis("A", startPoint, false);
            yAxis.DbEntity.AddToCurrentDocument();
        }

        /// <summary>
        /// Shows a single-selection open dialog limited to .ifc files. ShowDialog returns a
        /// nullable bool, and comparing it to true treats both cancel and null as no choice,
        /// returning an empty string.
        /// </summary>
        private static string GetIfcFileNameByOpenFileDialog()
        {
            var result = string.Empty;

            var dialog = new OpenFileDialog();
            dialog.Title = Properties.Resources.IfcImportCommand_DialogCaption;
            dialog.FileName = string.Empty;
            dialog.DefaultExt = ".ifc";
            dialog.Filter = "IFC files (.ifc)|*.ifc";
            dialog.Multiselect = false;

            if (dialog.ShowDialog() == true)
            {
                result = dialog.FileName;
            }

            return result;
        }

        /// <summary>
        /// Computes the displacement that centres the storey's box inside the format's client area,
        /// taking the format's scale and origin into account. X and Y are computed the same way,
        /// and Z is always 0.
        /// </summary>
        private static Point3d GetFloorPlanBasePointCenteredInFormat(McFormat format, FloorPlan floorPlan)
        {
            var formatBoundBlock = format.GetClient();
            var scale = format.DbEntity.Scale;

            // The format side is origin plus the scaled client base plus half the spare room,
            // minus the storey box's own base. For example, with origin 0, client base 20, scale
            // 1, client width 400, storey width 100 and storey base 50, x = 0 + 20 + 150 - 50 =
            // 120. The storey's 50..150 then moves to 170..270, centred in 20..420.
            var x = (format.Origin.X + (formatBoundBlock.BasePoint.X * scale)) + ((((formatBoundBlock.SizeByX * scale) - floorPlan.BoundBlock.SizeByX) * 0.5) - floorPlan.BoundBlock.BasePoint.X);
            var y = (format.Origin.Y + (formatBoundBlock.BasePoint.Y * scale)) + ((((formatBoundBlock.SizeByY * scale) - floorPlan.BoundBlock.SizeByY) * 0.5) - floorPlan.BoundBlock.BasePoint.Y);
            var result = new Point3d(x, y, 0);
            return result;
        }

        /// <summary>
        /// Returns every descendant of the node in depth-first order, each child followed by its
        /// own subtree. Child indices point into allIfcFileNodes, and out-of-range indices or null
        /// entries are skipped. The indices must form a tree: a node reachable from two parents is
        /// listed twice, and a cycle would recurse without end.
        /// </summary>
        private static List<McNetIfcNode> GetAllNodeChilds(McNetIfcNode node, List<McNetIfcNode> allIfcFileNodes)
        {
            var childsOfNode = new List<McNetIfcNode>();
            if (node.ChildrenIndices.Count != 0)
            {
                var count = allIfcFileNodes.Count;
                foreach (var index in node.ChildrenIndices)
                {
                    if (index >= 0 && index < count)
                    {
                        var child = allIfcFileNodes[index];
                        if (child != null)
                        {
                            childsOfNode.Add(child);
                            childsOfNode.AddRange(GetAllNodeChilds(child, allIfcFileNodes));
                        }
                    }
                }
            }

            return childsOfNode;
        }

        /// <summary>
        /// Resolves a positive handle to its database object. Zero or negative handles, null ids
        /// and unresolvable objects all give null.
        /// </summary>
        private static McDbObject GetMcDbObjectByHandle(long handle)
        {
            McDbObject result = null;
            if (handle > 0)
            {
                var id = McObjectId.FromHandle(handle);
                if (!id.IsNull)
                {
                    var obj = id.GetObject();
                    if (obj != null)
                    {
                        var dbObject=obj.Cast<McDbObject>();
                        result = dbObject;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same lookup as GetMcDbObjectByHandle but returns the entity's bounding box. Null means
        /// no entity could be found for the handle.
        /// </summary>
        private static BoundBlock GetBoundBlockByHandle(long handle)
        {
            BoundBlock result = null;
            if (handle > 0)
            {
                var id = McObjectId.FromHandle(handle);
                if (!id.IsNull)
                {
                    var obj = id.GetObject();
                    if (obj != null)
                    {
                        var entity = obj.Cast<McDbEntity>();
                        if (entity != null)
                        {
                            result = entity.BoundingBox;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Applies the first template_id found across the groups, in their given order, as a column
        /// template. A value that is not a boxed long is skipped and the search continues with the
        /// next group. Non-column objects are left untouched.
        /// </summary>
        private static void SetColumnTemplate(McObject mcObject, List<IDictionary<string, object>> architecturePropertiesGroups)
        {
            if (mcObject is McPTColumn)
            {
                var column = (McPTColumn)mcObject;
                foreach (var group in architecturePropertiesGroups)
                {
                    if (group.ContainsKey("template_id"))
                    {
                        var value = group["template_id"];
                        if (value is long)
                        {
                            column.SetTemplate((long)value, true);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one stored property onto a native object, choosing the case by entity kind and
        /// then by property name. Returns true when the name is known for that kind, even if the
        /// value had the wrong type and was ignored, and false for unknown names. Point values are
        /// shifted by the optional displacement; null leaves them unchanged.
        /// </summary>
        public static bool SetObjectProperty(McDbObject mcDbObject, string propertyName, object propertyValue, Point3d? floorPlanBasePointCenteredInFormat, object owner)
        {
            var entity = mcDbObject.Entity;

            #region PT wall objects

            // Wall objects (doors and windows) are tested before walls, slabs, columns, rooms,
            // formats and axes. An entity that matches a kind never falls through to the checks
            // after it.
            if (entity is McPTWallObjectBase)
            {
                var wallObject = entity as McPTWallObjectBase;
                if (wallObject == null)
                {
                    return false;
                }

                switch (propertyName)
                {
                    case "template_id":
                        {
                            if (propertyValue is long)
                            {
                                wallObject.SetTemplate((long)propertyValue, true);
                            }

                            return true;
                        }

                    // The stored insert point is moved by the storey displacement. All positional
                    // cases in this method use the same GetTfm result, so objects of one storey
                    // keep their relative layout.
                    case "pPosition":
                        {
                            if (propertyValue is Point3d)
                            {
                                var point = (Point3d)propertyValue;
                                wallObject.InsertPoint = point.TransformBy(GetTfm(floorPlanBasePointCenteredInFormat));
                            }

                            return true;
                        }

                    // The stored angle is converted with Util.RtoA and then passed through
                    // TransformDegreeAngle with the storey displacement before being assigned.
                    case "radianAngle":
                        {
                            if (propertyValue is double)
                            {
                                var angle = (double)propertyValue;
                                wallObject.Angle = TransformDegreeAngle(Util.RtoA(angle), GetTfm(floorPlanBasePointCenteredInFormat));
                            }

                            return true;
                        }

                    // Registers this wall object with its host wall's sub-objects. The host comes
                    // from the caller's lookup, and a null or non-wall owner leaves the object
                    // unattached.
                    case "ParentPosId":
                        {
                            var wall = owner as McPTWall;
                            if (wall != null)
                            {
                                wall.SubObjects.Add(wallObject.ID);
                            }

                            return true;
                        }

                    case "Representation":
                        {
                            WallObjectRepresentation wallObjectRepresentation;
                            if (TryCastValue<WallObjectRepresentation>(propertyValue, out wallObjectRepresentation))
                            {
                                wallObject.Representation = wallObjectRepresentation;
                            }

                            return true;
                        }

                    case "rLength":
                        {
                            if (propertyValue is double)
                            {
                                wallObject.Width = (double)propertyValue;
                            }

                            return true;
                        }

                    case "H1":
                        {
                            if (propertyValue is double)
                            {
                                wallObject.Height = (double)propertyValue;
                            }

                            return true;
                        }

                    case "rDisp":
                        {
                            if ((wallObject is McPTWindow) && (propertyValue is double))
                            {
                                var window = (McPTWindow)wallObject;
                                window.PanelDisposition = (double)propertyValue;
                            }

                            return true;
                        }

                    // Only 0 and 1 are mapped: 0 clears and 1 sets the door's X mirroring. Any
                    // other integer, or a non-integer value, leaves the current mirroring
                    // unchanged.
                    case "OperationType":
                        {
                            if (wallObject is McPTDoor)
                            {
                                if (propertyValue is int)
                                {
                                    var door = (McPTDoor)wallObject;
                                    switch ((int)propertyValue)
                                    {
                                        case 0:
                                            {
                                                door.IsMirrorX = false;
                                                break;
                                            }

                                        case 1:
                                            {
                                                door.IsMirrorX = true;
                                                break;
                                            }
                                    }
                                }
                            }

                            return true;
                        }

                    // These two names are written into the object's property table under the same
                    // name rather than to a typed member.
                    case "rHfloor":
                    case "Elevation":
                        {
                            if (propertyValue is double)
                            {
                                mcDbObject.ObjectProperties[propertyName] = (double)propertyValue;
                            }

                            return true;
                        }
                }

                return false;
            }
            #endregion

            #region Wall

            if (entity is McPTWall)
            {
                var mcPTWall = entity as McPTWall;
                if (mcPTWall == null)
                {
                    return false;
                }

                switch (propertyName)
                {
                    case "is_arc":
                        {
                            if (propertyValue is bool)
                            {
                                mcPTWall.IsArc = (bool)propertyValue;
                            }

                            return true;
                        }

                    // TryCastValue also accepts a boxed value of the enum's underlying type, so a
                    // stored integer can set the enum as well as a stored enum value can.
                    case "Justify":
                        {
                            McPTWall.WallJusttify justify;
                            if (TryCastValue<McPTWall.WallJusttify>(propertyValue, out justify))
                            {
                                mcPTWall.Justtify = justify;
                            }

                            return true;
                        }

                    case "Type":
                        {
                            WallType wallType;
                            if (TryCastValue<WallType>(propertyValue, out wallType))
                            {
                                mcPTWall.WallType = wallType;
                            }

                            return true;
                        }

                    // Both wall ends are moved by the same displacement, which keeps the wall's
                    // length and direction unchanged.
                    case "Start point":
                        {
                            if (propertyValue is Point3d)
                            {
                                var value = (Point3d)propertyValue;
                                var start = value.TransformBy(GetTfm(floorPlanBasePointCenteredInFormat));
                                mcPTWall.StartPoint = start;
                            }

                            return true;
                        }

                    case "End point":
                        {
                            if (propertyValue is Point3d)
                            {
                                var value = (Point3d)propertyValue;
                                var end = value.TransformBy(GetTfm(floorPlanBasePointCenteredInFormat));
                                mcPTWall.EndPoint = end;
                            }

                            return true;
                        }

                    case "bulge":
                        {
                            if (propertyValue is double)
                            {
                                mcPTWall.Bulge = (double)propertyValue;
                            }

                            return true;
                        }

                    case "axis_offset":
                        {
                            if (propertyValue is double)
                            {
                                mcPTWall.BaseLineOffset = (double)propertyValue;
                            }

                            return true;
                        }

                    case "ComponentsAreReversed":
                        {
                            if (propertyValue is bool)
                            {
                                mcPTWall.ComponentsAreReversed = (bool)propertyValue;
                            }

                            return true;
                        }

                    case "Representation":
                        {
                            WallRepresentation wallRepresentation;
                            if (TryCastValue<WallRepresentation>(propertyValue, out wallRepresentation))
                            {
                                mcPTWall.Representation = wallRepresentation;
                            }

                            return true;
                        }

                    // Only the Arc segment type sets IsArc. Any other segment value clears it, and
                    // this overrides an earlier is_arc value when both keys are present.
                    case "Segment":
                        {
                            FloorPlansEnums.WallSegmentType segmentType;
                            if (TryCastValue<FloorPlansEnums.WallSegmentType>(propertyValue, out segmentType))
                            {
                                mcPTWall.IsArc = segmentType == FloorPlansEnums.WallSegmentType.Arc;
                            }

                            return true;
                        }

                    case "Height":
                        {
                            if (propertyValue is double)
                            {
                                mcPTWall.Height = (double)propertyValue;
                            }

                            return true;
                        }

                    case "Width":
                        {
                            if (propertyValue is double)
                            {
                                mcPTWall.Width = (double)propertyValue;
                            }

                            return true;
                        }
                }

                return false;
            }
            #endregion

            #region Slab, Roof

            if (entity is McSlabBase)
            {
                // SlabType is handled before the shared slab cases because only McSlab has a Type.
                // Other McSlabBase kinds return false for this name.
                if (propertyName == "SlabType")
                {
                    if (!(entity is McSlab))
                    {
                        return false;
                    }

                    var mcSlab = entity as McSlab;
                    if (mcSlab == null)
                    {
                        return false;
                    }

                    SlabType slabType;
                    if (TryCastValue<SlabType>(propertyValue, out slabType))
                    {
                        mcSlab.Type = slabType;
                    }

                    return true;
                }

                var mcSlabBase = entity as McSlabBase;
                if (mcSlabBase == null)
                {
                    return false;
                }

                switch (propertyName)
                {
                    case "AxisAlignment":
                        {
                            SlabAxisAlignment axisAlignment;
                            if (TryCastValue<SlabAxisAlignment>(propertyValue, out axisAlignment))
                            {
                                mcSlabBase.AxisAlignment = axisAlignment;
                            }

                            return true;
                        }

                    // Only the first decoded loop becomes the body contour, moved by the storey
                    // displacement. A string that decodes to no loops clears the contour, and a
                    // non-string value leaves it unchanged.
                    case "loops":
                        {
                            var strValue = propertyValue as string;
                            if (strValue != null)
                            {
                                var loops = RestoreLoops(strValue).ToArray();
                                if (loops.Any())
                                {
                                    var tfm = GetTfm(floorPlanBasePointCenteredInFormat);
                                    mcSlabBase.BodyContour = loops.First().TransformBy(tfm);
                                }
                                else
                                {
                                    mcSlabBase.BodyContour = null;
                                }
                            }

                            return true;
                        }

                    case "EdgeType":
                        {
                            SlabEdgeType edgeType;
                            if (TryCastValue<SlabEdgeType>(propertyValue, out edgeType))
                            {
                                mcSlabBase.EdgeType = edgeType;
                            }

                            return true;
                        }

                    case "EdgeAngle":
                        {
                            if (propertyValue is double)
                            {
                                mcSlabBase.EdgeAngle = (double)propertyValue;
                            }

                            return true;
                        }

                    case "SlopeAngle":
                        {
                            if (propertyValue is double)
                            {
                                mcSlabBase.SlopeAngle = (double)propertyValue;
                            }

                            return true;
                        }

                    case "Elevation":
                        {
                            if (propertyValue is double)
                            {
                                mcSlabBase.Elevation = (double)propertyValue;
                            }

                            return true;
                        }

                    case "PivotAxisStartPoint":
                        {
                            if (propertyValue is Point3d)
                            {
                                mcSlabBase.PivotAxisStartPoint = ((Point3d)propertyValue).TransformBy(GetTfm(floorPlanBasePointCenteredInFormat));
                            }

                            return true;
                        }

                    case "PivotAxisEndPoint":
                        {
                            if (propertyValue is Point3d)
                            {
                                mcSlabBase.PivotAxisEndPoint = ((Point3d)propertyValue).TransformBy(GetTfm(floorPlanBasePointCenteredInFormat));
                            }

                            return true;
                        }

                    case "ComponentsAreReversed":
                        {
                            if (propertyValue is bool)
                            {
                                mcSlabBase.ComponentsAreReversed = (bool)propertyValue;
                            }

                            return true;
                        }

                    // The width string goes to the slab's first storey dynamic property. A slab
                    // without one ignores the value but still reports the name as handled.
                    case "FloorRW":
                        {
                            var width = propertyValue as string;
                            if (width != null)
                            {
                                var storeyProperty = mcSlabBase.DynamicProperties.OfType<StoreyDynamicProperty>().FirstOrDefault();
                                if (storeyProperty != null)
                                {
                                    storeyProperty.SetValue(width, false);
                                }
                            }

                            return true;
                        }
                }

                return false;
            }
            #endregion

            #region ColumnStand

            if (entity is McPTColumn)
            {
                var column = entity as McPTColumn;
                switch (propertyName)
                {
                    case "pPosition":
                        {
                            if (propertyValue is Point3d)
                            {
                                var point = (Point3d)propertyValue;
                                column.InsertPoint = point.TransformBy(GetTfm(floorPlanBasePointCenteredInFormat));
                            }

                            return true;
                        }

                    case "radianAngle":
                        {
                            if (propertyValue is double)
                            {
                                var angle = (double)propertyValue;
                                column.Angle = TransformDegreeAngle(Util.RtoA(angle), GetTfm(floorPlanBasePointCenteredInFormat));
                            }

                            return true;
                        }

                    // These column dimensions are written into the property table by name, like
                    // the wall-object elevation cases.
                    case "rH":
                    case "rL":
                    case "rColumnRadius":
                    case "rHeight":
                        {
                            if (propertyValue is double)
                            {
                                mcDbObject.ObjectProperties[propertyName] = (double)propertyValue;
                            }

                            return true;
                        }
                }

                return false;
            }
            #endregion

            #region Room

            if (entity is McRoom)
            {
                var room = entity as McRoom;
                switch (propertyName)
                {
                    // When the decoded loop count matches the room's current count, loops are
                    // replaced in place. Otherwise the list is cleared and refilled. Either way
                    // every loop is moved by the storey displacement.
                    case "loops":
                        {
                            var strValue = propertyValue as string;
                            if (strValue != null)
                            {
                                var tfm = GetTfm(floorPlanBasePointCenteredInFormat);
                                var loops = RestoreLoops(strValue);
                                if (room.Loops.Count == loops.Count)
                                {
                                    for (var i = 0; i < loops.Count; i++)
                                    {
                                        room.Loops[i] = loops[i].TransformBy(tfm);
                                    }
                                }
                                else
                                {
                                    room.Loops.Clear();
                                    foreach (var loop in loops)
                                    {
                                        room.Loops.Add(loop.TransformBy(tfm));
                                    }
                                }
                            }

                            return true;
                        }

                    case "number":
                        {
                            if (propertyValue is string)
                            {
                                room.Number = propertyValue.ToString();
                            }

                            return true;
                        }

                    case "description":
                        {
                            if (propertyValue is string)
                            {
                                room.Description = propertyValue.ToString();
                            }

                            return true;
                        }

                    case "draw_boundary":
                        {
                            if (propertyValue is bool)
                            {
                                room.ShowBorder = (bool)propertyValue;
                            }

                            return true;
                        }

                    case "height":
                        {
                            if (propertyValue is double)
                            {
                                room.Height = (double)propertyValue;
                            }

                            return true;
                        }
                }

                return false;
            }
            #endregion

            #region Format

            if (entity is McFormat)
            {
                var format = entity as McFormat;
                switch (propertyName)
                {
                    // GetTfm(null) is the identity, so the format origin is set exactly as given.
                    // The caller has already computed the stacked position.
                    case "Origin":
                        {
                            if (propertyValue is Point3d)
                            {
                                var point = (Point3d)propertyValue;
                                var formatPoint = point.TransformBy(GetTfm(null));
                                format.Origin = formatPoint;
                            }

                            return true;
                        }

                    case "Format":
                        {
                            McFormat.FormatSize size;
                            if (TryCastValue<McFormat.FormatSize>(propertyValue, out size))
                            {
                                format.Format = size;
                            }

                            return true;
                        }

                    case "Orientation":
                        {
                            if (propertyValue is bool)
                            {
                                format.Horizontal = (bool)propertyValue;
                            }

                            return true;
                        }
                }

                return false;
            }
            #endregion

            #region Axis
            // Axes are recognised through the database entity's entity rather than the type checks
            // above. The basic axis is then cast to the circular, arc or linear variant matching
            // its TypeAxis, and all axis points and angles use the identity transform.
            var axis = entity.DbEntity.Entity as McAxisEntity;
            if (axis != null)
            {
                var basicAxis = axis.Axis;
                var axisType = basicAxis.TypeAxis;
                if (axisType == Axis_type.Axis_type_circ)
                {
                    var circleAxis = (McBasicAxis.McAxisSpecificCirc)basicAxis;
                    switch (propertyName)
                    {
                        // The marker angle goes through TransformRadianAngle with the identity,
                        // which turns it into the angle of its direction vector measured from the
                        // X axis about Z.
                        case "Axis marker angle":
                            {
                                if (propertyValue is double)
                                {
                                    var angle = (double)propertyValue;
                                    circleAxis.Markers.MarkerAngle = TransformRadianAngle(angle, GetTfm(null));
                                }

                                return true;
                            }

                        case "Axis center":
                            {
                                if (propertyValue is Point3d)
                                {
                                    var point = (Point3d)propertyValue;
                                    circleAxis.Center = point.TransformBy(GetTfm(null));
                                }

                                return true;
                            }
                    }
                }
                else if (axisType == Axis_type.Axis_type_arc)
                {
                    var arcAxis = (McBasicAxis.McAxisSpecificArc)basicAxis;
                    switch (propertyName)
                    {
                        case "Axis center":
                            {
                                if (propertyValue is Point3d)
                                {
                                    var point = (Point3d)propertyValue;
                                    arcAxis.Center = point.TransformBy(GetTfm(null));
                                }

                                return true;
                            }

                        case "Axis start angle":
                            {
                                if (propertyValue is double)
                                {
                                    arcAxis.StartAngle = TransformRadianAngle((double)propertyValue, GetTfm(null));
                                }

                                return true;
                            }

                        case "Axis end angle":
                            {
                                if (propertyValue is double)
                                {
                                    arcAxis.EndAngle = TransformRadianAngle((double)propertyValue, GetTfm(null));
                                }

                                return true;
                            }
                    }
                }
                else if (axisType == Axis_type.Axis_type_linear)
                {
                    var linearAxis = (McBasicAxis.McAxisSpecificLinear)basicAxis;
                    switch (propertyName)
                    {
                        case "Axis start":
                            {
                                if (propertyValue is Point3d)
                                {
                                    var point = (Point3d)propertyValue;
                                    linearAxis.StartPoint = point.TransformBy(GetTfm(null));
                                }

                                return true;
                            }

                        case "Axis end":
                            {
                                if (propertyValue is Point3d)
                                {
                                    var point = (Point3d)propertyValue;
                                    linearAxis.EndPoint = point.TransformBy(GetTfm(null));
                                }

                                return true;
                            }
                    }
                }
            }
            #endregion

            // Reached by entities of no handled kind and by axis property names that none of the
            // axis cases match.
            return false;
        }

        /// <summary>
        /// Copies the material's colour and width into a new layer and appends it to a wall or
        /// slab. Other entity kinds ignore the material. Layers are appended in the order the
        /// caller passes them.
        /// </summary>
        public static void AddMaterialToObject(Pelvira.Bim.ArchMaterial material, McDbObject mcDbEntity)
        {
            var entity = mcDbEntity.Entity;
            var materialLayer = new MaterialLayer();
            materialLayer.Color = material.Color;
            materialLayer.Width = material.Width;

            if (entity is McPTWall)
            {
                var mcPtWall = entity as McPTWall;
                mcPtWall.Materials.Add(materialLayer);
            }
            else if (entity is McSlabBase)
            {
                var mcSlab = entity as McSlabBase;
                mcSlab.Materials.Add(materialLayer);
            }
        }

        /// <summary>
        /// Decodes a stored list of polyline lists into location loops. In each inner list, the
        /// first polyline becomes the external contour and the remaining ones the inner contours.
        /// The decoded lists are changed by RemoveAt. Each inner list must hold at least one
        /// polyline, because loop[0] throws on an empty one. Undecodable input gives an empty list.
        /// </summary>
        public static List<LocationLoops> RestoreLoops(string stringValue)
        {
            var loops = RestoreObject<List<List<Polyline3d>>>(stringValue);
            if (loops != null)
            {
                var outList = new List<LocationLoops>();
                foreach (var loop in loops)
                {
                    var outLoop = loop[0];
                    loop.RemoveAt(0);
                    outList.Add(new LocationLoops(outLoop, loop));
                }

                return outList;
            }

            return new List<LocationLoops>();
        }

        /// <summary>
        /// Decodes a stored object of the requested reference type. A null string gives null. A
        /// string starting with "1;" is read as base64 of binary-formatted data after that prefix,
        /// with BimGeometryBinder resolving types. Any other string goes to
        /// McEntity.DeserializeNewFromBase64String. A decoded object of another type gives null
        /// through the as cast.
        /// </summary>
        public static T RestoreObject<T>(string stringValue) where T : class
        {
            if (stringValue == null)
            {
                return null;
            }

            const string binaryPrefix = "1;";
            if (stringValue.StartsWith(binaryPrefix))
            {
                // Only a SerializationException is turned into null below. A FormatException from
                // malformed base64 is raised here, outside the try, and reaches the caller.
                var mem = new MemoryStream(Convert.FromBase64String(stringValue.Substring(binaryPrefix.Length)));
                var bf = new BinaryFormatter { Binder = new BimGeometryBinder() };
                try
                {
                    return bf.Deserialize(mem) as T;
                }
                catch (SerializationException)
                {
                    return null;
                }
            }

            return McEntity.DeserializeNewFromBase64String(stringValue) as T;
        }

        /// <summary>
        /// Succeeds when the value already has the target type. It also succeeds when the target is
        /// an enum and the value's runtime type is exactly its underlying type. For example, a
        /// boxed int 2 becomes the int-based enum member with value 2, while a boxed long for that
        /// enum fails and yields the default.
        /// </summary>
        private static bool TryCastValue<TTargetType>(object value, out TTargetType typedValue)
        {
            if (value is TTargetType)
            {
                typedValue = (TTargetType)value;
                return true;
            }

            // When target type is enumeration and value has underlying type of this enumeration.
            var targetType = typeof(TTargetType);
            if (targetType.IsEnum && value != null && (Enum.GetUnderlyingType(targetType) == value.GetType()))
            {
                typedValue = (TTargetType)value;
                return true;
            }

            typedValue = default(TTargetType);
            return false;
        }

        /// <summary>
        /// Turns an optional point into a transform: null gives the identity, and a point gives a
        /// displacement by the vector from the origin to that point.
        /// </summary>
        private static Matrix3d GetTfm(Point3d? point)
        {
            return point == null ? Matrix3d.Identity : Matrix3d.Displacement(point.Value.GetAsVector());
        }

        /// <summary>
        /// Converts with Util.AtoR into the radian input that TransformRadianAngle takes, then
        /// converts its result back with Util.RtoA. Callers in this file pass angles that were
        /// first converted with Util.RtoA.
        /// </summary>
        internal static double TransformDegreeAngle(double degreeAngle, Matrix3d transformMatrix)
        {
            var radians = Util.AtoR(degreeAngle);
            var outAngle = TransformRadianAngle(radians, transformMatrix);
            return Util.RtoA(outAngle);
        }

        /// <summary>
        /// Turns the angle into a unit direction vector in the XY plane, transforms that vector,
        /// and measures its angle from the X axis about Z. With the identity matrix an input of
        /// pi/2 gives the vector (0, 1, 0) and comes back as pi/2.
        /// </summary>
        private static double TransformRadianAngle(double radianAngle, Matrix3d transformMatrix)
        {
            var baseVector = new Vector3d(Math.Cos(radianAngle), Math.Sin(radianAngle), 0);
            baseVector = baseVector.TransformBy(transformMatrix);
            var outAngle = Vector3d.XAxis.GetAngleTo(baseVector, Vector3d.ZAxis);
            return outAngle;
        }
        #endregion
    }
}
