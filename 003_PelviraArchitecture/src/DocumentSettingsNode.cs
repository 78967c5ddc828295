/*
 * Holds per-document settings; DocumentId is persisted as an upper-case GUID string under the
 * docId key and parsed again on every read.
 */
using System;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    internal class DocumentSettingsNode : ArchNodeBase
    {
        private const string DocumentIdKey = "docId";

        public DocumentSettingsNode(IHierarchycalRepository nodeRepository) : base(nodeRepository)
        {
        }

        public DocumentSettingsNode(ProjectOptionsNode parent) : base(parent)
        {
        }

        public Guid DocumentId
        {
            get
            {
                // No default is given, so the stored value must be GUID text; new Guid throws on
                // null or on any other text.
                var strValue = GetPrjProperty<string>(DocumentIdKey, null);
                return new Guid(strValue);
            }
            set { SetPrjProperty(DocumentIdKey, value.ToString().ToUpper()); }
        }
    }
}
