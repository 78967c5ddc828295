/*
 * Builds the plan view of a fence as geometry passed to a GeometryBuilder: posts, handrail,
 * intermediate element, board and the overhangs past the ends. _DrawFenceTop picks the path. The
 * arbitrary drawing method goes to DrawFenceTopPolyline. The exact presentation goes to
 * DrawFenceTopExact, which works along a straight base line. Any other case gets a conditional
 * symbol view along the X axis. DrawFenceTopExactPolyline lays standard parts along the segments
 * of m_basePolyline, using GetTfmMatrixForGeom to move each part to a distance along the curve and
 * turn it to the tangent there. The exact paths add part outlines to the shared Contours list,
 * clip posts and similar elements with McCutter against the handrail outlines, and number each
 * drawn geometry with a GS marker.
 */
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace McKM
{
    /// <summary>
    /// Объектный класс "Ограждение"
    /// </summary>
    public partial class KmFenceInst : McOverlappedBase, IMcDynamicProperties, IKmGenericObjInst
    {
        /// <summary>
        /// Places every part by pure displacement along +X from m_baseLine.StartPoint, with no
        /// rotation. The handrail comes first, then the posts, the optional board and the
        /// intermediate element. Posts, board and intermediate element are clipped; the handrail is
        /// drawn whole.
        /// </summary>
        void DrawFenceTopExact(GeometryBuilder dc)
        {
            List<Pelvira.Geometry.Polyline3d> listPolylHandRail;
            List<Pelvira.Geometry.Polyline3d> listPolylStand;
            // unitedPolyl collects every outline that ends up in Contours, while contoursList
            // holds only the outlines used as cutters: the handrail and the intermediate element.
            List<Pelvira.Geometry.Polyline3d> unitedPolyl = new();
            List<Pelvira.Geometry.Polyline3d> contoursList = new List<Polyline3d>();

            // The rail starts m_l4 before the start and ends m_l5 past the fence length m_L. For
            // example, l4=200, L=3000 and l5=150 give a 3350-long rail that starts at x=-200
            // relative to the base point.
            var handStartPoint = m_baseLine.StartPoint - Pelvira.Geometry.Vector3d.XAxis * m_l4;
            var handEndPoint = handStartPoint + Pelvira.Geometry.Vector3d.XAxis * (m_l4 + m_L + m_l5);
            double handLength = handStartPoint.DistanceTo(handEndPoint);
            var viewType = GetViewTypeForElement(m_CurrentView, McKM.Resources.Strings.FenceHandRail);
            var handGeom = this.GetStdPartGeom(viewType, McKM.Resources.Strings.FenceHandRail,
                out listPolylHandRail, handLength);
            // The part is built from its own origin, so one displacement to the rail start places
            // it. The geometry and the outlines must get the same matrix to stay aligned.
            var movementMatrix = Pelvira.Geometry.Matrix3d.Displacement(handStartPoint.GetAsVector());
            foreach (var geom in handGeom)
            {
                geom.TransformBy(movementMatrix);
            }
            foreach (var poly in listPolylHandRail)
            {
                poly.TransformBy(movementMatrix);
                unitedPolyl.Add(poly);
                contoursList.Add(poly);
            }

            List<Pelvira.Geometry.EntityGeometry> standGeom = new List<Pelvira.Geometry.EntityGeometry>();
            var viewTypeStand = GetViewTypeForElement(m_CurrentView, McKM.Resources.Strings.FenceStand);
            // The post template is built with length 0 and then moved cumulatively. Every step
            // below transforms the same standAsStd and listPolylStand objects again and takes a
            // copy after the move, so the offsets add up.
            var standAsStd = this.GetStdPartGeom(viewTypeStand, McKM.Resources.Strings.FenceStand, out listPolylStand, 0);
            movementMatrix = Pelvira.Geometry.Matrix3d.Displacement(this.m_baseLine.StartPoint.GetAsVector());
            foreach (var geom in standAsStd)
            {
                geom.TransformBy(movementMatrix);
                // The copy is needed because standAsStd keeps moving; without it every entry would
                // end up at the last post position.
                var newEntity = new Pelvira.Geometry.EntityGeometry(geom);
                standGeom.Add(newEntity);              
            }
            foreach (var poly in listPolylStand)
            {
                poly.TransformBy(movementMatrix);
                // The outline is cloned for the same reason: listPolylStand is moved again by
                // every later step.
                unitedPolyl.Add(poly.Clone() as Polyline3d);
            }
            // The second post goes m_l1 further on. Here it is placed without checking m_l1,
            // whereas CreateFenceStandsForTopExactView places it only when m_l1 > 0.
            movementMatrix = Pelvira.Geometry.Matrix3d.Displacement(
                       Pelvira.Geometry.Vector3d.XAxis * this.m_l1);
            foreach (var geom in standAsStd)
            {
                geom.TransformBy(movementMatrix);
                standGeom.Add(new EntityGeometry(geom));
            }
            foreach (var poly in listPolylStand)
            {
                poly.TransformBy(movementMatrix);
                unitedPolyl.Add(poly.Clone() as Polyline3d);
            }
            // The loop adds m_n middle posts spaced m_l2 apart. For example, l1=500, l2=1000, n=2
            // and l3=300 put posts at x = 0, 500, 1500, 2500 and 2800 from the start.
            if (this.m_l2 > 0)
            {
                for (int i = 0; i < this.m_n; i++)
                {
                    movementMatrix = Pelvira.Geometry.Matrix3d.Displacement(
                                     Pelvira.Geometry.Vector3d.XAxis * this.m_l2);
                    foreach (var geom in standAsStd)
                    {
                        geom.TransformBy(movementMatrix);
                        standGeom.Add(new EntityGeometry(geom));
                    }
                    foreach (var poly in listPolylStand)
                    {
                        poly.TransformBy(movementMatrix);
                        unitedPolyl.Add(poly.Clone() as Polyline3d);
                    }
                }
            }
            if (this.m_l3 > 0)
            {
                movementMatrix = Pelvira.Geometry.Matrix3d.Displacement(
                               Pelvira.Geometry.Vector3d.XAxis * this.m_l3);
                foreach (var geom in standAsStd)
                {
                    geom.TransformBy(movementMatrix);
                    var newEntity = new Pelvira.Geometry.EntityGeometry(geom);
                    standGeom.Add(newEntity);
                }
                foreach (var poly in listPolylStand)
                {
                    poly.TransformBy(movementMatrix);
                    unitedPolyl.Add(poly.Clone() as Polyline3d);
                }
            }
            // Only the Y size of the post template's bounds is used, so it does not matter that
            // the template now sits at the last post. For example, a post outline 100 high and a
            // thickness of 20 give a strip from y=-70 to y=-50 below the base line, running from
            // x=-m_l8 to m_L+m_l9.
            if (this.m_isBoard)
            {
                var boundingBox = KmUtil.GetOrthoBounds(standAsStd,false);
                double depth = this.m_boardThickness;
                double halfHeight =boundingBox.SizeByY/2;
                var polStart = m_baseLine.StartPoint - Pelvira.Geometry.Vector3d.YAxis * (halfHeight + depth) -
                               Pelvira.Geometry.Vector3d.XAxis * m_l8;
                var polEnd = polStart + Pelvira.Geometry.Vector3d.YAxis * depth +
                             Pelvira.Geometry.Vector3d.XAxis * (m_L + m_l9 + m_l8);
                var poly = Pelvira.Geometry.Polyline3d.CreateRectangle(polStart, polEnd);
                unitedPolyl.Add(poly);          
                // The board joins standGeom, so it is clipped together with the posts; its outline
                // is not used as a cutter.
                standGeom.Add(new EntityGeometry(poly));
            }

            // The intermediate element is drawn only when m_h1 exceeds zero by more than
            // KmUtil.dTol and the flag is on. It spans from m_l6 before the start to m_l7 past the
            // end.
            if (Util.FGT(this.m_h1,0, KmUtil.dTol)&&this.IsIntermediateElementOn)
            {
                var impoStart = m_baseLine.StartPoint - Pelvira.Geometry.Vector3d.XAxis * m_l6;
                var impoEnd = m_baseLine.StartPoint + Pelvira.Geometry.Vector3d.XAxis * (m_L + m_l7);
                double impoLength = impoStart.DistanceTo(impoEnd);
                var viewTypeImpo = GetViewTypeForElement(m_CurrentView, McKM.Resources.Strings.FenceIntermediateElement);
                List<Pelvira.Geometry.Polyline3d> impoPoly;
                var impoGeom = this.GetStdPartGeom(viewTypeImpo, McKM.Resources.Strings.FenceIntermediateElement
                    , out impoPoly, impoLength);
                var impoMovementMatrix = Pelvira.Geometry.Matrix3d.Displacement
                    (impoStart.GetAsVector());
                foreach (var geom in impoGeom)
                {
                    geom.TransformBy(impoMovementMatrix);
      
                    // Its geometry is clipped along with the posts, while its outlines are also
                    // added to the cutters below.
                    standGeom.Add(geom);
                }
                foreach (var poly in impoPoly)
                {
                    poly.TransformBy(impoMovementMatrix);
                    unitedPolyl.Add(poly);
                }
                contoursList.AddRange(impoPoly);              
            }

            // McCutter gets the posts, the board and the intermediate element together with the
            // cutter outlines, and its outer geometry replaces standGeom. The handrail geometry is
            // not passed in, so it is drawn in full.
            var cutter = new McCutter();
            cutter.Cut(standGeom, contoursList);
            standGeom=cutter.GetOuterGeometry().ToList();
            var geomComplete = new List<EntityGeometry>();
            geomComplete.AddRange(handGeom);
            geomComplete.AddRange(standGeom);
            // Contours receives the handrail outline, an outline for every post position, the
            // board and the intermediate element.
            Contours.AddRange(unitedPolyl);
            // Markers are numbered from 0 in drawing order, handrail parts first.
            int gsm = 0;
            foreach (var geom in geomComplete)
            {
                geom.GSMarker = gsm++;
                dc.DrawGeometry(geom, geom.GSMarker);
            }
        }
        /// <summary>
        /// Adds one outline to Contours: the axis-aligned rectangle from the min to the max point
        /// of the geometries' ortho bounds.
        /// </summary>
        void AddGeomToContour(List<EntityGeometry> geometries)
        {           
            var blockBounds = KmUtil.GetOrthoBounds(geometries, false);
            var poly = Pelvira.Geometry.Polyline3d.CreateRectangle(blockBounds.MinPoint, blockBounds.MaxPoint);            
            Contours.Add(poly);
        }
        void AddGeomToContour(Polyline3d poly)
        {            
            Contours.Add(poly);
        }
        /// <summary>
        /// Builds the exact plan along m_basePolyline. For each segment it makes a handrail band
        /// outline, which also serves as a cutter, plus the handrail geometry and, when enabled,
        /// the intermediate element. The overhangs and the posts are added afterwards. Everything
        /// except the handrails is clipped against the bands, and the handrails are appended after
        /// clipping so they are drawn whole.
        /// </summary>
        private void DrawFenceTopExactPolyline(GeometryBuilder dc)
        {
            List<Polyline3d> polylHandralls = new();
            List<EntityGeometry> elementsGeom = new();
            List<EntityGeometry> handralls = new();
            var listCurves = m_basePolyline.Segments.ToList();
            for (int i = 0; i < listCurves.Count; i++)
            {
                // The band is passed to Contours before the null check; only non-null bands become
                // cutters.
                var handRailContour = GetHandRailContour(listCurves[i]);
                AddGeomToContour(handRailContour);
                if ((object)handRailContour != null)
                {
                    polylHandralls.Add(handRailContour);
                }
                var handrailAsEntities = CreateHandrailForTopViewExact(listCurves[i]);
                if (handrailAsEntities != null)
                {
                    handralls.AddRange(handrailAsEntities);

                }
                // This check compares m_h1 with a plain > 0, while DrawFenceTopExact compares it
                // through Util.FGT with KmUtil.dTol.
                if (this.IsIntermediateElementOn && this.m_h1 > 0)
                {
                    var interElements = CreateInterElementForTopViewExact(listCurves[i]);
                    if (interElements != null)
                    {
                        elementsGeom.AddRange(interElements);
                    }
                }
            }
            elementsGeom.AddRange(CreateSideElemetsForTopViewExact());
            elementsGeom.AddRange(CreateFenceStandsForTopExactView());
            var mcCutter = new McCutter();
            mcCutter.Cut(elementsGeom,polylHandralls);
            elementsGeom = mcCutter.GetOuterGeometry().ToList();
            
            elementsGeom.AddRange(handralls);
            // Geometry whose marker is below 100001 is renumbered from 0 in list order. Markers at
            // or above 100001 are kept as they arrive.
            int gsm = 0;
            foreach (var geom in elementsGeom)
            {
                if (geom.GSMarker < 100001)
                {
                    geom.GSMarker = gsm++;
                }
                dc.DrawGeometry(geom, geom.GSMarker);
            }
        }
        /// <summary>
        /// Places copies of the post template at distances along m_basePolyline: at 0, then +m_l1
        /// if positive, then m_n steps of m_l2, then +m_l3 unless the polyline is closed. Each copy
        /// is turned to the tangent by GetTfmMatrixForGeom. Here only the distance accumulates,
        /// because the clones are transformed and the template itself never moves. Post outlines go
        /// straight into Contours.
        /// </summary>
        List<EntityGeometry> CreateFenceStandsForTopExactView()
        {
            List<Polyline3d> polyl;
            List<EntityGeometry> standGeom = new List<Pelvira.Geometry.EntityGeometry>();
            var distance = 0.0;
            var viewTypeStand = GetViewTypeForElement(m_CurrentView, McKM.Resources.Strings.FenceStand);
            var standAsStd = this.GetStdPartGeom(viewTypeStand, McKM.Resources.Strings.FenceStand, out polyl, 0);
            var orthoBounds=KmUtil.GetOrthoBounds(standAsStd, false);
            var tfmMatr = GetTfmMatrixForGeom(m_basePolyline, distance);
            foreach (var geom in standAsStd)
            {
                var clone = (geom.Clone() as EntityGeometry);
                clone.TransformBy(tfmMatr);
                standGeom.Add(clone);
            }
            foreach (var poly in polyl)
            {
                var clone = poly.Clone() as Polyline3d;
                clone.TransformBy(tfmMatr);
                Contours.Add(clone);
            }
            if (this.m_l1 > 0)
            {
                distance += m_l1;
                tfmMatr = GetTfmMatrixForGeom(m_basePolyline, distance);
                foreach (var geom in standAsStd)
                {
                    var clone = (geom.Clone() as EntityGeometry);
                    clone.TransformBy(tfmMatr);
                    standGeom.Add(clone);
                }
                foreach (var poly in polyl)
                {
                    var clone = poly.Clone() as Polyline3d;
                    clone.TransformBy(tfmMatr);
                    Contours.Add(clone);
                }
            }
            if (this.m_l2 > 0)
            {
                for (int i = 0; i < this.m_n; i++)
                {
                    distance += m_l2;
                    tfmMatr = GetTfmMatrixForGeom(m_basePolyline, distance);
                    foreach (var geom in standAsStd)
                    {
                        var clone = (geom.Clone() as EntityGeometry);
                        clone.TransformBy(tfmMatr);
                        standGeom.Add(clone);
                    }
                    foreach (var poly in polyl)
                    {
                        var clone = poly.Clone() as Polyline3d;
                        clone.TransformBy(tfmMatr);
                        Contours.Add(clone);
                    }
                }
            }
            // On a closed polyline the final post at +m_l3 is not added.
            if (this.m_l3 > 0 && !this.m_basePolyline.Closed)
            {
                distance += m_l3;
                tfmMatr = GetTfmMatrixForGeom(m_basePolyline, distance);
                foreach (var geom in standAsStd)
                {
                    var clone = (geom.Clone() as EntityGeometry);
                    clone.TransformBy(tfmMatr);
                    standGeom.Add(clone);
                }
                foreach (var poly in polyl)
                {
                    var clone = poly.Clone() as Polyline3d;
                    clone.TransformBy(tfmMatr);
                    Contours.Add(clone);
                }
            }
            return standGeom;
        }
        /// <summary>
        /// Builds a handrail part as long as the curve and places it as a rigid whole at the curve
        /// start, turned to the tangent at distance 0. Its outlines go into Contours.
        /// </summary>
        List<EntityGeometry> CreateHandrailForTopViewExact(Curve3d curve)
        {
            List<Polyline3d> polyl;
            var length = curve.LengthOfCurve;
            var viewType = GetViewTypeForElement(m_CurrentView, McKM.Resources.Strings.FenceHandRail);
            var geom = this.GetStdPartGeom(viewType, McKM.Resources.Strings.FenceHandRail, out polyl, length);
            // Wrapping the curve in a Polyline3d lets the distance-based matrix overload be used;
            // distance 0 is the curve start.
            var tfmMatr = GetTfmMatrixForGeom(new Pelvira.Geometry.Polyline3d(curve), 0);
            foreach (var handGeom in geom)
            {
                handGeom.TransformBy(tfmMatr);
            }
            foreach (var poly in polyl)
            {
                poly.TransformBy(tfmMatr);
                Contours.Add(poly);
            }
            return geom;
        }
        /// <summary>
        /// Works like CreateHandrailForTopViewExact, but with the intermediate-element part.
        /// </summary>
        List<EntityGeometry> CreateInterElementForTopViewExact(Curve3d curve)
        {
            List<Polyline3d> polyl;
            var length = curve.LengthOfCurve;
            var tfmMatr = GetTfmMatrixForGeom(new Pelvira.Geometry.Polyline3d(curve), 0);
            var viewType = GetViewTypeForElement(m_CurrentView, McKM.Resources.Strings.FenceIntermediateElement);
            var geom = this.GetStdPartGeom(viewType, McKM.Resources.Strings.FenceIntermediateElement, out polyl, length);
            foreach (var eGeom in geom)
            {
                eGeom.TransformBy(tfmMatr);
            }
            foreach (var poly in polyl)
            {
                poly.TransformBy(tfmMatr);
                Contours.Add(poly);
            }
            return geom;
        }
        /// <summary>
        /// The board has no part of its own: as in the straight top view it is a strip
        /// m_boardThickness deep along the curve, just below half the height of a post's outline.
        /// </summary>
        List<EntityGeometry> CreateBoardElementForTopViewExact(Curve3d curve)
        {
            // The post geometry serves only to read its height. polyl is then replaced, so the
            // post outlines are not added to Contours. In local coordinates the strip runs along x
            // from 0 to length and along y from -(half+thickness) to -half. For example, length
            // 300, half 50 and thickness 20 give (0,-70) to (300,-50).
            List<Polyline3d> polyl;
            var length = curve.LengthOfCurve;
            var tfmMatr = GetTfmMatrixForGeom(new Pelvira.Geometry.Polyline3d(curve), 0);
            var viewType = GetViewTypeForElement(m_CurrentView, McKM.Resources.Strings.FenceStand);
            double halfHeight = KmUtil.GetOrthoBounds(this.GetStdPartGeom(viewType, McKM.Resources.Strings.FenceStand, out polyl, 0), false).SizeByY / 2;
            polyl = new List<Polyline3d> { Polyline3d.CreateRectangle(new Point3d(0, -(halfHeight + m_boardThickness), 0), new Point3d(length, -halfHeight, 0)) };
            var geom = new List<EntityGeometry> { new EntityGeometry(polyl[0]) };
            foreach (var eGeom in geom)
            {
                eGeom.TransformBy(tfmMatr);
            }
            foreach (var poly in polyl)
            {
                poly.TransformBy(tfmMatr);
                Contours.Add(poly);
            }
            return geom;
        }
        /// <summary>
        /// Builds the overhangs past the polyline ends: handrail (m_l4/m_l5), intermediate element
        /// (m_l6/m_l7) and board (m_l8/m_l9). Each one depends only on its own length being
        /// positive. Start overhangs run from startPnt - startDir*l up to startPnt. End overhangs
        /// start at endPnt and continue along the end tangent.
        /// </summary>
        List<EntityGeometry> CreateSideElemetsForTopViewExact()
        {
            List<EntityGeometry> bounds = new List<EntityGeometry>();
            var startPnt = this.m_basePolyline.StartPoint;
            var endPnt = this.m_basePolyline.EndPoint;
            Vector3d startDir = new();
            m_basePolyline.GetFirstDeriv(startPnt, ref startDir);
            // The tangents are normalized so that each overhang's length equals its m_l value.
            startDir=startDir.Normal;
            Vector3d endDir = new();
            m_basePolyline.GetFirstDeriv(endPnt, ref endDir);
            endDir= endDir.Normal;
            if (m_l4 > 0)
            {
                var  segment = new LineSeg3d(startPnt-startDir * m_l4, startPnt);
                bounds.AddRange(CreateHandrailForTopViewExact(segment));
            }
            if (m_l5 > 0)
            {               
                var segment = new LineSeg3d(endPnt, endPnt+endDir*m_l5);
                bounds.AddRange(CreateHandrailForTopViewExact(segment));
            }
            if (m_l6 > 0)
            {
                var segment = new LineSeg3d(startPnt - startDir * m_l6, startPnt);
                bounds.AddRange(CreateInterElementForTopViewExact(segment));
            }
            if (m_l7 > 0)
            {
                var segment = new LineSeg3d(endPnt, endPnt + endDir * m_l7);
                bounds.AddRange(CreateInterElementForTopViewExact(segment));
            }
            if (m_l8 > 0)
            {
                var segment = new LineSeg3d(startPnt - startDir * m_l8, startPnt);
                bounds.AddRange(CreateBoardElementForTopViewExact(segment));
            }
            if (m_l9 > 0)
            {
                var segment = new LineSeg3d(endPnt, endPnt + endDir * m_l9);
                bounds.AddRange(CreateBoardElementForTopViewExact(segment));
            }
            return bounds;
        }
        /// <summary>
        /// Returns a transform for a part built along local +X from the origin. The displacement
        /// moves the origin to the point at dist along poly. The rotation turns by the angle from
        /// the X axis to the tangent, measured about Z, around that point. For example, a tangent
        /// along +Y gives a quarter turn.
        /// </summary>
        Matrix3d GetTfmMatrixForGeom(Polyline3d poly,double dist)
        {
            Point3d point=new ();
            poly.GetPointAtDist(dist, ref point);
            Vector3d vec=new();
            poly.GetFirstDeriv(point, ref vec);
            var angle = Vector3d.XAxis.GetAngleTo(vec, Vector3d.ZAxis);
            var matr = Matrix3d.Displacement(point.GetAsVector());
            var matr2=Matrix3d.Rotation(angle, Vector3d.ZAxis, point);
            return matr.PreMultiplyBy(matr2);
        }
        /// <summary>
        /// Same transform as the distance overload, but for a given point on the polyline.
        /// </summary>
        Matrix3d GetTfmMatrixForGeom(Polyline3d poly, Point3d pnt)
        {
            Vector3d vec = new();
            poly.GetFirstDeriv(pnt, ref vec);
            var angle = Vector3d.XAxis.GetAngleTo(vec, Vector3d.ZAxis);
            var matr = Matrix3d.Displacement(pnt.GetAsVector());
            var matr2 = Matrix3d.Rotation(angle, Vector3d.ZAxis, pnt);
            return matr.PreMultiplyBy(matr2);
        }
        /// <summary>
        /// Builds a closed band outline around the curve, as wide as the handrail section. It
        /// returns null when the offsets do not come back as exactly two curves.
        /// </summary>
        Pelvira.Geometry.Polyline3d GetHandRailContour(Pelvira.Geometry.Curve3d curve)
        {
            // The width is the part of TypeDim before the first 'х' (checked first) or Latin 'x'.
            // For example, "40x40" gives 40. With no separator the width stays 10. A failed parse
            // leaves dim at 0, as double.TryParse does.
            var name = this.m_PropsElements[McKM.Resources.Strings.FenceHandRail].TypeDim;
            int index= name.IndexOf('х');
            if (index == -1) index = name.IndexOf('x');
            double dim = 10;
            if (index != -1)
            {
                name=name.Substring(0, index);
                double.TryParse(name, NumberStyles.Any,CultureInfo.InvariantCulture, out dim);
            }        
            var poly = new Pelvira.Geometry.Polyline3d(curve);
            // The curve is offset by half the width to each side, with fillet extension at joins.
            var list = poly.GetTrimmedOffset(dim / 2, Pelvira.Geometry.GeOffsetCrvExtType.Fillet, Vector3d.ZAxis, KmUtil.Tol);
            list.AddRange(poly.GetTrimmedOffset(-dim / 2, Pelvira.Geometry.GeOffsetCrvExtType.Fillet
                , Vector3d.ZAxis, KmUtil.Tol));
            var poly2=new Pelvira.Geometry.Polyline3d();
            if (list.Count == 2)
            {
                if (list[0].EndPoint.DistanceTo(list[1].StartPoint).FGT(list[0].EndPoint.DistanceTo(list[1].EndPoint)))
                    list[1].ReverseParam();
                poly2.AddGeometry(list[0]);
                poly2.AddGeometry(new Pelvira.Geometry.LineSeg3d(list[0].EndPoint, list[1].StartPoint));
                poly2.AddGeometry(list[1]);
                poly2.AddGeometry(new Pelvira.Geometry.LineSeg3d(list[1].EndPoint, list[0].StartPoint));           
            }
            if (poly2.Segments.Count > 0)
                return poly2;
            return null;
        }

        /// <summary>
        /// Метод рисует ограждение в плане.
        /// </summary>
        /// <param name="dc">Строитель графики</param>
        private void _DrawFenceTop(GeometryBuilder dc)
        {
            // Dispatches on the drawing method and presentation; the conditional symbol view below
            // is used only when neither the arbitrary method nor the exact presentation applies.
            if (this.m_drawingMethod == DrawingMethods.Arbitrary)
            {
                this.DrawFenceTopPolyline(dc);
                return;
            }
            if (this.m_presentType == KmObject.KmPresentType.kExact)
            {
                this.DrawFenceTopExact(dc);
                return;
            }
            double size = m_dElementSize;

            // halfSizevec is the gap kept between a post symbol's centre and the connecting line:
            // half of m_dElementSize along X. For type_3 it is Vector3d.Identity instead.
            var halfSizevec = Pelvira.Geometry.Vector3d.XAxis * size / 2;
            if (this.m_typeCondDisplay == KmPileInst.TypeConditionalDisplay.type_3)
                halfSizevec = Pelvira.Geometry.Vector3d.Identity;
            var startLinePnt = m_baseLine.StartPoint - halfSizevec;
            var endPnt = Pelvira.Geometry.Point3d.Origin;
            var startDrawPnt = Pelvira.Geometry.Point3d.Origin;
            var endDrawPnt = Pelvira.Geometry.Point3d.Origin;

            List<Pelvira.Geometry.EntityGeometry> geometryList = new ();

            //отрисовка левой рамной стойки + первое расстояние
            List<Pelvira.Geometry.EntityGeometry> elementList =
                            this.GetElementGeomForCondView(this.m_baseLine.StartPoint, size,
                                    Pelvira.Geometry.Vector3d.YAxis);
            // The start post's symbols reach geometryList only inside this branch, together with
            // the post at m_l1, carrying markers from 100001 upward. The line between them stops
            // half a symbol short of each centre.
            if (this.m_l1 > 0)
            {
                var startPnt = m_baseLine.StartPoint + halfSizevec;
                endPnt = m_baseLine.StartPoint + Pelvira.Geometry.Vector3d.XAxis * this.m_l1 - halfSizevec;
                elementList.AddRange(this.GetElementGeomForCondView(m_baseLine.StartPoint +
                    Pelvira.Geometry.Vector3d.XAxis * this.m_l1, size, Pelvira.Geometry.Vector3d.YAxis));
                //Маркировка должна включат в себя все размеры
                int cntr = 100001;
                foreach (var eList in elementList)
                {
                    eList.GSMarker = cntr++;
                    geometryList.Add(eList);
                }
                geometryList.Add(new Pelvira.Geometry.LineSeg3d(
                      startPnt, endPnt));
            }
            //конец Отрисовка левой рамной стойки + первое расстояние          
            if (this.m_l2 > 0)
            {
               // Each span starts half a symbol past the previous post. For example, with size
               // 100, l1=500 and l2=1000, the first line runs from 550 to 1450 with a post at
               // 1500, and the next line from 1550 to 2450 with a post at 2500.
               var startPnt = endPnt + halfSizevec * 2;
                for (int i = 0; i < this.m_n; i++)
                {
                    if (i > 0)
                        startPnt = startDrawPnt + halfSizevec * 2;
                    startDrawPnt = startPnt +
                    Pelvira.Geometry.Vector3d.XAxis * this.m_l2 - halfSizevec * 2;
                    var pnt = startDrawPnt + halfSizevec;
                    elementList =
                        this.GetElementGeomForCondView(pnt, size,
                                Pelvira.Geometry.Vector3d.YAxis);
                    geometryList.AddRange(elementList);              
                    geometryList.Add(new Pelvira.Geometry.LineSeg3d(
                       startPnt, startDrawPnt));
                }
            }        
            // The last span's line is drawn directly on dc, outside geometryList, so it gets no
            // marker. The final post's markers start at 300003.
            if (this.m_l3 > 0)
            {
                var startPnt = startDrawPnt + halfSizevec * 2;
                endDrawPnt = startPnt + Pelvira.Geometry.Vector3d.XAxis * this.m_l3 - halfSizevec * 2;
                dc.DrawLine(startPnt,
                    endDrawPnt);
                var pnt = endDrawPnt + halfSizevec;
                elementList =
                 this.GetElementGeomForCondView(pnt, size,
                         Pelvira.Geometry.Vector3d.YAxis);
                int cntr = 300003;
                foreach (var eList in elementList)
                {
                    eList.GSMarker = cntr++;
                    geometryList.Add(eList);
                }
            }           
            //отрисовка хвостов
            var sideEleLength = this._GetSideElementsLength();
            // Each side gets a single tail as long as its longest overhang.
            double leftElementLength = sideEleLength.Item1;
            double rightElementLength = sideEleLength.Item2;

            // For example, with size 100 and a left length of 300, the line runs from x=-300 to
            // -50, ending half a symbol before the first post's centre.
            if (leftElementLength > 0)
            {
                var startPoint = startLinePnt - Pelvira.Geometry.Vector3d.XAxis *
                    (leftElementLength - size / 2);
                geometryList.Add(new Pelvira.Geometry.LineSeg3d(startPoint, startLinePnt));
            }
            if (rightElementLength > 0)
            {
                // The right tail begins half a symbol past the point that _GetLastPoint picks from
                // the three span ends.
                var startPnt = _GetLastPoint(endPnt, startDrawPnt, endDrawPnt) + halfSizevec;
                var endPntLocal = startPnt + Pelvira.Geometry.Vector3d.XAxis * rightElementLength;
                geometryList.Add(new Pelvira.Geometry.LineSeg3d(startPnt, endPntLocal));
            }
            // Only markers below 100001 are renumbered from 0, so the post markers set above are
            // kept.
            int gms = 0;
            foreach (var geom in geometryList)
            {
                if (geom.GSMarker < 100001)
                {
                    geom.GSMarker = gms++;
                }
                dc.DrawGeometry(geom, geom.GSMarker);
            }
        }
        (double, double) _GetSideElementsLength()
        {
            //делаем всегда одинаковое расстоние
            double left = Math.Max(this.m_l4, Math.Max(this.m_l6,this.m_l8));
            // Takes the larger overhang per side. For example, l5=150, l7=0 and l9=250 give a
            // right tail of 250.
            double right = Math.Max(this.m_l5, Math.Max(this.m_l7, this.m_l9));
            return (left, right);
        }
    }
}
