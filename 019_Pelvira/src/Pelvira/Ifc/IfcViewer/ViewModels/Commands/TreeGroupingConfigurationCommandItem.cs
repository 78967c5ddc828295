/*
 * Panel command that lets the user choose the grouping levels of the IFC tree. Execute gathers
 * grouping keys from the IFC-named properties of every McIfcEntity found, builds the dialog view
 * model and pre-selects its rows from the current tree builder configuration. On a positive dialog
 * result it writes the selections back, switches the tree-mode combo box to Custom and refreshes
 * the solution. Reading and writing the configuration only take effect when the current
 * TreeBuilder is an IfcProjectTreeViewModelBuilder.
 */
using System.Collections.Generic;
using System.Linq;

using Pelvira.AplicationServices;
using Pelvira.Ifc.IfcViewer.Controls;
using Pelvira.DatabaseServices;
using Pelvira.Wpf.ViewModels.Commands;


namespace Pelvira.Ifc.IfcViewer.ViewModels.Commands
{
	internal class TreeGroupingConfigurationCommandItem : CommandItem
	{
        public TreeGroupingConfigurationCommandItem(Pelvira.Architecture.ViewModels.AppPanelViewModel appPanelViewModel, IfcViewerApp app)
            : base(IfcViewerResources.Grouping_DialogCaption, (int)AplicationServices.McContext.Images.McadPluginMenu)
        {
            _appPanelViewModel = appPanelViewModel;
            _app = app;
        }


        private readonly Pelvira.Architecture.ViewModels.AppPanelViewModel _appPanelViewModel;
        private readonly IfcViewerApp _app;

        public override void Execute(object parameter)
        {
            if (_app != null)
			{
                List<GroupingConfigurationKey> dialogGroupingValues = GetIfcPropertyGroupingKeys();
                var vm = new TreeGroupingConfigurationDialogViewModel(dialogGroupingValues);

                // pre-select items according to current configuration
                var groupingValues = GetCurrentTreeBuilderConfiguration().ToList();

                // if item from configuration is not found in IFC properties, then select item "none"
                for (int i = 0; i < groupingValues.Count; i++)
                {
                    // Keys are matched by string equality on Key, and the instance taken from
                    // AvailableItemValues is selected instead of the configured key itself, so
                    // each row holds one of the dialog's own entries; an unmatched key falls back
                    // to Grouping_None, shown as '--'.
                    var itemValue = vm.AvailableItemValues.FirstOrDefault(value => string.Equals(value.Key, groupingValues[i].Key))
                        ?? TreeGroupingConfigurationDialogViewModel.Grouping_None;

                    vm.Items[i].SelectedValue = itemValue;
                }

                // On a false result nothing is written back, the combo box mode stays as it was
                // and no refresh happens.
                if (_app.DialogManager.ShowDialog<TreeGroupingConfigurationDialog>(McContext.MainWindowHandle, vm))
                {
                    // SetCustomGroupingConfiguration
                    this.SetCurrentTreeBuilderConfiguration(vm.Items.Select(itemVm => itemVm.SelectedValue));

                    // The combo box is found among the panel commands by type; if there is none,
                    // the null-conditional call skips the mode switch.
                    var comboBoxItem = _appPanelViewModel.Commands.FirstOrDefault(c => c is IfcTreeModeComboBoxCommandItem)
                        as IfcTreeModeComboBoxCommandItem;
                    comboBoxItem?.SetMode(IfcTreeModeComboBoxCommandItem.Mode.Custom);
                    
					// Refresh is called only after the new configuration has been stored in the
					// tree builder.
					_appPanelViewModel.CurrentSolution.Refresh();
                }
            }
		}

        private IEnumerable<GroupingConfigurationKey> GetCurrentTreeBuilderConfiguration()
        {
            var ifcTreeBuilder = _appPanelViewModel.CurrentSolution.TreeBuilder as IfcProjectTreeViewModelBuilder;
            if (ifcTreeBuilder != null)
                return ifcTreeBuilder.GetGroupingConfiguration();
            // With a builder of another type the configuration is empty, so the pre-selection loop
            // runs zero times and every row keeps Grouping_None.
            return new GroupingConfigurationKey[0];
        }

        private void SetCurrentTreeBuilderConfiguration(IEnumerable<GroupingConfigurationKey> groupingConfiguration)
        {
            var ifcTreeBuilder = _appPanelViewModel.CurrentSolution.TreeBuilder as IfcProjectTreeViewModelBuilder;
            // For a builder of another type the chosen configuration is dropped without effect.
            ifcTreeBuilder?.SetCustomGroupingConfiguration(groupingConfiguration);
		}

        /// <summary>
        /// Все свойства полученные из импортированных файлов
        /// </summary>
        private List<GroupingConfigurationKey> GetIfcPropertyGroupingKeys()
        {
            // Keyed by property name, so a property found on many entities yields one grouping
            // key, with the display name from the last entity visited.
            Dictionary<string, GroupingConfigurationKey> properties = new Dictionary<string, GroupingConfigurationKey>();
            List<McObjectId> objectIds = McObjectManager.SelectObjects(new ObjectFilter().AddType<McIfcEntity>());
            foreach (McObjectId id in objectIds)
            {
                McIfcEntity ifcEntity = id.GetObjectOfType<McIfcEntity>();
                foreach (McProperty property in ifcEntity.DbEntity.ObjectProperties.GetProps())
                {
                    // The test is case-insensitive, so names like 'ifcWidth' or 'WidthIfc' also
                    // qualify.
                    if (property.Name.EndsWith("IFC", System.StringComparison.OrdinalIgnoreCase) ||
                        property.Name.StartsWith("IFC", System.StringComparison.OrdinalIgnoreCase))
                    {
                        // The first three characters of the display name are cut regardless of
                        // where the name matched; e.g. category 'Pset' with display name
                        // 'IfcWidth' gives 'Pset.Width'.
                        string displayName = property.Category + '.' + property.DisplayName.Substring(3);

                        properties[property.Name] = new GroupingConfigurationKey(property.Name, displayName);
                    }
                }
            }
            // Names IFC, Type IFC - из грулинга исключаем
            properties.Remove("NameIFC");
            properties.Remove("IfcType");
            // MaterialsNameIFC and LayerNameIFC, like NameIFC and IfcType, already exist as fixed
            // keys in TreeGroupingConfigurationDialogViewModel, so removing them keeps them from
            // appearing twice.
            properties.Remove("MaterialsNameIFC");
            properties.Remove("LayerNameIFC");

            // Remove system properties, defined in IfcNode.SystemPropertyNames from list of properties available for grouping
            foreach (string name in IfcNode.SystemPropertyNames)
            {
                // System names are stored with an 'IFC' suffix, so a name 'X' removes the key
                // 'XIFC'.
                properties.Remove(name + "IFC");
            }

            // Returned in dictionary order; the dialog view model sorts these keys by DisplayName.
            return properties.Values.ToList();
        }
    }
}
