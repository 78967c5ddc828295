/*
 * Holds the length, board and mass part of a fence instance and the string/enum conversions its
 * property UI uses. Setters follow one pattern: return when nothing changes, call TryModify, store
 * the value, call ResetMass when mass depends on it, then call _UpdateByTemplate, which forwards
 * the change to the owning KmMetaFence only when bUpdateAllInstances is true. Mass is cached in
 * m_FenceMass, where -1 means it must be recomputed. The FenceMass getter fills the cache through
 * _GetFenceMass, which adds parametric-part masses for the handrail, the intermediate element when
 * enabled, all stands and the board when present. onCreate sets the defaults, registers the three
 * TypeElements in m_PropsElements and picks the first usable material and board standard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Media.Media3D;
using McKM.UI;
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Runtime;

using MapiBase = Pelvira;
using Pelvira.Constants;
using McPresentMode = Pelvira.Constants.ObjectOverlays.OverlayModeEnum;
using Pelvira.AplicationServices;
using Pelvira.Projects;
using Pelvira.Objects;
using PresentOptions = Pelvira.Constants.ObjectOverlays.OverlayOptionsEnum;
using Manager = Pelvira.DatabaseServices.McObjectManager;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using Pelvira.Units;
using ComponentModel = System.ComponentModel;
using McKM.Resources;

namespace McKM
{
    public partial class KmFenceInst : McOverlappedBase, IMcDynamicProperties, IKmGenericObjInst, IMcStreamSerializable
    {
        public int m__iIncludeInSpec = 1;

        private McObjectId m_IdHostView = McObjectId.Null;
        private McObjectId m__IdTempHostView = McObjectId.Null;

        protected Matrix3d m_tfm = Matrix3d.Identity;
        /// <summary>
        /// Defaults to 4. UpdateBoardThickness snaps it to the nearest thickness listed for
        /// m_sBoardStandard. GetMassBoard multiplies by it, except for two plate standards.
        /// </summary>
        private double m_boardThickness = 4;
        private LineSeg3d m_baseLine = new LineSeg3d();

        /// <summary>
        /// Holds elements keyed by the Strings element names, filled by onCreate. Several members
        /// index it directly, so a key that is not in it throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string, TypeElement> m_PropsElements = new Dictionary<string, TypeElement>();

      

        #region про надписи
        private McObjectId m_FenceMarkId = McObjectId.Null;
        private McObjectId m_boardMarkId = McObjectId.Null;
        private KmObject.KmPresentType m_presentType = KmObject.KmPresentType.kSchematic;
        private double m_dElementSize = 80;
        #endregion

        #region тестирование
        /// <summary>
        /// While m_PropsElements is empty, the result is the sum of m_l4, m_l5 and m_L. Once it is
        /// filled, the result is the handrail element's own Len. Either way it is rounded to whole
        /// units, e.g. 0 + 0 + 3000 gives 3000.
        /// </summary>
        public double HandrailLen_L
        {
            get
            {
                double dRes = m_l4 + m_l5 + m_L;
                if (m_PropsElements.Count > 0)
                {
                    dRes = m_PropsElements[Strings.FenceHandRail].Len;
                }
                return Math.Round(dRes, 0);
            }
        }

        #endregion
        /// <summary>
        /// Falls back to resolving the object stored under m__strID when the entity itself has no
        /// project node. Returns null when neither source yields a node.
        /// </summary>
        public KmProject KmProj
        {
            get
            {
                if (DbEntity == null)
                    return null;

                McObjNode pn = DbEntity.ProjectNode;
                if (pn == null)
                {
                    if (m__strID != null)
                    {
                        var objid = McObjectId.Parse(m__strID);
                        McObject obj = McObjectManager.GetObject(objid);
                        McDbEntity de = obj == null ? null : obj.Cast<McDbEntity>();
                        if (de != null)
                            pn = de.ProjectNode;
                    }
                    if (pn == null)
                        return null;
                }
                return KmProject.ProjectFromNode(pn.Cast<McPrjNode>());
            }
        }

        void SetLenBoardUserTyped(object oNewVal, bool bUpdateAllInstances)
        {
            // oNewVal is unboxed straight to bool, so a value of any other type throws
            // InvalidCastException. An unchanged flag returns before TryModify, so no modification
            // is recorded.
            if (m_BoardTypedByUser == (bool)oNewVal)
                return;

            TryModify();

            m_BoardTypedByUser = (bool)oNewVal;

            _UpdateByTemplate(bUpdateAllInstances);
        }

        /// <summary>
        /// The success result of ObjToDouble is not checked, and TryModify runs even when the
        /// length does not change.
        /// </summary>
        void SetLenBoard_L(object oNewVal, bool bUpdateAllInstances)
        {
            double dNewVal;
            KmUtil.ObjToDouble(oNewVal, out dNewVal);
            
            TryModify();

            // A positive value becomes a user-typed board length. Zero or less switches back to
            // the computed length len + l8 + l9 and clears the user-typed flag.
            if (dNewVal > 0)
            {
                m_BoardTypedByUser = true;
                m_board_L = dNewVal;
            }
            else
            {
                FenceLengths res = CalculateLengthsForVerticalStands();
                m_board_L = res.len + res.l8 + res.l9;
                m_BoardTypedByUser = false;
            }
            ResetMass();
            _UpdateByTemplate(bUpdateAllInstances);
        }

        private void SetBoardThickness(double dNewVal, bool bUpdateAllInstances)
        {
            // Uses exact double equality, so a value that differs only by rounding still counts as
            // a change.
            if (dNewVal == m_boardThickness)
                return;

            TryModify();
            m_boardThickness = dNewVal;
            ResetMass();
            _UpdateByTemplate(bUpdateAllInstances);
        }

        /// <summary>
        /// Keeps the thickness when the standard has no listed values or none of them parse. It
        /// does not call TryModify itself; SetBoardStandard calls it after its own TryModify.
        /// </summary>
        private void UpdateBoardThickness()
        {
            var availableThicknessValues = GetThicknessValues(m_sBoardStandard); // получить из файла лист допустимых выборов
            if (availableThicknessValues == null || availableThicknessValues.Count == 0) return;

            var numbers = new List<double>();
            foreach (var item in availableThicknessValues)
            {
                double number;
                if (double.TryParse(item, out number))
                {
                    numbers.Add(number);
                }
            }

            if (numbers.Count == 0) return;

            // Each candidate b replaces the running best a when FLE holds for their distances to
            // the current thickness, so the list order settles ties. For example, a thickness of
            // 4.4 with the list 3, 5, 6 gives 5.
            var closestValue = numbers.Aggregate((a, b) =>
                Math.Abs(b - m_boardThickness).FLE(Math.Abs(a - m_boardThickness)) ? b : a);

            m_boardThickness = closestValue;
        }

        /// <summary>
        /// double.Parse throws if any cached "t" value is not numeric. The values come back sorted
        /// by number but as strings, and the caller parses them again. A null list from the cache
        /// is returned unchanged.
        /// </summary>
        private List<string> GetThicknessValues(string standard)
        {
            var id = GetUIDForStandart(standard);
            var values = KmMain.ParametricCache.GetElementParamValuesList(id, "t", McParametricCache.ListMode.Unique_NoSort);
            if (values != null)
            {
                values = values
            .Select(double.Parse)
            .OrderBy(v => v)
            .Select(v => v.ToString())
            .ToList();
            }

            return values;
        }

        /// <summary>
        /// When no element's Description matches, FirstOrDefault gives the default pair, so the key
        /// returned is 0. An element with a null Description makes Equals throw.
        /// </summary>
        public static long GetUIDForStandart(string standard)
        {
            var typeInfo = KmMain.ParametricCache
                        .GetElements4Section(KmPlateInstance.TechFilterIndex)
                        .Where(x => x.Value.Description.Equals(standard))
                        .FirstOrDefault();
            return typeInfo.Key;
        }

        private void SetBoardMaterial(string strNewVal, bool bUpdateAllInstances)
        {
            // Material does not reset the cached mass because GetMassBoard uses a fixed density.
            if (strNewVal == m_sBoardMaterial)
                return;

            TryModify(false);
            m_sBoardMaterial = strNewVal;
            _UpdateByTemplate(bUpdateAllInstances);
        }

        private void SetBoardStandard(string strNewVal, bool bUpdateAllInstances)
        {
            if (strNewVal == m_sBoardStandard)
                return;

            TryModify(false);
            // The standard must be stored before UpdateBoardThickness, which reads
            // m_sBoardStandard to load its thickness list. The mass is reset afterwards because
            // both the thickness and the plate branch in GetMassBoard may change.
            m_sBoardStandard = strNewVal;
            UpdateBoardThickness();
            ResetMass();
            _UpdateByTemplate(bUpdateAllInstances);
        }

        /// <summary>
        /// Rounds to whole units. onCreate assigns this back into m_board_L, so the stored default
        /// becomes rounded too.
        /// </summary>
        public double LenBoard_L => Math.Round(m_board_L, 0);

        public Boolean IsIntermediateElementOn
        {
            get
            {
                return m_bIsIntermediateElementOn;
            }

            // Records a modification even when the value is unchanged. The flag decides whether
            // _GetFenceMass includes the intermediate element and which list NameCategory returns.
            set
            {
                TryModify();
                m_bIsIntermediateElementOn = value;
            }
        }


        /// <summary>
        /// Any enum value other than Linear or Arbitrary returns false, with str left at the
        /// Strings.Linear default.
        /// </summary>
        public static bool DrawingMethodConvertToString(DrawingMethods drawingMeth, out string str)
        {
            //default
            str = Strings.Linear;

            if (drawingMeth == DrawingMethods.Linear)
            {
                return true;
            }
            else if (drawingMeth == DrawingMethods.Arbitrary)
            {
                str = Strings.ArbitraryContour;
                return true;
            }

            return false;
        }

        /// <summary>
        /// An unrecognised string returns false and leaves drawingMeth at Linear, so callers must
        /// check the result rather than trust the output.
        /// </summary>
        public static bool DrawingMethodConvertToEnum(string str, out DrawingMethods drawingMeth)
        {
            drawingMeth = DrawingMethods.Linear;

            if (str == Strings.Linear)
            {
                return true;
            }
            else if (str == Strings.ArbitraryContour)
            {
                drawingMeth = DrawingMethods.Arbitrary;
                return true;
            }

            return false;
        }

        /// <summary>
        /// A view type outside the three cases returns false with the front-view string as output.
        /// </summary>
        public static bool ViewTypeConvertToString(ViewType viewType, out string strViewType)
        {
            //default
            strViewType = Strings.FenceViewFront;

            switch (viewType)
            {
                case ViewType.Front:
                    strViewType = Strings.FenceViewFront;
                    return true;
                case ViewType.Top:
                    strViewType = Strings.FenceViewTop;
                    return true;
                case ViewType.Side:
                    strViewType = Strings.FenceViewSide;
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Unknown text returns false with Front as output, the same value a real front-view string
        /// produces.
        /// </summary>
        public static bool ViewTypeConvertToEnum(string strViewType, out ViewType viewType)
        {
            viewType = ViewType.Front;

            if (strViewType == Strings.FenceViewFront)
            {
                viewType = ViewType.Front;
                return true;
            }
            else if (strViewType == Strings.FenceViewTop)
            {
                viewType = ViewType.Top;
                return true;
            }
            else if (strViewType == Strings.FenceViewSide)
            {
                viewType = ViewType.Side;
                return true;
            }

            return false;
        }

        public int Count_n
        {
            get
            {
                return this.m_n;
            }
            // Goes through _SetCount_n with propagation on, which also recomputes m_L and the
            // element lengths.
            set
            {
                _SetCount_n(value, true);
            }
        }

        public double Len_L
        {
            get
            {
                // Rounds the sum of m_L, m_l4 and m_l5. SetLen_L takes the difference between this
                // and m_L as the part of the total that the span count cannot change.
                return Math.Round(m_L + m_l4 + m_l5, 0);
            }
        }

        public Boolean IsBoard
        {
            get
            {
                return this.m_isBoard;
            }
            set
            {
                _SetHasBoardElement(value, true);
            }
        }


        public bool Is3d
        {
            get
            {
                return false;
            }
        }

        public static Guid TypeID
        {
            get
            {
                return McCustomBase.GetTypeID(typeof(KmFenceInst));
            }
        }

        public string LocalisedObjTypeName
        {
            get
            {
                var project = this.KmProj;
                if (project == null)
                    return "";
                return project.GetLocalizedObjectTypeByObjTypeID(ObjTypeID);
            }
        }

        /// <summary>
        /// Falls back to "Fence" when there is no fence or meta-fence object. Any exception while
        /// resolving them returns an empty string instead.
        /// </summary>
        public string ObjTypeID
        {
            get
            {
                try
                {
                    string sObjectTypeID = "Fence";

                    KmFence kmFence = FenceObj;
                    if (kmFence != null)
                    {
                        KmMetaFence metaFence = kmFence.MetaFence;
                        if (metaFence != null)
                            sObjectTypeID = metaFence.ObjectTypeID;
                    }

                    return sObjectTypeID;
                }
                catch
                {
                    // nothing
                }

                return "";
            }
        }

        public KmGroup HostGroup
        {
            get
            {
                KmViewInstance hostViewInst = HostViewInst;
                if (hostViewInst == null)
                    return null;
                return hostViewInst.HostKmGroup;
            }
        }

        /// <summary>
        /// Both shorter constructors chain to the last one with the Single overlay mode, so
        /// onCreate runs exactly once for every construction path.
        /// </summary>
        public KmFenceInst() :
            this(CreateObjectFlags.None, McPresentMode.Single)
        { }

        public KmFenceInst(CreateObjectFlags flags) :
            this(flags, McPresentMode.Single)
        {
        }

        public KmFenceInst(CreateObjectFlags flags, McPresentMode mode) :
            base(mode)
        {
            onCreate(flags);
        }

        private void onCreate(CreateObjectFlags flags)
        {
            // All three elements start with the same circular section, standard, profile, material
            // and part UID. They differ only in their element position.
            m_HandRail = new TypeElement(KmObject.KmCompositeSectionType.k1Circular, "ГОСТ 8732-78", "30x2.5", "С345-2",
                6241121571484205446, "0:67", GetElementPosition(Strings.FenceHandRail));
            m_InterElement = new TypeElement(KmObject.KmCompositeSectionType.k1Circular, "ГОСТ 8732-78", "30x2.5", "С345-2",
                6241121571484205446, "0:67", GetElementPosition(Strings.FenceIntermediateElement));
            m_Stand = new TypeElement(KmObject.KmCompositeSectionType.k1Circular, "ГОСТ 8732-78", "30x2.5", "С345-2",
                6241121571484205446, "0:67", GetElementPosition(Strings.FenceStand));

            ZOrder = 7100;

            m_drawingMethod = DrawingMethods.Linear;
            m_standType = StandTypes.Perpendicular;
            m_h1 = 500;
            m_H = 1000;
            m_hk = 0;
            m_L = 3000;
            m_l1 = 1000;
            m_l2 = 1000;
            m_l3 = 1000;
            m_l4 = 0;
            m_l5 = 0;
            m_l6 = 0;
            m_l7 = 0;
            m_n = 1;
            m_l8 = 0.0;
            m_l9 = 0.0;
            m_board_H = 140;
            m_board_L = LenBoard_L;
            // Recomputes the total span as l1 + n*l2 + l3. With the defaults that is 1000 + 1*1000
            // + 1000 = 3000, which matches the value set just above.
            m_L = m_l1 + m_n * m_l2 + m_l3;
            this.m_CurrentView = ViewType.Front;
            this.m_minLen = 10;
            // -1 marks the mass as not yet computed, so the first FenceMass read calls
            // _GetFenceMass.
            this.m_FenceMass = -1;

            // m_PropsElements is still empty here, so HandrailLen_L falls back to the field sum
            // (3000 with the defaults).
            m_HandRail.Len = HandrailLen_L;
            m_Stand.Len = StandLen;
            m_InterElement.Len = InterElementLen;
            m_bIsIntermediateElementOn = true;

            // Adds only when empty, because Dictionary.Add throws on a duplicate key.
            if (m_PropsElements != null && m_PropsElements.Count == 0)
            {
                m_PropsElements.Add(Strings.FenceHandRail, m_HandRail);
                m_PropsElements.Add(Strings.FenceStand, m_Stand);
                m_PropsElements.Add(Strings.FenceIntermediateElement, m_InterElement);
            }

            m_boardThickness = 4;
            m_sBoardMaterial = string.Empty;
            // Takes the first non-empty material of the current standard. The material stays empty
            // when the list is missing or holds no usable entry.
            var materials = MaterialStore.MaterialListForCurrentStandard;
            if (materials != null && materials.Count > 0)
            {
                foreach (var material in materials)
                {
                    if (!string.IsNullOrEmpty(material))
                    {
                        m_sBoardMaterial = material.ToString();
                        break;
                    }
                }
            }

            m_sBoardStandard = string.Empty;
            // Takes the description of the first element in the plate section that has one. Later
            // thickness lookups and board mass rely on this description matching an entry in the
            // cache.
            var elements = KmMain.ParametricCache.GetElements4Section(KmPlateInstance.TechFilterIndex);
            if (elements != null && elements.Values != null && elements.Values.Count > 0)
            {
                foreach (var element in elements.Values)
                {
                    if (element != null && !string.IsNullOrEmpty(element.Description))
                    {
                        m_sBoardStandard = element.Description;
                        break;
                    }
                }
            }

            InitializeDbEntityProperties();

            OverlayOptions = PresentOptions.None;
        }

        /// <summary>
        /// Copies scale, layer, colour and line weight from the current style and the numbered
        /// application parameters into the entity.
        /// </summary>
        void InitializeDbEntityProperties()
        {
            DbEntity.Scale = Manager.CurrentStyle.Scale;
            DbEntity.DScale = Manager.CurrentStyle.MeasureScale;

            DbEntity.Layer = McParamManager.GetStringParam(33502);

            // Illustration color
            try
            {
                // If the stored colour value cannot be converted, the exception is logged and the
                // colour falls back to ByLayer, so creation does not fail.
                int ill_col_int_value = McParamManager.GetInt32Param(33503);
                DbEntity.Color = (Color)new Pelvira.ComponentModel.ColorConverter().ConvertFrom(null, McContext.GetCulture(), ill_col_int_value);
            }
            catch (Exception e)
            {
                McContext.DebugOutputMessage(e);
                DbEntity.Color = Colors.ByLayer;
            }

            DbEntity.LineWeight = McParamManager.GetInt32Param(33504);
            DbEntity.LineType = LineTypes.ByLayer;
        }

        void _SetViewType(ViewType newVal, bool bUpdateAllInstances)
        {
            if (m_CurrentView == newVal)
                return;

            TryModify();
            m_CurrentView = newVal;
            // The top view clears the mark notes of every element except the handrail. It also
            // erases the board mark and resets its id and content type, so nothing later refers to
            // the erased object.
            if (newVal == ViewType.Top)
            {
                foreach (var prop in m_PropsElements.Values)
                {
                    if (prop != m_HandRail)
                        prop.ResetMarkNote(true);
                }

                if (!m_boardMarkId.IsNull)
                {
                    Manager.Erase(m_boardMarkId);
                    m_boardMarkContentType = FenceMarkContentType.None;
                    m_boardMarkId = McObjectId.Null;
                }
            }

            _UpdateByTemplate(bUpdateAllInstances);
        }

        public ViewType ViewTypeValue
        {
            get => m_CurrentView;
            set => _SetViewType(value, true);
        }

        /// <summary>
        /// Top is always offered. Side is dropped only for an arbitrary contour in in-place mode,
        /// and Front appears only for the linear method. For example, in-place arbitrary drawing
        /// offers only Top.
        /// </summary>
        List<string> GetStrViewTypesForProps()
        {
            List<string> res = new List<string>();

            res.Add(Strings.FenceViewTop);
            if (!m__bInPlaceMode || (m_drawingMethod != DrawingMethods.Arbitrary))
                res.Add(Strings.FenceViewSide);
            if (m_drawingMethod == DrawingMethods.Linear)
                res.Add(Strings.FenceViewFront);

            return res;
        }

        /// <summary>
        /// Sets an empty description on the meta-fence.
        /// </summary>
        private void UpdateDescription()
        {
            KmMetaFence metaFence = MetaFence;
            if (metaFence != null)
                metaFence.SetDescription("");
        }

        /// <summary>
        /// Recomputes the element lengths from CalculateLengthsForVerticalStands: handrail = len +
        /// l4 + l5, stand = H + hk, intermediate = len + l6 + l7. The board length becomes len + l8
        /// + l9 whatever m_BoardTypedByUser holds.
        /// </summary>
        private void UpdateElementsLen()
        {
            if (m_PropsElements.Count < 1)
                return;

            FenceLengths res = CalculateLengthsForVerticalStands();
            m_PropsElements[Strings.FenceHandRail].Len = res.len + res.l4 + res.l5;
            m_PropsElements[Strings.FenceStand].Len = m_H + m_hk;
            m_PropsElements[Strings.FenceIntermediateElement].Len = res.len + res.l6 + res.l7;
            m_board_L = res.len + res.l8 + res.l9;
        }

        /// <summary>
        /// Returns without TryModify when the total has not changed. For example, l1 = 1000, n = 2,
        /// l2 = 1000 and l3 = 1000 give 4000.
        /// </summary>
        private void UpdateLen_L()
        {
            double summaryLen = m_l1 + m_n * m_l2 + m_l3;
            if (KmUtil.Equ(summaryLen, m_L))
                return;

            TryModify();

            m_L = summaryLen;
            UpdateElementsLen();
            UpdateDescription();
        }

        private bool SetHeight_H(double dNewVal, ref Object extStoredVal, bool bUpdateAllInstances)
        {
            // The height must exceed h1 + board height + 10 beyond tolerance. With the defaults
            // that is 500 + 140 + 10 = 650: 650 is rejected and 651 is accepted. extStoredVal is
            // not read.
            double minHeight = (m_h1 + m_board_H + 10);
            if (dNewVal.FLE(minHeight, KmUtil.dTol))
            {
                return false;
            }
            TryModify();
            m_H = dNewVal;
            ResetMass();
            UpdateDescription();
            _UpdateByTemplate(bUpdateAllInstances);
            return true;
        }

        private bool SetLen_L(double dNewVal, ref Object extStoredVal, bool bUpdateAllInstances = true)
        {
            if (KmUtil.Equ(Len_L, dNewVal))
                return true;

            // queue is the rounded l4 + l5 part of Len_L. The new count is the remaining length
            // divided by l2. Convert.ToInt32 rounds half to even, and l2 = 0 gives an infinite or
            // NaN quotient that makes it throw OverflowException.
            double queue = Len_L - m_L;
            int count_n = Convert.ToInt32((dNewVal - (m_l1 + m_l3) - queue) / m_l2);
            if (count_n < 0)
            {
                return false;
            }

            // Propagation is off here because the template update runs once at the end.
            // _SetCount_n sets m_L to l1 + n*l2 + l3 before l3 is corrected below.
            _SetCount_n(count_n, false);

            // l3 takes the remainder. With defaults and 5400: n = round(3400/1000) = 3, l3 = 5400
            // - (1000 + 3000) - 0 = 1400, and m_L becomes 5400.
            double len_l3 = dNewVal - (m_l1 + m_n * m_l2) - queue;
            if (!KmUtil.Equ(len_l3, m_l3))
            {
                _SetLenDouble(ref m_l3, len_l3, ref extStoredVal, false);
            }
            TryModify();
            m_L = dNewVal - queue;
            ResetMass();
            _UpdateByTemplate(bUpdateAllInstances);
            return true;
        }

        /// <summary>
        /// Writes through the ref into whichever length field the caller passes. Input that cannot
        /// be converted returns false. An unchanged value returns true without recording a
        /// modification.
        /// </summary>
        private bool _SetLenDouble(ref double dObjField, object oNewVal, ref Object extStoredVal, bool bUpdateAllInstances)
        {
            double dNewVal = 0.0;

            if (!KmUtil.ObjToDouble(oNewVal, out dNewVal))
                return false;

            if (KmUtil.Equ(dObjField, dNewVal))
                return true;

            TryModify();
            dObjField = dNewVal;

            ResetMass();

            UpdateDescription();
            _UpdateByTemplate(bUpdateAllInstances);
            return true;
        }
        public double Len_l1
        {
            get { return m_l1; }
        }
        public double Len_l2
        {
            get { return m_l2; }
        }
        public double Len_l3
        {
            get { return m_l3; }
        }

        public double Len_l4
        {
            get { return m_l4; }
        }

        public double Len_l5
        {
            get { return m_l5; }
        }

        public double Len_l6
        {
            get { return m_l6; }
        }

        public double Len_l7
        {
            get { return m_l7; }
        }

        public double Len_l8
        {
            get { return m_l8; }
        }

        public double Len_l9
        {
            get { return m_l9; }
        }

        /// <summary>
        /// Only H, the board length and the L totals are rounded in their getters; the l and h
        /// getters return the raw fields.
        /// </summary>
        public double Len_H
        {
            get { return Math.Round(m_H, 0); }
        }
        public double Len_h1
        {
            get { return m_h1; }
        }
        public double Len_hk
        {
            get { return m_hk; }
        }
        public double Len_Board_H
        {
            get { return m_board_H; }
        }
        public double Board_L
        {
            get { return Math.Round(m_board_L, 0); }
        }
        public string BoardStandard
        {
            get { return m_sBoardStandard; }
        }
        public string BoardMaterial
        {
            get { return m_sBoardMaterial; }
        }
        public double BoardThickness
        {
            get { return m_boardThickness; }
        }
        /// <summary>
        /// Any value of zero or more means the instance is included. An exception while reading it
        /// is swallowed and reads as excluded.
        /// </summary>
        public bool IncludeInSpecification
        {
            get
            {
                try
                {
                    return _IncludeInSpecInternal >= 0;
                }
                catch { }
                return false;
            }
        }

        public bool IsPlaced => true;

        public bool InPlaceMode { get => m__bInPlaceMode; }

        /// <summary>
        /// Reads as edit mode while the object has no database id.
        /// </summary>
        public bool InEditMode => ID == McObjectId.Null;

        public List<string> NameCategory
        {
            get
            {
                // With the intermediate element off, a new two-item list is built on every call.
                // Otherwise the shared s_nameCategory is returned.
                return IsIntermediateElementOn ? s_nameCategory : new List<string>() { Strings.FenceHandRail, Strings.FenceStand };
            }
        }

        /// <summary>
        /// Returns the internal dictionary itself, so a caller that adds or removes entries changes
        /// this instance.
        /// </summary>
        public Dictionary<string, TypeElement> PropsElements
        { 
            get
            {
                return m_PropsElements;
            }
        }

        // не используется
        public void SetIsPlaced(bool newVal)
        {
        }

        /// <summary>
        /// The order matters: m_n is stored first so UpdateLen_L computes the new total and element
        /// lengths. The mass is then reset and the change propagated.
        /// </summary>
        void _SetCount_n(int newVal, bool bUpdateAllInstances)
        {
            if (m_n == newVal)
                return;
            TryModify();
            m_n = newVal;
            UpdateLen_L();
            ResetMass();
            _UpdateByTemplate(bUpdateAllInstances);
        }

        void _SetHasBoardElement(bool newVal, bool bUpdateAllInstances)
        {
            if (m_isBoard == newVal)
                return;

            TryModify();
            m_isBoard = newVal;
            ResetMass();

            // Removing the board also erases its mark and clears the id, so later code does not
            // refer to an erased mark.
            if (!m_isBoard && !m_boardMarkId.IsNull)
            {
                Manager.Erase(m_boardMarkId);
                m_boardMarkContentType = FenceMarkContentType.None;
                m_boardMarkId = McObjectId.Null;
            }

            _UpdateByTemplate(bUpdateAllInstances);
        }

        public McDbEntity GetDbEntity()
        {
            return DbEntity;
        }

        public List<MapiBase.Geometry.EntityGeometry> GetEditGeoms()
        {
            return DbEntity.Explode();
        }

        public IKmGenericObj KmO => FenceObj;

        /// <summary>
        /// The fence is the grandparent of the entity's project node. No node, or any exception on
        /// the way, gives null.
        /// </summary>
        public KmFence FenceObj
        {
            get
            {
                try
                {
                    McObjNode objNode = DbEntity.ProjectNode;

                    return objNode == null ? null : new KmFence(objNode.Parent.Parent);
                }
                catch
                {
                }

                return null;
            }
        }

        public KmMetaFence MetaFence
        {
            get
            {
                try
                {
                    McObjNode node = DbEntity.ProjectNode;

                    if (node == null)
                        return null;

                    // A meta-fence is returned only when the fence node belongs to exactly one
                    // "BoundFences" group. Zero or several groups give null.
                    List<Pelvira.Projects.McNodeGroup> boundFences = node.Parent.Parent.GroupedBy("BoundFences");

                    return boundFences == null || boundFences.Count != 1 ? null : new KmMetaFence(boundFences[0].Parent);
                }
                catch
                { 
                }

                return null;
            }
		}

        /// <summary>
        /// Only a positive cached mass is invalidated; it is set to -1 and change flag 2u is raised
        /// on the entity. A cached 0 is left alone, but the getter treats it as stale anyway.
        /// </summary>
        private void ResetMass()
        {
            if (m_FenceMass.FGT(0, KmUtil.dTol))
            {
                TryModify(false);
                m_FenceMass = -1;
                DbEntity.AddChangesFlags(2u);
            }
        }

        public double FenceMass
        {
            // Computes on demand whenever the cache is zero or below, so both -1 and a computed 0
            // lead to a fresh calculation on the next read.
            get
            {
                if (m_FenceMass.FLE(0))
                    m_FenceMass = _GetFenceMass();

                return m_FenceMass;
            }

            // Ignores negative values and values equal to the current one.
            set
            {
                if (m_FenceMass.FNE(value) && value.FGE(0))
                {
                    TryModify(false);
                    m_FenceMass = value;
                }
            }
        }

        /// <summary>
        /// Returns 0 when the handrail part is not in the cache. For each part, a copy of the
        /// cached parametric object gets the element's parameter codes and is weighed at a length;
        /// a user-typed element length takes precedence over the computed one.
        /// </summary>
        private double _GetFenceMass()
        {
            double dRes = 0.0;
            McParametricObject prmInst =  KmMain.ParametricCache.GetCopy(m_HandRail.UidStdPart);
            if (prmInst == null) return 0;

            double dLen = HandrailLen_L;
            if (m_HandRail.LenTypedByUser)
                dLen = m_HandRail.Len;

            prmInst.DbEntity.ObjectProperties["PrmCodes"] = m_HandRail.ParCode;
            dRes = KmUtil.CalculateMassOfStdPart(prmInst, dLen);

            if (IsIntermediateElementOn)
            {
                prmInst = KmMain.ParametricCache.GetCopy(m_InterElement.UidStdPart);
                prmInst.DbEntity.ObjectProperties["PrmCodes"] = this.m_InterElement.ParCode;
                var len = InterElementLen;
                if (m_InterElement.LenTypedByUser)
                    len = m_InterElement.Len;
                dRes += KmUtil.CalculateMassOfStdPart(prmInst, len);
            }

            prmInst = KmMain.ParametricCache.GetCopy(m_Stand.UidStdPart);
            prmInst.DbEntity.ObjectProperties["PrmCodes"] = this.m_Stand.ParCode;
            // Stands are weighed together, at the total stand length from _GetSummaryLenStand.
            double dLenForSerialSect = _GetSummaryLenStand();

            dRes += KmUtil.CalculateMassOfStdPart(prmInst, dLenForSerialSect);

            if (IsBoard)
                dRes += GetMassBoard();

            return dRes;
        }

        /// <summary>
        /// Names other than the three element names return 0. The board has no entry here and is
        /// weighed only through GetMassBoard.
        /// </summary>
        public double GetElementMassByName(string strNameEl)
        {
            double dRes = 0.0;
            if (strNameEl == Strings.FenceHandRail)
            {
                dRes = GetHandrailMass();
            }
            else if (strNameEl == Strings.FenceStand)
            {
                dRes = GetStandMass();
            }
            else if (strNameEl == Strings.FenceIntermediateElement)
            {
                dRes = GetIntermediateElementMass();
            }
            return dRes;
        }

        private double GetHandrailMass()
        {
            McParametricObject prmInst = KmMain.ParametricCache.GetCopy(m_HandRail.UidStdPart);

            double dLen = HandrailLen_L;
            if (m_HandRail.LenTypedByUser)
                dLen = m_HandRail.Len;

            prmInst.DbEntity.ObjectProperties["PrmCodes"] = m_HandRail.ParCode;
            return KmUtil.CalculateMassOfStdPart(prmInst, dLen);
        }

        private double GetStandMass()
        {
            McParametricObject prmInst = KmMain.ParametricCache.GetCopy(m_Stand.UidStdPart);
            prmInst.DbEntity.ObjectProperties["PrmCodes"] = this.m_Stand.ParCode;
            double dLenForSerialSect = _GetSummaryLenStand();
            return KmUtil.CalculateMassOfStdPart(prmInst, dLenForSerialSect);
        }

        private double GetIntermediateElementMass()
        {
            double dRes = 0.0;
            McParametricObject prmInst = KmMain.ParametricCache.GetCopy(m_InterElement.UidStdPart);
            prmInst.DbEntity.ObjectProperties["PrmCodes"] = this.m_InterElement.ParCode;
            var len = InterElementLen;
            if (m_InterElement.LenTypedByUser)
                len = m_InterElement.Len;
            dRes = KmUtil.CalculateMassOfStdPart(prmInst, len);
            return dRes;
        }

        /// <summary>
        /// Counts two stands always, n more when l2 is positive and one more when l3 is positive.
        /// For example, a stand length of 1000 with n = 1 and both spans positive gives 1000 * (1 +
        /// 1 + 2) = 4000.
        /// </summary>
        private double _GetSummaryLenStand()
        {
            double len = StandLen;
            if (m_Stand.LenTypedByUser)
                len = m_Stand.Len;

            double dLenForSerialSect = len * 2;
            if (Len_l2 > 0)
                dLenForSerialSect += len * m_n;
            if (Len_l3 > 0)
                dLenForSerialSect += len;

            return dLenForSerialSect;
        }

        /// <summary>
        /// Length and width are converted from document units to metres and multiplied by a density
        /// of 7850. For every plate standard except the two listed UIDs, the result is also
        /// multiplied by the thickness in metres. With millimetre units, 3000 x 140 x 4 gives 3 *
        /// 0.14 * 7850 * 0.004 ≈ 13.19.
        /// </summary>
        public double GetMassBoard()
        {
            // everything calculated in mm, but MLight count weight in meters
            var u_Thickness = m_boardThickness / 1000;
            var u_Height = LenBoard_L;
            var u_Width = m_board_H;
            // A user-typed board length is taken from the raw field; otherwise the rounded
            // LenBoard_L is used.
            if (m_BoardTypedByUser)
                u_Height = m_board_L;

            double dRes = 0;
            //Плотность стали равно 7850 кг/м3
            double m_density = 7850;
            DocumentDefaults unitsInfo = new DocumentDefaultsImpl();
            var documentLengthUnits = unitsInfo.getUnitName(MeasureCategory.Linear);
            var lengthConv = UnitUtils.GetUnitFactor(MeasureCategory.Linear, documentLengthUnits, Name.Meters);
            dRes = u_Height * lengthConv * (u_Width * lengthConv) * m_density;

            // в случае плиты есть особенность с массой (MAVG-734)
            var item = KmMain.ParametricCache.GetElements4Section(KmPlateInstance.TechFilterIndex).Where(x => x.Value.Description == this.m_sBoardStandard).FirstOrDefault();
            // When no standard matches, the key is 0, which differs from both listed UIDs, so the
            // thickness branch is taken.
            var plateUid = item.Key;
            if (plateUid != KmPlateInstance._sPlateUID_TU_36_26_11_5_89 && plateUid != KmPlateInstance._sPlateUID_GOST_8568_77)
            {
                // ширина на геометрию влияет, на массу умножаем сразу длину и высоту в умножении
                dRes = dRes * m_boardThickness * lengthConv;           
            }

            return dRes;
        }

        /// <summary>
        /// The index goes through s_nameCategory, so an index outside that list throws before the
        /// dictionary is read.
        /// </summary>
        public long GetElementUidByIndex(int idxElement)
        {
            return m_PropsElements[GetElementLocalNameByIndex(idxElement)].UidStdPart;
        }

        public long GetElementUidByLocalName(string sLocalName)
        {
            return m_PropsElements[sLocalName].UidStdPart;
        }

        public string GetElementLocalNameByIndex(int idxElement)
        {
            return s_nameCategory[idxElement];
        }

        /// <summary>
        /// Returns -1 for a name that is not in s_nameCategory.
        /// </summary>
        public int GetIndexElementByLocalName(string sLocalName)
        {
            return s_nameCategory.IndexOf(sLocalName);
        }

        /// <summary>
        /// Nothing is propagated when the flag is false or no meta-fence is bound. Otherwise this
        /// instance is passed to the meta-fence's UpdateByTemplate.
        /// </summary>
        private void _UpdateByTemplate(bool bUpdateAllInstances)
        {
            if (bUpdateAllInstances)
            {
                KmMetaFence metaFence = MetaFence;
                if (metaFence != null)
                    metaFence.UpdateByTemplate(this, true);
            }
        }

        private void _SetSectionType(TypeElement element, KmObject.KmCompositeSectionType ts, bool bUpdateAllInstances)
        {
            if (element.SectionType != ts)
            {
                TryModify();
                // Uses only the first cached section of the new type: that part's UID, the type
                // and its description as the standard. If the cache has no section of that type,
                // the element keeps its old values, yet the modification is still recorded.
                foreach (var section in KmMain.ParametricCache.GetElements4Section(ts))
                {
                    element.UidStdPart = section.Key;
                    element.SectionType = ts;
                    _SetStandard(element, section.Value.Description, false);
                    break;
                }
                _UpdateByTemplate(bUpdateAllInstances);
            }

        }

        /// <summary>
        /// Records a modification only when the material actually changes. The mass is not reset.
        /// </summary>
        private void _SetMaterial(TypeElement element, string material, bool bUpdateAllInstances)
        {
            if (element.Material != material)
            {
                TryModify(false);
                element.Material = material;
                _UpdateByTemplate(bUpdateAllInstances);
            }
        }
    }
}
