/*
 * Sets up, sizes and interactively places a plate instance. Initialize looks up a standard part in
 * KmMain.ParametricCache and copies its designation, sizes and material values onto the plate.
 * UpdateDesignation then rebuilds the designation text from the rounded sizes. The contour
 * builders, CalcSizes and CalcContourLWSizes keep the external polyline m_polyExternalContour_xy
 * in step with Length and Width, and every new contour goes through _SetLoops_xy. During
 * placement, OnJigMouseMove reads the current step in m__stepPlace, projects the cursor onto a
 * plane and turns it into position, rotation or sizes, while OnPlate1stPointSelecting tracks and
 * highlights the view under the cursor.
 */
using McKM.Resources;

using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Objects;
using Pelvira.Runtime;
using Pelvira.Services;
using Pelvira.Symbols;
using Pelvira.Units;

using System;
using System.Collections.Generic;
using static McKM.KmObject;
using static Pelvira.Objects.McParametricObject;

namespace McKM
{
    public partial class KmPlateInstance : McOverlappedBase, Pelvira.Mc3D.I3dQueryable, IMcDynamicProperties, Pelvira.DataServices.IAreaObject, IKmGenericObjInst, IKmObjectWithSolidBody, IMcParameterRedefinitions
    {
        #region Common properties

        //This function defines the way to build the contour
        public int GetContourBuildModes(out List<ContourBuildMethod> listEnabledModes, out List<string> listOverridedNames)
        {
            // The return value is the count of enabled methods, five here, and the names list gets
            // the same count so the two lists line up index by index.
            listEnabledModes = new List<ContourBuildMethod>();

            // Enable contour build methods 
            listEnabledModes.Add(ContourBuildMethod.Vertecies);  //editable polyline
            listEnabledModes.Add(ContourBuildMethod.RectangleBy2Points); // rectangle with 2 sides
            listEnabledModes.Add(ContourBuildMethod.RectangleBy3Points); // rectangle with 3 sides
            listEnabledModes.Add(ContourBuildMethod.Polyline); // polyline-based profile - rectangle with one midpoint
            listEnabledModes.Add(ContourBuildMethod.Full);  //2Point

            //Override names fot contour building mode named kAutoMode
            listOverridedNames = new List<string>();
            // Only the first entry gets a composed name from a resource string; the remaining four
            // are empty strings.
            listOverridedNames.Add($"{McKM.Resources.Strings.iNternalPoint}//{'N'}"); // left as is
            listOverridedNames.Add(""); // left as is
            listOverridedNames.Add(""); // left as is
            listOverridedNames.Add(""); // left as is
            listOverridedNames.Add(""); // left as is

            return listEnabledModes.Count;
        }

        #endregion
        #region IKmObject Members

