using Pelvira.Geometry;
using Multicad.Drawing;

namespace Pelvira.Architecture.Ifc
{
    /// <summary>
    /// Application entry points for building, viewing and deleting IFC 3D content.
    /// </summary>
    internal interface IIfcViewerApp : IArchAppBase
    {
        /// <summary>
        /// Creates the 3d model from current project.
        /// Model will be created from everything what project contains
        /// </summary>
        /// <param name="project">whose contents to use for model creation</param>
        void Create3DModel(ProjectNode project);

        IIfcExportAdapter IfcExportAdapter { get; }
        IIfcModelProvider EmptyIfcModelProvider { get; }
        /// <summary>
        /// The disposeOfModel flag tells whether the model from the provider is released once the
        /// view has been built.
        /// </summary>
        IMcIfcEntity IfcView3D(IIfcModelProvider ifcModelProvider, IProgressListener progressListener, bool disposeOfModel);
        void ExecuteCommandIfcView3D();
        void ExecuteCommandDeleteIfcEntity(IMcIfcEntity ifcEntity);
    }
}
