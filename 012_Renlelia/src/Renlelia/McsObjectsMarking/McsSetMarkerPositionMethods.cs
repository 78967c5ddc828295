/*
 * Places markers on the drawing using positions computed earlier. For an entity that is not a
 * room, each marker is placed at its leader and text points. For a room, the count of room-owned
 * area and number markers (chosen through additionalParameters) plus the given markers picks a
 * layout helper that may adjust the text points, and then every marker is placed on the room. The
 * result is true when at least one marker placed successfully.
 */
using System.Collections.Generic;
using System.Linq;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Symbols;
using McBase = Pelvira.Geometry;
using McSymbols = Pelvira.Symbols;
using McDbServices = Pelvira.DatabaseServices;
using SellaTor = Pelvira.Architecture;

namespace Renlelia.McsObjectsMarking
{
    /// <summary>
    /// Класс со статическими функциями для установки позиций маркеров 
    /// для различных объектов 
    /// </summary>
    public class McsSetMarkerPositionMethods
    {

        /// <summary>
        /// Установка прямоугольниками маркеров площади и номера комнаты в помещении
        /// </summary>
        /// <param name="markersPositions"> позиции символов </param>
        /// <param name="objectEntity"> объект </param>
        /// <param name="markers"> символы </param>
        /// <param name="additionalParameters"> маркеры площади и номера помещения </param>
        /// <returns> успех установки </returns>
        public static bool RoomMarkersPlacing(List<AnnotationPos> markersPositions,
                                                  McDbServices.McDbEntity objectEntity, List<McAnnotation> markers,
                                                  List<object> additionalParameters)
        {
            // markersPositions is indexed by each marker's index, so it must hold at least as many
            // entries as there are markers.
            if (objectEntity == null) return false;
            if (markers == null) return false;
            if (markersPositions == null) return false;

            var objDb = McObjectManager.GetObject(objectEntity.ID);

            int successCount = 0;

            if (!(objDb is SellaTor.McRoom))
            {
                for (int i = 0; i < markers.Count; i++)
                {
                    // A single successful placement is enough for a true result; individual
                    // failures are not reported.
                    if (markers[i].Place(markersPositions[i]._connectTo, objectEntity.ID, markersPositions[i]._textPos))
                        successCount++;
                }
                if (successCount > 0)
                    return true;
                return false;
            }



            // additionalParameters[0] selects the room's area marker and [1] its number marker.
            // Anything missing or of another type leaves MarkerNone, and that marker is then not
            // counted.
            var markersPositionsAreaIndex = SellaTor.McRoomDrawType.MarkerNone;
            var markersPositionsRoomNumIndex = SellaTor.McRoomDrawType.MarkerNone;

            if (additionalParameters != null && additionalParameters.Count > 0)
            {
                if (additionalParameters[0] is SellaTor.McRoomDrawType)
                    markersPositionsAreaIndex = (SellaTor.McRoomDrawType)additionalParameters[0];
                if (additionalParameters.Count > 1 && additionalParameters[1] is SellaTor.McRoomDrawType)
                    markersPositionsRoomNumIndex = (SellaTor.McRoomDrawType)additionalParameters[1];
            }


            var currRoom = objDb.Cast<SellaTor.McRoom>();

            var outContour = currRoom.Loops[0].External as McBase.Curve3d;
            McBase.Point3d roomPoint = outContour.boundBlock().Center;

            int iterator = 0;
            double summRads = 0.0;
            double currAreaRad = -1.0;
            double currRoomNumRad = -1.0;
            double tolRoomNum = 0.67;
            double tolArea = 0.67;

            McBase.Vector3d offsetRoomAndArea = new McBase.Vector3d(0.0, 0.0, 0.0);

            // offsetRoomAndArea becomes half the area marker's width to the left and half its
            // height up. The sizes are diagonals scaled by 0.67 and summed; with neither room
            // marker enabled, the sum stays zero.
            if (markersPositionsAreaIndex != SellaTor.McRoomDrawType.MarkerNone)
            {
                McBase.BoundBlock bounds = currRoom.MarkerBoundBlock(markersPositionsAreaIndex);
                double widthArea = bounds.SizeByX;
                double heightArea = bounds.SizeByY;


                offsetRoomAndArea = new McBase.Vector3d(-widthArea / 2, heightArea / 2, 0.0);

                currAreaRad = Renlelia.McsObjectsMarking.McsMarkersPositionsBaseMethods.radiusCirclBy2DBoundBlock(currRoom.MarkerBoundBlock(
                                                                                                markersPositionsAreaIndex)) * tolArea;
                summRads += currAreaRad;
                iterator++;
            }

            if (markersPositionsRoomNumIndex != SellaTor.McRoomDrawType.MarkerNone)
            {
                currRoomNumRad = Renlelia.McsObjectsMarking.McsMarkersPositionsBaseMethods.radiusCirclBy2DBoundBlock(
                                                                                                currRoom.MarkerBoundBlock(
                                                                                                markersPositionsRoomNumIndex)) * tolRoomNum;
                summRads += currRoomNumRad;
                iterator++;
            }

            // The total of room markers plus given markers drives the layout. One area marker and
            // one given marker make 2 and use the left-right layout, and a single given marker
            // with no room markers uses the centred one. The helper for more than two receives no
            // position list, so those positions are placed as passed in. With a total of 0,
            // nothing is laid out or placed and the result is false.
            iterator = iterator + markers.Count;

            if (iterator > 2)
                Renlelia.McsObjectsMarking.McsMarkersPositionsBaseMethods.SetPosForMoreThen2Markers(currRoom, summRads,
                                                                                                offsetRoomAndArea);
            else if (iterator == 2)
                Renlelia.McsObjectsMarking.McsMarkersPositionsBaseMethods.SetPosFor2Markers(ref currRoom, offsetRoomAndArea,
                                                                                                markers, ref markersPositions);
            else if (iterator == 1)
                Renlelia.McsObjectsMarking.McsMarkersPositionsBaseMethods.SetPosForOneMarker(ref currRoom, offsetRoomAndArea,
                                                                                                markers, ref markersPositions);


            for (int i = 0; i < markers.Count; i++)
            {
                // Markers are placed against the ID of the room object that was reopened.
                if (markers[i].Place(markersPositions[i]._connectTo, currRoom.ID, markersPositions[i]._textPos))
                    successCount++;
            }

            if (successCount > 0)
            {
                return true;
            }

            return false;
        }
    }
}
