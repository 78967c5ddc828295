using Pelvira;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.RepresentationResource;
using LorreVan.Internal;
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

namespace LorreVan.Architecture
{
    /// <summary>
    /// Класс проема.
    /// </summary>
    public class Opening : ElementModifier
    {
        internal Opening(Model model, IIfcOpeningElement ifc) : base(model, ifc)
        {
        }

        /// <summary>
        /// Создание проема.
        /// </summary>
        /// <param name="model">Модель.</param>
        /// <param name="parent">Стена, в которую вписан проем.</param>
        /// <param name="width">Ширина проема.</param>
        /// <param name="height">Габаритная высота проема.</param>
        /// <param name="wallAxisLocation">Отступ центра проема от оси профиля вдоль координатной оси стены.</param>
        /// <param name="elevationFromWallBase">Отступ проема от основания стены по координатной полуоси Z.</param>
        /// <param name="isAntiparallelToWallAxis">Признак, что направление координатной оси проема
        /// антипараллельно направлению координатной оси Y стены.</param>
        public Opening(Model model, AxisWall parent,
            double width, double height,
            double wallAxisLocation, double elevationFromWallBase = 0.0, bool isAntiparallelToWallAxis = false) :
                this(model, parent, width, height, parent.Thickness,
                    CreateLocation(parent, width, wallAxisLocation, isAntiparallelToWallAxis, elevationFromWallBase))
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
        /// Создание проема.
        /// </summary>
        /// <param name="parent">Стена, в которую вписан проем.</param>
        /// <param name="width">Ширина проема.</param>
        /// <param name="height">Габаритная высота проема.</param>
        /// <param name="depth">Глубина заложения проема.</param>
        /// <param name="storeyCsLocation">База в системе координат этажа.</param>
        /// <param name="storeyCsWidthDirection">Направление ширины в системе координат этажа.</param>
        public Opening(AxisWall parent, double width, double height,
            double depth, Point3d storeyCsLocation, Vector3d storeyCsWidthDirection)
            : this(parent == null ? null : parent.Model, parent, width, height, depth,
                  CoordinateConverter.FromSpatialParentCsToLcs(parent, new Internal.Location(storeyCsLocation, storeyCsWidthDirection)))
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
        /// Create Opening
        /// </summary>
        /// <param name="model">Model.</param>
        /// <param name="parent">Slab</param>
        /// <param name="size1">Размер вдоль оси X.</param>
        /// <param name="size2">Размер вдоль оси Y.</param>
        /// <param name="xLocation">Положение вдоль оси X.</param>
        /// <param name="yLocation">Положение вдоль оси Y.</param>
        /// <param name="size1Axis">Ось направления size1.</param>
        public Opening(Model model, Slab parent,
            double size1, double size2,
            double xLocation, double yLocation, Vector3d size1Axis)
            : this(model, parent, size1, size2, parent.Thickness,
                  new Location(new Point3d(xLocation, yLocation, parent.Thickness / 2.0), size1Axis,
                  size1Axis.CrossProduct(new Vector3d(0.0, 0.0, -1.0))))
        {
            try
            {
            }
            finally
            {
                this.FinishObjectChange();
            }
        }

        private Opening(Model model, MaterialElement parent, double size1, double size2, double depth, Location location) :
            base(model, parent, location)
        {
            // The body is set before the void relation; both run inside the change opened by the
            // base constructor.
            this.SetRepresentation(depth, size1, size2);
            this.SetModifiedElement(parent);
        }

        internal IIfcOpeningElement Native
        {
            get { return this._NativeIfcObject as IIfcOpeningElement; }
        }

        /// <summary>
        /// Фабричный метод. Создает экземпляр IIfcOpeningElement.
        /// </summary>
        /// <param name="factory"></param>
        /// <returns>Экземпляр IIfcOpeningElement.</returns>
        protected override IPersistEntity CreateIfcEntity(Xbim.Ifc4.Interfaces.Create factory)
        {
            return factory.OpeningElement(ifc =>
            {
            });
        }

        /// <summary>
        /// Элемент, в котором создан проем.
        /// </summary>
        public override MaterialElement ModifiedBuildingElement
        {
            get
            {
                IIfcRelVoidsElement rel = this.Model.RelationHelper.VoidsElement(this);
                // Null is returned when the opening voids no element.
                return rel == null ? null : this.Model.Objects<MaterialElement>(rel.RelatingBuildingElement);
            }
        }

        /// <summary>
        /// Установленные в проеме элементы.
        /// </summary>
        public IEnumerable<MaterialElement> Fillings
        {
            get
            {
                var retVal = new List<MaterialElement>();
                foreach (var rel in this.Model.RelationHelper.HasFillings(this))
                {
                    // Relations whose element is not a MaterialElement of this model are skipped.
                    MaterialElement item = this.Model.Objects<MaterialElement>(rel.RelatedBuildingElement);
                    if (item != null)
                    {
                        retVal.Add(item);
                    }
                }
                return retVal;
            }
        }

