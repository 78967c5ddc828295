using System.Collections.Generic;
using Pelvira;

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

        /// <summary>Writes the width and each weld.</summary>
        public hresult write(McStream S)
        {
            S.PutVersion(1, 0);
            S.PutDouble(mWidth);
            S.PutInt(mWelds.Count);
            foreach (Weld weld in mWelds.Values)
                weld.write(S);
            S.WriteVersionBlockEnd();
            return hresult.s_Ok;
        }

        /// <summary>Reads what write wrote: the welds keyed by the pair each joins.</summary>
        public hresult read(McStream S)
        {
            short majorVersion, minorVersion;
            int count;
            if (!S.GetVersion(out majorVersion, out minorVersion) || majorVersion != 1
                || !S.GetDouble(out mWidth) || !S.GetInt(out count))
                return hresult.e_Fail;
            mWelds = new Dictionary<PairId, Weld>();
            for (int i = 0; i < count; i++)
            {
                Weld weld = new Weld();
                hresult res = weld.read(S);
                if (res != hresult.s_Ok)
                    return res;
                mWelds[weld.ParentsId] = weld;
            }
            return S.ReadVersionBlockEnd() ? hresult.s_Ok : hresult.e_InvalidArg;
        }
    }
}
