/*
 * Implements IProjectProvider by returning, on every call, the project node that was given to its
 * constructor, without any lookup.
 */
using Pelvira.Architecture;
using Pelvira.Architecture.Tools;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
  internal class SpecifiedProjectProvider : IProjectProvider
  {
    #region fields

      private ProjectNode _project;

    #endregion

    public SpecifiedProjectProvider(ProjectNode project)
    {
      _project = project;
    }

    #region IProjectProvider Members

      public ProjectNode Provide()
      {
        // If null was given to the constructor, null is returned.
        return _project;
      }

    #endregion
  }
}
