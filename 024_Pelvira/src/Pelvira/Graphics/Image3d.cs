using System.Collections.Generic;
using System.Drawing;
using Pelvira.Geometry;

namespace Pelvira.Graphics
{
  /// <summary>
  /// A 3D image: the triangles of its faces (points, normals and the indices of each triangle's
  /// three points), the strokes of its edges (polylines), their colours and the geometry that the
  /// image stands for (a face's plane, say).
  /// </summary>
  public class Image3d
  {
    private List<Point3d> m_facePoints = new List<Point3d>();
    private List<Vector3d> m_faceNormals = new List<Vector3d>();
    private List<int> m_faceIndices = new List<int>();
    private readonly List<Point3d[]> m_strokes = new List<Point3d[]>();

    public Color FacesSimpleColor { get; set; } = Color.LightGray;

    public Color EdgesColor { get; set; } = Color.Black;

    /// <summary>The geometry that the image stands for, or null.</summary>
    public EntityGeometry ContainingGeometry { get; set; }

    public bool HasFacets
    {
      get { return m_faceIndices.Count >= 3; }
    }

    public bool HasStrokes
    {
      get { return m_strokes.Count > 0; }
    }

    public int NumFaceIndices
    {
      get { return m_faceIndices.Count; }
    }

    public int GetFacePointIndex(int index)
    {
      return m_faceIndices[index];
    }

    public Point3d GetFacePoint(int index)
    {
      return m_facePoints[index];
    }

    /// <summary>The points of the faces, a normal for each (none: the normal of each triangle), three indices a triangle.</summary>
    public void SetFacesPoints(IList<Point3d> points, IList<Vector3d> normals, IList<int> indices)
    {
      m_facePoints = new List<Point3d>(points);
      m_faceIndices = new List<int>(indices);
      m_faceNormals = normals != null ? new List<Vector3d>(normals) : TriangleNormals();
    }

    /// <summary>The strokes of the edges: the points, split into polylines of the given numbers of points.</summary>
    public void SetEdgesPoints(IList<Point3d> points, IList<int> counts)
    {
      m_strokes.Clear();
      int first = 0;
      foreach (int count in counts)
      {
        int n = System.Math.Min(count, points.Count - first);
        Point3d[] stroke = new Point3d[n];
        for (int i = 0; i < n; i++)
          stroke[i] = points[first + i];
        m_strokes.Add(stroke);
        first += n;
      }
    }

    public IList<Vector3d> FaceNormals
    {
      get { return m_faceNormals; }
    }

    public void TransformBy(Matrix3d tfm)
    {
      m_facePoints = m_facePoints.ConvertAll(p => p.TransformBy(tfm));
      m_faceNormals = m_faceNormals.ConvertAll(v => v.TransformBy(tfm));
      for (int s = 0; s < m_strokes.Count; s++)
        for (int i = 0; i < m_strokes[s].Length; i++)
          m_strokes[s][i] = m_strokes[s][i].TransformBy(tfm);
      if (ContainingGeometry != null)
        ContainingGeometry.TransformBy(tfm);
    }

    /// <summary>The image of a box: its six faces in twelve triangles and its twelve edges.</summary>
    public static Image3d OfBox(Point3d min, Point3d max)
    {
      Point3d[] c = new Point3d[8];
      for (int i = 0; i < 8; i++)
        c[i] = new Point3d((i & 1) != 0 ? max.X : min.X, (i & 2) != 0 ? max.Y : min.Y, (i & 4) != 0 ? max.Z : min.Z);
      Image3d image = new Image3d();
      image.SetFacesPoints(c, null, new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 });
      int[] edges = { 0, 1, 1, 3, 3, 2, 2, 0, 4, 5, 5, 7, 7, 6, 6, 4, 0, 4, 1, 5, 2, 6, 3, 7 };
      List<Point3d> points = new List<Point3d>();
      foreach (int e in edges)
        points.Add(c[e]);
      image.SetEdgesPoints(points, new[] { 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2 });
      return image;
    }

    /// <summary>A normal for each point from the triangles it belongs to (the last one's).</summary>
    private List<Vector3d> TriangleNormals()
    {
      List<Vector3d> normals = m_facePoints.ConvertAll(p => Vector3d.ZAxis);
      for (int i = 0; i + 2 < m_faceIndices.Count; i += 3)
      {
        Point3d a = m_facePoints[m_faceIndices[i]], b = m_facePoints[m_faceIndices[i + 1]], c = m_facePoints[m_faceIndices[i + 2]];
        Vector3d n = (b - a).CrossProduct(c - a);
        if (n.Length == 0)
          continue;
        n = n.GetNormal();
        normals[m_faceIndices[i]] = normals[m_faceIndices[i + 1]] = normals[m_faceIndices[i + 2]] = n;
      }
      return normals;
    }
  }
}
