/*
 * Base for product types whose material is a layer set; the wall and slab types derive from it.
 * The naming constructor sets the name and associates the layer set, and cancels the object change
 * on failure. It leaves the call to FinishObjectChange to the derived constructors, which make it
 * in their own finally blocks.
 */
using LorreVan.Internal;
using System;

using Xbim.Common;
using xbim_ifc = Xbim.Ifc4.Interfaces;

namespace LorreVan.Architecture
{
    public abstract class LayeredMaterialProductType
    	: ProductType
    {
		#region Создание экземпляров

		/// <summary>
		/// Создание экземпляра внутреннего типа
		/// </summary>
		protected LayeredMaterialProductType(Model model, xbim_ifc.IIfcBuildingElementType ifc)
			: base(model, ifc)
		{ }

		/// <summary>
		/// Создание экземпляра слоистого типа слоистого типа
		/// </summary>
		protected LayeredMaterialProductType(Model model, string name, MaterialLayerSet materials = null)
			: base(model)
		{
			try
			{
				if (name != null)
					Name = name;

				if (materials != null)
					model.RelationHelper.AssociateMaterial(this, materials);
			}
			catch (Exception)
			{
				CancelObjectChange();
				throw;
			}
		}

		#endregion

		#region Свойства

		/// <summary>
		/// Материал соответсвующий element.
		/// </summary>
		public new MaterialLayerSet Materials
		{
			// Returns null when the associated material is not a layer set.
			get { return base.Materials as MaterialLayerSet; }
			set
			{
				try
				{
					// Unlike the constructor, the setter opens and finishes its own change,
					// cancelling it if the association throws.
					StartObjectChange("Materials_set");
					this.Model.RelationHelper.AssociateMaterial(this, value);
				}
				catch (Exception)
				{
					CancelObjectChange();
					throw;
				}
				finally
				{
					FinishObjectChange();
				}
			}
		}

		#endregion
	}
}
