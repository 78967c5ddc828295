using Pelvira;

namespace McKM.UI.Joint3DEditor
{
    /// <summary>
    /// Базовый класс-оболочка для компонента сборки, содержащего объект КМ.
    /// </summary>
    internal class ObjectComponentViewModel : Joint3DComponentViewModel
    {
        protected ObjectComponentViewModel(IKmJoint3dComponent jointComponent)
            : base(jointComponent)
        {
        }

        /// <inheritdoc/>
        public override void SetPropertyValue(string propertyName, object value)
        {
            // Property edits go through the service with the component itself rather than an
            // object id.
            Joint3DService.SetPropertyValue(JointComponent, propertyName, value);
        }
    }
}
