using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Engine;
using Pelvira.Geometry;
using Pelvira.NativeLineTypes;
using Xunit;

namespace Core024.Tests
{
	[Collection("host")]
	public class LinetypeTests
	{
		/// <summary>
		/// A long object placed as 002 places a trace: its path point by point through the jig,
		/// each click told to the handler, ended by Enter; a cancelled placement fails. Its line
		/// type, with a parameter changed as 002's property panel does, lays its strokes on the
		/// left of the path at the step set, beside the path and its parallel line.
		/// </summary>
		[Fact]
		public void ALongObjectIsPlacedAndDrawnWithItsLineType()
		{
			NativeHost.Start();
			NativeHost.Output = new System.IO.StringWriter();
			NativeHost.Input = new System.IO.StringReader("0,0\n@40,0\n\n");
			McLongObjectAssistant assist = new McLongObjectAssistant();
			CustomJig jig = new CustomJig();
			int clicks = 0;
			jig.MouseClick += (s, e) => clicks++;

			Assert.Equal(hresult.s_Ok, assist.PlaceObject(McEntity.PlaceFlags.Normal, null, jig));
			Assert.Equal(2, clicks);
			Assert.Equal(new[] { Point3d.Origin, new Point3d(40, 0, 0) }, assist.Polyline.Points.ToArray());

			assist.Linetype = LineTypes.PPR_BORDER_CONSTANT;
			LinetypeParameterCollection parameters = assist.Parameters;
			LinetypeParameter step = parameters.Single(p => assist.GetParamSystemName(p.typeParam) == "PPR_BORDER_STROKE_STEP");
			Assert.Equal(MeasureParameterTypes.Linear_Design, step.typeMeasure);
			step.Value = 20.0;
			assist.Parameters = parameters;

			GeometryBuilder builder = new GeometryBuilder();
			assist.OnDraw(builder);
			List<Point3d[]> strokes = builder.Drawn.Select(p => p.Geometry).OfType<Point3d[]>().ToList();
			Assert.Equal(new[] { new Point3d(10, 0, 0), new Point3d(30, 0, 0) }, strokes.Select(s => s[0]).ToArray());
			Assert.All(strokes, s => Assert.Equal(1.0, s[1].Y, 9));
			Assert.Equal(2, builder.Drawn.Count(p => p.Geometry is EntityGeometry));

			NativeHost.Input = new System.IO.StringReader("5,5\n");
			Assert.Equal(hresult.e_Fail, new McLongObjectAssistant().PlaceObject(McEntity.PlaceFlags.Normal, null, jig));
		}
	}
}
