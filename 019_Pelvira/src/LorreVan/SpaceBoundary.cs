/*
 * Wraps an IFC space-boundary relationship as a face of a room and turns its connection geometry
 * into contours, normals and areas. The face kind comes from the related building element and is
 * cached on first use, and the geometry code branches on that kind. Curve geometry is a trace:
 * walls get lifted to the space height, while floor and ceiling outlines are just closed. Surface
 * geometry is used as given. GetContour and GetInternalNormal call each other, and
 * GetContour(false) is what breaks that cycle. Footprint and GetArea build on these results, and
 * areas are converted into the unit of the space's Area property.
 */
using Pelvira.Geometry;
using LorreVan.Architecture;
using LorreVan.Internal;
using LorreVan.Tools;
using LorreVan.Units;
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;
using Xbim.Common.Metadata;

namespace LorreVan
{
    /// <summary>
    /// Грань помещения.
    /// </summary>
    public class SpaceBoundary : BaseRoot
    {
        /// <summary>
        /// Holds no value until BoundaryType is first read, when it is filled from the element, or
        /// until the internal setter assigns it. An assigned value overrides the derived one.
        /// </summary>
        private SpaceBoundaryType? _boundaryType;

        internal SpaceBoundary(Model model, IIfcRelSpaceBoundary ifc) : base(model, ifc) { }

        public override string Name 
        {
            // Reads the relationship's own IFC name. The setter wraps the assignment in
            // StartObjectChange/FinishObjectChange, and the finally block makes sure the change is
            // closed even if the assignment throws.
            get => (string)Native.Name.GetValueOrDefault();
            set
            {
                StartObjectChange("Setting name.");
                try { Native.Name = (IfcLabel)value; }
                finally { FinishObjectChange(); }
            }
        }

        #region IfcRelSpaceBoundary Assembly

        #region IIfcRelSpaceBoundary

        /// <summary>
        /// Элемент, интерферирующий з гранью.
        /// </summary>
        public MaterialElement ArchitecturalElement => Model.Objects<MaterialElement>(Native.RelatedBuildingElement);

        /// <summary>
        /// Связанное помещение.
        /// </summary>
        public Space RelatedSpace
        {
            // Each read builds a new Space wrapper around the relating space. The result is null
            // when that entity is not an IIfcSpace.
            get { return Native.RelatingSpace is IIfcSpace space ? new Space(Model, space) : null; }
        }

        #endregion // IIfcRelSpaceBoundary

        /// <summary>
        /// Creates a new space-boundary relationship with an empty initializer. Its name, space,
        /// element and geometry are all filled in later.
        /// </summary>
        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return factory.RelSpaceBoundary(ifc => { });
        }
        #endregion

        /// <summary>
        /// Получение внутренней нормали.
        /// <para>Для горизонтальных граней помещения внутренняя нормаль гарантированно сонаправлена с осью Z.</para>
        /// <para>Для вертикальных граней внутренняя нормаль определяется как векторное произведение внешней нормали материала (стены или двери, 
        /// заданной по умолчанию согласно правилу обхода точек начала и конца контура) и вектора от произвольной точки пола (потолка) помещения 
        /// к точке в центре грани в плоскости пола (потолка).</para>
        /// <para>Если определить грань пола (потолка) не удалось, предпринимается попытка определить внутреннюю нормаль, умножая внешнюю нормаль грани 
        /// на -1. Таким образом бросается исключение, если в помещении отсутствуют элементы пола и потолка.
        /// </para>
        /// </summary>
        /// <returns></returns>
        public Vector3d GetInternalNormal()
        {
            // Floors point up (+Z) and ceilings point down (−Z) without looking at any geometry.
            // Walls, doors and unknown faces go to the geometric test below.
            switch (BoundaryType)
            {
                case SpaceBoundaryType.Floor:
                    return new Vector3d(0, 0, 1);
                case SpaceBoundaryType.Ceiling:
                    return new Vector3d(0, 0, -1);
                case SpaceBoundaryType.Wall:
                case SpaceBoundaryType.Door:
                case SpaceBoundaryType.Unknown:
                    // Asks for the contour without inner contours on purpose: GetContour(true)
                    // calls this method for every opening, so passing true here would recurse
                    // without end.
                    Contour contour = GetContour(false);
                    Vector3d externalNormal = contour.Outer.GetNormal();
                    Point3d centerPoint = contour.GetCenterPoint();

                    // The first floor face of the space is used as the reference. The first
                    // ceiling face is tried only when there is no floor.
                    var floor = RelatedSpace.BoundedBy.FirstOrDefault(a => a.BoundaryType == SpaceBoundaryType.Floor);
                    if (floor == null)
                        floor = RelatedSpace.BoundedBy.FirstOrDefault(a => a.BoundaryType == SpaceBoundaryType.Ceiling);
                    if(floor != null)
                    {
                        Contour floorContour = floor.GetContour(false);
                        // Shifts the face centre one unit along the outer normal and drops the
                        // result onto a horizontal plane through the first point of the floor
                        // outline. For example, a wall at x=0 with normal (1,0,0) and centre
                        // (0,5,1.5) gives (1,5,0).
                        Point3d pointInPlane = (centerPoint + externalNormal).OrthoProject(new Plane3d(floorContour.Outer.Points.First(), new Vector3d(0, 0, 1)));
                        // If that shifted point lies inside the floor outline, the outer normal
                        // already points into the room and is returned. Otherwise the reversed
                        // normal is returned.
                        if(floorContour.Outer.IsIn(pointInPlane))
                            return externalNormal;
                        return externalNormal.Negate();
                    }
                    // Reached only for wall-like faces in a space that has neither a floor face
                    // nor a ceiling face.
                    throw new ApplicationException("В помещении нет пола и потолка, поэтому не возможно определить нормаль грани помещения по направлению к центру комнаты.");
                default:
                    throw new ApplicationException("Неподдерживаемый тип грани помещения");
            }
        }

