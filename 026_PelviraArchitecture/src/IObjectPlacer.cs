/*
 * Declares one parameterless call that starts object placement.
 */
namespace Pelvira.Architecture
{
    internal interface IObjectPlacer
    {
        void StartObjectPlacement();
    }
}
