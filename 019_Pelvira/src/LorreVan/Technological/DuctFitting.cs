using Pelvira.Geometry;
using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using LorreVan.Internal;
using Xbim.Common;

namespace LorreVan.Technological
{
    /// <summary>
    /// IFC Entity - IfcDuctFitting.
    /// Часть воздухораспределительной системы.
    /// </summary>
    public class DuctFitting : FlowFitting
    {
        #region Construction

        internal DuctFitting(Model model, IIfcFlowFitting ifc)
           : base(model, ifc)
        { }

        #endregion

        protected IIfcDuctFittingType Template
        {
            // The cast yields null unless the template is an IIfcDuctFittingType.
            get { return base.Template as IIfcDuctFittingType; }
        }
    }
}
