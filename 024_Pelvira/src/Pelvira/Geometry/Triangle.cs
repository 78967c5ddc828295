namespace Pelvira.Geometry
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Представляет треугольник.
    /// </summary>
    ///
    /// <remarks>
    /// <p>Треугольник имеет внутреннюю и внешнюю части.</p>
    /// <p>При визуализации объекта внутренняя часть штрихуется только в том случае, если свойство <see cref="Pelvira.Geometry.Triangle.InnerStyle"/> определяет геометрию объекта или
    /// <see cref="Pelvira.Geometry.TriangleStyle.TriangleCustomHatch"/>, в противном случае внутренняя часть закрашивается цветом <see cref="Pelvira.Geometry.GeColor.ByLayer"/>.</p>
    /// <p>При визуализации объекта внешняя часть штрихуется только в том случае, если свойство <see cref="Pelvira.Geometry.Triangle.OuterStyle"/> определяет <see cref="Pelvira.Geometry.TriangleStyle.TriangleCustomHatch"/> или внутренняя часть штрихуется, в противном случае внешняя часть закрашивается цветом <see cref="Pelvira.Geometry.GeColor.ByLayer"/>.</p>
    /// <p>Стандартно треугольник после визуализации вписывается в описанную окружность. Если в обоих полях <see cref="Pelvira.Geometry.Triangle.InnerStyle"/> и <see cref="Pelvira.Geometry.Triangle.OuterStyle"/> установлены в TriangleStyle.Geometry (штриховка и закраска внешней части отсутствуют), то степень описанности окружности задается свойствами <see cref="Pelvira.Geometry.Triangle.InnerCircumscribe"/> и
    /// <see cref="Pelvira.Geometry.Triangle.OuterCircumscribe"/>.</p>
    /// </remarks>
    [Serializable]
    public partial class Triangle : GeEntity3d, ICloneable
    {
        #region Конструкторы
        /// <summary>
        /// Создает объект Triangle, аналогичный по значению объекту, указанному в параметре pObj.
        /// </summary>
        ///
        /// <param name="pObj">Исходный объект Triangle.</param>
        public unsafe Triangle(Triangle pObj) : base(true)
        {
            // Allocated first, so a null source still leaves a valid empty triangle.
            pUmObj = umTriNew();
            if (pObj == null)
                return;

            umTriCopy(pUmObj, (mcsTriangle*)pObj.pUmObj);
        }
        /// <summary>
        /// Создает "пустой" объект Triangle.
        /// </summary>
        public unsafe Triangle() : base(true)
        {
            pUmObj = umTriNew();
        }
        /// <summary>
        /// Создает объект Triangle, использующий объект, указанный в параметре inTr.
        /// </summary>
        ///
        /// <param name="inTr">Исходный объект треугольника.</param>
        /// <param name="needDelete">Признак необходимости удаления исходного объекта.</param>
        ///
        /// <exception cref="System.NullReferenceException"></exception>
        internal unsafe Triangle(mcsTriangle* inTr, [MarshalAs(UnmanagedType.U1)] bool needDelete) : base(needDelete)
        {
            // Null is rejected here because every vertex access dereferences pUmObj.
            if (inTr == null)
                throw new NullReferenceException("Исключение в конструкторе объекта типа " + GetType().ToString());

            // The pointer is adopted, not copied; needDelete decides whether this wrapper frees
            // it.
            this.pUmObj = inTr;
        }
        /// <summary>
        /// Создает объект Triangle, аналогичный по значению объекту, указанному в параметре inTr.
        /// </summary>
        ///
        /// <param name="inTr">Исходный объект Triangle.</param>
        internal unsafe Triangle(mcsTriangle* inTr) : base(true)
        {
            pUmObj = umTriNew();
            if (inTr != null)
                umTriCopy(pUmObj, inTr);
        }
        internal unsafe Triangle(ref mcsTriangle inTr) : base(true)
        {
            pUmObj = umTriNew();
            // Pinned only for the copy; the wrapper keeps no reference to inTr.
            fixed (mcsTriangle* pTr = &inTr)
                umTriCopy(pUmObj, pTr);
        }
        #endregion
        #region Методы
        /// <summary>
        /// Реализует доступ к вершинам треугольника по индексу.
        /// </summary>
        ///
        /// <exception cref="System.IndexOutOfRangeException"></exception>
        public unsafe Point3d this[int i]
        {
            get
            {
                // The uint cast turns negative indices into large values, so one comparison
                // accepts only 0, 1 and 2; for example -1 becomes 4294967295 and is rejected.
                if ((uint)i <= 2u)
                    return new Point3d((McGePoint3d*)pUmObj + i);

                throw new IndexOutOfRangeException();
            }
        }
        #endregion
        #region Полиморфизм
        /// <summary>
        /// Определяет тип объекта: имеет ли объект тип entType.
        /// </summary>
        ///
        /// <returns>
        /// True - объект имеет тип entType, false - в противном случае.
        /// </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsKindOf(GeEntityId entType)
        {
            return entType == GeEntityId.geTriangle;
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
                return GeEntityId.geTriangle;
            }
        }
        #endregion
        #region ICloneable
        /// <summary>
        /// Создает объект Triangle, аналогичный существующему объекту.
        /// </summary>
        ///
        /// <returns>
        /// Объект, аналогичный по значению исходному объекту.
        /// </returns>
        public override object Clone()
        {
            return new Triangle(this);
        }
        #endregion
    }
}
