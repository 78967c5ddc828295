/*
 * Tree-node view models for the matching dialog, with one class for each kind of node. The
 * abstract base fills its children by calling Create for each child of its MatchObject, and Create
 * picks the node class from the type of that child's associated object. Matchable nodes expose
 * MatchingObject, the matched objects joined by commas, and raise a change notification for it
 * whenever their match changes. Property nodes also expose values and a unit that an overwrite can
 * replace.
 */
namespace LorreVanDialogs
{
	using System.Collections.Generic;
	using System.Linq;
	using LorreVan;
	using LorreVan.IfcAccess;
	using LorreVan.Internal;

	/// <summary>
	/// Представляет элемент документа для отображения
	/// </summary>
	public abstract class PropertyMatcherDialogTreeNodeViewModel : MatcherTreeNodeViewModel<object>
	{
		protected PropertyMatcherDialogTreeNodeViewModel(MatchObject<object> matchObject, TreeViewModel treeView, PropertyMatcherDialogTreeNodeViewModel parent)
			: base(matchObject, treeView, parent)
		{
		}

		protected override void PopulateChildren()
		{
			foreach (MatchObject<object> childMatchObject in m_MatchObject.Properties)
				Children.Add(Create(childMatchObject, TreeView, this));
		}

		/// <summary>
		/// The checks run in order and the first hit wins. Anything else, including left-tree
		/// children whose associated object is a property name string or null, becomes an
		/// EntityTreeNodeViewModel. A parent that is not a PropertyMatcherDialogTreeNodeViewModel
		/// is passed on as null.
		/// </summary>
		internal static MatcherTreeNodeViewModel<object> Create(MatchObject<object> childMatchObject, TreeViewModel treeViewModel, MatcherTreeNodeViewModel<object> parent)
		{
			if (childMatchObject.AssociatedObject is MeasurableObject)
				return new ObjectTreeNodeViewModel(childMatchObject, treeViewModel, parent as PropertyMatcherDialogTreeNodeViewModel);
			else if (childMatchObject.AssociatedObject is AbstractPropertySet)
				return new PropertySetTreeNodeViewModel(childMatchObject, treeViewModel, parent as PropertyMatcherDialogTreeNodeViewModel);
			else if (childMatchObject.AssociatedObject is SimpleProperty)
				return new PropertyTreeNodeViewModel(childMatchObject, treeViewModel, parent as PropertyMatcherDialogTreeNodeViewModel);
			else if (childMatchObject.AssociatedObject is Material)
				return new MaterialTreeNodeViewModel(childMatchObject, treeViewModel, parent as PropertyMatcherDialogTreeNodeViewModel);
			else
				return new EntityTreeNodeViewModel(childMatchObject, treeViewModel, parent as PropertyMatcherDialogTreeNodeViewModel);
		}
	}

	/// <summary>
	/// Plain node used for left-tree entities and for any associated object that Create does not
	/// recognise; it adds no members.
	/// </summary>
	public class EntityTreeNodeViewModel : PropertyMatcherDialogTreeNodeViewModel
	{
		public EntityTreeNodeViewModel(MatchObject<object> matchingObject, TreeViewModel treeView, PropertyMatcherDialogTreeNodeViewModel parent) : base(matchingObject, treeView, parent)
		{
		}
	}

	public class MaterialTreeNodeViewModel : PropertyMatcherDialogTreeNodeViewModel
	{
		public MaterialTreeNodeViewModel(MatchObject<object> matchingObject, TreeViewModel treeView, PropertyMatcherDialogTreeNodeViewModel parent) : base(matchingObject, treeView, parent)
		{
		}

		public string MatchingObject
		{
			// For example, two matched objects whose ToString values are A and B give "A, B"; with
			// no match, the result is an empty string.
			get { return string.Join(", ", MatchObject.MatchedObjects.Select(a => a.ToString())); }
		}

		protected override void OnMatchChanged()
		{
			OnPropertyChanged("MatchingObject");
		}
	}

	public class PropertyTreeNodeViewModel : PropertyMatcherDialogTreeNodeViewModel
	{
		private string m_unitOverwrite;

		public PropertyTreeNodeViewModel(MatchObject<object> matchingObject, TreeViewModel treeView, PropertyMatcherDialogTreeNodeViewModel parent) : base(matchingObject, treeView, parent)
		{

		}

		public IEnumerable<string> Value
		{
			get
			{
				return m_MatchObject.Values;
			}
		}

		/// <summary>
		/// Set when the matcher view model replays a stored map, and read when a new property map
		/// is recorded. Unit is notified as well, because its value falls back on this one.
		/// </summary>
		public string UnitOverwrite
		{
			get { return m_unitOverwrite; }
			set
			{
				if (m_unitOverwrite != value)
				{
					m_unitOverwrite = value;
					OnPropertyChanged("UnitOverwrite");
					OnPropertyChanged("Unit");
				}
			}
		}

		public string Unit
		{
			get
			{
				// A non-null overwrite wins, even an empty string. Otherwise the unit of the
				// associated SimpleProperty is shown, or null when it has none. Create builds this
				// class only for SimpleProperty nodes, so the cast holds for nodes made there.
				if (m_unitOverwrite != null)
					return m_unitOverwrite;

				LorreVan.Units.UnitOfMeasure unit = (m_MatchObject.AssociatedObject as SimpleProperty).Unit;
				return unit != null ? unit.ToString() : null;
			}
		}

		public string MatchingObject
		{
			get { return string.Join(", ", MatchObject.MatchedObjects.Select(a => a.ToString())); }
		}

		protected override void OnMatchChanged()
		{
			OnPropertyChanged("MatchingObject");
		}
	}

	public class PropertySetTreeNodeViewModel : PropertyMatcherDialogTreeNodeViewModel
	{
		public PropertySetTreeNodeViewModel(MatchObject<object> matchingObject, TreeViewModel treeView, PropertyMatcherDialogTreeNodeViewModel parent) : base(matchingObject, treeView, parent)
		{

		}
	}

	public class ObjectTreeNodeViewModel : PropertyMatcherDialogTreeNodeViewModel
	{
		public ObjectTreeNodeViewModel(MatchObject<object> matchingObject, TreeViewModel treeView, PropertyMatcherDialogTreeNodeViewModel parent) : base(matchingObject, treeView, parent)
		{

		}

		public string MatchingObject
		{
			// Same comma-joined text as on property and material nodes, refreshed through
			// OnMatchChanged.
			get { return string.Join(", ", MatchObject.MatchedObjects.Select(a => a.ToString())); }
		}

		protected override void OnMatchChanged()
		{
			OnPropertyChanged("MatchingObject");
		}
	}
}
