using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase.Serialization;
using Pelvira.DatabaseServices;
/// <summary>  перекрытие доступа к объекту с учетом контекста сериализации</summary>
namespace Renlelia
{
    class BTGateImpl : BTGate
    {
        /// <summary>  возвращает объект по Id</summary>
        public override McObject GetObject(McObjectId id)
        {
            return McObjectManager.GetObject(id);
        }

        /// <summary>  создает объект по типу</summary>
        public override McObject Create(Guid clid)
        {
            return McObjectManager.Create(clid);
        }
        
        /// <summary>  метод "до сериализация" McObjectId </summary>
        public override void McObjectIdOnSerializedMethod(ref McObjectId id, StreamingContext context)
        {
            // записать в контекст
            McSerializationContext ctx = context.Context as McSerializationContext;
            // Records id only when the streaming context carries a McSerializationContext;
            // otherwise nothing is written.
            if (ctx != null)
                ctx.OnWriteID(id);
        }
        
        /// <summary>  метод "после десериализация" McObjectId</summary>
        public override void McObjectIdOnDeserializedMethod(ref McObjectId id, StreamingContext context)
        {
            // прочитать из контекста
            McSerializationContext ctx = context.Context as McSerializationContext;
            // Replaces id with the one stored in the context only during DWG serialization with a
            // McSerializationContext; otherwise id keeps its deserialized value.
            if (McSerializationContext.IsDwgSerialize(context) && ctx != null)
                ctx.OnReadID(out id);
        }
 
        /// <summary>  вызывает McObjectManager.QueryObjectTypeID(id)</summary>
        public override Guid QueryObjectTypeID(McObjectId id)
        {
            return McObjectManager.QueryObjectTypeID(id);
        }

        /// <summary>  вызывает McObjectManager.QueryObjectType(id)</summary>
        public override Type QueryObjectType(McObjectId id)
        {
            return McObjectManager.QueryObjectType(id);
        }

        /// <summary>
        /// The return value is marshalled as a one-byte boolean for native callers.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool QuickKindOf(McObjectId id, Guid TypeID)
        {
            return McNativeGate.QuickKindOf(id, TypeID);
        }
    }
}
