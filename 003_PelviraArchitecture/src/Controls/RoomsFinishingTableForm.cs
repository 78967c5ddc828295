using Renlelia.GUI.Controls;
using Renlelia.Settings;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Properties;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Symbols;
using Pelvira.Symbols.Tables;
using Pelvira.WinForms;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
namespace Pelvira.Architecture.Controls
{
  /// <summary>
  /// One instance serves one dialog run: a command creates it, fills it through SetObjects (and
  /// SetSettings when editing), shows it modally and, after OK, reads the built table through
  /// GetTable and the options through GetSettings.
  /// </summary>
  [ContainsCommands]
  public class RoomsFinishingTableForm : Form
  {
    /// <summary>
    /// Wraps a failure met while reading a room's finishing data, keeping the inner exception and
    /// its message plus the loop index, group name and room description. In the shown code these
    /// are thrown inside OkButton_Click's try block, whose catch only checks whether the message
    /// equals "bad template"; the message is copied from the inner exception, so they end in the
    /// second notification text unless the inner message is that exact string.
    /// </summary>
    private class AtExceptionXML : Exception
    {
      /// <summary>
      /// Loop index at the failure, or -1 when the failure is not tied to one, as in
      /// RoomsGroup.Create.
      /// </summary>
      public int numberIterInfs;
      public string nameGroup;
      public string nameObject;
      public string errMsg;
      public AtExceptionXML(Exception ex,
          int numIterInfs,
          string nGroup,
          string nObject,
          string msg)
          : base(ex.Message, ex)
      {
        numberIterInfs = numIterInfs;
        nameGroup = nGroup;
        nameObject = nObject;
        errMsg = msg;
      }
    }

    //Уникальный идентификатор для выявления строки относящейся к конфигурации таблицы
    private static readonly Guid RoomsFinishingTableTypeId = 
        new Guid("05B00387-B2A0-4BAD-B1C5-D0FE0C428F44");

    //Имя пользователькогo свойства в котором хранится тип таблицы
    private const string TableTypeIdCustomPropertyName = "TableTypeId";

    //Имя пользователькогo свойства в котором хранятся ID помещений по которым строилась таблица
    private const string RoomIdsCustomPropertyName = "RoomIds";
    
    //Имя пользователькогo свойства в котором хранятся выбранные опции таблицы
    private const string SettingsCustomPropertyName = "Settings";

    //Разделитель дробной и целой частей по умолчанию
    private const string DefaultDecimalSeparator = ",";

    /// <summary>
    /// Each value here is used as a combo box index in both directions (SelectedIndex = (int)value
    /// and a cast back in the change handler), so member order must match the order of the combo
    /// box items. Header keeps the template section row and writes floor names into copied section
    /// rows; ColumnPlusUnion keeps the $HeaderFloor column and writes each floor name into column
    /// 0, merged down the floor's rows and rotated 90 degrees.
    /// </summary>
    public enum ChoiceByFloor
    {
      None,
      ColumnPlusUnion,
      Header
    }
    /// <summary>
    /// The form keeps this only as the bool _isGroupApartment; Group makes the table split rooms by
    /// their "appartment_type" property.
    /// </summary>
    public enum ChoiceByQuarter
    {
      None,
      Group
    }
    /// <summary>
    /// Group writes one summed row per value of the rooms' "group" property through
    /// WriteGroupByGroupSummary; Unite writes one row per room, with each finishing name cell
    /// merged down the group, through WriteGroupByGroupUnion; None writes room rows through
    /// WriteGroup or StartGroup.
    /// </summary>
    public enum ChoiceByGroup
    {
      None,
      Group,
      Unite
    }
    /// <summary>
    /// Decides the room label columns: RoomName and RoomNameAndNumber delete the template's number
    /// column, RoomNumber deletes the name column, and RoomNameAndNumberSeparately keeps both. It
    /// also picks the sort key in ActComparerPrps and the record template row ($RowNumber only for
    /// RoomNumber).
    /// </summary>
    public enum ChoiceByNumbers
    {
      RoomName,
      RoomNameAndNumber,
      RoomNumber,
      RoomNameAndNumberSeparately
    }
    /// <summary>
    /// InRows puts repeated element types into one column pair and lets each room row span several
    /// table rows; InColumns gives every repeat its own column pair. Only the WriteGroup path reads
    /// it, and any room grouping forces InColumns in the combo box handler.
    /// </summary>
    public enum AdditionalFinishingElements
    {
      InColumns,
      InRows
    }

    /// <summary>
    /// Accumulator for one finishing slot in the grouped writers: isModifi marks that the first
    /// value was taken, so later values are added to it instead of replacing it.
    /// </summary>
    private class GarnitureCommun
    {
      public bool isModifi;
      public double calculate_area;
      public string garniture;
    }

    /// <summary>
    /// SorterStrings uses nameField and number to record, for each element type, the largest count
    /// of distinct finishings found in any single room.
    /// </summary>
    private class ElementField
    {
      public string nameField;
      public int number;
      public double summaryValue;
      public string containtField;
      public int count;
    }

    /// <summary>
    /// Настройки для формы.
    /// </summary>
    [Serializable]
    private class TableSettings
    {
      /// <summary>
      /// Правило формирования таблицы по этажам.
      /// </summary>
      public ChoiceByFloor ChoiceByFloor
      {
        get => _choiceByFloor;
        set => _choiceByFloor = value;
      }
      /// <summary>
      /// default is the first member, None, which is also what a settings object built after a
      /// failed load carries.
      /// </summary>
      private ChoiceByFloor _choiceByFloor = default;
      /// <summary>
      /// Правило формирования таблицы по квартирам.
      /// </summary>
      public ChoiceByQuarter ChoiceByQuarter
      {
        get => _choiceByQuarter;
        set => _choiceByQuarter = value;
      }
      private ChoiceByQuarter _choiceByQuarter = default;
      /// <summary>
      /// Правила формирования таблицы по группам.
      /// </summary>
      public ChoiceByGroup ChoiceByGroup
      {
        get => _choiceByGroup;
        set => _choiceByGroup = value;
      }
      private ChoiceByGroup _choiceByGroup = default;
      /// <summary>
      /// Выбор содержимого столбца с Именами или Номерами помещений.
      /// </summary>
      public ChoiceByNumbers ChoiceByNumbers
      {
        get => _choiceByNumbers;
        set => _choiceByNumbers = value;
      }
      private ChoiceByNumbers _choiceByNumbers = default;
      /// <summary>
      /// Расположение для доп. элементов отделки
      /// </summary>
      public AdditionalFinishingElements AdditionalFinishingElements
      {
        get => _additionalFinishingElements;
        set => _additionalFinishingElements = value;
      }
      private AdditionalFinishingElements _additionalFinishingElements = default;
      /// <summary>
      /// Отмеченные доп. элементы отделки.
      /// </summary>
      public List<string> FinishingElements
          => _finishingElements ?? (_finishingElements = new List<string>());
      /// <summary>
      /// Stays null until the first read through FinishingElements, which creates it, so a
      /// deserialized object that stored no list still yields an empty one.
      /// </summary>
      private List<string> _finishingElements;

      /// <summary>
      /// Создает объект из строки в формате Base64.
      /// </summary>
      /// <param name="base64String">Строка в формате Base64.</param>
      /// <returns>Объект настроек.</returns>
      public static TableSettings FromBase64String(string base64String)
      {
        // Any failure (bad Base64 text, a type refused by TableSettingsBinder, a failed cast) ends
        // in the catch below, so callers never get null from this method.
        try
        {
          using (var stream = new MemoryStream(Convert.FromBase64String(base64String)))
          {
            var deserializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // The binder limits which types the stream may name; an unexpected type throws and
            // falls into the catch.
            deserializer.Binder = new TableSettingsBinder();
            return (TableSettings)deserializer.Deserialize(stream);
          }
        }
        catch
        {
          // Default object: every enum at its first member and an empty element list, so a table
          // with unreadable settings opens with no element checked.
          return new TableSettings();
        }
      }

      /// <summary>
      /// Возвращает строку Base64 которая представляет текущие настройки.
      /// </summary>
      /// <returns>Строка в формате Base64.</returns>
      public string ToBase64String()
      {
        try
        {
          using (var stream = new MemoryStream())
          {
            var serializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            serializer.Serialize(stream, this);
            // GetBuffer returns the stream's whole internal buffer, which can be longer than the
            // bytes written; FromBase64String reads only as far as the serialized object reaches,
            // so the extra bytes are ignored.
            return Convert.ToBase64String(stream.GetBuffer());
          }
        }
        catch
        {
          // SaveSettingsToTable stores this empty string as it is; on load Convert gives an empty
          // array, Deserialize fails on the empty stream, and FromBase64String returns default
          // settings.
          return string.Empty;
        }
      }
    }

    /// <summary>
    /// Ограничивает типы, допустимые при чтении настроек таблицы.
    /// </summary>
    private sealed class TableSettingsBinder : System.Runtime.Serialization.SerializationBinder
    {
      /// <summary>
      /// Matched against the serialized type name by FullName only; the assembly name passed to
      /// BindToType is not compared.
      /// </summary>
      private static readonly Type[] AllowedTypes =
      {
        typeof(TableSettings),
        typeof(ChoiceByFloor),
        typeof(ChoiceByQuarter),
        typeof(ChoiceByGroup),
        typeof(ChoiceByNumbers),
        typeof(AdditionalFinishingElements)
      };

      /// <summary>
      /// Returns one of the allowed types, or List&lt;string&gt; for the generic list name, and
      /// throws SerializationException for anything else, which FromBase64String turns into default
      /// settings.
      /// </summary>
      public override Type BindToType(string assemblyName, string typeName)
      {
        foreach (var allowedType in AllowedTypes)
        {
          if (allowedType.FullName == typeName)
            return allowedType;
        }

        // The serialized name of List<string> carries the assembly-qualified name of String inside
        // the brackets, so only its fixed prefix is compared.
        if (typeName != null &&
            typeName.StartsWith("System.Collections.Generic.List`1[[System.String,", StringComparison.Ordinal))
          return typeof(List<string>);

        throw new System.Runtime.Serialization.SerializationException("Unexpected type: " + typeName);
      }
    }

    /// <summary>
    /// Data for one table row. Garnitures and GarnitureValues have one slot per entry of the
    /// element type list given to Create, and slot i belongs to roomElementTypes[i]; Note collects
    /// the finishing descriptions.
    /// </summary>
    private class RoomsGroup
    {
      public string RoomNames;
      public string RoomNumbers;
      public string[] Garnitures;
      public double[] GarnitureValues;
      public string Note;

      /// <summary>
      /// Private so that rows come only from Create, which sizes both arrays to the type list.
      /// </summary>
      private RoomsGroup() { }

      public static RoomsGroup Create(ObjectCharacter objInfo, List<string> roomElementTypes)
      {
        // WriteGroup skips the null result, so a null room or type list just writes no row.
        if (objInfo == null || roomElementTypes == null)
          return null;

        List<Renlelia.GarnitureInfo> garnitures;
        try
        {
          var objInfos = new ObjectInfo();
          objInfos.Init(objInfo.IDObj);
          garnitures = objInfos.GetGarnitures();
        }
        catch (Exception ex)
        {
          // -1 and a null group name are passed because this failure is tied to a room, not to a
          // loop position.
          throw new AtExceptionXML(
                          ex,
                          -1,
                          null,
                          (string)objInfo.prs["description"],
                          "Ошибка Класса ObjectInfo");
        }
        
        //Выделим периметры\площади
        var areaGarnitures = new List<Renlelia.GarnitureInfo>();
        {
          // Moves every aperture entry into areaGarnitures; after RemoveAt both i and countInfs
          // drop by one so the entry that slid into slot i is checked next. Example: [A(aperture),
          // B] removes A at i = 0, i returns to 0, and B is then tested.
          var countInfs = garnitures.Count;
          for (var i = 0; i < countInfs; i++)
          {
            var currGarni = garnitures[i];
            if (currGarni.CalculateBy == "aperture")
            {
              areaGarnitures.Add(currGarni);
              garnitures.RemoveAt(i);
              i--;
              countInfs--;
            }
          }
        }

        var newGroup = new RoomsGroup();
        
        newGroup.Garnitures = new string[roomElementTypes.Count];
        newGroup.GarnitureValues = new double[roomElementTypes.Count];

        {
          // For each requested type the inner loop takes matching entries one by one: the first
          // match fixes the finishing name for the slot, later matches must carry the same name,
          // and each match is removed so the next FindIndex moves on. Entries of the same type
          // with another finishing stay in the list for a later slot of that type; with types
          // [Floor, Floor] and entries Floor/Tile and Floor/Wood, slot 0 gets Tile and slot 1 gets
          // Wood.
          var countRTypes = roomElementTypes.Count;
          for (var i = 0; i < countRTypes; i++)
          {
            var roomElementType = roomElementTypes[i];
            string garniture = null;

            while (true)
            {
              var index = garnitures.FindIndex(
                  gi => gi.ElementType == roomElementType && (garniture != null ? gi.Garniture == garniture : true));

              if (index < 0)
                break;

              var currGarni = garnitures[index];

              if (garniture == null)
              {
                garniture = currGarni.Garniture;
                newGroup.Garnitures[i] = garniture;
              }

              // Sum of all aperture values of the matched entry's element type. It is added once
              // for every matched entry, so a slot holding two entries gets it twice.
              var sumArGarn = 0.0;
              foreach (var currArGarn in areaGarnitures)
              {
                if (currArGarn.ElementType == currGarni.ElementType)
                {
                  sumArGarn += currArGarn.RealValue;
                }
              }

              // Each part is rounded on its own to _countValuesAfterPoint digits. With one digit,
              // an entry of 10.04 and apertures of 1.5 and 0.26 give 10.0 + 1.8 = 11.8.
              newGroup.GarnitureValues[i] += Round(currGarni.RealValue) + Round(sumArGarn);

              // Descriptions of all matched entries are joined with newlines into one note for the
              // row.
              if (!string.IsNullOrEmpty(currGarni.Description))
              {
                if (!string.IsNullOrEmpty(newGroup.Note))
                  newGroup.Note += "\n";
                newGroup.Note += currGarni.Description;
              }

              garnitures.RemoveAt(index);
            }
          }
        }

        return newGroup;
      }

      /// <summary>
      /// Folds another row into this one when WriteGroup finds both with the same finishing names;
      /// values are added slot by slot, and names and numbers are joined into lists.
      /// </summary>
      public void Merge(RoomsGroup roomsGroup)
      {
        if (roomsGroup == null)
          return;

        // A copy of the other row's names is used so that matched names can be set to null and
        // each slot of the other row is taken at most once.
        var roomsGroupList = new List<string>(roomsGroup.Garnitures);

        for (var i = 0; i < this.Garnitures.Length; i++)
        {
          var garniture = this.Garnitures[i];
          if (string.IsNullOrEmpty(garniture)) continue;
          var index = roomsGroupList.IndexOf(garniture);
          if (index > -1)
          {
            // The value is taken from the other group at the index where the name was found and
            // added to this group's slot that holds the same name.
            this.GarnitureValues[i] += Round(roomsGroup.GarnitureValues[index]);
            // Because the match is cleared, a second slot with the same name in this row finds the
            // other row's next slot with that name: this [Tile, Tile] against other [Tile, Tile]
            // pairs 0 with 0 and 1 with 1.
            roomsGroupList[index] = null;
          }
        }

        // Both strings are joined even in modes that leave one of them null; WriteGroup writes
        // only the column the mode keeps.
        this.RoomNames = this.RoomNames + ", " + roomsGroup.RoomNames;
        this.RoomNumbers = this.RoomNumbers + ", " + roomsGroup.RoomNumbers;

        // Only the first row's note is kept; a merged row's note is used just when this row had
        // none.
        if (string.IsNullOrEmpty(this.Note))
          this.Note = roomsGroup.Note;
      }

      /// <summary>
      /// Two rows are equal when their Garnitures arrays hold the same names with the same counts
      /// in any order; values and room labels are ignored. [Tile, Paint] equals [Paint, Tile], but
      /// [Tile] does not equal [Tile, Tile]. WriteGroup relies on this through List.IndexOf.
      /// </summary>
      public override bool Equals(object obj)
      {
        if (!(obj is RoomsGroup))
          return false;

        var curElementsTypes = new List<string>(((RoomsGroup)obj).Garnitures);

        foreach (var garniture in this.Garnitures)
        {
          var index = curElementsTypes.IndexOf(garniture);
          if (index > -1)
            curElementsTypes.RemoveAt(index);
          else
            return false;
        }

        return curElementsTypes.Count == 0;
      }

      public override int GetHashCode()
      {
        return base.GetHashCode();
      }
    }

    /// <summary>
    /// One parsed finishing document per room whose "mc_garniture" property is not empty;
    /// SetObjects reads them only to collect element type names for the checklist.
    /// </summary>
    private List<XmlDocument> _xDocs = new List<XmlDocument>();
    /// <summary>
    /// One property snapshot per room, filled by SetObjects. It is the source for every table
    /// writer and for the GUIDs saved into the table.
    /// </summary>
    private List<ObjectCharacter> _propsObjs = new List<ObjectCharacter>();
    private ChoiceByFloor _byFloor;
    private ChoiceByGroup _byGroup;
    private ChoiceByNumbers _byNumbers;
    private AdditionalFinishingElements _additionalFinishingElements;
    /// <summary>
    /// Static, so every instance and the static Round and SetCellDoubleValue share it.
    /// OkButton_Click reads it from an application parameter before any value is rounded; until
    /// then it is 1.
    /// </summary>
    private static int _countValuesAfterPoint = 1;

