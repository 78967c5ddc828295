/*
 * Wraps a native weld joint as a McCdEntity whose joint, seam and edge-preparation kinds are read
 * and written by name through NativeGet and NativeSet. Their fallbacks are Undefined or
 * pptNoPreparation. The pre-cut geometry list is created empty and stored on its first read, so
 * later reads get what the native object holds. GetImpObj caches a typed native pointer built
 * through a short-lived WeldJointHandle, and mcs_reset clears it so the next call builds it again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Symbols
{
    public class McWeldJoint : McCdEntity
    {
        /// <summary>
        /// This pointer is null until GetImpObj first runs and again after mcs_reset, and it is
        /// kept out of serialized state.
        /// </summary>
        [NonSerialized]
        internal unsafe IMcWeldJoint* m_pClass;

        /// <summary>
        /// The codes are given explicitly; Undefined (0) is the fallback of the JointType getter.
        /// </summary>
        public enum WeldJointTypes
        {
            CornerTwoPlates = 7,
            ButtTwoPlates = 6,
            LapTwoPlates = 5,
            TeeTwoPlates = 4,
            TeeRodWithPlate = 3,
            LapRodWithPlate = 2,
            LapTwoRods = 1,
            Undefined = 0
        }

        /// <summary>
        /// Undefined (0) is the fallback of the SeamType getter.
        /// </summary>
        public enum WeldSeamTypes
        {
            Model = 8,
            ButtTwoSide = 7,
            ButtOneSide = 6,
            CornerTwoSide = 5,
            CornerOneSide = 4,
            BeadJoint = 3,
            TwoSide = 2,
            OneSide = 1,
            Undefined = 0
        }

        public enum WeldPartPreparationTypes
        {
            Standard = 5,
            pptTwoSymmetricChamfersOfOneEdge = 4,
            pptChamferOfOneEdge = 3,
            pptNoChamfer = 2,
            pptHoleCountersinkInPlate = 1,
            pptNoPreparation = 0
        }

        internal unsafe McWeldJoint(IMcWeldJoint* p)
            : base((IMcCdEntity*)p)
        {
        }

        /// <summary>A new weld joint: not yet in a document.</summary>
        public unsafe McWeldJoint() : this((IMcWeldJoint*)null)
        {
        }

        /// <summary>The kind of joint.</summary>
        public WeldJointTypes JointType
        {
            get { return NativeGet("JointType", WeldJointTypes.Undefined); }
            set { NativeSet("JointType", value); }
        }

        /// <summary>The kind of seam.</summary>
        public WeldSeamTypes SeamType
        {
            get { return NativeGet("SeamType", WeldSeamTypes.Undefined); }
            set { NativeSet("SeamType", value); }
        }

        /// <summary>How the parts' edges are prepared.</summary>
        public WeldPartPreparationTypes PreparationType
        {
            get { return NativeGet("PreparationType", WeldPartPreparationTypes.pptNoPreparation); }
            set { NativeSet("PreparationType", value); }
        }

        /// <summary>The geometry of the joined parts before they are cut for the joint (kept by the native joint).</summary>
        public List<EntityGeometry> BeforeCutGeometry
        {
            get
            {
                List<EntityGeometry> geometry = NativeGet<List<EntityGeometry>>("BeforeCutGeometry", null);
                // The assignment inside the call stores the new empty list on the native object
                // and also keeps it in the local, so the list returned is the one just passed to
                // NativeSet.
                if (geometry == null)
                    NativeSet("BeforeCutGeometry", geometry = new List<EntityGeometry>());
                return geometry;
            }
        }

        internal unsafe IMcWeldJoint* GetImpObj()
        {
            WeldJointHandle handle;
            if (m_pClass == null)
            {
                handle = new WeldJointHandle((IUnknown*)this.GetIntPtr());
                // If the conversion throws, the finally block disposes the handle; otherwise the
                // Dispose line after it does, so the handle is disposed once either way.
                var assigned = default(bool);
                try
                {
                    m_pClass = (IMcWeldJoint*)handle;
                    assigned = true;
                }
                finally
                {
                    if (!assigned)
                    {
                        ((IDisposable)handle).Dispose();
                    }
                }
                ((IDisposable)handle).Dispose();
            }
            return m_pClass;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset([MarshalAs(UnmanagedType.U1)] bool bCallFromDispose)
        {
            // Cleared before the base reset, so GetImpObj cannot return the pointer it cached
            // before.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }
    }
}

internal partial class WeldJointHandle : IDisposable
{
    public unsafe IMcWeldJoint* Handle;

    private void _Dispose()
    {
        Release();
    }

    public static unsafe implicit operator IMcWeldJoint*(WeldJointHandle a)
    {
        return a.Handle;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // Both branches end in Release, either directly or through _Dispose.
        if (!disposing)
        {
            Release();
            return;
        }
        _Dispose();
    }

    /// <summary>
    /// Runs the disposing path, then suppresses finalization of the handle.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
