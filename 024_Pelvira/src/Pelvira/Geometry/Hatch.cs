namespace Pelvira.Geometry
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    /// Представляет штриховку.
    /// </summary>
    ///
    /// <remarks>
    /// <p>Штриховка задается в общем случае несколькими контурами заштриховки, стилем, типом штриховки.</p>
    /// <p>Отдельный контур задается полилинией, возможно содержащей дуги.</p>
    /// <p>Допускаются контуры с самопересечениями. Контуры также могут перекрывать друг друга.</p>
    /// <p>При штриховке в соответствии со <see cref="Pelvira.Geometry.HatchStyle.geHatchNormal"/> область, покрываемая штриховкой, определяется нечетностью обхода при пересечении со всеми контурами. Таким образом, реализуется показ "дырок".</p>
    /// <p>Штриховку сложной конфигурации рекомендуется разбивать на несколько штриховок более простой конфигурации.</p>
    /// </remarks>
    [Serializable]
    public partial class Hatch : GeEntity3d, ICloneable
    {
        #region Конструкторы
        /// <summary>
        /// Создает объект Hatch, аналогичный по значению объекту, указанному в параметре pObj.
        /// </summary>
        ///
        /// <param name="pObj">Исходный объект Hatch.</param>
        public unsafe Hatch(Hatch pObj) : base(true)
        {
            // The native hatch is allocated before the null check, so a null source still yields a
            // valid default hatch instead of a wrapper with no native object.
            pUmObj = umHatchNew();
            if (pObj == null)
                return;

            // Copies field values into this wrapper's own native hatch; the source keeps its
            // object and both can be released independently because the base was built with true.
            umHatchCopy(pUmObj, (mcsHatch*)pObj.pUmObj);
        }
        /// <summary>
        /// Создает объект штриховки "по умолчанию".
        /// </summary>
        public unsafe Hatch() : base(true)
        {
            pUmObj = umHatchNew();
        }
        /// <summary>
        /// Создает объект Hatch, использующий объект, указанный в параметре inHch.
        /// </summary>
        ///
        /// <param name="inHch">Исходный объект штриховки.</param>
        /// <param name="needDelete">Признак необходимости удаления исходного объекта.</param>
        ///
        /// <exception cref="System.NullReferenceException"></exception>
        internal unsafe Hatch(mcsHatch* inHch, [MarshalAs(UnmanagedType.U1)] bool needDelete) : base(needDelete)
        {
            // Wrapping a null pointer would make every property dereference fail later, so the
            // failure is raised here, at construction.
            if (inHch == null)
                throw new NullReferenceException("Исключение в конструкторе объекта типа " + GetType().ToString());

            // The pointer is adopted, not copied: changes through this wrapper are seen by whoever
            // else holds inHch, and needDelete decides whether this wrapper releases it.
            this.pUmObj = inHch;
        }
        /// <summary>
        /// Создает объект Hatch, аналогичный по значению объекту, указанному в параметре inHatch.
        /// </summary>
        ///
        /// <param name="inHatch">Исходный объект Hatch.</param>
        internal unsafe Hatch(mcsHatch* inHatch) : base(true)
        {
            // Unlike the wrapping constructor, a null pointer is tolerated here and gives a
            // default hatch.
            pUmObj = umHatchNew();
            if (inHatch != null)
                umHatchCopy(pUmObj, inHatch);
        }
        internal unsafe Hatch(ref mcsHatch inHatch) : base(true)
        {
            pUmObj = umHatchNew();
            // The struct is pinned only for the copy call; after the copy the wrapper no longer
            // depends on inHatch staying in place.
            fixed (mcsHatch* pHatch = &inHatch)
                umHatchCopy(pUmObj, pHatch);
        }
        #endregion
        #region Методы
        /// <summary>
        /// Возвращает контуры штриховки для чтения.
        /// </summary>
        ///
        /// <value name="value">
        /// Список контуров штриховки или null, если контуров нет.
        /// </value>
        public unsafe List<Polyline3d> Contours
        {
            get
            {
                // Returns null rather than an empty list when there are no contours, so callers
                // must test for null before iterating.
                int cCount = umHatchContoursCountGet(pUmObj);
                if (cCount == 0)
                    return null;

                List<Polyline3d> cList = new List<Polyline3d>(cCount);

                // Each Polyline3d is built with false, so it views a contour owned by this hatch
                // rather than owning it; such a list should not be used after this hatch is
                // released.
                for (int i = 0; i < cCount; i++)
                    cList.Add(new Polyline3d(umHatchContourGet(pUmObj, i), false));

                return cList;
            }
            set
            {
                // The contours are replaced by copies of the given ones; a null or empty list
                // leaves them as they are.
                if (value == null || value.Count == 0)
                    return;
                umHatchContoursClear(pUmObj);
                foreach (Polyline3d contour in value)
                    if (contour != null)
                        umHatchContourAdd(pUmObj, Polyline3d.op_Implicit(contour));
            }
        }
        #endregion
        #region Информационные свойства
        /// <summary>
        /// Возвращает или устанавливает способ представления штриховки.
        /// </summary>
        ///
        /// <value name="value">
        /// Способ представления штриховки (см. <see cref="Pelvira.Geometry.HatchStyle"/>).
        /// </value>
        public unsafe HatchStyle Style
        {
            // Every property reads or writes the native struct directly, so setting a value
            // changes the hatch immediately and is shared by any wrapper of the same pointer.
            get { return (*(mcsHatch*)pUmObj).geom.style; }
            set { (*(mcsHatch*)pUmObj).geom.style = value; }
        }
        /// <summary>
        /// Возвращает или устанавливает способ вычисления штриховки.
        /// </summary>
        ///
        /// <value name="value">
        /// Способ вычисления штриховки (см. <see cref="Pelvira.Geometry.PatternType"/>).
        /// </value>
        public unsafe PatternType PattType
        {
            get { return (*(mcsHatch*)pUmObj).geom.pattType; }
            set { (*(mcsHatch*)pUmObj).geom.pattType = value; }
        }
        /// <summary>
        /// Возвращает или устанавливает угол поворота штриховки (в радианах).
        /// </summary>
        ///
        /// <value name="value">
        /// В случае, если тип штриховки <see cref="Pelvira.Geometry.PatternType.geHatchUserDefined"/> угол определяет поворот отдельной линии штриховки. В остальных случаях угол определяет поворот стандартного рисунка штриховки.
        /// </value>
        public unsafe double Angle
        {
            get { return (*(mcsHatch*)pUmObj).geom.fAngle; }
            set { (*(mcsHatch*)pUmObj).geom.fAngle = value; }
        }
        /// <summary>
        /// Возвращает или устанавливает расстояние между линиями штриховки
        /// </summary>
        ///
        /// <value name="value">
        /// В случае, если тип штриховки <see cref="Pelvira.Geometry.PatternType.geHatchUserDefined"/> Spacing определяет плотность (убывающего по величине <see cref="Pelvira.Geometry.HatchStyle"/>) линий простой штриховки. В остальных случаях Spacing определяет масштаб (возрастающий по величине) стандартного рисунка штриховки.
        /// </value>
        public unsafe double Spacing
        {
            get { return (*(mcsHatch*)pUmObj).geom.fSpacing; }
            set { (*(mcsHatch*)pUmObj).geom.fSpacing = value; }
        }
        /// <summary>
        /// Возвращает имя штриховки.
        /// </summary>
        ///
        /// <value name="value">
        /// Имя штриховки.
        /// </value>
        ///
        /// <remarks>
        /// Параметр используется, если Type = HatchType.geHatchStandard.
        /// </remarks>
        public unsafe string PatternName
        {
            // Read-only here; the name is converted from the native buffer on each access, so
            // every call returns a new string.
            get { return ToManagedString((*(mcsHatch*)pUmObj).geom.cPattName.GetBuffer()); }
            // The native buffer holds 63 characters and the terminating zero; longer names are cut.
            set
            {
                char* buffer = (*(mcsHatch*)pUmObj).geom.cPattName.GetBuffer();
                string name = value ?? string.Empty;
                int n = Math.Min(name.Length, 63);
                for (int i = 0; i < n; i++)
                    buffer[i] = name[i];
                buffer[n] = '\0';
            }
        }
        /// <summary>
        /// Возвращает или устанавливает масштаб штриховки.
        /// </summary>
        ///
        /// <value name="value">
        /// Масштаб штриховки.
        /// </value>
        public unsafe double PatternScale
        {
            get { return (*(mcsHatch*)pUmObj).geom.fScale; }
            set { (*(mcsHatch*)pUmObj).geom.fScale = value; }
        }
        /// <summary>
        /// Возвращает или устанавливает цвет фона для штриховки образцом.
        /// </summary>
        ///
        /// <value name="value">
        /// Цвет фона для штриховки образцом.
        /// </value>
        ///
        /// <remarks>
        /// Образец определяется по свойствам <see cref="Pelvira.Geometry.Hatch.PatternName"/> или <see cref="Pelvira.Geometry.PatternType.geHatchUserDefined"/>.
        /// </remarks>
        public unsafe Color BackgroundColor
        {
            // The native colour is stored as int and converted through uint both ways, so the bit
            // pattern is kept even when the top bit is set.
            get { return FromNativeColor((uint)(*(mcsHatch*)pUmObj).geom.color); }
            set { (*(mcsHatch*)pUmObj).geom.color = (int)ToNativeColor(value); }
        }
        /// <summary>
        /// Возвращает или устанавливает свойство двойной штриховки (с поворотом на 90 градусов).
        /// </summary>
        ///
        /// <value name="value">
        /// True - если требуется двойная штриховка.
        /// </value>
        ///
        /// <remarks>
        /// Используется только при <see cref="Pelvira.Geometry.PatternType.geHatchUserDefined"/>.
        /// </remarks>
        public unsafe bool PatternDouble
        {
            // U1 marshalling makes the bool a single byte at the native boundary.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return (*(mcsHatch*)pUmObj).geom.bDoubl; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { (*(mcsHatch*)pUmObj).geom.bDoubl = value; }
        }
        /// <summary>
        /// Возвращает или устанавливает признак автоматического учета базовой точки.
        /// </summary>
        ///
        /// <value name="value">
        /// True - если требуется автоматическое определение базовой точки.
        /// </value>
        ///
        /// <remarks>
        /// Определяет индивидуальны базу для каждого отдельного контура штриховки. Используется только при <see cref="Pelvira.Geometry.Hatch.PattType"/> <see cref="Pelvira.Geometry.PatternType.geHatchUserDefined"/>.
        /// </remarks>
        public unsafe bool AutoOrigin
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return (*(mcsHatch*)pUmObj).geom.bAutoOrig; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { (*(mcsHatch*)pUmObj).geom.bAutoOrig = value; }
        }
        public unsafe Point3d Origin
        {
            get
            {
                mcsHatch* inHatch = (mcsHatch*)pUmObj;
                // Only X and Y are stored natively; Z is always 0, whatever the contours'
                // elevation.
                return new Point3d((*inHatch).geom.ptOrig.fX, (*inHatch).geom.ptOrig.fY, 0);
            }
            // Z is dropped: only X and Y are stored.
            set
            {
                mcsHatch* inHatch = (mcsHatch*)pUmObj;
                (*inHatch).geom.ptOrig.fX = value.X;
                (*inHatch).geom.ptOrig.fY = value.Y;
            }
        }
        #endregion
        #region Методы
        /// <summary>
        /// Позволяет узнать, решена ли штриховка сплошной заливкой.
        /// </summary>
        ///
        /// <returns>
        /// true - если <see cref="Pelvira.Geometry.Hatch.Style"/> определяет способ штриховки или
        /// <see cref="Pelvira.Geometry.HatchStyle.geHatchNormal"/>, а
        /// <see cref="Pelvira.Geometry.Hatch.PattType"/> определяет образец штриховки или
        /// <see cref="Pelvira.Geometry.Hatch.PattType"/> определяет тип штриховки равным
        /// <see cref="Pelvira.Geometry.PatternType.geHatchUserDefined"/>, а
        /// <see cref="Pelvira.Geometry.Hatch.Style"/> определяет способ штриховки или
        /// <see cref="Pelvira.Geometry.HatchStyle.geHatchNormal"/>, а
        /// <see cref="Pelvira.Geometry.Hatch.Spacing"/> равен нулю. В остальных случаях - false.
        /// </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsSolid()
        {
            // The solid-fill test is made natively from the current style, pattern type and
            // spacing, so it follows any property change at once.
            return umHatchSolid(pUmObj);
        }
        /// <summary>
        /// Определяет тип объекта: имеет ли объект тип <paramref name="entType"/>.
        /// </summary>
        ///
        /// <returns>
        /// True - объект имеет тип <paramref name="entType"/>; false - в противном случае.
        /// </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsKindOf(GeEntityId entType)
        {
            return entType == GeEntityId.geHatch;
        }
        /// <summary>
        /// Возвращает тип объекта.
        /// </summary>
        ///
        /// <value name="value">
        /// Тип объекта, производного от <see cref="Pelvira.Geometry.GeEntity"/>.
        /// </value>
        public override GeEntityId Type
        {
            get
            {
                return GeEntityId.geHatch;
            }
        }
        #endregion
        #region ICloneable
        /// <summary>
        /// Создает объект Hatch, аналогичный существующему объекту.
        /// </summary>
        ///
        /// <returns>
        /// Объект, аналогичный по значению исходному объекту.
        /// </returns>
        public override object Clone()
        {
            return new Hatch(this);
        }
        #endregion
        #region Диалоги
        /// <summary>
        /// Отображает диалог настройки параметров штриховки.
        /// </summary>
        ///
        /// <param name="inEntHatch">Объект EntityGeometry с результатом редактирования.</param>
        /// <param name="sender">Форма-владелец диалога; на время показа диалога она блокируется.</param>
        ///
        /// <returns>
        /// True - пользователь согласен с новыми параметрами; false - пользователь отказался от редактирования параметров.
        /// </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool ShowHatchDlg(out EntityGeometry inEntHatch, Form sender)
        {
            // The owner form is disabled while the modal dialog runs so the user cannot act on it
            // meanwhile. If the inner call throws, Enabled is never reset and the form stays
            // disabled.
            sender.Enabled = false;
            bool ret = ShowHatchDlg(out inEntHatch, sender.Handle);
            sender.Enabled = true;
            return ret;
        }
        /// <summary>
        /// Отображает диалог настройки параметров штриховки.
        /// </summary>
        ///
        /// <param name="inEntHatch">Объект EntityGeometry с результатом редактирования.</param>
        /// <param name="sender">Форма-владелец диалога; на время показа диалога она блокируется.</param>
        /// <param name="dwUndefinedStateMask">Набор параметров в неопределенном состоянии.</param>
        /// <param name="dwHiddenFieldsMask">Набор скрываемых параметров.</param>
        ///
        /// <returns>
        /// True - пользователь согласен с новыми параметрами; false - пользователь отказался от редактирования параметров.
        /// </returns>
        ///
        /// <remarks>
        /// значения аргументов должны быть выбраны из набора HatchEditMaskBit.
        /// </remarks>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool ShowHatchDlg(out EntityGeometry inEntHatch, Form sender, uint dwUndefinedStateMask, uint dwHiddenFieldsMask)
        {
            // Same enable/disable pairing as the simpler overload, with the same exposure to an
            // exception leaving the form disabled.
            sender.Enabled = false;
            bool ret = ShowHatchDlg(out inEntHatch, sender.Handle, dwUndefinedStateMask, dwHiddenFieldsMask);
            sender.Enabled = true;
            return ret;
        }
        #endregion
    }
}
