using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Services
{
    public partial class CutterParameters
    {
        /// <summary>Both the parts inside and outside the contours are made; coincident and reverse parts stay.</summary>
        public CutterParameters()
        {
            CreateInside = true;
            CreateOutside = true;
        }

        internal unsafe void Init(global::CutterParams* p)
        {
            CreateInside = p->CreateInside;
            CreateOutside = p->CreateOutside;
            DeleteCoincident = p->DeleteCoincident;
            DeleteReverse = p->DeleteReverse;
            SkipDesignElement = p->SkipDesignElement;
            WatchSkipGost = p->WatchSkipGost;
        }
    }

    /// <summary>
    /// Cuts geometry by closed contours: each curve (a segment, an arc, each segment of a
    /// polyline) is split where it crosses a contour, and each piece goes to the inner or the outer
    /// geometry by where it lies; a curve that crosses no contour goes whole. Other geometry goes
    /// whole by the centre of its box.
    /// </summary>
    public partial class McCutter : McObject
    {
        private readonly CutterParameters m_params;
        private Tolerance m_tol = Tolerance.Global;
        private readonly List<EntityGeometry> m_inner = new List<EntityGeometry>();
        private readonly List<EntityGeometry> m_outer = new List<EntityGeometry>();

        public McCutter()
            : this(new CutterParameters())
        {
        }

        public McCutter(CutterParameters parameters)
        {
            m_params = parameters ?? new CutterParameters();
        }

        public void SetTolerance(Tolerance tol)
        {
            m_tol = tol;
        }

        /// <summary>The parts of the last cut geometry inside the contours.</summary>
        public ICollection<EntityGeometry> GetInnerGeometry()
        {
            return new List<EntityGeometry>(m_inner);
        }

        /// <summary>The parts of the last cut geometry outside the contours.</summary>
        public ICollection<EntityGeometry> GetOuterGeometry()
        {
            return new List<EntityGeometry>(m_outer);
        }

        public hresult Cut(IEnumerable<EntityGeometry> geometry, EntityGeometry contour)
        {
            return Cut(geometry, new[] { contour });
        }

        public hresult Cut(IEnumerable<EntityGeometry> geometry, IEnumerable<Polyline3d> contours)
        {
            return Cut(geometry, contours == null ? null : contours.Select(c => (EntityGeometry)c));
        }

        public hresult Cut(IEnumerable<EntityGeometry> geometry, IEnumerable<EntityGeometry> contours)
        {
            m_inner.Clear();
            m_outer.Clear();
            if (geometry == null || contours == null)
                return hresult.e_InvalidArg;
            List<Engine.CutContour> cutters = new List<Engine.CutContour>();
            foreach (EntityGeometry contour in contours)
            {
                Engine.CutContour c = Engine.CutContour.From(contour, EqualPoint);
                if (c == null)
                    return hresult.e_InvalidArg;
                cutters.Add(c);
            }
            foreach (EntityGeometry geom in geometry)
            {
                if (geom == null)
                    continue;
                Curve3d curve = geom.AsCurve();
                if (curve == null)
                {
                    BoundBlock box = geom.BndBlock;
                    Place(geom, Engine.CutContour.Side(cutters, box.GetMinimumPoint() + (box.GetMaximumPoint() - box.GetMinimumPoint()) / 2.0));
                    continue;
                }
                Polyline3d pline = curve as Polyline3d;
                List<Curve3d> parts = pline != null ? pline.Segments.ToList() : new List<Curve3d> { curve };
                List<KeyValuePair<Curve3d, int>> pieces = new List<KeyValuePair<Curve3d, int>>();
                foreach (Curve3d part in parts)
                    pieces.AddRange(Engine.CutContour.Split(cutters, part, EqualPoint));
                if (pieces.Count == 0)
                    continue;
                if (pieces.Count == parts.Count && pieces.All(p => p.Value == pieces[0].Value))
                    Place(geom, pieces[0].Value);
                else
                    foreach (KeyValuePair<Curve3d, int> piece in pieces)
                        Place(new EntityGeometry(piece.Key), piece.Value);
            }
            return hresult.s_Ok;
        }

        /// <summary>
        /// The objects of the current document that the filter takes and that lie inside the
        /// contour (their boxes wholly inside; with crossing, also those that reach into it).
        /// </summary>
        public List<McObjectId> GetEntitiesInsideContour(EntityGeometry contour, ObjectFilter filter, bool crossing)
        {
            List<McObjectId> result = new List<McObjectId>();
            Engine.CutContour c = Engine.CutContour.From(contour, EqualPoint);
            if (c == null || filter == null)
                return result;
            List<Engine.CutContour> cutters = new List<Engine.CutContour> { c };
            foreach (McObjectId id in filter.GetObjects())
            {
                McObject obj = id.GetObject();
                McDbEntity ent = obj is McEntity ? ((McEntity)obj).DbEntity : obj as McDbEntity;
                if (ent == null)
                    continue;
                BoundBlock box = ent.BoundingBox;
                if (!box.IsValid)
                    continue;
                Point3d lo = box.GetMinimumPoint(), hi = box.GetMaximumPoint();
                Point3d[] corners = { lo, new Point3d(hi.X, lo.Y, lo.Z), hi, new Point3d(lo.X, hi.Y, lo.Z) };
                int inside = corners.Count(p => Engine.CutContour.Side(cutters, p) >= 0);
                if (inside == corners.Length || (crossing && inside > 0))
                    result.Add(id);
            }
            return result;
        }

        private double EqualPoint
        {
            get { return Math.Max(m_tol.EqualPoint, 1e-9); }
        }

        /// <summary>A piece goes in (side 1), out (-1) or lies on a contour (0).</summary>
        private void Place(EntityGeometry geom, int side)
        {
            if (side == 0 && m_params.DeleteCoincident)
                return;
            if (side >= 0 && m_params.CreateInside)
                m_inner.Add(geom);
            else if (side < 0 && m_params.CreateOutside)
                m_outer.Add(geom);
        }
    }
}
