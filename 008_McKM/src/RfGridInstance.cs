/*
 * Holds the state of a reinforcement grid made of two InnerDistribution objects: the vertical one
 * runs along the X axis and gives Length, and the horizontal one runs along the Y axis and gives
 * Width. It also holds projection, presentation, alignment and grid-type settings. Public
 * properties forward writes to Set* methods. These return false when the value is unchanged or
 * TryModify fails; otherwise they store the value and OR change bits into m_StateFlags, often also
 * setting m__bRebuildGeometry. Size, offset and standard setters snap values through Restrictions
 * and then call FitGridToAllRestrictions. Project data such as part position, calculation mode and
 * object type lives in a bound RfMetaGrid reached through the cached m__guidMO, and the host view
 * is cached in m_IdHostView.
 */
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Constants;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Projects;
using Pelvira.Runtime;
using Pelvira.Text;
using System;
using System.Collections.Generic;
using System.Linq;
using ObjectOverlays = Pelvira.Constants.ObjectOverlays;

namespace McKM
{
	[CustomEntity("{8EA8CEEE-C3C1-4A67-8E8E-490104E91984}", "RfGridInstance", "McKM.Resources.Strings.resources/RfGridClsName")]
    public partial class RfGridInstance : McOverlappedBase, IMcDynamicProperties, IRfGenericObjInst, IRfDependedObjectsUpdater
    {
        public static bool s_bWidthInitByUser = false;       // пользователь явно задавал шаблонную ширину в плане
        public static bool s_bLengthInitByUser = false;      // пользователь явно задавал шаблонную длину в плане
        internal bool m__bCopyToAnotherGrp = false;          // объект копируется в другую группу
        private bool m_IsCycleInsertion = false;             // вставка сетки выполняется циклическим образом или в несколько шагов
        private bool m_IsMultipleInsertion = false;          // вставка сетки выполняется в несколько шагов
        private bool m_IsEditDlgClosedByEscape = false;      // диалог редактирования параметров закрылся по нажатию клавиши Escape
        private bool m_IsEditDialogClosed = false;           // диалог редактирования параметров уже закрылся
        internal bool m__bInInitialEdit = false;             // объект создаётся и редактируется диалоговым окном
        
        private InputJig m_jig = null;
        /// <summary>
        /// Setters OR bits into this field rather than assigning it, so several pending kinds of
        /// change (geometry, mark note) accumulate until they are processed.
        /// </summary>
        private RfStateFlags m_StateFlags = RfStateFlags.None;
        /// <summary>
        /// Created in the constructor with direction X and the dimension side switched off; Length
        /// and VerticalDisplacement read straight from it, so it must never be null after
        /// construction.
        /// </summary>
        private InnerDistribution m_verticalDistrib = null;
        /// <summary>
        /// Created in the constructor with direction Y; Width reads its distribution length, and
        /// GOST grids keep its start and end offsets equal to m_rHorizontalDistrGostOffset.
        /// </summary>
        private InnerDistribution m_horizontalDistrib = null;
        private RfPresentationMode m_presentationMode = RfPresentationMode.WithAllBars;
        private RfProjectionView m_projection = RfProjectionView.None;
        /// <summary>
        /// Written by SetHorizontalDistribGostOffsets and by SetWidth when the grid is not
        /// Rectangular, and always applied to both the start and the end offset of the horizontal
        /// distribution.
        /// </summary>
        private double m_rHorizontalDistrGostOffset = 0;       // в этом параметре хранится отступ горизонтального распределения от краёв сетки. Этот параметр используется для сеток ГОСТ-Р, в которых горизонтальное распределение всегда равно по длине вертикальному
        private RfAlignmentMode m_aligment = RfAlignmentMode.ByNone; 
        private RfGridType m_gridType = RfGridType.Rectangular;
        private bool m_bShowCutBorders = true;
        private bool m_bShowDimensions = true;
        private bool m_bUseCutInSpec = true;
        private RfGridMarkType m_markType = RfGridMarkType.ByDetails;
        /// <summary>
        /// Raised by the projection, dimension, presentation and alignment setters;
        /// SetShowCutBorders and SetBarViewType raise only the GeometryChanged flag and leave this
        /// untouched.
        /// </summary>
        private bool m__bRebuildGeometry = true;
                
        private string m__strID = "";                         // идентификатор объекта, который используется Модулем построения спецификации для привязки сеток к чертежам
        private RfGridGostRestrictions m__gridRestrictions = null; 
        private bool m__bIsFitGridNow = false;
        protected bool m__bInPlaceMode;
        private RfBarInstance.ViewType m_barView = RfBarInstance.ViewType.SimpleContour;
        /// <summary>
        /// A non-empty list is what makes IsCutGrid true, which in turn gates
        /// IsCutUseInSpecification and the rebinding branch of SetPartPosition.
        /// </summary>
        public List<CutContoursData> m_listCutContours = new List<CutContoursData>();
        private string m_sStandard = "";
        protected Matrix3d m_tfm = Matrix3d.Identity;

        internal bool IsCycleInsertion { get { return m_IsCycleInsertion; } set { m_IsCycleInsertion = value; } }
        internal bool IsMultipleInsertion { get { return m_IsMultipleInsertion; } set { m_IsMultipleInsertion = value; } }
        internal bool IsEditDlgClosedByEscape { get { return m_IsEditDlgClosedByEscape; } set { m_IsEditDlgClosedByEscape = value; } }
        
