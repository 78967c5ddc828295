/*
 * Designer half of the form: InitializeComponent builds the menus, tool strips, formula and
 * mnemonic boxes and editor panel and wires their events to the handlers; undo and redo start
 * disabled, and inscribe entries carry the numeric Tag strings their handlers parse.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Renlelia.Settings;

namespace Renlelia.GUI.Forms
{
    partial class TableEditorForm
    {
        /// <summary>
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TableEditorForm));
            this.tableEditorPanel = new System.Windows.Forms.Panel();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.mnemonicEditBox = new System.Windows.Forms.TextBox();
            this.expressionSymbolLabel = new System.Windows.Forms.Label();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.editorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToBaseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.closeWithoutSaveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.undoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.redoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.sortSetsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.meterLineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showFormulesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.headersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.firstHeaderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.middleHeaderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lastHeaderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDelimiter = new System.Windows.Forms.ToolStripSeparator();
            this.firstFooterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.middleFooterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lastFooterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.reportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rowsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fromDownToUpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.splitPageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.applySortRulesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.saveToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.cutToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.copyToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.pasteToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.panel1 = new System.Windows.Forms.Panel();
            this.toolStrip8 = new System.Windows.Forms.ToolStrip();
            this.upStripButton = new System.Windows.Forms.ToolStripButton();
            this.downStripButton = new System.Windows.Forms.ToolStripButton();
            this.leftStripButton = new System.Windows.Forms.ToolStripButton();
            this.rightStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStrip6 = new System.Windows.Forms.ToolStrip();
            this.splitButton = new System.Windows.Forms.ToolStripButton();
            this.mergeButton = new System.Windows.Forms.ToolStripButton();
            this.toolStrip5 = new System.Windows.Forms.ToolStrip();
            this.leftBorderButton = new System.Windows.Forms.ToolStripButton();
            this.bottomBorderButton = new System.Windows.Forms.ToolStripButton();
            this.topBorderButton = new System.Windows.Forms.ToolStripButton();
            this.rightBorderButton = new System.Windows.Forms.ToolStripButton();
            this.allBordersButton = new System.Windows.Forms.ToolStripButton();
            this.noneBordersButton = new System.Windows.Forms.ToolStripButton();
            this.toolStrip4 = new System.Windows.Forms.ToolStrip();
            this.topAlignButton = new System.Windows.Forms.ToolStripButton();
            this.centerVAlignButton = new System.Windows.Forms.ToolStripButton();
            this.bottomAlignButton = new System.Windows.Forms.ToolStripButton();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.undoButton = new System.Windows.Forms.ToolStripButton();
            this.forwardButton = new System.Windows.Forms.ToolStripButton();
            this.inscribeToolStrip = new System.Windows.Forms.ToolStrip();
            this.horizontalInscribeButton = new System.Windows.Forms.ToolStripSplitButton();
            this.какЕстьToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.сжиматьПоГоризонталиToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.переноситьПоСловамToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.verticalInscribeButton = new System.Windows.Forms.ToolStripSplitButton();
            this.какЕстьToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.уменьшатьВысотуТекстаToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.увеличитьВысотуСтрокиToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.добавлятьСтрокиToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contentAlignToolStripDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStrip3 = new System.Windows.Forms.ToolStrip();
            this.leftAlignButton = new System.Windows.Forms.ToolStripButton();
            this.centerHAlignButton = new System.Windows.Forms.ToolStripButton();
            this.rightAlignButton = new System.Windows.Forms.ToolStripButton();
            this.toolStrip7 = new System.Windows.Forms.ToolStrip();
            this.recalcTable = new System.Windows.Forms.ToolStripButton();
            this.toolStrip10 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.fillColorToolStripButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripLabel3 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripTextColorButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStrip9 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.borderSelectorDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.borderColorToolStripButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.sortToolStrip = new System.Windows.Forms.ToolStrip();
            this.ascendingToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.descendingToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.sumToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.menuStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.toolStrip8.SuspendLayout();
            this.toolStrip6.SuspendLayout();
            this.toolStrip5.SuspendLayout();
            this.toolStrip4.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.inscribeToolStrip.SuspendLayout();
            this.toolStrip3.SuspendLayout();
            this.toolStrip7.SuspendLayout();
            this.toolStrip10.SuspendLayout();
            this.toolStrip9.SuspendLayout();
            this.sortToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableEditorPanel
            // 
            this.tableEditorPanel.BackColor = System.Drawing.Color.DarkGray;
            this.tableEditorPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableEditorPanel.Location = new System.Drawing.Point(0, 26);
            this.tableEditorPanel.Name = "tableEditorPanel";
            this.tableEditorPanel.Size = new System.Drawing.Size(887, 308);
            this.tableEditorPanel.TabIndex = 0;
            // 
            // textBox1
            // 
            this.textBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox1.Font = new System.Drawing.Font("CS Standard", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.textBox1.Location = new System.Drawing.Point(211, 3);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(664, 20);
            this.textBox1.TabIndex = 2;
            this.textBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox1_KeyDown);
            // 
            // mnemonicEditBox
            // 
            this.mnemonicEditBox.Location = new System.Drawing.Point(12, 3);
            this.mnemonicEditBox.Name = "mnemonicEditBox";
            this.mnemonicEditBox.Size = new System.Drawing.Size(168, 20);
            this.mnemonicEditBox.TabIndex = 4;
            this.mnemonicEditBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.mnemonicEditBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.mnemonicEditBox_KeyDown);
            // 
            // expressionSymbolLabel
            // 
            this.expressionSymbolLabel.Font = new System.Drawing.Font("Baskerville Old Face", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.expressionSymbolLabel.Image = global::Renlelia.Properties.Resources.function;
            this.expressionSymbolLabel.Location = new System.Drawing.Point(186, 3);
            this.expressionSymbolLabel.Name = "expressionSymbolLabel";
            this.expressionSymbolLabel.Size = new System.Drawing.Size(19, 20);
            this.expressionSymbolLabel.TabIndex = 5;
            this.expressionSymbolLabel.Click += new System.EventHandler(this.label2_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.BackColor = System.Drawing.SystemColors.Control;
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editorToolStripMenuItem,
            this.editToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.headersToolStripMenuItem,
            this.rowsToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(887, 24);
            this.menuStrip1.TabIndex = 17;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // editorToolStripMenuItem
            // 
            this.editorToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveToBaseToolStripMenuItem,
            this.saveToFileToolStripMenuItem,
            this.toolStripMenuItem1,
            this.closeWithoutSaveToolStripMenuItem,
            this.closeToolStripMenuItem});
            this.editorToolStripMenuItem.Name = "editorToolStripMenuItem";
            this.editorToolStripMenuItem.Size = new System.Drawing.Size(50, 20);
            this.editorToolStripMenuItem.Text = "Editor";
            // 
            // saveToBaseToolStripMenuItem
            // 
            this.saveToBaseToolStripMenuItem.Name = "saveToBaseToolStripMenuItem";
            this.saveToBaseToolStripMenuItem.Size = new System.Drawing.Size(173, 22);
            this.saveToBaseToolStripMenuItem.Text = "Save to base";
            this.saveToBaseToolStripMenuItem.Click += new System.EventHandler(this.saveToBaseToolStripMenuItem_Click);
            // 
            // saveToFileToolStripMenuItem
            // 
            this.saveToFileToolStripMenuItem.Name = "saveToFileToolStripMenuItem";
            this.saveToFileToolStripMenuItem.Size = new System.Drawing.Size(173, 22);
            this.saveToFileToolStripMenuItem.Text = "Save to file";
            this.saveToFileToolStripMenuItem.Click += new System.EventHandler(this.saveToFileToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(170, 6);
            // 
            // closeWithoutSaveToolStripMenuItem
            // 
            this.closeWithoutSaveToolStripMenuItem.Name = "closeWithoutSaveToolStripMenuItem";
            this.closeWithoutSaveToolStripMenuItem.Size = new System.Drawing.Size(173, 22);
            this.closeWithoutSaveToolStripMenuItem.Text = "Close without save";
            this.closeWithoutSaveToolStripMenuItem.Click += new System.EventHandler(this.closeWithoutSaveToolStripMenuItem_Click);
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.Size = new System.Drawing.Size(173, 22);
            this.closeToolStripMenuItem.Text = "Close";
            this.closeToolStripMenuItem.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.undoToolStripMenuItem,
            this.redoToolStripMenuItem,
            this.toolStripMenuItem2,
            this.sortSetsToolStripMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
            this.editToolStripMenuItem.Text = "Edit";
            this.editToolStripMenuItem.DropDownOpening += new System.EventHandler(this.editToolStripMenuItem_DropDownOpening);
            // 
            // undoToolStripMenuItem
            // 
            this.undoToolStripMenuItem.Name = "undoToolStripMenuItem";
            this.undoToolStripMenuItem.Size = new System.Drawing.Size(118, 22);
            this.undoToolStripMenuItem.Text = "Undo";
            this.undoToolStripMenuItem.Click += new System.EventHandler(this.undoToolStripMenuItem_Click);
            // 
            // redoToolStripMenuItem
            // 
            this.redoToolStripMenuItem.Name = "redoToolStripMenuItem";
            this.redoToolStripMenuItem.Size = new System.Drawing.Size(118, 22);
            this.redoToolStripMenuItem.Text = "Redo";
            this.redoToolStripMenuItem.Click += new System.EventHandler(this.redoToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(115, 6);
            // 
            // sortSetsToolStripMenuItem
            // 
            this.sortSetsToolStripMenuItem.Name = "sortSetsToolStripMenuItem";
            this.sortSetsToolStripMenuItem.Size = new System.Drawing.Size(118, 22);
            this.sortSetsToolStripMenuItem.Text = "Sort sets";
            this.sortSetsToolStripMenuItem.Click += new System.EventHandler(this.sortSetsToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.meterLineToolStripMenuItem,
            this.showFormulesToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.viewToolStripMenuItem.Text = "View";
            this.viewToolStripMenuItem.MouseDown += new System.Windows.Forms.MouseEventHandler(this.viewToolStripMenuItem_MouseDown);
            // 
            // meterLineToolStripMenuItem
            // 
            this.meterLineToolStripMenuItem.Name = "meterLineToolStripMenuItem";
            this.meterLineToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.meterLineToolStripMenuItem.Text = "Meter line";
            this.meterLineToolStripMenuItem.Click += new System.EventHandler(this.meterLineToolStripMenuItem_Click);
            // 
            // showFormulesToolStripMenuItem
            // 
            this.showFormulesToolStripMenuItem.Name = "showFormulesToolStripMenuItem";
            this.showFormulesToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.showFormulesToolStripMenuItem.Text = "Show formules";
            this.showFormulesToolStripMenuItem.Click += new System.EventHandler(this.showFormulesToolStripMenuItem_Click);
            // 
            // headersToolStripMenuItem
            // 
            this.headersToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.firstHeaderToolStripMenuItem,
            this.middleHeaderToolStripMenuItem,
            this.lastHeaderToolStripMenuItem,
            this.toolStripDelimiter,
            this.firstFooterToolStripMenuItem,
            this.middleFooterToolStripMenuItem,
            this.lastFooterToolStripMenuItem,
            this.toolStripMenuItem3,
            this.reportToolStripMenuItem});
            this.headersToolStripMenuItem.Name = "headersToolStripMenuItem";
            this.headersToolStripMenuItem.Size = new System.Drawing.Size(53, 20);
            this.headersToolStripMenuItem.Text = "Blocks";
            this.headersToolStripMenuItem.Click += new System.EventHandler(this.headersToolStripMenuItem_Click);
            // 
            // firstHeaderToolStripMenuItem
            // 
            this.firstHeaderToolStripMenuItem.Name = "firstHeaderToolStripMenuItem";
            this.firstHeaderToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.firstHeaderToolStripMenuItem.Text = "First header";
            this.firstHeaderToolStripMenuItem.Click += new System.EventHandler(this.firstHeaderToolStripMenuItem_Click);
            // 
            // middleHeaderToolStripMenuItem
            // 
            this.middleHeaderToolStripMenuItem.Name = "middleHeaderToolStripMenuItem";
            this.middleHeaderToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.middleHeaderToolStripMenuItem.Text = "Middle Header";
            this.middleHeaderToolStripMenuItem.Click += new System.EventHandler(this.middleHeaderToolStripMenuItem_Click);
            // 
            // lastHeaderToolStripMenuItem
            // 
            this.lastHeaderToolStripMenuItem.Name = "lastHeaderToolStripMenuItem";
            this.lastHeaderToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.lastHeaderToolStripMenuItem.Text = "Last header";
            this.lastHeaderToolStripMenuItem.Click += new System.EventHandler(this.lastHeaderToolStripMenuItem_Click);
            // 
            // toolStripDelimiter
            // 
            this.toolStripDelimiter.Name = "toolStripDelimiter";
            this.toolStripDelimiter.Size = new System.Drawing.Size(149, 6);
            // 
            // firstFooterToolStripMenuItem
            // 
            this.firstFooterToolStripMenuItem.Name = "firstFooterToolStripMenuItem";
            this.firstFooterToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.firstFooterToolStripMenuItem.Text = "First footer";
            this.firstFooterToolStripMenuItem.Click += new System.EventHandler(this.firstFooterToolStripMenuItem_Click);
            // 
            // middleFooterToolStripMenuItem
            // 
            this.middleFooterToolStripMenuItem.Name = "middleFooterToolStripMenuItem";
            this.middleFooterToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.middleFooterToolStripMenuItem.Text = "Middle footer";
            this.middleFooterToolStripMenuItem.Click += new System.EventHandler(this.middleFooterToolStripMenuItem_Click);
            // 
            // lastFooterToolStripMenuItem
            // 
            this.lastFooterToolStripMenuItem.Name = "lastFooterToolStripMenuItem";
            this.lastFooterToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.lastFooterToolStripMenuItem.Text = "Last footer";
            this.lastFooterToolStripMenuItem.Click += new System.EventHandler(this.lastFooterToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(149, 6);
            // 
            // reportToolStripMenuItem
            // 
            this.reportToolStripMenuItem.Name = "reportToolStripMenuItem";
            this.reportToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.reportToolStripMenuItem.Text = "Report";
            this.reportToolStripMenuItem.Click += new System.EventHandler(this.reportToolStripMenuItem_Click);
            // 
            // rowsToolStripMenuItem
            // 
            this.rowsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fromDownToUpToolStripMenuItem,
            this.splitPageToolStripMenuItem,
            this.groupingToolStripMenuItem,
            this.applySortRulesToolStripMenuItem});
            this.rowsToolStripMenuItem.Name = "rowsToolStripMenuItem";
            this.rowsToolStripMenuItem.Size = new System.Drawing.Size(47, 20);
            this.rowsToolStripMenuItem.Text = "Rows";
            this.rowsToolStripMenuItem.MouseDown += new System.Windows.Forms.MouseEventHandler(this.rowsToolStripMenuItem_MouseDown);
            // 
            // fromDownToUpToolStripMenuItem
            // 
            this.fromDownToUpToolStripMenuItem.Name = "fromDownToUpToolStripMenuItem";
            this.fromDownToUpToolStripMenuItem.Size = new System.Drawing.Size(173, 22);
            this.fromDownToUpToolStripMenuItem.Text = "From down to up";
            this.fromDownToUpToolStripMenuItem.Click += new System.EventHandler(this.fromDownToUpToolStripMenuItem_Click);
            // 
            // splitPageToolStripMenuItem
            // 
            this.splitPageToolStripMenuItem.Name = "splitPageToolStripMenuItem";
            this.splitPageToolStripMenuItem.Size = new System.Drawing.Size(173, 22);
            this.splitPageToolStripMenuItem.Text = "Split page";
            this.splitPageToolStripMenuItem.Click += new System.EventHandler(this.splitButtonClick);
            // 
            // groupingToolStripMenuItem
            // 
            this.groupingToolStripMenuItem.Name = "groupingToolStripMenuItem";
            this.groupingToolStripMenuItem.Size = new System.Drawing.Size(173, 22);
            this.groupingToolStripMenuItem.Text = "Sorting rules";
            this.groupingToolStripMenuItem.Click += new System.EventHandler(this.groupingToolStripMenuItem_Click);
            // 
            // applySortRulesToolStripMenuItem
            // 
            this.applySortRulesToolStripMenuItem.Name = "applySortRulesToolStripMenuItem";
            this.applySortRulesToolStripMenuItem.Size = new System.Drawing.Size(173, 22);
            this.applySortRulesToolStripMenuItem.Text = "Apply sorting rules";
            this.applySortRulesToolStripMenuItem.Click += new System.EventHandler(this.applySortRulesToolStripMenuItem_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveToolStripButton,
            this.toolStripSeparator,
            this.cutToolStripButton,
            this.copyToolStripButton,
            this.pasteToolStripButton});
            this.toolStrip1.Location = new System.Drawing.Point(4, 75);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.toolStrip1.Size = new System.Drawing.Size(110, 25);
            this.toolStrip1.TabIndex = 18;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // saveToolStripButton
            // 
            this.saveToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.saveToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("saveToolStripButton.Image")));
            this.saveToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveToolStripButton.Name = "saveToolStripButton";
            this.saveToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.saveToolStripButton.Text = "&Save";
            this.saveToolStripButton.Click += new System.EventHandler(this.saveToFileToolStripMenuItem_Click);
            // 
            // toolStripSeparator
            // 
            this.toolStripSeparator.Name = "toolStripSeparator";
            this.toolStripSeparator.Size = new System.Drawing.Size(6, 25);
            // 
            // cutToolStripButton
            // 
            this.cutToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cutToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("cutToolStripButton.Image")));
            this.cutToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cutToolStripButton.Name = "cutToolStripButton";
            this.cutToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.cutToolStripButton.Text = "C&ut";
            // 
            // copyToolStripButton
            // 
            this.copyToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.copyToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("copyToolStripButton.Image")));
            this.copyToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.copyToolStripButton.Name = "copyToolStripButton";
            this.copyToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.copyToolStripButton.Text = "&Copy";
            // 
            // pasteToolStripButton
            // 
            this.pasteToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.pasteToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("pasteToolStripButton.Image")));
            this.pasteToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.pasteToolStripButton.Name = "pasteToolStripButton";
            this.pasteToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.pasteToolStripButton.Text = "&Paste";
            // 
            // toolStripContainer1
            // 
            // 
            // toolStripContainer1.BottomToolStripPanel
            // 
            this.toolStripContainer1.BottomToolStripPanel.BackColor = System.Drawing.SystemColors.Control;
            this.toolStripContainer1.BottomToolStripPanelVisible = false;
            // 
            // toolStripContainer1.ContentPanel
            // 
            this.toolStripContainer1.ContentPanel.AutoScroll = true;
            this.toolStripContainer1.ContentPanel.BackColor = System.Drawing.SystemColors.Control;
            this.toolStripContainer1.ContentPanel.Controls.Add(this.tableEditorPanel);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.panel1);
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(887, 334);
            this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer1.Location = new System.Drawing.Point(0, 24);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.Size = new System.Drawing.Size(887, 584);
            this.toolStripContainer1.TabIndex = 19;
            this.toolStripContainer1.Text = "toolStripContainer1";
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            this.toolStripContainer1.TopToolStripPanel.BackColor = System.Drawing.SystemColors.Control;
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip8);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip6);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip5);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip4);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip2);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.inscribeToolStrip);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip7);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip3);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip10);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip9);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.sortToolStrip);
            // 
            // panel1
            // 
            this.panel1.AutoSize = true;
            this.panel1.Controls.Add(this.textBox1);
            this.panel1.Controls.Add(this.mnemonicEditBox);
            this.panel1.Controls.Add(this.expressionSymbolLabel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(887, 26);
            this.panel1.TabIndex = 20;
            // 
            // toolStrip8
            // 
            this.toolStrip8.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip8.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.upStripButton,
            this.downStripButton,
            this.leftStripButton,
            this.rightStripButton});
            this.toolStrip8.Location = new System.Drawing.Point(46, 0);
            this.toolStrip8.Name = "toolStrip8";
            this.toolStrip8.Size = new System.Drawing.Size(104, 25);
            this.toolStrip8.TabIndex = 23;
            // 
            // upStripButton
            // 
            this.upStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.upStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.upStripButton.Name = "upStripButton";
            this.upStripButton.Size = new System.Drawing.Size(23, 22);
            this.upStripButton.Text = "Move up";
            this.upStripButton.Click += new System.EventHandler(this.upStripButton_Click);
            // 
            // downStripButton
            // 
            this.downStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.downStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.downStripButton.Name = "downStripButton";
            this.downStripButton.Size = new System.Drawing.Size(23, 22);
            this.downStripButton.Text = "Move down";
            this.downStripButton.Click += new System.EventHandler(this.downStripButton_Click);
            // 
            // leftStripButton
            // 
            this.leftStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.leftStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.leftStripButton.Name = "leftStripButton";
            this.leftStripButton.Size = new System.Drawing.Size(23, 22);
            this.leftStripButton.Text = "Move left";
            this.leftStripButton.Click += new System.EventHandler(this.leftStripButton_Click);
            // 
            // rightStripButton
            // 
            this.rightStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.rightStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.rightStripButton.Name = "rightStripButton";
            this.rightStripButton.Size = new System.Drawing.Size(23, 22);
            this.rightStripButton.Text = "Move right";
            this.rightStripButton.Click += new System.EventHandler(this.rightStripButton_Click);
            // 
            // toolStrip6
            // 
            this.toolStrip6.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip6.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.splitButton,
            this.mergeButton});
            this.toolStrip6.Location = new System.Drawing.Point(92, 25);
            this.toolStrip6.Name = "toolStrip6";
            this.toolStrip6.Size = new System.Drawing.Size(58, 25);
            this.toolStrip6.TabIndex = 0;
            this.toolStrip6.Text = "toolStrip6";
            // 
            // splitButton
            // 
            this.splitButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.splitButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.splitButton.Name = "splitButton";
            this.splitButton.Size = new System.Drawing.Size(23, 22);
            this.splitButton.Text = "Split page";
            this.splitButton.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            this.splitButton.Click += new System.EventHandler(this.splitButtonClick);
            // 
            // mergeButton
            // 
            this.mergeButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.mergeButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.mergeButton.Name = "mergeButton";
            this.mergeButton.Size = new System.Drawing.Size(23, 22);
            this.mergeButton.Text = "Merge cells";
            this.mergeButton.Click += new System.EventHandler(this.mergeButton_Click);
            // 
            // toolStrip5
            // 
            this.toolStrip5.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip5.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.leftBorderButton,
            this.bottomBorderButton,
            this.topBorderButton,
            this.rightBorderButton,
            this.allBordersButton,
            this.noneBordersButton});
            this.toolStrip5.Location = new System.Drawing.Point(3, 50);
            this.toolStrip5.Name = "toolStrip5";
            this.toolStrip5.Size = new System.Drawing.Size(150, 25);
            this.toolStrip5.TabIndex = 0;
            this.toolStrip5.Text = "toolStrip5";
            // 
            // leftBorderButton
            // 
            this.leftBorderButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.leftBorderButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.leftBorderButton.Name = "leftBorderButton";
            this.leftBorderButton.Size = new System.Drawing.Size(23, 22);
            this.leftBorderButton.Text = "Switch Left border";
            this.leftBorderButton.Click += new System.EventHandler(this.leftBorderButton_Click);
            // 
            // bottomBorderButton
            // 
            this.bottomBorderButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.bottomBorderButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bottomBorderButton.Name = "bottomBorderButton";
            this.bottomBorderButton.Size = new System.Drawing.Size(23, 22);
            this.bottomBorderButton.Text = "Switch bottom border";
            this.bottomBorderButton.Click += new System.EventHandler(this.bottomBorderButton_Click);
            // 
            // topBorderButton
            // 
            this.topBorderButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.topBorderButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.topBorderButton.Name = "topBorderButton";
            this.topBorderButton.Size = new System.Drawing.Size(23, 22);
            this.topBorderButton.Text = "Switch top border";
            this.topBorderButton.Click += new System.EventHandler(this.topBorderButton_Click);
            // 
            // rightBorderButton
            // 
            this.rightBorderButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.rightBorderButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.rightBorderButton.Name = "rightBorderButton";
            this.rightBorderButton.Size = new System.Drawing.Size(23, 22);
            this.rightBorderButton.Text = "Switch rigth border";
            this.rightBorderButton.Click += new System.EventHandler(this.rightBorderButton_Click);
            // 
            // allBordersButton
            // 
            this.allBordersButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.allBordersButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.allBordersButton.Name = "allBordersButton";
            this.allBordersButton.Size = new System.Drawing.Size(23, 22);
            this.allBordersButton.Text = "Set all borders";
            this.allBordersButton.Click += new System.EventHandler(this.allBordersButton_Click);
            // 
            // noneBordersButton
            // 
            this.noneBordersButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.noneBordersButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.noneBordersButton.Name = "noneBordersButton";
            this.noneBordersButton.Size = new System.Drawing.Size(23, 22);
            this.noneBordersButton.Text = "Remove borders";
            this.noneBordersButton.Click += new System.EventHandler(this.noneBordersButton_Click);
            // 
            // toolStrip4
            // 
            this.toolStrip4.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip4.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.toolStrip4.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.topAlignButton,
            this.centerVAlignButton,
            this.bottomAlignButton});
            this.toolStrip4.Location = new System.Drawing.Point(3, 75);
            this.toolStrip4.Name = "toolStrip4";
            this.toolStrip4.Size = new System.Drawing.Size(81, 25);
            this.toolStrip4.TabIndex = 0;
            this.toolStrip4.Text = "toolStrip4";
            this.toolStrip4.Visible = false;
            // 
            // topAlignButton
            // 
            this.topAlignButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.topAlignButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.topAlignButton.Name = "topAlignButton";
            this.topAlignButton.Size = new System.Drawing.Size(23, 22);
            this.topAlignButton.Text = "Align text to the top";
            this.topAlignButton.Click += new System.EventHandler(this.topAlignButton_Click);
            // 
            // centerVAlignButton
            // 
            this.centerVAlignButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.centerVAlignButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.centerVAlignButton.Name = "centerVAlignButton";
            this.centerVAlignButton.Size = new System.Drawing.Size(23, 22);
            this.centerVAlignButton.Text = "Align text to the center by vertical";
            this.centerVAlignButton.Click += new System.EventHandler(this.centerVAlignButton_Click);
            // 
            // bottomAlignButton
            // 
            this.bottomAlignButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.bottomAlignButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bottomAlignButton.Name = "bottomAlignButton";
            this.bottomAlignButton.Size = new System.Drawing.Size(23, 22);
            this.bottomAlignButton.Text = "Align text to the bottom";
            this.bottomAlignButton.Click += new System.EventHandler(this.bottomAlignButton_Click);
            // 
            // toolStrip2
            // 
            this.toolStrip2.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.undoButton,
            this.forwardButton});
            this.toolStrip2.Location = new System.Drawing.Point(3, 100);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Size = new System.Drawing.Size(58, 25);
            this.toolStrip2.TabIndex = 26;
            // 
            // undoButton
            // 
            this.undoButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.undoButton.Enabled = false;
            this.undoButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.undoButton.Name = "undoButton";
            this.undoButton.Size = new System.Drawing.Size(23, 22);
            this.undoButton.Text = "Undo";
            this.undoButton.Click += new System.EventHandler(this.undoButton_Click);
            // 
            // forwardButton
            // 
            this.forwardButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.forwardButton.Enabled = false;
            this.forwardButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.forwardButton.Name = "forwardButton";
            this.forwardButton.Size = new System.Drawing.Size(23, 22);
            this.forwardButton.Text = "Redo";
            this.forwardButton.Click += new System.EventHandler(this.forwardButton_Click);
            // 
            // inscribeToolStrip
            // 
            this.inscribeToolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.inscribeToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.horizontalInscribeButton,
            this.verticalInscribeButton,
            this.contentAlignToolStripDropDownButton});
            this.inscribeToolStrip.Location = new System.Drawing.Point(45, 125);
            this.inscribeToolStrip.Name = "inscribeToolStrip";
            this.inscribeToolStrip.Size = new System.Drawing.Size(73, 25);
            this.inscribeToolStrip.TabIndex = 27;
            // 
            // horizontalInscribeButton
            // 
            this.horizontalInscribeButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.horizontalInscribeButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.какЕстьToolStripMenuItem,
            this.сжиматьПоГоризонталиToolStripMenuItem,
            this.переноситьПоСловамToolStripMenuItem});
            this.horizontalInscribeButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.horizontalInscribeButton.Name = "horizontalInscribeButton";
            this.horizontalInscribeButton.Size = new System.Drawing.Size(16, 22);
            this.horizontalInscribeButton.Text = "Horizontal inscribe";
            // 
            // какЕстьToolStripMenuItem
            // 
            this.какЕстьToolStripMenuItem.Name = "какЕстьToolStripMenuItem";
            this.какЕстьToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.какЕстьToolStripMenuItem.Tag = "0";
            this.какЕстьToolStripMenuItem.Text = "Как есть";
            this.какЕстьToolStripMenuItem.Click += new System.EventHandler(this.horizontalInscribeToolStripMenuItem_Click);
            // 
            // сжиматьПоГоризонталиToolStripMenuItem
            // 
            this.сжиматьПоГоризонталиToolStripMenuItem.Name = "сжиматьПоГоризонталиToolStripMenuItem";
            this.сжиматьПоГоризонталиToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.сжиматьПоГоризонталиToolStripMenuItem.Tag = "1";
            this.сжиматьПоГоризонталиToolStripMenuItem.Text = "Сжимать по горизонтали";
            this.сжиматьПоГоризонталиToolStripMenuItem.Click += new System.EventHandler(this.horizontalInscribeToolStripMenuItem_Click);
            // 
            // переноситьПоСловамToolStripMenuItem
            // 
            this.переноситьПоСловамToolStripMenuItem.Name = "переноситьПоСловамToolStripMenuItem";
            this.переноситьПоСловамToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.переноситьПоСловамToolStripMenuItem.Tag = "3";
            this.переноситьПоСловамToolStripMenuItem.Text = "Переносить по словам";
            this.переноситьПоСловамToolStripMenuItem.Click += new System.EventHandler(this.horizontalInscribeToolStripMenuItem_Click);
            // 
            // verticalInscribeButton
            // 
            this.verticalInscribeButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.verticalInscribeButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.какЕстьToolStripMenuItem1,
            this.уменьшатьВысотуТекстаToolStripMenuItem,
            this.увеличитьВысотуСтрокиToolStripMenuItem,
            this.добавлятьСтрокиToolStripMenuItem});
            this.verticalInscribeButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.verticalInscribeButton.Name = "verticalInscribeButton";
            this.verticalInscribeButton.Size = new System.Drawing.Size(16, 22);
            this.verticalInscribeButton.Text = "Vertical inscribe";
            // 
            // какЕстьToolStripMenuItem1
            // 
            this.какЕстьToolStripMenuItem1.Name = "какЕстьToolStripMenuItem1";
            this.какЕстьToolStripMenuItem1.Size = new System.Drawing.Size(216, 22);
            this.какЕстьToolStripMenuItem1.Tag = "0";
            this.какЕстьToolStripMenuItem1.Text = "Как есть";
            this.какЕстьToolStripMenuItem1.Click += new System.EventHandler(this.verticalInscribeToolStripMenuItem_Click);
            // 
            // уменьшатьВысотуТекстаToolStripMenuItem
            // 
            this.уменьшатьВысотуТекстаToolStripMenuItem.Name = "уменьшатьВысотуТекстаToolStripMenuItem";
            this.уменьшатьВысотуТекстаToolStripMenuItem.Size = new System.Drawing.Size(216, 22);
            this.уменьшатьВысотуТекстаToolStripMenuItem.Tag = "1";
            this.уменьшатьВысотуТекстаToolStripMenuItem.Text = "Уменьшать высоту текста";
            this.уменьшатьВысотуТекстаToolStripMenuItem.Click += new System.EventHandler(this.verticalInscribeToolStripMenuItem_Click);
            // 
            // увеличитьВысотуСтрокиToolStripMenuItem
            // 
            this.увеличитьВысотуСтрокиToolStripMenuItem.Name = "увеличитьВысотуСтрокиToolStripMenuItem";
            this.увеличитьВысотуСтрокиToolStripMenuItem.Size = new System.Drawing.Size(216, 22);
            this.увеличитьВысотуСтрокиToolStripMenuItem.Tag = "2";
            this.увеличитьВысотуСтрокиToolStripMenuItem.Text = "Увеличить высоту строки";
            this.увеличитьВысотуСтрокиToolStripMenuItem.Click += new System.EventHandler(this.verticalInscribeToolStripMenuItem_Click);
            // 
            // добавлятьСтрокиToolStripMenuItem
            // 
            this.добавлятьСтрокиToolStripMenuItem.Name = "добавлятьСтрокиToolStripMenuItem";
            this.добавлятьСтрокиToolStripMenuItem.Size = new System.Drawing.Size(216, 22);
            this.добавлятьСтрокиToolStripMenuItem.Tag = "3";
            this.добавлятьСтрокиToolStripMenuItem.Text = "Добавлять строки";
            this.добавлятьСтрокиToolStripMenuItem.Click += new System.EventHandler(this.verticalInscribeToolStripMenuItem_Click);
            // 
            // contentAlignToolStripDropDownButton
            // 
            this.contentAlignToolStripDropDownButton.AutoSize = false;
            this.contentAlignToolStripDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.contentAlignToolStripDropDownButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.contentAlignToolStripDropDownButton.Name = "contentAlignToolStripDropDownButton";
            this.contentAlignToolStripDropDownButton.Size = new System.Drawing.Size(29, 22);
            this.contentAlignToolStripDropDownButton.Text = "Align";
            // 
            // toolStrip3
            // 
            this.toolStrip3.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.leftAlignButton,
            this.centerHAlignButton,
            this.rightAlignButton});
            this.toolStrip3.Location = new System.Drawing.Point(3, 150);
            this.toolStrip3.Name = "toolStrip3";
            this.toolStrip3.Size = new System.Drawing.Size(81, 25);
            this.toolStrip3.TabIndex = 20;
            this.toolStrip3.Visible = false;
            // 
            // leftAlignButton
            // 
            this.leftAlignButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.leftAlignButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.leftAlignButton.Name = "leftAlignButton";
            this.leftAlignButton.Size = new System.Drawing.Size(23, 22);
            this.leftAlignButton.Text = "Align text to the left";
            this.leftAlignButton.Click += new System.EventHandler(this.leftAlignButton_Click);
            // 
            // centerHAlignButton
            // 
            this.centerHAlignButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.centerHAlignButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.centerHAlignButton.Name = "centerHAlignButton";
            this.centerHAlignButton.Size = new System.Drawing.Size(23, 22);
            this.centerHAlignButton.Text = "Align text to the center";
            this.centerHAlignButton.Click += new System.EventHandler(this.centerHAlignButton_Click);
            // 
            // rightAlignButton
            // 
            this.rightAlignButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.rightAlignButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.rightAlignButton.Name = "rightAlignButton";
            this.rightAlignButton.Size = new System.Drawing.Size(23, 22);
            this.rightAlignButton.Text = "Align text to the right";
            this.rightAlignButton.Click += new System.EventHandler(this.rightAlignButton_Click);
            // 
            // toolStrip7
            // 
            this.toolStrip7.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip7.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.recalcTable});
            this.toolStrip7.Location = new System.Drawing.Point(3, 150);
            this.toolStrip7.Name = "toolStrip7";
            this.toolStrip7.Size = new System.Drawing.Size(35, 25);
            this.toolStrip7.TabIndex = 28;
            // 
            // recalcTable
            // 
            this.recalcTable.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.recalcTable.Image = ((System.Drawing.Image)(resources.GetObject("recalcTable.Image")));
            this.recalcTable.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.recalcTable.Name = "recalcTable";
            this.recalcTable.Size = new System.Drawing.Size(23, 22);
            this.recalcTable.Text = "Recalculate";
            this.recalcTable.Click += new System.EventHandler(this.recalcTable_Click);
            // 
            // toolStrip10
            // 
            this.toolStrip10.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip10.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel2,
            this.fillColorToolStripButton,
            this.toolStripLabel3,
            this.toolStripTextColorButton});
            this.toolStrip10.Location = new System.Drawing.Point(3, 175);
            this.toolStrip10.Name = "toolStrip10";
            this.toolStrip10.Size = new System.Drawing.Size(100, 25);
            this.toolStrip10.TabIndex = 29;
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Size = new System.Drawing.Size(52, 22);
            this.toolStripLabel2.Tag = "Не хотят видить на панели. Баг 27808";
            this.toolStripLabel2.Text = "Fill color";
            this.toolStripLabel2.Visible = false;
            // 
            // fillColorToolStripButton
            // 
            this.fillColorToolStripButton.AutoSize = false;
            this.fillColorToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.fillColorToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("fillColorToolStripButton.Image")));
            this.fillColorToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.fillColorToolStripButton.Name = "fillColorToolStripButton";
            this.fillColorToolStripButton.Size = new System.Drawing.Size(29, 22);
            this.fillColorToolStripButton.Tag = "Не хотят видить на панели. Баг 27808";
            this.fillColorToolStripButton.Text = "toolStripDropDownButton1";
            this.fillColorToolStripButton.Visible = false;
            // 
            // toolStripLabel3
            // 
            this.toolStripLabel3.Name = "toolStripLabel3";
            this.toolStripLabel3.Size = new System.Drawing.Size(59, 22);
            this.toolStripLabel3.Text = "Text color";
            // 
            // toolStripTextColorButton
            // 
            this.toolStripTextColorButton.AutoSize = false;
            this.toolStripTextColorButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripTextColorButton.Image = ((System.Drawing.Image)(resources.GetObject("toolStripTextColorButton.Image")));
            this.toolStripTextColorButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripTextColorButton.Name = "toolStripTextColorButton";
            this.toolStripTextColorButton.Size = new System.Drawing.Size(29, 22);
            this.toolStripTextColorButton.Text = "toolStripDropDownButton1";
            // 
            // toolStrip9
            // 
            this.toolStrip9.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip9.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.borderSelectorDropDownButton,
            this.borderColorToolStripButton});
            this.toolStrip9.Location = new System.Drawing.Point(49, 200);
            this.toolStrip9.Name = "toolStrip9";
            this.toolStrip9.Size = new System.Drawing.Size(101, 25);
            this.toolStrip9.TabIndex = 25;
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(47, 22);
            this.toolStripLabel1.Text = "Borders";
            // 
            // borderSelectorDropDownButton
            // 
            this.borderSelectorDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.borderSelectorDropDownButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.borderSelectorDropDownButton.Name = "borderSelectorDropDownButton";
            this.borderSelectorDropDownButton.Size = new System.Drawing.Size(13, 22);
            this.borderSelectorDropDownButton.Text = "Borders";
            // 
            // borderColorToolStripButton
            // 
            this.borderColorToolStripButton.AutoSize = false;
            this.borderColorToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.borderColorToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.borderColorToolStripButton.Name = "borderColorToolStripButton";
            this.borderColorToolStripButton.Size = new System.Drawing.Size(29, 22);
            this.borderColorToolStripButton.Text = "Border color";
            // 
            // sortToolStrip
            // 
            this.sortToolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.sortToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ascendingToolStripButton,
            this.descendingToolStripButton,
            this.sumToolStripButton});
            this.sortToolStrip.Location = new System.Drawing.Point(3, 225);
            this.sortToolStrip.Name = "sortToolStrip";
            this.sortToolStrip.Size = new System.Drawing.Size(81, 25);
            this.sortToolStrip.TabIndex = 31;
            // 
            // ascendingToolStripButton
            // 
            this.ascendingToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ascendingToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("ascendingToolStripButton.Image")));
            this.ascendingToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ascendingToolStripButton.Name = "ascendingToolStripButton";
            this.ascendingToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.ascendingToolStripButton.Text = "По возрастанию";
            this.ascendingToolStripButton.Click += new System.EventHandler(this.ascendingToolStripButton_Click);
            // 
            // descendingToolStripButton
            // 
            this.descendingToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.descendingToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("descendingToolStripButton.Image")));
            this.descendingToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.descendingToolStripButton.Name = "descendingToolStripButton";
            this.descendingToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.descendingToolStripButton.Text = "По убыванию";
            this.descendingToolStripButton.Click += new System.EventHandler(this.descendingToolStripButton_Click);
            // 
            // sumToolStripButton
            // 
            this.sumToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sumToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("sumToolStripButton.Image")));
            this.sumToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.sumToolStripButton.Name = "sumToolStripButton";
            this.sumToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.sumToolStripButton.Text = "Сумма";
            this.sumToolStripButton.Click += new System.EventHandler(this.sumToolStripButton_Click);
            // 
            // TableEditorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(887, 608);
            this.Controls.Add(this.toolStripContainer1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(500, 500);
            this.Name = "TableEditorForm";
            this.ShowInTaskbar = false;
            this.Text = "Table editor";
            this.Load += new System.EventHandler(this.TableEditorForm_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.ContentPanel.PerformLayout();
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.toolStrip8.ResumeLayout(false);
            this.toolStrip8.PerformLayout();
            this.toolStrip6.ResumeLayout(false);
            this.toolStrip6.PerformLayout();
            this.toolStrip5.ResumeLayout(false);
            this.toolStrip5.PerformLayout();
            this.toolStrip4.ResumeLayout(false);
            this.toolStrip4.PerformLayout();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.inscribeToolStrip.ResumeLayout(false);
            this.inscribeToolStrip.PerformLayout();
            this.toolStrip3.ResumeLayout(false);
            this.toolStrip3.PerformLayout();
            this.toolStrip7.ResumeLayout(false);
            this.toolStrip7.PerformLayout();
            this.toolStrip10.ResumeLayout(false);
            this.toolStrip10.PerformLayout();
            this.toolStrip9.ResumeLayout(false);
            this.toolStrip9.PerformLayout();
            this.sortToolStrip.ResumeLayout(false);
            this.sortToolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
