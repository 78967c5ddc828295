/*
 * Brings a stored architectural solution from its saved version up to the version this code
 * writes, working inside a read-write storage transaction. UpgradeSolution builds the solution
 * from the project and rejects any solution with a newer major version, showing an error at most
 * once per solution id. Otherwise it calls UpgradeProject, which runs each step whose target is
 * above the saved version, in ascending order, and then stamps the current version. The steps
 * rename, remove or remap stored properties, move storeys, count references to positions and
 * collect storey elevations, using the two helpers at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Tools;
using Pelvira.Projects;

namespace Pelvira.Architecture
{
	static class VersionUpgrader
	{
		/// <summary>
		/// The version written by this code: older solutions are upgraded to it, and solutions with
		/// a higher major number are rejected.
		/// </summary>
		static public ArchVersion ProjectCodeVersion = new ArchVersion(6, 0);

		/// <summary>
		/// Ids of solutions already warned about, shared across calls for the life of the process,
		/// so the same solution never shows the error dialog twice.
		/// </summary>
		static readonly List<Guid> _SolutionsWithVersionErrorShown = new List<Guid>();

		public static void UpgradeSolution(McProject mcProject)
		{
			if (mcProject == null) { return; }

			var solution = ArchApp.CreateArchSolutionFromMcProject(mcProject);
			using (var tr = NodeStorageTransaction.BeginWith(solution, TransactionTypes.ReadWrite))
			{
				// Without a transaction nothing is read or changed.
				if (tr == null)
					return;

				ArchVersion projectVersion = solution.Version;
				// Only the major part is compared here, so 7.0 is rejected but a version such as
				// 6.2 is not.
				if (projectVersion.Major > ProjectCodeVersion.Major)
				{
					if (!_SolutionsWithVersionErrorShown.Contains(solution.Id))
					{
						_SolutionsWithVersionErrorShown.Add(solution.Id);

						string error = string.Format(Resources.UnsupportedProjectVersion_ErrorMessage,
						                             solution.Name,
						                             solution.Version,
						                             McContext.ApplicationName(McContext.AppNameType.Full),
						                             ProjectCodeVersion);
						MessageBox.Show(McContext.MainWindow(), error, McContext.ApplicationName(McContext.AppNameType.Full),
						                MessageBoxButtons.OK, MessageBoxIcon.Error);
					}

					// A rejected solution is left untouched whether or not the dialog was shown
					// this time.
					return;
				}

				if (projectVersion < ProjectCodeVersion)
				{
					UpgradeProject(solution, ProjectCodeVersion);
				}
			}
		}

		static void UpgradeProject(SolutionNode solution, ArchVersion projectCodeVersion)
		{
			// The saved version is read once before any step, so every step is judged against it
			// and the steps accumulate: a 3.0 solution runs the 4.0, 5.0 and 6.0 steps in that
			// order.
			ArchVersion projectVersion = solution.Version;

			if (projectVersion < new ArchVersion(1, 1))
			{
				UpgradeToVersion_1_1(solution);
			}

			if (projectVersion < new ArchVersion(2, 0))
			{
				UpgradeToVersion_2_0(solution);
			}

			if (projectVersion < new ArchVersion(3, 0))
			{
				UpgradeToVersion_3_0(solution);
			}

			if (projectVersion < new ArchVersion(4, 0))
			{
				UpgradeToVersion_4_0(solution);
			}

			if (projectVersion < new ArchVersion(5, 0))
			{
				UpgradeToVersion_5_0(solution);
			}

			if (projectVersion < new ArchVersion(6, 0))
			{
				UpgradeToVersion_6_0(solution);
			}

			// Stamped only after all the needed steps have run.
			solution.Version = projectCodeVersion;
		}

		static void UpgradeToVersion_1_1(SolutionNode solution)
		{
			// RenameProperty does nothing on nodes that lack the old name, so every node can be
			// passed.
			var children = solution.NodeStorage.GetChildren<ArchNodeBase>(true);
			foreach (var child in children)
			{
				RenameProperty(child.NodeStorage, "Ifc_Guid", "IfcGlobalId");
				RenameProperty(child.NodeStorage, "IfcEntityLabel", "IfcId");
			}
		}

		static void UpgradeToVersion_2_0(SolutionNode solution)
		{
			// Every storey found under a building, including one inside a "storeys" group node, is
			// moved directly under the building. Only after that are the building's direct
			// "storeys" children erased, so the storeys are already out of those groups.
			var buildings = solution.NodeStorage.GetChildren<ArchNodeBase>(true).Where(node => node.NodeStorage.NodeType == "building");
			foreach (var building in buildings)
			{
				var storeys = building.NodeStorage.GetChildren<ArchNodeBase>(true).Where(node => node.NodeStorage.NodeType == "storey");
				foreach (var storey in storeys)
				{
					storey.NodeStorage.Move(building.NodeStorage);
				}

				var storeyGroups = building.NodeStorage.GetChildren<ArchNodeBase>(false).Where(node => node.NodeStorage.NodeType == "storeys");
				foreach (var storeyGroup in storeyGroups)
				{
					storeyGroup.Erase();
				}
			}
		}

		static void UpgradeToVersion_3_0(SolutionNode solution)
		{
			// Drops the three scale and cut settings from both the object and the project property
			// sets of every node.
			foreach(var node in solution.NodeStorage.GetChildren<ArchNodeBase>(true))
			{
				node.NodeStorage.RemoveObjProperty("Scale");
				node.NodeStorage.RemovePrjProperty("Scale");
				node.NodeStorage.RemoveObjProperty("DimScale");
				node.NodeStorage.RemovePrjProperty("DimScale");
				node.NodeStorage.RemoveObjProperty("CutAcElements");
				node.NodeStorage.RemovePrjProperty("CutAcElements");
			}

			var styleGroups = solution.NodeStorage.GetChildren<ArchNodeBase>(true).Where(node => node.NodeStorage.NodeType == "style_group");
			foreach (var categoryGroup in styleGroups)
			{
				// A style group without a string category is skipped along with all its styles.
				var category = categoryGroup.NodeStorage.GetPrjProperty("category") as string;
				if (category == null)
					continue;

				var styles = categoryGroup.NodeStorage.GetChildren<ArchNodeBase>(true).Where(node => node.NodeStorage.NodeType == "style");
				foreach (var style in styles)
				{
					var nodeStorage = style.NodeStorage;

					// Turns stored display text into integer codes per category. For example, a
					// wall style whose Type is "Перегородка" becomes 12. Text that is not in a map
					// stays as it is, so a window's Representation of "Контур" remains a string.
					switch (category)
					{
						case "window":
						case "door":
							ReplacePropertyValue(nodeStorage, "Representation",
								new Dictionary<string, int>
								{
									{ "Полное", 0 },
									{ "Упрощённое", 2 }
								});
							break;

						case "roof":
						case "slab":
							ReplacePropertyValue(nodeStorage, "EdgeType", new Dictionary<string, int>
							{
								{ "Вертикальный", 0 },
								{ "Перпендикулярный", 1 },
								{ "Задается пользователем", 2}
							});

							ReplacePropertyValue(nodeStorage, "AxisAlignment", new Dictionary<string, int>
							{
								{ "Верх", 0 },
								{ "Центр", 1 },
								{ "Низ", 2 },
								{ "Задается пользователем", 3}
							});

							ReplacePropertyValue(nodeStorage, "SlabType", new Dictionary<string, int>
							{
								{ "Пол", 0 },
								{ "Крыша", 1 },
								{ "Фундамент", 2}
							});

							break;

						case "wall":
							ReplacePropertyValue(nodeStorage, "Type", new Dictionary<string, int>
							{
								{ "Стена", 11 },
								{ "Перегородка", 12}
							});

							ReplacePropertyValue(nodeStorage, "Segment", new Dictionary<string, int>
							{
								{ "Отрезок", 0 },
								{ "Дуга", 1}
							});

							ReplacePropertyValue(nodeStorage, "Justify", new Dictionary<string, int>
							{
								{ "Слева", 0 },
								{ "Центр", 1 },
								{ "Справа", 2 },
								{ "Другая", 3 }
							});

							ReplacePropertyValue(nodeStorage, "Representation", new Dictionary<string, int>
							{
								{ "Полное", 0 },
								{ "Контур", 1},
								{ "Упрощённое", 2}
							});

							break;
					}
				}
			}
		}

		static void UpgradeToVersion_4_0(SolutionNode solution)
		{
			// Only nodes of these types are touched. Each of their project properties, except the
			// listed names and names starting with "Ifc.", is renamed with a prefix; for example,
			// "Width" becomes "TempPrjStorage_Width".
			var objectTypeList = new List<string> { "wall", "window", "door", "space", "zone", "column", "slab", "roof", "axis", "IfcEntity", "pos" };
			var propertyNamesToSkip = new List<String> { "IsInitialized", "NeedToInitializeNewObject", "style_id", "pos_id", "show_markers", "IfcId", "IfcGlobalId", "IfcType" };

			foreach (var node in solution.NodeStorage.GetChildren<ArchNodeBase>(true))
			{
				var nodeStorage = node.NodeStorage;
				if (objectTypeList.Contains(nodeStorage.NodeType))
				{
					// The names are copied into a list first, so the renames made inside the loop
					// do not change the sequence being looped over.
					var parameters = node.NodeStorage.GetPrjPropertyNames().ToList();
					foreach (var parameter in parameters)
					{
						if (!propertyNamesToSkip.Contains(parameter) && !parameter.StartsWith("Ifc."))
						{
							RenameProperty(nodeStorage, parameter, "TempPrjStorage_" + parameter);
						}
					}
				}
			}
		}

		static void UpgradeToVersion_5_0(SolutionNode solution)
		{
			// Counts, for each position node, how many nodes refer to it through pos_id, adding to
			// any count already stored. For example, three walls pointing at one position with no
			// stored count give 3.
			const string ObjectsPosCount = "ObjectsPosCount";

			// McPrjNodeStorage is read through its project nodes and object properties; any other
			// storage goes through the generic node properties.
			var nodeStorage = solution.NodeStorage as McPrjNodeStorage;
			if (nodeStorage != null)
			{
				var solutionNode = nodeStorage.Node;
				if (solutionNode != null)
				{
					var prj = solutionNode.Project;
					var objectNodes = solutionNode.SelectNodes("[pos_id]", true);
					foreach (McPrjNode node in objectNodes)
					{
						var posIdObj = node.ObjectProperties.GetValueEx("pos_id", McObjectId.Null);
						// Values that are not object ids, and ids that resolve to no node, add
						// nothing.
						if (posIdObj is McObjectId)
						{
							var posId = ((McObjectId)posIdObj).ToGuid();
							var posNode = prj.GetNode(posId) as McPrjNode;
							if (posNode != null)
							{
								var posCount = (int)posNode.ObjectProperties.GetValueEx(ObjectsPosCount, 0);
								posNode.ObjectProperties[ObjectsPosCount] = posCount + 1;
							}
						}
					}
				}
			}
			else
			{
				var storage = solution.NodeStorage;
				var objectNodes = storage.GetChildren<ArchNodeBase>(true);
				foreach (var objectNode in objectNodes)
				{
					// A node without pos_id falls back to Guid.Empty and is counted only if that
					// id resolves to a node.
					var posId = objectNode.GetProperty("pos_id", Guid.Empty);
					var posNode = storage.Get<ArchNodeBase>(posId);
					if (posNode != null)
					{
						var posCount = posNode.GetProperty(ObjectsPosCount, 0);
						posNode.SetProperty(ObjectsPosCount, posCount + 1);
					}
				}
			}
		}

		private static void UpgradeToVersion_6_0(SolutionNode solution)
		{
			// Only McPrjNodeStorage gets elevations; for other storages this step does nothing,
			// yet the version is still set to 6.0.
			var nodeStorage = solution.NodeStorage as McPrjNodeStorage;
			if(nodeStorage == null)
				return;

			var solutionNode = nodeStorage.Node;
			if (solutionNode == null)
				return;

			// For each storey, the "level" value of every node in its "level" group is collected,
			// sorted ascending and stored as "elevations". For example, levels 3.0 and 0.0 give
			// [0.0, 3.0]. A level without a value counts as 0.0, and a storey without the group
			// gets no list.
			var storeyNodes = solutionNode.SelectNodes("[node-type=\"storey\"]", true);
			foreach (var storeyNode in storeyNodes)
			{
				var levelGroup = storeyNode.GetGroup("level");
				if (levelGroup != null)
				{
					var group = levelGroup.Items;
					var elevations = new List<double>(group.Count);
					foreach (var groupedItem in group)
					{
						// Grouped items that do not cast to a project node are left out.
						var level = groupedItem.Cast<McPrjNode>();
						if (level != null)
						{
							var elevation = (double)level.ObjectProperties.GetValueEx("level", 0.0);
							elevations.Add(elevation);
						}
					}

					elevations.Sort();
					storeyNode.ObjectProperties["elevations"] = elevations;
				}
			}
		}

		static void ReplacePropertyValue(INodeStorage nodeStorage, string propertyName, IDictionary<string, int> map)
		{
			// Only string values are looked up, so a value that is already a number is left alone.
			var propValue = nodeStorage.GetPrjProperty(propertyName) as string;
			int mapped;
			if (propValue != null && map.TryGetValue(propValue, out mapped))
				nodeStorage.SetPrjProperty(propertyName, mapped);
		}

		static void RenameProperty(INodeStorage nodeStorage, string oldName, string newName)
		{
			// A null value is treated as absent, and then nothing is removed or written.
			var value = nodeStorage.GetPrjProperty(oldName);
			if (value != null)
			{
				nodeStorage.RemovePrjProperty(oldName);
				nodeStorage.SetPrjProperty(newName, value);
			}
		}
	}
}
