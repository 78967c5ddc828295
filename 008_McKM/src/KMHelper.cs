/*
 * Debug drawing helpers put temporary markers into one shared McTransientGraphics: crosses for
 * points, coordinate-axis triads, vectors, box outlines, square planes, text and solid faces. The
 * file also has property-listing helpers and a command that sets a global flag. Most Show* methods
 * build EntityGeometry objects and then call a ShowClones overload. That overload copies or wraps
 * each geometry, applies a displacement or matrix, sets one colour and passes the result to Show.
 * Every ShowClones overload writes the returned handle to s_TG_idx, so that field holds the result
 * of the latest ShowClones draw. HideGrafics hides everything drawn on s_TG in one call.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.Projects;
using Pelvira.Symbols;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Objects;
using Pelvira.Mc3D;
using Pelvira.Runtime;
using System.Xml.Linq;
using Pelvira.Graphics;
using System.Drawing;

namespace McKM
{
    public static class KMHelper
    {
        /// <summary>
        /// Every helper here that takes no graphics argument draws into this one container. Its
        /// markers stay visible until HideGrafics hides them.
        /// </summary>
        public static McTransientGraphics s_TG = new Pelvira.Graphics.McTransientGraphics();
        /// <summary>
        /// Holds the handle from the most recent ShowClones call. Calls that return -1 for null
        /// input leave it unchanged, and ShowVector never writes it.
        /// </summary>
        public static Int32 s_TG_idx = 0;
        /// <summary>
        /// Only the stGlobalFlag command below sets this switch. It is stored as a bool even though
        /// the user types an integer.
        /// </summary>
        public static Boolean s_bGloobalFlag = false;

        /// <summary>
        /// Wraps the polyline in a new EntityGeometry and sets its colour. Nothing is drawn here;
        /// callers show the result themselves.
        /// </summary>
        public static EntityGeometry GetGeomByPoly(this Polyline3d poly, Color clr)
        {
            EntityGeometry geomPoly = new EntityGeometry(poly);
            geomPoly.Color = clr;
            return geomPoly;
        }


        /// <summary>
        /// Builds an X-shaped marker: two segments through cPt along the 45° and 135° diagonals of
        /// the XY plane. Each segment runs from cPt + v to cPt - v, so it is 2·dLen long.
        /// </summary>
        public static List<EntityGeometry> GetCrossGeom(Point3d cPt, double dLen, Boolean bZAxis)
        {
            List<EntityGeometry> entityGeometries = new List<EntityGeometry>();
            // Worked example with dLen = 100: Vec_00 = (70.7, 70.7, 0) and Vec_90 = (-70.7, 70.7,
            // 0). The segments join cPt±(70.7, 70.7, 0) and cPt±(-70.7, 70.7, 0).
            double fAngle = Math.PI / 4;
            Vector3d Vec_00 = new Vector3d(Math.Cos(fAngle), Math.Sin(fAngle), 0);
            Vec_00 *= dLen;
            Vector3d Vec_90 = new Vector3d(-Vec_00.X, Vec_00.Y, 0);
            Point3d pnt_0 = cPt + Vec_00;
            Point3d pnt_90 = cPt + Vec_90;
            Point3d pnt_180 = cPt - Vec_00;
            Point3d pnt_270 = cPt - Vec_90;
            LineSeg3d seg_0 = new LineSeg3d();
            LineSeg3d seg_90 = new LineSeg3d();
            seg_0.StartPoint = pnt_0;
            seg_0.EndPoint = pnt_180;
            seg_90.StartPoint = pnt_90;
            seg_90.EndPoint = pnt_270;
            EntityGeometry geom_0 = new EntityGeometry(seg_0);
            entityGeometries.Add(geom_0);
            geom_0 = new EntityGeometry(seg_90);
            entityGeometries.Add(geom_0);
            // Rotating 90° about the Y axis through cPt moves the cross out of the XY plane into
            // the YZ plane through that point. This keeps the marker readable when viewed along X.
            if (bZAxis == true)
            {
                Matrix3d matrix3D = Matrix3d.Rotation(Math.PI / 2, Vector3d.YAxis, cPt);
                foreach (EntityGeometry g in entityGeometries)
                {
                    g.TransformBy(matrix3D);
                }
            }
            return entityGeometries;
        }

        /// <summary>
        /// Hides every marker on the shared container. It does not reset s_TG_idx.
        /// </summary>
        public static void HideGrafics()
        {
            s_TG.HideAll();
        }


        /// <summary>
        /// Produces the same "Name : value" lines as GetNodeProps and returns an empty list for a
        /// null source.
        /// </summary>
        public static List<string> GetPropsAsString(this McPropertySource objProps)
        {
            return GetNodeProps(objProps);
        }

        /// <summary>
        /// Returns -1 without drawing when the text is null or empty. Otherwise it shows red text
        /// at pnt, 50 units high and turned to face the camera.
        /// </summary>
        public static Int32 ShowText(this Point3d pnt, string strText)
        {
            if (string.IsNullOrEmpty(strText))
            {
                return -1;
            }
            TextGeom textGeom = new TextGeom();
            textGeom.Text = strText;
            textGeom.Origin = pnt;
            textGeom.Height = 50.0;
            textGeom.AlignedToCamera = true;
            EntityGeometry g = new EntityGeometry(textGeom);
            return ShowClones(s_TG, g, Matrix3d.Identity, Color.Red);
        }

        /// <summary>
        /// Draws the box in red with no extra transform.
        /// </summary>
        public static Int32 ShowBounds(this BoundBlock bounds)
        {
            return ShowBounds(bounds, Matrix3d.Identity, Color.Red);
        }
        public static Int32 ShowBounds(this BoundBlock bounds, Matrix3d tfm, Color clr)
        {
            // The outline is built untransformed and tfm is applied once, while ShowClones clones
            // it. Passing tfm here as well would apply it twice.
            EntityGeometry g = GetBoundsGeoms(bounds, Matrix3d.Identity);
            return ShowClones(s_TG, g, tfm, clr);
        }

        /// <summary>
        /// Traces a box as one polyline. It goes round the base rectangle (BasePoint, +Direction1,
        /// +Direction1+Direction2, +Direction2, back to BasePoint), then does the same rectangle
        /// shifted by Direction3.
        /// </summary>
        public static EntityGeometry GetBoundsGeoms(BoundBlock bound, Matrix3d tfm)
        {
            Polyline3d result = new Polyline3d();
            Point3d basePoint = bound.BasePoint;
            Point3d point3d = bound.BasePoint + bound.Direction1;
            Point3d point3d2 = point3d + bound.Direction2;
            Point3d item = basePoint + bound.Direction2;
            result.Points.Add(basePoint);
            result.Points.Add(point3d);
            result.Points.Add(point3d2);
            result.Points.Add(item);
            // The bottom loop is closed before the path climbs. Because this is a single polyline,
            // the step from BasePoint to BasePoint+Direction3 is the only vertical edge drawn.
            result.Points.Add(basePoint);
            Vector3d direction = bound.Direction3;
            result.Points.Add(basePoint + direction);
            result.Points.Add(point3d + direction);
            result.Points.Add(point3d2 + direction);
            result.Points.Add(item + direction);
            result.Points.Add(basePoint + direction);
            EntityGeometry entityGeometry = new EntityGeometry(result);
            entityGeometry.TransformBy(tfm);
            return entityGeometry;
        }


        /// <summary>
        /// Returns -1 for a null container or body. Otherwise it collects the geometry of each face
        /// returned by GetFaces, skips faces whose geometry is null, and shows the clones with tfm
        /// and clr.
        /// </summary>
        public static Int32 ShowClones(this McTransientGraphics tg, SolidBody sb, Matrix3d tfm, Color clr)
        {
            if (tg == null || sb == null)
            {
                return -1;
            }
            List<EntityGeometry> list = new List<EntityGeometry>();
            long[] faces = sb.GetFaces();
            // When the body reports no faces, an empty list is still passed on and shown.
            if (faces != null)
            {
                long[] array = faces;
                foreach (long SubentId in array)
                {
                    EntityGeometry subentGeometry = sb.GetSubentGeometry(SubentId);
                    if (subentGeometry != null)
                    {
                        list.Add(subentGeometry);
                    }
                }
            }
            return ShowClones(tg, list, tfm, clr);
        }

        public static Int32 ShowCS(this Matrix3d tfm)
        {
            return ShowCS(tfm, 100);
        }
        /// <summary>
        /// Reads the origin and axes from tfm and draws three segments from the origin: X in red, Y
        /// in green, Z in blue. Each is weighted 50 and dLen long; the one-argument overload uses
        /// 100.
        /// </summary>
        public static Int32 ShowCS(this Matrix3d tfm, double dLen)
        {
            Point3d basePt = new Point3d();
            Vector3d dirX = new Vector3d();
            Vector3d dirY = new Vector3d();
            Vector3d dirZ = new Vector3d();
            tfm.GetCoordinateSystem(ref basePt, ref dirX, ref dirY, ref dirZ);
            List<EntityGeometry> entities = new List<EntityGeometry>();
            // Each axis is normalised before scaling, so the drawn length is dLen whatever scale
            // the matrix carries.
            LineSeg3d segX = new LineSeg3d(basePt, dirX.GetNormal() * dLen);
            LineSeg3d segY = new LineSeg3d(basePt, dirY.GetNormal() * dLen);
            LineSeg3d segZ = new LineSeg3d(basePt, dirZ.GetNormal() * dLen);
            EntityGeometry geomX = new EntityGeometry(segX);
            geomX.Color = Color.Red;
            geomX.Weight = 50;
            EntityGeometry geomY = new EntityGeometry(segY);
            geomY.Color = Color.Green;
            geomY.Weight = 50;
            EntityGeometry geomZ = new EntityGeometry(segZ);
            geomZ.Color = Color.Blue;
            geomZ.Weight = 50;
            entities.Add(geomX);
            entities.Add(geomY);
            entities.Add(geomZ);
            // This overload neither clones nor recolours, so the red, green and blue set above
            // survive. The colour-taking overloads would overwrite them.
            return ShowClones(s_TG, entities);
        }


        /// <summary>
        /// The drawn length defaults to the vector's own length, in red.
        /// </summary>
        public static Int32 ShowVector(this Vector3d vec, Point3d startPnt)
        {
            return ShowVector(vec, startPnt, vec.Length, Color.Red);
        }
        /// <summary>
        /// The direction is normalised and scaled by dLen, so any length can be requested for the
        /// same direction.
        /// </summary>
        public static Int32 ShowVector(this Vector3d vec, Point3d startPnt, double dLen, Color clr)
        {
            LineSeg3d seg = new LineSeg3d(startPnt, vec.GetNormal() * dLen);
            EntityGeometry eg = new EntityGeometry(seg);
            eg.Color = clr;
            // Shows the geometry directly, without a clone, and does not update s_TG_idx.
            return s_TG.Show(eg);
        }


        /// <summary>
        /// Draws a 100-unit cross in the chosen colour. bZAxis turns it into the YZ plane as
        /// GetCrossGeom does.
        /// </summary>
        public static Int32 ShowPoint(this Point3d pnt, Color clr, bool bZAxis)
        {
            return ShowClones(s_TG, KMHelper.GetCrossGeom(pnt, 100, bZAxis), Vector3d.Identity, clr);
        }
        /// <summary>
        /// The point is moved by tfm before the cross is built. The cross therefore sits at the
        /// transformed location but keeps its world-XY orientation instead of being rotated by tfm.
        /// </summary>
        public static Int32 ShowPoint(this Point3d pnt, Matrix3d tfm, Color clr)
        {
            pnt = pnt.TransformBy(tfm);
            return ShowClones(s_TG, KMHelper.GetCrossGeom(pnt, 100, false), Vector3d.Identity, clr);
        }
        public static Int32 ShowPoint(this Point3d pnt, Color clr)
        {
            return ShowClones(s_TG, KMHelper.GetCrossGeom(pnt, 100, false), Vector3d.Identity, clr);
        }
        public static Int32 ShowPoint(this Point3d pnt, double dLen, Matrix3d tfm, Color clr)
        {
            pnt = pnt.TransformBy(tfm);
            return ShowClones(s_TG, KMHelper.GetCrossGeom(pnt, dLen, false), Vector3d.Identity, clr);
        }
        /// <summary>
        /// Here the cross is built at pnt and then shifted by offset inside ShowClones. It is not
        /// moved by a matrix.
        /// </summary>
        public static Int32 ShowPoint(this Point3d pnt, double dLen, Vector3d offset, Color clr)
        {
            return ShowClones(s_TG, KMHelper.GetCrossGeom(pnt, dLen, false), offset, clr);
        }

        public static Int32 ShowPoint(this Point3d pnt, Matrix3d tfm)
        {
            pnt = pnt.TransformBy(tfm);
            return ShowClones(s_TG, KMHelper.GetCrossGeom(pnt, 100, false), Vector3d.Identity, Color.Red);
        }
        public static Int32 ShowPoint(this Point3d pnt)
        {
            return ShowClones(s_TG, KMHelper.GetCrossGeom(pnt, 100, false), Vector3d.Identity, Color.Red);
        }


        /// <summary>
        /// Draws a green, 0.8-transparency square of side dSize centred on PointOnPlane and spanned
        /// by DirU and DirV. Every corner is given the plane normal, so the square shades as flat.
        /// </summary>
        public static Int32 ShowPlane(this Plane3d plane, double dSize)
        {
            Mesh planeMesh = new Mesh();
            Vector3d upGmVec = plane.Normal;
            // Worked example with dSize = 10, where P is PointOnPlane. The corners are P-5U-5V,
            // then P-5U+5V, then P+5U+5V, then P+5U-5V, which walks round the square.
            Point3d cornerPt_0 = plane.PointOnPlane - plane.DirU * dSize / 2d - plane.DirV * dSize / 2d;
            Point3d cornerPt_1 = cornerPt_0 + plane.DirV * dSize;
            Point3d cornerPt_2 = cornerPt_1 + plane.DirU * dSize;
            Point3d cornerPt_3 = cornerPt_2 - plane.DirV * dSize;
            List<Point3d> cornerPts = new List<Point3d>();
            cornerPts.Add(cornerPt_0);
            cornerPts.Add(cornerPt_1);
            cornerPts.Add(cornerPt_2);
            cornerPts.Add(cornerPt_3);
            List<Vector3d> cornerNormal = new List<Vector3d>();
            cornerNormal.Add(upGmVec);
            cornerNormal.Add(upGmVec);
            cornerNormal.Add(upGmVec);
            cornerNormal.Add(upGmVec);
            int[] face = { 3, 0, 1, 2, 3, 2, 3, 0 };
            planeMesh.InitAsShell(cornerPts, cornerNormal, face, Mesh.ShellInternalEdgesHideMethod.HideEdgesByNormals);
            EntityGeometry geomPlaneUp = new EntityGeometry(planeMesh);
            geomPlaneUp.Transparency = 0.8;
            return ShowClones(s_TG, geomPlaneUp, Vector3d.Identity, Color.Green);
        }


        /// <summary>
        /// Shows the caller's geometries as they are, with no clone, transform or colour change. It
        /// returns -1 for a null container or list.
        /// </summary>
        public static Int32 ShowClones(this McTransientGraphics tg, List<EntityGeometry> geomEnts)
        {
            if (tg == null || geomEnts == null)
            {
                return -1;
            }
            s_TG_idx = tg.Show(geomEnts);
            return s_TG_idx;
        }

        /// <summary>
        /// Each geometry is cloned before it is moved and recoloured, so the caller's list is left
        /// unchanged. Every clone gets the same displacement and colour.
        /// </summary>
        public static Int32 ShowClones(this McTransientGraphics tg, List<EntityGeometry> geomEnts, Vector3d vecOffset, Color clr)
        {
            if (tg == null || geomEnts == null)
            {
                return -1;
            }
            Matrix3d matrix3D = Matrix3d.Displacement(vecOffset);
            List<EntityGeometry> entityGeometries = new List<EntityGeometry>();
            foreach(EntityGeometry geomEnt in geomEnts)
            {
                EntityGeometry newEnt = geomEnt.Clone() as EntityGeometry;
                newEnt.TransformBy(matrix3D);
                newEnt.Color = clr;
                entityGeometries.Add(newEnt);
            }

            s_TG_idx = tg.Show(entityGeometries);
            return s_TG_idx;
        }
        /// <summary>
        /// Each polyline is wrapped in a new EntityGeometry. That wrapper is then transformed and
        /// coloured and the whole list is shown together.
        /// </summary>
        public static Int32 ShowClones(this McTransientGraphics tg, List<Polyline3d> geomEnts, Matrix3d tfmOffset, Color clr)
        {
            if (tg == null || geomEnts == null)
            {
                return -1;
            }
            List<EntityGeometry> entityGeometries = new List<EntityGeometry>();
            foreach (Polyline3d geomEnt in geomEnts)
            {
                EntityGeometry newEnt = new EntityGeometry(geomEnt);
                newEnt.TransformBy(tfmOffset);
                newEnt.Color = clr;
                entityGeometries.Add(newEnt);
            }

            s_TG_idx = tg.Show(entityGeometries);
            return s_TG_idx;
        }
        /// <summary>
        /// Turns the offset into a displacement matrix and hands it to the matrix overload for
        /// polylines.
        /// </summary>
        public static Int32 ShowClones(this McTransientGraphics tg, List<Polyline3d> geomEnts, Vector3d vecOffset, Color clr)
        {
            if (tg == null || geomEnts == null)
            {
                return -1;
            }
            Matrix3d matrix3D = Matrix3d.Displacement(vecOffset);
            return ShowClones(tg, geomEnts, matrix3D, clr);
        }


        public static Int32 ShowClones(this McTransientGraphics tg, EntityGeometry geomEnt, Vector3d vecOffset, Color clr)
        {
            if (tg == null || geomEnt == null)
            {
                return -1;
            }
            Matrix3d matrix3D = Matrix3d.Displacement(vecOffset);
            EntityGeometry newEnt = geomEnt.Clone() as EntityGeometry;
            newEnt.TransformBy(matrix3D);
            newEnt.Color = clr;
            s_TG_idx = tg.Show(newEnt);
            return s_TG_idx;
        }

        /// <summary>
        /// This is the matrix form of the list overload. Clones are transformed by tfm, so rotation
        /// and scaling are possible as well as shifting.
        /// </summary>
        public static Int32 ShowClones(this McTransientGraphics tg, List<EntityGeometry> geoms, Matrix3d tfm, Color clr)
        {
            if (tg == null || geoms == null)
            {
                return -1;
            }

            List<EntityGeometry> entityGeometries = new List<EntityGeometry>();
            foreach(EntityGeometry geomEnt in geoms)
            {
                EntityGeometry newEnt = geomEnt.Clone() as EntityGeometry;
                newEnt.TransformBy(tfm);
                newEnt.Color = clr;
                entityGeometries.Add(newEnt);
            }

            s_TG_idx = tg.Show(entityGeometries);
            return s_TG_idx;
        }


        /// <summary>
        /// Single-geometry matrix form. It clones, transforms by tfm, recolours and shows one
        /// object.
        /// </summary>
        public static Int32 ShowClones(this McTransientGraphics tg, EntityGeometry geomEnt, Matrix3d tfm, Color clr)
        {
            if (tg == null || geomEnt == null)
            {
                return -1;
            }
            EntityGeometry newEnt = geomEnt.Clone() as EntityGeometry;
            newEnt.TransformBy(tfm);
            newEnt.Color = clr;
            s_TG_idx = tg.Show(newEnt);
            return s_TG_idx;
        }

        /// <summary>
        /// A null source gives an empty list. A property whose value is null still gives a line,
        /// "Name : " with nothing after the separator.
        /// </summary>
        public static List<string> GetNodeProps(this McPropertySource node)
        {
            List<string> curString = new List<string>();
            if (node == null)
            {
                return curString;
            }
            foreach (McProperty prop in node.ObjectProperties)
            {
                string strPropDescr = prop.Name + " : " + prop.GetValue()?.ToString();
                curString.Add(strPropDescr);
            }
            return curString;
        }

        /// <summary>
        /// Delegates through the node's property source. There is no null check on node here.
        /// </summary>
        public static List<string> GetNodePropsNameVal(this McPrjNode node)
        {
            return node.ObjectProperties.Source.GetPropsNameVal();
        }
        /// <summary>
        /// Reads from GetProps() and uses the "Name= value" form, unlike the "Name : value" form of
        /// the other listers.
        /// </summary>
        public static List<string> GetNodePropsNameAndValues(this McPrjNode node)
        {
            List<string> Props = new List<string>();
            foreach (McProperty item in node.ObjectProperties.GetProps())
            {
                Props.Add(item.Name + "= " + item.GetValue()?.ToString());
            }
            return Props;
        }

        /// <summary>
        /// Produces output identical to GetNodeProps.
        /// </summary>
        public static List<string> GetPropsNameVal(this McPropertySource node)
        {
            List<string> propsAsString = new List<string>();
            if (node == null)
            {
                return propsAsString;
            }
            foreach (McProperty parameter in node.ObjectProperties)
            {
                string strPropDescr = parameter.Name + " : " + parameter.GetValue()?.ToString();
                propsAsString.Add(strPropDescr);
            }

            return propsAsString;
        }
        [CommandMethod("stGlobalFlag", CommandFlags.Redraw | CommandFlags.DocExclusiveLock | CommandFlags.NoUndoMarker)]
        public static void cmd_CmGlobalFlag()
        {
            InputJig gj = new InputJig();
            // The prompt shows the current flag value so the user sees what they are replacing.
            string strPrompt = string.Format("Введите число глобального флага. Сейчас {0}", s_bGloobalFlag.ToString());
            Int32 iRes;
            // The flag changes only when an integer is entered successfully. A cancelled or failed
            // input leaves it as it was.
            if(gj.GetIntNumber(strPrompt, out iRes, 0))
            {
                // Any positive number turns the flag on; zero or a negative number turns it off.
                s_bGloobalFlag = iRes > 0 ? true : false;
            }
        }
    }
}
