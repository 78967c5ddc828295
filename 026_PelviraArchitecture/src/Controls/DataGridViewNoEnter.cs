using System.Windows.Forms;

namespace Pelvira.Architecture.Controls {
    /// <summary>
    /// Класс расширяет DataGridView и обоавляет возможность закрытия диалога 
    /// по нажатию клавиши Enter
    /// </summary>
    public class DataGridViewNoEnter : DataGridView{
        /// <summary>
        /// Enter sets the top-level form's DialogResult to OK, which closes a modal dialog; the
        /// grid must be hosted in a Form or the cast throws.
        /// </summary>
        protected override bool ProcessDataGridViewKey(KeyEventArgs e) {
            if (e.KeyCode == Keys.Return) {
                ((Form)this.TopLevelControl).DialogResult = DialogResult.OK;
                return false;
            }
            return base.ProcessDataGridViewKey(e);
        }
    }
}