        public bool InPlaceMode { get { return m__bInPlaceMode; } }
        public RfGridGostRestrictions Restrictions { get { return m__gridRestrictions; } }

        /// <summary>
        /// Reads from the vertical distribution; writes are snapped to the nearest allowed vertical
        /// offset in SetVerticalDisplacement before being applied.
        /// </summary>
        public double VerticalDisplacement
        {
            get { return m_verticalDistrib.VerticalDisplacement; }
            set { SetVerticalDisplacement(value); }
        }
        public bool IsCutGrid { get { return m_listCutContours.Count > 0; } }

        public RfAlignmentMode Aligment
        {
            get { return m_aligment; }
            set { SetAligment(value); }
        }
        public string Standard
        {
            get { return m_sStandard; }
            set { SetStandard(value); }
        }
        public RfGridType GridType
        {
            get { return m_gridType; }
            set { SetGridType(value); }
        }
        /// <summary>
        /// Writes are clamped and converted into a step count plus symmetric offsets by SetLength,
        /// so the stored length can differ from the value assigned.
        /// </summary>
        public double Length
        {
            get { return m_verticalDistrib.GetDistribLength(); }
            set { SetLength(value); }
        }
        public double Width
        {
            get { return m_horizontalDistrib.GetDistribLength(); }
            set { SetWidth(value); }
        }

        public InnerDistribution HorizontalDistribution { get { return m_horizontalDistrib; } }
        public InnerDistribution VerticalDistribution { get { return m_verticalDistrib; } }

        public RfPresentationMode PresentationMode
        {
            get { return m_presentationMode; }
            set { SetPresentationMode(value); }
        }
        public RfProjectionView Projection
        {
            get { return m_projection; }
            set { SetProjectionView(value); }
        }

        public RfCalculationMode CalcMode
        {
            get { return GetCalculationMode(); }
            set { SetCalculationMode(value); }
        }
        public RfBarInstance.ViewType BarViewType 
        {
            get { return m_barView; }
            set { SetBarViewType(value); }
        }
        public bool ShowCutBorders
        {
            get { return m_bShowCutBorders; }
            set { SetShowCutBorders(value); }
        }
        public bool ShowDimensions
        {
            get { return m_bShowDimensions; }
            set { SetShowDimensions(value); }
        }
        public RfGridMarkType MarkType
        {
            get { return m_markType; }
            set { SetMarkType(value); }
        }
                
        /// <summary>
        /// Hides the base static TypeID so that callers asking this type get the GUID registered
        /// for RfGridInstance.
        /// </summary>
        public new static Guid TypeID{ get{return McCustomBase.GetTypeID(typeof(RfGridInstance));} }

        public bool IsProjectOk { get { return RfExtensions.IsProjectOk(this); } }
        
        /// <summary>   Использовать ли объект в спецификации. Если объект используется для резки, то тип объекта должен быть RfGridType.Rectangular </summary>
        public bool UseCutInSpec { get { return m_bUseCutInSpec; } }
        /// <summary>
        /// Resolves the bound meta object in two stages: first by the cached m__guidMO through the
        /// project node, then by the entity's project node binding, caching the found ID. If any
        /// exception is thrown, null is returned.
        /// </summary>
        public RfMetaGrid RfMetaObj
        {
            get
            {
                try
                {
                    RfMetaGrid metaObj;
                    // A cached GUID whose node is no longer found in the project does not stop the
                    // lookup; control falls through to the binding-based search below.
                    if (m__guidMO != Guid.Empty)
                    {
                        McProject prj = RfExtensions.GetProject(DbEntity);
                        if (prj != null)
                        {
                            McPrjNode node = prj.GetNode(m__guidMO) as McPrjNode;
                            if (node != null)
                                return new RfMetaGrid(node);
                        }
                    }
                    // Reached when there is no cached GUID or it did not resolve; a hit refreshes
                    // the cache so that later reads take the faster first path.
                    metaObj = RfMetaObject.GetBoundMetaObject(DbEntity.ProjectNode) as RfMetaGrid;
                    if (metaObj != null)
                        m__guidMO = metaObj.ID.ToGuid();
                    return metaObj; 
                }
                catch{}
                return null;
            }
        }
        public KmGroup HostGroup
        {
            get
            {
                RfMetaGrid metaObj = RfMetaObj;
                if (metaObj == null)
                    return null;
                return metaObj.HostGroup;
            }
        }
        /// <summary>
        /// Resolves the host view lazily. The lookup runs only while the cached ID is null and the
        /// object itself has an ID, so a failed lookup is retried on the next access.
        /// </summary>
        public KmViewInstance HostViewInst
        {
            get
            {
                if (m_IdHostView.IsNull)
                {
                    McObjectId objId = this.ID;
                    McObjectId hostInstId;
                    if (!objId.IsNull && RfUtil.TryGetProjectHostView(DbEntity, out hostInstId))
                        m_IdHostView = hostInstId;
                }
                return m_IdHostView.GetObject() as KmViewInstance;
            }
        }

