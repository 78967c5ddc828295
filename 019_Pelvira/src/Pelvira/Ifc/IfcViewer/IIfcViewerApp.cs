/*
 * IFC viewer application contract over IAppBase: builds an IFC entity in 3D from a model provider
 * with progress reporting, and deletes IFC entities directly or through commands.
 */
using Pelvira.Architecture;
using Pelvira.Architecture.Ifc;
using Pelvira.Ifc.IfcViewer.Tools;


namespace Pelvira.Ifc.IfcViewer
{
    internal interface IIfcViewerApp : IAppBase
    {
        IMcIfcEntity IfcView3D(IIfcModelProvider ifcModelProvider, IProgressListener progressListener, bool disposeOfModel);

        void ExecuteCommandIfcView3D();

        void ExecuteCommandDeleteIfcEntity(IMcIfcEntity ifcEntity);

        void DeleteIfcEntity(IMcIfcEntity ifcEntity);
    }
}
