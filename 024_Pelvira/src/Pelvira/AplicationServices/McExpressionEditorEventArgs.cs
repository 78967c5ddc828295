/*
 * Holds a disposable wrapper for a native report-manager pointer, plus three event argument types
 * for an expression editor. The first carries object ids that a handler may supply. The second
 * carries a fixed object id and a property dictionary that a handler may supply. The third carries
 * an expression, its attached objects and a message that a handler may set. Each settable value
 * starts null and is stored by reference, not copied.
 */
using System;
using System.Collections.Generic;

internal partial class ReportManagerHandle : IDisposable {
  public unsafe IMcReportManager* ReportManager;

  private void Destroy() {
    wuq();
  }

  public static unsafe implicit operator IMcReportManager*(ReportManagerHandle handle) {
    return handle.ReportManager;
  }

  /// <summary>
  /// Both branches make the same wuq call, so explicit disposal and Dispose(false) clean up alike.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    if (disposing) {
      Destroy();
    } else {
      wuq();
    }
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }
}

namespace Pelvira.AplicationServices {
public class McExpressionEditorObjectsSelectingEventArgs : EventArgs {
  private IEnumerable<McObjectId> m_objectIds;

  public McExpressionEditorObjectsSelectingEventArgs() {
    m_objectIds = null;
  }


  public IEnumerable<McObjectId> ObjectIds {
    get {
      return m_objectIds;
    }
    set {
      m_objectIds = value;
    }
  }

};
} // namespace Multicad.AplicationServices

namespace Pelvira.AplicationServices {
public class McExpressionEditorPropertiesSelectingEventArgs : EventArgs {
  private McObjectId m_objectId;
  private Dictionary<string, object> m_properties;

  public McExpressionEditorPropertiesSelectingEventArgs(McObjectId objectId) {
    m_objectId = objectId;
    m_properties = null;
  }


  public McObjectId ObjectId {
    get {
      return m_objectId;
    }
  }

  public Dictionary<string, object> Properties {
    get {
      return m_properties;
    }
    set {
      m_properties = value;
    }
  }

};
} // namespace Multicad.AplicationServices

namespace Pelvira.AplicationServices {
public class McExpressionEditorExpressionValidatingEventArgs : EventArgs {
  private string m_expression;
  private Dictionary<string, McObjectId> m_attachedObjects;
  private string m_message;

  public McExpressionEditorExpressionValidatingEventArgs(string expression, Dictionary<string, McObjectId> attachedObjects) {
    m_expression = expression;
    // A null dictionary becomes a new empty one, so AttachedObjects is never null. A non-null
    // dictionary is stored by reference, so later changes by the caller show through.
    m_attachedObjects = ((attachedObjects != null) ? attachedObjects : new Dictionary<string, McObjectId>());
    m_message = null;
  }


  public string Expression {
    get {
      return m_expression;
    }
  }

  public Dictionary<string, McObjectId> AttachedObjects {
    get {
      return m_attachedObjects;
    }
  }

  public string Message {
    get {
      return m_message;
    }
    set {
      m_message = value;
    }
  }

};
} // namespace Multicad.AplicationServices
