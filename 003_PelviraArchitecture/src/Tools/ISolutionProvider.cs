/*
 * Contract that supplies a solution node and reports through isNew whether it was newly created.
 */
namespace Pelvira.Architecture.Tools
{
    internal interface ISolutionProvider
    {
        SolutionNode Provide(out bool isNew);
    }
}
