/*
 * Holds a room's garniture entries and keeps their backing XML and their cross-dependencies in
 * step. It subscribes to each added item's PropertyChanged. When an item leaves the collection, it
 * unsubscribes and detaches every prop node from its parent XML node. Property changes named
 * "OtherWallAreas", "Openings" and "ReAllocateOpenings" recompute wall-area entries or rewrite the
 * element type of opening props from their wall group. Dispose sets a flag first, so the clearing
 * that follows leaves the XML untouched.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using Pelvira.DatabaseServices;
using Pelvira.DataServices;

namespace Pelvira.Architecture
{
	class GarnitureCollection : Collection<GarnitureInfo>, IDisposable
	{
		public void Dispose()
		{
			// Set before ClearItems so that disposal removes items from the list without deleting
			// their XML nodes.
			m_bFinsh = true;
			Items.ToList().ForEach(item => item.Dispose());
			ClearItems();
		}

		protected override void InsertItem(int index, GarnitureInfo newItem)
		{
			newItem.PropertyChanged += OnPropertyChangedEventHandler;
			base.InsertItem(index, newItem);
		}

		protected override void SetItem(int index, GarnitureInfo newItem)
		{
			// A replacing item is subscribed like a newly inserted one.
			newItem.PropertyChanged += OnPropertyChangedEventHandler;
			base.SetItem(index, newItem);
		}

		protected override void RemoveItem(int index)
		{
			// Outside disposal, removing an entry also deletes its props' XML nodes, so removal
			// here changes the stored room data.
			if (!m_bFinsh)
			{
				GarnitureInfo info = Items[index];
				info.PropertyChanged -= OnPropertyChangedEventHandler;
				info.props.ForEach(src =>
				{
					src.Node.ParentNode.RemoveChild(src.Node);
				});
			}
				
			base.RemoveItem(index);
		}

		protected override void ClearItems()
		{
			if (!m_bFinsh)
			{
				foreach (var info in Items)
				{
					info.PropertyChanged -= OnPropertyChangedEventHandler;
					info.props.ForEach(src =>
					{
						src.Node.ParentNode.RemoveChild(src.Node);
					});
				}
			}

			base.ClearItems();
		}

		public void OnPropertyChangedEventHandler(object sender, PropertyChangedEventArgs e)
		{
			// A change to any wall area makes every wall-area entry recalculate.
			if (e.PropertyName == "OtherWallAreas")
			{
				foreach (GarnitureInfo item in this)
				{
					if (item.IsWallArea)
					{
						item.RecalculateAndNotify();
					}
				}
			}
			else if (e.PropertyName == "Openings")
			{
				// The sender is the wall-area entry whose openings changed. Each opening prop in
				// that entry's wall group takes the sender's ElementType.
				var garniture = sender as GarnitureInfo;
				if (garniture != null)
				{
					foreach (var item in this)
					{
						if (item.IsOpening)
						{
							bool changed = false;
							for (var i = 0; i < item.props.Count; i++)
							{
								// props[i] and objects[i] are indexed in step; a prop without a
								// "loop_idx" is not bound to a segment and is skipped.
								string index = Util.ObjectToString(item.props[i].ObjectProperties.GetValueEx("loop_idx", string.Empty));
								if (!Util.IsEmpty(index))
								{
									string wallGroup = item.objects[i].WallGroups.GetGroupName(new LoopIndex(index));
									if (garniture.GetWallGroupName(garniture.CalculateBy) == wallGroup)
									{
										item.props[i].ObjectProperties["element_type"] = garniture.ElementType;
										changed = true;
									}
									else if (wallGroup == Resources.RoomDialogResources.GarnitureCtl_MainWallGroup)
									{
										item.props[i].ObjectProperties["element_type"] = GetElementTypeByWallGroup(wallGroup);
										changed = true;
									}
								}
							}
							// Only entries that had a prop rewritten are recalculated and
							// notified.
							if (changed)
							{
								item.RecalculateAndNotify();
							}
						}
					}
				}
			}
			else if (e.PropertyName == "ReAllocateOpenings")
			{
				// Here the sender is a wall-group name rather than a GarnitureInfo. Openings in
				// that group, or in the main group, get the element type looked up for their
				// group.
				var wallGroup = sender as string;
				foreach (var item in this)
				{
					if (item.IsOpening)
					{
						bool changed = false;
						for (var i = 0; i < item.props.Count; i++)
						{
							string index = Util.ObjectToString(item.props[i].ObjectProperties.GetValueEx("loop_idx", string.Empty));
							if (!Util.IsEmpty(index))
							{
								string propWallGroup = item.objects[i].WallGroups.GetGroupName(new LoopIndex(index));
								if (wallGroup == propWallGroup)
								{
									item.props[i].ObjectProperties["element_type"] = GetElementTypeByWallGroup(propWallGroup);
									changed = true;
								}
								else if (propWallGroup == Resources.RoomDialogResources.GarnitureCtl_MainWallGroup)
								{
									item.props[i].ObjectProperties["element_type"] = GetElementTypeByWallGroup(propWallGroup);
									changed = true;
								}
							}
						}
						if (changed)
						{
							item.RecalculateAndNotify();
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the first wall-area entry's type for the group, or an empty string when no wall
		/// area covers it.
		/// </summary>
		private string GetElementTypeByWallGroup(string wallGroup)
		{
			foreach (var info in this)
			{
				if (info.IsWallArea && (info.GetWallGroupName(info.CalculateBy) == wallGroup))
				{
					return info.ElementType;
				}
			}
			return string.Empty;
		}

		private bool m_bFinsh = false;
	}
}
