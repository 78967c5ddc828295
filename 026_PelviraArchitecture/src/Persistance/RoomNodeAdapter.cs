/*
 * Stores a McRoom's contour loops in a room node as a string and restores them from it. When the
 * node asks for markers, it places a standard room marker. Loops are written through GetTfm() and
 * read through its inverse.
 */
using System;
using System.Linq;

using Pelvira.Symbols;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.Persistance
{
    internal class RoomNodeAdapter : ProductNodeAdapterBase
    {
        public RoomNodeAdapter(RoomNode node)
            : base(node)
        {
        }

        protected override bool SetObjectProperty(McEntity entity, string propertyName, object nodeValue)
        {
            if (entity is McRoom room)
            {
                switch (propertyName)
                {
                    case "loops":
                        var str = nodeValue as string;
                        if (str != null)
                        {
                            var tfm = GetTfm();
                            var loops = ArchitectureProjectAdapter.RestoreLoops(str);
                            // When the loop counts match, each loop is replaced in place;
                            // otherwise the list is rebuilt. For example, three stored loops
                            // applied to a two-loop room clear it and add three.
                            if (room.Loops.Count == loops.Count)
                            {
                                for (int i = 0; i < loops.Count; i++)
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
                        // A value that is not a string leaves the loops untouched but is still
                        // handled.
                        return true;
                }
            }
            return base.SetObjectProperty(entity, propertyName, nodeValue);
        }

        protected override bool GetObjectProperty(McEntity entity, string propertyName, out object objectValue)
        {
            objectValue = null;
            if (entity is McRoom room)
            {
                switch (propertyName)
                {
                    case "loops":
                        var tfm = GetTfm().Inverse();
                        // ToList takes a snapshot of the loops before StoreLoops consumes the lazy
                        // transform.
                        var rmloops = room.Loops.ToList()
                            .Select(contour => contour.TransformBy(tfm));
                        objectValue = ArchitectureProjectAdapter.StoreLoops(rmloops);
                        return true;
                }
            }

            return base.GetObjectProperty(entity, propertyName, out objectValue);
        }

        public override void UpdateEntityFromProjectNode(McDbEntity dbEntity, ArchNodeBase node)
        {
            var roomNode = node as RoomNode;
            var room = dbEntity.Entity as McRoom;
            // Only the node's first contour positions the marker, and nothing is added if markers
            // are off or there is no contour.
            if (roomNode != null && room != null && roomNode.ShowMarkers)
            {
                //Трансформируем и записываем маркер
                var contour = roomNode.Contours.FirstOrDefault();
                if (contour != null)
                {
                    var drawType = McRoomDrawType.Type_1;
                    var boundBlock = room.MarkerBoundBlock(drawType);
                    // The shift is half the marker block's diagonal with Y negated, and it is
                    // subtracted from the contour's center. For example, diagonal (4, 2) gives
                    // shift (2, -1, 0), so center (10, 10) yields insertion (8, 11) before the
                    // transform is applied.
                    var shiftPoint = 0.5 * new Vector3d(boundBlock.Diagonal.X, -boundBlock.Diagonal.Y, 0);

                    var tfm = GetTfm();
                    var pInsert = contour.GetBoundBlock().Center - shiftPoint;
                    pInsert = pInsert.TransformBy(tfm);
                    room.AddStandardMarkerAtLocation(drawType, pInsert);
                }
            }
            // The marker is added before the base update runs.
            base.UpdateEntityFromProjectNode(dbEntity, node);
        }
    }
}
