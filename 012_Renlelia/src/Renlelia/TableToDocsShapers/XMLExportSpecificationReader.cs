/*
 * Keeps an XML description of an export setup: a template path, four column names, an auto-save
 * flag and its location, and a list of entries that each pair a file location with a document id.
 * Read loads an existing file, fills in missing attributes with defaults and writes the file back.
 * Create builds a fresh document under a "DOCS" root and saves it. Either one sets the initialized
 * flag that every other public method checks first, returning false, null or -1 until then. Later
 * edits change only the in-memory document and reach disk on Save, which writes to the path last
 * given to Read or Create.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Renlelia.TableToDocsShapers
{
    class XMLExportSpecificationReader : IExportSpecificationReader
    {
        /// <summary>
        /// Read fills this list together with _fileIds, so the same index in both lists describes
        /// one entry; Create, AddElement and the remove methods leave both lists unchanged.
        /// </summary>
        private List<string> _fileNames = null;      //имена файлов со спецификациями
        private List<string> _fileIds = null;        //id документов которым соответствуют спецификации из fileNames
        private string _templateFileName = "";       //имя файла шаблона документов точной спецификации
        private XmlDocument _source = null;          //объкт полной загруженной xml
        /// <summary>
        /// Matched by name suffix (EndsWith) against the children of the document root, so a
        /// prefixed tag name also matches.
        /// </summary>
        private string _targetRootAppTegName = null; //имя целевого тега - родителя всех записей таблиц и его атрибутов

        private static string _targetRootAppTegName_Standart = "msWordDocuments";
        private static string _tegName = "msDocument";                        //имя тега записи ресурса

        private static string _attrIdName = "idDoc";                      //имя атрибута id ресурса записи
        private static string _attrFileName = "docName";                  //имя атрибута файла записи
        private static string _attrTemplateName = "template";             //имя атрибута шаблона ресурса 
        private static string _attrIdColumnName = "idDocColumn";          //имя атрибута ресурса id docs записи
        private static string _attrPartidaColumnName = "partidaColumn";   //имя атрибута ресурса partida записи
        private static string _attrItemColumnName = "itemColumn";         //имя атрибута ресурса item записи
        private static string _attrUnColumnName = "unColumn";             //имя атрибута ресурса un записи
        private static string _attrAutoSave = "isAutoSave";                   //имя аттрибута для save = autosave
        private static string _attrAutoSaveLocation = "AutoSaveLocation"; //имя аттрибута для сохранения автосохраннения = autosave


        /// <summary>
        /// Defaults that SetUpFields applies, and that Read uses when a column attribute is missing
        /// or empty.
        /// </summary>
        private static string _idColumnName_Standart = "UIDTEXTREF";
        private static string _itemColumnName_Standart = "ITEM";
        private static string _partidaColumnName_Standart = "PARTIDA";
        private static string _unColumnName_Standart = "UN";


        /// <summary>
        /// Uses the standard container tag name; SetUpFields leaves the object uninitialized until
        /// Read or Create succeeds.
        /// </summary>
        public XMLExportSpecificationReader()
        {
            SetUpFields();
            _targetRootAppTegName = _targetRootAppTegName_Standart;
        }

        /// <summary>
        /// Same as the default constructor, but root lookups then match elements whose names end
        /// with searchXMLTegName.
        /// </summary>
        public XMLExportSpecificationReader(string searchXMLTegName)
        {
            SetUpFields();
            _targetRootAppTegName = searchXMLTegName;
        }

        /// <summary>
        /// Only the name must be non-empty; an empty value passes, so an attribute can be set to
        /// "".
        /// </summary>
        private bool RootAttrParametersCheck(string attrName, string attrValue)
        {
            if (attrName == null)
                return false;

            if (attrName == "")
                return false;

            if (attrValue == null)
                return false;

            return true;
        }

        /// <summary>
        /// Updates only an attribute that already exists on the target root element and never
        /// creates one. If there is no root element, the lookup returns null, the attribute access
        /// throws, and the catch turns that into false, the same result as for a missing attribute.
        /// </summary>
        private bool ChangeRootAttr(string attrName, string attrValue)
        {
            if (!RootAttrParametersCheck(attrName, attrValue))
                return false;

            try
            {
                XmlAttribute xmA = GetTargetRootElement(ref _source).Attributes[attrName];
                if (xmA != null)
                {
                    xmA.Value = attrValue;
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Returns the attribute's value, or standartValue when the element is null, the attribute
        /// is missing or its value is empty. With createIfNoAttr, a missing attribute is added with
        /// the default, which is how Read completes older files. For example, a root without
        /// isAutoSave gets isAutoSave="0" and the method returns "0". An empty attribute is not
        /// rewritten.
        /// </summary>
        private string ReadAttr(XmlElement xmlElem, string attrName, Boolean createIfNoAttr, string standartValue)
        {
            if (xmlElem == null)
                return standartValue;
            
            // Only a null default fails this check, because attrName here is always one of the
            // non-empty static names.
            if (!RootAttrParametersCheck(attrName, standartValue))
                return standartValue;

            XmlAttribute xmA = xmlElem.Attributes[attrName];
            if (xmA != null)
            {
                if (xmA.Value == "")
                    return standartValue;
                return xmA.Value;
            }
            if (createIfNoAttr)
                xmlElem.SetAttributeNode(attrName, "").Value = standartValue;
            return standartValue;
        }                                                             

        /// <summary>
        /// Checks every argument before touching any state, so a rejected call keeps the previous
        /// document and settings. Empty templateLocation and autoSaveLocation are allowed, but the
        /// resource name and column names must be non-empty. Both arrays must have the same length.
        /// </summary>
        private  bool SetUpCreationParameters(string resourceName, string templateLocation,
                                                string[] elementsLocations, string[] elementsIds,
                                                string itemColumnName, string partidaColumnName, string idColumnName,
                                                string unColumnName, bool autoSave, string autoSaveLocation)
        {
            if (templateLocation == null) //проверка корректности переданных параметров
                return false;

            if (resourceName == null)
                return false;

            if (elementsLocations == null)
                return false;

            if (elementsIds == null)
                return false;

            if (elementsLocations.Length != elementsIds.Length)
                return false;

            if (itemColumnName == null)
                return false;

            if (partidaColumnName == null)
                return false;

            if (idColumnName == null)
                return false;

            if (unColumnName == null)
                return false;

            if (itemColumnName == "")
                return false;

            if (partidaColumnName == "")
                return false;

            if (idColumnName == "")
                return false;

            if (unColumnName == "")
                return false;

            if (autoSaveLocation == null)
                return false;

            if (resourceName == "")
                return false;


            // From here on, the previous document and lists are replaced even if the later save in
            // Create fails.
            _fileNames = null;
            _fileIds = null;
            _source = null;

            _fileNames = new List<string>(); //выделяем пямять под системные переменные класса
            _fileIds = new List<string>();
            _source = new XmlDocument();

            // Create the root element. 
            XmlElement root = _source.CreateElement("DOCS");
            _source.AppendChild(root);


            // Stores the values passed in, which replace the standard column names that
            // SetUpFields set.
            _itemColumnName = itemColumnName;
            _partidaColumnName = partidaColumnName;
            _idColumnName = idColumnName;
            _unColumnName = unColumnName;
            _autoSaveLocation = autoSaveLocation;
            _autoSave = autoSave;
            _templateFileName = templateLocation;                  //сохраняем переданные параметры в системные переменные класса
            _lastActiveResource = resourceName;

            return true;
        }

        /// <summary>
        /// Resets all settings to the defaults and clears the initialized flag; the constructors
        /// call it before setting the target tag name.
        /// </summary>
        private void SetUpFields()
        {
            _isInitialized = false;                 //обнуляем  системные переменные класса
            _idColumnName = _idColumnName_Standart;
            _itemColumnName = _itemColumnName_Standart;
            _partidaColumnName = _partidaColumnName_Standart;
            _unColumnName = _unColumnName_Standart;
            _autoSave = false;
            _autoSaveLocation = "";
            _templateFileName = "";
            _source = null;
            _lastActiveResource = "";
        }

        /// <summary>
        /// Turns a null path, a missing file or any load or parse error into null, so Read can fail
        /// without an exception.
        /// </summary>
        private XmlDocument LoadXMLFile(string xmlFileName)
        {
            if (xmlFileName == null)
                return null;

            if (!File.Exists(xmlFileName))
                return null;

            XmlDocument source = new XmlDocument();
            try
            {
                source.Load(xmlFileName);
            }
            catch
            {
                return null;
            }

            return source;
        }

        /// <summary>
        /// Finds the first container element under the document root, then removes its first entry
        /// whose id (strIsId) or file attribute equals ContainsStr exactly. Only the XML changes;
        /// the cached lists still list the removed entry until the next Read.
        /// </summary>
        private bool RemoveElement(string ContainsStr, bool strIsId)
        {

            string targetStr = "";
            if (strIsId)
                targetStr = _attrIdName;
            else
                targetStr = _attrFileName;

            // LastChild of the document is the root element in files with no trailing comment or
            // processing instruction.
            var filesListNode = _source.LastChild;
            if (filesListNode != null)
                if (filesListNode.HasChildNodes)
                {
                    for (int i = 0; i < filesListNode.ChildNodes.Count; i++)
                        if (filesListNode.ChildNodes[i].Name.ToString().EndsWith(_targetRootAppTegName))
                        {
                            var rootNode = filesListNode.ChildNodes[i]; //нашли корневой узел пользовательских данных
                            for (int j = 0; j < rootNode.ChildNodes.Count; j++)
                                if (rootNode.ChildNodes[j].Name.ToString().EndsWith(_tegName))   //и среди его дочерних узлов нашли искомый ресурс
                                {
                                    XmlAttribute xmA = rootNode.ChildNodes[j].Attributes[targetStr];    //получаем его атрибут id оболочки
                                    if (xmA != null)
                                        if (xmA.Value == ContainsStr)                            //и если он совпадает с искомым весь
                                        {
                                            rootNode.RemoveChild(rootNode.ChildNodes[j]);     //уничтожаем этот дочерний узел
                                            return true;
                                        }
                                }
                            // Only the first matching container is searched, even if no entry in
                            // it matched.
                            break;
                        }
                }
            return false;
        }

        /// <summary>
        /// Returns the last child of the document root whose name ends with the target tag, or null
        /// when the document, the root or its children are missing. The loop does not stop at the
        /// first match, so with two matching containers the later one wins.
        /// </summary>
        private XmlElement GetTargetRootElement(ref XmlDocument source)
        {
            if (source == null)
                return null;

            if (source.LastChild == null)
                return null;

            if (!source.LastChild.HasChildNodes)
                return null;

            XmlElement xmRootElement = null;
            for (int i = 0; i < source.LastChild.ChildNodes.Count; i++)
                if (source.LastChild.ChildNodes[i].Name.ToString().EndsWith(_targetRootAppTegName))
                    xmRootElement = (XmlElement)source.LastChild.ChildNodes[i];

            return xmRootElement;
        }

        /// <summary>
        /// SetAttributeNode returns the existing attribute when the name is already present, so
        /// this overwrites instead of adding a duplicate.
        /// </summary>
        private bool CreateAttr(XmlElement elemTarget, string attrName, string attrValue)
        {
            if (elemTarget == null)
                return false;

            if (attrName == null)
                return false;

            if (attrName == "")
                return false;

            if (attrValue == null)
                return false;

            elemTarget.SetAttributeNode(attrName, "").Value = attrValue;

            return true;
        }

        /// <summary>
        /// Nothing in the object changes unless the file loads and has a container element. Reading
        /// fills in defaults for missing attributes and saves the file back to the same path, so
        /// the file itself is changed.
        /// </summary>
        public override bool Read(string resourceName)
        {
            XmlDocument source = LoadXMLFile(resourceName);
            if (source == null)
                return false;

            var xmRootElement = GetTargetRootElement(ref source);
            if (xmRootElement == null)
                return false;

            _fileNames = null;
            _fileIds = null;
            _source = null;

            _fileNames = new List<string>(); //выделяем пямять под системные переменные класса
            _fileIds = new List<string>();

            // Both lists are sized to all children of the container, including comments and other
            // tags. Only msDocument entries fill slots from the front. For example, three
            // children, one of them a comment, leave a trailing "" in each list, and ElementsCount
            // returns 3.
            for (int i = 0; i < xmRootElement.ChildNodes.Count; i++)
                _fileNames.Add("");

            for (int i = 0; i < xmRootElement.ChildNodes.Count; i++)
                _fileIds.Add("");

            _templateFileName = ReadAttr(xmRootElement, _attrTemplateName, true, "");                            //считываем данные класса
            _itemColumnName = ReadAttr(xmRootElement, _attrItemColumnName, true, _itemColumnName_Standart);
            _idColumnName = ReadAttr(xmRootElement, _attrIdColumnName, true, _idColumnName_Standart);
            _partidaColumnName = ReadAttr(xmRootElement, _attrPartidaColumnName, true, _partidaColumnName_Standart);
            _unColumnName = ReadAttr(xmRootElement, _attrUnColumnName, true, _unColumnName_Standart);
            _autoSave = false;
            // Only the exact value "1" turns auto-save on; any other value, including "true",
            // reads as off.
            if (ReadAttr(xmRootElement, _attrAutoSave, true, "0") == "1")
                _autoSave = true;
            _autoSaveLocation = ReadAttr(xmRootElement, _attrAutoSaveLocation, true, "");

            int count = 0;
            for (int i = 0; i < xmRootElement.ChildNodes.Count; i++)                                  //считываем данные из xml
                if (xmRootElement.ChildNodes[i].Name.ToString().EndsWith(_tegName))
                {
                    var xmlelm = (XmlElement)xmRootElement.ChildNodes[i];
                    _fileIds[count] = ReadAttr(xmlelm, _attrIdName, true, "");
                    _fileNames[count] = ReadAttr(xmlelm, _attrFileName, true, "");
                    count += 1;
                }

            // The document is kept only after every attribute has been read, so Save and the edit
            // methods work on the completed version.
            _source = source;
            _source.Save(resourceName);
            _lastActiveResource = resourceName;
            _isInitialized = true;
            return true;
        }

        /// <summary>
        /// The shorter Create overloads pass down an empty template, empty entry arrays, the
        /// object's current column names, and auto-save off with an empty location.
        /// </summary>
        public override bool Create(string resourceName)
        {
            return Create(resourceName, "");
        }

        public override bool Create(string resourceName, string templateLocation)
        {
            return Create(resourceName, templateLocation, new string[0], new string[0]);
        }

        /// <summary>
        /// The current column names are the standard ones after construction, or the ones from the
        /// last successful Read or Create.
        /// </summary>
        public override bool Create(string resourceName, string templateLocation, string[] elementsLocations, string[] elementsIds)
        {
            return Create(resourceName, templateLocation, elementsLocations, elementsIds, _itemColumnName,
                _partidaColumnName, _idColumnName, _unColumnName);
        }

        public override bool Create(string resourceName, string templateLocation, string[] elementsLocations, string[] elementsIds,
                                            string itemColumnName, string partidaColumnName, string idColumnName, string unColumnName)
        {
            return Create(resourceName,templateLocation,elementsLocations,elementsIds,itemColumnName,partidaColumnName,idColumnName,unColumnName,false,"");
        }

        /// <summary>
        /// Creates the container and entry elements in the new document and saves it to
        /// resourceName. The cached entry lists stay empty, so ElementsCount returns 0 until the
        /// file is read again.
        /// </summary>
        public override bool Create(string resourceName, string templateLocation, string[] elementsLocations, string[] elementsIds,
                                                string itemColumnName, string partidaColumnName, string idColumnName, string unColumnName,
                                                bool autoSave, string autoSaveLocation)
        {

            if (!SetUpCreationParameters(resourceName, templateLocation, elementsLocations, elementsIds,             //задаём начальные значения переменным
                                            itemColumnName, partidaColumnName, idColumnName, unColumnName, autoSave, autoSaveLocation))
                return false;


            // SetUpCreationParameters has just made "DOCS" the only node, so LastChild is that
            // root.
            var xmRootProxyElement = (XmlElement)_source.LastChild.AppendChild(_source.CreateElement(_targetRootAppTegName)); 

            CreateAttr(xmRootProxyElement, _attrTemplateName, templateLocation);            //создаём в xml шаблон
            CreateAttr(xmRootProxyElement, _attrItemColumnName, itemColumnName);            //и имена полей с итемом и с ид документов
            CreateAttr(xmRootProxyElement, _attrPartidaColumnName, partidaColumnName);
            CreateAttr(xmRootProxyElement, _attrIdColumnName, idColumnName);
            CreateAttr(xmRootProxyElement, _attrUnColumnName, unColumnName);
            string strAutoSave = "0";
            if (autoSave)
                strAutoSave = "1";
            CreateAttr(xmRootProxyElement, _attrAutoSave, strAutoSave);
            CreateAttr(xmRootProxyElement, _attrAutoSaveLocation, autoSaveLocation);

            for (int i = 0; i < elementsLocations.Length; i++)
            {                                                                           //создаём записи ресурсов в xml
                // Pairs where either value is null are skipped rather than failing the call, so
                // the file may hold fewer entries than the arrays.
                if (elementsLocations[i] != null && elementsIds[i] != null)
                {
                    var xmlTarget=(XmlElement)xmRootProxyElement.AppendChild(_source.CreateElement(_tegName));

                    CreateAttr(xmlTarget, _attrFileName, elementsLocations[i]);  //создаём для них атрибуты .
                    CreateAttr(xmlTarget, _attrIdName, elementsIds[i]);                  // .. файл спецификации и ид нужного документа
                }
            }

            _source.Save(resourceName);          //сохраняем xml
            _isInitialized = true;              //ставим метку о готовности работать с классов
            return true;
        }

        /// <summary>
        /// Writes to _lastActiveResource, which is set by both Read and Create, and turns a write
        /// error into false.
        /// </summary>
        public override bool Save()
        {
            
            if (!_isInitialized)
                return false;

            try
            {
                _source.Save(_lastActiveResource);      //сохраняем изменения в xml
            }
            catch { return false; }

            return true;
         
        }

        /// <summary>
        /// Appends the entry to the first matching container only in the XML. Null arguments leave
        /// an entry without that attribute, because CreateAttr refuses null values. The cached
        /// lists are not updated.
        /// </summary>
        public override bool AddElement(string elementLocation, string elementId)
        {
            if (!_isInitialized)
                return false;

            try
            {
                var xmRootElement = GetTargetRootElement(ref _source);
                if (xmRootElement != null)
                {
                    var xmlTarget=(XmlElement)xmRootElement.AppendChild(_source.CreateElement(_tegName)); //создаём новую запись в xml
                    CreateAttr(xmlTarget, _attrFileName, elementLocation);                //создаём атрибуты ресурса - расположение и имя файла .. и ID ресурса
                    CreateAttr(xmlTarget, _attrIdName, elementId);
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// The field changes only after the XML attribute was updated, so a file without a template
        /// attribute keeps both unchanged.
        /// </summary>
        public override bool ChangeTemplateLocation(string templateLocation)
        {
            if (!_isInitialized)
                return false;

            if (!ChangeRootAttr(_attrTemplateName, templateLocation))           //меняем имя шаблона в xml
                return false;

            _templateFileName = templateLocation;                        //меняем в системных переменных класса
            return true;
        }

        public override bool RemoveElementWithLocathion(string elementLocation)
        {
            if (!_isInitialized)
                return false;

            return RemoveElement(elementLocation, false);              //удаляем запись с требуемым файлом
        }

        public override bool RemoveElementWithId(string elementId)
        {
            if (!_isInitialized)
                return false;

            return RemoveElement(elementId,true);                   //удаляем запись с требуемым id ресурса
        }

        /// <summary>
        /// Null or empty names are skipped, so a caller can change one column at a time. On the
        /// first failure the method returns false, and names changed before it stay changed.
        /// </summary>
        public override bool ChangeColumnsNames(string itemColumnName, string partidaColumnName, string idColumnName, string unColumnName)
        {
            if (!_isInitialized)
                return false;

            if (itemColumnName != null)
                if (itemColumnName != "")
                {
                    if (!ChangeRootAttr(_attrItemColumnName, itemColumnName))           //меняем значения в xml
                        return false;
                    _itemColumnName = itemColumnName;                            //меняем значеня в системной переменной класса
                }

            if (partidaColumnName != null)
                if (partidaColumnName != "")
                {
                    if (!ChangeRootAttr(_attrPartidaColumnName, partidaColumnName))
                        return false;
                    _partidaColumnName = partidaColumnName;
                }

            if (idColumnName != null)
                if (idColumnName != "")
                {
                    if (!ChangeRootAttr(_attrIdColumnName, idColumnName))
                        return false;
                    _idColumnName = idColumnName;
                }

            if (unColumnName != null)
                if (unColumnName != "")
                {
                    if (!ChangeRootAttr(_attrUnColumnName, unColumnName))
                        return false;
                    _unColumnName = unColumnName;
                }
            return true;
        }

        /// <summary>
        /// The location is written first. If the isAutoSave attribute is then missing, the call
        /// returns false with the new location already applied while the flag keeps its old value.
        /// </summary>
        public override bool SetAutoSave(bool isAutoSave, string autoSaveLocation)
        {
            if (!_isInitialized)
                return false;

            if (autoSaveLocation == null)
                return false;

            if (!ChangeRootAttr(_attrAutoSaveLocation, autoSaveLocation))
                return false;
            _autoSaveLocation = autoSaveLocation;
            string strAutoSave = "0";
            if (isAutoSave)
                strAutoSave = "1";
            if (!ChangeRootAttr(_attrAutoSave, strAutoSave))
                return false;
            _autoSave = isAutoSave;
            return true;
        }

        /// <summary>
        /// Returns -1 before initialization and -2 if the two cached lists differ in length.
        /// </summary>
        public override int ElementsCount()
        {
            if (!_isInitialized)
                return -1;

            if (_fileNames.Count != _fileIds.Count)
                return -2;

            return _fileNames.Count;
        }

        public override string[] GetAllElementsLocations()
        {
            if (!_isInitialized)
                return null;

            // ToArray gives the caller a new array, so changes to it do not reach this object.
            return _fileNames.ToArray();
        }

        public override string[] GetAllElementsIds()
        {
            if (!_isInitialized)
                return null;

            return _fileIds.ToArray();
        }

        public override List<string> GetAllElementsLocationsAsList()
        {
            if (!_isInitialized)
                return null;

            // Returns the internal list itself, so changes made by the caller alter the cached
            // entries that the other getters read.
            return _fileNames;
        }

        public override List<string> GetAllElementsIdsAsList()
        {

            if (!_isInitialized)
                return null;

            return _fileIds;
        }        

        /// <summary>
        /// Returns the location of the first cached entry with this exact id, or null when the id
        /// is null or empty, or no entry matches.
        /// </summary>
        public override string GetElementLocation(string id)
        {
            if (!_isInitialized)
                return null;

            if (id==null)
                return null;

            if (id == "")
                return null;

            for (int i = 0; i < _fileIds.Count;i++)
                if (_fileIds[i] == id)
                return _fileNames[i];   //ищем и возвращаем нужный адрес спецификации
            return null;
        }     

        /// <summary>
        /// Indexes outside 0..Count-1 give null rather than an exception.
        /// </summary>
        public override string GetElementLocation(int index)
        {
            if (!_isInitialized)
                return null;

            if (index > -1 && index < _fileNames.Count)
                return _fileNames[index];

            return null;
        }

        public override string GetElementId(int index)
        {
            if (!_isInitialized)
                return null;

            if (index > -1 && index < _fileIds.Count)
                return _fileIds[index];

            return null;
        }

          /// <summary>
          /// Before initialization every getter below returns null, or false for isAutoSave, so
          /// callers cannot tell an unset value from an uninitialized object.
          /// </summary>
          public override string GetTemplateLocation()
        {
            if (!_isInitialized)
                return null;

            return _templateFileName;
        }

        /// <summary>
        /// This is also the path that Save writes to.
        /// </summary>
        public override string GetLastActiveResource()
        {
            if (!_isInitialized)
                return null;

            return _lastActiveResource;
        }

        public override string GetItemColumnName()
        {
            if (!_isInitialized)
                return null;

            return _itemColumnName;
        }

        public override string GetPartidaColumnName()
        {
            if (!_isInitialized)
                return null;

            return _partidaColumnName;
        }

        public override string GetIdColumnName()
        {
            if (!_isInitialized)
                return null;

            return _idColumnName;
        }

        public override string GetUnColumnName()
        {
            if (!_isInitialized)
                return null;

            return _unColumnName;
        }

        /// <summary>
        /// Returns false both when auto-save is off and when nothing has been read or created yet.
        /// </summary>
        public override bool isAutoSave()
        {
            if (!_isInitialized)
                return false;

            return _autoSave;
        }

        public override string GetAutoSaveLocation()
        {
            if (!_isInitialized)
                return null;

            return _autoSaveLocation;
        }
    }
}
