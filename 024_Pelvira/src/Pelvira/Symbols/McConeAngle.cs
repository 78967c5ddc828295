using System;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Pelvira.Symbols
{
	/// <summary>
	/// Класс,описывающий св. в-во конусности/уклона
	/// </summary>
    public class McConeAngle : Pelvira.DatabaseServices.McEntity
	{
		/// <summary>
		/// Перечисление,описывающее формат представления конусности/уклона.
		/// </summary>
		public enum ConeView{
			/// <summary>
			/// Десятичный.
			/// </summary>
			Decimal = 32,
			/// <summary>
			/// Доли.
			/// </summary>
			Division = 16,
			/// <summary>
			/// Процент.
			/// </summary>
			Percent = 48,
			/// <summary>
			/// Промилле.
			/// </summary>
			Permille = 64,
			/// <summary>
			/// Дуговой секунды.
			/// </summary>
			Angular = 80,
			/// <summary>
			/// Обычный вид(без округления).
			/// </summary>
			Simple = 0,
			/// <summary>
			/// Знак справа (флаг вида, в битах ниже формата).
			/// </summary>
			cvSymbolRight = 1,
			/// <summary>
			/// Текст снизу от точки (флаг вида, в битах ниже формата).
			/// </summary>
			cvPointTextBottom = 2
		}

		/// <summary>
		/// Перечисление, описывающее тип:уклона или конусности.
		/// </summary>
		public enum ConeType{
			/// <summary>
			/// Уклон конуса влево.
			/// </summary>
			ConeLeft=0,
			/// <summary>
			/// Уклон конуса вправо.
			/// </summary>
			ConeRight=1,
			/// <summary>
			/// Уклон влево.
			/// </summary>
			TaperLeft=2,
			/// <summary>
			/// Уклон вправо.
			/// </summary>
			TaperRight=3  
		}
        /// <summary>
        /// <para>Указатель на объект класса IMcGradient.</para>
        /// <para>The pointer to IMcGradient class object.</para>
        /// </summary>
        [NonSerialized()]
        internal unsafe IMcGradient* m_pClass = null;
		/// <summary>
		/// Geometry parameters held by the wrapper. In ConeView above, the values are multiples of
		/// 16 from 0 to 80: Division 16, Decimal 32, Percent 48, Permille 64, Angular 80. ConeType
		/// uses 0 to 3.
		/// </summary>
		internal McGeomParam geoPar; //Задает параметры положения элемента
		
        internal unsafe McConeAngle(IMcGradient* p) : base((IMcEntity*)p)
        {
        }

        /// <summary>A new cone angle (taper) mark: not yet in a document.</summary>
        public unsafe McConeAngle() : this((IMcGradient*)null)
        {
        }

        /// <summary>The point the mark stands at.</summary>
        public Point3d Position
        {
            get { return NativeGet("Position", Point3d.Origin); }
            set { NativeSet("Position", value); }
        }

        /// <summary>The position of the text.</summary>
        public Point3d TextPos
        {
            get { return NativeGet("TextPos", Point3d.Origin); }
            set { NativeSet("TextPos", value); }
        }

        /// <summary>The direction of the surface that the mark stands on.</summary>
        public Vector3d Direction
        {
            get { return NativeGet("Direction", Vector3d.XAxis); }
            set { NativeSet("Direction", value); }
        }

        /// <summary>Whether the text stands on a leader shelf.</summary>
        public bool Leader
        {
            get { return NativeGet("Leader", false); }
            set { NativeSet("Leader", value); }
        }

        /// <summary>Whether the text reads from right to left.</summary>
        public bool RightToLeft
        {
            get { return NativeGet("RightToLeft", false); }
            set { NativeSet("RightToLeft", value); }
        }

        /// <summary>Taper or cone, and its side.</summary>
        public ConeType Type
        {
            get { return NativeGet("Type", ConeType.ConeLeft); }
            set { NativeSet("Type", value); }
        }

        /// <summary>The format of the value and the view flags.</summary>
        public ConeView View
        {
            get { return NativeGet("View", ConeView.Simple); }
            set { NativeSet("View", value); }
        }

        /// <summary>
        /// Returns the gradient interface. It is queried once from GetIntPtr() and then cached
        /// until mcs_reset.
        /// </summary>
        internal unsafe IMcGradient* GetImpObj()
        {
            
			if(m_pClass == null)
			{
                // The pointer is copied out through the implicit conversion before the using block
                // disposes the handle.
                using (GradientHandle grad = new GradientHandle((IUnknown*)GetIntPtr()))
                    m_pClass = grad;
			}
			return m_pClass;
        }
        
        /// <summary>
        /// <para>Виртуальный метод, используемый для полного удаления COM объекта из памяти при локальной работе.</para>
        /// <para>Virtual method used for total deleting of COM object from memory in local work.</para>
        /// </summary>
        /// <param name="bCallFromDispose">
        /// <para>Параметр,обозначающий,откуда был вызван метод:true - тело класса,false - из-под исполняемого метода.</para>
        /// <para>Flag indicating where the method was called from:true - from the class body,false - from inside executing method.</para>
        /// </param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override unsafe void mcs_reset(bool bCallFromDispose)
        {
            // Dropping the cache first makes the next GetImpObj query the interface again after
            // the base reset.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }
    }
}

internal partial class GradientHandle : IDisposable
{
    public unsafe IMcGradient* Handle;

    private void _Dispose()
    {
        Release();
    }

    public static unsafe implicit operator IMcGradient*(GradientHandle a)
    {
        return a.Handle;
    }

    /// <summary>
    /// Release() runs on both paths. A finalizer call (disposing false) releases directly, and an
    /// explicit Dispose goes through _Dispose.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (!disposing)
        {
            Release();
            return;
        }
        _Dispose();
    }

    /// <summary>
    /// SuppressFinalize stops the finalizer from calling Release again after an explicit Dispose.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
