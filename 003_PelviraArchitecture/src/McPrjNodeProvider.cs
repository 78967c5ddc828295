/*
 * Finds a project node by id in the architecture root project and returns null when the root or
 * the node is absent.
 */
using System;
using Pelvira.AplicationServices;
using Pelvira.Projects;

namespace Pelvira.Architecture
{
	internal class McPrjNodeProvider
	{
		public static McPrjNode Provide(IArchNode node)
		{
			return Provide(node.Id);
		}

		public static McPrjNode Provide(Guid id)
		{
 			var root = McProjectManager.GetProject(McProjectManager.Root_ARCH);
			var prjNode = root != null ? root.GetNode(id) : null;
			return prjNode == null ? null : prjNode.Cast<McPrjNode>();
		}
	}
}
