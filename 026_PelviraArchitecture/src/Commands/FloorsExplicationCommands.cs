/*
 * Builds and rebuilds a floor-finish schedule table from selected room objects. The create command
 * asks for rooms, shows the settings dialog, reads each room's flooring into RoomInfo and
 * FlooringInfo records, fills a table loaded from a template and stores the room GUIDs and
 * settings on the table as custom properties. The edit command reads those properties back from a
 * chosen table, lets the user change settings or rooms, builds a fresh table at the old table's
 * corner and erases the old one. Filling runs in order: LoadTableInfo finds placeholder cells,
 * rooms are grouped, WriteRoomGroup appends rows copied from the template row, and that row is
 * deleted last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Xml;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Symbols;
using Pelvira.Symbols.Tables;
using Pelvira.Architecture.Controls;

namespace Pelvira.Architecture.Commands
{
    [ContainsCommands]
    internal sealed class FloorsExplicationCommands
    {
        /// <summary>
        /// The constructor is private, so instances only come from the two static command methods,
        /// and each run starts with empty room and flooring lists and all column indices at -1.
        /// </summary>
        private FloorsExplicationCommands()
        { }

        [CommandMethod("explfloors", CommandFlags.NoPrefix)]
        static public void cmdMakeFloorsExplication()
        {
            // A new instance per invocation keeps the room list, flooring table and column indices
            // of one run from reaching the next.
            var fec = new FloorsExplicationCommands();
            fec.MakeFloorsExplication();
        }

        private void MakeFloorsExplication()
        {
            // An empty or cancelled selection ends the command before any dialog is shown.
            McObjectId[] roomIds = McObjectManager.SelectObjects(FloorsExplicationResources.SelectRooms_Prompt, false, McRoom.TypeID);
            if (roomIds == null || roomIds.Length == 0)
                return;

            var settingsDialog = new FloorsExplicationSettingsForm();
            settingsDialog.NumberOfRooms = roomIds.Length;
            // The dialog can reselect rooms; the handler replaces the captured roomIds array, so
            // the rooms read after OK are the last ones picked, not the first selection.
            settingsDialog.RoomsSelected += (sender, e) =>
            {
                roomIds = e.RoomIds;
                settingsDialog.NumberOfRooms = roomIds.Length;
            };
            if (settingsDialog.ShowDialog(McContext.MainWindow()) != System.Windows.Forms.DialogResult.OK)
                return;
            // Settings are taken only after OK, because LoadTableInfo, GroupRoomsByFlooring and
            // WriteRoomGroup all read _explicationSettings.
            _explicationSettings = settingsDialog.ExplicationSettings;

            // A result of -1 (null input) or 0 (no readable rooms) stops the command before any
            // table is created.
            if (UpdateRoomInfoList(roomIds) <= 0)
                return;

            using (McTable table = new McTable())
            {
                // The template identifier passed to LoadFromBase comes from an application
                // parameter; the edit command reads the same parameter, so both commands build
                // from the same template.
                long tableId = McParamManager.GetInt64Param(20674);
                if (!table.LoadFromBase(tableId))
                    return;
                // Here the table is added to the document before it is filled, and each failing
                // step simply returns.
                if (!McObjectManager.Add2Document(table.DbEntity))
                    return;
                if (!FillExplicationTable(table))
                    return;
                // Custom properties are saved only when placement returns s_Ok.
                if (table.PlaceObject(McEntity.PlaceFlags.Wout_Params) != hresult.s_Ok)
                    return;
                // The stored room GUIDs and settings let editexplfloors rebuild this table later.
                using (McDbEntity tableDbEntity = table.DbEntity)
                    SaveExplicationInfo(tableDbEntity);
            }
        }

        [CommandMethod("editexplfloors", CommandFlags.NoPrefix)]
        static public void cmdEditFloorsExplication(object args)
        {
            McObjectId oldTableId = McObjectId.Null;
            // When args is a list of strings, its first item is parsed as the table id; any other
            // argument leaves the id Null, and EditFloorsExplication then asks the user to pick a
            // table.
            if (args is List<string>)
            {
                List<string> argList = (List<string>)args;
                if (argList.Count > 0)
                    oldTableId = McObjectId.Parse(argList[0]);
            }
            var fec = new FloorsExplicationCommands();
            fec.EditFloorsExplication(oldTableId);
        }

        /// <summary>
        /// Custom property names and the type GUID written by SaveExplicationInfo and checked by
        /// EditFloorsExplication; changing any of them stops tables saved with the old values from
        /// being recognised for editing.
        /// </summary>
        private const string TableTypeIdCustomPropertyName = "TableTypeId";
        private static readonly Guid FloorsExplicationTableTypeId = new Guid("44D8793C-59E9-44E2-B44C-9BB2933C117D");
        private const string RoomIdsCustomPropertyName = "RoomIds";
        private const string ExplicationSettingsCustomPropertyName = "ExplSettings";

        public void EditFloorsExplication(McObjectId oldTableId)
        {
            if (oldTableId.IsNull)
            {
                oldTableId = McObjectManager.SelectObject(FloorsExplicationResources.SelectTable_Prompt);
                if (oldTableId.IsNull)
                    return;
            }

            // Besides being a table, the picked object must carry the type GUID, the settings
            // string and the room list; if any is missing or unreadable the method returns without
            // a prompt.
            if (!oldTableId.IdentifiesObjectOfType<McTable>())
                return;

            McObjectId[] roomIds = null;
            Point3d tableBasePoint;
            using (var tableDbEntity = oldTableId.GetObjectOfType<McDbEntity>())
            {
                if (tableDbEntity == null)
                    return;
                McProperties props = tableDbEntity.CustomProperties;
                string tableTypeIdString = props[TableTypeIdCustomPropertyName] as string;
                Guid tableTypeId;
                if (tableTypeIdString == null ||
                    !Guid.TryParse(tableTypeIdString, out tableTypeId) ||
                    tableTypeId != FloorsExplicationTableTypeId)
                {
                    return;
                }

                string settingsInfo = props[ExplicationSettingsCustomPropertyName] as string;
                if (settingsInfo != null)
                    _explicationSettings = FloorsExplicationSettings.FromBase64String(settingsInfo);
                else
                    return;

                string roomIdsInfo = props[RoomIdsCustomPropertyName] as string;
                if (roomIdsInfo != null)
                {
                    List<McObjectId> roomIdsList = new List<McObjectId>();
                    // The stored list has GUIDs separated by spaces plus a trailing space;
                    // RemoveEmptyEntries drops the empty piece that trailing space would produce.
                    string[] idStrings = roomIdsInfo.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string idString in idStrings)
                    {
                        Guid roomGuid;
                        if (!Guid.TryParse(idString, out roomGuid))
                            continue;
                        // When the GUID cannot be looked up, an id is built straight from it; only
                        // ids that still identify a room are kept, so deleted rooms and bad tokens
                        // are skipped.
                        McObjectId roomId = McObjectManager.GetObjectIdByGuid(roomGuid);
                        if (roomId.IsNull)
                            roomId = new McObjectId(roomGuid);
                        if (roomId.IdentifiesObjectOfTypeID(McRoom.TypeID))
                            roomIdsList.Add(roomId);
                    }
                    roomIds = roomIdsList.ToArray();
                }
                else
                    return;

                // The first 2D corner of the old table's bounding box is kept as the place to put
                // the rebuilt table.
                tableBasePoint = tableDbEntity.BoundingBox.Get2dCorners()[0];
            }

            var settingsDialog = new FloorsExplicationSettingsForm();
            // The dialog opens with the saved settings and the recovered room count, and room
            // reselection works as in the create command.
            settingsDialog.ExplicationSettings = _explicationSettings;
            settingsDialog.NumberOfRooms = roomIds.Length;
            settingsDialog.RoomsSelected += (sender, e) =>
            {
                roomIds = e.RoomIds;
                settingsDialog.NumberOfRooms = roomIds.Length;
            };
            if (settingsDialog.ShowDialog(McContext.MainWindow()) != System.Windows.Forms.DialogResult.OK)
                return;
            _explicationSettings = settingsDialog.ExplicationSettings;


            if (UpdateRoomInfoList(roomIds) <= 0)
                return;

            using (McTable table = new McTable())
            {
                long tableId = McParamManager.GetInt64Param(20674);
                if (!table.LoadFromBase(tableId))
                    return;
                // Unlike the create command, this fills the table before adding it to the
                // document.
                if (!FillExplicationTable(table))
                    return;
                using (McDbEntity tableDbEntity = table.DbEntity)
                {
                    if (tableDbEntity != null)
                    {
                        if (!McObjectManager.Add2Document(tableDbEntity))
                            return;

                        // Displacing by the corner point taken as a vector moves the new table by
                        // the vector from the origin to the old table's first corner.
                        tableDbEntity.Transform(Matrix3d.Displacement(tableBasePoint.GetAsVector()));
                        // The old table is erased only after the new one was added, so a failed
                        // add leaves the original in place.
                        McObjectManager.Erase(oldTableId);
                        SaveExplicationInfo(tableDbEntity);
                    }
                }
            }

        }

        /// <summary>
        /// Fills the template table from _roomInfoList and returns false when there are no rooms or
        /// the template lacks a placeholder. Rooms are ordered by number with Util.CompareStrDigit
        /// first, so groups and name lists follow that order.
        /// </summary>
        private bool FillExplicationTable(McTable table)
        {
            if (table == null || _roomInfoList.Count == 0)
                return false;

            if (!LoadTableInfo(table))
            {
                McNotificator.CreateMessage(FloorsExplicationResources.BadTableTemplate_Message, NotificationEnumMgd.Warning);
                return false;
            }

            //Сортируем список помещений
            _roomInfoList.Sort((a, b) => Util.CompareStrDigit(a.RoomNumber, b.RoomNumber));

            // In room-type mode the room column shows the type name once per type, merged over
            // every row of that type; the other modes put per-flooring room names in that column
            // through WriteRoomGroup.
            if (_explicationSettings.RoomIdentificationType == RoomIdentificationType.RoomType)
            {
                //Группируем помещения по типам и для каждой группы заполняем строки бэлицы
                Dictionary<string, List<RoomInfo>> roomGroupsByType = new Dictionary<string, List<RoomInfo>>();
                // The dictionary finds a group quickly, while this list keeps groups in the order
                // their first room appears in the sorted room list.
                List<string> sortedGroupNames = new List<string>();
                foreach (RoomInfo ri in _roomInfoList)
                {
                    string roomGroupName = ri.RoomGroup;
                    List<RoomInfo> roomInfoList = null;
                    if (!roomGroupsByType.TryGetValue(ri.RoomGroup, out roomInfoList))
                    {
                        roomInfoList = new List<RoomInfo>();
                        roomGroupsByType.Add(roomGroupName, roomInfoList);
                        sortedGroupNames.Add(roomGroupName);
                    }
                    roomInfoList.Add(ri);
                }

                foreach (string roomGroupName in sortedGroupNames)
                {
                    Pelvira.Symbols.Tables.McTable.RowsCollection rows = table.Rows;
                    // Rows are only ever appended, so the row count before writing marks the first
                    // row of this type's block.
                    int rowStart = rows.Count;
                    List<RoomGroup> flooringGroup = GroupRoomsByFlooring(roomGroupsByType[roomGroupName]);
                    foreach (RoomGroup roomGroup in flooringGroup)
                        WriteRoomGroup(table, roomGroup);

                    int rowsWritten = rows.Count - rowStart;
                    if (rowsWritten > 0)
                    {
                        table[rowStart, _iRoomIdColumn].Value = roomGroupName;
                        if (rowsWritten > 1)
                        {
                            // The rectangle's X is the column, Y the first row and Height the
                            // extra rows, so three rows starting at row 5 give Y=5, Height=2.
                            Rectangle mergeArea = new Rectangle(_iRoomIdColumn, rowStart, 0, rowsWritten - 1);
                            table.Merge(mergeArea);
                        }
                    }
                }
            }
            else
            {
                List<RoomGroup> flooringGroup = GroupRoomsByFlooring(_roomInfoList);
                foreach (RoomGroup roomGroup in flooringGroup)
                    WriteRoomGroup(table, roomGroup);
            }

            //Удляем строку-шаблон
            table.Rows.Delete(_iTemplateRow);
            // The template row must be deleted only after every group is written, because
            // WriteRoomGroup copies each new row from it; new rows are appended after it, so their
            // indices were not shifted while writing.
            return true;
        }

        #region internal classes implementation

        /// <summary>
        /// One room's values, captured once so the table can be filled without reopening room
        /// objects. FlooringId is an index into the shared flooring table, not a platform
        /// identifier.
        /// </summary>
        private class RoomInfo
        {
            public Guid RoomGuid
            {
                get;
                private set;
            }

            public string RoomGroup
            {
                get;
                private set;
            }

            public string RoomNumber
            {
                get;
                private set;
            }

            public string RoomDescription
            {
                get;
                private set;
            }

            public double RoomArea
            {
                get;
                private set;
            }

            public int FlooringId
            {
                get;
                private set;
            }

            private RoomInfo()
            { }

            /// <summary>
            /// Returns null when the room or its database entity cannot be opened. Identical
            /// floorings share an index: IndexOf uses FlooringInfo.Equals, and a flooring not yet
            /// in the list is appended and gets the last index, e.g. the third distinct flooring
            /// gets index 2.
            /// </summary>
            static public RoomInfo Create(McObjectId roomId, List<FlooringInfo> flooringTable)
            {
                using (McRoom room = roomId.GetObjectOfType<McRoom>())
                {
                    if (room == null)
                        return null;
                    using (McDbObject roomDbObj = room.DbEntity)
                    {
                        if (roomDbObj == null)
                            return null;
                        RoomInfo ri = new RoomInfo();
                        ri.RoomGuid = roomDbObj.ID.ToGuid();
                        ri.RoomGroup = room.Group;
                        ri.RoomNumber = room.Number;
                        ri.RoomDescription = room.Description;
                        ri.RoomArea = room.Area;
                        FlooringInfo currentFlooringInfo = FlooringInfo.Create(room);
                        // When FlooringInfo.Create returns null, IndexOf looks for a null entry,
                        // so all rooms with unreadable flooring share one null slot that
                        // WriteRoomGroup handles.
                        int fiIndex = flooringTable.IndexOf(currentFlooringInfo);
                        if (fiIndex == -1)
                        {
                            flooringTable.Add(currentFlooringInfo);
                            fiIndex = flooringTable.Count - 1;
                        }
                        ri.FlooringId = fiIndex;

                        return ri;
                    }
                }
            }
        }

        /// <summary>
        /// Flooring description of one room: type, label, picture name and an ordered list of
        /// layers, compared by value so rooms with the same flooring fall into one group.
        /// </summary>
        private class FlooringInfo
        {
            private FlooringInfo()
            {
                Layers = new List<FlooringLayerInfo>();
            }

            public string Type
            {
                get;
                private set;
            }

            public string Label
            {
                get;
                private set;
            }

            public string Emf
            {
                get;
                private set;
            }

            public List<FlooringLayerInfo> Layers
            {
                get;
                private set;
            }

            /// <summary>
            /// Returns null for a missing room or entity, a flooring XML without a root/flooring
            /// node, or any exception while reading properties or parsing, because the catch
            /// swallows it. Missing string properties become empty strings, so Equals compares them
            /// as equal.
            /// </summary>
            static public FlooringInfo Create(McRoom room)
            {
                if (room == null)
                    return null;
                using (McDbEntity roomDbEnt = room.DbEntity)
                {
                    if (roomDbEnt == null)
                        return null;

                    try
                    {
                        FlooringInfo result = new FlooringInfo();

                        //Извлекаем свойства по напольному покрытию непосредственно из объекта помещения
                        result.Type = roomDbEnt.ObjectProperties["mc_flooring_type"] as string;
                        if (result.Type == null)
                            result.Type = string.Empty;

                        result.Label = roomDbEnt.ObjectProperties["label_flooring"] as string;
                        if (result.Label == null)
                            result.Label = string.Empty;

                        result.Emf = roomDbEnt.ObjectProperties["mc_flooring_emf"] as string;
                        if (result.Emf == null)
                            result.Emf = string.Empty;

                        XmlDocument flooringXml = new XmlDocument();
                        // With no resolver the XML document loads no external entities or DTDs.
                        flooringXml.XmlResolver = null;
                        flooringXml.LoadXml(roomDbEnt.ObjectProperties["mc_flooring"] as string);
                        XmlNode flooringNode = flooringXml.SelectSingleNode("root/flooring");
                        if (flooringNode == null)
                            return null;
                        foreach (XmlElement element in flooringNode.SelectNodes("layer"))
                        {
                            FlooringLayerInfo flLayerInfo = new FlooringLayerInfo();
                            // Only props named cont, thick and unit are read; others are ignored,
                            // and a missing prop leaves that field null.
                            foreach (XmlElement prop in element.SelectNodes("prop"))
                                switch (prop.GetAttribute("name"))
                                {
                                    case "cont":
                                        flLayerInfo.Material = prop.InnerText;
                                        break;

                                    case "thick":
                                        flLayerInfo.Thickness = prop.InnerText;
                                        break;

                                    case "unit":
                                        flLayerInfo.Units = prop.InnerText;
                                        break;
                                }
                            // Layers with thickness exactly "0" are left out; a layer with no
                            // thick prop has null thickness and is kept.
                            if (flLayerInfo.Thickness != "0")
                                result.Layers.Add(flLayerInfo);
                        }
                        return result;
                    }
                    catch { }
                }
                return null;
            }

            /// <summary>
            /// Two floorings are equal when type, label, picture and every layer match pairwise in
            /// the same order; the same layers in a different order count as different.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj is FlooringInfo)
                {
                    var fi = (FlooringInfo)obj;
                    if (Type == fi.Type && Label == fi.Label && Emf == fi.Emf && Layers.Count == fi.Layers.Count)
                    {
                        int j, n = Layers.Count;
                        for (j = 0; j < n; ++j)
                            if (!Layers[j].Equals(fi.Layers[j]))
                                return false;
                        return true;
                    }
                }
                return false;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// One flooring layer as the raw strings from the XML; being a struct, copies compare by
        /// the three fields.
        /// </summary>
        private struct FlooringLayerInfo
        {
            public string Material;

            public string Thickness;

            public string Units;

            public override bool Equals(object obj)
            {
                if (obj is FlooringLayerInfo)
                {
                    var fli = (FlooringLayerInfo)obj;
                    return Material == fli.Material && Thickness == fli.Thickness && Units == fli.Units;
                }
                return false;
            }

            public override int GetHashCode()
            {
                return Material.GetHashCode() ^ Thickness.GetHashCode() ^ Units.GetHashCode();
            }
        }

        /// <summary>
        /// Rooms that share one flooring index: their comma-joined names and their summed area.
        /// </summary>
        private class RoomGroup
        {
            public RoomGroup()
            { }

            public string RoomNames;
            public double TotalArea;
            public int FlooringId;
        }
        #endregion

        private void SaveExplicationInfo(McDbEntity tableDbEntity)
        {
            if (tableDbEntity == null)
                return;
            McProperties props = tableDbEntity.CustomProperties;
            // Links the table to the editexplfloors command with a resource label; TableTypeId
            // marks the table as a floor schedule for the check in EditFloorsExplication.
            props["mcEditRedefine"] = new string[] { "editexplfloors", FloorsExplicationResources.EditTableConfiguration };
            props[TableTypeIdCustomPropertyName] = FloorsExplicationTableTypeId;
            string roomsInfo = string.Empty;
            // Room GUIDs are joined with a space after each one, e.g. two rooms give "guidA guidB
            // ", the form EditFloorsExplication splits.
            foreach (RoomInfo ri in _roomInfoList)
                roomsInfo += ri.RoomGuid.ToString() + ' ';
            props[RoomIdsCustomPropertyName] = roomsInfo;
            props[ExplicationSettingsCustomPropertyName] = _explicationSettings.ToBase64String();
        }

        /// <summary>
        /// Appends the rows for one flooring group: a single template copy when the flooring is
        /// null or has no layers, otherwise one copied row per layer with material, thickness and
        /// units. Type label, picture, area and room names go only in the group's first row, and
        /// those columns are then merged over the group.
        /// </summary>
        private void WriteRoomGroup(McTable table, RoomGroup roomGroup)
        {
            if (table == null || roomGroup == null)
                return;

            Pelvira.Symbols.Tables.McTable.RowsCollection rows = table.Rows;

            // The group's first row index is taken before any copy, because every later row is
            // appended after it.
            int currentRow = rows.Count;

            FlooringInfo flInfo = _flooringInfoTable[roomGroup.FlooringId];
            if (flInfo == null || flInfo.Layers.Count == 0)
            {
                // A failed copy ends the method at once, leaving any rows already copied without
                // labels or merging.
                if (!rows.CopyRange(_iTemplateRow, currentRow, 1, false))
                    return;
            }
            else
            {
                int rowIndex;
                foreach (FlooringLayerInfo flLayerData in flInfo.Layers)
                {
                    rowIndex = rows.Count;
                    if (!rows.CopyRange(_iTemplateRow, rowIndex, 1, false))
                        return;
                    if (!string.IsNullOrEmpty(flLayerData.Material))
                        table[rowIndex, _iFloorLayerMaterialColumn].Value = flLayerData.Material;
                    if (!string.IsNullOrEmpty(flLayerData.Thickness))
                        table[rowIndex, _iFloorLayerThicknessColumn].Value = flLayerData.Thickness;
                    if (!string.IsNullOrEmpty(flLayerData.Units))
                        table[rowIndex, _iFloorLayerUnitsColumn].Value = flLayerData.Units;
                }
            }

            // In room-type mode this column is written and merged per type by
            // FillExplicationTable, so it is skipped here.
            if (_explicationSettings.RoomIdentificationType != RoomIdentificationType.RoomType &&
                !string.IsNullOrEmpty(roomGroup.RoomNames))
            {
                table[currentRow, _iRoomIdColumn].Value = roomGroup.RoomNames;
            }

            if (flInfo != null && !string.IsNullOrEmpty(flInfo.Label))
                table[currentRow, _iFloorTypeColumn].Value = flInfo.Label;

            if (flInfo != null && !string.IsNullOrEmpty(flInfo.Emf))
            {
                string emfFolder = McContext.GetDataPath(McContext.DataPathType.mcTableSymbols);
                // The flooring picture is embedded from the table-symbols data folder by the file
                // name stored on the room.
                table[currentRow, _iFloorDrawingColumn].EmbedBlock(flInfo.Emf, emfFolder);
            }

            // Area is rounded to two decimals before conversion, e.g. 12.3456 becomes 12.35.
            table[currentRow, _iFloorAreaColumn].Value = Util.ObjectToString(Math.Round(roomGroup.TotalArea, 2));

            int totalRows = rows.Count - currentRow;
            if (totalRows > 1)
            {
                // Height is the number of extra rows, so a three-layer flooring merges its first
                // row with the next two in each listed column.
                Rectangle mergeArea = new Rectangle(_iFloorTypeColumn, currentRow, 0, totalRows - 1);
                table.Merge(mergeArea);
                mergeArea.X = _iFloorDrawingColumn;
                table.Merge(mergeArea);
                mergeArea.X = _iFloorAreaColumn;
                table.Merge(mergeArea);
                if (_explicationSettings.RoomIdentificationType != RoomIdentificationType.RoomType)
                {
                    mergeArea.X = _iRoomIdColumn;
                    table.Merge(mergeArea);
                }
            }

            // The first cell's top border lineweight is copied to the bottom border of every cell
            // in the group's first row.
            int lineweight = -1;
            foreach (Cell c in rows[currentRow].Cells)
            {
                if (lineweight == -1)
                    lineweight = c.GetBorderLineweight(BorderTypesEnum.Top);
                c.SetBorderLineweight(BorderTypesEnum.Bottom, lineweight);
            }
        }

        #region utils

        /// <summary>
        /// Groups rooms by flooring index, keeping the order in which each flooring first appears.
        /// Example with room numbers: 101 (10.0 m², flooring 0), 102 (5.5, flooring 1), 103 (4.0,
        /// flooring 0) give ["101, 103", 14.0] then ["102", 5.5]. Null or empty input returns an
        /// empty list.
        /// </summary>
        private List<RoomGroup> GroupRoomsByFlooring(List<RoomInfo> roomInfoList)
        {
            List<RoomGroup> result = new List<RoomGroup>();
            if (roomInfoList == null || roomInfoList.Count == 0)
                return result;

            Dictionary<int, RoomGroup> roomGroups = new Dictionary<int, RoomGroup>();

            foreach (RoomInfo roomInfo in roomInfoList)
            {
                RoomGroup roomsList = null;
                if (!roomGroups.TryGetValue(roomInfo.FlooringId, out roomsList))
                {
                    roomsList = new RoomGroup() { FlooringId = roomInfo.FlooringId };
                    roomGroups.Add(roomInfo.FlooringId, roomsList);
                    result.Add(roomsList);
                }

                string roomName = null;
                // In room-type mode no name is chosen, so RoomNames stays null and only the area
                // is summed.
                switch (_explicationSettings.RoomIdentificationType)
                {
                    case RoomIdentificationType.RoomNumber:
                        roomName = roomInfo.RoomNumber;
                        break;
                    case RoomIdentificationType.RoomName:
                        roomName = roomInfo.RoomDescription;
                        break;
                }

                if (!string.IsNullOrEmpty(roomName))
                {
                    if (roomsList.RoomNames == null)
                        roomsList.RoomNames = roomName;
                    else
                        roomsList.RoomNames += ", " + roomName;
                }

                roomsList.TotalArea += roomInfo.RoomArea;
            }
            return result;
        }

        /// <summary>
        /// Изменяем название типов помпещений в параметрическом блоке-шаблоне
        /// </summary>
        private bool LoadTableInfo(McTable table)
        {
            // Scans every cell for placeholder texts and records their row and column; when a
            // placeholder occurs twice the last one found wins. The room-column header is replaced
            // with a localized heading for the chosen identification mode.
            if (table == null)
                return false;

            int rowCount = table.Rows.Count;
            for (int r = 0; r < rowCount; r++)
            {
                int colCount = table.Columns.Count;
                for (int c = 0; c < colCount; c++)
                {
                    switch (table[r, c].Value)
                    {
                        case "$HeaderNameOrNumber":
                            _iRoomIdColumn = c;
                            switch (_explicationSettings.RoomIdentificationType)
                            {
                                case RoomIdentificationType.RoomNumber:
                                    table[r, c].Value = FloorsExplicationResources.RoomNumber;
                                    break;
                                case RoomIdentificationType.RoomName:
                                    table[r, c].Value = FloorsExplicationResources.RoomName;
                                    break;
                                case RoomIdentificationType.RoomType:
                                    table[r, c].Value = FloorsExplicationResources.RoomType;
                                    break;
                                default:
                                    // An identification mode outside the three known values makes
                                    // the template count as invalid.
                                    return false;
                            }
                            break;
                        case "$RowNameOrNumberType":
                            // This placeholder marks both the row that later rows are copied from
                            // and the flooring-type column.
                            _iTemplateRow = r;
                            _iFloorTypeColumn = c;
                            break;
                        case "$RowDrawing":
                            _iFloorDrawingColumn = c;
                            break;
                        case "$RowElementsFloor":
                            _iFloorLayerMaterialColumn = c;
                            break;
                        case "$RowThickness":
                            _iFloorLayerThicknessColumn = c;
                            break;
                        case "$RowUnits":
                            _iFloorLayerUnitsColumn = c;
                            break;
                        case "$RowSquare":
                            _iFloorAreaColumn = c;
                            break;
                    }
                }
            }
            // All eight indices must be found, otherwise FillExplicationTable reports a bad
            // template and writes nothing.
            return _iTemplateRow >= 0
                && _iRoomIdColumn >= 0
                && _iFloorTypeColumn >= 0
                && _iFloorDrawingColumn >= 0
                && _iFloorLayerMaterialColumn >= 0
                && _iFloorLayerThicknessColumn >= 0
                && _iFloorLayerUnitsColumn >= 0
                && _iFloorAreaColumn >= 0;
        }

        /// <summary>
        /// Rebuilds the room list from the ids, skipping rooms that cannot be read, and returns
        /// their count, or -1 for null input. The flooring table is not cleared, so indices stored
        /// by earlier calls on the same instance stay valid.
        /// </summary>
        public int UpdateRoomInfoList(IEnumerable<McObjectId> objectIds)
        {
            if (objectIds == null)
                return -1;

            _roomInfoList.Clear();
            foreach (McObjectId roomId in objectIds)
            {
                RoomInfo ri = RoomInfo.Create(roomId, _flooringInfoTable);
                if (ri != null)
                    _roomInfoList.Add(ri);
            }
            return _roomInfoList.Count;
        }

        #endregion

        #region private data members

        /// <summary>
        /// Shared by every filling step; it must be set from the dialog or the stored Base64 string
        /// before UpdateRoomInfoList and FillExplicationTable run.
        /// </summary>
        private FloorsExplicationSettings _explicationSettings;
        private readonly List<RoomInfo> _roomInfoList = new List<RoomInfo>();
        /// <summary>
        /// Distinct floorings, indexed by RoomInfo.FlooringId and RoomGroup.FlooringId; entries are
        /// only appended, so indices never shift.
        /// </summary>
        private readonly List<FlooringInfo> _flooringInfoTable = new List<FlooringInfo>();

        //Индексы строки-шаблона и колонок (если они неопределены, то значение равно -1)
        private int _iTemplateRow = -1;
        private int _iRoomIdColumn = -1;
        private int _iFloorTypeColumn = -1;
        private int _iFloorDrawingColumn = -1;
        private int _iFloorLayerMaterialColumn = -1;
        private int _iFloorLayerThicknessColumn = -1;
        private int _iFloorLayerUnitsColumn = -1;
        private int _iFloorAreaColumn = -1;
        #endregion
    }
}
