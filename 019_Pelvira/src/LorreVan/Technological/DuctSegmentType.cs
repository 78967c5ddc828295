/*
 * Wraps an IFC duct segment type as a template for ducts or rigid box sections. The creating
 * constructor marks the type NOTDEFINED, applies an optional name and stores the diameter as the
 * Width property. If any step fails, it cancels the object change and rethrows.
 */
using Pelvira.Geometry;
using LorreVan.Internal;
using System;
using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using Xbim.Common;

namespace LorreVan.Technological
{
    /// <summary>
    /// Воздуховод или секция жесткого короба.
    /// </summary>
    public class DuctSegmentType : DistributionFlowElementType
    {
        #region Construction
        internal DuctSegmentType(Model model, IIfcDuctSegmentType ifc)
          : base(model, ifc)
        { }

        public DuctSegmentType(Model model, string name, double diameter) : base(model)
        {
            try
            {
                Native.PredefinedType = IfcDuctSegmentTypeEnum.NOTDEFINED;
                if (name != null)
                    Name = name;
                // The diameter goes in under the "Width" key, since there is no separate diameter
                // property.
                Properties["Width"].SetValue(diameter);
            }
            catch (System.Exception)
            {
                CancelObjectChange();
                throw;
            }
            finally
            {
                // This runs after the catch rethrows as well, so the object change is finished on
                // every path.
                FinishObjectChange();
            }
        }
        #endregion Construction

        #region IFC wrappers

        internal IIfcDuctSegmentType Native
        {
            get { return _NativeIfcObject as IIfcDuctSegmentType; }
        }

        #endregion IFC wrappers

        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return factory.DuctSegmentType((ifc) => { });
        }
    }
}
