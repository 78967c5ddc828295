using System.Collections.Generic;
using Pelvira.Geometry;

namespace Pelvira.AplicationServices
{
  // The view of a document in the host's window. The console host shows no window: its view of
  // each document looks down on the XY plane (a plan view) at one drawing unit a pixel, and
  // showing an object in it moves nothing.
  public partial class NativeView
  {
    /// <summary>The camera of a view: where it looks.</summary>
    public class ViewCamera
    {
      public Point3d Eye { get; internal set; }
      public Point3d Target { get; internal set; }
      public Vector3d UpDir { get; internal set; }

      public Vector3d LookDir
      {
        get { return (Target - Eye).GetNormal(); }
      }
    }

    public ViewCamera Camera
    {
      get { return new ViewCamera { Eye = new Point3d(0, 0, 1), Target = Point3d.Origin, UpDir = Vector3d.YAxis }; }
    }

    /// <summary>The direction in which the camera looks.</summary>
    public Vector3d GetCameraLookDir()
    {
      return Camera.LookDir;
    }

    public void GetCamera(ref Point3d eye, ref Point3d target, ref Vector3d upDir, ref bool isPerspective, ref double scaleOrAngle)
    {
      ViewCamera camera = Camera;
      eye = camera.Eye;
      target = camera.Target;
      upDir = camera.UpDir;
      isPerspective = false;
      scaleOrAngle = 1.0;
    }

    /// <summary>The size of a pixel in drawing units (at a point of the drawing).</summary>
    public double GetPixelSize()
    {
      return 1.0;
    }

    public double GetPixelSize(Point3d point)
    {
      return GetPixelSize();
    }

    /// <summary>Brings an object into the view (at a zoom factor); true when it is in the drawing.</summary>
    public bool MakeObjectVisible(McObjectId id, double zoom = 1.0)
    {
      return id.GetObject() != null;
    }

    /// <summary>Brings objects into the view.</summary>
    public bool MakeObjectsVisible(List<McObjectId> ids)
    {
      return ids.TrueForAll(id => id.GetObject() != null);
    }
  }
}
