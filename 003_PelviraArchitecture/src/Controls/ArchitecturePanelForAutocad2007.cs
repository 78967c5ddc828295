/*
 * WinForms panel that delays building its WPF content until its first Paint. At that point it
 * creates an element host docked to fill the panel, holding a new ArchWPFControl, and adds it to
 * its controls.
 */
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace Pelvira.Architecture.Controls
{
    partial class ArchitecturePanelForAutocad2007 : ArchWpfControlHostBase
    {
        public ArchitecturePanelForAutocad2007()
        {
            InitializeComponent();


            this.Paint += new PaintEventHandler(ArchitectPanel_Paint);
        }

        private void ArchitectPanel_Paint(object sender, PaintEventArgs e)
        {
            // The null check makes only the first Paint create the host. Later paints reuse it.
            if (_wpfHost == null)
            {
                _wpfHost = CreateWpfHost();

                this.Controls.Add(_wpfHost);
            }
        }

        private ElementHost CreateWpfHost()
        {
            _archPanel = new ArchWPFControl();
            var wpfHost = new ElementHost
            {
                Dock = DockStyle.Fill,
                Child = _archPanel
            };

            return wpfHost;
        }

        #region Member

        private ElementHost _wpfHost = null;
        private ArchWPFControl _archPanel = null;

        #endregion

        /// <summary>
        /// Returns null until the first Paint has created the WPF control.
        /// </summary>
        public override ArchWPFControl GetArchAppPanel()
        {
            return _archPanel;
        }
    }
}
