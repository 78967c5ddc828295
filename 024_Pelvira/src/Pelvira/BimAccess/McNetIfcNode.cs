using System;
using System.Collections.Generic;
using Pelvira.Bim;

namespace Pelvira.BimAccess
{
    /// <summary>
    /// Структура, хранящая описание узла модели
    /// </summary>
    public class McNetIfcNode
    {
        private Guid _Id;
        private string _Name;
        private string _IfcStrType;
        private List<int> _ChildrenIndices;
        private long _Handle;
        private ArchData _ArchData;

        /// <summary>
        /// Конструктор
        /// </summary>
        public McNetIfcNode()
        {
            // A fresh node has an empty Guid, empty name and type, no children, handle 0 and no
            // architecture data; callers fill these through the setters.
            _Id = Guid.Empty;
            _Name = "";
            _IfcStrType = "";
            // ChildrenIndices holds integer positions rather than node references, so they are
            // only meaningful relative to whatever list the nodes are stored in.
            _ChildrenIndices = new List<int>();
            _Handle = 0;
            _ArchData = null;
        }

        /// <summary>
        /// Guid узла
        /// </summary>
        public Guid Id
        {
            set { _Id = value; }
            get { return _Id; }
        }

        /// <summary>
        /// Имя узла
        /// </summary>
        public string Name
        {
            set { _Name = value; }
            get { return _Name; }
        }

        /// <summary>
        /// Тип узла
        /// </summary>
        public string IfcType
        {
            set { _IfcStrType = value; }
            get { return _IfcStrType; }
        }

        /// <summary>
        /// Дочерние узлы данного узла модели
        /// </summary>
        public List<int> ChildrenIndices
        {
            // The setter replaces the list outright and accepts null, so readers cannot assume the
            // list is always non-null.
            set { _ChildrenIndices = value; }
            get { return _ChildrenIndices; }
        }

        /// <summary>
        /// Ассоциированный с данным узлом, хэндл в базе чертежа
        /// </summary>
        public long Handle
        {
            set { _Handle = value; }
            get { return _Handle; }
        }

        /// <summary>
        /// Архитектурный элемент, хранящийся в данном узле. Null если узел не содержит архитектурных элементов.
        /// </summary>
        public ArchData Architecture
        {
            set { _ArchData = value; }
            get { return _ArchData; }
        }
    }
}
