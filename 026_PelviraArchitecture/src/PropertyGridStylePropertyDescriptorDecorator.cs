/*
 * Decorates a style property so that each value written through the base decorator, inside the
 * caller's transaction, is followed by telling the owning style to update the objects that depend
 * on it.
 */
using Pelvira.Architecture.ComponentModel;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    internal class PropertyGridStylePropertyDescriptorDecorator : ArchNodeCommandAccessPropertyDescriptorDecorator
    {
        private readonly StyleNode _style;
        public PropertyGridStylePropertyDescriptorDecorator(StyleProperty styleProperty) : base(styleProperty) 
        {
            // The style is taken once, at construction, so every later write notifies this same
            // style.
            _style = styleProperty.Style;
        }

        protected override void SetValueCore(object component, object value,
            NodeStorageTransaction transaction)
        {
            base.SetValueCore(component, value, transaction);

            // This runs only after the base write returns; if that write throws, no update
            // happens.
            _style.UpdateDependentObjects();
        }
    }
}
