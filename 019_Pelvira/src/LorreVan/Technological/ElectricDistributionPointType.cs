/*
 * Type object for an electrical distribution point, stored as an IFC protective device type. The
 * internal constructor wraps an existing entity. The public one builds a box body from width,
 * thickness and height and sets the name. If any step throws, CancelObjectChange runs and the
 * exception is rethrown; FinishObjectChange runs in finally on both paths. No predefined type is
 * set here.
 */
using System;
using System.Collections.Generic;
using Xbim.Ifc4.Interfaces;

namespace LorreVan.Technological
{
    /// <summary>
    /// Электрический распределительный пункт
    /// </summary>
    public class ElectricDistributionPointType : ElectricalFlowElementType
    {
        #region construction
        internal ElectricDistributionPointType(Model model, IIfcProtectiveDeviceType ifc)
            : base(model, ifc)
        {
        }
        /// <summary>
        /// Создает новый тип электрического распределительного пункта
        /// </summary>
        /// <param name="model">Модель</param>
        /// <param name="name">Имя типа</param>
        /// 
        public ElectricDistributionPointType(Model model,
            string name,
            double width,
            double thickness,
            double height)
            : base(model)
        {
            try
            {
                var representations = new List<IIfcRepresentation>();

                // Тело
                var body = Internal.IfcCreator.ExtrudedAreaSolidRect(model, height, width, thickness);
                // The body is built from height, width and thickness in that order and is the only
                // representation passed to InitCommonRepresentations.
                representations.Add(Internal.IfcCreator.CreateBodyRepresentation(model, body));

                InitCommonRepresentations(representations);

				// A null name leaves Name untouched.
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
        /// <summary>
        /// Null when the wrapped entity is not a protective device type.
        /// </summary>
        internal IIfcProtectiveDeviceType Native => _NativeIfcObject as IIfcProtectiveDeviceType;
        #endregion internal properties

        #region BaseObject overrides

        protected override Xbim.Common.IPersistEntity CreateIfcEntity(Create factory)
        {
            // Creates an empty entity whose type matches what Native casts to.
            return factory.ProtectiveDeviceType(ifc => { });
        }
        #endregion BaseObject overrides
    }
}
