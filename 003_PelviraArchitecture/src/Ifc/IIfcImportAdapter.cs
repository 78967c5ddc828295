/*
 * Contract that imports a model into a solution, returns the resulting project node and raises a
 * completion event.
 */
using System;
using LorreVan;

namespace Pelvira.Architecture.Ifc
{
    internal interface IIfcImportAdapter
    {
        ProjectNode Import(Model model, SolutionNode projectNode);
        event EventHandler<IfcOperationCompletedEventArgs> ModelImportCompleted;
    }
}