        private McObjectId m_IdHostView = McObjectId.Null;  // идентификатор дочернего объекта внутри документа
        internal Guid m__guidMO = Guid.Empty;               // идентификатор объекта проекта, к которомй осуществляется over-clip объекта сетки
        public RfGridInstance()
            : this(CreateObjectFlags.None)
        { }
        public RfGridInstance(CreateObjectFlags flags)
            : this(flags, ObjectOverlays.OverlayModeEnum.Standard)
        { }
		/// <summary>
		/// GOST tables are refreshed before the distributions are created, and InitGridRestrictions
		/// runs only after both distributions exist and have their default sizes.
		/// </summary>
		public RfGridInstance(CreateObjectFlags flags, ObjectOverlays.OverlayModeEnum mode)
			: base(mode)
		{
            RfGridGost.TryUpdateGostsFromDB();
            m_horizontalDistrib = new InnerDistribution(this, RfGridDistribDirection.Horizontal);
            m_horizontalDistrib.SetDirection(Vector3d.YAxis);
            m_verticalDistrib = new InnerDistribution(this, RfGridDistribDirection.Vertical);
            m_verticalDistrib.SetDirection(Vector3d.XAxis);
            m_verticalDistrib.SetDimensionSide(false);
            // Default bar sizes are assigned only when the bar GOST tables are loaded; otherwise
            // each distribution keeps whatever sizes it created itself.
            if (RfBarGost.GostsInitialized)
            {
                m_horizontalDistrib.SetRfGostSizes(RfBarGost.DefaultGostSizes);
                m_verticalDistrib.SetRfGostSizes(RfBarGost.DefaultGostSizes);
            }

            InitGridRestrictions();
            SysFlags |= SysFlag.ViewDraw;           //  объект чертится только в Layout и НЕ чертится в Model    

            // Unless FlagCreateNonDefault is passed, the scales are taken from the current style,
            // and layer, colour, line weight and line type come from numbered settings with the
            // shown fallbacks.
            if ((flags & CreateObjectFlags.FlagCreateNonDefault) != CreateObjectFlags.FlagCreateNonDefault)
            {
                DbEntity.Scale = McObjectManager.CurrentStyle.Scale;
                DbEntity.DScale = McObjectManager.CurrentStyle.MeasureScale;
                DbEntity.Layer = RfUtil.GetPMStringParamOrDefault(30010, "");
                DbEntity.Color = RfUtil.GetPMColorParamOrDefault(30015, Colors.ByObject);
                DbEntity.LineWeight = RfUtil.GetPMInt32ParamOrDefault(30016, LineWeights.ByObject);
                DbEntity.LineTypeName = RfUtil.GetPMStringParamOrDefault(30017, "");
            }
		}
        public McDbEntity GetDbEntity() { return DbEntity; }
        public RfMetaObject GetRfMetaObj() { return RfMetaObj; }
        /// <summary>
        /// Any value other than Vertical or Horizontal yields null, which the callers below treat
        /// as failure (0 or false).
        /// </summary>
        public InnerDistribution GetDistribution(RfGridDistribDirection dir)
        {
            switch (dir)
            {
                case RfGridDistribDirection.Vertical:
                    return VerticalDistribution;
                case RfGridDistribDirection.Horizontal:
                    return HorizontalDistribution;
                default:
                    return null;
            }
        }
        /// <summary>
        /// Unknown directions are returned unchanged instead of being swapped.
        /// </summary>
        public static RfGridDistribDirection GetOppostiteDirection(RfGridDistribDirection dir)
        {
            switch (dir)
            {
                case RfGridDistribDirection.Vertical:
                    return RfGridDistribDirection.Horizontal;
                case RfGridDistribDirection.Horizontal:
                    return RfGridDistribDirection.Vertical;
                default:
                    return dir;
            }
        }
        /// <param name="dir"> Здесь указывается изначальное направление распределения, а не оппозитное. Например, для получения диаметра по вертикали в качестве dir нужно указать vertical </param>
        public double GetBarDiameter(RfGridDistribDirection dir)
        {
            var distr = GetDistribution(dir);
            if (distr == null)
                return 0;
            return distr.Diameter;
        }
        /// <summary>
        /// Builds the grid label as rich text in up to four parts: the grid-type prefix, a fraction
        /// of horizontal over vertical bar data, the size pair, and a fraction of offsets. Every
        /// number is rounded to an integer except the sizes, which keep up to two decimals.
        /// </summary>
        public string GetGostName()
        {
            var hdisrt = HorizontalDistribution;
            var vdistr = VerticalDistribution;
            var vDiam = Math.Round(vdistr.Diameter).ToString();
            var hDiam = Math.Round(hdisrt.Diameter).ToString();
            char[] charsToRemove = new char[] { ' ', '-' };
            // Spaces and hyphens are stripped from the class names, so for example "A 500-C"
            // becomes "A500C".
            var vRfClass = ReplaceCharacters(vdistr.RfClass, charsToRemove);
            var hRfClass = ReplaceCharacters(hdisrt.RfClass, charsToRemove);
            var vSz = Math.Round(vdistr.StepLength).ToString();
            var hSz = Math.Round(hdisrt.StepLength).ToString();
            double vAdtStep = vdistr.AdditionalStep;
            double hAdtStep = hdisrt.AdditionalStep;
            var vAdtStepString = Math.Round(vAdtStep).ToString();
            var hAdtStepString = Math.Round(hAdtStep).ToString();
            RichText text = new RichText();
            #region Вывод типа сетки А,В,С,D
            var gridType = GridType;
            if (gridType != RfGridType.Rectangular)
            {
                // The prefix is the numeric value of the enum followed by "C", and it is written
                // only for non-rectangular grids.
                var gridTypeStr = ((int)gridType) + "C";
                text.AppendText(gridTypeStr);
            }
            #endregion
            #region Вывод диаметра и класса арматуры в распределениях
            // Example: diameter 8, class "A500C", step 200 and additional step 0 give
            // "8A500C-200"; with an additional step of 100 the result is "8A500C-200(100) ",
            // including a trailing space.
            var topDistrEntity = hAdtStep.FEQ(0.0) ? $"{hDiam}{hRfClass}-{hSz}" : $"{hDiam}{hRfClass}-{hSz}({hAdtStepString}) ";
            var bottomDistrEntity = vAdtStep.FEQ(0.0) ? $"{vDiam}{vRfClass}-{vSz}" : $"{vDiam}{vRfClass}-{vSz}({vAdtStepString}) ";
            text.AddDivision(topDistrEntity, bottomDistrEntity, true);
            #endregion
            #region Вывод размерности сетки в мм
            // Both sizes are divided by 10 and rounded to two decimals, so a width of 2350 and a
            // length of 6000 give " 235x600 ", width first.
            var length = Math.Round(this.Length / 10, 2).ToString();
            var width = Math.Round(this.Width / 10, 2).ToString();
            var gridSizes = $" {width}x{length} ";
            text.AppendText(gridSizes);
            #endregion
            #region Вывод отступов сетки
            var vEndOffset = vdistr.EndOffset;
            var vStartOffset = vdistr.StartOffset;
            var hEndOffset = hdisrt.EndOffset;
            var hStartOffset = hdisrt.StartOffset;

            var vEndOffsetString = Math.Round(vEndOffset).ToString();
            var vStartOffsetString = Math.Round(vStartOffset).ToString();
            var hEndOffsetString = Math.Round(hEndOffset).ToString();
            var hStartOffsetString = Math.Round(hStartOffset).ToString();
            // Equal offsets collapse to one number, for example "25"; different ones print as
            // "start+end", for example 25 and 50 give "25+50".
            string vStr = !vEndOffset.FEQ(vStartOffset) ? $"{vStartOffsetString}+{vEndOffsetString}" : $"{vEndOffsetString}";
            string hStr = !hEndOffset.FEQ(hStartOffset) ? $"{hStartOffsetString}+{hEndOffsetString}" : $"{hEndOffsetString}";

            // The offset fraction is added only when at least one of the four offsets differs from
            // 25; when all four equal 25 it is left out.
            if (!hEndOffset.FEQ(25) || !hStartOffset.FEQ(25) || !vEndOffset.FEQ(25) || !vStartOffset.FEQ(25))
                text.AddDivision(vStr, hStr, true);
            #endregion
            return text.SourceText;
        }

