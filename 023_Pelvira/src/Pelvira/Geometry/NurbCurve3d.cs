using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace Pelvira.Geometry
{
	[Serializable]
	public class SplineEnt3d : Curve3d, ICloneable
	{
		#region Construction
		//! <summary>Конструктор</summary>
		internal SplineEnt3d(SerializationInfo info, StreamingContext context, GeEntityId currID) : base(info, context, currID)
		{
		}

		//! <summary>Конструктор</summary>
		protected unsafe SplineEnt3d(SerializationInfo info, StreamingContext context)
			: base(GeEntityDelFlag.kOwnIt)
		{
			// Starts with no native object; on failure the object disposes itself and rethrows.
			try
			{ m_pUmObj = null; }
			catch { Dispose(true); throw; }
		}
		internal unsafe SplineEnt3d(McGeSplineEnt3d* crv, GeEntityDelFlag atDel) :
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
		internal SplineEnt3d(GeEntityDelFlag atDel) : base(atDel) { }
		#endregion Construction

		#region Operators
		//! <summary> Оператор неявного приведения объекта к указателю на внутренний ноль-документный объект
		//! </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal unsafe static McGeSplineEnt3d* op_Implicit(SplineEnt3d obj)
		{
			return (McGeSplineEnt3d*)obj.m_pUmObj;
		}
		#endregion Operators
	}

	//! <summary> Nurb-сплайна в трехмерном пространстве. Объекты данного класса аккумулируют в себе аналитическую и параметрическую информацию may-NaD.
	//! </summary>
	//! <summary>Сплайна в трехмерном пространстве. Объекты данного класса аккумулируют в себе аналитическую и параметрическую информацию.
	//! </summary>
	[Serializable]
	public partial class NurbCurve3d : SplineEnt3d, IEnumerable<Point3d>, ICloneable, IMcStreamSerializable
	{
		internal bool isControlPnts;

		#region Construction
		//! <summary> Конструктор
		//! </summary>
		public NurbCurve3d(SerializationInfo info, StreamingContext context)
			: base(info, context, GeEntityId.geNurbCurve3d)
		{
		}

		internal unsafe NurbCurve3d(McGeNurbCurve3d* pExt, GeEntityDelFlag atDel) :
				base(atDel)
		{
			// Set before the pointer check, so enumeration defaults to control points whenever
			// construction succeeds.
			isControlPnts = true;
			try
			{
				if (pExt == null)
					throw new NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
				m_pUmObj = pExt;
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
		internal unsafe static McGeNurbCurve3d* op_Implicit(NurbCurve3d obj)
		{
			return (McGeNurbCurve3d*)obj.m_pUmObj;
		}
		#endregion Operators

        #region McSerialization

        /// <summary> запись данных в поток stream
        /// </summary>
        /// <param name="stream">Поток</param>
        /// <returns></returns>
        public unsafe virtual
            hresult write(McStream stream)
        { return (hresult)GeEntity.saveSpline2MS(stream.m_pS, (McGeNurbCurve3d*)m_pUmObj); }

        
        /// <summary> Чтение из потока stream
        /// </summary>
        /// <param name="stream">Поток</param>
        /// <returns></returns>
        public unsafe virtual
            hresult read(McStream stream)
        { return (hresult)GeEntity.loadSplineFromMS(stream.m_pS, (McGeNurbCurve3d*)m_pUmObj); }

        
        public
            virtual
            bool SupportMcStreamSerialization() { return true; }
        #endregion McSerialization

        #region IEnumerable<Point> Members

        //! <summary> Возвращает перечислитель элементов, принадлежащих объекту.
        //! </summary>
        public virtual IEnumerator<Point3d> GetEnumerator()
        { return new NurbEnumerator(this); }

        public virtual System.Collections.IEnumerator GetEnumerator2()
        { return new NurbEnumerator(this); }

        /// <summary>
        /// The non-generic enumerator goes through GetEnumerator2, which hands out the same
        /// enumerator type as the generic one.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        { return this.GetEnumerator2(); }

        internal class NurbEnumerator : IEnumerator<Point3d>
        {
            internal readonly NurbCurve3d owner;

            internal int position;
            public NurbEnumerator(NurbCurve3d inOwner)
            {
                owner = inOwner;
                // -1 puts the enumerator before the first element, as IEnumerator requires;
                // reading Current before MoveNext indexes the owner at -1.
                position = -1;
            }

            #region IDisposable Members

            [HandleProcessCorruptedStateExceptions]
            
            protected virtual void Dispose(bool disposing)
            {
            }
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            #endregion

            #region IEnumerator Members
            //! <summary> Перебрасывает перечислитель на следующий элемент.
            //! </summary>
            public
				virtual
				
				bool MoveNext()
            {
                // Position starts at -1, so the first MoveNext lands on index 0. With a count of
                // zero it returns false at once. The count is read again on every call, so a curve
                // that changes during enumeration changes where it stops.
                position = position + 1;
                // The owner's flag picks between control points and fit points. The native-pointer
                // constructor sets it to true, so such curves enumerate control points.
                if (owner.isControlPnts)
                    return (position < owner.NumControlPoints);
                else
                    return (position < owner.NumFitPoints);
            }
            //! <summary> Уставнавливает перечислитель в начальное положение, которое находится перед первым элементом в коллекции.
            //! </summary>
            public
				virtual
				
				void Reset()
            { position = -1; }
            //! <summary> Возвращает текущий элемент в коллекции.
            //! </summary>
            object System.Collections.IEnumerator.Current
            {
                // Reads through the owner's indexer each time, so the value reflects the curve at
                // the moment of the read, not at the moment of MoveNext.
                [MethodImpl(MethodImplOptions.AggressiveInlining)]
                
                get { return owner[position]; }
            }
            //! <summary> Возвращает текущий элемент в коллекции.
            //! </summary>
            public
				virtual Point3d
				Current
            {
                [MethodImpl(MethodImplOptions.AggressiveInlining)]
                
                get { return owner[position]; }
            }

            #endregion
        };

        #endregion
    }

    //! <summary>Смещение кривой</summary>
    public partial class OffsetCurve3d : Curve3d, ICloneable
    {
		//! <summary>
		//!<para>Внутренний нативный указатель на закрытый объект соответствующего типа.<br/>
		//!.<br/>
		//!<!--Внимание: в точности этот объект и данная точка класса разделяют одну адресацию в памяти, класс не являет собой обертку.-->
		//!</para>
		//!</summary>
		internal unsafe McGeCurve3d* m_pSrcNativeCurve;

		#region Operators
		//! <summary> Оператор неявного приведения объекта к указателю на внутренний ноль-документный объект
		//! </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal unsafe static McGeOffsetCurve3d* op_Implicit(OffsetCurve3d obj)
		{
			return (McGeOffsetCurve3d*)obj.m_pUmObj;
		}
		#endregion Operators

		//! <summary> Конструктор копирования
		//! </summary>
		//! <param name="OfsCrv">Смещение кривой</param>
		public unsafe OffsetCurve3d(OffsetCurve3d OfsCrv)
			: base(GeEntityDelFlag.kOwnIt)
		{
			try
			{
				// A null source fails before anything is read; the catch disposes what base
				// construction set up and rethrows.
				if (object.ReferenceEquals(OfsCrv, null))
					throw new NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
                // The source is read through its own native pointer; initFromNative builds this
                // object from it.
                McGeOffsetCurve3d* pSrc = (McGeOffsetCurve3d*)OfsCrv.m_pUmObj;
				initFromNative(pSrc);
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		internal unsafe OffsetCurve3d(McGeOffsetCurve3d* pOfsCrv)
		:base(GeEntityDelFlag.kOwnIt)
		{
			try
			{
				// Cleared first so the catch path never meets an uninitialised source pointer.
				m_pSrcNativeCurve = null;
				if (pOfsCrv == null)
					throw new NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
				initFromNative(pOfsCrv);
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}
		#region Disposing
		//! <summary> Освобождает неуправляемый объект
		//! </summary>
		private void Free()
		{ FreeNative(); }
		#endregion Disposing

		/// <summary>
		/// Each read makes a new wrapper that only references the source native curve (kReference)
		/// and does not own it.
		/// </summary>
		public unsafe Curve3d Curve
		{
			get
			{
				Curve3d cur;
				cur = new Curve3d(m_pSrcNativeCurve, GeEntityDelFlag.kReference);
				// The wrapper keeps a reference to this offset curve, so the offset curve stays
				// reachable for as long as the returned curve is alive.
				cur.SetSourceGeomOwner(this);
				return cur;
			}
		}

		public unsafe double Distance
		{
			get { return GeEntity.jde((McGeOffsetCurve3d*)m_pUmObj); }
			set { GeEntity.jdd((McGeOffsetCurve3d*)m_pUmObj, value); }
		}

		//! <summary> Освобождает неуправляемый объект
		//! Методы освобождения неуправляемых (несачкованных) объектов
		//! </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{

			// Both branches release native memory first. The finally makes sure base disposal
			// still runs if the release throws.
			if (disposing == true)
			{
				try
				{
                    FreeNative();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				try
				{
					// Native memory is released on the finalizer path too, because no managed
					// owner will free it later.
					FreeNative(); // Даже если disposing == false, мы освобождаем неуправляемые ресурсы.

				}
				finally
				{
					base.Dispose(false);
				}
			}
		}
	};
}
