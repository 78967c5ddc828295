/*
 * Places, previews, draws and edits a fence instance. The base polyline comes from an interactive
 * build that previews stand symbols. It is split into a start length (m_l1), m_n repeated spans of
 * m_l2 and a tail (m_l3), then moved so that it starts at the origin. The stretch and end-length
 * edits change that same polyline and the lengths together. Membership in the specification and in
 * a host view is stored both in fields and on the parent insertion node, and OnDraw, with its
 * geometry helpers, renders the current view from the polyline and the parametric standard parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Runtime;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Projects;
using Pelvira.Objects;
using Pelvira.Services;
using Pelvira.Graphics;
using Pelvira.Symbols;
using Pelvira.DatabaseServices.StandardObjects;
using McEntity = Pelvira.DatabaseServices.McEntity;
using static McKM.Resources.Strings;
using Constants = Pelvira.Constants;

namespace McKM
{
    /// <summary>
    /// Заграждение. Еще так же называется «парапет» - это любое заграждение высотой 500мм и более.
    /// </summary>
    public partial class KmFenceInst : McOverlappedBase, IMcDynamicProperties, IKmGenericObjInst, IMcStreamSerializable
    {
        #region Свойства и методы

        /// <summary>
        /// Произвольный способ вычерчивания заграждения
        /// </summary>
        /// <returns></returns>
        private hresult PlaceCustomFence()
        {
            #region Generate m_basePolyline


            // The transient graphics object must exist before the build starts, because the
            // Drawing handler calls m_tg for every preview update.
            m_tg = new McTransientGraphics();
            PolylineBuilder polylineBuilder = new PolylineBuilder();
            polylineBuilder.Drawing += DrawTGFenceCond;
            // The finished polyline is read from the builder only after StartBuilding returns. The
            // preview is then hidden so that it does not stay on screen after placement.
            polylineBuilder.StartBuilding();
            Polyline3d poly = polylineBuilder.Polyline;
            m_tg.HideAll();

            // An empty or missing polyline aborts placement before any length field is touched.
            if (poly is null || poly.Segments.Count == 0)
                return hresult.e_InvalidArg;

            // The number of full middle spans is truncated toward zero. Example: length 5000, m_l1
            // 500 and m_l2 1000 give (5000 - 500) / 1000 = 4.5, so m_n is 4.
            m_n = (int)((poly.LengthOfCurve - m_l1) / m_l2);

            bool bClosed = poly.Closed;
            // For a closed outline, or when no tail length is set yet, the leftover length becomes
            // m_l3. In the example above, 5000 - 500 - 1000 * 4 = 500, so m_l3 becomes 500.
            if (bClosed || m_l3.Equals(0.0))
            {
                double resid = poly.Length - m_l1 - m_l2 * m_n;
                if (resid > 0)
                    m_l3 = resid;
            }

            // With a tail present, the polyline is cut back to m_l1 + m_l2 * m_n (4500 in the
            // example), and the tail is then rebuilt in one of two ways.
            if (m_l3 > 0)
            {
                double len = m_l1 + m_l2 * m_n;
                Point3d endPnt = new Point3d();
                poly.GetPointAtDist(len, ref endPnt);
                poly = new Polyline3d(CutPolyline(poly, poly.StartPoint, endPnt));
                // A closed outline gets one straight closing segment from the cut end back to the
                // start, and the length of that segment becomes the tail length.
                if (bClosed)
                {
                    LineSeg3d closeSeg = new LineSeg3d(poly.EndPoint, poly.StartPoint);
                    poly.Segments.AddSegment(closeSeg);
                    m_l3 = closeSeg.LengthOfCurve;
                }
                else
                {
                    // An open outline has its tail rebuilt by ChangeL3 on the cut polyline. The
                    // polyline is passed by reference so that ChangeL3 can replace it.
                    ChangeL3(ref poly, -1, false);
                }
            }


            m_basePolyline = new Polyline3d(poly);
            // The coordinate system keeps the world axes and only moves the origin to the start
            // point, so m_tfm is a pure translation. Its inverse stores the base polyline with its
            // start at the origin, and m_tfm is kept to place it back.
            m_tfm = Matrix3d.SetCoordinateSystem(poly.StartPoint, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
            m_basePolyline = m_basePolyline.TransformBy(m_tfm.Inverse()) as Polyline3d;

            object len_L_V = 0;
            // The total length is pushed through the property setter, which takes its value by
            // reference as an object.
            SetLen_L(m_basePolyline.LengthOfCurve, ref len_L_V);

            #endregion
            #region Generate DbEntity

            // The visibility is raised to at least 1 when it is below 1.
            if (Util.FLT(DbEntity.Visibility, 1))
                DbEntity.Visibility = 1;

            #endregion

            // A polyline with curved segments forces the schematic presentation type.
            if (HasCurveSegments)
            {
                m_presentType = KmObject.KmPresentType.kSchematic;
            }

            return hresult.s_Ok;
        }
        /// <summary>
        /// Метод для отрисовки условного представления заграждения
        /// </summary>
        /// <param name="poly"> Заданный полилинией геометрический профиль заграждения</param>
        private void DrawTGFenceCond(Polyline3d poly)
        {
            // This runs on every preview update, so the previous frame's graphics are hidden
            // first.
            m_tg.HideAll();

            double fenceLen = poly.LengthOfCurve;
            Point3d startPnt = poly.StartPoint;
            //двухмерные элементы условного обозначения и габаритные изображения (boxes)
            List<EntityGeometry> drawPrimitives1, drawPrimitives2 = new List<EntityGeometry>(), outerGeometry;

            // отрисовка концевой стойки согласно длинам l1 и l2
            double l = m_l1;
            // Stands are placed at m_l1, then at m_l1 + m_l2, m_l1 + 2 * m_l2 and so on, while
            // they still fit the current length. Example: length 3200, m_l1 500 and m_l2 1000 put
            // stands at 500, 1500 and 2500, and 3500 stops the loop. When m_l1 is 0 or less, l
            // starts from m_l1 and the first stand comes at m_l2.
            if (m_l1 > 0)
            {
                // Отрисовка условного обозначения в начале заграждения 
                if (Util.FLT(fenceLen, l, KmUtil.dTol))
                {
                    // длина стойки больше длины заграждения
                    l = fenceLen;
                }
                // startPnt is passed by reference, so each stand call can move it for the next
                // call.
                drawPrimitives1 = GetСonditionalFenceStand(poly, ref startPnt, l);
                drawPrimitives2.AddRange(drawPrimitives1);
            }
            // The loop runs only for a positive m_l2, because with a zero step l would never grow
            // past fenceLen.
            if (m_l2 > 0)
            {
                while (true)
                {
                    l += m_l2;
                    if (Util.FLT(fenceLen, l, KmUtil.dTol))
                        break;
                    drawPrimitives1 = GetСonditionalFenceStand(poly, ref startPnt, l);
                    drawPrimitives2.AddRange(drawPrimitives1);
                }
            }
            drawPrimitives1 = new List<EntityGeometry>() { poly};
            McCutter cutter = new McCutter();
            // The polyline is cut by the stand contours. The stand symbols stay whole, and only
            // the uncovered stretches of the polyline are drawn between them.
            cutter.Cut(drawPrimitives1, drawPrimitives2);
            //Часть полилинии, не перекрытой контурами, остается вне списка,
            //а элементы изображения (контуры) - в списке.
            outerGeometry = cutter.GetOuterGeometry().ToList();
            foreach (EntityGeometry geom in outerGeometry)
            {
                m_tg.Show(geom);
            }
            foreach (EntityGeometry geom in drawPrimitives2)
            {
                m_tg.Show(geom);
            }


        }
        /// <summary>
        /// Свойство включения заграждения в спецификацию
        /// </summary>
        private int _IncludeInSpecInternal
        {
            // The result has three states: 1 means included, -1 means excluded and 0 means
            // unknown. Reading a bool from the insertion also refreshes the cached field as a side
            // effect.
            get
            {
                try
                {
                    var prjNode = this.DbEntity.ProjectNode;
                    // An object that is not in the project tree answers from its cached field.
                    if (prjNode is null)
                        return m__iIncludeInSpec;

                    object obju = prjNode.Parent.ObjectProperties.GetValueEx("fenceInSpec", 0);

                    // An int value, such as the 0 default of GetValueEx, and any other non-bool
                    // value both count as unknown.
                    if (obju is int)
                        return 0;
                    if (!(obju is bool))
                        return 0;

                    m__iIncludeInSpec = (bool)obju ? 1 : -1;
                    return m__iIncludeInSpec;
                }
                catch { }
                // Any exception while walking the project tree also yields the unknown state 0.
                return 0;
            }
        }// m__iIncludeInSpec
        /// <summary>
        /// Сформировать параметр <see cref="m__iIncludeInSpec"/>
        /// </summary>
        /// <param name="newVal"></param>
        public void SetIncludeInSpecification(bool newVal)
        {
            try
            {
                // The current state is read first, so a known state that already matches newVal
                // causes no write. The unknown state 0 always proceeds to the write.
                int curSpecMode = _IncludeInSpecInternal;

                if (curSpecMode != 0 && (curSpecMode > 0) == newVal)
                    return;

                McInsertionNode insertion = null;
                if (this.DbEntity.ProjectNode != null)
                    insertion = this.DbEntity.ProjectNode.Parent;

                // The cached field is set before the insertion check, so a fence outside the
                // project still keeps the choice locally.
                m__iIncludeInSpec = newVal ? +1 : -1;
                if (insertion is null)
                    return;

                insertion.ObjectProperties["fenceInSpec"] = newVal;
                // Only turning inclusion on touches the other insertions of the same fence.
                // Turning it off changes this insertion alone.
                if (!newVal)
                    return;

                #region Для остальных конструкций включения в спецификацию
                // The code keeps one insertion of the fence in the specification. Every other
                // insertion is switched off, through its own instance when its first object is a
                // KmFenceInst, and otherwise directly on its properties. The recursive call passes
                // false, so it returns at the !newVal check and does not recurse again.
                KmFence fence = this.FenceObj;
                if (!(fence is null))
                {
                    foreach (McInsertionNode insKm in fence.GetInsertions())
                    {
                        try
                        {
                            // The insertion being switched on is skipped by ID, so the loop does
                            // not switch it back off.
                            if (insKm.ID == insertion.ID)
                                continue;

                            List<McObjNode> nodes = insKm.GetObjects();
                            if (nodes.Count == 0)
                                continue;

                            McDbEntity ent1 = nodes[0].GetObject(false);
                            if (!(ent1 is null))
                            {
                                KmFenceInst inst = ent1.Entity as KmFenceInst;
                                if (!(inst is null))
                                {
                                    inst.SetIncludeInSpecification(false);
                                    continue;
                                }
                            }

                            insKm.ObjectProperties["fenceInSpec"] = false;
                        }
                        catch { }
                    }
                }
                #endregion
            }
            catch { }
        }
        /// <summary>
        /// Вид, в котором участвует заграждение.
        /// </summary>
        public KmViewInstance HostViewInst
        {
            get
            {
                #region Первичная инициализация в случае ее несвоевременного формирования и ошибки сохранения

                // Recovery runs only when neither the stored nor the temporary view ID is set and
                // the fence has a database ID. The view instance is then found from the first
                // "InclKmIns" group of the parent insertion, whose parent node's first object is
                // the view instance.
                if (m_IdHostView.IsNull && m__IdTempHostView.IsNull)
                {
                    if (!ID.IsNull)
                    {
                        try
                        {
                            McObjNode objN = this.DbEntity.ProjectNode;
                            if (objN != null)
                            {
                                McInsertionNode insertn = objN.Parent;
                                if (insertn != null)
                                {
                                    List<McNodeGroup> grpsInclInViewInst = insertn.GroupedBy("InclKmIns");
                                    if (grpsInclInViewInst != null && grpsInclInViewInst.Count > 0)
                                    {
                                        McPrjNode viewInstNode = grpsInclInViewInst[0].Parent;
                                        if (viewInstNode != null)
                                        {
                                            McObjNode viewInstObjNode = viewInstNode.GetFirstObjectNode();
                                            if (viewInstObjNode != null)
                                                m_IdHostView = viewInstObjNode.GetDBObjectID();
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                }
                #endregion

                McObjectId hostViewId = m_IdHostView;
                // While the fence is in host-view selection mode, a set temporary view takes
                // precedence over the stored one.
                if (m__bInHostViewSelMode && !m__IdTempHostView.IsNull)
                    hostViewId = m__IdTempHostView;
                // An object that is not a KmViewInstance comes back as null.
                return hostViewId.GetObject() as McEntity as KmViewInstance;
            }
        }
        /// <summary>
        /// Сделать 2D
        /// </summary>
        /// <returns></returns>
        public bool Make2D()
        {
            // The method always returns false and does no conversion.
            return false;
        }
        /// <summary>
        /// Изменить вид обозначения
        /// </summary>
        /// <param name="viewInst"></param>
        /// <returns></returns>
        public bool ChangeView(KmViewInstance viewInst)
        {
            return SetHostView(viewInst);
        }
        /// <summary>
        /// Инициализировать принадлежность к заданному виду
        /// </summary>
        /// <param name="viewInst">Экземпляр вида</param>
        public bool SetHostView(KmViewInstance viewInst)
        {
            // Detaching from every view with null is allowed only while the object is being
            // copied. Both the stored and the temporary IDs are then cleared.
            if (viewInst is null)
            {
                if (!KmMain.IsObjectInCopyProcessing(this.ID))
                    return false;
                TryModify();
                m__IdTempHostView = McObjectId.Null;
                m_IdHostView = McObjectId.Null;
                return true;
            }

            KmFence fence = FenceObj;

            KmViewInstance oldViewInst = HostViewInst;
            KmView newKmV = viewInst.KmV;
            // Re-assigning the same view instance succeeds without any modification when that view
            // has no KmView, or when its KmView already contains the fence.
            if (!(oldViewInst is null) && oldViewInst.ID == viewInst.ID)
            {
                if (newKmV is null || !(newKmV is null) && newKmV.Contains(fence) > 0)
                    return true;
            }

            // Nothing is changed unless the object can be opened for modification.
            if (!TryModify(false))
                return false;

            // The fence is removed from the old view's KmView before the ID switches, so it is not
            // left registered in both views.
            if (!(oldViewInst is null))
                oldViewInst.KmV.RemoveKmObjectById(ID, oldViewInst);

            m_IdHostView = viewInst.ID;
            newKmV?.AddKmObjectById(ID);

            // The mark notes of the elements, the board mark and the fence mark move from the old
            // view to the new one. The old view is passed so that it can be dereferenced.
            foreach (var element in m_PropsElements.Values)
            {
                if (!element.MarkNoteId.IsNull)
                    viewInst.RefDerefDesignObject(element.MarkNoteId, oldViewInst);
            }

            if (!m_boardMarkId.IsNull)
                viewInst.RefDerefDesignObject(m_boardMarkId, oldViewInst);

            if (!m_FenceMarkId.IsNull)
                viewInst.RefDerefDesignObject(m_FenceMarkId, oldViewInst);
            return true;
        }

        /// <summary>
        /// Метод изменения принадлежности заграждения к заданному виду
        /// </summary>
        /// <param name="newGrp">Km-вид</param>
        /// <returns>Успешно или нет</returns>
        private bool _ChangeHostKmGroup(KmGroup newGrp)
        {
            try
            {
                // The method only compares the current host view's group node with newGrp and does
                // not reassign anything. A null anywhere along HostViewInst.HostKmGroup.PrjNode
                // throws, which is caught, so the result is false.
                if (HostViewInst.HostKmGroup.PrjNode.ID == newGrp.PrjNode.ID)
                    return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Операция растяжения заграждения
        /// </summary>
        /// <param name="dLen"></param>
        private void _Stretch(double dLen)
        {
            // A stretch shorter than one span (m_l2, within tolerance) is ignored.
            if (Util.FLT(Math.Abs(dLen), m_l2, KmUtil.dTol))
                return;

            // The whole number of spans in the stretch is truncated toward zero and may be
            // negative. Example: dLen 2300 with Len_l2 1000 gives 2, and dLen -1500 gives -1.
            int countToAdd = (int)(dLen / Len_l2);
            if (m_drawingMethod == DrawingMethods.Arbitrary && m_basePolyline != null)
            {
                // countToAdd is turned into the new total span count and kept at 1 or more.
                // Example: m_n 4 with -1 gives 3, and m_n 1 with -3 gives 1.
                countToAdd += m_n;
                if (countToAdd < 1) countToAdd = 1;
                if (countToAdd < m_n)
                {
                    // Shrinking cuts the base polyline at the end of the last kept span. Example:
                    // m_l1 500, m_l2 1000 and 3 spans cut at 3500, and ChangeL3 then rebuilds the
                    // tail on the cut polyline.
                    double cutLen = m_l1 + m_l2 * countToAdd;
                    Point3d cutPnt = new Point3d();
                    m_basePolyline.GetPointAtDist(cutLen, ref cutPnt);
                    Polyline3d newPoly = CutPolyline(m_basePolyline, m_basePolyline.StartPoint, cutPnt);
                    if (newPoly != null && newPoly.Segments.Count > 0)
                    {
                        ChangeL3(ref newPoly, -1, false);
                        m_basePolyline = newPoly;
                    }
                }
                else if (countToAdd > m_n)
                {
                    // Growing first extends the polyline by the added spans (for example 2 * m_l2
                    // when m_n goes from 4 to 6) and then rebuilds the tail, both through
                    // ChangeL3.
                    double addLen = (countToAdd - m_n) * m_l2;
                    Polyline3d newPoly = m_basePolyline;
                    ChangeL3(ref newPoly, addLen, true);
                    ChangeL3(ref newPoly, -1, false);
                    m_basePolyline = newPoly;
                }
            }
            else
            {
                countToAdd += m_n;
                if (countToAdd < 1) countToAdd = 1;
            }

            // The count update is applied last, with a second argument that is false while project
            // properties are being synchronized.
            _SetCount_n(countToAdd, !KmProjAdapter.IsSyncPropsNow);

        }
        /// <summary>
        /// Метод изменения длин m_l1 и m_l3 с перерисовкой базовой полилинии
        /// </summary>
        /// <param name="newL1">Новая длина m_l1</param>
        /// <param name="newL3">Новая длина m_l3</param>
        private void ChangePolyline(double newL1, double newL3)
        {
            Point3d sPnt = m_basePolyline.StartPoint;
            Point3d ePnt = m_basePolyline.EndPoint;
            double fullLen = m_basePolyline.LengthOfCurve;
            double d;
            // Only a positive newL3 that differs from m_l3 changes the tail. An equal value
            // returns here, before newL1 is looked at.
            if (newL3 > 0)
            {
                if (newL3.Equals(m_l3))
                    return;
                d = newL3 - m_l3;
                if (d < 0)
                {
                    Point3d cutPnt = new Point3d();
                    // Shortening the tail cuts at fullLen - m_l3 + newL3. Example: fullLen 5000
                    // with m_l3 500 changed to 300 cuts at 4800.
                    m_basePolyline.GetPointAtDist(fullLen - m_l3 + newL3, ref cutPnt);
                    Polyline3d newPoly = CutPolyline(m_basePolyline, sPnt, cutPnt);
                    if (newPoly != null)
                    {
                        TryModify();
                        m_l3 = newL3;
                        m_basePolyline = newPoly.Clone() as Polyline3d;
                        UpdateLen_L();
                        ResetMass();
                        _UpdateByTemplate(true);
                    }
                }
                else
                {
                    TryModify();
                    // Lengthening extends along the tangent taken 1 unit before the end. The last
                    // segment, when it is a line, is replaced by one whose end point is moved by d
                    // along that tangent.
                    m_basePolyline.GetParamAtDist(fullLen - 1, out double atParam);
                    Vector3d fDeriv = new Vector3d();
                    m_basePolyline.GetFirstDeriv(atParam, ref fDeriv);
                    fDeriv = fDeriv.GetNormal();
                    fDeriv *= d;
                    LineSeg3d last2 = m_basePolyline.Segments.ToList().Last() as LineSeg3d;
                    if (last2 != null)
                    {
                        last2 = new LineSeg3d(last2.StartPoint, (ePnt + fDeriv));
                        m_basePolyline.Segments.RemoveLastSegment();
                        m_basePolyline.AddGeometry(last2);
                    }
                    m_l3 = newL3;
                    // After each change, the total length and the mass are refreshed before the
                    // template update rebuilds the elements.
                    UpdateLen_L();
                    ResetMass();
                    _UpdateByTemplate(true);
                }
            }
            // A positive newL1 that differs from m_l1 is handled like the tail, but at the start
            // of the polyline.
            if (newL1 > 0)
            {
                if (newL1.Equals(m_l1))
                    return;
                double delta = newL1 - m_l1;
                if (delta < 0)
                {
                    Point3d startPnt = new Point3d();
                    // The start is cut at the difference between the old and new lengths. Example:
                    // l1 500 changed to 300 cuts at 200, so 200 are removed.
                    m_basePolyline.GetPointAtDist(Math.Abs(delta), ref startPnt);
                    Polyline3d newPoly = CutPolyline(m_basePolyline, startPnt, ePnt);
                    if (newPoly != null)
                    {
                        TryModify();
                        m_l1 = newL1;
                        m_basePolyline = newPoly.Clone() as Polyline3d;
                        UpdateLen_L();
                        ResetMass();
                        _UpdateByTemplate(true);
                    }
                }
                else
                {
                    TryModify();
                    // Lengthening the start uses the tangent 1 unit after the start, reversed, so
                    // the first line segment's start point moves backward by delta.
                    m_basePolyline.GetParamAtDist(1, out double atParam);
                    Vector3d fDeriv = new Vector3d();
                    m_basePolyline.GetFirstDeriv(atParam, ref fDeriv);
                    fDeriv = -fDeriv.GetNormal();
                    fDeriv *= delta;
                    LineSeg3d first2 = m_basePolyline.Segments.ToList().First() as LineSeg3d;
                    if (first2 != null)
                    {
                        first2 = new LineSeg3d((sPnt + fDeriv), first2.EndPoint);
                        // The polyline is rebuilt from its segment list with the new first segment
                        // in place, so segment order is kept.
                        List<Curve3d> listCurves = m_basePolyline.Segments.ToList();
                        listCurves[0] = first2.Clone() as Curve3d;
                        m_basePolyline = new Polyline3d();
                        foreach (var cur in listCurves)
                        {
                            m_basePolyline.AddGeometry(cur);
                        }
                    }
                    m_l1 = newL1;
                    UpdateLen_L();
                    ResetMass();
                    _UpdateByTemplate(true);
                }
            }
        }
        #region Патч для 3D Визуализатора

        /// <summary>
        /// Заглушка под патч для 3D Визуализатора
        /// </summary>
        public int _3D_ImageID { get { return 0; } }

        /// <summary>
        /// Заглушка под патч для 3D Визуализатора
        /// </summary>
        public void _Set3dImage(int id, McCxImage image) { }
        #endregion

        #endregion
        /// <summary>
        /// Метод прорисовки
        /// </summary>
        /// <param name="dc">Построитель геометрии</param>
        public override void OnDraw(GeometryBuilder dc)
        {
            // Nothing is drawn, and the builder is not even cleared, when both the base polyline
            // and the base line are missing or have zero length.
            if (dc == null) return;

            if ((m_basePolyline is null || m_basePolyline.LengthOfCurve == 0.0) &&
                (m_baseLine is null || m_baseLine.LengthOfCurve == 0.0))
                return;

            // Color, line type and line weight are reset to by-object defaults before each view
            // draw.
            dc.Clear();
            dc.Color = Constants.Colors.ByObject;
            dc.LineType = Constants.LineTypes.ByObject;
            dc.LineWidth = Constants.LineWeights.ByObject;
            // Contours are cleared so that the view-specific draw methods refill them for this
            // pass.
            Contours.Clear();
            switch (m_CurrentView)
            {
                case ViewType.Front:
                    _DrawFenceFront(dc);
                    break;

                case ViewType.Top:
                    _DrawFenceTop(dc);
                    break;

                case ViewType.Side:
                    _DrawFenceSide(dc);
                    break;

                // Any other view value leaves the builder cleared and empty.
                default:
                    break;
            }
        }

        /// <summary>
        /// Метод получения графической геометрии для представления в условных обозначениях
        /// </summary>
        /// <param name="startPnt">Точка начала отрисовки вдоль оси X</param>
        /// <param name="dLen">внешняя длина элемента вдоль оси X</param>
        /// <param name="yAxis">ось Y</param>
        /// <returns></returns>
        private List<EntityGeometry> GetElementGeomForCondView(Point3d startPnt, double dLen, Vector3d yAxis)
        {
            List<EntityGeometry> drawPrimitives = new List<EntityGeometry>();

            // The X direction is the cross product of Y and the world Z axis. Example: a yAxis of
            // (0,1,0) gives (1,0,0).
            Vector3d xAxis = yAxis.CrossProduct(Vector3d.ZAxis);

            // Each display type gives a symbol sized by dLen and centered on startPnt, with the
            // square using half-length 580 / 2 along each axis. Any other display type returns an
            // empty list.
            if (m_typeCondDisplay == KmPileInst.TypeConditionalDisplay.type_1)
            {
                //в виде квадрата
                double newLen = dLen / 2;
                Polyline3d rect = new Polyline3d(new List<Point3d>
                    {
                        startPnt - xAxis * newLen  - yAxis * newLen,
                        startPnt + xAxis * newLen  - yAxis * newLen,
                        startPnt + xAxis * newLen  + yAxis * newLen,
                        startPnt - xAxis * newLen  + yAxis * newLen });
                rect.SetClosed(true);
                drawPrimitives.Add(new EntityGeometry(rect));
            }
            else if (m_typeCondDisplay == KmPileInst.TypeConditionalDisplay.type_2)
            {
                //в виде окружности
                CircArc3d circ = new CircArc3d(startPnt, Vector3d.ZAxis, dLen / 2);
                // The circle has diameter dLen, so its radius is half of it.
                drawPrimitives.Add(new Polyline3d(circ));
            }
            else if (m_typeCondDisplay == KmPileInst.TypeConditionalDisplay.type_3)
            {
                //в виде одного отрезка
                Vector3d vecBase = yAxis;
                // In side view the single segment runs along the computed X direction instead of
                // along yAxis.
                if (m_CurrentView == ViewType.Side)
                    vecBase = xAxis;

                vecBase = -vecBase * dLen;
                // The segment is built from startPnt and the vector, which is dLen long and points
                // opposite the chosen axis.
                LineSeg3d segment = new LineSeg3d(startPnt, vecBase);
                drawPrimitives.Add(segment);
            }
            else if (m_typeCondDisplay == KmPileInst.TypeConditionalDisplay.type_4)
            {
                // в виде двух диагоналей
                double newLen = dLen / 2;
                // The two lines are the diagonals of the same square used by type_1.
                Point3d topRight = startPnt - xAxis * newLen - yAxis * newLen;
                Point3d bottomLeft = startPnt + xAxis * newLen - yAxis * newLen;
                Point3d bottomRight = startPnt + xAxis * newLen + yAxis * newLen;
                Point3d topLeft = startPnt - xAxis * newLen + yAxis * newLen;
                LineSeg3d lineFirst = new LineSeg3d(topRight, bottomRight);
                LineSeg3d lineSecond = new LineSeg3d(bottomLeft, topLeft);
                drawPrimitives.Add(lineFirst);
                drawPrimitives.Add(lineSecond);
            }
            return drawPrimitives;
        }
        /// <summary>
        /// Метод получения типа для параметрического объекта, удовлетворяющего заданному виду заграждения
        /// </summary>
        /// <param name="fenceViewType">Вид заграждения</param>
        /// <param name="strElementName">Имя конструктивного элемента</param>
        /// <returns></returns>
        private Pelvira.Objects.McParametricObject.ViewType GetViewTypeForElement(ViewType fenceViewType, string strElementName)
        {
            // Handrails and intermediate elements are shown in section in side view and from the
            // front otherwise. Stands are shown in section in top view and from above otherwise.
            // Any other name falls back to the front view.
            if (strElementName == FenceHandRail)
            {
                if (fenceViewType == ViewType.Side)
                    return Pelvira.Objects.McParametricObject.ViewType.Section;
                return Pelvira.Objects.McParametricObject.ViewType.Front;
            }
            else if (strElementName == FenceStand)
            {
                if (fenceViewType == ViewType.Top)
                    return Pelvira.Objects.McParametricObject.ViewType.Section;
                return Pelvira.Objects.McParametricObject.ViewType.Top;
            }
            else if (strElementName == FenceIntermediateElement)
            {
                if (fenceViewType == ViewType.Side)
                    return Pelvira.Objects.McParametricObject.ViewType.Section;
                return Pelvira.Objects.McParametricObject.ViewType.Front;
            }
            return Pelvira.Objects.McParametricObject.ViewType.Front;
        }
        /// <summary>
        /// Метод получения графики для элемента стойки заграждения по умолчанию (для случая схематичного вида заграждения или в условных обозначениях)
        /// </summary>
        /// <param name="viewType">Вид параметрического объекта</param>
        /// <param name="strElementName">Имя конструктивного элемента</param>
        /// <param name="dLen">Заданная длина</param>
        /// <returns></returns>
        private List<EntityGeometry> GetStdPartGeom(Pelvira.Objects.McParametricObject.ViewType viewType, string strElementName, out List<Polyline3d>contours, double dLen = 0 )
        {
            List<EntityGeometry> geom = new List<EntityGeometry>();
            Pelvira.Objects.McParametricObject parObj = GetParametricObject(viewType, strElementName, dLen);
            // contours is always assigned, and stays empty when no parametric object is available.
            contours = new List<Polyline3d>();
            if (parObj != null)
                contours.AddRange(parObj.Contours);
            if (parObj != null)
                geom = parObj.DbEntity.Explode(); //новые позиции элементов - для условных изображений
            else
                return geom;
            // сдвигаем нечетную стойку
            var sectionType = m_PropsElements[strElementName].SectionType;
            // Only single-angle and single-channel sections are moved, because their part geometry
            // is not centered on its base point.
            if (sectionType == KmObject.KmCompositeSectionType.k1AngleDiff ||
                sectionType == KmObject.KmCompositeSectionType.k1Channel ||
                sectionType == KmObject.KmCompositeSectionType.k1AngleEqual)
            {
                BoundBlock bound = parObj.DbEntity.BoundingBox;
                Point3d bPnt = bound.BasePoint;
                // A part whose base point lies at or below Y = 0 is moved in Y by (base Y - half
                // its Y size). Example: base Y -40 and size 80 give -40 - 40 = -80.
                if (Util.FLE(bPnt.Y,0, KmUtil.dTol))
                {
                    //нечетные профили смещаем вниз
                    double newYShift = bound.Direction2.Y / 2;
                    Matrix3d transFormMatrix = Matrix3d.Displacement(new Point3d(0, bound.BasePoint.Y, 0) - new Point3d(0, newYShift, 0));
                    // In side view for non-stand elements, and in top view for stands, an X shift
                    // of (base X - half the X size) is combined with the Y shift.
                    if ((m_CurrentView == ViewType.Side && strElementName != FenceStand) ||
                        (m_CurrentView == ViewType.Top && strElementName == FenceStand))
                    {
                        //если вид сбоку - сдвигаем к левому краю
                        double newXShift = bound.Direction1.X / 2;
                        Vector3d vec = new Point3d(bound.BasePoint.X, 0, 0) - new Point3d(newXShift, 0, 0);
                        transFormMatrix = transFormMatrix.PreMultiplyBy(Matrix3d.Displacement(vec));
                    }

                    foreach (var item in geom)
                    {
                        item.TransformBy(transFormMatrix);
                    }
                }
                else if(strElementName == FenceStand)
                {
                    bPnt = bound.MinPoint;
                    // The alternative shift applies only to a stand whose bounding-box minimum is
                    // exactly at the origin. It moves the stand by half of the box's second
                    // direction.
                    if (bPnt.Equals(Point3d.Origin))
                    {
                        Matrix3d rotateMatrix = Matrix3d.Displacement(bound.Direction2/2);
                        foreach (var item in geom)
                        {
                            item.TransformBy(rotateMatrix);

                        }
                    }
                }
            }
            return geom;
        }
        /// <summary>
        /// Метод получения геометрии обозначения стойки заграждения по параметрическому объекту
        /// </summary>
        /// <param name="viewType">Ориентация создаваемого параметрического объекта</param>
        /// <param name="strElementName">Имя конструктивного элемента</param>
        /// <param name="dLen">Заданная длина</param>
        /// <returns></returns>
        private Pelvira.Objects.McParametricObject GetParametricObject(Pelvira.Objects.McParametricObject.ViewType viewType, string strElementName, double dLen = 0)
        {
            McParametricObjectRef parametricObjectRef = new McParametricObjectRef();
            var element = m_PropsElements[strElementName];
            parametricObjectRef.m_ElementID = element.UidStdPart;
            parametricObjectRef.m_ParamCodes = element.ParCode;
            // A length of zero or less falls back to the element's own length, so callers can omit
            // dLen.
            if (Util.FLE(dLen, 0, KmUtil.dTol))
                dLen = element.Len;
            parametricObjectRef.m_params = new Dictionary<string, object>
                {
                    {"L", dLen }
                };
            parametricObjectRef.m_RealView = viewType;
            // The real view and the view shown in XY are both set to the requested orientation.
            parametricObjectRef.m_ViewInXY = viewType;

            parametricObjectRef.m_IsSimpleView = false;
            parametricObjectRef.m_HideHiddenLines = true;
            // The object comes from the detailed cache, built from this reference with hidden
            // lines removed.
            return McParametricDetailedCache.Get(parametricObjectRef, true);

        }

        /// <summary>
        /// Метод поворота заданной геометрии на заданный радиан
        /// </summary>
        /// <param name="geoms">Геометрия</param>
        /// <param name="dRad">Величина поворота в радианах</param>
        private void RotateGeom(List<EntityGeometry> geoms, double dRad)
        {
            // The rotation is about the Z axis through the world origin, not about each geometry's
            // own position.
            Matrix3d rotMatrix = Matrix3d.Rotation(dRad, Vector3d.ZAxis, Pelvira.Geometry.Point3d.Origin);
            foreach (var geom in geoms)
            {
                geom.TransformBy(rotMatrix);
            }
        }
    }
}
