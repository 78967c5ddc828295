/*
 * Contract for an object that exposes a style, a collection of material layers and a settable
 * thickness.
 */
namespace Pelvira.Architecture
{
    internal interface IStyledMaterialObject
    {
        StyleNode Style { get; }
        MaterialLayerCollectionBase Materials { get; }
        double Thickness { get; set; }
    }
}
