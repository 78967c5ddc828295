// Stand-in for the engine's native line types behind Pelvira.NativeLineTypes: the assistant of a
// long object (its path, line type, active side and the line type's parameters, handed out as
// native parameters), the line type maker's settings, and the drawer that lays a line type along
// the path: the path itself, or the parallel lines of a width; the strokes, crosses, grooves,
// arrows, signs and texts repeated at the type's step; the dashes of a dashed line. A line type
// without parameters is drawn as its path. Corner radii (bend and inner radius) are kept but not
// drawn. Compiled into the core, where the native code was.
using System;
using System.Collections.Generic;
using System.Drawing;
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Engine;
using Pelvira.Geometry;
using Pelvira.NativeLineTypes;
using PT = Pelvira.NativeLineTypes.LinetypeParameterTypes;

/// <summary>Native interfaces of long objects, their assistant and the line type maker (opaque).</summary>
internal struct IMcNativeLongObject { }
internal struct IMcNativeLineTypeMaker { }
internal struct IMcBaseLongObjectAssistant { }
/// <summary>A native line type parameter: a handle of the engine's parameter.</summary>
public struct McNativeParam { }

/// <summary>The measure of a native parameter (as MeasureParameterTypes).</summary>
internal enum MeasureParamTypeEnum
{
	MP_UNDEFINED = 0, MP_ANGULAR = 1, MP_LINEAR_DESIGN = 2, MP_LINEAR_MEASURE = 3, MP_BOOL = 4, MP_ENUM = 5,
	MP_INTEGER = 6, MP_COLOR = 7, MP_LINEWEIGHT = 8, MP_STRING = 9, MP_TEXTSTYLE = 10, MP_TEXTHORZALIGN = 11, MP_TEXTVERTALIGN = 12,
}

internal unsafe partial class LongObjectComRef
{
	internal LongObjectComRef(IUnknown* unknown) { Pointer = (IMcNativeLongObject*)unknown; }
	internal void _mcs_dispose() { Pointer = null; }
}

internal unsafe partial class LineTypeMakerComRef
{
	internal LineTypeMakerComRef(IUnknown* unknown) { Pointer = (IMcNativeLineTypeMaker*)unknown; }
	internal void _mcs_dispose() { Pointer = null; }
}

internal unsafe partial class BaseLongObjectAssistantComRef
{
	internal BaseLongObjectAssistantComRef(IUnknown* unknown) { Pointer = (IMcBaseLongObjectAssistant*)unknown; }
	internal void _mcs_dispose() { Pointer = null; }
}

internal unsafe partial class Module1
{
	private static NativeLinetypeParam Param(McNativeParam* p) { return (NativeLinetypeParam)NativeObjects.Get(p); }

	internal static int mcdMcn_GetParamTypeFromNativeParam(McNativeParam* p) { return (int)Param(p).Type; }

	internal static MeasureParamTypeEnum mcdMcn_GetMeasureTypeFromNativeParam(McNativeParam* p) { return (MeasureParamTypeEnum)Param(p).Measure; }

	/// <summary>The variant of a parameter's value (a colour as its uint).</summary>
	internal static MCSVariant* AsVariant(McNativeParam* p) { return (MCSVariant*)Param(p).Variant; }

	internal static int GetVariantColor(MCSVariant* v) { return unchecked((int)(uint)NativeObjects.Get(v)); }
}

namespace Pelvira.Engine
{
	/// <summary>A parameter of a line type handed out as native: its kind, measure and the variant of its value.</summary>
	internal sealed class NativeLinetypeParam : IDisposable
	{
		public readonly LinetypeParameterTypes Type;
		public readonly MeasureParameterTypes Measure;
		public readonly IntPtr Native, Variant;

		public unsafe NativeLinetypeParam(LinetypeParameterTypes type, object value)
		{
			Type = type;
			Measure = LinetypeStyles.MeasureOf(type);
			Native = (IntPtr)NativeObjects.New<McNativeParam>(this);
			Variant = (IntPtr)NativeObjects.New<MCSVariant>(value is Color ? Module1.ConvertColorToUInt((Color)value) : value);
		}