        /// <summary>
        /// Removes every occurrence of each listed character and keeps the remaining characters in
        /// their original order.
        /// </summary>
        private static string ReplaceCharacters(string str, char[] charsToRemove) => new string(str.Where(ch1 => !charsToRemove.Any(ch2 => ch1 == ch2)).ToArray());

        /// <summary>
        /// The overhang of bars in direction dir is an offset of the opposite distribution,
        /// measured along the perpendicular to dir's own direction. The start end uses that
        /// perpendicular and the finishing end uses its negation.
        /// </summary>
        public double GetDistrOverhang(RfGridDistribDirection dir, bool start)
        {
            var currentDistr = GetDistribution(dir);

            dir = GetOppostiteDirection(dir);
            var oppDistrib = GetDistribution(dir);
            if (currentDistr == null || oppDistrib == null)
                return 0;
            var dirVector = currentDistr.Direction.GetPerpendicularVector();
            if (!start)
                dirVector = -dirVector;
            return oppDistrib.GetOffsetByDirection(dirVector);
        }
        public string GetPartPosition()
        {
            var metaObj = RfMetaObj;
            if (metaObj == null)
                return "";
            return metaObj.PartPosition;
        }
        public bool GetUseInSpecification()
        {
            return RfMetaObject.GetIncludeInCalc(DbEntity);
        }
        /// <summary>
        /// Without a bound meta object the mode defaults to BySeparatePosition, so the CalcMode
        /// getter never fails.
        /// </summary>
        public RfCalculationMode GetCalculationMode()
        {
            RfMetaGrid metaObj = RfMetaObj;
            if (metaObj == null)
                return RfCalculationMode.BySeparatePosition;
            return metaObj.CalcMode;
        }
        public string GetObjType()
        {
            var metaObj = RfMetaObj;
            if (metaObj == null)
                return "";
            return metaObj.GetObjectType();
        }

        /// <summary>
        /// The new meta grid is synced from this object and given the calculation mode read from
        /// the currently bound meta object (or the default), so a rebind keeps the old mode. The
        /// result is the outcome of binding the entity's project node.
        /// </summary>
        internal bool CreateMetaGridAndBindObject(KmGroup hostGroup, string sSubTypeId)
        {
            if (hostGroup == null)
                return false;
            RfMetaGrid mgrid = hostGroup.CreateRfMetaObject((int)RfMetaObject.eMetaClassId.Grid, sSubTypeId) as RfMetaGrid;
            if (mgrid == null)
                return false;
            mgrid.SyncWithObject(this);
            mgrid.SetCalcMode(GetCalculationMode());

            return mgrid.BindObject(DbEntity.ProjectNode, false);
        }
        /// <summary>
        /// Total mass is simply the sum of the two distributions' masses.
        /// </summary>
        public double GetMass()
        {
            return m_verticalDistrib.GetMass() + m_horizontalDistrib.GetMass();
        }
        /// <summary>
        /// True only when cut contours exist, the grid is Rectangular and the cut-in-spec flag is
        /// set.
        /// </summary>
        public bool IsCutUseInSpecification()
        {
            if (!IsCutGrid)
                return false;
            if (m_gridType != RfGridType.Rectangular)
                return false;
            return m_bUseCutInSpec;
        }

