/*
 * Sets a reinforcement grid's standard, type, bar sizes and distribution steps, adds cut contours,
 * saves and loads the grid, and rebuilds and draws its geometry. Most setters change one of the
 * two inner distributions, horizontal or vertical, and then call FitGridToAllRestrictions. That
 * fit snaps every distribution value and the overall size to the restrictions object that
 * InitGridRestrictions picks from m_gridType, then syncs the linked meta grid. Keyed
 * deserialization and stream reading both restore the fields, recreate the restrictions and force
 * a geometry rebuild. OnUpdate consumes m_StateFlags and m__bRebuildGeometry, and OnDraw turns the
 * rebuilt distributions into drawn geometry.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.CustomObjectBase;
using Pelvira.Symbols;

using McKM.Resources;

namespace McKM
{
    // КЛАСС ОБЪЕКТА НА ЧЕРТЕЖЕ (НАРИСОВАННЫЙ)
    /// <summary>
    /// Класс чертежного объекта созданного из набора арматурных стержней
    /// </summary>
    public partial class RfGridInstance : McOverlappedBase, IMcDynamicProperties, IRfGenericObjInst, IRfDependedObjectsUpdater
    {
        // ПУБЛИЧНЫЕ МЕТОДЫ ЗАДАНИЯ ЧИСЛЕННЫХ ПАРАМЕТРОВ

        /// <summary>
        /// <para>Задать стандарт сетки.</para>
        /// Если передаётся НЕкорректная строка (например, "", null), то элемент сетки становится свободным.
        /// </summary>
        /// <param name="value">Строковое значение Обозначения стандарта</param>
        public bool SetStandard(string value)
        {
            // An unchanged value returns false at once, so nothing is opened for change and no
            // refit runs.
            if (value == m_sStandard) 
                return false;

            // TryModify, below, calls base.TryModify(0) and then returns true whatever happens, so
            // this guard never stops the method.
            if (!TryModify()) 
                return false;

            // проверка на корректность переданного обозначения
            if (!RfGridGost.ContainsGost(value))
            {
                // если обозначения нет, то это свободная сетка.
                m_sStandard = "";
                // With an empty standard SetGridType forces Custom anyway. If the grid is already
                // Custom it returns false, so this call reports false even though m_sStandard was
                // just cleared.
                return SetGridType(RfGridType.Custom);
            }

            m_sStandard = value;

            // A custom grid that gets a known standard moves to HeavyLenghtwiseWork, and that path
            // recreates the restrictions and fits. Otherwise the current restrictions object is
            // kept and the grid is only refitted under the new standard.
            if (m_gridType == RfGridType.Custom)
                SetGridType(RfGridType.HeavyLenghtwiseWork);
            else
                FitGridToAllRestrictions();

            return true;
        }

        /// <summary>
        /// Задать тип сетки
        /// </summary>
        /// <param name="value">Устанавливаемое значение типа сетки</param>
        public bool SetGridType(RfGridType value)
        {
            // Only Custom is allowed without a standard. For example, SetGridType(Light) with
            // m_sStandard "" is turned into Custom before the comparison.
            if (string.IsNullOrEmpty(m_sStandard))
                value = RfGridType.Custom;

            if (value == m_gridType) 
                return false;

            if (!TryModify()) 
                return false;

            m_gridType = value;
            if (m_gridType == RfGridType.Custom)
            {
                // A custom grid carries no standard. Once it is free, a cut grid may need its own
                // meta object.
                m_sStandard = "";
                TryConnectToSingleMetaObject();
            }
            else
            {
                // Any standard grid type switches the calculation mode to BySeparatePosition.
                SetCalculationMode(RfCalculationMode.BySeparatePosition);
            }

            // The restrictions object must match the new type before the fit reads it. Otherwise
            // the grid would be snapped to the old type's limits.
            InitGridRestrictions();

            FitGridToAllRestrictions();

            return true;
        }

        /// <summary>
        /// Устанавливает класс арматурных стержней для направления раскладки
        /// </summary>
        /// <param name="dir">Направление волокон арматуры (в таблице верхние/нижние, параллельные / поперечные)</param>
        /// <param name="value">Устанавливаемое значение</param>
        /// <returns>Истина, если присвоено новое значение, ложь, если не присвоено</returns>
        public bool SetBarClass(RfGridDistribDirection dir, string value)
        {
            // GetDistribution maps the direction to one of the inner distributions. A null result
            // rejects the call without refitting.
            InnerDistribution distr = GetDistribution(dir);
            if (distr == null) 
                return false;

            bool result = distr.SetRfClass(value);

            // The grid is refitted only when the distribution accepted the new class. A rejected
            // value leaves everything as it was.
            if (result)
            {
                FitGridToAllRestrictions();
            }

            return result;
        }

        /// <summary>
        /// Устанавливает диаметр арматурных стержней для направления раскладки
        /// </summary>
        /// <param name="dir">Направление волокон арматуры</param>
        /// <param name="value">Устанавливаемое значение (должен быть в настройках)</param>
        /// <returns>Истина, если присвоено новое значение, ложь, если не присвоено</returns>
        public bool SetBarDiameter(RfGridDistribDirection dir, double value)
        {
            InnerDistribution distr = GetDistribution(dir);

            if (distr == null) 
                return false;

            // The diameter is accepted only through the distribution's GOST sizes. A refused value
            // returns false with no refit.
            bool result = distr.SetDiameterByGost(value);

            if (result)
            {
                FitGridToAllRestrictions();
            }

            return result;
        }

        /// <summary>
        /// Устанавливает шаг дополнительных стержней для направления раскладки
        /// </summary>
        /// <param name="dir">Направление волокон арматуры</param>
        /// <param name="value">Устанавливаемое значение</param>
        /// <returns>Истина, если присвоено новое значение, ложь, если не присвоено</returns>
        public bool SetDistrAdditionalStep(RfGridDistribDirection dir, double value)
        {
            InnerDistribution distr = GetDistribution(dir);
            if (distr == null) 
                return false;

            // After an accepted additional step, the fit snaps it to the nearest step the
            // restrictions allow.
            bool result = distr.SetAdditionalStep(value);
            if (result)
            {
                FitGridToAllRestrictions();
            }
            return result;
        }

        /// <summary>
        /// Устанавливает количество стержней для определенного направления
        /// </summary>
        /// <param name="dir">Направление волокон арматуры</param>
        /// <param name="value">Устанавливаемое значение (должно быть минимум 2)</param>
        /// <returns>Истина, если присвоено новое значение, ложь, если не присвоено</returns>
        public bool SetDistrElementsCount(RfGridDistribDirection dir, int value)
        {
            InnerDistribution distr = GetDistribution(dir);
            if (distr == null) 
                return false;

            // The distribution decides which counts are valid. The fit then re-clamps the overall
            // length and width.
            bool result = distr.SetElementsCount(value);
            if (result)
            {
                FitGridToAllRestrictions();
            }
            return result;
        }

        /// <summary>
        /// Устанавливает шаг для определенного направления
        /// </summary>
        /// <param name="dir">Направление волокон арматуры</param>
        /// <param name="value">Устанавливаемое значение (должно быть больше 0)</param>
        /// <returns>Истина, если присвоено новое значение, ложь, если не присвоено</returns>
        public bool SetDistrStep(RfGridDistribDirection dir, double value)
        {
            InnerDistribution distr = GetDistribution(dir);
            if (distr == null) 
                return false;

            // The fit snaps the new step to the nearest allowed step, so the stored step can
            // differ from value.
            bool result = distr.SetStepLength(value);
            if (result)
            {
                FitGridToAllRestrictions();
            }
            return result;
        }

        /// <summary>
        /// Задать шаг с ограничениями на размер изделие. При увеличении или уменьшении шага, размер изделия НЕ изменяется
        /// </summary>
        /// <param name="dir">Направление волокон арматуры</param>
        /// <param name="value">Устанавливаемое значение (должно быть больше 0)</param>
        /// <returns>Истина, если присвоено новое значение, ложь, если не присвоено</returns>
        public bool SetDistrStep_SaveGridSize(RfGridDistribDirection dir, double value)
        {
            InnerDistribution distr = GetDistribution(dir);
            if (distr == null) 
                return false;

            // The length along this direction is read before the step changes, because the new
            // step changes the distribution length.
            double oldGridLen = distr.GetDistribLength(); // сохранить текущую длину в заданном направлении

            bool result = distr.SetStepLength(value); // поставить новый шаг
            if (!result)
                return false;

            bool result2 = false;
            // Vertical distributions map to grid Length and horizontal ones to Width, the same
            // pairing _FitGridToAllRestrictions uses for the limits.
            switch (dir)
            {
                case RfGridDistribDirection.Vertical:
                    result2 = SetLength(oldGridLen);
                    break;
                case RfGridDistribDirection.Horizontal:
                    result2 = SetWidth(oldGridLen);
                    break;
            }

            // If the old size could not be restored, or the direction matched neither case so
            // result2 stayed false, the grid is refitted instead.
            if (!result2)
                FitGridToAllRestrictions();

            // At this point result is always true, because a refused step returned earlier.
            return result;
        }

        /// <summary>
        /// Добавляет геометрию разрезов для объекта
        /// </summary>
        /// <param name="cutters">Геометрия рисунка разреза</param>
        /// <returns>Истина, если добавлен хотя бы один контур разреза</returns>
        public bool AddCuttersGeometry(ICollection<EntityGeometry> cutters, Point3d ptControl, double rOverhang)
        {
            if (cutters == null || cutters.Count == 0) 
                return false;

            // транспонируем все в локальную ск сетки
            Matrix3d ecs;
            // The ECS combined with the alignment offset maps grid-local coordinates to the
            // drawing. Its inverse brings the cutters and the control point into the grid's local
            // frame, centred on the origin.
            this.GetECS(out ecs);
            Matrix3d tfm = GetALigmentOffsetMatrix();
            tfm = tfm.PreMultiplyBy(ecs);
            Matrix3d invTfm = tfm.Inverse();
            var bb = GetGridLocalBound();

            ptControl = ptControl.TransformBy(invTfm);

            int s = 0;
            List<Polyline3d> contours = new List<Polyline3d>();
            foreach (EntityGeometry cutEnt in cutters)
            {
                cutEnt.TransformBy(invTfm);

                // Each cutter is closed against the grid's local rectangle. Cutters that still do
                // not give a closed contour are skipped and do not count toward the parity below.
                Polyline3d contour = RfUtil.MakeClosedPolyline(cutEnt, bb);
                if (contour == null || !contour.IsClosed(KmUtil.Tol))
                    continue;

                // s counts how many accepted contours contain the control point.
                if (contour.IsIn(ptControl, KmUtil.Tol))
                {
                    ++s;
                }

                // The stored contour is built from the cutter's own curve, not from the closed
                // polyline used for the test.
                contours.Add(new Polyline3d(cutEnt.AsCurve()));
            }

            if (contours.Count == 0)
                return false;

            if (!TryModify())
                return false;

            // An even count means the kept side is inside. A point inside one contour gives s = 1
            // and false; inside none or inside two nested contours gives s = 0 or 2 and true.
            bool bIsInside = (s % 2) == 0;

            var cutContData = new CutContoursData(this);

            cutContData.SetContours(contours);
            cutContData.SetInside(bIsInside);
            cutContData.SetOverhang(rOverhang);

            m_listCutContours.Add(cutContData);
            // These two flags make OnUpdate and RebuildGridGeometry rebuild and redraw with the
            // new cut.
            m_StateFlags |= RfStateFlags.GeometryChanged;
            m__bRebuildGeometry = true;

            // если сетка стала разрезной и при этом у неё нет ссылки на метаэлемент, то забиндить её к какому-нибудь, либо создать новый
            TryConnectToSingleMetaObject();

            return true;
        }

        /// <summary>
        /// Returns the grid rectangle in local coordinates, centred on the origin, with Length
        /// along X and Width along Y. For Length 2000 and Width 1000 the corners run from
        /// (-1000,-500) to (1000,500).
        /// </summary>
        private BoundBlock GetGridLocalBound()
        {
            double w = this.Length;
            double h = this.Width;

            Vector3d wv = Vector3d.XAxis * w;
            Vector3d hv = Vector3d.YAxis * h;

            Point3d pt0 = Point3d.Origin;
            pt0 = pt0 - (wv + hv) * 0.5;

            var pts = new[] { pt0, pt0 + wv, pt0 + wv + hv, pt0 + hv };
            return BoundBlock.Merge(pts, true);
        }

        /// <summary>
        /// Gives this object its own meta grid only if it is a cut grid used in the specification
        /// and already has a meta object inside a host group.
        /// </summary>
        private bool TryConnectToSingleMetaObject()
        {
            if (!IsCutGrid)
                return false;

            // Если не используется в спецификации, смысла связывать в метаэлемент нет.
            if (!IsCutUseInSpecification())
                return false;

            var metaGrid = RfMetaObj;
            if (metaGrid == null)
                return false;

            KmGroup group = metaGrid.HostGroup;
            if (group == null)
                return false;

            if (!TryModify()) 
                return false;

            bool result = false;

            // если в метаэлемент входит несколько вставок 
            if (metaGrid.GetBoundInsertionsCount(false) > 1)
            {
                result |= CreateMetaGridAndBindObject(group, metaGrid.SubTypeID);

                metaGrid = RfMetaObj;
            }

            if (metaGrid == null)
                return false;
            // Returns true only if a new meta grid was created. A meta object bound to at most one
            // insertion leaves the binding as it is and gives false.
            return result;
        }

        /// <summary>
        /// Установка ограничений в зависимости от типа сетки: 1).жёсткая 2)упрощённая 3)свободная
        /// </summary>
        private void InitGridRestrictions()
        {
            // Any type not listed below, Custom included, gets the custom restrictions.
            switch (m_gridType)
            {
                case RfGridType.HeavyWork:
                case RfGridType.HeavyLenghtwiseWork:
                case RfGridType.HeavyCrosswiseWork:
                    m__gridRestrictions = new RfHardGridRestrictions(this);
                    break;

                case RfGridType.Light:
                case RfGridType.LightConnectDistrib:
                    m__gridRestrictions = new RfLightGridRestrictions(this);
                    break;

                default:
                    m__gridRestrictions = new RfCustomGridRestrictions(this);
                    break;
            }
        }

        /// <summary>
        /// Подгонка сетки под установленные ограничения
        /// </summary>
        private void FitGridToAllRestrictions()
        {
            // The fit calls setters, such as SetLength, SetWidth and the distribution setters,
            // that may come back here. The flag makes those nested calls return at once, so the
            // grid is fitted once.
            if (m__bIsFitGridNow) return;

            m__bIsFitGridNow = true;
            try
            {
                _FitGridToAllRestrictions();

                // The meta grid is not pushed back while properties are already being synced.
                if (!KmProjAdapter.IsSyncPropsNow)
                {
                    RfMetaGrid gridMetaObj = RfMetaObj;
                    if (gridMetaObj != null)
                        gridMetaObj.SyncWithObject(this);
                }
            }
            catch (Exception ex)
            {
                // Errors from the fit are logged and swallowed, so a setter that started the fit
                // still returns its own result.
                KmUtil.DbgErrMsg(ex.ToString());
            }
            // The flag is cleared after the catch, so a failed fit does not block later fits.
            m__bIsFitGridNow = false;
        }

        private void _FitGridToAllRestrictions()
        {
            // Custom grids have no limits to snap to. Only the vertical displacement is reset to
            // zero.
            if (m_gridType == RfGridType.Custom)
            {
                SetVerticalDisplacement(0);
                return;
            }

            FitDistrToRestrictions(HorizontalDistribution, RfGridDistribDirection.Horizontal);
            FitDistrToRestrictions(VerticalDistribution, RfGridDistribDirection.Vertical);

            // The overall size is clamped after both distributions are fitted, because their new
            // steps and offsets can change it. Length uses the vertical limits and Width uses the
            // horizontal ones.
            if (IsNotInInterval(Length, Restrictions.VertMinLength, Restrictions.VertMaxLength, out double nearestLength))
                SetLength(nearestLength);

            if (IsNotInInterval(Width, Restrictions.HorzMinLength, Restrictions.HorzMaxLength, out double nearestWidth))
                SetWidth(nearestWidth);
        }

        private void FitDistrToRestrictions(InnerDistribution distr, RfGridDistribDirection dir)
        {
            if (distr == null) return;

            var gridRestrictions = Restrictions;

            // The current bar standard is kept if the restrictions allow it for this direction.
            // Otherwise the first allowed one is applied. An empty list leaves the standard
            // unchanged and skips the size checks.
            List<RfBarGost> barGosts = gridRestrictions.GetAvailableReinfStandards(dir);
            var rfGost = barGosts.Find(g => g.Standard == distr.RfStandard);
            if (rfGost == null && barGosts.Count > 0)
            {
                rfGost = barGosts[0];
                distr.SetRfStandard(barGosts[0]);
            }
            if (rfGost != null)
            {
                RfBarGostSizes gostSize;
                // A class that is not in the standard gets the standard's sizes nearest to the
                // current diameter, which also replaces the class.
                if (!rfGost.ContainsGostClass(distr.RfClass))
                {
                    if (rfGost.TryGetNearestSizes(distr.Diameter, out gostSize))
                        distr.SetRfGostSizes(gostSize);
                }
                // Even with a valid class, the diameter is moved to the nearest size for that
                // class when they differ by more than the FEQ tolerance.
                if (rfGost.TryGetNearestSizes(distr.RfClass, distr.Diameter, out RfBarGostSizes exactSizes))
                {
                    if (!Util.FEQ(distr.Diameter, exactSizes.Diameter))
                        distr.SetRfGostSizes(exactSizes);
                }
            }

            double currentStep = distr.StepLength;
            double nearestStep = gridRestrictions.GetNearestStep(dir, currentStep);
            // The step is always replaced by the nearest allowed step, even when it is already
            // valid.
            distr.SetStepLength(nearestStep);

            // Horizontal offsets come from the stored GOST offset. Vertical start and end offsets
            // are snapped one by one, and the current vertical displacement is passed back through
            // its setter.
            if (dir == RfGridDistribDirection.Horizontal)
                SetHorizontalDistribGostOffsets(m_rHorizontalDistrGostOffset);
            else
            {
                distr.SetStartOffset(gridRestrictions.GetNearestOffset(dir, distr.StartOffset));
                distr.SetEndOffset(gridRestrictions.GetNearestOffset(dir, distr.EndOffset));
                SetVerticalDisplacement(VerticalDisplacement);
            }

            distr.SetAdditionalStep(gridRestrictions.GetNearestAdditionalStep(dir, distr.AdditionalStep));
        }

        /// <summary>
        /// Finds where a note can go on a grid placed in a joint view: the point on the grid's
        /// exploded geometry closest to the centre of the joint frame's box. If the host is not a
        /// joint it returns false and the output stays at the origin.
        /// </summary>
        private bool GetPoint4NoteInJointIns_dcs(out Pelvira.Geometry.Point3d centerPoint_dcs)
        {
            Pelvira.Geometry.Point3d result = Pelvira.Geometry.Point3d.Origin;
            centerPoint_dcs = result;

            // возьмем рамку и выдадим ближайшую к её центру точку объекта
            var ji = HostViewInst as KmJointInstance;
            if (ji == null) 
                return false;

            // The frame is cloned before it is moved into drawing coordinates, so the joint's own
            // frame is not changed.
            var frame = ji.Frame.Clone() as Polyline3d;
            Matrix3d ecs;
            ji.GetECS(out ecs);
            frame = frame.TransformBy(ecs) as Polyline3d;
            var plGeoms = DbEntity.Explode();
            var jointBB = frame.OrthoBoundBlock();
            centerPoint_dcs = jointBB.Center;

            var pts = new List<Point3d>();
            foreach (var g in plGeoms)
                pts.Add(g.GetClosestPointTo(jointBB.Center));
            // If exploding gives no geometry, the frame centre itself is returned as the point.
            if (pts.Count == 0) return true;
            centerPoint_dcs = pts.OrderBy(pt => pt.DistanceTo(jointBB.Center)).First();

            return true;
        }

        /// <summary>
        /// Вызывается сразу после создания примитива. 
        /// Происходит запуск редактора примитива, выбор точки вставки, отрисовка в мнимом масштабе, создание состава 
        /// </summary>
        public hresult initialEdit()
        {
            // While this flag is set the object is being placed for the first time. The entity
            // stays hidden until the editor shows it.
            m__bInInitialEdit = true;

            DbEntity.Visibility = 0;
            DbEntity.Update();

            hresult res = OnEdit(Point3d.Origin, EditFlags.None);
            m__bInInitialEdit = false;
            if (res == hresult.e_Abort)
                res = hresult.e_Abort;

            return res;
        }

        private void EditDialog_Closed(object sender, EventArgs e)
        {
            // The jig is ended when the dialog closes, so a running placement loop stops with it.
            m_IsEditDialogClosed = true;
            if (m_jig != null)
                m_jig.Terminate();
        }

        /// <summary>
        /// Checks value against [min, max] with tolerant comparisons and gives back the nearer
        /// bound when value falls outside. For example, value 50 with limits 100 and 6000 gives
        /// dmin 50 and dmax 5950, so nearest is 100. A tie picks max, and nearest is 0 when value
        /// fits.
        /// </summary>
        private static bool IsNotInInterval(double value, double min, double max, out double nearest)
        {
            nearest = 0;
            if (value.FGE(min) &&
                value.FLE(max))
                return false;

            double dmin = Math.Abs(value - min);
            double dmax = Math.Abs(value - max);
            nearest = dmin < dmax ? min : max;
            return true;
        }

        public override Pelvira.hresult OnMcSerialization(McSerializationInfo info)
        {
            if (info == null)
                return hresult.e_InvalidArg;

            // Keyed format version 2.2. OnMcDeserialization rejects any major other than 2 and
            // uses the minor to decide which keys exist.
            int nMajor = 2;
            int nMinor = 2;

            info.Add("Major", nMajor);
            info.Add("Minor", nMinor);
            info.Add("state", (uint)m_StateFlags);

            info.Add("tfm", m_tfm);
            info.Add("Standard", m_sStandard);
            info.Add("gridType", m_gridType);
            info.Add("aligment", (int)m_aligment);
            info.Add("barView", (int)m_barView);
            info.Add("presMode", (int)m_presentationMode);
            info.Add("rHorDistOffs", m_rHorizontalDistrGostOffset);
            info.Add("bShowDims", m_bShowDimensions);

            info.Add("markType", (int)m_markType);
            // The mark note id is always stored as null. Old files keep it only so the reader can
            // move it into the horizontal distribution.
            info.Add("markNoteId", McObjectId.Null);

            info.Add("bShCutBords", m_bShowCutBorders);
            // Each cut contour goes under its own key cutCont_0, cutCont_1 and so on, with the
            // count stored first so the reader knows how many keys to fetch.
            info.Add("cutContsCnt", m_listCutContours.Count);
            for (int i = 0; i < m_listCutContours.Count; i++)
            {
                info.Add("cutCont_" + i.ToString(), m_listCutContours[i]);
            }

            info.Add("vertDistr", m_verticalDistrib);
            info.Add("horDistr", m_horizontalDistrib);


            info.Add("cutInSpec", m_bUseCutInSpec);

            info.Add("IdHostView", m_IdHostView);
            info.Add("proj", (int)m_projection);

            info.Add("_strID", m__strID);

            return hresult.s_Ok;
        }

        public override Pelvira.hresult OnMcDeserialization(McSerializationInfo info)
        {
            // Every key is required for its version. A missing one returns e_Fail, and the fields
            // read so far stay overwritten.
            if (info == null)
                return hresult.e_InvalidArg;

            // проверки версий
            if (!info.GetValue("Major", out int nMajor))
                return hresult.e_Fail;

            if (!info.GetValue("Minor", out int nMinor))
                return hresult.e_Fail;

            if (nMajor != 2)
                return hresult.e_Fail;

            if (!info.GetValue("tfm", out m_tfm))
                return hresult.e_Fail;

            // значения "общие задания"
            if (!info.GetValue("Standard", out m_sStandard))
                return hresult.e_Fail;

            if (!info.GetValue("state", out uint state))
                return hresult.e_Fail;
            m_StateFlags = (RfStateFlags)state;
            
            if (!info.GetValue("gridType", out int nTmp))
                return hresult.e_Fail;
            m_gridType = (RfGridType)nTmp;

            if (!info.GetValue("aligment", out nTmp))
                return hresult.e_Fail;
            m_aligment = (RfAlignmentMode)nTmp;

            if (!info.GetValue("barView", out nTmp))
                return hresult.e_Fail;
            m_barView = (RfBarInstance.ViewType)nTmp;

            if (!info.GetValue("presMode", out nTmp))
                return hresult.e_Fail;
            m_presentationMode = (RfPresentationMode)nTmp;

            if (!info.GetValue("rHorDistOffs", out m_rHorizontalDistrGostOffset))
                return hresult.e_Fail;

            if (!info.GetValue("bShowDims", out m_bShowDimensions))
                return hresult.e_Fail;

            if (!info.GetValue("markType", out nTmp))
                return hresult.e_Fail;
            m_markType = (RfGridMarkType)nTmp;

            McObjectId markNoteId = default;
            if (!info.GetValue("markNoteId", out markNoteId))
                return hresult.e_Fail;
            // Files older than minor 2 kept the mark note on the grid. It is moved into the
            // horizontal distribution.
            if (nMinor < 2)
                m_horizontalDistrib.SetMarkNoteId(markNoteId);

            if (!info.GetValue("bShCutBords", out m_bShowCutBorders))
                return hresult.e_Fail;

            int nCount;
            if (!info.GetValue("cutContsCnt", out nCount))
                return hresult.e_Fail;
            m_listCutContours.Clear();
            for (int i = 0; i < nCount; i++)
            {
                CutContoursData curData = new CutContoursData(this);
                if (!info.GetObject("cutCont_" + i.ToString(), curData))
                    return hresult.e_Fail;
                m_listCutContours.Add(curData);
            }

            if (!info.GetObject("vertDistr", m_verticalDistrib))
                return hresult.e_Fail;
            if (!info.GetObject("horDistr", m_horizontalDistrib))
                return hresult.e_Fail;

            // Version 2.0 files have no spec flag, host view, projection or id, so cut grids
            // default to being used in the specification.
            m_bUseCutInSpec = true;
            if (nMinor > 0)
            {
                if (!info.GetValue("cutInSpec", out m_bUseCutInSpec))
                    return hresult.e_Fail;
                if (!info.GetValue("IdHostView", out m_IdHostView))
                    return hresult.e_Fail;
                if (!info.GetValue("proj", out nTmp))
                    return hresult.e_Fail;
                m_projection = (RfProjectionView)nTmp;

                if (!info.GetValue("_strID", out m__strID))
                    return hresult.e_Fail;

                // During undo the stored id string is replaced by the current object id whenever
                // one exists.
                if (McObjectManager.AllCurrentCommandModes == McObjectManager.CommandMode.Undo)
                {
                    if (!ID.IsNull)
                    {
                        m__strID = this.ID.ToString();
                    }
                }
            }

            // The restrictions are derived from m_gridType and not stored, so they are rebuilt
            // here. The forced rebuild regenerates the bar geometry from the loaded distributions.
            InitGridRestrictions();

            m__bRebuildGeometry = true;

            RebuildGridGeometry();

            SysFlags |= SysFlag.NoGraphicsCache;
            return hresult.s_Ok;
        }

        public override Pelvira.hresult read(McStream S)
        {
            // Stream majors 3 and 4 are accepted. The read order below must match write field for
            // field, because the stream has no keys.
            if (!S.GetVersion(out short major, out short minor))
                return hresult.e_Fail;

            if (major != 3 && major != 4)
                return hresult.e_Fail;

            S.GetMatrix(ref m_tfm);

            // значения "общие задания"
            S.GetString(out m_sStandard);

            S.GetUInt32(out uint state);
            m_StateFlags = (RfStateFlags)state;

            // DEFAULTS
            S.GetInt(out int nTmp);
            m_gridType = (RfGridType)nTmp;

            S.GetInt(out nTmp);
            m_aligment = (RfAlignmentMode)nTmp;

            S.GetInt(out nTmp);
            m_barView = (RfBarInstance.ViewType)nTmp;

            S.GetInt(out nTmp);
            m_presentationMode = (RfPresentationMode)nTmp;

            S.GetDouble(out m_rHorizontalDistrGostOffset);
            S.GetBool(out m_bShowDimensions);
            
            S.GetInt(out nTmp);
            m_markType = (RfGridMarkType)nTmp;

            McObjectId markNoteId = default;
            S.GetId(ref markNoteId);
            // Only minor-0 streams carry a live mark note id. write now stores version 4.1, so its
            // null id is ignored.
            if (minor < 1)
                m_horizontalDistrib.SetMarkNoteId(markNoteId);

            S.GetBool(out m_bShowCutBorders);

            S.GetInt(out int nCount);
            m_listCutContours.Clear();
            for (int i = 0; i < nCount; i++)
            {
                CutContoursData curData = new CutContoursData(this);
                curData.read(S);
                m_listCutContours.Add(curData);
            }
            m_verticalDistrib.read(S);
            m_horizontalDistrib.read(S);

            S.GetBool(out m_bUseCutInSpec);

            S.GetId(ref m_IdHostView);

            S.GetInt(out nTmp);
            m_projection = (RfProjectionView)nTmp;

            S.GetString(out m__strID);

            // Only major 4 wraps the data in a version block that has to be closed.
            if (major == 4)
            {
                S.ReadVersionBlockEnd();
            }

            // Same undo rule as in keyed deserialization: the current object id replaces the
            // stored id string.
            if (McObjectManager.AllCurrentCommandModes == McObjectManager.CommandMode.Undo)
            {
                if (!ID.IsNull)
                {
                    m__strID = this.ID.ToString();
                }
            }

            // As with keyed loading, the restrictions are recreated from the loaded type and the
            // geometry is rebuilt at once.
            InitGridRestrictions();
            m__bRebuildGeometry = true;
            RebuildGridGeometry();

            SysFlags |= SysFlag.NoGraphicsCache;
            return hresult.s_Ok;
        }

        public override Pelvira.hresult write(McStream S)
        {
            // Version 4.1: read expects a version block end for major 4 and ignores the mark note
            // id when the minor is 1 or more.
            S.PutVersion(4, 1);
            S.PutMatrix(m_tfm);

            S.PutString(m_sStandard);
            S.PutUInt32((uint)m_StateFlags);

            S.PutInt((int)m_gridType);
            S.PutInt((int)m_aligment);
            S.PutInt((int)m_barView);
            S.PutInt((int)m_presentationMode);
            S.PutDouble(m_rHorizontalDistrGostOffset);
            S.PutBool(m_bShowDimensions);

            // для закладных деталей и сеток
            S.PutInt((int)m_markType);
            // This slot keeps the stream layout that read expects. A null id is always written.
            S.PutId(McObjectId.Null, McObjectId.TypeModifier.fObsoleteReference); 

            S.PutBool(m_bShowCutBorders);
            S.PutInt(m_listCutContours.Count);
            for (int i = 0; i < m_listCutContours.Count; i++)
            {
                m_listCutContours[i].write(S);
            }

            m_verticalDistrib.write(S);
            m_horizontalDistrib.write(S);

            S.PutBool(m_bUseCutInSpec);

            S.PutId(m_IdHostView);

            S.PutInt((int)m_projection);

            S.PutString(m__strID);

            S.WriteVersionBlockEnd();
            return hresult.s_Ok;
        }

        public override bool SupportMcStreamSerialization() => true;

        public override List<ContextMenuItem> GetContextMenu() =>
            new List<ContextMenuItem>()
            {
                new ContextMenuItem(Strings.ReassingView, "stChangeView")
            };

        /// <summary>
        /// The base call's result is discarded, so every guard of the form if (!TryModify()) in
        /// this file always passes.
        /// </summary>
        public bool TryModify()
        {
            base.TryModify(0);
            return true;
        }

        public override Pelvira.hresult OnUpdate()
        {
            // The string id is filled in on the first update after the object gets a database id,
            // and it is kept from then on.
            if (!ID.IsNull && m__strID == null)
                m__strID = this.ID.ToString();

            // если поменялось обозначение
            if ((m_StateFlags & RfStateFlags.MarkNoteChanged) != 0)
            {
                RebuildMarkNotes();
            }

            // This runs only when m__bRebuildGeometry is set, and it returns early for a schematic
            // grid that has no id yet.
            RebuildGridGeometry();

            if ((m_StateFlags & RfStateFlags.GeometryChanged) != 0)
            {
                // Once the geometry has changed, the entity is marked with a geometry change. The
                // host view is redrawn unless it is a joint, and dependent objects are queued for
                // update.
                this.DbEntity.AddChangesFlags((uint)McDbObject.ObjChangesType.Geom);

                if (!this.ID.IsNull)
                {
                    var hOwner = this.HostViewInst;
                    if (hOwner != null && !(hOwner is KmJointInstance))
                        hOwner.Redraw(false);
                }

                KmMain.RegObjectToUpdateAllDependedObjects(this.ID);

                // The object is opened for change before the flag is cleared, so the cleared state
                // is what gets written.
                this.TryModify();
                m_StateFlags &= ~RfStateFlags.GeometryChanged;
            }

            return hresult.s_Ok;
        }

        /// <summary>
        /// Существует возможность перестроить геометрию сетки
        /// </summary>
        private void RebuildGridGeometry()
        {
            // A schematic grid without an id skips the rebuild and keeps m__bRebuildGeometry set,
            // so the rebuild runs on a later call.
            if (m_presentationMode == RfPresentationMode.Schematic && this.ID.IsNull)
                return;

            if (!m__bRebuildGeometry)
                return;

            // The flag is cleared only after both distributions are rebuilt.
            m_verticalDistrib.RebuildGeometry(true);
            m_horizontalDistrib.RebuildGeometry(true);

            m__bRebuildGeometry = false;
        }

        public override void OnDraw(GeometryBuilder dc)
        {
            if (dc == null) return;
            dc.Clear();

            // Contours is refilled below with the outlines of the drawn geometry after the
            // alignment offset is applied.
            Contours.Clear();

            double scale = this.DbEntity.Scale;

            var listGeom = new List<EntityGeometry>();
            var listPl3d = new List<Polyline3d>();
            

            Matrix3d offsetMat = Matrix3d.Identity;

            // The schematic view draws a simplified picture in the object's colour, weight and
            // line type, plus one outline. It is shifted by the alignment offset matrix.
            if (m_presentationMode == RfPresentationMode.Schematic)
            {
                Polyline3d contour;
                var schematicGeom = GetSchematicGeometry(out contour);

                foreach(var schGeom in schematicGeom)
                {
                    schGeom.Color = Pelvira.Constants.Colors.ByObject;
                    schGeom.Weight = Pelvira.Constants.LineWeights.ByObject;
                    schGeom.LineType = Pelvira.Constants.LineTypes.ByObject;

                    listGeom.Add(schGeom);
                }

                offsetMat = GetALigmentOffsetMatrix();

                listPl3d.Add(contour);
            }
            else
            {
                // A grid not yet in the database is drawn with plain lines whatever bar view is
                // chosen.
                var viewType = ID.IsNull ? RfBarInstance.ViewType.Line : m_barView;
                var offsetVec = RfExtensions.GetOffsetVector(m_aligment, Length, Width);

                List<Polyline3d> barsContours = null;
                List<Polyline3d> distrBarsContours = null;

                // With a projection set, only the projection geometry is drawn. The cut borders
                // and the bar cutting below apply to the front view only.
                if (m_projection != RfProjectionView.None)
                {
                    var projGeom = GetProjectionGeometry(m_projection, m_barView, out barsContours, ref offsetVec);
                    listGeom.AddRange(projGeom);
                }
                else
                {
                    var vertGeom = m_verticalDistrib.GetFrontProjections(m_presentationMode, viewType, out barsContours);
                    var horGeom = m_horizontalDistrib.GetFrontProjections(m_presentationMode, viewType, out distrBarsContours);

                    // отключаем отображение обозначения арматурных стержней в случаях:
                    // кол-во стержней вдоль и поперек больше 160 
                    // или мы в режиме под курсором или сетка еще не установлена в чертеж
                    bool isBig = m_horizontalDistrib.ElementsCount + m_verticalDistrib.ElementsCount > 160;
                    // Distributor outlines are dropped for large grids, in place mode or before
                    // insertion. For example, 100 plus 70 bars gives 170, which is over 160.
                    // Without the outlines the vertical bars are not cut, which saves work.
                    if ((m__bInPlaceMode || ID.IsNull) || isBig)
                        distrBarsContours = null;

                    // если в сетке есть как верхние, так и нижние (стержни), то нижние обрезаем
                    if (distrBarsContours != null && distrBarsContours.Count > 0)
                    {
                        // The vertical bars are cut along the horizontal bars' outlines, so the
                        // bars underneath show as broken where they cross.
                        vertGeom = RfUtil.SimpleLinesCut(vertGeom, distrBarsContours);
                    }

                    listGeom.AddRange(vertGeom);
                    listGeom.AddRange(horGeom);

                    if (m_bShowCutBorders)
                    {
                        foreach (var cutContour in m_listCutContours)
                        {
                            listGeom.AddRange(cutContour.GetGeometry());
                        }
                    }
                }

                if (barsContours != null)
                    listPl3d.AddRange(barsContours);
                if (distrBarsContours != null)
                    listPl3d.AddRange(distrBarsContours);

                // The detailed view is shifted back by the alignment vector, so the pick point
                // sits at the chosen alignment.
                offsetMat = Matrix3d.Displacement(-offsetVec);
            }

            // Down alignment skips the shift entirely, in both the schematic and the detailed
            // view.
            if (m_aligment != RfAlignmentMode.Down)
            {
                // offset всего рисунка смещение по направляющим pick points
                foreach (var ent in listGeom)
                    ent.TransformBy(offsetMat);
                foreach (var plContour in listPl3d)
                    plContour.TransformBy(offsetMat);
            }

            RfExtensions.AddRange(Contours, listPl3d);

            for (int i = 0; i < listGeom.Count; i++)
            {
                var geom = listGeom[i];
                dc.Color = geom.Color;
                dc.LineWidth = geom.Weight;
                dc.LineType = geom.LineType;
                dc.LineTypeScale = geom.LineTypeScale;
                // Sub-entity markers are numbered from 1 in list order, so each drawn piece can be
                // told apart by its index.
                dc.DrawGeometry(geom, i + 1); //subEntMarker
            }
        }
    }


}
