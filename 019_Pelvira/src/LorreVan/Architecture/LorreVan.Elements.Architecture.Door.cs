/*
 * Wraps an IFC door and its panel property sets for the model layer. A door can be created in a
 * wall, where it first builds its own Opening and places itself relative to that opening, or
 * inside an existing Opening. Both creating constructors follow the same change protocol: on any
 * exception they call CancelObjectChange and rethrow, and FinishObjectChange always runs
 * afterwards. Size, lining and panel data come first from the door's named properties and fall
 * back to the defining type or to geometry. DoorPanelProperties either wraps an IFC panel property
 * set or, when built from a model alone, keeps its values in private fields, which its getters
 * return whenever Native is null.
 */
using Pelvira;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.RepresentationResource;
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.Linq.Expressions;
using System.Windows.Media.Media3D;
using Xbim.Common;
using Xbim.Ifc4.DateTimeResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.PropertyResource;
using Xbim.Ifc4.StructuralElementsDomain;
using Xbim.Ifc4.ActorResource;
using Xbim.Ifc4.SharedBldgElements;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.ProcessExtension;
using Xbim.Ifc4.MaterialResource;
using Xbim.Ifc4.UtilityResource;
using Xbim.Ifc4.QuantityResource;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.PresentationAppearanceResource;
using Xbim.Ifc4.ProfileResource;
using LorreVan.Units;

namespace LorreVan.Architecture
{
    /// <summary>
    /// Класс дверей.
    /// </summary>
    public class Door : ArchitectureElement
    {
        /// <summary>
        /// Wraps an IIfcDoor that already exists in the model; it places nothing and creates no
        /// relations.
        /// </summary>
        internal Door(Model model, IIfcDoor ifc) : base(model, ifc)
        {
        }

        /// <summary>
        /// Создает дверь.
        /// </summary>
        /// <param name="model">Модель.</param>
        /// <param name="parent">Стена, в которую вписана дверь.</param>
        /// <param name="template">Тип двери.</param>
        /// <param name="openingWidth">Ширина проёма.</param>
        /// <param name="openingHeight">Высота проёма.</param>
        /// <param name="wallAxisLocation">Смещение центра проёма относительно оси стеныв направлении
        /// вдоль координатной оси стены, в которой находится проём.</param>
        /// <param name="elevationFromWallBase">Отметка нижней границы проёма.</param>
        /// <param name="insertionDepth">Глубина вставки проема (расстояние от плоскости основной кромки
        /// в сторону плоскости противоположной кромки, на котором проем не будет смещен к противоположной кромке).</param>
        /// <param name="isAntiparallelToWallAxis">Признак того, что направление оси проема параллельно
        /// координатной оси Y стены, в которой он находится.</param>
        public Door(Model model, AxisWall parent, DoorType template, double openingWidth, double openingHeight, double wallAxisLocation,
            double elevationFromWallBase = 0.0, double insertionDepth = 0.0, bool isAntiparallelToWallAxis = false)
            : base(new Internal.Location(), parent, template)
        {
            // The door's placement is offset by minus half the opening width along X and by
            // insertionDepth along Y, relative to the opening created next, so the door's origin
            // lands on one edge of an opening that is centred on its own origin.
            try
            {
                (this.Native.ObjectPlacement as IIfcLocalPlacement).RelativePlacement =
                    Internal.IfcCreator.Axis2Placement3D(this.Model, new Internal.Location(new Point3d(-openingWidth * 0.5, insertionDepth, 0.0)));
                // The opening gets wallAxisLocation plus half the width. For a LineWall with width
                // 0.9 and wallAxisLocation 2.0, the opening origin sits 2.45 along the centre
                // line, and the door's -0.45 offset brings its origin back to 2.0.
                Opening ifc_opening = new Opening(model, parent, openingWidth, openingHeight, wallAxisLocation + (openingWidth * 0.5), elevationFromWallBase, isAntiparallelToWallAxis);
                (this.Native.ObjectPlacement as IIfcLocalPlacement).PlacementRelTo = ifc_opening.Native.ObjectPlacement;
                // Links the door to the new opening as its filling, so the door appears in
                // Opening.Fillings.
                model.RelationHelper.InsertIntoOpening(this, ifc_opening);
            }
            catch (Exception)
            {
                // Rolls back the pending change before the exception propagates; the finally block
                // below still runs afterwards.
                this.CancelObjectChange();
                throw;
            }
            finally
            {
                // Runs on success and after a cancel alike, closing the change the base
                // constructor began.
                this.FinishObjectChange();
            }
        }

