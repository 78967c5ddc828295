using System.Collections.Generic;
using LorreVan;

namespace Pelvira.Architecture.Ifc.Tools
{
    /// <summary>
    /// Reads the IFC properties of an object as a sequence.
    /// </summary>
    internal interface IIfcPropertyProvider
    {
        IEnumerable<IfcProperty> ProvideFrom(BaseObject ifcObject);
    }
}
