/*
 * Wall type with layered materials, created in the model as an empty wall type entity. Its
 * constructor's empty try/finally only calls FinishObjectChange, closing the change that the base
 * constructor leaves open.
 */
using LorreVan.Internal;

using Xbim.Common;
using xbim_ifc = Xbim.Ifc4.Interfaces;

namespace LorreVan.Architecture
{
    public class WallType
    	: LayeredMaterialProductType
	{
		internal WallType(Model model, xbim_ifc.IIfcWallType ifc)
			: base(model, ifc)
		{ }

		#region Создание экземпляров

		/// <summary>
		/// Создание экземпляра публичном типе стен
		/// </summary>
		public WallType(Model model, string name, MaterialLayerSet materials = null)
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
			return factory.WallType(ifc =>
			{
			});
		}
	}
}