		public unsafe void Dispose()
		{
			NativeObjects.Release((void*)Variant);
			NativeObjects.Release((void*)Native);
		}
	}

	/// <summary>The line type maker of an assistant: the chamfer angle of its corners and the thickness of its lines.</summary>
	internal sealed class NativeLineTypeMaker : EngineObject
	{
		public double ChamferAngle;
		public double Thickness;
	}

	/// <summary>The assistant of a long object: what the line type is drawn along and with.</summary>
	internal sealed class NativeLongObjectAssistant : EngineObject
	{
		public McCdEntity LongObject;
		public Polyline3d Path = new Polyline3d();
		public LineTypes Linetype = LineTypes.BYOBJECT;
		public LinetypeActiveSides ActiveSide = LinetypeActiveSides.Left;
		public readonly NativeLineTypeMaker Maker = new NativeLineTypeMaker();
		/// <summary>The values of the line type's parameters, in the type's order.</summary>
		public readonly SortedDictionary<LinetypeParameterTypes, object> Values = new SortedDictionary<LinetypeParameterTypes, object>();

		/// <summary>Sets the line type; its parameters start from their defaults.</summary>
		public void SetLinetype(LineTypes type)
		{
			Linetype = type;
			Values.Clear();
			foreach (LinetypeParameterTypes p in LinetypeStyles.ParamsOf(type))
				Values[p] = LinetypeStyles.DefaultOf(p);
		}

		/// <summary>The normal of the path's plane.</summary>
		public Vector3d PlaneNormal { get { return ((GePline)Path.Crv).Normal; } }

		public double Number(LinetypeParameterTypes p)
		{
			object v;
			return Values.TryGetValue(p, out v) && v is IConvertible && !(v is string) ? Convert.ToDouble(v) : 0.0;
		}

	}

