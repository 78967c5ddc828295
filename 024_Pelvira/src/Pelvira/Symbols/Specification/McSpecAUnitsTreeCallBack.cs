/*
 * McSpecAUnitsTreeCallBack holds a McSpecAUnitsTreeCtrl pointer supplied by internal code and
 * returns it from GetImpObj. Disposal by either path only sets that pointer to null and does not
 * delete the native control, so GetImpObj returns null afterwards.
 */
using System;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Symbols.Specification
{
    public class McSpecAUnitsTreeCallBack : IDisposable
    {
		internal unsafe McSpecAUnitsTreeCtrl* m_pNative;

		internal unsafe McSpecAUnitsTreeCallBack(McSpecAUnitsTreeCtrl* pNative)
        {
            this.m_pNative = pNative;
        }

		internal unsafe McSpecAUnitsTreeCtrl* GetImpObj()
        {
            return this.m_pNative;
        }

        private unsafe void ReleaseNative()
        {
            this.m_pNative = null;
        }

        private void DisposeNative()
        {
            this.ReleaseNative();
        }
        
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool a)
        {
            // Both branches end in ReleaseNative, so true and false behave the same.
            if (a)
            {
                this.DisposeNative();
            }
            else
            {
                this.ReleaseNative();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Tells the runtime not to finalize this object, because the pointer is already
            // cleared.
            GC.SuppressFinalize(this);
        }
    }
}
