using System;
using System.Runtime.Serialization;
using BrileLio;

namespace Pelvira.Geometry
{
    /// <summary>
    /// Класс  Sphere  - трехмерная геометрическая модель «сфера».
    /// </summary>
    [Serializable]
    public partial class Sphere : GeEntity3d, ICloneable
    {
        /// <summary>
        /// Конструктор копирования
        /// </summary>
        /// <param name="pObj">Исходный объект</param>
        public Sphere(Sphere pObj) : base(true)
        {
            unsafe
            {
                bool flag = false;
                try
                {
                    // The native object is allocated and stored before the null check. A null
                    // source therefore still yields a valid, default-initialised sphere rather
                    // than an empty wrapper.
                    mcsSphere* pNewUmObj = capi.mcSphereNew();
                    pUmObj = (void*)pNewUmObj;
                    if (pObj == null) { flag = true; return; }
                    capi.mcSphereCopy(pNewUmObj, (mcsSphere*)pObj.pUmObj);
                    flag = true;
                }
                finally
                {
                    // The flag is set only after every step succeeds. If the allocation or the
                    // copy throws, Dispose releases whatever native memory was already stored in
                    // pUmObj.
                    if (!flag) Dispose(true);
                }
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public Sphere() : base(true)
        {
            unsafe
            {
                bool flag = false;
                try
                {
                    // The flag pattern ensures the base class releases this allocation if
                    // assigning it fails partway.
                    pUmObj = (void*)capi.mcSphereNew();
                    flag = true;
                }
                finally
                {
                    if (!flag) Dispose(true);
                }
            }
        }
        /// <summary>
        /// Индикатор необходимости уничтожения образа исходного С++ объекта при уничтожении 
        /// данного управляемого класса.
        /// </summary>
        /// <param name="inSph">Образ исходного С++ объекта</param>
        /// <param name="needDelete">Индикатор необходимости уничтожения</param>
        internal unsafe Sphere(mcsSphere* inSph, bool needDelete) : base(needDelete)
        {
            bool flag = false;
            try
            {
                // Wrapping an existing native sphere requires a non-null pointer. A null pointer
                // throws here, and the finally block then disposes the half-built wrapper.
                if (inSph == null) throw new NullReferenceException(string.Concat("Исключение в конструкторе объекта типа ", GetType().ToString()));
                // The pointer is adopted without copying. When needDelete is false, the caller
                // remains responsible for freeing the native sphere.
                pUmObj = (void*)inSph;
                flag = true;
            }
            finally
            {
                if (!flag) Dispose(true);
            }
        }
        /// <summary>
        /// Конструктор объекта данного класса по образу объекта исходного С++ класса
        /// </summary>
        internal unsafe Sphere(mcsSphere* inSph)
            : base(true)
        {
            bool flag = false;
            try
            {
                // This constructor always owns a fresh native copy, so the wrapper never aliases
                // inSph. A null inSph gives a default sphere.
                mcsSphere* pNewUmObj = capi.mcSphereNew();
                pUmObj = (void*)pNewUmObj;
                if (inSph == null) { flag = true; return; }
                capi.mcSphereCopy(pNewUmObj, inSph);
                flag = true;
            }
            finally
            {
                if (!flag) Dispose(true);
            }
        }

        /// <summary>
        /// Метод сериализации
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");
            unsafe
            {
                // Only the radius and the centre are written. The "Centr" key is kept exactly as
                // spelled, because deserialisation looks values up by these key names.
                Double radius = capi.mcSphereGetRadius((mcsSphere*)pUmObj);
                info.AddValue("Radius", radius);
                Point3d pnt = Center;
                info.AddValue("Centr", (object)pnt);
            }
        }

        /// <summary>
        /// Характеристические параметры сферы  относительно лок. СК сферы
        /// </summary>
        public double Radius
        {
            get
            {
                unsafe
                {
                    return capi.mcSphereGetRadius((mcsSphere*)pUmObj);
                }
            }

        }


        /// <summary>
        /// Является ли объект объектом заданного  типа
        /// </summary>
        /// <param name="entType">Тип</param>
        /// <returns>Результат проверки</returns>
        public override bool IsKindOf(GeEntityId entType)
        {
            // Only an exact type match returns true. No base or related type identifier is
            // accepted.
            return (entType == GeEntityId.geSphere);
        }

        /// <summary>
        /// Тип объекта
        /// </summary>
        public override GeEntityId Type
        {
            get { return (GeEntityId.geSphere); }
        }

        /// <summary>
        /// Создает копию объекта системы геометрического моделирования.
        /// </summary>
        /// <returns>Указатель на копию объекта системы геометрического моделирования.</returns>
        public override object Clone()
        {
            unsafe
            {
                mcsSphere* pNewUmObj = capi.mcSphereNew();
                capi.mcSphereCopy(pNewUmObj, (mcsSphere*)pUmObj);
                // The (pointer, true) constructor takes ownership of the fresh native copy without
                // copying it again. The clone therefore frees it, and the source keeps its own
                // object.
                return new Sphere(pNewUmObj, true);
            }
        }

    }


