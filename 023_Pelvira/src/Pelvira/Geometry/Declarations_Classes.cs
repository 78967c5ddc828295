using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace Pelvira.Geometry
{
	//! <summary>Позиция</summary>
	[Serializable]
	public class Position3d : Point3dOnCurvEnt, ICloneable
	{
        private static int _MajorVersion = 1;
        private static int _MinorVersion = 1;

        #region McSerialization

        /// <summary>
        /// Writes version 1.1 under "Major"/"Minor" and then the point under "Pos"; a reader
        /// depends on these key names. A null info returns e_InvalidArg instead of throwing.
        /// </summary>
        public override hresult OnMcSerialization(McSerializationInfo info)
        {
            if (null == info)
                return hresult.e_InvalidArg;
            // version
            //! <version>1.1</version>
            info.Add("Major", _MajorVersion);
            info.Add("Minor", _MinorVersion);

            //! <pos>Положение</pos>
            Point3d pos = Pnt3d;
            info.Add("Pos", pos);
            return hresult.s_Ok;
        }
        #endregion

        internal unsafe Position3d(McGePosition3d* extPs, GeEntityDelFlag atDel) :
            base(atDel)
        {
            try
            {
                // A null native pointer is turned into an exception. The catch below disposes the
                // partly built object before rethrowing, so a failed construction leaves nothing
                // to finalize later.
                if (extPs == null)
                    throw new NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
                m_pUmObj = extPs;
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal unsafe static implicit operator McGePosition3d*(Position3d obj)
        {
            // There is no null check; a null obj throws NullReferenceException when m_pUmObj is
            // read.
            return (McGePosition3d*)obj.m_pUmObj;
        }

        public unsafe Position3d Set(double x, double y, double z)
        {
            // Changes the native position in place and returns this, so calls can be chained.
            GePosition.jez((McGePosition3d*)m_pUmObj, x, y, z);
            return this;
        }


        /// <summary> Реализация интерфейса ISerializable
        /// </summary>
		public override void GetObjectData(SerializationInfo info,StreamingContext context)
        {
            if (info == null) throw new ArgumentNullException("info");
            Point3d point = Pnt3d;
            // Only the point is stored; it is saved under "PntPos", not under the "Pos" key used
            // by the Mc serialization.
            info.AddValue("PntPos", point, typeof(Point3d));
        }
    };

	//! <summary>Прямоугольный брус</summary>
	[Serializable]
	public sealed partial class BoundBlock : IDisposable, ISerializable, IMcSerializable, IMcStreamSerializable
	{
		//! <summary>Версия класса</summary>
		private static int _MajorVersion = 1;
		private static int _MinorVersion = 1;

		internal unsafe mcsBoundBlock* m_pboundBlock;

		#region McSerialization

		#region public Methods
		/// <summary>
		/// Both stream methods act on the native block directly and return the native result code
		/// unchanged.
		/// </summary>
		public unsafe hresult write(McStream stream)
        { return (hresult)GeBoundBlock.jex(m_pboundBlock, stream.m_pS); }
		public unsafe hresult read(McStream stream)
        { return (hresult)GeBoundBlock.jew(m_pboundBlock, stream.m_pS); }
		public
		bool SupportMcStreamSerialization() { return true; }
		#endregion public Methods

		#endregion McSerialization

        #region Disposing
        private void Free()
        { Free(true); }

        /// <summary>
        /// The pointer is cleared after release, so a second call finds null and skips the native
        /// release; Dispose can run more than once.
        /// </summary>
        private unsafe void Free(bool disposing)
        {
            // Check to see if Dispose has already been called.
            mcsBoundBlock* p = m_pboundBlock;
            // A null pointer means the block was never attached or is already released, so nothing
            // is passed to the native side.
            if (p != null)
                GeBoundBlock.gum(p, 1);
            m_pboundBlock = null;
        }

        #endregion Disposing

        #region Non-static functions

        /// <summary>
        /// Computed by the native block on each read, not cached.
        /// </summary>
        public unsafe bool IsOrthogonal { get { return GeBoundBlock.jeq(m_pboundBlock); } }

        //! <summary>Сделать ортогональным</summary>
        public unsafe BoundBlock MakeOrthogonal()
        {
            // Mutates this block and returns it for chaining; no copy is made.
            GeBoundBlock.jep(m_pboundBlock);
            return this;
        }

        //! <summary>Получить точку бруса</summary>
        public unsafe Point3d BasePoint
        {
            get
            {
                Point3d res = new Point3d(GeBoundBlock.jeo(m_pboundBlock));
                return res;
            }
        }

        //! <summary>Раздуть Брус на distance</summary>
        public unsafe BoundBlock Swell(double distance)
        {
            // Grows this block in place by distance and returns it; no copy is made.
            GeBoundBlock.jej(m_pboundBlock, distance);
            return this;
        }

        public unsafe BoundBlock Invalidate()
        {
            // Changes this block in place; IsValid reports the resulting state.
            GeBoundBlock.jem(m_pboundBlock);
            return this;
        }

        #endregion Non-static functions

        #region Static functions
        public unsafe bool IsValid { get { return GeBoundBlock.jed(m_pboundBlock); } }
        public Point3d MaxPoint { get { return GetMaximumPoint(); } }
        public Point3d MinPoint { get { return GetMinimumPoint(); } }

        //! <summary>Первое направление</summary>
        public unsafe Vector3d Direction1 { get { return new Vector3d(GeBoundBlock.jdt(m_pboundBlock, 0)); } }

        //! <summary>Второе направление</summary>
        public unsafe Vector3d Direction2 { get { return new Vector3d(GeBoundBlock.jdt(m_pboundBlock, 1)); } }

        //! <summary>Третье направление</summary>
        public unsafe Vector3d Direction3 { get { return new Vector3d(GeBoundBlock.jdt(m_pboundBlock, 2)); } }

        //! <summary>Размер по X</summary>
        public unsafe double SizeByX { get { return GeBoundBlock.jdr(m_pboundBlock); } }

        //! <summary>Размер по Y</summary>
        public unsafe double SizeByY { get { return GeBoundBlock.jdq(m_pboundBlock); } }

        //! <summary>Размер по Z</summary>
        public unsafe double SizeByZ { get { return GeBoundBlock.jdp(m_pboundBlock); } }

        /// <summary>
        /// The native call scales the copy's own block, so after "b * 2" b keeps its state and
        /// only the result holds the scaled block. A null operand yields null rather than
        /// throwing.
        /// </summary>
        public unsafe static BoundBlock operator *(BoundBlock obj, double scale)
        {
            if (ReferenceEquals(obj, null))
                return null;
            BoundBlock result = new BoundBlock(obj);
            GeBoundBlock.jdm(result.m_pboundBlock, scale);
            return result;
        }

        /// <summary>
        /// Like the multiply operator, this copies the left operand and divides the copy; a
        /// null operand yields null.
        /// </summary>
        public unsafe static BoundBlock operator /(BoundBlock obj, double scale)
        {
            if (ReferenceEquals(obj, null))
                return null;
            BoundBlock result = new BoundBlock(obj);
            GeBoundBlock.jdl(result.m_pboundBlock, scale);
            return result;
        }
        #endregion Static functions

        #region Overridable functions

        /// <summary>
        /// Reference equality covers both-null and same-instance before any native call. Past that,
        /// the native comparison only ever sees two non-null wrappers.
        /// </summary>
        public unsafe static
		bool operator ==(BoundBlock obj, BoundBlock obj2)
        {
            // If both are null, or both are same instance, return true.
            if (ReferenceEquals(obj, obj2))
                return true;

            // If one is null, but not both, return false.
            if (((object)obj == null) || ((object)obj2 == null))
                return false;

            // Return true if the fields match:

            return (GeBoundBlock.jdk(obj.m_pboundBlock, obj2.m_pboundBlock));
        }

        public static
		bool operator !=(BoundBlock obj, BoundBlock obj2)
        {
            // Defined through == so the two operators can never disagree.
            return (!(obj == obj2));
        }

        public unsafe sealed
		override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            // Anything not a BoundBlock or a subtype is unequal before the native comparison is
            // reached, so the comparison never gets a foreign pointer.
            if (typeof(BoundBlock).IsAssignableFrom(obj.GetType()) == false)
            {
                return false;
            }
            BoundBlock objNew = obj as BoundBlock;
            if (ReferenceEquals(objNew, null))
                return false;
            return GeBoundBlock.jdk(m_pboundBlock, objNew.m_pboundBlock);
        }

        /// <summary>
        /// Disposal only releases the native block; disposing has no effect on what is freed.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
		
        protected void Dispose(bool disposing)
        {
            Free();
        }
        /// <summary>
        /// Native release happens here; the finalizer is suppressed because nothing is left for it
        /// to do.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion Overridable functions
    }

	//! <summary>1. Линейная сущность в трехмерном пространстве. Объекты данного класса аккумулируют в себе аналитическую и параметрическую информацию.
	//! Все наследники этого класса являются линейными сущностями.\n
	//! 2. Линейная сущность в трехмерном пространстве. Объекты класса LineEnt3d обладают аналитической и параметрической информацией.
	//! 3. Все сущности, наследующиеся от LineEnt3d, линейные.
	//! </summary>
	[Serializable]
	public class LineEnt3d : Curve3d, ICloneable
	{
		#region Construction
		
		//! <summary>Конструктор</summary>
		internal LineEnt3d(SerializationInfo info, StreamingContext context, GeEntityId currId): base(info, context, currId)
		{
		}

		//! <summary>Конструктор</summary>
		protected unsafe LineEnt3d(SerializationInfo info, StreamingContext context) : base(GeEntityDelFlag.kOwnIt)
		{
			// A deserialization-path object starts with no native object; the catch disposes it if
			// that fails.
			try
			{ m_pUmObj = null; }
			catch { Dispose(true); throw; }
		}
		/// <summary>
		/// Same pattern as the other native-pointer constructors: a null pointer throws, the object
		/// disposes itself, and the exception is rethrown. atDel decides whether disposal deletes
		/// the native object.
		/// </summary>
		internal unsafe LineEnt3d(McGeLinearEnt3d* crv, GeEntityDelFlag atDel)
			:
			base(atDel)
		{
			try
			{
				if (crv == null)
					throw new NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
				m_pUmObj = crv;
			}
			catch
			{
				this.Dispose(true);
				throw;
			}
		}
		#endregion Construction

		//! <summary>Преобразователь в нативный объект МГ</summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal unsafe static implicit operator McGeLinearEnt3d*(LineEnt3d obj)
		{
			return (McGeLinearEnt3d*)obj.m_pUmObj;
		}
		internal LineEnt3d(GeEntityDelFlag atDel) : base(atDel) { }
	}

	//! <summary>1. Бесконечная линия в трехмерном пространстве. Объекты данного класса аккумулируют в себе аналитическую и параметрическую информацию.\n
	//! 2. Бесконечная линия в трехмерном пространстве. Объекты класса Line3d обладают аналитической и параметрической информацией.
	//! </summary>
	[Serializable]
	public partial class Line3d : LineEnt3d, ICloneable, IMcStreamSerializable
	{
		//! <summary>Ось X</summary>
		public static Line3d kXAxis { get { return new Line3d(new Point3d(0.0, 0.0, 0.0), new Point3d(1.0, 0.0, 0.0)); } }
		//! <summary>Ось Y</summary>
		public static Line3d kYAxis { get { return new Line3d(new Point3d(0.0, 0.0, 0.0), new Point3d(0.0, 1.0, 0.0)); } }
		//! <summary>Ось Z</summary>
		public static Line3d kZAxis { get { return new Line3d(new Point3d(0.0, 0.0, 0.0), new Point3d(0.0, 0.0, 1.0)); } }

		#region Construction

		//! <summary>Конструктор</summary>
		internal Line3d(SerializationInfo info, StreamingContext context, int num) : base(GeEntityDelFlag.kOwnIt)
		{
		}

		internal unsafe Line3d(McGeLine3d* extPnt, GeEntityDelFlag atDel) :
			base(atDel)
		{
			try
			{
				if (extPnt == null)
					throw new NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
				m_pUmObj = extPnt;
			}
			catch
			{
				this.Dispose(true);
				throw;
			}
		}
		#endregion Construction

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal unsafe static implicit operator McGeLine3d*(Line3d obj)
		{
			return (McGeLine3d*)obj.m_pUmObj;
		}

        #region McSerialization

		//! <summary> Запись данных в поток mstream.
		//! </summary>
		//! <param name="stream">Объект класса McStream или его наследник.</param>
        
        public unsafe  virtual
            hresult write(McStream stream)
        { return (hresult)GeEntity.saveLine2MS(stream.m_pS, (McGeLine3d*)m_pUmObj); }

		//! <summary>Чтение из потока mstream.
		//! </summary>
		//! <param name="stream">Объект класса McStream или его наследник.</param>
        
        public unsafe virtual
            hresult read(McStream stream)
        { return (hresult)GeEntity.loadLineFromMS(stream.m_pS, (McGeLine3d*)m_pUmObj); }

		
        public
            virtual
            bool SupportMcStreamSerialization() { return true; }
        #endregion McSerialization

        /// <summary> Реализация интерфейса ISerializable
        /// </summary>
		public override void GetObjectData(SerializationInfo info,StreamingContext context)
        {
            if (info == null) throw new ArgumentNullException("info");
            // Key names here must match those read on deserialization; "Lenght" is written as it
            // stands.
            Point3d point = PointOnLine;
            info.AddValue("StartPnt", point, typeof(Point3d));
            Vector3d dir = Direction;
            info.AddValue("Direction", dir, typeof(Vector3d));
            // Length(0, 1) is the length between parameters 0 and 1 of the line.
            info.AddValue("Lenght", Length(0, 1));
        }
    };

	//! <summary> Отрезок линии в трехмерном пространстве. Объекты данного класса аккумулируют в себе аналитическую и параметрическую информацию.
	//! </summary>
	//! <remarks> Конструктор, параметры от начальной и конечной точек соответственно.
	//! </remarks>
	[Serializable]
	public partial class LineSeg3d : LineEnt3d, ICloneable, IMcStreamSerializable
	{
		#region Construction
		internal unsafe LineSeg3d(McGeLineSeg3d* extPnt, GeEntityDelFlag atDel) :
				base(atDel)
		{
			try
			{
				if (extPnt == null)
					throw new NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
				m_pUmObj = extPnt;
			}
			catch
			{
				this.Dispose(true);
				throw;
			}
		}
		#endregion Construction

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal unsafe static implicit operator McGeLineSeg3d*(LineSeg3d obj)
		{
			return (McGeLineSeg3d*)obj.m_pUmObj;
		}

        #region McSerialization

        /// <summary> запись данных в поток stream
        /// </summary>
        /// <param name="stream">Поток</param>
        /// <returns></returns>
        public unsafe virtual
            hresult write(McStream stream)
        { return (hresult)GeEntity.saveLineSeg2MS(stream.m_pS, (McGeLineSeg3d*)m_pUmObj); }

        
        /// <summary> Чтение из потока stream
        /// </summary>
        /// <param name="stream">Поток</param>
        /// <returns></returns>
        public unsafe virtual
            hresult read(McStream stream)
        { return (hresult)GeEntity.loadLineSegFromMS(stream.m_pS, (McGeLineSeg3d*)m_pUmObj); }

        
        public
            virtual
            bool SupportMcStreamSerialization() { return true; }
        #endregion McSerialization

        /// <summary> Реализация интерфейса ISerializable
        /// </summary>
		public override void GetObjectData(SerializationInfo info,StreamingContext context)
        {
            if (info == null) throw new ArgumentNullException("info");
            // The segment is stored as its two endpoints only.
            Point3d point = StartPoint;
            info.AddValue("StartPnt", point, typeof(Point3d));
            point = EndPoint;
            info.AddValue("EndPnt", point, typeof(Point3d));
        }
    };

	//! <summary>Окружность в трехмерном пространстве. Объекты данного класса аккумулируют в себе аналитическую и параметрическую информацию.
	//! </summary>
	[Serializable]
	public partial class CircArc3d : Curve3d, ICloneable, IMcStreamSerializable
	{
		#region Construction
		internal unsafe CircArc3d(McGeCircArc3d* extPnt, GeEntityDelFlag atDel) :
				base(atDel)
		{
			try
			{
				if (extPnt == null)
					throw new NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
				m_pUmObj = extPnt;
			}
			catch
			{
				this.Dispose(true);
				throw;
			}
		}
		#endregion Construction

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal unsafe static implicit operator McGeCircArc3d*(CircArc3d obj)
		{
			return (McGeCircArc3d*)obj.m_pUmObj;
		}

        #region McSerialization

        /// <summary> запись данных в поток stream
        /// </summary>
        /// <param name="stream">Поток</param>
        /// <returns></returns>
        public unsafe virtual
            hresult write(McStream stream)
        { return (hresult)GeEntity.saveCircArc2MS(stream.m_pS, (McGeCircArc3d*)m_pUmObj); }

        
        /// <summary> Чтение из потока stream
        /// </summary>
        /// <param name="stream">Поток</param>
        /// <returns></returns>
        public unsafe virtual
            hresult read(McStream stream)
        { return (hresult)GeEntity.loadCircArcFromMS(stream.m_pS, (McGeCircArc3d*)m_pUmObj); }

        
        public
            virtual
            bool SupportMcStreamSerialization() { return true; }
        #endregion McSerialization

        /// <summary> Реализация интерфейса ISerializable
        /// </summary>
		public override void GetObjectData(SerializationInfo info,StreamingContext context)
        {
            if (info == null) throw new ArgumentNullException("info");
            // Center, normal, reference vector, radius and both angles together fully describe the
            // arc.
            Point3d center = Center;
            info.AddValue("CntPnt", center, typeof(Point3d));
            Vector3d normal = Normal;
            info.AddValue("NrmVct", normal, typeof(Vector3d));
            Vector3d refVect = RefVector;
            info.AddValue("RefVct", refVect, typeof(Vector3d));
            info.AddValue("Radius", Radius);
            info.AddValue("StAngl", StartAng);
            info.AddValue("EndAngl", EndAng);
        }
    };

	//! <summary> Эллиптическая дуга в трехмерном пространстве.
	//! </summary>
	[Serializable]
	public partial class EllipArc3d : Curve3d, IMcStreamSerializable
	{
		#region Construction
		internal unsafe EllipArc3d(McGeEllipArc3d* extPnt, GeEntityDelFlag atDel) :
				base(atDel)
		{
			try
			{
				if (extPnt == null)
					throw new NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
				m_pUmObj = extPnt;
			}
			catch
			{
				this.Dispose(true);
				throw;
			}
		}
		#endregion Construction

		#region Operators
		//! <summary> Оператор неявного приведения объекта к указателю на внутренний ноль-документный объект
		//! </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal unsafe static implicit operator McGeEllipArc3d*(EllipArc3d obj)
		{
			return (McGeEllipArc3d*)obj.m_pUmObj;
		}
		#endregion Operators

        #region McSerialization

        /// <summary> запись данных в поток stream
        /// </summary>
        /// <param name="stream">Поток</param>
        /// <returns></returns>
        public unsafe virtual
            hresult write(McStream stream)
        { return (hresult)GeEntity.saveEllipArc2MS(stream.m_pS, (McGeEllipArc3d*)m_pUmObj); }

        
        /// <summary> Чтение из потока stream
        /// </summary>
        /// <param name="stream">Поток</param>
        /// <returns></returns>
        public unsafe virtual
            hresult read(McStream stream)
        { return (hresult)GeEntity.loadEllipArcFromMS(stream.m_pS, (McGeEllipArc3d*)m_pUmObj); }

        
        public
            virtual
            bool SupportMcStreamSerialization() { return true; }
        #endregion McSerialization

        /// <summary> Реализация интерфейса ISerializable
        /// </summary>
		public override void GetObjectData(SerializationInfo info,StreamingContext context)
        {
            if (info == null) throw new ArgumentNullException("info");
            // The center, both axes, both radii and both angles are stored under these keys.
            Point3d pCenter = Center;
            info.AddValue("CntPnt", pCenter, typeof(Point3d));
            Vector3d vMajor = MajorAxis;
            info.AddValue("MajAx", vMajor, typeof(Vector3d));
            Vector3d vMinor = MinorAxis;
            info.AddValue("MinAx", vMinor, typeof(Vector3d));
            info.AddValue("MajRad", MajorRadius);
            info.AddValue("MinRad", MinorRadius);
            info.AddValue("Angl1", StartAng);
            info.AddValue("Angl2", EndAng);
        }
    };
}
