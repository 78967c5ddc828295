using System.Collections;
using System.Collections.Generic;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Collection indexed by object category instead of position.
    /// </summary>
    internal interface ICategoryCollection<T>: IEnumerable<T>
    {
        T this[StoreyObjectCategory category] { get; }

        void Add(StoreyObjectCategory category);
    }
}
