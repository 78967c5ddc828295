/*
 * Lists properties, events and methods with the exact names and types of
 * System.Windows.Forms.Control, so a class derived from Control meets the interface through its
 * inherited public members once it names IControl among its bases. Several members still use
 * Control, Form and Control.ControlCollection in their signatures, so the interface is tied to
 * WinForms and does not hide it. Where a property here has fewer accessors than Control's, a class
 * property with both a getter and a setter still satisfies it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Renlelia.DataSources.Features
{
    /// <summary>
    /// A control as a configuration panel shows itself through its interface: the members of a
    /// WinForms control (every Control has them, so a UserControl implements it as it is).
    /// </summary>
    public interface IControl
    {
        /// <summary>
        /// The accessibility properties describe the control to accessibility clients and are
        /// passed straight through.
        /// </summary>
        string AccessibleDefaultActionDescription { get; set; }
        string AccessibleDescription { get; set; }
        string AccessibleName { get; set; }
        AccessibleRole AccessibleRole { get; set; }
        /// <summary>
        /// Bottom and Right are read-only, as in Control, where they follow from position and size.
        /// </summary>
        int Bottom { get; }
        /// <summary>
        /// Bounds can only be set through the interface; code that needs the rectangle reads
        /// Location and Size, or ClientRectangle.
        /// </summary>
        Rectangle Bounds { set; }
        bool CanFocus { get; }
        bool CanSelect { get; }
        bool Capture { get; set; }
        bool CausesValidation { get; set; }
        Rectangle ClientRectangle { get; }
        Size ClientSize { get; set; }
        /// <summary>
        /// CompanyName, ProductName and ProductVersion are read-only here as in Control, which
        /// takes them from the attributes of the assembly that holds the control's type.
        /// </summary>
        string CompanyName { get; }
        bool ContainsFocus { get; }
        /// <summary>
        /// Controls hands out the real WinForms child collection, so callers can add or remove
        /// children through the interface.
        /// </summary>
        Control.ControlCollection Controls { get; }
        bool Created { get; }
        bool Disposing { get; }
        bool Enabled { get; set; }
        bool HasChildren { get; }
        int Height { get; set; }
        ImeMode ImeMode { get; set; }
        bool IsAccessible { get; set; }
        bool IsDisposed { get; }
        bool IsHandleCreated { get; }
        bool IsMirrored { get; }
        int Left { get; set; }
        Point Location { get; set; }
        Padding Margin { get; set; }
        string Name { get; set; }
        Padding Padding { get; set; }
        /// <summary>
        /// Parent and TopLevelControl are typed as Control, so the interface assumes a WinForms
        /// parent chain.
        /// </summary>
        Control Parent { get; set; }
        Size PreferredSize { get; }
        string ProductName { get; }
        string ProductVersion { get; }
        bool RecreatingHandle { get; }
        System.Drawing.Region Region { get; set; }
        int Right { get; }
        Size Size { get; set; }
        int TabIndex { get; set; }
        bool TabStop { get; set; }
        object Tag { get; set; }
        int Top { get; set; }
        Control TopLevelControl { get; }
        bool UseWaitCursor { get; set; }
        bool Visible { get; set; }
        int Width { get; set; }
        /// <summary>
        /// The events keep Control's delegate types, so handlers written for a Control attach
        /// unchanged.
        /// </summary>
        event EventHandler AutoSizeChanged;
        event EventHandler BackColorChanged;
        event EventHandler BackgroundImageChanged;
        event EventHandler BackgroundImageLayoutChanged;
        event EventHandler BindingContextChanged;
        event EventHandler CausesValidationChanged;
        event UICuesEventHandler ChangeUICues;
        event EventHandler Click;
        event EventHandler ClientSizeChanged;
        event EventHandler ContextMenuChanged;
        event EventHandler ContextMenuStripChanged;
        event ControlEventHandler ControlAdded;
        event ControlEventHandler ControlRemoved;
        event EventHandler CursorChanged;
        event EventHandler DockChanged;
        event EventHandler DoubleClick;
        event DragEventHandler DragDrop;
        event DragEventHandler DragEnter;
        event EventHandler DragLeave;
        event DragEventHandler DragOver;
        event EventHandler EnabledChanged;
        event EventHandler Enter;
        event EventHandler FontChanged;
        event EventHandler ForeColorChanged;
        event GiveFeedbackEventHandler GiveFeedback;
        event EventHandler GotFocus;
        event EventHandler HandleCreated;
        event EventHandler HandleDestroyed;
        event HelpEventHandler HelpRequested;
        event EventHandler ImeModeChanged;
        event InvalidateEventHandler Invalidated;
        event KeyEventHandler KeyDown;
        event KeyPressEventHandler KeyPress;
        event KeyEventHandler KeyUp;
        event LayoutEventHandler Layout;
        event EventHandler Leave;
        event EventHandler LocationChanged;
        event EventHandler LostFocus;
        event EventHandler MarginChanged;
        event EventHandler MouseCaptureChanged;
        event MouseEventHandler MouseClick;
        event MouseEventHandler MouseDoubleClick;
        event MouseEventHandler MouseDown;
        event EventHandler MouseEnter;
        event EventHandler MouseHover;
        event EventHandler MouseLeave;
        event MouseEventHandler MouseMove;
        event MouseEventHandler MouseUp;
        event MouseEventHandler MouseWheel;
        event EventHandler Move;
        event EventHandler PaddingChanged;
        event PaintEventHandler Paint;
        event EventHandler ParentChanged;
        event QueryAccessibilityHelpEventHandler QueryAccessibilityHelp;
        event QueryContinueDragEventHandler QueryContinueDrag;
        event EventHandler RegionChanged;
        event EventHandler Resize;
        event EventHandler RightToLeftChanged;
        event EventHandler SizeChanged;
        event EventHandler StyleChanged;
        event EventHandler SystemColorsChanged;
        event EventHandler TabIndexChanged;
        event EventHandler TabStopChanged;
        event EventHandler TextChanged;
        event EventHandler Validated;
        /// <summary>
        /// Validating can cancel a focus change through its CancelEventArgs; Validated follows only
        /// when it was not cancelled.
        /// </summary>
        event System.ComponentModel.CancelEventHandler Validating;
        event EventHandler VisibleChanged;
        /// <summary>
        /// BeginInvoke and Invoke run a delegate on the thread that owns the control's handle, the
        /// first without waiting and the second blocking until it returns.
        /// </summary>
        IAsyncResult BeginInvoke(Delegate method);
        void BringToFront();
        bool Contains(Control ctl);
        void CreateControl();
        System.Drawing.Graphics CreateGraphics();
        DragDropEffects DoDragDrop(object data, DragDropEffects allowedEffects);
        void DrawToBitmap(Bitmap bitmap, Rectangle targetBounds);
        Form FindForm();
        bool Focus();
        Control GetChildAtPoint(Point pt);
        /// <summary>
        /// The overload with GetChildAtPointSkip lets callers pass over invisible, disabled or
        /// transparent children.
        /// </summary>
        Control GetChildAtPoint(Point pt, GetChildAtPointSkip skipValue);
        IContainerControl GetContainerControl();
        Control GetNextControl(Control ctl, bool forward);
        void Hide();
        /// <summary>
        /// Invalidate only marks an area for repainting; Update forces the pending paint at once.
        /// </summary>
        void Invalidate();
        void Invalidate(bool invalidateChildren);
        void Invalidate(Rectangle rc);
        void Invalidate(System.Drawing.Region region);
        void Invalidate(Rectangle rc, bool invalidateChildren);
        void Invalidate(System.Drawing.Region region, bool invalidateChildren);
        object Invoke(Delegate method);
        void PerformLayout();
        void PerformLayout(Control affectedControl, string affectedProperty);
        /// <summary>
        /// These convert between screen coordinates and this control's client coordinates.
        /// </summary>
        Point PointToClient(Point p);
        Point PointToScreen(Point p);
        Rectangle RectangleToClient(Rectangle r);
        Rectangle RectangleToScreen(Rectangle r);
        void ResetBindings();
        void ResetImeMode();
        /// <summary>
        /// ResumeLayout pairs with an earlier SuspendLayout; the overload given false resumes
        /// without running a layout pass.
        /// </summary>
        void ResumeLayout();
        void ResumeLayout(bool performLayout);
        /// <summary>
        /// Scale resizes the control and its children by the given factors.
        /// </summary>
        void Scale(float ratio);
        void Scale(SizeF factor);
        void Scale(float dx, float dy);
        void Select();
        bool SelectNextControl(Control ctl, bool forward, bool tabStopOnly, bool nested, bool wrap);
        void SendToBack();
        void SetBounds(int x, int y, int width, int height);
        /// <summary>
        /// With BoundsSpecified, only the named parts of the new bounds are applied.
        /// </summary>
        void SetBounds(int x, int y, int width, int height, BoundsSpecified specified);
        void Show();
        void SuspendLayout();
        void Update();
    }
}
