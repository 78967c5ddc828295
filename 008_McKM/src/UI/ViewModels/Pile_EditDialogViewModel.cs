/*
 * Builds the pile dialog's state once, in the constructor: one list of standard-part view models
 * taken from the metal and reinforced-concrete pile tables, the piles' content property, and a
 * position property backed by a list of position items. SetContentStdItem is handed to each part
 * as its callback; it writes the part and the parameter code into the piles and then rebuilds the
 * positions. A change of the position property also rebuilds them. Only the first pile decides
 * which group's meta piles are listed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Pelvira;
using Pelvira.Objects;
using McKM.UI.Models;

namespace McKM.UI.ViewModels
{
    /// <summary>
    /// The edit dialog of piles: the pile's standard part and size picked in the tables of the
    /// pile parts (metal and reinforced concrete, by the piles' selection rules), its position
    /// among the project's meta piles (or a new mark), and the insertion options.
    /// </summary>
    public class Pile_EditDialogViewModel : KmInsertionDialogViewModel, IDBElementsDialog
    {
        /// <summary>
        /// Both constants go to the base constructor, which makes the help and options commands of
        /// the left bottom tool bar from them.
        /// </summary>
        private const string HELP_ID = "MCS_HELP_KM_PILE_DIALOG";
        private const string OPTIONS_ID = "33200";

        private readonly KmPileInst[] m_objects;
        private readonly KmMetaPile m_NewPositionMetaPile;
        private readonly KmObject.SelRules m_rules;
        private readonly KmPiles_ContentProperty m_ContentProperty;
        private readonly ObservableCollection<dbElementViewModel> m_StdParts = new ObservableCollection<dbElementViewModel>();
        private readonly ObservableCollection<PositionComboboxItemViewModel> m_Positions = new ObservableCollection<PositionComboboxItemViewModel>();
        private dbElementViewModel m_SelectedStdPartInFilter;
        private bool m_bDisplayOnlyMetaPileProperties;

        public Pile_EditDialogViewModel(KmPileInst pile, KmMetaPile newPositionMetaPile, bool bIsInitialEdit)
            : base(bIsInitialEdit, HELP_ID, OPTIONS_ID)
        {
            m_objects = new KmPileInst[] { pile };
            m_NewPositionMetaPile = newPositionMetaPile;
            m_ContentProperty = new KmPiles_ContentProperty(m_objects);
            // Without a current project m_rules stays null, and the parts then get null when they
            // read it through their rules getter.
            if (KmProject.TryGetCurrent() != null)
                m_rules = KmObject.SelRules.ReadPilesFromTechCache();

            // The metal table is read first and the reinforced-concrete one second, and their
            // parts go into one list in that order; a table that the cache returns as null adds
            // nothing.
            foreach (int techFilterIndex in new[] { KmPileInst.TechFilterIndex_Pile_M, KmPileInst.TechFilterIndex_Pile_RF })
            {
                Dictionary<long, KmDbElementInfo> elements = KmMain.ParametricCache.GetElements4Section(techFilterIndex, true);
                if (elements == null)
                    continue;
                foreach (KeyValuePair<long, KmDbElementInfo> element in elements)
                {
                    // Each part gets a getter for the rules, a lambda that makes a given part view
                    // model the SelectedStdPartInFilter, and SetContentStdItem for the sizes
                    // picked in it.
                    m_StdParts.Add(new dbElementViewModel(element.Key, element.Value.Name, element.Value.Description,
                        () => m_rules, elemVM => SelectedStdPartInFilter = elemVM, SetContentStdItem));
                }
            }

            // The position property has to exist before the positions are first built, because
            // Update_Positions refreshes it at its end.
            PositionProperty = new PilePosition_PropertyViewModel(this,
                new Multi_IMcDynamicProperties_Objects_Property(m_objects, "prtpos"), value => Update_Positions());
            Update_Positions();
            SelectContentInStdParts();
            ReadPropertiesFromRegistry();
        }

        #region Properties

        /// <summary>Only the meta pile's properties are edited (from the project manager).</summary>
        public bool DisplayOnlyMetaPileProperties
        {
            get { return m_bDisplayOnlyMetaPileProperties; }
            set
            {
                if (value == m_bDisplayOnlyMetaPileProperties)
                    return;
                m_bDisplayOnlyMetaPileProperties = value;
                NotifyPropertyChanged(() => DisplayOnlyMetaPileProperties);
            }
        }

        public dbElementViewModel SelectedStdPartInFilter
        {
            get { return m_SelectedStdPartInFilter; }
            set
            {
                if (value == m_SelectedStdPartInFilter)
                    return;
                // The previously selected part is unmarked without its popup, so it does not stay
                // marked.
                if (m_SelectedStdPartInFilter != null)
                    m_SelectedStdPartInFilter.SelectWithoutShowPopup(false);
                m_SelectedStdPartInFilter = value;
                NotifyPropertyChanged(() => SelectedStdPartInFilter);
            }
        }

        public KmObject.SelRules Rules
        {
            get { return m_rules; }
        }

        /// <summary>The meta piles of the pile's group and type, and the new mark when one pile is edited.</summary>
        public ObservableCollection<PositionComboboxItemViewModel> Positions
        {
            get { return m_Positions; }
        }

        public PilePosition_PropertyViewModel PositionProperty { get; }

        #endregion

        /// <summary>
        /// The size picked in a pile part's table: the piles take the part, the row's parameter code
        /// and the size's designation.
        /// </summary>
        public void SetContentStdItem(long elemID, string strParamCode)
        {
            string strTypeDim = new StdItemViewModel(KmObject.KmCompositeSectionType.kUndef, elemID, strParamCode, null, false).Designation;
            // The parameter code reaches the piles only when the content property accepts the part
            // and its designation; the positions are rebuilt either way.
            if (m_ContentProperty.TryToSetValue(elemID, strTypeDim))
            {
                foreach (KmPileInst pile in m_objects)
                    pile.SetParamCodes(strParamCode, true);
            }
            Update_Positions();
        }

        /// <summary>Selects the piles' part in the list.</summary>
        private void SelectContentInStdParts()
        {
            long pileID;
            string strTypeDim;
            // Nothing is marked while the piles have different parts or no part can be read; a
            // part that is missing from the list is skipped as well.
            if (m_ContentProperty.AreValuesDifferent || !m_ContentProperty.GetValue(out pileID, out strTypeDim))
                return;
            dbElementViewModel elemVM = m_StdParts.FirstOrDefault(e => e.ElementID == pileID);
            if (elemVM == null)
                return;
            elemVM.SelectWithoutShowPopup(true);
        }

        private void Update_Positions()
        {
            m_Positions.Clear();
            KmPileInst pile = m_objects[0];
            KmMetaPile metaPile = pile.MetaPile;
            // A pile without a meta pile takes the working group of the current project; with no
            // project, only the new mark can be listed.
            KmGroup group = metaPile != null ? metaPile.HostGroup : KmProject.TryGetCurrent()?.GetWorkingGroup(true, KmProject.PrjType.KM);
            if (group != null)
            {
                foreach (IKmGenericMetaObj mo in group.GetContainingKmMetaObjects("metapiles", "metapile", pile.ObjTypeID))
                {
                    // The meta pile that stands for the new mark is left out here, so it appears
                    // once, as the new-mark entry at the end.
                    if (m_NewPositionMetaPile == null || m_NewPositionMetaPile.ID != ((KmMetaPile)mo).ID)
                        m_Positions.Add(new PositionComboboxItemViewModel(mo));
                }
            }
            if (m_objects.Length == 1)
                m_Positions.Add(new NewPositionComboboxItemViewModel(m_NewPositionMetaPile));
            // The position property is told to update against the rebuilt list.
            PositionProperty?.Update();
        }

    }
}