    /// <summary>
    /// Класс Cylinder  - трехмерная геометрическая модель «цилиндр».
    /// </summary>
    [Serializable]
    public partial class Cylinder : GeEntity3d, ICloneable
    {
        /// <summary>
        /// Конструктор копирования
        /// </summary>
        /// <param name="pObj">Исходный объект</param>
        public Cylinder(Cylinder pObj) : base(true)
        {
            unsafe
            {
                bool flag = false;
                try
                {
                    // As with the sphere, allocation happens before the null check, so a null
                    // source yields a default native cylinder.
                    mcsCylinder* pNewUmObj = capi.mcCylinderNew();
                    pUmObj = (void*)pNewUmObj;
                    if (pObj == null) { flag = true; return; }
                    capi.mcCylinderCopy(pNewUmObj, (mcsCylinder*)pObj.pUmObj);
                    flag = true;
                }
                finally
                {
                    if (!flag) Dispose(true);
                }
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public Cylinder() : base(true)
        {
            unsafe
            {
                bool flag = false;
                try
                {
                    pUmObj = (void*)capi.mcCylinderNew();
                    flag = true;
                }
                finally
                {
                    if (!flag) Dispose(true);
                }
            }
        }
        /// <summary>
        /// Индикатор необходимости уничтожения образа исходного С++ объекта при уничтожении 
        /// данного управляемого класса.
        /// </summary>
        /// <param name="inCyl">Образ исходного С++ объекта</param>
        /// <param name="needDelete">Индикатор необходимости уничтожения</param>
        internal unsafe Cylinder(mcsCylinder* inCyl, bool needDelete) : base(needDelete)
        {
            bool flag = false;
            try
            {
                // A null native pointer is rejected here. Wrapping it would leave every property
                // getter dereferencing null.
                if (inCyl == null) throw new NullReferenceException(string.Concat("Исключение в конструкторе объекта типа ", GetType().ToString()));
                pUmObj = (void*)inCyl;
                flag = true;
            }
            finally
            {
                if (!flag) Dispose(true);
            }
        }
        /// <summary>
        /// Конструктор объекта данного класса по образу объекта исходного С++ класса
        /// </summary>
        internal unsafe Cylinder(mcsCylinder* inCyl)
            : base(true)
        {
            bool flag = false;
            try
            {
                // This constructor always copies into its own allocation, so it owns that memory
                // regardless of who owns inCyl.
                mcsCylinder* pNewUmObj = capi.mcCylinderNew();
                pUmObj = (void*)pNewUmObj;
                if (inCyl == null) { flag = true; return; }
                capi.mcCylinderCopy(pNewUmObj, inCyl);
                flag = true;
            }
            finally
            {
                if (!flag) Dispose(true);
            }
        }

        /// <summary>
        /// Радиус цилиндра
        /// </summary>
        public double Radius
        {
            get
            {
                unsafe
                {
                    return capi.mcCylinderGetRadius((mcsCylinder*)pUmObj);
                }
            }
        }
        /// <summary>
        /// Длина цилиндра.
        /// </summary>
        public double Length
        {
            get
            {
                unsafe
                {
                    return capi.mcCylinderGetLength((mcsCylinder*)pUmObj);
                }
            }
        }
        #region IGeEntity3d Members

        /// <summary>
        /// Является ли объект объектом заданного  типа
        /// </summary>
        /// <param name="entType">Тип</param>
        /// <returns>Результат проверки</returns>
        public override bool IsKindOf(GeEntityId entType)
        {
            // Only the exact identifier geCylinder matches.
            return (entType==GeEntityId.geCylinder);
        }

        /// <summary>
        /// Тип объекта
        /// </summary>
        public override GeEntityId Type
        {
            get { return (GeEntityId.geCylinder); }
        }

        /// <summary>
        /// Создает копию объекта системы геометрического моделирования.
        /// </summary>
        /// <returns>Указатель на копию объекта системы геометрического моделирования.</returns>
        public override object Clone()
        {
            // This clones through the copy constructor, which allocates a new native cylinder and
            // copies this one into it. The two objects then share no native memory.
            return new Pelvira.Geometry.Cylinder(this);
        }

        /// <summary>
        /// Метод сериализации
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
           
            if (info == null)
                throw new ArgumentNullException("info");
            Point3d pnt;
            unsafe
            {
                 // The base point, axis, radius and length are enough to rebuild the cylinder. The
                 // key names "BasePnt", "DirAxis", "Radius" and "Len" must match whatever reads
                 // them back.
                 pnt = BasePnt;
                    info.AddValue("BasePnt",(object)pnt);
                Vector3d v;
                v = Axis;
                info.AddValue("DirAxis", (object)v);
               info.AddValue("Radius", this.Radius);
               info.AddValue("Len", this.Length);
            }
        }

        #endregion
   
    }

