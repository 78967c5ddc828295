using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using Pelvira.Runtime;
using System.Runtime.Serialization;


namespace Pelvira.Geometry{ 
  /// <summary>
  /// Описывает прямоугольный паралелепипед, все стороны которого
  /// параллельны осям системы координат или произвольно ориентирован в пространстве
  /// </summary>
  [Serializable]
  public partial class BoundBlock: IDisposable, System.Runtime.Serialization.ISerializable
  {
    /// <summary>
    /// This is the native block that every member passes to Module1. FreeNative sets it to null,
    /// and after that the members still pass the null pointer on.
    /// </summary>
    internal unsafe _mcsBoundBlock* pboundBlock;

    #region конструкторы

    /// <summary>
    /// Конструктор копирования
    /// создает идентичный объект
    /// </summary>
    /// <param name="obj"></param>
    public BoundBlock( BoundBlock obj)
    {
      unsafe
      {
        // Every constructor follows the same order: get the native pointer from ipt, run ipo on it
        // only when it is non-null, and only then copy state in with ipr.
        pboundBlock = (_mcsBoundBlock*)Module1.ipt( 114u );
        if (pboundBlock != null)
          pboundBlock = (_mcsBoundBlock*)Module1.ipo( pboundBlock, false );
        // The cast to object makes this a reference null check, so the overloaded == is not called
        // here. A null source leaves the block as ipo initialised it, with the non-orthogonal
        // flag.
        if ((object)obj != null)
          Module1.ipr( pboundBlock, obj.pboundBlock );
      }
    }

    /// <summary>
    /// Создает объект признак ортогональности которого устанавливается в значение переметра
    /// конструктор не вычисляет размер блока
    /// </summary>
    /// <param name="isOrtogonal">признак ортогональности блока</param>
    public BoundBlock( bool isOrtogonal)
    {
      unsafe
      {
        //  -Создание объекта
        pboundBlock = (_mcsBoundBlock*)Module1.ipt( 114u );
        // The flag goes straight to ipo, so orthogonality is fixed at creation. The size is not
        // computed here.
        if (pboundBlock != null)
          pboundBlock = (_mcsBoundBlock*)Module1.ipo( pboundBlock, isOrtogonal );
      }
    }

    /// <summary>
    /// Создает наклонный паралелепипед
    /// </summary>
    public  BoundBlock()
    {
      unsafe
      {
        //  -Создание объекта
        pboundBlock = (_mcsBoundBlock*)Module1.ipt( 114u );
        // The parameterless form passes false, so the default block is the inclined kind.
        if (pboundBlock != null)
          pboundBlock = (_mcsBoundBlock*)Module1.ipo( pboundBlock, false );
      }
    }

    /// <summary>
    /// Конструктор создает объект библиотеки, ассоциированный с переданым в качестве
    /// параметра указателем на нативный объект.
    /// </summary>
    /// <param name="pObject">нативный объект</param>
    internal unsafe BoundBlock( _mcsBoundBlock* pObject)
    {
      unsafe
      {
        pboundBlock = (_mcsBoundBlock*)Module1.ipt( 114u );
        // The wrapper always gets its own native block. pObject is only read by ipr, so the caller
        // keeps ownership of it.
        if (pboundBlock != null)
          pboundBlock = (_mcsBoundBlock*)Module1.ipo( pboundBlock, false );
        //  -Была ли передана не пустая ссылка
        if (pObject != null) 
          Module1.ipr( pboundBlock, pObject );
      }
    }

    /// <summary>
    /// конструктор для создания объектов на основе нативных объектов
    /// </summary>
    /// <param name="inObject">ссылка на нативный объект</param>
    internal unsafe BoundBlock( ref _mcsBoundBlock inObject)
    {
      unsafe
      {
        pboundBlock = (_mcsBoundBlock*)Module1.ipt( 114u );
        if (pboundBlock != null)
          pboundBlock = (_mcsBoundBlock*)Module1.ipo( pboundBlock, false );
        // The struct is pinned only for the duration of the ipr call. The GC may move inObject
        // once this statement ends.
        fixed (_mcsBoundBlock* pInObject = &inObject)
          Module1.ipr( pboundBlock, pInObject );
      }
    }

