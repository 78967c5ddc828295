using System;
using System.Runtime.Serialization;
using Pelvira.DatabaseServices;
using Pelvira.Engine;

namespace Pelvira.CustomObjectBase
{
  // The custom object's half: the engine object made for it, and the opening for changes.
  public partial class McCustomBase
  {
    /// <summary>Makes the engine object of the custom object (not yet in any document).</summary>
    protected McCustomBase()
    {
      EnsureNative();
    }

    /// <summary>Makes the engine object of the custom object if it has none (one made by deserialization).</summary>
    internal unsafe void EnsureNative()
    {
      if (GetIntPtr() != null)
        return;
      DrawingObject native = new DrawingObject(this, GetTypeID(GetType()));
      m_pPtr = (IMcObject*)native.Native;
    }

    /// <summary>
    /// Ends a deserialization: an object that stood for a real one hands the event on to it;
    /// else the entity properties saved with the object (layer, colour, line type ...) are put on
    /// its entity.
    /// </summary>
    internal void OnDeserializedInternalMethod(StreamingContext context)
    {
      EnsureNative();
      if (m_saver == null || m_saver.CheckAndRiseSerializedEvent(context))
        return;
      m_saver.m_pParent = new WeakReference(this);
      m_saver.RestoreProperties();
    }

    internal unsafe DrawingObject Native
    {
      get { return EngineObject.FromNative(GetIntPtr()) as DrawingObject; }
    }

    /// <summary>Opens the object for changes of every kind; false if it was erased.</summary>
    public override bool TryModify()
    {
      return TryModify(false);
    }

    /// <summary>Opens the object for changes of every kind (silently: no undo mark of its own); false if it was erased.</summary>
    public bool TryModify(bool silent)
    {
      DrawingObject native = Native;
      if (native == null || native.Erased)
        return false;
      TryModify(uint.MaxValue);
      return true;
    }

    /// <summary>Records the kinds of change (McDbObject.ObjChangesType bits) about to be made: the object is modified until it is updated.</summary>
    public virtual void TryModify(uint changesMask)
    {
      McDbEntity entity = DbEntity;
      if (entity != null)
        entity.SetModified(true);
    }
  }
}
