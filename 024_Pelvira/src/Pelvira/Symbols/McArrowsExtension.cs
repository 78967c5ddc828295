/*
 * Works on the list of branches that Module1.LeaderOf returns for this object's native pointer.
 * Arrows are found by the distance from a point to each branch start and are read or set by branch
 * index. GetImpObj caches the pointer itself, and mcs_reset clears it.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using McUnits;

namespace Pelvira.Symbols
{
    public class McArrowsExtension : McObject, IArrowsExtension
    {
        /// <summary>
        /// Null until GetImpObj runs and after each reset; excluded from serialization.
        /// </summary>
        [NonSerialized]
        internal unsafe global::IMcArrowsExtension* m_pClass;

        internal unsafe global::IMcArrowsExtension* GetImpObj()
        {
            McArrowsExtensionHandle handle;
            McArrowsExtensionHandle guard = null;
            if (this.m_pClass == null)
            {
                handle = new McArrowsExtensionHandle((global::IUnknown*)this.GetIntPtr());
                bool assigned = false;
                try
                {
                    guard = handle;
                    this.m_pClass = guard.ArrowsExtensionPtr;
                    assigned = true;
                }
                finally
                {
                    if (!assigned)
                    {
                        ((IDisposable)guard).Dispose();
                    }
                    ((IDisposable)handle).Dispose();
                }
            }
            return this.m_pClass;
        }

        /// <summary>
        /// Sets m_pPtr and leaves m_pClass null until GetImpObj builds it from GetIntPtr.
        /// </summary>
        internal unsafe McArrowsExtension(global::IMcArrowsExtension* p)
        {
            m_pPtr = (global::IMcObject*)p;
        }

        /// <summary>The branches whose arrows these are.</summary>
        internal unsafe System.Collections.Generic.List<Pelvira.Engine.NativeLeader.Branch> Branches
        {
            // Fetched again on every read, through this class's GetImpObj.
            get { return global::Module1.LeaderOf(GetImpObj()).Branches; }
        }

        /// <summary>The number of the arrow at a point (within the aperture), or -1.</summary>
        public int FindArrowID(Pelvira.Geometry.Point3d pnt, double Apperture)
        {
            // Returns the first branch whose start lies within Apperture, with the boundary
            // included. With Apperture 2, starts at distances 3, 2 and 1 give index 1.
            return Branches.FindIndex(b => b.Start.DistanceTo(pnt) <= Apperture);
        }

        /// <summary>The type of the arrow at a point (within the aperture), or Unknown.</summary>
        public Pelvira.Geometry.Arrows FindArrowType(Pelvira.Geometry.Point3d pnt, double Apperture)
        {
            int id = FindArrowID(pnt, Apperture);
            // Branches is read again here, so the index only fits if the list has not changed
            // since FindArrowID.
            return id < 0 ? Pelvira.Geometry.Arrows.Unknown : Branches[id].Arrow;
        }

        /// <summary>Sets the type of an arrow; false when there is no arrow of the number.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetArrow(Pelvira.Geometry.Arrows arrow, int id)
        {
            // With 3 branches, id 3 or id -1 fails, and so does id 1 with Unknown.
            if (id < 0 || id >= Branches.Count || arrow == Pelvira.Geometry.Arrows.Unknown)
                return false;
            // Assigning through the indexer changes the branch object stored in the list.
            Branches[id].Arrow = arrow;
            return true;
        }

        /// <summary>The types an arrow can take.</summary>
        public System.Collections.Generic.List<Pelvira.Geometry.Arrows> GetAllowedArrows()
        {
            // Keeps the order Enum.GetValues gives, with Unknown removed; each call returns a new
            // list.
            return System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(
                (Pelvira.Geometry.Arrows[])Enum.GetValues(typeof(Pelvira.Geometry.Arrows)), a => a != Pelvira.Geometry.Arrows.Unknown));
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset([MarshalAs(UnmanagedType.U1)] bool bCallFromDispose)
        {
            this.m_pClass = (global::IMcArrowsExtension*)global::System.IntPtr.Zero.ToPointer();
            base.mcs_reset(bCallFromDispose);
        }
    }
}
