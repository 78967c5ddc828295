/*
 * Wraps a native McModelCheckTool object for managed callers. The public constructor allocates raw
 * memory, builds the native object in it and points that object's owner handle at this wrapper.
 * The internal constructor only adopts an existing pointer. Dispose frees the native object
 * through ReleaseNative.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Pelvira.Bim {
	public unsafe partial class McNetModelAccess : IDisposable {
		internal McModelCheckTool* m_pNative;
		internal bool m_bAddRef;

		public McNetModelAccess() {
			m_bAddRef = true;
			McModelCheckTool* pImpObj;
			// If Construct throws, the raw block is freed before the exception is rethrown, so a
			// failed construction leaves no allocation behind.
			McModelCheckTool* memory = (McModelCheckTool*)McModelCheckTool.Allocate((uint)sizeof(McModelCheckTool));
			try {
				if(memory != null) {
					pImpObj = McModelCheckTool.Construct(memory, 1);
				}
				else {
					pImpObj = null;
				}
			}
			catch {
				McModelCheckTool.Deallocate(memory);
				throw;
			}
			m_pNative = pImpObj;
			GCHandle owner = McModelCheckTool.GetOwnerHandle(pImpObj);
			owner.Target = this;
			GC.KeepAlive(this);
		}

		internal McNetModelAccess(McModelCheckTool* pNative) {
			m_pNative = pNative;
			m_bAddRef = false;
		}

		internal McModelCheckTool* GetImpObj() {
			return m_pNative;
		}

		private void Destroy() {
			ReleaseNative();
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
			if(disposing) {
				Destroy();
			}
			else {
				ReleaseNative();
			}
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
