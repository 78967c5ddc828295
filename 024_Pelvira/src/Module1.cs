/*
 * Static helpers in Module1 sit between native structures and managed objects, and they fall into
 * five groups. Release functions run a cleanup call and free the memory only when bit 0 of the
 * flags is set. Handle helpers store a GCHandle as a 64-bit integer in the first eight bytes of a
 * native slot. Array helpers copy between native arrays and managed lists, and wrap functions turn
 * native interface pointers into managed wrappers, mapping null to null. Handle slots are used in
 * a fixed order: Alloc first, then Set and Get, then Free, which zeroes the slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using Microsoft.VisualC;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.CustomObjectBase;
using Pelvira.DataServices;
using Pelvira.AplicationServices;
using Pelvira.Mc3D;
using Pelvira.Objects;
using Pelvira.DatabaseServices;
using Pelvira.ReinforcementsObsolete;
using Pelvira.Projects;

#pragma warning disable 0108
#pragma warning disable 0114

unsafe partial class Module1
{
    /// <summary>
    /// Runs olj on self, then releases the storage only when bit 0 of flags is set. With flags 0
    /// the memory stays allocated and the caller still owns it. Self is returned either way, so the
    /// returned pointer must not be dereferenced after a call with bit 0 set.
    /// </summary>
    internal static void* ReleaseConvertorParams(McR2VConvertorParams* self, uint flags)
    {
        olj(self);
        // Only bit 0 is tested, so flags 3 also frees while flags 2 only cleans up. The other
        // release functions below use this same test.
        if ((flags & 1U) != 0U)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Reinterprets both arrays as NativeRecord59 and lets tzd copy source into self. Self is
    /// returned so the call can be used the way an assignment result is used.
    /// </summary>
    [SpecialName]
    internal static mcsGeomEntArray* AssignGeomEntArray(mcsGeomEntArray* self, mcsGeomEntArray* source)
    {
        tzd((NativeRecord59*)self, (NativeRecord59*)source);
        return self;
    }

    /// <summary>
    /// The reactor is passed to ucx as an IMObject, which is the same release path that
    /// ReleaseWindow uses.
    /// </summary>
    internal static void ReleaseNotifyReactor(IMcNotifyReactor* reactor)
    {
        ucx((IMObject*)reactor);
    }

    /// <summary>
    /// Same pattern as ReleaseConvertorParams: olw cleans up, and bit 0 of flags decides whether
    /// the memory is also freed.
    /// </summary>
    internal static void* ReleaseExportFileParams(McExportFileParams* self, uint flags)
    {
        olw(self);
        if ((flags & 1U) != 0U)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Goes through ReleaseWindow, so a project sub window is released by ucx exactly like any
    /// other window.
    /// </summary>
    internal static void ReleaseProjectCtrlSubWindow(IMcProjectCtrlSubWindow* window)
    {
        ReleaseWindow((IMcWindow*)window);
    }

    internal static void ReleaseWindow(IMcWindow* window)
    {
        ucx((IMObject*)window);
    }

    /// <summary>
    /// Turns the raw event arguments into managed objects before passing them to pWnd.OnEvent.
    /// Arguments that are not converted reach the dialog as a boxed ulong and a boxed long.
    /// </summary>
    internal static void DispatchDialogEvent(IMgdBaseDialog pWnd, McsEventsEnum EventCode, ulong EventDependentParam1, long EventDependentParam2)
    {
        object EventDependentParam1_local;
        object EventDependentParam2_local;
        EventDependentParam1_local = EventDependentParam1;
        EventDependentParam2_local = unchecked((long)EventDependentParam2);
        switch (EventCode)
        {
        case (McsEventsEnum)1:
        case (McsEventsEnum)2:
        case (McsEventsEnum)3:
        {
            // For codes 1 to 3, the first argument is treated as a document pointer only when it
            // is above 10000. For example, 5 stays a boxed 5, while a value such as 2000000 is
            // wrapped by WrapDocument.
            if (EventDependentParam1 != 0UL && EventDependentParam1 > 10000)
            {
                EventDependentParam1_local = WrapDocument(unchecked((IMcDocument*)EventDependentParam1));
            }
            break;
        }
        default:
            break;
        }
        // For codes 5 and 6, a nonzero second argument becomes a WindowWrapper. Zero stays a boxed
        // long 0, so the dialog must handle both types.
        if (EventCode == (McsEventsEnum)5 || EventCode == (McsEventsEnum)6)
        {
            if (EventDependentParam2 != 0)
            {
                EventDependentParam2_local = new WindowWrapper(EventDependentParam2);
            }
        }
        // The event code is passed to the dialog as its plain int value.
        pWnd.OnEvent((int)EventCode, EventDependentParam1_local, EventDependentParam2_local);
    }

    /// <summary>
    /// GCHandle.Alloc(object) creates a normal handle, which keeps value reachable until the handle
    /// is freed. Each call therefore needs a matching FreeObjectHandle on the same slot.
    /// </summary>
    internal static NativeBufferHandle* AllocObjectHandle(NativeBufferHandle* handle, object value)
    {
        IntPtr pointer = (IntPtr) GCHandle.Alloc(value: value);
        *(long*)handle = unchecked((long)(void*)pointer);
        return handle;
    }

    /// <summary>
    /// Allocates a new handle to the source's target instead of sharing the source handle. Both
    /// slots must then be freed separately. A zeroed source slot makes the cast to GCHandle throw.
    /// </summary>
    [SpecialName]
    internal static NativeBufferHandle* CopyObjectHandle(NativeBufferHandle* handle, NativeBufferHandle* source)
    {
        IntPtr sourcePointer = new IntPtr(*(long*)source);
        IntPtr copyPointer;
        GCHandle sourceHandle = (GCHandle) sourcePointer;
        IntPtr allocated = (IntPtr) GCHandle.Alloc(value: sourceHandle.Target);
        copyPointer = allocated;
        *(long*)handle = unchecked((long)(void*)copyPointer);
        return handle;
    }

    /// <summary>
    /// Frees the handle, then zeroes the slot. A later Get or a second Free on this slot then fails
    /// at the cast instead of reaching a freed handle.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeObjectHandle(NativeBufferHandle* handle)
    {
        IntPtr pointer = new IntPtr(*(long*)handle);
        GCHandle gcHandle = (GCHandle) pointer;
        gcHandle.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Creates an empty handle whose target is null; SetReactorHandle fills it in later. The
    /// dialog, sub window, grip, custom feature and dynamic property slots start the same way.
    /// </summary>
    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static NullHandle* AllocNullHandle(NullHandle* handle)
    {
        IntPtr pointer = (IntPtr) GCHandle.Alloc(value: null);
        *(long*)handle = unchecked((long)(void*)pointer);
        return handle;
    }

    /// <summary>
    /// Frees the handle and zeroes the slot, so this slot must be given a new handle through
    /// AllocNullHandle before it is used again.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeNullHandle(NullHandle* handle)
    {
        IntPtr pointer = new IntPtr(*(long*)handle);
        GCHandle gcHandle = (GCHandle) pointer;
        gcHandle.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Replaces the target of the existing handle in place. The slot value does not change, so
    /// nothing has to be freed or allocated again.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static NullHandle* SetReactorHandle(NullHandle* handle, McNotifyReactor value)
    {
        IntPtr pointer = new IntPtr(*(long*)handle);
        GCHandle gcHandle = (GCHandle) pointer;
        gcHandle.Target = value;
        return handle;
    }

    /// <summary>
    /// Returns the stored reactor, or null while no target has been set. A target of any other type
    /// makes the cast throw InvalidCastException.
    /// </summary>
    [SecuritySafeCritical]
    internal static McNotifyReactor GetReactorHandle(NullHandle* handle)
    {
        IntPtr pointer = new IntPtr(*(long*)handle);
        GCHandle gcHandle = (GCHandle) pointer;
        return (McNotifyReactor)gcHandle.Target;
    }

    /// <summary>
    /// Starts a dialog slot with a null target. SetDialogHandle must run before GetDialogHandle
    /// returns a dialog.
    /// </summary>
    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static DialogHandle* AllocDialogHandle(DialogHandle* handle)
    {
        IntPtr pointer = (IntPtr) GCHandle.Alloc(value: null);
        *(long*)handle = unchecked((long)(void*)pointer);
        return handle;
    }

    /// <summary>
    /// Frees and zeroes the dialog slot; after this, Get, Read or Set on the slot throw at the
    /// cast.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeDialogHandle(DialogHandle* handle)
    {
        IntPtr pointer = new IntPtr(*(long*)handle);
        GCHandle gcHandle = (GCHandle) pointer;
        gcHandle.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Points the existing handle at value, replacing any earlier dialog without touching the slot.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static DialogHandle* SetDialogHandle(DialogHandle* handle, IMgdBaseDialog value)
    {
        IntPtr pointer = new IntPtr(*(long*)handle);
        GCHandle gcHandle = (GCHandle) pointer;
        gcHandle.Target = value;
        return handle;
    }

    /// <summary>
    /// Returns the dialog stored by SetDialogHandle, or null if none was set.
    /// </summary>
    [SecuritySafeCritical]
    internal static IMgdBaseDialog GetDialogHandle(DialogHandle* handle)
    {
        IntPtr pointer = new IntPtr(*(long*)handle);
        GCHandle gcHandle = (GCHandle) pointer;
        return (IMgdBaseDialog)gcHandle.Target;
    }

    /// <summary>
    /// Reads the slot with the same steps as GetDialogHandle and gives the same result.
    /// </summary>
    [SecuritySafeCritical]
    internal static IMgdBaseDialog ReadDialogHandle(DialogHandle* handle)
    {
        IntPtr pointer = new IntPtr(*(long*)handle);
        GCHandle gcHandle = (GCHandle) pointer;
        return (IMgdBaseDialog)gcHandle.Target;
    }

    /// <summary>
    /// Starts a sub window slot with a null target, to be filled by SetSubWindowHandle.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static SubWindowHandle* AllocSubWindowHandle(SubWindowHandle* handle)
    {
        IntPtr pointer = (IntPtr) GCHandle.Alloc(value: null);
        *(long*)handle = unchecked((long)(void*)pointer);
        return handle;
    }

    /// <summary>
    /// Frees the sub window handle and zeroes the slot.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeSubWindowHandle(SubWindowHandle* handle)
    {
        IntPtr pointer = new IntPtr(*(long*)handle);
        GCHandle gcHandle = (GCHandle) pointer;
        gcHandle.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Points the existing handle at value, replacing any earlier sub window.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static SubWindowHandle* SetSubWindowHandle(SubWindowHandle* handle, IMgdProjectSubWindow value)
    {
        IntPtr pointer = new IntPtr(*(long*)handle);
        GCHandle gcHandle = (GCHandle) pointer;
        gcHandle.Target = value;
        return handle;
    }

    /// <summary>
    /// Returns the stored sub window, or null while the target is unset.
    /// </summary>
    [SecuritySafeCritical]
    internal static IMgdProjectSubWindow GetSubWindowHandle(SubWindowHandle* handle)
    {
        IntPtr pointer = new IntPtr(*(long*)handle);
        GCHandle gcHandle = (GCHandle) pointer;
        return (IMgdProjectSubWindow)gcHandle.Target;
    }

    /// <summary>
    /// Reads the slot with the same steps as GetSubWindowHandle.
    /// </summary>
    [SecuritySafeCritical]
    internal static IMgdProjectSubWindow ReadSubWindowHandle(SubWindowHandle* handle)
    {
        IntPtr pointer = new IntPtr(*(long*)handle);
        GCHandle gcHandle = (GCHandle) pointer;
        return (IMgdProjectSubWindow)gcHandle.Target;
    }

    /// <summary>
    /// Pins nothing; it only keeps value reachable through a normal handle whose address is written
    /// into the slot.
    /// </summary>
    internal static NativeValueHandle2* AllocMethodHandle(NativeValueHandle2* handle, MethodInfo value)
    {
        IntPtr pointer = (IntPtr) GCHandle.Alloc(value: value);
        *(long*)handle = unchecked((long)(void*)pointer);
        return handle;
    }

    /// <summary>
    /// Like CopyObjectHandle, this gives the new slot its own handle to the same MethodInfo, so
    /// each slot is freed on its own.
    /// </summary>
    [SpecialName]
    internal static NativeValueHandle2* CopyMethodHandle(NativeValueHandle2* handle, NativeValueHandle2* source)
    {
        IntPtr sourcePointer = new IntPtr(*(long*)source);
        IntPtr copyPointer;
        GCHandle sourceHandle = (GCHandle) sourcePointer;
        IntPtr allocated = (IntPtr) GCHandle.Alloc(value: sourceHandle.Target);
        copyPointer = allocated;
        *(long*)handle = unchecked((long)(void*)copyPointer);
        return handle;
    }

    /// <summary>
    /// Frees the handle and zeroes the slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeMethodHandle(NativeValueHandle2* handle)
    {
        IntPtr pointer = new IntPtr(*(long*)handle);
        GCHandle gcHandle = (GCHandle) pointer;
        gcHandle.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// A null collection and an empty one both size the native array to 0. Otherwise the array is
    /// sized to Count and filled in enumeration order through the element pointer from ubh. For
    /// example, {7, 8, 9} gives ubi(arr, 3, -1) and then writes positions 0, 1 and 2.
    /// </summary>
    internal static void WriteByteArray(OpaqueRecordTen* arr, ICollection<byte> pValues)
    {
        if (pValues == null)
        {
            ubi(arr, 0, -1);
        }
        else
        {
            ubi(arr, pValues.Count, -1);
            var index = 0;
            // Filling depends on the enumerator yielding exactly Count items, because positions
            // are not checked against the size set above.
            IEnumerator<byte> enumerator = pValues.GetEnumerator();
            if (enumerator.MoveNext())
            {
                do
                {
                    int position = index;
                    index = (index + 1);
                    *ubh(arr, position) = enumerator.Current;
                }
                while (enumerator.MoveNext());
            }
        }
    }

    /// <summary>
    /// Reads the count once from uft and converts each element from tpw with oqd, keeping native
    /// order. A count of 0 gives an empty list.
    /// </summary>
    internal static List<EntityGeometry> ReadEntityGeometries(NativeRecord59* arr)
    {
        int start;
        var count = uft(arr);
        List<EntityGeometry> result = new List<EntityGeometry>(count);
        start = 0;
        for (int index = start; index < count; index = (index + 1))
        {
            result.Add(oqd(tpw(arr, index)));
        }
        return result;
    }

    /// <summary>
    /// Maps a null pointer to null, so callers can pass any native result through without checking
    /// it first.
    /// </summary>
    internal static McDbEntity WrapDbEntity(IMcDbEntity* native)
    {
        if (native != null)
            return new McDbEntity(native);
        return null;
    }

    internal static McDbObject WrapDbObject(IMcDbObject* native)
    {
        if (native != null)
            return new McDbObject(native);
        return null;
    }

    /// <summary>
    /// A plain numeric enum cast: values that are not defined in Standarts pass through unchanged,
    /// with no validation.
    /// </summary>
    internal static Standarts ToStandard(MCS_STANDARD standard)
    {
        return (Standarts)standard;
    }

    /// <summary>
    /// Same sizing and copy order as WriteByteArray, using ufw to size the array and tpp to reach
    /// each element. A null collection gives count 0.
    /// </summary>
    internal static void WriteIntArray(NativeRecord87* arr, ICollection<int> pValues)
    {
        if (pValues == null)
        {
            ufw(arr, 0, -1);
        }
        else
        {
            ufw(arr, pValues.Count, -1);
            var index = 0;
            IEnumerator<int> enumerator = pValues.GetEnumerator();
            if (enumerator.MoveNext())
            {
                do
                {
                    int position = index;
                    index = (index + 1);
                    *tpp(arr, position) = enumerator.Current;
                }
                while (enumerator.MoveNext());
            }
        }
    }

    /// <summary>
    /// Returns null for a null pointer and a new wrapper otherwise, like the other wrap helpers.
    /// </summary>
    internal static McOrfTrajectory WrapTrajectory(IMcTrajectory* native)
    {
        if (native != null)
            return new McOrfTrajectory(native);
        return null;
    }

    internal static McEntity WrapEntity(IMcEntity* native)
    {
        if (native != null)
            return new McEntity(native);
        return null;
    }

    internal static McOrfDistribution WrapDistribution(ISpdsDistribution* native)
    {
        if (native != null)
            return new McOrfDistribution(native);
        return null;
    }

    /// <summary>
    /// Reads the count once from ube and converts each element from ubd with oqp, in order.
    /// </summary>
    internal static List<Polyline3d> ReadPolylines(OpaqueRecordThree* arr)
    {
        int start;
        var count = ube(arr);
        List<Polyline3d> result = new List<Polyline3d>(count);
        start = 0;
        for (int index = start; index < count; index = (index + 1))
        {
            result.Add(oqp(ubd(arr, index)));
        }
        return result;
    }

    internal static McInsertionNode WrapInsertionNode(IMcInsertionNode* native)
    {
        if (native != null)
            return new McInsertionNode(native);
        return null;
    }

    /// <summary>
    /// ubz is evaluated again on every loop test, while the list capacity uses its first value. A
    /// null element pointer becomes a null entry, because WrapObjNode returns null for it.
    /// </summary>
    internal static List<McObjNode> ReadObjNodes(NativeRecord16* arr)
    {
        int start;
        List<McObjNode> nodes = new List<McObjNode>(ubz(arr));
        start = 0;
        for (int index = start; index < ubz(arr); index = (index + 1))
        {
            nodes.Add(WrapObjNode(tqw(uaq(arr, index))));
        }
        return nodes;
    }

    internal static McObjNode WrapObjNode(IMcObjNode* native)
    {
        if (native != null)
            return new McObjNode(native);
        return null;
    }

    internal static McPrjNode WrapPrjNode(IMcPrjNode* native)
    {
        if (native != null)
            return new McPrjNode(native);
        return null;
    }

    /// <summary>
    /// Same shape as ReadObjNodes: uav gives the count, and each element from abah is converted by
    /// tyb and then wrapped. A null element becomes a null list entry.
    /// </summary>
    internal static List<McBasePrjNode> ReadBasePrjNodes(NativeRecord06* arr)
    {
        int start;
        List<McBasePrjNode> nodes = new List<McBasePrjNode>(uav(arr));
        start = 0;
        for (int index = start; index < uav(arr); index = (index + 1))
        {
            nodes.Add(WrapBasePrjNode(tyb(abah(arr, index))));
        }
        return nodes;
    }

    /// <summary>
    /// Sizes the array with ubb, or to 0 for null. Each node is converted by ora and stored by uau
    /// into the slot returned by uaw, at increasing positions from 0.
    /// </summary>
    internal static void WriteBasePrjNodes(NativeRecord06* arr, ICollection<McBasePrjNode> pObjects)
    {
        if (pObjects == null)
        {
            ubb(arr, 0, -1);
        }
        else
        {
            ubb(arr, pObjects.Count, -1);
            var index = 0;
            IEnumerator<McBasePrjNode> enumerator = pObjects.GetEnumerator();
            if (enumerator.MoveNext())
            {
                do
                {
                    int position = index;
                    index = (index + 1);
                    uau(uaw(arr, position), ora(enumerator.Current));
                }
                while (enumerator.MoveNext());
            }
        }
    }

    /// <summary>
    /// uas gives the count on each test. Elements from abag go through ucc and WrapPrjNode, so null
    /// pointers become null entries.
    /// </summary>
    internal static List<McPrjNode> ReadPrjNodes(NativeRecord18* arr)
    {
        int start;
        List<McPrjNode> nodes = new List<McPrjNode>(uas(arr));
        start = 0;
        for (int index = start; index < uas(arr); index = (index + 1))
        {
            nodes.Add(WrapPrjNode(ucc(abag(arr, index))));
        }
        return nodes;
    }

    /// <summary>
    /// uax gives the count on each test. Elements from uay go through tra and WrapInsertionNode.
    /// </summary>
    internal static List<McInsertionNode> ReadInsertionNodes(NativeRecord13* arr)
    {
        int start;
        List<McInsertionNode> nodes = new List<McInsertionNode>(uax(arr));
        start = 0;
        for (int index = start; index < uax(arr); index = (index + 1))
        {
            nodes.Add(WrapInsertionNode(tra(uay(arr, index))));
        }
        return nodes;
    }

    /// <summary>
    /// uaz gives the count on each test. Elements from uba go through ubx and WrapNodeGroup, so the
    /// result can hold null groups.
    /// </summary>
    internal static List<McNodeGroup> ReadNodeGroups(NativeRecord15* arr)
    {
        int start;
        List<McNodeGroup> groups = new List<McNodeGroup>(uaz(arr));
        start = 0;
        for (int index = start; index < uaz(arr); index = (index + 1))
        {
            groups.Add(WrapNodeGroup(ubx(uba(arr, index))));
        }
        return groups;
    }

    internal static McNodeGroup WrapNodeGroup(IMcNodeGroup* native)
    {
        if (native != null)
            return new McNodeGroup(native);
        return null;
    }

    internal static McBasePrjNode WrapBasePrjNode(IMcBasePrjNode* native)
    {
        if (native != null)
            return new McBasePrjNode(native);
        return null;
    }

    /// <summary>
    /// Mirrors WriteBasePrjNodes with ubc for sizing, uat for the slot and orp for converting each
    /// node.
    /// </summary>
    internal static void WritePrjNodes(NativeRecord18* arr, ICollection<McPrjNode> pObjects)
    {
        if (pObjects == null)
        {
            ubc(arr, 0, -1);
        }
        else
        {
            ubc(arr, pObjects.Count, -1);
            var index = 0;
            IEnumerator<McPrjNode> enumerator = pObjects.GetEnumerator();
            if (enumerator.MoveNext())
            {
                do
                {
                    int position = index;
                    index = (index + 1);
                    uar(uat(arr, position), orp(enumerator.Current));
                }
                while (enumerator.MoveNext());
            }
        }
    }

    /// <summary>
    /// Relies on the explicit conversion from Vector3d to McGeVector3d*, then lets uei copy that
    /// vector into self. Self is returned.
    /// </summary>
    internal static McGeVector3d* AssignVector3d(McGeVector3d* self, Vector3d vector)
    {
        McGeVector3d* nativeVector = (McGeVector3d*)vector;
        uei(self, nativeVector);
        return self;
    }

    /// <summary>
    /// ufn cleans up first; bit 0 of flags then decides whether the block itself is freed.
    /// </summary>
    internal static void* ReleaseGkValue(NativeBlock51* self, uint flags)
    {
        ufn(self);
        if ((flags & 1U) != 0U)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// trq cleans up, and the handle is deleted only when bit 0 of flags is set.
    /// </summary>
    internal static void* ReleaseGxValue(NativeHandle44* self, uint flags)
    {
        trq(self);
        if ((flags & 1U) != 0U)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// tqa cleans up, and the storage is freed only when bit 0 is set.
    /// </summary>
    internal static void* ReleaseGfValue(NativeBlock542* self, uint flags)
    {
        tqa(self);
        if ((flags & 1U) != 0U)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// ufz cleans up, and the block is deleted only with bit 0 set.
    /// </summary>
    internal static void* ReleaseGhValue(NativeBlock44* self, uint flags)
    {
        ufz(self);
        if ((flags & 1U) != 0U)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// tya cleans up, and the block is freed only with bit 0 set.
    /// </summary>
    internal static void* ReleaseJaValue(NativeBlock31* self, uint flags)
    {
        tya(self);
        if ((flags & 1U) != 0U)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// ucb cleans up, and the handle is deleted only with bit 0 set.
    /// </summary>
    internal static void* ReleaseGpValue(NativeHandle35* self, uint flags)
    {
        ucb(self);
        if ((flags & 1U) != 0U)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// ucf cleans up, and the block is freed only with bit 0 set.
    /// </summary>
    internal static void* ReleaseGqValue(NativeBlock88* self, uint flags)
    {
        ucf(self);
        if ((flags & 1U) != 0U)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// uby cleans up, and the handle is deleted only with bit 0 set.
    /// </summary>
    internal static void* ReleaseGrValue(NativeHandle15* self, uint flags)
    {
        uby(self);
        if ((flags & 1U) != 0U)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// txh cleans up, and the value is freed only with bit 0 set.
    /// </summary>
    internal static void* ReleaseIwValue(IwValue* self, uint flags)
    {
        txh(self);
        if ((flags & 1U) != 0U)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// ucg cleans up, and the handle is deleted only with bit 0 set.
    /// </summary>
    internal static void* ReleaseGoValue(NativeHandle17* self, uint flags)
    {
        ucg(self);
        if ((flags & 1U) != 0U)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Unlike most release functions here, the memory is released through udn rather than delete
    /// when bit 0 is set.
    /// </summary>
    internal static void* ReleaseBoundBlock(mcsBoundBlock* self, uint flags)
    {
        ufk(self);
        if ((flags & 1U) != 0U)
        {
            udn(self);
        }
        return self;
    }

    /// <summary>
    /// osg cleans up the menu item, and bit 0 of flags decides whether its memory is freed.
    /// </summary>
    internal static void* ReleaseContextMenuItem(McContextMenuItem* self, uint flags)
    {
        osg(self);
        if ((flags & 1U) != 0U)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Reinterprets the 16B block as the 16A layout so that osk can release it.
    /// </summary>
    internal static void ReleasePxWrapper(std.tr1.OpaqueTr1Block16B* self)
    {
        osk((std.tr1.OpaqueTr1Block16A*)self);
    }

    /// <summary>
    /// oso cleans up the entry, and bit 0 of flags decides whether it is freed.
    /// </summary>
    internal static void* ReleaseRefEntry(McRefEntry* self, uint flags)
    {
        oso(self);
        if ((flags & 1U) != 0U)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Caches bit 1 of _eds_GetArrOptions in bnd. For example, options 6 (binary 110) gives bnd
    /// true, and the other readers then give bni false and bnq true. Each reader queries the
    /// options again, so its field holds the value from the time of its own call.
    /// </summary>
    internal static void ReadBndFlag()
    {
        bnd = ((_eds_GetArrOptions() >> 1) & 1) != 0;
    }

    /// <summary>
    /// Tests bit 0. The byte cast keeps the low eight bits, which still include bit 0, so it does
    /// not change the result.
    /// </summary>
    internal static void ReadBniFlag()
    {
        bni = (((byte)_eds_GetArrOptions() & 1U) != 0U);
    }

    /// <summary>
    /// Passes the call straight to the Win32 SendMessageW and returns its result unchanged.
    /// </summary>
    internal static long SendMessage(HWND__* hWnd, uint Msg, ulong wParam, long lParam)
    {
        return SendMessageW(hWnd, Msg, wParam, lParam);
    }

    /// <summary>
    /// Uses ugt for cleanup and, when bit 0 is set, uga instead of delete to free the memory.
    /// </summary>
    internal static void* ReleaseEntityGeometry(McsEntityGeometry* self, uint flags)
    {
        ugt(self);
        if ((flags & 1U) != 0U)
        {
            uga(self);
        }
        return self;
    }

    /// <summary>
    /// Forwards to aazl with the same string and character.
    /// </summary>
    internal static char* wcsrchr(char* _Str, [MarshalAs(UnmanagedType.U2)] char _Ch)
    {
        return aazl(_Str, _Ch);
    }

    /// <summary>
    /// Forwards to GetPrivateProfileIntW. As with the Win32 call, nDefault is returned when the key
    /// is not found in the file.
    /// </summary>
    internal static uint GetPrivateProfileInt(char* lpAppName, char* lpKeyName, int nDefault, char* lpFileName)
    {
        return GetPrivateProfileIntW(lpAppName, lpKeyName, nDefault, lpFileName);
    }

    /// <summary>
    /// Caches bit 2 of the options word in bnq.
    /// </summary>
    internal static void ReadBnqFlag()
    {
        bnq = (((_eds_GetArrOptions() >> 2) & 1) != 0);
    }

    /// <summary>
    /// Returns IsEqualGUID's result, which is nonzero when the two GUIDs match and zero otherwise.
    /// </summary>
    internal static int GuidsEqual(_GUID* guidOne, _GUID* guidOther)
    {
        return IsEqualGUID(guidOne, guidOther);
    }

    /// <summary>
    /// ouf cleans up, and the value is freed only with bit 0 set.
    /// </summary>
    internal static void* ReleaseRValueNew(RValueNew* self, uint flags)
    {
        ouf(self);
        if ((flags & 1U) != 0U)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Cleans up through ReleaseDocValueString before an optional delete, so the string part is
    /// released whatever the flags.
    /// </summary>
    internal static void* ReleaseDocValue(RDocValue* self, uint flags)
    {
        ReleaseDocValueString(self);
        if ((flags & 1U) != 0U)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Treats the value as McsStringW when passing it to ugo.
    /// </summary>
    internal static void ReleaseDocValueString(RDocValue* self)
    {
        ugo((McsStringW*)self);
    }

    /// <summary>
    /// oui cleans up, and uhr releases the memory when bit 0 is set, in place of delete.
    /// </summary>
    internal static void* ReleaseExValue(exValue* self, uint flags)
    {
        oui(self);
        if ((flags & 1U) != 0U)
        {
            uhr(self);
        }
        return self;
    }

    /// <summary>
    /// Caches bit 1 in bxv; the test `&gt; 0` on a single masked bit gives the same result as `!=
    /// 0`.
    /// </summary>
    internal static void ReadBxvFlag()
    {
        bxv = (_eds_GetArrOptions() >> 1 & 1) > 0;
    }

    /// <summary>
    /// Caches bit 0 in bxy.
    /// </summary>
    internal static void ReadBxyFlag()
    {
        bxy = ((byte)_eds_GetArrOptions() & 1U) != 0U;
    }

    /// <summary>
    /// Caches bit 2 in bya.
    /// </summary>
    internal static void ReadByaFlag()
    {
        bya = (_eds_GetArrOptions() >> 2 & 1) > 0;
    }

    /// <summary>
    /// Replaces the target of an object slot made by AllocObjectHandle or CopyObjectHandle without
    /// allocating a new handle.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static NativeBufferHandle* SetObjectHandle(NativeBufferHandle* handle, object value)
    {
        IntPtr pointer = new IntPtr(*(long*)handle);
        GCHandle gcHandle = (GCHandle) pointer;
        gcHandle.Target = value;
        return handle;
    }

    /// <summary>
    /// Returns the target as a plain object, or null after `SetObjectHandle(handle, null)`.
    /// </summary>
    [SecuritySafeCritical]
    internal static object GetObjectHandle(NativeBufferHandle* handle)
    {
        IntPtr pointer = new IntPtr(*(long*)handle);
        GCHandle gcHandle = (GCHandle) pointer;
        return gcHandle.Target;
    }

    /// <summary>
    /// Replaces the MethodInfo held by an existing method slot.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static NativeValueHandle2* SetMethodHandle(NativeValueHandle2* handle, MethodInfo value)
    {
        IntPtr pointer = new IntPtr(*(long*)handle);
        GCHandle gcHandle = (GCHandle) pointer;
        gcHandle.Target = value;
        return handle;
    }

    /// <summary>
    /// Casts the target back to MethodInfo; any other target type throws.
    /// </summary>
    [SecuritySafeCritical]
    internal static MethodInfo GetMethodHandle(NativeValueHandle2* handle)
    {
        IntPtr pointer = new IntPtr(*(long*)handle);
        GCHandle gcHandle = (GCHandle) pointer;
        return (MethodInfo)gcHandle.Target;
    }

    /// <summary>
    /// Caches bit 0 in cab.
    /// </summary>
    internal static void ReadCabFlag()
    {
        cab = (((byte)_eds_GetArrOptions() & 1U) != 0U);
    }

    /// <summary>
    /// Caches bit 2 in cad.
    /// </summary>
    internal static void ReadCadFlag()
    {
        cad = ((_eds_GetArrOptions() >> 2) & 1) != 0;
    }

    /// <summary>
    /// Caches bit 0 in cau.
    /// </summary>
    internal static void ReadCauFlag()
    {
        cau = (((byte)_eds_GetArrOptions() & 1U) != 0U);
    }

    /// <summary>
    /// Caches bit 2 in caw.
    /// </summary>
    internal static void ReadCawFlag()
    {
        caw = ((_eds_GetArrOptions() >> 2) & 1) != 0;
    }

    /// <summary>
    /// ovi cleans up the constraint info, and bit 0 of flags decides whether it is freed.
    /// </summary>
    internal static void* ReleaseConstraintInfo(Mcs2dConstraintInfo* self, uint flags)
    {
        ovi(self);
        if ((flags & 1U) != 0U)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Caches bit 0 in cbl.
    /// </summary>
    internal static void ReadCblFlag()
    {
        cbl = (((byte)_eds_GetArrOptions() & 1U) != 0U);
    }

    /// <summary>
    /// Caches bit 2 in cbn.
    /// </summary>
    internal static void ReadCbnFlag()
    {
        cbn = ((_eds_GetArrOptions() >> 2) & 1) != 0;
    }

    /// <summary>
    /// Does nothing with self.
    /// </summary>
    internal static void NoOpNetBase(IMcNetBase* self)
    {
        // no-op
    }

    /// <summary>
    /// utv cleans up the stopwatch, and bit 0 of flags decides whether it is freed.
    /// </summary>
    internal static void* ReleaseStopWatch(McsStopWatch* self, uint flags)
    {
        utv(self);
        if ((flags & 1U) != 0U)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Reinterprets the calculator as StdPartCore so that ula can clean it up.
    /// </summary>
    internal static void ReleaseStdPartCalculatorCore(McStdPartCalculator* self)
    {
        ula((StdPartCore*)self);
    }

    /// <summary>
    /// Runs the core cleanup above, then frees the calculator only when bit 0 of flags is set.
    /// </summary>
    internal static void* ReleaseStdPartCalculator(McStdPartCalculator* self, uint flags)
    {
        ReleaseStdPartCalculatorCore(self);
        if ((flags & 1U) != 0U)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Does nothing with self.
    /// </summary>
    internal static void NoOpNetFeatureEntity(IMcNet3dFeatureEntity* self)
    {
        // no-op
    }

    /// <summary>
    /// Does nothing with self.
    /// </summary>
    internal static void NoOpSolidCtl(IMc3dSolidCtl* self)
    {
        // no-op
    }

    /// <summary>
    /// Returns true whatever self and Update are.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsUpdatable(CMcNet3dFeatureEntity* self, [MarshalAs(UnmanagedType.U1)] bool Update)
    {
        return true;
    }

    /// <summary>
    /// Hands the error info to upj as NativeRecord27.
    /// </summary>
    internal static void ClearHistItemError(Mc3dHistItemErroInfo* self)
    {
        upj((NativeRecord27*)self);
    }

    /// <summary>
    /// Casts the slot's target to Type; a null target gives null.
    /// </summary>
    [SecuritySafeCritical]
    internal static Type GetTypeHandle(TypeHandle* handle)
    {
        IntPtr pointer = new IntPtr(*(long*)handle);
        GCHandle gcHandle = (GCHandle) pointer;
        return (Type)gcHandle.Target;
    }

    /// <summary>
    /// Starts a grip slot with a null target, to be filled by SetGripHandle.
    /// </summary>
    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static GripHandle* AllocGripHandle(GripHandle* handle)
    {
        IntPtr pointer = (IntPtr) GCHandle.Alloc(value: null);
        *(long*)handle = unchecked((long)(void*)pointer);
        return handle;
    }

    /// <summary>
    /// Frees the grip handle and zeroes the slot.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeGripHandle(GripHandle* handle)
    {
        IntPtr pointer = new IntPtr(*(long*)handle);
        GCHandle gcHandle = (GCHandle) pointer;
        gcHandle.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Points the existing grip handle at value.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static GripHandle* SetGripHandle(GripHandle* handle, McBaseGrip value)
    {
        IntPtr pointer = new IntPtr(*(long*)handle);
        GCHandle gcHandle = (GCHandle) pointer;
        gcHandle.Target = value;
        return handle;
    }

    /// <summary>
    /// Reads the slot's target as McCustomBase; a target of another type throws
    /// InvalidCastException.
    /// </summary>
    [SecuritySafeCritical]
    internal static McCustomBase GetCustomBase(CustomBaseHandle* handle)
    {
        IntPtr pointer = new IntPtr(*(long*)handle);
        GCHandle gcHandle = (GCHandle) pointer;
        return (McCustomBase)gcHandle.Target;
    }

    /// <summary>
    /// Starts a custom feature slot with a null target.
    /// </summary>
    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static CustomFeatureHandle* AllocCustomFeatureHandle(CustomFeatureHandle* handle)
    {
        IntPtr pointer = (IntPtr) GCHandle.Alloc(value: null);
        *(long*)handle = unchecked((long)(void*)pointer);
        return handle;
    }

    /// <summary>
    /// Frees the custom feature handle and zeroes the slot.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeCustomFeatureHandle(CustomFeatureHandle* handle)
    {
        IntPtr pointer = new IntPtr(*(long*)handle);
        GCHandle gcHandle = (GCHandle) pointer;
        gcHandle.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Replaces the feature held by the slot in place.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static CustomFeatureHandle* SetCustomFeatureHandle(CustomFeatureHandle* handle, McCustom3dFeature value)
    {
        IntPtr pointer = new IntPtr(*(long*)handle);
        GCHandle gcHandle = (GCHandle) pointer;
        gcHandle.Target = value;
        return handle;
    }

    /// <summary>
    /// Returns the stored feature, or null while none has been set.
    /// </summary>
    [SecuritySafeCritical]
    internal static McCustom3dFeature GetCustomFeature(CustomFeatureHandle* handle)
    {
        IntPtr pointer = new IntPtr(*(long*)handle);
        GCHandle gcHandle = (GCHandle) pointer;
        return (McCustom3dFeature)gcHandle.Target;
    }

    /// <summary>
    /// Reads the slot with the same steps as GetCustomFeature.
    /// </summary>
    [SecuritySafeCritical]
    internal static McCustom3dFeature ReadCustomFeature(CustomFeatureHandle* handle)
    {
        IntPtr pointer = new IntPtr(*(long*)handle);
        GCHandle gcHandle = (GCHandle) pointer;
        return (McCustom3dFeature)gcHandle.Target;
    }

    /// <summary>
    /// Starts a dynamic property slot with a null target, to be filled by SetDynPropHandle.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static DynPropHandle* AllocDynPropHandle(DynPropHandle* handle)
    {
        IntPtr pointer = (IntPtr) GCHandle.Alloc(value: null);
        *(long*)handle = unchecked((long)(void*)pointer);
        return handle;
    }

    /// <summary>
    /// Frees the dynamic property handle and zeroes the slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeDynPropHandle(DynPropHandle* handle)
    {
        IntPtr pointer = new IntPtr(*(long*)handle);
        GCHandle gcHandle = (GCHandle) pointer;
        gcHandle.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Stores a reference to the dictionary rather than a copy, so later changes to the dictionary
    /// can be seen through this handle.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static DynPropHandle* SetDynPropHandle(DynPropHandle* handle, Dictionary<string, McDynamicProperty> value)
    {
        IntPtr pointer = new IntPtr(*(long*)handle);
        GCHandle gcHandle = (GCHandle) pointer;
        gcHandle.Target = value;
        return handle;
    }
}
