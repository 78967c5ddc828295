using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Pelvira.DataServices;
using Pelvira.Wpf.ViewModels;

namespace McKM.UI.ViewModels
{
    /// <summary>
    /// A standard part of the parts database (an element with a table of sizes) in a dialog's list
    /// of parts. Opening its popup shows the columns of its selection rule; choosing a value in a
    /// column fills the next column with the values that go with it, and a value in the last column
    /// picks the row of the table, whose parameter code ("tableID:rowID") the dialog gets through
    /// SetContentStdItemDelegate.
    /// </summary>
    public class dbElementViewModel : ViewModelBase
    {
        public delegate KmObject.SelRules GetRulesDelegate();
        public delegate void SetSelectedDBElementViewModelDelegate(dbElementViewModel selectedDbElemVM);
        public delegate void SetContentStdItemDelegate(long elemID, string strParamCode);
        public delegate KmObject.KmCompositeSectionType GetSectionTypeDelegate();
        /// <summary>Chooses values in the columns just opened; true when it chose one.</summary>
        public delegate bool CustomSelectionAfterInit(dbElementViewModel selectedElem, List<ColumnViewModel> columns);

        private readonly long m_ElementID;
        private readonly string m_strName;
        private readonly string m_strDescription;
        private readonly GetRulesDelegate m_getRules;
        private readonly SetSelectedDBElementViewModelDelegate m_setSelected;
        private readonly SetContentStdItemDelegate m_setContentStdItem;
        private readonly GetSectionTypeDelegate m_getSectionType;
        private readonly CustomSelectionAfterInit m_customSelection;
        private readonly ObservableCollection<ColumnViewModel> m_Columns = new ObservableCollection<ColumnViewModel>();
        private KmObject.SelRule m_rule;
        private bool m_IsSelected;
        private bool m_ShowPopup;
        private bool m_bFillingColumns;

        public dbElementViewModel(long elemID, string strName, string strDescription,
            GetRulesDelegate getRulesDelegate,
            SetSelectedDBElementViewModelDelegate setSelectedDBElemVM,
            SetContentStdItemDelegate setContentStdItemDelegate,
            GetSectionTypeDelegate getSectionTypeDelegate = null,
            CustomSelectionAfterInit customSelection = null)
        {
            m_ElementID = elemID;
            m_strName = strName;
            m_strDescription = strDescription;
            m_getRules = getRulesDelegate;
            m_setSelected = setSelectedDBElemVM;
            m_setContentStdItem = setContentStdItemDelegate;
            m_getSectionType = getSectionTypeDelegate;
            m_customSelection = customSelection;
        }

        public long ElementID
        {
            get { return m_ElementID; }
        }

        public string Name
        {
            get { return m_strName; }
        }

        public string Description
        {
            get { return m_strDescription; }
        }

        public virtual string DisplayName
        {
            get { return Description; }
        }

        /// <summary>The section type of the dialog that lists the part (kUndef when it has none).</summary>
        public KmObject.KmCompositeSectionType SectionType
        {
            get { return m_getSectionType != null ? m_getSectionType() : KmObject.KmCompositeSectionType.kUndef; }
        }

        /// <summary>Selecting the part makes it the dialog's selected part and opens its popup.</summary>
        public bool IsSelected
        {
            get { return m_IsSelected; }
            set
            {
                SelectWithoutShowPopup(value);
                if (value)
                    ShowPopup = true;
            }
        }

        /// <summary>Selects the part (or not) and tells the dialog, without opening the popup.</summary>
        public void SelectWithoutShowPopup(bool isSelected)
        {
            if (isSelected == m_IsSelected)
                return;
            m_IsSelected = isSelected;
            if (isSelected && m_setSelected != null)
                m_setSelected(this);
            NotifyPropertyChanged(() => IsSelected);
        }

        public bool ShowPopup
        {
            get { return m_ShowPopup; }
            set
            {
                if (value == m_ShowPopup)
                    return;
                m_ShowPopup = value;
                if (value && m_Columns.Count == 0 && InitColumns() && m_customSelection != null)
                    m_customSelection(this, m_Columns.ToList());
                NotifyPropertyChanged(() => ShowPopup);
            }
        }

