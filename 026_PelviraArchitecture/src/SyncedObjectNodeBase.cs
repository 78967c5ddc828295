using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture
{
	/// <summary>
	/// Базовый класс для узлов объектов графики проекта с поддержкой связанных свойств.
	/// </summary>
	internal abstract class SyncedObjectNodeBase : ProjectArchNodeBase
	{
		#region Constructor and destructor

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="nodeStorage">Хранилище свойств объекта.</param>
		protected SyncedObjectNodeBase(INodeStorage nodeStorage)
			: base(nodeStorage)
		{
		}

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="parent">Родительский узел.</param>
		protected SyncedObjectNodeBase(ArchNodeBase parent)
			: base(parent)
		{
		}

		#endregion

		#region Properties


		/// <summary>
		/// Строковый идентификатор объекта в базе объектов (для графики).
		/// </summary>
		protected abstract string NamedNodeId { get; }

		/// <summary>
		/// Synced properties are read from the object properties of the storage, not from the
		/// project properties used by GetProperty.
		/// </summary>
		protected T GetSyncedProperty<T>(string propertyName)
		{
			return ConvertPropertyValue<T>(propertyName, NodeStorage.GetObjProperty(propertyName));
		}

		protected T GetSyncedProperty<T>(string propertyName, T defaultValue)
		{
			return ConvertPropertyValue(propertyName, NodeStorage.GetObjProperty(propertyName), () => defaultValue);
		}

		protected void SetSyncedProperty<T>(string propertyName, T value)
		{
			SetSyncedPropertyCore(propertyName, value);
		}

		protected void SetSyncedProperty(string propertyName, string value)
		{
			SetSyncedPropertyCore(propertyName, value ?? String.Empty);
		}

		/// <summary>
		/// Writes only when the value differs, then runs the same change hook as project
		/// properties, which can mark the IFC state as Modified.
		/// </summary>
		private void SetSyncedPropertyCore(string propertyName, object value)
		{
			var oldValue = NodeStorage.GetObjProperty(propertyName);
			if (ValueChanged(oldValue, value))
			{
				NodeStorage.SetObjProperty(propertyName, value);
				OnPersistedPropertyChanged(propertyName);
			}
		}

		/// <summary>
		/// The project's property keys (ARRoot.PropertyNames with its groups): the names under
		/// which the adapters read a drawing object's values in the form that its nodes keep.
		/// </summary>
		private static readonly string[] ProjectPropertyKeys = PropertyKeys(typeof(ARRoot.PropertyNames)).ToArray();

		private static IEnumerable<string> PropertyKeys(Type names)
		{
			return names.GetFields().Where(field => field.IsLiteral).Select(field => (string)field.GetRawConstantValue())
				.Concat(names.GetNestedTypes().SelectMany(PropertyKeys));
		}

		/// <summary>
		/// The node's object properties, then the project's keys, which the adapters read from its
		/// drawing object in the node's form (a contour as text, a wall's points in its plan), then
		/// the object's own, which a newly bound object's node has none of yet: each name once,
		/// whatever its case (the node keeps one value a name), as the first of them spells it.
		/// </summary>
		public virtual IEnumerable<string> GetSyncedPropertyNamesToSynchronizeFromEntityToNode()
		{
			var dbEntity = NodeStorage.GetDbEntity();
			var names = NodeStorage.GetObjPropertyNames();
			return dbEntity == null ? names : names.Union(ProjectPropertyKeys, StringComparer.OrdinalIgnoreCase).Union(dbEntity.ObjectProperties.GetNames(), StringComparer.OrdinalIgnoreCase);
		}

		#endregion

		#region Attach/detach entity

		/// <summary>
		/// Ассоциировать объект базы данных с объектом дерева проекта.
		/// </summary>
		/// <param name="dbEntity">Объект базы данных.</param>
		public void BindObject(McDbEntity dbEntity)
		{
			// The object is bound under NamedNodeId, with zero and an empty string passed for the
			// other arguments.
			NodeStorage.SetObject(dbEntity, 0, String.Empty, NamedNodeId);
		}

		/// <summary>
		/// Обновить графическое представление объекта.
		/// </summary>
		/// <param name="dbEntity">Объект для обновления графического представления.</param>
		public void UpdateObject(McDbEntity dbEntity, ProductNodeBase mainProduct)
		{
			NodeStorage.UpdateObject(dbEntity, mainProduct, NamedNodeId);
		}

		#endregion
	}
}