        /// <summary>
        /// Создает дверь.
        /// </summary>
        /// <param name="parent">Проём, в который вписана дверь.</param>
        /// <param name="template">Тип двери.</param>
        /// <param name="displacement">Смещение направляющей линии дверного проёма относительно размещения двери.</param>
        /// <param name="isReverseSwingDirection">Обратная плоскость раскрытия двери.</param>
        public Door(Opening parent, DoorType template, double displacement, bool isReverseSwingDirection = false)
            : base(Window.CreateLocation(displacement, parent.Width, isReverseSwingDirection), parent, template)
        {
            // The placement is computed by Window.CreateLocation from the displacement, the
            // opening width and the swing flag, so doors and windows are positioned the same way
            // inside an opening.
            try
            {
                // Only the filling relation is added here; the opening and its placement already
                // exist.
                this.Model.RelationHelper.InsertIntoOpening(this, parent);
            }
            catch (Exception)
            {
                this.CancelObjectChange();
                throw;
            }
            finally
            {
                this.FinishObjectChange();
            }
        }

        /// <summary>
        /// Null when the wrapped IFC object is not an IIfcDoor.
        /// </summary>
        internal IIfcDoor Native
        {
            get { return this._NativeIfcObject as IIfcDoor; }
        }

        /// <summary>
        /// Фабричный метод. Создает экземпляр IIfcDoor.
        /// </summary>
        /// <param name="factory"></param>
        /// <returns>Экземпляр IIfcDoor.</returns>
        protected override IPersistEntity CreateIfcEntity(Xbim.Ifc4.Interfaces.Create factory)
        {
            // Creates an IfcDoor with no attributes set in the initializer; placement and
            // relations are filled in by the constructors.
            return factory.Door(ifc =>
            {
            });

        }

        /// <summary>
        /// Полотна дверей.
        /// </summary>
        public IEnumerable<DoorPanelProperties> Panels
        {
            get
            {
                // Takes the panels from the defining type; with no type, or with a type that has
                // no panels, the list starts empty.
                List<DoorPanelProperties> retVal = (this.DefiningType?.GetPanelProperties() ?? Enumerable.Empty<DoorPanelProperties>()).ToList();
                if (!retVal.Any())
                {
                    // Fallback of a single full-width (relative width 1.0) swinging panel at RIGHT
                    // position, with its depth taken from the "PanelThickness" property or 0.0. It
                    // is built with the model-only constructor, so its values live in fields and
                    // it is not written to any IFC property set.
                    retVal.Add(new DoorPanelProperties(this.Model, IfcDoorPanelPositionEnum.RIGHT,
                        this.Properties["PanelThickness"].GetValue<double>(0.0), 1.0, IfcDoorPanelOperationEnum.SWINGING));
                }
                // A new list is built on every read, so callers may modify it without affecting
                // the door.
                return retVal;
            }
        }

        /// <summary>
        /// Свойства короба двери.
        /// </summary>
        public IIfcDoorLiningProperties LiningProperties
        {
            // Null when the door has no DoorStyle or DoorType template.
            get { return this.DefiningType?.GetDoorLiningProperties(); }
        }

        /// <summary>
        /// Смещение коробки от направляющей линии дверного проема.
        /// </summary>
        public double PanelOffset
        {
            get
            {
                // Result is fillingOffset + (liningOffset - liningDepth). For example, 0.05 +
                // (0.02 - 0.10) = -0.03.
                double linningFillingOffset = Window.GetOpeningFillingOffset(this);
                IIfcDoorLiningProperties liningProperties = this.LiningProperties;
                // The "LiningOffset" property takes precedence. The lambda falls back to the
                // type's lining LiningOffset, or 0 when there are no lining properties or the
                // attribute is unset.
                double lliningOffset = (double)this.Properties["LiningOffset"].GetValue<IfcLengthMeasure>(() => liningProperties == null ? (IfcLengthMeasure)0.0 : liningProperties.LiningOffset.GetValueOrDefault());
                // Same precedence for "LiningDepth": the property first, then the lining
                // LiningDepth, otherwise 0.
                double liningDepth = (double)this.Properties["LiningDepth"].GetValue<IfcPositiveLengthMeasure>(() => liningProperties == null ? (IfcPositiveLengthMeasure)0.0 : liningProperties.LiningDepth.GetValueOrDefault());
                return linningFillingOffset + (lliningOffset - liningDepth);
            }
        }