	/// <summary>The line types of the engine: their names, parameters and drawing.</summary>
	internal static class LinetypeStyles
	{
		/// <summary>The parameters of a line type, by its family.</summary>
		public static LinetypeParameterTypes[] ParamsOf(LineTypes type)
		{
			switch (type)
			{
				case LineTypes.PPR_IRON_ROAD_CONSTANT: case LineTypes.PPR_IRON_ROAD_RAISED:
				case LineTypes.PPR_IRON_ROAD_TEMPORAL: case LineTypes.PPR_IRON_ROAD_REMOVED:
					return new[] { PT.PPR_IRONROAD_WIDTH, PT.PPR_IRONROAD_BEND_RADIUS };
				case LineTypes.PPR_ELINE_TEMPORAL_AIR_HIGH_TOWER: case LineTypes.PPR_ELINE_TEMPORAL_GROUND:
				case LineTypes.PPR_ELINE_TEMPORAL_UNDERGROUND:
					return new[] { PT.PPR_ELINE_SOLID_DASH_LINES_DISTANCE };
				case LineTypes.PPR_ELINE_GROUND_CONTOUR:
					return new[] { PT.PPR_ELINE_GROUND_CONTOUR_LONG_SIZE, PT.PPR_ELINE_GROUND_CONTOUR_SPACE_SIZE, PT.PPR_ELINE_GROUND_CONTOUR_POINT_DIAM, PT.PPR_ELINE_GROUND_CONTOUR_OBLIQUE_SIZE };
				case LineTypes.PPR_ELINE_CONNECT_CONDUCTOR:
					return new[] { PT.PPR_ELINE_CONNECT_CONDUCTOR_LONG_SIZE, PT.PPR_ELINE_CONNECT_CONDUCTOR_SPACE_SIZE, PT.PPR_ELINE_CONNECT_CONDUCTOR_SHORT_SIZE, PT.PPR_ELINE_CONNECT_CONDUCTOR_OBLIQUE_SIZE };
				case LineTypes.PPR_BORDER_CONSTANT: case LineTypes.PPR_BORDER_RAISED:
				case LineTypes.PPR_BORDER_TEMPORAL: case LineTypes.PPR_BORDER_INVENTORY:
					return new[] { PT.PPR_BORDER_STROKE_HEIGHT, PT.PPR_BORDER_STROKE_STEP, PT.PPR_BORDER_SOLID_DASH_LINES_DISTANCE };
				case LineTypes.PPR_BORDER_REMOVED:
					return new[] { PT.PPR_BORDER_STROKE_HEIGHT, PT.PPR_BORDER_STROKE_STEP, PT.PPR_BORDER_REMOVED_CROSS_STEP, PT.PPR_BORDER_REMOVED_CROSS_HEIGHT };
				case LineTypes.PPR_BORDER_GROOVED:
					return new[] { PT.PPR_BORDER_GROOVE_WIDTH, PT.PPR_BORDER_GROOVE_LENGTH, PT.PPR_BORDER_GROOVE_STEP };
				case LineTypes.PPR_TECHNICS_CRANE_ZONE_WARNING_LINE:
					return new[] { PT.PPR_CRANE_ZONE_WARNING_LINE_STEP, PT.PPR_CRANE_ZONE_WARNING_LINE_BOUND, PT.PPR_CRANE_ZONE_WARNING_LINE_SIGN_SIZE };
				case LineTypes.PPR_TECHNICS_CRANE_ZONE_LIMITING_LINE:
					return new[] { PT.PPR_CRANE_ZONE_LIMITING_LINE_STEP, PT.PPR_CRANE_ZONE_LIMITING_LINE_BOUND, PT.PPR_CRANE_ZONE_LIMITING_LINE_SIGN_SIZE };
				case LineTypes.PPR_TECHNICS_MACHINE_WORKING_TRAVEL: case LineTypes.PPR_TECHNICS_MACHINE_IDLING_TRAVEL:
					return new[] { PT.PPR_MACHINE_TRAVEL_ARROW_STEP, PT.PPR_MACHINE_TRAVEL_ARROW_LENGTH, PT.PPR_MACHINE_TRAVEL_ARROW_ANGLE };
				case LineTypes.PPR_TECHNICS_UNDERCRANE_LINES:
					return new[] { PT.PPR_UNDERCRANE_LINES_WIDTH, PT.PPR_UNDERCRANE_LINES_BEND_RADIUS, PT.PPR_UNDERCRANE_LINES_STOP_LENGTH, PT.PPR_UNDERCRANE_LINES_STOP_WIDTH, PT.PPR_UNDERCRANE_LINES_DRAW_AXIS };
				case LineTypes.ENGINEER_TEXT_LINE:
					return new[] { PT.ENGINEER_TEXT_LINE_TEXT, PT.ENGINEER_TEXT_LINE_HEIGHT, PT.ENGINEER_TEXT_LINE_STEP, PT.ENGINEER_TEXT_LINE_STYLE, PT.ENGINEER_TEXT_LINE_COLOR, PT.ENGINEER_TEXT_LINE_LINEWEIGHT, PT.ENGINEER_TEXT_LINE_ALIGNMENT };
				case LineTypes.ENGINEER_WIDTH_LINE:
					return new[] { PT.ENGINEER_WIDTH_LINE_WIDTH, PT.ENGINEER_WIDTH_LINE_SHOW_AXIS, PT.ENGINEER_WIDTH_LINE_AXIS_ALIGN };
				case LineTypes.ENGINEER_WIDTH_ROUND_LINE:
					return new[] { PT.ENGINEER_WIDTH_ROUND_LINE_WIDTH, PT.ENGINEER_WIDTH_ROUND_LINE_SHOW_AXIS, PT.ENGINEER_WIDTH_ROUND_LINE_AXIS_ALIGN, PT.ENGINEER_WIDTH_ROUND_LINE_INTERNAL_R };
				default:
					return new LinetypeParameterTypes[0];
			}
		}