        /// <summary>
        /// Функция инициализации вложенных объектов
        /// </summary>
        /// <returns>Возвращает результат операции</returns>
        public bool Initialize()
        {
            // A nonzero StdPartUID means a standard part is already attached, so this
            // parameterless overload returns false without touching the plate.
            if (StdPartUID != 0)
                return false;                        //уже инициализировано
            // The section for the plate's TechFilterIndex comes from the parametric cache; an
            // empty section means there is nothing to attach.
            var items = KmMain.ParametricCache.GetElements4Section(TechFilterIndex);
            if (items.Count == 0)
                return false;
            // Fixed default standard-part id. The overload called at the end checks it against the
            // section's elements and returns false if the section lacks it.
            long uid = 4802255812458478080;
            string sDesignation = string.Empty;
            // The "t" and "Designation" lists are read as parallel lists. A designation is picked
            // at the index where "t" equals "10", but only when both lists exist and have the same
            // length.
            var listT = KmMain.ParametricCache.GetElementParamValuesList(uid, "t");
            var listDesignation = KmMain.ParametricCache.GetElementParamValuesList(uid, "Designation");
            if (listT != null && listDesignation != null)
            {
                if (listT.Count == listDesignation.Count)
                {
                    int idx = -1;
                    try
                    {
                        // string.Compare needs an exact match, so a value such as "10.0" does not
                        // count. Any exception is logged and idx stays -1.
                        idx = listT.FindIndex(v => string.Compare(v, "10") == 0);
                    }
                    catch (Exception g)
                    {
                        McContext.DebugOutputMessage(g);
                    }
                    // With no match sDesignation stays empty, and the overload then falls back to
                    // the element's first designation.
                    if (idx >= 0 && idx < listT.Count)
                        sDesignation = listDesignation[idx];
                }
            }

            // Geometry changes are allowed here, so a plate that is not yet initialized takes the
            // part's L, B and t values.
            return Initialize(uid, sDesignation, true/*bEnableGeomChanging*/);
        }
        /// <summary>
        /// Copying initial sizes depends on this check: it needs a standard part id, a positive
        /// Width, Length and Thickness by Util.FGT, and a non-null document id. If any is missing,
        /// the plate counts as not initialized.
        /// </summary>
        private bool IsInitialized()
        {
            if (m_uidStdPart == 0)
                return false;

            if (Util.FGT(Width, 0) && Util.FGT(Length, 0) && Util.FGT(Thickness, 0)) //if Width, Length, Thickness defined
                return !DbEntity.DocumentID.IsNull; //the object have been initialized already, i.e. it have been inserted in document
            return false;

        }
        /// <summary>
        /// Функция инициализации вложенных объектов
        /// </summary>
        /// <param name="uid">Код целевого плагина</param>
        /// <param name="sDesignation">Обозначение</param>
        /// <param name="bEnableGeomChanging">Признак того, что при инициализации вложенного объекта можно изменить геометрию детали</param>
        /// <returns>Возвращает результат операции</returns>
        public bool Initialize(long uid, string sDesignation, bool bEnableGeomChanging)
        {
            // uid is checked against the section of the current TechFilterIndex before anything
            // changes. An unknown uid returns false and leaves the plate untouched.
            var items =KmMain.ParametricCache.GetElements4Section(TechFilterIndex);
            if (items.Count == 0)
                return false;
            if (!items.ContainsKey(uid))
                return false;
            // This flag is captured before StdPartUID changes, so the L and B defaults below reach
            // only a plate that was not initialized on entry. A plate already in a document keeps
            // its length and width when switching parts, but thickness is still taken over.
            bool bWasInitialised = IsInitialized();
            //Update name
            SetName(items[uid].Description);

            // SetName has already run at this point, so a missing parametric object returns false
            // with the new name already applied.
            var pObj = KmMain.ParametricCache.GetObject(uid);
            if (pObj == null)
                return false;

            // TryModify is called before any property is written, and its result is not checked.
            TryModify(false);

            StdPartUID = uid;
            // An empty designation falls back to the element's first listed designation, if there
            // is one.
            if (sDesignation.Length == 0)
            {
                var listDesignation = KmMain.ParametricCache.GetElementParamValuesList(uid, "Designation");
                if (listDesignation != null && listDesignation.Count > 0)
                    sDesignation = listDesignation[0];
            }

            // The object's Designation is changed only when it differs. TypeDimension then mirrors
            // the designation the object ends up with.
            if (sDesignation.Length > 0 && KmObject.GetDesignation4ParametricObject(pObj) != sDesignation)
                pObj.Change(new ExValue("Designation", sDesignation), false);

            TypeDimension = KmObject.GetDesignation4ParametricObject(pObj);

            // Each value is read from the Public set first and from Protected when undefined
            // there. A value undefined in both leaves the plate's current size as it was.
            if (bEnableGeomChanging)
            {
                //get initial Length
                ExValue exValue = pObj.Public.GetOrDefault("L");
                if (exValue.IsUndefined)
                    exValue = pObj.Protected.GetOrDefault("L");
                if (!bWasInitialised && !exValue.IsUndefined)
                    SetLength(exValue.AsNumber, false);

                //get initial Width
                exValue = pObj.Public.GetOrDefault("B");
                if (exValue.IsUndefined)
                    exValue = pObj.Protected.GetOrDefault("B");
                if (!bWasInitialised && !exValue.IsUndefined)
                    SetWidth(exValue.AsNumber, false);

                exValue = pObj.Public.GetOrDefault("t");
                if (exValue.IsUndefined)
                    exValue = pObj.Protected.GetOrDefault("t");
                if (!exValue.IsUndefined)
                    Thickness = exValue.AsNumber;
            }

            // The two part-specific branches read the density "mas1" plus either "List" into
            // ScriptListNumber or "Type" into CorrugationType. Any other part gets
            // ScriptListNumber -1, an empty CorrugationType and a density of 7850.
            if (_sPlateUID_TU_36_26_11_5_89 == m_uidStdPart)
            {
                //ro - density
                ExValue exValue = pObj.Public.GetOrDefault("mas1");
                if (exValue.IsUndefined)
                    exValue = pObj.Protected.GetOrDefault("mas1");
                if (!exValue.IsUndefined)
                    DensityOfMaterial = exValue.AsNumber;

                //List
                exValue = pObj.Public.GetOrDefault("List");
                if (exValue.IsUndefined)
                    exValue = pObj.Protected.GetOrDefault("List");
                if (!exValue.IsUndefined)
                    ScriptListNumber = exValue.AsNumber;
            }
            else
            {
                ScriptListNumber = -1;
                if (_sPlateUID_GOST_8568_77 == m_uidStdPart)
                {
                    //ro - density
                    ExValue exValue = pObj.Public.GetOrDefault("mas1");
                    if (exValue.IsUndefined)
                        exValue = pObj.Protected.GetOrDefault("mas1");
                    if (!exValue.IsUndefined)
                        DensityOfMaterial = exValue.AsNumber;

                    //Type
                    exValue = pObj.Public.GetOrDefault("Type");
                    if (exValue.IsUndefined)
                        exValue = pObj.Protected.GetOrDefault("Type");
                    if (!exValue.IsUndefined)
                        CorrugationType = exValue.AsString;
                }
                else
                {
                    CorrugationType = string.Empty;
                    DensityOfMaterial = 7850.0;
                }
            }

            // The designation is rebuilt last because its text depends on Thickness, Width,
            // Length, CorrugationType and ScriptListNumber, which are all final by now.
            UpdateDesignation();

            // Other representations are refreshed only while KmProjAdapter is not syncing
            // properties.
            if (!KmProjAdapter.IsSyncPropsNow)
                UpdateAllInstances();

            return true;
        }

