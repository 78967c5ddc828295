/*
 * A settings dialog for building an openings specification. The user picks which opening types to
 * include, whether to group by floor or by front, whether to fill the mass column, and the order
 * of the groups. Initialize fills the form from a list of OpeningInfo values and optional saved
 * settings, building per-type sets of floor and front names. UpdateGroupsListBox derives the group
 * list from the checked types, and GetSettings writes the dialog state back. Floor order lives in
 * a template list that is loaded from XML at construction, read by FloorComparer and rearranged by
 * GroupNameMoved after each move by button or drag-and-drop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using Renlelia.GUI.Controls;
using Pelvira.Architecture.Commands;
using Pelvira.AplicationServices;
using Pelvira.WinForms;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Architecture.Controls
{
    using Graphics = System.Drawing.Graphics;

	/// <summary>
	/// Диалог управления настройками создания спецификации проемов. 
	/// </summary>
	public class OpeningsSpecificationSettingsForm : Form
	{
		#region Constructor and Fields

		/// <summary>
		/// Конструктор диалога управления настройками создания спецификации проемов.
		/// </summary>
		public OpeningsSpecificationSettingsForm()
		{
			// Для корректного отображения размеров диалога в зависимости от масштаба интерфейса,
			// создадим диалог без назначения размеров статическому объекту Forms.
			McInitializeComponent();

			// Установка иконки главного окна приложения.
			Icon = Pelvira.AplicationServices.McContext.MainIcon;

			// Для сохранения места и размеров диалога после закрытия программы
			string sConfigPath = McContext.GetDataPath(Pelvira.AplicationServices.McContext.DataPathType.McCfgLogPath);
			_realModify = new RealModify(sConfigPath + @"\OpeningsSpecification", this);

			// Перекраска панелей инструментов
			_bottomToolStrip.Renderer = new ToolStripSystemRendererWithoutLine();
			_typesUpDownToolStrip.Renderer = new ToolStripSystemRendererWithoutLine();
			_groupsUpDownToolStrip.Renderer = new ToolStripSystemRendererWithoutLine();

			// The up and down buttons of both lists share the same two images, so the two tool
			// strips look alike.
			_helpToolButton.Image = McContext.CommonImageList.Images[0];
			_groupNameUpToolButton.Image = _openingTypeUpToolButton.Image = McContext.CommonImageList.Images[258];
			_groupNameDownToolButton.Image = _openingTypeDownToolButton.Image = McContext.CommonImageList.Images[259];

			// Подгрузим сохраненный порядок перетаскивания этажей.
			LoadFloorSortOrder();
		}

        #region OpeningsSelected 

        /// <summary>
        /// Стиль группировки проемов: по этажам или по фасадам.
        /// </summary>
        public Commands.OpeningsSpecificationSettings.GroupingStyle GroupingStyle
        {
            // Any state other than the front button being checked reports ByFloor, including the
            // case where neither button is checked.
            get
            {
                if (_groupByFrontRadioButton.Checked)
                {
                    return Commands.OpeningsSpecificationSettings.GroupingStyle.ByFront;
                }
                else
                {
                    return Commands.OpeningsSpecificationSettings.GroupingStyle.ByFloor;
                }
            }
        } // GroupingStyle

        /// <summary>
        /// Событие, возникающее при выборе проема в окне.
        /// </summary>
        public event EventHandler<OpeningsSelectedEventArgs> OpeningsSelected 
        { 
            // The first subscriber causes the separator and the pick button to be created and
            // appended to the bottom tool strip. Later subscribers find the button already present
            // and add nothing, so the strip never holds duplicates.
            add
            {
                _openingsSelected += value;

                if (_openingsSelected != null && _specifyOpeningsToolButton == null)
                {
                    // Добавление кнопки "Указать проем в модели" на окно диалога.
                    _toolButtonsSeparator = new ToolStripSeparator();
                    _bottomToolStrip.Items.Add(_toolButtonsSeparator);

                    _specifyOpeningsToolButton = new ToolStripButton();
                    _specifyOpeningsToolButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
                    _specifyOpeningsToolButton.ImageTransparentColor = Color.Magenta;
                    _specifyOpeningsToolButton.Image = McContext.CommonImageList.Images[163];
                    _specifyOpeningsToolButton.ToolTipText = OpeningsSpecificationResources.SpecifyOpeningsToolButton_ToolTip;
                    // Clicking the button hides the dialog, runs object selection in the model and
                    // raises this event with the result.
                    _specifyOpeningsToolButton.Click += SelectOpeningsToolButton_Click;
                    _bottomToolStrip.Items.Add(_specifyOpeningsToolButton);
                }
            }

            // The separator and button come off the strip only when the last handler is gone.
            // Their fields are cleared, so a later subscription builds them anew.
            remove
            {
                _openingsSelected -= value;

                if (_openingsSelected == null)
                {
                    if (_toolButtonsSeparator != null)
                    {
                        // Удаление разделителя.
                        _bottomToolStrip.Items.Remove(_toolButtonsSeparator);
                        _toolButtonsSeparator = null;
                    }

                    if (_specifyOpeningsToolButton != null)
                    {
                        // Удаление кнопки "Указать проем в модели" из окна диалога.
                        _bottomToolStrip.Items.Remove(_specifyOpeningsToolButton);
                        _specifyOpeningsToolButton = null;
                    }
                }
                
            }

        } // OpeningsSelected

        #endregion

		#endregion

		#region Initialize Dialog

        /// <summary>
        /// Инициализация диалога управления настройками создания спецификации проемов.
        /// </summary>
        internal void Initialize(IEnumerable<Commands.OpeningInfo> openingInfos, Commands.OpeningsSpecificationSettings settings = null)
        {
            // A null list returns at once and leaves the dialog exactly as it was, including any
            // earlier contents.
            if (openingInfos == null)                
                return;

            // While this flag is set, the ItemCheck handler ignores check changes, so filling the
            // list does not queue group rebuilds. It is cleared at the end of this method.
            _initialization = true;
            // The per-type name maps are rebuilt from scratch, so a second call does not mix in
            // names from earlier data.
            _floorNamesForOpeningTypes.Clear();
            _frontNamesForOpeningTypes.Clear();

            var oOpeningTypes = new List<string>();

            // Types are kept in first-seen order. The List.Contains test is ordinal and
            // case-sensitive, but the floor and front sets ignore case. So types "W" and "w" stay
            // two entries, while floors "Roof" and "ROOF" under one type collapse into one.
            foreach (var info in openingInfos)
            {
                if (!oOpeningTypes.Contains(info.OpeningType))
                        oOpeningTypes.Add(info.OpeningType);

                HashSet<String> floorNames = null;

                if (!_floorNamesForOpeningTypes.TryGetValue(info.OpeningType, out floorNames))
                {
                    floorNames = new HashSet<String>(StringComparer.OrdinalIgnoreCase);
                    _floorNamesForOpeningTypes.Add(info.OpeningType, floorNames);
                }
                floorNames.Add(info.FloorName);

                HashSet<String> frontNames = null;
                if (!_frontNamesForOpeningTypes.TryGetValue(info.OpeningType, out frontNames))
                {
                    frontNames = new HashSet<String>(StringComparer.OrdinalIgnoreCase);
                    _frontNamesForOpeningTypes.Add(info.OpeningType, frontNames);
                }
                frontNames.Add(info.FrontName);
            }

            _openingTypesListBox.BeginUpdate();
            _openingTypesListBox.Items.Clear();

            if (settings != null)
            {
                _fillMassColumnCheckBox.Checked = settings.FillMassColumn;
                
                // Checking a radio button here raises CheckedChanged, which runs
                // UpdateGroupsListBox while the types list is still empty and so builds an empty
                // groups list. The call after EndUpdate rebuilds it from the final types.
                switch (settings.Grouping)
                {
                    case Commands.OpeningsSpecificationSettings.GroupingStyle.ByFloor:
                        _groupByFloorRadioButton.Checked = true;
                        break;

                    case Commands.OpeningsSpecificationSettings.GroupingStyle.ByFront:
                        _groupByFrontRadioButton.Checked = true;
                        break;
                }

                // With saved settings, types saved there and also present in the model are
                // listed first and checked, in the saved order. Model types missing from the
                // settings follow, unchecked.
                foreach (var openingType in settings.OpeningTypes)
                {
                    // Saved types that do not occur in the current model are dropped silently.
                    if (oOpeningTypes.Contains(openingType))
                        _openingTypesListBox.Items.Add(openingType, true);
                }

                foreach (var openingType in oOpeningTypes)
                {
                    // Items.Contains compares strings by value, so types already added from the
                    // settings are skipped here.
                    if (!_openingTypesListBox.Items.Contains(openingType))
                        _openingTypesListBox.Items.Add(openingType, false);
                }

            }
            else
            {
                // Without saved settings, every model type is listed checked, in first-seen order.
                foreach (var openingType in oOpeningTypes)
                {
                    _openingTypesListBox.Items.Add(openingType, true);
                }
            }
            _openingTypesListBox.EndUpdate();

            // The groups list is built only after the types and their check states are final. OK
            // stays disabled until at least one type is checked.
            UpdateGroupsListBox();
            _okButton.Enabled = _openingTypesListBox.CheckedItems.Count > 0;
            _initialization = false;
        }

        /// <summary>
        /// Получение из диалога текущих настроек создания спецификации проемов.
        /// </summary>
        public void GetSettings(Pelvira.Architecture.Commands.OpeningsSpecificationSettings settings)
        {
            // A null target is ignored, and nothing is written.
            if (settings == null)
                return;

            settings.FillMassColumn = _fillMassColumnCheckBox.Checked;
            settings.Grouping = GroupingStyle;

            // Types and group names are replaced with the checked items and the groups in their
            // listbox order.
            settings.OpeningTypes.Clear();
            // CheckedItems enumerates in list order, so the order the user gave the types by
            // dragging or buttons is what the settings receive.
            foreach (var checkedItem in _openingTypesListBox.CheckedItems)
            {
                settings.OpeningTypes.Add((string)checkedItem);
            }

            settings.GroupNames.Clear();
            // Every group currently listed is written in its displayed order. The group list is
            // replaced, not merged.
            foreach (string groupName in _groupsListBox.Items)
                settings.GroupNames.Add(groupName);
        }

        #endregion

        #region Sorting

        /// <summary>
        /// Returns a name's position in the template list. Names starting with a digit, or with a
        /// minus sign followed by a digit, all share one entry called "digit". A name not found is
        /// appended, so this method grows the template as a side effect. Example: with template
        /// [Basement, digit, Roof], "2" gives 1, "-1" gives 1, and "Attic" is appended and gives 3.
        /// </summary>
        int GetSortedIndex( string floorName )
        {
                bool bNumericName = floorName != null && floorName.Length > 0 && ( char.IsDigit(floorName[0]) || ( floorName.Length > 1 && floorName[0] == '-' && char.IsDigit(floorName[1]) ) );

                if ( bNumericName )
                    floorName = "digit";

                // The lookup ignores case, so "roof" finds "Roof".
                int iInListIndex = _groupSortTemplateList.FindIndex( ( s ) => string.Compare( floorName, s, true ) == 0 );

                if ( iInListIndex == -1 )
                {
                    _groupSortTemplateList.Add( floorName );
                    iInListIndex = _groupSortTemplateList.Count - 1;
                }

                return iInListIndex;
        }

        /// <summary>
        /// A Comparison for List.Sort. Two numeric names go to Util.CompareStrDigit. Any other pair
        /// is ordered by template position, so a numeric name sorts at the "digit" slot. Example
        /// with template [Basement, digit, Roof]: "Basement" vs "3" gives 0 vs 1, so -1; "Roof" vs
        /// "Basement" gives 1.
        /// </summary>
        int FloorComparer ( string floorName1, string floorName2 )
        {
            bool bNumericName1 = floorName1 != null && floorName1.Length > 0 && ( char.IsDigit(floorName1[0]) || ( floorName1.Length > 1 && floorName1[0] == '-' && char.IsDigit(floorName1[1]) ) );
            bool bNumericName2 = floorName2 != null && floorName2.Length > 0 && ( char.IsDigit(floorName2[0]) || ( floorName2.Length > 1 && floorName2[0] == '-' && char.IsDigit(floorName2[1]) ) );

            if ( bNumericName1 && bNumericName2 )
                return Util.CompareStrDigit(floorName1, floorName2);

            // Names met for the first time during a sort are appended to the template, so they
            // sort after all known names, in the order the sort first asks about them.
            int iOrder1 = GetSortedIndex(floorName1);
            int iOrder2 = GetSortedIndex(floorName2);

            if ( iOrder1 > iOrder2 )
                return 1;

            if ( iOrder1 < iOrder2 )
                return -1;

            // Equal positions mean the two names match when case is ignored, since each name maps
            // to its own slot.
            return 0;
        }

        #endregion

        #region Drag'n'Drop

        /// <summary>
        /// Перемещение элемента в списке позиций группировки.
        /// </summary>
        void GroupNameMoved( int iGroupNameInListBox, bool up )
        {
                var mcGroupItems = _groupsListBox.Items;

                var iItemsCount = mcGroupItems.Count;

                // The index is the item's new position, after it has already been moved in the
                // listbox.
                if (iGroupNameInListBox < 0 || iGroupNameInListBox >= iItemsCount)
                    return;

                // When moving up, the item now sits directly above the neighbour it passed, which
                // is at the next index.
                if (up) // Перемещение вверх
                {
                    int iNeighborItemIndex = iGroupNameInListBox + 1;
                    if (iNeighborItemIndex >= iItemsCount)
                        return;

                    int iItemSortPos = GetSortedIndex((string)_groupsListBox.Items[iGroupNameInListBox]);
                    int iNeighborItemSortPos = GetSortedIndex((string)_groupsListBox.Items[iNeighborItemIndex]);

                    // The template changes only when its order disagrees with the new listbox
                    // order. The item's entry is removed from its higher slot and inserted at the
                    // neighbour's slot, just before it. Example: template [A, B, C], list now
                    // shows C above B. C is at 2 and B at 1, so C moves to 1, giving [A, C, B].
                    if (iItemSortPos > iNeighborItemSortPos)
                    {
                        string item = _groupSortTemplateList[iItemSortPos];
                        _groupSortTemplateList.RemoveAt(iItemSortPos);
                        _groupSortTemplateList.Insert(iNeighborItemSortPos, item);
                    }
                }
                else  // Перемещение вниз
                {
                    // When moving down, the item now sits directly below the neighbour it passed,
                    // at the previous index.
                    int iNeighborItemIndex = iGroupNameInListBox - 1;
                    if (iNeighborItemIndex < 0)
                        return;

                    int iItemSortPos = GetSortedIndex((string)_groupsListBox.Items[iGroupNameInListBox]);
                    int iNeighborItemSortPos = GetSortedIndex((string)_groupsListBox.Items[iNeighborItemIndex]);

                    // The item's entry is at a lower slot, so removing it shifts the neighbour
                    // down by one, and inserting at the neighbour's old slot puts the item just
                    // after it. Example: [A, B, C] with A moved below B gives [B, A, C]. Two
                    // numeric names share the "digit" slot, so swapping them leaves the template
                    // unchanged.
                    if (iItemSortPos < iNeighborItemSortPos)
                    {
                        string item = _groupSortTemplateList[iItemSortPos];
                        _groupSortTemplateList.RemoveAt(iItemSortPos);
                        _groupSortTemplateList.Insert(iNeighborItemSortPos, item);
                    }
                }
        }

        #endregion

        #region Utils

        /// <summary>
        /// Получить порядок сортировки этажей.
        /// </summary>
        void LoadFloorSortOrder()
        {
                // The template is loaded only while it is still empty.
                if (_groupSortTemplateList.Count != 0)
                    return;

                var mcXmlDoc = new XmlDocument();
                // With no resolver, external resources referenced by the document are not fetched.
                mcXmlDoc.XmlResolver = null;
                try
                {
                    string sPresetsFilePath = McContext.GetDataPath(McContext.DataPathType.McApplicationDataPath);

                    mcXmlDoc.Load(sPresetsFilePath);

                    // Each floor element adds its name attribute in document order. This becomes
                    // the initial template order.
                    XmlNodeList floors = mcXmlDoc.SelectNodes("root/openings/sort/floors/floor");
                    foreach (XmlElement floor in floors)
                    {
                        string name = floor.GetAttribute("name");
                        // If loading or parsing throws, the exception is swallowed, and the
                        // template keeps whatever names were read before the failure, possibly
                        // none.
                        _groupSortTemplateList.Add(name);
                    }
                }
                catch {}	
        }

        /// <summary>
        /// Сохранить порядок сортировки этажей.
        /// </summary>
        void SaveFloorSortOrder()
        {
                try
                {
                    string sPresetsFilePath = McContext.GetDataPath(McContext.DataPathType.McApplicationDataPath);

                    var mcXmlDoc = new XmlDocument();
                    mcXmlDoc.XmlResolver = null;
                    mcXmlDoc.Load(sPresetsFilePath);
                    var mcXmlSortFloorsNode = mcXmlDoc.SelectSingleNode("root/openings/sort/floors");
                    if ( mcXmlSortFloorsNode == null )
                    {
                        mcXmlSortFloorsNode = mcXmlDoc.SelectSingleNode("root/openings");
                        if ( mcXmlSortFloorsNode == null )
                            return;
                        mcXmlSortFloorsNode = mcXmlSortFloorsNode.AppendChild(mcXmlDoc.CreateElement("sort"));
                        mcXmlSortFloorsNode = mcXmlSortFloorsNode.AppendChild(mcXmlDoc.CreateElement("floors"));
                    }
                    else
                        mcXmlSortFloorsNode.RemoveAll();

                    foreach ( var item in _groupSortTemplateList )
                    {
                        var mcXmlSortFloorNode = mcXmlDoc.CreateElement("floor");
                        mcXmlSortFloorNode.SetAttribute("name", item);
                        mcXmlSortFloorsNode.AppendChild( mcXmlSortFloorNode );
                    }

                    using (TextWriter w = new StreamWriter(sPresetsFilePath))
                    {
                        mcXmlDoc.Save(w);
                    }
                }
                catch {}
        }

        /// <summary>
        /// Обновить список позиций группировки в зависимости от отмеченных типов проемов и стиля группировки.
        /// </summary>
        void UpdateGroupsListBox()
        {
            // Clearing the list discards any manual order. Floor order survives because it is
            // rebuilt from the template, but front order does not.
            _groupsListBox.BeginUpdate();
            _groupsListBox.Items.Clear();

            // Names are merged across all checked types with case ignored, so a floor shared by
            // several types appears once.
            var groupNames = new HashSet<String>(StringComparer.OrdinalIgnoreCase);

            var groupStyle = GroupingStyle;

            foreach (string checkedItem in _openingTypesListBox.CheckedItems)
            {
                Dictionary<String, HashSet<String>> dictionary = null;

                switch (groupStyle)
                {
                    case Pelvira.Architecture.Commands.OpeningsSpecificationSettings.GroupingStyle.ByFloor:
                        dictionary = _floorNamesForOpeningTypes;
                        break;

                    case Pelvira.Architecture.Commands.OpeningsSpecificationSettings.GroupingStyle.ByFront:
                        dictionary = _frontNamesForOpeningTypes;
                        break;
                }

                HashSet<string> names = null;
                // A checked type with no entry in the chosen map contributes nothing.
                if (dictionary != null && dictionary.TryGetValue(checkedItem, out names))
                    groupNames.UnionWith(names);
            }

            var sortedNameList = new List<string>(groupNames);

            // With no checked types, or no names, the list stays empty and nothing is selected.
            if (sortedNameList.Count > 0)
            {
                // Only floors are sorted. Fronts keep the set's enumeration order.
                if (groupStyle == Commands.OpeningsSpecificationSettings.GroupingStyle.ByFloor)
                    sortedNameList.Sort(FloorComparer);

                _groupsListBox.Items.AddRange(sortedNameList.ToArray());
                // The first group is selected so the up and down buttons have a target.
                _groupsListBox.SelectedIndex = 0;
            }
            _groupsListBox.EndUpdate();
        }

        /// <summary>
        /// Определить позицию курсора для "перетаскиваемого" элемента ListBox.
        /// </summary>
        int GetDropPosition( ListBox listBox, Point mouseLocation )
        {
                // Returns an insertion index: the index of the item the new element would go
                // before, Items.Count for the end, or -1 when no drop is possible.
                int iDropPosition = listBox.IndexFromPoint(mouseLocation);
                if ( iDropPosition != -1 )
                {
                    // To detect item under cursor. 
                    var itemRectangle = listBox.GetItemRectangle(iDropPosition);
                    // A point below the top third of an item means inserting after it. Example:
                    // item top 40, height 15, so 40 + 5 = 45. Y = 45 keeps the index, and Y = 46
                    // adds one.
                    if (mouseLocation.Y > (itemRectangle.Top + (itemRectangle.Height / 3)))
                    {
                        ++iDropPosition;
                    }
                }
                else
                {
                    // To detect region below not item area.
                    var rectangle = listBox.GetItemRectangle(listBox.Items.Count - 1);
                    // The band starts just below the last item and, once its height is set,
                    // reaches down to the form's client height. A point in that band means
                    // appending.
                    rectangle.Offset(0, rectangle.Height);
                    rectangle.Height = ClientSize.Height - rectangle.Top;

                    if (rectangle.Contains(mouseLocation))
                    {
                        // Count here means inserting after the last item.
                        iDropPosition = listBox.Items.Count;
                    }
                    else
                    {
                        iDropPosition = -1;
                    }
                }
                return iDropPosition;
        }

        /// <summary>
        /// При drag and drop, подсветить линию, обозначающую будущее положение перетаскиваемого элемента ListBox.
        /// </summary>
        void HighlightDropTargetLine(ListBox listBox, int iNewDropPosition)
        {
                // An unchanged position returns without redrawing, because DragOver fires on every
                // mouse move and redrawing each time would flicker.
                if (listBox == null || _iDropPosition == iNewDropPosition)
                    return;

                try
                {
                    // Remove highligt at the old location.
                    if (_iDropPosition != -1)
                    {
                        Rectangle rect;
                        // A position equal to the item count has no item rectangle, so the line
                        // sits one item height below the last item.
                        if (_iDropPosition < listBox.Items.Count)
                        {
                            rect = listBox.GetItemRectangle(_iDropPosition);
                        }
                        else
                        {
                            rect = listBox.GetItemRectangle(listBox.Items.Count - 1);
                            rect.Offset(0, rect.Height);
                        }
                        // Invalidating a one-pixel strip at the old line erases just that line.
                        // Update repaints at once, before the new line is drawn, so the repaint
                        // cannot wipe the new line.
                        rect.Height = 1;
                        listBox.Invalidate(rect);
                        listBox.Update();
                        _iDropPosition = -1;
                    }

                    // Show target line at the new location.
                    if (iNewDropPosition >= 0)
                    {
                        Rectangle rect;
                        if (iNewDropPosition < listBox.Items.Count)
                        {
                            rect = listBox.GetItemRectangle(iNewDropPosition);
                        }
                        else
                        {
                            rect = listBox.GetItemRectangle(listBox.Items.Count - 1);
                            rect.Offset(0, rect.Height);
                        }

                        Point pointLeft = new Point(rect.X, rect.Y);
                        Point pointRight = new Point(rect.Right, rect.Y);

                        // A line drawn through CreateGraphics is not part of normal painting, so
                        // the next repaint of that area erases it. This is why the old position is
                        // tracked and invalidated above.
                        Graphics graphics = listBox.CreateGraphics();
                        if (graphics != null)
                        {
                            Pen pen = new Pen(ForeColor);
                            pen.DashStyle = DashStyle.Dot;
                            graphics.DrawLine(pen, pointLeft, pointRight);
                            graphics.Dispose();
                            pen.Dispose();
                        }

                        // The remembered position is what the next call erases.
                        _iDropPosition = iNewDropPosition;
                    }
                }
                catch
                {
                    // On any failure the position is forgotten, so the next call does not try to
                    // erase a line at a stale position.
                    _iDropPosition = -1;
                }
        }

        #endregion

        #region Events

        /// <summary>
        /// Обработчик нажатия левой кнопки мыши в ListBox. Проверка начала перетаскивания элемента.
        /// </summary>
        void ListBox_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the left button starts a drag. The press point is stored for the threshold test
            // in MouseMove.
            if (e.Button != System.Windows.Forms.MouseButtons.Left)
                return;

            _startDragPoint = e.Location;
        }

        /// <summary>
        /// Обработчик перемещения курсора мыши над ListBox. Инициализация перетаскивания выбранного элемента.
        /// </summary>
        void ListBox_MouseMove(object sender, MouseEventArgs e)
        {
            var listBox = (ListBox)sender;

            // The listbox captures the mouse while a button is held after a press on it, so
            // Capture shows that a press is in progress.
            if (listBox.Capture)    // Mouse button pressed.
            {
                Rectangle dragRect = new Rectangle(_startDragPoint, SystemInformation.DragSize);
                // The rectangle is shifted so it is centred on the press point. The drag starts
                // only once the cursor leaves that system-defined zone.
                dragRect.Offset(-dragRect.Width / 2, -dragRect.Height / 2); // Calculate the drag window bounds
                if (!dragRect.Contains(e.Location)) // Have we moved enough to start a true drag?  If so...
                {
                    var data = new ListBoxItemDragDropData();
                    // The dragged item is the one under the original press point, not the one
                    // under the current cursor.
                    data.DragedItemIndex = listBox.IndexFromPoint(_startDragPoint);  // Set the data to be dragged to the currently dragged entry
                    if (data.DragedItemIndex == -1) // No any item there.
                        return;

                    // The source list name lets the drop handlers reject items dragged onto the
                    // other list.
                    data.SourceListBoxName = listBox.Name;
                    // DoDragDrop does not return until the drag ends.
                    listBox.DoDragDrop(data, DragDropEffects.Move); // Start the dragging operation    
                }
            }
        }

        /// <summary>
        /// При перетаскивании элемента, обработчик возникает каждый раз, когда курсор перемещается в новое положение.
        /// </summary>
        void ListBox_DragOver(object sender, DragEventArgs e)
        {
            // The effect defaults to None, so foreign data and drags from the other list show the
            // no-drop cursor.
            e.Effect = DragDropEffects.None;

            IDataObject data = e.Data;      // This is the data being dropped.
            if (data.GetDataPresent(typeof(ListBoxItemDragDropData))) // is it what we want?
            {
                var listBox = (ListBox)sender;

                var ddData = (ListBoxItemDragDropData)data.GetData(typeof(ListBoxItemDragDropData));
                // Items can be reordered only within the list they came from.
                if (listBox.Name == ddData.SourceListBoxName)
                {
                    var iDropPosition = GetDropPosition(listBox, listBox.PointToClient(new Point(e.X, e.Y)));
                    HighlightDropTargetLine(listBox, iDropPosition);
                    // Move is allowed only over a valid insertion point, as computed by
                    // GetDropPosition.
                    if ( iDropPosition >= 0 )
                        e.Effect = DragDropEffects.Move | DragDropEffects.Scroll;
                }
            }
        }

        /// <summary>
        /// "Перетаскиваемый" элемент был брошен в ListBox.
        /// </summary>
        void ListBox_DragDrop(object sender, DragEventArgs e)
        {
            IDataObject data = e.Data;      // This is the data being dropped.
            if (!data.GetDataPresent(typeof(ListBoxItemDragDropData))) // is it what we want?
                return;

            var listBox = (ListBox)sender;

            var ddData = (ListBoxItemDragDropData)data.GetData(typeof(ListBoxItemDragDropData));
            if (listBox.Name != ddData.SourceListBoxName)
                return;

            int iDropPosition = GetDropPosition(listBox, listBox.PointToClient(new Point(e.X, e.Y)));
            if (iDropPosition < 0)
                return;

            // Inserting just before or just after the item itself would leave the order unchanged.
            // Example: dragging item 2 to position 2 or 3 does nothing.
            if (iDropPosition == ddData.DragedItemIndex || iDropPosition - 1 == ddData.DragedItemIndex)
                return;

            // Removing the source first shifts later items up by one. Example: dragging item 1 to
            // insertion position 4 removes index 1 and inserts at 3, which is just before the item
            // that was at 4.
            if (iDropPosition > ddData.DragedItemIndex)
                --iDropPosition;

            object item = listBox.Items[ddData.DragedItemIndex];
            // The check state is read before removal, because a reinserted item comes back
            // unchecked.
            bool bItemChecked = listBox == _openingTypesListBox ? _openingTypesListBox.GetItemChecked(ddData.DragedItemIndex) : false;

            listBox.BeginUpdate();

            listBox.Items.RemoveAt(ddData.DragedItemIndex);
            listBox.Items.Insert(iDropPosition, item);

            // Restoring the check state raises ItemCheck when the item was checked, which
            // schedules a rebuild of the groups list.
            if (listBox == _openingTypesListBox)
                _openingTypesListBox.SetItemChecked(iDropPosition, bItemChecked );

            listBox.EndUpdate();

            // Only the groups list has a template to update. Moving to a lower index counts as up,
            // so the template is adjusted against the neighbour just below the new position.
            if (listBox == _groupsListBox)
                GroupNameMoved(iDropPosition, iDropPosition < ddData.DragedItemIndex);
        }

        /// <summary>
        /// "Перетаскиваемый" элемент вышел за пределы ListBox.
        /// </summary>
        void ListBox_DragLeave(object sender, EventArgs e)
        {
            // Passing -1 erases any target line when the cursor leaves the list.
            HighlightDropTargetLine((ListBox)sender, -1);
        }

        /// <summary>
        /// Изменился стиль группировки.
        /// </summary>
        void GroupByRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Switching style raises CheckedChanged on both buttons, so the list is rebuilt twice.
            // The second rebuild gives the same result.
            UpdateGroupsListBox();
        }

		/// <summary>
		/// Опустить выбранный элемент списка позиций группировки на одну позицию вниз.
		/// </summary>
		void GroupNameDownToolButton_Click(object sender, EventArgs e)
		{
			int iSelected = _groupsListBox.SelectedIndex;
			// There is nothing to do with no selection or when the last item is selected.
			if (iSelected < 0 || iSelected >= _groupsListBox.Items.Count - 1)
				return;

			object item = _groupsListBox.SelectedItem;
			_groupsListBox.BeginUpdate();
			_groupsListBox.Items.RemoveAt(iSelected);
			// The pre-increment gives the new index, and that index is reselected so repeated
			// clicks keep moving the same item.
			_groupsListBox.Items.Insert(++iSelected, item);
			_groupsListBox.SelectedIndex = iSelected;
			_groupsListBox.EndUpdate();

			// The template is updated after the move, so a later rebuild or sort keeps the new
			// floor order.
			GroupNameMoved(iSelected, false);
		}

		/// <summary>
		/// Поднять выбранный элемент списка позиций группировки на одну позицию вверх.
		/// </summary>
		void GroupNameUpToolButton_Click(object sender, EventArgs e)
		{
			int iSelected = _groupsListBox.SelectedIndex;
			// The first item, or no selection, cannot move up.
			if (iSelected < 1)
				return;

			object item = _groupsListBox.SelectedItem;
			_groupsListBox.BeginUpdate();
			_groupsListBox.Items.RemoveAt(iSelected);
			_groupsListBox.Items.Insert(--iSelected, item);
			_groupsListBox.SelectedIndex = iSelected;
			_groupsListBox.EndUpdate();

			// The item now sits above the one it swapped with, which is the case GroupNameMoved
			// handles as up.
			GroupNameMoved(iSelected, true);
		}

        /// <summary>
        /// Показать страницу справки.
        /// </summary>
        void HelpToolButton_Click(object sender, EventArgs e)
        {
            // The topic key and the window handle are passed on to the application help call.
            McContext.CallHelp("MCS_HELP_EXPL_OPENINGS", this.Handle);
        }

		/// <summary>
		/// Опустить выбранный элемент в списке возможных значений типов проема на одну позицию вниз.
		/// </summary>
		void OpeningTypeDownToolButton_Click(object sender, EventArgs e)
		{
			int iSelected = _openingTypesListBox.SelectedIndex;
			if (iSelected < 0 || iSelected >= _openingTypesListBox.Items.Count - 1)
				return;

			// The check state is saved first because RemoveAt and Insert lose it.
			bool bChecked = _openingTypesListBox.GetItemChecked(iSelected);
			object item = _openingTypesListBox.SelectedItem;

			_openingTypesListBox.BeginUpdate();
			_openingTypesListBox.Items.RemoveAt(iSelected);
			_openingTypesListBox.Items.Insert(++iSelected, item);
			// Setting the state back raises ItemCheck when the item was checked, so the groups
			// list is rebuilt as well.
			_openingTypesListBox.SetItemChecked(iSelected, bChecked);
			_openingTypesListBox.SelectedIndex = iSelected;
			_openingTypesListBox.EndUpdate();
		}

		/// <summary>
		/// Поднять выбранный элемент в списке возможных значений типов проема на одну позицию вверх.
		/// </summary>
		void OpeningTypeUpToolButton_Click(object sender, EventArgs e)
		{
			int iSelected = _openingTypesListBox.SelectedIndex;
			if (iSelected < 1)
				return;

			bool bChecked = _openingTypesListBox.GetItemChecked(iSelected);
			object item = _openingTypesListBox.SelectedItem;

			_openingTypesListBox.BeginUpdate();
			_openingTypesListBox.Items.RemoveAt(iSelected);
			_openingTypesListBox.Items.Insert(--iSelected, item);
			_openingTypesListBox.SetItemChecked(iSelected, bChecked);
			_openingTypesListBox.SelectedIndex = iSelected;
			_openingTypesListBox.EndUpdate();
		}

        /// <summary>
        /// Обработчик изменения отметки элемента в списке типов проемов для спецификации.
        /// </summary>
        void OpeningTypesListBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Changes made by Initialize are ignored, because it rebuilds the groups list and sets
            // OK itself once filling is done.
            if (_initialization)
            {
                return;
            }

            // ItemCheck fires before the new state is stored, so CheckedItems still shows the old
            // state here. BeginInvoke defers the rebuild and the OK check until the change has
            // taken effect.
            BeginInvoke(UpdateGroupsListBox);

            BeginInvoke(() =>
                {
                    _okButton.Enabled = _openingTypesListBox.CheckedItems.Count > 0;
                });
        }

        /// <summary>
        /// Выбор проема в модели в окне.
        /// </summary>
        void SelectOpeningsToolButton_Click(object sender, EventArgs e)
        {
            // The dialog is hidden so the user can pick objects in the model, and it is shown
            // again afterwards whatever the result.
            Pelvira.WinForms.Helpers.HideForm(this);

            // The type filter passed here limits the pick to objects of the McPTWindow type.
            var selected = DatabaseServices.McObjectManager.SelectObjects(OpeningsSpecificationResources.SelectOpening_Prompt, false, Pelvira.Architecture.McPTWindow.TypeID);

            Pelvira.WinForms.Helpers.ShowForm(this);

            // The event is raised only when there are handlers and at least one object was picked.
            // An empty or cancelled pick raises nothing.
            if (_openingsSelected != null && selected != null && selected.Length > 0)
            {
                _openingsSelected.Invoke(this, new OpeningsSelectedEventArgs(selected));
            }
        } // SelectOpeningsToolButton_Click

        #endregion

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only a managed dispose releases the components container, and only if one exists.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpeningsSpecificationSettingsForm));
			this._groupsListBox = new System.Windows.Forms.ListBox();
			this._groupsUpDownToolStrip = new System.Windows.Forms.ToolStrip();
			this._groupNameDownToolButton = new System.Windows.Forms.ToolStripButton();
			this._groupNameUpToolButton = new System.Windows.Forms.ToolStripButton();
			this._typesUpDownToolStrip = new System.Windows.Forms.ToolStrip();
			this._openingTypeDownToolButton = new System.Windows.Forms.ToolStripButton();
			this._openingTypeUpToolButton = new System.Windows.Forms.ToolStripButton();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this._fillMassColumnCheckBox = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this._groupByFloorRadioButton = new System.Windows.Forms.RadioButton();
			this._groupByFrontRadioButton = new System.Windows.Forms.RadioButton();
			this.label2 = new System.Windows.Forms.Label();
			this._openingTypesListBox = new System.Windows.Forms.CheckedListBox();
			this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
			this._bottomToolStrip = new System.Windows.Forms.ToolStrip();
			this._helpToolButton = new System.Windows.Forms.ToolStripButton();
			this._cancelButton = new System.Windows.Forms.Button();
			this._okButton = new System.Windows.Forms.Button();
			this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
			tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			tableLayoutPanel1.SuspendLayout();
			this._groupsUpDownToolStrip.SuspendLayout();
			this._typesUpDownToolStrip.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.tableLayoutPanel3.SuspendLayout();
			this._bottomToolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
			tableLayoutPanel1.Controls.Add(this._groupsListBox, 2, 2);
			tableLayoutPanel1.Controls.Add(this._groupsUpDownToolStrip, 3, 1);
			tableLayoutPanel1.Controls.Add(this._typesUpDownToolStrip, 1, 1);
			tableLayoutPanel1.Controls.Add(this.groupBox2, 0, 0);
			tableLayoutPanel1.Controls.Add(this.label1, 0, 1);
			tableLayoutPanel1.Controls.Add(this.groupBox1, 2, 0);
			tableLayoutPanel1.Controls.Add(this.label2, 2, 1);
			tableLayoutPanel1.Controls.Add(this._openingTypesListBox, 0, 2);
			tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 3);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// _groupsListBox
			// 
			this._groupsListBox.AllowDrop = true;
			tableLayoutPanel1.SetColumnSpan(this._groupsListBox, 2);
			resources.ApplyResources(this._groupsListBox, "_groupsListBox");
			this._groupsListBox.FormattingEnabled = true;
			this._groupsListBox.Name = "_groupsListBox";
			this._groupsListBox.DragDrop += new System.Windows.Forms.DragEventHandler(this.ListBox_DragDrop);
			this._groupsListBox.DragOver += new System.Windows.Forms.DragEventHandler(this.ListBox_DragOver);
			this._groupsListBox.DragLeave += new System.EventHandler(this.ListBox_DragLeave);
			this._groupsListBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ListBox_MouseDown);
			this._groupsListBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ListBox_MouseMove);
			// 
			// _groupsUpDownToolStrip
			// 
			resources.ApplyResources(this._groupsUpDownToolStrip, "_groupsUpDownToolStrip");
			this._groupsUpDownToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this._groupsUpDownToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._groupNameDownToolButton,
            this._groupNameUpToolButton});
			this._groupsUpDownToolStrip.Name = "_groupsUpDownToolStrip";
			this._groupsUpDownToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			// 
			// _groupNameDownToolButton
			// 
			this._groupNameDownToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this._groupNameDownToolButton, "_groupNameDownToolButton");
			this._groupNameDownToolButton.Name = "_groupNameDownToolButton";
			this._groupNameDownToolButton.Click += new System.EventHandler(this.GroupNameDownToolButton_Click);
			// 
			// _groupNameUpToolButton
			// 
			this._groupNameUpToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this._groupNameUpToolButton, "_groupNameUpToolButton");
			this._groupNameUpToolButton.Name = "_groupNameUpToolButton";
			this._groupNameUpToolButton.Click += new System.EventHandler(this.GroupNameUpToolButton_Click);
			// 
			// _typesUpDownToolStrip
			// 
			resources.ApplyResources(this._typesUpDownToolStrip, "_typesUpDownToolStrip");
			this._typesUpDownToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this._typesUpDownToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._openingTypeDownToolButton,
            this._openingTypeUpToolButton});
			this._typesUpDownToolStrip.Name = "_typesUpDownToolStrip";
			this._typesUpDownToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			// 
			// _openingTypeDownToolButton
			// 
			this._openingTypeDownToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this._openingTypeDownToolButton, "_openingTypeDownToolButton");
			this._openingTypeDownToolButton.Name = "_openingTypeDownToolButton";
			this._openingTypeDownToolButton.Click += new System.EventHandler(this.OpeningTypeDownToolButton_Click);
			// 
			// _openingTypeUpToolButton
			// 
			this._openingTypeUpToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this._openingTypeUpToolButton, "_openingTypeUpToolButton");
			this._openingTypeUpToolButton.Name = "_openingTypeUpToolButton";
			this._openingTypeUpToolButton.Click += new System.EventHandler(this.OpeningTypeUpToolButton_Click);
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			tableLayoutPanel1.SetColumnSpan(this.groupBox2, 2);
			this.groupBox2.Controls.Add(this._fillMassColumnCheckBox);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// _fillMassColumnCheckBox
			// 
			resources.ApplyResources(this._fillMassColumnCheckBox, "_fillMassColumnCheckBox");
			this._fillMassColumnCheckBox.Name = "_fillMassColumnCheckBox";
			this._fillMassColumnCheckBox.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			tableLayoutPanel1.SetColumnSpan(this.groupBox1, 2);
			this.groupBox1.Controls.Add(this.tableLayoutPanel2);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// tableLayoutPanel2
			// 
			resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
			this.tableLayoutPanel2.Controls.Add(this._groupByFloorRadioButton, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this._groupByFrontRadioButton, 1, 0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			// 
			// _groupByFloorRadioButton
			// 
			resources.ApplyResources(this._groupByFloorRadioButton, "_groupByFloorRadioButton");
			this._groupByFloorRadioButton.Checked = true;
			this._groupByFloorRadioButton.Name = "_groupByFloorRadioButton";
			this._groupByFloorRadioButton.TabStop = true;
			this._groupByFloorRadioButton.UseVisualStyleBackColor = true;
			this._groupByFloorRadioButton.CheckedChanged += new System.EventHandler(this.GroupByRadioButton_CheckedChanged);
			// 
			// _groupByFrontRadioButton
			// 
			resources.ApplyResources(this._groupByFrontRadioButton, "_groupByFrontRadioButton");
			this._groupByFrontRadioButton.Name = "_groupByFrontRadioButton";
			this._groupByFrontRadioButton.UseVisualStyleBackColor = true;
			this._groupByFrontRadioButton.CheckedChanged += new System.EventHandler(this.GroupByRadioButton_CheckedChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// _openingTypesListBox
			// 
			this._openingTypesListBox.AllowDrop = true;
			this._openingTypesListBox.CheckOnClick = true;
			tableLayoutPanel1.SetColumnSpan(this._openingTypesListBox, 2);
			resources.ApplyResources(this._openingTypesListBox, "_openingTypesListBox");
			this._openingTypesListBox.FormattingEnabled = true;
			this._openingTypesListBox.Name = "_openingTypesListBox";
			this._openingTypesListBox.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.OpeningTypesListBox_ItemCheck);
			this._openingTypesListBox.DragDrop += new System.Windows.Forms.DragEventHandler(this.ListBox_DragDrop);
			this._openingTypesListBox.DragOver += new System.Windows.Forms.DragEventHandler(this.ListBox_DragOver);
			this._openingTypesListBox.DragLeave += new System.EventHandler(this.ListBox_DragLeave);
			this._openingTypesListBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ListBox_MouseDown);
			this._openingTypesListBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ListBox_MouseMove);
			// 
			// tableLayoutPanel3
			// 
			resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
			tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel3, 5);
			this.tableLayoutPanel3.Controls.Add(this._bottomToolStrip, 0, 0);
			this.tableLayoutPanel3.Controls.Add(this._cancelButton, 2, 0);
			this.tableLayoutPanel3.Controls.Add(this._okButton, 1, 0);
			this.tableLayoutPanel3.Name = "tableLayoutPanel3";
			// 
			// _bottomToolStrip
			// 
			resources.ApplyResources(this._bottomToolStrip, "_bottomToolStrip");
			this._bottomToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this._bottomToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._helpToolButton});
			this._bottomToolStrip.Name = "_bottomToolStrip";
			this._bottomToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			// 
			// _helpToolButton
			// 
			this._helpToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this._helpToolButton, "_helpToolButton");
			this._helpToolButton.Name = "_helpToolButton";
			this._helpToolButton.Click += new System.EventHandler(this.HelpToolButton_Click);
			// 
			// _cancelButton
			// 
			resources.ApplyResources(this._cancelButton, "_cancelButton");
			this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.UseVisualStyleBackColor = true;
			// 
			// _okButton
			// 
			resources.ApplyResources(this._okButton, "_okButton");
			this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._okButton.Name = "_okButton";
			this._okButton.UseVisualStyleBackColor = true;
			// 
			// dataGridViewTextBoxColumn1
			// 
			this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.dataGridViewTextBoxColumn1.FillWeight = 200F;
			resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
			this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
			this.dataGridViewTextBoxColumn1.ReadOnly = true;
			// 
			// dataGridViewTextBoxColumn2
			// 
			this.dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.dataGridViewTextBoxColumn2.FillWeight = 30F;
			resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
			this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
			// 
			// OpeningsSpecificationSettingsForm
			// 
			this.AcceptButton = this._okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._cancelButton;
			this.Controls.Add(tableLayoutPanel1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OpeningsSpecificationSettingsForm";
			this.ShowInTaskbar = false;
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			this._groupsUpDownToolStrip.ResumeLayout(false);
			this._groupsUpDownToolStrip.PerformLayout();
			this._typesUpDownToolStrip.ResumeLayout(false);
			this._typesUpDownToolStrip.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.tableLayoutPanel3.ResumeLayout(false);
			this.tableLayoutPanel3.PerformLayout();
			this._bottomToolStrip.ResumeLayout(false);
			this._bottomToolStrip.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

        #region Components

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Кнопка отмены диалога.
		/// </summary>
		private System.Windows.Forms.Button _cancelButton;

        /// <summary>
        /// Кнопка подтверждения параметров диалога.
        /// </summary>
        private System.Windows.Forms.Button _okButton;

        /// <summary>
        /// Список типов проемов для спецификации.
        /// </summary>
        private System.Windows.Forms.CheckedListBox _openingTypesListBox;

        /// <summary>
        /// Радио-кнопки выбора стия группировки.
        /// </summary>
        private System.Windows.Forms.GroupBox groupBox1;

        /// <summary>
        /// Группировка по этажам.
        /// </summary>
        private System.Windows.Forms.RadioButton _groupByFloorRadioButton;

        /// <summary>
        /// Группировка по фасадам.
        /// </summary>
        private System.Windows.Forms.RadioButton _groupByFrontRadioButton;

        /// <summary>
        /// Список позиций для спецификации.
        /// </summary>
        private System.Windows.Forms.ListBox _groupsListBox;

        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;

        /// <summary>
        /// Панель инструментов управления позициями списка группировки.
        /// </summary>
        private System.Windows.Forms.ToolStrip _groupsUpDownToolStrip;

        /// <summary>
        /// Кнопка вызова справки.
        /// </summary>
        private System.Windows.Forms.ToolStripButton _helpToolButton;

        /// <summary>
        /// Кнопка подъема этажа.
        /// </summary>
        private System.Windows.Forms.ToolStripButton _groupNameUpToolButton;

        /// <summary>
        /// Кнопка опускания этажа.
        /// </summary>
        private System.Windows.Forms.ToolStripButton _groupNameDownToolButton;

        /// <summary>
        /// Группа настройки расчета массы проема.
        /// </summary>
        private System.Windows.Forms.GroupBox groupBox2;

        /// <summary>
        /// Флажок заполнения столбца массы при создании спецификации.
        /// </summary>
        private System.Windows.Forms.CheckBox _fillMassColumnCheckBox;

        /// <summary>
        /// Кнопка опускания элемента в списке типов проемов.
        /// </summary>
        private System.Windows.Forms.ToolStripButton _openingTypeDownToolButton;

        /// <summary>
        /// Кнопка подъема элемента в списке типов проемов.
        /// </summary>
        private System.Windows.Forms.ToolStripButton _openingTypeUpToolButton;

        /// <summary>
        /// Панель упорядочения списка типов проемов спецификации.
        /// </summary>
        private System.Windows.Forms.ToolStrip _typesUpDownToolStrip;

        /// <summary>
        /// Заголовок элемента Список типов проемов для спецификации.
        /// </summary>
        private System.Windows.Forms.Label label1;

        /// <summary>
        /// Заголовок элемента Список позиций для спецификации.
        /// </summary>
        private System.Windows.Forms.Label label2;

        /// <summary>
        /// Панель размещения радио-кнопок выбора стиля группировки.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;

        /// <summary>
        /// Панель размещения нижней панели инструментов и кнопок подтверждения и отмены диалога.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;

        /// <summary>
        /// Панель инструментов для панели tableLayoutPanel3.
        /// </summary>
        private System.Windows.Forms.ToolStrip _bottomToolStrip;
        /// <summary>
        /// Maps each opening type to the floor names of its openings, ignoring case. Filled by
        /// Initialize and read by UpdateGroupsListBox.
        /// </summary>
        private readonly Dictionary<String, HashSet<String>> _floorNamesForOpeningTypes = new Dictionary<String, HashSet<String>>();
        /// <summary>
        /// Maps each opening type to the front names of its openings, used when grouping by front.
        /// </summary>
        private readonly Dictionary<String, HashSet<String>> _frontNamesForOpeningTypes = new Dictionary<String, HashSet<String>>();
        /// <summary>
        /// Shared floor order: loaded from XML, grown by GetSortedIndex, reordered by
        /// GroupNameMoved and consulted by FloorComparer. One "digit" entry stands for every
        /// numeric floor name.
        /// </summary>
        private readonly List<string> _groupSortTemplateList = new List<string>();

        #endregion

        #region Pelvira Components

		/// <summary>
		/// Builds the same control tree and event wiring as the designer layout, but resolves
		/// resources through McCompResMan, so the application's culture is tried first with
		/// fallback. The constructor calls this before anything else touches the controls.
		/// </summary>
		private void McInitializeComponent()
		{
			System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

			OpeningsSpecificationSettingsForm.McCompResMan resources = new OpeningsSpecificationSettingsForm.McCompResMan(typeof(OpeningsSpecificationSettingsForm));
			this._groupsListBox = new System.Windows.Forms.ListBox();
			this._groupsUpDownToolStrip = new System.Windows.Forms.ToolStrip();
			this._groupNameDownToolButton = new System.Windows.Forms.ToolStripButton();
			this._groupNameUpToolButton = new System.Windows.Forms.ToolStripButton();
			this._typesUpDownToolStrip = new System.Windows.Forms.ToolStrip();
			this._openingTypeDownToolButton = new System.Windows.Forms.ToolStripButton();
			this._openingTypeUpToolButton = new System.Windows.Forms.ToolStripButton();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this._fillMassColumnCheckBox = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this._groupByFloorRadioButton = new System.Windows.Forms.RadioButton();
			this._groupByFrontRadioButton = new System.Windows.Forms.RadioButton();
			this.label2 = new System.Windows.Forms.Label();
			this._openingTypesListBox = new System.Windows.Forms.CheckedListBox();
			this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
			this._bottomToolStrip = new System.Windows.Forms.ToolStrip();
			this._helpToolButton = new System.Windows.Forms.ToolStripButton();
			this._cancelButton = new System.Windows.Forms.Button();
			this._okButton = new System.Windows.Forms.Button();
			this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			tableLayoutPanel1.SuspendLayout();
			this._groupsUpDownToolStrip.SuspendLayout();
			this._typesUpDownToolStrip.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.tableLayoutPanel3.SuspendLayout();
			this._bottomToolStrip.SuspendLayout();
			this.SuspendLayout();
			// tableLayoutPanel1
			// 
			resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
			tableLayoutPanel1.Controls.Add(this._groupsListBox, 2, 2);
			tableLayoutPanel1.Controls.Add(this._groupsUpDownToolStrip, 3, 1);
			tableLayoutPanel1.Controls.Add(this._typesUpDownToolStrip, 1, 1);
			tableLayoutPanel1.Controls.Add(this.groupBox2, 0, 0);
			tableLayoutPanel1.Controls.Add(this.label1, 0, 1);
			tableLayoutPanel1.Controls.Add(this.groupBox1, 2, 0);
			tableLayoutPanel1.Controls.Add(this.label2, 2, 1);
			tableLayoutPanel1.Controls.Add(this._openingTypesListBox, 0, 2);
			tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 3);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			// _groupsListBox
			this._groupsListBox.AllowDrop = true;
			tableLayoutPanel1.SetColumnSpan(this._groupsListBox, 2);
			resources.ApplyResources(this._groupsListBox, "_groupsListBox");
			this._groupsListBox.FormattingEnabled = true;
			this._groupsListBox.Name = "_groupsListBox";
			this._groupsListBox.DragDrop += new System.Windows.Forms.DragEventHandler(this.ListBox_DragDrop);
			this._groupsListBox.DragOver += new System.Windows.Forms.DragEventHandler(this.ListBox_DragOver);
			this._groupsListBox.DragLeave += new System.EventHandler(this.ListBox_DragLeave);
			this._groupsListBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ListBox_MouseDown);
			this._groupsListBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ListBox_MouseMove);
			// _groupsUpDownToolStrip
			resources.ApplyResources(this._groupsUpDownToolStrip, "_groupsUpDownToolStrip");
			this._groupsUpDownToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this._groupsUpDownToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._groupNameDownToolButton,
            this._groupNameUpToolButton});
			this._groupsUpDownToolStrip.Name = "_groupsUpDownToolStrip";
			this._groupsUpDownToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			// _groupNameDownToolButton
			this._groupNameDownToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this._groupNameDownToolButton, "_groupNameDownToolButton");
			this._groupNameDownToolButton.Name = "_groupNameDownToolButton";
			this._groupNameDownToolButton.Click += new System.EventHandler(this.GroupNameDownToolButton_Click);
			// _groupNameUpToolButton
			this._groupNameUpToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this._groupNameUpToolButton, "_groupNameUpToolButton");
			this._groupNameUpToolButton.Name = "_groupNameUpToolButton";
			this._groupNameUpToolButton.Click += new System.EventHandler(this.GroupNameUpToolButton_Click);
			// _typesUpDownToolStrip
			resources.ApplyResources(this._typesUpDownToolStrip, "_typesUpDownToolStrip");
			this._typesUpDownToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this._typesUpDownToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._openingTypeDownToolButton,
            this._openingTypeUpToolButton});
			this._typesUpDownToolStrip.Name = "_typesUpDownToolStrip";
			this._typesUpDownToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			// _openingTypeDownToolButton
			this._openingTypeDownToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this._openingTypeDownToolButton, "_openingTypeDownToolButton");
			this._openingTypeDownToolButton.Name = "_openingTypeDownToolButton";
			this._openingTypeDownToolButton.Click += new System.EventHandler(this.OpeningTypeDownToolButton_Click);
			// _openingTypeUpToolButton
			this._openingTypeUpToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this._openingTypeUpToolButton, "_openingTypeUpToolButton");
			this._openingTypeUpToolButton.Name = "_openingTypeUpToolButton";
			this._openingTypeUpToolButton.Click += new System.EventHandler(this.OpeningTypeUpToolButton_Click);
			// groupBox2
			resources.ApplyResources(this.groupBox2, "groupBox2");
			tableLayoutPanel1.SetColumnSpan(this.groupBox2, 2);
			this.groupBox2.Controls.Add(this._fillMassColumnCheckBox);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// _fillMassColumnCheckBox
			resources.ApplyResources(this._fillMassColumnCheckBox, "_fillMassColumnCheckBox");
			this._fillMassColumnCheckBox.Name = "_fillMassColumnCheckBox";
			this._fillMassColumnCheckBox.UseVisualStyleBackColor = true;
			// label1
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// groupBox1
			resources.ApplyResources(this.groupBox1, "groupBox1");
			tableLayoutPanel1.SetColumnSpan(this.groupBox1, 2);
			this.groupBox1.Controls.Add(this.tableLayoutPanel2);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// tableLayoutPanel2
			resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
			this.tableLayoutPanel2.Controls.Add(this._groupByFloorRadioButton, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this._groupByFrontRadioButton, 1, 0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			// _groupByFloorRadioButton
			resources.ApplyResources(this._groupByFloorRadioButton, "_groupByFloorRadioButton");
			this._groupByFloorRadioButton.Checked = true;
			this._groupByFloorRadioButton.Name = "_groupByFloorRadioButton";
			this._groupByFloorRadioButton.TabStop = true;
			this._groupByFloorRadioButton.UseVisualStyleBackColor = true;
			this._groupByFloorRadioButton.CheckedChanged += new System.EventHandler(this.GroupByRadioButton_CheckedChanged);
			// _groupByFrontRadioButton
			resources.ApplyResources(this._groupByFrontRadioButton, "_groupByFrontRadioButton");
			this._groupByFrontRadioButton.Name = "_groupByFrontRadioButton";
			this._groupByFrontRadioButton.UseVisualStyleBackColor = true;
			this._groupByFrontRadioButton.CheckedChanged += new System.EventHandler(this.GroupByRadioButton_CheckedChanged);
			// label2
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// _openingTypesListBox
			this._openingTypesListBox.AllowDrop = true;
			this._openingTypesListBox.CheckOnClick = true;
			tableLayoutPanel1.SetColumnSpan(this._openingTypesListBox, 2);
			resources.ApplyResources(this._openingTypesListBox, "_openingTypesListBox");
			this._openingTypesListBox.FormattingEnabled = true;
			this._openingTypesListBox.Name = "_openingTypesListBox";
			this._openingTypesListBox.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.OpeningTypesListBox_ItemCheck);
			this._openingTypesListBox.DragDrop += new System.Windows.Forms.DragEventHandler(this.ListBox_DragDrop);
			this._openingTypesListBox.DragOver += new System.Windows.Forms.DragEventHandler(this.ListBox_DragOver);
			this._openingTypesListBox.DragLeave += new System.EventHandler(this.ListBox_DragLeave);
			this._openingTypesListBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ListBox_MouseDown);
			this._openingTypesListBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ListBox_MouseMove);
			// tableLayoutPanel3
			resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
			tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel3, 5);
			this.tableLayoutPanel3.Controls.Add(this._bottomToolStrip, 0, 0);
			this.tableLayoutPanel3.Controls.Add(this._cancelButton, 2, 0);
			this.tableLayoutPanel3.Controls.Add(this._okButton, 1, 0);
			this.tableLayoutPanel3.Name = "tableLayoutPanel3";
			// _bottomToolStrip
			resources.ApplyResources(this._bottomToolStrip, "_bottomToolStrip");
			this._bottomToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this._bottomToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._helpToolButton});
			this._bottomToolStrip.Name = "_bottomToolStrip";
			this._bottomToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			// _helpToolButton
			this._helpToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this._helpToolButton, "_helpToolButton");
			this._helpToolButton.Name = "_helpToolButton";
			this._helpToolButton.Click += new System.EventHandler(this.HelpToolButton_Click);
			// _cancelButton
			resources.ApplyResources(this._cancelButton, "_cancelButton");
			this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.UseVisualStyleBackColor = true;
			// _okButton
			resources.ApplyResources(this._okButton, "_okButton");
			this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._okButton.Name = "_okButton";
			this._okButton.UseVisualStyleBackColor = true;
			// dataGridViewTextBoxColumn1
			this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.dataGridViewTextBoxColumn1.FillWeight = 200F;
			resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
			this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
			this.dataGridViewTextBoxColumn1.ReadOnly = true;
			// dataGridViewTextBoxColumn2
			this.dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.dataGridViewTextBoxColumn2.FillWeight = 30F;
			resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
			this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
			// OpeningsSpecificationSettingsForm
			this.AcceptButton = this._okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._cancelButton;
			this.Controls.Add(tableLayoutPanel1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OpeningsSpecificationSettingsForm";
			this.ShowInTaskbar = false;
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			this._groupsUpDownToolStrip.ResumeLayout(false);
			this._groupsUpDownToolStrip.PerformLayout();
			this._typesUpDownToolStrip.ResumeLayout(false);
			this._typesUpDownToolStrip.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.tableLayoutPanel3.ResumeLayout(false);
			this.tableLayoutPanel3.PerformLayout();
			this._bottomToolStrip.ResumeLayout(false);
			this._bottomToolStrip.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		#region Private Classes McCompResMan

		/// <summary>
		/// Стандартный ResourceManager выдает только локализованные ресурсы. Лишь в случае их отсутствия возвращается ресурс по умолчанию.
		/// Данный класс служит для опроса сначала локализованных ресурсов, а если их нет, возвращает ресурсы по умолчанию.
		/// </summary>
		private class McCompResMan : System.ComponentModel.ComponentResourceManager
		{
			/// <summary>
			/// The culture is read from the application context on every access, not cached.
			/// </summary>
			private System.Globalization.CultureInfo Culture
			{
				get { return Pelvira.AplicationServices.McContext.GetCulture(); }
			}

			public McCompResMan(Type t)
				: base(t)
			{
			}

			/// <summary>
			/// The application culture is tried first. Only if that call throws does the lookup
			/// fall back to the default, thread-culture lookup.
			/// </summary>
			public override object GetObject(string name)
			{
				try
				{
					return base.GetObject(name, Culture);
				}
				catch
				{
				}

				return base.GetObject(name);
			}

			/// <summary>
			/// Same fallback pattern for streams: the application culture first, then the default
			/// lookup when that throws.
			/// </summary>
			public UnmanagedMemoryStream GetStream(string name)
			{
				try
				{
					return base.GetStream(name, Culture);
				}
				catch
				{
				}

				return base.GetStream(name);
			}

			/// <summary>
			/// Same fallback for strings. A missing entry that does not throw is returned as is,
			/// without falling back.
			/// </summary>
			public override string GetString(string name)
			{
				try
				{
					return base.GetString(name, Culture);
				}
				catch
				{
				}

				return base.GetString(name);
			}

			/// <summary>
			/// The culture argument is ignored. The application culture is used first, then the
			/// invariant culture, and if both fail the control keeps its current values and no
			/// error is raised.
			/// </summary>
			public override void ApplyResources(Object value, string objectName, System.Globalization.CultureInfo culture)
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
					catch
					{}
				}
			}

		}

		#endregion

		#region Pelvira Fields

        /// <summary>
        /// Для возможности изменения размеров диалога управления настройками создания спецификации проемов.
        /// </summary>
        private Pelvira.WinForms.RealModify _realModify = null;

        #endregion

        #region Fastener

        /// <summary>
        /// Payload carried through DoDragDrop. It holds the dragged item's index and the name of
        /// the list it came from.
        /// </summary>
        private struct ListBoxItemDragDropData
        {
            public int DragedItemIndex;
            public String SourceListBoxName;
        }

        #endregion

        #region Events

        /// <summary>
        /// The separator and pick button exist only while OpeningsSelected has at least one
        /// handler.
        /// </summary>
        private ToolStripSeparator _toolButtonsSeparator;
        private ToolStripButton _specifyOpeningsToolButton;
        /// <summary>
        /// Set only while Initialize fills the types list.
        /// </summary>
        private bool _initialization = false;

        /// <summary>
        /// Backing delegate for the custom add and remove of OpeningsSelected.
        /// </summary>
        private EventHandler<OpeningsSelectedEventArgs> _openingsSelected = null;

        /// <summary>
        /// Точка курсора при начале перетаскивания.
        /// </summary>
        private Point _startDragPoint;
        /// <summary>
        /// The insertion index where the target line is currently drawn, or -1 when no line is
        /// shown.
        /// </summary>
        private int _iDropPosition = -1;

        #endregion
	}
}
