/*
 * Contract that fills a model from a project node and raises an event when model construction
 * completes.
 */
using System;
using LorreVan;

namespace Pelvira.Architecture.Ifc
{
    internal interface IIfcExportAdapter
    {
        void PopulateModel(Model model, ProjectNode projectNode);
        event EventHandler<IfcOperationCompletedEventArgs> ModelConstructionCompleted;
    }
}