        /// <summary>
        /// Converts a world point into the grid's aligned local frame, using the inverse of the ECS
        /// premultiplied by the alignment offset for the current projection, and asks the
        /// distribution seen end-on for the nearest bar. Above and Below use the vertical
        /// distribution with +Y or -Y; Left and Right use the horizontal one with +X or -X. It
        /// returns -1 for None, Back or any other view.
        /// </summary>
        public int GetClosestBarIndexForCurrentProjection(Point3d point)
        {
            if (m_projection == RfProjectionView.None || m_projection == RfProjectionView.Back)
                return -1;
            Matrix3d gridTfm;
            this.GetECS(out gridTfm);
            Matrix3d alignTfm = GetALigmentOffsetMatrix(m_projection).PreMultiplyBy(gridTfm);
            Matrix3d tfm = alignTfm.Inverse();

            Point3d localPoint = point.TransformBy(tfm);
            int projNum = -1;
            switch (m_projection)
            {
                case RfProjectionView.Above:
                    projNum = m_verticalDistrib.GetClosestProjectionBarIndex(localPoint, m_presentationMode, Vector3d.YAxis);
                    break;

                case RfProjectionView.Below:
                    projNum = m_verticalDistrib.GetClosestProjectionBarIndex(localPoint, m_presentationMode, -Vector3d.YAxis);
                    break;

                case RfProjectionView.Left:
                    projNum = m_horizontalDistrib.GetClosestProjectionBarIndex(localPoint, m_presentationMode, Vector3d.XAxis);
                    break;

                case RfProjectionView.Right:
                    projNum = m_horizontalDistrib.GetClosestProjectionBarIndex(localPoint, m_presentationMode, -Vector3d.XAxis);
                    break;
            }
            return projNum;
        }

        /// <summary>
        /// The reverse of the lookup above: a bar's local centre is taken from the same
        /// distribution and view vector, then moved to world space with the same aligned ECS. The
        /// radius is half the bar diameter; unsupported views return false with the origin and 0.
        /// </summary>
        public bool GetBarParametersForCurrentProjection(int idx, out Point3d center, out double radius)
        {
            center = Point3d.Origin;
            radius = 0;
            bool bOk = true;
            switch (m_projection)
            {
                case RfProjectionView.Above:
                    center = m_verticalDistrib.GetProjectionBarLocalCenter(idx, m_presentationMode, Vector3d.YAxis);
                    radius = m_verticalDistrib.Diameter * 0.5;
                    break;
                case RfProjectionView.Below:
                    center = m_verticalDistrib.GetProjectionBarLocalCenter(idx, m_presentationMode, -Vector3d.YAxis);
                    radius = m_verticalDistrib.Diameter * 0.5;
                    break;
                case RfProjectionView.Left:
                    center = m_horizontalDistrib.GetProjectionBarLocalCenter(idx, m_presentationMode, Vector3d.XAxis);
                    radius = m_horizontalDistrib.Diameter * 0.5;
                    break;
                case RfProjectionView.Right:
                    center = m_horizontalDistrib.GetProjectionBarLocalCenter(idx, m_presentationMode, -Vector3d.XAxis);
                    radius = m_horizontalDistrib.Diameter * 0.5;
                    break;
                default:
                    bOk = false;
                    break;
            }
            if (bOk)
            {
                Matrix3d gridTfm, alignTfm;
                this.GetECS(out gridTfm);
                alignTfm = GetALigmentOffsetMatrix(m_projection).PreMultiplyBy(gridTfm);
                center = center.TransformBy(alignTfm);
            }
            return bOk;
        }

        /// <summary>   Установка направления вида </summary>
        public bool SetProjectionView(RfProjectionView value)
        {
            if (value == m_projection)
                return false;
            if (!TryModify())
                return false;
            m_projection = value;
            m_StateFlags |= RfStateFlags.GeometryChanged;
            m__bRebuildGeometry = true;
            return true;
        }