    #endregion
    #region методы расчистки памяти

    /// <summary>
    /// Both branches of Dispose(bool) end in FreeNative, so explicit disposal and finalisation
    /// release the block the same way.
    /// </summary>
    void DisposeBlock()
    {
      FreeNative();
    }

    /// <summary>
    /// освобождает память, занятую под внутренний объект 
    /// </summary>
    unsafe void FreeNative()
    {
      //  -Уничтожение объекта
      if (pboundBlock != null) 
        Module1.fzq( pboundBlock, 1 );
      // Clearing the pointer keeps a second Dispose, or the finaliser after a manual Dispose, from
      // calling fzq twice.
      pboundBlock = null;
    }

    /// <summary>
    /// This attribute lets a corrupted-state exception from native code be caught while disposing,
    /// instead of tearing down the process.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose( bool dispose)
    {
      // The finaliser path skips DisposeBlock and calls FreeNative directly. It touches only the
      // native pointer, not other managed objects.
      if (dispose)
        DisposeBlock();
      else
        FreeNative();
    }

    public void Dispose()
    {
      Dispose(true);
      // After an explicit Dispose the finaliser has nothing left to release, so it is removed from
      // the queue.
      GC.SuppressFinalize(this);
    }

    ~BoundBlock()
    {
      // This runs only if Dispose was never called.
      Dispose(false);
    }
    #endregion

    #region методы

    /// <summary>
    /// признак ортогональности блока
    /// </summary>
    public unsafe bool IsOrtogonal
    {
      get
      {
        return Module1.ipn( pboundBlock );
      }
    }

    /// <summary>
    /// Преобразовать BoundBlock в ортогональный.
    /// Центр блока сохраняется, направления осей задаются глобальной ПСК,
    /// размер блока вычисляется как максимальный размер по осям.
    /// </summary>
    /// <returns>ссылка на блок</returns>
    public unsafe BoundBlock MakeOrthogonal()
    {
      // The block is changed in place, and this is returned so calls can be chained.
      Module1.ipm( pboundBlock );
      return this;
    }

    /// <summary>
    /// центр объекта
    /// </summary>
    public unsafe Point3d BasePoint
    {
      get
      {
        Point3d pnt = new Point3d( Module1.ipl(pboundBlock) );
        return pnt;
      }
    }

    /// <summary>
    /// Увеличивает размер блока, в каждом направлении, на заданную величину.
    /// Центр блока остается на месте.
    /// </summary>
    /// <param name="distance">расстояние</param>
    /// <returns>ссылка на текущий BoundBlock</returns>
    public unsafe BoundBlock Swell( double distance)
    {
      // The block is changed in place, and the centre stays fixed. For example, Swell(1) on a
      // block 2 units wide gives one 4 units wide.
      Module1.ipg(pboundBlock, distance);
      return this;
    }

    /// <summary>
    /// Делает блок невалидным - так, словно блок не присваивался. Центр блока сбрасывается в начало координат.
    /// </summary>
    /// <returns>ссылка на текущий блок</returns>
    public unsafe BoundBlock Invalidate()
    {
      // After this, IsValid reports false until the block is assigned again.
      Module1.ipj(pboundBlock);
      return this;
    }

    #endregion

    #region свойства

    /// <summary>
    /// Проверяет, валиден ли блок
    /// </summary>
    /// <returns>false, если блок невалиден</returns>
    public unsafe bool IsValid()
    {
      return Module1.iow(pboundBlock);
    }

    /// <summary>
    /// Проекция базового вектора на первоначальную ось X
    /// </summary>
    public unsafe Vector3d Direction1
    {
      get
      {
        // Index 0, 1 and 2 select the X, Y and Z directions from the same native call.
        Vector3d vect = new Vector3d( Module1.iom(pboundBlock, 0) );
        return vect;
      }
    }

