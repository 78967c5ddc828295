using System;
using System.Collections.Generic;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Mc3D;

namespace Pelvira.Objects
{
  // The members of McParametricObject, ExValueCollection and ExValue that their callers use (004's
  // library tests, 008's parts) and that no file holds: a parametric object made from a library
  // element, placed by its origin and direction, with its view and its public and protected
  // parameters (held by the engine as native arrays of values, Pelvira.Engine.StdParts).
  public partial class McParametricObject
  {
    /// <summary>The class id of parametric objects.</summary>
    public static readonly Guid TypeID = new Guid("2F6B8C1E-4D0A-4E5B-8F3C-7A1D9E2B6C40");

    /// <summary>A new parametric object: not yet in a document nor made from a library element.</summary>
    public unsafe McParametricObject() : this((IMcStdPart*)null)
    {
    }

    public override Guid ClassID
    {
      get { return TypeID; }
    }

    /// <summary>The parametric object of a native entity (the one the engine keeps for it), or null.</summary>
    internal static new unsafe McObject CastFrom(IntPtr native)
    {
      return McEntity.CastFrom(native) as McParametricObject;
    }

    /// <summary>Makes the object from an element of the data service; false if there is no such element.</summary>
    public bool Initialize(long elementId)
    {
      Pelvira.Engine.DataElement element = Pelvira.Engine.DataService.FindElement(elementId);
      if (element == null)
        return false;
      NativeSet("ElementID", elementId);
      if (string.IsNullOrEmpty(Name))
        Name = element.Name;
      return true;
    }

    /// <summary>The library element the object was made from (0 for none).</summary>
    public long ElementID
    {
      get { return NativeGet("ElementID", 0L); }
    }

    public string Name
    {
      get { return NativeGet("Name", ""); }
      set { NativeSet("Name", value); }
    }

    /// <summary>The insertion point.</summary>
    public Point3d Origin
    {
      get { return NativeGet("Origin", Point3d.Origin); }
      set { NativeSet("Origin", value); }
    }

    /// <summary>The direction of the object's X axis.</summary>
    public Vector3d Direction
    {
      get { return NativeGet("Direction", Vector3d.XAxis); }
      set { NativeSet("Direction", value); }
    }

    /// <summary>The view the object is shown in, in the XY plane.</summary>
    public ViewType ViewInXY
    {
      get { return NativeGet("ViewInXY", ViewType.Front); }
      set { NativeSet("ViewInXY", value); }
    }

    /// <summary>The view that is shown: the view flags of ViewInXY.</summary>
    public ViewType RealView
    {
      get { return ViewInXY & ViewType.ViewTypeFilter; }
      set { ViewInXY = (ViewInXY & ~ViewType.ViewTypeFilter) | (value & ViewType.ViewTypeFilter); }
    }

    /// <summary>Whether ViewInXY holds the flags of a simple view (VidType.Simple).</summary>
    public bool SimpleView
    {
      get { return ((int)ViewInXY & (int)VidType.Simple) == (int)VidType.Simple; }
      set { SetVidFlags(VidType.Simple, value); }
    }

    /// <summary>Whether ViewInXY holds the flags of a view with dimensions (VidType.Dimension).</summary>
    public bool DimensionView
    {
      get { return ((int)ViewInXY & (int)VidType.Dimension) == (int)VidType.Dimension; }
      set { SetVidFlags(VidType.Dimension, value); }
    }

    private void SetVidFlags(VidType flags, bool on)
    {
      ViewInXY = on ? (ViewType)((int)ViewInXY | (int)flags) : (ViewType)((int)ViewInXY & ~(int)flags);
    }

    /// <summary>
    /// Calls a method of the object's library element with its arguments; false when the element
    /// has none of that name (the library elements of the engine stand-in have no methods).
    /// </summary>
    public bool CallMethod(string methodName, List<ExValue> args)
    {
      return false;
    }

    /// <summary>The implementation (the variant of the library element) the object is made in.</summary>
    public string Implementation
    {
      get { return NativeGet("Implementation", ""); }
    }

