/*
 * Declares how a new ProjectNode is built under a SolutionNode from a LorreVan Model, how an
 * existing project is updated from one, and a completion event.
 */
using System;
using Pelvira.Architecture;
using LorreVan;

namespace Pelvira.Architecture.Ifc
{
    internal interface IIfcImportAdapter
    {
        ProjectNode Import(Model model, SolutionNode solutionNode);
        void Update(Model model, ProjectNode projectNode);
        event EventHandler<IfcOperationCompletedEventArgs> ModelImportCompleted;
    }
}
