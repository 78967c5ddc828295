/*
 * Holds the commands and helpers for profile instances: the center-of-mass offset used when
 * drawing, splitting, uniting, cut grips, 2D cut fragments, a debug dump and registry defaults.
 * cmSplitProfile collects the cut position through an interactive jig whose mouse-move callback
 * reads a shared CutPointPreviewContext. It then calls SplitProfile, which shortens the original,
 * clones it into a second instance bound to the project, and re-targets nearby 3D joints through
 * ReplaceObjectIds and RemoveProfileFrom3dJoint. cmUniteProfiles stretches one collinear profile
 * over a second one and erases the second. Both editing commands run inside an McUndoPoint and
 * roll it back when any exception reaches their catch block, so a helper's false result becomes a
 * full undo.
 */
using Renlelia.Settings;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Graphics;
using Pelvira.Mc3D;
using Pelvira.Objects;
using Pelvira.Symbols;
using McKM.Resources;
using McKM.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Pelvira.Runtime;

namespace McKM {
    /// <summary>
    /// Drawing instance of project object
    /// </summary>
    public partial class KmObjectInstance : McOverlappedBase,
        I3dQueryable,
        IMcDynamicProperties,
        IKmCompoundParametricObject,
        IKmGenericObjInst,
        IKmObjectWithSolidBody,
        IMcParameterRedefinitions {

        #region New Solid-body profile cut
        /// <summary>
        /// Fills the center-of-mass fields of data. It returns false when the parameters cannot be
        /// read or bounds is null, and true otherwise. The geometric center is the midpoint of the
        /// box, and the mass point is that center shifted by m_vStdPartOriginOffset and then by the
        /// X/Y offsets. Example: a box from (0,0,0) to (100,200,0) with no origin offset and
        /// offsetX 60 gives 50+60=110 against max 100, so the offset flips to -60 and the mass X
        /// becomes -10.
        /// </summary>
        internal bool GetCenterMassOffset(KmDrawInstData data, BoundBlock bounds, KmObject.KmAlignmentType alignType,
            KmObject.KmPresentType presentType, McParametricObject.ViewType viewType, KmObject.KmCompositeSectionType sectionType) {
            // Resets every output first, so an early false return leaves neutral values rather
            // than results from an earlier call.
            data.m_vCenterMassOffset = Vector3d.Identity;
            data.m_rCenterMassOffsetX = data.m_rCenterMassOffsetY = 0;
            data.m_ptGeomCenter = data.m_ptMassCenter = Point3d.Origin;
            // m_bGetCenterMassOk records the parameter lookup result even when the method later
            // returns false because bounds is null.
            data.m_bGetCenterMassOk = GetCenterMassParamers(presentType, sectionType, out data.m_rCenterMassOffsetX,
                out data.m_rCenterMassOffsetY);
            if (!data.m_bGetCenterMassOk)
                return false;
            if (null == bounds)
                return false;
            var pts = bounds.GetMinMaxPoints();
            var ptMin = pts[0];
            var ptMax = pts[1];
            Point3d ptGeomCenter = ptMin + ((ptMax - ptMin) * 0.5);
            data.m_ptGeomCenter = ptGeomCenter;
            // The central-axes point is the box center moved by the standard-part origin offset;
            // both per-axis test points start from it.
            Point3d ptCentralAxes = data.m_ptGeomCenter + data.m_vStdPartOriginOffset;
            Point3d ptMassX = ptCentralAxes + new Vector3d(data.m_rCenterMassOffsetX, 0, 0);
            Point3d ptMassY = ptCentralAxes + new Vector3d(0, data.m_rCenterMassOffsetY, 0);
            // Only a positive offset can be flipped, and only when Util.FGE holds for the shifted
            // coordinate against the box maximum. A negative offset is kept as it is.
            if (Util.FGE(ptMassX.X, ptMax.X) && Util.FGT(data.m_rCenterMassOffsetX, 0))
                data.m_rCenterMassOffsetX = -data.m_rCenterMassOffsetX;
            if (Util.FGE(ptMassY.Y, ptMax.Y) && Util.FGT(data.m_rCenterMassOffsetY, 0))
                data.m_rCenterMassOffsetY = -data.m_rCenterMassOffsetY;
            // Built from the offsets after any flip, so it lies on the side the checks above
            // chose.
            data.m_ptMassCenter = ptCentralAxes + new Vector3d(data.m_rCenterMassOffsetX, data.m_rCenterMassOffsetY, 0);
            // The offset vector is only set for the profile schematic draw type; every other view
            // keeps the reset value.
            if (KmObject.KmSchematicDrawType.kProfile ==
                KmObjectInstance.GetSchematicInstanceDrawType(viewType)) {
                switch (alignType) {
                // Center alignment keeps the full mass-minus-geometric-center shift in both X and
                // Y.
                case KmObject.KmAlignmentType.kCenter: {
                    data.m_vCenterMassOffset = data.m_ptMassCenter - data.m_ptGeomCenter;
                } break;

                case KmObject.KmAlignmentType.kLeftMiddle:
                // Left and right middle alignments zero X, so only the vertical shift is applied.
                case KmObject.KmAlignmentType.kRightMiddle: {
                    data.m_vCenterMassOffset = data.m_ptMassCenter - data.m_ptGeomCenter;
                    data.m_vCenterMassOffset.X = 0;
                } break;

                case KmObject.KmAlignmentType.kTopMiddle:
                // Top and bottom middle alignments zero Y, so only the horizontal shift is
                // applied.
                case KmObject.KmAlignmentType.kBottomMiddle: {
                    data.m_vCenterMassOffset = data.m_ptMassCenter - data.m_ptGeomCenter;
                    data.m_vCenterMassOffset.Y = 0;
                } break;

                // Other alignments leave the vector at its reset value, yet the method still
                // reports success.
                default: break;
                }
            }
            return true;
        }


        /// <summary>
        /// Splits one 3D profile in two. It works on the current selection, or prompts for a
        /// profile when nothing is selected, and requires exactly one instance with a host group.
        /// </summary>
        [CommandMethod("cmSplitProfile")]
        public static void cmd_cmSplitProfile() {
            // Shared state between this command and the OnCutPointInput mouse-move callback; every
            // field the callback may read is set before the jig starts.
            CutPointPreviewContext v = new CutPointPreviewContext();

            List<McObjectId> objIdSet = McObjectManager.SelectionSet.CurrentSelection;
            if (objIdSet == null || objIdSet.Count == 0) {
                var objId = McObjectManager.SelectObject(Strings.SelectProfiles, KmObjectInstance.TypeID);
                if (!objId.IsNull) {
                    if (objIdSet == null)
                        objIdSet = new List<McObjectId>();
                    objIdSet.Add(objId);
                }
            }

            // A preselection of more than one object aborts instead of prompting.
            if (objIdSet == null || objIdSet.Count != 1) {
                return;
            }

            v.objInst = objIdSet.First().GetObjectOfType<KmObjectInstance>();
            if (v.objInst == null || v.objInst.HostGroup == null)
                return;
            if (!v.objInst.Is3d)
                return;

            v.objInst.GetECS(out v.objTfm);
            KmDrawInstData drawInstData;
            // Top-view 2D geometry serves only as preview; each piece is moved into drawing space
            // by the instance ECS in the loop below.
            v.geoms = v.objInst.MakeInstance2DGeometry(
                v.objInst.PresentType,
                McParametricObject.ViewType.Top,
                v.objInst.SectionType, false, out drawInstData);
            if (v.geoms == null)
                return;

            v.startPnt_dcs = v.objInst.GetStart();
            v.endPnt_dcs = v.objInst.GetEnd();
            v.resPnt = v.startPnt_dcs;
            
            // Preview pieces get the host group's assembly color and weight 10.
            Color profColor = v.objInst.HostGroup.AsmColor;
            foreach (EntityGeometry g in v.geoms) {
                g.Weight = 10;
                g.Color = profColor;
                g.TransformBy(v.objTfm);
            }

            // The jig starts in point mode, with the cut measured according to option 1.
            v.bSpecifyLength = false;
            v.iWhere2CutFrom = 1;
            // The extrusion path covers the full length in local coordinates and is moved by the
            // ECS, so preview and picked points share one space.
            v.objAxis = v.objInst.GetPath4Extrude_lcs(v.objInst.GetLengthOfThisInstance(false));
            v.objAxis = v.objAxis.TransformBy(v.objTfm) as Curve3d;
            v.TG = new McTransientGraphics();
            // The profile counts as bent when either bending value differs from zero.
            v.bIsBendProfile = !KmUtil.Equ(v.objInst.BendingByX, 0d) || !KmUtil.Equ(v.objInst.BendingByY, 0d);
            v.prevRotateTfm = Matrix3d.Identity;


            // Every change made by the split sits inside this undo point; the catch block undoes
            // all of it.
            using (McUndoPoint undoPoint = new McUndoPoint()) {
                undoPoint.Start();
                try {

                    v.dLen = 0d;
                    InputJig jig = new InputJig();
                    jig.ExcludeObject(v.objInst.ID);
                    jig.For3d = true;
                    jig.MouseMove = v.OnCutPointInput;
                    InputResult res = null;

                    // commandId picks which keyword the next prompt offers as its default.
                    int commandId = 1;
                    bool bCutCenter = false;
                    // The loop re-prompts after each keyword. It ends on a picked point or
                    // distance, on Center, or on any other result in point mode.
                    while (true) {
                        // Length mode offers only the Center keyword; point mode offers Center and
                        // Length.
                        if(v.bSpecifyLength)
                            jig.BuildCommand(v.iWhere2CutFrom, v.iWhere2CutFrom).Add(3, Strings.CutCenter, "Center").Complete();
                        else
                            jig.BuildCommand(commandId, commandId).Add(3, Strings.CutCenter, "Center").Add(4, Strings.SpecifyLength, "Length").Complete();

                        string msg = null;
                        if (v.bSpecifyLength) {
                            msg = Strings.SpecifyLength;
                            res = jig.GetDistance(msg);
                        }
                        else {
                            msg = Strings.SpecifyCutLocation;
                            res = jig.GetPoint(msg);
                        }

                        // Keywords 1 and 2 choose the end to measure from, 3 cuts at mid-length
                        // and leaves the loop, and any other id switches to length mode.
                        if (res.Result == InputResult.ResultCode.Command) {
                            var cmd = jig.GetCommand();

                            if (cmd.CommandID == 1) {
                                v.iWhere2CutFrom = cmd.CommandID;
                            }
                            else if (cmd.CommandID == 2) {
                                v.iWhere2CutFrom = cmd.CommandID;
                            }
                            else if (cmd.CommandID == 3) {
                                // Center uses half the full length, for example 3000 for a
                                // 6000-long profile.
                                v.dLen = v.objInst.GetLengthOfThisInstance(false) / 2;
                                bCutCenter = true;
                                break;
                            }
                            else {
                                v.bSpecifyLength = true;
                            }

                            commandId = cmd.CommandID;
                        }
                        else if (v.bSpecifyLength) {
                            // Cancel while typing a length returns to point mode with the chosen
                            // end as default instead of ending the command.
                            if (res.Result == InputResult.ResultCode.Cancel) {
                                v.bSpecifyLength = false;
                                commandId = v.iWhere2CutFrom;
                                continue;
                            }
                            else {
                                break;
                            }
                        }
                        else
                            break;
                    }

                    // Anything other than a Normal result, unless Center was chosen, is thrown so
                    // the catch block undoes.
                    if (!bCutCenter && InputResult.ResultCode.Normal != res.Result && InputResult.ResultCode.Normal != res.Result) {
                        throw new OperationCanceledException();
                    }
                    v.TG.HideAll();

                    // A positive value from the prompt replaces dLen; otherwise dLen keeps the
                    // Center value or its initial 0.
                    if (res.Value > 0)
                        v.dLen = res.Value;

                    // Option 1 passes true, so the original keeps the first dLen of its path and
                    // the clone takes the rest.
                    bool bSecondPartIsMain = v.iWhere2CutFrom == 1;
                    if (!SplitProfile(v.objInst, v.dLen, bSecondPartIsMain)) {
                        throw new OperationCanceledException();
                    }
                }
                catch {
                    // Hides the preview and rolls back every change, including a partly completed
                    // split.
                    v.TG.HideAll();
                    undoPoint.Undo();
                    return;
                }

                // Commits the undo point only after the split succeeded.
                undoPoint.Stop();
            }
        }

        /// <summary>
        /// Cuts objInst at length dLen along its axis. With bStart true the original keeps start to
        /// cut; with false it keeps the last dLen up to its end. A clone takes the remaining part.
        /// Example: length 6000 and dLen 2000 give 0–2000 plus 2000–6000 when true, and 4000–6000
        /// plus 0–4000 when false.
        /// </summary>
        private static bool SplitProfile(KmObjectInstance objInst, double dLen, bool bStart) {
            if (objInst == null)
                return false;

            // The original end points are read before any change, because both branches and the
            // clone placement use them.
            Point3d startPnt_dcs0 = objInst.GetStart();
            Point3d endPnt_dcs0 = objInst.GetEnd();
            Vector3d normal_dcs0 = endPnt_dcs0 - startPnt_dcs0;
            normal_dcs0 = normal_dcs0.GetNormal();
            // Length left for the second part, e.g. 6000 - 2000 = 4000.
            double dLenRest = objInst.GetLengthOfThisInstance(false) - dLen;

            // Split axis
            Polyline3d objAxis_lcs = objInst.GetPath4Extrude_lcs(objInst.GetLengthOfThisInstance(false));
            Point3d originPoint_lcs = Point3d.Origin;
            Curve3d leftAxis, rightAxis;
            // The local path is split at arc length dLen from parameter 0; its left piece becomes
            // the original's new extrusion path.
            double param2Cut = objAxis_lcs.ParamAtLength(0.0, dLen);
            objAxis_lcs.GetSplitCurves(param2Cut, out leftAxis, out rightAxis);

            // The same split in drawing coordinates gives the real cut point and the clone's path,
            // following the curve on bent profiles.
            Polyline3d objAxis_dcs = objInst.GetPath4Extrude_dcs(0);
            param2Cut = objAxis_dcs.ParamAtLength(0.0, dLen);
            Curve3d leftAxis_dcs, rightAxis_dcs;
            objAxis_dcs.GetSplitCurves(param2Cut, out leftAxis_dcs, out rightAxis_dcs);

            // Create axis start and end points
            Point3d ptStart;
            if (bStart) {
                // On a bent axis the cut point is the end of the left curve piece, not a point on
                // the straight start-to-end line.
                ptStart = leftAxis_dcs.EndPoint;

                // For columns the top level is also set to the cut length.
                if (objInst.IsColumn) {
                    object prevValue = null;
                    objInst.SetPropertyValue("TopLevel", dLen, ref prevValue);
                }
                
                Matrix3d ecsBefore;
                objInst.GetECS(out ecsBefore);
                Point3d oldOrigin = default;
                Vector3d oldX = default, oldY = default, oldZ = default;
                ecsBefore.GetCoordinateSystem(ref oldOrigin, ref oldX, ref oldY, ref oldZ);
                Vector3d normNew = ptStart - startPnt_dcs0;
                // Rotates the entity about its ECS Y axis through the ECS origin, turning its Z
                // axis toward the chord from start to cut point, which differs from the old axis
                // on curved paths.
                Matrix3d tfm = Matrix3d.Rotation(oldZ.GetAngleTo(normNew, oldY), oldY, oldOrigin);
                objInst.DbEntity.Transform(tfm);

                objInst.SetStartEnd(startPnt_dcs0, ptStart, true, true);

                originPoint_lcs = ptStart;
                var polyline = leftAxis as Polyline3d;
                // When the kept piece contains arcs, it is rotated about the first arc's normal so
                // that arc's chord lies along Z before it becomes the path.
                if (polyline.Segments.HasBulges()) {
                    var arc = polyline.Segments.GetArcSegAt(0);
                    var normArc = arc.EndPoint - arc.StartPoint;
                    tfm = Matrix3d.Rotation(normArc.GetAngleTo(Vector3d.ZAxis, arc.Normal), arc.Normal, arc.StartPoint);
                    polyline = polyline.TransformBy(tfm) as Polyline3d;
                }
                objInst.SetPathForExtrude(polyline);
            }
            else {
                // This branch cuts along the straight start-to-end direction: the new start lies
                // dLen back from the unchanged end.
                ptStart = endPnt_dcs0 - (normal_dcs0 * dLen);
                objInst.SetStartEnd(ptStart, endPnt_dcs0, true, true);
                originPoint_lcs = ptStart;
            }

            // Make and set new instance
            McDbEntity clone = objInst.GetDbEntity().Clone() as McDbEntity;
            if (clone == null)
                return false;
            // The clone copies the already shortened original, so in the bStart case it must be
            // rotated and moved onto the second part below.
            KmObjectInstance newInst = clone.Entity as KmObjectInstance;
            if (null == newInst)
                return false;
            // The clone enters the current document before project binding; a missing document id
            // returns false, and the caller then undoes.
            newInst.GetDbEntity().AddToCurrentDocument();
            var docId = newInst.GetDbEntity().DocumentID;
            if (docId.IsNull)
                return false;

            KmProject prj = objInst.KmProj;

            KmMetaObject meta = objInst.MetaObject;
            KmObject kmObj = objInst.KmObj;
            KmGroup grp = objInst.HostGroup;
            KmViewInstance viewInst = objInst.HostViewInst;
            // The clone gets its own copy of the project object in the same group, bound to the
            // same meta object and attached to the same view.
            IKmGenericObj clonedGenericObj = prj.CopyKmGenericObject(kmObj, grp);
            KmGenericObjects.BindKmObject(meta, clonedGenericObj);
            viewInst.AttachKmObjInstToProject(clonedGenericObj, newInst);
            newInst.SetHostView(viewInst, false);
            newInst.SetIncludeInSpecification(objInst.IncludeInSpecification);

            // Set new cut points
            Vector3d normAxis, normAxisLeft;
            if (bStart) {
                // First rotation is about -Y through the left piece's start, by the angle between
                // the left chord and the chord from left start to right end.
                normAxis = leftAxis_dcs.EndPoint - leftAxis_dcs.StartPoint;
                normAxisLeft = rightAxis_dcs.EndPoint - leftAxis_dcs.StartPoint;

                Matrix3d ecs;
                newInst.GetECS(out ecs);
                Point3d originPoint = default;
                Vector3d x = default, y = default, z = default;
                ecs.GetCoordinateSystem(ref originPoint, ref x, ref y, ref z);
                var rotTfm = Matrix3d.Rotation(normAxis.GetAngleTo(normAxisLeft, -y), -y, leftAxis_dcs.StartPoint);
                newInst.DbEntity.Transform(rotTfm);

                // After the split the original's start equals the old start, so this displacement
                // moves the clone's start onto the cut point.
                var ptNew = objInst.GetStart();
                var moveTfm = Matrix3d.Displacement(originPoint_lcs - ptNew);
                newInst.DbEntity.Transform(moveTfm);

                newInst.GetECS(out ecs);
                ecs.GetCoordinateSystem(ref originPoint, ref x, ref y, ref z);
                // Second rotation turns the clone's Z axis onto the right piece's chord about its
                // own Y axis.
                normAxisLeft = rightAxis_dcs.EndPoint - rightAxis_dcs.StartPoint;
                rotTfm = Matrix3d.Rotation(z.GetAngleTo(normAxisLeft, y), y, originPoint);
                newInst.DbEntity.Transform(rotTfm);

                var ptEnd = rightAxis_dcs.EndPoint;
                if (!newInst.SetStartEnd(originPoint_lcs, ptEnd, true, true))
                    return false;
                // The right piece is taken into the frame of the ECS read before the last
                // rotation, then straightened the same way as the original's path.
                var transformAxis = rightAxis_dcs.TransformBy(ecs.Inverse()) as Polyline3d;
                if (transformAxis.Segments.HasBulges()) {
                    var arc = transformAxis.Segments.GetArcSegAt(0);
                    normAxisLeft = arc.EndPoint - arc.StartPoint;
                    rotTfm = Matrix3d.Rotation(normAxisLeft.GetAngleTo(Vector3d.ZAxis, arc.Normal), arc.Normal, arc.StartPoint);
                    transformAxis = transformAxis.TransformBy(rotTfm) as Polyline3d;
                }
                newInst.SetPathForExtrude(transformAxis);
            }
            else {
                // The clone ends at the cut point and starts dLenRest before it along the original
                // direction, e.g. 4000 - 4000 = 0.
                var ptEnd = originPoint_lcs;
                var ptStart_new = ptEnd - (normal_dcs0 * dLenRest);
                if (!newInst.SetStartEnd(ptStart_new, ptEnd, true, true))
                    return false;
            }

            /// Now move and rotate IntegratedCutting joints
            Dictionary<McObjectId, McObjectId> ids2Replace = new Dictionary<McObjectId, McObjectId>();
            // Maps the original id to the clone id, so rewritten joints refer to the clone instead
            // of the original.
            ids2Replace.Add(objInst.ID, newInst.ID);

            // New cutting parts bounds
            Matrix3d ecsOld;
            // Both boxes are moved into drawing space so they can be compared with the joint
            // bounds.
            objInst.GetECS(out ecsOld);
            var boundsOld = objInst.DbEntity.BoundingBox;
            boundsOld = boundsOld.TransformBy(ecsOld);

            Matrix3d ecsNew;
            newInst.GetECS(out ecsNew);
            // Each box is built from its own member's BoundingBox and ECS, so each box sits where
            // one of the two members now lies.
            var boundsNew = newInst.DbEntity.BoundingBox;
            boundsNew = boundsNew.TransformBy(ecsNew);

            // Joints overlapping both boxes go to the old list and lose the original; joints
            // overlapping only the new box are rewritten to the clone; all others stay unchanged.
            var allObj = KmJoint3dInstance.GetJointIds(objInst);
            List<McObjectId> jointsIds2ChangeNew = new List<McObjectId>();
            List<McObjectId> jointsIds2ChangeOld = new List<McObjectId>();
            foreach (var item in allObj) {
                var inst = item.GetObjectOfType<KmJoint3dInstance>();
                if (inst != null) {
                    var curBounds = KmUtil.GetOrthoBounds(inst.DbEntity.Explode(), false);
                    var bOldIntersect = !boundsOld.IsDisjoint(curBounds);
                    var bNewIntersect = !boundsNew.IsDisjoint(curBounds);
                    if (bOldIntersect && bNewIntersect) {
                        jointsIds2ChangeOld.Add(item);
                        continue;
                    }
                    if (bNewIntersect) {
                        jointsIds2ChangeNew.Add(item);
                        continue;
                    }
                }
            }
            List<McObjectId> keysIds = ids2Replace.Keys.ToList();
            List<McObjectId> allObjs = new List<McObjectId>();
            foreach (var jointId in jointsIds2ChangeNew) {
                var inst = jointId.GetObjectOfType<KmJoint3dInstance>();
                if (inst != null) {
                    allObjs.Add(jointId);

                    // Gathers each such joint plus its non-IntegratedCutting component objects,
                    // skipping the original itself, so their stored ids can be rewritten together.
                    inst.ComponentTree.Enumerate((IKmJoint3dComponent c, int level) => {
                        if (c.ComponentClass != KmJoint3dComponentClass.IntegratedCutting) {
                            var objId = c.ObjectId;
                            if (!keysIds.Contains(objId)) {
                                allObjs.Add(c.ObjectId);
                            }
                        }
                        return true;
                    });
                    // Called on the joint before its data is rewritten below.
                    inst.TryModify();
                }
            }

            // Any failure returns false, which the calling command turns into an undo.
            if (!KmObjectInstance.ReplaceObjectIds(ids2Replace, allObjs))
                return false;

            // Joints touching both parts keep the clone and drop the original.
            if (!objInst.RemoveProfileFrom3dJoint(jointsIds2ChangeOld))
                return false;

            return true;
        }

        // Shpuld be called inside undo transaction
        public bool RemoveProfileFrom3dJoint(List<McObjectId> jointIds) {
            // A null list fails; an empty list succeeds without changes.
            if (jointIds == null)
                return false;

            foreach (var id in jointIds) {
                var joint = id.GetObjectOfType<KmJoint3dInstance>();
                if (joint != null) {
                    // Ids that do not resolve to a joint are skipped.
                    joint.RemoveObjectComponent(this.ID);
                }
            }
            return true;
        }

        /// <summary>
        /// Writes every entity in objs into one stream, swaps ids there, then reads the entities
        /// back in the same order. The read pass consumes the stream in sequence, so the two loops
        /// must visit the same entities. A read failure stops at that entity while earlier ones
        /// already hold the new data.
        /// </summary>
        public static bool ReplaceObjectIds(Dictionary<McObjectId, McObjectId> ids4Replace, List<McObjectId> objs) {
            // Returns false on a null or empty map or a null list.
            if (ids4Replace == null || ids4Replace.Count < 1 || objs == null)
                return false;

            McStream stream = new McStream();
            foreach (McObjectId id in objs) {
                var ent = id.GetObjectOfType<McDbEntity>();
                if (ent != null && ent.write(stream).IsFailure())
                    return false;
            }

            stream.ReplaceIDs(ids4Replace);
            // Rewinds the stream, since reading must start at the first written entity.
            stream.SeekStart();

            foreach (McObjectId id in objs) {
                var ent = id.GetObjectOfType<McDbEntity>();
                if (ent != null && ent.read(stream).IsFailure())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Joins two profiles. It needs two different ids, equal DimTypeID and CorrRotAng, and both
        /// ends of the second on the line through the first's ends within KmUtil.Tol.
        /// </summary>
        [CommandMethod("cmUniteProfiles")]
        public static void cmd_cmUniteProfiles() {
            McObjectId firstId = McObjectManager.SelectObject(Strings.SelectFirstProfile, KmObjectInstance.TypeID);
            McObjectId secondId = McObjectManager.SelectObject(Strings.SelectSecondProfile, KmObjectInstance.TypeID);
            if (firstId == secondId)
                return;

            var firstInst = firstId.GetObjectOfType<KmObjectInstance>();
            var secondInst = secondId.GetObjectOfType<KmObjectInstance>();
            if (firstInst == null || secondInst == null)
                return;
            if (!firstInst.DimTypeID.Equals(secondInst.DimTypeID))
                return;
            if (firstInst.CorrRotAng != secondInst.CorrRotAng)
                return;

            Point3d start1 = firstInst.GetStart();
            Point3d end1 = firstInst.GetEnd();
            Point3d start2 = secondInst.GetStart();
            Point3d end2 = secondInst.GetEnd();
            Line3d axis = new Line3d(start1, end1);
            if (!axis.IsOn(start2, KmUtil.Tol) || !axis.IsOn(end2, KmUtil.Tol))
                return;

            using (McUndoPoint undoPoint = new McUndoPoint()) {
                undoPoint.Start();
                try {
                    double dStartStart = start1.DistanceTo(start2);
                    double dStartEnd = start1.DistanceTo(end2);
                    double dEndStart = end1.DistanceTo(start2);
                    double dEndEnd = end1.DistanceTo(end2);
                    // The farthest pair of end points decides the result. Example: first 0–1000
                    // and second 1500–3000 on X give 1500, 3000, 500 and 2000, so start-to-end
                    // wins and the first becomes 0–3000. Without a strictly largest distance, no
                    // end moves.
                    if (dStartStart > dStartEnd && dStartStart > dEndStart && dStartStart > dEndEnd) {
                        firstInst.SetEnd(start2, true, true);
                    }
                    else if (dStartEnd > dStartStart && dStartEnd > dEndStart && dStartEnd > dEndEnd) {
                        firstInst.SetEnd(end2, true, true);
                    }
                    else if (dEndStart > dStartStart && dEndStart > dStartEnd && dEndStart > dEndEnd) {
                        firstInst.SetStart(start2, true, true);
                    }
                    else if (dEndEnd > dStartStart && dEndEnd > dStartEnd && dEndEnd > dEndStart) {
                        firstInst.SetStart(end2, true, true);
                    }

                    // The second profile is erased even when no end moved.
                    secondInst.DbEntity.Erase();
                    var jointIds = KmJoint3dInstance.GetJointIds(firstInst);
                    // The first profile is then removed from every joint that referenced it.
                    firstInst.RemoveProfileFrom3dJoint(jointIds);
                }
                catch {
                    // Any exception rolls back both the extension and the erase.
                    undoPoint.Undo();
                    return;
                }

                undoPoint.Stop();
            }
        }
        #endregion
        

        /// <summary>
        /// Same dump without a tag header.
        /// </summary>
        internal void DebugPrintState() {
            DebugPrintState(null);
        }

        /// <summary>
        /// Writes id, types, view side, drawing-space ends and their distance, ECS, scales and the
        /// bounding box to debug output. Each box direction appears as a unit vector with its
        /// length, and the tag header only when sTag is not null.
        /// </summary>
        internal void DebugPrintState(string sTag) {
            Matrix3d ecs;
            GetECS(out ecs);

            BoundBlock bb = DbEntity.BoundingBox;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (sTag != null) {
                sb.AppendFormat("-----[{0}]-----", sTag);
                sb.AppendLine();
            }
            sb.AppendFormat("ID = {0}", ID);
            sb.AppendLine();
            sb.AppendFormat("SectionType = {0}", SectionType);
            sb.AppendLine();
            sb.AppendFormat("PresentType = {0}", PresentType);
            sb.AppendLine();
            sb.AppendFormat("ViewSide = {0}", ViewSide);
            sb.AppendLine();
            sb.AppendFormat("m_Start_dcs = {0}", m_Start_dcs);
            sb.AppendLine();
            sb.AppendFormat("m_End_dcs   = {0}", m_End_dcs);
            sb.AppendLine();
            sb.AppendFormat("Start to End distance = {0}", m_Start_dcs.DistanceTo(m_End_dcs));
            sb.AppendLine();
            sb.AppendFormat("ECS = {0}", ecs.ToString());
            sb.AppendLine();
            sb.AppendFormat("Scale = {0}; DScale = {1}", DbEntity.Scale, DbEntity.DScale);
            sb.AppendLine();
            sb.AppendFormat("Bounds: base = {0}", bb.BasePoint);
            sb.AppendLine();
            sb.AppendFormat("Bounds: Direction1 = {0}; Length = {1}", bb.Direction1.GetNormal(), bb.Direction1.Length);
            sb.AppendLine();
            sb.AppendFormat("Bounds: Direction2 = {0}; Length = {1}", bb.Direction2.GetNormal(), bb.Direction2.Length);
            sb.AppendLine();
            sb.AppendFormat("Bounds: Direction3 = {0}; Length = {1}", bb.Direction3.GetNormal(), bb.Direction3.Length);
            sb.AppendLine();
            sb.AppendLine("----------");

            McContext.DebugOutputMessage(sb.ToString());
        }

        /// <summary>
        /// Toggles cut grips on a single selected instance; with any other selection the command
        /// does nothing and shows no prompt.
        /// </summary>
        [CommandMethod("cmShowCutGrips")]
        public static void cmd_cmShowCutGrips() {
            if (!KmMain.IsKmLicensed(true)) {
                return;
            }

            KmObjectInstance currObjInst = null;
            List<McObjectId> objIdSet = McObjectManager.SelectionSet.CurrentSelection;
            if (objIdSet != null && objIdSet.Count == 1) {
                currObjInst = objIdSet[0].GetObjectOfType<KmObjectInstance>();
            }

            if (currObjInst != null) {
                currObjInst.IsShowCutGrips = !currObjInst.IsShowCutGrips;
            }
        }

        /// <summary>
        /// Uses a single selected instance or prompts for one, and adds a 2D cut fragment only to
        /// instances that are not 3D.
        /// </summary>
        [CommandMethod("cmCreateCutingFragment")]
        public static void cmd_cmCreateCutingFragment() {
            if (!KmMain.IsKmLicensed(true)) {
                return;
            }

            KmObjectInstance currObjInst = null;
            var objSet = McObjectManager.SelectionSet.CurrentSelection;
            if (objSet != null && objSet.Count == 1) {
                foreach (McObjectId objId in objSet) {
                    currObjInst = objId.GetObjectOfType<KmObjectInstance>();
                }
            }
            
            if (currObjInst == null) {
                var objId = McObjectManager.SelectObject(Strings.SelectProfileToCutFrag, KmUtil.KmObjectInstanceClassTypeID);
                currObjInst = objId.GetObjectOfType<KmObjectInstance>();
            }

            if (currObjInst != null && !currObjInst.Is3d) {

                // Its return value is not used; the call comes before the fragment is built from
                // this instance.
                currObjInst.GetCutGeom(null);

                ObjInsCutterFragment fragment = new ObjInsCutterFragment();
                // The fragment joins the list only when creation succeeds; the instance is
                // prepared for modification first and updated afterwards.
                if (fragment.CreateCutFragment(currObjInst)) {
                    currObjInst.TryModify();
                    currObjInst.m_2DCuttingFragments.Add(fragment);
                    currObjInst.DbEntity.Update();
                }
                return;
            }
        }

        /// <summary>
        /// Names of the properties stored as defaults; columns add the bottom and top levels.
        /// WriteToRegistry reads this same list.
        /// </summary>
        public List<string> GetPropertyNamesFromRegistry() {
            List<string> propertyNames = new List<string>() {
                "prtSectionType",
                "prtmat",
                "objInsAlignType",
                "prtSchemaTurnAngle",
                "hClrnc",
                "vClrnc",
                "objInsViewSide",
                "prtMainCentralAxes",
                "showHatch",
                "objInsPresentType",
                "objInsMarkNoteType",
                "objInsMarkContentType",
                "objType",
                "IncludeInCalc",
                "UniqBoE",
                "isTotalLen",
                "prtdsgn",
                "prtnumber",
                "bend_X",
                "bend_Y"
            };
            if (IsColumn) {
                propertyNames.Add("BtmLevel");
                propertyNames.Add("TopLevel");
            }
            return propertyNames;
        }

        /// <summary>
        /// Gives a default as text. A null or empty name returns false, and so does objType without
        /// a project. Unknown names return true with an empty string, just like a handled one.
        /// </summary>
        public bool GetDefaultPropertyValue(string strPropName, out string strDefPropValue) {
            strDefPropValue = string.Empty;

            if (string.IsNullOrEmpty(strPropName))
                return false;

            switch (strPropName) {
            case "prtmat": {
                    // Picks one of two fixed names by IsColumn from the current standard's
                    // material list; if it is absent, FirstOrDefault yields null.
                    strDefPropValue = MaterialStore.MaterialListForCurrentStandard.FirstOrDefault(x => x == (IsColumn ? "С245" : "С255"));
                }
                break;

            case "objInsAlignType": {
                    strDefPropValue = KmObject.AlignTypeToString(KmObject.KmAlignmentType.kCenter);
                }
                break;

            case "hClrnc":
            case "vClrnc":
            case "bend_X":
            case "bend_Y":
            case "prtSchemaTurnAngle":
            case "BtmLevel": {
                    strDefPropValue = "0";
                }
                break;

            case "objInsViewSide": {
                    // Columns default to the Top view, every other profile to Right.
                    strDefPropValue = KmObject.ParametricViewTypeToString(McParametricObject.ViewType.Top);
                    if (!IsColumn)
                        strDefPropValue = KmObject.ParametricViewTypeToString(McParametricObject.ViewType.Right);
                }
                break;

            case "prtMainCentralAxes":
            case "showHatch": {
                    strDefPropValue = bool.FalseString;
                }
                break;

            case "TopLevel": {
                    strDefPropValue = "3000";
                }
                break;

            case "objInsPresentType": {
                    strDefPropValue = KmObject.PresentTypeToString(KmObject.KmPresentType.kExact);
                }
                break;

            case "objInsMarkNoteType": {
                    strDefPropValue = KmObject.MarkNoteTypeToString(KmObject.KmMarkNoteType.kPositionNote);
                }
                break;

            case "objInsMarkContentType": {
                    strDefPropValue = KmObject.MarkContentTypeToString(KmObject.KmMarkContentType.kPosition);
                }
                break;

            case "objType": {
                    KmProject prj = this.KmProj;
                    if (prj == null)
                        return false;

                    // The type id depends on IsColumn, and the project turns it into a localized
                    // name.
                    string sTypeID = "Column";
                    if (!IsColumn)
                        sTypeID = "Profile_1";
                    strDefPropValue = prj.GetLocalizedObjectTypeByObjTypeID(sTypeID, false);
                }
                break;

            case "UniqBoE":
            case "IncludeInCalc": {
                    strDefPropValue = bool.TrueString;
                }
                break;

            case "isTotalLen": {
                    strDefPropValue = Strings.BySeparatePosition;
                }
                break;
            default: {
                return true;
            }
            }

            return true;
        }

        /// <summary>
        /// Saves current property values under a storage chosen by IsColumn. Missing properties and
        /// null values are skipped; a null storage writes nothing.
        /// </summary>
        public void WriteToRegistry() {
            var storage = KmDialogsUtils.GetRegStorage(IsColumn ? "Column" : "Profile");
            if (storage == null)
                return;
            var names = GetPropertyNamesFromRegistry();
            foreach (string s in names) {
                var prop = GetProperty(s);
                if(prop == null)
                    continue;
                var val = prop.GetValue();
                if (val == null)
                    continue;
                storage[s] = val;
            }
            // The standard part's element id and parameter codes are saved only when a standard
            // item is set.
            if (m_stdItem != null) {
                McParametricObjectRef @ref = m_stdItem.StdPartRef;
                storage["elementID"] = @ref.m_ElementID;
                storage["PrmCodes"] = @ref.m_ParamCodes;
            }
        }
    }
}
