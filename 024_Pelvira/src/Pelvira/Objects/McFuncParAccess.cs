/*
 * Declares the view and display flag values for parametric parts and the managed
 * McParametricObject wrapper around a native IMcStdPart. GetImpObj looks up the interface pointer
 * through a temporary StdPartHandle and caches it in m_pClass. mcs_reset clears that cache, so the
 * next GetImpObj call looks the pointer up again. The Public and Protected value collections are
 * created on first access, then reused, and each is bound to this object with its own visibility
 * flag.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Mc3D;

namespace Pelvira.Objects
{
  #region class McParametricObject

  public partial class McParametricObject : McCdEntity, I3dQueryable
  {
    #region Constants

    public enum VidType
    {
      Simple = 0xF0,
      WithAspect = 0x200,
      Hidden = 0x100,
      Dimension = 0x900
    } ;

    public enum ViewType
    {
      CodirectX = 0x40000,
      CodirectY = 0x100000,
      ContrDirectX = 0x80000,
      ContrDirectY = 0x200000,
      Back = 0x400000,
      Front = 0x20000,
      In_ZY = 0x10000,
      /// <summary>
      /// Covers every direction bit from 0x10000 to 0x800000, so masking a flag with it keeps only
      /// the view part.
      /// </summary>
      ViewTypeFilter = 0xFF0000,
      // The views of a part that 008 names: none, the four sides along the axes, the section and a
      // 3D view.
      Undefined = 0,
      /// <summary>
      /// These names are aliases, so Left and CodirectX are the same value and compare equal.
      /// </summary>
      Left = CodirectX,
      Right = ContrDirectX,
      Top = CodirectY,
      Bottom = ContrDirectY,
      Section = In_ZY,
      View3d = 0x800000
    } ;

    #endregion Constants

    #region Properties

    [NonSerialized]
    internal unsafe IMcStdPart* m_pClass;

    public ExValueCollection m_Public;
    public ExValueCollection m_Protected;
    public Pelvira.Mc3D.SolidBody m__pCachedSolidBody;

    #endregion Properties

    #region Methods

    internal unsafe McParametricObject(IMcStdPart* p)
      : base((IMcCdEntity*) p)
    {
    }

    internal unsafe IMcStdPart* GetImpObj()
    {
      if (m_pClass == null)
      {
        // The handle serves only to obtain the pointer, and finally disposes it right after the
        // conversion, even if the conversion throws.
        StdPartHandle object_provider = new StdPartHandle((IUnknown *)GetIntPtr());
        try
        {
          m_pClass = (IMcStdPart *)object_provider;
        }
        finally
        {
          object_provider.Dispose();
        }
      }
      return m_pClass;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public override unsafe void mcs_reset(bool bCallFromDispose)
    {
      // Clearing the cache first makes the next GetImpObj call look up the pointer again from
      // GetIntPtr.
      m_pClass = null;
      base.mcs_reset(bCallFromDispose);
    }

    public ExValueCollection Public
    {
      get
      {
        if (m_Public == null)
        {
          // True marks the public collection and Protected passes false, and each is created at
          // most once per object.
          m_Public = new ExValueCollection(this, true);
        }
        return m_Public;
      }
    }

    public ExValueCollection Protected
    {
      get
    {
      if (m_Protected == null)
    {
          m_Protected = new ExValueCollection(this, false);
        }
        return m_Protected;
      }
    }


    [return: MarshalAs(UnmanagedType.U1)]
    public bool CallMethod(string methodName)
    {
      // Passes null for the arguments to the two-argument overload.
      return CallMethod(methodName, null);
    }

    public static unsafe string ViewTypeToString(ViewType viewType)
    {
      // The enum's int value goes to VidFlag2StringDyn, and PtrToString turns its GetString result
      // into a managed string.
      return Module1.PtrToString(Module1.VidFlag2StringDyn((int) viewType).GetString());
    }

    #endregion Methods
  } ;

  #endregion class McParametricObject
}

#region class StdPartHandle

internal unsafe partial class StdPartHandle : IDisposable
{
  public IMcStdPart* Pointer;

  private void DisposeHandle()
  {
    ReleaseHandle();
  }

  public static implicit operator IMcStdPart*(StdPartHandle handle)
  {
    return handle.Pointer;
  }

  [HandleProcessCorruptedStateExceptions]
  protected virtual void Dispose(bool disposing)
  {
    if (disposing)
    {
      DisposeHandle();
    }
    else
    {
      ReleaseHandle();
    }
  }

  public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
  }
}

#endregion class StdPartHandle
