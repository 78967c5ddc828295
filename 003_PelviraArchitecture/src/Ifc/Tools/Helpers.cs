using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.Symbols;
using LorreVan;

namespace Pelvira.Architecture.Ifc.Tools
{
	internal static class Helpers
	{
		#region MaterialSetting

		/// <summary>
		/// Получить набор материалов с определенной толщиной
		/// </summary>
		/// <param name="model">Модель</param>
		/// <param name="thickness">Толщина слоя</param>
		/// <returns>Набор материалов</returns>
		public static MaterialLayerSet GetDefaultMaterialLayerSet(Model model, double thickness)
		{
			// The single layer has no name, no material and the default layer type;
			// IsDefaultMaterialLayerSet checks exactly these three, so changing one here needs the
			// same change there.
			return new MaterialLayerSet(model,
				new MaterialLayer(thickness, null, default(MaterialLayerType)),
				null);
		}

		/// <summary>
		/// Является набор материалов является материалом по умолчанию
		/// </summary>
		/// <param name="materials">Набор материалов</param>
		/// <returns></returns>
		public static bool IsDefaultMaterialLayerSet(MaterialLayerSet materials)
		{
			// есть только один слой
			if (materials.Count() != 1)
				return false;

			var layer = materials.First();

			// и это простой слой
			if (layer.Name != null) return false;
			if (layer.Material != null) return false;
			// A layer with the default thickness layout but any name, material or non-default type
			// counts as user-defined.
			if (layer.IsAir != default(MaterialLayerType)) return false;

			return true;
		}

		#endregion

		#region LocalCoordinates

		/// <summary>
		/// Посчет выпуклости для кривой
		/// </summary>
		/// <param name="startAng">Начальный угол</param>
		/// <param name="endAng">Конечный угол</param>
		/// <param name="arcNormal">Нормаль к кривой</param>
		/// <returns></returns>
		public static double GetBulge(double startAng, double endAng, Vector3d arcNormal)
		{
			double alfa;
			// The sweep is normalised into [0, 2π] so a reversed start and end still give a
			// positive angle.
			if ((alfa = endAng - startAng) < 0.0)
			{
				alfa += 2 * Math.PI;
			}
			if (alfa > 2 * Math.PI)
			{
				alfa -= 2 * Math.PI;
			}
			// Bulge is the tangent of a quarter of the sweep: a half circle (π) gives tan(π/4) =
			// 1, a quarter arc gives about 0.414.
			alfa /= 4;
			alfa = Math.Tan(alfa);
			// The sign follows the arc normal, so a clockwise arc seen from above (normal Z ≤ 0)
			// gets a negative bulge.
			return (arcNormal.Z > 0.0) ? alfa : -alfa;
		}

		/// <summary>
		/// Посчет выпуклости для кривой
		/// </summary>
		/// <param name="arc">Кривая для расчета</param>
		/// <returns></returns>
		public static double GetBulge(this CircArc3d arc)
		{
			// A null arc counts as a straight segment, with bulge 0.
			return arc == null ? 0
				: GetBulge(arc.StartAng, arc.EndAng, arc.Normal);
		}

		/// <summary>
		/// Получить список контуров в проекции для объекта
		/// </summary>
		/// <param name="contour">3D контур</param>
		/// <returns></returns>
		public static LocationLoops Get2DCoord(Contour contour)
		{
			// The default plane is projected onto along -Z, so every contour is flattened to plan
			// view.
			var plane = new Plane3d();
			var vector = new Vector3d(0, 0, -1);

			var outerCurve = contour.Outer.Project(plane, vector, Tolerance.Global) as Curve3d;
			var poutline = outerCurve == null ? null : new Polyline3d(outerCurve);
			// A failed projection leaves a null polyline, which SimplifyEllipseSegments passes
			// through as null.
			poutline = poutline.SimplifyEllipseSegments();

			var innerPolylines = new List<Polyline3d>();
			foreach (var poly in contour.Inner)
			{
				var innerCurve = poly.Project(plane, vector, Tolerance.Global) as Curve3d;
				var inpline = innerCurve == null ? null : new Polyline3d(innerCurve);
				inpline = inpline.SimplifyEllipseSegments();
				// A null inner loop is still added, so the inner list keeps one entry per source
				// loop.
				innerPolylines.Add(inpline);
			}

			return new LocationLoops(poutline, innerPolylines);
		}

		/// <summary>
		/// Упрощение кривых (эквидительных кривых) - замена
		/// на окружность
		/// </summary>
		/// <param name="pline">Полилиния</param>
		public static Polyline3d SimplifyEllipseSegments(this Polyline3d pline)
		{
			if (pline == null)
			{
				return null;
			}

			// The first pass only checks whether any segment needs work, so the common case can
			// return a plain clone.
			var needsSimplification = false;
			foreach (var seg in pline.Segments)
			{
				var arc = seg as EllipArc3d;
				if (arc != null && Util.FEQ(arc.MajorRadius, arc.MinorRadius))
				{
					needsSimplification = true;
					break;
				}
			}

			if (!needsSimplification)
			{
				// A clone is returned even when nothing changes, so callers never share segments
				// with the input.
				return pline.Clone() as Polyline3d;
			}

			Curve3d curve;
			var result = new Polyline3d();
			foreach (var curve3d in pline.Segments)
			{
				curve = null;
				var arc = curve3d as EllipArc3d;
				// An ellipse arc with equal radii is a circle, so it is rebuilt as a circular arc
				// that can carry a bulge.
				if (arc != null && Util.FEQ(arc.MajorRadius, arc.MinorRadius))
				{
					curve = new CircArc3d(arc.Center, arc.Normal, arc.MajorAxis, arc.MajorRadius,
						arc.StartAng, arc.EndAng);
				}

				if (curve == null)
				{
					// Other segments are cloned, so the result never shares curves with the input.
					curve = curve3d.Clone() as Curve3d;
				}

				result.Segments.AddCurve(curve);
			}
			return result;
		}
		#endregion

		#region VectorExtentions

		public static Point3d Get2DCoord(this Point3d p)
		{
			return new Point3d(p.X, p.Y, 0);
		}

		public static double GetRadianAngle(this Vector3d v)
		{
			// в [-pi; +pi]
			double result = Math.Atan2(v.Y, v.X);

			// от 0 до 2*pi
			double quad = 2 * Math.PI;
			// Atan2 gives (-π, π]; adding 2π maps this to [0, 2π), so (0, -1) gives 3π/2 and not
			// -π/2.
			if (result < 0)
			{
				result += quad;
			}

			return result;
		}

		public static double GetDegreeAngle(this Vector3d v)
		{
			return Util.R2A(GetRadianAngle(v));
		}

		internal static Vector3d RadianToVector(this double radianAngle)
		{
			return new Vector3d(Math.Cos(radianAngle), Math.Sin(radianAngle), 0);
		}

		#endregion
	}
}
