/*
 * Runs a two-step wizard for merging one IFC model into another. In step one, the user matches
 * spatial containers between the two models by dragging nodes between two table trees. In step
 * two, the user chooses which element types the merge may delete. All matching state lives in the
 * public MergeDialogViewModel. The form only mirrors that state: it redraws a tree when the view
 * model's node collection changes, and it writes the checked types back to the view model when the
 * user finishes. Step navigation rewires the same Next button, so SetupNextButton must run after
 * the step panels are registered.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LorreVan;
using MyControls.TableTreeView;

namespace LorreVanDialogs
{
    #region IfcMergeDialog Class
    /// <summary>
    /// Дилоговое окно для слияния двух ifc моделей.
    /// </summary>
    public class IfcMergeDialog : Form
    {
        #region Constructor and Distructor
        public IfcMergeDialog(Model model, Model modelUpdate)
        {
            InitializeComponent();

            // Creating the view model also guesses the first container matches, so the trees are
            // built with those matches already in place.
            m_ViewModel = new MergeDialogViewModel(model, modelUpdate);
            m_ViewModel.LeftTree = new WinFormsTreeViewModel(oldTreeView);
            m_ViewModel.RightTree = new WinFormsTreeViewModel(newTreeView);
            // Nodes are filled here, before the CollectionChanged subscriptions below, so this
            // first fill raises no redraw; InitControlsForStep1 draws the trees explicitly
            // instead.
            m_ViewModel.PopulateTreeViews();

            m_ViewModel.LeftTree.Children.CollectionChanged += OldTreeViewCollectionChanged;
            m_ViewModel.RightTree.Children.CollectionChanged += NewTreeViewCollectionChanged;

            InitControlsForStep1();
            InitControlsForStep2();

            // The panel order here defines the step indexes used by SetInterfaceForStep and the
            // view model's CurrentStepIndex: index 0 is step1Panel and index 1 is step2Panel.
            m_stepsPanels.Add(step1Panel);
            m_stepsPanels.Add(step2Panel);

            // These calls read m_stepsPanels.Count, so they must come after the panels are added;
            // with an empty list, step 0 would already be treated as the last step.
            SetupNextButton();
            SetupPrevButton();

            // Back is wired once here, while Next is rewired on every step change because its
            // handler depends on the step.
            prevStepButton.Click += prevStepButton_Click;
            SetInterfaceForStep(0);
        }
        #endregion //Constructor and Distructor

        #region Private Methods

        private void OldTreeViewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            MatchDialogCommonMethods.PopulateTreeView(oldTreeView, m_ViewModel.LeftTree.Children.OfType<MergeTreeNodeViewModel>());
        }

        private void NewTreeViewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            MatchDialogCommonMethods.PopulateTreeView(newTreeView, m_ViewModel.RightTree.Children.OfType<MergeTreeNodeViewModel>());
        }

        void ContainersTreeView_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = e.AllowedEffect;
        }

        void ContainersTreeView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            MatchDialogCommonMethods.ItemDrag(this, m_ViewModel, e);
        }

        void ContainersTreeView_DragOver(object sender, DragEventArgs e)
        {
            MatchDialogCommonMethods.DragOver(m_ViewModel, sender, e);
        }

        void ContainersTreeView_DragDrop(object sender, DragEventArgs e)
        {
            MatchDialogCommonMethods.DragDrop(m_ViewModel, sender, e);
        }

        /// <summary>
        /// Mirrors the selection onto the matched node in the other tree; other actions such as
        /// expand or collapse are ignored.
        /// </summary>
        void ContainersTreeView_AfterSelect(object sender, TableTreeViewEventArgs e)
        {
            if (e.Node == null)
                return;

            if (e.Action == TreeViewAction.ByKeyboard || e.Action == TreeViewAction.ByMouse || 
                e.Action == TreeViewAction.Unknown)
            {
                // The view model is found from the clicked control node, and its own tree model is
                // told to select it before the matching node is looked up.
                MatcherTreeNodeViewModel<BaseObject> nodeViewModel = TreeMatchDialogViewModel<BaseObject>.GetViewModel(e.Node);
                nodeViewModel.TreeView.SelectedNode = nodeViewModel;
                m_ViewModel.SelectMatchOf(nodeViewModel);
            }
        }

        private void SetTreeViewsStep1DragDropEvents()
        {
            oldTreeView.ItemDrag += ContainersTreeView_ItemDrag;
            oldTreeView.DragOver += ContainersTreeView_DragOver;
            oldTreeView.DragEnter += ContainersTreeView_DragEnter;
            oldTreeView.DragDrop += ContainersTreeView_DragDrop;
            oldTreeView.AfterSelect += ContainersTreeView_AfterSelect;

            newTreeView.ItemDrag += ContainersTreeView_ItemDrag;
            newTreeView.DragOver += ContainersTreeView_DragOver;
            newTreeView.DragEnter += ContainersTreeView_DragEnter;
            newTreeView.DragDrop += ContainersTreeView_DragDrop;
            newTreeView.AfterSelect += ContainersTreeView_AfterSelect;
        }

        /// <summary>
        /// Shows exactly one step panel, because both panels fill the same area. For example,
        /// stepIndex 1 hides step1Panel, shows step2Panel and turns Next into the finish button.
        /// Indexes other than 0 and 1 leave the window title unchanged.
        /// </summary>
        private void SetInterfaceForStep(int stepIndex)
        {
            for (int i = 0; i < m_stepsPanels.Count; i++)
            {
                m_stepsPanels[i].Visible = i == stepIndex;
            }
            switch (stepIndex)
            {
                case 0:
                    Text = "Шаг 1: Сопоставление контейнеров.";
                    break;
                case 1:
                    Text = "Шаг 2: Выбор типов сущностей, разрешенных к удалению.";
                    break;
            }

            SetupNextButton();
            SetupPrevButton();
        }

        private void InitControlsForStep1()
        {
            // The second argument names the bound node property; Type, Guid and MatchingObject are
            // properties of MergeTreeNodeViewModel.
            oldTreeView.AddDataColumn("Тип", "Type", 150);
            oldTreeView.AddDataColumn("Название", "Caption", 120);
            oldTreeView.AddDataColumn("GUID", "Guid", 225);

            newTreeView.AddDataColumn("Тип", "Type", 150);
            newTreeView.AddDataColumn("Название", "Caption", 120);
            newTreeView.AddDataColumn("GUID", "Guid", 225);
            // Only the right tree shows which object each node is matched to.
            newTreeView.AddDataColumn("Сопоставленный объект", "MatchingObject", 200);

            oldTreeView.AllowDrop = true;
            newTreeView.AllowDrop = true;

            SetTreeViewsStep1DragDropEvents();

            // A Reset event is passed by hand to build both trees from the nodes that
            // PopulateTreeViews added before the handlers were attached.
            OldTreeViewCollectionChanged(m_ViewModel.LeftTree.Children, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            NewTreeViewCollectionChanged(m_ViewModel.RightTree.Children, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            oldTreeView.ExpandAll();
            newTreeView.ExpandAll();
        }

        /// <summary>
        /// Lists every deletable type checked by default. The list box items keep the same order as
        /// DeletableTypes.Items, which finishButton_Click relies on.
        /// </summary>
        private void InitControlsForStep2()
        {
            deletableTypesListBox.Items.Clear();
            foreach (Type elementType in m_ViewModel.DeletableTypes.Items.Select(a => a.Value))
            {
                deletableTypesListBox.Items.Add(elementType, true);
            }
        }

        /// <summary>
        /// Both handlers are removed first, so repeated calls never leave Next with two handlers
        /// attached. With 2 panels, step 0 gives "Далее" (Next) and step 1 gives "Готово" (Finish).
        /// </summary>
        private void SetupNextButton()
        {
            nextStepButton.Click -= nextStepButton_Click;
            nextStepButton.Click -= finishButton_Click;
            if (m_ViewModel.CurrentStepIndex < m_stepsPanels.Count - 1)
            {
                nextStepButton.Text = "Далее";
                nextStepButton.Click += nextStepButton_Click;
                return;
            }
            nextStepButton.Text = "Готово";
            nextStepButton.Click += finishButton_Click;
        }

        /// <summary>
        /// Hiding Back on the first step keeps CurrentStepIndex from going below zero.
        /// </summary>
        private void SetupPrevButton()
        {
            if (m_ViewModel.CurrentStepIndex == 0)
            {
                prevStepButton.Visible = false;
                return;
            }
            else
            {
                prevStepButton.Text = "Назад";
                prevStepButton.Visible = true;
            }
        }

        #endregion // Private Methods

        #region Event Handlers

        /// <summary>
        /// Copies each check state by position into the view model, where Inmerge reads the
        /// IsChecked flags. The merge itself is not started here; this handler only sets
        /// DialogResult.OK and closes.
        /// </summary>
        private void finishButton_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < deletableTypesListBox.Items.Count; i++)
            {
                m_ViewModel.DeletableTypes.Items[i].IsChecked = deletableTypesListBox.GetItemCheckState(i) == CheckState.Checked;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Next is only attached while a later panel exists, so the index stays within the panel
        /// list.
        /// </summary>
        private void nextStepButton_Click(object sender, EventArgs e)
        {
            m_ViewModel.CurrentStepIndex++;
            SetInterfaceForStep(m_ViewModel.CurrentStepIndex);
        }

        private void prevStepButton_Click(object sender, EventArgs e)
        {
            m_ViewModel.CurrentStepIndex--;
            SetInterfaceForStep(m_ViewModel.CurrentStepIndex);
        }

        #endregion // Event Handlers

        #region Protected and Private Members

        /// <summary>
        /// Public so the owner can read the matches and run Inmerge after the dialog closes.
        /// </summary>
        public readonly MergeDialogViewModel m_ViewModel;
        /// <summary>
        /// Holds the step panels, whose positions are the step indexes.
        /// </summary>
        private readonly List<Panel> m_stepsPanels = new List<Panel>();

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Dispose method

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.step2Panel = new System.Windows.Forms.Panel();
            this.deletableTypesListBox = new System.Windows.Forms.CheckedListBox();
            this.step1Panel = new System.Windows.Forms.Panel();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.prevStepButton = new System.Windows.Forms.Button();
            this.nextStepButton = new System.Windows.Forms.Button();
            this.oldTreeView = new MyControls.TableTreeView.TableTreeView();
            this.newTreeView = new MyControls.TableTreeView.TableTreeView();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.step2Panel.SuspendLayout();
            this.step1Panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.step2Panel);
            this.splitContainer1.Panel1.Controls.Add(this.step1Panel);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.prevStepButton);
            this.splitContainer1.Panel2.Controls.Add(this.nextStepButton);
            this.splitContainer1.Size = new System.Drawing.Size(562, 399);
            this.splitContainer1.SplitterDistance = 358;
            this.splitContainer1.TabIndex = 0;
            // 
            // step2Panel
            // 
            this.step2Panel.Controls.Add(this.deletableTypesListBox);
            this.step2Panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.step2Panel.Location = new System.Drawing.Point(0, 0);
            this.step2Panel.Name = "step2Panel";
            this.step2Panel.Size = new System.Drawing.Size(562, 358);
            this.step2Panel.TabIndex = 1;
            // 
            // deletableTypesListBox
            // 
            this.deletableTypesListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.deletableTypesListBox.FormattingEnabled = true;
            this.deletableTypesListBox.Location = new System.Drawing.Point(0, 0);
            this.deletableTypesListBox.Name = "deletableTypesListBox";
            this.deletableTypesListBox.Size = new System.Drawing.Size(562, 358);
            this.deletableTypesListBox.TabIndex = 0;
            // 
            // step1Panel
            // 
            this.step1Panel.Controls.Add(this.splitContainer2);
            this.step1Panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.step1Panel.Location = new System.Drawing.Point(0, 0);
            this.step1Panel.Name = "step1Panel";
            this.step1Panel.Size = new System.Drawing.Size(562, 358);
            this.step1Panel.TabIndex = 0;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.oldTreeView);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.newTreeView);
            this.splitContainer2.Size = new System.Drawing.Size(562, 358);
            this.splitContainer2.SplitterDistance = 225;
            this.splitContainer2.TabIndex = 0;
            // 
            // prevStepButton
            // 
            this.prevStepButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.prevStepButton.Location = new System.Drawing.Point(394, 11);
            this.prevStepButton.Name = "prevStepButton";
            this.prevStepButton.Size = new System.Drawing.Size(75, 23);
            this.prevStepButton.TabIndex = 1;
            this.prevStepButton.Text = "button2";
            this.prevStepButton.UseVisualStyleBackColor = true;
            // 
            // nextStepButton
            // 
            this.nextStepButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.nextStepButton.Location = new System.Drawing.Point(475, 11);
            this.nextStepButton.Name = "nextStepButton";
            this.nextStepButton.Size = new System.Drawing.Size(75, 23);
            this.nextStepButton.TabIndex = 0;
            this.nextStepButton.Text = "button1";
            this.nextStepButton.UseVisualStyleBackColor = true;
            // 
            // oldTreeView
            // 
            this.oldTreeView.ShowCheckBoxes = false;
            this.oldTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.oldTreeView.Indent = 19;
            this.oldTreeView.ItemHeight = 19;
            this.oldTreeView.ItemsContextMenuStrip = null;
            this.oldTreeView.Location = new System.Drawing.Point(0, 0);
            this.oldTreeView.MaxToolTipTextRows = 7;
            this.oldTreeView.Name = "entitiesTreeView";
            this.oldTreeView.ShowSearchResults = false;
            this.oldTreeView.Size = new System.Drawing.Size(225, 358);
            this.oldTreeView.TabIndex = 0;
            this.oldTreeView.Text = "tableTreeView1";
            this.oldTreeView.TopNode = null;
            // 
            // newTreeView
            // 
            this.newTreeView.ShowCheckBoxes = false;
            this.newTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.newTreeView.Indent = 19;
            this.newTreeView.ItemHeight = 19;
            this.newTreeView.ItemsContextMenuStrip = null;
            this.newTreeView.Location = new System.Drawing.Point(0, 0);
            this.newTreeView.MaxToolTipTextRows = 7;
            this.newTreeView.Name = "newTreeView";
            this.newTreeView.ShowSearchResults = false;
            this.newTreeView.Size = new System.Drawing.Size(333, 358);
            this.newTreeView.TabIndex = 0;
            this.newTreeView.Text = "tableTreeView2";
            this.newTreeView.TopNode = null;
            // 
            // IfcMergeDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(562, 399);
            this.Controls.Add(this.splitContainer1);
            this.Name = "IfcMergeDialog";
            this.Text = "IfcMergeDialog";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.step2Panel.ResumeLayout(false);
            this.step1Panel.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
        /// <summary>
        /// Dispose releases this container only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private SplitContainer splitContainer1;
        private Panel step1Panel;
        private SplitContainer splitContainer2;
        /// <summary>
        /// The left tree shows the containers of the model being merged into.
        /// </summary>
        private TableTreeView oldTreeView;
        /// <summary>
        /// The right tree shows the containers of the update model, with an extra matched-object
        /// column.
        /// </summary>
        private TableTreeView newTreeView;
        private Button prevStepButton;
        private Button nextStepButton;
        private Panel step2Panel;
        private CheckedListBox deletableTypesListBox;
        #endregion // Protected Members
    }
    #endregion  // IfcMergeDialog Class
}
