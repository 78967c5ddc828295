/*
 * Gives a database element view model a one-character section symbol and shows that symbol in
 * front of the element's description. The constructor passes everything except the symbol to the
 * base class and stores the symbol here. DisplayName reads the symbol and Description each time it
 * is requested.
 */
namespace McKM.UI.ViewModels
{
    public class ObjInstDBElementViewModel : dbElementViewModel
    {
        /// <summary>
        /// Only the constructor assigns this field in the code shown, so the symbol stays fixed for
        /// the object's lifetime.
        /// </summary>
        private char m_SectionSymbol = ' ';

        /// <summary>
        /// customSelection is optional and is passed to the base as null when omitted.
        /// </summary>
        public ObjInstDBElementViewModel(long elemID, string strName, string strComment, string strDescription, char sectionSymbol,
                                        dbElementViewModel.GetRulesDelegate getRulesDelegate,
                                        dbElementViewModel.SetSelectedDBElementViewModelDelegate setSelectedDBElemVM,
                                        dbElementViewModel.SetContentStdItemDelegate setContentStdItemDelegate,
                                        dbElementViewModel.GetSectionTypeDelegate getSectionTypeDelegate,
                                        dbElementViewModel.CustomSelectionAfterInit customSelection = null)
        : base (elemID, strName, strComment, strDescription, 
                getRulesDelegate,
                setSelectedDBElemVM,
                setContentStdItemDelegate,
                getSectionTypeDelegate,
                customSelection)
        {
            m_SectionSymbol = sectionSymbol;
        }
        public char SectionSymbol=> m_SectionSymbol;

        /// <summary>
        /// For example, symbol 'A' with Description "Pumps" gives "A Pumps", and the default blank
        /// symbol gives " Pumps".
        /// </summary>
        public override string DisplayName
        {
            get
            {
                try
                {
                    var retValue = new System.Text.StringBuilder();
                    retValue.Append(SectionSymbol.ToString());
                    retValue.Append(" ");
                    retValue.Append(Description);
                    return retValue.ToString();
                }
                catch (System.Exception ex)
                {
                    // Any exception while building the text is logged, and an empty name is
                    // returned instead of throwing from the getter.
                    Pelvira.ApplicationServices.McContext.DebugOutputMessage(ex);
                    return string.Empty;
                }
            }
        }
    }
}
