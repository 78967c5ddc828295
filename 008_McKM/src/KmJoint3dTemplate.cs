/*
 * Stores and loads 3D-joint templates as database elements of one fixed data type, kept in a
 * subfolder of the root folder that is created on first access. Each element carries a preview
 * image and two binary documents found by system name. One document holds the name and category,
 * written inside a versioned stream block. The other holds the generating code bytes as they are.
 * GetTemplatesFromDB opens a connection, finds or creates the folder, filters its elements by data
 * type and turns each one into a template through FromDBElement, skipping any that return null;
 * ToDBElement does the reverse on an element the caller supplies.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using Pelvira;
using Pelvira.DataServices;
using Pelvira.Graphics;

namespace McKM
{
    /// <summary>
    /// Шаблон 3D-соединения
    /// </summary>
    public sealed class KmJoint3dTemplate
    {
        #region *** Свойства ***

        #region *** DbId ***
        /// <summary>
        /// Тип данных для шаблонов 3D-соединений в БД MultiCAD
        /// </summary>
        public const int JointTemplateDBDataType = 910;

        /// <summary>
        /// Идентификатор шаблона в БД
        /// </summary>
        public long DbId
        {
            // There is no setter; only FromDBElement assigns this from the element ID, so a
            // template made with the constructor reports 0.
            get { return _dbId; }
        }
        #endregion

        #region *** Name ***
        /// <summary>
        /// Наименование шаблона
        /// </summary>
        public string Name
        {
            // Name and Category pass through to the description object that ToDBElement
            // serializes; both are null on a freshly constructed template.
            get { return _description.Name; }
            set { _description.Name = value; }
        }
        #endregion

        #region *** Category ***
        /// <summary>
        /// Категория шаблона
        /// </summary>
        public string Category
        {
            get { return _description.Category; }
            set { _description.Category = value; }
        }
        #endregion

        #region *** Data ***
        /// <summary>
        /// Породивший код (команда) с его параметрами
        /// </summary>
        public byte[] Data
        {
            // The setter stores the caller's array reference itself; ToDBElement refuses to write
            // while it is null, and FromDBElement rejects elements that lack it.
            get { return _data; }
            set { _data = value; }
        }
        #endregion

        #region *** Preview ***
        /// <summary>
        /// Изображение предварительного просмотра 
        /// </summary>
        public McCxImage Preview
        {
            get { return _preview; }
            set { _preview = value; }
        }
        #endregion

        #region *** Database ***

        #region *** DataDocumentName ***
        /// <summary>
        /// Код (команда) с параметрами, породившая шаблон 
        /// </summary>
        private const string DataDocumentName = "Data";
        #endregion

        #region *** DescriptionDocumentName ***
        /// <summary>
        /// Наименование и категория шаблона 
        /// </summary>
        private const string DescriptionDocumentName = "Description";
        #endregion

        #endregion

        #endregion

        #region *** Поля ***

        /// <summary>
        /// Идентификатор шаблона в БД
        /// </summary>
        private long _dbId;

        /// <summary>
        /// Наименование и категория шаблона
        /// </summary>
        private readonly JointDescription _description = new JointDescription();

        /// <summary>
        /// Породивший код шаблона (команда) с его параметрами
        /// </summary>
        private byte[] _data;

        /// <summary>
        /// Изображение предварительного просмотра 
        /// </summary>
        private McCxImage _preview;

        #endregion

        #region *** Методы ***

        #region *** Конструкторы ***
        /// <summary>
        /// Конструктор
        /// </summary>
        public KmJoint3dTemplate()
        {
        }
        #endregion

        #region *** GetTemplatesDefaultFolder ***
        /// <summary>
        /// Папка со шаблонами 3d-соединений в БД
        /// </summary>
        public static Folder GetTemplatesDefaultFolder(Connection dbConnection)
        {
            // A missing connection or root yields null, which GetTemplatesFromDB turns into an
            // empty list.
            if (dbConnection == null)
                return null;

            Folder rootFolder = dbConnection.GetRoot();
            if (rootFolder == null)
                return null;

            // Проверим, есть ли у корневой папки нужная подпапка со шаблонами 3d-соединений
            Folder environmentFolder = rootFolder.GetSubFolder("SomeTemplates");
            // An existing subfolder is returned unchanged, so repeated calls do not create
            // duplicates.
            if (environmentFolder != null)
                return environmentFolder;

            // Если папки нет, создадим её
            environmentFolder = rootFolder.CreateSubFolder("SomeTemplates");
            // Update stores the new folder so that later calls find it through GetSubFolder
            // instead of creating another.
            environmentFolder.Update();
            return environmentFolder;
        }
        #endregion

        #region *** FromDBElement ***
        /// <summary>
        /// Создаёт шаблон по его данным в БД
        /// </summary>
        /// <param name="dbElement">Представление шаблона в БД</param>
        /// <returns>Созданный шаблон или null, если объект не удалось прочитать</returns>
        public static KmJoint3dTemplate FromDBElement(Element dbElement)
        {
            // Elements of any other data type are rejected before their documents are read, so
            // callers can pass arbitrary elements and get null for non-templates.
            if (dbElement == null || dbElement.DataType != JointTemplateDBDataType)
                return null;

            ICollection<Document> dbDocuments = dbElement.GetDocuments();
            if (dbDocuments == null)
                return null;

            KmJoint3dTemplate result = new KmJoint3dTemplate();
            result._dbId = dbElement.ID;
            // The preview is taken as returned; a template without one is still accepted.
            result._preview = dbElement.GetPreview();
            foreach (var dbDoc in dbDocuments)
            {
                // Documents whose system name matches neither constant are ignored; if two share a
                // name, the one read later overwrites the earlier result.
                switch (dbDoc.SysName)
                {
                    // Информационная запись
                    case DescriptionDocumentName:
                        // The boolean from Read is not checked here, so a description that fails
                        // to parse does not reject the template; Name and Category keep whatever
                        // was assigned before the failure.
                        using (McStream stream = McStream.FromByteArray(dbDoc.BinaryData))
                        {
                            result._description.Read(stream);
                        }
                        break;

                    // Данные породившего кода (команды)
                    case DataDocumentName:
                        result._data = dbDoc.BinaryData;
                        break;
                }
            }
            // Only the data document is required; without a description document Name and Category
            // stay null but the template is still returned.
            if (result._data == null)
                return null;

            return result;
        }
        #endregion

        #region *** GetTemplatesFromDB ***
        /// <summary>
        /// Возвращает все шаблоны 3D-соединений, имеющиеся в БД
        /// </summary>
        public static List<KmJoint3dTemplate> GetTemplatesFromDB()
        {
            List<KmJoint3dTemplate> result = new List<KmJoint3dTemplate>();
            // The using block disposes the connection on every return path, including the two
            // early ones below.
            using (Connection dbConnection = new Connection())
            {
                Folder folder = GetTemplatesDefaultFolder(dbConnection);
                if (folder == null)
                    return result;

                ElementFilter filter = new ElementFilter();
                // The filter narrows the query to template elements; FromDBElement still checks
                // the type again for each element.
                filter.DataType = KmJoint3dTemplate.JointTemplateDBDataType;
                ICollection<Element> dbElements = folder.GetElements(filter);
                if (dbElements == null)
                    return result;
                foreach (var dbElement in dbElements)
                {
                    KmJoint3dTemplate template = KmJoint3dTemplate.FromDBElement(dbElement);
                    if (template != null)
                        result.Add(template);
                }
            }
            return result;
        }
        #endregion

        #region *** ToDBElement ***
        /// <summary>
        /// Записывает внутреннее представление шаблона в элемент базы данных
        /// </summary>
        /// <param name="dbElement">Элемент, который необходимо заполнить данными</param>
        /// <returns>true = запись выполнена успешно</returns>
        public bool ToDBElement(Element dbElement)
        {
            // Returning here happens before the element is touched, so a template without data
            // leaves the element unmodified.
            if (dbElement == null || _data == null)
                return false;

            // Type, custom type and preview are assigned first; if a later step returns false
            // these assignments stay on the element, but none of the Update calls below are
            // reached.
            dbElement.DataType = KmJoint3dTemplate.JointTemplateDBDataType;
            dbElement.CustomType = ElementCustomType.Custom;
            dbElement.SetPreview(Preview);

            Document documentDescription = dbElement.GetDocumentBySysName(DescriptionDocumentName);
            // An existing document is reused, so saving the same template twice keeps one
            // description document rather than adding a second.
            if (documentDescription == null)
                documentDescription = dbElement.CreateDocument(DescriptionDocumentName, Document.DocType.Binary);
            if (documentDescription == null)
                return false;
            // The description is serialized into an in-memory stream and copied out as a byte
            // array, which becomes the document's binary content.
            using (McStream stream = new McStream(McStream.ContentType.PlatformDependent))
            {
                if (!_description.Write(stream))
                    return false;
                documentDescription.BinaryData = stream.ToByteArray();
            }

            Document documentData = dbElement.GetDocumentBySysName(DataDocumentName);
            if (documentData == null)
                documentData = dbElement.CreateDocument(DataDocumentName, Document.DocType.Binary);
            if (documentData == null)
                return false;
            documentData.BinaryData = _data;

            // Both documents and the element are persisted only after both documents have been
            // filled; any earlier false return skips all three updates.
            documentDescription.Update();
            documentData.Update();
            dbElement.Update();
            return true;
        }
        #endregion

        #endregion

        #region *** Вложенные классы ***

        /// <summary>
        /// Наименование и категория шаблона
        /// </summary>
        private class JointDescription
        {
            #region *** Поля ***
            /// <summary>
            /// Наименование шаблона
            /// </summary>
            public string Name;

            /// <summary>
            /// Категория шаблона
            /// </summary>
            public string Category;
            #endregion

            #region *** Методы ***
            /// <summary>
            /// Only major version 1 is accepted, with any minor version; for example a block tagged
            /// 1.0 or 1.3 is read, while 2.0 returns false. Fields are read in the order Write puts
            /// them, Name then Category, and a false result may leave Name already assigned.
            /// </summary>
            public bool Read(McStream stream)
            {
                if (stream == null)
                    return false;

                short major;
                short minor;
                if (!stream.ReadVersionBlockStart(out major, out minor))
                    return false;
                if (major != 1)
                    return false;
                if (!stream.GetString(out this.Name))
                    return false;
                if (!stream.GetString(out this.Category))
                    return false;
                if (!stream.ReadVersionBlockEnd())
                    return false;
                return true;
            }

            /// <summary>
            /// Every block is tagged 1.0, and the field order here must match Read; changing the
            /// layout means changing both methods and the major-version check together.
            /// </summary>
            public bool Write(McStream stream)
            {
                if (stream == null)
                    return false;

                if (!stream.WriteVersionBlockStart(1, 0))
                    return false;
                if (!stream.PutString(this.Name))
                    return false;
                if (!stream.PutString(this.Category))
                    return false;
                if (!stream.WriteVersionBlockEnd())
                    return false;
                return true;
            }
            #endregion
        }
        #endregion
    }
}
