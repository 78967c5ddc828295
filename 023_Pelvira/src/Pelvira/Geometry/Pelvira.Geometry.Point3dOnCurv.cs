/*
 * Wraps a native point entity in the base's untyped pointer, using the same null check and
 * dispose-on-failure construction as the other entity wrappers. op_Implicit hands the pointer back
 * typed.
 */
namespace Pelvira.Geometry
{
  using Pelvira;
  using Pelvira.Geometry;
  using System;
  using System.Runtime.Serialization;
  using System.Security;
  using System.Runtime.ExceptionServices;

  [Serializable]
  public class Point3dOnCurvEnt : GeEntity3d, ICloneable
  {
    protected unsafe Point3dOnCurvEnt(SerializationInfo info, StreamingContext context) : base(GeEntityDelFlag.kOwnIt)
    {
      bool flag = false;
      try
      {
        this.m_pUmObj = null;
        flag = true;
      }
      finally
      {
        if (!flag)
        {
          base.Dispose(true);
        }
      }
    }

    /// <summary>
    /// The base constructor called here leaves m_pUmObj null. This body then rejects a null pointer
    /// and stores the given one.
    /// </summary>
    internal unsafe Point3dOnCurvEnt(McGePointEnt3d* pOutObj, GeEntityDelFlag atDel) : base(atDel)
    {
      bool flag = false;
      try
      {
        if (pOutObj == null)
        {
          throw new NullReferenceException("Исключение в конструкторе объекта типа " + base.GetType().ToString());
        }
        this.m_pUmObj = pOutObj;
        flag = true;
      }
      finally
      {
        if (!flag)
        {
          base.Dispose(true);
        }
      }
    }

    internal Point3dOnCurvEnt(GeEntityDelFlag atDel) : base(atDel)
    {
    }

    internal unsafe McGePointEnt3d* op_Implicit()
    {
      return (McGePointEnt3d*) this.m_pUmObj;
    }
  }
}
