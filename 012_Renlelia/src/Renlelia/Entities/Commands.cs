/*
 * Registers the modal NMTABLE command, which opens the table creation form as a dialog owned by
 * the application's main window.
 */
using System.Windows.Forms;

using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Runtime;
using Pelvira.DataServices;
using Pelvira.DatabaseServices;

using Renlelia.GUI.Forms;

namespace Renlelia.Entities
{
    public class Commands
    {
        static bool init = false;

        [CommandMethod("NMTABLE", CommandFlags.Modal)]
        public static void placeTable()
        {
            if (!init)
            {
                init = true;
            }
            new TableCreateForm().ShowDialog(McContext.MainWindow());
        }
    }
}
