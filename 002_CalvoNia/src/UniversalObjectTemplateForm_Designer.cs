/*
 * Holds the designer half of a Windows Forms dialog: fields for its buttons, split containers,
 * tree views, tab pages, property grids, tool strips and timers, a few protected state fields, and
 * the Dispose override. None of these fields is assigned here. Dispose releases the component
 * container first, then clears the bottom tool strip's image list, then hands off to the base
 * Form.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Renlelia.GUI.Controls;
using Renlelia.GUI.Controls.McsPropertyGrid.Base;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Painter;
using Pelvira.WinForms;
using McUnits;

namespace CalvoNia
{
	public partial class UniversalObjectTemplateForm : Form
	{
		/// <summary>
		/// Stays null until something assigns it, which the null check in Dispose allows for.
		/// </summary>
		private IContainer components = null;

		private Button buttonOk;
		private Button buttonCancel;
		private SplitContainer splitContainerProp;
		private Pelvira.Controls.McsPropertyGrid.Base.McsPropertyGrid propertyGridConnector;
		private McToolStrip toolStripBottom;
		private ToolStripButton toolStripButtonHelp;
		private ToolStripButton toolStripButtonOptions;
		private ToolStripButton toolStripButtonLibrary;
		private ToolStripSeparator toolStripSeparator2;
		private SplitContainer splitContainerTemplate2Prop;
		private SplitContainer splitContainerTemplate2View;
		private TreeView treeViewTemplate;
		private McToolStrip toolStripTemplateTop;
		private ToolStripButton toolStripButtonNewTemplate;
		private ToolStripButton toolStripButtonEraseTemplate;
		private Timer timerLibrary;
		private Label labelTemplateGeometry;
		private TabControl tabControlObjects;
		private TabPage tabPageConnectors;
		private TabPage tabPageTraces;
		private TabPage tabPageEquipment;
		private Pelvira.Controls.McsPropertyGrid.Base.McsPropertyGrid propertyGridTrace;
		private Pelvira.Controls.McsPropertyGrid.Base.McsPropertyGrid propertyGridEquipment;
		private TabControl tabControlTemplatesMarkers;
		private TabPage tabPageTemplates;
		private TabPage tabPageMarkers;
		private SplitContainer splitContainerMarker2View;
		private TreeView treeViewMarker;
		private Label labelMarkerGeometry;
		private TabPage tabPageObjects;
		private McToolStrip toolStripObjectTop;
		private ToolStripButton toolStripButtonObjSaveAsTemplate;
		private TreeView treeViewObject;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripButton toolStripButtonTemplatePreview;
		private McToolStrip toolStripMarkerTop;
		private ToolStripButton toolStripButtonMarkerPreview;
		private ToolStripButton toolStripButtonSelectObjectGraphics;
		private ToolStripButton toolStripButtonSelectTemplateGraphics;
		private Timer timerTreeviewObject;
		private Timer timerTreeviewTemplate;
		private McToolStrip toolStripFind;
		private ToolStripButton toolStripButtonBackResult;
		private ToolStripButton toolStripButtonNextResult;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripButton toolStripButtonEditLibrary;
		private McTreeViewEx treeViewLibrary;
		private Label labelFoundResult;
		private TextBox textBoxFindTemplate;
		private Label labelFind;
		private ToolStripButton toolStripButtonEraseObject;

		/// <summary>
		/// Protected state for the rest of the partial class and for derived forms; this part
		/// neither reads nor writes it.
		/// </summary>
		protected int m_nTotalPropCount;
		protected McPainter m_painterTemplate;
		protected McPainter m_painterMarker;
		protected bool m_bLockMarkerAfterCheckHandler;
		protected bool m_bEnableSimulateCheckAfterSelect;

		protected override void Dispose(bool disposing)
		{
			// When disposing is false, the container is left alone, but the lines after this block
			// still run.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			// Runs whether or not disposing is true, and needs toolStripBottom to be non-null, so
			// Dispose must not run before the strip exists. It drops the strip's reference to its
			// image list before the base class disposes the child controls.
			toolStripBottom.ImageList = null;
			base .Dispose (disposing);
		}
	}
}
