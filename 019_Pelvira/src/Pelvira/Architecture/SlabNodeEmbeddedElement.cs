/*
 * A plain holder pairing a slab's embedded contour with its index, comment and embedding type.
 */
namespace Pelvira.Architecture
{
    internal class SlabNodeEmbeddedElement
    {
        public int Index { get; set; }

        public string Comment { get; set; }

        public ContourNode Element { get; set; }

        public SlabElementEmbeddingType EmbeddingType { get; set; }

        public SlabNodeEmbeddedElement()
        {
        }
    }
}
