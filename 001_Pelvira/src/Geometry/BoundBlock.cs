using System;

namespace Pelvira.Geometry
{
    /// <summary>
    /// Класс для создания произвольных прямоугольных призм (параллелограммов) в трехмерном пространстве.
    /// </summary>
    [global::System.Serializable]
    public sealed unsafe partial class BoundBlock : global::System.IDisposable, global::System.Runtime.Serialization.ISerializable,global::Pelvira.IMcSerializable, global::Pelvira.IMcStreamSerializable
    {
        /// <summary>
        /// Set once in the static constructor and not read in this part of the class.
        /// </summary>
        private static int _MajorVersion;

        private static int _MinorVersion;

        /// <summary>
        /// Owned native block. It is created in every constructor, freed only by ReleaseNative, and
        /// null after disposal.
        /// </summary>
        internal mcsBoundBlock* m_pboundBlock;

        /// <summary>
        /// Создает призму с заданными координатами минимальной и максимальной точек. Призма параллельна осям координат.
        /// Рекомендация для начала дименования направляющих базиса призмы по х.
        /// </summary>
        /// <param name="minPt">minimumPoint минимальная по координатам точка призмы.</param>
        /// <param name="maxPt">maximumPoint максимальная по координатам точка призмы.</param>
        public BoundBlock(Point3d minPt, Point3d maxPt)
        {
            // The orthogonal initial state comes first and is invalidated, so the two ExtendTo
            // calls build an axis-aligned box. Passing (0,0,0) and (2,1,1) in either order gives the same box,
            // with corners at those two points.
            m_pboundBlock = mcadincl.NewMbbObj3(isOrtogonal: true);
            mcadincl.MbbInvalidate(m_pboundBlock);
            mcadincl.MbbExtendTo(m_pboundBlock, minPt);
            mcadincl.MbbExtendTo(m_pboundBlock, maxPt);
            // Keeps this instance reachable until the native call above has returned, so a
            // finalizer cannot free the block while native code is still using it. Every other
            // wrapper call in these files follows the same pattern.
            global::System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Создает призму в заданной точке базиса (угла призмы) и размеры трех ее сторон, сходящихся в угловой точке (передать векторы нужной длины).
        /// Этот конструктор можно использовать для создания косоугольной призмы.выравненной по общей оси базиса. Чтобы сделать призму прямоугольньной 
        /// (как у других ограничивающих примитивов), воспользуйтесь свойством IsOrthogonal и методом MakeOrthogonal.
        /// Рекомендация для начала дименования направляющих базиса призмы по х.
        /// </summary>
        /// <param name="basePoint">Базовая точка призмы на пересечении базисов (граней). Задает положение призмы.</param>
        /// <param name="dir1">Вектор первого базиса призмы.</param>
        /// <param name="dir2">Вектор второго базиса призмы.</param>
        /// <param name="dir3">Вектор третьего базиса призмы.</param>
        public BoundBlock(Point3d basePoint, Vector3d dir1, Vector3d dir2, Vector3d dir3)
        {
            // The block is created first and then set. The three vectors are stored as given, so
            // the box may come out skewed.
            m_pboundBlock = mcadincl.NewMbbObj2();
            mcadincl.MbbSet2(m_pboundBlock, basePoint, dir1, dir2, dir3);
            global::System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Конструктор копирования.
        /// </summary>
        /// <param name="obj">Объект класса призмы.</param>
        public BoundBlock(BoundBlock obj)
        {
            // A block is always allocated, even for a null argument. A copy of null is therefore a
            // default native block, not a null object.
            m_pboundBlock = mcadincl.NewMbbObj();
            if ((global::System.Object)obj != null)
            {
                // The native contents are copied, not the pointer, so the two wrappers never share
                // or double-free one block.
                mcadincl.MbbCopyConstruct(m_pboundBlock, obj.m_pboundBlock);
            }
            global::System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Конструктор инициализирует призму нулевыми размерами точки базиса и нулевыми базисными векторами 
        /// (необходимо задать их отдельно).
        /// </summary>
        /// <param name="isOrtogonal">Если true призма будет инициализирована единичными базисами, что,  
        /// таким образом, создаст призму с единичными длинами граней.
        /// Если false призма имеет векторы нулевой длины сонаправленные базисам координат.</param>
        public BoundBlock(bool isOrtogonal)
        {
            // True gives unit-length edges and false gives zero-length edges, both along the
            // coordinate axes.
            m_pboundBlock = mcadincl.NewMbbObj3(isOrtogonal);
            global::System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Инициализирует призму с нулевыми длинами ребер ортогональными базисами oxyz.
        /// Точка базиса в начале координат.            
        /// </summary>
        public BoundBlock()
        {
            // Same as BoundBlock(false).
            m_pboundBlock = mcadincl.NewMbbObj3(isOrtogonal: false);
            global::System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Used when native code hands over an existing block. The pointed-to block is copied and
        /// never taken over, so the caller still owns pObject. A null pointer yields a default
        /// block.
        /// </summary>
        internal BoundBlock(mcsBoundBlock* pObject)
        {
            m_pboundBlock = mcadincl.NewMbbObj();
            if (pObject != null)
            {
                mcadincl.MbbCopyConstruct(m_pboundBlock, pObject);
            }
            global::System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Записать объект в поток.
        /// </summary>
        /// <param name="stream"></param>
        public hresult write(McStream stream)
        {
            // The native status code is passed through unchanged. A failed write is reported only
            // by the returned value and never as an exception.
            int result = mcadincl.MbbWrite2MS(m_pboundBlock, stream.m_pS);
            global::System.GC.KeepAlive(this);
            return (hresult)result;
        }

        /// <summary>
        /// Прочитать объект из потока.
        /// </summary>
        /// <param name="stream"></param>
        public hresult read(McStream stream)
        {
            // Overwrites this block in place from the stream's current position. Failures are
            // reported only by the returned value.
            int result = mcadincl.MbbReadFromMS(m_pboundBlock, stream.m_pS);
            global::System.GC.KeepAlive(this);
            return (hresult)result;
        }

        /// <summary>
        /// Метод возвращает true если поток McStream имеет поддержку сериализации объекта.
        /// </summary>
        /// <returns></returns>
        public bool SupportMcStreamSerialization()
        {
            // Always true for this type. The value does not depend on the stream.
            return true;
        }

        /// <summary>
        /// Called on the disposing path. It does the same work as the finalizer path.
        /// </summary>
        private void Destroy()
        {
            ReleaseNative();
        }

        private void ReleaseNative()
        {
            // The pointer is read once into a local, then the field is cleared. A second Dispose
            // call sees null and does nothing, so the block is never deleted twice.
            mcsBoundBlock* pboundBlock = m_pboundBlock;
            if (pboundBlock != null)
            {
                // The second argument is passed to the native delete as a flag. Its meaning is not
                // defined here.
                mcadincl.DeleteMbbObj(pboundBlock, 1u);
            }
            m_pboundBlock = null;
            global::System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Свойство Свойство показывает истину, если призма ортогональна (прямоугольная). 
        /// Данное свойство можно использовать после инициализации объекта призмы любым конструктором.
        /// </summary>
        public bool IsOrthogonal
        {
            [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                // Valid after any constructor. A skewed box built from three vectors reports false
                // until MakeOrthogonal is called.
                bool result = mcadincl.MbbGetIsOrthogonal(m_pboundBlock);
                global::System.GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Метод вынуждает призму стать прямоугольной (ортогональной). Это достигается перемещением гравичной точки трех граней.
        /// Данный метод в механизме имеет вычисления полезные для объекта призмы, называемые нормализацией. После нормализации можно
        /// применять многие другие методы.
        /// </summary>
        /// <returns></returns>
        public BoundBlock MakeOrthogonal()
        {
            // Changes this block in place and returns the same instance, so calls can be chained.
            mcadincl.MbbMakeOrthogonal(m_pboundBlock);
            global::System.GC.KeepAlive(this);
            return this;
        }

        /// <summary>
        /// Свойство содержит базовую точку призмы.
        /// </summary>
        public Point3d BasePoint
        {
            get
            {
                // Native code returns a four-component point, which is narrowed to Point3d here.
                Point3d result = new Point3d(mcadincl.MbbGetBasePoint4d(m_pboundBlock));
                global::System.GC.KeepAlive(this);
                return result;
            }
            set
            {
                // Moves only the base point. The three edge vectors are kept as they are.
                mcadincl.MbbSetBasePoint(m_pboundBlock, value);
                global::System.GC.KeepAlive(this);
            }
        }
    
        /// <summary>
        /// Устанавливает для призмы заданную точку базиса и размеры трех ее сторон, сходящихся в угловой точке (передать векторы нужной длины).
        /// Положение призмы по направляющим определяется базовой точной.
        /// Этот метод конструктор можно использовать для создания косоугольной призмы.выравненной по общей оси базиса. Чтобы сделать призму прямоугольньной 
        /// (как у других ограничивающих примитивов), воспользуйтесь свойством IsOrthogonal и методом MakeOrthogonal.
        /// Рекомендация для начала дименования направляющих базиса призмы по х.
        /// </summary>
        /// <param name="basePoint">Базовая точка призмы на пересечении базисов (граней). Задает положение призмы.</param>
        /// <param name="dir1">Вектор первого базиса призмы.</param>
        /// <param name="dir2">Вектор второго базиса призмы.</param>
        /// <param name="dir3">Вектор третьего базиса призмы.</param>
        public void Set(Point3d basePoint, Vector3d dir1, Vector3d dir2, Vector3d dir3)
        {
            // Replaces the base point and all three edge vectors in place. The box can become
            // skewed, as with the four-argument constructor.
            mcadincl.MbbSet2(m_pboundBlock, basePoint, dir1, dir2, dir3);
            global::System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Устанавливает призму с заданными координатами минимальной и максимальной точек. 
        /// Призма параллельна осям координат.
        /// Рекомендация для начала дименования направляющих базиса призмы по х.
        /// </summary>
        /// <param name="basePoint">minimumPoint минимальная по координатам точка призмы.</param>
        /// <param name="maximumPoint">maximumPoint максимальная по координатам точка призмы.</param>
        public void Set(Point3d basePoint, Point3d maximumPoint)
        {
            // Invalidating first is needed. Without it, the two points would extend the current
            // box instead of replacing it.
            mcadincl.MbbInvalidate(m_pboundBlock);
            mcadincl.MbbExtendTo(m_pboundBlock, basePoint);
            mcadincl.MbbExtendTo(m_pboundBlock, maximumPoint);
            global::System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Увеличение призмы под заданную точку без вычислительных операций, если же точка будет находиться вне объема класса призмы, 
        /// потребуются вычисления по построению призмы. Рекомендация для дименования направляющих призмы по х.
        /// </summary>
        /// <param name="pnt">Базовая точка призмы на пересечении базисов (граней). Задает положение призмы.</param>
        /// <returns></returns>
        public BoundBlock ExtendTo(Point3d pnt)
        {
            // Grows the box in place and returns this instance. A point already inside leaves the
            // box unchanged.
            mcadincl.MbbExtendTo(m_pboundBlock, pnt);
            global::System.GC.KeepAlive(this);
            return this;
        }

        /// <summary>
        /// Метод увеличивает длины всех координатных осей призмы на заданную величину. При этом точка базиса не изменяется.
        /// Поиск граничных точек призмы на основе вычислений.
        /// </summary>
        /// <param name="distance">Расстояние, на которое призма будет "раздувана" по координатным осям.</param>
        /// <returns></returns>
        public BoundBlock Swell(double distance)
        {
            // Changes the box in place by the given distance along its edges. The exact effect of
            // a negative or zero distance is decided by native code.
            mcadincl.MbbSwellByPnt(m_pboundBlock, distance);
            global::System.GC.KeepAlive(this);
            return this;
        }

        /// <summary>
        /// Данный метод нужен для переключения призмы в не инициализированное состояние. И можно зарезервировать призму которая должна быть инициализирована другими методами. 
        /// </summary>
        /// <returns></returns>
        public BoundBlock Invalidate()
        {
            // After this call, IsValid reports false until the box is set or extended again.
            mcadincl.MbbInvalidate(m_pboundBlock);
            global::System.GC.KeepAlive(this);
            return this;
        }

        /// <summary>
        /// Вращает призму в трехмерном пространстве на заданный угол (в радианах) 
        /// вокруг заданной (пересекающейся с призмой)opton оси (задается 
        /// базовой точкой и направляющим вектором), победив призме переместиться в другое 
        /// положение по указанным точкам. Любая преобразованная призма является косоугольной. 
        /// Альтерантиный метод rotateBy.
        /// </summary>
        /// <param name="angle_rad"></param>
        /// <param name="axis"></param>
        /// <param name="wrtPoint"></param>
        /// <returns></returns>
        public BoundBlock RotateBy(double angle_rad, Vector3d axis, Point3d wrtPoint)
        {
            // The angle is in radians, and the rotation is about the axis through wrtPoint. The
            // box is changed in place.
            mcadincl.MbbRotateBy(m_pboundBlock, angle_rad, axis, wrtPoint);
            global::System.GC.KeepAlive(this);
            return this;
        }

        /// <summary>
        /// Переносит данную призму на заданное смещение. Альтернативный вызов translateBy.
        /// </summary>
        /// <param name="offsetVector"></param>
        /// <returns></returns>
        public BoundBlock TranslateBy(Vector3d offsetVector)
        {
            // Moves the base point only. The edge vectors keep their length and direction.
            mcadincl.MbbTranslateBy(m_pboundBlock, offsetVector);
            global::System.GC.KeepAlive(this);
            return this;
        }

        /// <summary>
        /// Преобразует призму с помошью матрицы трансформации. Направляющие призмы меняют свою длину. 
        /// Если призма была прямоугольная то станет косоугольная. Длины направляющих призмы должны 
        /// быть рассчитаны до метода трансформации.
        /// Альтернативный метод TransformBy.
        /// </summary>
        /// <param name="tfm">transform Матрица трансформации.</param>
        /// <returns></returns>
        public BoundBlock TransformBy(Matrix3d tfm)
        {
            // Applies the matrix in place. A non-uniform scale or shear can leave an orthogonal
            // box skewed.
            mcadincl.MbbTransformBy(m_pboundBlock, tfm);
            global::System.GC.KeepAlive(this);
            return this;
        }

        /// <summary>
        /// Метод говоарит о том, что данная призма была когда либо инициализирована.
        /// </summary>
        public bool IsValid
        {
            [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                // False after Invalidate until the box is set or extended again.
                bool result = mcadincl.MbbIsValid(m_pboundBlock);
                global::System.GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Вычисляет верхнюю точку призмы, имеющую максимальные значения координат 
        /// из всех граничных точек призмы. Метод альтернативный.
        /// </summary>
        public Point3d MaxPoint => GetMaximumPoint();

        /// <summary>
        /// Вычисляет нижнюю точку призмы, имеющую минимальные значения координат 
        /// из всех граничных точек призмы.
        /// </summary>
        public Point3d MinPoint => GetMinimumPoint();

        /// <summary>
        /// Метод cообщает log значение True, если заданная точка содержится в данной призме, а False в противном случае. 
        /// Используйте MaxPoint OU MinPoint для определения граничных точек призмы.
        /// </summary>
        /// <param name="point">Проверяемая точка.</param>
        /// <returns></returns>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Contains(Point3d point)
        {
            // Uses a fixed tolerance of 0.0001. A point within that distance outside the box still
            // counts as contained.
            bool result = mcadincl.MbbContains2(m_pboundBlock, point, 0.0001);
            global::System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Метод cообщает значение True, если заданная точка содержится в данной призме, а False в противном случае. 
        /// Используйте MaxPoint OU MinPoint для определения граничных точек призмы. Если расстояние от точки до призмы менее или равно 
        /// заданной толерантности(tolerance - точности) то метод возвращает true.
        /// </summary>
        /// <param name="point">Проверяемая точка.</param>
        /// <param name="pv_tolerance">Точность проверки. Если минимальное расстояние от точки до призмы равно и менее этой величины - метод вернет истину.</param>
        /// <returns></returns>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Contains(Point3d point, double pv_tolerance)
        {
            // The tolerance is passed through unchanged and is not checked for being negative.
            bool result = mcadincl.MbbContains2(m_pboundBlock, point, pv_tolerance);
            global::System.GC.KeepAlive(this);
            return result;
        }
            
        /// <summary>
        /// Метод  показывает минимальное трехмерное расстояние между точкой и граничной призмой. 
        /// Возвращаемое значение - действительное число.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public double DistanceTo(Point3d point)
        {
            // The result is computed by native code from the current block.
            double result = mcadincl.MbbDistToPnt(m_pboundBlock, point);
            global::System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Свойство возвращает базисный вектор первой встроенной прямой призмы 
        /// (он начинается в точке базиса призмы).
        /// Метод альтернативный.
        /// </summary>
        public Vector3d Direction1
        {
            get
            {
                // Index 0 selects the first edge vector. Indexes 1 and 2 are used by Direction2
                // and Direction3. Four components are narrowed to Vector3d.
                Vector3d result = new Vector3d(mcadincl.MbbGetDir4d(m_pboundBlock, 0));
                global::System.GC.KeepAlive(this);
                return result;
            }
            set
            {
                // Replaces only the first edge vector. Setting it can make the box skewed.
                mcadincl.MbbSetDir(m_pboundBlock, 0, value);
                global::System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Свойство возвращает базисный вектор второй встроенной прямой призмы 
        /// (он начинается в точке базиса призмы).
        /// Метод альтернативный.
        /// </summary>
        public Vector3d Direction2
        {
            get
            {
                Vector3d result = new Vector3d(mcadincl.MbbGetDir4d(m_pboundBlock, 1));
                global::System.GC.KeepAlive(this);
                return result;
            }
            set
            {
                mcadincl.MbbSetDir(m_pboundBlock, 1, value);
                global::System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Свойство возвращает базисный вектор третьей встроенной прямой призмы 
        /// (он начинается в точке базиса призмы).
        /// Метод альтернативный.
        /// </summary>
        public Vector3d Direction3
        {
            get
            {
                Vector3d result = new Vector3d(mcadincl.MbbGetDir4d(m_pboundBlock, 2));
                global::System.GC.KeepAlive(this);
                return result;
            }
            set
            {
                mcadincl.MbbSetDir(m_pboundBlock, 2, value);
                global::System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Свойство возвращает длину первой встроенной прямой призмы.
        /// Метод альтернативный.
        /// </summary>
        public double SizeByX
        {
            get
            {
                // Computed by native code from the current block.
                double result = mcadincl.MbbGetSizeByX(m_pboundBlock);
                global::System.GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Свойство возвращает длину второй встроенной прямой призмы.
        /// Метод альтернативный.
        /// </summary>
        public double SizeByY
        {
            get
            {
                double result = mcadincl.MbbGetSizeByY(m_pboundBlock);
                global::System.GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Свойство возвращает длину третьей встроенной прямой призмы.
        /// Метод альтернативный.
        /// </summary>
        public double SizeByZ
        {
            get
            {
                double result = mcadincl.MbbGetSizeByZ(m_pboundBlock);
                global::System.GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Масштаб и нормализация призмы. Изменение размеров призмы отночительно ее базовой точки на заданный коэффициент.
        /// </summary>
        /// <param name="obj">Призма.</param>
        /// <param name="scale">Коэффициент масштабирования призмы.</param>
        /// <returns></returns>
        public static BoundBlock operator *(BoundBlock obj, double scale)
        {
            // A null operand gives null rather than an exception.
            if ((global::System.Object)obj == null)
            {
                return null;
            }
            // The native call acts on the returned copy's own block, so obj keeps its state.
            BoundBlock result = new BoundBlock(obj);
            mcadincl.MbbMakeCanonical(result.m_pboundBlock, scale);
            return result;
        }

        /// <summary>
        /// Деление и нормализация размера призмы. Изменение размеров призмы отночительно ее базовой точки на заданный коэффициент.
        /// </summary>
        /// <param name="obj">Призма.</param>
        /// <param name="scale">Коэффициент масштабирования призмы 1/коэффициент.</param>
        /// <returns></returns>
        public static BoundBlock operator /(BoundBlock obj, double scale)
        {
            if ((global::System.Object)obj == null)
            {
                return null;
            }
            // Acts on the copy's own block, the same as the * operator.
            BoundBlock result = new BoundBlock(obj);
            mcadincl.MbbCompress(result.m_pboundBlock, scale);
            return result;
        }

        /// <summary>
        /// Оператор эквивалентности.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="obj2"></param>
        /// <returns></returns>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool operator ==(BoundBlock obj, BoundBlock obj2)
        {
            // Two references to the same object, including two nulls, are equal without a native
            // call.
            if (global::System.Object.ReferenceEquals(obj, obj2))
            {
                return true;
            }
            if ((global::System.Object)obj != null && (global::System.Object)obj2 != null)
            {
                // Two distinct non-null boxes are compared by native geometry, not by reference.
                return mcadincl.MbbIsEqualTo3(obj.m_pboundBlock, obj2.m_pboundBlock);
            }
            return false;
        }

        /// <summary>
        /// Оператор неэквивалентности.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="obj2"></param>
        /// <returns></returns>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool operator !=(BoundBlock obj, BoundBlock obj2)
        {
            // Always the negation of ==.
            return (byte)((obj == obj2) ? 1 : 0) == 0;
        }

        /// <summary>
        /// Переопределение метода сравнения.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public sealed override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Any type other than BoundBlock or a subclass of it is unequal. Because the class is
            // sealed, this means BoundBlock only.
            if (!typeof(BoundBlock).IsAssignableFrom(obj.GetType()))
            {
                return false;
            }
            BoundBlock other = obj as BoundBlock;
            if ((global::System.Object)other == null)
            {
                return false;
            }
            // The same native comparison as ==, so Equals and == agree for non-null boxes.
            bool result = mcadincl.MbbIsEqualTo3(m_pboundBlock, other.m_pboundBlock);
            global::System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Освноной деструктор.
        /// </summary>
        /// <param name="disposing"></param>
        protected void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // Both branches end up in ReleaseNative. The disposing branch goes through Destroy,
            // and the other branch releases directly.
            if (disposing)
            {
                Destroy();
                return;
            }
            ReleaseNative();
        }

        /// <summary>
        /// Специальный деструктор объекта сборки Pelvira.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The native block has already been freed, so finalization is skipped.
            global::System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Version numbers are fixed at 1.1 for this type.
        /// </summary>
        static BoundBlock()
        {
            _MinorVersion = 1;
            _MajorVersion = 1;
        }
    }
}