        public bool ChangeView(KmViewInstance viewInst) { return SetHostView(viewInst); }
        /// <summary>
        /// A null view is accepted only while the object is being copied, and then it only clears
        /// the cached host view. For a real view, the mark notes are dereferenced from the old
        /// view, the object is moved from the old view's KmV to the new one, the notes are
        /// referenced in the new view, and each distribution is told about the change.
        /// </summary>
        public bool SetHostView(KmViewInstance viewInst)
        {
            if (viewInst == null)
            {
                if (!KmMain.IsObjectInCopyProcessing(ID))
                    return false;
                TryModify();
                m_IdHostView = McObjectId.Null;
                return true;
            }
            KmViewInstance oldView = HostViewInst;
            KmView newKmView = viewInst.KmV;
            if (oldView != null)
            {                                                 // SetHostView может быть вызван и для объекта в ПМЕ
                if (oldView.ID == viewInst.ID)
                {
                    // Reassigning the same view is a no-op returning true when the new view has no
                    // KmV or already contains this object's insertion; otherwise the full move
                    // below is redone.
                    if (newKmView == null || newKmView.ContainsInsertion(DbEntity.ProjectNode) > 0)
                        return true;
                }
                if(!m_horizontalDistrib.MarkNoteID.IsNull)
                    oldView.DereferenceDesignObject(m_horizontalDistrib.MarkNoteID);
                if(!m_verticalDistrib.MarkNoteID.IsNull)
                    oldView.DereferenceDesignObject(m_verticalDistrib.MarkNoteID);
            }
            if (!TryModify())
                return false;

            m_StateFlags |= RfStateFlags.GeometryChanged;
            if (oldView != null)
            {
                oldView.KmV.RemoveKmObjectById(ID, oldView);
            }
            m_IdHostView = viewInst.ID;
            // The new view may lack a KmV, in which case only the cached ID and the note
            // references are updated.
            newKmView?.AddKmObjectById(ID);
            if (!m_horizontalDistrib.MarkNoteID.IsNull)
                viewInst.ReferenceDesignObject(m_horizontalDistrib.MarkNoteID);
            if (!m_verticalDistrib.MarkNoteID.IsNull)
                viewInst.ReferenceDesignObject(m_verticalDistrib.MarkNoteID);
            m_horizontalDistrib.ChangeHostView(oldView, viewInst);
            m_verticalDistrib.ChangeHostView(oldView, viewInst);
            return true;
        }
        /// <summary>
        /// Attaches a grid that has no host view yet, and only in a layout or model document, using
        /// the grid's world origin as the search point. An unbound grid gets the closest view and
        /// group among RF, KM and AC projects, an insertion and a new "Grid" meta object. A bound
        /// grid keeps its meta object's group and picks a working view among that group's views in
        /// the document.
        /// </summary>
        public bool TrySetNearestView(KmProject proj)
        {
            if (proj == null)
                return false;
            
            if (HostViewInst != null)
                return false;
               
            Matrix3d tfm;
            this.GetECS(out tfm);
            McDocument doc = DbEntity.Document;
            if(doc == null)
                return false;

            if (!doc.IsLayout && !doc.IsModel)
                return false;
            
            Point3d point = Point3d.Origin.TransformBy(tfm);
            KmViewInstance viewInst = null;
            RfMetaGrid metaObj = RfMetaObj;
            if (metaObj == null)
            {
                viewInst = proj.GetOrCreateClosestViewInstanceAndGroup(doc, point, false, false, 
                    new KmProject.PrjType[] { KmProject.PrjType.RF, KmProject.PrjType.KM, KmProject.PrjType.AC }, out KmGroup hostGrp);
                if (hostGrp == null)
                    return false;
                hostGrp.CreateRfObjInsertion(DbEntity);
                CreateMetaGridAndBindObject(hostGrp, "Grid");
            }
            else
            {
                KmGroup hostGrp = metaObj.HostGroup;
                if (hostGrp == null)
                    return false;
                var similarViews = hostGrp.GetViewsInstancesByDoc(doc, true);
                viewInst = proj.GetOrCreateWorkingViewInstance(doc, point, false, false, similarViews, hostGrp.ProjType);
            }
              
            if (viewInst == null)
                return false;
            return SetHostView(viewInst);
        }
        /// <summary>
        /// The flag is stored before TryConnectToSingleMetaObject runs, so that call sees the new
        /// value.
        /// </summary>
        public bool SetUseCutInSpecification(bool value)
        {
            if (m_bUseCutInSpec == value)
                return false;
            if (!TryModify())
                return false;
            m_bUseCutInSpec = value;
            TryConnectToSingleMetaObject();
            return true;
        }
        public bool SetShowCutBorders(bool value)
        {
            if (value == m_bShowCutBorders)
                return false;
            if (!TryModify())
                return false;
            m_bShowCutBorders = value;
            m_StateFlags |= RfStateFlags.GeometryChanged;
            return true;
        }
        public bool SetMarkType(RfGridMarkType value)
        {
            if (m_markType == value)
                return false;
            if (!TryModify())
                return false;
            m_markType = value;
            m_StateFlags |= RfStateFlags.MarkNoteChanged;
            return true;
        }
        /// <summary>   Устанавливает, использовать ли объект в спецификации или нет </summary>
        public bool SetUseInSpecification(bool value)
        {
            try
            {
                if (value == GetUseInSpecification())
                    return false;
                if (!TryModify())
                    return false;
                return RfMetaObject.SetIncludeInCalc(DbEntity, value);
            }
            catch { }
            return false;
        }
        /// <summary>
        /// The mode lives on the meta object, so nothing changes without one; the mark-note flag is
        /// raised only when the meta object reports a change.
        /// </summary>
        public bool SetCalculationMode(RfCalculationMode value)
        {
            RfMetaGrid metaObj = RfMetaObj;
            if (metaObj == null)
                return false;
            bool bOk = metaObj.SetCalcMode(value);
            if (bOk)
            {
                TryModify();
                m_StateFlags |= RfStateFlags.MarkNoteChanged;
            }
            return bOk;
        }
        public bool SetShowDimensions(bool value)
        {
            if (value == m_bShowDimensions)
                return false;
            if (!TryModify())
                return false;
            m_bShowDimensions = value;
            m_StateFlags |= RfStateFlags.GeometryChanged;
            m__bRebuildGeometry = true;
            return true;
        }
        /// <summary>
        /// Changes the grid's position mark in one of three ways. It rebinds to an existing meta
        /// object that has the same base type, subtype and position; it splits off a new meta
        /// object when the current one is shared by several insertions; or it renames the current
        /// one when this grid is its only insertion. The NewMark string is first replaced by the
        /// subtype prefix plus a free position in the host group.
        /// </summary>
        public bool SetPartPosition(string value)
        {
            var metaObj = RfMetaObj;
            if (metaObj == null)
                return false;

            if (value == metaObj.PartPosition)
                return false;
            
            KmGroup hostGroup = metaObj.HostGroup;
            if (hostGroup == null)
                return false;

            if (!TryModify())
                return false;
            RfMetaObject newMetaObj;
            bool bOk;

            if (value == McKM.Resources.Strings.NewMark)
            {
                string prefix = "";
                if (metaObj.TryGetSubType(out RfElementType.RfTypeData typeData))
                    prefix = typeData.Prefix;

                value = prefix + hostGroup.GetFreePositonForRfMetaObject(metaObj.BaseTypeID, metaObj.SubTypeID);
            }
            // The current meta object is registered with KmMain before the search and before any
            // of the branches below run.
            KmMain.RegErasedRfMetaObject(metaObj);
            newMetaObj = hostGroup.GetContainedRfMetaObjectByPosition(value, metaObj.BaseTypeID, metaObj.SubTypeID);  // ищем метаобъект с таким сабтипом и таким обозначением        
            bOk = false;
            if (newMetaObj != null)                                                                                    // метаобъект с обозначением + сабтип найден, привязываем текущую сетку к этому метаобъекту
            {
                // A grid whose cut is used in the specification may not join another existing
                // position.
                if (IsCutUseInSpecification())
                    return false;
                bOk = newMetaObj.BindObject(DbEntity.ProjectNode, true);
            }
            else if (metaObj.GetBoundInsertionsCount(false) > 1)                                                            // метаобъект с таким обозначением не найден, у метаобъекта есть больше одного привязанного объекта, создадим новый метаобъект с данным обозначением
            {
                // Example: position M1 is shared by three grids and M5 does not exist yet, so this
                // grid alone gets a new meta object renamed to M5 while the other two keep M1.
                bOk = CreateMetaGridAndBindObject(hostGroup, metaObj.SubTypeID);
                if (bOk)
                {
                    // Clearing the cached GUID makes RfMetaObj resolve through the new binding, so
                    // the new position is set on the new meta object rather than the shared one.
                    m__guidMO = Guid.Empty;
                    RfMetaObj?.SetPartPosition(value);
                }
            }
            else                                                                                                       // метаобъект с таким обозначением не найден, но привязан он один, меняем метаобъекту имя
                bOk = metaObj.SetPartPosition(value);
            if (bOk)
                m_StateFlags |= RfStateFlags.MarkNoteChanged;
            return bOk;
        }

