using System.Linq;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Engine;
using Pelvira.Geometry;
using Pelvira.Mc3D;
using Xunit;

namespace Core024.Tests
{
	public class SolidTests
	{
		/// <summary>
		/// A plate as 008 builds it: its contour extruded by its thickness, then cut; a fragment cut
		/// off by another body (the body appended, then intersected) and a copy without history
		/// moved into place, each read back with its features and box.
		/// </summary>
		[Fact]
		public void ABodyBuiltByFeaturesKeepsThemAndItsBox()
		{
			SolidBody plate = new SolidBody(false);
			Assert.True(plate.IsEmpty);
			Polyline3d contour = new Polyline3d(new[] { new Point3d(0, 0, 0), new Point3d(100, 0, 0), new Point3d(100, 50, 0), new Point3d(0, 50, 0), new Point3d(0, 0, 0) });
			Assert.True(plate.Extrude(contour, Vector3d.ZAxis, 10, BoolOperType.kJoin));
			Polyline3d hole = new Polyline3d(new[] { new Point3d(40, 20, 0), new Point3d(60, 20, 0), new Point3d(60, 30, 0), new Point3d(40, 20, 0) });
			Assert.True(plate.Extrude(hole, Vector3d.ZAxis, 10, BoolOperType.kCut));
			Assert.False(plate.IsEmpty);
			Assert.Equal(2, plate.NumberOfFeatures);
			Assert.Equal(new Point3d(100, 50, 10), plate.Bounds.GetMaximumPoint());

			SolidBody tool = new SolidBody(false);
			tool.Extrude(new Polyline3d(new[] { new Point3d(80, -10, -5), new Point3d(120, 70, -5) }), Vector3d.ZAxis, 20, BoolOperType.kJoin);
			SolidBody fragment = new SolidBody(false);
			Assert.True(fragment.AppendModelFrom(plate));
			Assert.True(fragment.BooleanOperation(tool, PartFeatureOperation.Intersect));
			Assert.Equal(3, fragment.NumberOfFeatures);
			Assert.Equal(new Point3d(80, 0, 0), fragment.Bounds.GetMinimumPoint());
			Assert.Equal(2, plate.NumberOfFeatures);

			SolidBody moved = fragment.CloneAndPurgeHistory();
			moved.TransformBy(Matrix3d.Displacement(new Vector3d(0, 0, 100)));
			Assert.False(moved.HasHistory);
			Assert.Equal(1, moved.NumberOfFeatures);
			Assert.Equal(new Point3d(100, 50, 110), moved.Bounds.GetMaximumPoint());
			Assert.Equal(new Point3d(100, 50, 10), fragment.Bounds.GetMaximumPoint());
		}
	}

	[Collection("host")]
	public class Mc3dSolidTests
	{
		/// <summary>
		/// A solid in the drawing, as 008's 3D test command makes one: its features are made in its
		/// document, name it as their solid and keep their parameters when found again by their
		/// ids; its body is the one it keeps.
		/// </summary>
		[Fact]
		public void FeaturesAddedToASolidAreFoundWithTheirParameters()
		{
			NativeHost.Start();
			Database.Reset();
			Database.NewDocument("Drawing1.dwg");
			Mc3dSolid solid = new Mc3dSolid();
			Assert.True(solid.DbEntity.AddToCurrentDocument());
			PlanarSketch sketch = solid.AddPlanarSketch();
			Assert.False(sketch.ID.IsNull);

			ExtrudeFeature extrude = solid.AddExtrudeFeature(sketch.ID, 25, 0.1, FeatureExtentDirection.Symmetric);
			ExtrudeFeature found = extrude.ID.GetObjectOfType<ExtrudeFeature>();
			Assert.Equal(25.0, found.Distance);
			Assert.Equal(FeatureExtentDirection.Symmetric, found.Direction);
			Assert.Equal(sketch.ID, found.ProfileID);
			Assert.Same(solid, found.HostSolid);

			ChamferFeature chamfer = solid.AddChamferFeature(new McObjectId[0], ChamferType.TwoDistances, ChamferSetbackType.Flat, 2, 4, 0);
			Assert.Equal(4.0, chamfer.Distance2);
			Assert.Equal(ChamferType.TwoDistances, chamfer.ChamferType);
			Assert.Same(solid.GetSolidBody(), solid.GetSolidBody());
		}

		/// <summary>
		/// A drawing view as 008's view prepares one: a child view made from it shows the same 3D
		/// objects, on its plane unless given another, from the given direction, under it.
		/// </summary>
		[Fact]
		public void AChildViewShowsTheObjectsOfItsParent()
		{
			NativeHost.Start();
			Database.Reset();
			Database.NewDocument("Drawing1.dwg");
			Mc3dSolid solid = new Mc3dSolid();
			solid.DbEntity.AddToCurrentDocument();
			DrawingView view = new DrawingView();
			Assert.True(view.DbEntity.AddToCurrentDocument());
			view.Set3dEntsIds(new[] { solid.ID }, false);
			view.ViewPlane = new Plane3d(new Point3d(0, 0, 5), Vector3d.ZAxis);

			DrawingView child = view.CreateChildView(DrawingView.ViewDirectionType.kViewTop, null);
			Assert.Equal(new[] { solid.ID }, child.Get3dEntitiesInView());
			Assert.Same(view.ViewPlane, child.ViewPlane);
			Assert.Equal(view.ID, child.ParentViewID);
			Assert.Equal(DrawingView.ViewDirectionType.kViewTop, child.DirectionType);
			Assert.Null(view.CreateChildView(DrawingView.ViewDirectionType.kViewNone, null));
		}
	}
}
