/*
 * WinForms panel that builds its WPF architecture control in the constructor, places it in the
 * designer-made element host, and returns it from GetArchAppPanel.
 */
using System.Windows.Forms;

namespace Pelvira.Architecture.Controls
{
    partial class ArchitecturePanel : ArchWpfControlHostBase
    {
        public ArchitecturePanel()
        {
            InitializeComponent();

            _archPanel = new ArchWPFControl();
            this.elementHost1.Child = _archPanel;
        }

        private readonly ArchWPFControl _archPanel;

        public override ArchWPFControl GetArchAppPanel()
        {
            return _archPanel;
        }


        /// <summary>
        /// Invalidates the element host together with its children after each resize, so the hosted
        /// WPF content is redrawn at the new size.
        /// </summary>
        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);

            if (this.elementHost1 != null)
                elementHost1.Invalidate(true);
        }
    }
}
