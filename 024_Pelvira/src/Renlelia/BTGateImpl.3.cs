/*
 * Implements BTGate by passing object lookup, creation and type queries to McObjectManager, and
 * kind checks to McNativeGate. Its serialization hooks give an object id to an
 * McSerializationContext when the streaming context carries one. On reading, the id is replaced
 * only if IsDwgSerialize also holds.
 */
using System;

namespace Renlelia
{
    internal class BTGateImpl : BTGate
    {
        public override Pelvira.McObject GetObject(Pelvira.McObjectId id)
        {
            return Pelvira.DatabaseServices.McObjectManager.GetObject(id);
        }
        public override Pelvira.McObject Create(Guid clid)
        {
            return Pelvira.DatabaseServices.McObjectManager.Create(clid);
        }

        public override void McObjectIdOnSerializedMethod(ref Pelvira.McObjectId id,
            System.Runtime.Serialization.StreamingContext context)
        {
            // If context.Context is not an McSerializationContext, the `as` cast yields null, so
            // the id is not written and no exception is raised.
            var d2000Context = context.Context as Pelvira.CustomObjectBase.Serialization.McSerializationContext;
            if (d2000Context != null)
            {
                d2000Context.OnWriteID(id);
            }
        }

        public override void McObjectIdOnDeserializedMethod(ref Pelvira.McObjectId id,
            System.Runtime.Serialization.StreamingContext context)
        {
            var d2000Context = context.Context as Pelvira.CustomObjectBase.Serialization.McSerializationContext;
            // Both checks must pass; otherwise the ref id keeps the value it had before the call.
            if (Pelvira.CustomObjectBase.Serialization.McSerializationContext.IsDwgSerialize(context) &&
                d2000Context != null)
            {
                d2000Context.OnReadID(out id);
            }
        }

        public override Guid QueryObjectTypeID(Pelvira.McObjectId id)
        {
            return Pelvira.DatabaseServices.McObjectManager.QueryObjectTypeID(id);
        }

        public override Type QueryObjectType(Pelvira.McObjectId id)
        {
            return Pelvira.DatabaseServices.McObjectManager.QueryObjectType(id);
        }

        public override bool QuickKindOf(Pelvira.McObjectId id, Guid TypeID)
        {
            return Pelvira.AplicationServices.McNativeGate.QuickKindOf(id, TypeID);
        }
    }
}
