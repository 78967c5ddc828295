/*
 * Lets subscribers add controls to a room's form, and reaches the room's native interface.
 * Fire_OnShowForm hands OnShowFormEventArgs to the shared OnShowForm handlers. GetImpObj gets the
 * native room pointer through a RoomHandle once, and keeps it in m_pClass until mcs_reset clears
 * it.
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

namespace Pelvira.Architecture
{
    public class OnShowFormEventArgs : EventArgs
    {
        /// <summary>
        /// Starts empty; OnShowForm handlers add their objects to it.
        /// </summary>
        public System.Collections.Generic.List<object> controlList;

        public OnShowFormEventArgs()
        {
            controlList = new System.Collections.Generic.List<object>();
        }
    }
}

namespace Pelvira.Architecture
{
    public partial class McRoom : McSquare
    {
        [NonSerialized]
        internal unsafe IMcRoom* m_pClass;

        /// <summary>
        /// A public static delegate field, not an event: every room shares it, and any code can
        /// replace or invoke it.
        /// </summary>
        public static EventHandler<Pelvira.Architecture.OnShowFormEventArgs> OnShowForm;

        internal unsafe IMcRoom* GetImpObj()
        {
            RoomHandle handle;
            // Only the first call, or the first after mcs_reset, builds a handle; later calls
            // return the cached pointer.
            if (m_pClass == null)
            {
                handle = new RoomHandle((IUnknown*)this.GetIntPtr());
                var assigned = default(bool);
                try
                {
                    m_pClass = (IMcRoom*)handle;
                    assigned = true;
                }
                finally
                {
                    // Disposes here only when the conversion threw; on success the handle is
                    // disposed just below.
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
            // Cleared before the base reset, so the next GetImpObj fetches the pointer again.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }

        public static void Fire_OnShowForm(object sender, Pelvira.Architecture.OnShowFormEventArgs @params)
        {
            // With no subscriber the delegate is null, and invoking it would throw.
            if (Pelvira.Architecture.McRoom.OnShowForm != null)
            {
                Pelvira.Architecture.McRoom.OnShowForm(sender, @params);
            }
        }
    }
}

internal partial class RoomHandle : IDisposable
{
    public unsafe IMcRoom* Handle;

    private void _Dispose()
    {
        Release();
    }

    public static unsafe implicit operator IMcRoom*(RoomHandle a)
    {
        return a.Handle;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // Both paths end in Release: this one directly, the explicit one through _Dispose.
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
