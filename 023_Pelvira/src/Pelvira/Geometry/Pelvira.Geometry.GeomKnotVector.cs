/*
 * Owns a native knot vector kept in a 0x20-byte block. Construction allocates the block and builds
 * the vector in place, freeing the block again only if that build throws. ReleaseUnmanaged runs
 * the native destructor and frees the block on disposal or finalization. Query members read
 * through the pointer, while editing members change the vector in place and return this for
 * chaining. Equality compares native contents, and enumeration walks indexes 0 to Length - 1
 * through the class indexer.
 */
namespace Pelvira.Geometry
{
  using Pelvira;
  using Pelvira.Geometry;
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Runtime.Serialization;
  using System.Runtime.InteropServices;
  using System.Security;
  using System.Runtime.ExceptionServices;

  [Serializable]
  public partial class GeomKnotVector : IDisposable, IEnumerable<double>, ISerializable, IMcSerializable
  {
    /// <summary>
    /// This is null when a constructor's allocation returned null, and again after
    /// ReleaseUnmanaged. Otherwise it is the native vector this object owns and frees once.
    /// </summary>
    internal unsafe McGeKnotVector* m_pUmObj;
    private static int _MajorVersion;
    private static int _MinorVersion;

    static GeomKnotVector()
    {
      _MinorVersion = 1;
      _MajorVersion = 1;
    }

    public unsafe GeomKnotVector(int size, int growSize, double eps)
    {
      // The block size 0x20 must match the size passed to Delete in these constructors and in
      // ReleaseUnmanaged.
      void* block = NativeMethods.New(0x20);
      // built turns true only when the try block completes, so the finally block frees the raw
      // block just when in-place construction threw. In that case the exception leaves the
      // constructor before m_pUmObj is assigned.
      bool built = false;
      McGeKnotVector* resulting;
      try
      {
        if (block != null)
        {
          resulting = NativeMethods.mcgeGeKnotVectorCPP((McGeKnotVector*) block, size, growSize, eps);
        }
        else
        {
          // If New returned null, no vector is built and m_pUmObj ends up null.
          resulting = null;
        }
        built = true;
      }
      finally
      {
        if (!built)
        {
          NativeMethods.Delete(block, 0x20);
        }
      }
      this.m_pUmObj = resulting;
    }

    public unsafe GeomKnotVector(int size, int growSize)
    {
      void* block = NativeMethods.New(0x20);
      bool built = false;
      McGeKnotVector* resulting;
      try
      {
        if (block != null)
        {
          // Without an explicit tolerance, 1E-09 is used, as in the parameterless and copying
          // constructors.
          resulting = NativeMethods.mcgeGeKnotVectorCPP((McGeKnotVector*) block, size, growSize, 1E-09);
        }
        else
        {
          resulting = null;
        }
        built = true;
      }
      finally
      {
        if (!built)
        {
          NativeMethods.Delete(block, 0x20);
        }
      }
      this.m_pUmObj = resulting;
    }

    public unsafe GeomKnotVector(double eps)
    {
      void* block = NativeMethods.New(0x20);
      bool built = false;
      McGeKnotVector* resulting;
      try
      {
        if (block != null)
        {
          resulting = NativeMethods.mcgeGeKnotVectorCPP((McGeKnotVector*) block, eps);
        }
        else
        {
          resulting = null;
        }
        built = true;
      }
      finally
      {
        if (!built)
        {
          NativeMethods.Delete(block, 0x20);
        }
      }
      this.m_pUmObj = resulting;
    }

    public unsafe GeomKnotVector()
    {
      void* block = NativeMethods.New(0x20);
      bool built = false;
      McGeKnotVector* resulting;
      try
      {
        if (block != null)
        {
          resulting = NativeMethods.mcgeGeKnotVectorCPP((McGeKnotVector*) block, 1E-09);
        }
        else
        {
          resulting = null;
        }
        built = true;
      }
      finally
      {
        if (!built)
        {
          NativeMethods.Delete(block, 0x20);
        }
      }
      this.m_pUmObj = resulting;
    }

    /// <summary>
    /// Copies by first building an empty vector with tolerance 1E-09 and then deep-copying the
    /// source into it. The fixed statement pins the source so its address stays valid during the
    /// native copy.
    /// </summary>
    internal unsafe GeomKnotVector(ref McGeKnotVector unmanagedObject)
    {
      void* block = NativeMethods.New(0x20);
      bool built = false;
      McGeKnotVector* resulting;
      try
      {
        if (block != null)
        {
          resulting = NativeMethods.mcgeGeKnotVectorCPP((McGeKnotVector*) block, 1E-09);
        }
        else
        {
          resulting = null;
        }
        built = true;
      }
      finally
      {
        if (!built)
        {
          NativeMethods.Delete(block, 0x20);
        }
      }
      this.m_pUmObj = resulting;
      fixed (McGeKnotVector* source = &unmanagedObject)
      {
        NativeMethods.mcgeDeepCopyFromGeKnotVector(resulting, source);
      }
    }

