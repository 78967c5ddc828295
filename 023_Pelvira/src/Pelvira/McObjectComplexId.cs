using System;

namespace Pelvira
{
    /// <summary>
    /// Complex identificator for some entity inside the model is analog for
    /// mcsComplexWorkID struct. 
    /// In general it allows to identify any entity of the model. 
    /// The use of such complex identificatos dictates the sacred binding 
    /// of the data to the database of the current model is the same model 
    /// in which issued index was. 
    /// 
    /// All identifying information is contained in the graph nodes to the root graph
    /// (immutable graph). 
    /// 
    /// Graph information can be expressed in three forms:
    /// 
    /// 1) The standard (native) a sequence of vertices of the graph:
    ///    ID to clarify the contents of the object, the identifier of the block reference, etc.
    /// 
    /// 2) The rope form: a sequence of ObjectId'ov.
    /// 
    /// 3) Form resulting block inside which is organized rinse: 
    ///    ID the corresponding index ancestor to clarify the object. 
    ///    ID block reference for promoting contents ... etc.
    /// </summary>

    public class McObjectComplexId : IDisposable
    {
        private const ulong NativeSize = 136ul;

        private unsafe mcsComplexWorkID* m_pComplexId;

        public unsafe McObjectComplexId(McObjectComplexId complexId)
        {
            // The native block is a fixed 136 bytes; the same size must be passed to every delete
            // of this memory.
            var memory = (mcsComplexWorkID*)Module1.@new(NativeSize);
            try
            {
                // A failed allocation leaves the pointer null instead of throwing, so later
                // members then operate on a null native pointer.
                if (memory == null) m_pComplexId = null;
                else if ((Object)complexId != null) m_pComplexId = Module1.jiw(memory, complexId.m_pComplexId);
                else m_pComplexId = Module1.jiw(memory);
            }
            catch
            {
                // If initialising the native block throws, the raw allocation is freed here so it
                // does not leak before the object exists.
                Module1.delete((void*)memory, NativeSize);
                throw;
            }
        }

        public unsafe McObjectComplexId()
        {
            var memory = (mcsComplexWorkID*)Module1.@new(NativeSize);
            try
            {
                m_pComplexId = (memory != null) ? Module1.jiw(memory) : null;
            }
            catch
            {
                Module1.delete((void*)memory, NativeSize);
                throw;
            }
        }

        public unsafe McObjectComplexId(mcsComplexWorkID* Id)
        {
            var memory = (mcsComplexWorkID*)Module1.@new(NativeSize);
            try
            {
                // The passed native identifier is copied into memory this object owns; the caller
                // keeps ownership of Id.
                m_pComplexId = (memory != null) ? Module1.jiw(memory, Id) : null;
            }
            catch
            {
                Module1.delete((void*)memory, NativeSize);
                throw;
            }
        }

        /// <summary>
        /// The finalizer frees the native memory when Dispose was never called.
        /// </summary>
        ~McObjectComplexId()
        {
            Dispose(false);
        }

        private unsafe void ReleaseNative()
        {
            // The native object is torn down with hkh before its memory is returned, and the
            // pointer is cleared so a second release does nothing.
            var pThis = m_pComplexId;
            if (pThis != null)
            {
                Module1.hkh(pThis);
                Module1.delete((void*)pThis, NativeSize);
            }
            m_pComplexId = null;
        }

        private unsafe Boolean ReadIsNull()
        {
            var pThis = m_pComplexId; Boolean ganswer = Module1.jqg(pThis); return ganswer;
        }
       
        /// <summary>
        /// Identifier object is empty (entity does not exist). 
        /// </summary>
        public unsafe Boolean IsNull { get { return ReadIsNull(); } }

        private unsafe Boolean ReadIsSubent()
        {
            var pThis = m_pComplexId; Boolean ganswer = Module1.jpc(pThis); return ganswer;
        }
       
        /// <summary>
        /// The identifier is a sequence of subobjects. 
        /// </summary>
        public unsafe Boolean IsSubent { get { return ReadIsSubent(); } }

        private unsafe Boolean ReadIsSimple()
        {
            var pThis = m_pComplexId; Boolean ganswer = Module1.jiu(pThis); return ganswer;
        }
       
        /// <summary>
        /// The identifier of the one that is not subobjects, external references and block references. 
        /// </summary>
        public unsafe Boolean IsSimple { get { return ReadIsSimple(); } }

        private unsafe Boolean ReadIsXref()
        {
            var pThis = m_pComplexId; Boolean ganswer = Module1.jpb(pThis); return ganswer;
        }
       
