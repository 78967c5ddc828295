/*
 * Holds a planar region as one outer polyline and a list of hole polylines, with area,
 * transformation, bounding box and equality computed over that pair. Instances are built in one of
 * three ways: from Polyline3d objects rebuilt from another instance, from caller objects stored as
 * given, or from a native polyline array. In the native array, element 0 becomes the outer loop
 * and the rest become holes. GetAllContours yields the outer loop first, then the holes, and
 * GetBoundBlock walks that sequence.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using Pelvira;

namespace Pelvira.Geometry
{
    /// <summary>
    /// Контуры области: внешний контур и внутренние контуры (отверстия).
    /// </summary>
    public class LocationLoops
    {
        /// <summary>
        /// Hole loops; the methods here treat null and empty alike as no holes.
        /// </summary>
        internal List<Polyline3d> m_Internal;
        /// <summary>
        /// Outer loop; stays null after the parameterless constructor.
        /// </summary>
        internal Polyline3d m_External;

        //--------------------------------------------------
        public LocationLoops(LocationLoops src)
        {
            // Builds a new Polyline3d from the outer loop and from each hole of src; a null
            // src.Internal leaves Internal null here as well.
            m_External = new Polyline3d(src.External);
            if (src.Internal != null)
            {
                m_Internal = new List<Polyline3d>();
                foreach (Polyline3d contour in src.Internal)
                {
                    m_Internal.Add(new Polyline3d(contour));
                }
            }
        }

        //--------------------------------------------------
        public LocationLoops(Polyline3d ext, List<Polyline3d> intern)
        {
            // Stores the caller's objects as given, so later edits to ext or the intern list show
            // through this instance.
            m_External = ext;
            m_Internal = intern;
        }

        //--------------------------------------------------
        public LocationLoops(Polyline3d ext)
        {
            m_Internal = new List<Polyline3d>();
            m_External = ext;
        }

        //--------------------------------------------------
        public LocationLoops()
        {
        }

        //--------------------------------------------------
        internal unsafe LocationLoops(mcsPolylineArray* arr)
        {
            List<Polyline3d> contours = new List<Polyline3d>();
            // With a count of zero from Module1.ddv, External stays null and Internal becomes an
            // empty list; otherwise element 0 is the outer loop and elements 1 to count-1 become
            // holes in order.
            if (Module1.ddv((et*)arr) > 0)
            {
                External = new Polyline3d(Module1.fzs((et*)arr, 0));
                int count = Module1.ddv((et*)arr);
                for (int i = 1; i < count; i++)
                {
                    contours.Add(new Polyline3d(Module1.fzs((et*)arr, i)));
                }
            }
            Internal = contours;
            GC.KeepAlive(this);
        }

        //--------------------------------------------------
        public Polyline3d External
        {
            get { return m_External; }
            set { m_External = value; }
        }

        //--------------------------------------------------
        public List<Polyline3d> Internal
        {
            get { return m_Internal; }
            set { m_Internal = value; }
        }

        //--------------------------------------------------
        public ReadOnlyCollection<Polyline3d> GetAllContours()
        {
            // A new list is built on every call; a null External is left out, but null entries
            // inside Internal pass through.
            List<Polyline3d> all = new List<Polyline3d>();
            if (m_External != null)
                all.Add(m_External);

            if (m_Internal != null)
                all.AddRange(m_Internal);

            return all.AsReadOnly();
        }

        //--------------------------------------------------
        public double GetArea()
        {
            // External must be set, since its area is read without a check. Only holes with
            // positive area are subtracted: outer 100 with holes 20 and -5 gives 80.
            double area = m_External.GetArea();
            if (m_Internal != null)
            {
                foreach (Polyline3d contour in m_Internal)
                {
                    double holeArea = contour.GetArea();
                    if (holeArea > 0.0)
                        area -= holeArea;
                }
            }
            return area;
        }

        //--------------------------------------------------
        public LocationLoops TransformBy(Matrix3d tfm)
        {
            Polyline3d external = null;
            if (m_External is not null)
            {
                // Each loop is cloned before transforming, so this instance keeps its geometry;
                // the returned object always has a non-null hole list.
                external = (Polyline3d)m_External.Clone();
                external = (Polyline3d)external.TransformBy(tfm);
            }

            List<Polyline3d> contours = new List<Polyline3d>();
            if (m_Internal != null)
            {
                foreach (Polyline3d contour in m_Internal)
                {
                    Polyline3d copy = (Polyline3d)contour.Clone();
                    copy = (Polyline3d)copy.TransformBy(tfm);
                    contours.Add(copy);
                }
            }
            return new LocationLoops(external, contours);
        }

        //--------------------------------------------------
        public BoundBlock GetBoundBlock()
        {
            BoundBlock result = null;
            // The first non-null contour's block becomes the result and later blocks are merged
            // into it; with no such contour the method returns null.
            foreach (Polyline3d contour in GetAllContours())
            {
                if (contour == null)
                    continue;

                BoundBlock block = contour.boundBlock();
                if (result == null)
                    result = block;
                else
                    result.MergeWith(block);
            }
            return result;
        }

        //--------------------------------------------------
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsEqualTo(LocationLoops loops2)
        {
            if (loops2 == null)
                return false;

            // A null Internal list counts as empty. Holes are compared in order, so the same
            // holes in a different order count as unequal.
            if ((Internal != null ? Internal.Count : 0) != (loops2.Internal != null ? loops2.Internal.Count : 0))
                return false;

            if (External is null && loops2.External is not null)
                return false;

            if (External is not null && loops2.External is null)
                return false;

            if (External is not null && loops2.External is not null && !External.IsEqualTo(loops2.External))
                return false;

            int count = Internal != null ? Internal.Count : 0;
            // Indexing loops2.Internal is valid because the count check guarantees that both lists
            // exist whenever count is above zero.
            for (int i = 0; i < count; i++)
            {
                Polyline3d first = Internal[i];
                Polyline3d second = loops2.Internal[i];
                if (first is null)
                {
                    if (second is not null)
                        return false;
                }
                else
                {
                    if (second is null)
                        return false;

                    if (!first.IsEqualTo(second))
                        return false;
                }
            }
            return true;
        }
    }
}