		/// <summary>The measure of a parameter, by the last word of its name.</summary>
		public static MeasureParameterTypes MeasureOf(LinetypeParameterTypes p)
		{
			string name = p.ToString();
			if (name.EndsWith("_ANGLE")) return MeasureParameterTypes.Angular;
			if (name.EndsWith("_AXIS")) return MeasureParameterTypes.Bool;
			if (name.EndsWith("_AXIS_ALIGN")) return MeasureParameterTypes.Enum;
			if (name.EndsWith("_LINE_TEXT")) return MeasureParameterTypes.String;
			if (name.EndsWith("_STYLE")) return MeasureParameterTypes.TextStyle;
			if (name.EndsWith("_COLOR")) return MeasureParameterTypes.Color;
			if (name.EndsWith("_LINEWEIGHT")) return MeasureParameterTypes.LineWeight;
			if (name.EndsWith("_ALIGNMENT")) return MeasureParameterTypes.TextHorzAlign;
			return MeasureParameterTypes.Linear_Design;
		}

		public static object DefaultOf(LinetypeParameterTypes p)
		{
			string name = p.ToString();
			switch (MeasureOf(p))
			{
				case MeasureParameterTypes.Angular: return 30.0;
				case MeasureParameterTypes.Bool: return true;
				case MeasureParameterTypes.Enum: return 0;
				case MeasureParameterTypes.String: return "";
				case MeasureParameterTypes.TextStyle: return "Standard";
				case MeasureParameterTypes.Color: return Color.Black;
				case MeasureParameterTypes.LineWeight: return -1;
				case MeasureParameterTypes.TextHorzAlign: return (int)HorizTextAlign.Center;
			}
			if (name.EndsWith("_STEP")) return 10.0;
			if (name.EndsWith("_WIDTH") || name.EndsWith("_DISTANCE")) return 2.0;
			if (name.Contains("RADIUS") || name.EndsWith("_INTERNAL_R") || name.EndsWith("_BOUND")) return 0.0;
			if (name.EndsWith("_TEXT_LINE_HEIGHT")) return 2.5;
			return 1.0;
		}

		/// <summary>A name made of the words of an enum name: "BORDER_NO_BARRIER" is "Border no barrier".</summary>
		public static string Words(Enum value)
		{
			string s = value.ToString().Replace('_', ' ').ToLowerInvariant();
			return s.Length == 0 ? s : char.ToUpperInvariant(s[0]) + s.Substring(1);
		}

