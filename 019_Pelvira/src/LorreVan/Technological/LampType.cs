/*
 * Type object for a lamp, mapped to an IFC lamp type, with a fixed cylindrical body instead of
 * sizes given by the caller. The public constructor sizes the body from a 100 mm diameter
 * converted into the project's default length unit. It then sets the predefined type and the name.
 * A failure calls CancelObjectChange and rethrows, and FinishObjectChange runs in finally.
 */
using System;
using System.Collections.Generic;
using Xbim.Ifc4.Interfaces;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using LorreVan.Internal;
using LorreVan.Units;

namespace LorreVan.Technological
{
    /// <summary>
    /// Лампа
    /// </summary>
    public class LampType : ElectricalFlowElementType
    {
        #region construction
        internal LampType(Model model, IIfcLampType ifc)
            : base(model, ifc)
        {
        }
        /// <summary>
        /// Создает новый тип лампы
        /// </summary>
        /// <param name="model">Модель</param>
        /// <param name="name">Имя типа</param>
        /// 
        public LampType(Model model, string name, IfcLampTypeEnum type = IfcLampTypeEnum.NOTDEFINED)
            : base(model)
        {
            try
            {
                var representations = new List<IIfcRepresentation>();

                double lampDiameter = 100; //диаметр лампы 100 мм
                // Reads Model.Project and its default units, so these must exist; in metres, 100
                // mm becomes 0.1.
                lampDiameter = UnitConverter.ConvertValue(lampDiameter, new UnitOfMeasure(Model, UnitName.Millimeters), Model.Project.DefaultUnits.DefaultLengthUnit);
                // The profile radius is a third of the diameter, for example 0.1 / 3 ≈ 0.033, so
                // the cylinder is about 0.067 across.
                var profile = IfcCreator.CircleProfileDef(model, lampDiameter / 3);
                // The extrusion depth is the full diameter, for example 0.1, at a default
                // placement.
                var item = IfcCreator.ExtrudedAreaSolid(model, lampDiameter, profile, IfcCreator.Axis2Placement3D(model));
                representations.Add(IfcCreator.CreateBodyRepresentation(model, item));

                InitCommonRepresentations(representations);

                Native.PredefinedType = type;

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
        internal IIfcLampType Native => _NativeIfcObject as IIfcLampType;
        #endregion internal properties

        #region BaseObject overrides

        protected override Xbim.Common.IPersistEntity CreateIfcEntity(Create factory)
        {
            // Creates an empty entity whose type matches the Native cast.
            return factory.LampType(ifc => { });
        }
        #endregion BaseObject overrides
    }
}
