/*
 * Slab type with layered materials, created in the model as an empty slab type entity. Its
 * constructor's empty try/finally only calls FinishObjectChange, closing the change that the base
 * constructor leaves open.
 */
using LorreVan.Internal;

using Xbim.Common;
using xbim_ifc = Xbim.Ifc4.Interfaces;
using ifc2x3 = Xbim.Ifc2x3;

namespace LorreVan.Architecture
{
    public class SlabType : LayeredMaterialProductType
	{
		internal SlabType(Model model, xbim_ifc.IIfcSlabType ifc)
			: base(model, ifc)
		{ }

		#region Создание экземпляров

		/// <summary>
		/// Создание экземпляра публичном типе плиты
		/// </summary>
		public SlabType(Model model, string name, MaterialLayerSet materials = null)
			: base(model, name, materials)
		{
			try
			{
			}
			finally
			{
				FinishObjectChange();
			}
		}

		#endregion

		protected override IPersistEntity CreateIfcEntity(xbim_ifc.Create factory)
		{
			return factory.SlabType(ifc =>
			{
			});
		}
	}
}
