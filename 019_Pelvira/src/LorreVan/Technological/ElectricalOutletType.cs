/*
 * Type object for an electrical outlet, mapped to an IFC outlet type. The public constructor
 * builds a box body from width, thickness and height, then sets the predefined type (NOTDEFINED by
 * default) and the name. A failure calls CancelObjectChange and rethrows, and FinishObjectChange
 * always runs in finally. The internal constructor wraps an existing outlet type.
 */
using System;
using System.Collections.Generic;
using Xbim.Ifc4.Interfaces;

namespace LorreVan.Technological
{
    /// <summary>
    /// Розетка
    /// </summary>
    public class ElectricalOutletType : ElectricalFlowElementType
    {
        #region construction
        internal ElectricalOutletType(Model model, IIfcOutletType ifc)
            : base(model, ifc)
        {
        }
        /// <summary>
        /// Создает новый тип розетки
        /// </summary>
        /// <param name="model">Модель</param>
        /// <param name="name">Имя типа</param>
        /// 
        public ElectricalOutletType(Model model,
            string name,
            double width,
            double thickness,
            double height,
            IfcOutletTypeEnum type = IfcOutletTypeEnum.NOTDEFINED)
            : base(model)
        {
            try
            {
                var representations = new List<IIfcRepresentation>();

                // Тело
                var body = Internal.IfcCreator.ExtrudedAreaSolidRect(model, thickness, width, height);
                // The body was built with thickness first and height last, the reverse of the
                // order in which ElectricDistributionPointType passes the same three sizes.
                representations.Add(Internal.IfcCreator.CreateBodyRepresentation(model, body));

                InitCommonRepresentations(representations);

                // Needs Native to be non-null, which holds only when the wrapped entity is an
                // outlet type.
                Native.PredefinedType = type;

				// A null name leaves Name as is.
				if (name != null) Name = name;
            }
            catch (Exception)
            {
                CancelObjectChange();
                throw;
            }
            finally
            {
                FinishObjectChange();
            }
        }
        #endregion construction

        #region internal properties
        internal IIfcOutletType Native => _NativeIfcObject as IIfcOutletType;
        #endregion internal properties

        #region BaseObject overrides

        protected override Xbim.Common.IPersistEntity CreateIfcEntity(Create factory)
        {
            // Must yield an outlet type for the Native cast to succeed.
            return factory.OutletType(ifc => { });
        }
        #endregion BaseObject overrides
    }
}
