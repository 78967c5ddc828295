using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Runtime.ConstrainedExecution;
using System.ComponentModel;
using System.Windows;

using Pelvira.Geometry;
using Pelvira.DatabaseServices;

namespace Pelvira.Mc3D
{
  /// <summary>
  /// Plane coordinate system
  /// </summary>
  public partial class WorkPlane : CoordSysObject
  {
    [NonSerialized]
    internal unsafe IMc3dWorkPlane* m_pClass;

    /// <summary>
    /// Caches the native interface on first call; the temporary handle is disposed immediately
    /// after its pointer is copied.
    /// </summary>
    internal unsafe IMc3dWorkPlane* GetImpObj()
    {
      WorkPlaneHandle handle;
      WorkPlaneHandle handleToDispose = null;
      if (m_pClass == null)
      {
        handle = new WorkPlaneHandle((IUnknown*)GetIntPtr());
        bool copied = false;
        try
        {
          handleToDispose = handle;
          m_pClass = (IMc3dWorkPlane*)handle;
          copied = true;
        }
        finally
        {
          if (!copied)
          {
            ((IDisposable)handleToDispose).Dispose();
          }
        }
        ((IDisposable)handle).Dispose();
      }
      return m_pClass;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public override unsafe void mcs_reset([MarshalAs(UnmanagedType.U1)] bool bCallFromDispose)
    {
      // This class's cached pointer is cleared before the base classes clear theirs.
      m_pClass = null;
      base.mcs_reset(bCallFromDispose);
    }

    /// <summary>
    /// PlanarRectangularArea definition class
    /// </summary>
    public class PlanarRectangularArea
    {
      private Plane3d _plane;

      private double _originX;

      private double _originY;

      private double _width;

      private double _height;

      /// <summary>
      /// The plane of the area
      /// </summary>
      public Plane3d Plane
      {
        get
        {
          return _plane;
        }
      }

      /// <summary>
      /// The top left corner
      /// </summary>
      public Point3d TopLeft
      {
        get
        {
          // Corner points are built in the plane's 2D coordinates with Z always 0; they are not
          // transformed into world space.
          return new Point3d(_originX, _height + _originY, 0.0);
        }
      }

      /// <summary>
      /// The top right corner
      /// </summary>
      public Point3d TopRight
      {
        get
        {
          return new Point3d(_width + _originX, _height + _originY, 0.0);
        }
      }

      /// <summary>
      /// The bottom right corner
      /// </summary>
      public Point3d BottomRight
      {
        get
        {
          return new Point3d(_width + _originX, _originY, 0.0);
        }
      }

      /// <summary>
      /// The bottom left corner
      /// </summary>
      public Point3d BottomLeft
      {
        get
        {
          return new Point3d(_originX, _originY, 0.0);
        }
      }

      /// <summary>
      /// Rectangular area width
      /// </summary>
      public double Width
      {
        get
        {
          return _width;
        }
      }

      /// <summary>
      /// Rectangular area height
      /// </summary>
      public double Height
      {
        get
        {
          return _height;
        }
      }

      /// <summary>
      /// Constructs an instance of the PlanarRectangularArea class.
      /// </summary>
      /// <param name="plane">The plane of the area.</param>
      /// <param name="firstCorner">First corner of the are on the plane.</param>
      /// <param name="secondCorner">Second corner of the area on the plane. Can be any corner, different from the first one.</param>
      public PlanarRectangularArea(Plane3d plane, Point3d firstCorner, Point3d secondCorner)
      {
        _plane = plane;
        // Any two opposite corners normalize to the same area: (5,1) and (2,4) give origin (2,1),
        // width 3 and height3. Equal corners give a zero-size area.
        _originX = System.Math.Min(firstCorner.X, secondCorner.X);
        _originY = System.Math.Min(firstCorner.Y, secondCorner.Y);
        _width = System.Math.Abs(firstCorner.X - secondCorner.X);
        _height = System.Math.Abs(firstCorner.Y - secondCorner.Y);
      }
    }
  }
}
