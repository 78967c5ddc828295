/*
 * Managed wrapper of a native IMcVSSorter object derived from McObject; GetImpObj turns
 * base.GetIntPtr into the typed pointer through a McSorterVSHandle once and caches it in m_pClass,
 * and mcs_reset clears that cache so the next call rebuilds it.
 */
namespace Pelvira.Symbols
{
	using System.ComponentModel;
	using System.Runtime.InteropServices;
	using Pelvira.DatabaseServices;

	public class McSorterVS : McObject
	{
		[global::System.NonSerialized]
		internal unsafe global::IMcVSSorter* m_pClass;

		internal unsafe global::IMcVSSorter* GetImpObj()
		{
			global::McSorterVSHandle handle;
			global::McSorterVSHandle pending = default(global::McSorterVSHandle);
			if (this.m_pClass == null)
			{
				handle = new global::McSorterVSHandle((global::IUnknown*)base.GetIntPtr());
				bool copied = false;
				try
				{
					pending = handle;
					this.m_pClass = (global::IMcVSSorter*)handle;
					copied = true;
				}
				finally
				{
					if (!copied)
					{
						((global::System.IDisposable)pending).Dispose();
					}
				}
				((global::System.IDisposable)handle).Dispose();
			}
			return this.m_pClass;
		}

		/// <summary>
		/// Clears the typed pointer before the base reset so GetImpObj cannot return the value
		/// cached before the reset.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		public override unsafe void mcs_reset([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool bCallFromDispose)
		{
			this.m_pClass = null;
			base.mcs_reset(bCallFromDispose);
		}
	}
}
