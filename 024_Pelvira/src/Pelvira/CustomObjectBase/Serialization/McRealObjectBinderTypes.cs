using System;

namespace Pelvira.CustomObjectBase.Serialization
{
  internal partial class McRealObjectBinder
  {
    /// <summary>The type of a serialized name: as written, else where it moved out of mapimgd.</summary>
    public override Type BindToType(string assemblyName, string typeName)
    {
      return Type.GetType(typeName + ", " + assemblyName, false, true) ?? ResolveTypeMovedFromMapimgdToMapiBaseTypes(assemblyName, typeName);
    }
  }
}
