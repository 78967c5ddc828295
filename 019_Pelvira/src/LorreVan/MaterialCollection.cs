/*
 * Wraps any IFC material selection (a single material, a layer, a layer set, a layer set usage, a
 * list or a constituent set) and exposes the materials it contains as Material wrappers. The
 * static Create picks the concrete subclass from the runtime IFC interface, so callers get
 * MaterialLayer, MaterialLayerSet and the rest through one entry point. Enumeration and the
 * Materials property walk the same type branches. The enumerator yields lazily from the live IFC
 * data, while Materials copies the result into a list at call time.
 */
namespace LorreVan
{
	using System.Collections;
	using System.Collections.Generic;
	using Xbim.Ifc4.Interfaces;
	using Xbim.Ifc4.MaterialResource;
	using Xbim.Ifc4.PropertyResource;
	using Xbim.Common;

	public class MaterialCollection : BaseRoot, IEnumerable<Material>
	{
		/// <summary>
		/// Null when there is no wrapped record or the record does not implement
		/// IIfcMaterialSelect; every branch below treats that as having no materials.
		/// </summary>
		internal IIfcMaterialSelect Native => _NativeIfcObject as IIfcMaterialSelect;

		protected MaterialCollection(Model model, bool bCreateDbRecord) : base(model, bCreateDbRecord) 
		{
		}
		protected MaterialCollection(Model model, IIfcMaterial ifc) : base(model, ifc) 
		{
		}
		protected MaterialCollection(Model model, IIfcMaterialLayer ifc) : base(model, ifc)
		{
		}
		protected MaterialCollection(Model model, IIfcMaterialList ifc) : base(model, ifc)
		{
		}
		protected MaterialCollection(Model model, IIfcMaterialLayerSet ifc) : base(model, ifc)
		{
		}
		protected MaterialCollection(Model model, IIfcMaterialLayerSetUsage ifc) : base(model, ifc)
		{
		}
		protected MaterialCollection(Model model, IIfcMaterialConstituentSet ifc) : base(model, ifc)
		{
		}

		/// <summary>
		/// Create uses this for a null selection. It enumerates nothing, its Name is always null
		/// and its CreateIfcEntity returns null.
		/// </summary>
		public static MaterialCollection EmptyMaterialCollection(Model model) => new MaterialCollection(model, false);

		public override string Name { get => null; set { ; } }

		protected override Xbim.Common.IPersistEntity CreateIfcEntity(Xbim.Ifc4.Interfaces.Create factory) => null;

