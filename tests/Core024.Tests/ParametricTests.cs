/*
 * Creates a library element, builds a parametric object from its id, sets public and protected
 * parameters, adds the object to the drawing and reads it back by id. Database and DataService are
 * reset first so state left by earlier tests does not carry over.
 */
using System.Linq;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Engine;
using Pelvira.Geometry;
using Pelvira.Objects;
using Xunit;

namespace Core024.Tests
{
	[Collection("host")]
	public class ParametricTests
	{
		/// <summary>
		/// A parametric object made from a library element as 004's library test does, its public
		/// and protected parameters set (008's GetOrCreate, Add, the indexer) and read back typed
		/// from the object found in the drawing.
		/// </summary>
		[Fact]
		public void ParametersSetOnAnObjectReadBackTypedFromTheDrawing()
		{
			NativeHost.Start();
			Database.Reset();
			DataService.Reset();
			Database.NewDocument("Drawing1.dwg");
			Element element = new Connection().GetRoot("Parts", true).CreateElement("Plate", DbDataTypes.ObjWall);

			McParametricObject part = new McParametricObject();
			// Initialize refuses element.ID + 1 and accepts element.ID.
			Assert.False(part.Initialize(element.ID + 1));
			Assert.True(part.Initialize(element.ID));
			part.Origin = new Point3d(5, 6, 0);
			// The Dimension flag is cast into ViewType and or-ed with Back; when read back,
			// RealView gives Back alone and DimensionView is true.
			part.ViewInXY = McParametricObject.ViewType.Back | (McParametricObject.ViewType)McParametricObject.VidType.Dimension;
			part.Public.GetOrCreate("L").Value = 100;
			part.Public.Add(new ExValue("Designation", "PL10"));
			part.Protected.Add(new ExValue("P", new Point3d(1, 2, 3)));
			// This replaces index 0, the L made by GetOrCreate, so L reads back as 250.5 and stays
			// before Designation.
			part.Public[0] = new ExValue("L", 250.5);
			Assert.True(part.DbEntity.AddToCurrentDocument());

			McParametricObject found = part.ID.GetObjectOfType<McParametricObject>();
			Assert.Equal(element.ID, found.ElementID);
			Assert.Equal("Plate", found.Name);
			Assert.Equal(new Point3d(5, 6, 0), found.Origin);
			Assert.Equal(McParametricObject.ViewType.Back, found.RealView);
			Assert.True(found.DimensionView);
			Assert.False(found.SimpleView);
			Assert.Equal(new[] { "L", "Designation" }, found.Public.Select(p => p.Name));
			Assert.Equal(250.5, found.Public["L"].Value);
			Assert.Equal("PL10", found.Public.GetOrDefault("Designation").Value);
			Assert.Equal(new Point3d(1, 2, 3), found.Protected.GetOrDefault("P").Value);
			// L exists only among the public parameters, so GetOrDefault on Protected gives an
			// undefined value, and Protected holds just P.
			Assert.True(found.Protected.GetOrDefault("L").IsUndefined);
			Assert.Equal(1, found.Protected.Count);
		}
	}
}
