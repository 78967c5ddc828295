/*
 * Shows a property value read-only as a bold gray label naming the value's runtime type; the label
 * serves as the editor's target control at the grid's standard row height.
 */
namespace Pelvira.Controls.McsPropertyGrid.Secondary {
    using Pelvira.Controls.McsPropertyGrid.Base;
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    internal class CompositeMcsPropertyEditor : IMcsPropertyEditor {
        private Label lb;
        public CompositeMcsPropertyEditor() {
            this.lb = new Label();
            this._targetPropertyControl = this.lb;
            this.lb.Height = McsPropertyGrid._standartControlHeight;
            this.lb.BorderStyle = BorderStyle.None;
        }

        public override void InitializeControlVariable(object startPropertyValue, Type type) {
            if (startPropertyValue != null) {
                // A null start value leaves the label text unchanged.
                this.lb.Text = startPropertyValue.GetType().ToString();
            }
            this.lb.Font = new Font(this.lb.Font, FontStyle.Bold);
            this.lb.ForeColor = Color.Gray;
        }
    }
}
