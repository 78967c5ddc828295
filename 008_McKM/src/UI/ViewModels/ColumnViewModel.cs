/*
 * Holds one column of selectable parameter values belonging to a dbElementViewModel, wrapping each
 * raw value in a ParameterViewModel and exposing them through the collection's default view,
 * sorted alphanumerically by value. Changing SelectedParameter through its setter reports the
 * change to the owning element. SelectParameter picks an item by value without that report and
 * passes the chosen item's NextColumnValuesList to a following column, so selections can cascade
 * from one column into the next.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Collections.ObjectModel;
using Pelvira.Wpf.ViewModels;
using System.ComponentModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace McKM.UI.ViewModels
{
    public class ParametersComparator : AlphanumComparatorFast
    {
        /// <summary>
        /// Unwraps both items to their ParameterValue before comparing. If either side is not a
        /// ParameterViewModel or has a null value, the pair counts as equal, so such items keep no
        /// defined order relative to the others.
        /// </summary>
        public override int Compare(object x, object y)
        {
            object vx = null;
            var xModel = x as ParameterViewModel;
            if (xModel != null)
                vx = xModel.ParameterValue;
            if(vx == null) 
                return 0;
            object vy = null;
            var yModel = y as ParameterViewModel;
            if (yModel != null)
                vy = yModel.ParameterValue;
            if (vy == null)
                return 0;
            return base.Compare(vx, vy);
        }
    }

    public class ColumnViewModel : ViewModelBase
    {
        private dbElementViewModel m_dbElement;
        public dbElementViewModel DB_Element => m_dbElement;

        private ListCollectionView m_ParametersCollectionView;
        public ICollectionView ParametersCollectionView => m_ParametersCollectionView;
        
        private ObservableCollection<ParameterViewModel> m_Parameters = new ObservableCollection<ParameterViewModel>();
        public ObservableCollection<ParameterViewModel> Parameters => m_Parameters;

        private ParameterViewModel m_SelectedParameter = null;
        public ParameterViewModel SelectedParameter
        {
            get => m_SelectedParameter;
            set
            {
                if (value != m_SelectedParameter){
                    m_SelectedParameter = value;
                    // The owning element is told before the property change is raised, and only
                    // when the value actually differs.
                    dbElementViewModel afterChangeModel = DB_Element;
                    if (afterChangeModel != null)
                        afterChangeModel.AfterChangeSelection(this);
                    NotifyPropertyChanged(() => SelectedParameter);
                }
            }
        }
        private string m_strDescription = string.Empty;
        public string Description => m_strDescription;
        
        private string m_strName = string.Empty;
        public string Name => m_strName;

        public ColumnViewModel(dbElementViewModel dbe, string strName, string strDescription)
        {
            m_dbElement = dbe;
            m_strDescription = strDescription;
            m_strName = strName;
            // For an ObservableCollection the default view is normally a ListCollectionView, which
            // is needed for CustomSort. If the cast fails, sorting is skipped and
            // ParametersCollectionView is null.
            m_ParametersCollectionView = CollectionViewSource.GetDefaultView(m_Parameters) as ListCollectionView;
            if (m_ParametersCollectionView != null)
            {
                // Deferring the refresh means setting the sort triggers a single refresh when the
                // using block ends.
                using(m_ParametersCollectionView.DeferRefresh())
                {
                    m_ParametersCollectionView.CustomSort = new ParametersComparator();
                }
            }
        }
        /// <summary>
        /// A null list leaves the column empty. The selection is cleared through the setter, so the
        /// owning element is informed only if something was selected before.
        /// </summary>
        public void SetParameters(List<object> paramValues)
        {
            m_Parameters.Clear();
            if (paramValues != null)
            {
                foreach (var paramValue in paramValues)
                    m_Parameters.Add(new ParameterViewModel(this, paramValue));
            }
            NotifyPropertyChanged(() => ParametersCollectionView);
            SelectedParameter = null;
        }

        public bool SelectFirstParameter()
        {
            if (m_ParametersCollectionView == null || m_ParametersCollectionView.Count == 0)
                return false;
            // Index 0 is the first item in sorted order, not the first value passed in.
            var parent = m_ParametersCollectionView.GetItemAt(0) as ParameterViewModel;
            if (parent == null)
                return false;
            parent.IsSelected = true;
            return true;
        }

        /// <summary>
        /// Returns true when param matches an item, even if that item was already selected. In that
        /// case nothing changes and the next column is not refilled.
        /// </summary>
        public bool SelectParameter(object param, ColumnViewModel nextColumn)
        {
            if (param == null)
                return false;
            if (m_Parameters != null)
            {
                var selectedParam = m_Parameters.FirstOrDefault(x => param.Equals(x.ParameterValue));
                if (selectedParam != null)
                {
                    if (selectedParam != SelectedParameter)
                    {
                        if (SelectedParameter != null)
                        {
                            SelectedParameter.IsSelected = false;
                            // Clearing the old selection goes through the setter, so the owning
                            // element is informed of the deselection.
                            SelectedParameter = null;
                        }
                        // The new selection is written to the field directly, which bypasses
                        // AfterChangeSelection. The item is then marked selected in a way that
                        // does not call back into this column.
                        m_SelectedParameter = selectedParam;
                        NotifyPropertyChanged(() => SelectedParameter);
                        selectedParam.SetIsSelectedWithoutInformColumn(true);
                        if (nextColumn != null)
                        {
                            nextColumn.SetParameters(selectedParam.NextColumnValuesList);
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        public void Clean()
        {
            // The field is reset directly, so the owning element is not informed.
            m_SelectedParameter = null;
            NotifyPropertyChanged(() => SelectedParameter);
            m_Parameters.Clear();
            NotifyPropertyChanged(() => ParametersCollectionView);
        }
    }
}
