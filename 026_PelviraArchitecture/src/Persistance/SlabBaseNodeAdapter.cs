/*
 * Maps slab and roof entities to and from their project nodes by property name. SetObjectProperty
 * and GetObjectProperty translate each named value, moving points and contours from project space
 * into entity space with GetTfm on the way in and with its inverse on the way out. When contour
 * embedding is switched on, the two Update overrides first bring the slab's embedded contour
 * elements and the node's embedded ContourNode list into agreement, in the matching direction.
 * Both then hand off to the base class, which also syncs material layers. Subclasses only choose
 * the node type, because the thickness property name is fixed here.
 */
namespace Pelvira.Architecture.Persistance
{
    using Pelvira.Architecture.DynamicProperties;
    using Pelvira.Architecture.Tools;
    using Pelvira.DatabaseServices;
    using Pelvira.DatabaseServices.StandardObjects;
    using Pelvira.Geometry;
    using Pelvira.Projects;
    using Pelvira.Symbols;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Базовый приспособленец конструктива перекрытия
    /// </summary>
    internal abstract class SlabBaseNodeAdapter : MaterialProductNodeAdapterBase
    {
        /// <summary>
        /// This flag is static, so one switch governs every slab adapter. When it is false, both
        /// Update overrides skip contour reconciliation and run only the base logic.
        /// </summary>
        private static bool IsContourEmbeddingEnabled;

        protected SlabBaseNodeAdapter(SlabBaseNode node)
            : base(node)
        {
        }

        /// <summary>
        /// Setting value to the object property identified by the <see cref="propertyName"/>.
        /// </summary>
        /// <param name="entity">The object to set property to.</param>
        /// <param name="propertyName">The name of the property to set, identifies the property.</param>
        /// <param name="nodeValue">New value of the property.</param>
        /// <returns>True if value been set succesfully.</returns>
        protected override bool SetObjectProperty(McEntity entity, string propertyName, object nodeValue)
        {
            // Entities that are not McSlabBase skip the switch and go straight to the base
            // implementation.
            var o = entity as McSlabBase;

            if (o != null)
            {
                // A recognised name returns true even when the value has the wrong type and
                // nothing is assigned. Only unrecognised names fall through to the base.
                switch (propertyName)
                {
                    case "AxisAlignment":
                        {
                            SlabAxisAlignment alignment;
                            if (TryCastValue(nodeValue, out alignment))
                            {
                                o.AxisAlignment = alignment;
                            }
                        }

                        break;

                    // The node stores contours as a string. Only the first restored loop becomes
                    // the body contour, moved into entity space. An empty restore clears the
                    // contour, while a non-string value leaves it unchanged.
                    case "loops":
                        var loops = nodeValue as string;
                        if (loops != null)
                        {
                            var restoredLoops = ArchitectureProjectAdapter.RestoreLoops(loops).ToArray();
                            if (restoredLoops.Any())
                            {
                                var tfm = GetTfm();
                                o.BodyContour = restoredLoops.First().TransformBy(tfm);
                            }
                            else
                            {
                                o.BodyContour = null;
                            }
                        }

                        break;

                    case "EdgeType":
                        {
                            SlabEdgeType type;
                            if (TryCastValue(nodeValue, out type))
                            {
                                o.EdgeType = type;
                            }
                        }

                        break;
                    case "EdgeAngle": if (nodeValue is double) { o.EdgeAngle = (double)nodeValue; } break;
                    case "SlopeAngle": if (nodeValue is double) { o.SlopeAngle = (double)nodeValue; } break;
                    // The node keeps pivot points in project space and this moves them into entity
                    // space. The getter applies the inverse transform, so a set followed by a get
                    // returns the stored point.
                    case "PivotAxisStartPoint": if (nodeValue is Point3d) { o.PivotAxisStartPoint = ((Point3d)nodeValue).TransformBy(GetTfm()); } break;
                    case "PivotAxisEndPoint": if (nodeValue is Point3d) { o.PivotAxisEndPoint = ((Point3d)nodeValue).TransformBy(GetTfm()); } break;
                    case "ComponentsAreReversed": if (nodeValue is bool) { o.ComponentsAreReversed = (bool)nodeValue; } break;
                    // The storey name is written only through the first StoreyDynamicProperty
                    // found; if there is none, the value is dropped. There is no getter case for
                    // FloorRW in this class.
                    case "FloorRW":
                        var storeyName = nodeValue as string;
                        if (storeyName != null)
                        {
                            var dynamicProperty = o.DynamicProperties.OfType<StoreyDynamicProperty>().FirstOrDefault();
                            if (dynamicProperty != null)
                            {
                                dynamicProperty.SetValue(storeyName, false);
                            }
                        }

                        break;

                    default:
                        return base.SetObjectProperty(entity, propertyName, nodeValue);
                }

                return true;
            }

            return base.SetObjectProperty(entity, propertyName, nodeValue);
        }

