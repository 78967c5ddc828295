/*
 * Managed wrappers over native calculator, control and notebook interfaces, plus plain data
 * holders for formatted text. The three calculator classes all follow one pattern. GetImpObj
 * resolves a typed interface pointer from GetIntPtr on first use and caches it in that class's own
 * m_pClass, and mcs_reset clears the cache before chaining to the base. The callback and service
 * wrappers hold a pointer to a native control, and their Dispose paths all funnel into
 * ReleaseNative. MTextSimpleChunk keeps a bit set of which formatting values were explicitly
 * changed.
 */
using System;
using Microsoft.VisualC;

using Pelvira.DataServices;
using Pelvira.Symbols;
using Pelvira;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Pelvira.Runtime;
using Pelvira.Symbols.Specification;

//*************************************************
namespace Pelvira.DataServices {
    public class McNetCalculator : McCalculator {
      [NonSerialized]
      internal unsafe IMcNetCalculator* m_pClass;
      public McNetCalculator() { }
      /// <summary>
      /// Gives p to the base as IMcCalculator*. This level's m_pClass stays null until GetImpObj
      /// resolves it.
      /// </summary>
      internal unsafe McNetCalculator(IMcNetCalculator* p) : base((IMcCalculator*)p) { }
      //
      internal unsafe IMcNetCalculator* GetImpObj() {
        // First call: GetIntPtr is wrapped in a handle, converted through its implicit operator
        // and cached. The handle is disposed when the using block ends, but the raw pointer stays
        // in m_pClass.
        if (null == m_pClass)
        using (var handle = new NetCalculatorHandle((IUnknown*)GetIntPtr())) m_pClass = (IMcNetCalculator*)handle;
        return m_pClass;
      }
      [EditorBrowsable(EditorBrowsableState.Never)]
      public override unsafe void mcs_reset(bool bCallFromDispose) {
        // Clears this level's cache first so the next GetImpObj resolves again. The base then
        // clears its own.
        m_pClass = null;
        base.mcs_reset(bCallFromDispose);
      }
    }
}//------------------------------
namespace Pelvira.DataServices {
    /// <summary>
    /// A third level with its own m_pClass. Its GetImpObj hides, not overrides,
    /// McNetCalculator.GetImpObj, so a call through a base-typed reference runs the base version.
    /// </summary>
    public class McGearAnlNetCalculator:McNetCalculator {
      [NonSerialized]
      internal unsafe IMcGearGOSTCalculator* m_pClass;
      internal unsafe IMcGearGOSTCalculator* GetImpObj() {
      if (null == m_pClass)
        using (var handle = new GearGostCalculatorHandle((IUnknown*)GetIntPtr())) m_pClass = (IMcGearGOSTCalculator*)handle;
        return m_pClass;
      }
      [EditorBrowsable(EditorBrowsableState.Never)]
      public override unsafe void mcs_reset(bool bCallFromDispose) {
        // The reset chain clears three caches in order: this class, McNetCalculator, then
        // McCalculator.
        m_pClass = null;
        base.mcs_reset(bCallFromDispose);
      }
    }
}//----------------------
namespace Pelvira.DataServices {
    /// <summary>
    /// The same lazy-resolve and reset pattern, applied directly on McObject.
    /// </summary>
    public class CalculatorManager : McObject {
      [NonSerialized]
      internal unsafe IMcCalculatorManager* m_pClass;
      internal unsafe IMcCalculatorManager* GetImpObj() {
      if (null == m_pClass)
        using (var handle = new CalculatorManagerHandle((IUnknown*)GetIntPtr())) m_pClass = (IMcCalculatorManager*)handle;
        return m_pClass;
      }
      [EditorBrowsable(EditorBrowsableState.Never)]
      public override unsafe void mcs_reset(bool bCallFromDispose) {
        m_pClass = null;
        base.mcs_reset(bCallFromDispose);
      }
    }
}//------------------------
namespace Pelvira.Symbols {
    namespace Specification {
        /// <summary>
        /// Holds a pointer to a native tree control. Release only nulls the pointer, so this
        /// wrapper never frees the control.
        /// </summary>
        public class McSpecObjectsTreeCallBack : IDisposable {
          internal unsafe McSpecObjectsTreeControl* m_pNative;
          internal unsafe McSpecObjectsTreeCallBack(McSpecObjectsTreeControl* pNative) { m_pNative = pNative; }
          internal unsafe McSpecObjectsTreeControl* GetImpObj() { return m_pNative; }
          private unsafe void ReleaseNative() {
            m_pNative = null;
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

          ~McSpecObjectsTreeCallBack() {
            this.Dispose(false);
          }
        }
    }
}
namespace Pelvira.Symbols {
    /// <summary>
    /// Like the tree callback, this only forgets the rich edit control pointer. Nothing native is
    /// freed here.
    /// </summary>
    public class McTTRichEditControlCallback : IDisposable {
      internal unsafe McTTRichEditControl* m_pNative;
      internal unsafe McTTRichEditControlCallback(McTTRichEditControl* pNative) { m_pNative = pNative; }
      private unsafe void ReleaseNative() {
        m_pNative = null;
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

      ~McTTRichEditControlCallback() {
        this.Dispose(false);
      }
    }
}
//*******************
namespace Pelvira.DataServices {
        /// <summary>
        /// Both strings start as empty rather than null.
        /// </summary>
        public class NotebookTableInfo {
          public String TableName;
          public String TableContent;
          public NotebookTableInfo() {
            String header = "";
            this.TableName = header;
            this.TableContent = header;
          }
        }

