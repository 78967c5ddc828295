using System;

namespace Pelvira.BimAccess
{
    /// <summary>
    /// Локатор элемента IFC внутри чертежа
    /// </summary>
    public class McIfcNodeDescriptor
    {
        private McObjectId _IdDoc;
        private string _IfcFilepath;
        private Guid _IdNode;

        /// <summary>
        /// Конструктор
        /// </summary>
        public McIfcNodeDescriptor(McObjectId idDoc, string IfcFilepath, Guid idNode)
        {
            _IdDoc = idDoc;
            _IdNode = idNode;
            _IfcFilepath = IfcFilepath;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public McIfcNodeDescriptor()
        {
            // The default locator points at no drawing, no node and an empty path until the
            // setters are used.
            McObjectId absentId = McObjectId.Null;
            _IdDoc = absentId;
            _IdNode = Guid.Empty;
            _IfcFilepath = "";
        }

        /// <summary>
        /// чертеж, содержащий тип
        /// </summary>
        public McObjectId IdDoc
        {
            set { _IdDoc = value; }
            get { return _IdDoc; }
        }

        /// <summary>
        /// Путь к IFC-файлу
        /// </summary>
        public string IfcFilepath
        {
            set { _IfcFilepath = value; }
            get { return _IfcFilepath; }
        }

        /// <summary>
        /// Код узла модели IFC
        /// </summary>
        public Guid IdNode
        {
            set { _IdNode = value; }
            get { return _IdNode; }
        }
    }
}
