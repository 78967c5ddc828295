/*
 * Copies material layer lists between a style, a project-side adapter and an entity. A style that
 * defines "material_layers_id" takes precedence, and in that case the object-level materials are
 * not carried over.
 */
namespace Pelvira.Architecture
{
	class MaterialLayersObjectAdapter
	{
		/// <summary>
		/// Always returns true, even when the style has no layer property and nothing is assigned.
		/// </summary>
		public bool UpdateObjectFromStyle(StyleNode style, IMaterialLayersObject dbAdapter)
		{
			if (style.StyleProperties.Has("material_layers_id"))
			{
				var slabStyleProp = style.StyleProperties.GetProperty("material_layers_id");

				if (slabStyleProp != null)
				{
					var styleMaterials = (IMaterialLayerCollectionNode)slabStyleProp.GetValue();
					// A property that holds no collection clears the object's materials rather
					// than leaving them as they were.
					dbAdapter.Materials = styleMaterials != null ? styleMaterials.Materials : null;
				}
				
			}
			return true;
		}

		internal void UpdateMainNode(StyleNode style,
			IMaterialLayersObject prjAdapter, IMaterialLayersObject materialEntity)
		{
			if (materialEntity == null) return;
			if (style != null)
			{
				if (!style.StyleProperties.Has("material_layers_id"))
				{
					prjAdapter.Materials = materialEntity.Materials;
				}
				else
				{
					// The style owns the layers here, so the project side keeps none of its own.
					prjAdapter.Materials = null;
				}
			}
			else
			{
				prjAdapter.Materials = materialEntity.Materials;
			}
		}

		public void UpdateObjectFromCommonNode(StyleNode style,
			IMaterialLayersObject someMaterialsProjectAdapter, IMaterialLayersObject someMaterialsObject)
		{
			if (someMaterialsObject == null) return;

			// A null style is treated the same as a style without layers, so the project adapter's
			// list is copied onto the object.
			if (style == null || !style.StyleProperties.Has("material_layers_id"))
			{
				if (someMaterialsProjectAdapter != null)
				{
					someMaterialsObject.Materials = someMaterialsProjectAdapter.Materials;
				}
			}
		}
	}
}
