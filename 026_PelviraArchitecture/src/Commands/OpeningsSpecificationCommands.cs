/*
 * Builds and rebuilds a drawing table that lists selected openings. Both commands follow one path.
 * Opening ids are grouped by type into _openingInfoTable, and a settings dialog fills _settings
 * and may replace that grouping. A template table is loaded by id, and FillSpecificationTable
 * replaces its $-placeholders and appends one section per chosen type, using SpecificationRow and
 * FillSection. SaveSettingsToTable then stores a type GUID, the opening GUIDs and the serialized
 * settings on the table. The edit command reads those properties back, repeats the path and puts
 * the new table at the old table's corner before erasing it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Symbols.Tables;
using Pelvira.Architecture.Controls;


namespace Pelvira.Architecture.Commands
{
    [ContainsCommands()]
    internal sealed class OpeningsSpecificationCommands
    {
        /// <summary>
        /// Custom property keys written by SaveSettingsToTable and read back by
        /// EditOpeningsSpecification, so both sides must use the same names.
        /// </summary>
        private const string TableTypeIdCustomPropertyName = "TableTypeId";
        private const string OpeningIdsCustomPropertyName = "OpeningIds";
        private const string SpecificationSettingsCustomPropertyName = "SpecSettings";
        /// <summary>
        /// Id of the template table passed to McTable.LoadFromBase by both commands.
        /// </summary>
        private const long OpeningsSpecificationTableTemplateId = 5824333821000942488L;
        /// <summary>
        /// Per-run settings, filled from the dialog or, when editing, replaced by the copy decoded
        /// from the table's SpecSettings property.
        /// </summary>
        private OpeningsSpecificationSettings _settings =
            new OpeningsSpecificationSettings();

        /// <summary>
        /// Stored on every generated table; EditOpeningsSpecification refuses any table whose
        /// TableTypeId property does not parse to this value.
        /// </summary>
        private static readonly System.Guid OpeningsSpecificationTableTypeId = new System.Guid("A4DE2D07-D158-4BE9-9D9F-6660DEF0CCBD");

        /// <summary>
        /// Openings grouped by their OpeningType, with keys compared case-insensitively. Every list
        /// in it holds at least one item, because a list is only added together with its first
        /// opening.
        /// </summary>
        private readonly Dictionary<string, List<OpeningInfo>> _openingInfoTable =
            new Dictionary<string, List<OpeningInfo>>(StringComparer.OrdinalIgnoreCase);

        /// <summary> Обновляет таблицу объектов-проемов, полученную из
        /// указанного перечня объектов. Возвращает число типов проемов
        /// в таблице или -1 при ошибке.
        /// </summary>
        /// <param name="objectIds">Проемы.</param>
        /// <returns> Число типов проемов или -1. </returns>
        private int UpdateOpeningInfoTable(
            IEnumerable<McObjectId> objectIds)
        {
            // A null sequence is the only case that returns -1; an empty or unrecognised selection
            // returns 0.
            if (objectIds == null)
            {
                return -1;
            }

            // Clearing first makes repeated calls from the dialog's OpeningsSelected handler
            // replace the previous grouping instead of adding to it.
            _openingInfoTable.Clear();

            foreach (var objectId in objectIds)
            {
                OpeningInfo openingInfo = OpeningInfo.Create(objectId);
                if (openingInfo == null)
                {
                    // Ids for which OpeningInfo.Create yields null are skipped and never reach the
                    // table.
                    continue;
                }
                List<OpeningInfo> openingInfoList = null;
                if (
                    !_openingInfoTable.TryGetValue(
                        openingInfo.OpeningType,
                        out openingInfoList))
                {
                    openingInfoList = new List<OpeningInfo>();
                    _openingInfoTable.Add(
                        openingInfo.OpeningType,
                        openingInfoList);
                }
                openingInfoList.Add(openingInfo);

            }
            // Number of distinct types; for example, three ids of types "A", "A" and "B" give 2.
            return _openingInfoTable.Count;
        }
        /// <summary>
        /// Positions of the template placeholders found by FillSpecificationTable; -1 means the
        /// placeholder was not found. Only the first occurrence of each is kept.
        /// </summary>
        private sealed class TableCellIndexes
        {
            public int iSectionTemplateRow = -1;
            public int iSectionTemplateColumn = -1;
            public int iFirstGroupColumn = -1;
            public int iRecordTemplateRow = -1;
            public int iPositionColumn = -1;
            public int iDesignationColumn = -1;
            public int iNameColumn = -1;
            public int iTotalCountColumn = -1;
            public int iMassColumn = -1;
            public int iNoteColumn = -1;
        }

        /// <summary>
        /// Заполняет данными таблицу, используя шаблон.
        /// </summary>
        private bool FillSpecificationTable(McTable table)
        {
            if (table == null)
            {
                return false;
            }

            bool hasDoors = false,
                hasWindows = false;

            // Each chosen type must be a key of _openingInfoTable, or the indexer throws
            // KeyNotFoundException. Checking item 0 is safe because stored lists are never empty.
            foreach (var openingType in _settings.OpeningTypes)
            {
                List<OpeningInfo> openingList = _openingInfoTable[openingType];
                if (openingList[0].OpeningIsWindow)
                {
                    hasWindows = true;
                }
                else
                {
                    hasDoors = true;
                }
            }

            // Number of count columns the "$RowGroup" header will span, one per group name.
            int groupCount = _settings.GroupNames.Count;
            var indexes = new TableCellIndexes();

            int rowCount = table.Rows.Count;
            // Scans every cell once, replacing title and header placeholders and recording where
            // the section and record template cells sit.
            for (int r = 0; r < rowCount; ++r)
            {
                var columnCount = table.Columns.Count;
                for (int c = 0; c < columnCount; ++c)
                {
                    Cell cell = table[r, c];
                    switch (cell.Value)
                    {
                        case "$NameSpecification":
                            // Both kinds give the combined title, windows only give the window
                            // title, and everything else, including no chosen types, gives the
                            // door title.
                            if (hasDoors && hasWindows)
                            {
                                cell.Value = OpeningsSpecificationResources.ListOpeningsName;
                            }
                            else if (hasWindows)
                            {
                                cell.Value = OpeningsSpecificationResources.ListOpeningsNameWindows;
                            }
                            else
                            {
                                cell.Value = OpeningsSpecificationResources.ListOpeningsNameDoors;
                            }
                            // Pushes c past columnCount, so the rest of this row is skipped.
                            c += columnCount;
                            break;
                        case "$RowGroup":
                            // Only the first "$RowGroup" cell inserts columns. The copy is
                            // repeated groupCount - 1 times, so together with the template column
                            // there is one column per group, and columnCount grows so the scan
                            // reaches the new columns.
                            if (indexes.iFirstGroupColumn == -1)
                            {
                                indexes.iFirstGroupColumn = c;

                                for (int newGroupCount = 1; newGroupCount < groupCount; ++newGroupCount)
                                {
                                    table.Columns.CopyRange(c, c + 1, 1);
                                }
                                columnCount += (groupCount - 1);
                            }
                            // The rectangle starts at column c on row r with width groupCount - 1
                            // and height 0, so the header covers the group columns of one row. For
                            // example, three groups merge columns c to c+2.
                            table.Merge(new System.Drawing.Rectangle(c, r, groupCount - 1, 0));
                            if (_settings.Grouping == OpeningsSpecificationSettings.GroupingStyle.ByFloor)
                            {
                                cell.Value = OpeningsSpecificationResources.CountByFloors;
                            }
                            else
                            {
                                cell.Value = OpeningsSpecificationResources.CountByFronts;
                            }
                            // Jumps over the merged group columns so they are not scanned again as
                            // separate cells.
                            c += (groupCount - 1);
                            break;
                        case "$NameGroup":
                            foreach (var name in _settings.GroupNames)
                            {
                                // Writes the group names into consecutive cells from c. The --c
                                // afterwards offsets the loop's own ++c, so the next scanned
                                // column is the one right after the last name.
                                table[r, c++].Value = name;
                            }
                            --c;
                            break;
                        case "$Section":
                            if (indexes.iSectionTemplateRow == -1)
                            {
                                indexes.iSectionTemplateRow = r;
                            }
                            if (indexes.iSectionTemplateColumn == -1)
                            {
                                indexes.iSectionTemplateColumn = c;
                            }
                            c += columnCount;
                            break;
                        // The "$Mark" cell fixes both the record template row and the position
                        // column.
                        case "$Mark":
                            if (indexes.iRecordTemplateRow == -1)
                            {
                                indexes.iRecordTemplateRow = r;
                            }
                            if (indexes.iPositionColumn == -1)
                            {
                                indexes.iPositionColumn = c;
                            }
                            break;
                        case "$StandartWindowOrDoor":
                            if (indexes.iDesignationColumn == -1)
                            {
                                indexes.iDesignationColumn = c;
                            }
                            break;
                        case "$NameWindowOrDoor":
                            if (indexes.iNameColumn == -1)
                            {
                                indexes.iNameColumn = c;
                            }
                            break;
                        case "$RowAll":
                            if (indexes.iTotalCountColumn == -1)
                            {
                                indexes.iTotalCountColumn = c;
                            }
                            break;
                        case "$Mass":
                            if (indexes.iMassColumn == -1)
                            {
                                indexes.iMassColumn = c;
                            }
                            break;
                        case "$Note":
                            if (indexes.iNoteColumn == -1)
                            {
                                indexes.iNoteColumn = c;
                            }
                            break;
                    }
                }
            }

            // Нужно получить из OpeningInfo информацию для произведения группировки,
            // отобрать нужные строки и сгруппировать их. В результате мы получим перечень структур с информацией о строках
            // и дополнительных колонках.

            var groupMultipliers = new Dictionary<string, int>();
            groupMultipliers.Clear();
            // Captures two optionally negative digit runs separated by a hyphen, for example "1-3"
            // or "-1-2".
            const string floorNamePattern = @"(?'d1'[-]?[\d]*)-(?'d2'[-]?[\d]*)";
            foreach (var groupName in _settings.GroupNames)
            {
                // Groups that are not floor ranges, or any group under front grouping, count with
                // multiplier 1.
                int multipler = 1;
                if (_settings.Grouping == OpeningsSpecificationSettings.GroupingStyle.ByFloor &&
                    Regex.IsMatch(groupName, floorNamePattern))
                {
                    // Попались верхняя и нижняя отметка. Нужно добавить множитель.
                    var match = Regex.Match(groupName, floorNamePattern);
                    int topOffset, bottomOffset;
                    if (int.TryParse(match.Groups["d1"].Value, out topOffset) &&
                        int.TryParse(match.Groups["d2"].Value, out bottomOffset))
                    {
                        // Inclusive floor count: "1-3" gives 3 - 1 + 1 = 3, and "-1-2" gives 2 -
                        // (-1) + 1 = 4.
                        multipler = bottomOffset - topOffset + 1;
                        // When the result is -1 or lower, an error notification naming the group
                        // is posted, but that multiplier is still stored.
                        if (multipler + 1 <= 0)
                        {
                            // Все равно. Нужно число. Нули нам не нужны.
                            McNotificator.CreateMessage(
                                string.Format(
                                    OpeningsSpecificationResources.Message_WrongMultifloor_Format,
                                    groupName),
                                NotificationEnumMgd.Error);
                        }
                    }
                }
                // Keys come from GroupNames, so a duplicate group name throws ArgumentException
                // here.
                groupMultipliers.Add(groupName, multipler);
            }
            foreach (var openingType in _settings.OpeningTypes)
            {
                // Appends a copy of the section template row at the bottom and writes the type
                // name into the recorded section column. The records of this type are appended
                // after it by FillSection.
                table.Rows.Copy(indexes.iSectionTemplateRow);
                var sectionRow = table.Rows.Last();
                sectionRow.Cells[indexes.iSectionTemplateColumn].Value = openingType;

                // Формируем перечень строк на основе OpeningInfo
                var rows = SpecificationRow.ProcessOpenings(
                    _openingInfoTable[openingType],
                    groupMultipliers,
                    _settings.Grouping == OpeningsSpecificationSettings.GroupingStyle.ByFloor);
                FillSection(table, rows, indexes, _settings.GroupNames);
                // Повышаем дальность в секции
                foreach (var cell in sectionRow.Cells)
                {
                    // Gives every border of the section row the lineweight of its bottom border.
                    cell.SetBorderLineweight(
                        BorderTypesEnum.All,
                        cell.GetBorderLineweight(BorderTypesEnum.Bottom));
                }
            }
            // Both template rows are removed after all copies exist. Deleting the record template
            // first keeps iSectionTemplateRow valid when the record template lies below it.
            table.Rows.Delete(indexes.iRecordTemplateRow);
            table.Rows.Delete(indexes.iSectionTemplateRow);

            return true;
        }

        /// <summary>
        /// One output line: openings that share position, mark and name, with a count per group
        /// that is multiplied on output.
        /// </summary>
        private sealed class SpecificationRow
        {
            public string Position;
            public string Mark;
            public string Name;
            public string Description;
            public string Mass;

            /// <summary>
            /// Every group key starts at 0 in the constructor. AddOpening throws
            /// KeyNotFoundException for an opening whose floor or front name is not one of the
            /// group names.
            /// </summary>
            private readonly Dictionary<string, int> _openingCountByGroups =
                new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            /// <summary>
            /// Shared with every row of the run; it is the same dictionary built in
            /// FillSpecificationTable.
            /// </summary>
            private readonly Dictionary<string, int> _groupMultipliers;

            public SpecificationRow(OpeningInfo openingInfo, Dictionary<string, int> groupMultipliers, bool byFloors)
            {
                Position = openingInfo.OpeningPosition;
                Mark = openingInfo.OpeningMark;
                Name = openingInfo.OpeningName;
                Description = openingInfo.OpeningDescription;
                Mass = openingInfo.OpeningMass;
                _groupMultipliers = groupMultipliers;
                foreach (var key in groupMultipliers.Keys)
                {
                    _openingCountByGroups.Add(key, 0);
                }
                AddOpening(openingInfo, byFloors);
            }

            /// <summary>
            /// Получает перечень строк из информации о проемах, по которой
            /// подготовлена специфиакция.
            /// </summary>
            /// <param name="byFloors">Используется группировка по верхним и
            /// нижним отметкам, чтобы правильным образом свести данные из различных
            /// групп.</param>
            public static List<SpecificationRow> ProcessOpenings(
                List<OpeningInfo> openings,
                Dictionary<string, int> groupMultipliers,
                bool byFloors)
            {
                var specRows = new List<SpecificationRow>();
                foreach (var openingInfo in openings)
                {
                    // Rows match on position, mark and name compared with ignoreCase, so "a" and
                    // "A" openings fall into one row. Description and mass take no part in the
                    // match.
                    SpecificationRow specificationRow = specRows.Find(
                        row => string.Compare(row.Position, openingInfo.OpeningPosition, true) == 0 &&
                               string.Compare(row.Mark, openingInfo.OpeningMark, true) == 0 &&
                               string.Compare(row.Name, openingInfo.OpeningName, true) == 0);
                    if (specificationRow == null)
                    {
                        specificationRow = new SpecificationRow(openingInfo, groupMultipliers, byFloors);
                        specRows.Add(specificationRow);
                    }
                    else
                    {
                        specificationRow.AddOpening(openingInfo, byFloors);
                    }
                }
                // Rows are ordered by Position through Util.CompareStrDigit. Because of this,
                // equal marks are adjacent only if their positions sort together, which is what
                // FillSection's merging relies on.
                specRows.Sort(
                    (row1, row2) => Util.CompareStrDigit(row1.Position, row2.Position));
                return specRows;
            }

            public void AddOpening(OpeningInfo openingInfo, bool byFloors)
            {
                // The opening counts toward its floor name when grouping by floors, and toward its
                // front name otherwise.
                if (byFloors)
                {
                    _openingCountByGroups[openingInfo.FloorName]++;
                }
                else
                {
                    _openingCountByGroups[openingInfo.FrontName]++;
                }
                // The first non-empty description found among merged openings is kept; later ones
                // are ignored.
                if (String.IsNullOrEmpty(Description) && !String.IsNullOrEmpty(openingInfo.OpeningDescription))
                {
                    Description = openingInfo.OpeningDescription;
                }
            }

            public string GetCount(string group)
            {
                // Scaled count. For example, 2 openings in group "1-3" with multiplier 3 give "6".
                return (_openingCountByGroups[group] * _groupMultipliers[group]).ToString();
            }

            public string GetTotalCount()
            {
                int totalCount = 0;
                foreach (var group in _openingCountByGroups.Keys)
                {
                    // Sum of the scaled counts. With {"1-3": 2 × 3, "4": 1 × 1} the total is "7".
                    totalCount += _openingCountByGroups[group] * _groupMultipliers[group];
                }
                return totalCount.ToString();
            }
        }

        /// <summary>
        /// Appends one copied record row per SpecificationRow at the bottom of the table.
        /// Consecutive rows with the same mark get their designation cells merged vertically.
        /// </summary>
        private void FillSection(
            McTable table, 
            List<SpecificationRow> rows,
            TableCellIndexes indexes,
            List<string> groups)
        {
            string mark = null;
            // X is the designation column. Y is set from the first row, and Height counts the
            // extra rows to merge, so 0 means a single cell.
            var mergedCells = new System.Drawing.Rectangle(indexes.iDesignationColumn, -1, 0, 0);
            foreach (var row in rows)
            {
                // Copies the record template row to the end of the table, so the new row is always
                // the last one.
                table.Rows.CopyRange(indexes.iRecordTemplateRow, table.Rows.Count, 1);
                int iRow = table.Rows.Count - 1;
                SetValue(table, iRow, indexes.iPositionColumn, row.Position);
                SetValue(table, iRow, indexes.iDesignationColumn, row.Mark);
                SetValue(table, iRow, indexes.iNameColumn, row.Name);
                SetValue(table, iRow, indexes.iTotalCountColumn, row.GetTotalCount());
                int groupIndex = 0;
                foreach (var g in groups)
                {
                    // Group counts go into consecutive columns starting at iFirstGroupColumn, in
                    // the same order the header names were written.
                    SetValue(table, iRow, indexes.iFirstGroupColumn + groupIndex, row.GetCount(g));
                    ++groupIndex;
                }
                // With FillMassColumn off, the mass column is written as an empty string rather
                // than left with template text.
                if (_settings.FillMassColumn == true)
                {
                    SetValue(table, iRow, indexes.iMassColumn, row.Mass);
                }
                else
                {
                    SetValue(table, iRow, indexes.iMassColumn, "");
                }
                SetValue(table, iRow, indexes.iNoteColumn, row.Description);


                // Объединяем ячейки. Отметки в индексированных элементах хранятся 
                // последовательно.
                if (mark == null)
                {
                    // Первый проем.
                    mark = !String.IsNullOrEmpty(row.Mark) ? row.Mark : String.Empty;
                    // The first row only opens a span. The continue skips the merge step, since
                    // there is nothing before it to close.
                    mergedCells.Y = iRow;
                    continue;
                }
                // Example: marks A, A, B on rows 10, 11, 12. Row 11 raises Height to 1. Row 12
                // merges rows 10–11 and starts a new span at row 12 with Height 0.
                if (mark == row.Mark)
                {
                    // Отметки совпадают. Растягиваем таблицу.
                    mergedCells.Height += 1;
                    continue;
                }
                // Нужно объединить ячейки.
                table.Merge(mergedCells);
                // И сбросить для работы со следующей группой
                // и назначить первую ячейку
                mark = !String.IsNullOrEmpty(row.Mark) ? row.Mark : String.Empty;
                mergedCells.Y = iRow;
                mergedCells.Height = 0;
            }

            // И закрыть последнюю.
            if (mergedCells.Height > 0)
            {
                // A span left with Height 0 is one cell, so no merge is needed for it.
                table.Merge(mergedCells);
            }

        }

        /// <summary>
        /// Writes what EditOpeningsSpecification needs to rebuild the table: the edit command hook,
        /// the type GUID, the opening GUIDs and the Base64 settings.
        /// </summary>
        private void SaveSettingsToTable(McTable table)
        {
            if (table == null)
            {
                return;
            }
            using (McDbEntity dbEntity = table.DbEntity)
            {
                if (dbEntity == null)
                {
                    return;
                }
                McProperties properties = dbEntity.CustomProperties;
                // Добавляем команду редактирования только для того, чтобы при подготовке
                // документа к печати таблицы с перечнем проемов не ругались на
                // отсутствие команды редактирования.
                properties["mcEditRedefine"] = new[] { "editlistofopennings", OpeningsSpecificationResources.EditTableConfiguration };
                properties[TableTypeIdCustomPropertyName] = OpeningsSpecificationTableTypeId;
                string idList = String.Empty;
                foreach (var type in _settings.OpeningTypes)
                {
                    // Only openings of the chosen types are saved. Each GUID is followed by a
                    // space, and the reader splits with RemoveEmptyEntries.
                    foreach (var openingInfo in _openingInfoTable[type])
                    {
                        idList += openingInfo.OpeningGuid.ToString() + ' ';
                    }
                }
                properties[OpeningIdsCustomPropertyName] = idList;
                string settings = _settings.ToBase64String();
                properties[SpecificationSettingsCustomPropertyName] = settings;
            }
        }

        /// <summary>
        /// Устанавливает текстовое значение в ячейку таблицы.
        /// Параметр text не учитывается, если iColumn = -1.
        /// </summary>
        private void SetValue(McTable table, int iRow, int iColumn, string text)
        {
            // The resource "not defined" text becomes an empty cell.
            if (text == OpeningsSpecificationResources.NotDefined)
            {
                text = string.Empty;
            }
            // A "0" is shown as "-". This also covers zero group counts and totals from
            // SpecificationRow.
            if (text == "0")
            {
                // Пустое значение тоже равно 0. А по запросу должен быть "-"
                text = "-";
            }

            // A -1 column, meaning the placeholder was missing from the template, makes the call
            // do nothing.
            if (iColumn >= 0)
            {
                table[iRow, iColumn].Value = text;
            }
        }

        /// <summary>
        /// Выполняет заполнение таблицы перечня проемов
        /// </summary>
        [CommandMethod("listofopennings", CommandFlags.NoBlockEditor)]
        public static void cmdMakeOpeningsSpecification()
        {
            // A new instance per invocation, so _settings and _openingInfoTable never carry over
            // between runs.
            var command = new OpeningsSpecificationCommands();
            command.MakeOpeningsSpecification();
        }

        private void MakeOpeningsSpecification()
        {
            // The selection is limited to objects of McPTWindow.TypeID.
            var openingIds = McObjectManager.SelectObjects(
                OpeningsSpecificationResources.SelectOpening_Prompt,
                false,
                McPTWindow.TypeID);
            if (openingIds == null || openingIds.Length == 0)
            {
                return;
            }

            // Stops when nothing selected yields an OpeningInfo.
            if (UpdateOpeningInfoTable(openingIds) <= 0)
            {
                return;
            }

            using (var settingsForm = new OpeningsSpecificationSettingsForm())
            {
                var openingInfos = new List<OpeningInfo>();
                foreach (var infoList in _openingInfoTable.Values)
                {
                    openingInfos.AddRange(infoList);
                }
                settingsForm.Initialize(openingInfos);
                // The dialog can reselect openings. The handler rebuilds _openingInfoTable and
                // re-initializes the form, so the table later built uses the last selection made.
                settingsForm.OpeningsSelected += (sender, e) =>
                    {
                        UpdateOpeningInfoTable(e.OpeningIds);
                        openingInfos = new List<OpeningInfo>();
                        foreach (var infoList in _openingInfoTable.Values)
                        {
                            openingInfos.AddRange(infoList);
                        }
                        settingsForm.Initialize(openingInfos);
                    };
                var settingsResult = settingsForm.ShowDialog(McContext.MainWindow());
                // Cancelling leaves the drawing untouched.
                if (settingsResult != DialogResult.OK)
                {
                    return;
                }
                settingsForm.GetSettings(_settings);
            }

            using (var table = new McTable())
            {
                if (!table.LoadFromBase(OpeningsSpecificationTableTemplateId))
                {
                    return;
                }
                if (!FillSpecificationTable(table))
                {
                    return;
                }
                // Settings are written only after the table was placed successfully.
                if (table.PlaceObject(McEntity.PlaceFlags.Normal) != hresult.s_Ok)
                {
                    return;
                }
                SaveSettingsToTable(table);
            }
        }

        /// <summary>
        /// Выполняет корректировку таблицы перечня проемов (при дополнении).
        /// </summary>
        [CommandMethod("editlistofopennings", CommandFlags.NoBlockEditor)]
        public static void cmdEditOpeningsSpecification(object args)
        {
            //args могут содержать пустую строку - ид таблицы. Но это нормально.
            var tableId = McObjectId.Null;
            // Any args other than a non-empty List<string> leave tableId null, which makes
            // EditOpeningsSpecification prompt for a table.
            if (args is List<string>)
            {
                var passedArguments = (List<string>) args;
                if (passedArguments.Count > 0)
                {
                    tableId = McObjectId.Parse(passedArguments[0]);                    
                }
            }

            var command = new OpeningsSpecificationCommands();
            command.EditOpeningsSpecification(tableId);
        }

        /// <summary>
        /// Редактирует таблицу перечня проемов.
        /// </summary>
        /// <param name="oldTableId">Идентификатор таблицы перечня проемов.</param>
        public void EditOpeningsSpecification(McObjectId oldTableId)
        {
            // Asks for a table when none was passed in, and stops if the user picks nothing.
            if (oldTableId.IsNull)
            {
                oldTableId = McObjectManager.SelectObject(
                    OpeningsSpecificationResources.SelectTable_Prompt);
                if (oldTableId.IsNull)
                {
                    return;
                }
            }

            if (!oldTableId.IdentifiesObjectOfType<McTable>())
            {
                return;
            }

            McObjectId[] openingIds = null;
            Point3d oldPosition;

            using (var dbEntity = oldTableId.GetObjectOfType<McDbEntity>())
            {
                if (dbEntity == null)
                {
                    return;
                }
                McProperties properties = dbEntity.CustomProperties;
                // Stops unless TableTypeId holds a string that parses to
                // OpeningsSpecificationTableTypeId. Tables not made by this class are left alone.
                string tableTypeString = properties[TableTypeIdCustomPropertyName] as string;
                System.Guid tableTypeId = System.Guid.Empty;
                if (
                    tableTypeString == null ||
                    !System.Guid.TryParse(tableTypeString, out tableTypeId) ||
                    tableTypeId != OpeningsSpecificationTableTypeId)
                {
                    return;
                }
                string settings = properties[SpecificationSettingsCustomPropertyName] as string;
                if (settings != null)
                {
                    // Saved settings replace the defaults and are later passed to the dialog as
                    // its starting values.
                    _settings = OpeningsSpecificationSettings.FromBase64String(settings);
                }
                else
                {
                    return;
                }

                var openingIdList = properties[OpeningIdsCustomPropertyName] as string;
                if (openingIdList != null)
                {
                    var idList = new List<McObjectId>();
                    foreach (var idString in openingIdList.Split(
                        new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    {                        
                        Guid id;
                        if (Guid.TryParse(idString, out id))
                        {
                            // Each saved GUID is resolved to a drawing object id, and a McObjectId
                            // built from the GUID is used when the lookup returns null. Ids not
                            // identifying McPTWindow.TypeID objects are dropped.
                            McObjectId mcId = McObjectManager.GetObjectIdByGuid(id);
                            if (mcId.IsNull)
                            {
                                mcId = new McObjectId(id);
                            }
                            if (mcId.IdentifiesObjectOfTypeID(McPTWindow.TypeID))
                            {
                                idList.Add(mcId);
                            }
                        }
                    }
                    openingIds = idList.ToArray();
                }
                else
                {
                    return;
                }

                // The first 2D corner of the old table's bounding box is read before the entity is
                // disposed and is used to place the new table.
                oldPosition = dbEntity.BoundingBox.Get2dCorners()[0];
            }

            if (UpdateOpeningInfoTable(openingIds) <= 0)
            {
                return;
            }

            using (var settingsForm = new OpeningsSpecificationSettingsForm())
            {
                var openingInfos = new List<OpeningInfo>();
                foreach (var infoList in _openingInfoTable.Values)
                {
                    openingInfos.AddRange(infoList);
                }
                settingsForm.Initialize(openingInfos, _settings);
                // Unlike the first Initialize call, the reselection handler re-initializes the
                // form without passing _settings.
                settingsForm.OpeningsSelected += (sender, e) =>
                {
                    UpdateOpeningInfoTable(e.OpeningIds);
                    openingInfos = new List<OpeningInfo>();
                    foreach (var infoList in _openingInfoTable.Values)
                    {
                        openingInfos.AddRange(infoList);
                    }
                    settingsForm.Initialize(openingInfos);
                };
                var settingsResult = settingsForm.ShowDialog(McContext.MainWindow());
                if (settingsResult != DialogResult.OK)
                {
                    return;
                }
                settingsForm.GetSettings(_settings);
            }

            using (var table = new McTable())
            {
                if (!table.LoadFromBase(OpeningsSpecificationTableTemplateId))
                {
                    return;
                }
                if (!FillSpecificationTable(table))
                {
                    return;
                }
                using (McDbEntity dbEntity = table.DbEntity)
                {
                    if (dbEntity != null)
                    {
                        // If adding to the document fails, the method returns and the old table
                        // stays in place.
                        if (!McObjectManager.Add2Document(dbEntity))
                        {
                            return;
                        }
                        // Moves the new table by the vector from the origin to the old corner.
                        dbEntity.Transform(
                            Matrix3d.Displacement(oldPosition.GetAsVector()));
                        // The old table is erased only after the new one was added and moved.
                        // SaveSettingsToTable then stores the updated settings on the new table.
                        McObjectManager.Erase(oldTableId);
                        SaveSettingsToTable(table);
                    }
                }
            }
        }
    }
}
