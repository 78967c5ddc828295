/*
 * Result of managing style properties: either nothing happened, or properties were changed.
 */
namespace Pelvira.Architecture.ViewModels.Commands
{
    internal enum StylePropertyCollectionManageResult
    {
        None,
        PropertiesChanged
    }
}
