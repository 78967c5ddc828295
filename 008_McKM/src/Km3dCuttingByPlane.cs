/*
 * Defines a cutting tool that trims a solid by a plane placed relative to the object being cut.
 * The plane is described by two depths measured along the object axis from its start or its end, a
 * rotation about that axis, a tilt angle and an offset. GetCuttingPlane turns these numbers into a
 * plane in the object's local frame, SetCuttingPlane goes the other way from a plane back to the
 * numbers, and Cut slices the body with the result. CutAngle and DepthOfCut2 are kept consistent
 * through the cached section width _rNearLeg, while _bInUpdateProperties stops the two update
 * helpers from re-entering each other. The interactive commands, the dynamic property handlers,
 * stream and serialization reading and writing, and a nested transient-graphics helper all read
 * and write the same fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Graphics;
using McKM.Resources;

namespace McKM
{
    // Резка плоскостью
    public class Km3dCuttingByPlane : Km3dCuttingTool
    {
        /// <summary>
        /// Property system names used as keys by GetProperty, GetProperties and SetPropertyValue.
        /// The switch statements match the bare names, while the caller's prefix is prepended only
        /// to the name a KmProp is built with.
        /// </summary>
        public const string CutFromEndPropertyName = "FromEnd";
        public const string DepthOfCut1PropertyName = "Depth1";
        public const string DepthOfCut2PropertyName = "Depth2";
        public const string OffsetPropertyName = "Offset";

        public const string RotationAnglePropertyName = "Angle";
        public const string CutAnglePropertyName = "CutAngle";

        public const string ShowGripsPropertyName = "ShowGrips";

        public Km3dCuttingByPlane() { }

        public override CutType CuttingType
        {
            get { return CutType.ByPlane; } // Резка плоскостью
        }

        // Объект из которого берётся секущая плоскость
        public McObjectId CuttingObjectId
        {
            get { return _cuttingObjectId; }
            set
            {
                // An unchanged id does nothing. On a change, TryModify(true) is called before the
                // write, the reactor is registered for the new id, the cached section width is
                // dropped because the plane source changed, and CutAngle is rederived from the two
                // depths.
                if (_cuttingObjectId != value)
                {
                    TryModify(true);
                    _cuttingObjectId = value;
                    UpdateReactors();
                    _rNearLeg = Double.NaN;
                    UpdateCutAngle();
                }
            }
        }

        // Обрезка с конца
        public bool CutFromEnd
        {
            get { return _cutFromEnd; }
            set
            {
                // Switching the end that depths are measured from invalidates the cached width and
                // rederives CutAngle. The stored depths keep their numbers, so from now on they
                // count from the other end of the object.
                if (_cutFromEnd != value)
                {
                    TryModify(true);
                    _cutFromEnd = value;
                    _rNearLeg = Double.NaN;
                    UpdateCutAngle();
                }
            }
        }

        // Глубина первого реза
        public double DepthOfCut1
        {
            get { return _rDepthOfCut1; }
            set
            {
                // A new first depth leaves DepthOfCut2 unchanged and recomputes CutAngle from the
                // new difference between the depths, using the formula in UpdateCutAngle.
                if (_rDepthOfCut1 != value)
                {
                    TryModify(true);
                    _rDepthOfCut1 = value;
                    UpdateCutAngle();
                }
            }
        }

        // Глубина второго реза
        public double DepthOfCut2
        {
            // A NaN second depth means the second cut follows the first, so the getter returns
            // DepthOfCut1. The field initializer and ResetBeforeRead start in this state, and the
            // interactive editor can put NaN back.
            get { return Double.IsNaN(_rDepthOfCut2) ? _rDepthOfCut1 : _rDepthOfCut2; }
            set
            {
                // The check compares the raw field, so assigning NaN always passes it, even when
                // the field already holds NaN, because NaN never compares equal to itself.
                if (_rDepthOfCut2 != value)
                {
                    TryModify(true);
                    _rDepthOfCut2 = value;
                    UpdateCutAngle();
                }
            }
        }

        // Угол наклона плоскости (относительно секущей оси)
        public double CutAngle
        {
            get { return _rCutAngle; }
            set
            {
                // Folds the angle into the range -90 to 90 degrees. The remainder by 180 keeps the
                // sign of the input, and a value past a quarter turn is shifted by a half turn.
                // For example, 135 stays 135 after the remainder and then becomes -45, while -100
                // becomes 80.
                double normalized = value % 180;
                if (normalized < -90) normalized += 180;
                else if (normalized > 90) normalized -= 180;
                if (_rCutAngle != normalized)
                {
                    TryModify(true);
                    _rCutAngle = normalized;
                    // A new tilt rewrites the second depth, not the first. DepthOfCut2 becomes
                    // DepthOfCut1 plus the section width times the tangent of the angle.
                    UpdateDepthOfCut2();
                }
            }
        }

        // Угол наклона плоскости (относительно секущей оси, в радианах)
        public double CutAngleInRadians
        {
            // Radian wrappers around CutAngle. The setter converts and goes through the degree
            // setter, so the same folding and DepthOfCut2 update apply.
            get { return Util.AtoR(CutAngle); }
            set { CutAngle = Util.RtoA(value); }
        }

        // Смещение
        public double Offset
        {
            get { return _rOffset; }
            set
            {
                if (_rOffset != value)
                {
                    TryModify(true);
                    _rOffset = value;
                }
            }
        }

        // Угол поворота плоскости вокруг секущей оси
        public double RotationAngle
        {
            get { return _rRotationAngle; }
            set
            {
                // Rotation is stored in degrees after folding by NormalizeDegrees. A change
                // invalidates the cached section width, because that width is measured across the
                // turned section, and then CutAngle is rederived.
                double normalized = NormalizeDegrees(value);
                if (_rRotationAngle != normalized)
                {
                    TryModify(true);
                    _rRotationAngle = normalized;
                    _rNearLeg = Double.NaN;
                    UpdateCutAngle();
                }
            }
        }

        // Угол поворота плоскости вокруг секущей оси (в радианах)
        public double RotationAngleInRadians
        {
            get { return Util.AtoR(RotationAngle); }
            set { RotationAngle = Util.RtoA(value); }
        }

        // Показывать grip-ы
        public bool ShowGrips
        {
            get
            {
                // While a cutting object supplies the plane, grips are reported as off and writes
                // are ignored, so _showGrips keeps whatever value it already had. This setter
                // passes false to TryModify, whereas the geometric setters pass true.
                if (!CuttingObjectId.IsNull)
                {
                    return false;
                }
                else
                {
                    return _showGrips;
                }
            }
            set
            {
                if (!CuttingObjectId.IsNull)
                {
                    return;
                }
                if (_showGrips != value)
                {
                    TryModify(false);
                    _showGrips = value;
                }
            }
        }

        // Параметры резки установлены таким образом, что резка не будет производиться
        public bool IsEmpty
        {
            get
            {
                // True when rotation, offset and both depths all lie within KmUtil.dTol of zero.
                // CutAngle is not tested because UpdateCutAngle derives it from the depths.
                // DepthOfCut2 is read through its getter, so a NaN second depth counts as equal to
                // DepthOfCut1.
                return Util.FEQ(RotationAngle, 0, KmUtil.dTol) &&
                       Util.FEQ(Offset, 0, KmUtil.dTol) &&
                       Util.FEQ(DepthOfCut2, 0, KmUtil.dTol) &&
                       Util.FEQ(DepthOfCut1, 0, KmUtil.dTol);
            }
        }

        // Берёт угол в градусах и приводит его к диапазону [-180.0 ; 180.0)
        public static double NormalizeDegrees(double rAngle)
        {
            // The remainder by 360 keeps the sign of the input and lies strictly between -360 and
            // 360, so one correction by a full turn brings it near zero. For example, 270 becomes
            // -90 and -200 becomes 160.
            double normalized = rAngle % 360;
            if (normalized < -180) normalized += 360;
            else if (normalized > 180) normalized -= 360;
            return normalized;
        }

        // Берёт угол в радианах и приводит его к диапазону [-PI/2 ; PI/2]
        public static double NormalizeRadians(double rAngle)
        {
            // Applies the same folding as the CutAngle setter, but in radians with a modulus of
            // pi, so a direction and its opposite give the same value; for example, 3*pi/4 becomes
            // -pi/4. SetCuttingPlane uses it to fold the measured rotation.
            double pi = Math.PI;
            double halfPi = pi / 2;

            double normalized = rAngle % pi;
            if (normalized < -halfPi) normalized += pi;
            else if (normalized > halfPi) normalized -= pi;
            return normalized;
        }

        // Переводит градусы в радианы
        public static double DegreesToRadians(double rAngle)
        {
            // Folds in degrees first and then converts, so an input of 270 degrees comes back as
            // -pi/2.
            return Util.AtoR(NormalizeDegrees(rAngle));
        }

        // Переводит радианы в градусы
        public static double RadiansToDegrees(double rAngle)
        {
            // Folds into the half-turn range before converting. For example, pi/2 + 0.1 radians
            // exceeds pi/2, drops by pi to about -1.4708 and comes back as about -84.27 degrees.
            return Util.RtoA(NormalizeRadians(rAngle));
        }

        // Возвращает секущую плоскость
        public Plane3d GetCuttingPlane()
        {
            // Resolves the geometry info of ObjectToCut and returns the plane in world
            // coordinates, or null when no info can be built.
            var objectInfo = Km3dUtil.KmObjectInfo.FromObject(ObjectToCut);
            if (objectInfo == null)
            {
                return null;
            }
            return GetCuttingPlane(objectInfo, true);
        }

        /// <summary>
        /// Builds the plane in the object's local frame, where the axis runs along Z from 0 at the
        /// start to objectInfo.Length at the end and the section lies in XY. For a nonzero
        /// rotation, the section geometry is turned about Z through the start midpoint and its
        /// bounds are remeasured; the plane is built in that turned frame and then turned back with
        /// the inverse matrix. A null objectInfo is fetched here, and transformToWorld applies
        /// objectInfo.Tfm at the end.
        /// </summary>
        private Plane3d GetCuttingPlane(Km3dUtil.KmObjectInfo objectInfo, bool transformToWorld)
        {
            if (objectInfo == null)
            {
                objectInfo = Km3dUtil.KmObjectInfo.FromObject(ObjectToCut);
            }
            if (objectInfo == null)
            {
                return null;
            }

            BoundBlock bndBlock = objectInfo.SectionBoundsLocal;

            bool cutFromEnd = CutFromEnd;
            // Negating the angle for a cut from the start is the same as turning about -Z. This
            // matches the axis choice in GetNearLeg and in the interactive graphics.
            double rRotAngleRad = cutFromEnd ? RotationAngleInRadians : -RotationAngleInRadians;

            bool needRotate = Util.FNE(rRotAngleRad, 0, KmUtil.dTol);
            var rotTransform = Matrix3d.Identity;
            if (needRotate)
            {
                // Each item of objectInfo.GeometryList is transformed and its orthogonal bounds
                // are merged into a fresh block, so the bounds describe the section in the turned
                // frame.
                rotTransform = Matrix3d.Rotation(rRotAngleRad, Vector3d.ZAxis, objectInfo.StartMidPointLocal);
                bndBlock = new BoundBlock();
                foreach (EntityGeometry geom in objectInfo.GeometryList)
                {
                    geom.TransformBy(rotTransform);
                    bndBlock.MergeWith(geom.OrthoBndBlock);
                    bndBlock.MakeOrthogonal();
                }
            }

            // Corners 0 and 2 are taken as opposite corners of the section rectangle. The swap
            // gives minPt the smaller Y, so the depth-1 point always sits on the lower-Y side and
            // the depth-2 point on the higher-Y side.
            Point3d[] bndBlockCorners = bndBlock.Get2dCorners();

            Point3d minPt = bndBlockCorners[0];
            Point3d maxPt = bndBlockCorners[2];
            if (maxPt.Y < minPt.Y)
            {
                Point3d temp = maxPt;
                maxPt = minPt;
                minPt = temp;
            }
            // Depths count from the cut end: a cut from the start puts the point at Z = depth, and
            // a cut from the end puts it at Z = Length - depth. With Length 1000 and DepthOfCut1
            // 50 cut from the end, minPt.Z is 950.
            minPt.Z = cutFromEnd ? (objectInfo.Length - DepthOfCut1) : DepthOfCut1;
            maxPt.Z += cutFromEnd ? (objectInfo.Length - DepthOfCut2) : DepthOfCut2;

            // The plane origin sits halfway between the two depth points and is moved onto the
            // axis in X. Its two in-plane directions are the X axis (negated for a cut from the
            // end) and the vector from the depth-1 point to the depth-2 point, so equal depths
            // give a plane square to the axis and unequal depths tilt it across Y.
            Point3d cuttingPlaneMidPoint = new LineSeg3d(minPt, maxPt).MidPoint;
            cuttingPlaneMidPoint.X = objectInfo.StartMidPointLocal.X;

            Plane3d retVal = new Plane3d(cuttingPlaneMidPoint, cutFromEnd ? (-Vector3d.XAxis) : Vector3d.XAxis, maxPt - minPt);
            if (needRotate)
            {
                retVal.TransformBy(rotTransform.Inverse());
            }

            if (transformToWorld)
            {
                retVal.TransformBy(objectInfo.Tfm);
            }

            return retVal;
        }

        // Устанавливает новую плоскость резки
        public bool SetCuttingPlane(Plane3d plane)
        {
            // Sets the plane with no extra depth, no tilt and no target point, so a plane that
            // misses the object axis makes the call return false.
            return SetCuttingPlane(plane, 0, 0, null);
        }

        // Устанавливает новую плоскость резки
        public bool SetCuttingPlane(Plane3d plane, double rAngle, double rDepth, Point3d? ptTarget)
        {
            // Reverses GetCuttingPlane: it takes a world-space plane and derives CutFromEnd, both
            // depths and the rotation, then rederives CutAngle. A nonzero rDepth moves the plane
            // along the axis, and a nonzero rAngle tilts it about a line through the depth-2
            // point, before the depths are measured. When either is nonzero, a plane parallel to
            // the axis is accepted and anchored at ptTarget or at the section centre.
            bool useAddParams = Util.FNE(rAngle, 0) || Util.FNE(rDepth, 0);

            // A null plane clears the cut. Depths, rotation and tilt are set to zero under the
            // update flag, so no setter rederives another value, and the cached width is dropped.
            if (plane == null)
            {
                _rNearLeg = Double.NaN;

                _bInUpdateProperties = true;
                DepthOfCut1 = 0;
                DepthOfCut2 = 0;
                RotationAngleInRadians = 0;
                CutAngle = 0;
                _bInUpdateProperties = false;

                return true;
            }

            var objectInfo = Km3dUtil.KmObjectInfo.FromObject(ObjectToCut);
            if (objectInfo == null)
            {
                return false;
            }

            // Works on a clone moved into the local frame, where the object axis is Z.
            Plane3d newPlane = (Plane3d)plane.Clone();
            newPlane.TransformBy(objectInfo.TfmInversed);

            BoundBlock bndBlock = objectInfo.SectionBoundsLocal;
            Point3d ptBase = bndBlock.Center;
            Point3d ptResult = ptBase + new Vector3d(0, 0, objectInfo.Length);
            Point3d ptIntersect = new Point3d();

            // The axis line runs through the section centre along Z, and its intersection with the
            // plane decides which end is cut. A failed intersection returns false unless extra
            // depth or tilt was requested.
            if (!newPlane.IntersectWith(new Line3d(ptBase, Vector3d.ZAxis), out ptIntersect))
            {
                if (useAddParams)
                {
                    ptIntersect = ptTarget.HasValue ? ptTarget.Value.TransformBy(objectInfo.TfmInversed) : ptBase;
                }
                else
                {
                    return false;
                }
            }

            // The cut end is the one nearer the intersection: ptBase is at the start and ptResult
            // lies Length further along Z. With Length 1000 and an intersection at Z 700, the
            // distances are 300 to the end and 700 to the start, so cutFromEnd is true.
            bool cutFromEnd = Util.FLT(ptResult.DistanceTo(ptIntersect), ptBase.DistanceTo(ptIntersect));
            double rRotationAngleRad = 0;

            Vector3d normal = newPlane.Normal;
            // A plane square to the axis, or one containing it, has no rotation. Otherwise, the
            // axis direction pointing into the object from the cut end is projected onto the
            // plane, flattened into XY and normalized. Its angle from -Y, measured about the axis
            // oriented by cut end, is then folded into the half-turn range.
            if (!normal.IsParallelTo(Vector3d.ZAxis, KmUtil.Tol) && !normal.IsPerpendicularTo(Vector3d.ZAxis, KmUtil.Tol))
            {
                Vector3d vNearestDirection = cutFromEnd ? (-Vector3d.ZAxis).ProjectTo(normal, normal) : Vector3d.ZAxis.ProjectTo(normal, normal);
                vNearestDirection = vNearestDirection.ProjectTo(Plane3d.XYPlane.Normal, Plane3d.XYPlane.Normal).GetNormal(KmUtil.Tol);

                rRotationAngleRad = cutFromEnd ? (-Vector3d.YAxis).GetAngleTo(vNearestDirection, -Vector3d.ZAxis) : (-Vector3d.YAxis).GetAngleTo(vNearestDirection, Vector3d.ZAxis);
                rRotationAngleRad = NormalizeRadians(rRotationAngleRad);
            }

            bool needRotate = Util.FNE(rRotationAngleRad, 0, KmUtil.dTol);
            if (needRotate)
            {
                // Applies the measured rotation to the section geometry and to the plane, with the
                // sign convention of GetCuttingPlane, and remeasures the section bounds in that
                // frame.
                Matrix3d rotMatrix = Matrix3d.Rotation(cutFromEnd ? rRotationAngleRad : -rRotationAngleRad, Vector3d.ZAxis, ptBase);

                bndBlock = new BoundBlock();
                foreach (EntityGeometry geom in objectInfo.GeometryList)
                {
                    geom.TransformBy(rotMatrix);
                    bndBlock.MergeWith(geom.OrthoBndBlock);
                    bndBlock.MakeOrthogonal();
                }

                newPlane.TransformBy(rotMatrix);
            }

            Point3d[] bndBlockCorners = bndBlock.Get2dCorners();

            // Corners 1 and 2 are taken and ordered by Y, so minPt marks the depth-1 side and
            // maxPt the depth-2 side.
            Point3d minPt = bndBlockCorners[1];
            Point3d maxPt = bndBlockCorners[2];
            if (maxPt.Y < minPt.Y)
            {
                Point3d temp = maxPt;
                maxPt = minPt;
                minPt = temp;
            }

            if (useAddParams && Util.FNE(rDepth, 0))
            {
                // A positive rDepth moves the plane into the object: towards lower Z for a cut
                // from the end, and towards higher Z for a cut from the start.
                newPlane.TranslateBy(new Vector3d(0, 0, cutFromEnd ? -rDepth : rDepth));
            }

            // A vertical line through maxPt is intersected with the plane. The out argument
            // overwrites maxPt with the hit point, whose Z is the raw position of the second
            // depth.
            if (!new Line3d(maxPt, Vector3d.ZAxis).IntersectWith(newPlane, out maxPt))
            {
                return false;
            }

            if (useAddParams && Util.FNE(rAngle, 0))
            {
                // The tilt turns about an axis through the new maxPt, so the depth-2 point stays
                // put and only the depth-1 point moves. The sign of the turn flips with the cut
                // end.
                newPlane.TransformBy(Matrix3d.Rotation(cutFromEnd ? -rAngle : rAngle, -Vector3d.XAxis, maxPt));
            }

            if (!new Line3d(minPt, Vector3d.ZAxis).IntersectWith(newPlane, out minPt))
            {
                return false;
            }

            // The cached width becomes the Y size of the turned bounds. The properties are
            // assigned under the update flag, so no setter rederives another, and Z positions turn
            // into depths from the cut end: with Length 1000, a cut from the end and minPt.Z 940,
            // DepthOfCut1 is 60. CutAngle is rederived last, once all depths are in place.
            _rNearLeg = bndBlock.SizeByY;
            _bInUpdateProperties = true;
            CutFromEnd = cutFromEnd;
            DepthOfCut1 = cutFromEnd ? (objectInfo.Length - minPt.Z) : minPt.Z;
            DepthOfCut2 = cutFromEnd ? (objectInfo.Length - maxPt.Z) : maxPt.Z;
            RotationAngleInRadians = rRotationAngleRad;
            _bInUpdateProperties = false;
            UpdateCutAngle();

            return true;
        }

        // Возвращает геометрию плоскости, по которой производится резка
        public List<EntityGeometry> GetCuttingPlaneGeometry()
        {
            // Builds display geometry for the plane: the section bounds are widened in X and Y,
            // projected along Z onto the local plane, closed into a contour and moved to world
            // coordinates. The result is a semi-transparent yellow hatch plus an outline, or null
            // when the object has no geometry info.
            var objectInfo = Km3dUtil.KmObjectInfo.FromObject(ObjectToCut);
            if (objectInfo == null)
            {
                return null;
            }

            BoundBlock bb = objectInfo.SectionBoundsLocal;
            double dSx = bb.SizeByX, dSy = bb.SizeByY;
            // The margin is a fifth of the larger section size. A 100 by 200 section gets 40 on
            // each side, so the outline spans 180 by 280 when seen along the axis.
            double dd = 0.2 * (dSx > dSy ? dSx : dSy);

            Vector3d vecMin = bb.MinPoint.GetAsVector();
            Vector3d vecMax = bb.MaxPoint.GetAsVector();

            Vector3d delta = new Vector3d(dd, dd, 0);
            vecMin -= delta;
            vecMax += delta;

            // Создаём контур плоскости
            Plane3d cuttingPlane = GetCuttingPlane(objectInfo, false);

            // Each widened corner is placed at Z 0 and projected along Z onto the plane, so the
            // outline keeps its rectangle when seen along the axis.
            Point3d pt1 = new Point3d(vecMin.X, vecMin.Y, 0).Project(cuttingPlane, Vector3d.ZAxis);
            Point3d pt2 = new Point3d(vecMin.X, vecMax.Y, 0).Project(cuttingPlane, Vector3d.ZAxis);
            Point3d pt3 = new Point3d(vecMax.X, vecMax.Y, 0).Project(cuttingPlane, Vector3d.ZAxis);
            Point3d pt4 = new Point3d(vecMax.X, vecMin.Y, 0).Project(cuttingPlane, Vector3d.ZAxis);

            Polyline3d planeContour = new Polyline3d(new Point3d[] { pt1, pt2, pt3, pt4 });
            planeContour.SetClosed(true);

            planeContour.TransformBy(objectInfo.Tfm);

            var retVal = new List<EntityGeometry>
            {
                new EntityGeometry(new Hatch(planeContour, 0, 0, false)) { Color = Color.FromArgb(255, 255, 0), Transparency = 0.8 },
                new EntityGeometry(planeContour) { Color = Color.FromArgb(255, 255, 0), Weight = 50, Transparency = 0.7 }
            };
            return retVal;
        }

        // Запись
        public override hresult write(McStream stream)
        {
            // Writes the base record first, then a 4.2 version block. The field order must match
            // read4: id, end flag, both depths, offset, rotation, grips flag, tilt and cached
            // width. The raw _rDepthOfCut2 is written, so a NaN "follow the first depth" state
            // survives the round trip.
            base.write(stream);

            stream.WriteVersionBlockStart(4, 2);

            stream.PutId(_cuttingObjectId);
            stream.PutBool(_cutFromEnd);
            stream.PutDouble(_rDepthOfCut1);
            stream.PutDouble(_rDepthOfCut2); // ver.3
            stream.PutDouble(_rOffset);
            stream.PutDouble(_rRotationAngle);
            stream.PutBool(_showGrips); // ver.4
            stream.PutDouble(_rCutAngle);
            stream.PutDouble(_rNearLeg);

            stream.WriteVersionBlockEnd();

            return hresult.s_Ok;
        }

        // Чтение
        public override hresult read(McStream stream)
        {
            // Reads the base record, opens a version block and dispatches by major version,
            // passing the minor on. An unknown major skips to the block end and returns s_False,
            // and failing to close the block returns e_Fail.
            hresult hr = base.read(stream);
            if (HResultExtensions.IsFailure(hr))
            {
                return hr;
            }

            short iMajor = 0, iMinor = 0;
            if (!stream.ReadVersionBlockStart(out iMajor, out iMinor))
            {
                return hresult.e_Fail;
            }

            switch (iMajor)
            {
                case 3:
                    hr = read3(stream, iMinor);
                    break;

                case 4:
                    hr = read4(stream, iMinor);
                    break;

                default:
                    {
                        if (!stream.ReadVersionBlockEnd())
                        {
                            return hresult.e_Fail;
                        }
                        else
                        {
                            return hresult.s_False;
                        }
                    }
            }

            return hr;
        }

        // Чтение v3.x
        private hresult read3(McStream stream, short iMinor)
        {
            // Major version 3 stored the two depths, offset and rotation as expression containers,
            // of which only the real values are kept; the minor version is not examined. Grips,
            // tilt and cached width are missing from this format and keep the defaults from
            // ResetBeforeRead. Any failed read returns before the block end is consumed.
            ResetBeforeRead();

            if (!stream.GetId(ref _cuttingObjectId))
            {
                return hresult.e_Fail;
            }
            if (!stream.GetBool(out _cutFromEnd))
            {
                return hresult.e_Fail;
            }

            // Expression-ы
            hresult hr = hresult.s_Ok;
            // One container is reused for all four values; each read overwrites it before its
            // RealValue is copied out.
            var prop = new KmExpressionPropertyContainer();
            if (HResultExtensions.IsFailure(hr = prop.read(stream)))
            {
                return hr;
            }
            _rDepthOfCut1 = prop.RealValue;
            if (HResultExtensions.IsFailure(hr = prop.read(stream)))
            {
                return hr;
            }
            _rDepthOfCut2 = prop.RealValue;
            if (HResultExtensions.IsFailure(hr = prop.read(stream)))
            {
                return hr;
            }
            _rOffset = prop.RealValue;
            if (HResultExtensions.IsFailure(hr = prop.read(stream)))
            {
                return hr;
            }
            _rRotationAngle = prop.RealValue;

            if (!stream.ReadVersionBlockEnd())
            {
                return hresult.e_Fail;
            }

            return hresult.s_Ok;
        }

        // Чтение
        private hresult read4(McStream stream, short iMinor)
        {
            // Reads plain values in the order write uses. Minor 1 adds the grips flag, and minor 2
            // adds the tilt and the cached width. For older minors these keep their
            // ResetBeforeRead values, so the cached width is NaN and GetNearLeg recomputes it when
            // next needed.
            ResetBeforeRead();

            if (!stream.GetId(ref _cuttingObjectId))
            {
                return hresult.e_Fail;
            }
            if (!stream.GetBool(out _cutFromEnd))
            {
                return hresult.e_Fail;
            }
            if (!stream.GetDouble(out _rDepthOfCut1))
            {
                return hresult.e_Fail;
            }
            if (!stream.GetDouble(out _rDepthOfCut2))
            {
                return hresult.e_Fail;
            }
            if (!stream.GetDouble(out _rOffset))
            {
                return hresult.e_Fail;
            }
            if (!stream.GetDouble(out _rRotationAngle))
            {
                return hresult.e_Fail;
            }
            if (iMinor >= 1)
            {
                if (!stream.GetBool(out _showGrips))
                {
                    return hresult.e_Fail;
                }
            }
            if (iMinor >= 2)
            {
                if (!stream.GetDouble(out _rCutAngle))
                {
                    return hresult.e_Fail;
                }
                if (!stream.GetDouble(out _rNearLeg))
                {
                    return hresult.e_Fail;
                }
            }

            if (!stream.ReadVersionBlockEnd())
            {
                return hresult.e_Fail;
            }

            return hresult.s_Ok;
        }

        // Задаёт значения по умолчанию перед чтением
        private void ResetBeforeRead()
        {
            // Defaults applied before each stream read, so fields missing from older formats hold
            // known values. These are: no cutting object, a cut from the start, zero depth,
            // offset, rotation and tilt, no grips, a second depth that follows the first, and no
            // cached width.
            _cuttingObjectId = McObjectId.Null;
            _cutFromEnd = false;
            _rDepthOfCut1 = 0;
            _rDepthOfCut2 = Double.NaN;
            _rOffset = 0;
            _rRotationAngle = 0;
            _rCutAngle = 0;
            _showGrips = false;
            _rNearLeg = Double.NaN;
        }

        // Сечение тела
        public override bool Cut(Pelvira.Mc3D.SolidBody solidBody, Pelvira.Mc3D.SolidBody cuttedFragment)
        {
            // Slices solidBody in place by the cutting plane and returns the slice result. Returns
            // false for a null or empty body, or when no plane can be built. When cuttedFragment
            // is given, it is cleared and filled with a second slice of the body, then placed in
            // world coordinates with objectInfo.Tfm.
            if (solidBody == null || solidBody.IsEmpty)
            {
                return false;
            }

            Km3dUtil.KmObjectInfo objectInfo = Km3dUtil.KmObjectInfo.FromObject(ObjectToCut);
            if (objectInfo == null)
            {
                return false;
            }

            Plane3d cuttingPlane = GetCuttingPlane(objectInfo, false);
            if (cuttingPlane == null)
            {
                return false;
            }

            // The offset moves the plane along the axis away from the cut end: towards lower Z for
            // a cut from the end, higher Z otherwise. TfmLocalCS is then applied to the plane
            // before any slicing.
            cuttingPlane.TranslateBy(new Vector3d(0, 0, CutFromEnd ? -Offset : Offset));

            cuttingPlane.TransformBy(objectInfo.TfmLocalCS);

            if (cuttedFragment != null)
            {
                Pelvira.Mc3D.SolidBody helperBody = null;
                double depth1 = DepthOfCut1, depth2 = DepthOfCut2;
                // A negative depth puts part of the plane outside the body. In that case a copy of
                // the body is sliced by a plane at the cut-end midpoint, whose normal points out
                // of the object along Z, and the copy is appended to the fragment after the main
                // slice.
                if (depth1 < 0 || depth2 < 0)
                {
                    Plane3d helperPlane = null;
                    if (CutFromEnd)
                    {
                        helperPlane = new Plane3d(objectInfo.EndMidPointLocal, Vector3d.ZAxis);
                    }
                    else
                    {
                        helperPlane = new Plane3d(objectInfo.StartMidPointLocal, -Vector3d.ZAxis);
                    }
                    helperBody = new Pelvira.Mc3D.SolidBody(solidBody.HasHistory);
                    helperBody.AppendModelFrom(solidBody);
                    helperBody.SliceByPlane(helperPlane, false);
                }

                // The fragment starts as a fresh copy of the body and is sliced by the same plane
                // with the flag set to true, whereas solidBody is sliced with false.
                cuttedFragment.Clear();
                cuttedFragment.AppendModelFrom(solidBody);
                cuttedFragment.SliceByPlane(cuttingPlane, true);

                if (helperBody != null)
                {
                    cuttedFragment.AppendModelFrom(helperBody);
                }

                cuttedFragment.TransformBy(objectInfo.Tfm);
            }

            solidBody.NextFeatureID = this.ID;
            return solidBody.SliceByPlane(cuttingPlane, false);
        }

        /// <summary>
        /// Command ids of the interactive editor. FirstDepth and SecondDepth, 1 and 2, double as
        /// the sub-command ids for entry by value and between two points in the depth loop. A value
        /// with no name, such as -1, falls into the final else branch alongside Finish.
        /// </summary>
        private enum ManualEditOption // Возможные варианты значений для пользовательского ввода
        {
            BasePlane,  // Ввод базовой плоскости
            FirstDepth, // Ввод глубины первого реза
            SecondDepth,// Ввод глубины второго реза
            Angle,      // Угол наклона
            Rotation,   // Угол поворота
            Offset,     // Смещение
            Finish      // Завершение работы интерактивного режима
        }

        /// <summary>
        /// Chooses which measure DrawGraphics draws with the heavier weight and its own colour.
        /// Nothing leaves every measure white at normal weight; the plane hatch and outline are
        /// yellow in every case.
        /// </summary>
        private enum InteractiveGraphicsFocus // Что будет в фокусе при рисовании графики
        {
            Nothing,    // Ничего
            DepthOfCut1,// Глубина первого реза
            DepthOfCut2,// Глубина второго реза
            RotationAngle,// Угол поворота
            CutAngle,   // Угол наклона
            Offset      // Смещение
        }

        // Интерактивное редактирование
        public override bool Edit()
        {
            // Interactive editing goes through Edit_Plane, which runs the manual editor.
            return Edit_Plane();
        }

        // Интерактивное редактирование вручную
        private bool EditManually()
        {
            // Runs the interactive editor: it resolves the object to cut, attaches this tool to it
            // when there is no parent, and loops over commands while an InteractiveGraphics helper
            // shows the plane and its measures. The using block disposes that helper on every exit
            // path, clearing its items. Returns true when the wait prompt ends with anything but a
            // cancel or a command; returns false on cancel, on code -4, or when the object cannot
            // be resolved or attached.
            McObjectId objectToCutId;
            if (!GetObjectToCutId(new List<Guid> { KmObjectInstance.TypeID }, out objectToCutId))
            {
                return false;
            }
            McObject mcObject = objectToCutId.GetObject();
            if (mcObject == null)
            {
                return false;
            }
            McDbEntity dbEntity = mcObject.Cast<McDbEntity>();
            if (dbEntity == null)
            {
                return false;
            }
            var objectInfo = Km3dUtil.KmObjectInfo.FromObject(mcObject);
            if (objectInfo == null)
            {
                return false;
            }
            if (Parent == null && !AddToObject(mcObject)) // Добавляем резку к объекту
            {
                return false;
            }

            using (var ig = new InteractiveGraphics(this, objectInfo))
            {
                InputJig input = new InputJig { For3d = true };
                InputJig.CommandBuilder commands = input.BuildCommand();
                commands.Add((int)ManualEditOption.BasePlane, Cutting3dStrings.Cut_Cmd_Plane);
                commands.Add((int)ManualEditOption.FirstDepth, Cutting3dStrings.Cut_Cmd_FirstDepth);
                commands.Add((int)ManualEditOption.SecondDepth, Cutting3dStrings.Cut_Cmd_SecondDepth);
                commands.Add((int)ManualEditOption.Angle, Cutting3dStrings.Cut_Cmd_Angle);
                commands.Add((int)ManualEditOption.Rotation, Cutting3dStrings.Cut_Cmd_Rotation);
                commands.Add((int)ManualEditOption.Offset, Cutting3dStrings.Cut_Cmd_Offset);
                // The editor starts on plane selection. Each pass reads the option chosen last and
                // resets iEditOption to -1, so a step that ends without choosing a new command
                // leaves -1. Since -1 matches no named option, the next pass takes the final else
                // branch and waits for a click, Enter or a command. Codes -3 and -4 end the loop.
                int iEditOption = (int)ManualEditOption.BasePlane;
                do
                {
                    ManualEditOption eCurrentOption = (ManualEditOption)iEditOption;
                    iEditOption = -1;

                    commands.State(-1, (int)eCurrentOption);
                    commands.Complete();

                    if (eCurrentOption == ManualEditOption.BasePlane)
                    {
                        Input3dOptions eOptions = Input3dOptions.AllowEnter;
                        Plane3d plane;
                        InputResult inputResult;
                        // The code that follows treats -1 as a finished selection; any other code
                        // returned here becomes the next option of the loop.
                        iEditOption = Km3dUtil.SelectPlane(input, Cutting3dStrings.Cut_SpecifyPlanarFace_Prompt, null, eOptions, out plane, out inputResult);
                        if (iEditOption == -1)
                        {
                            // Если за плоскость выбрали объект, то можно изменить направление резания
                            if (plane != null)
                            {
                                // With both extra parameters zero, SetCuttingPlane does not use
                                // the picked point; the entity is updated afterwards.
                                SetCuttingPlane(plane, 0, 0, inputResult.Point);
                                dbEntity.Update();
                            }
                            // Иначе указали конечную точку резки для профиля (слева/справа)
                            else if (mcObject is KmObjectInstance)
                            {
                                // Callback handed to GetProfileEnd. Each call sets CutFromEnd,
                                // updates the entity and redraws without focus; the final choice
                                // returned in bCutFromEnd is applied again once the call returns
                                // -1.
                                void changeCutFromEnd(bool end, Point3d pt)
                                {
                                    CutFromEnd = end;
                                    dbEntity.Update();
                                    ig.DrawGraphics(InteractiveGraphicsFocus.Nothing);
                                }

                                bool bCutFromEnd = false;
                                iEditOption = Km3dUtil.GetProfileEnd(input, Strings.SpecifyProfileEnd, (KmObjectInstance)mcObject, changeCutFromEnd, Input3dOptions.AllowEnter, out bCutFromEnd, out inputResult);
                                if (iEditOption == -1)
                                {
                                    CutFromEnd = bCutFromEnd;
                                    dbEntity.Update();
                                }
                            }
                        }
                    }
                    // Глубина резания
                    else if (eCurrentOption == ManualEditOption.FirstDepth ||
                             eCurrentOption == ManualEditOption.SecondDepth ||
                             eCurrentOption == ManualEditOption.Offset)
                    {
                        // Подсвечиваем обсуждаемую зону
                        if (eCurrentOption == ManualEditOption.FirstDepth)
                        {
                            // Highlights the measure being edited before input starts.
                            ig.DrawGraphics(InteractiveGraphicsFocus.DepthOfCut1);
                        }
                        else if (eCurrentOption == ManualEditOption.SecondDepth)
                        {
                            ig.DrawGraphics(InteractiveGraphicsFocus.DepthOfCut2);
                        }
                        else if (eCurrentOption == ManualEditOption.Offset)
                        {
                            ig.DrawGraphics(InteractiveGraphicsFocus.Offset);
                        }

                        // Sub-commands of the depth input: 1 takes a distance along the axis, 2
                        // measures between two points, and 3 measures between two points but
                        // negates the result.
                        InputJig.CommandBuilder dcommands = new InputJig.CommandBuilder();
                        dcommands.Add((int)ManualEditOption.FirstDepth, Cutting3dStrings.Cut_Cmd_ByValue);
                        dcommands.Add((int)ManualEditOption.SecondDepth, Cutting3dStrings.Cut_Cmd_Between2PointsPlus);
                        dcommands.Add(3, Cutting3dStrings.Cut_Cmd_Between2PointsMinus);

                        InputJig input1 = null;
                        InputJig input2 = null;
                        InputResult inputResult = null;

                        // olddepth holds the value on entry and is written back whenever the input
                        // returns a command code instead of a value.
                        double olddepth = 0;

                        if (eCurrentOption == ManualEditOption.FirstDepth)
                        {
                            olddepth = DepthOfCut1;
                        }
                        else if (eCurrentOption == ManualEditOption.SecondDepth)
                        {
                            olddepth = DepthOfCut2;
                        }
                        else if (eCurrentOption == ManualEditOption.Offset)
                        {
                            olddepth = Offset;
                        }

                        double dDepth = 0;
                        // Remembers whether the second depth was following the first, so that
                        // ending its input with Enter can restore that state.
                        bool bReset2Depth = Double.IsNaN(_rDepthOfCut2);

                        // Starts in entry by value, whose sub-command id is 1.
                        int iResult = (int)ManualEditOption.FirstDepth;
                        do
                        {
                            if (iResult == 1)
                            {
                                // Live callback: each distance reported during input is written
                                // straight to the edited property, then the entity is updated and
                                // the graphics redrawn, so the preview follows every reported
                                // distance.
                                Action<Point3d, Vector3d, double> stuff = delegate (Point3d startPoint, Vector3d dirVector, double rDistance)
                                {
                                    if (eCurrentOption == ManualEditOption.FirstDepth)
                                    {
                                        DepthOfCut1 = rDistance;
                                        dbEntity.Update();
                                        ig.DrawGraphics(InteractiveGraphicsFocus.DepthOfCut1);
                                    }
                                    else if (eCurrentOption == ManualEditOption.SecondDepth)
                                    {
                                        DepthOfCut2 = rDistance;
                                        dbEntity.Update();
                                        ig.DrawGraphics(InteractiveGraphicsFocus.DepthOfCut2);
                                    }
                                    else if (eCurrentOption == ManualEditOption.Offset)
                                    {
                                        Offset = rDistance;
                                        dbEntity.Update();
                                        ig.DrawGraphics(InteractiveGraphicsFocus.Offset);
                                    }
                                };

                                string sPrompt = string.Empty;
                                if (eCurrentOption == ManualEditOption.FirstDepth)
                                {
                                    sPrompt = Cutting3dStrings.Cut_SpecifyFirstDepth_Prompt;
                                }
                                else if (eCurrentOption == ManualEditOption.SecondDepth)
                                {
                                    sPrompt = Cutting3dStrings.Cut_SpecifySecondDepth_Prompt;
                                }
                                else if (eCurrentOption == ManualEditOption.Offset)
                                {
                                    sPrompt = Cutting3dStrings.Cut_SpecifyOffsetFromPlane_Prompt;
                                }

                                // Distances are measured from the midpoint of the cut end, along
                                // the axis towards the other end.
                                Point3d origin = CutFromEnd ? objectInfo.EndMidPointWorld : objectInfo.StartMidPointWorld;
                                Vector3d dirVector = CutFromEnd ? (objectInfo.StartMidPointWorld - objectInfo.EndMidPointWorld) : (objectInfo.EndMidPointWorld - objectInfo.StartMidPointWorld);
                                if (eCurrentOption == ManualEditOption.Offset)
                                {
                                    // Если резы разного размера, то расчёт точки начала смещения начинаем с середины
                                    if (Util.FNE(DepthOfCut1, DepthOfCut2, KmUtil.dTol))
                                    {
                                        Point3d pt1 = origin + dirVector.GetNormal() * DepthOfCut1;
                                        Point3d pt2 = origin + dirVector.GetNormal() * DepthOfCut2;
                                        origin = new LineSeg3d(pt1, pt2).MidPoint;
                                    }
                                }

                                // Each jig is created once per edited option and reused on later
                                // passes of the inner loop. This one excludes the object being cut
                                // from its input.
                                if (input1 == null)
                                {
                                    input1 = new InputJig { For3d = true };
                                    input1.ExcludeObject(objectToCutId);
                                    dcommands.State(-1, iResult);
                                    input1.SetCommands(dcommands.ToString());
                                }

                                // The returned code drives both the inner loop, through iResult,
                                // and the outer command loop, through iEditOption.
                                iEditOption = iResult = Km3dUtil.GetDistance(input1, sPrompt, origin, dirVector, stuff, Input3dOptions.AllowEnter, olddepth, out dDepth, out inputResult);
                            }
                            else
                            {
                                if (input2 == null)
                                {
                                    input2 = new InputJig { For3d = true };
                                    dcommands.State(-1, iResult);
                                    input2.SetCommands(dcommands.ToString());
                                }

                                // Modes 2 and 3 share a second jig that has no prompt text, origin
                                // or preview callback.
                                iEditOption = Km3dUtil.GetDistance(input2, null, Input3dOptions.AllowEnter, olddepth, out dDepth, out inputResult);

                                // The minus variant negates the measured distance, so the same two
                                // points can give a negative depth or offset.
                                if (iResult == 3)
                                {
                                    dDepth = -dDepth;
                                }

                                iResult = iEditOption;
                            }

                            // A positive code means a sub-command was chosen instead of a value,
                            // so the old value is written back and the loop runs again in the new
                            // mode. A code of -1 or below applies the value and ends the loop.
                            if (iResult > 0)
                            {
                                dDepth = olddepth;
                            }
                            if (eCurrentOption == ManualEditOption.FirstDepth)
                            {
                                DepthOfCut1 = dDepth;
                                dbEntity.Update();
                                ig.DrawGraphics(InteractiveGraphicsFocus.DepthOfCut1);
                            }
                            else if (eCurrentOption == ManualEditOption.SecondDepth)
                            {
                                DepthOfCut2 = dDepth;
                                // If the second depth was following the first and input ended with
                                // Enter or gave no result, it is reset to NaN so that it follows
                                // DepthOfCut1 again.
                                if (bReset2Depth)
                                {
                                    if (inputResult == null || inputResult.Result == InputResult.ResultCode.Enter)
                                    {
                                        DepthOfCut2 = Double.NaN;
                                    }
                                }
                                dbEntity.Update();
                                ig.DrawGraphics(InteractiveGraphicsFocus.DepthOfCut2);
                            }
                            else if (eCurrentOption == ManualEditOption.Offset)
                            {
                                Offset = dDepth;
                                dbEntity.Update();
                                ig.DrawGraphics(InteractiveGraphicsFocus.Offset);
                            }
                        }
                        while (iResult >= 0);
                    }
                    // Горизонт. и вертик. углы
                    else if (eCurrentOption == ManualEditOption.Angle ||
                             eCurrentOption == ManualEditOption.Rotation)
                    {
                        // Показываем где мы сейчас находимся
                        if (eCurrentOption == ManualEditOption.Angle)
                        {
                            ig.DrawGraphics(InteractiveGraphicsFocus.CutAngle);
                        }
                        else if (eCurrentOption == ManualEditOption.Rotation)
                        {
                            ig.DrawGraphics(InteractiveGraphicsFocus.RotationAngle);
                        }

                        // Sub-commands for angles: 1 is entry by value and 2 takes the angle
                        // between two vectors.
                        InputJig.CommandBuilder acommands = new InputJig.CommandBuilder();
                        acommands.Add(1, Cutting3dStrings.Cut_Cmd_ByValue);
                        acommands.Add(2, Cutting3dStrings.Cut_Cmd_Between2Vectors);

                        InputJig input1 = null;
                        InputJig input2 = null;
                        InputResult inputResult = null;

                        // olddepth holds the angle on entry, in degrees, and is restored whenever
                        // a command code comes back.
                        double olddepth = 0;

                        if (eCurrentOption == ManualEditOption.Angle)
                        {
                            olddepth = CutAngle;
                        }
                        else if (eCurrentOption == ManualEditOption.Rotation)
                        {
                            olddepth = RotationAngle;
                        }

                        double dAngle = 0;
                        // As in the depth loop, remembers whether the second depth follows the
                        // first. Setting the tilt writes DepthOfCut2, and ending with Enter undoes
                        // that write.
                        bool bReset2Depth = Double.IsNaN(_rDepthOfCut2);

                        int iResult = (int)ManualEditOption.FirstDepth;
                        do
                        {
                            if (iResult == 1)
                            {
                                // Live callback for angle input, in degrees. During rotation,
                                // Shift and Ctrl together snap the angle towards zero to a
                                // multiple of 90; otherwise Shift snaps to 45 and Ctrl to 10. For
                                // example, 53 becomes 50 with Ctrl and 45 with Shift, and -53 with
                                // Ctrl becomes -50. The tilt is clamped to -90 to 90, applied, the
                                // entity updated and graphics redrawn, and the adjusted angle is
                                // returned.
                                Func<double, double, double, double> mma = delegate (double a, double d1, double d2)
                                {
                                    bool bShift = input1.IsKeyPressed((int)System.Windows.Forms.Keys.ShiftKey);
                                    bool bCtrl = input1.IsKeyPressed((int)System.Windows.Forms.Keys.ControlKey);
                                    if (eCurrentOption == ManualEditOption.Rotation && bShift && bCtrl)
                                    {
                                        a -= (a % 90);
                                    }
                                    else if (bShift)
                                    {
                                        a -= (a % 45);
                                    }
                                    else if (bCtrl)
                                    {
                                        a -= (a % 10);
                                    }

                                    if (eCurrentOption == ManualEditOption.Angle)
                                    {
                                        if (a < -90)
                                        {
                                            a = -90;
                                        }
                                        else if (a > 90)
                                        {
                                            a = 90;
                                        }
                                        CutAngle = a;
                                        dbEntity.Update();
                                        ig.DrawGraphics(InteractiveGraphicsFocus.CutAngle);
                                    }
                                    else if (eCurrentOption == ManualEditOption.Rotation)
                                    {
                                        RotationAngle = a;
                                        dbEntity.Update();
                                        ig.DrawGraphics(InteractiveGraphicsFocus.RotationAngle);
                                    }

                                    return a;
                                };

                                if (input1 == null)
                                {
                                    input1 = new InputJig { For3d = true };
                                    input1.ExcludeObject(objectToCutId);
                                    acommands.State(-1, 1);
                                    input1.SetCommands(acommands.ToString());
                                }

                                // The angle origin lies on the axis, shifted from the cut-end
                                // midpoint by half the absolute difference of the depths; with
                                // depths 10 and 30 it sits 10 units in.
                                Point3d origin = CutFromEnd ? objectInfo.EndMidPointWorld : objectInfo.StartMidPointWorld;
                                Vector3d dirVector = ((CutFromEnd ? objectInfo.StartMidPointWorld : objectInfo.EndMidPointWorld) - origin).GetNormal();
                                origin = origin + dirVector * Math.Abs((DepthOfCut2 - DepthOfCut1) / 2);

                                string sPrompt = string.Empty;
                                if (eCurrentOption == ManualEditOption.Angle)
                                {
                                    sPrompt = Cutting3dStrings.Cut_SpecifyTiltAngle_Prompt;
                                }
                                else if (eCurrentOption == ManualEditOption.Rotation)
                                {
                                    sPrompt = Cutting3dStrings.Cut_SpecifyRotationAngle_Prompt;
                                }

                                iEditOption = iResult = Km3dUtil.GetAngle(input1, sPrompt, origin, origin, mma, Input3dOptions.AllowEnter, olddepth, out dAngle, out inputResult);
                            }
                            else
                            {
                                if (input2 == null)
                                {
                                    input2 = new InputJig { For3d = true };
                                    acommands.State(-1, 2);
                                    input2.SetCommands(acommands.ToString());
                                }

                                iEditOption = iResult = Km3dUtil.GetAngle(input2, null, Input3dOptions.AllowEnter, olddepth, out dAngle, out inputResult);
                            }

                            // A positive code means a sub-command was chosen, so the old angle is
                            // restored and the loop continues in the new mode.
                            if (iResult > 0)
                            {
                                dAngle = olddepth;
                            }
                            if (eCurrentOption == ManualEditOption.Angle)
                            {
                                CutAngle = dAngle;
                                if (bReset2Depth)
                                {
                                    if (inputResult == null || inputResult.Result == InputResult.ResultCode.Enter)
                                    {
                                        DepthOfCut2 = Double.NaN;
                                    }
                                }
                                dbEntity.Update();
                                ig.DrawGraphics(InteractiveGraphicsFocus.CutAngle);
                            }
                            else if (eCurrentOption == ManualEditOption.Rotation)
                            {
                                RotationAngle = dAngle;
                                dbEntity.Update();
                                ig.DrawGraphics(InteractiveGraphicsFocus.RotationAngle);
                            }
                        }
                        while (iResult >= 0);
                    }
                    else
                    {
                        // Final branch, reached for Finish and for -1: shows the graphics without
                        // focus and waits. Cancel sets -3, which ends the loop with false; a
                        // command continues the loop with that option; any other result returns
                        // true at once.
                        ig.DrawGraphics(InteractiveGraphicsFocus.Nothing);

                        InputResult inputResult = input.GetPoint(Cutting3dStrings.Cut_WaitForMouseClickOrEnter_Prompt);

                        if (inputResult.Result == InputResult.ResultCode.Cancel)
                        {
                            iEditOption = -3;
                        }
                        else if (inputResult.Result == InputResult.ResultCode.Command)
                        {
                            iEditOption = input.GetCommand().CommandID;
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
                while (iEditOption != -3 && iEditOption != -4);

                return false;
            }
        }

        // Создание/редактирование объекта резки
        public bool Edit_Object()
        {
            // Определяем, чью геометрию собираемся использовать и добавляем к объекту
            McObjectId objectToCutId;
            // Makes the plane come from a second object. The user picks another KmObjectInstance,
            // the end of the cut object nearer that object's axis line becomes the cut end, and an
            // offset is asked for. Returns false if either object cannot be resolved, the tool
            // cannot be attached, or the user cancels.
            if (!GetObjectToCutId(new List<Guid> { KmObjectInstance.TypeID }, out objectToCutId))
            {
                return false;
            }
            if (Parent == null && !AddToObject(objectToCutId))
            {
                return false;
            }

            InputJig input = new InputJig { For3d = true };
            InputResult inputResult = null;

            // The filter accepts only objects of type KmObjectInstance other than the one being
            // cut, and it is removed once a pick is made.
            input.SelectionAddFilter = 
                (s, e) =>
                {
                    McObjectId o = e.ObjectId;
                    e.Result = o != objectToCutId && e.ObjectId.IdentifiesObjectOfTypeID(KmObjectInstance.TypeID);
                };

            McObjectId cuttingObjectId = McObjectId.Null;

            // Пользователь выбирает что-то одно из возможных вариантов

            while (true)
            {
                // Prompts again on any result other than a normal pick or a cancel.
                inputResult = input.SelectObject(McKM.Resources.Cutting3dStrings.Cut_SelectCuttingObject_Prompt);
                if (inputResult.Result == InputResult.ResultCode.Cancel)
                {
                    return false;
                }
                else if (inputResult.Result == InputResult.ResultCode.Normal)
                {
                    break;
                }
            }
            cuttingObjectId = inputResult.ObjectId;
            input.SelectionAddFilter = null;

            // Получаем надёжные данные по объектам
            KmObjectInstance obj = objectToCutId.GetObjectOfType<KmObjectInstance>();
            if (obj == null)
            {
                return false;
            }
            KmObjectInstance cuttingObj = cuttingObjectId.GetObjectOfType<KmObjectInstance>();
            if (cuttingObj == null)
            {
                return false;
            }

            // Рассчитываем с какой стороны резать
            Point3d objStart = obj.GetStart(), objEnd = obj.GetEnd();
            Line3d cutLine = new Line3d(cuttingObj.GetStart(), cuttingObj.GetEnd());
            // The end nearer the infinite line through the cutting object's start and end is cut.
            // With the start 500 from that line and the end 20 from it, cutFromEnd is true.
            bool cutFromEnd = cutLine.DistanceTo(objEnd) < cutLine.DistanceTo(objStart);

            // Запрашиваем смещение
            double dOffset = 0;
            // Enter keeps an offset of 0; any other result except cancel takes the entered value.
            inputResult = input.GetDistance(McKM.Resources.Cutting3dStrings.Cut_SpecifyOffsetFromPlane_Prompt);
            if (inputResult.Result == InputResult.ResultCode.Cancel)
            {
                return false;
            }
            else if (inputResult.Result != InputResult.ResultCode.Enter)
            {
                dOffset = inputResult.Value;
            }

            // Задаём параметры резки
            CuttingObjectId = cuttingObjectId;
            // Setting CuttingObjectId above registers the reactor and rederives the tilt; the
            // depths keep their previous values.
            CutFromEnd = cutFromEnd;
            Offset = dOffset;

            return true;
        }

        // Интерактивное редактирование плоскости
        public bool Edit_Plane()
        {
            return EditManually();
        }

        // Редактирование плоскости по указанным точкам
        public bool Edit_PlaneByPoints()
        {
            // Defines the plane from picked points. Mode 1 uses one point with the object axis as
            // normal, mode 2 uses two points, and mode 3 uses three. A command switches mode and
            // discards the points picked so far. The resulting plane clears any cutting object and
            // is passed to SetCuttingPlane, and the method returns true once enough points are
            // picked.
            McObjectId objectId;
            if (!GetObjectToCutId(new List<Guid> { KmObjectInstance.TypeID }, out objectId))
            {
                return false;
            }
            if (Parent == null && !AddToObject(objectId))
            {
                return false;
            }

            KmObjectInstance obj = objectId.GetObjectOfType<KmObjectInstance>();
            if (obj == null)
            {
                return false;
            }

            InputJig input = new InputJig
            {
                For3d = true
            };

            var commands = input.BuildCommand();
            commands.Reset();
            commands.Add(1, Strings.OnePoint, "1Point");
            commands.Add(2, Strings.TwoPoints, "2Points");
            commands.Add(3, Strings.ThreePoints, "3Points");
            commands.State(-1, 1);
            commands.Complete();

            var tg = new McTransientGraphics();

            // pts holds up to three points, i counts how many are set, and mode matches the
            // command ids 1 to 3.
            Point3d[] pts = new Point3d[3];
            int mode = 1;
            int i = 0;

            while (true)
            {
                string prompt = Strings.SpecifyPoint;

                if (mode == 2)
                {
                    if (i == 0)
                    {
                        prompt = Strings.SpecifyFirstPoint;
                    }
                    else
                    {
                        prompt = Strings.SpecifySecondPoint;
                    }
                }
                else if (mode == 3)
                {
                    if (i == 0)
                    {
                        prompt = Strings.SpecifyFirstPoint;
                    }
                    else if (i == 1)
                    {
                        prompt = Strings.SpecifySecondPoint;
                    }
                    else if (i == 2)
                    {
                        prompt = Strings.SelectThirdPoint;
                    }
                }

                InputResult result = input.GetPoint(prompt);
                if (result.Result == InputResult.ResultCode.Cancel)
                {
                    tg.HideAll();

                    return false;
                }
                else if (result.Result == InputResult.ResultCode.Normal)
                {
                    pts[i] = result.Point;
                    ++i;

                    // A cross is drawn for each array entry: a square of half-size five pixels,
                    // from the pixel size at that point, around the point, with its two diagonals
                    // shown.
                    foreach (Point3d p in pts)
                    {
                        double pixelSize = KmUtil.getPixelSizeAtPoint(McObjectId.Null, p);
                        double factor = 5 * pixelSize;

                        Vector3d dx = Vector3d.XAxis * factor;
                        Vector3d dy = Vector3d.YAxis * factor;

                        Point3d ptA = p - dx - dy;
                        Point3d ptB = ptA + dy * 2;
                        Point3d ptC = ptB + dx * 2;
                        Point3d ptD = ptC - dy * 2;

                        tg.Show(new LineSeg3d(ptA, ptC));
                        tg.Show(new LineSeg3d(ptB, ptD));
                    }

                    // Input ends when the mode's point count is reached: one, two or three.
                    if ((mode == 1 || (mode == 2 && i == 2) || (mode == 3 && i == 3)))
                    {
                        break;
                    }
                }
                else if (result.Result == InputResult.ResultCode.Command)
                {
                    mode = input.GetCommand().CommandID;
                    commands.State(-1, mode);
                    commands.Complete();

                    i = 0;
                    pts = new Point3d[3];
                    tg.HideAll();
                }
            }

            tg.HideAll();

            Point3d objStart = obj.GetStart();
            Point3d objEnd = obj.GetEnd();
            Vector3d objDirVec = objEnd - objStart;

            Plane3d plane;

            if (mode == 1)
            {
                // One point: the plane passes through it, square to the object's start-to-end
                // direction.
                plane = new Plane3d(pts[0], objDirVec);
            }
            else
            {
                Vector3d xAxis = default(Vector3d);
                Vector3d zAxis = default(Vector3d);
                Vector3d yAxis = default(Vector3d);

                if (mode == 2)
                {
                    // Two points: the points are moved into the object's ECS, and norm runs from
                    // their midpoint to the closest axis point of a point on the ECS Z line at the
                    // midpoint's height. The second in-plane vector is xAxis, or zAxis when norm
                    // is parallel to Y or the picked direction is roughly parallel to xAxis, which
                    // keeps the two plane vectors apart.
                    Matrix3d ecs = default(Matrix3d);
                    obj.GetECS(out ecs);
                    Point3d o = default(Point3d);
                    ecs.GetCoordinateSystem(ref o, ref xAxis, ref zAxis, ref yAxis);

                    Matrix3d inverseECS = ecs.Inverse();

                    Point3d pt1 = pts[0].TransformBy(inverseECS);
                    Vector3d v = pts[1].TransformBy(inverseECS) - pt1;
                    Point3d ptMidlle = pt1 + v / 2;
                    Point3d ptY = new Point3d(0, 0, ptMidlle.Z);
                    Point3d ptIntersect = new Line3d(objStart.TransformBy(inverseECS), objEnd.TransformBy(inverseECS)).ClosestPointTo(ptY);
                    Vector3d norm = ptMidlle - ptIntersect;

                    Vector3d dir = pts[1] - pts[0];
                    Vector3d perspectiveVector = xAxis;

                    if (norm.IsParallelTo(Vector3d.YAxis) ||
                        KmUtil.IsRoughParallelTo(dir, xAxis))
                    {
                        perspectiveVector = zAxis;
                    }

                    plane = new Plane3d(pts[0], dir, perspectiveVector);
                }
                else
                {
                    // Three points: the plane passes through all three, with the second point
                    // given first.
                    plane = new Plane3d(pts[1], pts[0], pts[2]);
                }
            }

            // Clears the cutting object, which triggers a reactor update and a tilt rederivation,
            // before the new plane sets the end, the depths and the rotation.
            CuttingObjectId = McObjectId.Null;

            SetCuttingPlane(plane);

            return true;
        }

        // Список объектов от которых зависит объект резки
        public override void GetDependsOn(ref List<McObjectId> dependsOnList)
        {
            // Объект плоскости резки
            if (!CuttingObjectId.IsNull)
            {
                // Создаём список для возврата, если необходимо
                if (dependsOnList == null)
                {
                    // Creates the list on demand and adds the cutting object only if it is not
                    // already there, so repeated calls add no duplicates. Nothing is added when
                    // there is no cutting object.
                    dependsOnList = new List<McObjectId>();
                }
                if (!dependsOnList.Contains(CuttingObjectId))
                {
                    dependsOnList.Add(CuttingObjectId);
                }
            }
        }

        // Возвращает динамическое свойство по имени
        public override McDynamicProperty GetProperty(string propertySystemName, string propertySystemNamePrefix, string proptyCategory)
        {
            // Builds a KmProp for one named parameter holding its current value. Returns null for
            // an empty name, a null ObjectToCut or an unknown name, and for the grips property
            // while a cutting object is set. Every property except Offset gets kIsReactorEnabled,
            // and each property gets the caller's category and SetReadOnly(-1).
            if (String.IsNullOrEmpty(propertySystemName))
            {
                return null;
            }

            object objectToCut = ObjectToCut;
            if (objectToCut == null)
            {
                return null;
            }

            KmProp prop = null;

            switch (propertySystemName)
            {
                case CutFromEndPropertyName: // Обрезка с конца
                    {
                        prop = new KmProp(objectToCut, propertySystemNamePrefix + CutFromEndPropertyName, Cutting3dStrings.Cut_CutFromEnd_PropertyName,  CutFromEnd);
                        prop.SetExAttributes(ExAttributesProperties.kIsReactorEnabled);
                    }
                    break;

                case DepthOfCut1PropertyName: // Глубина первого реза
                    {
                        prop = new KmProp(objectToCut, propertySystemNamePrefix + DepthOfCut1PropertyName, Cutting3dStrings.Cut_FirstDepth_PropertyName,  DepthOfCut1);
                        prop.SetExAttributes(ExAttributesProperties.kIsReactorEnabled);
                    }
                    break;

                case DepthOfCut2PropertyName: // Глубина второго реза
                    {
                        prop = new KmProp(objectToCut, propertySystemNamePrefix + DepthOfCut2PropertyName, Cutting3dStrings.Cut_SecondDepth_PropertyName, DepthOfCut2);
                        prop.SetExAttributes(ExAttributesProperties.kIsReactorEnabled);
                    }
                    break;

                case CutAnglePropertyName: // Угол наклона
                    {
                        prop = new KmProp(objectToCut, propertySystemNamePrefix + CutAnglePropertyName, Cutting3dStrings.Cut_CutAngle_PropertyName, CutAngle);
                        prop.SetExAttributes(ExAttributesProperties.kIsReactorEnabled);
                    }
                    break;

                case RotationAnglePropertyName: // Угол поворота
                    {
                        prop = new KmProp(objectToCut, propertySystemNamePrefix + RotationAnglePropertyName, Cutting3dStrings.Cut_RotationAngle_PropertyName, RotationAngle);
                        prop.SetExAttributes(ExAttributesProperties.kIsReactorEnabled);
                    }
                    break;

                case OffsetPropertyName: // Смещение
                    {
                        prop = new KmProp(objectToCut, propertySystemNamePrefix + OffsetPropertyName, Cutting3dStrings.Cut_Offset_PropertyName, Offset);
                    }
                    break;

                case ShowGripsPropertyName: // Грипы
                    {
                        if (CuttingObjectId.IsNull)
                        {
                            prop = new KmProp(objectToCut, propertySystemNamePrefix + ShowGripsPropertyName, Cutting3dStrings.Cut_ShowGrips_PropertyName, ShowGrips);
                        }
                    }
                    break;
            }

            if (prop != null)
            {
                prop.SetCategory(proptyCategory);
                prop.SetReadOnly(-1);
            }
            return prop;
        }

        // Заполняет список всеми динамическими свойствами
        public override int GetProperties(string propertySystemNamePrefix, string proptyCategory, List<McDynamicProperty> propertyList)
        {
            // Adds properties in a fixed order, grips first and rotation last, skipping any for
            // which GetProperty returns null, and returns how many were added. A null list gives
            // 0.
            if (propertyList == null)
            {
                return default(int);
            }
            int iBefore = propertyList.Count;

            McDynamicProperty prop = null;

            prop = GetProperty(ShowGripsPropertyName, propertySystemNamePrefix, proptyCategory);
            if (prop != null)
            {
                propertyList.Add(prop);
            }

            prop = GetProperty(CutFromEndPropertyName, propertySystemNamePrefix, proptyCategory);
            if (prop != null)
            {
                propertyList.Add(prop);
            }
            prop = GetProperty(DepthOfCut1PropertyName, propertySystemNamePrefix, proptyCategory);
            if (prop != null)
            {
                propertyList.Add(prop);
            }
            prop = GetProperty(DepthOfCut2PropertyName, propertySystemNamePrefix, proptyCategory);
            if (prop != null)
            {
                propertyList.Add(prop);
            }
            prop = GetProperty(CutAnglePropertyName, propertySystemNamePrefix, proptyCategory);
            if (prop != null)
            {
                propertyList.Add(prop);
            }
            prop = GetProperty(OffsetPropertyName, propertySystemNamePrefix, proptyCategory);
            if (prop != null)
            {
                propertyList.Add(prop);
            }
            prop = GetProperty(RotationAnglePropertyName, propertySystemNamePrefix, proptyCategory);
            if (prop != null)
            {
                propertyList.Add(prop);
            }

            return propertyList.Count - iBefore;
        }

        // Устанавливает нужное значение динамического свойства
        // Возвращает 'True' если свойство было изменено, иначе - 'False'
        public override bool SetPropertyValue(string propertySystemName, object value, ref object storedValue)
        {
            // Applies a value from the property system and reports whether it changed; storedValue
            // is written only on a change. Booleans must arrive as bool, numbers go through
            // KmUtil.ObjectToDouble, and a failed type check or conversion returns false. Each
            // numeric case compares with the current value first and skips the setter when equal,
            // so the chained updates inside the setters run only on a real change.
            switch (propertySystemName)
            {
                case CutFromEndPropertyName:
                    { if (!(value is bool)) { return false; } if (CutFromEnd != (bool)value) { CutFromEnd = (bool)value; storedValue = (bool)value; return true; } }
                    break;

                // Grips can be set only while no cutting object is attached, matching the
                // ShowGrips setter.
                case ShowGripsPropertyName:
                    { if (!(value is bool)) { return false; } if (CuttingObjectId.IsNull && ShowGrips != (bool)value) { ShowGrips = (bool)value; storedValue = (bool)value; return true; } }
                    break;

                case DepthOfCut1PropertyName:
                case DepthOfCut2PropertyName:
                case OffsetPropertyName:
                case CutAnglePropertyName:
                case RotationAnglePropertyName:
                    {
                        double dValue = 0;
                        if (!KmUtil.ObjectToDouble(value, out dValue))
                        {
                            return false;
                        }

                        bool bChanged = false;

                        switch (propertySystemName)
                        {
                            case DepthOfCut1PropertyName:
                                {
                                    if (!(bChanged = (DepthOfCut1 != dValue)))
                                    {
                                        break;
                                    }
                                    DepthOfCut1 = dValue;
                                }
                                break;

                            case DepthOfCut2PropertyName:
                                {
                                    if (!(bChanged = (DepthOfCut2 != dValue)))
                                    {
                                        break;
                                    }
                                    DepthOfCut2 = dValue;
                                }
                                break;

                            case CutAnglePropertyName:
                                {
                                    if (!(bChanged = (CutAngle != dValue)))
                                    {
                                        break;
                                    }
                                    CutAngle = dValue;
                                }
                                break;

                            case OffsetPropertyName:
                                {
                                    if (!(bChanged = (Offset != dValue)))
                                    {
                                        break;
                                    }
                                    Offset = dValue;
                                }
                                break;

                            case RotationAnglePropertyName:
                                {
                                    if (!(bChanged = (RotationAngle != dValue)))
                                    {
                                        break;
                                    }
                                    RotationAngle = dValue;
                                }
                                break;
                        }

                        if (bChanged)
                        {
                            storedValue = dValue;
                            return true;
                        }
                    }
                    break;
            }

            return false;
        }

        // Обработка изменения объектов, отреакторенных на объект
        public override void OnReactor(McDbObject dbObject, bool erased)
        {
            // Если изменился объект, который определяет секущую плоскость, то запрашиваем обновление объекта резки
            if (dbObject != null)
            {
                // Only a change to the object that defines the plane triggers TryModify(true); a
                // null id or any other object is ignored, and the erased flag is not examined.
                McObjectId id = dbObject.ID;
                if (CuttingObjectId == id && !id.IsNull)
                {
                    TryModify(true);
                }
            }
        }

        // Обработка смены родителя
        protected override void OnParentChanged()
        {
            // Подписываемся на изменения объекта, определяющего секущую плоскость
            UpdateReactors();
        }

        // Обновление реакторов списка
        private void UpdateReactors()
        {
            // Объект плоскости резки
            if (!_cuttingObjectId.IsNull)
            {
                // Registers the cutting object as a reactor source for the object being cut, and
                // does nothing unless both ids are set. It runs when the cutting object changes
                // and when the parent changes, so the link follows the tool to a new object.
                McObjectId id = ObjectToCutId;
                if (!id.IsNull)
                {
                    _cuttingObjectId.AddReactor(id, true);
                }
            }
        }

        // Длина объекта
        protected double GetObjectToCutLength(Pelvira.Mc3D.SolidBody solidBodyToCut)
        {
            // Если уже вычислен геометрический блок, то используем его, т.к.
            // объект может быть более сложной структурой и надёжнее использовать его
            BoundBlock bndBlockObjectToCut = (solidBodyToCut != null) ? solidBodyToCut.Bounds : null;

            // Длина объекта (если блок не вычислен, то обойдёмся без него, но этот случай не должен быть, т.к. это значении нужно только для InstanceObject)
            object objectToCut = ObjectToCut;
            // Length along the object. A given solid's bounds are preferred: their Z size for a
            // KmObjectInstance, and their X size for a KmPlateInstance or any other object.
            // Without bounds, it falls back to the instance or plate length, or to 0.
            if (objectToCut is KmObjectInstance)
            {
                if (bndBlockObjectToCut != null)
                {
                    return bndBlockObjectToCut.SizeByZ;
                }
                else
                {
                    return ((KmObjectInstance)objectToCut).GetLengthOfThisInstance(false);
                }
            }
            else if (objectToCut is KmPlateInstance)
            {
                if (bndBlockObjectToCut != null)
                {
                    return bndBlockObjectToCut.SizeByX;
                }
                else
                {
                    return ((KmPlateInstance)objectToCut).Length;
                }
            }
            else
            {
                if (bndBlockObjectToCut != null)
                {
                    return bndBlockObjectToCut.SizeByX;
                }
                else
                {
                    return 0;
                }
            }
        }

        // Возвращает катет плоскости резки
        private double GetNearLeg()
        {
            // Returns the width of the section across the cut, meaning the Y size of its bounds
            // after turning by the rotation angle, and caches it in _rNearLeg. Changes to the
            // cutting object, cut end or rotation clear the cache, and SetCuttingPlane fills it.
            // Without geometry info, it returns 0 and leaves the cache empty.
            if (!Double.IsNaN(_rNearLeg))
            {
                return _rNearLeg;
            }

            var objectInfo = Km3dUtil.KmObjectInfo.FromObject(ObjectToCut);
            if (objectInfo == null)
            {
                return 0;
            }

            BoundBlock bndBlock = objectInfo.SectionBoundsLocal;

            double rRotAngleRad = RotationAngleInRadians;
            bool needRotate = Util.FNE(rRotAngleRad, 0, KmUtil.dTol);
            if (needRotate)
            {
                // The axis flips with the cut end, matching the negated angle in GetCuttingPlane;
                // the turn here is centred on the section centre.
                Vector3d rotAxis = CutFromEnd ? Vector3d.ZAxis : -Vector3d.ZAxis;
                Matrix3d rotTransform = Matrix3d.Rotation(rRotAngleRad, rotAxis, bndBlock.Center);

                bndBlock = new BoundBlock();
                foreach (EntityGeometry geom in objectInfo.GeometryList)
                {
                    geom.TransformBy(rotTransform);
                    bndBlock.MergeWith(geom.OrthoBndBlock);
                    bndBlock.MakeOrthogonal();
                }
            }

            return _rNearLeg = bndBlock.SizeByY;
        }

        // Обновляет DepthOfCut2
        private void UpdateDepthOfCut2()
        {
            // Rederives the second depth from the tilt as DepthOfCut2 = DepthOfCut1 + width *
            // tan(angle); with width 100, DepthOfCut1 10 and 5.71 degrees, DepthOfCut2 becomes
            // about 20. The flag check makes this a no-op while another update is assigning
            // values. Raising the flag here stops the DepthOfCut2 setter from calling
            // UpdateCutAngle back.
            if (_bInUpdateProperties)
            {
                return;
            }

            _bInUpdateProperties = true;
            double dy = GetNearLeg() * Math.Tan(CutAngleInRadians);
            DepthOfCut2 = DepthOfCut1 + dy;
            _bInUpdateProperties = false;
        }

        // Обновляет CutAngle
        private void UpdateCutAngle()
        {
            // Inverse of UpdateDepthOfCut2: the tilt is -atan((DepthOfCut1 - DepthOfCut2) /
            // width), or 0 when the width is within tolerance of zero. With width 100, DepthOfCut1
            // 10 and DepthOfCut2 20, dy is -10 and the tilt is atan(0.1), about 5.71 degrees. The
            // flag stops the CutAngle setter from recomputing DepthOfCut2.
            if (_bInUpdateProperties)
            {
                return;
            }

            _bInUpdateProperties = true;
            double dx = GetNearLeg();
            double dy = DepthOfCut1 - DepthOfCut2;
            double alpha = Util.FNE(dx, 0, KmUtil.dTol) ? (-Math.Atan(dy / dx)) : 0;
            CutAngleInRadians = alpha;
            _bInUpdateProperties = false;
        }

        // Чтение из сериализованных данных
        public override hresult OnMcDeserialization(McSerializationInfo info)
        {
            // Reads the serialized form: first the base record under CutToolBase, then version
            // Major 1 only. A missing version or another major returns s_False after the base has
            // been read, and a missing field returns e_Fail. Depths, offset and rotation come from
            // one reused expression container through RealValue, while grips, tilt and cached
            // width are not read and keep their current values.
            if (info == null)
            {
                return hresult.e_InvalidArg;
            }

            // Читаем базовую запись
            if (!info.GetObject("CutToolBase", this, typeof(Km3dCuttingTool)))
            {
                return hresult.e_Fail;
            }

            int iMajor, iMinor;
            if (!info.GetValue("Major", out iMajor))
            {
                return hresult.s_False;
            }
            if (!info.GetValue("Minor", out iMinor))
            {
                return hresult.s_False;
            }
            if (iMajor != 1)
            {
                return hresult.s_False;
            }

            // Читаем параметры
            _cutFromEnd = false;
            if (!info.GetValue("CuttingObjectId", out _cuttingObjectId))
            {
                return hresult.e_Fail;
            }
            if (!info.GetValue("CutFromEnd", out _cutFromEnd))
            {
                return hresult.e_Fail;
            }

            var prop = new KmExpressionPropertyContainer();
            if (!info.GetObject("DepthOfCut1Expr", prop, typeof(KmExpressionPropertyContainer)))
            {
                return hresult.e_Fail;
            }
            _rDepthOfCut1 = prop.RealValue;

            if (!info.GetObject("DepthOfCut2Expr", prop, typeof(KmExpressionPropertyContainer)))
            {
                return hresult.e_Fail;
            }
            _rDepthOfCut2 = prop.RealValue;

            if (!info.GetObject("OffsetExpr", prop, typeof(KmExpressionPropertyContainer)))
            {
                return hresult.e_Fail;
            }
            _rOffset = prop.RealValue;

            if (!info.GetObject("RotationAngleExpr", prop, typeof(KmExpressionPropertyContainer)))
            {
                return hresult.e_Fail;
            }
            _rRotationAngle = prop.RealValue;

            return hresult.s_Ok;
        }

        /// <summary>
        /// Object whose geometry supplies the plane, or null; while it is set, grips are hidden and
        /// changes to it reach OnReactor.
        /// </summary>
        private McObjectId _cuttingObjectId;
        /// <summary>
        /// True when depths are measured from the end of the object, at Z = Length, rather than
        /// from the start.
        /// </summary>
        private bool _cutFromEnd;
        /// <summary>
        /// Depth of the cut on the lower-Y side of the section, measured along the axis from the
        /// cut end.
        /// </summary>
        private double _rDepthOfCut1;
        /// <summary>
        /// Shift of the plane along the axis away from the cut end. It is applied when slicing in
        /// Cut and in the graphics, not by GetCuttingPlane.
        /// </summary>
        private double _rOffset;
        /// <summary>
        /// Rotation about the axis in degrees, folded by NormalizeDegrees.
        /// </summary>
        private double _rRotationAngle;
        /// <summary>
        /// Tilt in degrees within -90 to 90, kept in step with the two depths by the update
        /// helpers.
        /// </summary>
        private double _rCutAngle;
        private bool _showGrips;
        /// <summary>
        /// Set while one property is being derived from another, so UpdateCutAngle and
        /// UpdateDepthOfCut2 return at once instead of recursing.
        /// </summary>
        private bool _bInUpdateProperties;
        /// <summary>
        /// NaN means the second depth follows DepthOfCut1.
        /// </summary>
        private double _rDepthOfCut2 = Double.NaN;
        /// <summary>
        /// Cached section width across the cut; NaN means GetNearLeg has to recompute it.
        /// </summary>
        private double _rNearLeg = Double.NaN;

        // Интерактивная графика
        private class InteractiveGraphics : IDisposable
        {
            /// <summary>
            /// Helper that holds the tool and the object info for drawing. The constructor draws
            /// nothing, so callers invoke DrawGraphics, and Dispose clears every named item.
            /// </summary>
            public InteractiveGraphics(Km3dCuttingTool cutting, Km3dUtil.KmObjectInfo objectInfo)
            {
                _cutting = cutting;
                _objectInfo = objectInfo;
            }

            // Рисует графику
            public void DrawGraphics(InteractiveGraphicsFocus focus)
            {
                // Shows or hides named transient items for the current state: depth markers, the
                // plane outline and hatch, the rotation circle and arc, the tilt lines and arc,
                // and the offset line. Items are keyed by name, so a later call replaces earlier
                // ones, and measures within tolerance of zero are hidden. The focused measure gets
                // the heavier weight and its own colour.
                if (_objectInfo == null)
                {
                    return;
                }

                // The field is typed as the base tool, so anything other than Km3dCuttingByPlane
                // draws nothing.
                var cutting = this._cutting as Km3dCuttingByPlane;
                if (cutting == null)
                {
                    return;
                }

                // Line weights: 25 normally, 75 for the focused measure.
                const int SIZE = 25, SIZE_THICK = 75;

                // Text faces the viewer: the normal is the reversed look direction of the active
                // view's camera, or Vector3d.Identity when there is no active sheet.
                Vector3d viewDirection = Vector3d.Identity;

                McDocument doc = McDocument.ActiveSheet;
                if (doc != null)
                {
                    CameraData camera = doc.ActiveView.Camera;
                    Vector3d lookDir = camera.LookDir;
                    viewDirection = (-lookDir).GetNormal();
                }

                BoundBlock bndBlock = _objectInfo.SectionBoundsLocal;
                Vector3d diagonal = bndBlock.Diagonal;
                double dSize = diagonal.Length / 2;
                Point3d objectMidPointStart = _objectInfo.StartMidPointLocal;

                bool cutFromEnd = cutting.CutFromEnd;
                double rRotAngleRad = cutting.RotationAngleInRadians;
                bool needRotate = Util.FNE(rRotAngleRad, 0, KmUtil.dTol);
                Matrix3d rotTransform = Matrix3d.Identity;
                // Uses the same turned frame as GetCuttingPlane, about the start midpoint with the
                // axis flipped by cut end, turning the geometry from GetGeometryListCopy.
                if (needRotate)
                {
                    rotTransform = Matrix3d.Rotation(rRotAngleRad, cutFromEnd ? Vector3d.ZAxis : -Vector3d.ZAxis, objectMidPointStart);
                    bndBlock = new BoundBlock();
                    foreach (EntityGeometry geom in _objectInfo.GetGeometryListCopy())
                    {
                        geom.TransformBy(rotTransform);
                        bndBlock.MergeWith(geom.OrthoBndBlock);
                        bndBlock.MakeOrthogonal();
                    }
                }

                double depth1 = cutting.DepthOfCut1;
                double depth2 = cutting.DepthOfCut2;

                Point3d[] bndBlockCorners = bndBlock.Get2dCorners();

                Point3d ptMin = bndBlockCorners[0];
                Point3d ptMax = bndBlockCorners[2];

                // Both depth points are moved onto the axis in X and placed at their depths, at Z
                // = depth from the start or Length - depth from the end, with the corner Y values
                // kept.
                ptMin.X = ptMax.X = objectMidPointStart.X;
                ptMin.Z = cutFromEnd ? (_objectInfo.Length - depth1) : depth1;
                ptMax.Z += cutFromEnd ? (_objectInfo.Length - depth2) : depth2;

                Matrix3d inversedRotTransform = rotTransform.Inverse();
                // The depth-1 marker runs along the axis from the cut-end face, at Z 0 or Length,
                // to the depth-1 point, labelled with the depth rounded to two decimals.
                if (Util.FNE(depth1, 0, KmUtil.dTol))
                {
                    Point3d pt1 = ptMin;
                    pt1.Z = cutFromEnd ? _objectInfo.Length : 0;
                    Point3d pt2 = ptMin;
                    if (needRotate)
                    {
                        pt1 = pt1.TransformBy(inversedRotTransform);
                        pt2 = pt2.TransformBy(inversedRotTransform);
                    }

                    LineSeg3d line = new LineSeg3d(pt1, pt2);
                    line.TransformBy(_objectInfo.Tfm);

                    Color color = (focus == InteractiveGraphicsFocus.DepthOfCut1) ? Color.FromArgb(0, 255, 0) : Color.White;
                    int iSize = (focus == InteractiveGraphicsFocus.DepthOfCut1) ? SIZE_THICK : SIZE;

                    _ig.Show("Depth1Line", new EntityGeometry(line) { Color = color, Weight = iSize });
                    _ig.ShowText("Depth1Distance", Util.ObjectToString(Math.Round(depth1, 2)), pt2.TransformBy(_objectInfo.Tfm), viewDirection);
                }
                else
                {
                    _ig.Hide("Depth1Line");
                    _ig.Hide("Depth1Distance");
                }
                // The depth-2 marker follows the same pattern on the higher-Y side of the section.
                if (Util.FNE(depth2, 0, KmUtil.dTol))
                {
                    Point3d pt1 = ptMax;
                    pt1.Z = cutFromEnd ? _objectInfo.Length : 0;
                    Point3d pt2 = ptMax;
                    if (needRotate)
                    {
                        pt1 = pt1.TransformBy(inversedRotTransform);
                        pt2 = pt2.TransformBy(inversedRotTransform);
                    }

                    LineSeg3d line = new LineSeg3d(pt1, pt2);
                    line.TransformBy(_objectInfo.Tfm);

                    Color color = (focus == InteractiveGraphicsFocus.DepthOfCut2) ? Color.FromArgb(0, 255, 0) : Color.White;
                    int iSize = (focus == InteractiveGraphicsFocus.DepthOfCut2) ? SIZE_THICK : SIZE;

                    _ig.Show("Depth2Line", new EntityGeometry(line) { Color = color, Weight = iSize });
                    _ig.ShowText("Depth2Distance", Util.ObjectToString(Math.Round(depth2, 2)), pt2.TransformBy(_objectInfo.Tfm), viewDirection);
                }
                else
                {
                    _ig.Hide("Depth2Line");
                    _ig.Hide("Depth2Distance");
                }

                // The plane outline is a quad through the two depth points, widened in X by half
                // their distance on each side; with points 40 apart, it reaches 20 to either side
                // of the axis.
                Polyline3d contour = new Polyline3d();
                diagonal = ptMax - ptMin;
                {
                    double dLen = diagonal.Length / 2;
                    contour.Points.Add(new Point3d(ptMin.X - dLen, ptMin.Y, ptMin.Z));
                    contour.Points.Add(new Point3d(ptMin.X + dLen, ptMin.Y, ptMin.Z));
                    contour.Points.Add(new Point3d(ptMax.X + dLen, ptMax.Y, ptMax.Z));
                    contour.Points.Add(new Point3d(ptMax.X - dLen, ptMax.Y, ptMax.Z));
                }
                contour.SetClosed(true);
                if (needRotate)
                {
                    contour.TransformBy(inversedRotTransform);
                }
                contour.TransformBy(_objectInfo.Tfm);

                Hatch hatch = new Hatch(contour, 0, 0, false);
                _ig.Show("CuttingPlaneHatch", new EntityGeometry(hatch) { Color = Color.FromArgb(255, 255, 0), Transparency = 0.8 });
                _ig.Show("CuttingPlaneContour", new EntityGeometry(contour) { Color = Color.FromArgb(255, 255, 0), Weight = 50, Transparency = 0.7 });

                // ptMidDepth lies on the axis halfway between the two depth heights and centres
                // the rotation and tilt marks.
                Point3d ptMidDepth = objectMidPointStart;
                ptMidDepth.Z = ptMin.Z + (ptMax.Z - ptMin.Z) / 2;

                Color color1 = (focus == InteractiveGraphicsFocus.RotationAngle) ? Color.FromArgb(255, 0, 0) : Color.White;
                int iSize1 = (focus == InteractiveGraphicsFocus.RotationAngle) ? SIZE_THICK : SIZE;

                // A full circle of radius half the section diagonal around the axis, plus a
                // reference line from the centre towards +Y.
                CircArc3d arc1 = new CircArc3d(ptMidDepth, Vector3d.ZAxis, dSize);
                arc1.TransformBy(_objectInfo.Tfm);
                _ig.Show("RotationCircle", new EntityGeometry(arc1) { Color = color1, Weight = iSize1 });

                LineSeg3d line1 = new LineSeg3d(ptMidDepth, new Point3d(ptMidDepth.X, ptMidDepth.Y + dSize, ptMidDepth.Z));
                line1.TransformBy(_objectInfo.Tfm);
                _ig.Show("RotationCircleStartLine", new EntityGeometry(line1) { Color = color1, Weight = iSize1 });

                // With a rotation, a second line shows the turned direction, and an arc of half
                // the radius spans from 0 to the angle. Its limits are ordered so that the smaller
                // value is the start, and the label gives the angle in degrees.
                if (needRotate)
                {
                    LineSeg3d line = new LineSeg3d(ptMidDepth, new Point3d(ptMidDepth.X, ptMidDepth.Y + dSize, ptMidDepth.Z));
                    line.TransformBy(inversedRotTransform);
                    line.TransformBy(_objectInfo.Tfm);
                    _ig.Show("RotationCircleEndLine", new EntityGeometry(line) { Color = color1, Weight = iSize1 });

                    double rMinRadians = (rRotAngleRad >= 0) ? 0 : rRotAngleRad;
                    double rMaxRadians = (rRotAngleRad >= 0) ? rRotAngleRad : 0;
                    Vector3d cutVec = cutFromEnd ? Vector3d.ZAxis : -Vector3d.ZAxis;
                    CircArc3d arc = new CircArc3d(ptMidDepth, cutVec, Vector3d.YAxis, dSize / 2, rMinRadians, rMaxRadians);
                    arc.TransformBy(inversedRotTransform);
                    arc.TransformBy(_objectInfo.Tfm);
                    _ig.Show("RotationAngleArc", new EntityGeometry(arc) { Color = color1, Weight = iSize1 });
                    _ig.ShowText("RotationAngleText", Util.ObjectToString(Math.Round(Util.RtoA(rRotAngleRad), 2)), arc.MidPoint, viewDirection);
                }
                else
                {
                    _ig.Hide("RotationCircleEndLine");
                    _ig.Hide("RotationAngleArc");
                    _ig.Hide("RotationAngleText");
                }

                // The tilt mark joins the mid point to the depth-1 point and to a point level with
                // the mid point. An arc whose radius is half that second line's length spans
                // between them, labelled with the angle in degrees.
                double rCutAngleRad = cutting.CutAngleInRadians;
                if (Util.FNE(rCutAngleRad, 0, KmUtil.dTol))
                {
                    Color color = (focus == InteractiveGraphicsFocus.CutAngle) ? Color.FromArgb(255, 127, 0) : Color.White;
                    int iSize = (focus == InteractiveGraphicsFocus.CutAngle) ? SIZE_THICK : SIZE;
                    LineSeg3d cutLine1 = new LineSeg3d(ptMidDepth, ptMin);
                    if (needRotate)
                    {
                        cutLine1.TransformBy(inversedRotTransform);
                    }
                    cutLine1.TransformBy(_objectInfo.Tfm);
                    _ig.Show("CutAngleLine1", new EntityGeometry(cutLine1) { Color = color, Weight = iSize });

                    LineSeg3d cutLine2 = new LineSeg3d(ptMidDepth, new Point3d(ptMin.X, ptMin.Y, ptMidDepth.Z));
                    double dLen = cutLine2.Length / 2;
                    if (needRotate)
                    {
                        cutLine2.TransformBy(inversedRotTransform);
                    }
                    cutLine2.TransformBy(_objectInfo.Tfm);
                    _ig.Show("CutAngleLine2", new EntityGeometry(cutLine2) { Color = color, Weight = iSize });

                    double rMinRadians = (rCutAngleRad >= 0) ? 0 : rCutAngleRad;
                    double rMaxRadians = (rCutAngleRad >= 0) ? rCutAngleRad : 0;
                    Vector3d cutVec = cutFromEnd ? -Vector3d.XAxis : Vector3d.XAxis;
                    CircArc3d arc = new CircArc3d(ptMidDepth, cutVec, -Vector3d.YAxis, dLen, rMinRadians, rMaxRadians);
                    if (needRotate)
                    {
                        arc.TransformBy(inversedRotTransform);
                    }
                    arc.TransformBy(_objectInfo.Tfm);
                    _ig.Show("CutAngleArc", new EntityGeometry(arc) { Color = color, Weight = iSize });

                    _ig.ShowText("CutAngleText", Util.ObjectToString(Math.Round(Util.RtoA(rCutAngleRad), 2)), arc.MidPoint, viewDirection);
                }
                else
                {
                    _ig.Hide("CutAngleLine1");
                    _ig.Hide("CutAngleLine2");
                    _ig.Hide("CutAngleArc");
                    _ig.Hide("CutAngleText");
                }

                // The offset line starts at the mid point and runs along Z away from the cut end
                // by the offset, the same way Cut moves the plane.
                double dOffset = cutting.Offset;
                if (Util.FNE(dOffset, 0, KmUtil.dTol))
                {
                    Color color = (focus == InteractiveGraphicsFocus.Offset) ? Color.FromArgb(0, 0, 255) : Color.White;
                    int iSize = (focus == InteractiveGraphicsFocus.Offset) ? SIZE_THICK : SIZE;
                    Point3d pt1 = ptMidDepth + Vector3d.ZAxis * (cutFromEnd ? -dOffset : dOffset);
                    LineSeg3d line = new LineSeg3d(ptMidDepth, pt1);
                    line.TransformBy(_objectInfo.Tfm);
                    _ig.Show("OffsetLine", new EntityGeometry(line) { Color = color, Weight = iSize });
                    _ig.ShowText("OffsetText", Util.ObjectToString(Math.Round(dOffset, 2)), line.EndPoint, viewDirection);
                }
                else
                {
                    _ig.Hide("OffsetLine");
                    _ig.Hide("OffsetText");
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Clears all items on the first call; the flag makes any later call do nothing.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!_disposed)
                {
                    _ig.Clear();

                    _disposed = true;
                }
            }

            private readonly Km3dUtil.TransientGraphicsEx _ig = new Km3dUtil.TransientGraphicsEx();
            private Km3dCuttingTool _cutting;
            private Km3dUtil.KmObjectInfo _objectInfo;

            private bool _disposed;
        }
    }
}
