/*
 * Passes a change of a material layer collection on to the styles that use it. It searches one
 * style group for styles whose material_layers_id property refers to a collection with the same
 * Id, then asks each match to update its dependent objects.
 */
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    internal class ProjectEventMediator : IProjectEventMediator
    {
        public void MaterialLayerCollectionChanged(StyleManagerStoreNode interestedGroup,
            IMaterialLayerCollectionNode eventSource)
        {
            var interestedStyles = new StyleHierarhyVisitor().Find(interestedGroup, s =>
            {
                if (!s.StyleProperties.Has("material_layers_id"))
                {
                    return false;
                }

                var materials = (IMaterialLayerCollectionNode)s.StyleProperties.GetProperty("material_layers_id").GetValue();
                return materials != null && materials.Id == eventSource.Id;
            });

            foreach (var interestedStyle in interestedStyles)
            {
                interestedStyle.UpdateDependentObjects();
            }
        }
    }
}
