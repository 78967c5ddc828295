/*
 * Handles a Windows Forms screen for building test queries and managing test groups. The run
 * button first calls setParams, then copies the form's fields into a new sqlParams object and
 * appends it to the shared Program.lParams list. Choosing a file, joining a group and deleting all
 * end by calling loadTestFile. Creating a group adds the name to both the tree and the group combo
 * box. Radio buttons enable their panels and run a clear routine when unchecked, and
 * setComboParams builds comma-separated lists in which excluded values carry a minus sign.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using TestTool;

namespace TestSQL
{
    public partial class Form1 : Form
    {          
        private void btnTestRun_Click(object sender, EventArgs e)
        {
            setSqlParams();
        }

        /// <summary>
        /// setParams runs first so the fields copied below hold current values. Every call appends
        /// a new entry to Program.lParams, so repeated runs add duplicates rather than replacing
        /// earlier entries.
        /// </summary>
        private void setSqlParams()
        {           
            setParams();
            sqlParams sqlParams = new();
            sqlParams.cBase = Base;
            sqlParams.cUnion = Union;
            sqlParams.cPath = Folder;
            sqlParams.cFile = File1;
            sqlParams.cName = NameObj;
            sqlParams.cNameOr = NameObjOr;
            sqlParams.cComment = CommentObj;
            sqlParams.cCommentOr = CommentObjOr;
            sqlParams.cClass = ClassObj;
            sqlParams.cClassOr = ClassObjOr;
            sqlParams.cSpec = SpecObj;
            sqlParams.cSpecOr = SpecObjOr;
            sqlParams.cResource = Resource;
            sqlParams.cResourceOr = ResourceOr;
            sqlParams.cFormRes = FormResource;
            sqlParams.cFormResOr = FormResourceOr;
            sqlParams.cScript = Script;
            sqlParams.cScriptOr = ScriptOr;
            sqlParams.cStandart = Standart;
            sqlParams.cStandartOr = StandartOr;
            sqlParams.cViews = View;
            sqlParams.cViewsOr = ViewOr;
            sqlParams.c3DView = View3d;
            sqlParams.cEmbed = Embed;
            sqlParams.c3DOnly = Only3D;
            sqlParams.cLang = Lang;
            sqlParams.cSQL = Sql;
            Program.lParams.Add(sqlParams);
        }

        private void btnSave_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The three calls run in this order: getPath, then checkedTests, then loadTestFile.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            getPath();
            checkedTests();         
            loadTestFile();
        }

        private void btnEditTest_Click(object sender, EventArgs e)
        {
        }
        
        /// <summary>
        /// Only a confirmed dialog has an effect. The chosen path is shown in the text box, stored
        /// with Windows.SetRegistryValue under the name "testFile", and then the test file is
        /// reloaded.
        /// </summary>
        private void btnChooseFile_Click(object sender, EventArgs e)
        {
            if (openFile.ShowDialog() == DialogResult.OK)
            {
                var filename = openFile.FileName;
                txtChooseFile.Text = filename;          
                Windows.SetRegistryValue("testFile", filename);               
                loadTestFile();
            }
        }

        /// <summary>
        /// loadTestFile runs only when a group is selected in the combo box; otherwise the user is
        /// prompted to choose one.
        /// </summary>
        private void btnGroupJoin_Click(object sender, EventArgs e)
        {
            if (cmbGroups.SelectedItem !=null)
            {
                loadTestFile();
            }
            else
            {
                MessageBox.Show("Выбирете группу");
            }          
        }     

        private void toolDeleteGroup_Click(object sender, EventArgs e)
        {
            loadTestFile();
        }

        private void btnCreateGroup_Click(object sender, EventArgs e)
        {
            string groupName = txtGroup.Text;
            // The name is used as both the node key and the node text, so ContainsKey catches
            // duplicates. Both an empty name and a duplicate fall through to the same "enter a
            // group name" message.
            if (groupName != "" && !treeTest.Nodes.ContainsKey(groupName))
            {
                treeTest.Nodes.Add(groupName, groupName);
                cmbGroups.Items.Add(groupName);
            }
            else
            {
                MessageBox.Show("Введите название группы");
            }
        }

        #region CheckValueParams
        /// <summary>
        /// Appends param to par when val is "1", or appends "-param" when val is "0". Any other val
        /// leaves par unchanged. For example, starting from "", ("1","A") gives "A" and then
        /// ("0","B") gives "A,-B".
        /// </summary>
        private static void setComboParams(ref string par, string val, string param)
        {           
            if (val == "1")
            {
                    par = par.Length > 0 ? par += "," + param : param;                
            }
            if (val == "0")
            {
                par = par.Length > 0 ? par += ",-" + param : par = "-" + param;                
            }                         
        }
        /// <summary>
        /// An unchecked button disables its panel and clears that panel's selections, so hidden
        /// choices are not carried into the next run. The three handlers below follow the same
        /// pattern.
        /// </summary>
        private void rbtnView_CheckedChanged(object sender, EventArgs e)
        {
            if (rbtnView.Checked)
                panelView.Enabled = true;
            else
            { 
                panelView.Enabled = false;
                clearViews();
            }
        }

        private void rbtnViewOr_CheckedChanged(object sender, EventArgs e)
        {
            if (rbtnViewOr.Checked)
                panelViewOr.Enabled = true;
            else
            {
                panelViewOr.Enabled = false;
                clearViewsOr();
            }
        }

        private void rbtnStandartsOr_CheckedChanged(object sender, EventArgs e)
        {
            if (rbtnStandartsOr.Checked)
                panelStandartOr.Enabled = true;
            else
            {
                panelStandartOr.Enabled = false;
                clearStandartsOr();
            }
        }

        private void rbtnStandarts_CheckedChanged(object sender, EventArgs e)
        {
            if (rbtnStandarts.Checked)
                panelStandart.Enabled = true;
            else
            {
                panelStandart.Enabled = false;
                clearStandarts();
            }
        }

        /// <summary>
        /// Every key release empties the combo's text, so typed text never stays and only list
        /// selections can remain. The same applies to the other KeyUp handlers below.
        /// </summary>
        private void cmbResource_KeyUp(object sender, KeyEventArgs e)
        {
            cmbResource.Text = "";
        }

        private void cmbFormResource_KeyUp(object sender, KeyEventArgs e)
        {
            cmbFormResource.Text = "";
        }

        private void cmbResourceOr_KeyUp(object sender, KeyEventArgs e)
        {
            cmbResourceOr.Text = "";
        }

        private void cmbFormResourceOr_KeyUp(object sender, KeyEventArgs e)
        {
            cmbFormResourceOr.Text = "";
        }

        private void cmbLang_KeyUp(object sender, KeyEventArgs e)
        {
            cmbLang.Text = "";
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            clearParameters();
        }


        #endregion CheckValueParams
    }
}