        // CMcNetNotebook
        public partial class McNetNotebookService : IDisposable {
          internal unsafe CMcNetNotebook* m_pNative;
          /// <summary>
          /// Always false after construction. Nothing in this class sets it to true.
          /// </summary>
          internal Boolean m_bAddRef;
          internal unsafe McNetNotebookService(CMcNetNotebook* pNative) {
            this.m_pNative = pNative;
            this.m_bAddRef = false;
          }
          internal unsafe CMcNetNotebook* GetImpObj() { return this.m_pNative; }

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

          ~McNetNotebookService() {
            this.Dispose(false);
          }
        }


        // McNotebookTableControl
        public partial class McNetNotebookTableService : IDisposable {

          internal unsafe McNotebookTableControl* m_pNative;
          /// <summary>
          /// Stores the control pointer as given. The constructor takes no reference-count flag,
          /// unlike McNetNotebookService.
          /// </summary>
          internal unsafe McNetNotebookTableService(McNotebookTableControl* pNative) {
            this.m_pNative = pNative;
          }

          internal unsafe McNotebookTableControl* GetImpObj() { return this.m_pNative; }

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

          ~McNetNotebookTableService() {
            this.Dispose(false);
          }
        }
}
//***********
namespace Pelvira { // namespace Multicad
    /// <summary>
    /// Both texts start empty. Divider and DecSeparator start at 0.
    /// </summary>
    public class MTextFractionData { 
      public String TopText;
      public String BottomText;
      public SByte Divider;
      public SByte DecSeparator; 
      public MTextFractionData() {
        String header = "";
        this.TopText = header;
        this.BottomText = header;
        this.Divider = 0;
        this.DecSeparator = 0;
      } 
    }

