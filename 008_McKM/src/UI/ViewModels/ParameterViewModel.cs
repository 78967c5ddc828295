using System;
using System.Collections.Generic;
using System.Globalization;
using Pelvira.Wpf.ViewModels;

namespace McKM.UI.ViewModels
{
    /// <summary>
    /// A value of a column of a standard part's parameters (ColumnViewModel): selecting it makes it
    /// the column's selected value; NextColumnValuesList holds the values of the next column that
    /// go with it.
    /// </summary>
    public class ParameterViewModel : ViewModelBase
    {
        private readonly ColumnViewModel m_column;
        private bool m_IsSelected;

        public ParameterViewModel(ColumnViewModel column, object parameterValue)
        {
            m_column = column;
            ParameterValue = parameterValue;
        }

        public object ParameterValue { get; }

        /// <summary>The value as it is shown.</summary>
        public string Name
        {
            get { return Convert.ToString(ParameterValue, CultureInfo.CurrentCulture); }
        }

        public List<object> NextColumnValuesList { get; set; }

        public bool IsSelected
        {
            get { return m_IsSelected; }
            set
            {
                if (value == m_IsSelected)
                    return;
                SetIsSelectedWithoutInformColumn(value);
                if (m_column != null)
                {
                    if (value)
                        m_column.SelectedParameter = this;
                    else if (m_column.SelectedParameter == this)
                        m_column.SelectedParameter = null;
                }
            }
        }

        /// <summary>Marks the value selected or not without telling its column (the column sets its selection itself).</summary>
        public void SetIsSelectedWithoutInformColumn(bool value)
        {
            if (value == m_IsSelected)
                return;
            m_IsSelected = value;
            NotifyPropertyChanged(nameof(IsSelected));
        }
    }
}
