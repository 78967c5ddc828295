/*
 * Builds a room register table from a selection of rooms. SetObjects collects each room's
 * properties into propsObjs and its garniture XML into xDocs. The Shown handler then lists the
 * element types found there in checkedListBox1. button5_Click loads a template McTable, locates
 * its $-marker cells, gives each checked type a name/value column pair, and appends rows through
 * WriteGroup, StartGroup, WriteGroupByGroupSummary or WriteGroupByGroupUnion, depending on the
 * combo choices. These writers share generalTable, the marker indexes and currentPosition, so they
 * work only after button5_Click has set them. The caller reads the result through GetTable or
 * GetParameter.
 */
using System;
using Pelvira.WinForms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Pelvira.Symbols.Tables;
using Pelvira;
using Pelvira.DataServices;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;
using Pelvira.Text.RTF;
using Pelvira.Symbols;
using Renlelia.GUI.Controls;
using Pelvira.Architecture;
using Pelvira.Architecture.Controls;
using RTFNode = Pelvira.Text.RTF.Node;

namespace Renlelia
{
    /// <summary>
    /// Of the IMgdDialog members, only ShowForm, GetParameter, SetObjects, GetHandle and Clear do
    /// real work. The others return fixed values or do nothing, so state passed through them is
    /// ignored.
    /// </summary>
    public class RegisterForm : Form, IMgdDialog
    {
        /// <summary>
        /// Decimal places passed to Math.Round for every value cell. Each build replaces it with an
        /// integer parameter read at its start, so the initial 1 applies only if that read never
        /// happens.
        /// </summary>
        private int countValuesAfterPoint = 1;
        /// <summary>
        /// The combo handlers cast SelectedIndex straight to these enums, so member order must
        /// match the item order of comboBox1. none_floor ignores floors. column_union keeps the
        /// $HeaderFloor column and writes each floor name in a merged, rotated cell of column 0.
        /// header_floor deletes that column and writes the floor name into a copied section row
        /// instead.
        /// </summary>
        public enum ChoiceByFloor
        {
            none_floor,
            column_union,
            header_floor
        };
        /// <summary>
        /// Matches the item order of comboBox3. none_group writes one row per room and lets
        /// SorterStrings repeat a type's columns. group writes one summed row per "group" value
        /// through WriteGroupByGroupSummary. union writes one row per room but merges each
        /// garniture-name column over the group through WriteGroupByGroupUnion.
        /// </summary>
        public enum ChoiceByGroup
        {
            none_group,
            group,
            union
        };
        /// <summary>
        /// Matches the item order of comboBox4. Chooses the room label written in the name column:
        /// description only, number followed by a space and the description, or number only.
        /// actComparerPrps uses the same choice as its sort key.
        /// </summary>
        public enum ChoiceByNumbers
        {
            none_number,
            number_and_value,
            only_number
        };
        /// <summary>
        /// These three fields and isGroupAppartment are read from MemoryForRegistrTable in the
        /// constructor. Every combo handler writes them back there, so the last choice is offered
        /// again the next time the dialog opens.
        /// </summary>
        private ChoiceByFloor byFloor;
        private ChoiceByGroup byGroup;
        private ChoiceByNumbers byNumbers;
        /// <summary>
        /// Holds one parsed document per room whose "mc_garniture" property is non-empty, in
        /// SetObjects order. Only RegisterForm_Shown reads it, to build the list of element types.
        /// </summary>
        private List<XmlDocument> xDocs = new List<XmlDocument>(); //список элементов окданных properties комнат
        /// <summary>
        /// Holds one entry per room accepted by SetObjects. prs holds the room's object properties
        /// and IDObj its id. Every grouping and writing path starts from this list. It is never
        /// cleared, so repeated SetObjects calls accumulate entries.
        /// </summary>
        private List<ObjectCharacter> propsObjs = new List<ObjectCharacter>();
        private RealModify mod;
        /// <summary>
        /// True when comboBox2 has any index other than 0. It adds an "appartment_type" grouping
        /// level and keeps the $Section template row until the end of the build.
        /// </summary>
        private bool isGroupAppartment;
        /// <summary>
        /// Progress position on the 0..1000 scale set up in button5_Click. Each write method adds
        /// its share of the budget after each room or group, and skips the step once the sum would
        /// reach 1000.
        /// </summary>
        private int currentPosition;
        private McsProgress progr;

        /// <summary>
        /// The marker indexes below stay -1 until button5_Click finds them in the template. A
        /// missing marker makes that method throw "bad template". Each index is searched after the
        /// column or row deletions that precede it, so it is valid for the table as it is at that
        /// moment.
        /// </summary>
        private int headerFloorIndexColumn = -1;
        private int headerNameOrNumberIndexColumn = -1;
        private int headerNameOrNumberIndexRow = -1;
        private int headerElementNameIndexColumn = -1;
        private int headerElementNameIndexRow = -1;
        private int headerPerimeterOrSquareIndexColumn = -1;
        private int sectionIndexRow = -1;
        private int rowFloorIndexRow = -1;
        private int rowElementFurnitureIndex = -1;
        private int rowNameOrNumberIndex = -1;
        /// <summary>
        /// Element types shown in checkedListBox1, built in RegisterForm_Shown from the default
        /// list filtered by the rooms' data plus any extra types found in the rooms.
        /// </summary>
        private List<string> namesGarnitures;
        /// <summary>
        /// Null until a build succeeds. It is set back to null when a build throws, so GetTable
        /// then returns null and GetParameter places nothing.
        /// </summary>
        private McTable generalTable;
        /// <summary>
        /// Every row holding the $HeaderNameOrNumber marker. The column_union path blanks the floor
        /// column in these rows at the end of the build.
        /// </summary>
        private int[] headerNameOrNumberIndexesRows;
        /// <summary>
        /// Every row holding the $HeaderElementName marker. Type names and unit labels go into
        /// these rows. The row just above each of them gets the merged caption and the name-column
        /// title.
        /// </summary>
        private int[] headerElementNameIndexesRows;

        // Constructor
        public RegisterForm()
        {
            byFloor = MemoryForRegistrTable.byFloor;
            byGroup = MemoryForRegistrTable.byGroup;
            byNumbers = MemoryForRegistrTable.byNumbers;
            isGroupAppartment = MemoryForRegistrTable.byApprrtment;
            Icon = McContext.MainIcon;
            // Uses McInitializeComponent, so the control texts are resolved in McContext's culture
            // rather than the thread culture.
            McInitializeComponent();
            comboBox1.SelectedIndex = (int)byFloor;
            comboBox3.SelectedIndex = (int)byGroup;
            comboBox2.SelectedIndex = isGroupAppartment ? 1 : 0;
            comboBox4.SelectedIndex = (int)byNumbers;
            // Settings data path with "\\RoomReg" appended, handed to RealModify together with
            // this form.
            string path = McContext.GetDataPath(McContext.DataPathType.Settings) + "\\RoomReg";
            mod = new RealModify(path, this);
        }
        #region IMgdDialog
        public bool ShowForm(IWin32Window parent)
        {
            // True only when the dialog closes with DialogResult.OK. Only a successful
            // button5_Click sets that result.
            return DialogResult.OK == this.ShowDialog(parent);
        }

        public bool SetParameter(string name, object val)
        {
            // Ignores both arguments and reports success.
            return true;
        }
        public object GetParameter(string name)
        {
            // The only parameter with an effect is "WIdTable". It places the built table with
            // Normal flags when a build has succeeded. The return value is null in every case.
            if (name == "WIdTable" && generalTable != null) {
                generalTable.PlaceObject(McEntity.PlaceFlags.Normal);
            }
            return null;
        }
        public IntPtr GetHandle()
        {
            return this.Handle;
        }
        public void SetUndoPoint(McUndoPoint UndoService)
        {

        }
        /// <summary>
        /// Disposes the form, so this instance cannot be shown again after Clear.
        /// </summary>
        public void Clear()
        {
            Dispose();
        }
        public bool OnEvent(int Event, object param1, object param2)
        {
            return false;
        }

        /// <summary>
        /// Resolves the selection to rooms, including rooms reached through annotations, and
        /// records each one in propsObjs and xDocs. It returns false when no room is found or when
        /// a room's garniture XML fails to parse. In that case the rooms already processed, and the
        /// failing room's propsObjs entry, stay recorded. Any other exception for a room is
        /// swallowed and the loop moves on to the next room.
        /// </summary>
        public bool SetObjects(List<McObjectId> objects)
        {
            List<McRoom> roomObjs = GetRoomsFromIDObjs(objects);
            if (roomObjs == null || roomObjs.Count == 0)
            {
                return false;
            }
            foreach (McRoom inObj in roomObjs) {
                try {
                    McPropertySource objProps = inObj.DbEntity;
                    // DbEntity is used as the property source. Anything that is null or not of
                    // kind McRoom is skipped without a trace.
                    if (objProps == null || !objProps.IsKindOf(typeof(McRoom)))
                    {
                        continue;
                    }

                    ObjectCharacter oneObject = new ObjectCharacter();

                    oneObject.prs = objProps.GetProperties(McProperties.PropertyType.Object);

                    oneObject.IDObj = inObj.ID;

                    // The entry is added before its XML is parsed, so a room whose XML fails still
                    // takes part in the table build.
                    propsObjs.Add(oneObject);

                    string rawGarnXml = (string)oneObject.prs["mc_garniture"];

                    try {
                        if (!string.IsNullOrEmpty(rawGarnXml)) {
                            XmlDocument xDoc = new XmlDocument();
                            // A null resolver stops LoadXml from fetching any external DTD or
                            // entity that the property string refers to.
                            xDoc.XmlResolver = null;
                            xDoc.LoadXml(rawGarnXml);
                            xDocs.Add(xDoc);
                        }
                    }
                    catch (Exception) {
                        // Returns straight out of the foreach, so rooms after the failing one are
                        // never examined.
                        return false;
                    }
                }
                catch (Exception) {}
            }
            return true;
        }

        public IMgdDialog createEntity(string typeEntity, List<object> objs)
        {
            return null;
        }
        #endregion
        #region Combo_event_listeners
        private void comboBox4_SelectedIndexChanged(object sender, EventArgs e)
        {
            byNumbers = (ChoiceByNumbers)comboBox4.SelectedIndex;
            MemoryForRegistrTable.byNumbers = byNumbers;
        }
        #endregion
        // Returns dictionary of Rooms, that can have points in the input list
        public static Dictionary<McObjectId, McRoom> GetRoomsDictFromIDObjs(List<McObjectId> objects)
        {
            Dictionary<McObjectId, McRoom> retDict = new Dictionary<McObjectId, McRoom>();
            List<McDbEntity> anns = new List<McDbEntity>();
            // Processing each object of the selection
            foreach (McObjectId obj in objects)
            {
                McObject aobj = obj.GetObject();
                if (aobj == null)
                {
                    continue;
                }
                // Object is a room
                McRoom room = aobj.Cast<McRoom>();
                if (room != null)
                {
                    if (!retDict.ContainsKey(obj))
                    {
                        retDict.Add(obj, room);
                    }
                }
                else
                {
                    // Object is an annotation?
                    McDbEntity ann = obj.GetObject().Cast<McDbEntity>();
                    if (ann != null)
                    {
                        anns.Add(ann);
                    }
                }
            }
            // With no annotation candidates the second pass has nothing to do, so the rooms found
            // directly are returned as they are.
            if (anns.Count == 0)
            {
                return retDict;
            }
            // Add roms with nameplates
            foreach (McDbEntity ann in anns)
            {
                if (ann.Cast<McAnnotation>() == null)
                {
                    continue;
                }
                List<McReferenceItem> refs = ann.ReferenceItems;
                if (refs == null || refs.Count == 0)
                {
                    continue;
                }
                foreach (McReferenceItem refitem in refs)
                {
                    McRoom room = refitem.Source.GetObject().Cast<McRoom>();
                    // The source id, not the annotation's id, is the key, so the same room is not
                    // added twice when several annotations point to it.
                    if (room != null && !retDict.ContainsKey(refitem.Source))
                    {
                        retDict.Add(refitem.Source, room);
                    }
                }
            }
            return retDict;
        }