        /// <summary>
        /// Перечисление, которое определяет внутренные или внешние границы пространства для данного элемента здания (стены, двери, пола).
        /// </summary>
        public IfcInternalOrExternalEnum InternalOrExternal => Native.InternalOrExternalBoundary;

        #region Implementation

        /// <summary>
        /// Is null when the wrapped IFC object is not an IIfcRelSpaceBoundary.
        /// </summary>
        internal IIfcRelSpaceBoundary Native => _NativeIfcObject as IIfcRelSpaceBoundary;

        /// <summary>
        /// Тип грани.
        /// </summary>
        public SpaceBoundaryType BoundaryType
        {
            get
            {
                // The kind is derived from ArchitecturalElement once and cached, so later changes
                // to the element's type or covering kind are not picked up.
                if (!_boundaryType.HasValue)
                    _boundaryType = GetDefaultBoundaryType();
                return _boundaryType.Value;
            }
            internal set
            {
                _boundaryType = value;
            }
        }

        /// <summary>
        /// Получить контур грани.
        /// </summary>
        /// <param name="bWithInnerContours">Включая внутренние контуры.</param>
        /// <returns>Контур грани.</returns>
        public Contour GetContour(bool bWithInnerContours = true)
        {
            // The space is the reference frame for building the representation item. Its Height
            // also sets how far wall traces are lifted.
            var space = RelatedSpace;

            if (Native.ConnectionGeometry != null)
            {
                Contour contour;

                // Curve geometry is turned into a contour through RepresentationItem. Surface
                // geometry takes the later branch. Any other geometry kind throws.
                if (Native.ConnectionGeometry is IIfcConnectionCurveGeometry geometryCurve)
                {
                    // В openBIM Viewer грани помещений имеют тип IIfcConnectionCurveGeometry у IIfcRelSpaceBoundary.
                    if (geometryCurve.CurveOnRelatingElement is IIfcCurve)
                    {
                        var representationItem = new RepresentationItem(space, geometryCurve.CurveOnRelatingElement as IIfcCurve);
                        contour = representationItem.GetContour();
                        // The curve holds only a 2D trace, so walls, doors and unknown faces
                        // (which GetInternalNormal takes as walls) are extruded here into a face.
                        switch (BoundaryType)
                        {
                            case SpaceBoundaryType.Wall:
                            case SpaceBoundaryType.Door:
                            case SpaceBoundaryType.Unknown:
                                // Copies the trace into new points, lifts the copies by the space
                                // height, then appends them in reverse order. A trace
                                // A(0,0,0)→B(4,0,0) with height 3 becomes the loop A, B, (4,0,3),
                                // (0,0,3).
                                Polyline3d polyline = new Polyline3d();
                                for (int i = 0; i < contour.Outer.Points.Count; i++)
                                    polyline.Points.Add(new Point3d(contour.Outer.Points[i].ToArray()));
                                polyline.TranslateBy(new Vector3d(0, 0, space.Height));
                                for (int i = polyline.Points.Count - 1; i >= 0; i--)
                                    contour.Outer.Points.Add(polyline.Points[i]);
                                contour.Outer.SetClosed(true);
                                break;
                            // Floor and ceiling traces already describe the whole outline, so they
                            // are only marked closed.
                            case SpaceBoundaryType.Floor:
                            case SpaceBoundaryType.Ceiling:
                                // реализовано на курвах
                                contour.Outer.SetClosed(true);
                                break;
                            default:
                                // Any other kind leaves the contour null. The inner-contour step
                                // is then skipped and null is returned.
                                contour = null;
                                break;
                        }
                    }
                    else throw new ApplicationException(string.Format("Несоблюдение формата Ifc: тип геометрии {0} не предусмотрен для грани помещения", geometryCurve.CurveOnRelatingElement.GetType()));
                }
                else if (Native.ConnectionGeometry is IIfcConnectionSurfaceGeometry surface)
                {
                    if (surface.SurfaceOnRelatingElement is IIfcSurface)
                    {
                        var representationItem = new RepresentationItem(space, surface.SurfaceOnRelatingElement as IIfcSurface);
                        // отсечение торцов,выпирающих на сторону грани:
                        if (BoundaryType == SpaceBoundaryType.Wall)
                        {
                            // For an AxisWall, the direction passed for clipping is perpendicular
                            // to its axis, which runs from StartPoint to EndPoint.
                            if (ArchitecturalElement is AxisWall wall)
                            {
                                Vector3d constraintDirection = wall.StartPoint.GetVectorTo(wall.EndPoint);
                                contour = representationItem.GetContour(constraintDirection.GetPerpendicularVector());
                            }
                            else contour = new Contour(Polyline3d.CreateRectangle(new Point3d(0, 0, 0), new Point3d(1, 1, 0)), null);
                        }
                        else contour = representationItem.GetContour();
                    }
                    else throw new ApplicationException(string.Format("Несоблюдение формата Ifc: тип геометрии {0} не предусмотрен для грани помещения", surface.SurfaceOnRelatingElement.GetType()));
                }
                else throw new ApplicationException(string.Format("Несоблюдение формата Ifc: тип геометрии {0} не предусмотрен для грани помещения", Native.ConnectionGeometry.GetType()));

                // Holes are added only when requested and only if an outer contour exists. Each
                // modifier (opening) of the related element can add one hole.
                if (bWithInnerContours && contour != null)
                {
                    var element = ArchitecturalElement;
                    if (element != null)
                        foreach (var modifier in element.Modifiers)
                        {
                            // The internal normal is recomputed for each modifier. It is then
                            // carried from the space frame, through the element frame, into the
                            // modifier's local frame, so GetProfile can read the opening's profile
                            // along the face's viewing direction.
                            var internalNormal = GetInternalNormal();
                            var internalNormalInLcs = internalNormal.TransformBy(space.LocalMatrix.Lcs);
                            var normalInLcs = internalNormalInLcs.TransformBy(ArchitecturalElement.LocalMatrix.Lcs.Inverse());
                            var normal = normalInLcs.TransformBy(modifier.LocalMatrix.Lcs.Inverse());
                            // A modifier with no profile in that direction adds no hole.
                            var innerContour = Representation.GetProfile(modifier, normal);
                            if (innerContour != null)
                            {
                                var modifierLocation = modifier.LocalMatrix;
                                // Moves the opening profile the reverse way: modifier to element,
                                // element to world, world into space coordinates. Leaving a frame,
                                // rotation goes before translation; entering one, translation is
                                // removed before rotation is undone, so this order must be kept.
                                innerContour = innerContour.TransformBy(modifierLocation.Lcs);
                                innerContour = innerContour.TranslateBy(modifierLocation.Translation);
                                innerContour = innerContour.TransformBy(ArchitecturalElement.LocalMatrix.Lcs);
                                innerContour = innerContour.TranslateBy(ArchitecturalElement.LocalMatrix.Translation);
                                innerContour = innerContour.TranslateBy(space.LocalMatrix.Translation.Negate());
                                innerContour = innerContour.TransformBy(space.LocalMatrix.Lcs.Inverse());
                                // The first outer point and the outer normal define the face plane
                                // that each hole is projected onto, along the same normal.
                                var firstPoint = contour.Outer.Points.First();
                                var n = contour.Outer.GetNormal();
                                // The plane is anchored at firstPoint, which lies on the face,
                                // so it works for faces in any orientation.
                                Curve3d innerCurve = innerContour.Outer.Project(new Plane3d(firstPoint, n), n, new Tolerance(Model.Project.Precision)) as Curve3d;
                                // If the projection is not a Curve3d, the hole's outline becomes
                                // null, and that null value is what gets added to Inner.
                                innerContour.Outer = innerCurve == null ? null : new Polyline3d(innerCurve);
                                contour.Inner.Add(innerContour.Outer);
                            }
                }
            }

            // Reached only when connection geometry is present. A missing ConnectionGeometry
            // throws in the else branch.
            return contour;
            }
            else throw new ApplicationException("Контур грани не задан явно, но предполагается логически");
        }

