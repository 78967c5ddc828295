using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Pelvira.Engine;

namespace Pelvira.Bim {
	// The items of the checked models, as the host's model access gave them to the check tool.
	public unsafe partial class McNetModelAccess {
		/// <summary>
		/// The IFC items of the models that the queries name, read from their IFC files by the
		/// engine's BIM access: each object with a GlobalId, with its parent and children, its
		/// attributes, property and quantity sets and its meshes. A query that names ids (IfcId)
		/// or types (IfcType, in any case) takes the items with one of them; one that names
		/// neither takes all. A file that is missing or no IFC gives none.
		/// </summary>
		public List<IfcItem> GetBimItems(List<JsModelQuery> models) {
			List<IfcItem> items = new List<IfcItem>();
			foreach (JsModelQuery query in models ?? new List<JsModelQuery>()) {
				List<NativeBimAccess.IfcNode> nodes = File.Exists(query.Filepath) ? NativeBimAccess.Read(File.ReadAllText(query.Filepath)) : null;
				for (int i = 0; nodes != null && i < nodes.Count; i++) {
					NativeBimAccess.IfcNode node = nodes[i];
					bool all = query.IfcIds.Count == 0 && query.IfcTypes.Count == 0;
					if (!all && !query.IfcIds.Contains(node.StepId) && !query.IfcTypes.Any(t => string.Equals(t, node.Type, StringComparison.OrdinalIgnoreCase))) {
						continue;
					}
					IfcItem item = new IfcItem { Id = node.Id };
					NativeBimAccess.IfcNode parent = nodes.FirstOrDefault(n => n.Children.Contains(i));
					if (parent != null) {
						item.ParentId = parent.Id;
					}
					item.ChildrenIds.AddRange(node.Children.Select(c => nodes[c].Id));
					item.Properties.AddRange(node.Properties.Select(p => new IfcProperty(p.Item2, p.Item1, p.Item3)));
					foreach (Tuple<double[], int[]> data in node.Meshes) {
						IfcMesh mesh = new IfcMesh { PositionCoordinates = data.Item1, TriangleIndices = data.Item2 };
						mesh.MinTriangleIndex = data.Item2.Min();
						mesh.MaxTriangleIndex = data.Item2.Max();
						for (int axis = 0; axis < 3; axis++) {
							IEnumerable<double> coordinates = data.Item1.Where((c, n) => n % 3 == axis);
							mesh.MinPositionCoordinates[axis] = coordinates.Min();
							mesh.MaxPositionCoordinates[axis] = coordinates.Max();
						}
						item.Meshes.Add(mesh);
					}
					items.Add(item);
				}
			}
			return items;
		}
	}
}
