/*
 * Shows the floor plan occurrence table for products supplied by a provider. The provider and
 * dialog manager are settable static properties, so callers can swap either one.
 */
using System.Collections.Generic;
using System.Linq;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Controls;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.ViewModels;

namespace Pelvira.Architecture.Commands
{
    static class FloorPlanOcurrenceCommand
    {
        private static IArchNodesProvider<ProductNodeBase> _FloorPlanOcurrenceNodesProvider =
            new UserSelectionArchNodesProvider<ProductNodeBase>(
                Resources.FloorPlanOcurrence_SelectProducts_UserPrompt);

        private static IDialogManager _DialogManager = DialogManager.Instance;

        public static IArchNodesProvider<ProductNodeBase> FloorPlanOcurrenceNodesProvider
        {
            get
            {
                return _FloorPlanOcurrenceNodesProvider;
            }
            set
            {
                _FloorPlanOcurrenceNodesProvider = value;
            }
        }

        public static IDialogManager CurrentDialogManager
        {
            get
            {
                return _DialogManager;
            }
            set
            {
                _DialogManager = value;
            }
        }

        /// <summary>
        /// Opens one read-write transaction for the whole command. If nothing survives the
        /// filtering below, no dialog is shown, and UpdateState runs only when the dialog returns
        /// true.
        /// </summary>
        public static void FloorPlanOcurrence()
        {
            var provider = FloorPlanOcurrenceNodesProvider;
            if (provider == null) return;

            using(var tr = NodeStorageTransaction.Begin(TransactionTypes.ReadWrite))
            {
                BuildingNode building = null;
                var inputNodes = new List<ProductNodeBase>();
                foreach (var node in provider.ProvideNodes())
                {
                    if(tr.ActivateNode(node))
                    {
                        // The first product the transaction activates fixes the building. Later
                        // products are kept only if Equals finds the same building, so products
                        // from other buildings are dropped without notice. For example, picks from
                        // buildings A, A and B give two nodes for A.
                        if(building == null)
                        {
                            building = node.Building;
                            inputNodes.Add(node);
                            continue;
                        }
                        else if(Equals(node.Building, building))
                        {
                            inputNodes.Add(node);
                        }
                    }
                }

                if(inputNodes.Any())
                {
                    var viewModel = new ProductsFloorPlanOcurrenceDialogViewModel(building, inputNodes);
                    // The displayer wraps the same view model the dialog edits and is built before
                    // the dialog opens.
                    var updater = new OccurenceDialogDisplayer(viewModel);
                    if(CurrentDialogManager.ShowDialog<OcurrenceTableWindow>(McContext.MainWindow().Handle, viewModel))
                    {
                        updater.UpdateState();
                    }
                }
            }
        }
    }
}
