/*
 * Collects style nodes from a style tree by depth-first recursion. GetAllStyles returns every
 * descendant, and Find returns only the nodes a predicate accepts.
 */
using System.Collections.Generic;

namespace Pelvira.Architecture.Tools
{
	internal class StyleHierarchyVisitor
	{
		public IEnumerable<StyleNode> GetAllStyles(IStyleCollection root)
		{
			return Find(root, style => true);
		}

		public IEnumerable<StyleNode> Find(IStyleCollection root, System.Predicate<StyleNode> predicate)
		{
			List<StyleNode> nodes = new List<StyleNode>();

			foreach (StyleNode style in root.ChildStyles)
			{
				if (predicate(style))
				{
					nodes.Add(style);
				}

				// The recursion runs even when this style fails the predicate, so matches deeper
				// down are still found, each parent before its descendants.
				nodes.AddRange(Find(style, predicate));
			}

			return nodes;
		}
	}
}
