/*
 * Builds an entity geometry from a 3D image by turning its face points, normals and face indices
 * into a shell mesh. The image is then recorded against the new geometry in a weak table, so
 * Image3D can return it later. Geometries made any other way have no entry and report null.
 */
using System.Runtime.CompilerServices;
using Pelvira.Graphics;

namespace Pelvira.Geometry
{
  // The geometry of a 3D image: a mesh of the image's face triangles, which keeps the image.
  public partial class EntityGeometry
  {
    /// <summary>
    /// The table's keys are weak, so an entry goes away together with its geometry.
    /// </summary>
    private static readonly ConditionalWeakTable<EntityGeometry, Image3d> images = new ConditionalWeakTable<EntityGeometry, Image3d>();

    public EntityGeometry(Image3d image)
      : this(MeshOf(image))
    {
      images.Add(this, image);
    }

    /// <summary>The 3D image the geometry was made of, or null.</summary>
    public Image3d Image3D
    {
      get
      {
        Image3d image;
        return images.TryGetValue(this, out image) ? image : null;
      }
    }

    private static Mesh MeshOf(Image3d image)
    {
      Mesh mesh = new Mesh();
      // A null or faceless image gives an empty mesh.
      if (image == null || !image.HasFacets)
        return mesh;
      // The point count is one past the largest face index: indices 0, 2 and 5 give 6 points.
      int count = 0;
      for (int i = 0; i < image.NumFaceIndices; i++)
        count = System.Math.Max(count, image.GetFacePointIndex(i) + 1);
      Point3d[] points = new Point3d[count];
      Vector3d[] normals = new Vector3d[count];
      for (int i = 0; i < count; i++)
      {
        points[i] = image.GetFacePoint(i);
        // Points beyond the normals list get the Z axis as their normal.
        normals[i] = i < image.FaceNormals.Count ? image.FaceNormals[i] : Vector3d.ZAxis;
      }
      int[] indices = new int[image.NumFaceIndices];
      for (int i = 0; i < indices.Length; i++)
        indices[i] = image.GetFacePointIndex(i);
      mesh.InitAsShell(points, normals, indices);
      return mesh;
    }
  }
}
