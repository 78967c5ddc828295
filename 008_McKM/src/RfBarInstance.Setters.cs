/*
 * Setters and shape builders for a modelled reinforcement bar. Most public setters first check
 * whether the value really changes and return false when it does not. They call TryModify before
 * writing any field, then raise bits in m_StateFlags (GeometryChanged, MarkNoteChanged) so later
 * update code knows what to refresh. Properties held by the meta object (RfMetaObj) and its host
 * group are forwarded there, and a separate meta bar is created when the current one is shared by
 * several insertions. The base shape and knots can be turned into strings and read back for
 * synchronization, and the base shape is stored in local coordinates. The result shape is built
 * from that base shape by bending at the knots, adding anchor overhangs and attaching anchors, and
 * the ECS variants transform it to global coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.CustomObjectBase;
using Constants = Pelvira.Constants;

namespace McKM
{
    // моделируемый стержень
    public partial class RfBarInstance : McOverlappedBase, IMcDynamicProperties, IRfGenericObjInst, IRfDependedObjectsUpdater
    {
        // при успехе записывает диаметр относительно текущего класса
        // для данного класса класса или для ближайшего если диаметру соответствуют разные классы
        public bool SetStandardClass(string standardClass)
        {
            // Without a table for the current standard nothing is looked up. The row is chosen for
            // the requested class but measured against the bar's current diameter, so the diameter
            // stays as close as the table allows.
            if (!RfBarGost.TryGetGost(Standard, out RfBarGost gost))
                return false;

            // A failed lookup leaves the bar untouched. Success hands the whole row to SetByGost,
            // which writes standard, class, mass, radius and bend coefficient together.
            if (!gost.TryGetNearestSizes(standardClass, this.Diameter, out RfBarGostSizes gostSizes))
                return false;

            return SetByGost(gostSizes);
        }

        /// <summary>
        /// Keeps the current standard and class and snaps the requested value to the nearest size
        /// the table lookup returns, instead of rejecting a diameter the table does not list.
        /// </summary>
        public bool SetDiameterByGost(double value)
        {
            if (!RfBarGost.TryGetGost(Standard, out RfBarGost gost))
                return false;

            if (!gost.TryGetNearestSizes(StandardClass, value, out RfBarGostSizes gostSizes))
                return false;

            return SetByGost(gostSizes);
        }

        public bool SetByGost(RfBarGostSizes gostSizes)
        {
            // A zero or negative diameter is rejected before TryModify, so no modification is
            // opened for it.
            if (Util.FLE(gostSizes.Diameter, 0))
                return false;

            // No-op check over every value written below. False here means "nothing changed", so
            // callers cannot tell it apart from a rejected row.
            if (m_sStandard == gostSizes.Standard
                && m_sStandardClass == gostSizes.StandardClass
                && Util.FEQ(m_rMassPerUnit, gostSizes.RunningMeterMass)
                && Util.FEQ(Diameter, gostSizes.Diameter)
                && StrBendRadius == gostSizes.BendRadiusCoefficient
                )
                return false; // no changes

            if (!TryModify())
                return false;

            m_sStandard = gostSizes.Standard;
            m_sStandardClass = gostSizes.StandardClass;

            m_rMassPerUnit = gostSizes.RunningMeterMass;
            // Only the radius is stored; Diameter is compared against the row above. A 12 row
            // gives m_rRadius = 6.
            m_rRadius = gostSizes.Diameter * 0.5;
            StrBendRadius = gostSizes.BendRadiusCoefficient;
            // A new diameter or bend coefficient changes how the end anchors fit, so the end knots
            // are refitted before the geometry flag is raised.
            UpdateAnkersKnots();

            m_StateFlags |= RfStateFlags.GeometryChanged;

            // While KmProjAdapter reports a property sync in progress, the meta object is not
            // pushed again from here.
            if (!KmProjAdapter.IsSyncPropsNow)
            {
                RfMetaBar rfMetaObj = RfMetaObj;
                if (rfMetaObj != null)
                {
                    // синхронизируем т.к. длина и вес меняются - меняется и размер
                    rfMetaObj.SyncWithObject(this);
                }
            }

            return true;
        }

        private void UpdateAnkersKnots()
        {
            // Anchors are refitted only in the front projection; other projections leave the knots
            // as they are.
            if (m_projection != RfProjectionView.Front)
                return;

            if (m_listKnots.Count == 0)
                return;

            // The first knot carries the start anchor.
            m_listKnots[0].TryFixAnker();

            // With a single knot, first and last are the same, so it is not fixed a second time.
            if (m_listKnots.Count == 1)
                return;

            m_listKnots[m_listKnots.Count - 1].TryFixAnker();
        }

        // сериализация
        public string SerializeBaseShapePolyline()
        {
            // Writes the stored polyline as is, which is in the bar's local coordinate system, the
            // same form DeserializeBaseShape reads back.
            return m_plBaseShape.SerializeToString();
        }

        // запись полилинии
        public bool DeserializeBaseShape(string sData)
        {
            if (sData == null)
                return false;

            Polyline3d plReadBaseShape = null;
            // A parse exception is logged and then handled the same way as a null result below.
            try
            {
                plReadBaseShape = Polyline3d.CreateFromString(sData);
            }
            catch (Exception e)
            {
                KmUtil.DbgErrMsg(e.ToString());
            }

            if (plReadBaseShape == null)
                return false;

            // Fewer than two points cannot describe a bar, so such data is refused before
            // TryModify.
            if (plReadBaseShape.Points.Count < 2)
                return false;

            if (!TryModify())
                return false;

            // при синхронизации на вид сечения смещаем введённую линию к центру сечения
            RfDistributionInstance distrInst = GetParentDistribution();
            // On a section view of the parent distribution, only the shape is taken over and the
            // position is kept. The new polyline is moved by the difference of bounding-box
            // centres; for example, an old centre at (0,0) and a new one at (5,0) shift it by
            // (-5,0). An empty current shape skips this step.
            if (distrInst != null && distrInst.IsSectionProjection() && m_plBaseShape.Points.Count > 0)
            {
                Vector3d vecDelta = plReadBaseShape.boundBlock().Center - m_plBaseShape.boundBlock().Center;
                plReadBaseShape.TransformBy(Matrix3d.Displacement(-vecDelta));
            }

            // Old vertices are cleared before the new geometry is added. Knots are rebuilt
            // afterwards because the point count may have changed.
            m_plBaseShape.Vertices.Reset(true);
            m_plBaseShape.AddGeometry(plReadBaseShape);

            RebuildKnots();

            m_StateFlags |= RfStateFlags.GeometryChanged;

            return true;
        }

        public string SerializeKnots()
        {
            using (McStream stream = new McStream())
            {
                // Format 1.1: minor version 1 means the source object id follows, and
                // DeserializeKnots uses it to recognise its own data.
                stream.PutVersion(1, 1);
                stream.PutId(ID, McObjectId.TypeModifier.MT_Hard);

                // The count comes first and the knots follow in list order; the reader depends on
                // this order.
                stream.PutInt(m_listKnots.Count);
                for (int i = 0; i < m_listKnots.Count; i++)
                {
                    m_listKnots[i].WriteForSync(stream);
                }

                stream.WriteVersionBlockEnd();

                return stream.ToString();
            }
        }

        public bool DeserializeKnots(string sData)
        {
            // Empty input, an unreadable stream or a major version other than 1 is refused before
            // any modification.
            if (string.IsNullOrEmpty(sData))
                return false;

            McStream stream = McStream.FromString(sData);
            if (stream == null) 
                return false;

            if (!stream.GetVersion(out short main, out short minor))
                return false;

            if (main != 1)
                return false;

            int iCount;

            // Minor version 0 carries no id and is applied as is.
            if (minor == 1)
            {
                McObjectId idReference = default;
                stream.GetId(ref idReference);
                // Data this same bar wrote is ignored with false, so a bar never re-applies its
                // own knots.
                if (idReference == ID)
                    return false;
            }

            if (!TryModify())
                return false;

            // The count is read only after TryModify, once the bar is open for writing.
            stream.GetInt(out iCount);
            // Only knots both sides have are updated. With 5 knots in the stream and 3 on the bar,
            // the first 3 records are read and the remaining 2 are not read here.
            iCount = Math.Min(iCount, m_listKnots.Count);
            for (int i = 0; i < iCount; i++)
            {
                m_listKnots[i].ReadForSync(stream);
            }

            stream.ReadVersionBlockEnd();

            return true;
        }

        private void SetBasePointOffset(Vector3d vecOffset)
        {
            // Offsets are not forwarded in in-place mode, for objects without an ID, or when the
            // offset is shorter than KmUtil.Tol.
            if (InPlaceMode)
                return;

            if (ID.IsNull || vecOffset.IsZeroLength(KmUtil.Tol))
                return;

            RfMetaBar rfMetaObj = RfMetaObj;
            // Forwarding only happens when the meta bar synchronizes geometry and has a base
            // projection node to carry the value.
            if (rfMetaObj != null && rfMetaObj.SyncGeom && rfMetaObj.BasePrjNode != null)
            {
                // смещения храним в локальной системе координат провайдера
                GetInversedECS(out Matrix3d matOCStoECS);
                // The inverse ECS turns the object-space offset into local ECS coordinates;
                // ApplyBasePointOffset applies the opposite transform when the value comes back.
                vecOffset = vecOffset.TransformBy(matOCStoECS);

                // проброс в провайдер - будет вызвана функция Rebuild - там мы и оффсетим объект
                rfMetaObj.BasePrjNode.ObjectProperties["rfVecOffset"] = vecOffset;
            }
        }

        /// <summary>
        /// Receives an offset stored in the provider's local system (see SetBasePointOffset),
        /// converts it back with the forward ECS and moves the entity. On section projections of a
        /// parent distribution it does nothing.
        /// </summary>
        public void ApplyBasePointOffset(Vector3d vecOffset)
        {
            RfDistributionInstance distrInst = GetParentDistribution();
            if (distrInst != null && distrInst.IsSectionProjection())
                return;

            // смещение переводим из локальной системы координат провайдера
            GetECS(out Matrix3d matECStoOCS);
            vecOffset = vecOffset.TransformBy(matECStoOCS);

            DbEntity.Transform(vecOffset);
        }

        public bool SetBaseShape(Curve3d curve)
        {
            // A null curve is refused before any modification.
            if (curve == null)
                return false;

            if (!TryModify())
                return false;

            m_plBaseShape.Vertices.Reset(true);

            if (!m_plBaseShape.AddGeometry(curve))
                return false;

            // в случае если задана замкнутая полилиния, мы должны её разомкнуть,
            // но только в том случае, если конечные координаты и начальные равны
            if (m_plBaseShape.ClosedLogically && KmUtil.Equ(m_plBaseShape.Points[0], m_plBaseShape.Points.Last()))
                m_plBaseShape.SetClosed(false);

            // Knots are rebuilt from the new points, and the transform is then initialised from
            // the first point. Its inverse moves the polyline into local coordinates, which is the
            // form every getter below expects.
            RebuildKnots();

            InitTfmByPoint(m_plBaseShape.Points.FirstPoint);

            // храним полилинию в локальной системе координат
            GetInversedECS(out Matrix3d matToLocal);
            m_plBaseShape.TransformBy(matToLocal);

            m_StateFlags |= RfStateFlags.GeometryChanged;

            // The raised flag and SyncGeometry propagate the new shape after the local polyline is
            // in place.
            SyncGeometry();
            return true;
        }

        /// <summary>
        /// Copies all persisted state of another bar by writing it to an in-memory stream and
        /// reading it back into this one. Copying from null or from itself is refused.
        /// </summary>
        public bool Set(RfBarInstance other)
        {
            if (other == null || other == this)
                return false;

            if (!TryModify())
                return false;

            using (McStream stream = new McStream())
            {
                other.write(stream);
                // The stream must be rewound so that read starts at the data just written.
                stream.SeekStart();
                read(stream);
            }

            return true;
        }

        /// <summary>
        /// Changing the position may move this insertion to another meta object, so the checks run
        /// from the cheapest up to TryModify.
        /// </summary>
        public bool SetPartPosition(string value)
        {
            RfMetaObject rfMetaObj = RfMetaObj;
            if (rfMetaObj == null)
                return false;

            // An unchanged position returns false without touching anything.
            if (value == rfMetaObj.PartPosition)
                return false;

            KmGroup hostGroup = rfMetaObj.HostGroup;
            if (hostGroup == null)
                return false;

            if (!TryModify())
                return false;

            // When the group numbers every object, the value must be an integer and becomes the
            // assembly position. For example, "12" is accepted and "12a" returns false.
            if (hostGroup.ShowAllObjsPosNum)
            {
                if (!int.TryParse(value, out int newValue))
                    return false;

                return rfMetaObj.SetAsmPosition(newValue);
            }

            // The current meta object is registered with KmMain through RegErasedRfMetaObject
            // before this insertion can leave it.
            KmMain.RegErasedRfMetaObject(rfMetaObj);

            // попробуем найти такой объект среди объектов группы
            RfMetaObject destObj = hostGroup.GetContainedRfMetaObjectByPosition(value, rfMetaObj.BaseTypeID, rfMetaObj.SubTypeID);
            bool bRes = false;
            // A meta object in the same group with this position and the same base and sub type
            // exists, so this insertion is bound to it and the two are merged.
            if (destObj != null)
            {
                // если нашли такой объект то связываем эту вставку с найденым объектом

                // при объединении объектов следует отключить синхронизацию геометрии
                // т.к. в этом случае идеи объекта объединятся в одну вставку
                if (destObj is RfMetaBar destBarObj)
                {
                    // Geometry sync is switched off on the target, because merged insertions share
                    // one meta bar.
                    destBarObj.SetSyncGeom(false);
                }

                // The project node of this entity is bound to the existing meta object.
                bRes = destObj.BindObject(DbEntity.ProjectNode, true);
            }
            else if (rfMetaObj.GetBoundInsertionsCount(false) > 1)
            {
                // if we have more than one insertion - we don't want to break group on rf calculation
                bRes = CreateMetaBarAndBindObject(hostGroup, rfMetaObj.SubTypeID, out RfMetaBar newMetaBar);
                if (bRes)
                    newMetaBar.SetPartPosition(value);
            }
            else
            {
                // в обратном случае просто берём и модифицируем параметры расположения объекта в группе
                bRes = rfMetaObj.SetPartPosition(value);
            }

            // When the position is set on the meta object directly, every insertion bound to it
            // gets the new position.
            return bRes;
        }

        public bool SetMarkType(RfBarMarkType value)
        {
            // The same mark type returns false before TryModify.
            if (value == m_markType)
                return false;

            if (!TryModify())
                return false;

            m_markType = value;
            // The note's second reference "rfSecMarkValue" is enabled only for the
            // NotePositionDiameterClass mark and cleared for every other type.
            RfExtensions.UpdateMarkNoteSecondReference(
                this, m_markNoteId, "rfSecMarkValue", m_markType == RfBarMarkType.NotePositionDiameterClass
                );
            m_StateFlags |= RfStateFlags.MarkNoteChanged;

            return true;
        }

        public bool SetObjType(string value)
        {
            // There is no TryModify here; the change is left entirely to the meta object.
            if (string.IsNullOrEmpty(value))
                return false;

            RfMetaObject rfMetaObj = RfMetaObj;
            if (rfMetaObj == null)
                return false;

            return rfMetaObj.SetObjectType(value);
        }

        private bool SetSubTypeId(string value)
        {
            if (string.IsNullOrEmpty(value))
                return false;

            RfMetaObject rfMetaObj = RfMetaObj;
            if (rfMetaObj == null)
            {
                // Without a meta object yet, the value is kept in m__sTempSubTypeId and reported
                // as set.
                m__sTempSubTypeId = value;
                return true;
            }

            return rfMetaObj.SetSubTypeId(value);
        }

        public bool SetSyncGeom(bool bValue)
        {
            RfMetaBar rfMetaObj = RfMetaObj;
            if (rfMetaObj == null)
                return false;

            // A value equal to the current one returns false. The change itself goes through the
            // meta bar together with this instance.
            if (rfMetaObj.SyncGeom == bValue)
                return false;

            return rfMetaObj.SetSyncGeom(bValue, this);
        }

        public bool SetUseInSpecification(bool value)
        {
            // Any exception while reading or writing the flag is reported as false.
            try
            {
                if (value == GetUseInSpecification())
                    return false;

                if (!TryModify())
                    return false;

                // Inclusion is stored through the static RfMetaObject.SetIncludeInCalc on this
                // entity.
                return RfMetaObject.SetIncludeInCalc(DbEntity, value);
            }
            catch
            {
                return false;
            }
        }

        public bool SetCalculationMode(RfCalculationMode value)
        {
            RfMetaBar rfMetaObj = RfMetaObj;
            if (rfMetaObj == null)
                return false;

            if (rfMetaObj.CalcMode == value)
                return false;

            KmGroup hostGroup = rfMetaObj.HostGroup;
            if (hostGroup == null)
                return false;

            if (!TryModify())
                return false;

            bool modified = false;
            // Manual mode on a meta bar shared by several insertions first gives this insertion
            // its own meta bar. RfMetaObj is then read again because the binding has changed.
            if (value == RfCalculationMode.Manual && rfMetaObj.GetBoundInsertionsCount(false) > 1)
            {
                modified |= CreateMetaBarAndBindObject(hostGroup, rfMetaObj.SubTypeID);
                rfMetaObj = RfMetaObj;
            }

            if (rfMetaObj == null)
                return false;

            // The result is true if the split or the mode change modified anything.
            modified |= rfMetaObj.SetCalcMode(value);
            return modified;
        }

        public bool SetPlaceMode(BarPlaceMode value)
        {
            // The same mode returns false before TryModify.
            if (value == m_placeMode)
                return false;

            if (!TryModify())
                return false;

            // для прутка вбок смысла нет, поэтому принудительно ставим сторону вида
            if (value == BarPlaceMode.Section)
                Projection = RfProjectionView.Section;
            else
                Projection = RfProjectionView.Front;
            // Projection follows the mode: Section mode uses the Section projection and every
            // other mode uses Front. It is set before m_placeMode.
            m_placeMode = value;

            return true;
        }

        public bool ChangeView(KmViewInstance viewInst)
        {
            return SetHostView(viewInst);
        }

        // данный метод лучше вызывать с проверками, т.к. он не транзакционный - изменения сразу в объект идут
        public bool SetHostView(KmViewInstance viewInst)
        {
            // A null view detaches the bar, and only while KmMain reports this object in copy
            // processing. The result of TryModify is not checked in this branch.
            if (viewInst == null)
            {
                if (!KmMain.IsObjectInCopyProcessing(ID))
                    return false;

                TryModify();
                m_IdHostView = McObjectId.Null;
                return true;
            }

            KmViewInstance oldViewInst = HostViewInst;
            KmView newViewDefinition = viewInst.KmV;

            // The same view instance whose definition is absent or already contains this insertion
            // counts as success with no change. Unlike the other setters, this returns true.
            if (oldViewInst != null
                && oldViewInst.ID == viewInst.ID
                && (newViewDefinition == null || newViewDefinition.ContainsInsertion(DbEntity.ProjectNode) > 0)
                )
                return true; // no change

            // The mark note is released from the old view before the bar moves.
            if (!m_markNoteId.IsNull && oldViewInst != null)
            {
                // открепим объект выноски от данного объекта
                oldViewInst.DereferenceDesignObject(m_markNoteId);
            }

            if (!TryModify())
                return false;

            // A new host view changes what is drawn, so geometry is flagged.
            m_StateFlags |= RfStateFlags.GeometryChanged;

            // применяем изменённый вид
            if (oldViewInst != null)
                oldViewInst.KmV.RemoveKmObjectById(this.ID, oldViewInst);

            // The ID is removed from the old definition and added to the new one, so the object is
            // listed in only one view.
            m_IdHostView = viewInst.ID;
            // A view instance without a definition still becomes the host, but is not listed
            // anywhere.
            newViewDefinition?.AddKmObjectById(this.ID);

            // The mark note follows the bar to the new view.
            if (!m_markNoteId.IsNull)
            {
                // привязываем объект выноски к данному объекту
                viewInst.ReferenceDesignObject(m_markNoteId);
            }

            return true;
        }

        // попытка сменить вид на вид, ближайший к координатам
        // на вход функции также могут подать закэшированные виды, что ускорит работу алгоритма
        // поиска видов в пространствах листа
        public bool TrySetNearestView(KmProject proj, Dictionary<Guid, List<KmViewInstance>> viewsCache)
        {
            // Only bars that have no host view yet get one. The document must be a layout or the
            // model.
            if (proj == null || HostViewInst != null)
                return false;

            // получим документ объекта
            McDocument doc = DbEntity.Document;
            if (doc == null)
                return false;

            if (!doc.IsLayout && !doc.IsModel)
                return false;

            // проамповаем текущую координату набора арматуры
            Point3d ptMid = GetSectionCenter();
            KmViewInstance newViewInst;

            RfMetaBar rfMetaObj = RfMetaObj;
            if (rfMetaObj == null)
            {
                // Without a meta object, the closest view is searched across the RF, KM and AC
                // project types. The group found there receives the insertion and a new "PartRod"
                // meta bar.
                KmProject.PrjType[] arrTypes = new KmProject.PrjType[] { KmProject.PrjType.RF, KmProject.PrjType.KM, KmProject.PrjType.AC };
                newViewInst = proj.GetOrCreateClosestViewInstanceAndGroup(doc, ptMid, false, false, arrTypes, out KmGroup rfGroup);
                if (rfGroup == null)
                    return false;

                // объединяем в стандартной группе
                rfGroup.CreateRfObjInsertion(DbEntity);

                // и сразу метаобъект создаём
                CreateMetaBarAndBindObject(rfGroup, "PartRod");

                // в случае распределений эти вставки так же будут перемещены в новую группу
                RfDistributionInstance distr = GetParentDistribution();
                // Insertions of a parent distribution are moved to the new group as well.
                if (distr != null)
                    distr.AttachObjectNodeToSourceBarInsertion(false);
            }
            else
            {
                KmGroup objHostGroup = rfMetaObj.HostGroup;
                if (objHostGroup == null)
                    return false;

                List<KmViewInstance> viewList = null;
                // The cache is keyed by group ID, so bars of one group load the group's view list
                // from the document only once.
                if (viewsCache != null)
                    viewsCache.TryGetValue(objHostGroup.ID, out viewList);

                if (viewList == null)
                    viewList = objHostGroup.GetViewsInstancesByDoc(doc, true);

                if (viewsCache != null)
                    viewsCache[objHostGroup.ID] = viewList;

                // корректируем вид по мета-объекту арматуры + под текущий проект
                newViewInst = proj.GetOrCreateWorkingViewInstance(doc, ptMid, false, false, viewList, objHostGroup.ProjType);
                // A newly created view is added to the cached list, so later calls for the same
                // group find it instead of creating another.
                if (newViewInst != null && !viewList.Contains(newViewInst))
                {
                    viewList.Add(newViewInst);
                }
            }

            // No view found or created means no change.
            if (newViewInst == null)
                return false;

            return SetHostView(newViewInst);
        }

        public Polyline3d GetBaseShapeECSPolyline()
        {
            // A copy is returned so callers cannot alter the stored local shape. This variant is
            // transformed to global coordinates, and GetBaseShapePolyline below returns the local
            // copy.
            Polyline3d pts = new Polyline3d(m_plBaseShape);
            GetECS(out Matrix3d mat);
            pts.TransformBy(mat);
            return pts;
        }

        public Polyline3d GetBaseShapePolyline()
        {
            Polyline3d pts = new Polyline3d(m_plBaseShape);
            return pts;
        }

        public Polyline3d GetResultShapeECSPolyline()
        {
            // The local result is built first and then transformed; a null result stays null.
            GetECS(out Matrix3d matToGlobal);
            Polyline3d pts = GetResultShapeLocalPolyline();
            if (pts == null)
                return null;
            pts.TransformBy(matToGlobal);
            return pts;
        }

        public Polyline3d GetResultShapeLocalPolyline()
        {
            // The result goes through three steps in order: bent shape, anchor overhangs at both
            // ends, then anchor geometry attached to the contour.
            Tolerance tol = KmUtil.Tol;
            Polyline3d pts = GetOverhangingResultShapePolyline(tol);

            // добавим к контуру якоря
            pts = AttachAnkersToPolyline(pts, tol);

            return pts;
        }

        private Polyline3d GetOverhangingResultShapePolyline(Tolerance tol)
        {
            Polyline3d pts = GetBendedResultShapePolyline(tol);
            // Overhangs are added only when bending produced at least one segment; otherwise the
            // value is returned as is.
            if (pts != null && pts.Segments.Count > 0)
            {
                // добавим якоря
                pts = m_leftAnker.GetPolylineWithOverhangFromStart(pts, tol);
                pts = m_rightAnker.GetPolylineWithOverhangFromEnd(pts, tol);
            }

            return pts;
        }

        private Polyline3d GetBendedResultShapePolyline(Tolerance tol)
        {
            Polyline3d resultPolyline = null;
            if (m_nodeBendMode == NodeBendMode.Offset)
            {
                // In offset mode, the base shape is offset by the protective layer and the longest
                // trimmed piece is kept. A failed offset returns null.
                resultPolyline = GetLongestTrimmedOffset(m_plBaseShape, GetProtectiveLayerOffsetValue(), tol);
                if (resultPolyline == null)
                    return null;

                // The offset piece is then filleted at each knot vertex in place.
                BendPolylineInVertex(resultPolyline, m_listKnots);
            }
            else if(m_nodeBendMode == NodeBendMode.Offset)
            {
                BendPolylineAroundVertex(m_plBaseShape, m_listKnots, m_rRadius, out resultPolyline, tol);
            }

            return resultPolyline;
        }

        // гнутие по камере вокруг вершин
        private static hresult BendPolylineAroundVertex(
            Polyline3d plBase, List<Knot> knots, double rBarRadius, out Polyline3d bendedPline, Tolerance tol
            )
        {
            // The output is cleared first, so every failure leaves a null polyline together with
            // e_Fail.
            bendedPline = null;
            if (plBase == null)
                return hresult.e_Fail;

            // Only points that have a knot are used, and at least two are needed for one segment.
            int iBaseCount = Math.Min(knots.Count, plBase.Points.Count);
            if (iBaseCount < 2)
                return hresult.e_Fail;

            // Looser tolerance used below only when checking gaps after bulged segments.
            Tolerance tolBulgeCoef = new Tolerance(0.9);

            // в случае замкнутой линии, должны добавить в набор точек в конец и начало
            // начало и конец линии. Учитывая, что добавили точку для боковых загибов, будет три комбинации загибов
            // начало линии, конец линии, закругление в локальной вершине
            List<Point3d> ptList = new List<Point3d>(plBase.Points);
            // Closure needs at least three points. The first point is repeated at the end, and the
            // knot list is copied before its first knot is repeated, so the caller's list is
            // unchanged.
            bool isClosed = ptList.Count > 2 && plBase.ClosedLogically;
            if (isClosed)
            {
                ptList.Add(ptList[0]);

                // также добавим узлы
                knots = new List<Knot>(knots);
                knots.Add(knots[0]);

                // iBaseCount могло увеличиться
                iBaseCount = Math.Min(knots.Count, ptList.Count);
            }

            // последний элемент
            int iLastIndex = iBaseCount - 1;

            Vector3d[] arNormals = new Vector3d[iBaseCount];

            // нужные нам нормали крайних точек сколько будет, просчитаем позже
            Vector3d vNormal = Vector3d.ZAxis;
            if (isClosed)
            {
                // возможно, что линия не в плоскости XY => нормаль не соответствует нормали из нормалей
                // => нормаль крайних точек нужно ресчитать
                Vector3d vTangent = (ptList[1] - ptList[0]);
                vNormal = vTangent.CrossProduct(ptList[0] - ptList[iLastIndex - 1]);
                if (vNormal.IsZeroLength(tol))
                    vNormal = -Vector3d.ZAxis;                
            }

            // For an open line both ends keep the Z axis; for a closed line both ends share the
            // computed normal.
            arNormals[0] = vNormal;
            arNormals[iLastIndex] = vNormal;

            // среднюю точку нужно будет ещё раз пересчитать
            for (int i = 1; i < arNormals.Length - 1; i++)
            {
                // Each interior normal is next × prev. For points (0,0), (1,0), (1,1) this gives
                // (0,0,-1) for a left turn. A straight vertex gives a zero vector and takes the
                // negated previous normal.
                Point3d pt = ptList[i];
                Vector3d vPrev = (pt - ptList[i - 1]);
                Vector3d vNext = (ptList[i + 1] - pt);

                arNormals[i] = vNext.CrossProduct(vPrev);
                if (arNormals[i].IsZeroLength(tol))
                    arNormals[i] = -arNormals[i - 1];
            }

            // знака понял только в процессе конструирования кода :)
            for (int i = 0; i < arNormals.Length; i++)
            {
                // Normals are made unit length, and a knot with Invert set flips its own normal,
                // which flips its bend side.
                arNormals[i] = arNormals[i].GetNormal();
                if (knots[i].Invert)
                    arNormals[i] = -arNormals[i];
            }

            Point3d[] arCenters = new Point3d[iBaseCount];

            // заполним крайние точки как они есть
            arCenters[0] = ptList[0];
            // For an open line the end centres are the end points themselves.
            arCenters[iLastIndex] = ptList[iLastIndex];

            // по всем "не крайним" точкам расчитаем координаты центра окружности
            for (int i = 1; i < arCenters.Length - 1; i++)
            {
                Point3d pt = ptList[i];

                // Each interior vertex is replaced by its bend circle centre, moved along the
                // bisector by bend radius minus offset.
                pt = CalculateCircleCenterForBendedPline(
                    pt, ptList[i - 1], ptList[i + 1],
                    arNormals[i], knots[i],
                    tol);

                arCenters[i] = pt;
            }

            // если линия замкнутая, мы дополнительно рассчитаем координату последней точки
            if (isClosed)
            {
                // On a closed line the closing vertex gets a real centre from its neighbours, the
                // last distinct point and point 1, and the end entry copies it.
                arCenters[0] = CalculateCircleCenterForBendedPline(
                    ptList[0], ptList[iLastIndex - 1], ptList[1],
                    arNormals[0], knots[0],
                    tol);
                arCenters[iLastIndex] = arCenters[0];
            }

            // строим результирующую гнутую линию
            bendedPline = new Polyline3d();

            // Each pass joins the circle around centre i-1 to the circle around centre i with a
            // tangent segment.
            for (int i = 1; i < iBaseCount; i++)
            {
                Knot prevKnot = knots[i - 1];
                Knot knot = knots[i];

                Point3d ptSt = arCenters[i - 1];
                Point3d ptEnd = arCenters[i];

                // On an open line the first and last segments use the anchor radius offset at
                // their free ends, and every other end uses the knot's actual bend radius.
                double rStOffsetRad = (!isClosed && i == 1) ? prevKnot.GetAnkerRadiusOffset() : prevKnot.GetActualBendRadius();
                double rEndOffsetRad = (!isClosed && i == iLastIndex) ? knot.GetAnkerRadiusOffset() : knot.GetActualBendRadius();

                Vector3d vTangent = ptEnd - ptSt;
                // Coincident centres give no tangent, so only the start point is added.
                if (vTangent.IsZeroLength(tol))
                {
                    // в случае отсутствия смещения - добавляем только начальную точку
                    bendedPline.Points.Add(ptSt);
                }
                else
                {
                    Vector3d vTangNormal = arNormals[i - 1];
                    Vector3d vEndNormal = arNormals[i];

                    Point3d ptFirstFillet;
                    Point3d ptSecondFillet;
                    double rLength = vTangent.Length;
                    // The bulge of base segment i-1 decides between an arc and a straight
                    // connection.
                    double rBulgeAsTan = plBase.Segments.GetBulgeAt((uint)(i - 1));

                    // part of segment has bulge - so it's not a line, it's a fillet
                    if (!Util.FEQ(rBulgeAsTan, 0))
                    {
                        double rPI2 = Math.PI / 2;
                        // The bulge is turned into an included angle, 2·atan(bulge), signed by the
                        // Z of the normal. For example, a bulge of 1 gives π/2.
                        double rBulgeAsAngle = Math.Atan(rBulgeAsTan) * 2 * vTangNormal.Z;

                        Vector3d vStOffsetNormal = vTangent.RotateBy(rPI2 - rBulgeAsAngle, vTangNormal).GetNormal();
                        Vector3d vEndOffsetNormal = vTangent.RotateBy(rPI2 + rBulgeAsAngle, vTangNormal).GetNormal();

                        // When the end normal points against the start normal, the end offset is
                        // mirrored.
                        double rMultiBulge = RfUtil.SignD(vTangNormal.DotProduct(vEndNormal));
                        ptFirstFillet = ptSt + vStOffsetNormal * rStOffsetRad;
                        ptSecondFillet = ptEnd + vEndOffsetNormal * rEndOffsetRad * rMultiBulge;
                    }
                    else
                    {
                        // Normals pointing the same way mean both circles bend to one side, so an
                        // external tangent is used. Opposite normals need an internal tangent.
                        if (vTangNormal.IsCodirectionalTo(vEndNormal, tol))
                        {
                            // if normals not changes direction - fillets just have shift
                            double rOffsetShift = rEndOffsetRad - rStOffsetRad;
                            // When the length is at most the radius difference, no external
                            // tangent exists and the fallback for nested circles is used.
                            if (Util.FLE(rLength, Math.Abs(rOffsetShift)))
                            {
                                GetPointsOnInternalCircles(
                                    ptSt, ptEnd, rStOffsetRad, rEndOffsetRad, vTangNormal, vEndNormal,
                                    out ptFirstFillet, out ptSecondFillet);
                            }
                            else
                            {
                                // The tangent direction is turned by π/2 + asin(shift/length).
                                // Equal radii give 90°, so the offsets are perpendicular to the
                                // segment. Radii 5 and 10 over length 20 add asin(0.25), about
                                // 14.5°.
                                double rAngle = Math.PI / 2.0;
                                rAngle += Math.Asin(rOffsetShift / rLength);

                                vTangent = vTangent.RotateBy(rAngle, vTangNormal);
                                vTangent = vTangent.GetNormal();

                                ptFirstFillet = ptSt + vTangent * rStOffsetRad;
                                ptSecondFillet = ptEnd + vTangent * rEndOffsetRad;
                            }
                        }
                        else
                        {
                            // An internal tangent uses the sum of the radii. If the length is
                            // below that sum the circles overlap, so the fallback is used.
                            double rOffsetSummMod = rStOffsetRad + rEndOffsetRad;
                            // check that radius okay - we have some case where radiuses not collide
                            if (rLength < Math.Abs(rOffsetSummMod))
                            {
                                GetPointsOnInternalCircles(
                                    ptSt, ptEnd, rStOffsetRad, rEndOffsetRad, vTangNormal, vEndNormal,
                                    out ptFirstFillet, out ptSecondFillet);
                            }
                            else
                            {
                                // The tilt angle is asin(sum/length). For radii 3 and 2 over
                                // length 10 this is asin(0.5) = 30°.
                                double rStTangOffsetAng = Math.Asin(rOffsetSummMod / rLength);

                                Vector3d vTangOut = -(vTangent * Math.Cos(rStTangOffsetAng));
                                vTangOut = vTangOut.RotateBy(rStTangOffsetAng, vEndNormal);

                                vTangent = ptEnd + vTangOut - ptSt;
                                vTangent = vTangent.GetNormal();

                                // здесь мы смещаем начальную и конечную точки
                                ptFirstFillet = ptSt + vTangent * rStOffsetRad;
                                ptSecondFillet = ptEnd - vTangent * rEndOffsetRad;
                            }
                        }
                    }

                    // The first segment just starts at its fillet point. Later segments bridge any
                    // gap from the previous end with an arc around the shared centre ptSt.
                    if (bendedPline.Segments.Count > 0)
                    {
                        Tolerance checkTol = tol;
                        if (Util.FGT(rBulgeAsTan, 0))
                        {
                            // for bulged segments we use bigger tolerance, because of potential error#20277
                            checkTol = tolBulgeCoef;
                        }

                        Point3d ptEnd2 = bendedPline.Points.LastPoint;
                        if (!ptEnd2.IsEqualTo(ptFirstFillet, checkTol))
                        {
                            // close gap between shaped-lines

                            vTangent = ptEnd2 - ptSt;
                            // The bulge is tan(angle/4) of the bridged angle, negated when the
                            // normal is +Z. A quarter turn gives tan(π/8), about 0.414.
                            double rBulge = Math.Tan(vTangent.GetAngleTo(ptFirstFillet - ptSt, -vTangNormal) / 4.0);
                            if (vTangNormal.IsCodirectionalTo(Vector3d.ZAxis))
                                rBulge = -rBulge;

                            bendedPline.Segments.SetBulgeAt((uint)(bendedPline.Points.Count - 1), rBulge);
                            bendedPline.Points.Add(ptFirstFillet);
                        }
                    }
                    else
                    {
                        bendedPline.Points.Add(ptFirstFillet);
                    }

                    // переносим выпуклость сегмента базовой полилинии, в вершине храним индекс узла
                    bendedPline.Segments.SetBulgeAt((uint)(bendedPline.Points.Count - 1), rBulgeAsTan);

                    // The end vertex stores knot index i as vertex data, so geometry can be traced
                    // back to its knot.
                    bendedPline.Points.Add(ptSecondFillet);
                    bendedPline.Vertices.SetVertexData((uint)(bendedPline.Vertices.Count - 1), (UIntPtr)i);
                }
            }

            // окружности на концах замкнутой линии
            if (isClosed)
            {
                // On a closed line the gap around the closing centre is bridged at both ends with
                // one arc bulge.
                Point3d ptCent = arCenters[0];
                Vector3d vNormOfStPt = arNormals[0];

                Point3d ptFirstPoint = bendedPline.Points.FirstPoint;
                Point3d ptLastPoint = bendedPline.Points.LastPoint;

                if (!KmUtil.Equ(ptFirstPoint, ptLastPoint))
                {
                    Vector3d vTang = (ptFirstPoint - ptCent);                    
                    double rBulge = Math.Tan(vTang.GetAngleTo(ptLastPoint - ptCent, vNormOfStPt) / 4.0);
                    if (vNormOfStPt.IsCodirectionalTo(Vector3d.ZAxis))
                        rBulge = -rBulge;

                    // The last point is put in front and the first point is appended, so both ends
                    // carry the same closing arc.
                    bendedPline.Points.AddAt(0, ptLastPoint);
                    bendedPline.Segments.SetBulgeAt(0, rBulge);
                    bendedPline.Segments.SetBulgeAt((uint)(bendedPline.Points.Count - 1), rBulge);
                    bendedPline.Points.Add(ptFirstPoint);                    
                }
            }

            // Zero is the success result; callers read only the out polyline.
            return 0;
        }

        // Расчёт координат точек для соединения с заданной точкой.
        // Угол, на который нужно загнуть в определяется нормалью из последовательных векторов
        private static Point3d CalculateCircleCenterForBendedPline(
            Point3d pt, Point3d ptPrev, Point3d ptNext,
            Vector3d vNormal, Knot knot, Tolerance tol
            )
        {
            // The bend centre lies on the bisector of the unit vectors to both neighbours. For pt
            // (1,0) between (0,0) and (1,1), v = (-1,1) and vCross = (0,0,1), while the vertex
            // normal is (0,0,-1). They are not codirectional, so the centre moves into the corner,
            // and a knot with Invert set would send it outward.
            Vector3d vPrev = (ptPrev - pt).GetNormal();
            Vector3d vNext = (ptNext - pt).GetNormal();

            Vector3d v = vNext + vPrev;

            Vector3d vCross = vNext.CrossProduct(vPrev);
            if (vNormal.IsCodirectionalTo(vCross, tol))
                v = -v;

            // с учётом смещения - должна быть дуга, а не линия
            double rRad = knot.GetActualBendRadius() - knot.GetActualOffset();
            pt += v.GetNormal() * rRad;

            return pt;
        }

        // two external circles result to internal fillet
        private static void GetPointsOnInternalCircles(
            Point3d ptC1, Point3d ptC2,
            double rRad1, double rRad2,
            Vector3d vNormal1, Vector3d vNormal2,
            out Point3d ptOnC1, out Point3d ptOnC2
            )
        {
            // Both outputs start at the origin and every branch below overwrites them.
            ptOnC2 = ptOnC1 = Point3d.Origin;

            Vector3d v = ptC2 - ptC1;
            double rLen = v.Length;
            double rRadLen = rRad2 - rRad1;
            // When the centres are at least |r2 - r1| apart, an external tangent exists; otherwise
            // one circle lies inside the other.
            if (Util.FGE(rLen, Math.Abs(rRadLen)))
            {
                double rAngle = Math.PI / 2.0;

                double rInvert = Math.Sign(rRadLen);
                double rCrossSign = RfUtil.SignD(vNormal1.DotProduct(vNormal2));

                double rRadK;
                // Exactly equal distances use ±1 directly, so asin gets no ratio pushed past 1 by
                // rounding.
                if (Util.FEQ(rLen, Math.Abs(rRadLen)))
                    rRadK = rInvert;
                else
                    rRadK = rRadLen / rLen;

                rAngle += Math.Asin(rRadK);

                // A NaN or zero angle is nudged to 0.001 and an angle of π is nudged by the
                // normals' sign, so the rotation below never degenerates.
                if (double.IsNaN(rAngle) || Util.FEQ(rAngle, 0))
                    rAngle = 0.001;

                if (Util.FEQ(rAngle, Math.PI))
                    rAngle = Math.PI + 0.001 * rCrossSign;

                // The axis is flipped by the sign of the radius difference, which picks the
                // tangent side.
                v = v.RotateBy(rAngle, -(vNormal1 * rInvert));
                v = v.GetNormal();

                ptOnC1 = ptC1 + (v * rRad1);
                ptOnC2 = ptC2 + (v * rRad2);
            }
            else
            {
                // Nested circles: the centre and radius stored as ptOnBigRad and rBigRad are
                // swapped with the other pair when rRad1 < rRad2, and iFirstSecCond records which
                // input came first.
                double rBigRad = rRad2, rSmallRad = rRad1;
                Point3d ptOnBigRad = ptC2, ptOnSmallRad = ptC1;
                int iFirstSecCond = 1;

                if (rRad1 < rRad2)
                {
                    rBigRad = rRad1;
                    rSmallRad = rRad2;

                    ptOnBigRad = ptC1;
                    ptOnSmallRad = ptC2;

                    iFirstSecCond = 0;
                }

                // rotated perpendicular to start point
                Vector3d vFrom = ptOnBigRad - ptOnSmallRad;

                Vector3d vPerpendicular = vFrom.GetNormal();
                // The first point lies on the circle around ptOnBigRad, on the side away from
                // ptOnSmallRad.
                Point3d ptPerpendicular = ptOnBigRad + vPerpendicular * rBigRad;

                double rPerpeLength = ptPerpendicular.DistanceTo(ptOnSmallRad);

                // The second point is set back along a perpendicular by sqrt(rSmallRad² -
                // distance²), never less than 0.1, and 0.1 is used when the two are equal.
                double rPrintDistance = 0.1;
                if (!Util.FEQ(rSmallRad, rPerpeLength))
                {
                    rPrintDistance = Math.Sqrt(rSmallRad * rSmallRad - rPerpeLength * rPerpeLength);
                    rPrintDistance = Math.Max(rPrintDistance, 0.1);
                }

                v = v.GetPerpendicularVector();
                Point3d ptPrintPoint = ptPerpendicular - v.GetNormal() * rPrintDistance;

                // Results are written back in input order, so ptOnC1 always belongs to ptC1.
                if (iFirstSecCond == 0)
                {
                    ptOnC1 = ptPerpendicular;
                    ptOnC2 = ptPrintPoint;
                }
                else
                {
                    ptOnC1 = ptPrintPoint;
                    ptOnC2 = ptPerpendicular;
                }
            }
        }

        private static void BendPolylineInVertex(Polyline3d pline, List<Knot> knots)
        {
            // Only vertices that have a knot are filleted. An open line drops its last vertex, and
            // a closed line drops it too when the knots cover every point. With 4 points and 4
            // knots on an open line, i runs over 1 and 2.
            int iCount = Math.Min(knots.Count, pline.Points.Count);
            if (!pline.IsClosed())
                iCount--;
            else if (knots.Count >= pline.Points.Count)
                iCount--;

            int iBasePolyIndex = 1;
            for (int i = 1; i < iCount; i++)
            {
                double rBendRad = knots[i].GetActualBendRadius();

                // попробуем гнуть как обычно
                bool bChange = pline.Vertices.MakeFilletAtVertex(iBasePolyIndex, rBendRad);
                if (!bChange)
                {
                    // если не получилось - создадим гибочный уголок минимальный => избежим ошибки
                    bChange = pline.Vertices.MakeFilletAtVertex(iBasePolyIndex, 0.5);
                }

                if (bChange)
                {
                    // The fillet vertex stores knot index i, matching the vertex data set by
                    // BendPolylineAroundVertex.
                    pline.Vertices.SetVertexData((uint)iBasePolyIndex, (UIntPtr)i);
                    iBasePolyIndex++;
                }

                iBasePolyIndex++;
            }
        }

        private List<EntityGeometry> GetProjectionViewGeometry()
        {
            List<Polyline3d> _;
            // Geometry for the current projection and view type uses white colour with ByObject
            // weight and line type; the polyline output is discarded.
            List<EntityGeometry> geometryList = GetProjectionViewGeometry(
                m_projection, m_viewType, out _,
                System.Drawing.Color.White, Constants.LineWeights.ByObject, Constants.LineTypes.ByObject, KmUtil.Tol
                ); 

            // marking all new geometry
            for (int i = 0; i < geometryList.Count; i++)
            {
                // Markers start at 1, so each piece gets a nonzero marker equal to its list index
                // plus one.
                geometryList[i].GSMarker = i + 1;
            }

            return geometryList;
        }
    }
}
