/*
 * Base for per-component add-ons: it holds the joint component given to its protected constructor
 * and offers an overridable Update that does nothing by default.
 */
namespace McKM
{

	public class KmJoint3dComponentExtension
    {
        private IKmJoint3dComponent _component;

        protected KmJoint3dComponentExtension(IKmJoint3dComponent component)
        {
            _component = component;
        }

        public IKmJoint3dComponent Component
        {
            get { return _component; }
        }

        public virtual void Update() { }
    }
}
