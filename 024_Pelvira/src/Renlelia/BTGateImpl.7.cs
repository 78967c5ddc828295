/*
 * Connects the object base's gate to the object manager: lookup, creation and type queries forward
 * to McObjectManager, kind checks go to McNativeGate, and the id serialization hooks pass ids
 * through a McSerializationContext carried in the streaming context.
 */
using System;
using System.Runtime.Serialization;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.CustomObjectBase.Serialization;
using Pelvira.AplicationServices;

namespace Renlelia
{
	class BTGateImpl : Pelvira.CustomObjectBase.Internal.BTGate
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
			McSerializationContext serContext = context.Context as McSerializationContext;
			// Ids are written only when the context carries a McSerializationContext; otherwise
			// nothing happens.
			if (serContext != null)
			{
				serContext.OnWriteID(id);
			}
		}

		public override void McObjectIdOnDeserializedMethod(ref McObjectId id, StreamingContext context)
		{
			McSerializationContext serContext = context.Context as McSerializationContext;
			// Reading also needs DWG serialization; otherwise id keeps the value it already had.
			if (McSerializationContext.IsDwgSerialize(context) && serContext != null)
			{
				serContext.OnReadID(out id);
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

		public override bool  QuickKindOf(McObjectId id, Guid TypeID)
		{
			return McNativeGate.QuickKindOf(id, TypeID);
		}
	}
}
