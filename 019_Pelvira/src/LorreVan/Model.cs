#region Usings

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;

using System.IO;
using System.ComponentModel;

using Xbim.Ifc;
using Xbim.Common;
using Xbim.Common.Step21;
using Xbim.Common.Geometry;
using Xbim.Ifc.Validation;
using Xbim.IO;
using Xbim.IO.Esent;

using Xbim.Ifc4.Interfaces;
#endregion

namespace LorreVan
{
	/// <summary>
	/// Класс, содержащий расширенную модель для редактирования ifc-иерархии объектов, которая образуется в
	/// результате загрузки файла с ifc-сеттингами.
	/// </summary>
	public class Model : IDisposable
	{
		// текущее состояние IFC-модели.
		enum IfcFileChangeAction
		{
			Uninitialized,	// открыта неизвестная ранее модель
			Created,		// модель создана средствами LorreVan
			Modified		// в созданную ранее или открытую IFC-модель внесены изменения
		}

		private TypeMapping _mapping = null;
		private PropertyMapping _propertyMapping = null;

		int _openTransactionCount = 0;

		string _fileName;
		string _xbimFileName;
		bool _bDeleteDbFileOnDispose = true;

		readonly XbimEditorCredentials _ownerInfo;	///< Для открытия/сохранения ifc-файлов привлекаем библиотеки Xbim

		/// <summary>
		/// Текущая транзакция редактирования xbim-модели.
		/// </summary>
		XbimReadWriteTransaction _transaction;

		Project _project;				///< Ссылка на информацию об всем проекте
		
		Internal.RelationHelper _relationHelper;

		ModelGeometryAccessor _geometryAccessor;

		IfcFileChangeAction _ifcFileIs;

		bool _isDisposed = false;

		XbimMatrix3D _xbimModelTransform;

		Xbim.Ifc.IfcStore _xBimModel;
		public Xbim.Ifc.IfcStore XBimModel
		{
			get { return _xBimModel; }
			private set
			{
				if (_xBimModel != null)
					_xBimModel.Dispose();
				_xBimModel = value;
				if (_xBimModel != null)
				{
					var xbimModel = _xBimModel.ReferencingModel as EsentModel;
					if (xbimModel != null)
						_xbimFileName = xbimModel.DatabaseName;
				}
			}
		}

		internal ModelGeometryAccessor GeometryAccessor
		{
			get
			{
				if (_geometryAccessor == null)
					_geometryAccessor = new ModelGeometryAccessor(this);
                
				return _geometryAccessor;
			}
		}
		internal Internal.RelationHelper RelationHelper
		{
			get
			{
				if (_relationHelper == null)
				{
					_relationHelper = new Internal.RelationHelper(this);
					_relationHelper.InitRelations();
				}
				return _relationHelper;
			}
			set { _relationHelper = value;}
		}

		/// <summary>
		/// Трансформационная матрица модели, заполненная по IfcBuilding
		/// </summary>
		public XbimMatrix3D ModelTransform
		{
			get { return _xbimModelTransform; }
		}

		//Заполнение коэффициентов масштабирования для вершин геометрии
		public void CalculateModelFactors()
		{
			var model = XBimModel;
			if (model != null)
				Xbim.IO.Memory.MemoryModel.CalculateModelFactors(model);
		}

		// Путь до выполняемой динамической библиотеки
		private static string _sAssemplyPath = null;
		public static string AssemplyPath
		{
			get
			{
				// Resolved once and cached; when the application domain has no value, an empty
				// string is cached, so the lookup is never retried.
				if (null == _sAssemplyPath)
				{
					// Пробуем получить путь к основной сборке из данных домена приложения (независимо от места установки)
					object obj = AppDomain.CurrentDomain.GetData("MCS_MAIN_ASSEMBLY_PATH");
					if (null != obj)
						_sAssemplyPath = obj.ToString();
					else
						_sAssemplyPath = "";
				}
				return _sAssemplyPath;
			}
		}

		private static string _sPathSettings = null;
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="schemaVersion">Выбор ifc-версии для создаваемой модели</param>
		public Model(XbimSchemaVersion schemaVersion)
			: this(new OwnerInfo(), schemaVersion)
		{
		}

