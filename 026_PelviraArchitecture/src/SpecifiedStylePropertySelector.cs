using System.Collections.Generic;
using Pelvira.Architecture.ViewModels;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Allows to specify one of many property selectors in the UiMall.
    /// Useful to select a standard property in the creation control bar.
    /// </summary>
    class SpecifiedStylePropertySelector : IProvideProperties
    {
        /// <summary>
        /// Always holds zero or one selector, so callers never receive null from ProvideProperties.
        /// </summary>
        private readonly PropertySelectorViewModel[] _result;
        public SpecifiedStylePropertySelector(PropertySelectorViewModel prop)
        {
            if (prop != null)
                _result = new PropertySelectorViewModel[] { prop };
            else
                _result = new PropertySelectorViewModel[0];
        }

        public IEnumerable<PropertySelectorViewModel> ProvideProperties()
        {
            return _result;
        }
    }
}