    internal unsafe GeomKnotVector(McGeKnotVector* unmanagedPointer)
    {
      void* block = NativeMethods.New(0x20);
      bool built = false;
      McGeKnotVector* resulting;
      try
      {
        if (block != null)
        {
          resulting = NativeMethods.mcgeGeKnotVectorCPP((McGeKnotVector*) block, 1E-09);
        }
        else
        {
          resulting = null;
        }
        built = true;
      }
      finally
      {
        if (!built)
        {
          NativeMethods.Delete(block, 0x20);
        }
      }
      this.m_pUmObj = resulting;
      // A null source pointer leaves the new vector empty instead of copying.
      if (unmanagedPointer != null)
      {
        NativeMethods.mcgeDeepCopyFromGeKnotVector(resulting, unmanagedPointer);
      }
    }

    ~GeomKnotVector()
    {
      this.Dispose(false);
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        this.ReleaseUnmanaged();
      }
      else
      {
        this.ReleaseUnmanaged();
      }
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Runs the native destructor before returning the 0x20-byte block, then nulls the pointer.
    /// Because of that, a second call, such as Dispose called twice, finds null and does nothing.
    /// </summary>
    private unsafe void ReleaseUnmanaged()
    {
      McGeKnotVector* pObj = this.m_pUmObj;
      if (pObj != null)
      {
        NativeMethods.mcgeGeKnotVectorDestructorCPP(pObj);
        NativeMethods.Delete(pObj, 0x20);
      }
      this.m_pUmObj = null;
    }

    private void Destroy()
    {
      this.ReleaseUnmanaged();
    }

    /// <summary>
    /// Goes through the double[] constructor on every conversion, so each conversion creates a
    /// separate native vector owned by its own wrapper.
    /// </summary>
    public static implicit operator GeomKnotVector(double[] extArr)
    {
      return new GeomKnotVector(extArr);
    }

    /// <summary>
    /// Each call returns a fresh enumerator positioned before the first knot. The non-generic
    /// IEnumerable path reaches the same enumerator type through GetEnumerator2.
    /// </summary>
    public virtual IEnumerator<double> GetEnumerator()
    {
      return new KnotVectorEnumerator(this);
    }

    public virtual IEnumerator GetEnumerator2()
    {
      return new KnotVectorEnumerator(this);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator2();
    }

    public unsafe double StartParam
    {
      get
      {
        return NativeMethods.mcgeKnotVector_StartParam(this.m_pUmObj);
      }
    }

    public unsafe double EndParam
    {
      get
      {
        return NativeMethods.mcgeKnotVector_EndParam(this.m_pUmObj);
      }
    }

    public unsafe int MultiplicityAt(int i)
    {
      return NativeMethods.mcgeKnotVector_MultiplicityAt(this.m_pUmObj, i);
    }

    public unsafe int NumIntervals()
    {
      return NativeMethods.mcgeKnotVector_NumIntervals(this.m_pUmObj);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool Contains(double param)
    {
      return NativeMethods.mcgeKnotVector_Contains(this.m_pUmObj, param);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool IsOn(double knot)
    {
      return NativeMethods.mcgeKnotVector_IsOn(this.m_pUmObj, knot);
    }

    /// <summary>
    /// Edits the vector in place and returns the same instance rather than a copy. Chained calls
    /// therefore all act on one native vector, and the same holds for the other editing members
    /// below.
    /// </summary>
    public unsafe GeomKnotVector Reverse()
    {
      NativeMethods.mcgeKnotVector_Reverse(this.m_pUmObj);
      return this;
    }

    public unsafe GeomKnotVector RemoveAt(int k)
    {
      NativeMethods.mcgeKnotVector_RemoveAt(this.m_pUmObj, k);
      return this;
    }

    public unsafe GeomKnotVector RemoveSubVector(int startIndex, int endIndex)
    {
      NativeMethods.mcgeKnotVector_RemoveSubVector(this.m_pUmObj, startIndex, endIndex);
      return this;
    }

    public unsafe GeomKnotVector InsertAt(int indx, double u)
    {
      // Inserts the knot with multiplicity 1.
      NativeMethods.mcgeKnotVector_InsertAt(this.m_pUmObj, indx, u, 1);
      return this;
    }

    public unsafe GeomKnotVector InsertAt(int indx, double u, int multiplicity)
    {
      NativeMethods.mcgeKnotVector_InsertAt(this.m_pUmObj, indx, u, multiplicity);
      return this;
    }

    public unsafe GeomKnotVector Insert(double u)
    {
      NativeMethods.mcgeKnotVector_insert(this.m_pUmObj, u);
      return this;
    }

    public unsafe GeomKnotVector Append(GeomKnotVector tail)
    {
      // A null tail returns null instead of this and leaves this vector unchanged, so a chain of
      // calls must check the result.
      if (tail == null)
      {
        return null;
      }
      // Passes knotRatio 0.0 to the native append.
      NativeMethods.mcgeKnotVector_append(this.m_pUmObj, tail.m_pUmObj, 0.0);
      return this;
    }

    public unsafe GeomKnotVector Append(GeomKnotVector tail, double knotRatio)
    {
      if (tail == null)
      {
        return null;
      }
      NativeMethods.mcgeKnotVector_append(this.m_pUmObj, tail.m_pUmObj, knotRatio);
      return this;
    }

    /// <summary>
    /// Appends a single knot value and returns the native call's int result as is.
    /// </summary>
    public unsafe int Append(double val)
    {
      return NativeMethods.mcgeKnotVector_append(this.m_pUmObj, val);
    }

    public unsafe GeomKnotVector SetRange(double lower, double upper)
    {
      NativeMethods.mcgeKnotVector_setRange(this.m_pUmObj, lower, upper);
      return this;
    }

    public unsafe int Length
    {
      get
      {
        return NativeMethods.mcgeKnotVector_Length(this.m_pUmObj);
      }
    }

    public unsafe bool IsEmpty
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        return NativeMethods.mcgeKnotVector_IsEmpty(this.m_pUmObj);
      }
    }

