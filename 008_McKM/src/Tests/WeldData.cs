using System.Collections.Generic;

namespace McKM.Tests
{
    /// <summary>The welds of a welded seam: each weld by the pair of objects it joins, and the width of the seam.</summary>
    class WeldData
    {
        public Dictionary<PairId, Weld> mWelds;

        public double mWidth;

        public WeldData(double width)
            : this(new Dictionary<PairId, Weld>(), width)
        {
        }

        public WeldData(Dictionary<PairId, Weld> welds, double width)
        {
            mWelds = welds;
            mWidth = width;
        }
    }
}
