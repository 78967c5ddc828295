/*
 * Runs the storey-plan occurrence command. Storey objects are taken from a replaceable provider,
 * which by default asks the user to select them. The command then shows the occurrence table
 * dialog for the objects that belong to one building. The provider and the dialog manager are
 * static and settable, so both can be replaced.
 */
using System.Collections.Generic;
using System.Linq;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.ViewModels;

namespace Pelvira.Architecture.Commands
{
    internal static class StoreyPlanOcurrenceCommand
    {
        public static IArchNodesProvider<StoreyObjectNode> StoreyPlanOcurrenceNodesProvider
        {
            get => _StoreyPlanOcurrenceNodesProvider;
            set => _StoreyPlanOcurrenceNodesProvider = value;
        }

        private static IArchNodesProvider<StoreyObjectNode> _StoreyPlanOcurrenceNodesProvider =
            new UserSelectionArchNodesProvider<StoreyObjectNode>(
                Properties.Resources.StoreyPlanOcurrence_SelectStoreyObjects_UserPrompt);

        public static IDialogManager CurrentDialogManager
        {
            get => _DialogManager;
            set => _DialogManager = value;
        }

        private static IDialogManager _DialogManager = DialogManager.Instance;

        public static void StoreyPlanOcurrence()
        {
            // A null provider ends the command before any transaction is opened.
            var provider = StoreyPlanOcurrenceNodesProvider;
            if (provider == null)
            {
                return;
            }

            using (var transaction = RepositoryTransaction.Begin())
            {
                BuildingNode building = null;
                var storeyObjectNodes = new List<StoreyObjectNode>();
                foreach (var storeyObjNode in provider.ProvideNodes())
                {
                    // Only nodes that activate in the transaction are considered. The building of
                    // the first activated node sets the building for the whole run, and nodes from
                    // other buildings are dropped without notice.
                    if (transaction.ActivateNode(storeyObjNode))
                    {
                        if (building == null)
                        {
                            building = storeyObjNode.Building;
                            storeyObjectNodes.Add(storeyObjNode);
                        }
                        else if (Equals(storeyObjNode.Building, building))
                        {
                            storeyObjectNodes.Add(storeyObjNode);
                        }
                    }
                }

                if (storeyObjectNodes.Any())
                {
                    var viewModel = new ObjectsStoreyPlanOcurrenceDialogViewModel(building, storeyObjectNodes);
                    // The displayer is created from the same view model before the dialog is
                    // shown. UpdateState is called only when the dialog returns true.
                    var displayer = new OccurenceDialogDisplayer(viewModel);
                    if (CurrentDialogManager.ShowDialog<Controls.OcurrenceTableWindow>(McContext.MainWindow().Handle, viewModel))
                    {
                        displayer.UpdateState();
                    }
                }
            }
        }
    }
}
