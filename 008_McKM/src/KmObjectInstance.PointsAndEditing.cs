using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Pelvira;
using Pelvira.Runtime;
using Pelvira.Geometry;
using Pelvira.Constants;
using Pelvira.DatabaseServices;
using Pelvira.Symbols;
using Pelvira.Text;
using Doc = Pelvira.DatabaseServices.McDocument;

using Pelvira.AplicationServices;

using Pelvira.CustomObjectBase;
using McKM.UI.ViewModels;
using Pelvira.Objects;
using Pelvira.Mc3D;
using System.Windows;
using System.Windows.Forms;

using CAG = Pelvira.Geometry;
using CDBS = Pelvira.DatabaseServices;
using CASB = Pelvira.AplicationServices;

namespace McKM
{
    public partial class KmObjectInstance : McOverlappedBase, I3dQueryable, IMcDynamicProperties, IKmCompoundParametricObject, IKmGenericObjInst, IKmObjectWithSolidBody,
                                    IMcParameterRedefinitions
    {
        /// <summary>
        /// Clears the chosen association links through _removeAssocLink, skipping links that are
        /// already null. Nothing happens while the object has a null ID. Because AtAxis defaults to
        /// true, callers that omit it also drop the axis link. This covers RemoveAllAssocs and
        /// _setLinkParam, so even SetStartParam and SetEndParam clear the axis link before they
        /// store their own.
        /// </summary>
        private void _removeAssocLinks(bool AtStart, bool AtEnd, bool AtAxis = true)
        {
            if (ID.IsNull) return;

            if (AtAxis && !m_LinkPrmAxis.IsNull)
                _removeAssocLink(ref m_LinkPrmAxis);
            if (AtStart && !m_LinkPrmStart.IsNull)
                _removeAssocLink(ref m_LinkPrmStart);
            if (AtEnd && !m_LinkPrmEnd.IsNull)
                _removeAssocLink(ref m_LinkPrmEnd);
        }

        /// <summary>
        /// Remove all associations
        /// </summary>
        public void RemoveAllAssocs()
        {
            // AtAxis takes its default of true, so the start, end and axis links are all cleared.
            _removeAssocLinks(true, true);
        }

        /// <summary>
        /// Getting cached start settings that value will not change off editing flow.
        /// </summary>
        /// <returns></returns>
        public Point3d _GetCachedStart_dcs()
        {
            // m__cached_start_dcs holds the sentinel s__unkPtVal until the first call. That call
            // stores GetStart(), and later calls return the stored point without recomputing it,
            // even if the start has since moved or its association has changed.
            if (m__cached_start_dcs == s__unkPtVal)
                m__cached_start_dcs = GetStart();
            return m__cached_start_dcs;
        }

        public Point3d GetStart()
        {
            // The stored start is the fallback. An association at the start takes priority over an
            // axis association, and both pass m_Start_dcs to _getAssocPoint_dcs as the reference
            // point. The HasAssoc getters may run CheckAllAssocLinks first, which can drop stale
            // links, so this read can change the link fields.
            var p = m_Start_dcs;
            if (HasAssocAtStart)
                p = _getAssocPoint_dcs(m_LinkPrmStart, m_Start_dcs);
            else if (HasAssocOnAxis)
                p = _getAssocPoint_dcs(m_LinkPrmAxis, m_Start_dcs);
            return p;
        }

        public void SetBendPoint(double dX, double dY)
        {
            // The bend point is kept as a 3D point with Z fixed at 0. An unchanged value, within
            // KmUtil tolerance, returns before TryModify is called, so no modification is opened
            // for a no-op.
            var newScaleFactorY = new Point3d(dX, dY, 0);

            if (KmUtil.Equ(m_bendPnt_xy, newScaleFactorY))
                return;

            if (!TryModify(true))
                return;

            // Устанавливаем новое значение
            m_bendPnt_xy = newScaleFactorY;

            // While KmProjAdapter.IsSyncPropsNow is set, the value is only stored locally and is
            // not pushed to the meta object.
            if (KmProjAdapter.IsSyncPropsNow)
                return;

            var metaObj = MetaObject;

            // Only a meta object with SyncLength enabled receives the new bend point through
            // BendingByXY.
            if (metaObj == null
                || !metaObj.SyncLength)
                return;

            metaObj.BendingByXY = m_bendPnt_xy;
        }

        public bool SetStartEnd(Point3d spt_dcs, Point3d ept_dcs, bool bRemoveAssocLinks = true, bool bRemoveAxisAssocLink = true)
        {
            // Both lengths are measured before either point is written. The original length uses
            // GetStart and GetEnd, so associated points count rather than the raw stored fields.
            var geomLenOrig = GetStart().DistanceTo(GetEnd());
            var geomLenNew = spt_dcs.DistanceTo(ept_dcs);

            // With m__bLockGeomChange set, SetStart and SetEnd call TryModify(false) and do not
            // set m_bGeomChanged themselves. This method then decides between a geometry change
            // and a position change from the two lengths.
            m__bLockGeomChange = true;
            bool resultStart = SetStart(spt_dcs, bRemoveAssocLinks, bRemoveAxisAssocLink);
            bool resultEnd = SetEnd(ept_dcs, bRemoveAssocLinks, bRemoveAxisAssocLink);
            m__bLockGeomChange = false;

            // Example: a span from (0,0,0) to (1000,0,0) moved to (500,0,0) and (1500,0,0) has
            // length 1000 before and after. Only m_bPosChanged is set. Stretching the end to
            // (2000,0,0) gives 1000 against 1500, so this geometry branch runs.
            if (!KmUtil.Equ(geomLenOrig, geomLenNew)) // изменилась геометрическая длина между точками Start-End
            {
                m_bGeomChanged = true;
                // ORs 2u into the entity change mask and marks the 3D solid extension, when there
                // is one, so both see that the body shape changed and not just its placement.
                DbEntity.ChangesMask |= 2u;
                var solid = m_3dImpl.Extension3d?.Cast<Mc3dSolid>();
                if (solid != null)
                    solid.GeomChanged = true;
            }
            else // не изменилась только положение точек Start-End
                m_bPosChanged = true;

            // SetStart and SetEnd return true on every path shown, so this result is true.
            return resultStart || resultEnd;
        }


        /// <summary>
        /// Finds a point shifted back from the start along the start-to-end axis by the object's
        /// start level. It returns false with Origin when there is no KmObj or the level is zero.
        /// </summary>
        private bool PointBaseLevel(out Point3d basePnt_dcs)
        {
            basePnt_dcs = Point3d.Origin;

            var kmo = KmObj;
            if (kmo == null)
                return false;

            var l = kmo.GetStartLevel();
            if (KmUtil.Equ(l, 0.0))
                return false;

            var pt1 = GetStart();
            var vAxis = GetEnd() - pt1;

            // A zero-length axis has no direction to offset along, so the start itself is used.
            if (vAxis.IsZeroLength(KmUtil.Tol))
                basePnt_dcs = pt1;
            else
            {
                vAxis = vAxis.GetNormal();
                // Example: start (0,0,0), end (0,0,3000) and level 200 give the unit axis (0,0,1),
                // so the base point is (0,0,-200).
                basePnt_dcs = GetStart() - vAxis * l;
            }

            return true;
        }

        public bool SetStart(Point3d ptInDoc, bool bRemoveAssocLinks, bool bRemoveAxisAssocLink = true)
        {
            var start = GetStart();
            // The comparison is against GetStart, the possibly associated start. A target that
            // matches within tolerance changes nothing and still reports success.
            if (KmUtil.Equ(ptInDoc, start))
                return true;

            // Outside SetStartEnd this opens a modification with the argument true and marks the
            // geometry as changed. Inside SetStartEnd, which sets the lock, it passes false and
            // leaves the flagging to SetStartEnd. The point is written whatever TryModify returns.
            TryModify(!m__bLockGeomChange);

            if (!m__bLockGeomChange)
                m_bGeomChanged = true;

            // The links are removed before the field is written because GetStart prefers an
            // associated point. If the link were kept, the new m_Start_dcs would be hidden behind
            // the link's computed position.
            if (bRemoveAssocLinks)
                _removeAssocLinks(true, false, bRemoveAxisAssocLink);
            m_Start_dcs = ptInDoc;
            return true;
        }

        bool _setLinkParam(ref McGeomParam thisPrm, McGeomParam newPrm, bool start, bool end)
        {
            // An object with a null ID reports success without storing the parameter or
            // registering a reactor.
            if (ID.IsNull)
                return true;

            if (newPrm.Equals(thisPrm))
                return true;
            // A refused modification returns false and leaves both the old link and the field
            // unchanged.
            if (!TryModify())
                return false;
            // Old links are cleared before the assignment. _removeAssocLinks works on the fields,
            // so clearing after assigning would erase the parameter that was just set. A reactor
            // is then registered on the new parameter's object ID.
            _removeAssocLinks(start, end);
            thisPrm = newPrm;
            _setReactor(newPrm.ID);
            return true;
        }

        public bool SetStartParam(McGeomParam prm)
        {
            if (prm.Equals(m_LinkPrmStart))
                return true;
            // Passes start=true and end=false. Through the AtAxis default the axis link is dropped
            // as well before m_LinkPrmStart is replaced.
            return _setLinkParam(ref m_LinkPrmStart, prm, true, false);
        }

        // GetEnd(), SetEnd() , SetEndParam()
        public Point3d GetEnd()
        {
            // An end association wins. With only an axis link, the end is derived from the
            // associated start. That start goes into the local frame of m_lastCalcTfm, its Z is
            // replaced by m_geomLen, and the point is mapped back. Example: with an identity
            // transform and an associated start of (10,20,5), the end is (10,20,3000) for
            // m_geomLen 3000, because Z is replaced and not added.
            var p = m_End_dcs;
            if (HasAssocAtEnd)
                p = _getAssocPoint_dcs(m_LinkPrmEnd, m_End_dcs);
            else if (HasAssocOnAxis)
            {
                var tf = m_lastCalcTfm;
                var startDcs = _getAssocPoint_dcs(m_LinkPrmAxis, m_Start_dcs);
                var start = startDcs.TransformBy(tf.Inverse());
                var p2d = new Point3d(start.X, start.Y, m_geomLen);
                p = p2d.TransformBy(tf);
            }

            return p;
        }

        public bool SetEnd(Point3d ptInDoc, bool bRemoveAssocLinks, bool bRemoveAxisAssocLink = true)
        {
            var end = GetEnd();
            // Mirrors SetStart. A target equal to the current, possibly associated, end is
            // accepted as is, and the lock flag decides between TryModify(true) with
            // m_bGeomChanged and TryModify(false) alone.
            if (KmUtil.Equ(ptInDoc, end))
                return true;

            TryModify(!m__bLockGeomChange);

            if (!m__bLockGeomChange)
                m_bGeomChanged = true;

            // As in SetStart, the end link has to go before writing, or GetEnd would keep
            // returning the link's point.
            if (bRemoveAssocLinks)
                _removeAssocLinks(false, true, bRemoveAxisAssocLink);

            m_End_dcs = ptInDoc;

            // In 3D with an axis link, GetEnd rebuilds the end from m_geomLen. The length is
            // therefore refreshed from the new points, or the written end would be ignored on the
            // next read.
            if (Is3d && HasAssocOnAxis)
                m_geomLen = m_End_dcs.DistanceTo(m_Start_dcs);

            return true;
        }

        public bool SetEndParam(McGeomParam prm) 
        {
            if (prm.Equals(m_LinkPrmEnd))
                return true;
            // Passes start=false and end=true. Through the AtAxis default the axis link is also
            // removed before m_LinkPrmEnd is replaced.
            return _setLinkParam(ref m_LinkPrmEnd, prm, false, true);
        }


        public bool SetAxisParam(McGeomParam prm) 
        {
            if (prm.Equals(m_LinkPrmAxis))
                return true;
            // Both start and end flags are false, so only the previous axis link is removed before
            // the new axis parameter is stored.
            return _setLinkParam(ref m_LinkPrmAxis, prm, false, false);
        }
    

        private bool _ChangeHostKmGroup(KmGroup newGrp)
        {
            // Only compares the project node ID of the host view's group with that of newGrp and
            // changes nothing. It returns true when they match. A mismatch, or any exception such
            // as a missing host view or group, gives false.
            try
            {
                if (HostViewInst.HostKmGroup.PrjNode.ID == newGrp.PrjNode.ID)
                    return true;
            }
            catch
            {

            }

            return false;
        }


        #region Equals overload
        // Переопределение для стандартных типов регулятор
        // на случай сравнения объектов через == (если неявно не развернуть к McEntity).
        // Если переопределить только == , плохо сравнивается даже с null в тех.
        // местах, когда объект виден как McObject.
        // Пример: MessageBox.Show( ( selobj != null ).ToString() ); 
        public override int GetHashCode()
        {
            // The hash is taken from the ID as a Guid, matching Equals, which treats instances
            // with equal IDs as equal.
            return ((Guid)ID).GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Any non-KmObjectInstance argument, null included, makes the `as` cast yield null and
            // the result false.
            var other = obj as KmObjectInstance;

            // При чтении чанками объект еще не имеет ID (!).
            // Но это некритично для нужд программы.
            // Посмотри где вызывается сравнение объектов.
            // Несколько мест сделаны при заведомо установленном ID, в остальных
            // нужно тоже гарантировать этот вариант или добавить соответствующую обработку.

            if (other == null || !ID.Equals(other.ID))
                return false;

            return true;
        }

        public static bool operator ==(KmObjectInstance obj1, KmObjectInstance obj2)
        {
            // The casts to Object make these null tests reference comparisons. Using == on
            // KmObjectInstance here would call this operator again recursively.
            if ((Object)obj1 == null && (Object)obj2 == null)
                return true;

            if ((Object)obj1 == null && (Object)obj2 != null
                || (Object)obj1 != null && (Object)obj2 == null)
                return false;

            // Both operands are known to be non-null here, so the decision passes to Equals and
            // its ID comparison.
            return obj1.Equals(obj2);
        }

        public static bool operator !=(KmObjectInstance obj1, KmObjectInstance obj2)
        {
            // Defined as the negation of == so that the two operators cannot disagree.
            return !(obj1 == obj2);
        }
        #endregion


    #region Common access methods to properties
    // Доступ к свойствам из скриптов
    public bool IncludeInSpecification
        {
            get
            {
                try
                {
                    // True only when the stored IncludeInCalc flag is a bool set to true. Unknown
                    // or false values and any exception give false.
                    return _IncludeInCalcInternal > 0;
                }
                catch (Exception)
                {

                }

                return false;
            }
        }

        /// <summary>
        /// Tri-state reading of the parent node's IncludeInCalc property: 1 for true, -1 for false,
        /// and 0 for unknown. Unknown covers no project node, an int result such as the 0 default
        /// passed to GetValueEx, any other non-bool value, and any exception.
        /// </summary>
        private int _IncludeInCalcInternal
        {
            get
            {
                try
                {
                    var onode = DbEntity.ProjectNode;

                    if (onode == null)
                        return 0;

                    object objVal = onode.Parent.ObjectProperties.GetValueEx("IncludeInCalc", 0);

                    if (objVal is int)
                        return 0;

                    if (!(objVal is bool))
                        return 0;

                    return ((bool)objVal) ? 1 : -1;
                }
                catch (Exception)
                {

                }

                return 0;
            }
        }

        #region in  3d


        
        public bool ShowHatch
        {
            // Hatching is reported only for a 2D front view that is not schematic and has the flag
            // set. A setter call with true can therefore still read back false.
            get { return !Is3d && m_viewSide == McParametricObject.ViewType.Front && m_presentType != KmObject.KmPresentType.kSchematic && m_isShowHatch; }
            set
            {
                // An unchanged value skips TryModify. Otherwise the flag is stored whatever
                // TryModify returns.
                if (m_isShowHatch == value)
                    return;

                TryModify();

                m_isShowHatch = value;
            }
        }

        public double CorrRotAng
        {
            get
            {
                try
                {
                    // Reads the stored angle from KmObj directly, without the AtoR conversion the
                    // setter applies. A missing KmObj or an exception gives 0.
                    KmObject kmo = KmObj;
                    if (kmo == null)
                        return 0;

                    return kmo.CorrRotAng;
                }
                catch (Exception)
                {

                }

                return 0;
            }

            set { SetCorrRotAng(value); }
        }

        public bool SetCorrRotAng(double dNewAng)
        {
            KmObject kmo = KmObj;
            if (kmo == null)
                return false;

            // The incoming value goes through Pelvira.Util.AtoR before it is compared with the
            // stored angle or saved.
            double dAngRad = Pelvira.Util.AtoR(dNewAng);

            // Only one full turn is subtracted, and only above 2π. Example: 7.0 becomes about
            // 0.7168, while 14.0 becomes about 7.7168 and stays above 2π. Negative angles are left
            // as they are.
            if (Pelvira.Util.FGT(dAngRad, 2 * Math.PI, KmUtil.dTol))
                dAngRad -= 2 * Math.PI;

            if (KmUtil.Equ(kmo.CorrRotAng, dAngRad))
                return true;

            if (!TryModify(false))
                return false;

            // 4u is added to the entity change flags before the angle is written, and
            // m_bPosChanged marks a placement change.
            DbEntity.AddChangesFlags(4u);

            kmo.CorrRotAng = dAngRad;

            m_bPosChanged = true;

            // The local copy is read back from KmObj after the write, so it holds exactly what
            // KmObj stored.
            m_dCorrRotAngle = kmo.CorrRotAng;

            return true;
        }

 
        public Vector3d CorrOfs
        {
            get
            {
                try
                {
                    // Reads the "Offset" point from the parent project node's properties and
                    // returns it as a vector. A missing node or any exception falls back to
                    // Vector3d.Identity.
                    var onode = DbEntity.ProjectNode;

                    if (onode == null)
                        return Vector3d.Identity;

                    Point3d v = ((Point3d)onode.Parent.ObjectProperties.GetValueEx("Offset", Point3d.Origin));

                    return v.GetAsVector();
                }
                catch (Exception)
                {

                }

                return Vector3d.Identity;
            }
        }

        private void SetDefaultHatchSettings()
        {
            // Replaces any existing settings with a new hatch: angle π/4, spacing 4.0, line type
            // ByObject and weight ByLayer.
            m_hatchSettings = new EntityGeometry(new Hatch());
            Hatch h = m_hatchSettings.HatchGeom;

            h.Angle = Math.PI / 4.0;
            h.Spacing = 4.0;

            m_hatchSettings.LineType = LineTypes.ByObject;
            m_hatchSettings.Weight = LineWeights.ByLayer;
        }

        public bool SetHatchSettings(string value)
        {
            // A null string is rejected. Otherwise the string is parsed with
            // EntityGeometry.FromHatchParamString, and a null parse result is rejected by the
            // overload below.
            if (value == null)
                return false;

            EntityGeometry r =
            EntityGeometry.FromHatchParamString(value);

            return SetHatchSettings(r);
        }

        public bool SetHatchSettings(EntityGeometry hatch)
        {
            if (hatch == null)
                return false;

            // The settings are replaced only after TryModify succeeds. On refusal the old settings
            // stay and false is returned.
            if (!TryModify())
                return false;

            m_hatchSettings = hatch;

            return true;
        }
        #endregion

        /// <summary>
        /// Управляет попаданием объекта в спецификацию
        /// </summary>
        /// <param name="newVal"></param>
        public void SetIncludeInSpecification(bool newVal)
        {
            try
            {
                // Skips the work only when the current value is known and matches. Example:
                // current -1 and newVal false gives (false == false), so it returns. Current 0
                // always proceeds to write.
                int currVal = _IncludeInCalcInternal;

                if (currVal != 0 && currVal > 0 == newVal)
                    return;

                if (!TryModify(false))
                    return;

                var inode = DbEntity.ProjectNode.Parent;

                // Written on the parent of the project node, the same node _IncludeInCalcInternal
                // reads. The meta object's total length and area are then reset because inclusion
                // affects them.
                inode.ObjectProperties["IncludeInCalc"] = newVal;

                var metaObj = MetaObject;

                if (metaObj != null)
                {
                    metaObj.ResetTotalLen();
                    metaObj.ResetArea();
                }

                // Turning the flag off touches only this node. Turning it on goes on to clear the
                // flag on every other insertion of the same KmObj.
                if (!newVal)
                    return;

                var kmo = KmObj;

                if (kmo != null)
                    foreach (var ins in kmo.GetInsertions())
                    {
                        try
                        {
                            // This instance's own node is skipped by ID so that the flag just set
                            // is not cleared again.
                            if (ins.ID == inode.ID)
                                continue;

                            var arr = ins.GetObjects();
                            if (arr.Count == 0)
                                continue;

                            var obj = arr[0].GetObject(false);
                            if (obj != null)
                            {
                                // An insertion whose first object is a KmObjectInstance is
                                // switched off through this method, which also resets that
                                // object's meta totals. With false the recursive call returns
                                // before this loop, so the recursion goes only one level deep.
                                var kmObj3 = obj.Entity as KmObjectInstance;

                                if (kmObj3 != null)
                                {
                                    kmObj3.SetIncludeInSpecification(false);
                                    continue;
                                }
                            }

                            // Insertions without an instance object get the property written
                            // directly. Failures are swallowed per insertion, so one bad insertion
                            // does not stop the others.
                            ins.ObjectProperties["IncludeInCalc"] = false;
                        }
                        catch (Exception)
                        {
                        }
                    }
            }
            catch (Exception e)
            {

            }
        }

        public bool IsPlaced
        {
            // Uses >= 0, so an unknown value (0) counts as placed. Only an explicit false marks
            // the object as not placed, unlike IncludeInSpecification, where unknown reads as
            // excluded.
            get { return _IsPlacedInternal >= 0; }

        }

        public Vector3d VectorXInDcs
        {
            get { return m_VecX_dcs; }
            set
            {
                // The vector is written whatever TryModify(false) returns.
                TryModify(false);
                m_VecX_dcs = value;
            }
        }

        public bool InPlaceMode // пространство элемента в сборке
        {
            get { return m__bInHostViewSelMode; }
        }

        /// <summary>
        /// Same tri-state scheme as _IncludeInCalcInternal, applied to the parent node's "IsPlaced"
        /// property.
        /// </summary>
        private int _IsPlacedInternal
        {
            get
            {
                try
                {
                    var onode = DbEntity.ProjectNode;

                    if (onode == null)
                        return 0;

                    object objVal = onode.Parent.ObjectProperties.GetValueEx("IsPlaced", 0);

                    if (objVal is int)
                        return 0;

                    if (!(objVal is bool))
                        return 0;

                    return ((bool)objVal) ? 1 : -1;
                }
                catch (Exception)
                {

                }

                return 0;
            }
        }

        /// <summary>
        /// Check whether the center axis of the element is associated with some object.
        /// </summary>
        /// <returns>
        /// Flag, determine whether the center axis of the element
        /// is associated with some object or not.
        /// </returns>
        public bool HasAssocOnAxis
        {
            get
            {
                // Objects not in a document report no association. Otherwise the shared
                // m_isCheckAssoccLinks flag triggers one CheckAllAssocLinks pass, which may drop
                // stale links before the field is tested.
                if (DbEntity.DocumentID.IsNull)
                    return false;

                if (m_isCheckAssoccLinks)
                    CheckAllAssocLinks();

                return !m_LinkPrmAxis.IsNull;
            }
        }

        /// <summary>
        /// Check whether the start point of the element is associated with some object.
        /// </summary>
        /// <returns>
        /// Flag, determine whether the start point of the element
        /// is associated with some object or not.
        /// </returns>
        public bool HasAssocAtStart
        {
            get
            {
                // Shares the same pending-check flag with the axis and end getters, so whichever
                // getter runs first validates all three links.
                if (DbEntity.DocumentID.IsNull)
                    return false;

                if (m_isCheckAssoccLinks)
                    CheckAllAssocLinks();

                return !m_LinkPrmStart.IsNull;
            }
        }

        /// <summary>
        /// Check whether the end point of the element is associated with some object.
        /// </summary>
        /// <returns>
        /// Flag, determine whether the end point of the element
        /// is associated with some object or not.
        /// </returns>
        public bool HasAssocAtEnd
        {
            get
            {
                // Same pattern for the end link, which CheckAllAssocLinks may clear first.
                if (DbEntity.DocumentID.IsNull)
                    return false;

                if (m_isCheckAssoccLinks)
                    CheckAllAssocLinks();

                return !m_LinkPrmEnd.IsNull;
            }
        }

        /// <summary>
        /// Общая логика проверки ссылок на линии привязки.
        /// </summary>
        private void CheckAllAssocLinks()
        {
            Point3d ptnUpdated;

            {
                // The axis link survives only if its recomputed point lies on the current axis
                // line within KmUtil.Tol, and a failed recomputation also drops it.
                if (!m_LinkPrmAxis.IsNull)
                {
                    Line3d lnUpdAxis = null;

                    // When start and end coincide, the stored points give no direction. The line
                    // then runs from the start to the local point (0,0,m_geomLen) transformed by
                    // m_lastCalcTfm.
                    if (KmUtil.Equ(m_Start_dcs, m_End_dcs))
                    {
                        var m = m_lastCalcTfm;

                        // При первом расчете (нет поворота) нельзя использовать m_LastCalcTfm для расчета конечной точки вектора. В итоге получаем матрицу с перевернутыми осями
                        Point3d end_dcs = new Point3d(0, 0, m_geomLen);
                        end_dcs = end_dcs.TransformBy(m);

                        lnUpdAxis = new Line3d(m_Start_dcs, end_dcs);
                    }
                    else
                        lnUpdAxis = new Line3d(m_Start_dcs, m_End_dcs);

                    if (!_calcLinkedPoint(m_LinkPrmAxis, out ptnUpdated) || !lnUpdAxis.IsOn(ptnUpdated, KmUtil.Tol))
                        _removeAssocLink(ref m_LinkPrmAxis);

                }

                if (!m_LinkPrmStart.IsNull)
                {
                    // Start and end links survive only if their recomputed points still equal the
                    // stored points within tolerance. A moved or unresolved target drops the link.
                    if (!_calcLinkedPoint(m_LinkPrmStart, out ptnUpdated) || !KmUtil.Equ(m_Start_dcs, ptnUpdated))
                        _removeAssocLink(ref m_LinkPrmStart);
                }

                if (!m_LinkPrmEnd.IsNull)
                {
                    if (!_calcLinkedPoint(m_LinkPrmEnd, out ptnUpdated) || !KmUtil.Equ(m_End_dcs, ptnUpdated))
                        _removeAssocLink(ref m_LinkPrmEnd);
                }
            }

            // The flag is cleared after the pass, so later HasAssoc reads only test the fields
            // until the flag is set again.
            m_isCheckAssoccLinks = false;
        }

        public void SetIsPlaced(bool newVal)
        {
            try
            {
                // Same skip rule as SetIncludeInSpecification: only a known, matching value
                // returns early. Unlike that method, no TryModify is called here.
                int currVal = _IsPlacedInternal;

                if (currVal != 0 && currVal > 0 == newVal)
                    return;

                var inode = DbEntity.ProjectNode.Parent;

                // Clearing the flag writes false on this node only.
                if (!newVal)
                {
                    inode.ObjectProperties["IsPlaced"] = false;
                    return;
                }

                // Setting the flag walks the insertions of the grandparent node and writes true
                // for this node and false for every other one, so at most one insertion reads as
                // placed. Per-node failures are swallowed.
                var nodes = inode.Parent.GetInsertions(true);

                foreach (var node in nodes)
                {
                    try
                    {
                        node.ObjectProperties["IsPlaced"] = (node.ID == inode.ID);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception e)
            {

            }
        }

        public override void OnErase()
        {
            // Objects whose project is not in order skip all erase handling.
            if (!IsProjectOk)
                return;

            // Registration happens before the command-mode test, so the object is recorded even
            // when bit 8 of the current command mode makes the rest return early.
            KmMain.RegErasedKmObjInst(this);

            if (((int)(McObjectManager.CurrentCommandMode) & 8) != 0)
                return;

            // m__bInErase is set around the cleanup below and cleared at its end.
            m__bInErase = true;

            var hostViewInst = HostViewInst;
            if (hostViewInst != null)
            {
                // The host view is redrawn and the object is removed from the host view's KmV by
                // ID.
                hostViewInst.Redraw(false);

                // Erase all links
                if (hostViewInst.KmV != null)
                {
                    hostViewInst.KmV.RemoveKmObjectById(ID, hostViewInst);
                }
            }

            var metaObj = MetaObject;
            if (metaObj != null)
            {
                metaObj.ResetTotalLen();
                metaObj.ResetArea();

                // If the meta object took its length from this instance, that source is reset to
                // Null and the meta object's objects are updated so they stop referring to the
                // erased one.
                if (metaObj.IdObjInstGetLengthFrom == ID || metaObj.IdActualObjInstLengthIsSetFrom == ID)
                {
                    metaObj.SetIdObjInstGetLengthFrom(McObjectId.Null);
                    metaObj.UpdateObjects();
                }
            }

            if (!m_MarkNoteID.IsNull)
            {
                // The mark note is erased only outside a group operation on it. The ID is cleared
                // in both cases, so this object no longer points to the note.
                if (!McObjectManager.IsInGroupOperation(m_MarkNoteID))
                {
                    var notation = m_MarkNoteID.GetObject() as McEntity;

                    if (notation != null)
                        notation.DbEntity.Erase();
                }

                m_MarkNoteID = McObjectId.Null;
            }
            m__bInErase = false;
        }

        public hresult initialEdit()
        {
            // Sets Visibility to 0 and raises m__bInInitialEdit for the duration of OnEdit, which
            // switches OnEdit to its initial-placement paths. The flag is lowered again
            // afterwards.
            DbEntity.Visibility = 0;
            m__bInInitialEdit = true;
            hresult ret = OnEdit(Point3d.Origin, McEntity.EditFlags.None);
            m__bInInitialEdit = false;

            if (ret == hresult.e_Abort)
                ret = hresult.e_Abort;

            return ret;
        }



        internal bool IsCycleInsertion
        {
            get { return m_IsCycleInsertion; }
            set { m_IsCycleInsertion = value; }
        }

        // a property to watch if length has been set explicitly inside dialog
        internal bool IsLengthSet
        {
            get { return m_IsLengthSet; }
            set { m_IsLengthSet = value; }
        }

        internal bool IsMultipleInsertion
        {
            get { return m_IsMultipleInsertion; }
            set { m_IsMultipleInsertion = value; }
        }

        internal bool IsEditDlgClosedByEscape
        {
            get { return m_IsEditDlgClosedByEscape; }
            set { m_IsEditDlgClosedByEscape = value; }
        }

        internal string ActiveCommandName
        {
            get { return m_sActiveCommandName; }
            set { m_sActiveCommandName = value; }
        }



        public override hresult OnEdit(Point3d pnt, McEntity.EditFlags lFlag)
        {
            // Guards in order: an active external editor or a missing license returns
            // e_AccessDenied. A project node whose project can no longer be resolved returns
            // e_Fail.
            if (McNativeGate.IsExternalEditorActive())
                return hresult.e_AccessDenied;

            if (!KmMain.IsKmLicensed(true))
                return hresult.e_AccessDenied;

            // не удалось вставить объект, так как пространство проекта элемента оказалось удаленным 
            if (DbEntity.ProjectNode != null && KmProject.ProjectFromNode(DbEntity.ProjectNode) == null)
                return hresult.e_Fail;

            bool isStdObjInDB = true;

            // A standard item is checked in the database by its element, standard and
            // implementation. Without one, the profiles folder is checked instead. A failed check
            // aborts before the undo point opens.
            if (m_stdItem != null)
                isStdObjInDB = KmUtil.CheckObjInDB(m_stdItem.StdPartRef.m_ElementID, m_stdItem.StdPartRef.m_Standard, m_stdItem.StdPartRef.m_Implementation, true);
            else
                isStdObjInDB = KmUtil.CheckFolderInDB("DB\\Profiles\\", true);

            if (!isStdObjInDB)
                return hresult.e_Abort;

            // метка сноски и ее содержимое до редактирования
            var oldMarkNotationType = MarkNoteType;
            var oldMarkContentType = MarkContentType;

            using (var undo = new McUndoPoint())
            {
                // Everything done inside this undo point, including a meta object created here, is
                // rolled back by undo.Undo() when the edit does not succeed.
                undo.Start();

                KmMetaObject kmMetaObjForCents = null; // if not null, need to delete meta-object on dialog close
                // On first placement without a meta object, one is created in the working group
                // for this object type and bound to this instance. kmMetaObjForCents remembers it
                // so that it can be deleted if the instance ends up bound to a different meta
                // object.
                if (m__bInInitialEdit && MetaObject == null)
                {
                    KmProject kmProj = KmProj;

                    if (kmProj != null)
                    {
                        KmGroup currGrp = kmProj.GetWorkingGroup(true, kmProj.CorrectProjType(KmProject.PrjType.KM));

                        if (currGrp != null)
                        {
                            KmMetaObject metaObj = kmProj.CreateMetaObject(currGrp, ObjTypeID);
                            if (metaObj != null)
                            {
                                metaObj.UpdateByTemplate(this, !m__bInInitialEdit);
                                KmGenericObjects.BindKmObjectInstance(metaObj, this, true);
                                kmMetaObjForCents = metaObj;
                            }
                        }
                    }
                }

                if (m__bInInitialEdit)
                {
                    ReadFromRegistry(); // перезагрузили настройки из реестра 
                    // When parameter 33206 is false, the dialog is skipped. The template is
                    // applied, the temporary meta object is deleted if it is not the bound one,
                    // and s_Ok is returned.
                    if (!McParamManager.GetBoolParam(33206))
                    {
                        var m_kmMetaObj = MetaObject;
                        if (m_kmMetaObj != null)
                        {
                            if (kmMetaObjForCents != null && m_kmMetaObj.ID != kmMetaObjForCents.ID)
                                kmMetaObjForCents.Delete();

                            SetLayerName();
                            m_kmMetaObj.UpdateByTemplate(this, !m__bInInitialEdit);
                        }
                        return hresult.s_Ok;
                    }
                }

                // The column or beam type string is passed to the dialog view model.
                string sObjType = "stColumn";

                if (!IsColumn)
                    sObjType = "stBeam";

                var dlgVM = new KmObjectInstance_EditDialogViewModel(this, kmMetaObjForCents, m__bInInitialEdit, sObjType, true);

                using (var form = new UI.Views.KmObjectInstance_EditDialog(McContext.MainWindow().Handle, dlgVM))
                {
                    if (m_jig == null)
                        m_jig = new InputJig();


                    // The form is modeless. Its Closed event terminates the jig through
                    // EditDialog_Closed, which ends the GetPoint loop below when the user closes
                    // the dialog.
                    form.Closed += EditDialog_Closed;

                    InputJig.PropertyInpector.SetSource(this);
                    InputJig.PropertyInpector.UpdateProperties();

                    // The dialog-state flags are reset before showing the form so that values from
                    // a previous edit cannot leak into this one.
                    m_IsEditDialogClosed = false;
                    m_IsEditDlgClosedByEscape = false;
                    m_IsCycleInsertion = false;
                    m_IsMultipleInsertion = false;

                    form.Show();
                    var jigResult = new InputResult();
                    // GetPoint is repeated until it ends with Normal, a picked point, or Cancel.
                    // Other result codes keep the jig waiting.
                    do
                    {
                        jigResult = m_jig.GetPoint();
                    }
                    while (jigResult.Result != InputResult.ResultCode.Normal &&
                        jigResult.Result != InputResult.ResultCode.Cancel &&
                        jigResult.Result != InputResult.ResultCode.Cancel);

                    // The form counts as closed by Escape when it did not report an Enter close
                    // and the jig did not end with Cancel.
                    m_IsEditDlgClosedByEscape = !form.IsClosedOnEnter && jigResult.Result != InputResult.ResultCode.Cancel;

                    // On first placement of a non-column, a zero-length profile gets a default
                    // length of 1000. Example: a profile with m_geomLen 0 becomes 1000, and the
                    // next test then sets IsLengthSet true. A zero-length non-profile leaves
                    // IsLengthSet false.
                    if (m__bInInitialEdit && !IsColumn)
                    {
                        bool notProfile = this.GetSchematicInstanceDrawType() != KmObject.KmSchematicDrawType.kProfile;

                        if (!notProfile && KmUtil.Equ(m_geomLen, 0))
                            m_geomLen = 1000;

                        if (notProfile && KmUtil.Equ(m_geomLen, 0))
                            IsLengthSet = false;
                        else
                            IsLengthSet = true;
                    }

                    // If the loop ended on a picked point, the form is still open and is closed
                    // here. The handler is then detached and the jig is disposed and nulled.
                    if (!m_IsEditDialogClosed) //entry after button click
                        form.Close();

                    form.Closed -= EditDialog_Closed;
                    m_jig.Dispose();
                    m_jig = null;
                    // Success needs valid dialog data and no Escape close.
                    bool ok = dlgVM.DataIsValid && !m_IsEditDlgClosedByEscape;

                    KmMetaObject kmMetaObj = MetaObject;

                    // The meta object is synchronised whether or not the edit succeeded. A failed
                    // edit is then rolled back by undo.Undo() below.
                    if (kmMetaObj != null)
                    {
                        if (kmMetaObjForCents != null && kmMetaObj.ID != kmMetaObjForCents.ID)
                            kmMetaObjForCents.Delete();

                        SetLayerName();
                        kmMetaObj.UpdateByTemplate(this, !m__bInInitialEdit);
                    }

                    if (ok)
                    {
                        if (m__bInInitialEdit)
                        {
                            // After a successful first placement, this object type becomes the
                            // project's default for columns or beams, depending on IsColumn.
                            KmProject.GetCurrent().SetDefaultObjectType(IsColumn, ObjTypeID);
                        }

                        dlgVM.AddSelectedStdItemToHistory();

                        if (!m__bInInitialEdit)
                        {
                            var newMarkNotationType = MarkNoteType;
                            var newMarkContentType = MarkContentType;

                            // For an edit of an existing object, the mark note is rebuilt only
                            // when its notation type or content type changed during the dialog.
                            if (oldMarkNotationType != newMarkNotationType || oldMarkContentType != newMarkContentType)
                                RebuildMarkNote(null, m_rSpecialMarkParam);
                        }
                    }
                    // The loop and multiple-insert choices are copied whether or not the edit
                    // succeeded.
                    m_IsCycleInsertion = dlgVM.IsLoopInsert;
                    m_IsMultipleInsertion = dlgVM.MultipleInsert;

                    if (ok)
                    {
                        if (Is3d)
                        {
                            // On success, 3D objects call TryModify(false) when parameter 33211 is
                            // positive. 2D objects take their color from parameter 33005,
                            // defaulting to ByObject.
                            if (RfUtil.GetPMInt32ParamOrDefault(33211, 0) > 0)
                                TryModify(false);
                        }
                        else
                            DbEntity.Color = RfUtil.GetPMColorParamOrDefault(33005, Colors.ByObject);
                    }

                    if (!ok)
                    {
                        // Rolls back everything done since undo.Start(), including a created meta
                        // object and property changes. On success the mark note is reattached
                        // instead.
                        undo.Undo();
                    }
                    else
                    {
                        ReattachMarkNote();
                    }

                    return ok ? hresult.s_Ok : hresult.e_Abort;
                }
            }
        }

        private void EditDialog_Closed(object sender, EventArgs e)
        {
            // Records that the dialog closed itself, so OnEdit does not close it again. The jig is
            // terminated so that the pending GetPoint call returns.
            m_IsEditDialogClosed = true;

            if (m_jig != null)
            {
                m_jig.Terminate(); //Exit from Jig
            }
        }

        /// <summary>
        /// Поменять местами смещения матрицы по осям X и Z.
        /// </summary>
        /// <param name="matrix"></param>
        public static void RotateMatrixXZ(ref Matrix3d matrix)
        {
            // Swaps only the translation entries in rows 0 and 2 of the last column, leaving the
            // rotation part untouched. Example: a translation of (5,0,7) becomes (7,0,5). The ref
            // parameter returns the result in the caller's variable.
            double x = matrix[0, 3];
            matrix[0, 3] = matrix[2, 3];
            matrix[2, 3] = x;
        }

        public bool RebuildAlignmentMatrices()
        {
            // Without a standard item there is no alignment matrix to rebuild, so false is
            // returned.
            if (m_stdItem == null)
                return false;

            var hvi = HostViewInst;

            var start = GetStart();
            var end = GetEnd();

            // Start and end are mapped from document to world coordinates through the host view,
            // and the alignment length is measured between these world points.
            var start2d = hvi.DocToWorld(start, false);
            var end2d = hvi.DocToWorld(end, false);

            var l = start2d.DistanceTo(end2d);

            // A zero world length falls back to KmObj.Length, or to 300 when KmObj is null.
            // Example: coincident points on an object of length 2500 give l = 2500.
            if (KmUtil.Equ(l, 0))
                l = KmObj?.Length ?? 300;

            var u = 0.0;
            var o = 0.0;
            l -= u;

            m_stdItem.RebuildAlignmentMatrix(true, l, ref o);

            // The result reports whether the length passed to RebuildAlignmentMatrix was
            // non-negative.
            return l >= 0;
        }
        #endregion
    }
}
