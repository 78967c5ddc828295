using Pelvira.Geometry;
using LorreVan.Tools;
using System.Linq;
using Xbim.Ifc2x3.GeometryResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.Kernel;

namespace LorreVan.Internal
{
    #region Coordinate Accessors

    /// <summary>
    /// Defines the interface to set or get different types of coordinates of an object.
    /// </summary>
    /// <remarks>
    /// Каждый объект хранит свое локальное положение, рассчитанное относительно родительского объекта. Если родителя нет,
    /// считаем матрицу локального преобразования единичной. Щтобы получить положение объекта в просранстве модели, т.е.
    /// мировое положение, следует скомбинировать матрицы локальных преобразований всех объектов, составляющих иерархию
    /// родительских объектов.
    /// </remarks>
    public abstract class CoordinateAccessor
    {
        #region Non-public Fields

        /// <summary>
        /// Object whose placement this accessor reads and writes.
        /// </summary>
        protected MeasurableObject _AccessingElement;

        #endregion

        #region Public Properties

        /// <summary>
        /// Позволяет узнать, занимает ли объект, к которому привязан координатор, место на площадке.
        /// </summary>
        public bool CanBeLocatedInSite { get; protected set; }

        /// <summary>
        /// Позволяет узнать, может ли объект, к которому привязан координатор, быть расположен в здании.
        /// </summary>
        public bool CanBeLocatedInBuilding { get; protected set; }

        /// <summary>
        /// Позволяет узнать, может ли объект, к которому привязан координатор, быть расположенным на этаже.
        /// </summary>
        public bool CanBeLocatedInStorey { get; protected set; }

        /// <summary>
        /// Позволяет узнать, может ли объект, к которому привязан координатор, быть расположен в пространстве.
        /// </summary>
        public bool CanBeLocatedInSpace { get; protected set; }

        #endregion

        #region Construction

