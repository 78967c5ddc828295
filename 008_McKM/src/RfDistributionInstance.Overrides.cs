/*
 * Saves and restores the state of a distribution object through McStream, and answers host
 * callbacks for editing, snapping, drawing, associativity and update passes. The read path and the
 * write path put the shared fields in one fixed order, so a field added to one must be added to
 * the other at the same position. Events, reactors and geometry deserialization only raise the
 * GeometryChanged and MarkNoteChanged bits in m_StateFlags, or mark the geometry cache as old.
 * OnUpdate later acts on those marks: it rebuilds the trajectory and source geometries, redraws
 * the host view, rebuilds dimensions and mark notes, then clears the bits. Cached geometry is kept
 * in local coordinates and is mapped to drawing coordinates through GetECS, which takes the
 * DbEntity.DScale scale out of m_tfm.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Pelvira;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.Geometry;

using Renlelia.Settings;

namespace McKM
{
    public partial class RfDistributionInstance : McOverlappedBase, IMcDynamicProperties, IRfGenericObjInst, IRfDependedObjectsUpdater
    {
        #region serialize
        /// <summary>
        /// Reads the fields in the order write puts them, and the minor number decides which
        /// trailing fields exist. With minor 0 the projection falls back to Front with an identity
        /// matrix and the string id to null. With minor 1 the projection and its matrix are read,
        /// but the string id stays null. Only minor 2 and above read the string id.
        /// </summary>
        private hresult _read_3_x(McStream S, int minor)
        {
            uint  uval;
            S.GetUInt32(out uval);
            // The stored flags are ORed into the current ones rather than assigned, so any bits
            // already set on the instance before reading are kept.
            m_StateFlags |= (RfStateFlags)uval;

            S.GetUInt32(out uval);
            m_markFlags = (RfDistributionMarkFlags)uval;

            S.GetMatrix(ref m_tfm);

            int ival; 
            S.GetInt(out ival); 
            m_markNoteType = (RfDistributionMarkType)ival;

            S.GetId(ref m_sourceObjId);
            
            S.GetBool(out m_bGeomCacheIsOld);

            int iSourceObjsCount;
            S.GetInt(out iSourceObjsCount);
            // Each list is cleared before its loop so that re-reading an existing instance
            // replaces its items instead of adding to them.
            m_listSourceObjectGeometries.Clear();
            for (int j = 0; j < iSourceObjsCount; j++)
            {
                EntityGeometry geom = new EntityGeometry();
                geom.read(S);
                m_listSourceObjectGeometries.Add(geom);
            }

            int iPresentationMode;
            S.GetInt(out iPresentationMode);
            m_presentationMode = (RfPresentationMode)iPresentationMode;

            m_distributionTrajectoryGeom.read(S);
            S.GetId(ref m_distributionTrajectoryGeomId);

            bool bRotatePerpendicularly, showSchematicBorders;
            S.GetBool(out bRotatePerpendicularly);
            m_bRotatePerpendicularly = bRotatePerpendicularly;

            S.GetDouble(out m_rAdditionalStep); // 7.30

            double rEndOffsetForSourceObj;
            S.GetDouble(out rEndOffsetForSourceObj);
            m_rEndOffset = rEndOffsetForSourceObj;

            S.GetDouble(out m_rStartOffset); // 7.34
            S.GetDouble(out m_rVerticalDisplacement); // 7.34
            S.GetBool(out showSchematicBorders);
            m_bShowSchematicBorders = showSchematicBorders;

            bool bShowDimensions;
            S.GetBool(out bShowDimensions);
            m_bShowDimensions = bShowDimensions;

            int rangesCount;
            S.GetInt(out rangesCount);

            m_listRanges.Clear();
            for (int j = 0; j < rangesCount; j++)
            {
                // Each range is created with this instance as its owner before it reads its own
                // data from the stream.
                RfRange range = new RfRange(this);
                range.read(S);
                m_listRanges.Add(range);
            }

            bool bReverseTrajectory;
            S.GetBool(out bReverseTrajectory);
            m_bReverseTrajectory = bReverseTrajectory;

            int sourceObjectsContoursCount;
            S.GetInt(out sourceObjectsContoursCount);
            m_listSourceObjectsContours.Clear();
            for (int j = 0; j < sourceObjectsContoursCount; j++)
            {
                Polyline3d geom = new Polyline3d();
                geom.read(S);
                m_listSourceObjectsContours.Add(geom);
            }

            if (minor > 0) // 7.37
            {
                int projection;
                S.GetInt(out projection);
                m_projection = (RfProjectionView)projection;
                S.GetMatrix(ref m_projTfm);
            }
            else
            {
                m_projection = RfProjectionView.Front;
                m_projTfm = Matrix3d.Identity;
            }

            if (minor > 1) //7.38
                S.GetString(out m__strID);
            else
                m__strID = null;

            // During a move or copy command, an instance that already has an id takes that id's
            // text as its string id, replacing whatever was just read from the stream.
            if (McObjectManager.AllCurrentCommandModes == McObjectManager.CommandMode.MoveCopy)
                if (!this.ID.IsNull)
                    m__strID = this.ID.ToString();


            return 0;
        }

        /// <summary>
        /// Writes everything inside a version block opened with (4, 2) and closed by
        /// WriteVersionBlockEnd. The source object and trajectory ids are written with the
        /// ChildMode modifier. Each list is written as its count followed by its items, which is
        /// the layout _read_3_x expects.
        /// </summary>
        public override hresult write(McStream S)
        {
            S.PutVersion(4, 2);
            S.PutUInt32((uint)m_StateFlags);
            S.PutUInt32((uint)m_markFlags);
            S.PutMatrix(m_tfm);
            S.PutInt((int)m_markNoteType);
            S.PutId(m_sourceObjId, McObjectId.TypeModifier.ChildMode);
            S.PutBool(m_bGeomCacheIsOld);
            S.PutInt(m_listSourceObjectGeometries.Count);
            for (int j = 0; j < m_listSourceObjectGeometries.Count; j++)
                m_listSourceObjectGeometries[j].write(S);
            S.PutInt((int)m_presentationMode);
            m_distributionTrajectoryGeom.write(S);
            S.PutId(m_distributionTrajectoryGeomId, McObjectId.TypeModifier.ChildMode);

            S.PutBool(m_bRotatePerpendicularly);
            S.PutDouble(m_rAdditionalStep);
            S.PutDouble(m_rEndOffset);
            S.PutDouble(m_rStartOffset);
            S.PutDouble(m_rVerticalDisplacement);
            S.PutBool(m_bShowSchematicBorders);

            S.PutBool(m_bShowDimensions);

            S.PutInt(m_listRanges.Count);
            for (int j = 0; j < m_listRanges.Count; j++)
                m_listRanges[j].write(S);
            S.PutBool(m_bReverseTrajectory);
            S.PutInt(m_listSourceObjectsContours.Count);
            for (int j = 0; j < m_listSourceObjectsContours.Count; j++)
                m_listSourceObjectsContours[j].write(S);

            S.PutInt((int)m_projection);
            S.PutMatrix(m_projTfm);

            S.PutString(m__strID);
            S.PutInt(m_iCountMultiplier);
            S.PutBool(m_bProjFromCenter);
            S.WriteVersionBlockEnd();
            return 0;
        }
        #endregion

        #region Интерфейс - реализация для McObject
        public override bool SupportMcStreamSerialization() { return true; }

        #region Поддержка копии видов

        /// <summary>
        /// Offers two commands: one that takes a length from another object, and one that reassigns
        /// the view.
        /// </summary>
        public override List<ContextMenuItem> GetContextMenu()
        {
            List<ContextMenuItem> menu = new List<ContextMenuItem>();
            menu.Add(new ContextMenuItem(McKM.Resources.Strings.GetLengthFromObject, "rfGetLength", true));
            menu.Add(new ContextMenuItem(McKM.Resources.Strings.ReassingView, "stChangeView"));
            return menu;            
        }
        #endregion

        /// <summary>
        /// Only the step length of the first range is stored, under the key FDStep.
        /// </summary>
        internal void WriteToRegister(RegStorage rs)
        {
            // Только для первого диапазона.
            rs["FDStep"] = FirstDiapason.StepLength;
        }

        /// <summary>
        /// If no FDStep value is stored, the first range gets a step of 100.0.
        /// </summary>
        internal void ReadFromRegister(RegStorage rs)
        {
            // Только для первого диапазона.
            FirstDiapason.StepLength = rs.GetDoubleOrDefault("FDStep", 100.0);
        }

        /// <summary>
        /// Produces a string that holds only range geometry: a version block (1, 0), then the range
        /// count, then each range's geometry. DeserializeGeometry reads this layout back and
        /// accepts only major version 1.
        /// </summary>
        public string SerializeGeometry()
        {
            using (McStream stream = new McStream())
            {
                // Версия только увеличивается.
                stream.PutVersion(1, 0);
                stream.PutInt(m_listRanges.Count);
                foreach (var it in m_listRanges)
                    it.WriteGeometry(stream);
                stream.WriteVersionBlockEnd();
                return stream.ToString();
            }
        }
        /// <summary>
        /// Returns false without changing anything if the data is empty, cannot be parsed into a
        /// stream, has a major version other than 1, or if TryModify fails. Existing ranges are
        /// reused by index, extra ranges are created, and leftover old ranges are erased. For
        /// example, with 3 old ranges and 2 in the data, ranges 0 and 1 are overwritten and range 2
        /// gets OnErase. With 2 old ranges and 4 in the data, two are reused and two new ones have
        /// their mark notes rebuilt.
        /// </summary>
        public bool DeserializeGeometry(string sData)
        {
            if (sData == null)
                return false;
            if (string.IsNullOrEmpty(sData))
                return false;

            McStream stream = McStream.FromString(sData);
            if (stream == null)
                return false;
            short majorVersion, minorVersion;
            if (!stream.GetVersion(out majorVersion, out minorVersion))
                return false;
            if (majorVersion != 1)
                return false;
            if (!TryModify())
                return false;

            int rangesCount;
            stream.GetInt(out rangesCount);

            // The old ranges are copied into an array before the list is cleared, so they can be
            // reused by index and the unused ones found afterwards.
            RfRange[] oldRanges = m_listRanges.ToArray();
            List<RfRange> readIntoExisting = new List<RfRange>();
            m_listRanges.Clear();

            for (int idx = 0; idx < rangesCount; ++idx)
            {
                RfRange range = null;
                // Будем по мере возможности перезаписывать имеющиеся диапазоны.
                if (idx < oldRanges.Length)
                {
                    range = oldRanges[idx];
                    // Setting the slot to null marks that range as reused, so the erase loop below
                    // skips it.
                    oldRanges[idx] = null;
                }
                else
                {
                    range = new RfRange(this);
                    readIntoExisting.Add(range);
                }
                m_listRanges.Add(range);
                range.ReadGeometry(stream);
            }

            // Only the newly created ranges, collected in readIntoExisting, get their mark note
            // rebuilt. Each call is wrapped on its own, so one failure is logged and the remaining
            // ranges are still processed.
            foreach (var it in readIntoExisting)
            {
                try
                {
                    it.RebuildMarkNote();
                }
                catch (System.Exception fEx)
                {
                    KmUtil.DbgErrMsg(fEx.ToString());
                }
            }
            // Old ranges that were not reused are erased here, and each failure is only logged.
            foreach (var it in oldRanges)
            {
                try
                {
                    if (it != null)
                        it.OnErase();
                }
                catch (System.Exception fEx)
                {
                    KmUtil.DbgErrMsg(fEx.ToString());
                }
            }

            // The version block is closed only after all ranges are read. GeometryChanged makes
            // the next OnUpdate rebuild dimensions and redraw the host view.
            stream.ReadVersionBlockEnd();
            m_StateFlags |= RfStateFlags.GeometryChanged;
            return true;
        }
        #endregion

        #region Переопределение методов McEntity, McObjectBase

        /// <summary>
        /// Refuses the edit with a failure code while an external editor is active or when the
        /// license check fails; otherwise the edit is allowed.
        /// </summary>
        public override hresult OnEdit(Point3d pnt, McEntity.EditFlags lFlag)
        {
            if (McNativeGate.IsExternalEditorActive())
                return unchecked((hresult)0x80070005L);

            if (!KmMain.IsRfLicensed(true))
                return unchecked((hresult)0x80070005L);
            return 0;
        }

        /// <summary>
        /// ЛПУ - верх вдоль У, на запад Х
        /// </summary>
        public override bool GetECS(out Matrix3d tfm)
        {
            // Сохраняем m_Tfm вдоль 0У, т.к. в базе используется трансформированная.
            tfm = m_tfm; 

            // Уберём масштабирование в dcs_ecs
            Point3d basePoint = default(Point3d);
            // The result is m_tfm pre-multiplied by a uniform scaling of 1/DScale about the
            // matrix's own origin. For example, with DScale 2 and an origin at (10,0,0), a point
            // at (30,0,0) ends up at (20,0,0). The method returns true in every case.
            Vector3d X = default(Vector3d), Y = default(Vector3d), Z = default(Vector3d);
            m_tfm.GetCoordinateSystem(ref basePoint, ref X, ref Y, ref Z);
            Matrix3d scaling = Matrix3d.Scaling(1.0 / DbEntity.DScale, basePoint);
            tfm = tfm.PreMultiplyBy(scaling);

            return true;
        }


        /// <summary>
        /// ECS - dcs
        /// </summary>
        private bool GetInversedECS(out Matrix3d tfm)
        {
            // Inverts the ECS matrix and passes on GetECS's result flag.
            Matrix3d ecs;
            bool result = GetECS(out ecs);
            tfm = ecs.Inverse();
            return result;
        }

        /// <summary>
        /// Returns a failure code for an instance without an id. ScaleChanged marks the geometry as
        /// changed and lets each range react. Regenerate also marks the cache as old, so OnUpdate
        /// rebuilds the trajectory and source geometries. Rebuild refreshes the string id from the
        /// current id.
        /// </summary>
        public override hresult OnEvent(McEntity.Events ev, object param)
        {
            if (this.ID.IsNull)
                return unchecked((hresult)0x80004005L);
            switch (ev)
            {
                case McEntity.Events.ScaleChanged:
                    {
                        m_StateFlags |= RfStateFlags.GeometryChanged;
                        foreach (var it in this.m_listRanges)
                            it.OnScaleChanged();
                        break;
                    }
                case McEntity.Events.Regenerate:
                    {
                        this.GeomCacheIsOld = true;
                        this.m_StateFlags |= RfStateFlags.GeometryChanged;
                        break;
                    }
                case McEntity.Events.Rebuild:
                    {
                        m__strID = ID.ToString();
                        break;
                    }
                default:
                    break;
            }
            return 0;
        }
        public override hresult OnEventEx(McEntity.EventsEx evEx, object param1, object param2)
        {
            // после Copy
            if (evEx == McEntity.EventsEx.Transfered)
            {
                // After a transfer, the object node is flagged to be created again and the
                // projection-from-center flag is cleared. The base handler is still called for
                // every event.
                m__bNeedCreateObjectNode = true;
                m_bProjFromCenter = false;
            }
            return base.OnEventEx(evEx, param1, param2);
        }

        /// <summary>
        /// Takes BeforeCutGeometry, transforms each item by the ECS matrix into drawing
        /// coordinates, and returns that same list.
        /// </summary>
        List<EntityGeometry> GetCachedBeforeCutGeometry_dcs()
        {
            List<EntityGeometry> source = this.BeforeCutGeometry;
            Matrix3d toDcs;
            GetECS(out toDcs);
            foreach (var it in source)
                it.TransformBy(toDcs);
            return source;
        }

        /// <summary>
        /// Finds the cached geometry nearest to the point. For an arc, if the point is closer to
        /// the centre than to the arc, Data 2 marks a centre snap. Otherwise Data 1 holds the curve
        /// parameter of the closest point. For example, with an arc of radius 10 and a point 2 from
        /// the centre, the distances are 2 and 8, so the centre is chosen. Returns null when there
        /// is no geometry, because GSMarker then stays at -1.
        /// </summary>
        public override McGeomParam OnGetParamAtPoint(Point3d pnt)
        {
            McGeomParam param = new McGeomParam();
            param.ID = this.ID;
            param.Param = 0.0;
            param.GSMarker = -1;

            List<EntityGeometry> geom = GetCachedBeforeCutGeometry_dcs();

            double distance = double.MaxValue;
            // -1 means no geometry has been picked yet; it stays -1 when the cache is empty.
            int minDistId = -1;
            for (int i = 0; i < geom.Count; ++i)
            {
                double d = geom[i].DistanceTo(pnt);
                if (Util.FLT(d, distance))
                {
                    distance = d;
                    minDistId = i;
                }
            }

            if (minDistId > -1)
            {
                EntityGeometry g = geom[minDistId];
                Point3d closestPoint = g.GetClosestPointTo(pnt);
                CircArc3d arc = g.CircArc;
                if (arc != null)
                {
                    double distToCenter = pnt.DistanceTo(arc.Center);
                    double distanceToGeomParam = pnt.DistanceTo(closestPoint);

                    if (Util.FLT(distToCenter, distanceToGeomParam))
                    {
                        param.GSMarker = g.GSMarker;
                        param.Data = 2;
                    }
                }

                // Data is 2 only when the arc-centre case was chosen above; every other case falls
                // through to the parameter lookup.
                if (param.Data != 2L)
                {
                    double currentParam;
                    // If the parameter cannot be found, 0.0 is used and the marker is still set,
                    // so the snap remains valid.
                    if (g.GetParamAtPoint(closestPoint, out currentParam))
                        param.Param = currentParam;
                    else
                        param.Param = 0.0;
                    param.GSMarker = g.GSMarker;
                    param.Data = 1;
                }
            }

            if (param.GSMarker < 0)
                return null;
            return param;
        }

        /// <summary>
        /// Reverses OnGetParamAtPoint over the same drawing-coordinate cache. It looks for the
        /// first geometry whose GSMarker matches. Data 2 returns the arc centre. Otherwise it
        /// returns the point at the stored parameter, or the centre of the bounding box if that
        /// fails. The result is a failure code when the id differs, no marker matches, or neither
        /// point can be found.
        /// </summary>
        public override hresult OnGetPointAtParam(ref Point3d pnt, McGeomParam param, ref EntityGeometry geom)
        {

            if (param == null || param.ID != this.ID)
                return unchecked((hresult)0x80004005L);

            Point3d p = default(Point3d);
            foreach (var it in GetCachedBeforeCutGeometry_dcs())
            {
                if (it.GSMarker != param.GSMarker)
                    continue;

                // geom
                if (geom != null)
                    geom = (EntityGeometry)it.Clone();
                // A clone is written back only when the caller passed a non-null geom.
                if (param.Data == 2)
                {
                    CircArc3d arc = it.CircArc;
                    if (arc != null)
                    {
                        pnt = arc.Center;
                        return 0;
                    }
                }

                if (it.GetPointAtParam(param.Param, ref p))
                    pnt = p;
                else
                {
                    var box = it.OrthoBndBlock;
                    if (box != null)
                        pnt = box.Center;
                    else
                        return unchecked((hresult)0x80004005L);
                }

                return 0;
            }
            return unchecked((hresult)0x80004005L);
        }
        #endregion

        #region Отрисовка
        /// <summary>
        /// Builds the geometry to draw and refills Contours every time. The distribution view is
        /// used for the SourceObject and Schematic presentations and for the Front projection. Any
        /// other projection uses the projection geometry, falling back to the distribution view
        /// when that returns null. Nothing is drawn if both return null.
        /// </summary>
        public override void OnDraw(GeometryBuilder dc)
        {
            if (dc == null)
                return;

            dc.Clear();
            Contours.Clear();

            List<Polyline3d> contours = null;
            List<EntityGeometry> geoms = null;

            if ((this.m_presentationMode == RfPresentationMode.SourceObject) 
                || (this.m_presentationMode == RfPresentationMode.Schematic)
                || (this.m_projection == RfProjectionView.Front))
            {
                geoms = GetDistributionViewGeometry(out contours);
            }
            else if (this.m_projection != RfProjectionView.Front)
            {
                geoms = GetProjectionGeometry(m_projection, out contours);
                if (geoms == null)
                    geoms = GetDistributionViewGeometry(out contours);
            }
            
            if (geoms == null)
                return;

            if (contours != null)
                Contours.AddRange(contours);


            List<EntityGeometry> hatchGeoms = new List<EntityGeometry>();
            // Splits the geometry through a copied array so that items with hatch geometry move to
            // the end. The original order is kept within each group, so hatches are drawn after
            // all other geometry.
            EntityGeometry[] copyContours = geoms.ToArray();
            geoms.Clear();

            foreach (var it in copyContours)
            {
                if  (it.HatchGeom != null)
                    hatchGeoms.Add(it);
                else
                    geoms.Add(it);
            }
            geoms.AddRange(hatchGeoms);

            for (int i = 0; i < geoms.Count; ++i)
            {
                EntityGeometry g = geoms[i];
                dc.Color = g.Color;
                dc.LineWidth = g.Weight;
                dc.LineType = g.LineType;
                dc.LineTypeScale = g.LineTypeScale;
                // The second argument counts from 1 in the reordered sequence, so a hatch's number
                // depends on how many non-hatch items come before it.
                dc.DrawGeometry(g, i + 1);
            }
        }
        #endregion

        #region Ассоциативность
        /// <summary>
        /// Reacts to changes and erasures of linked objects. When the trajectory changes, the
        /// source objects move with it, the new curve is stored, and dimensions are hidden unless
        /// the trajectory is linear and perpendicular. When the source changes, the cache is marked
        /// old and non-Front/Section bar projections are reset to Front. When the trajectory is
        /// erased, the presentation switches to FullView. When the source is erased, this entity is
        /// erased. When a mark note is erased, its id is reset.
        /// </summary>
        public override void OnPersistentReactor(McDbObject ent, bool erased)
        {
            if (ent == null || ent.ID.IsNull)
                return;
            if (!erased) // Не стёрт
            {
                // Меняется 
                if (ent.ID == m_distributionTrajectoryGeomId)
                {
                    DbGeometry geom = m_distributionTrajectoryGeomId.GetObjectOfType<DbGeometry>();
                    if (geom != null)
                    {
                        Curve3d curve = geom.Geometry.AsCurve();

                        MoveSourceObjectsByNewTrajectoryCurve(curve);

                        SetTrajectoryGeometry(curve);
                        if (!IsTrajectoryLinearAndPerpendicular())
                            ShowDimensions = false;
                    }
                }
                else if (m_sourceObjId == ent.ID)
                {
                    GeomCacheIsOld = true;
                    RfBarInstance sourceBar = SourceRfBar;
                    if (sourceBar != null
                        && sourceBar.Projection != RfProjectionView.Front
                        && sourceBar.Projection != RfProjectionView.Section)
                    {
                        SetProjection(RfProjectionView.Front);
                    }
                }
                // Меняется диапазон и/или его примечание
                else
                {
                    // Each range is checked for three roles in turn. The continue statements stop
                    // a range that matched its range object or mark note from also having its
                    // dimension offsets saved.
                    foreach (var it in this.m_listRanges)
                    {
                        if (it.RangeObjectId == ent.ID)
                        {
                            it.SaveRangeObjectOffset();
                            continue;
                        }
                        if (it.MarkNoteID == ent.ID) 
                        {
                            KmMain.RegObjectToUpdateDependedObject(this.ID, ent.ID);
                            continue;
                        }
                        it.SaveDimensionOffset(ent.ID);
                    }
                }
            }
            else
            {
                if (ent.ID == m_distributionTrajectoryGeomId)
                {
                    Presentation = RfPresentationMode.FullView;
                    return;
                }

                if (m_sourceObjId == ent.ID)
                {
                    // TryModify comes before any field changes, and the source id is cleared
                    // before this entity erases itself.
                    TryModify();
                    m_sourceObjId = McObjectId.Null;
                    this.GeomCacheIsOld = true;
                    DbEntity.Erase();
                    return;
                }
                foreach (var it in this.m_listRanges)
                {
                    if (it.MarkNoteID != ent.ID)
                        continue;

                    it.ResetMarkNoteID();
                    // Dependents are registered once for every range whose mark note was erased.
                    KmMain.RegObjectToUpdateAllDependedObjects(this.ID);
                }
            }
        }

        /// <summary>
        /// Compares the stored trajectory, mapped to drawing coordinates by the ECS, with the new
        /// curve and returns if they are equal. Otherwise it builds a displacement between the
        /// start points and, when allowed, a rotation by the angle between the start tangents, then
        /// applies both to the source entity. For example, if the start moves from (0,0) to (100,0)
        /// with the same direction, the result is a pure 100-unit shift along X.
        /// </summary>
        void MoveSourceObjectsByNewTrajectoryCurve(Curve3d newCurve)
        {
            if (newCurve == null)
                return;

            Curve3d oldCurve = m_distributionTrajectoryGeom.AsCurve();

            if (oldCurve == null)
                return;

            Matrix3d ecs;

            GetECS(out ecs);

            // The stored curve is cloned before transforming, so the cached trajectory geometry
            // itself stays unchanged.
            oldCurve = (Curve3d)oldCurve.Clone();
            oldCurve.TransformBy(ecs);

            if (oldCurve.IsEqualTo(newCurve))
                return;

            #region Calculate matrix
            Interval interv = newCurve.GetInterval();
            List<Vector3d> vects = default;
            Point3d pnt = newCurve.EvalPoint(interv.Lower, 1, ref vects);
            // If no derivative comes back, the Y axis is used as the tangent.
            Vector3d lVec = vects.Count > 0 ? vects[0] : Vector3d.YAxis;
            interv = oldCurve.GetInterval();
            Point3d bPnt = oldCurve.EvalPoint(interv.Lower, 1, ref vects);
            Vector3d bVec = vects.Count > 0 ? vects[0] : Vector3d.YAxis;

            Matrix3d matrix = Matrix3d.Identity;

            Vector3d displ = pnt - bPnt;
            bool fl_displ = false;

            if (!displ.IsZeroLength(KmUtil.Tol))
            {
                fl_displ = true;
                matrix = Matrix3d.Displacement(displ);
            }

            bool fl_rot = false;
            // Rotation applies when rotate-perpendicularly is set, or when the source bar is shown
            // in any projection other than Front.
            bool fl_rotPerp = m_bRotatePerpendicularly || (SourceRfBar != null && SourceRfBar.Projection != RfProjectionView.Front);


            if (fl_rotPerp)
            {
                // Разница углов между линиями траектории - для угла поворота 
                double alpha = lVec.GetAngleTo(bVec);

                if (!Util.FEQ(Math.Abs(alpha), 0.0))
                {
                    fl_rot = true;
                    //	вторая полилиния
                    Matrix3d M1 = Matrix3d.Rotation(alpha, bVec.CrossProduct(lVec).GetNormal(), pnt);
                    matrix = matrix.PreMultiplyBy(M1);
                    // ориентация проекции объекта -вдоль оси оси

                }
            }
            #endregion

            // If the start point did not move and no rotation was built, the source entity is left
            // untouched.
            if (!fl_displ && !fl_rot) return;

            var src = SourceDbEntity;
            if (src != null)
                src.Transform(matrix);
        }

        /// <summary>
        /// Calls TryModify(0), ignores its result and returns true.
        /// </summary>
        public bool TryModify()
        {
            //McEntity.TryModify internally call McSetCurrentUndoMode( McUndoMode.Off )
            // and produce discreeteInterruptions.
            this.TryModify(0);
            return true;
        }
        #endregion

        #region Перерисовка экранной графики статического DbEntity
        /// <summary>
        /// Keeps the string id in step with the id, and fails when there is no document. Source
        /// objects are visible only when this entity is visible and the presentation is
        /// SourceObject. It refreshes the snap parameters, rebuilds cached geometry if it is old,
        /// and handles a pending geometry change. Then it updates each range and rebuilds mark
        /// notes if they are flagged.
        /// </summary>
        public override hresult OnUpdate()
        {
            if (!this.ID.IsNull && m__strID == null)
                this.m__strID = ID.ToString();

            if (this.DbEntity.DocumentID.IsNull)
                return unchecked((hresult)0x80004005L);

            #region Visibility

            double vis = 1;
            if (Util.FEQ(DbEntity.Visibility, 0) || m_presentationMode != RfPresentationMode.SourceObject)
                vis = 0;
            
            SetSourceObjectVisibility(vis);
            #endregion

            RefreshSnapParameters(out Curve3d trajGeom, out Vector3d trajStartDir);

            if (m_bGeomCacheIsOld)
            {
                if (trajGeom != null)
                {
                    // The trajectory is reversed before it is stored, so the stored geometry
                    // follows the reverse flag.
                    if (this.m_bReverseTrajectory)
                        trajGeom = trajGeom.ReverseParam();
                    
                    SetTrajectoryGeometry(trajGeom, true);
                }

                RefreshSourceObjectsGeometries();
            }

            #region Перестроение траектории, синхронизация с видами и кэширование контуров деталей.

            if ((RfStateFlags.GeometryChanged & m_StateFlags) != 0)
            {
                DbEntity.AddChangesFlags(2u);

                var id = ID;
                if (!id.IsNull)
                {
                    KmViewInstance hostView = HostViewInst;
                    if (hostView != null)
                    {
                        // Joint views are excluded from the host view redraw.
                        if (!(hostView is KmJointInstance))
                        {
                            hostView.Redraw(false);
                        }
                    }
                }

                foreach (var it in m_listRanges)
                    it.RebuildDimensions();

                KmMain.RegObjectToUpdateAllDependedObjects(this.ID);
                TryModify();
                // The flag is cleared only after every step above, so if one of them throws, the
                // next update tries again.
                m_StateFlags &= ~RfStateFlags.GeometryChanged;
            }
            #endregion

            // Примечание не перестраивается при смене вида.
            foreach (var it in m_listRanges)
                it.OnUpdate();

            // Примечания всех диапазонов.
            if ((m_StateFlags & RfStateFlags.MarkNoteChanged) != 0)
            {
                RebuildMarkNotes();
            }
            return 0;
        }

        /// <summary>
        /// Does nothing in in-place mode, without a document, or when TryModify reports false. The
        /// flag is cleared before the ranges rebuild, so a rebuild that raises the flag again
        /// leaves it set for the next update.
        /// </summary>
        void RebuildMarkNotes()
        {
            if (this.m__bInPlaceMode)
                return;
            if (this.DbEntity.DocumentID.IsNull)
                return;

            // SetImplied subEnt can fails if curent DB is Reader.
            if (!TryModify())
                return;

            m_StateFlags &= ~RfStateFlags.MarkNoteChanged;
            foreach (var it in m_listRanges)
                it.RebuildMarkNote();
        }
        #endregion
    }
}
