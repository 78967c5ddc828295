/*
 * Combo box command that switches how the IFC project tree is grouped and remembers the choice for
 * each document. A static map from document Id to Mode is shared by every instance. SetMode
 * records the mode under the app's current document, passes it to the current tree builder and
 * updates the selected value. Activating a document restores its stored mode, and Execute applies
 * a newly picked mode and refreshes the solution.
 */
using System;
using System.Collections.Generic;
using Pelvira.Architecture;
using Pelvira.Architecture.ViewModels;
using Pelvira.Ifc.IfcViewer.ViewModels.Commands;
using Pelvira.Ifc.IfcViewer.ViewModels;

namespace Pelvira.Ifc.IfcViewer.ViewModels.Commands
{
    /// <summary>
    /// Комманда для выбора режима отображения
    /// </summary>
    internal class IfcTreeModeComboBoxCommandItem : ComboBoxCommandItemBase
    {
        #region Private Fields

        private readonly Architecture.ViewModels.AppPanelViewModel _appPanelViewModel;
        private readonly List<IItem> _items;
        private readonly IfcViewerApp _app;
        /// <summary>
        /// Static, so every instance reads and writes the same per-document entries.
        /// </summary>
        private static readonly Dictionary<Guid, Mode> _DocumentIdToTreeModeMap = new Dictionary<Guid, Mode>();
        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Создаёт новый экземпляр класса <see cref="IfcTreeModeComboBoxCommandItem"/>
        /// </summary>
        /// <param name="appPanelViewModel">Панель приложения</param>
        /// <param name="app">Корневой объект приложения</param>
        public IfcTreeModeComboBoxCommandItem(AppPanelViewModel appPanelViewModel, IfcViewerApp app) : base(IfcViewerResources.TreeMode_CommandCaption)
        {
            _app = app;
            // Subscribed in the constructor so that switching documents restores that document's
            // mode.
            _app.DocumentActivated += App_DocumentActivated;

            _appPanelViewModel = appPanelViewModel;

            // The list order sets the combo box order, which differs from the enum order:
            // ProductType comes before Storey.
            _items = new List<ComboBoxCommandItemBase.IItem>()
            {
                new Item(IfcViewerResources.Default_IfcTreeMode_Caption, Mode.Hierarchy),
                new Item(IfcViewerResources.Type_IfcTreeMode_Caption, Mode.ProductType),
                new Item(IfcViewerResources.Storey_IfcTreeMode_Caption, Mode.Storey),
                new Item(IfcViewerResources.Layer_IfcTreeMode_Caption, Mode.Layer),
                new Item(IfcViewerResources.Custom_IfcTreeMode_Caption, Mode.Custom)
            };

            var mode = Mode.Hierarchy;
            // Starts in Hierarchy, which also overwrites any mode already stored for the current
            // document.
            SetMode(mode);
        }

        #endregion Constructors

        #region Methods

        private void App_DocumentActivated(object sender, ContainerEventArgs e)
        {
            Mode treeMode;
            // A document with no stored mode falls back to Hierarchy.
            if(!_DocumentIdToTreeModeMap.TryGetValue(e.Document.Id, out treeMode))
            {
                treeMode = Mode.Hierarchy;
            }
            SetMode(treeMode);
        }

        ///Метод выполнения при выборе режима отображения
        public override void Execute(object parameter)
        {
            // SelectedValue holds the boxed Mode of the chosen item; any other value is ignored.
            if(SelectedValue is Mode)
            {
                Mode currentMode;
                if(!_DocumentIdToTreeModeMap.TryGetValue(_app.CurrentDocumentId, out currentMode))
                {
                    currentMode = Mode.Hierarchy;
                }

                Mode selectedMode = (Mode)SelectedValue;
                // Picking the mode already stored for this document does nothing, so no refresh
                // happens.
                if(currentMode != selectedMode)
                {
                    SetMode(selectedMode);
                    // Refresh runs after the builder's Mode has been set, so the new mode is in
                    // place when the solution refreshes.
                    _appPanelViewModel.CurrentSolution.Refresh();
                }
            }
        }

        /// <summary>
        /// Задаёт устанавливает текущий режим дерева
        /// </summary>
        /// <param name="mode">Режим отображения дерева</param>
        public void SetMode(Mode mode)
        {
            // Recorded before the builder is touched, so the map holds the mode even when no IFC
            // tree builder is active.
            _DocumentIdToTreeModeMap[_app.CurrentDocumentId] = mode;

            var treeBuilder = GetCurrentTreeBuilder();
            if (treeBuilder != null)
            {
                treeBuilder.Mode = mode;
            }

            SelectedValue = mode;
        }

       
        public override IEnumerable<ComboBoxCommandItemBase.IItem> Items
        {
            get
            {
                return _items;
            }
        }

        #endregion Methods

        #region Private Methods

        private IfcProjectTreeViewModelBuilder GetCurrentTreeBuilder()
        {
            // Null when the current solution's builder is not an IfcProjectTreeViewModelBuilder;
            // SetMode then skips the builder step.
            return _appPanelViewModel.CurrentSolution.TreeBuilder as IfcProjectTreeViewModelBuilder;
        }
        #endregion Private Methods

        #region Nested classes

        /// <summary>
        /// Класс представляющий элемент списка
        /// </summary>
        public class Item : ComboBoxCommandItemBase.IItem
        {
            #region Constructors

            /// <summary>
            /// Создаёт новый экземпляр класса <see cref="Item"/>
            /// </summary>
            /// <param name="displayName">Пользовательское имя</param>/// 
            /// <param name="value">Значение</param>
            public Item(string displayName, Mode value)
            {
                DisplayName = displayName;
                // Stored as object, so the combo box's selected value comes back as a boxed Mode.
                Value = value;
            }

            #endregion Constructors

            #region Public Properties

            /// <summary>
            /// Пользовательское имя
            /// </summary>
            public string DisplayName { get; private set; }

            /// <summary>
            /// Значение
            /// </summary>
            public object Value { get; private set; }

            #endregion Public Properties
        }

        /// <summary>
        /// Перечисление режимов отображения дерева ifc
        /// </summary>
        public enum Mode
        {
            Hierarchy,
            Storey,
            ProductType,
            Layer,
            Custom
        }

        #endregion Nested classes
    }
}
