/*
 * Fills every item of the base records with random non-negative integer strings, seeded from
 * TickCount, the first time Records is read.
 */
using System;
using Renlelia.DataSources.Features;

namespace Renlelia.DataSources
{
    [Serializable]
    class RandomDataSource : SimpleDataSource
    {
        /// <summary>
        /// Serialized with the object, so a deserialized instance keeps its values instead of
        /// generating new ones.
        /// </summary>
        bool valuesWrited = false;

        public override RecordsCollection Records
        {
            get
            {
                RecordsCollection res = base.Records;
                if (!valuesWrited)
                {
                    Random rnd = new Random(Environment.TickCount);
                    for (int ri = 0; ri < res.Count; ri++)
                    {
                        var rec = res[ri];
                        for (int ii = 0; ii < rec.Items.Count; ii++)
                            rec.Items[ii].BackValue = rnd.Next().ToString();
                    }
                    valuesWrited = true;
                }
                return res;
            }
        }
    }
}
