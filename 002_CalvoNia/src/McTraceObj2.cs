/*
 * Implements a custom CAD entity whose geometry is a 3D polyline held by an McLongObjectAssistant,
 * which also draws it with a chosen linetype and answers grip, snap and parameter queries. Each
 * segment can be shifted sideways by a signed count of OffsetStep units. MakeComplexOffsetPolyline
 * turns these counts into one joined offset polyline, and drawing, snapping, parameter lookup and
 * GetEntityPath use it instead of the stored path. Each end may be attached to another trace, a
 * connector or equipment through m_paramStart and m_paramEnd. Grip moves re-pick those
 * attachments, and OnPersistentReactor pulls the ends back when an attached object changes.
 * Version 2 state is written and read field by field, and static maps cache linetype names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.AplicationServices;
using Pelvira.Constants;
using Pelvira.CustomObjectBase;
using Pelvira.NativeLineTypes;
using LineTypes = Pelvira.NativeLineTypes.LineTypes;

namespace CalvoNia
{
    /// <summary>
    /// Класс описывает объекты конвейера в библиотеке
    /// Описывает экземпляры - объекты системы автоматизированного проектирования
    /// </summary>


    /// <summary>
    /// Пользовательский объект - конвейер
    /// </summary>
    /// 
    [CustomEntity(626, "00DB649A-633B-43CF-9C45-D29D6E5FDF2C", "McTrace2", "CalvoNia.Properties.Resources.resources/IDS_TRACE")]
    public class McTraceObj2 : McDynPropObject2, IPathEntity
    {

        #region Свойства
        /// <summary>
        /// Версия объекта 
        /// </summary>
        private const int _MajorVer = 2, _MinorVer = 1;

        /// <summary>
        /// Технологическое свойство для получения идентификатора класса
        /// Требуется для отладки работы алгоритмов  библиотеки
        /// </summary>
        public static Guid TypeID { get => McCustomBase.GetTypeID(typeof(McTraceObj2)); }

        /// <summary>
        /// Экземпляр класса настраивает линиетипы
        /// </summary>
        private McLongObjectAssistant m_assist = null;

        /// <summary>
        /// Описание точки присоединения к объекту в начале трассы
        /// </summary>
        protected McGeomParam m_paramStart;

        /// <summary>
        /// Описание точки присоединения к объекту в конце трассы
        /// </summary>
        protected McGeomParam m_paramEnd;

        /// <summary>
        /// Свойства точки привязки в начале трассы 
        /// </summary>
        protected double m_rAttachAngleStart;   //угол расчета точки привязки в начале трассы
        /// <summary>
        /// Negative values, such as the -1 set in onCreate, switch off the angle check in
        /// CorrectTraceAttachPosition, which then keeps this trace's own tangent instead of a
        /// rotated one.
        /// </summary>
        protected double m_rAttachAngleEnd;   //угол расчета точки привязки в конце трассы
        /// <summary>
        /// A negative distance, as left by onCreate, makes OnPersistentReactor snap that end
        /// straight to the point at its parameter; zero or more sends it through
        /// CorrectTraceAttachPosition, which measures the distance along the attached segment.
        /// </summary>
        protected double m_rAttachDistanceStart;  //дистанция расчета точки привязки в начале трассы
        protected double m_rAttachDistanceEnd;  //дистанция расчета точки привязки в конце трассы
        /// <summary>
        /// Свойство формата линии - шаг смещения
        /// Должно запоминаться не в миллиметрах, а как приведенное к масштабу трассы
        /// (задается в масштабе вставки, а затем преобразуется в масштабе трассы)
        /// </summary>
        protected double m_rOffsetStep;



        /// <summary>
        /// Свойство формата линии - раздвоенная с разной плотностью смещения равномерность смещения
        /// 
        /// </summary>
        protected List<int> m_listSegmentOffsetCount;


        /// Направление движения элементов 
        protected bool m_bDirectional;
        #endregion


        #region public свойства - доступны из свойств контекстного редактирования

        /// <summary>
        /// Свойство - Вспомогательный класс-настройщик линиетипов 
        /// </summary>
        public McLongObjectAssistant Assist
        {
            // Returns the assistant that most geometry, drawing and grip calls in this class
            // delegate to; onCreate creates it and links it to this entity.
            get { return m_assist; }
            // Only code in this assembly can replace the assistant; this setter does not call
            // SetLongObject on the new instance.
            internal set
            {
                m_assist = value;
            }
        }

        /// <summary>
        /// Трасса
        /// </summary>
        public Polyline3d Trace
        {
            // Reads straight from the assistant without applying segment offsets, unlike
            // GetEntityPath, and throws NullReferenceException if Assist is null.
            get { return this.Assist.Polyline; }
            set
            {
                // The setter does not call TryModify; callers such as OnPersistentReactor call it
                // before they assign.
                this.Assist.Polyline = value;
                // Sets bit value 32 in m_ObjectNetState, the same bit that OnTransform and
                // MoveGripsHandler set after a geometry change.
                m_ObjectNetState |= 32u;
                // Rechecks whether the new polyline lies flat in the XY plane at Z = 0, which
                // selects the overlay mode.
                this.UpdateOverlayMode();
            }
        }

        /// <summary>
        /// Параметрические свойства параметра начала трассы        
        /// </summary>
        public McGeomParam ParamStart
        {
            // An ID that IsNull means the start is free; GetInteractObjects and
            // OnPersistentReactor test it before they use the attached object.
            get { return m_paramStart; }
            set
            {
                // When TryModify fails the new value is dropped without notice; the attach, offset
                // and Directional setters below use the same guard.
                if (!this.TryModify()) return;
                m_paramStart = value;
            }
        }

        /// <summary>
        /// Параметрические свойства параметра окончания трассы        
        /// </summary>
        public McGeomParam ParamEnd
        {
            // An ID that IsNull means the end is free, and only then does GetContextMenu offer the
            // extend command.
            get { return m_paramEnd; }
            set
            {
                if (!this.TryModify()) return;
                m_paramEnd = value;
            }
        }

        /// <summary>
        /// Угол, на который нужно повернуть содержимое прикрепляемой трассы,
        /// чтобы направление линии поворота совпало с данной трассой
        /// </summary>
        [Browsable(false)]
        public double AttachAngleStart
        {
            // A value of zero or more makes CorrectTraceAttachPosition turn the attached trace's
            // tangent by this angle to get the start direction; a negative value leaves the
            // direction to this trace.
            get { return m_rAttachAngleStart; }
            set
            {
                if (!TryModify()) return;
                m_rAttachAngleStart = value;
            }
        }
        /// <summary>
        /// Угол, на который нужно повернуть содержимое прикрепляемой трассы,
        /// чтобы направление линии поворота совпало с данной трассой
        /// </summary>
        [Browsable(false)]
        public double AttachAngleEnd
        {
            get { return m_rAttachAngleEnd; }
            set
            {
                if (!TryModify()) return;
                m_rAttachAngleEnd = value;
            }
        }
        /// <summary>
        /// Боковой отступ
        /// </summary>
        [Browsable(false)]
        public double AttachDistanceStart
        {
            // Used as the distance along the attached segment when it is zero or more; a negative
            // value makes OnPersistentReactor snap the start straight to the point at
            // m_paramStart.
            get { return m_rAttachDistanceStart; }
            set
            {
                if (!TryModify()) return;
                m_rAttachDistanceStart = value;
            }
        }
        /// <summary>
        /// Боковой отступ
        /// </summary>
        [Browsable(false)]
        public double AttachDistanceEnd
        {
            // Same rule as AttachDistanceStart, applied to the last point and m_paramEnd.
            get { return m_rAttachDistanceEnd; }
            set
            {
                if (!TryModify()) return;
                m_rAttachDistanceEnd = value;
            }
        }
        /// <summary>
        /// Свойство формата линии - шаг смещения
        /// </summary>
        [Browsable(false)]
        public double OffsetStep
        {
            get
            {
                // m_rOffsetStep is stored in trace scale. The getter converts it for display by
                // dividing by DScale for the two measure linetypes and multiplying by Scale for
                // the rest: stored 1.0 with Scale 2 reads 2, and with a measure linetype and
                // DScale 4 it reads 0.25.
                if (this.IsMeasureLinetype())
                {
                    return m_rOffsetStep / this.DbEntity.DScale;
                }
                else
                {
                    return m_rOffsetStep * this.DbEntity.Scale;
                }
            }
            set
            {
                // The setter applies the inverse conversion, so a value read back right after
                // setting is unchanged while Scale and DScale stay the same; a zero Scale makes
                // the stored value infinite.
                if (!TryModify()) return;
                if (this.IsMeasureLinetype())
                {
                    m_rOffsetStep = value * this.DbEntity.DScale;
                }
                else
                {
                    m_rOffsetStep = value / this.DbEntity.Scale;
                }
            }
        }

        /// <summary>
        /// Returns true only for ENGINEER_WIDTH_LINE and ENGINEER_WIDTH_ROUND_LINE, and false when
        /// there is no assistant. The result chooses between DScale and Scale in OffsetStep and in
        /// OnSetNewPropertyValue.
        /// </summary>
        public bool IsMeasureLinetype()
        {
            if (null != m_assist)
            {
                switch (m_assist.Linetype)
                {
                    // размерные линиетипы
                    case LineTypes.ENGINEER_WIDTH_LINE:
                    case LineTypes.ENGINEER_WIDTH_ROUND_LINE:
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Свойство формата линии - раздвоенная с разной плотностью смещения равномерность смещения
        /// 
        /// </summary>
        [Browsable(false)]
        internal List<int> SegmentOffsetCountList
        {
            // Returns the live list rather than a copy, so MoveGripsHandler edits the trace's
            // offset counts in place.
            get { return m_listSegmentOffsetCount; }
            set
            {
                if (!this.TryModify()) return;
                // A null value is ignored, so the field keeps the list created in onCreate or
                // during loading.
                if (null != value)
                {
                    m_listSegmentOffsetCount = value;
                }

            }
        }

        /// <summary>
        /// Проверить, что все смещения на сегментах нулевые
        /// </summary>
        /// <returns></returns>
        internal bool IsAllZeroOffsets(Polyline3d polyOrigin)
        {
            // A missing polyline, a polyline with no segments or a missing offset list all count
            // as no offset.
            if ( (null == polyOrigin) || (0 == polyOrigin.Segments.Count) || (null == this.m_listSegmentOffsetCount) )
            {
                return true;
            }
            bool bAllZeroOffset = true;
            // When the list length differs from the segment count the entries are not inspected
            // and the result stays true. For example, three segments with the list [0, 2] report
            // all zero, so drawing and snapping use the plain polyline.
            if (this.m_listSegmentOffsetCount.Count == polyOrigin.Segments.Count) //only if same
            {
                foreach (int iEachOffset in this.m_listSegmentOffsetCount)
                {
                    if (0 != iEachOffset)
                    {
                        bAllZeroOffset = false;
                        break;
                    }
                }
            }
            return bAllZeroOffset;
        }

        [Browsable(false)]
        public bool Directional
        {
            get { return m_bDirectional; }
            set
            {
                if (!this.TryModify()) return;
                m_bDirectional = value;
            }
        }
        #endregion public свойства - доступны из свойств контекстного редактирования

        #region Реализация интерфейса IPathEntity
        /// <summary>
        /// Returns null without an assistant, a newly built joined offset polyline when any segment
        /// offset applies, and otherwise the assistant's own polyline object.
        /// </summary>
        public Polyline3d GetEntityPath()
        {
            if (null == this.m_assist) return null;
            var poly = this.m_assist.Polyline;
            if (!this.IsAllZeroOffsets(poly))
            {
                var poly2 = this.MakeComplexOffsetPolyline(poly);
                return poly2;
            }
            else
            {
                return poly;
            }
        }
        #endregion Реализация интерфейса IPathEntity

        #region Конструкторы
        /// <summary>
        /// Конструктор
        /// </summary>
        public McTraceObj2() : base(Pelvira.Constants.ObjectOverlays.OverlayModeEnum.SmartOverlay)
        {
            // Passes SmartOverlay to the base class and runs the same set-up as the flags
            // constructor with CreateObjectFlags.None, so the scales come from the current style.
            onCreate(CreateObjectFlags.None);
        }

        public McTraceObj2(CreateObjectFlags flags)
            : base(Pelvira.Constants.ObjectOverlays.OverlayModeEnum.SmartOverlay)
        {
            onCreate(flags);
        }

        /// <summary>
        /// Gives every field its starting value. The attach values of -1 and the offset step of 1.0
        /// are the values that the sign tests and the offset conversions later read.
        /// </summary>
        private void onCreate(CreateObjectFlags flags)
        {
            this.InitNetCommonProperties();

            this.ZOrder = 5001.0;
            this.m_assist = new McLongObjectAssistant();
            // Links the assistant back to this entity before its geometry is used; loading an
            // older major version repeats this link when it is missing.
            this.Assist.SetLongObject(this.Cast<McCdEntity>());
            // The assistant starts with linetype value 0; OnSetNewPropertyValue changes it when
            // the CustomLT property is edited.
            this.Assist.Linetype = 0;

            // The static ChamferAngle is copied into the maker here, so a later change to that
            // static affects only traces created afterwards or loaded through the older-version
            // branch.
            var maker = this.Assist.Maker;
            if (null != maker)
            {
                maker.ChamferAngle = McTraceObj2.ChamferAngle;
            }


            this.m_paramStart = new McGeomParam();
            this.m_paramEnd = new McGeomParam();

            this.m_rAttachAngleStart = -1;
            this.m_rAttachAngleEnd = -1;
            this.m_rAttachDistanceStart = -1;
            this.m_rAttachDistanceEnd = -1;

            this.m_rOffsetStep = 1.0d; // Меняется в грипах смещения

            // Starts empty, which IsAllZeroOffsets treats as no offset on any segment.
            this.m_listSegmentOffsetCount = new List<int>();

            this.m_bDirectional = false;

            // Without ComputeDefaults the scales are taken from the current style and the layer is
            // cleared. Temporary traces built with ComputeDefaults, as in OnGetOsnapPoints, skip
            // these three assignments.
            if (0 == (flags & CreateObjectFlags.ComputeDefaults))
            {
                this.DbEntity.Scale = McObjectManager.CurrentStyle.Scale;
                this.DbEntity.DScale = McObjectManager.CurrentStyle.MeasureScale;
                this.DbEntity.Layer = string.Empty;
            }
        }
        #endregion Конструкторы

        #region Сохранение-загрузка   
        public override hresult OnMcSerialization(McSerializationInfo info)
        {
            // The base-class state is written first under its own key, and OnMcDeserialization
            // reads it back first in the same way.
            info.Add("DynPropObject", this, typeof(McTraceObj2).BaseType);

            // The major and minor versions are written before the fields so that the reader can
            // turn newer data into a proxy before it reads anything else.
            info.Add("Major", _MajorVer);
            info.Add("Minor", _MinorVer);
            info.Add("Assist", this.m_assist);
            info.Add("paramStart", this.m_paramStart);
            info.Add("paramEnd", this.m_paramEnd);
            info.Add("AttachAS", this.m_rAttachAngleStart);
            info.Add("AttachAE", this.m_rAttachAngleEnd);
            info.Add("AttachDS", this.m_rAttachDistanceStart);
            info.Add("AttachDE", this.m_rAttachDistanceEnd);
            info.Add("OffsetStep", this.m_rOffsetStep);

            // The offset list is stored as an int array; loading appends it to an emptied list.
            info.Add("OffsetArr", this.m_listSegmentOffsetCount.ToArray());

            info.Add("Direct", this.m_bDirectional);

            return hresult.s_Ok;
        }

        public override hresult OnMcDeserialization(McSerializationInfo info)
        {
            info.GetObject("DynPropObject", this, typeof(McTraceObj2).BaseType);

            int major = -1, minor = -1;
            // A missing version key makes the whole load fail.
            if (!info.GetValue("Major", out major)) return hresult.e_Fail;
            if (!info.GetValue("Minor", out minor)) return hresult.e_Fail;

            // Data with a major version above 2 is not read, and the object becomes a proxy.
            if (major > _MajorVer) return hresult.e_MakeMeProxy;
            // Version 2 data must contain every key that OnMcSerialization writes. The first
            // missing key ends the load with e_Fail, and the fields read before it keep their new
            // values.
            if (2 == major)
            {
                if (!info.GetObject("Assist", this.m_assist)) return hresult.e_Fail;
                if (!info.GetObject("paramStart", this.m_paramStart)) return hresult.e_Fail;
                if (!info.GetObject("paramEnd", this.m_paramEnd)) return hresult.e_Fail;
                if (!info.GetValue("AttachAS", out this.m_rAttachAngleStart)) return hresult.e_Fail;
                if (!info.GetValue("AttachAE", out this.m_rAttachAngleEnd)) return hresult.e_Fail;
                if (!info.GetValue("AttachDS", out this.m_rAttachDistanceStart)) return hresult.e_Fail;
                if (!info.GetValue("AttachDE", out this.m_rAttachDistanceEnd)) return hresult.e_Fail;
                if (!info.GetValue("OffsetStep", out this.m_rOffsetStep)) return hresult.e_Fail;

                // The list is created or emptied before the stored array is appended, so no
                // earlier offsets remain.
                if (null == this.m_listSegmentOffsetCount)
                {
                    this.m_listSegmentOffsetCount = new List<int>();
                }
                else
                {
                    this.m_listSegmentOffsetCount.Clear();
                }
                int[] arrInt = null;
                if (!info.GetValue("OffsetArr", out arrInt)) return hresult.e_Fail;
                this.m_listSegmentOffsetCount.Clear();
                this.m_listSegmentOffsetCount.AddRange(arrInt);

                if (!info.GetValue("Direct", out this.m_bDirectional)) return hresult.e_Fail;


                return hresult.s_Ok;
            }
            else
            {
                // Any other major version, which can only be below 2 here, reads no fields of this
                // class. It only makes sure the assistant exists and is linked, copies the chamfer
                // angle and refreshes the overlay mode, and the method then returns e_Fail.
                if (null == this.Assist)
                {
                    this.m_assist = new McLongObjectAssistant();
                }
                if (null == this.Assist.GetLongObject())
                {
                    this.Assist.SetLongObject(this.Cast<McCdEntity>());
                }

                var maker = this.Assist.Maker;
                if (null != maker)
                {
                    maker.ChamferAngle = McTraceObj2.ChamferAngle;
                }


                // UpdateOverlayMode returns at once while the object has no ID.
                this.UpdateOverlayMode();

            }
            return hresult.e_Fail;
        }
        #endregion Сохранение-загрузка

        #region Реализация общих виртуальных методов McDynPropObject2

        /// <summary>
        /// Applies a value changed in the property panel after the base class has handled it.
        /// CustomLT, OffsetStep and Directional are handled by name, and any other name is matched
        /// against the assistant's linetype parameters.
        /// </summary>
        public override void OnSetNewPropertyValue(McDynPropertyImpl2 propSeted)
        {
            base.OnSetNewPropertyValue(propSeted);

            if (propSeted.Name == "CustomLT")
            {
                // An int or LineTypes value selects one of the assistant's own linetypes directly.
                if (propSeted.Value is int || propSeted.Value is LineTypes)
                {
                    this.Assist.Linetype = (LineTypes)(int)propSeted.Value;
                }
                else if (propSeted.Value is string)
                {
                    // A string is taken as a drawing linetype name: it goes onto DbEntity, the
                    // assistant switches to BYOBJECT, and that enum is written back into the
                    // property value.
                    this.DbEntity.LineTypeName = (string)propSeted.Value;
                    propSeted.Value = this.Assist.Linetype = LineTypes.BYOBJECT;
                }

            }
            else if (propSeted.Name == "OffsetStep")
            {
                // The incoming value is first converted with the factor opposite to the OffsetStep
                // setter, so the two cancel. With a measure linetype, 10 and DScale 2 give newVal
                // 5 and a stored m_rOffsetStep of 10.
                double newVal = (double)propSeted.Value;
                if (this.IsMeasureLinetype())
                {
                    newVal = newVal / this.DbEntity.DScale;
                }
                else
                {
                    newVal = newVal * this.DbEntity.Scale;
                }

                this.OffsetStep = newVal;
            }
            else if (propSeted.Name == "Directional")
            {
                this.Directional = (bool)propSeted.Value;
            }
            else
            {
                // The parameter collection is read into a local variable, edited, and assigned
                // back through the Parameters setter only when a name matched.
                LinetypeParameterCollection ColParams = this.Assist.Parameters;
                if (ColParams.Count > 0)
                {
                    bool needEdit = false;
                    for (int i = 0; i < ColParams.Count; i++)
                    {
                        LinetypeParameter itemParam = ColParams[i];
                        // Each parameter's system name is compared with the property name, and the
                        // loop stops at the first match.
                        string name = this.Assist.GetParamSystemName(itemParam.typeParam);
                        if (name == propSeted.Name)
                        {
                            // Text alignment values that arrive as strings are parsed by the
                            // alignment type converters with the invariant culture.
                            if (MeasureParameterTypes.TextVertAlign == itemParam.typeMeasure &&
                                propSeted.Value is string
                                )
                            {
                                itemParam.Value = new McVertTextAlignTypeConverter().ConvertFrom(null, System.Globalization.CultureInfo.InvariantCulture, propSeted.Value);
                            }
                            else if (MeasureParameterTypes.TextHorzAlign == itemParam.typeMeasure &&
                                propSeted.Value is string
                                )
                            {
                                itemParam.Value = new McHorzTextAlignTypeConverter().ConvertFrom(null, System.Globalization.CultureInfo.InvariantCulture, propSeted.Value);
                            }
                            else if (MeasureParameterTypes.Linear_Measure == itemParam.typeMeasure)
                            {
                                // Linear measures are multiplied by DScale before they are stored,
                                // so 5 with DScale 2 becomes 10. The cast throws
                                // InvalidCastException if the value is not a boxed double.
                                itemParam.Value = (double)propSeted.Value * this.DbEntity.DScale;
                            }
                            else
                            {
                                itemParam.Value = propSeted.Value;
                            }
                            needEdit = true;
                            break;
                        }
                    }
                    if (needEdit)
                    {
                        this.Assist.Parameters = ColParams;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the fixed filter value that GetClassFilterList wraps into a one-element list.
        /// </summary>
        public override int GetDefaultClassFilter()
        {
            return 821;
        }

        public override List<int> GetClassFilterList()
        {
            return new List<int>() { this.GetDefaultClassFilter() };
        }

        /// <summary>
        /// Выборка линиетипов из диапазона
        /// </summary>
        private static bool _AddLinetypes(McLongObjectAssistant assist, LineTypes from, LineTypes to)
        {
            // Walks the enum values from 'from' to 'to', both included, sets the given assistant
            // to each one to read its LinetypeName, and records the pair in both maps. A null
            // assistant or a reversed range adds nothing and returns false.
            if (null == assist || from > to) return false;
            for (LineTypes item = from; item <= to; item++)
            {
                assist.Linetype = item;

                string name = assist.LinetypeName;
                // Dictionary.Add throws on a repeated key, so two linetypes that share a name
                // raise an exception here.
                McTraceObj2.m_mapLt2Name.Add(item, name);
                McTraceObj2.m_mapName2Lt.Add(name, item);
            }
            return true;
        }

        /// <summary>
        /// Заполняем массив линиетипов
        /// </summary>
        private static void InitLinetypes()
        {
            // The maps are refilled only when either one is empty; both are cleared first so that
            // they are rebuilt together.
            if (0 == McTraceObj2.m_mapLt2Name.Count || 0 == McTraceObj2.m_mapName2Lt.Count)
            {
                McTraceObj2.m_mapLt2Name.Clear();
                McTraceObj2.m_mapName2Lt.Clear();
                McLongObjectAssistant assist = new McLongObjectAssistant();
                // Only BYOBJECT and the enum values from ENGINEER_TEXT_LINE through
                // ENGINEER_WIDTH_ROUND_LINE are registered; any other value has no name in these
                // maps.
                McTraceObj2._AddLinetypes(assist, LineTypes.BYOBJECT, LineTypes.BYOBJECT);
                McTraceObj2._AddLinetypes(assist, LineTypes.ENGINEER_TEXT_LINE, LineTypes.ENGINEER_WIDTH_ROUND_LINE);
            }
        }

        /// <summary>
        /// Создает коллекцию линиетипов
        /// </summary>
        /// <returns></returns>
        public static List<string> GetAllLineTypes()
        {
            // Fills the cache on first use and returns its names as a new list.
            McTraceObj2.InitLinetypes();
            return McTraceObj2.m_mapLt2Name.Values.ToList();
        }

        /// <summary>
        /// Получить имя по типу линиетипа
        /// </summary>
        /// <param name="t">Тип линиетипа</param>
        /// <returns>Имя прочитанного линиетипа</returns>
        public static string GetLinetypeName(LineTypes t)
        {
            McTraceObj2.InitLinetypes();
            string name = null;
            // A linetype that is not registered yields an empty string rather than null.
            if (McTraceObj2.m_mapLt2Name.TryGetValue(t, out name))
            {
                return name;
            }
            return string.Empty;
        }

        /// <summary>
        /// Получить
        /// </summary>
        /// <param name="s">Имя прочитанного линиетипа</param>
        /// <returns>Тип линиетипа</returns>
        public static LineTypes GetLinetypeByName(string s)
        {
            McTraceObj2.InitLinetypes();
            // An unknown name falls back to BYOBJECT; a null name makes Dictionary.TryGetValue
            // throw ArgumentNullException.
            LineTypes t = LineTypes.BYOBJECT;
            if (McTraceObj2.m_mapName2Lt.TryGetValue(s, out t))
            {
                return t;
            }

            return LineTypes.BYOBJECT;
        }


        /// <summary>
        /// Returns true when the polyline is not flat in the XY plane at Z = 0. That is the case
        /// when IsPlanar fails, when the plane origin's Z makes Util.FNE(0.0, Z) hold, or when the
        /// plane normal is not codirectional with +Z. A null polyline or one without segments gives
        /// false.
        /// </summary>
        protected bool IsPolyline3d(Polyline3d poly)
        {
            if (null == poly)
                return false;
            if (poly.Segments.Count < 1)
                return false;
            Plane3d pl = null;
            bool bIsPolyline2d = !poly.IsPlanar(out pl, Main.tol);
            if (!bIsPolyline2d && null != pl)
            {
                // Only a +Z normal passes, so a flat polyline at Z = 0 whose plane normal comes
                // back as -Z also returns true.
                if (Util.FNE(0.0, pl.Origin.Z) || !pl.Normal.IsCodirectionalTo(Vector3d.ZAxis, Main.tol))
                    bIsPolyline2d = true;
            }
            return bIsPolyline2d;
        }

        /// <summary>
        /// Если объект лежит в плоскости XY, то свойство OverlayMode
        /// устанавливается в значение 2, что обеспечивает его отображаемость
        /// В противном случае
        /// это должен быть обычный объект 3D
        /// и свойство OverlayMode устанавливается в ноль
        /// </summary>
        /// <returns>True - если значение параметра OverlayMode было изменено </returns>
        protected bool UpdateOverlayMode()
        {
            // Returns false without any change until the object has an ID, so calls made during
            // construction and loading do nothing.
            if (this.ID.IsNull) return false; // first load
            var oldMode = this.OverlayMode;
            var newMode = oldMode;

            if (this.IsPolyline3d(this.Assist.Polyline))
            {
                // Off for a trace outside the XY plane, SmartOverlay for one lying in it.
                newMode = Pelvira.Constants.ObjectOverlays.OverlayModeEnum.Off;
            }
            else
            {
                newMode = Pelvira.Constants.ObjectOverlays.OverlayModeEnum.SmartOverlay;
            }

            if (newMode != oldMode)
            {
                // The result of TryModify is not checked: OverlayMode is set either way, and true
                // is returned only when the mode actually changed.
                this.TryModify();
                this.OverlayMode = newMode;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Passes every event to the assistant when one exists and returns s_Ok whatever it does.
        /// </summary>
        public override hresult OnEvent(McEntity.Events ev, object param)
        {
            if (null != this.Assist)
            {
                this.Assist.OnEvent(ev, param);
            }

            return hresult.s_Ok;
        }

        public override void OnDraw(GeometryBuilder Builder)
        {
            // Clears earlier contours and builder output, then makes colour, linetype and weight
            // follow the object.
            this.Contours.Clear();
            Builder.Clear();
            Builder.Color = Colors.ByObject;
            Builder.LineType = Pelvira.Constants.LineTypes.ByObject;
            Builder.LineWidth = LineWeights.ByObject;

            var path = this.Assist.Polyline;
            // An empty trace draws nothing, but the builder has already been cleared.
            if (path.Segments.Count == 0)
                return;
            bool isPolyline2d = this.IsPolyline3d(path);
            // A trace outside the XY plane is drawn as a plain polyline in forced 3D mode, without
            // the assistant's linetype rendering.
            if (isPolyline2d)
            {
                Builder.Is3d = true; // Принудительное 3d-отображение
            }
            if (!this.IsAllZeroOffsets(path))
            {
                var complexPolyline = this.MakeComplexOffsetPolyline(path);
                if (isPolyline2d)
                {
                    Builder.DrawPolyline(complexPolyline);
                }
                else
                {
                    // The assistant draws only its current polyline, so the offset polyline is
                    // swapped in for the draw and the stored path is restored right after. The
                    // assignment goes to Assist directly, so no state bit is set and no overlay
                    // update happens.
                    this.Assist.Polyline = complexPolyline;
                    this.Assist.OnDraw(Builder);
                    this.Assist.Polyline = path;
                }
            }
            else
            {
                if (isPolyline2d)
                {
                    Builder.DrawPolyline(path);
                }
                else
                {
                    this.Assist.OnDraw(Builder);
                }
            }
        }

        public override void OnTransform(Matrix3d tfm)
        {
            // The assistant transforms the geometry; the state bit is then set and the overlay
            // mode rechecked, because a transform can move the trace out of the XY plane or into
            // it.
            this.Assist.OnTransform(tfm);
            m_ObjectNetState |= 32u;
            UpdateOverlayMode();
        }


        public override List<Point3d> OnGetGripPoints()
        {
            // The points come straight from the assistant's stored polyline, with no segment
            // offsets applied.
            return this.Assist.OnGetGripPoints();
        }

        public override void OnMoveGripPoints(List<int> indexes, Vector3d offset, bool Stretch)
        {
            this.Assist.OnMoveGripPoints(indexes, offset, Stretch);
            // After the assistant moves the points, the overlay mode is rechecked; this method
            // does not call TryModify.
            this.UpdateOverlayMode();
        }

        public override bool GetGripPoints(GripPointsInfo info)
        {
            // Builds the grips for interactive editing: contour grips along Trace, tagged start
            // and end grips, and, for a flat trace, one arrow grip per segment; MoveGripsHandler
            // then handles their moves.
            var grips = McContourSmartGrip<McTraceObj2>.GetGrips4Contour(this.Trace, 0, 0, this.MoveContourGrip);
            foreach (var grip in grips)
            {
                info.AppendGrip(grip);
            }
            ///
            /// Требуется установка второго грипа, который можно будет смещать вместе с концом обзектного пути
            /// если в конце объекта есть параметр
            /// если в начале объекта есть параметр 
            /// и они не смещаются (те точки по концам крестиком)
            ///
            McBaseGrip gripStart = null;
            // The grip with Id 0 is tagged Start so that MoveGripsHandler can re-pick the start
            // attachment.
            for (int i = 0; i < info.Grips.Count; ++i)
            {
                if (0 == info.Grips[i].Id)
                {
                    gripStart = info.Grips[i];
                    break;
                }
            }
            if (null != gripStart)
            {
                gripStart.Tag = TraceGripTags.Start;
                gripStart.Color = Main.ColorGripIntel;
            }
            McBaseGrip gripEnd = null;
            // The search runs from the back: the last grip with Standard appearance is tagged End,
            // and grips with any other appearance are passed over.
            for (int i = info.Grips.Count - 1; i >= 0; --i)
            {
                if (McBaseGrip.GripAppearance.Standard == info.Grips[i].Appearance)
                {
                    gripEnd = info.Grips[i];
                    break;
                }
            }
            if (null != gripEnd)
            {
                gripEnd.Tag = TraceGripTags.End;
                gripEnd.Color = Main.ColorGripIntel;
            }
            ///
            var objPoly = this.Assist.Polyline;
            // Repeats the test of IsPolyline3d on the assistant's polyline; offset grips are added
            // only when the trace lies flat in the XY plane at Z = 0.
            Plane3d pl = null;
            bool isPolyline2d = !objPoly.IsPlanar(out pl, Main.tol);
            if (!isPolyline2d && null != pl)
            {
                if (Util.FNE(0.0, pl.Origin.Z) || !pl.Normal.IsCodirectionalTo(Vector3d.ZAxis, Main.tol))
                    isPolyline2d = true;
            }
            if (!isPolyline2d)
            {
                var offsets = this.GetOffsetControlGrips();
                if (null != offsets)
                {
                    foreach (var offset in offsets)
                    {
                        info.AppendGrip(offset);
                    }
                }
            }
            ///
            info.MoveGrips = this.MoveGripsHandler;
            return true;
        }

        private void MoveContourGrip(McTraceObj2 objTrace, McBaseGrip grip, Vector3d offset)
        {
            // Lets a contour grip reshape the assistant's polyline. The result is assigned back
            // only when SmartMouseMove reports a change and TryModify succeeds.
            McContourSmartGrip<McTraceObj2> asContour = grip as McContourSmartGrip<McTraceObj2>;
            if (null == asContour) return;
            var poly = objTrace.Assist.Polyline;
            if (!asContour.SmartMouseMove(objTrace, poly, offset)) return;
            if (!objTrace.TryModify()) return;
            objTrace.Assist.Polyline = poly;
        }

        public void MoveGripsHandler(Object obj, List<McBaseGrip> grips, Vector3d offset)
        {
            // Handles a move of any set of this trace's grips: offset arrows update the
            // per-segment counts, and Start or End grips re-pick what that end is attached to.
            McTraceObj2 objTrace = obj as McTraceObj2;
            if (null == objTrace) return;
            // A zero-length move does nothing.
            if (offset.IsZeroLength(Main.tol)) return;
            objTrace.TryModify();
            McBaseGrip gripStart = null;
            McBaseGrip gripEnd = null;
            bool bOffsetGrips = false;
            // This first pass only sorts the grips by tag type; the OffsetGripInfo and
            // TraceGripTags tags come from GetOffsetControlGrips and GetGripPoints.
            foreach (var grip in grips)
            {
                if (grip.Tag is OffsetGripInfo)
                {
                    bOffsetGrips = true;
                }
                else if (grip.Tag is TraceGripTags)
                {
                    if (TraceGripTags.Start == (TraceGripTags)grip.Tag)
                    {
                        gripStart = grip;
                    }
                    else if (TraceGripTags.End == (TraceGripTags)grip.Tag)
                    {
                        gripEnd = grip;
                    }
                }
            }
            if (bOffsetGrips)
            {
                ///
                /// нужно перерисовать двойной контур
                ///
                List<int> arrOffsets = objTrace.SegmentOffsetCountList;
                int iSegCount = objTrace.Trace.Segments.Count;
                // If the list does not hold one entry per segment it is reset to zeros first. For
                // example, 4 segments with 2 stored counts give [0, 0, 0, 0] before the moved
                // grips are applied.
                if (iSegCount != arrOffsets.Count)
                {
                    arrOffsets.Clear();
                    for (int i = 0; i < iSegCount; ++i)
                    {
                        arrOffsets.Add(0);
                    }
                }
                double step = objTrace.OffsetStep;
                foreach (var grip in grips)
                {
                    if (grip.Tag is OffsetGripInfo)
                    {
                        OffsetGripInfo ogiTag = grip.Tag as OffsetGripInfo;
                        // Only grips whose Id equals their tag's segment index are applied, which
                        // is how GetOffsetControlGrips creates them.
                        if (ogiTag.idxSeg == grip.Id)
                        {
                            // The new position is AltPosition, the sample point on the original
                            // segment, plus the mouse offset. It is then projected onto the line
                            // through that point along vOffsetPlus.
                            Point3d newpos = grip.AltPosition + offset;
                            Vector3d newvec = newpos - ogiTag.ptOrigin;
                            Point3d newproj = (new Line3d(ogiTag.ptOrigin, ogiTag.ptOrigin + ogiTag.vOffsetPlus)).ClosestPointTo(ogiTag.ptOrigin + newvec);
                            Vector3d vproj = newproj - ogiTag.ptOrigin;
                            int iSign = 1;
                            // The count becomes negative when the projection points more than 90
                            // degrees away from vOffsetPlus.
                            if (vproj.GetAngleTo(ogiTag.vOffsetPlus) > System.Math.PI * 0.5)
                            {
                                iSign = -1;
                            }
                            // The distance is rounded to a whole number of steps: a projection 7.4
                            // long with step 2 gives 3.7 + 0.5001, truncated to 4, so the entry
                            // becomes 4 or -4.
                            int int_step = (int)((vproj.Length / step) + 0.5001);
                            arrOffsets[ogiTag.idxSeg] = int_step * iSign;

                        }

                    }
                }
                // Assigning the same list back goes through the setter's TryModify guard.
                objTrace.SegmentOffsetCountList = arrOffsets;
            }

            /// 
            /// Сдвигаем грипы подключений
            /// 

            if (!objTrace.ID.IsNull)
            {
                // Attachments are re-picked only for a trace already in the database. For each
                // moved end, UpdateAlignParamState chooses the attachment, and a true result
                // stores it and computes a new attach distance and angle.
                if (null != gripStart)
                {
                    McGeomParam paramAlign = objTrace.ParamStart;
                    if (this.UpdateAlignParamState(gripStart, offset, ref paramAlign))
                    {
                        objTrace.ParamStart = paramAlign;
                        // The cast gives null when the new attachment is a connector, equipment or
                        // nothing, and that value is still passed to
                        // CalcSpecialAttachParametersToTrace.
                        McTraceObj2 objAlign = objTrace.ParamStart.ID.GetObject() as McTraceObj2;
                        McTraceCustomPlacer placer = new McTraceCustomPlacer(objTrace);
                        double rAttachDistance = -1;
                        double rAttachAngle = -1;
                        // Distance and angle start at -1 and keep that value unless the placer
                        // changes them, and OnPersistentReactor and CorrectTraceAttachPosition
                        // read a negative value as having no distance or angle.
                        placer.CalcSpecialAttachParametersToTrace(objAlign, objTrace.ParamStart, true, ref rAttachDistance, ref rAttachAngle);
                        objTrace.AttachDistanceStart = rAttachDistance;
                        objTrace.AttachAngleStart = rAttachAngle;
                        placer.Dispose();
                    }
                }
                if (null != gripEnd)
                {
                    McGeomParam paramAlign = objTrace.ParamEnd;
                    if (this.UpdateAlignParamState(gripEnd, offset, ref paramAlign))
                    {
                        objTrace.ParamEnd = paramAlign;
                        McTraceObj2 objAlign = objTrace.ParamEnd.ID.GetObject() as McTraceObj2;
                        McTraceCustomPlacer placer = new McTraceCustomPlacer(objTrace);
                        double rAttachDistance = -1;
                        double rAttachAngle = -1;
                        placer.CalcSpecialAttachParametersToTrace(objAlign, objTrace.ParamEnd, true, ref rAttachDistance, ref rAttachAngle);
                        objTrace.AttachDistanceEnd = rAttachDistance;
                        objTrace.AttachAngleEnd = rAttachAngle;
                        placer.Dispose();
                    }
                }
            }

            ///
            objTrace.ObjNetState |= 32u;
            this.UpdateOverlayMode();
            return;
        }

        public override bool OnGetOsnapPoints(OsnapMode osnapMode, Point3d pickPoint, Point3d lastPoint, List<Point3d> osnapPoints)
        {
            // The output list is emptied first. When offsets exist, the snap points come from a
            // temporary trace that holds the joined offset polyline, so they lie on the drawn
            // geometry.
            osnapPoints.Clear();
            var poly = this.Assist.Polyline;
            if (!this.IsAllZeroOffsets(poly))
            {
                McTraceObj2 tempTrace = new McTraceObj2(CreateObjectFlags.ComputeDefaults);
                var complexPolyline = this.MakeComplexOffsetPolyline(poly);
                tempTrace.Assist.Polyline = complexPolyline;
                return tempTrace.Assist.OnGetOsnapPoints(osnapMode, pickPoint, lastPoint, osnapPoints);
            }
            else
            {
                return this.Assist.OnGetOsnapPoints(osnapMode, pickPoint, lastPoint, osnapPoints);
            }
        }
        #endregion Реализация общих виртуальных методов McDynPropObject2

        #region Смещение полилинии

        public Polyline3d MakeComplexOffsetPolyline(Polyline3d polyOrigin)
        {
            // Builds one continuous polyline from the per-segment offset curves. The first curve
            // is cloned, and each following curve is joined to the last segment built so far by
            // trimming or extending both to their intersection.
            var polyOffset = new Polyline3d();
            // Passing null makes each segment use its own OffsetStep count.
            var arrCurves = this.GetOffsetCurves(polyOrigin, null);
            if (arrCurves.Count>0)
            {
                polyOffset.Segments.AddCurve(arrCurves[0].Clone() as Curve3d);
            }
            for (int i = 1; i < arrCurves.Count; ++i)
            {
                // prev comes from the result being built and so already includes earlier trimming,
                // while next is the raw offset curve.
                Curve3d prev = polyOffset.Segments[polyOffset.Segments.Count - 1];
                Curve3d next = arrCurves[i];
                if (null == prev || null == next) continue;// assert
                bool isJoined = false;
                var linePrev = prev as LineSeg3d;
                var lineNext = next as LineSeg3d;
                var arcPrev = prev as CircArc3d;
                var arcNext = next as CircArc3d;
                // Two non-parallel lines are cut where their infinite lines cross. A horizontal
                // line ending at (10, 2) and a vertical line starting at (12, 0) meet at (12, 2),
                // so the result is start to (12, 2), then (12, 2) to the vertical line's end.
                if (null != linePrev && null != lineNext)
                {
                    var vLinePrev = linePrev.Direction;
                    var vLineNext = lineNext.Direction;
                    if (!vLinePrev.IsParallelTo(vLineNext, Main.tol))
                    {
                        Point3d pt = Point3d.Origin;
                        if (linePrev.Line.IntersectWith(lineNext.Line, out pt, Main.tol))
                        {
                            polyOffset.Segments.RemoveLastSegment();
                            polyOffset.Segments.AddSegment(new LineSeg3d(linePrev.StartPoint, pt));
                            polyOffset.Segments.AddSegment(new LineSeg3d(pt, lineNext.EndPoint));
                            isJoined = true;
                        }
                    }
                }
                else if (null != linePrev && null != arcNext)
                {
                    // A line followed by an arc is intersected with the arc's full circle. Of two
                    // hits, the one nearer the line's end is kept, with p1 chosen on a tie within
                    // 1e-4; the line is cut there and the arc is rebuilt from that point to its
                    // original end.
                    int numInt2 = 0;
                    Point3d p1 = Point3d.Origin, p2 = Point3d.Origin, res = Point3d.Origin;
                    var circArc = new CircArc3d(arcNext.Center, arcNext.Normal, arcNext.Radius);
                    if (circArc.IntersectWith(linePrev.Line, out numInt2, out p1, out p2, Main.tol))
                    {
                        bool isFound = true;
                        if (1 == numInt2)
                        {
                            res = p1;
                        }
                        else if (2 == numInt2)
                        {
                            double dist1 = (p1 - linePrev.EndPoint).LengthSqrd;
                            double dist2 = (p2 - linePrev.EndPoint).LengthSqrd;
                            if (Util.FLE(dist1, dist2, 1e-4))
                                res = p1;
                            else
                                res = p2;
                        }
                        else
                        {
                            isFound = false;
                        }
                        if (isFound)
                        {
                            polyOffset.Segments.RemoveLastSegment();
                            polyOffset.Segments.AddSegment(new LineSeg3d(linePrev.StartPoint, res));
                            var vec1 = res - arcNext.Center;
                            var vec2 = arcNext.EndPoint - arcNext.Center;
                            // The sweep is the angle from res to the arc's end about its normal,
                            // and the rebuilt arc starts at angle 0 from vec1, which points to
                            // res.
                            double deltaAngle = vec1.GetAngleTo(vec2, arcNext.Normal);
                            polyOffset.Segments.AddSegment(new CircArc3d(
                                arcNext.Center,
                                arcNext.Normal,
                                vec1,
                                arcNext.Radius,
                                0.0,
                                deltaAngle));
                            isJoined = true;
                        }
                    }

                }
                else if (null != arcPrev && null != lineNext)
                {
                    // An arc followed by a line mirrors the case above: the hit nearest the line's
                    // start is kept, the arc keeps its start and ends at that hit, and the line
                    // runs from there to its own end.
                    int numInt = 0;
                    Point3d p1 = Point3d.Origin, p2 = Point3d.Origin, res = Point3d.Origin;
                    var circArc = new CircArc3d(arcPrev.Center, arcPrev.Normal, arcPrev.Radius);
                    if (circArc.IntersectWith(lineNext.Line, out numInt, out p1, out p2, Main.tol))
                    {
                        bool isFound = true;
                        if (1 == numInt)
                        {
                            res = p1;
                        }
                        else if (2 == numInt)
                        {
                            double dist1 = (p1 - lineNext.StartPoint).LengthSqrd;
                            double dist2 = (p2 - lineNext.StartPoint).LengthSqrd;
                            if (Util.FLE(dist1, dist2, 1e-4))
                                res = p1;
                            else
                                res = p2;
                        }
                        else
                        {
                            isFound = false;
                        }
                        if (isFound)
                        {
                            polyOffset.Segments.RemoveLastSegment();
                            var vec1 = arcPrev.StartPoint - arcPrev.Center;
                            var vec2 = res - arcPrev.Center;
                            double deltaAngle = vec1.GetAngleTo(vec2, arcPrev.Normal);
                            polyOffset.Segments.AddSegment(new CircArc3d(
                                arcPrev.Center,
                                arcPrev.Normal,
                                vec1,
                                arcPrev.Radius,
                                0.0,
                                deltaAngle));
                            polyOffset.Segments.AddSegment(new LineSeg3d(res, lineNext.EndPoint));
                            isJoined = true;
                        }
                    }

                }
                else if (null != arcPrev && null != arcNext)
                {
                    // Two arcs are joined at the intersection of their full circles that lies
                    // nearest the first arc's end; the first arc is rebuilt to end there and the
                    // second to start there.
                    int intersectionCount = 0;
                    Point3d p1 = Point3d.Origin, p2 = Point3d.Origin, res = Point3d.Origin;
                    var circArc1 = new CircArc3d(arcPrev.Center, arcPrev.Normal, arcPrev.Radius);
                    var circArc2 = new CircArc3d(arcNext.Center, arcNext.Normal, arcNext.Radius);
                    if (circArc1.IntersectWith(circArc2, out intersectionCount, out p1, out p2, Main.tol))
                    {
                        bool isFound = true;
                        if (1 == intersectionCount)
                        {
                            res = p1;
                        }
                        else if (2 == intersectionCount)
                        {
                            double dist1 = (p1 - arcPrev.EndPoint).LengthSqrd;
                            double dist2 = (p2 - arcPrev.EndPoint).LengthSqrd;
                            if (Util.FLE(dist1, dist2, 1e-4))
                                res = p1;
                            else
                                res = p2;
                        }
                        else
                        {
                            isFound = false;
                        }
                        if (isFound)
                        {
                            polyOffset.Segments.RemoveLastSegment();
                            var vec1 = arcPrev.StartPoint - arcPrev.Center;
                            var vec2 = res - arcPrev.Center;
                            double deltaAngle = vec1.GetAngleTo(vec2, arcPrev.Normal);
                            polyOffset.Segments.AddSegment(new CircArc3d(
                                arcPrev.Center,
                                arcPrev.Normal,
                                vec1,
                                arcPrev.Radius,
                                0.0,
                                deltaAngle));
                            vec1 = res - arcNext.Center;
                            vec2 = arcNext.EndPoint - arcNext.Center;
                            deltaAngle = vec1.GetAngleTo(vec2, arcNext.Normal);
                            polyOffset.Segments.AddSegment(new CircArc3d(
                                arcNext.Center,
                                arcNext.Normal,
                                vec1,
                                arcNext.Radius,
                                0.0,
                                deltaAngle));
                            isJoined = true;
                        }
                    }
                }
                else
                {
                    isJoined = true;
                }
                // When a line or arc pair could not be intersected, for example parallel lines or
                // circles that do not meet, a connecting line is added from the end of the built
                // polyline to the start of the next curve, followed by a clone of that curve.
                if (!isJoined)
                {
                    Point3d ptPrev = Point3d.Origin;
                    Point3d ptNext = Point3d.Origin;
                    prev.HasEndPoint(ref ptPrev);
                    next.HasStartPoint(ref ptNext);
                    polyOffset.Segments.AddSegment(new LineSeg3d(ptPrev, ptNext));
                    polyOffset.Segments.AddCurve(next.Clone() as Curve3d);
                }
            }

            return polyOffset;
        }

        public List<Curve3d> GetOffsetCurves(Polyline3d polyOrigin, object oSpecialOffset)
        {
            // Returns one curve per segment, in segment order. It is the segment itself when its
            // offset is zero, and otherwise the first segment of the first trimmed offset of that
            // segment taken alone.
            List<Curve3d> res = new List<Curve3d>();
            double step = this.OffsetStep;
            for (int i = 0; i < polyOrigin.Segments.Count; ++i)
            {
                Curve3d seg = polyOrigin.Segments[i];
                res.Add(seg);
                int iCountInSegment = 0;
                if (i < this.m_listSegmentOffsetCount.Count)
                {
                    iCountInSegment = this.m_listSegmentOffsetCount[i];
                }
                // oSpecialOffset, when given, must be a boxed double and replaces every segment's
                // offset. Otherwise the offset is OffsetStep times the segment's count, so step 2
                // and count -3 give -6, and segments beyond the list use count 0.
                double delta = null != oSpecialOffset ? (double)oSpecialOffset : step * iCountInSegment;
                // Offsets within 1e-4 of zero leave the segment as it is; when GetTrimmedOffset
                // yields nothing usable, the original segment also stays.
                if (null != seg && !Util.FEQ(delta, 0.0, 1e-4))
                {
                    // Здесь подключаем более тяжелый механизм смещения с обработкой дуг и полилиний
                    Polyline3d segpoly = new Polyline3d();
                    segpoly.Segments.AddCurve(seg);
                    var offsets = segpoly.GetTrimmedOffset(delta);
                    if (null != offsets && offsets.Count > 0 && offsets[0].Segments.Count > 0)
                    {
                        res[res.Count - 1] = offsets[0].Segments[0];
                    }

                }
            }
            return res;
        }

        private List<McBaseGrip> GetOffsetControlGrips()
        {
            // Creates one arrow grip per segment at its quarter point, moved along the segment's
            // offset direction by OffsetStep times the segment's count.
            var poly = this.Assist.Polyline;
            // A fixed 0.01 offset is computed for every segment only to learn which side
            // GetTrimmedOffset treats as positive.
            List<Curve3d> arrOffsetCurves = this.GetOffsetCurves(poly, 0.01);
            List<McBaseGrip> arrGrips = new List<McBaseGrip>();
            for (int i = 0; i < poly.Segments.Count; ++i)
            {
                Vector3d v = Vector3d.Identity;
                Point3d p = Point3d.Origin;
                Point3d ptOffset = Point3d.Origin;
                var curSeg = poly.Segments[i];
                if (null != curSeg)
                {
                    var interval = curSeg.GetInterval();
                    double a = 0.0;
                    double b = 0.0;
                    a = interval.Lower; b = interval.Upper;
                    List<Vector3d> samplesDer1 = null;
                    // The point and first derivative are taken a quarter of the way through the
                    // segment's parameter interval, and the offset curve is sampled at the same
                    // fraction so that the two points correspond.
                    p = curSeg.EvalPoint(a + 0.25 * (b - a), 1, ref samplesDer1);
                    if (null != samplesDer1 && samplesDer1.Count > 0)
                    {
                        v = samplesDer1[0];
                    }
                    // A segment with a zero tangent at that point gets no grip.
                    if (!v.IsZeroLength(Main.tol))
                    {
                        // А теперь offset
                        var offsetSeg = arrOffsetCurves[i];
                        if (null != offsetSeg)
                        {
                            var intervalOff = offsetSeg.GetInterval();
                            double aOff = 0.0;
                            double bOff = 0.0;
                            aOff = intervalOff.Lower; bOff = intervalOff.Upper;
                            ptOffset = offsetSeg.EvalPoint(aOff + 0.25 * (bOff - aOff));

                            // create new gripOffset
                            var vOffsetSeg = ptOffset - p;
                            Vector3d vNext = vOffsetSeg.GetNormal();
                            Point3d p1 = Point3d.Origin;
                            Point3d p2 = Point3d.Origin;
                            if (curSeg.HasStartPoint(ref p1) && curSeg.HasEndPoint(ref p2))
                            {
                                // The plane through the segment's start, the offset sample and its
                                // end gives a normal to turn the tangent 90 degrees about. Of the
                                // two resulting perpendiculars, the one closer in angle to the
                                // actual offset direction becomes vOffsetPlus.
                                Plane3d pl = new Plane3d(p1, ptOffset - p1, p2 - p1);
                                Vector3d v1 = v.RotateBy(Math.PI * 0.5, pl.Normal).GetNormal();
                                Vector3d v2 = -v1;

                                double dAngle1 = vNext.GetAngleTo(v1);
                                double dAngle2 = vNext.GetAngleTo(v2);
                                Vector3d vOffsetPlus = dAngle1 < dAngle2 ? v1 : v2;

                                OffsetGripInfo ogiTag = new OffsetGripInfo();
                                ogiTag.idxSeg = i;
                                ogiTag.ptOrigin = p;
                                ogiTag.vOffsetPlus = vOffsetPlus;

                                McBaseGrip newGrip = new McBaseGrip();
                                // Id equals the segment index, as MoveGripsHandler's check against
                                // ogiTag.idxSeg expects.
                                newGrip.Id = i;
                                int iStep = 0;
                                if ( i < m_listSegmentOffsetCount.Count)
                                {
                                    iStep = m_listSegmentOffsetCount[i];
                                }
                                // The grip sits at the current offset, so count 3 with step 2
                                // places it 6 units from p along vOffsetPlus; AltPosition keeps p
                                // as the base that MoveGripsHandler measures from.
                                newGrip.Position = p + vOffsetPlus * this.OffsetStep * iStep;
                                newGrip.ToolTip = string.Empty;
                                newGrip.Direction = vOffsetPlus;
                                newGrip.Appearance = McBaseGrip.GripAppearance.Arrow;
                                newGrip.Color = Main.ColorGripIntel;
                                newGrip.Type = McBaseGrip.GripType.Simple;
                                newGrip.AltPosition = p;
                                newGrip.DrawRubber = true;
                                newGrip.IsMovable = false;
                                newGrip.Tag = ogiTag;
                                arrGrips.Add(newGrip);
                            }
                        }
                    }
                }
            }
            return arrGrips;
        }

        #endregion Смещение полилинии

        #region Изменение объекта

        /// <summary>
        /// При переносе привязанной трассы требуется определить,
        /// какой объект нужно прицепить, если объект был открепляется
        /// </summary>
        /// <param name="grip"></param>
        /// <param name="offset"></param>
        /// <param name="paramAlign"></param>
        /// <returns></returns>
        internal override bool UpdateAlignParamState(McBaseGrip grip, Vector3d offset, ref McGeomParam paramAlign)
        {
            // Returns false only for a null grip or a null parameter; every other path returns
            // true, even when the attachment is unchanged.
            if (null == grip) return false;
            if (null == paramAlign) return false;

            var idOldAlign = paramAlign.ID;
            var entAlign = paramAlign.ID.GetObject() as McEntity;// может стать Null, если перед этим удалили
            // If the old attachment is a trace, the end stays on it when that trace has a
            // parameter at the new grip point. Otherwise this trace's reactor is removed from it
            // and the parameter purged.
            if (entAlign is McTraceObj2)
            {
                var objTraceAlign = entAlign as McTraceObj2;
                McGeomParam newParamAlign = objTraceAlign.DbEntity.GetParamAtPoint(grip.Position + offset);
                if (null == newParamAlign)
                {
                    objTraceAlign.TryModify();
                    objTraceAlign.DbEntity.RemoveReactor(this.ID);
                    paramAlign.Purge(); // ссылки на объект - не осталось
                }
                else
                {
                    paramAlign = newParamAlign;
                }
            }
            else if (entAlign is McConnectorObj2 || entAlign is McEquipmentObj2)
            {
                (entAlign as McCustomBase)?.TryModify();
                // A connector or equipment attachment is always dropped here; the search below
                // skips that old object and looks for another.
                entAlign.DbEntity.RemoveReactor(this.ID);
                paramAlign.Purge();
            }
            // The search runs only when the end is now free. It covers this trace's bounding box
            // extended to the new grip point in the active document and takes the first object
            // that accepts the point.
            if (paramAlign.ID.IsNull)
            {
                var filter = new ObjectFilter();
                filter.Bound = this.DbEntity.BoundingBox;
                filter.Bound.ExtendTo(grip.Position + offset);
                filter.AddDoc(McDocumentsManager.GetActiveDoc());
                List<McObjectId> ids = McObjectManager.SelectObjects(filter);
                foreach (McObjectId item in ids)
                {
                    if (item == this.ID) continue; // Подключение самого к себе
                    // The object just detached from is not considered again.
                    if (item == idOldAlign) continue;

                    var obj = item.GetObject() as McDynPropObject2;
                    if (null == obj) continue;
                    McGeomParam newParamAlign = null;
                    if (obj is McTraceObj2)
                    {
                        newParamAlign = obj.DbEntity.GetParamAtPoint(grip.Position + offset);
                    }
                    else if (obj is McConnectorObj2)
                    {
                        // A connector qualifies only when connection to it is allowed and its
                        // origin matches the new point within Main.tol.
                        if (McDynPropObject2.IsEnableConnectionTo(this, obj) &&
                            (obj as McConnectorObj2).ucsOrigin.IsEqualTo(grip.Position + offset, Main.tol))
                        {
                            /// Либо коннтейнер, либо оборудование
                            newParamAlign = new McGeomParam();
                            newParamAlign.ID = item;
                        }
                    }
                    else if (obj is McEquipmentObj2)
                    {
                        var objEquip = obj as McEquipmentObj2;
                        // Equipment qualifies when GetNearestConnector finds a connector near the
                        // point, or when connection is allowed and its bounding box contains the
                        // point.
                        var connNear = objEquip.GetNearestConnector(grip.Position + offset, this);
                        if (null != connNear)
                        {
                            newParamAlign = new McGeomParam();
                            newParamAlign.ID = item;
                        }
                        else if (McDynPropObject2.IsEnableConnectionTo(this, objEquip))
                        {
                            Point3d pt = grip.Position + offset;
                            // BoundingBox - в локальных координатах
                            BoundBlock bb = objEquip.DbEntity.BoundingBox;
                            if (bb.Contains(pt))
                            {
                                newParamAlign = new McGeomParam();
                                newParamAlign.ID = item;
                            }
                        }
                    }
                    if (null != newParamAlign)
                    {
                        // On a match this trace takes over the object's relation properties,
                        // registers as its reactor and stops the loop, so only the first match
                        // counts.
                        this.UpdateRelationPropertiesFrom(obj);
                        obj.TryModify();
                        obj.DbEntity.AddReactor(this.ID, true);
                        paramAlign = newParamAlign;
                        break;
                    }
                }
            }
            return true;
        }
        #endregion Изменение объекта

        #region Размещение - Вставка

        /// <summary>
        /// Размещение по точкам введенным интерактивно
        /// </summary>
        /// <param name="lInsertType">Тип размещения</param>
        /// <returns>Результат трассировки</returns>
        public override hresult PlaceObject(PlaceFlags lInsertType)
        {
            // Places the trace from interactively picked points through the assistant and a
            // McTraceCustomPlacer jig.
            this.OnPlaceStart();

            var placer = new McTraceCustomPlacer(this);

            var hrExit = this.Assist.PlaceObject(lInsertType, null, placer.m_jig);

            // Only e_Fail is treated as a cancel: the placer is disposed and the new entity
            // erased. Every other result continues to docking.
            if ((int)hresult.e_Fail == (int)hrExit)
            {
                placer.Dispose();//Необходимо удалить текущие объекты состыковки
                this.DbEntity.Erase(); // erase on cancel
                return hrExit;
            }

            // Docks both ends, including to equipment, then registers the trace with the active
            // manager's MgrPhys and queues its ID in Main.Objects4RebuildMarkers.
            placer.FinalizePlaceObject(true, true); // состыковать, в том числе с оборудованием

            placer.Dispose();
            Main.NetSwitcher.ActiveManager.MgrPhys.AddObject(this);

            //Добавить объект в список для перестроения связей
            Main.Objects4RebuildMarkers.Add(this.ID);

            return hrExit;
        }
        #endregion Размещение - Вставка

        #region Продлить линию
        public hresult ExtendObject()
        {
            List<ExValue> curExValue = new List<ExValue>();
            curExValue.Add(new ExValue("ExtendObject", 1.0));

            var poly = this.Assist.Polyline;
            // The last point is added once more before the assistant's placement runs, with an
            // ExtendObject value of 1.0 among its extra values.
            poly.Points.Add(poly.Points.LastPoint);
            this.Assist.Polyline = poly;

            var placer = new McTraceCustomPlacer(this);
            hresult res = this.Assist.PlaceObject(
                PlaceFlags.Normal,
                curExValue,
                placer.m_jig);
            // Unlike PlaceObject, finalisation passes false as the first flag, and the placement
            // result is returned even on failure, without erasing the trace.
            placer.FinalizePlaceObject(false, true);// состыковать, в том числе с оборудованием
            placer.Dispose();
            return res;
        }
        #endregion Продлить линию

        #region Настройка объекта

        /// <summary>
        /// Функция вызывается при редактировании объекта
        /// Вызов составленной таблицы работ
        /// </summary>
        /// <param name="pnt"></param>
        /// <param name="lInsertType"></param>        
        /// <returns></returns>
        public override hresult OnEdit(Point3d pnt, EditFlags lInsertType)
        {
            //Работа с формой шаблона
            var form = new UniversalObjectTemplateForm();
            // Opens the template form for this single object; s_False is returned when the form
            // cannot be set up or the dialog ends with anything other than OK.
            if (!form.InitTask(UniversalObjectTemplateForm.TaskModes.EditObjects, new McObjectId[] { this.ID }))
            {
                return hresult.s_False;
            }
            var dlgRes = form.ShowDialog(McContext.MainWindow());
            if (DialogResult.OK != dlgRes)
            {
                return hresult.s_False;
            }
            return hresult.s_Ok;
        }
        #endregion Настройка объекта

        #region Отслеживание событий модификации объекта
        //Должна быть модификация объекта
        public override void OnPersistentReactor(McDbObject ent, bool Erased)
        {
            // Runs when an object this trace listens to changes or is erased. The assistant is
            // told first, and then whichever end is attached to that object is pulled back onto
            // it.
            if (null == ent || null == this.Assist) return;
            this.Assist.OnPersistentReactor(ent, Erased);

            var polyTrace = this.Trace;

            bool bNeedUpdate = false;


            // The start is checked only for a trace with points; a TryModify failure anywhere
            // below ends the method without calling Update.
            if (ent.ID == m_paramStart.ID && polyTrace.Points.Count > 0)
            {
                var entAttach = ent.ID.GetObject() as McEntity;
                if (entAttach is McEquipmentObj2)
                {
                    var objAttach = entAttach as McEquipmentObj2;
                    Point3d ptStart = polyTrace.Points[0];
                    if (!ptStart.IsEqualTo(objAttach.ucsOrigin, Main.tol))
                    {
                        if (!TryModify()) return;
                        BoundBlock bb = objAttach.DbEntity.BoundingBox; // in local ucs
                        // For equipment, the minimum first-segment length is half the distance
                        // between the bounding box's base point and its centre.
                        double rOffsetGlb = (bb.BasePoint - bb.Center).Length * 0.5;
                        // CorrectDirection re-aims the first two points; when it refuses, only the
                        // start point is moved to the equipment origin.
                        if (!this.CorrectDirection(polyTrace, objAttach.ucsOrigin, Vector3d.Identity, rOffsetGlb, true))
                        {
                            polyTrace.Points[0] = objAttach.ucsOrigin;
                        }
                        this.Trace = polyTrace;
                        bNeedUpdate = true;
                    }
                }
                else if (entAttach is McConnectorObj2)
                {
                    var objAttach = entAttach as McConnectorObj2;
                    var ptStart = polyTrace.Points[0];
                    var ptNext = polyTrace.Points[1];
                    // For a connector, the start must coincide with its origin and the first
                    // segment must point along its Direction. A mismatch in either triggers a
                    // correction with a minimum length of twice the base-to-centre distance.
                    Vector3d vConnTrace = (ptNext - ptStart).GetNormal();
                    if (!ptStart.IsEqualTo(objAttach.ucsOrigin, Main.tol) ||
                        !vConnTrace.IsCodirectionalTo(objAttach.Direction, Main.tol))
                    {
                        if (!TryModify()) return;
                        BoundBlock bb = objAttach.DbEntity.BoundingBox; // in local ucs
                        double rOffsetGlb = (bb.BasePoint - bb.Center).Length * 2.0;
                        if (!this.CorrectDirection(polyTrace, objAttach.ucsOrigin, objAttach.Direction, rOffsetGlb, true))
                        {
                            polyTrace.Points[0] = objAttach.ucsOrigin;
                        }
                        this.Trace = polyTrace;
                        bNeedUpdate = true;
                    }
                }
                else if (entAttach is McTraceObj2)
                {
                    var objTraceAttach = entAttach as McTraceObj2;

                    // For another trace, a negative attach distance snaps the start to the point
                    // at m_paramStart. Otherwise CorrectTraceAttachPosition re-aims the first two
                    // points, and a true result, which also covers a position that already
                    // matches, leads to an update.
                    if (Math.Sign(this.m_rAttachDistanceStart) == -1)
                    {
                        Point3d ptOrigin = objTraceAttach.DbEntity.GetPointAtParam(this.m_paramStart);
                        Point3d ptTrace = polyTrace.Points[0];
                        if (!ptTrace.IsEqualTo(ptOrigin, Main.tol))
                        {
                            if (!TryModify()) return;
                            polyTrace.Points[0] = ptOrigin;
                            this.Trace = polyTrace;
                            bNeedUpdate = true;
                        }
                    }
                    else if (this.CorrectTraceAttachPosition(objTraceAttach, polyTrace, true))
                    {
                        if (!TryModify()) return;
                        this.Trace = polyTrace;
                        bNeedUpdate = true;
                    }
                }
            }
            // The end repeats these cases on the last point and needs at least two points; for a
            // connector the direction runs from the end back toward the previous point.
            if (ent.ID == m_paramEnd.ID && polyTrace.Points.Count > 1)
            {
                var entAttach = m_paramEnd.ID.GetObject() as McEntity;
                if (entAttach is McEquipmentObj2)
                {
                    var objAttach = entAttach as McEquipmentObj2;
                    Point3d ptEnd = polyTrace.Points[polyTrace.Points.Count - 1];
                    if (!ptEnd.IsEqualTo(objAttach.ucsOrigin, Main.tol))
                    {
                        if (!TryModify()) return;
                        BoundBlock bb = objAttach.DbEntity.BoundingBox; // in local ucs
                        double rOffsetGlb = (bb.BasePoint - bb.Center).Length * 0.5;
                        if (!this.CorrectDirection(polyTrace, objAttach.ucsOrigin, Vector3d.Identity, rOffsetGlb, false))
                        {
                            polyTrace.Points[polyTrace.Points.Count - 1] = objAttach.ucsOrigin;
                        }
                        this.Trace = polyTrace;
                        bNeedUpdate = true;
                    }
                }
                else if (entAttach is McConnectorObj2)
                {
                    var objAttach = entAttach as McConnectorObj2;
                    var ptEnd = polyTrace.Points[polyTrace.Points.Count - 1];
                    var ptPrev = polyTrace.Points[polyTrace.Points.Count - 2];
                    Vector3d vConnTrace = (ptPrev - ptEnd).GetNormal();
                    if (!ptEnd.IsEqualTo(objAttach.ucsOrigin, Main.tol) ||
                        !vConnTrace.IsCodirectionalTo(objAttach.Direction, Main.tol))
                    {
                        if (!TryModify()) return;
                        BoundBlock bb = objAttach.DbEntity.BoundingBox; // in local ucs
                        double rOffsetGlb = (bb.BasePoint - bb.Center).Length * 2.0;
                        if (!this.CorrectDirection(polyTrace, objAttach.ucsOrigin, objAttach.Direction, rOffsetGlb, false))
                        {
                            polyTrace.Points[polyTrace.Points.Count - 1] = objAttach.ucsOrigin;
                        }
                        this.Trace = polyTrace;
                        bNeedUpdate = true;
                    }
                }
                else if (entAttach is McTraceObj2)
                {
                    var objTraceAttach = entAttach as McTraceObj2;

                    if (Math.Sign(this.m_rAttachDistanceEnd) == -1)
                    {
                        Point3d ptOrigin = objTraceAttach.DbEntity.GetPointAtParam(this.m_paramEnd);
                        Point3d ptTrace = polyTrace.Points[polyTrace.Points.Count - 1];
                        if (!ptTrace.IsEqualTo(ptOrigin, Main.tol))
                        {
                            if (!TryModify()) return;
                            polyTrace.Points[polyTrace.Points.Count - 1] = ptOrigin;
                            this.Trace = polyTrace;
                            bNeedUpdate = true;
                        }
                    }
                    else if (this.CorrectTraceAttachPosition(objTraceAttach, polyTrace, false))
                    {
                        if (!TryModify()) return;
                        this.Trace = polyTrace;
                        bNeedUpdate = true;
                    }
                }
            }

            if (bNeedUpdate)
            {
                // The database entity is updated once, after both ends have been handled.
                this.DbEntity.Update();
            }
        }

        public override HashSet<McDynPropObject2> GetInteractObjects()
        {
            // Adds the objects attached at the start and end to the base class's set, when each
            // exists and is an McDynPropObject2.
            var col = base.GetInteractObjects();
            if (!m_paramStart.ID.IsNull)
            {
                var entStart = m_paramStart.ID.GetObject() as McDynPropObject2;
                if (null != entStart)
                {
                    col.Add(entStart);
                }
            }
            if (!m_paramEnd.ID.IsNull)
            {
                var entEnd = m_paramEnd.ID.GetObject() as McDynPropObject2;
                if (null != entEnd)
                {
                    col.Add(entEnd);
                }
            }
            return col;
        }

        public override bool SetAsPrimitive(EntityGeometry ent, List<McObjectId> idsOnPrimitive)
        {
            // Fails when the geometry or the assistant is missing; otherwise the assistant builds
            // the trace from the primitive.
            if (null == ent || null == this.Assist) return false;
            return this.Assist.SetAsPrimitive(ent, idsOnPrimitive);
        }

        public override EntityGeometry GetAsPrimitive()
        {
            return this.Assist.GetAsPrimitive();
        }

        public override McGeomParam OnGetParamAtPoint(Point3d pnt)
        {
            var poly = this.Assist.Polyline;
            // When offsets exist, the parameter is found on a temporary trace that holds the
            // joined offset polyline, and its ID is then set to this trace. The parameter
            // therefore names this object but measures along the offset geometry.
            if (!this.IsAllZeroOffsets(poly))
            {
                // This temporary trace uses the parameterless constructor, which reads the current
                // style's scales.
                McTraceObj2 tempTrace = new McTraceObj2();
                var complexPolyline = this.MakeComplexOffsetPolyline(poly);
                tempTrace.Assist.Polyline = complexPolyline;
                var res = tempTrace.Assist.OnGetParamAtPoint(pnt);
                if (null != res)
                {
                    res.ID = this.ID;
                }
                return res;
            }
            else
            {
                return this.Assist.OnGetParamAtPoint(pnt);
            }
        }

        public override hresult OnGetPointAtParam(ref Point3d pnt, McGeomParam param, ref EntityGeometry geom)
        {
            var poly = this.Assist.Polyline;
            // Mirrors OnGetParamAtPoint, so a parameter is read against the same offset geometry
            // that was used to obtain it.
            if (!this.IsAllZeroOffsets(poly))
            {
                McTraceObj2 tempTrace = new McTraceObj2();
                var complexPolyline = this.MakeComplexOffsetPolyline(poly);
                tempTrace.Assist.Polyline = complexPolyline;
                return tempTrace.Assist.OnGetPointAtParam(ref pnt, param, ref geom);
            }
            else
            {
                return this.Assist.OnGetPointAtParam(ref pnt, param, ref geom);
            }
        }


        protected bool CorrectDirection(Polyline3d polyTrace, Point3d ptNew, Vector3d vNew, double rMinOffset, bool bCorrectStart)
        {
            // Guards Correct2LastPoints: the trace needs at least two points, one segment and a
            // non-zero direction.
            if (null == polyTrace) return false;
            int segCount = polyTrace.Segments.Count;
            int ptCount = polyTrace.Points.Count;
            if (ptCount < 2 || segCount < 1) return false;
            if (vNew.IsZeroLength(Main.tol)) return false;
            // With one segment, the neighbour of the moved end is the opposite end. The correction
            // is therefore refused when that end is attached, and the caller falls back to moving
            // only the one point.
            if (ptCount == 2 || segCount == 1)
            {
                // Две endpoint и один сегмент
                if (bCorrectStart && !m_paramEnd.IsNull) return false;
                if (!bCorrectStart && !m_paramStart.IsNull) return false;
            }
            if (this.Correct2LastPoints(polyTrace, ptNew, vNew, rMinOffset, bCorrectStart))
            {
                return true;
            }
            return false;
        }

        protected bool Correct2LastPoints(Polyline3d polyTrace, Point3d ptNew, Vector3d vNew, double rMinOffset, bool bCorrectStart)
        {
            // Moves the end point to ptNew and its neighbour to ptNew + vNew times the larger of
            // rMinOffset and the segment's current length. With length 3 and rMinOffset 5, the
            // neighbour lands 5 units from ptNew along vNew.
            List<Point3d> pts = null;
            polyTrace.Points.GetGripPoints(out pts);
            if (null == pts) return false;
            uint iSeg = 0;
            int indexEndPoint = 0;
            int indexOtherPoint = 1;
            if (!bCorrectStart)
            {
                iSeg = (uint)(polyTrace.Segments.Count - 1);
                indexEndPoint = pts.Count - 1;
                indexOtherPoint = pts.Count - 2;
            }
            var type = polyTrace.Segments.SegType(iSeg);
            // Only a straight end segment is re-aimed; any other segment type returns false.
            if (type != SegPlType.sgLine) return false;
            Point3d ptTraceEnd = pts[indexEndPoint];
            Point3d ptTraceOther = pts[indexOtherPoint];
            double distPrevSeg = ptTraceOther.DistanceTo(ptTraceEnd);

            Point3d otherNew = ptNew + vNew * Math.Max(rMinOffset, distPrevSeg);

            int[] arrIndexes = new int[1] { indexOtherPoint };
            // The moves are given as offsets from the current grip positions, the neighbour first
            // and then the end point.
            polyTrace.Points.MoveGripPointsAt(arrIndexes, otherNew - ptTraceOther);
            arrIndexes[0] = indexEndPoint;
            polyTrace.Points.MoveGripPointsAt(arrIndexes, ptNew - ptTraceEnd);
            return true;
        }

        protected bool CorrectTraceAttachPosition(McTraceObj2 objTraceAttach, Polyline3d polyTrace, bool bStartAttach)
        {
            // Works out where this trace's start or end belongs on an attached trace and re-aims
            // the end segment there. It returns true when the end already matches or after the
            // move.
            if (null == objTraceAttach) return false;
            McGeomParam paramAttach = bStartAttach ? this.m_paramStart : this.m_paramEnd;
            if (null == paramAttach) return false;
            double rAttachDistance = bStartAttach ? this.m_rAttachDistanceStart : this.m_rAttachDistanceEnd;
            double rAttachAngle = bStartAttach ? this.m_rAttachAngleStart : this.m_rAttachAngleEnd;

            // The integer part of the parameter is the segment index on the attached trace and the
            // fraction is the position within it, so 2.5 selects segment 2 with fraction 0.5.
            int iSegAttach = (int)paramAttach.Param;
            double rSegAttach = paramAttach.Param - iSegAttach;
            Polyline3d polyOrigin = objTraceAttach.Trace;
            Curve3d segAttach = polyOrigin.Segments.GetSegAt((uint)iSegAttach, true); // was deleted if null
            if (null == segAttach) return false;
            Interval interval = segAttach.GetInterval();
            double a = 0.0, b = 0.0;
            a = interval.Lower; b = interval.Upper;
            double rLenghSegAttach = segAttach.Length(a, b);
            List<Vector3d> samplesDer1 = new List<Vector3d>();
            // The attach point lies the stored distance along that segment, clamped to the
            // segment's length.
            double newDistance = Math.Min(rAttachDistance, rLenghSegAttach);
            double newParam = segAttach.ParamAtLength(0, newDistance, true);
            // A fraction above LargeRelativeDelta replaces the distance-based parameter with
            // LargeRelativeParam; a fraction of 0.5 gives a negative delta and keeps the
            // distance-based one.
            double delta = rSegAttach - LargeRelativeDelta;
            if (Math.Sign(delta) >0) // Если m_paramStart возникает с делитом 0.000...1
            {
                newParam = LargeRelativeParam;
            }

            var ptAttach = segAttach.EvalPoint(newParam, 1, ref samplesDer1);
            if (samplesDer1.Count < 1) return false;
            var vAttach = samplesDer1[0];

            double deltaParam = 0.0001;
            var poly = this.Trace;

            // This trace's own tangent is sampled at parameter 0.0001 for the start, or at Length
            // minus 0.0001 for the end.
            double newParam1 = bStartAttach ? deltaParam : poly.Length - deltaParam;
            List<Vector3d> samplesDer2 = new List<Vector3d>();
            var ptCur = poly.EvalPoint(newParam1, 1, ref samplesDer2);
            if (samplesDer2.Count < 1) return false;
            var vCur = samplesDer2[0];

            Vector3d vcross = vAttach.CrossProduct(vCur);
            // Parallel tangents give a zero cross product and no axis to turn about, so nothing is
            // corrected.
            if (vcross.IsZeroLength(Main.tol)) return false;
            double realAngle = vAttach.GetAngleTo(vCur, vcross);
            bool isPoints = ptAttach.IsEqualTo(ptCur, Main.tol);
            bool isAngles = true;
            // A negative stored angle makes any angle acceptable.
            if (Math.Sign(rAttachAngle) > -1)
            {
                isAngles = Util.FEQ(realAngle, rAttachAngle, 1e-4);
            }

            if (isPoints)
            {
                if (isAngles)
                {
                    return true;
                }
            }

            // The target direction is this trace's own tangent, or the attached tangent turned by
            // the stored angle. At the end it is reversed, because Correct2LastPoints places the
            // neighbour from the end point inward.
            Vector3d v = vCur;
            if (Math.Sign(rAttachAngle) > -1)
            {
                 v = vAttach.RotateBy(rAttachAngle, vcross);
            }
            if (!bStartAttach)
            {
                //Нам известен вектор для конца внешней трассы
                v = -v;
            }

            //Нужно узнать дистанцию смещения последней точки
            double rLenghSegTrace = 0.0;
            
            // The current length of the first or last segment is passed as the minimum, so the
            // re-aimed segment is never shorter than it was.
            int idxSeg = bStartAttach ? 0 : polyTrace.Segments.Count - 1;
            Curve3d segTrace = polyTrace.Segments.GetSegAt((uint)idxSeg, true);
            if (null != segTrace)
            {
                Interval interval2 = segTrace.GetInterval();
                double a2 = 0.0, b2 = 0.0;
                a2 = interval2.Lower; b2 = interval2.Upper;
                rLenghSegTrace = segTrace.Length(a2, b2);
            }

            var bCorrected = Correct2LastPoints(polyTrace, ptAttach, v.GetNormal(), rLenghSegTrace, bStartAttach);
            return bCorrected;
        }

        public override HashSet<string> GetUntemplatedProperties()
        {
            // Returns a new set that holds the base class's names, so callers can change it
            // without touching the set returned by the base.
            HashSet<string> col = new HashSet<string>();
            var baseColl = base.GetUntemplatedProperties();
            if (null != baseColl)
            {
                foreach (var item in baseColl)
                {
                    col.Add(item);
                }
            }
            return col;
        }

        public override List<ContextMenuItem> GetContextMenu()
        {
            List<ContextMenuItem> res = new List<ContextMenuItem>();
            // The extend command is offered only while the end is free.
            if (this.m_paramEnd.ID.IsNull)
            {
                res.Add(new ContextMenuItem(
                    CalvoNia.Properties.Resources.IDS_EXTEND_TRACE,
                    "ExtendTrace"));
            }
            return res;
        }
        #endregion Отслеживание событий модификации объекта

        #region Реализация скрытых статических полей

        /// <summary>
        /// Lazy caches filled by InitLinetypes; both are static and shared by all traces.
        /// </summary>
        private static Dictionary<LineTypes, string> m_mapLt2Name = new Dictionary<LineTypes, string>();

        private static Dictionary<string, LineTypes> m_mapName2Lt = new Dictionary<string, LineTypes>();


        /// <summary>
        /// оффсетация большей посл. части полилинии
        /// </summary>
        public static double LargeRelativeParam = 0.99999999999999;
        /// <summary>
        /// LargeRelativeDelta is the fraction threshold and LargeRelativeParam the replacement
        /// parameter in CorrectTraceAttachPosition; both are public and writable.
        /// </summary>
        public static double LargeRelativeDelta = 0.9999999999999;

        /// <summary>
        /// Угол скоса вершин для грипов, параметров трассы
        /// </summary>
        public static double ChamferAngle = 45.0;

        #endregion Реализация скрытых статических полей
    }
}