        /// <summary>
        /// Ширина двери.
        /// </summary>
        public double Width
        {
            get
            {
                Property widthP = this.Properties["Width"];
                // Fallback is the geometric X extent, converted from the project default length
                // unit into the unit of the "Width" property so that both sources share one unit.
                double width = UnitConverter.ConvertValue(this.LocalSize.X, this.Model.Project.DefaultUnits.DefaultLengthUnit, widthP.Unit);
                // A stored "Width" value wins over the geometric fallback.
                return widthP.GetValue<double>(width);
            }
        }

        /// <summary>
        /// Высота двери.
        /// </summary>
        public double Height
        {
            get
            {
                Property heightP = this.Properties["Height"];
                // Same scheme as Width, but uses the Z extent and the "Height" property.
                double height = UnitConverter.ConvertValue(this.LocalSize.Z, this.Model.Project.DefaultUnits.DefaultLengthUnit, heightP.Unit);
                return heightP.GetValue<double>(height);
            }
        }

        /// <summary>
        /// Тип двери.
        /// </summary>
        public new DoorType DefiningType
        {
            get
            {
                // An IIfcDoorStyle template is checked before an IIfcDoorType. Each read wraps the
                // template in a new DoorType, so two reads never return the same instance.
                IIfcDoorStyle t1 = this.Template as IIfcDoorStyle;
                if (t1 != null)
                {
                    return new DoorType(this.Model, t1);
                }

                IIfcDoorType t2 = this.Template as IIfcDoorType;
                if (t2 != null)
                {
                    return new DoorType(this.Model, t2);
                }

                // Null when there is no template or it is of neither kind.
                return null;
            }
            // Assigning null or another DoorType goes through SetTemplate.
            set { this.SetTemplate(value); }
        }
    }

    /// <summary>
    /// Свойства полотна двери.
    /// </summary>
    public sealed class DoorPanelProperties : LorreVan.IfcAccess.PredefinedPropertySet
    {
        /// <summary>
        /// Позиция створки. Устанавливается в конструкторе.
        /// </summary>
        private IfcDoorPanelPositionEnum _position;

        /// <summary>
        /// Тип операции полотна. Устанавливается в конструкторе.
        /// </summary>
        private IfcDoorPanelOperationEnum _operationType;

        /// <summary>
        /// Относительная ширина полотна. Устанавливается в конструкторе.
        /// </summary>
        private double _width;

        /// <summary>
        /// Глубина полотна. Устанавливается в конструкторе.
        /// </summary>
        private double? _depth;

        /// <summary>
        /// Wraps an existing panel property set that belongs to a door.
        /// </summary>
        internal DoorPanelProperties(Door owner, IIfcDoorPanelProperties ifc) : base(owner, ifc)
        {
        }

        /// <summary>
        /// Wraps an existing panel property set that belongs to a door type.
        /// </summary>
        internal DoorPanelProperties(DoorType owner, IIfcDoorPanelProperties ifc) : base(owner, ifc)
        {
        }

        /// <summary>
        /// Creates a new panel property set under the given parent and writes every argument into
        /// the IFC entity. Width here is relative to the door width, and null leaves depth or width
        /// unset.
        /// </summary>
        private DoorPanelProperties(BaseObjectDefinition parent, string propertySetName = null,
                            IfcDoorPanelPositionEnum position = IfcDoorPanelPositionEnum.NOTDEFINED,
                            double? panelDepth = null, double? panelRelativeWidth = null,
                            IfcDoorPanelOperationEnum operationType = IfcDoorPanelOperationEnum.NOTDEFINED)
            : base(parent, propertySetName)
        {
            try
            {
                this.Native.PanelDepth = panelDepth;
                this.Native.PanelWidth = panelRelativeWidth;
                this.Native.PanelPosition = position;
                this.Native.PanelOperation = operationType;
            }
            finally
            {
                // Ends the change even if an attribute assignment throws.
                this.FinishObjectChange();
            }
        }

