/*
 * Contract for an object whose style can be read, assigned or removed, and which reports its style
 * category.
 */
using Pelvira;

namespace Pelvira.Architecture
{
    internal interface IStyledObject
    {
        StyleNode GetStyle();
        void SetStyle(StyleNode style);

        void RemoveStyle();

        StyleCategory Category { get; }
    }
}
