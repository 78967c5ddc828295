using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Runtime;
using McKM;
using Pelvira.CustomObjectBase;
using Pelvira.Graphics;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace McKM
{
    public partial class KmObjectInstance : McOverlappedBase, IKmCompoundParametricObject, IKmGenericObjInst, IKmObjectWithSolidBody
    {
        #region KM API
        /// <summary>
        /// Делает clone объекта KmObjectInstance
        /// </summary>
        /// <returns></returns>
        public KmObjectInstance GetCloneKmObjectInstance()
        {
            // Cloning needs both the meta object and the host view, and returns null without
            // either. The steps run in a fixed order: clone the entity, add it to the document,
            // create the project object in the host view's group, bind the meta object to that
            // object, attach the new instance, bind the meta object to the instance, then set the
            // host view. Once the clone is in the document, each later failure erases it before
            // returning null.
            IKmGenericMetaObj metaObj = this.MetaObject;
            KmViewInstance hostViewInst = this.HostViewInst;
            if (metaObj == null || hostViewInst == null)
                return null;
            // If the clone is not an McDbEntity, nothing has been added to the document yet, so
            // there is nothing to erase.
            var objInst = this.DbEntity.Clone() as McDbEntity;
            if (objInst == null)
                return null;

            // The clone must be in the current document before a project object is created for it;
            // if adding fails, the clone is erased.
            bool addToCurrentDocument = objInst.AddToCurrentDocument();

            if (!addToCurrentDocument)
            {
                objInst.Erase();
                return null;
            }
            // The new project object gets the same group as the host view, and the same column
            // flag and type ID as this instance.
            var genObj = KmProject.GetCurrent().CreateObjectInGroup(hostViewInst.HostKmGroup, this.IsColumn, this.ObjTypeID);

            bool bindObj = KmGenericObjects.BindKmObject(metaObj, genObj, false);

            if (!bindObj)
            {
                objInst.Erase();
                return null;
            }

            // The instance behind the cloned entity is attached to the project together with
            // genObj before the meta object is bound to the instance itself.
            var newKmObjInst = objInst.Entity as KmObjectInstance;
            hostViewInst.AttachKmObjInstToProject(genObj, newKmObjInst);

            bool bindObjInst = KmGenericObjects.BindKmObjectInstance(metaObj, newKmObjInst, false);

            if (!bindObjInst)
            {
                objInst.Erase();
                return null;
            }

            // The host view is set last, and the include-in-specification flag is copied from the
            // source, so the clone is listed the same way.
            newKmObjInst.SetHostView(hostViewInst, false);
            newKmObjInst.SetIncludeInSpecification(this.IncludeInSpecification);
            return newKmObjInst;
        }
        #endregion

        #region CreateObject conn methods

        /// <summary>
        /// This is a mode loop for the first insertion point. 1 aligns by axis, 2 offsets by an
        /// object snap point, and 3 uses plain picked points (the start mode). A Command result
        /// means an option was chosen. An Ok result in mode 2 stores the offset and goes back to
        /// mode 3. An Ok result in any other mode ends the loop. Any other result is returned at
        /// once and the command list is left as it is.
        /// </summary>
        private InputResult GetFirstPointFor3dProfile(InputJig jig, string promt)
        {

            // The option list is rebuilt on every pass with the current mode passed to State, so
            // the active mode is the one shown as selected.
            Action<InputJig, int> GetCommand = delegate (InputJig cmdJig, int cmd)
                {
                    var builder = cmdJig.BuildCommand();
                    builder.Reset();
                    builder.State(-1, cmd);
                    builder.Add(1, McKM.Resources.Strings.ByAxis, "A")
                        .Add(2, McKM.Resources.Strings.ByOSnapPoint, "P")
                        .Add(3, McKM.Resources.Strings.ByInputPoints, "N").Complete();
                };

            // These locals survive across passes. Entering mode 2 stores basePnt, start, end and
            // ecs, and a later Ok in mode 2 reads them to compute the offset.
            var basePnt = Point3d.Origin;
            var osnapPnt = Point3d.Origin;
            var start = Point3d.Origin;
            var end = Point3d.Origin;
            var ptEnd = Point3d.Origin;
            Matrix3d ecs = Matrix3d.Identity;
            int iCmdIdx = 3;
            InputResult tmp;
            while (true)
            {
                GetCommand.Invoke(jig, iCmdIdx);
                // The static flag is true only while axis alignment (mode 1) is active, and it is
                // recomputed before every prompt.
                if (iCmdIdx == 1)
                    KMCommands.IsAssocBindAxisOfProfileCommand = true; //выравнивание по оси включено
                else
                    KMCommands.IsAssocBindAxisOfProfileCommand = false;
                // In mode 2 the caller's prompt is replaced by the snap-point prompt; in modes 1
                // and 3 the caller's prompt is used.
                string tmpPromt = promt;
                if (iCmdIdx == 2)
                    tmpPromt = McKM.Resources.Strings.SelectSnapPoint;
                tmp = jig.GetPoint(tmpPromt);

                if (tmp.Result == InputResult.ResultCode.Command)
                {
                    // Leaving mode 2 through an option restores the start and end saved when mode
                    // 2 was entered, and excludes this object from picking again.
                    if (iCmdIdx == 2) //2-ой точки вставки
                    {
                        jig.ExcludeObject(ID);
                        SetStartEnd(start, end);
                        DbEntity.Update();
                    }

                    iCmdIdx = jig.GetCommand().CommandID;
                    if (iCmdIdx == 1)
                    {
                        // Axis mode puts back the stored start and end (Origin unless mode 2
                        // stored a column's ends) and resets the stored offset to
                        // Vector3d.Identity, the value GetOffsetFor3dProfileInPlacement also
                        // returns for "no offset".
                        SetStartEnd(start, end);

                        jig.MouseMove = new EventHandler<InputEventArgs>(OnPlace_1stPoint);
                        m_offsetInPlacement = Vector3d.Identity;
                    }

                    else if (iCmdIdx == 2)
                    {
                        // For a column the current ends are saved so they can be restored when
                        // mode 2 ends. For other profiles both are Origin.
                        start = this.IsColumn ? this.GetStart() : Point3d.Origin;
                        end = this.IsColumn ? this.GetEnd() : Point3d.Origin;
                        if (!this.IsColumn)  //пересчитываем начало из назначенного положения в положение профиля на виде
                        {
                            var mdoc = McDocument.ActiveDocument;
                            // With no active document the loop simply asks again, still in mode 2.
                            if (mdoc == null)
                                continue;
                            var lookDir = mdoc.ActiveView.GetCameraLookDir();
                            Plane3d the2dPlaneOfView = new Plane3d(HostViewInst.DbEntity.BoundingBox.Center, lookDir);
                            Line3d lineWithDirectionOfViewLookAndPassingThroughPickedPnt = new Line3d(tmp.Point, lookDir);
                            // The bool result is not checked, so ptEnd keeps its previous value if
                            // there is no intersection.
                            the2dPlaneOfView.IntersectWith(lineWithDirectionOfViewLookAndPassingThroughPickedPnt, out ptEnd);
                            var ptEnd2 = ptEnd + lookDir * 1.0;

                            SetStartEnd(ptEnd2, ptEnd);
                            DbEntity.Update();

                            basePnt = ptEnd;
                        }
                        else
                        {
                            basePnt = start;
                        }

                        // The ECS is read once when mode 2 is entered. The later offset is
                        // measured in this frame, not in the frame after the snap.
                        GetECS(out ecs);
                        // McObjectId.Null is passed here, whereas ID is excluded again when mode 2
                        // is left.
                        jig.ExcludeObject(McObjectId.Null);
                        jig.MouseMove = delegate (object s, InputEventArgs e)
                        {
                            Matrix3d scs;
                            GetECS(out scs);
                            var pntInscs = e.Point.TransformBy(scs.Inverse());
                            var pntOsnapInScs = osnapPnt.TransformBy(scs.Inverse());
                            var offsetIns = pntOsnapInScs - pntInscs;
                            return;
                        };

                    }
                    else
                    {
                        // Modes 3 and 1 fall back here only for option 3 or any other ID. The
                        // object collapses to a zero-length segment at the picked point, and
                        // OnPlace_1stPoint then places it.
                        SetStartEnd(tmp.Point, tmp.Point);

                        jig.MouseMove = new EventHandler<InputEventArgs>(OnPlace_1stPoint);
                    }
                }

                else if (tmp.Result == InputResult.ResultCode.Normal)
                {
                    // An Ok in mode 2 is the snap point. The offset is snap minus base, both
                    // expressed in the ECS saved on entry. Example: a base at local (0,0,0) and a
                    // snap at local (10,5,0) store (10,5,0). The mode then returns to 3, so the
                    // loop asks again with the caller's prompt.
                    if (iCmdIdx == 2) //2-ой точки вставки
                    {
                        jig.ExcludeObject(ID);

                        // Here Update runs before the ends are restored to start and end, which
                        // are Origin for a non-column profile.
                        if (!this.IsColumn)
                        {
                            DbEntity.Update();
                            SetStartEnd(start, end);
                        }


                        jig.MouseMove = new EventHandler<InputEventArgs>(OnPlace_1stPoint);
                        iCmdIdx = 3;
                        osnapPnt = tmp.Point;
                        var basePntInVcs = basePnt.TransformBy(ecs.Inverse());
                        var osnapPntInVcs = osnapPnt.TransformBy(ecs.Inverse());
                        m_offsetInPlacement = osnapPntInVcs - basePntInVcs;
                    }
                    else
                        break;
                }
                else
                    return tmp;
            }
            // The command list is cleared only when an Ok in mode 1 or 3 ends the loop. Other
            // results return earlier and leave it set.
            jig.SetCommands("");

            return tmp;
        }

        private Vector3d GetOffsetFor3dProfileInPlacement()
        {
            // No offset is applied to non-3D objects or when the stored offset has zero length
            // within KmUtil.Tol.
            if (m_offsetInPlacement.IsZeroLength(KmUtil.Tol) || !this.Is3d)
            {
                return Vector3d.Identity;
            }
            // The stored offset is read as coordinates in the plane's own axes: XY for a column,
            // YZ otherwise. The matrix built from the plane's origin, axes and normal maps them to
            // world directions, and the result is negated. Example: if the plane's axes are Y and
            // Z, an offset (10,5,0) becomes (0,-10,-5).
            Plane3d viewPlane = (this.IsColumn)
                                ? Plane3d.XYPlane
                                : Plane3d.YZPlane;

            Point3d origin = default;
            Vector3d xAxis = default, yAxis = default;
            viewPlane.GetCoordSystem(ref origin, ref xAxis, ref yAxis);
            Matrix3d systemPlaneFrom = Matrix3d.SetCoordinateSystem(origin, xAxis, yAxis, viewPlane.Normal);

            return -m_offsetInPlacement.TransformBy(systemPlaneFrom);
        }

        private bool PlaceNewProfileByPrimitive(KmObjectInstance newObj, Curve3d segment, bool bIsArc)
        {
            // Places one profile on one segment and always returns true. The ECS is read before
            // the new ends are set, so the orientation test compares the old local Z axis with the
            // segment direction.
            newObj.TryModify(true);
            newObj.m__bInPlaceObject = false;
            Matrix3d tfm2;
            newObj.GetECS(out tfm2);
            Vector3d vcsZ = Vector3d.ZAxis.TransformBy(tfm2);
            newObj.SetStartEnd(segment.StartPoint, segment.EndPoint);
            Vector3d vcsXDirection = (segment.EndPoint - segment.StartPoint).GetNormal(KmUtil.Tol);
            // When the old Z is not codirectional with the segment, a new X is chosen as the cross
            // product of the direction and one of its perpendiculars. This makes X perpendicular
            // to the segment.
            if (!vcsZ.IsCodirectionalTo(vcsXDirection, KmUtil.Tol))
            {
                Vector3d vcsY = vcsXDirection.GetPerpendicularVector();
                Vector3d vcsX = vcsXDirection.CrossProduct(vcsY);
                newObj.VectorXInDcs = vcsX;
            }

            if (bIsArc)
            {
                // The ECS is read again after the ends and X axis have changed, so the arc is
                // expressed in the profile's new local frame. Its midpoint's local X and Y become
                // the bend point.
                Matrix3d tfm;
                newObj.GetECS(out tfm);
                var localSegment = segment.TransformBy(tfm.Inverse()) as CircArc3d;
                newObj.SetBendPoint(localSegment.MidPoint.X, localSegment.MidPoint.Y);
            }
            else
            {
                // A bend point of (0,0) is used for straight segments.
                newObj.SetBendPoint(0, 0);
            }

            newObj.DbEntity.Update();

            // Standard item lengths are refreshed after Update, so they see the new ends and bend.
            newObj.UpdateStdItemsLength_ForDimType(true);

            return true;
        }

        private void ChangeBendingDirectionOfProfile(List<KmObjectInstance> newProfiles, Plane3d workPlane, double dAngle)
        {
            // Each profile's coordinate system is read before its entity is transformed. The path
            // is turned by -dAngle about local Z, and the whole entity is then turned by +dAngle
            // about its own Z axis at its origin. The path therefore keeps its place in world
            // space while the profile turns around it. Example: the first call passes -π/2, so the
            // path turns +π/2 locally and the entity turns -π/2.
            Point3d origin = default;
            Vector3d xAxis = default, yAxis = default, zAxis = default;
            foreach (KmObjectInstance profile in newProfiles)
            {
                Matrix3d tfm;
                profile.GetECS(out tfm);
                tfm.GetCoordinateSystem(ref origin, ref xAxis, ref yAxis, ref zAxis);

                // Without a stored extrude path, only a bent profile is changed, that is one where
                // Util.FNE holds for BendingByX or BendingByY against zero. Its generated path is
                // rotated, and the rotated midpoint becomes the new bend point.
                if (profile.m_pathForExtrude_lcs == null)
                {
                    if (Util.FNE(profile.BendingByX, 0) || Util.FNE(profile.BendingByY, 0.0))
                    {
                        var tmp = Matrix3d.Rotation(-dAngle, Vector3d.ZAxis, Point3d.Origin);
                        Polyline3d pl = profile.GetPath4Extrude_lcs(profile.GetLengthOfThisInstance(false));
                        pl = pl.TransformBy(tmp) as Polyline3d;
                        profile.SetBendPoint(pl.MidPoint.X, pl.MidPoint.Y);
                    }
                }

                if (profile.m_pathForExtrude_lcs != null)
                {
                    var tmp = Matrix3d.Rotation(-dAngle, Vector3d.ZAxis, Point3d.Origin);
                    // A stored path is cloned before rotating, so the stored polyline is replaced
                    // rather than changed through TransformBy's result.
                    var pl = profile.m_pathForExtrude_lcs.Clone() as Polyline3d;
                    pl = pl.TransformBy(tmp) as Polyline3d;
                    profile.SetPathForExtrude(pl);
                    profile.DbEntity.Update();
                }
                Matrix3d tmp1 = Matrix3d.Rotation(dAngle, zAxis, origin);
                profile.DbEntity.Transform(tmp1);
                profile.DbEntity.Update();
            }
        }



        private bool CreateBySegments(Polyline3d primitive, out List<KmObjectInstance> newProfiles, bool bFirstProfileWasCreated)
        {
            // Makes one profile per segment. The first segment reuses this instance unless an
            // earlier source already used it; every other segment gets a clone. Example: three
            // segments with bFirstProfileWasCreated false give this, a clone and a clone. A failed
            // clone is skipped, and the method returns false only for a null primitive.
            newProfiles = new List<KmObjectInstance> { };
            if (primitive == null)
                return false;
            for (uint i = 0; i < primitive.Segments.Count; i++)
            {
                // The line is tested first. A segment for which neither accessor returns an object
                // adds no entry to newProfiles.
                LineSeg3d line = primitive.Segments.GetLineSegAt(i);
                CircArc3d arc = primitive.Segments.GetArcSegAt(i);

                KmObjectInstance newObj;
                if (i == 0 && !bFirstProfileWasCreated)
                {
                    newObj = this;
                }
                else
                {
                    newObj = GetCloneKmObjectInstance();
                    if (newObj == null)
                    {
                        continue;
                    }
                }

                if (line != null)
                {
                    if (PlaceNewProfileByPrimitive(newObj, line, false))
                        newProfiles.Add(newObj);
                }
                else if (arc != null)
                {
                    if (PlaceNewProfileByPrimitive(newObj, arc, true))
                        newProfiles.Add(newObj);
                };
            }
            return true;
        }

        /// <summary>
        /// The options are XY, XZ and YZ. Choosing one switches the plane option and asks again. The
        /// picked point is projected along the view normal onto the XY plane. If that projection
        /// fails, for example when the view direction is parallel to XY, the method returns false.
        /// </summary>
        private bool CreateWorkPlane(ref int iCmdIdx, out Plane3d workPlane)
        {
            // pntOnPlane is shared with the mouse-move handler, which updates it during preview.
            // It is computed again from the accepted point below.
            Point3d pntOnPlane = default;
            workPlane = Plane3d.XYPlane;

            // A separate jig is used, so its XY/XZ/YZ options do not replace the caller's option
            // list. iCmdIdx comes in by ref, so the last chosen plane stays selected on the next
            // call.
            var jig = new InputJig() { For3d = true };
            InputJig.CommandBuilder cmb = jig.BuildCommand();
            cmb.Reset();
            cmb.Add(1, "XY", "XY")
                .Add(2, "XZ", "XZ")
                .Add(3, "YZ", "YZ");

            cmb.State(-1, iCmdIdx);
            cmb.Complete();

            var plane4BasePoint = Plane3d.XYPlane;
            jig.MouseMove = delegate (object s, InputEventArgs e)
            {
                var normal = e.ViewPlane.Normal;
                plane4BasePoint.IntersectWith(new Line3d(e.Point, normal), out pntOnPlane);
            };

            InputResult pointResult;
            while (true)
            {
                pointResult = jig.GetPoint(McKM.Resources.Strings.SpecifyBasePointOfPlane);
                if (pointResult.Result != InputResult.ResultCode.Command)
                    break;

                iCmdIdx = jig.GetCommand().CommandID;
                cmb.State(-1, iCmdIdx);
                cmb.Complete();
            }

            if (pointResult.Result != InputResult.ResultCode.Normal)
            {
                return false;
            }                

            var normal_to_plane = Vector3d.ZAxis;
            // The option picks the normal: XY (1) gives Z, XZ (2) gives Y, and YZ (3) gives X.
            if (iCmdIdx == 2)
            {
                normal_to_plane = Vector3d.YAxis;
            }
            else if (iCmdIdx == 3)
            {
                normal_to_plane = Vector3d.XAxis;
            }

            var attachmentNormal = pointResult.ViewPlane.Normal;
            // The picked point is first dropped onto XY along the view normal, and the new plane
            // passes through that point. Example: a pick at (5,3,7) with a view normal along Z
            // gives (5,3,0); choosing XZ then yields the plane y = 3.
            if (!plane4BasePoint.IntersectWith(new Line3d(pointResult.Point, attachmentNormal), out pntOnPlane))
            {
                return false;
            }

            workPlane = new Plane3d(pntOnPlane, normal_to_plane);
            return true;
        }

        /// <summary>
        /// A plane option resets the point count and the stored points and then asks for a new work
        /// plane, falling back to XY. The third accepted point ends input. Any other result aborts
        /// with false.
        /// </summary>
        private bool CreateArcBy3Points(InputJig jig,  out Curve3d arc)
        {
            arc = null;
            // workPlane is filled only by the work-plane option, and it falls back to XY if that
            // input fails.
            Plane3d workPlane = Plane3d.XYPlane;

            InputJig.CommandBuilder cmb = jig.BuildCommand();

            Action<int> refreshCmdBuilder = delegate (int cmd)
            {
                cmb.Reset();
                cmb.State(-1, cmd)
                    .Add(1, McKM.Resources.Strings.NewPlane, "N")
                    .Add(2, McKM.Resources.Strings.CurrentPlane, "С");
                cmb.Complete();
            };

            // The accepted points are kept twice: in pnts for building the arc, and in
            // pline4FirstPnts for the rubber-band preview. Both are reset together when a plane
            // option is chosen.
            McTransientGraphics tg = new McTransientGraphics();
            var nPnt = 0;
            var pline4FirstPnts = new Polyline3d();
            var pnts = new Point3d[3];

            jig.MouseMove = delegate (object s, InputEventArgs e)
            {
                bool bReversePlineByMousePos = false;

                if (nPnt == 0 && pline4FirstPnts.NumberOfVertices > 0)
                {
                    var vec = (e.Point - pline4FirstPnts.StartPoint).GetNormal();
                    var normalPlane12 = (pline4FirstPnts.GetCentroid() - pline4FirstPnts.MidPoint).GetNormal();

                    if (!vec.IsCodirectionalTo(normalPlane12, Tolerance.Global))
                    {
                        bReversePlineByMousePos = true;
                    }
                }


                // The preview is a clone of the accepted points with the cursor point appended, so
                // the stored polyline is never changed by mouse moves. Transient graphics are
                // hidden before each new show, so only one preview is visible.
                var plAll = pline4FirstPnts.Clone() as Polyline3d;
                if (bReversePlineByMousePos)
                {
                    plAll.ReverseCurve();
                    plAll.AddVertexAt(2, e.Point, 0.0, 0.0, 0.0);
                }
                else
                {
                    plAll.AddVertexAt(plAll.NumberOfVertices, e.Point, 0.0, 0.0, 0.0);
                }

                var pltmp2 = (plAll.Clone() as Polyline3d);

                var geom = new PolylineGeometry(pltmp2);
                geom.Visibility = KmUtil.NoGeomVisibility;
                geom.Color = HostViewInst.GeomColor;
                tg.HideAll();
                tg.Show(geom);
                if (bReversePlineByMousePos)
                {
                    plAll.ReverseCurve();
                }

                return;
            };

            // Starting at 1 makes XY the selected plane the first time the work-plane prompt
            // opens.
            int iCmdIdx = 1;
            string sPromt = McKM.Resources.Strings.SpecifyFirstPoint;
            while (true)
            {
                refreshCmdBuilder(0);
                if (nPnt > 0)
                {
                    sPromt = McKM.Resources.Strings.SpecifyNextPoint;
                }
                else
                {
                    sPromt = McKM.Resources.Strings.SpecifyFirstPoint;
                }

                InputResult point0 = jig.GetPoint(sPromt);
                tg.HideAll();
                if (point0.Result == InputResult.ResultCode.Command)
                {
                    nPnt = 0;
                    pnts = new Point3d[3];
                    pline4FirstPnts = new Polyline3d();

                    if (!CreateWorkPlane(ref iCmdIdx, out workPlane))
                    {
                        workPlane = Plane3d.XYPlane;
                    }
                }
                else if (point0.Result == InputResult.ResultCode.Normal)
                {
                    // nPnt is at most 2 at this index, because the loop ends right after the third
                    // point.
                    pnts[nPnt] = point0.Point;
                    pline4FirstPnts.AddVertexAt(nPnt, point0.Point, 0.0, 0.0, 0.0);
                    nPnt++;
                    tg.HideAll();
                    if (nPnt > 2)
                    {
                        break;
                    }
                }
                else
                {
                    return false;
                }
            }
            // The points are used in pick order: first point, a point on the arc, then the end
            // point.
            arc = new CircArc3d(pnts[0], pnts[1], pnts[2]);
            return true;
        }

        private bool CreateProfileByPrimitive()
        {
            // The selection starts in object mode (2). Option 1 builds an arc from three points
            // instead, and that arc becomes the selection.
            var jig = new InputJig() { For3d = true };
            InputJig.CommandBuilder cmb = jig.BuildCommand();
            cmb.Reset();
            cmb.Add(1, McKM.Resources.Strings.ThreePoints, "by3Point").Add(2, McKM.Resources.Strings.ByObject, "byObject");
            cmb.State(-1, 2); //начинаем с выбора объекта объект
            cmb.Complete();

            Curve3d curve = null;
            Polyline3d primitive = null;

            bool selectionFinished = false;
            List<McObjectId> idsProfilePath = null;

            Plane3d workPlane = Plane3d.XYPlane;

            while (selectionFinished == false)
            {
                var selectionResult = jig.SelectObjects(McKM.Resources.Strings.Bend, ref idsProfilePath);

                // Any other option ID falls through to the emptiness check, so selection is asked
                // again until some IDs are returned or input is cancelled.
                if (selectionResult == InputResult.ResultCode.Command)
                {
                    int iCmdIdx = jig.GetCommand().CommandID;
                    switch (iCmdIdx)
                    {
                        case 1: //построение дуги 
                            if (!CreateArcBy3Points( jig, out curve))
                            {
                                // If arc input fails, object selection is shown as active again
                                // and the prompt repeats.
                                cmb.State(-1, 2);
                                cmb.Complete();
                                continue;
                            }

                            // The drawn arc is added to the document as a DbGeometry so it can be
                            // handled like a selected object. Its plane becomes workPlane. When
                            // objects are selected directly, workPlane stays XY.
                            var geometry = new DbGeometry();
                            geometry.Geometry = curve;
                            if (!geometry.DbEntity.AddToCurrentDocument() || !curve.IsPlanar(out workPlane))
                            {
                                continue;
                            }

                            idsProfilePath = new List<McObjectId>() {geometry.ID };
                            break;
                    }
                }
                else if (selectionResult == InputResult.ResultCode.Cancel)
                {
                    return false;
                }
                if (idsProfilePath != null && idsProfilePath.Count > 0)
                {
                    selectionFinished = true;
                }
            }




            List<KmObjectInstance> newProfiles = new List<KmObjectInstance>() { };
            // With several sources, open paths without splines are split into segments without
            // asking.
            bool bMoreThanOneProfile = (idsProfilePath.Count > 1);
            bool bFirstProfileWasCreated = false;
            foreach (var idObjPath in idsProfilePath)
            {
                List<KmObjectInstance> createdParts = null;
                // IDs whose object can no longer be opened, and objects that are not DbGeometry,
                // produce no profile.
                McObject obj = idObjPath.GetObject();
                if (obj == null)
                {
                    continue;
                }
                primitive = null;

                if (obj != null && obj is DbGeometry)
                {
                    curve = (obj as DbGeometry).Geometry.AsCurve();
                    primitive = new Polyline3d(curve);
                }

                // This check runs at the start of each source. Once this instance is in
                // newProfiles, every later source uses clones, while the first profile of the
                // first source is still this instance.
                if (!bFirstProfileWasCreated && newProfiles.Contains(this))
                    bFirstProfileWasCreated = true;

                if (primitive != null)
                {
                    // Closed paths are always split by segments.
                    if ((bMoreThanOneProfile && !primitive.Segments.HasSplines()) || primitive.IsClosed())
                    {
                        CreateBySegments(primitive, out createdParts, bFirstProfileWasCreated); //создание по сегментам дуги
                    }
                    else
                    {
                        // For one open path with several segments the user chooses. Any answer
                        // other than the by-segments option builds a single profile.
                        if (primitive.Segments.Count > 1)
                        {
                            jig.BuildCommand(1, -1)
                                .Add(1, McKM.Resources.Strings.BySegments, "S")
                                .Add(2, McKM.Resources.Strings.OneProfile, "O")
                                .Complete();

                            jig.GetTextInput(McKM.Resources.Strings.PM_CreateCommand);

                            if (jig.GetCommand().CommandID == 1)
                            {
                                CreateBySegments(primitive, out createdParts, bFirstProfileWasCreated);
                            }
                            else
                            {
                                // The "one profile" option bends a single object along the whole
                                // path: this object, or a clone once this one was used for an
                                // earlier source. The X axis is set opposite to the work-plane
                                // normal before the ECS is read, so the path is stored in the
                                // final local frame.
                                KmObjectInstance newObj = bFirstProfileWasCreated ? GetCloneKmObjectInstance() : this;
                                if (newObj == null)
                                {
                                    continue;
                                }
                                newObj.TryModify(true);
                                newObj.m_pathForExtrude_lcs = new Polyline3d(primitive);
                                newObj.SetStartEnd(primitive.StartPoint, primitive.EndPoint);
                                newObj.VectorXInDcs = -workPlane.Normal;
                                Matrix3d tfm;
                                newObj.GetECS(out tfm);
                                newObj.m_pathForExtrude_lcs.TransformBy(tfm.Inverse());

                                createdParts = new List<KmObjectInstance>() { newObj };
                                newObj.UpdateStdItemsLength_ForDimType(true);
                            }
                            McObjectManager.UpdateAll();
                        }
                        else
                        {
                            // A single-segment path uses this instance or a clone, and orients X
                            // the same way PlaceNewProfileByPrimitive does.
                            KmObjectInstance newObj;
                            if (!bFirstProfileWasCreated)
                            {
                                newObj = this;
                            }
                            else
                            {
                                newObj = GetCloneKmObjectInstance();
                                if (newObj == null)
                                {
                                    continue;
                                }
                            }
                            createdParts = new List<KmObjectInstance>() { newObj };

                            newObj.TryModify(true);
                            Matrix3d tfm;
                            newObj.GetECS(out tfm);
                            Vector3d vcsZ = Vector3d.ZAxis.TransformBy(tfm);
                            Vector3d vcsXDirection = (primitive.EndPoint - primitive.StartPoint).GetNormal(KmUtil.Tol);
                            if (!vcsZ.IsCodirectionalTo(vcsXDirection, KmUtil.Tol))
                            {
                                Vector3d vcsY = vcsXDirection.GetPerpendicularVector();
                                Vector3d vcsX = vcsXDirection.CrossProduct(vcsY);
                                newObj.VectorXInDcs = vcsX;
                            }

                            newObj.SetStartEnd(primitive.StartPoint, primitive.EndPoint);

                            // The ECS is read after the new ends are set, so the path is moved
                            // into the profile's final local frame. A spline is kept as the
                            // extrude path, an arc sets the bend point from its local midpoint,
                            // and a line leaves the bend point unchanged.
                            Matrix3d tfm4path;
                            newObj.GetECS(out tfm4path);
                            primitive.TransformBy(tfm4path.Inverse());
                            if (primitive.Segments.HasSplines())
                            {
                                newObj.m_pathForExtrude_lcs = primitive;
                            }
                            else
                            {
                                CircArc3d primitiveArc = primitive.Segments.GetArcSegAt(0);
                                if (primitiveArc != null)
                                {
                                    newObj.SetBendPoint(primitiveArc.MidPoint.X, primitiveArc.MidPoint.Y);
                                }
                            }

                            newObj.UpdateStdItemsLength_ForDimType(true);
                            McObjectManager.UpdateAll();
                        }
                    }
                    if (createdParts != null)
                        newProfiles.AddRange(createdParts);
                }
            }

            if (newProfiles != null)
            {
                // The in-place flag is true only while the ECS is copied into m_tfm and the placed
                // flag is set. Each profile is then made visible, written to the registry and
                // updated.
                foreach (var prof in newProfiles)
                {
                    prof.m__bInPlaceObject = true;
                    Matrix3d tfm;
                    prof.GetECS(out tfm);
                    prof.m_tfm = tfm;
                    prof.SetIsPlaced(true);
                    prof.m__bInPlaceObject = false;
                    prof.m__targetViewInstancesCandidates = null;
                    prof.DbEntity.Visibility = 1;
                    prof.WriteToRegistry();
                    prof.DbEntity.Update();
                }

            }
            else
            {
                newProfiles = new List<KmObjectInstance>() { this };
            }

            // Yes/No answers whether to remove the source objects. The third option flips the
            // bending direction and shows the preview again.
            jig.BuildCommand(1, -1)
            .Add(1, McKM.Resources.Strings.Yes, "Y")
            .Add(2, McKM.Resources.Strings.No, "N")
            .Add(3, McKM.Resources.Strings.ChangeBendingDirection, "C")
            .Complete();

            McTransientGraphics tg = new McTransientGraphics();
            Color oPartColor = HostGroup.AsmColor;
            // The first preview already turns the profiles by -π/2. Each flip negates dAngleBend
            // and then applies it, so the total rotation alternates: -π/2, then -π, then -π/2
            // again.
            double dAngleBend = Math.PI / 2;
            ChangeBendingDirectionOfProfile(newProfiles, workPlane, -dAngleBend);
            int cmd = 0;
            while (true)
            {
                tg.HideAll();
                foreach (var prof in newProfiles)
                {
                    // The preview draws every new profile's geometry in the host group's assembly
                    // color.
                    var profileGeoms = KmGenericObjects.GetKmObjectGeoms(prof, false);
                    foreach (var geom in profileGeoms)
                    {
                        geom.Color = oPartColor;
                        tg.Show(geom);
                    }
                }
                jig.GetTextInput(McKM.Resources.Strings.Rf_RemoveSourceObject);
                tg.HideAll();
                
                cmd = jig.GetCommand().CommandID;
                if (cmd != 3)
                    break;
                dAngleBend = -dAngleBend;
                ChangeBendingDirectionOfProfile(newProfiles, workPlane, dAngleBend);
            }

            // Only Yes erases sources, and only those that are DbGeometry objects; this includes
            // an arc drawn by three points. The method returns true whichever answer was given.
            if (cmd == 1 && idsProfilePath != null)  //удаляем оригинальный примитив
            {
                foreach (var id in idsProfilePath)
                {
                    if (id.GetObjectOfType<DbGeometry>() != null)
                        McObjectManager.Erase(id);
                }
            }
            tg.HideAll();

            return true;
        }

        #endregion

    }
}
