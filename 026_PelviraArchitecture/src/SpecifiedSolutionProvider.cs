/*
 * Implements ISolutionProvider by returning the solution node passed to its constructor.
 */
using Pelvira.Architecture;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture
{
  internal class SpecifiedSolutionProvider : ISolutionProvider
  {
    #region fields

      private SolutionNode _solution;

    #endregion

    public SpecifiedSolutionProvider(SolutionNode solution)
    {
      _solution = solution;
    }

    #region ISolutionProvider Members

    public SolutionNode Provide(out bool isNew)
    {
      // The solution was supplied from outside, so it is always reported as not newly created.
      isNew = false;
      return _solution;
    }

    #endregion
  }
}
