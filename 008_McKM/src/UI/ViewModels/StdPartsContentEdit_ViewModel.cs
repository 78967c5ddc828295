using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Pelvira;
using Pelvira.Objects;
using Pelvira.Wpf.ViewModels;
using Renlelia.Settings;
using McKM.UI.Models;

namespace McKM.UI.ViewModels
{
    /// <summary>
    /// Base of the edit dialogs of objects made of a standard part (profiles, plates, piles, bars):
    /// the edited objects, whether they are being placed (initial edit), the content (the part and
    /// its size) and material properties, the list of standard parts of the dialog's section with
    /// their tables of sizes (IDBElementsDialog), the history of the sizes used in the project,
    /// the commands of the left bottom tool bar and the dialog's registry key.
    /// </summary>
    public abstract class StdPartsContentEdit_ViewModel : ValidatingViewModel, IDBElementsDialog
    {
        protected IMcDynamicProperties[] m_objects;
        protected List<ICommand> m_LeftBottomToolbar_Commands = new List<ICommand>();

        private readonly bool m_bIsInitialEdit;
        private readonly string m_strRegistryFolder;
        private readonly KmObject.SelRules m_rules;
        private readonly ObservableCollection<dbElementViewModel> m_FilteredStdParts = new ObservableCollection<dbElementViewModel>();
        private readonly ObservableCollection<StdItemViewModel> m_ContentHistory = new ObservableCollection<StdItemViewModel>();
        private dbElementViewModel m_SelectedStdPartInFilter;
        private Multi_IMcDynamicProperties_Objects_ContentProperty_ViewModel m_ContentProperty;
        private KmMultiObjectsPropertyViewModel m_MaterialProperty;

        /// <param name="strRegistryFolder">the key under the dialog's own where its settings are kept (empty for the dialog's key)</param>
        protected StdPartsContentEdit_ViewModel(IMcDynamicProperties[] objects, bool bIsInitialEdit, string strRegistryFolder)
        {
            m_objects = objects;
            m_bIsInitialEdit = bIsInitialEdit;
            m_strRegistryFolder = strRegistryFolder;
            // The tables of sizes are offered only with a project, whose cache holds the rules.
            if (KmProject.TryGetCurrent() != null)
                m_rules = KmObject.SelRules.ReadFromTechCache();
        }

        /// <summary>
        /// Makes the properties of the edited objects and fills the history and the list of
        /// standard parts (with the part of the current content selected); the derived dialog calls
        /// it once its own fields are set.
        /// </summary>
        protected void InitializeContent()
        {
            CreateProperties(m_objects);
            ReadContentHistory();
            UpdateFilterdStdParts();
            ReadContentStdParts(false);
        }

        #region Properties

        /// <summary>The objects are being placed: the dialog opens before their first insertion.</summary>
        public bool IsInitialEdit
        {
            get { return m_bIsInitialEdit; }
        }

        public int EditObjectsCount
        {
            get { return m_objects != null ? m_objects.Count() : 0; }
        }

        public IEnumerable<ICommand> LeftBottomToolbar_Commands
        {
            get { return m_LeftBottomToolbar_Commands; }
        }

        public abstract string HelpID { get; }

        public abstract string OptionsID { get; }

        /// <summary>The standard part of the objects and its size.</summary>
        public Multi_IMcDynamicProperties_Objects_ContentProperty_ViewModel ContentProperty
        {
            get { return m_ContentProperty; }
        }

        public KmMultiObjectsPropertyViewModel MaterialProperty
        {
            get { return m_MaterialProperty; }
        }

        /// <summary>The sizes used before in the project, the latest first (and the objects' own size).</summary>
        public ObservableCollection<StdItemViewModel> ContentHistory
        {
            get { return m_ContentHistory; }
        }

        public KmObject.SelRules Rules
        {
            get { return m_rules; }
        }

        public dbElementViewModel SelectedStdPartInFilter
        {
            get { return m_SelectedStdPartInFilter; }
            set
            {
                if (value == m_SelectedStdPartInFilter)
                    return;
                if (m_SelectedStdPartInFilter != null)
                    m_SelectedStdPartInFilter.SelectWithoutShowPopup(false);
                m_SelectedStdPartInFilter = value;
                NotifyPropertyChanged(() => SelectedStdPartInFilter);
            }
        }

