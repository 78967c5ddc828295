using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Drawing.Design;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.CustomObjectBase;
using Pelvira.Runtime;
using Pelvira.Geometry;

namespace Pelvira.Geometry
{
#region GeTextGeom
    /// <summary>
    /// Текстовый объект, содержащий необработанный текст, его расположение,
    /// текстовый шрифт, формат и выравнивание текста
    /// </summary>
    /// <remarks>Основные методы:
    /// <see cref="Entity3d.Transform"/>,  метод трансформирует объект
    /// 
    /// <para>Основные свойства: 
    /// <see cref="Text"/>, 
    /// <see cref="TextStyle"/>, 
    /// <see cref="Origin"/>,  
    /// <see cref="Direction"/>, 
    /// <see cref="HorizAlign"/>, 
    /// <see cref="VertAlign"/>, 
    /// <see cref="Width"/>, 
    /// <see cref="Height"/>, 
    /// <see cref="Oblique"/>, 
    /// <see cref="Scale"/>, 
    /// <see cref="IsWordWrap"/>, 
    /// <see cref="Oblique"/>.</para></remarks>
    [Serializable]	/* Сериализация */
    public partial class TextGeom : GeEntity3d, System.ICloneable
    {
        #region Constructors
        /// <summary>
        /// Конструктор
        /// </summary>
        public TextGeom() : base(true)
        {
            // If allocation fails, the partly built wrapper is disposed before the exception is
            // rethrown, so the base class is not left holding a half-set state.
            try
            {
                unsafe { this.pUmObj = (void*)TextGeom_new(); }
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }
        /// <summary>
        /// Wraps inTxt directly without copying. needDelete is passed to the base and decides
        /// whether the base frees the native text. A null pointer is rejected up front.
        /// </summary>
        internal unsafe TextGeom(mcsText* inTxt, bool needDelete)
            : base(needDelete)
        {
            try
            {
                if (inTxt == null)
                {
                    throw new System.NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
                }

                this.pUmObj = (void*)inTxt;
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }
        /// <summary>
        /// Makes a new native text and copies inTxt into it, so the caller keeps ownership of
        /// inTxt. A null inTxt leaves a default text.
        /// </summary>
        internal unsafe TextGeom(mcsText* inTxt) 
            : base(true)
        {
            try
			{
                this.pUmObj = (void*)TextGeom_new();

                if (inTxt != null)
                {
                    TextGeom_equ((mcsText*)this.pUmObj, inTxt);
                }
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }
        /// <summary>
        /// The source is pinned only for the copy; after the fixed block this object holds only its
        /// own copy.
        /// </summary>
        internal unsafe TextGeom(ref mcsText inTxt) : base(true)
        {
            try
            {
                this.pUmObj = (void*)TextGeom_new();

                // Pinning keeps the GC from moving inTxt while the native copy reads it.
                fixed (mcsText* pSource = &inTxt)
                {
                    TextGeom_equ((mcsText*)this.pUmObj, pSource);
                }
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Текст объекта
        /// </summary>
        /// <remarks>
        /// Строка текста представляет собой кодированный в Unicode текст или управляющую последовательность
        /// спец. символов.
        /// </remarks>
        /// <remarks>
        /// К управляющим последовательностям относятся: 
        ///     %%c - знак диаметра
        ///     %%d - знак градуса
        ///     %%p - знак плюс-минус
        /// </remarks>
        public unsafe string Text
        {
            get { return mcsStringW.GetString(text((mcsText*)this.pUmObj)); }
        }

        /// <summary>
        /// Имя текстового стиля
        /// </summary>
        public unsafe string TextStyle
        {
            get { return mcsStringW.GetString(textStyle((mcsText*)this.pUmObj)); }
        }

        /// <summary>
        /// Точка начала строки
        /// </summary>
        public unsafe Point3d Origin
        {
            get { Point3d pt = new Point3d(origin((mcsText*)this.pUmObj)); return pt; }
        }

        /// <summary>
        /// Направление строки
        /// </summary>
        public unsafe Vector3d Direction
        {
            get { Vector3d dir = new Vector3d(getDirection((mcsText*)this.pUmObj)); return dir; }
        }

        /// <summary>
        /// Точка привязки (выравнивания относительно вставки текста)
        /// </summary>
        public unsafe HorizTextAlign HorizAlign
        {
            get { return (HorizTextAlign)horAlign((mcsText*)this.pUmObj); }
            set { text_setHorAlign((mcsText*)this.pUmObj, (McsHorizTextAlignEnum)value); }
        }

        /// <summary>
        /// Вертикальное выравнивание текста
        /// </summary>
        public unsafe VertTextAlign VertAlign
        {
            get { return (VertTextAlign)verAlign((mcsText*)this.pUmObj); }
            set { text_setVertAlign((mcsText*)this.pUmObj, (McsVertTextAlignEnum)value); }
        }

        /// <summary>
        /// Ширина текста
        /// </summary>
        public unsafe double Width
        {
            // The native getter returns a pointer that is read at once; the value is copied, not
            // kept live.
            get { return *width((mcsText*)this.pUmObj); }
            set { text_setWidth((mcsText*)this.pUmObj, value); }
        }
        
        /// <summary>
        /// Высота текста
        /// </summary>
        public unsafe double Height
        {
            get { return *height((mcsText*)this.pUmObj); }
            set { text_setHeight((mcsText*)this.pUmObj, value); }
        }

        /// <summary>
        /// Угол наклона символов
        /// </summary>
        public unsafe double Oblique
        {
            get { return *oblique((mcsText*)this.pUmObj); }
            set { text_setOblique((mcsText*)this.pUmObj, value); }
        }

        /// <summary>
        /// Масштабный коэффициент
        /// </summary>
        public unsafe double Scale
        {
            get { return *scale((mcsText*)this.pUmObj); }
            set { text_setScale((mcsText*)this.pUmObj, value); }
        }

        /// <summary>
        /// Признак выполнения автоматического переноса
        /// слов в тексте
        /// </summary>
        public unsafe bool IsWordWrap
        {
            get { return hasWordWrap((mcsText*)this.pUmObj); }
            set { text_set_hasWordWrap((mcsText*)this.pUmObj, value); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Метод подготавливает текстовый объект
        /// </summary>
        /// <param name="boundBlock">Габариты текста, является выходным параметром</param>
        /// <remarks>
        /// <para>Подготовка текстового объекта к выполнению его трансформации,
        /// включает в себя вычисление нормированного расположения текстового
        /// примитива и габаритного бокса текстового примитива. </para>
        /// <para>Метод следует применять для объекта, когда не планируется его отрисовка или
        /// вызов следующих методов: 
        /// <see cref="Entity3d.Transform"/>, 
        /// <see cref="Entity3d.BoxBound"/>, 
        /// <see cref="Entity3d.BoxBoundToBlock"/>, 
        /// <see cref="BoundBlock"/>
        /// </para>
        /// </remarks>
        /// <seealso cref="Entity3d.Transform">Entity3d.Transform</seealso>
        /// <seealso cref="Entity3d.BoxBound">Entity3d.BoxBound</seealso>
        /// <seealso cref="Entity3d.BoxBoundToBlock">Entity3d.BoxBoundToBlock</seealso>
        public unsafe void Prepare(out BoundBlock boundBlock)
        {
            // A fresh BoundBlock is always created, so the out value never carries the caller's
            // old data; the native prepare fills it.
            boundBlock = new BoundBlock();

            text_prepare((mcsText*)this.pUmObj, boundBlock.pboundBlock);
        }

        /// <summary>
        /// Метод подготавливает текстовый объект
        /// </summary>
        /// <remarks>
        /// <para>Подготовка текстового объекта к выполнению его трансформации,
        /// включает в себя вычисление нормированного расположения текстового
        /// примитива и габаритного бокса текстового примитива. </para>
        /// <para>Метод следует применять для объекта, когда не планируется его отрисовка или
        /// вызов следующих методов: 
        /// <see cref="Entity3d.Transform"/>, 
        /// <see cref="Entity3d.BoxBound"/>, 
        /// <see cref="Entity3d.BoxBoundToBlock"/>, 
        /// <see cref="BoundBlock"/>
        /// </para>
        /// </remarks>
        /// <seealso cref="Entity3d.Transform">Entity3d.Transform</seealso>
        /// <seealso cref="Entity3d.BoxBound">Entity3d.BoxBound</seealso>
        /// <seealso cref="Entity3d.BoxBoundToBlock">Entity3d.BoxBoundToBlock</seealso>
        public unsafe void Prepare()
        {
            // Passing null asks the native side to prepare the text without returning bounds.
            text_prepare((mcsText*)this.pUmObj, null);
        }

        /// <summary>
        /// Базовая точка габарита
        /// </summary>
		public unsafe Point3d BoundBase { get { return new Point3d(text_boundBase((mcsText*)this.pUmObj)); } }
		
		/// <summary>
        /// Ширина габарита
        /// </summary>
		public unsafe double BoundX { get { return text_boundX((mcsText*)this.pUmObj); } }

		/// <summary>
        /// Высота габарита
        /// </summary>
		public unsafe double BoundY { get { return text_boundY((mcsText*)this.pUmObj); } }

        /// <summary>
        /// Создает разрушенные объекты: ломаную линию, Arc3d и TextGeom - 
        /// существует буква текущего шрифта и она доступна в форме контуров.
        /// дуги и текстовые  строки с основным шрифтом составляют разрушение текстового примитива. 
        /// Строка с основным шрифтом создается тогда, когда буква текущего шрифта
        /// не найдена или когда буква текущего шрифта найдена, но 
        /// неизвестна её форма (недоступна в форме контуров).
        /// </summary>
        /// <remarks>В результате операции разрушения текстового примитива - могут быть
        /// возвращены разрушенные примитивы 
        ///  и новые текстовые примитивы</remarks>
        public unsafe System.Collections.Generic.List<EntityGeometry> ExplodedList 
        {
			set 
			{
				// A null list is rejected; an empty list returns early and keeps the current
				// exploded entities instead of clearing them.
				if (value == null) throw new System.NullReferenceException("?arg");

                if (value.Count == 0) return;

				uint i;
				uint uSize = (uint)value.Count;
				// Old exploded entities are reset only once the list is known to be non-empty;
				// null items are skipped, so the stored count can be smaller than value.Count.
				text_resetExploded((mcsText*)this.pUmObj);

				for(i = 0; i < uSize; i++)
				{ 
					if ( value[(int)i] != null)
					{
						text_addExploded((mcsText *)this.pUmObj , (void *)value[(int)i].pUmObj);
					}
                }
			}

			get 
			{
                // No exploded entities gives null, not an empty list, so callers must check for
                // null.
                uint exCount = (uint)text_exploded((mcsText*)this.pUmObj);
                if (exCount == 0) return null;

				System.Collections.Generic.List<Pelvira.Geometry.EntityGeometry> vecRes = new System.Collections.Generic.List<Pelvira.Geometry.EntityGeometry>((int)exCount);

				for(uint i = 0; i < exCount; i++)
					vecRes.Add(new EntityGeometry((mcDbEntity*)text_getExploded((mcsText*)this.pUmObj, (int)i), false)); 
				
				return vecRes;
			}
		
		}
        
        /// <summary>
        /// Проверяет  наследование данного класса от указанного класса
        /// </summary>
        /// <param name="entType">проверяемый класс</param>
        /// <returns>true - данный класс наследует грани указанного класса</returns>
		public override bool IsKindOf(GeEntityId entType)
		{
			// Matches geTextGeom itself and its base kind geEntity3d.
			return (entType == GeEntityId.geTextGeom || entType == GeEntityId.geEntity3d);
		}

		/// <summary>
		/// Идентификатор класса объекта
		/// </summary>
		public override GeEntityId Type { get {return GeEntityId.geTextGeom; } }

        /// <summary>
        /// Признак маскирования фона под текстом
        /// </summary>
        public unsafe bool MaskBackground
		{
			// This property reads and writes the native makeAngleHistory field under the name
			// MaskBackground.
			get { return text_makeAngleHistory((mcsText*)this.pUmObj); } 
		
			set { text_set_makeAngleHistory((mcsText*)this.pUmObj, value); }
		}
        #endregion
    }
#endregion
}

namespace Pelvira
{
#region GeMatchProperty
    /// <summary>
    /// Перечисление флагов копируемых свойств.
    /// </summary>
    public enum MatchPropEnum
    {
        /// <summary>
        /// Все свойства
        /// </summary>
        MPropAll = 65151,
        /// <summary>
        /// Направление
        /// </summary>
        MPropDirection = 131072,
        /// <summary>
        /// Тип объекта
        /// </summary>
        MPropObjectType = 65536,
        /// <summary>
        /// Видимость
        /// </summary>
        MPropVisibility = 512,
        /// <summary>
        /// Значения
        /// </summary>
        MPropValues = 256,
        /// <summary>
        /// Объект
        /// </summary>
        MPropObject = 128,
        /// <summary>
        /// Маркер
        /// </summary>
        MPropGsMarker = 64,//0x40
        /// <summary>
        /// Имя текстового стиля
        /// </summary>
        MPropTextStyle = 32,//0x20
        /// <summary>                       
        /// Масштабный коэффициент линии
        /// </summary>
        MPropLinetypeScale = 16,//0x10
        /// <summary>
        /// Слой
        /// </summary>
        MPropLayer = 8,//0x8
        /// <summary>
        /// Тип линии
        /// </summary>
        MPropLinetype = 4,//0x4
        /// <summary>
        /// Толщина линии
        /// </summary>
        MPropLineweight = 2,//0x2
        /// <summary>
        /// Цвет
        /// </summary>
        MPropColor = 1//0x1
    }
#endregion
}

namespace Pelvira.Geometry
{
#region GeEntityGeometry
    /// <summary>
    /// Перечисление, определяющее идентификаторы классов графических объектов.
    /// </summary>
    public enum GeEntityId
    {
        geEntity2d = 0,
        geEntity3d = 1,
        gePointEnt2d = 2,
        gePointEnt3d = 3,
        gePosition2d = 4,
        gePosition3d = 5,
        gePointOnCurve2d = 6,
        gePointOnCurve3d = 7,
        gePointOnSurface = 8,
        geBoundedPlane = 9,
        geCircArc2d = 10,
        geCircArc3d = 11,
        geConic2d = 12,
        geConic3d = 13,
        geCurve2d = 14,
        geCurve3d = 15,
        geEllipArc2d = 16,
        geEllipArc3d = 17,
        geLine2d = 18,
        geLine3d = 19,
        geLinearEnt2d = 20,
        geLinearEnt3d = 21,
        geLineSeg2d = 22,
        geLineSeg3d = 23,
        gePlanarEnt = 24,
        gePlane = 25,
        geRay2d = 26,
        geRay3d = 27,
        geSurface = 28,
        geSphere = 29,
        geCylinder = 30,
        geTorus = 31,
        geCone = 32,
        geSplineEnt2d = 33,
        gePolyline2d = 34,
        geAugPolyline2d = 35,
        geNurbCurve2d = 36,
        geDSpline2d = 37,
        geCubicSplineCurve2d = 38,
        geSplineEnt3d = 39,
        gePolyline3d = 40,
        geAugPolyline3d = 41,
        geNurbCurve3d = 42,
        geDSpline3d = 43,
        geCubicSplineCurve3d = 44,
        geTrimmedCrv2d = 45,
        geCompositeCrv2d = 46,
        geCompositeCrv3d = 47,
        geExternalSurface = 48,
        geNurbSurface = 49,
        geTrimmedSurface = 50,
        geOffsetSurface = 51,
        geEnvelope2d = 52,
        geCurveBoundedSurface = 53,
        geExternalCurve3d = 54,
        geExternalCurve2d = 55,
        geSurfaceCurve2dTo3d = 56,
        geSurfaceCurve3dTo2d = 57,
        geExternalBoundedSurface = 58,
        geCurveCurveInt2d = 59,
        geCurveCurveInt3d = 60,
        geBoundBlock2d = 61,
        geBoundBlock3d = 62,
        geOffsetCurve2d = 63,
        geOffsetCurve3d = 64,
        gePolynomCurve3d = 65,
        geBezierCurve3d = 66,
        geObject = 67,
        geFitData3d = 68,
        geHatch = 69,
        geTrimmedCurve2d = 70,
        geTrimmedCurve3d = 71,
        geCurveSampleData = 72,
        geEllipCone = 73,
        geEllipCylinder = 74,
        geIntervalBoundBlock = 75,
        geClipBoundary2d = 76,
        geExternalObject = 77,
        geCurveSurfaceInt = 78,
        geSurfaceSurfaceInt = 79,
        geRepeatedShape = 80,
        geDimArrow = 81,
        geArrow = 82,
        /// <summary>
        /// Текстовый объект
        /// </summary>
        geTextGeom = 83,
        geTriangle = 84,
        geMesh = 85,
        geObjGeomRef = 86,
        /// <summary>
        /// This value stands apart from the dense 0–86 range, so code that indexes by GeEntityId
        /// must not assume the values are contiguous.
        /// </summary>
        geMcPolyline = 1001,
    }

    /// <summary>
    /// Типы стрелок
    /// </summary>
    public enum Arrows
    {
        Unknown = -1,
        None = 0,
        Arrow = 1,
        Dotsmall = 2,
        Oblique = 3,
        DatumFilled = 4,
        Open = 5,
        Half = 6,
        /// <summary>
        /// There is no value 7; code that loops over arrow styles must not assume the numbers are
        /// consecutive.
        /// </summary>
        Open90 = 8,
        InverseHalf = 9,
        ClosedBlank = 10,
        DatumBlank = 11,
        DotBlank = 12,
        ThickLine = 13,
    }

    /// <summary>
    /// Флаги типов геометрических объектов
    /// </summary>
    [Flags]
    public enum EntityGeomType
    {
        kNull = 0,
        kPoint = 1,
        kVertex = 2,
        kDimArrow = 16,
        kRepeatedShape = 32,
        kMcsObjGeomRef = 64,
        kMesh = 128,
        kLine = 256,
        kCircArc = 512,
        kEllipticArc = 1024,
        kSpline = 2048,
        kPolyline = 4096,
        /// <summary>
        /// Union of the curve flags from kLine to kPolyline plus the bits in between, 256 through
        /// 16384, giving 32512.
        /// </summary>
        kCurveEntities = 32512,
        kPlaneSegment = 65536,
        kCylinderSegment = 131072,
        kConeSegment = 262144,
        kTorusSegment = 524288,
        kSphereSegment = 1048576,
        kTriangleSegment = 2097152,
        kBSplineSegment = 4194304,
        /// <summary>
        /// Union of the surface segment flags from kPlaneSegment to kBSplineSegment, 65536 through
        /// 4194304, giving 8323072.
        /// </summary>
        kSurfaceEntities = 8323072,
        /// <summary>
        /// Covers every bit below kComponent (2^24 − 1); kText, kHatch, kArrow and kComponent lie
        /// outside it.
        /// </summary>
        kAllEntities = 16777215,
        kComponent = 16777216,
        kText = 33554432,
        kHatch = 67108864,
        kArrow = 134217728,
    }

    /// <summary>
    /// Коды ошибок геометрических операций
    /// </summary>
    public enum GeErrorCondition
    {
        Ok = 0,
        This = 1,
        Arg1 = 2,
        Arg2 = 3,
        PerpendicularArg1Arg2 = 4,
        EqualArg1Arg2 = 5,
        EqualArg1Arg3 = 6,
        EqualArg2Arg3 = 7,
        LinearlyDependentArg1Arg2Arg3 = 8,
        Arg1TooBig = 9,
        Arg1OnThis = 10,
        Arg1InsideThis = 11,
    }

    /// <summary>
    /// Способ продления офсетной кривой
    /// </summary>
    public enum GeOffsetCrvExtType
    {
        Fillet = 0,
        Chamfer = 1,
        Extend = 2,
    }
#endregion
}

namespace Pelvira
{

#region GeInvalidObjectTypeException
    /// <summary>
    /// Класс исключения, показывающий, что объект данного класса не поддерживается
    /// в данной конфигурации сборки.
    /// </summary>
    public class NotSupportedClassException : System.Exception
    {
        /// <summary>
		/// Конструктор класса
		/// </summary>
		/// <param name="message">Текст исключения</param>
		/// <param name="inner">Исключение, вызвавшее данное</param>
        public NotSupportedClassException(String message, System.Exception inner)
            : base(message, inner)
        { }

		/// <summary>
		/// Конструктор класса
		/// </summary>
		/// <param name="message">Текст исключения</param>
        public NotSupportedClassException(String message)
            : base(message)
        { }

		/// <summary>
		/// Конструктор класса
		/// </summary>
        public NotSupportedClassException()
            : base("Class is not supported in this platform configuration")
        { }
    }//class NotSupportedClassException
#endregion
}

namespace Pelvira
{
#region GeMcObject
	/// <summary>
	/// Базовый класс для всех каталогизируемых объектов. Представляет
	/// собой std::unique_ptr для соответствующего объекта PelviRa c переопределённым
	/// Deref. 
	/// </summary>
	[Serializable]
    public partial class McObject : System.MarshalByRefObject, System.IDisposable
	{
		#region Implementation
		/// <summary>
		/// Указатель на объект типа IMcObject
		/// </summary>
		[NonSerializedAttribute()]
		internal unsafe IMcObject* m_pPtr;
		
		/// <summary>
        /// Режим добавления ссылки на объект
		/// </summary>
		[NonSerializedAttribute()]
        internal int m_iAddRefMode;

        internal virtual unsafe IMcObject* GetIntPtr()
        {
            return this.m_pPtr;
        }

		/// <summary>
		/// A null pointer with AddRef mode 1 is the empty state that derived wrappers fill in
		/// later.
		/// </summary>
		protected unsafe McObject() 
        {
			m_pPtr = null;
            this.m_iAddRefMode = 1;
		}

		/// <summary>
		/// The double parameter is not used; it only gives internal code a distinct constructor
		/// with the same empty state.
		/// </summary>
		internal unsafe McObject(double r) 
        {
			m_pPtr = null;
            this.m_iAddRefMode = 1;
		}
		#endregion

        #region Methods
        /// <summary>
        /// Создаёт редактируемый объект по его GUID'у. GUID должен соответствовать
        /// классу, производному от Pelvira::McObject.
        /// </summary>
        /// <param name="implId">Идентификатор класса объекта</param>
        /// <returns>Созданный объект</returns>
        public static Pelvira.McObject Create(System.Guid implId)
        {
            return Pelvira.DatabaseServices.McObjectManager.Create(implId);
        }
	
		private void DestroyObject() 
		{
			ReleaseObject();
		}
		
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool a) 
		{
			// Both paths end in ReleaseObject, so disposing and finalizing free the native object
			// in the same way.
			if (a) 
			{
				DestroyObject();
			} 
			else 
			{
				ReleaseObject();
			}
		}

		/// <summary>
        /// Вызывается для освобождения неуправляемых ресурсов объекта.
		/// </summary>
        public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		~McObject()
		{
			Dispose(false);
		}
		#endregion
	}//public class McObject
#endregion

#region GeBooleanTypeConverter
    internal partial class BooleanTypeConverter : System.ComponentModel.BooleanConverter
    {
        /// <summary>
        /// Both texts start out empty and are meant to be set elsewhere before display; while they
        /// are equal, ConvertFrom cannot tell them apart.
        /// </summary>
        public static String Yes = String.Empty;
        public static String No = String.Empty;

        public override object
        		ConvertTo(System.ComponentModel.ITypeDescriptorContext context,
        				  System.Globalization.CultureInfo culture,
        				  object value, System.Type destType) {

        	string strRet;

        	// value must be a non-null bool; anything else throws on the cast.
        	if ((bool)value) {
        		strRet = GetYesString();
        	} else {
        		strRet = GetNoString();
        	}
        	return strRet;
        }

        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
            // Only a string equal to the Yes text maps to true; every other string, Yes or No
            // alike if both are unset, maps to false.
            return GetYesString().Equals(((string)value));
        }
    }//BooleanTypeConverter
#endregion
}

namespace Pelvira.AplicationServices {
#region GeMcsEntityScan
    /// <summary>
    /// Схема измерения объектов
    /// </summary>
    public enum MeasureShemaMgd
    {
        ///<summary>Не измерять объект</summary>
        McMeasureEmpty = 0,
        McMeasureProperty = 1,
        McMeasureDistance = 2,
        McMeasureAngle = 4,
        McMeasurePerimeter = 8,
        McMeasureArea = 16,
        McMeasureText = 32,
        McMeasureCalc = 64,
        McMeasureNotes = 128,
        McMeasureAreaCpx = 256
    }

    // класс определяет парамметры экспорта чертежа
    /// <summary>
    /// Класс определяет парамметры экспорта чертежа
    /// </summary>
    public partial class McExportFileParametrs : System.IDisposable
    {
        internal unsafe McExportFileParams* pUmObj;

        public unsafe McExportFileParametrs()
        {
            this.pUmObj = McExportFileParams_new();
        }
        
        /// <summary>
        /// Конструктор 
        /// </summary>
        internal unsafe McExportFileParametrs(McExportFileParams* extPars)
        {
            // Copies extPars into a newly created native object, so this wrapper owns only its
            // copy and the caller keeps extPars.
            pUmObj = McExportFileParams_new();
            this.pUmObj->copy(extPars);
        }

        private void DestroyParams() 
		{ 
			ReleaseParams(); 
		}

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected unsafe virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool a) 
        {
			if (a)
			{
				DestroyParams();
			}
			else
			{
				ReleaseParams();
			}
		}

        /// <summary>
        /// Releases the native params at most once; the nulled pointer makes a later Dispose or the
        /// finalizer a no-op.
        /// </summary>
        private unsafe void ReleaseParams() 
		{
			McExportFileParams* pObj = this.pUmObj;
			if  (pObj != null)
                RcObject_release(this.pUmObj, 1);
            this.pUmObj = null;
		}

		public unsafe string FileName
        {
            get { return mcsStringW.GetString(mcStr_get(&this.pUmObj->strFileName)); }
        }
        
        public unsafe string TemplateName
        {
            get { return mcsStringW.GetString(mcStr_get(&this.pUmObj->strTemplateName)); }
        }
				
		public unsafe double Scale
		{
			// Scale and the flags below read and write the native struct directly, so they must
			// not be used after Dispose, when pUmObj is null.
			get{ return this.pUmObj->dScale;} 
			set{ this.pUmObj->dScale = value;}
		}

		public unsafe System.IntPtr HandleParent{ get{ return new System.IntPtr(this.pUmObj->hParent);} set{this.pUmObj->hParent = value.ToPointer();} }
				
		/// <summary>
		/// The native flags are bytes; any non-zero byte reads as true, and true is always written
		/// as 1.
		/// </summary>
		public unsafe bool ExportAllObjects{ get{ return this.pUmObj->bObjAll != 0;} set{ this.pUmObj->bObjAll = (byte)(value ? 1 : 0);} }

		public unsafe bool CreateFormat{ get{ return this.pUmObj->bFrmCreate != 0;} set{ this.pUmObj->bFrmCreate = (byte)(value ? 1 : 0);} }
		
		public unsafe bool ShowFormatDlg{ get{ return this.pUmObj->bFrmDlg != 0;} set{ this.pUmObj->bFrmDlg = (byte)(value ? 1 : 0);} }

		public unsafe bool Explode{ get{ return this.pUmObj->bTypeExplode != 0;} set{ this.pUmObj->bTypeExplode = (byte)(value ? 1 : 0);} }

        /// <summary>
		/// Общий метод деструктора
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		~McExportFileParametrs()
		{
			Dispose(false);
		}
    }
#endregion
}

namespace Pelvira.AplicationServices {
#region GeChangesCompletedEventArgs
public sealed class ChangesCompletedEventArgs : System.EventArgs {
    internal unsafe McSessionObjectInfo* m_info;
    /// <summary>
    /// Внутренний конструктор.
    /// </summary>
    public unsafe ChangesCompletedEventArgs(McSessionObjectInfo* info) {
        // Keeps the raw pointer without owning it; it is valid only as long as the native side
        // keeps the info alive.
        m_info = info;
    }
}//public sealed class ChangesCompletedEventArgs
#endregion
}

namespace Pelvira.Services {
#region GeGeometryCutter
	/// <summary>
	/// Инструмент для создания геометрического объекта вырезкой по двумерной замкнутой
	/// кривой. Предназначен для эффективного выполнения множественных операций
	/// вырезания по одному и тому же инструменту.
	/// </summary>
    public class GeometryCutter : McObject
    {
        /// <summary>
        /// Внутренний конструктор.
        /// </summary>
        internal GeometryCutter(double Fake)
            : base(Fake) {
        }

        internal unsafe void GetImpObj(ref pj a) {
            System.UInt32 uiOpts = 0;
            Pelvira.Services.pj pix = new pj((IUnknown*)this.GetIntPtr());
            bool completed = false;
            try {
                // Bit 0 marks that pix was created, so the finally block knows whether to dispose
                // it if the assignment fails.
                uiOpts |= 1;

                a = pix;
                completed = true;
            }
            finally {
                // Cleanup runs only on an exception after bit 0 was set; on success completed is
                // true and ownership of pix passes to a.
                if (!completed && (uiOpts & 1) != 0) {
                    uiOpts = uiOpts & 0xFFFFFFFEu; // сброс бита 0x00000001
                    a.Dispose();
                }
            }
        }
    }
#endregion
}
