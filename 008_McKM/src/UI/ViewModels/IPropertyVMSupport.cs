/*
 * Contract giving projection property view models the view instance, projection settings, state
 * manager and view cube, plus calls to add a state and clear a property's override.
 */
using Pelvira;

namespace McKM.UI.ViewModels
{
    public interface IPropertyVMSupport
    {
        KmViewInstance ViewInstance { get; }
        ProjectionSettings ProjSettings { get; }
        StateManager StateManager { get; }
        Km3dViewCube ViewCube { get; }

        void AddState();
        void ClearPropertyOverride(KmProjectionPropertyViewModel propertyVM);
    }
}
