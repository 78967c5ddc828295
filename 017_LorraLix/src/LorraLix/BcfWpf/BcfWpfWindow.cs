/*
 * Shows BCF files, with their topics and comments, as a WPF tree for a host application. It keeps
 * one BcfDocumentRepresentation per host document Guid and swaps the tree's ItemsSource when
 * documents are activated, deactivated and closed. Each BCF lives in a temp file whose path is
 * mapped to a "bcf:"+Guid identifier. On save, the host events store those files and the
 * identifier list in the host document; on first activation they are read back. A topic or comment
 * enters edit mode by keeping a backup in StoredTopic or StoredComment and switching its header
 * template; OK commits the edit and Cancel restores the backup. Viewpoints are applied to, or
 * captured from, the host through the BcfPanApi events, and BcfPanApi_Changed fires once each time
 * the document goes from clean to dirty.
 */
using BcfElementClasses;
using BcfWpf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Vector3D = System.Windows.Media.Media3D.Vector3D;

namespace LorraLix.BcfWpf
{
    public partial class BcfWpfWindow : UserControl
    {
        #region Events

        /// <summary>
        /// Callbacks into the host. Apart from BcfPanApi_ActivatePanel, which uses ?.Invoke, they
        /// are raised directly, so the host is expected to subscribe to every event on the paths it
        /// triggers.
        /// </summary>
        public event ApplyViewpointEventHandler BcfPanApi_ApplyViewpoint;
        public event CreateViewpointEventHandler BcfPanApi_CreateViewpoint;
        public event ShowNotificationEventHandler BcfPanApi_ShowNotification;
        public event GetImportedIfcPathsEventHandler BcfPanApi_GetImportedIfcPaths;
        public event WriteDataToDocumentHandler BcfPanApi_WriteDataToDocument;
        public event WriteDataFromExternalFileToDocumentHandler BcfPanApi_WriteDataFromExternalFileToDocument;
        public event ReadDataFromDocumentToExternalFileHandler BcfPanApi_ReadDataFromDocumentToExternalFile;
        public event WriteBcfFileIdentifiersToDocumentHandler BcfPanApi_WriteBcfFileIdentifiersToDocument;
        public event ReadBcfFileIdentifiersFromDocumentHandler BcfPanApi_ReadBcfFileIdentifiersFromDocument;
        public event GetByteRepresentedScreenshotHandler BcfPanApi_GetByteRepresentedScreenshot;
        public event GetCameraHandler BcfPanApi_GetCamera;
        public event GetActiveSheetNameHandler BcfPanApi_GetActiveSheetName;
        public event ChangedHandler BcfPanApi_Changed;
        public event InitSaveDocumentHandler BcfPanApi_InitSaveDocument;
        public event ActivatePanelHandler BcfPanApi_ActivatePanel;

        /// <summary>
        /// Receives a stored viewpoint picked in the tree; the host moves its scene to match.
        /// </summary>
        public delegate void ApplyViewpointEventHandler(CustomViewpoint viewpoint);
        public delegate void ShowNotificationEventHandler(string text);
        /// <summary>
        /// Returns the paths of the IFC files loaded in the host. A null list makes CreateBcf do
        /// nothing and makes GetNonExistIfcFileNames return an empty list.
        /// </summary>
        public delegate List<string> GetImportedIfcPathsEventHandler();
        /// <summary>
        /// documentIdentifier is always the host document Guid here. Save passes null data for a
        /// BCF whose identifier was marked removed, under that identifier with its "-" stripped.
        /// </summary>
        public delegate bool WriteDataToDocumentHandler(object documentIdentifier, object dataIdentifier, object data);
        /// <summary>
        /// Called on save with the BCF temp file path as externalFileName, so the host can copy the
        /// written file into the document under its "bcf:" identifier.
        /// </summary>
        public delegate bool WriteDataFromExternalFileToDocumentHandler(string externalFileName, object documentIdentifier, object dataIdentifier);
        /// <summary>
        /// Called on first activation to have the host write a stored BCF into the given temp file,
        /// which is then read into the tree.
        /// </summary>
        public delegate bool ReadDataFromDocumentToExternalFileHandler(object documentIdentifier, string dataIdentifier, string externalFileName);
        /// <summary>
        /// Stores the list of live BCF identifiers under m_BCF_NAME_STORAGE. Entries prefixed with
        /// "-" are left out of the list.
        /// </summary>
        public delegate bool WriteBcfFileIdentifiersToDocumentHandler(object documentIdentifier, object dataIdentifier, List<string> bcfFileIdentifiers);
        /// <summary>
        /// A false result or a null list means no BCFs are restored for the document.
        /// </summary>
        public delegate bool ReadBcfFileIdentifiersFromDocumentHandler(object documentIdentifier, object dataIdentifier, out List<string> bcfFileIdentifiers);
        public delegate byte[] GetByteRepresentedScreenshotHandler();
        /// <summary>
        /// eye and target come in host units and are divided by m_platformCoefUnits; up may have
        /// any length because it is normalized. A false result skips creating the viewpoint.
        /// </summary>
        public delegate bool GetCameraHandler(out Point3D eye, out Point3D target, out Vector3D up, out bool isPerspective, out double scaleOrAngle);
        /// <summary>
        /// The outer key is an IFC file path ("" means no path). The inner byte key is non-zero for
        /// selected components and zero for components that are only visible. If either argument
        /// comes back null, no components are added to the viewpoint.
        /// </summary>
        public delegate void CreateViewpointEventHandler(ref Dictionary<string, Dictionary<byte, HashSet<string>>> visibleComponents, ref HashSet<string> notVisibleComponents);
        public delegate string GetActiveSheetNameHandler();
        public delegate void ChangedHandler();
        public delegate void InitSaveDocumentHandler();
        public delegate void ActivatePanelHandler();

        #endregion

        #region Fields

        /// <summary>
        /// Win32 dialog-code flags returned from the WM_GETDLGCODE hook, using the standard Win32
        /// values.
        /// </summary>
        [Flags]
        private enum m_DLGCODE : uint
        {
            None = 0u,
            DLGC_WANTARROWS = 0x00000001,
            DLGC_WANTTAB = 0x00000002,
            DLGC_WANTALLKEYS = 0x00000004,
            DLGC_HASSETSEL = 0x00000008,
            DLGC_WANTCHARS = 0x00000080,
        }
        /// <summary>
        /// Standard Win32 WM_GETDLGCODE message number, compared in ChildHwndSourceHook.
        /// </summary>
        private readonly int m_WM_GETDLGCODE = 0x0087;

        public const string BCF_EXTENSION_WITH_DOT = @".bcf";
        public const string BCFZIP_EXTENSION_WITH_DOT = @".bcfzip";

        //важно! не менять (для обратной совместимости!)
        private const string m_BCF_NAME_PREFIX = @"bcf:";
        //важно! не менять (для обратной совместимости!)
        private const string m_PANEL_TOPIC = @"PanelTopic";
        //важно! не менять (для обратной совместимости!)
        private const string m_PANEL_COMMENT = @"PanelComment";
        //важно! не менять (для обратной совместимости!)
        private const string m_PANEL_TOPIC_EDIT = @"PanelTopicEdit";
        //важно! не менять (для обратной совместимости!)
        private const string m_PANEL_TOPIC_VIEW = @"PanelTopicView";
        //важно! не менять (для обратной совместимости!)
        private const string m_PANEL_COMMENT_EDIT = @"PanelCommentEdit";
        //важно! не менять (для обратной совместимости!)
        private const string m_PANEL_COMMENT_VIEW = @"PanelCommentView";
        /// <summary>
        /// Key for the list of BCF identifiers in the host document; activation reads it and save
        /// writes it, so both must use the same key.
        /// </summary>
        private const string m_BCF_NAME_STORAGE = @"BcfNameStorage";

        /// <summary>
        /// Divisor for the captured camera eye and target coordinates. A value of 0 skips viewpoint
        /// capture to avoid dividing by zero.
        /// </summary>
        private double m_platformCoefUnits = 1.0;
        /// <summary>
        /// Passed to every XbimBcfAdapter this control creates.
        /// </summary>
        private double m_platformOrtCamScaleCoef = 1.0;
        /// <summary>
        /// Only stored and exposed through PlatformPerspCamOptimalAngle.
        /// </summary>
        private double m_platformPerspCamOptimalAngle = 60.0;

        private HwndSource m_hwndSource;

        /// <summary>
        /// Kept only so the host can read it back through PanelWrapper.
        /// </summary>
        private System.Windows.Forms.UserControl m_panelWrapper = null;

        /// <summary>
        /// Placeholder tile appended to viewpoint lists while a topic or comment is in edit mode.
        /// It has no camera, so IsViewpointForAdding is true for it, and clicking its tile captures
        /// a new viewpoint. New viewpoints are inserted before it so it stays last.
        /// </summary>
        private CustomViewpoint m_viewpointForAdding = new CustomViewpoint();
        /// <summary>
        /// One entry per host document Guid, created on first activation and removed on close.
        /// </summary>
        private List<BcfDocumentRepresentation> m_docReps = new List<BcfDocumentRepresentation>();

        /// <summary>
        /// Public and not assigned anywhere in this class.
        /// </summary>
        public TreeView LastClickedControl = null;
        private Control m_lastKeyboardFocusedControl = null;

        /// <summary>
        /// Container of the selected tree item, set by treeView_Selected and cleared when the
        /// selection becomes null. Most toolbar and keyboard actions work on it.
        /// </summary>
        public TreeViewItem m_selectedTvi = null;
        /// <summary>
        /// Representation of the active document. It is null until the first activation, and the
        /// save and close paths return early while it is null.
        /// </summary>
        private BcfDocumentRepresentation m_aDocRep = null;

        /// <summary>
        /// Pixel indent of a topic row inside its BCF row, measured once by CalculateIndents; -1
        /// means it has not been measured, and margins are not recalculated until it has.
        /// </summary>
        private int m_horizontalIndent = -1;
        /// <summary>
        /// Last seen visibility of the vertical scrollbar, used to recalculate margins only when it
        /// actually changes.
        /// </summary>
        private System.Windows.Visibility m_verticalScrollBarVisibility = System.Windows.Visibility.Collapsed;

        /// <summary>
        /// Warning text built when a viewpoint is applied while IFC files are missing. It is shown
        /// and cleared later by BcfPanApi_ShowNotExistIfcPathsWarning.
        /// </summary>
        private string m_notExistIfcFilesWarningText = string.Empty;

        /// <summary>
        /// Set by the inner viewpoint buttons (fullscreen, apply, delete, add to comment) so that
        /// the image-button click handlers skip their action once and then reset the flag.
        /// </summary>
        private bool m_isClickBottomButton = false;
        /// <summary>
        /// Makes the next gridImagesPanelEdit_Loaded use the layout for a comment that has just had
        /// a viewpoint attached; that handler clears the flag.
        /// </summary>
        private bool m_isLoadInitializedByAddToCommentButton = false;
        /// <summary>
        /// Counter, not a flag: it is set to the number of real viewpoints copied back into a
        /// comment, and each image panel load in the delete layout decrements it.
        /// </summary>
        private int m_isLoadInitializedByDeleteButton = 0;
        /// <summary>
        /// While true, text and control change handlers do not count changes as user edits. It is
        /// set before template swaps and comment exchanges and cleared by treeView_LayoutUpdated.
        /// </summary>
        private bool m_isIgnoreBcfChangesByControls = false;

        #endregion

        #region Properties

        public System.Windows.Forms.UserControl PanelWrapper => m_panelWrapper;
        public Control LastKeyboardFocusedControl => m_lastKeyboardFocusedControl;
        public double PlatformCoefUnits => m_platformCoefUnits;
        public double PlatformOrtCamScaleCoef => m_platformOrtCamScaleCoef;
        public double PlatformPerspCamOptimalAngle => m_platformPerspCamOptimalAngle;

