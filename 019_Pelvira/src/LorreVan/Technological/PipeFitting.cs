/*
 * Wraps an IFC flow fitting as a pipe fitting, and its template view is non-null only when the
 * attached type is an IfcPipeFittingType.
 */
using Pelvira;
using Pelvira.Geometry;
using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using LorreVan.Internal;
using Xbim.Common;

namespace LorreVan.Technological
{
    /// <summary>
    /// IFC Entity - IfcPipeFitting.
    /// </summary>
    public class PipeFitting : FlowFitting
    {
        #region Construction

        internal PipeFitting(Model model, IIfcFlowFitting ifc)
          : base(model, ifc)
        { }

        #endregion

        protected IIfcPipeFittingType Template
        {
            get { return base.Template as IIfcPipeFittingType; }
        }
    }
}
