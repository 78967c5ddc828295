/*
 * Lets a slab-embedded node expose its PositionNode for reading only.
 */
namespace Pelvira.Architecture
{
    internal interface ISlabEmbeddedNode
    {
        /// <summary>
        /// Позиция
        /// </summary>
        PositionNode Position { get; }
    }
}