        /// <summary>
        /// Right margins for topic and comment rows, recomputed by CalculateMargin from the
        /// measured indent and the scrollbar state.
        /// </summary>
        public Thickness MarginTopic { get; set; }
        public Thickness MarginComment { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Receives the host unit and camera coefficients and the host wrapper, and wires load,
        /// unload and key handling. Keyboard focus tracking starts on the tree itself.
        /// </summary>
        public BcfWpfWindow(System.Windows.Forms.UserControl panelWrapper, double platformCoefUnits, double platformOrtCamScaleCoef, double platformPerspCamOptimalAngle)
        {
            InitializeComponent();

            m_panelWrapper = panelWrapper;
            m_lastKeyboardFocusedControl = this.treeView;
            m_platformCoefUnits = platformCoefUnits;
            m_platformOrtCamScaleCoef = platformOrtCamScaleCoef;
            m_platformPerspCamOptimalAngle = platformPerspCamOptimalAngle;

            this.Loaded += new RoutedEventHandler(bcfWpfWindow_Loaded);
            this.Unloaded += new RoutedEventHandler(bcfWpfWindow_Unloaded);
            this.KeyDown += new KeyEventHandler(bcfWpfWindow_KeyDown);

            // Gives the placeholder tile its image; the placeholder keeps no camera.
            m_viewpointForAdding.SetImageFromBitmap(LorraLix.Properties.Resources.add_viewpoint);
            // Fills XsdConverter's value collections from the embedded extension resource before
            // any BCF is loaded.
            XsdConverter.LoadValuesFromXsdToCollections(LorraLix.Properties.Resources.extension);
            // Puts the theme's selection brushes into the control's resources at startup.
            RefreshColorResources();
        }

        #endregion

        //важно! нельзя удалять этот метод (исправляет отсутствие хоткеев при запуске плагина в НХ-подобных системах)!
        #region HwndSourceHook

        private void bcfWpfWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The HwndSource is looked up only once per load cycle; Unloaded nulls it so that a
            // later Loaded fetches the current source again.
            if (m_hwndSource == null)
            {
                m_hwndSource = (HwndSource)PresentationSource.FromVisual(sender as Visual);
            }

            if (m_hwndSource != null)
            {
                // Routes the host window's messages through ChildHwndSourceHook so it can answer
                // WM_GETDLGCODE.
                m_hwndSource.AddHook(ChildHwndSourceHook);
            }

            // The panel appears: the host sets up its camera for it.
            BcfPanApi_ActivatePanel?.Invoke();
        }

        /// <summary>
        /// Removes the hook from the old source so that a reload does not add a second hook.
        /// </summary>
        private void bcfWpfWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            if (m_hwndSource != null)
            {
                m_hwndSource.RemoveHook(ChildHwndSourceHook);
            }
            m_hwndSource = null;
        }