        /// <summary>
        /// Функция обновления обозначения
        /// </summary>
        /// <returns>Возвращает результат операции</returns>
        public bool UpdateDesignation()
        {
            // Length and Width are rounded to whole units. The text is built only when both
            // rounded sizes are non-negative and m_rThickness is positive; otherwise the
            // designation becomes a single space.
            bool bRes = false;
            double rDispL = Math.Round(this.Length);
            double rDispB = Math.Round(this.Width);

            if (Util.FGE(rDispL, 0) && Util.FGE(rDispB, 0) && Util.FGT(m_rThickness, 0))
            {
                string sL = rDispL.ToString("F0");
                string sB = rDispB.ToString("F0");
                string sT = string.Format("{0:F}", this.Thickness);

                // "{0:F}" gives two decimals with the current culture's separator. Trailing zeros
                // are trimmed first and then a bare separator, so 2.50 becomes "2.5" and 10.00
                // becomes "10". The Contains check keeps a string without a separator from losing
                // its zeros.
                if (sT.Contains(",") || sT.Contains("."))
                {
                    sT = sT.TrimEnd('0');
                    sT = sT.TrimEnd(new char[] { ',', '.' });
                }

                // The shape word is the rhombic one only when CorrugationType equals the rhombic
                // text exactly; any other value gives the lens-shaped word. Example: t 4, B 1500,
                // L 6000 gives "Лист ромб 4x1500x6000".
                if (_sPlateUID_GOST_8568_77 == m_uidStdPart)
                {
                    string sShape = "ромб";
                    if ("Ромбическое рифление" != CorrugationType)
                        sShape = "чечевица";
                    bRes = SetDesignation(string.Format("Лист {0} {1}x{2}x{3}", sShape, sT, sB, sL), false);
                }
                else if (_sPlateUID_TU_36_26_11_5_89 == m_uidStdPart)
                {
                    // This branch puts TypeCode (default "1") and ScriptListNumber, cast to int,
                    // where the thickness normally goes, followed by width and length.
                    var pObj = KmMain.ParametricCache.GetObject(StdPartUID);
                    if (pObj == null)
                        return false; //should never be

                    string sTypeCode = "1";
                    ExValue exValue = pObj.Public.GetOrDefault("TypeCode");
                    if (exValue.IsUndefined)
                        exValue = pObj.Protected.GetOrDefault("TypeCode");
                    if (!exValue.IsUndefined)
                        sTypeCode = exValue.AsString;

                    bRes = SetDesignation(string.Format("Лист ПВ{0} {1}x{2}x{3}", sTypeCode, (int)ScriptListNumber, sB, sL), false);
                }
                else if (_sPlateUID_GOST_14918_80 == m_uidStdPart)
                {
                    bRes = SetDesignation(string.Format("Лист ОЦ -{0}x{1}x{2}", sT, sB, sL), false);
                }
                else
                {
                    // Default format: Thickness 10, Width 600.4 and Length 1200.6 give
                    // "-10x600x1201".
                    bRes = SetDesignation(string.Format("-{0}x{1}x{2}", sT, sB, sL), false);
                }
            }
            else
            {
                bRes = SetDesignation(" ", false);
            }
            return bRes;
        }

        /// <summary>
        /// The area is multiplied by the factor UnitUtils returns for the document's default areal
        /// unit before it is compared with the cached m_rArea.
        /// </summary>
        public void CalcSizes()
        {
            //Calc area
            double dArea = CalculateArea();
            Name unitName = new DocumentDefaultsImpl().getUnitName(MeasureCategory.Areal);
            double dFactor = UnitUtils.GetUnitFactor(MeasureCategory.Areal, unitName, (Name)6);
            dArea = dArea * dFactor;
            // A positive cached area that no longer matches clears the cached area and mass. For a
            // rectangular contour the method stops here, so Length, Width and the designation are
            // left as they were.
            if (m_rArea > 0 && !KmUtil.Equ(m_rArea, dArea))
            {
                ResetArea();
                ResetMass();
                if (m_contourType == KmPlate.ContourType.Rect)
                    return;
            }

            //Calc Length and Width sizes
            double rL, rW;
            // Otherwise length and width are taken from the contour itself, and the designation is
            // rebuilt from them.
            CalcContourLWSizes(out rL, out rW);
            SetLength(rL, false);
            SetWidth(rW, false);

            UpdateDesignation();
        }

