/*
 * Contract for a node that holds the styles of one storey object category, exposes them and
 * creates new ones.
 */
using System.Collections.Generic;

namespace Pelvira.Architecture
{
    internal interface IStyleCollection : IArchNode
    {
        IEnumerable<StyleNode> Styles { get; }
        StyleNode CreateStyle();
        StoreyObjectCategory Category { get; }
    }
}
