/*
 * Wraps a database entity and a storage transaction to read, set and remove the entity's style
 * through activated project nodes. Dispose only drops the transaction; after that GetStyle and
 * RemoveStyle return at once.
 */
using System;
using Pelvira.DatabaseServices;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
	internal class StyledObject : IStyledObject, IDisposable
	{
		private readonly McDbEntity _dbEntity;

		private Persistance.NodeStorageTransaction _transaction;

		public StyledObject(McEntity entity, Persistance.NodeStorageTransaction transaction) : this(entity == null ? null : entity.DbEntity, transaction)
		{
		}

		public StyledObject(McDbEntity dbEntity, Persistance.NodeStorageTransaction transaction)
		{
			_transaction = transaction;
			_dbEntity = dbEntity;
		}

		#region IStyledObject

		private bool IsInProject
		{
			get { return (DbEntity.ProjectNode != null); }
		}
		private McDbEntity DbEntity
		{
			get { return _dbEntity; }
		}

		public StyleNode GetStyle()
		{
			if (_transaction == null)
				return null;

			// Two conditions must hold: a style node activated for the entity under "style", and a
			// plan object with a non-empty StyleId.
			var style = _transaction.GetActivatedNodeOf(DbEntity, "style") as StyleNode;
			if (style == null)
				return null;

			var planObject = GetPlanObject();
			if (planObject == null || (planObject.StyleId == Guid.Empty))
				return null;

			return style; 
		}

		public void RemoveStyle()
		{
			if (_transaction == null)
				return;

			var storeyObjectNode = GetPlanObject();
			if (storeyObjectNode != null)
			{
				storeyObjectNode.Style = null;

				// On removal the entity's current material layers are copied into the plan node's
				// storage, so the object keeps its layers without the style.
				var materialsTargetObject = DbEntity.Entity as IMaterialLayersObject;
				if (materialsTargetObject != null)
					new MaterialsObjectProjectStorer(storeyObjectNode.NodeStorage).Materials = materialsTargetObject.Materials;
			}
		}

		public StyleCategory Category
		{
			get
			{
				return GetCategory(DbEntity);
			}
		}

		public static StyleCategory GetCategory(McDbEntity dbEntity)
		{
			if (dbEntity == null)
				return StyleCategory.None;
			var entity = dbEntity.Entity;
			if (entity is McSlab)
				return StyleCategory.Slab;
			if (entity is McRoof)
				return StyleCategory.Roof;
			if (entity is McPTWall)
				return StyleCategory.Wall;
			if (entity is McPTWindow)
				return StyleCategory.Window;
			if (entity is McPTDoor)
				return StyleCategory.Door;
			if (entity is McPTColumn)
				return StyleCategory.Column;
			return StyleCategory.None;
		}

        public void SetStyle(StyleNode style)
        {
            // The entity is opened for modification before either branch.
            DbEntity.Entity.TryModify();

			if (style == null)
			{
				RemoveStyle();
				return;
			}

			// Order: bind the entity, record the style on the plan node if there is one, then
			// update the entity from the style, passing a node that may be null.
			style.BindObject(DbEntity);
			ProductNodeBase storeyObjectNode = GetPlanObject();
			if(storeyObjectNode != null)
				storeyObjectNode.Style = style;
			style.UpdateObject(DbEntity, storeyObjectNode);
        }

		public bool IsInitializedByStyle(StyleNode style)
		{
			ProductNodeBase storeyObjectNode = GetPlanObject();
			if (storeyObjectNode == null)
				return false;
			// A null style matches a node whose StyleId is empty, and GetStyle must then also
			// return null.
			Guid styleId = style != null ? style.Id : Guid.Empty;
			if (storeyObjectNode.StyleId != styleId)
				return false;
			if (!Equals(GetStyle(), style))
				return false;
			return true;
		}
		#endregion

		private ProductNodeBase GetPlanObject()
		{
			return _transaction.GetActivatedNodeOf(DbEntity) as ProductNodeBase;
		}

		private bool AssertNoStyle(McDbEntity dbEntity)
		{
			ProductNodeBase storeyObjectNode = GetPlanObject();
			if (storeyObjectNode == null)
				return true;
			if (storeyObjectNode.StyleId == Guid.Empty)
				return true;
			return false;
		}

		#region IDisposable
		public void Dispose()
		{
			_transaction = null;
		}
		#endregion IDisposable
	}
}
