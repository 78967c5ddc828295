/*
 * Holds the titles a dialog edits for six kinds of group statement and specification headers, plus
 * two yes/no display options for the elements statement. Each property keeps its own backing field
 * and notifies only when the new value differs from the stored one. The constructor puts a help
 * command into a command list, which is read back through LeftBottomToolbar_Commands as a
 * read-only sequence.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Input;
using Pelvira.Wpf.ViewModels;

namespace McKM.UI.ViewModels
{
    /// <summary>
    /// Данные для регистрации заголовков ведомостей групп
    /// </summary>
    public class GroupSpecHeadersDialogViewModel : ValidatingViewModel
    {
        /// <summary>
        /// The same identifier is given to the help command in the constructor and returned by
        /// HelpID, so both refer to one help topic.
        /// </summary>
        private const string HELP_ID = "MCS_HELP_KM_GROUP_SPEC_HEADERS_DIALOG"; // Идентификатор Справочника

        /// <summary>
        /// This list is protected, so derived classes can add their own commands to it; outside
        /// code sees it only as an IEnumerable and cannot add to it through that property.
        /// </summary>
        protected List<ICommand> m_LeftBottomToolbar_Commands = 
            new List<ICommand>();

        /// <summary>
        /// The text fields start as empty strings, so a getter returns null only after a setter has
        /// been given null.
        /// </summary>
        private string m_MetalSpecName   = string.Empty;
        private string m_StatementName   = string.Empty;
        private string m_ElementsSpecName= string.Empty;
        private string m_GroupSpecName   = string.Empty;
        private string m_DetailsListName = string.Empty;
        private string m_ListOfSteelName = string.Empty;
        private bool m_bShowAssemblyNameInElemSpec = false;
        private bool m_bShowRFGroupNameInElemSpec = false;

        /// <summary>Конструктор</summary>
        public GroupSpecHeadersDialogViewModel()
        {
            // The help command is always the first entry, so any command added later appears after
            // it.
            m_LeftBottomToolbar_Commands.Add(new HelpCommand(HELP_ID));
        }

        /// <summary>
        /// Идентификатор документации
        /// </summary>
        public string HelpID => HELP_ID;

        #region Дополнительные команды диалога

        /// <summary>
        /// Коллекция дополнительных команд. Должны быть связаны с кнопками, расположенными 
        /// на левой нижней панели.
        /// </summary>                
        public IEnumerable<ICommand> LeftBottomToolbar_Commands { get { return m_LeftBottomToolbar_Commands; } }

        #endregion


        #region Поля ввода данных

        /// <summary>
        /// Заголовок спецификации металлопроката
        /// </summary>
        public string MetalSpecName
        {
            get
            {
                return m_MetalSpecName;
            }
            set
            {
                // String != compares text, not references, so assigning the same title again
                // raises no notification; null and empty differ here, so switching between them is
                // stored and notified.
                if (value != m_MetalSpecName)
                {
                    m_MetalSpecName = value;
                    // The property is named through a lambda rather than a literal string, so
                    // renaming the property also renames the notification.
                    NotifyPropertyChanged(() => MetalSpecName);
                }
            }
        }


        /// <summary>
        /// Заголовок ведомости
        /// </summary>
        public string StatementName
        {
            get
            {
                return m_StatementName;
            }
            set
            {
                if (value != m_StatementName)
                {
                    m_StatementName = value;
                    NotifyPropertyChanged(() => StatementName);
                }
            }
        }


        /// <summary>
        /// Заголовок ведомости элементов
        /// </summary>
        public string ElementsSpecName
        {
            get
            {
                return m_ElementsSpecName;
            }
            set
            {
                if (value != m_ElementsSpecName)
                {
                    m_ElementsSpecName = value;
                    NotifyPropertyChanged(() => ElementsSpecName);
                }
            }
        }


        /// <summary>
        /// Заголовок ведомости групп
        /// </summary>
        public string GroupSpecName
        {
            get
            {
                return m_GroupSpecName;
            }
            set
            {
                if (value != m_GroupSpecName)
                {
                    m_GroupSpecName = value;
                    NotifyPropertyChanged(() => GroupSpecName);
                }
            }
        }


        /// <summary>
        /// Заголовок ведомости деталей
        /// </summary>
        public string DetailsListName
        {
            get
            {
                return m_DetailsListName;
            }
            set
            {
                if (value != m_DetailsListName)
                {
                    m_DetailsListName = value;
                    NotifyPropertyChanged(() => DetailsListName);
                }
            }
        }


        /// <summary>
        /// Заголовок ведомости расхода стали
        /// </summary>
        public string ListOfSteelName
        {
            get
            {
                return m_ListOfSteelName;
            }
            set
            {
                if (value != m_ListOfSteelName)
                {
                    m_ListOfSteelName = value;
                    NotifyPropertyChanged(() => ListOfSteelName);
                }
            }
        }


        /// <summary>
        /// Отображать в ведомости элементов наименование сборки
        /// </summary>
        public bool ShowAssemblyNameInElemSpec
        {
            get
            {
                return m_bShowAssemblyNameInElemSpec;
            }
            set
            {
                // The two flags follow the same rule as the titles: the stored value and the
                // notification change only when the incoming bool differs.
                if (value != m_bShowAssemblyNameInElemSpec)
                {
                    m_bShowAssemblyNameInElemSpec = value;
                    NotifyPropertyChanged(() => ShowAssemblyNameInElemSpec);
                }
            }
        }


        /// <summary>
        /// Отображать в ведомости элементов наименование группы RF
        /// </summary>
        public bool ShowRFGroupNameInElemSpec
        {
            get
            {
                return m_bShowRFGroupNameInElemSpec;
            }
            set
            {
                if (value != m_bShowRFGroupNameInElemSpec)
                {
                    m_bShowRFGroupNameInElemSpec = value;
                    NotifyPropertyChanged(() => ShowRFGroupNameInElemSpec);
                }
            }
        }
        #endregion
    }
}
