/*
 * Static entry points for two commands. StoreyPlanOcurrence takes storey objects from a
 * replaceable provider, keeps those that activate in a repository transaction and belong to the
 * first building seen, and shows an occurrence dialog through a replaceable dialog manager.
 * ArchPlaceStyle uses the style in StyleForNewObject once and starts the add command that matches
 * its category.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Interop;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Architecture.ViewModels;

namespace Pelvira.Architecture
{
	internal class ArchPrj
	{
		#region Ocurrence

		/// <summary>
		/// Static and settable so another provider can be put in; with null, StoreyPlanOcurrence
		/// does nothing.
		/// </summary>
		static private IArchNodesProvider<StoreyObjectNode> _StoreyPlanOcurrenceNodesProvider = new UserSelectionArchNodesProvider<StoreyObjectNode>(Pelvira.Architecture.Properties.Resources.StoreyPlanOcurrence_SelectStoreyObjects_UserPrompt);
		public static IArchNodesProvider<StoreyObjectNode> StoreyPlanOcurrenceNodesProvider
		{
			get
			{
				return _StoreyPlanOcurrenceNodesProvider;
			}
			set
			{
				_StoreyPlanOcurrenceNodesProvider = value;
			}
		}

		/// <summary>
		/// Settable so dialog display can be replaced; ShowDialog's boolean result decides whether
		/// state is updated.
		/// </summary>
		static private Pelvira.Architecture.ViewModels.IDialogManager _DialogManager = DialogManager.Instance;
		public static Pelvira.Architecture.ViewModels.IDialogManager CurrentDialogManager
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

		public static void StoreyPlanOcurrence()
		{
			var nodesProvider = StoreyPlanOcurrenceNodesProvider;
			if (nodesProvider == null)
				return;

			using (var transaction = Persistance.RepositoryTransaction.Begin())
			{
				BuildingNode currentBuilding = null;
				var currentNodes = new List<StoreyObjectNode>();

				// Nodes that fail to activate are skipped. Nodes from other buildings are dropped
				// silently: A (building 1), B (building 2), C (building 1) yields A and C.
				foreach (var node in nodesProvider.ProvideNodes())
					if (transaction.ActivateNode(node))
					{
						if (currentBuilding == null)
						{
							currentBuilding = node.Building;
							currentNodes.Add(node);
						}
						else if (Equals(node.Building, currentBuilding))
						{
							currentNodes.Add(node);
						}
					}

				if (currentNodes.Any())
				{
					var viewModel = new ObjectsStoreyPlanOcurrenceDialogViewModel(currentBuilding, currentNodes);
					var displayer = new OccurenceDialogDisplayer(viewModel);
					// The displayer exists before the dialog opens, but UpdateState runs only when
					// ShowDialog returns true.
					if (CurrentDialogManager.ShowDialog<Pelvira.Architecture.Controls.OcurrenceTableWindow>(McContext.MainWindow().Handle, viewModel))
						displayer.UpdateState();
				}
			}
		}
		#endregion Ocurrence
		#region PlaceStyle

		public static StyleNode StyleForNewObject { get; set; }

		/// <summary>
		/// Команда обертка для многокадовской команды добавления окон, дверей и т.д.
		/// Сразу запускает команду с требуемыми параметрами: стиль.
		/// Таким образом все добавляемые на план этажа объекты имеют явную зависимость от стиля.
		/// Это позволяет пользователю оценить каким стилем будет обработан новый объект еще ДО размещения объекта
		/// </summary>
		public static void ArchPlaceStyle()
		{
			// Read-and-clear: the style applies to this one call only, so a second call without
			// setting it again gets null.
			var styleForNewObject = StyleForNewObject;
			StyleForNewObject = null;
			// Nothing runs when BeginWith returns null.
			using (var transaction = Persistance.RepositoryTransaction.BeginWith(styleForNewObject))
				if (transaction != null)
				{
					// The command argument is "S" followed by the style's object id.
					var cmdParameters = string.Format("S{0}", new McObjectId(styleForNewObject.Id));

					// Categories other than Window, Door, Wall and Column start no command.
					var category = styleForNewObject.Category;
					if (category == StoreyObjectCategory.Window)
						McContext.ExecuteCommand("WindowAdd", true, cmdParameters);
					else if (category == StoreyObjectCategory.Door)
						McContext.ExecuteCommand("DoorAdd", true, cmdParameters);
					else if (category == StoreyObjectCategory.Wall)
						McContext.ExecuteCommand("WallAdd", true, cmdParameters);
					else if (category == StoreyObjectCategory.Column)
						McContext.ExecuteCommand("ColumnAdd", true, cmdParameters);
				}
		}

		#endregion PlaceStyle
	}
}