    private int _iFloorHeaderColumn = -1; // Колонка с "$HeaderFloor"
    private int _iRoomNameColumn = -1; // Колонка с "$HeaderName"
    private int _iRoomNumberColumn = -1; // Колонка с "$HeaderNumber"
    private int _iRoomNameAndNumberHeaderRow = -1; // Строка с "$HeaderName" или "$HeaderNumber"
    private int _iElementHeaderRow = -1; //Cтрока с заголовками элементов отделки(обычно двухстрочная)
    private int _iElementNameHeaderColumn = -1; // Колонка с "$HeaderElementName" Левая колонка для вида отделки
    private int _iElementValueHeaderColumn = -1; // Колонка с "$HeaderPerimeterOrSquare" Правая колонка для вида отделки
    private int _iRecordTemplateRow = -1; // Строка с "$RowName" или "$RowNumber" | строка с данными
    private int _iSectionRow = -1;   // Строка с "$Section" | строка с именем секции
    /// <summary>
    /// Column of the $Section marker; it is set only when the section row is kept (floor Header or
    /// apartment grouping) and stays -1 otherwise.
    /// </summary>
    private int _iSectionColumn = -1;

    /// <summary>
    /// Bool form of ChoiceByQuarter: true means rooms are split by "appartment_type".
    /// </summary>
    bool _isGroupApartment;
    /// <summary>
    /// Progress position within the 0 to 1000 range set in OkButton_Click; the writers move it
    /// forward.
    /// </summary>
    int _currentPosition;
    McsProgress _progr;
    RealModify _mod;
    /// <summary>
    /// Element type names shown in the checklist, in checklist order; null when no defaults file
    /// loaded and no room had a type.
    /// </summary>
    List<string> _namesGarnitures;
    /// <summary>
    /// Null until OkButton_Click builds the table, and set back to null when that fails, so
    /// GetTable returns null after a failed build.
    /// </summary>
    private McTable _generalTable;

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.ToolStrip _toolStrip;
    private System.Windows.Forms.ToolStripButton _helpToolButton;
    private System.Windows.Forms.ToolStripButton _optionsToolButton;
    private System.Windows.Forms.Button _okButton;
    private System.Windows.Forms.CheckedListBox _finishingElementsListBox;
    private System.Windows.Forms.Button _cancelButton;
    private System.Windows.Forms.ComboBox _byFloorsComboBox;
    private System.Windows.Forms.Label _nameColumnContentLabel;
    private System.Windows.Forms.ComboBox _nameColumnContentComboBox;
    private System.Windows.Forms.Label _byRoomGroupsLabel;
    private System.Windows.Forms.ComboBox _byRoomGroupsComboBox;
    private System.Windows.Forms.Label _byQuartersLabel;
    private System.Windows.Forms.ComboBox _byQuartersComboBox;
    private System.Windows.Forms.Label _byFloorsLabel;
    private System.Windows.Forms.ToolStripButton _specifyRoomsToolButton;
    private System.Windows.Forms.CheckBox _summarizeCheckBox;
    private System.Windows.Forms.Label _additionalFinishingElementsLabel;
    private System.Windows.Forms.ComboBox _additionalFinishingElementsComboBox;

    public RoomsFinishingTableForm()
    {
      McInitializeComponent();

      this.Icon = McContext.MainIcon;

      // Options come from static memory so the dialog opens with the choices made last time; the
      // additional elements option always starts at InColumns.
      this._byFloor = MemoryForRegistrTable.byFloor;
      this._byGroup = MemoryForRegistrTable.byGroup;
      this._byNumbers = MemoryForRegistrTable.byNumbers;
      this._additionalFinishingElements = AdditionalFinishingElements.InColumns;
      this._isGroupApartment = MemoryForRegistrTable.byApartment;

      _byFloorsComboBox.SelectedIndex = (int)this._byFloor;
      _byRoomGroupsComboBox.SelectedIndex = (int)this._byGroup;
      _byQuartersComboBox.SelectedIndex = this._isGroupApartment ? 1 : 0;
      _nameColumnContentComboBox.SelectedIndex = (int)this._byNumbers;
      _additionalFinishingElementsComboBox.SelectedIndex = (int)this._additionalFinishingElements;

      ImageList imgList = McContext.GetImageList(true);
      this._toolStrip.ImageList = imgList;
      this._toolStrip.Renderer = new ToolStripSystemRendererWithoutLine();
      this._helpToolButton.ImageIndex = 0;
      // Image indexes point into the shared image list returned above.
      this._optionsToolButton.ImageIndex = 72;
      this._specifyRoomsToolButton.ImageIndex = 163;
      string path = McContext.GetDataPath(McContext.DataPathType.InitPath);
      this._mod = new RealModify(path + "\\RoomReg", this);

      var settings = new McRegStorage("RoomReg");

      // Only an int value is taken; a missing or other-typed value leaves the designer default,
      // checked.
      if (settings.TryGetValue("SummarizeFinishes", out var value) && value is int)
      {
        this._summarizeCheckBox.Checked = (int)value != 0;
      }
    }

    [CommandMethod("tablerooms", CommandFlags.Modal)]
    public static void RoomsTable()
    {
      // The rooms are asked for (not taken from the selection made before); repeated ids are
      // dropped later when GetRoomsDictFromIDObjs builds its dictionary.
      var ents = McObjectManager.SelectObjects(
          Pelvira.Architecture.RoomsExplicationResources.SelectRooms_Prompt,
          false,
          McRoom.TypeID);

      // Nothing chosen means no dialog.
      if (ents == null || ents.Length == 0)
        return;

      using (var tableForm = new RoomsFinishingTableForm())
      {
        // The boolean result is not checked, so the dialog opens even when no room could be read;
        // OK then fails inside its own catch.
        tableForm.SetObjects(ents);

        if (tableForm.ShowDialog(McContext.MainWindow()) == DialogResult.OK)
        {
          var table = tableForm.GetTable();

          // The decimal separator and the stored settings are written only after the table was
          // placed, and a new table always starts with the default separator.
          if (table?.PlaceObject(McEntity.PlaceFlags.Normal) == hresult.s_Ok)
          {
            var tableEnt = table.DbEntity;
            
            if (tableEnt != null)
            {
              SetDecimalSeparator(tableEnt, DefaultDecimalSeparator);
              // _propsObjs holds the rooms of the last SetObjects call, including rooms picked
              // again with the specify-rooms button inside the dialog.
              SaveSettingsToTable(tableForm.GetSettings(), tableForm._propsObjs, tableEnt);
            }
          }
        }
      }
    }