        /// <summary>
        /// Получить контур грани.
        /// </summary>
        public Contour Footprint
        {
            // Uses the same geometry dispatch as GetContour but adds no extrusion, clipping or
            // holes. Where GetContour throws, it instead returns an empty Contour: when geometry
            // is missing, when the geometry kind is unsupported, or when the curve or surface is
            // of the wrong type.
            get
            {
                var space = RelatedSpace;

                if (Native.ConnectionGeometry != null)
                {
                    RepresentationItem representationItem = null;
                    if (Native.ConnectionGeometry is IIfcConnectionCurveGeometry geometryCurve)
                    {
                        // В openBIM Viewer грани помещений имеют тип IIfcConnectionCurveGeometry у IIfcRelSpaceBoundary.
                        if (geometryCurve.CurveOnRelatingElement is IIfcCurve)
                        {
                            representationItem = new RepresentationItem(space, geometryCurve.CurveOnRelatingElement as IIfcCurve);
                        }
                    }
                    else if (Native.ConnectionGeometry is IIfcConnectionSurfaceGeometry surface)
                    {
                        if (surface.SurfaceOnRelatingElement is IIfcSurface)
                        {
                            representationItem = new RepresentationItem(space, surface.SurfaceOnRelatingElement as IIfcSurface);
                        }
                    }
                    if (representationItem == null)
                        return new Contour();
                    return representationItem.FootPrint;

                }
                else return new Contour();
            }
        }