        /// <summary>
        /// The values of the objects' parametric part that a new size keeps (the values the user
        /// set on the part, which its table does not give); none by default.
        /// </summary>
        protected virtual List<string> McParamObjRef_ValsToCache
        {
            get { return null; }
        }

        #endregion

        #region What the dialogs give

        /// <summary>The standard parts of the dialog's section, and the character shown before each.</summary>
        protected abstract bool GetElements(out Dictionary<long, KmDbElementInfo> elements, out char symbol);

        /// <summary>The name of the project's node that keeps the history of the dialog's sizes.</summary>
        protected abstract string GetHistoryNodeSystemName();

        protected abstract Multi_IMcDynamicProperties_Objects_ContentProperty_ViewModel GetContentProperty_ViewModel();

        protected abstract KmMultiObjectsProperty GetMaterialProperty();

        /// <summary>Makes the properties of the edited objects (the content and material here).</summary>
        protected virtual void CreateProperties(IMcDynamicProperties[] objects)
        {
            m_ContentProperty = GetContentProperty_ViewModel();
            KmMultiObjectsProperty material = GetMaterialProperty();
            m_MaterialProperty = material != null ? new KmMultiObjectsPropertyViewModel(material, string.Empty) : null;
            NotifyPropertyChanged(() => ContentProperty);
            NotifyPropertyChanged(() => MaterialProperty);
        }

        /// <summary>The content changed: its material follows.</summary>
        protected virtual void On_Content_Changed()
        {
            MaterialProperty?.Update();
            NotifyPropertyChanged(() => MaterialProperty);
            NotifyPropertyChanged(() => ContentProperty);
        }

        /// <summary>What the dialog does after a size was picked in a table (nothing by default).</summary>
        public virtual void OnSetContentStdItem(long elemID, string strParamCode)
        {
        }

        /// <summary>Picks values in the columns of a part whose table was just opened; nothing by default.</summary>
        protected virtual bool Popup_CustomSelection(dbElementViewModel selectedElem, List<ColumnViewModel> columns)
        {
            return false;
        }

        /// <summary>The section type of the parts listed (none by default).</summary>
        protected virtual KmObject.KmCompositeSectionType GetStdPartsSectionType()
        {
            return KmObject.KmCompositeSectionType.kUndef;
        }

        #endregion

        #region Standard parts

        /// <summary>Lists the standard parts of the dialog's section anew.</summary>
        protected void UpdateFilterdStdParts()
        {
            SelectedStdPartInFilter = null;
            m_FilteredStdParts.Clear();

            Dictionary<long, KmDbElementInfo> elements;
            char symbol;
            if (!GetElements(out elements, out symbol) || elements == null)
                return;
            foreach (KeyValuePair<long, KmDbElementInfo> element in elements)
            {
                m_FilteredStdParts.Add(new ObjInstDBElementViewModel(element.Key, element.Value.Name, element.Value.Description, symbol,
                    () => m_rules, elemVM => SelectedStdPartInFilter = elemVM, SetContentStdItem,
                    GetStdPartsSectionType, Popup_CustomSelection));
            }
        }

        /// <summary>Selects the part of the objects' content in the list, with its size in the columns.</summary>
        protected void ReadContentStdParts(bool bShowPopup)
        {
            StdItemViewModel item = ContentProperty?.Value;
            if (item != null)
                SelectInFilteredStdParts(bShowPopup, item.ElementID, item.PrmCodes, false);
            else
                SelectedStdPartInFilter = null;
        }

        /// <summary>
        /// Selects the part of the element in the list (opening its table when asked) with the row
        /// of the parameter code in its columns; with bSetContent, the size becomes the content.
        /// </summary>
        public void SelectInFilteredStdParts(bool bShowPopup, long elemID, string strParamCode, bool bSetContent)
        {
            dbElementViewModel elemVM = m_FilteredStdParts.FirstOrDefault(e => e.ElementID == elemID);
            if (elemVM == null)
            {
                SelectedStdPartInFilter = null;
                return;
            }
            if (bShowPopup)
                elemVM.IsSelected = true;
            else
                elemVM.SelectWithoutShowPopup(true);
            elemVM.SetParamCode(strParamCode);
            if (bSetContent)
                SetContentStdItem(elemID, strParamCode);
        }