        public bool SetObjType(string value)
        {
            // Null or empty types are rejected before the meta object is looked up.
            if (string.IsNullOrEmpty(value))
                return false;
            RfMetaObject metaObj = RfMetaObj;
            if (metaObj == null)
                return false;
            return metaObj.SetObjectType(value);
        }
        public bool SetBarViewType(RfBarInstance.ViewType value)
        {
            if (value == m_barView)
                return false;
            if (!TryModify())
                return false;
            m_barView = value;
            m_StateFlags |= RfStateFlags.GeometryChanged;
            return true;
        }
        public bool SetPresentationMode(RfPresentationMode mode)
        {
            if (mode == m_presentationMode)
                return false;
            if (!TryModify())
                return false;
            m_presentationMode = mode;
                
            m_StateFlags |= RfStateFlags.GeometryChanged;
            m__bRebuildGeometry = true;
            return true;
        }

        /// <summary>
        /// Snaps the value to the nearest allowed vertical offset from Restrictions, then refits
        /// the whole grid only when the distribution actually changed.
        /// </summary>
        public bool SetVerticalDisplacement(double value)
        {
            value = Restrictions.GetNearestVerticalOffset(value);
            bool bResult = m_verticalDistrib.SetVerticalDisplacement(value);
            if (bResult)
                FitGridToAllRestrictions();
            return bResult;
        }
        
        /// <summary>
        /// For a Rectangular grid the standard is set directly on the distribution. For other grid
        /// types the standard must be one of those the restrictions allow for that direction, and
        /// the bar size is switched to its nearest match for the current diameter.
        /// </summary>
        public bool SetBarStandard(RfGridDistribDirection dir, string standard)
        {
            var distr = GetDistribution(dir);
            if (distr == null)
                return false;

            bool bRes = false;
            if (m_gridType == RfGridType.Rectangular)
            {
                bRes = distr.SetRfStandard(standard);
            }
            else
            {
                var gst = m__gridRestrictions.GetAvailableReinfStandards(dir).Find((g) => { return g.Standard == standard; });
                if (gst == null)
                    return false;
                RfBarGostSizes szResult;
                if (gst.TryGetNearestSizes(distr.Diameter, out szResult) == false)
                    return false;
                bRes = distr.SetRfGostSizes(szResult);
            }
            if (bRes)
                FitGridToAllRestrictions();
            return bRes;
        }
        /// <summary>
        /// Sets an end offset of the opposite distribution along the perpendicular to dir, after
        /// snapping it through Restrictions. When the grid is not Rectangular and the opposite
        /// distribution is the horizontal one, the value goes to both horizontal ends at once and
        /// start is ignored.
        /// </summary>
        public bool SetDistrOverhang(RfGridDistribDirection dir, double value, bool start)
        {
            var currentDistr = GetDistribution(dir);
            dir = GetOppostiteDirection(dir);
            var oppDistrib = GetDistribution(dir);
            if (oppDistrib == null)
                return false;

            bool bRes = false;
            if (GridType == RfGridType.Rectangular || dir != RfGridDistribDirection.Horizontal)
            {
                var dirVector = currentDistr.Direction.GetPerpendicularVector();
                if (!start)
                    dirVector = -dirVector;
                value = Restrictions.GetNearestOffset(dir, value);
                bRes = oppDistrib.SetOffsetByDirection(dirVector, value);
            }
            else
                bRes = SetHorizontalDistribGostOffsets(value);
            if (bRes)
                FitGridToAllRestrictions();
            return bRes;
        }
        /// <summary> Установка отступа горизонтального распределения до краёв сетки </summary>
        private bool SetHorizontalDistribGostOffsets(double value)
        {
            InnerDistribution horizDistr = HorizontalDistribution;
            if (horizDistr == null)
                return false;
            if (value.FLT(0.0))
                return false;

            bool bRes = false;
            value = Restrictions.GetNearestOffset(RfGridDistribDirection.Horizontal, value);
            if (value.FNE(m_rHorizontalDistrGostOffset) && TryModify())
            {
                m_rHorizontalDistrGostOffset = value;
                bRes = true;
            }
            horizDistr.SetStartOffset(m_rHorizontalDistrGostOffset);
            horizDistr.SetEndOffset(m_rHorizontalDistrGostOffset);
            return bRes;
        }

