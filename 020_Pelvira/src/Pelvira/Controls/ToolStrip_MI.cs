using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;

namespace Pelvira.Controls
{
    //1. Создаем свой ToolStrip

    public class McToolStrip : ToolStrip
    {
        public McToolStrip()
        {
            // Set in the constructor so every instance draws with the borderless renderer.
            this.Renderer = new ToolStripSystemRendererWithoutLine();
        }
        //2. Создаем свойство Localizable для свойства Location
        [System.ComponentModel.Localizable(false)]
        public Point Location
        {
            get { return base.Location; }
            set { base.Location = value; }
        }
       
    }

    //3. Создаем класс который отрисует без рамки
    /// <summary>
    /// Использует во время выполнения системные константы для отрисовки Toolbars
    /// </summary>
    public class ToolStripSystemRendererWithoutLine : ToolStripSystemRenderer
    {
        public ToolStripSystemRendererWithoutLine()
        {
        }

        /// <summary>
        /// Left empty on purpose so no border is drawn; the background is still painted by the base
        /// renderer.
        /// </summary>
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            //Переопределение, создание только фона без рамки
        }
    }
}
