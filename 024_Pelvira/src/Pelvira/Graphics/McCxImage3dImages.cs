using System.Collections.Generic;
using Pelvira.Geometry;

namespace Pelvira.Graphics
{
  // The 3D images that an image holds besides its picture (a body's preview, a view cube's faces),
  // moved with it and given as geometry.
  public unsafe partial class McCxImage
  {
    private List<Image3d> m_3dImages = new List<Image3d>();

    /// <summary>Adds 3D images; false when there is none to add.</summary>
    public bool Add3dImages(IEnumerable<Image3d> images)
    {
      if (images == null)
        return false;
      int count = m_3dImages.Count;
      foreach (Image3d image in images)
        if (image != null)
          m_3dImages.Add(image);
      return m_3dImages.Count > count;
    }

    public List<Image3d> Get3dImages()
    {
      return new List<Image3d>(m_3dImages);
    }

    public void Transform(Matrix3d tfm)
    {
      foreach (Image3d image in m_3dImages)
        image.TransformBy(tfm);
    }

    /// <summary>The geometry of the 3D images (a mesh of the faces of each); false when there is none.</summary>
    public bool ToGeomEntArray(out List<EntityGeometry> geometry)
    {
      geometry = m_3dImages.ConvertAll(image => new EntityGeometry(image));
      return geometry.Count > 0;
    }
  }
}