		/// <summary>Draws the line type of an assistant along its path.</summary>
		public static void Draw(NativeLongObjectAssistant a, GeometryBuilder builder)
		{
			GeCurve path = a.Path.Crv;
			if (path == null || ((GePline)path).SegmentCount == 0)
				return;
			double width = Width(a);
			double side = a.ActiveSide == LinetypeActiveSides.Left ? 1.0 : -1.0;
			// The axis of a line with a width shows unless the type has a switch for it that is off.
			object show;
			bool axis = !(a.Values.TryGetValue(PT.PPR_UNDERCRANE_LINES_DRAW_AXIS, out show) || a.Values.TryGetValue(PT.ENGINEER_WIDTH_LINE_SHOW_AXIS, out show)
				|| a.Values.TryGetValue(PT.ENGINEER_WIDTH_ROUND_LINE_SHOW_AXIS, out show)) || true.Equals(show);
			if (width > 0.0)
			{
				Curve(builder, a, path.Offset(width / 2, a.PlaneNormal, 1e-9));
				Curve(builder, a, path.Offset(-width / 2, a.PlaneNormal, 1e-9));
			}
			if (width <= 0.0 || axis)
				Dashes(builder, a, path);
			double distance = a.Number(PT.PPR_ELINE_SOLID_DASH_LINES_DISTANCE) + a.Number(PT.PPR_BORDER_SOLID_DASH_LINES_DISTANCE);
			if (distance > 0.0)
				Curve(builder, a, path.Offset(side * distance, a.PlaneNormal, 1e-9));

			double height = a.Number(PT.PPR_BORDER_STROKE_HEIGHT);
			Lay(path, a.PlaneNormal, a.Number(PT.PPR_BORDER_STROKE_STEP), (p, d, n) => Line(builder, a, p, p + n * side * height));
			double cross = a.Number(PT.PPR_BORDER_REMOVED_CROSS_HEIGHT) / 2;
			Lay(path, a.PlaneNormal, a.Number(PT.PPR_BORDER_REMOVED_CROSS_STEP), (p, d, n) =>
			{
				Line(builder, a, p - (d + n) * cross, p + (d + n) * cross);
				Line(builder, a, p - (d - n) * cross, p + (d - n) * cross);
			});
			double grooveW = a.Number(PT.PPR_BORDER_GROOVE_WIDTH), grooveL = a.Number(PT.PPR_BORDER_GROOVE_LENGTH) / 2;
			Lay(path, a.PlaneNormal, a.Number(PT.PPR_BORDER_GROOVE_STEP), (p, d, n) =>
			{
				Point3d p0 = p - d * grooveL, p1 = p + d * grooveL;
				Vector3d w = n * side * grooveW;
				Line(builder, a, p0, p0 + w);
				Line(builder, a, p0 + w, p1 + w);
				Line(builder, a, p1 + w, p1);
			});
			double arrow = a.Number(PT.PPR_MACHINE_TRAVEL_ARROW_LENGTH), angle = a.Number(PT.PPR_MACHINE_TRAVEL_ARROW_ANGLE) * Math.PI / 180;
			Lay(path, a.PlaneNormal, a.Number(PT.PPR_MACHINE_TRAVEL_ARROW_STEP), (p, d, n) =>
			{
				Line(builder, a, p, p - (d * Math.Cos(angle) + n * Math.Sin(angle)) * arrow);
				Line(builder, a, p, p - (d * Math.Cos(angle) - n * Math.Sin(angle)) * arrow);
			});
			Signs(builder, a, path, side, PT.PPR_CRANE_ZONE_WARNING_LINE_STEP, PT.PPR_CRANE_ZONE_WARNING_LINE_BOUND, PT.PPR_CRANE_ZONE_WARNING_LINE_SIGN_SIZE);
			Signs(builder, a, path, side, PT.PPR_CRANE_ZONE_LIMITING_LINE_STEP, PT.PPR_CRANE_ZONE_LIMITING_LINE_BOUND, PT.PPR_CRANE_ZONE_LIMITING_LINE_SIGN_SIZE);
			double stopL = a.Number(PT.PPR_UNDERCRANE_LINES_STOP_LENGTH) / 2, stopW = a.Number(PT.PPR_UNDERCRANE_LINES_STOP_WIDTH);
			if (stopL > 0.0)
				foreach (double t in new[] { path.Lower, path.Upper })
				{
					Point3d p = path.Eval(t);
					Vector3d n = Normal(a, path.Deriv(t));
					builder.DrawLine(p - n * stopL, p + n * stopL, stopW, -1);
				}
			object text;
			if (a.Values.TryGetValue(PT.ENGINEER_TEXT_LINE_TEXT, out text) && !string.IsNullOrEmpty(text as string))
				Lay(path, a.PlaneNormal, a.Number(PT.ENGINEER_TEXT_LINE_STEP), (p, d, n) =>
				{
					TextGeom t = new TextGeom();
					t.Text = (string)text;
					t.Origin = p;
					t.Direction = d;
					t.Height = a.Number(PT.ENGINEER_TEXT_LINE_HEIGHT);
					t.HorizAlign = (HorizTextAlign)(int)a.Number(PT.ENGINEER_TEXT_LINE_ALIGNMENT);
					builder.DrawGeometry(new EntityGeometry(t));
				});
		}

		/// <summary>The width of a line type with two parallel lines (0 for none).</summary>
		private static double Width(NativeLongObjectAssistant a)
		{
			return a.Number(PT.PPR_IRONROAD_WIDTH) + a.Number(PT.PPR_UNDERCRANE_LINES_WIDTH)
				+ a.Number(PT.ENGINEER_WIDTH_LINE_WIDTH) + a.Number(PT.ENGINEER_WIDTH_ROUND_LINE_WIDTH);
		}

