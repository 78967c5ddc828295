/*
 * Wraps an IFC flow segment as a duct segment. It adds a null-tolerant model lookup and a template
 * view that is non-null only when the element's type is an IfcDuctSegmentType.
 */
using Xbim.Ifc4;
using LorreVan.Internal;
using Xbim.Ifc4.Interfaces;
using Xbim.Common;

namespace LorreVan.Technological
{
    /// <summary>
    /// IFC Entity - IfcDuctSegment.
    /// Часть воздухораспределительной системы.
    /// </summary>
    public class DuctSegment : FlowSegment
    {
        #region Construction

        internal DuctSegment(Model model, IIfcFlowSegment ifc)
          : base(model, ifc)
        { }

        #endregion

        #region Methods

        /// <summary>
        /// Возвращает модель объекта, или null
        /// </summary>
        protected static Model GetModelOf(BaseRoot obj)
        {
            // A null object gives a null model instead of a NullReferenceException.
            return obj == null ? null : obj.Model;
        }

        #region IFC wrappers
        protected IIfcDuctSegmentType Template
        {
            get { return base.Template as IIfcDuctSegmentType; }
        }
        #endregion
        #endregion
    }
}
