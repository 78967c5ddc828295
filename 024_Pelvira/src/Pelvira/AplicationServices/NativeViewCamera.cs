using System.Collections.Generic;
using Pelvira.Geometry;

namespace Pelvira.AplicationServices
{
  // The view of a document in the host's window. The console host shows no window: its view of
  // each document shows one drawing unit a pixel, and showing objects in it moves nothing.
  public partial class NativeView
  {
    /// <summary>The camera of the view: where it looks from and to, and how.</summary>
    public CameraData Camera
    {
      get
      {
        CameraData camera = new CameraData();
        GetCamera(ref camera);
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
