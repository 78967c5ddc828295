/*
 * Abstract base for duct and pipe fittings that wraps an IFC flow fitting. Subclasses narrow the
 * template type, while this class supplies the native entity view and creates a new IfcFlowFitting
 * when one is needed.
 */
using LorreVan.Internal;
using Pelvira.Geometry;
using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using Xbim.Common;

namespace LorreVan.Technological
{
    /// <summary>
    /// IFC Entity - IfcFlowFitting.
    /// </summary>
    public abstract class FlowFitting : DistributionFlowElement
    {
        #region Construction

        internal FlowFitting(Model model, IIfcFlowFitting ifc)
           : base(model, ifc)
        { }

        #endregion

        #region IFC wrappers

        internal IIfcFlowFitting Native
        {
            get { return _NativeIfcObject as IIfcFlowFitting; }
        }
        #endregion IFC wrappers

        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return factory.FlowFitting((ifc) => { });
        }
    }
}
