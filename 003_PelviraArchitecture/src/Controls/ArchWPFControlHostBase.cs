/*
 * WinForms host base whose GetArchAppPanel returns null unless a subclass overrides it.
 */
using System.Windows.Forms;

namespace Pelvira.Architecture.Controls
{
    class ArchWpfControlHostBase : UserControl
    {
        public virtual ArchWPFControl GetArchAppPanel()
        {
            return null;
        }
    }
}
