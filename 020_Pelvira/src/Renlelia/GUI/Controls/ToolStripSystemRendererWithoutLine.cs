/*
 * Uses the system renderer for tool strips, but draws no border around them.
 */
using System.Windows.Forms;

namespace Renlelia.GUI.Controls
{
    public class ToolStripSystemRendererWithoutLine : ToolStripSystemRenderer
    {
        public ToolStripSystemRendererWithoutLine()
            : base()
        {
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        { 
        }
    }
}
