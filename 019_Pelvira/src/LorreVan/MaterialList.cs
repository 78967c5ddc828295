/*
 * Wraps an IFC material list, a flat collection of materials whose Name always reads null. Both
 * the model constructor and Add append each material's IFC record, and Add unwraps a MaterialLayer
 * to its inner material first.
 */
namespace LorreVan
{
	using System.Collections.Generic;
    using Xbim.Ifc4.Interfaces;
    using Xbim.Ifc4.MaterialResource;
	using Xbim.Common;

	public class MaterialList : MaterialCollection
    {
        public override string Name {
            get => null;
            set { ; }
        }

		internal MaterialList(Model model, IIfcMaterialList ifc) : base(model, ifc) { }

		public MaterialList(Model model, IEnumerable<Material> materials) : base(model, true)
		{
			try
			{
				foreach (var material in materials)
				{
					Native.Materials.Add(material.Native);
				}
			}
			finally
			{
				FinishObjectChange();
			}
		}

		internal IIfcMaterialList Native => _NativeIfcObject as IIfcMaterialList;

		public virtual void Add(Material material)
		{
			if (material is MaterialLayer)
				Native.Materials.Add((material as MaterialLayer).Material.Native);
			else if (material != null)
				Native.Materials.Add(material.Native);
		}

		protected override Xbim.Common.IPersistEntity CreateIfcEntity(Create factory)
        => factory.MaterialList(matl => { });
    }
}
