/*
 * Contract for an enumerable set of storey plan nodes that creates a new plan from a given name.
 */
using System.Collections.Generic;

namespace Pelvira.Architecture
{
    internal interface IStoreyPlanCollection : IEnumerable<StoreyPlanNode>
    {
        StoreyPlanNode Create(string storeyPlanName);
    }
}
