/*
 * Defines the component base HistoryItem and the status model for its errors. StatusInfoData holds
 * a list of InfoRecord entries, each with a severity, a description and optional healing actions.
 * It derives one overall severity from them, where Error outranks Warning and Warning outranks Ok.
 * Native error info is copied record by record through setFromNativeInfo. The second part caches
 * the native IMc3dHistoryItem pointer, which mcs_reset clears before chaining to McEntity.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Runtime.ConstrainedExecution;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

using Pelvira.Geometry;
using Pelvira.DatabaseServices;

namespace Pelvira.Mc3D
{
  /// <summary>
  /// Base class for all components
  /// </summary>
  public partial class HistoryItem : McEntity
  {
    /// <summary>
    /// Clears the cached native pointer so the next GetImpObj rebuilds it from GetIntPtr, then lets
    /// McEntity reset its own state.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override unsafe void mcs_reset([MarshalAs(UnmanagedType.U1)] bool bCallFromDispose)
    {
      m_pClass = null;
      base.mcs_reset(bCallFromDispose);
    }

    /// <summary>
    /// Returns the "depends on" objects
    /// </summary>
    public virtual List<McObjectId> GetDependsOn()
    {
      return GetDependsOn(true);
    }

    /// <summary>
    /// Check if the component can locally processes transformation operations
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool CanAcceptTransform()
    {
      return CanAcceptTransform(bSetAccepted: false);
    }

    public partial class StatusInfoData
    {
      /// <summary>
      /// Null means no records are loaded; NumRecords then gives 0 and Severity gives Ok, the same
      /// results as an empty list.
      /// </summary>
      public List<InfoRecord> Records;

      public StatusInfoData()
      {
        Records = null;
      }

      /// <summary>
      /// Replaces Records with a fresh list filled from native indices 0 through count - 1; a count
      /// of zero or less leaves an empty list, not null.
      /// </summary>
      internal unsafe void setFromNativeInfo(Mc3dHistItemErroInfo* nativeInfo)
      {
        int count = Module1.vwk(nativeInfo);
        Records = new List<InfoRecord>();
        int index = 0;
        if (0 < count)
        {
          do
          {
            InfoRecord item = new InfoRecord(nativeInfo, index);
            Records.Add(item);
            index++;
          }
          while (index < count);
        }
      }

      internal unsafe StatusInfoData(Mc3dHistItemErroInfo* nativeInfo)
      {
        Records = null;
        setFromNativeInfo(nativeInfo);
      }

      /// <summary>
      /// Drops the list, so NumRecords returns 0 and Severity returns Ok until records are set
      /// again.
      /// </summary>
      public void Clear()
      {
        Records = null;
      }

      public int NumRecords
      {
        get
        {
          List<InfoRecord> records = Records;
          int result;
          if (records != null)
          {
            result = records.Count;
          }
          else
          {
            result = 0;
          }
          return result;
        }
      }

      /// <summary>
      /// True only when no record is Error or Warning; each of these three flags rescans Records
      /// through Severity.
      /// </summary>
      public bool IsOk
      {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
          return (byte)((Severity == ErrorSeverity.Ok) ? 1 : 0) != 0;
        }
      }

      public bool IsError
      {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
          return (byte)((Severity == ErrorSeverity.Error) ? 1 : 0) != 0;
        }
      }

      public bool IsWarning
      {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
          return (byte)((Severity == ErrorSeverity.Warning) ? 1 : 0) != 0;
        }
      }

      /// <summary>
      /// Scans in order and returns Error at the first Error record; otherwise it returns Warning
      /// if any record was Warning, else Ok. Example: Ok, Warning, Error returns Error at index 2;
      /// Ok, Warning returns Warning; a null or empty list returns Ok.
      /// </summary>
      public ErrorSeverity Severity
      {
        get
        {
          List<InfoRecord> records = Records;
          if (records == null)
          {
            return ErrorSeverity.Ok;
          }
          bool hasWarning = false;
          int index = 0;
          if (0 < records.Count)
          {
            do
            {
              if (Records[index].Severity == ErrorSeverity.Error)
              {
                return ErrorSeverity.Error;
              }
              bool warningSoFar;
              if (Records[index].Severity == ErrorSeverity.Warning)
              {
                warningSoFar = true;
              }
              else
              {
                warningSoFar = hasWarning;
              }
              hasWarning = warningSoFar;
              index++;
            }
            while (index < Records.Count);
            if (hasWarning)
            {
              return ErrorSeverity.Warning;
            }
          }
          return ErrorSeverity.Ok;
        }
      }

      /// <summary>
      /// Information about history item errors
      /// </summary>
      public partial class InfoRecord
      {
        public string Description;

        /// <summary>
        /// Severity level of error
        /// </summary>
        public ErrorSeverity Severity;

        /// <summary>
        /// A list of applicable healing operation and related arguments
        /// </summary>
        public List<HealingAction> HealingActions;

        /// <summary>
        /// Stores the list reference as given, so later changes to that list show through
        /// HealingActions.
        /// </summary>
        public InfoRecord(ErrorSeverity Severity, string Description, List<HealingAction> HealingActions)
        {
          this.Severity = Severity;
          this.Description = Description;
          this.HealingActions = HealingActions;
        }

        public InfoRecord(ErrorSeverity Severity, string Description)
        {
          this.Severity = Severity;
          this.Description = Description;
          HealingActions = null;
        }

        public InfoRecord(ErrorSeverity Severity)
        {
          this.Severity = Severity;
          Description = null;
          HealingActions = null;
        }

        public InfoRecord()
        {
          Severity = ErrorSeverity.Ok;
          Description = null;
          HealingActions = null;
        }
      }
    }

    /// <summary>
    /// Error severity levels
    /// </summary>
    public enum ErrorSeverity
    {
      /// <summary>
      /// Severity compares these values with equality only, never by their numeric order.
      /// </summary>
      Ok,
      Warning,
      Error
    }

    /// <summary>
    /// Healing actions for error recovering
    /// </summary>
    [Flags]
    public enum HealingActionType
    {
      /// <summary>
      /// Values combine by bitwise OR, e.g. Delete | Edit is 0x3; Nothing is 0x0, the empty set.
      /// </summary>
      Nothing = 0x0,
      Delete = 0x1,
      Edit = 0x2,
      Redefine = 0x4
    }

    public struct HealingAction
    {
      /// <summary>
      /// Healing actions fir this history item
      /// </summary>
      public HealingActionType ApplicableActions;

      /// <summary>
      /// Dependence object id
      /// </summary>
      public McObjectId TargetObjectId;
    }
  }
}

namespace Pelvira.Mc3D
{
  public partial class HistoryItem
  {
    /// <summary>
    /// Typed native pointer cached by GetImpObj; derived classes declare their own m_pClass that
    /// hides this one, and each mcs_reset level clears its own.
    /// </summary>
    [NonSerialized]
    internal unsafe IMc3dHistoryItem* m_pClass;

    internal unsafe IMc3dHistoryItem* GetImpObj()
    {
      HistoryItemHandle handle;
      HistoryItemHandle handleToDispose = null;
      if (m_pClass == null)
      {
        handle = new HistoryItemHandle((IUnknown*)GetIntPtr());
        bool copied = false;
        try
        {
          handleToDispose = handle;
          m_pClass = (IMc3dHistoryItem*)handle;
          copied = true;
        }
        finally
        {
          // Runs only when the conversion threw; otherwise the handle is disposed after the typed
          // pointer is stored.
          if (!copied)
          {
            ((IDisposable)handleToDispose).Dispose();
          }
        }
        ((IDisposable)handle).Dispose();
      }
      // Later calls return the cached pointer without calling GetIntPtr until mcs_reset sets it
      // back to null.
      return m_pClass;
    }
  }
}
