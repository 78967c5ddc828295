namespace Pelvira.Architecture
{
    /// <summary>
    /// A named collection of material layers of the project (MaterialLayerCollectionNode), which a
    /// style's material layers property names.
    /// </summary>
    internal interface IMaterialLayerCollectionNode : IModelObject
    {
        MaterialLayerCollectionBase Materials { get; set; }

        bool ComponentsAreReversed { get; set; }
    }
}
