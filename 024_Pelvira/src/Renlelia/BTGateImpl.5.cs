/*
 * Implements BTGate by passing object lookup, creation and type queries on to McObjectManager or
 * McNativeGate. It also routes McObjectId serialization through an McSerializationContext. Each
 * forwarding method stores the result and then calls GC.KeepAlive(this), so the gate stays
 * reachable until the static call has returned.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase.Serialization;
using Pelvira.DatabaseServices;
using McObject = Multicad.McObject;

namespace Renlelia
{
    internal class BTGateImpl : BTGate
    {
        public override McObject GetObject (Pelvira.McObjectId id)
        {
            McObject retValue = McObjectManager.GetObject (id);
            GC.KeepAlive ((object) this);
            return retValue;
        }


        public override McObject Create (Guid clid)
        {
            McObject retValue = McObjectManager.Create (clid);
            GC.KeepAlive ((object) this);
            return retValue;
        }


        /// <summary>
        /// Writes the id only when the streaming context carries an McSerializationContext; with
        /// any other context the method does nothing.
        /// </summary>
        public override void McObjectIdOnSerializedMethod (ref Pelvira.McObjectId id, StreamingContext context)
        {
            McSerializationContext sc = context.Context as McSerializationContext;
            if (sc != null)
            {
                sc.OnWriteID (id);
            }
        }


        /// <summary>
        /// Reads the id back only when IsDwgSerialize(context) holds and an McSerializationContext
        /// is present; otherwise id keeps the value it came in with.
        /// </summary>
        public override void McObjectIdOnDeserializedMethod (ref Pelvira.McObjectId id, StreamingContext context)
        {
            McSerializationContext sc = context.Context as McSerializationContext;
            if (McSerializationContext.IsDwgSerialize (context) && sc != null)
            {
                sc.OnReadID (out id);
            }
        }


        public override Guid QueryObjectTypeID (Pelvira.McObjectId id)
        {
            Guid retValue = McObjectManager.QueryObjectTypeID (id);
            GC.KeepAlive ((object) this);
            return retValue;
        }


        public override Type QueryObjectType (Pelvira.McObjectId id)
        {
            Type retValue = McObjectManager.QueryObjectType (id);
            GC.KeepAlive ((object) this);
            return retValue;
        }


        /// <summary>
        /// U1 returns the bool as a single byte.
        /// </summary>
        [return: MarshalAs (UnmanagedType.U1)]
        public override bool QuickKindOf (Pelvira.McObjectId id, Guid TypeID)
        {
            bool retValue = McNativeGate.QuickKindOf (id, TypeID);
            GC.KeepAlive ((object) this);
            return retValue;
        }
    }
}
