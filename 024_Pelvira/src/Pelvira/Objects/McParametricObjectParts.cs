using System.Collections.Generic;

namespace Pelvira.Objects
{
  // What 008 asks of a parametric part beside its parameters: the class of its library element
  // (part kind, type and subtype, common name), its service flags and the objects it owns. The
  // engine's library elements carry no class, so those stay as the object was given them.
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
