/*
 * Given a changed layered material, finds the styles in the group whose "material_layers_id"
 * property refers to it, and has each one update its dependent objects.
 */
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture
{
	/// <summary>
	/// Класс, обеспечивающий некоторые сквозные связи в иерархии.
	/// </summary>
	internal class ProjectEventMediator : IProjectEventMediator
	{
		public void MaterialLayerCollectionChanged(StyleGroupNode interestedGroup, IMaterialLayerCollectionNode eventSource)
		{
			var stylesWithMaterialLayer = new StyleHierarchyVisitor()
					.Find(interestedGroup, style =>
					{
						if (style.StyleProperties.Has("material_layers_id"))
						{
							var collectionValue
								= (IMaterialLayerCollectionNode)style.StyleProperties.GetProperty("material_layers_id").GetValue();
							// Styles are matched by collection Id, not by reference.
							return collectionValue != null && collectionValue.Id == eventSource.Id;
						}
						return false;
					});

			foreach (var style in stylesWithMaterialLayer)
			{
				style.UpdateDependentObjects();
			}
		}
	}
}