		/// <summary>
		/// Yields a new Material wrapper for each contained IFC material, created again on every
		/// pass. Layers and constituents without a material are skipped, so a set of three layers
		/// with one empty layer yields two items. Entries of a material list are yielded as they
		/// are. A layer set usage is followed through ForLayerSet to the layers of the set it
		/// references.
		/// </summary>
		public IEnumerator<Material> GetEnumerator()
		{
			if (Native == null)
			{
				yield break;
			}
			else if (Native is IIfcMaterialLayer)
			{
				var mat = (Native as IIfcMaterialLayer).Material;
				if (mat != null)
					yield return new Material(Model, mat);
			}
			else if (Native is IIfcMaterial)
				yield return new Material(Model, Native as IIfcMaterial);
			else if (Native is IIfcMaterialList)
				foreach (var mat in (Native as IIfcMaterialList).Materials)
					yield return new Material(Model, mat);
			else if (Native is IIfcMaterialLayerSet)
				foreach (var layer in (Native as IIfcMaterialLayerSet).MaterialLayers)
				{
					var mat = layer.Material;
					if (mat != null)
						yield return new Material(Model, mat);
				}
			else if (Native is IIfcMaterialLayerSetUsage)
				foreach (var layer in (Native as IIfcMaterialLayerSetUsage).ForLayerSet.MaterialLayers)
				{
					var mat = layer.Material;
					if (mat != null)
						yield return new Material(Model, mat);
				}
			else if (Native is IIfcMaterialConstituentSet)
				foreach (var constituent in (Native as IIfcMaterialConstituentSet).MaterialConstituents)
					if (constituent != null)
						if (constituent.Material != null)
							yield return new Material(Model, constituent.Material);
		}

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		/// <summary>
		/// Builds the same sequence as the enumerator, but eagerly into a new list, so the result
		/// is a fixed snapshot of which materials were present. An empty or unrecognised selection
		/// gives an empty list, never null.
		/// </summary>
		public IEnumerable<Material> Materials
		{
			get
			{
				var retL = new List<Material>();
				if (Native != null)
				{
					if (Native is IIfcMaterialLayer)
					{
						var mat = (Native as IIfcMaterialLayer).Material;
						if (mat != null)
							retL.Add(new Material(Model, mat));
					}
					else if (Native is IIfcMaterial)
						retL.Add(new Material(Model, Native as IIfcMaterial));
					else if (Native is IIfcMaterialList)
						foreach (var mat in (Native as IIfcMaterialList).Materials)
							retL.Add(new Material(Model, mat));
					else if (Native is IIfcMaterialLayerSet)
						foreach (var layer in (Native as IIfcMaterialLayerSet).MaterialLayers)
						{
							var mat = layer.Material;
							if (mat != null)
								retL.Add(new Material(Model, mat));
						}
					else if (Native is IIfcMaterialLayerSetUsage)
						foreach (var layer in (Native as IIfcMaterialLayerSetUsage).ForLayerSet.MaterialLayers)
						{
							var mat = layer.Material;
							if (mat != null)
								retL.Add(new Material(Model, mat));
						}
					else if (Native is IIfcMaterialConstituentSet)
						foreach (var constituent in (Native as IIfcMaterialConstituentSet).MaterialConstituents)
							if (constituent != null)
								if (constituent.Material != null)
									retL.Add(new Material(Model, constituent.Material));
				}
				return retL;
			}
		}
		private static MaterialCollection Create(IIfcMaterial ifc, Model model) => new Material(model, ifc);
		private static MaterialCollection Create(IIfcMaterialLayer ifc, Model model) => new MaterialLayer(model, ifc);
		private static MaterialCollection Create(IIfcMaterialLayerSet ifc, Model model) => new MaterialLayerSet(model, ifc);
		private static MaterialCollection Create(IIfcMaterialLayerSetUsage ifc, Model model) => new MaterialLayerSetUsage(model, ifc);
		private static MaterialCollection Create(IIfcMaterialList ifc, Model model) => new MaterialList(model, ifc);
		private static MaterialCollection Create(IIfcMaterialConstituentSet ifc, Model model) => new Materials.MaterialConstituentSet(model, ifc);

		/// <summary>
		/// Dispatches on the runtime interface of the IFC selection. A null selection gives an
		/// empty collection rather than null. A constituent without a material, or any selection
		/// kind not tested here, returns null, so callers must check the result.
		/// </summary>
		public static MaterialCollection Create(IIfcMaterialSelect material, Model model)
		{
			if (material == null)
				return EmptyMaterialCollection(model);
			if (material is IIfcMaterialLayerSetUsage)
				return Create(material as IIfcMaterialLayerSetUsage, model);
			if (material is IIfcMaterialLayerSet)
				return Create(material as IIfcMaterialLayerSet, model);
			if (material is IIfcMaterialLayer)
				return Create(material as IIfcMaterialLayer, model);
			if (material is IIfcMaterialList)
				return Create(material as IIfcMaterialList, model);
			if (material is IIfcMaterialConstituentSet)
				return Create(material as IIfcMaterialConstituentSet, model);
			// A single constituent is not wrapped as itself; it is unwrapped to its material and
			// returned as a plain Material.
			if (material is Xbim.Ifc4.Interfaces.IIfcMaterialConstituent)
			{
				var constituent = material as Xbim.Ifc4.Interfaces.IIfcMaterialConstituent;
				if (constituent.Material != null)
					return Create(constituent.Material, model);
				return null;
			}
			if (material is IIfcMaterial)
				return Create(material as IIfcMaterial, model);
			return null;
		}
	}
}