        /// <summary>
        /// Функция расчета габаритов контура плиты
        /// </summary>
        /// <param name="length">Длина (вытянутость) плиты</param>
        /// <param name="width">Ширина плиты</param>
        /// <param name="lengthCoordRange">Выходная информация о координатной протяженности плиты вдоль оси длины (ax = X, если m_tfm не задано)</param>
        /// <param name="widthCoordRange">Выходная информация о координатной протяженности плиты вдоль оси ширины (ax = Y, если m_tfm не задано)</param>
        private void CalcContourLWSizes(out double length, out double width, double[] lengthCoordRange = null, double[] widthCoordRange = null)
        {
            // Расчитываем ориентированные габариты
            if (m_contourType == KmPlate.ContourType.Curved)
            {
                // Расчитываем длину по внешнему контуру и считаем, что ширина не изменилась (не предусмотрено ввыбрать местоположение ширины для криволинейной пластины)
                length = m_polyExternalContour_xy.Length;
                width = m_rWidth;
            }
            else
            {
                // The initial BoundBlock is replaced by the contour's ortho bound block, whose X
                // and Y sizes become length and width. Example: a contour spanning X 10..110 and Y
                // 5..55 gives length 100 and width 50. A range array is filled only when passed
                // with at least two elements: start from the base point, end from the base point
                // moved by the direction vector.
                BoundBlock bb = new BoundBlock(true);
                bb = m_polyExternalContour_xy.OrthoBoundBlock();
                width = bb.SizeByY;
                length = bb.SizeByX;

                if (null != lengthCoordRange && lengthCoordRange.Length >= 2)
                {
                    lengthCoordRange[0] = bb.BasePoint.X;
                    lengthCoordRange[1] = (bb.BasePoint + bb.Direction1).X;
                }

                if (null != widthCoordRange && widthCoordRange.Length >= 2)
                {
                    widthCoordRange[0] = bb.BasePoint.Y;
                    widthCoordRange[1] = (bb.BasePoint + bb.Direction2).Y;
                }
            }
        }

        /// <summary>
        /// Функция пересоздания контура детали в виде прямоугольника на основании параметров длины, ширины детали
        /// </summary>
        /// <param name="bUpdateAllInstances">пересоздавать ли прочие представления детали</param>
        /// <returns>Возвращает результат операции: true - успех</returns>
        public bool MakeContourAsRectByLengthWidth(bool bUpdateAllInstances)
        {
            // The directions default to the X and Y axes. With at least three points, the first
            // two edges of the current contour give the length and width directions, so a rotated
            // rectangle keeps its orientation. Example: a first edge of (30,40,0) normalizes to
            // (0.6,0.8,0), and Length 100 puts the second corner at (60,80,0).
            Vector3d vdir_len = Vector3d.XAxis;
            Vector3d vdir_wid = Vector3d.YAxis;
            if (m_polyExternalContour_xy.Points.Count > 2)
            {
                vdir_len = m_polyExternalContour_xy.Points[1] - m_polyExternalContour_xy.Points[0];
                vdir_wid = m_polyExternalContour_xy.Points[2] - m_polyExternalContour_xy.Points[1];
            }
            vdir_len = vdir_len.GetNormal(KmUtil.Tol);
            vdir_wid = vdir_wid.GetNormal(KmUtil.Tol);
            // The opposite corner lies Length along the first edge and Width along the second,
            // with the origin as the base corner; the sides run along both edges.
            Point3d pt = Point3d.Origin + vdir_len * Length + vdir_wid * Width;

            // The corners run origin, length end, opposite corner, width end. Closing the polyline
            // makes a four-sided loop, and it is stored as a Rect contour.
            var polyExternalContour_xy = new Polyline3d(new Point3d[] { Point3d.Origin, Point3d.Origin + vdir_len * Length, pt, Point3d.Origin + vdir_wid * Width });
            polyExternalContour_xy.SetClosed(true);
            _SetLoops_xy(new LocationLoops(polyExternalContour_xy), bUpdateAllInstances, KmPlate.ContourType.Rect);

            return true;
        }

        /// <summary>
        /// Функция пересоздания плиты в виде прямоугольника по двум базовым точкам
        /// </summary>
        /// <param name="leftBottom_lcs">базовая левая нижняя точка</param>
        /// <param name="rightTop_lcs">базовая правая верхняя точка</param>
        /// <param name="bUpdateAllInstances">пересоздавать ли прочие представления плиты</param>
        /// <returns>Возвращает результат операции: true - успех</returns>
        public bool MakeContourAsRectByPoints(Point3d leftBottom_lcs, Point3d rightTop_lcs, bool bUpdateAllInstances)
        {
            // A result with fewer than four points, or with a zero-length side, returns false
            // before the loops change.
            Polyline3d polyRect = Polyline3d.CreateRectangle(leftBottom_lcs, rightTop_lcs);
            if (polyRect.Points.Count < 4)
                return false;
            double dLen0 = polyRect.Points[0].DistanceTo(polyRect.Points[1]);
            double dLen1 = polyRect.Points[1].DistanceTo(polyRect.Points[2]);
            if (KmUtil.Equ(dLen0, 0) || KmUtil.Equ(dLen1, 0))
                return false;

            _SetLoops_xy(new LocationLoops(polyRect), bUpdateAllInstances, KmPlate.ContourType.Rect);
            return true;
        }

        /// <summary>
        /// Функция пересоздания контура детали в виде прямоугольника на основании параметров длины, ширины детали
        /// </summary>
        /// <param name="bUpdateAllInstances">пересоздавать ли прочие представления детали</param>
        /// <returns>Возвращает результат операции: true - успех</returns>
        public bool MakeContourAsRect(bool bUpdateAllInstances)
        {
            // This builds an axis-aligned rectangle from the origin to (Length, Width). Unlike
            // MakeContourAsRectByLengthWidth, it does not keep the rotation of the current
            // contour.
            Point3d pointRt = new Point3d(0, 0, 0);
            Point3d pointLt = new Point3d(Length, Width, 0);
            Polyline3d polyExternalContour_xy = Polyline3d.CreateRectangle(pointRt, pointLt);

            _SetLoops_xy(new LocationLoops(polyExternalContour_xy), bUpdateAllInstances, KmPlate.ContourType.Rect);

            return true;
        }

