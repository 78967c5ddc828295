using System;
using Pelvira.Geometry;
using LorreVan.Internal;
using Xbim.Common;
using Xbim.Ifc2x3.Kernel;
using Xbim.Ifc2x3.PropertyResource;
using Xbim.Ifc4.Interfaces;

// ReSharper disable once CheckNamespace
namespace LorreVan.Architecture
{
    using Xbim.Ifc4.SharedBldgElements;

    /// <inheritdoc cref="MaterialElement" />
    /// <summary>
    /// Покрытие помещения (отделка пола, потолка и т.п.).
    /// </summary>
    public class Covering : MaterialElement
    {
        /// <inheritdoc />
        // ReSharper disable once SuggestBaseTypeForParameter
        internal Covering(Model model, IIfcCovering ifc) : base(model, ifc)
        {}

        /// <summary>
        /// Создает экземпляр объекта.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="parentZone">Помещение, к которому относится покрытие.</param>
        /// <param name="type"></param>
        /// <param name="contour">Замкнутый контур без самопересечения.</param>
        /// <param name="coveringNormal">Нормаль к плоскости покрытия, задающая направление его толщины от плоскости контура <paramref name="contour"/>.</param>
        public Covering(Model model, Space parentZone, CoveringType type, Polyline3d contour, Vector3d coveringNormal)
            : this(model, parentZone, type, new Contour(contour), coveringNormal)
        {
            // All work is done by the chained constructor. This only closes the object change that
            // was opened for it.
            try
            {}
            finally
            {
                FinishObjectChange();
            }
        }

        /// <summary>
        /// Создает экземпляр объекта.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="parentSpace">Помещение, к которому относится покрытие.</param>
        /// <param name="type">Тип покрытия, содержащий дополнительные настройки и материалы.</param>
        /// <param name="contour">Контур без самопересечений покрытия.</param>
        /// <param name="coveringNormal">Нормаль к плоскости покрытия, задающая направление его толщины от плоскости контура <paramref name="contour"/>.</param>
        /// <param name="name">Название покрытия.</param>
        /// <param name="description">Описание покрытия.</param>
        public Covering(
            Model model,
            Space parentSpace,
            CoveringType type,
            Contour contour,
            Vector3d coveringNormal,
            string name = null,
            string description = null
        ) : base(model, new Location(contour.Outer.GetCenterPoint(), coveringNormal.GetPerpendicularVector(), coveringNormal), parentSpace)
        {
            try
            {
                MaterialLayerSet usage = null;
                // Layer thickness is taken only when the type's materials are a layer set.
                // Otherwise thickness is 0 and a flat surface is produced.
                if (type.Materials is MaterialLayerSet set)
                {
                    const Xbim.Ifc4.Interfaces.IfcDirectionSenseEnum directionSence = Xbim.Ifc4.Interfaces.IfcDirectionSenseEnum.POSITIVE;
                    const Xbim.Ifc4.Interfaces.IfcLayerSetDirectionEnum directionSet = Xbim.Ifc4.Interfaces.IfcLayerSetDirectionEnum.AXIS3;
                    const double offset = 0d;
                    usage = new MaterialLayerSetUsage(this, set, directionSet, offset, directionSence);
                    model.RelationHelper.AssociateMaterial(this, usage);
                }

                Location lcs;
                Coordinates.TryGetSpacePosition(out lcs); //Контур переводится в локальную систему координат покрытия.
                // The contour is converted into the covering's local system: first translated to
                // the origin, then rotated by the inverse axes.
                contour = contour.TranslateBy( lcs.Translation.Negate() );
                contour = contour.TransformBy( lcs.Lcs.Inverse() );
                var unionOfMaterialAndExpertSpecification = usage?.Thickness ?? 0;
                Native.Representation = IfcCreator.ProductDefinitionShape(model);
                // Non-zero thickness gives an extruded solid along local Z. Zero thickness gives a
                // bounded plane at local Z = 0.
                if (unionOfMaterialAndExpertSpecification != 0)
                {
                    var rep = IfcCreator.ExtrudedAreaSolid(model, unionOfMaterialAndExpertSpecification, IfcCreator.ArbitraryClosedProfileDef(model, contour));
                    Native.Representation.Representations.Add(IfcCreator.CreateBodyRepresentation(model, rep));
                }
                else
                {
                    var rep = IfcCreator.CurveBoundedPlane(model, new Plane3d(new Point3d(), new Vector3d(0, 0, 1)), contour);
                    Native.Representation.Representations.Add(IfcCreator.CreateSurfaceRepresentation(model, rep));
                }

                switch (type.Native.PredefinedType)
                {
                    // Ceiling height is the lower of the covering's two faces, relative to the
                    // finish floor. With origin Z 3.0, thickness 0.1 and normal down, that is
                    // min(2.9, 3.0) minus the floor.
                    case IfcCoveringTypeEnum.CEILING when unionOfMaterialAndExpertSpecification != 0 && contour.IsPlanar(out var _):
                        var topAltitude = lcs.Origin.Add(coveringNormal * unionOfMaterialAndExpertSpecification).Z;
                        var originAltitude = lcs.Origin.Z;
                        var finishCeiling = Math.Min(topAltitude, originAltitude);
                        var finishFloor = (double)parentSpace.Properties["FinishFloorHeight"].GetValue<double>();
                        parentSpace.Properties["FinishCeilingHeight"].SetValue(finishCeiling - finishFloor);
                        break;
                    case IfcCoveringTypeEnum.FLOORING when unionOfMaterialAndExpertSpecification != 0:
                        var prevFinishFloor = (double) parentSpace.Properties["FinishFloorHeight"].GetValue<double>();
                        var currentFinishFloor = unionOfMaterialAndExpertSpecification;
                        parentSpace.Properties["FinishFloorHeight"].SetValue(currentFinishFloor);
                        var ceilingHeight = (double) parentSpace.Properties["FinishCeilingHeight"].GetValue<double>();
                        // A zero ceiling height is treated as unset and left as it is. Otherwise
                        // it is adjusted by the change in floor thickness: 2.8 with the floor
                        // going from 0.05 to 0.1 gives 2.75.
                        if (ceilingHeight != 0)
                        {
                            parentSpace.Properties["FinishCeilingHeight"].SetValue(ceilingHeight - currentFinishFloor + prevFinishFloor);
                        }
                        break;
                }
            }
            finally
            {
                FinishObjectChange();
            }
        }

        /// <summary>
        /// Собственно объект IFC.
        /// </summary>
        internal IIfcCovering Native => _NativeIfcObject as IIfcCovering;

        /// <summary>
        /// Шаблон для добавленного объекта.
        /// </summary>
        protected IIfcCoveringType Template => base.Template as IIfcCoveringType;

        /// <summary>
        /// Тип покрытия.
        /// </summary>
        public IfcCoveringTypeEnum Type => Native.PredefinedType ?? Template?.PredefinedType ?? IfcCoveringTypeEnum.NOTDEFINED;

        /// <inheritdoc />
        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return factory.Covering(_ => {});
        }
    }
}
