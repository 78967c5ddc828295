/*
 * Shows a cutting component of a 3D joint in the editor tree and fills its property list from the
 * cutting service of the enclosing joint. On each state update it resolves the parent joint's
 * cutting service and looks up the tool for this component's object id. It then takes the tool's
 * name and wraps the service's properties, followed by the component's own, as property items with
 * script flags.
 */
using System.Collections.Generic;
using McKM.UI.Joint3DEditor;
using Pelvira;

namespace McKM.UI.Joint3DEditor
{
    /// <summary>
    /// Оболочка вида для компонента сборки, представляющего вырезание.
    /// </summary>
    internal class CuttingComponentViewModel : ObjectComponentViewModel
    {
        /// <summary>
        /// Ctor.
        /// </summary>
        public CuttingComponentViewModel(IKmJoint3dComponent cuttingComponent)
            : base(cuttingComponent)
        {
            CanHaveItems = false;
        }

        /// <inheritdoc/>
        protected override void UpdateStateOverride()
        {
            base.UpdateStateOverride();

            var jointViewModel = Parent as Joint3DStructureItemViewModel;
            if (jointViewModel == null)
                return;

            // Any missing link ends the update after the base step, so Name and the property list
            // keep their previous values. The missing link can be a parent that is not a structure
            // item, no service, or no tool.
            var cuttingService = Km3dCuttingService.GetFromObjectId(jointViewModel.GetObjectId());
            if (cuttingService == null)
                return;

            var tool = cuttingService.GetCuttingTool(ObjectId);
            if (tool == null)
                return;

            // доопределим имя
            Name = tool.Name;

            // построим параметры
            var props = new List<McDynamicProperty>();
            cuttingService.GetProperties(tool, props);
            JointComponent?.GetProperties(props);

            var propsViewModels = new List<Joint3DPropertyItemViewModel>();

            foreach (var p in props)
            {
                var propViewModel = new Joint3DPropertyItemViewModel();
                propViewModel.InitFrom(p);
                propViewModel.CanHaveScript = GetScript(p.Name, out string script);
                propViewModel.Script = script;
                propsViewModels.Add(propViewModel);
            }

            PropertyItemsSource.Source = propsViewModels;
        }
    }
}
