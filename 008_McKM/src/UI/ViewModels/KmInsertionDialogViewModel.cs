using System.Collections.Generic;
using System.Windows.Input;
using Pelvira.Wpf.ViewModels;
using Renlelia.Settings;

namespace McKM.UI.ViewModels
{
    /// <summary>
    /// Base of the edit dialogs of piles and bars: whether the object is being placed, the help
    /// and options commands of the left bottom tool bar, and the insertion options of a placed
    /// object (loop or multiple insertion, kept in the dialog's registry key).
    /// </summary>
    public abstract class KmInsertionDialogViewModel : ValidatingViewModel
    {
        private readonly bool m_bIsInitialEdit;
        private readonly List<ICommand> m_LeftBottomToolbar_Commands = new List<ICommand>();
        private bool m_IsLoopInsert;
        private bool m_MultipleInsert;

        protected KmInsertionDialogViewModel(bool bIsInitialEdit, string helpID, string optionsID)
        {
            m_bIsInitialEdit = bIsInitialEdit;
            m_LeftBottomToolbar_Commands.Add(new HelpCommand(helpID));
            m_LeftBottomToolbar_Commands.Add(new OptionsCommand(optionsID));
        }

        public bool IsInitialEdit
        {
            get { return m_bIsInitialEdit; }
        }

        public IEnumerable<ICommand> LeftBottomToolbar_Commands
        {
            get { return m_LeftBottomToolbar_Commands; }
        }

        public bool IsLoopInsert
        {
            get { return m_IsLoopInsert; }
            set
            {
                if (value == m_IsLoopInsert)
                    return;
                m_IsLoopInsert = value;
                // Loop insertion and multiple insertion exclude each other.
                if (value)
                    MultipleInsert = false;
                NotifyPropertyChanged(() => IsLoopInsert);
            }
        }

        public bool MultipleInsert
        {
            get { return m_MultipleInsert; }
            set
            {
                if (value == m_MultipleInsert)
                    return;
                m_MultipleInsert = value;
                if (value)
                    IsLoopInsert = false;
                NotifyPropertyChanged(() => MultipleInsert);
            }
        }

        private RegStorage _GetRegStorage()
        {
            return KmDialogsUtils.GetRegStorage(new[] { GetType().Name });
        }

        /// <summary>The insertion options of an object being placed.</summary>
        public void ReadPropertiesFromRegistry()
        {
            if (!IsInitialEdit)
                return;
            RegStorage regStorage = _GetRegStorage();
            bool value;
            if (KmDialogsUtils.RegRead_bool(regStorage, nameof(IsLoopInsert), out value))
                IsLoopInsert = value;
            if (KmDialogsUtils.RegRead_bool(regStorage, nameof(MultipleInsert), out value))
                MultipleInsert = value;
        }

        public void WritePropertiesToRegistry()
        {
            if (!IsInitialEdit)
                return;
            RegStorage regStorage = _GetRegStorage();
            regStorage[nameof(IsLoopInsert)] = IsLoopInsert.ToString();
            regStorage[nameof(MultipleInsert)] = MultipleInsert.ToString();
        }
    }
}
