/*
 * Builds a flat schematic outline of this instance's cross-section and appends it to a list the
 * caller supplies. The outline is made of line segments, one circle or a single polyline, drawn in
 * the local XY plane around the origin. SectionType picks the shape, and dimensions come from
 * GetSchematicProfileParam under string keys. Every length is multiplied by DbEntity.DScale, and
 * the paired sections also use the fields m_horizClearance and m_vertClearance. For bent profiles,
 * the class name of the object that KmProject.DimTypeID_Parse resolves from DimTypeID picks the
 * polyline, with a three-segment fallback.
 */
using System.Collections.Generic;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.Objects;
using Pelvira.Runtime;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Mc3D;
using Pelvira.DatabaseServices.StandardObjects;

namespace McKM
{
    /// <summary>
    /// Объект для КМ-проекта - экземпляр составной параметрической конструкции
    /// </summary>
    public partial class KmObjectInstance : McOverlappedBase, I3dQueryable, IMcDynamicProperties,
                                    IKmCompoundParametricObject, IKmGenericObjInst, IKmObjectWithSolidBody,
                                    IMcParameterRedefinitions
    {
        /// <summary>
        /// Создает геометрию заготовки, соответствующую параметрам компоновочного конструктива.
        /// </summary>
        /// <param name="arrGeoms">В этот массив помещается созданная геометрия</param>
        private bool MakeSchematicProfileGeometry(List<EntityGeometry> arrGeoms)
        {
            // A null list gets no geometry and the method reports failure at once. Later steps all
            // append to this list, so it must exist before anything is drawn.
            if (arrGeoms == null)
                return false;

            // Each profile parameter and each clearance is multiplied by this factor before use.
            // For example, a parameter of 100 with DScale 2 yields a 200-unit leg in the outline.
            double
                dScale = this.DbEntity.DScale;

            // The axes are fixed, so every shape lies in the XY plane of the entity's own
            // coordinates. The Z axis is used only as the circle normal.
            Vector3d
                vXDir = Vector3d.XAxis,
                vYDir = Vector3d.YAxis,
                vNormDir = Vector3d.ZAxis;
            // The origin is the anchor for every shape. Some paired-section cases move this local
            // copy before placing corners, so later offsets are taken from the moved point.
            Point3d
                ptStart = Point3d.Origin;

            // A section type with no case here adds nothing. The result then depends only on
            // whether the list already held items.
            switch (SectionType)
            {
                // ------------------- Открытые профили --------------------

                case KmObject.KmCompositeSectionType.k1DoubleTee:
                    {
                        double
                            fWidth = GetSchematicProfileParam("prtSP_DT_FW") * dScale,
                            fHeight = GetSchematicProfileParam("prtSP_DT_WH") * dScale;

                        Vector3d
                            vWDir = vYDir * fHeight * 0.5,
                            vHDir = vXDir * fWidth * 0.5;

                        Point3d
                            ptLeft = ptStart - vWDir,
                            ptRight = ptStart + vWDir;

                        arrGeoms.Add(new LineSeg3d(ptLeft, ptRight));
                        arrGeoms.Add(new LineSeg3d(ptLeft - vHDir, ptLeft + vHDir));
                        arrGeoms.Add(new LineSeg3d(ptRight - vHDir, ptRight + vHDir));
                    }
                    break;

                case KmObject.KmCompositeSectionType.k1Tee:
                    {
                        // Draws a T with its flange line through the origin and the web hanging
                        // below it. ptMid is origin minus the full height, and ptUp adds it back,
                        // which lands on the origin. With FW = 80 and WH = 60, the web runs from
                        // (0,-60) to (0,0) and the flange from (-40,0) to (40,0).
                        double
                            fWidth = GetSchematicProfileParam("prtSP_T_FW") * dScale,
                            fHeight = GetSchematicProfileParam("prtSP_T_WH") * dScale;

                        Vector3d
                            vWDir = vYDir * fHeight,
                            vHDir = vXDir * fWidth * 0.5;

                        Point3d
                            ptMid = ptStart - vWDir,
                            ptUp = ptMid + vWDir;

                        arrGeoms.Add(new LineSeg3d(ptMid, ptUp));
                        arrGeoms.Add(new LineSeg3d(ptUp - vHDir, ptUp + vHDir));
                    }
                    break;

                case KmObject.KmCompositeSectionType.k1Channel:
                    {
                        // Draws a channel whose web lies on the Y axis from the origin upward,
                        // with both flanges extending toward +X. With FW = 50 and WH = 120, the
                        // segments are (0,0)-(0,120), (0,0)-(50,0) and (0,120)-(50,120).
                        double
                            fWidth = GetSchematicProfileParam("prtSP_C_FW") * dScale,
                            fHeight = GetSchematicProfileParam("prtSP_C_WH") * dScale;

                        Vector3d
                            vHDir = vYDir * fHeight,
                            vFDir = vXDir * fWidth;

                        Point3d
                            ptCorner1 = ptStart,
                            ptCorner2 = ptStart + vHDir;

                        arrGeoms.Add(new LineSeg3d(ptCorner1, ptCorner2));
                        arrGeoms.Add(new LineSeg3d(ptCorner1, ptCorner1 + vFDir));
                        arrGeoms.Add(new LineSeg3d(ptCorner2, ptCorner2 + vFDir));
                    }
                    break;

                case KmObject.KmCompositeSectionType.k1AngleEqual:
                    {
                        // An equal angle reads a single leg length and reuses it for both legs.
                        // The corner sits at the origin, with one leg up along Y and one to the
                        // right along X. Swapping fWidth and fHeight in the vectors makes no
                        // difference here because the two values are equal.
                        double
                            fWidth = GetSchematicProfileParam("prtSP_L_WE") * dScale,
                            fHeight = fWidth;

                        Vector3d
                            vHDir = vYDir * fWidth,
                            vFDir = vXDir * fHeight;

                        Point3d
                            ptCorner1 = ptStart,
                            ptCorner2 = ptStart + vHDir;

                        arrGeoms.Add(new LineSeg3d(ptCorner1, ptCorner2));
                        arrGeoms.Add(new LineSeg3d(ptCorner1, ptCorner1 + vFDir));
                    }
                    break;

                case KmObject.KmCompositeSectionType.k1AngleDiff:
                    {
                        // W1 sets the vertical leg along Y and W2 the horizontal leg along X, both
                        // starting at the corner on the origin. With W1 = 90 and W2 = 60, the
                        // segments are (0,0)-(0,90) and (0,0)-(60,0).
                        double
                            fHeight = GetSchematicProfileParam("prtSP_L_W1") * dScale,
                            fWidth = GetSchematicProfileParam("prtSP_L_W2") * dScale;

                        Vector3d
                            vHDir = vYDir * fHeight,
                            vFDir = vXDir * fWidth;

                        Point3d
                            ptCorner1 = ptStart,
                            ptCorner2 = ptStart + vHDir;

                        arrGeoms.Add(new LineSeg3d(ptCorner1, ptCorner2));
                        arrGeoms.Add(new LineSeg3d(ptCorner1, ptCorner1 + vFDir));
                    }
                    break;

                // ------------------- Замкнутые профили --------------------

                case KmObject.KmCompositeSectionType.k1Square:
                    {
                        // Draws a closed square centred on the origin with half-side offsets, as
                        // four segments that each start where the previous one ended. The order is
                        // left edge up, top edge right, right edge down, bottom edge left. With S
                        // = 50, the corners are at plus or minus 25 on each axis.
                        double
                            fWidth = GetSchematicProfileParam("prtSP_ST_S") * dScale,
                            fHeight = fWidth;

                        Vector3d
                            vHDir = vYDir * fHeight / 2.0,
                            vFDir = vXDir * fWidth / 2.0;

                        arrGeoms.Add(new LineSeg3d(ptStart - vFDir - vHDir, ptStart - vFDir + vHDir));
                        arrGeoms.Add(new LineSeg3d(ptStart - vFDir + vHDir, ptStart + vFDir + vHDir));
                        arrGeoms.Add(new LineSeg3d(ptStart + vFDir + vHDir, ptStart + vFDir - vHDir));
                        arrGeoms.Add(new LineSeg3d(ptStart + vFDir - vHDir, ptStart - vFDir - vHDir));
                    }
                    break;

                case KmObject.KmCompositeSectionType.k1Rectangular:
                    {
                        // Works the same way as the square but with independent sizes: W along X
                        // and H along Y. With W = 80 and H = 40, the corners are at (±40, ±20).
                        double
                            fFWidth = GetSchematicProfileParam("prtSP_RT_W") * dScale,
                            fHeight = GetSchematicProfileParam("prtSP_RT_H") * dScale;

                        Vector3d
                            vHDir = vYDir * fHeight / 2.0,
                            vFDir = vXDir * fFWidth / 2.0;

                        arrGeoms.Add(new LineSeg3d(ptStart - vFDir - vHDir, ptStart - vFDir + vHDir));
                        arrGeoms.Add(new LineSeg3d(ptStart - vFDir + vHDir, ptStart + vFDir + vHDir));
                        arrGeoms.Add(new LineSeg3d(ptStart + vFDir + vHDir, ptStart + vFDir - vHDir));
                        arrGeoms.Add(new LineSeg3d(ptStart + vFDir - vHDir, ptStart - vFDir - vHDir));
                    }
                    break;

                case KmObject.KmCompositeSectionType.k1Circular:
                    {
                        // The circle is centred on the origin with the Z axis as its normal. Its
                        // radius is half the scaled diameter, so D = 60 gives a radius of 30.
                        double
                            fDia = GetSchematicProfileParam("prtSP_CT_D") * dScale;

                        arrGeoms.Add(new CircArc3d(ptStart, vNormDir, fDia / 2.0));
                    }
                    break;

                case KmObject.KmCompositeSectionType.k1BentProfile:
                    {
                        // The keys for the two bent-profile dimensions are not fixed strings. They
                        // come from BentProfileSchematicParamsNames, and the values are read
                        // through the same scaled lookup as every other case.
                        string strWName, strHName;
                        BentProfileSchematicParamsNames(out strWName, out strHName);

                        double
                            fHeight = GetSchematicProfileParam(strHName) * dScale,
                            fWidth = GetSchematicProfileParam(strWName) * dScale;

                        // In this branch the names are crossed. vHDir runs along Y with the width
                        // value, and vFDir runs along X with the height value. Every bent-profile
                        // polyline below uses this convention, so H below means the X extent and W
                        // the Y extent.
                        Vector3d
                            vHDir = vYDir * fWidth,
                            vFDir = vXDir * fHeight;

                        McParametricObject
                            pObj = null;

                        // A shape is chosen only when parsing succeeds and yields a non-null
                        // object. Otherwise nothing is added here and the fallback after the inner
                        // switch draws the outline.
                        if (KmProject.DimTypeID_Parse(this.DimTypeID, out pObj) && pObj != null)
                        {
                            string
                                strProfileName = pObj.ClassName;

                            // Dispatch is an exact string match on ClassName. An unmatched name
                            // adds nothing and also leads to the fallback.
                            switch (strProfileName)
                            {
                                case "PN-SP-2001":
                                case "PN28-SP-2001":
                                    {
                                        // Draws a U open toward +Y. The base runs along X for
                                        // length H, and the two sides rise W along Y. With H = 100
                                        // and W = 40, the vertices are (0,40), (0,0), (100,0) and
                                        // (100,40).
                                        Polyline3d pl = new Polyline3d();
                                        pl.Vertices.AddVertex(ptStart + vHDir);
                                        pl.Vertices.AddVertex(ptStart);
                                        pl.Vertices.AddVertex(ptStart + vFDir);
                                        pl.Vertices.AddVertex(ptStart + vFDir + vHDir);
                                        arrGeoms.Add(pl);
                                    }
                                    break;

                                case "PU-SP-2001":
                                    {
                                        // Draws an L made of the base along X and a single upright
                                        // at its far end. With H = 100 and W = 40, the vertices
                                        // are (0,0), (100,0) and (100,40).
                                        Polyline3d pl = new Polyline3d();
                                        pl.Vertices.AddVertex(ptStart);
                                        pl.Vertices.AddVertex(ptStart + vFDir);
                                        pl.Vertices.AddVertex(ptStart + vFDir + vHDir);
                                        arrGeoms.Add(pl);
                                    }
                                    break;

                                case "PS-SP-2001":
                                    {
                                        // Despite its name, plusVHDir lies along X and equals 0.15
                                        // of the X extent. Applied at both top ends, it turns the
                                        // U's sides into short inward lips. With H = 100 and W =
                                        // 40, the vertices are (15,40), (0,40), (0,0), (100,0),
                                        // (100,40) and (85,40).
                                        Vector3d plusVHDir = vFDir / 10 * 1.5;

                                        Polyline3d pl = new Polyline3d();
                                        pl.Vertices.AddVertex(ptStart + vHDir + plusVHDir);
                                        pl.Vertices.AddVertex(ptStart + vHDir);
                                        pl.Vertices.AddVertex(ptStart);
                                        pl.Vertices.AddVertex(ptStart + vFDir);
                                        pl.Vertices.AddVertex(ptStart + vFDir + vHDir);
                                        pl.Vertices.AddVertex(ptStart + vFDir + vHDir - plusVHDir);
                                        arrGeoms.Add(pl);
                                    }
                                    break;

                                case "PP-SP-2001":
                                    {
                                        // Each lip offset combines 0.15 of the X extent inward
                                        // with one eighth of W downward, so the lips slope inward
                                        // and down. With H = 100 and W = 40, the first vertex is
                                        // (15,35) and the last is (85,35), with the U corners at
                                        // (0,40), (0,0), (100,0) and (100,40).
                                        Vector3d plusVHDir = vFDir / 10 * 1.5 - vHDir / 8;
                                        Vector3d minusVHDir = -vFDir / 10 * 1.5 - vHDir / 8;

                                        Polyline3d pl = new Polyline3d();
                                        pl.Vertices.AddVertex(ptStart + vHDir + plusVHDir);
                                        pl.Vertices.AddVertex(ptStart + vHDir);
                                        pl.Vertices.AddVertex(ptStart);
                                        pl.Vertices.AddVertex(ptStart + vFDir);
                                        pl.Vertices.AddVertex(ptStart + vFDir + vHDir);
                                        pl.Vertices.AddVertex(ptStart + vFDir + vHDir + minusVHDir);
                                        arrGeoms.Add(pl);
                                    }
                                    break;

                                case "PGS":
                                    {
                                        // Draws a lipped channel that opens toward -X. The web
                                        // lies on the Y axis from (0,0) to (0,W), and the flanges
                                        // reach back to x = -H. Each lip is 0.15 of W long and
                                        // points toward the other flange. With H = 100 and W = 40,
                                        // the vertices are (-100,34), (-100,40), (0,40), (0,0),
                                        // (-100,0) and (-100,6).
                                        double percentWidth = 0.15;
                                        Vector3d widthVector = vYDir * (fWidth * percentWidth);

                                        Point3d startPoint = ptStart + vHDir;
                                        Point3d curPoint = startPoint - vFDir;
                                        Point3d lastPoint = ptStart - vFDir;
                                        Point3d movedStartPoint = curPoint - widthVector;
                                        Point3d movedEndPoint = lastPoint + widthVector;

                                        Polyline3d pl = new Polyline3d();
                                        pl.Vertices.AddVertex(movedStartPoint);
                                        pl.Vertices.AddVertex(curPoint);
                                        pl.Vertices.AddVertex(startPoint);
                                        pl.Vertices.AddVertex(ptStart);
                                        pl.Vertices.AddVertex(lastPoint);
                                        pl.Vertices.AddVertex(movedEndPoint);
                                        arrGeoms.Add(pl);
                                    }
                                    break;

                                case "PGS Sigma":
                                    {
                                        // The Y steps 0.35, 0.05, 0.2, 0.05 and 0.35 of W add up
                                        // to exactly W, so curPoint6 meets the top flange level.
                                        // The web at x = H is pushed in by 0.25 of H between 0.4W
                                        // and 0.6W, and lips of 0.15W sit at x = 0. With H = 100
                                        // and W = 200, the vertices are (0,30), (0,0), (100,0),
                                        // (100,70), (75,80), (75,120), (100,130), (100,200),
                                        // (0,200) and (0,170).
                                        Vector3d widthVector = vYDir * (fWidth * 0.15);
                                        Vector3d longWidthVector = vYDir * (fWidth * 0.35);
                                        Vector3d shortWidthVector = vYDir * (fWidth * 0.05);
                                        Vector3d xLengthVector = vXDir * (fHeight * 0.25);
                                        Vector3d curveDelimiterVector = vYDir * (fWidth * 0.2);

                                        Point3d startPoint = ptStart + widthVector;
                                        Point3d curPoint1 = ptStart + vFDir;
                                        Point3d curPoint2 = curPoint1 + longWidthVector;
                                        Point3d curPoint3 = curPoint2 + shortWidthVector - xLengthVector;
                                        Point3d curPoint4 = curPoint3 + curveDelimiterVector;
                                        Point3d curPoint5 = curPoint4 + xLengthVector + shortWidthVector;
                                        Point3d curPoint6 = curPoint5 + longWidthVector;
                                        Point3d curPoint7 = curPoint6 - vFDir;
                                        Point3d curPoint8 = curPoint7 - widthVector;

                                        Polyline3d pl = new Polyline3d();
                                        pl.Vertices.AddVertex(startPoint);
                                        pl.Vertices.AddVertex(ptStart);
                                        pl.Vertices.AddVertex(curPoint1);
                                        pl.Vertices.AddVertex(curPoint2);
                                        pl.Vertices.AddVertex(curPoint3);
                                        pl.Vertices.AddVertex(curPoint4);
                                        pl.Vertices.AddVertex(curPoint5);
                                        pl.Vertices.AddVertex(curPoint6);
                                        pl.Vertices.AddVertex(curPoint7);
                                        pl.Vertices.AddVertex(curPoint8);
                                        arrGeoms.Add(pl);
                                    }
                                    break;

                                case "PP":
                                    {
                                        // Draws a plain channel opening toward -X, with the web on
                                        // the Y axis and flanges of length H. With H = 100 and W =
                                        // 40, the vertices are (-100,0), (0,0), (0,40) and
                                        // (-100,40).
                                        Polyline3d pl = new Polyline3d();
                                        pl.Vertices.AddVertex(ptStart - vFDir);
                                        pl.Vertices.AddVertex(ptStart);
                                        pl.Vertices.AddVertex(ptStart + vHDir);
                                        pl.Vertices.AddVertex(ptStart + vHDir - vFDir);
                                        arrGeoms.Add(pl);
                                    }
                                    break;

                                case "PS":
                                    {
                                        // The Y steps 0.4, 0.1, 0.1 and 0.4 of W add up to W.
                                        // Between them the web at x = H gets a V notch 0.1 of H
                                        // deep at mid-height, and lips of 0.15W sit at x = 0. With
                                        // H = 100 and W = 200, the vertices are (0,30), (0,0),
                                        // (100,0), (100,80), (90,100), (100,120), (100,200),
                                        // (0,200) and (0,170).
                                        Vector3d widthVector = vYDir * (fWidth * 0.15);
                                        Vector3d longWidthVector = vYDir * (fWidth * 0.4);
                                        Vector3d shortWidthVector = vYDir * (fWidth * 0.1);
                                        Vector3d xLengthVector = vXDir * (fHeight * 0.1);

                                        Point3d startPoint = ptStart + widthVector;
                                        Point3d curPoint1 = ptStart + vFDir;
                                        Point3d curPoint2 = curPoint1 + longWidthVector;
                                        Point3d curPoint3 = curPoint2 + shortWidthVector - xLengthVector;
                                        Point3d curPoint4 = curPoint3 + shortWidthVector + xLengthVector;
                                        Point3d curPoint5 = curPoint4 + longWidthVector;
                                        Point3d curPoint6 = curPoint5 - vFDir;
                                        Point3d curPoint7 = curPoint6 - widthVector;

                                        Polyline3d pl = new Polyline3d();
                                        pl.Vertices.AddVertex(startPoint);
                                        pl.Vertices.AddVertex(ptStart);
                                        pl.Vertices.AddVertex(curPoint1);
                                        pl.Vertices.AddVertex(curPoint2);
                                        pl.Vertices.AddVertex(curPoint3);
                                        pl.Vertices.AddVertex(curPoint4);
                                        pl.Vertices.AddVertex(curPoint5);
                                        pl.Vertices.AddVertex(curPoint6);
                                        pl.Vertices.AddVertex(curPoint7);
                                        arrGeoms.Add(pl);
                                    }
                                    break;

                                case "PSH":
                                    {
                                        // Draws a hat shape that extends toward -X from the
                                        // origin. It has a brim of 0.25H, a slanted side stepping
                                        // 0.1875H while rising W, a top of 0.5H, the mirrored
                                        // side, and another brim. The total X span is 1.375H. With
                                        // H = 80 and W = 30, the vertices are (0,0), (-20,0),
                                        // (-35,30), (-75,30), (-90,0) and (-110,0).
                                        Vector3d xLengthVector = vXDir * (fHeight * 0.25);
                                        Vector3d shortXLengthVector = vXDir * (fHeight * 0.1875);
                                        Vector3d yLengthVector = vYDir * fWidth;
                                        Vector3d longLengthVector = vXDir * (fHeight * 0.5);

                                        Point3d curPoint1 = ptStart - xLengthVector;
                                        Point3d curPoint2 = curPoint1 - shortXLengthVector + yLengthVector;
                                        Point3d curPoint3 = curPoint2 - longLengthVector;
                                        Point3d curPoint4 = curPoint3 - shortXLengthVector - yLengthVector;
                                        Point3d curPoint5 = curPoint4 - xLengthVector;

                                        Polyline3d pl = new Polyline3d();
                                        pl.Vertices.AddVertex(ptStart);
                                        pl.Vertices.AddVertex(curPoint1);
                                        pl.Vertices.AddVertex(curPoint2);
                                        pl.Vertices.AddVertex(curPoint3);
                                        pl.Vertices.AddVertex(curPoint4);
                                        pl.Vertices.AddVertex(curPoint5);
                                        arrGeoms.Add(pl);
                                    }
                                    break;

                                case "PSH 40":
                                    {
                                        // This is the same hat construction as the previous case,
                                        // but with brims of 0.166667H and side steps of
                                        // 0.0416667H, giving a total span of about 0.9167H. With H
                                        // = 120, the X coordinates are 0, -20, -25, -85, -90 and
                                        // -110, and the top sits at y = W.
                                        Vector3d xLengthVector = vXDir * (fHeight * 0.166667);
                                        Vector3d shortXLengthVector = vXDir * (fHeight * 0.0416667);
                                        Vector3d yLengthVector = vYDir * fWidth;
                                        Vector3d longLengthVector = vXDir * (fHeight * 0.5);

                                        Point3d curPoint1 = ptStart - xLengthVector;
                                        Point3d curPoint2 = curPoint1 - shortXLengthVector + yLengthVector;
                                        Point3d curPoint3 = curPoint2 - longLengthVector;
                                        Point3d curPoint4 = curPoint3 - shortXLengthVector - yLengthVector;
                                        Point3d curPoint5 = curPoint4 - xLengthVector;

                                        Polyline3d pl = new Polyline3d();
                                        pl.Vertices.AddVertex(ptStart);
                                        pl.Vertices.AddVertex(curPoint1);
                                        pl.Vertices.AddVertex(curPoint2);
                                        pl.Vertices.AddVertex(curPoint3);
                                        pl.Vertices.AddVertex(curPoint4);
                                        pl.Vertices.AddVertex(curPoint5);
                                        arrGeoms.Add(pl);
                                    }
                                    break;

                                case "PZ-105":
                                    {
                                        // Draws a Z with sloped lips. The bottom flange runs from
                                        // the origin to -0.44444H, the web rises W, and the top
                                        // flange runs another 0.44444H. The start lip adds 0.0555H
                                        // in X and 0.15W in Y to the origin, and the end lip
                                        // subtracts the same amounts. With H = 100 and W = 100,
                                        // the vertices are (5.55,15), (0,0), (-44.444,0),
                                        // (-44.444,100), (-88.888,100) and (-94.438,85).
                                        Vector3d yLengthVector = vYDir * (fWidth * 0.15);
                                        Vector3d longXLengthVector = vXDir * (fHeight * 0.0555);
                                        Vector3d xLengthVector = vXDir * (fHeight * 0.44444);

                                        Point3d curPoint1 = ptStart + yLengthVector + longXLengthVector;
                                        Point3d curPoint2 = ptStart - xLengthVector;
                                        Point3d curPoint3 = curPoint2 + vHDir;
                                        Point3d curPoint4 = curPoint3 - xLengthVector;
                                        Point3d curPoint5 = curPoint4 - yLengthVector - longXLengthVector;

                                        Polyline3d pl = new Polyline3d();
                                        pl.Vertices.AddVertex(curPoint1);
                                        pl.Vertices.AddVertex(ptStart);
                                        pl.Vertices.AddVertex(curPoint2);
                                        pl.Vertices.AddVertex(curPoint3);
                                        pl.Vertices.AddVertex(curPoint4);
                                        pl.Vertices.AddVertex(curPoint5);

                                        arrGeoms.Add(pl);
                                    }
                                    break;

                                case "PZ-H":
                                    {
                                        // This is the same Z layout with flanges of 0.5H each and
                                        // lips that are straight along Y, 0.15 of W long. With H =
                                        // 100 and W = 60, the vertices are (0,9), (0,0), (-50,0),
                                        // (-50,60), (-100,60) and (-100,51).
                                        Vector3d yLengthVector = vYDir * (fWidth * 0.15);
                                        Vector3d xLengthVector = vXDir * (fHeight * 0.5);

                                        Point3d curPoint1 = ptStart + yLengthVector;
                                        Point3d curPoint2 = ptStart - xLengthVector;
                                        Point3d curPoint3 = curPoint2 + vHDir;
                                        Point3d curPoint4 = curPoint3 - xLengthVector;
                                        Point3d curPoint5 = curPoint4 - yLengthVector;

                                        Polyline3d pl = new Polyline3d();
                                        pl.Vertices.AddVertex(curPoint1);
                                        pl.Vertices.AddVertex(ptStart);
                                        pl.Vertices.AddVertex(curPoint2);
                                        pl.Vertices.AddVertex(curPoint3);
                                        pl.Vertices.AddVertex(curPoint4);
                                        pl.Vertices.AddVertex(curPoint5);

                                        arrGeoms.Add(pl);
                                    }
                                    break;

                                case "Unequal angle":
                                    {
                                        // Draws an L whose corner is at (-H,0). One leg runs back
                                        // to the origin along X and the other rises W along Y.
                                        // With H = 75 and W = 50, the vertices are (0,0), (-75,0)
                                        // and (-75,50).
                                        Vector3d xLengthVector = vXDir * fHeight;
                                        Vector3d yLengthVector = vYDir * fWidth;

                                        Point3d curPoint1 = ptStart - xLengthVector;
                                        Point3d curPoint2 = curPoint1 + yLengthVector;

                                        Polyline3d pl = new Polyline3d();
                                        pl.Vertices.AddVertex(ptStart);
                                        pl.Vertices.AddVertex(curPoint1);
                                        pl.Vertices.AddVertex(curPoint2);

                                        arrGeoms.Add(pl);
                                    }
                                    break;

                                case "Equal angle":
                                    {
                                        // This is built exactly like the unequal angle above, so
                                        // any difference between the two comes only from the
                                        // parameter values returned for the names.
                                        Vector3d xLengthVector = vXDir * fHeight;
                                        Vector3d yLengthVector = vYDir * fWidth;

                                        Point3d curPoint1 = ptStart - xLengthVector;
                                        Point3d curPoint2 = curPoint1 + yLengthVector;

                                        Polyline3d pl = new Polyline3d();
                                        pl.Vertices.AddVertex(ptStart);
                                        pl.Vertices.AddVertex(curPoint1);
                                        pl.Vertices.AddVertex(curPoint2);

                                        arrGeoms.Add(pl);
                                    }
                                    break;
                            }
                        }

                        // The fallback draws a segment along X, a diagonal to (H,W) and a parallel
                        // segment at y = W. It is used when parsing fails, the object is null or
                        // the class name is not matched. Because it tests the whole list, items
                        // that were already in the list before the call suppress the fallback.
                        // With H = 100 and W = 40, the segments are (0,0)-(100,0), (0,0)-(100,40)
                        // and (0,40)-(100,40).
                        if (arrGeoms.Count == 0)
                        {
                            arrGeoms.Add(new LineSeg3d(ptStart, ptStart + vFDir));
                            arrGeoms.Add(new LineSeg3d(ptStart, ptStart + vFDir + vHDir));
                            arrGeoms.Add(new LineSeg3d(ptStart + vHDir, ptStart + vFDir + vHDir));
                        }
                    }

                    break;

                // ------------------ Двойные замкнутые профили ------------------

                case KmObject.KmCompositeSectionType.k2SolidClosedChannels:
                    {
                        // Draws two channels facing each other, toe to toe, with the horizontal
                        // clearance as the gap between their flange tips. The clearance comes from
                        // the field, not from the profile parameters.
                        double
                            fWidth = GetSchematicProfileParam("prtSP_CSCC_FW") * dScale,
                            fHeight = GetSchematicProfileParam("prtSP_CSCC_WH") * dScale,
                            fHorizClearance = m_horizClearance * dScale;

                        Vector3d
                            vHDir = vYDir * fHeight,
                            vFDir = vXDir * fWidth,
                            vHClrDir = vXDir * fHorizClearance;

                        // Moving the anchor down by half the height centres both channels
                        // vertically on the origin.
                        ptStart -= vHDir * 0.5;

                        // The left channel's web sits at x = -c/2 - W, and its flanges run toward
                        // +X, ending at -c/2. With W = 50, H = 100 and c = 10, the web is at x =
                        // -55 from y = -50 to 50, and the flanges end at x = -5.
                        Point3d
                            ptCorner1 = ptStart - vHClrDir * 0.5 - vFDir,
                            ptCorner2 = ptCorner1 + vHDir;

                        arrGeoms.Add(new LineSeg3d(ptCorner1, ptCorner2));
                        arrGeoms.Add(new LineSeg3d(ptCorner1, ptCorner1 + vFDir));
                        arrGeoms.Add(new LineSeg3d(ptCorner2, ptCorner2 + vFDir));

                        // The right channel mirrors the left one. Its web is at x = c/2 + W and
                        // its flanges point toward -X, ending at c/2, which is x = 55 and x = 5 in
                        // the same example.
                        ptCorner1 = ptStart + vHClrDir * 0.5 + vFDir;
                        ptCorner2 = ptCorner1 + vHDir;

                        arrGeoms.Add(new LineSeg3d(ptCorner1, ptCorner2));
                        arrGeoms.Add(new LineSeg3d(ptCorner1, ptCorner1 - vFDir));
                        arrGeoms.Add(new LineSeg3d(ptCorner2, ptCorner2 - vFDir));
                    }
                    break;

                case KmObject.KmCompositeSectionType.k2OpenedChannels:
                    {
                        // Draws two channels back to back. Their webs sit at plus and minus half
                        // the clearance, and the flanges point outward.
                        double
                            fWidth = GetSchematicProfileParam("prtSP_CSC_FW") * dScale,
                            fHeight = GetSchematicProfileParam("prtSP_CSC_WH") * dScale,
                            fHorizClearance = m_horizClearance * dScale;

                        Vector3d
                            vHDir = vYDir * fHeight,
                            vWDir = vXDir * fWidth,
                            vHClrDir = vXDir * fHorizClearance;

                        // The anchor is shifted down by half the height so the pair is centred
                        // vertically. With W = 50, H = 100 and c = 10, the left web is at x = -5
                        // from y = -50 to 50 with flanges to x = -55, and the right web is at x =
                        // 5 with flanges to x = 55.
                        ptStart -= vHDir * 0.5;
                        Point3d
                            ptCorner1 = ptStart - vHClrDir * 0.5,
                            ptCorner2 = ptCorner1 + vHDir;

                        arrGeoms.Add(new LineSeg3d(ptCorner1, ptCorner2));
                        arrGeoms.Add(new LineSeg3d(ptCorner1, ptCorner1 - vWDir));
                        arrGeoms.Add(new LineSeg3d(ptCorner2, ptCorner2 - vWDir));

                        ptCorner1 = ptStart + vHClrDir * 0.5;
                        ptCorner2 = ptCorner1 + vHDir;

                        arrGeoms.Add(new LineSeg3d(ptCorner1, ptCorner2));
                        arrGeoms.Add(new LineSeg3d(ptCorner1, ptCorner1 + vWDir));
                        arrGeoms.Add(new LineSeg3d(ptCorner2, ptCorner2 + vWDir));
                    }
                    break;

                case KmObject.KmCompositeSectionType.k2SolidClosedAngles:
                    {
                        // Draws two equal angles placed diagonally so that together they outline a
                        // box. The first angle has its corner at the lower left, and the second
                        // has its corner at the upper right. Both the horizontal and the vertical
                        // clearance fields are used.
                        double
                            fWidth = GetSchematicProfileParam("prtSP_CSCLE_WE") * dScale,
                            fHeight = fWidth,
                            fHorizClearance = m_horizClearance * dScale,
                            fVertClearance = m_vertClearance * dScale;

                        Vector3d
                            vHDir = vYDir * fWidth,
                            vFDir = vXDir * fHeight,
                            vHClrDir = vXDir * fHorizClearance,
                            vVClrDir = vYDir * fVertClearance;

                        // Subtracting half of the leg plus clearance on each axis centres the pair
                        // on the origin. With W = 40 and both clearances 10, the anchor becomes
                        // (-25,-25).
                        ptStart -= (vHDir + vVClrDir + vHClrDir + vFDir) / 2.0;
                        Point3d
                            ptCorner1 = ptStart,
                            ptCorner2 = ptStart + vHDir;

                        arrGeoms.Add(new LineSeg3d(ptCorner1, ptCorner2));
                        arrGeoms.Add(new LineSeg3d(ptCorner1, ptCorner1 + vFDir));

                        // Both corner points move together by the leg length plus the horizontal
                        // clearance in X and by the vertical clearance in Y. In the same example,
                        // the second angle's vertical leg runs from (25,-15) to (25,25), and its
                        // top leg runs from (25,25) to (-15,25).
                        ptCorner1 += vFDir + vHClrDir + vVClrDir;
                        ptCorner2 += vFDir + vHClrDir + vVClrDir;

                        arrGeoms.Add(new LineSeg3d(ptCorner1, ptCorner2));
                        arrGeoms.Add(new LineSeg3d(ptCorner2, ptCorner2 - vFDir));
                    }
                    break;

                case KmObject.KmCompositeSectionType.k2OpenedEqualAngles:
                    {
                        // Draws two equal angles back to back with vertical legs at x = ±c/2,
                        // rising from y = 0, and horizontal legs at the top pointing outward.
                        // There is no vertical centring in this case.
                        double
                            fWidth = GetSchematicProfileParam("prtSP_CSLE_WE") * dScale,
                            fHeight = fWidth,
                            fHorizClearance = m_horizClearance * dScale;

                        Vector3d
                            vHDir = vYDir * fWidth,
                            vFDir = vXDir * fHeight,
                            vHClrDir = vXDir * fHorizClearance;

                        // With W = 40 and c = 10, the left angle draws (-5,0)-(-5,40) and
                        // (-5,40)-(-45,40). The right angle draws (5,0)-(5,40) and (5,40)-(45,40).
                        Point3d
                            ptCorner1 = ptStart - vHClrDir * 0.5,
                            ptCorner2 = ptCorner1 + vHDir;

                        arrGeoms.Add(new LineSeg3d(ptCorner1, ptCorner2));
                        arrGeoms.Add(new LineSeg3d(ptCorner2, ptCorner2 - vFDir));

                        ptCorner1 = ptStart + vHClrDir * 0.5;
                        ptCorner2 = ptCorner1 + vHDir;

                        arrGeoms.Add(new LineSeg3d(ptCorner1, ptCorner2));
                        arrGeoms.Add(new LineSeg3d(ptCorner2, ptCorner2 + vFDir));
                    }
                    break;

                case KmObject.KmCompositeSectionType.k2OpenedDiffShortAngles:
                    {
                        // W1 sets the vertical legs along Y and W2 the outward horizontal legs
                        // along X. Otherwise this is the same back-to-back layout as the equal
                        // angles.
                        double
                            fHeight = GetSchematicProfileParam("prtSP_CSLD1_W1") * dScale,
                            fWidth = GetSchematicProfileParam("prtSP_CSLD1_W2") * dScale,
                            fHorizClearance = m_horizClearance * dScale;

                        Vector3d
                            vHDir = vYDir * fHeight,
                            vFDir = vXDir * fWidth,
                            vHClrDir = vXDir * fHorizClearance;

                        Point3d
                            ptCorner1 = ptStart - vHClrDir * 0.5,
                            ptCorner2 = ptCorner1 + vHDir;

                        arrGeoms.Add(new LineSeg3d(ptCorner1, ptCorner2));
                        arrGeoms.Add(new LineSeg3d(ptCorner2, ptCorner2 - vFDir));

                        // Adding the full clearance moves both corner points from x = -c/2 to x =
                        // +c/2, which places the second angle mirrored across the Y axis.
                        ptCorner1 += vHClrDir;
                        ptCorner2 += vHClrDir;

                        arrGeoms.Add(new LineSeg3d(ptCorner1, ptCorner2));
                        arrGeoms.Add(new LineSeg3d(ptCorner2, ptCorner2 + vFDir));
                    }
                    break;

                case KmObject.KmCompositeSectionType.k2OpenedDiffLongAngles:
                    {
                        // The geometry is identical to the short-leg case above, and only the
                        // parameter keys differ. Which leg ends up vertical depends entirely on
                        // the values stored under W1 and W2.
                        double
                            fHeight = GetSchematicProfileParam("prtSP_CSLD2_W1") * dScale,
                            fWidth = GetSchematicProfileParam("prtSP_CSLD2_W2") * dScale,
                            fHorizClearance = m_horizClearance * dScale;

                        Vector3d
                            vHDir = vYDir * fHeight,
                            vFDir = vXDir * fWidth,
                            vHClrDir = vXDir * fHorizClearance;

                        Point3d
                            ptCorner1 = ptStart - vHClrDir * 0.5,
                            ptCorner2 = ptCorner1 + vHDir;

                        arrGeoms.Add(new LineSeg3d(ptCorner1, ptCorner2));
                        arrGeoms.Add(new LineSeg3d(ptCorner2, ptCorner2 - vFDir));

                        ptCorner1 += vHClrDir;
                        ptCorner2 += vHClrDir;

                        arrGeoms.Add(new LineSeg3d(ptCorner1, ptCorner2));
                        arrGeoms.Add(new LineSeg3d(ptCorner2, ptCorner2 + vFDir));
                    }
                    break;

                case KmObject.KmCompositeSectionType.k2CrossEqualAngles:
                    {
                        // Draws two equal angles whose corners are offset diagonally by the full
                        // horizontal and vertical clearances. The clearances are not halved, so
                        // the second angle's corner lands on the origin and the pair is not
                        // centred.
                        double
                            fWidth = GetSchematicProfileParam("prtSP_CSCrLE_WE") * dScale,
                            fHeight = fWidth,
                            fHorizClearance = m_horizClearance * dScale,
                            fVertClearance = m_vertClearance * dScale;

                        Vector3d
                            vHDir = vYDir * fWidth,
                            vFDir = vXDir * fHeight,
                            vHClrDir = vXDir * fHorizClearance,
                            vVClrDir = vYDir * fVertClearance;

                        // With W = 50 and both clearances 10, the first corner is at (-10,-10).
                        // Its legs run down to (-10,-60) and left to (-60,-10).
                        ptStart -= (vVClrDir + vHClrDir);
                        Point3d
                            ptCorner1 = ptStart,
                            ptCorner2 = ptStart - vHDir;

                        arrGeoms.Add(new LineSeg3d(ptCorner1, ptCorner2));
                        arrGeoms.Add(new LineSeg3d(ptCorner1, ptCorner1 - vFDir));

                        // Adding both clearances brings the second corner back to the origin. Its
                        // legs run up to (0,50) and right to (50,0).
                        ptCorner1 += vHClrDir + vVClrDir;
                        ptCorner2 = ptCorner1 + vHDir;

                        arrGeoms.Add(new LineSeg3d(ptCorner1, ptCorner2));
                        arrGeoms.Add(new LineSeg3d(ptCorner1, ptCorner1 + vFDir));
                    }
                    break;
            }

            // Success means the list is non-empty after the switch. The count includes items that
            // were present before the call, so a pre-filled list reports true even when no
            // geometry was added.
            return arrGeoms.Count > 0;
        }
    }
}
