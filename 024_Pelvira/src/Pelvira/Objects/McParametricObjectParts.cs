using System.Collections.Generic;

namespace Pelvira.Objects
{
  // What 008 asks of a parametric part beside its parameters: the class of its library element
  // (part kind, type and subtype, common name), the variant of its implementation, the changing
  // of one parameter, its service flags and the objects it owns. The engine's library elements
  // carry no class, so those stay as the object was given them.
  public partial class McParametricObject
  {
    /// <summary>The kind of part of the library element (such as Screw).</summary>
    public string ClassName
    {
      get { return NativeGet("ClassName", ""); }
      set { NativeSet("ClassName", value); }
    }

    public string ClassType
    {
      get { return NativeGet("ClassType", ""); }
      set { NativeSet("ClassType", value); }
    }

    public string ClassSubType
    {
      get { return NativeGet("ClassSubType", ""); }
      set { NativeSet("ClassSubType", value); }
    }

    /// <summary>The name of the part as its standard names it (its name when none is given).</summary>
    public string CommonName
    {
      get { return NativeGet("CommonName", Name); }
      set { NativeSet("CommonName", value); }
    }

    /// <summary>The variant of the part's implementation.</summary>
    public string Implementation
    {
      get { return NativeGet("Implementation", ""); }
    }

    /// <summary>Makes the part of another variant of its implementation and rebuilds it.</summary>
    public bool SetImplementationAndProcess(string implementation)
    {
      NativeSet("Implementation", implementation ?? "");
      DbEntity.AddChangesFlags((uint)Pelvira.DatabaseServices.McDbObject.ObjChangesType.Geom);
      return true;
    }

    /// <summary>Gives a public or protected parameter a new value (rebuilding the part when asked); false when it has no such parameter.</summary>
    public bool Change(ExValue value, bool recalc)
    {
      if (value == null)
        return false;
      ExValue parameter = Public[value.Name] ?? Protected[value.Name];
      if (parameter == null)
        return false;
      parameter.Value = value.Value;
      if (recalc)
        DbEntity.Update();
      return true;
    }

    /// <summary>The host's service flags of the part (0x20000 while it is edited).</summary>
    public uint _ServiceFlags
    {
      get { return NativeGet("ServiceFlags", 0u); }
      set { NativeSet("ServiceFlags", value); }
    }

    /// <summary>The objects that the part owns.</summary>
    public List<McObjectId> ChildrenIDs
    {
      get { return DbEntity.ChildrenIds; }
    }
  }
}
