/*
 * A tool strip drawn with ToolStripSystemRendererWithoutLine that redeclares Location only to mark
 * it non-localizable.
 */
using System.Drawing;

namespace Renlelia.GUI.Controls
{
    public class McToolStrip : System.Windows.Forms.ToolStrip
    {
        public McToolStrip()
        {
            this.Renderer = new ToolStripSystemRendererWithoutLine();
        }
        /// <summary>
        /// Keeps the designer from storing Location per culture in localized resources.
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        public new Point Location
        {
            get
            {
                return base.Location;
            }
            set
            {
                base.Location = value;
            }
        }
    }
}