        private static Internal.Location CreateLocation(AxisWall parent,
            double width, double wallAxisLocation, bool isAntiparallelToWallAxis, double elevationFromWallBase)
        {
            Point3d c1;
            Point3d c2;
            // Only arc and straight walls are supported; any other wall type throws
            // NotImplementedException.
            if (parent is ArcWall)
            {
                // For an arc wall the chord starts at wallAxisLocation along the arc and spans the
                // width; the antiparallel flag turns the sweep clockwise.
                var ch = (parent as ArcWall).CircArcCenterLine.GetChord(
                    wallAxisLocation, width,
                    isAntiparallelToWallAxis ? CircleDirection.ClockWise : CircleDirection.CounterClockWise);
                c1 = ch.StartPoint;
                c2 = ch.EndPoint;
            }
            else if (parent is LineWall)
            {
                LineSeg3d sg = (parent as LineWall).LineSegCenterLine;
                Point3d c0 = sg.StartPoint;
                Vector3d dir = c0.GetVectorTo(sg.EndPoint);
                Vector3d ort = dir.GetNormal();
                // For a straight wall c1 lies wallAxisLocation along the centre line from its
                // start point, and c2 is width further on, backwards when antiparallel.
                c1 = sg.StartPoint.Add(ort * wallAxisLocation);
                if (isAntiparallelToWallAxis)
                {
                    ort = ort.Negate();
                }
                c2 = c1.Add(ort * width);
            }
            else
            {
                throw new NotImplementedException();
            }
            // The X axis runs from c1 to c2, Z is world up and Y is Z × X, so the opening faces
            // across the wall.
            Vector3d xDirWorld = c1.GetVectorTo(c2).GetNormal();
            var zDirWorld = new Vector3d(0, 0, 1);
            Vector3d yDirWorld = zDirWorld.CrossProduct(xDirWorld).GetNormal();

            // The elevation is added after the axes are fixed, so it only lifts the origin.
            c1 = c1.Add(zDirWorld * elevationFromWallBase);

            c1 = CoordinateConverter.FromSpatialParentCsToLcs(parent, c1);
            // Directions are converted without translation, as the false argument suggests, while
            // the point is converted as a point.
            xDirWorld = CoordinateConverter.FromSpatialParentCsToLcs(parent, xDirWorld, false);
            yDirWorld = CoordinateConverter.FromSpatialParentCsToLcs(parent, yDirWorld, false);

            // The Z axis is rebuilt as X × Y after the conversion, keeping the frame right-handed.
            return new Internal.Location(c1, xDirWorld, xDirWorld.CrossProduct(yDirWorld));
        }

        /// <summary>
        /// Сырое значение глубины. Использовать свойство Depth.
        /// </summary>
        public double RawDepth
        {
            // The sign of the local Y size is dropped because the body is extruded towards
            // negative Y.
            get { return Math.Abs(this.LocalSize.Y); }
        }

        /// <summary>
        /// Глубина проема. Для проемов в стенах возвращается толщина стены.
        /// </summary>
        public double Depth
        {
            get
            {
                if (this.ModifiedBuildingElement is AxisWall)
                {
                    return (this.ModifiedBuildingElement as AxisWall).Thickness;
                }
                else
                {
                    // Openings in anything but an AxisWall, slabs included, throw here; RawDepth
                    // gives their extent instead.
                    throw new NotImplementedException();
                }
            }

        }

        /// <summary>
        /// Устанавливает представление проема.
        /// </summary>
        /// <param name="depth">Глубина заложения проема.</param>
        /// <param name="size1">Размер вдоль оси X проема.</param>
        /// <param name="size2">Размер вдоль оси Y проема.</param>
        public void SetRepresentation(double depth, double size1, double size2)
        {
            try
            {
                this.StartObjectChange("SetBody");
                // The profile is placed at Y = -depth/2 and extruded by depth, so the body spans
                // the thickness and runs from 0 up to size2 in Z.
                var loc = new Internal.Location(new Point3d(0, -depth / 2.0, size2 / 2.0), Vector3d.XAxis, Vector3d.YAxis);
                var contour = new Contour(new Polyline3d(
                    new List<Point3d>() { new Point3d(-size1 * 0.5, -depth / 2.0,  0),  
                                new Point3d( size1 * 0.5, -depth / 2.0,  0),  
                                new Point3d( size1 * 0.5, -depth / 2.0,  size2),
                                new Point3d(-size1 * 0.5, -depth / 2.0,  size2),
                                new Point3d(-size1 * 0.5, -depth / 2.0,  0) }), null);
                this.SetExtrudedBodyRepresentation(depth, contour, loc);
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
        /// Устанавливает стену, в которой находится проем.
        /// </summary>
        /// <param name="modifiedElement">Стена, в которой находится проем.</param>
        public void SetModifiedElement(MaterialElement modifiedElement)
        {
            try
            {
                this.StartObjectChange("SetModifiedElement");
                this.Model.RelationHelper.VoidElement(modifiedElement, this);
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
        /// Удаление проема из модели.
        /// </summary>
        protected override void DeleteCore()
        {
            var rels = new List<IIfcRelationship>();
            // Filling relations and the void relation are gathered first and deleted before the
            // element itself.
            rels.AddRange(this.Native.HasFillings);
            rels.Add(this.Native.VoidsElements);
            foreach (var item in rels)
            {
                this.Model.RelationHelper.Delete(item);
            }
            base.DeleteCore();
        }
    }
}
