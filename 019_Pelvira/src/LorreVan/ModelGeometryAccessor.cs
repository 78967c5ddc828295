using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Common.Geometry;
using System.Windows.Media.Media3D;
using Xbim.ModelGeometry.Scene;
using Xbim.Presentation;
using Pelvira.Bim;
using LorreVan.Internal;

namespace LorreVan
{
	/// <summary>
	/// Wraps a model and lazily builds its 3D geometry context; every geometry query goes through
	/// Context, so the first query may trigger a full geometry build.
	/// </summary>
	public class ModelGeometryAccessor
	{
		private readonly Model _model;

		/// <summary>
		/// Callback для вызова отрисовки промежуточной BIM модели
		/// </summary>
		public McNetCallBack Callback
		{
			get
			{
				return _callback;
			}
			set
			{
				_callback = value;
			}
		}

		private McNetCallBack _callback = new McNetCallBack();

		public ModelGeometryAccessor(Model model)
		{
			_model = model;
		}

		public Model Model
		{
			get { return _model; }
		}

		/// <summary>
		/// Get all shapes instances of building model
		/// </summary>
		public IEnumerable<XbimShapeInstance> GetShapes()
		{
			// Reading Context may build geometry first, so this call can be slow the first time.
			return Context.ShapeInstances();
		}

		/// <summary>
		/// Get instance shape(s) of given object 
		/// </summary>
		/// <param name="obj">Object for which to get shape</param>
		/// <returns>Collection of shape instances of the element</returns>
		public IEnumerable<XbimShapeInstance> GetInstanceShapeData(MeasurableObject obj)
		{
			return Context.ShapeInstancesOf(obj.Native);
		}


		/// <summary>
		/// Get the mesh of a shape instance
		/// </summary>
		/// <param name="shapeInstance">Instance of shape</param>
		/// <param name="transform">Optional transformation</param>
		/// <returns>Mesh of the shape</returns>
		public MeshGeometry3D GetInstanceMesh(XbimShapeInstance shapeInstance, XbimMatrix3D? transform = null)
		{
			var shapeData = Context.ShapeGeometry(shapeInstance.ShapeGeometryLabel);
			var mesh = new MeshGeometry3D();
			// Only polyhedron formats are read; any other format leaves the mesh empty, and the
			// method then returns null.
			switch ((XbimGeometryType)shapeData.Format)
			{
				case XbimGeometryType.PolyhedronBinary:
					mesh.Read(((IXbimShapeGeometryData)shapeData).ShapeData, transform);
					break;
				case XbimGeometryType.Polyhedron:
					mesh.Read(shapeData.ShapeData, transform);
					break;
				default:
					break;
			}

			// Fewer than three indices cannot form a triangle, so callers get null rather than an
			// empty mesh.
			if (mesh.TriangleIndices.Count < 3) return null;
			return mesh;
		}


		/// <summary>
		/// Get the bounding box of a shape instance
		/// </summary>
		/// <param name="shapeData">Shape data to get box</param>
		/// <returns>3d multicad shape bounding box of the shape</returns>
		internal Pelvira.Geometry.BoundBlock GetInstanceBoundingBox(XbimShapeInstance shapeData)
		{
			// The stored box is in shape space; it is moved into model space with the instance
			// transformation after conversion.
			return shapeData.BoundingBox.ConvertToMc().TransformBy(shapeData.Transformation.ConvertToMc());
		}

		// Making contextual geometry

		/// <summary>
		/// Признак что модель должна быть перестроена заново
		/// </summary>
		bool _bNeedToRecreateContext = false;

		/// <summary>
		/// Asks for the geometry to be built again at the next request (after the model's objects
		/// changed, as an export that fills the model does).
		/// </summary>
		public void RecreateContextOnNextRequest()
		{
			_bNeedToRecreateContext = true;
		}

		/// <summary>
		/// Context to access geometry of the model
		/// </summary>
		internal Xbim3DModelContext Context
		{
			get
			{
				// Called on every access so a pending rebuild request is honoured before the
				// context is handed out.
				InitContext();
				return _context;
			}
		}

		/// <summary>
		/// Contextual geometry
		/// </summary>
		Xbim3DModelContext _context;

		/// <summary>
		/// Initialize contextual geometry if it is not initialized yet
		/// </summary>
		public void InitContext()
		{
			// Если необходимо перестроить контекст, то требуем повторного построения модели
			if (_bNeedToRecreateContext)
				_context = null;

			// Если контекст модели еще не определен, то создаем его
			if (null == _context)
			{
				// Создаем логгер
				Microsoft.Extensions.Logging.ILogger logger = new XBimLogger();
				// The same logger goes to the model and the context, so both report through one
				// sink.
				_model.XBimModel.Logger = logger;

				// Создаем контекст модели
				_context = new Xbim3DModelContext(_model.XBimModel, "model", null, logger);

				// Проверяем, построена ли уже для него геометрия
				bool bGeometryCreated = false;
				var store = _model.XBimModel.GeometryStore;
				if (null != store)
				{
					using (var reader = store.BeginRead())
					{
						// Any existing context id means the geometry store already holds geometry,
						// which avoids rebuilding it on every new context.
						bGeometryCreated = reader.ContextIds.Any();
					}
				}

				// Если требуется принудительная регенерация контекста (например, после создания новых групп элементов модели)
				if (_bNeedToRecreateContext || !bGeometryCreated)
				{
					// Строим геометрию контекста
					_context.CreateContext(ReportProgressDelegate, true);

					// Требование пересоздания контекста теперь выполнено
					_bNeedToRecreateContext = false;
				}
			}
		}

		/// <summary>
		/// Обратная связь, осуществляющая вызов callback метода с возможностью отрисовать временную BIM-модель
		/// </summary>
		public void ReportProgressDelegate(int percentProgress, object userState)
		{
			// Progress is forwarded only while the callback is active; the setter accepts null, so
			// null is tolerated here.
			if (_callback != null && _callback.IsActive)
			{
				// Listeners recognise progress by this fixed prefix; the percentage follows with
				// no separator, for example "...[progress]42".
				_callback.OnCallback("[CreateModelContext][progress]" + percentProgress.ToString());
			}
		}
	}
}
