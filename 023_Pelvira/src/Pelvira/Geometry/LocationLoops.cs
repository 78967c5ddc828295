/*
 * Models a planar region as one outer polyline plus a list of inner polylines, and offers deep
 * copying, area, transformation, bounding and equality over that pair. Every operation reads the
 * two fields m_External and m_Internal directly or through the properties, so a null in either
 * field must be tolerated. GetAllContours flattens the pair in a fixed order, outer first, and
 * GetBoundBlock builds on that order. GetArea differs from the other members: it dereferences the
 * outer loop without a null check.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace Pelvira.Geometry
{
    public class LocationLoops
    {
        internal List<Polyline3d> m_Internal;

        internal Polyline3d m_External;

        /// <summary>
        /// Deep copy: each polyline is rebuilt through the Polyline3d copy constructor, so the new
        /// object shares no loop instances with src. When src.Internal is null, m_Internal stays
        /// null rather than becoming an empty list.
        /// </summary>
        public LocationLoops(LocationLoops src)
        {
            m_External = new Polyline3d(src.External);
            if (src.Internal != null)
            {
                m_Internal = new List<Polyline3d>();
                foreach (Polyline3d p in src.Internal)
                    m_Internal.Add(new Polyline3d(p));
            }
        }

        /// <summary>
        /// Stores both arguments by reference without copying, so later edits to the caller's list
        /// or polylines show through this object.
        /// </summary>
        public LocationLoops(Polyline3d ext, List<Polyline3d> intern)
        {
            m_External = ext;
            m_Internal = intern;
        }

        public LocationLoops(Polyline3d ext)
        {
            m_Internal = new List<Polyline3d>();
            m_External = ext;
        }

        /// <summary>
        /// Leaves both fields null; callers of GetArea must set External first.
        /// </summary>
        public LocationLoops()
        {
        }

        /// <summary>
        /// Entry 0 becomes External, and entries 1 onward while i is below the value Module1.efj
        /// returns become inner loops. If that value is 0, External stays null and Internal is an
        /// empty list.
        /// </summary>
        internal unsafe LocationLoops(mcsPolylineArray* arr)
        {
            List<Polyline3d> aInternals = new List<Polyline3d>();
            if (Module1.efj((fw*)arr) > 0)
            {
                External = new Polyline3d(Module1.hor((fw*)arr, 0));

                for (var i = 1; i < Module1.efj((fw*)arr); i++)
                {
                    aInternals.Add(new Polyline3d(Module1.hor((fw*)arr, i)));
                }
            }

            Internal = aInternals;
        }

        public Polyline3d External
        {
            get
            {
                return m_External;
            }
            set
            {
                m_External = value;
            }
        }

        public List<Polyline3d> Internal
        {
            get
            {
                return m_Internal;
            }
            set
            {
                m_Internal = value;
            }
        }

        /// <summary>
        /// Returns a new list each call, outer loop first, then inner loops in stored order; null
        /// inner entries are kept.
        /// </summary>
        public ReadOnlyCollection<Polyline3d> GetAllContours()
        {
            List<Polyline3d> aCont = new List<Polyline3d>();
            if (!ReferenceEquals(m_External, null))
                aCont.Add(m_External);
            List<Polyline3d> aInt = m_Internal;
            if (aInt != null)
                aCont.AddRange(aInt);
            return aCont.AsReadOnly();
        }

        /// <summary>
        /// Subtracts only inner loops whose area is positive. Example: outer 100, inner areas 30
        /// and -5 give 100 - 30 = 70.
        /// </summary>
        public double GetArea()
        {
            double rArea = m_External.GetArea();
            List<Polyline3d> aInt = m_Internal;
            if (aInt != null)
            {
                foreach (Polyline3d polyline3d in aInt)
                {
                    double rArea2 = polyline3d.GetArea();
                    if (rArea2 > 0)
                        rArea = rArea - rArea2;
                }
            }
            return rArea;
        }

        /// <summary>
        /// Works on clones, and the result always gets a non-null inner list (empty when m_Internal
        /// is null); a null outer loop stays null.
        /// </summary>
        public LocationLoops TransformBy(Matrix3d tfm)
        {
            Polyline3d pExt = null;
            Polyline3d pExtExt = m_External;
            if (!ReferenceEquals(pExtExt, null))
            {
                pExt = (Polyline3d)pExtExt.Clone();
                pExt = (Polyline3d)pExt.TransformBy(tfm);
            }
            List<Polyline3d> aInt = new List<Polyline3d>();
            List<Polyline3d> aIntInt = m_Internal;
            if (aIntInt != null)
            {
                foreach (Polyline3d polyline3d in aIntInt)
                {
                    Polyline3d pInt = (Polyline3d)polyline3d.Clone();
                    pInt = (Polyline3d)pInt.TransformBy(tfm);
                    aInt.Add(pInt);
                }
            }
            return new LocationLoops(pExt, aInt);
        }

        /// <summary>
        /// Returns null when no non-null contour exists. The first block returned by boundBlock is
        /// the accumulator that later blocks are merged into.
        /// </summary>
        public BoundBlock GetBoundBlock()
        {
            BoundBlock pBound = null;

            foreach (Polyline3d p in this.GetAllContours())
            {
                if (ReferenceEquals(p, null))
                    continue;
                BoundBlock pB = p.boundBlock();

                if (pBound == null)
                    pBound = pB;
                else
                    pBound.MergeWith(pB);
            }
            return pBound;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsEqualTo(LocationLoops loops2)
        {
            if (loops2 == null)
                return false;
            // A null Internal list counts as empty.
            if ((Internal != null ? Internal.Count : 0) != (loops2.Internal != null ? loops2.Internal.Count : 0))
                return false;
            if (ReferenceEquals(External, null) && !ReferenceEquals(loops2.External, null))
                return false;
            if (!ReferenceEquals(External, null) && ReferenceEquals(loops2.External, null))
                return false;
            // Both outer loops are non-null here only if neither earlier check returned.
            if (!ReferenceEquals(External, null) && !ReferenceEquals(loops2.External, null) && !External.IsEqualTo((object)loops2.External))
                return false;

            // Comparison is order-sensitive: the same inner loops in a different order give false.
            // Indexing loops2.Internal is safe because the counts already matched, so a nonzero
            // nCount means it is non-null.
            int nCount = Internal != null ? Internal.Count : 0;
            for (int i = 0; i < nCount; i++)
            {
                Polyline3d p1 = Internal[i];
                Polyline3d p2 = loops2.Internal[i];
                if (ReferenceEquals(p1, null))
                {
                    if (!ReferenceEquals(p2, null))
                        return false;
                }
                else
                {
                    if (ReferenceEquals(p2, null))
                        return false;
                    if (!p1.IsEqualTo((object)p2))
                        return false;
                }
            }
            return true;
        }
    }
}
