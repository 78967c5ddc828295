/*
 * View model of the tree grouping dialog: one shared list of selectable grouping keys and six
 * rows, each holding one selected key. The list begins with fixed keys for the IFC project, site,
 * building, storey, type, name, layer, materials and the '--' none entry, followed by the caller's
 * extra keys sorted by DisplayName. Every row starts at Grouping_None and offers this owner's list
 * as its choices.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Pelvira.Wpf.ViewModels;


namespace Pelvira.Ifc.IfcViewer.ViewModels
{
	internal class TreeGroupingConfigurationDialogViewModel : ViewModelBase
	{
        public TreeGroupingConfigurationDialogViewModel(List<GroupingConfigurationKey> additionalGroupingKeys)
        {
            this._availableGroupingKeys = new List<GroupingConfigurationKey>()
            {
                Grouping_IfcProject, Grouping_IfcSite, Grouping_IfcBuilding, Grouping_IfcBuildingStorey,
                Grouping_IfcType, Grouping_IfcName, Grouping_IfcLayerName, Grouping_IfcMaterialsName, Grouping_None
            };
            // Example: extras with display names 'Pset.Width' and 'Pset.Color' are appended as
            // Color then Width, after the nine fixed keys.
            var orderedGroupingKeys = additionalGroupingKeys.OrderBy(item => item.DisplayName);
            this._availableGroupingKeys.AddRange(orderedGroupingKeys);

            // Six rows allow at most six grouping levels; the command fills rows by index from the
            // current configuration.
            this._items = new ObservableCollection<TreeGroupingConfigurationItemViewModel>()
            {
                new TreeGroupingConfigurationItemViewModel(this, Grouping_None),
                new TreeGroupingConfigurationItemViewModel(this, Grouping_None),
                new TreeGroupingConfigurationItemViewModel(this, Grouping_None),
                new TreeGroupingConfigurationItemViewModel(this, Grouping_None),
                new TreeGroupingConfigurationItemViewModel(this, Grouping_None),
                new TreeGroupingConfigurationItemViewModel(this, Grouping_None)
            };
        }

        // ifcpropertysetname;name
        public static readonly GroupingConfigurationKey Grouping_None = new GroupingConfigurationKey(null, "--");
        public static readonly GroupingConfigurationKey Grouping_IfcProject = new GroupingConfigurationKey("IfcProject");
        public static readonly GroupingConfigurationKey Grouping_IfcSite = new GroupingConfigurationKey("IfcSite");
        public static readonly GroupingConfigurationKey Grouping_IfcBuilding = new GroupingConfigurationKey("IfcBuilding");
        public static readonly GroupingConfigurationKey Grouping_IfcBuildingStorey = new GroupingConfigurationKey("IfcBuildingStorey");
        public static readonly GroupingConfigurationKey Grouping_IfcType = new GroupingConfigurationKey("IfcType");
        /// <summary>
        /// These keys pair a property name with a display name; GetIfcPropertyGroupingKeys removes
        /// the same property names so they are not listed twice.
        /// </summary>
        public static readonly GroupingConfigurationKey Grouping_IfcName = new GroupingConfigurationKey("NameIFC", "IfcName");
        public static readonly GroupingConfigurationKey Grouping_IfcMaterialsName = new GroupingConfigurationKey("MaterialsNameIFC", "IfcMaterial");
        public static readonly GroupingConfigurationKey Grouping_IfcLayerName = new GroupingConfigurationKey("LayerNameIFC", "IfcLayer");


        /// <summary>
        /// Shared by every row through AvailableValues, so a row's selection can be compared by
        /// reference with list entries.
        /// </summary>
        private readonly List<GroupingConfigurationKey> _availableGroupingKeys;
		private readonly ObservableCollection<TreeGroupingConfigurationItemViewModel> _items;


        public List<GroupingConfigurationKey> AvailableItemValues { get { return _availableGroupingKeys; } }

        public ObservableCollection<TreeGroupingConfigurationItemViewModel> Items { get { return _items; } }
	}
}
