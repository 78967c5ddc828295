/*
 * Stores items keyed by their Id. Null items are ignored, and a second item with an existing Id is
 * dropped so the first one stays. Removing an unknown item does nothing, and Get returns null for
 * a missing Id. Items is a live view of the stored values.
 */
using System;
using System.Collections.Generic;
using Pelvira.Bim;

namespace Pelvira.Ifc
{
	public class IfcItemsContainter : IIfcItemsContainter
	{
		private readonly Dictionary<Guid, IfcItem> _mapItems;

		public IfcItemsContainter()
		{
			_mapItems = new Dictionary<Guid, IfcItem>();
		}

		public void Add(IfcItem item)
		{
			if (item == null)
				return;

			if (_mapItems.ContainsKey(item.Id))
				return;

			_mapItems.Add(item.Id, item);
		}

		public void Remove(IfcItem item)
		{
			if (item == null)
				return;

			if (!_mapItems.ContainsKey(item.Id))
				return;

			_mapItems.Remove(item.Id);
		}

		public IfcItem Get(Guid id)
		{
			return _mapItems.TryGetValue(id, out var item) ? item : null;
		}

		public virtual ICollection<IfcItem> Items => _mapItems.Values;
	}
}