        /// <summary>
        /// Getting value of the object property identified by the <see cref="propertyName"/>.
        /// </summary>
        /// <param name="entity">The object to get property from.</param>
        /// <param name="propertyName">The name of the property to get, identifies the property.</param>
        /// <param name="objectValue">Retrieved property value.</param>
        /// <returns>True if value retrieved successfully.</returns>
        protected override bool GetObjectProperty(McEntity entity, string propertyName, out object objectValue)
        {
            var o = entity as McSlabBase;

            if (o != null)
            {
                switch (propertyName)
                {
                    case "AxisAlignment": objectValue = o.AxisAlignment; return true;
                    case "loops":
                        // Stores the body contour, if any, as a single loop in project space, mirroring
                        // the setter, which reads only the first loop.
                        var contours = null == o.BodyContour ? new LocationLoops[0]
                            : new[] { o.BodyContour.TransformBy(GetTfm().Inverse()) };
                        objectValue = ArchitectureProjectAdapter.StoreLoops(contours);
                        return true;

                    case "EdgeType": objectValue = o.EdgeType; return true;
                    case "EdgeAngle": objectValue = o.EdgeAngle; return true;
                    case "SlopeAngle": objectValue = o.SlopeAngle; return true;
                    case "PivotAxisStartPoint": var p1 = o.PivotAxisStartPoint; objectValue = p1.TransformBy(GetTfm().Inverse()); return true;
                    case "PivotAxisEndPoint": var p2 = o.PivotAxisEndPoint; objectValue = p2.TransformBy(GetTfm().Inverse()); return true;
                    case "ComponentsAreReversed": objectValue = o.ComponentsAreReversed; return true;
                }
            }

            // Non-slab entities and names not listed in the switch are read by the base.
            return base.GetObjectProperty(entity, propertyName, out objectValue);
        }

        /// <summary>
        /// This is the entity-to-node direction. The slab's embedded contours are mirrored into
        /// ContourNode elements on the node, and then the base runs so that material layers and
        /// ordinary properties are synced afterwards.
        /// </summary>
        protected override void UpdateProjectNodeFromEntityCore(McEntity entity, ProductNodeBase product)
        {
            if (IsContourEmbeddingEnabled)
            {
                var projectNode = product as SlabBaseNode;
                var slab = entity as McSlabBase;
                if (projectNode != null && slab != null)
                {
                    var contourModified = false;

                    // Only contour-type elements that have a database entity are mirrored here.
                    // Embedded elements of other types are left to the removal pass below.
                    foreach (var contour in slab.EmbeddedElements)
                    {
                        if (contour.ElementType == SlabEmbeddedElementType.Contour)
                        {
                            var dbEntity = contour.GetDbEntity();

                            if (dbEntity != null)
                            {
                                var contours = new List<LocationLoops>();
                                foreach (Polyline3d contourPart in contour.Contours)
                                {
                                    // Contour polylines are in entity space on the slab and are
                                    // stored in project space on the node, hence the inverse
                                    // transform.
                                    var temp = (Polyline3d)contourPart.TransformBy(GetTfm().Inverse());
                                    contours.Add(new LocationLoops(temp));
                                }

                                // If a node already exists for the same database entity, it is
                                // updated in place. Otherwise a new ContourNode is created,
                                // registered as embedded with the element's comment and embedding
                                // type, and bound to the entity on the floor plan.
                                var contourNode = (ContourNode)projectNode.FloorPlan.GetProductFor(dbEntity);
                                if (contourNode == null)
                                {
                                    contourNode = new ContourNode(product.FloorPlan);
                                    contourNode.Contours = contours;

                                    projectNode.AddEmbeddedElement(contourNode, contour.Comment, contour.EmbeddingType);

                                    contourModified = true;

                                    ARRoot.InitObjectOnFloorPlan(projectNode.FloorPlan, dbEntity, contourNode, projectNode.NodeStorage.Transaction);
                                }
                                else
                                {
                                    contourNode.Contours = contours;
                                    contourModified = true;
                                }
                            }
                        }
                    }

                    // deleting removed contours
                    var contourIds = slab.EmbeddedElements.Select(elem => elem.ElementId.ToGuid()).ToList();
                    // The id list covers every embedded element on the slab, not just contours. A
                    // node element is therefore erased only when no slab element of any type
                    // shares its database id. Candidates are gathered first and erased in a second
                    // loop, which keeps Erase out of the enumeration.
                    var contourEmbedInfosForRemoval = new List<ContourNode>();
                    foreach (var contourInfo in projectNode.GetEmbeddedElements())
                    {
                        if (!contourIds.Contains(contourInfo.Element.DbEntityId))
                        {
                            contourEmbedInfosForRemoval.Add(contourInfo.Element);
                        }
                    }

                    foreach (var contourNode in contourEmbedInfosForRemoval)
                    {
                        contourNode.Erase();
                    }

                    // Only creations and updates set the flag, so removals alone do not trigger
                    // it. When the flag is set, every object node under every insertion of the
                    // position's storage node is scheduled for update.
                    if (contourModified)
                    {
                        var storage = projectNode.Position.NodeStorage as McPrjNodeStorage;

                        if (storage != null)
                        {
                            foreach (McInsertionNode insN in storage.Node.GetInsertions(false))
                            {
                                foreach (McObjNode objN in insN.GetObjects())
                                {
                                    objN.ScheduleUpdateObject();
                                }
                            }
                        }
                    }
                }
            }

            // The base runs after the contour pass whether or not anything changed.
            base.UpdateProjectNodeFromEntityCore(entity, product);
        }