        public bool SetAligment(RfAlignmentMode value)
        {
            return SetAligment(value, true);
        }
        /// <summary>
        /// With bAlignTfm the grid keeps its place on the sheet: the offset vector of the old
        /// alignment is removed from the local origin, the vector of the new one is added, and the
        /// origin is moved to that point in world space. Without it only the mode changes.
        /// </summary>
        public bool SetAligment(RfAlignmentMode value, bool bAlignTfm)
        {
            if (m_aligment == value)
                return false;
            if (!TryModify())
                return false;
            if (bAlignTfm)
            {
                Matrix3d spaceOrigin;
                this.GetECS(out spaceOrigin);
                double length = Length;
                double width = Width;
                Vector3d pointOffset = RfExtensions.GetOffsetVector(m_aligment, length, width);
                Point3d localOrigin = Point3d.Origin - pointOffset;
                Vector3d newOffset = RfExtensions.GetOffsetVector(value, length, width);
                localOrigin = localOrigin + newOffset;
               
                SetTfmOrigin(localOrigin.TransformBy(spaceOrigin));
            }
            m_aligment = value;
            
            m_StateFlags |= RfStateFlags.GeometryChanged;
            m__bRebuildGeometry = true;
            return true;
        }

        /// <summary>
        /// Clamps the width to the range from the larger of HorzMinLength and one step plus the
        /// absolute additional step, up to HorzMaxLength. It then fits whole steps into the width
        /// minus two minimal offsets and centres the bars with equal offsets. Example: width 2350,
        /// step 200, no additional step and a minimal offset of 25 give 2300 / 200, truncated to 11
        /// steps; if StepsRange becomes 2200, each offset is (2350 - 2200) / 2 = 75 before
        /// snapping.
        /// </summary>
        public bool SetWidth(double value)
        {
            InnerDistribution horDistr = HorizontalDistribution;
            if (horDistr == null)
                return false;
            if (!TryModify())
                return false;
            value = Math.Min(value, Restrictions.HorzMaxLength);
            double sndStepLen = Math.Abs(horDistr.AdditionalStep);
            value = Math.Max(Math.Max(Restrictions.HorzMinLength, horDistr.StepLength + sndStepLen), value);
            
            if (value.FEQ(Width))
                return false;
            double actualGridSize = value - Restrictions.GetNearestOffset(RfGridDistribDirection.Horizontal, 0) * 2;
            bool bStepCountChanged = horDistr.SetStepsCount((int)((actualGridSize - sndStepLen) / horDistr.StepLength));
            double newOffset = (value - (horDistr.StepsRange + sndStepLen)) * 0.5;
            newOffset = Restrictions.GetNearestOffset(RfGridDistribDirection.Horizontal, newOffset);
            if (GridType != RfGridType.Rectangular)
                m_rHorizontalDistrGostOffset = newOffset;
            // The non-short-circuit | makes sure both offset setters always run, even when the
            // step count already changed.
            bool bRes = bStepCountChanged | horDistr.SetStartOffset(newOffset) | horDistr.SetEndOffset(newOffset);
            if (bRes)
                FitGridToAllRestrictions();
            return bRes;
        }
        /// <summary>
        /// Same clamp, step fit and centring as SetWidth, applied to the vertical distribution with
        /// the vertical limits; no GOST offset is stored here.
        /// </summary>
        public bool SetLength(double value)
        {
            InnerDistribution vertDistr = VerticalDistribution;
            if (vertDistr == null)
                return false;
            value = Math.Min(value, Restrictions.VertMaxLength);
            double sndStepLen = Math.Abs(vertDistr.AdditionalStep);
            value = Math.Max(Math.Max(Restrictions.VertMinLength, vertDistr.StepLength + sndStepLen), value);
            if (value.FEQ(Length))
                return false;
            double actualGridSize = value - Restrictions.GetNearestOffset(RfGridDistribDirection.Vertical, 0) * 2;
            bool bStepCountChanged = vertDistr.SetStepsCount((int)((actualGridSize - sndStepLen) / vertDistr.StepLength));
            double newOffset = (value - (vertDistr.StepsRange + sndStepLen)) * 0.5;
            newOffset = Restrictions.GetNearestOffset(RfGridDistribDirection.Vertical, newOffset);
            bool bRes = bStepCountChanged | vertDistr.SetStartOffset(newOffset) | vertDistr.SetEndOffset(newOffset);
            if (bRes)
                FitGridToAllRestrictions();
            return bRes;
        }
    }
}
