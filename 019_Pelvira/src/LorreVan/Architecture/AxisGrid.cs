using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Geometry;
using LorreVan.Internal;
using Xbim.Common;
using Xbim.Ifc2x3.Kernel;
using Xbim.Ifc4.Interfaces;

// ReSharper disable once CheckNamespace
namespace LorreVan.Architecture
{
    using Xbim.Ifc4.GeometricConstraintResource;
    using Xbim.Ifc4.GeometryResource;
    using Xbim.Ifc4.ProductExtension;
    using Xbim.Ifc4.RepresentationResource;
    using Xbim.Ifc4.SharedBldgElements;

    /// <summary>
    /// Сетка осей.
    /// </summary>
    public class AxisGrid : MeasurableObject
    {
        /// <inheritdoc />
        // ReSharper disable once SuggestBaseTypeForParameter
        internal AxisGrid(Model model, IIfcGrid ifc) : base(model, ifc)
        {
        }

        /// <summary>
        /// Создание сетки осей.
        /// </summary>
        /// <param name="parentZone">Родительская пространственная структура, в которой размещается сетка осей.</param>
        /// <param name="location">Расположение контейнера осевых линий в пространстве</param>
        /// <param name="lcsUAxes">Оси по LCS U.</param>
        /// <param name="lcsVAxes">Оси по LCS V.</param>
        /// <param name="lcsWAxes">Оси по LCS W.</param>
        public AxisGrid(
            SpatialZoneObject parentZone,
            Location location,
            IEnumerable<GridAxis> lcsUAxes,
            IEnumerable<GridAxis> lcsVAxes,
            IEnumerable<GridAxis> lcsWAxes = null
            )
            : base(parentZone?.Model, location, parentZone)
        {
            // U and V must each hold at least one axis. W is optional, but if it is given it must
            // not be empty.
            try
            {
                if (lcsUAxes == null)
                    throw new ArgumentNullException("uAxes");
                if (lcsVAxes == null)
                    throw new ArgumentNullException("vAxes");
                if (!lcsUAxes.Any())
                    throw new ArgumentException("uAxes must contain at least one item.");
                if (!lcsVAxes.Any())
                    throw new ArgumentException("vAxes must contain at least one item.");
                if (lcsWAxes != null)
                {
                    if (!lcsWAxes.Any())
                        throw new ArgumentException("wAxes must contain at least one item.");
                }

                SetAxes(lcsUAxes, lcsVAxes, lcsWAxes);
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

        /// <summary>
        /// Собственно объект IFC.
        /// </summary>
        internal IIfcGrid Native => _NativeIfcObject as IIfcGrid;
        

        /// <summary>
        /// Расчет привязки элемента в пространстве.
        /// </summary>
        public override CoordinateAccessor Coordinates => new ElementCoordinateAccessor(this);


        /// <inheritdoc />
        protected override IPersistEntity CreateIfcEntity(Create factory) =>
            factory.Grid(_ => { });
        
        /// <summary>
        /// Заносит список осей в коллекцию осей IFC.
        /// </summary>
        /// <param name="ifcAxesToBePopulated">Заполняемая коллекция осей IFC.</param>
        /// <param name="axes">Оси.</param>
        /// <param name="usedCurves">Список кривых, которые будут положены как IfcRepresentation на ось.</param>
        private void PopulateAxes(IItemSet<IIfcGridAxis> ifcAxesToBePopulated, IEnumerable<GridAxis> axes, List<Curve3d> usedCurves)
        {
            if (axes == null)
            {
                ifcAxesToBePopulated.Clear();
                return;
            }

            bool wasChanged = false;

            // Materialised once, so that a lazy sequence is not enumerated several times.
            var curveArray = axes as GridAxis[] ?? axes.ToArray();

            var ifcAxes = GetAxesCore(ifcAxesToBePopulated);
            // A different count always forces the axes to be rebuilt, and the element-wise
            // comparison is skipped.
            if (ifcAxes.Count != curveArray.Length)
                wasChanged = true;
            
            if (!wasChanged)
            {
                // Order-insensitive match: each stored axis must equal some new axis by curve,
                // sense and name. Duplicates among the new axes are not counted separately.
                foreach (var ifcAxis in ifcAxes)
                {
                    var polyLine = new Polyline3d(ifcAxis.Curve);
                    bool isCurveInList = false;

                    foreach (var axis in curveArray)
                    {
                        if (new Polyline3d(axis.Curve).IsEqualTo(polyLine) &&
                            axis.IsSameSense == ifcAxis.IsSameSense &&
                            axis.Name == ifcAxis.Name)
                        {
                            isCurveInList = true;
                        }
                    }

                    if (!isCurveInList)
                    {
                        wasChanged = true;
                        break;
                    }
                }
            }

            // The native axes are recreated only on change, so unchanged axes keep their existing
            // entities.
            if (wasChanged)
            {
                ifcAxesToBePopulated.Clear();
                foreach (var axis in curveArray)
                {
                    var ifcAxis = IfcCreator.GridAxis(Model, axis);
                    ifcAxesToBePopulated.Add(ifcAxis);
                }
            }

            // Curves are collected even when nothing was rebuilt, because the footprint is always
            // rebuilt from the full set.
            foreach (var axis in curveArray)
            {
                usedCurves.Add(axis.Curve);
            }
        }

        /// <summary>
        /// Задает оси.
        /// </summary>
        /// <param name="lcsUAxes">Оси по LCS U.</param>
        /// <param name="lcsVAxes">Оси по LCS V.</param>
        /// <param name="lcsWAxes">Оси по LCS W.</param>
        public void SetAxes(IEnumerable<GridAxis> lcsUAxes, IEnumerable<GridAxis> lcsVAxes,
            IEnumerable<GridAxis> lcsWAxes = null)
        {
            // U, V and W are replaced together in one change. On failure the change is cancelled
            // and the exception rethrown.
            try
            {
                StartObjectChange("SetAxes");
                var curvesUsed = new List<Curve3d>();
                PopulateAxes(Native.UAxes, lcsUAxes, curvesUsed);
                PopulateAxes(Native.VAxes, lcsVAxes, curvesUsed);
                // A null W leaves existing W axes in place, while their curves are left out of the
                // footprint.
                if (lcsWAxes != null)
                    PopulateAxes(Native.WAxes, lcsWAxes, curvesUsed);

                SetFootprintCurveSetRepresentation(curvesUsed);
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

        /// <summary>
        /// Возвращает все оси, проходящие по UAxis текущей СК.
        /// </summary>
        /// <returns></returns>
        public List<GridAxis> GetUAxes()
        {
            return GetAxesCore(Native.UAxes);
        }

        /// <summary>
        /// Возвращает все оси, проходящие по VAxis текущей СК.
        /// </summary>
        /// <returns></returns>
        public List<GridAxis> GetVAxes()
        {
            return GetAxesCore(Native.VAxes);
        }

        /// <summary>
        /// Возвращает все оси, проходящие по WAxis текущей СК.
        /// </summary>
        /// <returns></returns>
        public List<GridAxis> GetWAxes()
        {
            return GetAxesCore(Native.WAxes);
        }

        private List<GridAxis> GetAxesCore(IItemSet<IIfcGridAxis> ifcAxes)
        {
            var res = new List<GridAxis>();

            if (ifcAxes != null)
            {
                foreach (var axis1 in ifcAxes)
                {
                    var axis2 = new GridAxis(axis1);
                    // Stored curves are local, so they are returned in the parent zone's
                    // coordinates. The comparison in PopulateAxes therefore compares parent-space
                    // curves.
                    axis2.Curve = CoordinateConverter.FromLcsToSpatialParentCs(this, axis2.Curve);

                    // Axes whose curve could not be converted are dropped silently.
                    if (axis2.IsValid)
                        res.Add(axis2);
                }
            }

            return res;
        }
    }
    /// <inheritdoc />
    /// <summary>
    /// Ось.
    /// </summary>
    public class GridAxis
    {    
        /// <inheritdoc />
        internal GridAxis(IIfcGridAxis gridAxis)
        {
            // A null native axis yields an invalid axis with no curve.
            if (gridAxis != null)
            {
                Curve = GeometryConverter.ConvertToMc(gridAxis.AxisCurve);
                Name = gridAxis.AxisTag.HasValue ? (string)gridAxis.AxisTag.Value : null;
                IsSameSense = gridAxis.SameSense;
            }
        }

        internal GridAxis(Curve3d curve, string name = null, bool isSameSense = true)
        {
            if (curve == null)
                throw new ArgumentNullException(nameof(curve));
            Curve = curve;
            Name = name;
            IsSameSense = isSameSense;
        }
        
        /// <summary>
        /// Создание дугообразной оси.
        /// </summary>
        /// <param name="curve">Дуга.</param>
        /// <param name="name">Имя оси.</param>
        /// <param name="isSameSense">Направление.</param>
        public GridAxis(CircArc3d curve, string name = null, bool isSameSense = true) : 
            this((Curve3d)curve, name, isSameSense) {}

        /// <summary>
        /// Создание прямолинейной оси.
        /// </summary>
        /// <param name="curve">Наклонная прямая.</param>
        /// <param name="name">Имя оси.</param>
        /// <param name="isSameSense">Направление.</param>
        public GridAxis(LineSeg3d curve, string name = null, bool isSameSense = true) : 
            this((Curve3d)curve, name, isSameSense) {}

        /// <summary>
        /// Крива оси.
        /// </summary>
        public Curve3d Curve { get; internal set; }

        /// <summary>
        /// Имя оси.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Направление обхода кривой относительно разметки.
        /// </summary>
        public bool IsSameSense { get; set; }

        internal bool IsValid => Curve != null;
    }
}
