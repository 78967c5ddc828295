/*
 * Type object for an electrical appliance, mapped to an IFC electric appliance type. The internal
 * constructor wraps an existing entity. The public one builds a box body from length, width and
 * height, then sets the predefined type (NOTDEFINED by default) and the name. If a step throws,
 * CancelObjectChange runs and the exception is rethrown; FinishObjectChange runs in finally either
 * way.
 */
using System;
using System.Collections.Generic;
using Xbim.Ifc4.Interfaces;

namespace LorreVan.Technological
{
    /// <summary>
    /// Электрический аппарат
    /// </summary>
    public class ElectricalApplianceType : ElectricalFlowElementType
    {
        #region construction
        internal ElectricalApplianceType(Model model, IIfcElectricApplianceType ifc)
            : base(model, ifc)
        {
        }
        /// <summary>
        /// Создает новый тип электрического аппарата
        /// </summary>

        /// <param name="model">Модель</param>
        /// <param name="name">Имя типа</param>
        /// 
        public ElectricalApplianceType(Model model,
            string name,
            double length,
            double width,
            double height,
            IfcElectricApplianceTypeEnum type = IfcElectricApplianceTypeEnum.NOTDEFINED)
            : base(model)
        {
            try
            {
                var representations = new List<IIfcRepresentation>();

                // Тело
                var body = Internal.IfcCreator.ExtrudedAreaSolidRect(model, height, length, width);
                // The body was built from height, length and width in that order, the same order
                // MotorType and TransformerType use.
                representations.Add(Internal.IfcCreator.CreateBodyRepresentation(model, body));

                InitCommonRepresentations(representations);

                // Goes through Native, so it throws if the wrapped entity is not an electric
                // appliance type.
                Native.PredefinedType = type;

				// A null name keeps the current Name.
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
        internal IIfcElectricApplianceType Native => _NativeIfcObject as IIfcElectricApplianceType;
        #endregion internal properties

        #region BaseObject overrides

        protected override Xbim.Common.IPersistEntity CreateIfcEntity(Create factory)
        {
            // Creates an empty entity whose type matches the Native cast.
            return factory.ElectricApplianceType(ifc => { });
        }
        #endregion BaseObject overrides
    }
}
