using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace TestSQL
{
    // The query builder of the "Параметры" tab: the fragments of the standards and views, the run's
    // filter (TestIni) and the scripts that a run writes (FormQuery, UnionQuery). A resource base is
    // an SQLite file with the table R: a row is a resource (Raw_Tex_ID) with its File, the columns
    // that the filter fields search (Name, Comment, Class, Spec, Script, the language columns), its
    // standards in Y_24 (ISO_ARCH in YD_24) and its views in Views, each list split by '#', and the
    // flags Only3D, View3d and Embed (1 or 0).
    public partial class Form1
    {
        // The form's values by name: setParams reads them from the fields, showParameters shows them,
        // ClearValues clears them.
        string Base = "", Union = "", Folder = "", File1 = "", Output = "", NameObj = "", NameObjOr = "", CommentObj = "", CommentObjOr = "",
            ClassObj = "", ClassObjOr = "", SpecObj = "", SpecObjOr = "", Resource = "", ResourceOr = "", FormResource = "", FormResourceOr = "",
            Script = "", ScriptOr = "", Standart = "", StandartOr = "", View = "", ViewOr = "", View3d = "", Embed = "", Only3D = "", Lang = "", Sql = "";

        // The filter fields of FilterAll that have no control on the form (the file has no OR tab, the
        // 3D and embedding filters are combos): empty, they add nothing.
        readonly TextBox txtFileOr = new(), txtOnly3d = new(), txtOnly3dOr = new(), txtView3d = new(), txtView3dOr = new(), txtEmbed = new(), txtEmbedOr = new();

        // The legacy names that FilterAll leaves out: no control of the form names any.
        string LegacyNames = "";

        // The connection string of the base that the last script was written from (Count reads it).
        string Constr = "";

        // The values of the run's filter by parameter name (@p0 ...): the text of its filter fields.
        readonly Dictionary<string, string> queryValues = new();

        // The fragments of the AND tab's standards and views, in the order of Standartsall and Viewsall.
        string txtGOST => StandardFragment(cmbGOST);
        string txtCSN => StandardFragment(cmbCSN);
        string txtNF => StandardFragment(cmbNF);
        string txtSPDS => StandardFragment(cmbSPDS);
        string txtPN => StandardFragment(cmbPN);
        string txtGB => StandardFragment(cmbGB);
        string txtIS => StandardFragment(cmbIS);
        string txtJUS => StandardFragment(cmbJUS);
        string txtISO_ARCH => StandardFragment(cmbISO_ARCH);
        string txtISO => StandardFragment(cmbISO);
        string txtANSI => StandardFragment(cmbANSI);
        string txtDIN => StandardFragment(cmbDIN);
        string txtCUSTOM => StandardFragment(cmbCUSTOM);
        string txtMC2D => ViewFragment(cmbMC2D);
        string txtGC2D => ViewFragment(cmbGC2D);
        string txtM3D => ViewFragment(cmbM3D);
        string txtMC3D => ViewFragment(cmbMC3D);
        string txtUNKOBJ => ViewFragment(cmbUNKOBJ);
        string txtPIPE => ViewFragment(cmbPIPE);
        string txtDATA => ViewFragment(cmbDATA);
        string txtIPT => ViewFragment(cmbIPT);
        string txtIAM => ViewFragment(cmbIAM);
        string txtMCFORM => ViewFragment(cmbMCFORM);
        string txtCONSTS => ViewFragment(cmbCONSTS);

        /// <summary>
        /// A standard's fragment: with "Стандарты", its combo's choice joined by " and " ("" adds
        /// nothing); with a group (ALL_MECH ...), the standard as one member of the group, " or ".
        /// </summary>
        string StandardFragment(ComboBox cmb) => !rbtnStandarts.Checked ? " or " + Has(cmb, "есть") : cmb.Text == "" ? "" : " and " + Has(cmb, cmb.Text);

        string ViewFragment(ComboBox cmb) => cmb.Text == "" ? "" : " and " + Has(cmb, cmb.Text);

        /// <summary>
        /// The condition that a resource has the standard or view of a combo ("нет": has it not).
        /// </summary>
        string Has(ComboBox cmb, string value)
        {
            var name = Regex.Replace(cmb.Name, "^cmb|OR$", "");
            var column = cmb.Parent == panelView || cmb.Parent == panelViewOr ? "Views" : name == "ISO_ARCH" ? "YD_24" : "Y_24";
            return $"'#' || ifnull({column}, '') || '#' {(value == "нет" ? "not " : "")}like '%#{name}#%'";
        }

        /// <summary>
        /// The views of the AND tab as one group, as Standartsall groups the standards.
        /// </summary>
        public string Viewsall() => rbtnView.Checked ? "(" + txtMC2D + txtGC2D + txtM3D + txtMC3D + txtUNKOBJ + txtPIPE + txtDATA + txtIPT + txtIAM + txtMCFORM + txtCONSTS + ")" : "";

        /// <summary>
        /// The views for a joined query, where the resources are A.
        /// </summary>
        public string Viewsall1() => Viewsall().Replace("Views", "A.Views");

        /// <summary>
        /// A group of Standartsall or Viewsall as one condition, without the connector of its first
        /// fragment; an empty group gives none.
        /// </summary>
        static string Group(string group) => group.Length > 2 ? Regex.Replace(group, @"^\( (and|or) ", "(") : "";

        /// <summary>
        /// A filter field's condition: the column holds one of its values, split by '#'.
        /// </summary>
        void Filter(List<string> conditions, List<string> names, string name, string column, string text)
        {
            if (text == "" || column == "")
                return;
            var values = new List<string>();
            foreach (var value in text.Split('#'))
            {
                var parameter = "@p" + queryValues.Count;
                queryValues[parameter] = $"%{value}%";
                values.Add($"\"{column.Replace("\"", "\"\"")}\" like {parameter}");
            }
            conditions.Add("(" + string.Join(" or ", values) + ")");
            names.Add(name);
        }

        /// <summary>
        /// A flag's condition: its combo's first choice asks for 1, the second for 0.
        /// </summary>
        static void Flag(List<string> conditions, List<string> names, string column, ComboBox cmb)
        {
            if (cmb.SelectedIndex < 1)
                return;
            conditions.Add($"{column} = {2 - cmb.SelectedIndex}");
            names.Add(cmb.SelectedIndex == 1 ? column : "-" + column);
        }

        static IEnumerable<ComboBox> Chosen(RadioButton radio, Panel panel) =>
            radio.Checked ? panel.Controls.OfType<ComboBox>().Where(cmb => cmb.Text != "") : Enumerable.Empty<ComboBox>();

        static string FilterName(ComboBox cmb) => (cmb.Text == "нет" ? "-" : "") + cmb.Name.Substring(3);

        /// <summary>
        /// Writes the script of one base for the run's filter to "&lt;path&gt;.cmd", or
        /// "&lt;file&gt;.cmd" when path is empty: base 2 when name is its name, else base 1. Gives
        /// the script's path without its extension.
        /// </summary>
        string FormQuery(string path, string name, int count, string file)
        {
            var source = name == Path.GetFileNameWithoutExtension(basefilename1) ? basefilename1 : basefilename;
            var template = File.ReadAllText(SqlPath + SqlText).Replace("$Query", $"SELECT * FROM R WHERE {summQuery}");
            return WriteScript(path != "" ? path : file, source, "", template, count);
        }

        /// <summary>
        /// Writes the script of both bases (base 2 attached as B) for the run's filter to
        /// "&lt;path&gt;.cmd", from the template sql\sql_unionSQLQuery.txt.
        /// </summary>
        string UnionQuery(string path, int count, string name, string name1)
        {
            fUnionContent = File.ReadAllText(SqlUnionPath + SqlText);
            var template = fUnionContent.Replace("$Query", $"SELECT * FROM R WHERE {summQuery}").Replace("$Union", $"SELECT * FROM B.R WHERE {summQuery}");
            return WriteScript(path, basefilename, basefilename1, template, count);
        }

        /// <summary>
        /// Runs a script template on a base: $Query is the filter's query, $Script the command of a
        /// resource, which copies its file to the output folder. The resources found are counted in
        /// count1 and added to count in countAll; their commands are written to "&lt;path&gt;.cmd"
        /// in code page 1251.
        /// </summary>
        string WriteScript(string path, string source, string union, string template, int count)
        {
            Constr = $"Version = 3; Data Source={source}";
            using var connection = new SQLiteConnection(Constr);
            using var command = new SQLiteCommand(connection);
            connection.Open();
            if (union != "")
            {
                command.CommandText = "attach database @union as B";
                command.Parameters.AddWithValue("@union", union);
                command.ExecuteNonQuery();
                command.Parameters.Clear();
            }
            foreach (var value in queryValues)
                command.Parameters.AddWithValue(value.Key, value.Value);
            command.CommandText = $"select count(distinct Raw_Tex_ID) from ({template.Replace("$Script", "")})";
            count1 = Convert.ToInt32(command.ExecuteScalar());
            countAll = count + count1;
            command.CommandText = template.Replace("$Script", ", 'copy \"' || File || '\" \"' || @Copy || '\"'");
            command.Parameters.AddWithValue("@Copy", txtFolder.Text);
            var lines = new List<string>();
            using (var reader = command.ExecuteReader())
                while (reader.Read())
                    lines.Add(reader.GetString(1));
            File.WriteAllLines($"{path}.cmd", lines, Encoding.GetEncoding(1251));
            return path;
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            ClearValues();
            // the groups of the tests are the folders in ini (btnCreateGroup makes them)
            if (Directory.Exists("ini"))
                cmbGroups.Items.AddRange(Directory.GetDirectories("ini"));
        }

        private void cmbOutput_SelectedIndexChanged(object sender, EventArgs e)
        {
            Output = cmbOutput.Text;
        }

        /// <summary>
        /// Resets both the controls and the cached fields. The Standarts and View radios are checked,
        /// or keep the states given ("Запустить выбранные тесты" gives their current ones). The combos are
        /// then reset explicitly, because those handlers clear them only when the radio is turned
        /// off.
        /// </summary>
        private void ClearValues(bool view = true, bool viewOr = true, bool standarts = true, bool standartsOr = true)
        {
            string empty = "";
            bool valfalse = false;

            txtBase.Text = empty;
            txtUnion.Text = empty;
            txtFolder.Text = empty;
            txtFile.Text = empty;
            // Output gets index 1 rather than 0, and Lang gets index 2 below. Both depend on the
            // order of the items in those combos.
            cmbOutput.SelectedIndex = 1;
            txtName.Text = empty;
            txtNameOr.Text = empty;
            txtComment.Text = empty;
            txtCommentOr.Text = empty;
            txtClass.Text = empty;
            txtClassOr.Text = empty;
            txtSpec.Text = empty;
            txtSpecOr.Text = empty;
            txtScript.Text = empty;
            txtScriptOr.Text = empty;
            txtResource.Text = empty;
            txtResourceOr.Text = empty;
            txtFormResource.Text = empty;
            txtFormResourceOr.Text = empty;
            richSQL.Clear();
            cmbOnly3d.SelectedIndex = 0;
            cmbEmbed.SelectedIndex = 0;
            cmbView3d.SelectedIndex = 0;
            cmbLang.SelectedIndex = 2;
            rbtnALL.Checked = valfalse;
            rbtnALLOr.Checked = valfalse;
            rbtn3DMODELS.Checked = valfalse;
            rbtn3DMODELSOr.Checked = valfalse;
            rbtnStandarts.Checked = standarts;
            rbtnStandartsOr.Checked = standartsOr;
            rbtnView.Checked = view;
            rbtnViewOr.Checked = viewOr;
            clearStandarts();
            clearStandartsOr();
            clearViews();
            clearViewsOr();

            basefilename = empty;
            basefilename1 = empty;
            Base = empty;
            Union = empty;
            Folder = empty;
            File1 = empty;
            Output = empty;
            NameObj = empty;
            NameObjOr = empty;
            CommentObj = empty;
            CommentObjOr = empty;
            ClassObj = empty;
            ClassObjOr = empty;
            SpecObj = empty;
            SpecObjOr = empty;
            Resource = empty;
            ResourceOr = empty;
            FormResource=empty;
            FormResourceOr=empty;
            Script = empty;
            ScriptOr = empty;
            Standart = empty;
            StandartOr = empty;
            View = empty;
            ViewOr = empty;
            View3d = empty;
            Embed = empty;
            Only3D = empty;
            Lang = empty;
            Sql = empty;
        }
        private void clearViews()
        {
            cmbMC2D.SelectedIndex = 0;
            cmbM3D.SelectedIndex = 0;
            cmbMC3D.SelectedIndex = 0;
            cmbMCFORM.SelectedIndex = 0;
            cmbPIPE.SelectedIndex = 0;
            cmbUNKOBJ.SelectedIndex = 0;
            cmbIPT.SelectedIndex = 0;
            cmbIAM.SelectedIndex = 0;
            cmbGC2D.SelectedIndex = 0;
            cmbDATA.SelectedIndex = 0;
            cmbCONSTS.SelectedIndex = 0;
        }
        private void clearViewsOr()
        {
            cmbMC2DOR.SelectedIndex = 0;
            cmbM3DOR.SelectedIndex = 0;
            cmbMC3DOR.SelectedIndex = 0;
            cmbMCFORMOR.SelectedIndex = 0;
            cmbPIPEOR.SelectedIndex = 0;
            cmbUNKOBJOR.SelectedIndex = 0;
            cmbIPTOR.SelectedIndex = 0;
            cmbIAMOR.SelectedIndex = 0;
            cmbGC2DOR.SelectedIndex = 0;
            cmbDATAOR.SelectedIndex = 0;
            cmbCONSTSOR.SelectedIndex = 0;
        }
        private void clearStandarts()
        {
            cmbNF.SelectedIndex = 0;
            cmbPN.SelectedIndex = 0;
            cmbSPDS.SelectedIndex = 0;
            cmbJUS.SelectedIndex = 0;
            cmbISO_ARCH.SelectedIndex = 0;
            cmbISO.SelectedIndex = 0;
            cmbIS.SelectedIndex = 0;
            cmbGOST.SelectedIndex = 0;
            cmbGB.SelectedIndex = 0;
            cmbDIN.SelectedIndex = 0;
            cmbCUSTOM.SelectedIndex = 0;
            cmbCSN.SelectedIndex = 0;
            cmbANSI.SelectedIndex = 0;
             
        }
        private void clearStandartsOr()
        {
            cmbNFOR.SelectedIndex = 0;
            cmbPNOR.SelectedIndex = 0;
            cmbSPDSOR.SelectedIndex = 0;
            cmbJUSOR.SelectedIndex = 0;
            cmbISO_ARCHOR.SelectedIndex = 0;
            cmbISOOR.SelectedIndex = 0;
            cmbISOR.SelectedIndex = 0;
            cmbGOSTOR.SelectedIndex = 0;
            cmbGBOR.SelectedIndex = 0;
            cmbDINOR.SelectedIndex = 0;
            cmbCUSTOMOR.SelectedIndex = 0;
            cmbCSNOR.SelectedIndex = 0;
            cmbANSIOR.SelectedIndex = 0;
        }
    }
}
