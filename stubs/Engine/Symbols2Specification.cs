// Stand-in for the native controls behind the callbacks of DataServices/Utils.cs (the specification
// objects tree, the rich edit of a technical text, the notebook and its table control: opaque, made
// only by the host's panels, which the console host does not have), the release of the notebook
// services' native pointers, and the calculator's native pointer as McNetCalculator hands it on.
// Compiled into the core.

namespace Pelvira.Symbols.Specification
{
	/// <summary>The native specification objects tree control (opaque).</summary>
	internal struct McSpecObjectsTreeControl { }
}

namespace Pelvira.Symbols
{
	/// <summary>The native rich-edit control of a technical text (opaque).</summary>
	internal struct McTTRichEditControl { }
}

namespace Pelvira.DataServices
{
	/// <summary>The native notebook (opaque).</summary>
	internal struct CMcNetNotebook { }

	/// <summary>The native notebook table control (opaque).</summary>
	internal struct McNotebookTableControl { }

	public partial class McNetNotebookService
	{
		private unsafe void ReleaseNative()
		{
			m_pNative = null;
		}
	}

	public partial class McNetNotebookTableService
	{
		private unsafe void ReleaseNative()
		{
			m_pNative = null;
		}
	}

	public partial class McCalculator
	{
		public McCalculator()
		{
		}

		/// <summary>The wrapper of a native calculator.</summary>
		internal unsafe McCalculator(IMcCalculator* p)
		{
			m_pPtr = (IMcObject*)p;
		}
	}
}
