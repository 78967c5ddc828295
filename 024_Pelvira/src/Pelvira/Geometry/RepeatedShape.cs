namespace Pelvira.Geometry
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Представляет повторяющийся контур.
    /// </summary>
    ///
    /// <remarks>
    /// <p>Объект предназначен для создания повторяющихся с заданным шагом контуров (примитивов <see cref="Pelvira.Geometry.EntityGeometry"/>), расположенных вдоль линии.</p>
    /// <p>Объект <see cref="Pelvira.Geometry.RepeatedShape"/> состоит из исходных примитивов <see cref="Pelvira.Geometry.EntityGeometry"/> и линии, вдоль которой будут строиться эти примитивы.</p>
    /// <p>Параметры объекта <see cref="Pelvira.Geometry.RepeatedShape"/> определяют способ вычисления и отображения объекта.</p>
    /// </remarks>
    [Serializable]
    public partial class RepeatedShape : GeEntity3d, ICloneable
    {
        #region Конструкторы
        /// <summary>
        /// Создает объект RepeatedShape, аналогичный по значению объекту, указанному в параметре pObj.
        /// </summary>
        ///
        /// <param name="pObj">Исходный объект RepeatedShape.</param>
        public unsafe RepeatedShape(RepeatedShape pObj) : base(true)
        {
            // Allocated before the null check, so a null source gives an empty shape rather than a
            // wrapper without a native object.
            pUmObj = umRepShNew();
            if (pObj == null)
                return;

            // Copies values into this wrapper's own native object; the source remains separately
            // owned.
            umRepShCopy(pUmObj, (mcsRepeatedShape*)pObj.pUmObj);
        }
        /// <summary>
        /// Создает "пустой" объект RepeatedShape.
        /// </summary>
        public unsafe RepeatedShape() : base(true)
        {
            pUmObj = umRepShNew();
        }
        /// <summary>
        /// Создает объект RepeatedShape, использующий объект, указанный в параметре inRep.
        /// </summary>
        ///
        /// <param name="inRep">Исходный объект повторяющегося контура.</param>
        /// <param name="needDelete">Признак необходимости удаления исходного объекта.</param>
        ///
        /// <exception cref="System.NullReferenceException"></exception>
        internal unsafe RepeatedShape(mcsRepeatedShape* inRep, [MarshalAs(UnmanagedType.U1)] bool needDelete) : base(needDelete)
        {
            // Null is rejected at construction so later property access cannot dereference it.
            if (inRep == null)
                throw new NullReferenceException("Исключение в конструкторе объекта типа " + GetType().ToString());

            // The pointer is adopted, not copied; needDelete decides whether this wrapper releases
            // it.
            this.pUmObj = inRep;
        }
        /// <summary>
        /// Создает объект RepeatedShape, аналогичный по значению объекту, указанному в параметре inRep.
        /// </summary>
        ///
        /// <param name="inRep">Исходный объект типа RepeatedShape.</param>
        internal unsafe RepeatedShape(mcsRepeatedShape* inRep) : base(true)
        {
            pUmObj = umRepShNew();
            if (inRep != null)
                umRepShCopy(pUmObj, inRep);
        }
        internal unsafe RepeatedShape(ref mcsRepeatedShape inRep) : base(true)
        {
            pUmObj = umRepShNew();
            fixed (mcsRepeatedShape* pRep = &inRep)
                umRepShCopy(pUmObj, pRep);
        }
        #endregion
        #region Info
        /// <summary>
        /// Возвращает базовую линию объекта.
        /// </summary>
        ///
        /// <value name="value">
        /// Базовая линия объекта <see cref="Pelvira.Geometry.RepeatedShape"/>.
        /// </value>
        public unsafe EntityGeometry Path
        {
            // Casts the shape pointer itself to McsEntityGeometry, so the result relies on the
            // path lying at the start of the native struct, and it shares memory with this object.
            get { return new EntityGeometry((McsEntityGeometry*)pUmObj); }
        }
        /// <summary>
        /// Возвращает или устанавливает длину линии объекта RepeatedShape.
        /// </summary>
        ///
        /// <value name="value">
        /// Длина линии.
        /// </value>
        public unsafe double LineLength
        {
            get { return (*(mcsRepeatedShape*)pUmObj).fLineLength; }
            set { (*(mcsRepeatedShape*)pUmObj).fLineLength = value; }
        }
        /// <summary>
        /// Возвращает или устанавливает длину пробела между исходными примитивами объекта RepeatedShape.
        /// </summary>
        ///
        /// <value name="value">
        /// Длина пробела.
        /// </value>
        public unsafe double SpaceLength
        {
            get { return (*(mcsRepeatedShape*)pUmObj).fSpaceLength; }
            set { (*(mcsRepeatedShape*)pUmObj).fSpaceLength = value; }
        }
        /// <summary>
        /// Возвращает или устанавливает положение по длине базовой линии первого исходного примитива объекта RepeatedShape.
        /// </summary>
        ///
        /// <value name="value">
        /// Положение по длине базовой линии первого исходного примитива объекта.
        /// </value>
        public unsafe double GeometryPos
        {
            get { return (*(mcsRepeatedShape*)pUmObj).fGeometryPos; }
            set { (*(mcsRepeatedShape*)pUmObj).fGeometryPos = value; }
        }
        /// <summary>
        /// Возвращает исходные контуры объекта или добавляет к ним новые.
        /// </summary>
        ///
        /// <value name="value">
        /// Исходные контуры объекта RepeatedShape или null, если контуров нет.
        /// </value>
        ///
        /// <exception cref="System.NullReferenceException"></exception>
        public unsafe List<EntityGeometry> Geometry
        {
            get
            {
                // An empty array gives null, not an empty list.
                uint repCount = (uint)umRGArrayCount(&(*(mcsRepeatedShape*)pUmObj).Array);
                if (repCount == 0)
                    return null;

                List<EntityGeometry> retList = new List<EntityGeometry>((int)repCount);

                for (int i = 0; i < repCount; i++)
                    retList.Add(new EntityGeometry(umRGArrayGet(&(*(mcsRepeatedShape*)pUmObj).Array, i)));

                return retList;
            }
            // The setter appends and never replaces: existing geometry stays, and assigning the
            // same list twice adds its items twice.
            set
            {
                // A null list is rejected, an empty one is a no-op, and null items inside it are
                // skipped silently.
                if (value == null)
                    throw new NullReferenceException("?" + "arg");
                if (value.Count == 0)
                    return;

                for (int i = 0; i < value.Count; i++)
                    if (value[i] != null)
                        umRGArrayAdd(&(*(mcsRepeatedShape*)pUmObj).Array, value[i].pUmObj);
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
            return entType == GeEntityId.geRepeatedShape;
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
                return GeEntityId.geRepeatedShape;
            }
        }
        #endregion
        #region ICloneable
        /// <summary>
        /// Создает объект RepeatedShape, аналогичный существующему объекту.
        /// </summary>
        ///
        /// <returns>
        /// Объект, аналогичный по значению исходному объекту.
        /// </returns>
        public override object Clone()
        {
            return new RepeatedShape(this);
        }
        #endregion
    }
}
