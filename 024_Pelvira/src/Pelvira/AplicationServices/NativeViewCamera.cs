using System.Collections.Generic;
using Pelvira.Geometry;

namespace Pelvira.AplicationServices
{
  // The view of a document in the host's window. The console host shows no window: its view of
  // each document shows one drawing unit a pixel, and showing objects in it moves nothing.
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
      get
      {
        ViewCamera camera = new ViewCamera();
        bool perspective = false;
        double scaleOrAngle = 0.0;
        Point3d eye = Point3d.Origin, target = Point3d.Origin;
        Vector3d upDir = Vector3d.YAxis;
        GetCamera(ref eye, ref target, ref upDir, ref perspective, ref scaleOrAngle);
        camera.Eye = eye;
        camera.Target = target;
        camera.UpDir = upDir;
        return camera;
      }
    }

    /// <summary>The direction in which the camera looks.</summary>
    public Vector3d GetCameraLookDir()
    {
      return Camera.LookDir;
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

    /// <summary>Brings objects into the view.</summary>
    public bool MakeObjectsVisible(List<McObjectId> ids)
    {
      return ids.TrueForAll(id => id.GetObject() != null);
    }
  }
}
