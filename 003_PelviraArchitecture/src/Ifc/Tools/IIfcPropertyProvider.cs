/*
 * Contract that produces property objects from a base object read from a model.
 */
using System.Collections.Generic;
using LorreVan;

namespace Pelvira.Ifc.IfcViewer.Tools
{
    internal interface IIfcPropertyProvider
    {
        IEnumerable<Pelvira.Bim.IfcProperty> ProvideFrom(BaseObject ifcObject);
    }
}
