/*
 * Contract that supplies a project node when it is asked for one.
 */
namespace Pelvira.Architecture.Ifc
{
    internal interface IProjectProvider
    {
        ProjectNode Provide();
    }
}
