/*
 * Disposable holder for a native project-control pointer. The pointer starts null and is returned
 * as stored, with no lazy query, and disposing through either path ends in the same wvg call.
 */
using System;

namespace Pelvira.Projects {
public partial class McProjectCtrl : IDisposable {
  internal unsafe global::IMcProjectCtrl* m_pCtrl;

  public unsafe McProjectCtrl() {
    m_pCtrl = null;
  }

  internal unsafe global::IMcProjectCtrl* GetImpObj() {
    return m_pCtrl;
  }

  private void Destroy() {
    wvg();
  }

  protected virtual void Dispose(bool disposing) {
    if (disposing) {
      Destroy();
    } else {
      wvg();
    }
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }
};
} // namespace Multicad.Projects
