/*
 * Runs boolean operations (join, cut, intersect, xor) between a set of holed areas and one more
 * area or contour, and splits curves by holed areas into inner and outer pieces. Every boolean
 * overload wraps its second operand in a LocationLoops and goes through Run to
 * Engine.HoledAreaBoolean.Run. Both the booleans and the curve cutting use the point tolerance
 * from EqualPoint, so SetTolerance must be called before any operation it should affect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Geometry;

namespace Pelvira.Services
{
    /// <summary>
    /// The booleans of holed areas (an outer loop with holes, in one plane): each takes the areas
    /// held so far and one more area or contour, and gives the areas that result. Also cuts
    /// geometry by holed areas: the parts in a hole are outside.
    /// </summary>
    public partial class McHoledAreaCutter
    {
        /// <summary>
        /// Read only through EqualPoint; it stays the global tolerance until SetTolerance replaces
        /// it.
        /// </summary>
        private Tolerance m_tol = Tolerance.Global;

        public void SetTolerance(Tolerance tol)
        {
            m_tol = tol;
        }

        public List<LocationLoops> Join(IEnumerable<LocationLoops> areas, Polyline3d contour)
        {
            return Run(areas, new LocationLoops(contour), Engine.HoledAreaOp.Join);
        }

        public List<LocationLoops> Cut(IEnumerable<LocationLoops> areas, Polyline3d contour)
        {
            return Run(areas, new LocationLoops(contour), Engine.HoledAreaOp.Cut);
        }

        public List<LocationLoops> Cut(IEnumerable<LocationLoops> areas, LocationLoops area)
        {
            return Run(areas, area, Engine.HoledAreaOp.Cut);
        }

        public List<LocationLoops> Intersect(IEnumerable<LocationLoops> areas, Polyline3d contour)
        {
            return Run(areas, new LocationLoops(contour), Engine.HoledAreaOp.Intersect);
        }

        public List<LocationLoops> Intersect(LocationLoops area1, LocationLoops area2)
        {
            return Run(new[] { area1 }, area2, Engine.HoledAreaOp.Intersect);
        }

        public List<LocationLoops> Xor(IEnumerable<LocationLoops> areas, Polyline3d contour)
        {
            return Run(areas, new LocationLoops(contour), Engine.HoledAreaOp.Xor);
        }

        /// <summary>
        /// Cuts the geometry by the areas as McCutter does, the parts inside an area (and not in
        /// its holes) going to the inner geometry and the rest to the outer, as the parameters ask.
        /// </summary>
        public hresult Cut(ICollection<EntityGeometry> geometry, ICollection<LocationLoops> areas, ref ICollection<EntityGeometry> outer, ref ICollection<EntityGeometry> inner, CutterParameters parameters)
        {
            // The out collections are set before the argument check, so callers get empty lists
            // even when e_InvalidArg is returned.
            List<EntityGeometry> inList = new List<EntityGeometry>(), outList = new List<EntityGeometry>();
            inner = inList;
            outer = outList;
            if (geometry == null || areas == null)
                return hresult.e_InvalidArg;
            CutterParameters prm = parameters ?? new CutterParameters();
            List<Engine.CutContour> loops = new List<Engine.CutContour>();
            // Each contour that GetAllContours returns for each area becomes a cut contour; if any
            // one cannot be built, the whole call fails before any geometry is cut.
            foreach (Polyline3d loop in areas.SelectMany(a => a.GetAllContours()))
            {
                Engine.CutContour c = Engine.CutContour.From(new EntityGeometry(loop), EqualPoint);
                if (c == null)
                    return hresult.e_InvalidArg;
                loops.Add(c);
            }
            foreach (EntityGeometry geom in geometry)
            {
                // Null entries and geometry that is not a curve are skipped and go to neither
                // list.
                Curve3d curve = geom == null ? null : geom.AsCurve();
                if (curve == null)
                    continue;
                Polyline3d pline = curve as Polyline3d;
                List<KeyValuePair<Curve3d, int>> pieces = new List<KeyValuePair<Curve3d, int>>();
                // A polyline is split segment by segment; any other curve is split as one part.
                foreach (Curve3d part in pline != null ? pline.Segments.ToList() : new List<Curve3d> { curve })
                    foreach (KeyValuePair<Curve3d, int> piece in Engine.CutContour.Split(loops, part, EqualPoint))
                    {
                        Interval iv = piece.Key.GetInterval();
                        // Each piece is classed by the sign of SideOf at its middle parameter: for
                        // an interval 0..4, the point at 2 is tested.
                        pieces.Add(new KeyValuePair<Curve3d, int>(piece.Key, Engine.HoledAreaBoolean.SideOf(loops, piece.Key.EvalPoint((iv.Lower + iv.Upper) / 2))));
                    }
                // When every piece has the same side, the original geometry is added once in place
                // of its pieces; with no pieces nothing is added. For example, a three-segment
                // polyline lying fully inside gives one inner entry, the polyline itself.
                bool whole = pieces.Count > 0 && pieces.All(p => p.Value == pieces[0].Value);
                foreach (KeyValuePair<Curve3d, int> piece in whole ? pieces.Take(1) : pieces)
                {
                    EntityGeometry g = whole ? geom : new EntityGeometry(piece.Key);
                    // Zero is the coincident case: it is dropped when DeleteCoincident is set, and
                    // otherwise goes to the inner list along with the positive values.
                    if (piece.Value == 0 && prm.DeleteCoincident)
                        continue;
                    if (piece.Value >= 0 && prm.CreateInside)
                        inList.Add(g);
                    else if (piece.Value < 0 && prm.CreateOutside)
                        outList.Add(g);
                }
            }
            return hresult.s_Ok;
        }

        private List<LocationLoops> Run(IEnumerable<LocationLoops> areas, LocationLoops other, Engine.HoledAreaOp op)
        {
            // Null areas count as an empty set; the second operand is always a one-element set.
            return Engine.HoledAreaBoolean.Run(areas ?? new LocationLoops[0], new[] { other }, op, EqualPoint);
        }

        private double EqualPoint
        {
            // Floors the tolerance at 1e-9, so a zero or negative tolerance still gives a positive
            // point distance (tolerance 0 gives 1e-9).
            get { return Math.Max(m_tol.EqualPoint, 1e-9); }
        }
    }
}
