/*
 * In-memory list of MaterialLayer items with change notification and serialization. Each mutator
 * asks the base class's TrySet first and raises OnCollectionChanged after the change. Add and
 * Insert skip null items, and AddRange skips a null sequence. Serialization writes a version pair,
 * a count, and per-layer values under keys suffixed with the layer index. Deserialization needs a
 * matching major version and every key, and it returns e_Fail at the first missing one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Pelvira;
using Pelvira.Geometry;

namespace Pelvira.Architecture.Materials
{
	/// <summary>
	/// Коллекция слоёв материала.
	/// </summary>
	internal class MaterialLayerCollection : MaterialLayerCollectionBase, IMcSerializable
	{
		private readonly List<MaterialLayer> _items = new List<MaterialLayer>();

		/// <summary>
		/// Версия сериализуемого объекта.
		/// </summary>
		private const int MajorVersion = 1;
		private const int MinorVersion = 1;

		#region MaterialLayerCollectionBase

		public override MaterialLayer this[int index]
		{
			get { return _items[index]; }
			set
			{
				var oldItem = _items[index];
				// Assigning the same reference does nothing. A replacement raises an Add event for
				// the new item, then a Remove event for the old one.
				if (!ReferenceEquals(oldItem, value) && TrySet())
				{
					_items[index] = value;
					OnCollectionChanged(new CollectionChangedEventArgs<MaterialLayer>(CollectionChangedAction.Add, value));
					OnCollectionChanged(new CollectionChangedEventArgs<MaterialLayer>(CollectionChangedAction.Remove, oldItem));
				}
			}
		}

		public override int Count
		{
			get { return _items.Count; }
		}

		public override void Add(MaterialLayer item)
		{
			// A null item is dropped silently, with no event.
			if (item == null)
			{
				return;
			}

			if (TrySet())
			{
				_items.Add(item);
				OnCollectionChanged(new CollectionChangedEventArgs<MaterialLayer>(CollectionChangedAction.Add, item));
			}
		}

		public override void Insert(int index, MaterialLayer item)
		{
			if (item == null)
			{
				return;
			}

			if (TrySet())
			{
				_items.Insert(index, item);
				OnCollectionChanged(new CollectionChangedEventArgs<MaterialLayer>(CollectionChangedAction.Add, item));
			}
		}

		public override void Clear()
		{
			if (TrySet())
			{
				_items.Clear();
				OnCollectionChanged(new CollectionChangedEventArgs<MaterialLayer>(CollectionChangedAction.RemoveRange));
			}
		}

		/// <summary>
		/// Удалить элемент коллекции по индексу.
		/// </summary>
		/// <param name="index">Индекс элемента.</param>
		public override void RemoveAt(int index)
		{
			// The range is checked before TrySet, so a bad index throws even when TrySet would
			// refuse.
			if (index < 0 || index >= _items.Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}

			if (TrySet())
			{
				var item = _items[index];
				_items.RemoveAt(index);
				OnCollectionChanged(new CollectionChangedEventArgs<MaterialLayer>(CollectionChangedAction.Remove, item));
			}
		}

		public override void AddRange(IEnumerable<MaterialLayer> items)
		{
			if (items == null)
			{
				return;
			}

			if (TrySet())
			{
				_items.AddRange(items);
				// One Add event carries the whole sequence rather than one event per item.
				OnCollectionChanged(new CollectionChangedEventArgs<MaterialLayer>(CollectionChangedAction.Add, items));
			}
		}

		public override string ToString()
		{
			return ARRoot.GenerateMaterialCollectionName(this);
		}

		public override IEnumerator<MaterialLayer> GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		#endregion

		#region IMcSerializable members

		public hresult OnMcSerialization(McSerializationInfo info)
		{
			info.Add("Major", MajorVersion);
			info.Add("Minor", MinorVersion);

			// For two layers, the keys include "LayerWidth0" and "LayerWidth1", alongside the
			// other per-layer keys.
			info.Add("LayerCount", Count);
			for (int i = 0; i < Count; i++)
			{
				SerializeLayer(info, i);
			}

			return hresult.s_Ok;
		}

		public hresult OnMcDeserialization(McSerializationInfo info)
		{
			int major;
			int minor;
			// Both version entries must be present.
			if (!info.GetValue("Major", out major) || !info.GetValue("Minor", out minor))
			{
				return hresult.e_Fail;
			}

			// The minor version is not checked, so any minor value under major 1 is accepted.
			if (major == MajorVersion)
			{
				int layerCount;
				if (!info.GetValue("LayerCount", out layerCount))
				{
					return hresult.e_Fail;
				}

				for (int i = 0; i < layerCount; i++)
				{
					var layer = DeserializeLayer(info, i);
					if (layer == null)
					{
						return hresult.e_Fail;
					}

					// Layers are added straight to the list, with no TrySet call and no event.
					// Layers read before a failing one stay in the list.
					_items.Add(layer);
				}

				return hresult.s_Ok;
			}
			return hresult.e_Fail;
		}
		#endregion

		private void SerializeLayer(McSerializationInfo info, int layerIndex)
		{
			MaterialLayer layer = this[layerIndex];

			info.Add("LayerColor" + layerIndex, layer.Color);
			info.Add("LayerHasHatch" + layerIndex, layer.Hatch != null);
			// The hatch is written even when it is null; the reader skips it when the flag is
			// false.
			info.Add("LayerHatch" + layerIndex, layer.Hatch);
			// Only the material's name is written, and the reader resolves it again by name.
			info.Add("LayerMaterialName" + layerIndex, layer.Material != null ? layer.Material.Name : null);
			info.Add("LayerPriority" + layerIndex, layer.Priority);
			info.Add("LayerWidth" + layerIndex, layer.Width);
		}

		private MaterialLayer DeserializeLayer(McSerializationInfo info, int layerIndex)
		{
			Color layerColor;
			if (!info.GetValue("LayerColor" + layerIndex, out layerColor))
			{
				return null;
			}

			bool layerHasHatch;
			if (!info.GetValue("LayerHasHatch" + layerIndex, out layerHasHatch))
			{
				return null;
			}

			EntityGeometry layerHatch;
			if (layerHasHatch)
			{
				layerHatch = new EntityGeometry();
				if (!info.GetObject("LayerHatch" + layerIndex, layerHatch))
				{
					return null;
				}
			}
			else
			{
				layerHatch = null;
			}

			string layerMaterialName;
			if (!info.GetValue("LayerMaterialName" + layerIndex, out layerMaterialName))
			{
				return null;
			}

			Material layerMaterial;
			if (layerMaterialName != null)
			{
				// An unknown name yields a new Material built from that name alone.
				if (!MaterialLibrary.Materials.TryGetMaterial(layerMaterialName, out layerMaterial))
				{
					layerMaterial = new Material(layerMaterialName);
				}
			}
			else
			{
				layerMaterial = null;
			}

			int layerPriority;
			if (!info.GetValue("LayerPriority" + layerIndex, out layerPriority))
			{
				return null;
			}

			double layerWidth;
			if (!info.GetValue("LayerWidth" + layerIndex, out layerWidth))
			{
				return null;
			}

			return new MaterialLayer
			{
				Width = layerWidth,
				Priority = layerPriority,
				Material = layerMaterial,
				Color = layerColor,
				Hatch = layerHatch,
			};
		}
	}
}