        /// <summary>
        /// Функция  определения - является ли данная плита прямоугольной
        /// </summary>
        /// <returns>Возвращает результат операции: true - если плита прямоугольная</returns>
        public bool IsRectangle()
        {
            //Нет вырезов
            if (m_listPolyIntHoles_xy.Count > 0)
                return false;

            //4 прямых
            if (m_polyExternalContour_xy.Segments.Count != 4)
                return false;

            //Всегда отрезки
            if (!m_polyExternalContour_xy.Segments.IsOnlyLines())
                return false;

            //Параллельность 1 и 3
            LineSeg3d lineSegmentPoint0Point1 = m_polyExternalContour_xy.Segments.GetLineSegAt(0);
            LineSeg3d lineSegmentPoint1Point2 = m_polyExternalContour_xy.Segments.GetLineSegAt(1);
            LineSeg3d lineSegmentPoint2Point3 = m_polyExternalContour_xy.Segments.GetLineSegAt(2);
            LineSeg3d lineSegmentPoint3Point0 = m_polyExternalContour_xy.Segments.GetLineSegAt(3);
            // Both pairs of opposite sides must be parallel and the first corner must be a right
            // angle, all within 0.0001. A parallelogram with one right angle has four, so these
            // checks are enough.
            Tolerance tolerance = new Tolerance(0.0001);
            if (!lineSegmentPoint0Point1.IsParallelTo(lineSegmentPoint2Point3, tolerance))
                return false;

            //Параллельность 2 и 4
            if (!lineSegmentPoint1Point2.IsParallelTo(lineSegmentPoint3Point0, tolerance))
                return false;

            //Перпедникулярность 12 и 23
            if (!lineSegmentPoint0Point1.Direction.IsPerpendicularTo(lineSegmentPoint1Point2.Direction, tolerance))
                return false;

            //ok
            return true;
        }

        #region Drag of 1-st point on view

        private void OnPlate1stPointSelecting(Point3d pt)
        {
            // The candidate views are loaded once from the current project's working group and
            // reused on later cursor moves; the view fitting the point is looked up among them.
            if (m__targetViewInstancesCandidates == null ||
          m__targetViewInstancesCandidates.Count == 0)
            {
                KmGroup pGroup = KmProject.TryGetCurrent().GetWorkingGroup(true, KmProject.TryGetCurrent().CorrectProjType(KmProject.PrjType.KM));
                m__targetViewInstancesCandidates = pGroup.GetViewsInstancesByDoc(null, true);
            }

            KmProject project = KmProject.GetCurrent();

            //find fitted view
            KmViewInstance viewInst = project.GetOrCreateWorkingViewInstance(null, pt, Is3d, true, m__targetViewInstancesCandidates, project.CorrectProjType(KmProject.PrjType.KM));


            // The highlight moves only when the fitted view changes: the old view is unhighlighted
            // and the new one highlighted. A null result just clears the old highlight.
            if (viewInst != m__targetViewInstForPlacing)
            {
                //turn off highlight old one
                if (m__targetViewInstForPlacing != null)
                    m__targetViewInstForPlacing.DbEntity.Highlight(false);//update prev highlight off

                m__targetViewInstForPlacing = viewInst;

                //turn on highlight new
                if (m__targetViewInstForPlacing != null)
                    m__targetViewInstForPlacing.DbEntity.Highlight(true);//update new highlight on
            }
        }

        /// <summary>
        /// Selecting runs the same lookup as hovering, so the final view and highlight match the
        /// picked point.
        /// </summary>
        private void OnPlate1stPointSelected(Point3d pt)
        {
            OnPlate1stPointSelecting(pt);
        }

        /// <summary>
        /// The contour-builder event handlers pass the event point on to the plate's own
        /// first-point handlers.
        /// </summary>
        void OnCntBuilder1stPtSelecting(object _em, FirstContourPointSelectingEventArgs args)
        {
            OnPlate1stPointSelecting(args.pt);
        }

        void OnCntBuilder1stPtSelected(object _em, FirstContourPointSelectedEventArgs args)
        {
            OnPlate1stPointSelected(args.pt);
        }
        #endregion Drag of 1-st point on view
        #endregion
        #region Grips Events

