/*
 * Declares a callback that receives the new and the old project node arrays.
 */
namespace Pelvira.Architecture.ViewModels
{
    internal delegate void PrepareExistingProjects(IProjectNode[] newProjects, IProjectNode[] oldProjects);
}
