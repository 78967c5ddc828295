/*
 * A child of StyleManagerNode that holds the styles of one storey object category and creates new
 * StyleNode children. The category is stored as a string project property under "category" and
 * cached in _category. A newly created group writes it in its constructor, while a group loaded
 * from a repository reads and converts it on first access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Persistance.History.Common;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture
{
	/// <summary>
	/// Explicit handmade implementation of ineritance from ArchNodeBase
	/// </summary>
	internal class StyleManagerStoreNode : ArchNodeBase, IStyleCollection
	{
		private const string CategoryPropertyKey = "category";

		private StoreyObjectCategory _category;

		public StyleManagerStoreNode(IHierarchycalRepository nodeRepository) : base(nodeRepository)
		{
		}

		public StyleManagerStoreNode(StyleManagerNode styleManager, StoreyObjectCategory storeyObjectCategory)
			: base(styleManager)
		{
			// The private setter writes the key to the project property, which is how a reloaded
			// node gets its category back.
			Category = storeyObjectCategory;
			_category = storeyObjectCategory;
		}

		public IEnumerable<StyleNode> Styles
		{
			get { return this.GetChildren<StyleNode>(false); }
		}

		public StyleNode CreateStyle()
		{
			return new StyleNode(this);
		}

		public override string ToString()
		{
			// Uses the implicit string conversion, so the text is the category key, for example
			// "wall".
			return string.Format("{0}", (string)Category);
		}

		public StoreyObjectCategory Category
		{
			get
			{
				// Если стиль был только что создан, то значение свойства Category установлено,
				// но еще не сохранено.
				if (_category == null)
				{
					var prjProperty = GetPrjProperty<string>(CategoryPropertyKey);

					
					// The explicit conversion gives null for a missing or unknown key. The check
					// below turns that into an exception instead of returning null.
					_category = (StoreyObjectCategory)prjProperty;

					if (_category == null)
						throw new InvalidOperationException(String.Format("Invalid style category {0} was persisted for a style group. Expected one of {1}.",
							prjProperty, typeof (StoreyObjectCategory).Name));
				}
				return _category;
			}
			private set
			{
				SetPrjProperty(CategoryPropertyKey, (string)value);
				_category = value;
			}
		}
	}
}
