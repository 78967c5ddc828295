/*
 * Declares how a LorreVan Model is filled from a ProjectNode, and an event that signals when model
 * construction has completed.
 */
using System;
using Pelvira.Architecture;
using LorreVan;

namespace Pelvira.Architecture.Ifc
{
    internal interface IIfcExportAdapter
    {
        void PopulateModel(Model model, ProjectNode projectNode);
        event EventHandler<IfcOperationCompletedEventArgs> ModelConstructionCompleted; 
    }
}