        /// <summary>
        /// A zero offset returns at once. Otherwise m__bInPlaceObject is set while both setters run
        /// and cleared before UpdateAllInstances.
        /// </summary>
        private void ModifyWidthLengthGrip(KmPlateInstance plateInst, McBaseGrip grip, Vector3d offset)
        {
            if (offset.IsZeroLength())
                return;
            plateInst.m__bInPlaceObject = true;

            Point3d ptPrev = grip.AltPosition;
            Point3d ptCur = grip.Position;
            //Учет смещения
            ptCur = ptCur + offset + (ptPrev - ptCur);

            // The point sum above reduces to AltPosition plus offset. Length and width become the
            // distances from AltPosition to that point's projections on the ECS X and Y axes,
            // divided by the ECS scale, so they are set to the projected drag rather than
            // increased by it. Example: offset (30,10,0), scale 1 and centre alignment give length
            // 60 and width 20.
            Matrix3d ecs;
            plateInst.GetECS(out ecs);
            Point3d origin = default;
            Vector3d vdirX = default;
            Vector3d vdirY = default;
            Vector3d vdirZ = default;
            ecs.GetCoordinateSystem(ref origin, ref vdirX, ref vdirY, ref vdirZ);
            double scale = ecs.GetScale();
            //Длина
            Point3d closestPoint = (new Line3d(ptPrev, vdirX)).ClosestPointTo(ptCur);
            double lengthDist = ptPrev.DistanceTo(closestPoint) / scale;
            //Выравнивание по центру, значит смещение будет вдвое, но только при смещении длины
            if (plateInst.AlignType == KmObject.KmAlignmentType.kCenter ||
                plateInst.AlignType == KmObject.KmAlignmentType.kLeftMiddle ||
                plateInst.AlignType == KmObject.KmAlignmentType.kRightMiddle)
                lengthDist *= 2;
            plateInst.SetLength(lengthDist, false);
            //Ширина
            closestPoint = (new Line3d(ptPrev, vdirY)).ClosestPointTo(ptCur);
            double widthDist = ptPrev.DistanceTo(closestPoint) / scale;
            // Выравнивание по центру, значит смещение вдвое
            if (plateInst.AlignType == KmObject.KmAlignmentType.kCenter ||
                plateInst.AlignType == KmObject.KmAlignmentType.kLeftMiddle ||
                plateInst.AlignType == KmObject.KmAlignmentType.kRightMiddle)
                widthDist *= 2;
            plateInst.SetWidth(widthDist, false);

            plateInst.m__bInPlaceObject = false;

            plateInst.UpdateAllInstances();
        }

        #endregion Grips Events
        #region OnJigMouseMove And its ancestor

