/*
 * Declares one parameterless method that returns a ProjectNode.
 */
namespace Pelvira.Architecture
{
    internal interface IProjectProvider
    {
        ProjectNode Provide();
    }
}