        /// <summary>
        /// The size picked in a part's table becomes the objects' content (keeping the values that
        /// McParamObjRef_ValsToCache names), with the current material.
        /// </summary>
        public void SetContentStdItem(long elemID, string strParamCode)
        {
            StdItemViewModel item = new StdItemViewModel(KmMain.ParametricCache.GetSectionType(elemID), elemID, strParamCode,
                MaterialProperty?.Value as string, false);

            List<string> valsToCache = McParamObjRef_ValsToCache;
            McParametricObject current = ContentProperty?.Value?.ParametricObject;
            McParametricObject picked = item.ParametricObject;
            if (valsToCache != null && current != null && picked != null)
            {
                foreach (string name in valsToCache)
                {
                    ExValue value = current.Public.FirstOrDefault(v => v.Name == name);
                    if (value != null)
                        picked.Change(value, false);
                }
            }

            if (ContentProperty != null)
                ContentProperty.Value = item;
            OnSetContentStdItem(elemID, strParamCode);
        }

        #endregion

        #region History

        /// <summary>The entry of the history for the size of a parametric object (the objects' content), added first when it is not there.</summary>
        public StdItemViewModel AddTempParamObjectToHistoryList(McParametricObject paramObject)
        {
            if (paramObject == null)
                return null;
            StdItemViewModel item = new StdItemViewModel(paramObject, MaterialProperty?.Value as string);
            StdItemViewModel existing = m_ContentHistory.FirstOrDefault(h => h.IsSameAs(item.ElementID, item.PrmCodes, item.Material));
            if (existing != null)
                return existing;
            m_ContentHistory.Insert(0, item);
            return item;
        }

        /// <summary>Keeps the objects' size and material in the project's history (after the dialog's OK).</summary>
        public void AddSelectedStdItemToHistory()
        {
            StdItemViewModel item = ContentProperty?.Value;
            KmProject prj = KmProject.TryGetCurrent();
            KmHistoryNode hist = prj?.GetHistory(GetHistoryNodeSystemName());
            if (item == null || hist == null)
                return;
            hist.AddItemToHistory(new List<string>
            {
                item.SectionType.ToString(),
                item.ElementID.ToString(),
                item.PrmCodes,
                MaterialProperty?.Value as string ?? item.Material
            });
        }

        /// <summary>The history of the project's node: entries of section type, element, parameter code and material.</summary>
        protected void ReadContentHistory()
        {
            m_ContentHistory.Clear();
            KmProject prj = KmProject.TryGetCurrent();
            KmHistoryNode hist = prj?.GetHistory(GetHistoryNodeSystemName());
            if (hist == null)
                return;
            foreach (string histItem in hist.GetHistoryItems())
            {
                string[] parts = KmHistoryNode.SplitString(histItem);
                long elementID;
                KmObject.KmCompositeSectionType sectionType;
                if (parts.Length != 4 || !long.TryParse(parts[1], out elementID) || !System.Enum.TryParse(parts[0], out sectionType))
                    continue;
                m_ContentHistory.Add(new StdItemViewModel(sectionType, elementID, parts[2], parts[3], true));
            }
        }

        #endregion

        #region Registry

        protected RegStorage _GetRegStorage()
        {
            return string.IsNullOrEmpty(m_strRegistryFolder)
                ? KmDialogsUtils.GetRegStorage(new[] { GetType().Name })
                : KmDialogsUtils.GetRegStorage(new[] { GetType().Name, m_strRegistryFolder });
        }

        /// <summary>Reads the dialog's settings (the derived dialogs keep theirs).</summary>
        public virtual void ReadPropertiesFromRegistry()
        {
        }

        /// <summary>Writes the dialog's settings (the derived dialogs keep theirs).</summary>
        public virtual void WritePropertiesToRegistry()
        {
        }

        #endregion
    }
}
