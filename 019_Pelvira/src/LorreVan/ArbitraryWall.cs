using Xbim.Ifc4.Interfaces;

using Pelvira.Geometry;

namespace LorreVan
{
	public abstract class ArbitraryWall : LorreVan.Architecture.ArchitectureElement
	{
		/// <summary>
		/// Конструктор для существующих элементов
		/// </summary>
		/// <param name="model"></param>
		/// <param name="ifc"></param>
		internal ArbitraryWall(Model model, IIfcBuildingElement ifc) : base(model, ifc) { }

		/// <summary>
		/// Конструктор для нового элемента
		/// </summary>
		/// <param name="model"></param>
		/// <param name="location"></param>
		internal ArbitraryWall(Model model, LorreVan.Internal.Location location, MeasurableObject parent) : base(model, location, parent) { }
		internal ArbitraryWall(Model model, LorreVan.Internal.Location location, LorreVan.Internal.SpatialZoneObject parent, LorreVan.Architecture.WallType template) :
			base(model, location, parent, template)
		{ }

		/// <summary>
		/// Конструктор для нового элемента без установки информации об location и типе
		/// </summary>
		/// <param name="model"></param>
		internal ArbitraryWall(Model model) : base(model) { }

		internal IIfcBuildingElement Native
		{
			get { return _NativeIfcObject as IIfcBuildingElement; }
		}

		/// <summary>
		/// Высота стены
		/// </summary>
		public double Height
		{
			get
			{
				// A wall without geometry reports height 0 without looking at its properties.
				var bound = BoundingBox;
				if (null == bound)
					return 0.0;
				var prop = Properties["Height"];
				// If no Height property value exists, the geometric Z extent is used, converted
				// from the project's default length unit into the property's unit.
				return prop.GetValue<double>(() => LorreVan.Units.UnitConverter.ConvertValue(bound.SizeByZ, Model.Project.DefaultUnits.DefaultLengthUnit, prop.Unit));
			}
		}

		/// <summary>
		/// Вернуть тип стены
		/// </summary>
		protected IIfcWallType Template
		{
			get
			{
				return base.Template as IIfcWallType;
			}
		}

		/// <summary>
		/// полная информация о типе стены
		/// </summary>
		public LorreVan.Architecture.WallType DefiningType
		{
			get
			{
				var val = Template;
				if (null == val)
					return null;

				// A new wrapper is built on every read, so reference comparison of results does
				// not show the same type.
				return new LorreVan.Architecture.WallType(Model, val);
			}
			set
			{
				SetTemplate(value);
			}
		}
	}
}