        /// <summary>
        /// Returns the ids of the same rooms that GetRoomsDictFromIDObjs finds, with annotation
        /// references already replaced by their source rooms.
        /// </summary>
        public static List<McObjectId> GetOriginalRooms(List<McObjectId> objects)
        {
            Dictionary<McObjectId, McRoom> dict = GetRoomsDictFromIDObjs(objects);
            List<McObjectId> ret = new List<McObjectId>(dict.Count);
            foreach (McObjectId id in dict.Keys)
            {
                ret.Add(id);
            }
            return ret;
        }

        // Returns list of McRoom from input list of McObjectId params
        public static List<McRoom> GetRoomsFromIDObjs(List<McObjectId> objects)
        {
            Dictionary<McObjectId, McRoom> dict = GetRoomsDictFromIDObjs(objects);
            List<McRoom> ret = new List<McRoom>(dict.Count);
            foreach (McRoom room in dict.Values)
            {
                ret.Add(room);
            }
            return ret;
        }
        /// <summary>
        /// Fills checkedListBox1 with element types. A default type is kept only if some room has a
        /// non-aperture element of that type, and it keeps its order from the data file. Types that
        /// are not in the defaults are collected without duplicates, sorted by SorterInAlphStr and
        /// appended after the defaults. Every listed item starts checked. If there is no default
        /// list and no room types, the list stays empty.
        /// </summary>
        private void RegisterForm_Shown(object sender, EventArgs e)
        {
            ImageList icon = McContext.CommonImageList;
            toolStrip1.ImageList = icon;
            // The common image list is shared, and Dispose detaches it again before the form is
            // disposed.
            toolStrip1.Renderer = new ToolStripSystemRendererWithoutLine();

            Help.ImageIndex = 0;
            Options.ImageIndex = 72;
           
            namesGarnitures = getDefaultGarnitures();
            
            // Parallel to namesGarnitures. true means no room has shown that default type yet. The
            // flags drive the removal pass further down.
            List<bool> moreNamesGarnitures = new List<bool>();  //признак того, что все элементы из безазного списка

            if (namesGarnitures != null) {
                for (int i = 0; i < namesGarnitures.Count; i++) {
                    moreNamesGarnitures.Add(true);
                }
            }

            List<string> adduuNamesGarnitures = new List<string>();  //список новых типов элементов

            for (int i = 0; i < xDocs.Count; i++) {

                // Only root/garniture/element nodes are read. A document without that path adds
                // nothing.
                XmlNode currentXmlNode = xDocs[i].SelectSingleNode(@"root/garniture");

                if (currentXmlNode != null) {

                    XmlNodeList nodeList = currentXmlNode.SelectNodes("element");    // список всех дочерних элементов

                    if (nodeList != null) {

                        foreach (XmlNode el in nodeList) {

                            McXmlPropertySrc cProps = new McXmlPropertySrc();

                            cProps.init(el);

                            string currentType = (string)cProps.ObjectProperties["element_type"];

                            // Elements with no element_type, or with calculate_by equal to
                            // "aperture", do not get their own column, so they never appear in the
                            // list.
                            if (currentType != null && (string)cProps.ObjectProperties["calculate_by"] != "aperture") {
                                bool isDefNamesGarnit = false;

                                if (namesGarnitures != null) {
                                    for (int j = 0; j < namesGarnitures.Count; j++) {

                                        if (namesGarnitures[j] == currentType) {
                                            isDefNamesGarnit = true;
                                            // The matched default type is marked as seen, so it
                                            // survives the removal pass.
                                            moreNamesGarnitures[j] = false;
                                            break;
                                        }

                                    }
                                }

                                if (!isDefNamesGarnit) {  //если нет в списке

                                    int k = 0;

                                    // Appends the type to adduuNamesGarnitures only if it is not
                                    // there yet. Example: with the list [A, B], type B matches at
                                    // k=1 and is dropped. Type C reaches k=1, which equals
                                    // Count-1, and is appended.
                                    while (true) {

                                        if (adduuNamesGarnitures.Count == 0) {
                                            adduuNamesGarnitures.Add(currentType);
                                            break;
                                        }

                                        if (currentType == adduuNamesGarnitures[k]) {
                                            break;
                                        }

                                        if (k == adduuNamesGarnitures.Count - 1) {
                                            adduuNamesGarnitures.Add(currentType);
                                            break;
                                        }

                                        k++;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (adduuNamesGarnitures.Count > 0) {
                adduuNamesGarnitures = SorterInAlphStr(adduuNamesGarnitures);
            }

            if (namesGarnitures != null) {
                // Runs backwards so that RemoveAt does not shift the indexes still to be checked
                // against moreNamesGarnitures.
                for (int j = namesGarnitures.Count - 1; j >= 0; j--) {
                    if (moreNamesGarnitures[j]) {
                        namesGarnitures.RemoveAt(j);
                    }
                }
            }

            // If the filtered default list exists, it is kept even when all its entries were
            // removed, and the extra types are appended to it. Only when there is no default list
            // at all do the extra types alone form the list.
            if (namesGarnitures != null && adduuNamesGarnitures.Count > 0) { //если безазный список не пустой и массив прочитанных данных не пустой
                namesGarnitures.AddRange(adduuNamesGarnitures);
            }
            else {
                if (namesGarnitures == null) {
                    if (adduuNamesGarnitures.Count > 0) {
                        namesGarnitures = adduuNamesGarnitures;
                    }
                    else {
                        return;
                    }
                }
            }
            
            for (int i = 0; i < namesGarnitures.Count; i++) {
                checkedListBox1.Items.Add(namesGarnitures[i]);
                checkedListBox1.SetItemCheckState(checkedListBox1.Items.Count - 1, CheckState.Checked);
            }
        }
        //находит первое вхождение и возвращает индекс
        public static int findNamedElement(string namedElement, McTable table, bool isColumn)
        {
            try
            {

                int countNumRows = table.Rows.Count;

                if (countNumRows <= 0)
                {
                    return -1;
                }

                int countNumColumns = table.Columns.Count;

                if (countNumColumns <= 0)
                {
                    return -1;
                }

                for (int i = 0; i < countNumColumns; i++)
                {
                    for (int j = 0; j < countNumRows; j++)
                    {
                        if (table[j, i].Value == namedElement)
                        {
                            if (isColumn)
                            {
                                return i;
                            }
                            else
                            {
                                return j;
                            }
                        }

                    }
                }

                return -1;
            }
            catch (Exception) {
                return -1;
            }
        }
        //находит все вхождения и возвращает индексы
        public static int[] findAllNamedElements(string namedElement, McTable table, bool isColumn)
        {
            try
            {
                List<int> indexesRow = new List<int>(2);

                int countNumRows = table.Rows.Count;

                if (countNumRows <= 0)
                {
                    return null;
                }

                int countNumColumns = table.Columns.Count;

                if (countNumColumns <= 0)
                {
                    return null;
                }

                for (int i = 0; i < countNumColumns; i++)
                {
                    for (int j = 0; j < countNumRows; j++)
                    {
                        if (table[j, i].Value == namedElement)
                        {
                            if (isColumn)
                            {
                                indexesRow.Add(i);
                            }
                            else
                            {
                                indexesRow.Add(j);
                            }

                        }

                    }
                }

                return indexesRow.ToArray();
            }
            catch (Exception)
            {
                return null;
            }
        }
        
        /// <summary>
        /// Accumulator for one column pair. nameField is the element type and containtField the
        /// first garniture name placed in the pair. summaryValue is the running total and count the
        /// number of matched elements. In WriteGroup, number is the pair's slot index. In
        /// SorterStrings it is the repeat count.
        /// </summary>
        class ElementField
        {
            public string nameField;
            public int number;
            public double summaryValue;
            public string containtField;
            public int count;
        }
        /// <summary>
        /// Builds the table in this order: check the selection, load the template, locate and
        /// validate the markers, lay out the header columns, write rows along one of the floor,
        /// apartment and group paths, then add the hidden GUID column and close with OK. Any
        /// exception shows a notification, sets generalTable to null and closes with Cancel.
        /// </summary>
        private void button5_Click(object sender, EventArgs e) {
            try {
                if (checkedListBox1.CheckedItems.Count == 0)
                {
                    // With nothing checked, the dialog only warns and stays open, and no table is
                    // started.
                    MessageBox.Show(Properties.Resources.NoItmsSelGarn, Properties.Resources.Warn, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                McTable table = new McTable();

                // If the parameter is not a long, the empty new table stays as the template. The
                // first marker search then returns -1, which leads to "bad template".
                object param = McParamManager.GetParam(20670);

                if (param is long)
                {
                    // A failed load returns without a notification and leaves the dialog open.
                    // generalTable keeps its previous value.
                    if (!table.LoadFromBase((long)param)) {
                        return;
                    }
                }

                generalTable = table;

                countValuesAfterPoint = McParamManager.GetInt32Param(19630);
                //Создаем генератор прогресса
                progr = McContext.GetProgress();
                // The progress scale is 0..1000. The header layout ends at 30, the row writers
                // share a budget of 770, and the end of the build sets 1000.
                progr.SetRange(0, 1000);
                 //Список выбранных ингредиентов
                List<string> validNamesGarniture = new List<string>();
                // The selected types keep their order from the list. Their position later decides
                // which column pair each type gets.
                for (int i = 0; i < checkedListBox1.CheckedItems.Count; i++)
                {
                    validNamesGarniture.Add(Util.ObjectToString(checkedListBox1.CheckedItems[i]));
                }

                // $RowFloor is only checked for presence. No later step uses its index.
                rowFloorIndexRow = findNamedElement("$RowFloor", generalTable, false);

                if (rowFloorIndexRow == -1)
                {
                    throw new Exception("bad template");
                }

                headerFloorIndexColumn = findNamedElement("$HeaderFloor", generalTable, true);

                if (headerFloorIndexColumn == -1)
                {
                    throw new Exception("bad template");
                }

                // The floor column is deleted before the remaining column markers are searched, so
                // their indexes already reflect the shifted columns.
                if (byFloor != ChoiceByFloor.column_union)
                {
                    generalTable.Columns.Delete(headerFloorIndexColumn);     
                }


                sectionIndexRow = findNamedElement("$Section", generalTable, false);
 
                if (sectionIndexRow == -1)
                {
                    throw new Exception("bad template");
                }

                // The $Section row is kept only when section header rows will be copied, which
                // happens with header_floor or apartment grouping. Otherwise it is deleted now,
                // and the later row markers are found after the shift.
                if (byFloor != ChoiceByFloor.header_floor && !isGroupAppartment)
                {
                    generalTable.Rows.Delete(sectionIndexRow);
                }

                headerNameOrNumberIndexColumn = findNamedElement("$HeaderNameOrNumber", generalTable, true);

                if (headerNameOrNumberIndexColumn == -1)
                {
                    throw new Exception("bad template");
                }

                headerNameOrNumberIndexRow = findNamedElement("$HeaderNameOrNumber", generalTable, false);

                if (headerNameOrNumberIndexRow == -1)
                {
                    throw new Exception("bad template");
                }

                headerNameOrNumberIndexesRows = findAllNamedElements("$HeaderNameOrNumber", generalTable, false);

                if (headerNameOrNumberIndexesRows == null || headerNameOrNumberIndexesRows.Length == 0)
                {
                    throw new Exception("bad template");
                }

                headerElementNameIndexColumn = findNamedElement("$HeaderElementName", generalTable, true);

                if (headerElementNameIndexColumn == -1)
                {
                    throw new Exception("bad template");
                }

                headerElementNameIndexRow = findNamedElement("$HeaderElementName", generalTable, false);

                if (headerElementNameIndexRow == -1)
                {
                    throw new Exception("bad template");
                }

                headerElementNameIndexesRows = findAllNamedElements("$HeaderElementName", generalTable, false);

                if (headerElementNameIndexesRows == null || headerElementNameIndexesRows.Length == 0)
                {
                    throw new Exception("bad template");
                }

                headerPerimeterOrSquareIndexColumn = findNamedElement("$HeaderPerimeterOrSquare", generalTable, true);

                if (headerPerimeterOrSquareIndexColumn == -1)
                {
                    throw new Exception("bad template");
                }

                rowNameOrNumberIndex = findNamedElement("$RowNameOrNumber", generalTable, false);

                if (rowNameOrNumberIndex == -1)
                {
                    throw new Exception("bad template");
                }

                rowElementFurnitureIndex = findNamedElement("$RowElementFurniture", generalTable, false);

                if (rowElementFurnitureIndex == -1)
                {
                    throw new Exception("bad template");
                }

                // Without grouping, a type can take several column pairs, one for each distinct
                // garniture a single room can hold. SorterStrings replaces the list with each type
                // repeated that many times.
                if (byGroup == ChoiceByGroup.none_group) {
                    validNamesGarniture = SorterStrings(validNamesGarniture,200);
                }

                int startCol = headerNameOrNumberIndexColumn;

                Rectangle rM = new Rectangle();

                // The layout assumes each type's name column and value column sit next to each
                // other. The loop below places pair i at a stride of 2*i from the first pair.
                if (Math.Abs(headerPerimeterOrSquareIndexColumn - headerElementNameIndexColumn) != 1)
                {
                    throw new Exception("bad template");
                }

                for (int i = 0; i < validNamesGarniture.Count; i++)
                {
                    if (i > 0) { 
                        // The first type uses the template columns themselves. Each later type
                        // copies them. Example: with the name column at 2 and the value column at
                        // 3, three types end up in columns 2/3, 4/5 and 6/7.
                        generalTable.Columns.CopyRange(headerElementNameIndexColumn, headerElementNameIndexColumn + 2 * i, 1, true);
                        generalTable.Columns.CopyRange(headerPerimeterOrSquareIndexColumn, headerPerimeterOrSquareIndexColumn + 2 * i, 1, true);
                    }

                    for (int j = 0; j < headerElementNameIndexesRows.Length; j++) {
                        generalTable[headerElementNameIndexesRows[j], headerElementNameIndexColumn + 2 * i].Value = validNamesGarniture[i];

                        // Every type except the one equal to the Plns resource gets the Area_m
                        // label with an RTF superscript 2 appended. That one type gets the
                        // Lenght_m label.
                        if (validNamesGarniture[i] != Properties.Resources.Plns) {

                            RTFNode str = RTFNode.ForceParse(Properties.Resources.Area_m);
                            str.Append(RTFNode.Parse(@"{\rtf1\super 2}"));
                            string conv = str.ToString();
                            generalTable[headerElementNameIndexesRows[j], headerPerimeterOrSquareIndexColumn + 2 * i].Value = conv;
                        }
                        else {
                            generalTable[headerElementNameIndexesRows[j], headerPerimeterOrSquareIndexColumn + 2 * i].Value = Properties.Resources.Lenght_m;
                        }
                    }
                }

                for (int j = 0; j < headerElementNameIndexesRows.Length; j++) {
                    // Merges the caption row above each header row across all the pairs. The
                    // merges in this class pass their extents as the last index minus the first,
                    // so for n types the width 2n-1 covers 2n columns.
                    rM = new Rectangle(headerElementNameIndexColumn, headerElementNameIndexesRows[j] - 1, validNamesGarniture.Count * 2 - 1, 0);
                    generalTable.Merge(rM);
                }
                
                for (int j = 0; j < headerElementNameIndexesRows.Length; j++) {
                    // The name-column title goes in the row just above each header row and follows
                    // the numbering choice, so the caption matches the labels written into the
                    // rows.
                    switch (byNumbers) {
                        case ChoiceByNumbers.none_number:

                            generalTable[headerElementNameIndexesRows[j] - 1, headerNameOrNumberIndexColumn].Value = Properties.Resources.NamesOfRooms;

                            break;
                        case ChoiceByNumbers.number_and_value:

                            generalTable[headerElementNameIndexesRows[j] - 1, headerNameOrNumberIndexColumn].Value = Properties.Resources.NumbAndNameRs;

                            break;
                        case ChoiceByNumbers.only_number:

                            generalTable[headerElementNameIndexesRows[j] - 1, headerNameOrNumberIndexColumn].Value = Properties.Resources.RoomNumber;

                            break;
                        default:
                            break;
                    }
                }

                if (byFloor == ChoiceByFloor.column_union) {
                    for (int i = 0; i < headerElementNameIndexesRows.Length; i++) {
                        generalTable[headerElementNameIndexesRows[i] - 1, headerFloorIndexColumn].Value = Properties.Resources.Flr;
                    }
                }

                // WAVE is the progress budget divided among floors, apartments, groups and rooms.
                // Example: with 5 floors each floor gets 770/5 = 154, and with 2 apartments on a
                // floor each gets 77. Every division is integer division, so remainders are lost.
                int WAVE = 770;
                currentPosition = 30;
                progr.SetPosition(currentPosition);

                if (byFloor != ChoiceByFloor.none_floor) {
                    // Floors come back sorted by name, with empty names last, and each floor's
                    // rooms are sorted by the numbering key.
                    List<NameGroupsSelection> objectsByFloor = Grouper(propsObjs, "Floor",byNumbers);
                    if (isGroupAppartment) {
                        int waveByFloor = Math.Abs(WAVE / objectsByFloor.Count);
                        if (byGroup != ChoiceByGroup.none_group) {
                            for (int currentFloor = 0; currentFloor < objectsByFloor.Count; currentFloor++) {
                                // once marks the floor's first written block. That block copies
                                // two section rows, the first for the floor name and the second
                                // for the apartment name. Later apartments on the same floor copy
                                // one row.
                                bool once = true;
                                List<NameGroupsSelection> objectsByAppartments = Grouper(objectsByFloor[currentFloor].properties, "appartment_type", byNumbers);

                                // This row count taken before the floor's rows are appended is the
                                // index of the floor's first new row, where the floor name goes.
                                int beginRowSubFloor = generalTable.Rows.Count;
                                int waveByApartment = Math.Abs(waveByFloor / objectsByAppartments.Count);

                                for (int currentApp = 0; currentApp < objectsByAppartments.Count; currentApp++) {

                                    // nextSumElement is the index of the first row this apartment
                                    // will append. Its header row starts there.
                                    int nextSumElement = generalTable.Rows.Count;

                                    if (byGroup == ChoiceByGroup.group) {

                                        List<NameGroupsSelection> objectsByGroup = Grouper(objectsByAppartments[currentApp].properties, "group",byNumbers);

                                        if (byFloor == ChoiceByFloor.header_floor) {
                                            if (once) {
                                                if (WriteGroupByGroupSummary(objectsByGroup, validNamesGarniture, startCol, true, 2, waveByApartment)) {
                                                    once = false;
                                                    generalTable[beginRowSubFloor, 0].Value = objectsByFloor[currentFloor].nameGroup;
                                                    // Trace: with 10 rows before the floor, section rows
                                                    // 10 and 11 are copied, row 10 gets the floor name
                                                    // and row 11 the apartment name through the
                                                    // pre-increment.
                                                    generalTable[++nextSumElement, 0].Value = objectsByAppartments[currentApp].nameGroup;
                                                }
                                            }
                                            else {
                                                if (WriteGroupByGroupSummary(objectsByGroup, validNamesGarniture, startCol, true, 1, waveByApartment)) {
                                                    generalTable[nextSumElement, 0].Value = objectsByAppartments[currentApp].nameGroup;
                                                }
                                            }
                                        }
                                        else {
                                            // For column_union, the one copied section row gets
                                            // the apartment name in column 1. Once the last
                                            // apartment has written, column 0 is merged from the
                                            // floor's first row to the end and the floor name is
                                            // written there, rotated 90.
                                            if (WriteGroupByGroupSummary(objectsByGroup, validNamesGarniture, startCol, true, 1, waveByApartment)) {
                                                if (currentApp == objectsByAppartments.Count - 1) {
                                                    generalTable[nextSumElement, 1].Value = objectsByAppartments[currentApp].nameGroup;
                                                    rM = new Rectangle(0, beginRowSubFloor, 0, generalTable.Rows.Count - 1 - beginRowSubFloor);
                                                    generalTable.Merge(rM);
                                                    generalTable[beginRowSubFloor, 0].Value = objectsByFloor[currentFloor].nameGroup;
                                                    generalTable[beginRowSubFloor, 0].TextAngle = 90;
                                                }
                                                else {
                                                    generalTable[nextSumElement, 1].Value = objectsByAppartments[currentApp].nameGroup;
                                                }
                                            }
                                        }
                                    }
                                    else {
                                        // once2 marks the first group that writes rows for this
                                        // apartment. Only that group copies a section row and
                                        // carries the apartment name. Later groups append rows
                                        // directly.
                                        bool once2 = true;
                                        List<NameGroupsSelection> objectsByGroup = Grouper(objectsByAppartments[currentApp].properties, "group",byNumbers);
                                        int waveByGroup = Math.Abs(waveByApartment / objectsByGroup.Count);
                                        for (int currentGroup = 0; currentGroup < objectsByGroup.Count; currentGroup++) {
                                            if (byFloor == ChoiceByFloor.header_floor) {
                                                if (once) {
                                                    // In this path union rows take their label in column
                                                    // 0 for header_floor and in column 1 for
                                                    // column_union, not startCol.
                                                    if (WriteGroupByGroupUnion(objectsByGroup[currentGroup].properties, validNamesGarniture, 0, true, 2, waveByGroup)) {
                                                        once = false;
                                                        generalTable[beginRowSubFloor, 0].Value = objectsByFloor[currentFloor].nameGroup;
                                                        generalTable[++nextSumElement, 0].Value = objectsByAppartments[currentApp].nameGroup;
                                                        once2 = false;
                                                    }
                                                }
                                                else {
                                                    if (once2) {
                                                        if (WriteGroupByGroupUnion(objectsByGroup[currentGroup].properties, validNamesGarniture, 0, true, 1, waveByGroup)) {
                                                            generalTable[nextSumElement, 0].Value = objectsByAppartments[currentApp].nameGroup;
                                                            once2 = false;
                                                        }
                                                    }
                                                    else {
                                                        WriteGroupByGroupUnion(objectsByGroup[currentGroup].properties, validNamesGarniture, 0, false, 0, waveByGroup);
                                                    }
                                                }
                                            }
                                            else {
                                                if (once2) {
                                                    if (WriteGroupByGroupUnion(objectsByGroup[currentGroup].properties, validNamesGarniture, 1, true, 1, waveByGroup)) {
                                                        generalTable[nextSumElement, 1].Value = objectsByAppartments[currentApp].nameGroup;
                                                        once2 = false;
                                                    }
                                                }
                                                else {
                                                    WriteGroupByGroupUnion(objectsByGroup[currentGroup].properties, validNamesGarniture, 1, false, 0, waveByGroup);
                                                }
                                                // The floor's column 0 is merged only after the last
                                                // group of the last apartment, and only if that
                                                // apartment wrote something.
                                                if (currentApp == objectsByAppartments.Count - 1 && currentGroup == objectsByGroup.Count - 1 && !once2) {
                                                    rM = new Rectangle(0, beginRowSubFloor, 0, generalTable.Rows.Count - 1 - beginRowSubFloor);
                                                    generalTable.Merge(rM);
                                                    generalTable[beginRowSubFloor, 0].Value = objectsByFloor[currentFloor].nameGroup;
                                                    generalTable[beginRowSubFloor, 0].TextAngle = 90;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else {
                            for (int currentFloor = 0; currentFloor < objectsByFloor.Count; currentFloor++) {
                                if (byFloor == ChoiceByFloor.header_floor) {
                                    List<NameGroupsSelection> objectsByAppartments = Grouper(objectsByFloor[currentFloor].properties, "appartment_type",byNumbers);
                                    int startIndexSubFloor = generalTable.Rows.Count;
                                    // With range 2, StartGroup copies two section rows for the
                                    // first apartment and writes its name into the second. Trace:
                                    // with 10 rows, rows 10 and 11 are copied, the apartment name
                                    // goes to row 9+2 = 11, and the floor name to row 10.
                                    if (StartGroup(objectsByAppartments, validNamesGarniture, 0, 2, waveByFloor)) {
                                        generalTable[startIndexSubFloor, 0].Value = objectsByFloor[currentFloor].nameGroup;
                                    }
                                }
                                else {
                                    int startIndexSubFloor = generalTable.Rows.Count;
                                    List<NameGroupsSelection> objectsByAppartments = Grouper(objectsByFloor[currentFloor].properties, "appartment_type",byNumbers);
                                    // Column 0 is kept for the merged floor cell, so the apartment
                                    // rows start at column 1 with one section row each.
                                    if (StartGroup(objectsByAppartments, validNamesGarniture, 1, 1, waveByFloor)) {

                                        rM = new Rectangle(0, startIndexSubFloor, 0, generalTable.Rows.Count - 1 - startIndexSubFloor);

                                        generalTable.Merge(rM);

                                        generalTable[startIndexSubFloor, 0].Value = objectsByFloor[currentFloor].nameGroup;

                                        generalTable[startIndexSubFloor, 0].TextAngle = 90;
                                    }
                                }
                            }
                        }
                        // All output rows are appended after the template rows, so the template
                        // row copied for every room is deleted only once writing is finished. The
                        // section row was kept for this path because apartment grouping was on.
                        generalTable.Rows.Delete(rowNameOrNumberIndex);
                        generalTable.Rows.Delete(sectionIndexRow);
                    }
                    else {
                        if (byGroup != ChoiceByGroup.none_group) {
                            int waveByGroupAndFloor = Math.Abs(WAVE / objectsByFloor.Count);
                            if (byGroup == ChoiceByGroup.group) {
                                for (int i = 0; i < objectsByFloor.Count; i++) {
                                    List<NameGroupsSelection> objectsByGroup = Grouper(objectsByFloor[i].properties, "group",byNumbers);
                                    if (byFloor == ChoiceByFloor.header_floor) {
                                        int beginIndexSubFloor = generalTable.Rows.Count;
                                        // header_floor copies one section row per floor and writes
                                        // the floor name into it. Column_union instead writes no
                                        // section rows and merges column 0 over the floor's rows.
                                        if (WriteGroupByGroupSummary(objectsByGroup, validNamesGarniture, startCol, true, 1, waveByGroupAndFloor)) {
                                            generalTable[beginIndexSubFloor, 0].Value = objectsByFloor[i].nameGroup;
                                        }
                                    }
                                    else {
                                        int beginIndexSubFloor = generalTable.Rows.Count;
                                        if (WriteGroupByGroupSummary(objectsByGroup, validNamesGarniture, startCol, false, 0, waveByGroupAndFloor)) {
                                            rM = new Rectangle(0, beginIndexSubFloor, 0, generalTable.Rows.Count - 1 - beginIndexSubFloor);
                                            generalTable.Merge(rM);
                                            generalTable[beginIndexSubFloor, 0].Value = objectsByFloor[i].nameGroup;
                                            generalTable[beginIndexSubFloor, 0].TextAngle = 90;
                                        }
                                    }
                                }
                            }
                            else {
                                for (int i = 0; i < objectsByFloor.Count; i++) {
                                    List<NameGroupsSelection> objectsByGroup = Grouper(objectsByFloor[i].properties, "group",byNumbers);
                                    // For union, only the first group of each floor copies a
                                    // section row (range 1), and that is where the floor name
                                    // goes.
                                    bool once = true;
                                    int beginIndexSubFloor = generalTable.Rows.Count;
                                    int waveByGroup = Math.Abs(waveByGroupAndFloor / objectsByGroup.Count);
                                    for (int j = 0; j < objectsByGroup.Count; j++) {
                                        if (byFloor == ChoiceByFloor.header_floor) {
                                            int r = 0;
                                            bool del = false;
                                            if (once) {
                                                r = 1;
                                                del = true;
                                            }
                                            if (WriteGroupByGroupUnion(objectsByGroup[j].properties, validNamesGarniture, startCol, del, r, waveByGroup)) {
                                                if (once) {
                                                    generalTable[beginIndexSubFloor, 0].Value = objectsByFloor[i].nameGroup;
                                                    once = false;
                                                }
                                            }
                                        }
                                        else {
                                            if (WriteGroupByGroupUnion(objectsByGroup[j].properties, validNamesGarniture, startCol, false, 0, waveByGroup)) {
                                                if (j == objectsByGroup.Count - 1) {
                                                    rM = new Rectangle(0, beginIndexSubFloor, 0, generalTable.Rows.Count - 1 - beginIndexSubFloor);
                                                    generalTable.Merge(rM);
                                                    generalTable[beginIndexSubFloor, 0].Value = objectsByFloor[i].nameGroup;
                                                    generalTable[beginIndexSubFloor, 0].TextAngle = 90;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // In the column_union case without apartments, the $Section row was
                            // already deleted before the header layout. So here it is deleted
                            // again only for header_floor.
                            if (byFloor == ChoiceByFloor.header_floor) {
                                generalTable.Rows.Delete(rowNameOrNumberIndex);
                                generalTable.Rows.Delete(sectionIndexRow);
                            }
                            else {
                                generalTable.Rows.Delete(rowNameOrNumberIndex);
                            }
                        }
                        else {
                            if (byFloor == ChoiceByFloor.header_floor) {
                                // Each floor gets one section row carrying its name. Its rooms are
                                // labelled in column 0 and all of it shares the full budget of
                                // 770.
                                StartGroup(objectsByFloor, validNamesGarniture, 0, 1, WAVE);
                            }
                            else {
                                int waveByFloor = Math.Abs(WAVE / objectsByFloor.Count);
                                for (int i = 0; i < objectsByFloor.Count; i++) {
                                    int beginIndexSubFloor = generalTable.Rows.Count;
                                    // The rooms of a floor start at column 1, and column 0 is
                                    // merged over them for the rotated floor name.
                                    if (WriteGroup(objectsByFloor[i].properties, validNamesGarniture, 1, false, 0, waveByFloor)) {
                                        rM = new Rectangle(0, beginIndexSubFloor, 0, generalTable.Rows.Count - 1 - beginIndexSubFloor);
                                        generalTable.Merge(rM);
                                        generalTable[beginIndexSubFloor, 0].Value = objectsByFloor[i].nameGroup;
                                        generalTable[beginIndexSubFloor, 0].TextAngle = 90;
                                    }
                                }
                            }
                            if (byFloor == ChoiceByFloor.header_floor) {
                                generalTable.Rows.Delete(rowNameOrNumberIndex);
                                generalTable.Rows.Delete(sectionIndexRow);
                            }
                            else {
                                generalTable.Rows.Delete(rowNameOrNumberIndex);
                            }
                        }
                    }
                }
                else {
                    if (isGroupAppartment) {
                        // Without floors, apartments are the top level. The $Section row survives
                        // in this path because apartment grouping was on.
                        List<NameGroupsSelection> objectsByAppartments = Grouper(propsObjs, "appartment_type",byNumbers);
                        if (byGroup != ChoiceByGroup.none_group) {
                            int waveByApartment = Math.Abs(WAVE / objectsByAppartments.Count);
                            if (byGroup == ChoiceByGroup.group) {
                                for (int currentApp = 0; currentApp < objectsByAppartments.Count; currentApp++) {
                                    List<NameGroupsSelection> objectsByGroup = Grouper(objectsByAppartments[currentApp].properties, "group", byNumbers);
                                    int beginRowSubFloor = generalTable.Rows.Count;
                                    if (WriteGroupByGroupSummary(objectsByGroup, validNamesGarniture, startCol, true, 1, waveByApartment)) {
                                        generalTable[beginRowSubFloor, 0].Value = objectsByAppartments[currentApp].nameGroup;
                                    }
                                }
                            }
                            else {
                                for (int currentApp = 0; currentApp < objectsByAppartments.Count; currentApp++) {
                                    List<NameGroupsSelection> objectsByGroup = Grouper(objectsByAppartments[currentApp].properties, "group",byNumbers);
                                    int beginRowSubFloor = generalTable.Rows.Count;
                                    // r and del allow a section row only for the first group that
                                    // writes. After that the group is passed with no header rows.
                                    bool once = true;
                                    int r = 1;
                                    bool del = true;
                                    int waveByGroup = Math.Abs(waveByApartment / objectsByGroup.Count);
                                    for (int currentGroup = 0; currentGroup < objectsByGroup.Count; currentGroup++) {
                                        if (!once) {
                                            r = 0;
                                            del = false;
                                        }
                                        if (WriteGroupByGroupUnion(objectsByGroup[currentGroup].properties, validNamesGarniture, startCol, del, r, waveByGroup)) {
                                            if (once) {
                                                generalTable[beginRowSubFloor, 0].Value = objectsByAppartments[currentApp].nameGroup;
                                                once = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else {
                            // Each apartment gets one section row with its name, followed by its
                            // room rows, labelled from column 0.
                            StartGroup(objectsByAppartments, validNamesGarniture, 0, 1, WAVE);
                        }
                        generalTable.Rows.Delete(rowNameOrNumberIndex);
                        generalTable.Rows.Delete(sectionIndexRow);
                    }
                    else {
                        if (byGroup != ChoiceByGroup.none_group)
                        {
                            if (byGroup == ChoiceByGroup.group) {
                                List<NameGroupsSelection> objectsByGroup = Grouper(propsObjs, "group", byNumbers);
                                // One summed row per group, with no section rows, since the
                                // $Section row was deleted before the header layout in this case.
                                WriteGroupByGroupSummary(objectsByGroup, validNamesGarniture, startCol, false, 0, WAVE);
                            }
                            else {
                                List<NameGroupsSelection> objectsByGroup = Grouper(propsObjs, "group", byNumbers);
                                int waveByGroup = Math.Abs(WAVE / objectsByGroup.Count);
                                for (int i = 0; i < objectsByGroup.Count; i++) {
                                    WriteGroupByGroupUnion(objectsByGroup[i].properties, validNamesGarniture, startCol, false, 0, waveByGroup);
                                }
                            }
                            generalTable.Rows.Delete(rowNameOrNumberIndex);
                        }
                        else {
                            // Without any grouping, all rooms are merged into one list sorted by
                            // the numbering key. That sorting uses WAVE-500 = 270 of the budget
                            // and the write uses the remaining 500. Example: with 10 rooms each
                            // insertion adds 27. With no rooms, propsObjs[0] throws and the build
                            // ends in the error path.
                            List<ObjectCharacter> groupIfOther = new List<ObjectCharacter>();

                            groupIfOther.Add(propsObjs[0]);

                            int waveTest = WAVE - 500;

                            int waveByOtherGr = Math.Abs(waveTest/ propsObjs.Count);

                            for (int i = 1; i < propsObjs.Count; i++) {  
                                actComparerPrps(groupIfOther, propsObjs[i], byNumbers);
                                currentPosition += waveByOtherGr;
                                progr.SetPosition(currentPosition);
                            }

                            WriteGroup(groupIfOther, validNamesGarniture, 0, false, 0,WAVE- waveTest);

                            generalTable.Rows.Delete(rowNameOrNumberIndex);
                        }
                    }
                }

                progr.SetPosition(1000);

                // Stores an "editConfigTable" entry with the EdConfTabl text under mcEditRedefine
                // in the table entity's custom properties, if it has any.
                McProperties mpsc = generalTable.DbEntity.CustomProperties;

                if (mpsc != null) {
                    string[] addProps = { "editConfigTable", Properties.Resources.EdConfTabl };

                    mpsc["mcEditRedefine"] = addProps;
                }

                // Appends a hidden column of zero width as the table's last column. Rows 1 and 2
                // are merged there for the "GUIDs" caption, and rows 4 to the end are merged to
                // hold the room GUIDs.
                generalTable.Columns.Add();
                generalTable.Columns[generalTable.Columns.Count - 1].Hidden = true;
                generalTable.Columns[generalTable.Columns.Count - 1].Width = 0;

                rM = new Rectangle(generalTable.Columns.Count - 1, 1, 0, 1);
                generalTable.Merge(rM);

                generalTable[1, generalTable.Columns.Count - 1].Value = "GUIDs";

                generalTable[0, generalTable.Columns.Count - 1].SetBorderLineweight(Pelvira.Symbols.Tables.BorderTypesEnum.Bottom,-9);

                // The rectangle is built now but merged only after the cells are disabled. Its
                // height is the last row index minus 4.
                rM = new Rectangle(generalTable.Columns.Count - 1, 4, 0, generalTable.Rows.Count - 1 - 4);
                string tableGUIDs = null;
                // Collects the GUID of every room whose GetGUID succeeds, each followed by a
                // space. The value stays null when none succeed, and then no text is written.
                for (int i = 0; i < propsObjs.Count; i++) {
                    McDbEntity room = propsObjs[i].IDObj.GetObject().Cast<McDbEntity>();
                    if (room != null) {
                        Guid id = new Guid();
                        if (room.GetGUID(ref id)) {
                            tableGUIDs += id.ToString() + " ";
                        }
                    }
                }
                // Disables every cell of the hidden column except the one in the last row. Row 4
                // is disabled again after the merge.
                for (int i = 0, count = generalTable.Rows.Count - 1; i < count; i++)
                {
                    generalTable[i, generalTable.Columns.Count - 1].Enabled = false;
                }

                generalTable.Merge(rM);

                if (tableGUIDs != null) {
                    generalTable[4, generalTable.Columns.Count - 1].Value = tableGUIDs;
                }
                generalTable[4, generalTable.Columns.Count - 1].Enabled = false;

                // For column_union, the floor-column cells in the $HeaderNameOrNumber rows are set
                // to an empty string.
                if (byFloor == ChoiceByFloor.column_union)
                {
                    for (int i = 0; i < headerNameOrNumberIndexesRows.Length; i++)
                    {
                        generalTable[headerNameOrNumberIndexesRows[i],headerFloorIndexColumn].Value = "";
                    }
                }

                progr.Stop();
                progr.Dispose();
                // Setting DialogResult before Close makes ShowForm return true.
                DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex) {

                // Only the exact message "bad template" selects the template error text. Every
                // other exception, including AtExceptionXML, shows the second text.
                McNotificator.CreateMessage(ex.Message == "bad template" ? Properties.Resources.ErrorReportCreated1 : Properties.Resources.ErrorReportCreated2, NotificationEnumMgd.Error);
                generalTable = null;
                DialogResult = DialogResult.Cancel;
                this.Close();
            }
        }
        //Возвращает созданную таблицу дополнительной функцией
        public McTable GetTable()
        {
            return generalTable;
        }
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            byFloor = ((ChoiceByFloor)comboBox1.SelectedIndex);
            MemoryForRegistrTable.byFloor = byFloor;
        }

        private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            isGroupAppartment = comboBox2.SelectedIndex != 0;
            MemoryForRegistrTable.byApprrtment = isGroupAppartment;
        }

        /// <summary>
        /// Choosing group forces numbering to none and disables comboBox4. That index change fires
        /// comboBox4's handler, which stores none_number too.
        /// </summary>
        private void comboBox3_SelectedIndexChanged(object sender, EventArgs e)
        {
            byGroup = ((ChoiceByGroup)comboBox3.SelectedIndex);
            if (byGroup == ChoiceByGroup.group) {
                comboBox4.SelectedIndex = 0;
                comboBox4.Enabled = false;
            }
            else comboBox4.Enabled = true;
            MemoryForRegistrTable.byGroup = byGroup;
        }
        /// <summary>
        /// Returns one group per distinct value of the sorterBy property, each built by CreateGroup
        /// with its members sorted by the numbering key. Groups are inserted so that, as
        /// CompareStrDigit ranks them, smaller names come first and null or empty names come last.
        /// Example: values B, A, empty give [B], then A ranked before B is inserted at 0 to give
        /// [A, B], then the empty group is appended.
        /// </summary>
        public static  List<NameGroupsSelection> Grouper(List<ObjectCharacter> externalList, string sorterBy, ChoiceByNumbers byNums) {
            List<NameGroupsSelection> ret = new List<NameGroupsSelection>();

            for (int i = 0; i < externalList.Count; i++) {
                bool isDifferent = false;
                for (int j = 0; j < ret.Count; j++) {
                    // isDifferent is set when a group for this value already exists. That value's
                    // rooms were all collected when the group was created, so the room is skipped.
                    if ((string)externalList[i].prs[sorterBy] == ret[j].nameGroup) {
                        isDifferent = true;
                        break;
                    }
                }
                if (!isDifferent) {
                    NameGroupsSelection oneType = CreateGroup(externalList, sorterBy, i, byNums);
                    if (ret.Count == 0) {
                        ret.Add(oneType);
                    }
                    else {
                        int j = 0;
                        while (true) {
                            if (string.IsNullOrEmpty(oneType.nameGroup)) {
                                ret.Add(oneType);
                                break;
                            }
                            // A new non-empty name goes before the first empty-named group, which
                            // keeps empty names at the end.
                            if (string.IsNullOrEmpty(ret[j].nameGroup)) {
                                ret.Insert(j, oneType);
                                break;
                            }
                            if (Util.CompareStrDigit(oneType.nameGroup, ret[j].nameGroup) < 0) {
                                ret.Insert(j, oneType);
                                break;
                            }
                            if (j == ret.Count - 1) {
                                ret.Add(oneType);
                                break;
                            }
                            j++;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Starts the group with item i and then adds every later item with the same sorterBy value
        /// through actComparerPrps. A one-element list is trivially sorted, so the insertion keeps
        /// the members in key order. Earlier items never match, because Grouper calls this only for
        /// the first occurrence of a value.
        /// </summary>
        public static NameGroupsSelection CreateGroup(List<ObjectCharacter> externalList, string sorterBy, int i, ChoiceByNumbers byNums) {
            NameGroupsSelection oneType = new NameGroupsSelection();

            oneType.nameGroup = (string)externalList[i].prs[sorterBy];

            oneType.properties.Add(externalList[i]);

            for (int j = i + 1; j < externalList.Count; j++) {
                if (oneType.nameGroup == (string)externalList[j].prs[sorterBy]) {
                    actComparerPrps(oneType.properties, externalList[j], byNums);
                }
            }

            return oneType;
        }
   
        /// <summary>
        /// For each selected type, finds the largest number of distinct non-aperture garniture
        /// names any single room has. It then returns the type repeated that many times. Example:
        /// if two rooms hold 2 and 3 distinct wall garnitures, the wall type appears 3 times and
        /// gets three column pairs. Types absent from every room are dropped.
        /// </summary>
        private List<string> SorterStrings(List<string> typesGarniture, int step)
        {
            if (typesGarniture == null)
            {
                return null;
            }

            if (typesGarniture.Count == 0)
            {
                return typesGarniture;
            }

            List<ElementField> forWriting = new List<ElementField>();
            
            for (int i = 0; i < propsObjs.Count; i++) {
                ObjectInfo currObjInfs = new ObjectInfo();
                currObjInfs.Init(propsObjs[i].IDObj);

                List<GarnitureInfo> infs = currObjInfs.GetGarnitures();
                
                var garnInfsByType = new Dictionary<string, List<GarnitureInfo>>();
                
                for (int j = 0; j < typesGarniture.Count; j++) {

                    // currGarns is reset for each type. The FindAll predicate fills it as a side
                    // effect, so a garniture name repeated in one room is counted once.
                    List<string> currGarns = new List<string>();

                    List<GarnitureInfo> sortedGarnInfs = infs.FindAll(
                        delegate(GarnitureInfo inf) {
                            if (inf.CalculateBy != "aperture" && inf.ElementType == typesGarniture[j] && !String.IsNullOrEmpty(inf.Garniture) && (!currGarns.Contains(inf.Garniture))) {
                                currGarns.Add(inf.Garniture);
                                return true;
                            }
                            return false;
                        }
                    );

                    if (sortedGarnInfs.Count > 0) {
                        garnInfsByType.Add(typesGarniture[j], sortedGarnInfs);
                    }
                }
                
                var enmrtsDictGarnInfsByType = garnInfsByType.GetEnumerator();

                while (enmrtsDictGarnInfsByType.MoveNext()) {
                    if (forWriting.Count == 0) {
                        ElementField elems = new ElementField();
                        elems.nameField = enmrtsDictGarnInfsByType.Current.Key; 
                        elems.number = enmrtsDictGarnInfsByType.Current.Value.Count;                   
                        
                        forWriting.Add(elems);
                    }
                    else {
                        int sumInd = forWriting.FindIndex(
                            delegate (ElementField elem) {
                                return elem.nameField == (enmrtsDictGarnInfsByType.Current.Key);
                            }
                        );

                        if (sumInd == -1) {
                            ElementField elems = new ElementField();
                            elems.nameField = enmrtsDictGarnInfsByType.Current.Key;
                            elems.number = enmrtsDictGarnInfsByType.Current.Value.Count;

                            forWriting.Add(elems);
                        }
                        else {
                            // Only the maximum over rooms is kept, not the sum.
                            if (forWriting[sumInd].number < enmrtsDictGarnInfsByType.Current.Value.Count) {
                                forWriting[sumInd].number = enmrtsDictGarnInfsByType.Current.Value.Count;
                            }
                        }
                    }
                }               
            }

            List<string> convToStr = new List<string>(forWriting.Count);

            var enmrtsForW = forWriting.GetEnumerator();
            while(enmrtsForW.MoveNext())
            {
                if (enmrtsForW.Current != null) {
                    for (int i = 0; i < enmrtsForW.Current.number; i++) {
                        convToStr.Add(enmrtsForW.Current.nameField);
                    }
                }
            }

            return convToStr;
        }

        /// <summary>
        /// Insertion sort using CompareStrDigit. An item goes in before the first entry it ranks
        /// below, so equal items keep their input order. It reads inStrs[0] unconditionally, so the
        /// caller calls it only with a non-empty list.
        /// </summary>
        private List<string> SorterInAlphStr(List<string> inStrs)
        {
            List<string> outStrs = new List<string>();

            outStrs.Add(inStrs[0]);

            for (int i = 1; i < inStrs.Count; i++)
            {
                int j = 0;

                while (true) {

                    if (Util.CompareStrDigit(inStrs[i], outStrs[j]) < 0) {
                        outStrs.Insert(j, inStrs[i]);
                        break;
                    }

                    if (j == outStrs.Count - 1) {
                        outStrs.Add(inStrs[i]);
                        break;
                    }

                    j++;
                }
            }

            return outStrs;
        }

        #region WriteGroup
        /// <summary>
        /// Appends one row for each room that has at least one element of a listed type. The header
        /// rows (range copies of $Section) are copied once, before the first such row. Column pair
        /// j gets the first garniture name matched to slot j and its summed value. It returns true
        /// if any row was written, and callers use that to decide whether to label and merge.
        /// </summary>
        private bool WriteGroup(List<ObjectCharacter> externalList, List<string> garnitures, int beginCol, bool needHeaderRow, int range, int step) {
            if (generalTable == null || externalList.Count == 0 || garnitures.Count == 0) {
                return false;
            }

            bool needFormatTable = false;

            // Integer share of step per room. Example: step 154 over 4 rooms gives 38 each.
            int delx = Math.Abs(step / externalList.Count);

            for (int i = 0; i < externalList.Count; i++) {
                bool isOperationOnce = false;

                List <GarnitureInfo> infs;
                int countGarnitureInfs;

                try {
                    ObjectInfo roomInfo = new ObjectInfo();
                    roomInfo.Init(externalList[i].IDObj);

                    infs = roomInfo.GetGarnitures();
                    countGarnitureInfs = infs.Count;
                }
                catch (Exception ex) {
                    // Reading a room's garnitures can fail. The exception is wrapped with the room
                    // index and description, and button5_Click reports it with the generic error
                    // text.
                    throw new AtExceptionXML(ex, i, null, (string)externalList[i].prs["description"], "Ошибка Класса ObjectInfo");
                }

                List<ElementField> oneObject = new List<ElementField>();

                // Slot j matches type j of the list. When SorterStrings repeated a type, several
                // slots share one nameField.
                for (int j = 0; j < garnitures.Count; j++) {
                    ElementField e = new ElementField();
                    e.nameField = garnitures[j];
                    e.number = j;
                    oneObject.Add(e);
                }

                bool onceOneObjDescript = false;

                for (int j = 0; j < countGarnitureInfs; j++) {
                    try {
                        if (infs[j].CalculateBy == "aperture") {
                            continue;
                        }

                        string currentType = infs[j].ElementType;

                        for (int k = 0; k < oneObject.Count; k++) {
                            if (currentType == oneObject[k].nameField) {

                                if (!isOperationOnce) {
                                    if (!needFormatTable) {
                                        needFormatTable = true;
                                        if (needHeaderRow) {                                           
                                            for (int dw = 0; dw < range; dw++) {
                                                generalTable.Rows.CopyRange(sectionIndexRow, generalTable.Rows.Count, 1, false);
                                            }
                                        }
                                    }
                                    isOperationOnce = true;
                                    // The row is copied from the $RowNameOrNumber template on the
                                    // first match only, so rooms with no matching element add no
                                    // row.
                                    generalTable.Rows.CopyRange(rowNameOrNumberIndex, generalTable.Rows.Count, 1, false);
                                }

                                int writeRow = generalTable.Rows.Count - 1;

                                // An element joins the first slot of its type that is empty or
                                // already holds the same garniture name. Example: slots [Wall,
                                // Wall] with paintA 10, tileB 5 and paintA 3 give slot 0 paintA 13
                                // with count 2, and slot 1 tileB 5 with count 1.
                                if (oneObject[k].containtField == null || oneObject[k].containtField == infs[j].Garniture) {

                                    if (oneObject[k].containtField == null) {
                                        oneObject[k].containtField = infs[j].Garniture;
                                    }

                                    oneObject[k].summaryValue += infs[j].RealValue;

                                    oneObject[k].count++;

                                    if (!String.IsNullOrEmpty(infs[j].Description) && !onceOneObjDescript) {
                                        // The first non-empty element description goes into the
                                        // table's last column as it is at this point. The hidden
                                        // GUID column is added only after all rows are written.
                                        generalTable[writeRow, generalTable.Columns.Count - 1].Value = infs[j].Description;
                                        onceOneObjDescript = true;
                                    }

                                    break;
                                }

                            }
                        }
                    } catch (Exception ex) {
                        throw new AtExceptionXML(ex, j,null, (string)externalList[i].prs["description"], "Ошибка XML");
                    }

                    // After each element, once the row exists, the room label is written into
                    // beginCol according to byNumbers.
                    if (isOperationOnce) {

                        int rowIndex = generalTable.Rows.Count - 1;

                        switch (byNumbers) {
                            case ChoiceByNumbers.none_number:

                                generalTable[rowIndex, beginCol].Value = (string)externalList[i].prs["description"];

                                break;
                            case ChoiceByNumbers.number_and_value:

                                generalTable[rowIndex, beginCol].Value = (string)externalList[i].prs["number"] +" "+ (string)externalList[i].prs["description"];

                                break;
                            case ChoiceByNumbers.only_number:

                                generalTable[rowIndex, beginCol].Value = (string)externalList[i].prs["number"];

                                break;
                            default:
                                break;
                        }
                    }
                }

                // Aperture elements are handled after the main pass because they need the final
                // counts. Each one adds its value times the matched element count to every slot of
                // its type. Example: an aperture of 1.5 with a slot count of 2 adds 3.
                for (int j = 0; j < countGarnitureInfs; j++) {
                    if (infs[j].CalculateBy == "aperture") {
                        for (int k = 0; k < oneObject.Count; k++) {
                            if (String.Compare(infs[j].ElementType, oneObject[k].nameField) == 0) {
                                oneObject[k].summaryValue += infs[j].RealValue * oneObject[k].count;
                            }
                        }
                    }
                }
                
                // Slots that never matched still get their cells written: a null name and a value
                // of 0, shown as "-". Any total that rounds to 0 or below also shows "-".
                if (isOperationOnce) {
                    int writeRow = generalTable.Rows.Count - 1;

                    int forI = oneObject.Count;

                    for (int j = 0; j < forI; j++) {

                        generalTable[writeRow, beginCol + 1 + oneObject[j].number * 2].Value = oneObject[j].containtField;

                        double giveValue = Math.Round(oneObject[j].summaryValue, countValuesAfterPoint);
                        generalTable[writeRow, beginCol + 2 + oneObject[j].number * 2].Value = giveValue > 0 ? giveValue.ToString(Util.GetCulture()) : "-";                                                                                           
                    }
                }

                if (currentPosition + delx < 1000) {
                    currentPosition += delx;
                    progr.SetPosition(currentPosition);
                }
            }
            return needFormatTable;
        }
        #endregion
        #region StartGroup
        /// <summary>
        /// Writes each group's rooms through WriteGroup and puts the group's name into the last
        /// header row copied for it. currentIndex is computed before writing: with 20 rows and
        /// range 2, rows 20 and 21 are copied and the name goes to row 21. After the first group
        /// that writes, range drops to 1. It returns whether any group wrote rows.
        /// </summary>
        private bool StartGroup(List<NameGroupsSelection> groups, List<string> validNamesGarniture, int beginCol, int range, int step) {
            bool wasWritten = false;
            // Integer share of step per group, which is then passed on as WriteGroup's step.
            int delx = Math.Abs(step / groups.Count);
            for (int i = 0; i < groups.Count; i++) {
                int currentIndex = generalTable.Rows.Count - 1 + range;

                if (WriteGroup(groups[i].properties, validNamesGarniture, beginCol, true, range, delx)) {

                    generalTable[currentIndex, beginCol].Value = groups[i].nameGroup;

                    if (!wasWritten) {
                        range = 1;
                        wasWritten = true;
                    }
                }
            }
            return wasWritten;
        }
        #endregion
        #region WriteGroupByGroupSummary
        /// <summary>
        /// Running total for one slot or aperture type. isModifi records whether the slot has taken
        /// its first value, and garniture holds the element type for an aperture, or the first
        /// garniture name for a slot.
        /// </summary>
        private class GarnitureCommun
        {
            public double calculate_area;
            public bool isModifi;
            public string garniture;
        }

        /// <summary>
        /// Writes one row per group, summing all of the group's rooms. Each non-aperture element
        /// joins the first slot whose type matches, regardless of its garniture name, and the slot
        /// shows the first garniture name seen. The group name goes into beginCol and the first
        /// element description into the last column. Groups with no matching element add no row. It
        /// returns true if any row was written.
        /// </summary>
        private bool WriteGroupByGroupSummary(List<NameGroupsSelection> groupsByGroup, List<string> validNamesGarniture, int beginCol, bool needHeaderRow, int range, int step) {
            
            bool needFormatTable = false;
            int delx = Math.Abs(step / groupsByGroup.Count);
            for (int i = 0; i < groupsByGroup.Count; i++) {
                List<ObjectCharacter> group = groupsByGroup[i].properties;
                bool isAdded = false;

                GarnitureCommun[] sumGarnitures = new GarnitureCommun[validNamesGarniture.Count]; //валидные элементы из выбранных

                for (int k = 0; k < sumGarnitures.Length; k++)
                {
                    sumGarnitures[k] = new GarnitureCommun();
                }
                
                String sumAttribut = null;

                // The group's share of the budget divided by its room count. Example: a share of
                // 77 over 3 rooms gives 25 per room.
                int delS = Math.Abs(delx / group.Count);

                for (int j = 0; j < group.Count; j++) {

                    List<GarnitureCommun> aperturGarnitures = new List<GarnitureCommun>();

                    // Counts are reset for each room, so a room's aperture total is multiplied
                    // only by that room's own element count.
                    int[] countVUGarnitured = new int[validNamesGarniture.Count];

                    for (int k = 0; k < countVUGarnitured.Length; k++)
                    {
                        countVUGarnitured[k] = 0;
                    }

                    List<GarnitureInfo> infs;
                    int countGarnitureInfs;
                    try {
                        ObjectInfo currGarnOfRoom = new ObjectInfo();
                        currGarnOfRoom.Init(group[j].IDObj);

                        infs = currGarnOfRoom.GetGarnitures();
                        countGarnitureInfs = infs.Count;
                    }
                    catch (Exception ex) {
                        throw new AtExceptionXML(ex, i, groupsByGroup[i].nameGroup, (string)group[j].prs["description"], "Ошибка Класса ObjectInfo");
                    }
                    for (int k = 0; k < countGarnitureInfs; k++) {
                        try {
                            if (infs[k].CalculateBy == "aperture") {
                                    bool isadd = false;
                                    for (int UV = 0; UV < aperturGarnitures.Count; UV++) {
                                        if (aperturGarnitures[UV].garniture == infs[k].ElementType) {
                                            aperturGarnitures[UV].calculate_area += infs[k].RealValue;
                                            isadd = true;
                                            break;
                                        }
                                    }
                                    if (!isadd) {
                                        GarnitureCommun unit = new GarnitureCommun();
                                        unit.garniture = infs[k].ElementType;
                                        unit.calculate_area = infs[k].RealValue;
                                        aperturGarnitures.Add(unit);
                                    }

                                continue;
                            }

                            string currentType = infs[k].ElementType;

                            for (int UV = 0; UV < validNamesGarniture.Count; UV++) {
                                if (currentType == validNamesGarniture[UV]) {

                                    if (!sumGarnitures[UV].isModifi) {
                                        sumGarnitures[UV].garniture = infs[k].Garniture;
                                        sumGarnitures[UV].isModifi = true;
                                        sumGarnitures[UV].calculate_area = infs[k].RealValue;
                                        countVUGarnitured[UV]++;
                                    }
                                    else {
                                        double convert = infs[k].RealValue;
                                        convert += sumGarnitures[UV].calculate_area;
                                        sumGarnitures[UV].calculate_area = convert;
                                        countVUGarnitured[UV]++;
                                    }

                                    if (!isAdded) {
                                        isAdded = true;
                                    }

                                    if (!String.IsNullOrEmpty(infs[k].Description) && sumAttribut == null) {
                                        sumAttribut = infs[k].Description;
                                    }

                                    break;
                                }
                            }
                        } catch (Exception ex) {
                            throw new AtExceptionXML(ex, k, groupsByGroup[i].nameGroup, (string)group[j].prs["description"], "Ошибка XML");
                        }
                    }

                    for (int k = 0; k < aperturGarnitures.Count; k++) {
                        for (int UV = 0; UV < sumGarnitures.Length; UV++) {

                            // The aperture type is matched against the text in row 2 of the slot's
                            // name column. The first slot that matches takes the aperture total
                            // times this room's count for that slot.
                            if (generalTable[2, beginCol + 1 + UV * 2].Value == aperturGarnitures[k].garniture) {
                                sumGarnitures[UV].calculate_area += aperturGarnitures[k].calculate_area * countVUGarnitured[UV];
                                break;
                            }
                        }
                    }

                    if (currentPosition + delS < 1000) {
                        currentPosition += delS;
                        progr.SetPosition(currentPosition);
                    }
                }

                if (isAdded) {
                    if (!needFormatTable) {
                        // The header rows are copied once per call, before the first group that
                        // writes.
                        if (needHeaderRow) {
                            for (int dw = 0; dw < range; dw++) {
                                generalTable.Rows.CopyRange(sectionIndexRow, generalTable.Rows.Count, 1, false);
                            }
                        }
                        needFormatTable = true;
                    }

                    generalTable.Rows.CopyRange(rowNameOrNumberIndex, generalTable.Rows.Count, 1, false); //пишем строку

                    int indexRow = generalTable.Rows.Count - 1;

                    generalTable[indexRow, beginCol].Value = groupsByGroup[i].nameGroup;

                    generalTable[indexRow, generalTable.Columns.Count - 1].Value = sumAttribut;

                    // Slots that never matched are left as copied from the template row. Totals
                    // that round to 0 or below show "-".
                    for (int k = 0; k < sumGarnitures.Length; k++) {
                        if (sumGarnitures[k].garniture != null) {
                            generalTable[indexRow, beginCol + 1 + 2 * k].Value = sumGarnitures[k].garniture;
                            double giveValue = Math.Round(sumGarnitures[k].calculate_area, countValuesAfterPoint);
                            generalTable[indexRow, beginCol + 2 + 2 * k].Value = giveValue > 0 ? giveValue.ToString(Util.GetCulture()) : "-";
                        }
                    }
                }
            }

            return needFormatTable;
        }
        #endregion
        #region WriteGroupByGroupUnion
        /// <summary>
        /// Writes one row per room, labelled by byNumbers and vertically centred. Each name column
        /// is merged over every row written by this call and shows the first garniture name seen
        /// for its slot. rowRange is the first row after the header rows: with 30 rows and range 1,
        /// the header row is 30, data starts at 31 and the merge starts at 31. It returns true if
        /// any row was written.
        /// </summary>
        private bool WriteGroupByGroupUnion(List<ObjectCharacter> groups, List<string> garnitures, int beginCol, bool needHeaderRow, int range, int step) {
            if (generalTable == null || groups.Count == 0 || garnitures.Count == 0) {
                return false;
            }

            int rowRange = generalTable.Rows.Count + range;

            bool needFormatTable = false;

            List<string> discribtions = new List<string>();

            for (int i = 0; i < garnitures.Count; i++) {
                discribtions.Add("");
            }

            // Integer share of step per room. Progress is advanced after each room, whether or not
            // that room wrote a row.
            int delx = Math.Abs(step / groups.Count);

            for (int i = 0; i < groups.Count; i++) {
                bool isDataValid = false;

                List<GarnitureInfo> infs;
                int countGarnitureInfs;

                try {
                    ObjectInfo currGarnOfRoom = new ObjectInfo();
                    currGarnOfRoom.Init(groups[i].IDObj);

                    infs = currGarnOfRoom.GetGarnitures();
                    countGarnitureInfs = infs.Count;
                }
                catch (Exception ex) {
                    throw new AtExceptionXML(ex, i, null, (string)groups[i].prs["description"], "Ошибка Класса ObjectInfo");
                }
                bool onceOneObjDescript = false;

                List<GarnitureCommun> aperturGarnitures = new List<GarnitureCommun>();

                int[] countVUGarnitured = new int[garnitures.Count];

                for (int k = 0; k < countVUGarnitured.Length; k++)
                {
                    countVUGarnitured[k] = 0;
                }

                // Per-room totals, one per slot. A new array is created for each room, so every
                // row shows only its own room's sums.
                double[] singleCountVUGarnitured = new double[garnitures.Count];

                for (int k = 0; k < singleCountVUGarnitured.Length; k++)
                {
                    singleCountVUGarnitured[k] = 0d;
                }

                for (int j = 0; j < countGarnitureInfs; j++) {
                    try {
                        if (infs[j].CalculateBy == "aperture") {
                                bool isadd = false;
                                for(int uu = 0; uu < aperturGarnitures.Count; uu++)
                                {
                                    if( aperturGarnitures[uu].garniture == infs[j].ElementType)
                                    {
                                        aperturGarnitures[uu].calculate_area += infs[j].RealValue;
                                        isadd = true;
                                        break;
                                    }
                                }
                                if (!isadd)
                                {
                                    GarnitureCommun unit = new GarnitureCommun();
                                    unit.garniture = infs[j].ElementType;
                                    unit.calculate_area = infs[j].RealValue;
                                    aperturGarnitures.Add(unit);
                                }

                            continue;
                        }

                        string currentType = infs[j].ElementType;

                        for (int k = 0; k < garnitures.Count; k++) {
                            if (currentType == garnitures[k]) {

                                if (!isDataValid) {
                                    if (!needFormatTable) {
                                        needFormatTable = true;
                                        if (needHeaderRow) {
                                            for (int dw = 0; dw < range; dw++) {
                                                generalTable.Rows.CopyRange(sectionIndexRow, generalTable.Rows.Count, 1, false);
                                            }
                                        }
                                    }
                                    isDataValid = true;
                                    // The row is copied from the template on the room's first
                                    // matching element, so rooms without one add no row.
                                    generalTable.Rows.CopyRange(rowNameOrNumberIndex, generalTable.Rows.Count, 1, false);
                                }

                                int writeRow = generalTable.Rows.Count - 1;

                                // Only the first garniture name seen in a slot during the call is
                                // kept. It is written once into the merged cell after all rooms
                                // are done.
                                if (discribtions[k] == null || discribtions[k] == "")
                                {
                                    discribtions[k] = infs[j].Garniture;
                                }

                                singleCountVUGarnitured[k] += infs[j].RealValue;

                                countVUGarnitured[k]++;

                                if (!String.IsNullOrEmpty(infs[j].Description) && !onceOneObjDescript) {
                                    generalTable[writeRow, generalTable.Columns.Count - 1].Value = infs[j].Description;
                                    onceOneObjDescript = true;
                                }

                                break;
                            }
                        }
                    } catch (Exception ex) {
                        throw new AtExceptionXML(ex, j, null, (string)groups[i].prs["description"], "Ошибка XML");
                    }
                }

                if (isDataValid)
                {
                    int rowIndex = generalTable.Rows.Count - 1;

                    generalTable[rowIndex, beginCol].VerticalTextAlign = Pelvira.Geometry.VertTextAlign.Center;

                    switch (byNumbers) {
                        case ChoiceByNumbers.none_number:

                            generalTable[rowIndex, beginCol].Value = (string)groups[i].prs["description"];

                            break;
                        case ChoiceByNumbers.number_and_value:

                            generalTable[rowIndex, beginCol].Value = (string)groups[i].prs["number"] + " " + (string)groups[i].prs["description"];

                            break;
                        case ChoiceByNumbers.only_number:

                            generalTable[rowIndex, beginCol].Value = (string)groups[i].prs["number"];

                            break;
                        default:
                            break;
                    }

                    if (aperturGarnitures.Count > 0)
                    {
                        for (int k = 0; k < aperturGarnitures.Count; k++)
                        {
                            for (int UV = 0; UV < garnitures.Count; UV++)
                            {
                                // As in WriteGroupByGroupSummary, the aperture type is matched
                                // against row 2 of the slot's name column and multiplied by this
                                // room's element count for that slot.
                                if (generalTable[2, beginCol + 1 + UV * 2].Value == aperturGarnitures[k].garniture)
                                {
                                    singleCountVUGarnitured[UV] += aperturGarnitures[k].calculate_area*countVUGarnitured[UV];
                                    break;
                                }
                            }
                        }
                    }


                    // Only value columns are written per row. The name columns are filled after
                    // the loop by the merge.
                    for (int k = 0; k < garnitures.Count; k++)
                    {
                        double giveValue = Math.Round(singleCountVUGarnitured[k], countValuesAfterPoint);
                        generalTable[rowIndex, beginCol + 2 + k * 2].Value = giveValue > 0 ? giveValue.ToString(Util.GetCulture()) : "-";
                    }
                }

                
                if (currentPosition + delx < 1000) {
                    currentPosition += delx;
                    progr.SetPosition(currentPosition + delx);
                }

            }

            if (needFormatTable) {
                
                for (int i = 0; i < garnitures.Count; i++) {

                    // The merge spans the rows written for the group, from rowRange on.
                    Rectangle rM = new Rectangle(beginCol + 1 + i * 2, rowRange, 0, generalTable.Rows.Count - 1 - rowRange);

                    generalTable.Merge(rM);

                    generalTable[rowRange, beginCol + 1 + i * 2].Value = discribtions[i];
                }
            }

            return needFormatTable;
        }
        #endregion
        #region GetDefaultGarnitures
        /// <summary>
        /// Reads the name attribute of each root/garniture_types/garniture element from the System
        /// data path file. Empty names are skipped. It returns null when loading or parsing throws,
        /// or when no names are found, so RegisterForm_Shown handles "no defaults" in one place.
        /// </summary>
        private List<string> getDefaultGarnitures()
        {
            List<string> garnitures = new List<string>();

            XmlDocument xDoc = new XmlDocument();
            // A null resolver stops Load from fetching any external DTD or entity referenced by
            // the file.
            xDoc.XmlResolver = null;

            try {

                xDoc.Load(McContext.GetDataPath(McContext.DataPathType.System));

                XmlNodeList typeGarnitures = xDoc.SelectNodes(@"root/garniture_types/garniture");

                if (typeGarnitures != null) {
                    foreach (XmlElement typeGarniture in typeGarnitures) {
                        if (typeGarniture != null) {
                            string name = typeGarniture.GetAttribute("name");
                            if (!String.IsNullOrEmpty(name)) {
                                garnitures.Add(name);
                            }
                        }
                    }
                }
            }
            catch (Exception) {
                return null;
            }

            if (garnitures.Count != 0) {
                return garnitures;
            }

            return null;
        }
        #endregion
        #region OtherClickEvents
        private void button1_Click(object sender, EventArgs e)
        {
            // button1 has DialogResult Cancel set in the layout code, so closing here makes
            // ShowForm return false.
            this.Close();
        }
        private void Help_Click(object sender, EventArgs e)
        {
            McContext.CallHelp("MCS_HELP_SPDS_TABLE_ROOMS_DLG", this.Handle);
        }

        private void Options_Click(object sender, EventArgs e)
        {
            McParamManager.CallOptions("17000", this);
        }

        private void RegisterForm_FormClosed(object sender, FormClosedEventArgs e)
        {

        }
        #endregion
        #region ActionWithComparer
        /// <summary>
        /// Wraps a failure while reading garnitures together with the loop index, group name, room
        /// description and a short text. Its Message is taken from the inner exception, so
        /// button5_Click's "bad template" check sees the inner message.
        /// </summary>
        private class AtExceptionXML : Exception
        {
            public int numberIterInfs;
            public string nameGroup;
            public string nameObject;
            public string errMsg;

            public AtExceptionXML( Exception ex, int numIterInfs, string nGroup,string nObject, string msg) :
                base(ex.Message, ex )
            {
                numberIterInfs = numIterInfs;
                nameGroup = nGroup;
                nameObject = nObject;
                errMsg = msg;
            }
        };
        #endregion
        /// <summary>
        /// Inserts compareObj into a list already sorted by the key that byNums selects:
        /// description, number, or number, a space and description for any other value. An empty
        /// key is appended at the end, and a non-empty key goes before the first empty one. It
        /// reads properties[j] before any bounds check, so the list must not be empty.
        /// </summary>
        public static void actComparerPrps(List<ObjectCharacter> properties, ObjectCharacter compareObj, RegisterForm.ChoiceByNumbers byNums)
        {
            int j = 0;

            while (true) {
                switch (byNums) {
                    case RegisterForm.ChoiceByNumbers.none_number:
                        if (String.IsNullOrEmpty((string)compareObj.prs["description"])) {
                            properties.Add(compareObj);
                            return;
                        }
                        if (String.IsNullOrEmpty((string)properties[j].prs["description"])) {
                            properties.Insert(j, compareObj);
                            return;
                        }
                        if (Util.CompareStrDigit((string)compareObj.prs["description"], (string)properties[j].prs["description"]) < 0) {
                            properties.Insert(j, compareObj);
                            return;
                        }
                        if (j == properties.Count - 1) {
                            properties.Add(compareObj);
                            return;
                        }
                        break;
                    case RegisterForm.ChoiceByNumbers.only_number:
                        if (String.IsNullOrEmpty((string)compareObj.prs["number"])) {
                            properties.Add(compareObj);
                            return;
                        }
                        if (String.IsNullOrEmpty((string)properties[j].prs["number"])) {
                            properties.Insert(j, compareObj);
                            return;
                        }
                        if (Util.CompareStrDigit((string)compareObj.prs["number"], (string)properties[j].prs["number"]) < 0) {
                            properties.Insert(j, compareObj);
                            return;
                        }
                        if (j == properties.Count - 1) {
                            properties.Add(compareObj);
                            return;
                        }
                        break;
                    default:
                        // The joined key always contains the space, so the IsNullOrEmpty checks in
                        // this case never match. Entries lacking both values are ordered by
                        // CompareStrDigit like any other.
                        string compareStr = (string)compareObj.prs["number"] + " " + (string)compareObj.prs["description"];
                        string properytiStr = (string)properties[j].prs["number"] + " " + (string)properties[j].prs["description"];
                        if (String.IsNullOrEmpty(compareStr)) {
                            properties.Add(compareObj);
                            return;
                        }
                        if (String.IsNullOrEmpty(properytiStr)) {
                            properties.Insert(j, compareObj);
                            return;
                        }
                        // Example: inserting "2" into ["1", "3"]. At j=0, "2" is not ranked below
                        // "1" and j is not the last index. At j=1, "2" ranks below "3" and is
                        // inserted there, giving ["1", "2", "3"], if CompareStrDigit orders these
                        // digits numerically.
                        if (Util.CompareStrDigit(compareStr, properytiStr) < 0) {
                            properties.Insert(j, compareObj);
                            return;
                        }
                        if (j == properties.Count - 1) {
                            properties.Add(compareObj);
                            return;
                        }
                        break;
                }
                j++;
            }
        }

        private void RegisterForm_Load(object sender, EventArgs e)
        {

        }

        #region Default
        public bool SetValues(List<ExValue> vls)
        {
            // Values passed through the generic interface are refused, since this dialog takes its
            // input only from SetObjects.
            return false;
        }

        public List<ExValue> GetValues()
        {
            return null;
        }
        protected override void WndProc(ref Message m)
        {
            const int WM_HELP = 0x0053;

            // WM_HELP (0x0053) is the Windows help request. The dialog opens its help topic and
            // marks the message handled, so base processing is skipped.
            if (m.Msg == WM_HELP)
            {
                Help_Click(null, null);
                m.Result = new IntPtr(1);
                return;
            }
            base.WndProc(ref m);
        }
        #endregion
        protected override void Dispose(bool disposing) {
            if (disposing) {
                // Detaches the shared image list that RegisterForm_Shown assigned before the
                // controls are disposed.
                toolStrip1.ImageList = null;
            }
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component_Designer

        private IContainer components = null;

        /// <summary>
        /// comboBox1 chooses the floor mode, comboBox2 apartment grouping, comboBox3 the group mode
        /// and comboBox4 the numbering. checkedListBox1 lists the element types, button5 builds the
        /// table and button1 cancels.
        /// </summary>
        private GroupBox groupBox1;
        private GroupBox groupBox3;
        private McToolStrip toolStrip1;
        private ToolStripButton Help;
        private ToolStripButton Options;
        private Label label4;
        private ComboBox comboBox4;
        private Label label3;
        private ComboBox comboBox3;
        private Label label2;
        private ComboBox comboBox2;
        private Label label1;
        private ComboBox comboBox1;
        private Button button5;
        private CheckedListBox checkedListBox1;
        private Button button1;
        private SplitContainer splitContainer1;
        private Panel panel1;
        private ProgressBar progressBar1;

        /// <summary>
        /// Builds the same control tree as McInitializeComponent, but resolves resources with a
        /// plain ComponentResourceManager.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RegisterForm));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBox4 = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBox3 = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.checkedListBox1 = new System.Windows.Forms.CheckedListBox();
            this.toolStrip1 = new Renlelia.GUI.Controls.McToolStrip();
            this.Help = new System.Windows.Forms.ToolStripButton();
            this.Options = new System.Windows.Forms.ToolStripButton();
            this.button5 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panel1 = new System.Windows.Forms.Panel();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.groupBox1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.comboBox4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.comboBox3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.comboBox2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.comboBox1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // comboBox4
            // 
            resources.ApplyResources(this.comboBox4, "comboBox4");
            this.comboBox4.BackColor = System.Drawing.SystemColors.Window;
            this.comboBox4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox4.FormattingEnabled = true;
            this.comboBox4.Items.AddRange(new object[] {
            resources.GetString("comboBox4.Items"),
            resources.GetString("comboBox4.Items1"),
            resources.GetString("comboBox4.Items2")});
            this.comboBox4.Name = "comboBox4";
            this.comboBox4.SelectedIndexChanged += new System.EventHandler(this.comboBox4_SelectedIndexChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // comboBox3
            // 
            resources.ApplyResources(this.comboBox3, "comboBox3");
            this.comboBox3.BackColor = System.Drawing.SystemColors.Window;
            this.comboBox3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox3.FormattingEnabled = true;
            this.comboBox3.Items.AddRange(new object[] {
            resources.GetString("comboBox3.Items"),
            resources.GetString("comboBox3.Items1"),
            resources.GetString("comboBox3.Items2")});
            this.comboBox3.Name = "comboBox3";
            this.comboBox3.SelectedIndexChanged += new System.EventHandler(this.comboBox3_SelectedIndexChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // comboBox2
            // 
            resources.ApplyResources(this.comboBox2, "comboBox2");
            this.comboBox2.BackColor = System.Drawing.SystemColors.Window;
            this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox2.FormattingEnabled = true;
            this.comboBox2.Items.AddRange(new object[] {
            resources.GetString("comboBox2.Items"),
            resources.GetString("comboBox2.Items1")});
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.SelectedIndexChanged += new System.EventHandler(this.comboBox2_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // comboBox1
            // 
            resources.ApplyResources(this.comboBox1, "comboBox1");
            this.comboBox1.BackColor = System.Drawing.SystemColors.Window;
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            resources.GetString("comboBox1.Items"),
            resources.GetString("comboBox1.Items1"),
            resources.GetString("comboBox1.Items2")});
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.checkedListBox1);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // checkedListBox1
            // 
            this.checkedListBox1.CheckOnClick = true;
            resources.ApplyResources(this.checkedListBox1, "checkedListBox1");
            this.checkedListBox1.FormattingEnabled = true;
            this.checkedListBox1.Name = "checkedListBox1";
            // 
            // toolStrip1
            // 
            this.toolStrip1.BackColor = System.Drawing.SystemColors.Control;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Help,
            this.Options});
            this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Location = new System.Drawing.Point(12, 290);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // Help
            // 
            this.Help.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.Help, "Help");
            this.Help.Name = "Help";
            this.Help.Click += new System.EventHandler(this.Help_Click);
            // 
            // Options
            // 
            this.Options.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.Options, "Options");
            this.Options.Name = "Options";
            this.Options.Click += new System.EventHandler(this.Options_Click);
            // 
            // button5
            // 
            resources.ApplyResources(this.button5, "button5");
            this.button5.Name = "button5";
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new System.EventHandler(this.button5_Click);
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.groupBox1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.groupBox3);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.splitContainer1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // progressBar1
            // 
            this.progressBar1.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Step = 1;
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            // 
            // RegisterForm
            // 
            this.AcceptButton = this.button5;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.button1;
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button5);
            this.Controls.Add(this.toolStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RegisterForm";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.RegisterForm_Load);
            this.Shown += new System.EventHandler(this.RegisterForm_Shown);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RegisterForm_FormClosed);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// The constructor calls this layout. McCompResMan resolves every text and setting in
        /// McContext's culture, with a fallback, and the combo items are added here before the
        /// constructor selects the stored indexes.
        /// </summary>
        private void McInitializeComponent() {
            McCompResMan resources = new McCompResMan(typeof(RegisterForm));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBox4 = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBox3 = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.checkedListBox1 = new System.Windows.Forms.CheckedListBox();
            this.toolStrip1 = new Renlelia.GUI.Controls.McToolStrip();
            this.Help = new System.Windows.Forms.ToolStripButton();
            this.Options = new System.Windows.Forms.ToolStripButton();
            this.button5 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panel1 = new System.Windows.Forms.Panel();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.groupBox1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.comboBox4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.comboBox3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.comboBox2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.comboBox1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // comboBox4
            // 
            resources.ApplyResources(this.comboBox4, "comboBox4");
            this.comboBox4.BackColor = System.Drawing.SystemColors.Window;
            this.comboBox4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox4.FormattingEnabled = true;
            this.comboBox4.Items.AddRange(new object[] {
            resources.GetString("comboBox4.Items"),
            resources.GetString("comboBox4.Items1"),
            resources.GetString("comboBox4.Items2")});
            this.comboBox4.Name = "comboBox4";
            this.comboBox4.SelectedIndexChanged += new System.EventHandler(this.comboBox4_SelectedIndexChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // comboBox3
            // 
            resources.ApplyResources(this.comboBox3, "comboBox3");
            this.comboBox3.BackColor = System.Drawing.SystemColors.Window;
            this.comboBox3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox3.FormattingEnabled = true;
            this.comboBox3.Items.AddRange(new object[] {
            resources.GetString("comboBox3.Items"),
            resources.GetString("comboBox3.Items1"),
            resources.GetString("comboBox3.Items2")});
            this.comboBox3.Name = "comboBox3";
            this.comboBox3.SelectedIndexChanged += new System.EventHandler(this.comboBox3_SelectedIndexChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // comboBox2
            // 
            resources.ApplyResources(this.comboBox2, "comboBox2");
            this.comboBox2.BackColor = System.Drawing.SystemColors.Window;
            this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox2.FormattingEnabled = true;
            this.comboBox2.Items.AddRange(new object[] {
            resources.GetString("comboBox2.Items"),
            resources.GetString("comboBox2.Items1")});
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.SelectedIndexChanged += new System.EventHandler(this.comboBox2_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // comboBox1
            // 
            resources.ApplyResources(this.comboBox1, "comboBox1");
            this.comboBox1.BackColor = System.Drawing.SystemColors.Window;
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            resources.GetString("comboBox1.Items"),
            resources.GetString("comboBox1.Items1"),
            resources.GetString("comboBox1.Items2")});
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.checkedListBox1);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // checkedListBox1
            // 
            this.checkedListBox1.CheckOnClick = true;
            resources.ApplyResources(this.checkedListBox1, "checkedListBox1");
            this.checkedListBox1.FormattingEnabled = true;
            this.checkedListBox1.Name = "checkedListBox1";
            // 
            // toolStrip1
            // 
            this.toolStrip1.BackColor = System.Drawing.SystemColors.Control;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Help,
            this.Options});
            this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Location = new System.Drawing.Point(12, 290);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // Help
            // 
            this.Help.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.Help, "Help");
            this.Help.Name = "Help";
            this.Help.Click += new System.EventHandler(this.Help_Click);
            // 
            // Options
            // 
            this.Options.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.Options, "Options");
            this.Options.Name = "Options";
            this.Options.Click += new System.EventHandler(this.Options_Click);
            // 
            // button5
            // 
            resources.ApplyResources(this.button5, "button5");
            this.button5.Name = "button5";
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new System.EventHandler(this.button5_Click);
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.groupBox1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.groupBox3);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.splitContainer1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // progressBar1
            // 
            this.progressBar1.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Step = 1;
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            // 
            // RegisterForm
            // 
            this.AcceptButton = this.button5;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.button1;
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button5);
            this.Controls.Add(this.toolStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RegisterForm";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.RegisterForm_Load);
            this.Shown += new System.EventHandler(this.RegisterForm_Shown);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RegisterForm_FormClosed);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Each lookup first tries McContext's culture and falls back to the default lookup when
        /// that throws. ApplyResources ignores the culture argument: it tries McContext's culture,
        /// then the invariant culture, and if both throw the control keeps its values from the
        /// layout code.
        /// </summary>
        private class McCompResMan : ComponentResourceManager
        {
            /// <summary>
            /// Read on every lookup, so a change of McContext's culture affects resources loaded
            /// afterwards.
            /// </summary>
            private System.Globalization.CultureInfo Culture { get { return McContext.GetCulture(); } }

            public McCompResMan(Type t) : base(t) { }
            public override object GetObject(string name) {
                try {
                    return base.GetObject(name, Culture);
                } catch { }
                return base.GetObject(name);
            }

            public System.IO.UnmanagedMemoryStream GetStream(string name) {
                try {
                    return base.GetStream(name, Culture);
                } catch { }
                return base.GetStream(name);
            }

            public override string GetString(string name)
            {
                try {
                    return base.GetString(name, Culture);
                } catch { }
                return base.GetString(name);
            }
            public override void ApplyResources(object value, string objectName, System.Globalization.CultureInfo culture) {
                try {
                    base.ApplyResources(value, objectName, Culture);
                } catch {
                    try {
                        base.ApplyResources(value, objectName, System.Globalization.CultureInfo.InvariantCulture);
                    } catch { }
                }
            }
        }
        #endregion
    }
}
