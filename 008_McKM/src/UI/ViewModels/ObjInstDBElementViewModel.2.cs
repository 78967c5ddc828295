/*
 * Wraps a database element in a view model that also carries one section character. Every other
 * constructor argument goes unchanged to the base view model. The display name is built from the
 * section character and the base Description, and any failure while building it is logged and
 * turns into an empty name.
 */
using System;
using System.Linq;
using System.Text;

namespace McKM.UI.ViewModels
{
    // Концепт сущности доступной пользователю как для создания, так и указанию на создание в отчетах

    public class ObjInstDBElementViewModel : dbElementViewModel
    {
        /// <summary>
        /// The constructor overwrites this default, so the space only holds before the assignment
        /// below runs.
        /// </summary>
        private char m_SectionSymbol = ' ';
        public ObjInstDBElementViewModel(
                long elemID, string strName, string strDescription, char sectionSymbol,
                GetRulesDelegate getRulesDelegate,
                SetSelectedDBElementViewModelDelegate setSelectedDBElemVM,
                SetContentStdItemDelegate setContentStdItemDelegate,
                GetSectionTypeDelegate getSectionTypeDelegate,
                CustomSelectionAfterInit customSelection = null)
            : base(elemID, strName, strDescription,
                  getRulesDelegate, setSelectedDBElemVM, setContentStdItemDelegate, getSectionTypeDelegate, customSelection)
        {
            m_SectionSymbol = sectionSymbol;
        }

        public char SectionSymbol
        {
            get
            {
                return m_SectionSymbol;
            }
        }

        /// <summary>
        /// Puts the section character, a space and Description together. For example, 'A' with
        /// "Pumps" gives "A Pumps".
        /// </summary>
        public override string DisplayName
        {
            get
            {
                try
                {
                    StringBuilder strb = new StringBuilder();
                    strb.Append(SectionSymbol.ToString()); strb.Append(" ");
                    strb.Append(Description);
                    return strb.ToString();
                }
                catch (Exception ex) { Pelvira.AplicationServices.McContext.DebugOutputMessage(ex); }
                // Reached only when building the name throws. The exception has already gone to
                // the debug output, so callers get an empty name instead of an exception.
                return string.Empty;
            }
        }
    }
}
