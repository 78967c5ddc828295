/*
 * Adds a tracked selected tab index to the dialog base; subclasses supply the tabs. The default
 * constructor starts with no tab selected (-1), the other starts at the given index.
 */
using System.Collections.Generic;

namespace Pelvira.Architecture.ViewModels
{
    internal abstract class TabbedDialogViewModel : BaseDialogViewModel
    {
        private int m_selectedTabIndex;

        protected TabbedDialogViewModel()
        {
            // The field starts at 0, so setting -1 raises a change notification, while a start
            // index of 0 in the other constructor raises none.
            SelectedTabIndex = -1;
        }

        protected TabbedDialogViewModel(string caption, string helpId, string optionsId, int startTabIndex)
            : base(caption, helpId, optionsId)
        {
            SelectedTabIndex = startTabIndex;
        }

        public int SelectedTabIndex
        {
            get { return m_selectedTabIndex; }
            set
            {
                if (m_selectedTabIndex != value)
                {
                    m_selectedTabIndex = value;
                    NotifyPropertyChanged(() => SelectedTabIndex);
                }
            }
        }
        public abstract List<TabItemViewModel> Tabs { get; }
    }
}
