/*
 * Two helpers for architectural objects. PrjToPTPropMap reports whether a named property of an
 * object kind is a position property; its table is built once by the static constructor, and only
 * walls have entries. WallObjectOwnerSyncronizer keeps a wall object tied to the right host wall.
 * It finds the current parent from the entity's WallID or, failing that, from the object's storey
 * plan. It then either moves the object between walls' SubObjects lists or records the parent
 * position on the object's position node.
 */
using System.Collections.Generic;
using System.Linq;

using Pelvira.Architecture.Persistance;
using Pelvira.DatabaseServices;
using Brilelio.ComponentModel;
using ArchitectureResources = Pelvira.Architecture.Properties.Resources;

namespace Pelvira.Architecture
{
    static class PrjToPTPropMap
    {
        static readonly Dictionary<string, IEnumerable<string>> positionPropertyPrjNames;
        static PrjToPTPropMap()
        {
            positionPropertyPrjNames = new Dictionary<string, IEnumerable<string>>();
            positionPropertyPrjNames[ARRoot.Keys.Wall] = new List<string>() { ARRoot.PropertyNames.Wall.StartPoint, ARRoot.PropertyNames.Wall.EndPoint, ARRoot.PropertyNames.Wall.IsArc, ARRoot.PropertyNames.Wall.Bulge };
            positionPropertyPrjNames[ARRoot.Keys.Column] = new List<string>();
            positionPropertyPrjNames[ARRoot.Keys.Door] = new List<string>();
            positionPropertyPrjNames[ARRoot.Keys.Window] = new List<string>();
        }

        /// <summary>
        /// Unknown kinds, and kinds with empty lists (column, door, window), return false. For
        /// example, (Wall, "bulge") is true and (Door, "bulge") is false.
        /// </summary>
        internal static bool IsPositionProperty(string archObjectType, string propertyName)
        {
            IEnumerable<string> propsList;
            if (positionPropertyPrjNames.TryGetValue(archObjectType, out propsList)
                && propsList != null && propsList.Contains(propertyName))
                return true;

            return false;
        }
    }

    static class WallObjectOwnerSyncronizer
    {
        /// <summary>
        /// Does nothing when the current parent's position equals the new one. Otherwise the object
        /// is removed from the old wall's SubObjects. It is then added to the wall instance of
        /// newParentPosition on its own storey plan, and its InStoreyLevel is set from its height
        /// above floor (default 0). If that position has no wall on this plan, a non-main node is
        /// erased. A null new parent only detaches the object.
        /// </summary>
        internal static void UpdateWallObjectParentForObject(PositionNode newParentPosition, McPTWallObjectBase wallObject, RepositoryTransaction tr)
        {
            var ctxWallObjParent = GetContextWallObjectParent(wallObject, tr);
            // A storey-plan parent gives a null position, so a null newParentPosition then counts
            // as equal and nothing changes.
            var sLocalParentPosition = ctxWallObjParent is StoreyObjectNode ? ((StoreyObjectNode)ctxWallObjParent).Position : null;

            if (Equals(sLocalParentPosition, newParentPosition) == false)
            {
                var parentWall = ctxWallObjParent as WallNode;
                if (parentWall != null)
                {
                    var mcwall = parentWall.Entity;
                    if (mcwall != null)
                    {
                        mcwall.SubObjects.Remove(wallObject.ID);
					}
                        
                }

                if (newParentPosition != null)
                {
                    var childNode = tr.GetActivatedNodeOf(wallObject) as WallObjectNode;
                    if (childNode != null)
                    {
                        var wallNode = newParentPosition.GetInstanceOn(childNode.StoreyPlan) as WallNode;
                        if (wallNode != null)
                        {
							var newWallParent = wallNode.Entity;
							if (newWallParent != null)
							{
								newWallParent.SubObjects.Add(wallObject.ID);

								var heightAboveFloor = (double)wallObject.DbEntity.ObjectProperties.GetValueEx(ARRoot.PropertyNames.WallObj.HeightAboveFloor, 0d);
								wallObject.DbEntity.ObjectProperties[ARRoot.PropertyNames.InStoreyLevel] = heightAboveFloor; //Расстояние от земной OZ до начала кода объекта
							}
                        }
                        else if (childNode.IsMain == false)
                            childNode.Erase();
                    }
                }
            }
        }

        /// <summary>
        /// Stores the current parent's position on the node; the value is null when the parent is a
        /// storey plan or cannot be found.
        /// </summary>
        internal static void UpdateWallObjectParentForNode(McPTWallObjectBase wallObject, PositionNode wallObjectPositionNode, RepositoryTransaction tr)
        {
            var ctxWallObjParent = GetContextWallObjectParent(wallObject, tr);
            wallObjectPositionNode.ParentPosition = ctxWallObjParent is StoreyObjectNode ? ((StoreyObjectNode)ctxWallObjParent).Position : null;
        }

        /// <summary>
        /// When WallID resolves to an entity, the parent is that entity's activated WallNode, or
        /// null if its node is of another kind. Otherwise the parent is the storey plan of the
        /// object's own WallObjectNode, or null.
        /// </summary>
        internal static ArchNodeBase GetContextWallObjectParent(McPTWallObjectBase wallObject, RepositoryTransaction tr)
        {
            ArchNodeBase result = null;

            var parentEntity = wallObject.WallID.GetObjectOfType<McPtObject>();
            if (parentEntity != null)
            {
                result = tr.GetActivatedNodeOf(parentEntity) as WallNode;
            }
            else
            {
                var wallObjNode = tr.GetActivatedNodeOf(wallObject) as WallObjectNode;
                if (wallObjNode != null)
                    result = wallObjNode.StoreyPlan;
            }
            return result;
        }
    }
}
