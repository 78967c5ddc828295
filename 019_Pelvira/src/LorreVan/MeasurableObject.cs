using Pelvira.Geometry;
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using Xbim.Common.Geometry;
using Xbim.Ifc4.Interfaces;
using LorreVan.Internal;
using LorreVan.Tools;
using LorreVan.Units;

namespace LorreVan
{
  /// <summary>
  /// Base for building objects that have a placement and geometry; size, area, footprint and shape
  /// are all derived from the IFC product representation.
  /// </summary>
  public abstract class MeasurableObject : BaseObject
  {
    private Contour _footprint;

    /// <summary>
    /// Менеджер координат объекта.
    /// </summary>
    public abstract CoordinateAccessor Coordinates { get; }

    /// <summary>
    /// Builds the object's shape from the parameters its constructor gathered; false when they are
    /// not of the kind the object draws from.
    /// </summary>
    protected virtual bool CreateRepresentation(object representationParameters) => false;

    #region Конструкторы и методы создания объекта.
    /// <summary>
    /// Конструктор создаёт объект обёртки строительного объекта и объект экземпляра сопряжённого объекта хранилища.
    /// </summary>
    /// <param name="model">Репозиторий с информацией о типах строительных объектов.</param>
    /// <param name="ifc">Экземпляр сопряжённого объекта хранилища.</param>
    protected MeasurableObject(Model model, IIfcProduct ifc) : base(model, ifc) { }

    /// <summary>
    /// Конструктор создаёт новый экземпляр обёртываемого объекта и его обёртку.
    /// </summary>
    /// <param name="model">Репозиторий с информацией о типах строительных объектов.</param>
    /// <param name="location">Локальная система координат, задающая положение нового объекта.</param>
    /// <param name="parent">Объект владелец создаваемого объекта.</param>
    protected MeasurableObject(Model model, Location location, BaseObject parent) : base(model)
    {
      // If placement fails, the change opened by the base constructor is cancelled and the
      // exception rethrown, so no half-placed object is left in the model.
      try
      {
        // A null parent places the object in absolute coordinates; a MeasurableObject or Project
        // parent places it relative to that parent; any other parent kind is rejected.
        if (parent == null)
          Coordinates.SetRelativePlacement(location);
        else if (parent is MeasurableObject)             //Локальная система координат части в хранилище задаётся относительно мастера.
          Coordinates.SetRelativePlacement(location, parent as MeasurableObject);
        else if (parent is Project)
          Coordinates.SetRelativePlacement(location, parent as Project);
        else 
          throw new ArgumentOutOfRangeException(nameof(parent), "Пространственный родитель объекта должен быть либо IIfcProduct, либо IfcProject, либо null.");
      }
      catch (Exception)
      {
        CancelObjectChange();
        throw;
      }
    }

    internal MeasurableObject(Model model) :base(model)
    {
      
    }
    #endregion

    #region Свойства

    /// <summary>
    /// Нативный для ifc-хранилища объект.
    /// </summary>
    public IIfcProduct Native => _NativeIfcObject as IIfcProduct;

    /// <summary>
    /// Площадь в метрах квадратных из свойств объекта, 
    /// если это свойство не определнно свойствах, то она вычисляется по горизантальному сечению  
    /// на отметке нижней грани ограничивающего бокса.
    /// </summary>
    public Double Area
    {
      get
      {
        // A positive stored "Area" property wins; zero or a negative value falls through to the
        // geometric calculation.
        var prop = Properties["Area"];
        Double val; 
        if (prop.TryGetValue(out val) && val > 0.0)
          return val;
        // With no footprint, val keeps whatever TryGetValue left in it, so the result can be zero
        // or a non-positive stored value.
        var cont = Footprint;
        if (cont != null)
        {
          // The footprint area is in model length units squared (power 2), so it is converted into
          // the unit of the "Area" property.
          UnitOfMeasure source = new UnitOfMeasure(Model, Model.Project.DefaultUnits.DefaultLengthUnit.UnitName, 2);
          val = UnitConverter.ConvertValue(cont.Area, source, prop.Unit);
        }
        return val;
      }
    }

    /// <summary>
    /// Габаритные размеры объекта расчитанные по его ограничивающему боксу в локальной системе координат этого объекта.
    /// В случае, если у объекта отсутствует представление возвращается начало координат.
    /// </summary>
    internal Point3d LocalSize
    {
      get
      {
        // Size is the extent of the local bounding box, e.g. a box from (1,2,0) to (4,6,3) gives
        // (3,4,3); with no shape the origin (0,0,0) is returned.
        var bbox = BoundingBox;
        if (bbox != null)
          return new Point3d(bbox.SizeByX, bbox.SizeByY, bbox.SizeByZ);
        return Point3d.Origin;
      }
    }

