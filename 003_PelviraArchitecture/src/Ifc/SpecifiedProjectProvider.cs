/*
 * Returns the project passed to its constructor on every Provide call, unchanged, including null.
 */
using Pelvira.Architecture;

namespace Pelvira.Architecture.Ifc
{
    class SpecifiedProjectProvider : IProjectProvider
    {
        private ProjectNode _project;

        public SpecifiedProjectProvider(ProjectNode project)
        {
            _project = project;
        }

        public ProjectNode Provide()
        {
            return _project;
        }
    }
}
