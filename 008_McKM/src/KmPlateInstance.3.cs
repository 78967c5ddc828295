/*
 * Reads and upgrades a stored plate (steel plate object), checks that it belongs to a known
 * project, and builds its display geometry for flat and bent plates in 2D and 3D. Deserialization
 * fills the shared fields: contour type, view side, alignment, thickness, external contour and
 * hole list. The geometry methods then read those fields. MakePlateGeometry is the main path: it
 * takes curved geometry from GetCurvedPlateGeometry or builds flat contours itself, shifts the
 * result by GetAlignOffset, pushes the overlay contours through SetOverlayContours and appends an
 * optional fill. The bend-line helpers for curved plates chain GetBasePolyInZeroCoords →
 * GetBoundsCurvedPlate → GetMinMaxPointsFromPolilines, and all of them depend on the external
 * contour being the plate's centre line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Pelvira;
using MulticadExtensions.Collections.Generic.MulticadCollections;
using Multicad.ApplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Mc3D;
using Pelvira.CustomObjectBase;
using Pelvira.Constants;
using Pelvira.Services;
using Pelvira.DataServices;
using static Pelvira.DatabaseServices.McObjectManager;

namespace McKM
{
    /// <summary>
    /// Класс объекта "Пластина" 2D и 3D
    /// </summary>
    public partial class KmPlateInstance : McOverlappedBase, I3dQueryable, IMcDynamicProperties, IAreaObject, IKmGenericObjInst, IGenericObjInst, IKmObjectWithSolidBody, IMcParameterRedefinitions, IKmPlate
    {
        /// <summary>
        /// Reads the base-class state first, then the version pair. Major 2 goes to the 2.x reader
        /// with the minor passed on, and any major other than 2 or 3 returns e_MakeMeProxy. For
        /// major 3, a missing required key returns e_Fail at once, which can leave fields partly
        /// filled. Missing optional keys (alignType, typeMarkNote, typeMarkContent, cntType, oriTp)
        /// keep the defaults set below.
        /// </summary>
        public override hresult OnMcDeserialization(McSerializationInfo info)
        {
            // Placement targets are cleared before any data is read, so a failed or proxied read
            // never keeps view references from an earlier state.
            m__targetViewInstForPlacing = null;
            m__targetViewInstancesCandidates = null;
            info.GetObject("Plate", this, typeof(KmPlateInstance).BaseType);

            // проверка на актуальность формата данных 
            int major = -1;
            int minor = -1;

            if (!info.GetValue("Major", out major))
                return hresult.e_Fail;

            if (!info.GetValue("Minor", out minor))
                return hresult.e_Fail;

            // The minor number is read before this branch so that the 2.x reader can tell its
            // sub-formats apart.
            if (major == 2)
            {
                return OnMcDeserialization_2_x(info, minor);
            }

            // Any major other than 2 or 3 (for example 4) turns the object into a proxy, so its
            // data is kept rather than misread.
            if (major != 3)
                return hresult.e_MakeMeProxy;

            // читаем данные
            if (!info.GetValue("StdPartUID", ref m_uidStdPart))
                return hresult.e_Fail;

            if (!info.GetValue("TypeDim", out m_sTypeDim))
                return hresult.e_Fail;

            if (!info.GetValue("Designation", out m_sDesignation))
                return hresult.e_Fail;

            if (!info.GetValue("Name", out m_sName))
                return hresult.e_Fail;

            if (!info.GetValue("Length", out m_rLength))
                return hresult.e_Fail;

            if (!info.GetValue("Width", out m_rWidth))
                return hresult.e_Fail;

            if (!info.GetValue("Thickness", out m_rThickness))
                return hresult.e_Fail;

            if (!info.GetValue("Mass", out m_rMass))
                return hresult.e_Fail;

            if (!info.GetValue("Area", out m_rArea))
                return hresult.e_Fail;

            if (!info.GetValue("Material", out m_sMaterial))
                return hresult.e_Fail;

            if (!info.GetValue("Standard", out m_sStandardM))
                return hresult.e_Fail;

            if (!info.GetValue("Density", out m_rDensityM))
                return hresult.e_Fail;

            // The stored flag is a bool, but the field is an int: true becomes 1 and false becomes
            // -1, so this reader never produces 0.
            bool bInSpec;
            if (!info.GetValue("InSpec", out bInSpec))
                return hresult.e_Fail;
            this.m__iIncludeInSpec = bInSpec ? 1 : -1;

            if (!info.GetValue("tfm", ref m_tfm))
                return hresult.e_Fail;

            // читаем контуры
            m_polyExternalContour_xy.Vertices.Reset();
            // The vertices are reset first so the stored contour replaces the old one instead of
            // being appended to it.
            if (!info.GetObject("contourExt", m_polyExternalContour_xy))
                return hresult.e_Fail;

            // Holes are stored under numbered keys: with holesCount = 3 the loop reads
            // contourHole0, contourHole1 and contourHole2. If any key is missing, the method fails
            // with the holes read so far still in the list.
            m_listPolyIntHoles_xy.Clear();
            int holesCount = 0;
            if (!info.GetValue("holesCount", out holesCount))
                return hresult.e_Fail;

            for (int i = 0; i < holesCount; ++i)
            {
                Polyline3d polyTarget = new Polyline3d();
                if (!info.GetObject("contourHole" + i.ToString(), polyTarget))
                    return hresult.e_Fail;

                m_listPolyIntHoles_xy.Add(polyTarget);
            }

            //3d параметры
            m_viewSide = KmPlate.OrientationType.Front;
            m_contourType = KmContourType.ncontourOrtho;
            m_alignType = KmObject.KmAlignmentType.kLeftBottom; // выравнивание
            m_typeMarkNote = KmObject.KmMarkNoteType.kNone;
            m_typeMarkContent = KmObject.KmMarkContentType.kPosition;

            int iAlignType = 0;
            int iTypeMarkNote = 0;
            int iTypeMarkContent = 0;
            // These three reads are optional, so a missing key keeps the default instead of
            // failing the load.
            if (info.GetValue("alignType", out iAlignType)) // выравнивание
                m_alignType = (KmObject.KmAlignmentType)iAlignType;
            if (info.GetValue("typeMarkNote", out iTypeMarkNote))
                m_typeMarkNote = (KmObject.KmMarkNoteType)iTypeMarkNote;
            if (info.GetValue("typeMarkContent", out iTypeMarkContent))
                m_typeMarkContent = (KmObject.KmMarkContentType)iTypeMarkContent;

            if (!info.GetValue("idMark", ref m_MarkNoteID))
                return hresult.e_Fail;

            // вид-владелец
            if (!info.GetValue("IdHostView", ref m_IdHostView))
                return hresult.e_Fail;

            //получение ID объекта
            if (!info.GetValue("_strID", out m__strID))
                return hresult.e_Fail;
            // In converting mode the stored string ID is replaced by the live object's ID, but
            // only when that ID is not null.
            if (McObjectManager.AllCurrentCommandModes == CommandMode.Converting)
            {
                // при конвертации идентификатор берется от текущего объекта
                if (!base.ID.IsNull)
                    m__strID = base.ID.ToString();
            }

            // получаем состояние синхронизации свойств
            if (!info.GetValue("_PropSyncVal", out m__iPropSyncVal))
                return hresult.e_Fail;

            //считываем тип гофрировки
            if (!info.GetValue("CorrugationType", out m_strCorrugationType))
                return hresult.e_Fail;

            //считываем параметр номера в спецификации
            if (!info.GetValue("ScriptListNumber", out m_rScriptListNumber))
                return hresult.e_Fail;

            // сбрасываем 3d данные
            m_3dImpl.Clear();
            m_3dCuttingService = null;
            if (!info.GetValue("i3d", out int n3d))
                return hresult.e_Fail;
            if (n3d > 0)
            {
                return hresult.e_MakeMeProxy;
            }

            // Contour type and orientation are optional and are read after the 3D count,
            // overriding the defaults set earlier.
            if (info.GetValue("cntType", out int cntType))
                m_contourType = (KmContourType)cntType;
            if (info.GetValue("oriTp", out int oriTp))
                m_viewSide = (KmPlate.OrientationType)oriTp;

            // окончания чтения
            m_3dImpl.OnEndRead();

            // регистрируем объект для последующей конвертации
            if (McObjectManager.CurrentCommandMode == CommandMode.Converting)
                KmMain.RegObjectToConvert(this);

            return hresult.s_Ok;
        }
        /// <summary>
        /// Конвертация параметров последних версий объекта
        /// </summary>
        public void OnConvert()
        {
            // проверка на ошибку записи конвертируемых данных
            if (m_sStandardM == String.Empty)
                return;

            // меняем параметры
            string strStMtr = McParamManager.GetStringParam(22001);
            if (m_sStandardM != strStMtr)
            {
                // TryModify(false) comes before writing to DbEntity.Params, so the write happens
                // on an object already opened for change.
                TryModify(false);
                DbEntity.Params.SetStringParam(22001, m_sStandardM);
                m_sStandardM = "";
            }
        }

        /// <summary>
        /// Проверка соответствия принадлежности собранного объекта
        /// существующему проекту (если объект собран не новый)
        /// </summary>
        public bool IsProjectOk
        {
            // Returns true in three cases: the object has no ID yet, it has no project node, or
            // its node maps to a KmProject. It returns false only when a node exists but
            // KmProject.ProjectFromNode returns null for it.
            get
            {
                // объект еще не добавлен в чертеж
                if (ID.IsNull)
                    return true;
                // проверка допустимости присоеденения захваченных параметров к существующему проекту
                Pelvira.Projects.McObjNode objNode = DbEntity.ProjectNode;
                if (objNode != null
                    && KmProject.ProjectFromNode(objNode) == null)
                {
                    return false;	    // объект сформирован в посторонем проекте
                }
                return true;
            }
        }

        #region Код выравнивания

        /// <summary>
        /// Получение смещения профиля от "стартовой" точки.
        /// По умолчанию "стартовая" определяется как левый нижний угол Bounding Block.
        /// </summary>
        /// <returns>Вектор смещения профиля</returns>
        private Vector3d GetAlignOffset()
        {
            // If no branch below changes it, this starting value is what the method returns.
            Vector3d v = Vector3d.Identity;

            bool bIs3dTop = false;
            if (Is3d)
            {
                // Because && binds tighter than ||, the test reads as (orthogonal and not
                // in-place) or sorted.
                if (m_contourType == KmContourType.ncontourOrtho && !InPlaceMode || m_contourType == KmContourType.ncontourSorted)
                    bIs3dTop = true;
            }

            // For sorted contours and the 3D top case, the offset runs only along the thickness.
            // Outside 3D this branch returns the starting vector unchanged.
            if (m_contourType == KmContourType.ncontourSorted || bIs3dTop)// 3d
            {

                if (Is3d)
                {
                    Vector3d vTemp = Vector3d.ZAxis;
                    double dz = 0;//расчетное смещение на толщину                        
                    
                    // Example: thickness 10 with kOnCenter gives dz = 5 and an offset of (0,0,-5).
                    // kCustTop gives (0,0,-10). Every other alignment leaves dz = 0.
                    if (m_alignType == KmObject.KmAlignmentType.kOnCenter)
                        dz = m_rThickness / 2.0;
                    if (m_alignType == KmObject.KmAlignmentType.kCustTop)
                        dz = m_rThickness;
                    v = vTemp * -dz;
                }
                return v;//в 3d выравнивание не зависит от вида, на котором находится чертеж
            }
            else
            {
                // An empty external contour has no extent to align against, so the starting vector
                // is returned.
                if (m_polyExternalContour_xy.Vertices.Count == 0)
                    return v;

                // For a bent plate only Top and Bottom views are shifted. The shift is half the
                // thickness along the perpendicular of the contour's second segment: toward one
                // side for kInternal and the other for kExternal. Every other view and alignment
                // returns the starting vector.
                if (m_contourType == KmContourType.ncontourCurved)
                {
                    if (m_viewSide == KmPlate.OrientationType.Bottom || m_viewSide == KmPlate.OrientationType.Top)
                    {
                        Vector3d vSide = Vector3d.Identity;

                        Curve3d segment = m_polyExternalContour_xy.Segments[1];
                        if ((object)segment != null)
                        {
                            vSide = GetVectorSegments(segment);
                            vSide = vSide.GetPerpendicularVector();
                        }
                        if (m_alignType == KmObject.KmAlignmentType.kInternal)
                            v = v + vSide * (m_rThickness / 2.0);
                        else if (m_alignType == KmObject.KmAlignmentType.kExternal)
                            v = v - vSide * (m_rThickness / 2.0);
                    }
                    return v;
                }
                double x = 0;
                double y = 0;

                // Picks the rectangle that the current view shows. Front shows Length×Width,
                // Top/Bottom show Length×Thickness, Left/Right show Thickness×Width. Example: a
                // Top view of a plate 200 long and 10 thick aligns a 200×10 box.
                switch (m_viewSide)
                {
                    case KmPlate.OrientationType.Front:
                        x = Length;
                        y = Width;
                        break;
                    case KmPlate.OrientationType.Top:
                    case KmPlate.OrientationType.Bottom:
                        x = Length;
                        y = Thickness;
                        break;
                    case KmPlate.OrientationType.Left:
                    case KmPlate.OrientationType.Right:
                        x = Thickness;
                        y = Width;
                        break;
                }

                KmObject.KmAlignmentType kmAlignStart = KmObject.KmAlignmentType.kLeftBottom;//стартовое выравнивание
                // The offset is measured from the left-bottom corner of that box, which is where
                // flat geometry starts, to the point chosen by m_alignType.
                v = KmObject.GetAlignmentProfileOffset(Pelvira.Objects.McParametricObject.ViewType.OrthoXY, kmAlignStart, m_alignType, x, y);
                return v;
            }
        }
        #endregion




        #region  Геометрия
        /// <summary>
        /// Получение минимального и максимального размера среди коллекции полилиний
        /// </summary>
        /// <param name="listPlines_lcs">Полилинии, для которых необходимо найти экстремумы</param>
        /// <returns>Массив, состоящий из 2 точек. Первая = минимальный размер по X и Y, Вторая = максимальный размер по X и Y</returns>
        Point3d[] GetMinMaxPointsFromPolilines(List<Polyline3d> listPlines_lcs)
        {
            // Element 0 holds the minimum X and Y and element 1 the maximum. Z is dropped and both
            // points get Z = 0.
            Point3d[] points = new Point3d[2];

            // The extremes start at the opposite ends of the double range. With an empty list, or
            // polylines with no points, the result keeps min = MaxValue and max = MinValue.
            double minx = double.MaxValue, miny = double.MaxValue;
            double maxx = double.MinValue, maxy = double.MinValue;

            foreach (Polyline3d pline in listPlines_lcs)
            {
                foreach (Point3d p in pline.Points)
                {
                    // Comparisons use FGT and FLT with KmUtil.dTol rather than plain > and <.
                    if (p.X.FGT(maxx, KmUtil.dTol)) maxx = p.X;
                    if (p.Y.FGT(maxy, KmUtil.dTol)) maxy = p.Y;

                    if (p.X.FLT(minx, KmUtil.dTol)) minx = p.X;
                    if (p.Y.FLT(miny, KmUtil.dTol)) miny = p.Y;
                }
            }

            points[0] = new Point3d(minx, miny, 0);
            points[1] = new Point3d(maxx, maxy, 0);

            return points;
        }
        /// <summary>
        /// Получение габаритов для гнутой детали
        /// </summary>
        /// <returns>Габарит внешнего контура с учетом толщины</returns>
        private BoundBlock GetBoundsCurvedPlate()
        {
            // A null contour returns the bound exactly as constructed, with no extent set.
            BoundBlock bounds = new BoundBlock(true);
            if (m_polyExternalContour_xy == null)
                return bounds;

            // The external contour is treated as the centre line of the bent sheet. Offsetting it
            // by ±half the thickness gives both faces. Example: thickness 8 gives offsets of +4
            // and -4, and the bound covers all three lines.
            double halfThickness = m_rThickness / 2.0;
            Polyline3d polyOffsetPos = OffsetPolyline(m_polyExternalContour_xy, halfThickness);
            Polyline3d polyOffsetNeg = OffsetPolyline(m_polyExternalContour_xy, -halfThickness);
            List<Polyline3d> plines = new List<Polyline3d>() { m_polyExternalContour_xy, polyOffsetPos, polyOffsetNeg };

            Point3d[] minMax = GetMinMaxPointsFromPolilines(plines);
            bounds.Set(minMax[0], minMax[1]);
            return bounds;
        }

        /// <summary>
        /// Смещает полилинии так, чтобы базовая точка габарита гнутой детали оказалась в начале координат
        /// </summary>
        /// <param name="basePlines">Полилинии для смещения (заменяются смещенными)</param>
        /// <param name="srcBound">Исходный габарит гнутой детали</param>
        /// <returns>Смещенные полилинии</returns>
        private List<Polyline3d> GetBasePolyInZeroCoords(List<Polyline3d> basePlines, out BoundBlock srcBound)
        {
            List<Polyline3d> result = new List<Polyline3d>();

            // The bound always comes from the member external contour, whatever polylines are
            // passed in.
            srcBound = GetBoundsCurvedPlate();

            double dx = 0;
            double dy = 0;
            // Each coordinate of the base point that KmUtil.Equ treats as zero is skipped.
            // Example: base point (-50, 12) gives a displacement of (50, -12), which moves the
            // base point to the origin.
            if (!KmUtil.Equ(srcBound.BasePoint.X, 0))
                dx = srcBound.BasePoint.X;
            if (!KmUtil.Equ(srcBound.BasePoint.Y, 0))
                dy = srcBound.BasePoint.Y;

            Vector3d vX = -Vector3d.XAxis * dx;
            Vector3d vY = -Vector3d.YAxis * dy;
            Matrix3d mtxMove = Matrix3d.Displacement(vX + vY);

            for (int i = 0; i < basePlines.Count; i++)
            {
                // Each entry of basePlines is overwritten with its moved copy, so the caller's
                // list and the returned list hold the same moved polylines.
                basePlines[i] = basePlines[i].TransformBy(mtxMove) as Polyline3d;
                result.Add(basePlines[i]);
            }
            return result;
        }

        /// <summary>
        /// Линии начала и конца гиба гнутой детали на боковых видах и на виде спереди
        /// </summary>
        /// <param name="sidePline">Контур детали на данном виде</param>
        /// <param name="viewType">Ориентация вида</param>
        /// <returns>Список линий</returns>
        private List<EntityGeometry> GetStartEndLinesForCurvedPlate(Polyline3d sidePline, KmPlate.OrientationType viewType)
        {
            List<EntityGeometry> listLines = new List<EntityGeometry>();
            // Bend lines are produced only for curved plates in Front, Left or Right views. A null
            // side contour or a disabled ShowGeomLineOnProjection also gives an empty list.
            if (m_contourType != KmContourType.ncontourCurved || viewType == KmPlate.OrientationType.Top || viewType == KmPlate.OrientationType.Bottom)
                return listLines;
            if (sidePline == null)
                return listLines;
            if (!ShowGeomLineOnProjection)
                return listLines;

            double halfThickness = m_rThickness / 2.0;
            // Works on a clone so the member contour is never moved. For the Right view the clone
            // is rotated by π about Y around the centre of the side contour's bounds.
            Polyline3d polyBase = m_polyExternalContour_xy.Clone() as Polyline3d;
            if (viewType == KmPlate.OrientationType.Right)
            {
                Matrix3d mtxRotate = Matrix3d.Rotation(Math.PI, Vector3d.YAxis, sidePline.boundBlock().Center);
                polyBase.TransformBy(mtxRotate);
            }

            // линия по двум точкам пересечения с контуром
            Func<Polyline3d, Line3d, int, EntityGeometry> makeIntersectionLine = (plineParam, intersectLine, iLineType) =>
            {
                List<Point3d> points;
                // A line is made only when the infinite line crosses the side contour at exactly
                // two points. Any other count gives null, and that point is skipped.
                if (plineParam.IntersectWith(intersectLine, out points, KmUtil.Tol) && points.Count == 2)
                    return new EntityGeometry(new LineSeg3d(points[0], points[1])) { LineType = iLineType };
                return null;
            };

            // тип линии: если луч пересекает другие контуры, линия невидимая
            Func<List<Polyline3d>, Point3d, Vector3d, int> getLineType = (basePlines, pointOnPline, vectorDir) =>
            {
                // The probe runs from the point along vectorDir. Line type 5 is returned when the
                // probe crosses any of the polylines at a point other than its own start. A single
                // hit that equals the start point counts as no crossing, and the test is exact
                // equality.
                LineSeg3d segment = new LineSeg3d(pointOnPline, vectorDir);
                int lineType = 0;
                foreach (Polyline3d pline in basePlines)
                {
                    List<Point3d> points;
                    if (pline.IntersectWith(segment, out points, KmUtil.Tol))
                    {
                        if (points.Count != 1 || !points.Contains(pointOnPline))
                        {
                            if (points.Count > 0)
                            {
                                lineType = 5;
                                break;
                            }
                        }
                    }
                }
                return lineType;
            };

            Polyline3d polyOffsetPos = OffsetPolyline(polyBase, halfThickness);
            Polyline3d polyOffsetNeg = OffsetPolyline(polyBase, -halfThickness);
            List<Polyline3d> basePolys = new List<Polyline3d>() { polyBase, polyOffsetPos, polyOffsetNeg };
            BoundBlock bounds;
            // The centre line and both faces are moved so that the bound's base point sits at the
            // origin, and the size of that bound sets the shift below.
            basePolys = GetBasePolyInZeroCoords(basePolys, out bounds);
            double sizeX = bounds.SizeByX;
            double sizeY = bounds.SizeByY;

            // сдвигаем контуры за пределы габарита на 100 мм
            Matrix3d mtxShift;
            // The contours are moved past the bound by its size plus 100 mm: along X for side
            // views, along Y for Front. Example: sizeX = 250 gives a shift of 350 along X.
            if (viewType != KmPlate.OrientationType.Front)
                mtxShift = Matrix3d.Displacement(Vector3d.XAxis * sizeX + Vector3d.XAxis * 100.0);
            else
                mtxShift = Matrix3d.Displacement(Vector3d.YAxis * sizeY + Vector3d.YAxis * 100.0);

            List<Polyline3d> shiftedPolys = new List<Polyline3d>();
            foreach (Polyline3d pline in basePolys)
                shiftedPolys.Add(pline.TransformBy(mtxShift) as Polyline3d);

            // For side views the probe runs back along -X for the length of the centre line. For
            // Front it runs along -Y for sizeY + 100, the same distance the contours were shifted.
            Vector3d vDir = -Vector3d.XAxis * polyBase.Length;
            if (viewType == KmPlate.OrientationType.Front)
                vDir = -Vector3d.YAxis * (sizeY + 100.0);

            // The ends of the two face offsets (indices 1 and 2) mark where the bend starts and
            // ends, giving up to four lines.
            Point3d[] linePoints = new Point3d[]
            {
                shiftedPolys[1].StartPoint, shiftedPolys[2].StartPoint,
                shiftedPolys[1].EndPoint, shiftedPolys[2].EndPoint
            };
            foreach (Point3d pt in linePoints)
            {
                // The line direction is normalised, but the full vDir is passed to the line-type
                // test so the probe covers the whole distance.
                Line3d line = new Line3d(pt, vDir.Normal);
                int lineType = getLineType(shiftedPolys, pt, vDir);
                EntityGeometry geom = makeIntersectionLine(sidePline, line, lineType);
                if (geom != null)
                    listLines.Add(geom);
            }
            return listLines;
        }

        /// <summary>
        /// Получение точной 2d проекции детали из 3d модели вида-владельца
        /// </summary>
        /// <param name="arrGeoms">Геометрия проекции в системе координат объекта</param>
        /// <returns>Удалось ли получить проекцию</returns>
        internal bool Get2dProjectionFrom3dModel(out List<EntityGeometry> arrGeoms)
        {
            // The list is created before any check, so callers get an empty list and false when
            // exact projection is off or there is no host view.
            arrGeoms = new List<EntityGeometry>();
            if (!Is2dExactProjection)
                return false;

            KmViewInstance viewHost = HostViewInst;
            if (viewHost == null)
                return false;

            // проекция 3d тела на вид
            arrGeoms = viewHost.Get2dProjectionFrom3dModel(base.ID, false);

            Matrix3d mtxECS;
            // Each projected entity is mapped through the inverse of the object's ECS, which
            // brings it into the object's own coordinates.
            GetECS(out mtxECS);
            foreach (EntityGeometry geom in arrGeoms)
            {
                geom.TransformBy(mtxECS.Inverse());
            }


            // Returns true even when the host view returned no geometry.
            return true;
        }


        /// <summary>
        /// Геометрия для гнутой детали (для трех основных видов). 
        /// Контур детали и контуры отверстий.
        /// </summary>
        /// <returns>Список геометрии</returns>
        private List<EntityGeometry> GetCurvedPlateGeometry()
        {
            List<EntityGeometry> arrCurvedGeom = new List<EntityGeometry>();
            // Flat plates get an empty list here, because MakePlateGeometry builds their contours
            // itself.
            if (m_contourType != KmContourType.ncontourCurved)
                return arrCurvedGeom;


            // Top and Bottom views show the bent centre line itself, followed by the extra
            // contours from GetContour.
            if (m_viewSide == KmPlate.OrientationType.Top || m_viewSide == KmPlate.OrientationType.Bottom)
            {
                //создание и добавление внешнего контура
                arrCurvedGeom.Add(new EntityGeometry(m_polyExternalContour_xy));

                //добавление контуров
                List<EntityGeometry> unsortedCntrs = GetContour();
                arrCurvedGeom.AddRange(unsortedCntrs);
            }
            else if (m_viewSide == KmPlate.OrientationType.Left || m_viewSide == KmPlate.OrientationType.Right)
            {
                // Side views show a rectangle from the origin to the bound's second direction plus
                // the width along X. Example: a Direction2 of (0,40,0) and width 300 give
                // (0,0)–(300,40). The map must already hold an entry for the current view.
                BoundBlock bb = GetBoundsCurvedPlate();
                Point3d p2 = Point3d.Origin;
                p2 = p2 + bb.Direction2 + Vector3d.XAxis * m_rWidth;
                Polyline3d pl = Polyline3d.CreateRectangle(Point3d.Origin, p2);

                // The rectangle is saved as the view's external contour, so later readers of the
                // per-view contours see the outline that was drawn.
                m_orientationContoursForCurvedPlate[m_viewSide].ExternalContour = pl;
                arrCurvedGeom.Add(new EntityGeometry(pl));// основной контур

                //контуры отверстий
                foreach (Polyline3d polyIn in m_orientationContoursForCurvedPlate[m_viewSide].HolesContours)
                    arrCurvedGeom.Add(new EntityGeometry(polyIn));
            }
            else if (m_viewSide == KmPlate.OrientationType.Front)
            {
                BoundBlock bb = GetBoundsCurvedPlate();

                Point3d pt = Point3d.Origin;

                // Front uses the bound's first direction plus the width along Y, so the rectangle
                // spans the developed extent by the width.
                pt = pt + bb.Direction1 + Vector3d.YAxis * m_rWidth;
                Polyline3d pl = Polyline3d.CreateRectangle(Point3d.Origin, pt);
                m_orientationContoursForCurvedPlate[m_viewSide].ExternalContour = pl;
                arrCurvedGeom.Add(new EntityGeometry(pl));// основной контур

                
                foreach (Polyline3d polyIn in m_orientationContoursForCurvedPlate[m_viewSide].HolesContours)
                    arrCurvedGeom.Add(new EntityGeometry(polyIn));


            }

            return arrCurvedGeom;
        }





        /// <summary>
        /// Создает список геометрии, который отображает данный объект
        /// </summary>
        /// <param name="bApply2dOrientation">применять ли ориентацию для 2д –
        /// если нет, то будет отображение только основного развертки</param>
        /// <param name="bApplyAlignment">применять ли смещение выравнивания</param>
        /// <returns>
        /// Список геометрии агрегата для отображения
        /// </returns>
        public List<EntityGeometry> MakePlateGeometry(bool bApply2dOrientation, bool bApplyAlignment)
        {
            // An empty external contour is first rebuilt as a rectangle, so the flat branches
            // always have an outline to draw.
            List<EntityGeometry> retList = new List<EntityGeometry>();
            if (m_polyExternalContour_xy.Points.Count == 0)
                MakeContourAsRect(false);
            List<Polyline3d> mappingPolys = new List<Polyline3d>();

            if (m_contourType == KmContourType.ncontourCurved)
            {
                retList.AddRange(GetCurvedPlateGeometry());

                // For bent plates the overlay outline is rebuilt from the generated geometry
                // rather than taken from a stored polyline.
                var cb = new ContourBuilder();
                var outerContour = cb.GetOuterContour(retList, KmUtil.dTol);// внешний контур плиты
                if (outerContour != null)
                    mappingPolys.Add(outerContour);

                // Only primitive curved types in Top and Bottom views also get an inner contour,
                // found around the centre of the geometry's orthogonal bounds.
                if ((m_viewSide == KmPlate.OrientationType.Top || m_viewSide == KmPlate.OrientationType.Bottom) &&
                    (m_curvedType == CurvedType.PrimitiveClosed || m_curvedType == CurvedType.PrimitiveOpen))//для примитивов внутренний контур
                {
                    var bb = KmUtil.GetOrthoBounds(retList, false);// габарит геометрии
                    var innerContour = cb.GetInnerContour(bb.Center, retList);// внутренний контур вокруг центра габарита
                    if (innerContour != null)
                        mappingPolys.Add(innerContour);
                }
            }
            else if (!bApply2dOrientation || (bApply2dOrientation && m_viewSide == KmPlate.OrientationType.Front))
            {
                retList.Add(new EntityGeometry(m_polyExternalContour_xy));
                foreach (Polyline3d polyIn in m_listPolyIntHoles_xy)
                    retList.Add(new EntityGeometry(polyIn));
            }
            else if (bApply2dOrientation)
            {
                // The other flat views show a single rectangle. CalcContourLWSizes fills the min
                // and max along length and width. Left/Right use the thickness × width span, and
                // Top/Bottom use the length span × thickness.
                double bndL;
                double bndW;
                double[] arrMinMaxL = new double[2] { 0, 0 }; ;
                double[] arrMinMaxW = new double[2] { 0, 0 }; ;

                CalcContourLWSizes(out bndL, out bndW, arrMinMaxL, arrMinMaxW);

                if (m_viewSide == KmPlate.OrientationType.Left || m_viewSide == KmPlate.OrientationType.Right)
                {
                    Polyline3d polyRect = Polyline3d.CreateRectangle(new Point3d(0, arrMinMaxW[0], 0), new Point3d(m_rThickness, arrMinMaxW[1], 0));
                    retList.Add(new EntityGeometry(polyRect));
                }
                else if (m_viewSide == KmPlate.OrientationType.Top || m_viewSide == KmPlate.OrientationType.Bottom)
                {
                    Polyline3d polyRect = Polyline3d.CreateRectangle(new Point3d(arrMinMaxL[0], 0, 0), new Point3d(arrMinMaxL[1], m_rThickness, 0));
                    retList.Add(new EntityGeometry(polyRect));
                }
            }

            // The alignment shift is applied to every entity in the list, and only when it is not
            // zero length.
            if (bApplyAlignment)
            {
                Vector3d offsetVec = GetAlignOffset();
                if (!offsetVec.IsZeroLength())
                {
                    Matrix3d offMat = Matrix3d.Displacement(offsetVec);
                    foreach (var geom in retList)
                        geom.TransformBy(offMat);
                }
            }
            // With no outline found, the first entity's polyline becomes the outline, so the list
            // must hold at least one entity at this point.
            if (mappingPolys.Count < 1)
            {
                mappingPolys.Add(retList[0].Polyline);
            }
            // The first outline must go through SetOverlayContours because that call clears
            // Contours. Later outlines are appended after it, and only in 2D.
            for (int i = 0; i < mappingPolys.Count; i++)
            {
                if (i == 0)
                    SetOverlayContours(mappingPolys[i]);
                else if (!Is3d)
                    Contours.Add(mappingPolys[i]);
            }

            //если нужно отображать заливку для данной детали
            if (m_fillingType != FillingType.Null)
            {
                // The fill is a clone of the hatch settings with the outlines as its contours. It
                // is appended last, so it never becomes retList[0].
                bool bGradientFill = m_fillingType == FillingType.Gradient;

                EntityGeometry fillingGeometry = (EntityGeometry)m_hatchSettings.Clone();
                fillingGeometry.HatchGeom.ObjType = bGradientFill ? ObjectType.GradientHatch : ObjectType.SolidHatch;
                fillingGeometry.HatchGeom.Contours = mappingPolys;
                retList.Add(fillingGeometry);
            }
            return retList;
        }

        /// <summary>
        /// Устанавливает внешний и внутренние контуры для объекта
        /// </summary>
        /// <param name="externalContour">Внешний контур данного объекта</param>
        void SetOverlayContours(Polyline3d externalContour)
        {
            // Contours is always cleared. In 3D the method returns before SelfContours is touched.
            Contours.Clear();
            if (Is3d)
                return;

            Contours.Add(externalContour);

            SelfContours.Clear();
            if (m_contourType == KmContourType.ncontourCurved)
            {
                // For bent plates the holes come from the entry for the current view. A null or
                // empty map leaves SelfContours empty.
                if (m_orientationContoursForCurvedPlate == null || m_orientationContoursForCurvedPlate.Count == 0)
                    return;

                List<Polyline3d> listHoles = m_orientationContoursForCurvedPlate[m_viewSide].HolesContours;
                SelfContours.AddRange(listHoles);
            }
            else if (m_viewSide == KmPlate.OrientationType.Front && m_listPolyIntHoles_xy.Count > 0)
            {
                SelfContours.AddRange(m_listPolyIntHoles_xy);
            }
        }

        /// <summary>
        /// Применяет цвета граней и ребер из настроек группы к 3d телу
        /// </summary>
        /// <param name="sb">3d тело детали</param>
        /// <returns>результат выполнения метода</returns>
        public bool ApplyColorsTo3dSolidBody(SolidBody sb)
        {
            // Returns false, changing nothing, in 2D or when the solid is null.
            if (!Is3d || (object)sb == null)
                return false;

            // Both colours default to ByObject. They change only when a project and a host group
            // are both present, in which case the group supplies face and edge colours for this
            // object type.
            System.Drawing.Color colorEdges = Pelvira.Constants.Colors.ByObject;
            System.Drawing.Color colorFaces = Pelvira.Constants.Colors.ByObject;

            KmProject kmPrj = KmProj;
            KmGroup kmGroup = HostGroup;
            if (kmPrj != null && kmGroup != null)
                kmGroup.GetFacesEdgesColorFor3dObjects(ObjTypeID, out colorFaces, out colorEdges);

            // The colours are written to the solid in every case that reaches this point, so a
            // solid with no group gets ByObject colours.
            sb.FacesColor = colorFaces;
            sb.EdgesColor = colorEdges;

            return true;
        }
        #endregion

    }
}
