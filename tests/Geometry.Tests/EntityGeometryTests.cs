/*
 * Checks shapes held by EntityGeometry after the shared Move transform, by comparing each with the
 * same shape built directly where it should land, and checks that each survives a write and read
 * through an McStream (StreamedCopy). Rect and NewHatch build the closed outlines and
 * single-contour hatches those comparisons need, and Tol is the tolerance every comparison uses.
 * Other cases cover whether a holder keeps its own copy of a path, the edge and face data of a
 * grid mesh, shell meshes, the entity kind of TextGeom, and out-of-range mesh edges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.Geometry;
using Xunit;

namespace Geometry.Tests
{
	public class EntityGeometryTests
	{
		/// <summary>
		/// A very tight tolerance, so the worked coordinates in these tests have to match almost
		/// exactly.
		/// </summary>
		private static readonly Tolerance Tol = new Tolerance(1e-9);
		/// <summary>
		/// As the assertions below show, a point is rotated first and then moved. For example,
		/// (1,0,0) turns to (0,1,0) and then shifts to (10,1,0); (5,0,0) ends at (10,5,0).
		/// </summary>
		private static readonly Matrix3d Move = Matrix3d.Displacement(new Vector3d(10, 0, 0)).PostMultiplyBy(Matrix3d.Rotation(Math.PI / 2, Vector3d.ZAxis, Point3d.Origin));

		/// <summary>
		/// Each corner is passed once, and SetClosed(true) joins the last corner back to the first.
		/// </summary>
		private static Polyline3d Rect(params Point3d[] corners)
		{
			Polyline3d p = new Polyline3d(corners);
			p.SetClosed(true);
			return p;
		}

		/// <summary>
		/// Spacing and PatternScale are fixed, so two hatches built here differ only in their
		/// contour and angle; PatternScale 2 is checked again after streaming.
		/// </summary>
		private static Hatch NewHatch(Polyline3d contour, double angle)
		{
			Hatch h = new Hatch { Angle = angle, Spacing = 1, PatternScale = 2 };
			h.Contours = new List<Polyline3d> { contour };
			return h;
		}

		/// <summary>
		/// Both write and read must return s_Ok. The bytes go through ToByteArray and
		/// FromByteArray, so the copy is read from a separate stream.
		/// </summary>
		private static EntityGeometry StreamedCopy(EntityGeometry g)
		{
			McStream s = new McStream();
			Assert.Equal(hresult.s_Ok, g.write(s));
			EntityGeometry copy = new EntityGeometry();
			Assert.Equal(hresult.s_Ok, copy.read(McStream.FromByteArray(s.ToByteArray())));
			return copy;
		}

		[Fact]
		public void CurveAndHatchTransformCompareAndStream()
		{
			// The centre is (1,0,0), the radius 2 and the sweep 0 to π/2 from the X axis, so the
			// arc starts at (3,0,0).
			EntityGeometry arc = new EntityGeometry(new CircArc3d(new Point3d(1, 0, 0), Vector3d.ZAxis, Vector3d.XAxis, 2, 0, Math.PI / 2)) { Color = System.Drawing.Color.Red, Weight = 15 };
			// The clone is taken before the transform; the IsEqualTo check below fails only if the
			// clone did not move with the arc.
			EntityGeometry before = (EntityGeometry)arc.Clone();
			Assert.True(arc.TransformBy(Move));
			// the arc moved is the arc built where it went; the clone kept its own copy
			EntityGeometry expected = new EntityGeometry(new CircArc3d(new Point3d(10, 1, 0), Vector3d.ZAxis, Vector3d.YAxis, 2, 0, Math.PI / 2)) { Color = System.Drawing.Color.Red, Weight = 15 };
			Assert.True(arc.IsEqualTo(expected, Tol));
			Assert.False(arc.IsEqualTo(before, Tol));
			Assert.Equal(EntityGeomType.kCircArc, arc.GeometryType);
			// The start (3,0,0) rotates to (0,3,0) and then moves to (10,3,0).
			Assert.True(arc.AsCurve().StartPoint.IsEqualTo(new Point3d(10, 3, 0), Tol));
			// properties count unless only the geometry is compared
			expected.Weight = 30;
			Assert.False(arc.IsEqualTo(expected, Tol));
			Assert.True(arc.IsEqualTo(expected, Tol, true));
			Assert.True(StreamedCopy(arc).IsEqualTo(arc, Tol));
			// Each StreamedCopy call does a new write and read, so this checks the Weight that was
			// written, not the live object.
			Assert.Equal(15, StreamedCopy(arc).Weight);

			// A 4-by-2 rectangle from the origin, hatched at angle 0.
			EntityGeometry hatch = new EntityGeometry(NewHatch(Rect(new Point3d(0, 0, 0), new Point3d(4, 0, 0), new Point3d(4, 2, 0), new Point3d(0, 2, 0)), 0));
			hatch.TransformBy(Move);
			// The corners map in order: (0,0) to (10,0), (4,0) to (10,4), (4,2) to (8,4) and (0,2)
			// to (8,0). The quarter turn is also added to the hatch angle.
			Hatch moved = NewHatch(Rect(new Point3d(10, 0, 0), new Point3d(10, 4, 0), new Point3d(8, 4, 0), new Point3d(8, 0, 0)), Math.PI / 2);
			Assert.True(hatch.IsEqualTo(new EntityGeometry(moved), Tol));
			Assert.True(hatch.HatchGeom.Contours[0].IsEqualTo(moved.Contours[0], Tol));
			Assert.True(StreamedCopy(hatch).IsEqualTo(hatch, Tol));
			Assert.Equal(2.0, StreamedCopy(hatch).HatchGeom.PatternScale);
			// The moved rectangle spans x 8 to 10 and y 0 to 4. Its box has base point (8,0,0),
			// and Direction2 covers the full height of 4.
			Assert.True(hatch.OrthoBndBlock.BasePoint.IsEqualTo(new Point3d(8, 0, 0), Tol) && hatch.OrthoBndBlock.Direction2.IsEqualTo(new Vector3d(0, 4, 0), Tol));

			// a curve stands where a geometry is wanted
			EntityGeometry seg = new LineSeg3d(Point3d.Origin, new Point3d(3, 4, 0));
			// Projecting (3,9) onto the segment gives parameter (9+36)/25 = 1.8, which is past the
			// end. The nearest point is therefore the end (3,4), at distance 5.
			Assert.Equal(5.0, seg.DistanceTo(new Point3d(3, 9, 0)), 9);
			Assert.True(seg.GetClosestPointTo(new Point3d(3, 9, 0), Tol).IsEqualTo(new Point3d(3, 4, 0), Tol));
			double t;
			Point3d mid = Point3d.Origin;
			// (1.5,2) is halfway along the segment, so the parameter found for it must map back to
			// the same point.
			Assert.True(seg.GetParamAtPoint(new Point3d(1.5, 2, 0), out t) && seg.GetPointAtParam(t, ref mid) && mid.IsEqualTo(new Point3d(1.5, 2, 0), Tol));
			// (1.5,3) is off the line, so no parameter is found.
			Assert.False(seg.GetParamAtPoint(new Point3d(1.5, 3, 0), out t));
		}

		[Fact]
		public void RepeatedShapeKeepsItsOwnPath()
		{
			// The source path is moved and disposed after it is assigned. The shape still equals
			// the unmoved segment, so assigning Path keeps a separate copy.
			RepeatedShape shape = new RepeatedShape();
			EntityGeometry path = new EntityGeometry(new LineSeg3d(Point3d.Origin, new Point3d(5, 0, 0)));
			shape.Path = path;
			path.TransformBy(Move);
			path.Dispose();
			Assert.True(shape.Path.IsEqualTo(new EntityGeometry(new LineSeg3d(Point3d.Origin, new Point3d(5, 0, 0))), Tol));
			// The clone is taken before the shape is moved, so the two must differ afterwards.
			RepeatedShape copy = (RepeatedShape)shape.Clone();
			shape.TransformBy(Move);
			Assert.False(copy.IsEqualTo(shape, Tol));
			// The segment's end (5,0,0) turns to (0,5,0) and then moves to (10,5,0).
			Assert.True(((LineSeg3d)shape.Path.AsCurve()).EndPoint.IsEqualTo(new Point3d(10, 5, 0), Tol));
		}

		[Fact]
		public void MeshVerticesEdgesAndFacesReadBack()
		{
			// A 3-by-4 grid of vertices has 3×3 + 4×2 = 17 edges and 2×3 = 6 faces.
			Mesh grid = new Mesh(3, 4);
			Assert.Equal(17, grid.Edges.Count);
			Assert.Equal(6, grid.Faces.Faces.Count);
			// A fresh grid reports no face data. Setting one face's colour and visibility, and one
			// edge's visibility, turns on both HasFacesData and HasEdgesData.
			Assert.False(grid.HasFacesData);
			grid.Faces[1][2].Color = System.Drawing.Color.FromArgb(0, 128, 255);
			grid.Faces[1][2].Visibility = false;
			grid.Edges.Vertical[3][1].Visibility = false;
			Assert.True(grid.HasFacesData && grid.HasEdgesData);
			Assert.Equal(System.Drawing.Color.FromArgb(0, 128, 255), grid.Faces[1][2].Color);
			Assert.False(grid.Faces[1][2].Visibility);
			Assert.True(grid.Faces[1][1].Visibility);
			Assert.False(grid.Edges.Vertical[3][1].Visibility);
			// The vertical edge hidden above is the last entry in the flat Edges list, so that
			// entry reads back hidden.
			Assert.False(grid.Edges.Edges[grid.Edges.Count - 1].Visibility);
			// An untouched edge stays visible.
			Assert.True(grid.Edges.Horizontal[2][2].Visibility);
			// purging the faces' GS markers leaves the edges' alone
			grid.Faces[0][0].GsMarker = 7;
			grid.Edges.Horizontal[0][0].GsMarker = 8;
			grid.Faces.PurgeFaceGsMarkers();
			Assert.False(grid.Faces.HasFaceGsMarkers);
			Assert.Equal(8, grid.Edges.Horizontal[0][0].GsMarker);
			// With face data purged, HasFacesData is false again.
			grid.Faces.PurgeFacesData();
			Assert.False(grid.HasFacesData);

			Point3d[] corners = { new Point3d(0, 0, 0), new Point3d(2, 0, 0), new Point3d(2, 1, 0), new Point3d(0, 1, 0) };
			// Each face is a count followed by that many corner indices, giving two triangles that
			// split the rectangle.
			int[] faces = { 3, 0, 1, 2, 3, 2, 3, 0 };
			Mesh shell = new Mesh();
			// With no normals and a face naming index 7 of only four corners, InitAsShell returns
			// false.
			Assert.False(shell.InitAsShell(corners, null, new[] { 3, 0, 1, 7 }));
			Assert.True(shell.InitAsShell(corners, Enumerable.Repeat(Vector3d.ZAxis, 4).ToList(), faces, Mesh.ShellInternalEdgesHideMethod.HideEdgesByCounting));
			EntityGeometry geom = new EntityGeometry(shell);
			geom.TransformBy(Move);
			Mesh moved = geom.MeshSurf;
			Assert.Equal(faces, moved.GetShellIndices());
			// Corner (2,1,0) rotates to (-1,2,0) and moves to (9,2,0), while the face indices stay
			// unchanged.
			Assert.True(moved.GetShellVertices()[2].IsEqualTo(new Point3d(9, 2, 0), Tol));
			// A rotation about Z leaves Z-axis normals unchanged, and the displacement does not
			// affect vectors.
			Assert.True(moved.GetShellNormals().All(n => n.IsEqualTo(Vector3d.ZAxis, Tol)));
			// The shell passed to EntityGeometry is untouched by the transform, because the
			// geometry works on its own copy.
			Assert.True(shell.GetShellVertices()[2].IsEqualTo(new Point3d(2, 1, 0), Tol));
			Assert.True(StreamedCopy(geom).IsEqualTo(geom, Tol));
		}

		[Fact]
		public void TextIsOfItsBaseEntityKind()
		{
			TextGeom text = new TextGeom();
			// A TextGeom is its own kind and also a generic 3D entity, but not a curve.
			Assert.True(text.IsKindOf(GeEntityId.geTextGeom) && text.IsKindOf(GeEntityId.geEntity3d));
			Assert.False(text.IsKindOf(GeEntityId.geCurve3d));
		}

		[Fact]
		public void MeshEdgeOutsideTheGridIsRefused()
		{
			Mesh grid = new Mesh(3, 4);
			// The grid's horizontal edges accept indices 0 to 2 in each position; 3 in either
			// position throws.
			Assert.Throws<ArgumentException>(() => grid.Edges.Horizontal[3, 0]);
			Assert.Throws<ArgumentException>(() => grid.Edges.Horizontal[0, 3]);
		}
	}
}