    public virtual BoundBlock BoundingBox
    {
      get
      {
        BoundBlock bb = null;
        // Bounding boxes of all shape instances are merged in world coordinates and only then
        // converted to the object's local system; with no shapes the result is null.
        foreach (var shape in Model.GeometryAccessor.GetInstanceShapeData(this))
        {
          var shapeBb = Model.GeometryAccessor.GetInstanceBoundingBox(shape);
          bb = bb.MyMergeWith(shapeBb);
        }
        if (bb != null)
          return CoordinateConverter.FromWcsToLcs(this, bb);
        return null;
      }
    }

    /// <summary>
    /// Проекция геометрии объекта на плоскость XoY локальной системы координат строительного объекта 
    /// или null, если у объекта отсутствует представление формы.
    /// </summary>
    public virtual Contour Footprint
    {
      get
      {
        // The footprint is computed and cached until the representation changes; a null result is not cached, so it is
        // recomputed on each read until a shape appears.
        if (_footprint == null)
        {
          _footprint = Representation.GetFootprint(this);
          if (_footprint == null)
            return null;
          // The projection is expressed in the spatial parent's coordinate system, then flattened
          // to 2D.
          _footprint = CoordinateConverter.FromLcsToSpatialParentCs(this, _footprint);
          _footprint = _footprint.Make2D();
        }
        return _footprint;
      }
      set
      {
        // Footprint is read-only; the setter always throws.
        throw new InvalidOperationException("Установка контуров невозможна в общем случае.");
      }
    }

    public bool HasBody => Native.Representation != null;

    /// <summary>
    /// Глобальная матрица трансформации объекта.
    /// </summary>
    internal Location WorldMatrix => CoordinateConverter.GlobalTransformationMatrix(this);

    /// <summary>
    /// Локальная матрица трансформации объекта.
    /// </summary>
    internal Location LocalMatrix => CoordinateConverter.GetLocalTransformationMatrix(this);

    #endregion

    #region Методы

