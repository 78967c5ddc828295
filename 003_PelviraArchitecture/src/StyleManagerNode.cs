/*
 * A project node that groups styles by storey object category, one StyleManagerStoreNode child per
 * category. Groups keeps no list of its own: every enumeration, lookup and Add re-reads the node's
 * direct children through GetChildren. A group therefore appears as soon as its node is
 * constructed on this manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Persistance.History;
using Pelvira.Architecture.Persistance.History.Common;
using Pelvira.Architecture.Properties;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
	/// <summary>
	/// Explicit handmade implementation of ineritance from ArchNodeBase
	/// </summary>
	internal class StyleManagerNode : ArchNodeBase
	{
		private StyleGroupCollection _items;

		public StyleManagerNode(IHierarchycalRepository nodeRepository) : base(nodeRepository) { }

		public StyleManagerNode(ProjectNode project) : base(project) { }

		public ICategoryCollection<StyleManagerStoreNode> Groups
		{
			// The wrapper holds only a back reference, so creating it lazily and caching it is
			// enough.
			get { return _items ?? (_items = new StyleGroupCollection(this)); }
		}

		#region StyleGroupCollection

		private class StyleGroupCollection : ICategoryCollection<StyleManagerStoreNode>
		{
			private readonly StyleManagerNode _owner;

			public StyleGroupCollection(StyleManagerNode owner)
			{
				_owner = owner;
			}

			public IEnumerator<StyleManagerStoreNode> GetEnumerator()
			{
				return _owner.GetChildren<StyleManagerStoreNode>(false).GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			public void Add(StoreyObjectCategory storeyObjectCategory)
			{
				// Add does nothing when a group for the category already exists. Otherwise a store
				// node is constructed on _owner and its reference is discarded, because later
				// lookups find it by re-reading the children.
				var group = this.FirstOrDefault(a => a.Category == storeyObjectCategory);
				if (group == null)
					new StyleManagerStoreNode(_owner, storeyObjectCategory);
			}

			public StyleManagerStoreNode this[StoreyObjectCategory category]
			{
				get
				{
					// A null category returns null. A non-null category with no group throws, so
					// Add has to run first.
					if (category == null)
						return null;

					var group = this.FirstOrDefault(a => a.Category == category);
					if (group == null)
						throw new InvalidOperationException("Access to a previously not created category.");
					return group;
				}
			}
		}

		#endregion
	}
}
