/*
 * Base adapter that moves named property values between a project node and an IDbEntity. Reads and
 * writes pass straight through to the entity's own property accessors. The two update hooks do
 * nothing here, and the synchronization list is every property name in the node's repository, so
 * subclasses supply any special handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvira.Architecture
{
	class ArchNodeBaseProjectAdapter
	{
		public virtual void SetEntityProperty(IDbEntity dbEntity, string propertyName, object nodeValue)
		{
			dbEntity.SetObjProperty(propertyName, nodeValue);
		}

		public virtual object GetEntityProperty(IDbEntity dbEntity, string propertyName)
		{
			return dbEntity.GetObjProperty(propertyName);
		}

		public virtual void UpdateEntityFromProjectNode(IDbEntity dbEntity, ArchNodeBase node)
		{
			
		}

		public virtual void UpdateProjectNodeFromEntity(IDbEntity dbEntity, ArchNodeBase node)
		{

		}

		public virtual List<string> GetPropertiesArrangedForSynchronization(ArchNodeBase propertySourceNode)
		{
			return propertySourceNode.NodeRepository.GetObjPropertyNames().ToList();
		}

		/// <summary>
		/// Succeeds on a direct type match, or when TTargetType is an enum and the value's runtime
		/// type is exactly that enum's underlying type. For example, a boxed int 2 becomes an
		/// int-backed enum, but a boxed long does not. Null for a reference type fails, and
		/// typedValue then holds default.
		/// </summary>
		protected bool TryCastValue<TTargetType>(object value, out TTargetType typedValue)
		{
			if (value is TTargetType)
			{
				typedValue = (TTargetType)value;
				return true;
			}

			var type = typeof(TTargetType);

			if (type.IsEnum && value != null && Enum.GetUnderlyingType(type) == value.GetType())
			{
				typedValue = (TTargetType)value;
				return true;
			}

			typedValue = default(TTargetType);
			return false;
		}
	}
}
