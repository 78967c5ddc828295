/*
 * Implements the abstract BTGate by forwarding object lookup, creation and type queries to
 * McObjectManager and McNativeGate, and by routing object-id serialization through the
 * McSerializationContext carried in the StreamingContext.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using MapiBaseTypes;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase.Serialization;
using Pelvira.DatabaseServices;

namespace Renlelia
{
	internal class BTGateImpl : BTGate
	{
		public override McObject GetObject(McObjectId id)
		{
			return McObjectManager.GetObject(id);
		}

		public override McObject Create(Guid clid)
		{
			return McObjectManager.Create(clid);
		}

		public override void McObjectIdOnSerializedMethod(ref McObjectId id, StreamingContext context)
		{
			McSerializationContext mcSerializationContext = context.Context as McSerializationContext;
			// If the context holds no McSerializationContext, nothing is written and the id is
			// left unchanged.
			bool flag = mcSerializationContext != null;
			if (flag)
			{
				mcSerializationContext.OnWriteID(id);
			}
		}

		public override void McObjectIdOnDeserializedMethod(ref McObjectId id, StreamingContext context)
		{
			McSerializationContext mcSerializationContext = context.Context as McSerializationContext;
			// The id is replaced from the context only when IsDwgSerialize accepts the context and
			// it holds an McSerializationContext; otherwise the id keeps its normally deserialized
			// value.
			bool flag = McSerializationContext.IsDwgSerialize(context) && mcSerializationContext != null;
			if (flag)
			{
				mcSerializationContext.OnReadID(out id);
			}
		}

		public override Guid QueryObjectTypeID(McObjectId id)
		{
			return McObjectManager.QueryObjectTypeID(id);
		}

		public override Type QueryObjectType(McObjectId id)
		{
			return McObjectManager.QueryObjectType(id);
		}

		/// <summary>
		/// Marshals the result as a one-byte boolean.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool QuickKindOf(McObjectId id, Guid TypeID)
		{
			return McNativeGate.QuickKindOf(id, TypeID);
		}

		public BTGateImpl()
		{
		}
	}
}
