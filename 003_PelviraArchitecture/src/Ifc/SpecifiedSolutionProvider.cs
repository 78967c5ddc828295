/*
 * Returns the solution passed to its constructor on every Provide call, unchanged, including null,
 * as an ISolutionProvider.
 */
using Pelvira.Architecture;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture.Ifc
{
    class SpecifiedSolutionProvider : ISolutionProvider
    {
        private SolutionNode _solution;

        public SpecifiedSolutionProvider(SolutionNode solution)
        {
            _solution = solution;
        }

        public SolutionNode Provide()
        {
            return _solution;
        }
    }
}