        /// <summary>
        /// This is the node-to-entity direction. It reads embedded elements from the owning product
        /// rather than from the node argument, trims the slab's list to match, writes each
        /// contour's geometry back, and then calls the base.
        /// </summary>
        public override void UpdateEntityFromProjectNode(McDbEntity dbEntity, ArchNodeBase node)
        {
            if (IsContourEmbeddingEnabled)
            {
                var projectNode = _OwnerProduct as SlabBaseNode;
                var slab = dbEntity.Entity as McSlabBase;
                if (projectNode != null && slab != null)
                {
                    SlabNodeEmbeddedElement[] contourElements = projectNode.GetEmbeddedElements().ToArray();
                    McObjectId[] nodeElementIds = contourElements.Select(info => new McObjectId(info.Element.DbEntityId)).ToArray();

                    // Ids are collected first and removed in a second loop so that the slab's
                    // element collection is not changed while it is being enumerated.
                    var forDelete = new List<McObjectId>();
                    foreach (var contour in slab.EmbeddedElements)
                    {
                        if (!nodeElementIds.Contains(contour.ElementId))
                        {
                            forDelete.Add(contour.ElementId);
                        }
                    }

                    foreach (var contourId in forDelete)
                    {
                        slab.EmbeddedElements.Remove(contourId);
                    }

                    // Only elements whose contour has a database entity of type DbGeometry are
                    // written back, and each one is added to the slab's embedded list again.
                    foreach (SlabNodeEmbeddedElement info in contourElements)
                    {
                        var contour = info.Element;
                        var dbContourEntity = contour.DbEntity;
                        if (dbContourEntity != null)
                        {
                            var id = dbContourEntity.ID;
                            var dbGeometry = id.GetObjectOfType<DbGeometry>();

                            if (dbGeometry != null)
                            {
                                // Only the outer loop of the first contour is used, and it is
                                // transformed from project space into entity space.
                                var geometry = contour.Contours.First().External;
                                geometry = (Polyline3d)geometry.TransformBy(GetTfm());

                                dbGeometry.Geometry = geometry;
                                slab.EmbeddedElements.Add(dbGeometry.ID);
                            }
                        }
                    }
                }
            }

            base.UpdateEntityFromProjectNode(dbEntity, node);
        }

        public override List<string> GetPropertiesArrangedForSynchronization(ArchNodeBase propertySource)
        {
            var result = base.GetPropertiesArrangedForSynchronization(propertySource);

            // This reorders the base result, which for style sources may already lack Thickness,
            // so that EdgeType is synced before the remaining properties.
            result.MoveToFirstPosition("EdgeType");

            return result;
        }

        /// <summary>
        /// The base removes this name from the sync list when the style source's material_layers_id
        /// holds a non-empty layer collection and both names are present in the list.
        /// </summary>
        protected sealed override string GetEntityThicknessPropertyName()
        {
            return "Thickness";
        }
    }
}