    public class MTextSimpleChunk {
      /// <summary>
      /// Each flag is a distinct power of two, so they combine in _uiChangeFlags without overlap.
      /// </summary>
      public enum ChangeFlagsEnum {
        kObliqueAngle = 32,
        kXScale = 16,
        kColor = 8,
        kIndexColor = 4,
        kTextSize = 2,
        kLineSpacing = 1
      };
      /// <summary>
      /// Written by the Set methods, which only add bits. No method here clears a bit, though the
      /// field is public.
      /// </summary>
      public UInt32 _uiChangeFlags;
      public String Text;
      public Boolean IsBold; 
      public Boolean IsItalic; 
      public Boolean IsUnderlined; 
      public Boolean IsOverlined; 
      public Boolean IsStriked; 
      public Boolean IsTab; 
      public Boolean IsLineBreak; 
      public Boolean IsNewParagraph; 
      public Boolean IsNewLineSpacing; 
      public Double LineSpacing; 
      public Double TextHeight;
      public Int32 ColorIndex;
      public System.Drawing.Color ColorRGB;
      public Double XScale;
      public Double ObliqueAngle;
      public Boolean IsFraction;
      public  MTextFractionData FrData; 
      public MTextSimpleChunk() {
        this._uiChangeFlags = 0;
        this.Text = "";
        this.IsBold = false;
        this.IsItalic = false; 
        this.IsUnderlined = false; 
        this.IsOverlined = false; 
        this.IsStriked = false; 
        this.IsTab = false; 
        this.IsLineBreak = false; 
        this.IsNewParagraph = false; 
        this.IsNewLineSpacing = false; 
        // The float literals 1.0f and 0.0f widen exactly to double, so defaults are line spacing
        // 1, height 0, x scale 1 and angle 0.
        this.LineSpacing = 1.0f; 
        this.TextHeight = 0.0f; 
        this.ColorIndex = 0; 
        System.Drawing.Color colorblack = System.Drawing.Color.Black;
        this.ColorRGB = colorblack; 
        this.XScale = 1.0f; 
        this.ObliqueAngle = 0.0f; 
        this.IsFraction = false; 
        // Each chunk gets its own fraction data object, never null after construction.
        this.FrData = new MTextFractionData();  
      }
      /// <summary>
      /// Each Is method tests one bit. Example: after SetColorChanged and SetTextSizeChanged the
      /// flags are 8|2 = 10, so IsColorChanged is true and IsXScaleChanged is false (10 &amp; 16 =
      /// 0).
      /// </summary>
      public unsafe Boolean IsLineSpacingChanged() { return (0 != (this._uiChangeFlags&(uint)ChangeFlagsEnum.kLineSpacing))?true:false; }
      public unsafe Boolean IsTextSizeChanged() { return (0 != (this._uiChangeFlags & (uint)ChangeFlagsEnum.kTextSize)) ? true : false; }
      public unsafe Boolean IsIndexColorChanged() { return (0 != (this._uiChangeFlags & (uint)ChangeFlagsEnum.kIndexColor)) ? true : false; }
      public unsafe Boolean IsColorChanged() { return (0 != (this._uiChangeFlags & (uint)ChangeFlagsEnum.kColor)) ? true : false; }
      public unsafe Boolean IsXScaleChanged() { return (0 != (this._uiChangeFlags & (uint)ChangeFlagsEnum.kXScale)) ? true : false; }
      public unsafe Boolean IsObliqueAngleChanged() { return (0 != (this._uiChangeFlags & (uint)ChangeFlagsEnum.kObliqueAngle)) ? true : false; }
      /// <summary>
      /// Assigning LineSpacing or other value fields directly does not mark them. Call the matching
      /// Set method to flag the change.
      /// </summary>
      public unsafe void SetLineSpacingChanged() { this._uiChangeFlags |= (uint)ChangeFlagsEnum.kLineSpacing; }
      public unsafe void SetTextSizeChanged() { this._uiChangeFlags |= (uint)ChangeFlagsEnum.kTextSize; }
      public unsafe void SetIndexColorChanged() { this._uiChangeFlags |= (uint)ChangeFlagsEnum.kIndexColor; }
      public unsafe void SetColorChanged() { this._uiChangeFlags |= (uint)ChangeFlagsEnum.kColor; }
      public unsafe void SetXScaleChanged() { this._uiChangeFlags |= (uint)ChangeFlagsEnum.kXScale; }
      public unsafe void SetObliqueAngleChanged() { this._uiChangeFlags |= (uint)ChangeFlagsEnum.kObliqueAngle; }
  }
// class MTextSimpleChunk 
   public class McNetTextParser : IDisposable {
      public String NativeTextStyleName;

      public McNetTextParser() {
        this.NativeTextStyleName = "";
      }

      /// <summary>
      /// Empty. The dispose pattern is in place, but nothing is released here.
      /// </summary>
      protected virtual void Dispose(bool disposing) {
      }

      public void Dispose() {
        this.Dispose(true);
        GC.SuppressFinalize(this);
      }

      ~McNetTextParser() {
        this.Dispose(false);
      }
    }
}//namespace Multicad {
