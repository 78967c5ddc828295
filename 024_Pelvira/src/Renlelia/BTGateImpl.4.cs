/*
 * Implements BTGate by forwarding object lookup, creation and type queries to McObjectManager, and
 * kind checks to McNativeGate. The two serialization hooks move object ids through an
 * McSerializationContext when the StreamingContext carries one.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Renlelia
{
    class BTGateImpl : BTGate
    {
        public override Pelvira.McObject GetObject(Pelvira.McObjectId id)
        {
            return Pelvira.DatabaseServices.McObjectManager.GetObject(id);
        }

        public override Pelvira.McObject Create(Guid clid)
        {
            return Pelvira.DatabaseServices.McObjectManager.Create(clid);
        }

        /// <summary>
        /// Only records the id when context.Context is an McSerializationContext. With any other
        /// context nothing happens, and id is never changed here.
        /// </summary>
        public override void McObjectIdOnSerializedMethod(ref Pelvira.McObjectId id, StreamingContext context)
        {
            Pelvira.CustomObjectBase.Serialization.McSerializationContext mcContext = context.Context as Pelvira.CustomObjectBase.Serialization.McSerializationContext;
            if (mcContext != null)
            {
                mcContext.OnWriteID(id);
            }
        }

        /// <summary>
        /// Replaces id through OnReadID only when IsDwgSerialize accepts the context and the
        /// context is an McSerializationContext. In every other case id keeps the value it already
        /// had.
        /// </summary>
        public override void McObjectIdOnDeserializedMethod(ref Pelvira.McObjectId id, StreamingContext context)
        {
            Pelvira.CustomObjectBase.Serialization.McSerializationContext mcContext = context.Context as Pelvira.CustomObjectBase.Serialization.McSerializationContext;
            if (Pelvira.CustomObjectBase.Serialization.McSerializationContext.IsDwgSerialize(context))
            {
                if (mcContext != null)
                {
                    mcContext.OnReadID(out id);
                }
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
