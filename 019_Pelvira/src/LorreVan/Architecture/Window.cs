/*
 * Models an IFC window as an element that fills an opening, plus the panel property sets that
 * describe its panels. A window is either built together with a new opening cut into an axis wall,
 * or inserted into an existing opening at a displacement. Both constructors end by having the
 * relation helper record the window as filling the opening. Read-only properties derive width,
 * height, glazing data and the panel offset from property sets, the local size and the window's
 * placement against its opening. WindowPanelProperties either wraps a native IFC panel property
 * set or keeps its values in fields that its getters fall back to while no native object exists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Pelvira.Geometry;
using LorreVan.Internal;
using LorreVan.IfcAccess;
using LorreVan.Units;
using Xbim.Common;
using Xbim.Common.Exceptions;
using Xbim.Common.Step21;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;

namespace LorreVan.Architecture
{
    public class Window : ArchitectureElement
    {
        internal Window(Model model, IIfcWindow ifc)
            : base(model, ifc)
        {
        }

        #region Constructors

        public Window(Model model, AxisWall parent, WindowType template, double openingWidth, double openingHeight, double wallAxisLocation,
            double elevationFromWallBase = default, double insertionDepth = default, bool isAntiparallelToWallAxis = false)
            : base(new Location(), parent, template)
        {
            // The window's offset is written before the opening exists. The placement it is
            // relative to is attached only after the opening has been created.
            try
            {
                (Native.ObjectPlacement as IIfcLocalPlacement).RelativePlacement = IfcCreator.Axis2Placement3D(Model, new Location(
                    new Point3d(-openingWidth * 0.5, insertionDepth, 0.0)));

                // The opening is positioned by its centre, wallAxisLocation plus half the width.
                // For example, width 1.2 at wallAxisLocation 3.0 puts the opening at 3.6, and the
                // window's -0.6 offset along x brings its origin back to 3.0 when the opening's x
                // axis runs along the wall.
                var opening = CreateOpeningParent(parent, openingWidth, openingHeight,
                     wallAxisLocation + openingWidth * 0.5, elevationFromWallBase, isAntiparallelToWallAxis);

                // Window local placement should be relative to opening
                (Native.ObjectPlacement as IIfcLocalPlacement).PlacementRelTo = opening.Native.ObjectPlacement;

                // Recorded last, once both placements are set. Any exception before this point
                // cancels the object change before it is rethrown.
                model.RelationHelper.InsertIntoOpening(this, opening);
            }
            catch (Exception)
            {
                CancelObjectChange();
                throw;
            }
            finally
            {
                this.FinishObjectChange();
            }
        }

        private Opening CreateOpeningParent(AxisWall parent, double width, double height,
            double wallAxisLocation, double elevationFromWallBase, bool isAntiparallelToWallAxis)
        {
            return new Opening(parent.Model, parent, width, height, wallAxisLocation, elevationFromWallBase, isAntiparallelToWallAxis);
        }

        /// <summary>
        /// Fills an existing opening. The location is computed in the base initializer by the
        /// static CreateLocation from the opening's width, before any of this constructor's body
        /// runs.
        /// </summary>
        public Window(Opening parent, WindowType template, double displacement, bool isReverseSwingDirection = false)
            : base(CreateLocation(displacement, parent.Width, isReverseSwingDirection), parent, template)
        {
            try
            {
                Model.RelationHelper.InsertIntoOpening(this, parent);
            }
            catch (Exception)
            {
                CancelObjectChange();
                throw;
            }
            finally
            {
                this.FinishObjectChange();
            }
        }

        #endregion
        #region Methods

        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return factory.Window(ifc =>
            {
            });
        }

        /// <summary>
        /// Puts the origin at one edge of an opening that is centred on zero. Normally the origin
        /// is at x = -width/2 and displacement along +Y, with the x axis forward. A reversed swing
        /// mirrors both to x = +width/2 and y = -displacement, with the x axis negated. For
        /// example, width 0.9 and displacement 0.1 give (-0.45, 0.1, 0) or (0.45, -0.1, 0).
        /// </summary>
        public static Location CreateLocation(double displacement, double openingWidth, bool isReverseSwingDirection = false)
        {
            if (!isReverseSwingDirection)
                return new Location(new Point3d(-openingWidth * 0.5, displacement, 0.0), Vector3d.XAxis);
            else
                return new Location(new Point3d(openingWidth * 0.5, -displacement, 0.0), Vector3d.XAxis.Negate());
        }

        #endregion

        #region Properties

        internal IIfcWindow Native
        {
            get { return _NativeIfcObject as IIfcWindow; }
        }

        /// <summary>
        /// Each get wraps the template in a new WindowType object, trying IIfcWindowStyle before
        /// IIfcWindowType, and returns null when the template is neither. Setting goes through
        /// SetTemplate.
        /// </summary>
        public WindowType DefiningType
        {
            get
            {
                var template = (Template as IIfcWindowStyle);
                if (template != null)
                    return new WindowType(Model, template);

                var type = (Template as IIfcWindowType);
                if (type != null)
                    return new WindowType(Model, type);
                return null;
            }

            set
            {
                SetTemplate(value);
            }
        }

        public IEnumerable<WindowPanelProperties> Panels
        {
            get
            {
                var results = DefiningType.GetPanelProperties().ToList();
                // When the defining type lists no panels, a single NOTDEFINED panel is made up.
                // Its depth is the element's PanelThickness property, or 0 when that property is
                // unset.
                if (!results.Any())
                    results.Add(new WindowPanelProperties(Model, IfcWindowPanelPositionEnum.NOTDEFINED,
                        Properties["PanelThickness"].GetValue<double>(0)));

                return results;
            }
        }

        public int GlazingCount
        {
            get
            {
                // GlassCount is read as a double that defaults to 1. Convert.ToInt32 rounds it to
                // the nearest integer, with ties going to even, so 2.5 gives 2.
                return Convert.ToInt32(Convert.ToInt32(Properties["GlassCount"].GetValue<double>(1)));
            }
        }

        public ReadOnlyCollection<double?> GlazingThickness
        {
            get
            {
                // Builds one slot per pane. Property names are 1-based (GlassThickness1,
                // GlassThickness2) and map to indices 0 to count-1, and a missing property leaves
                // null. With GlassCount 2 and only GlassThickness1 set, the result is [value,
                // null].
                int count = GlazingCount;
                double?[] results = new double?[count];
                for (int i = 1; i <= count; i++)
                {
                    double value;
                    if (Properties["GlassThickness" + i.ToString()].TryGetValue<double>(out value))
                        results[i - 1] = value;
                    else
                        results[i - 1] = null;
                }
                return results.ToList().AsReadOnly();
            }
        }

        public double PanelOffset => GetOpeningFillingOffset(this);

        /// <summary>
        /// Returns how far the door or window origin sits along Y in the coordinate system of the
        /// opening it fills. The result is 0 when it fills no opening, or when its Y axis is
        /// neither exactly equal nor exactly opposite to the opening's Y axis.
        /// </summary>
        internal static double GetOpeningFillingOffset(MaterialElement doorOrWindow)
        {
            // Only Window and Door instances are accepted; any other MaterialElement gets an
            // ArgumentException.
            if (!(doorOrWindow is Window) && !(doorOrWindow is Door))
                throw new ArgumentException("Should be called only for door or window.", nameof(doorOrWindow));

            double result = 0;
            if (doorOrWindow.FilledOpening != null)
            {
                // opening & door/window have same placement
                // !!! the assumption is window/door local placement orientation is (1, 0, 0)
                var absoluteLocation = CoordinateConverter.FromLcsToLcs(doorOrWindow, doorOrWindow.FilledOpening, new Location());
                // The sign is flipped for an antiparallel Y axis, so the offset is measured along
                // the element's own Y. For example, an origin at opening y = -0.1 with Y negated
                // yields 0.1. Vector equality is exact, so a slightly rotated axis falls through
                // to 0.
                if (absoluteLocation.Axes.Y == Vector3d.YAxis)
                    result = absoluteLocation.Origin.Y;
                else if (absoluteLocation.Axes.Y == Vector3d.YAxis.Negate())
                    result = -absoluteLocation.Origin.Y;
            }

            return result;
        }

        /// <summary>
        /// Prefers the Width property. When it is unset, the local X extent is used, converted from
        /// the project's default length unit into the property's unit so both branches return
        /// values in the same unit.
        /// </summary>
        public double Width
        {
            get
            {
                var prop = Properties["Width"];
                var defaultValue = UnitConverter.ConvertValue(LocalSize.X, Model.Project.DefaultUnits.DefaultLengthUnit, prop.Unit);
                return prop.GetValue<double>(defaultValue);
            }
        }

        /// <summary>
        /// Same scheme as Width, but the fallback uses the local Z extent as the height.
        /// </summary>
        public double Height
        {
            get
            {
                var prop = Properties["Height"];
                var defaultValue = UnitConverter.ConvertValue(LocalSize.Z, Model.Project.DefaultUnits.DefaultLengthUnit, prop.Unit);
                return prop.GetValue<double>(defaultValue);
            }
        }

        #endregion Properties
    }

    /// <summary>
    /// Panel data either comes from a native IFC panel property set owned by a window or window
    /// type, or, through the public model-only constructor, sits in private fields. Each getter
    /// reads Native whenever it exists and the field otherwise.
    /// </summary>
    public class WindowPanelProperties : PredefinedPropertySet
    {
        private IfcWindowPanelPositionEnum _position;
        private IfcWindowPanelOperationEnum _operationType;
        private double? _frameDepth;
        private double? _frameWidth;

        #region Constructors

        internal WindowPanelProperties(Window owner, IIfcWindowPanelProperties ifc)
            : base(owner, ifc)
        {
        }

        internal WindowPanelProperties(WindowType owner, IIfcWindowPanelProperties ifc)
            : base(owner, ifc)
        {
        }

        /// <summary>
        /// Shared by the window and window-type constructors, which cast their owner to
        /// BaseObjectDefinition to reach it. frameWidth is written to the native FrameThickness
        /// attribute, and FinishObjectChange runs even if a setter throws.
        /// </summary>
        private WindowPanelProperties(BaseObjectDefinition parent, string propertySetName = null,
            IfcWindowPanelPositionEnum position = IfcWindowPanelPositionEnum.NOTDEFINED,
            double? frameDepth = null,
            double? frameWidth = null,
            IfcWindowPanelOperationEnum operationType = IfcWindowPanelOperationEnum.NOTDEFINED)
            : base(parent, propertySetName)
        {
            try
            {
                Native.FrameDepth = frameDepth;
                Native.FrameThickness = frameWidth;
                Native.PanelPosition = position;
                Native.OperationType = operationType;
            }
            finally
            {
                this.FinishObjectChange();
            }
        }

        /// <summary>
        /// All setup happens in the private constructor. The empty try block here only adds another
        /// FinishObjectChange call after it.
        /// </summary>
        internal WindowPanelProperties(Window parent, string propertySetName = null,
            IfcWindowPanelPositionEnum position = IfcWindowPanelPositionEnum.NOTDEFINED,
            double? frameDepth = null,
            double? frameWidth = null,
            IfcWindowPanelOperationEnum operationType = IfcWindowPanelOperationEnum.NOTDEFINED)
            : this(((BaseObjectDefinition)parent), propertySetName, position, frameDepth, frameWidth, operationType)
        {
            try
            {
            }
            finally
            {
                this.FinishObjectChange();
            }
        }

        internal WindowPanelProperties(WindowType parent, string propertySetName = null,
            IfcWindowPanelPositionEnum position = IfcWindowPanelPositionEnum.NOTDEFINED,
            double? frameDepth = null,
            double? frameWidth = null,
            IfcWindowPanelOperationEnum operationType = IfcWindowPanelOperationEnum.NOTDEFINED)
            : this(((BaseObjectDefinition)parent), propertySetName, position, frameDepth, frameWidth, operationType)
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
        /// panelDepth is kept as the frame depth that Depth returns. The operation type defaults to
        /// FIXEDCASEMENT here, whereas the other constructors default to NOTDEFINED.
        /// </summary>
        public WindowPanelProperties(Model model, IfcWindowPanelPositionEnum position, double? panelDepth, double? frameWidth = null,
            IfcWindowPanelOperationEnum operationType = IfcWindowPanelOperationEnum.FIXEDCASEMENT)
            : base(model)
        {
            _frameDepth = panelDepth;
            _frameWidth = frameWidth;
            _position = position;
            _operationType = operationType;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Depth returns the native FrameDepth when a native set exists, otherwise the value given
        /// to the model-only constructor.
        /// </summary>
        public double? Depth => Native != null ? (double?)Native.FrameDepth : _frameDepth;
        public IfcWindowPanelPositionEnum Position => Native != null ? Native.PanelPosition : _position;
        public IfcWindowPanelOperationEnum OperationType => Native != null ? Native.OperationType : _operationType;

        #endregion Properties

        #region Methods
        internal IIfcWindowPanelProperties Native
        {
            get { return _NativeIfcObject as IIfcWindowPanelProperties; }
        }

        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return factory.WindowPanelProperties(ifc =>
            {
            });
        }

        /// <summary>
        /// Removing OperationType or PanelPosition resets the matching native attribute to
        /// NOTDEFINED before the base removal runs. Any other property name goes straight to the
        /// base.
        /// </summary>
        internal override void RemoveProperty(AbstractProperty property)
        {
            switch (property.Name)
            {
                case "OperationType":
                    Native.OperationType = IfcWindowPanelOperationEnum.NOTDEFINED;
                    break;
                case "PanelPosition":
                    Native.PanelPosition = IfcWindowPanelPositionEnum.NOTDEFINED;
                    break;
            }
            base.RemoveProperty(property);
        }

        #endregion Methods
    }
}
