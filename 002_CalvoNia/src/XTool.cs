/*
 * Keeps an XML attribute library file in the user data folder in step with a binary document
 * stored in a data-service database. It also builds a default version of that file and turns its
 * contents into library node trees, record sets and dynamic properties. Initialisation first tries
 * to copy the database document over the local file; if that fails, it creates the file when
 * needed and uploads it as a new database element. DatabaseWriteLibrary later pushes the local
 * file back under a check-out. Parsing turns group, table and prop elements into registered
 * library nodes, and MakeDynProperty converts a prop element's string attributes into typed
 * values, lists, limits and units.
 */
using CalvoNia.Properties;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DataServices;
using Pelvira.Units;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;

namespace CalvoNia
{
  /// <summary>Класс вспомогательных функций</summary>
  public class XTool
  {
    /// <summary>
    /// Major and minor parts of the library format version, 1.1; CreateDefaultLibraryXml writes the
    /// same pair into the root version attribute as literal numbers.
    /// </summary>
    private const int m_nxLibraryMajorVer = 1;
    private const int m_nxLibraryMinorVer = 1;

    /// <summary>Получить строку на языке интерфейса</summary>
    /// <param name="key">Ключ в таблице ресурсов</param>
    /// <returns>Строка на языке интерфейса</returns>
    public static string LocalizedKey(string key)
    {
      // Maps a fixed set of control-type and data-type keys to resource strings by exact,
      // case-sensitive comparison. Any other key comes back unchanged and becomes the display text
      // itself: "int" stays "int", and "editbox" is not matched.
      string str = key;
      if ("EditBox" == key)
        str = Resources.IDS_EDITBOX;
      else if ("EditBoxes" == key)
        str = Resources.IDS_EDITBOXES;
      else if ("CheckBox" == key)
        str = Resources.IDS_CHECKBOX;
      else if ("CheckBoxes" == key)
        str = Resources.IDS_CHECKBOXES;
      else if ("ComboBox" == key)
        str = Resources.IDS_COMBOBOX;
      else if ("ComboBoxes" == key)
        str = Resources.IDS_COMBOBOXES;
      else if ("value" == key)
        str = Resources.IDS_VALUE;
      else if ("layer" == key)
        str = Resources.IDS_LAYER;
      else if ("color" == key)
        str = Resources.IDS_COLOR;
      else if ("lineweight" == key)
        str = Resources.IDS_LINEWEIGHT;
      else if ("linetype" == key)
        str = Resources.IDS_LINETYPE;
      return str;
    }

    /// <summary>Получить путь к файлу библиотки</summary>
    public static string GetDefaultLibraryPath() => Path.Combine(McContext.GetDataPath(McContext.DataPathType.DATA_USER), "CalvoNia.xml");

