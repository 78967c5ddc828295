/*
 * Holds an ordered set of material layers, either detached in a private list or bound to an IFC
 * layer set in a model. GetOrCreateNative bridges the two by writing a detached set into the model
 * on demand. IsEqualTo compares two sets layer by layer, so callers can skip rewriting a set that
 * has not changed. Thickness and the comparison both go through the hiding GetEnumerator, which
 * also serves the layer set usage subclass.
 */
namespace LorreVan
{
    using System.Collections;
    using System.Collections.Generic;
	using System.Linq;
	using Pelvira;
using Pelvira.Bim;
    using Xbim.Ifc4.MeasureResource;
    using Xbim.Ifc4.Interfaces;
	using Xbim.Common;
	using Xbim.Ifc4.MaterialResource;

	public class MaterialLayerSet : MaterialCollection, IEnumerable<MaterialLayer>
    {
		private string _name;
		private List<MaterialLayer> _materialLayers = new List<MaterialLayer>();
		protected MaterialLayerSet(Model model, bool bCreateDbRecord) : base(model, bCreateDbRecord) { }
		protected MaterialLayerSet(Model model, IIfcMaterialLayerSetUsage ifc) : base(model, ifc) { }
		internal MaterialLayerSet(Model model, IIfcMaterialLayerSet ifc) : base(model, ifc) { }

		public MaterialLayerSet(MaterialLayer materialLayer, string name = null) : this(materialLayer == null ? new MaterialLayer[0] : new[] { materialLayer }, name) { }

		public MaterialLayerSet(IList<MaterialLayer> materialLayers, string name = null) : base(null, false)
        {
			_name = name;
			if (materialLayers != null)
				_materialLayers.AddRange(materialLayers);
		}

		/// <summary>
		/// Each given layer is copied through the MaterialLayer model constructor, so even layers
		/// already bound to a model get new IFC layer records. A null list throws when iterated.
		/// </summary>
		public MaterialLayerSet(Model model, IList<MaterialLayer> materialLayers, string name = null) : base(model, true)
		{
			try
			{
				Native.LayerSetName = name;
				foreach (var layer in materialLayers)
				{
					Native.MaterialLayers.Add(new MaterialLayer(model, layer).Native);
				}
			}
			finally
			{
				FinishObjectChange();
			}
		}

		internal IIfcMaterialLayerSet Native => _NativeIfcObject as IIfcMaterialLayerSet;

		/// <summary>
		/// Sum of the enumerated layer thicknesses. For example, layers of 100, 50 and 150 give
		/// 300, and an empty set gives 0.
		/// </summary>
		public double Thickness
		{
			get
			{
				double thickness = 0;
				foreach (var layer in this)
					thickness += layer.Thickness;
				return thickness;
			}
		}

		protected override Xbim.Common.IPersistEntity CreateIfcEntity(Create factory)
		{
			var l = Model.New(f =>
				f.MaterialLayerSet(lset =>
				{
				}));
			return l;
		}

		/// <summary>
		/// Tests _NativeIfcObject rather than Native, because in the usage subclass Native (cast to
		/// IIfcMaterialLayerSet) is null; a usage is followed to its ForLayerSet instead. This
		/// method hides the base enumerator, so enumerating through IEnumerable&lt;Material&gt;
		/// still yields plain materials.
		/// </summary>
		public new IEnumerator<MaterialLayer> GetEnumerator()
		{
			if (_NativeIfcObject is IIfcMaterialLayerSet)
				foreach (var layer in (_NativeIfcObject as IIfcMaterialLayerSet).MaterialLayers)
					yield return new MaterialLayer(Model, layer);
			else if (_NativeIfcObject is IIfcMaterialLayerSetUsage)
				foreach (var layer in (_NativeIfcObject as IIfcMaterialLayerSetUsage).ForLayerSet.MaterialLayers)
					yield return new MaterialLayer(Model, layer);
			else
				foreach (var layer in _materialLayers)
					yield return layer;
		}
		public override string Name 
		{ 
			get
			{
				if (Native == null)
					return _name;
				var layerSetName = Native.LayerSetName;
				if (!layerSetName.HasValue)
					return null;
				return layerSetName.Value;
			}
			set
			{
				if (Native != null)
				{
					StartObjectChange(nameof(Name));
					try
					{
						Native.LayerSetName = value;
					}
					finally
					{
						FinishObjectChange();
					}
				}
				else
				{
					_name = value;
				}
			}
		}

		/// <summary>
		/// When the set is detached, writes a new set into the model and returns that record. This
		/// object itself stays detached, so repeated calls create further records.
		/// </summary>
		internal IIfcMaterialLayerSet GetOrCreateNative(Model model)
		{
			var layerSet = Native;
			if (layerSet == null)
			{
				var tmp = new MaterialLayerSet(model, this.ToList<MaterialLayer>(), _name);
				layerSet = tmp.Native;
			}
			return layerSet;
		}

		/// <summary>
		/// Two sets are equal when their names match and their layers agree position by position on
		/// material name (compared ordinally, with null equal to null), air type and thickness. The
		/// thickness check goes through Util.FNE.
		/// </summary>
		internal bool IsEqualTo(MaterialLayerSet layerSet2)
		{
			var layerSet1 = this;
			if (layerSet1.Name != layerSet2.Name)
				return false;

			var layers1 = layerSet1.ToArray<MaterialLayer>();
			var layers2 = layerSet2.ToArray<MaterialLayer>();
			if (layers1.Length != layers2.Length)
				return false;

			for (int i = 0; i < layers1.Length; i++)
			{
				var layer1 = layers1[i];
				var layer2 = layers2[i];
				string mat1 = layer1.Material?.Name;
				string mat2 = layer2.Material?.Name;
				if (!string.Equals(mat1, mat2, System.StringComparison.Ordinal))
					return false;
				if (layer1.IsAir != layer2.IsAir)
					return false;
				if (Util.FNE(layer1.Thickness, layer2.Thickness))
					return false;
			}
			return true;
		}
	}
}