    public unsafe int LogicalLength
    {
      get
      {
        return NativeMethods.mcgeKnotVector_LogicalLength(this.m_pUmObj);
      }
      set
      {
        NativeMethods.mcgeKnotVector_LogicalLength(this.m_pUmObj, value);
      }
    }

    public unsafe int PhysicalLength
    {
      get
      {
        return NativeMethods.mcgeKnotVector_PhysicalLength(this.m_pUmObj);
      }
      set
      {
        NativeMethods.mcgeKnotVector_PhysicalLength(this.m_pUmObj, value);
      }
    }

    public unsafe int GrowLength
    {
      get
      {
        return NativeMethods.mcgeKnotVector_GrowLength(this.m_pUmObj);
      }
      set
      {
        NativeMethods.mcgeKnotVector_GrowLength(this.m_pUmObj, value);
      }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe bool operator ==(GeomKnotVector obj, GeomKnotVector obj2)
    {
      // Reference-equal operands, including two nulls, are equal without a native call. Exactly
      // one null gives false. Otherwise the native routine compares contents.
      if (object.ReferenceEquals(obj, obj2))
      {
        return true;
      }
      if (object.ReferenceEquals(obj, null) || object.ReferenceEquals(obj2, null))
      {
        return false;
      }
      return NativeMethods.mcgeGeKnotVectorIsEqualCPP(obj.m_pUmObj, obj2.m_pUmObj);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool operator !=(GeomKnotVector obj, GeomKnotVector obj2)
    {
      return !(obj == obj2);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public sealed override unsafe bool Equals(object obj)
    {
      // Null, or an object not assignable to GeomKnotVector, gives false. Otherwise the contents
      // are compared natively, which matches == for non-null operands.
      if (obj == null)
      {
        return false;
      }
      if (!typeof(GeomKnotVector).IsAssignableFrom(obj.GetType()))
      {
        return false;
      }
      GeomKnotVector vector = obj as GeomKnotVector;
      if (vector == null)
      {
        return false;
      }
      return NativeMethods.mcgeGeKnotVectorIsEqualCPP(this.m_pUmObj, vector.m_pUmObj);
    }

    /// <summary>
    /// Holds only a managed reference to the owner and an index, so its Dispose members have
    /// nothing to release.
    /// </summary>
    internal class KnotVectorEnumerator : IEnumerator<double>
    {
      internal GeomKnotVector owner;
      internal int position;

      public KnotVectorEnumerator(GeomKnotVector inOwner)
      {
        this.owner = inOwner;
        this.position = -1;
      }

      [HandleProcessCorruptedStateExceptions]
      protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
      {
      }

      public void Dispose()
      {
        this.Dispose(true);
        GC.SuppressFinalize(this);
      }

      private void ReleaseUnmanaged()
      {
      }

      private void Destroy()
      {
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public virtual unsafe bool MoveNext()
      {
        // Length is read on every step, so the bound follows the vector if it changes during
        // enumeration. With Length 3, positions 0, 1 and 2 return true and position 3 returns
        // false.
        this.position++;
        int knInclNo = NativeMethods.mcgeKnotVector_Length(this.owner.m_pUmObj);
        return (this.position < knInclNo);
      }

      public virtual void Reset()
      {
        this.position = -1;
      }

      object IEnumerator.Current
      {
        get
        {
          // Reads through the owner's indexer at the current position, which is -1 before the
          // first MoveNext.
          return this.owner[this.position];
        }
      }

      public virtual double Current
      {
        get
        {
          return this.owner[this.position];
        }
      }
    }
  }
}
