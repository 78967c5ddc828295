/*
 * Exposes a native mcsExValueArray, fetched through getArr, as an indexable collection of ExValue
 * wrappers. Every read, write, count and add goes straight to the native array, with nothing
 * cached on the managed side, so Count follows changes made elsewhere. The owning parametric
 * object and a public/protected flag are stored at construction.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Pelvira.Geometry;

namespace Pelvira.Objects
{
  #region class ExValueCollection

  public partial class ExValueCollection : Renlelia.Types.Generics.CustomArrayWithSeter<ExValue>
  {
    internal McParametricObject m_obj;
    internal bool m_public;

    /// <summary>
    /// Valid indexes are 0 to Count-1, so with three values both 3 and -1 throw. The wrapper gets
    /// false as its second argument, unlike ToList, which passes true.
    /// </summary>
    protected override unsafe ExValue getValue(int index)
    {
      mcsExValueArray *arr = getArr();
      if(index < (int)arr->GetSize() && index >= 0)
      {
        return new ExValue(arr->GetAt(index), false);
      }
      else
      {
        throw new ArgumentOutOfRangeException("index", "index must be less than Count");
      }
    }

    /// <summary>
    /// Copies val's native value into the existing element through Assign instead of replacing the
    /// slot. A read-only collection throws before the array is touched.
    /// </summary>
    protected override unsafe void setValue(int index, ExValue val)
    {
      if (IsReadOnly)
      {
        throw new System.AccessViolationException();
      }      

      mcsExValueArray* arr = getArr();
      if(index < (int)arr->GetSize() && index >= 0)
      {
        exValue * test = arr->GetAt(index);
        test->Assign(val.GetImpl());
      }
      else
      {
        throw new ArgumentOutOfRangeException("index", "index must be less than Count");
      }
    }
    
    public ExValue this[string x]
    {
      get { return getValue(x); }
    }
    
    public override unsafe int Count
    {
      get
      {
        return (int)getArr()->GetSize();
      }
    }

    public unsafe void Add(ExValue val)
    {
      getArr()->Add(val.GetImpl());
    }

    public unsafe List<ExValue> ToList()
    {
      mcsExValueArray * array = getArr();
      List<ExValue> retVal = new List<ExValue>((int)array->GetSize());
      // GetSize is read again on each pass, so the loop uses the native size at that moment.
      for (int i = 0; i < (int)array->GetSize(); i++)
      {
        retVal.Add(new ExValue(array->GetAt(i), true));
      }
      return retVal;
    }

    internal ExValueCollection(McParametricObject obj, bool isPublic)
    {
      m_obj = obj;
      m_public = isPublic;
    }
  }
  
  #endregion class ExValueCollection
}
