/*
 * Type object for a transformer, mapped to an IFC transformer type and derived from the energy
 * conversion device base. The public constructor builds a box body from length, width and height,
 * then sets the predefined type (NOTDEFINED by default) and the name. A failure calls
 * CancelObjectChange and rethrows, and FinishObjectChange runs in finally on both paths.
 */
using System;
using System.Collections.Generic;
using Xbim.Ifc4.Interfaces;

namespace LorreVan.Technological
{
    /// <summary>
    /// Трансформатор
    /// </summary>
    public class TransformerType : ElectricEnergyConversionDeviceType
    {
        #region construction
        internal TransformerType(Model model, IIfcTransformerType ifc)
            : base(model, ifc)
        {
        }
        /// <summary>
        /// Создает новый тип трансформатора
        /// </summary>
        /// <param name="model">Модель</param>
        /// <param name="name">Имя типа</param>
        /// 
        public TransformerType(Model model,
            string name,
            double length,
            double width,
            double height,
            IfcTransformerTypeEnum type = IfcTransformerTypeEnum.NOTDEFINED)
            : base(model)
        {
            try
            {
                var representations = new List<IIfcRepresentation>();

                // Sizes are passed as height, length, width, matching MotorType and
                // ElectricalApplianceType.
                var body = Internal.IfcCreator.ExtrudedAreaSolidRect(model, height, length, width);
                representations.Add(Internal.IfcCreator.CreateBodyRepresentation(model, body));

                InitCommonRepresentations(representations);

				// Throws if Native is null, that is, if the wrapped entity is not a transformer
				// type.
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
        internal IIfcTransformerType Native => _NativeIfcObject as IIfcTransformerType;
        #endregion internal properties

        #region BaseObject overrides

        protected override Xbim.Common.IPersistEntity CreateIfcEntity(Create factory)
        {
            // Creates an empty entity whose type matches the Native cast.
            return factory.TransformerType(ifc => { });
        }
        #endregion BaseObject overrides
    }
}