    /// <summary>
    /// Класс Cone  - трехмерная геометрическая модель «прямой круговой конус».
    /// </summary>
    [Serializable]
    public partial class Cone : GeEntity3d, ICloneable
    {
        /// <summary>
        /// Конструктор копирования
        /// </summary>
        /// <param name="pObj">Исходный объект</param>
        public Cone(Cone pObj)
            : base(true)
        {
            unsafe
            {
                bool flag = false;
                try
                {
                    // The new native cone is stored in pUmObj at once, so the finally block can
                    // free it if the copy throws.
                    mcsCone* pNewUmObj = capi.mcConeNew();
                    pUmObj = (void*)pNewUmObj;
                    if (pObj == null) { flag = true; return; }
                    capi.mcConeCopy(pNewUmObj, (mcsCone*)pObj.pUmObj);
                    flag = true;
                }
                finally
                {
                    if (!flag) Dispose(true);
                }
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public Cone()
            : base(true)
        {
            unsafe
            {
                bool flag = false;
                try
                {
                    pUmObj = (void*)capi.mcConeNew();
                    flag = true;
                }
                finally
                {
                    if (!flag) Dispose(true);
                }
            }
        }
        /// <summary>
        /// Индикатор необходимости уничтожения образа исходного С++ объекта при уничтожении 
        /// данного управляемого класса.
        /// </summary>
        /// <param name="inSph">Образ исходного С++ объекта</param>
        /// <param name="needDelete">Индикатор необходимости уничтожения</param>
        internal unsafe Cone(mcsCone* inSph, bool needDelete) : base(needDelete)
        {
            bool flag = false;
            try
            {
                // This adopts the caller's native cone. Ownership then follows needDelete, and a
                // null pointer throws.
                if (inSph == null) throw new NullReferenceException(string.Concat("Исключение в конструкторе объекта типа ", GetType().ToString()));
                pUmObj = (void*)inSph;
                flag = true;
            }
            finally
            {
                if (!flag) Dispose(true);
            }
        }
        /// <summary>
        /// Конструктор объекта данного класса по образу объекта исходного С++ класса
        /// </summary>
        internal unsafe Cone(mcsCone* inCyl) : base(true)
        {
            bool flag = false;
            try
            {
                // A fresh native cone is allocated and filled, so the source pointer can be freed
                // independently afterwards.
                mcsCone* pNewUmObj = capi.mcConeNew();
                pUmObj = (void*)pNewUmObj;
                if (inCyl == null) { flag = true; return; }
                capi.mcConeCopy(pNewUmObj, inCyl);
                flag = true;
            }
            finally
            {
                if (!flag) Dispose(true);
            }
        }

        /// <summary>
        /// Начальный радиус конуса
        /// </summary>
        public double RStart
        {
            get
            {
                unsafe
                {
                    return capi.mcConeGetRStart((mcsCone*)pUmObj);
                }
            }
        }

        /// <summary>
        /// Конечный радиус конуса
        /// </summary>
        public double REnd
        {
            get
            {
                unsafe
                {
                    return capi.mcConeGetREnd((mcsCone*)pUmObj);
                }
            }
        }

        public double HalfAngl
        {
            get
            {
                unsafe
                {
                    // This exposes the native half-angle value unchanged, with no unit conversion.
                    return capi.mcConeGetAngl((mcsCone*)pUmObj);
                }
            }
        }
        /// <summary>
        /// Высота конуса.
        /// </summary>
        public double Height
        {
            get
            {
                unsafe
                {
                    return capi.mcConeGetHeight((mcsCone*)pUmObj);
                }
            }
        }
        #region IGeEntity3d Members

        /// <summary>
        /// Является ли объект объектом заданного  типа
        /// </summary>
        /// <param name="entType">Тип</param>
        /// <returns>Результат проверки</returns>
        public override bool IsKindOf(GeEntityId entType)
        {
            return (entType == GeEntityId.geCone);
        }
        /// <summary>
        /// Тип объекта
        /// </summary>
        public override GeEntityId Type
        {
            get { return (GeEntityId.geCone); }
        }
        /// <summary>
        /// Создает копию объекта системы геометрического моделирования.
        /// </summary>
        /// <returns>Указатель на копию объекта системы геометрического моделирования.</returns>
        public override object Clone()
        {
            return new Pelvira.Geometry.Cone(this);
        }

        /// <summary>
        /// Метод сериализации
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {

            if (info == null)
                throw new ArgumentNullException("info");
            Point3d pnt;
            unsafe
            {
                // The cone is serialised as its base point, axis, start and end radii, and height.
                // The half-angle is not written separately.
                pnt = BasePoint;
                info.AddValue("BasePnt", (object)pnt);
                Vector3d v;
                v = DirAxis;
                info.AddValue("DirAxis", (object)v);
                // The keys "SRadius" and "ERadius" distinguish the start and end radii. Renaming
                // them breaks reading back streams written earlier.
                info.AddValue("SRadius", this.RStart);
                info.AddValue("ERadius", this.REnd);
                info.AddValue("Height", this.Height);
            }
        }

        #endregion
    }

    /// <summary>
    /// Класс Torus  - трехмерная геометрическая модель «кольцо».
    /// </summary>
    [Serializable]
    public class Torus : GeEntity3d, ICloneable
    {
        /// <summary>
        /// Конструктор копирования
        /// </summary>
        /// <param name="pObj">Исходный объект</param>
        public Torus(Torus pObj)
            : base(true)
        {
            unsafe
            {
                bool flag = false;
                try
                {
                    // The native torus is allocated before the null check, so a null source gives
                    // a default torus.
                    mcsTorus* pNewUmObj = capi.mcTorusNew();
                    pUmObj = (void*)pNewUmObj;
                    if (pObj == null) { flag = true; return; }
                    capi.mcTorusCopy(pNewUmObj, (mcsTorus*)pObj.pUmObj);
                    flag = true;
                }
                finally
                {
                    if (!flag) Dispose(true);
                }
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public Torus()
            : base(true)
        {
            unsafe
            {
                bool flag = false;
                try
                {
                    pUmObj = (void*)capi.mcTorusNew();
                    flag = true;
                }
                finally
                {
                    if (!flag) Dispose(true);
                }
            }
        }

        /// <summary>
        /// Индикатор необходимости уничтожения образа исходного С++ объекта при уничтожении 
        /// данного управляемого класса.
        /// </summary>
        /// <param name="inTor">Образ исходного С++ объекта</param>
        /// <param name="needDelete">Индикатор необходимости уничтожения</param>
        internal unsafe Torus(mcsTorus* inTor, bool needDelete)
            : base(needDelete)
        {
            bool flag = false;
            try
            {
                // A null native pointer throws here, and the finally block then disposes the
                // partially built wrapper.
                if (inTor == null) throw new NullReferenceException(string.Concat("Исключение в конструкторе объекта типа ", GetType().ToString()));
                pUmObj = (void*)inTor;
                flag = true;
            }
            finally
            {
                if (!flag) Dispose(true);
            }
        }

        /// <summary>
        /// Конструктор объекта данного класса по образу объекта исходного С++ класса
        /// </summary>
        internal unsafe Torus(mcsTorus* inTor)
            : base(true)
        {
            bool flag = false;
            try
            {
                // This constructor owns a private copy of inTor, so later changes to inTor do not
                // reach this wrapper.
                mcsTorus* pNewUmObj = capi.mcTorusNew();
                pUmObj = (void*)pNewUmObj;
                if (inTor == null) { flag = true; return; }
                capi.mcTorusCopy(pNewUmObj, inTor);
                flag = true;
            }
            finally
            {
                if (!flag) Dispose(true);
            }
        }

        /// <summary>
        /// Радиус сечения тора
        /// </summary>
        public double MinR
        {
            get
            {
                unsafe
                {
                    // MinR is read from the native RMin accessor, and MaxR from RMax.
                    return capi.mcTorusGetRMin((mcsTorus*)pUmObj);
                }
            }

        }

        /// <summary>
        /// Радиус тора
        /// </summary>
        public double MaxR
        {
            get
            {
                unsafe
                {
                    return capi.mcTorusGetRMax((mcsTorus*)pUmObj);
                }
            }

        }
        #region IGeEntity3d Members

        /// <summary>
        /// Является ли объект объектом заданного  типа
        /// </summary>
        /// <param name="entType">Тип</param>
        /// <returns>Результат проверки</returns>
        public override bool IsKindOf(GeEntityId entType)
        {
            return (entType == GeEntityId.geTorus);
        }
        /// <summary>
        /// Тип объекта
        /// </summary>
        public override GeEntityId Type
        {
            get { return (GeEntityId.geTorus); }
        }
        /// <summary>
        /// Создает копию объекта системы геометрического моделирования.
        /// </summary>
        /// <returns>Указатель на копию объекта системы геометрического моделирования.</returns>
        public override object Clone()
        {
            // The copy constructor allocates and copies, so the clone owns separate native memory.
            return new Pelvira.Geometry.Torus(this);
        }

        #endregion
    }
    /// <summary>
    /// Класс  Arrow - графическая (типо)стрелка на плоскости, ограничивающая отрезок или
    /// дугу окружности.
    /// </summary>
    [Serializable]
    public class Arrow : GeEntity3d, ICloneable
    {
        /// <summary>
        /// Конструктор копирования
        /// </summary>
        /// <param name="pObj">Исходный объект</param>
        public Arrow(Arrow pObj)
            : base(true)
        {
            unsafe
            {
                bool flag = false;
                try
                {
                    // The native arrow is allocated first, and a null source leaves it with its
                    // default values.
                    mcsArrow* pNewUmObj = capi.mcArrowNew();
                    pUmObj = (void*)pNewUmObj;
                    if (pObj == null) { flag = true; return; }
                    capi.mcArrowCopy(pNewUmObj, (mcsArrow*)pObj.pUmObj);
                    flag = true;
                }
                finally
                {
                    if (!flag) Dispose(true);
                }
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public Arrow()
            : base(true)
        {
            unsafe
            {
                bool flag = false;
                try
                {
                    pUmObj = (void*)capi.mcArrowNew();
                    flag = true;
                }
                finally
                {
                    if (!flag) Dispose(true);
                }
            }
        }
        /// <summary>
        /// Индикатор необходимости уничтожения образа исходного С++ объекта при уничтожении 
        /// данного управляемого класса.
        /// </summary>
        /// <param name="inArr">Образ исходного С++ объекта</param>
        /// <param name="needDelete">Индикатор необходимости уничтожения</param>
        internal unsafe Arrow(mcsArrow* inArr, bool needDelete) : base(needDelete)
        {
            bool flag = false;
            try
            {
                // An existing native arrow is adopted here. A null pointer is rejected before it
                // can be stored.
                if (inArr == null) throw new NullReferenceException(string.Concat("Исключение в конструкторе объекта типа ", GetType().ToString()));
                pUmObj = (void*)inArr;
                flag = true;
            }
            finally
            {
                if (!flag) Dispose(true);
            }
        }
        /// <summary>
        /// Конструктор объекта данного класса по образу объекта исходного С++ класса
        /// </summary>
        internal unsafe Arrow(mcsArrow* inArr)
            : base(true)
        {
            bool flag = false;
            try
            {
                // The native arrow is always copied into a fresh allocation, which this wrapper
                // owns.
                mcsArrow* pNewUmObj = capi.mcArrowNew();
                pUmObj = (void*)pNewUmObj;
                if (inArr == null) { flag = true; return; }
                capi.mcArrowCopy(pNewUmObj, inArr);
                flag = true;
            }
            finally
            {
                if (!flag) Dispose(true);
            }
        }

        #region IGeEntity3d Members

        /// <summary>
        /// Является ли объект объектом заданного  типа
        /// </summary>
        /// <param name="entType">Тип</param>
        /// <returns>Результат проверки</returns>
        public override bool IsKindOf(GeEntityId entType)
        {
            return (entType == GeEntityId.geArrow);
        }

        /// <summary>
        /// Тип объекта
        /// </summary>
        public override GeEntityId Type
        {
            get { return (GeEntityId.geArrow); }
        }

        /// <summary>
        /// Создает копию объекта системы геометрического моделирования.
        /// </summary>
        /// <returns>Указатель на копию объекта системы геометрического моделирования.</returns>
        public override object Clone()
        {
            // This clones through the copy constructor, which copies the whole native arrow,
            // including the fields read at raw offsets.
            return new Pelvira.Geometry.Arrow(this);
        }

        /// <summary>
        /// Базовая точка стрелки
        /// </summary>
        public Point3d BasePoint
        {
            get
            {
                unsafe
                {
                    // The base point is read from the very start of the native arrow, so the
                    // arrow's first 24 bytes are laid out as a point.
                    Point3d BasePnt = new Point3d((McGePoint3d*)pUmObj);
                    return BasePnt;
                }
            }
        }

        /// <summary>
        /// Направление стрелки
        /// </summary>
        public Vector3d Direction
        {
            get
            {
                unsafe
                {
                    // The direction vector starts 24 bytes into the native arrow, right after the
                    // base point's three doubles (3 × 8 = 24), and runs to byte 48. This offset
                    // must match the native layout exactly.
                    Vector3d Vect = new Vector3d((McGeVector3d*)((byte*)this.pUmObj + 24));
                    return Vect;
                }
            }
        }
        

        /// <summary>
        /// Тип изображения стрелки
        /// </summary>
        public Arrows VisualType
        {
            get
            {
                unsafe
                {
                    // The visual type is a 4-byte integer at byte 48, directly after the direction
                    // vector (24 + 24 = 48). The cast to Arrows does not check that the stored
                    // number is a defined member of the enum.
                    return (Arrows)(*((int*)((byte*)this.pUmObj+48)));
                }
            }
            set
            {

                unsafe
                {
                    *((int*)((byte*)this.pUmObj+48)) = (int)value;
                }
            }
        }

        /// <summary>
        /// Размер стрелки
        /// </summary>
        public double Size
        {
            get
            {
                unsafe
                {
                    // The size is a double at byte 56. Bytes 52 to 55 lie between it and the
                    // 4-byte visual type at 48, so the double stays on an 8-byte boundary.
                    return *((double*)((byte*)this.pUmObj + 56));
                }
            }
            set
            {
                unsafe
                {
                    *((double*)((byte*)this.pUmObj + 56)) = value;
                }
            }
        }

        /// <summary>
        /// Ширина стрелки
        /// </summary>
        public double Width
        {
            get
            {
                unsafe
                {
                    // The width is a double at byte 64, directly after the size (56 + 8 = 64).
                    return *((double*)((byte*)this.pUmObj + 64));
                }
            }
            set
            {

                unsafe
                {
                    *((double*)((byte*)this.pUmObj + 64)) = value;
                }

            }
        }

        /// <summary>
        /// Метод сериализации
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");
            Point3d pnt;
            Vector3d vect;
            unsafe
            {
                pnt = BasePoint;
                // The short keys "bPnt", "dir", "type", "Size" and "wdth" are part of the stored
                // format, so they must not be renamed.
                info.AddValue("bPnt", (object )pnt);
                vect = Direction;
                info.AddValue("dir", (object)vect);
                // VisualType is boxed as the enum itself, so it is stored with its enum type
                // rather than as a plain int.
                info.AddValue("type", (object)VisualType);
                info.AddValue("Size",Size);
                info.AddValue("wdth", Width);
            }
        }

        #endregion
    }

    /// <summary>
    /// Класс  DimArrow - графическая (типо)стрелка выносной размерной линии.
    /// </summary>
    [Serializable]
    public class DimArrow : GeEntity3d
    {
        /// <summary>
        /// Конструктор копирования
        /// </summary>
        /// <param name="pObj">Исходный объект</param>
        public DimArrow(DimArrow pObj)
            : base(true)
        {
            unsafe
            {
                bool flag = false;
                try
                {
                    // A native DimArrow is allocated and stored before the null check, so a null
                    // source yields a default object.
                    mcsDimArrow* pNewUmObj = capi.mcDimArrowNew();
                    pUmObj = (void*)pNewUmObj;
                    if (pObj == null) { flag = true; return; }
                    capi.mcDimArrowCopy(pNewUmObj, (mcsDimArrow*)pObj.pUmObj);
                    flag = true;
                }
                finally
                {
                    if (!flag) Dispose(true);
                }
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public DimArrow()
            : base(true)
        {
            unsafe
            {
                bool flag = false;
                try
                {
                    pUmObj = (void*)capi.mcDimArrowNew();
                    flag = true;
                }
                finally
                {
                    if (!flag) Dispose(true);
                }
            }
        }
        /// <summary>
        /// Индикатор необходимости уничтожения образа исходного С++ объекта при уничтожении 
        /// данного управляемого класса.
        /// </summary>
        /// <param name="inArr">Образ исходного С++ объекта</param>
        /// <param name="needDelete">Индикатор необходимости уничтожения</param>
        internal unsafe DimArrow(mcsDimArrow* inArr, bool needDelete)
            : base(needDelete)
        {
            bool flag = false;
            try
            {
                // A null pointer throws. All the offset-based properties dereference pUmObj
                // directly.
                if (inArr == null) throw new NullReferenceException(string.Concat("Исключение в конструкторе объекта типа ", GetType().ToString()));
                pUmObj = (void*)inArr;
                flag = true;
            }
            finally
            {
                if (!flag) Dispose(true);
            }
        }

        /// <summary>
        /// Конструктор объекта данного класса по образу объекта исходного С++ класса
        /// </summary>
        internal unsafe DimArrow(mcsDimArrow* inArr)
            : base(true)
        {
            bool flag = false;
            try
            {
                // This constructor always makes its own copy, so the wrapper owns the new native
                // object.
                mcsDimArrow* pNewUmObj = capi.mcDimArrowNew();
                pUmObj = (void*)pNewUmObj;
                if (inArr == null) { flag = true; return; }
                capi.mcDimArrowCopy(pNewUmObj, inArr);
                flag = true;
            }
            finally
            {
                if (!flag) Dispose(true);
            }
        }

        #region IGeEntity3d Members

        /// <summary>
        /// Тип объекта
        /// </summary>
        public override GeEntityId Type
        {
            get { return (GeEntityId.geDimArrow); }
        }

        /// <summary>
        /// Является ли объект объектом заданного  типа
        /// </summary>
        /// <param name="entType">Тип</param>
        /// <returns>Результат проверки</returns>
        public override bool IsKindOf(GeEntityId entType)
        {
            return (entType == GeEntityId.geDimArrow);
        }

        /// <summary>
        /// Характеристические параметры графической (типо)стрелки выносной размерной линии.
        /// </summary>
        public LineSeg3d LineSeg
        {
            get
            {
                unsafe
                {
                    // The segment view points at offset 0 of this object's own native memory.
                    // Passing false makes the wrapper leave that memory alone, so it is only valid
                    // while this DimArrow is alive.
                    return new LineSeg3d((McGeLineSeg3d*)pUmObj, false);
                }
            }
        }

        /// <summary>
        /// Характеристические параметры графической (типо)стрелки выносной размерной линии.
        /// </summary>
        public CircArc3d CircArc
        {

            get
            {
                unsafe
                {
                    // The arc view starts 8 bytes into the native object, directly after the 8
                    // bytes the line segment view starts at. Passing false makes the wrapper leave
                    // that native memory to this object.
                    return new CircArc3d((McGeCircArc3d*)((byte*)this.pUmObj + 8)
                         , false);
                }
            }
        }

        /// <summary>
        /// Характеристические параметры графической (типо)стрелки выносной размерной линии.
        /// </summary>
        public Vector3d Normal
        {
            get
            {
                unsafe
                {
                    McGeVector3d* Vect;
                    // The normal vector occupies bytes 16 to 39, so the flag bytes begin at 40 (16
                    // + 24 = 40).
                    Vect=(McGeVector3d*)((byte*)this.pUmObj + 16);
                    return new Vector3d(Vect);
                }
            }
        }

        /// <summary>
        /// Характеристические параметры  ГСО «(типо)стрелка уголовой размерной линии»
        /// </summary>
        public bool IsLinear
        {
            get
            {
                unsafe
                {
                    // Each flag takes one byte, at offsets 40, 41 and 42. Reading the raw byte and
                    // comparing with zero treats any nonzero value as true.
                    return (*((byte*)this.pUmObj + 40)) != 0;
                }
            }
            set
            {
                unsafe
                {
                    (*((bool*)((byte*)this.pUmObj + 40))) = value;
                }

            }
        }

        /// <summary>
        /// Характеристические параметры  ГСО «(типо)стрелка уголовой размерной линии»
        /// </summary>
        public bool FEnd1
        {
            get
            {
                unsafe
                {
                    // This reads byte 41, between IsLinear at 40 and FEnd2 at 42. Changing either
                    // neighbour's offset would overlap this flag.
                    byte value = (*((byte*)this.pUmObj + 41));
                    return value != 0;
                }
            }
            set
            {

                unsafe
                {
                    (*((bool*)((byte*)this.pUmObj + 41))) = value;
                }

            }
        }

  /// <summary>
        /// Характеристические параметры  ГСО «(типо)стрелка уголовой размерной линии»
        /// </summary>
        public bool FEnd2
        {
            get
            {
                unsafe
                {
                    return (*((byte*)this.pUmObj + 42)) != 0;
                }
            }
            set
            {
                unsafe
                {
                    (*((bool*)((byte*)this.pUmObj + 42))) = value;
                }

            }
        }

        /// <summary>
        /// Характеристические параметры графической (типо)стрелки выносной размерной линии.
        /// </summary>
        public string Text
        {
            get
            {
                unsafe
                {
                    // The native string sits at byte 44, and the native text getter is given that
                    // address. The text colour starts at 48, so this field spans at most 4 bytes.
                    return StringConverter.ToManagedString(capi.mcDimArrowGetText((McsStringW*)((byte*)this.pUmObj + 44)));
                }
            }
        }

        /// <summary>
        /// Характеристические параметры графической (типо)стрелки выносной размерной линии.
        /// </summary>
        public System.Drawing.Color TextColor
        {
            get
            {
                unsafe
                {
                    // Stepping an int pointer by 12 moves 12 × 4 = 48 bytes. The getter therefore
                    // reads the same byte offset 48 that the setter writes with byte arithmetic.
                    return System.Drawing.Color.FromArgb(*(((int*)this.pUmObj + 12)));
                }
            }
            set
            {
                unsafe
                {
                    *((int*)((byte*) this.pUmObj + 48)) = value.ToArgb();
                }

            }
        }

        /// <summary>
        /// Характеристические параметры графической (типо)стрелки выносной размерной линии.
        /// </summary>
        public byte TextHeight
        {
            get
            {
                unsafe
                {
                    // The text height is a single byte at offset 52, so its value is limited to 0
                    // through 255.
                    return (*((byte*)this.pUmObj + 52));
                }
            }
            set
            {
                unsafe
                {
                    (*((byte*)this.pUmObj + 52)) = value;
                }
            }
        }
        #endregion
    }


}
