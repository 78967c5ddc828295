/*
 * Declares three operations: building a 3D model for a ProjectNode, an IFC update for a project,
 * and clearing a storey long-name cache.
 */
namespace Pelvira.Architecture
{
    internal interface IArchApp
    {
        void Create3DModel(ProjectNode project);
        void IfcUpdate(ProjectNode project);
        void ClearStoreyLongNamesCache();
    }
}
