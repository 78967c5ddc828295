/*
 * Internal by default, having no access modifier; exposes a project node's ID, its count-override
 * state and the clearing command.
 */
using Pelvira;

namespace McKM.UI.Interfaces;

interface IKmProjectNodeClearCountOverride
{
    McObjectId ProjectNodeID { get; }
    KmProjectManagerCommand ClearCountOverrideProjectManagerCommand { get; }
    bool IsCountOverriden { get; }
}
