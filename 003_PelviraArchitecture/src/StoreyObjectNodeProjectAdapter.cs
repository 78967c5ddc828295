/*
 * Template for adapters of storey-level objects, holding the owning node that supplies the
 * transform through GetTfm. The sealed get and set overrides first offer each property to the
 * protected hooks. A hook returns true to claim the property, and otherwise the name-based access
 * of the base class is used. The node update runs the base step first and then the core hook, but
 * only when the node is a StoreyObjectNode.
 */
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
	abstract class StoreyObjectNodeProjectAdapter : ArchNodeBaseProjectAdapter
	{
		protected StoreyObjectNodeProjectAdapter(StoreyObjectNode node)
		{
			_Owner = node;
		}

		protected StoreyObjectNode _Owner;

		protected Matrix3d GetTfm()
		{
			return ArchitectAdapter.GetTfm(_Owner);
		}

		public sealed override object GetEntityProperty(IDbEntity dbEntity, string propertyName)
		{
			object objectValue;
			// dbEntity.Entity can be null, for instance from a disposed DbEntityArchAdapter, so
			// any override must cope with a null entity.
			var propIsProcessedInSubClass = GetObjectProperty(
				dbEntity.Entity, propertyName, out objectValue);

			if (propIsProcessedInSubClass)
			{
				return objectValue;
			}

			return base.GetEntityProperty(dbEntity, propertyName);
		}

		public sealed override void SetEntityProperty(IDbEntity dbEntity, string propertyName, object nodeValue)
		{
			var propIsProcessedInSubClass = SetObjectProperty(
				dbEntity.Entity, propertyName, nodeValue);

			if (propIsProcessedInSubClass)
			{
				return;
			}

			base.SetEntityProperty(dbEntity, propertyName, nodeValue);
		}

		public sealed override void UpdateProjectNodeFromEntity(IDbEntity dbEntity, ArchNodeBase node)
		{
			base.UpdateProjectNodeFromEntity(dbEntity, node);

			var storeyNode = node as StoreyObjectNode;
			if (storeyNode != null)
			{
				UpdateProjectNodeFromEntityCore(dbEntity.Entity, storeyNode);
			}
		}

		protected virtual bool SetObjectProperty(McEntity entity, string propertyName, object nodeValue)
		{
			// By default the hooks claim nothing, so every property falls back to the base
			// accessors.
			return false;
		}

		protected virtual bool GetObjectProperty(McEntity entity, string propertyName, out object objectValue)
		{
			objectValue = null;
			return false;
		}

		protected virtual void UpdateProjectNodeFromEntityCore(McEntity entity, StoreyObjectNode node)
		{

		}
	}
}