    /// <summary>
    /// Проекция базового вектора на первоначальную ось Y
    /// </summary>
    public unsafe Vector3d Direction2
    {
      get
      {
        Vector3d vect = new Vector3d( Module1.iom(pboundBlock, 1) );
        return vect;
      }
    }

    /// <summary>
    /// Проекция базового вектора на первоначальную ось Z
    /// </summary>
    public unsafe Vector3d Direction3
    {
      get
      {
        Vector3d vect = new Vector3d( Module1.iom(pboundBlock, 2) );
        return vect;
      }
    }

    /// <summary>
    /// Проекция на первоначальную ось X
    /// </summary>
    public unsafe double SizeByX
    {
      get
      {
        return Module1.iol(pboundBlock);
      }
    }

    /// <summary>
    /// Проекция на первоначальную ось Y
    /// </summary>
    public unsafe double SizeByY
    {
      get
      {
        return Module1.iok(pboundBlock);
      }
    }

    /// <summary>
    /// Проекция на первоначальную ось Z
    /// </summary>
    public unsafe double SizeByZ
    {
      get
      {
        return Module1.ioj(pboundBlock);
      }
    }

    #endregion

    /// <summary>
    /// Умножение размера блока на скаляр.
    /// </summary>
    /// <param name="obj">блок</param>
    /// <param name="scale">множитель</param>
    /// <returns>новый блок - результат умножения</returns>
    public static unsafe BoundBlock operator *( BoundBlock obj, double scale)
    {
      if( (object)obj == null)
        return null;

      // The copy constructor gives the result its own native block, and the native call runs on
      // that copy, so obj keeps its state.
      BoundBlock result = new BoundBlock(obj);
      Module1.iog( result.pboundBlock, scale );

      return result;
    }

    /// <summary>
    /// Деление размера блока на скаляр.
    /// </summary>
    /// <param name="obj">блок</param>
    /// <param name="scale">делитель</param>
    /// <returns>новый блок - результат деления</returns>
    public static unsafe BoundBlock operator /( BoundBlock obj, double scale)
    {
      if( (object)obj == null)
        return null;

      // The native call runs on the copy's own block, so obj keeps its state.
      BoundBlock result = new BoundBlock(obj);
      Module1.iof( result.pboundBlock, scale );

      return result;
    }

    /// <summary>
    /// Операция сравнения двух BoundBlock'ов.
    /// </summary>
    /// <param name="obj">первый объeкт</param>
    /// <param name="obj2">второй объект</param>
    /// <returns></returns>
    public static unsafe bool operator == ( BoundBlock obj, BoundBlock obj2)
    {
      // -Проверка на равенство пустой ссылки
      if( object.ReferenceEquals(obj, obj2) )
        return true;
      // ReferenceEquals above already returned true when both are null, so here exactly one can be
      // null.
      if( (object)obj == null || (object)obj2 == null)
        return false;

      // Two different wrappers compare by native block contents, not by reference.
      return Module1.ioe(obj.pboundBlock, obj2.pboundBlock);
    }

    /// <summary>
    /// Операция сравнения двух блоков
    /// </summary>
    /// <param name="obj">первый объект</param>
    /// <param name="obj2">второй объект</param>
    /// <returns></returns>
    public static bool operator != ( BoundBlock obj, BoundBlock obj2)
    {
      // Because this is defined through ==, both operators always give opposite answers, including
      // for null.
      return !(obj == obj2);
    }

    /// <summary>
    /// Функция проверки объектов на равенство
    /// </summary>
    /// <param name="obj">ссылка на объект</param>
    public sealed unsafe override bool Equals( System.Object obj)
    {
      if( obj == null)
        return false;
      // Subclasses of BoundBlock pass this check. Any other type returns false before the cast.
      if( typeof( BoundBlock).IsAssignableFrom(obj.GetType()) == false)
        return false;
      
      BoundBlock bPnt = obj as BoundBlock;
      if( (object)bPnt == null)
        return false;

      // Equals is overridden but GetHashCode is not, so hash-based collections do not follow this
      // equality.
      return Module1.ioe(pboundBlock, bPnt.pboundBlock );
    }
  }
}
