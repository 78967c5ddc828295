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

        protected IIfcPipeFittingType Template
        {
            // The cast yields null unless the template is an IIfcPipeFittingType; a duct fitting
            // typed with a duct fitting type reads null here.
            get { return base.Template as IIfcPipeFittingType; }
        }
    }
}