    /// <summary>Получить источник данных библиотеки</summary>
    /// <param name="connection">Источник данных [out]</param>
    /// <param name="elemLib">Элемент базы данных библиотеки атрибутов [out]</param>
    /// <param name="docLib">Документ библиотеки атрибутов [out]</param>
    /// <returns>Признак успешного выполнения</returns>
    public static bool DatabaseGetLibrarySource(
      out Connection connection,
      out Element elemLib,
      out Pelvira.DataServices.Document docLib)
    {
      // Both outputs are cleared first, so every false return leaves elemLib and docLib null,
      // while connection always holds a new object.
      elemLib = null;
      docLib = null;
      connection = new Connection();
      if (connection == null)
        return false;
      // Templates are tried in this order, and the first one whose root holds a matching element
      // and document wins; later templates are not examined.
      foreach (int templateID in new int[3]
      {
        820,
        821,
        822
      })
      {
        string template4DbFolder = McDynPropObject2.GetDbFolder4Template(templateID);
        // The root key is the folder path with its last backslash segment cut off: for example
        // A\B\C gives A\B. A path with no backslash is skipped.
        int length = template4DbFolder.LastIndexOf('\\');
        if (-1 != length)
        {
          string key = template4DbFolder.Remove(length, template4DbFolder.Length - length);
          Folder root = connection.GetRoot(key);
          if (root != null && root.IsValid())
          {
            // An empty filter is passed, so every element under the root is listed and the match
            // is made by name in the loop below.
            ElementFilter filter = new ElementFilter();
            ICollection<Element> elements = root.GetElements(filter);
            if (elements != null && elements.Count != 0)
            {
              // The name depends on the interface language, so the element is looked up under a
              // different name when the language changes.
              string librarySourceName = XTool.GetDatabaseLibrarySourceName();
              foreach (Element element in (IEnumerable<Element>) elements)
              {
                // Only an element whose name equals the source name exactly is considered; the
                // others are skipped.
                if (!(element.Name != librarySourceName))
                {
                  // Only the element's binary documents are examined. The one with system name
                  // "Library" is the payload, the same pair that DatabaseCreateLibrarySource
                  // creates.
                  ICollection<Pelvira.DataServices.Document> documents = element.GetDocuments(Pelvira.DataServices.Document.DocType.Binary, 0);
                  if (documents != null && documents.Count != 0)
                  {
                    foreach (Pelvira.DataServices.Document document in (IEnumerable<Pelvira.DataServices.Document>) documents)
                    {
                      if (!(document.SysName != "Library"))
                      {
                        docLib = document;
                        elemLib = element;
                        return true;
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      // Reached when no template gives a root with a matching element and "Library" document.
      return false;
    }

    /// <summary>Получить имя элемента базы для библиотеки атрибутов</summary>
    /// <returns>Имя элемента базы данных</returns>
    public static string GetDatabaseLibrarySourceName() => McContext.LanguageID != LanguageID.ruRus ? "Attributes of engineering networks.xml" : Resources.IDS_INGENEER_NETWORKS_ATTRIBUTES;

    /// <summary>Создать источник данных библиотеки</summary>
    /// <param name="connection">Источник данных [out]</param>
    /// <param name="elemLib">Элемент базы данных библиотеки атрибутов [out]</param>
    /// <param name="docLib">Документ библиотеки атрибутов [out]</param>
    /// <returns>Признак успешного выполнения</returns>
    public static bool DatabaseCreateLibrarySource(
      out Connection connection,
      out Element elemLib,
      out Pelvira.DataServices.Document docLib)
    {
      // Same clearing as in the lookup, so a failed creation reports null element and document.
      elemLib = null;
      docLib = null;
      connection = new Connection();
      if (connection == null)
        return false;
      string librarySourceName = XTool.GetDatabaseLibrarySourceName();
      // Creation stops at the first template whose root is valid. If the element or document
      // cannot be created there, false is returned rather than trying the next template.
      foreach (int templateID in new int[3]
      {
        820,
        821,
        822
      })
      {
        string template4DbFolder = McDynPropObject2.GetDbFolder4Template(templateID);
        int length = template4DbFolder.LastIndexOf('\\');
        if (-1 != length)
        {
          string key = template4DbFolder.Remove(length, template4DbFolder.Length - length);
          Folder root = connection.GetRoot(key);
          if (root != null && root.IsValid())
          {
            // Short-circuit order matters: the document is created only when the element exists.
            // If element creation succeeds but document creation fails, false comes back with
            // elemLib set and docLib null.
            if ((elemLib = root.CreateElement(librarySourceName)) == null || (docLib = elemLib.CreateDocument("Library", Pelvira.DataServices.Document.DocType.Binary)) == null)
              return false;
            // The document's display name is the same language-dependent source name; Update
            // stores this before the caller adds data.
            docLib.LocalizedName = librarySourceName;
            docLib.Update();
            return true;
          }
        }
      }
      // Reached only when no template yields a valid root.
      return false;
    }

    /// <summary>Создать библиотеку</summary>
    /// <param name="libSyncData">Данные синхронизации библиотеки</param>
    /// <returns>Признак успешного выполнения</returns>
    public static bool DatabaseCreateLibrary(McLibrarySyncData libSyncData)
    {
      Connection connection;
      Element elemLib;
      Pelvira.DataServices.Document docLib;
      // A true result from DatabaseCreateLibrarySource means both the element and the document
      // were created, so docLib is usable below.
      if (!XTool.DatabaseCreateLibrarySource(out connection, out elemLib, out docLib) || connection == null || elemLib == null)
        return false;
      // If the local file exists, its whole contents become the document's binary data. Otherwise
      // the document is saved without data being set here.
      if (System.IO.File.Exists(XTool.GetDefaultLibraryPath()))
      {
        FileStream fileStream = new FileStream(XTool.GetDefaultLibraryPath(), FileMode.Open, FileAccess.Read);
        if (fileStream != null && fileStream.Length > 0L)
        {
          // The buffer is sized from the file length and filled by one Read call. The data is
          // assigned only when that call reports at least one byte read.
          byte[] buffer = new byte[fileStream.Length];
          fileStream.Seek(0L, SeekOrigin.Begin);
          if (fileStream.Read(buffer, 0, (int) fileStream.Length) > 0)
            docLib.BinaryData = buffer;
        }
        // The stream is closed whether or not anything was read.
        fileStream?.Close();
      }
      // The document is saved before its element, and check-in comes last.
      docLib.Update();
      elemLib.Update();
      // Guest users skip check-in, so the element is updated but not checked in.
      if (connection.GetUserRole() != Connection.UserRoleType.Guest)
        elemLib.CheckIn();
      // The sync record receives McParamManager string parameter 9 and the element's modification
      // time, read after Update and CheckIn.
      libSyncData.PathDb = McParamManager.GetStringParam(9);
      libSyncData.Time = elemLib.ModifiedTime;
      return true;
    }

    /// <summary>Считать данные в библиотеку из базы данных</summary>
    /// <param name="libSyncData">Данные синхронизации библиотеки</param>
    /// <returns>Признак успешного выполнения</returns>
    public static bool DatabaseReadLibrary(McLibrarySyncData libSyncData)
    {
      Connection connection;
      Element elemLib;
      Pelvira.DataServices.Document docLib;
      // A missing database library gives false here; InitLibraryXml takes that as its signal to
      // create one.
      if (!XTool.DatabaseGetLibrarySource(out connection, out elemLib, out docLib))
        return false;
      byte[] binaryData = docLib.BinaryData;
      // A null or empty payload also returns false and leaves the local file untouched.
      if (binaryData == null || binaryData.Length == 0)
        return false;
      string defaultLibraryPath = XTool.GetDefaultLibraryPath();
      FileStream fileStream = null;
      // An existing file is truncated first because the second open uses OpenOrCreate, which does
      // not shorten a file. Without this, a 60-byte payload over a 100-byte file would leave the
      // old bytes 60 to 99 in place.
      if (System.IO.File.Exists(defaultLibraryPath))
      {
        fileStream = new FileStream(defaultLibraryPath, FileMode.Truncate, FileAccess.ReadWrite);
        fileStream?.Close();
      }
      fileStream = new FileStream(defaultLibraryPath, FileMode.OpenOrCreate, FileAccess.Write);
      if (fileStream == null)
        return false;
      // The whole payload is written from the start and flushed before the stream is closed.
      fileStream.Seek(0L, SeekOrigin.Begin);
      fileStream.Write(binaryData, 0, binaryData.Length);
      fileStream.Flush();
      fileStream.Close();
      // On success the sync record gets the same parameter and modification time as after
      // creation.
      libSyncData.PathDb = McParamManager.GetStringParam(9);
      libSyncData.Time = elemLib.ModifiedTime;
      return true;
    }

    /// <summary>Записать данные из библиотеки в базу данных</summary>
    /// <returns>Признак успешного выполнения</returns>
    public static bool DatabaseWriteLibrary()
    {
      // There is nothing to upload without a local file, so the database is not touched.
      if (!System.IO.File.Exists(XTool.GetDefaultLibraryPath()))
        return false;
      Connection connection;
      Element elemLib;
      Pelvira.DataServices.Document docLib;
      // Needs an existing database library, an editable element and a successful check-out, tried
      // in that order. CheckOut is attempted only on an editable element, and any failure returns
      // false before the file is opened.
      if (!XTool.DatabaseGetLibrarySource(out connection, out elemLib, out docLib) || elemLib == null || !elemLib.IsEditable() || !elemLib.CheckOut())
        return false;
      // Reads the whole file into one buffer, as in DatabaseCreateLibrary.
      FileStream fileStream = new FileStream(XTool.GetDefaultLibraryPath(), FileMode.Open, FileAccess.Read);
      if (fileStream != null && fileStream.Length > 0L)
      {
        byte[] buffer = new byte[fileStream.Length];
        fileStream.Seek(0L, SeekOrigin.Begin);
        if (fileStream.Read(buffer, 0, (int) fileStream.Length) > 0)
          docLib.BinaryData = buffer;
      }
      fileStream?.Close();
      // When the file is empty, BinaryData is not reassigned, so Update saves whatever data the
      // document already held.
      docLib.Update();
      elemLib.Update();
      // As on creation, guests skip check-in. This method does not update any sync data.
      if (connection.GetUserRole() != Connection.UserRoleType.Guest)
        elemLib.CheckIn();
      return true;
    }

    /// <summary>Инициализировать библиотеку свойств из XML файла</summary>
    /// <param name="libSyncData">Данные синхронизации библиотеки</param>
    /// <returns>Библиотека свойств для не нулевое значение (в случае ошибки null)</returns>
    public McXPropLibrary InitLibraryXml(McLibrarySyncData libSyncData)
    {
      // The database copy takes priority and overwrites the local file when it can be read.
      // Otherwise a default file is written if none exists and uploaded as a new database library;
      // that upload's result is ignored, so loading goes on from the local file either way.
      string defaultLibraryPath = XTool.GetDefaultLibraryPath();
      if (!XTool.DatabaseReadLibrary(libSyncData))
      {
        if (!System.IO.File.Exists(defaultLibraryPath))
          this.CreateDefaultLibraryXml(defaultLibraryPath);
        XTool.DatabaseCreateLibrary(libSyncData);
      }
      // Rechecked because the default file may not have been written above. Creation is tried once
      // more before giving up with null.
      bool libraryFileExists = System.IO.File.Exists(defaultLibraryPath);
      if (!libraryFileExists)
        libraryFileExists = this.CreateDefaultLibraryXml(defaultLibraryPath);
      return libraryFileExists ? this.LoadLibraryXml(defaultLibraryPath) : null;
    }

    /// <summary>Инициализировать набор записей из XML файла</summary>
    public McXRecordSet InitSystemRecordsXml()
    {
      // Reads only the local file and never the database. A missing file is replaced by the
      // default, and only its SysRecords section is used.
      string defaultLibraryPath = XTool.GetDefaultLibraryPath();
      bool libraryFileExists = System.IO.File.Exists(defaultLibraryPath);
      if (!libraryFileExists)
        libraryFileExists = this.CreateDefaultLibraryXml(defaultLibraryPath);
      return libraryFileExists ? this.LoadSystemRecordsXml(defaultLibraryPath) : null;
    }

    /// <summary>Создать xml файл настроек по умолчанию</summary>
    /// <param name="sFilePath">Путь к файлу с настройками</param>
    /// <returns>Признак успешного создания файла, при</returns>
    protected bool CreateDefaultLibraryXml(string sFilePath)
    {
      // The whole document is built in memory and saved only at the end. An exception in any
      // earlier step returns false and leaves any existing file at sFilePath as it was.
      try
      {
        // Passed by reference to every AddCreateProperty call and incremented once per property.
        // The 15 properties below take it from 1 to 16, but because each call passes false for
        // auto-increment, it never appears in a name.
        int propCount = 1;
        XmlDocument xmlDocument = new XmlDocument();
        // The format arguments give the text <root version='1.1'></root>; the culture only affects
        // how the two integers are written.
        string str = "<?xml version='1.0' encoding='utf-8' standalone='yes'?>" + string.Format(McContext.GetCulture(), "<{0} version='{1}.{2}'></{3}>", "root", 1, 1, "root");
        xmlDocument.Load(new StringReader(str));
        XmlNode xmlNode = xmlDocument.SelectSingleNode("root");
        // Every section is preceded by a localised XML comment from resources, so the saved file's
        // comments follow the interface language at creation time.
        xmlNode.AppendChild(xmlDocument.CreateComment(Resources.IDS_CTRL_TYPES));
        XmlNode ctrlTypesNode = xmlDocument.CreateElement("CtrlTypes");
        // The control types are written as type elements carrying a name attribute, one per array
        // entry, in array order.
        string[] ctrlTypes = new string[4]
        {
          "EditBox",
          "CheckBox",
          "ComboBox",
          "SystemComboBox"
        };
        for (int index = 0; index < ctrlTypes.Length; ++index)
        {
          XmlNode typeNode = xmlDocument.CreateElement("type");
          XTool.AddCreateAttribute(typeNode, "name", ctrlTypes[index]);
          ctrlTypesNode.AppendChild(typeNode);
        }
        xmlNode.AppendChild(ctrlTypesNode);
        xmlNode.AppendChild(xmlDocument.CreateComment(Resources.IDS_DATA_TYPES));
        XmlNode dataTypesNode = xmlDocument.CreateElement("DataTypes");
        // The eight data type names are written the same way, in a separate DataTypes section.
        string[] dataTypes = new string[8]
        {
          "int",
          "real",
          "string",
          "bool",
          "layer",
          "color",
          "lineweight",
          "linetype"
        };
        for (int index = 0; index < dataTypes.Length; ++index)
        {
          XmlNode typeNode = xmlDocument.CreateElement("type");
          XTool.AddCreateAttribute(typeNode, "name", dataTypes[index]);
          dataTypesNode.AppendChild(typeNode);
        }
        xmlNode.AppendChild(dataTypesNode);
        xmlNode.AppendChild(xmlDocument.CreateComment(Resources.IDS_ATTRIBUTES));
        // Names the attributes that property elements may carry, split by the properties that use
        // them: common ones, min and max for numbers, measure attributes for reals, and list
        // attributes for combo boxes.
        XmlNode attributesNode = xmlDocument.CreateElement("Attributes");
        attributesNode.AppendChild(xmlDocument.CreateComment(Resources.IDS_COMMON_ATTRIBUTES));
        XmlNode commonAttrsNode = xmlDocument.CreateElement("CommonAttributes");
        string[] commonAttrs = new string[6]
        {
          "sysName",
          "userName",
          "ctrlType",
          "dataType",
          "value",
          "depend"
        };
        for (int index = 0; index < commonAttrs.Length; ++index)
        {
          XmlNode attrNode = xmlDocument.CreateElement("attr");
          XTool.AddCreateAttribute(attrNode, "name", commonAttrs[index]);
          commonAttrsNode.AppendChild(attrNode);
        }
        attributesNode.AppendChild(commonAttrsNode);
        attributesNode.AppendChild(xmlDocument.CreateComment(Resources.IDS_DIGIT_ATTRIBUTES));
        XmlNode digitAttrsNode = xmlDocument.CreateElement("DigitAttributes");
        string[] digitAttrs = new string[2]{ "min", "max" };
        for (int index = 0; index < digitAttrs.Length; ++index)
        {
          XmlNode attrNode = xmlDocument.CreateElement("attr");
          XTool.AddCreateAttribute(attrNode, "name", digitAttrs[index]);
          digitAttrsNode.AppendChild(attrNode);
        }
        attributesNode.AppendChild(digitAttrsNode);
        attributesNode.AppendChild(xmlDocument.CreateComment(Resources.IDS_REAL_ATTRIBUTES));
        XmlNode realAttrsNode = xmlDocument.CreateElement("RealAttributes");
        string[] realAttrs = new string[2]
        {
          "measureCategory",
          "measureUnit"
        };
        for (int index = 0; index < realAttrs.Length; ++index)
        {
          XmlNode attrNode = xmlDocument.CreateElement("attr");
          XTool.AddCreateAttribute(attrNode, "name", realAttrs[index]);
          realAttrsNode.AppendChild(attrNode);
        }
        attributesNode.AppendChild(realAttrsNode);
        attributesNode.AppendChild(xmlDocument.CreateComment(Resources.IDS_LIST_ATTRIBUTES));
        XmlNode listAttrsNode = xmlDocument.CreateElement("ListAttributes");
        string[] listAttrs = new string[2]
        {
          "fixed",
          "maxCount"
        };
        for (int index = 0; index < listAttrs.Length; ++index)
        {
          XmlNode attrNode = xmlDocument.CreateElement("attr");
          XTool.AddCreateAttribute(attrNode, "name", listAttrs[index]);
          listAttrsNode.AppendChild(attrNode);
        }
        attributesNode.AppendChild(listAttrsNode);
        xmlNode.AppendChild(attributesNode);
        xmlNode.AppendChild(xmlDocument.CreateComment(Resources.IDS_SYSTEM_RECORDS));
        // A single system record named ConnectType is added. LastChild is that record, so its five
        // fixed items become its ListItems, which LoadSystemRecordsXml later reads as a string
        // list.
        XmlNode sysRecordsNode = xmlDocument.CreateElement("SysRecords");
        XmlNode recordNode = xmlDocument.CreateElement("record");
        XTool.AddCreateAttribute(recordNode, "name", "ConnectType");
        sysRecordsNode.AppendChild(recordNode);
        XTool.AddCreateSubItems(sysRecordsNode.LastChild, new string[5]
        {
          "Электроснабжение",
          "Вентиляция",
          "Канализация",
          "Отопление",
          "Оборудование"
        });
        xmlNode.AppendChild(sysRecordsNode);
        // Sample list items. The first entry of each array is the default value of the matching
        // combo properties, and the string items are the localised "value" text with 1 and 2
        // appended.
        string[] intItems = new string[2]{ "0", "1" };
        string[] realItems = new string[2]{ "0.1", "0.2" };
        string[] stringItems = new string[2]
        {
          XTool.LocalizedKey("value") + "1",
          XTool.LocalizedKey("value") + "2"
        };
        xmlNode.AppendChild(xmlDocument.CreateComment(Resources.IDS_SYSTEM_PROPERTIES));
        // System properties fall into three groups: edit boxes, check boxes and combo boxes. Each
        // group's name attribute is the localised plural.
        XmlNode systemPropsNode = xmlDocument.CreateElement("SystemProperties");
        XmlNode editGroup = xmlDocument.CreateElement("group");
        XTool.AddCreateAttribute(editGroup, "name", XTool.LocalizedKey("EditBoxes"));
        // With auto-increment off, this gives sysName "EditBox_int" and userName made from the
        // localised EditBox text followed by " :int".
        XTool.AddCreateProperty(editGroup, "EditBox", "int", intItems[0], false, ref propCount);
        XTool.AddCreateProperty(editGroup, "EditBox", "real", realItems[0], false, ref propCount);
        // The string edit box defaults to the localised "value" text alone, without a number.
        XTool.AddCreateProperty(editGroup, "EditBox", "string", XTool.LocalizedKey("value"), false, ref propCount);
        systemPropsNode.AppendChild(editGroup);
        XmlNode checkGroup = xmlDocument.CreateElement("group");
        XTool.AddCreateAttribute(checkGroup, "name", XTool.LocalizedKey("CheckBoxes"));
        XTool.AddCreateProperty(checkGroup, "CheckBox", "bool", "true", false, ref propCount);
        systemPropsNode.AppendChild(checkGroup);
        XmlNode comboGroup = xmlDocument.CreateElement("group");
        XTool.AddCreateAttribute(comboGroup, "name", XTool.LocalizedKey("ComboBoxes"));
        // LastChild is the prop just added. Its sysName becomes "ComboBox_int_fixed" and its
        // userName the fixed-list resource plus " :int", while the fixed="true" attribute written
        // by AddCreateProperty stays in place; the same three steps follow for real and string.
        XTool.AddCreateProperty(comboGroup, "ComboBox", "int", intItems[0], false, ref propCount);
        XmlAttribute sysNameAttr = XTool.GetAttribute(comboGroup.LastChild, "sysName");
        sysNameAttr.Value = sysNameAttr.Value + "_fixed";
        XmlAttribute userNameAttr = XTool.GetAttribute(comboGroup.LastChild, "userName");
        userNameAttr.Value = Resources.IDS_FIXED_LIST + " :int";
        XTool.AddCreateSubItems(comboGroup.LastChild, intItems);
        XTool.AddCreateProperty(comboGroup, "ComboBox", "real", realItems[0], false, ref propCount);
        sysNameAttr = XTool.GetAttribute(comboGroup.LastChild, "sysName");
        sysNameAttr.Value = sysNameAttr.Value + "_fixed";
        userNameAttr = XTool.GetAttribute(comboGroup.LastChild, "userName");
        userNameAttr.Value = Resources.IDS_FIXED_LIST + " :real";
        XTool.AddCreateSubItems(comboGroup.LastChild, realItems);
        XTool.AddCreateProperty(comboGroup, "ComboBox", "string", stringItems[0], false, ref propCount);
        sysNameAttr = XTool.GetAttribute(comboGroup.LastChild, "sysName");
        sysNameAttr.Value = sysNameAttr.Value + "_fixed";
        userNameAttr = XTool.GetAttribute(comboGroup.LastChild, "userName");
        userNameAttr.Value = Resources.IDS_FIXED_LIST + " :string";
        XTool.AddCreateSubItems(comboGroup.LastChild, stringItems);
        // These three combo properties keep plain sysNames such as "ComboBox_int".
        // XmlAttributeCollection.Append removes an existing attribute of the same name, so the
        // next line replaces fixed="true" with fixed="false" and the lists become editable.
        XTool.AddCreateProperty(comboGroup, "ComboBox", "int", intItems[0], false, ref propCount);
        XTool.AddCreateAttribute(comboGroup.LastChild, "fixed", "false");
        XTool.AddCreateSubItems(comboGroup.LastChild, intItems);
        XTool.AddCreateProperty(comboGroup, "ComboBox", "real", realItems[0], false, ref propCount);
        XTool.AddCreateAttribute(comboGroup.LastChild, "fixed", "false");
        XTool.AddCreateSubItems(comboGroup.LastChild, realItems);
        XTool.AddCreateProperty(comboGroup, "ComboBox", "string", stringItems[0], false, ref propCount);
        XTool.AddCreateAttribute(comboGroup.LastChild, "fixed", "false");
        XTool.AddCreateSubItems(comboGroup.LastChild, stringItems);
        // For SystemComboBox, AddCreateProperty sets sysName to "SystemComboBox_layer" and so on,
        // with the localised data type as userName. Layer starts empty; the others start at
        // "ByLayer", which MakeColorValue and MakeLineweightValue later turn into constants.
        XTool.AddCreateProperty(comboGroup, "SystemComboBox", "layer", string.Empty, false, ref propCount);
        XTool.AddCreateProperty(comboGroup, "SystemComboBox", "color", "ByLayer", false, ref propCount);
        XTool.AddCreateProperty(comboGroup, "SystemComboBox", "lineweight", "ByLayer", false, ref propCount);
        XTool.AddCreateProperty(comboGroup, "SystemComboBox", "linetype", "ByLayer", false, ref propCount);
        // LocalizedKey has no entry for "SystemEditBox", so this prop gets sysName
        // "SystemEditBox_order", userName "SystemEditBox :order" and value "1".
        XTool.AddCreateProperty(comboGroup, "SystemEditBox", "order", "1", false, ref propCount);
        systemPropsNode.AppendChild(comboGroup);
        xmlNode.AppendChild(systemPropsNode);
        xmlNode.AppendChild(xmlDocument.CreateComment(Resources.IDS_USER_PROPERTIES));
        // Left empty, ready for properties that users add later.
        XmlNode userPropsNode = xmlDocument.CreateElement("UserProperties");
        xmlNode.AppendChild(userPropsNode);
        // Save writes the file at sFilePath, replacing any existing file.
        xmlDocument.Save(sFilePath);
        return true;
      }
      catch (Exception ex)
      {
        // Any failure is only logged; the caller sees false.
        McContext.DebugOutputMessage(ex);
        return false;
      }
    }

    /// <summary>Добавить свойство</summary>
    public static XmlNode AddCreateProperty(
      XmlNode xNode,
      string sCtrlType,
      string sValType,
      string sValue,
      bool bAutoIncSysName,
      ref int nPropCount)
    {
      // The node must belong to a document, because the new element is created through
      // OwnerDocument. Otherwise null is returned and the counter is left as it is.
      if (xNode == null || xNode.OwnerDocument == null)
        return null;
      try
      {
        XmlNode node = xNode.OwnerDocument.CreateElement("prop");
        // The base name is the control type and value type joined by an underscore. With
        // auto-increment, the counter is appended: for example "EditBox", "int" and a count of 3
        // give "EditBox_int3".
        string sysName = sCtrlType + "_" + sValType;
        if (bAutoIncSysName)
          sysName += nPropCount.ToString(McContext.GetCulture());
        string userName = XTool.LocalizedKey(sCtrlType) + " :" + sValType;
        // SystemComboBox ignores auto-increment and uses the localised data type alone as
        // userName, for example "SystemComboBox_color" shown under the localised "color" text.
        if ("SystemComboBox" == sCtrlType)
        {
          sysName = "SystemComboBox_" + sValType;
          userName = XTool.LocalizedKey(sValType);
        }
        XTool.AddCreateAttribute(node, "sysName", sysName);
        XTool.AddCreateAttribute(node, "userName", userName);
        XTool.AddCreateAttribute(node, "ctrlType", sCtrlType);
        XTool.AddCreateAttribute(node, "dataType", sValType);
        // The group attribute is always the user-properties resource, whichever group element the
        // prop is placed under.
        XTool.AddCreateAttribute(node, "group", Resources.IDS_USER_PROPERTIES);
        // Written as the enum name; MakeDynProperty reads depend back by comparing against these
        // names.
        XTool.AddCreateAttribute(node, "depend", McDynPropertyImpl2.DependTypes.None.ToString());
        // Type-specific attributes are added with empty values, except fixed="true" for combo
        // boxes. MakeDynProperty skips empty strings, so limits, maxCount and units stay unset
        // until filled in.
        if (sCtrlType == "ComboBox")
        {
          XTool.AddCreateAttribute(node, "fixed", "true");
          XTool.AddCreateAttribute(node, "maxCount", string.Empty);
        }
        if (sValType == "int" || sValType == "real")
        {
          XTool.AddCreateAttribute(node, "min", string.Empty);
          XTool.AddCreateAttribute(node, "max", string.Empty);
        }
        if (sValType == "real")
        {
          XTool.AddCreateAttribute(node, "measureCategory", string.Empty);
          XTool.AddCreateAttribute(node, "measureUnit", string.Empty);
        }
        // The value is written last, after all type-specific attributes, and the counter moves on
        // before the prop is appended.
        XTool.AddCreateAttribute(node, "value", sValue);
        ++nPropCount;
        return xNode.AppendChild(node);
      }
      catch (Exception ex)
      {
        McContext.DebugOutputMessage(ex);
        return null;
      }
    }

    /// <summary>Добавить подчиненные элементы для свойства</summary>
    public static XmlNode AddCreateSubItems(XmlNode xNode, string[] items)
    {
      // A missing node, a node without a document, or a null or empty item array adds nothing and
      // returns null.
      if (xNode == null || xNode.OwnerDocument == null || items == null || items.Length < 1)
        return null;
      try
      {
        // Builds a ListItems element with one item element per string, holding the string as its
        // text, in array order. It is appended as the last child of xNode.
        XmlNode newChild = xNode.OwnerDocument.CreateElement("ListItems");
        for (int index = 0; index < items.Length; ++index)
        {
          XmlNode node = xNode.OwnerDocument.CreateElement("item");
          node.InnerText = items[index];
          newChild.AppendChild(node);
        }
        return xNode.AppendChild(newChild);
      }
      catch (Exception ex)
      {
        McContext.DebugOutputMessage(ex);
        return null;
      }
    }

    /// <summary>Добавить атрибут</summary>
    public static XmlAttribute AddCreateAttribute(XmlNode xNode, string sName, string sValue)
    {
      if (xNode == null || xNode.OwnerDocument == null)
        return null;
      try
      {
        // Append replaces any attribute with the same name, so calling this twice leaves the later
        // value. Errors such as an invalid attribute name are logged, and null is returned.
        XmlAttribute attribute = xNode.OwnerDocument.CreateAttribute(sName);
        attribute.Value = sValue;
        xNode.Attributes.Append(attribute);
        return attribute;
      }
      catch (Exception ex)
      {
        McContext.DebugOutputMessage(ex);
        return null;
      }
    }

    /// <summary>Получить атрибут</summary>
    public static XmlAttribute GetAttribute(XmlNode xNode, string sName)
    {
      if (xNode == null)
        return null;
      try
      {
        // The as-cast yields null when no attribute has that name. An exception, for example from
        // a node without an attribute collection, is logged and also gives null.
        return xNode.Attributes.GetNamedItem(sName) as XmlAttribute;
      }
      catch (Exception ex)
      {
        McContext.DebugOutputMessage(ex);
        return null;
      }
    }

    /// <summary>Получить значение атрибута</summary>
    /// <param name="xNode">Узел</param>
    /// <param name="sAttrName">Имя атрибута</param>
    /// <returns>Значение атрибута, при ошибке string.Empty</returns>
    public static string GetAttributeValue(XmlNode xNode, string sAttrName)
    {
      // A missing node or attribute gives the empty string, so callers cannot tell a missing
      // attribute from an empty one. MakeDynProperty relies on this and treats both as not set.
      string attributeValue = string.Empty;
      if (xNode != null)
      {
        XmlAttribute namedItem = (XmlAttribute) xNode.Attributes.GetNamedItem(sAttrName);
        if (namedItem != null)
          attributeValue = namedItem.Value;
      }
      return attributeValue;
    }

    /// <summary>Загрузить библиотеку свойств из XML файла</summary>
    /// <param name="sFilePath">Путь к файлу с настройками</param>
    /// <returns>Библиотека свойств для не нулевое значение (в случае ошибки null)</returns>
    protected McXPropLibrary LoadLibraryXml(string sFilePath)
    {
      try
      {
        // The whole file is parsed, and the document and its root element are handed to the new
        // library.
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.Load(sFilePath);
        XmlNode xmlNode = xmlDocument.SelectSingleNode("root");
        McXPropLibrary library = new McXPropLibrary(xmlDocument, xmlNode);
        // Each root group gets a fresh node attached under VirtualRoot before it is filled.
        // LoadProperyGroup initialises it as a group when its tag is 0 and then loads its
        // children.
        foreach (XmlNode rootGroup in library.GetRootGroupList())
        {
          McXLibNode propGroupNode = new McXLibNode();
          library.VirtualRoot.SubNodes.Add(propGroupNode);
          XTool.LoadProperyGroup(rootGroup, propGroupNode, library);
        }
        xmlDocument = null;
        return library;
      }
      catch (Exception ex)
      {
        // A missing file, malformed XML or a failure while building nodes is logged, and the
        // method returns null.
        McContext.DebugOutputMessage(ex);
      }
      return null;
    }

    /// <summary>Перезагрузить узлы библиотеки свойств из загруженного документа xml</summary>
    public static bool ReloadLibraryXml(McXPropLibrary library)
    {
      // Needs a library that was already loaded, with its document, root and virtual root present.
      if (library == null || library.Doc == null || library.Root == null || library.VirtualRoot == null)
        return false;
      try
      {
        // New nodes are appended to VirtualRoot.SubNodes, and existing children are not removed
        // here. A caller wanting a fresh tree has to clear them first.
        foreach (XmlNode rootGroup in library.GetRootGroupList())
        {
          McXLibNode portGroupNode = new McXLibNode();
          library.VirtualRoot.SubNodes.Add(portGroupNode);
          XTool.LoadProperyGroup(rootGroup, portGroupNode, library);
        }
        return true;
      }
      catch (Exception ex)
      {
        McContext.DebugOutputMessage(ex);
      }
      return false;
    }

    /// <summary>Загрузить набор записей из XML файла</summary>
    protected McXRecordSet LoadSystemRecordsXml(string sFilePath)
    {
      // The set is created before parsing. A file without SysRecords returns this empty set, while
      // a load error returns null.
      McXRecordSet xRecords = new McXRecordSet();
      try
      {
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.Load(sFilePath);
        XmlNode xmlNode = xmlDocument.SelectSingleNode("root");
        XmlNode node = xmlNode.SelectSingleNode("SysRecords");
        if (node != null)
        {
          XmlNodeList xListRecords = node.SelectNodes("record");
          XTool.LoadSystemRecords(xListRecords, xRecords);
        }
        xmlDocument = null;
        return xRecords;
      }
      catch (Exception ex)
      {
        McContext.DebugOutputMessage(ex);
      }
      return null;
    }

    /// <summary>Загрузить набор записей из XML файла</summary>
    public static int LoadSystemRecords(XmlNodeList xListRecords, McXRecordSet xRecords)
    {
      // Returns 0 only for a null list. Otherwise it returns the set's total Count, which includes
      // any records it held before the call.
      if (xListRecords == null)
        return 0;
      foreach (XmlNode xListRecord in xListRecords)
      {
        string attributeValue = XTool.GetAttributeValue(xListRecord, "name");
        object ovalue = null;
        // A record without ListItems is skipped. An empty ListItems element still yields an empty
        // list, which is added.
        XmlNode listItemsNode = xListRecord.SelectSingleNode("ListItems");
        if (listItemsNode != null)
        {
          XmlNodeList xmlNodeList = listItemsNode.SelectNodes("item");
          if (xmlNodeList != null)
          {
            List<string> stringList = new List<string>();
            for (int i = 0; i < xmlNodeList.Count; ++i)
            {
              XmlNode itemNode = xmlNodeList[i];
              stringList.Add(itemNode.InnerText);
            }
            ovalue = stringList;
          }
        }
        // Each record is stored under its name attribute, empty if absent, with a List<string> of
        // the item texts in document order.
        if (ovalue != null)
          xRecords.AddRecord(attributeValue, ovalue);
      }
      return xRecords.Count;
    }

    /// <summary>Загрузка группы свойств из xml-документа</summary>
    /// <param name="xGroupNode">Узел xml</param>
    /// <param name="propGroupNode">Возвращаемая узел группы свойств</param>
    /// <param name="library">Библиотека свойств</param>
    /// <returns>Количество узлов внутри группы</returns>
    public static int LoadProperyGroup(
      XmlNode xGroupNode,
      McXLibNode propGroupNode,
      McXPropLibrary library)
    {
      // Recursive walk. The target node is initialised from XML only while its tag is 0 and is
      // registered in the library before its children are read.
      if (xGroupNode == null || propGroupNode == null || library == null)
        return 0;
      if (0L == propGroupNode.tag)
        propGroupNode.InitGroupNode(xGroupNode, library);
      library.AddLibraryNode(propGroupNode);
      foreach (XmlNode childNode in xGroupNode.ChildNodes)
      {
        // Group and table children are initialised, registered, attached and then recursed into,
        // so the node tree follows the XML nesting. Children with other names, including XML
        // comments, are ignored.
        if (childNode.Name == "group")
        {
          McXLibNode groupNode = new McXLibNode();
          groupNode.InitGroupNode(childNode, library);
          library.AddLibraryNode(groupNode);
          propGroupNode.SubNodes.Add(groupNode);
          XTool.LoadProperyGroup(childNode, groupNode, library);
        }
        else if (childNode.Name == "table")
        {
          McXLibNode tableNode = new McXLibNode();
          tableNode.InitTableNode(childNode, library);
          library.AddLibraryNode(tableNode);
          propGroupNode.SubNodes.Add(tableNode);
          XTool.LoadProperyGroup(childNode, tableNode, library);
        }
        else if (childNode.Name == "prop")
        {
          // Props are leaves: they are initialised, attached and registered, but not recursed
          // into.
          McXLibNode libNode = new McXLibNode();
          libNode.InitPropNode(childNode, library);
          propGroupNode.SubNodes.Add(libNode);
          library.AddLibraryNode(libNode);
        }
      }
      // Counts only direct sub nodes, including any the node already had before this call.
      return propGroupNode.SubNodes.Count;
    }

    /// <summary>Построить динамическое свойство из узла дерева библиотеки - динамическое свойство</summary>
    public static McDynPropertyImpl2 MakeDynProperty(
      McXLibNode libNode,
      McDynPropObject2 owner)
    {
      // Table nodes and nodes without an XML element cannot become properties; both give null.
      if (libNode == null || owner == null || libNode.xNode == null || libNode.xNode.Name == "table")
        return null;
      // Starts from the node's parsed group, names and value. The value is converted below
      // according to dataType.
      McDynPropertyImpl2 property = new McDynPropertyImpl2(owner, libNode.GroupName, libNode.SystemName, libNode.DisplayName, libNode.value);
      property.SetReadOnly(false);
      property.Depend = McDynPropertyImpl2.DependTypes.None;
      // The depend attribute is matched against enum names. A missing or unknown name keeps None.
      try
      {
        string depend = XTool.GetAttributeValue(libNode.xNode, "depend");
        if (depend == McDynPropertyImpl2.DependTypes.Internal.ToString())
          property.Depend = McDynPropertyImpl2.DependTypes.Internal;
        else if (depend == McDynPropertyImpl2.DependTypes.Single.ToString())
          property.Depend = McDynPropertyImpl2.DependTypes.Single;
        else if (depend == McDynPropertyImpl2.DependTypes.Double.ToString())
          property.Depend = McDynPropertyImpl2.DependTypes.Double;
      }
      catch (Exception ex)
      {
        McContext.DebugOutputMessage(ex);
      }
      // int uses int.Parse, so "0.5" fails and falls back to 0. bool uses bool.Parse, which
      // accepts "True" or "false" in any case but not "1", which gives false. Failures are logged;
      // "string", "layer" and "linetype" values are left as they are.
      string dataType = XTool.GetAttributeValue(libNode.xNode, "dataType");
      if ("int" == dataType)
      {
        try
        {
          property.Value = int.Parse(Util.ObjectToString(property.Value));
        }
        catch (Exception ex)
        {
          McContext.DebugOutputMessage(ex);
          property.Value = 0;
        }
      }
      else if ("real" == dataType)
      {
        try
        {
          property.Value = Util.ToDoubleEx(Util.ObjectToString(property.Value));
        }
        catch (Exception ex)
        {
          McContext.DebugOutputMessage(ex);
          property.Value = 0.0;
        }
      }
      else if ("bool" == dataType)
      {
        try
        {
          property.Value = bool.Parse(Util.ObjectToString(property.Value));
        }
        catch (Exception ex)
        {
          McContext.DebugOutputMessage(ex);
          property.Value = false;
        }
      }
      else if ("color" == dataType)
        property.Value = XTool.MakeColorValue(Util.ObjectToString(property.Value));
      else if ("lineweight" == dataType)
        property.Value = XTool.MakeLineweightValue(Util.ObjectToString(property.Value));
      string ctrlType = XTool.GetAttributeValue(libNode.xNode, "ctrlType");
      // For combo boxes, each list item is converted by data type, and bool lists stay as strings.
      // An item that fails conversion is logged and left out, so the list can be shorter than the
      // XML.
      if (ctrlType == "ComboBox")
      {
        if (libNode.listSubItems != null)
        {
          property.SubValuesList = new List<object>();
          for (int index = 0; index < libNode.listSubItems.Count; ++index)
          {
            try
            {
              string s = libNode.listSubItems[index].ToString(McContext.GetCulture());
              if ("int" == dataType)
                property.SubValuesList.Add(int.Parse(s));
              else if ("real" == dataType)
                property.SubValuesList.Add(Util.ToDoubleEx(s));
              else
                property.SubValuesList.Add(s);
            }
            catch (Exception ex)
            {
              McContext.DebugOutputMessage(ex);
            }
          }
        }
        string fixedValue = XTool.GetAttributeValue(libNode.xNode, "fixed");
        // "true" in any letter case, or a missing or empty attribute, means a fixed list. Any
        // other text, such as "false" or "no", makes the list editable.
        property.IsFixedList = "true" == fixedValue.ToLower() || string.Empty == fixedValue;
        string maxCount = XTool.GetAttributeValue(libNode.xNode, "maxCount");
        // A maxCount that is not an integer is logged and left unset.
        if (maxCount != string.Empty)
        {
          try
          {
            property.SubValuesMaxCount = int.Parse(maxCount);
          }
          catch (Exception ex)
          {
            McContext.DebugOutputMessage(ex);
          }
        }
        // The table binding is applied only when both attributes are present and syncIndex parses
        // as an integer. Otherwise neither is set.
        string tableName = XTool.GetAttributeValue(libNode.xNode, "table");
        string syncIndex = XTool.GetAttributeValue(libNode.xNode, "syncIndex");
        int result;
        if (tableName != string.Empty && syncIndex != string.Empty && int.TryParse(syncIndex, out result))
        {
          property.TableName = tableName;
          property.TableSyncIndex = result;
        }
      }
      // min and max are read for every int or real property, not only combo boxes, and an
      // unparsable limit is logged and skipped.
      if (dataType == "int")
      {
        string minValue = XTool.GetAttributeValue(libNode.xNode, "min");
        if (minValue != string.Empty)
        {
          try
          {
            property.MinValue = int.Parse(minValue);
          }
          catch (Exception ex)
          {
            McContext.DebugOutputMessage(ex);
          }
        }
        string maxValue = XTool.GetAttributeValue(libNode.xNode, "max");
        if (maxValue != string.Empty)
        {
          try
          {
            property.MaxValue = int.Parse(maxValue);
          }
          catch (Exception ex)
          {
            McContext.DebugOutputMessage(ex);
          }
        }
      }
      if (dataType == "real")
      {
        string minValue = XTool.GetAttributeValue(libNode.xNode, "min");
        if (minValue != string.Empty)
        {
          try
          {
            property.MinValue = Util.ToDoubleEx(minValue);
          }
          catch (Exception ex)
          {
            McContext.DebugOutputMessage(ex);
          }
        }
        string maxValue = XTool.GetAttributeValue(libNode.xNode, "max");
        if (maxValue != string.Empty)
        {
          try
          {
            property.MaxValue = Util.ToDoubleEx(maxValue);
          }
          catch (Exception ex)
          {
            McContext.DebugOutputMessage(ex);
          }
        }
        // Category names outside the four supported ones map to Undefined.
        string measureCategory = XTool.GetAttributeValue(libNode.xNode, "measureCategory");
        if (measureCategory != string.Empty)
        {
          try
          {
            MeasureCategory categoryFromString = XTool.GetMeasureCategoryFromString(measureCategory);
            property.SetUnitCategory(categoryFromString);
          }
          catch (Exception ex)
          {
            McContext.DebugOutputMessage(ex);
          }
        }
        // Must follow the category step, because the units are looked up for the property's
        // current UnitCategory by enum name. "Meters" under Linear matches in the Russian
        // interface, but other languages offer only Inches and Feet there, so the unit is left
        // unset.
        string measureUnit = XTool.GetAttributeValue(libNode.xNode, "measureUnit");
        if (measureUnit != string.Empty)
        {
          try
          {
            List<Pelvira.Units.Name> unitsList = XTool.GetMeasureCategoryUnitsList(property.UnitCategory);
            foreach (Pelvira.Units.Name name in unitsList)
            {
              if (measureUnit == name.ToString())
              {
                property.SetUnitName(name);
                break;
              }
            }
          }
          catch (Exception ex)
          {
            McContext.DebugOutputMessage(ex);
          }
        }
      }
      // Finalises the property only after every value, list, limit and unit has been applied.
      property.CreateFinalize();
      return property;
    }

    /// <summary>Получить значение цвета по строковому описанию</summary>
    public static object MakeColorValue(string sValue)
    {
      // Strings that are not recognised come back unchanged as strings.
      object obj = sValue;
      if ("ByLayer" == sValue)
        obj = Pelvira.Constants.Colors.ByLayer;
      else if ("ByBlock" == sValue)
        obj = Pelvira.Constants.Colors.ByBlock;
      else if ("ByObject" == sValue)
        obj = Pelvira.Constants.Colors.ByObject;
      else if (sValue.StartsWith("RGB"))
      {
        // A component that fails TryParse becomes 0: "RGB(10,x,30)" gives green 0.
        int red = 0;
        int green = 0;
        int blue = 0;
        try
        {
          // Drops the first four characters, the "RGB(" prefix. "RGB(10,20,30)" becomes
          // "10,20,30)" and splits into "10", "20", "30" and an empty fourth part, which the loop
          // stops at. A string shorter than four characters throws here and is returned unchanged.
          string[] components = sValue.Remove(0, 4).Split(new char[2]
          {
            ',',
            ')'
          });
          for (int index = 0; index < components.Length; ++index)
          {
            if (0 == index)
              int.TryParse(components[index], out red);
            else if (1 == index)
              int.TryParse(components[index], out green);
            else if (2 == index)
              int.TryParse(components[index], out blue);
            else
              break;
          }
          // Values outside 0 to 255, such as 300, make FromArgb throw. That is logged, and the
          // original string is returned.
          obj = Color.FromArgb(red, green, blue);
        }
        catch (Exception ex)
        {
          McContext.DebugOutputMessage(ex);
        }
      }
      return obj;
    }

    /// <summary>Получить значение линейной толщины по строковому описанию</summary>
    public static object MakeLineweightValue(string sValue)
    {
      // Named values become constants. Anything else must be a whole number: "25" gives 25, while
      // "0.25" or an empty string fails and is returned unchanged as a string.
      object obj = sValue;
      if ("ByLayer" == sValue)
        obj = Pelvira.Constants.LineWeights.ByLayer;
      else if ("ByBlock" == sValue)
        obj = Pelvira.Constants.LineWeights.ByBlock;
      else if ("ByObject" == sValue)
        obj = Pelvira.Constants.LineWeights.ByObject;
      else
      {
        try
        {
          obj = int.Parse(sValue);
        }
        catch (Exception ex)
        {
          McContext.DebugOutputMessage(ex);
        }
      }
      return obj;
    }

    /// <summary>Получить категории единиц измерения при создании или редактировании свойства в диалоге</summary>
    /// <returns>Перечень категорий единиц измерения</returns>
    public static MeasureCategory[] GetSupportedMeasureCategories() => new MeasureCategory[4]
    {
      MeasureCategory.Undefined,
      MeasureCategory.Linear,
      MeasureCategory.Areal,
      MeasureCategory.Volumetric
    };

    /// <summary>Получить категорию единиц измерения по имени категории</summary>
    /// <param name="sCategory">Имя категории</param>
    /// <returns>Категория, если не найдено Undefined</returns>
    public static MeasureCategory GetMeasureCategoryFromString(
      string sCategory)
    {
      // Exact, case-sensitive comparison with enum names, so "linear" returns Undefined.
      foreach (MeasureCategory supportedMeasureCategory in XTool.GetSupportedMeasureCategories())
      {
        if (supportedMeasureCategory.ToString() == sCategory)
          return supportedMeasureCategory;
      }
      return MeasureCategory.Undefined;
    }

    /// <summary>Получить перечень единиц измерения заданной категории</summary>
    /// <param name="category">Категория единиц измерения</param>
    /// <returns>Перечень единиц измерения, принадлежащих искомой категории</returns>
    public static List<Pelvira.Units.Name> GetMeasureCategoryUnitsList(
      MeasureCategory category)
    {
      // Unlisted categories fall through the switch and yield an empty list.
      List<Pelvira.Units.Name> categoryUnitsList = new List<Pelvira.Units.Name>();
      switch (category)
      {
        case MeasureCategory.Undefined:
          categoryUnitsList.Add(Pelvira.Units.Name.Undefined);
          break;
        // Linear and Areal share the same unit list.
        case MeasureCategory.Linear:
        case MeasureCategory.Areal:
          // In the Russian interface, five metric units are offered and the break ends the switch;
          // other languages get Inches and Feet.
          if (McContext.LanguageID == LanguageID.ruRus)
          {
            categoryUnitsList.Add(Pelvira.Units.Name.Millimeters);
            categoryUnitsList.Add(Pelvira.Units.Name.Centimeters);
            categoryUnitsList.Add(Pelvira.Units.Name.Decimeters);
            categoryUnitsList.Add(Pelvira.Units.Name.Meters);
            categoryUnitsList.Add(Pelvira.Units.Name.LinearLarge);
            break;
          }
          categoryUnitsList.Add(Pelvira.Units.Name.Inches);
          categoryUnitsList.Add(Pelvira.Units.Name.Feet);
          break;
        // Volumetric offers Decimeters and Meters regardless of language.
        case MeasureCategory.Volumetric:
          categoryUnitsList.Add(Pelvira.Units.Name.Decimeters);
          categoryUnitsList.Add(Pelvira.Units.Name.Meters);
          break;
      }
      return categoryUnitsList;
    }
  }
}
