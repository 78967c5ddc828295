/*
 * Type object for a light fixture, mapped to an IFC light fixture type, with a fixed disc body.
 * The public constructor converts a 300 mm diameter into the project's default length unit and
 * extrudes a circle from it. It then sets the predefined type (NOTDEFINED by default) and the
 * name. A failure calls CancelObjectChange and rethrows, and FinishObjectChange runs in finally on
 * both paths.
 */
using System;
using System.Collections.Generic;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;
using Xbim.IO;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using LorreVan.Internal;
using LorreVan.Units;

namespace LorreVan.Technological
{
    /// <summary>
    /// Светильник
    /// </summary>
    public class LightFixtureType : ElectricalFlowElementType
    {
        #region construction
        internal LightFixtureType(Model model, IIfcLightFixtureType ifc)
            : base(model, ifc)
        {
        }
        /// <summary>
        /// Создает новый тип светильника
        /// </summary>
        /// <param name="model">Модель</param>
        /// <param name="name">Имя типа</param>
        /// 
        public LightFixtureType(Model model, string name, IfcLightFixtureTypeEnum type = IfcLightFixtureTypeEnum.NOTDEFINED)
            : base(model)
        {
            try
            {
                var representations = new List<IIfcRepresentation>();

                double fixtureDiameter = 300; //диаметр светильника 300 мм
                // Reads Model.Project's default length unit; in metres, 300 mm becomes 0.3.
                fixtureDiameter = UnitConverter.ConvertValue(fixtureDiameter, new UnitOfMeasure(Model, UnitName.Millimeters), Model.Project.DefaultUnits.DefaultLengthUnit);
                // The radius is half the diameter, 0.15 in metres, so the disc keeps the full 0.3
                // width.
                var profile = IfcCreator.CircleProfileDef(model, fixtureDiameter / 2);
                // The depth is a sixth of the diameter, 0.05 in metres, which gives a flat disc.
                var item = IfcCreator.ExtrudedAreaSolid(model, fixtureDiameter / 6, profile, IfcCreator.Axis2Placement3D(model));
                representations.Add(IfcCreator.CreateBodyRepresentation(model, item));

                InitCommonRepresentations(representations);

                // Throws if the wrapped entity is not a light fixture type, since Native would be
                // null.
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
        internal IIfcLightFixtureType Native => _NativeIfcObject as IIfcLightFixtureType;
        #endregion internal properties

        #region BaseObject overrides

        protected override Xbim.Common.IPersistEntity CreateIfcEntity(Create factory)
        {
            // Creates an empty entity whose type matches the Native cast.
            return factory.LightFixtureType(ifc => { });
        }
        #endregion BaseObject overrides
    }
}
