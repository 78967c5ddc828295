/*
 * Builds a room explication table from selected rooms and lets the user rebuild it later with new
 * settings. The explrooms command selects rooms, shows the settings form, collects RoomInfo
 * records, loads a table template, fills it and places it, then stores the room GUIDs, settings
 * and an edit hook on the table. The editexplrooms command reads those stored values back, shows
 * the form again, builds a fresh table at the old table's position and erases the old one. Filling
 * scans the template for placeholder cells to find the template rows and columns, appends copies
 * of those rows for headings and rooms, and finally deletes the template rows. Each command call
 * uses a new instance, so the settings, room list and column indices exist only for that call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Architecture.Commands;
using Pelvira.Runtime;
using Pelvira.Symbols.Tables;
using Pelvira.Symbols;
using Pelvira.Architecture.Controls;
using System.Collections;
using Pelvira.Geometry;


namespace Pelvira.Architecture.Commands
{
  [ContainsCommands]
  internal sealed class RoomsExplicationCommands
  {
    #region Private Data Members


    // Идентификаторы свойств optoin-класса, сохраняемых в custom properties таблицы экспликации.
    // ---
    const string TableTypeIdCustomPropertyName = "TableTypeId";
    /// <summary>
    /// Holds a space-separated list of room GUIDs with a trailing space; SaveExplicationInfo writes
    /// it and EditRoomsExplication splits it back and drops the empty entries.
    /// </summary>
    const string RoomIdsCustomPropertyName = "RoomIds";
    /// <summary>
    /// Holds the Base64 string from RoomsExplicationSettings.ToBase64String; EditRoomsExplication
    /// returns without doing anything when this value is missing.
    /// </summary>
    const string ExplicationSettingsCustomPropertyName = "ExplSettings";


    // Класс настроек, используемых для экспликации.
    // ---
    RoomsExplicationSettings _explicationSettings;


    // Описание помещения с заполненными данными для созднания экспликации.
    // ---
    class RoomInfo
    {
      /// <summary>
      /// RoomId is used later to read the grouping properties. RoomGuid comes from the room's
      /// database entity and is the value stored on the table, so the room can be found again on
      /// edit.
      /// </summary>
      public McObjectId RoomId { get; private set; }
      public Guid RoomGuid { get; private set; }
      public string RoomCategory { get; private set; }
      public string RoomNumber { get; private set; }
      public string RoomDescription { get; private set; }
      public double RoomArea { get; private set; }
      public double RoomFinishedArea { get; private set; }


      /// <summary>
      /// The constructor is private, so instances come only from Create, which fills every property
      /// at once.
      /// </summary>
      RoomInfo() { }

      /// <summary>
      /// Returns null when the id does not resolve to a McRoom or when the room has no database
      /// entity; UpdateRoomInfoList drops such ids.
      /// </summary>
      static public RoomInfo Create(McObjectId roomId)
      {
        var roomInfo = default(RoomInfo);

        using (var room = roomId.GetObjectOfType<McRoom>())
        {
          if (room != null)
          {
            using (var dbObject = room.DbEntity)
            {
              if (dbObject != null)
              {
                roomInfo = new RoomInfo()
                {
                  RoomId = room.ID,
                  RoomGuid = dbObject.ID.ToGuid(),
                  RoomCategory = room.Category,
                  RoomNumber = room.Number,
                  RoomDescription = room.Description,
                  RoomArea = room.Area,
                  RoomFinishedArea = room.FinishedArea
                };
              }
            }
          }
        }
        return roomInfo;
      }
    }


    // Используемые в этом классе ресурсы.
    // ---
    static readonly Guid RoomsExplicationTableTypeId = new Guid("CC507328-B0C4-4E34-AE5D-794EDF43A3E0");
    /// <summary>
    /// Sets the rounding precision for room areas in WriteRoomGroup and is read once per instance
    /// from an application parameter; the section sum uses a fixed two decimals instead.
    /// </summary>
    readonly int _nDigitsAfterFloatingPoint = McParamManager.GetInt32Param(19630);


    // Список групп объектов, для которых строится экспликация и список помещений.
    // ---
    readonly List<RoomInfo> _roomInfoList = new List<RoomInfo>();


    // Информация о таблице для экспорта.
    // ---
    int _iSectionTemplateRow = -1;          // Строка с разделом в таблице.
    /// <summary>
    /// All seven indices stay -1 until LoadTableInfo finds the matching placeholder. A -1 means not
    /// found and makes LoadTableInfo fail.
    /// </summary>
    int _iSectionColumn = -1;               // Столбец с разделом в таблице.
    int _iRecordTemplateRow = -1;           // Строка с помещением в экспликации.
    int _iRoomNumberColumn = -1;            // Столбец с номером помещения.
    int _iRoomNameColumn = -1;              // Столбец с именем помещения.
    int _iRoomAreaColumn = -1;              // Столбец с площадью помещения.
    int _iRoomCategoryColumn = -1;          // Столбец с категорией помещения.


    #endregion

    #region Constructors


    /// <summary>
    /// The constructor is private, so instances are made only by the static command methods.
    /// </summary>
    private RoomsExplicationCommands()
    {
    }


    #endregion

    #region Commands


    // Команда создания новой экспликации.
    // ---
    [CommandMethod("explrooms", CommandFlags.Modal)]
    public static void cmdMakeRoomsExplication()
    {
      new RoomsExplicationCommands().MakeRoomsExplication();
    }


    /// Команда редактирования параметров созданной экспликации.
    /// <param name="args"> - объекты, переданные из команды mcEditRedefine в CustomProperties: 
    ///                   List.Item[0] - Идентификатор таблицы в текущем проекте.</param>
    // ---
    [CommandMethod("editexplrooms", CommandFlags.Modal)]
    public static void cmdEditRoomsExplication(object args)
    {
      // Stays Null when args is not a List<string> or is empty; EditRoomsExplication then asks the
      // user to pick the table.
      var tableId = McObjectId.Null;

      if (args is List<string>)
      {
        var passedParams = (List<string>)args;

        if (passedParams.Count > 0)
        {
          // The first item is parsed as is, with no type check here; EditRoomsExplication checks
          // that the id is a table.
          tableId = McObjectId.Parse(passedParams[0]);
        }
      }
      new RoomsExplicationCommands().EditRoomsExplication(tableId);
    }


    #endregion

    #region Public Methods


    // Создаем экспликацию помещений
    // ---
    public void MakeRoomsExplication()
    {
      // Only room objects are offered for selection, and cancelling or picking nothing ends the
      // command.
      var roomIds = McObjectManager.SelectObjects(RoomsExplicationResources.SelectRooms_Prompt, false, McRoom.TypeID);

      if (roomIds == null || roomIds.Length == 0)
      {
        return;
      }

      var settingsForm = new RoomsExplicationSettingsForm() { NumberOfRooms = roomIds.Length };

      // The form can reselect rooms while it is open. The handler replaces the captured roomIds,
      // so the new set is what UpdateRoomInfoList receives after OK, and it keeps the form's room
      // count in step.
      settingsForm.RoomsSelected += ((sender, e) =>
      {
        roomIds = e.RoomIds;
        settingsForm.NumberOfRooms = roomIds.Length;
      });

      if (settingsForm.ShowDialog(McContext.MainWindow()) != System.Windows.Forms.DialogResult.OK)
      {
        return;
      }
      _explicationSettings = settingsForm.ExplicationSettings;

      // Ids that no longer resolve to rooms are dropped, and when no usable room is left no table
      // is created.
      if (UpdateRoomInfoList(roomIds) <= 0)
      {
        return;
      }

      using (var table = new McTable())
      {
        // The table template id comes from an application parameter; if the template cannot be
        // loaded the command ends without a table.
        var tableTypeId = McParamManager.GetInt64Param(20672);

        if (!table.LoadFromBase(tableTypeId))
        {
          return;
        }

        // FillExplicationTable runs first, so only a filled table is placed, and the edit data is
        // written only after placement returns s_Ok.
        if (FillExplicationTable(table) && table.PlaceObject(McEntity.PlaceFlags.Silent) == hresult.s_Ok)
        {
          using (var tableDbEntity = table.DbEntity)
          {
            SaveExplicationInfo(tableDbEntity);
          }
        }
      }
    }


    /// Редактировать созданную экспликацию.
    /// <param name="oldTableId"> - Идентификатор существующей таблицы экспликации.</param>
    // ---
    public void EditRoomsExplication(McObjectId oldTableId)
    {
      // A Null id comes from a direct call or from missing command args; the user then picks the
      // table.
      if (oldTableId.IsNull)
      {
        oldTableId = McObjectManager.SelectObject(RoomsExplicationResources.SelectTable_Prompt);

        if (oldTableId.IsNull)
        {
          return;
        }
      }

      if (!oldTableId.IdentifiesObjectOfType<McTable>())
      {
        return;
      }

      var roomIds = default(McObjectId[]);
      var oldCornerPoint = default(Point3d);

      using (var tableDbEntity = oldTableId.GetObjectOfType<McDbEntity>())
      {
        if (tableDbEntity != null)
        {
          var customProperties = tableDbEntity.CustomProperties;
          // Only tables tagged with RoomsExplicationTableTypeId are accepted. A missing or
          // unparsable tag, or a different type id, ends the command silently.
          var tableTypeId = customProperties[TableTypeIdCustomPropertyName] as string;
          var outTableTypeId = Guid.Empty;

          if ((tableTypeId == null) || !Guid.TryParse(tableTypeId, out outTableTypeId) || outTableTypeId != RoomsExplicationTableTypeId)
          {
            return;
          }

          var settingsBase64 = customProperties[ExplicationSettingsCustomPropertyName] as string;
          if (settingsBase64 != null)
          {
            _explicationSettings = RoomsExplicationSettings.FromBase64String(settingsBase64);
          }
          else
          {
            return;
          }

          var roomGuids = customProperties[RoomIdsCustomPropertyName] as string;
          if (roomGuids != null)
          {
            var roomIdList = new List<McObjectId>();
            // Splitting on spaces with empty entries removed means the trailing space left by
            // SaveExplicationInfo produces no empty item.
            var splittedGuids = roomGuids.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var roomGuidString in splittedGuids)
            {
              var outRoomGuid = Guid.Empty;

              if (Guid.TryParse(roomGuidString, out outRoomGuid))
              {
                // A GUID is first resolved through the object manager. If that gives Null, an id
                // is built directly from the GUID, and the type check below drops anything that is
                // not a room, such as a room that was deleted.
                var outRoomId = McObjectManager.GetObjectIdByGuid(outRoomGuid);

                if (outRoomId.IsNull)
                {
                  outRoomId = new McObjectId(outRoomGuid);
                }

                if (outRoomId.IdentifiesObjectOfTypeID(McRoom.TypeID))
                {
                  roomIdList.Add(outRoomId);
                }
              }
            }
            roomIds = roomIdList.ToArray();
          }
          else
          {
            return;
          }
          // The first 2D corner of the old table's bounding box is kept so the new table can be
          // moved there.
          oldCornerPoint = tableDbEntity.BoundingBox.Get2dCorners()[0];
        }
        else
        {
          return;
        }
      }

      // The form starts with the stored settings and the count of rooms that were still found.
      var settingsForm = new RoomsExplicationSettingsForm() { ExplicationSettings = _explicationSettings, NumberOfRooms = roomIds.Length };

      settingsForm.RoomsSelected += ((sender, e) =>
      {
        roomIds = e.RoomIds;
        settingsForm.NumberOfRooms = roomIds.Length;
      });
      if (settingsForm.ShowDialog(McContext.MainWindow()) != System.Windows.Forms.DialogResult.OK)
      {
        return;
      }
      _explicationSettings = settingsForm.ExplicationSettings;

      if (UpdateRoomInfoList(roomIds) <= 0)
      {
        return;
      }

      using (var table = new McTable())
      {
        var tableTypeId = McParamManager.GetInt64Param(20672);

        if (!table.LoadFromBase(tableTypeId))
        {
          return;
        }

        // A failed fill returns before anything is added, so the old table stays in the document.
        if (!FillExplicationTable(table))
        {
          return;
        }

        using (var tableDbEntity = table.DbEntity)
        {
          if (tableDbEntity != null)
          {
            // The new table is added to the document directly instead of being placed
            // interactively; if adding fails the old table is left untouched.
            if (!McObjectManager.Add2Document(tableDbEntity))
            {
              return;
            }

            // Moves the new table by the vector from the origin to the old corner. The old table
            // is erased only after the add succeeded, and the edit data is then written on the new
            // table.
            tableDbEntity.Transform(Matrix3d.Displacement(oldCornerPoint.GetAsVector()));
            McObjectManager.Erase(oldTableId);
            SaveExplicationInfo(tableDbEntity);
          }
        }
      }
    }


    #endregion

    #region Private Methods


    // Заполняет таблицу значениями.
    // ---
    bool FillExplicationTable(McTable table)
    {
      // Needs the rooms collected by UpdateRoomInfoList; with none, no row would be written.
      if (table == null || _roomInfoList == null || _roomInfoList.Count == 0)
      {
        return false;
      }

      if (!LoadTableInfo(table))
      {
        McNotificator.CreateMessage(RoomsExplicationResources.BadTableTemplate_Message, NotificationEnumMgd.Error);
        return false;
      }

      // Three layouts are possible: storey headings, optionally with apartment headings under each
      // storey; apartment headings only; or a flat list sorted by room number.
      if (_explicationSettings.DisplayStoreyHeadings)
      {
        // GroupRooms leaves out rooms without a string "Floor" property; if no room has one, the
        // fill fails.
        var groupedByStoreyList = GroupRooms(_roomInfoList, "Floor");

        if (groupedByStoreyList == null || groupedByStoreyList.Count == 0)
        {
          return false;
        }

        // Storey keys are ordered with Util.CompareStrDigit, and GroupRooms has already ordered
        // the rooms inside each group by number.
        var sortedStoreyNumbers = new List<string>(groupedByStoreyList.Keys);

        sortedStoreyNumbers.Sort(Util.CompareStrDigit);

        foreach (var storeyNumber in sortedStoreyNumbers)
        {
          var roomsOnStorey = groupedByStoreyList[storeyNumber];

          if (_explicationSettings.DisplayApartmentHeadings)
          {
            var groupedByApartList = GroupRooms(roomsOnStorey, "appartment_type");

            if (groupedByApartList == null || groupedByApartList.Count == 0)
            {
              return false;
            }

            var sortedApartments = new List<string>(groupedByApartList.Keys);

            sortedApartments.Sort(Util.CompareStrDigit);

            // With both heading types, the storey row is a copy of the section template, always
            // merged across the row and filled with the storey value. The apartment section rows
            // follow it.
            table.Rows.CopyRange(_iSectionTemplateRow, table.Rows.Count, 1, false);
            MergeCellsInLastRow(table);
            table[table.Rows.Count - 1, _iSectionColumn].Value = storeyNumber;

            foreach (var apartmentType in sortedApartments)
            {
              var groupedRoomsInfoList = groupedByApartList[apartmentType];

              WriteRoomGroup(table, groupedRoomsInfoList, apartmentType);
            }
          }
          else
          {
            // Without apartment headings, each storey becomes one section headed by its storey
            // value.
            WriteRoomGroup(table, roomsOnStorey, storeyNumber);
          }
        }
      }
      else
      {
        if (_explicationSettings.DisplayApartmentHeadings)
        {
          var groupedByApartList = GroupRooms(_roomInfoList, "appartment_type");

          if (groupedByApartList == null || groupedByApartList.Count == 0)
          {
            return false;
          }

          var sortedApartments = new List<string>(groupedByApartList.Keys);

          sortedApartments.Sort(Util.CompareStrDigit);

          foreach (var apartmentType in sortedApartments)
          {
            var groupedRoomsInfoList = groupedByApartList[apartmentType];

            WriteRoomGroup(table, groupedRoomsInfoList, apartmentType);
          }
        }
        else
        {
          // Rooms with a number come first, ordered by Util.CompareStrDigit. Rooms with an empty
          // number go last and compare equal to each other.
          _roomInfoList.Sort((l, r) =>
          {
            return !string.IsNullOrEmpty(l.RoomNumber) ?
              (string.IsNullOrEmpty(r.RoomNumber) ? -1 : Util.CompareStrDigit(l.RoomNumber, r.RoomNumber)) :
              (string.IsNullOrEmpty(r.RoomNumber) ? 0 : 1);
          });

          // A null header makes WriteRoomGroup skip the section row, so only room rows are
          // written.
          WriteRoomGroup(table, _roomInfoList, null);
        }
      }
      // Every copy was appended after the existing rows, so the template rows keep their original
      // indices until they are deleted here.
      table.Rows.Delete(_iRecordTemplateRow);
      table.Rows.Delete(_iSectionTemplateRow);

      return true;
    }


    // Группирует помещения по выбранному параметру.
    // ---
    Dictionary<string, List<RoomInfo>> GroupRooms(IEnumerable<RoomInfo> roomInfoList, string groupingPropertyName)
    {
      var groupedRoomInfoList = new Dictionary<string, List<RoomInfo>>();

      if (roomInfoList == null || string.IsNullOrEmpty(groupingPropertyName))
      {
        return groupedRoomInfoList;
      }
      // Rooms whose property is missing or not a string are skipped and appear in no group. Within
      // a group, numbered rooms are kept in order as they are inserted, and rooms with an empty
      // number collect at the end.
      foreach (var info in roomInfoList)
      {
        // Grouping values are read from the room's object properties through McPropertySource, not
        // from RoomInfo.
        using (var roomPropertySource = info.RoomId.GetObjectOfType<McPropertySource>())
        {
          if (roomPropertySource != null)
          {
            var groupedProperty = roomPropertySource.ObjectProperties[groupingPropertyName] as string;

            if (groupedProperty == null)
            {
              continue;
            }

            var groupInfoList = default(List<RoomInfo>);

            if (!groupedRoomInfoList.TryGetValue(groupedProperty, out groupInfoList))
            {
              groupedRoomInfoList.Add(groupedProperty, groupInfoList = new List<RoomInfo>());
            }

            if (string.IsNullOrEmpty(info.RoomNumber))
            {
              groupInfoList.Add(info);
            }
            else
            {
              // Example: a group holds numbers 1 and 3 and one empty number, and a room numbered 2
              // arrives. If CompareStrDigit puts 2 after 1 and before 3, insertPoint moves past 1,
              // stops at 3, and the room is inserted at index 1. Equal numbers are passed over, so
              // ties keep their arrival order.
              var insertPoint = 0;
              var groupInfoListLength = groupInfoList.Count;

              for (var iGroupInfo = 0; iGroupInfo < groupInfoListLength; ++iGroupInfo)
              {
                var groupInfo = groupInfoList[iGroupInfo];

                if ((string.IsNullOrEmpty(groupInfo.RoomNumber)) || (Util.CompareStrDigit(info.RoomNumber, groupInfo.RoomNumber) < 0))
                {
                  break;
                }
                else
                {
                  ++insertPoint;
                }
              }
              groupInfoList.Insert(insertPoint, info);
            }
          }
        }
      }
      return groupedRoomInfoList;
    }


    // Загружает информацию о таблице.
    // ---
    bool LoadTableInfo(McTable table)
    {
      if (table == null)
      {
        return false;
      }

      // Every cell is scanned, and one row can hold several placeholders; the row holding
      // $RowNumber becomes the room template row.
      var rowCount = table.Rows.Count;

      for (var iRow = 0; iRow < rowCount; ++iRow)
      {
        var columnCount = table.Columns.Count;

        for (var iColumn = 0; iColumn < columnCount; ++iColumn)
        {
          switch (table[iRow, iColumn].Value)
          {
            case "$Section":  // Раздел помещений, перед записью которого отображаются соответствующие атрибуты помещения.
              {
                // Only the first $Section cell found sets the section row and column; later ones
                // are ignored.
                if (_iSectionTemplateRow == -1)
                {
                  _iSectionTemplateRow = iRow;
                }

                if (_iSectionColumn == -1)
                {
                  _iSectionColumn = iColumn;
                }
              }
              break;
            case "$RowNumber":
              {
                // $RowNumber has no such guard, so its last occurrence wins.
                _iRecordTemplateRow = iRow;
                _iRoomNumberColumn = iColumn;
              }
              break;
            case "$RowName":
              {
                _iRoomNameColumn = iColumn;
              }
              break;
            case "$Square":
              {
                _iRoomAreaColumn = iColumn;
              }
              break;
            case "$RowCategory":
              {
                _iRoomCategoryColumn = iColumn;
                // With categories off, the column is removed from the template itself, so copied
                // rows have no category cell. _iRoomCategoryColumn still keeps the found index for
                // the success check below.
                if (!_explicationSettings.DisplayCategory)
                {
                  // Deleting the category column while scanning shifts the later columns left, so
                  // columnCount is reduced and the shifted column is scanned again.
                  table.Columns.Delete(_iRoomCategoryColumn);
                  --columnCount;
                  --iColumn;
                }
              }
              break;
          }
        }
      }
      // Succeeds only when all seven placeholders were found; otherwise FillExplicationTable
      // reports a bad template.
      return _iSectionTemplateRow != -1 && _iSectionColumn != -1 && _iRecordTemplateRow != -1 && _iRoomNumberColumn != -1 &&
        _iRoomNameColumn != -1 && _iRoomAreaColumn != -1 && _iRoomCategoryColumn != -1;
    }


    // Объединить ячейки последней строки.
    // ---
    void MergeCellsInLastRow(McTable table)
    {
      // Alignment is read from the section cell of the new last row before merging, then reapplied
      // to column 0, the first cell of the merged range.
      var lastRow = table.Rows.Count - 1;
      var verticalAlignment = table[lastRow, _iSectionColumn].VerticalTextAlign;
      var horizontalAlignment = table[lastRow, _iSectionColumn].HorizontalTextAlign;

      // The rectangle starts at column 0 of the last row and spans the remaining columns within
      // that one row.
      table.Merge(new Rectangle(0, table.Rows.Count - 1, table.Columns.Count - 1, 0));
      table[lastRow, 0].VerticalTextAlign = verticalAlignment;
      table[lastRow, 0].HorizontalTextAlign = horizontalAlignment;
    }


    // Сохранить информацию о созданной экспликации.
    // ---
    void SaveExplicationInfo(McDbEntity tableDbEntity)
    {
      // A null entity, for example from a table without a database entity, leaves nothing stored,
      // and the table then cannot be edited.
      if (tableDbEntity == null)
      {
        return;
      }

      var customProperties = tableDbEntity.CustomProperties;

      // mcEditRedefine pairs the edit command name with its menu text; cmdEditRoomsExplication is
      // the command that receives the table id.
      customProperties["mcEditRedefine"] = new[] { "editexplrooms", RoomsExplicationResources.EditTableConfiguration };
      customProperties[TableTypeIdCustomPropertyName] = RoomsExplicationTableTypeId;

      var roomGuids = string.Empty;

      foreach (var roomInfo in _roomInfoList)
      {
        // Example: two rooms give "<guid1> <guid2> ", trailing space included, in _roomInfoList
        // order.
        roomGuids += (roomInfo.RoomGuid.ToString()) + ' ';
      }
      customProperties[RoomIdsCustomPropertyName] = roomGuids;

      // The current settings are saved, so a later edit starts from exactly what produced this
      // table.
      customProperties[ExplicationSettingsCustomPropertyName] = _explicationSettings.ToBase64String();
    }


    // Обновляет таблицу данных в соответствии с выбраным объектами.
    // ---
    public int UpdateRoomInfoList(IEnumerable<McObjectId> objectIds)
    {
      // Returns -1 for null input and 0 when no id resolves to a room; both callers treat either
      // value as failure by testing <= 0.
      if (objectIds == null)
      {
        return -1;
      }

      // The list is rebuilt from scratch on each call, so an edit never keeps rooms from a
      // previous set.
      _roomInfoList.Clear();

      foreach (var roomId in objectIds)
      {
        var roomInfo = RoomInfo.Create(roomId);

        if (roomInfo != null)
        {
          _roomInfoList.Add(roomInfo);
        }
      }

      return _roomInfoList.Count;
    }


    // Записывает группу.
    // ---
    void WriteRoomGroup(McTable table, List<RoomInfo> roomInfoGroup, string headerName)
    {
      var sectionRow = -1;
      // No section row is written for a null header or for an empty group.
      var needSection = headerName != null && roomInfoGroup.Count > 0;

      if (needSection)
      {
        table.Rows.CopyRange(_iSectionTemplateRow, table.Rows.Count, 1, false);

        // When apartment area is shown, the section row stays unmerged so its area column can hold
        // the group sum; otherwise it becomes one merged cell.
        if (!_explicationSettings.DisplayApartmentArea)
        {
          MergeCellsInLastRow(table);
        }
        sectionRow = table.Rows.Count - 1;
        table[sectionRow, _iSectionColumn].Value = headerName;
      }
      double sum = 0.0;

      foreach (var info in roomInfoGroup)
      {
        // Rooms with a null description get no row and add nothing to the sum.
        if (info.RoomDescription != null)
        {
          table.Rows.CopyRange(_iRecordTemplateRow, table.Rows.Count, 1, false);
          var lastRow = table.Rows.Count - 1;

          // The number, name and category go to the column indices found in the template.
          table[lastRow, _iRoomNumberColumn].Value = info.RoomNumber;
          table[lastRow, _iRoomNameColumn].Value = info.RoomDescription;

          // ExcludeWallFinishing selects the finished area over the full room area for both the
          // cell and the sum.
          var roomArea = _explicationSettings.ExcludeWallFinishing ? info.RoomFinishedArea : info.RoomArea;
          var lastCell = table[lastRow, _iRoomAreaColumn];

          lastCell.Type = CellFormatEnum.Number;
          // Example with 2 digits: an area of 12.341 is shown as 12.34, while 12.341 itself is
          // added to the sum.
          lastCell.Value = Convert.ToString(Math.Round(roomArea, _nDigitsAfterFloatingPoint));

          // The sum adds unrounded areas, so it can differ from the sum of the displayed values.
          sum += roomArea;

          if (_explicationSettings.DisplayCategory)
          {
            table[lastRow, _iRoomCategoryColumn].Value = info.RoomCategory;
          }
        }
      }
      // DisplayApartmentArea is true only when apartment headings are on, so storey sections
      // written without apartment headings never get a sum.
      if (_explicationSettings.DisplayApartmentArea && sectionRow != -1)
      {
        var lastCell = table[sectionRow, _iRoomAreaColumn];
        lastCell.Type = CellFormatEnum.Number;
        lastCell.Value = string.Format("{0:F2}", sum);
      }

      if (sectionRow >= 0)
      {
        var lastRow = table.Rows[sectionRow];

        // Each cell of the section row takes its top border's lineweight for its bottom border.
        foreach (Cell cellOfLastRow in lastRow.Cells)
        {
          cellOfLastRow.SetBorderLineweight(BorderTypesEnum.Bottom, cellOfLastRow.GetBorderLineweight(BorderTypesEnum.Top));
        }
      }
    }


    #endregion
  }
}
