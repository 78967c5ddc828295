using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Pelvira;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;
using Pelvira.Wpf.Extensions;

namespace McKM.UI.Joint3DEditor
{
    /// <summary>
    /// Модель представления редактора конструктива.
    /// </summary>
    internal class Joint3DEditorViewModel : ViewModelBase
    {
        private readonly Joint3DTemplateLibraryViewModel _templateLibrary;
        private readonly Joint3DStructureViewModel _jointStructure;
        private readonly ScriptEditorViewModel _scriptEditor;

        private bool _templateLibraryIsVisible;
        private bool _scriptEditorIsVisible;

        /// <summary>
        /// Commands are created lazily on first access and then reused, so subscribers keep a
        /// single instance.
        /// </summary>
        private MenuCommand _applyTemplateCommand;
        private MenuCommand _makeTemplateCommand;
        private MenuCommand _copyJointCommand;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="jointId">Редактируемый конструктив.</param>
        public Joint3DEditorViewModel(McObjectId jointId)
            : this(new[] { jointId })
        {

        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="jointIds">Пакет редактируемых конструктивов.</param>
        public Joint3DEditorViewModel(IEnumerable<McObjectId> jointIds)
        {
            // The library receives this view model before the structure and script editor fields
            // are assigned.
            _templateLibrary = new Joint3DTemplateLibraryViewModel(this);
            _templateLibrary.PropertyChanged += TemplateLibrary_PropertyChanged;

            _jointStructure = new Joint3DStructureViewModel(jointIds);
            // Only changes to this SelectedItems collection reach the selection handler, which
            // refreshes commands and the script editor.
            _jointStructure.SelectedItems.CollectionChanged += JointStructure_SelectionChanged;

            _scriptEditor = ScriptEditorViewModel.Create(this);
        }

        /// <summary>
        /// Библиотека типовых конструктивов.
        /// </summary>
        public Joint3DTemplateLibraryViewModel TemplateLibrary
        {
            get { return _templateLibrary; }
        }

        /// <summary>
        /// Параметр, определяющий видимость панели библиотеки типовых конструктивов.
        /// </summary>
        public bool TemplateLibraryIsVisible
        {
            get { return _templateLibraryIsVisible; }
            set
            {
                // Setting the same value raises neither the notification nor the command requery.
                if (_templateLibraryIsVisible != value)
                {
                    _templateLibraryIsVisible = value;
                    NotifyPropertyChanged(nameof(TemplateLibraryIsVisible));

                    // Обновление CanExecute команд не происходит автоматически, даже если объявить.
                    // CanExecuteChanged у команды связывается с CommandManager.RequerySuggested, который вызывается только всякий раз,
                    // когда фокус меняется на новый элемент верхнего уровня в приложении.
                    ApplyTemplateCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Выбранный типовой конструктив.
        /// </summary>
        public Joint3DTemplateViewModel SelectedTemplate
        {
            // The library's PropertyChanged handler matches on nameof(SelectedTemplate), so the
            // library's own property must keep this exact name for Apply to be requeried.
            get { return TemplateLibrary.SelectedTemplate; }
        }

        /// <summary>
        /// Структура редактируемого узловой конструкции.
        /// </summary>
        public Joint3DStructureViewModel JointStructure
        {
            get { return _jointStructure; }
        }

        /// <summary>
        /// Модель представления редактора скрипта.
        /// </summary>
        public ScriptEditorViewModel ScriptEditor
        {
            get { return _scriptEditor; }
        }

        /// <summary>
        /// Параметр, определяющий видимость панели редактора скрипта.
        /// </summary>
        public bool ScriptEditorIsVisible
        {
            get { return _scriptEditorIsVisible; }
            set
            {
                if (_scriptEditorIsVisible != value)
                {
                    _scriptEditorIsVisible = value;
                    NotifyPropertyChanged(nameof(ScriptEditorIsVisible));
                }
            }
        }

        /// <summary>
        /// Активный элемент конструкции, выбранный в дереве конструктива.
        /// </summary>
        public Joint3DStructureItemViewModel SelectedComponent
        {
            get
            {
                var items = JointStructure.SelectedItems;
                // Returns null when nothing is selected or when the first selected item is not a
                // Joint3DStructureItemViewModel.
                return (items.Count > 0) ? items[0] as Joint3DStructureItemViewModel : null;
            }
        }

        /// <summary>
        /// Команда применения типового конструктива к модели.
        /// </summary>
        public MenuCommand ApplyTemplateCommand
        {
            // The casts to DelegateCommand assume ApplyTemplateCommand derives from it; otherwise
            // they throw InvalidCastException.
            get { return _applyTemplateCommand ?? (_applyTemplateCommand = new ApplyTemplateCommand(this)); }
        }

        /// <summary>
        /// Команда добавления типового конструктива с чертежа в библиотеку.
        /// </summary>
        public MenuCommand MakeTemplateCommand
        {
            get { return _makeTemplateCommand ?? (_makeTemplateCommand = new MakeTemplateCommand(this)); }
        }

        /// <summary>
        /// Команда копирования элемента узла в новый узел.
        /// </summary>
        public MenuCommand CopyJointCommand
        {
            get { return _copyJointCommand ?? (_copyJointCommand = new CopyJointCommand(this)); }
        }

        /// <summary>
        /// Откликается на изменение элемента чертежа.
        /// </summary>
        /// <param name="appendedObjectIds">Добавленные объекты.</param>
        /// <param name="changedObjectIds">Измененные объекты.</param>
        /// <param name="erasedObjectIds">Удаленные объекты.</param>
        public void DocumentChangesCompleted(HashSet<McObjectId> appendedObjectIds,
                                             HashSet<McObjectId> changedObjectIds,
                                             HashSet<McObjectId> erasedObjectIds)
        {
            // The structure takes in the appended, changed and erased ids before the script editor
            // refreshes.
            JointStructure.DocumentChangesCompleted(appendedObjectIds, changedObjectIds, erasedObjectIds);
            ScriptEditor.Update();
        }

        /// <summary>
        /// Установить конструктив для редактирования.
        /// </summary>
        /// <param name="jointId">Редактируемая узловая конструкция.</param>
        public void SetJointForEdit(McObjectId jointId)
        {
            // A single joint is edited as a batch of one.
            SetJointsForEdit(new List<McObjectId> { jointId });
        }

        /// <summary>
        /// Установить пакет конструктивов для редактирования.
        /// </summary>
        /// <param name="jointIds">Пакет редактируемых узловых конструкций.</param>
        public void SetJointsForEdit(IEnumerable<McObjectId> jointIds)
        {
            JointStructure.SetJointIds(jointIds);
            ScriptEditor.Update();
        }

        /// <summary>
        /// Коллбэк для обновления состояния команд при изменении библиотеки типовых узлов.
        /// </summary>
        /// <param name="sender">Объект, от которого вызывается коллбэк.</param>
        /// <param name="e">Инструментарий обработки событий свойства.</param>
        private void TemplateLibrary_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // При изменении выделения в библиотеке надо обновить CanExecute команды применения типового конструктива
            if (e.PropertyName == nameof(SelectedTemplate))
            {
                ApplyTemplateCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Коллбэк для обновления состояния команд при изменении выделения в дереве конструктива.
        /// </summary>
        /// <param name="sender">Объект вызывающий коллбек.</param>
        /// <param name="e">Параметры вызова события.</param>
        private void JointStructure_SelectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Selection changes do not trigger CommandManager requery, so every structure command
            // is nudged explicitly.
            JointStructure.AllCommands.ForEach(a => a.RaiseCanExecuteChangedEvent());

            ApplyTemplateCommand.RaiseCanExecuteChangedEvent();
            MakeTemplateCommand.RaiseCanExecuteChangedEvent();
            // SelectedComponent has no setter, so its change must be announced here by hand.
            NotifyPropertyChanged(nameof(SelectedComponent));

            // Обновляем состояние редактора скрипта по новому элементу конструкции.
            ScriptEditor.Update();
            // NewItems is null for removals and resets, and a null count compared with 0 is false,
            // so those events clear the script editor item even if other items stay selected.
            if (e.NewItems?.Count > 0)
                ScriptEditor.JointStructureItem = e.NewItems[0] as Joint3DStructureItemViewModel;
            else
                ScriptEditor.JointStructureItem = null; // Deselect all
        }
    }
}
