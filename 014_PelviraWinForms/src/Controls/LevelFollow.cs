/*
 * Declares a three-member enumeration choosing between Tab, Space and Nothing.
 */
using System.Windows.Forms;

namespace Pelvira.WinForms.Controls
{
    /// <summary>
    /// Underlying values are 0, 1 and 2 in declaration order.
    /// </summary>
    public enum LevelFollow { Tab, Space, Nothing }
}
