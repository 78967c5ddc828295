/*
 * Holds geometry helpers shared by marker layout. These cover tolerance comparison of doubles, a
 * size measure for a bounding box, fixed room-centre layouts for one or two markers, and a trial
 * search that moves a marker's text around its start point to reduce overlap with other text
 * boxes. They also cover an adjustment that pushes two objects' marker positions apart depending
 * on which corners of one box lie inside the other. The adjusting methods change the AnnotationPos
 * objects they are given in place, and the trial search also moves the marker's text while
 * testing. All methods are static and share only the tolerance constant.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Pelvira;
using Pelvira.Symbols;
using McBase = Pelvira.Geometry;
using McSymbols = Pelvira.Symbols;
using McDbServices = Pelvira.DatabaseServices;
using SellaTor = Pelvira.Architecture;

namespace Renlelia.McsObjectsMarking
{
    /// <summary>
    /// Класс определяющий базовые методы для упрощения расстановок
    /// </summary>
    public class McsMarkersPositionsBaseMethods
    {

        /// <summary>
        /// Tolerance used by IsAprEqlsRlVls.
        /// </summary>
        public const double ApproxRealValueEquals = 0.000001;

        public static bool IsEqualsTwoRealValues(double val1, double val2, double tol)
        {
            // The comparison is strict: 1.0 and 1.0000005 differ by 5e-7, which is below 1e-6, so
            // they count as equal, but a difference exactly equal to tol does not.
            if (Math.Abs(val1 - val2) < tol)
                return true;
            return false;
        }



        public static bool IsAprEqlsRlVls(double val1, double val2)
        {
            // The exact check comes first because subtracting two equal infinities gives NaN, and
            // NaN fails the tolerance test.
            if (val1 == val2)
                return true;
            if (IsEqualsTwoRealValues(val1, val2, McsMarkersPositionsBaseMethods.ApproxRealValueEquals))
                return true;

            return false;
        }

        /// <summary>
        /// Функция вычисляет радиус круга для BoundBlock
        /// </summary>
        /// <param name="bBl"> BoundBlock </param>
        /// <returns></returns>
        public static double radiusCirclBy2DBoundBlock(McBase.BoundBlock bBl)
        {
            // Returns the full diagonal of the box, not half of it: a 3 by 4 box gives 5. If
            // either side is within 1e-6 of zero, the result is -1.
            if (!IsAprEqlsRlVls(bBl.SizeByX, 0) && !IsAprEqlsRlVls(bBl.SizeByY, 0))
                return Math.Sqrt(Math.Pow(bBl.SizeByX, 2) + Math.Pow(bBl.SizeByY, 2));
            else
                return -1;

        }

        #region Базовые методы установки позиций на основе контура

        public static void SetPosForMoreThen2Markers(SellaTor.McRoom currRoom, double summRads,
                                                                McBase.Vector3d offsetRoomAndAreaMarker)
        {

        }

        /// <summary>
        /// Puts the first two markers' text left and right of the room's contour centre; markers
        /// and markersPositions must each hold at least two entries. Leader points are left as
        /// given.
        /// </summary>
        public static void SetPosFor2Markers(ref SellaTor.McRoom currRoom, McBase.Vector3d offsetRoomAndAreaMarker,
                                                                                List<McAnnotation> markers, ref List<AnnotationPos> markersPositions)
        {
            double tol = 1.5;
            McBase.Point3d roomPoint = currRoom.Loops[0].External.boundBlock().Center;
            int iter = 0;
            var corrMarkerPoss = new double[markers.Count];

            // i and iter advance together, so the loop runs for i = 0 and i = 1. mod sends the
            // first marker left and the second right.
            for (int i = 0; iter < 2; i++)
            {


                double mod = (iter == 0 ? -1 : 1);

                // Each marker is offset from the room centre by half of its text width.
                corrMarkerPoss[i] = markers[i].TextBounds.SizeByX / 2;
                // A text half width of 4 with the factor 1.5 puts that marker 6 units from the
                // centre along X.
                McBase.Point3d pos = roomPoint + new McBase.Vector3d(mod * corrMarkerPoss[i] * tol, 0, 0);
                // The target point is shifted by the gap between the stored text point and the
                // marker's current text bounds centre: target (10,0), stored (5,5) and bounds
                // centre (4,3) give (11,2).
                McBase.Vector3d offsTxVec = markersPositions[i]._textPos - markers[i].TextBounds.Center;
                markersPositions[i]._textPos = pos + offsTxVec;

                iter++;
            }
        }

        public static void SetPosForOneMarker(ref SellaTor.McRoom currRoom, McBase.Vector3d offsetRoomAndAreaMarker,
                                                                                List<McAnnotation> markers, ref List<AnnotationPos> markersPositions)
        {
            // A single marker's text goes to the room centre plus the gap between its stored text
            // point and its text bounds centre; its leader point is left as given.
            McBase.Point3d roomPoint = currRoom.Loops[0].External.boundBlock().Center;

            markersPositions[0]._textPos = roomPoint + (markersPositions[0]._textPos - markers[0].TextBounds.Center);
        }

        #endregion
        #region Базовые методы установки позиций использующих метод проб и ошибок

        /// <summary>
        /// Зная размер символа, установить позицию символа чтоб он не перескал 
        /// </summary>
        /// <param name="bounds"></param>
        /// <param name="objBound"></param>
        /// <param name="marker"></param>
        /// <param name="placingPoint"></param>
        /// <param name="newPoint"></param>
        /// <param name="minDisjoinetedNum"></param>
        /// <param name="noTolerance"></param>
        /// <returns></returns>
        private static int GetNewPoint(List<McBase.BoundBlock> bounds, McBase.BoundBlock objBound, McAnnotation marker,
                               ref AnnotationPos placingPoint, McBase.Point3d newPoint, int minDisjoinetedNum, bool noTolerance)
        {
            int currDisj = 0;
            double tol = 0;

            // Unless noTolerance is set, a margin of a third of the text box diagonal is passed to
            // the containment test; with noTolerance the margin is 0.
            if (!noTolerance)
            {
                tol = Math.Sqrt(marker.TextBounds.SizeByX * marker.TextBounds.SizeByX + marker.TextBounds.SizeByY * marker.TextBounds.SizeByY) / 3;
            }

            if (objBound.Contains(newPoint, tol))
            {
                // GetNewBound moves the marker's text to the candidate in order to measure it, so
                // the marker is left at the last candidate tried, even when that candidate is not
                // recorded. A candidate is kept only if it overlaps strictly fewer boxes than the
                // best so far, and the best count is returned for the next call.
                currDisj = McsMarkersPositionsBaseMethods.JoinedCount(bounds, McsMarkersPositionsBaseMethods.GetNewBound(marker, newPoint));
                if (currDisj < minDisjoinetedNum)
                {
                    minDisjoinetedNum = currDisj;
                    placingPoint._textPos = newPoint;
                }
            }
            return minDisjoinetedNum;
        }

        /// <summary>
        ///  Зная размер символа, установить позицию символа чтоб он не перескал другие символы
        /// </summary>
        /// <param name="bounds"></param>
        /// <param name="objBound"></param>
        /// <param name="marker"></param>
        /// <param name="placingPoint"></param>
        /// <param name="mulCoef"></param>
        /// <param name="noTolerance"></param>
        /// <returns></returns>
        private static AnnotationPos GetOptimalCoords(List<McBase.BoundBlock> bounds, McBase.BoundBlock objBound, McAnnotation marker, AnnotationPos placingPoint, double mulCoef, bool noTolerance)
        {
            // retPos and placingPoint are the same object. Once GetNewPoint records a better
            // candidate, later candidates in this call are offset from that new point.
            AnnotationPos retPos = placingPoint;


            // Scale cap: past 1.5 the search restarts once at a quarter of the text size with no
            // containment margin, and if it is already in that mode it returns the point as it
            // stands. From a start of 0.5, the scales tried are 0.5, 1 and 1.5, then 0.25, 0.75
            // and 1.25.
            if (mulCoef > 1.5)
            {
                if (noTolerance)
                    return placingPoint;
                return McsMarkersPositionsBaseMethods.GetOptimalCoords(bounds, objBound, marker, retPos, 1.0 / 4, true);
            }


            // The running best starts at the total number of boxes, so a candidate overlapping
            // every box is never taken. Each recursive step starts this count afresh.
            int joinedRectangles = bounds.Count;

            // Eight neighbours are tried, each offset by the text width and height times mulCoef:
            // above, upper left, upper right, below, lower left, lower right, left and right. The
            // first neighbour with no overlap ends the search.
            McBase.Point3d point0 = new McBase.Point3d(placingPoint._textPos.X,
                                                            placingPoint._textPos.Y + marker.TextBounds.SizeByY * mulCoef,
                                                            placingPoint._textPos.Z);

            joinedRectangles = McsMarkersPositionsBaseMethods.GetNewPoint(bounds, objBound, marker, ref retPos, point0, joinedRectangles, noTolerance);

            if (joinedRectangles == 0)
                return retPos;

            McBase.Point3d point1 = new McBase.Point3d(placingPoint._textPos.X - marker.TextBounds.SizeByX * mulCoef,
                                                            placingPoint._textPos.Y + marker.TextBounds.SizeByY * mulCoef,
                                                            placingPoint._textPos.Z);

            joinedRectangles = McsMarkersPositionsBaseMethods.GetNewPoint(bounds, objBound, marker, ref retPos, point1, joinedRectangles, noTolerance);

            if (joinedRectangles == 0)
                return retPos;

            McBase.Point3d point2 = new McBase.Point3d(placingPoint._textPos.X + marker.TextBounds.SizeByX * mulCoef,
                                                            placingPoint._textPos.Y + marker.TextBounds.SizeByY * mulCoef,
                                                            placingPoint._textPos.Z);
            joinedRectangles = McsMarkersPositionsBaseMethods.GetNewPoint(bounds, objBound, marker, ref retPos, point2, joinedRectangles, noTolerance);
            if (joinedRectangles == 0)
                return retPos;

            McBase.Point3d point3 = new McBase.Point3d(placingPoint._textPos.X,
                                                            placingPoint._textPos.Y - marker.TextBounds.SizeByY * mulCoef,
                                                            placingPoint._textPos.Z);

            joinedRectangles = McsMarkersPositionsBaseMethods.GetNewPoint(bounds, objBound, marker, ref retPos, point3, joinedRectangles, noTolerance);

            if (joinedRectangles == 0)
                return retPos;

            McBase.Point3d point4 = new McBase.Point3d(placingPoint._textPos.X - marker.TextBounds.SizeByX * mulCoef,
                                                            placingPoint._textPos.Y - marker.TextBounds.SizeByY * mulCoef,
                                                            placingPoint._textPos.Z);

            joinedRectangles = McsMarkersPositionsBaseMethods.GetNewPoint(bounds, objBound, marker, ref retPos, point4, joinedRectangles, noTolerance);

            if (joinedRectangles == 0)
                return retPos;

            McBase.Point3d point5 = new McBase.Point3d(placingPoint._textPos.X + marker.TextBounds.SizeByX * mulCoef,
                                                            placingPoint._textPos.Y - marker.TextBounds.SizeByY * mulCoef,
                                                            placingPoint._textPos.Z);

            joinedRectangles = McsMarkersPositionsBaseMethods.GetNewPoint(bounds, objBound, marker, ref retPos, point5, joinedRectangles, noTolerance);

            if (joinedRectangles == 0)
                return retPos;

            McBase.Point3d point6 = new McBase.Point3d(placingPoint._textPos.X - marker.TextBounds.SizeByX * mulCoef,
                                                            placingPoint._textPos.Y,
                                                            placingPoint._textPos.Z);

            joinedRectangles = McsMarkersPositionsBaseMethods.GetNewPoint(bounds, objBound, marker, ref retPos, point6, joinedRectangles, noTolerance);

            if (joinedRectangles == 0)
                return retPos;

            McBase.Point3d point7 = new McBase.Point3d(placingPoint._textPos.X + marker.TextBounds.SizeByX * mulCoef,
                                                            placingPoint._textPos.Y,
                                                            placingPoint._textPos.Z);
            joinedRectangles = McsMarkersPositionsBaseMethods.GetNewPoint(bounds, objBound, marker, ref retPos, point7, joinedRectangles, noTolerance);

            if (joinedRectangles == 0)
                return retPos;



            // No overlap-free neighbour was found at this scale, so the search widens by half a
            // text size and tries again.
            return McsMarkersPositionsBaseMethods.GetOptimalCoords(bounds, objBound, marker, retPos, mulCoef + 0.5, noTolerance);
        }

        /// <summary>
        /// Cкольких других строк касается новая строка
        /// </summary>
        /// <param name="bounds"></param>
        /// <param name="bound"></param>
        /// <returns></returns>
        private static int JoinedCount(List<McBase.BoundBlock> bounds, McBase.BoundBlock bound)
        {
            // Counts every box in the list that the candidate box is not disjoint from.
            int retVal = 0;
            for (int i = 0; i < bounds.Count; i++)
            {
                if (!bound.IsDisjoint(bounds[i]))
                    retVal++;
            }
            return retVal;
        }

        /// <summary>
        /// Новый прямоугольник в оговоренной позиции
        /// </summary>
        /// <param name="marker"> символ </param>
        /// <param name="placingPoint"> точка позиции символа</param>
        /// <returns></returns>
        private static McBase.BoundBlock GetNewBound(McAnnotation marker, McBase.Point3d placingPoint)
        {
            // Side effect: the marker's text position stays at placingPoint after the call. The
            // returned box is built from the text bounds at that position.
            marker.TextPosition = placingPoint;
            return new McBase.BoundBlock(marker.TextBounds);
        }
        #endregion
        #region Методы корректировав упрощенной расстановки при двух извесных bounding


        /// <summary>
        /// Метод корректировки Displacement при расстановки в двух объектах (по упрощённому алгоритму), первый объект
        /// полностью расположен внутри другого
        /// </summary>
        /// <param name="boundObj_1"> bounding первого обекта </param>
        /// <param name="boundObj_2"> bounding второго обекта </param>
        /// <param name="posObj_1"> список координат символов первого объекта  </param>
        /// <param name="posObj_2"> список координат символов второго объекта  </param>
        public static List<AnnotationPos>[] ChangeBoundsDisplacement(McBase.BoundBlock boundObj_1, McBase.BoundBlock boundObj_2,
                                                               List<AnnotationPos> posObj_1, List<AnnotationPos> posObj_2)
        {
            // Any null input, an empty first list or lists of different lengths give null. The two
            // lists are paired by index.
            if (boundObj_1 == null) return null;
            if (boundObj_2 == null) return null;
            if (posObj_1 == null) return null;
            if (posObj_2 == null) return null;
            if (posObj_1.Count == 0) return null;
            if (posObj_2.Count != posObj_1.Count) return null;

            // The shift is a quarter of the first box's size on each axis, doubled to half when
            // the second box holds the first box's centre: an 8 by 4 first box gives 2 and 1, or 4
            // and 2.
            double dispX = boundObj_1.SizeByX / 4;
            double dispy = boundObj_1.SizeByY / 4;

            if (boundObj_2.Contains(boundObj_1.Center))
            {
                dispX = dispX * 2;
                dispy = dispy * 2;
            }

            // For each corner of the first box that lies inside the second box, the first object's
            // texts move toward the opposite corner and the second object's texts move the other
            // way; for example, a contained lower left corner sends the first object's texts +X
            // +Y. Several contained corners add up, and with all four contained the shifts cancel.
            // The input lists are changed in place and then returned.
            var corners = McsMarkersPositionsBaseMethods.GetActualCorners(boundObj_1.GetCorners());

            List<AnnotationPos>[] retVal = new List<AnnotationPos>[2];

            if (boundObj_2.Contains(corners[0]))
            {

                for (int i = 0; i < posObj_1.Count; i++)
                {
                    posObj_1[i]._textPos.X = posObj_1[i]._textPos.X + dispX;
                    posObj_1[i]._textPos.Y = posObj_1[i]._textPos.Y + dispy;
                    posObj_2[i]._textPos.X = posObj_2[i]._textPos.X - dispX;
                    posObj_2[i]._textPos.Y = posObj_2[i]._textPos.Y - dispy;
                }
            }
            if (boundObj_2.Contains(corners[1]))
            {
                for (int i = 0; i < posObj_1.Count; i++)
                {
                    posObj_1[i]._textPos.X = posObj_1[i]._textPos.X - dispX;
                    posObj_1[i]._textPos.Y = posObj_1[i]._textPos.Y + dispy;
                    posObj_2[i]._textPos.X = posObj_2[i]._textPos.X + dispX;
                    posObj_2[i]._textPos.Y = posObj_2[i]._textPos.Y - dispy;
                }
            }
            if (boundObj_2.Contains(corners[2]))
            {
                for (int i = 0; i < posObj_1.Count; i++)
                {
                    posObj_1[i]._textPos.X = posObj_1[i]._textPos.X - dispX;
                    posObj_1[i]._textPos.Y = posObj_1[i]._textPos.Y - dispy;
                    posObj_2[i]._textPos.X = posObj_2[i]._textPos.X + dispX;
                    posObj_2[i]._textPos.Y = posObj_2[i]._textPos.Y + dispy;
                }
            }
            if (boundObj_2.Contains(corners[3]))
            {
                for (int i = 0; i < posObj_1.Count; i++)
                {
                    posObj_1[i]._textPos.X = posObj_1[i]._textPos.X + dispX;
                    posObj_1[i]._textPos.Y = posObj_1[i]._textPos.Y - dispy;
                    posObj_2[i]._textPos.X = posObj_2[i]._textPos.X - dispX;
                    posObj_2[i]._textPos.Y = posObj_2[i]._textPos.Y + dispy;
                }
            }

            retVal[0] = posObj_1;
            retVal[1] = posObj_2;

            return retVal;
        }

        /// <summary>
        /// Упорядочивание углов: левый нижний, правый нижний, правый верхний, левый верхний
        /// </summary>
        /// <param name="corners"> углы bounding </param>
        public static McBase.Point3d[] GetActualCorners(McBase.Point3d[] corners)
        {
            // Each slot starts from corners[0] and takes any later corner that is at least as far
            // in both wanted directions, so an axis-aligned box comes out as lower left, lower
            // right, upper right, upper left. The input needs at least one point, and the output
            // always has four.
            McBase.Point3d[] retVal = new McBase.Point3d[4];

            retVal[0] = corners[0];

            for (int i = 1; i < corners.Length; i++)
            {
                if (corners[i].X <= retVal[0].X && corners[i].Y <= retVal[0].Y)
                {
                    retVal[0] = corners[i];
                }
            }

            retVal[1] = corners[0];

            for (int i = 1; i < corners.Length; i++)
            {
                if (corners[i].X >= retVal[1].X && corners[i].Y <= retVal[1].Y)
                {
                    retVal[1] = corners[i];
                }
            }

            retVal[2] = corners[0];

            for (int i = 1; i < corners.Length; i++)
            {
                if (corners[i].X >= retVal[2].X && corners[i].Y >= retVal[2].Y)
                {
                    retVal[2] = corners[i];
                }
            }

            retVal[3] = corners[0];

            for (int i = 1; i < corners.Length; i++)
            {
                if (corners[i].X <= retVal[3].X && corners[i].Y >= retVal[3].Y)
                {
                    retVal[3] = corners[i];
                }
            }


            return retVal;
        }

        #endregion
    }
}
