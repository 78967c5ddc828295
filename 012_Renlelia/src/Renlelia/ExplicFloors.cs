/*
 * Builds a floor-finish table from a set of rooms. SetObjects fills setRooms. On OK, button1_Click
 * calls onStart, which reads each room's properties and its flooring-layer XML and merges rooms
 * with identical flooring into RowOfFloor entries in propsObjs, ordered by CompareStrDigit. It
 * then loads a template table and finds its named marker cells. writeGroupTable fills rows cloned
 * from the template row, either as one list or, when checkBox2 is set, once per room group from
 * grouperByTypeRooms. GetTable then returns the built table, or null after a failure or when no
 * entry was produced.
 */
using System;
using Pelvira.WinForms;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Symbols.Tables;
using Pelvira.Architecture;
using Pelvira.Architecture.Controls;
using System.Xml;
using Pelvira.AplicationServices;
using Renlelia.Properties;
using System.ComponentModel;
using Pelvira.Runtime;
using Renlelia.GUI.Controls;

namespace Renlelia
{
    public partial class ExplicFloors : Form
    {
        /// <summary>
        /// One output entry: a flooring composition shared by one or more rooms. headerValues and
        /// headerNames are parallel lists of the rooms' numbers and descriptions and must stay
        /// aligned. layers, layerValues and layerUnits are parallel per layer, in XML order. area
        /// is the sum of all merged rooms' areas. typeRooms and character come from the room that
        /// created the entry.
        /// </summary>
        private class RowOfFloor : IDisposable
        {
            public ObjectCharacter character;
            
            public List<string> headerValues = new List<string>();
            public List<string> headerNames = new List<string>();

            public List<string> layers = new List<string>();
            public List<string> layerValues = new List<string>();
            public List<string> layerUnits = new List<string>();

            public double area;
            
            public string typeRooms;           

            public void Dispose() { }

            ~RowOfFloor() { }
        }

        /// <summary>
        /// Resource manager used by McInitializeComponent. It looks resources up in the application
        /// culture from McContext.GetCulture() first. If that throws, it repeats the lookup through
        /// the base overload without a culture, which uses the current UI culture.
        /// </summary>
        class McCompResMan : ComponentResourceManager
        {
            private System.Globalization.CultureInfo Culture
            {
                get
                {
                    return McContext.GetCulture();
                }
            }

            public McCompResMan(Type t)
                : base(t)
            {
            }

            public override object GetObject(string name)
            {
                try
                {
                    return base.GetObject(name, Culture);
                }
                catch { }
                return base.GetObject(name);
            }

            public System.IO.UnmanagedMemoryStream GetStream(string name)
            {
                try
                {
                    return base.GetStream(name, Culture);
                }
                catch { }
                return base.GetStream(name);
            }

            public override string GetString(string name)
            {
                try
                {
                    return base.GetString(name, Culture);
                }
                catch { }
                return base.GetString(name);
            }