    /// <summary>
    /// Редактирование существующей таблицы.
    /// </summary>
    [CommandMethod("editconfigtable", CommandFlags.Modal)]
    public static void cmdEditTableRooms(object args)
    {
      // When args is a list of id strings, the first one names the table; otherwise the user is
      // asked to pick one.
      var tableId = McObjectId.Null;

      if (args is List<string>)
      {
        var objectIds = (List<string>)args;

        if (objectIds.Count > 0)
        {
          tableId = McObjectId.Parse(objectIds[0]);
        }
      }

      if (tableId.IsNull)
      {
        tableId = McObjectManager.SelectObject(
            RoomsTableResources.SelectTable_Prompt);

        if (tableId.IsNull)
          return;
      }

      //Если объект не является таблицей, то выходим
      if (!tableId.IdentifiesObjectOfType<McTable>())
        return;

      var rooms = (McObjectId[])null;
      TableSettings settings = null;
      var decSeparator = DefaultDecimalSeparator;

      var table = tableId.GetObjectOfType<McTable>();

      if (table == null)
        return;

      var tableEnt = table.DbEntity;

      if (tableEnt == null)
        return;

      // First 2D corner of the old table's bounding box; the new table is shifted by this point
      // taken as a vector.
      var pnt = tableEnt.BoundingBox.Get2dCorners()[0];

      //Загружаем настройки для существующей таблицы
      rooms = LoadSettingsFromTable(tableEnt, out settings);

      // The old table's separator is carried over so the rebuilt table keeps it.
      decSeparator = GetDecimalSeparator(tableEnt);

      if (rooms == null)
      {
        //Для поддержки старых таблиц по GUID записанных в объект таблицы
        if (table == null)
          return;

        // Tables without custom properties keep their rooms in the last column: row 1 must hold
        // "GUIDs" and row 4 holds the GUIDs separated by spaces. Any failure while reading ends
        // the command with no message.
        try
        {
          var numColumn = table.Columns.Count - 1;

          if (table[1, numColumn].Value != "GUIDs")
            return;

          var inGuids = table[4, numColumn].Value;

          if (string.IsNullOrEmpty(inGuids))
            return;

          var newRooms = new List<McObjectId>();

          foreach (var guidStr in inGuids.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
          {
            if (!Guid.TryParse(guidStr, out var guid))
              continue;
            // When no object is registered under the GUID, an id is built from the GUID itself;
            // the type check below drops anything that is not a room.
            var pojObjId = McObjectManager.GetObjectIdByGuid(guid);
            if (pojObjId.IsNull)
            {
              pojObjId = new McObjectId(guid);
            }
            if (pojObjId.IdentifiesObjectOfTypeID(McRoom.TypeID))
              newRooms.Add(pojObjId);
          }

          rooms = newRooms.ToArray();
        }
        catch
        {
          return;
        }
      }

      using (var dlg = new RoomsFinishingTableForm())
      {
        // SetObjects must run first because SetSettings only checks or unchecks the items
        // SetObjects put in the checklist; null settings leave the remembered options.
        dlg.SetObjects(rooms);
        dlg.SetSettings(settings);

        if (dlg.ShowDialog(McContext.MainWindow()) == DialogResult.OK)
        {
          var newTable = dlg.GetTable();
          if (newTable == null)
            return;
          
          var newTableEnt = newTable.DbEntity;
          if (newTableEnt == null)
            return;

          SetDecimalSeparator(newTableEnt, decSeparator);

          // If the new table cannot be added, the command stops and the old table stays.
          if (!McObjectManager.Add2Document(newTableEnt))
            return;

          // Moved first, then the old table is erased and the settings are written onto the new
          // entity.
          newTableEnt.Transform(Matrix3d.Displacement(pnt.GetAsVector()));
          McObjectManager.Erase(tableId);

          SaveSettingsToTable(dlg.GetSettings(), dlg._propsObjs, newTableEnt); ;
        }
      }
    }

    /// <summary>
    /// Resolves ids to rooms in two passes: ids that are rooms themselves are kept directly, and
    /// every other entity is searched again as an annotation whose reference sources are rooms. Ids
    /// already present are skipped, so each room appears once however many times it is named.
    /// </summary>
    public static Dictionary<McObjectId, McRoom> GetRoomsDictFromIDObjs(IEnumerable<McObjectId> objectIds)
    {
      Dictionary<McObjectId, McRoom> rooms = new Dictionary<McObjectId, McRoom>();

      var anonymusEnts = new List<McDbEntity>();

      foreach (McObjectId objectId in objectIds)
      {
        var obj = objectId.GetObject();
        if (obj == null) continue;

        if (obj.Cast<McRoom>() is McRoom curRoom)
        {
          if (!rooms.ContainsKey(objectId))
            rooms.Add(objectId, curRoom);
          continue;
        }

        // The object is fetched again and cast to an entity; non-room entities are kept for the
        // annotation pass.
        var ent = objectId.GetObject().Cast<McDbEntity>();

        if (ent != null)
          anonymusEnts.Add(ent);
      }

      if (anonymusEnts.Count == 0)
        return rooms;

      foreach (var currAnonymousEnt in anonymusEnts)
      {

        // Only annotations are consulted; any other entity adds no room.
        if (currAnonymousEnt.Cast<McAnnotation>() != null)
        {
          var currRefItems = currAnonymousEnt.ReferenceItems;
          if (currRefItems == null || currRefItems.Count == 0)
            continue;
          foreach (McReferenceItem refItem in currRefItems)
          {
            var curRoom = refItem.Source.GetObject().Cast<McRoom>();
            if (curRoom != null && !rooms.ContainsKey(refItem.Source))
              rooms.Add(refItem.Source, curRoom);
          }
        }

      }

      return rooms;
    }

    /// <summary>
    /// Получить объекты ID которых были записаны в таблицу
    /// (иногда они могут быть не оригинальными, а анонимными сущностями, в этом случае пытаемся найти для них ID оригинальных объектов)
    /// </summary>
    /// <param name="objectIds">Записанные в таблицу ID-объекты</param>
    /// <returns>Оригинальные ID-объекты</returns>
    public static List<McObjectId> GetOriginalRooms(List<McObjectId> objectIds)
    {
      // Returns only the room ids found by GetRoomsDictFromIDObjs, with duplicates already
      // dropped.
      var rooms = GetRoomsDictFromIDObjs(objectIds);

      var res = new List<McObjectId>(rooms.Count);
      foreach (var curID in rooms.Keys)
      {
        res.Add(curID);
      }
      return res;
    }

    /// <summary>
    /// Получить объекты McRoom ID-объектов которых были записаны в таблицу
    /// (иногда они могут быть не оригинальными, а анонимными сущностями, в этом случае получаем данные из ассоциации)
    /// </summary>
    /// <param name="objectIds">Записанные в таблицу ID-объекты</param>
    /// <returns>Объекты McRoom</returns>
    public static List<McRoom> GetRoomsFromIDObjs(IEnumerable<McObjectId> objectIds)
    {
      // Returns the room objects found by GetRoomsDictFromIDObjs, one for each distinct id.
      var rooms = GetRoomsDictFromIDObjs(objectIds);

      var res = new List<McRoom>(rooms.Count);
      foreach (var curRoom in rooms.Values)
      {
        res.Add(curRoom);
      }
      return res;
    }

    private static string GetDecimalSeparator(McDbEntity tableDbEntity)
    {
      // Falls back to "," when the entity is null, has no "Decimal separator" property, or its
      // value is not a string.
      var separator = DefaultDecimalSeparator;

      if (tableDbEntity != null)
      {
        var property = tableDbEntity.ObjectProperties.GetProperty("Decimal separator");
        if (property != null)
        {
          var value = property.GetValue() as string;
          if (value != null)
            separator = value;
        }
      }

      return separator;
    }

    private static void SetDecimalSeparator(McDbEntity tableDbEntity, string decimalSeparator)
    {
      if (tableDbEntity != null)
      {
        var property = tableDbEntity.ObjectProperties.GetProperty("Decimal separator");
        // Nothing is written when the entity has no such property.
        if (property != null)
          property.SetValue(decimalSeparator);
      }

      return;
    }

    /// <summary>
    /// Inserts compareObj into a list kept sorted by the key the mode picks: description for
    /// RoomName, number for RoomNumber and RoomNameAndNumberSeparately, "number description"
    /// otherwise. The list must hold at least one item, and both callers seed it first. Empty keys
    /// go to the end, and an item goes before the first entry with an empty key or a larger key by
    /// Util.CompareStrDigit. Equal keys go after existing ones, so [101, 103] plus 102 stops at i =
    /// 1 and gives [101, 102, 103].
    /// </summary>
    private static void ActComparerPrps(List<ObjectCharacter> properties, ObjectCharacter compareObj, ChoiceByNumbers byNums)
    {
      for (int i = 0; ; i++)
      {
        if (byNums == ChoiceByNumbers.RoomName)
        {
          if (string.IsNullOrEmpty((string)compareObj.prs["description"]))
          {
            properties.Add(compareObj);
            break;
          }

          if (string.IsNullOrEmpty((string)properties[i].prs["description"]))
          {
            properties.Insert(i, compareObj);
            break;
          }

          if (Util.CompareStrDigit((string)compareObj.prs["description"],
              (string)properties[i].prs["description"]) < 0)
          {
            properties.Insert(i, compareObj);
            break;
          }

          if (i == properties.Count - 1)
          {
            properties.Add(compareObj);
            break;
          }
        }

        else if (byNums == ChoiceByNumbers.RoomNumber || byNums == ChoiceByNumbers.RoomNameAndNumberSeparately)
        {
          if (string.IsNullOrEmpty((string)compareObj.prs["number"]))
          {
            properties.Add(compareObj);
            break;
          }

          if (string.IsNullOrEmpty((string)properties[i].prs["number"]))
          {
            properties.Insert(i, compareObj);
            break;
          }

          if (Util.CompareStrDigit((string)compareObj.prs["number"],
              (string)properties[i].prs["number"]) < 0)
          {
            properties.Insert(i, compareObj);
            break;
          }

          if (i == properties.Count - 1)
          {
            properties.Add(compareObj);
            break;
          }
        }

        else
        {
          // The joined key always contains the space, so it is never empty here; rooms with no
          // number or name are ordered by CompareStrDigit like any other key.
          var compStr = (string)compareObj.prs["number"] + " " + (string)compareObj.prs["description"];
          var propsFromPropStr = (string)properties[i].prs["number"] + " " + (string)properties[i].prs["description"];

          if (string.IsNullOrEmpty(compStr))
          {
            properties.Add(compareObj);
            break;
          }

          if (string.IsNullOrEmpty(propsFromPropStr))
          {
            properties.Insert(i, compareObj);
            break;
          }

          if (Util.CompareStrDigit(compStr, propsFromPropStr) < 0)
          {
            properties.Insert(i, compareObj);
            break;
          }

          if (i == properties.Count - 1)
          {
            properties.Add(compareObj);
            break;
          }
        }
      }
    }

    /// <summary>
    /// Scans column by column, each from top to bottom, and returns the column or row of the first
    /// cell whose text equals the marker exactly, so a marker in several places gives its leftmost
    /// column. An empty table or any exception gives -1.
    /// </summary>
    private static int FindNamedElement(string namedElement, McTable table, bool isColumn)
    {
      try
      {
        var countRows = table.Rows.Count;
        if (countRows <= 0) return -1;

        var countColumns = table.Columns.Count;
        if (countColumns <= 0) return -1;

        for (int i = 0; i < countColumns; i++)
        {
          for (int j = 0; j < countRows; j++)
          {
            if (table[j, i].Value == namedElement)
              return isColumn ? i : j;
          }
        }
        return -1;
      }
      catch (Exception)
      {
        return -1;
      }
    }

    /// <summary>
    /// Same scan as FindNamedElement but collects every match, so a row with the marker in two
    /// columns appears twice. The result is null for an empty table or an exception and an empty
    /// array when nothing matches.
    /// </summary>
    private static int[] FindAllNamedElements(string namedElement, McTable table, bool isColumn)
    {
      try
      {
        var tempResult = new List<int>(2);

        var countRows = table.Rows.Count;
        if (countRows <= 0) return null;

        var countColumns = table.Columns.Count;
        if (countColumns <= 0) return null;

        for (int i = 0; i < countColumns; i++)
        {
          for (int j = 0; j < countRows; j++)
          {
            if (table[j, i].Value == namedElement)
              tempResult.Add(isColumn ? i : j);
          }
        }

        return tempResult.ToArray();
      }
      catch (Exception)
      {
        return null;
      }

    }

    /// <summary>
    /// Splits rooms by the string value of prs[sorterBy] and returns one group per distinct value,
    /// sorted by CompareStrDigit with empty or null names last. Each group is built by CreateGroup
    /// when its value is first met, so rooms inside it are sorted by ActComparerPrps. A non-empty
    /// room list always yields at least one group.
    /// </summary>
    private static List<NameGroupsSelection> Grouper(List<ObjectCharacter> externalList, string sorterBy, ChoiceByNumbers byNums)
    {
      var propertiesSelections = new List<NameGroupsSelection>();
      //Выделяем группы
      for (int i = 0; i < externalList.Count; i++)
      {
        var containsGroup = false;
        for (int indG = 0; indG < propertiesSelections.Count; indG++)
        {
          if (((string)externalList[i].prs[sorterBy]) == propertiesSelections[indG].nameGroup)
          {
            containsGroup = true;
            break;
          }
        }

        if (!containsGroup)
        {
          var newGroup = CreateGroup(externalList, sorterBy, i, byNums);
          if (propertiesSelections.Count == 0)
          {
            propertiesSelections.Add(newGroup);
          }
          else
          {

            // Same insertion rule as ActComparerPrps: empty names go to the end, and a name goes
            // before the first empty or larger name.
            for (int j = 0; ; j++)
            {
              if (string.IsNullOrEmpty(newGroup.nameGroup))
              {
                propertiesSelections.Add(newGroup);
                break;
              }
              if (string.IsNullOrEmpty(propertiesSelections[j].nameGroup))
              {
                propertiesSelections.Insert(j, newGroup);
                break;
              }
              if (Util.CompareStrDigit(newGroup.nameGroup, propertiesSelections[j].nameGroup) < 0)
              {
                propertiesSelections.Insert(j, newGroup);
                break;
              }
              if (j == propertiesSelections.Count - 1)
              {
                propertiesSelections.Add(newGroup);
                break;
              }
            }
          }
        }
      }

      return propertiesSelections;
    }

    /// <summary>
    /// Starts the group with item i and adds later items with the same value in sorted order;
    /// earlier items cannot match because Grouper calls this only on a value's first occurrence.
    /// </summary>
    private static NameGroupsSelection CreateGroup(List<ObjectCharacter> externalList, string sorterBy, int i, ChoiceByNumbers byNums)
    {
      var newGroup = new NameGroupsSelection();
      newGroup.nameGroup = (string)externalList[i].prs[sorterBy];
      newGroup.properties.Add(externalList[i]);
      for (int j = i + 1; j < externalList.Count; j++)
      {
        if (newGroup.nameGroup == (string)externalList[j].prs[sorterBy])
          ActComparerPrps(newGroup.properties, externalList[j], byNums);
      }

      return newGroup;
    }

    /// <summary>
    /// Reads three custom properties: the type GUID must equal RoomsFinishingTableTypeId, the
    /// settings must be present, and the space-separated room GUIDs are resolved the same way as in
    /// the older-table path. Null is returned at the first missing piece, with settings filled only
    /// when the settings string was there.
    /// </summary>
    private static McObjectId[] LoadSettingsFromTable(McDbEntity tableDbEntity, out TableSettings settings)
    {
      settings = null;

      if (tableDbEntity == null)
        return null;

      var props = tableDbEntity.CustomProperties;

      var typeIdStr = props[TableTypeIdCustomPropertyName] as string;

      var newGuid = Guid.Empty;

      if (typeIdStr == null ||
          !Guid.TryParse(typeIdStr, out newGuid) ||
          newGuid != RoomsFinishingTableTypeId)
      {
        return null;
      }

      //Записываем данные в переменную settings для передачи в форму и загоняем в элементы управления

      var base64Settings = props[SettingsCustomPropertyName] as string;

      if (base64Settings != null)
        settings = TableSettings.FromBase64String(base64Settings);
      else
        return null;

      var inGuids = props[RoomIdsCustomPropertyName] as string;

      if (inGuids != null)
      {
        var newRooms = new List<McObjectId>();

        // RemoveEmptyEntries drops the trailing space SaveSettingsToTable leaves after the last
        // GUID.
        foreach (var guidStr in inGuids.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
        {
          if (!Guid.TryParse(guidStr, out var guid))
            continue;
          var pojObjId = McObjectManager.GetObjectIdByGuid(guid);
          if (pojObjId.IsNull)
          {
            pojObjId = new McObjectId(guid);
          }
          if (pojObjId.IdentifiesObjectOfTypeID(McRoom.TypeID))
            newRooms.Add(pojObjId);
        }

        return newRooms.ToArray();
      }
      return null;
    }

    private static void SaveSettingsToTable(TableSettings settings, IEnumerable<ObjectCharacter> roomInfos, McDbEntity tableDbEntity)
    {
      if (settings == null || roomInfos == null || tableDbEntity == null)
        return;

      var props = tableDbEntity.CustomProperties;

      // Registers the edit command name with a label on the table entity.
      props["mcEditRedefine"] = new string[]
      {
        "editconfigtable" ,
        RoomsTableResources.EditTableConfiguration
      };

      props[TableTypeIdCustomPropertyName] = RoomsFinishingTableTypeId;

      var outGuids = string.Empty;

      // Each GUID is followed by one space, so three rooms give "g1 g2 g3 ".
      foreach (var roomInfo in roomInfos)
      {
        outGuids += roomInfo.RoomGuid.ToString() + " ";
      }

      props[RoomIdsCustomPropertyName] = outGuids;
      props[SettingsCustomPropertyName] = settings.ToBase64String();
    }

    /// <summary>
    /// Округление в соответствии с настройками пользователя
    /// </summary>
    /// <param name="rValue">Исходное значение</param>
    /// <returns>Округленное значение</returns>
    private static double Round(double rValue)
    {
      // Math.Round without a mode rounds midpoints to even: with one digit 0.25 becomes 0.2 and
      // 0.75 becomes 0.8; the stored binary value can also move a near-midpoint either way.
      return Math.Round(rValue, _countValuesAfterPoint);
    }

    /// <summary>
    /// Устанавливает значение и параметры ячейкам
    /// </summary>
    /// <param name="cell">Ячейка</param>
    /// <param name="rValue">Числовое значение</param>
    private static void SetCellDoubleValue(Cell cell, double rValue)
    {
      if (cell == null)
        return;

      // Zero or negative values appear as "-" in a text cell; positive ones become number cells.
      // ToString uses the current culture's number format.
      if (rValue > 0)
      {
        cell.Type = CellFormatEnum.Number;
        cell.Zeros = true;
        // The digit count is cast directly, so the enum's numeric values are taken as digit
        // counts.
        cell.Precision = (CellPrecisionEnum)_countValuesAfterPoint; //число знаков после запятой
        cell.Value = rValue.ToString();
      }
      else
      {
        cell.Type = CellFormatEnum.String;
        cell.Value = "-";
      }
    }

    private bool SetObjects(IEnumerable<McObjectId> objectIds)
    {
      // Resolves the ids, then rebuilds _propsObjs, _xDocs and the element checklist. It returns
      // false when no room is found or when a room's finishing text fails to parse; in the second
      // case it stops at once, with the lists filled up to that room and the checklist unchanged.
      // Callers in the shown code ignore the result.
      List<McRoom> rooms = GetRoomsFromIDObjs(objectIds);

      if (rooms == null || rooms.Count == 0)
        return false;

      this._propsObjs.Clear();
      this._xDocs.Clear();

      foreach (McRoom room in rooms)
      {
        try
        {
          var ent = room.DbEntity;
          if (ent == null || !ent.IsKindOf(typeof(McRoom)))
            continue;

          var curPropSrc = new ObjectCharacter();

          curPropSrc.prs = ent.GetProperties(McProperties.PropertyType.All);
          curPropSrc.IDObj = room.ID;
          // The entity's GUID is what SaveSettingsToTable writes to the table for later editing.
          curPropSrc.RoomGuid = ent.ID.ToGuid();

          this._propsObjs.Add(curPropSrc);

          var garnituresXMLstr = (string)curPropSrc.prs["mc_garniture"];

          try
          {
            if (!string.IsNullOrEmpty(garnituresXMLstr))
            {
              var garnitureXMLSrc = new XmlDocument();
              garnitureXMLSrc.LoadXml(garnituresXMLstr);
              this._xDocs.Add(garnitureXMLSrc);
            }
          }
          catch (Exception)
          {
            return false;
          }

        }
        catch (Exception)
        {
          // Any other failure only skips that room.
          continue;

        }
      }

      //Грузим отделки по умолчанию
      this._namesGarnitures = GetDefaultGarnitures();

      // One flag per default type: it stays true while no room uses the type, and true entries are
      // removed below.
      var needAllDefault = new List<bool>();

      if (this._namesGarnitures != null)
      {
        for (int j = 0; j < this._namesGarnitures.Count; j++)
        {
          needAllDefault.Add(true);
        }
      }


      var grndNamesTemp = new List<string>();
      var countElems = this._xDocs.Count;

      for (int i = 0; i < countElems; i++)
      {
        var posit = this._xDocs[i].SelectSingleNode("root/garniture");
        if (posit != null)
        {
          var countHeaderColumns = posit.SelectNodes("element");
          if (countHeaderColumns != null)
          {
            foreach (XmlNode curNode in countHeaderColumns)
            {
              var curDataSourse = new McXmlPropertySrc();
              curDataSourse.init(curNode);
              var poss = (string)curDataSourse.ObjectProperties["element_type"];

              if (poss == null)
                continue;

              // Aperture entries are not offered as element types; RoomsGroup.Create and the
              // grouped writers add them to the matching type instead.
              if ((string)curDataSourse.ObjectProperties["calculate_by"] == "aperture")
                continue;

              var contain = false;
              if (this._namesGarnitures != null)
              {
                for (int j = 0; j < this._namesGarnitures.Count; j++)
                {
                  if (this._namesGarnitures[j] == poss)
                  {
                    contain = true;
                    needAllDefault[j] = false;
                    break;
                  }
                }
              }

              if (contain)
                continue;

              // Appends poss unless it is already in the list: for rooms giving Wall, Floor, Wall
              // the list becomes [Wall, Floor].
              for (int j = 0; ; j++)
              {
                if (grndNamesTemp.Count == 0)
                {
                  grndNamesTemp.Add(poss);
                  break;
                }
                if (poss == grndNamesTemp[j])
                  break;

                if (j == grndNamesTemp.Count - 1)
                {
                  grndNamesTemp.Add(poss);
                  break;
                }
              }
            }
          }
        }
      }

      // Types outside the defaults are sorted; SorterInAlphStr reads its first item, hence the
      // count check.
      if (grndNamesTemp.Count > 0)
        grndNamesTemp = this.SorterInAlphStr(grndNamesTemp);

      if (this._namesGarnitures != null)
      {
        // Walks backwards so RemoveAt does not shift entries not yet checked. Defaults used by
        // some room stay in file order, ahead of the sorted extra types.
        for (int j = this._namesGarnitures.Count - 1; j >= 0; j--)
        {
          if (needAllDefault[j])
            this._namesGarnitures.RemoveAt(j);
        }
      }

      if (this._namesGarnitures != null && grndNamesTemp.Count > 0)
      {
        this._namesGarnitures.AddRange(grndNamesTemp);
      }
      else if (this._namesGarnitures == null)
      {
        // When no defaults loaded and no room has a type, true is returned and the checklist keeps
        // its earlier items.
        if (grndNamesTemp.Count > 0)
          this._namesGarnitures = grndNamesTemp;
        else
          return true;
      }

      this._finishingElementsListBox.Items.Clear();

      // Every item is checked; SetSettings may uncheck some afterwards.
      for (int i = 0; i < this._namesGarnitures.Count; i++)
      {
        this._finishingElementsListBox.Items.Add(this._namesGarnitures[i]);
        this._finishingElementsListBox.SetItemChecked(this._finishingElementsListBox.Items.Count - 1, true);
      }

      return true;
    }

    private McTable GetTable()
    {
      return this._generalTable;
    }

    private TableSettings GetSettings()
    {
      // Snapshot of the current option fields and checked element names, in checklist order, for
      // storage on the table.
      var settings = new TableSettings();
      settings.ChoiceByFloor = this._byFloor;
      settings.ChoiceByQuarter = this._isGroupApartment ? ChoiceByQuarter.Group : ChoiceByQuarter.None;
      settings.ChoiceByGroup = this._byGroup;
      settings.ChoiceByNumbers = this._byNumbers;
      settings.AdditionalFinishingElements = this._additionalFinishingElements;

      settings.FinishingElements.Clear();
      foreach (var finishingElement in this._finishingElementsListBox.CheckedItems)
      {
        settings.FinishingElements.Add((string)finishingElement);
      }

      return settings;
    }

    private void SetSettings(TableSettings settings)
    {
      // Setting each SelectedIndex fires its handler, which updates the form field and
      // MemoryForRegistrTable, so these stored choices also become the next dialog's defaults.
      if (settings != null)
      {
        this._byFloorsComboBox.SelectedIndex = (int)settings.ChoiceByFloor;
        this._byQuartersComboBox.SelectedIndex = (int)settings.ChoiceByQuarter;
        this._byRoomGroupsComboBox.SelectedIndex = (int)settings.ChoiceByGroup;
        this._nameColumnContentComboBox.SelectedIndex = (int)settings.ChoiceByNumbers;
        this._additionalFinishingElementsComboBox.SelectedIndex = (int)settings.AdditionalFinishingElements;

        var elements = this._finishingElementsListBox.Items;
        var elementCount = elements.Count;
        for (int i = 0; i < elementCount; i++)
        {
          // Items missing from the stored list are unchecked, and stored names that the current
          // rooms do not offer are ignored.
          var contains = settings.FinishingElements.Contains(elements[i] as string);
          this._finishingElementsListBox.SetItemChecked(i, contains);
        }
      }
    }

    private List<string> SorterStrings(List<string> typesGarniture, int step)
    {
      if (typesGarniture == null)
        return null;
      if (typesGarniture.Count == 0)
        return typesGarniture;

      // For each checked type, counts the distinct non-empty finishings of that type in each room
      // and keeps the largest count over all rooms. Each type name is then repeated that many
      // times, in the order types were first added. Example: room A has Floor/Tile, Floor/Wood,
      // Wall/Paint and room B has Wall/Paint, Wall/Plaster, so [Floor, Wall] becomes [Floor,
      // Floor, Wall, Wall]. A type with no finishing in any room drops out.
      var listWithMaxNumberue = new List<ElementField>();

      for (int i = 0; i < this._propsObjs.Count; i++)
      {
        var objInfs = new ObjectInfo();
        // Unlike RoomsGroup.Create, a failure here is not wrapped and goes straight to
        // OkButton_Click's catch.
        objInfs.Init(this._propsObjs[i].IDObj);
        var garnitures = objInfs.GetGarnitures();

        //Подбираем инфорации для i-го помещения так, чтобы каждый элемент класса GarnitureInfo содержал только уникальную информацию
        //Сортируем для каждого actitureInfo по их типам, чтобы каждый type содержал только уникальную информацию
        var dictGarnInfsByType = new Dictionary<string, List<Renlelia.GarnitureInfo>>();
        for (int j = 0; j < typesGarniture.Count; j++)
        {
          List<string> currGarns = new List<string>();
          // currGarns is captured by the predicate, so FindAll keeps only the first entry of each
          // finishing name; aperture entries and entries with an empty finishing are skipped.
          var currGInfs = garnitures.FindAll(delegate(Renlelia.GarnitureInfo inf)
          {
            if (inf.CalculateBy != "aperture" &&
                inf.ElementType == typesGarniture[j] && !string.IsNullOrEmpty(inf.Garniture) &&
                !currGarns.Contains(inf.Garniture))
            {
              currGarns.Add(inf.Garniture);
              return true;
            }
            return false;
          });

          if (currGInfs.Count > 0)
            dictGarnInfsByType.Add(typesGarniture[j], currGInfs);
        }

        //Проходим циклом по получившемуся словарю отсортированному по типам и  
        //Для каждого типа в списке находим наибольшее кол-во одинаковых отделочных материалов
        var enmrtsDictGarnInfsByType = dictGarnInfsByType.GetEnumerator();

        while (enmrtsDictGarnInfsByType.MoveNext())
        {
          if (listWithMaxNumberue.Count == 0)
          {
            var newEl = new ElementField();
            newEl.nameField = enmrtsDictGarnInfsByType.Current.Key;
            newEl.number = enmrtsDictGarnInfsByType.Current.Value.Count;
            listWithMaxNumberue.Add(newEl);
            continue;
          }
          var headFieldIndex = listWithMaxNumberue.FindIndex(
              elem => elem.nameField == enmrtsDictGarnInfsByType.Current.Key);

          if (headFieldIndex == -1)
          {
            var newEl = new ElementField();
            newEl.nameField = enmrtsDictGarnInfsByType.Current.Key;
            newEl.number = enmrtsDictGarnInfsByType.Current.Value.Count;
            listWithMaxNumberue.Add(newEl);
            continue;
          }

          // Keeps the maximum, not the sum: two rooms with 2 and 3 floor finishings give 3.
          if (listWithMaxNumberue[headFieldIndex].number < enmrtsDictGarnInfsByType.Current.Value.Count)
            listWithMaxNumberue[headFieldIndex].number = enmrtsDictGarnInfsByType.Current.Value.Count;
        }
      }

      var outStr = new List<string>(listWithMaxNumberue.Count);

      var ennmrListWithMaxNumberue = listWithMaxNumberue.GetEnumerator();
      while (ennmrListWithMaxNumberue.MoveNext())
      {
        if (ennmrListWithMaxNumberue.Current != null)
        {
          for (int i = 0; i < ennmrListWithMaxNumberue.Current.number; i++)
          {
            outStr.Add(ennmrListWithMaxNumberue.Current.nameField);
          }
        }
      }

      return outStr;
    }

    private List<string> SorterInAlphStr(List<string> inStrs)
    {
      // Insertion sort by Util.CompareStrDigit with equal items kept in input order. The list must
      // not be empty, since its first item is read before the loop.
      List<string> rezulValue = new List<string>();
      rezulValue.Add(inStrs[0]);

      for (int i = 1; i < inStrs.Count; i++)
      {
        for (int j = 0; ; j++)
        {
          if (Util.CompareStrDigit(inStrs[i], rezulValue[j]) < 0)
          {
            rezulValue.Insert(j, inStrs[i]);
            break;
          }
          if (j == rezulValue.Count - 1)
          {
            rezulValue.Add(inStrs[i]);
            break;
          }
        }
      }

      return rezulValue;
    }

    private void WriteGroup(List<ObjectCharacter> externalList, List<string> garnitures, bool needHeader, int step)
    {
      if (this._generalTable == null || externalList.Count == 0 || garnitures.Count == 0)
        return;

      // When checked, rooms with the same finishing names share one row; otherwise every room gets
      // its own row.
      var summaryForRoom = this._summarizeCheckBox.Checked;

      var roomsInfos = new List<RoomsGroup>();

      foreach(var currRoomInfo in externalList)
      {
        RoomsGroup newRoomInfo = RoomsGroup.Create(currRoomInfo, garnitures);
        if (newRoomInfo != null)
        {
          switch(this._byNumbers)
          {
            case ChoiceByNumbers.RoomName:
              newRoomInfo.RoomNames = (string)currRoomInfo.prs["description"];
              break;
            case ChoiceByNumbers.RoomNameAndNumber:
              newRoomInfo.RoomNames = (string)currRoomInfo.prs["number"] + " " +
                                      (string)currRoomInfo.prs["description"];
              break;
            case ChoiceByNumbers.RoomNumber:
              newRoomInfo.RoomNumbers = (string)currRoomInfo.prs["number"];
              break;
            case ChoiceByNumbers.RoomNameAndNumberSeparately:
              newRoomInfo.RoomNames = (string)currRoomInfo.prs["description"];
              newRoomInfo.RoomNumbers = (string)currRoomInfo.prs["number"];
              break;
          }

          // IndexOf uses RoomsGroup.Equals, so only the set of finishing names decides a match,
          // not values or labels.
          var existsRoomIndex = roomsInfos.IndexOf(newRoomInfo);
          if (summaryForRoom && existsRoomIndex > -1)
          {
            roomsInfos[existsRoomIndex].Merge(newRoomInfo);
          }
          else
          {
            roomsInfos.Add(newRoomInfo);
          }
        }
      }

      var garnitureRows = 1;
      var garnitureRowIndexes = new List<int>();

      // For InRows, garnitureRowIndexes counts repeats per distinct type in first-seen order, and
      // garnitureRows is the largest count. [Floor, Floor, Wall] gives counts [2, 1] and 2 rows
      // per room.
      if (this._additionalFinishingElements == AdditionalFinishingElements.InRows)
      {
        var knownGarnitures = new List<string>();
        foreach (var currGarniture in garnitures)
        {
          var index = knownGarnitures.IndexOf(currGarniture);
          if (index >= 0)
          {
            var garnitureCount = garnitureRowIndexes[index] + 1;
            garnitureRowIndexes[index] = garnitureCount;
            if (garnitureRows < garnitureCount)
              garnitureRows = garnitureCount;
          }
          else
          {
            knownGarnitures.Add(currGarniture);
            garnitureRowIndexes.Add(1);
          }
        }
      }

      // Row where the next room starts; the code treats each copied template row as the new last
      // row.
      var countRows = this._generalTable.Rows.Count;

    
      foreach (var currRoomInfo in roomsInfos)
      {
        for (int i = 0; i < garnitureRows; ++i)
        {
          // A failed copy ends the method, leaving later rooms unwritten.
          if (!this._generalTable.Rows.Copy(this._iRecordTemplateRow, false))
          {
            return;
          }
        }

        if (this._byNumbers == ChoiceByNumbers.RoomNumber ||
            this._byNumbers == ChoiceByNumbers.RoomNameAndNumberSeparately)
        {
          this._generalTable[countRows, this._iRoomNumberColumn].Value = currRoomInfo.RoomNumbers;

          if (garnitureRows > 1)
          {
            var mergedRange = new McTable.RectRange(
              this._iRoomNumberColumn,
              countRows,
              this._iRoomNumberColumn,
              countRows + garnitureRows - 1);

            this._generalTable.Merge(mergedRange);
          }
        }

        if (this._byNumbers != ChoiceByNumbers.RoomNumber)
        {
          this._generalTable[countRows, this._iRoomNameColumn].Value = currRoomInfo.RoomNames;
          if (garnitureRows > 1)
          {
            var mergedRange = new McTable.RectRange(
              this._iRoomNameColumn,
              countRows,
              this._iRoomNameColumn,
              countRows + garnitureRows - 1);

            this._generalTable.Merge(mergedRange);
          }
        }

        var counter = this._iElementNameHeaderColumn;
        var garningCount = garnitures.Count;
        var j = 0;
        var s = 0;
        // j walks the finishing slots and s the distinct types. With one row per room, each slot
        // takes the next name and value column pair. Otherwise a type seen once is merged down all
        // rows, and a type seen r times fills r rows of one pair: with counts [2, 1], Floor slots
        // 0 and 1 take rows 0 and 1 of the first pair and Wall slot 2 fills the merged second
        // pair.
        for (; j < garningCount; ++s)
        {
          if (garnitureRows == 1)
          {
            this._generalTable[countRows, (counter++)].Value = currRoomInfo.Garnitures[j];
            RoomsFinishingTableForm.SetCellDoubleValue(this._generalTable[countRows, (counter++)], currRoomInfo.GarnitureValues[j]);
            ++j;
          }
          else
          {
            var garnitureRowCount = garnitureRowIndexes[s];

            if (garnitureRowCount == 1)
            {
              this._generalTable.Merge(new McTable.RectRange(
                counter,
                countRows,
                counter,
                countRows+garnitureRows - 1));

              this._generalTable.Merge(new McTable.RectRange(
                counter + 1,
                countRows,
                counter + 1,
                countRows + garnitureRows - 1));
            }

            for (int r = 0; r < garnitureRowCount; ++r)
            {
              this._generalTable[countRows + r, counter].Value = currRoomInfo.Garnitures[j + r];
              RoomsFinishingTableForm.SetCellDoubleValue(this._generalTable[countRows + r, counter + 1], currRoomInfo.GarnitureValues[j + r]);
            }

            counter += 2;
            j += garnitureRowCount;
          }
        }

        if (garnitureRows > 1)
        {
          this._generalTable.Merge(new McTable.RectRange(
            counter,
            countRows,
            counter,
            countRows + garnitureRows - 1));
        }

        // The note lands in the column just after the last finishing pair.
        this._generalTable[countRows, counter].Value = currRoomInfo.Note;
        countRows += garnitureRows;

      }
      return;
    }

    private void StartGroup(List<NameGroupsSelection> groups, List<string> validNamesGarniture, int step)
    {
      // groups must not be empty, or this division fails; Grouper never returns an empty list for
      // a non-empty room list.
      var partStep = Math.Abs(step / groups.Count);
      for (int i = 0; i < groups.Count; i++)
      {
        // A section row copied from the template heads each group, and the group name goes into
        // its $Section column.
        this._generalTable.Rows.Copy(this._iSectionRow);
        this._generalTable[this._generalTable.Rows.Count - 1, this._iSectionColumn].Value = groups[i].nameGroup;
        this.WriteGroup(groups[i].properties, validNamesGarniture, true, partStep);
      }
    }
    private bool WriteGroupByGroupSummary(List<NameGroupsSelection> groupsByGroup, List<string> validNamesGarniture, int beginCol, bool needHeaderRow, int range, int step)
    {
      // Writes one summed row for each group that has any matching entry, and returns true when at
      // least one row was written. Before the first such row, range copies of the section row are
      // added when needHeaderRow is set; callers write floor and apartment names into them at the
      // positions they saved beforehand.
      bool returnedVariable = false;

      var partStep = Math.Abs(step / groupsByGroup.Count);
      for (int indGrp = 0; indGrp < groupsByGroup.Count; indGrp++)
      {
        var curProps = groupsByGroup[indGrp].properties;
        bool wrodExist = false;
        var garnituresCommun = new GarnitureCommun[validNamesGarniture.Count];
        for (int i = 0; i < garnituresCommun.Length; i++)
        {
          garnituresCommun[i] = new GarnitureCommun();
        }
        string strNotes = null;

        // Progress share for one room of this group.
        var partStepEl = Math.Abs(partStep / curProps.Count);

        // Notes come from only one room: the first room with a described entry sets
        // prevElemWithNote, and descriptions from later rooms are skipped.
        var prevElemWithNote = -1;

        for (int j = 0; j < curProps.Count; j++)
        {
          var garnituresCurObj = new List<GarnitureCommun>();
          var areaElements = new int[validNamesGarniture.Count];

          for (int r = 0; r < areaElements.Length; r++)
            areaElements[r] = 0;


          int countInfs;
          List<Renlelia.GarnitureInfo> garnitures;

          try
          {
            var objInfs = new ObjectInfo();
            objInfs.Init(curProps[j].IDObj);
            garnitures = objInfs.GetGarnitures();
            countInfs = garnitures.Count;
          }
          catch (Exception ex)
          {
            throw new AtExceptionXML(
                            ex,
                            indGrp,
                            groupsByGroup[indGrp].nameGroup,
                            (string)curProps[j].prs["description"],
                            "Ошибка Класса ObjectInfo");
          }

          for (int k = 0; k < countInfs; k++)
          {
            try
            {
              // Aperture values are summed per element type for this room and added to the
              // matching slot after all entries are read.
              if (garnitures[k].CalculateBy == "aperture")
              {
                var exist = false;
                for (int r = 0; r < garnituresCurObj.Count; r++)
                {
                  if (garnituresCurObj[r].garniture == garnitures[k].ElementType)
                  {
                    garnituresCurObj[r].calculate_area += Round(garnitures[k].RealValue);
                    exist = true;
                    break;
                  }
                }

                if (!exist)
                {
                  var newGarndCurObj = new GarnitureCommun();
                  newGarndCurObj.garniture = garnitures[k].ElementType;
                  newGarndCurObj.calculate_area = Round(garnitures[k].RealValue);
                  garnituresCurObj.Add(newGarndCurObj);
                }

                continue;
              }

              var currentGarniture = garnitures[k].ElementType;

              for (int i = 0; i < validNamesGarniture.Count; i++)
              {
                if (currentGarniture != validNamesGarniture[i])
                  continue;

                if (!garnituresCommun[i].isModifi)
                {
                  garnituresCommun[i].garniture = garnitures[k].Garniture;
                  garnituresCommun[i].isModifi = true;
                  // The first value is rounded; each later one is added to the rounded total and
                  // rounded again. With one digit, 10.04 and then 5.06 give 10.0 and then 15.1.
                  garnituresCommun[i].calculate_area = Round(garnitures[k].RealValue);
                  areaElements[i] += 1;
                }
                else
                {
                  var temVar = garnitures[k].RealValue;
                  temVar += Round(garnituresCommun[i].calculate_area);
                  garnituresCommun[i].calculate_area = Round(temVar);
                  areaElements[i] += 1;
                }

                if (!wrodExist)
                {
                  wrodExist = true;
                }
                if (prevElemWithNote != -1 && prevElemWithNote != j ||
                    string.IsNullOrEmpty(garnitures[k].Description))
                {
                  break;
                }
                else
                {
                  prevElemWithNote = j;
                }
                if (!string.IsNullOrEmpty(strNotes))
                  strNotes += "\n";
                strNotes += garnitures[k].Description;
                break;
              }
            }
            catch (Exception ex)
            {
              throw new AtExceptionXML(
                              ex,
                              k,
                              groupsByGroup[indGrp].nameGroup,
                              (string)curProps[j].prs["description"],
                              "Ошибка XML");
            }
          }
          //Округляем содержимое коллекции garnituresCurObj для каждого помещения
          for (int i = 0; i < garnituresCurObj.Count; i++)
          {
            for (int v = 0; v < garnituresCommun.Length; v++)
            {
              // Row 2 of the table is read as the element header row, and the aperture's element
              // type must equal a name header cell there.
              if (this._generalTable[2, beginCol + 1 + v * 2].Value ==
                  garnituresCurObj[i].garniture)
              {
                // The room's aperture total is multiplied by the number of entries of that type
                // found in the room, so two Wall entries with 1.5 of Wall apertures add 3.0.
                garnituresCommun[v].calculate_area +=
                    Round(garnituresCurObj[i].calculate_area) * areaElements[v];
                break;
              }
            }
          }

          // Progress is kept below 1000, which OkButton_Click sets at the end.
          if (this._currentPosition + partStepEl < 1000)
          {
            this._currentPosition += partStepEl;
            this._progr.SetPosition(_currentPosition);
          }
        }

        if (wrodExist)
        {
          if (!returnedVariable)
          {
            if (needHeaderRow)
            {
              for (int i = 0; i < range; i++)
              {
                this._generalTable.Rows.Copy(this._iSectionRow, false);
              }
            }
            returnedVariable = true;

          }
          this._generalTable.Rows.Copy(this._iRecordTemplateRow, false);
          var curPos = this._generalTable.Rows.Count - 1;
          this._generalTable[curPos, beginCol].Value = groupsByGroup[indGrp].nameGroup;
          // Notes go into the table's last column.
          this._generalTable[curPos, this._generalTable.Columns.Count - 1].Value = strNotes;
          for (int i = 0; i < garnituresCommun.Length; i++)
          {
            if (garnituresCommun[i].garniture != null)
            {
              this._generalTable[curPos, beginCol + 1 + 2 * i].Value = garnituresCommun[i].garniture;
              RoomsFinishingTableForm.SetCellDoubleValue(this._generalTable[curPos, beginCol + 2 + 2 * i], garnituresCommun[i].calculate_area);
            }
          }
        }
      }

      return returnedVariable;
    }

    private bool WriteGroupByGroupUnion(List<ObjectCharacter> externalList, List<string> garnitures,
        int beginCol, bool needHeaderRow, int range, int step)
    {
      // Writes one row per room that has at least one entry of a requested type and returns true
      // once any row was written. Values are summed per room, but each name column keeps the first
      // finishing met in the whole list, written once into a cell merged down all the rows.
      if (this._generalTable == null || externalList.Count == 0 || garnitures.Count == 0) return false;

      // First data row: rows already present plus the range header rows added before the first
      // room row.
      var lastPosition = this._generalTable.Rows.Count + range;

      bool returnedVariable = false;
      var garnituresCommun = new List<string>();
      for (int i = 0; i < garnitures.Count; i++)
      {
        garnituresCommun.Add("");
      }


      var headerColomn = beginCol + 1;
      // With separate number and name columns the finishing pairs start one column further right.
      if (this._byNumbers == ChoiceByNumbers.RoomNameAndNumberSeparately)
        headerColomn++;

      var partStep = Math.Abs(step / externalList.Count);
      for (int i = 0; i < externalList.Count; i++)
      {
        bool wordExist = false;


        int countInfs;
        List<Renlelia.GarnitureInfo> garnitures1;

        try
        {
          var objInfs = new ObjectInfo();
          objInfs.Init(externalList[i].IDObj);
          garnitures1 = objInfs.GetGarnitures();
          countInfs = garnitures1.Count;
        }
        catch (Exception ex)
        {
          throw new AtExceptionXML(
                          ex,
                          i,
                          null,
                          (string)externalList[i].prs["description"],
                          "Ошибка Класса ObjectInfo");
        }
        var garnituresCurObj = new List<GarnitureCommun>();
        var areaElementsCurObj = new int[garnitures.Count];
        for (int j = 0; j < areaElementsCurObj.Length; j++)
        {
          areaElementsCurObj[j] = 0;
        }

        var realElements = new double[garnitures.Count];
        for (int j = 0; j < realElements.Length; j++)
        {
          realElements[j] = 0;
        }

        for (int j = 0; j < countInfs; j++)
        {
          try
          {
            if (garnitures1[j].CalculateBy == "aperture")
            {
              var exist = false;
              for (int k = 0; k < garnituresCurObj.Count; k++)
              {
                if (garnituresCurObj[k].garniture == garnitures1[j].ElementType)
                {
                  garnituresCurObj[k].calculate_area += Round(garnitures1[j].RealValue);
                  exist = true;
                  break;
                }
              }
              if (!exist)
              {
                var newGarndCurObj = new GarnitureCommun();
                newGarndCurObj.garniture = garnitures1[j].ElementType;
                newGarndCurObj.calculate_area = Round(garnitures1[j].RealValue);
                garnituresCurObj.Add(newGarndCurObj);
              }
              continue;
            }

            var currentGarniture = garnitures1[j].ElementType;
            for (int k = 0; k < garnitures.Count; k++)
            {
              if (currentGarniture != garnitures[k])
                continue;
              if (!wordExist)
              {
                if (!returnedVariable)
                {
                  returnedVariable = true;
                  if (needHeaderRow)
                  {
                    for (int t = 0; t < range; t++)
                    {
                      this._generalTable.Rows.Copy(this._iSectionRow, false);
                    }
                  }
                }
                wordExist = true;
                // The record row is copied only when the room's first matching entry is met, so
                // rooms without matches add no row.
                this._generalTable.Rows.Copy(this._iRecordTemplateRow, false);
              }

              var curPos = this._generalTable.Rows.Count - 1;
              // Only the first finishing name met for this type in the whole list is kept; later
              // rooms add values only.
              if (garnituresCommun[k] == null || garnituresCommun[k] == "") 
                garnituresCommun[k] = garnitures1[j].Garniture;
              realElements[k] += garnitures1[j].RealValue;
              areaElementsCurObj[k] += 1;
              if (string.IsNullOrEmpty(garnitures1[j].Description))
                break;
              
              var cell =  this._generalTable[curPos,this._generalTable.Columns.Count - 1];
              if(!string.IsNullOrEmpty(cell.Value))
                cell.Value += "\n";
              // Each described entry appends its text, one per line, to this room's cell in the
              // last column.
              cell.Value += garnitures1[j].Description;
              break;
            }
          }
          catch (Exception ex)
          {
            throw new AtExceptionXML(
                            ex,
                            j,
                            null,
                            (string)externalList[i].prs["description"],
                            "Ошибка XML");
          }
        }
        if (wordExist)
        {
          var curPos = this._generalTable.Rows.Count - 1;
          this._generalTable[curPos, beginCol].VertFits = VerticalFitsEnum.None;

          switch (this._byNumbers)
          {
            case ChoiceByNumbers.RoomName:
              this._generalTable[curPos, beginCol].Value = (string)externalList[i].prs["description"];
              break;
            case ChoiceByNumbers.RoomNameAndNumber:
              this._generalTable[curPos, beginCol].Value = (string)externalList[i].prs["number"] + " " +
                                                      (string)externalList[i].prs["description"];
              break;
            case ChoiceByNumbers.RoomNumber:
              this._generalTable[curPos, beginCol].Value = (string)externalList[i].prs["number"];
              break;
            case ChoiceByNumbers.RoomNameAndNumberSeparately:
              this._generalTable[curPos, beginCol].Value = (string)externalList[i].prs["number"];
              this._generalTable[curPos, beginCol + 1].Value = (string)externalList[i].prs["description"];
              break;
          }
          
          //Округляем содержимое коллекции garnituresCurObj
          if (garnituresCurObj.Count > 0)
          {
            for (int j = 0; j < garnituresCurObj.Count; j++)
            {
              for (int k = 0; k < garnitures.Count; k++)
              {
                // The aperture's element type is matched against row 2, the element header row, at
                // each name column.
                if (this._generalTable[2, headerColomn + k * 2].Value ==
                    garnituresCurObj[j].garniture)
                {
                  realElements[k] += Round(garnituresCurObj[j].calculate_area) * areaElementsCurObj[k];
                  break;
                }
              }
            }
          }

          for (int j = 0; j < garnitures.Count; j++)
          {
            // Value cells sit one column right of each name column.
            RoomsFinishingTableForm.SetCellDoubleValue(this._generalTable[curPos, headerColomn + 1 + j * 2], realElements[j]);
          }
        }

        if (this._currentPosition + partStep < 1000)
        {
          this._currentPosition += partStep;
          this._progr.SetPosition(this._currentPosition + partStep);
        }
      }
      //Объединяем элементы и записываем в соответвующие ячейки таблицы
      if (returnedVariable)
      {
        // Each name column is merged from the first data row to the last row written. Starting at
        // 10 rows with range 1, the header row lands at 10, rooms at 11 to 13, and the merge
        // covers 11 to 13 with the name in row 11.
        for (int j = 0; j < garnitures.Count; j++)
        {
          var header = headerColomn + (j * 2);
          // The merge covers the rows written for this group, starting at lastPosition.
          var mergeR = new McTable.RectRange(
              header, lastPosition, header, this._generalTable.Rows.Count - 1);
          this._generalTable.Merge(mergeR);
          this._generalTable[lastPosition, header].Value = garnituresCommun[j];

        }
      }


      return returnedVariable;
    }

    private List<string> GetDefaultGarnitures()
    {
      // Reads the name attribute of each root/garniture_types/garniture element from the finishing
      // types data file. Any read failure or an empty result gives null, which SetObjects treats
      // as having no defaults.
      var garnitures = new List<string>();
      XmlDocument doc = new XmlDocument();
      try
      {
        doc.Load(McContext.GetDataPath(McContext.DataPathType.GarnitureTypes));
        var garnitureTypes = doc.SelectNodes("root/garniture_types/garniture");
        if (garnitureTypes != null)
        {
          foreach (XmlElement typeElt in garnitureTypes)
          {
            if (typeElt != null)
            {
              var name = typeElt.GetAttribute("name");
              if (!string.IsNullOrEmpty(name))
                garnitures.Add(name);
            }
          }
        }
      }
      catch (Exception)
      {
        return null;
      }

      if (garnitures.Count == 0)
        return null;

      return garnitures;
    }

    protected override void WndProc(ref Message m)
    {
      if (m.Msg == 0x53) // WM_HELP
      {
        this.HelpToolButton_Click(null, null);
        // Result 1 marks the message as handled, and the base handler is not called.
        m.Result = new IntPtr(1);
      }
      else
      {
        base.WndProc(ref m);
      }
    }

    private void ByStoreysComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      this._byFloor = (ChoiceByFloor)this._byFloorsComboBox.SelectedIndex;
      // Stored in static memory, which the constructor reads for the next dialog.
      MemoryForRegistrTable.byFloor = this._byFloor;
    }

    private void ByQuartersComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      this._isGroupApartment = this._byQuartersComboBox.SelectedIndex != 0;
      MemoryForRegistrTable.byApartment = this._isGroupApartment;
    }

