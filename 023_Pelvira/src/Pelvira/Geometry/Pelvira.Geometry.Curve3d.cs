/*
 * Wraps a native curve pointer held in the base GeEntity3d and rebuilds concrete curve subtypes
 * from a SerializationInfo by entity id. The shorter IsEqualGeometry overloads all forward to the
 * four-argument one with default values. Constructors that take a pointer reject null. Through a
 * flag checked in a finally block, they dispose the partly built base if anything throws before
 * the pointer is stored.
 */
namespace Pelvira.Geometry
{
  using Pelvira;
  using Pelvira.Geometry;
  using System;
  using System.Runtime.Serialization;
  using System.Runtime.InteropServices;
  using System.Security;
  using System.Runtime.ExceptionServices;

  [Serializable]
  public partial class Curve3d : GeEntity3d, ICloneable
  {
    /// <summary>
    /// The deserialization constructor starts with no native curve and ownership set to kOwnIt. The
    /// flag stays false only if an exception escapes the try, and then the base is disposed.
    /// </summary>
    protected unsafe Curve3d(SerializationInfo info, StreamingContext context) : base(GeEntityDelFlag.kOwnIt)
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

    internal unsafe Curve3d(McGeCurve3d* crv, GeEntityDelFlag atDel) : base(atDel)
    {
      bool flag = false;
      try
      {
        // Null is rejected before it is stored, so a Curve3d built on this path holds a non-null
        // m_pUmObj.
        if (crv == null)
        {
          throw new NullReferenceException("Исключение в конструкторе объекта типа " + base.GetType().ToString());
        }
        this.m_pUmObj = crv;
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

    internal Curve3d(GeEntityDelFlag atDel) : base(atDel)
    {
    }

    internal Curve3d(SerializationInfo info, StreamingContext context, GeEntityId currId) : base(info, context, currId)
    {
    }

    /// <summary>
    /// This is an ordinary internal instance method, not a C# conversion operator. It reinterprets
    /// the base's untyped pointer as a curve pointer.
    /// </summary>
    internal unsafe McGeCurve3d* op_Implicit()
    {
      return (McGeCurve3d*) this.m_pUmObj;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool ReaderFromSerInfo(SerializationInfo info, GeEntityId id, string namePar, out Curve3d resCurve)
    {
      // Missing info or a missing name gives false with resCurve null. If the name is absent from
      // a non-null info, SerializationInfo.GetValue throws instead of returning false.
      if ((info == null) || (namePar == null))
      {
        resCurve = null;
        return false;
      }
      switch (id)
      {
        case GeEntityId.geLine3d:
          resCurve = (Line3d) info.GetValue(namePar, typeof(Line3d));
          break;

        case GeEntityId.geLineSeg3d:
          resCurve = (LineSeg3d) info.GetValue(namePar, typeof(LineSeg3d));
          break;

        case GeEntityId.geCircArc3d:
          resCurve = (CircArc3d) info.GetValue(namePar, typeof(CircArc3d));
          break;

        case GeEntityId.geEllipArc3d:
          resCurve = (EllipArc3d) info.GetValue(namePar, typeof(EllipArc3d));
          break;

        case GeEntityId.geNurbCurve3d:
          resCurve = (NurbCurve3d) info.GetValue(namePar, typeof(NurbCurve3d));
          break;

        // The id geMcPolyline maps to Polyline3d. Any id outside these six cases falls to default
        // and returns false with resCurve null.
        case GeEntityId.geMcPolyline:
          resCurve = (Polyline3d) info.GetValue(namePar, typeof(Polyline3d));
          break;

        default:
          resCurve = null;
          return false;
      }
      return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsEqualGeometry(Curve3d OtherCurve, Tolerance tol, [MarshalAs(UnmanagedType.U1)] bool bCheckReversedCase)
    {
      // Each short overload passes -1 as the fourth argument, and bCheckReversedCase is false when
      // the caller does not give it.
      return this.IsEqualGeometry(OtherCurve, tol, bCheckReversedCase, -1);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsEqualGeometry(Curve3d OtherCurve, Tolerance tol)
    {
      return this.IsEqualGeometry(OtherCurve, tol, false, -1);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsEqualGeometry(Curve3d OtherCurve)
    {
      // With no tolerance given, Tolerance.Global is used.
      Tolerance g_GeTol = Tolerance.Global;
      return this.IsEqualGeometry(OtherCurve, g_GeTol, false, -1);
    }

    public bool Closed
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get { return IsClosed(); }
    }
  }
}
