namespace Pelvira.Bim {
	public unsafe partial class McNetModelAccess {
		/// <summary>
		/// Destroys the native tool that this handle made (not one it only wraps) and drops the pointer.
		/// </summary>
		private void ReleaseNative() {
			if(m_pNative != null && m_bAddRef) {
				McModelCheckTool.Destroy(m_pNative);
			}
			m_pNative = null;
		}
	}
}