    /// <summary>
    /// Метод задаёт транформацию объекта относительно его пространственного родителя,
    /// что приводит к помещению объекта в точку с заданными координатами.
    /// </summary>
    /// <param name="relativeLocation">Расположение объекта относительно родительского.</param>
    /// <param name="parent">Родительский объект объекта обертки.</param>
    /// <exception cref="ArgumentNullException">Исключение: некорректные аргументы.</exception>
    public void PlaceInParent(Location relativeLocation, MeasurableObject parent)
    {
      try
      {
        // Placement runs inside an object change so that a failure can be rolled back with
        // CancelObjectChange.
        StartObjectChange(nameof(PlaceInParent));
        Coordinates.SetRelativePlacement(relativeLocation, parent);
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
    #endregion

    #region Местопонижение
    #region IfcProduct.Representation
    /// <summary>
    /// Создание геометрии объекта в виде списка Multicad.Geometry.Mesh.
    /// </summary>
    /// <param name="meshes">Список Multicad.Geometry.Mesh.</param>
    /// <returns>Признак успешного создания тела обекта.</returns>
    public bool CreateMeshRepresentation(ICollection<Mesh> meshes)
    {
      // Null or empty mesh collections are rejected without opening a change.
      if (meshes == null)
        return false;
      if (!meshes.Any())
        return false;
      try
      {
        StartObjectChange("SetBody");
        SetMeshBodyRepresentation(meshes);
        return true;
      }
      catch (Exception)
      {
        // Any failure while building the body cancels the change and is reported as false instead
        // of being rethrown.
        CancelObjectChange();
        return false;
      }
      finally
      {
        FinishObjectChange();
      }
    }

    /// <summary>
    /// Creates the product definition shape on first use, so callers can always add representations
    /// to it.
    /// </summary>
    private IIfcProductRepresentation InitRepresentation()
    {
      if (Native.Representation == null)
        Native.Representation = IfcCreator.ProductDefinitionShape(Model);
      return Native.Representation;
    }

    /// <summary>
    /// Задать представление формы объекта из набора ломанных линий.
    /// </summary>
    /// <param name="meshes">Набор ломанных линий формирующих форму объекта.</param>
    protected void SetMeshBodyRepresentation(IEnumerable<Mesh> meshes)
    {
      // Old items are not compared (always treated as changed), so the mesh body is rebuilt on
      // every call.
      UpdateRepresentation(
        Representation.RepresentationType.Brep,
        Representation.RepresentationId.Body,
               oldRep => null,
               () => meshes.Select(mesh => IfcCreator.FacetedBrep(Model, mesh)),
               (IEnumerable<Mesh> oldItems) => true);
    }

    /// <summary>
    /// Задать представление формы объекта в виде набора экструдированной области и плоскости створаживания.
    /// </summary>
    /// <param name="height">Высота.</param>
    /// <param name="lcsContour">Контур заметания в локальной системе координат объекта.</param>
    /// <param name="lcsRepCs">Трансформация определяющая положение системы координат буфера для новой формы 
    /// в локальной системе координат объекта и галс правосторонний (x - вправо, y - вверх, z -на зрителя).</param>
    /// <param name="lcsExtrusionDirection">Вектор направления створаживания области контура в системе координат представления формы.</param>
    protected void SetExtrudedBodyRepresentation(double height, Contour lcsContour, Location lcsRepCs = null, Vector3d? lcsExtrusionDirection = null)
    {
      // The extrusion depth must be strictly positive; zero or a negative height throws.
      if (height <= 0.0)
        throw new ArgumentOutOfRangeException(nameof(height));

      Vector3d? repCsExtrusionDirection = lcsExtrusionDirection;
      Contour repCsContour = lcsContour;
      // With a representation coordinate system given, the direction and contour are moved into
      // that system: the direction by the inverse of its matrix, the contour by the transform
      // itself.
      if (lcsRepCs != null)
      {
        if (lcsExtrusionDirection.HasValue)
        {
          var v = lcsExtrusionDirection.Value;
            repCsExtrusionDirection = v.TransformBy(lcsRepCs.Lcs.Inverse());
        }

        if (lcsContour != null)
          repCsContour = lcsContour.TransformBy(lcsRepCs);
      }
      // The new extruded solid replaces the body only if the existing one is missing or differs in
      // depth, contour, direction or position.
      UpdateRepresentation(
          Representation.RepresentationType.SweptSolid,
          Representation.RepresentationId.Body,
                 () => Representation.GetExtrudedSolidBody1(this),
                 () => new IIfcExtrudedAreaSolid[] { IfcCreator.ExtrudedAreaSolid(Model, height, repCsContour, lcsRepCs, repCsExtrusionDirection) },
                 (body) => IsChangedExtrudedAreaSolid(Model, body, height, repCsContour, lcsRepCs, repCsExtrusionDirection)
          );
    }

    /// <summary>
    /// Проверка равенства свойств экструдированной плоскости ифс-представления геометрии объекта хранилища
    /// новым значениям свойств.
    /// </summary>
    /// <param name="m">Модель, в которой находится объект.</param>
    /// <param name="ifc">Экструдированный объект ifc представления геометрии объекта хранилища.</param>
    /// <param name="depth">Расстояние до плоскости створаживания.</param>
    /// <param name="sweptArea">Контур створаживания.</param>
    /// <param name="lcsPosition">положение системы координат контура в системе координат представления геометрии.</param>
    /// <param name="extrudedDirection">Направление створаживания контура в системе координат представления геометрии.</param>
    /// <returns>Признак наличия изменений.</returns>
    static private Boolean IsChangedExtrudedAreaSolid(Model m, ExtrudedArea ifc, double depth, Contour sweptArea, Location lcsPosition = null, Vector3d? extrudedDirection = null)
    {
      // A missing solid always counts as changed.
      if (ifc == null)
        return true;

      // No direction means the default Z axis, the same default the comparison expects on the
      // stored side.
      if (!extrudedDirection.HasValue)
        extrudedDirection = Vector3d.ZAxis;

      var precision = m.XBimModel.ModelFactors.Precision;
      Tolerance tolerance = new Tolerance(precision);
      // Depths closer than the model precision count as equal.
      if (Math.Abs(ifc.ExtrusionDepth - depth) >= precision)
          return true;

      if (!ifc.Contour.IsEqualTo(sweptArea))
        return true;

      if (!ifc.ExtrusionDirection.IsEqualTo(extrudedDirection.Value, tolerance))
        return true;

      // An identity position is normalised to null on both sides, so "no position" and an explicit
      // identity compare as equal.
      Location l = new Location(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
      if (l.IsEqualTo(lcsPosition, precision))
        lcsPosition = null;

      //нормирую ifc тоже (указывает на глобальные оси, что и есть отстуствие SetPosition в xBim)
      Location ifcLoc = ifc.Location;
      if (l.IsEqualTo(ifcLoc, precision))
        ifcLoc = null;

      // Changed when exactly one side has a non-identity position, or both have one and they
      // differ beyond the precision.
      if (lcsPosition == null ? ifcLoc != null : !lcsPosition.IsEqualTo(ifcLoc, precision))
        return true;

      return false;
    }

    /// <summary>
    /// Заполнить представление осевой линии объекта в виде 2D полилинии.
    /// </summary>
    /// <param name="lcsAxis">Локальная ось объекта.</param>
    protected void SetAxis2DRepresentation(Polyline3d lcsAxis)
    {
      UpdateRepresentation(
          Representation.RepresentationType.Curve2D, 
          Representation.RepresentationId.Axis,
          GetCurveSet, 
          () => new IIfcBoundedCurve[] { IfcCreator.BoundedCurve(Model, lcsAxis, plane: false) }, 
          (IEnumerable<Polyline3d> oldItems) => IsChangedCurveSet(lcsAxis, oldItems));
    }

    /// <summary>
    /// Метод задаёт представление плана объекта набором кривых.
    /// В частном случае плана - контурами.
    /// Устаревший метод, дублирует функциональность SetFootprintRepresentation(Contour lcsContour).
    /// </summary>
    /// <param name="lcsCurves">План формы в виде набора кривых в ЛСК.</param>
    protected void SetFootprintCurveSetRepresentation(IEnumerable<Curve3d> lcsCurves)
    {
      UpdateRepresentation(
          Representation.RepresentationType.GeometricCurveSet,
          Representation.RepresentationId.FootPrint,
          GetCurveSet,
          () => IfcCreator.CreateCurve2DRepresentationItems(Model, lcsCurves),
          (IEnumerable<Polyline3d> oldItems) => IsChangedCurveSet(lcsCurves, oldItems)
      );
    }

    /// <summary>
    /// Метод задаёт представление плана объекта в виде набора контуров.
    /// В частном случае плана - кривыми.
    /// </summary>
    /// <param name="lcsContour">План формы в виде контура в ЛСК.</param>
    protected void SetFootprintRepresentation(Contour lcsContour)
    {
      // Contours are flattened first so that Z values cannot cause false differences against the
      // stored 2D curves.
      var lcs2DCurves = lcsContour.Make2D().GetAllCurves(); //footprint - 2D и третьей координаты не имеет.
      UpdateRepresentation(
          Representation.RepresentationType.Curve2D, 
          Representation.RepresentationId.FootPrint,
          GetCurveSet, 
          () => IfcCreator.CreateCurve2DRepresentationItems(Model, lcs2DCurves),
          (IEnumerable<Polyline3d> oldItems) => IsChangedCurveSet(lcs2DCurves, oldItems)
      );
    }

    /// <summary>
    /// Returns null when any item is not a curve, which the change check treats as changed.
    /// </summary>
    private static IEnumerable<Polyline3d> GetCurveSet(IIfcRepresentation rep)
    {
      if (rep == null)
        return null;
      List<Polyline3d> newLcsPlines = new List<Polyline3d>();
      foreach (IIfcRepresentationItem item in rep.Items)
      {
        IIfcCurve ifcCrv = item as IIfcCurve;
        if (ifcCrv == null)
          return null;
        var lcsCrv = GeometryConverter.ConvertToMc(ifcCrv);
        newLcsPlines.Add(lcsCrv);
      }
      return newLcsPlines;
    }

    private static bool IsChangedCurveSet(Curve3d newLcsCurve, IEnumerable<Polyline3d> oldLcsPlines)
    {
      return IsChangedCurveSet(new[] { newLcsCurve }, oldLcsPlines);
    }

    private static bool IsChangedCurveSet(IEnumerable<Curve3d> newLcsCurves, IEnumerable<Polyline3d> oldLcsPlines)
    {
      // Null old data, or any old curve that failed to convert, forces a rebuild.
      if (oldLcsPlines == null)
        return true;
      foreach (var lcsCrv in oldLcsPlines)
      {
        if (lcsCrv == null)
          return true;
        // Old and new polylines are both optimised before comparison so that redundant vertices do
        // not report a difference.
        lcsCrv.Optimize();
      }

      // A different number of curves always counts as changed.
      if (oldLcsPlines.Count() != newLcsCurves.Count())
        return true;

      List<Polyline3d> newPolylines = new List<Polyline3d>();
      foreach (Curve3d c in newLcsCurves)
      {
        var p = new Polyline3d(c);
        p.Optimize();
        newPolylines.Add(p);
      }

      // Each old curve must match some new curve regardless of order; with equal counts,
      // duplicates in one set can still make differing sets look equal.
      foreach (Polyline3d pOld in oldLcsPlines)
      {
        bool match = false;
        foreach (var pNew in newPolylines)
        {
          if (pNew.IsEqualTo(pOld))
          {
            match = true;
            break;
          }
        }
        if (!match)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Задать представление формы объекта по представлениям шаблона типа.
    /// </summary>
    /// <param name="template">Тип, представления которого используются для формы объекта.</param>
    protected void SetTemplatedRepresentation(ProductType template)
    {
      // All existing mapped representations are removed first, so the type's maps replace them
      // instead of piling up.
      var productRep = Native.Representation;
      if (productRep != null)
        foreach (var rep in productRep.Representations.Where(r => r.RepresentationType == Representation.RepresentationType.MappedRepresentation).ToArray())
          productRep.Representations.Remove(rep);

      foreach (var model in template.Native.RepresentationMaps)
      {
        // Each map gets its own default transform operator, placing the type geometry at the
        // object's local origin.
        IIfcCartesianTransformationOperator3D mapTransform = IfcCreator.CartesianTransformationOperator3D(Model);
        var mapRepType = (Representation.RepresentationId)model.MappedRepresentation.RepresentationIdentifier;
        UpdateRepresentation<object, IIfcMappedItem>(
          repType: Representation.RepresentationType.MappedRepresentation,
          repId: mapRepType,
          getExistingRepItem: (oldRep) => null,
          createRepItems: () => new[] { IfcCreator.MappedItem(Model, mapTransform, model) },
          isChangedRepItem: oldItems => true
        );
      }
    }

    private void UpdateRepresentation<TRepItem, TIfcRepItem>(
        Representation.RepresentationType repType,
        Representation.RepresentationId repId,
        Func<IIfcRepresentation, TRepItem> getExistingRepItem,
        Func<IEnumerable<TIfcRepItem>> createRepItems,
        Func<TRepItem, Boolean> isChangedRepItem)
        where TIfcRepItem : IIfcRepresentationItem
    {
      UpdateRepresentation(repType, repId, () =>
          {
            // The existing representation is found by the pair of type and identifier; only the
            // first match is used.
            IIfcRepresentation existingRep = Native.Representation.Representations.FirstOrDefault(a =>
            (a.RepresentationType == repType) &&
            (a.RepresentationIdentifier == repId));
            return new Pair<TRepItem, IIfcRepresentation>(getExistingRepItem(existingRep), existingRep);
          }, createRepItems, isChangedRepItem);
    }

    private void UpdateRepresentation<TRepItem, TIfcRepItem>(
        Representation.RepresentationType repType,
        Representation.RepresentationId repId,
        Func<Pair<TRepItem, IIfcRepresentation>> getExistingRep,
        Func<IEnumerable<TIfcRepItem>> createRepItems,
        Func<TRepItem, Boolean> isChangedRepItem)
        where TIfcRepItem : IIfcRepresentationItem
    {
      // Ensures the product shape exists before the lookup callback reads Native.Representation.
      var rep = InitRepresentation();
      if (rep == null)
        return;

      var existingRepDef = getExistingRep();
      TRepItem existsRepItem = existingRepDef.Item1;
      IIfcRepresentation existingRep = existingRepDef.Item2;

      bool isRepItemChanged = false;
      if (existingRep == null || isChangedRepItem(existsRepItem))
      {
        isRepItemChanged = true;

        var ifcRep = IfcCreator.ShapeRepresentation(Model, repType, repId); //контекст для локальных систем координат создаётся определяется при сохранении модели.
        foreach (var newSweptSolidItem in createRepItems())
          ifcRep.Items.Add(newSweptSolidItem);

        // A replaced representation is put back at the same index, keeping the order of
        // representations.
        if (existingRep != null)
        {
          int index = rep.Representations.IndexOf(existingRep);
          rep.Representations.RemoveAt(index);
          rep.Representations.Insert(index, ifcRep);
        }
        else
          Native.Representation.Representations.Add(ifcRep);
      }

      if (isRepItemChanged)
      {
        _footprint = null;
        //Для обновления геометрии объекта требуется задать Native.Representation = null и присвоить значение, иначе коллекция не очищается и геометрия пересекается и искажается.
        Native.Representation = null;
        Native.Representation = rep;
      }

      // An empty product shape is detached so the object reports no body.
      if (rep.Representations.Count == 0)
        Native.Representation = null;
    }
    #endregion
    #endregion
  }
}
