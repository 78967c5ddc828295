using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

// What 008's other files call of the core and no file held: a number read from typed text, the
// kind of change an object is opened for, a mark of classes read from objects' data, a 3D
// parametric part, a browse dialog of elements set up by its options.
namespace Pelvira
{
  public static partial class Util
  {
    /// <summary>Reads a number from text as ToDoubleEx(str, curVal) does (a point or a comma as the decimal separator); false when it holds none.</summary>
    public static bool ToDoubleEx(string str, out double val)
    {
      return double.TryParse(str, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out val)
        || double.TryParse(str, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out val)
        || double.TryParse(str, NumberStyles.Float, CultInfo, out val);
    }
  }
}

namespace Pelvira.Constants
{
  /// <summary>The kinds of change an object is opened for (McCustomBase.TryModify's mask of McDbObject.ObjChangesType).</summary>
  public static class ObjectModificationRights
  {
    /// <summary>Every change of the object's own data (the host's system flags aside, which the engine stand-in does not keep).</summary>
    public const uint NonSystemChanges = uint.MaxValue;
  }
}

namespace Pelvira.Runtime
{
  /// <summary>Marks a class whose objects the host may create when it reads objects' data (McSerializationInfo) by the class's name.</summary>
  [AttributeUsage(AttributeTargets.Class, Inherited = false)]
  public sealed class McDeserializationClassAttribute : Attribute
  {
  }
}

namespace Pelvira.Objects
{
  public partial class McParametricObject
  {
    /// <summary>A new parametric object, made in 3D (with a solid body) or flat.</summary>
    public McParametricObject(bool b3d) : this()
    {
      NativeSet("Is3d", b3d);
    }
  }
}

namespace Pelvira.DataServices
{
  public partial class Connection
  {
    /// <summary>The browse dialog of elements, set up by its options (its filter).</summary>
    public ICollection<Element> ShowElementBrowseDialog(DialogOptions options, IWin32Window sender)
    {
      return ShowElementBrowseDialog(options.ElementsFlter, sender);
    }
  }
}

namespace Pelvira.DatabaseServices
{
  /// <summary>How a jig asks for an entity (InputJig.GetEntity): what may be picked and how it is shown.</summary>
  [Flags]
  public enum InputJigOption : uint
  {
    None = 0,
    /// <summary>A whole object.</summary>
    Object = 0x1,
    /// <summary>Parts hidden by others too.</summary>
    Hidden = 0x2,
    /// <summary>The entity under the pointer highlighted.</summary>
    Highlight = 0x4,
    /// <summary>Any point, on an entity or not.</summary>
    Anything = 0x8,
    /// <summary>Faces, edges and vertices of 3D objects.</summary>
    Allow3D = 0x10,
    /// <summary>The jig's own graphics drawn in the world (not the view).</summary>
    WorldDraw = 0x20,
    /// <summary>The point taken in the plane of the 3D system.</summary>
    From3dSysPlane = 0x40,
    /// <summary>Measured from the jig's base entity.</summary>
    UseBaseEnt = 0x80,
    /// <summary>No snap marker at the pointer.</summary>
    NoSnPointer = 0x100,
    /// <summary>A list of entities accepted as the answer.</summary>
    AcceptList = 0x200,
  }
}
