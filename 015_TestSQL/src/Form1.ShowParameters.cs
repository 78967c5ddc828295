/*
 * Shows the form's current setting values to the user one by one in message boxes, and frees the
 * form's component container when the form is disposed.
 */
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Dynamic;
namespace TestSQL
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Each MessageBox.Show call is modal, so the dialogs appear one after another and the
        /// method returns only after the user has closed all of them; a null value is concatenated
        /// as empty text, leaving only its label.
        /// </summary>
        private void showParameters()
        {
            MessageBox.Show("Base: " + Base);
            MessageBox.Show("Union: " + Union);
            MessageBox.Show("Folder: " + Folder);

            MessageBox.Show("Output: " + Output);
            MessageBox.Show("NameObj: " + NameObj);
            MessageBox.Show("NameObjOr: " + NameObjOr);
            MessageBox.Show("ClassObj: " + ClassObj);
            MessageBox.Show("ClassObjOr: " + ClassObjOr);
            MessageBox.Show("CommentObj: " + CommentObj);
            MessageBox.Show("CommentObjOr: " + CommentObjOr);
            MessageBox.Show("SpecObj: " + SpecObj);
            MessageBox.Show("SpecObjOr: " + SpecObjOr);

            MessageBox.Show("Embed: " + Embed);
            MessageBox.Show("Only3D: " + Only3D);
            MessageBox.Show("View3d: " + View3d);
            MessageBox.Show("Lang: " + Lang);
            MessageBox.Show("Standart: " + Standart);
            MessageBox.Show("StandartOr: " + StandartOr);
            MessageBox.Show("View: " + View);
            MessageBox.Show("ViewOr: " + ViewOr);

            MessageBox.Show("Script: " + Script);
            MessageBox.Show("ScriptOr: " + ScriptOr);
            MessageBox.Show("Resource: " + Resource);
            MessageBox.Show("ResourceOr: " + ResourceOr);
            MessageBox.Show("FormResource: " + FormResource);
            MessageBox.Show("FormResourceOr: " + FormResourceOr);
        }
        protected override void Dispose(bool disposing)
        {
            // Owned components are released only on an explicit dispose (disposing true) and only
            // if the container exists; base.Dispose runs in every case so the Form still frees its
            // own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
