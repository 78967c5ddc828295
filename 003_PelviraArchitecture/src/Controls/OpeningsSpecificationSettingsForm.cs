/*
 * Dialog that lets the user pick which opening types go into a specification, order them, choose
 * grouping by floor or by front, and order the resulting group names. Initialize takes opening
 * records and optional saved settings, fills the checked type list, and derives the group list
 * from per-type name sets. GetSettings later copies the user's choices back into a settings
 * object. Floor group order comes from _groupSortTemplateList, which is loaded from an XML data
 * file at construction, extended on the fly by GetSortedIndex, and reshuffled whenever a group
 * name is moved with the arrow buttons or by drag and drop within a list. Checking or unchecking a
 * type rebuilds the group list after the check state has changed, and subscribing to
 * OpeningsSelected adds a button that hides the dialog while objects are picked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Text;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Commands;
using Pelvira.Architecture.Properties;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.Controls;

public class OpeningsSpecificationSettingsForm : Form
{
    /// <summary>
    /// Per opening type, the case-insensitive set of floor names it occurs on; filled by Initialize
    /// and unioned over the checked types by UpdateGroupsListBox. The dictionary key itself uses
    /// the default, case-sensitive comparer.
    /// </summary>
    private readonly Dictionary<string, HashSet<string>> _floorNamesForOpeningTypes = new();
    /// <summary>
    /// Per opening type, the case-insensitive set of front names, read instead of the floor map
    /// when grouping by front.
    /// </summary>
    private readonly Dictionary<string, HashSet<string>> _frontNamesForOpeningTypes = new();
    /// <summary>
    /// Ordered floor names that act as the sort key for floor groups: a name's position here is its
    /// rank. All names that begin with a digit, or with '-' and a digit, share one "digit" entry.
    /// Any name not yet present is appended on first lookup, so the list grows while sorting.
    /// </summary>
    private readonly List<string> _groupSortTemplateList = new List<string>();
    private Pelvira.WinForms.RealModify _realModify;
    private System.Windows.Forms.ToolStripSeparator _toolButtonsSeparator;
    private System.Windows.Forms.ToolStripButton _specifyOpeningsToolButton;
    /// <summary>
    /// Set while Initialize fills the type list, so that OpeningTypesListBox_ItemCheck ignores the
    /// check events raised by adding checked items.
    /// </summary>
    private bool _initialization;
    private EventHandler<OpeningsSelectedEventArgs> _openingsSelected;
    /// <summary>
    /// Client point of the last left-button press in either list. A drag starts only once the
    /// pointer leaves a DragSize box centered here, and the dragged item is the one under this
    /// point.
    /// </summary>
    private Point _startDragPoint;
    /// <summary>
    /// Insertion slot (0 to Items.Count) where a dotted drop line is currently drawn, or -1 when
    /// none is drawn. HighlightDropTargetLine reads it to erase the old line before drawing a new
    /// one.
    /// </summary>
    private int _iDropPosition = -1;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button _cancelButton;
    private System.Windows.Forms.Button _okButton;
    private System.Windows.Forms.CheckedListBox _openingTypesListBox;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.RadioButton _groupByFloorRadioButton;
    private System.Windows.Forms.RadioButton _groupByFrontRadioButton;
    private System.Windows.Forms.ListBox _groupsListBox;
    private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
    private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
    private System.Windows.Forms.ToolStrip _groupsUpDownToolStrip;
    private System.Windows.Forms.ToolStripButton _helpToolButton;
    private System.Windows.Forms.ToolStripButton _groupNameUpToolButton;
    private System.Windows.Forms.ToolStripButton _groupNameDownToolButton;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.CheckBox _fillMassColumnCheckBox;
    private System.Windows.Forms.ToolStripButton _openingTypeDownToolButton;
    private System.Windows.Forms.ToolStripButton _openingTypeUpToolButton;
    private System.Windows.Forms.ToolStrip _typesUpDownToolStrip;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
    private System.Windows.Forms.ToolStrip _bottomToolStrip;

    /// <summary>
    /// Builds the controls through McInitializeComponent, so resources follow
    /// McContext.GetCulture(). It then sets icons and renderers and loads the floor sort template,
    /// so the template is ready before Initialize sorts any floor names.
    /// </summary>
    public OpeningsSpecificationSettingsForm()
    {
        McInitializeComponent();

        this.Icon = McContext.MainIcon;
        string path =
            McContext.GetDataPath(McContext.DataPathType.RealModifyFolder);
        _realModify =
            new Pelvira.WinForms.RealModify(
                path + @"\OpeningsSpecification", this);
        _bottomToolStrip.Renderer = new Renlelia.GUI.Controls.ToolStripSystemRendererWithoutLine();
        _typesUpDownToolStrip.Renderer = new Renlelia.GUI.Controls.ToolStripSystemRendererWithoutLine();
        _groupsUpDownToolStrip.Renderer = new Renlelia.GUI.Controls.ToolStripSystemRendererWithoutLine();
        _helpToolButton.Image = McContext.CommonImageList[0];
        // The up and down buttons of both lists share the same two images.
        _groupNameUpToolButton.Image = _openingTypeUpToolButton.Image =
            McContext.CommonImageList[258];
        _groupNameDownToolButton.Image = _openingTypeDownToolButton.Image =
            McContext.CommonImageList[259];

        LoadFloorSortOrder();
    }

    /// <summary>
    /// Read from the radio buttons rather than stored: ByFront when the front button is checked,
    /// otherwise ByFloor.
    /// </summary>
    public Commands.OpeningsSpecificationSettings.GroupingStyle GroupingStyle
    {
        get
        {
            if (_groupByFrontRadioButton.Checked)
                return OpeningsSpecificationSettings.GroupingStyle.ByFront;
            return OpeningsSpecificationSettings.GroupingStyle.ByFloor;
        }
    }

    /// <summary>
    /// Custom accessors tie a toolbar button to the presence of subscribers. The first handler
    /// creates a separator and a select button and appends both to the bottom strip, guarded by the
    /// null check on the button. When the last handler is removed, both are taken off the strip.
    /// </summary>
    public event EventHandler<OpeningsSelectedEventArgs> OpeningsSelected
    {
        add
        {
            _openingsSelected += value;
            if (_openingsSelected != null && _specifyOpeningsToolButton == null)
            {
                _toolButtonsSeparator = new ToolStripSeparator();
                _bottomToolStrip.Items.Add(_toolButtonsSeparator);

                _specifyOpeningsToolButton = new ToolStripButton()
                {
                    DisplayStyle = ToolStripItemDisplayStyle.Image,
                    ImageTransparentColor = System.Drawing.Color.Magenta,
                    Image = McContext.CommonImageList[163],
                    ToolTipText = OpeningsSpecificationResources.SpecifyOpeningsToolButton_ToolTip
                };
                // The click handler raises this event only when the user actually picks objects.
                _specifyOpeningsToolButton.Click += SelectOpeningsToolButton_Click;
                _bottomToolStrip.Items.Add(_specifyOpeningsToolButton);
            }
        }
        remove
        {
            _openingsSelected -= value;
            if (_openingsSelected == null)
            {
                if (_toolButtonsSeparator != null)
                    _bottomToolStrip.Items.Remove(_toolButtonsSeparator);
                if (_specifyOpeningsToolButton != null)
                    _bottomToolStrip.Items.Remove(_specifyOpeningsToolButton);
            }
        }
    }

    /// <summary>
    /// Rebuilds the whole dialog state from opening records; a null sequence returns at once and
    /// leaves the previous lists untouched. Types keep the order of their first appearance, and
    /// each type gets case-insensitive sets of its floor and front names. GetSettings reads the
    /// result back.
    /// </summary>
    internal void Initialize(IEnumerable<OpeningInfo> openingInfos, OpeningsSpecificationSettings settings)
    {
        if (openingInfos == null)
            return;

        // Adding items with a check state raises ItemCheck; the flag keeps that handler from
        // queueing rebuilds while the lists are half filled.
        _initialization = true;

        _floorNamesForOpeningTypes.Clear();
        _frontNamesForOpeningTypes.Clear();
        List<string> openingTypes = new List<string>();
        foreach (var item in openingInfos)
        {
            // List.Contains compares case-sensitively, so two types that differ only by case
            // become separate entries.
            if (!openingTypes.Contains(item.OpeningType))
                openingTypes.Add(item.OpeningType);

            HashSet<string> floorNames = null;
            if (!_floorNamesForOpeningTypes.TryGetValue(item.OpeningType, out floorNames))
            {
                floorNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                _floorNamesForOpeningTypes.Add(item.OpeningType, floorNames);
            }
            floorNames.Add(item.FloorName);

            HashSet<string> frontNames = null;
            if (!_frontNamesForOpeningTypes.TryGetValue(item.OpeningType, out frontNames))
            {
                frontNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                _frontNamesForOpeningTypes.Add(item.OpeningType, frontNames);
            }
            frontNames.Add(item.FrontName);
        }

        _openingTypesListBox.BeginUpdate();

        _openingTypesListBox.Items.Clear();
        // Setting a radio button here can raise CheckedChanged, which rebuilds the group list from
        // the just-cleared type list and leaves it empty. The UpdateGroupsListBox call at the end
        // refills it.
        if (settings != null)
        {
            _fillMassColumnCheckBox.Checked = settings.FillMassColumn;

            switch (settings.Grouping)
            {
                case OpeningsSpecificationSettings.GroupingStyle.ByFloor:
                    _groupByFloorRadioButton.Checked = true;
                    break;
                case OpeningsSpecificationSettings.GroupingStyle.ByFront:
                    _groupByFrontRadioButton.Checked = true;
                    break;
            }

            // With saved settings, the saved types that still occur are listed first, in the saved
            // order and checked. Types that occur but are not in the saved list follow, unchecked.
            foreach (var item in settings.OpeningTypes)
            {
                if (openingTypes.Contains(item))
                    _openingTypesListBox.Items.Add(item, true);
            }
            foreach (var item in openingTypes)
            {
                if (!_openingTypesListBox.Items.Contains(item))
                    _openingTypesListBox.Items.Add(item, false);
            }
        }
        else
        {
            // Without saved settings every found type starts checked, in order of first
            // appearance.
            foreach (var item in openingTypes)
                _openingTypesListBox.Items.Add(item, true);
        }

        _openingTypesListBox.EndUpdate();

        UpdateGroupsListBox();

        // OK stays disabled until at least one type is checked, so an empty input leaves it
        // disabled.
        _okButton.Enabled = _openingTypesListBox.CheckedItems.Count > 0;

        _initialization = false;
    }

    /// <summary>
    /// Copies the dialog state into an existing settings object; a null object is ignored.
    /// OpeningTypes receives only the checked types, in their displayed order. GroupNames receives
    /// every listed group name in displayed order, whichever grouping is active.
    /// </summary>
    public void GetSettings(OpeningsSpecificationSettings settings)
    {
        if (settings == null)
            return;

        settings.FillMassColumn = _fillMassColumnCheckBox.Checked;
        settings.Grouping = this.GroupingStyle;

        settings.OpeningTypes.Clear();
        foreach (string openingType in _openingTypesListBox.CheckedItems)
            settings.OpeningTypes.Add(openingType);

        settings.GroupNames.Clear();
        foreach (string floorName in _groupsListBox.Items)
            settings.GroupNames.Add(floorName);
    }

    /// <summary>
    /// Returns the rank of a floor name in the sort template, comparing case-insensitively. Numeric
    /// names are first mapped to the shared "digit" entry, so "-2", "3" and "10" all get the same
    /// rank. An unknown name is appended and gets the last index: with template [Basement, digit],
    /// "Attic" becomes index 2 and "-1" returns 1.
    /// </summary>
    private int GetSortedIndex(string floorName)
    {
        if (floorName != null && floorName.Length > 0 &&
            (char.IsDigit(floorName[0]) || (floorName.Length > 1 && floorName[0] == '-' && char.IsDigit(floorName[1]))))
            floorName = "digit";

        int ndx = _groupSortTemplateList.FindIndex((s) => { return System.String.Compare(floorName, s, true) == 0; });
        if (ndx == -1)
        {
            _groupSortTemplateList.Add(floorName);
            ndx = _groupSortTemplateList.Count - 1;
        }
        return ndx;
    }

    /// <summary>
    /// Comparison used by List.Sort for floor groups. Two numeric names are ordered by
    /// Pelvira.Util.CompareStrDigit. In every other pair, each name is ranked by GetSortedIndex, so
    /// a numeric name set against a text name sorts by where the "digit" entry stands in the
    /// template. Because GetSortedIndex appends unknown names, names absent from the template sort
    /// after the known ones, and the sort itself changes the template.
    /// </summary>
    private int FloorComparer(string floorName1, string floorName2)
    {
        // "+1", "+2", and etc names order.

        bool bFloorDigit1 =
            floorName1 != null && floorName1.Length > 0 &&
            (char.IsDigit(floorName1[0]) ||
            (floorName1.Length > 1 && floorName1[0] == '-' && char.IsDigit(floorName1[1])));

        bool bFloorDigit2 =
            floorName2 != null && floorName2.Length > 0 &&
            (char.IsDigit(floorName2[0]) ||
            (floorName2.Length > 1 && floorName2[0] == '-' && char.IsDigit(floorName2[1])));

        if (bFloorDigit1 && bFloorDigit2)
            return Pelvira.Util.CompareStrDigit(floorName1, floorName2);

        int ndx1 = GetSortedIndex(floorName1);
        int ndx2 = GetSortedIndex(floorName2);

        if (ndx1 > ndx2)
            return 1;
        else if (ndx1 < ndx2)
            return -1;
        return 0;
    }

    /// <summary>
    /// Keeps the sort template in step with a manual move in the group list, so the next rebuild
    /// reproduces the user's order. The index is the moved item's new position. When up is true the
    /// item is compared with the item now below it, otherwise with the item now above it. The
    /// template entry moves only when its rank contradicts the new display order.
    /// </summary>
    private void GroupNameMoved(int iGroupNameInListBox, bool up)
    {
        int iLength = _groupsListBox.Items.Count;
        if (iGroupNameInListBox < 0 || iGroupNameInListBox >= iLength)
            return;

        if (up)
        {
            int iNextNameInListBox = iGroupNameInListBox + 1;
            if (iNextNameInListBox >= iLength)
                return;

            // Example: template [A, B]; moving B above A leaves B at 0 and A at 1. B's rank 1
            // exceeds A's rank 0, so B is removed and inserted at 0, giving [B, A].
            int iThisNameNdx = GetSortedIndex((string)_groupsListBox.Items[iGroupNameInListBox]);
            int iNextNameNdx = GetSortedIndex((string)_groupsListBox.Items[iNextNameInListBox]);
            if (iThisNameNdx > iNextNameNdx)
            {
                var floorName = _groupSortTemplateList[iThisNameNdx];
                _groupSortTemplateList.RemoveAt(iThisNameNdx);
                _groupSortTemplateList.Insert(iNextNameNdx, floorName);
            }
        }
        else
        {
            int iPrevNameInListBox = iGroupNameInListBox - 1;
            if (iPrevNameInListBox < 0)
                return;

            // Example: template [A, B]; moving A below B leaves A at 1. A's rank 0 is below B's
            // rank 1, so A is removed, leaving [B], and inserted at 1, giving [B, A]. Two numeric
            // names share one rank, so a move between them changes nothing.
            int iThisNameNdx = GetSortedIndex((string)_groupsListBox.Items[iGroupNameInListBox]);
            int iPrevNameNdx = GetSortedIndex((string)_groupsListBox.Items[iPrevNameInListBox]);
            if (iThisNameNdx < iPrevNameNdx)
            {
                var floorName = _groupSortTemplateList[iThisNameNdx];
                _groupSortTemplateList.RemoveAt(iThisNameNdx);
                _groupSortTemplateList.Insert(iPrevNameNdx, floorName);
            }
        }
    }

    /// <summary>
    /// Reads the name attribute of every root/openings/sort/floors/floor element of the content
    /// manager data file into the template, in document order. It runs only while the template is
    /// empty. Any load or XPath failure is swallowed, keeping whatever was read so far, and floor
    /// sorting then relies on names appended by GetSortedIndex.
    /// </summary>
    private void LoadFloorSortOrder()
    {
        if (_groupSortTemplateList.Count != 0)
            return;

        System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
        try
        {
            xDoc.Load(McContext.GetDataPath(McContext.DataPathType.ContentManagerFiles));
            var floorNameNodes = xDoc.SelectNodes("root/openings/sort/floors/floor");
            foreach (System.Xml.XmlElement floorElement in floorNameNodes)
            {
                _groupSortTemplateList.Add(floorElement.GetAttribute("name"));
            }
        }
        catch
        { }
    }

    private void SaveFloorSortOrder()
    {
        try
        {
            string catalogsettingsFilePath = McContext.GetDataPath(McContext.DataPathType.ContentManagerFiles);

            System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
            xDoc.Load(catalogsettingsFilePath);
            System.Xml.XmlNode floorsNode = xDoc.SelectSingleNode("root/openings/sort/floors");
            if (floorsNode == null)
            {
                floorsNode = xDoc.SelectSingleNode("root/openings");
                if (floorsNode == null)
                    return;
                floorsNode = floorsNode.AppendChild(xDoc.CreateElement("sort"));
                floorsNode = floorsNode.AppendChild(xDoc.CreateElement("floors"));
            }
            else
                floorsNode.RemoveAll();

            foreach (var floorName in _groupSortTemplateList)
            {
                System.Xml.XmlElement floorElement = xDoc.CreateElement("floor");
                floorElement.SetAttribute("name", floorName);
                floorsNode.AppendChild(floorElement);
            }

            using (System.IO.TextWriter writer = new System.IO.StreamWriter(catalogsettingsFilePath))
            {
                xDoc.Save(writer);
            }
        }
        catch
        { }
    }

    /// <summary>
    /// Clears and refills the group list from the union of the group-name sets of all checked
    /// types. The union is case-insensitive, so a name shared by several types appears once. Floor
    /// names are sorted with FloorComparer. Front names are not sorted and keep the union set's
    /// enumeration order. When at least one name exists, the first is selected.
    /// </summary>
    private void UpdateGroupsListBox()
    {
        _groupsListBox.BeginUpdate();

        _groupsListBox.Items.Clear();

        OpeningsSpecificationSettings.GroupingStyle groupingStyle = this.GroupingStyle;
        HashSet<string> allSortedGroupNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (string openingType in _openingTypesListBox.CheckedItems)
        {
            Dictionary<string, HashSet<string>> groupNamesForOpeningTypesInves = null;
            switch (groupingStyle)
            {
                case OpeningsSpecificationSettings.GroupingStyle.ByFloor:
                    groupNamesForOpeningTypesInves = _floorNamesForOpeningTypes;
                    break;
                case OpeningsSpecificationSettings.GroupingStyle.ByFront:
                    groupNamesForOpeningTypesInves = _frontNamesForOpeningTypes;
                    break;
            }

            HashSet<string> sortedGroupNames = null;
            if (groupNamesForOpeningTypesInves != null &&
                groupNamesForOpeningTypesInves.TryGetValue(openingType, out sortedGroupNames))
            {
                allSortedGroupNames.UnionWith(sortedGroupNames);
            }
        }

        var orderedList = new List<string>(allSortedGroupNames);

        if (orderedList.Count > 0)
        {
            if (groupingStyle == OpeningsSpecificationSettings.GroupingStyle.ByFloor)
                orderedList.Sort(FloorComparer);

            _groupsListBox.Items.AddRange(orderedList.ToArray());
            _groupsListBox.SelectedIndex = 0;
        }

        _groupsListBox.EndUpdate();
    }

    /// <summary>
    /// Converts a client point into an insertion slot from 0 to Items.Count, or -1 for no valid
    /// drop. Over an item, a point in its top third means before that item and anything lower means
    /// after it: for an item at Top 30 with Height 15, Y 35 gives the item's index and Y 36 gives
    /// the next. Below the last item, the strip from its bottom down to the form's client height
    /// means append at Items.Count.
    /// </summary>
    private int GetDropPosition(ListBox listBox, Point mouseLocation)
    {
        int lstPos = listBox.IndexFromPoint(mouseLocation);

        if (lstPos != -1)
        {
            Rectangle rcItem = listBox.GetItemRectangle(lstPos);
            if (mouseLocation.Y > rcItem.Top + rcItem.Height / 3)
                lstPos++;
        }
        else
        {
            Rectangle rcItem = listBox.GetItemRectangle(listBox.Items.Count - 1);
            rcItem.Offset(0, rcItem.Height);
            rcItem.Height = this.ClientSize.Height - rcItem.Top;
            if (rcItem.Contains(mouseLocation))
                lstPos = listBox.Items.Count;
            else
                lstPos = -1;
        }

        return lstPos;
    }

    /// <summary>
    /// Moves the dotted drop indicator to a new slot. The old line is erased by invalidating a
    /// one-pixel strip at its position. A dotted line in the form's fore color is then drawn at the
    /// top of the new slot's item, or just under the last item for the append slot. An unchanged
    /// slot returns early so the line does not flicker, and -1 only erases. Any drawing failure
    /// resets the tracked slot to -1.
    /// </summary>
    private void HighlightDropTargetLine(ListBox listBox, int iNewDropPosition)
    {
        if (listBox == null || _iDropPosition == iNewDropPosition)
            return;

        try
        {
            if (_iDropPosition != -1)
            {
                Rectangle rcItem;
                if (_iDropPosition < listBox.Items.Count)
                    rcItem = listBox.GetItemRectangle(_iDropPosition);
                else
                {
                    rcItem = listBox.GetItemRectangle(listBox.Items.Count - 1);
                    rcItem.Offset(0, rcItem.Height);
                }
                rcItem.Height = 1;
                listBox.Invalidate(rcItem);
                // Update repaints the invalidated strip at once, so the old line disappears before
                // the new one is drawn.
                listBox.Update();
                _iDropPosition = -1;
            }

            if (iNewDropPosition >= 0)
            {
                Rectangle rcItem;
                if (iNewDropPosition < listBox.Items.Count)
                    rcItem = listBox.GetItemRectangle(iNewDropPosition);
                else
                {
                    rcItem = listBox.GetItemRectangle(listBox.Items.Count - 1);
                    rcItem.Offset(0, rcItem.Height);
                }
                Point pt1 = new Point(rcItem.X, rcItem.Y);
                Point pt2 = new Point(rcItem.Right, rcItem.Y);
                // CreateGraphics draws outside the paint cycle, so the line is not part of the
                // list's own painting and any repaint of that area removes it.
                System.Drawing.Graphics graphics = listBox.CreateGraphics();
                if (graphics != null)
                {
                    System.Drawing.Pen pen = new System.Drawing.Pen(this.ForeColor);
                    pen.DashStyle = DashStyle.Dot;
                    graphics.DrawLine(pen, pt1, pt2);
                    graphics.Dispose();
                    pen.Dispose();
                }
                _iDropPosition = iNewDropPosition;
            }
        }
        catch
        {
            _iDropPosition = -1;
        }
    }

    /// <summary>
    /// Records the press position for ListBox_MouseMove; other buttons keep the previous point.
    /// </summary>
    private void ListBox_MouseDown(object sender, MouseEventArgs e)
    {
        if (MouseButtons.Left != e.Button)
            return;

        _startDragPoint = e.Location;
    }

    /// <summary>
    /// While the button is held, the list has mouse capture. Once the pointer leaves the DragSize
    /// box centered on the press point, a drag starts carrying the pressed item's index and the
    /// list's name. A press that was not on an item gives index -1 and no drag. DoDragDrop blocks
    /// until the drop ends.
    /// </summary>
    private void ListBox_MouseMove(object sender, MouseEventArgs e)
    {
        ListBox listBox = (ListBox)sender;
        if (listBox.Capture)
        {
            Rectangle rc = new Rectangle(_startDragPoint, SystemInformation.DragSize);
            rc.Offset(-rc.Width / 2, -rc.Height / 2);
            if (!rc.Contains(e.Location))
            {
                ListBoxItemDragDropData data = new ListBoxItemDragDropData();
                data.DragedItemIndex = listBox.IndexFromPoint(_startDragPoint);
                if (data.DragedItemIndex == -1)
                    return;
                data.SourceListBoxName = listBox.Name;
                listBox.DoDragDrop(data, DragDropEffects.Move);
            }
        }
    }

    /// <summary>
    /// Accepts only this form's payload and only from the same list, compared by control Name, so
    /// items cannot be dragged between the two lists. The drop line follows the pointer, and Move
    /// is allowed only where GetDropPosition finds a slot.
    /// </summary>
    private void ListBox_DragOver(object sender, DragEventArgs e)
    {
        e.Effect = DragDropEffects.None;

        IDataObject data = e.Data;
        if (data.GetDataPresent(typeof(ListBoxItemDragDropData)))
        {
            ListBox listBox = (ListBox)sender;
            ListBoxItemDragDropData dragData = (ListBoxItemDragDropData)data.GetData(typeof(ListBoxItemDragDropData));
            if (listBox.Name == dragData.SourceListBoxName)
            {
                // DragEventArgs carries screen coordinates, hence the PointToClient conversion.
                int iNewDropPosition = GetDropPosition(listBox, listBox.PointToClient(new Point(e.X, e.Y)));
                HighlightDropTargetLine(listBox, iNewDropPosition);

                if (iNewDropPosition >= 0)
                    e.Effect = DragDropEffects.Move | DragDropEffects.Scroll;
            }
        }
    }

    /// <summary>
    /// Drag payload: the index of the dragged item at drag start, and the Name of the list it came
    /// from.
    /// </summary>
    private struct ListBoxItemDragDropData
    {
        public int DragedItemIndex;
        public string SourceListBoxName;
    }

    /// <summary>
    /// Moves the dragged item to the drop slot within the same list. A slot equal to the item's
    /// index, or the one right after it, leaves the order unchanged and returns early.
    /// </summary>
    private void ListBox_DragDrop(object sender, DragEventArgs e)
    {
        IDataObject data = e.Data;

        if (!data.GetDataPresent(typeof(ListBoxItemDragDropData)))
            return;

        ListBox listBox = (ListBox)sender;
        ListBoxItemDragDropData dragData = (ListBoxItemDragDropData)data.GetData(typeof(ListBoxItemDragDropData));
        if (listBox.Name != dragData.SourceListBoxName)
            return;

        int iDropPositin = GetDropPosition(listBox, listBox.PointToClient(new Point(e.X, e.Y)));
        if (iDropPositin < 0)
            return;
        if (iDropPositin == dragData.DragedItemIndex || (iDropPositin - 1) == dragData.DragedItemIndex)
            return;

        // Removing the item shifts later items up by one, so a slot after it is reduced by one.
        // Example: with A, B, C, D, dragging A to slot 3 (before D) gives target 2; removing A
        // leaves B, C, D, and inserting at 2 gives B, C, A, D.
        if (iDropPositin > dragData.DragedItemIndex)
            iDropPositin -= 1;

        object item = listBox.Items[dragData.DragedItemIndex];
        // RemoveAt and Insert lose the check state, so it is read first and restored after the
        // insert. Restoring a checked item raises ItemCheck and so queues a group rebuild.
        bool bModelItemChecked =
            (object)listBox == (object)_openingTypesListBox ?
                _openingTypesListBox.GetItemChecked(dragData.DragedItemIndex) : false;
        listBox.BeginUpdate();
        listBox.Items.RemoveAt(dragData.DragedItemIndex);
        listBox.Items.Insert(iDropPositin, item);
        if ((object)listBox == (object)_openingTypesListBox)
            _openingTypesListBox.SetItemChecked(iDropPositin, bModelItemChecked);

        listBox.EndUpdate();

        // A drop above the old position counts as a move up, so the template is compared with the
        // item now below.
        if ((object)listBox == (object)_groupsListBox)
            GroupNameMoved(iDropPositin, iDropPositin < dragData.DragedItemIndex);
    }

    /// <summary>
    /// Erases the drop line when the pointer leaves the list without dropping.
    /// </summary>
    private void ListBox_DragLeave(object sender, EventArgs e)
    {
        ListBox listBox = (ListBox)sender;
        HighlightDropTargetLine(listBox, -1);
    }

    /// <summary>
    /// Both radio buttons share this handler. One switch of grouping raises it twice, once as one
    /// button clears and once as the other sets, so the list is rebuilt twice.
    /// </summary>
    private void GroupByRadioButton_CheckedChanged(object sender, EventArgs e)
    {
        UpdateGroupsListBox();
    }

    /// <summary>
    /// Moves the selected group one place down and keeps it selected; nothing happens without a
    /// selection or on the last item. GroupNameMoved then gets the new index with up false.
    /// </summary>
    private void GroupNameDownToolButton_Click(object sender, EventArgs e)
    {
        int iNdx = _groupsListBox.SelectedIndex;
        if (iNdx < 0 || iNdx >= _groupsListBox.Items.Count - 1)
            return;

        object item = _groupsListBox.SelectedItem;
        _groupsListBox.BeginUpdate();
        _groupsListBox.Items.RemoveAt(iNdx);
        _groupsListBox.Items.Insert(++iNdx, item);
        _groupsListBox.SelectedIndex = iNdx;
        _groupsListBox.EndUpdate();

        GroupNameMoved(iNdx, false);
    }

    /// <summary>
    /// Moves the selected group one place up and keeps it selected; index 0 or no selection (-1)
    /// returns.
    /// </summary>
    private void GroupNameUpToolButton_Click(object sender, EventArgs e)
    {
        int iNdx = _groupsListBox.SelectedIndex;
        if (iNdx < 1)
            return;

        object item = _groupsListBox.SelectedItem;
        _groupsListBox.BeginUpdate();
        _groupsListBox.Items.RemoveAt(iNdx);
        _groupsListBox.Items.Insert(--iNdx, item);
        _groupsListBox.SelectedIndex = iNdx;
        _groupsListBox.EndUpdate();

        GroupNameMoved(iNdx, true);
    }

    /// <summary>
    /// Opens the help topic for this dialog, passing the form's handle.
    /// </summary>
    private void HelpToolButton_Click(object sender, EventArgs e)
    {
        McContext.CallHelp("MCS_HELP_EXPL_OPENINGS", this.Handle);
    }
    /// <summary>
    /// The check state is saved before RemoveAt and reapplied after Insert, since a reinserted item
    /// starts unchecked.
    /// </summary>
    private void OpeningTypeDownToolButton_Click(object sender, EventArgs e)
    {
        //Увеличим индекс в _openingTypesListBox.Items - on
        int iNdx = _openingTypesListBox.SelectedIndex;
        if (iNdx < 0 || iNdx >= _openingTypesListBox.Items.Count - 1)
            return;

        bool bOn = _openingTypesListBox.GetItemChecked(iNdx);
        object item = _openingTypesListBox.SelectedItem;
        _openingTypesListBox.BeginUpdate();
        _openingTypesListBox.Items.RemoveAt(iNdx);
        _openingTypesListBox.Items.Insert(++iNdx, item);
        _openingTypesListBox.SetItemChecked(iNdx, bOn);
        _openingTypesListBox.SelectedIndex = iNdx;
        _openingTypesListBox.EndUpdate();
    }

    /// <summary>
    /// Mirror of the down button toward the top; index 0 or no selection does nothing.
    /// </summary>
    private void OpeningTypeUpToolButton_Click(object sender, EventArgs e)
    {
        //Уменьшим индекс в _openingTypesListBox.Items - on
        int iNdx = _openingTypesListBox.SelectedIndex;
        if (iNdx < 1)
            return;

        bool bOn = _openingTypesListBox.GetItemChecked(iNdx);
        object item = _openingTypesListBox.SelectedItem;
        _openingTypesListBox.BeginUpdate();
        _openingTypesListBox.Items.RemoveAt(iNdx);
        _openingTypesListBox.Items.Insert(--iNdx, item);
        _openingTypesListBox.SetItemChecked(iNdx, bOn);
        _openingTypesListBox.SelectedIndex = iNdx;
        _openingTypesListBox.EndUpdate();
    }

    /// <summary>
    /// ItemCheck fires before the new check state is stored, so CheckedItems still shows the old
    /// state here. BeginInvoke defers the group rebuild and the OK button update until the change
    /// has been applied. During Initialize the flag skips both, because Initialize does them itself
    /// at the end.
    /// </summary>
    private void OpeningTypesListBox_ItemCheck(object sender, ItemCheckEventArgs e)
    {
        if (_initialization)
            return;

        BeginInvoke(new Action(this.UpdateGroupsListBox));
        BeginInvoke(new Action(() =>
        {
            _okButton.Enabled = _openingTypesListBox.CheckedItems.Count > 0;
        }));
    }

    /// <summary>
    /// Hides the dialog while the user selects objects of the type given by McPTWindow.TypeID, then
    /// shows it again. The event is raised only when handlers exist and at least one object was
    /// picked; a null or empty result just restores the dialog.
    /// </summary>
    private void SelectOpeningsToolButton_Click(object sender, EventArgs e)
    {
        Pelvira.WinForms.Helpers.HideForm(this);
        McObjectId[] ids =
            McObjectManager.SelectObjects(
                OpeningsSpecificationResources.SelectOpening_Prompt, false, McPTWindow.TypeID);
        Pelvira.WinForms.Helpers.ShowForm(this);

        if (_openingsSelected != null && ids != null && ids.Length > 0)
            _openingsSelected.Invoke(this, new OpeningsSelectedEventArgs(ids));
    }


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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpeningsSpecificationSettingsForm));
        System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        _groupsListBox = new System.Windows.Forms.ListBox();
        _groupsUpDownToolStrip = new System.Windows.Forms.ToolStrip();
        _groupNameDownToolButton = new System.Windows.Forms.ToolStripButton();
        _groupNameUpToolButton = new System.Windows.Forms.ToolStripButton();
        _typesUpDownToolStrip = new System.Windows.Forms.ToolStrip();
        _openingTypeDownToolButton = new System.Windows.Forms.ToolStripButton();
        _openingTypeUpToolButton = new System.Windows.Forms.ToolStripButton();
        groupBox2 = new System.Windows.Forms.GroupBox();
        _fillMassColumnCheckBox = new System.Windows.Forms.CheckBox();
        label1 = new System.Windows.Forms.Label();
        groupBox1 = new System.Windows.Forms.GroupBox();
        tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
        _groupByFloorRadioButton = new System.Windows.Forms.RadioButton();
        _groupByFrontRadioButton = new System.Windows.Forms.RadioButton();
        label2 = new System.Windows.Forms.Label();
        _openingTypesListBox = new System.Windows.Forms.CheckedListBox();
        tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
        _bottomToolStrip = new System.Windows.Forms.ToolStrip();
        _helpToolButton = new System.Windows.Forms.ToolStripButton();
        _cancelButton = new System.Windows.Forms.Button();
        _okButton = new System.Windows.Forms.Button();
        dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
        dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
        tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
        tableLayoutPanel1.SuspendLayout();
        _groupsUpDownToolStrip.SuspendLayout();
        _typesUpDownToolStrip.SuspendLayout();
        groupBox2.SuspendLayout();
        groupBox1.SuspendLayout();
        tableLayoutPanel2.SuspendLayout();
        tableLayoutPanel3.SuspendLayout();
        _bottomToolStrip.SuspendLayout();
        this.SuspendLayout();
        // 
        // tableLayoutPanel1
        // 
        resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
        tableLayoutPanel1.Controls.Add(_groupsListBox, 2, 2);
        tableLayoutPanel1.Controls.Add(_groupsUpDownToolStrip, 3, 1);
        tableLayoutPanel1.Controls.Add(_typesUpDownToolStrip, 1, 1);
        tableLayoutPanel1.Controls.Add(groupBox2, 0, 0);
        tableLayoutPanel1.Controls.Add(label1, 0, 1);
        tableLayoutPanel1.Controls.Add(groupBox1, 2, 0);
        tableLayoutPanel1.Controls.Add(label2, 2, 1);
        tableLayoutPanel1.Controls.Add(_openingTypesListBox, 0, 2);
        tableLayoutPanel1.Controls.Add(tableLayoutPanel3, 0, 3);
        tableLayoutPanel1.Name = "tableLayoutPanel1";
        // 
        // _groupsListBox
        // 
        _groupsListBox.AllowDrop = true;
        tableLayoutPanel1.SetColumnSpan(_groupsListBox, 2);
        resources.ApplyResources(_groupsListBox, "_groupsListBox");
        _groupsListBox.FormattingEnabled = true;
        _groupsListBox.Name = "_groupsListBox";
        _groupsListBox.DragDrop += ListBox_DragDrop;
        _groupsListBox.DragOver += ListBox_DragOver;
        _groupsListBox.DragLeave += ListBox_DragLeave;
        _groupsListBox.MouseDown += ListBox_MouseDown;
        _groupsListBox.MouseMove += ListBox_MouseMove;
        // 
        // _groupsUpDownToolStrip
        // 
        resources.ApplyResources(_groupsUpDownToolStrip, "_groupsUpDownToolStrip");
        _groupsUpDownToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
        _groupsUpDownToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            _groupNameDownToolButton,
            _groupNameUpToolButton});
        _groupsUpDownToolStrip.Name = "_groupsUpDownToolStrip";
        _groupsUpDownToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
        // 
        // _groupNameDownToolButton
        // 
        _groupNameDownToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        resources.ApplyResources(_groupNameDownToolButton, "_groupNameDownToolButton");
        _groupNameDownToolButton.Name = "_groupNameDownToolButton";
        _groupNameDownToolButton.Click += GroupNameDownToolButton_Click;
        // 
        // _groupNameUpToolButton
        // 
        _groupNameUpToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        resources.ApplyResources(_groupNameUpToolButton, "_groupNameUpToolButton");
        _groupNameUpToolButton.Name = "_groupNameUpToolButton";
        _groupNameUpToolButton.Click += GroupNameUpToolButton_Click;
        // 
        // _typesUpDownToolStrip
        // 
        resources.ApplyResources(_typesUpDownToolStrip, "_typesUpDownToolStrip");
        _typesUpDownToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
        _typesUpDownToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            _openingTypeDownToolButton,
            _openingTypeUpToolButton});
        _typesUpDownToolStrip.Name = "_typesUpDownToolStrip";
        _typesUpDownToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
        // 
        // _openingTypeDownToolButton
        // 
        _openingTypeDownToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        resources.ApplyResources(_openingTypeDownToolButton, "_openingTypeDownToolButton");
        _openingTypeDownToolButton.Name = "_openingTypeDownToolButton";
        _openingTypeDownToolButton.Click += OpeningTypeDownToolButton_Click;
        // 
        // _openingTypeUpToolButton
        // 
        _openingTypeUpToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        resources.ApplyResources(_openingTypeUpToolButton, "_openingTypeUpToolButton");
        _openingTypeUpToolButton.Name = "_openingTypeUpToolButton";
        _openingTypeUpToolButton.Click += OpeningTypeUpToolButton_Click;
        // 
        // groupBox2
        // 
        resources.ApplyResources(groupBox2, "groupBox2");
        tableLayoutPanel1.SetColumnSpan(groupBox2, 2);
        groupBox2.Controls.Add(_fillMassColumnCheckBox);
        groupBox2.Name = "groupBox2";
        groupBox2.TabStop = false;
        // 
        // _fillMassColumnCheckBox
        // 
        resources.ApplyResources(_fillMassColumnCheckBox, "_fillMassColumnCheckBox");
        _fillMassColumnCheckBox.Name = "_fillMassColumnCheckBox";
        _fillMassColumnCheckBox.UseVisualStyleBackColor = true;
        // 
        // label1
        // 
        resources.ApplyResources(label1, "label1");
        label1.Name = "label1";
        // 
        // groupBox1
        // 
        resources.ApplyResources(groupBox1, "groupBox1");
        tableLayoutPanel1.SetColumnSpan(groupBox1, 2);
        groupBox1.Controls.Add(tableLayoutPanel2);
        groupBox1.Name = "groupBox1";
        groupBox1.TabStop = false;
        // 
        // tableLayoutPanel2
        // 
        resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
        tableLayoutPanel2.Controls.Add(_groupByFloorRadioButton, 0, 0);
        tableLayoutPanel2.Controls.Add(_groupByFrontRadioButton, 1, 0);
        tableLayoutPanel2.Name = "tableLayoutPanel2";
        // 
        // _groupByFloorRadioButton
        // 
        resources.ApplyResources(_groupByFloorRadioButton, "_groupByFloorRadioButton");
        _groupByFloorRadioButton.Checked = true;
        _groupByFloorRadioButton.Name = "_groupByFloorRadioButton";
        _groupByFloorRadioButton.TabStop = true;
        _groupByFloorRadioButton.UseVisualStyleBackColor = true;
        _groupByFloorRadioButton.CheckedChanged += GroupByRadioButton_CheckedChanged;
        // 
        // _groupByFrontRadioButton
        // 
        resources.ApplyResources(_groupByFrontRadioButton, "_groupByFrontRadioButton");
        _groupByFrontRadioButton.Name = "_groupByFrontRadioButton";
        _groupByFrontRadioButton.UseVisualStyleBackColor = true;
        _groupByFrontRadioButton.CheckedChanged += GroupByRadioButton_CheckedChanged;
        // 
        // label2
        // 
        resources.ApplyResources(label2, "label2");
        label2.Name = "label2";
        // 
        // _openingTypesListBox
        // 
        _openingTypesListBox.AllowDrop = true;
        _openingTypesListBox.CheckOnClick = true;
        tableLayoutPanel1.SetColumnSpan(_openingTypesListBox, 2);
        resources.ApplyResources(_openingTypesListBox, "_openingTypesListBox");
        _openingTypesListBox.FormattingEnabled = true;
        _openingTypesListBox.Name = "_openingTypesListBox";
        _openingTypesListBox.ItemCheck += OpeningTypesListBox_ItemCheck;
        _openingTypesListBox.DragDrop += ListBox_DragDrop;
        _openingTypesListBox.DragOver += ListBox_DragOver;
        _openingTypesListBox.DragLeave += ListBox_DragLeave;
        _openingTypesListBox.MouseDown += ListBox_MouseDown;
        _openingTypesListBox.MouseMove += ListBox_MouseMove;
        // 
        // tableLayoutPanel3
        // 
        resources.ApplyResources(tableLayoutPanel3, "tableLayoutPanel3");
        tableLayoutPanel1.SetColumnSpan(tableLayoutPanel3, 5);
        tableLayoutPanel3.Controls.Add(_bottomToolStrip, 0, 0);
        tableLayoutPanel3.Controls.Add(_cancelButton, 2, 0);
        tableLayoutPanel3.Controls.Add(_okButton, 1, 0);
        tableLayoutPanel3.Name = "tableLayoutPanel3";
        // 
        // _bottomToolStrip
        // 
        resources.ApplyResources(_bottomToolStrip, "_bottomToolStrip");
        _bottomToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
        _bottomToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            _helpToolButton});
        _bottomToolStrip.Name = "_bottomToolStrip";
        _bottomToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
        // 
        // _helpToolButton
        // 
        _helpToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        resources.ApplyResources(_helpToolButton, "_helpToolButton");
        _helpToolButton.Name = "_helpToolButton";
        _helpToolButton.Click += HelpToolButton_Click;
        // 
        // _cancelButton
        // 
        resources.ApplyResources(_cancelButton, "_cancelButton");
        _cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        _cancelButton.Name = "_cancelButton";
        _cancelButton.UseVisualStyleBackColor = true;
        // 
        // _okButton
        // 
        resources.ApplyResources(_okButton, "_okButton");
        _okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        _okButton.Name = "_okButton";
        _okButton.UseVisualStyleBackColor = true;
        // 
        // dataGridViewTextBoxColumn1
        // 
        dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
        dataGridViewTextBoxColumn1.FillWeight = 200F;
        resources.ApplyResources(dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
        dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
        dataGridViewTextBoxColumn1.ReadOnly = true;
        // 
        // dataGridViewTextBoxColumn2
        // 
        dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
        dataGridViewTextBoxColumn2.FillWeight = 30F;
        resources.ApplyResources(dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
        dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
        // 
        // OpeningsSpecificationSettingsForm
        // 
        this.AcceptButton = _okButton;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
        this.CancelButton = _cancelButton;
        this.Controls.Add(tableLayoutPanel1);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "OpeningsSpecificationSettingsForm";
        this.ShowInTaskbar = false;
        tableLayoutPanel1.ResumeLayout(false);
        tableLayoutPanel1.PerformLayout();
        _groupsUpDownToolStrip.ResumeLayout(false);
        _groupsUpDownToolStrip.PerformLayout();
        _typesUpDownToolStrip.ResumeLayout(false);
        _typesUpDownToolStrip.PerformLayout();
        groupBox2.ResumeLayout(false);
        groupBox2.PerformLayout();
        groupBox1.ResumeLayout(false);
        groupBox1.PerformLayout();
        tableLayoutPanel2.ResumeLayout(false);
        tableLayoutPanel2.PerformLayout();
        tableLayoutPanel3.ResumeLayout(false);
        tableLayoutPanel3.PerformLayout();
        _bottomToolStrip.ResumeLayout(false);
        _bottomToolStrip.PerformLayout();
        this.ResumeLayout(false);
    }
    /// <summary>
    /// Builds and lays out every control and wires the list, button and radio events. Resources are
    /// applied through McCompResMan, so texts and sizes come from the culture given by
    /// McContext.GetCulture().
    /// </summary>
    private void McInitializeComponent()
    {
        System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

        McCompResMan resources = new McCompResMan(typeof(OpeningsSpecificationSettingsForm));
        _groupsListBox = new System.Windows.Forms.ListBox();
        _groupsUpDownToolStrip = new System.Windows.Forms.ToolStrip();
        _groupNameDownToolButton = new System.Windows.Forms.ToolStripButton();
        _groupNameUpToolButton = new System.Windows.Forms.ToolStripButton();
        _typesUpDownToolStrip = new System.Windows.Forms.ToolStrip();
        _openingTypeDownToolButton = new System.Windows.Forms.ToolStripButton();
        _openingTypeUpToolButton = new System.Windows.Forms.ToolStripButton();
        groupBox2 = new System.Windows.Forms.GroupBox();
        _fillMassColumnCheckBox = new System.Windows.Forms.CheckBox();
        label1 = new System.Windows.Forms.Label();
        groupBox1 = new System.Windows.Forms.GroupBox();
        tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
        _groupByFloorRadioButton = new System.Windows.Forms.RadioButton();
        _groupByFrontRadioButton = new System.Windows.Forms.RadioButton();
        label2 = new System.Windows.Forms.Label();
        _openingTypesListBox = new System.Windows.Forms.CheckedListBox();
        tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
        _bottomToolStrip = new System.Windows.Forms.ToolStrip();
        _helpToolButton = new System.Windows.Forms.ToolStripButton();
        _cancelButton = new System.Windows.Forms.Button();
        _okButton = new System.Windows.Forms.Button();
        dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
        dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
        tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
        tableLayoutPanel1.SuspendLayout();
        _groupsUpDownToolStrip.SuspendLayout();
        _typesUpDownToolStrip.SuspendLayout();
        groupBox2.SuspendLayout();
        groupBox1.SuspendLayout();
        tableLayoutPanel2.SuspendLayout();
        tableLayoutPanel3.SuspendLayout();
        _bottomToolStrip.SuspendLayout();
        this.SuspendLayout();
        // 
        // tableLayoutPanel1
        // 
        resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
        tableLayoutPanel1.Controls.Add(_groupsListBox, 2, 2);
        tableLayoutPanel1.Controls.Add(_groupsUpDownToolStrip, 3, 1);
        tableLayoutPanel1.Controls.Add(_typesUpDownToolStrip, 1, 1);
        tableLayoutPanel1.Controls.Add(groupBox2, 0, 0);
        tableLayoutPanel1.Controls.Add(label1, 0, 1);
        tableLayoutPanel1.Controls.Add(groupBox1, 2, 0);
        tableLayoutPanel1.Controls.Add(label2, 2, 1);
        tableLayoutPanel1.Controls.Add(_openingTypesListBox, 0, 2);
        tableLayoutPanel1.Controls.Add(tableLayoutPanel3, 0, 3);
        tableLayoutPanel1.Name = "tableLayoutPanel1";
        // 
        // _groupsListBox
        // 
        _groupsListBox.AllowDrop = true;
        tableLayoutPanel1.SetColumnSpan(_groupsListBox, 2);
        resources.ApplyResources(_groupsListBox, "_groupsListBox");
        _groupsListBox.FormattingEnabled = true;
        _groupsListBox.Name = "_groupsListBox";
        _groupsListBox.DragDrop += ListBox_DragDrop;
        _groupsListBox.DragOver += ListBox_DragOver;
        _groupsListBox.DragLeave += ListBox_DragLeave;
        _groupsListBox.MouseDown += ListBox_MouseDown;
        _groupsListBox.MouseMove += ListBox_MouseMove;
        // 
        // _groupsUpDownToolStrip
        // 
        resources.ApplyResources(_groupsUpDownToolStrip, "_groupsUpDownToolStrip");
        _groupsUpDownToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
        _groupsUpDownToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            _groupNameDownToolButton,
            _groupNameUpToolButton});
        _groupsUpDownToolStrip.Name = "_groupsUpDownToolStrip";
        _groupsUpDownToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
        // 
        // _groupNameDownToolButton
        // 
        _groupNameDownToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        resources.ApplyResources(_groupNameDownToolButton, "_groupNameDownToolButton");
        _groupNameDownToolButton.Name = "_groupNameDownToolButton";
        _groupNameDownToolButton.Click += GroupNameDownToolButton_Click;
        // 
        // _groupNameUpToolButton
        // 
        _groupNameUpToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        resources.ApplyResources(_groupNameUpToolButton, "_groupNameUpToolButton");
        _groupNameUpToolButton.Name = "_groupNameUpToolButton";
        _groupNameUpToolButton.Click += GroupNameUpToolButton_Click;
        // 
        // _typesUpDownToolStrip
        // 
        resources.ApplyResources(_typesUpDownToolStrip, "_typesUpDownToolStrip");
        _typesUpDownToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
        _typesUpDownToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            _openingTypeDownToolButton,
            _openingTypeUpToolButton});
        _typesUpDownToolStrip.Name = "_typesUpDownToolStrip";
        _typesUpDownToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
        // 
        // _openingTypeDownToolButton
        // 
        _openingTypeDownToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        resources.ApplyResources(_openingTypeDownToolButton, "_openingTypeDownToolButton");
        _openingTypeDownToolButton.Name = "_openingTypeDownToolButton";
        _openingTypeDownToolButton.Click += OpeningTypeDownToolButton_Click;
        // 
        // _openingTypeUpToolButton
        // 
        _openingTypeUpToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        resources.ApplyResources(_openingTypeUpToolButton, "_openingTypeUpToolButton");
        _openingTypeUpToolButton.Name = "_openingTypeUpToolButton";
        _openingTypeUpToolButton.Click += OpeningTypeUpToolButton_Click;
        // 
        // groupBox2
        // 
        resources.ApplyResources(groupBox2, "groupBox2");
        tableLayoutPanel1.SetColumnSpan(groupBox2, 2);
        groupBox2.Controls.Add(_fillMassColumnCheckBox);
        groupBox2.Name = "groupBox2";
        groupBox2.TabStop = false;
        // 
        // _fillMassColumnCheckBox
        // 
        resources.ApplyResources(_fillMassColumnCheckBox, "_fillMassColumnCheckBox");
        _fillMassColumnCheckBox.Name = "_fillMassColumnCheckBox";
        _fillMassColumnCheckBox.UseVisualStyleBackColor = true;
        // 
        // label1
        // 
        resources.ApplyResources(label1, "label1");
        label1.Name = "label1";
        // 
        // groupBox1
        // 
        resources.ApplyResources(groupBox1, "groupBox1");
        tableLayoutPanel1.SetColumnSpan(groupBox1, 2);
        groupBox1.Controls.Add(tableLayoutPanel2);
        groupBox1.Name = "groupBox1";
        groupBox1.TabStop = false;
        // 
        // tableLayoutPanel2
        // 
        resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
        tableLayoutPanel2.Controls.Add(_groupByFloorRadioButton, 0, 0);
        tableLayoutPanel2.Controls.Add(_groupByFrontRadioButton, 1, 0);
        tableLayoutPanel2.Name = "tableLayoutPanel2";
        // 
        // _groupByFloorRadioButton
        // 
        resources.ApplyResources(_groupByFloorRadioButton, "_groupByFloorRadioButton");
        _groupByFloorRadioButton.Checked = true;
        _groupByFloorRadioButton.Name = "_groupByFloorRadioButton";
        _groupByFloorRadioButton.TabStop = true;
        _groupByFloorRadioButton.UseVisualStyleBackColor = true;
        _groupByFloorRadioButton.CheckedChanged += GroupByRadioButton_CheckedChanged;
        // 
        // _groupByFrontRadioButton
        // 
        resources.ApplyResources(_groupByFrontRadioButton, "_groupByFrontRadioButton");
        _groupByFrontRadioButton.Name = "_groupByFrontRadioButton";
        _groupByFrontRadioButton.UseVisualStyleBackColor = true;
        _groupByFrontRadioButton.CheckedChanged += GroupByRadioButton_CheckedChanged;
        // 
        // label2
        // 
        resources.ApplyResources(label2, "label2");
        label2.Name = "label2";
        // 
        // _openingTypesListBox
        // 
        _openingTypesListBox.AllowDrop = true;
        _openingTypesListBox.CheckOnClick = true;
        tableLayoutPanel1.SetColumnSpan(_openingTypesListBox, 2);
        resources.ApplyResources(_openingTypesListBox, "_openingTypesListBox");
        _openingTypesListBox.FormattingEnabled = true;
        _openingTypesListBox.Name = "_openingTypesListBox";
        _openingTypesListBox.ItemCheck += OpeningTypesListBox_ItemCheck;
        _openingTypesListBox.DragDrop += ListBox_DragDrop;
        _openingTypesListBox.DragOver += ListBox_DragOver;
        _openingTypesListBox.DragLeave += ListBox_DragLeave;
        _openingTypesListBox.MouseDown += ListBox_MouseDown;
        _openingTypesListBox.MouseMove += ListBox_MouseMove;
        // 
        // tableLayoutPanel3
        // 
        resources.ApplyResources(tableLayoutPanel3, "tableLayoutPanel3");
        tableLayoutPanel1.SetColumnSpan(tableLayoutPanel3, 5);
        tableLayoutPanel3.Controls.Add(_bottomToolStrip, 0, 0);
        tableLayoutPanel3.Controls.Add(_cancelButton, 2, 0);
        tableLayoutPanel3.Controls.Add(_okButton, 1, 0);
        tableLayoutPanel3.Name = "tableLayoutPanel3";
        // 
        // _bottomToolStrip
        // 
        resources.ApplyResources(_bottomToolStrip, "_bottomToolStrip");
        _bottomToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
        _bottomToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            _helpToolButton});
        _bottomToolStrip.Name = "_bottomToolStrip";
        _bottomToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
        // 
        // _helpToolButton
        // 
        _helpToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        resources.ApplyResources(_helpToolButton, "_helpToolButton");
        _helpToolButton.Name = "_helpToolButton";
        _helpToolButton.Click += HelpToolButton_Click;
        // 
        // _cancelButton
        // 
        resources.ApplyResources(_cancelButton, "_cancelButton");
        _cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        _cancelButton.Name = "_cancelButton";
        _cancelButton.UseVisualStyleBackColor = true;
        // 
        // _okButton
        // 
        resources.ApplyResources(_okButton, "_okButton");
        _okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        _okButton.Name = "_okButton";
        _okButton.UseVisualStyleBackColor = true;
        // 
        // dataGridViewTextBoxColumn1
        // 
        dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
        dataGridViewTextBoxColumn1.FillWeight = 200F;
        resources.ApplyResources(dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
        dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
        dataGridViewTextBoxColumn1.ReadOnly = true;
        // 
        // dataGridViewTextBoxColumn2
        // 
        dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
        dataGridViewTextBoxColumn2.FillWeight = 30F;
        resources.ApplyResources(dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
        dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
        // 
        // OpeningsSpecificationSettingsForm
        // 
        this.AcceptButton = _okButton;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
        this.CancelButton = _cancelButton;
        this.Controls.Add(tableLayoutPanel1);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "OpeningsSpecificationSettingsForm";
        this.ShowInTaskbar = false;
        tableLayoutPanel1.ResumeLayout(false);
        tableLayoutPanel1.PerformLayout();
        _groupsUpDownToolStrip.ResumeLayout(false);
        _groupsUpDownToolStrip.PerformLayout();
        _typesUpDownToolStrip.ResumeLayout(false);
        _typesUpDownToolStrip.PerformLayout();
        groupBox2.ResumeLayout(false);
        groupBox2.PerformLayout();
        groupBox1.ResumeLayout(false);
        groupBox1.PerformLayout();
        tableLayoutPanel2.ResumeLayout(false);
        tableLayoutPanel2.PerformLayout();
        tableLayoutPanel3.ResumeLayout(false);
        tableLayoutPanel3.PerformLayout();
        _bottomToolStrip.ResumeLayout(false);
        _bottomToolStrip.PerformLayout();
        this.ResumeLayout(false);
    }

    /// <summary>
    /// Resource manager that looks resources up in the culture from McContext.GetCulture() instead
    /// of the thread's UI culture. If that lookup throws, it retries with the base lookup.
    /// </summary>
    class McCompResMan : System.ComponentModel.ComponentResourceManager
    {
        /// <summary>
        /// Read on each lookup, so a change of the McContext culture applies to later lookups.
        /// </summary>
        private global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return McContext.GetCulture();
            }
        }
        public McCompResMan(global::System.Type t) : base(t) { }
        /// <summary>
        /// If the culture lookup throws, the one-argument base overload retries with the thread's
        /// current UI culture.
        /// </summary>
        public override object GetObject(string name)
        {
            try
            {
                return base.GetObject(name, Culture);
            }
            catch { }
            return base.GetObject(name);
        }
		/// <summary>
		/// GetStream is not virtual, so this version is used only when it is called through a
		/// McCompResMan reference.
		/// </summary>
		public System.IO.UnmanagedMemoryStream GetStream(string name)
        {
            try
            {
                return base.GetStream(name, Culture);
            }
            catch { }
            return base.GetStream(name);
        }
        public override string GetString(string name)
        {
            try
            {
                return base.GetString(name, Culture);
            }
            catch { }
            return base.GetString(name);
        }
        /// <summary>
        /// The culture argument is ignored and McContext.GetCulture() is used instead. The
        /// two-argument ApplyResources calls in McInitializeComponent reach this overload, because
        /// the base two-argument version forwards with a null culture. If applying fails, it
        /// retries with the invariant culture, and a second failure is swallowed.
        /// </summary>
        public override void ApplyResources(object value, string objectName, global::System.Globalization.CultureInfo culture)
        {
            try
            {
                base.ApplyResources(value, objectName, Culture);
            }
            catch 
            {
                try
                {
                    base.ApplyResources(value, objectName, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch { }
            }
        }
    }
}
