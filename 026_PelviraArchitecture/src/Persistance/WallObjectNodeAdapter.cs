namespace Pelvira.Architecture.Persistance
{
    using Pelvira.Architecture.Tools;
    using Pelvira.DatabaseServices;
    using Pelvira.Geometry;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Приспособленец конструктива стены
    /// </summary>
    internal class WallObjectNodeAdapter : ProductNodeAdapterBase
    {
        public WallObjectNodeAdapter(WallObjectNode node)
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
            var o = entity as McPTWallObjectBase;

            if (o != null)
            {
                switch (propertyName)
                {
                    // The second argument to SetTemplate is passed as true here; a value of any
                    // type other than long is ignored, yet the method still reports success.
                    case "template_id": if (nodeValue is long) { o.SetTemplate((long)nodeValue, true); } break;
                    // Project-space point goes into drawing space through GetTfm(); the getter
                    // applies the inverse, so a round trip returns the same point.
                    case "pPosition": if (nodeValue is Point3d) { var p = (Point3d)nodeValue; o.InsertPoint = p.TransformBy(GetTfm()); } break;
                    // The node holds radians and the entity holds degrees: RtoA converts before the
                    // transform, e.g. a node value of π/2 becomes 90 degrees ahead of rotation by
                    // GetTfm().
                    case "radianAngle": if (nodeValue is double) { var a = (double)nodeValue; o.Angle = ArchitectureProjectAdapter.TransformDegreeAngle(Util.RtoA(a), GetTfm()); } break;
                    case "ParentPosId":
                        // Without an owner product there is no node storage to resolve the parent
                        // from, so the value is dropped and the case still returns true.
                        if (nodeValue is McObjectId && _OwnerProduct != null)
                        {
                            var position = _OwnerProduct.NodeStorage.Get<PositionNode>(((McObjectId)nodeValue).ToGuid());
                            UpdateWallObjectParentForObject(position, o, _OwnerProduct.NodeStorage.Transaction);
                        }

                        break;
                    case "Representation":
                        {
                            WallObjectRepresentation representation;
                            if (TryCastValue(nodeValue, out representation))
                            {
                                o.Representation = representation;
                            }
                        }

                        break;
                    default:
                        return base.SetObjectProperty(entity, propertyName, nodeValue);
                }

                // Every handled name reports success, even when the value had the wrong type and
                // nothing was written.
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
        /// <returns>True if value retrieved succesfully.</returns>
        protected override bool GetObjectProperty(McEntity entity, string propertyName, out object objectValue)
        {
            objectValue = null;

            var o = entity as McPTWallObjectBase;

            if (o != null)
            {
                switch (propertyName)
                {
                    case "template_id": objectValue = o.TemplateID; return true;
                    // Inverse of the setter's transform, so the stored point is in project space.
                    case "pPosition": var p = o.InsertPoint; objectValue = p.TransformBy(GetTfm().Inverse()); return true;
                    // Mirror of the setter: transform in degrees first, then convert to radians
                    // with AtoR.
                    case "radianAngle": var a = ArchitectureProjectAdapter.TransformDegreeAngle(o.Angle, GetTfm().Inverse()); objectValue = Util.AtoR(a); return true;
                    // A parent that is not a product node (for example the floor plan itself) is
                    // stored as an empty Guid id.
                    case "ParentPosId": if (_OwnerProduct != null) { var parent = GetContextWallObjectParent(o, _OwnerProduct.NodeStorage.Transaction); var id = parent is ProductNodeBase ? ((ProductNodeBase)parent).Position.Id : Guid.Empty; objectValue = new McObjectId(id); } return true;
                    case "Representation": objectValue = o.Representation; return true;
                    default: return base.GetObjectProperty(entity, propertyName, out objectValue);
                }
            }

            return base.GetObjectProperty(entity, propertyName, out objectValue);
        }

        /// <summary>
        /// Getting a properties list arranged for synchroniztion.
        /// </summary>
        /// <param name="propertySource">An object features source.</param>
        /// <returns>Ordered list of properties.</returns>
        public override List<string> GetPropertiesArrangedForSynchronization(ArchNodeBase propertySource)
        {
            // template_id goes first because applying a template can overwrite other properties,
            // which must then be synced after it.
            var result = base.GetPropertiesArrangedForSynchronization(propertySource);

            result.MoveToFirstPosition("template_id");

            return result;
        }

        /// <summary>
        /// Updates a parent for wallObject to point to the new parent.
        /// </summary>
        /// <param name="newParentPosition">The position of the new parent.</param>
        /// <param name="wallObject">The wallObject object itself.</param>
        /// <param name="tr">Nodes activation transaction.</param>
        private static void UpdateWallObjectParentForObject(PositionNode newParentPosition, McPTWallObjectBase wallObject, NodeStorageTransaction tr)
        {
            var oldParent = GetContextWallObjectParent(wallObject, tr);

            // Parents note owner, not product.
            var oldParentPosition = (oldParent is ProductNodeBase) ? ((ProductNodeBase)oldParent).Position : null;

            // Equal positions, or both null, mean the parent has not changed, so membership and
            // elevation stay as they are.
            if (!Equals(oldParentPosition, newParentPosition))
            {
                var oldParentWall = oldParent as WallNode;
                if (oldParentWall != null)
                {
                    var mcPTWallObjectBase = oldParentWall.Entity;
                    if (mcPTWallObjectBase != null)
                    {
                        mcPTWallObjectBase.SubObjects.Remove(wallObject.ID);
                    }
                }

                // A null new position only detaches the object from its old wall.
                if (newParentPosition != null)
                {
                    var objectNode = tr.GetActivatedNodeOf(wallObject) as WallObjectNode;
                    if (objectNode != null)
                    {
                        var newParentWall = newParentPosition.GetProductInstanceOn(objectNode.FloorPlan) as WallNode;
                        if (newParentWall != null)
                        {
                            var mcPTWallObjectBase = newParentWall.Entity;
                            if (mcPTWallObjectBase != null)
                            {
                                mcPTWallObjectBase.SubObjects.Add(wallObject.ID);
                                // Once the object is hosted by a wall, Elevation is reset to
                                // rHfloor, defaulting to 0.0 when that property is absent.
                                var rHfloor = (double)wallObject.DbEntity.ObjectProperties.GetValueEx("rHfloor", 0.0);
                                wallObject.DbEntity.ObjectProperties["Elevation"] = rHfloor;
                            }
                        }
                        else if (!objectNode.IsMain)
                        {
                            objectNode.Erase();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Getting a wallObject parent note performing a context-wise lookup.
        /// </summary>
        /// <param name="wallObject">The wallObject object itself.</param>
        /// <param name="tr">Nodes activation transaction.</param>
        /// <returns>Wall node corresponging to wall being wallObject parent.</returns>
        private static ArchNodeBase GetContextWallObjectParent(McPTWallObjectBase wallObject, NodeStorageTransaction tr)
        {
            ArchNodeBase parent = null;
            var parentObject = wallObject.WallID.GetObjectOfType<McPtObject>();
            if (parentObject != null)
            {
                var parentNode = tr.GetActivatedNodeOf(parentObject);
                parent = parentNode as WallNode;
            }
            else
            {
                var objectNode = tr.GetActivatedNodeOf(wallObject) as WallObjectNode;
                if (objectNode != null)
                {
                    parent = objectNode.FloorPlan;
                }
            }
            return parent;
        }
    }
}
