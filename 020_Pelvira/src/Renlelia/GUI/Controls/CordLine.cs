/*
 * Abstract WinForms base for a strip-style control whose drawing is left to subclasses. It holds
 * three start/end background colour pairs (normal, highlight, selection), an offset, an item-size
 * scale, a default item count and size, and a discontinuous-selection flag, and each one raises
 * its own change event. The colour setters repaint at once through Refresh, Offset and
 * ItemSizeScale only Invalidate, and the remaining setters just notify subscribers. A right mouse
 * press shows a built-in context menu whose two items call the abstract ShowAll and HideSelected
 * that subclasses implement. CordLineMouseEventArgs copies an existing mouse event and adds a
 * CordLineMouseDownMode.
 */
namespace Renlelia.GUI.Controls
{    using System;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Drawing;
    using Pelvira;

    /// <summary>
    /// Управляющий элемент типа "линейка с засечками"
    /// </summary>
    public abstract class CordLine : McControlBase
    {
        /// <summary>
        /// Start colour of the normal background pair. The setter has no equality check, so
        /// assigning the same colour again still repaints and raises StartBackColorChanged.
        /// </summary>
        private Color backColor1;
        
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public Color StartBackColor
        {
            get { return this.backColor1; }
            set
            {
                this.backColor1 = value;
                OnStartBackColorChanged(this, new EventArgs());
            }
        }
        
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public event EventHandler<EventArgs> StartBackColorChanged;
        
        /// <summary>
        /// Refresh redraws synchronously before subscribers are notified, so handlers run after the
        /// control has already been drawn with the new colour. Subscribers receive a fresh
        /// EventArgs, not the e passed in.
        /// </summary>
        protected virtual void OnStartBackColorChanged(Object sender, EventArgs e)
        {
            this.Refresh();
            if (this.StartBackColorChanged != null)
                this.StartBackColorChanged(sender, new EventArgs());
        }

        /// <summary>
        /// End colour of the normal pair. EndBackColor is virtual so subclasses can intercept it,
        /// while StartBackColor is not.
        /// </summary>
        private Color backColor2;

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public virtual Color EndBackColor
        {
            get { return this.backColor2; }
            set
            {
                this.backColor2 = value;
                OnEndBackColorChanged(this, new EventArgs());
            }
        }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public event EventHandler<EventArgs> EndBackColorChanged;
        
        protected virtual void OnEndBackColorChanged(Object sender, EventArgs e)
        {
            this.Refresh();
            if (this.EndBackColorChanged != null)
                this.EndBackColorChanged(sender, new EventArgs());
        }

        /// <summary>
        /// Highlight pair, with the same pattern: every assignment repaints through Refresh and
        /// raises its event even when the value is unchanged.
        /// </summary>
        private Color hlbackColor1;

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public Color StartHighlightBackColor
        {
            get { return this.hlbackColor1; }
            set
            {
                this.hlbackColor1 = value;
                OnStartHighlightBackColorChanged(this, new EventArgs());
            }
        }
        
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public event EventHandler<EventArgs> StartHighlightBackColorChanged;
        
        protected virtual void OnStartHighlightBackColorChanged(Object sender, EventArgs e)
        {
            this.Refresh();
            if (this.StartHighlightBackColorChanged != null)
                this.StartHighlightBackColorChanged(sender, new EventArgs());
        }

        private Color hlbackColor2;

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public virtual Color EndHighlightBackColor
        {
            get { return this.hlbackColor2; }
            set
            {
                this.hlbackColor2 = value;
                OnEndHighlightBackColorChanged(this, new EventArgs());
            }
        }
        
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        
        public event EventHandler<EventArgs> EndHighlightBackColorChanged;
        
        protected virtual void OnEndHighlightBackColorChanged(Object sender, EventArgs e)
        {
            this.Refresh();
            if (this.EndHighlightBackColorChanged != null)
                this.EndHighlightBackColorChanged(sender, new EventArgs());
        }

        /// <summary>
        /// Selection pair, which behaves like the other two colour pairs.
        /// </summary>
        private Color slbackColor1;

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public Color StartSelectBackColor
        {
            get { return this.slbackColor1; }
            set
            {
                this.slbackColor1 = value;
                OnStartSelectBackColorChanged(this, new EventArgs());
            }
        }
        
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public event EventHandler<EventArgs> StartSelectBackColorChanged;
        