    private void ByRoomGroupsComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      this._byGroup = (ChoiceByGroup)this._byRoomGroupsComboBox.SelectedIndex;

      // Group writes group names into the room label column, so the label choice is fixed at
      // RoomName and the combo box is disabled.
      if (this._byGroup == ChoiceByGroup.Group)
      {
        this._nameColumnContentComboBox.SelectedIndex = 0;
        this._nameColumnContentComboBox.Enabled = false;
      }
      else
      {
        this._nameColumnContentComboBox.Enabled = true;
      }

      // The grouped writers do not read the additional elements option, so any grouping sets it
      // back to InColumns and locks it.
      if (this._byGroup != ChoiceByGroup.None)
      {
        this._additionalFinishingElementsComboBox.SelectedIndex = 0;
        this._additionalFinishingElementsComboBox.Enabled = false;
      }
      else
      {
        this._additionalFinishingElementsComboBox.Enabled = true;
      }

      MemoryForRegistrTable.byGroup = this._byGroup;
    }

    private void NameColumnContentComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      this._byNumbers = (ChoiceByNumbers)this._nameColumnContentComboBox.SelectedIndex;
      MemoryForRegistrTable.byNumbers = this._byNumbers;
    }

    private void AdditionalFinishingElementsComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        this._additionalFinishingElements = 
            (AdditionalFinishingElements)this._additionalFinishingElementsComboBox.SelectedIndex;
        MemoryForRegistrTable.additionalFinishingElements = this._additionalFinishingElements;
    }

    private void OkButton_Click(object sender, EventArgs e)
    {
      try
      {
        // With nothing checked, a message is shown and the dialog stays open.
        if (this._finishingElementsListBox.CheckedItems.Count == 0)
        {
          MessageBox.Show(
              RoomsTableResources.Message_NoSelectedFinishingItems,
              Resources.Warning,
              MessageBoxButtons.OK,
              MessageBoxIcon.Information);
          return;
        }

        var modelTable = new McTable();
        // The template table is loaded from the database by an id held in an application
        // parameter; failure leaves the dialog open with no message.
        if (!modelTable.LoadFromBase(McParamManager.GetInt64Param(20670)))
          return;

        this._generalTable = modelTable;
        RoomsFinishingTableForm._countValuesAfterPoint = McParamManager.GetInt32Param(19630);

        this._progr = McContext.GetProgress();
        // Progress runs from 0 to 1000: the header work ends at 30, the row writers share 770, and
        // the end jumps to 1000.
        this._progr.SetRange(0, 1000);

        var typesGarniture = new List<string>();
        for (int i = 0; i < this._finishingElementsListBox.CheckedItems.Count; i++)
        {
          typesGarniture.Add(Util.ObjectToString(this._finishingElementsListBox.CheckedItems[i]));
        }

        // Markers are looked up one at a time after the previous deletions, because deleting a
        // column or row shifts the indexes after it. Each "bad template" exception is caught below
        // and reported with the first message text.
        this._iFloorHeaderColumn = RoomsFinishingTableForm.FindNamedElement("$HeaderFloor", this._generalTable, true);
        if (this._iFloorHeaderColumn == -1)
        {
          throw new Exception("bad template");
        }

        // The floor column stays only for ColumnPlusUnion.
        if (this._byFloor != ChoiceByFloor.ColumnPlusUnion)
        {
          this._generalTable.Columns.Delete(this._iFloorHeaderColumn);
        }

        this._iSectionRow = RoomsFinishingTableForm.FindNamedElement("$Section", this._generalTable, false);
        if (this._iSectionRow == -1)
        {
          throw new Exception("bad template");
        }

        // The section row is needed for floor headers and for apartment groups; otherwise it is
        // removed before the record row is found, so that index is not shifted.
        if (this._byFloor != ChoiceByFloor.Header && !this._isGroupApartment)
        {
          this._generalTable.Rows.Delete(this._iSectionRow);
        }
        else
        {
          this._iSectionColumn = RoomsFinishingTableForm.FindNamedElement("$Section", this._generalTable, true);
        }


        this._iRoomNumberColumn = RoomsFinishingTableForm.FindNamedElement("$HeaderNumber", this._generalTable, true);
        if (this._iRoomNumberColumn == -1)
        {
          throw new Exception("bad template");
        }
        // Name-only modes drop the number column and mark it -1, so the later lookups use the name
        // column.
        if (this._byNumbers == ChoiceByNumbers.RoomName ||
            this._byNumbers == ChoiceByNumbers.RoomNameAndNumber)
        {
          this._generalTable.Columns.Delete(this._iRoomNumberColumn);
          this._iRoomNumberColumn = -1;
        }

        this._iRoomNameColumn = RoomsFinishingTableForm.FindNamedElement("$HeaderName", this._generalTable, true);
        if (this._iRoomNameColumn == -1)
        {
          throw new Exception("bad template");
        }
        if (this._byNumbers == ChoiceByNumbers.RoomNumber)
        {
          this._generalTable.Columns.Delete(this._iRoomNameColumn);
          this._iRoomNameColumn = -1;
        }


        // The header row is found through whichever label column is left.
        var searchString = this._iRoomNumberColumn != -1 ? "$HeaderNumber" : "$HeaderName";
        this._iRoomNameAndNumberHeaderRow = RoomsFinishingTableForm.FindNamedElement(
            searchString, this._generalTable, false);
        if (this._iRoomNameAndNumberHeaderRow == -1)
        {
          throw new Exception("bad template");
        }

        var hedrNamesLines = RoomsFinishingTableForm.FindAllNamedElements(
            searchString, this._generalTable, false);

        if (hedrNamesLines == null || hedrNamesLines.Length == 0)
        {
          throw new Exception("bad template");
        }


        this._iElementNameHeaderColumn = RoomsFinishingTableForm.FindNamedElement(
            "$HeaderElementName", this._generalTable, true);

        if (this._iElementNameHeaderColumn == -1)
        {
          throw new Exception("bad template");
        }

        this._iElementHeaderRow = RoomsFinishingTableForm.FindNamedElement(
            "$HeaderElementName", this._generalTable, false);

        if (this._iElementHeaderRow == -1)
        {
          throw new Exception("bad template");
        }

        var hedElmValuesLines = RoomsFinishingTableForm.FindAllNamedElements(
            "$HeaderElementName", this._generalTable, false);

        if (hedElmValuesLines == null || hedElmValuesLines.Length == 0)
        {
          throw new Exception("bad template");
        }

        this._iElementValueHeaderColumn = RoomsFinishingTableForm.FindNamedElement(
            "$HeaderPerimeterOrSquare", this._generalTable, true);

        if (this._iElementValueHeaderColumn == -1)
        {
          throw new Exception("bad template");
        }


        // The record row is the template for every data row; RoomNumber uses the $RowNumber row.
        this._iRecordTemplateRow = RoomsFinishingTableForm.FindNamedElement(
            this._byNumbers != ChoiceByNumbers.RoomNumber ? "$RowName" : "$RowNumber", this._generalTable, false);

        if (this._iRecordTemplateRow == -1)
        {
          throw new Exception("bad template");
        }

        // $RowNote is only required to exist; notes are written by column position.
        var indexRowNote = RoomsFinishingTableForm.FindNamedElement("$RowNote", this._generalTable, true);
        if (indexRowNote == -1)
        {
          throw new Exception("bad template");
        }

        // Only the ungrouped path repeats a type once for each finishing a single room can hold.
        if (this._byGroup == ChoiceByGroup.None)
        {
          typesGarniture = this.SorterStrings(typesGarniture, 200);
        }

        // Grouped writers put group or room labels here: the number column when kept, else the
        // name column.
        int iRoomHeaderColumn = (this._iRoomNumberColumn != -1) ? this._iRoomNumberColumn : this._iRoomNameColumn;

        var mergeRange = new McTable.RectRange(); ;

        var nameHeaderColumn = this._iElementNameHeaderColumn;
        var valueHeaderColumn = this._iElementValueHeaderColumn;

        //На данный момент длина не предусмотрена, должны идти элементы отделки подряд
        if (Math.Abs(valueHeaderColumn - nameHeaderColumn) != 1)
        {
          throw new Exception("bad template");
        }

        var localyHeaders = new List<string>();

        int garnitureColumn = 0;

        for (int i = 0; i < typesGarniture.Count; i++)
        {
          var localyGarn = typesGarniture[i];

          // With InRows a repeated type reuses its first column pair; with InColumns every repeat
          // gets a new pair.
          if (this._additionalFinishingElements == AdditionalFinishingElements.InRows &&
              localyHeaders.Contains(localyGarn))
            continue;

          localyHeaders.Add(localyGarn);

          // garnitureColumn << 1 is twice the pair index. With the name column at 3, the third
          // pair copies columns 3 and 4 to 7 and 8.
          if (garnitureColumn > 0)
          {
            this._generalTable.Columns.CopyRange(
                nameHeaderColumn,
                nameHeaderColumn + (garnitureColumn << 1), 1, true);

            this._generalTable.Columns.CopyRange(
                valueHeaderColumn,
                valueHeaderColumn + (garnitureColumn << 1), 1, true);
          }

          for (int j = 0; j < hedElmValuesLines.Length; j++)
          {
            this._generalTable[hedElmValuesLines[j], nameHeaderColumn + (garnitureColumn << 1)].Value = localyGarn;

            // Plinths get the length unit; every other type gets the area unit with a superscript
            // 2 built as RTF.
            if (localyGarn != RoomsTableResources.Plinths)
            {
              var lnVarble = Pelvira.Text.RTF.Node.ForceParse(RoomsTableResources.Area_m);
              lnVarble.Append(Pelvira.Text.RTF.Node.Parse("{\\rtf1\\super 2}"));
              var lnStr = lnVarble.ToString();
              this._generalTable[hedElmValuesLines[j], valueHeaderColumn + (garnitureColumn << 1)].Value = lnStr;
            }
            else
            {
              this._generalTable[hedElmValuesLines[j], valueHeaderColumn + (garnitureColumn << 1)].Value =
                  RoomsTableResources.Lenght_m;
            }
          }

          garnitureColumn++;
        }

        for (int i = 0; i < hedElmValuesLines.Length; i++)
        {
          // Merges the row above each element header row across all pairs: three pairs starting at
          // column 3 merge columns 3 to 8.
          mergeRange = new McTable.RectRange(
              this._iElementNameHeaderColumn, hedElmValuesLines[i] - 1,
              this._iElementNameHeaderColumn + localyHeaders.Count * 2 - 1, hedElmValuesLines[i] - 1);

          this._generalTable.Merge(mergeRange);
        }

        for (int i = 0; i < hedElmValuesLines.Length; i++)
        {
          // The row above the element headers gets the label column captions for the chosen mode.
          switch (this._byNumbers)
          {
            case ChoiceByNumbers.RoomName:
              this._generalTable[hedElmValuesLines[i] - 1, this._iRoomNameColumn].Value = RoomsTableResources.NamesOfRooms;
              break;
            case ChoiceByNumbers.RoomNameAndNumber:
              this._generalTable[hedElmValuesLines[i] - 1, this._iRoomNameColumn].Value = RoomsTableResources.RoomNumberAndName;
              break;
            case ChoiceByNumbers.RoomNumber:
              this._generalTable[hedElmValuesLines[i] - 1, this._iRoomNumberColumn].Value = RoomsTableResources.RoomNumber;
              break;
            case ChoiceByNumbers.RoomNameAndNumberSeparately:
              this._generalTable[hedElmValuesLines[i] - 1, this._iRoomNumberColumn].Value = RoomsTableResources.RoomNumber;
              this._generalTable[hedElmValuesLines[i] - 1, this._iRoomNameColumn].Value = RoomsTableResources.NamesOfRooms;
              break;
          }
        }
        
        if (this._byFloor == ChoiceByFloor.ColumnPlusUnion)
        {
          for (int i = 0; i < hedElmValuesLines.Length; i++)
          {
            this._generalTable[hedElmValuesLines[i] - 1, this._iFloorHeaderColumn].Value = RoomsTableResources.Floor;
          }
        }

        // The row writers get 770 of the 1000 progress steps, starting from 30.
        int stepNumber = 770;
        this._currentPosition = 30;
        this._progr.SetPosition(_currentPosition);

        if (this._byFloor != ChoiceByFloor.None)
        {
          // Rooms are split by their "Floor" property; each branch below then splits further by
          // apartment and group as chosen.
          List<NameGroupsSelection> floorProps = RoomsFinishingTableForm.Grouper(this._propsObjs, "Floor", this._byNumbers);

          if (this._isGroupApartment)
          {
            var countFloors = floorProps.Count;
            var partStep = Math.Abs(stepNumber / countFloors);

            if (this._byGroup != ChoiceByGroup.None)
            {
              for (int gl = 0; gl < floorProps.Count; gl++)
              {
                bool fRow = true;
                List<NameGroupsSelection> appProps = RoomsFinishingTableForm.Grouper(
                    floorProps[gl].properties, "appartment_type", this._byNumbers);

                // Row where this floor's first header row will land once a writer adds it.
                var flSectPosition = this._generalTable.Rows.Count;

                var appPartStep = Math.Abs(partStep / appProps.Count);

                for (int i = 0; i < appProps.Count; i++)
                {
                  var appSectPosition = this._generalTable.Rows.Count;
                  if (this._byGroup == ChoiceByGroup.Group)
                  {
                    List<NameGroupsSelection> groupProps = RoomsFinishingTableForm.Grouper(
                        appProps[i].properties, "group",
                        this._byNumbers);

                    if (this._byFloor == ChoiceByFloor.Header)
                    {
                      if (fRow)
                      {
                        // The first apartment with rows adds two header rows: the floor name goes
                        // in the first and the apartment name in the next. Later apartments add
                        // one row for their own name.
                        if (this.WriteGroupByGroupSummary(groupProps, typesGarniture, iRoomHeaderColumn, true, 2, appPartStep))
                        {
                          fRow = false;
                          this._generalTable[flSectPosition, 0].Value = floorProps[gl].nameGroup;
                          this._generalTable[++appSectPosition, 0].Value = appProps[i].nameGroup;
                        }
                      }
                      else if(this.WriteGroupByGroupSummary(groupProps, typesGarniture, iRoomHeaderColumn, true, 1, appPartStep))
                      {
                        this._generalTable[appSectPosition, 0].Value = appProps[i].nameGroup;
                      }
                    }
                    else if (this.WriteGroupByGroupSummary(groupProps, typesGarniture, 1, true, 1, appPartStep))
                    {
                      // The merge waits for the last apartment so that it covers all rows of the
                      // floor.
                      if (i == appProps.Count - 1)
                      {
                        this._generalTable[appSectPosition, 1].Value = appProps[i].nameGroup;
                        var mergeR = new McTable.RectRange(0, flSectPosition, 0, this._generalTable.Rows.Count - 1);
                        this._generalTable.Merge(mergeR);
                        this._generalTable[flSectPosition, 0].Value = floorProps[gl].nameGroup;
                        this._generalTable[flSectPosition, 0].TextAngle = 90;

                      }
                      else
                      {
                        this._generalTable[appSectPosition, 1].Value = appProps[i].nameGroup;
                      }
                    }
                  }
                  else
                  {
                    var trueFirst = true;

                    List<NameGroupsSelection> groupProps = RoomsFinishingTableForm.Grouper(
                        appProps[i].properties, "group",
                        this._byNumbers);

                    var grPartStep = Math.Abs(appPartStep / groupProps.Count);

                    for (int j = 0; j < groupProps.Count; j++)
                    {
                      if (this._byFloor == ChoiceByFloor.Header)
                      {
                        if (fRow)
                        {
                          // Header mode labels rooms from column 0; column mode starts at 1,
                          // leaving column 0 for the floor.
                          if (this.WriteGroupByGroupUnion(
                              groupProps[j].properties, typesGarniture, 0, true, 2, grPartStep))
                          {
                            fRow = false;
                            this._generalTable[flSectPosition, 0].Value = floorProps[gl].nameGroup;
                            this._generalTable[++appSectPosition, 0].Value = appProps[i].nameGroup;
                            trueFirst = false;
                          }
                        }
                        else if (trueFirst)
                        {
                          if (this.WriteGroupByGroupUnion(
                              groupProps[j].properties, typesGarniture, 0, true, 1, grPartStep))
                          {
                            this._generalTable[appSectPosition, 0].Value = appProps[i].nameGroup;
                            trueFirst = false;
                          }
                        }
                        else
                        {
                          // Later groups of the same apartment add no header rows.
                          this.WriteGroupByGroupUnion(
                              groupProps[j].properties, typesGarniture, 0, false, 0, grPartStep);
                        }
                      }
                      else
                      {
                        if (trueFirst)
                        {
                          if (this.WriteGroupByGroupUnion(
                              groupProps[j].properties, typesGarniture, 1, true, 1, grPartStep))
                          {
                            this._generalTable[appSectPosition, 1].Value = appProps[i].nameGroup;
                            trueFirst = false;
                          }
                        }
                        else
                        {
                          this.WriteGroupByGroupUnion(
                              groupProps[j].properties, typesGarniture, 1, false, 0, grPartStep);
                        }

                        // The floor merge is done once, after the last group of the last
                        // apartment, when that apartment wrote rows.
                        if (i == appProps.Count - 1 && j == groupProps.Count - 1 && !trueFirst)
                        {
                          var mergeR = new McTable.RectRange(0, flSectPosition, 0, this._generalTable.Rows.Count - 1);
                          this._generalTable.Merge(mergeR);
                          this._generalTable[flSectPosition, 0].Value = floorProps[gl].nameGroup;
                          this._generalTable[flSectPosition, 0].TextAngle = 90;
                        }
                      }
                    }
                  }
                }
              }
            }
            else
            {
              for (int i = 0; i < floorProps.Count; i++)
              {
                if (this._byFloor == ChoiceByFloor.Header)
                {

                  // A section row with the floor name heads the floor, and StartGroup then adds a
                  // section row for each apartment.
                  this._generalTable.Rows.Copy(this._iSectionRow, false);
                  this._generalTable[this._generalTable.Rows.Count - 1, 0].Value = floorProps[i].nameGroup;
                  var appProps = RoomsFinishingTableForm.Grouper(
                      floorProps[i].properties, "appartment_type", this._byNumbers);

                  this.StartGroup(appProps, typesGarniture, partStep);

                }
                else
                {
                  // Column mode writes the apartments first, then merges column 0 over all their
                  // rows for the floor name.
                  var flSectPosition = this._generalTable.Rows.Count;
                  var appProps = RoomsFinishingTableForm.Grouper(
                      floorProps[i].properties, "appartment_type", this._byNumbers);

                  this.StartGroup(appProps, typesGarniture, partStep);

                  var mergeR = new McTable.RectRange(0, flSectPosition, 0, this._generalTable.Rows.Count - 1);
                  this._generalTable.Merge(mergeR);
                  this._generalTable[flSectPosition, 0].Value = floorProps[i].nameGroup;
                  this._generalTable[flSectPosition, 0].TextAngle = 90;

                }
              }
            }


            // Deleting the record row first leaves _iSectionRow valid only when the section row
            // lies above it in the template.
            this._generalTable.Rows.Delete(this._iRecordTemplateRow);
            this._generalTable.Rows.Delete(this._iSectionRow);
          }
          else if (this._byGroup != ChoiceByGroup.None)
          {
            var partStep = Math.Abs(stepNumber / floorProps.Count);

            if (this._byGroup == ChoiceByGroup.Group)
            {
              for (int i = 0; i < floorProps.Count; i++)
              {
                List<NameGroupsSelection> groupProps = RoomsFinishingTableForm.Grouper(
                    floorProps[i].properties, "group", this._byNumbers);
                if (this._byFloor == ChoiceByFloor.Header)
                {
                  // The row index is saved first, because the floor name goes into the header row
                  // the writer adds there.
                  var curPosition = this._generalTable.Rows.Count;
                  if (this.WriteGroupByGroupSummary(
                    groupProps, typesGarniture, iRoomHeaderColumn, true, 1, partStep))
                  {
                    this._generalTable[curPosition, 0].Value = floorProps[i].nameGroup;
                  }
                }
                else
                {
                  var curPosition = this._generalTable.Rows.Count;
                  // Without header rows, column 0 is merged over the floor's group rows and holds
                  // the rotated floor name.
                  if (this.WriteGroupByGroupSummary(
                    groupProps, typesGarniture, iRoomHeaderColumn, false, 0, partStep))
                  {
                    var mergeR = new McTable.RectRange(0, curPosition, 0, this._generalTable.Rows.Count - 1);
                    this._generalTable.Merge(mergeR);
                    this._generalTable[curPosition, 0].Value = floorProps[i].nameGroup;
                    this._generalTable[curPosition, 0].TextAngle = 90;
                  }
                }
              }
            }
            else
            {
              for (int i = 0; i < floorProps.Count; i++)
              {
                List<NameGroupsSelection> groupProps = RoomsFinishingTableForm.Grouper(
                    floorProps[i].properties, "group", this._byNumbers);

                // Only the first group of a floor asks for a header row, and the floor name is
                // written into it once something was written.
                var writeHeader = true;
                var curPos = this._generalTable.Rows.Count;

                var groupStep = Math.Abs(partStep / groupProps.Count);

                for (int j = 0; j < groupProps.Count; j++)
                {

                  if (this._byFloor == ChoiceByFloor.Header)
                  {
                    var writeHeadRow = 0;
                    var needWriteRow = false;
                    if (writeHeader)
                    {
                      writeHeadRow = 1;
                      needWriteRow = true;
                    }
                    if (this.WriteGroupByGroupUnion(
                        groupProps[j].properties, typesGarniture,
                        iRoomHeaderColumn, needWriteRow, writeHeadRow, groupStep))
                    {
                      if (writeHeader)
                      {
                        this._generalTable[curPos, 0].Value = floorProps[i].nameGroup;
                        writeHeader = false;
                      }
                    }

                  }
                  else
                  {
                    if (this.WriteGroupByGroupUnion(
                        groupProps[j].properties, typesGarniture,
                        iRoomHeaderColumn, false, 0, groupStep))
                    {
                      // The merge is made when the last group writes rows, covering every row of
                      // the floor from curPos.
                      if (j == groupProps.Count - 1)
                      {
                        var mergeR = new McTable.RectRange(0, curPos, 0, this._generalTable.Rows.Count - 1);
                        this._generalTable.Merge(mergeR);
                        this._generalTable[curPos, 0].Value = floorProps[i].nameGroup;
                        this._generalTable[curPos, 0].TextAngle = 90;
                      }
                    }
                  }
                }
              }
            }
            // The section row still exists only in Header mode; in column mode it was deleted
            // before writing.
            if (this._byFloor == ChoiceByFloor.Header)
            {
              this._generalTable.Rows.Delete(this._iRecordTemplateRow);
              this._generalTable.Rows.Delete(this._iSectionRow);
            }
            else
            {
              this._generalTable.Rows.Delete(this._iRecordTemplateRow);
            }
          }
          else
          {
            if (this._byFloor == ChoiceByFloor.Header)
            {
              // With floor headers StartGroup gives each floor a section row followed by its room
              // rows.
              this.StartGroup(floorProps, typesGarniture, stepNumber);
            }
            else
            {
              var partStep = Math.Abs(stepNumber / floorProps.Count);

              for (int i = 0; i < floorProps.Count; i++)
              {
                var curPos = this._generalTable.Rows.Count;
                // Each floor's rooms are written, then column 0 is merged over them and labelled
                // with the rotated floor name.
                this.WriteGroup(floorProps[i].properties, typesGarniture, false, partStep);
                var mergeR = new McTable.RectRange(0, curPos, 0, this._generalTable.Rows.Count - 1);
                this._generalTable.Merge(mergeR);
                this._generalTable[curPos, 0].Value = floorProps[i].nameGroup;
                this._generalTable[curPos, 0].TextAngle = 90;

              }
            }

            if (this._byFloor == ChoiceByFloor.Header)
            {
              this._generalTable.Rows.Delete(this._iRecordTemplateRow);
              this._generalTable.Rows.Delete(this._iSectionRow);
            }
            else
            {
              this._generalTable.Rows.Delete(this._iRecordTemplateRow);
            }
          }
        }
        else
        {
          if (this._isGroupApartment)
          {
            List<NameGroupsSelection> appProps = RoomsFinishingTableForm.Grouper(
                this._propsObjs, "appartment_type", this._byNumbers);
            if (this._byGroup != ChoiceByGroup.None)
            {
              // No floors here, so apartments take the header rows and their names go into column
              // 0.
              var needpartStep = Math.Abs(stepNumber / appProps.Count);
              if (this._byGroup == ChoiceByGroup.Group)
              {
                for (int i = 0; i < appProps.Count; i++)
                {
                  List<NameGroupsSelection> groupProps = RoomsFinishingTableForm.Grouper(
                      appProps[i].properties, "group", this._byNumbers);

                  var fltPosition = this._generalTable.Rows.Count;
                  if (this.WriteGroupByGroupSummary(
                    groupProps, typesGarniture, iRoomHeaderColumn, true, 1, needpartStep))
                  {
                    this._generalTable[fltPosition, 0].Value = appProps[i].nameGroup;
                  }
                }
              }
              else
              {
                for (int i = 0; i < appProps.Count; i++)
                {
                  List<NameGroupsSelection> groupProps = RoomsFinishingTableForm.Grouper(
                      appProps[i].properties, "group", this._byNumbers);
                  var curPosition = this._generalTable.Rows.Count;

                  var writeHeader = true;
                  var writeHeadRow = 1;
                  var needWriteRow = true;

                  // Progress share for each group of this apartment.
                  var grPartStep = Math.Abs(needpartStep / groupProps.Count);

                  for (int j = 0; j < groupProps.Count; j++)
                  {
                    if (!writeHeader)
                    {
                      writeHeadRow = 0;
                      needWriteRow = false;
                    }
                    if (this.WriteGroupByGroupUnion(
                        groupProps[j].properties, typesGarniture,
                        iRoomHeaderColumn, needWriteRow, writeHeadRow, grPartStep))
                    {
                      if (writeHeader)
                      {
                        this._generalTable[curPosition, 0].Value = appProps[i].nameGroup;
                        writeHeader = false;
                      }
                    }
                  }
                }
              }
            }
            else
            {
              // Without groups each apartment gets a section row from StartGroup.
              this.StartGroup(appProps, typesGarniture, stepNumber);
            }
            this._generalTable.Rows.Delete(this._iRecordTemplateRow);
            this._generalTable.Rows.Delete(this._iSectionRow);
          }
          else if (this._byGroup != ChoiceByGroup.None)
          {
            // With only grouping chosen, no header rows are added.
            if (this._byGroup == ChoiceByGroup.Group)
            {
              List<NameGroupsSelection> groupProps = RoomsFinishingTableForm.Grouper(
                  this._propsObjs, "group", this._byNumbers);
              this.WriteGroupByGroupSummary(
                  groupProps, typesGarniture, iRoomHeaderColumn, false, 0, stepNumber);
            }
            else
            {
              List<NameGroupsSelection> groupProps = RoomsFinishingTableForm.Grouper(
                  this._propsObjs, "group", this._byNumbers);

              var groupsStep = Math.Abs(stepNumber / groupProps.Count);

              for (int j = 0; j < groupProps.Count; j++)
              {
                this.WriteGroupByGroupUnion(
                    groupProps[j].properties, typesGarniture,
                    iRoomHeaderColumn, false, 0, groupsStep);
              }
            }

            // The section row was already deleted earlier in this case, so only the record row is
            // removed.
            this._generalTable.Rows.Delete(this._iRecordTemplateRow);

          }
          else
          {
            // All rooms are sorted into one list; _propsObjs must hold at least one room, or the
            // index fails and the catch reports an error.
            var elementInsideProps = new List<ObjectCharacter>();
            elementInsideProps.Add(this._propsObjs[0]);

            //Выделим время на wrModel
            var writeModelStep = stepNumber - 500;
            // Sorting gets 270 of the 770 steps, and WriteGroup is handed the other 500. With 10
            // rooms each step is 27 and the loop runs 9 times, ending at 273.
            var partStep = Math.Abs(writeModelStep / this._propsObjs.Count);

            for (int i = 1; i < this._propsObjs.Count; ++i)
            {
              RoomsFinishingTableForm.ActComparerPrps(elementInsideProps, this._propsObjs[i], this._byNumbers);
              this._currentPosition += partStep;
              this._progr.SetPosition(_currentPosition);
            }

            this.WriteGroup(elementInsideProps, typesGarniture, false, stepNumber - writeModelStep);
            this._generalTable.Rows.Delete(this._iRecordTemplateRow);
          }

        }

        this._progr.SetPosition(1000);
        // The edit command is registered on the new table here as well; SaveSettingsToTable writes
        // it again after placement.
        var custProps = _generalTable.DbEntity.CustomProperties;
        if (custProps != null)
        {
          var mcDeisContent = new string[] { "editConfigTable" , RoomsTableResources.EditTableConfiguration };
          custProps["mcEditRedefine"] = mcDeisContent;
        }

        if (this._byFloor == ChoiceByFloor.ColumnPlusUnion)
        {
          // Clears the floor column in the rows that held the label header marker.
          for (int i = 0; i < hedrNamesLines.Length; i++)
          {
            this._generalTable[hedrNamesLines[i], this._iFloorHeaderColumn].Value = "";
          }
        }

        this._progr.Stop();
        this._progr.Dispose();
        // Setting DialogResult closes the modal dialog, and ShowDialog returns OK to the command.
        this.DialogResult = DialogResult.OK;
        this.Close();
      }
      catch (Exception ex)
      {
        // Every failure is reported as a notification, choosing the text by the "bad template"
        // message; the table is dropped and the dialog closes with Cancel.
        McNotificator.CreateMessage(ex.Message == "bad template" ? Resources.ErrorReportCreated1 : Resources.ErrorReportCreated2, NotificationEnumMgd.Error);
        this._generalTable = null;
        this.DialogResult = DialogResult.Cancel;
        this.Close();
      }
    }

    private void HelpToolButton_Click(object sender, EventArgs e)
    {
      // Opens help for this dialog, also reached through WM_HELP in WndProc.
      McContext.CallHelp("MCS_HELP_SPDS_TABLE_ROOMS_DLG", this.Handle);
    }

    private void OptionsToolButton_Click(object sender, EventArgs e)
    {
      // Opens the application options on a fixed page id, owned by this form.
      McParamManager.CallOptions("17000", this);
    }

    private void SpecifyRoomsToolButton_Click(object sender, EventArgs e)
    {
      // The form is hidden while the user picks rooms in the drawing.
      Pelvira.WinForms.Helpers.HideForm(this);

      var objectIds = McObjectManager.SelectObjects(
          Pelvira.Architecture.RoomsExplicationResources.SelectRooms_Prompt,
          false,
          McRoom.TypeID);

      // A cancelled pick keeps the current rooms. A new pick rebuilds the checklist with every
      // item checked again, discarding earlier unchecks.
      if (objectIds != null)
        this.SetObjects(objectIds);

      Pelvira.WinForms.Helpers.ShowForm(this);
    }

    private void OnClosed(object sender, FormClosedEventArgs e)
    {
      // The flag is saved as 1 or 0, the int form the constructor accepts.
      var memory = new McRegStorage("RoomReg");

      memory["SummarizeFinishes"] = this._summarizeCheckBox.Checked ? 1 : 0;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the same controls as McInitializeComponent but with the standard resource manager.
    /// The combo box items come from resources in index order, and that order must match the enum
    /// values cast from SelectedIndex.
    /// </summary>
    private void InitializeComponent()
    {
      System.Windows.Forms.GroupBox optionsGroupBox;
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoomsFinishingTableForm));
      this._byFloorsLabel = new System.Windows.Forms.Label();
      this._nameColumnContentComboBox = new System.Windows.Forms.ComboBox();
      this._nameColumnContentLabel = new System.Windows.Forms.Label();
      this._byFloorsComboBox = new System.Windows.Forms.ComboBox();
      this._byQuartersLabel = new System.Windows.Forms.Label();
      this._byRoomGroupsComboBox = new System.Windows.Forms.ComboBox();
      this._byRoomGroupsLabel = new System.Windows.Forms.Label();
      this._byQuartersComboBox = new System.Windows.Forms.ComboBox();
      this._summarizeCheckBox = new System.Windows.Forms.CheckBox();
      this._additionalFinishingElementsLabel = new System.Windows.Forms.Label();
      this._additionalFinishingElementsComboBox = new System.Windows.Forms.ComboBox();
      this._finishingElementsListBox = new System.Windows.Forms.CheckedListBox();
      this._okButton = new System.Windows.Forms.Button();
      this._cancelButton = new System.Windows.Forms.Button();
      this._toolStrip = new System.Windows.Forms.ToolStrip();
      this._helpToolButton = new System.Windows.Forms.ToolStripButton();
      this._optionsToolButton = new System.Windows.Forms.ToolStripButton();
      this._specifyRoomsToolButton = new System.Windows.Forms.ToolStripButton();
      optionsGroupBox = new System.Windows.Forms.GroupBox();
      System.Windows.Forms.TableLayoutPanel tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
      System.Windows.Forms.GroupBox finishingElementsGroupBox = new System.Windows.Forms.GroupBox();
      System.Windows.Forms.SplitContainer splitContainer = new System.Windows.Forms.SplitContainer();
      System.Windows.Forms.TableLayoutPanel tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      System.Windows.Forms.ToolStripSeparator toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
      optionsGroupBox.SuspendLayout();
      tableLayoutPanel2.SuspendLayout();
      finishingElementsGroupBox.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(splitContainer)).BeginInit();
      splitContainer.Panel1.SuspendLayout();
      splitContainer.Panel2.SuspendLayout();
      splitContainer.SuspendLayout();
      tableLayoutPanel1.SuspendLayout();
      this._toolStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // optionsGroupBox
      // 
      resources.ApplyResources(optionsGroupBox, "optionsGroupBox");
      optionsGroupBox.Controls.Add(tableLayoutPanel2);
      optionsGroupBox.Name = "optionsGroupBox";
      optionsGroupBox.TabStop = false;
      // 
      // tableLayoutPanel2
      // 
      resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
      tableLayoutPanel2.Controls.Add(this._byFloorsLabel, 0, 1);
      tableLayoutPanel2.Controls.Add(this._nameColumnContentComboBox, 0, 8);
      tableLayoutPanel2.Controls.Add(this._nameColumnContentLabel, 0, 7);
      tableLayoutPanel2.Controls.Add(this._byFloorsComboBox, 0, 2);
      tableLayoutPanel2.Controls.Add(this._byQuartersLabel, 0, 3);
      tableLayoutPanel2.Controls.Add(this._byRoomGroupsComboBox, 0, 6);
      tableLayoutPanel2.Controls.Add(this._byRoomGroupsLabel, 0, 5);
      tableLayoutPanel2.Controls.Add(this._byQuartersComboBox, 0, 4);
      tableLayoutPanel2.Controls.Add(this._summarizeCheckBox, 0, 0);
      tableLayoutPanel2.Controls.Add(this._additionalFinishingElementsLabel, 0, 9);
      tableLayoutPanel2.Controls.Add(this._additionalFinishingElementsComboBox, 0, 10);
      tableLayoutPanel2.Name = "tableLayoutPanel2";
      // 
      // _byFloorsLabel
      // 
      resources.ApplyResources(this._byFloorsLabel, "_byFloorsLabel");
      this._byFloorsLabel.Name = "_byFloorsLabel";
      // 
      // _nameColumnContentComboBox
      // 
      this._nameColumnContentComboBox.BackColor = System.Drawing.SystemColors.Window;
      resources.ApplyResources(this._nameColumnContentComboBox, "_nameColumnContentComboBox");
      this._nameColumnContentComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._nameColumnContentComboBox.FormattingEnabled = true;
      this._nameColumnContentComboBox.Items.AddRange(new object[] {
            resources.GetString("_nameColumnContentComboBox.Items"),
            resources.GetString("_nameColumnContentComboBox.Items1"),
            resources.GetString("_nameColumnContentComboBox.Items2"),
            resources.GetString("_nameColumnContentComboBox.Items3")});
      this._nameColumnContentComboBox.Name = "_nameColumnContentComboBox";
      this._nameColumnContentComboBox.SelectedIndexChanged += new System.EventHandler(this.NameColumnContentComboBox_SelectedIndexChanged);
      // 
      // _nameColumnContentLabel
      // 
      resources.ApplyResources(this._nameColumnContentLabel, "_nameColumnContentLabel");
      this._nameColumnContentLabel.Name = "_nameColumnContentLabel";
      // 
      // _byFloorsComboBox
      // 
      this._byFloorsComboBox.BackColor = System.Drawing.SystemColors.Window;
      resources.ApplyResources(this._byFloorsComboBox, "_byFloorsComboBox");
      this._byFloorsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._byFloorsComboBox.FormattingEnabled = true;
      this._byFloorsComboBox.Items.AddRange(new object[] {
            resources.GetString("_byFloorsComboBox.Items"),
            resources.GetString("_byFloorsComboBox.Items1"),
            resources.GetString("_byFloorsComboBox.Items2")});
      this._byFloorsComboBox.Name = "_byFloorsComboBox";
      this._byFloorsComboBox.SelectedIndexChanged += new System.EventHandler(this.ByStoreysComboBox_SelectedIndexChanged);
      // 
      // _byQuartersLabel
      // 
      resources.ApplyResources(this._byQuartersLabel, "_byQuartersLabel");
      this._byQuartersLabel.Name = "_byQuartersLabel";
      // 
      // _byRoomGroupsComboBox
      // 
      this._byRoomGroupsComboBox.BackColor = System.Drawing.SystemColors.Window;
      resources.ApplyResources(this._byRoomGroupsComboBox, "_byRoomGroupsComboBox");
      this._byRoomGroupsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._byRoomGroupsComboBox.FormattingEnabled = true;
      this._byRoomGroupsComboBox.Items.AddRange(new object[] {
            resources.GetString("_byRoomGroupsComboBox.Items"),
            resources.GetString("_byRoomGroupsComboBox.Items1"),
            resources.GetString("_byRoomGroupsComboBox.Items2")});
      this._byRoomGroupsComboBox.Name = "_byRoomGroupsComboBox";
      this._byRoomGroupsComboBox.SelectedIndexChanged += new System.EventHandler(this.ByRoomGroupsComboBox_SelectedIndexChanged);
      // 
      // _byRoomGroupsLabel
      // 
      resources.ApplyResources(this._byRoomGroupsLabel, "_byRoomGroupsLabel");
      this._byRoomGroupsLabel.Name = "_byRoomGroupsLabel";
      // 
      // _byQuartersComboBox
      // 
      this._byQuartersComboBox.BackColor = System.Drawing.SystemColors.Window;
      resources.ApplyResources(this._byQuartersComboBox, "_byQuartersComboBox");
      this._byQuartersComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._byQuartersComboBox.FormattingEnabled = true;
      this._byQuartersComboBox.Items.AddRange(new object[] {
            resources.GetString("_byQuartersComboBox.Items"),
            resources.GetString("_byQuartersComboBox.Items1")});
      this._byQuartersComboBox.Name = "_byQuartersComboBox";
      this._byQuartersComboBox.SelectedIndexChanged += new System.EventHandler(this.ByQuartersComboBox_SelectedIndexChanged);
      // 
      // _summarizeCheckBox
      // 
      resources.ApplyResources(this._summarizeCheckBox, "_summarizeCheckBox");
      this._summarizeCheckBox.Checked = true;
      this._summarizeCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
      this._summarizeCheckBox.Name = "_summarizeCheckBox";
      this._summarizeCheckBox.UseVisualStyleBackColor = true;
      // 
      // _additionalFinishingElementsLabel
      // 
      resources.ApplyResources(this._additionalFinishingElementsLabel, "_additionalFinishingElementsLabel");
      this._additionalFinishingElementsLabel.Name = "_additionalFinishingElementsLabel";
      // 
      // _additionalFinishingElementsComboBox
      // 
      this._additionalFinishingElementsComboBox.BackColor = System.Drawing.SystemColors.Window;
      resources.ApplyResources(this._additionalFinishingElementsComboBox, "_additionalFinishingElementsComboBox");
      this._additionalFinishingElementsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._additionalFinishingElementsComboBox.FormattingEnabled = true;
      this._additionalFinishingElementsComboBox.Items.AddRange(new object[] {
            resources.GetString("_additionalFinishingElementsComboBox.Items"),
            resources.GetString("_additionalFinishingElementsComboBox.Items1")});
      this._additionalFinishingElementsComboBox.Name = "_additionalFinishingElementsComboBox";
      this._additionalFinishingElementsComboBox.SelectedIndexChanged += new System.EventHandler(this.AdditionalFinishingElementsComboBox_SelectedIndexChanged);
      // 
      // finishingElementsGroupBox
      // 
      finishingElementsGroupBox.Controls.Add(this._finishingElementsListBox);
      resources.ApplyResources(finishingElementsGroupBox, "finishingElementsGroupBox");
      finishingElementsGroupBox.Name = "finishingElementsGroupBox";
      finishingElementsGroupBox.TabStop = false;
      // 
      // _finishingElementsListBox
      // 
      this._finishingElementsListBox.CheckOnClick = true;
      resources.ApplyResources(this._finishingElementsListBox, "_finishingElementsListBox");
      this._finishingElementsListBox.FormattingEnabled = true;
      this._finishingElementsListBox.Name = "_finishingElementsListBox";
      // 
      // splitContainer
      // 
      tableLayoutPanel1.SetColumnSpan(splitContainer, 3);
      resources.ApplyResources(splitContainer, "splitContainer");
      splitContainer.Name = "splitContainer";
      splitContainer.Panel1.Controls.Add(optionsGroupBox);
      splitContainer.Panel2.Controls.Add(finishingElementsGroupBox);
      // 
      // tableLayoutPanel1
      // 
      resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
      tableLayoutPanel1.Controls.Add(splitContainer, 0, 0);
      tableLayoutPanel1.Controls.Add(this._okButton, 1, 1);
      tableLayoutPanel1.Controls.Add(this._cancelButton, 2, 1);
      tableLayoutPanel1.Controls.Add(this._toolStrip, 0, 1);
      tableLayoutPanel1.Name = "tableLayoutPanel1";
      // 
      // _okButton
      // 
      resources.ApplyResources(this._okButton, "_okButton");
      this._okButton.Name = "_okButton";
      this._okButton.UseVisualStyleBackColor = true;
      this._okButton.Click += new System.EventHandler(this.OkButton_Click);
      // 
      // _cancelButton
      // 
      resources.ApplyResources(this._cancelButton, "_cancelButton");
      this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this._cancelButton.Name = "_cancelButton";
      this._cancelButton.UseVisualStyleBackColor = true;
      // 
      // _toolStrip
      // 
      this._toolStrip.BackColor = System.Drawing.SystemColors.Control;
      resources.ApplyResources(this._toolStrip, "_toolStrip");
      this._toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this._toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._helpToolButton,
            this._optionsToolButton,
            toolStripSeparator,
            this._specifyRoomsToolButton});
      this._toolStrip.Name = "_toolStrip";
      this._toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
      // 
      // _helpToolButton
      // 
      this._helpToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this._helpToolButton, "_helpToolButton");
      this._helpToolButton.Name = "_helpToolButton";
      this._helpToolButton.Click += new System.EventHandler(this.HelpToolButton_Click);
      // 
      // _optionsToolButton
      // 
      this._optionsToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this._optionsToolButton, "_optionsToolButton");
      this._optionsToolButton.Name = "_optionsToolButton";
      this._optionsToolButton.Click += new System.EventHandler(this.OptionsToolButton_Click);
      // 
      // toolStripSeparator
      // 
      toolStripSeparator.Name = "toolStripSeparator";
      resources.ApplyResources(toolStripSeparator, "toolStripSeparator");
      // 
      // _specifyRoomsToolButton
      // 
      this._specifyRoomsToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this._specifyRoomsToolButton, "_specifyRoomsToolButton");
      this._specifyRoomsToolButton.Name = "_specifyRoomsToolButton";
      this._specifyRoomsToolButton.Click += new System.EventHandler(this.SpecifyRoomsToolButton_Click);
      // 
      // RoomsFinishingTableForm
      // 
      this.AcceptButton = this._okButton;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.CancelButton = this._cancelButton;
      this.Controls.Add(tableLayoutPanel1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "RoomsFinishingTableForm";
      this.ShowInTaskbar = false;
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnClosed);
      optionsGroupBox.ResumeLayout(false);
      optionsGroupBox.PerformLayout();
      tableLayoutPanel2.ResumeLayout(false);
      tableLayoutPanel2.PerformLayout();
      finishingElementsGroupBox.ResumeLayout(false);
      splitContainer.Panel1.ResumeLayout(false);
      splitContainer.Panel1.PerformLayout();
      splitContainer.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(splitContainer)).EndInit();
      splitContainer.ResumeLayout(false);
      tableLayoutPanel1.ResumeLayout(false);
      tableLayoutPanel1.PerformLayout();
      this._toolStrip.ResumeLayout(false);
      this._toolStrip.PerformLayout();
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Called by the constructor. Builds the dialog's controls and layout with McCompResMan, so
    /// texts and item lists resolve in McContext's culture and fall back to the default lookup when
    /// that fails.
    /// </summary>
    private void McInitializeComponent()
    {
      System.Windows.Forms.GroupBox optionsGroupBox;
      McCompResMan resources = new McCompResMan(typeof(RoomsFinishingTableForm));
      this._byFloorsLabel = new System.Windows.Forms.Label();
      this._nameColumnContentComboBox = new System.Windows.Forms.ComboBox();
      this._nameColumnContentLabel = new System.Windows.Forms.Label();
      this._byFloorsComboBox = new System.Windows.Forms.ComboBox();
      this._byQuartersLabel = new System.Windows.Forms.Label();
      this._byRoomGroupsComboBox = new System.Windows.Forms.ComboBox();
      this._byRoomGroupsLabel = new System.Windows.Forms.Label();
      this._byQuartersComboBox = new System.Windows.Forms.ComboBox();
      this._summarizeCheckBox = new System.Windows.Forms.CheckBox();
      this._additionalFinishingElementsLabel = new System.Windows.Forms.Label();
      this._additionalFinishingElementsComboBox = new System.Windows.Forms.ComboBox();
      this._finishingElementsListBox = new System.Windows.Forms.CheckedListBox();
      this._okButton = new System.Windows.Forms.Button();
      this._cancelButton = new System.Windows.Forms.Button();
      this._toolStrip = new System.Windows.Forms.ToolStrip();
      this._helpToolButton = new System.Windows.Forms.ToolStripButton();
      this._optionsToolButton = new System.Windows.Forms.ToolStripButton();
      this._specifyRoomsToolButton = new System.Windows.Forms.ToolStripButton();
      optionsGroupBox = new System.Windows.Forms.GroupBox();
      System.Windows.Forms.TableLayoutPanel tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
      System.Windows.Forms.GroupBox finishingElementsGroupBox = new System.Windows.Forms.GroupBox();
      System.Windows.Forms.SplitContainer splitContainer = new System.Windows.Forms.SplitContainer();
      System.Windows.Forms.TableLayoutPanel tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      System.Windows.Forms.ToolStripSeparator toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
      optionsGroupBox.SuspendLayout();
      tableLayoutPanel2.SuspendLayout();
      finishingElementsGroupBox.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(splitContainer)).BeginInit();
      splitContainer.Panel1.SuspendLayout();
      splitContainer.Panel2.SuspendLayout();
      splitContainer.SuspendLayout();
      tableLayoutPanel1.SuspendLayout();
      this._toolStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // optionsGroupBox
      // 
      resources.ApplyResources(optionsGroupBox, "optionsGroupBox");
      optionsGroupBox.Controls.Add(tableLayoutPanel2);
      optionsGroupBox.Name = "optionsGroupBox";
      optionsGroupBox.TabStop = false;
      // 
      // tableLayoutPanel2
      // 
      resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
      tableLayoutPanel2.Controls.Add(this._byFloorsLabel, 0, 1);
      tableLayoutPanel2.Controls.Add(this._nameColumnContentComboBox, 0, 8);
      tableLayoutPanel2.Controls.Add(this._nameColumnContentLabel, 0, 7);
      tableLayoutPanel2.Controls.Add(this._byFloorsComboBox, 0, 2);
      tableLayoutPanel2.Controls.Add(this._byQuartersLabel, 0, 3);
      tableLayoutPanel2.Controls.Add(this._byRoomGroupsComboBox, 0, 6);
      tableLayoutPanel2.Controls.Add(this._byRoomGroupsLabel, 0, 5);
      tableLayoutPanel2.Controls.Add(this._byQuartersComboBox, 0, 4);
      tableLayoutPanel2.Controls.Add(this._summarizeCheckBox, 0, 0);
      tableLayoutPanel2.Controls.Add(this._additionalFinishingElementsLabel, 0, 9);
      tableLayoutPanel2.Controls.Add(this._additionalFinishingElementsComboBox, 0, 10);
      tableLayoutPanel2.Name = "tableLayoutPanel2";
      // 
      // _byFloorsLabel
      // 
      resources.ApplyResources(this._byFloorsLabel, "_byFloorsLabel");
      this._byFloorsLabel.Name = "_byFloorsLabel";
      // 
      // _nameColumnContentComboBox
      // 
      this._nameColumnContentComboBox.BackColor = System.Drawing.SystemColors.Window;
      resources.ApplyResources(this._nameColumnContentComboBox, "_nameColumnContentComboBox");
      this._nameColumnContentComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._nameColumnContentComboBox.FormattingEnabled = true;
      this._nameColumnContentComboBox.Items.AddRange(new object[] {
            resources.GetString("_nameColumnContentComboBox.Items"),
            resources.GetString("_nameColumnContentComboBox.Items1"),
            resources.GetString("_nameColumnContentComboBox.Items2"),
            resources.GetString("_nameColumnContentComboBox.Items3")});
      this._nameColumnContentComboBox.Name = "_nameColumnContentComboBox";
      this._nameColumnContentComboBox.SelectedIndexChanged += new System.EventHandler(this.NameColumnContentComboBox_SelectedIndexChanged);
      // 
      // _nameColumnContentLabel
      // 
      resources.ApplyResources(this._nameColumnContentLabel, "_nameColumnContentLabel");
      this._nameColumnContentLabel.Name = "_nameColumnContentLabel";
      // 
      // _byFloorsComboBox
      // 
      this._byFloorsComboBox.BackColor = System.Drawing.SystemColors.Window;
      resources.ApplyResources(this._byFloorsComboBox, "_byFloorsComboBox");
      this._byFloorsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._byFloorsComboBox.FormattingEnabled = true;
      this._byFloorsComboBox.Items.AddRange(new object[] {
            resources.GetString("_byFloorsComboBox.Items"),
            resources.GetString("_byFloorsComboBox.Items1"),
            resources.GetString("_byFloorsComboBox.Items2")});
      this._byFloorsComboBox.Name = "_byFloorsComboBox";
      this._byFloorsComboBox.SelectedIndexChanged += new System.EventHandler(this.ByStoreysComboBox_SelectedIndexChanged);
      // 
      // _byQuartersLabel
      // 
      resources.ApplyResources(this._byQuartersLabel, "_byQuartersLabel");
      this._byQuartersLabel.Name = "_byQuartersLabel";
      // 
      // _byRoomGroupsComboBox
      // 
      this._byRoomGroupsComboBox.BackColor = System.Drawing.SystemColors.Window;
      resources.ApplyResources(this._byRoomGroupsComboBox, "_byRoomGroupsComboBox");
      this._byRoomGroupsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._byRoomGroupsComboBox.FormattingEnabled = true;
      this._byRoomGroupsComboBox.Items.AddRange(new object[] {
            resources.GetString("_byRoomGroupsComboBox.Items"),
            resources.GetString("_byRoomGroupsComboBox.Items1"),
            resources.GetString("_byRoomGroupsComboBox.Items2")});
      this._byRoomGroupsComboBox.Name = "_byRoomGroupsComboBox";
      this._byRoomGroupsComboBox.SelectedIndexChanged += new System.EventHandler(this.ByRoomGroupsComboBox_SelectedIndexChanged);
      // 
      // _byRoomGroupsLabel
      // 
      resources.ApplyResources(this._byRoomGroupsLabel, "_byRoomGroupsLabel");
      this._byRoomGroupsLabel.Name = "_byRoomGroupsLabel";
      // 
      // _byQuartersComboBox
      // 
      this._byQuartersComboBox.BackColor = System.Drawing.SystemColors.Window;
      resources.ApplyResources(this._byQuartersComboBox, "_byQuartersComboBox");
      this._byQuartersComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._byQuartersComboBox.FormattingEnabled = true;
      this._byQuartersComboBox.Items.AddRange(new object[] {
            resources.GetString("_byQuartersComboBox.Items"),
            resources.GetString("_byQuartersComboBox.Items1")});
      this._byQuartersComboBox.Name = "_byQuartersComboBox";
      this._byQuartersComboBox.SelectedIndexChanged += new System.EventHandler(this.ByQuartersComboBox_SelectedIndexChanged);
      // 
      // _summarizeCheckBox
      // 
      resources.ApplyResources(this._summarizeCheckBox, "_summarizeCheckBox");
      this._summarizeCheckBox.Checked = true;
      this._summarizeCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
      this._summarizeCheckBox.Name = "_summarizeCheckBox";
      this._summarizeCheckBox.UseVisualStyleBackColor = true;
      // 
      // _additionalFinishingElementsLabel
      // 
      resources.ApplyResources(this._additionalFinishingElementsLabel, "_additionalFinishingElementsLabel");
      this._additionalFinishingElementsLabel.Name = "_additionalFinishingElementsLabel";
      // 
      // _additionalFinishingElementsComboBox
      // 
      this._additionalFinishingElementsComboBox.BackColor = System.Drawing.SystemColors.Window;
      resources.ApplyResources(this._additionalFinishingElementsComboBox, "_additionalFinishingElementsComboBox");
      this._additionalFinishingElementsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._additionalFinishingElementsComboBox.FormattingEnabled = true;
      this._additionalFinishingElementsComboBox.Items.AddRange(new object[] {
            resources.GetString("_additionalFinishingElementsComboBox.Items"),
            resources.GetString("_additionalFinishingElementsComboBox.Items1")});
      this._additionalFinishingElementsComboBox.Name = "_additionalFinishingElementsComboBox";
      this._additionalFinishingElementsComboBox.SelectedIndexChanged += new System.EventHandler(this.AdditionalFinishingElementsComboBox_SelectedIndexChanged);
      // 
      // finishingElementsGroupBox
      // 
      finishingElementsGroupBox.Controls.Add(this._finishingElementsListBox);
      resources.ApplyResources(finishingElementsGroupBox, "finishingElementsGroupBox");
      finishingElementsGroupBox.Name = "finishingElementsGroupBox";
      finishingElementsGroupBox.TabStop = false;
      // 
      // _finishingElementsListBox
      // 
      this._finishingElementsListBox.CheckOnClick = true;
      resources.ApplyResources(this._finishingElementsListBox, "_finishingElementsListBox");
      this._finishingElementsListBox.FormattingEnabled = true;
      this._finishingElementsListBox.Name = "_finishingElementsListBox";
      // 
      // splitContainer
      // 
      tableLayoutPanel1.SetColumnSpan(splitContainer, 3);
      resources.ApplyResources(splitContainer, "splitContainer");
      splitContainer.Name = "splitContainer";
      splitContainer.Panel1.Controls.Add(optionsGroupBox);
      splitContainer.Panel2.Controls.Add(finishingElementsGroupBox);
      // 
      // tableLayoutPanel1
      // 
      resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
      tableLayoutPanel1.Controls.Add(splitContainer, 0, 0);
      tableLayoutPanel1.Controls.Add(this._okButton, 1, 1);
      tableLayoutPanel1.Controls.Add(this._cancelButton, 2, 1);
      tableLayoutPanel1.Controls.Add(this._toolStrip, 0, 1);
      tableLayoutPanel1.Name = "tableLayoutPanel1";
      // 
      // _okButton
      // 
      resources.ApplyResources(this._okButton, "_okButton");
      this._okButton.Name = "_okButton";
      this._okButton.UseVisualStyleBackColor = true;
      this._okButton.Click += new System.EventHandler(this.OkButton_Click);
      // 
      // _cancelButton
      // 
      resources.ApplyResources(this._cancelButton, "_cancelButton");
      this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this._cancelButton.Name = "_cancelButton";
      this._cancelButton.UseVisualStyleBackColor = true;
      // 
      // _toolStrip
      // 
      this._toolStrip.BackColor = System.Drawing.SystemColors.Control;
      resources.ApplyResources(this._toolStrip, "_toolStrip");
      this._toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this._toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._helpToolButton,
            this._optionsToolButton,
            toolStripSeparator,
            this._specifyRoomsToolButton});
      this._toolStrip.Name = "_toolStrip";
      this._toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
      // 
      // _helpToolButton
      // 
      this._helpToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this._helpToolButton, "_helpToolButton");
      this._helpToolButton.Name = "_helpToolButton";
      this._helpToolButton.Click += new System.EventHandler(this.HelpToolButton_Click);
      // 
      // _optionsToolButton
      // 
      this._optionsToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this._optionsToolButton, "_optionsToolButton");
      this._optionsToolButton.Name = "_optionsToolButton";
      this._optionsToolButton.Click += new System.EventHandler(this.OptionsToolButton_Click);
      // 
      // toolStripSeparator
      // 
      toolStripSeparator.Name = "toolStripSeparator";
      resources.ApplyResources(toolStripSeparator, "toolStripSeparator");
      // 
      // _specifyRoomsToolButton
      // 
      this._specifyRoomsToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this._specifyRoomsToolButton, "_specifyRoomsToolButton");
      this._specifyRoomsToolButton.Name = "_specifyRoomsToolButton";
      this._specifyRoomsToolButton.Click += new System.EventHandler(this.SpecifyRoomsToolButton_Click);
      // 
      // RoomsFinishingTableForm
      // 
      this.AcceptButton = this._okButton;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.CancelButton = this._cancelButton;
      this.Controls.Add(tableLayoutPanel1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "RoomsFinishingTableForm";
      this.ShowInTaskbar = false;
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnClosed);
      optionsGroupBox.ResumeLayout(false);
      optionsGroupBox.PerformLayout();
      tableLayoutPanel2.ResumeLayout(false);
      tableLayoutPanel2.PerformLayout();
      finishingElementsGroupBox.ResumeLayout(false);
      splitContainer.Panel1.ResumeLayout(false);
      splitContainer.Panel1.PerformLayout();
      splitContainer.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(splitContainer)).EndInit();
      splitContainer.ResumeLayout(false);
      tableLayoutPanel1.ResumeLayout(false);
      tableLayoutPanel1.PerformLayout();
      this._toolStrip.ResumeLayout(false);
      this._toolStrip.PerformLayout();
      this.ResumeLayout(false);
    }

    /// <summary>
    /// For code generator only
    /// </summary>
    private class McCompResMan : ComponentResourceManager
    {
      /// <summary>
      /// Culture asked from McContext on every lookup, so each resource call uses the current
      /// application culture.
      /// </summary>
      private CultureInfo Culture
      { get { return McContext.GetCulture(); } }

      public McCompResMan(System.Type t) : base(t) { }

      public override object GetObject(string name)
      {
        // Any exception in the culture lookup falls back to the plain lookup.
        try { return base.GetObject(name, this.Culture); }
        catch { }

        return base.GetObject(name);
      }

      /// <summary>
      /// Same fallback as GetObject, applied to resource streams.
      /// </summary>
      public UnmanagedMemoryStream GetStream(string name)
      {
        try { return base.GetStream(name, this.Culture); }
        catch { }

        return base.GetStream(name);
      }

      public override string GetString(string name)
      {
        try { return base.GetString(name, this.Culture); }
        catch { }

        return base.GetString(name);
      }

      /// <summary>
      /// The culture argument is ignored: McContext's culture is tried first, then the invariant
      /// culture, and if both fail the control keeps its values.
      /// </summary>
      public override void ApplyResources(object value, string objectName, CultureInfo culture)
      {
        try { base.ApplyResources(value, objectName, this.Culture); }
        catch
        {
          try { base.ApplyResources(value, objectName, CultureInfo.InvariantCulture); }
          catch { }
        }
      }
    }
  }
}
