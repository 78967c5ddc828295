/*
 * Moves one test's settings between the form's controls and a TestFile object, in both directions.
 * setTest first calls setParams to copy text boxes and combos into the form's fields, then fills a
 * new TestFile from those fields and, for the radio buttons and tri-state combos, straight from
 * the controls. createJSON writes a given JSON string to disk, and loadTestFile reads such a file
 * back with JavaScriptSerializer and pushes each value into its control. Radio buttons travel as
 * "1"/"0", tri-state combos as "1", "0" or "" (item indexes 1, 2 and 0), and resources as
 * "item#text". The get/set helper pairs reverse each other, and getStandartsValue and
 * getViewsValue flatten the standard and view choices into '#'-joined lists.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace TestSQL
{
    // A test's settings, from Form1.cs (the other version of the form): the fields of "Параметры" as a
    // TestFile (setTest), written as JSON in the test's .cfg (createJSON) and put back into the fields
    // (loadTestFile).
    public partial class Form1
    {
        /// <summary>
        /// Copies the form state into the fields read by setTest. The standards
        /// and views strings are built fresh on each call.
        /// </summary>
        private void setParams()
        {
            Base = txtBase.Text;
            Union = txtUnion.Text;
            Folder = txtFolder.Text;
            File1 = txtFile.Text;
            NameObj = txtName.Text;
            NameObjOr = txtNameOr.Text;
            CommentObj = txtComment.Text;
            CommentObjOr = txtCommentOr.Text;
            ClassObj = txtClass.Text;
            ClassObjOr = txtClassOr.Text;
            SpecObj = txtSpec.Text;
            SpecObjOr = txtSpecOr.Text;
            // getResource returns "" unless a combo item is selected, so a resource combo with no
            // selection stores an empty string even when its text box has text.
            Resource = getResource(cmbResource, txtResource);
            ResourceOr = getResource(cmbResourceOr, txtResourceOr);
            FormResource = getResource(cmbFormResource, txtFormResource);
            FormResourceOr = getResource(cmbFormResourceOr, txtFormResourceOr);
            Script = txtScript.Text;
            ScriptOr = txtScriptOr.Text;
            // The argument true reads the plain controls and false reads the controls whose names
            // end in Or; View and ViewOr below follow the same rule.
            Standart = getStandartsValue(true);
            StandartOr = getStandartsValue(false);
            View = getViewsValue(true);
            ViewOr = getViewsValue(false);
            // These tri-state combos give "1", "0" or "" according to their selected index, the
            // same encoding setComboBoxValue turns back into an index in loadTestFile.
            View3d = getComboBoxValue(ref cmbView3d);
            Embed = getComboBoxValue(ref cmbEmbed);
            Only3D = getComboBoxValue(ref cmbOnly3d);
            // Lang keeps the combo's visible text rather than a mapped value, which is why
            // loadTestFile restores it by setting Text directly.
            Lang = cmbLang.Text;
            Sql = richSQL.Text;
        }

        /// <summary>
        /// Walks only two levels of treeTest and returns the Name key of each checked child of a
        /// top-level node, in tree order. A checked top-level node adds nothing by itself, deeper
        /// nodes are never visited, and an empty tree gives an empty list.
        /// </summary>
        private List<string> checkedTests()
        {
            List<string> checkedNodes = new List<string>();
            for (int n = 0; n < treeTest.Nodes.Count; n++)
            {
                TreeNode parentNode = treeTest.Nodes[n];
                for (int i = 0; i < parentNode.Nodes.Count; i++)
                {
                    TreeNode fileNode = parentNode.Nodes[i];
                    if (fileNode.Checked)
                    {
                        checkedNodes.Add(fileNode.Name);
                    }
                }               
            }
            return checkedNodes;
        }

        /// <summary>
        /// File.Create makes the file or truncates an existing one, so an earlier file at that path
        /// is replaced whole rather than partly overwritten. The using block closes the stream even
        /// if Write throws, and a missing directory makes File.Create throw.
        /// </summary>
        private static void createJSON(string path, string jsonString)
        {
            using (FileStream fStream = System.IO.File.Create(path))
            {
                // GetBytes returns only the encoded characters; the true flag of UTF8Encoding
                // affects GetPreamble alone, so no byte order mark is written here.
                byte[] byteArray = new UTF8Encoding(true).GetBytes(jsonString);
                fStream.Write(byteArray, 0, byteArray.Length);
            }
        }

        /// <summary>
        /// Builds a snapshot of the current form as a new TestFile named testName. setParams must
        /// run first because many properties are copied from form fields that only it refreshes,
        /// while the radio buttons and standard/view combos are read straight from their controls.
        /// </summary>
        private  TestFile setTest(string testName, string groupName)
        {           
            setParams();
                
            TestFile testFile = new TestFile();
            testFile.TestName = testName;
            // Null and "" both skip the add, so the Group list stays as the TestFile constructor
            // left it; otherwise exactly one group name is added.
            if (groupName!=null && groupName !="")
            {
                testFile.Group.Add(groupName);
            }
            testFile.Base = Base;
            testFile.Union = Union;
            testFile.File = File1;
            testFile.Folder = Folder;
            testFile.NameObj = NameObj;
            testFile.NameObjOr = NameObjOr;
            testFile.CommentObj = CommentObj;
            testFile.CommentObjOr = CommentObjOr;
            testFile.ClassObj = ClassObj;
            testFile.ClassObjOr = ClassObjOr;
            testFile.SpecObj = SpecObj;
            testFile.SpecObjOr = SpecObjOr;
            // setParams does not assign Output, so this copies whatever value the field already
            // holds.
            testFile.Output = Output;
            testFile.View3d = View3d;
            testFile.Embed = Embed;
            testFile.Only3D = Only3D;
            testFile.Resource = Resource;
            testFile.ResourceOr = ResourceOr;
            testFile.FormResource = FormResource;
            testFile.FormResourceOr = FormResourceOr;
            testFile.Lang = Lang;
            testFile.Sql = Sql;
            testFile.Script = Script;
            testFile.ScriptOr = ScriptOr;
            // Each radio gives "1" when checked and "0" otherwise, so these properties never hold
            // "".
            testFile.MODELS3D = getRadioButtonValue(rbtn3DMODELS);
            testFile.MODELS3DOr = getRadioButtonValue(rbtn3DMODELSOr);
            testFile.ALL = getRadioButtonValue(rbtnALL);
            testFile.ALLOr = getRadioButtonValue(rbtnALLOr);
            testFile.ALL_ARCH = getRadioButtonValue(rbtnALL_ARCH);
            testFile.ALL_ARCHOr = getRadioButtonValue(rbtnALL_ARCHOr);
            testFile.ALL_FOREIGN = getRadioButtonValue(rbtnALL_FOREIGN);
            testFile.ALL_FOREIGNOr = getRadioButtonValue(rbtnALL_FOREIGNOr);
            testFile.ALL_MECH = getRadioButtonValue(rbtnALL_MECH);
            testFile.ALL_MECHOr = getRadioButtonValue(rbtnALL_MECHOr);
            testFile.INV = getRadioButtonValue(rbtnINV);
            testFile.INVOr = getRadioButtonValue(rbtnINVOr);
            testFile.NANO = getRadioButtonValue(rbtnNANO);
            testFile.NANOOr = getRadioButtonValue(rbtnNANOOr);
            testFile.Standarts = getRadioButtonValue(rbtnStandarts);
            testFile.StandartsOr = getRadioButtonValue(rbtnStandartsOr);
            testFile.View = getRadioButtonValue(rbtnView);
            testFile.ViewOr = getRadioButtonValue(rbtnViewOr);
            // Tri-state combos map index 1 to "1", index 2 to "0", and any other index, including
            // 0 and -1, to "".
            testFile.ANSI = getComboBoxValue(ref cmbANSI);
            testFile.ANSIOr = getComboBoxValue(ref cmbANSIOR);
            testFile.CONSTS = getComboBoxValue(ref cmbCONSTS);
            testFile.CONSTSOr = getComboBoxValue(ref cmbCONSTSOR);
            testFile.CSN = getComboBoxValue(ref cmbCSN);
            testFile.CSNOr = getComboBoxValue(ref cmbCSNOR);
            testFile.CUSTOM = getComboBoxValue(ref cmbCUSTOM);
            testFile.CUSTOMOr = getComboBoxValue(ref cmbCUSTOMOR);
            testFile.DATA = getComboBoxValue(ref cmbDATA);
            testFile.DATAOr = getComboBoxValue(ref cmbDATAOR);
            testFile.DIN = getComboBoxValue(ref cmbDIN);
            testFile.DINOr = getComboBoxValue(ref cmbDINOR);
            testFile.GB = getComboBoxValue(ref cmbGB);
            testFile.GBOr = getComboBoxValue(ref cmbGBOR);
            testFile.GC2D = getComboBoxValue(ref cmbGC2D);
            testFile.GC2DOr = getComboBoxValue(ref cmbGC2DOR);
            testFile.GOST = getComboBoxValue(ref cmbGOST);
            testFile.GOSTOr = getComboBoxValue(ref cmbGOSTOR);
            testFile.IAM = getComboBoxValue(ref cmbIAM);
            testFile.IAMOr = getComboBoxValue(ref cmbIAMOR);
            testFile.IPT = getComboBoxValue(ref cmbIPT);
            testFile.IPTOr = getComboBoxValue(ref cmbIPTOR);
            testFile.IS = getComboBoxValue(ref cmbIS);
            testFile.ISOr = getComboBoxValue(ref cmbISOR);
            testFile.ISO = getComboBoxValue(ref cmbISO);
            testFile.ISOOr = getComboBoxValue(ref cmbISOOR);
            testFile.ISO_ARCH = getComboBoxValue(ref cmbISO_ARCH);
            testFile.ISO_ARCHOr = getComboBoxValue(ref cmbISO_ARCHOR);
            testFile.JUS = getComboBoxValue(ref cmbJUS);
            testFile.JUSOr = getComboBoxValue(ref cmbJUSOR);
            testFile.M3D = getComboBoxValue(ref cmbM3D);
            testFile.M3DOr = getComboBoxValue(ref cmbM3DOR);
            testFile.MC2D = getComboBoxValue(ref cmbMC2D);
            testFile.MC2DOr = getComboBoxValue(ref cmbMC2DOR);
            testFile.MC3D = getComboBoxValue(ref cmbMC3D);
            testFile.MC3DOr = getComboBoxValue(ref cmbMC3DOR);
            testFile.MCFORM = getComboBoxValue(ref cmbMCFORM);
            testFile.MCFORMOr = getComboBoxValue(ref cmbMCFORMOR);
            testFile.NF = getComboBoxValue(ref cmbNF);
            testFile.NFOr = getComboBoxValue(ref cmbNFOR);
            testFile.PIPE = getComboBoxValue(ref cmbPIPE);
            testFile.PIPEOr = getComboBoxValue(ref cmbPIPEOR);
            testFile.PN = getComboBoxValue(ref cmbPN);
            testFile.PNOr = getComboBoxValue(ref cmbPNOR);
            testFile.SPDS = getComboBoxValue(ref cmbSPDS);
            testFile.SPDSOr = getComboBoxValue(ref cmbSPDSOR);
            testFile.UNKOBJ = getComboBoxValue(ref cmbUNKOBJ);
            testFile.UNKOBJOr = getComboBoxValue(ref cmbUNKOBJOR);

            return testFile;
        }

        /// <summary>
        /// The test named in "Наименование" in the chosen group (its folder of ini), without its
        /// extension: the test is its .sql and its .cfg. The group path is resolved relative to the
        /// working directory.
        /// </summary>
        private string getPath()
        {
            // For example, cmbGroups "tests" and txtTest "query.sql" with working directory C:\app
            // give C:\app\tests\query. An empty group text makes GetFullPath throw.
            return Path.Combine(Path.GetFullPath(cmbGroups.Text), Path.GetFileNameWithoutExtension(txtTest.Text));
        }

        /// <summary>
        /// Puts the settings of a test's .cfg back into the fields, as setTest read them; the bases
        /// go where the run reads them too.
        /// </summary>
        private void loadTestFile(string path)
        {
            // Deserialize maps JSON properties onto TestFile by name. A missing file makes
            // ReadAllText throw and invalid JSON makes Deserialize throw, both before any control
            // is touched, so a failed load leaves the form as it was.
            TestFile testFile = new JavaScriptSerializer().Deserialize<TestFile>(File.ReadAllText(path));
            // A chained assignment yields the value assigned, testFile.Base itself, so
            // basefilename receives null when Base is null even though txtBase.Text then reads "".
            // The same holds for basefilename1 on the next line.
            basefilename = txtBase.Text = testFile.Base;
            basefilename1 = txtUnion.Text = testFile.Union;
            txtFile.Text = testFile.File;
            txtFolder.Text = testFile.Folder;
            txtName.Text = testFile.NameObj;
            txtNameOr.Text = testFile.NameObjOr;
            txtComment.Text = testFile.CommentObj;
            txtCommentOr.Text = testFile.CommentObjOr;
            txtClass.Text = testFile.ClassObj;
            txtClassOr.Text = testFile.ClassObjOr;
            txtSpec.Text = testFile.SpecObj;
            txtSpecOr.Text = testFile.SpecObjOr;
            // Output goes into the combo's text; setTest copies the Output field, not this combo.
            cmbOutput.Text = testFile.Output;
            setComboBoxValue(ref cmbView3d, testFile.View3d);
            setComboBoxValue(ref cmbEmbed, testFile.Embed);
            setComboBoxValue(ref cmbOnly3d, testFile.Only3D);
            // setResource adds the stored item to the combo's list when it is absent, so a
            // resource from the file can be selected even if the combo did not offer it before.
            setResource(cmbResource, txtResource, testFile.Resource);
            setResource(cmbResourceOr, txtResourceOr, testFile.ResourceOr);
            setResource(cmbFormResource, txtFormResource, testFile.FormResource);
            setResource(cmbFormResourceOr, txtFormResourceOr, testFile.FormResourceOr);
            cmbLang.Text = testFile.Lang;
            richSQL.Text = testFile.Sql;
            txtScript.Text = testFile.Script;
            txtScriptOr.Text = testFile.ScriptOr;
            // With AutoCheck on, setting Checked true on a RadioButton unchecks the other radio
            // buttons in its container, so if several stored values in one container are "1", the
            // last one set in this sequence stays checked.
            setRadioValue(ref rbtn3DMODELS, testFile.MODELS3D);
            setRadioValue(ref rbtn3DMODELSOr, testFile.MODELS3DOr);
            setRadioValue(ref rbtnALL, testFile.ALL);
            setRadioValue(ref rbtnALLOr, testFile.ALLOr);
            setRadioValue(ref rbtnALL_ARCH, testFile.ALL_ARCH);
            setRadioValue(ref rbtnALL_ARCHOr, testFile.ALL_ARCHOr);
            setRadioValue(ref rbtnALL_FOREIGN, testFile.ALL_FOREIGN);
            setRadioValue(ref rbtnALL_FOREIGNOr, testFile.ALL_FOREIGNOr);
            setRadioValue(ref rbtnALL_MECH, testFile.ALL_MECH);
            setRadioValue(ref rbtnALL_MECHOr, testFile.ALL_MECHOr);
            setRadioValue(ref rbtnINV, testFile.INV);
            setRadioValue(ref rbtnINVOr, testFile.INVOr);
            setRadioValue(ref rbtnNANO, testFile.NANO);
            setRadioValue(ref rbtnNANOOr, testFile.NANOOr);
            setRadioValue(ref rbtnStandarts, testFile.Standarts);
            setRadioValue(ref rbtnStandartsOr, testFile.StandartsOr);
            setRadioValue(ref rbtnView, testFile.View);
            setRadioValue(ref rbtnViewOr, testFile.ViewOr);
            // The reverse of getComboBoxValue: "1" selects index 1, "0" index 2, "" index 0.
            setComboBoxValue(ref cmbANSI, testFile.ANSI);
            setComboBoxValue(ref cmbANSIOR, testFile.ANSIOr);
            setComboBoxValue(ref cmbCONSTS, testFile.CONSTS);
            setComboBoxValue(ref cmbCONSTSOR, testFile.CONSTSOr);
            setComboBoxValue(ref cmbCSN, testFile.CSN);
            setComboBoxValue(ref cmbCSNOR, testFile.CSNOr);
            setComboBoxValue(ref cmbCUSTOM, testFile.CUSTOM);
            setComboBoxValue(ref cmbCUSTOMOR, testFile.CUSTOMOr);
            setComboBoxValue(ref cmbDATA, testFile.DATA);
            setComboBoxValue(ref cmbDATAOR, testFile.DATAOr);
            setComboBoxValue(ref cmbDIN, testFile.DIN);
            setComboBoxValue(ref cmbDINOR, testFile.DINOr);
            setComboBoxValue(ref cmbGB, testFile.GB);
            setComboBoxValue(ref cmbGBOR, testFile.GBOr);
            setComboBoxValue(ref cmbGC2D, testFile.GC2D);
            setComboBoxValue(ref cmbGC2DOR, testFile.GC2DOr);
            setComboBoxValue(ref cmbGOST, testFile.GOST);
            setComboBoxValue(ref cmbGOSTOR, testFile.GOSTOr);
            setComboBoxValue(ref cmbIAM, testFile.IAM);
            setComboBoxValue(ref cmbIAMOR, testFile.IAMOr);
            setComboBoxValue(ref cmbIPT, testFile.IPT);
            setComboBoxValue(ref cmbIPTOR, testFile.IPTOr);
            setComboBoxValue(ref cmbIS, testFile.IS);
            setComboBoxValue(ref cmbISOR, testFile.ISOr);
            setComboBoxValue(ref cmbISO, testFile.ISO);
            setComboBoxValue(ref cmbISOOR, testFile.ISOOr);
            setComboBoxValue(ref cmbISO_ARCH, testFile.ISO_ARCH);
            setComboBoxValue(ref cmbISO_ARCHOR, testFile.ISO_ARCHOr);
            setComboBoxValue(ref cmbJUS, testFile.JUS);
            setComboBoxValue(ref cmbJUSOR, testFile.JUSOr);
            setComboBoxValue(ref cmbM3D, testFile.M3D);
            setComboBoxValue(ref cmbM3DOR, testFile.M3DOr);
            setComboBoxValue(ref cmbMC2D, testFile.MC2D);
            setComboBoxValue(ref cmbMC2DOR, testFile.MC2DOr);
            setComboBoxValue(ref cmbMC3D, testFile.MC3D);
            setComboBoxValue(ref cmbMC3DOR, testFile.MC3DOr);
            setComboBoxValue(ref cmbMCFORM, testFile.MCFORM);
            setComboBoxValue(ref cmbMCFORMOR, testFile.MCFORMOr);
            setComboBoxValue(ref cmbNF, testFile.NF);
            setComboBoxValue(ref cmbNFOR, testFile.NFOr);
            setComboBoxValue(ref cmbPIPE, testFile.PIPE);
            setComboBoxValue(ref cmbPIPEOR, testFile.PIPEOr);
            setComboBoxValue(ref cmbPN, testFile.PN);
            setComboBoxValue(ref cmbPNOR, testFile.PNOr);
            setComboBoxValue(ref cmbSPDS, testFile.SPDS);
            setComboBoxValue(ref cmbSPDSOR, testFile.SPDSOr);
            setComboBoxValue(ref cmbUNKOBJ, testFile.UNKOBJ);
            setComboBoxValue(ref cmbUNKOBJOR, testFile.UNKOBJOr);
        }

        #region CheckValueParams
        /// <summary>
        /// Checked gives "1" and unchecked gives "0"; there is no third state.
        /// </summary>
        private string getRadioButtonValue(RadioButton radioBtn)
        {
            if (radioBtn.Checked)
                return "1";
            else
                return "0";
        }
        /// <summary>
        /// Only "1" and "0" change the button. Null, "" or any other string leave it as it was, so
        /// a property missing from the file keeps the button's current state.
        /// </summary>
        private void setRadioValue(ref RadioButton radioBtn, string val)
        {
            if (val == "1")
            {
                radioBtn.Checked = true;
            }
            if (val == "0")
            {
                radioBtn.Checked = false;
            }
        }

        /// <summary>
        /// Any value other than "0", "1" or "", including null, leaves the current selection
        /// unchanged. Index 2 needs at least three items; on a shorter list setting it throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void setComboBoxValue(ref ComboBox cmb, string val)
        {

            if (val == "0")
                cmb.SelectedIndex = 2;
            if (val == "1")
                cmb.SelectedIndex = 1;
            if (val == "")
                cmb.SelectedIndex = 0;
        }

        /// <summary>
        /// Index 0, -1 (no selection) and any index above 2 all give "", so "" means neither choice
        /// was made.
        /// </summary>
        private string getComboBoxValue(ref ComboBox cmb)
        {
            var result = "";
            if (cmb.SelectedIndex == 1)
                result = "1";
            if (cmb.SelectedIndex == 2)
                result = "0";
            return result;
        }
        /// <summary>
        /// For example, selected item "A" and text "b" give "A#b"; a selected item with empty text
        /// gives "A#". setResource splits at the first '#' to undo this.
        /// </summary>
        private string getResource(ComboBox cmb, TextBox txt)
        {
            string res = "";
            if (txt.Text != null && cmb.SelectedItem != null)
            {
                res = cmb.SelectedItem.ToString() + '#' + txt.Text;
            }

            return res;
        }

        /// <summary>
        /// With or false it reads the controls ending in Or, with true the others. Checked ALL-type
        /// radios append their bare name with no separator. When the standards radio is checked,
        /// each tri-state combo appends "NAME#" for "1" or "-NAME#" for "0" in the fixed order
        /// below, then one trailing '#' is removed. Example: GOST at index 1, DIN at index 2, the
        /// rest at index 0 gives "GOST#", then "GOST#-DIN#", then "GOST#-DIN".
        /// </summary>
        private string getStandartsValue(bool or)
        {
            char d = '#';
            string all = "ALL";
            string all_arch = "ALL_ARCH";
            string all_foreign = "ALL_FOREIGN";
            string all_mech = "ALL_MECH";
            string gost = "GOST";
            // This local is named standarts but holds "IS", paired with the IS combos; iso holds
            // "ISO".
            string standarts = "IS";
            string iso = "ISO";
            string spds = "SPDS";
            string din = "DIN";
            string csn = "CSN";
            string pn = "PN";
            string jus = "JUS";
            string nf = "NF";
            string gb = "GB";
            string custom = "CUSTOM";
            string ansi = "ANSI";
            string iso_arch = "ISO_ARCH";
            string result = "";

            if (or == false)
            {
                if (rbtnALLOr.Checked)
                    result += all;

                if (rbtnALL_ARCHOr.Checked)
                    result += all_arch;

                if (rbtnALL_FOREIGNOr.Checked)
                    result += all_foreign;

                if (rbtnALL_MECHOr.Checked)
                    result += all_mech;

                if (rbtnStandartsOr.Checked)
                {
                    // Each call returns the string so far plus this combo's part, so result builds
                    // up in call order; a combo at index 0 adds nothing.
                    result = setValue(ref cmbGOSTOR, gost + d, result);
                    result = setValue(ref cmbISOR, standarts + d, result);
                    result = setValue(ref cmbSPDSOR, spds + d, result);
                    result = setValue(ref cmbDINOR, din + d, result);
                    result = setValue(ref cmbCSNOR, csn + d, result);
                    result = setValue(ref cmbPNOR, pn + d, result);
                    result = setValue(ref cmbJUSOR, jus + d, result);
                    result = setValue(ref cmbNFOR, nf + d, result);
                    result = setValue(ref cmbISOOR, iso + d, result);
                    result = setValue(ref cmbCUSTOMOR, custom + d, result);
                    result = setValue(ref cmbANSIOR, ansi + d, result);
                    result = setValue(ref cmbISO_ARCHOR, iso_arch + d, result);
                    result = setValue(ref cmbGBOR, gb + d, result);

                    // When any combo contributed, the string ends with the '#' it appended, and
                    // this removes just that final one while the inner separators stay. If no
                    // combo contributed, the length check keeps result as it was.
                    if (result.Length > 0)
                        result = result.Remove(result.LastIndexOf(d), 1);
                }
            }
            else
            {
                if (rbtnALL.Checked)
                    result += all;

                if (rbtnALL_ARCH.Checked)
                    result += all_arch;

                if (rbtnALL_FOREIGN.Checked)
                    result += all_foreign;

                if (rbtnALL_MECH.Checked)
                    result += all_mech;

                if (rbtnStandarts.Checked)
                {
                    result = setValue(ref cmbGOST, gost + d, result);
                    result = setValue(ref cmbIS, standarts + d, result);
                    result = setValue(ref cmbSPDS, spds + d, result);
                    result = setValue(ref cmbDIN, din + d, result);
                    result = setValue(ref cmbCSN, csn + d, result);
                    result = setValue(ref cmbPN, pn + d, result);
                    result = setValue(ref cmbJUS, jus + d, result);
                    result = setValue(ref cmbNF, nf + d, result);
                    result = setValue(ref cmbISO, iso + d, result);
                    result = setValue(ref cmbCUSTOM, custom + d, result);
                    result = setValue(ref cmbANSI, ansi + d, result);
                    result = setValue(ref cmbISO_ARCH, iso_arch + d, result);
                    result = setValue(ref cmbGB, gb + d, result);

                    if (result.Length > 0)
                        result = result.Remove(result.LastIndexOf(d), 1);
                }
            }
                
            return result;
        }

        /// <summary>
        /// Same scheme as getStandartsValue for the view choices: 3DMODELS, INV_3DMODELS and
        /// NANO_3DMODELS from the radios, then the combos in the order MC3D, M3D, IPT, MC2D,
        /// MCFORM, PIPE, UNKOBJ, IAM, GC2D, CONSTS, DATA. The locals keep standards-style names but
        /// hold view names. Example: rbtnView checked, IPT at index 2, DATA at index 1 gives
        /// "-IPT#DATA#", trimmed to "-IPT#DATA".
        /// </summary>
        private string getViewsValue(bool or)
        {
            char d = '#';
            string all = "3DMODELS";
            string all_arch = "INV_3DMODELS";
            string all_foreign = "NANO_3DMODELS";
            string all_mech = "M3D";
            string gost = "MC3D";
            string standarts = "IPT";
            string iso = "MC2D";
            string spds = "MCFORM";
            string din = "PIPE";
            string csn = "UNKOBJ";
            string pn = "IAM";
            string jus = "GC2D";
            string nf = "CONSTS";
            string gb = "DATA";
            string result = "";

            if (or == false)
            {
                if (rbtn3DMODELSOr.Checked)
                    result += all;

                if (rbtnINVOr.Checked)
                    result += all_arch;

                if (rbtnNANOOr.Checked)
                    result += all_foreign;

                if (rbtnViewOr.Checked)
                {
                    result = setValue(ref cmbMC3DOR, gost + d, result);
                    // all_mech holds "M3D" here, matching the M3D combo.
                    result = setValue(ref cmbM3DOR, all_mech + d, result);
                    result = setValue(ref cmbIPTOR, standarts + d, result);
                    result = setValue(ref cmbMC2DOR, iso + d, result);
                    result = setValue(ref cmbMCFORMOR, spds + d, result);
                    result = setValue(ref cmbPIPEOR, din + d, result);
                    result = setValue(ref cmbUNKOBJOR, csn + d, result);
                    result = setValue(ref cmbIAMOR, pn + d, result);
                    result = setValue(ref cmbGC2DOR, jus + d, result);
                    result = setValue(ref cmbCONSTSOR, nf + d, result);
                    result = setValue(ref cmbDATAOR, gb + d, result);

                    // When any combo contributed, result ends with '#', and this removes only that
                    // last separator.
                    if (result.Length > 0)
                        result = result.Remove(result.LastIndexOf(d), 1);
                }
            }
            else
            {
                if (rbtn3DMODELS.Checked)
                    result += all;

                if (rbtnINV.Checked)
                    result += all_arch;

                if (rbtnNANO.Checked)
                    result += all_foreign;

                if (rbtnView.Checked)
                {
                    result = setValue(ref cmbMC3D, gost + d, result);
                    result = setValue(ref cmbM3D, all_mech + d, result);
                    result = setValue(ref cmbIPT, standarts + d, result);
                    result = setValue(ref cmbMC2D, iso + d, result);
                    result = setValue(ref cmbMCFORM, spds + d, result);
                    result = setValue(ref cmbPIPE, din + d, result);
                    result = setValue(ref cmbUNKOBJ, csn + d, result);
                    result = setValue(ref cmbIAM, pn + d, result);
                    result = setValue(ref cmbGC2D, jus + d, result);
                    result = setValue(ref cmbCONSTS, nf + d, result);
                    result = setValue(ref cmbDATA, gb + d, result);

                    if (result.Length > 0)
                        result = result.Remove(result.LastIndexOf(d), 1);
                }
            }

            return result;
        }

        /// <summary>
        /// name already carries its trailing '#'. For example, value "GOST#", name "DIN#" and a
        /// combo giving "0" return "GOST#-DIN#"; a combo giving "" returns value unchanged.
        /// </summary>
        private string setValue(ref ComboBox cmb, string name, string value)
        {
            if (getComboBoxValue(ref cmb) == "1")           
                value += name;

            if (getComboBoxValue(ref cmb) == "0")           
                value += "-" + name;
            
            return value;
        }

        /// <summary>
        /// The inverse of getResource: "item#text" back into the combo, its item selected, and the
        /// field; "" leaves neither.
        /// </summary>
        private void setResource(ComboBox cmb, TextBox txt, string res)
        {
            // Splitting with a count of 2 cuts at the first '#' only, so "A#b#c" gives "A" and
            // "b#c" and the text may itself contain '#'. "" or a string without '#' gives one
            // element, which clears both the selection and the text below.
            var value = res.Split(new[] { '#' }, 2);
            // Checking Contains before Add keeps the list free of duplicate items, and IndexOf on
            // the next line then finds the item to select.
            if (value.Length > 1 && !cmb.Items.Contains(value[0]))
                cmb.Items.Add(value[0]);
            cmb.SelectedIndex = value.Length > 1 ? cmb.Items.IndexOf(value[0]) : -1;
            txt.Text = value.Length > 1 ? value[1] : "";
        }
        #endregion CheckValueParams
    }
}