		/// <summary>The path, split into the dashes of a dashed line type (long dashes, a space, and in the space a dot, short dash or oblique stroke).</summary>
		private static void Dashes(GeometryBuilder builder, NativeLongObjectAssistant a, GeCurve path)
		{
			double dash = a.Number(PT.PPR_ELINE_GROUND_CONTOUR_LONG_SIZE) + a.Number(PT.PPR_ELINE_CONNECT_CONDUCTOR_LONG_SIZE);
			double space = a.Number(PT.PPR_ELINE_GROUND_CONTOUR_SPACE_SIZE) + a.Number(PT.PPR_ELINE_CONNECT_CONDUCTOR_SPACE_SIZE);
			if (dash <= 0.0 || space <= 0.0)
			{
				Curve(builder, a, path);
				return;
			}
			double length = path.Length, dot = a.Number(PT.PPR_ELINE_GROUND_CONTOUR_POINT_DIAM) / 2;
			double shortDash = a.Number(PT.PPR_ELINE_CONNECT_CONDUCTOR_SHORT_SIZE) / 2;
			double oblique = (a.Number(PT.PPR_ELINE_GROUND_CONTOUR_OBLIQUE_SIZE) + a.Number(PT.PPR_ELINE_CONNECT_CONDUCTOR_OBLIQUE_SIZE)) / 2;
			for (double s = 0.0; s < length; s += dash + space)
			{
				Curve(builder, a, path.Sub(ParamAt(path, s), ParamAt(path, Math.Min(s + dash, length))));
				if (s + dash + space / 2 >= length)
					break;
				double t = ParamAt(path, s + dash + space / 2);
				Point3d p = path.Eval(t);
				Vector3d d = path.Deriv(t).GetNormal(), n = Normal(a, d);
				if (dot > 0.0)
					builder.DrawGeometry(new EntityGeometry(new CircArc3d(p, a.PlaneNormal, dot)));
				if (shortDash > 0.0)
					Line(builder, a, p - d * shortDash, p + d * shortDash);
				if (oblique > 0.0)
					Line(builder, a, p - (d + n) * oblique, p + (d + n) * oblique);
			}
		}

		private static void Signs(GeometryBuilder builder, NativeLongObjectAssistant a, GeCurve path, double side, PT step, PT bound, PT size)
		{
			double h = a.Number(size), b = a.Number(bound);
			Lay(path, a.PlaneNormal, a.Number(step), (p, d, n) =>
			{
				Point3d p0 = p + n * side * b;
				Point3d tip = p0 + n * side * h;
				Line(builder, a, p0 - d * h / 2, tip);
				Line(builder, a, tip, p0 + d * h / 2);
				Line(builder, a, p0 + d * h / 2, p0 - d * h / 2);
			});
		}

		/// <summary>Calls put at each step along the path (the first half a step from its start) with the point, the direction and the normal to the left.</summary>
		public static void Lay(GeCurve path, Vector3d normal, double step, Action<Point3d, Vector3d, Vector3d> put)
		{
			if (step <= 0.0)
				return;
			double length = path.Length;
			for (double s = step / 2; s < length; s += step)
			{
				double t = ParamAt(path, s);
				Vector3d d = path.Deriv(t).GetNormal();
				put(path.Eval(t), d, normal.CrossProduct(d).GetNormal());
			}
		}

		/// <summary>The parameter at a distance along the path from its start.</summary>
		public static double ParamAt(GeCurve path, double distance)
		{
			double lo = path.Lower, hi = path.Upper;
			for (int i = 0; i < 60; i++)
			{
				double mid = (lo + hi) / 2;
				if (path.LengthBetween(path.Lower, mid) < distance)
					lo = mid;
				else
					hi = mid;
			}
			return (lo + hi) / 2;
		}

		private static Vector3d Normal(NativeLongObjectAssistant a, Vector3d d)
		{
			return a.PlaneNormal.CrossProduct(d).GetNormal();
		}

		private static void Line(GeometryBuilder builder, NativeLongObjectAssistant a, Point3d p0, Point3d p1)
		{
			builder.DrawLine(p0, p1, a.Maker.Thickness, -1);
		}

		private static void Curve(GeometryBuilder builder, NativeLongObjectAssistant a, GeCurve curve)
		{
			if (curve != null)
				builder.DrawGeometry(new EntityGeometry(Pelvira.Geometry.Curve3d.Wrap(curve)));
		}
	}
}
