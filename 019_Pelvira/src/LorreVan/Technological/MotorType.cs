/*
 * Type object for an electric motor, mapped to an IFC electric motor type and derived from the
 * energy conversion device base. The public constructor builds a box body from length, width and
 * height, then sets the predefined type (NOTDEFINED by default) and the name. If a step throws,
 * CancelObjectChange runs and the exception is rethrown; FinishObjectChange runs in finally.
 */
using System;
using System.Collections.Generic;
using Xbim.Ifc4.Interfaces;

namespace LorreVan.Technological
{
    /// <summary>
    /// Электродвигатель
    /// </summary>
    public class MotorType : ElectricEnergyConversionDeviceType
    {
        #region construction
        internal MotorType(Model model, IIfcElectricMotorType ifc)
            : base(model, ifc)
        {
        }
        /// <summary>
        /// Создает новый тип электродвигателя
        /// </summary>
        /// <param name="model">Модель</param>
        /// <param name="name">Имя типа</param>
        /// 
        public MotorType(Model model,
            string name,
            double length,
            double width,
            double height,
            IfcElectricMotorTypeEnum type = IfcElectricMotorTypeEnum.NOTDEFINED)
            : base(model)
        {
            try
            {
                var representations = new List<IIfcRepresentation>();

                // Sizes are passed as height, length, width, the same order
                // ElectricalApplianceType uses.
                var body = Internal.IfcCreator.ExtrudedAreaSolidRect(model, height, length, width);
                representations.Add(Internal.IfcCreator.CreateBodyRepresentation(model, body));

                InitCommonRepresentations(representations);

				// Throws if Native is null, that is, if the wrapped entity is not an electric
				// motor type.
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
        internal IIfcElectricMotorType Native => _NativeIfcObject as IIfcElectricMotorType;
        #endregion internal properties

        #region BaseObject overrides

        protected override Xbim.Common.IPersistEntity CreateIfcEntity(Create factory)
        {
            // Creates an empty entity whose type matches the Native cast.
            return factory.ElectricMotorType(ifc => { });
        }
        #endregion BaseObject overrides
    }
}
