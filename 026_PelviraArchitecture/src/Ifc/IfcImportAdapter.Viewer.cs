/*
 * Turns IFC objects into architecture nodes one at a time, between StartImportArchNodes and
 * FinishImportArchNodes. Both of these clear the wall map, the style map and the error log, so
 * nothing from an earlier walk carries over. ImportArchNode creates each node under its owner and
 * writes failures to the error log instead of throwing. It appends every result, null included, to
 * the viewer's deferred node list. CreateWallObject builds a wall object placed by the opening it
 * fills.
 */
using System;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.Ifc
{
    // The import of architecture nodes one IFC object at a time, as the IFC viewer calls it while
    // it walks a model (IfcModelAdapter), and the objects set in walls.
    internal partial class IfcImportAdapter
    {
        public void StartImportArchNodes(LorreVan.Model model)
        {
            _model = model;

            _wallMap.Clear();
            _styleMap.Clear();
            _errorLog.Clear();
        }

        public void FinishImportArchNodes()
        {
            _model = null;

            _wallMap.Clear();
            _styleMap.Clear();
            _errorLog.Clear();
        }

        public ArchNodeBase ImportArchNode(ArchNodeBase ownerNode, LorreVan.BaseObject ifcChild)
        {
            ProjectArchNodeBase newNode = null;

            if (ownerNode != null && ifcChild != null)
            {
                // Declared outside the try so that the catch can report the id when it was read
                // before the failure.
                int? ifcId = null;
                try
                {
                    ifcId = ifcChild.IfcId;
                    newNode = this.Create(ownerNode, ifcChild);

                    if (newNode != null)
                    {
                        this.OnArchNodeFilled(newNode);
                    }
                }
                catch (Exception exception)
                {
                    newNode = null;
                    _errorLog.Append($"\nFailed to import IFC-object of type {ifcChild.GetType()}. ");
                    if (ifcId.HasValue)
                    {
                        _errorLog.Append($"IFC_ID = {ifcId.Value}. ");
                    }

                    _errorLog.Append(exception.Message);
                }
            }

            // Added even when null, so every call adds exactly one entry and the index stored
            // below points at this node.
            Pelvira.Ifc.IfcViewer.IfcViewer.DeferredArchNodes.Add(newNode);

            if (newNode != null)
            {
                var posId = newNode.NodeStorage.GetPrjProperty("pos_id");
                if (posId != null && posId is McObjectId)
                {
                    if (!((McObjectId)posId).IsNull)
                    {
                        // Maps the position id's Guid to this node's index, which is Count - 1
                        // right after the Add above.
                        Pelvira.Ifc.IfcViewer.IfcViewer.DeferredArchPosIds.Add(((McObjectId)posId).ToGuid(), Pelvira.Ifc.IfcViewer.IfcViewer.DeferredArchNodes.Count - 1);
                    }
                }
            }

            return newNode;
        }

        private T CreateWallObject<T>(FloorPlanNode owner, Guid wallObjectIfcGuid, LorreVan.Architecture.Opening parentOpening) where T : WallObjectNode
        {
            T result = null;

            // Without an opening there is no wall to place the object in, so nothing is created.
            if (parentOpening == null)
            {
                return null;
            }

            result = this.GetNodeToImportTo(wallObjectIfcGuid, () => owner.CreateProduct<T>());
            if (this.IsValidForUpdate(result))
            {
                result.ParentPosId = this.GetParentWallId(parentOpening);
                var parentWall = parentOpening.ModifiedBuildingElement as LorreVan.AxisWall;
                if (parentWall != null)
                {
                    // The gap on each side between the opening's depth and the wall: a depth of
                    // 300 and a thickness of 250 give (300 - 250) / 2 = 25.
                    result.Gabarit = (parentOpening.RawDepth - parentWall.Thickness) / 2;
                }

                result.InStoreyLevel = parentOpening.StoreyElevation;
            }

            return result;
        }
    }
}
