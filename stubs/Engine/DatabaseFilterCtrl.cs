// Stand-in for the host's controller of the catalogue filter (McNetDBElementFilterCtrl): the
// native side that hosted the filter control (INetDbCtl), read the data service's elements for
// it and took the user's choice. The console host has no such controller of its own: one made
// here keeps what the control tells it, and answers no to its questions. Compiled into the core.
using System.Collections.Generic;

namespace Pelvira.DataServices
{
	public partial class McNetDBElementFilterCtrl
	{
		/// <summary>A controller of the console host's own, with no native side.</summary>
		public unsafe McNetDBElementFilterCtrl()
		{
			m_pNative = null;
			m_bAddRef = false;
		}

		/// <summary>The product that the control shows.</summary>
		public int TechIndex { get; private set; }

		/// <summary>How many times the control asked for the elements to be counted again.</summary>
		public int Recalculations { get; private set; }

		/// <summary>The control's reports (code, text, kind), in their order.</summary>
		public List<string[]> Reports { get; } = new List<string[]>();

		public void SetTechIndex(int techIndex)
		{
			TechIndex = techIndex;
		}

		/// <summary>The filter changed: the host counts the elements again.</summary>
		public void Recalculate()
		{
			Recalculations++;
		}

		/// <summary>
		/// A report or question of the control: the elements chosen (their count), a button
		/// pressed, or whether a button is shown (CallbackModeEnum). Kept; the answer is no.
		/// </summary>
		public bool CallBack(int code, string text, string kind)
		{
			Reports.Add(new[] { code.ToString(), text ?? string.Empty, kind ?? string.Empty });
			return false;
		}
	}
}
