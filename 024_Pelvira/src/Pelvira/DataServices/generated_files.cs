/*
 * Support types for the wrappers. Masks gives ElementFilter its criterion bits. Each handle class
 * holds a typed native pointer, hands it out through an implicit conversion, and releases it
 * through the shared dispose pattern. McCalculator is the base of the calculator chain: GetImpObj
 * turns GetIntPtr into a cached IMcCalculator pointer using a short-lived CalculatorHandle, and
 * mcs_reset drops that cache.
 */
using System;

/// <summary>
/// Bit values used by ElementFilter. Values 4, 16 and 32 are not used, and IncludeSubfolders reads
/// 64 by shifting right by 6.
/// </summary>
internal enum Masks {
    dataType = 1,
    id = 2,
    parentID = 8,
    subfolders = 64
}
//===============================================
internal partial class XmlPropertySourceHandle : IDisposable
{
  public unsafe IMcMgdXmlPropertySrc *Native;
  private void DisposeNative() {
    this.ReleaseNative();
  }
  /// <summary>
  /// Returns Native as it is. A null handle throws NullReferenceException when the field is read.
  /// </summary>
  public static unsafe implicit operator IMcMgdXmlPropertySrc *(XmlPropertySourceHandle handle) {
    return handle.Native;
  }
  protected virtual void Dispose(bool disposing) {
    if (disposing) {
      this.DisposeNative();
    } else {
      this.ReleaseNative();
    }
  }
  public void Dispose() {
    this.Dispose(true);
    GC.SuppressFinalize(this);
  }
  ~XmlPropertySourceHandle() {
    this.Dispose(false);
  }
}

namespace Pelvira.DataServices {
    using Pelvira.Runtime;
    
    public partial class McNetDBElementFilterCtrl: IDisposable
    {
      internal unsafe McDBElementFilterCtrl *m_pNative;
      /// <summary>
      /// Set to false by the constructor.
      /// </summary>
      internal bool m_bAddRef;
      internal unsafe McNetDBElementFilterCtrl(McDBElementFilterCtrl *pNative) {
        this.m_pNative = pNative;
        this.m_bAddRef = false;
      }
      internal unsafe McDBElementFilterCtrl *GetImpObj() { return this.m_pNative; }
      private void DisposeNative() {
        this.ReleaseNative();
      }
      protected virtual void Dispose(bool disposing) {
        if (disposing) {
          this.DisposeNative();
        } else {
          this.ReleaseNative();
        }
      }
      public void Dispose() {
        this.Dispose(true);
        GC.SuppressFinalize(this);
      }
      ~McNetDBElementFilterCtrl() {
        this.Dispose(false);
      }
      /// <summary>
      /// Two adjacent negative values.
      /// </summary>
      public enum CallbackModeEnum
      {
        onDragDropSimulationButton = -7778,
        isDragDropSimulationButton = -7777
      }
    }
}

namespace Pelvira.DataServices {

    using System;
    using System.ComponentModel;
    using Pelvira.Runtime;
    using Pelvira;

    public partial class McCalculator: McObject {
      [NonSerialized]
      internal unsafe IMcCalculator *m_pClass;
      /// <summary>
      /// Resolves once through a CalculatorHandle that is disposed at the end of the using block.
      /// Later calls return the cached pointer until mcs_reset nulls it.
      /// </summary>
      internal unsafe IMcCalculator *GetImpObj() {
        if (null == this.m_pClass) {
          using (CalculatorHandle handle = new CalculatorHandle((IUnknown *)this.GetIntPtr())) {
            this.m_pClass = (IMcCalculator *)handle;
          }
        }
        return this.m_pClass;
      }
      [EditorBrowsable(EditorBrowsableState.Never)]
      public override unsafe void mcs_reset(bool bCallFromDispose) {
        // Subclasses clear their own caches and then call this, so the whole chain is reset.
        this.m_pClass = null;
        base.mcs_reset(bCallFromDispose);
      }
    }
}

internal partial class CalculatorHandle : IDisposable
{
  public unsafe IMcCalculator *Native;
  private void DisposeNative() {
    this.ReleaseNative();
  }
  /// <summary>
  /// The conversion that GetImpObj relies on to pull the typed pointer out of the handle.
  /// </summary>
  public static unsafe implicit operator IMcCalculator *(CalculatorHandle handle) {
    return handle.Native;
  }
  protected virtual void Dispose(bool disposing) {
    if (disposing) {
      this.DisposeNative();
    } else {
      this.ReleaseNative();
    }
  }
  public void Dispose() {
    this.Dispose(true);
    GC.SuppressFinalize(this);
  }
  ~CalculatorHandle() {
    this.Dispose(false);
  }
}

internal partial class NetCalculatorHandle : IDisposable
{
  public unsafe IMcNetCalculator *Native;
  private void DisposeNative() {
    this.ReleaseNative();
  }
  /// <summary>
  /// Used by McNetCalculator.GetImpObj to extract its typed pointer.
  /// </summary>
  public static unsafe implicit operator IMcNetCalculator *(NetCalculatorHandle handle) {
    return handle.Native;
  }
  protected virtual void Dispose(bool disposing) {
    if (disposing) {
      this.DisposeNative();
    } else {
      this.ReleaseNative();
    }
  }
  public void Dispose() {
    this.Dispose(true);
    GC.SuppressFinalize(this);
  }
  ~NetCalculatorHandle() {
    this.Dispose(false);
  }
}

internal partial class GearGostCalculatorHandle : IDisposable
{
  public unsafe IMcGearGOSTCalculator *Native;
  private void DisposeNative() {
    this.ReleaseNative();
  }
  /// <summary>
  /// Used by McGearAnlNetCalculator.GetImpObj to extract its typed pointer.
  /// </summary>
  public static unsafe implicit operator IMcGearGOSTCalculator *(GearGostCalculatorHandle handle) {
    return handle.Native;
  }
  protected virtual void Dispose(bool disposing) {
    if (disposing) {
      this.DisposeNative();
    } else {
      this.ReleaseNative();
    }
  }
  public void Dispose() {
    this.Dispose(true);
    GC.SuppressFinalize(this);
  }
  ~GearGostCalculatorHandle() {
    this.Dispose(false);
  }
}

internal partial class CalculatorManagerHandle : IDisposable
{
  public unsafe IMcCalculatorManager *Native;
  private void DisposeNative() {
    this.ReleaseNative();
  }
  /// <summary>
  /// Used by CalculatorManager.GetImpObj to extract its typed pointer.
  /// </summary>
  public static unsafe implicit operator IMcCalculatorManager *(CalculatorManagerHandle handle) {
    return handle.Native;
  }
  protected virtual void Dispose(bool disposing) {
    if (disposing) {
      this.DisposeNative();
    } else {
      this.ReleaseNative();
    }
  }
  public void Dispose() {
    this.Dispose(true);
    GC.SuppressFinalize(this);
  }
  ~CalculatorManagerHandle() {
    this.Dispose(false);
  }
}