        /// <summary>
        /// While keyboard focus is inside this control, it answers WM_GETDLGCODE with
        /// WANTARROWS|WANTALLKEYS|HASSETSEL|WANTCHARS, which is 0x1|0x4|0x8|0x80 = 0x8D. The host
        /// dialog then passes arrows, keys and characters to the control. All other messages pass
        /// through unhandled with a zero result.
        /// </summary>
        private IntPtr ChildHwndSourceHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == m_WM_GETDLGCODE && this.IsKeyboardFocusWithin)
            {
                handled = true;
                return (IntPtr)(int)(m_DLGCODE.DLGC_WANTARROWS | m_DLGCODE.DLGC_WANTALLKEYS | m_DLGCODE.DLGC_HASSETSEL | m_DLGCODE.DLGC_WANTCHARS);
            }
            return IntPtr.Zero;
        }

        #endregion

        #region UserEvents

        /// <summary>
        /// Hides the toolbar overflow part and clears the main border margin, both looked up by
        /// name in the ToolBar template. Missing template parts are skipped.
        /// </summary>
        private void ToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            var toolBar = sender as ToolBar;
            var overflowGrid = toolBar.Template.FindName(@"OverflowGrid", toolBar) as FrameworkElement;
            if (overflowGrid != null)
            {
                overflowGrid.Visibility = Visibility.Collapsed;
            }

            var mainPanelBorder = toolBar.Template.FindName(@"MainPanelBorder", toolBar) as FrameworkElement;

            if (mainPanelBorder != null)
            {
                mainPanelBorder.Margin = new Thickness();
            }
        }

        /// <summary>
        /// Handles keys that reach the control; the Enter and Escape actions depend on whether the
        /// tree item itself holds focus.
        /// </summary>
        private void bcfWpfWindow_KeyDown(object sender, KeyEventArgs e)
        {
            var focusedElement = Keyboard.FocusedElement;

            switch (e.Key)
            {
                case Key.Enter:
                {
                    // Enter commits only when focus is on the TreeViewItem, so Enter typed inside
                    // an editor box does not commit.
                    if (focusedElement is TreeViewItem)
                    {
                        SaveTviState(m_selectedTvi, true);
                    }
                }
                    break;

                case Key.Escape:
                {
                    if (focusedElement is TreeViewItem)
                    {
                        // Escape on the item cancels the edit; Escape from an inner control first
                        // returns focus to the selected item, so a second Escape cancels.
                        SwitchTviToShowModeNotSaving(m_selectedTvi);
                    }
                    else if(m_selectedTvi != null)
                    {
                        m_selectedTvi.Focus();
                    }
                }
                    break;

                case Key.S:
                {
                    if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
                    {
                        // Ctrl+S asks the host to start its own save, which is expected to come
                        // back through BcfPanApi_RunSaveDocumentActions.
                        BcfPanApi_InitSaveDocument();
                    }
                }
                    break;
            }
        }

        /// <summary>
        /// Creates an empty BCF, forces layout so the new containers exist, and opens its first
        /// topic in edit mode.
        /// </summary>
        private void buttonCreateBcf_Click(object sender, RoutedEventArgs e)
        {
            if (treeView == null) return;

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            var index = CreateBcf();

            treeView.UpdateLayout();
            treeView.Focus();

            // CreateBcf returns -1 on failure, so nothing further happens then.
            if (index > -1 && treeView.Items != null && index < treeView.Items.Count)
            {
                var tviBcf = (TreeViewItem) treeView.ItemContainerGenerator.ContainerFromIndex(index);
                if (tviBcf == null) return;

                // The BCF row must be generated and hold at least one topic container; otherwise
                // the method returns and the wait cursor is not reset here.
                var tviTopic = (TreeViewItem) tviBcf.ItemContainerGenerator.ContainerFromIndex(0);
                if (tviTopic == null) return;

                // Set before the template swap so that text events raised while binding the edit
                // template are not counted as user edits.
                m_isIgnoreBcfChangesByControls = true;

                SwitchTviToEditMode(tviTopic);

                if (treeView.Items[index] is CustomBcf)
                {
                    var bcf = (CustomBcf) treeView.Items[index];
                    RunBcfChangedActions(bcf);
                }
            }

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// Multiselect import; each file goes through BcfPanApi_ImportBcf, which skips other
        /// extensions and paths already imported in this session.
        /// </summary>
        private void buttonImportBcf_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog
            {
                Title = LorraLix.Properties.Resources.IDS_BCF_IMPORT_DIALOG_TITLE,
                FileName = string.Empty,
                Filter = @"BCF (*.bcf), BCFzip (*.bcfzip)|*.bcf;*.bcfzip",
                Multiselect = true
            };

            if (dialog.ShowDialog() == false) return;

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            foreach (var filePath in dialog.FileNames)
            {
                BcfPanApi_ImportBcf(filePath);
            }

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// The clicked menu item's header string is passed on as the BCF version to write.
        /// </summary>
        private void buttonExportBcf_Click(object sender, RoutedEventArgs e)
        {
            var eventSource = e.Source as MenuItem;
            var eventSourceHeader = eventSource?.Header as string;
            if (eventSourceHeader != null)
            {
                RunExportBcfDialog(eventSourceHeader);
            }
        }

        private void buttonViewEdit_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            SwitchTviToEditMode(m_selectedTvi);

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        private void buttonAddComment_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            AddComment(m_selectedTvi);

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// Deletes the selected BCF, topic or comment. Topics and comments are removed only when
        /// their author equals Environment.UserName.
        /// </summary>
        private void buttonDelete_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            if (m_selectedTvi != null)
            {
                var selectedItemDataContext = m_selectedTvi.DataContext;

                var bcfParent = GetTviBcfFileParent(m_selectedTvi);
                if (bcfParent != null)
                {
                    if (selectedItemDataContext is CustomBcf)
                    {
                        RemoveBcf(bcfParent);
                    }
                    else if (selectedItemDataContext is CustomTopic)
                    {
                        // The topic is removed only if the current user created it and Remove
                        // succeeds.
                        if (bcfParent.Topics != null && bcfParent.Topics.Count != 0 && ((CustomTopic) selectedItemDataContext).CreationAuthor == Environment.UserName &&
                            bcfParent.Topics.Remove((CustomTopic) m_selectedTvi.DataContext))
                        {
                            // Removing the last topic removes the whole BCF.
                            if (bcfParent.Topics.Count == 0)
                            {
                                RemoveBcf(bcfParent);
                            }
                            else
                            {
                                // Renumbers Index after removal; for example, deleting the topic
                                // at 1 of [0,1,2] leaves indices [0,1].
                                for (var i = 0; i < bcfParent.Topics.Count; i++)
                                {
                                    bcfParent.Topics[i].Index = i;
                                }
                                RunBcfChangedActions(bcfParent);
                            }
                        }
                    }
                    else if (selectedItemDataContext is CustomComment)
                    {
                        // The owning topic is found by the comment's TopicGuid, and the comment is
                        // removed only when the current user is its author.
                        if (bcfParent.Topics != null && bcfParent.Topics.Count != 0 && ((CustomComment) selectedItemDataContext).Author == Environment.UserName)
                        {
                            var topics = bcfParent.Topics.ToList();
                            var topicParent = topics.Find(x => x.Guid.Equals(((CustomComment) selectedItemDataContext).TopicGuid));
                            if (topicParent != null)
                            {
                                topicParent.Comments.Remove((CustomComment) m_selectedTvi.DataContext);
                                RunBcfChangedActions(bcfParent);
                            }
                        }
                    }
                }
            }

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// Captures the container from the routed Selected event, because SelectedItem gives only
        /// the data item.
        /// </summary>
        private void treeView_Selected(object sender, RoutedEventArgs e)
        {
            m_selectedTvi = (TreeViewItem) e.OriginalSource;
        }

        /// <summary>
        /// Sets the toolbar button states for the new selection. A BCF row allows export and
        /// delete; a topic or comment allows adding a comment.
        /// </summary>
        private void treeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var newValue = e.NewValue;
            
            if (newValue == null)
            {
                m_selectedTvi = null;

                BcfButtonStateProvider.ButtonState.ButtonExportBcfEnabled = false;
                BcfButtonStateProvider.ButtonState.ButtonViewEditEnabled = false;
                BcfButtonStateProvider.ButtonState.ButtonAddCommentEnabled = false;
                BcfButtonStateProvider.ButtonState.ButtonDeleteEnabled = false;

                return;
            }

            if (newValue is CustomBcf)
            {
                BcfButtonStateProvider.ButtonState.ButtonExportBcfEnabled = true;

                BcfButtonStateProvider.ButtonState.ButtonViewEditEnabled = false;
                BcfButtonStateProvider.ButtonState.ButtonAddCommentEnabled = false;
                BcfButtonStateProvider.ButtonState.ButtonDeleteEnabled = true;
            }
            else
            {
                var isTopic = newValue is CustomTopic;
                var isComment = !isTopic && newValue is CustomComment;

                // View/Edit is disabled while the item already holds a backup, meaning it is in
                // edit mode.
                if ((isTopic && ((CustomTopic) newValue).StoredTopic != null) ||
                    (isComment && ((CustomComment) newValue).StoredComment != null))
                {
                    BcfButtonStateProvider.ButtonState.ButtonViewEditEnabled = false;
                }
                else
                {
                    BcfButtonStateProvider.ButtonState.ButtonViewEditEnabled = true;
                }

                BcfButtonStateProvider.ButtonState.ButtonExportBcfEnabled = false;
                BcfButtonStateProvider.ButtonState.ButtonAddCommentEnabled = true;

                // Delete follows the item's IsEditAllow.
                if ((isTopic && ((CustomTopic) newValue).IsEditAllow) ||
                    (isComment && ((CustomComment) newValue).IsEditAllow))
                {
                    BcfButtonStateProvider.ButtonState.ButtonDeleteEnabled = true;
                }
                else
                {
                    BcfButtonStateProvider.ButtonState.ButtonDeleteEnabled = false;
                }
            }
        }

        /// <summary>
        /// Always marks the double-click handled so the default container behaviour does not run. A
        /// BCF row toggles its expansion by hand; a topic or comment enters edit mode.
        /// </summary>
        private void treeView_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton ==  MouseButton.Left && m_selectedTvi != null)
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                if (m_selectedTvi.DataContext is CustomBcf)
                {
                    m_selectedTvi.IsExpanded = !m_selectedTvi.IsExpanded;
                }
                else
                {
                    SwitchTviToEditMode(m_selectedTvi);
                }

                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }

            e.Handled = true;
        }

        /// <summary>
        /// First layout pass after a template swap or exchange; from then on, control changes count
        /// as user edits again.
        /// </summary>
        private void treeView_LayoutUpdated(object sender, EventArgs e)
        {
            m_isIgnoreBcfChangesByControls = false;
        }

        /// <summary>
        /// Finds the row container by walking up from the OK button and commits the edit, leaving
        /// edit mode.
        /// </summary>
        private void buttonTopicCommentOk_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            TreeViewItem tvi = null;
            if (sender is Button)
            {
                tvi = GetDependencyObjectTviParent((Button) sender);
            }

            if (tvi != null)
            {
                SaveTviState(tvi, true);
            }

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// If no container is found, tvi stays null and SwitchTviToShowModeNotSaving returns at
        /// once.
        /// </summary>
        private void buttonTopicCommentCancel_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            TreeViewItem tvi = null;
            if (sender is Button)
            {
                tvi = GetDependencyObjectTviParent((Button) sender);
            }

            SwitchTviToShowModeNotSaving(tvi);

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// Ignored while the guard flag is set. Otherwise it records the text box as the last
        /// focused control and marks the item as user-modified.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_isIgnoreBcfChangesByControls) return;

            if (sender is Control)
            {
                m_lastKeyboardFocusedControl = (Control) sender;
            }

            RunBcfChangeByControlActions(sender);
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RunBcfChangeByControlActions(sender);
        }

        /// <summary>
        /// Only a set date is written to the topic's DueDate; clearing the picker leaves DueDate as
        /// it was.
        /// </summary>
        private void datePickerAssignedDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is DatePicker)
            {
                var datePickerAssignedDate = (DatePicker) sender;

                var selectedDate = datePickerAssignedDate.SelectedDate;
                if (selectedDate.HasValue && datePickerAssignedDate.DataContext is CustomTopic)
                {
                    ((CustomTopic) datePickerAssignedDate.DataContext).DueDate = selectedDate;
                    RunBcfChangeByControlActions(sender);
                }
            }
        }

        /// <summary>
        /// Sets which buttons and columns of an image tile show in the edit template. Column 0
        /// always stays visible, and one of the last two columns is given Auto width while the
        /// other is collapsed to 0.
        /// </summary>
        private void gridImagesPanelEdit_Loaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is Grid)) return;

            var gridImagesPanelEdit = (Grid) sender;

            var tvi = GetDependencyObjectTviParent(gridImagesPanelEdit);
            if (tvi == null) return;

            // For a grid with N columns, lastColumnIndex is N-1, and the two alternate columns are
            // N-2 and N-1.
            var lastColumnIndex = gridImagesPanelEdit.ColumnDefinitions.Count - 1;

            // The placeholder tile shows no overlay buttons at all.
            if (((CustomViewpoint) gridImagesPanelEdit.DataContext).Equals(m_viewpointForAdding))
            {
                gridImagesPanelEdit.Visibility = Visibility.Hidden;
                return;
            }

            // After a viewpoint is attached to a comment, column N-2 is shown and column N-1 is
            // collapsed. The flag is consumed by this single load.
            if (m_isLoadInitializedByAddToCommentButton)
            {
                m_isLoadInitializedByAddToCommentButton = false;

                foreach (var child in gridImagesPanelEdit.Children)
                {
                    if (child is Button)
                    {
                        var columnIndex = Grid.GetColumn((Button) child);
                        ((Button) child).Visibility = columnIndex == 0 || columnIndex == lastColumnIndex - 1
                                ? Visibility.Visible
                                : Visibility.Hidden;
                    }
                }

                gridImagesPanelEdit.ColumnDefinitions[lastColumnIndex - 1].Width = GridLength.Auto;
                gridImagesPanelEdit.ColumnDefinitions[lastColumnIndex].Width = new GridLength(0);
            }
            else if ((tvi.DataContext is CustomComment && ((CustomComment) tvi.DataContext).StoredComment != null && ((CustomComment) tvi.DataContext).StoredComment.Viewpoints.Count == 0) ||
                     m_isLoadInitializedByDeleteButton > 0)
            {
                // Delete layout: column N-1 is shown and N-2 collapsed. Used for comments whose
                // backup has no viewpoints, or for as many loads as the counter allows.
                if (m_isLoadInitializedByDeleteButton > 0) m_isLoadInitializedByDeleteButton--;

                foreach (var child in gridImagesPanelEdit.Children)
                {
                    if (child is Button)
                    {
                        var columnIndex = Grid.GetColumn((Button) child);
                        ((Button) child).Visibility = columnIndex == 0 || columnIndex == lastColumnIndex
                                ? Visibility.Visible
                                : Visibility.Hidden;
                    }
                }

                gridImagesPanelEdit.ColumnDefinitions[lastColumnIndex - 1].Width = new GridLength(0);
                gridImagesPanelEdit.ColumnDefinitions[lastColumnIndex].Width = GridLength.Auto;
            }
            else if (tvi.DataContext is CustomComment && ((CustomComment)tvi.DataContext).IsEditAllow == false)
            {
                // Comment the user may not edit: only column 0 buttons are visible.
                foreach (var child in gridImagesPanelEdit.Children)
                {
                    if (child is Button)
                    {
                        var columnIndex = Grid.GetColumn((Button)child);
                        ((Button)child).Visibility = columnIndex == 0
                            ? Visibility.Visible
                            : Visibility.Hidden;
                    }
                }

                gridImagesPanelEdit.ColumnDefinitions[lastColumnIndex - 1].Width = GridLength.Auto;
                gridImagesPanelEdit.ColumnDefinitions[lastColumnIndex].Width = new GridLength(0);
            }
        }

        /// <summary>
        /// Applies the clicked stored viewpoint to the host scene. It first selects the row and
        /// records a warning for IFC files named by the BCF but not loaded.
        /// </summary>
        private void buttonImagesPanelImage_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button)) return;

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            // When an inner button set m_isClickBottomButton, this click only clears the flag.
            if (!m_isClickBottomButton)
            {
                var tvi = GetDependencyObjectTviParent((Button) sender);
                tvi.IsSelected = true;

                var bcf = GetTviBcfFileParent(tvi);
                if (bcf != null)
                {
                    var nonExistIfcPaths = GetNonExistIfcFileNames(bcf);
                    if (nonExistIfcPaths != null)
                    {
                        if (nonExistIfcPaths.Count != 0)
                        {
                            // Stored for later display by BcfPanApi_ShowNotExistIfcPathsWarning
                            // instead of being shown now.
                            m_notExistIfcFilesWarningText = CreateNotExistIfcPathsWarningText(LorraLix.Properties.Resources.IDS_SCENE_APPLY_FILES_NOT_EXIST_WARNING, nonExistIfcPaths);
                        }

                        if (sender is Button && ((Button) sender).DataContext is CustomViewpoint)
                        {
                            var viewpoint = (CustomViewpoint) ((Button) sender).DataContext;
                            if (viewpoint != null) BcfPanApi_ApplyViewpoint(viewpoint);
                        }
                    }
                }
            }

            m_isClickBottomButton = false;

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// Image click inside edit mode. A real viewpoint is applied to the host; the placeholder
        /// tile captures the host camera, screenshot and component states into a new viewpoint. Any
        /// exception is swallowed, and the cursor is reset in finally.
        /// </summary>
        private void buttonImagesPanelEditImage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!m_isClickBottomButton)
                {
                    if (!(sender is Button)) return;

                    var button = (Button) sender;

                    // Skips buttons whose container is being detached and whose DataContext is
                    // WPF's disconnected sentinel.
                    if (button.DataContext == BindingOperations.DisconnectedSource) return;

                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                    var tvi = GetDependencyObjectTviParent((Button) sender);
                    tvi.IsSelected = true;

                    var bcf = GetTviBcfFileParent(tvi);
                    if (bcf != null)
                    {
                        var nonExistIfcPaths = GetNonExistIfcFileNames(bcf);
                        if (nonExistIfcPaths != null)
                        {
                            if (button.DataContext is CustomViewpoint &&
                                !IsViewpointForAdding((CustomViewpoint) button.DataContext))
                            {
                                if (nonExistIfcPaths.Count != 0)
                                {
                                    m_notExistIfcFilesWarningText = CreateNotExistIfcPathsWarningText(LorraLix.Properties.Resources.IDS_SCENE_APPLY_FILES_NOT_EXIST_WARNING, nonExistIfcPaths);
                                }

                                var viewpoint = (CustomViewpoint) ((Button) sender).DataContext;
                                if (viewpoint != null) BcfPanApi_ApplyViewpoint(viewpoint);
                            }
                            else
                            {
                                // Placeholder branch: builds a new viewpoint from the host's
                                // current view.
                                Point3D eye, target;
                                Vector3D up;
                                bool isPerspective;
                                double scaleOrAngle;

                                // Requires a camera from the host and a non-zero unit divisor;
                                // otherwise only the notification and the change mark below run.
                                if (BcfPanApi_GetCamera(out eye, out target, out up, out isPerspective, out scaleOrAngle) && m_platformCoefUnits != 0)
                                {
                                    var tviParent = GetDependencyObjectTviParent(button);
                                    var isTopic = tviParent.DataContext is CustomTopic;
                                    var isComment = !isTopic && tviParent.DataContext is CustomComment;

                                    CustomTopic topic;
                                    int commentIndex = -1;
                                    ObservableCollection<CustomViewpoint> viewpoints;

                                    if (isTopic)
                                    {
                                        topic = (CustomTopic) tviParent.DataContext;
                                        viewpoints = topic.Viewpoints;
                                        topic.IsModifiedByUser = true;
                                    }
                                    else if (isComment)
                                    {
                                        // For a comment row, the enclosing topic row holds the
                                        // topic. The comment is located by its index in
                                        // topic.Comments.
                                        var tviGrandParent = GetDependencyObjectTviParent(tviParent);
                                        topic = (CustomTopic) tviGrandParent.DataContext;
                                        commentIndex = topic.Comments.IndexOf((CustomComment) tviParent.DataContext);
                                        var comment = topic.Comments[commentIndex];
                                        viewpoints = comment.Viewpoints;
                                        comment.IsModifiedByUser = true;
                                    }
                                    else return;

                                    CustomOrthogonalCamera orthogonalCamera = null;
                                    CustomPerspectiveCamera perspectiveCamera = null;

                                    // Converts host units: with m_platformCoefUnits 1000, an eye
                                    // at (5000, 0, 2000) becomes (5, 0, 2). The target point is
                                    // scaled the same way and passed as the direction argument.
                                    var cameraPosition = new BcfElementClasses.Vector3D(eye.X, eye.Y, eye.Z) / m_platformCoefUnits;
                                    var cameraDirection = new BcfElementClasses.Vector3D(target.X, target.Y, target.Z) / m_platformCoefUnits;
                                    var cameraUpVector = new BcfElementClasses.Vector3D(up.X, up.Y, up.Z);
                                    cameraUpVector.Normalize();

                                    if (isPerspective)
                                    {
                                        perspectiveCamera = new CustomPerspectiveCamera(cameraPosition, cameraDirection,
                                            cameraUpVector, scaleOrAngle);
                                    }
                                    else
                                    {
                                        orthogonalCamera = new CustomOrthogonalCamera(cameraPosition, cameraDirection,
                                            cameraUpVector, scaleOrAngle);
                                    }

                                    var viewpointGuid = Guid.NewGuid();

                                    var snapshot = BcfPanApi_GetByteRepresentedScreenshot();
                                    if (snapshot == null) snapshot = Utils.ConvertBitmapToByteArray(LorraLix.Properties.Resources.snapshot);

                                    // The topic's first snapshot is named "snapshot"; later ones,
                                    // and any snapshot made for a comment, use the new viewpoint
                                    // Guid. Snapshots are always stored on the topic.
                                    var snapshotName = isComment || (isTopic && topic.Snapshots.Any())
                                        ? viewpointGuid.ToString()
                                        : @"snapshot";
                                    var snapshotPair = new KeyValuePair<string, byte[]>(snapshotName, snapshot);
                                    topic.Snapshots.Add(snapshotPair);

                                    // "viewpoint" is used when the topic has no viewpoints or only
                                    // the placeholder first, for example [placeholder]; otherwise
                                    // the Guid is used.
                                    var viewpointName = isComment || (isTopic && topic.Viewpoints.Any() && !IsViewpointForAdding(topic.Viewpoints.First()))
                                                ? viewpointGuid.ToString()
                                                : @"viewpoint";

                                    var newViewpoint = new CustomViewpoint();
                                    newViewpoint.ID = viewpointGuid;
                                    newViewpoint.SnapshotName = snapshotPair.Key;
                                    newViewpoint.ViewpointName = viewpointName;
                                    newViewpoint.SetImageFromByteArray(snapshotPair.Value);
                                    newViewpoint.OrthogonalCamera = orthogonalCamera;
                                    newViewpoint.PerspectiveCamera = perspectiveCamera;
                                    // Records the host's active sheet name on the viewpoint.
                                    newViewpoint.SheetName = BcfPanApi_GetActiveSheetName();

                                    var visibleComponentsAndIfcFilePathsDict = new Dictionary<string, string>();
                                    var selectedComponentGuids = new HashSet<string>();
                                    var notVisibleComponentGuids = new HashSet<string>();

                                    Dictionary<string, Dictionary<byte, HashSet<string>>> visibleComponents = new Dictionary<string, Dictionary<byte, HashSet<string>>>();
                                    HashSet<string> notVisibleComponents = new HashSet<string>();

                                    // The host fills both collections. The nested dictionary is
                                    // flattened into a GUID-to-path map plus a set of selected
                                    // GUIDs.
                                    BcfPanApi_CreateViewpoint(ref visibleComponents, ref notVisibleComponents);
                                    if (visibleComponents != null && notVisibleComponents != null)
                                    {
                                        foreach (var visibleComponentsPerPath in visibleComponents)
                                        {
                                            // An empty path key is stored as null.
                                            var ifcFilePath = visibleComponentsPerPath.Key == string.Empty ? null : visibleComponentsPerPath.Key;

                                            foreach (var isSelectedKey in visibleComponentsPerPath.Value.Keys)
                                            {
                                                // Convert.ToBoolean on a byte is true for any
                                                // non-zero value, so key 1 means selected and key 0
                                                // means visible only.
                                                var isSelected = Convert.ToBoolean(isSelectedKey);

                                                foreach (var visibleComponentGuid in visibleComponentsPerPath.Value[isSelectedKey])
                                                {
                                                    // Dictionary.Add throws if the same GUID arrives
                                                    // under two paths or flags; the outer catch then
                                                    // drops the whole capture.
                                                    visibleComponentsAndIfcFilePathsDict.Add(visibleComponentGuid, ifcFilePath);
                                                    if (isSelected) selectedComponentGuids.Add(visibleComponentGuid);
                                                }
                                            }
                                        }

                                        foreach (var sg in notVisibleComponents)
                                        {
                                            notVisibleComponentGuids.Add(sg);
                                        }

                                        visibleComponents.Clear();
                                        notVisibleComponents.Clear();

                                        // Each GUID goes either to SelectedComponents with
                                        // Selected "True" or to Components with Visible "True",
                                        // never to both.
                                        foreach (var vc in visibleComponentsAndIfcFilePathsDict.Keys)
                                        {
                                            string selected = null;
                                            string visible = null;
                                            var isSelected = selectedComponentGuids.Contains(vc);
                                            if (isSelected)
                                            {
                                                var v = true;
                                                selected = v.ToString();
                                            }
                                            else
                                            {
                                                var v = true;
                                                visible = v.ToString();
                                            }

                                            string color = null;
                                            if (!string.IsNullOrWhiteSpace(vc))
                                            {
                                                if (visibleComponentsAndIfcFilePathsDict.ContainsKey(vc)) color = visibleComponentsAndIfcFilePathsDict[vc];
                                            }

                                            var customComponent = new CustomComponent()
                                            {
                                                IfcGuid = vc,
                                                Selected = selected,
                                                Visible = visible,
                                                Color = color
                                            };

                                            if (isSelected)
                                            {
                                                newViewpoint.SelectedComponents.Add(customComponent);
                                            }
                                            else
                                            {
                                                newViewpoint.Components.Add(customComponent);
                                            }
                                        }

                                        // Hidden components carry Visible "False".
                                        foreach (var vc in notVisibleComponentGuids)
                                        {
                                            newViewpoint.NotVisibleComponents.Add(new CustomComponent()
                                            {
                                                IfcGuid = vc,
                                                Visible = false.ToString()
                                            });
                                        }
                                    }

                                    // A comment keeps exactly one viewpoint: the new one replaces
                                    // its list, including the placeholder, and is recorded as
                                    // CommentAddedViewPoint.
                                    if (isComment)
                                    {
                                        m_isLoadInitializedByAddToCommentButton = true;

                                        topic.Comments[commentIndex].CommentAddedViewPoint = newViewpoint;
                                        viewpoints.Clear();
                                        viewpoints.Add(newViewpoint);
                                    }
                                    else
                                    {
                                        // For a topic the new viewpoint goes just before the
                                        // placeholder, so [A, placeholder] becomes [A, new,
                                        // placeholder].
                                        viewpoints.Insert(viewpoints.Count - 1, newViewpoint);
                                    }
                                }

                                // Reported right away, unlike the apply path, which only stores
                                // the warning.
                                if (nonExistIfcPaths.Count != 0)
                                {
                                    BcfPanApi_ShowNotification($"\n{CreateNotExistIfcPathsWarningText(LorraLix.Properties.Resources.IDS_SCENE_CREATE_FILES_NOT_EXIST_WARNING, nonExistIfcPaths)}");
                                }

                                // Marks the BCF to be written and raises Changed if the document
                                // was clean.
                                RunBcfChangedActions(bcf);
                            }
                        }
                    }
                }

                // Reached only when no early return occurred; it clears any inner-button flag from
                // this click.
                m_isClickBottomButton = false;
            }
            catch (Exception) { /* ignored */ }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Opens the viewpoint image in a separate viewer window and sets the flag so the enclosing
        /// image click does not also apply the viewpoint.
        /// </summary>
        private void buttonShowFullscreenSnapshot_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            var snapshotPair = new KeyValuePair<string, byte[]>(string.Empty,
                ((CustomViewpoint) ((Button) sender).DataContext).GetImageByteArray());
            var snapshotView = new SnapshotView(snapshotPair);
            var snapshotViewer = new SnapshotViewer(snapshotView);

            snapshotViewer.Show();

            m_isClickBottomButton = true;

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// Only selects the row and sets the flag; no host call is made here.
        /// </summary>
        private void buttonApplySelection_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button)) return;

            GetDependencyObjectTviParent((Button) sender).IsSelected = true;
            m_isClickBottomButton = true;
        }

        /// <summary>
        /// Same as buttonApplySelection_Click: selects the row and sets the flag.
        /// </summary>
        private void buttonApplyVisibility_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button)) return;

            GetDependencyObjectTviParent((Button) sender).IsSelected = true;
            m_isClickBottomButton = true;
        }

        /// <summary>
        /// Removes a viewpoint from a topic, or resets a comment's viewpoint choice. Any exception
        /// is swallowed, and the cursor is reset in finally.
        /// </summary>
        private void buttonDeleteViewpoint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!(sender is Button)) return;

                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                var tvi = GetDependencyObjectTviParent((Button) sender);
                if (tvi == null) return;

                var bcf = GetTviBcfFileParent(tvi);
                if (bcf == null) return;

                tvi.IsSelected = true;

                var isTopic = tvi.DataContext is CustomTopic;
                var isComment = !isTopic && tvi.DataContext is CustomComment;

                if (isTopic)
                {
                    var topic = (CustomTopic) tvi.DataContext;

                    var viewpoint = (CustomViewpoint) ((Button) sender).DataContext;
                    topic.Viewpoints.Remove(viewpoint);

                    // The snapshot is matched to the viewpoint by file name without extension, so
                    // "abc.png" matches "abc".
                    var snapshotIndex =
                        topic.Snapshots.ToList().FindIndex(x =>
                            Path.GetFileNameWithoutExtension(x.Key) == Path.GetFileNameWithoutExtension(viewpoint.SnapshotName));

                    topic.Snapshots.RemoveAt(snapshotIndex);

                    // Checks whether some remaining viewpoint still carries the default names
                    // "snapshot" and "viewpoint".
                    var isDefaultViewpointAndSnapshotDataExist = topic.Viewpoints.ToList().Exists(x => x.SnapshotName == @"snapshot" && x.ViewpointName == @"viewpoint");

                    // If more than one viewpoint remains and none has the default names, the first
                    // one takes them. Example: [G1, placeholder] after deleting the default one
                    // makes G1 "viewpoint" and its snapshot key "snapshot".
                    if (topic.Viewpoints.Count > 1 && !isDefaultViewpointAndSnapshotDataExist)
                    {
                        var snapshotPairs = topic.Snapshots.ToList();
                        var snapshotPair = snapshotPairs.Find(x => Path.GetFileNameWithoutExtension(x.Key) == Path.GetFileNameWithoutExtension(topic.Viewpoints[0].SnapshotName));
                        var snapshotPairPrevIndex = topic.Snapshots.IndexOf(snapshotPair);
                        topic.Snapshots[snapshotPairPrevIndex] = new KeyValuePair<string, byte[]>(@"snapshot", snapshotPair.Value);

                        topic.Viewpoints[0].SnapshotName = @"snapshot";
                        topic.Viewpoints[0].ViewpointName = @"viewpoint";
                    }

                    topic.IsModifiedByUser = true;

                    RunBcfChangedActions(bcf);
                }
                else if (isComment)
                {
                    // For a comment, its list is rebuilt from the topic's real viewpoints plus the
                    // placeholder, and the earlier choice is cleared.
                    var tviParent = GetDependencyObjectTviParent(tvi);
                    var topic = (CustomTopic) tviParent.DataContext;
                    var commentIndex = topic.Comments.IndexOf((CustomComment) tvi.DataContext);
                    var comment = topic.Comments[commentIndex];

                    comment.Viewpoints.Clear();
                    foreach (var viewpoint in topic.Viewpoints)
                    {
                        if (!IsViewpointForAdding(viewpoint))
                        {
                            comment.Viewpoints.Add(viewpoint);
                        }
                    }

                    // Lets that many of the next image-panel loads use the delete layout.
                    m_isLoadInitializedByDeleteButton = comment.Viewpoints.Count();
                    comment.Viewpoints.Add(m_viewpointForAdding);
                    topic.Comments[commentIndex].CommentAddedViewPoint = null;

                    comment.IsModifiedByUser = true;

                    RunBcfChangedActions(bcf);
                }
                else return;

                m_isClickBottomButton = true;
            }
            catch (Exception) { /* ignored */ }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Attaches the clicked topic viewpoint to the comment as its only viewpoint and records it
        /// as CommentAddedViewPoint. The flags make the enclosing click do nothing and the next
        /// tile load use the attach layout.
        /// </summary>
        private void buttonAddToComment_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button)) return;

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            m_isClickBottomButton = true;
            m_isLoadInitializedByAddToCommentButton = true;

            var button = (Button) sender;
            var tvi = GetDependencyObjectTviParent(button);

            if (tvi != null && tvi.DataContext is CustomComment && button != null && button.DataContext is CustomViewpoint)
            {
                var comment = (CustomComment) tvi.DataContext;

                var viewpoints = new ObservableCollection<CustomViewpoint>();
                viewpoints.Add((CustomViewpoint) button.DataContext);

                comment.Viewpoints.Clear();

                if (viewpoints.Count > 0)
                {
                    var viewpoint = viewpoints[0];
                    comment.Viewpoints.Add(viewpoint);
                    comment.CommentAddedViewPoint = viewpoint;
                }
            }

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// Recomputes the row margins only when the vertical scrollbar appears or disappears, and
        /// only after the indent has been measured.
        /// </summary>
        private void scrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (m_horizontalIndent > -1)
            {
                Visibility verticalScrollBarVisibility = ((ScrollViewer) sender).ComputedVerticalScrollBarVisibility;
                if (verticalScrollBarVisibility != m_verticalScrollBarVisibility)
                {
                    m_verticalScrollBarVisibility = verticalScrollBarVisibility;
                    CalculateMargin();
                }
            }
        }

        /// <summary>
        /// Selects the row under any mouse press inside the scroll area, so clicking an inner
        /// control also selects its tree item.
        /// </summary>
        private void scrollViewer_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if(e.OriginalSource is DependencyObject)
            {
                var tvi = GetDependencyObjectTviParent((DependencyObject)e.OriginalSource);
                if(tvi != null && tvi.IsSelected == false)
                {
                    tvi.IsSelected = true;
                }
            }
        }
        #endregion

        #region PanApi

        /// <summary>
        /// First activation of a Guid creates its representation and restores the stored BCFs.
        /// Later activations rebind the existing collection. Both then restore the edit templates,
        /// expansion, selection and scroll position saved on deactivation.
        /// </summary>
        public void BcfPanApi_RunActivateDocumentActions(Guid documentGuid)
        {
            try
            {
                var existingDocCollection = m_docReps.Find(x => x.Guid == documentGuid);
                if (existingDocCollection == null)
                {
                    var docRep = new BcfDocumentRepresentation(documentGuid);
                    m_docReps.Add(docRep);

                    var index = m_docReps.IndexOf(docRep);
                    if (index < 0) return;

                    m_aDocRep = m_docReps[index];

                    treeView.ItemsSource = m_aDocRep.Collection;

                    List<string> tempToAbbrBcfFilePathAbbreviations;
                    // Each stored identifier gets a fresh temp file. The host writes the data into
                    // it, and it is then read into the tree; the path-to-identifier map lets save
                    // write the file back.
                    if (BcfPanApi_ReadBcfFileIdentifiersFromDocument(documentGuid, m_BCF_NAME_STORAGE, out tempToAbbrBcfFilePathAbbreviations) && tempToAbbrBcfFilePathAbbreviations != null)
                    {
                        foreach (var item in tempToAbbrBcfFilePathAbbreviations)
                        {
                            var tempFilePath = Path.GetTempFileName();
                            m_aDocRep.TempBcfFilePathIdentifierDict.Add(tempFilePath, item);
                            BcfPanApi_ReadDataFromDocumentToExternalFile(documentGuid, item, tempFilePath);

                            AddBcfToTreeView(tempFilePath);
                        }
                    }
                }
                else
                {
                    m_aDocRep = m_docReps.Find(x => x.Guid == documentGuid);
                    if (m_aDocRep != null) treeView.ItemsSource = m_aDocRep.Collection;
                }

                // Measures the indent the first time any BCF is present.
                CalculateIndents();

                var bcfTreeViewItems = GetAllTreeViewItems();

                UpdateTviHeaderTemplatesForTopicsAndCommentsInEditMode(bcfTreeViewItems);
                ApplyExpandedTviIndicesListToTreeView(bcfTreeViewItems);

                // SelectedTviIndex refers to the flattened order from GetAllTreeViewItems, which
                // must match the order used when it was written.
                if (m_aDocRep.SelectedTviIndex >= 0)
                {
                    bcfTreeViewItems[m_aDocRep.SelectedTviIndex].IsSelected = true;
                }

                scrollViewer.ScrollToVerticalOffset(m_aDocRep.ScrollViewerVerticalOffset);

                BcfButtonStateProvider.ButtonState.ButtonImportBcfEnabled = true;
                BcfButtonStateProvider.ButtonState.ButtonCreateBcfEnabled = true;
            }
            catch (Exception) { /* ignored */ }
        }

        /// <summary>
        /// Saves the expansion, selection and scroll state of the active document, then detaches
        /// the tree so the next document can bind its own collection.
        /// </summary>
        public void BcfPanApi_RunDeactivateDocumentActions()
        {
            try
            {
                DisableToolBarButtons();

                var bcfTreeViewItems = GetAllTreeViewItems();

                WriteTreeViewStateToActiveDocument(bcfTreeViewItems);

                if(m_aDocRep != null && scrollViewer != null)
                {
                    m_aDocRep.ScrollViewerVerticalOffset = scrollViewer.VerticalOffset;
                }

                if(treeView != null)
                {
                    treeView.ItemsSource = null;
                }
            }
            catch (Exception) { /* ignored */ }
        }

        /// <summary>
        /// Deletes the document's BCF temp files and forgets its representation. When no documents
        /// remain, the bound collection is cleared.
        /// </summary>
        public void BcfPanApi_RunCloseDocumentActions(Guid documentGuid)
        {
            try
            {
                if (m_aDocRep == null) return;

                var docRep = m_docReps.Find(x => x.Guid == documentGuid);
                if (docRep != null)
                {
                    foreach (var tempBcfFilePath in docRep.TempBcfFilePathIdentifierDict.Keys)
                    {
                        File.Delete(tempBcfFilePath);
                    }

                    m_docReps.Remove(docRep);
                }

                if (m_docReps.Count == 0 && treeView.ItemsSource != null)
                {
                    ((ObservableCollection<CustomBcf>) treeView.ItemsSource).Clear();
                }

                DisableToolBarButtons();
            }
            catch (Exception) { /* ignored */ }
        }

        /// <summary>
        /// Persists the active document to the host. Removed BCFs are deleted from the document,
        /// the remaining identifiers are stored, and open edits are committed without leaving edit
        /// mode. Every BCF marked dirty is written to its temp file and handed to the host.
        /// Exceptions are swallowed.
        /// </summary>
        public void BcfPanApi_RunSaveDocumentActions(Guid documentGuid, bool isAutosave)
        {
            try
            {
                if (m_aDocRep == null) return;

                var bcfNameAbbreviations = new List<string>();
                foreach (var tfpAbbr in m_aDocRep.TempBcfFilePathIdentifierDict)
                {
                    // A "-" prefix marks a BCF removed by RemoveBcf. Its data is written as null
                    // under the bare identifier, and its temp file is deleted.
                    if (tfpAbbr.Value.StartsWith(@"-"))
                    {
                        BcfPanApi_WriteDataToDocument(documentGuid, tfpAbbr.Value.Remove(0, 1), null);

                        if (File.Exists(tfpAbbr.Key))
                        {
                            File.Delete(tfpAbbr.Key);
                        }
                    }
                    else
                    {
                        bcfNameAbbreviations.Add(tfpAbbr.Value);
                    }
                }

                // Only identifiers without the "-" prefix are stored, so removed BCFs are not
                // restored on the next activation.
                BcfPanApi_WriteBcfFileIdentifiersToDocument(documentGuid, m_BCF_NAME_STORAGE, bcfNameAbbreviations);

                // Items in edit mode get the current user and UTC time as their modified stamp.
                foreach (CustomBcf item in treeView.Items)
                {
                    foreach (var topic in item.Topics)
                    {
                        if (topic.StoredTopic != null)
                        {
                            topic.ModifiedAuthor = Environment.UserName;
                            topic.ModifiedDate = DateTime.UtcNow;
                        }

                        foreach (var comment in topic.Comments)
                        {
                            if (comment.StoredComment == null) continue;
                            
                            comment.ModifiedAuthor = Environment.UserName;
                            comment.ModifiedDate = DateTime.UtcNow;
                        }
                    }
                }

                var bcfTreeViewItems = GetAllTreeViewItems();
                // Copies editor state into the live objects while keeping edit mode, so the
                // written file includes the unfinished edits.
                SwitchTvisToShowModeSaving(bcfTreeViewItems);

                foreach (var bcf in m_aDocRep.Collection)
                {
                    if (bcf.IsNeedToWrite)
                    {
                        // The temp path in Caption is overwritten with BCF version "2.1", and the
                        // host then copies it into the document under the BCF's identifier.
                        bcf.Adapter.Write(bcf.Topics, bcf.Caption, "2.1");

                        if (m_aDocRep.TempBcfFilePathIdentifierDict.ContainsKey(bcf.Caption))
                        {
                            BcfPanApi_WriteDataFromExternalFileToDocument(bcf.Caption, documentGuid, m_aDocRep.TempBcfFilePathIdentifierDict[bcf.Caption]);
                        }

                        bcf.IsNeedToWrite = false;
                    }
                }

                // Clears the dirty state so the next change raises Changed again.
                m_aDocRep.IsDocChanged = false;
            }
            catch (Exception) { /* ignored */ }
        }

        /// <summary>
        /// Pushes the host theme colours to ThemeProvider and reapplies the selection brushes;
        /// nothing happens while no theme exists.
        /// </summary>
        public void BcfPanApi_UpdateThemeColors(bool isDark, SolidColorBrush backgroundBrush, SolidColorBrush textBrush, SolidColorBrush inactiveTextBrush)
        {
            try
            {
                if (ThemeProvider.Theme != null)
                {
                    ThemeProvider.Theme.UpdateThemeColors(isDark, backgroundBrush, textBrush, inactiveTextBrush);
                    RefreshColorResources();
                }
            }
            catch (Exception) { /* ignored */ }
        }

        /// <summary>
        /// Imports one file unless its extension is not an exact ".bcf" or ".bcfzip" match (".BCF"
        /// is rejected), or the same path was already imported in this session.
        /// </summary>
        public void BcfPanApi_ImportBcf(string filePath)
        {
            var extension = Path.GetExtension(filePath);
            if (extension != BCF_EXTENSION_WITH_DOT && extension != BCFZIP_EXTENSION_WITH_DOT) return;

            foreach (CustomBcf bcf in treeView.Items)
            {
                if (bcf.SessionImportPath != filePath) continue;

                return;
            }

            CreateBcf(filePath);
        }

        /// <summary>
        /// Shows the warning stored by the last viewpoint apply, prefixed with a newline, and
        /// always clears it.
        /// </summary>
        public void BcfPanApi_ShowNotExistIfcPathsWarning()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(m_notExistIfcFilesWarningText))
                    BcfPanApi_ShowNotification($"\n{m_notExistIfcFilesWarningText}");

                m_notExistIfcFilesWarningText = string.Empty;
            }
            catch (Exception) { /* ignored */ }
        }

        #endregion

        #region TreeViewMethods

        /// <summary>
        /// Walks visual parents starting from the parent, so passing a TreeViewItem returns its
        /// enclosing item, which is how comment rows reach their topic. Returns null at the root.
        /// </summary>
        private TreeViewItem GetDependencyObjectTviParent(DependencyObject depObj)
        {
            var current = VisualTreeHelper.GetParent(depObj);

            while (!(current is TreeViewItem))
            {
                if (current == null) return null;
                current = VisualTreeHelper.GetParent(current);
            }
            return (TreeViewItem) current;
        }

        /// <summary>
        /// Walks up to the first row whose DataContext is a CustomBcf. It stops with null at a row
        /// bound to WPF's disconnected sentinel, which marks a container being detached.
        /// </summary>
        private CustomBcf GetTviBcfFileParent(TreeViewItem tvi)
        {
            CustomBcf result = null;

            if (tvi != null)
            {
                if (tvi.DataContext is CustomBcf)
                {
                    result = (CustomBcf) tvi.DataContext;
                }
                else
                {
                    // Reads WPF's internal static BindingExpressionBase.DisconnectedItem sentinel
                    // through reflection to compare DataContexts against it.
                    var disconnectedItemValue = typeof(BindingExpressionBase).GetField(@"DisconnectedItem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                   
                    for (DependencyObject currentElement = VisualTreeHelper.GetParent(tvi); currentElement != null; currentElement = VisualTreeHelper.GetParent(currentElement))
                    {
                        if (!(currentElement is TreeViewItem)) continue;

                        var currentTvi = (TreeViewItem) currentElement;
                        if (currentTvi.DataContext is CustomBcf)
                        {
                            result = (CustomBcf) currentTvi.DataContext;
                            break;
                        }

                        if (currentTvi.DataContext != null && currentTvi.DataContext.Equals(disconnectedItemValue))
                        {
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Lists IFC names the BCF refers to that are missing from the host's loaded files,
        /// comparing file names without extension. A null BCF or null host list gives an empty
        /// result.
        /// </summary>
        private List<string> GetNonExistIfcFileNames(CustomBcf customBcf)
        {
            var result = new List<string>();

            if (customBcf != null)
            {
                var importedIfcPaths = BcfPanApi_GetImportedIfcPaths();
                if (importedIfcPaths != null)
                {
                    var ifcNames = customBcf.Adapter.GetIfcNamesWithoutExtension();
                    var importedIfcNames = new List<string>();
                    foreach (var ifcPath in importedIfcPaths)
                    {
                        importedIfcNames.Add(Path.GetFileNameWithoutExtension(ifcPath));
                    }

                    // Except also removes duplicates; for example, ["a","a","b"] minus ["b"] gives
                    // ["a"].
                    result = ifcNames.Except(importedIfcNames).ToList();
                }
            }
            return result;
        }

        /// <summary>
        /// Flattens one BCF into its row, then each topic row followed by its comment rows. If any
        /// container has not been generated, the whole list comes back empty instead of partial.
        /// </summary>
        private List<TreeViewItem> GetBcfTreeViewItems(CustomBcf bcf)
        {
            var result = new List<TreeViewItem>();
            var tviBcf = (TreeViewItem) treeView.ItemContainerGenerator.ContainerFromItem(bcf);
            if (tviBcf == null)
            {
                result.Clear();
                return result;
            }

            result.Add(tviBcf);

            foreach (CustomTopic topic in tviBcf.Items)
            {
                var tviTopic = (TreeViewItem) tviBcf.ItemContainerGenerator.ContainerFromItem(topic);
                if (tviTopic == null)
                {
                    result.Clear();
                    return result;
                }

                result.Add(tviTopic);

                foreach (CustomComment comment in tviTopic.Items)
                {
                    var tviComment = (TreeViewItem) tviTopic.ItemContainerGenerator.ContainerFromItem(comment);
                    if (tviComment == null)
                    {
                        result.Clear();
                        return result;
                    }

                    result.Add(tviComment);
                }
            }

            return result;
        }

        /// <summary>
        /// Forces layout first so containers exist, then concatenates each BCF's flattened rows.
        /// Expansion and selection indices depend on this order.
        /// </summary>
        private List<TreeViewItem> GetAllTreeViewItems()
        {
            var result = new List<TreeViewItem>();
            treeView.UpdateLayout();

            List<TreeViewItem> bcfTreeViewItems;
            foreach (CustomBcf bcf in treeView.Items)
            {
                bcfTreeViewItems = GetBcfTreeViewItems(bcf);
                result.AddRange(bcfTreeViewItems);
            }

            return result;
        }

        /// <summary>
        /// Swaps the row's header template to the named resource. An unknown key leaves the
        /// template unchanged, but the guard flag is still set.
        /// </summary>
        private void SetTviHeaderTemplate(TreeViewItem tvi, string dataTemplateKey)
        {
            if (tvi == null) return;

            // При наборе на клавиатуре в TreeView прокрутка иногда сбрасывается наверх.
            // Этот флаг информирует, что набор не нужно транслировать в BCF данные
            // (см. также treeView_LayoutUpdated)
            m_isIgnoreBcfChangesByControls = true;

            var testObj = treeView.TryFindResource(dataTemplateKey);
            if (testObj is DataTemplate)
            {
                tvi.HeaderTemplate = (DataTemplate)testObj;
            }
        }

        #endregion

        #region TreeViewHelpers

        /// <summary>
        /// Reads the file with a new adapter and appends it to the bound collection. The temp path
        /// becomes the Caption, which is also the key for its identifier. Returns the new index, or
        /// -1 if reading fails.
        /// </summary>
        private int AddBcfToTreeView(string bcfFilePath, string sessionImportPath = null)
        {
            var index = -1;

            var bcfAdapter = new BcfAdapter.XbimBcfAdapter(m_platformOrtCamScaleCoef);
            if (bcfAdapter.Read(bcfFilePath))
            {
                var bcf = new CustomBcf();
                bcf.Adapter = bcfAdapter;
                bcf.Version = bcfAdapter.GetVersion();
                bcf.Topics = bcfAdapter.GetTopics();
                bcf.Caption = bcfFilePath;
                bcf.SessionImportPath = sessionImportPath;

                var treeViewItemsSource = (ObservableCollection<CustomBcf>) treeView.ItemsSource;

                index = treeViewItemsSource.Count;
                treeViewItemsSource.Insert(index, bcf);
            }

            return index;
        }

        /// <summary>
        /// Adds a new comment to the selected topic, or to the topic of the selected comment, then
        /// selects that comment and opens it for editing. Any other row is ignored.
        /// </summary>
        private void AddComment(TreeViewItem tvi)
        {
            TreeViewItem tviTopic = null;
            if (tvi.DataContext is CustomTopic)
            {
                tviTopic = tvi;
            }
            else if (tvi.DataContext is CustomComment)
            {
                tviTopic = GetDependencyObjectTviParent(tvi);
            }
            else return;

            var topic = (CustomTopic) tviTopic.DataContext;
            var comment = new CustomComment(topic.Guid);

            // The comment starts with the topic's type as Status and its status as VerbalStatus.
            // While the topic is in edit mode, the comment is also added to its backup.
            if (topic.TopicType != null)
            {
                comment.Status = topic.TopicType;
            }

            comment.VerbalStatus = topic.TopicStatus;

            topic.Comments.Add(comment);

            if (topic.StoredTopic != null)
            {
                topic.StoredTopic.Comments.Add(comment);
            }

            if (!tviTopic.IsExpanded) tviTopic.IsExpanded = true;

            var tviComment = (TreeViewItem) tviTopic.ItemContainerGenerator.ContainerFromIndex(topic.Comments.Count - 1);
            tviComment.IsSelected = true;

            SwitchTviToEditMode(tviComment);
        }

        /// <summary>
        /// Expands exactly the rows whose positions are in ExpandedTviIndices, which must be
        /// ascending as WriteTreeViewStateToActiveDocument writes them. Example: indices [0,2] over
        /// four rows expand rows 0 and 2 and collapse 1 and 3.
        /// </summary>
        private void ApplyExpandedTviIndicesListToTreeView(List<TreeViewItem> bcfTreeViewItems)
        {
            var treeViewItemIndicesIterator = m_aDocRep.ExpandedTviIndices.Any() ? 0 : -1;

            for (var i = 0; i < bcfTreeViewItems.Count; i++)
            {
                var tvi = bcfTreeViewItems[i];

                // After the last saved index, the iterator stays past the end and the remaining
                // items are collapsed.
                if (treeViewItemIndicesIterator != -1 && treeViewItemIndicesIterator < m_aDocRep.ExpandedTviIndices.Count && i == m_aDocRep.ExpandedTviIndices[treeViewItemIndicesIterator])
                {
                    tvi.IsExpanded = true;
                    treeViewItemIndicesIterator += 1;
                    continue;
                }
                tvi.IsExpanded = false;
            }
        }

        /// <summary>
        /// Creates a temp file and a new identifier for a BCF, either building an empty BCF tied to
        /// the host's IFC paths or copying an imported file. Returns the tree index, or -1 when the
        /// host gives no paths or anything throws.
        /// </summary>
        private int CreateBcf(string bcfFilePath = null)
        {
            var index = -1;

            try
            {
                var ifcPaths = BcfPanApi_GetImportedIfcPaths();
                if (ifcPaths != null)
                {
                    var newTempBcfFilePath = Path.GetTempFileName();

                    // Identifiers are "bcf:" followed by a new Guid, which keeps each BCF's
                    // storage key unique within the document.
                    var newTempBcfNameIdentifier = m_BCF_NAME_PREFIX + Guid.NewGuid();
                    m_aDocRep.TempBcfFilePathIdentifierDict.Add(newTempBcfFilePath, newTempBcfNameIdentifier);

                    if (bcfFilePath == null)
                    {
                        var bcfAdapter = new BcfAdapter.XbimBcfAdapter(m_platformOrtCamScaleCoef);
                        bcfAdapter.CreateEmptyBCF(newTempBcfFilePath, ifcPaths);
                    }
                    else
                    {
                        File.Copy(bcfFilePath, newTempBcfFilePath, true);
                    }

                    index = AddBcfToTreeView(newTempBcfFilePath, bcfFilePath);

                    CalculateIndents();
                }
            }
            catch (Exception) { /* ignored */ }

            return index;
        }

        /// <summary>
        /// Appends each name on its own line after the message, with blank names shown as the
        /// missing-file text in angle brackets. Example: ["a",""] gives message, newline, "a",
        /// newline, "&lt;…&gt;"; an empty list returns the message alone.
        /// </summary>
        private string CreateNotExistIfcPathsWarningText(string message, List<string> notExistPaths)
        {
            var result = string.Empty;

            for (int i = notExistPaths.Count, j = 0; j < i; j++)
            {
                if (j == 0) result += Environment.NewLine;

                var notExistPath = notExistPaths[j];
                var ifcFileName = string.IsNullOrWhiteSpace(notExistPath) ? string.Format(@"<{0}>", LorraLix.Properties.Resources.IDS_FILENAME_MISSING) : notExistPath;
                result += j < i - 1 ? $@"{ifcFileName}{Environment.NewLine}" : $@"{ifcFileName}";
            }

            return message + result;
        }

        /// <summary>
        /// Measures the horizontal offset of the first topic row inside the first BCF row and then
        /// sets the margins. It runs only until it succeeds, and needs a BCF that has a generated
        /// topic.
        /// </summary>
        private bool CalculateIndents()
        {
            bool result = false;

            if (m_horizontalIndent < 0 && treeView.Items.Count > 0)
            {
                //updating treeView's layout is important because of using getting BindingGroup of not fully updated treeView's item may cause an error
                treeView.UpdateLayout();

                var tviOfBcf = (TreeViewItem) treeView.ItemContainerGenerator.ContainerFromIndex(0);
                if (tviOfBcf != null && tviOfBcf.Items.Count > 0)
                {
                    var tviOfTopic = (TreeViewItem) tviOfBcf.ItemContainerGenerator.ContainerFromIndex(0);
                    if (tviOfTopic != null)
                    {
                        var topicPoint = tviOfTopic.TransformToAncestor(tviOfBcf).Transform(new Point(0, 0));

                        m_horizontalIndent = Convert.ToInt32(topicPoint.X);

                        CalculateMargin();

                        result = true;
                    }
                }
            }
            

            return result;
        }

        /// <summary>
        /// Right margins: indent*coef + scrollbar width + 3. With indent 19 and no scrollbar, topic
        /// = 41 and comment = 60. With a 17 px scrollbar the coefficients drop by one and the
        /// comment gets 2 more, so topic = 39 and comment = 60.
        /// </summary>
        private void CalculateMargin()
        {
            double constIndent = 3;

            var topicIndentCoef = 2;
            var commentIndentCoef = 3;

            var verticalScrollBarWidthAndOne = 0;
            double verticalScrollBarWidth = 0;

            if (scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible)
            {
                verticalScrollBarWidth = SystemParameters.VerticalScrollBarWidth;
                topicIndentCoef = 1;
                commentIndentCoef = 2;
                verticalScrollBarWidthAndOne = 2;
            }

            int topicMargin = Convert.ToInt32((m_horizontalIndent * topicIndentCoef) + verticalScrollBarWidth + constIndent);
            int commentMargin = Convert.ToInt32((m_horizontalIndent * commentIndentCoef) + verticalScrollBarWidth + constIndent + verticalScrollBarWidthAndOne);

            MarginTopic = new Thickness(0, 0, topicMargin, 0);
            MarginComment = new Thickness(0, 0, commentMargin, 0);
        }

        /// <summary>
        /// Copies every public property that has a setter from source to target, except Comments,
        /// by reference, so the live comment list is never replaced.
        /// </summary>
        private void CopyTopicProperties(CustomTopic topicSource, CustomTopic topicTarget)
        {
            var customTopicProperties = typeof(CustomTopic).GetProperties();

            foreach (var customTopicProperty in customTopicProperties)
            {
                if (customTopicProperty.Name == @"Comments") continue;

                var value = customTopicProperty.GetValue(topicSource);
                if (customTopicProperty.SetMethod != null)
                    customTopicProperty.SetValue(topicTarget, value);
            }
        }

        /// <summary>
        /// Used on deactivate and close so that no action runs while no document is bound.
        /// </summary>
        private void DisableToolBarButtons()
        {
            BcfButtonStateProvider.ButtonState.ButtonCreateBcfEnabled = false;
            BcfButtonStateProvider.ButtonState.ButtonImportBcfEnabled = false;
            BcfButtonStateProvider.ButtonState.ButtonExportBcfEnabled = false;
            BcfButtonStateProvider.ButtonState.ButtonViewEditEnabled = false;
            BcfButtonStateProvider.ButtonState.ButtonAddCommentEnabled = false;
            BcfButtonStateProvider.ButtonState.ButtonDeleteEnabled = false;
        }

        /// <summary>
        /// Enters or leaves edit mode for a topic while keeping the same object in the list. With a
        /// copy: the current values go into StoredTopic as a backup, the placeholder is added, and
        /// the copy's values are written onto the live topic. With null: the backup is restored.
        /// Returns the affected row, or null.
        /// </summary>
        private TreeViewItem ExchangeTopicProperties(TreeViewItem tvi, CustomTopic topic)
        {
            TreeViewItem tviTopic = null;
            if (tvi.DataContext is CustomTopic)
            {
                var dataContextTopic = (CustomTopic) tvi.DataContext;

                var tviParent = GetDependencyObjectTviParent(tvi);
                var bcfParent = GetTviBcfFileParent(tvi);
                if (bcfParent != null && bcfParent.Topics != null && bcfParent.Topics.Count != 0)
                {
                    var topics = bcfParent.Topics;

                    var topicIndex = topics.ToList().FindIndex(x => x.Guid.Equals(dataContextTopic.Guid));
                    var topicFound = topics[topicIndex];
                    if (topic != null)
                    {
                        // The backup is taken before the copy's values overwrite the live topic.
                        topic.StoredTopic = new CustomTopic();
                        CopyTopicProperties(topicFound, topic.StoredTopic);

                        topic.Viewpoints.Add(m_viewpointForAdding);

                        // Through CopyTopicProperties, this also carries the new StoredTopic and
                        // the copy's viewpoint list, placeholder included, onto the live topic.
                        CopyTopicProperties(topic, topicFound);

                        tviTopic = (TreeViewItem) tviParent.ItemContainerGenerator.ContainerFromItem(topic);
                    }
                    else if (topicFound.StoredTopic != null)
                    {
                        // Cancel branch: restores the backup but keeps IsModifiedByUser, so
                        // SwitchTviToShowModeNotSaving can still tell whether to raise Changed.
                        var topicIsModifiedByUser = topicFound.IsModifiedByUser;
                        CopyTopicProperties(topicFound.StoredTopic, topics[topicIndex]);
                        topicFound.IsModifiedByUser = topicIsModifiedByUser;
                        topicFound.StoredTopic = null;

                        // Removes the placeholder from whatever list remains on the topic.
                        topicFound.Viewpoints.Remove(m_viewpointForAdding);

                        tviTopic = tvi;
                    }
                }
            }

            return tviTopic;
        }

        /// <summary>
        /// Enters or leaves edit mode for a comment by swapping list entries: the copy replaces the
        /// original, which becomes its StoredComment, and cancel puts the original back. The list
        /// replacement creates a new container, so the row is looked up again.
        /// </summary>
        private TreeViewItem ExchangeComment(TreeViewItem tvi, CustomComment comment)
        {
            TreeViewItem tviComment = null;
            if (tvi.DataContext is CustomComment)
            {
                var tviTopic = GetDependencyObjectTviParent(tvi);
                if (tviTopic.DataContext is CustomTopic)
                {
                    var topic = (CustomTopic) tviTopic.DataContext;
                    var topicComments = topic.Comments;
                    var commentIndex = topicComments.IndexOf((CustomComment) tvi.DataContext);

                    if (comment != null)
                    {
                        var commentFound = topicComments[commentIndex];
                        comment.StoredComment = commentFound;

                        // An editable comment without viewpoints is offered all of the topic's
                        // real viewpoints followed by the placeholder.
                        if (comment.IsEditAllow && comment.Viewpoints.Count == 0)
                        {
                            foreach (var viewpoint in topic.Viewpoints)
                            {
                                if (!IsViewpointForAdding(viewpoint))
                                {
                                    comment.Viewpoints.Add(viewpoint);
                                }
                            }

                            comment.Viewpoints.Add(m_viewpointForAdding);
                        }

                        topicComments[commentIndex] = comment;
                        tviComment = (TreeViewItem) tviTopic.ItemContainerGenerator.ContainerFromItem(comment);
                    }
                    else
                    {
                        // Rebinding the original raises text events that must not be counted as
                        // edits.
                        m_isIgnoreBcfChangesByControls = true;

                        topicComments[commentIndex] = topicComments[commentIndex].StoredComment;
                        topicComments[commentIndex].StoredComment = null;

                        tviComment = tvi;
                    }
                }
            }

            return tviComment;
        }

        /// <summary>
        /// Any viewpoint with neither camera counts as the placeholder, not only the
        /// m_viewpointForAdding instance.
        /// </summary>
        private bool IsViewpointForAdding(CustomViewpoint viewpoint)
        {
            return viewpoint.OrthogonalCamera == null && viewpoint.PerspectiveCamera == null;
        }

        /// <summary>
        /// Accepts a row container or a data item. Edit mode means that a topic has a StoredTopic
        /// or a comment has a StoredComment; anything else is false.
        /// </summary>
        private bool IsTreeViewItemInEditMode(object item)
        {
            var isInEditMode = false;

            CustomTopic itemAsCustomTopic = null;
            CustomComment itemAsCustomComment = null;

            if (item is TreeViewItem)
            {
                var itemAsTvi = (TreeViewItem) item;

                if (itemAsTvi.DataContext is CustomTopic)
                {
                    itemAsCustomTopic = (CustomTopic) itemAsTvi.DataContext;
                }
                else if (itemAsTvi.DataContext is CustomComment)
                {
                    itemAsCustomComment = (CustomComment) itemAsTvi.DataContext;
                }
            }
            else if (item is CustomTopic)
            {
                itemAsCustomTopic = (CustomTopic) item;
            }
            else if (item is CustomComment)
            {
                itemAsCustomComment = (CustomComment) item;
            }

            isInEditMode = (itemAsCustomTopic != null && itemAsCustomTopic.StoredTopic != null) ||
                           (itemAsCustomComment != null && itemAsCustomComment.StoredComment != null);

            return isInEditMode;
        }

        /// <summary>
        /// Marks the identifier with a "-" prefix so the next save deletes its document data. The
        /// BCF leaves the tree, and the document is flagged changed.
        /// </summary>
        private void RemoveBcf(CustomBcf bcf)
        {
            m_aDocRep.TempBcfFilePathIdentifierDict[bcf.Caption] = @"-" + m_aDocRep.TempBcfFilePathIdentifierDict[bcf.Caption];
            m_aDocRep.Collection.Remove(bcf);

            RunBcfChangedActions(bcf);
        }

        /// <summary>
        /// Overrides the system selection brushes in this control's resources so that tree
        /// selection follows the theme. Each key is removed before being added because Add throws
        /// on an existing key.
        /// </summary>
        private void RefreshColorResources()
        {
            try
            {
                Resources.Remove(SystemColors.HighlightBrushKey);
                Resources.Add(SystemColors.HighlightBrushKey, ThemeProvider.Theme.SelectionBrush);

                Resources.Remove(SystemColors.InactiveSelectionHighlightBrushKey);
                Resources.Add(SystemColors.InactiveSelectionHighlightBrushKey, ThemeProvider.Theme.InactiveSelectionBrush);

                Resources.Remove(SystemColors.HighlightTextBrushKey);
                Resources.Add(SystemColors.HighlightTextBrushKey, ThemeProvider.Theme.TextBrush);

                Resources.Remove(SystemColors.InactiveSelectionHighlightTextBrushKey);
                Resources.Add(SystemColors.InactiveSelectionHighlightTextBrushKey, ThemeProvider.Theme.TextBrush);
            }
            catch (Exception) { /* ignored */ }
        }

        /// <summary>
        /// Exports the selected BCF to a user-chosen file in the given version. Open edits are
        /// committed first without leaving edit mode, and the BCF row is selected again afterwards.
        /// </summary>
        private void RunExportBcfDialog(string bcfVersion)
        {
            if (m_selectedTvi == null || !(m_selectedTvi.DataContext is CustomBcf)) return;

            var bcf = (CustomBcf) m_selectedTvi.DataContext;

            var dialog = new SaveFileDialog
            {
                Filter = $@"BCF (*{BCF_EXTENSION_WITH_DOT})|*{BCF_EXTENSION_WITH_DOT}|BCFzip (*{BCFZIP_EXTENSION_WITH_DOT})|*{BCFZIP_EXTENSION_WITH_DOT}"
            };

            if (dialog.ShowDialog() == false) return;

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            var bcfTreeViewItems = GetBcfTreeViewItems(bcf);

            // switching all topics and comments of the select bcf to read mode
            // because of their exchanging when writing to file
            SwitchTvisToShowModeSaving(bcfTreeViewItems);

            bcf.Adapter.Write(bcf.Topics, dialog.FileName, bcfVersion);

            if (bcfTreeViewItems.Any()) bcfTreeViewItems.First().IsSelected = true;

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// Marks the BCF for writing on the next save and raises Changed only on the clean-to-dirty
        /// transition.
        /// </summary>
        private void RunBcfChangedActions(CustomBcf bcf)
        {
            if (m_aDocRep == null) return;

            if (bcf != null) bcf.IsNeedToWrite = true;

            if (m_aDocRep.IsDocChanged == false)
            {
                m_aDocRep.IsDocChanged = true;

                BcfPanApi_Changed();
            }
        }

        /// <summary>
        /// Marks the row's topic or comment as user-modified. The BCF is flagged dirty only while
        /// the document is still clean; after that only the modified mark is set.
        /// </summary>
        private void RunBcfChangeByControlActions(object control)
        {
            if (m_isIgnoreBcfChangesByControls) return;

            if (control is DependencyObject)
            {
                TreeViewItem tvi = GetDependencyObjectTviParent((DependencyObject)control);
                if (tvi != null)
                {
                    if (tvi.DataContext is CustomTopic)
                    {
                        ((CustomTopic) tvi.DataContext).IsModifiedByUser = true;
                    }
                    else if (tvi.DataContext is CustomComment)
                    {
                        ((CustomComment) tvi.DataContext).IsModifiedByUser = true;
                    }

                    if (m_aDocRep == null || m_aDocRep.IsDocChanged) return;

                    CustomBcf bcf = GetTviBcfFileParent(tvi);
                    if (bcf != null)
                    {
                        RunBcfChangedActions(bcf);
                    }
                }
            }
        }

        /// <summary>
        /// Commits a topic or comment edit. With switchToShowMode it also drops the backup, removes
        /// the placeholder and restores the show template. Without it, edit mode stays (used by
        /// save and export). Viewpoint indices are renumbered and, on switching, the BCF is marked
        /// dirty.
        /// </summary>
        private void SaveTviState(TreeViewItem tvi, bool switchToShowMode)
        {
            if (tvi == null) return;

            var isTopic = tvi.DataContext is CustomTopic;
            var isComment = !isTopic && tvi.DataContext is CustomComment;

            CustomTopic topic = null;
            if (isTopic)
            {
                topic = (CustomTopic) tvi.DataContext;
                if (topic.StoredTopic != null)
                {
                    if (switchToShowMode)
                    {
                        topic.StoredTopic = null;
                    }

                    topic.ModifiedAuthor = Environment.UserName;
                    topic.ModifiedDate = DateTime.UtcNow;

                    if (topic.Labels != null)
                    {
                        topic.Labels = BcfGlobals.NormalizeLabelString(topic.Labels);
                    }
                }

                // The placeholder leaves the topic only when leaving edit mode.
                if (switchToShowMode)
                {
                    topic.Viewpoints.Remove(m_viewpointForAdding);
                }

                // Comments still in edit mode whose list ends with the placeholder get any new
                // topic viewpoints inserted before it. Comments not in edit mode that point to a
                // viewpoint the topic no longer has are removed.
                var commentsToDelete = new List<CustomComment>();
                foreach (var comment in topic.Comments)
                {
                    if (comment.StoredComment != null)
                    {
                        if (comment.Viewpoints.Any() && IsViewpointForAdding(comment.Viewpoints.Last()))
                        {
                            foreach (var viewpoint in topic.Viewpoints)
                            {
                                if (!comment.Viewpoints.Contains(viewpoint))
                                {
                                    comment.Viewpoints.Insert(comment.Viewpoints.Count - 1, viewpoint);
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (var viewpoint in comment.Viewpoints)
                        {
                            if (IsViewpointForAdding(viewpoint)) continue;

                            if (!topic.Viewpoints.Contains(viewpoint))
                            {
                                commentsToDelete.Add(comment);
                            }
                        }
                    }
                }

                foreach (var commentToDelete in commentsToDelete)
                {
                    topic.Comments.Remove(commentToDelete);
                }

                // The last comment takes the topic's current type and status.
                if (topic.Comments.Any())
                {
                    var lastComment = topic.Comments.Last();
                    lastComment.Status = topic.TopicType;
                    lastComment.VerbalStatus = topic.TopicStatus;
                }

                if (switchToShowMode)
                {
                    SetTviHeaderTemplate(tvi, m_PANEL_TOPIC);
                    topic.IsModifiedByUser = false;
                }
            }
            else if(isComment)
            {
                // Comment branch: the owning topic comes from the parent row.
                var tviTopic = GetDependencyObjectTviParent(tvi);
                topic = (CustomTopic) tviTopic.DataContext;
                var commentInd = topic.Comments.IndexOf((CustomComment) tvi.DataContext);

                if (commentInd != -1)
                {
                    var comment = topic.Comments[commentInd];
                    if (comment.StoredComment != null)
                    {
                        if (switchToShowMode)
                        {
                            comment.StoredComment = null;
                        }

                        comment.ModifiedAuthor = Environment.UserName;
                        comment.ModifiedDate = DateTime.UtcNow;

                        if (switchToShowMode)
                        {
                            // On leaving edit mode, a comment with an attached choice keeps only
                            // that viewpoint; a comment still listing the placeholder without a
                            // choice ends with none.
                            if (comment.CommentAddedViewPoint != null || (comment.Viewpoints.Any() && IsViewpointForAdding(comment.Viewpoints.Last())))
                            {
                                comment.Viewpoints.Clear();

                                if (comment.CommentAddedViewPoint != null)
                                {
                                    comment.Viewpoints.Add(comment.CommentAddedViewPoint);
                                    comment.CommentAddedViewPoint = null;
                                }
                            }
                        }

                        // A single chosen viewpoint the topic lacks is moved into the topic before
                        // its placeholder. Example: [A, placeholder] gives count 2-1 = 1, so it is
                        // inserted at 1. With no real topic viewpoints it is inserted at 0 and
                        // takes the default names.
                        if (comment.Viewpoints.Count == 1 &&
                            !IsViewpointForAdding(comment.Viewpoints.Last()) &&
                            !topic.Viewpoints.Contains(comment.Viewpoints.Last()))
                        {
                            var viewpointsCount = topic.Viewpoints.Count();

                            if (viewpointsCount > 0)
                            {
                                var lastTopicViewpoint = topic.Viewpoints.Last();

                                if (IsViewpointForAdding(lastTopicViewpoint))
                                {
                                    --viewpointsCount;
                                }
                            }

                            var viewpoint = comment.Viewpoints.First();

                            if (viewpointsCount == 0)
                            {
                                viewpoint.ViewpointName = @"viewpoint";
                                viewpoint.SnapshotName = @"snapshot";
                            }

                            topic.Viewpoints.Insert(viewpointsCount, viewpoint);

                            topic.ModifiedAuthor = Environment.UserName;
                            topic.ModifiedDate = DateTime.UtcNow;
                        }

                        if (switchToShowMode)
                        {
                            comment.IsModifiedByUser = false;
                        }
                    }
                }

                if (switchToShowMode) SetTviHeaderTemplate(tvi, m_PANEL_COMMENT);
            }
            else return;

            // Index follows list position, for example [A, B] gets 0 and 1.
            if (topic != null)
            {
                for (int i = 0; i < topic.Viewpoints.Count; i++)
                {
                    topic.Viewpoints[i].Index = i;
                }
            }

            tvi.IsSelected = true;
            // View/Edit reflects the currently selected row, which may differ from tvi.
            BcfButtonStateProvider.ButtonState.ButtonViewEditEnabled = !IsTreeViewItemInEditMode(m_selectedTvi);

            if (switchToShowMode)
            {
                var bcf = GetTviBcfFileParent(tvi);
                if (bcf != null) RunBcfChangedActions(bcf);
            }
        }

        /// <summary>
        /// Puts a topic or comment row into edit mode from a deep copy and picks the edit or
        /// read-only template by IsEditAllow. BCF rows and rows already in edit mode are left
        /// unchanged apart from selection.
        /// </summary>
        private void SwitchTviToEditMode(TreeViewItem tvi)
        {
            if (tvi == null) return;

            var dataContext = tvi.DataContext;
            if (dataContext is CustomBcf) return;
            if (IsTreeViewItemInEditMode(tvi)) return;

            if (tvi.DataContext is CustomTopic)
            {
                var topic = (CustomTopic) dataContext;
                if (topic.StoredTopic == null)
                {
                    // The exchange works on a full copy so that the backup and the live object
                    // never share edited state.
                    var topicCopy = (CustomTopic) Utils.CreateObjectCopy(dataContext);
                    ExchangeTopicProperties(tvi, topicCopy);
                    if (((CustomTopic) dataContext).IsEditAllow)
                    {
                        SetTviHeaderTemplate(tvi, m_PANEL_TOPIC_EDIT);
                    }
                    else
                    {
                        SetTviHeaderTemplate(tvi, m_PANEL_TOPIC_VIEW);
                    }
                }
            }
            else if (tvi.DataContext is CustomComment)
            {
                var comment = (CustomComment) dataContext;
                if (comment.StoredComment == null)
                {
                    var commentCopy = (CustomComment) Utils.CreateObjectCopy(dataContext);
                    ExchangeComment(tvi, commentCopy);
                    if (((CustomComment) dataContext).IsEditAllow)
                    {
                        SetTviHeaderTemplate(tvi, m_PANEL_COMMENT_EDIT);
                    }
                    else
                    {
                        SetTviHeaderTemplate(tvi, m_PANEL_COMMENT_VIEW);
                    }
                }
            }

            tvi.IsSelected = true;
            tvi.Focus();
            BcfButtonStateProvider.ButtonState.ButtonViewEditEnabled = !IsTreeViewItemInEditMode(m_selectedTvi);
        }

        /// <summary>
        /// Cancels an edit by restoring the backup and the show template. Topic cancel then removes
        /// comment references to viewpoints the restored topic lacks, and comment cancel drops a
        /// comment whose single viewpoint the topic lacks. BcfPanApi_Changed is raised when the
        /// item had user changes, but the document is not marked dirty.
        /// </summary>
        private void SwitchTviToShowModeNotSaving(TreeViewItem tvi)
        {
            if (tvi == null) return;

            var bcf = GetTviBcfFileParent(tvi);
            if (bcf == null) return;

            var isTopic = tvi.DataContext is CustomTopic;
            var isComment = !isTopic && tvi.DataContext is CustomComment;
            if (isTopic)
            {
                var topic = (CustomTopic) tvi.DataContext;
                if (topic.StoredTopic == null) return;

                // The restored viewpoint list no longer holds viewpoints captured during this
                // edit, so the comments are checked against it next.
                ExchangeTopicProperties(tvi, null);
                SetTviHeaderTemplate(tvi, m_PANEL_TOPIC);

                var commentsToDelete = new List<CustomComment>();
                foreach (var comment in topic.Comments)
                {
                    // Comments in edit mode lose the viewpoints that are no longer on the topic.
                    // Others that reference such a viewpoint are deleted.
                    if (comment.Viewpoints.Any())
                    {
                        if (IsViewpointForAdding(comment.Viewpoints.Last()))
                        {
                            if (comment.Viewpoints.Count != 1)
                            {
                                var indicesToDelete = new List<int>();
                                for (var i = 0; i < comment.Viewpoints.Count - 1; i++)
                                {
                                    if (!topic.Viewpoints.Contains(comment.Viewpoints[i]))
                                    {
                                        indicesToDelete.Add(i);
                                    }
                                }

                                // Removes from the highest index down so the earlier indices stay
                                // valid.
                                for (var i = indicesToDelete.Count - 1; i >= 0; i--)
                                {
                                    comment.Viewpoints.RemoveAt(indicesToDelete[i]);
                                }
                            }
                        }
                        else
                        {
                            foreach(var viewpoint in comment.Viewpoints)
                            {
                                if (IsViewpointForAdding(viewpoint)) continue;
                                if (!topic.Viewpoints.Contains(viewpoint))
                                {
                                    commentsToDelete.Add(comment);
                                }
                            }
                        }
                    }
                }
                foreach (var commentToDelete in commentsToDelete)
                {
                    topic.Comments.Remove(commentToDelete);
                }

                if (topic.IsModifiedByUser)
                {
                    topic.IsModifiedByUser = false;

                    BcfPanApi_Changed();
                }
            }
            else if (isComment)
            {
                var comment = (CustomComment) tvi.DataContext;
                if (comment.StoredComment == null) return;

                // After the exchange, tvi.DataContext is the restored original, while comment
                // still refers to the discarded copy.
                ExchangeComment(tvi, null);
                SetTviHeaderTemplate(tvi, m_PANEL_COMMENT);

                var tviTopic = GetDependencyObjectTviParent(tvi);

                // The copy's viewpoints decide it: if its only real viewpoint is not on the topic,
                // the comment is removed and the method returns before reselecting.
                if (tviTopic != null && tviTopic.DataContext is CustomTopic && comment.Viewpoints.Count == 1 && !IsViewpointForAdding(comment.Viewpoints.First()))
                {
                    var topic = (CustomTopic) tviTopic.DataContext;
                    if (!topic.Viewpoints.Contains(comment.Viewpoints.First()))
                    {
                        topic.Comments.Remove(comment);

                        BcfPanApi_Changed();

                        return;
                    }
                }

                if (comment.IsModifiedByUser)
                {
                    if (tvi.DataContext is CustomComment)
                    {
                        ((CustomComment)tvi.DataContext).IsModifiedByUser = false;
                    }

                    BcfPanApi_Changed();
                }
            }

            tvi.IsSelected = true;
            BcfButtonStateProvider.ButtonState.ButtonViewEditEnabled = !IsTreeViewItemInEditMode(m_selectedTvi);
        }

        /// <summary>
        /// Commits every row in edit mode while keeping edit mode, so the live data holds the
        /// current editor values.
        /// </summary>
        private void SwitchTvisToShowModeSaving(List<TreeViewItem> bcfTreeViewItems)
        {
            foreach (var tvi in bcfTreeViewItems)
            {
                if (tvi.DataContext is CustomTopic)
                {
                    var topic = (CustomTopic) tvi.DataContext;
                    if (topic.StoredTopic != null)
                    {
                        SaveTviState(tvi, false);
                    }
                }
                else if (tvi.DataContext is CustomComment)
                {
                    var comment = (CustomComment) tvi.DataContext;
                    if (comment.StoredComment != null)
                    {
                        SaveTviState(tvi, false);
                    }
                }
            }
        }

        /// <summary>
        /// Forces layout, then reapplies the edit or read-only template to rows that still hold a
        /// backup, because a rebound tree starts from the default templates.
        /// </summary>
        private void UpdateTviHeaderTemplatesForTopicsAndCommentsInEditMode(List<TreeViewItem> bcfTreeViewItems)
        {
            treeView.UpdateLayout();

            foreach (var tvi in bcfTreeViewItems)
            {
                if (tvi.DataContext is CustomTopic)
                {
                    var topic = (CustomTopic) tvi.DataContext;
                    if (topic.StoredTopic != null)
                    {
                        if (topic.IsEditAllow)
                        {
                            SetTviHeaderTemplate(tvi, m_PANEL_TOPIC_EDIT);
                        }
                        else
                        {
                            SetTviHeaderTemplate(tvi, m_PANEL_TOPIC_VIEW);
                        }
                    }
                }
                else if (tvi.DataContext is CustomComment)
                {
                    var comment = (CustomComment) tvi.DataContext;
                    if (comment.StoredComment != null)
                    {
                        if (comment.IsEditAllow)
                        {
                            SetTviHeaderTemplate(tvi, m_PANEL_COMMENT_EDIT);
                        }
                        else
                        {
                            SetTviHeaderTemplate(tvi, m_PANEL_COMMENT_VIEW);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records which flattened rows are expanded and the position of the first row equal to the
        /// selected one (-1 if none), for ApplyExpandedTviIndicesListToTreeView and activation.
        /// </summary>
        private void WriteTreeViewStateToActiveDocument(List<TreeViewItem> bcfTreeViewItems)
        {
            m_aDocRep.SelectedTviIndex = -1;
            m_aDocRep.ExpandedTviIndices.Clear();

            for (var i = 0; i < bcfTreeViewItems.Count; i++)
            {
                var tvi = bcfTreeViewItems[i];

                if (tvi.IsExpanded)
                {
                    m_aDocRep.ExpandedTviIndices.Add(i);
                }

                if (m_aDocRep.SelectedTviIndex < 0 && m_selectedTvi != null && tvi.Equals(m_selectedTvi))
                {
                    m_aDocRep.SelectedTviIndex = i;
                }
            }
        }

        #endregion

        #region OverridenMethods

        /// <summary>
        /// Records the control losing keyboard focus as the last focused control, which the host
        /// reads through LastKeyboardFocusedControl.
        /// </summary>
        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            if (e.OldFocus is Control)
            {
                m_lastKeyboardFocusedControl = (Control) e.OldFocus;
            }

            base.OnPreviewLostKeyboardFocus(e);
        }

        #endregion
    }
}
