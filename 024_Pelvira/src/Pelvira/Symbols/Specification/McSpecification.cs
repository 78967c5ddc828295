/*
 * Managed wrappers and plain data holders for a specification subsystem. Several classes hold an
 * unmanaged interface pointer and share one disposal pattern: public Dispose() calls
 * Dispose(true), which goes through a guarded _Dispose that calls Release at most once per flag,
 * while Dispose(false) calls Release directly. The entity-backed classes fetch their typed native
 * pointer lazily in GetImpObj through a short-lived handle object and cache it until mcs_reset
 * clears it. Many public methods are convenience overloads that forward to fuller overloads with
 * fixed default arguments.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Renlelia.Types.Generics;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Symbols;

namespace Pelvira.Symbols.Specification
{
    /// <summary>
    /// Holds a performance number and a single character, with public properties that read and
    /// write the internal fields directly and do no validation.
    /// </summary>
    public class SpecPerformanceItem
    {
        internal int iPN;

        internal char chL;

        public int iPerfomanceNumber
        {
            get
            {
                return iPN;
            }
            set
            {
                iPN = value;
            }
        }

        public char chLit
        {
            // The U2 marshalling on the getter's return and the setter's parameter makes the
            // character cross an interop boundary as a two-byte unsigned value.
            [return: MarshalAs(UnmanagedType.U2)]
            get
            {
                return chL;
            }
            [param: MarshalAs(UnmanagedType.U2)]
            set
            {
                chL = value;
            }
        }
    }
}

namespace Pelvira.Symbols.Specification
{
    /// <summary>
    /// Four string fields exposed through matching properties; every field starts as null until it
    /// is set.
    /// </summary>
    public class SpecStampInfo
    {
        internal string m_strSysName;

        internal string m_strLocName;

        internal string m_strDesc;

        internal string m_strCont;

        public string SysName
        {
            get
            {
                return m_strSysName;
            }
            set
            {
                m_strSysName = value;
            }
        }

        public string LocName
        {
            get
            {
                return m_strLocName;
            }
            set
            {
                m_strLocName = value;
            }
        }

        public string Description
        {
            get
            {
                return m_strDesc;
            }
            set
            {
                m_strDesc = value;
            }
        }

        public string Content
        {
            get
            {
                return m_strCont;
            }
            set
            {
                m_strCont = value;
            }
        }
    }
}

namespace Pelvira.Symbols.Specification
{
    public partial class SpecRecord : IDisposable
    {
        /// <summary>
        /// Raw pointer to the native record object; Release works on it, and the IDisposable
        /// members below decide when Release is reached.
        /// </summary>
        internal unsafe IRecord* m_pRec;

        /// <summary>
        /// Set only by _Dispose after Release, so repeated Dispose calls do not release twice.
        /// </summary>
        internal bool m_bIsDisposed;

        /// <summary>
        /// Guarded release: the first call runs Release and sets the flag, and later calls do
        /// nothing.
        /// </summary>
        private void _Dispose()
        {
            if (!m_bIsDisposed)
            {
                Release();
                m_bIsDisposed = true;
            }
        }

        /// <summary>
        /// With disposing false, Release runs directly and the m_bIsDisposed check is skipped; with
        /// true, release goes through the once-only _Dispose path.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (!disposing)
            {
                Release();
                return;
            }
            _Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime not to finalize this object, because Dispose(true) has already run
            // the release path.
            GC.SuppressFinalize(this);
        }
    }
}

namespace Pelvira.Symbols.Specification
{
    /// <summary>
    /// Links an object id to a record id plus two parallel lists, attribute ids and their values,
    /// which the class itself does not keep in step.
    /// </summary>
    public class SpecObjectInfo
    {
        internal McObjectId m_idObject;

        internal int m_iRecordId;

        /// <summary>
        /// No constructor or initializer creates this list, so it stays null until a caller assigns
        /// one.
        /// </summary>
        internal System.Collections.Generic.List<int> m_iAttrIds;

        internal System.Collections.Generic.List<object> m_varAttrValues;

        public McObjectId idObject
        {
            get
            {
                return m_idObject;
            }
            set
            {
                m_idObject = value;
            }
        }

        public int iRecordId
        {
            get
            {
                return m_iRecordId;
            }
            set
            {
                m_iRecordId = value;
            }
        }

        public System.Collections.Generic.List<int> iAttrIds
        {
            get
            {
                return m_iAttrIds;
            }
            set
            {
                m_iAttrIds = value;
            }
        }

        public System.Collections.Generic.List<object> varAttrValues
        {
            get
            {
                return m_varAttrValues;
            }
            set
            {
                m_varAttrValues = value;
            }
        }

        /// <summary>
        /// Record id -1 marks info that is not yet tied to a record; the object id keeps its type's
        /// default and both lists stay null.
        /// </summary>
        public SpecObjectInfo()
        {
            m_iRecordId = -1;
        }
    }
}

namespace Pelvira.Symbols.Specification
{
    public class SpecLeaderItemInfo
    {
        public int iPosition;

        public int iRecordId;

        public McObjectId idObject;

        public string strOutInfo;

        public string strName;

        public bool bVisible;

        public int iOldOffset;

        public int iCountForLeader;

        /// <summary>
        /// Position and record id start at -1 as "not yet assigned" markers; the item starts
        /// visible with zero offset and zero leader count.
        /// </summary>
        public SpecLeaderItemInfo()
        {
            iPosition = -1;
            iRecordId = -1;
            bVisible = true;
            iOldOffset = 0;
            iCountForLeader = 0;
        }
    }
}

namespace Pelvira.Symbols.Specification
{
    public class SpecLeaderInfo
    {
        public string strFormat;

        public McObjectId idLeader;

        public System.Collections.Generic.Dictionary<int, string> RecordIDToZone;

        public System.Collections.Generic.List<Pelvira.Symbols.Specification.SpecLeaderItemInfo> items;

        /// <summary>
        /// No field initializers exist, so both null checks are true at construction and both
        /// collections are always created empty; strFormat stays null.
        /// </summary>
        public SpecLeaderInfo()
        {
            if (items == null)
            {
                items = new System.Collections.Generic.List<Pelvira.Symbols.Specification.SpecLeaderItemInfo>();
            }
            if (RecordIDToZone == null)
            {
                RecordIDToZone = new System.Collections.Generic.Dictionary<int, string>();
            }
        }
    }
}

namespace Pelvira.Symbols.Specification
{
    public partial class SpecLinkedFileManager : IDisposable
    {
        internal unsafe ILinkedFileManager* m_pFM;

        internal bool m_bIsDisposed;

        private void _Dispose()
        {
            if (!m_bIsDisposed)
            {
                Release();
                m_bIsDisposed = true;
            }
        }

        /// <summary>
        /// Convenience overload that forwards to the four-argument Open with McObjectId.Null as the
        /// key and true as the last flag, returning that call's int result.
        /// </summary>
        public int Open(string filename, DateTime dt)
        {
            var idKey = McObjectId.Null;
            return Open(filename, dt, idKey, true);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (!disposing)
            {
                Release();
                return;
            }
            _Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

namespace Pelvira.Symbols.Specification
{
    public class SpecPartPosNumInfo
    {
        public int iContinPosition;

        public int iPositionIncrease;

        public int iPartitionSkip;
    }
}

namespace Pelvira.Symbols.Specification
{
    public class SpecTableExportParams
    {
        public double idFirstSheet;

        public double idNextSheet;

        public bool bUpdateSheets;

        public bool bSelectByRect;

        public bool bExportOnClose;
    }
}

namespace Pelvira.Symbols.Specification
{
    public partial class SpecStyle : IDisposable
    {
        internal unsafe ISpecificationStyle* m_pSS;

        internal bool m_bIsDisposed;

        private void _Dispose()
        {
            if (!m_bIsDisposed)
            {
                Release();
                m_bIsDisposed = true;
            }
        }

        /// <summary>
        /// Each overload in this group forwards to a fuller overload, appending true as its last
        /// argument.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsFieldVisible(int fieldId)
        {
            return IsFieldVisible(fieldId, true);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetFieldVisible(int fieldId, [MarshalAs(UnmanagedType.U1)] bool bShownAsSpc)
        {
            return SetFieldVisible(fieldId, bShownAsSpc, true);
        }

        public int GetFieldWidth(int fieldId)
        {
            return GetFieldWidth(fieldId, true);
        }

        /// <summary>
        /// Returns whatever the four-argument InsertPartition returns for the given index,
        /// partition id and name.
        /// </summary>
        public int InsertPartition(int index, int iPartId, string szName)
        {
            return InsertPartition(index, iPartId, szName, true);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetPartitionHasPositions(int iPartId)
        {
            return SetPartitionHasPositions(iPartId, true);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (!disposing)
            {
                Release();
                return;
            }
            _Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

namespace Pelvira.Symbols.Specification
{
    public partial class McSpecification : System.IDisposable
    {
        internal unsafe ISpcBase* m_pSpec;

        internal bool m_bIsDisposed;

        private void _Dispose()
        {
            if (!m_bIsDisposed)
            {
                Release();
                m_bIsDisposed = true;
            }
        }

        /// <summary>
        /// Forwards with null as the third argument, so the call uses only the target record and
        /// the source record index.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Copy(SpecRecord pRecordTo, int iRecordFrom)
        {
            return Copy(pRecordTo, iRecordFrom, null);
        }

        /// <summary>
        /// Forwards with 0u as the second argument; the list of ints comes from the two-argument
        /// Select.
        /// </summary>
        public List<int> Select(SpecSelectionType type)
        {
            return Select(type, 0u);
        }

        /// <summary>
        /// Forwards with -1 as the second argument to the two-argument SortPartition.
        /// </summary>
        public void SortPartition(int iPartition)
        {
            SortPartition(iPartition, -1);
        }

        /// <summary>
        /// Adds -2 as the fifth argument and returns the five-argument result.
        /// </summary>
        public int FindRecord(string szName, string szMark, int iPerfNum, [MarshalAs(UnmanagedType.U1)] bool bObjectLink)
        {
            return FindRecord(szName, szMark, iPerfNum, bObjectLink, -2);
        }

        /// <summary>
        /// Same as the four-argument overload with bObjectLink false; both end in the five-argument
        /// call with -2.
        /// </summary>
        public int FindRecord(string szName, string szMark, int iPerfNum)
        {
            return FindRecord(szName, szMark, iPerfNum, false, -2);
        }

        /// <summary>
        /// Trace: FindObjectLinkedRecord(n, m, p) calls FindRecord(n, m, p, true), which calls
        /// FindRecord(n, m, p, true, -2).
        /// </summary>
        public int FindObjectLinkedRecord(string szName, string szMark, int iPerfNum)
        {
            return FindRecord(szName, szMark, iPerfNum, true);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (!disposing)
            {
                Release();
                return;
            }
            _Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

namespace Pelvira.Symbols.Specification
{
    public partial class McSpecificationObject : McEntity
    {
        [NonSerialized]
        internal unsafe IMcSpecificationObject* m_pClass;

        /// <summary>
        /// Passes the same native pointer to McEntity as its base interface; the typed pointer
        /// m_pClass is not set here and is filled later by GetImpObj.
        /// </summary>
        internal unsafe McSpecificationObject(IMcSpecificationObject* p)
            : base((IMcEntity*)p)
        {
        }

        /// <summary>
        /// Lazily fetches and caches the typed native pointer. When m_pClass is null it wraps the
        /// entity's IUnknown in a handle, takes the typed pointer via the handle's implicit
        /// conversion, then disposes the handle. Later calls return the cached pointer without
        /// creating a handle.
        /// </summary>
        internal unsafe IMcSpecificationObject* GetImpObj()
        {
            SpecificationObjectHandle handle;
            if (m_pClass == null)
            {
                // The handle is built from the entity's raw IUnknown obtained through GetIntPtr.
                handle = new SpecificationObjectHandle((IUnknown*)this.GetIntPtr());
                var assigned = default(bool);
                try
                {
                    // Uses SpecificationObjectHandle's implicit operator, which returns the
                    // handle's Handle field.
                    m_pClass = (IMcSpecificationObject*)handle;
                    assigned = true;
                }
                finally
                {
                    // If the assignment throws, the handle is disposed here; otherwise it is
                    // disposed just after the try block, so each path disposes it once.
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
            // Clearing the cached pointer before the base reset makes the next GetImpObj call
            // fetch a fresh pointer instead of returning a stale one.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }
    }
}

internal partial class SpecificationObjectHandle : IDisposable
{
    /// <summary>
    /// Typed native pointer exposed through the implicit conversion operator below.
    /// </summary>
    public unsafe IMcSpecificationObject* Handle;

    private void _Dispose()
    {
        // Unlike the record, style and manager wrappers, this class has no disposed flag, so each
        // call to _Dispose reaches Release.
        Release();
    }

    /// <summary>
    /// Lets a handle be used wherever an IMcSpecificationObject pointer is expected, as the cast in
    /// McSpecificationObject.GetImpObj does.
    /// </summary>
    public static unsafe implicit operator IMcSpecificationObject*(SpecificationObjectHandle a)
    {
        return a.Handle;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (!disposing)
        {
            Release();
            return;
        }
        _Dispose();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

namespace Pelvira.Symbols.Specification
{
    public partial class McSpecLeader : McEntity
    {
        [NonSerialized]
        internal unsafe IMcSpcLeader* m_pClass;

        internal unsafe McSpecLeader(IMcSpcLeader* p)
            : base((IMcEntity*)p)
        {
        }

        /// <summary>
        /// Same lazy fetch-and-cache scheme as McSpecificationObject.GetImpObj, using
        /// SpcLeaderHandle and the IMcSpcLeader interface.
        /// </summary>
        internal unsafe IMcSpcLeader* GetImpObj()
        {
            SpcLeaderHandle handle;
            if (m_pClass == null)
            {
                handle = new SpcLeaderHandle((IUnknown*)this.GetIntPtr());
                var assigned = default(bool);
                try
                {
                    m_pClass = (IMcSpcLeader*)handle;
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
            // Drops the cached leader pointer so it is fetched again on the next GetImpObj.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }

        /// <summary>
        /// Parameterless form that forwards SpecLeaderHeadType.SL_HEAD_LINE to the one-argument
        /// setHeadType.
        /// </summary>
        public void setHeadType()
        {
            setHeadType(SpecLeaderHeadType.SL_HEAD_LINE);
        }

        /// <summary>
        /// Parameterless form that forwards SpecLeaderOriginType.SL_ORIGIN_LINE to the one-argument
        /// setOriginType.
        /// </summary>
        public void setOriginType()
        {
            setOriginType(SpecLeaderOriginType.SL_ORIGIN_LINE);
        }

        /// <summary>
        /// Forwards with true as the second argument and returns that call's result.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool UpdateSpecification(McSpecification Spec)
        {
            return UpdateSpecification(Spec, true);
        }
    }
}

internal partial class SpcLeaderHandle : IDisposable
{
    /// <summary>
    /// Typed leader pointer read by the implicit operator below.
    /// </summary>
    public unsafe IMcSpcLeader* Handle;

    private void _Dispose()
    {
        Release();
    }

    public static unsafe implicit operator IMcSpcLeader*(SpcLeaderHandle a)
    {
        return a.Handle;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (!disposing)
        {
            Release();
            return;
        }
        _Dispose();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

namespace Pelvira.Symbols.Specification
{
    public static class SpecUtils
    {
        /// <summary>
        /// Passes null for both arguments of Module1.EraseDocSpec and turns its int result into an
        /// hresult through Module1.IntToHresult.
        /// </summary>
        public static unsafe hresult EraseCurDocSpec()
        {
            return Module1.IntToHresult(Module1.EraseDocSpec(null, null));
        }
    }
}

namespace Pelvira.Symbols.Specification
{
    /// <summary>
    /// Derives from McObject rather than McEntity and declares no constructor, but uses the same
    /// cached-pointer scheme as the entity wrappers.
    /// </summary>
    public class McSpecNativeCodeUtilities : McObject
    {
        [NonSerialized]
        internal unsafe IMcSpecNativeCodeUtilities* m_pClass;

        /// <summary>
        /// On first use wraps this object's IUnknown in a SpecNativeCodeUtilitiesHandle, takes the
        /// typed pointer through its implicit conversion, disposes the handle, and caches the
        /// pointer.
        /// </summary>
        internal unsafe IMcSpecNativeCodeUtilities* GetImpObj()
        {
            SpecNativeCodeUtilitiesHandle handle;
            if (m_pClass == null)
            {
                handle = new SpecNativeCodeUtilitiesHandle((IUnknown*)this.GetIntPtr());
                var assigned = default(bool);
                try
                {
                    m_pClass = (IMcSpecNativeCodeUtilities*)handle;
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
            // Resetting the cache before the base reset forces the next GetImpObj to build a new
            // handle.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }
    }
}

internal partial class SpecNativeCodeUtilitiesHandle : IDisposable
{
    public unsafe IMcSpecNativeCodeUtilities* Handle;

    private void _Dispose()
    {
        Release();
    }

    /// <summary>
    /// Returns the Handle field, so converting a handle gives its stored pointer.
    /// </summary>
    public static unsafe implicit operator IMcSpecNativeCodeUtilities*(SpecNativeCodeUtilitiesHandle a)
    {
        return a.Handle;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (!disposing)
        {
            Release();
            return;
        }
        _Dispose();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