        /// <summary>
        /// ID points inside an external reference. 
        /// </summary>
        public unsafe Boolean IsXref { get { return ReadIsXref(); } }

        private unsafe SubentType ReadSubentityType()
        {
            var pThis = m_pComplexId; SubentType ganswer = (SubentType)Module1.jox(pThis); return ganswer;
        }
       
        /// <summary>
        /// If the identifier - subobject, the properties are read (written) subentity. 
        /// </summary>
        public unsafe SubentType SubentityType { get { return ReadSubentityType(); } }

        private unsafe SubentData ReadSubentityData()
        {
            var pThis = m_pComplexId; SubentData ganswer = new SubentData(Module1.jow(pThis)); return ganswer;
        }

        private unsafe void WriteSubentityData(SubentData va)
        {
            var pThis = m_pComplexId;
            // A null value clears the subobject data on the native side instead of writing it.
            if ((Object)va != null) Module1.joq(pThis, va.op_Implicit());
            else Module1.jov(Module1.jou(pThis, true));
        }
        
        /// <summary>
        /// If the identifier - subent, the properties of read (write)
        /// subentity. 
        /// </summary>
        public unsafe SubentData SubentityData { get { return ReadSubentityData(); } set { WriteSubentityData(value); } }

        /// <summary>
        /// The hash comes from the native identifier, so it stays consistent with the native
        /// equality used by ==.
        /// </summary>
        private unsafe Int32 ReadHashCode()
        {
            var pThis = m_pComplexId; Int32 ganswer = (Int32)Module1.jha(pThis); return ganswer;
        }

        public override unsafe Int32 GetHashCode() { return ReadHashCode(); }

        /// <summary>
        /// Set the identifier to be empty (entity does not exist). 
        /// </summary>
        public unsafe void SetNull() { var pThis = m_pComplexId; Module1.jor(pThis); }

        private unsafe Boolean ReferToSameBlock(McObjectComplexId other)
        {
            var pThis = m_pComplexId; var pOther = other.m_pComplexId; Boolean ganswer = Module1.joo(pThis, pOther); return ganswer;
        }
        
        /// <summary>
        /// Check the equivalence of standard (native) the simple tables (expand values of one (or more) ObjectId (handle)). 
        /// </summary>
        public unsafe Boolean DoesReferToTheSameBlock(McObjectComplexId idFullOther) { Boolean ganswer = (idFullOther != null) && ReferToSameBlock(idFullOther); return (Boolean)ganswer; }

        private unsafe Boolean OneInvolvesSomeOfOther(McObjectComplexId other)
        {
            var pThis = m_pComplexId; var pOther = other.m_pComplexId; Boolean ganswer = Module1.jop(pThis, pOther); return ganswer;
        }
        
        /// <summary>
        /// Conc and inq have a common part. 
        /// </summary>
        public unsafe Boolean DoesOneInvolveSomeOfOther(McObjectComplexId idFullOther) { Boolean ganswer = (idFullOther != null) && OneInvolvesSomeOfOther(idFullOther); return (Boolean)ganswer; }

        private unsafe Boolean IsEqualTo(McObjectComplexId other)
        {
            var pThis = m_pComplexId; var pOther = other.m_pComplexId; Boolean ganswer = Module1.jqf(pThis, pOther); return ganswer;
        }


        public unsafe static Boolean operator==(McObjectComplexId a, McObjectComplexId b)
        {
            Boolean ga = (Object)a == null, gb = (Object)b == null;
            // Two distinct instances are equal when their native identifiers compare equal, not
            // only when they are the same reference.
            if (!ga && !gb) return Object.ReferenceEquals(a, b) || a.IsEqualTo(b);
            // Exactly one null operand gives false, and two nulls give true.
            Boolean answer = (ga && gb);
            return answer;
        }

        public unsafe static Boolean operator !=(McObjectComplexId a, McObjectComplexId b)
        {
            // This is defined as the negation of ==, so both operators always agree.
            var b2 = (a == b) ? 1 : 0;
            return (Boolean)Convert.ToBoolean(1 - b2);
        }

        /// <summary>
        /// The attribute lets corrupted-state exceptions raised during native release reach this
        /// method.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(Boolean disposing)
        {
            // The native memory is released for both disposing and finalizer calls, because it
            // holds no managed references.
            ReleaseNative();
        }

        public void Dispose()
        {
            Dispose(true);
            // Once the native memory is freed, finalization is skipped since it has nothing left
            // to do.
            GC.SuppressFinalize(this);
        }
    }
}
