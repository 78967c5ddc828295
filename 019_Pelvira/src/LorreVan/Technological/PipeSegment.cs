/*
 * Wraps an IFC flow segment as a pipe segment that inherits its geometry and sizes from
 * FlowSegment. The template view is non-null only for an IfcPipeSegmentType.
 */
using Pelvira;
using Pelvira.Geometry;
using LorreVan.Internal;
using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using Xbim.Common;

namespace LorreVan.Technological
{
    /// <summary>
    /// IFC Entity - IfcPipeSegment.
    /// </summary>
    public class PipeSegment : FlowSegment
    {
        #region Construction
        internal PipeSegment(Model model, IIfcFlowSegment ifc)
          : base(model, ifc)
        { }
        #endregion

        #region IFC wrappers
        protected IIfcPipeSegmentType Template
        {
            get { return base.Template as IIfcPipeSegmentType; }
        }
        #endregion
    }
}
