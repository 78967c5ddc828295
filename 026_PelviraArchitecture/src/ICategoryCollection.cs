/*
 * Declares an enumerable collection of T that is indexed by StyleCategory, with an Add method that
 * takes only the category.
 */
using System.Collections;
using System.Collections.Generic;

namespace Pelvira.Architecture
{
    internal interface ICategoryCollection<T>: IEnumerable<T>
    {
        T this[StyleCategory category] { get; }

        void Add(StyleCategory category);
    }
}
