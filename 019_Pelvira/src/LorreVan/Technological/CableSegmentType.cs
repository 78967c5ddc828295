/*
 * Wraps an IFC cable segment type as a template for cable segments, either around an existing
 * IIfcCableSegmentType or by creating a new one. The creating constructors set the predefined type
 * to CABLESEGMENT and apply an optional name, and the second one also stores a diameter in the
 * Width property. On any failure they cancel the object change and rethrow.
 */
using System;
using LorreVan.Internal;
using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using Xbim.Common;

namespace LorreVan.Technological
{
    /// <summary>
    /// Тип секции кабелеукладчика.
    /// Шаблон для кабелеукладчика.
    /// </summary>
    public class CableSegmentType : DistributionFlowElementType
    {
        #region Construction

        internal CableSegmentType(Model model, IIfcCableSegmentType ifc)
			: base(model, ifc)
		{ }

        /// <summary>
        /// A null name leaves whatever name the new entity already has.
        /// </summary>
        public CableSegmentType(Model model, string name)
            : base(model)
        {
            try
            {
                Native.PredefinedType = IfcCableSegmentTypeEnum.CABLESEGMENT;
                if (name != null)
                    Name = name;
            }
            catch (System.Exception)
            {
                // The finally block still runs after this rethrow, so FinishObjectChange is called
                // on both the success and the failure path.
                CancelObjectChange();
                throw;
            }
            finally
            {
                FinishObjectChange();
            }
        }

        public CableSegmentType(Model model, string name, double diameter) : base(model)
        {
            try
            {
                Native.PredefinedType = IfcCableSegmentTypeEnum.CABLESEGMENT;
                if (name != null)
                    Name = name;
                // The diameter is stored under the "Width" key, since this type has no separate
                // diameter property.
                Properties["Width"].SetValue(diameter);
            }
            catch (System.Exception)
            {
                CancelObjectChange();
                throw;
            }
            finally
            {
                FinishObjectChange();
            }
        }
        #endregion

        #region IFC wrappers

        internal IIfcCableSegmentType Native
        {
            get { return _NativeIfcObject as IIfcCableSegmentType; }
        }

        #endregion IFC wrappers

        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return factory.CableSegmentType((ifc) => { });
        }
    }
}
