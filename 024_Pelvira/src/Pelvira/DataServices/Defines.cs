/*
 * Wraps native database objects and describes how they are looked up. DbDataTypes holds integer
 * kind codes. ElementFilter and DialogOptions collect lookup settings, and ElementFilter marks
 * each criterion that has been set with a bit in m_Mask. DBTable, Document, Element,
 * ObjectContainerManager and Folder each hold a native pointer and free it through one
 * Dispose/finalizer pattern. The three fixed-size structs at the end reserve storage that only
 * native code reads. They copy and release that storage only through NativeMethods calls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace Pelvira.DataServices {
    using Pelvira.Runtime;

    /// <summary>
    /// Integer codes that tell element kinds apart. The values are neither contiguous nor in name
    /// order: VesselVerticalLeg is 308 and VesselVerticalProp is 309. Refer to a code by its field,
    /// never by its position. The fields are static readonly, not const, so callers read them at
    /// run time instead of copying the number in.
    /// </summary>
    public static class DbDataTypes {
      public static readonly int Default = 200;
      public static readonly int Arrays = 550;
      public static readonly int Sketch = 500;
      public static readonly int CellStyles = 570;
      public static readonly int Shaftcalc = 800;
      public static readonly int VesselShell = 316;
      public static readonly int VesselHead = 301;
      public static readonly int VesselRing = 302;
      public static readonly int VesselHatch = 303;
      public static readonly int VesselWindow = 304;
      public static readonly int VesselRestHorizontal = 305;
      public static readonly int VesselFlange = 306;
      public static readonly int VesselFlangePacking = 307;
      public static readonly int VesselVerticalProp = 309;
      public static readonly int VesselVerticalLeg = 308;
      public static readonly int VesselFitting = 310;
      public static readonly int VesselFittingExtra = 311;
      public static readonly int VesselAdapter = 312;
      public static readonly int VesselAssembly = 615;
      public static readonly int VesselOther = 330;
      public static readonly int VesselCalculation = 334;
      public static readonly int VesselPassage = 313;
      public static readonly int VesselBoss = 317;
      public static readonly int PipeFlange = 318;
      public static readonly int VesselBeam = 314;
      public static readonly int Dwg = 600;
      public static readonly int Table = 601;
      public static readonly int Bath = 645;
      public static readonly int RivetTemplates = 646;
      public static readonly int ObjTemplates = 647;
      public static readonly int Markers = 648;
      public static readonly int Templates = 649;
      public static readonly int Groups2 = 650;
      public static readonly int System = 630;
      public static readonly int Collection = 631;
      public static readonly int Pprproj = 632;
      public static readonly int Pprsign = 633;
      public static readonly int ObjWindow = 670;
      public static readonly int ObjWall = 671;
      public static readonly int ObjWallModifier = 672;
      public static readonly int ObjWallobject = 673;
      public static readonly int ObjObject = 674;
      public static readonly int ObjColumn = 675;
      public static readonly int ObjSlab = 677;
      public static readonly int ObjRoof = 678;
      public static readonly int ObjDoor = 680;
      public static readonly int Profiles = 725;
      public static readonly int Piles = 750;
      public static readonly int Craneaddon = 751;
      public static readonly int Cranegr = 752;
      public static readonly int Stamps = 806;
      public static readonly int Stamps2 = 807;
      public static readonly int Title = 809;
      public static readonly int NetConnector = 820;
      public static readonly int NetTrace = 821;
      public static readonly int NetEquipment = 822;
    }

    /// <summary>
    /// A set of lookup criteria. m_Mask records which criteria have been assigned. The value fields
    /// keep whatever they last held, even when their bit is off.
    /// </summary>
    public class ElementFilter {
      /// <summary>
      /// Bits come from Masks: 1 data type, 2 id, 8 folder, 64 include subfolders. Setters OR their
      /// bit in, so earlier bits survive.
      /// </summary>
      internal int m_Mask;
      internal long m_ID;
      internal int m_Class;
      internal int m_FolderId;
      /// <summary>
      /// Stored by reference, not copied, so later changes the caller makes to the collection show
      /// through the filter.
      /// </summary>
      internal ICollection<int> m_dataTypes;

      public static ElementFilter Create() {
        return new ElementFilter();
      }

      public ElementFilter() {
        this.Reset();
      }

      /// <summary>
      /// Only the mask is cleared. ID, DataType, FolderID and m_dataTypes keep their old values, so
      /// after Reset the getters still return them even though no criterion is marked.
      /// </summary>
      public void Reset() {
        this.m_Mask = 0;
      }

      public long ID {
        get {
          return this.m_ID;
        }
        // Assigning any value marks the id criterion, 0 included. There is no way to unmark it
        // except Reset, which clears every bit.
        set {
          this.m_ID = value;
          this.m_Mask = this.m_Mask | (int)Masks.id;
        }
      }

      public int DataType {
        get {
          return this.m_Class;
        }
        // Does not clear m_dataTypes. A single type and a list can therefore both be stored under
        // the same bit.
        set {
          this.m_Class = value;
          this.m_Mask = this.m_Mask | (int)Masks.dataType;
        }
      }

      /// <summary>
      /// m_Class becomes -1, so DataType reads -1 after this call. Passing null also drops a
      /// data-type bit set earlier through DataType. Example: DataType = 550 gives mask 1, then
      /// SetDataTypes(null) leaves m_Class at -1 and mask 0.
      /// </summary>
      public void SetDataTypes(ICollection<int> dataTypes) {
        this.m_Class = -1;
        this.m_dataTypes = dataTypes;
        int iMask = this.m_Mask | (int)Masks.dataType;
        this.m_Mask = iMask;
        if (dataTypes == null) {
          this.m_Mask = iMask & (int)~Masks.dataType;
        }
      }

      public int FolderID {
        get {
          return this.m_FolderId;
        }
        set {
          this.m_FolderId = value;
          this.m_Mask = this.m_Mask | (int)Masks.parentID;
        }
      }

      public bool IncludeSubfolders {
        get{
          // Shifting right by 6 isolates bit 64, Masks.subfolders. Example: mask 73 (64|8|1) >> 6
          // is 1, so the result is true.
          return (this.m_Mask >> 6 & 1) != 0;
        }
        set {
          if (value)
          {
            this.m_Mask = this.m_Mask | (int)Masks.subfolders;
          }
          else {
            // Clears only the subfolders bit. Bits for id, type and folder are kept.
            this.m_Mask = this.m_Mask & (int)~Masks.subfolders;
          }
        }
      }
    }

    /// <summary>
    /// A plain bag of settings. Reset returns each field to an empty string, false, 0 or null.
    /// </summary>
    public class DialogOptions {
      internal String m_rootFolder;
      internal String m_Caption;
      internal String m_PreselectionFolder;
      internal bool m_ShowEmptyFolders;
      internal bool m_CreateFolder;
      internal long m_SelectedID;
      internal ElementFilter m_ElementFilter;
      public DialogOptions() {
        this.Reset();
      }

      public void Reset() {
        this.m_rootFolder = String.Empty;
        this.m_Caption = String.Empty;
        this.m_PreselectionFolder = String.Empty;
        this.m_ShowEmptyFolders = false;
        this.m_CreateFolder = false;
        this.m_SelectedID = 0;
        // Left null here. The ElementsFlter getter creates a filter on the next read.
        this.m_ElementFilter = null;
      }

      public String RootFolder {
        get { return this.m_rootFolder; }
        set { this.m_rootFolder = value; }
      }
      
      public String Caption {
        get { return this.m_Caption; }
        set { this.m_Caption = value; }
      }

      public String SelectedFolderName {
        get { return this.m_PreselectionFolder; }
        set { this.m_PreselectionFolder = value; }
      }

      public bool ShowEmptyFolders {
        get { return this.m_ShowEmptyFolders; }
        set { this.m_ShowEmptyFolders = value; }
      }

      public bool CreateFolderIfNotExist {
        get { return this.m_CreateFolder; }
        set { this.m_CreateFolder = value; }
      }

      public long SelectedElementID {
        get { return this.m_SelectedID; }
        set { this.m_SelectedID = value; }
      }

      /// <summary>
      /// A read never returns null: when the field is null, a new filter with mask 0 is made and
      /// stored, so later reads get the same instance. Assigning null makes the next read create a
      /// fresh one.
      /// </summary>
      public ElementFilter ElementsFlter {
        get { 
          if (null==this.m_ElementFilter) {
            this.m_ElementFilter = new ElementFilter();
          }
          return this.m_ElementFilter;
        }
        set { this.m_ElementFilter = value; }
      }
    }

    /// <summary>
    /// Public fields with no initialisation, so both strings start as null and both ints as 0.
    /// </summary>
    public class DBTableColumnInfo {
      public String strName;
      public String strDesc;
      public int lRID_Description;
      public int lValueType;
      public DBTableColumnInfo() { }
    }

    public partial class DBTable: IDisposable {
      /// <summary>
      /// The thread id is handed to the native release call together with the pointer.
      /// </summary>
      internal UInt32 m_dwOwnerThreadID;
      internal unsafe IDBTable *m_pTable;

      /// <summary>
      /// Passes the pointer and owner thread to the native release, then nulls the pointer so later
      /// reads of m_pTable see null.
      /// </summary>
      private unsafe void ReleaseNative() {
        NativeMethods.ReleaseTable(this.m_pTable, this.m_dwOwnerThreadID);
        this.m_pTable = null;
      }
      private void DisposeNative() {
        this.ReleaseNative();
      }
      /// <summary>
      /// Both branches end in ReleaseNative, so an explicit Dispose and the finalizer release in
      /// the same way.
      /// </summary>
      protected virtual void Dispose(bool disposing) {
        if (disposing) {
          this.DisposeNative();
        } else {
          this.ReleaseNative();
        }
      }
      /// <summary>
      /// SuppressFinalize after the release keeps the finalizer from releasing a second time.
      /// </summary>
      public void Dispose() {
        this.Dispose(true);
        GC.SuppressFinalize(this);
      }
      /// <summary>
      /// Runs only when Dispose was never called. It reaches the same native release through
      /// Dispose(false).
      /// </summary>
      ~DBTable() {
        this.Dispose(false);
      }
    }

    public partial class Document: IDisposable {
      /// <summary>
      /// The numbers are not sequential: 2 has no name and Undefined is -1.
      /// </summary>
      public enum DocType { Text = 0, Binary = 1 , ObjContainer = 6, SystemInfo = 4, Header = 5, Undefined=-1, Preview=3 };
      internal UInt32 m_dwOwnerThreadID;
      internal unsafe IDBDocument *m_pDoc;
      /// <summary>
      /// Returns the raw pointer, which is null once ReleaseNative has run.
      /// </summary>
      internal unsafe IDBDocument *GetImpObj() { return this.m_pDoc; }

      private unsafe void ReleaseNative() {
        NativeMethods.ReleaseDocument(this.m_pDoc, this.m_dwOwnerThreadID);
        this.m_pDoc = null;
      }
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
      ~Document() {
        this.Dispose(false);
      }
    }

    public partial class Element: IDisposable {
      internal UInt32 m_dwOwnerThreadID;
      internal unsafe IDBElement *m_pElement;
      /// <summary>
      /// Queries the native element on every read. Nothing is cached.
      /// </summary>
      public unsafe bool IsObjectContainer { get { return NativeMethods.IsObjectContainer(this.m_pElement); } }
      internal unsafe IDBElement *GetImpObj() { return this.m_pElement; }

      private unsafe void ReleaseNative() {
        NativeMethods.ReleaseElement(this.m_pElement, this.m_dwOwnerThreadID);
        this.m_pElement = null;
      }
      private void DisposeNative() {
        this.ReleaseNative();
      }

      /// <summary>
      /// The text form of an element is its Name.
      /// </summary>
      public override String ToString() {
        return this.Name;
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
      ~Element() {
        this.Dispose(false);
      }
    }

    public partial class ObjectContainerManager  : IDisposable {
      /// <summary>
      /// The constructor sets neither field, so both start as null.
      /// </summary>
      internal Element m_element;
      internal unsafe IDBObjectContainer *m_pContainer;

      public ObjectContainerManager() {
      }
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
      ~ObjectContainerManager() {
        this.Dispose(false);
      }
    }

    public partial class Folder: IDisposable {
      internal UInt32 m_dwOwnerThreadID;
      internal unsafe IDBFolder *m_pFolder;
      /// <summary>
      /// Returns the raw pointer, which is null after release.
      /// </summary>
      internal unsafe IDBFolder *GetImpObj() { return this.m_pFolder; }

      private unsafe void ReleaseNative() {
        NativeMethods.ReleaseFolder(this.m_pFolder, this.m_dwOwnerThreadID);
        this.m_pFolder = null;
      }
      private void DisposeNative() {
        this.ReleaseNative();
      }

      /// <summary>
      /// The text form of a folder is its Name.
      /// </summary>
      public override String ToString() {
        return this.Name;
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
      ~Folder() {
        this.Dispose(false);
      }
    }
}
//------------------------------------------------
[StructLayout(LayoutKind.Sequential, Size = 8), MiscellaneousBits(0x40), DebugInfoInPDB, NativeCppClass]
public struct NativeValueHolder {
  /// <summary>
  /// Eight bytes that managed code never reads. Copies and releases go through native calls, not
  /// plain assignment.
  /// </summary>
  private Int64 __identifier;
  
  [SpecialName]
  public unsafe static void CopyValue(NativeValueHolder* target, NativeValueHolder* source) {
    // Copying is delegated to native code instead of being a bitwise struct copy.
    NativeMethods.AssignValueHolder(target, source);
  }
  
  [SpecialName]
  public unsafe static void ReleaseValue(NativeValueHolder* target) {
    NativeMethods.ReleaseValueHolder(target);
  }
}
/// <summary>
/// Size = 120 pads the struct to 120 bytes even though only one Int64 field is declared. The
/// remaining bytes are reached only by native code.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 120), NativeCppClass, MiscellaneousBits(0x41), DebugInfoInPDB]
internal struct SpcLeaderInfo {
  private Int64 storage;
  
  [SpecialName]
  public unsafe static void CopyLeader(SpcLeaderInfo* target, SpcLeaderInfo* source) {
    // Copies through native code so the whole 120-byte block is handled there.
    NativeMethods.AssignLeaderInfo(target, source);
  }
  
  [SpecialName]
  public unsafe static void ReleaseLeader(SpcLeaderInfo* target) {
    NativeMethods.ReleaseLeaderInfo(target);
  }
}
/// <summary>
/// Padded to 80 bytes by Size, with a single declared Int64. Copy and release go through native
/// code like the leader struct.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 80), NativeCppClass, MiscellaneousBits(0x41), DebugInfoInPDB]
internal struct SpcLeaderItemInfo {
  private Int64 storage;
  
  [SpecialName]
  public unsafe static void CopyItem(SpcLeaderItemInfo* target, SpcLeaderItemInfo* source) {
    NativeMethods.AssignLeaderItem(target, source);
  }
  
  [SpecialName]
  public unsafe static void ReleaseItem(SpcLeaderItemInfo* target) {
    NativeMethods.ReleaseLeaderItem(target);
  }
}