        internal CoordinateAccessor(MeasurableObject accessingElement)
        {
            _AccessingElement = accessingElement;
            CanBeLocatedInSite = false;
            CanBeLocatedInBuilding = false;
            CanBeLocatedInStorey = false;
            CanBeLocatedInSpace = false;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Получает положение объекта относительно объекта типа 'Room' (Space).
        /// </summary>
        /// <param name="position">Искомое положение объекта.</param>
        public virtual bool TryGetSpacePosition(out Location position)
        {
            // Base accessors support no levels; each subclass overrides the levels it allows and
            // sets the matching flag.
            throw new System.NotSupportedException("Object cannot be embedded in a Space (Room).");
        }

        /// <summary>
        /// Получает положение объекта относительно объекта типа 'Building Storey'.
        /// </summary>
        /// <param name="position">Искомое положение объекта.</param>
        public virtual bool TryGetStoreyPosition(out Location position)
        {
            throw new System.NotSupportedException("Object cannot be embedded in a Storey.");
        }

        /// <summary>
        /// Получает положение объекта относительно объекта типа 'Building' (Подземный комплекс).
        /// </summary>
        /// <param name="position">Искомое положение объекта.</param>
        public virtual bool TryGetBuildingPosition(out Location position)
        {
            throw new System.NotSupportedException("Object cannot be embedded in a Building.");
        }

        /// <summary>
        /// Получает положение объекта относительно объекта типа 'Site' (Строительная площадка).
        /// </summary>
        /// <param name="position">Искомое положение объекта.</param>
        public virtual bool TryGetSitePosition(out Location position)
        {
            throw new System.NotSupportedException("Object cannot be embedded in a Site.");
        }

        /// <summary>
        /// Возвращает локальное положение объекта относительно родительского.
        /// </summary>        
        public Location GetLocalPosition()
        {
            return _AccessingElement.LocalMatrix;
        }

        /// <summary>
        /// Возвращает мировое положение объекта. Мировое положение получается путем комбинации цепочки локальных трансфомаций 
        /// объектов, составляющих путь иерархии к объекту.
        /// </summary>        
        public Location GetWorldPosition()
        {
            return _AccessingElement.WorldMatrix;
        }
        #endregion

        #region Non-public Methods

        /// <summary>
        /// Получает положение объекта относительно первого родительского объекта типа T.
        /// </summary>
        /// <param name="position">Искомое положение объекта.</param>
        protected bool TryGetPositionRelativeTo<T>(out Location position) where T : MeasurableObject
        {
            // Converts the identity location from the object's local system into the first
            // ancestor of type T; it always reports success.
            position = CoordinateConverter.FromLcsToFirstParentOfTypeCs<T>(_AccessingElement, new Location());
            return true;
        }

        internal void SetRelativePlacement(Location location)
        {
            // Keeps the current parent placement, so only the relative offset changes.
            IIfcObjectPlacement placementRelTo = null;
            if (_AccessingElement.Native.ObjectPlacement != null)
                if (_AccessingElement.Native.ObjectPlacement is IIfcLocalPlacement)
                {
                    placementRelTo = (_AccessingElement.Native.ObjectPlacement as IIfcLocalPlacement).PlacementRelTo;
                }

            SetRelativePlacementCore(location, placementRelTo);
        }

        internal void SetRelativePlacement(Location location, Project parent)
        {
            // Projects have no placement to be relative to, so the placement is absolute; only
            // spatial elements are aggregated under the project.
            SetRelativePlacementCore(location, null);
            if (_AccessingElement.Native is IIfcSpatialStructureElement)
            {
                _AccessingElement.Model.RelationHelper.AddDecomposingObjectToFirstAggregation(parent, _AccessingElement.Native);
            }
        }

        internal void SetRelativePlacement(Location location, MeasurableObject parent)
        {
            // A null parent gives an absolute placement and no containment link.
            IIfcObjectPlacement placementRelTo = parent?.Native.ObjectPlacement;
            SetRelativePlacementCore(location, placementRelTo);

            if (parent == null)
                return;

            // Ordinary elements are contained in a spatial element, spatial elements are
            // aggregated under the parent, and feature elements get only the placement.
            if (!(_AccessingElement.Native is IIfcSpatialStructureElement || _AccessingElement.Native is IIfcFeatureElement))
            {
                InsertInParentContainer(parent, _AccessingElement.Native);
            }
            else if (_AccessingElement.Native is IIfcSpatialStructureElement)
            {
                _AccessingElement.Model.RelationHelper.AddDecomposingObjectToFirstAggregation(parent, _AccessingElement.Native);
            }
        }

        void SetRelativePlacementCore(Location relativePlacement, IIfcObjectPlacement placementRelTo)
        {
            var objPlacement = _AccessingElement.Native.ObjectPlacement;
            // With no placement, no parent and no location there is nothing to store, so no empty
            // placement is created.
            if (objPlacement == null && placementRelTo == null && relativePlacement == null)
                return;
            if (relativePlacement == null)
                relativePlacement = new Location();

            if (objPlacement == null || objPlacement is IIfcLocalPlacement)
            {
                var localPlacement = (IIfcLocalPlacement)objPlacement;
                var model = _AccessingElement.Model;
                double precision = model.XBimModel.ModelFactors.Precision;
                var tolerance = new Tolerance(precision);

                var parentPlacement = GeometryConverter.ConvertToMc(localPlacement);
                // Locations equal within the model precision are left as they are.
                if (!relativePlacement.IsEqualTo(parentPlacement, precision))
                {
                    // A placement shared by several objects gets a new one, so moving this object
                    // does not move the others.
                    if (localPlacement == null || localPlacement.PlacesObject.Count() > 1)
                    {
                        localPlacement = IfcCreator.LocalPlacement(model, placementRelTo, relativePlacement);
                        _AccessingElement.Native.ObjectPlacement = localPlacement;
                    }
                    else if (localPlacement.RelativePlacement is IIfcAxis2Placement3D)
                        localPlacement.RelativePlacement = IfcCreator.Axis2Placement3D(model, relativePlacement);
                    else
                        localPlacement.RelativePlacement = IfcCreator.Axis2Placement2D(model, relativePlacement);
                }

                // Relinks to the new parent even when the offset itself did not change.
                if (localPlacement.PlacementRelTo != placementRelTo)
                    localPlacement.PlacementRelTo = placementRelTo;
            }
            else
                throw new System.NotImplementedException("Positioning relative to coordinate grid is not implemented.");
        }

        private static void InsertInParentContainer(MeasurableObject parent, IIfcProduct child)
        {
            if (parent == null)
                return;
            // Roofs take children through aggregation instead of spatial containment.
            if (parent is LorreVan.Architecture.Roof)
            {
                parent.Model.RelationHelper.AddDecomposingObjectToFirstAggregation(parent, child);
                return;
            }
            var parentLocation = parent.Native as IIfcSpatialStructureElement;
            if (parentLocation == null)
            {
                // A non-spatial parent passes the child to its nearest spatial ancestor.
                var structuralElement = parent.Parents<BaseObject>()
                    .FirstOrDefault(o => o.Native is IIfcSpatialStructureElement);
                if (structuralElement != null)
                    parentLocation = (IIfcSpatialStructureElement)structuralElement.Native;
            }

            // Called even when no spatial ancestor was found, in which case parentLocation is
            // null.
            parent.Model.RelationHelper.AddElement(parentLocation, child);
        }
        #endregion
    }
    #endregion

}
