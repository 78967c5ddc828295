/*
 * Bridges native callers into managed code and carries the module's load, unload and exit
 * bookkeeping. The unit-conversion entry points turn native character pointers into strings, call
 * UnitUtils, and write the results back through the caller's pointers. The mouse hook procedures
 * pass each event to the registered handlers, last-added first, and fall through to the next hook
 * unless one of them marks the event handled. Loading stores a stage message in a GC handle slot
 * and raises ActiveCallCount. On failure the count is rolled back and a ModuleLoadException
 * carries the last stored message, and OnDomainUnload performs the same rollback once, guarded by
 * ExitGuardFlag. A reference-counted lock object and encoded at-exit lists of 32 slots support
 * start-up, and RunFacetTidyNodes frees the facet node list under a shared lock.
 */
using McUnits;
using Pelvira;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using UnitUtils = Pelvira.Units.UnitUtils;

internal partial class Module1
{
    /// <summary>
    /// FixedAddressValueType keeps each of these static fields at one address for the life of the
    /// domain, so native code can keep pointers to them.
    /// </summary>
    [FixedAddressValueType]
    internal static o.Progress.State ProcessProgress;

    [FixedAddressValueType]
    internal static bool IsLoadInProgress;

    [FixedAddressValueType]
    internal static o.Progress.State LoadProgress;

    [FixedAddressValueType]
    internal static o.Progress.State UnloadProgress;

    /// <summary>
    /// Set to 1 by the Interlocked.Exchange in OnDomainUnload, so the exit work there runs at most
    /// once until ResetExitGuardFlag clears it.
    /// </summary>
    [FixedAddressValueType]
    internal static int ExitGuardFlag;

    /// <summary>
    /// While this is zero, OnDomainUnload returns without doing anything.
    /// </summary>
    [FixedAddressValueType]
    internal static int UnloadRegistered;

    [FixedAddressValueType]
    internal static o.Progress.State ExitProgress;