		public Model(OwnerInfo ownerInfo, XbimSchemaVersion schemaVersion)
		{
			
			// Для создания LorreVan-модели необходимо проинициализировать библиотеку единиц измерения.
			// Ее инициализация заключается в загрузке данных из xml-файла. Необходимо задать путь к этому файлу.
			if (_sPathSettings == null)
			{
				// The settings file is looked for one folder above the assembly folder, in its
				// Data subfolder; the path is computed once per process and then shared by every
				// Model.
				_sPathSettings = AssemplyPath;
				int nLevelRemove = 1; // надо снять уровень '\Bins', так как файл в '\Data'
				string strPathExt = "\\Data\\settings.xml";
				for (int i = 0; i < nLevelRemove; ++i)
				{
					int lastSlashIndex = _sPathSettings.LastIndexOf('\\');
					if(lastSlashIndex > -1)
						_sPathSettings = _sPathSettings.Remove(lastSlashIndex);
				}
				_sPathSettings += strPathExt;

				// свойство appdomain 'LorreVanSettingsXmlPath' может быть задано заранее плагином
				object objSimlbimSetttingsPath = System.AppDomain.CurrentDomain.GetData("LorreVanSettingsXmlPath");
				if(objSimlbimSetttingsPath != null)
					_sPathSettings = objSimlbimSetttingsPath.ToString();
			}
			// The unit library must be initialised before any model is created, because wrappers
			// convert values through it.
			Pelvira.Units.UnitUtils.Init(_sPathSettings);

			_ownerInfo = ownerInfo != null ? ownerInfo.Convert() : null;

			// New models are backed by a fresh temporary .xbim database, which Dispose deletes
			// unless DeleteDbFileOnDispose is cleared.
			IfcStore model = IfcStore.Create(GetTempXbimFileName(),
				_ownerInfo, schemaVersion);
			// Инициализация модели и необходимых полей

			_xbimModelTransform = XbimMatrix3D.Identity;
			InitModel(model);

			_ifcFileIs = IfcFileChangeAction.Created;
		}

		/// <summary>
		/// Инициализация LorreVan-модели по xbim-модели
		/// </summary>
		/// <param name="model"></param>
		private void InitModel(IfcStore model)
		{
			if (model == null)
				throw new ArgumentNullException("model", "Необходимо передать XBim-модель при инициализации LorreVan-модели");

			// Assigning through the property disposes any previous store and records the database
			// file name of the new one.
			XBimModel = model;
			_xbimModelTransform = XbimMatrix3D.Identity;
			if (XBimModel != null)
			{
				// Only the first declared schema decides the IFC branch below, e.g. "IFC2X3" takes
				// the Ifc2x3 path and "IFC4" the Ifc4 path.
				IfcVersion = XBimModel.Header.FileSchema.Schemas[0];
				InitModelPosition(IfcVersion);
			}
		}

