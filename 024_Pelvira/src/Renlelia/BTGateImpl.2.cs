using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Pelvira.CustomObjectBase.Serialization;
namespace Renlelia
{
  /// <summary>
  /// Накладка для методов работы c классами RenleLia
  /// </summary>
  internal class BTGateImpl : BTGate
  {
    /// <summary>
    /// По Id дубликата создает класс-дубликат из базового проекта
    /// Данный метод необходимо перепределить для каждого нового проекта
    /// </summary>
    public override McObject GetObject(McObjectId id)
    {
      // Every lookup goes through McObjectManager; this class only forwards calls and keeps no
      // state.
      return McObjectManager.GetObject(id);
    }
    /// <summary>
    /// По Id класса создает класс-дубликат из базового проекта
    /// Данный метод необходимо перепределить для каждого нового проекта
    /// </summary>
    public override McObject Create(Guid clid)
    {
      return McObjectManager.Create(clid);
    }
    /// <summary>
    /// вызывается для товарища который сериализует объект
    /// </summary>
    public override void McObjectIdOnSerializedMethod(ref McObjectId id, StreamingContext context)
    {
      // Writing is skipped when the streaming context carries no McSerializationContext, so the id
      // is then not recorded in the stream.
      McSerializationContext mcContext = context.Context as McSerializationContext;
      if (mcContext != null)
        mcContext.OnWriteID(id);
    }
    /// <summary>
    /// вызывается для товарища который десериализует объект
    /// </summary>
    public override void McObjectIdOnDeserializedMethod(ref McObjectId id, StreamingContext context)
    {
      McSerializationContext mcContext = context.Context as McSerializationContext;
      // The stored id is read back only for DWG deserialization; for any other stream, or when the
      // context carries no McSerializationContext, id keeps the value it already had.
      if (McSerializationContext.IsDwgSerialize(context))
      {
        if (mcContext != null)
          mcContext.OnReadID(out id);
      }
    }
    /// <summary>
    /// Возвращает Id возможного класса Id объекта id
    /// </summary>
    public override Guid QueryObjectTypeID(McObjectId id)
    {
      return McObjectManager.QueryObjectTypeID(id);
    }
    /// <summary>
    /// Возвращает Тип возможного класса Id объекта id
    /// </summary>
    public override Type QueryObjectType(McObjectId id)
    {
      return McObjectManager.QueryObjectType(id);
    }
    /// <summary>
    /// The native result is marshalled as a one-byte value, so the override keeps this attribute to
    /// match how the base declares the boolean return.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool QuickKindOf(McObjectId id, Guid TypeID)
    {
      return McNativeGate.QuickKindOf(id, TypeID);
    }
  }
}
