using Pelvira.Architecture.Persistance;
using System;

namespace Pelvira.Architecture {
    /// <summary>
    /// Настройки документа.
    /// </summary>
    internal class DocumentSettingsNode : ArchNodeBase {
        /// <summary>
        /// Конструктор созданного ранее узла.
        /// </summary>
        /// <param name="nodeStorage">Хранилище данных узла.</param>
        public DocumentSettingsNode(INodeStorage nodeStorage) : base(nodeStorage) {
        }

        /// <summary>
        /// Создать узел.
        /// </summary>
        public DocumentSettingsNode(ProjectOptionsNode parent) : base(parent) {
        }

        /// <summary>
        /// Идентификатор документа.
        /// </summary>
        public Guid DocumentId {
            // Throws if the property was never set, because new Guid(null) rejects a null string.
            // The value is read back from the upper-case form written by the setter.
            get { return new Guid(GetProperty<string>("docId", null)); }
            // Stored upper-case, so two writes of the same Guid always produce the same stored
            // text.
            set { SetProperty("docId", value.ToString().ToUpper()); }
        }
    }
}
