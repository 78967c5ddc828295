/*
 * Registers the markob command, which opens the marking dialog with the application's main icon
 * and shows it without blocking the caller.
 */
using System.Drawing;
using System.Windows.Forms;

using Pelvira.Symbols;
using Pelvira.Runtime;
using Pelvira.Geometry;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira;
using Renlelia.McsObjectsMarking;

namespace Renlelia.McsObjectsMarking
{
    public class McsMarkingCommands
    {
        [CommandMethod("markob")]
        public void markObjects()
        {
            McsMarkingDialog dialog = new McsMarkingDialog();
            dialog.Icon = McContext.MainIcon;
            dialog.Show();
        }
    }
}