            /// <summary>
            /// The culture argument is ignored. The application culture is tried first, then the
            /// invariant culture, and a failure of both is swallowed, so the control keeps its
            /// constructor defaults instead of stopping form construction.
            /// </summary>
            public override void ApplyResources(object value, string objectName, System.Globalization.CultureInfo culture)
            {
                try
                {
                    base.ApplyResources(value, objectName, Culture);
                }
                catch
                {
                    try
                    {
                        base.ApplyResources(value, objectName, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Entries built by onStart, kept ordered by each entry's first room number; onStart only
        /// adds to this list.
        /// </summary>
        private List<RowOfFloor> propsObjs = new List<RowOfFloor>();
        /// <summary>
        /// Result handed out by GetTable; stays null until a table is built, and is set back to
        /// null on failure or when there are no entries.
        /// </summary>
        private McTable generalTable;
        private int countValuesAfterPoint = 2;
        private RealModify mod;
        /// <summary>
        /// Rooms supplied through SetObjects; onStart reads them, so SetObjects must run before OK
        /// is pressed.
        /// </summary>
        List<McRoom> setRooms = new List<McRoom>();

        /// <summary>
        /// Indices of the template's marker cells, resolved in button1_Click before writeGroupTable
        /// uses them; -1 means not resolved.
        /// </summary>
        int headerNameOrNumberColumnIndex = -1;
        int headerNameOrNumberRowIndex = -1;
        int rowNameOrNumberTypeColumnIndex = -1;
        int rowNameOrNumberTypeRowIndex = -1;
        int rowDrawingColumnIndex = -1;
        int rowElementsFloorColumnIndex = -1;
        int rowThicknessColumnIndex = -1;
        int rowUnitsColumnIndex = -1;
        int rowSquareColumnIndex = -1;
        /// <summary>
        /// Mirrors checkBox1 and is updated by checkBoxCheckedChanged; it selects room descriptions
        /// instead of numbers for the header column.
        /// </summary>
        bool byNamesRooms;

        /// <summary>
        /// Builds the controls through McInitializeComponent, so text and layout come from
        /// McCompResMan in the application culture. The toolbar uses the shared common image list,
        /// which the Dispose override in the designer part detaches again.
        /// </summary>
        public ExplicFloors()
        {
            McInitializeComponent();

            ImageList images = McContext.CommonImageList;
            toolStrip1.ImageList = images;
            toolStrip1.Renderer = new ToolStripSystemRendererWithoutLine();
            Help.ImageIndex = 0;
            Options.ImageIndex = 72;

            Icon = McContext.MainIcon;

            string path = McContext.GetDataPath(McContext.DataPathType.Database);
            mod = new RealModify(path + @"\RoomFloorsExpl", this);

        }

        /// <summary>
        /// Turns setRooms into propsObjs. Each room either starts a new entry at its sorted place
        /// or joins an entry with identical flooring. When the room's number sorts before that
        /// entry's first number, the entry is moved forward. Rooms without a property source are
        /// skipped. Returns false as soon as any room throws, leaving propsObjs partly filled.
        /// </summary>
        bool onStart()
        {
            foreach (var obj in setRooms)
            {
                try
                {
                    McPropertySource charact = obj.DbEntity;
                    if (charact == null) { continue; }
                    ObjectCharacter objCharact = new ObjectCharacter();
                    objCharact.prs = charact.GetProperties(McProperties.PropertyType.All);
                    objCharact.IDObj = obj.ID;

                    List<string> lstLayers = new List<string>();
                    List<string> lstValues = new List<string>();
                    List<string> lstUnits = new List<string>();

                    XmlDocument doc = new XmlDocument();
                    // With no resolver, DTDs or entities referenced by the property text are never
                    // fetched while parsing.
                    doc.XmlResolver = null;
                    doc.LoadXml((string)objCharact.prs["mc_flooring"]);
                    XmlNode root = doc.SelectSingleNode("root/flooring");
                    if (root != null)
                    {
                        XmlNodeList nodeLst = root.SelectNodes("layer");
                        if (nodeLst != null && nodeLst.Count != 0)
                        {
                            foreach (XmlElement elem in nodeLst)
                            {
                                XmlNodeList nodeProps = elem.SelectNodes("prop");
                                if (nodeProps != null && nodeProps.Count != 0)
                                {
                                    string cont = "";
                                    string thick = "";
                                    string unit = "";
                                    foreach (XmlElement prop in nodeProps)
                                    {
                                        // Only props named cont, thick and unit are read; a
                                        // missing one leaves an empty string, and a repeated one
                                        // keeps the last value.
                                        if (prop.GetAttribute("name") == "cont") { cont = prop.InnerText; }
                                        else if (prop.GetAttribute("name") == "thick") { thick = prop.InnerText; }
                                        else if (prop.GetAttribute("name") == "unit") { unit = prop.InnerText; }
                                    }
                                    // Convert.ToString(0) is "0", so only a thickness spelled
                                    // exactly "0" drops the layer; "0.0" is kept.
                                    if (thick != System.Convert.ToString(0))
                                    {
                                        lstLayers.Add(cont);
                                        lstValues.Add(thick);
                                        lstUnits.Add(unit);
                                    }
                                }
                            }
                        }
                    }
                    // The first room always opens an entry without a search, since there is
                    // nothing to compare it against.
                    if (propsObjs.Count == 0)
                    {
                        RowOfFloor newObjectProp = new RowOfFloor();
                        newObjectProp.headerValues.Add((string)objCharact.prs["number"]);
                        newObjectProp.headerNames.Add((string)objCharact.prs["description"]);
                        newObjectProp.character = objCharact;
                        newObjectProp.area = (double)objCharact.prs["mc_area"];
                        newObjectProp.layers = lstLayers;
                        newObjectProp.layerValues = lstValues;
                        newObjectProp.layerUnits = lstUnits;
                        newObjectProp.typeRooms = (string)objCharact.prs["group"];

                        propsObjs.Add(newObjectProp); continue;
                    }

                    // Sorted position for this room: the first entry whose leading number compares
                    // as 1 (comes after) against the room's normalized number, or -1 when the room
                    // belongs at the end.
                    int indexObjNumber = propsObjs.FindIndex((RowOfFloor elem) =>
                    { return Util.CompareStrDigit(elem.headerValues[0], Util.ObjectToString(Util.ToDoubleEx((string)objCharact.prs["number"]))) == 1; });

                    // An entry matches only when all of these agree: flooring type, label and
                    // drawing name; the room group, when grouping by group is on; and the layer
                    // lists, element by element in name, thickness and unit.
                    int indexObjEqualChar = propsObjs.FindIndex((elem) =>
                    {
                        string typeElem = (string)elem.character.prs["mc_flooring_type"];
                        string typeThis = (string)objCharact.prs["mc_flooring_type"];
                        if (typeElem == typeThis &&
                            (string)elem.character.prs["label_flooring"] == (string)objCharact.prs["label_flooring"] &&
                            string.Compare((string)elem.character.prs["mc_flooring_emf"], (string)objCharact.prs["mc_flooring_emf"]) == 0
                            )
                        {
                            if (checkBox2.Checked && string.Compare(elem.typeRooms, (string)objCharact.prs["group"]) != 0) { return false; }
                            if (lstLayers.Count != elem.layers.Count) { return false; }
                            for (int i = 0; i < lstLayers.Count; ++i)
                            {
                                if (lstLayers[i] != elem.layers[i]) { return false; }
                                if (lstValues[i] != elem.layerValues[i]) { return false; }
                                if (lstUnits[i] != elem.layerUnits[i]) { return false; }
                            }
                            return true;
                        }
                        return false;
                    });

                    // No match, so a new entry is inserted before indexObjNumber, which keeps the
                    // list ordered by leading number.
                    if (indexObjEqualChar == -1)
                    {
                        RowOfFloor newObjectProp = new RowOfFloor();
                        newObjectProp.headerValues.Add(Util.ObjectToString(Util.ToDoubleEx((string)objCharact.prs["number"])));
                        newObjectProp.headerNames.Add((string)objCharact.prs["description"]);
                        newObjectProp.character = objCharact;
                        newObjectProp.area = (double)objCharact.prs["mc_area"];
                        newObjectProp.layers = lstLayers;
                        newObjectProp.layerValues = lstValues;
                        newObjectProp.layerUnits = lstUnits;
                        newObjectProp.typeRooms = (string)objCharact.prs["group"];

                        if (indexObjNumber == -1) { propsObjs.Add(newObjectProp); } //добавить в конец
                        else { propsObjs.Insert(indexObjNumber, newObjectProp); } // добавить перед элементом, перед которым новый должен вставιться
                        continue;
                    }
                    // The matching entry already sits before the room's sorted position, so it
                    // keeps its place; the room is appended to it and its area added. The bubble
                    // sort below restores the order inside the entry.
                    if (indexObjNumber == -1 || indexObjNumber > indexObjEqualChar)
                    {
                        propsObjs[indexObjEqualChar].headerValues.Add(Util.ObjectToString(Util.ToDoubleEx((string)objCharact.prs["number"])));
                        propsObjs[indexObjEqualChar].headerNames.Add((string)objCharact.prs["description"]);
                        propsObjs[indexObjEqualChar].area += (double)objCharact.prs["mc_area"];
                        continue;
                    }
                    else
                    {
                        // The room sorts before the match, so the entry is removed and reinserted
                        // at indexObjNumber with the room first. indexObjNumber is at most
                        // indexObjEqualChar, so RemoveAt does not shift it. Example: leading
                        // numbers 1, 5, 9, and room 3 matches the entry led by 9. If 5 compares
                        // after 3, indexObjNumber is 1 and indexObjEqualChar is 2, so the order
                        // becomes 1, 3/9, 5.
                        RowOfFloor newRow = propsObjs[indexObjEqualChar];
                        propsObjs.RemoveAt(indexObjEqualChar);
                        newRow.headerValues.Insert(0, Util.ObjectToString(Util.ToDoubleEx((string)objCharact.prs["number"])));
                        newRow.headerNames.Insert(0, (string)objCharact.prs["description"]);
                        newRow.area += (double)objCharact.prs["mc_area"];
                        propsObjs.Insert(indexObjNumber, newRow);
                        continue;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            // Bubble-sorts each entry's room numbers and swaps the descriptions in step, so every
            // name stays with its number. Entries with zero or one room skip all passes because i
            // is not above 0.
            foreach (RowOfFloor o in propsObjs)
            {
                for (int i = o.headerValues.Count - 1, j = 0; j < i; ++j) // Сортировка "пузырьком"
                {
                    for (int kk = i - j, k = 0; k < kk; ++k)
                    {
                        if (Util.CompareStrDigit(o.headerValues[k], o.headerValues[k + 1]) == 1)
                        {
                            string temp = o.headerValues[k]; o.headerValues[k] = o.headerValues[k + 1]; o.headerValues[k + 1] = temp;
                            temp = o.headerNames[k]; o.headerNames[k] = o.headerNames[k + 1]; o.headerNames[k + 1] = temp;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Resolves the ids into rooms and stores the non-null ones. Returns false for a null or
        /// empty array, when no room is found, or when every found room is null. Repeated calls add
        /// to the same list.
        /// </summary>
        public bool SetObjects(McObjectId[] externalObjs)
        {
            if (externalObjs == null || externalObjs.Length == 0)
            {
                return false;
            }

            List<McRoom> rooms = RegisterForm.GetRoomsFromIDObjs(new List<McObjectId>(externalObjs));

            if (rooms == null || rooms.Count == 0)
            {
                return false;
            }

            foreach (McRoom room in rooms)
            {
                if (room != null)
                {
                    setRooms.Add(room);
                }
            }

            return setRooms.Count != 0;
        }

        /// <summary>
        /// Returns the table from the last OK click, or null when building failed or produced no
        /// entries.
        /// </summary>
        public McTable GetTable()
        {
            return generalTable;
        }

        /// <summary>
        /// Runs on OK before the dialog closes. It builds propsObjs, loads the template, resolves
        /// its markers, appends a working copy of the template row, fills rows, then deletes the
        /// template row. Any exception, including the "bad template" and "bad room data" ones
        /// thrown here, leaves generalTable null. The catch then overrides the OK result with
        /// Cancel and closes the dialog.
        /// </summary>
        void button1_Click(object sender, EventArgs e)
        {
            try
            {
                {
                    if (!onStart()) { throw new Exception("bad room data"); }
                    countValuesAfterPoint = McParamManager.GetInt32Param(19630);
                    if (propsObjs == null || propsObjs.Count == 0)
                    {
                        generalTable = null; return;
                    }
                    McTable gT = new McTable();
                    {
                        // Parameter 20674 holds the template id; when it is not a long, no
                        // template is loaded into gT.
                        object templt = McParamManager.GetParam(20674);
                        if (templt is long && !gT.LoadFromBase((long)templt)) { throw new Exception("bad template"); }
                    }
                    generalTable = gT;

                    // findNamedElement is called with true for a marker's column and with false
                    // for its row, matching how the results index generalTable[row, column]. Each
                    // column marker writeGroupTable uses must exist, or "bad template" is thrown.
                    headerNameOrNumberColumnIndex = RegisterForm.findNamedElement("$HeaderNameOrNumber", generalTable, true);
                    if (headerNameOrNumberColumnIndex == -1) { throw new Exception("bad template"); }
                    // checkBox2 takes priority over checkBox1; with neither checked, the header
                    // says numbers.
                    string txtH = checkBox2.Checked ? Resources.TypesOfRooms : checkBox1.Checked ? Resources.NamesOfRooms : Resources.NumbersOfRooms;
                    headerNameOrNumberRowIndex = RegisterForm.findNamedElement("$HeaderNameOrNumber", generalTable, false);
                    if (headerNameOrNumberRowIndex != -1)
                    {
                        generalTable[headerNameOrNumberRowIndex, headerNameOrNumberColumnIndex].Value = txtH;
                    }
                    headerNameOrNumberRowIndex = RegisterForm.findNamedElement("$HeaderNameOrNumber", generalTable, false);
                    if (headerNameOrNumberRowIndex != -1)
                    {
                        generalTable[headerNameOrNumberRowIndex, headerNameOrNumberColumnIndex].Value = txtH;
                    }

                    // The row holding $RowNameOrNumberType is the template row that every output
                    // row is cloned from.
                    rowNameOrNumberTypeColumnIndex = RegisterForm.findNamedElement("$RowNameOrNumberType", generalTable, true);
                    if (rowNameOrNumberTypeColumnIndex == -1) { throw new Exception("bad template"); }
                    rowNameOrNumberTypeRowIndex = RegisterForm.findNamedElement("$RowNameOrNumberType", generalTable, false);
                    if (rowNameOrNumberTypeRowIndex == -1) { throw new Exception("bad template"); }

                    rowDrawingColumnIndex = RegisterForm.findNamedElement("$RowDrawing", generalTable, true);
                    if (rowDrawingColumnIndex == -1) { throw new Exception("bad template"); }
                    rowElementsFloorColumnIndex = RegisterForm.findNamedElement("$RowElementsFloor", generalTable, true);
                    if (rowElementsFloorColumnIndex == -1) { throw new Exception("bad template"); }
                    rowThicknessColumnIndex = RegisterForm.findNamedElement("$RowThickness", generalTable, true);
                    if (rowThicknessColumnIndex == -1) { throw new Exception("bad template"); }
                    rowUnitsColumnIndex = RegisterForm.findNamedElement("$RowUnits", generalTable, true);
                    if (rowUnitsColumnIndex == -1) { throw new Exception("bad template"); }
                    rowSquareColumnIndex = RegisterForm.findNamedElement("$RowSquare", generalTable, true);
                    if (rowSquareColumnIndex == -1) { throw new Exception("bad template"); }
                    // Appends a copy of the template row at the end of the table; it becomes the
                    // first written row, at index Rows.Count - 1.
                    generalTable.Rows.CopyRange(rowNameOrNumberTypeRowIndex, generalTable.Rows.Count, 1, false);

                    Rectangle temp = new Rectangle();
                    int beginNewGroup = generalTable.Rows.Count - 1;
                    // Each room group is written in turn, with its header cells merged over the
                    // group's rows and filled with the group name. A fresh template copy is
                    // appended before the next group. The merge height counts the rows after the
                    // first: rows 5 to 8 give endGroup 9 and height 9 - 5 - 1 = 3.
                    if (checkBox2.Checked)
                    {
                        var group = grouperByTypeRooms(propsObjs);
                        for (int i = 0; i < group.Count; )
                        {
                            var rows = group[i];
                            if (rows == null || rows.Count == 0) { continue; }
                            int endGroup = writeGroupTable(rows, beginNewGroup);
                            temp = new Rectangle(headerNameOrNumberColumnIndex, beginNewGroup, 0, endGroup - beginNewGroup - 1);
                            generalTable.Merge(temp);
                            generalTable[beginNewGroup, headerNameOrNumberColumnIndex].Value = rows[0].typeRooms;
                            beginNewGroup = endGroup;
                            if (++i != group.Count)
                            {
                                generalTable.Rows.CopyRange(rowNameOrNumberTypeRowIndex, generalTable.Rows.Count, 1, false);
                            }
                        }
                    }
                    else { writeGroupTable(propsObjs, beginNewGroup); }

                    // Deleted only now because every new row was cloned from it. It lies above all
                    // written rows, so they shift up by one, and no stored index is used after
                    // this.
                    generalTable.Rows.Delete(rowNameOrNumberTypeRowIndex);
                }
            }
            catch (Exception ex)
            {
                // The message tells a template problem apart from any other failure, including bad
                // room data.
                McNotificator.CreateMessage(ex.Message == "bad template" ? Resources.ErrorReportCreated1 : Resources.ErrorReportCreated2,
                    NotificationEnumMgd.Exclamation);
                generalTable = null; DialogResult = System.Windows.Forms.DialogResult.Cancel; Close();
            }
        }

        /// <summary>
        /// Writes the entries of group starting at beginRow and returns the row after the last one
        /// written, which the caller uses for merging and as the next start. New rows are template
        /// copies appended at the table's end: one per layer, and at least one per entry. group
        /// must not be empty, because group[0] is read before any check.
        /// </summary>
        int writeGroupTable(List<RowOfFloor> group, int beginRow)
        {
            for (int j = 0; ; )
            {
                RowOfFloor row = group[j];

                int lhi = row.layers.Count;
                if (lhi != 0)
                {
                    // Each layer gets its own row, numbered from 1, e.g. "2. name". A new template
                    // copy is appended between layers but not after the last one.
                    for (int jj = 0; ; )
                    {
                        generalTable[beginRow + jj, rowElementsFloorColumnIndex].Value = ((jj + 1).ToString() + ". " + row.layers[jj]);
                        generalTable[beginRow + jj, rowThicknessColumnIndex].Value = row.layerValues[jj];
                        generalTable[beginRow + jj, rowUnitsColumnIndex].Value = row.layerUnits[jj];

                        if (++jj == lhi) { break; }
                        generalTable.Rows.CopyRange(rowNameOrNumberTypeRowIndex, generalTable.Rows.Count, 1, false); // создать новую строку элементов
                    }

                    // An entry with lhi layers spans lhi rows, so its header, label, drawing and
                    // area cells are merged across them; 3 layers give height 2.
                    Rectangle temp = new Rectangle(headerNameOrNumberColumnIndex, beginRow, 0, lhi - 1);
                    generalTable.Merge(temp);

                    temp = new Rectangle(rowNameOrNumberTypeColumnIndex, beginRow, 0, lhi - 1);
                    generalTable.Merge(temp);

                    temp = new Rectangle(rowDrawingColumnIndex, beginRow, 0, lhi - 1);
                    generalTable.Merge(temp);

                    temp = new Rectangle(rowSquareColumnIndex, beginRow, 0, lhi - 1);
                    generalTable.Merge(temp);
                }

                string firstStr = "";
                bool isFirst = true;
                // These branches read propsObjs[j] rather than group[j]. The two line up only
                // because the branches run while checkBox2 is clear, when group is propsObjs
                // itself. checkBoxCheckedChanged keeps byNamesRooms false while checkBox2 is
                // checked. Values are joined as "101, 102".
                if (byNamesRooms)
                {
                    propsObjs[j].headerNames.ForEach((elem) => { if (isFirst) { firstStr += elem; isFirst = false; } else { firstStr += ", " + elem; } });
                }
                else if (!checkBox2.Checked)
                {
                    propsObjs[j].headerValues.ForEach((elem) => { if (isFirst) { firstStr += elem; isFirst = false; } else { firstStr += ", " + elem; } });
                }
                if (!checkBox2.Checked)
                {
                    generalTable[beginRow, headerNameOrNumberColumnIndex].Value = firstStr;
                }
                generalTable[beginRow, rowNameOrNumberTypeColumnIndex].Value = (string)row.character.prs["label_flooring"];
                generalTable[beginRow, rowDrawingColumnIndex].EmbedBlock((string)row.character.prs["mc_flooring_emf"], McContext.GetDataPath(McContext.DataPathType.EMF));
                // Summed room area rounded to two decimals, e.g. 7.3 + 4.118 = 11.418 shows as
                // 11.42.
                generalTable[beginRow, rowSquareColumnIndex].Value = Util.ObjectToString(Math.Round(row.area, 2));
                // An entry without layers still takes one row.
                if (lhi == 0) { ++beginRow; }
                else { beginRow += lhi; }

                // A template copy for the next entry is appended only when another entry follows,
                // so no blank row is left at the end.
                if (++j == group.Count) { break; }
                generalTable.Rows.CopyRange(rowNameOrNumberTypeRowIndex, generalTable.Rows.Count, 1, false);
            }
            return beginRow;
        }

        /// <summary>
        /// Opens this dialog's help topic; WndProc also calls it on WM_HELP.
        /// </summary>
        void Help_Click(object sender, EventArgs e)
        {
            McContext.CallHelp("MCS_HELP_SPDS_FLOOREXPLIC_DLG", this.Handle);
        }

        void Options_Click(object sender, EventArgs e)
        {
            McParamManager.CallOptions("18048", this);
        }

        /// <summary>
        /// Intercepts WM_HELP to show this dialog's help. Setting Result to 1 and returning skips
        /// the default handling.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const int WM_HELP = 0x53;
            if (m.Msg == WM_HELP)
            {
                Help_Click(null, null);
                m.Result = new IntPtr(1);
                return;
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Keeps the two boxes mutually exclusive while still allowing both to be clear. Unchecking
        /// the other box raises this handler again for that box, which then only refreshes
        /// byNamesRooms.
        /// </summary>
        private void checkBoxCheckedChanged(object sender, EventArgs e)
        {
            if (sender == checkBox1)
            {
                if (checkBox1.Checked) { checkBox2.Checked = false; }
            }
            else
            {
                if (checkBox2.Checked) { checkBox1.Checked = false; }
            }
            byNamesRooms = checkBox1.Checked;
        }

        /// <summary>
        /// Splits entries by typeRooms, keeping groups in order of first appearance and entries in
        /// their existing order, so the order from onStart carries over. Returns null for null or
        /// empty input; no returned group is empty. Each entry searches the groups linearly, so the
        /// cost grows with entries times groups.
        /// </summary>
        List<List<RowOfFloor>> grouperByTypeRooms(List<RowOfFloor> allRows)
        {
            if (allRows == null || allRows.Count == 0) { return null; }
            var listList = new List<List<RowOfFloor>>();
            for (int i = 0; i < allRows.Count; ++i)
            {
                int indexGroup = listList.FindIndex((rowsGr) => { return rowsGr != null && rowsGr.Count != 0 && rowsGr[0].typeRooms == allRows[i].typeRooms; });
                if (indexGroup == -1)
                {
                    var newList = new List<RowOfFloor>();
                    newList.Add(allRows[i]);
                    listList.Add(newList);
                }
                else
                {
                    listList[indexGroup].Add(allRows[i]);
                }
            }
            return listList;
        }
    }
}
