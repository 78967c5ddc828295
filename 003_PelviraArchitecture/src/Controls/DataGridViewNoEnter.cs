/*
 * A grid that treats Return as confirming its dialog: it sets the top-level form's DialogResult to
 * OK and skips the grid's own Return handling.
 */
using System.Windows.Forms;
using Pelvira;
using Pelvira.Symbols;
using Pelvira.Geometry;

namespace Pelvira.Architecture.Controls
{
	public class DataGridViewNoEnter : DataGridView
	{
		protected override bool ProcessDataGridViewKey(KeyEventArgs e)
		{
			// TopLevelControl must be a Form, or this cast throws.
			if (e.KeyCode == System.Windows.Forms.Keys.Return) 
			{
				((Form)TopLevelControl).DialogResult = DialogResult.OK;
				return false;

			}
#pragma warning disable CS0618
			return base.ProcessDataGridViewKey(e);
#pragma warning restore CS0618

		}

	}
}
