using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Runtime.ConstrainedExecution;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

using Pelvira.Geometry;
using Pelvira.DatabaseServices;

namespace Pelvira.Mc3D
{
  /// <summary>
  /// <para>The pattern define a 2D planar object defined by a base plane, an outline, 
  /// internal material holes, and a list of objects lying inside
  /// the pattern such as holes, relief, symbols or literals.</para>
  /// <para>The outline and the objects of the pattern must lie
  /// onto the base plane of the pattern.</para>
  /// </summary>  
  public partial class PlanarSketch : HistoryItem
  {
    [NonSerialized]
    internal unsafe IMcPlanarSketch* m_pClass;

    /// <summary>
    /// Caches the native interface on first call; the temporary handle is disposed immediately
    /// after its pointer is copied.
    /// </summary>
    internal unsafe IMcPlanarSketch* GetImpObj()
    {
      PlanarSketchHandle handle;
      PlanarSketchHandle handleToDispose = null;
      if (m_pClass == null)
      {
        handle = new PlanarSketchHandle((IUnknown*)GetIntPtr());
        bool copied = false;
        try
        {
          handleToDispose = handle;
          m_pClass = (IMcPlanarSketch*)handle;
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
      m_pClass = null;
      base.mcs_reset(bCallFromDispose);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool SetPlane(Plane3d newBasePlane)
    {
      // The sketch edges are always recomputed by this overload.
      return SetPlane(newBasePlane, bRecomputeSketchEdges: true);
    }

    /// <summary>
    /// Returns a transformation matrix from World to the Sketch system coordinates
    /// </summary>
    public Matrix3d GetWorldToSketchTransform()
    {
      // This overload never caches the computed matrix.
      return GetWorldToSketchTransform(bCacheResult: false);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool ExitEditMode()
    {
      // Objects are healed when leaving edit mode.
      return ExitEditMode(bHealObjects: true);
    }

    public List<McObjectId> GetContainingObjects()
    {
      // Requests all contained objects with the history flag bNoHistory set.
      return GetContainingObjects(bNoHistory: true, bAll: true);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool AddObject(McObjectId id)
    {
      // Existing entries are replaced by default.
      return AddObject(id, bReplace: true);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool AddObjects(IEnumerable<McObjectId> ids)
    {
      return AddObjects(ids, bReplace: true);
    }

    public ProjectionSketchEnt ProjectObject(McGeomParam objectExRef)
    {
      return ProjectObject(objectExRef, bAll: true);
    }

    /// <summary>
    /// Project object from outside respectable to sketch
    /// </summary>
    public ProjectionSketchEnt ProjectObject(McObjectId idObject)
    {
      return ProjectObject(idObject, bAll: true);
    }
  }
}