		/// <summary>
		/// Заполнение трансформационной матрицы модели по IfcBuilding
		/// </summary>
		/// <param name="IfcVersion"></param>
		/// <returns>true - if succeeded</returns>
		private bool InitModelPosition(string IfcVersion)
		{
			// An empty store has no building to read a placement from, so the transform stays at
			// identity.
			if ((null == _xBimModel) || (_xBimModel.Instances.Count == 0))
				return false;

			bool bRet = false;
			try
			{
				XbimPoint3D modelLocation = XbimPoint3D.Zero;
				XbimVector3D modelXDirection = new XbimVector3D(1.0, 0.0, 0.0);
				XbimVector3D modelYDirection = new XbimVector3D(0.0, 1.0, 0.0);
				XbimVector3D modelZDirection = new XbimVector3D(0.0, 0.0, 1.0);

				if(IfcVersion.StartsWith("IFC2X"))
				{
					Xbim.Ifc2x3.ProductExtension.IfcBuilding building = _xBimModel.Instances.FirstOrDefault<Xbim.Ifc2x3.ProductExtension.IfcBuilding>();
					if ((null == building) || (null == building.ObjectPlacement))
					{
						Pelvira.Bim.Log.ErrorMessage("WARNING: Model without placement");
						return false;
					}
					// With a PlacementRelTo, the axis comes from the placement the building is
					// relative to, not from the building's own RelativePlacement.
					var localPlacement = _xBimModel.Instances[building.ObjectPlacement.EntityLabel] as Xbim.Ifc2x3.GeometricConstraintResource.IfcLocalPlacement;
					Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement3D axis =null;
					if (null != localPlacement.PlacementRelTo)
					{
						int nPlacementEntityId = localPlacement.PlacementRelTo.EntityLabel;
						axis = (_xBimModel.Instances[ nPlacementEntityId] as Xbim.Ifc2x3.GeometricConstraintResource.IfcLocalPlacement).RelativePlacement as Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement3D;
					}
					else if (localPlacement.RelativePlacement != null)
					{
						axis = localPlacement.RelativePlacement as Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement3D;
					}
					else
						throw new NotImplementedException("Unsupported IFC's building position schema.");

					modelLocation = axis.Location.XbimPoint3D();
					// P holds the three orthonormal axis directions, X, Y and Z in that order,
					// which become the first three rows of the matrix.
					modelXDirection = axis.P[0];
					modelYDirection = axis.P[1];
					modelZDirection = axis.P[2];
				}
				else if(IfcVersion.StartsWith("IFC4"))
				{
					Xbim.Ifc4.ProductExtension.IfcBuilding building = _xBimModel.Instances.FirstOrDefault<Xbim.Ifc4.ProductExtension.IfcBuilding>();
					if ((null == building) || (null == building.ObjectPlacement))
					{
						Pelvira.Bim.Log.ErrorMessage("WARNING: Model without placement");
						return false;
					}
					var localPlacement = _xBimModel.Instances[building.ObjectPlacement.EntityLabel] as Xbim.Ifc4.GeometricConstraintResource.IfcLocalPlacement;
					Xbim.Ifc4.GeometryResource.IfcAxis2Placement3D axis =null;
					if (null != localPlacement.PlacementRelTo)
					{
						int nPlacementEntityId = localPlacement.PlacementRelTo.EntityLabel;
						axis = (_xBimModel.Instances[nPlacementEntityId] as Xbim.Ifc4.GeometricConstraintResource.IfcLocalPlacement).RelativePlacement as Xbim.Ifc4.GeometryResource.IfcAxis2Placement3D;
					}
					else if (localPlacement.RelativePlacement != null)
					{
						axis = localPlacement.RelativePlacement as Xbim.Ifc4.GeometryResource.IfcAxis2Placement3D;
					}
					else
						throw new NotImplementedException("Unsupported IFC's building position schema.");

					modelLocation = axis.Location.XbimPoint3D();
					modelXDirection = axis.P[0];
					modelYDirection = axis.P[1];
					modelZDirection = axis.P[2];
				}
				else
					throw new NotImplementedException("Unsupported IFC's version.");

				// и базовая матрица из заполненных данных
				this._xbimModelTransform = new XbimMatrix3D(modelXDirection.X, modelXDirection.Y, modelXDirection.Z, 0,
					modelYDirection.X, modelYDirection.Y, modelYDirection.Z, 0,
					modelZDirection.X, modelZDirection.Y, modelZDirection.Z, 0,
					modelLocation.X, modelLocation.Y, modelLocation.Z, 1);
				bRet = true;
			}
			catch (Exception exc)
			{
				Pelvira.Bim.Log.ErrorMessage(exc.ToString());
			}

			return bRet;
		}
        
		///<summary>
		///</summary>
		///<exception cref="IOException">This is thrown if there is a IO exceptions such as the model is locked by a another process
		///It is also thrown if there is a problem with the database provider</exception>
		///<exception cref="UnauthorizedAccessException">This is thrown if there is a secuirity eror opening the model i.e. Acceess Control rights are not setup correctly</exception>
		///<exception cref="ArgumentException">This is thrown if the model is an unknown Version</exception>
		///<returns>false if the file has not been opened, otherwise true</returns>
		public bool OpenIfcFile(string fileName)
		{
			// A cache size of zero is handed to the store as given.
			double? maxCacheSize = 0;

			// -1 asks the reader to use its default encoding; otherwise the override's code page
			// is used while parsing.
			var codePage =  _defaultEncodingOverride == null ? -1 : _defaultEncodingOverride.CodePage;
			var model = IfcStore.Open(fileName, _ownerInfo, maxCacheSize, IfcFileParsingProgressCallback, XbimDBAccess.ReadWrite, codePage);
			if (model == null)
				return false;

			// An opened .xbim file is the user's own database, so it must survive Dispose; any
			// other format is first converted into a new database.
			if (Path.GetExtension(fileName).ToLower() == ".xbim")
				_bDeleteDbFileOnDispose = false;
			else
			{
				var xbimModel = (EsentModel) model.ReferencingModel;
				// The converted database is saved as an .xbim next to the temporary database.
				var xbimFileName = Path.ChangeExtension(xbimModel.DatabaseName, "xbim");
				xbimModel.SaveAs(xbimFileName);
				Xbim.IO.Memory.MemoryModel.CalculateModelFactors(model);
			}

			((EsentModel)model.ReferencingModel).CodePageOverride = Encoding.Default.WindowsCodePage;

			// реинициализация
			InitModel(model);

			_fileName = fileName;
			// Entities created from now on are marked ADDED in their owner history, unlike in a
			// newly created model.
			_ifcFileIs = IfcFileChangeAction.Modified;

			return true;
		}

