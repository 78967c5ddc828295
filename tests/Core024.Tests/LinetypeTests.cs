using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.CustomObjectBase.Serialization;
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

		/// <summary>
		/// An assistant saved with its object as 002's traces are (through the serializer) and read
		/// back keeps its line type, its path and its parameters, a colour among them.
		/// </summary>
		[Fact]
		public void ALongObjectKeepsItsPathAndLineTypeWhenSaved()
		{
			McLongObjectAssistant saved = new McLongObjectAssistant();
			saved.Polyline = new Polyline3d(new[] { Point3d.Origin, new Point3d(10, 0, 0) });
			saved.Linetype = LineTypes.ENGINEER_TEXT_LINE;
			LinetypeParameterCollection parameters = saved.Parameters;
			parameters.Single(p => p.typeParam == LinetypeParameterTypes.ENGINEER_TEXT_LINE_TEXT).Value = "W1";
			parameters.Single(p => p.typeParam == LinetypeParameterTypes.ENGINEER_TEXT_LINE_COLOR).Value = System.Drawing.Color.Red;
			saved.Parameters = parameters;
			McSerializer serializer = new McSerializer();
			McSerializationContext context = new McSerializationContext(null) { CurrentObject = saved };
			byte[] data = serializer.WriteObject(new StreamingContext(StreamingContextStates.All, context)).ToArray();

			McLongObjectAssistant read = new McLongObjectAssistant();
			context = new McSerializationContext(null) { CurrentObject = read };
			Assert.NotNull(serializer.ReadObject(new System.IO.MemoryStream(data), new StreamingContext(StreamingContextStates.All, context)));
			Assert.Equal(LineTypes.ENGINEER_TEXT_LINE, read.Linetype);
			Assert.Equal(saved.Polyline.Points.ToArray(), read.Polyline.Points.ToArray());
			Dictionary<LinetypeParameterTypes, object> values = read.Parameters.ToDictionary(p => p.typeParam, p => p.Value);
			Assert.Equal("W1", values[LinetypeParameterTypes.ENGINEER_TEXT_LINE_TEXT]);
			Assert.Equal(System.Drawing.Color.Red.ToArgb(), ((System.Drawing.Color)values[LinetypeParameterTypes.ENGINEER_TEXT_LINE_COLOR]).ToArgb());
		}
	}
}
