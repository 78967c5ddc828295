/*
 * Shows a plate component of a joint, with a name taken from resources. It lists the plate's
 * length, width and thickness, followed by the component's own properties. Each property is
 * wrapped as a property item whose script flag and text come from GetScript. If the component's
 * object id does not resolve to a plate instance, the update stops after the base step and the
 * name and list stay as they were.
 */
using System.Collections.Generic;
using McKM.UI.Joint3DEditor;
using Pelvira;

namespace McKM.UI.Joint3DEditor
{
    /// <summary>
    /// Оболочка вида для компонента сборки, представляющего пластину.
    /// </summary>
    internal class PlateComponentViewModel : ObjectComponentViewModel
    {
        /// <summary>
        /// Ctor.
        /// </summary>
        public PlateComponentViewModel(IKmJoint3dComponent plateComponent)
            : base(plateComponent)
        {
        }

        /// <inheritdoc/>
        protected override void UpdateStateOverride()
        {
            base.UpdateStateOverride();

            var plateInstance = ObjectId.GetObjectOfType<KmPlateInstance>();
            if (plateInstance == null)
                return;

            // доопределим имя
            Name = Resources.ComponentName_Plate;

            // построим параметры
            var props = new List<McDynamicProperty>()
                            {
                                plateInstance.GetProperty("plateLength"),
                                plateInstance.GetProperty("plateWidth"),
                                plateInstance.GetProperty("plateThickness"),

                            };

            // The component appends its properties after the three plate properties, so they
            // appear in that order.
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
