/*
 * Base wrapper for view and section symbols over a native IMcEntityVS object. Word, Index, Zone
 * and Sheet read and write named values through NativeGet and NativeSet, falling back to an empty
 * string or zero; GetImpObj caches the native pointer, which mcs_reset clears.
 */
namespace Pelvira.Symbols
{
	using System;
	using System.ComponentModel;
	using System.Runtime.InteropServices;
	using Pelvira.DatabaseServices;

	public class McEntityVS : McEntity
	{
		public enum VSTypesEraseStatus
		{
			Always,
			Never,
			Prompt
		}

		/// <summary>
		/// Flag values combine: CLegend 0x014 is Legend 0x010 | Cut 0x004, VLegend 0x011 is Legend
		/// | View 0x001, and SLegend 0x018 is Legend | Section 0x008.
		/// </summary>
		[Flags]
		public enum VSTypesType
		{
			Undefined = 0x000,
			Base = 0x020,
			View = 0x001,
			EView = 0x002,
			Cut = 0x004,
			CLegend = 0x014,
			VLegend = 0x011,
			Legend = 0x010,
			Section = 0x008,
			SLegend = 0x018,
			Tolerance = 0x040,
			Dim = 0x100,
			Surface = 0x080,
			Other = 0x200,
			PlanView = 0x400
		}

		/// <summary>
		/// Subclasses declare their own m_pClass; their mcs_reset clears theirs and then this one
		/// through the base call.
		/// </summary>
		[global::System.NonSerialized]
		internal unsafe global::IMcEntityVS* m_pClass;

		internal unsafe McEntityVS(global::IMcEntityVS* p)
			: base((global::IMcEntity*)p)
		{
		}

		/// <summary>The letter of the view or section.</summary>
		public string Word
		{
		    get { return NativeGet("Word", ""); }
		    set { NativeSet("Word", value); }
		}

		/// <summary>The index after the letter.</summary>
		public string Index
		{
		    get { return NativeGet("Index", ""); }
		    set { NativeSet("Index", value); }
		}

		/// <summary>The zone of the sheet where the view or section is.</summary>
		public string Zone
		{
		    get { return NativeGet("Zone", ""); }
		    set { NativeSet("Zone", value); }
		}

		/// <summary>The number of the sheet where the view or section is.</summary>
		public int Sheet
		{
		    get { return NativeGet("Sheet", 0); }
		    set { NativeSet("Sheet", value); }
		}

		/// <summary>
		/// Wraps base.GetIntPtr in a McEntityVSHandle only while m_pClass is null; the handle is
		/// disposed after its pointer is copied, and also if the copy throws.
		/// </summary>
		internal unsafe global::IMcEntityVS* GetImpObj()
		{
			global::McEntityVSHandle handle;
			global::McEntityVSHandle pending = default(global::McEntityVSHandle);
			if (this.m_pClass == null)
			{
				handle = new global::McEntityVSHandle((global::IUnknown*)base.GetIntPtr());
				bool copied = false;
				try
				{
					pending = handle;
					this.m_pClass = (global::IMcEntityVS*)handle;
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

		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		public override unsafe void mcs_reset([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool bCallFromDispose)
		{
			this.m_pClass = null;
			base.mcs_reset(bCallFromDispose);
		}
	}
}