        /// <summary>
        /// m__stepPlace selects the branch. Every branch that runs to its end finishes with
        /// UpdateAllInstances; an early return skips it.
        /// </summary>
        void OnJigMouseMove(object _em, InputEventArgs args)
        {
            if (m__stepPlace == PlaceStep.step_Undefined)
                return;
            double rOldLength = this.Length;
            double rOldWidth = this.Width;
            //Определяем параметры ПСК
            Point3d origin = default;
            Vector3d vdirX = default, vdirY = default, vdirZ = default;
            Matrix3d ecs;
            GetECS(out ecs); //current View
            ecs.GetCoordinateSystem(ref origin, ref vdirX, ref vdirY, ref vdirZ);
            // The working plane is the ECS XY plane through the ECS origin, unless the plate has
            // its own plane in m_platePlane.
            Plane3d plane = new Plane3d(origin, vdirZ);
            //Если плита плоская, то в качестве основы берем её.

            if (null != m_platePlane)
            {
                plane = m_platePlane;
            }

            // The cursor is projected onto the plane along the camera look direction. If the line
            // does not intersect the plane, the move ends.
            Vector3d camera_dir = DbEntity.Document.ActiveView.GetCameraLookDir();

            Point3d pointInPlane = default;
            if (!plane.IntersectWith(new Line3d(args.Point, camera_dir), out pointInPlane))
                return;
            if (PlaceStep.step_SelectInsertPoint == m__stepPlace)
            {
                // Insert-point step: the view under the cursor is tracked first. In 3D the
                // transform is then placed at the projected point with the ECS axes; in 2D it is
                // set from the raw cursor point.
                if (m_polyExternalContour_xy.Points.Count == 0)
                    return;
                if (!TryModify(false))
                    return;

                OnPlate1stPointSelecting(args.Point);//update disposition view

                if (Is3d)
                    m_tfm = Matrix3d.SetCoordinateSystem(pointInPlane, vdirX, vdirY, vdirZ);
                else
                    this._InitTfmByPoint(args.Point);
            }
            else if (PlaceStep.step_SelectLengthWidth == m__stepPlace)
            {
                if (m_polyExternalContour_xy.Points.Count == 0)
                    return;


                //Привязка к сетки

                if (!args.Computed && McParamManager.GetBoolParam(KmUtil.IdGridEnabled))
                {
                    //Привязка к сетке
                    double gridStep = McParamManager.GetDoubleParam(KmUtil.IdGridStep);

                    //Точка на плоскости в привязке к сетке
                    var vLenPoint = new Line3d(origin, vdirX).ClosestPointTo(pointInPlane);
                    // Grid snap truncates the projections on the ECS X and Y axes to whole grid
                    // steps and keeps each side's direction. Example: step 10 with projections 37
                    // and 12 gives 30 and 10. A projection shorter than one step returns with no
                    // change.
                    var vWidPoint = new Line3d(origin, vdirY).ClosestPointTo(pointInPlane);
                    var vLen = vLenPoint - origin;
                    var distLen = (int)(vLen.Length / gridStep);
                    if (distLen == 0) return;

                    var vWidth = vWidPoint - origin;
                    var distWide = (int)(vWidth.Length / gridStep);
                    if (distWide == 0) return;

                    pointInPlane = origin + vLen.GetNormal() * gridStep * distLen + vWidth.GetNormal() * gridStep * distWide;

                }

                // A cursor on the origin would give zero sizes, so that move is ignored.
                if (origin.IsEqualTo(pointInPlane, KmUtil.Tol))
                    return;
                if (!TryModify(true))
                    return;

                Point3d pointLength = (new Line3d(origin, vdirX)).ClosestPointTo(pointInPlane);
                Point3d pointWidth = (new Line3d(origin, vdirY)).ClosestPointTo(pointInPlane);
                // The sizes are the distances from the origin to the cursor's projections, divided
                // by the ECS scale. Centre and middle alignments double them, so the cursor marks
                // half of each size.
                double scale = ecs.GetScale();
                //Длина
                if (PlaceStep.step_SelectLengthWidth == m__stepPlace)
                {
                    rOldLength = pointLength.DistanceTo(origin) / scale;
                }

                //Ширина
                rOldWidth = pointWidth.DistanceTo(origin) / scale;

                // Для специального выравнивания, устанавливаемого курсором делим размеры пополам
                if (PlaceStep.step_SelectLengthWidth == m__stepPlace)
                {
                    if (m_alignType == KmObject.KmAlignmentType.kCenter ||
                        m_alignType == KmObject.KmAlignmentType.kLeftMiddle ||
                        m_alignType == KmObject.KmAlignmentType.kRightMiddle)
                        rOldLength *= 2;
                }

                // Для специального выравнивания, устанавливаемого курсором делим размеры пополам
                if (m_alignType == KmObject.KmAlignmentType.kCenter ||
                    m_alignType == KmObject.KmAlignmentType.kLeftMiddle ||
                    m_alignType == KmObject.KmAlignmentType.kRightMiddle)
                {
                    rOldWidth *= 2;
                }

                // For alignments other than left-bottom only the sizes change. Left-bottom
                // rebuilds the contour as a rectangle between the origin and the cursor in local
                // coordinates, shifted by GetAlignmentProfileOffset.
                if (m_alignType != KmObject.KmAlignmentType.kLeftBottom)
                {
                    SetLength(rOldLength, false);
                    SetWidth(rOldWidth, false);
                }
                else
                {
                    //Изменяем контур+Отцентровка
                    Point3d offset_p0 = origin.TransformBy(ecs.Inverse());
                    Point3d offset_p1 = pointInPlane.TransformBy(ecs.Inverse());
                    // A local cursor coordinate above 50000 ends the move without changing the
                    // contour.
                    if (Util.FGT(offset_p1.X, 50000) ||
                      Util.FGT(offset_p1.Y, 50000))
                        return;
                    Polyline3d polyRef = Polyline3d.CreateRectangle(offset_p0, offset_p1);
                    var alignSrc = KmAlignmentType.kLeftBottom;
                    Vector3d ptOffset = GetAlignmentProfileOffset(ViewType.View3d, alignSrc, m_alignType, Math.Abs(offset_p1.X), Math.Abs(offset_p1.Y));
                    LocationLoops locationLoops = new LocationLoops(polyRef.TransformBy(Matrix3d.Displacement(-ptOffset)) as Polyline3d);
                    _SetLoops_xy(locationLoops, true, this.m_contourType);
                }

                UpdateDesignation();
            }
            else if (PlaceStep.step_SelectDirectionAlongLen == m__stepPlace ||
                     PlaceStep.step_SelectDirectionAlongWidth == m__stepPlace ||
                     PlaceStep.step_SelectDirectionAndChangeLength == m__stepPlace)
            {
                if (m_polyExternalContour_xy.Points.Count == 0)
                    return;


                //Привязка к сетки
                if (!args.Computed && McParamManager.GetBoolParam(KmUtil.IdGridEnabled))
                {
                    //Привязка к сетке
                    double gridStep = McParamManager.GetDoubleParam(KmUtil.IdGridStep);

                    //Штриховая точка на плоскости в привязке к сетке
                    var v = pointInPlane - origin;
                    // Radial snap truncates the cursor's distance from the origin to whole grid
                    // steps along the cursor direction. A distance under one step returns with no
                    // change.
                    var d = (int)(v.Length / gridStep);
                    if (d == 0) return;

                    pointInPlane = origin + v.GetNormal() * gridStep * d;
                }


                if (origin.IsEqualTo(pointInPlane, KmUtil.Tol))
                    return;
                if (!TryModify(!Is3d))
                    return;

                // The plate is rotated about the origin by the angle from the ECS X axis to the
                // cursor around Z. On the width step the angle is reduced by π/2, so a cursor at
                // 90° gives 0. Top alignments on the width step and right alignments on the length
                // steps add π.
                double rAngle = vdirX.GetAngleTo(pointInPlane - origin, vdirZ);
                if (PlaceStep.step_SelectDirectionAlongWidth == m__stepPlace)
                    rAngle -= Math.PI / 2;
                if (PlaceStep.step_SelectDirectionAlongWidth == m__stepPlace && (m_alignType == KmObject.KmAlignmentType.kLeftTop || m_alignType == KmObject.KmAlignmentType.kRightTop || m_alignType == KmObject.KmAlignmentType.kTopMiddle))
                    rAngle += Math.PI;
                else if ((PlaceStep.step_SelectDirectionAlongLen == m__stepPlace || PlaceStep.step_SelectDirectionAndChangeLength == m__stepPlace) && (m_alignType == KmObject.KmAlignmentType.kRightBottom || m_alignType == KmObject.KmAlignmentType.kRightMiddle || m_alignType == KmObject.KmAlignmentType.kRightTop))
                    rAngle += Math.PI;

                OnTransform(Matrix3d.Rotation(rAngle, vdirZ, origin));

                if (PlaceStep.step_SelectDirectionAndChangeLength == m__stepPlace)
                {
                    //Update Length
                    double scale = ecs.GetScale();
                    // The new length is the cursor's distance from the origin divided by the ECS
                    // scale, doubled for centre and middle alignments.
                    rOldLength = pointInPlane.DistanceTo(origin) / scale;
                    // Для специального выравнивания, устанавливаемого курсором делим размеры пополам
                    if (m_alignType == KmObject.KmAlignmentType.kCenter ||
                        m_alignType == KmObject.KmAlignmentType.kLeftMiddle ||
                        m_alignType == KmObject.KmAlignmentType.kRightMiddle)
                    {
                        rOldLength *= 2;
                    }
                }

                // Only the change-length step measures a new length. The width-direction step
                // re-applies the length read on entry, and the along-length step leaves length
                // untouched.
                if (PlaceStep.step_SelectDirectionAlongLen != m__stepPlace)
                    SetLength(rOldLength, false);

                UpdateDesignation();
            }
            else if (PlaceStep.step_SelectDirectionAndChangeWidth == m__stepPlace)
            {
                if (m_polyExternalContour_xy.Points.Count == 0)
                    return;

                //Привязка к сетки
                if (!args.Computed && McParamManager.GetBoolParam(KmUtil.IdGridEnabled))
                {
                    //Привязка к сетке
                    double gridStep = McParamManager.GetDoubleParam(KmUtil.IdGridStep);

                    //Штриховая точка на плоскости в привязке к сетке
                    var v = pointInPlane - origin;
                    var d = (int)(v.Length / gridStep);
                    if (d == 0) return;

                    pointInPlane = origin + v.GetNormal() * gridStep * d;
                }


                if (origin.IsEqualTo(pointInPlane, KmUtil.Tol))
                    return;
                if (!TryModify(true))
                    return;

                // This uses the same width-direction rotation, then sets a new width from the
                // cursor's distance to the origin, doubled for centre and middle alignments.
                double rAngle = vdirX.GetAngleTo(pointInPlane - origin, vdirZ) - Math.PI / 2;
                if (m_alignType == KmObject.KmAlignmentType.kLeftTop || m_alignType == KmObject.KmAlignmentType.kRightTop || m_alignType == KmObject.KmAlignmentType.kTopMiddle)
                    rAngle += Math.PI;
                OnTransform(Matrix3d.Rotation(rAngle, vdirZ, origin));
                //Update Width
                double scale = ecs.GetScale();
                rOldWidth = pointInPlane.DistanceTo(origin) / scale;
                // Для специального выравнивания, устанавливаемого курсором делим размеры пополам
                if (m_alignType == KmObject.KmAlignmentType.kCenter ||
                    m_alignType == KmObject.KmAlignmentType.kLeftMiddle ||
                    m_alignType == KmObject.KmAlignmentType.kRightMiddle)
                {
                    rOldWidth *= 2;
                }

                SetWidth(rOldWidth, false);
                UpdateDesignation();
            }
            else if (PlaceStep.step_curvedPlate == m__stepPlace)
            {
                // Curved-plate creation is delegated only for command ids 1, 2 and 10. Any other
                // id does nothing here but still reaches UpdateAllInstances.
                if (m_commandID == 1 || m_commandID == 2 || m_commandID == 10)
                {
                    OnCurvedPlateCreate(pointInPlane);
                }
            }
            else if (PlaceStep.step_curvedPlateFirstPoint == m__stepPlace)
            {
                // First point of a curved plate: the transform is placed the same way as in the
                // insert-point step, and the view under the projected point is tracked.
                if (!TryModify(false))
                    return;

                if (Is3d)
                    m_tfm = Matrix3d.SetCoordinateSystem(pointInPlane, vdirX, vdirY, vdirZ);
                else
                    this._InitTfmByPoint(args.Point);
                OnPlate1stPointSelecting(pointInPlane);
                // The ECS is read again after m_tfm changes, so its inverse maps the point into
                // the new local frame.
                GetECS(out ecs); //current View
                Polyline3d polyUpdater = new Polyline3d();
                polyUpdater.Vertices.AddVertex(pointInPlane.TransformBy(ecs.Inverse()));

                LocationLoops locationLoops = new LocationLoops(polyUpdater);

                // The contour becomes a single-vertex loop and other instances are not rebuilt by
                // this call. m_splitPoint keeps the world-space point.
                _SetLoops_xy(locationLoops, false, this.m_contourType);
                m_splitPoint = pointInPlane;
            }
            else
            {
                // Unhandled steps return before UpdateAllInstances.
                return;
            }
            UpdateAllInstances();
        }

        #endregion OnJigMouseMove And its ancestor
    }
}