        private Element GetElement(Connection connection)
        {
            return connection.GetElement(m_ElementID);
        }

        /// <summary>
        /// Makes the columns of the rule that fits the part and fills the first one; false when the
        /// dialog has no rules, none fits or the part's table has no such columns.
        /// </summary>
        private bool InitColumns()
        {
            KmObject.SelRules rules = m_getRules != null ? m_getRules() : null;
            if (rules == null)
                return false;
            m_rule = rules.GetRuleForElement(m_ElementID);
            if (m_rule == null)
                return false;

            using (Connection connection = new Connection())
            {
                Element elt = GetElement(connection);
                List<DBTableColumnInfo> colsInfo = m_rule.GetColumnsInfo(elt);
                if (colsInfo == null || colsInfo.Count == 0)
                    return false;
                foreach (DBTableColumnInfo colInfo in colsInfo)
                    m_Columns.Add(new ColumnViewModel(this, colInfo.strName, colInfo.strDesc));
                m_Columns[0].SetParameters(m_rule.SelectValues(elt, new List<object>()));
            }
            return true;
        }

        /// <summary>The values chosen in the columns before the column at index count.</summary>
        private List<object> SelectedValues(int count)
        {
            return m_Columns.Take(count).Select(c => c.SelectedParameter?.ParameterValue).ToList();
        }

        /// <summary>
        /// A value chosen in a column: the next column gets the values that go with the choices so
        /// far, and the columns after it are emptied; a value in the last column picks the row.
        /// </summary>
        public void AfterChangeSelection(ColumnViewModel column)
        {
            if (m_bFillingColumns || m_rule == null)
                return;
            int index = m_Columns.IndexOf(column);
            if (index < 0 || column.SelectedParameter == null)
                return;

            List<object> values = SelectedValues(index + 1);
            using (Connection connection = new Connection())
            {
                Element elt = GetElement(connection);
                if (index + 1 < m_Columns.Count)
                {
                    for (int i = index + 2; i < m_Columns.Count; i++)
                        m_Columns[i].Clean();
                    m_Columns[index + 1].SetParameters(m_rule.SelectValues(elt, values));
                    return;
                }

                string strParamCode;
                if (m_rule.GetParamCode(elt, values, out strParamCode))
                {
                    ShowPopup = false;
                    if (m_setContentStdItem != null)
                        m_setContentStdItem(m_ElementID, strParamCode);
                }
            }
        }

        /// <summary>
        /// Shows the row of a parameter code ("tableID:rowID") in the columns: each column has the
        /// row's value selected.
        /// </summary>
        public void SetParamCode(string strParamCode)
        {
            if (string.IsNullOrEmpty(strParamCode))
                return;
            string[] parts = strParamCode.Split(':');
            int rowID;
            if (parts.Length != 2 || !int.TryParse(parts[1], out rowID))
                return;
            if (m_Columns.Count == 0 && !InitColumns())
                return;

            m_bFillingColumns = true;
            try
            {
                using (Connection connection = new Connection())
                {
                    Element elt = GetElement(connection);
                    DBTable table = elt != null ? elt.GetDataTable(0) : null;
                    if (table == null || !table.LoadAll())
                        return;
                    table.ResetSorting();
                    int row = 0;
                    while (row < table.RowsCount && table.GetRowID(row) != rowID)
                        row++;
                    if (row == table.RowsCount)
                        return;

                    for (int i = 0; i < m_Columns.Count; i++)
                    {
                        ColumnViewModel column = m_Columns[i];
                        object value = table.GetCell(row, table.GetColIdxByName(column.Name));
                        ParameterViewModel param = column.Parameters.FirstOrDefault(p => Equals(p.ParameterValue, value));
                        if (param == null)
                            return;
                        ColumnViewModel nextColumn = i + 1 < m_Columns.Count ? m_Columns[i + 1] : null;
                        if (nextColumn != null)
                        {
                            List<object> values = SelectedValues(i);
                            values.Add(value);
                            param.NextColumnValuesList = m_rule.SelectValues(elt, values);
                        }
                        column.SelectParameter(value, nextColumn);
                    }
                }
            }
            finally
            {
                m_bFillingColumns = false;
            }
        }
    }
}