		/// <summary>
		/// Сохранение ifc-файла на диск по пути _fileName
		/// </summary>
		/// <returns></returns>
		public bool Save()
		{
			// Always writes plain IFC, even if the file was opened from another format.
			return Save(_fileName, StorageType.Ifc);
		}

		/// <summary>
		/// Сохранение ifc-файла в указанный путь.
		/// </summary>
		/// <param name="fileName">Путь, тип файла будет определен по расширению</param>
		/// <returns>true - если сохранение прошло корректно</returns>
		public bool Save(string fileName)
		{
			StorageType st;
			try
			{
				// GetExtension throws ArgumentException on invalid path characters; that case is
				// treated as an unknown format.
				switch (Path.GetExtension(fileName).ToLower())
				{
				case ".ifc":
					st = StorageType.Ifc;
					break;
				case ".ifczip":
					st = StorageType.IfcZip;
					break;
				case ".ifcxml":
					st = StorageType.IfcXml;
					break;
				case ".xbim":
					st = StorageType.Xbim;
					break;
				default:
					st = StorageType.Invalid;
					break;
				}
			}
			catch (ArgumentException)
			{
				st = StorageType.Invalid;
			}

			return Save(fileName, st);
		}

		/// <summary>
		/// Сохранение ifc-файла с заданным типом
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="storageType"></param>
		public bool Save(string fileName, StorageType storageType)
		{
			// Saving mid-transaction would write uncommitted state, so an open transaction is an
			// error rather than a false result.
			if (_transaction != null)
				throw new InvalidOperationException("Транзакция редактирования ifc-модели не завершена. Необходим вызов метода EndTransaction().");

			if (storageType == StorageType.Invalid)
				return false;

			SetRepresentationContexts();
			try
			{
				XBimModel.SaveAs(fileName, storageType);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// The representations made without a context (IfcCreator makes shapes and styles so) are
		/// given the project's model context before the model is written.
		/// </summary>
		private void SetRepresentationContexts()
		{
			var context = Project?.Native.ModelContext();
			var representations = XBimModel.Instances.OfType<IIfcRepresentation>().Where(r => r.ContextOfItems == null).ToList();
			if (context == null || representations.Count == 0)
				return;
			beginTransaction("Representation contexts");
			foreach (var representation in representations)
				representation.ContextOfItems = context;
			endTransaction();
		}

		/// <summary>
		/// Get a instance of LorreVan.Entity type only if this type is supported by LorreVan namespace mapping.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="ifcObject"></param>
		/// <returns></returns>
		public T Objects<T>(IPersistEntity ifcObject) where T : BaseRoot
		{
			return Objects<T>(ifcObject, false);
		}
		/// <summary>
		/// Resolves the mapped wrapper for an entity: an exact base-class match first, then
		/// assignable maps with default maps tried first, then a proxy for unmapped products.
		/// Returns null when nothing fits.
		/// </summary>
		public T Objects<T>(IPersistEntity ifcObject, bool bIncludeSbimInvalid) where T : BaseRoot
		{
			Type targetBaseType = typeof(T);
			IEnumerable<ClassMap> baseTypeInfo;
			if (Mapping.GetBaseType(ifcObject, out baseTypeInfo))
			{
				var classMaps = baseTypeInfo.ToList();
				// An exact match is created without retrying other maps, even if the result is
				// rejected as invalid.
				var innerType = classMaps.FirstOrDefault(c => c.BaseClass == targetBaseType);
				if (innerType != null) // это он
				{
					var res = CreateBaseObject(ifcObject, innerType, bIncludeSbimInvalid);
					return res as T;
				}

				// если таковые не нашлись, попробуем найти подходящий к типизации
				// [assumption] я предполагаю, что создание не дефолтного объекта - только как исключение
				// а для дефолтных возможно несколько экземпляров одного типа, поэтому выбираем тот, который возвращается первым,
				// затем ищем все возможные альтернативные типы и начинаем пробовать их для создания объекта;
				IEnumerable<ClassMap> conformedTypes = classMaps.Where(c => targetBaseType.IsAssignableFrom(c.BaseClass));
				if (conformedTypes.Any())
				{
					var ordered = conformedTypes.OrderByDescending(c => c.IsDefaultMap);
					foreach (var typeMap in ordered)
					{
						// Candidates are tried with validity enforced, so the first one that
						// accepts the entity wins.
						var res = CreateBaseObject(ifcObject, typeMap, false) as T;
						if (res != null)
							return res;
					}
					// When no candidate accepts the entity, the first ordered map is used again
					// with the caller's flag, so invalid objects are returned only on request.
					return CreateBaseObject(ifcObject, ordered.First(), bIncludeSbimInvalid) as T;
				}
			}

			//если типы мапинга не указаны для этого объекта, но он представитель IfcProduct, то возвращаем IfcProxy
			if (ifcObject is IIfcProduct && typeof(T).IsAssignableFrom(typeof(IfcProxyObject)))
				return new IfcProxyObject(this, ifcObject as IIfcProduct) as T;

			return null;
		}
		/// <summary>
		/// Создать объект LorreVan c базовым типом
		/// </summary>
		/// <param name="ifc"></param>
		/// <param name="instanceType"></param>
		/// <param name="bIncludeSbimInvalid"></param>
		/// <returns></returns>
		private BaseRoot CreateBaseObject(object ifc, ClassMap instanceType, bool bIncludeSbimInvalid)
		{
			// Wrapper constructors may be non-public and must take (Model, entity) in that order.
			var res = (BaseRoot)Activator.CreateInstance(instanceType.BaseClass,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
				null, new object[] { this, ifc }, null);

			// Objects that fail their own validity check are dropped unless the caller asked for
			// them.
			if (!bIncludeSbimInvalid && !res.IsLorreVanValid)
				return null;

			// проинициализируем информацию о LorreVan-сопоставлениях здесь
			// [assert] instanceType создается мной -и только мной,
			// т.е. бросать исключение, если поле ClassMap уже инициализировано
			// - просто не вижу смысла
			res.ClassMap = instanceType;
			return res;
		}

		/// <summary>
		/// Get a instance of LorreVan.Entity inferred base type for IPersistEntity object.
		/// </summary>
		/// <param name="ifcObject"></param>
		/// <returns></returns>
		public BaseRoot Objects(IPersistEntity ifcObject)
		{
			return Objects(ifcObject, false);
		}
		public BaseRoot Objects(IPersistEntity ifcObject, bool bIncludeSbimInvalid)
		{
			return Objects<BaseRoot>(ifcObject, bIncludeSbimInvalid);
		}
		public BaseRoot Objects(int ifcEntityLabel, bool bIncludeSbimInvalid)
		{
			var entity = XBimModel.Instances[ifcEntityLabel];
			return Objects(entity, bIncludeSbimInvalid);
		}

		/// <summary>
		/// Get a collection of entities that belong to the specified ifc-entities and
		/// that can be inferred to the specified LorreVan-types
		/// </summary>
		/// <param name="ifcObjects"></param>
		/// <returns></returns>
		public IEnumerable<T> Objects<T>(IEnumerable<IPersistEntity> ifcObjects) where T : BaseRoot
		{
			return Objects<T>(ifcObjects, false);
		}
		public IEnumerable<T> Objects<T>(IEnumerable<IPersistEntity> ifcObjects, bool bIncludeSbimInvalid) where T : BaseRoot
		{
			IEnumerable<ClassMap> baseTypeInfo;
			// если для типа Т не зарегистрировано ничего, то сразу возвращаем пустую коллекцию
			if (!Mapping.GetIfcType(typeof(T), out baseTypeInfo))
				return Enumerable.Empty<T>();


			// Results are collected eagerly, so later changes to the model do not affect the
			// returned list.
			List<T> toReturn = new List<T>();
			foreach (var ifcObject in ifcObjects)
			{
				T sbimObj = Objects<T>(ifcObject, bIncludeSbimInvalid);
				if (sbimObj != null)
					toReturn.Add(sbimObj);
			}

			return toReturn;
		}

		/// <summary>
		/// Получение всех объектов заданного типа, зарегистрированных моделью
		/// </summary>
		public IEnumerable<T> Objects<T>() where T : BaseRoot
		{
			return Objects<T>(false);
		}

		/// <summary>
		/// Получение всех объектов заданного типа, зарегистрированных моделью
		/// </summary>
		/// <param name="bIncludeSbimInvalid"></param>
		/// <returns></returns>
		public IEnumerable<T> Objects<T>(bool bIncludeSbimInvalid) where T : BaseRoot
		{
			return Objects<T>(XBimModel.Instances, bIncludeSbimInvalid);
		}

		#region Interfaces
		#region ModelConstruction

		/// <summary>
		/// Проинициализирована ли модель xbim-моделью
		/// </summary>
		internal bool IsProperlyInitialized
		{
			get
			{
				return XBimModel != null;
			}
		}

		#endregion
		#endregion

		/// <summary>
		/// Новый экземпляр ifc-объекта в модели
		/// </summary>
		/// <returns></returns>
		internal IPersistEntity New(Func<Create, IPersistEntity> entityFactory)
		{
			if (entityFactory == null)
				return null;

			// Only a model that was created or opened can create entities.
			if (_ifcFileIs == IfcFileChangeAction.Uninitialized)
				throw new InvalidOperationException("Перед работой с моделью ее необходимо создать или открыть соответствующими командами");

			var res = entityFactory(new Create(XBimModel));
			return New(res);
		}

		/// <summary>
		/// A new entity of the model's schema of type T, made as New(factory) makes one.
		/// </summary>
		internal T New<T>() where T : IInstantiableEntity
		{
			return (T)New(f => XBimModel.Instances.New<T>());
		}

		/// <summary>
		/// Модифицируем вновь созданный объект ifc
		/// </summary>
		/// <param name="res"></param>
		/// <returns></returns>
		private IPersistEntity New(IPersistEntity res)
		{
			// реализация
			if (res is IIfcRelationship)
				RelationHelper.AddRelation(res as IIfcRelationship);

			if (res is IIfcRoot)
			{
				var ifcRootObj = res as IIfcRoot;
				switch (_ifcFileIs)
				{
				case IfcFileChangeAction.Created:
					{
						// In a freshly created model every entity is original content, so it is
						// not marked as a change.
						ifcRootObj.OwnerHistory.ChangeAction = IfcChangeActionEnum.NOCHANGE;
						ifcRootObj.OwnerHistory.CreationDate = (Xbim.Ifc4.DateTimeResource.IfcTimeStamp)DateTime.Now;
						break;
					}
				case IfcFileChangeAction.Modified:
					{
						ifcRootObj.OwnerHistory.ChangeAction = IfcChangeActionEnum.ADDED;
						ifcRootObj.OwnerHistory.CreationDate = (Xbim.Ifc4.DateTimeResource.IfcTimeStamp)DateTime.Now;
						break;
					}
				default:
					ifcRootObj.OwnerHistory.ChangeAction = IfcChangeActionEnum.NOCHANGE;
					break;

				}
			}
			return res;
		}

		/// <summary>
		/// Сообщить об изменениях в модели
		/// </summary>
		public class MessageEventArgs : EventArgs
		{
			public MessageEventArgs(string message)
				: base()
			{
				Message = message;
			}
			public string Message
			{
				get;
				private set;
			}
		}


		#region Mapping

		/// <summary>
		/// Сопоставление LorreVan-типов и Ifc-типов
		/// </summary>
		internal TypeMapping Mapping
		{
			get { return _mapping ?? (_mapping = new TypeMapping(this)); }
		}

		/// <summary>
		/// Сопоставление LorreVan-свойств и Ifc-свойств
		/// </summary>
		internal PropertyMapping PropertyMapping
		{
			get { return _propertyMapping ?? (_propertyMapping = new PropertyMapping(this)); }
		}

		/// <summary>
		/// Кодировка, используемая для чтения ifc-файлов
		/// </summary>
		private Encoding _defaultEncodingOverride;

		/// <summary>
		/// Кодировка, используемая для чтения ifc-файлов
		/// </summary>
		public Encoding DefaultEncodingOverride
		{
			get { return _defaultEncodingOverride; }
			set { _defaultEncodingOverride = value; }
		}
		#endregion

		#region PropertyMapping

		/// <summary>
		/// Список всех доступных в данный момент отображений LorreVan-свойств и ifc-свойств
		/// </summary>
		public IList<PropertyMapCollection> AvailablePropertyMapCollections
		{
			get { return PropertyMapping.AvailablePropertyMapCollections; }
		}

		/// <summary>
		/// Установить текущее отображение LorreVan-свойств и ifc-свойств
		/// </summary>
		public PropertyMapCollection CurrentPropertyMapCollection
		{
			set { PropertyMapping.CurrentPropertyMapCollection = value; }
			get { return PropertyMapping.CurrentPropertyMapCollection; }
		}
		public string IfcVersion { get; private set; }
		#endregion

		/// <summary>
		/// Событие, возникающее в случае событий об изменении статуса загрузки или сохранения ifc-файла
		/// </summary>
		public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

		protected virtual void OnProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			var handler = ProgressChanged;
			if (handler != null)
				handler(this, e);
		}

		private void IfcFileParsingProgressCallback(int percentage, object userState)
		{
			OnProgressChanged(this, new ProgressChangedEventArgs(percentage, userState));
		}

		/// <summary>
		/// Удалить объект из xbim-модели
		/// </summary>
		public void Delete(BaseRoot root)
		{
			if (root == null)
				return;
			if (_xBimModel == null)
				return;

			// Deletes the underlying entity only; no transaction is opened here.
			_xBimModel.Delete(root.Native);
		}

		public void BeginTransaction(string name = null)
		{
			if (_transaction != null)
				throw new InvalidOperationException("Невозможно открыть новую транзакцию, пока открыта предыдущая. Необходимо вызвать " +
					"EndTransaction().");

			// The flag is set before the nested counter starts, so internal begin calls inside a
			// manual transaction only increase the nesting depth.
			IsManualTransacting = true;

			beginTransaction(name);
		}

		/// <summary>
		/// Отменить транзакцию
		/// </summary>
		/// <returns></returns>
		public void CancelTransaction()
		{
			cancelTransaction();
		}

		/// <summary>
		/// Завершение транзакции
		/// </summary>
		/// <param name="validateModelChanges">true - проверяет на корректность то, что было введено в рамках транзакции</param>
		public void EndTransaction(bool validateModelChanges = true)
		{
			endTransaction(validateModelChanges);
		}

		/// <summary>
		/// Открытие внутренней транзакции. Транзакция библиотеки Xbim создается только при первом вызове,
		/// каждый вызов увеличивает количество открытых транзакций на единицу.
		/// </summary>
		/// <param name="name"></param>
		internal void beginTransaction(string name)
		{
			// Nested internal calls share a single store transaction; only the outermost call
			// opens it.
			if (_openTransactionCount == 0)
			{
				_transaction = XBimModel.BeginTransaction(name) as XbimReadWriteTransaction;
				RelationHelper.BeginTransaction();
			}
			_openTransactionCount++;
		}

		/// <summary>
		/// Transaction.Cancel()
		/// </summary>
		/// <returns></returns>
		internal bool cancelTransaction()
		{
			if (_transaction != null)
			{
				// Relationships touched by the transaction are passed to the helper before
				// disposal so it can undo its own bookkeeping.
				RelationHelper.CancelTransaction(_transaction.Modified().Where(a => a is IIfcRelationship).Select(a => a as IIfcRelationship));
				_transaction.Dispose();
				// Ends all nesting levels at once: with the transaction disposed there is no
				// current transaction, so the cleanup block runs.
				endTransaction();
			}
			return true;
		}

		/// <summary>
		/// Завершение внутренней транзакции с проверкой внесенных изменений
		/// </summary>
		/// <param name="validateModelChanges"></param>
		internal void endTransaction(bool validateModelChanges = true)
		{
			// Commit happens only when the outermost level closes, or when the store has no
			// transaction left.
			_openTransactionCount--;
			if (XBimModel.CurrentTransaction == null || _openTransactionCount == 0)
			{
				try
				{
					if (XBimModel.CurrentTransaction != null)
					{
						StringWriter sw = new StringWriter();
                        // проверка и очистка списка зависимых объектов
                        RelationHelper.CleanupRelations(_transaction.Modified().OfType<IIfcRelationship>());

						var model = (EsentModel)XBimModel.ReferencingModel;

						var validator = new Validator() { ValidateLevel = ValidationFlags.Inverses, CreateEntityHierarchy = true };
						var toValidate = _transaction.Modified();
						// Only entities modified in this transaction are validated, including
						// inverse relationships.
						IEnumerable<ValidationResult> results = validateModelChanges ? validator.Validate(toValidate) : Enumerable.Empty<ValidationResult>();
						if (results.Count() != 0)
						{
							foreach (var e in new IfcValidationReporter(results))
								sw.WriteLine(e);

							// A validation failure throws before Commit; the finally block then
							// disposes the transaction, and the changes are not committed.
							throw new FormatException("Совершенные в транзакции изменения не могут быть внесены в ifc-модель, т.к. некоторые" +
								" из них нарушают требования стандарта ifc. Следует проверить верность аргументов, использованных при создании" +
								" ifc-объектов, либо установки значений параметров и т.д.. Список нарушений стандарта: \n" + sw.GetStringBuilder());
						}
						_transaction.Commit();
					}
				}
				finally
				{
					// необходимо очистить транзакцию
					if (_transaction != null)
						_transaction.Dispose();
					_transaction = null;
					IsManualTransacting = false;
					_openTransactionCount = 0;

					RelationHelper.EndTransaction();
				}
			}
		}

		/// <summary>
		/// Была ли транзакция открыта по команде <see cref="Model.BeginTransaction"/>, или же она
		/// автоматически вызывается в процессе редактирования ifc-модели в рамках LorreVan.
		/// </summary>
		public bool IsManualTransacting
		{
			get;
			private set;
		}

		/// <summary>
		/// Получить имя файла, используемого библиотекой Xbim для хранения данных о загруженном ifc-файле.
		/// </summary>
		public string XbimFileName
		{
			get
			{
				// Returns null once the database file is gone, e.g. after Dispose deleted it.
				if (!File.Exists(_xbimFileName))
				{
					return null;
				}
				return _xbimFileName;
			}
		}

		/// <summary>
		/// Присвоить всему текущему ifc-документу новый путь
		/// </summary>
		public string FileName
		{
			get { return _fileName; }
			set { _fileName = value; }
		}

		/// <summary>
		/// Информация об проекте
		/// </summary>
		public Project Project
		{
			get
			{
				if (_project == null)
				{
					// Computed once; a model without an IfcProject keeps retrying the lookup on
					// each access.
					var p = XBimModel.Instances.FirstOrDefault<IIfcProject>();
					_project = p != null ? new Project(this, p) : null;
				}
				return _project;
			}
		}

		#region IDisposable Members

		///<summary>
		///</summary>
		public void Dispose()
		{
			// The store must be closed first, because an open database file cannot be deleted.
			XBimModel = null;

			_isDisposed = true;
			if (_bDeleteDbFileOnDispose)
			{
				if (XbimFileName != null)
				{
					try
					{
						File.Delete(XbimFileName);
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Закрыть файл библиотеки Xbim, но не удалять его.
		/// </summary>
		public void DisconnectFromDbFile()
		{
			// Bypasses the setter, so the recorded database file name is kept and the file stays
			// on disk.
			if (_xBimModel != null)
			{
				_xBimModel.Dispose();
				_xBimModel = null;
			}
		}

		public bool DeleteDbFileOnDispose
		{
			get { return _bDeleteDbFileOnDispose; }
			set { _bDeleteDbFileOnDispose = value; }
		}

		public bool IsDisposed
		{
			get
			{
				return _isDisposed;
			}
		}

		#endregion

		public static string GetTempXbimFileName()
		{
			// GetTempFileName creates an empty file; it is renamed rather than copied, so only the
			// .xbim file remains.
			string tmpName = Path.GetTempFileName();
			string resName =tmpName + ".xbim";
			File.Move(tmpName, resName);
			return resName;
		}

		/// <summary>
		/// Данные о пользователе, создающем ifc-файл
		/// </summary>
		public class OwnerInfo
		{
			public string EditorsGivenName;
			public string EditorsFamilyName;
			public string EditorsOrganisationName;
			public string ApplicationIdentifier;
			public string ApplicationFullName;
			public string ApplicationVersion;
			public string ApplicationDeveloperOrganizationName;

			public OwnerInfo()
				: this(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty)
			{ }

			public OwnerInfo(string editorsGivenName, string editorsFamilyName, string editorsOrganisationName,
				string applicationIdentifier, string applicationFullName, string applicationVersion, string applicationDeveloperOrganizationName)
			{
				EditorsGivenName = editorsGivenName;
				EditorsFamilyName = editorsFamilyName;
				EditorsOrganisationName = editorsOrganisationName;
				ApplicationIdentifier = applicationIdentifier;
				ApplicationFullName = applicationFullName;
				ApplicationVersion = applicationVersion;
				ApplicationDeveloperOrganizationName = applicationDeveloperOrganizationName;
			}

			internal XbimEditorCredentials Convert()
			{
				return new XbimEditorCredentials
				{
					ApplicationDevelopersName = ApplicationDeveloperOrganizationName,
					ApplicationFullName = ApplicationFullName,
					ApplicationIdentifier = ApplicationIdentifier,
					ApplicationVersion = ApplicationVersion,
					EditorsFamilyName = EditorsFamilyName,
					EditorsGivenName = EditorsGivenName,
					EditorsOrganisationName = EditorsOrganisationName
				};
			}
		}
	}
}
