/*
 * Base class of the dimension types shown. It caches its IMcDimension pointer the same lazy way as
 * its subclasses, sets two public static values in its static constructor, and forwards the fits
 * dialog and fit-list placement to Module1.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Pelvira.Dimensions
{
    public partial class McDimension : Pelvira.DatabaseServices.McEntity
    {
        [NonSerialized]
        internal unsafe global::IMcDimension* m_pClass;

        /// <summary>
        /// Holds -1e+100 once the static constructor runs. The field is writable, so an assignment
        /// anywhere changes it for all callers.
        /// </summary>
        public static double UnknownValue;

        /// <summary>
        /// Holds -1 after the static constructor, and it is just as writable as UnknownValue.
        /// </summary>
        public static int UnknownTolerance;


        /// <summary>
        /// Passes p to McEntity as an IMcEntity pointer but leaves m_pClass null, so GetImpObj
        /// fills it from GetIntPtr on first use.
        /// </summary>
        internal unsafe McDimension(global::IMcDimension* p)
            : base((global::IMcEntity*)p)
        {

        }

        /// <summary>
        /// Fills m_pClass only when it is null and returns the cached pointer on later calls.
        /// mcs_reset sets it back to null.
        /// </summary>
        internal unsafe global::IMcDimension* GetImpObj()
        {
            McDimensionHandle handle;
            McDimensionHandle guard = null;
            if (this.m_pClass == null)
            {
                handle = new McDimensionHandle((global::IUnknown*)this.GetIntPtr());
                bool assigned = false;
                try
                {
                    guard = handle;
                    this.m_pClass = guard.DimensionPtr;
                    assigned = true;
                }
                finally
                {
                    if (!assigned)
                    {
                        ((global::System.IDisposable)guard).Dispose();
                    }
                    ((global::System.IDisposable)handle).Dispose();
                }
            }
            return this.m_pClass;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset([MarshalAs(UnmanagedType.U1)] bool bCallFromDispose)
        {
            this.m_pClass = (global::IMcDimension*)global::System.IntPtr.Zero.ToPointer();
            base.mcs_reset(bCallFromDispose);
        }

        /// <summary>
        /// A null dimension throws when GetImpObj is called on it. Any nonzero return from
        /// SelectFitsDlg counts as true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static unsafe bool SelectFitsDialog(global::Pelvira.Dimensions.McDimension dimension, IntPtr hWndOwner)
        {
            // hWndOwner is passed as a raw window pointer, so IntPtr.Zero becomes null.
            return (global::Module1.SelectFitsDlg(dimension.GetImpObj(), (global::HWND__*)((void*)hWndOwner)) != 0) ? true : false;
        }

        public static void PlaceFitsList()
        {
            global::Module1.PlaceFitList();
        }
        /// <summary>
        /// Runs before the first use of any static member, so UnknownTolerance reads -1 and
        /// UnknownValue reads -1e+100 unless they have been reassigned.
        /// </summary>
        static McDimension()
        {
            UnknownTolerance = -1;
            UnknownValue = -1e+100;
        }
    }

}
