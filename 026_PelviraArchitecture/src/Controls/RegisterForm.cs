/*
 * Builds a room finishing table in a modal dialog. RoomsTable, or a caller using SetObjects,
 * gathers rooms from the selection, including rooms reached through selected annotations, and
 * stores each room's properties and parsed garniture XML. When the form is shown, a checked list
 * is filled with finishing element types: configured defaults found in the rooms first, then any
 * other types, sorted. The build button loads a template table, finds its keyword cells and widens
 * the header to two columns per checked type. It then groups rooms with Grouper by floor,
 * apartment type and group, and writes rows by copying template rows through WriteGroup,
 * StartGroup, WriteGroupByGroupSummary or WriteGroupByGroupUnion. The finished table sits in
 * generalTable for GetTable or GetParameter, and progress runs from 0 to 1000 through the shared
 * currentPosition field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.Symbols.Tables;
using Pelvira.Text.RTF;

using Pelvira.Architecture;
using Pelvira.Architecture.Controls;

using Pelvira.WinForms;

using System.Xml;
using Renlelia.GUI.Controls;
using Pelvira.Architecture.Properties;

namespace Pelvira.Architecture.Controls
{
    /// <summary>
    /// Описывает полезные функции и проперти
    /// </summary>

    public class RegisterForm : Form, IMgdDialog
    {
        /// <summary>
        /// Windows help message number (WM_HELP, sent on F1). WndProc catches it and opens this
        /// dialog's help page instead of letting the base form handle it.
        /// </summary>
        private const int WM_HELP = 0x0053;
        /// <summary>
        /// The three layout choices and the apartment flag are seeded from MemoryForRegistrTable in
        /// the constructor. Each combo box handler writes its new value back there, so the last
        /// choices carry over to the next dialog.
        /// </summary>
        private ChoiceByFloor byFloor;
        private ChoiceByGroup byGroup;
        private ChoiceByNumbers byNumbers;
        private RealModify mod;
        /// <summary>
        /// The table under construction. button5_Click creates it, and sets it back to null when
        /// any exception reaches its catch. GetTable and GetParameter hand it out. WriteGroup and
        /// WriteGroupByGroupUnion return false while it is null.
        /// </summary>
        private McTable generalTable = null;
        /// <summary>
        /// Number of decimal digits given to Math.Round for every value written into the table. It
        /// is replaced from a stored integer parameter at the start of each build.
        /// </summary>
        private int countValuesAfterPoint = 1;
        /// <summary>
        /// One parsed document per room whose mc_garniture property is non-empty. Only
        /// RegisterForm_Shown reads these, to collect element types for the checked list.
        /// </summary>
        private List<XmlDocument> xDocs = new List<XmlDocument>();
        /// <summary>
        /// One entry per McRoom accepted by SetObjects, holding its object properties and id. All
        /// grouping and row writing start from this list.
        /// </summary>
        private List<ObjectCharacter> propsObjs = new List<ObjectCharacter>();
        private bool isGroupAppartment;
        /// <summary>
        /// Template keyword positions stay -1 until button5_Click finds them. Some are looked up
        /// after the floor column or the section row has already been deleted, so each index
        /// describes the table as it was at the moment of its lookup.
        /// </summary>
        private int headerFloorIndexColumn = -1;
        private int headerNameOrNumberIndexColumn = -1, headerNameOrNumberIndexRow = -1;
        private int headerElementNameIndexColumn = -1, headerElementNameIndexRow = -1;
        private int headerPerimeterOrSquareIndexColumn = -1;
        private int sectionIndexRow = -1;
        /// <summary>
        /// Prototype rows: the section row is copied for each group header, and the room row is
        /// copied for each written room or group. Copies are appended at the bottom of the table,
        /// and the prototypes are deleted once writing ends.
        /// </summary>
        private int rowFloorIndexRow = -1;
        private int rowElementFurnitureIndex = -1;
        private int rowNameOrNumberIndex = -1;
        /// <summary>
        /// Shared progress counter. button5_Click sets it to 30. The writers add their step and
        /// push it to progr, usually only while the total stays below 1000.
        /// </summary>
        private int currentPosition;
        /// <summary>
        /// Every row that holds the keyword. findAllNamedElements scans column by column, so one
        /// row can be listed more than once if the keyword appears in several of its columns.
        /// </summary>
        private int[] headerNameOrNumberIndexesRows;
        private int[] headerElementNameIndexesRows;
        private McsProgress progr;
        /// <summary>
        /// Element type names shown in the checked list. It is built in RegisterForm_Shown and
        /// stays null when there is no default list and no room has a non-aperture element.
        /// </summary>
        private List<string> namesGarnitures;
        public RegisterForm()
        {
            // Restores the choices made in the previous dialog before the controls exist. The
            // combo boxes below are then set from these fields.
            byFloor = MemoryForRegistrTable.byFloor;
            byGroup = MemoryForRegistrTable.byGroup;
            byNumbers = MemoryForRegistrTable.byNumbers;
            isGroupAppartment = MemoryForRegistrTable.byApprrtment;
            this.Icon = McContext.MainIcon;
            McInitializeComponent();
            // Setting SelectedIndex raises SelectedIndexChanged whenever the index changes, and
            // each handler writes the value back to MemoryForRegistrTable. When comboBox3 selects
            // group, its handler forces comboBox4 to 0, which resets byNumbers to none_number. So
            // the next line also selects 0.
            comboBox1.SelectedIndex = (int)byFloor;
            comboBox3.SelectedIndex = (int)byGroup;
            // comboBox2 index 0 means no apartment grouping and index 1 means grouping, matching
            // comboBox2_SelectedIndexChanged.
            comboBox2.SelectedIndex = isGroupAppartment ? 1 : 0;
            comboBox4.SelectedIndex = (int)byNumbers;
            // The common data path is combined with the RoomReg folder name to build the
            // RealModify helper, which receives this form as well.
            string dataPath = McContext.GetDataPath(McContext.DataPathType.Common);
            mod = new RealModify(dataPath + "\\RoomReg", this);
        }
        /// <summary>
        /// Показывает форму модальным окном
        /// </summary>
        /// <param name="parent">Форма, родительская данному диалогу</param>
        /// <returns>Если true - нажата кнопка OK, если false - диалог закрыт кнопкой отмены или
        /// крестиком</returns>
        public bool ShowForm(IWin32Window parent)
        {
            // Only the OK result counts as success. button5_Click sets it after a successful
            // build; Cancel, the close box and a failed build all yield false.
            return DialogResult.OK == ShowDialog(parent);
        }

        /// <summary>
        /// Accepts any parameter name and value without storing anything, and always reports
        /// success.
        /// </summary>
        public bool SetParameter(string name, object val)
        {
            return true;
        }

        /// <summary>
        /// The only parameter with an effect is WIdTable, and only once a table has been built: the
        /// table is placed in the document. The return value is always null, whatever the name.
        /// </summary>
        public object GetParameter(string name)
        {
            if (name == "WIdTable" && generalTable != null)
            {
                generalTable.PlaceObject(McEntity.PlaceFlags.Normal); //ПОСТАВИТЬ ТАБЛИЦУ
            }
            return null;
        }

        /// <summary>
        /// Exposes the native window handle of the form.
        /// </summary>
        public IntPtr GetHandle()
        {
            return Handle;
        }

        public void SetUndoPoint(McUndoPoint UndoService)
        {
        }

        /// <summary>
        /// Clearing the dialog disposes the form, so it cannot be shown again afterwards.
        /// </summary>
        public void Clear()
        {
            Dispose();
        }

        /// <summary>
        /// No events are handled; false is returned for every event.
        /// </summary>
        public bool OnEvent(int Event, object param1, object param2)
        {
            return false;
        }


        /// <summary>
        /// Command entry point: asks the user to select objects, runs the dialog, and places the
        /// resulting table on OK.
        /// </summary>
        public static void RoomsTable()
        {
            McObjectId[] ids = McObjectManager.SelectObjects(Resources.SelectRooms_Prompt);
            // A cancelled or empty selection ends the command before any form is created.
            if (ids == null || ids.Length == 0) return;

            RegisterForm form = new RegisterForm();
            var objs = new List<McObjectId>(ids);
            // SetObjects must run before ShowDialog, because RegisterForm_Shown builds the checked
            // list from the xDocs that SetObjects fills.
            form.SetObjects(objs);

            if (DialogResult.OK == form.ShowDialog(McContext.MainWindow()))
            {
                // GetTable returns null when the build failed, because button5_Click clears
                // generalTable in its catch.
                var table = form.GetTable();
                if (table != null)
                {
                    table.PlaceObject(McEntity.PlaceFlags.Normal);
                }
            }
            // The form is disposed here by the caller, since ShowDialog leaves a closed modal form
            // undisposed.
            form.Dispose();

        }

        /// <summary>
        /// Задает объекты для обработки
        /// </summary>
        /// <param name="objects">Объекты</param>
        /// <returns>true в случае успешного завершения, false в аварийном</returns>
        public bool SetObjects(List<McObjectId> objects)
        {
            // Resolves the selection, including rooms linked to selected annotations, into McRoom
            // objects. An empty result returns false and leaves propsObjs and xDocs untouched.
            var rooms = GetRoomsFromIDObjs(objects);
            if (rooms == null || rooms.Count == 0) return false;

            foreach (var objID in rooms)
            {
                try
                {
                    var prop = objID.DbEntity;
                    // Entities that are missing or not McRoom are skipped without affecting the
                    // result.
                    if (prop == null || !prop.IsKindOf(typeof(McRoom))) continue;
                    ObjectCharacter stObj = new ObjectCharacter();
                    stObj.prs = prop.GetProperties(McProperties.PropertyType.Object);
                    stObj.IDObj = objID.ID;
                    // The room is recorded before its garniture XML is parsed, so a room whose XML
                    // fails still stays in propsObjs.
                    propsObjs.Add(stObj);
                    string garns = (string)stObj.prs["mc_garniture"];
                    try
                    {
                        if (!string.IsNullOrEmpty(garns))
                        {
                            var xml = new XmlDocument();
                            // A null XmlResolver stops LoadXml from resolving external references
                            // in the stored string.
                            xml.XmlResolver = null;
                            xml.LoadXml(garns);
                            xDocs.Add(xml);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The first room with unparsable garniture XML ends the whole call with
                        // false. Rooms handled before it, and this room's properties, remain
                        // stored.
                        return false;
                    }
                }
                catch (Exception ex)
                {
                }
            }
            return true;
        }

        public IMgdDialog createEntity(string typeEntity, List<object> objs)
        {
            // This dialog creates no entities; every request returns null.
            return null;
        }

        


        //====== КАСТОМНАЯ: формирование списка помещений в виде таблицы    
        private void comboBox4_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The combo item index is cast straight to ChoiceByNumbers, so the item order in the
            // resources must match the enum order.
            byNumbers = (ChoiceByNumbers)comboBox4.SelectedIndex;
            MemoryForRegistrTable.byNumbers = byNumbers;
        }


        /// <summary>
        /// Сортирует &amp; Фильтрует объекты по типу: Помещение -> Отдельно &amp; Связанные аннотации (Имя, Номер, Площадь, Отделка)
        /// </summary>
        /// <param name="objects">An original input objects.</param>
        /// <returns>Отфильтрованные Помещения из Исходного списка объектов</returns>
        static public Dictionary<McObjectId, McRoom> GetRoomsDictFromIDObjs(List<McObjectId> objects)
        {
            // Keyed by object id, so a room selected directly and also reached through an
            // annotation is stored once.
            Dictionary<McObjectId, McRoom> rooms = new Dictionary<McObjectId, McRoom>();
            List<McDbEntity> anotacionsFromObjects = new List<McDbEntity>();

            foreach (var oneObj in objects)
            {
                //Здесь работаем с заходом по примитивам
                var castedObject = oneObj.GetObject();
                if (castedObject != null)
                {
                    // Objects that cast to McRoom are rooms. Everything else that is an McDbEntity
                    // is kept as an annotation candidate and checked in the second pass.
                    var cstObj = castedObject.Cast<McRoom>();
                    if (cstObj != null)
                    {
                        if (!rooms.ContainsKey(oneObj))
                        {
                            rooms.Add(oneObj, cstObj);
                        }
                    }
                    else
                    {
                        var cstTextObj = oneObj.GetObject().Cast<McDbEntity>();
                        if (cstTextObj != null)
                        {
                            anotacionsFromObjects.Add(cstTextObj);
                        }
                    }
                }
            }

            // With no candidates left, only the directly selected rooms are returned.
            if (anotacionsFromObjects.Count == 0) return rooms;

            foreach (var anotacion in anotacionsFromObjects)
            {
                // Only candidates that cast to McAnnotation are followed. Each reference item's
                // source that is a room is added unless its id is already present.
                var McRoomAnotation = anotacion.Cast<McAnnotation>();
                if (McRoomAnotation != null)
                {
                    var items = anotacion.ReferenceItems;
                    if (items != null && items.Count != 0)
                    {
                        foreach (McReferenceItem item in items)
                        {
                            var cstRoomObj = item.Source.GetObject().Cast<McRoom>();
                            if (cstRoomObj != null)
                            {
                                if (!rooms.ContainsKey(item.Source))
                                {
                                    rooms.Add(item.Source, cstRoomObj);
                                }
                            }
                        }
                    }
                }
            }

            return rooms;
        }

        /// <summary>
        /// Сортирует объекты по типу с Фильтрацией Помещений
        /// </summary>
        /// <param name="objects"></param>
        /// <returns>IDs of Original Objects. Если в выбранных объектах содержались связанные аннотации, 
        /// унвыбирает аннотации, т.к. их свойства также учитываются при формировании XML таблицы</returns>
        static public List<McObjectId> GetOriginalRooms(List<McObjectId> objects)
        {
            // Returns only the ids of rooms, including those reached through annotations. The
            // annotations themselves are dropped from the result.
            Dictionary<McObjectId, McRoom> roomsDict = GetRoomsDictFromIDObjs(objects);

            List<McObjectId> roomIDs = new List<McObjectId>(roomsDict.Count);
            foreach (var IdRoom in roomsDict.Keys)
            {
                roomIDs.Add(IdRoom);
            }
            return roomIDs;
        }

        /// <summary>
        /// Сортирует объекты по типу с Фильтрацией Помещений
        /// </summary>
        /// <param name="objects">An original input objects.</param>
        /// <returns>Отфильтрованные Помещения из Исходного списка объектов</returns>
        static public List<McRoom> GetRoomsFromIDObjs(List<McObjectId> objects)
        {
            // Same filtering as GetRoomsDictFromIDObjs, but returns the room objects without their
            // ids.
            Dictionary<McObjectId, McRoom> rooms = GetRoomsDictFromIDObjs(objects);
            List<McRoom> arrObjs = new List<McRoom>(rooms.Count);

            foreach (var room in rooms.Values)
            {
                arrObjs.Add(room);
            }
            return arrObjs;
        }

        private void RegisterForm_Shown(object sender, EventArgs e)
        {
            ImageList imgList = McContext.CommonImageList;
            // The toolbar uses the application's common image list, which Dispose detaches again.
            toolStrip1.ImageList = imgList;
            toolStrip1.Renderer = new ToolStripSystemRendererWithoutLine();
            Help.ImageIndex = 0;
            Options.ImageIndex = 72;

         
            // Default element types come from the garniture configuration file, in file order, or
            // null if the file cannot be read or lists none.
            namesGarnitures = getDefaultGarnitures();
            // One flag per default type, starting true. A default that no room uses keeps its flag
            // and is removed below.
            List<bool> deletecurrGarns = new List<bool>();
            if (namesGarnitures != null)
            {
                for (int i = 0; i < namesGarnitures.Count; ++i)
                {
                    deletecurrGarns.Add(true);
                }
            }   
            List<string> currGarns = new List<string>();
            for (int i = 0; i < xDocs.Count; ++i)
            {
                // Only rooms with a root/garniture node contribute element types.
                XmlNode garnitureNode = xDocs[i].SelectSingleNode("root/garniture");
                if (garnitureNode != null) // если добавлена отделка по конструктивам
                {
                    XmlNodeList elements = garnitureNode.SelectNodes("element");
                    if (elements != null)
                    {
                        foreach (XmlNode elem in elements)
                        {
                            // инициализируем информацию об отделке
                            McXmlPropertySrc prs = new McXmlPropertySrc();
                            prs.init(elem);
                            var elementType = (string)prs.ObjectProperties["element_type"];
                            if (elementType != null)
                            {
                                // Aperture-based entries are not types of their own; their values
                                // are folded into other types when rows are written.
                                if ((string)prs.ObjectProperties["calculate_by"] == "aperture") // то есть по одному из четырех конструктивов
                                {
                                    continue;
                                }
                                bool isDefault = false;
                                if (namesGarnitures != null)
                                {
                                    // A type that matches a default clears that default's deletion
                                    // flag and is not treated as an extra.
                                    for (int j = 0; j < namesGarnitures.Count; ++j)
                                    {
                                        if (namesGarnitures[j] == elementType)
                                        {
                                            isDefault = true;
                                            deletecurrGarns[j] = false;
                                            break;
                                        }
                                    }
                                }
                                if (!isDefault)
                                {
                                    // Adds the type to currGarns only if it is not already there.
                                    // Example: with currGarns holding A and B, the type B stops at
                                    // j = 1, while the type C passes j = 0 and j = 1 and is
                                    // appended when j reaches the last index.
                                    for (int j = 0; ; ++j)
                                    {
                                        if (currGarns.Count == 0)
                                        {
                                            currGarns.Add(elementType);
                                            break;
                                        }
                                        if (elementType == currGarns[j])
                                        {
                                            break;
                                        }
                                        if (j == currGarns.Count - 1)
                                        {
                                            currGarns.Add(elementType);
                                            break;
                                        }
                                    }
                                }
                            }
                        }// конец foreach
                    }
                }
            }
            if (currGarns.Count > 0)
            {
                // SorterInAlphStr needs at least one entry, which the Count check guarantees.
                currGarns = SorterInAlphStr(currGarns);
            }
            if (namesGarnitures != null)
            {
                // Walking backwards keeps each remaining flag index aligned with its name while
                // items are removed.
                for (int i = namesGarnitures.Count - 1; i >= 0; --i)
                {
                    if (deletecurrGarns[i])
                    {
                        namesGarnitures.RemoveAt(i);
                    }
                }
            }
            // Resulting order: the used defaults in configuration order, followed by the sorted
            // extra types. Without a defaults file the extras alone are used; with neither, the
            // list is left empty.
            if (namesGarnitures != null && currGarns.Count > 0)
            {
                namesGarnitures.AddRange(currGarns);
            }
            else if (namesGarnitures == null)
            {
                if (currGarns.Count > 0)
                {
                    namesGarnitures = currGarns;
                }
                else
                {
                    return;
                }
            }
            // Every listed type starts checked, so an immediate build includes all of them.
            for (int i = 0; i < namesGarnitures.Count; ++i)
            {
                checkedListBox1.Items.Add(namesGarnitures[i]);
                checkedListBox1.SetItemCheckState(checkedListBox1.Items.Count - 1, CheckState.Checked);
            }
        }


        /// <summary>
        /// Scans column by column, top to bottom, and reports the column or the row of the first
        /// cell whose value equals the keyword. It returns -1 for an empty table, when no cell
        /// matches, or when any access throws.
        /// </summary>
        public static int findNamedElement(string namedElement, McTable table, bool isColumn)
        {
            try
            {
                int numRows = table.Rows.Count;
                if (numRows <= 0) return -1;

                int numColumns = table.Columns.Count;
                if (numColumns <= 0) return -1;
                for (int j = 0; j < numColumns; ++j)
                {
                    for (int i = 0; i < numRows; ++i)
                    {
                        if (table[i, j].Value == namedElement) // Будешь вставлять ключевое слово в таблицу, помни - оно регистрозависимо
                        {
                            return isColumn ? j : i;
                        }
                    }
                }
                return -1;
            }
            catch (Exception ex)
            {
                return -1;
            }
        }


        /// <summary>
        /// Same scan as findNamedElement, but gathers the row or column of every matching cell in
        /// scan order. It returns an empty array when nothing matches, and null for an empty table
        /// or a thrown exception.
        /// </summary>
        public static int[] findAllNamedElements(string namedElement, McTable table, bool isColumn)
        {
            try
            {
                var resultsDoubled = new List<int>(2); // Ищем хедер строки в таблице (строки всегда бывают две)
                int numRows = table.Rows.Count;
                if (numRows <= 0) return null;

                int numColumns = table.Columns.Count;
                if (numColumns <= 0) return null;
                for (int j = 0; j < numColumns; ++j)
                {
                    for (int i = 0; i < numRows; ++i)
                    {
                        if (table[i, j].Value == namedElement) // Будешь вставлять ключевое слово в таблицу, помни - оно регистрозависимо
                        {
                            resultsDoubled.Add(isColumn ? j : i);
                        }
                    }
                }
                return resultsDoubled.ToArray();
            }
            catch (Exception ex)
            {
                return null;
            }
        }


        private void button5_Click(object sender, EventArgs e)
        {
            try
            {
                    // At least one checked type is needed, because each checked type becomes a
                    // pair of table columns.
                    if (checkedListBox1.CheckedItems.Count == 0)
                    {
                        MessageBox.Show(RoomsTableResources.Message_NoSelectedFinishingItems, Resources.Warning, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }
                    var table = new McTable();
                    // When the stored parameter holds a long, it is used as the id of a template
                    // table to load. A failed load returns quietly and leaves the dialog open. If
                    // the parameter is not a long, the table stays empty and the first keyword
                    // check fails as a bad template.
                    var tableTemplate = McParamManager.GetParam(20670);
                    if (tableTemplate is long)
                    {
                        if (!table.LoadFromBase((Int64)tableTemplate)) return;
                    }
                    generalTable = table;
                    // Read at build time, so changes made through the Options button apply to the
                    // next build.
                    countValuesAfterPoint = McParamManager.GetInt32Param(19630);
                    progr = McContext.GetProgress();
                    // Progress budget: 30 at the start, 770 shared among the writers, and 1000
                    // once writing ends.
                    progr.SetRange(0, 1000);
                    List<string> validNamesGarniture = new List<string>();
                    for (int i = 0; i < checkedListBox1.CheckedItems.Count; ++i)
                    {
                        validNamesGarniture.Add(Util.ObjectToString(checkedListBox1.CheckedItems[i]));
                    }



                    //проверяем что есть "$RowFloor" строка
                    rowFloorIndexRow = findNamedElement("$RowFloor", generalTable, false);
                    // Each missing keyword throws the same bad template message. The catch at the
                    // end of this method maps it to its own notification text.
                    if (rowFloorIndexRow == -1)
                    {
                        throw new Exception("bad template");
                    }

                    //проверяем что есть "$HeaderFloor"
                    headerFloorIndexColumn = findNamedElement("$HeaderFloor", generalTable, true);
                    if (headerFloorIndexColumn == -1)
                    {
                        throw new Exception("bad template");
                    }
                    // The floor column survives only in the column_union layout. Deleting it first
                    // shifts every column to its right, and the later lookups see the shifted
                    // table.
                    if (this.byFloor != ChoiceByFloor.column_union)
                    {
                        generalTable.Columns.Delete(headerFloorIndexColumn);
                    }

                    //проверяем что есть "$Section" строка
                    sectionIndexRow = findNamedElement("$Section", generalTable, false);
                    if (sectionIndexRow == -1)
                    {
                        throw new Exception("bad template");
                    }
                    // The section row is the prototype for group header rows. It is kept only when
                    // header_floor or apartment grouping will copy it, and deleted at the end of
                    // those branches.
                    if (this.byFloor != ChoiceByFloor.header_floor && !isGroupAppartment)
                    {
                        generalTable.Rows.Delete(sectionIndexRow);
                    }

                    //проверяем что есть "$HeaderNameOrNumber"
                    headerNameOrNumberIndexColumn = findNamedElement("$HeaderNameOrNumber", generalTable, true);
                    if (headerNameOrNumberIndexColumn == -1)
                    {
                        throw new Exception("bad template");
                    }
                    // The first match in the leftmost column holding the keyword.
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

                    //проверяем что есть "$HeaderElementName"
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

                    //проверяем что есть "$HeaderPerimeterOrSquare"
                    headerPerimeterOrSquareIndexColumn = findNamedElement("$HeaderPerimeterOrSquare", generalTable, true);
                    if (headerPerimeterOrSquareIndexColumn == -1)
                    {
                        throw new Exception("bad template");
                    }
                    // проверяем что есть "$RowNameOrNumber" строка
                    rowNameOrNumberIndex = findNamedElement("$RowNameOrNumber", generalTable, false);
                    if (rowNameOrNumberIndex == -1)
                    {
                        throw new Exception("bad template");
                    }
                    // проверяем что есть "$RowElementFurniture" строка
                    rowElementFurnitureIndex = findNamedElement("$RowElementFurniture", generalTable, false);
                    if (rowElementFurnitureIndex == -1)
                    {
                        throw new Exception("bad template");
                    }


                    // Without grouping, each room gets its own row. SorterStrings repeats each
                    // type as often as one room can hold distinct finishes of it, so several
                    // finishes of one type get separate column pairs.
                    if (byGroup == ChoiceByGroup.none_group)
                    {
                        validNamesGarniture = SorterStrings(validNamesGarniture, 200);
                    }

                    // Room names or numbers are written into the column that holds the name or
                    // number header keyword.
                    int beginCol = headerNameOrNumberIndexColumn;
                    Rectangle mergeRect = new Rectangle();
                    // Each type uses a name column followed or preceded by its value column.
                    // Copying pairs at offsets of 2 only works if these two columns are adjacent.
                    if (Math.Abs(headerPerimeterOrSquareIndexColumn - headerElementNameIndexColumn) != 1)
                    {
                        throw new Exception("bad template");
                    }
                    // Type i occupies the pair shifted by 2 * i. Example: with the name column at
                    // 3 and the value column at 4, the second type (i = 1) is copied to columns 5
                    // and 6.
                    for (int i = 0; i < validNamesGarniture.Count; ++i)
                    {
                        if (i > 0)
                        {
                            generalTable.Columns.CopyRange(headerElementNameIndexColumn, headerElementNameIndexColumn + 2 * i, 1, true);
                            generalTable.Columns.CopyRange(headerPerimeterOrSquareIndexColumn, headerPerimeterOrSquareIndexColumn + 2 * i, 1, true);
                        }
                        for (int j = 0; j < headerElementNameIndexesRows.Length; ++j)
                        {
                            generalTable[headerElementNameIndexesRows[j], headerElementNameIndexColumn + 2 * i].Value = validNamesGarniture[i];
                            // The value header reads as an area unit with a superscript 2, built
                            // by appending an RTF superscript to the area resource. Only the type
                            // equal to the Plinths resource gets the length unit instead.
                            if (validNamesGarniture[i] != RoomsTableResources.Plinths)
                            {
                                Node rtf = Node.ForceParse(RoomsTableResources.Area_m);
                                rtf.Append(Node.Parse(@"{\rtf1\super 2}"));
                                string str = rtf.ToString();
                                generalTable[headerElementNameIndexesRows[j], headerPerimeterOrSquareIndexColumn + 2 * i].Value = str;
                            }
                            else
                            {
                                generalTable[headerElementNameIndexesRows[j], headerPerimeterOrSquareIndexColumn + 2 * i].Value = RoomsTableResources.Lenght_m;
                            }
                        }
                    }

                    //merge namerow under "Materialy"
                    for (int i = 0; i < headerElementNameIndexesRows.Length; ++i)
                    {
                        // Rectangle widths and heights here are spans minus one. Example: 3 types
                        // give width 5, so the six columns starting at the element name column are
                        // merged in the row above each header row.
                        mergeRect = new Rectangle(headerElementNameIndexColumn, headerElementNameIndexesRows[i] - 1, validNamesGarniture.Count * 2 - 1, 0);
                        generalTable.Merge(mergeRect);
                    }

                    // Далее - Обработка Ключевых слов в Ячейке
                    for (int i = 0; i < headerElementNameIndexesRows.Length; ++i)
                    {
                        // The caption above the name column follows the numbering mode that
                        // WriteGroup and WriteGroupByGroupUnion use when filling room names.
                        switch (this.byNumbers)
                        {
                            case ChoiceByNumbers.none_number:
                                {
                                    generalTable[headerElementNameIndexesRows[i] - 1, headerNameOrNumberIndexColumn].Value = RoomsTableResources.NamesOfRooms;
                                    break;
                                }
                            case ChoiceByNumbers.number_and_value:
                                {
                                    generalTable[headerElementNameIndexesRows[i] - 1, headerNameOrNumberIndexColumn].Value = RoomsTableResources.RoomNumberAndName;
                                    break;
                                }
                            case ChoiceByNumbers.only_number:
                                {
                                    generalTable[headerElementNameIndexesRows[i] - 1, headerNameOrNumberIndexColumn].Value = RoomsTableResources.RoomNumber;
                                    break;
                                }
                        }
                    }
                    // The floor column still exists only in column_union mode, so only that mode
                    // gets a floor caption.
                    if (byFloor == ChoiceByFloor.column_union)
                    {
                        for (int i = 0; i < headerElementNameIndexesRows.Length; ++i)
                        {
                            generalTable[headerElementNameIndexesRows[i] - 1, headerFloorIndexColumn].Value = RoomsTableResources.Floor;
                        }
                    }

                    // 770 is the share of progress handed to the writers. Each level divides its
                    // step by its number of groups.
                    int finishMeasure = 770;
                    this.currentPosition = 30;
                    progr.SetPosition(this.currentPosition);
                    // all Objects
                    if (this.byFloor != ChoiceByFloor.none_floor)
                    {
                        //Supposition variant
                        var outerGroups = Grouper(this.propsObjs, "Floor", this.byNumbers);
                        // variant all summaries
                        if (this.isGroupAppartment)
                        {
                            // Floors come from Grouper on the Floor property, and each floor gets
                            // an equal share of the budget. Example: 770 split over 3 floors gives
                            // 256 per floor.
                            int outerStep = Math.Abs(finishMeasure / outerGroups.Count);
                            if (this.byGroup != ChoiceByGroup.none_group)
                            {
                                for (int i = 0; i < outerGroups.Count; ++i)
                                {
                                    // In the header_floor layout, the first apartment type of a
                                    // floor that writes rows gets two header copies, one for the
                                    // floor name and one for the type. Later types get one copy
                                    // each.
                                    bool isFirstSech = true;
                                    //Select objects by grouping appartments
                                    var interGroups = Grouper(outerGroups[i].properties, "appartment_type", this.byNumbers);

                                    // Row count before this floor's rows. The first header copy of
                                    // the floor lands here, and in the column layout the merge of
                                    // column 0 starts here.
                                    int numRowOr2Rows = generalTable.Rows.Count;
                                    int interStep = Math.Abs(outerStep / interGroups.Count);
                                    for (int j = 0; j < interGroups.Count; ++j)
                                    {
                                        // Row count before this apartment type. The header copy
                                        // for the type lands here, or one row lower after the
                                        // floor copy.
                                        int currRow = generalTable.Rows.Count;
                                        //variant group object by groups &  variant group object by union and groups
                                        if (this.byGroup == ChoiceByGroup.group)
                                        {
                                            var innerGroups = Grouper(interGroups[j].properties, "group", this.byNumbers);
                                            //Template 2 version
                                            if (this.byFloor == ChoiceByFloor.header_floor)
                                            {
                                                if (isFirstSech)
                                                {
                                                    // With range 2 the section row is copied twice. The
                                                    // floor name goes into the first copy and the type
                                                    // name into the second, reached by incrementing
                                                    // currRow.
                                                    if (this.WriteGroupByGroupSummary(innerGroups, validNamesGarniture, beginCol, true, 2, interStep))
                                                    {
                                                        isFirstSech = false;

                                                        generalTable[numRowOr2Rows, 0].Value = outerGroups[i].nameGroup;
                                                        generalTable[++currRow, 0].Value = interGroups[j].nameGroup;
                                                    }
                                                }
                                                else
                                                {
                                                    //интересный вариант решения случая если только на вспомогательном этаже только шкафы ()
                                                    if (this.WriteGroupByGroupSummary(innerGroups, validNamesGarniture, beginCol, true, 1, interStep))
                                                    {
                                                        // Types after the first get one header copy, which
                                                        // receives the type name.
                                                        generalTable[currRow, 0].Value = interGroups[j].nameGroup;
                                                    }
                                                }
                                            }
                                            //Template 1 version
                                            else
                                            {
                                                //--- Если не пустой интерьер - ставим интерьер касалочкой выше
                                                if (this.WriteGroupByGroupSummary(innerGroups, validNamesGarniture, 1, true, 1, interStep))
                                                {
                                                    // The floor merge only happens when the last
                                                    // apartment type wrote rows. The rectangle height is
                                                    // the number of added rows minus one.
                                                    if (j == interGroups.Count - 1)
                                                    {
                                                        generalTable[currRow, 1].Value = interGroups[j].nameGroup;
                                                        // Имя типа апартмента - общая сумма 
                                                        mergeRect = new Rectangle(0, numRowOr2Rows, 0, generalTable.Rows.Count - 1 - numRowOr2Rows);
                                                        generalTable.Merge(mergeRect);
                                                        generalTable[numRowOr2Rows, 0].Value = outerGroups[i].nameGroup;
                                                        generalTable[numRowOr2Rows, 0].TextAngle = 90;
                                                    }
                                                    else
                                                    {
                                                        generalTable[currRow, 1].Value = interGroups[j].nameGroup;
                                                    }
                                                }

                                            }
                                        }
                                        else
                                        {
                                            // Union mode writes one row per room inside each
                                            // group. isFirstLineInf makes sure the type name is
                                            // written only with the first block that actually
                                            // produced rows.
                                            bool isFirstLineInf = true;
                                            var innerGroups = Grouper(interGroups[j].properties, "group", this.byNumbers);
                                            int innerStep = Math.Abs(interStep / innerGroups.Count);
                                            for (int k = 0; k < innerGroups.Count; ++k)
                                            {
                                                //Template 2 version
                                                if (this.byFloor == ChoiceByFloor.header_floor)
                                                {
                                                    if (isFirstSech)
                                                    {
                                                        if (this.WriteGroupByGroupUnion(innerGroups[k].properties, validNamesGarniture, 0, true, 2, innerStep))
                                                        {
                                                            isFirstSech = false;

                                                            generalTable[numRowOr2Rows, 0].Value = outerGroups[i].nameGroup;
                                                            generalTable[++currRow, 0].Value = interGroups[j].nameGroup;
                                                            isFirstLineInf = false;
                                                        }
                                                    }
                                                    else if (isFirstLineInf)
                                                    {
                                                        if (this.WriteGroupByGroupUnion(innerGroups[k].properties, validNamesGarniture, 0, true, 1, innerStep))
                                                        {
                                                            generalTable[currRow, 0].Value = interGroups[j].nameGroup;
                                                            isFirstLineInf = false;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Later groups of the same type are written without
                                                        // header copies (range 0), directly after the
                                                        // earlier rows.
                                                        this.WriteGroupByGroupUnion(innerGroups[k].properties, validNamesGarniture, 0, false, 0, innerStep);
                                                    }
                                                }
                                                //Template 1 version
                                                else
                                                {
                                                    if (isFirstLineInf)
                                                    {
                                                        if (this.WriteGroupByGroupUnion(innerGroups[k].properties, validNamesGarniture, 1, true, 1, innerStep))
                                                        {
                                                            generalTable[currRow, 1].Value = interGroups[j].nameGroup;
                                                            isFirstLineInf = false;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        this.WriteGroupByGroupUnion(innerGroups[k].properties, validNamesGarniture, 1, false, 0, innerStep);
                                                    }
                                                    // Merges column 0 over the floor's rows once the
                                                    // last group of the last type has been written,
                                                    // provided that type produced rows.
                                                    if (j == interGroups.Count - 1 && k == innerGroups.Count - 1 && !isFirstLineInf)
                                                    {
                                                        // Имя типа апартмента - общая сумма 
                                                        mergeRect = new Rectangle(0, numRowOr2Rows, 0, generalTable.Rows.Count - 1 - numRowOr2Rows);
                                                        generalTable.Merge(mergeRect);
                                                        generalTable[numRowOr2Rows, 0].Value = outerGroups[i].nameGroup;
                                                        generalTable[numRowOr2Rows, 0].TextAngle = 90;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // variant all by union of all    
                            else
                            {
                                for (int i = 0; i < outerGroups.Count; ++i)
                                {
                                    // Without group splitting, StartGroup writes the apartment
                                    // types of a floor. range 2 leaves room for a floor header and
                                    // a type header on the first type that produces rows.
                                    if (this.byFloor == ChoiceByFloor.header_floor)
                                    {
                                        //Select objects by grouping appartments
                                        var interGroups = Grouper(outerGroups[i].properties, "appartment_type", this.byNumbers);

                                        int numRowOr2Rows = generalTable.Rows.Count;
                                        if (this.StartGroup(interGroups, validNamesGarniture, 0, 2, outerStep))
                                        {
                                            generalTable[numRowOr2Rows, 0].Value = outerGroups[i].nameGroup;
                                        }
                                    }
                                    else
                                    {
                                        int numRows = generalTable.Rows.Count;
                                        //Select objects by grouping appartments
                                        var interGroups = Grouper(outerGroups[i].properties, "appartment_type", this.byNumbers);
                                        // Column layout: StartGroup writes from column 1 with one
                                        // header row per type. Column 0 is then merged over the
                                        // floor's rows and rotated to carry the floor name.
                                        if (this.StartGroup(interGroups, validNamesGarniture, 1, 1, outerStep))
                                        {
                                            mergeRect = new Rectangle(0, numRows, 0, generalTable.Rows.Count - 1 - numRows);
                                            generalTable.Merge(mergeRect);
                                            generalTable[numRows, 0].Value = outerGroups[i].nameGroup;
                                            generalTable[numRows, 0].TextAngle = 90;
                                        }
                                    }
                                }
                            }
                            // Removes the prototype rows once writing is done. Deleting the room
                            // row first keeps sectionIndexRow valid as long as the section row
                            // lies above it.
                            generalTable.Rows.Delete(rowNameOrNumberIndex);
                            generalTable.Rows.Delete(sectionIndexRow);
                        }
                        else
                        {
                            if (this.byGroup != ChoiceByGroup.none_group)
                            {
                                // Without apartment grouping, each floor's groups are written
                                // directly under the floor.
                                int outerStep = Math.Abs(finishMeasure / outerGroups.Count);
                                if (this.byGroup == ChoiceByGroup.group)
                                {
                                    for (int i = 0; i < outerGroups.Count; ++i)
                                    {
                                        var innerGroups = Grouper(outerGroups[i].properties, "group", this.byNumbers);
                                        if (this.byFloor == ChoiceByFloor.header_floor)
                                        {
                                            int numRow = generalTable.Rows.Count;
                                            // In the header_floor layout, a single header copy per
                                            // floor carries the floor name. Summary mode writes
                                            // one row per group.
                                            if (this.WriteGroupByGroupSummary(innerGroups, validNamesGarniture, beginCol, true, 1, outerStep))
                                            {
                                                generalTable[numRow, 0].Value = outerGroups[i].nameGroup;
                                            }
                                        }
                                        else
                                        {
                                            int numRows = generalTable.Rows.Count;
                                            // In the column layout, no header row is copied, and
                                            // column 0 is merged over the floor's group rows.
                                            if (this.WriteGroupByGroupSummary(innerGroups, validNamesGarniture, beginCol, false, 0, outerStep))
                                            {
                                                mergeRect = new Rectangle(0, numRows, 0, generalTable.Rows.Count - 1 - numRows);
                                                generalTable.Merge(mergeRect);
                                                generalTable[numRows, 0].Value = outerGroups[i].nameGroup;
                                                generalTable[numRows, 0].TextAngle = 90;
                                            }

                                        }
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < outerGroups.Count; ++i)
                                    {
                                        var innerGroups = Grouper(outerGroups[i].properties, "group", byNumbers);
                                        bool isFirstLineInf = true;
                                        int numRowOr2Rows = generalTable.Rows.Count;

                                        // Each group of the floor gets an equal share of the
                                        // floor's step.
                                        int interStep = Math.Abs(outerStep / innerGroups.Count);
                                        for (int k = 0; k < innerGroups.Count; ++k)
                                        {
                                            if (this.byFloor == ChoiceByFloor.header_floor)
                                            {
                                                //parametrs must be declared up the cycle 
                                                int typeWrite = 0;
                                                bool needHeader = false;
                                                if (isFirstLineInf)
                                                {
                                                    typeWrite = 1;
                                                    needHeader = true;
                                                }
                                                // Only the first group of a floor that writes rows
                                                // asks for a header row, and that row receives the
                                                // floor name.
                                                if (this.WriteGroupByGroupUnion(innerGroups[k].properties, validNamesGarniture, beginCol, needHeader, typeWrite, interStep))
                                                {
                                                    if (isFirstLineInf)
                                                    {
                                                        generalTable[numRowOr2Rows, 0].Value = outerGroups[i].nameGroup;
                                                        isFirstLineInf = false;
                                                    }
                                                }
                                            }
                                            else if (this.WriteGroupByGroupUnion(innerGroups[k].properties, validNamesGarniture, beginCol, false, 0, interStep))
                                            {
                                                // Column 0 is merged only if the floor's last group
                                                // produced rows. The merge starts at the floor's
                                                // first row.
                                                if (k == innerGroups.Count - 1)
                                                {
                                                    mergeRect = new Rectangle(0, numRowOr2Rows, 0, generalTable.Rows.Count - 1 - numRowOr2Rows);
                                                    generalTable.Merge(mergeRect);
                                                    generalTable[numRowOr2Rows, 0].Value = outerGroups[i].nameGroup;
                                                    generalTable[numRowOr2Rows, 0].TextAngle = 90;
                                                }
                                            }
                                        }
                                    }
                                }
                                // The section row survives only in the header_floor layout (or
                                // with apartment grouping), so it is removed only there.
                                if (this.byFloor == ChoiceByFloor.header_floor)
                                {
                                    generalTable.Rows.Delete(rowNameOrNumberIndex);
                                    generalTable.Rows.Delete(sectionIndexRow);
                                }
                                else
                                {
                                    generalTable.Rows.Delete(rowNameOrNumberIndex);
                                }
                            }
                            else
                            {
                                //union without annoting (wihtout apartment)
                                if (this.byFloor == ChoiceByFloor.header_floor)
                                {
                                    // Each floor becomes one StartGroup block with a single header
                                    // row carrying the floor name.
                                    StartGroup(outerGroups, validNamesGarniture, 0, 1, finishMeasure);
                                }
                                else
                                {
                                    int outerStep = Math.Abs(finishMeasure / outerGroups.Count);
                                    for (int i = 0; i < outerGroups.Count; ++i)
                                    {
                                        int numRow = generalTable.Rows.Count;
                                        // Column layout without groups: the rooms of each floor
                                        // are written from column 1 and column 0 is merged for the
                                        // floor name.
                                        if (this.WriteGroup(outerGroups[i].properties, validNamesGarniture, 1, false, 0, outerStep))
                                        {
                                            mergeRect = new Rectangle(0, numRow, 0, generalTable.Rows.Count - 1 - numRow);
                                            generalTable.Merge(mergeRect);
                                            generalTable[numRow, 0].Value = outerGroups[i].nameGroup;
                                            generalTable[numRow, 0].TextAngle = 90;
                                        }
                                    }

                                }
                                if (this.byFloor == ChoiceByFloor.header_floor)
                                {
                                    generalTable.Rows.Delete(rowNameOrNumberIndex);
                                    generalTable.Rows.Delete(sectionIndexRow);
                                }
                                else
                                {
                                    generalTable.Rows.Delete(rowNameOrNumberIndex);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (isGroupAppartment)
                        {
                            // Without floors, apartment types form the outer level.
                            var groups = Grouper(this.propsObjs, "appartment_type", this.byNumbers);
                            if (this.byGroup != ChoiceByGroup.none_group)
                            {
                                int step = Math.Abs(finishMeasure / groups.Count);
                                if (this.byGroup == ChoiceByGroup.group)
                                {
                                    for (int i = 0; i < groups.Count; ++i)
                                    {
                                        var interGroups = Grouper(groups[i].properties, "group", this.byNumbers);
                                        int numRow = generalTable.Rows.Count;
                                        // One header row per apartment type carries the type name,
                                        // followed by one summary row per group.
                                        if (this.WriteGroupByGroupSummary(interGroups, validNamesGarniture, beginCol, true, 1, step))
                                        {
                                            generalTable[numRow, 0].Value = groups[i].nameGroup;
                                        }
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < groups.Count; ++i)
                                    {
                                        var interGroups = Grouper(groups[i].properties, "group", this.byNumbers);
                                        bool isFirstLineInf = true;
                                        int numRows = generalTable.Rows.Count;
                                        int typeWrite = 1;
                                        bool needHeader = true;

                                        int innerStep = Math.Abs(step / interGroups.Count);
                                        for (int k = 0; k < interGroups.Count; ++k)
                                        {
                                            // After the first group that writes rows, later groups
                                            // of the type are written without a header.
                                            if (!isFirstLineInf)
                                            {
                                                typeWrite = 0;
                                                needHeader = false;
                                            }
                                            if (this.WriteGroupByGroupUnion(interGroups[k].properties, validNamesGarniture, beginCol, needHeader, typeWrite, innerStep))
                                            {
                                                if (isFirstLineInf)
                                                {
                                                    generalTable[numRows, 0].Value = groups[i].nameGroup;
                                                    isFirstLineInf = false;
                                                }
                                            }
                                        }
                                    }
                                }
                                generalTable.Rows.Delete(rowNameOrNumberIndex);
                                generalTable.Rows.Delete(sectionIndexRow);
                            }
                            else
                            {
                                // Without group splitting, StartGroup writes each apartment type
                                // under one header row holding the type name.
                                this.StartGroup(groups, validNamesGarniture, 0, 1, finishMeasure);
                                generalTable.Rows.Delete(rowNameOrNumberIndex);
                                generalTable.Rows.Delete(sectionIndexRow);
                            }
                        }
                        else
                        {
                            if (this.byGroup != ChoiceByGroup.none_group)
                            {
                                if (this.byGroup == ChoiceByGroup.group)
                                {
                                    var groups = Grouper(this.propsObjs, "group", this.byNumbers);
                                    // No floors and no apartments: one summary row per group, with
                                    // the whole writer budget passed on.
                                    this.WriteGroupByGroupSummary(groups, validNamesGarniture, beginCol, false, 0, finishMeasure);
                                }
                                else
                                {
                                    var groups = Grouper(this.propsObjs, "group", this.byNumbers);
                                    int step = Math.Abs(finishMeasure / groups.Count);
                                    for (int i = 0; i < groups.Count; ++i)
                                    {
                                        // Union without headers: one row per room, group after
                                        // group, each group taking an equal share of the budget.
                                        this.WriteGroupByGroupUnion(groups[i].properties, validNamesGarniture, beginCol, false, 0, step);
                                    }
                                }

                                generalTable.Rows.Delete(rowNameOrNumberIndex);
                            }
                            else
                            {
                                // Plain list: rooms are insertion-sorted by the numbering key
                                // before writing. propsObjs[0] seeds the list, so this path needs
                                // at least one room.
                                var NonSortList = new List<ObjectCharacter>();
                                NonSortList.Add(this.propsObjs[0]);
                                // 270 of the 770 budget goes to sorting and 500 to writing.
                                // Example: with 10 rooms, each insertion advances progress by 27.
                                int finishdistance = finishMeasure - 500;
                                int step = Math.Abs(finishdistance / this.propsObjs.Count);
                                for (int i = 1; i < this.propsObjs.Count; ++i)
                                {
                                    actComparerPrps(NonSortList, this.propsObjs[i], this.byNumbers);
                                    this.currentPosition += step;
                                    progr.SetPosition(this.currentPosition);
                                }
                                this.WriteGroup(NonSortList, validNamesGarniture, 0, false, 0, finishMeasure - finishdistance);

                                generalTable.Rows.Delete(rowNameOrNumberIndex);
                            }
                        }
                    }

                    progr.SetPosition(1000);
                    //=============================END IF====================================    
                    var McTableEnt = generalTable.DbEntity;
                    // Stores a two-string array under mcEditRedefine in the table entity's custom
                    // properties, when the entity exposes them.
                    var properties = McTableEnt.CustomProperties;
                    if (properties != null)
                    {
                        string[] strArg = {"editConfigTable", RoomsTableResources.EditConfigurationTable};
                        properties["mcEditRedefine"] = strArg;
                    }

                    // Adds a hidden, zero-width column at the far right for room GUIDs.
                    // Descriptions written earlier went to the column that was last before this
                    // one was added.
                    generalTable.Columns.Add();
                    generalTable.Columns[generalTable.Columns.Count - 1].Hidden = true;
                    generalTable.Columns[generalTable.Columns.Count - 1].Width = 0.0;
                    // Merges rows 1 and 2 of the new column for the GUIDs label. The rectangle
                    // built next covers the fixed row 4 down to the last row.
                    var rectangle = new System.Drawing.Rectangle(generalTable.Columns.Count - 1, 1, 0, 1);
                    generalTable.Merge(rectangle);
                    generalTable[1, generalTable.Columns.Count - 1].Value = "GUIDs";
                    generalTable[0, generalTable.Columns.Count - 1].SetBorderLineweight(BorderTypesEnum.RightVert, -9);
                    rectangle = new System.Drawing.Rectangle(generalTable.Columns.Count - 1, 4, 0, generalTable.Rows.Count - 1 - 4);
                    string strGuids = null;
                    // Each room whose GUID can be read adds it followed by a space. strGuids stays
                    // null if no GUID is found.
                    for (int i = 0; i < propsObjs.Count; ++i)
                    {
                        var McDbRoom = propsObjs[i].IDObj.GetObject().Cast<McDbEntity>();
                        if (McDbRoom != null)
                        {
                            Guid guid = new Guid();
                            if (McDbRoom.GetGUID(ref guid))
                            {
                                strGuids = strGuids + guid.ToString() + " ";
                            }
                        }
                    }
                    // Disables every cell of the GUID column except the last row. Row 4 is
                    // disabled again after the merge.
                    for (int j = generalTable.Rows.Count - 1, i = 0; i < j; ++i)
                    {
                        generalTable[i, generalTable.Columns.Count - 1].Enabled = false;
                    }
                    generalTable.Merge(rectangle);
                    if (strGuids != null) generalTable[4, generalTable.Columns.Count - 1].Value = strGuids;
                    generalTable[4, generalTable.Columns.Count - 1].Enabled = false;
                    // In column_union mode, the floor column cells in the name or number header
                    // rows are cleared.
                    if (this.byFloor == ChoiceByFloor.column_union)
                    {
                        for (int i = 0; i < headerNameOrNumberIndexesRows.Length; ++i)
                        {
                            generalTable[headerNameOrNumberIndexesRows[i], headerFloorIndexColumn].Value = "";
                        }
                    }

                    // Progress is stopped and disposed only on this success path.
                    progr.Stop();
                    progr.Dispose();

                    // Setting DialogResult to OK makes ShowForm and RoomsTable treat the build as
                    // accepted.
                    this.DialogResult = System.Windows.Forms.DialogResult.OK;
                    Close();
                
            }
            catch (Exception ex)
            {
                // The bad template message selects one notification text. Every other exception,
                // including AtExceptionXML from the writers, selects the other.
                string mess = ex.Message == "bad template" ? Resources.ErrorReportCreated1 : Resources.ErrorReportCreated2;
                McNotificator.CreateMessage(mess, NotificationEnumMgd.NtfError);
                // Dropping the table makes GetTable return null, so RoomsTable places nothing
                // after a failed build.
                this.generalTable = null;
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                Close();
            }
        }

        /// <summary>
        /// Wraps a failure while reading a room's finishing data. It keeps the loop index, group
        /// name, room description and a short label, and passes the inner message on as its own.
        /// </summary>
        class AtExceptionXML : Exception
        {
            public int numberIterInfs;
            public string nameGroup;
            public string nameObject;
            public string errMsg;
            public AtExceptionXML(Exception ex, int numIterInfs, string nGroup, string nObject, string msg) : base(ex.Message, ex)
            {
                numberIterInfs = numIterInfs;
                nameGroup = nGroup;
                nameObject = nObject;
                errMsg = msg;
            }
        }

        /// <summary>
        /// Содержит окончательные результаты подсчета отделки 
        /// </summary>
        class GarnitureCommun
        {
            /// <summary>
            /// Running total for one column or one aperture element type. isModifi marks that the
            /// first finish name has already been taken.
            /// </summary>
            public double calculate_area;
            public string garniture;
            public bool isModifi;
        }
        /// <summary>
        /// Содержит всвоих фильтрах и отображения уникальные значения элементов и отделок для расчета 
        /// для создания сводки 
        /// </summary>
        class ElementField
        {
            /// <summary>
            /// Per-room slot for one type column: nameField is the type, number the column pair
            /// index, containtField the finish name, summaryValue the summed value, and count the
            /// number of entries that matched.
            /// </summary>
            public string nameField;
            public int number;
            public double summaryValue;
            public string containtField;
            public int count;
        }

        /// <summary>
        /// The members are cast from combo box indexes, so their order must follow the combo item
        /// order.
        /// </summary>
        public enum ChoiceByNumbers
        {
            none_number,
            number_and_value,
            only_number
        }

        public enum ChoiceByGroup
        {
            none_group,
            group,
            union
        }

        public enum ChoiceByFloor
        {
            none_floor,
            column_union,
            header_floor
        }

        /// <summary>
        /// Возвращает сформированного дерева групп после группировки.
        /// </summary>
        /// <param name="externalList">Изначальный список проперти апартаментов </param>
        /// <param name="sorterBy">The parameter is "description"</param>
        /// <returns></returns>
        public static List<NameGroupsSelection> Grouper(List<ObjectCharacter> externalList, string sorterBy, ChoiceByNumbers byNums)
        {
            // Groups entries by the string value of the sorterBy property. Each new value is
            // handed to CreateGroup, which collects all entries with that value. Groups are kept
            // ordered by Util.CompareStrDigit, with null or empty names at the end.
            List<NameGroupsSelection> listAllGroups = new List<NameGroupsSelection>();
            for (int i = 0; i < externalList.Count; ++i)
            {
                bool isGrouped = false;
                for (int j = 0; j < listAllGroups.Count; ++j)
                {
                    // A value already used as a group name means the entry was included when that
                    // group was created.
                    if ((string)externalList[i].prs[sorterBy] == listAllGroups[j].nameGroup)
                    {
                        isGrouped = true;
                        break;
                    }
                }
                if (!isGrouped)
                {
                    NameGroupsSelection currGr = CreateGroup(externalList, sorterBy, i, byNums);
                    if (listAllGroups.Count == 0)
                    {
                        listAllGroups.Add(currGr);
                    }
                    else
                    {
                        // Insertion by position. An empty name is appended. A new name goes before
                        // the first empty-named group or before the first name it compares below.
                        // Otherwise it is added at the end when the last index is reached.
                        for (int k = 0; ; ++k)
                        {
                            if (String.IsNullOrEmpty(currGr.nameGroup))
                            {
                                listAllGroups.Add(currGr);
                                break;
                            }
                            else if (String.IsNullOrEmpty(listAllGroups[k].nameGroup))
                            {
                                listAllGroups.Insert(k, currGr);
                                break;
                            }
                            else if (Util.CompareStrDigit(currGr.nameGroup, listAllGroups[k].nameGroup) < 0)
                            {
                                listAllGroups.Insert(k, currGr);
                                break;
                            }
                            else if (k == listAllGroups.Count - 1)
                            {
                                listAllGroups.Add(currGr);
                                break;
                            }
                        }
                    }
                }
            }
            return listAllGroups;
        }

        /// <summary>
        /// Starts the group with entry i and adds every later entry with the same value through
        /// actComparerPrps. The group's entries are therefore ordered by the numbering key.
        /// </summary>
        public static NameGroupsSelection CreateGroup(List<ObjectCharacter> externalList, string sorterBy, int i, ChoiceByNumbers byNums)
        {
            NameGroupsSelection currGr = new NameGroupsSelection();
            currGr.nameGroup = (string)externalList[i].prs[sorterBy];
            currGr.properties.Add(externalList[i]);
            for (int j = i + 1; j < externalList.Count; ++j)
            {
                if (currGr.nameGroup == (string)externalList[j].prs[sorterBy])
                {
                    actComparerPrps(currGr.properties, externalList[j], byNums);
                }
            }
            return currGr;
        }


        /// <summary>
        /// Возвращает сортированный по уникальности отделки список.
        /// </summary>
        /// <param name="typesGarniture">Наименования уникальных отделок</param>
        /// <returns></returns>
        private List<string> SorterStrings(List<string> typesGarniture, int step)
        {
            // Returns one name per column pair needed. For each type it takes the largest number
            // of distinct non-empty, non-aperture finishes that any single room has, and repeats
            // the type that many times. Types with no such finish in any room are dropped.
            if (typesGarniture == null)
            {
                return null;
            }
            if (typesGarniture.Count == 0)
            {
                return typesGarniture;
            }
            
            var garnituresExtended = new List<ElementField>();
            for (int i = 0; i < this.propsObjs.Count; ++i)
            {
                var objinfo = new ObjectInfo();
                objinfo.Init(this.propsObjs[i].IDObj);
                List<GarnitureInfo> garnitures = objinfo.GetGarnitures();

                Dictionary<string, List<GarnitureInfo>> ToEnumgarnituresDict = new Dictionary<string, List<GarnitureInfo>>();
                for (int j = 0; j < typesGarniture.Count; ++j)
                {

                    var currGarns = new List<string>();
                    // The closure's currGarns keeps only the first entry of each distinct finish
                    // name for type j, so duplicates within one room count once.
                    List<GarnitureInfo> garnituresDict = garnitures.FindAll(delegate (GarnitureInfo inf)
                    {
                        if (inf.CalculateBy != "aperture" && inf.ElementType == typesGarniture[j] && !String.IsNullOrEmpty(inf.Garniture) && !currGarns.Contains(inf.Garniture))
                        {
                            currGarns.Add(inf.Garniture);
                            return true;
                        }
                        return false;
                    });
                    int numOfItems = garnituresDict.Count;
                    if (numOfItems > 0)
                    {
                        ToEnumgarnituresDict.Add(typesGarniture[j], garnituresDict);
                    }
                }

                foreach (var enmrtDictGarnInfsByType in ToEnumgarnituresDict)
                {
                    int count = garnituresExtended.Count;
                    if (count == 0)
                    {
                        ElementField elem = new ElementField();
                        elem.nameField = enmrtDictGarnInfsByType.Key;
                        elem.number = enmrtDictGarnInfsByType.Value.Count;
                        garnituresExtended.Add(elem);
                    }
                    else
                    {
                        int elemIndx = garnituresExtended.FindIndex(delegate (ElementField elem)
                        {
                            return elem.nameField == enmrtDictGarnInfsByType.Key;
                        });
                        if (elemIndx == -1)
                        {
                            ElementField elem = new ElementField();
                            elem.nameField = enmrtDictGarnInfsByType.Key;
                            elem.number = enmrtDictGarnInfsByType.Value.Count;
                            garnituresExtended.Add(elem);
                        }
                        else
                        {
                            // Keeps the maximum over rooms. Example: room A walls with paint and
                            // tile, room B walls with paint gives Walls twice.
                            if (garnituresExtended[elemIndx].number < enmrtDictGarnInfsByType.Value.Count)
                            {
                                garnituresExtended[elemIndx].number = enmrtDictGarnInfsByType.Value.Count;
                            }
                        }
                    }
                }
            }
            // The output follows the order in which types were first added to garnituresExtended,
            // not the checked order.
            var resultList = new List<string>(garnituresExtended.Count);
            foreach (var elem in garnituresExtended)
            {
                if (elem != null)
                {
                    for (int i = 0; i < elem.number; ++i)
                    {
                        resultList.Add(elem.nameField);
                    }
                }
            }
            return resultList;
        }

        /// <summary>
        /// Insertion sort by Util.CompareStrDigit. An item that never compares below goes after all
        /// current items. inStrs must hold at least one item.
        /// </summary>
        private List<string> SorterInAlphStr(List<string> inStrs)
        {
            List<string> result = new List<string>();
            result.Add(inStrs[0]);
            for (int i = 1; i < inStrs.Count; ++i)
            {
                for (int j = 0; ; ++j)
                {
                    if (Util.CompareStrDigit(inStrs[i], result[j]) < 0)
                    {
                        result.Insert(j, inStrs[i]);
                        break;
                    }
                    else if (j == result.Count - 1)
                    {
                        result.Add(inStrs[i]);
                        break;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Заполнение таблиц конструктивами
        /// </summary>
        /// <param name="externalList"></param>
        /// <param name="garnitures"></param>
        /// <param name="beginCol"> Начальная колонка для записи (куда смотреть в XML, типа: где имя конструкция = "элемент"</param>
        /// <param name="needHeaderRow"></param>
        /// <param name="range"></param>
        /// <param name="step"></param>
        private bool WriteGroup(List<ObjectCharacter> externalList, List<string> garnitures, int beginCol, bool needHeaderRow, int range, int step)
        {
            // Writes one row per room that has at least one finish of a listed type. It returns
            // true if any row was written.
            if (this.generalTable == null) return false;

            if (externalList.Count == 0 || garnitures.Count == 0) return false;
            bool needRows = false;
            // Example: a step of 256 over 4 rooms advances progress by 64 per room.
            int currentStep = Math.Abs(step / externalList.Count);
            for (int i = 0; i < externalList.Count; ++i)
            {
                bool isFull = false;
                int numIterInfs;
                List<GarnitureInfo> garnInfs;
                try
                {
                    // инициализируем информацию об отделке
                    var objinfo = new ObjectInfo();
                    objinfo.Init(externalList[i].IDObj);
                    garnInfs = objinfo.GetGarnitures();
                    numIterInfs = garnInfs.Count;
                }
                catch (Exception ex)
                {
                    // A failure while reading a room's finishing data is rethrown with the room
                    // index and description. It is caught in button5_Click.
                    throw new AtExceptionXML(ex, i, null, (string)externalList[i].prs["description"], "Ошибка Класса ObjectInfo");
                }
                //Переменные для хранения информации об элементах одного объекта
                var elements = new List<ElementField>();
                // Slot j matches name j, so a type repeated by SorterStrings gets several slots
                // and column pairs.
                for (int j = 0; j < garnitures.Count; ++j)
                {
                    var elem = new ElementField();
                    elem.nameField = garnitures[j];
                    elem.number = j;
                    elements.Add(elem);
                }
                bool isAddedComment = false;
                for (int j = 0; j < numIterInfs; ++j)
                {
                    try
                    {
                        if (garnInfs[j].CalculateBy == "aperture") // то есть по одному из четырех конструктивов
                        {
                            continue;
                        }
                        string ElementType = garnInfs[j].ElementType;
                        for (int k = 0; k < elements.Count; k++)
                        {
                            // A finish goes into the first slot of its type that is empty or
                            // already holds the same finish. Example: with slots Walls, Walls and
                            // entries paint 10, tile 5, paint 3, the first slot ends as paint 13
                            // (count 2) and the second as tile 5 (count 1).
                            if (ElementType == elements[k].nameField)
                            {
                                // The first match for a room appends a copy of the room prototype
                                // row. The first match of the whole call also copies range header
                                // rows, when a header is requested.
                                if (!isFull)
                                {
                                    if (!needRows)
                                    {
                                        needRows = true;
                                        if (needHeaderRow)
                                        {
                                            for (int rn = 0; rn < range; ++rn)
                                            { generalTable.Rows.CopyRange(sectionIndexRow, generalTable.Rows.Count, 1, false); }
                                        }
                                    }
                                    isFull = true;
                                    generalTable.Rows.CopyRange(rowNameOrNumberIndex, generalTable.Rows.Count, 1, false);
                                }
                                int currRow = generalTable.Rows.Count - 1;
                                if (elements[k].containtField == null || elements[k].containtField == garnInfs[j].Garniture)
                                {
                                    if (elements[k].containtField == null)
                                    {
                                        elements[k].containtField = garnInfs[j].Garniture;
                                    }
                                    elements[k].summaryValue += garnInfs[j].RealValue;
                                    ++(elements[k].count);
                                    // Only the first non-empty description of a room is written,
                                    // into the last column of its row.
                                    if (String.IsNullOrEmpty(garnInfs[j].Description) || isAddedComment)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        generalTable[currRow, generalTable.Columns.Count - 1].Value = garnInfs[j].Description;
                                        isAddedComment = true;
                                        break;
                                    }

                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new AtExceptionXML(ex, j, null, (string)externalList[i].prs["description"], "Ошибка XML");
                    }
                    // The room label follows the numbering mode. It is written into beginCol of
                    // the room's row.
                    if (isFull)
                    {
                        int currRow = generalTable.Rows.Count - 1;
                        switch (byNumbers)
                        {
                            case ChoiceByNumbers.none_number:
                                {
                                    generalTable[currRow, beginCol].Value = (string)externalList[i].prs["description"];
                                    break;
                                }
                            case ChoiceByNumbers.number_and_value:
                                {
                                    generalTable[currRow, beginCol].Value = (string)externalList[i].prs["number"] + " " + (string)externalList[i].prs["description"];
                                    break;
                                }
                            case ChoiceByNumbers.only_number:
                                {
                                    generalTable[currRow, beginCol].Value = (string)externalList[i].prs["number"];
                                    break;
                                }
                        }
                    }
                }
                // Aperture entries adjust a slot of the same type by their value times the number
                // of entries in that slot. Example: count 2 and an aperture value of 1.5 add 3.0.
                for (int j = 0; j < numIterInfs; ++j)
                {
                    if (garnInfs[j].CalculateBy == "aperture") // то есть по одному из четырех конструктивов
                    {
                        for (int k = 0; k < elements.Count; ++k)
                        {
                            if (String.Compare(garnInfs[j].ElementType, elements[k].nameField) == 0)
                            {
                                elements[k].summaryValue += garnInfs[j].RealValue * elements[k].count;
                            }
                        }
                    }
                }
                if (isFull)
                {
                    int currRow = generalTable.Rows.Count - 1;
                    for (int j = elements.Count, k = 0; k < j; ++k)
                    {
                        // A slot with number n fills the columns beginCol + 1 + 2n and beginCol +
                        // 2 + 2n. Values that round to 0 or below are shown as a dash.
                        generalTable[currRow, beginCol + 1 + elements[k].number * 2].Value = elements[k].containtField;
                        double newNum = Math.Round(elements[k].summaryValue, countValuesAfterPoint);
                        generalTable[currRow, beginCol + 2 + elements[k].number * 2].Value = newNum > 0 ? (newNum).ToString(Util.GetCulture()) : "-";
                    }
                }
                if (this.currentPosition + currentStep < 1000)
                {
                    this.currentPosition += currentStep;
                    progr.SetPosition(this.currentPosition);
                }
            }
            // True once any room wrote a row, which callers use before writing group names or
            // merging.
            return needRows;
        }


        /// <summary>
        /// Заполнение таблиц конструктивами
        /// </summary>
        /// <param name="groups"></param>
        /// <param name="validNamesGarniture"></param>
        /// <param name="beginCol"> Начальная колонка для записи (куда смотреть в XML, типа: где имя конструкция = "элемент"</param>
        /// <param name="range"> 2 -> запись заголовка (обозначения, напр., апартамент тайп), шапки таблицы,1 -> только заголовка, 0 -> Ничего(только граница объемов)  
        /// </param>
        /// <param name="step"></param>
        private bool StartGroup(List<NameGroupsSelection> groups, List<string> validNamesGarniture, int beginCol, int range, int step)
        {
            // Writes each group through WriteGroup with a header. The group name goes into the
            // last header row copied, at Rows.Count - 1 + range. Example: 10 rows and range 2 give
            // copies at rows 10 and 11, and the name at row 11.
            bool isInvoked = false;
            int sizeOfGroups = groups.Count;
            int currentStep = Math.Abs(step / sizeOfGroups);
            for (int i = 0; i < sizeOfGroups; ++i)
            {
                int currRow = generalTable.Rows.Count - 1 + range;
                if (this.WriteGroup(groups[i].properties, validNamesGarniture, beginCol, true, range, currentStep))
                {
                    generalTable[currRow, beginCol].Value = groups[i].nameGroup;
                    if (!isInvoked)
                    {
                        // After the first group that writes rows, later groups get a single header
                        // row.
                        range = 1;
                        isInvoked = true;
                    }
                }
            }
            return isInvoked;
        }
        /// <summary>
        /// Writes one row per group, summing every room of the group for each type column. Header
        /// rows are copied once, before the first group that has data.
        /// </summary>
        private bool WriteGroupByGroupSummary(List<NameGroupsSelection> groupsByGroup, List<string> validNamesGarniture, int beginCol, bool needHeaderRow, int range, int step)
        {
            bool isInvoked = false;
            int sizeOfGroupsByGr = groupsByGroup.Count;
            int currentStep = Math.Abs(step / sizeOfGroupsByGr);
            for (int i = 0; i < sizeOfGroupsByGr; ++i)
            {
                var properties = groupsByGroup[i].properties;
                bool isFull = false;
                // One total per type column. The finish name is taken from the first matching
                // entry, and later entries only add their values.
                var groupsGarn = new GarnitureCommun[validNamesGarniture.Count];
                for (int k = 0; k < groupsGarn.Length; ++k)
                {
                    groupsGarn[k] = new GarnitureCommun();
                }
                string addiotionalDescrition = null;
                int biggerStep = Math.Abs(currentStep / properties.Count);
                for (int N = 0; N < properties.Count; ++N)
                {
                    var newElemSource = new List<GarnitureCommun>();
                    var NumsOfSameGarns = new int[validNamesGarniture.Count];
                    for (int k = 0; k < NumsOfSameGarns.Length; ++k)
                    {
                        NumsOfSameGarns[k] = 0;
                    }
                    List<GarnitureInfo> garnitures;
                    int numOfItems;
                    try
                    {
                        // инициализируем информацию об отделке
                        var objinfo = new ObjectInfo();
                        objinfo.Init(properties[N].IDObj);
                        garnitures = objinfo.GetGarnitures();
                        numOfItems = garnitures.Count;
                    }
                    catch (Exception ex)
                    {
                        throw new AtExceptionXML(ex, i, groupsByGroup[i].nameGroup, (string)properties[N].prs["description"], "Ошибка Класса ObjectInfo");
                    }
                    for (int j = 0; j < numOfItems; ++j)
                    {
                        try
                        {
                            // Aperture entries of the current room are summed per element type in
                            // newElemSource. They are applied after the room's other entries have
                            // been counted.
                            if (garnitures[j].CalculateBy == "aperture") // то есть по одному из четырех конструктивов
                            {
                                bool goOn = false;
                                for (int count = 0; count < newElemSource.Count; ++count)
                                {

                                    if (newElemSource[count].garniture == garnitures[j].ElementType)
                                    {
                                        newElemSource[count].calculate_area += garnitures[j].RealValue;
                                        goOn = true;
                                        break;
                                    }
                                }
                                if (!goOn)
                                {
                                    var newGc = new GarnitureCommun();
                                    newGc.garniture = garnitures[j].ElementType;
                                    newGc.calculate_area = garnitures[j].RealValue;
                                    newElemSource.Add(newGc);
                                }
                            }
                            else
                            {
                                string ElementType = garnitures[j].ElementType;
                                for (int k = 0; k < validNamesGarniture.Count; ++k)
                                {
                                    // A non-aperture entry matches the first column with the same
                                    // type. NumsOfSameGarns counts the room's matches for that
                                    // column.
                                    if (ElementType == validNamesGarniture[k])
                                    {
                                        if (!groupsGarn[k].isModifi)
                                        {
                                            groupsGarn[k].garniture = garnitures[j].Garniture;
                                            groupsGarn[k].isModifi = true;
                                            groupsGarn[k].calculate_area = garnitures[j].RealValue;
                                            NumsOfSameGarns[k] += 1;
                                        }
                                        else
                                        {
                                            double val = garnitures[j].RealValue;
                                            val += groupsGarn[k].calculate_area;
                                            groupsGarn[k].calculate_area = val;
                                            NumsOfSameGarns[k] += 1;
                                        }
                                        if (!isFull)
                                        {
                                            isFull = true;
                                        }

                                        // The first non-empty description from any room in the
                                        // group goes into the last column of the group's row.
                                        if (!String.IsNullOrEmpty(garnitures[j].Description) && addiotionalDescrition == null)
                                        {

                                            addiotionalDescrition = garnitures[j].Description;
                                        }
                                        break;
                                    }
                                }

                            }

                        }
                        catch (Exception ex)
                        {
                            throw new AtExceptionXML(ex, j, groupsByGroup[i].nameGroup, (string)properties[N].prs["description"], "Ошибка XML");
                        }
                    }
                    for (int k = 0; k < newElemSource.Count; ++k)
                    {
                        for (int j = 0; j < groupsGarn.Length; ++j)
                        {
                            // Looks for the aperture's element type in the fixed table row 2, in
                            // the type name columns. The first match gets the aperture total times
                            // the room's matches for that column. Example: an aperture total of
                            // 2.0 and 3 matches add 6.0.
                            if (generalTable[2, beginCol + 1 + j * 2].Value == newElemSource[k].garniture)
                            {
                                groupsGarn[j].calculate_area += newElemSource[k].calculate_area * NumsOfSameGarns[j];
                                break;
                            }
                        }
                    }
                    if (this.currentPosition + biggerStep < 1000)
                    {
                        this.currentPosition += biggerStep;
                        progr.SetPosition(this.currentPosition);
                    }
                }
                // A group whose rooms have no matching finish writes no row. The next group still
                // gets the header rows.
                if (isFull)
                {
                    if (!isInvoked)
                    {
                        if (needHeaderRow)
                        {
                            for (int K = 0; K < range; ++K)
                            {
                                generalTable.Rows.CopyRange(sectionIndexRow, generalTable.Rows.Count, 1, false);
                            }
                        }
                        isInvoked = true;
                    }
                    generalTable.Rows.CopyRange(rowNameOrNumberIndex, generalTable.Rows.Count, 1, false);
                    int currRow = generalTable.Rows.Count - 1;
                    generalTable[currRow, beginCol].Value = groupsByGroup[i].nameGroup;
                    generalTable[currRow, generalTable.Columns.Count - 1].Value = addiotionalDescrition;

                    for (int j = 0; j < groupsGarn.Length; ++j)
                    {
                        // Columns for types with no finish in the group stay as copied from the
                        // prototype row.
                        if (groupsGarn[j].garniture != null)
                        {
                            generalTable[currRow, beginCol + 1 + 2 * j].Value = groupsGarn[j].garniture;
                            double finishMeasure = Math.Round(groupsGarn[j].calculate_area, countValuesAfterPoint);
                            generalTable[currRow, beginCol + 2 + 2 * j].Value = finishMeasure > 0 ? (finishMeasure).ToString(Util.GetCulture()) : "-";

                        }
                    }
                }
            }
            return isInvoked;
        }

        /// <summary>
        /// Writes one row per room with finishes. The name column of each type is merged over all
        /// rows of the call and shows the first finish name found for that type.
        /// </summary>
        private bool WriteGroupByGroupUnion(List<ObjectCharacter> externalList, List<string> garnitures, int beginCol, bool needHeaderRow, int range, int finishMeasure)
        {
            if (this.generalTable == null) return false;

            if (externalList.Count == 0 || garnitures.Count == 0) return false;
            // First room row of this call: after range header copies, when callers ask for a
            // header.
            int currRow = generalTable.Rows.Count + range;
            bool needRows = false;
            List<string> addiotionalDescrition = new List<string>();
            for (int i = 0; i < garnitures.Count; ++i)
            {
                addiotionalDescrition.Add("");
            }
            int currentStep = Math.Abs(finishMeasure / externalList.Count);
            for (int i = 0; i < externalList.Count; ++i)
            {
                bool isMore = false;
                List<GarnitureInfo> garnInfs;
                int numIterInfs;
                try
                {
                    // инициализируем информацию об отделке
                    var objinfo = new ObjectInfo();
                    objinfo.Init(externalList[i].IDObj);
                    garnInfs = objinfo.GetGarnitures();
                    numIterInfs = garnInfs.Count;
                }
                catch (Exception ex)
                {
                    throw new AtExceptionXML(ex, i, null, (string)externalList[i].prs["description"], "Ошибка Класса ObjectInfo");
                }
                //Переменные для хранения информации об элементах одного объекта
                bool isAddedComment = false;
                var newElemSource = new List<GarnitureCommun>();
                var NumsOfSameGarns = new int[garnitures.Count];
                for (int k = 0; k < NumsOfSameGarns.Length; ++k)
                {
                    NumsOfSameGarns[k] = 0;
                }
                var sumGarns = new double[garnitures.Count];
                for (int k = 0; k < sumGarns.Length; ++k)
                {
                    sumGarns[k] = 0;
                }
                for (int j = 0; j < numIterInfs; ++j)
                {
                    try
                    {
                        // Aperture entries are totalled per element type for the current room,
                        // then applied once the room's matches are known.
                        if (garnInfs[j].CalculateBy == "aperture") // то есть по одному из четырех конструктивов
                        {
                            bool goOn = false;
                            for (int count = 0; count < newElemSource.Count; ++count)
                            {

                                if (newElemSource[count].garniture == garnInfs[j].ElementType) // и в этом случае высчитываем конструктив для каждого обьекта без повторения
                                {
                                    newElemSource[count].calculate_area += garnInfs[j].RealValue;
                                    goOn = true;
                                    break;
                                }
                            }
                            if (!goOn)
                            {
                                var newGc = new GarnitureCommun();
                                newGc.garniture = garnInfs[j].ElementType;
                                newGc.calculate_area = garnInfs[j].RealValue;
                                newElemSource.Add(newGc);
                            }

                        }
                        else
                        {
                            string ElementType = garnInfs[j].ElementType;
                            for (int k = 0; k < garnitures.Count; ++k)
                            {
                                if (ElementType == garnitures[k])
                                {
                                    if (!isMore)
                                    {
                                        if (!needRows)
                                        {
                                            needRows = true;
                                            if (needHeaderRow)
                                            {
                                                for (int rn = 0; rn < range; ++rn)
                                                { generalTable.Rows.CopyRange(sectionIndexRow, generalTable.Rows.Count, 1, false); }
                                            }
                                        }
                                        isMore = true;
                                        generalTable.Rows.CopyRange(rowNameOrNumberIndex, generalTable.Rows.Count, 1, false);

                                    }
                                    int currentCol = generalTable.Rows.Count - 1;
                                    // Keeps the first finish name seen for type k across all rooms
                                    // of the call. It is written into the merged cell at the end.
                                    if (addiotionalDescrition[k] == null || addiotionalDescrition[k] == "")
                                    {
                                        addiotionalDescrition[k] = garnInfs[j].Garniture;
                                    }

                                    sumGarns[k] += garnInfs[j].RealValue;
                                    NumsOfSameGarns[k] += 1;
                                    if (!String.IsNullOrEmpty(garnInfs[j].Description) && !isAddedComment)
                                    {
                                        generalTable[currentCol, generalTable.Columns.Count - 1].Value = garnInfs[j].Description;
                                        isAddedComment = true;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new AtExceptionXML(ex, j, null, (string)externalList[i].prs["description"], "Ошибка XML");
                    }
                }
                if (isMore)
                {
                    int currentColumn = generalTable.Rows.Count - 1;

                    // Turns off vertical fitting for the label cell before the label is written.
                    generalTable[currentColumn, beginCol].VertFits = VerticalFitsEnum.None;


                    switch (byNumbers)
                    {
                        case ChoiceByNumbers.none_number:
                            {
                                generalTable[currentColumn, beginCol].Value = (string)externalList[i].prs["description"];
                                break;
                            }
                        case ChoiceByNumbers.number_and_value:
                            {
                                generalTable[currentColumn, beginCol].Value = (string)externalList[i].prs["number"] + " " + (string)externalList[i].prs["description"];
                                break;
                            }
                        case ChoiceByNumbers.only_number:
                            {
                                generalTable[currentColumn, beginCol].Value = (string)externalList[i].prs["number"];
                                break;
                            }
                    }
                    if (newElemSource.Count > 0)
                    {
                        for (int j = 0; j < newElemSource.Count; ++j)
                        {
                            for (int k = 0; k < garnitures.Count; ++k)
                            {
                                // As in WriteGroupByGroupSummary, aperture totals are matched
                                // against the type names in row 2 and multiplied by the room's
                                // matches for that type.
                                if (generalTable[2, beginCol + 1 + k * 2].Value == newElemSource[j].garniture)
                                {
                                    sumGarns[k] += newElemSource[j].calculate_area * NumsOfSameGarns[k];
                                    break;
                                }
                            }
                        }
                    }
                    // Only value cells are written per room. Finish names come from the merge
                    // below. Values that round to 0 or below are shown as a dash.
                    for (int j = 0; j < garnitures.Count; ++j)
                    {
                        double summaryValue = Math.Round(sumGarns[j], countValuesAfterPoint);
                        generalTable[currentColumn, beginCol + 2 + j * 2].Value = summaryValue > 0 ? (summaryValue).ToString(Util.GetCulture()) : "-";

                    }
                }
                if (this.currentPosition + currentStep < 1000)
                {
                    this.currentPosition += currentStep;
                    progr.SetPosition(this.currentPosition + currentStep);
                }
            }
            if (needRows)
            {
                for (int j = 0; j < garnitures.Count; ++j)
                {
                    // The garniture name column is merged over the rows written starting at
                    // currRow; objects without a matching finishing add no row.
                    Rectangle mergeRect = new Rectangle(beginCol + 1 + j * 2, currRow, 0, generalTable.Rows.Count - 1 - currRow);
                    generalTable.Merge(mergeRect);
                    // The merged cell shows the first finish name recorded for each type, or an
                    // empty string if no room had one.
                    generalTable[currRow, beginCol + 1 + j * 2].Value = addiotionalDescrition[j];
                }
            }
            return needRows;
        }
        /// <summary>
        /// Reads the name attribute of each root/garniture_types/garniture element in the
        /// garnitures data file. Empty names are skipped. It returns null on any read error or when
        /// no name is found.
        /// </summary>
        private List<string> getDefaultGarnitures()
        {
            List<string> garnitures = new List<string>();
            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            try
            {
                xml.Load(McContext.GetDataPath(McContext.DataPathType.Garnitures));
                XmlNodeList elems = xml.SelectNodes("root/garniture_types/garniture");
                if (elems != null)
                {
                    foreach (XmlElement elem in elems)
                    {
                        if (elem != null)
                        {
                            var ElementType = elem.GetAttribute("name");
                            if (!String.IsNullOrEmpty(ElementType))
                            {
                                garnitures.Add(ElementType);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return null;
            }
            if (garnitures.Count == 0)
            {
                return null;
            }
            return garnitures;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The designer gives this button DialogResult Cancel, so closing through it reports a
            // cancelled dialog.
            Close();
        }

        private void Help_Click(object sender, EventArgs e)
        {
            McContext.CallHelp("MCS_HELP_SPDS_TABLE_ROOMS_DLG", this.Handle);
        }

        private void Options_Click(object sender, EventArgs e)
        {
            // Opens the application's options for this dialog's settings page. Some of those
            // settings, such as the decimal digit count, are read on the next build.
            McParamManager.CallOptions("17000", this);
        }


        public McTable GetTable()
        {
            return generalTable;
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            byFloor = (ChoiceByFloor)comboBox1.SelectedIndex;
            MemoryForRegistrTable.byFloor = byFloor;
        }

        private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 turns apartment grouping off; any other index turns it on.
            isGroupAppartment = comboBox2.SelectedIndex == 0 ? false : true;
            MemoryForRegistrTable.byApprrtment = isGroupAppartment;
            
        }

        private void comboBox3_SelectedIndexChanged(object sender, EventArgs e)
        {
            byGroup = (ChoiceByGroup)comboBox3.SelectedIndex;
            // The group layout forces numbering to index 0 and locks the numbering combo. Setting
            // the index also runs comboBox4's handler, which stores the reset value.
            if (byGroup == ChoiceByGroup.group)
            {
                comboBox4.SelectedIndex = 0;
                comboBox4.Enabled = false;
            }
            else
            {
                comboBox4.Enabled = true;
            }
            MemoryForRegistrTable.byGroup = byGroup;
        }


        /// <summary>
        /// Handles the form closed event.
        /// </summary>
        private void RegisterForm_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        //===================Касталочные функции от кастом OP1!!!

        /// <summary>
        /// Сравнивает сложный список внешних п-ц с определенным объектом
        /// и добавляет свойства объекта в список с улчетом сравнения компараторов name
        /// </summary>
        /// <param name="properties"> Внешний список </param>
        /// <param name="compareObj"> Компарируемые свойста </param>
        /// <param name="byNums"> Если none_number - компарирование по description </param>
        public static void actComparerPrps(List<ObjectCharacter> properties, ObjectCharacter compareObj, ChoiceByNumbers byNums)
        {
            // Inserts compareObj before the first entry whose key it compares below with
            // Util.CompareStrDigit. An empty key goes to the end, and a non-empty key goes before
            // the first entry with an empty key. The list must already hold an entry unless
            // compareObj's key is empty.
            for (int i = 0; ; ++i)
            {
                // Если без номера и имени - варианта: дополнить isNum ? 
                if (byNums == ChoiceByNumbers.none_number)
                {
                    if (String.IsNullOrEmpty((string)compareObj.prs["description"]))
                    {
                        properties.Add(compareObj);
                        break;
                    }
                    else if (String.IsNullOrEmpty((string)properties[i].prs["description"]))
                    {
                        properties.Insert(i, compareObj);
                        break;
                    }
                    else if (Util.CompareStrDigit((string)compareObj.prs["description"], (string)properties[i].prs["description"]) < 0)
                    {
                        properties.Insert(i, compareObj);
                        break;
                    }
                    else if (i == properties.Count - 1)
                    {
                        properties.Add(compareObj);
                        break;
                    }
                }
                else if (byNums == ChoiceByNumbers.only_number)
                {
                    if (String.IsNullOrEmpty((string)compareObj.prs["number"]))
                    {
                        properties.Add(compareObj);
                        break;
                    }
                    else if (String.IsNullOrEmpty((string)properties[i].prs["number"]))
                    {
                        properties.Insert(i, compareObj);
                        break;
                    }
                    else if (Util.CompareStrDigit((string)compareObj.prs["number"], (string)properties[i].prs["number"]) < 0)
                    {
                        properties.Insert(i, compareObj);
                        break;
                    }
                    else if (i == properties.Count - 1)
                    {
                        properties.Add(compareObj);
                        break;
                    }
                }
                //all
                else
                {
                    // For number_and_value, the key is the number and description joined by a
                    // space. Example: number 12 and description Hall give the key 12 Hall.
                    var compareStr = (string)compareObj.prs["number"] + " " + (string)compareObj.prs["description"];
                    var compareByPropsStr = (string)properties[i].prs["number"] + " " + (string)properties[i].prs["description"];
                    if (String.IsNullOrEmpty(compareStr))
                    {
                        properties.Add(compareObj);
                        break;
                    }
                    else if (String.IsNullOrEmpty(compareByPropsStr))
                    {
                        properties.Insert(i, compareObj);
                        break;
                    }
                    else if (Util.CompareStrDigit(compareStr, compareByPropsStr) < 0)
                    {
                        properties.Insert(i, compareObj);
                        break;
                    }
                    else if (i == properties.Count - 1)
                    {
                        properties.Add(compareObj);
                        break;
                    }
                }
            }
        }
        public bool SetValues(List<ExValue> vls)
        {
            // Value exchange is not supported; every set request reports false.
            return false; // По умолчанию - false
        }

        public List<ExValue> GetValues()
        {
            return null; // По умолчанию - null
        }

        /// <summary>
        /// Переопределялка обработчика окон (выстраивай в свою последовал структуру аналогично)
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // F1 arrives as WM_HELP. It is answered with this dialog's help, and a result of 1
            // marks the message as handled.
            if (m.Msg == WM_HELP)
            {
                Help_Click(null, null);
                m.Result = new IntPtr(1);
                return;
            }
            base.WndProc(ref m);
        }

        #region Component Designer

        ///<summary>
        /// Required designer variable.
        ///</summary> 
        private System.ComponentModel.IContainer components = null;

        ///<summary>
        /// Clean the resources being used.
        ///</summary>
        ///<param name="disposing">True if managed resource should be deleted</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches the common image list assigned in RegisterForm_Shown before the
                // controls are disposed.
                toolStrip1.ImageList = null;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        ///<summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        ///</summary>
        private void McInitializeComponent()
        {
            this.InitializeComponent();
        }

        #endregion

        #region WinForms Designer

        /// <summary>
        /// Resource manager that looks up resources in the application's culture first. If a
        /// culture-specific lookup throws, it falls back to the default lookup.
        /// </summary>
        private class McCompResMan : ComponentResourceManager
        {
            private System.Globalization.CultureInfo Culture
            {
                get { return McContext.GetCulture(); }
            }

            public McCompResMan(Type t)
                : base(t)
            {
            }

            public override object GetObject(string name)
            {
                try { return base.GetObject(name, Culture); } catch { }
                return base.GetObject(name);
            }

            public System.IO.UnmanagedMemoryStream GetStream(string name)
            {
                try { return base.GetStream(name, Culture); } catch { }
                return base.GetStream(name);
            }

            public override string GetString(string name)
            {
                try { return base.GetString(name, Culture); } catch { }
                return base.GetString(name);
            }

            /// <summary>
            /// The culture argument is ignored. The application's culture is tried first, then the
            /// invariant culture, and any failure of both is swallowed.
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
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Designer layout: four combo boxes for the layout choices, the checked list of types,
        /// toolbar buttons for help and options, and the build and cancel buttons. The build button
        /// is the accept button and the cancel button is the cancel button.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new McCompResMan(typeof(RegisterForm));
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
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.BackColor = System.Drawing.SystemColors.Control;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Help,
            this.Options});
            this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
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
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.BackColor = System.Drawing.Color.White;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Step = 1;
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            // 
            // RegisterForm
            // 
            this.AcceptButton = this.button5;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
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

        #endregion WinForms Designer

        private Label label1;
        private ComboBox comboBox1;
        private GroupBox groupBox1;
        private GroupBox groupBox3;
        private CheckedListBox checkedListBox1;
        private McToolStrip toolStrip1;
        private ToolStripButton Help;
        private ToolStripButton Options;
        /// <summary>
        /// Build button. Its click handler creates the table and closes the dialog with OK or
        /// Cancel.
        /// </summary>
        private Button button5;
        private Button button1;
        private Label label3;
        private ComboBox comboBox3;
        private Label label2;
        private ComboBox comboBox2;
        private Label label4;
        private ComboBox comboBox4;
        private ProgressBar progressBar1;
        private SplitContainer splitContainer1;
        private Panel panel1;
    }

}
