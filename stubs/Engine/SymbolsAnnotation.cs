// Stand-in for the native annotation interface (IMcAnnotation) of the engine's notes: the
// position, linear mark, knot, chain, comb, multilayer and secant notes are annotations. An
// annotation's text stands at its text point (a position note's origin, a linear mark's text
// point) and its text bounds are the box of its lines there: texts have no fonts here, a
// character is as wide as the text is high, and the text is 2.5 drawing units high at the
// entity's scale. Compiled into the core.
using System;
using Pelvira.DatabaseServices;
using Pelvira.Engine;
using Pelvira.Geometry;
using Pelvira.Symbols;

internal partial class Module1
{
	/// <summary>Whether the object of a native pointer is an annotation.</summary>
	internal static unsafe bool IsAnnotation(void* native)
	{
		DrawingObject obj = EngineObject.FromNative(native) as DrawingObject;
		object managed = obj == null ? null : obj.Managed;
		return managed is McNotePosition || managed is McNoteLinearMark || managed is McNoteKnot || managed is McNoteChain
			|| managed is McNoteComb || managed is McNoteMultilayer || managed is McNoteSecant;
	}

	/// <summary>The name of the native property that holds an annotation's text point.</summary>
	internal static string AnnotationTextPoint(McEntity annotation)
	{
		if (annotation is McNotePosition)
			return "Origin";
		if (annotation is McNoteLinearMark)
			return "PntText";
		return "TextPosition";
	}

	/// <summary>The box of an annotation's lines at its text point, the first line on top.</summary>
	internal static BoundBlock AnnotationTextBounds(McEntity annotation, Point3d textPoint)
	{
		string first = annotation.NativeGet("FirstLine", "");
		string second = annotation.NativeGet("SecondLine", "");
		int lines = string.IsNullOrEmpty(second) ? 1 : 2;
		double height = 2.5 * annotation.DbEntity.Scale;
		double width = Math.Max(1, Math.Max(first.Length, second.Length)) * height;
		Point3d min = new Point3d(textPoint.X, textPoint.Y - (lines - 1) * height, textPoint.Z);
		return new BoundBlock(min, new Point3d(min.X + width, min.Y + lines * height, min.Z));
	}
}
