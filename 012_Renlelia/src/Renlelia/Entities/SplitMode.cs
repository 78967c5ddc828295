/*
 * Serializable choice among no split, split by height and split by line count.
 */
using System;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;

namespace Renlelia.Entities
{
    [Serializable]
    public enum SplitMode
    {
        None,
        ByHeight,
        ByLinesCount
    }
}
