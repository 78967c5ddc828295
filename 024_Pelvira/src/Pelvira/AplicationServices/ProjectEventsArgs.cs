/*
 * Carries a project pointer and a node set pointer to project event handlers, and wraps the
 * project pointer in a McProject on request.
 */
using System;
using McUnits;
using Pelvira.Projects;
using Pelvira.DatabaseServices;

namespace Pelvira.AplicationServices
{
    /// <summary>
    /// Provides information for project events.
    /// </summary>
    public sealed class ProjectEventsArgs : EventArgs
    {
        internal unsafe IMcProject   * mpProject;
        internal unsafe fm * mpNodesSet;

        public unsafe ProjectEventsArgs(IMcProject* pProject, fm* pNodesIds)
        {
            mpProject  = pProject;
            mpNodesSet = pNodesIds;
        }


        /// <summary>
        /// Returns null when no project pointer was given; otherwise each call builds a new
        /// McProject around the same pointer.
        /// </summary>
        public unsafe McProject getProject()
        {
            IMcProject* _p = mpProject;
            if (_p == null)
            {
                return null;
            }
            return new McProject(_p);
        }

    }
}
