/*
 * Base for elements embedded in a host element, such as openings in walls or slabs. Width and
 * height are read from the "Width" and "Height" properties, and when those are unusable they are
 * derived from geometry. For wall hosts, the width direction is the tangent of the wall's centre
 * line at the point nearest the footprint centre, and the width is the footprint's extent along
 * that direction. Slab hosts use the local X size, and height falls back to the bounding box's Z
 * size. Computed values are converted from the project default length unit into the property's
 * unit.
 */
using Pelvira;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.RepresentationResource;
using LorreVan.Internal;
using LorreVan.Units;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;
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
using Xbim.Ifc4.StructuralAnalysisDomain;
using Xbim.Ifc4.ElectricalDomain;
using Xbim.Ifc4.ProductExtension;

namespace LorreVan.Architecture
{
    /// <summary>
    /// Элемент, который встраивается в другой и использует его для композиции,
    /// например, проем встраивается в стену.
    /// </summary>
    public abstract class ElementModifier : Element
    {
        /// <summary>
        /// Элемент, в котором встроен ModifiedBuildingElement.
        /// </summary>
        protected MaterialElement _BaseParent;

        /// <summary>
        /// Создание представления по аналогии с ifc-файла.
        /// </summary>
        /// <param name="model">Модель.</param>
        /// <param name="ifc">IIfcFeatureElement.</param>
        internal ElementModifier(Model model, IIfcFeatureElement ifc) : base(model, ifc)
        {
        }

        /// <summary>
        /// Создание по месту . Геометрическое представление создается в локальной системе координат элемента.
        /// </summary>
        /// <param name="model">Модель.</param>
        /// <param name="parent">Опорный элемент.</param>
        /// <param name="location">Местоположение.</param>
        internal ElementModifier(Model model, MaterialElement parent, Internal.Location location) : base(model, location, parent)
        {
        }

        /// <summary>
        /// Null when the wrapped IFC object is not an IIfcFeatureElement.
        /// </summary>
        internal IIfcFeatureElement Native
        {
            get { return this._NativeIfcObject as IIfcFeatureElement; }
        }

        /// <summary>
        /// Unit tangent of the host wall's centre line at the point nearest the footprint centre.
        /// When the wall has no centre line, it returns the X axis.
        /// </summary>
        internal Vector3d WidthDir
        {
            get
            {
                if (this.ModifiedBuildingElement is AxisWall)
                {
                    AxisWall wallEx = this.ModifiedBuildingElement as AxisWall;
                    Polyline3d axis = wallEx.CenterLine;
                    if (axis == null)
                    {
                        return Vector3d.XAxis;
                    }
                    Point3d ptOnFp = Footprint.Outer.GetCenterPoint();
                    Point3dOnCurve ptSt;
                    Vector3d dirSt = new Vector3d();

                    // Projects the footprint centre onto the centre line within the project
                    // precision, then takes the first derivative at the projected point; both
                    // steps must succeed.
                    if (axis.GetNormalPoint(ptOnFp, out ptSt, new Tolerance(this.Project.Precision)) &&
                        axis.GetFirstDeriv(ptSt.Point(), ref dirSt))
                    {
                        return dirSt.GetNormal();
                    }
                }
                else
                {
                    // Only AxisWall hosts are supported; any other host type throws
                    // InvalidOperationException.
                    throw new InvalidOperationException("Автоматическое определение ширины проемов встроеных не в экземпляры типа WallEx не реализовано. Дли избежани этой ошибки сопоставьте свойство Opening.Width.");
                }
                // Reached for a wall host when the projection or the derivative fails.
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Ширина проема.
        /// </summary>
        public double Width
        {
            get
            {
                Property widthP = this.Properties["Width"];
                // A stored width counts as missing when it can't be read or its magnitude is below
                // the project precision, so a stored 0 triggers the geometric fallback.
                if (!widthP.TryGetValue<double>(out double width) || Math.Abs(width) < this.Project.Precision)
                {
                    MaterialElement modified = this.ModifiedBuildingElement;
                    if (modified is AxisWall)
                    {
                        Polyline3d footprint = Footprint.Outer;
                        // Draws a line through the footprint centre along WidthDir and intersects
                        // it with the footprint outline. For a 0.9 × 0.3 rectangle aligned with
                        // the wall, the two hits lie 0.9 apart, so the width is 0.9.
                        Line3d ln = new Line3d(footprint.GetCenterPoint(), this.WidthDir);
                        if (footprint.IntersectWith(ln, out List<Point3d> ctPts))
                        {
                            // The most distant pair of intersection points is used, so extra hits
                            // inside the outline do not shorten the width.
                            Tuple<Point3d, Point3d> mdp = ctPts.GetMostDistantPair();
                            if (mdp != null)
                            {
                                width = mdp.Item1.DistanceTo(mdp.Item2);
                            }
                        }
                    }
                    else if (modified is Slab)
                    {
                        // Slab openings take the local X size directly.
                        width = this.LocalSize.X;
                    }
                    else
                    {
                        throw new InvalidOperationException("Автоматическое определение ширины проемов встроеных не в экземпляры типа WallEx или Slab не реализовано. Дли избежани этой ошибки сопоставьте свойство Opening.Width.");
                    }

                    // Conversion applies only to computed widths; a usable stored value is
                    // returned unchanged.
                    width = UnitConverter.ConvertValue(width, this.Model.Project.DefaultUnits.DefaultLengthUnit, widthP.Unit);
                }
                return width;
            }
        }

        /// <summary>
        /// Габаритная высота проема.
        /// </summary>
        public double Height
        {
            get
            {
                Property heightP = this.Properties["Height"];
                // Only a positive stored height is accepted; zero, negative or unreadable values
                // fall back to geometry.
                if (heightP.TryGetValue<double>(out double height) && height > 0)
                {
                    return height;
                }
                else
                {
                    // The fallback uses the bounding box's extent along Z, converted into the
                    // "Height" property's unit.
                    double xSize = this.BoundingBox.SizeByZ;
                    height = UnitConverter.ConvertValue(xSize, this.Model.Project.DefaultUnits.DefaultLengthUnit, heightP.Unit);
                }
                return height;
            }
        }
    }
}
