/*
 * Two commands that the host finds through the CommandMethod attribute. TEXTEDIT opens the
 * TextEdit form modally. showProperties asks the user to pick an object and opens a property list
 * for it. If the user confirms, it shows a notification with the chosen property's display name,
 * name and value, along with the object and its ID.
 */
using Renlelia.GUI.Controls;
using Renlelia.GUI.Forms;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Runtime;
using Pelvira.Symbols.Tables;
using System.Windows.Forms;

namespace Renlelia.GUI.Forms
{
    public class Commands
    {
        [CommandMethod("TEXTEDIT")]
        static public void placeTable()
        {
            // The using block disposes the form once its dialog closes.
            using (TextEdit form = new TextEdit())
                form.ShowDialog();
        }

        [CommandMethod("showProperties")]
        public static void showProperties()
        {
            McObjectId id = McObjectManager.SelectObject("Выберете объект");
            McObject mco = id.GetObject();
            // Picking no usable object ends the command quietly.
            if (mco == null)
                return;

            PropertyListForm frm = new PropertyListForm(mco);
            if (frm.ShowDialog() == DialogResult.OK)
            {
                McProperty p = frm.Property;
                McContext.ShowNotification("Selected property: \"" + p.DisplayName + "\" (" + p.Name + ") = \"" + p.GetValue(mco) + "\" for object \"" + mco + "\" (" + mco.ID + ")");
            }
        }
    }
}