        protected virtual void OnStartSelectBackColorChanged(Object sender, EventArgs e)
        {
            this.Refresh();
            if (this.StartSelectBackColorChanged != null)
                this.StartSelectBackColorChanged(sender, new EventArgs());
        }

        private Color slbackColor2;

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public virtual Color EndSelectBackColor
        {
            get { return this.slbackColor2; }
            set
            {
                this.slbackColor2 = value;
                OnEndSelectBackColorChanged(this, new EventArgs());
            }
        }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public event EventHandler<EventArgs> EndSelectBackColorChanged;
        
        protected virtual void OnEndSelectBackColorChanged(Object sender, EventArgs e)
        {
            this.Refresh();
            if (this.EndSelectBackColorChanged != null)
                this.EndSelectBackColorChanged(sender, new EventArgs());
        }

        /// <summary>
        /// Hidden from the property grid. The setter compares floats exactly, so setting 1.0f twice
        /// invalidates and raises OffsetChanged only the first time.
        /// </summary>
        private float offset;

        [Browsable(false)]
        public float Offset
        {
            get { return this.offset; }
            set
            {
                if (this.offset != value)
                {
                    this.offset = value;
                    OnOffsetChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Set to true by the constructor. The setter raises its event only on a real change and
        /// does not repaint.
        /// </summary>
        private bool discontinuousSelect;

        public virtual bool DiscontinuousSelect
        {
            get
            {
                return this.discontinuousSelect;
            }
            set
            {
                if (this.discontinuousSelect != value)
                {
                    this.discontinuousSelect = value;
                    this.OnDiscontinuousSelectChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler DiscontinuousSelectChanged;
        
        protected virtual void OnDiscontinuousSelectChanged(object sender, EventArgs e)
        {
            if (DiscontinuousSelectChanged != null)
                DiscontinuousSelectChanged(sender, e);
        }
        
        public event EventHandler<EventArgs> OffsetChanged;
        
        /// <summary>
        /// Invalidate queues a repaint instead of drawing immediately, so several Offset changes in
        /// a row end in a single paint.
        /// </summary>
        protected virtual void OnOffsetChanged(Object sender, EventArgs e)
        {
            this.Invalidate();
            if (this.OffsetChanged != null)
                this.OffsetChanged(sender, e);
        }

        /// <summary>
        /// The constructor sets this to 1.0f on the field directly, so no ScaleItemSizeChanged
        /// fires during construction.
        /// </summary>
        private float scaleItemSize;
        
		[Browsable(false)]
		public float ItemSizeScale
		{
			get { return this.scaleItemSize; }
			set
			{
				if (this.scaleItemSize != value)
				{
					this.scaleItemSize = value;
					OnScaleItemSizeChanged(this, new EventArgs());
				}
			}
		}
		
		public event EventHandler<EventArgs> ScaleItemSizeChanged;
		
		protected virtual void OnScaleItemSizeChanged(Object sender, EventArgs e)
		{
		    this.Invalidate();
			if (this.ScaleItemSizeChanged != null)
				this.ScaleItemSizeChanged(sender, e);;
		}

        /// <summary>
        /// Starts at int.MaxValue, which matches the DefaultValue attribute, so the designer treats
        /// that value as unchanged and does not serialize it.
        /// </summary>
        private int defaultCollectionLength = int.MaxValue;

        [DefaultValue(int.MaxValue)]
        public virtual int DefaultItemsCount
        {
            get
            {
                return this.defaultCollectionLength;
            }
            set
            {
                if (this.defaultCollectionLength != value)
                {
                    this.defaultCollectionLength = value;
                    this.OnDefaultItemsCountChanged(EventArgs.Empty);
                }
            }
        }

        public event EventHandler DefaultItemsCountChanged;
        protected virtual void OnDefaultItemsCountChanged(EventArgs e)
        {
            if (DefaultItemsCountChanged != null)
                DefaultItemsCountChanged(this, e);
        }

        /// <summary>
        /// Starts at 1.0f, which matches its DefaultValue attribute. Changing it raises
        /// DefaultItemSizeChanged without repainting.
        /// </summary>
        private float defaultItemSize = 1.0f;

        [DefaultValue(1.0f)]
        public virtual float DefaultItemSize
        {
            get
            {
                return this.defaultItemSize;
            }
            set
            {
                if (this.defaultItemSize != value)
                {
                    this.defaultItemSize = value;
                    this.OnDefaultItemSizeChanged(EventArgs.Empty);
                }
            }
        }

        public event EventHandler DefaultItemSizeChanged;
        protected virtual void OnDefaultItemSizeChanged(EventArgs e)
        {
            if (DefaultItemSizeChanged != null)
                DefaultItemSizeChanged(this, e);
        }

        /// <summary>
        /// InitializeComponent builds the context menu first. The two field assignments then bypass
        /// the setters, so no change events or repaints happen while the control is being
        /// constructed.
        /// </summary>
        protected CordLine() : base()
        {
            this.InitializeComponent();
            this.scaleItemSize = 1.0f;
            this.discontinuousSelect = true;
        }
        
        /// <summary>
        /// Returns the private menu built in InitializeComponent, so readers get that menu rather
        /// than any menu stored by the base class.
        /// </summary>
        public override ContextMenuStrip ContextMenuStrip
        {
            get
            {
                return this.contextMenuStrip1;
            }
        }
        
        /// <summary>
        /// Called by the first context-menu item through its Click handler; subclasses decide what
        /// is shown.
        /// </summary>
        public abstract void ShowAll();

        private void показатьСкрытыеToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ShowAll();
        }

        /// <summary>
        /// Called by the second context-menu item.
        /// </summary>
        public abstract void HideSelected();

        private void скрытьToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.HideSelected();
        }

        /// <summary>
        /// A null e is rejected before the base class sees it. For a right press, OnMouseUp is
        /// called at once with the same arguments, so the menu appears on press without waiting for
        /// the release.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e == null)
                throw new ArgumentNullException("e");
            base.OnMouseDown(e);
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
                this.OnMouseUp(e);

        }
        
        /// <summary>
        /// Control.MousePosition is in screen coordinates, which is what
        /// ContextMenuStrip.Show(Point) takes, so the menu opens at the cursor.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
                this.contextMenuStrip1.Show(Control.MousePosition);
        }

        /// <summary>
        /// contextMenuStrip1 was created with the components container, so disposing the container
        /// disposes the menu as well.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the two-item menu and wires the items to the ShowAll and HideSelected handlers.
        /// Layout stays suspended until both items are added and sized.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStrip1 =
                new System.Windows.Forms.ContextMenuStrip(this.components);
            this.показатьСкрытыеToolStripMenuItem =
                new System.Windows.Forms.ToolStripMenuItem();
            this.скрытьToolStripMenuItem =
                new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(
                new System.Windows.Forms.ToolStripItem[]
                    {this.показатьСкрытыеToolStripMenuItem,
                    this.скрытьToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(176, 26);
            // 
            // показатьСкрытыеToolStripMenuItem
            // 
            this.показатьСкрытыеToolStripMenuItem.Name =
                "показатьСкрытыеToolStripMenuItem";
            this.показатьСкрытыеToolStripMenuItem.Size =
                new System.Drawing.Size(175, 22);
            this.показатьСкрытыеToolStripMenuItem.Text =
                "Показать скрытые";
            this.показатьСкрытыеToolStripMenuItem.Click +=
                new System.EventHandler(
                    this.показатьСкрытыеToolStripMenuItem_Click);
            // 
            // скрытьToolStripMenuItem
            // 
            this.скрытьToolStripMenuItem.Name =
                "скрытьToolStripMenuItem";
            this.скрытьToolStripMenuItem.Size =
                new System.Drawing.Size(175, 22);
            this.скрытьToolStripMenuItem.Text =
                "Скрыть";
            this.скрытьToolStripMenuItem.Click +=
                new System.EventHandler(
                    this.скрытьToolStripMenuItem_Click);
            // 
            // CordLine
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "CordLine";
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Created in InitializeComponent and released in Dispose, which frees everything it holds.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem
            показатьСкрытыеToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem скрытьToolStripMenuItem;

    }

    /// <summary>
    /// События для CordLine - нажатие кнопки мыши
    /// </summary>
    public class CordLineMouseEventArgs : MouseEventArgs
    {
        /// <summary>
        /// Текущий режим редактирования
        /// </summary>
        public CordLineMouseDownMode Mode { get; private set; }

        /// <summary>
        /// Copies Button, Clicks, X, Y and Delta from prototype, so prototype must not be null.
        /// Mode can be set only here.
        /// </summary>
        public CordLineMouseEventArgs(MouseEventArgs prototype, CordLineMouseDownMode mode):
                base (prototype.Button, prototype.Clicks, prototype.X, prototype.Y, prototype.Delta)
        {
            this.Mode = mode;
        }

    }
}
