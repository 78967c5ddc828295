using System;
using Pelvira.Architecture.Ifc.Tools;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
	/// <summary>
	/// Базовый класс для классов, обеспечивающих работу с элементами иерархии,
	/// для которых есть поддержка проиндексированного доступа в БД.
	/// </summary>
	internal abstract class ProjectArchNodeBase : ArchNodeBase
	{
		#region Constructor

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="nodeStorage">Хранилище узла.</param>
		protected ProjectArchNodeBase(INodeStorage nodeStorage)
			: base(nodeStorage)
		{
		}

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="parent">Родительский узел.</param>
		protected ProjectArchNodeBase(ArchNodeBase parent)
			: base(parent)
		{
		}

		#endregion


		#region Properties

		/// <summary>
		/// Родительский элемент проектной иерархии.
		/// </summary>
		public ProjectNode Project
		{
			get { return NodeStorage.GetFirstAncestor<ProjectNode>(HierarchyAscendStartsWith.Self); }
		}

		/// <summary>
		/// This flag is static, so locking the IFC state affects every node, not just one.
		/// </summary>
		private static bool _lockIfcState;
		public static bool LockIfcState
		{
			get { return _lockIfcState; }
			set { _lockIfcState = value; }
		}

		/// <summary>
		/// Состояние узла.
		/// </summary>
		public virtual IfcNodeState IfcState
		{
			get
			{
				var result = IfcNodeState.NotIfc;

				var project = Project;
				if (project != null)
				{
					// The store is requested without being created, so reading the state never
					// creates a store; with no store, any IFC guid counts as Imported.
					var ifcStore = project.GetIfcModificationStore(false);
					var ifcGuid = this.GetIfcGuid();
					if (ifcStore != null)
					{
						result = ifcStore.GetState(ifcGuid);
					}
					else if (ifcGuid != Guid.Empty)
					{
						result = IfcNodeState.Imported;
					}
				}

				return result;
			}
			set
			{
				if (LockIfcState)
				{
					return;
				}

				Guid ifcGuid = this.GetIfcGuid();
				if (ifcGuid == Guid.Empty)
				{
					// Данный объект был создан не при импорте
					return;
				}

				ProjectNode project = Project;
				if (project == null)
				{
					return;
				}

				// Unlike the getter, this call may create the store.
				IfcModificationStoreNode ifcStore = project.GetIfcModificationStore(true);
				ifcStore.SetState(ifcGuid, value);
			}
		}

		#endregion

		#region OVerride

		public override void Erase()
		{
			// The Deleted mark is written before the storage is erased, while the guid can still
			// be read.
			if (IfcState != IfcNodeState.NotIfc)
			{
				Project.GetIfcModificationStore(true).SetState(this.GetIfcGuid(), IfcNodeState.Deleted);
			}

			base.Erase();
		}

		/// <summary>
		/// Метод, вызываемый при изменении свойства, хранимого в базе проекта.
		/// </summary>
		/// <param name="propertyName">Имя свойства.</param>
		internal override void OnPersistedPropertyChanged(string propertyName)
		{
			base.OnPersistedPropertyChanged(propertyName);

			// Changes to these initialization flags do not mark the IFC object as Modified.
			if (propertyName == "IsInitialized"
				|| propertyName == "NeedToInitializeNewObject")
			{
				return;
			}
			IfcState = IfcNodeState.Modified;
		}

		#endregion
	}
}
