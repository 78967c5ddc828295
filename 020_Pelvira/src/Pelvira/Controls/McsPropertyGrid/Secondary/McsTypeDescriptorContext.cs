/*
 * Minimal ITypeDescriptorContext for one property on one owner object, handed to editors and
 * converters. Services come from the wrapped McsServiceProviderClass. OnComponentChanged does
 * nothing, and OnComponentChanging returning false reports that the change may not go ahead.
 */
using System;
using System.ComponentModel;

namespace Pelvira.Controls.McsPropertyGrid.Secondary
{
    class McsTypeDescriptorContext : System.ComponentModel.ITypeDescriptorContext
    {
        #region Class Fields

        private PropertyDescriptor _property;
        private McsServiceProviderClass _service;
        private object _propertyOwner;
        #endregion

        #region Class Constructor

        public McsTypeDescriptorContext(PropertyDescriptor property, McsServiceProviderClass service, object propertyOwner)
        {
            _property = property;
            _service = service;
            _propertyOwner = propertyOwner;
        }
        #endregion

        #region IServiceProvider Members

        public object GetService(Type serviceType)
        {
            return _service.GetService(serviceType);
        }
        #endregion

        #region Dummy Implementations
		public void OnComponentChanged()
        {
        }

        public bool OnComponentChanging()
        {
            return false;
        }

        /// <summary>
        /// Builds a new, empty Container on every read, so nothing added to it is kept between
        /// calls.
        /// </summary>
        public IContainer Container
        {
            get
            {
                return new Container();
            }
        }

        /// <summary>
        /// The instance is the owning object, not the property's value.
        /// </summary>
        public object Instance
        {
            get
            {
                return _propertyOwner;
            }
        }

        public PropertyDescriptor PropertyDescriptor
        {
            get
            {
                return _property;
            }
        }
        #endregion

    }
}