        /// <summary>
        /// Door-typed entry point that forwards to the private constructor above.
        /// </summary>
        internal DoorPanelProperties(Door parent, string propertySetName = null,
                            IfcDoorPanelPositionEnum position = IfcDoorPanelPositionEnum.NOTDEFINED,
                            double? panelDepth = null, double? panelRelativeWidth = null,
                            IfcDoorPanelOperationEnum operationType = IfcDoorPanelOperationEnum.NOTDEFINED)
            : this(parent as BaseObjectDefinition, propertySetName, position, panelDepth, panelRelativeWidth, operationType)
        {
            try
            {
            }
            finally
            {
                this.FinishObjectChange();
            }
        }

        /// <summary>
        /// DoorType-typed entry point that forwards to the private constructor above.
        /// </summary>
        internal DoorPanelProperties(DoorType parent, string propertySetName = null,
                            IfcDoorPanelPositionEnum position = IfcDoorPanelPositionEnum.NOTDEFINED,
                            double? panelDepth = null, double? panelRelativeWidth = null,
                            IfcDoorPanelOperationEnum operationType = IfcDoorPanelOperationEnum.NOTDEFINED)
            : this(parent as BaseObjectDefinition, propertySetName, position, panelDepth, panelRelativeWidth, operationType)
        {
            try
            {
            }
            finally
            {
                this.FinishObjectChange();
            }
        }

        /// <summary>
        /// Builds a detached panel description: the values are kept only in fields, and the getters
        /// return them while Native is null. Door.Panels uses this for its default panel.
        /// </summary>
        public DoorPanelProperties(Model model, IfcDoorPanelPositionEnum position, double? panelDepth, double panelRelativeWidth = 1.0, IfcDoorPanelOperationEnum operationType = IfcDoorPanelOperationEnum.SWINGING) : base(model)
        {
            _width = panelRelativeWidth;
            _depth = panelDepth;
            _position = position;
            _operationType = operationType;
        }

        /// <summary>
        /// For "PanelOperation" and "PanelPosition", the IFC attribute is set back to NOTDEFINED
        /// before the base removal; other property names go straight to the base.
        /// </summary>
        internal override void RemoveProperty(LorreVan.IfcAccess.AbstractProperty property)
        {
            switch (property.Name)
            {
                case "PanelOperation":
                    this.Native.PanelOperation = IfcDoorPanelOperationEnum.NOTDEFINED;
                    break;
                case "PanelPosition":
                    this.Native.PanelPosition = IfcDoorPanelPositionEnum.NOTDEFINED;
                    break;
            }
            base.RemoveProperty(property);
        }

        /// <summary>
        /// Относительная ширина полотна.
        /// </summary>
        public double Width
        {
            // With a native entity, an unset PanelWidth reads as 1.0, meaning the full door width.
            get { return this.Native == null ? _width : (double)(this.Native.PanelWidth ?? 1.0); }
        }

        /// <summary>
        /// Глубина полотна.
        /// </summary>
        public double? Depth
        {
            // Unlike Width, an unset depth stays null and is not defaulted.
            get { return this.Native == null ? _depth : (double?)this.Native.PanelDepth; }
        }

        /// <summary>
        /// Позиция створки.
        /// </summary>
        public IfcDoorPanelPositionEnum Position
        {
            get { return this.Native == null ? _position : this.Native.PanelPosition; }
        }

        /// <summary>
        /// Тип операции полотна.
        /// </summary>
        public IfcDoorPanelOperationEnum OperationType
        {
            get { return this.Native == null ? _operationType : this.Native.PanelOperation; }
        }

        /// <summary>
        /// Null for detached instances created from a model alone.
        /// </summary>
        internal IIfcDoorPanelProperties Native
        {
            get { return this._NativeIfcObject as IIfcDoorPanelProperties; }
        }

        /// <summary>
        /// Фабричный метод. Создает экземпляр IIfcDoorPanelProperties.
        /// </summary>
        /// <param name="factory"></param>
        /// <returns>Экземпляр IIfcDoorPanelProperties.</returns>
        protected override IPersistEntity CreateIfcEntity(Xbim.Ifc4.Interfaces.Create factory)
        {
            // Creates an empty IfcDoorPanelProperties; the constructors fill in its attributes
            // afterwards.
            return factory.DoorPanelProperties(ifc =>
            {
            });
        }
    }
}
