/*
 * Places a fence instance in a drawing and keeps its element types and mark notes consistent.
 * PlaceObject prepares the entity, resolves the host view and group, creates or reuses the
 * meta-object, fence and insertion node, then runs an input jig. The jig either draws an arbitrary
 * contour in top view or takes one or two points, and its mouse-move handlers rewrite m_tfm and
 * m_baseLine as the cursor moves. Changes to an element's standard or type dimension go through
 * copies taken from the parametric cache. Other handlers map mark anchor points to geometry
 * parameters and back, and drop mark notes when they or the fence are erased.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Projects;
using Pelvira.Services;
using Pelvira.Symbols;
using Pelvira.Objects;
using Pelvira.CustomObjectBase;
using McKM;
using static McKM.KmFenceInst;

namespace McKM
{
    public partial class KmFenceInst : McOverlappedBase, IMcDynamicProperties, IKmGenericObjInst, IMcStreamSerializable
    {

        #region Private,Protected Methods

        /// <summary>
        /// When the standard changes, takes the key of the first cached part of the element's
        /// section type whose Description equals the new standard, then applies that part's first
        /// unique Designation. Changing the standard therefore always resets the type dimension
        /// too. If no part matches, UidStdPart keeps its old value while Standard is still
        /// overwritten. The part must expose at least one Designation, because the first one is
        /// taken by index.
        /// </summary>
        private void _SetStandard(TypeElement element, string standard, bool bUpdateAllInstances)
        {
            if (element.Standard != standard)
            {
                TryModify();

                foreach (KeyValuePair<long, KmDbElementInfo> pair in KmMain.ParametricCache.GetElements4Section(element.SectionType, false))
                {
                    if (pair.Value.Description == standard)
                    {
                        // Break keeps the first match, so when several parts share a description,
                        // the one enumerated first wins.
                        element.UidStdPart = pair.Key;
                        break;
                    }
                }
                element.Standard = standard;
                var arr = KmMain.ParametricCache.GetElementParamValuesList(element.UidStdPart, "Designation", McParametricCache.ListMode.Unique_NoSort);
                _SetTypeDim(element, arr[0], bUpdateAllInstances);
            }
        }
        /// <summary>
        /// Works on a copy of the cached part, never on the cache entry itself. It sets Designation
        /// on the copy and, only when the parametric object accepts it, copies the resulting
        /// parameter codes and the new designation into the element.
        /// </summary>
        private void _SetTypeDim(TypeElement element, string typeDim, bool bUpdateAllInstances)
        {
            if (element.TypeDim != typeDim)
            {
                TryModify();
                McObject mc = KmMain.ParametricCache.GetCopy(element.UidStdPart);
                ExValue val = new ExValue("Designation", typeDim);
                // A rejected designation returns early, so TypeDim, ParCode and mass stay as they
                // were, although TryModify has already run.
                if (!((McParametricObject)mc).Change(val, false))
                {
                    return;
                }
                // The codes are read from the copy after the change, so they belong to the new
                // designation. _GetElemProperties later writes them back into a fresh copy to
                // recover this size.
                string parCode = (string)((McEntity)mc).DbEntity.ObjectProperties.GetValueEx("PrmCodes", "0:0");
                element.ParCode = parCode;
                element.TypeDim = typeDim;
                // Mass depends on the profile size, so the cached value is cleared before the
                // template update rebuilds the object.
                ResetMass();
                _UpdateByTemplate(bUpdateAllInstances);
            }
        }

        /// <summary>
        /// Returns the 1-based position of an element caption among the elements currently in use.
        /// Handrail is 1 and stand is 2; the intermediate element and the board follow only when
        /// enabled. Example: intermediate off and board on gives the board 3. A name not in the
        /// list gives 0, because IndexOf returns -1.
        /// </summary>
        public int GetElementPosition(string name)
        {
            List<string> arr = new List<string> {
                McKM.Resources.Strings.FenceHandRail,
                McKM.Resources.Strings.FenceStand
            };
            if (IsIntermediateElementOn)
            {
                arr.Add(McKM.Resources.Strings.FenceIntermediateElement);
            }
            if (IsBoard)
            {
                arr.Add(McKM.Resources.Strings.FenceBoardElement);
            }
            return arr.IndexOf(name) + 1;
        }

        /// <summary>
        /// Returns a profile kind code and two section sizes for the named element. Codes are 1 for
        /// an angle, 2 for a round tube, 3 for a channel, 4 for a square tube without b and 5 for a
        /// square tube with b. Returns -1 when the part is missing or of another kind, with both
        /// sizes left at 0. Every parameter is read from Public first and from Protected only when
        /// Public leaves it undefined. Each recognised kind also sets m_minLen.
        /// </summary>
        private int _GetElemProperties(string element, out double lenA, out double lenB)
        {
            lenA = 0.0;
            lenB = 0.0;
            string theType, theSubType;
            // m_PropsElements must contain the element key; the indexer throws otherwise.
            McObject mc = KmMain.ParametricCache.GetCopy(m_PropsElements[element].UidStdPart);
            if (mc == null)
            {
                return -1;
            }
            ((McParametricObject)mc).DbEntity.ObjectProperties["PrmCodes"] = m_PropsElements[element].ParCode;
            ExValue val = ((McParametricObject)mc).Public.GetOrDefault("strTheType");
            if (val.IsUndefined)
            {
                val = ((McParametricObject)mc).Protected.GetOrDefault("strTheType");
            }
            theType = val.AsString;
            val = ((McParametricObject)mc).Public.GetOrDefault("strTheSubType");
            if (val.IsUndefined)
            {
                val = ((McParametricObject)mc).Protected.GetOrDefault("strTheSubType");
            }
            theSubType = val.AsString;
            if (theType == "Profile" && theSubType == "Angle")
            {
                val = ((McParametricObject)mc).Public.GetOrDefault("B");
                if (val.IsUndefined)
                {
                    val = ((McParametricObject)mc).Protected.GetOrDefault("B");
                }
                lenA = val.AsNumber;
                val = ((McParametricObject)mc).Public.GetOrDefault("b");
                if (val.IsUndefined)
                {
                    val = ((McParametricObject)mc).Protected.GetOrDefault("b");
                }
                lenB = val.AsNumber;
                // An angle with no positive B is treated as equal-legged. Example: B = 0 and b =
                // 50 gives lenA = lenB = 50 and m_minLen = 50.
                if (lenA <= 0.0)
                {
                    lenA = lenB;
                }
                m_minLen = lenA;
                return 1;
            }
            if (theType == "Tube" && theSubType == "Round")
            {
                val = ((McParametricObject)mc).Public.GetOrDefault("B");
                if (val.IsUndefined)
                {
                    val = ((McParametricObject)mc).Protected.GetOrDefault("B");
                }
                lenA = val.AsNumber;
                // A round tube has a single size, so lenB is forced to 0 whatever the part holds.
                lenB = 0.0;
                m_minLen = lenA;
                return 2;
            }
            if (theType == "Tube" && theSubType == "Square")
            {
                val = ((McParametricObject)mc).Public.GetOrDefault("B");
                if (val.IsUndefined)
                {
                    val = ((McParametricObject)mc).Protected.GetOrDefault("B");
                }
                lenA = val.AsNumber;
                val = ((McParametricObject)mc).Public.GetOrDefault("b");
                if (val.IsUndefined)
                {
                    val = ((McParametricObject)mc).Protected.GetOrDefault("b");
                }
                lenB = val.AsNumber;
                // For a square tube, m_minLen is b when b is positive (code 5), otherwise B (code
                // 4). Example: B = 40, b = 20 gives code 5 and m_minLen 20; B = 40, b = 0 gives
                // code 4 and m_minLen 40.
                m_minLen = lenB;
                if (lenB > 0.0)
                {
                    return 5;
                }
                m_minLen = lenA;
                return 4;
            }
            // For a channel, lenA takes the height h and lenB the flange b, and the minimum length
            // follows the height.
            if (theType == "Profile" && theSubType == "Channel")
            {
                val = ((McParametricObject)mc).Public.GetOrDefault("b");
                if (val.IsUndefined)
                {
                    val = ((McParametricObject)mc).Protected.GetOrDefault("b");
                }
                lenB = val.AsNumber;
                val = ((McParametricObject)mc).Public.GetOrDefault("h");
                if (val.IsUndefined)
                {
                    val = ((McParametricObject)mc).Protected.GetOrDefault("h");
                }
                lenA = val.AsNumber;
                m_minLen = lenA;
                return 3;
            }
            return -1;
        }
        /// <summary>
        /// False only when the object already has an ID, has a project node, and that node resolves
        /// to no KmProject. Objects without an ID or without a project node count as fine, so erase
        /// handling still runs for them.
        /// </summary>
        public bool IsProjectOk
        {
            get
            {
                if (!ID.IsNull)
                {
                    McObjNode prjo = DbEntity.ProjectNode;
                    if ((null != prjo) && (null == KmProject.ProjectFromNode(prjo)))
                    {
                        //не получили проектный объект - значит принадлежим чему-то другому, например, другому проекту, или не присоединены к текущему проекту МС.
                        return false;
                    }
                }
                return true;
            }
        }
        #endregion

        #region Overrides of Base Engine Methods
        /// <summary>
        /// Two menu entries; each pairs a caption with a command name and an order index, and only
        /// the second passes true in the fourth argument.
        /// </summary>
        public override List<ContextMenuItem> GetContextMenu()
        {
            return new List<ContextMenuItem> {
                new ContextMenuItem(McKM.Resources.Strings.ReassingView, "stChangeView", 0, false, false, -1),
                new ContextMenuItem(McKM.Resources.Strings.CreateAssemblyOccurrence, "stMakeAsmOccFromObjs", 1, true, false, -1)
            };
        }

        /// <summary>
        /// Does nothing when the object belongs to another project. Otherwise it first registers
        /// the erasure. When bit value 8 is set in the current command mode, it stops there.
        /// Outside that mode it redraws the host view and removes this object from its KmView. It
        /// then erases the board mark, the fence mark and every element's mark note, clearing each
        /// stored ID.
        /// </summary>
        public override void OnErase()
        {
            if (!IsProjectOk)
            {
                return;
            }
            KmMain.RegErasedKmObjInst(this);
            if (((int)McObjectManager.CurrentCommandMode & 8) != 0)
            {
                return;
            }
            KmViewInstance hostVi = HostViewInst;
            if (null != hostVi)
            {
                hostVi.Redraw(false);
                KmView kmv = hostVi.KmV;
                if (kmv != null)
                {
                    kmv.RemoveKmObjectById(ID, hostVi);
                }
            }
            if (!m_boardMarkId.IsNull)
            {
                // A note that is itself part of the running group operation is left to that
                // operation, but its ID is still cleared below.
                if (!McObjectManager.IsInGroupOperation(m_boardMarkId))
                {
                    McEntity te = m_boardMarkId.GetObjectOfType<McEntity>();
                    if (te != null)
                    {
                        te.DbEntity.Erase();
                    }
                }
                m_boardMarkId = McObjectId.Null;
            }
            if (!m_FenceMarkId.IsNull)
            {
                if (!McObjectManager.IsInGroupOperation(m_FenceMarkId))
                {
                    McEntity te = m_FenceMarkId.GetObjectOfType<McEntity>();
                    if (te != null)
                    {
                        te.DbEntity.Erase();
                    }
                }
                m_FenceMarkId = McObjectId.Null;
            }
            foreach (TypeElement te in m_PropsElements.Values)
            {
                if (!te.MarkNoteId.IsNull)
                {
                    if (!McObjectManager.IsInGroupOperation(te.MarkNoteId))
                    {
                        McEntity te1 = te.MarkNoteId.GetObjectOfType<McEntity>();
                        if (te1 != null)
                        {
                            te1.DbEntity.Erase();
                        }
                    }
                    te.MarkNoteId = McObjectId.Null;
                }
            }
        }
        /// <summary>
        /// возвращает точку для заметки, если объект вставлен в соединение и заметки находятся на виде сбоку
        /// </summary>
        /// <param name="centerPoint_dcs"></param>
        /// <returns></returns>
        bool GetPoint4NoteInJointIns_dcs(out Point3d centerPoint_dcs)
        {
            // Origin is the result whenever false is returned. The method applies only when the
            // host view is a joint instance.
            centerPoint_dcs = Point3d.Origin;

            KmJointInstance KJI = HostViewInst as KmJointInstance;
            if (KJI == null)
                return false;
            // Получаем точку в системе координат соединения (Используя оболочка соединения и отрезание от нее самой ограда)
            Polyline3d jointFrame = KJI.Frame.Clone() as Polyline3d;
            Matrix3d tfmCoord;
            KJI.GetECS(out tfmCoord);
            jointFrame = jointFrame.TransformBy(tfmCoord) as Polyline3d;

            // Builds a closed rectangle from the bounding box base point and its two direction
            // vectors, in the order base, base + d1, base + d1 + d2, base + d2.
            BoundBlock bbm = DbEntity.BoundingBox;
            Polyline3d bbPl = new Polyline3d();
            bbPl.Vertices.AddVertex(bbm.BasePoint);
            bbPl.Vertices.AddVertex(bbm.BasePoint + bbm.Direction1);
            bbPl.Vertices.AddVertex(bbm.BasePoint + bbm.Direction1 + bbm.Direction2);
            bbPl.Vertices.AddVertex(bbm.BasePoint + bbm.Direction2);
            bbPl.SetClosed(true);

            List<EntityGeometry> geoss = new List<EntityGeometry> { bbPl };
            McCutter mc = new McCutter();
            // Any nonzero cutter result is treated as failure. On success, the point is the centre
            // of the orthogonal bounds of the part of the rectangle inside the joint frame.
            if (mc.Cut(geoss, jointFrame) != 0)
                return false;

            var boundsGeoss = mc.GetInnerGeometry();
            BoundBlock b = KmUtil.GetOrthoBounds(new List<EntityGeometry>(boundsGeoss), false);
            centerPoint_dcs = b.Center;
            return true;
        }

        /// <summary>
        /// Gets the input parameter given a 3d point.
        /// </summary>
        /// <param name="pnt">The 3d point that's geometry also holds the 3d point.</param>
        /// <returns></returns>
        public override McGeomParam OnGetParamAtPoint(Point3d pnt)
        {
            Matrix3d pMat;         // матрица системы координат     
            GetECS(out pMat);      // Получить матрицу системы координат     
            // The inverse ECS brings the picked point into the object's own coordinates, but only
            // the geometry search below uses it. The mark anchors are compared with the point as
            // given.
            Matrix3d inverse = pMat.Inverse();
            Point3d ptAtDcs = pnt.TransformBy(inverse);

            McGeomParam param = new McGeomParam();

            // Mark anchors are tested in a fixed order: handrail, stand, intermediate element,
            // board and fence mark, giving Data 1 to 5. The first equal point wins, so coinciding
            // anchors resolve to the earlier one.
            if (KmUtil.Equ(pnt, GetMarkPnt_dcs_ForHandRail()))
            {
                param.ID = ID;
                param.Param = 0;
                param.Data = 1;
                param.GSMarker = -1;
            }
            else if (KmUtil.Equ(pnt, GetMarkPnt_dcs_ForStand()))
            {
                param.ID = ID;
                param.Param = 0;
                param.Data = 2;
                param.GSMarker = -1;
            }
            else if (KmUtil.Equ(pnt, GetMarkPnt_dcs_ForInterElement()))
            {
                param.ID = ID;
                param.Param = 0;
                param.Data = 3;
                param.GSMarker = -1;
            }
            else if (KmUtil.Equ(pnt, GetMarkPnt_dcs_ForBoardElement()))
            {
                param.ID = ID;
                param.Param = 0;
                param.Data = 4;
                param.GSMarker = -1;
            }
            else if (KmUtil.Equ(pnt, GetPointForFenceMark()))
            {
                param.ID = ID;
                param.Param = 0;
                param.Data = 5;
                param.GSMarker = -1;
            };

            List<EntityGeometry> geoms = BeforeCutGeometry;
            // Only reached when no anchor matched. The first geometry of BeforeCutGeometry that
            // yields a parameter wins and is tagged 1000 plus its index. Example: a hit on the
            // third geometry gives Data 1002. With no hit at all, the returned parameter keeps a
            // null ID.
            if (param.ID.IsNull)
            {
                double p = 0.0;
                for (int gi = 0; gi < geoms.Count; gi++)
                {
                    if (geoms[gi].GetParamAtPoint(ptAtDcs, out p))
                    {
                        param.ID = ID;
                        param.Data = 1000 + gi;
                        param.Param = p;
                        param.GSMarker = geoms[gi].GSMarker;
                        break;
                    }
                }
            }
            return param;
        }

        /// <summary>
        /// Gets the 3d point located at the input given input parameter.
        /// </summary>
        /// <param name="pnt">The 3d point to modify.</param>    
        /// <param name="param">The input parameter structure.</param>
        /// <param name="geom">The geometry  it's geometry, now also includes the 3d point.</param>
        /// <returns></returns>
        public override hresult OnGetPointAtParam(ref Point3d pnt, McGeomParam param, ref EntityGeometry geom)
        {
            // Reverses OnGetParamAtPoint and refuses parameters that belong to another object.
            if (param.ID != ID)
            {
                return hresult.e_Fail;
            }
            List<EntityGeometry> geoms;
            Point3d _pnt = new Point3d();
            // Data 1 to 5 return the matching mark anchor point as computed, without the ECS
            // applied in the geometry branch.
            if (param.Data == 1)
            {
                pnt = GetMarkPnt_dcs_ForHandRail();
            }
            else if (param.Data == 2)
            {
                pnt = GetMarkPnt_dcs_ForStand();
            }
            else if (param.Data == 3)
            {
                pnt = GetMarkPnt_dcs_ForInterElement();
            }
            else if (param.Data == 4)
            {
                pnt = GetMarkPnt_dcs_ForBoardElement();
            }
            else if (param.Data == 5)
            {
                pnt = GetPointForFenceMark();
            }
            else if (param.Data >= 1000)
            {
                // The geometry is found by GSMarker, not by the index encoded in Data, so the
                // lookup survives a reordering of the list as long as markers stay distinct.
                geoms = BeforeCutGeometry;
                hresult ret = hresult.e_Fail;
                Matrix3d pMat;
                GetECS(out pMat);
                for (int gi = 0; gi < geoms.Count; gi++)
                {
                    if (geoms[gi].GSMarker == param.GSMarker && geoms[gi].GetPointAtParam(param.Param, ref _pnt))
                    {
                        pnt = _pnt.TransformBy(pMat);
                        // A coordinate system geometry returns the raw point without the ECS
                        // transform applied just above.
                        if (geoms[gi] as CoordSystem3d != null)
                        {
                            pnt = _pnt;
                        }
                        // The geometry is cloned only when the caller passed a non-null holder.
                        if (null != geom)
                        {
                            geom = (EntityGeometry)geoms[gi].Clone();
                        }
                        ret = hresult.s_Ok;
                        break;
                    }
                }
                return ret;
            }
            // Data values of 0 and from 6 to 999 reach this line and report success with the point
            // unchanged.
            return hresult.s_Ok;
        }


        /// <summary>
        /// Called from persistent reactor when input entity is erased.
        /// </summary>
        /// <param name="ent">The erased entity.</param>
        /// <param name="Erased">true, if entity is erased; otherwise false.</param>
        public override void OnPersistentReactor(McDbObject ent, bool Erased)
        {
            // Reacts only to erasure. The board mark is checked first, then the fence mark, then
            // the element notes. Only the first match is reset, each time after the modify call
            // with its flag argument.
            if (Erased)
            {
                if (m_boardMarkId == ((McObject)ent).ID)
                {
                    TryModify(256u);
                    m_boardMarkContentType = FenceMarkContentType.None;
                    m_boardMarkId = McObjectId.Null;
                }
                else
                {
                    if (m_FenceMarkId == ((McObject)ent).ID)
                    {
                        TryModify(256u);
                        m_fenceMarkContentType = FenceMarkContentType.None;
                        m_FenceMarkId = McObjectId.Null;
                    }
                    else
                    {
                        foreach (TypeElement value in m_PropsElements.Values)
                        {
                            if (value.MarkNoteId == ((McObject)ent).ID)
                            {
                                TryModify(256u);
                                value.ResetMarkNote(false);
                                break;
                            }
                        }
                    }
                }
            }
        }

        public override hresult OnUpdate()
        {
            // The string form of the ID is cached once, on the first update after the object gets
            // an ID.
            if (ID != McObjectId.Null && m__strID == null)
                m__strID = ID.ToString();
            if (!ID.IsNull)
            {
                KmViewInstance vi = HostViewInst;
                if (vi != null)
                {
                    vi.Redraw(false);
                }
                // Element lengths are recomputed on every update of a stored object, after the
                // host view redraw is requested.
                UpdateElementsLen();
            }
            if (ID != McObjectId.Null)
            {
                SetMarkNoteContent();
            }
            return hresult.s_Ok;
        }
        #endregion
        #region Events
        /// <summary>
        /// Mouse-move handler for the first point. In multiple insertion it moves the fence to the
        /// cursor by replacing m_tfm. When several candidate views exist, it also tracks which one
        /// lies under the cursor. A newly found view is highlighted and its ID is kept in
        /// m__IdTempHostView; the host view itself changes only in FinalizeInsertionProcess. Any
        /// exception is swallowed so the jig keeps running.
        /// </summary>
        private void OnPlace_1stPoint(object _em, InputEventArgs args)
        {
            try
            {
                KmViewInstance old_VI = HostViewInst;
                KmViewInstance vi = null;    // points to view instance to add fence to it, if any
                McObjectId idVI = McObjectId.Null;
                // If this is a model view, but the mouse is located over a paper space view.  Get the 
                // paper space view and add the fence to the paper space view

                //Special case for the back-side at the area under the fence (there is no visible view under the fence, so we need to find it manually)
                if (m__targetViewInstancesCandidates == null || m__targetViewInstancesCandidates.Count == 0)
                {
                    // With no candidates, the candidate list is filled from the working group of
                    // the current project.
                    KmGroup kmgroup = KmProject.TryGetCurrent().GetWorkingGroup(true, KmProject.TryGetCurrent().CorrectProjType(KmProject.PrjType.KM));
                    m__targetViewInstancesCandidates = kmgroup.GetViewsInstancesByDoc(null, true);
                }
                if (IsMultipleInsertion)
                {
                    TryModify();
                    m_tfm = Matrix3d.Displacement(args.Point.GetAsVector());
                    DbEntity.Update();
                }
                // With one candidate or none, there is no other view to switch to, so only the
                // transform update above applies.
                if (m__targetViewInstancesCandidates.Count <= 1)
                {
                    return;
                }
                vi = KmProj.GetOrCreateWorkingViewInstance(null, args.Point, false, true, m__targetViewInstancesCandidates, KmProj.CorrectProjType(KmProject.PrjType.KM));
                if (vi != null)
                {
                    idVI = ((McObject)vi).ID;
                }
                if (!idVI.IsNull && ((McObject)old_VI).ID != idVI)
                {
                    KmViewInstance new_vi = idVI.GetObject() as McEntity as KmViewInstance;
                    if (new_vi != null)
                    {
                        if (old_VI != null)
                        {
                            old_VI.DbEntity.Highlight(false);

                        }
                        m__IdTempHostView = idVI;
                        new_vi.DbEntity.Highlight(true);
                    }
                }
            }
            catch { }

            // Runs after the try block, so the preview is refreshed even when the view lookup
            // threw.
            DbEntity.Update();
        }
        #endregion
        #region Adding to PropertyInspector
        /// <summary>
        /// Reads a boolean program parameter by its numeric key and yields true when it is unset.
        /// </summary>
        public bool ShowDialog() => RfUtil.GetPMBoolParamOrDefault(33501, true);


        /// <summary>
        /// Invokes OnEdit method of the object (Triggers jig edit).
        /// </summary>
        /// <returns>Code indicating success or reason of failure.</returns>
        internal hresult initialEdit()
        {
            // Saved settings are loaded before the dialog decision, so placement without the
            // dialog still starts from the stored values. With the dialog turned off, the method
            // returns the zero code without editing.
            ReadFromRegistry();
            if (!ShowDialog())
            {
                return 0;
            }
            // The flag is true only for the duration of OnEdit, letting that call tell the initial
            // edit apart from later edits.
            m__bInInitialEdit = true;
            hresult outCode = OnEdit(Point3d.Origin, EditFlags.EditByDialog);
            m__bInInitialEdit = false;
            if (outCode == hresult.e_Abort)
                outCode = hresult.e_Abort;
            return outCode;
        }



        #endregion
        #region Jigging
        /// <summary>
        /// Starts placing of current object with jigging.
        /// </summary>
        /// <param name="lInsertType">One of PlaceFlags values (like Normal for usual placing with jig,
        /// Repeat for multiple inserts, etc)</param>
        /// <returns>Code indicating success or reason of failure.</returns>
        public override hresult PlaceObject(PlaceFlags lInsertType)
        {

            // The steps run in a fixed order: reset the entity, find the view under the insertion
            // point, resolve the group, set up the meta-object, fence and insertion node, set the
            // host view, then edit and jig. A group mismatch or a setup failure aborts. Repeat
            // placement skips the property refresh and the initial dialog edit.
            TryModify();
            if (!InitializeDbEntity())
                return hresult.e_Fail;
            KmViewInstance viewInstAddTo = GetOrCreateWorkingViewInstance();

            KmGroup HG = ResolveHostGroup(viewInstAddTo);

            if (HG == null)
            {
                return hresult.e_Abort;
            }
            if (!SetupMetaObjectAndInsertion(HG))
            {
                return hresult.e_Abort;
            }
            SetHostView(viewInstAddTo);
            InputJig.PropertyInpector.SetSource(this);

            // start jigging	
            if (lInsertType != PlaceFlags.Repeat)
            {
                InputJig.PropertyInpector.UpdateProperties();
                if (initialEdit() != hresult.s_Ok)
                {
                    return hresult.e_Fail;
                }
            }
            if (HostViewInst != null)
                HostViewInst.DbEntity.Highlight();
            return CompleteInsertionProcess(lInsertType);
        }

        /// <summary>
        /// Collapses the base line to the origin and resets m_tfm to identity. It also enters place
        /// mode and host view selection mode. Clearing the count flag lets the second-point handler
        /// stretch the fence to the drawn length.
        /// </summary>
        private bool InitializeDbEntity()
        {
            if (DbEntity.DocumentID.IsNull)
            {
                DbEntity.AddToCurrentDocument();
            }
            m__bInPlaceMode = true;
            m_baseLine.StartPoint = Point3d.Origin;
            m_baseLine.EndPoint = Point3d.Origin;
            m_tfm = Matrix3d.Identity;
            m__bInHostViewSelMode = true;
            m__bInitial_nCount_IsSet = false;
            return true;
        }

        private KmViewInstance GetOrCreateWorkingViewInstance()
        {
            KmProject kmProj = KmProject.GetCurrent();
            // Right after InitializeDbEntity, the base line end is the origin, so this is the
            // origin passed through the current transform.
            Point3d InsertionPoint = m_baseLine.EndPoint.TransformBy(_GetTfm());
            return kmProj.GetOrCreateWorkingViewInstance(null, InsertionPoint, false, true, null, kmProj.CorrectProjType(KmProject.PrjType.KM));
        }


        /// <summary>
        /// A fence already bound to a group may only be placed in a view of that same group;
        /// otherwise it returns null and PlaceObject aborts.
        /// </summary>
        private KmGroup ResolveHostGroup(KmViewInstance viewInstAddTo)
        {
            KmGroup HG = HostGroup;
            if (HG == null)
            {
                HG = viewInstAddTo.HostKmGroup;
            }
            else if (HG != viewInstAddTo.HostKmGroup)
            {
                KmUtil.DbgErrMsg("Fence.PlaceObject: The active group isn't the same as the fences's group that it's bound to");
                return null;
            }
            return HG;
        }

        /// <summary>
        /// Reuses the existing meta-object and fence when present and creates them in the host
        /// group's project otherwise. Any step that yields null or fails returns false, which
        /// PlaceObject turns into an abort.
        /// </summary>
        private bool SetupMetaObjectAndInsertion(KmGroup HG)
        {
            IKmGenericMetaObj currentKmMO = MetaFence;
            if (currentKmMO == null)
            {
                currentKmMO = HG.Project.CreateKmGenericMetaObject("metafences", "metafence", HG, "Fence");
            }
            if (currentKmMO == null)
            {
                return false;
            }
            KmFence currentKmSObj = FenceObj;
            if (null == currentKmSObj)
            {
                currentKmSObj = HG.Project.CreateFenceInGroup(HG);
            }
            if (null == currentKmSObj)
            {
                return false;
            }
            if (!CreateInsertionNode(HG, currentKmSObj))
            {
                return false;
            }
            if (!UpdateTemplateAndBindFence(currentKmMO))
            {
                return false;
            }
            return true;
        }

        private bool CreateInsertionNode(KmGroup HG, KmFence kmf)
        {
            if (kmf == null)
            {
                kmf = HG.Project.CreateFenceInGroup(HG);
            }
            if (null == kmf)
            {
                return false;
            }
            // An entity already attached to a project node keeps it; a new insertion under the
            // fence's project node is created only for a detached entity.
            if (DbEntity.ProjectNode == null)
            {
                string pos_in_group = "pri";
                McInsertionNode NewIns = kmf.PrjNode.CreateInsertion(DbEntity.Document, pos_in_group);
                if (NewIns == null)
                {
                    return false;
                }
                if (!NewIns.SetObject(DbEntity))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Template update and binding happen only while the fence has no host group. A fence that
        /// already belongs to a group keeps its binding.
        /// </summary>
        private bool UpdateTemplateAndBindFence(IKmGenericMetaObj kmMO)
        {
            if (HostGroup == null)
            {
                if (!kmMO.UpdateByTemplate(this))
                {
                    return false;
                }
                if (!KmGenericObjects.BindKmObject(kmMO, FenceObj, false))
                {
                    return false;
                }
            }
            return true;
        }

        private void HighlightHostView()
        {
            HostViewInst?.DbEntity.Highlight();
        }


        /// <summary>
        /// When the dialog is turned off, the drawing method is asked for by keyword first. The jig
        /// excludes every candidate view and the fence itself from its object picking. The
        /// arbitrary contour path is taken only in top view; every other case uses point input.
        /// Finalization runs only after success.
        /// </summary>
        private hresult CompleteInsertionProcess(PlaceFlags lInsertType)
        {
            if (!ShowDialog())
            {
                InputDrawingMethod();
            }
            hresult res;
            InputJig jig = new InputJig();
            InputJig.PropertyInpector.SetSource(this);
            InputJig.PropertyInpector.UpdateProperties();

            jig.MouseMove = OnPlace_1stPoint;
            jig.SetInputOptions(InputJig.InputReturnMode.Other);
            jig.ForceInputNumbers = true;

            m__targetViewInstancesCandidates = HostGroup.GetViewsInstancesByDoc(null, true, true);
            List<McObjectId> exclusionIds = PrepareExclusionList();
            jig.ExcludeObjects(exclusionIds);

            if (m_CurrentView == ViewType.Top && m_drawingMethod == DrawingMethods.Arbitrary)
            {
                res = HandleArbitraryDrawingMethodInsertion(lInsertType, jig);
            }
            else
            {
                res = HandleOtherViewInsertion(jig, lInsertType);
            }

            if (res == hresult.s_Ok)
            {
                FinalizeInsertionProcess();
            }
            return res;
        }

        /// <summary>
        /// Command IDs 1 and 2 are cast straight to DrawingMethods. A cancelled prompt (ID not
        /// above 0) leaves the current method unchanged.
        /// </summary>
        private void InputDrawingMethod()
        {
            InputJig jig = new InputJig();
            InputJig.CommandBuilder cmdBuilder = jig.BuildCommand();
            cmdBuilder.Reset();
            cmdBuilder.Add(1, McKM.Resources.Strings.Linear, "LinearContour");
            cmdBuilder.Add(2, McKM.Resources.Strings.ArbitraryContour, "ArbitraryContour");
            cmdBuilder.State();
            cmdBuilder.Complete();
            jig.SelectKeyword(McKM.Resources.Strings.SelectDrawingMethod);
            int iCommand = jig.GetCommand().CommandID;
            if (iCommand > 0)
            {
                DrawingMethod = (DrawingMethods)iCommand;
            }
            InputJig.PropertyInpector.SetSource(this);
            InputJig.PropertyInpector.UpdateProperties();
        }

        private List<McObjectId> PrepareExclusionList()
        {
            List<McObjectId> exclusionIds = new List<McObjectId>();
            foreach (KmViewInstance vi in m__targetViewInstancesCandidates)
            {
                exclusionIds.Add(vi.ID);
            }
            exclusionIds.Add(ID);
            return exclusionIds;
        }

        private hresult HandleArbitraryDrawingMethodInsertion(PlaceFlags lInsertType, InputJig jig)
        {
            // Repeated multiple insertion needs just one point, because OnPlace_1stPoint has
            // already moved the fence to the cursor. Every other case draws a custom contour, and
            // a missing base polyline erases the fence.
            if (IsMultipleInsertion && lInsertType == PlaceFlags.Repeat)
            {
                if (jig.GetPoint().Result != InputResult.ResultCode.Normal)
                {
                    DbEntity.Erase();
                    return hresult.e_Fail;
                }
            }
            else
            {
                if (PlaceCustomFence() == hresult.e_Abort)
                {
                    return hresult.e_Fail;
                }
                if (m_basePolyline == null)
                {
                    DbEntity.Erase();
                    return hresult.e_Fail;
                }
            }
            UpdateHostViewSelection();
            return hresult.s_Ok;
        }

        /// <summary>
        /// The first point moves the entity by displacement unless multiple insertion already
        /// placed it through m_tfm. Side view needs no second point: the base line gets length m_H
        /// along local X. Other views ask for a second point with a rubber band from the
        /// transformed base line start. Cancelling either point erases the fence.
        /// </summary>
        private hresult HandleOtherViewInsertion(InputJig jig, PlaceFlags lInsertType)
        {
            InputResult insertRes = jig.GetPoint(McKM.Resources.Strings.SpecifyFirstPoint);
            if (insertRes.Result != InputResult.ResultCode.Normal)
            {
                DbEntity.Erase();
                return hresult.e_Fail;
            }
            m__bInHostViewSelMode = false;
            if (!IsMultipleInsertion)
            {
                DbEntity.Transform(Matrix3d.Displacement(insertRes.Point.GetAsVector()));
            }
            DbEntity.Update();
            if (m_CurrentView != ViewType.Side)
            {
                jig.MouseMove = delegate (object sender, InputEventArgs args)
                {
                    OnPlace_2ndPoint(sender, args, lInsertType);
                };
                insertRes = jig.GetPoint(McKM.Resources.Strings.SpecifySecondPoint, m_baseLine.StartPoint.TransformBy(_GetTfm()));
                if (insertRes.Result != InputResult.ResultCode.Normal)
                {
                    DbEntity.Erase();
                    return hresult.e_Fail;
                }
            }
            else
            {
                m_baseLine.EndPoint = m_baseLine.StartPoint + (Vector3d.XAxis * m_H);
            }
            return hresult.s_Ok;
        }
        /// <summary>
        /// Mouse-move handler for the second point. The base line length becomes the distance from
        /// the transformed start to the cursor, laid along local X. m_tfm becomes a displacement to
        /// the start point followed by a rotation about it, by the angle from X to the cursor
        /// direction around Z. Example: start (0,0,0) and cursor (0,100,0) give length 100 and
        /// angle π/2.
        /// </summary>
        private void OnPlace_2ndPoint(object _em, InputEventArgs args, PlaceFlags lInsertType)
        {
            TryModify();
            Point3d startPoint = m_baseLine.StartPoint.TransformBy(m_tfm);
            double hLength = args.Point.DistanceTo(startPoint);
            m_baseLine.EndPoint = new Point3d(hLength, 0.0, 0.0);
            double angle = Vector3d.XAxis.GetAngleTo((args.Point - startPoint), Vector3d.ZAxis);
            m_tfm = Matrix3d.Displacement(startPoint.GetAsVector()).PreMultiplyBy(Matrix3d.Rotation(angle, Vector3d.ZAxis, startPoint));
            if (lInsertType != PlaceFlags.Repeat && !m__bInitial_nCount_IsSet)
            {
                // Passes on the length left after m_l1 and m_n spans of m_l2. Example: length
                // 5000, m_l1 200, m_n 4, m_l2 1000 gives 800. Skipped for repeat placement or once
                // the initial count has been set.
                _Stretch(hLength - m_l1 - (m_n * m_l2));
            }
            DbEntity.Update();
        }


        private void UpdateHostViewSelection()
        {
            KmViewInstance vi = HostViewInst;
            KmViewInstance vi1 = null;    // points to view instance to add fence to it, if any
            McObjectId idVI = McObjectId.Null;

            // Looks for a view instance under the start of the drawn contour, among the candidate
            // views only.
            vi1 = KmProj.GetOrCreateWorkingViewInstance(null, m_basePolyline.StartPoint, false, true, m__targetViewInstancesCandidates, KmProj.CorrectProjType(KmProject.PrjType.KM));
            if (vi1 != null)
            {
                idVI = vi1.ID;
            }
            McEntity temp_vi = idVI.GetObjectOfType<McEntity>();
        }

        private void FinalizeInsertionProcess()
        {
            // Place mode is cleared before the template update, so the update and mark note
            // rebuild see a finished object.
            m__bInPlaceMode = false;
            //Update the group of the object
            _UpdateByTemplate(true);
            // The view chosen while the cursor moved becomes the host view; a null stored ID keeps
            // the host set in PlaceObject.
            KmViewInstance vi = m__IdTempHostView.GetObjectOfType<KmViewInstance>();
            if (vi != null)
            {
                SetHostView(vi);
            }
            SetIncludeInSpecification(m__iIncludeInSpec > 0);
            DbEntity.Update();
            RebuildMarkNote();
            // Saving settings here pairs with ReadFromRegistry in initialEdit, so the next
            // placement starts from this fence's values.
            WriteToRegistry();
        }

        #endregion

    }
}
