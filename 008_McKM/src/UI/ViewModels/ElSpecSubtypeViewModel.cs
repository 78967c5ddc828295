/*
 * View model for a subtype node under a section. It copies references, order and local names from
 * a SubtypeReference, looking the names up in the specification types. The constructor and the
 * public Update share _Update, but only Update may commit the edit, and only when the order
 * changes.
 */
namespace McKM.UI.ViewModels
{
    public class ElSpecSubtypeViewModel : ElSpecBaseNodeViewModel
    {
        private string m_TypeRef;
        private string m_SubtypeRef;
        private string m_SectionRef;

        public ElSpecSubtypeViewModel(ElSpecSectionViewModel parent, RfElsSpecSetup.SubtypeReference subtypeRef, RfSpecificationTypes specTypes)
        {
            m_Parent = parent;

            // false keeps the constructor from calling CommitEdit while the node is not yet in its
            // parent's view.
            _Update(subtypeRef, specTypes, false);

            return;
        }


        /// <summary>
        /// The reference getters never return null; they return an empty string until a reference
        /// with values has been applied.
        /// </summary>
        public string TypeRef { get { return m_TypeRef ?? string.Empty; } }

        public string SubtypeRef { get { return m_SubtypeRef ?? string.Empty; } }

        public string SectionRef { get { return m_SectionRef ?? string.Empty; } }


        public override void CommitEdit()
        {
            if (Parent is ElSpecSectionViewModel parentSection)
            {
                // EditItem followed by CommitEdit makes the parent's collection view re-apply
                // sorting and filtering to this item, so a changed Order takes effect in the list.
                parentSection.ElSpecSubtypesCollView?.EditItem(this);
                parentSection.ElSpecSubtypesCollView?.CommitEdit();
            }

            return;
        }

        public void Update(RfElsSpecSetup.SubtypeReference subtypeRef, RfSpecificationTypes specTypes)
        {
            _Update(subtypeRef, specTypes, true);

            return;
        }

        private void _Update(RfElsSpecSetup.SubtypeReference subtypeRef, RfSpecificationTypes specTypes, bool bCallCommitEdit)
        {
            bool bChanged = false;

            string sLocalName = string.Empty;
            string sParentLocalName = string.Empty;
            // Order falls back to 0 when subtypeRef is null, so a node that had an order is then
            // treated as changed.
            int order = 0;
            if (subtypeRef != null)
            {
                m_SubtypeRef = subtypeRef.SubtypeRef;
                m_SectionRef = subtypeRef.SectionRef;
                order = subtypeRef.Order;

                if (subtypeRef.Parent != null)
                {
                    m_TypeRef = subtypeRef.Parent.TypeRef;
                }

                // Both names stay empty when Parent is null: the subtype's data is found through
                // its parent type.
                if (specTypes != null && subtypeRef.Parent != null)
                {
                    sLocalName = subtypeRef.GetSubtypeData(specTypes).m_sLocalName;
                    sParentLocalName = subtypeRef.Parent.GetTypeData(specTypes).m_sLocalName;
                }
            }

            // Names are always overwritten, even with empty strings, but they never set bChanged.
            m_LocalName = sLocalName;
            m_ParentTypeLocalName = sParentLocalName;

            // Only an order change sets bChanged; for example, Order 2 updated to 3 triggers a
            // commit, while equal orders with new names do not.
            if (Order != order)
            {
                Order = order;

                bChanged = true;
            }

            if (bCallCommitEdit && bChanged)
                CommitEdit();

            return;
        }
    }
}
