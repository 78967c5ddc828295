/*
 * Extends the arrows wrapper with branch editing. Segments are added, counted, removed and given
 * arrows directly in the Branches list inherited from McArrowsExtension. Childs wraps this
 * object's own IMcBaseLeader pointer in a new segment list.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Pelvira.DatabaseServices;

namespace Pelvira.Symbols
{
    public partial class McBaseLeader : McArrowsExtension
    {
        /// <summary>
        /// Hides McArrowsExtension.m_pClass, and each of the two caches is filled separately by its
        /// own GetImpObj.
        /// </summary>
        [NonSerialized]
        internal unsafe global::IMcBaseLeader* m_pClass;

        /// <summary>
        /// p reaches McArrowsExtension's constructor, which stores it in m_pPtr and leaves both
        /// m_pClass fields null.
        /// </summary>
        internal unsafe McBaseLeader(global::IMcBaseLeader* p)
            : base((global::IMcArrowsExtension*)p)
        {

        }

        /// <summary>
        /// Hides the base GetImpObj. Branches still goes through McArrowsExtension.GetImpObj, while
        /// Childs uses this one.
        /// </summary>
        internal unsafe global::IMcBaseLeader* GetImpObj()
        {
            McBaseLeaderHandle handle;
            McBaseLeaderHandle guard = null;
            if (this.m_pClass == null)
            {
                handle = new McBaseLeaderHandle((global::IUnknown*)this.GetIntPtr());
                bool assigned = false;
                try
                {
                    guard = handle;
                    this.m_pClass = guard.BaseLeaderPtr;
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

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset([MarshalAs(UnmanagedType.U1)] bool bCallFromDispose)
        {
            this.m_pClass = (global::IMcBaseLeader*)global::System.IntPtr.Zero.ToPointer();
            // base.mcs_reset clears McArrowsExtension's cached pointer next.
            base.mcs_reset(bCallFromDispose);
        }

        public unsafe McBLSegmentList Childs
        {
            get
            {
                // Builds a new McBLSegmentList on every read, from this object's pointer seen as
                // IMcComponent, with -1 as the second argument.
                return new McBLSegmentList((global::IMcComponent*)this.GetImpObj(), -1);
            }
        }

        /// <summary>Adds a branch from the point it shows to the symbol.</summary>
        public unsafe McBLSegment AddSegment(Pelvira.Geometry.Point3d start, Pelvira.Geometry.Point3d end)
        {
            // Only Start and End are set. The branch is appended, so its index is Count - 1 after
            // the add.
            Pelvira.Engine.NativeLeader.Branch branch = new Pelvira.Engine.NativeLeader.Branch { Start = start, End = end };
            Branches.Add(branch);
            return new McBLSegment(branch);
        }

        /// <summary>The number of branches.</summary>
        public int Count
        {
            get { return Branches.Count; }
        }

        /// <summary>Removes a branch; false when there is no branch of the number.</summary>
        public bool DelSegment(int index)
        {
            if (index < 0 || index >= Branches.Count)
                return false;
            // Later branches move down one place: removing index 0 of three turns old indexes 1
            // and 2 into 0 and 1.
            Branches.RemoveAt(index);
            return true;
        }

        /// <summary>Sets the arrow, with its size, at the start of every branch.</summary>
        public void SetArrows(Pelvira.Geometry.Arrows arrow, int size)
        {
            // Size has no range check, and with no branches nothing changes.
            foreach (Pelvira.Engine.NativeLeader.Branch branch in Branches)
            {
                branch.Arrow = arrow;
                branch.ArrowSize = size;
            }
        }
    }
}
