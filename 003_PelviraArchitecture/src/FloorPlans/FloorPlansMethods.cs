/*
 * Imports an IFC file chosen by the user and rebuilds each storey as a floor plan of native
 * architectural objects, each placed inside its own drawing format. IfcImportPlans drives the
 * flow. It imports the file through McDynamicBimAccess and groups each storey's descendant nodes
 * with GetAllNodeChilds and CreateFloorPlan. It then sizes one format per storey from the merged
 * bounds, and CreatePlanTracerObjectsOnDrawing builds walls, doors, windows, columns, slabs and
 * rooms. SetObjectProperty maps IFC property names onto object members and shifts positions by the
 * storey's base point. Imported IFC entities that were not moved into a format are erased at the
 * end, together with the IFC project entity, while RestoreLoops and RestoreObject turn serialized
 * loop strings back into geometry.
 */
using Renlelia.Types;
using Microsoft.Win32;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Architecture.DynamicProperties;
using Pelvira.Architecture.FloorPlans;
using Pelvira.Architecture.Tools;
using Pelvira.BimAccess;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.Symbols.PropertyObjects;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace Pelvira.Architecture.FloorPlans
{
    /// <summary>
    /// Every member is static and the class keeps no fields, so all state passes through parameters
    /// and the active document.
    /// </summary>
    public static class FloorPlansMethods
    {
        /// <summary>
        /// Import ifc to the view.
        /// </summary>
        /// <remarks>
        /// We create multicad objects at ifc nodes, and after that delete ifc nodes
        /// </remarks>
        public static void IfcImportPlans()
        {
            // Both the BIM access and an active document are required; if either is missing the
            // command ends silently with nothing imported.
            var bimAccess = McDynamicBimAccess.GetAccess();
            if (bimAccess == null) 
                return;
            var doc = McDocumentsManager.GetActiveDoc();
            if (doc == null) 
                return;

            // An empty name means the dialog was cancelled, so nothing is imported.
            string ifcFileName = GetIfcFileNameByOpenFileDialog();
            if (string.IsNullOrEmpty(ifcFileName))
                return;

            // The import is refused with a notification when this exact path is already listed
            // among the document's imported IFC paths; the check compares the full string returned
            // by the dialog.
            if (bimAccess.GetImportedIfcPaths(doc.ID).Contains(ifcFileName))
            {
                McContext.ShowNotification($"{FloorPlansResources.IFCFileAlreadyImported} ({ifcFileName})");
                return;
            }

            // If ImportIFC returns false, the command ends before any nodes are read.
            if (!bimAccess.ImportIFC(ifcFileName, true))
                return;

            // Collects every nonzero handle of the imported IFC entities. Handles of entities that
            // are later moved into a format are taken out again, and whatever remains is erased at
            // the end, so converted entities and the storey nodes themselves leave the drawing.
            var ifcFileHandles = new HashSet<long>();
            var floorPlans = new List<FloorPlan>();
            var ifcFileNodes = bimAccess.GetIfcNodes(doc.ID, ifcFileName);
            foreach(var node in ifcFileNodes)
            {
                if(node.Handle != 0)
                    ifcFileHandles.Add(node.Handle);
                // Only storey nodes start a floor plan. The type name is lower-cased before
                // comparing with IfcCommonTypeName.IfcStorey, so that constant must be lower case
                // to match. Each plan receives all descendants of the storey, not just its direct
                // children.
                if (node.IfcType.ToLower() == IfcCommonTypeName.IfcStorey)
                {
                    var floorPlan = CreateFloorPlan(GetAllNodeChilds(node, ifcFileNodes));
                    floorPlans.Add(floorPlan);
                }
            }

            // The union of all storey bounds is passed to every CreateFormat call, so each sheet
            // is selected from the same merged box rather than from its own storey.
            var totalBoundBlock = new BoundBlock();
            foreach (var floorPlan in floorPlans)
                totalBoundBlock.MergeWith(floorPlan.BoundBlock);


            // Running total of format heights. Each format's origin is pushed down the negative Y
            // axis by this total times the format scale, which stacks the sheets downward.
            int floorPlanIndex = 0;
            foreach (var floorPlan in floorPlans)
            {
                var format = CreateFormat(totalBoundBlock);
                // The height is added before the origin is computed, so the first sheet already
                // sits one height below the origin. Example: with height 297 and scale 100, the
                // first origin is at Y = -29700, and a second format of the same height lands at Y
                // = -59400.
                floorPlanIndex += format.Height;
                Point3d miniOrigin = new Point3d() - Vector3d.YAxis * format.DbEntity.Scale * floorPlanIndex;
                var formatDbObject = format.Cast<McDbObject>();
                // A null base point makes SetObjectProperty use the identity transform, so the
                // origin is stored exactly as computed. The format is then added to the document
                // and updated before its client area is read for centring.
                SetObjectProperty(format.DbEntity, "Origin", miniOrigin, null, null);
                formatDbObject.AddToCurrentDocument();
                formatDbObject.Update();

                // Offset that moves the storey's geometry so that its bounding box is centred in
                // this format's client area.
                Point3d floorPlanBasePointCenteredInFormat = GetFloorPlanBasePointCenteredInFormat(format, floorPlan);

                var drawnObjectHandles = new HashSet<long>();
                // The out set receives IFC handles of nodes that could not be turned into native
                // objects; those originals are moved into the format instead of being erased.
                CreatePlanTracerObjectsOnDrawing(floorPlan, floorPlanBasePointCenteredInFormat, out drawnObjectHandles);

                // Nodes of unrecognised IFC types are never converted. They are shifted into the
                // format as they are and removed from the erase set when the move succeeds.
                if (floorPlan.NodesByType.ContainsKey(IfcCommonType.Unknown))
                {
                    foreach (var node in floorPlan.NodesByType[IfcCommonType.Unknown])
                    {
                        if(DisplaceObjectByRelativeBasePoint(node.Handle, floorPlanBasePointCenteredInFormat))
                            ifcFileHandles.Remove(node.Handle);
                    }
                }
                // A handle whose move fails stays in the erase set and is deleted together with
                // the converted entities.
                if (drawnObjectHandles.Count > 0)
                {
                    foreach (var handle in drawnObjectHandles)
                    {
                        if(DisplaceObjectByRelativeBasePoint(handle, floorPlanBasePointCenteredInFormat))
                            ifcFileHandles.Remove(handle);
                    }
                }

                // Two unit-length axes, labelled "1" and "A", mark the storey's base point on its
                // sheet.
                CreateBasePointAxes(floorPlanBasePointCenteredInFormat);
            }
            // Runs once after all storeys and erases every collected handle that was not
            // successfully moved.
            bimAccess.EraseObjects(doc.ID, ifcFileHandles);

            // The project entity is looked up and erased separately through its own DbEntity,
            // after the node entities.
            var ifcProjectEntity = bimAccess.GetIfcProjectEntity(doc.ID, ifcFileName);
            if (ifcProjectEntity != null && ifcProjectEntity.DbEntity != null)
                ifcProjectEntity.DbEntity.Erase();
        }

        /// <summary>
        /// Move object by mocad transformation matrix.
        /// </summary>
        /// <param name="handle">Object to move.</param>
        /// <param name="relativeBasePoint">Moving vector.</param>
        /// <returns>Is object moved.</returns>
        static bool DisplaceObjectByRelativeBasePoint(long handle, Point3d relativeBasePoint)
        {
            // Returns false for handle 0 and for handles that resolve to no object or entity;
            // otherwise it passes on the result of Transform. The point is used as a vector, so an
            // entity at (x, y) ends up at (x + X, y + Y).
            var displaced = false;
            if (handle != 0)
            {

                var mcDbObject = GetMcDbObjectByHandle(handle);
                if (mcDbObject != null && mcDbObject.Entity != null && mcDbObject.Entity.DbEntity != null)
                    displaced = mcDbObject.Entity.DbEntity.Transform(Matrix3d.Displacement(new Vector3d(relativeBasePoint.X, relativeBasePoint.Y, relativeBasePoint.Z)));

            }
            return displaced;
        }

        /// <summary>
        /// Create a floor-plan by child nodes for ifc node of storey type.
        /// </summary>
        /// <param name="nodes">Child ifc nodes.</param>
        static FloorPlan CreateFloorPlan(List<McNetIfcNode> nodes)
        {
            // The keys that already exist in the new plan's NodesByType decide which node types
            // are kept. Nodes are only appended to existing lists, and no key is created here.
            var floorPlan = new FloorPlan();
            foreach (var node in nodes)
            {
                IfcCommonType ifcCommonType = IfcCommonType.Unknown;
                var ifcType = node.IfcType.ToLower();
                // Classification is by substring of the lower-cased type name, and the first match
                // in this order wins; a name containing none of the fragments stays Unknown. For
                // example, a name holding both the window and wall fragments becomes IfcWindow
                // because windows are tested first.
                if(ifcType.Contains(IfcCommonTypeName.Window))
                    ifcCommonType = IfcCommonType.IfcWindow;
                else if (ifcType.Contains(IfcCommonTypeName.Door))
                    ifcCommonType = IfcCommonType.IfcDoor;
                else if (ifcType.Contains(IfcCommonTypeName.Column))
                    ifcCommonType = IfcCommonType.IfcColumn;
                else if (ifcType.Contains(IfcCommonTypeName.Slab))
                    ifcCommonType = IfcCommonType.IfcSlab;
                else if (ifcType.Contains(IfcCommonTypeName.Wall))
                    ifcCommonType = IfcCommonType.IfcWall;
                else if (ifcType.Contains(IfcCommonTypeName.Space))
                    ifcCommonType = IfcCommonType.IfcSpace;
                else if (ifcType.Contains(IfcCommonTypeName.Roof))
                    ifcCommonType = IfcCommonType.IfcRoof;

                if (floorPlan.NodesByType.ContainsKey(ifcCommonType))
                {
                    floorPlan.NodesByType[ifcCommonType].Add(node);

                    // Bounds come from the node's serialized "loops" when at least one loop yields
                    // a box. Otherwise they come from the bounding box of the node's drawing
                    // entity.
                    bool hasLoops = false;
                    if(node.Architecture != null)
                    {
                        var sections = new List<IDictionary<string, object>>();
                        sections.Add(node.Architecture.PositionProperties);
                        sections.Add(node.Architecture.ObjectProperties);
                        sections.Add(node.Architecture.ProjectProperties);

                        IDictionary<string, object> section = null;
                        var parameterName = "loops";
                        // The first section, in position, object, project order, that has a
                        // "loops" key is used; style properties are not searched.
                        foreach (var item in sections)
                        {
                            if (item.ContainsKey(parameterName))
                            {
                                section = item;
                                break;
                            }               
                        }
                        if (section != null)
                        {
                            // Each restored loop widens the plan's box. A loop whose GetBoundBlock
                            // returns null adds nothing and does not count as found.
                            foreach (LocationLoops loop in RestoreLoops(section[parameterName].ToString()))
                            {
                                BoundBlock boundBlock = loop.GetBoundBlock();
                                if (boundBlock != null)
                                {
                                    floorPlan.BoundBlock.MergeWith(boundBlock);
                                    hasLoops = true;
                                }
                            }
                        }
                    }
                    if (!hasLoops)
                    {
                        // Fallback for nodes without usable loops. A handle of zero or below, or
                        // one with no entity, gives null and leaves the box unchanged.
                        var boundBlock = GetBoundBlockByHandle(node.Handle);
                        if (boundBlock != null)
                            floorPlan.BoundBlock.MergeWith(boundBlock);
                    }
                }

            }
            // Merging with a degenerate box at the origin makes the plan's box always contain (0,
            // 0, 0). Example: geometry spanning X 1000..5000 yields a box of X 0..5000, so the
            // origin takes part in centring. A plan with no bounded nodes keeps only the origin
            // point.
            floorPlan.BoundBlock = floorPlan.BoundBlock.MergeWith(new BoundBlock(new Point3d(), new Point3d()));
            return floorPlan;
        }

        /// <summary>
        /// Maps a classified IFC type to a new native object. Roofs and slabs both become McSlab,
        /// and Unknown or any other value gives null, which the caller skips.
        /// </summary>
        static McObject CreateMcObjectByIfcCommonType(IfcCommonType ifcCommonType)
        {
            McObject result = null;
            switch (ifcCommonType)
            {
                case IfcCommonType.IfcDoor:
                    result = new McPTDoor();
                    break;
                case IfcCommonType.IfcWindow:
                    result = new McPTWindow();
                    break;
                case IfcCommonType.IfcWall:
                    result = new McPTWall();
                    break;
                case IfcCommonType.IfcRoof:
                case IfcCommonType.IfcSlab:
                    result = new McSlab();
                    break;
                case IfcCommonType.IfcColumn:
                    result = new McPTColumn();
                    break;
                case IfcCommonType.IfcSpace:
                    result = new McRoom();
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// The format's entity is updated before FormatSelector picks the sheet size for the given
        /// box.
        /// </summary>
        static Pelvira.Symbols.McFormat CreateFormat(BoundBlock boundBlock)
        {
            McFormat format = new McFormat();
            format.DbEntity.Update();
            FormatSelector formatSelector = new FormatSelector();
            formatSelector.SelectFormat(format, boundBlock);

            return format;
        }
        /// <summary>
        /// Builds a linear axis labelled markerText whose end lies one drawing unit from the start,
        /// along +X when isHorizontal is true and along +Y otherwise. Example: a horizontal axis
        /// starting at (10, 20, 0) ends at (11, 20, 0). TypeAxis is set to MLINEAR before the
        /// points, because SetObjectProperty only handles "Axis start" and "Axis end" in its
        /// linear-axis branch. The axis is not added to the document here.
        /// </summary>
        static McAxisEntity CreateAxis(string markerText, Point3d startPoint, bool isHorizontal)
        {
            var axisDimension = new McAxisEntity();
            var axis = axisDimension.Axis;
            axis.TypeAxis = Axis_type.MLINEAR;
            axis.Methods.Markers.First.Value = markerText;
            SetObjectProperty(axisDimension.DbEntity, "Axis start", startPoint, null, null);
            SetObjectProperty(axisDimension.DbEntity, "Axis end", startPoint + new Vector3d(isHorizontal ? 1 : 0, isHorizontal ? 0 : 1, 0), null, null);
            return axisDimension;
        }

        /// <summary>
        /// Create project objects by cad objects in model space
        /// </summary>
        /// <param name="floorPlan">Floor-plan for objects with properties.</param>
        /// <param name="floorPlanBasePointCenteredInFormat">New project objects basae point.</param>
        static void CreatePlanTracerObjectsOnDrawing(FloorPlan floorPlan, Point3d floorPlanBasePointCenteredInFormat, out HashSet<long> unconvertedIfcHandles)
        {
            // Gathers the IFC handles of nodes that produce no lasting native object;
            // IfcImportPlans keeps those originals.
            unconvertedIfcHandles = new HashSet<long>();
            // Maps each node Id to the object created for it, so that a later wall object whose
            // "ParentPosId" names an earlier node can be attached to that wall. The lookup only
            // succeeds when the parent was created earlier in the enumeration of NodesByType, and
            // a repeated node Id makes Add throw.
            var idToMcObjectDictionaryForAddingTheRefarencesBetweenObjects = new Dictionary<string, McObject>();
            foreach (var ifcNodesByType in floorPlan.NodesByType)
            {
                var ifcCommonType = ifcNodesByType.Key;
                var nodes = ifcNodesByType.Value;
                // Unknown nodes are left to IfcImportPlans, which moves the originals instead.
                if (ifcCommonType != IfcCommonType.Unknown)
                {
                    foreach (var node in nodes)
                    {
                        // Nodes without Architecture data produce nothing and are not reported, so
                        // their handles stay in the erase set.
                        if(node.Architecture != null)
                        {
                            if (ifcCommonType == IfcCommonType.IfcDoor 
                                || ifcCommonType == IfcCommonType.IfcWindow)
                            {
                                // A door or window whose position section holds only a "tfm" entry
                                // carries none of the position keys that SetObjectProperty
                                // handles. Its IFC original is therefore kept, and no object is
                                // built for it.
                                if (node.Architecture.PositionProperties.Count == 1 && node.Architecture.PositionProperties.ContainsKey("tfm"))
                                {
                                    unconvertedIfcHandles.Add(node.Handle);
                                    continue;
                                }
                            }
                            var mcObject = CreateMcObjectByIfcCommonType(ifcCommonType);
                            if (mcObject != null)
                            {
                                var mcDbEntity = mcObject.Cast<McDbEntity>();
                                if (mcDbEntity != null)
                                {
                                    // The object is registered and added to the document before
                                    // any property is set, so every property is applied to an
                                    // object that already lives in the document.
                                    idToMcObjectDictionaryForAddingTheRefarencesBetweenObjects.Add(node.Id.ToString(), mcObject);
                                    mcDbEntity.AddToCurrentDocument();

                                    var architectureDescription = new List<IDictionary<string, object>>()
                                    {
                                        node.Architecture.PositionProperties,
                                        node.Architecture.ObjectProperties,
                                        node.Architecture.ProjectProperties,
                                        node.Architecture.StyleProperties
                                    };
                                    // The column template is applied before the sections are
                                    // walked, so the individual values from the sections are
                                    // written after it.
                                    if (ifcCommonType == IfcCommonType.IfcColumn)
                                        SetColumnTemplate(mcObject, architectureDescription);
                                    // Sections are applied in position, object, project, style
                                    // order. A key present in more than one section is written
                                    // once per occurrence, and the last write counts.
                                    foreach (var section in architectureDescription)
                                    {
                                        foreach (var parameter in section)
                                        {
                                            var propertyName = parameter.Key;
                                            var propertyValue = parameter.Value;
                                            object owner = null;
                                            // Only entities deriving from McPTWallObjectBase get
                                            // an owner for "ParentPosId". An unknown parent Id
                                            // leaves the owner null, and SetObjectProperty then
                                            // adds nothing.
                                            if (propertyName == "ParentPosId" && mcDbEntity.Entity is McPTWallObjectBase)
                                            {
                                                string parentId = propertyValue.ToString();
                                                if (idToMcObjectDictionaryForAddingTheRefarencesBetweenObjects.ContainsKey(parentId))
                                                    owner = idToMcObjectDictionaryForAddingTheRefarencesBetweenObjects[parentId];
                                            }

                                            // Every key is offered to SetObjectProperty together
                                            // with the storey offset; keys it does not recognise
                                            // are ignored.
                                            bool hasBeenSet = FloorPlansMethods.SetObjectProperty(mcDbEntity, propertyName, propertyValue, floorPlanBasePointCenteredInFormat, owner);
                                        }
                                    }

                                    // Materials are copied only onto walls and slabs;
                                    // AddMaterialToObject ignores every other kind.
                                    foreach (var material in node.Architecture.Materials)
                                    {
                                        FloorPlansMethods.AddMaterialToObject(material, mcDbEntity);
                                    }

                                    // The room marker is placed after the loops have been set,
                                    // because it is positioned at the centre of the first loop's
                                    // external contour.
                                    if (ifcCommonType == IfcCommonType.IfcSpace)
                                        CreateRoomMarkerOnDrawing(mcObject);

                                    mcDbEntity.Update();
                                    // After Update, an object with an invalid or zero-radius
                                    // bounding box is erased as empty. For columns, doors,
                                    // windows, walls and points, the IFC handle is then reported
                                    // so the original survives. Empty slabs, roofs and spaces
                                    // leave their originals in the erase set.
                                    if (!mcDbEntity.BoundingBox.IsValid || Util.FEQ(mcDbEntity.BoundingBox.AsSphere().Radius, 0))
                                    {
                                        mcDbEntity.Erase();
                                        if (ifcCommonType == IfcCommonType.IfcColumn
                                            || ifcCommonType == IfcCommonType.IfcDoor || ifcCommonType == IfcCommonType.IfcWindow
                                            || ifcCommonType == IfcCommonType.IfcWall || ifcCommonType == IfcCommonType.IfcPoint)
                                            unconvertedIfcHandles.Add(node.Handle);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Places a standard plan marker at the centre of the bounding box of the first loop's
        /// external contour. Objects that are not rooms get no marker, and neither do rooms without
        /// loops or with a null first loop, external contour or box.
        /// </summary>
        static void CreateRoomMarkerOnDrawing(McObject mcObject)
        {
            if (mcObject is McRoom)
            {
                var room = (McRoom)mcObject;
                if(room != null && room.Loops != null && room.Loops.Count != 0)
                {
                    var loop = room.Loops.First();
                    if(loop != null && loop.External != null)
                    {
                        var boundBlock = loop.External.boundBlock();
                        if(boundBlock != null)
                            room.AddStandardMarkerAtLocation(McRoomDrawType.PLAN, boundBlock.Center);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a horizontal axis labelled "1" and a vertical axis labelled "A", both starting at
        /// the given point.
        /// </summary>
        static void CreateBasePointAxes(Point3d startPoint)
        {
            var horizontalityAxisDimension = CreateAxis("1", startPoint, true);
            horizontalityAxisDimension.DbObject.AddToCurrentDocument();
            var verticalityAxisDimension = CreateAxis("A", startPoint, false);
            verticalityAxisDimension.DbObject.AddToCurrentDocument();
        }

        /// <summary>
        /// Shows a single-selection dialog filtered to .ifc files. ShowDialog returns a nullable
        /// bool and only true yields a path. Cancel or a null result returns the empty string,
        /// which IfcImportPlans treats as an abort.
        /// </summary>
        static string GetIfcFileNameByOpenFileDialog()
        {
            string ifcFileName = string.Empty;
            var openFileDialog = new OpenFileDialog();

            openFileDialog.Title = Pelvira.Architecture.Properties.Resources.IfcImportCommand_DialogCaption;
            openFileDialog.FileName = "";
            openFileDialog.DefaultExt = ".ifc";
            openFileDialog.Filter = "IFC files (.ifc)|*.ifc";
            openFileDialog.Multiselect = false;
            var result = openFileDialog.ShowDialog();
            if (result == true)
                ifcFileName = openFileDialog.FileName;

            return ifcFileName;
        }

        /// <summary>
        /// The client box is multiplied by the format scale, while the plan box is used as it is.
        /// Each coordinate is origin + client base × scale + half the spare width − plan base, and
        /// Z is always 0. Example: origin X 0, client base X 10, scale 100, client width 400, plan
        /// width 30000 and plan base X 5000 give 0 + 1000 + (40000 − 30000) / 2 − 5000 = 1000.
        /// Moving the plan by 1000 puts its left edge at 6000, leaving 5000 of margin on each side.
        /// </summary>
        static Point3d GetFloorPlanBasePointCenteredInFormat(McFormat format, FloorPlan floorPlan)
        {
            BoundBlock formatBoundBlock = format.GetClient();
            double formatScale = format.DbEntity.Scale;
            return new Point3d(format.Origin.X + formatBoundBlock.BasePoint.X * formatScale + (formatBoundBlock.SizeByX * formatScale - floorPlan.BoundBlock.SizeByX) * 0.5 - floorPlan.BoundBlock.BasePoint.X,
                               format.Origin.Y + formatBoundBlock.BasePoint.Y * formatScale + (formatBoundBlock.SizeByY * formatScale - floorPlan.BoundBlock.SizeByY) * 0.5 - floorPlan.BoundBlock.BasePoint.Y,
                               0);
        }

        /// <summary>
        /// Collects all descendants depth-first, with each child followed directly by its own
        /// descendants. Indices outside the node list and null entries are skipped. A node reached
        /// through two parents is added once per path.
        /// </summary>
        static List<McNetIfcNode> GetAllNodeChilds(McNetIfcNode node, List<McNetIfcNode> allIfcFileNodes)
        {
            var result = new List<McNetIfcNode>();
            if (node.ChildrenIndices.Count != 0)
            {
                var ifcFileNodesCount = allIfcFileNodes.Count;
                foreach (var childIndex in node.ChildrenIndices)
                {
                    if (childIndex >= 0 && childIndex < ifcFileNodesCount)
                    {
                        var childNode = allIfcFileNodes[childIndex];
                        if(childNode != null)
                        {
                            result.Add(childNode);
                            result.AddRange(GetAllNodeChilds(childNode, allIfcFileNodes));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Resolves a positive handle to its database object. Zero, negative, null-id and
        /// missing-object cases all return null.
        /// </summary>
        static McDbObject GetMcDbObjectByHandle(long handle)
        {
            McDbObject mcDbObject = null;
            if (handle > 0)
            {
                var objectId = McObjectId.FromHandle(handle);
                if (!objectId.IsNull)
                {
                    var mcObject = objectId.GetObject();
                    if (mcObject != null)
                        mcDbObject = mcObject.Cast<McDbObject>();
                }
            }
            return mcDbObject;
        }

        /// <summary>
        /// Uses the same resolution as GetMcDbObjectByHandle but returns the entity's bounding box.
        /// It returns null when the handle does not lead to an entity.
        /// </summary>
        static BoundBlock GetBoundBlockByHandle(long handle)
        {
            BoundBlock boundBlock = null;
            if (handle > 0)
            {
                var objectId = McObjectId.FromHandle(handle);
                if (!objectId.IsNull)
                {
                    var mcObject = objectId.GetObject();
                    if (mcObject != null)
                    {
                        var mcEntity = mcObject.Cast<McDbEntity>();
                        if (mcEntity != null)
                            boundBlock = mcEntity.BoundingBox;
                    }
                }
            }
            return boundBlock;
        }

        /// <summary>
        /// Applies the first "template_id" found across the groups, in the given order, whose value
        /// is a boxed Int64. A value of another type is skipped and the search goes on. Objects
        /// other than columns are left untouched.
        /// </summary>
        static void SetColumnTemplate(McObject mcObject, List<IDictionary<string, object>> architecturePropertiesGroups)
        {
            if(mcObject is McPTColumn) 
            {
                var column = (McPTColumn)mcObject;
                foreach (var keyValuePairGroup in architecturePropertiesGroups)
                {
                    if (keyValuePairGroup.ContainsKey("template_id"))
                    {
                        var templateValue = keyValuePairGroup["template_id"];
                        if (templateValue is Int64)
                        {
                            column.SetTemplate((Int64)templateValue, true);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one IFC property onto a native object by testing the entity kind in a fixed
        /// order: wall objects, walls, slabs, columns, rooms, formats and axes. Within a matching
        /// kind, a recognised name returns true even when the value has the wrong type and nothing
        /// changes. A name the kind does not recognise falls through to the later checks, and the
        /// method returns false when no branch handles it. Points and angles are shifted through
        /// GetTfm, and a null base point leaves them unchanged.
        /// </summary>
        public static bool SetObjectProperty(McDbObject mcDbObject, string propertyName, object propertyValue, Point3d? floorPlanBasePointCenteredInFormat, object owner)
        {
            var entity = mcDbObject.Entity;

            // Properties of doors, windows and other wall-hosted objects. "Representation" is
            // handled here for these objects, before the wall branch is reached.
            if (entity is McPTWallObjectBase)
            {
                if (!((entity as McPTWallObjectBase) is McPTWallObjectBase wallObject))
                    return false;

                switch (propertyName)
                {
                    case "template_id":
                        if (propertyValue is Int64)
                            wallObject.SetTemplate((Int64)propertyValue, true);
                        return true;
                    // The insert point is shifted by the storey offset.
                    case "pPosition":
                        if (propertyValue is Point3d)
                        {
                            var newInsertPoint1 = (Point3d)propertyValue;
                            wallObject.InsertPoint = newInsertPoint1.TransformBy(GetTfm(floorPlanBasePointCenteredInFormat));
                        }
                        return true;
                    // The incoming radian value is passed through Util.R2A, run through
                    // TransformDegreeAngle with the offset, and stored as Angle.
                    case "radianAngle":
                        if (propertyValue is Double)
                        {
                            var radianAngle = (double)propertyValue;
                            wallObject.Angle = TransformDegreeAngle(Util.R2A(radianAngle), GetTfm(floorPlanBasePointCenteredInFormat));
                        }
                        return true;
                    // Adds this object's ID to the owning wall's SubObjects. Without a wall owner,
                    // the key is still reported as handled.
                    case "ParentPosId":
                        if (owner is McPTWall)
                            ((McPTWall)owner).SubObjects.Add(wallObject.ID);
                        return true;
                    case "Representation":
                        if (TryCastValue<WallObjectRepresentation>(propertyValue, out WallObjectRepresentation objectRepresentation))
                            wallObject.Representation = objectRepresentation;
                        return true;
                    case "rLength":
                        if (propertyValue is Double)
                            wallObject.Width = (Double)propertyValue;
                        return true;
                    case "H1":
                        if (propertyValue is Double)
                            wallObject.Height = (Double)propertyValue;
                        return true;
                    // Only windows take the panel disposition; for doors the key is accepted and
                    // ignored.
                    case "rDisp":
                        if (wallObject is McPTWindow && propertyValue is Double)
                            ((McPTWindow)wallObject).PanelDisposition = (Double)propertyValue;
                        return true;
                    case "OperationType":
                        // Only 0 and 1 change the door: 0 clears IsMirrorX and 1 sets it, while
                        // any other integer leaves it as it was.
                        if (wallObject is McPTDoor && propertyValue is Int32)
                        {
                            var door = (McPTDoor)wallObject;
                            var param = (int)propertyValue;
                            switch (param)
                            {
                                case 0:
                                    door.IsMirrorX = false;
                                    break;
                                case 1:
                                    door.IsMirrorX = true;
                                    break;
                            }
                        }
                        return true;
                    case "Elevation":
                    case "rHfloor":
                        // These two values are written into the generic ObjectProperties by name,
                        // not to a typed member.
                        if (propertyValue is Double)
                            mcDbObject.ObjectProperties[propertyName] = (double)propertyValue;
                        return true;
                }
            }

            // Wall properties. "Segment" and "is_arc" both set IsArc, and whichever key is applied
            // later wins.
            if (entity is McPTWall)
            {
                if (!((entity as McPTWall) is McPTWall wall))
                    return false;

                switch (propertyName)
                {
                    case "is_arc":
                        if (propertyValue is bool)
                            wall.IsArc = (bool)propertyValue;
                        return true;
                    case "Justify":
                        // TryCastValue accepts the enum itself or a boxed value of its exact
                        // underlying type, so integer codes stored in the IFC data also work.
                        if (TryCastValue<McPTWall.WallJusttify>(propertyValue, out McPTWall.WallJusttify justifyValue))
                            wall.Justtify = justifyValue;
                        return true;
                    case "Type":
                        if (TryCastValue<WallType>(propertyValue, out WallType wallType))
                            wall.WallType = wallType;
                        return true;
                    case "Start point":
                        if (propertyValue is Point3d)
                        {
                            var newStartPoint = (Point3d)propertyValue;
                            var newStartPoint1 = newStartPoint.TransformBy(GetTfm(floorPlanBasePointCenteredInFormat));
                            wall.StartPoint = newStartPoint1;
                        }
                        return true;
                    case "End point":
                        if (propertyValue is Point3d)
                        {
                            var newEndPoint = (Point3d)propertyValue;
                            var newEndPoint1 = newEndPoint.TransformBy(GetTfm(floorPlanBasePointCenteredInFormat));
                            wall.EndPoint = newEndPoint1;
                        }
                        return true;
                    case "bulge":
                        if (propertyValue is Double)
                            wall.Bulge = (double)propertyValue;
                        return true;
                    case "axis_offset":
                        if (propertyValue is Double)
                            wall.BaseLineOffset = (double)propertyValue;
                        return true;
                    case "ComponentsAreReversed":
                        if (propertyValue is Boolean)
                            wall.ComponentsAreReversed = (Boolean)propertyValue;
                        return true;
                    case "Representation":
                        if (TryCastValue<WallRepresentation>(propertyValue, out WallRepresentation wallRepresentation))
                            wall.Representation = wallRepresentation;
                        return true;
                    case "Segment":
                        if (TryCastValue<FloorPlansEnums.WallSegmentType>(propertyValue, out FloorPlansEnums.WallSegmentType wallSegment))
                            wall.IsArc = wallSegment == FloorPlansEnums.WallSegmentType.Arc;
                        return true;
                    case "Height":
                        if (propertyValue is double)
                            wall.Height = (double)propertyValue;
                        return true;
                    case "Width":
                        if (propertyValue is double)
                            wall.Width = (double)propertyValue;
                        return true;
                }
            }

            if (entity is McSlabBase)
            {
                // "SlabType" requires the entity to be a McSlab; for any other slab kind the
                // method returns false for that name.
                if (propertyName == "SlabType")
                {
                    if (!((entity as McSlab) is McSlab wallBase))
                        return false;

                    if (TryCastValue<SlabType>(propertyValue, out SlabType slabType))
                        wallBase.Type = slabType;
                    return true;
                }
                else
                {
                    if (!((entity as McSlabBase) is McSlabBase slab))
                        return false;

                    switch (propertyName)
                    {
                        case "AxisAlignment":
                            if (TryCastValue<SlabAxisAlignment>(propertyValue, out SlabAxisAlignment alignment))
                                slab.AxisAlignment = alignment;
                            return true;

                        case "loops":
                            // Only the first restored LocationLoops becomes the body contour,
                            // shifted by the offset. A string that restores no loops clears the
                            // contour, while a non-string value leaves it alone.
                            var loopsString = propertyValue as string;
                            if (loopsString != null)
                            {
                                var loops = RestoreLoops(loopsString).ToArray();
                                if (loops.Any())
                                {
                                    Matrix3d newTfm = GetTfm(floorPlanBasePointCenteredInFormat);
                                    slab.BodyContour = loops.First().TransformBy(newTfm);
                                }
                                else
                                    slab.BodyContour = null;
                            }
                            return true;

                        case "EdgeType":
                            if (TryCastValue<SlabEdgeType>(propertyValue, out SlabEdgeType edgeType))
                                slab.EdgeType = edgeType;
                            return true;
                        case "EdgeAngle":
                            if (propertyValue is Double)
                                slab.EdgeAngle = (double)propertyValue;
                            return true;

                        case "SlopeAngle":
                            if (propertyValue is Double)
                                slab.SlopeAngle = (double)propertyValue;
                            return true;

                        case "Elevation":
                            if (propertyValue is Double)
                                slab.Elevation = (double)propertyValue;
                            return true;
                        case "PivotAxisStartPoint":
                            if (propertyValue is Point3d)
                            {
                                var startPoint = (Point3d)propertyValue;
                                slab.PivotAxisStartPoint = startPoint.TransformBy(GetTfm(floorPlanBasePointCenteredInFormat));
                            }
                            return true;
                        case "PivotAxisEndPoint":
                            if (propertyValue is Point3d)
                            {
                                var endPoint = (Point3d)propertyValue;
                                slab.PivotAxisEndPoint = endPoint.TransformBy(GetTfm(floorPlanBasePointCenteredInFormat));
                            }
                            return true;
                        case "ComponentsAreReversed":
                            if (propertyValue is Boolean)
                                slab.ComponentsAreReversed = (bool)propertyValue;
                            return true;
                        case "FloorRW":
                            // Written into the first StoreyDynamicProperty of the slab, if it has
                            // one; otherwise the value is dropped.
                            var floorRw = propertyValue as string;
                            if (floorRw != null)
                            {
                                var storeyProperty = slab.DynamicProperties.OfType<StoreyDynamicProperty>().FirstOrDefault();
                                if(storeyProperty != null)
                                    storeyProperty.SetValue(floorRw, false);
                            }
                            return true;
                    }
                }
            }

            if (entity is McPTColumn)
            {
                if (!((entity as McPTColumn) is McPTColumn column))
                    return false;

                switch (propertyName)
                {
                    case "pPosition":
                        if (propertyValue is Point3d)
                        {
                            var newInsertPoint = (Point3d)propertyValue;
                            column.InsertPoint = newInsertPoint.TransformBy(GetTfm(floorPlanBasePointCenteredInFormat));
                        }
                        return true;

                    case "radianAngle":
                        if (propertyValue is Double)
                        {
                            var radianAngle = (double)propertyValue;
                            column.Angle = TransformDegreeAngle(Util.R2A(radianAngle), GetTfm(floorPlanBasePointCenteredInFormat));
                        }
                        return true;
                    // Column sizes go into the generic ObjectProperties by name.
                    case "rH":
                    case "rL":
                    case "rColumnRadius":
                    case "rHeight":
                        if (propertyValue is Double)
                            mcDbObject.ObjectProperties[propertyName] = (double)propertyValue;
                        return true;
                }
            }

            if (entity is McRoom)
            {
                if (!((entity as McRoom) is McRoom room))
                    return false;

                switch (propertyName)
                {
                    case "loops":
                        var loopsString = propertyValue as string;
                        if (loopsString != null)
                        {
                            var newTfm = GetTfm(floorPlanBasePointCenteredInFormat);
                            var loops = RestoreLoops(loopsString);

                            // When the loop count matches, loops are replaced in place by index;
                            // otherwise the list is cleared and rebuilt. Example: a room with one
                            // loop receiving two is cleared and gets both, while receiving one
                            // just replaces index 0.
                            if (room.Loops.Count != loops.Count)
                            {
                                room.Loops.Clear();
                                foreach (var loop in loops)
                                    room.Loops.Add(loop.TransformBy(newTfm));
                            }
                            else
                                for (int i = 0; i < loops.Count; i++)
                                    room.Loops[i] = loops[i].TransformBy(newTfm);
                        }
                        return true;
                    case "number":
                        if (propertyValue is string)
                            room.Number = propertyValue.ToString();
                        return true;
                    case "description":
                        if (propertyValue is string)
                            room.Description = propertyValue.ToString();
                        return true;
                    case "draw_boundary":
                        if (propertyValue is bool)
                            room.ShowBorder = (bool)propertyValue;
                        return true;
                    case "height":
                        if (propertyValue is double)
                            room.Height = (double)propertyValue;
                        return true;
                }
            }

            if (entity is Pelvira.Symbols.McFormat)
            {
                if (!((entity as Pelvira.Symbols.McFormat) is Pelvira.Symbols.McFormat mcFormat))
                    return false;

                switch (propertyName)
                {
                    case "Origin":
                        // GetTfm(null) is the identity, so the origin is stored exactly as given.
                        if (propertyValue is Point3d)
                        {
                            var newOriginPoint = (Point3d)propertyValue;
                            var newOriginPoint1 = newOriginPoint.TransformBy(GetTfm(null));
                            mcFormat.Origin = newOriginPoint1;
                        }
                        return true;
                    case "Format":
                        if (TryCastValue<Pelvira.Symbols.McFormat.FormatSize>(propertyValue, out Pelvira.Symbols.McFormat.FormatSize format))
                            mcFormat.Format = format;
                        return true;
                    case "Orientation":
                        if (propertyValue is bool)
                            mcFormat.Horizontal = (bool)propertyValue;
                        return true;
                }
            }

            // Axis kinds are told apart by TypeAxis, and the axis is cast to the matching specific
            // class; the entity is read through entity.DbEntity.Entity.
            if (entity.DbEntity.Entity is Pelvira.Symbols.McAxisEntity)
            {
                var axisEntity = ((Pelvira.Symbols.McAxisEntity)entity.DbEntity.Entity).Axis;
                var typeAxis = axisEntity.TypeAxis;
                if (typeAxis == Axis_type.MCIRCLE)
                {
                    var circleAxis = (Pelvira.Symbols.McBasicAxis.McAxisSpecificCirc)axisEntity;
                    switch (propertyName)
                    {
                        // Axis values always use the identity transform, so points pass through
                        // unchanged. TransformRadianAngle still re-expresses each angle as the
                        // angle from the X axis about Z.
                        case "Axis marker angle":
                            if (propertyValue is Double)
                            {
                                var radianAngle = (double)propertyValue;
                                var newTfm = GetTfm(null);
                                circleAxis.Markers.MarkerAngle = TransformRadianAngle(radianAngle, newTfm);
                            }
                            return true;
                        case "Axis center":
                            if (propertyValue is Point3d)
                            {
                                var newCenterPoint = (Point3d)propertyValue;
                                circleAxis.Center = newCenterPoint.TransformBy(GetTfm(null));
                            }
                            return true;
                    }
                }
                else if(typeAxis == Axis_type.MARC)
                {
                    var arcAxis = (Pelvira.Symbols.McBasicAxis.McAxisSpecificArc)axisEntity;
                    switch (propertyName)
                    {
                        case "Axis center":
                            if (propertyValue is Point3d)
                            {
                                var newCenterPoint = (Point3d)propertyValue;
                                arcAxis.Center = newCenterPoint.TransformBy(GetTfm(null));
                            }
                            return true;
                        case "Axis start angle":
                            if (propertyValue is Double)
                                arcAxis.StartAngle = TransformRadianAngle((double)propertyValue, GetTfm(null));
                            return true;
                        case "Axis end angle":
                            if (propertyValue is Double)
                                arcAxis.EndAngle = TransformRadianAngle((double)propertyValue, GetTfm(null));
                            return true;
                    }
                }
                else if (typeAxis == Axis_type.MLINEAR)
                {
                    var linearAxis = (Pelvira.Symbols.McBasicAxis.McAxisSpecificLinear)axisEntity;
                    switch (propertyName)
                    {
                        case "Axis start":
                            if (propertyValue is Point3d)
                            {
                                var newPoint = (Point3d)propertyValue;
                                linearAxis.StartPoint = newPoint.TransformBy(GetTfm(null));
                            }
                            return true;
                        case "Axis end":
                            if (propertyValue is Point3d)
                            {
                                var newPoint = (Point3d)propertyValue;
                                linearAxis.EndPoint = newPoint.TransformBy(GetTfm(null));
                            }
                            return true;
                    }
                }
            }

            // Reached for names no branch recognised, or for entities of none of the handled
            // kinds.
            return false;
        }

        /// <summary>
        /// Copies only colour and width into a new MaterialLayer and appends it to a wall's or
        /// slab's Materials. Other entities get nothing, and no duplicate check is made.
        /// </summary>
        public static void AddMaterialToObject(ArchMaterial material, McDbObject mcDbEntity)
        {
            var entity = mcDbEntity.Entity;
            var newMaterial = new MaterialLayer();
            newMaterial.Color = material.Color;
            newMaterial.Width = material.Width;

            if (entity is McPTWall)
                (entity as McPTWall).Materials.Add(newMaterial);
            else if (entity is McSlabBase)
                (entity as McSlabBase).Materials.Add(newMaterial);
        }

        /// <summary>
        /// Each inner list describes one location: its first polyline becomes the external contour
        /// and the rest become inner contours. The deserialized lists are changed in place by
        /// removing that first item, and each inner list must hold at least one polyline. A string
        /// that restores nothing gives an empty list.
        /// </summary>
        public static List<LocationLoops> RestoreLoops(string stringValue)
        {
            var valueList = RestoreObject<List<List<Polyline3d>>>(stringValue);
            if (valueList != null)
            {
                var loops = new List<LocationLoops>();
                foreach (var list in valueList)
                {
                    var external = list[0];
                    list.RemoveAt(0);
                    loops.Add(new LocationLoops(external, list));
                }
                return loops;
            }
            else
                return new List<LocationLoops>();
        }

        /// <summary>
        /// Restores the object.
        /// </summary>
        /// <typeparam name="T">A parameter type</typeparam>
        /// <param name="stringValue">The string representation of object.</param>
        /// <returns>An restored object</returns>
        public static T RestoreObject<T>(string stringValue) where T : class
        {
            // A null string gives null.
            if (stringValue == null)
                return default(T);
            // Strings starting with "1;" carry Base64 after the prefix, which is read with
            // BinaryFormatter and BimGeometryBinder. A SerializationException gives null, and so
            // does a result of another type, through the as cast. A FormatException from Convert
            // on invalid Base64 is not caught here.
            if (stringValue.StartsWith("1;"))
            {
                var stream = new MemoryStream(Convert.FromBase64String(stringValue.Substring(2)));
                var formatter = new BinaryFormatter();
                formatter.Binder = new BimGeometryBinder();
                try
                {
                    return formatter.Deserialize(stream) as T;
                }
                catch (System.Runtime.Serialization.SerializationException)
                {
                    return default(T);
                }
            }
            else
            {
                // Any other string goes to McEntity.DeserializeNewFromBase64String, and a result
                // that is not a T becomes null.
                return McEntity.DeserializeNewFromBase64String(stringValue) as T;
            }
        }

        /// <summary>
        /// Try to cast traget value type to choosen type
        /// </summary>
        /// <param name="value">Value to cast.</param>
        /// <param name="typedValue">Value after cast.</param>
        /// <typeparam name="TTargetType">A parameter type.</typeparam>
        static bool TryCastValue<TTargetType>(object value, out TTargetType typedValue)
        {
            // Succeeds when the boxed value is already the target type. For an enum target, it
            // also succeeds when the value's runtime type is exactly the enum's underlying type,
            // because the runtime permits unboxing between the two. Example: a boxed Int32 2 cast
            // to an Int32-based enum gives that enum's value 2. A boxed Int64 for an Int32-based
            // enum fails and returns default.
            if (value is TTargetType)
            {
                typedValue = (TTargetType)value;
                return true;
            }
            else
            {
                var type = typeof(TTargetType);
                if (type.IsEnum && Enum.GetUnderlyingType(type) == value.GetType())
                {
                    typedValue = (TTargetType)value;
                    return true;
                }
            }

            typedValue = default(TTargetType);
            return false;
        }

        /// <summary>
        /// Null means no shift and gives the identity. Otherwise the result is a displacement by
        /// the point's coordinates taken as a vector, which is how the storey offset is applied.
        /// </summary>
        static Matrix3d GetTfm(Point3d? point)
        {
            if (point == null)
                return Matrix3d.Identity;
            else
                return Matrix3d.Displacement(((Point3d)point).GetAsVector());
        }

        /// <summary>
        /// Wraps TransformRadianAngle for angles stored in degrees: the value is converted with
        /// Util.A2R, transformed, then converted back with Util.R2A.
        /// </summary>
        internal static double TransformDegreeAngle(double degreeAngle, Matrix3d transformMatrix)
        {
            return Util.R2A(TransformRadianAngle(Util.A2R(degreeAngle), transformMatrix));
        }

        /// <summary>
        /// Turns the angle into a unit direction in the XY plane, transforms that direction, and
        /// measures the result from the X axis about the Z axis. Example: π/2 gives the direction
        /// (0, 1, 0) before the transform.
        /// </summary>
        static double TransformRadianAngle(double radianAngle, Matrix3d transformMatrix)
        {
            var direction = new Vector3d(Math.Cos(radianAngle), Math.Sin(radianAngle), 0);
#pragma warning disable CS0618 // Тип или член устарел
            direction = direction.TransformBy(transformMatrix);
#pragma warning restore CS0618 // Тип или член устарел
            return Vector3d.XAxis.GetAngleTo(direction, Vector3d.ZAxis);
        }

        static void PrintArchitecture(McNetIfcNode node)
        {
            if (node.Architecture == null)
                return;
            foreach (var section in node.Architecture.PositionProperties)
            {
            }
            foreach (var section in node.Architecture.ObjectProperties)
            {
            }
            foreach (var section in node.Architecture.ProjectProperties)
            {
            }
            foreach (var section in node.Architecture.StyleProperties)
            {
            }
            foreach (var material in node.Architecture.Materials)
            {
            }
        }
    }
}