    /// <summary>The implementation's name as shown (the engine stand-in has no translations of it).</summary>
    public string LocalizedImplementation
    {
      get { return Implementation; }
    }

    /// <summary>Makes the object in another implementation and rebuilds it.</summary>
    public bool SetImplementationAndProcess(string implementation)
    {
      NativeSet("Implementation", implementation);
      InvalidateView();
      return true;
    }

    /// <summary>Whether the object is shown in section.</summary>
    public bool SectionView
    {
      get { return NativeGet("SectionView", false); }
      set { NativeSet("SectionView", value); }
    }

    /// <summary>Sets a public parameter (added when the object has none of its name); with process, the object is rebuilt.</summary>
    public bool Change(ExValue value, bool process)
    {
      Public.GetOrCreate(value.Name).Value = value.Value;
      if (process)
        InvalidateView();
      return true;
    }

    /// <summary>Rebuilds the object's view (once it is in a document).</summary>
    public void InvalidateView()
    {
      if (!ID.IsNull)
        DbEntity.Update();
    }

    /// <summary>Places the object at its origin in the active document (the console host has no placing windows).</summary>
    public override hresult PlaceObject(PlaceFlags lInsertType)
    {
      return DbEntity.AddToCurrentDocument() ? hresult.s_Ok : hresult.e_Fail;
    }

    /// <summary>The solid body of the object (an empty one: the engine's library elements have no 3D model).</summary>
    public SolidBody GetSolidBody()
    {
      if (m__pCachedSolidBody == null)
        m__pCachedSolidBody = new SolidBody();
      return m__pCachedSolidBody;
    }
  }

  public partial class ExValueCollection
  {
    private unsafe mcsExValueArray* getArr()
    {
      return Pelvira.Engine.StdParts.Parameters(m_obj.GetImpObj(), m_public);
    }

    /// <summary>The parameter of a name, or null when there is none.</summary>
    private unsafe ExValue getValue(string name)
    {
      mcsExValueArray* arr = getArr();
      for (int i = 0; i < (int)arr->GetSize(); i++)
      {
        if (mcsStringW.GetString(&arr->GetAt(i)->Name) == name)
          return new ExValue(arr->GetAt(i), false);
      }
      return null;
    }

    /// <summary>The parameter of a name, or an undefined value when there is none.</summary>
    public ExValue GetOrDefault(string name)
    {
      return getValue(name) ?? new ExValue(name, null);
    }

    /// <summary>The parameter of a name, added (undefined) when there is none.</summary>
    public ExValue GetOrCreate(string name)
    {
      ExValue value = getValue(name);
      if (value == null)
      {
        Add(new ExValue(name, null));
        value = getValue(name);
      }
      return value;
    }
  }
}

namespace Pelvira
{
  public partial class ExValue
  {
    /// <summary>A parameter of a name and value (a number, a string, a point or a vector; null leaves it undefined).</summary>
    public unsafe ExValue(string name, object value)
      : this()
    {
      autoDel = true;
      pExValue->Name.Set(name);
      if (value != null)
        ParserVl.Value = value;
    }

    internal unsafe exValue* GetImpl()
    {
      return pExValue;
    }

    public string Name
    {
      get { return StrParName; }
    }

    /// <summary>The value: a double, a string, a Point3d or a Vector3d; null when undefined.</summary>
    public object Value
    {
      get { return ParserVl.Value; }
      set { ParserVl.Value = value; }
    }

    public bool IsUndefined
    {
      get { return Value == null; }
    }

    /// <summary>The kind of the value (a number, a string, a point ...).</summary>
    public Pelvira.Services.ValTps ValueType
    {
      get { return ParserVl.TypeValue; }
    }

    /// <summary>The value as a number.</summary>
    public double AsNumber
    {
      get { return ParserVl.Num; }
      set { Value = value; }
    }

    /// <summary>The value as a string.</summary>
    public string AsString
    {
      get { return ParserVl.Str; }
      set { Value = value; }
    }
  }
}
