/*
 * Contract for an enumerable set of style properties keyed by name. It supports adding, removing
 * and looking up a property, and offers two separate presence checks, Has and HasOwn.
 */
using System.Collections.Generic;

namespace Pelvira.Architecture
{
    internal interface IStylePropertyCollection : IEnumerable<StyleProperty>
    {
        void Add(string propertyName, object value);
        void Remove(string propertyName);
        bool Has(string propertyName);
        bool HasOwn(string propertyName);

        StyleProperty GetProperty(string name);
    }
}
