/*
 * Declares an enumerable set of StoreyPlanNode items that can create a new plan from a name.
 */
using System.Collections;
using System.Collections.Generic;

namespace Pelvira.Architecture
{
    internal interface IStoreyPlanCollection: IEnumerable<StoreyPlanNode>
    {
        StoreyPlanNode Create(string storeyPlanName);
    }
}
