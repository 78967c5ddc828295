/*
 * Builds search conditions over table R of a chosen SQLite base from the form's fields, then turns
 * them into generated script files, saved tests and a tree of tests. TestIni reads the AND and OR
 * fields into summQuery and summF. btnTestRun_Click checks them and writes scripts for one base or
 * a pair of bases into the chosen folder, logging to UnionBase.sqlite. btnSave_Click stores
 * FilterAll's query and the settings as a .sql and .cfg pair. The Tests tab lists such pairs, runs
 * the checked ones by loading each .cfg into the form and running it, and copies tests into group
 * folders under ini. Base paths, counters, query, summQuery and summF are shared fields, so
 * TestIni must run before anything reads summQuery, summF or the counters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Web.Script.Serialization;
using TestSQL;

namespace TestSQL
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Path of the first base, set only by btnBase_Click and cleared by btnBaseClear_Click. Its
        /// file name without extension goes into every script name, and the KeyUp handlers read R's
        /// columns from it.
        /// </summary>
        string basefilename = "";
        /// <summary>
        /// Path of the second base. An empty value makes btnTestRun_Click take the single-base
        /// branch; any other value takes the two-base branch.
        /// </summary>
        string basefilename1 = "";
        string basefilename2 = "";
        const string SqlPath = "sql\\sql_script";
        const string SqlText = "SQLQuery.txt";
        string fFileREL = "";
        string fFileSQL = "";
        /// <summary>
        /// Progress display that btnTestRun_Click shows through progressBarLD for the length of a
        /// run and hides when the run ends.
        /// </summary>
        ProgressBar PB = new ProgressBar();
        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lets the user pick the first base. The shared openFile dialog gets its filter and title
        /// on every call because btnUnion_Click uses the same dialog.
        /// </summary>
        private void btnBase_Click(object sender, EventArgs e)
                        {
            openFile.Filter = "SQLite3 File (*.sqlite) |*.sqlite";
            openFile.Title = "Выберите базу";
            // Only Cancel stops here. txtBase is disabled in the designer, so this dialog is the
            // only way its text gets set.
            if (openFile.ShowDialog() == DialogResult.Cancel)
                return;
            if (openFile.FileName != null)
            {
                basefilename = openFile.FileName;
                txtBase.Text = basefilename;
            }
        }

        /// <summary>
        /// Picks the output folder. The stored text ends with a backslash, and btnTestRun_Click
        /// both tests this text with Directory.Exists and builds script names from it.
        /// </summary>
        private void btnFolder_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog folderBrowserDialog1 = new FolderBrowserDialog();
            if (folderBrowserDialog1.ShowDialog() != DialogResult.OK)
                return;
            txtFolder.Text = folderBrowserDialog1.SelectedPath + "\\";
        }

        /// <summary>
        /// Picks the second base into basefilename1, which switches btnTestRun_Click to its
        /// two-base branch.
        /// </summary>
        private void btnUnion_Click(object sender, EventArgs e)
        {
            openFile.Filter = "SQLite3 File (*.sqlite) |*.sqlite";
            openFile.Title = "Выберите базу";
            if (openFile.ShowDialog() == DialogResult.Cancel)
                return;
            if (openFile.FileName != null)
            {
                basefilename1 = openFile.FileName;
                txtUnion.Text = basefilename1;
            }
        }

        /// <summary>
        /// The box and the field must be cleared together, because the KeyUp handlers test
        /// txtBase.Text but open basefilename.
        /// </summary>
        private void btnBaseClear_Click(object sender, EventArgs e)
        {
            txtBase.Text = "";
            txtBase.Clear();
            basefilename = "";
        }

        /// <summary>
        /// With basefilename1 empty, the next run takes the single-base branch.
        /// </summary>
        private void btnUnionClear_Click(object sender, EventArgs e)
        {
            txtUnion.Text = "";
            txtUnion.Clear();
            basefilename1 = "";
        }

        /// <summary>
        /// An empty folder makes btnTestRun_Click stop with its folder message until a new folder
        /// is picked.
        /// </summary>
        private void btnFolderClear_Click(object sender, EventArgs e)
        {           
            txtFolder.Text = "";
            txtFolder.Clear();
        }

        /// <summary>
        /// Runs the current filter. TestIni rebuilds summQuery and summF; empty criteria or an
        /// empty folder stop the run with a message; otherwise script files are written into the
        /// folder. The locals filename1, filename2, file and filename hide the public fields of the
        /// same names, so nothing written here reaches those fields.
        /// </summary>
        private void btnTestRun_Click(object sender, EventArgs e)
        {
            // Must come first: the checks below and every file name use the summQuery and summF it
            // sets, and it zeroes count, count1 and countAll.
            TestIni();
            string filename1, filename2, file, filename = "";
            // summQuery is empty when every condition TestIni gathered came out empty.
            if (summQuery == "")
            {
                MessageBox.Show("Выберите таблицу, или заполните значениями поля, по которым надо искать ресурсы", "Критерии поиска не заданы", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            else if (txtFolder.Text == "")
            {
                MessageBox.Show("Укажите новую папку", "Папка не выбрана", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            else if (txtFolder.Text != "")
            {
                // Shown before the directory test and hidden again at the end, even when the
                // folder does not exist and nothing is written.
                PB.progressBarLD.Visible = true;
                if (Directory.Exists(txtFolder.Text))
                {
                    // The run log goes to UnionBase.sqlite in the working directory, whichever
                    // bases are chosen. The command is disposed at the end of this block.
                    SQLiteConnection connection1 = new SQLiteConnection(Unionstr);
                    using SQLiteCommand command1 = new SQLiteCommand(connection1);
                    connection1.Open();
                    // File names without extension name the scripts, e.g. "C:\bases\Main.sqlite" →
                    // "Main".
                    string fname = Path.GetFileNameWithoutExtension(basefilename);
                    string fname1 = Path.GetFileNameWithoutExtension(basefilename1);
                    if (basefilename1 == "")
                    {
                        // Single-base branch. FormQuery gets basefilename1 (empty here), the base
                        // name, count and the target path without extension; its result names the
                        // .cmd and .cfg below.
                        filename1 = FormQuery(basefilename1, fname, count, $"{txtFolder.Text}\\{summF}_{fname}");
                        // "CHCP 1251" is appended to the command file, whose commands FormQuery
                        // writes in code page 1251.
                        File.AppendAllText($"{filename1}.cmd", "CHCP 1251\n");
                        // AddCfg gets the name without extension and adds ".cfg" itself.
                        AddCfg($"{filename1}");
                        // Logs the script name with count1 in the count table. The values go in as
                        // parameters, so quotes and backslashes in the path cannot break the
                        // statement.
                        command1.CommandText = "insert into count(filename, kol) values (@filename, @kol)";
                        command1.Parameters.AddWithValue("@filename", filename1);
                        command1.Parameters.AddWithValue("@kol", count1);
                        command1.ExecuteNonQuery();
                    }
                    else
                    {
                        // Two-base branch. The combined name joins both base names with "x", e.g.
                        // bases Main and Extra give "<summF>_MainxExtra".
                        filename1 = $"{txtFolder.Text}\\{summF}_{fname}x{fname1}";
                        // UnionQuery's result names the combined .cfg written below.
                        filename2 = UnionQuery(filename1, count, fname, fname1);

                        filename1 = $"{txtFolder.Text}\\{summF}_{fname}";
                        // Each base also gets its own script set, and both calls are passed
                        // countAll. The second FormQuery gets the first call's result as its last
                        // argument.
                        filename = FormQuery(filename1, fname, countAll, filename);

                        filename1 = $"{txtFolder.Text}\\{summF}_{fname1}";
                        file = FormQuery(filename1, fname1, countAll, filename);

                        AddCfg(filename2);
                        // In this branch only the first base's .cmd gets the code-page line and a
                        // .cfg of its own.
                        File.AppendAllText($"{filename}.cmd", "CHCP 1251\n");
                        AddCfg($"{filename}");
                    }
                }

                PB.progressBarLD.Visible = false;

            }
        }
        

        /// <summary>
        /// Writes the settings of the run beside its script, as a test's .cfg, named after it.
        /// </summary>
        void AddCfg(string filename)
        {
            // Only the last part of the path is passed in, e.g. "...\Name_Main" → "Name_Main", and
            // the group is empty. The result is serialized to JSON and written as
            // "<filename>.cfg".
            createJSON($"{filename}.cfg", new JavaScriptSerializer().Serialize(setTest(Path.GetFileName(filename), "")));
        }

        /// <summary>
        /// Reads the filter of the form for a run: summQuery, the condition that a resource of R
        /// meets (the AND tab's conditions, and one of the OR tab's), with its values in queryValues;
        /// summF, the filter's name in the scripts' file names. The counts start anew.
        /// </summary>
        public void TestIni()
        {
            // and collects the conditions that must all hold; or collects those of which one must
            // hold; names collects the parts of summF.
            var and = new List<string>();
            var or = new List<string>();
            var names = new List<string>();
            // Values and counters start fresh on every run, so a previous run's parameters cannot
            // carry over.
            queryValues.Clear();
            count = count1 = countAll = 0;
            // Each call passes a key for the field, the column to compare and the typed text.
            Filter(and, names, "Name", "Name", txtName.Text);
            Filter(and, names, "Comment", "Comment", txtComment.Text);
            Filter(and, names, "Class", "Class", txtClass.Text);
            Filter(and, names, "File", "File", txtFile.Text);
            Filter(and, names, "Spec", "Spec", txtSpec.Text);
            Filter(and, names, "Script", "Script", txtScript.Text);
            // For the resource fields the column is the combo's text, which the KeyUp handlers
            // offer from R's column names.
            Filter(and, names, "Resource", cmbResource.Text, txtResource.Text);
            Filter(and, names, "FormResource", cmbFormResource.Text, txtFormResource.Text);
            // OR-tab fields reuse the AND columns under keys ending in "Or", and their conditions
            // go to or, not to and.
            Filter(or, names, "NameOr", "Name", txtNameOr.Text);
            Filter(or, names, "CommentOr", "Comment", txtCommentOr.Text);
            Filter(or, names, "ClassOr", "Class", txtClassOr.Text);
            Filter(or, names, "SpecOr", "Spec", txtSpecOr.Text);
            Filter(or, names, "ScriptOr", "Script", txtScriptOr.Text);
            Filter(or, names, "ResourceOr", cmbResourceOr.Text, txtResourceOr.Text);
            Filter(or, names, "FormResourceOr", cmbFormResourceOr.Text, txtFormResourceOr.Text);
            // The three flag combos add to the AND list.
            Flag(and, names, "Only3D", cmbOnly3d);
            Flag(and, names, "View3d", cmbView3d);
            Flag(and, names, "Embed", cmbEmbed);
            // Group's result may be empty when no group radio is checked; the join below drops
            // empty entries.
            and.Add(Group(Standartsall()));
            and.Add(Group(Viewsall()));
            // These radios share one panel, so at most one is checked and at most one of
            // "ALL_MECH", "ALL_ARCH" or "ALL_FOREIGN" goes into the name.
            names.AddRange(new[] { rbtnALL_MECH, rbtnALL_ARCH, rbtnALL_FOREIGN }.Where(radio => radio.Checked).Select(radio => radio.Text));
            // Combos chosen on the AND panels add only their names here.
            names.AddRange(Chosen(rbtnStandarts, panelStandart).Concat(Chosen(rbtnView, panelView)).Select(FilterName));
            // Each chosen OR combo adds both a condition, from Has with its own text, and a name.
            foreach (var cmb in Chosen(rbtnStandartsOr, panelStandartOr).Concat(Chosen(rbtnViewOr, panelViewOr)))
            {
                or.Add(Has(cmb, cmb.Text));
                names.Add(FilterName(cmb));
            }
            // All OR terms become a single AND term in parentheses: and = [a, b] with or = [c, d]
            // gives "a and b and (c or d)".
            if (or.Count > 0)
                and.Add("(" + string.Join(" or ", or) + ")");
            summQuery = string.Join(" and ", and.Where(condition => condition != ""));
            // Names are joined by "_", e.g. [Name, ALL_MECH] → "Name_ALL_MECH", and start every
            // script file name.
            summF = string.Join("_", names);
        }

        /// <summary>
        /// Log base opened by btnTestRun_Click. The bare file name resolves against the working
        /// directory.
        /// </summary>
        string Unionstr = @"Version = 3; Data Source=" + "UnionBase.sqlite";
        const string SqlUnionPath = "sql\\sql_union";
        string fUnionContent = "";
        #region Group
        //Фильтр групп
        public string Standartsall()
        {
            if (rbtnStandarts.Checked)
            {
                return "(" + txtGOST + txtCSN + txtNF + txtSPDS + txtPN + txtGB + txtIS + txtJUS + txtISO_ARCH + txtISO + txtANSI + txtDIN + txtCUSTOM + ")";
            }
            else if (rbtnALL_FOREIGN.Checked)
            {
                return "(" + txtNF + txtPN + txtIS + txtISO_ARCH + txtISO + txtANSI + txtDIN + txtCUSTOM + ")";
            }
            else if (rbtnALL_ARCH.Checked)
            {
                return "(" + txtCSN + txtSPDS + txtGB + txtJUS + txtISO_ARCH + ")";
            }
            else if (rbtnALL_MECH.Checked)
            {
                return "(" + txtGOST + txtNF + txtCSN + txtPN + txtSPDS + txtGB + txtIS + txtJUS + txtISO_ARCH + txtISO + txtANSI + txtDIN + txtCUSTOM + ")";
            }
            return "";
        }

        /// <summary>
        /// Uses the same sets as Standartsall but prefixes each column token with "A.", e.g. "Y_24"
        /// → "A.Y_24". ISO_ARCH is matched as "YD_24" in the Standarts and ALL_MECH branches, since
        /// "Y_24" is not a substring of "YD_24".
        /// </summary>
        public string Standartsall1()
        {
            if (rbtnStandarts.Checked)
            {
                return "(" + txtGOST.Replace("Y_24", "A.Y_24") + txtCSN.Replace("Y_24", "A.Y_24") + txtNF.Replace("Y_24", "A.Y_24") + txtSPDS.Replace("Y_24", "A.Y_24") + txtPN.Replace("Y_24", "A.Y_24") + txtGB.Replace("Y_24", "A.Y_24") + txtIS.Replace("Y_24", "A.Y_24") + txtJUS.Replace("Y_24", "A.Y_24") + txtISO_ARCH.Replace("YD_24", "A.YD_24") + txtISO.Replace("Y_24", "A.Y_24") + txtANSI.Replace("Y_24", "A.Y_24") + txtDIN.Replace("Y_24", "A.Y_24") + txtCUSTOM.Replace("Y_24", "A.Y_24") + ")";
            }
            else if (rbtnALL_FOREIGN.Checked)
            {
                return "(" + txtNF.Replace("Y_24", "A.Y_24") + txtPN.Replace("Y_24", "A.Y_24") + txtIS.Replace("Y_24", "A.Y_24") + txtISO_ARCH.Replace("Y_24", "A.Y_24") + txtISO.Replace("Y_24", "A.Y_24") + txtANSI.Replace("Y_24", "A.Y_24") + txtDIN.Replace("Y_24", "A.Y_24") + txtCUSTOM.Replace("Y_24", "A.Y_24") + ")";
            }
            else if (rbtnALL_ARCH.Checked)
            {
                return "(" + txtCSN.Replace("Y_24", "A.Y_24") + txtSPDS.Replace("Y_24", "A.Y_24") + txtGB.Replace("Y_24", "A.Y_24") + txtJUS.Replace("Y_24", "A.Y_24") + txtISO_ARCH.Replace("Y_24", "A.Y_24") + ")";
            }
            else if (rbtnALL_MECH.Checked)
            {
                return "(" + txtGOST.Replace("Y_24", "A.Y_24") + txtNF.Replace("Y_24", "A.Y_24") + txtCSN.Replace("Y_24", "A.Y_24") + txtPN.Replace("Y_24", "A.Y_24") + txtSPDS.Replace("Y_24", "A.Y_24") + txtGB.Replace("Y_24", "A.Y_24") + txtIS.Replace("Y_24", "A.Y_24") + txtJUS.Replace("Y_24", "A.Y_24") + txtISO_ARCH.Replace("YD_24", "A.YD_24") + txtISO.Replace("Y_24", "A.Y_24") + txtANSI.Replace("Y_24", "A.Y_24") + txtDIN.Replace("Y_24", "A.Y_24") + txtCUSTOM.Replace("Y_24", "A.Y_24") + ")";
            }
            return "";
        }

        /// <summary>
        /// Applies only with the Standarts radio. In each piece, every "and" becomes "A" when that
        /// standard's combo has a value and is removed when the combo is blank. For example, a
        /// piece "p and q" gives "p A q" with its combo set and "p  q" without.
        /// </summary>
        public string Standartsall2()
        {
            if (rbtnStandarts.Checked)
            {
                string replaceText1 = new string('A', cmbGOST.Text != "" ? 1 : 0);
                string replaceText2 = new string('A', cmbCSN.Text != "" ? 1 : 0);
                string replaceText3 = new string('A', cmbNF.Text != "" ? 1 : 0);
                string replaceText4 = new string('A', cmbSPDS.Text != "" ? 1 : 0);
                string replaceText5 = new string('A', cmbPN.Text != "" ? 1 : 0);
                string replaceText6 = new string('A', cmbGB.Text != "" ? 1 : 0);
                string replaceText7 = new string('A', cmbIS.Text != "" ? 1 : 0);
                string replaceText8 = new string('A', cmbJUS.Text != "" ? 1 : 0);
                string replaceText9 = new string('A', cmbISO_ARCH.Text != "" ? 1 : 0);
                string replaceText10 = new string('A', cmbISO.Text != "" ? 1 : 0);
                string replaceText11 = new string('A', cmbANSI.Text != "" ? 1 : 0);
                string replaceText12 = new string('A', cmbDIN.Text != "" ? 1 : 0);
                string replaceText13 = new string('A', cmbCUSTOM.Text != "" ? 1 : 0);

                return txtGOST.Replace("and", replaceText1) + txtCSN.Replace("and", replaceText2) + txtNF.Replace("and", replaceText3) + txtSPDS.Replace("and", replaceText4) + txtPN.Replace("and", replaceText5) + txtGB.Replace("and", replaceText6) + txtIS.Replace("and", replaceText7) + txtJUS.Replace("and", replaceText8) + txtISO_ARCH.Replace("and", replaceText9) + txtISO.Replace("and", replaceText10) + txtANSI.Replace("and", replaceText11) + txtDIN.Replace("and", replaceText12) + txtCUSTOM.Replace("and", replaceText13);
            }
            return "";
        }

        /// <summary>
        /// Returns only ")" or "". With the Standarts radio, any set combo gives ")". With no combo
        /// set, ")" comes only when filename contains Standartsall2's text with every "A" and "Z"
        /// turned into "0". Any of the three ALL_ radios gives ")" without looking at filename;
        /// rbtnALL or no radio gives "".
        /// </summary>
        public string Standartsall3(string filename)
        {
            if (rbtnStandarts.Checked)
            {
                if (cmbGOST.Text != "" || cmbCSN.Text != "" || cmbNF.Text != "" || cmbSPDS.Text != "" || cmbPN.Text != "" || cmbGB.Text != "" || cmbIS.Text != "" || cmbJUS.Text != "" ||
                    cmbISO_ARCH.Text != "" || cmbISO.Text != "" || cmbANSI.Text != "" || cmbDIN.Text != "" || cmbCUSTOM.Text != "")
                {
                    return ")";
                }
                else if (Standartsall2() == "")
                {
                    return "";
                }
                else if (filename.Contains(Standartsall2().Replace("A", "0").Replace("Z", "0")))
                {
                    return ")";
                }
            }
            else if (rbtnALL_FOREIGN.Checked || rbtnALL_ARCH.Checked || rbtnALL_MECH.Checked)
            {
                return ")";
            }
            return "";
        }

        /// <summary>
        /// Views counterpart of Standartsall2, used only with the View radio. Each "and" in a piece
        /// becomes "A" when that view's combo is set and is removed when the combo is blank.
        /// </summary>
        public string Viewsall2()
        {
            if (rbtnView.Checked)
            {
                string replaceText1 = cmbMC2D.Text != "" ? "A" : "";
                string replaceText2 = cmbGC2D.Text != "" ? "A" : "";
                string replaceText3 = cmbM3D.Text != "" ? "A" : "";
                string replaceText4 = cmbMC3D.Text != "" ? "A" : "";
                string replaceText5 = cmbUNKOBJ.Text != "" ? "A" : "";
                string replaceText6 = cmbPIPE.Text != "" ? "A" : "";
                string replaceText7 = cmbDATA.Text != "" ? "A" : "";
                string replaceText8 = cmbIPT.Text != "" ? "A" : "";
                string replaceText9 = cmbIAM.Text != "" ? "A" : "";
                string replaceText10 = cmbMCFORM.Text != "" ? "A" : "";
                string replaceText11 = cmbCONSTS.Text != "" ? "A" : "";

                return txtMC2D.Replace("and", replaceText1) + txtGC2D.Replace("and", replaceText2) + txtM3D.Replace("and", replaceText3) +
                       txtMC3D.Replace("and", replaceText4) + txtUNKOBJ.Replace("and", replaceText5) + txtPIPE.Replace("and", replaceText6) +
                       txtDATA.Replace("and", replaceText7) + txtIPT.Replace("and", replaceText8) + txtIAM.Replace("and", replaceText9) +
                       txtMCFORM.Replace("and", replaceText10) + txtCONSTS.Replace("and", replaceText11);
            }
            return "";
        }

        /// <summary>
        /// Returns only ")" or "". Unlike Standartsall3, one set combo is not enough by itself:
        /// more than one gives ")", and otherwise filename must contain Viewsall2's text with every
        /// "A" turned into "0". There is no branch for the other view radios.
        /// </summary>
        public string Viewsall3(string filename)
        {
            if (rbtnView.Checked)
            {
                bool[] conditions = {
                    cmbMC2D.Text != "",
                    cmbGC2D.Text != "",
                    cmbM3D.Text != "",
                    cmbMC3D.Text != "",
                    cmbUNKOBJ.Text != "",
                    cmbPIPE.Text != "",
                    cmbDATA.Text != "",
                    cmbIPT.Text != "",
                    cmbIAM.Text != "",
                    cmbMCFORM.Text != "",
                    cmbCONSTS.Text != ""
                };

                // Counts the set combos, e.g. MC2D and IPT set → 2, which returns ")" at once.
                int selectedConditionsCount = conditions.Count(c => c);

                if (selectedConditionsCount > 1)
                {
                    return ")";
                }
                else if (Viewsall2() == "")
                {
                    return "";
                }
                else if (filename.Contains(Viewsall2().Replace("A", "0")))
                {
                    return ")";
                }
            }
            return "";
        }
        #endregion

        #region FilterName
        //Названия Доп. фильтров
        public string Standartsnamechk()
        {
            return txtGOST.Replace("and", "") + txtCSN.Replace("and", "") + txtNF.Replace("and", "") + txtSPDS.Replace("and", "") +
                   txtPN.Replace("and", "") + txtGB.Replace("and", "") + txtIS.Replace("and", "") + txtJUS.Replace("and", "") +
                   txtISO_ARCH.Replace("and", "") + txtISO.Replace("and", "") + txtANSI.Replace("and", "") + txtDIN.Replace("and", "") +
                   txtCUSTOM.Replace("and", "");
        }

        /// <summary>
        /// The same pieces with their "A." prefixes removed, e.g. "A.Y_24" → "Y_24".
        /// </summary>
        public string Standartsnamechk1()
        {
            return txtGOST.Replace("A.", "") + txtCSN.Replace("A.", "") + txtNF.Replace("A.", "") + txtSPDS.Replace("A.", "") +
                   txtPN.Replace("A.", "") + txtGB.Replace("A.", "") + txtIS.Replace("A.", "") + txtJUS.Replace("A.", "") +
                   txtISO_ARCH.Replace("A.", "") + txtISO.Replace("A.", "") + txtANSI.Replace("A.", "") + txtDIN.Replace("A.", "") +
                   txtCUSTOM.Replace("A.", "");
        }

        /// <summary>
        /// Views pieces with every "and" removed, also appended by FilterAll.
        /// </summary>
        public string Viewsnamechk()
        {
            return txtMC2D.Replace("and", "") + txtGC2D.Replace("and", "") + txtM3D.Replace("and", "") + txtMC3D.Replace("and", "") +
                   txtUNKOBJ.Replace("and", "") + txtPIPE.Replace("and", "") + txtDATA.Replace("and", "") + txtIPT.Replace("and", "") +
                   txtIAM.Replace("and", "") + txtMCFORM.Replace("and", "") + txtCONSTS.Replace("and", "");
        }

        public string Viewsnamechk1()
        {
            return txtMC2D.Replace("A.", "") + txtGC2D.Replace("A.", "") + txtM3D.Replace("A.", "") + txtMC3D.Replace("A.", "") +
                   txtUNKOBJ.Replace("A.", "") + txtPIPE.Replace("A.", "") + txtDATA.Replace("A.", "") + txtIPT.Replace("A.", "") +
                   txtIAM.Replace("A.", "") + txtMCFORM.Replace("A.", "") + txtCONSTS.Replace("A.", "");
        }
        #endregion        

        #region Filter
        //Фильтры
        public string query = "";

        /// <summary>
        /// Builds query for saving. It calls TestIni first, so summQuery and summF are refreshed
        /// too. It then puts the raw text of every field plus the standards and views pieces inside
        /// one "WHERE ( … )" group and appends the legacy and name pieces after it. Typed text goes
        /// into this SQL as written, unlike TestIni's conditions, whose values are kept in
        /// queryValues.
        /// </summary>
        public void FilterAll()
        {
            TestIni();
            query = $"SELECT * FROM R WHERE (" +
                $"{txtName.Text}{txtNameOr.Text}{txtComment.Text}{txtCommentOr.Text}{txtClass.Text}{txtClassOr.Text}{txtFile.Text}{txtFileOr.Text}{txtSpec.Text}{txtSpecOr.Text}{txtScript.Text}{txtScriptOr.Text}" +
                $"{txtResource.Text}{txtResourceOr.Text}{txtFormResource.Text}{txtFormResourceOr.Text}{txtOnly3d.Text}{txtOnly3dOr.Text}{txtView3d.Text}{txtView3dOr.Text}" +
                $"{txtEmbed.Text}{txtEmbedOr.Text}{Standartsall()}{Standartsall1()}{Viewsall()}{Viewsall1()})" +
                $"{LegacyNames.Replace("and", "")}{Standartsnamechk()}{Viewsnamechk()}";
        }
        #endregion

        #region  Count
        //Счетчики
        public int count;
        /// <summary>
        /// Number of distinct Raw_Tex_ID values, logged beside the script name in UnionBase's count
        /// table.
        /// </summary>
        public int count1;
        /// <summary>
        /// Runs the template twice against the base in Constr: first wrapped in a distinct count of
        /// Raw_Tex_ID, then as written. query must already hold the current filter, as FilterAll
        /// leaves it, because it replaces $Query in both runs.
        /// </summary>
        public void Count()
        {
            // This local hides the class constant of the same value.
            string SqlText = "SQLQuery.txt";
            // The two constants are joined with no separator, giving "sql\sql_scriptSQLQuery.txt"
            // relative to the working directory.
            string fContent = File.ReadAllText(SqlPath + SqlText);

            SQLiteConnection connection = new SQLiteConnection(Constr);
            using SQLiteCommand command = new SQLiteCommand(connection);
            connection.Open();

            // $Script is removed before both runs, so neither run sees it, and the later Replace
            // of $Script finds nothing left.
            fContent = fContent.Replace("$Script", "");
            // The template's own result becomes the IN list; e.g. if it selects IDs 5, 5 and 7,
            // the count is 2.
            command.CommandText = $"select count(distinct Raw_Tex_ID) as summ1 from R where Raw_Tex_ID IN ({fContent.Replace("$Query", query)})";
            // Convert.ToInt32 turns a null scalar into 0.
            count1 = Convert.ToInt32(command.ExecuteScalar());

            // $Copy becomes the output folder text only for the second run.
            fContent = fContent.Replace("$Copy", txtFolder.Text).Replace("$Script", null);
            command.CommandText = $"{fContent.Replace("$Query", query)}";
            // count takes the first column of the first row that the template returns.
            count = Convert.ToInt32(command.ExecuteScalar());
        }
        #endregion

        #region Script
        /// <summary>
        /// Condition built by TestIni. An empty value means no criteria, which btnTestRun_Click
        /// rejects.
        /// </summary>
        public string summQuery = "";
        /// <summary>
        /// Name part built by TestIni and joined with "_"; it starts each script name.
        /// </summary>
        public string summF = "";
        /// <summary>
        /// btnTestRun_Click declares locals with these names, so its file names do not land here.
        /// </summary>
        public string filename1 = "";
        public string filename = "";
        public string filename2 = "";
        public string file = "";
        /// <summary>
        /// Zeroed by TestIni and passed to each per-base FormQuery call in the two-base run.
        /// </summary>
        public int countAll;
        #endregion

        #region Language
        public string sqlText = "";
        /// <summary>
        /// Starts with the same names as cmbLang's list. Each KeyUp handler replaces it with an
        /// array of reader.FieldCount nulls, which is one entry here, since the query selects only
        /// name.
        /// </summary>
        public string[] lang = { "Label", "English", "Russian", "German", "Polish", "Cxech", "French", "Spanish" };
        /// <summary>
        /// While a base is chosen, each key press refills the list with R's columns whose names
        /// contain the typed text, leaves out Label_U, and drops the list open. LIKE with "%text%"
        /// matches anywhere and ignores ASCII case, so "eng" finds English. Any error is shown in a
        /// message box, and the list still drops down.
        /// </summary>
        public void cmbLang_KeyUp(object sender, KeyEventArgs e)
        {
            if (txtBase.Text != "")
            {
                cmbLang.Items.Clear();
                // Opens basefilename, which btnBase_Click and btnBaseClear_Click keep in step with
                // txtBase.
                var con = new SQLiteConnection(@$"Version = 3; Data Source={basefilename}");//txtBase.Text
                var com = new SQLiteCommand("Select name from pragma_table_info('R') where name like @pattern and name !='Label_U'", con);
                // The typed text goes in as a parameter, so it cannot change the statement, though
                // % and _ in it still act as wildcards.
                com.Parameters.AddWithValue("@pattern", $"%{cmbLang.Text}%");
                try
                {
                    con.Open();
                    SQLiteDataReader reader = com.ExecuteReader();
                    lang = new string[reader.FieldCount];
                    while (reader.Read())
                    {
                        cmbLang.Items.Add(reader["name"]);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                cmbLang.DroppedDown = true;
                cmbLang.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Same lookup as cmbLang_KeyUp, for the AND resource column, with Label_U included.
        /// </summary>
        public void cmbResource_KeyUp(object sender, KeyEventArgs e)
        {
            if (txtBase.Text != "")
            {
                cmbResource.Items.Clear();
                var con = new SQLiteConnection(@$"Version = 3; Data Source={basefilename}");
                var com = new SQLiteCommand("Select name from pragma_table_info('R') where name like @pattern", con);
                com.Parameters.AddWithValue("@pattern", $"%{cmbResource.Text}%");
                try
                {
                    con.Open();
                    SQLiteDataReader reader = com.ExecuteReader();
                    lang = new string[reader.FieldCount];
                    while (reader.Read())
                    {
                        cmbResource.Items.Add(reader["name"]);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                cmbResource.DroppedDown = true;
                cmbResource.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Same lookup, for the OR resource column.
        /// </summary>
        public void cmbResourceOr_KeyUp(object sender, KeyEventArgs e)
        {
            if (txtBase.Text != "")
            {
                cmbResourceOr.Items.Clear();
                var con = new SQLiteConnection(@$"Version = 3; Data Source={basefilename}");
                var com = new SQLiteCommand("Select name from pragma_table_info('R') where name like @pattern", con);
                com.Parameters.AddWithValue("@pattern", $"%{cmbResourceOr.Text}%");
                try
                {
                    con.Open();
                    SQLiteDataReader reader = com.ExecuteReader();
                    lang = new string[reader.FieldCount];
                    while (reader.Read())
                    {
                        cmbResourceOr.Items.Add(reader["name"]);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                cmbResourceOr.DroppedDown = true;
                cmbResourceOr.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Same lookup, for the AND form-resource column.
        /// </summary>
        public void cmbFormResource_KeyUp(object sender, KeyEventArgs e)
        {
            if (txtBase.Text != "")
            {
                cmbFormResource.Items.Clear();
                var con = new SQLiteConnection(@$"Version = 3; Data Source={basefilename}");
                var com = new SQLiteCommand("Select name from pragma_table_info('R') where name like @pattern", con);
                com.Parameters.AddWithValue("@pattern", $"%{cmbFormResource.Text}%");
                try
                {
                    con.Open();
                    SQLiteDataReader reader = com.ExecuteReader();
                    lang = new string[reader.FieldCount];
                    while (reader.Read())
                    {
                        cmbFormResource.Items.Add(reader["name"]);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                cmbFormResource.DroppedDown = true;
                cmbFormResource.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Same lookup, for the OR form-resource column.
        /// </summary>
        public void cmbFormResourceOr_KeyUp(object sender, KeyEventArgs e)
        {
            if (txtBase.Text != "")
            {
                cmbFormResourceOr.Items.Clear();
                var con = new SQLiteConnection(@$"Version = 3; Data Source={basefilename}");
                var com = new SQLiteCommand("Select name from pragma_table_info('R') where name like @pattern", con);
                com.Parameters.AddWithValue("@pattern", $"%{cmbFormResourceOr.Text}%");
                try
                {
                    con.Open();
                    SQLiteDataReader reader = com.ExecuteReader();
                    lang = new string[reader.FieldCount];
                    while (reader.Read())
                    {
                        cmbFormResourceOr.Items.Add(reader["name"]);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                cmbFormResourceOr.DroppedDown = true;
                cmbFormResourceOr.Cursor = Cursors.Default;
            }
        }
        #endregion

        #region EventButtonClick
        private void btnClear_Click(object sender, EventArgs e)
        {
            ClearValues();
        }

        /// <summary>
        /// Loads the saved settings of the test that getPath() names into the form; ".cfg" is added
        /// here.
        /// </summary>
        private void btnLoad_Click(object sender, EventArgs e)
        {
            loadTestFile($"{getPath()}.cfg");
        }

        private void btnRun_Click(object sender, EventArgs e)
        {
            // ClearValues gets the checked state of the four panel radios.
            ClearValues(rbtnView.Checked, rbtnViewOr.Checked, rbtnStandarts.Checked, rbtnStandartsOr.Checked);
            // Each checked test of the tree runs with its settings, as "Запустить" runs the fields.
            foreach (var test in checkedTests())
            {
                // Loading must come before the click call, because btnTestRun_Click reads the form
                // through TestIni; "x.sql" gives "x.cfg".
                loadTestFile(Path.ChangeExtension(test, ".cfg"));
                btnTestRun_Click(sender, e);
            }
        }

        /// <summary>
        /// Needs a node selected in treeTest. With txtTest empty, the box is only disabled.
        /// </summary>
        private void btnEditTest_Click(object sender, EventArgs e)
        {
            if (txtTest.Text != "")
            {
                txtTest.Enabled = true;
                txtTest.AppendText(treeTest.SelectedNode.Text);
            }
            else
                txtTest.Enabled = false;
        }

        private void btnCreateGroup_Click(object sender, EventArgs e)
        {
            // The path is relative to the working directory. A new folder is added to cmbGroups as
            // "ini\<name>"; an existing one adds nothing, so the list gets no duplicates.
            var path = Path.GetFullPath($"ini\\{txtGroup.Text}");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
                cmbGroups.Items.Add($"ini\\{txtGroup.Text}");
            }
        }

        private void btnGroupJoin_Click(object sender, EventArgs e)
        {
            var folder = cmbGroups.Text;
            // Takes the text after the last backslash, e.g. "grp\t1.sql" → "t1.sql". With no
            // backslash, LastIndexOf gives -1 and the whole text is kept.
            var file = treeTest.SelectedNode.Text.Substring(treeTest.SelectedNode.Text.LastIndexOf(@"\") + 1);

            var PathToFile = Path.GetFullPath($"ini\\{file}");
            var newPath = Path.GetFullPath($"{folder}\\{file}");

            // An existing copy in the group is left as it is, not overwritten.
            if (!File.Exists(newPath))
            {
                File.Copy(PathToFile, newPath);
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // The name is used as typed, so it must include any extension. A missing file is
            // skipped.
            var filename = txtTest.Text;
            var path = Path.GetFullPath($"ini\\{filename}");
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // FilterAll must run first so that query holds the current fields.
            FilterAll();
            // The test is its query and its settings, in the chosen group.
            var path = getPath();
            // WriteAllText replaces any test already saved at this path.
            File.WriteAllText($"{path}.sql", query);
            createJSON($"{path}.cfg", new JavaScriptSerializer().Serialize(setTest(txtTest.Text, cmbGroups.Text)));
        }

        /// <summary>
        /// The AND standards panel turns pink while its radio is checked. The event also fires on
        /// uncheck, so the colour is reset then.
        /// </summary>
        private void rbtnStandarts_CheckedChanged(object sender, EventArgs e)
        {
            if (rbtnStandarts.Checked == true)
                panelStandart.BackColor = System.Drawing.Color.FromArgb(252, 213, 246);
            else
                panelStandart.BackColor = System.Drawing.Color.Transparent;
        }

        private void rbtnStandartsOr_CheckedChanged(object sender, EventArgs e)
        {
            if (rbtnStandartsOr.Checked == true)
                panelStandartOr.BackColor = System.Drawing.Color.FromArgb(252, 213, 246);
            else
                panelStandartOr.BackColor = System.Drawing.Color.Transparent;
        }

        /// <summary>
        /// The same tint follows the AND views radio; the two OR handlers do the same for their
        /// panels.
        /// </summary>
        private void rbtnView_CheckedChanged(object sender, EventArgs e)
        {
            if (rbtnView.Checked == true)
                panelView.BackColor = System.Drawing.Color.FromArgb(252, 213, 246);
            else
                panelView.BackColor = System.Drawing.Color.Transparent;
        }

        private void rbtnViewOr_CheckedChanged(object sender, EventArgs e)
        {
            if (rbtnViewOr.Checked == true)
                panelViewOr.BackColor = System.Drawing.Color.FromArgb(252, 213, 246);
            else
                panelViewOr.BackColor = System.Drawing.Color.Transparent;
        }

        /// <summary>
        /// The tree is emptied before the dialog opens, so cancelling leaves it empty.
        /// </summary>
        private void btnChooseFile_Click(object sender, EventArgs e)
        {
            treeTest.Nodes.Clear();
            FolderBrowserDialog folder = new FolderBrowserDialog();
            if (folder.ShowDialog() == DialogResult.OK)
            {
                txtChooseFile.Text = folder.SelectedPath;
            }
            else
                return;
            var files = Directory.EnumerateFileSystemEntries(folder.SelectedPath);
            // Oldest first, by last write time.
            files = files.OrderBy(file => new FileInfo(file).LastWriteTime);

            foreach (var file in files)
            {
                // Only .sql files with a .cfg beside them become tests. The extension test is
                // case-sensitive, so ".SQL" is skipped, and folders fail File.Exists.
                if (File.Exists(file) && Path.GetExtension(file) == ".sql" && File.Exists(Path.ChangeExtension(file, ".cfg")))
                    AppendToTree(treeTest, file);
            }

            // Each name in folders, with its backslashes removed, must key a top-level node of
            // treeTest, e.g. "grp\" → "grp"; a missing key gives null here.
            foreach (var folderName in folders)
            {
                var group = folderName.Replace(@"\", "");
                int cnt = treeTest.Nodes[group].GetNodeCount(false);

                treeTest.Nodes[group].ContextMenuStrip = contextMenuStrip1;
                // GetNodeCount(false) counts direct children only. Groups with children show their
                // count, e.g. "grp (3)"; empty groups keep their plain name.
                if (cnt > 0)
                    treeTest.Nodes[group].Text = group + " (" + cnt.ToString() + ")";

                treeTest.ExpandAll();
            }
        }
        #endregion

        #region Designer
        /// <summary>
        /// Container that owns components such as contextMenuStrip1; it is created with them in
        /// InitializeComponent.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private Label label7;
        private Label label8;
        private Label label9;
        private Label label10;
        private Label label11;
        private Label label12;
        private Label label13;
        private Label label14;
        private Label label15;
        private Label label16;
        private Label label17;
        private Label label18;
        private Label label19;
        private Label label20;
        private Label label21;
        private Label label22;
        private Label label23;
        private Label label24;
        private Label label25;
        private Label label26;
        private Label label27;
        private Label label28;
        private Label label29;
        private Label label30;
        private Label label31;
        private Label label32;
        private Label label33;
        private Label label34;
        private Label label35;
        private Label label36;
        private Label label37;
        private Label label38;
        private Label label39;
        private Label label40;
        private Label label41;
        private Label label42;
        private Label label43;
        private Label label44;
        private Label label45;
        private Label label46;
        private Label label47;
        private Label label48;
        private Label label49;
        private Label label50;
        private Label label51;
        private Label label52;
        private Label label53;
        private Label label54;
        private Label label55;
        private Label label56;
        private Label label57;
        private Label label58;
        private Label label59;
        private Label label60;
        private Label label61;
        private Label label62;
        private Label label63;
        private Label label64;
        private Label label65;
        private Label label66;
        private Label label67;

        /// <summary>
        /// Each AND text box has an Or twin on the ИЛИ page of the same tab control.
        /// </summary>
        private TextBox txtName;
        private TextBox txtNameOr;
        private TextBox txtComment;
        private TextBox txtCommentOr;
        private TextBox txtClass;
        private TextBox txtClassOr;
        private TextBox txtFile;
        private TextBox txtSpec;
        private TextBox txtSpecOr;
        private TextBox txtScript;
        private TextBox txtScriptOr;
        private TextBox txtResource;
        private TextBox txtResourceOr;
        private TextBox txtFormResource;
        private TextBox txtFormResourceOr;
        /// <summary>
        /// txtFolder, txtUnion, txtBase and txtChooseFile are disabled in InitializeComponent, so
        /// only their dialogs set them.
        /// </summary>
        private TextBox txtFolder;
        private TextBox txtUnion;
        private TextBox txtBase;
        private TextBox txtGroup;
        private TextBox txtChooseFile;
        private TextBox txtTest;

        private RadioButton rbtnINV;
        private RadioButton rbtnNANO;
        private RadioButton rbtn3DMODELS;
        private RadioButton rbtnView;
        private RadioButton rbtnALL_MECH;
        private RadioButton rbtnStandarts;
        private RadioButton rbtnALL;
        private RadioButton rbtnALL_ARCH;
        private RadioButton rbtnALL_FOREIGN;
        private RadioButton rbtnALL_MECHOr;
        private RadioButton rbtnStandartsOr;
        private RadioButton rbtnALLOr;
        private RadioButton rbtnALL_ARCHOr;
        private RadioButton rbtnALL_FOREIGNOr;
        private RadioButton rbtnViewOr;
        private RadioButton rbtn3DMODELSOr;
        private RadioButton rbtnNANOOr;
        private RadioButton rbtnINVOr;

        private Panel panelView;
        private Panel panelViews;
        private Panel panelStandarts;
        private Panel panelStandart;
        private Panel panelBase;
        private Panel panelObject;
        private Panel panelStandartsOr;
        private Panel panelStandartOr;
        private Panel panelViewsOr;
        private Panel panelViewOr;

        /// <summary>
        /// The view and standard combos all list "", "есть" and "нет". The blank first item is the
        /// "not set" value that the Standartsall and Viewsall checks test for.
        /// </summary>
        private ComboBox cmbCONSTS;
        private ComboBox cmbIAM;
        private ComboBox cmbUNKOBJ;
        private ComboBox cmbMC2D;
        private ComboBox cmbMCFORM;
        private ComboBox cmbDATA;
        private ComboBox cmbIPT;
        private ComboBox cmbPIPE;
        private ComboBox cmbMC3D;
        private ComboBox cmbGC2D;
        private ComboBox cmbM3D;
        private ComboBox cmbNF;
        private ComboBox cmbCSN;
        private ComboBox cmbGOST;
        private ComboBox cmbPN;
        private ComboBox cmbCUSTOM;
        private ComboBox cmbSPDS;
        private ComboBox cmbISO;
        private ComboBox cmbIS;
        private ComboBox cmbANSI;
        private ComboBox cmbISO_ARCH;
        private ComboBox cmbJUS;
        private ComboBox cmbGB;
        private ComboBox cmbDIN;
        /// <summary>
        /// Starts with the same eight names as lang; cmbLang_KeyUp replaces them with column names.
        /// </summary>
        private ComboBox cmbLang;
        /// <summary>
        /// Lists csv, htm and cmd; its SelectedIndexChanged goes to cmbOutput_SelectedIndexChanged.
        /// </summary>
        private ComboBox cmbOutput;
        private ComboBox cmbView3d;
        private ComboBox cmbEmbed;
        private ComboBox cmbOnly3d;
        private ComboBox cmbDINOR;
        private ComboBox cmbGOSTOR;
        private ComboBox cmbISO_ARCHOR;
        private ComboBox cmbNFOR;
        private ComboBox cmbGBOR;
        private ComboBox cmbCSNOR;
        private ComboBox cmbJUSOR;
        private ComboBox cmbCUSTOMOR;
        private ComboBox cmbISOOR;
        private ComboBox cmbSPDSOR;
        private ComboBox cmbANSIOR;
        private ComboBox cmbPNOR;
        private ComboBox cmbISOR;
        /// <summary>
        /// Start with the lang names; the KeyUp handlers swap in R's column names.
        /// </summary>
        private ComboBox cmbResource;
        private ComboBox cmbResourceOr;
        private ComboBox cmbFormResource;
        private ComboBox cmbFormResourceOr;
        private ComboBox cmbMC3DOR;
        private ComboBox cmbM3DOR;
        private ComboBox cmbPIPEOR;
        private ComboBox cmbGC2DOR;
        private ComboBox cmbIPTOR;
        private ComboBox cmbDATAOR;
        private ComboBox cmbMCFORMOR;
        private ComboBox cmbMC2DOR;
        private ComboBox cmbUNKOBJOR;
        private ComboBox cmbIAMOR;
        private ComboBox cmbCONSTSOR;
        /// <summary>
        /// Filled by btnCreateGroup_Click; its text is the target folder for btnGroupJoin_Click.
        /// </summary>
        private ComboBox cmbGroups;

        private Button btnTestRun;
        private Button btnFolderClear;
        private Button btnUnionClear;
        private Button btnBaseClear;
        private Button btnFolder;
        private Button btnUnion;
        private Button btnBase;
        private Button btnSave;
        private Button btnClear;
        private Button btnEditTest;
        private Button btnCreateGroup;
        private Button btnGroupJoin;
        private Button btnChooseFile;
        private Button btnRun;
        private Button btnDelete;
        private Button btnLoad;

        private TabControl tabStandart;
        private TabControl tabSpec;
        private TabControl tabComment;
        private TabControl tabClass;
        private TabControl tabName;
        private TabControl tabScript;
        private TabControl tabResource;
        private TabControl tabFormResource;
        private TabControl tabView;
        private TabControl tabControl1;

        private TabPage tabPage1;
        private TabPage tabPage2;
        private TabPage tabPage3;
        private TabPage tabPage4;
        private TabPage tabPage5;
        private TabPage tabPage6;
        private TabPage tabPage7;
        private TabPage tabPage8;
        private TabPage tabPage9;
        private TabPage tabPage10;
        private TabPage tabPage11;
        private TabPage tabPage12;
        private TabPage tabPage13;
        private TabPage tabPage14;
        private TabPage tabPage15;
        private TabPage tabPage16;
        private TabPage tabPage17;
        private TabPage tabPage18;
        private TabPage tabPage19;
        private TabPage tabPage20;

        private RichTextBox richSQL;
        /// <summary>
        /// Shows checkboxes; AfterCheck and NodeMouseClick are wired in InitializeComponent.
        /// </summary>
        private TreeView treeTest;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem toolDeleteGroup;
        /// <summary>
        /// Shared by btnBase_Click and btnUnion_Click, which set its filter and title on each use.
        /// </summary>
        private OpenFileDialog openFile;

        /// <summary>
        /// Creates every control and suspends layout while setting positions and sizes, then
        /// resumes it. It wires the handlers: buttons to their _Click methods, cmbLang and the four
        /// column combos to their KeyUp lookups, the tree's AfterCheck and NodeMouseClick, the
        /// context menu's toolDeleteGroup, and the form's Load. The Параметры tab holds the base,
        /// folder and filter fields, each as an И (AND) and ИЛИ (OR) pair; the Тесты tab holds the
        /// test tree and the group controls. label3 tells the user that "#" separates several
        /// values in one field.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            label1 = new Label();
            label2 = new Label();
            label4 = new Label();
            txtName = new TextBox();
            label5 = new Label();
            txtComment = new TextBox();
            label6 = new Label();
            txtClass = new TextBox();
            label7 = new Label();
            txtFile = new TextBox();
            label8 = new Label();
            txtSpec = new TextBox();
            label9 = new Label();
            txtScript = new TextBox();
            label10 = new Label();
            txtResource = new TextBox();
            label11 = new Label();
            txtFormResource = new TextBox();
            label12 = new Label();
            rbtnINV = new RadioButton();
            rbtnNANO = new RadioButton();
            rbtn3DMODELS = new RadioButton();
            rbtnView = new RadioButton();
            panelView = new Panel();
            label54 = new Label();
            label53 = new Label();
            label52 = new Label();
            label51 = new Label();
            label50 = new Label();
            label49 = new Label();
            label48 = new Label();
            label47 = new Label();
            label46 = new Label();
            label45 = new Label();
            label44 = new Label();
            cmbCONSTS = new ComboBox();
            cmbIAM = new ComboBox();
            cmbUNKOBJ = new ComboBox();
            cmbMC2D = new ComboBox();
            cmbMCFORM = new ComboBox();
            cmbDATA = new ComboBox();
            cmbIPT = new ComboBox();
            cmbPIPE = new ComboBox();
            cmbMC3D = new ComboBox();
            cmbGC2D = new ComboBox();
            cmbM3D = new ComboBox();
            panelViews = new Panel();
            panelStandarts = new Panel();
            rbtnALL_MECH = new RadioButton();
            rbtnStandarts = new RadioButton();
            panelStandart = new Panel();
            label30 = new Label();
            label29 = new Label();
            label28 = new Label();
            label27 = new Label();
            label26 = new Label();
            label25 = new Label();
            label24 = new Label();
            label23 = new Label();
            label22 = new Label();
            label21 = new Label();
            label20 = new Label();
            label19 = new Label();
            label18 = new Label();
            cmbNF = new ComboBox();
            cmbCSN = new ComboBox();
            cmbGOST = new ComboBox();
            cmbPN = new ComboBox();
            cmbCUSTOM = new ComboBox();
            cmbSPDS = new ComboBox();
            cmbISO = new ComboBox();
            cmbIS = new ComboBox();
            cmbANSI = new ComboBox();
            cmbISO_ARCH = new ComboBox();
            cmbJUS = new ComboBox();
            cmbGB = new ComboBox();
            cmbDIN = new ComboBox();
            rbtnALL = new RadioButton();
            rbtnALL_ARCH = new RadioButton();
            rbtnALL_FOREIGN = new RadioButton();
            btnTestRun = new Button();
            panelBase = new Panel();
            label67 = new Label();
            cmbLang = new ComboBox();
            btnFolderClear = new Button();
            btnUnionClear = new Button();
            btnBaseClear = new Button();
            btnFolder = new Button();
            txtFolder = new TextBox();
            btnUnion = new Button();
            txtUnion = new TextBox();
            btnBase = new Button();
            cmbOutput = new ComboBox();
            txtBase = new TextBox();
            panelObject = new Panel();
            label17 = new Label();
            label16 = new Label();
            label15 = new Label();
            cmbView3d = new ComboBox();
            cmbEmbed = new ComboBox();
            cmbOnly3d = new ComboBox();
            tabStandart = new TabControl();
            tabPage17 = new TabPage();
            tabPage18 = new TabPage();
            panelStandartsOr = new Panel();
            rbtnALL_MECHOr = new RadioButton();
            rbtnStandartsOr = new RadioButton();
            panelStandartOr = new Panel();
            label31 = new Label();
            cmbDINOR = new ComboBox();
            cmbGOSTOR = new ComboBox();
            label32 = new Label();
            cmbISO_ARCHOR = new ComboBox();
            cmbNFOR = new ComboBox();
            label33 = new Label();
            cmbGBOR = new ComboBox();
            cmbCSNOR = new ComboBox();
            label34 = new Label();
            cmbJUSOR = new ComboBox();
            cmbCUSTOMOR = new ComboBox();
            label35 = new Label();
            cmbISOOR = new ComboBox();
            cmbSPDSOR = new ComboBox();
            label36 = new Label();
            cmbANSIOR = new ComboBox();
            cmbPNOR = new ComboBox();
            label37 = new Label();
            cmbISOR = new ComboBox();
            label43 = new Label();
            label38 = new Label();
            label42 = new Label();
            label41 = new Label();
            label39 = new Label();
            label40 = new Label();
            rbtnALLOr = new RadioButton();
            rbtnALL_ARCHOr = new RadioButton();
            rbtnALL_FOREIGNOr = new RadioButton();
            tabSpec = new TabControl();
            tabPage13 = new TabPage();
            tabPage14 = new TabPage();
            txtSpecOr = new TextBox();
            tabComment = new TabControl();
            tabPage1 = new TabPage();
            tabPage2 = new TabPage();
            txtCommentOr = new TextBox();
            tabClass = new TabControl();
            tabPage11 = new TabPage();
            tabPage12 = new TabPage();
            txtClassOr = new TextBox();
            tabName = new TabControl();
            tabPage9 = new TabPage();
            tabPage10 = new TabPage();
            txtNameOr = new TextBox();
            richSQL = new RichTextBox();
            label13 = new Label();
            tabScript = new TabControl();
            tabPage3 = new TabPage();
            tabPage4 = new TabPage();
            txtScriptOr = new TextBox();
            tabResource = new TabControl();
            tabPage5 = new TabPage();
            cmbResource = new ComboBox();
            tabPage6 = new TabPage();
            txtResourceOr = new TextBox();
            cmbResourceOr = new ComboBox();
            tabFormResource = new TabControl();
            tabPage7 = new TabPage();
            cmbFormResource = new ComboBox();
            tabPage8 = new TabPage();
            cmbFormResourceOr = new ComboBox();
            txtFormResourceOr = new TextBox();
            tabView = new TabControl();
            tabPage15 = new TabPage();
            tabPage16 = new TabPage();
            panelViewsOr = new Panel();
            rbtnViewOr = new RadioButton();
            panelViewOr = new Panel();
            label55 = new Label();
            label65 = new Label();
            cmbMC3DOR = new ComboBox();
            label56 = new Label();
            cmbM3DOR = new ComboBox();
            cmbPIPEOR = new ComboBox();
            label57 = new Label();
            cmbGC2DOR = new ComboBox();
            cmbIPTOR = new ComboBox();
            label58 = new Label();
            cmbDATAOR = new ComboBox();
            cmbMCFORMOR = new ComboBox();
            label59 = new Label();
            cmbMC2DOR = new ComboBox();
            cmbUNKOBJOR = new ComboBox();
            label60 = new Label();
            cmbIAMOR = new ComboBox();
            cmbCONSTSOR = new ComboBox();
            label61 = new Label();
            label64 = new Label();
            label63 = new Label();
            label62 = new Label();
            rbtn3DMODELSOr = new RadioButton();
            rbtnNANOOr = new RadioButton();
            rbtnINVOr = new RadioButton();
            label3 = new Label();
            tabControl1 = new TabControl();
            tabPage19 = new TabPage();
            btnSave = new Button();
            btnClear = new Button();
            tabPage20 = new TabPage();
            btnEditTest = new Button();
            treeTest = new TreeView();
            cmbGroups = new ComboBox();
            txtGroup = new TextBox();
            btnCreateGroup = new Button();
            btnGroupJoin = new Button();
            btnChooseFile = new Button();
            label66 = new Label();
            txtChooseFile = new TextBox();
            label14 = new Label();
            btnRun = new Button();
            btnDelete = new Button();
            txtTest = new TextBox();
            btnLoad = new Button();
            contextMenuStrip1 = new ContextMenuStrip(components);
            toolDeleteGroup = new ToolStripMenuItem();
            openFile = new OpenFileDialog();
            panelView.SuspendLayout();
            panelViews.SuspendLayout();
            panelStandarts.SuspendLayout();
            panelStandart.SuspendLayout();
            panelBase.SuspendLayout();
            panelObject.SuspendLayout();
            tabStandart.SuspendLayout();
            tabPage17.SuspendLayout();
            tabPage18.SuspendLayout();
            panelStandartsOr.SuspendLayout();
            panelStandartOr.SuspendLayout();
            tabSpec.SuspendLayout();
            tabPage13.SuspendLayout();
            tabPage14.SuspendLayout();
            tabComment.SuspendLayout();
            tabPage1.SuspendLayout();
            tabPage2.SuspendLayout();
            tabClass.SuspendLayout();
            tabPage11.SuspendLayout();
            tabPage12.SuspendLayout();
            tabName.SuspendLayout();
            tabPage9.SuspendLayout();
            tabPage10.SuspendLayout();
            tabScript.SuspendLayout();
            tabPage3.SuspendLayout();
            tabPage4.SuspendLayout();
            tabResource.SuspendLayout();
            tabPage5.SuspendLayout();
            tabPage6.SuspendLayout();
            tabFormResource.SuspendLayout();
            tabPage7.SuspendLayout();
            tabPage8.SuspendLayout();
            tabView.SuspendLayout();
            tabPage15.SuspendLayout();
            tabPage16.SuspendLayout();
            panelViewsOr.SuspendLayout();
            panelViewOr.SuspendLayout();
            tabControl1.SuspendLayout();
            tabPage19.SuspendLayout();
            tabPage20.SuspendLayout();
            contextMenuStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(13, 8);
            label1.Name = "label1";
            label1.Size = new Size(41, 13);
            label1.TabIndex = 3;
            label1.Text = "База 1";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(13, 40);
            label2.Name = "label2";
            label2.Size = new Size(41, 13);
            label2.TabIndex = 4;
            label2.Text = "База 2";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(441, 8);
            label4.Name = "label4";
            label4.Size = new Size(39, 13);
            label4.TabIndex = 7;
            label4.Text = "Папка";
            // 
            // txtName
            // 
            txtName.Location = new Point(6, 6);
            txtName.Name = "txtName";
            txtName.Size = new Size(210, 20);
            txtName.TabIndex = 10;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new Point(12, 40);
            label5.Name = "label5";
            label5.Size = new Size(102, 13);
            label5.TabIndex = 9;
            label5.Text = "Название объекта";
            // 
            // txtComment
            // 
            txtComment.Location = new Point(4, 6);
            txtComment.Name = "txtComment";
            txtComment.Size = new Size(210, 20);
            txtComment.TabIndex = 12;
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new Point(12, 107);
            label6.Name = "label6";
            label6.Size = new Size(77, 13);
            label6.TabIndex = 11;
            label6.Text = "Комментарий";
            // 
            // txtClass
            // 
            txtClass.Location = new Point(4, 6);
            txtClass.Name = "txtClass";
            txtClass.Size = new Size(210, 20);
            txtClass.TabIndex = 14;
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new Point(420, 42);
            label7.Name = "label7";
            label7.Size = new Size(38, 13);
            label7.TabIndex = 13;
            label7.Text = "Класс";
            // 
            // txtFile
            // 
            txtFile.Location = new Point(510, 41);
            txtFile.Name = "txtFile";
            txtFile.Size = new Size(202, 20);
            txtFile.TabIndex = 16;
            // 
            // label8
            // 
            label8.AutoSize = true;
            label8.Location = new Point(441, 43);
            label8.Name = "label8";
            label8.Size = new Size(36, 13);
            label8.TabIndex = 15;
            label8.Text = "Файл";
            // 
            // txtSpec
            // 
            txtSpec.Location = new Point(4, 6);
            txtSpec.Name = "txtSpec";
            txtSpec.Size = new Size(210, 20);
            txtSpec.TabIndex = 18;
            // 
            // label9
            // 
            label9.AutoSize = true;
            label9.Location = new Point(420, 113);
            label9.Name = "label9";
            label9.Size = new Size(120, 13);
            label9.TabIndex = 17;
            label9.Text = "Строка спецификации";
            // 
            // txtScript
            // 
            txtScript.Location = new Point(3, 6);
            txtScript.Name = "txtScript";
            txtScript.Size = new Size(321, 20);
            txtScript.TabIndex = 23;
            // 
            // label10
            // 
            label10.AutoSize = true;
            label10.Location = new Point(838, 41);
            label10.Name = "label10";
            label10.Size = new Size(43, 13);
            label10.TabIndex = 22;
            label10.Text = "Скрипт";
            // 
            // txtResource
            // 
            txtResource.Location = new Point(114, 8);
            txtResource.Name = "txtResource";
            txtResource.Size = new Size(210, 20);
            txtResource.TabIndex = 25;
            // 
            // label11
            // 
            label11.AutoSize = true;
            label11.Location = new Point(838, 123);
            label11.Name = "label11";
            label11.Size = new Size(100, 13);
            label11.TabIndex = 24;
            label11.Text = "Таблица ресурсов";
            // 
            // txtFormResource
            // 
            txtFormResource.Location = new Point(114, 8);
            txtFormResource.Name = "txtFormResource";
            txtFormResource.Size = new Size(210, 20);
            txtFormResource.TabIndex = 27;
            // 
            // label12
            // 
            label12.AutoSize = true;
            label12.Location = new Point(838, 191);
            label12.Name = "label12";
            label12.Size = new Size(192, 13);
            label12.TabIndex = 26;
            label12.Text = "Таблица ресурсов в составе формы";
            // 
            // rbtnINV
            // 
            rbtnINV.AutoSize = true;
            rbtnINV.Location = new Point(243, 14);
            rbtnINV.Name = "rbtnINV";
            rbtnINV.Size = new Size(108, 17);
            rbtnINV.TabIndex = 5;
            rbtnINV.TabStop = true;
            rbtnINV.Text = "INV_3DMODELS";
            rbtnINV.UseVisualStyleBackColor = true;
            // 
            // rbtnNANO
            // 
            rbtnNANO.AutoSize = true;
            rbtnNANO.Location = new Point(111, 14);
            rbtnNANO.Name = "rbtnNANO";
            rbtnNANO.Size = new Size(121, 17);
            rbtnNANO.TabIndex = 4;
            rbtnNANO.TabStop = true;
            rbtnNANO.Text = "NANO_3DMODELS";
            rbtnNANO.UseVisualStyleBackColor = true;
            // 
            // rbtn3DMODELS
            // 
            rbtn3DMODELS.AutoSize = true;
            rbtn3DMODELS.Location = new Point(14, 15);
            rbtn3DMODELS.Name = "rbtn3DMODELS";
            rbtn3DMODELS.Size = new Size(84, 17);
            rbtn3DMODELS.TabIndex = 3;
            rbtn3DMODELS.TabStop = true;
            rbtn3DMODELS.Text = "3DMODELS";
            rbtn3DMODELS.UseVisualStyleBackColor = true;
            // 
            // rbtnView
            // 
            rbtnView.AutoSize = true;
            rbtnView.Location = new Point(14, 50);
            rbtnView.Name = "rbtnView";
            rbtnView.Size = new Size(87, 17);
            rbtnView.TabIndex = 28;
            rbtnView.TabStop = true;
            rbtnView.Text = "Исполнения";
            rbtnView.UseVisualStyleBackColor = true;
            rbtnView.CheckedChanged += new EventHandler(rbtnView_CheckedChanged);
            // 
            // panelView
            // 
            panelView.BorderStyle = BorderStyle.Fixed3D;
            panelView.Controls.Add(label54);
            panelView.Controls.Add(label53);
            panelView.Controls.Add(label52);
            panelView.Controls.Add(label51);
            panelView.Controls.Add(label50);
            panelView.Controls.Add(label49);
            panelView.Controls.Add(label48);
            panelView.Controls.Add(label47);
            panelView.Controls.Add(label46);
            panelView.Controls.Add(label45);
            panelView.Controls.Add(label44);
            panelView.Controls.Add(cmbCONSTS);
            panelView.Controls.Add(cmbIAM);
            panelView.Controls.Add(cmbUNKOBJ);
            panelView.Controls.Add(cmbMC2D);
            panelView.Controls.Add(cmbMCFORM);
            panelView.Controls.Add(cmbDATA);
            panelView.Controls.Add(cmbIPT);
            panelView.Controls.Add(cmbPIPE);
            panelView.Controls.Add(cmbMC3D);
            panelView.Controls.Add(cmbGC2D);
            panelView.Controls.Add(cmbM3D);
            panelView.Location = new Point(14, 83);
            panelView.Name = "panelView";
            panelView.Size = new Size(485, 98);
            panelView.TabIndex = 39;
            // 
            // label54
            // 
            label54.AutoSize = true;
            label54.Location = new Point(257, 68);
            label54.Name = "label54";
            label54.Size = new Size(54, 13);
            label54.TabIndex = 105;
            label54.Text = "MCFORM";
            // 
            // label53
            // 
            label53.AutoSize = true;
            label53.Location = new Point(257, 40);
            label53.Name = "label53";
            label53.Size = new Size(36, 13);
            label53.TabIndex = 104;
            label53.Text = "DATA";
            // 
            // label52
            // 
            label52.AutoSize = true;
            label52.Location = new Point(257, 15);
            label52.Name = "label52";
            label52.Size = new Size(31, 13);
            label52.TabIndex = 103;
            label52.Text = "PIPE";
            // 
            // label51
            // 
            label51.AutoSize = true;
            label51.Location = new Point(7, 71);
            label51.Name = "label51";
            label51.Size = new Size(50, 13);
            label51.TabIndex = 102;
            label51.Text = "UNKOBJ";
            // 
            // label50
            // 
            label50.AutoSize = true;
            label50.Location = new Point(135, 68);
            label50.Name = "label50";
            label50.Size = new Size(37, 13);
            label50.TabIndex = 101;
            label50.Text = "MC3D";
            // 
            // label49
            // 
            label49.AutoSize = true;
            label49.Location = new Point(135, 41);
            label49.Name = "label49";
            label49.Size = new Size(30, 13);
            label49.TabIndex = 100;
            label49.Text = "M3D";
            // 
            // label48
            // 
            label48.AutoSize = true;
            label48.Location = new Point(135, 15);
            label48.Name = "label48";
            label48.Size = new Size(36, 13);
            label48.TabIndex = 99;
            label48.Text = "GC2D";
            // 
            // label47
            // 
            label47.AutoSize = true;
            label47.Location = new Point(6, 41);
            label47.Name = "label47";
            label47.Size = new Size(51, 13);
            label47.TabIndex = 98;
            label47.Text = "CONSTS";
            // 
            // label46
            // 
            label46.AutoSize = true;
            label46.Location = new Point(375, 40);
            label46.Name = "label46";
            label46.Size = new Size(26, 13);
            label46.TabIndex = 97;
            label46.Text = "IAM";
            // 
            // label45
            // 
            label45.AutoSize = true;
            label45.Location = new Point(375, 13);
            label45.Name = "label45";
            label45.Size = new Size(24, 13);
            label45.TabIndex = 96;
            label45.Text = "IPT";
            // 
            // label44
            // 
            label44.AutoSize = true;
            label44.Location = new Point(6, 13);
            label44.Name = "label44";
            label44.Size = new Size(37, 13);
            label44.TabIndex = 59;
            label44.Text = "MC2D";
            // 
            // cmbCONSTS
            // 
            cmbCONSTS.FormattingEnabled = true;
            cmbCONSTS.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbCONSTS.Location = new Point(62, 38);
            cmbCONSTS.Name = "cmbCONSTS";
            cmbCONSTS.Size = new Size(56, 21);
            cmbCONSTS.TabIndex = 95;
            // 
            // cmbIAM
            // 
            cmbIAM.FormattingEnabled = true;
            cmbIAM.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbIAM.Location = new Point(405, 38);
            cmbIAM.Name = "cmbIAM";
            cmbIAM.Size = new Size(56, 21);
            cmbIAM.TabIndex = 87;
            // 
            // cmbUNKOBJ
            // 
            cmbUNKOBJ.FormattingEnabled = true;
            cmbUNKOBJ.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbUNKOBJ.Location = new Point(61, 66);
            cmbUNKOBJ.Name = "cmbUNKOBJ";
            cmbUNKOBJ.Size = new Size(56, 21);
            cmbUNKOBJ.TabIndex = 94;
            // 
            // cmbMC2D
            // 
            cmbMC2D.FormattingEnabled = true;
            cmbMC2D.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbMC2D.Location = new Point(62, 10);
            cmbMC2D.Name = "cmbMC2D";
            cmbMC2D.Size = new Size(56, 21);
            cmbMC2D.TabIndex = 85;
            // 
            // cmbMCFORM
            // 
            cmbMCFORM.FormattingEnabled = true;
            cmbMCFORM.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbMCFORM.Location = new Point(313, 65);
            cmbMCFORM.Name = "cmbMCFORM";
            cmbMCFORM.Size = new Size(56, 21);
            cmbMCFORM.TabIndex = 93;
            // 
            // cmbDATA
            // 
            cmbDATA.FormattingEnabled = true;
            cmbDATA.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbDATA.Location = new Point(313, 37);
            cmbDATA.Name = "cmbDATA";
            cmbDATA.Size = new Size(56, 21);
            cmbDATA.TabIndex = 92;
            // 
            // cmbIPT
            // 
            cmbIPT.FormattingEnabled = true;
            cmbIPT.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbIPT.Location = new Point(405, 10);
            cmbIPT.Name = "cmbIPT";
            cmbIPT.Size = new Size(56, 21);
            cmbIPT.TabIndex = 86;
            // 
            // cmbPIPE
            // 
            cmbPIPE.FormattingEnabled = true;
            cmbPIPE.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbPIPE.Location = new Point(313, 10);
            cmbPIPE.Name = "cmbPIPE";
            cmbPIPE.Size = new Size(56, 21);
            cmbPIPE.TabIndex = 91;
            // 
            // cmbMC3D
            // 
            cmbMC3D.FormattingEnabled = true;
            cmbMC3D.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbMC3D.Location = new Point(189, 65);
            cmbMC3D.Name = "cmbMC3D";
            cmbMC3D.Size = new Size(56, 21);
            cmbMC3D.TabIndex = 90;
            // 
            // cmbGC2D
            // 
            cmbGC2D.FormattingEnabled = true;
            cmbGC2D.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbGC2D.Location = new Point(189, 10);
            cmbGC2D.Name = "cmbGC2D";
            cmbGC2D.Size = new Size(56, 21);
            cmbGC2D.TabIndex = 88;
            // 
            // cmbM3D
            // 
            cmbM3D.FormattingEnabled = true;
            cmbM3D.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbM3D.Location = new Point(189, 37);
            cmbM3D.Name = "cmbM3D";
            cmbM3D.Size = new Size(56, 21);
            cmbM3D.TabIndex = 89;
            // 
            // panelViews
            // 
            panelViews.Controls.Add(rbtnView);
            panelViews.Controls.Add(panelView);
            panelViews.Controls.Add(rbtn3DMODELS);
            panelViews.Controls.Add(rbtnNANO);
            panelViews.Controls.Add(rbtnINV);
            panelViews.Location = new Point(6, 6);
            panelViews.Name = "panelViews";
            panelViews.Size = new Size(516, 193);
            panelViews.TabIndex = 40;
            // 
            // panelStandarts
            // 
            panelStandarts.Controls.Add(rbtnALL_MECH);
            panelStandarts.Controls.Add(rbtnStandarts);
            panelStandarts.Controls.Add(panelStandart);
            panelStandarts.Controls.Add(rbtnALL);
            panelStandarts.Controls.Add(rbtnALL_ARCH);
            panelStandarts.Controls.Add(rbtnALL_FOREIGN);
            panelStandarts.Location = new Point(7, 6);
            panelStandarts.Name = "panelStandarts";
            panelStandarts.Size = new Size(742, 191);
            panelStandarts.TabIndex = 41;
            // 
            // rbtnALL_MECH
            // 
            rbtnALL_MECH.AutoSize = true;
            rbtnALL_MECH.Location = new Point(368, 14);
            rbtnALL_MECH.Name = "rbtnALL_MECH";
            rbtnALL_MECH.Size = new Size(81, 17);
            rbtnALL_MECH.TabIndex = 40;
            rbtnALL_MECH.TabStop = true;
            rbtnALL_MECH.Text = "ALL_MECH";
            rbtnALL_MECH.UseVisualStyleBackColor = true;
            // 
            // rbtnStandarts
            // 
            rbtnStandarts.AutoSize = true;
            rbtnStandarts.Location = new Point(15, 48);
            rbtnStandarts.Name = "rbtnStandarts";
            rbtnStandarts.Size = new Size(80, 17);
            rbtnStandarts.TabIndex = 28;
            rbtnStandarts.TabStop = true;
            rbtnStandarts.Text = "Стандарты";
            rbtnStandarts.UseVisualStyleBackColor = true;
            rbtnStandarts.CheckedChanged += new EventHandler(rbtnStandarts_CheckedChanged);
            // 
            // panelStandart
            // 
            panelStandart.BorderStyle = BorderStyle.Fixed3D;
            panelStandart.Controls.Add(label30);
            panelStandart.Controls.Add(label29);
            panelStandart.Controls.Add(label28);
            panelStandart.Controls.Add(label27);
            panelStandart.Controls.Add(label26);
            panelStandart.Controls.Add(label25);
            panelStandart.Controls.Add(label24);
            panelStandart.Controls.Add(label23);
            panelStandart.Controls.Add(label22);
            panelStandart.Controls.Add(label21);
            panelStandart.Controls.Add(label20);
            panelStandart.Controls.Add(label19);
            panelStandart.Controls.Add(label18);
            panelStandart.Controls.Add(cmbNF);
            panelStandart.Controls.Add(cmbCSN);
            panelStandart.Controls.Add(cmbGOST);
            panelStandart.Controls.Add(cmbPN);
            panelStandart.Controls.Add(cmbCUSTOM);
            panelStandart.Controls.Add(cmbSPDS);
            panelStandart.Controls.Add(cmbISO);
            panelStandart.Controls.Add(cmbIS);
            panelStandart.Controls.Add(cmbANSI);
            panelStandart.Controls.Add(cmbISO_ARCH);
            panelStandart.Controls.Add(cmbJUS);
            panelStandart.Controls.Add(cmbGB);
            panelStandart.Controls.Add(cmbDIN);
            panelStandart.Location = new Point(15, 79);
            panelStandart.Name = "panelStandart";
            panelStandart.Size = new Size(708, 93);
            panelStandart.TabIndex = 39;
            // 
            // label30
            // 
            label30.AutoSize = true;
            label30.Location = new Point(402, 61);
            label30.Name = "label30";
            label30.Size = new Size(32, 13);
            label30.TabIndex = 84;
            label30.Text = "ANSI";
            // 
            // label29
            // 
            label29.AutoSize = true;
            label29.Location = new Point(261, 34);
            label29.Name = "label29";
            label29.Size = new Size(25, 13);
            label29.TabIndex = 83;
            label29.Text = "ISO";
            // 
            // label28
            // 
            label28.AutoSize = true;
            label28.Location = new Point(261, 61);
            label28.Name = "label28";
            label28.Size = new Size(61, 13);
            label28.TabIndex = 82;
            label28.Text = "ISO_ARCH";
            // 
            // label27
            // 
            label27.AutoSize = true;
            label27.Location = new Point(261, 7);
            label27.Name = "label27";
            label27.Size = new Size(22, 13);
            label27.TabIndex = 81;
            label27.Text = "GB";
            // 
            // label26
            // 
            label26.AutoSize = true;
            label26.Location = new Point(402, 7);
            label26.Name = "label26";
            label26.Size = new Size(27, 13);
            label26.TabIndex = 80;
            label26.Text = "JUS";
            // 
            // label25
            // 
            label25.AutoSize = true;
            label25.Location = new Point(139, 61);
            label25.Name = "label25";
            label25.Size = new Size(17, 13);
            label25.TabIndex = 79;
            label25.Text = "IS";
            // 
            // label24
            // 
            label24.AutoSize = true;
            label24.Location = new Point(139, 34);
            label24.Name = "label24";
            label24.Size = new Size(22, 13);
            label24.TabIndex = 78;
            label24.Text = "PN";
            // 
            // label23
            // 
            label23.AutoSize = true;
            label23.Location = new Point(139, 7);
            label23.Name = "label23";
            label23.Size = new Size(36, 13);
            label23.TabIndex = 77;
            label23.Text = "SPDS";
            // 
            // label22
            // 
            label22.AutoSize = true;
            label22.Location = new Point(524, 7);
            label22.Name = "label22";
            label22.Size = new Size(53, 13);
            label22.TabIndex = 76;
            label22.Text = "CUSTOM";
            // 
            // label21
            // 
            label21.AutoSize = true;
            label21.Location = new Point(402, 34);
            label21.Name = "label21";
            label21.Size = new Size(26, 13);
            label21.TabIndex = 75;
            label21.Text = "DIN";
            // 
            // label20
            // 
            label20.AutoSize = true;
            label20.Location = new Point(3, 61);
            label20.Name = "label20";
            label20.Size = new Size(21, 13);
            label20.TabIndex = 74;
            label20.Text = "NF";
            // 
            // label19
            // 
            label19.AutoSize = true;
            label19.Location = new Point(3, 34);
            label19.Name = "label19";
            label19.Size = new Size(29, 13);
            label19.TabIndex = 73;
            label19.Text = "CSN";
            // 
            // label18
            // 
            label18.AutoSize = true;
            label18.Location = new Point(3, 7);
            label18.Name = "label18";
            label18.Size = new Size(37, 13);
            label18.TabIndex = 60;
            label18.Text = "GOST";
            // 
            // cmbNF
            // 
            cmbNF.FormattingEnabled = true;
            cmbNF.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbNF.Location = new Point(60, 58);
            cmbNF.Name = "cmbNF";
            cmbNF.Size = new Size(56, 21);
            cmbNF.TabIndex = 60;
            // 
            // cmbCSN
            // 
            cmbCSN.FormattingEnabled = true;
            cmbCSN.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbCSN.Location = new Point(60, 31);
            cmbCSN.Name = "cmbCSN";
            cmbCSN.Size = new Size(56, 21);
            cmbCSN.TabIndex = 67;
            // 
            // cmbGOST
            // 
            cmbGOST.FormattingEnabled = true;
            cmbGOST.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbGOST.Location = new Point(60, 4);
            cmbGOST.Name = "cmbGOST";
            cmbGOST.Size = new Size(56, 21);
            cmbGOST.TabIndex = 68;
            // 
            // cmbPN
            // 
            cmbPN.FormattingEnabled = true;
            cmbPN.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbPN.Location = new Point(183, 31);
            cmbPN.Name = "cmbPN";
            cmbPN.Size = new Size(56, 21);
            cmbPN.TabIndex = 63;
            // 
            // cmbCUSTOM
            // 
            cmbCUSTOM.FormattingEnabled = true;
            cmbCUSTOM.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbCUSTOM.Location = new Point(592, 4);
            cmbCUSTOM.Name = "cmbCUSTOM";
            cmbCUSTOM.Size = new Size(56, 21);
            cmbCUSTOM.TabIndex = 61;
            // 
            // cmbSPDS
            // 
            cmbSPDS.FormattingEnabled = true;
            cmbSPDS.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbSPDS.Location = new Point(183, 4);
            cmbSPDS.Name = "cmbSPDS";
            cmbSPDS.Size = new Size(56, 21);
            cmbSPDS.TabIndex = 62;
            // 
            // cmbISO
            // 
            cmbISO.FormattingEnabled = true;
            cmbISO.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbISO.Location = new Point(329, 31);
            cmbISO.Name = "cmbISO";
            cmbISO.Size = new Size(56, 21);
            cmbISO.TabIndex = 66;
            // 
            // cmbIS
            // 
            cmbIS.FormattingEnabled = true;
            cmbIS.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbIS.Location = new Point(183, 58);
            cmbIS.Name = "cmbIS";
            cmbIS.Size = new Size(56, 21);
            cmbIS.TabIndex = 64;
            // 
            // cmbANSI
            // 
            cmbANSI.FormattingEnabled = true;
            cmbANSI.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbANSI.Location = new Point(459, 58);
            cmbANSI.Name = "cmbANSI";
            cmbANSI.Size = new Size(56, 21);
            cmbANSI.TabIndex = 65;
            // 
            // cmbISO_ARCH
            // 
            cmbISO_ARCH.FormattingEnabled = true;
            cmbISO_ARCH.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbISO_ARCH.Location = new Point(329, 58);
            cmbISO_ARCH.Name = "cmbISO_ARCH";
            cmbISO_ARCH.Size = new Size(56, 21);
            cmbISO_ARCH.TabIndex = 71;
            // 
            // cmbJUS
            // 
            cmbJUS.FormattingEnabled = true;
            cmbJUS.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbJUS.Location = new Point(459, 4);
            cmbJUS.Name = "cmbJUS";
            cmbJUS.Size = new Size(56, 21);
            cmbJUS.TabIndex = 69;
            // 
            // cmbGB
            // 
            cmbGB.FormattingEnabled = true;
            cmbGB.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbGB.Location = new Point(329, 4);
            cmbGB.Name = "cmbGB";
            cmbGB.Size = new Size(56, 21);
            cmbGB.TabIndex = 70;
            // 
            // cmbDIN
            // 
            cmbDIN.FormattingEnabled = true;
            cmbDIN.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbDIN.Location = new Point(459, 31);
            cmbDIN.Name = "cmbDIN";
            cmbDIN.Size = new Size(56, 21);
            cmbDIN.TabIndex = 72;
            // 
            // rbtnALL
            // 
            rbtnALL.AutoSize = true;
            rbtnALL.Location = new Point(15, 14);
            rbtnALL.Name = "rbtnALL";
            rbtnALL.Size = new Size(44, 17);
            rbtnALL.TabIndex = 3;
            rbtnALL.TabStop = true;
            rbtnALL.Text = "ALL";
            rbtnALL.UseVisualStyleBackColor = true;
            // 
            // rbtnALL_ARCH
            // 
            rbtnALL_ARCH.AutoSize = true;
            rbtnALL_ARCH.Location = new Point(249, 14);
            rbtnALL_ARCH.Name = "rbtnALL_ARCH";
            rbtnALL_ARCH.Size = new Size(80, 17);
            rbtnALL_ARCH.TabIndex = 5;
            rbtnALL_ARCH.TabStop = true;
            rbtnALL_ARCH.Text = "ALL_ARCH";
            rbtnALL_ARCH.UseVisualStyleBackColor = true;
            // 
            // rbtnALL_FOREIGN
            // 
            rbtnALL_FOREIGN.AutoSize = true;
            rbtnALL_FOREIGN.Location = new Point(112, 14);
            rbtnALL_FOREIGN.Name = "rbtnALL_FOREIGN";
            rbtnALL_FOREIGN.Size = new Size(98, 17);
            rbtnALL_FOREIGN.TabIndex = 4;
            rbtnALL_FOREIGN.TabStop = true;
            rbtnALL_FOREIGN.Text = "ALL_FOREIGN";
            rbtnALL_FOREIGN.UseVisualStyleBackColor = true;
            // 
            // btnTestRun
            // 
            btnTestRun.DialogResult = DialogResult.OK;
            btnTestRun.Location = new Point(1298, 632);
            btnTestRun.Name = "btnTestRun";
            btnTestRun.Size = new Size(80, 30);
            btnTestRun.TabIndex = 42;
            btnTestRun.Text = "Запустить";
            btnTestRun.UseVisualStyleBackColor = true;
            btnTestRun.Click += new EventHandler(btnTestRun_Click);
            // 
            // panelBase
            // 
            panelBase.Controls.Add(label67);
            panelBase.Controls.Add(cmbLang);
            panelBase.Controls.Add(btnFolderClear);
            panelBase.Controls.Add(btnUnionClear);
            panelBase.Controls.Add(btnBaseClear);
            panelBase.Controls.Add(btnFolder);
            panelBase.Controls.Add(txtFolder);
            panelBase.Controls.Add(btnUnion);
            panelBase.Controls.Add(txtUnion);
            panelBase.Controls.Add(btnBase);
            panelBase.Controls.Add(cmbOutput);
            panelBase.Controls.Add(txtBase);
            panelBase.Controls.Add(label1);
            panelBase.Controls.Add(label2);
            panelBase.Controls.Add(label4);
            panelBase.Controls.Add(label8);
            panelBase.Controls.Add(txtFile);
            panelBase.Location = new Point(6, 6);
            panelBase.Name = "panelBase";
            panelBase.Size = new Size(808, 117);
            panelBase.TabIndex = 44;
            // 
            // label67
            // 
            label67.AutoSize = true;
            label67.Location = new Point(441, 84);
            label67.Name = "label67";
            label67.Size = new Size(35, 13);
            label67.TabIndex = 61;
            label67.Text = "Язык";
            // 
            // cmbLang
            // 
            cmbLang.FormattingEnabled = true;
            cmbLang.Items.AddRange(new object[] { "Label", "English", "Russian", "German", "Polish", "Cxech", "French", "Spanish" });
            cmbLang.Location = new Point(510, 81);
            cmbLang.Name = "cmbLang";
            cmbLang.Size = new Size(274, 21);
            cmbLang.TabIndex = 60;
            cmbLang.KeyUp += new KeyEventHandler(cmbLang_KeyUp);
            // 
            // btnFolderClear
            // 
            btnFolderClear.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            btnFolderClear.Location = new Point(730, 4);
            btnFolderClear.Name = "btnFolderClear";
            btnFolderClear.Size = new Size(54, 20);
            btnFolderClear.TabIndex = 65;
            btnFolderClear.Text = "Убрать";
            btnFolderClear.UseVisualStyleBackColor = true;
            btnFolderClear.Click += new EventHandler(btnFolderClear_Click);
            // 
            // btnUnionClear
            // 
            btnUnionClear.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            btnUnionClear.Location = new Point(381, 35);
            btnUnionClear.Name = "btnUnionClear";
            btnUnionClear.Size = new Size(54, 20);
            btnUnionClear.TabIndex = 64;
            btnUnionClear.Text = "Убрать";
            btnUnionClear.UseVisualStyleBackColor = true;
            btnUnionClear.Click += new EventHandler(btnUnionClear_Click);
            // 
            // btnBaseClear
            // 
            btnBaseClear.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            btnBaseClear.Location = new Point(381, 5);
            btnBaseClear.Name = "btnBaseClear";
            btnBaseClear.Size = new Size(54, 20);
            btnBaseClear.TabIndex = 63;
            btnBaseClear.Text = "Убрать";
            btnBaseClear.UseVisualStyleBackColor = true;
            btnBaseClear.Click += new EventHandler(btnBaseClear_Click);
            // 
            // btnFolder
            // 
            btnFolder.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            btnFolder.Location = new Point(667, 4);
            btnFolder.Name = "btnFolder";
            btnFolder.Size = new Size(64, 20);
            btnFolder.TabIndex = 62;
            btnFolder.Text = "Выбрать";
            btnFolder.UseVisualStyleBackColor = true;
            btnFolder.Click += new EventHandler(btnFolder_Click);
            // 
            // txtFolder
            // 
            txtFolder.Enabled = false;
            txtFolder.Location = new Point(510, 4);
            txtFolder.Name = "txtFolder";
            txtFolder.Size = new Size(273, 20);
            txtFolder.TabIndex = 61;
            // 
            // btnUnion
            // 
            btnUnion.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            btnUnion.Location = new Point(318, 35);
            btnUnion.Name = "btnUnion";
            btnUnion.Size = new Size(64, 20);
            btnUnion.TabIndex = 60;
            btnUnion.Text = "Выбрать";
            btnUnion.UseVisualStyleBackColor = true;
            btnUnion.Click += new EventHandler(btnUnion_Click);
            // 
            // txtUnion
            // 
            txtUnion.Enabled = false;
            txtUnion.Location = new Point(82, 36);
            txtUnion.Name = "txtUnion";
            txtUnion.Size = new Size(353, 20);
            txtUnion.TabIndex = 59;
            // 
            // btnBase
            // 
            btnBase.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            btnBase.Location = new Point(318, 5);
            btnBase.Name = "btnBase";
            btnBase.Size = new Size(64, 20);
            btnBase.TabIndex = 58;
            btnBase.Text = "Выбрать";
            btnBase.UseVisualStyleBackColor = true;
            btnBase.Click += new EventHandler(btnBase_Click);
            // 
            // cmbOutput
            // 
            cmbOutput.FormattingEnabled = true;
            cmbOutput.Items.AddRange(new object[] { "csv", "htm", "cmd" });
            cmbOutput.Location = new Point(717, 41);
            cmbOutput.Name = "cmbOutput";
            cmbOutput.Size = new Size(66, 21);
            cmbOutput.TabIndex = 18;
            cmbOutput.SelectedIndexChanged += new EventHandler(cmbOutput_SelectedIndexChanged);
            // 
            // txtBase
            // 
            txtBase.Enabled = false;
            txtBase.Location = new Point(82, 5);
            txtBase.Name = "txtBase";
            txtBase.Size = new Size(353, 20);
            txtBase.TabIndex = 57;
            // 
            // panelObject
            // 
            panelObject.BorderStyle = BorderStyle.FixedSingle;
            panelObject.Controls.Add(label17);
            panelObject.Controls.Add(label16);
            panelObject.Controls.Add(label15);
            panelObject.Controls.Add(cmbView3d);
            panelObject.Controls.Add(cmbEmbed);
            panelObject.Controls.Add(cmbOnly3d);
            panelObject.Controls.Add(tabStandart);
            panelObject.Controls.Add(tabSpec);
            panelObject.Controls.Add(tabComment);
            panelObject.Controls.Add(tabClass);
            panelObject.Controls.Add(label5);
            panelObject.Controls.Add(tabName);
            panelObject.Controls.Add(label6);
            panelObject.Controls.Add(label7);
            panelObject.Controls.Add(label9);
            panelObject.Location = new Point(6, 143);
            panelObject.Name = "panelObject";
            panelObject.Size = new Size(808, 503);
            panelObject.TabIndex = 17;
            // 
            // label17
            // 
            label17.AutoSize = true;
            label17.Location = new Point(20, 462);
            label17.Name = "label17";
            label17.Size = new Size(102, 13);
            label17.TabIndex = 59;
            label17.Text = "Врезаемая деталь";
            // 
            // label16
            // 
            label16.AutoSize = true;
            label16.Location = new Point(20, 435);
            label16.Name = "label16";
            label16.Size = new Size(84, 13);
            label16.TabIndex = 58;
            label16.Text = "3D исполнение";
            // 
            // label15
            // 
            label15.AutoSize = true;
            label15.Location = new Point(20, 408);
            label15.Name = "label15";
            label15.Size = new Size(61, 13);
            label15.TabIndex = 57;
            label15.Text = "Только 3D";
            // 
            // cmbView3d
            // 
            cmbView3d.FormattingEnabled = true;
            cmbView3d.Items.AddRange(new object[] { "", "У детали есть 3D исполнение", "У детали нет 3D исполнения" });
            cmbView3d.Location = new Point(149, 432);
            cmbView3d.Name = "cmbView3d";
            cmbView3d.Size = new Size(194, 21);
            cmbView3d.TabIndex = 56;
            // 
            // cmbEmbed
            // 
            cmbEmbed.FormattingEnabled = true;
            cmbEmbed.Items.AddRange(new object[] { "", "Врезаемая деталь", "Не врезаемая деталь" });
            cmbEmbed.Location = new Point(149, 459);
            cmbEmbed.Name = "cmbEmbed";
            cmbEmbed.Size = new Size(194, 21);
            cmbEmbed.TabIndex = 55;
            // 
            // cmbOnly3d
            // 
            cmbOnly3d.FormattingEnabled = true;
            cmbOnly3d.Items.AddRange(new object[] { "", "Деталь только для 3D", "Деталь не только для 3D" });
            cmbOnly3d.Location = new Point(149, 405);
            cmbOnly3d.Name = "cmbOnly3d";
            cmbOnly3d.Size = new Size(194, 21);
            cmbOnly3d.TabIndex = 54;
            // 
            // tabStandart
            // 
            tabStandart.Controls.Add(tabPage17);
            tabStandart.Controls.Add(tabPage18);
            tabStandart.Location = new Point(19, 155);
            tabStandart.Name = "tabStandart";
            tabStandart.SelectedIndex = 0;
            tabStandart.Size = new Size(764, 231);
            tabStandart.TabIndex = 53;
            // 
            // tabPage17
            // 
            tabPage17.Controls.Add(panelStandarts);
            tabPage17.Location = new Point(4, 22);
            tabPage17.Name = "tabPage17";
            tabPage17.Padding = new Padding(3);
            tabPage17.Size = new Size(756, 205);
            tabPage17.TabIndex = 0;
            tabPage17.Text = "И";
            tabPage17.UseVisualStyleBackColor = true;
            // 
            // tabPage18
            // 
            tabPage18.Controls.Add(panelStandartsOr);
            tabPage18.Location = new Point(4, 22);
            tabPage18.Name = "tabPage18";
            tabPage18.Padding = new Padding(3);
            tabPage18.Size = new Size(756, 205);
            tabPage18.TabIndex = 1;
            tabPage18.Text = "ИЛИ";
            tabPage18.UseVisualStyleBackColor = true;
            // 
            // panelStandartsOr
            // 
            panelStandartsOr.Controls.Add(rbtnALL_MECHOr);
            panelStandartsOr.Controls.Add(rbtnStandartsOr);
            panelStandartsOr.Controls.Add(panelStandartOr);
            panelStandartsOr.Controls.Add(rbtnALLOr);
            panelStandartsOr.Controls.Add(rbtnALL_ARCHOr);
            panelStandartsOr.Controls.Add(rbtnALL_FOREIGNOr);
            panelStandartsOr.Location = new Point(7, 6);
            panelStandartsOr.Name = "panelStandartsOr";
            panelStandartsOr.Size = new Size(742, 191);
            panelStandartsOr.TabIndex = 42;
            // 
            // rbtnALL_MECHOr
            // 
            rbtnALL_MECHOr.AutoSize = true;
            rbtnALL_MECHOr.Location = new Point(368, 14);
            rbtnALL_MECHOr.Name = "rbtnALL_MECHOr";
            rbtnALL_MECHOr.Size = new Size(81, 17);
            rbtnALL_MECHOr.TabIndex = 40;
            rbtnALL_MECHOr.TabStop = true;
            rbtnALL_MECHOr.Text = "ALL_MECH";
            rbtnALL_MECHOr.UseVisualStyleBackColor = true;
            // 
            // rbtnStandartsOr
            // 
            rbtnStandartsOr.AutoSize = true;
            rbtnStandartsOr.Location = new Point(15, 48);
            rbtnStandartsOr.Name = "rbtnStandartsOr";
            rbtnStandartsOr.Size = new Size(80, 17);
            rbtnStandartsOr.TabIndex = 28;
            rbtnStandartsOr.TabStop = true;
            rbtnStandartsOr.Text = "Стандарты";
            rbtnStandartsOr.UseVisualStyleBackColor = true;
            rbtnStandartsOr.CheckedChanged += new EventHandler(rbtnStandartsOr_CheckedChanged);
            // 
            // panelStandartOr
            // 
            panelStandartOr.BorderStyle = BorderStyle.Fixed3D;
            panelStandartOr.Controls.Add(label31);
            panelStandartOr.Controls.Add(cmbDINOR);
            panelStandartOr.Controls.Add(cmbGOSTOR);
            panelStandartOr.Controls.Add(label32);
            panelStandartOr.Controls.Add(cmbISO_ARCHOR);
            panelStandartOr.Controls.Add(cmbNFOR);
            panelStandartOr.Controls.Add(label33);
            panelStandartOr.Controls.Add(cmbGBOR);
            panelStandartOr.Controls.Add(cmbCSNOR);
            panelStandartOr.Controls.Add(label34);
            panelStandartOr.Controls.Add(cmbJUSOR);
            panelStandartOr.Controls.Add(cmbCUSTOMOR);
            panelStandartOr.Controls.Add(label35);
            panelStandartOr.Controls.Add(cmbISOOR);
            panelStandartOr.Controls.Add(cmbSPDSOR);
            panelStandartOr.Controls.Add(label36);
            panelStandartOr.Controls.Add(cmbANSIOR);
            panelStandartOr.Controls.Add(cmbPNOR);
            panelStandartOr.Controls.Add(label37);
            panelStandartOr.Controls.Add(cmbISOR);
            panelStandartOr.Controls.Add(label43);
            panelStandartOr.Controls.Add(label38);
            panelStandartOr.Controls.Add(label42);
            panelStandartOr.Controls.Add(label41);
            panelStandartOr.Controls.Add(label39);
            panelStandartOr.Controls.Add(label40);
            panelStandartOr.Location = new Point(15, 79);
            panelStandartOr.Name = "panelStandartOr";
            panelStandartOr.Size = new Size(708, 93);
            panelStandartOr.TabIndex = 39;
            // 
            // label31
            // 
            label31.AutoSize = true;
            label31.Location = new Point(402, 61);
            label31.Name = "label31";
            label31.Size = new Size(32, 13);
            label31.TabIndex = 97;
            label31.Text = "ANSI";
            // 
            // cmbDINOR
            // 
            cmbDINOR.FormattingEnabled = true;
            cmbDINOR.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbDINOR.Location = new Point(459, 31);
            cmbDINOR.Name = "cmbDINOR";
            cmbDINOR.Size = new Size(56, 21);
            cmbDINOR.TabIndex = 85;
            // 
            // cmbGOSTOR
            // 
            cmbGOSTOR.FormattingEnabled = true;
            cmbGOSTOR.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbGOSTOR.Location = new Point(60, 4);
            cmbGOSTOR.Name = "cmbGOSTOR";
            cmbGOSTOR.Size = new Size(56, 21);
            cmbGOSTOR.TabIndex = 81;
            // 
            // label32
            // 
            label32.AutoSize = true;
            label32.Location = new Point(261, 34);
            label32.Name = "label32";
            label32.Size = new Size(25, 13);
            label32.TabIndex = 96;
            label32.Text = "ISO";
            // 
            // cmbISO_ARCHOR
            // 
            cmbISO_ARCHOR.FormattingEnabled = true;
            cmbISO_ARCHOR.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbISO_ARCHOR.Location = new Point(329, 58);
            cmbISO_ARCHOR.Name = "cmbISO_ARCHOR";
            cmbISO_ARCHOR.Size = new Size(56, 21);
            cmbISO_ARCHOR.TabIndex = 84;
            // 
            // cmbNFOR
            // 
            cmbNFOR.FormattingEnabled = true;
            cmbNFOR.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbNFOR.Location = new Point(60, 58);
            cmbNFOR.Name = "cmbNFOR";
            cmbNFOR.Size = new Size(56, 21);
            cmbNFOR.TabIndex = 73;
            // 
            // label33
            // 
            label33.AutoSize = true;
            label33.Location = new Point(261, 61);
            label33.Name = "label33";
            label33.Size = new Size(61, 13);
            label33.TabIndex = 95;
            label33.Text = "ISO_ARCH";
            // 
            // cmbGBOR
            // 
            cmbGBOR.FormattingEnabled = true;
            cmbGBOR.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbGBOR.Location = new Point(329, 4);
            cmbGBOR.Name = "cmbGBOR";
            cmbGBOR.Size = new Size(56, 21);
            cmbGBOR.TabIndex = 83;
            // 
            // cmbCSNOR
            // 
            cmbCSNOR.FormattingEnabled = true;
            cmbCSNOR.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbCSNOR.Location = new Point(60, 31);
            cmbCSNOR.Name = "cmbCSNOR";
            cmbCSNOR.Size = new Size(56, 21);
            cmbCSNOR.TabIndex = 80;
            // 
            // label34
            // 
            label34.AutoSize = true;
            label34.Location = new Point(261, 7);
            label34.Name = "label34";
            label34.Size = new Size(22, 13);
            label34.TabIndex = 94;
            label34.Text = "GB";
            // 
            // cmbJUSOR
            // 
            cmbJUSOR.FormattingEnabled = true;
            cmbJUSOR.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbJUSOR.Location = new Point(459, 4);
            cmbJUSOR.Name = "cmbJUSOR";
            cmbJUSOR.Size = new Size(56, 21);
            cmbJUSOR.TabIndex = 82;
            // 
            // cmbCUSTOMOR
            // 
            cmbCUSTOMOR.FormattingEnabled = true;
            cmbCUSTOMOR.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbCUSTOMOR.Location = new Point(592, 4);
            cmbCUSTOMOR.Name = "cmbCUSTOMOR";
            cmbCUSTOMOR.Size = new Size(56, 21);
            cmbCUSTOMOR.TabIndex = 74;
            // 
            // label35
            // 
            label35.AutoSize = true;
            label35.Location = new Point(402, 7);
            label35.Name = "label35";
            label35.Size = new Size(27, 13);
            label35.TabIndex = 93;
            label35.Text = "JUS";
            // 
            // cmbISOOR
            // 
            cmbISOOR.FormattingEnabled = true;
            cmbISOOR.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbISOOR.Location = new Point(329, 31);
            cmbISOOR.Name = "cmbISOOR";
            cmbISOOR.Size = new Size(56, 21);
            cmbISOOR.TabIndex = 79;
            // 
            // cmbSPDSOR
            // 
            cmbSPDSOR.FormattingEnabled = true;
            cmbSPDSOR.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbSPDSOR.Location = new Point(183, 4);
            cmbSPDSOR.Name = "cmbSPDSOR";
            cmbSPDSOR.Size = new Size(56, 21);
            cmbSPDSOR.TabIndex = 75;
            // 
            // label36
            // 
            label36.AutoSize = true;
            label36.Location = new Point(139, 61);
            label36.Name = "label36";
            label36.Size = new Size(17, 13);
            label36.TabIndex = 92;
            label36.Text = "IS";
            // 
            // cmbANSIOR
            // 
            cmbANSIOR.FormattingEnabled = true;
            cmbANSIOR.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbANSIOR.Location = new Point(459, 58);
            cmbANSIOR.Name = "cmbANSIOR";
            cmbANSIOR.Size = new Size(56, 21);
            cmbANSIOR.TabIndex = 78;
            // 
            // cmbPNOR
            // 
            cmbPNOR.FormattingEnabled = true;
            cmbPNOR.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbPNOR.Location = new Point(183, 31);
            cmbPNOR.Name = "cmbPNOR";
            cmbPNOR.Size = new Size(56, 21);
            cmbPNOR.TabIndex = 76;
            // 
            // label37
            // 
            label37.AutoSize = true;
            label37.Location = new Point(139, 34);
            label37.Name = "label37";
            label37.Size = new Size(22, 13);
            label37.TabIndex = 91;
            label37.Text = "PN";
            // 
            // cmbISOR
            // 
            cmbISOR.FormattingEnabled = true;
            cmbISOR.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbISOR.Location = new Point(183, 58);
            cmbISOR.Name = "cmbISOR";
            cmbISOR.Size = new Size(56, 21);
            cmbISOR.TabIndex = 77;
            // 
            // label43
            // 
            label43.AutoSize = true;
            label43.Location = new Point(3, 7);
            label43.Name = "label43";
            label43.Size = new Size(37, 13);
            label43.TabIndex = 85;
            label43.Text = "GOST";
            // 
            // label38
            // 
            label38.AutoSize = true;
            label38.Location = new Point(139, 7);
            label38.Name = "label38";
            label38.Size = new Size(36, 13);
            label38.TabIndex = 90;
            label38.Text = "SPDS";
            // 
            // label42
            // 
            label42.AutoSize = true;
            label42.Location = new Point(3, 34);
            label42.Name = "label42";
            label42.Size = new Size(29, 13);
            label42.TabIndex = 86;
            label42.Text = "CSN";
            // 
            // label41
            // 
            label41.AutoSize = true;
            label41.Location = new Point(3, 61);
            label41.Name = "label41";
            label41.Size = new Size(21, 13);
            label41.TabIndex = 87;
            label41.Text = "NF";
            // 
            // label39
            // 
            label39.AutoSize = true;
            label39.Location = new Point(524, 7);
            label39.Name = "label39";
            label39.Size = new Size(53, 13);
            label39.TabIndex = 89;
            label39.Text = "CUSTOM";
            // 
            // label40
            // 
            label40.AutoSize = true;
            label40.Location = new Point(402, 34);
            label40.Name = "label40";
            label40.Size = new Size(26, 13);
            label40.TabIndex = 88;
            label40.Text = "DIN";
            // 
            // rbtnALLOr
            // 
            rbtnALLOr.AutoSize = true;
            rbtnALLOr.Location = new Point(15, 14);
            rbtnALLOr.Name = "rbtnALLOr";
            rbtnALLOr.Size = new Size(44, 17);
            rbtnALLOr.TabIndex = 3;
            rbtnALLOr.TabStop = true;
            rbtnALLOr.Text = "ALL";
            rbtnALLOr.UseVisualStyleBackColor = true;
            // 
            // rbtnALL_ARCHOr
            // 
            rbtnALL_ARCHOr.AutoSize = true;
            rbtnALL_ARCHOr.Location = new Point(249, 14);
            rbtnALL_ARCHOr.Name = "rbtnALL_ARCHOr";
            rbtnALL_ARCHOr.Size = new Size(80, 17);
            rbtnALL_ARCHOr.TabIndex = 5;
            rbtnALL_ARCHOr.TabStop = true;
            rbtnALL_ARCHOr.Text = "ALL_ARCH";
            rbtnALL_ARCHOr.UseVisualStyleBackColor = true;
            // 
            // rbtnALL_FOREIGNOr
            // 
            rbtnALL_FOREIGNOr.AutoSize = true;
            rbtnALL_FOREIGNOr.Location = new Point(112, 14);
            rbtnALL_FOREIGNOr.Name = "rbtnALL_FOREIGNOr";
            rbtnALL_FOREIGNOr.Size = new Size(98, 17);
            rbtnALL_FOREIGNOr.TabIndex = 4;
            rbtnALL_FOREIGNOr.TabStop = true;
            rbtnALL_FOREIGNOr.Text = "ALL_FOREIGN";
            rbtnALL_FOREIGNOr.UseVisualStyleBackColor = true;
            // 
            // tabSpec
            // 
            tabSpec.Controls.Add(tabPage13);
            tabSpec.Controls.Add(tabPage14);
            tabSpec.Location = new Point(554, 78);
            tabSpec.Name = "tabSpec";
            tabSpec.SelectedIndex = 0;
            tabSpec.Size = new Size(228, 60);
            tabSpec.TabIndex = 52;
            // 
            // tabPage13
            // 
            tabPage13.Controls.Add(txtSpec);
            tabPage13.Location = new Point(4, 22);
            tabPage13.Name = "tabPage13";
            tabPage13.Padding = new Padding(3);
            tabPage13.Size = new Size(220, 34);
            tabPage13.TabIndex = 0;
            tabPage13.Text = "И";
            tabPage13.UseVisualStyleBackColor = true;
            // 
            // tabPage14
            // 
            tabPage14.Controls.Add(txtSpecOr);
            tabPage14.Location = new Point(4, 22);
            tabPage14.Name = "tabPage14";
            tabPage14.Padding = new Padding(3);
            tabPage14.Size = new Size(220, 34);
            tabPage14.TabIndex = 1;
            tabPage14.Text = "ИЛИ";
            tabPage14.UseVisualStyleBackColor = true;
            // 
            // txtSpecOr
            // 
            txtSpecOr.Location = new Point(4, 6);
            txtSpecOr.Name = "txtSpecOr";
            txtSpecOr.Size = new Size(210, 20);
            txtSpecOr.TabIndex = 19;
            // 
            // tabComment
            // 
            tabComment.Controls.Add(tabPage1);
            tabComment.Controls.Add(tabPage2);
            tabComment.Location = new Point(135, 76);
            tabComment.Name = "tabComment";
            tabComment.SelectedIndex = 0;
            tabComment.Size = new Size(228, 58);
            tabComment.TabIndex = 42;
            // 
            // tabPage1
            // 
            tabPage1.Controls.Add(txtComment);
            tabPage1.Location = new Point(4, 22);
            tabPage1.Name = "tabPage1";
            tabPage1.Padding = new Padding(3);
            tabPage1.Size = new Size(220, 32);
            tabPage1.TabIndex = 0;
            tabPage1.Text = "И";
            tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            tabPage2.Controls.Add(txtCommentOr);
            tabPage2.Location = new Point(4, 22);
            tabPage2.Name = "tabPage2";
            tabPage2.Padding = new Padding(3);
            tabPage2.Size = new Size(220, 32);
            tabPage2.TabIndex = 1;
            tabPage2.Text = "ИЛИ";
            tabPage2.UseVisualStyleBackColor = true;
            // 
            // txtCommentOr
            // 
            txtCommentOr.Location = new Point(4, 6);
            txtCommentOr.Name = "txtCommentOr";
            txtCommentOr.Size = new Size(210, 20);
            txtCommentOr.TabIndex = 43;
            // 
            // tabClass
            // 
            tabClass.Controls.Add(tabPage11);
            tabClass.Controls.Add(tabPage12);
            tabClass.Location = new Point(554, 9);
            tabClass.Name = "tabClass";
            tabClass.SelectedIndex = 0;
            tabClass.Size = new Size(228, 60);
            tabClass.TabIndex = 51;
            // 
            // tabPage11
            // 
            tabPage11.Controls.Add(txtClass);
            tabPage11.Location = new Point(4, 22);
            tabPage11.Name = "tabPage11";
            tabPage11.Padding = new Padding(3);
            tabPage11.Size = new Size(220, 34);
            tabPage11.TabIndex = 0;
            tabPage11.Text = "И";
            tabPage11.UseVisualStyleBackColor = true;
            // 
            // tabPage12
            // 
            tabPage12.Controls.Add(txtClassOr);
            tabPage12.Location = new Point(4, 22);
            tabPage12.Name = "tabPage12";
            tabPage12.Padding = new Padding(3);
            tabPage12.Size = new Size(220, 34);
            tabPage12.TabIndex = 1;
            tabPage12.Text = "ИЛИ";
            tabPage12.UseVisualStyleBackColor = true;
            // 
            // txtClassOr
            // 
            txtClassOr.Location = new Point(4, 6);
            txtClassOr.Name = "txtClassOr";
            txtClassOr.Size = new Size(210, 20);
            txtClassOr.TabIndex = 15;
            // 
            // tabName
            // 
            tabName.Controls.Add(tabPage9);
            tabName.Controls.Add(tabPage10);
            tabName.Location = new Point(135, 9);
            tabName.Name = "tabName";
            tabName.SelectedIndex = 0;
            tabName.Size = new Size(228, 60);
            tabName.TabIndex = 50;
            // 
            // tabPage9
            // 
            tabPage9.Controls.Add(txtName);
            tabPage9.Location = new Point(4, 22);
            tabPage9.Name = "tabPage9";
            tabPage9.Padding = new Padding(3);
            tabPage9.Size = new Size(220, 34);
            tabPage9.TabIndex = 0;
            tabPage9.Text = "И";
            tabPage9.UseVisualStyleBackColor = true;
            // 
            // tabPage10
            // 
            tabPage10.Controls.Add(txtNameOr);
            tabPage10.Location = new Point(4, 22);
            tabPage10.Name = "tabPage10";
            tabPage10.Padding = new Padding(3);
            tabPage10.Size = new Size(220, 34);
            tabPage10.TabIndex = 1;
            tabPage10.Text = "ИЛИ";
            // 
            // txtNameOr
            // 
            txtNameOr.Location = new Point(6, 6);
            txtNameOr.Name = "txtNameOr";
            txtNameOr.Size = new Size(210, 20);
            txtNameOr.TabIndex = 11;
            // 
            // richSQL
            // 
            richSQL.Location = new Point(894, 511);
            richSQL.Name = "richSQL";
            richSQL.Size = new Size(484, 94);
            richSQL.TabIndex = 45;
            richSQL.Text = "";
            // 
            // label13
            // 
            label13.AutoSize = true;
            label13.Location = new Point(848, 514);
            label13.Name = "label13";
            label13.Size = new Size(28, 13);
            label13.TabIndex = 46;
            label13.Text = "SQL";
            // 
            // tabScript
            // 
            tabScript.Controls.Add(tabPage3);
            tabScript.Controls.Add(tabPage4);
            tabScript.Location = new Point(1039, 10);
            tabScript.Name = "tabScript";
            tabScript.SelectedIndex = 0;
            tabScript.Size = new Size(339, 60);
            tabScript.TabIndex = 47;
            // 
            // tabPage3
            // 
            tabPage3.Controls.Add(txtScript);
            tabPage3.Location = new Point(4, 22);
            tabPage3.Name = "tabPage3";
            tabPage3.Padding = new Padding(3);
            tabPage3.Size = new Size(331, 34);
            tabPage3.TabIndex = 0;
            tabPage3.Text = "И";
            tabPage3.UseVisualStyleBackColor = true;
            // 
            // tabPage4
            // 
            tabPage4.Controls.Add(txtScriptOr);
            tabPage4.Location = new Point(4, 22);
            tabPage4.Name = "tabPage4";
            tabPage4.Padding = new Padding(3);
            tabPage4.Size = new Size(331, 34);
            tabPage4.TabIndex = 1;
            tabPage4.Text = "ИЛИ";
            tabPage4.UseVisualStyleBackColor = true;
            // 
            // txtScriptOr
            // 
            txtScriptOr.Location = new Point(6, 6);
            txtScriptOr.Name = "txtScriptOr";
            txtScriptOr.Size = new Size(210, 20);
            txtScriptOr.TabIndex = 48;
            // 
            // tabResource
            // 
            tabResource.Controls.Add(tabPage5);
            tabResource.Controls.Add(tabPage6);
            tabResource.Location = new Point(1039, 90);
            tabResource.Name = "tabResource";
            tabResource.SelectedIndex = 0;
            tabResource.Size = new Size(339, 60);
            tabResource.TabIndex = 48;
            // 
            // tabPage5
            // 
            tabPage5.Controls.Add(txtResource);
            tabPage5.Controls.Add(cmbResource);
            tabPage5.Location = new Point(4, 22);
            tabPage5.Name = "tabPage5";
            tabPage5.Padding = new Padding(3);
            tabPage5.Size = new Size(331, 34);
            tabPage5.TabIndex = 0;
            tabPage5.Text = "И";
            tabPage5.UseVisualStyleBackColor = true;
            // 
            // cmbResource
            // 
            cmbResource.Items.AddRange(new object[] { "Label", "English", "Russian", "German", "Polish", "Cxech", "French", "Spanish" });
            cmbResource.Location = new Point(3, 7);
            cmbResource.Name = "cmbResource";
            cmbResource.Size = new Size(102, 21);
            cmbResource.TabIndex = 57;
            cmbResource.KeyUp += new KeyEventHandler(cmbResource_KeyUp);
            // 
            // tabPage6
            // 
            tabPage6.Controls.Add(txtResourceOr);
            tabPage6.Controls.Add(cmbResourceOr);
            tabPage6.Location = new Point(4, 22);
            tabPage6.Name = "tabPage6";
            tabPage6.Padding = new Padding(3);
            tabPage6.Size = new Size(331, 34);
            tabPage6.TabIndex = 1;
            tabPage6.Text = "ИЛИ";
            tabPage6.UseVisualStyleBackColor = true;
            // 
            // txtResourceOr
            // 
            txtResourceOr.Location = new Point(114, 8);
            txtResourceOr.Name = "txtResourceOr";
            txtResourceOr.Size = new Size(210, 20);
            txtResourceOr.TabIndex = 26;
            // 
            // cmbResourceOr
            // 
            cmbResourceOr.FormattingEnabled = true;
            cmbResourceOr.Items.AddRange(new object[] { "Label", "English", "Russian", "German", "Polish", "Cxech", "French", "Spanish" });
            cmbResourceOr.Location = new Point(3, 7);
            cmbResourceOr.Name = "cmbResourceOr";
            cmbResourceOr.Size = new Size(102, 21);
            cmbResourceOr.TabIndex = 58;
            cmbResourceOr.KeyUp += new KeyEventHandler(cmbResourceOr_KeyUp);
            // 
            // tabFormResource
            // 
            tabFormResource.Controls.Add(tabPage7);
            tabFormResource.Controls.Add(tabPage8);
            tabFormResource.Location = new Point(1039, 158);
            tabFormResource.Name = "tabFormResource";
            tabFormResource.SelectedIndex = 0;
            tabFormResource.Size = new Size(339, 60);
            tabFormResource.TabIndex = 49;
            // 
            // tabPage7
            // 
            tabPage7.Controls.Add(cmbFormResource);
            tabPage7.Controls.Add(txtFormResource);
            tabPage7.Location = new Point(4, 22);
            tabPage7.Name = "tabPage7";
            tabPage7.Padding = new Padding(3);
            tabPage7.Size = new Size(331, 34);
            tabPage7.TabIndex = 0;
            tabPage7.Text = "И";
            tabPage7.UseVisualStyleBackColor = true;
            // 
            // cmbFormResource
            // 
            cmbFormResource.Items.AddRange(new object[] { "Label", "English", "Russian", "German", "Polish", "Cxech", "French", "Spanish" });
            cmbFormResource.Location = new Point(3, 7);
            cmbFormResource.Name = "cmbFormResource";
            cmbFormResource.Size = new Size(102, 21);
            cmbFormResource.TabIndex = 58;
            cmbFormResource.KeyUp += new KeyEventHandler(cmbFormResource_KeyUp);
            // 
            // tabPage8
            // 
            tabPage8.Controls.Add(cmbFormResourceOr);
            tabPage8.Controls.Add(txtFormResourceOr);
            tabPage8.Location = new Point(4, 22);
            tabPage8.Name = "tabPage8";
            tabPage8.Padding = new Padding(3);
            tabPage8.Size = new Size(331, 34);
            tabPage8.TabIndex = 1;
            tabPage8.Text = "ИЛИ";
            tabPage8.UseVisualStyleBackColor = true;
            // 
            // cmbFormResourceOr
            // 
            cmbFormResourceOr.FormattingEnabled = true;
            cmbFormResourceOr.Items.AddRange(new object[] { "Label", "English", "Russian", "German", "Polish", "Cxech", "French", "Spanish" });
            cmbFormResourceOr.Location = new Point(3, 7);
            cmbFormResourceOr.Name = "cmbFormResourceOr";
            cmbFormResourceOr.Size = new Size(102, 21);
            cmbFormResourceOr.TabIndex = 59;
            cmbFormResourceOr.KeyUp += new KeyEventHandler(cmbFormResourceOr_KeyUp);
            // 
            // txtFormResourceOr
            // 
            txtFormResourceOr.Location = new Point(114, 8);
            txtFormResourceOr.Name = "txtFormResourceOr";
            txtFormResourceOr.Size = new Size(210, 20);
            txtFormResourceOr.TabIndex = 28;
            // 
            // tabView
            // 
            tabView.Controls.Add(tabPage15);
            tabView.Controls.Add(tabPage16);
            tabView.Location = new Point(841, 237);
            tabView.Name = "tabView";
            tabView.SelectedIndex = 0;
            tabView.Size = new Size(537, 240);
            tabView.TabIndex = 50;
            // 
            // tabPage15
            // 
            tabPage15.Controls.Add(panelViews);
            tabPage15.Location = new Point(4, 22);
            tabPage15.Name = "tabPage15";
            tabPage15.Padding = new Padding(3);
            tabPage15.Size = new Size(529, 214);
            tabPage15.TabIndex = 0;
            tabPage15.Text = "И";
            tabPage15.UseVisualStyleBackColor = true;
            // 
            // tabPage16
            // 
            tabPage16.Controls.Add(panelViewsOr);
            tabPage16.Location = new Point(4, 22);
            tabPage16.Name = "tabPage16";
            tabPage16.Padding = new Padding(3);
            tabPage16.Size = new Size(529, 214);
            tabPage16.TabIndex = 1;
            tabPage16.Text = "ИЛИ";
            tabPage16.UseVisualStyleBackColor = true;
            // 
            // panelViewsOr
            // 
            panelViewsOr.Controls.Add(rbtnViewOr);
            panelViewsOr.Controls.Add(panelViewOr);
            panelViewsOr.Controls.Add(rbtn3DMODELSOr);
            panelViewsOr.Controls.Add(rbtnNANOOr);
            panelViewsOr.Controls.Add(rbtnINVOr);
            panelViewsOr.Location = new Point(6, 6);
            panelViewsOr.Name = "panelViewsOr";
            panelViewsOr.Size = new Size(516, 215);
            panelViewsOr.TabIndex = 41;
            // 
            // rbtnViewOr
            // 
            rbtnViewOr.AutoSize = true;
            rbtnViewOr.Location = new Point(14, 50);
            rbtnViewOr.Name = "rbtnViewOr";
            rbtnViewOr.Size = new Size(87, 17);
            rbtnViewOr.TabIndex = 28;
            rbtnViewOr.TabStop = true;
            rbtnViewOr.Text = "Исполнения";
            rbtnViewOr.UseVisualStyleBackColor = true;
            rbtnViewOr.CheckedChanged += new EventHandler(rbtnViewOr_CheckedChanged);
            // 
            // panelViewOr
            // 
            panelViewOr.BorderStyle = BorderStyle.Fixed3D;
            panelViewOr.Controls.Add(label55);
            panelViewOr.Controls.Add(label65);
            panelViewOr.Controls.Add(cmbMC3DOR);
            panelViewOr.Controls.Add(label56);
            panelViewOr.Controls.Add(cmbM3DOR);
            panelViewOr.Controls.Add(cmbPIPEOR);
            panelViewOr.Controls.Add(label57);
            panelViewOr.Controls.Add(cmbGC2DOR);
            panelViewOr.Controls.Add(cmbIPTOR);
            panelViewOr.Controls.Add(label58);
            panelViewOr.Controls.Add(cmbDATAOR);
            panelViewOr.Controls.Add(cmbMCFORMOR);
            panelViewOr.Controls.Add(label59);
            panelViewOr.Controls.Add(cmbMC2DOR);
            panelViewOr.Controls.Add(cmbUNKOBJOR);
            panelViewOr.Controls.Add(label60);
            panelViewOr.Controls.Add(cmbIAMOR);
            panelViewOr.Controls.Add(cmbCONSTSOR);
            panelViewOr.Controls.Add(label61);
            panelViewOr.Controls.Add(label64);
            panelViewOr.Controls.Add(label63);
            panelViewOr.Controls.Add(label62);
            panelViewOr.Location = new Point(14, 83);
            panelViewOr.Name = "panelViewOr";
            panelViewOr.Size = new Size(485, 98);
            panelViewOr.TabIndex = 39;
            // 
            // label55
            // 
            label55.AutoSize = true;
            label55.Location = new Point(257, 68);
            label55.Name = "label55";
            label55.Size = new Size(54, 13);
            label55.TabIndex = 127;
            label55.Text = "MCFORM";
            // 
            // label65
            // 
            label65.AutoSize = true;
            label65.Location = new Point(6, 13);
            label65.Name = "label65";
            label65.Size = new Size(37, 13);
            label65.TabIndex = 106;
            label65.Text = "MC2D";
            // 
            // cmbMC3DOR
            // 
            cmbMC3DOR.FormattingEnabled = true;
            cmbMC3DOR.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbMC3DOR.Location = new Point(189, 65);
            cmbMC3DOR.Name = "cmbMC3DOR";
            cmbMC3DOR.Size = new Size(56, 21);
            cmbMC3DOR.TabIndex = 112;
            // 
            // label56
            // 
            label56.AutoSize = true;
            label56.Location = new Point(257, 40);
            label56.Name = "label56";
            label56.Size = new Size(36, 13);
            label56.TabIndex = 126;
            label56.Text = "DATA";
            // 
            // cmbM3DOR
            // 
            cmbM3DOR.FormattingEnabled = true;
            cmbM3DOR.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbM3DOR.Location = new Point(189, 37);
            cmbM3DOR.Name = "cmbM3DOR";
            cmbM3DOR.Size = new Size(56, 21);
            cmbM3DOR.TabIndex = 111;
            // 
            // cmbPIPEOR
            // 
            cmbPIPEOR.FormattingEnabled = true;
            cmbPIPEOR.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbPIPEOR.Location = new Point(313, 10);
            cmbPIPEOR.Name = "cmbPIPEOR";
            cmbPIPEOR.Size = new Size(56, 21);
            cmbPIPEOR.TabIndex = 113;
            // 
            // label57
            // 
            label57.AutoSize = true;
            label57.Location = new Point(257, 15);
            label57.Name = "label57";
            label57.Size = new Size(31, 13);
            label57.TabIndex = 125;
            label57.Text = "PIPE";
            // 
            // cmbGC2DOR
            // 
            cmbGC2DOR.FormattingEnabled = true;
            cmbGC2DOR.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbGC2DOR.Location = new Point(189, 10);
            cmbGC2DOR.Name = "cmbGC2DOR";
            cmbGC2DOR.Size = new Size(56, 21);
            cmbGC2DOR.TabIndex = 110;
            // 
            // cmbIPTOR
            // 
            cmbIPTOR.FormattingEnabled = true;
            cmbIPTOR.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbIPTOR.Location = new Point(405, 10);
            cmbIPTOR.Name = "cmbIPTOR";
            cmbIPTOR.Size = new Size(56, 21);
            cmbIPTOR.TabIndex = 108;
            // 
            // label58
            // 
            label58.AutoSize = true;
            label58.Location = new Point(7, 71);
            label58.Name = "label58";
            label58.Size = new Size(50, 13);
            label58.TabIndex = 124;
            label58.Text = "UNKOBJ";
            // 
            // cmbDATAOR
            // 
            cmbDATAOR.FormattingEnabled = true;
            cmbDATAOR.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbDATAOR.Location = new Point(313, 37);
            cmbDATAOR.Name = "cmbDATAOR";
            cmbDATAOR.Size = new Size(56, 21);
            cmbDATAOR.TabIndex = 114;
            // 
            // cmbMCFORMOR
            // 
            cmbMCFORMOR.FormattingEnabled = true;
            cmbMCFORMOR.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbMCFORMOR.Location = new Point(313, 65);
            cmbMCFORMOR.Name = "cmbMCFORMOR";
            cmbMCFORMOR.Size = new Size(56, 21);
            cmbMCFORMOR.TabIndex = 115;
            // 
            // label59
            // 
            label59.AutoSize = true;
            label59.Location = new Point(135, 68);
            label59.Name = "label59";
            label59.Size = new Size(37, 13);
            label59.TabIndex = 123;
            label59.Text = "MC3D";
            // 
            // cmbMC2DOR
            // 
            cmbMC2DOR.FormattingEnabled = true;
            cmbMC2DOR.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbMC2DOR.Location = new Point(62, 10);
            cmbMC2DOR.Name = "cmbMC2DOR";
            cmbMC2DOR.Size = new Size(56, 21);
            cmbMC2DOR.TabIndex = 107;
            // 
            // cmbUNKOBJOR
            // 
            cmbUNKOBJOR.FormattingEnabled = true;
            cmbUNKOBJOR.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbUNKOBJOR.Location = new Point(61, 66);
            cmbUNKOBJOR.Name = "cmbUNKOBJOR";
            cmbUNKOBJOR.Size = new Size(56, 21);
            cmbUNKOBJOR.TabIndex = 116;
            // 
            // label60
            // 
            label60.AutoSize = true;
            label60.Location = new Point(135, 41);
            label60.Name = "label60";
            label60.Size = new Size(30, 13);
            label60.TabIndex = 122;
            label60.Text = "M3D";
            // 
            // cmbIAMOR
            // 
            cmbIAMOR.FormattingEnabled = true;
            cmbIAMOR.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbIAMOR.Location = new Point(405, 38);
            cmbIAMOR.Name = "cmbIAMOR";
            cmbIAMOR.Size = new Size(56, 21);
            cmbIAMOR.TabIndex = 109;
            // 
            // cmbCONSTSOR
            // 
            cmbCONSTSOR.FormattingEnabled = true;
            cmbCONSTSOR.Items.AddRange(new object[] { "", "есть", "нет" });
            cmbCONSTSOR.Location = new Point(62, 38);
            cmbCONSTSOR.Name = "cmbCONSTSOR";
            cmbCONSTSOR.Size = new Size(56, 21);
            cmbCONSTSOR.TabIndex = 117;
            // 
            // label61
            // 
            label61.AutoSize = true;
            label61.Location = new Point(135, 15);
            label61.Name = "label61";
            label61.Size = new Size(36, 13);
            label61.TabIndex = 121;
            label61.Text = "GC2D";
            // 
            // label64
            // 
            label64.AutoSize = true;
            label64.Location = new Point(375, 13);
            label64.Name = "label64";
            label64.Size = new Size(24, 13);
            label64.TabIndex = 118;
            label64.Text = "IPT";
            // 
            // label63
            // 
            label63.AutoSize = true;
            label63.Location = new Point(375, 40);
            label63.Name = "label63";
            label63.Size = new Size(26, 13);
            label63.TabIndex = 119;
            label63.Text = "IAM";
            // 
            // label62
            // 
            label62.AutoSize = true;
            label62.Location = new Point(6, 41);
            label62.Name = "label62";
            label62.Size = new Size(51, 13);
            label62.TabIndex = 120;
            label62.Text = "CONSTS";
            // 
            // rbtn3DMODELSOr
            // 
            rbtn3DMODELSOr.AutoSize = true;
            rbtn3DMODELSOr.Location = new Point(14, 15);
            rbtn3DMODELSOr.Name = "rbtn3DMODELSOr";
            rbtn3DMODELSOr.Size = new Size(84, 17);
            rbtn3DMODELSOr.TabIndex = 3;
            rbtn3DMODELSOr.TabStop = true;
            rbtn3DMODELSOr.Text = "3DMODELS";
            rbtn3DMODELSOr.UseVisualStyleBackColor = true;
            // 
            // rbtnNANOOr
            // 
            rbtnNANOOr.AutoSize = true;
            rbtnNANOOr.Location = new Point(111, 14);
            rbtnNANOOr.Name = "rbtnNANOOr";
            rbtnNANOOr.Size = new Size(121, 17);
            rbtnNANOOr.TabIndex = 4;
            rbtnNANOOr.TabStop = true;
            rbtnNANOOr.Text = "NANO_3DMODELS";
            rbtnNANOOr.UseVisualStyleBackColor = true;
            // 
            // rbtnINVOr
            // 
            rbtnINVOr.AutoSize = true;
            rbtnINVOr.Location = new Point(243, 14);
            rbtnINVOr.Name = "rbtnINVOr";
            rbtnINVOr.Size = new Size(108, 17);
            rbtnINVOr.TabIndex = 5;
            rbtnINVOr.TabStop = true;
            rbtnINVOr.Text = "INV_3DMODELS";
            rbtnINVOr.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(7, 126);
            label3.Name = "label3";
            label3.Size = new Size(438, 13);
            label3.TabIndex = 54;
            label3.Text = "# - разделитель данных, нужен если параметру надо назначить несколько значений";
            // 
            // tabControl1
            // 
            tabControl1.Controls.Add(tabPage19);
            tabControl1.Controls.Add(tabPage20);
            tabControl1.Location = new Point(12, 12);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new Size(1425, 716);
            tabControl1.TabIndex = 55;
            // 
            // tabPage19
            // 
            tabPage19.Controls.Add(btnSave);
            tabPage19.Controls.Add(btnClear);
            tabPage19.Controls.Add(panelBase);
            tabPage19.Controls.Add(label3);
            tabPage19.Controls.Add(btnTestRun);
            tabPage19.Controls.Add(label10);
            tabPage19.Controls.Add(tabView);
            tabPage19.Controls.Add(label11);
            tabPage19.Controls.Add(tabFormResource);
            tabPage19.Controls.Add(label12);
            tabPage19.Controls.Add(tabResource);
            tabPage19.Controls.Add(tabScript);
            tabPage19.Controls.Add(label13);
            tabPage19.Controls.Add(panelObject);
            tabPage19.Controls.Add(richSQL);
            tabPage19.Location = new Point(4, 22);
            tabPage19.Name = "tabPage19";
            tabPage19.Padding = new Padding(3);
            tabPage19.Size = new Size(1417, 690);
            tabPage19.TabIndex = 0;
            tabPage19.Text = "Параметры";
            tabPage19.UseVisualStyleBackColor = true;
            // 
            // btnSave
            // 
            btnSave.Location = new Point(1043, 632);
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(147, 30);
            btnSave.TabIndex = 57;
            btnSave.Text = "Сохранить тест";
            btnSave.UseVisualStyleBackColor = true;
            btnSave.Click += new EventHandler(btnSave_Click);
            // 
            // btnClear
            // 
            btnClear.Location = new Point(1206, 632);
            btnClear.Name = "btnClear";
            btnClear.Size = new Size(80, 30);
            btnClear.TabIndex = 56;
            btnClear.Text = "Очистить";
            btnClear.UseVisualStyleBackColor = true;
            btnClear.Click += new EventHandler(btnClear_Click);
            // 
            // tabPage20
            // 
            tabPage20.Controls.Add(btnEditTest);
            tabPage20.Controls.Add(treeTest);
            tabPage20.Controls.Add(cmbGroups);
            tabPage20.Controls.Add(txtGroup);
            tabPage20.Controls.Add(btnCreateGroup);
            tabPage20.Controls.Add(btnGroupJoin);
            tabPage20.Controls.Add(btnChooseFile);
            tabPage20.Controls.Add(label66);
            tabPage20.Controls.Add(txtChooseFile);
            tabPage20.Controls.Add(label14);
            tabPage20.Controls.Add(btnRun);
            tabPage20.Controls.Add(btnDelete);
            tabPage20.Controls.Add(txtTest);
            tabPage20.Controls.Add(btnLoad);
            tabPage20.Location = new Point(4, 22);
            tabPage20.Name = "tabPage20";
            tabPage20.Padding = new Padding(3);
            tabPage20.Size = new Size(1417, 690);
            tabPage20.TabIndex = 1;
            tabPage20.Text = "Тесты";
            tabPage20.UseVisualStyleBackColor = true;
            // 
            // btnEditTest
            // 
            btnEditTest.Location = new Point(22, 154);
            btnEditTest.Name = "btnEditTest";
            btnEditTest.Size = new Size(147, 30);
            btnEditTest.TabIndex = 69;
            btnEditTest.Text = "Изменить";
            btnEditTest.UseVisualStyleBackColor = true;
            btnEditTest.Click += new EventHandler(btnEditTest_Click);
            // 
            // treeTest
            // 
            treeTest.CheckBoxes = true;
            treeTest.FullRowSelect = true;
            treeTest.Location = new Point(214, 87);
            treeTest.Name = "treeTest";
            treeTest.ShowLines = false;
            treeTest.Size = new Size(368, 500);
            treeTest.TabIndex = 68;
            treeTest.AfterCheck += new TreeViewEventHandler(treeTest_AfterCheck);
            treeTest.NodeMouseClick += new TreeNodeMouseClickEventHandler(treeTest_NodeMouseClick);
            // 
            // cmbGroups
            // 
            cmbGroups.FormattingEnabled = true;
            cmbGroups.Location = new Point(22, 306);
            cmbGroups.Name = "cmbGroups";
            cmbGroups.Size = new Size(147, 21);
            cmbGroups.TabIndex = 66;
            // 
            // txtGroup
            // 
            txtGroup.Location = new Point(22, 211);
            txtGroup.Name = "txtGroup";
            txtGroup.Size = new Size(147, 20);
            txtGroup.TabIndex = 65;
            // 
            // btnCreateGroup
            // 
            btnCreateGroup.Location = new Point(22, 247);
            btnCreateGroup.Name = "btnCreateGroup";
            btnCreateGroup.Size = new Size(147, 30);
            btnCreateGroup.TabIndex = 64;
            btnCreateGroup.Text = "Создать группу";
            btnCreateGroup.UseVisualStyleBackColor = true;
            btnCreateGroup.Click += new EventHandler(btnCreateGroup_Click);
            // 
            // btnGroupJoin
            // 
            btnGroupJoin.Location = new Point(22, 346);
            btnGroupJoin.Name = "btnGroupJoin";
            btnGroupJoin.Size = new Size(147, 30);
            btnGroupJoin.TabIndex = 63;
            btnGroupJoin.Text = "Добавить в группу";
            btnGroupJoin.UseVisualStyleBackColor = true;
            btnGroupJoin.Click += new EventHandler(btnGroupJoin_Click);
            // 
            // btnChooseFile
            // 
            btnChooseFile.Location = new Point(358, 33);
            btnChooseFile.Name = "btnChooseFile";
            btnChooseFile.Size = new Size(90, 21);
            btnChooseFile.TabIndex = 61;
            btnChooseFile.Text = "Выбрать файл";
            btnChooseFile.UseVisualStyleBackColor = true;
            btnChooseFile.Click += new EventHandler(btnChooseFile_Click);
            // 
            // label66
            // 
            label66.AutoSize = true;
            label66.Location = new Point(19, 37);
            label66.Name = "label66";
            label66.Size = new Size(79, 13);
            label66.TabIndex = 60;
            label66.Text = "Путь к тестам";
            // 
            // txtChooseFile
            // 
            txtChooseFile.Enabled = false;
            txtChooseFile.Location = new Point(145, 34);
            txtChooseFile.Name = "txtChooseFile";
            txtChooseFile.Size = new Size(207, 20);
            txtChooseFile.TabIndex = 59;
            // 
            // label14
            // 
            label14.AutoSize = true;
            label14.Location = new Point(19, 87);
            label14.Name = "label14";
            label14.Size = new Size(83, 13);
            label14.TabIndex = 58;
            label14.Text = "Наименование";
            // 
            // btnRun
            // 
            btnRun.Location = new Point(454, 33);
            btnRun.Name = "btnRun";
            btnRun.Size = new Size(165, 30);
            btnRun.TabIndex = 57;
            btnRun.Text = "Запустить выбранные тесты";
            btnRun.UseVisualStyleBackColor = true;
            btnRun.Click += new EventHandler(btnRun_Click);
            // 
            // btnDelete
            // 
            btnDelete.Location = new Point(22, 417);
            btnDelete.Name = "btnDelete";
            btnDelete.Size = new Size(147, 30);
            btnDelete.TabIndex = 2;
            btnDelete.Text = "Удалить тест";
            btnDelete.UseVisualStyleBackColor = true;
            btnDelete.Click += new EventHandler(btnDelete_Click);
            // 
            // txtTest
            // 
            txtTest.Location = new Point(22, 117);
            txtTest.Name = "txtTest";
            txtTest.Size = new Size(147, 20);
            txtTest.TabIndex = 1;
            // 
            // btnLoad
            // 
            btnLoad.Location = new Point(636, 34);
            btnLoad.Name = "btnLoad";
            btnLoad.Size = new Size(147, 30);
            btnLoad.TabIndex = 56;
            btnLoad.Text = "Передать в параметры";
            btnLoad.UseVisualStyleBackColor = true;
            btnLoad.Click += new EventHandler(btnLoad_Click);
            // 
            // contextMenuStrip1
            // 
            contextMenuStrip1.Items.AddRange(new ToolStripItem[] { toolDeleteGroup });
            contextMenuStrip1.Name = "contextMenuStrip1";
            contextMenuStrip1.Size = new Size(178, 26);
            // 
            // toolDeleteGroup
            // 
            toolDeleteGroup.Name = "toolDeleteGroup";
            toolDeleteGroup.Size = new Size(177, 22);
            toolDeleteGroup.Text = "Удалить из группы";
            toolDeleteGroup.Click += new EventHandler(toolDeleteGroup_Click);
            // 
            // openFile
            // 
            openFile.FileName = "openFileDialog1";
            // 
            // Form1
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1450, 741);
            Controls.Add(tabControl1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Form1";
            Padding = new Padding(10);
            StartPosition = FormStartPosition.CenterScreen;
            Text = "TestSQL";
            Load += new EventHandler(Form1_Load);
            panelView.ResumeLayout(false);
            panelView.PerformLayout();
            panelViews.ResumeLayout(false);
            panelViews.PerformLayout();
            panelStandarts.ResumeLayout(false);
            panelStandarts.PerformLayout();
            panelStandart.ResumeLayout(false);
            panelStandart.PerformLayout();
            panelBase.ResumeLayout(false);
            panelBase.PerformLayout();
            panelObject.ResumeLayout(false);
            panelObject.PerformLayout();
            tabStandart.ResumeLayout(false);
            tabPage17.ResumeLayout(false);
            tabPage18.ResumeLayout(false);
            panelStandartsOr.ResumeLayout(false);
            panelStandartsOr.PerformLayout();
            panelStandartOr.ResumeLayout(false);
            panelStandartOr.PerformLayout();
            tabSpec.ResumeLayout(false);
            tabPage13.ResumeLayout(false);
            tabPage13.PerformLayout();
            tabPage14.ResumeLayout(false);
            tabPage14.PerformLayout();
            tabComment.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            tabPage1.PerformLayout();
            tabPage2.ResumeLayout(false);
            tabPage2.PerformLayout();
            tabClass.ResumeLayout(false);
            tabPage11.ResumeLayout(false);
            tabPage11.PerformLayout();
            tabPage12.ResumeLayout(false);
            tabPage12.PerformLayout();
            tabName.ResumeLayout(false);
            tabPage9.ResumeLayout(false);
            tabPage9.PerformLayout();
            tabPage10.ResumeLayout(false);
            tabPage10.PerformLayout();
            tabScript.ResumeLayout(false);
            tabPage3.ResumeLayout(false);
            tabPage3.PerformLayout();
            tabPage4.ResumeLayout(false);
            tabPage4.PerformLayout();
            tabResource.ResumeLayout(false);
            tabPage5.ResumeLayout(false);
            tabPage5.PerformLayout();
            tabPage6.ResumeLayout(false);
            tabPage6.PerformLayout();
            tabFormResource.ResumeLayout(false);
            tabPage7.ResumeLayout(false);
            tabPage7.PerformLayout();
            tabPage8.ResumeLayout(false);
            tabPage8.PerformLayout();
            tabView.ResumeLayout(false);
            tabPage15.ResumeLayout(false);
            tabPage16.ResumeLayout(false);
            panelViewsOr.ResumeLayout(false);
            panelViewsOr.PerformLayout();
            panelViewOr.ResumeLayout(false);
            panelViewOr.PerformLayout();
            tabControl1.ResumeLayout(false);
            tabPage19.ResumeLayout(false);
            tabPage19.PerformLayout();
            tabPage20.ResumeLayout(false);
            tabPage20.PerformLayout();
            contextMenuStrip1.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion

    }
}