        #endregion

        /// <summary>
        /// Contour areas are taken in the square of the project's default length unit and converted
        /// into the unit of the space's Area property. For example, 2.5 m² becomes 2,500,000 if
        /// that unit is mm².
        /// </summary>
        public double GetArea(bool bExcludeInnerContours = true)
        {
            double areaInProperUnits; 
            var areaProerty = RelatedSpace.Properties["Area"];
            var convertingUnit = new UnitOfMeasure(Model, Model.Project.DefaultUnits.DefaultLengthUnit.UnitName, DimensionalExponents.Square);
            // For a floor, the converted footprint area is passed to GetValue<double> of the
            // space's Area property, and that call gives the result. Any other face uses its
            // contour area, with the flag passed straight on as GetContour's parameter.
            if (BoundaryType == SpaceBoundaryType.Floor)
            {
                var footPrintArea = UnitConverter.ConvertValue(Footprint.Area, convertingUnit, areaProerty.Unit);
                areaInProperUnits = areaProerty.GetValue<double>(footPrintArea);
            }
            else
            {
                var totalArea = UnitConverter.ConvertValue(GetContour(bExcludeInnerContours).Area, convertingUnit, areaProerty.Unit);
                areaInProperUnits = totalArea;
            }
            return areaInProperUnits;
        }

        /// <summary>
        /// Returns Unknown when there is no related element or its class is not listed. The class
        /// checks run in order, so any ArbitraryWall subclass counts as Wall. Slabs always count as
        /// Floor, never Ceiling.
        /// </summary>
        private SpaceBoundaryType GetDefaultBoundaryType()
        {
            var element = ArchitecturalElement;
            var type = SpaceBoundaryType.Unknown;

            if (element != null)
            {
                if (element is ArbitraryWall || element is Column || element is CurtainWall || element is VirtualElement)
                    type = SpaceBoundaryType.Wall;
                else if (element is Slab)
                    type = SpaceBoundaryType.Floor;
                else if (element is Door)
                    type = SpaceBoundaryType.Door;
                else if (element is Covering)
                {
                    // Only ceiling, flooring and cladding coverings get a specific kind. Every
                    // other covering type stays Unknown.
                    switch ((element as Covering).Type)
                    {
                        case Xbim.Ifc4.Interfaces.IfcCoveringTypeEnum.CEILING:
                            type = SpaceBoundaryType.Ceiling;
                            break;
                        case Xbim.Ifc4.Interfaces.IfcCoveringTypeEnum.FLOORING:
                            type = SpaceBoundaryType.Floor;
                            break;
                        case Xbim.Ifc4.Interfaces.IfcCoveringTypeEnum.CLADDING:
                            type = SpaceBoundaryType.Wall;
                            break;
                        default:
                            type = SpaceBoundaryType.Unknown;
                            break;
                    }
                }
            }

            return type;
        }
    }
}
