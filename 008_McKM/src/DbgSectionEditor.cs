/*
 * Edits a list of composite sections, each holding standard parts with rotation and offset
 * settings kept per view, loaded from and saved to the store's default path. Every handler first
 * checks m_ActiveSectionIndex and m_ActivePartIdx against the lists, then changes the section
 * data, then calls UpdateState. UpdateState resets every control, enables only what the current
 * selection allows, and redraws through UpdatePainterPicture. While it runs, m_bLockValueChanged
 * is true, so handlers that check the flag ignore the events its own assignments raise. Items in
 * comboBoxSectionName stay index-aligned with m_listSections because each add and remove changes
 * both at the same position.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Pelvira.Objects;
using Pelvira.Painter;

namespace McKM
{
    public partial class DbgSectionEditor : Form
    {
        /// <summary>
        /// Sections being edited. Position i here matches item i of comboBoxSectionName, and
        /// m_ActiveSectionIndex indexes both.
        /// </summary>
        protected List<CompositeSection> m_listSections = new List<CompositeSection>();

        /// <summary>
        /// Rebuilt from scratch by UpdateIndices after the list changes. For example, sections with
        /// IDs 3 and 7 give {0→3, 1→7}.
        /// </summary>
        protected Dictionary<int, int> m_mapNameIndex2ID = new Dictionary<int, int>();

        /// <summary>
        /// Bound to labelPainter in Load and set to null on close. After that, UpdatePainterPicture
        /// returns false without drawing.
        /// </summary>
        protected McPainter m_painter = null;

        /// <summary>
        /// Supplies the element browse dialog. It is disposed and nulled on close, after which
        /// buttonAddStdPart_Click returns at once.
        /// </summary>
        protected Connection m_connection = null;

        /// <summary>
        /// True only inside UpdateState. Without it, setting numericUpDownStdPartIndex.Value there
        /// would re-enter UpdateState through its ValueChanged handler, and clearing
        /// checkBoxUniqueUID would wipe the section's m_UniqueUID.
        /// </summary>
        protected bool m_bLockValueChanged = false;

        /// <summary>
        /// One view for the whole editor. It picks which entry of each part's m_mapViewSettings is
        /// edited, drawn and shown. It is not reset when another section is selected.
        /// </summary>
        protected McParametricObject.ViewType m_ActiveViewType = McParametricObject.ViewType.Front;

        /// <summary>
        /// Next ID handed to a new section. After Load it is one more than the largest loaded ID,
        /// so IDs 2 and 5 give 6. It stays 1 when nothing loads.
        /// </summary>
        protected int m_FreeSectionID = 1;

        /// <summary>
        /// -1 means no section is selected. Every handler range-checks it before indexing
        /// m_listSections.
        /// </summary>
        protected int m_ActiveSectionIndex = -1;

        /// <summary>
        /// Selected part within the active section, or -1 for none. UpdateState turns -1 into 0
        /// whenever the section has parts.
        /// </summary>
        protected int m_ActivePartIdx = -1;

        /// <summary>
        /// Element ID of the last part added, preselected in the next browse dialog. 0 means none
        /// yet, and the first part's element is offered instead.
        /// </summary>
        protected long m_lastAddedUID = 0L;

        /// <summary>
        /// When true, UpdatePainterPicture sets the bHid parameter of every drawn part to 1 before
        /// exploding it.
        /// </summary>
        private bool m_bDrawLinesOfHiddenContour = true;

        public DbgSectionEditor()
        {
            InitializeComponent();
        }

        private void DbgSectionEditor_Load(object sender, EventArgs e)
        {
            // init toolstrip view
            ImageList imageList = McContext.GetImageList(true);
            // Both tool strips share one image list. The part-view buttons use the same image
            // indexes as the matching section-view buttons, so each direction gets the same icon
            // in both strips.
            toolStripView.ImageList = imageList;
            toolStripButtonFront.ImageIndex = 377;
            toolStripButtonBack.ImageIndex = 382;
            toolStripButtonLeft.ImageIndex = 380;
            toolStripButtonRight.ImageIndex = 381;
            toolStripButtonTop.ImageIndex = 378;
            toolStripButtonBottom.ImageIndex = 379;

            toolStripPartView.ImageList = imageList;
            toolStripButtonPartFront.ImageIndex = 377;
            toolStripButtonPartBack.ImageIndex = 382;
            toolStripButtonPartLeft.ImageIndex = 380;
            toolStripButtonPartRight.ImageIndex = 381;
            toolStripButtonPartTop.ImageIndex = 378;
            toolStripButtonPartBottom.ImageIndex = 379;
            toolStripButtonPartHidden.ImageIndex = 21;

            m_painter = new McPainter();
            // The background color is set only when Init succeeds. The painter object is kept
            // either way, and UpdatePainterPicture still uses it.
            if (m_painter.Init(labelPainter, OverlayTypes.Auto, DrawingModes.Auto))
            {
                m_painter.SetBkColor(Color.Silver);
            }

            m_connection = new Connection();

            // "Custom" comes first. UpdateState selects an entry by exact text match with
            // section.m_sSchematicType, so stored types must equal one of these strings to be
            // shown.
            comboBoxSchematicType.Items.Add("Custom");
            comboBoxSchematicType.Items.Add(KmObject.SectionTypeToString(KmObject.KmCompositeSectionType.k2SolidClosedChannels));
            comboBoxSchematicType.Items.Add(KmObject.SectionTypeToString(KmObject.KmCompositeSectionType.k2OpenedChannels));
            comboBoxSchematicType.Items.Add(KmObject.SectionTypeToString(KmObject.KmCompositeSectionType.k2SolidClosedAngles));
            comboBoxSchematicType.Items.Add(KmObject.SectionTypeToString(KmObject.KmCompositeSectionType.k2OpenedEqualAngles));
            comboBoxSchematicType.Items.Add(KmObject.SectionTypeToString(KmObject.KmCompositeSectionType.k2OpenedDiffShortAngles));
            comboBoxSchematicType.Items.Add(KmObject.SectionTypeToString(KmObject.KmCompositeSectionType.k2OpenedDiffLongAngles));
            comboBoxSchematicType.Items.Add(KmObject.SectionTypeToString(KmObject.KmCompositeSectionType.k2CrossEqualAngles));

            // Hooked here rather than in the designer. The menu's items are rebuilt by every
            // UpdateState call for the selected part.
            contextMenuStripPartParams.ItemClicked += contextMenuStripPartParams_ItemClicked;

            // A null or empty result leaves the list empty and m_ActiveSectionIndex at -1. The
            // form then starts with only New and Save usable.
            List < CompositeSection > loadedListSections = CompositeSectionsStore.LoadCompositeSections(CompositeSectionsStore.DefaultPath, KmObject.KmCompositeSectionType.kUndefMax);
            if ((null != loadedListSections) && (loadedListSections.Count > 0))
            {
                m_listSections.AddRange(loadedListSections);

                comboBoxSectionName.Items.Clear();
                foreach (CompositeSection section in loadedListSections)
                {
                    comboBoxSectionName.Items.Add(section.m_sName);
                    if (section.m_ID >= m_FreeSectionID)
                    {
                        // Keeps m_FreeSectionID above every loaded ID, so new sections never reuse
                        // one.
                        m_FreeSectionID = section.m_ID + 1;
                    }
                }
                UpdateIndices();
                // The field is set before SelectedIndex, so
                // comboBoxSectionName_SelectedIndexChanged sees equal values and returns. The
                // single UpdateState below does the refresh.
                m_ActiveSectionIndex = 0;
                comboBoxSectionName.SelectedIndex = 0;
            }

            // Runs even with nothing loaded, leaving the section and part controls disabled.
            UpdateState();
        }

        private void DbgSectionEditor_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The null checks make a second close harmless. The painter's content is removed and
            // flushed before the reference is dropped.
            if (null != m_connection)
            {
                m_connection.Dispose();
                m_connection = null;
            }
            if (null != m_painter)
            {
                m_painter.RemoveAll();
                m_painter.Update();
                m_painter = null;
            }
        }

        private void buttonNewSection_Click(object sender, EventArgs e)
        {
            CompositeSection section = new CompositeSection();
            // The ID is taken, then the counter is advanced. With m_FreeSectionID at 6, the
            // section gets 6 and the next one 7.
            section.m_ID = m_FreeSectionID++;
            section.m_sName = String.Format("Новое сечение {0}", section.m_ID);

            m_listSections.Add(section);

            // The new section and its combo item are selected before SelectedIndex is set, so the
            // combo handler returns early. Part selection starts empty.
            m_ActiveSectionIndex = m_listSections.Count - 1;
            m_ActivePartIdx = -1;

            comboBoxSectionName.Items.Add(section.m_sName);
            comboBoxSectionName.SelectedIndex = m_ActiveSectionIndex;

            UpdateIndices();
            UpdateState();
        }

        private void buttonRemoveSection_Click(object sender, EventArgs e)
        {
            if ((m_ActiveSectionIndex < 0) || (m_ActiveSectionIndex >= m_listSections.Count))
            {
                return;
            }

            foreach (var part in m_listSections[m_ActiveSectionIndex].m_Parts)
            {
                // Each part's object leaves the McObjectManager container before the section is
                // dropped, matching the Add2Container done when the part was added.
                McObjectManager.RemoveFromContainer(part.m_StdPart.ID);
            }

            // The item is removed from the combo box and from the list at the same index to keep
            // them aligned.
            comboBoxSectionName.Items.RemoveAt(m_ActiveSectionIndex);
            m_listSections.RemoveAt(m_ActiveSectionIndex);

            // Selection prefers the previous section, otherwise the one that moved up into this
            // index, otherwise none. With 4 sections, removing index 2 selects 1. Removing index 0
            // of 3 selects the new index 0. Removing the only section leaves -1 and clears the
            // text.
            if (m_ActiveSectionIndex - 1 >= 0 && m_ActiveSectionIndex - 1 < comboBoxSectionName.Items.Count)
            {
                // Assignment runs right to left, so the field is updated before SelectedIndex, and
                // the combo handler returns early.
                comboBoxSectionName.SelectedIndex = m_ActiveSectionIndex = m_ActiveSectionIndex - 1;
            }
            else if (m_ActiveSectionIndex >= 0 && m_ActiveSectionIndex < comboBoxSectionName.Items.Count)
            {
                comboBoxSectionName.SelectedIndex = m_ActiveSectionIndex;
            }
            else
            {
                comboBoxSectionName.SelectedIndex = m_ActiveSectionIndex = -1;
                comboBoxSectionName.Text = "";
            }

            m_ActivePartIdx = -1;
            UpdateIndices();
            UpdateState();
        }

        private void numericUpDownSectionID_ValueChanged(object sender, EventArgs e)
        {
            if (m_bLockValueChanged)
            {
                return;
            }
        }

        private void buttonAddStdPart_Click(object sender, EventArgs e)
        {
            // Needs both a live connection and a valid active section.
            if ((null == m_connection) || (m_ActiveSectionIndex < 0) || (m_ActiveSectionIndex >= m_listSections.Count))
            {
                return;
            }

            CompositeSection section = m_listSections[m_ActiveSectionIndex];

            DialogOptions dlg = new DialogOptions();
            // The browse dialog opens on the last added element, or else on the section's first
            // part.
            if (m_lastAddedUID != 0)
            {
                dlg.SelectedElementID = m_lastAddedUID;
            }
            else if (section.m_Parts.Count > 0)
            {
                dlg.SelectedElementID = section.m_Parts[0].m_StdPart.ElementID;
            }

            // Only the first element returned is used, because the loop always breaks. If
            // Initialize fails, nothing is added, but UpdateState still runs.
            foreach (Element i in m_connection.ShowElementBrowseDialog(dlg, this))
            {
                SectionStdPart newpart = new SectionStdPart();
                newpart.m_StdPart = new McParametricObject();
                if (!newpart.m_StdPart.Initialize(i.ID))
                {
                    break;
                }
                // The entity is updated and registered with the container before its parameter
                // lists are captured. buttonRemoveStdPart_Click and buttonRemoveSection_Click
                // later remove it by its ID.
                newpart.m_StdPart.DbEntity.Update();
                McObjectManager.Add2Container(newpart.m_StdPart.DbEntity);

                // These references feed the context menu that UpdateState builds for the selected
                // part.
                newpart.m_PublicParams = newpart.m_StdPart.Public;
                newpart.m_ProtectedParams = newpart.m_StdPart.Protected;

                section.m_Parts.Add(newpart);
                // The new part becomes the active one, and its element ID is remembered for the
                // next dialog.
                m_ActivePartIdx = section.m_Parts.Count - 1;
                m_lastAddedUID = i.ID;
                break;
            }

            UpdateState();
        }

        private void buttonRemoveStdPart_Click(object sender, EventArgs e)
        {
            if (m_ActiveSectionIndex < 0 ||
                m_ActiveSectionIndex >= m_listSections.Count ||
                m_ActivePartIdx == -1)
            {
                return;
            }

            CompositeSection section = m_listSections[m_ActiveSectionIndex];
            // Only the last part can be removed. With 3 parts and index 1 active, nothing happens;
            // with index 2 active, that part goes and index 1 becomes active.
            if (m_ActivePartIdx < (section.m_Parts.Count - 1))
            {
                return;
            }

            McObjectManager.RemoveFromContainer(section.m_Parts[m_ActivePartIdx].m_StdPart.ID);
            section.m_Parts.RemoveAt(m_ActivePartIdx);

            m_ActivePartIdx--;
            if (m_ActivePartIdx < 0 && section.m_Parts.Count > 0)
            {
                m_ActivePartIdx = 0;
            }

            // When a section has no parts left, its unique UID is reset.
            if (section.m_Parts.Count == 0)
            {
                section.m_UniqueUID = 0;
            }

            UpdateState();
        }

        private void numericUpDownStdPartIndex_ValueChanged(object sender, EventArgs e)
        {
            // Ignores values written by UpdateState itself.
            if (m_bLockValueChanged)
            {
                return;
            }

            if (m_ActiveSectionIndex < 0 ||
                m_ActiveSectionIndex >= m_listSections.Count)
            {
                return;
            }

            // UpdateState limits this box to 0..Count-1, or to -1 when the section is empty, so
            // the cast index stays inside the part list.
            m_ActivePartIdx = (int)numericUpDownStdPartIndex.Value;
            UpdateState();
        }

        private void textBoxRotation_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only Enter ('\r') commits. Typing alone changes nothing in the section data.
            if (e.KeyChar != '\r')
            {
                return;
            }

            if (m_ActiveSectionIndex < 0 ||
                m_ActiveSectionIndex >= m_listSections.Count)
            {
                return;
            }

            CompositeSection section = m_listSections[m_ActiveSectionIndex];
            if (m_ActivePartIdx < 0 || m_ActivePartIdx >= section.m_Parts.Count)
            {
                return;
            }

            SectionStdPart part = section.m_Parts[m_ActivePartIdx];
            // Settings are looked up by the section view, so each view keeps its own rotation and
            // offsets for the same part.
            StdPartSettings partSettings = part.m_mapViewSettings[m_ActiveViewType];

            // The raw text is kept for display in UpdateState. The value from GetExpressionResult
            // is what UpdatePainterPicture draws with. The text may contain parameter names
            // inserted through the context menu.
            partSettings.m_bEdited = true;
            partSettings.m_sExprRotation = textBoxRotation.Text;
            partSettings.m_rRotation = part.GetExpressionResult(textBoxRotation.Text);

            UpdateState();
        }

        private void textBoxOffsetX_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar != '\r')
            {
                return;
            }

            if (m_ActiveSectionIndex < 0 ||
                m_ActiveSectionIndex >= m_listSections.Count)
            {
                return;
            }

            CompositeSection section = m_listSections[m_ActiveSectionIndex];
            if (m_ActivePartIdx < 0 || m_ActivePartIdx >= section.m_Parts.Count)
            {
                return;
            }

            SectionStdPart part = section.m_Parts[m_ActivePartIdx];
            StdPartSettings partSettings = part.m_mapViewSettings[m_ActiveViewType];

            // Same commit path as rotation, but for the X offset of the active view.
            partSettings.m_bEdited = true;
            partSettings.m_sExprOffsetX = textBoxOffsetX.Text;
            partSettings.m_rOffsetX = part.GetExpressionResult(textBoxOffsetX.Text);

            UpdateState();
        }

        private void textBoxOffsetY_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar != '\r')
            {
                return;
            }

            if (m_ActiveSectionIndex < 0 ||
                m_ActiveSectionIndex >= m_listSections.Count)
            {
                return;
            }

            CompositeSection section = m_listSections[m_ActiveSectionIndex];
            if (m_ActivePartIdx < 0 || m_ActivePartIdx >= section.m_Parts.Count)
            {
                return;
            }

            SectionStdPart part = section.m_Parts[m_ActivePartIdx];
            StdPartSettings partSettings = part.m_mapViewSettings[m_ActiveViewType];

            // Same commit path as rotation, but for the Y offset of the active view.
            partSettings.m_bEdited = true;
            partSettings.m_sExprOffsetY = textBoxOffsetY.Text;
            partSettings.m_rOffsetY = part.GetExpressionResult(textBoxOffsetY.Text);

            UpdateState();
        }

        private void toolStripButtonFront_Click(object sender, EventArgs e)
        {
            // Each section-view button changes only m_ActiveViewType, through setSectionViewType.
            // The checked state comes from UpdateState, not from a click.
            setSectionViewType(McParametricObject.ViewType.Front);
        }

        private void toolStripButtonBack_Click(object sender, EventArgs e)
        {
            setSectionViewType(McParametricObject.ViewType.Back);
        }

        private void toolStripButtonLeft_Click(object sender, EventArgs e)
        {
            setSectionViewType(McParametricObject.ViewType.Left);
        }

        private void toolStripButtonRight_Click(object sender, EventArgs e)
        {
            setSectionViewType(McParametricObject.ViewType.Right);
        }

        private void toolStripButtonTop_Click(object sender, EventArgs e)
        {
            setSectionViewType(McParametricObject.ViewType.Top);
        }
        private void toolStripButtonBottom_Click(object sender, EventArgs e)
        {
            setSectionViewType(McParametricObject.ViewType.Bottom);
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            // Writes the whole list to the same default path Load reads from. Nothing is saved
            // unless this button is pressed.
            CompositeSectionsStore.SaveCompositeSections(m_listSections, CompositeSectionsStore.DefaultPath);
        }

        private bool setSectionViewType(McParametricObject.ViewType viewType)
        {
            if (m_ActiveSectionIndex < 0 || m_ActiveSectionIndex >= m_listSections.Count)
            {
                return false;
            }

            CompositeSection section = m_listSections[m_ActiveSectionIndex];
            // The view cannot change without a selected part. This matches UpdateState, which
            // enables the view buttons only when a part exists.
            if (m_ActivePartIdx < 0 || m_ActivePartIdx >= section.m_Parts.Count)
            {
                return false;
            }

            m_ActiveViewType = viewType;

            UpdateState();
            return true;
        }

        private bool UpdatePainterPicture()
        {
            // Returns false only when the painter is gone, that is, after the form has closed.
            if (null == m_painter)
            {
                return false;
            }

            // удаляем всё из painter
            m_painter.RemoveAll();

            // обновляем
            BoundBlock bbox = new BoundBlock();
            // With no valid section, only the axes are drawn, using the default extent.
            if (m_ActiveSectionIndex >= 0 && m_ActiveSectionIndex < m_listSections.Count)
            {
                CompositeSection section = m_listSections[m_ActiveSectionIndex];
                for (int i = 0; i < section.m_Parts.Count; ++i)
                {
                    SectionStdPart part = section.m_Parts[i];
                    StdPartSettings partSettings = part.m_mapViewSettings[m_ActiveViewType];
                    // Parts hidden in this view are neither drawn nor counted in the bounding box.
                    if (partSettings.m_bHidden)
                        continue;

                    // Applies the orientation stored for this view, assigning it only when it
                    // differs from the object's current one.
                    if (part.m_StdPart.ViewInXY != partSettings.m_viewType)
                    {
                        part.m_StdPart.ViewInXY = partSettings.m_viewType;
                    }

                    if (m_bDrawLinesOfHiddenContour)
                    {
                        // force enabled
                        ExValue paramHidBnd = part.m_StdPart.Public.GetOrDefault("bHid");
                        // Checks the public parameters first, then the protected ones. When
                        // neither has bHid, nothing is changed.
                        if (paramHidBnd.IsUndefined)
                            paramHidBnd = part.m_StdPart.Protected.GetOrDefault("bHid");
                        if (!paramHidBnd.IsUndefined && Util.FNE(1, paramHidBnd.AsNumber))
                        {
                            paramHidBnd.Value = 1.0;
                            part.m_StdPart.Change(paramHidBnd, false);
                        }
                    }

                    // Refreshes the entity only after a change, so Explode below returns current
                    // geometry.
                    if (part.m_StdPart.DbEntity.IsModified)
                    {
                        part.m_StdPart.DbEntity.Update();
                    }

                    // вращение вокруг начальной системы в начале координат
                    Matrix3d rot = Matrix3d.Rotation(Util.AtoR(partSettings.m_rRotation), Vector3d.ZAxis, Point3d.Origin);
                    // смещения выполняются без учета уже заныслванного вращения
                    Matrix3d moveX = Matrix3d.Displacement(Vector3d.XAxis * partSettings.m_rOffsetX);
                    Matrix3d moveY = Matrix3d.Displacement(Vector3d.YAxis * partSettings.m_rOffsetY);

                    // Rotation about the origin happens first, then the shifts along the fixed
                    // axes. For example, a quarter turn with X offset 10 sends a point at (1,0)
                    // first to (0,1) and then to (10,1).
                    Matrix3d mx = rot.PreMultiplyBy(moveX).PreMultiplyBy(moveY);

                    List<EntityGeometry> explodedPart = part.m_StdPart.DbEntity.Explode();
                    foreach (EntityGeometry geom in explodedPart)
                    {
                        // The active part is drawn blue and the others black. Geometry with
                        // LineType 5 is drawn aqua for the active part and gray for the others.
                        geom.Color = (i == m_ActivePartIdx) ? Color.Blue : Color.Black;
                        if (geom.LineType == 5)
                        {
                            geom.Color = (i == m_ActivePartIdx) ? Color.Aqua : Color.Gray;
                        }
                        geom.TransformBy(mx);
                        // Bounds are taken after the transform, so the box covers what is actually
                        // drawn.
                        bbox.MergeWith(geom.BndBlock.MakeOrthogonal());
                    }
                    m_painter.AddCustom(explodedPart);
                }
            }

            {
                // ±100 is used when the box has no width or height, for example when there are no
                // parts or all are hidden.
                Point3d apt1 = new Point3d(-100, -100, 0), apt2 = new Point3d(100, 100, 0);
                if (bbox.SizeByX > 0 && bbox.SizeByY > 0)
                {
                    apt1 = bbox.GetMinimumPoint();
                    apt2 = bbox.GetMaximumPoint();
                    // Builds a square centered on the origin, 1.25 times the largest coordinate. A
                    // box with X from -20 to 40 and Y from -10 to 30 gives max 40, then 50, so the
                    // axes run from -50 to 50.
                    double maxx = Util.Max(Math.Abs(apt1.X), Math.Abs(apt2.X));
                    double maxy = Util.Max(Math.Abs(apt1.Y), Math.Abs(apt2.Y));
                    double max = Util.Max(maxx, maxy);
                    max *= 1.25;

                    apt1.X = apt1.Y = -max;
                    apt2.X = apt2.Y = max;
                }

                // The red axes pass through the origin, so after FitAll below the picture stays
                // centered on it.
                EntityGeometry axisX = new LineSeg3d(new Point3d(apt1.X, 0, 0), new Point3d(apt2.X, 0, 0));
                axisX.Color = Color.Red;

                EntityGeometry axisY = new LineSeg3d(new Point3d(0, apt1.Y, 0), new Point3d(0, apt2.Y, 0));
                axisY.Color = Color.Red;

                m_painter.AddCustom(axisX);
                m_painter.AddCustom(axisY);
            }

            // scale equal и на весь чертеж
            m_painter.FitAll();
            // updating
            m_painter.Update(true, true);
            return true;
        }

        private void UpdateIndices()
        {
            // Called after any change that shifts list positions.
            m_mapNameIndex2ID.Clear();
            for (int i = 0; i < m_listSections.Count; i++)
            {
                m_mapNameIndex2ID[i] = m_listSections[i].m_ID;
            }
        }

        private void UpdateState()
        {
            // Set for the whole refresh and cleared only at the end, after the redraw.
            m_bLockValueChanged = true;

            numericUpDownSectionID.Enabled = false;
            // Minimum and Maximum are set before Value, because NumericUpDown rejects a Value
            // outside its range.
            numericUpDownSectionID.Minimum = -1;
            numericUpDownSectionID.Maximum = -1;
            numericUpDownSectionID.Value = -1;

            numericUpDownStdPartIndex.Enabled = false;
            numericUpDownStdPartIndex.Minimum = -1;
            numericUpDownStdPartIndex.Maximum = -1;
            numericUpDownStdPartIndex.Value = -1;

            buttonAddStdPart.Enabled = false;
            buttonRemoveStdPart.Enabled = false;
            buttonRemoveSection.Enabled = false;
            comboBoxSectionName.Enabled = false;
            comboBoxSchematicType.Enabled = false;
            checkBoxUniqueUID.Enabled = false;
            // Setting this to false while locked does not clear m_UniqueUID, because
            // checkBoxUniqueUID_CheckedChanged returns on the lock.
            checkBoxUniqueUID.Checked = false;

            textBoxRotation.Enabled = false;
            textBoxOffsetX.Enabled = false;
            textBoxOffsetY.Enabled = false;

            // These defaults remain when no part is selected.
            textBoxRotation.Text = "0";
            textBoxOffsetX.Text = "0";
            textBoxOffsetY.Text = "0";

            foreach (var item in toolStripView.Items)
            {
                if (item is ToolStripButton)
                {
                    ((ToolStripButton)item).Enabled = false;
                    ((ToolStripButton)item).Checked = false;
                }
            }
            foreach (var item in toolStripPartView.Items)
            {
                if (item is ToolStripButton)
                {
                    ((ToolStripButton)item).Enabled = false;
                    ((ToolStripButton)item).Checked = false;
                }
            }

            // Rebuilt below only when a part is selected, so stale parameter names never remain.
            contextMenuStripPartParams.Items.Clear();

            if (m_ActiveSectionIndex >= 0 && m_ActiveSectionIndex < m_listSections.Count)
            {
                CompositeSection section = m_listSections[m_ActiveSectionIndex];
                comboBoxSectionName.Enabled = true;
                checkBoxUniqueUID.Enabled = true;

                if (section.m_UniqueUID != 0)
                {
                    checkBoxUniqueUID.Checked = true;
                }

                SectionStdPart part = null;
                // Turns "no part" into the first part when parts exist. Handlers that set
                // m_ActivePartIdx to -1 rely on this.
                if (-1 == m_ActivePartIdx && section.m_Parts.Count > 0)
                {
                    m_ActivePartIdx = 0;
                }
                if (m_ActivePartIdx != -1 && m_ActivePartIdx < section.m_Parts.Count)
                {
                    part = section.m_Parts[m_ActivePartIdx];
                }

                buttonAddStdPart.Enabled = true;
                buttonRemoveStdPart.Enabled = section.m_Parts.Count > 0;
                buttonRemoveSection.Enabled = true;
                comboBoxSchematicType.Enabled = true;
                // FindStringExact gives -1 when the stored type is not listed. If the index
                // changes, comboBoxSchematicType_SelectedIndexChanged runs despite the lock, and a
                // -1 index stores "Custom".
                comboBoxSchematicType.SelectedIndex = comboBoxSchematicType.FindStringExact(section.m_sSchematicType);

                if (part != null)
                {
                    StdPartSettings partSettings = part.m_mapViewSettings[m_ActiveViewType];

                    textBoxRotation.Text = partSettings.m_sExprRotation;
                    textBoxOffsetX.Text = partSettings.m_sExprOffsetX;
                    textBoxOffsetY.Text = partSettings.m_sExprOffsetY;

                    foreach (var item in toolStripView.Items)
                    {
                        ToolStripButton toolStripButton = item as ToolStripButton;
                        if (null != toolStripButton)
                        {
                            toolStripButton.Enabled = true;
                        }
                    }
                    foreach (var item in toolStripPartView.Items)
                    {
                        ToolStripButton toolStripButton = item as ToolStripButton;
                        if (null != toolStripButton)
                        {
                            toolStripButton.Enabled = true;
                        }
                    }

                    textBoxRotation.Enabled = true;
                    textBoxOffsetX.Enabled = true;
                    textBoxOffsetY.Enabled = true;

                    if (toolStripButtonPartHidden.Checked != partSettings.m_bHidden)
                    {
                        toolStripButtonPartHidden.Checked = partSettings.m_bHidden;
                    }
                    // The reset above cleared every button, so only the current section view ends
                    // up checked.
                    switch (m_ActiveViewType)
                    {
                        case McParametricObject.ViewType.Front:
                            toolStripButtonFront.Checked = true;
                            break;
                        case McParametricObject.ViewType.Back:
                            toolStripButtonBack.Checked = true;
                            break;
                        case McParametricObject.ViewType.Top:
                            toolStripButtonTop.Checked = true;
                            break;
                        case McParametricObject.ViewType.Bottom:
                            toolStripButtonBottom.Checked = true;
                            break;
                        case McParametricObject.ViewType.Left:
                            toolStripButtonLeft.Checked = true;
                            break;
                        case McParametricObject.ViewType.Right:
                            toolStripButtonRight.Checked = true;
                            break;
                    }
                    // Shows the orientation stored for the part in the current section view. This
                    // can differ from the section view itself.
                    switch (partSettings.m_viewType)
                    {
                        case McParametricObject.ViewType.Front:
                            toolStripButtonPartFront.Checked = true;
                            break;
                        case McParametricObject.ViewType.Back:
                            toolStripButtonPartBack.Checked = true;
                            break;
                        case McParametricObject.ViewType.Top:
                            toolStripButtonPartTop.Checked = true;
                            break;
                        case McParametricObject.ViewType.Bottom:
                            toolStripButtonPartBottom.Checked = true;
                            break;
                        case McParametricObject.ViewType.Left:
                            toolStripButtonPartLeft.Checked = true;
                            break;
                        case McParametricObject.ViewType.Right:
                            toolStripButtonPartRight.Checked = true;
                            break;
                    }

                    // Each item's Tag holds its ExValue, which
                    // contextMenuStripPartParams_ItemClicked reads to insert the name.
                    foreach (ExValue i in part.m_PublicParams)
                    {
                        ToolStripMenuItem item = new ToolStripMenuItem(i.Name);
                        item.Tag = i;
                        contextMenuStripPartParams.Items.Add(item);
                    }

                    // The separator has no Tag, so clicks on it are ignored by the handler.
                    contextMenuStripPartParams.Items.Add("-");

                    foreach (ExValue i in part.m_ProtectedParams)
                    {
                        ToolStripMenuItem item = new ToolStripMenuItem(i.Name);
                        item.Tag = i;
                        contextMenuStripPartParams.Items.Add(item);
                    }
                }

                numericUpDownSectionID.Enabled = true;
                // Pinned to the section's own ID, so the box shows it but cannot change it.
                numericUpDownSectionID.Minimum = section.m_ID;
                numericUpDownSectionID.Maximum = section.m_ID;
                numericUpDownSectionID.Value = section.m_ID;

                numericUpDownStdPartIndex.Enabled = section.m_Parts.Count > 0;
                // An empty section gives range -1..-1, and 3 parts give 0..2. m_ActivePartIdx is
                // then inside the range for the Value assignment.
                numericUpDownStdPartIndex.Minimum = (section.m_Parts.Count > 0) ? 0 : -1;
                numericUpDownStdPartIndex.Maximum = section.m_Parts.Count - 1;
                numericUpDownStdPartIndex.Value = m_ActivePartIdx;
            }

            // Redraws while still locked, after all controls match the current selection.
            UpdatePainterPicture();

            m_bLockValueChanged = false;
        }

        private void contextMenuStripPartParams_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ExValue paramItem = e.ClickedItem.Tag as ExValue;
            if (null == paramItem)
            {
                return;
            }

            ContextMenuStrip contextMenuStrip = sender as ContextMenuStrip;
            if (null == contextMenuStrip)
            {
                return;
            }

            // All three parameter text boxes share this menu. SourceControl tells which one opened
            // it, and the name replaces that box's selection or goes in at the caret. It counts
            // only after Enter is pressed there.
            TextBox textBox = contextMenuStrip.SourceControl as TextBox;
            if (null != textBox)
            {
                textBox.SelectedText = paramItem.Name;
            }
        }

        private void comboBoxSectionName_SelectedIndexChanged(object sender, EventArgs e)
        {
            int selectedIndexOfComboBoxSectionName = comboBoxSectionName.SelectedIndex;
            // Equal values mean the change came from code that already set m_ActiveSectionIndex,
            // so no second refresh runs.
            if (m_ActiveSectionIndex == selectedIndexOfComboBoxSectionName)
            {
                return;
            }

            m_ActiveSectionIndex = selectedIndexOfComboBoxSectionName;
            // -1 lets UpdateState select the first part of the new section.
            m_ActivePartIdx = -1;            

            UpdateState();
        }

        private void comboBoxSectionName_TextUpdate(object sender, EventArgs e)
        {
            if (m_ActiveSectionIndex < 0 || m_ActiveSectionIndex >= m_listSections.Count)
            {
                return;
            }

            CompositeSection section = m_listSections[m_ActiveSectionIndex];
            // Each typed change renames the section at once. The item at the same index is
            // replaced so the drop-down list matches the list of sections.
            section.m_sName = comboBoxSectionName.Text;

            comboBoxSectionName.Items[m_ActiveSectionIndex] = section.m_sName;
        }

        private void comboBoxSchematicType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_ActiveSectionIndex < 0 || m_ActiveSectionIndex >= m_listSections.Count)
            {
                return;
            }

            CompositeSection section = m_listSections[m_ActiveSectionIndex];
            // This handler does not check the lock. A selection made by UpdateState also writes
            // back here, and no selection stores "Custom".
            if (-1 != comboBoxSchematicType.SelectedIndex)
                section.m_sSchematicType = comboBoxSchematicType.Text;
            else
                section.m_sSchematicType = "Custom";
        }

        private void toolStripButtonPartFront_Click(object sender, EventArgs e)
        {
            // Each part-view button sets the orientation of the active part for the current
            // section view only, through setActivePartViewType.
            setActivePartViewType(McParametricObject.ViewType.Front);
        }

        private void toolStripButtonPartBack_Click(object sender, EventArgs e)
        {
            setActivePartViewType(McParametricObject.ViewType.Back);
        }

        private void toolStripButtonPartLeft_Click(object sender, EventArgs e)
        {
            setActivePartViewType(McParametricObject.ViewType.Left);
        }

        private void toolStripButtonPartRight_Click(object sender, EventArgs e)
        {
            setActivePartViewType(McParametricObject.ViewType.Right);
        }

        private void toolStripButtonPartTop_Click(object sender, EventArgs e)
        {
            setActivePartViewType(McParametricObject.ViewType.Top);
        }

        private void toolStripButtonPartBottom_Click(object sender, EventArgs e)
        {
            setActivePartViewType(McParametricObject.ViewType.Bottom);
        }

        private void toolStripButtonOverView_Click(object sender, EventArgs e)
        {
            // NOTE: здесь делать ничего нельзя, поскольку иначе конфликтуют состояния checked
        }

        private void toolStripButtonHidden_Click(object sender, EventArgs e)
        {
            if (m_ActiveSectionIndex < 0 ||
                m_ActiveSectionIndex >= m_listSections.Count)
            {
                return;
            }

            CompositeSection section = m_listSections[m_ActiveSectionIndex];
            if (m_ActivePartIdx < 0 || m_ActivePartIdx >= section.m_Parts.Count)
            {
                return;
            }

            SectionStdPart part = section.m_Parts[m_ActivePartIdx];
            StdPartSettings partSettings = part.m_mapViewSettings[m_ActiveViewType];

            // With CheckOnClick, the button's Checked is already toggled when Click fires, so this
            // is the new state. It is stored only for the current section view.
            ToolStripButton partViewButton = sender as ToolStripButton;
            partSettings.m_bHidden = partViewButton.Checked;

            UpdateState();
        }

        private void checkBoxUniqueUID_CheckedChanged(object sender, EventArgs e)
        {
            if (m_bLockValueChanged)
            {
                return;
            }

            if (m_ActiveSectionIndex < 0 ||
                m_ActiveSectionIndex >= m_listSections.Count)
            {
                return;
            }

            CompositeSection section = m_listSections[m_ActiveSectionIndex];
            // Cleared first, so unchecking always leaves 0.
            section.m_UniqueUID = 0;

            CheckBox checkBoxUniqueUID = sender as CheckBox;
            if (!checkBoxUniqueUID.Checked)
            {
                return;
            }

            // выставляем UID от активной части
            if (m_ActivePartIdx < 0 || m_ActivePartIdx >= section.m_Parts.Count)
            {
                return;
            }

            SectionStdPart part = section.m_Parts[m_ActivePartIdx];
            // Checking stores the active part's element ID. Without a valid part, the UID stays 0
            // even though the box remains checked until the next refresh.
            section.m_UniqueUID = part.m_StdPart.ElementID;
        }

        private bool setActivePartViewType(McParametricObject.ViewType viewType)
        {
            if (m_ActiveSectionIndex < 0 || m_ActiveSectionIndex >= m_listSections.Count)
            {
                return false;
            }

            CompositeSection section = m_listSections[m_ActiveSectionIndex];
            if (m_ActivePartIdx < 0 || m_ActivePartIdx >= section.m_Parts.Count)
            {
                return false;
            }

            SectionStdPart part = section.m_Parts[m_ActivePartIdx];
            StdPartSettings partSettings = part.m_mapViewSettings[m_ActiveViewType];

            // Stored in the settings for the current section view and applied to the object at
            // once. UpdatePainterPicture then finds the orientation already equal and does not
            // reassign it.
            partSettings.m_viewType = viewType;

            part.m_StdPart.ViewInXY = viewType;
            part.m_StdPart.DbEntity.Update();

            UpdateState();
            return true;
        }
    }
}
