/*
 * Contract that supplies the solution node for a given document container.
 */
namespace Pelvira.Architecture.Tools
{
    internal interface IFromDocumentSolutionProvider
    {
        SolutionNode Provide(IContainer document);
    }
}