    /// <summary>
    /// Capacity of the app-domain exit list, counted in entries rather than bytes.
    /// </summary>
    [FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;

    /// <summary>
    /// Holds the list start as an EncodePointer value; begin equal to end means the list is empty.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;

    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// Reference count kept by EnterModuleLockRef and ExitModuleLockRef.
    /// </summary>
    [FixedAddressValueType]
    internal static int ModuleLockCount;

    /// <summary>
    /// Raw GCHandle value; GetModuleSlotValue returns null while this is null.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe void* ModuleLockSlot;

    /// <summary>
    /// The returned value is encoded, so it cannot be dereferenced directly.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* EncodePointer(void* Ptr);

    /// <summary>
    /// Bits 0, 1 and 2 of the result feed the Init*Flag methods below.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int _eds_GetArrOptions();

    /// <summary>
    /// Frees native memory; the dispose helpers call it only when bit 0 of their flag argument is
    /// set.
    /// </summary>
    [DllImport("msvcrt.dll", EntryPoint = "??3@YAXPEAX@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* p0);

    /// <summary>
    /// Takes the shared lock with the given id; RunFacetTidyNodes pairs each acquire with
    /// ReleaseSharedLock.
    /// </summary>
    [DllImport("msvcp140.dll", EntryPoint = "__std_tr_acquire_shared_lock_internal", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void AcquireSharedLock(int p0);

    [DllImport("msvcp140.dll", EntryPoint = "__std_tr_release_shared_lock_internal", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void ReleaseSharedLock(int p0);

    [DllImport("USER32.dll", EntryPoint = "CallNextHookEx", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe long CallNextHookEx(HHOOK__* p0, int p1, ulong p2, long p3);

    [DllImport("USER32.dll", EntryPoint = "UnhookWindowsHookEx", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int UnhookWindowsHookEx(HHOOK__* p0);

    /// <summary>
    /// Runs the C runtime's termination cleanup without ending the process.
    /// </summary>
    [DllImport("msvcrt.dll", EntryPoint = "_cexit", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();

    internal static unsafe AnxPointer* IdentityAnxPointer(AnxPointer* a)
    {
        return a;
    }

    /// <summary>
    /// Like the other converter bridges below, this ignores the native converter pointer a and uses
    /// UnitUtils' static methods.
    /// </summary>
    internal static unsafe double GetUnitFactor(CMcUnitConverter* a, MeasureCategory aCategory, Name aFrom, Name aTo)
    {
        return UnitUtils.GetUnitFactor(aCategory, aFrom, aTo);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasValidUnitString(CMcUnitConverter* a, MeasureCategory aCategory, char* stValue)
    {
        return UnitUtils.HasValidUnitString(aCategory, PtrToString(stValue));
    }

    /// <summary>
    /// rValue is written whether the parse succeeds or fails, so callers must check the returned
    /// flag before trusting the value.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ParseAngleString(CMcUnitConverter* a, char* stValue, double* rValue, double rBaseAngle, int iDirection, Name unit, Name defunit)
    {
        var str = PtrToString(stValue);
        bool result;
        double num = 0.0;
        result = UnitUtils.Str2Ang(str, out num, rBaseAngle, iDirection, unit, defunit);
        *((double*)rValue) = num;
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ParseLinearString(CMcUnitConverter* a, char* stValue, double* rValue, Name unit, Name defunit)
    {
        bool result;
        double num = 0.0;
        result = UnitUtils.Str2Lin(PtrToString(stValue), out num, unit, defunit);
        *((double*)rValue) = num;
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ParseAreaString(CMcUnitConverter* a, char* stValue, double* rValue, Name unit, Name defunit)
    {
        var str = PtrToString(stValue);
        bool result;
        double num = 0.0;
        result = UnitUtils.Str2Area(str, out num, unit, defunit);
        *((double*)rValue) = num;
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ParseVolumeString(CMcUnitConverter* a, char* stValue, double* rValue, Name unit, Name defunit)
    {
        var str = PtrToString(stValue);
        bool result;
        double num = 0.0;
        result = UnitUtils.Str2Volume(str, out num, unit, defunit);
        *((double*)rValue) = num;
        return result;
    }

    /// <summary>
    /// Both enum results are written as 32-bit ints through the caller's pointers, and they are
    /// written even when no match is found.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool FindMeasureUnitByDefaultName(CMcUnitConverter* a, char* pMatchString, MeasureCategory* aGroupID, Name* aID)
    {
        bool result;
        Pelvira.Units.Name name;
        Pelvira.Units.MeasureCategory measureCategory;
        result = UnitUtils.FindMeasureUnitByDefaultName(PtrToString(pMatchString), out measureCategory, out name);
        (*(int*)aGroupID) = (int)measureCategory;
        (*(int*)aID) = (int)name;
        return result;
    }

    /// <summary>
    /// Reads bit 1. For example, options 6 (binary 110) give Nxj true, Nxm false (bit 0) and Nxo
    /// true (bit 2); the Oda, Odd and Odf flags use the same three bits in the same way.
    /// </summary>
    internal static void InitNxjFlag()
    {
        HasNxjOption = ((_eds_GetArrOptions() >>> 1) & 1) != 0;
    }

    internal static void InitNxmFlag()
    {
        HasNxmOption = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void InitNxoFlag()
    {
        HasNxoOption = ((_eds_GetArrOptions() >>> 2) & 1) != 0;
    }

    /// <summary>
    /// Runs tmd on a, then frees a only when bit 0 of b is set; with b equal to 0 the caller keeps
    /// the memory. The same address is returned in either case.
    /// </summary>
    internal static unsafe void* DisposeExistingLetters(McTExistingLetters* a, uint b)
    {
        tmd(a);
        if ((b & 1) != 0)
        {
            delete((void*)a);
        }

        return (void*)a;
    }

    internal static void InitOdaFlag()
    {
        HasOdaOption = ((_eds_GetArrOptions() >>> 1) & 1) != 0;
    }

    internal static void InitOddFlag()
    {
        HasOddOption = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void InitOdfFlag()
    {
        HasOdfOption = ((_eds_GetArrOptions() >>> 2) & 1) != 0;
    }

    /// <summary>
    /// With no handle for idHook, this returns false without calling Win32. Otherwise it calls
    /// tmk(idHook, 0) whether or not the unhook succeeded.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnhookMouseHook(int idHook)
    {
        HHOOK__* handle = tmj(idHook);
        bool result = false;

        if (handle != null)
        {
            result = UnhookWindowsHookEx(handle) == 1;

            tmk(idHook, 0);
        }

        return result;
    }

    /// <summary>
    /// A negative nCode must go straight to the next hook without processing. Handlers run from the
    /// end of the invocation list, so for handlers A, B and C added in that order, C runs first. If
    /// C sets Handled, A and B never run and the event is swallowed by returning 1.
    /// </summary>
    internal static unsafe long MouseHookProc(int nCode, ulong wParam, long lParam)
    {
        if (nCode < 0)
        {
            return CallNextHookEx(tmj(7), nCode, wParam, lParam);
        }

        MouseHookHandler mouseHookHandler = WindowsHookService.GetHookProc<MouseHookHandler>(7);
        if (mouseHookHandler != null)
        {
            var invocationList = mouseHookHandler.GetInvocationList();
            var num = invocationList.Length;
            if (num > 0)
            {
                // One info object is shared across the loop, so a Handled flag set by any handler
                // is seen at once.
                var mouseHookInfo = new MouseHookInfo((int)wParam, lParam);
                for (var i = num - 1; i >= 0; i--)
                {
                    ((MouseHookHandler)invocationList[i])(mouseHookInfo);
                    if (mouseHookInfo.Handled)
                    {
                        return 1L;
                    }
                }
            }
        }

        return CallNextHookEx(tmj(7), nCode, wParam, lParam);
    }

    /// <summary>
    /// Follows the same dispatch rules as MouseHookProc, but for slot 14 and the low-level handler
    /// type.
    /// </summary>
    internal static unsafe long LowLevelMouseHookProc(int nCode, ulong wParam, long lParam)
    {
        if (nCode < 0)
        {
            return CallNextHookEx(tmj(14), nCode, wParam, lParam);
        }

        LowLevelMouseHookHandler lowLevelMouseHookHandler = WindowsHookService.GetHookProc<LowLevelMouseHookHandler>(14);
        if (lowLevelMouseHookHandler != null)
        {
            var invocationList = lowLevelMouseHookHandler.GetInvocationList();
            var num = invocationList.Length;
            if (num > 0)
            {
                var lowLevelMouseHookInfo = new LowLevelMouseHookInfo((int)wParam, lParam);
                for (var i = num - 1; i >= 0; i--)
                {
                    ((LowLevelMouseHookHandler)invocationList[i])(lowLevelMouseHookInfo);
                    if (lowLevelMouseHookInfo.Handled)
                    {
                        return 1L;
                    }
                }
            }
        }

        return CallNextHookEx(tmj(14), nCode, wParam, lParam);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsNativeDllMainReasonSet()
    {
        // uint.MaxValue marks the reason as not yet set.
        return __native_dllmain_reason != uint.MaxValue;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsNativeDllMainProcessAttach()
    {
        return __native_dllmain_reason == 1;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsNativeDllMainProcessDetach()
    {
        return __native_dllmain_reason == 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsNativeVcclritReasonSet()
    {
        return __native_vcclrit_reason != uint.MaxValue;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsNativeRuntimeUnloading()
    {
        // Returns true when the DllMain reason is unset, when the vcclrit reason is set, or when
        // the DllMain reason is neither 1 nor 0. For example, a DllMain reason of 1 with an unset
        // vcclrit reason gives false.
        return __native_dllmain_reason == uint.MaxValue || __native_vcclrit_reason != uint.MaxValue || (__native_dllmain_reason != 1 && __native_dllmain_reason != 0);
    }

    /// <summary>
    /// Called by HandleUnloadFailure when the rollback itself throws, so that both the original
    /// exception and the new one are reported.
    /// </summary>
    internal static void ThrowNestedLoadException(Exception innerException, Exception nestedException)
    {
        throw new o.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    internal static void ThrowModuleLoadException(string errorMessage)
    {
        throw new o.ModuleLoadException(errorMessage);
    }

    internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
    {
        throw new o.ModuleLoadException(errorMessage, innerException);
    }

    internal static void RegisterUninitializeHandler(EventHandler handler)
    {
        o.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    /// <summary>
    /// The cookie is unused and the result is always 0.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe int KeepAliveCookie(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    [SecuritySafeCritical]
    internal static bool ShouldRunNativeExit()
    {
        // Combines two paths: tnc() with no unload pending, or tnd() with no start-up pending and
        // a native start-up state of 0.
        return ((tnc() && !UnloadPending) || (tnd() && !StartupPending && __native_startup_state == 0));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsInitializedFlagSet()
    {
        return IsInitialized;
    }

    /// <summary>
    /// Clearing this disables OnDomainUnload, which checks it first.
    /// </summary>
    internal static void ResetUnloadRegistered()
    {
        UnloadRegistered = 0;
    }

    internal static void ResetExitGuardFlag()
    {
        ExitGuardFlag = 0;
    }

    internal static void ClearIsLoadInProgress()
    {
        IsLoadInProgress = false;
    }

    internal static void ResetProcessProgress()
    {
        ProcessProgress = (o.Progress.State)0;
    }

    internal static void ResetUnloadProgress()
    {
        UnloadProgress = (o.Progress.State)0;
    }

    internal static void ResetExitProgress()
    {
        ExitProgress = (o.Progress.State)0;
    }

    internal static void ResetLoadProgress()
    {
        LoadProgress = (o.Progress.State)0;
    }

    /// <summary>
    /// The message is stored before tng() runs, so a failure handler that reads the slot through
    /// GetHandleTargetMessage reports this stage.
    /// </summary>
    [SecurityCritical]
    internal static unsafe void InitDefaultAppDomain(o.LanguageSupport* a)
    {
        SetHandleTarget((GcHandleSlot*)a, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        tng();
    }

    /// <summary>
    /// Records the stage message first, then subscribes OnDomainUnload to module uninitialization.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void RegisterUnloadEvents(o.LanguageSupport* a)
    {
        SetHandleTarget((GcHandleSlot*)a, "The C++ module failed to load during registration for the unload events.\n");
        RegisterUninitializeHandler(OnDomainUnload);
    }

    [SecurityCritical]
    internal static void RunAppExitCallback()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// The exit callbacks run before the pending flags are cleared. _cexit runs only when
    /// ShutdownNeeded is set, and that flag is then cleared. The cookie is unused and the result is
    /// always 0.
    /// </summary>
    [SecurityCritical]
    internal static unsafe int RunNativeExitCallbacks(void* cookie)
    {
        _exit_callback();
        UnloadPending = false;
        if (ShutdownNeeded)
        {
            _cexit();
            __native_startup_state = 0;
            ShutdownNeeded = false;
        }

        StartupPending = false;
        return 0;
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [PrePrepareMethod]
    internal static void OnDomainUnload(object source, EventArgs arguments)
    {
        // Exchange returns the old value, so only the first caller that finds the flag at 0
        // continues.
        if (UnloadRegistered != 0 && Interlocked.Exchange(ref ExitGuardFlag, 1) == 0)
        {
            // The decrement result is captured before the exit callback runs; tnx runs only when
            // the count reaches zero (for example, 1 becomes 0, but 2 becomes 1 and tnx is
            // skipped).
            bool result = Interlocked.Decrement(ref ActiveCallCount) == 0;
            RunAppExitCallback();
            if (result)
            {
                tnx();
            }
        }
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void HandleUnloadFailure(o.LanguageSupport* a, Exception innerException)
    {
        // Performs the same rollback as OnDomainUnload but without the guard flag. Any exception
        // raised during the rollback is wrapped, together with the original one, into a nested
        // load exception.
        try
        {
            bool result = Interlocked.Decrement(ref ActiveCallCount) == 0;
            RunAppExitCallback();
            if (result)
            {
                tnx();
            }
        }
        catch (Exception innerException2)
        {
            ThrowNestedLoadException(innerException, innerException2);
            return;
        }
        catch
        {
            ThrowNestedLoadException(innerException, null);
        }
    }

    [SecurityCritical]
    internal static unsafe o.LanguageSupport* AllocateHandleSlot(o.LanguageSupport* a)
    {
        // Allocates a GC handle into the slot and returns the same pointer so calls can be
        // chained.
        AllocGcHandle((GcHandleSlot*)a);
        return a;
    }

    [SecurityCritical]
    internal static unsafe void FreeHandleSlot(o.LanguageSupport* a)
    {
        FreeGcHandle((GcHandleSlot*)a);
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void LoadNativeModule(o.LanguageSupport* a)
    {
        // flag records whether ActiveCallCount was raised, so the rollback decrements only a count
        // this call incremented.
        bool flag = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            SetHandleTarget((GcHandleSlot*)a, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                Interlocked.Increment(ref ActiveCallCount);
                flag = true;
            }

            tnu((o.LanguageSupport*)a);
        }
        catch (Exception innerException)
        {
            if (flag)
            {
                HandleUnloadFailure((o.LanguageSupport*)a, innerException);
            }

            // The message is whatever stage last called SetHandleTarget on the slot. This line
            // always throws unless HandleUnloadFailure has already thrown its nested exception.
            ThrowModuleLoadException(GetHandleTargetMessage((GcHandleSlot*)a), innerException);
            return;
        }
        catch
        {
            if (flag)
            {
                HandleUnloadFailure((o.LanguageSupport*)a, null);
            }

            ThrowModuleLoadException(GetHandleTargetMessage((GcHandleSlot*)a), null);
        }
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe GcHandleSlot* AllocGcHandle(GcHandleSlot* a)
    {
        // The handle starts with a null target and is stored as a 64-bit value in the slot's first
        // eight bytes.
        IntPtr intPtr = (nint)GCHandle.Alloc(null);
        (*(long*)a) = (long)intPtr.ToPointer();
        return a;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeGcHandle(GcHandleSlot* a)
    {
        IntPtr value = new IntPtr(*(long*)a);
        ((GCHandle)value).Free();
        (*(long*)a) = 0L;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe GcHandleSlot* SetHandleTarget(GcHandleSlot* a, string t)
    {
        IntPtr value = new IntPtr(*(long*)a);
        GCHandle handle = (GCHandle)value;
        // Replaces the previous target, so only the latest stage message is kept.
        handle.Target = t;
        return a;
    }

    [SecuritySafeCritical]
    internal static unsafe string GetHandleTargetMessage(GcHandleSlot* a)
    {
        IntPtr value = new IntPtr(*(long*)a);
        // Returns null when no message has been stored.
        return (string)((GCHandle)value).Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe ValueType GetModuleSlotValue()
    {
        if (ModuleLockSlot != null)
        {
            IntPtr value = new IntPtr(ModuleLockSlot);
            // Returns the GCHandle itself, boxed, not the object it targets.
            return (ValueType)GCHandle.FromIntPtr(value);
        }

        return null;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void SetModuleSlotValue(object value)
    {
        // The raw slot is cleared before tok(value) runs.
        ModuleLockSlot = null;
        tok(value);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static bool HasModuleLock()
    {
        return tom() != null;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void EnterModuleLockRef()
    {
        // The first reference creates the lock object and starts the count from 0, so the first
        // call leaves ModuleLockCount at 1 and a second call leaves it at 2.
        if (!HasModuleLock())
        {
            SetModuleSlotValue(new object());
            ModuleLockCount = 0;
        }

        ModuleLockCount++;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void ExitModuleLockRef()
    {
        ModuleLockCount--;
        // tonight() is not called; ton() runs only when the last reference is dropped.
        if (ModuleLockCount == 0)
        {
            ton();
        }
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void LockModule()
    {
        // Monitor requires UnlockModule to be called on the same thread that entered.
        Monitor.Enter(tom());
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void UnlockModule()
    {
        Monitor.Exit(tom());
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryLockModule()
    {
        bool result = false;
        // Locks only when the lock object exists and reports whether it did; TryUnlockModule
        // mirrors this.
        if (HasModuleLock())
        {
            LockModule();
            result = true;
        }

        return result;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryUnlockModule()
    {
        bool result = false;
        if (HasModuleLock())
        {
            UnlockModule();
            result = true;
        }

        return result;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryEnterInitLock()
    {
        // Always adds a reference, even when the method then returns false; ExitInitLock drops
        // that reference.
        EnterModuleLockRef();
        return HasModuleLock();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void ExitInitLock()
    {
        ExitModuleLockRef();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe int _initatexit_m()
    {
        const bool flag = true;
        int result = 0;
        if (TryEnterInitLock() == flag)
        {
            // 256 bytes hold 32 entries of eight bytes each, matching the size set below; begin
            // equal to end marks the list as empty.
            IntPtr intPtr = Marshal.AllocHGlobal(256);
            AtExitBegin = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
            AtExitEnd = AtExitBegin;
            AtExitListSize = 32uL;
            // Returns 1 only when the lock object exists and 0 otherwise, whereas
            // _initatexit_app_domain returns 1 in every case.
            result = 1;
        }

        return result;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe int _initatexit_app_domain()
    {
        const bool flag = true;
        if (TryEnterInitLock() == flag)
        {
            IntPtr intPtr = Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32uL;
        }

        return 1;
    }

    internal static unsafe void RunFacetTidyNodes()
    {
        var flag = false;
        int lockId = 0;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                AcquireSharedLock(lockId);
                flag = true;
            }

            while (FacetListHead != null)
            {
                std._Fac_node* fac_ = FacetListHead;
                // The next pointer sits in the node's first eight bytes and is read before the
                // node is freed.
                FacetListHead = (std._Fac_node*)(*(long*)FacetListHead);
                // Flag 1 makes FreeFacNode delete the node after tidying it.
                _ = FreeFacNode(fac_, 1u);
            }
        }
        finally
        {
            if (flag)
            {
                ReleaseSharedLock(lockId);
            }
        }
    }

    internal static unsafe void* FreeFacNode(std._Fac_node* a, uint b)
    {
        // Runs toz on a and deletes a only when bit 0 of b is set, in the same way as
        // DisposeExistingLetters.
        toz(a);
        if ((b & 1) != 0)
        {
            delete((void*)a);
        }

        return (void*)a;
    }

    internal static unsafe void OnFacTidyRegistered(std._Fac_tidy_reg_t* a)
    {
        RunFacetTidyNodes();
    }

    internal static unsafe void RegisterFacTidy()
    {
        // Registers TidyFacetCallback on the app-domain exit list, so the facet nodes are freed
        // when the domain exits.
        _atexit_m_appdomain((delegate*<void>)(&TidyFacetCallback));
    }

    internal static void TidyFacetCallback()
    {
        RunFacetTidyNodes();
    }

    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle()
    {
        return typeof(o.ThisModule).Module.ModuleHandle;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
    {
        // The pointer's value is read as a metadata token, truncated to int and resolved in this
        // module, and the method's native entry point is returned.
        IntPtr functionPointer = GetThisModuleHandle().ResolveMethodHandle((int)(nint)methodToken).GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
}
