using Pelvira.Geometry;

namespace Pelvira.Symbols
{
    /// <summary>The parameters of an arrow of a symbol (a position arrow, a dimension number's arrow).</summary>
    public class McArrow
    {
        /// <summary>The type of the arrow.</summary>
        public Arrows Type { get; set; }
    }
}
