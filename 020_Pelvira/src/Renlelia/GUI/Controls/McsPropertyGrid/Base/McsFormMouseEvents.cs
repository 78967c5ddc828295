using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Renlelia.GUI.Controls.McsPropertyGrid.Base
{
    /// <summary>
    /// Класс поведения элементов для PropertyGrid
    /// </summary>
    public class McsVirtualControlsGridRow : GridItem
    {
        /// <summary>
        /// Делегат события имени EventHandler с событиями sender и e
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        public delegate void EventHandler(object sender, EventArgs e);
        /// <summary>
        /// Делегат события нажатия мыши MouseDownEventHandler
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        public delegate void MouseDownEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Делегат события отжатия мыши MouseUpEventHandler
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        public delegate void MouseUpEventHandler(object sender, EventArgs e);
        //начало тегов
        /// <summary>
        /// Тег - родительский грид
        /// </summary>
        private McsPropertyGrid _parentGrid;
        /// <summary>
        /// Тег - контрол
        /// </summary>
        private Control _control;
        /// <summary>
        /// Тег - заголовок
        /// </summary>
        private Control _header;
        /// <summary>
        /// Тег - редактор
        /// </summary>
        private Secondary.McPropertyEditor _editor;
        /// <summary>
        /// Тег - дескрипторы
        /// </summary>
        private PropertyDescriptor[] _properties;
        /// <summary>
        /// Тег - номер активного свойства
        /// </summary>
        private int _activeProperty;
        /// <summary>
        /// Тег - родительский ряд
        /// </summary>
        private McsVirtualControlsGridRow _parentRow;
        /// <summary>
        /// Тег - левая часть без расширения
        /// </summary>
        private int _leftPartNotExt;
        /// <summary>
        /// Тег - правая часть
        /// </summary>
        private int _rightPart;
        /// <summary>
        /// Тег - максимальная высота обоих контролов
        /// </summary>
        private int _maxHeghtOfBothControls;
        /// <summary>
        /// Тег - начало ОХ
        /// </summary>
        private int _startX;
        /// <summary>
        /// Тег - начало ОУ
        /// </summary>
        private int _startY;
        /// <summary>
        /// Тег - ширина левого пространства до котрола
        /// </summary>
        private int _leftSpacingBeforeControls = 3;
        /// <summary>
        /// Тег - ширина правого пространства до котрола
        /// </summary>
        private int _rightSpacingBeforeControls = 3;
        /// <summary>
        /// Тег - ширина среднего пространства до котрола
        /// </summary>
        private int _middleSpacingBeforeControls = 3;
        /// <summary>
        /// Тег - ширина верхнего пространства до котрола
        /// </summary>
        private int _topSpacingBeforeControls = 2;
        /// <summary>
        /// Тег - ширина нижнего пространства до котрола
        /// </summary>
        private int _bottomSpacingBeforeControls = 2;
        /// <summary>
        /// Тег - ширина зоны расширения 
        /// </summary>
        private int _extendingZone = 10;
        /// <summary>
        /// Тег - ширина вложенной зоны
        /// </summary>
        private int _nestedZone = 5;
        /// <summary>
        /// Тег - вложенность
        /// </summary>
        private int _nestedLevel;
        /// <summary>
        /// Тег - есть ли дочерние элементы
        /// </summary>
        private bool _hasChilds;
        /// <summary>
        /// Тег - открыт ли
        /// </summary>
        private bool _opened;
        /// <summary>
        /// Тег - перо - перекрестье
        /// </summary>
        private Pen _penCross;
        /// <summary>
        /// Тег - перо для вложенных зон
        /// </summary>
        private Pen _nestedZonePen;
        /// <summary>
        /// Свойства
        /// </summary>
        private object[] _propertyOwners;
        /// <summary>
        /// Тег - активен ли
        /// </summary>
        private bool _isActive;
        /// <summary>
        /// Тег - цвет ряда
        /// </summary>
        private Color _rowColor;
        /// <summary>
        /// Тег - индекс строки
        /// </summary>
        private int _index;
        /// <summary>
        /// Тег - не скрывать ли контрол
        /// </summary>
        private bool _doNotHideControl;
        /// <summary>
        /// Тег - дочерние ряды
        /// </summary>
        internal List<McsVirtualControlsGridRow> _childs;
        /// <summary>
        /// Цвет неактивного ряда
        /// </summary>
        private Brush _unactiveBrush = Brushes.Black;
        /// <summary>
        /// Ширина системной границы
        /// </summary>
        private int _borderWidth;
        /// <summary>
        /// Индекс имени свойства типа ImageIndex
        /// </summary>
        private int _imageIndex = -1;
        //конец тегов
        //начало конструкторов
        /// <summary>
        /// Конструктор для класса McsVirtualControlsGridRow
        /// </summary>
        /// <param name="startX">Начало ОХ</param>
        /// <param name="startY">Начало ОУ</param>
        /// <param name="widthLeftPart">Ширина левой части</param>
        /// <param name="widthRightPart">Ширина правой части</param>
        /// <param name="editor">Редактор</param>
        /// <param name="header">Заголовок</param>
        /// <param name="properties">Свойства</param>
        /// <param name="parentRow">Родительский ряд</param>
        /// <param name="nestedLevel">Уровень вложенности</param>
        /// <param name="hasChilds">Есть ли потомки</param>
        /// <param name="propertyOwners">Объекты</param>
        /// <param name="rowColor">Цвет ряда</param>
        /// <param name="index">Индекс</param>
        /// <param name="editorIndex">Индекс редактора</param>
        public McsVirtualControlsGridRow(int startX, int startY, int widthLeftPart, int widthRightPart, Secondary.McPropertyEditor editor, Control header, PropertyDescriptor[] properties, McsVirtualControlsGridRow parentRow, int nestedLevel, bool hasChilds, object[] propertyOwners, Color rowColor, int index, int editorIndex)
        {
            // The row keeps references to the editor's target control and the header; it
            // positions, shows, hides and hooks events on them, so they must not be shared with
            // another row.
            _parentRow = parentRow;
            _hasChilds = hasChilds;
            _editor = editor;
            _control = editor.TargetControl;
            _header = header;
            _properties = properties;
            _index = index;
            _startX = startX;
            _startY = startY;
            // The extending zone (10 px, the expand box column) is taken off the left width first;
            // every later left-side sum adds it back explicitly. For example, a left part of 150
            // leaves 140 here.
            widthLeftPart = widthLeftPart - _extendingZone;
            _leftPartNotExt = widthLeftPart;
            _rightPart = widthRightPart;
            _nestedLevel = nestedLevel;
            _penCross = Pens.Black;
            _nestedZonePen = Pens.LightGray;
            _childs = new List<McsVirtualControlsGridRow>();
            _propertyOwners = propertyOwners;
            _isActive = false;
            _rowColor = rowColor;
            // editorIndex must be a valid index into both propertyOwners and properties; the
            // arrays are read at the same index, so they must be parallel.
            object owner = _propertyOwners[editorIndex];
            var descriptor = _properties[editorIndex];
            // Checkbox values, rich text and drop-downs stay visible when the row is inactive;
            // other controls are hidden and their value is painted as text by DrawRow instead.
            _doNotHideControl = descriptor.PropertyType == typeof(bool) ||
                  _editor.TargetControl is RichTextBox || _editor.TargetControl is Secondary.McsDropDown;

            var isReadOnly = Secondary.McsPropertyManager.IsReadOnly(_properties);
            if (isReadOnly)
            {
                _unactiveBrush = Brushes.Gray;
            }

            //устанавливаем заголовочный контрол
            if (descriptor.DisplayName.ToString() != "")
                _header.Text = descriptor.DisplayName;
            else
                _header.Text = descriptor.Name;
            //устанавливаем ширину левого заголовочного контрола в виде лейбла
            _header.Left = startX + _extendingZone + _leftSpacingBeforeControls + _nestedLevel * _nestedZone;
            _header.Top = startY + _topSpacingBeforeControls;
            // Nesting indentation is taken from the header width, so the value column keeps the
            // same left edge at every level.
            _header.Width = widthLeftPart - _leftSpacingBeforeControls - _middleSpacingBeforeControls - _nestedLevel * _nestedZone;
            if (_header is CheckBox || _header is Label)
                _header.Height = McsPropertyGrid._standartHeaderHeight - _topSpacingBeforeControls - _bottomSpacingBeforeControls;
            _header.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            if (_header is CheckBox)
            {
                CheckBox checkBox = (CheckBox)_header;
                // AutoCheck is off so that a click on the caption text does not toggle the box;
                // toggling is done only in headerChecked_MouseDown, for clicks left of x = 20.
                checkBox.AutoCheck = false;
                checkBox.Paint += header_Paint;
            }

            //устанавливаем контрол находящийся в правой части
            int standartHeight = McsPropertyGrid._standartControlHeight - _topSpacingBeforeControls - _bottomSpacingBeforeControls;

            // The middle spacing is added twice plus 3 px, so the control sits slightly right of
            // the middle divider drawn in DrawRow. Split and SetActive recompute this position
            // without the extra 3.
            _control.Left = _header.Left + _header.Width + _middleSpacingBeforeControls + _middleSpacingBeforeControls +3;
            _control.Top = startY + _topSpacingBeforeControls;
            _control.Width = widthRightPart - _middleSpacingBeforeControls - _rightSpacingBeforeControls;
            if (_control is CheckBox || _control is TextBoxBase || _control is ComboBox ||
                _control is Label || _control is Button || _control is Secondary.EditBoxWithButton || _control is Secondary.McsDropDown)
            {
                // Setting Height may be refused by the control, for example a single-line TextBox
                // or a ComboBox that fixes its own height. The check below reads back the real
                // height.
                _control.Height = standartHeight + _bottomSpacingBeforeControls;
                if (_control.Height < standartHeight)
                {
                    // When the control ends up shorter than the standard height, the spare pixels
                    // are split between top and bottom padding. For example, a spare of 5 gives
                    // top 2 and bottom 3.
                    int space = standartHeight - _control.Height;
                    _topSpacingBeforeControls = space / 2;
                    _bottomSpacingBeforeControls = space / 2;

                    if ((space & 1) != 0) //если нечётный забил
                        _bottomSpacingBeforeControls = _bottomSpacingBeforeControls + 1;
                }
            }

            // This does nothing until ParentGrid is set. The ParentGrid setter calls it again, so
            // the image offset is applied at that point.
            MoveControlForImage();
            _control.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            //устанавливаем свойство активности на заголовочный и правый контрол
            _header.Enabled = !isReadOnly;
            _control.Enabled = !isReadOnly;

            //устанавливаем мышиные события на заголовок и контрол
            _header.MouseDown += row_MouseDown;
            _header.MouseUp += row_MouseUp;
            _control.MouseUp += row_MouseUp;
            if (_header is CheckBox)
            {
                _header.MouseDown += headerChecked_MouseDown;
            }
            // Only controls that stay visible forward MouseDown; hidden controls are only shown
            // after the row has been selected.
            if (_doNotHideControl) 
                _control.MouseDown += row_MouseDown;

            _maxHeghtOfBothControls = standartHeight;

            //управление закрывается (когда строится - все закрыты)
            SetVisible(false);
            _opened = false;

            if (!(_control is Label)) // для справки не работает
            {
                try
                {
                    // System metric 45 is read as the border width; it shifts the painted value
                    // text so it lines up with the live control's text. A failure falls back to 0.
                    _borderWidth = NativeMethods.GetSystemMetrics(45);
                }
                catch (Exception)
                {
                    _borderWidth = 0;
                }
            }

            // A tooltip with the full caption helps when the header is too narrow for its text.
            // The text is captured here, so later changes to the caption are not reflected.
            ToolTip headerTip = new ToolTip();
            headerTip.AutoPopDelay = 5000;
            headerTip.InitialDelay = 1000;
            headerTip.ReshowDelay = 500;
            headerTip.ShowAlways = true;
            headerTip.SetToolTip(_header, _header.Text);
        }
        //конец конструкторов

        //начало частных свойств
        /// <summary>
        /// Свойство - контрол
        /// </summary>
        public Control Control
        {
            get { return _control; }
        }

        /// <summary>
        /// Свойство - индекс строки
        /// </summary>
        public int Index
        {
            get { return _index; }
        }
        /// <summary>
        /// Свойство - наличия картинки (индекса)
        /// </summary>
        public bool HasImage
        {
            get { return -1 != _imageIndex; }
        }
        /// <summary>
        /// Свойства - индекса картинки для отображения
        /// </summary>
        public int ImageIndex
        {
            get { return _imageIndex; }
        }
        //конец частных свойств
        //начало свойств
        /// <summary>
        /// Свойство - родительский грид
        /// </summary>
        public McsPropertyGrid ParentGrid
        {
            get { return _parentGrid; }
            set
            {
                _parentGrid = value;
                MoveControlForImage();
            }
        }
        /// <summary>
        /// Свойство - расширения
        /// </summary>
        public override bool Expandable
        {
            get { return HasChilds(); }
        }
        /// <summary>
        /// Свойство - элемента сетки
        /// </summary>
        public override GridItemCollection GridItems
        {
            // This row does not expose children through GridItems; its children are kept in
            // _childs.
            get { return null; }
        }
        /// <summary>
        /// Свойство - типа элемента сетки
        /// </summary>
        public override GridItemType GridItemType
        {
            get { return GridItemType.Property; }
        }
        /// <summary>
        /// Свойство - метки
        /// </summary>
        public override string Label
        {
            get { return _header.Text; }
        }
        /// <summary>
        /// Свойство - родителя
        /// </summary>
        public override GridItem Parent
        {
            get { return _parentRow; }
        }
        /// <summary>
        /// Свойство - дескриптора
        /// </summary>
        public override PropertyDescriptor PropertyDescriptor
        {
            // This uses whichever index was last set by GetRowWithActiveProperty, and 0 before
            // that call.
            get { return _properties[_activeProperty]; }
        }
        /// <summary>
        /// Свойство - объекта
        /// </summary>
        public object PropertyOwner
        {
            get { return _propertyOwners[_activeProperty]; }
        }
        /// <summary>
        /// Свойство - значения
        /// </summary>
        public override object Value
        {
            get
            {
                var owner = _propertyOwners[_activeProperty];
                return _properties[_activeProperty].GetValue(owner);
            }
        }
        //конец свойств
        //начало публичных функций
        /// <summary>
        /// Функция запуска события выделения
        /// </summary>
        public override bool Select()
        {
            // Select raises the same event as a mouse press on the row, so the grid handles both
            // paths in one place.
            OnMouseDownEvent(EventArgs.Empty);
            return true;
        }
        
        /// <summary>
        /// Функция установки левой и правой части
        /// </summary>
        /// <param name="newLeftPart">Новая левая часть</param>
        /// <param name="newRightPart">Новая правая часть</param>
        public void Split(int newLeftPart, int newRightPart)
        {
            _leftPartNotExt = newLeftPart - _extendingZone;
            _rightPart = newRightPart;
            // This must stay the same as the constructor's header width formula, or the header and
            // the divider line drift apart after a resize.
            int newLeftWidth = _leftPartNotExt - _leftSpacingBeforeControls - _middleSpacingBeforeControls - _nestedLevel * _nestedZone;
            _header.Width = newLeftWidth;
            // Hidden controls are not repositioned here; SetActive positions them when it shows
            // them.
            if (_control.Visible)
            {
                _control.Width = _rightPart - _middleSpacingBeforeControls - _rightSpacingBeforeControls;
                _control.Left = _startX + _extendingZone + _leftSpacingBeforeControls + _nestedLevel * _nestedZone + //левая часть
                    newLeftWidth + _middleSpacingBeforeControls + _middleSpacingBeforeControls;
                _control.Top = _startY + _topSpacingBeforeControls;
                MoveControlForImage();
            }
        }
        /// <summary>
        /// Функция установки позиций по ОХ и ОУ
        /// </summary>
        /// <param name="x">ОХ</param>
        /// <param name="y">ОУ</param>
        public void SetXY(int x, int y)
        {
            // The image offset is queried again only on a horizontal move; a vertical move shifts
            // everything by the same delta.
            bool newX = _startX != x;
            _control.Left = _control.Left - (_startX - x);
            _control.Top = _control.Top - (_startY - y);
            _header.Left = _header.Left - (_startX - x);
            _header.Top = _header.Top - (_startY - y);
            _startX = x;
            _startY = y;
            if (newX)
            {
                _control.Width = _rightPart - _middleSpacingBeforeControls - _rightSpacingBeforeControls;
                _control.Left = _startX + _extendingZone + _leftSpacingBeforeControls + _nestedLevel * _nestedZone + //левая часть
                    _header.Width + _middleSpacingBeforeControls + _middleSpacingBeforeControls;
                MoveControlForImage();
            }
        }
        /// <summary>
        /// Функция перемещения контрола для изображения
        /// </summary>
        protected bool MoveControlForImage()
        {
            // The image index is left unchanged when there is no grid or no image list, so
            // HasImage keeps its earlier value.
            if (null == _parentGrid)
                return false;
            if (null == _parentGrid.ImageList)
                return false;
            _imageIndex = -1;
            _parentGrid.OnImageIndexQuery(this, ref _imageIndex);
            if (-1 != _imageIndex)
            {
                // The control moves right by the image width and shrinks by the same amount, so
                // its right edge stays where it was. This runs on every call, so it must only
                // follow a fresh position reset; otherwise the shift builds up.
                _control.Left = _control.Left + _parentGrid.ImageList.ImageSize.Width;
                _control.Width = _control.Width - _parentGrid.ImageList.ImageSize.Width;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Функция установки состояния открыт всем потомкам
        /// </summary>
        /// <param name="isOpened">Открыты ли потомки</param>
        public void SetChildsOpened(bool isOpened)
        {
            for (var i = 0; i < _childs.Count; i++)
            {
                //isOpened - проверка окрыт ли элемент
                _childs[i].SetOpened(isOpened);
            }
        }
        /// <summary>
        /// Функция установки состояния открыт
        /// </summary>
        /// <param name="opened">Переменная - окрыт ли</param>
        public void SetOpened(bool opened)
        {
            _opened = opened;
            // Changing a row's open state always collapses all of its descendants, whether it is
            // being opened or closed.
            SetChildsOpened(false);
        }
        /// <summary>
        /// Функция установки видимости заголовочного контрола
        /// </summary>
        /// <param name="isRowVisible">Переменная видимости ряда</param>
        public void SetVisible(bool isRowVisible)
        {
            //если нужна видимость
            if (isRowVisible)
            {
                _header.Show();
                if (_doNotHideControl)
                    _control.Show();
                else _control.Hide();
                // An active row always shows its control, even a type that would otherwise be
                // hidden.
                if (_isActive) 
                    _control.Show();
            }
            else
            { 
                _header.Hide();
                _control.Hide();
            }

            // Children are always hidden here, whatever isRowVisible is; the grid has to show the
            // rows of an opened parent itself.
            for (var i = 0; i < _childs.Count; i++)
            {
                 _childs[i].SetVisible(false);
            } 
        }
        /// <summary>
        /// Функция установки активности объекта
        /// </summary>
        /// <param name="isActive">Переменная активности</param>
        public void SetActive(bool isActive)
        {
            _isActive = isActive;
            if (isActive)
            {
                _control.Show();
                _control.Width = _rightPart - _middleSpacingBeforeControls - _rightSpacingBeforeControls;
                _control.Left = _startX + _extendingZone + _leftSpacingBeforeControls + _nestedLevel * _nestedZone + //левая часть
                _header.Width + _middleSpacingBeforeControls + _middleSpacingBeforeControls;
                _control.Top = _startY + _topSpacingBeforeControls;
                MoveControlForImage();
                // The control is repositioned before MoveControlForImage and before focus, because
                // the image shift assumes a freshly computed Left.
                _control.Focus(); 
            }
            else
            {
                if (_doNotHideControl) 
                    _control.Show();
                else _control.Hide();
            }
        }
        /// <summary>
        /// Функция установки состояния проверено для заголовка
        /// </summary>
        /// <param name="checkedState">Переменная проверенного состояния</param>
        public void SetChecked(bool checkedState)
        {
            if (_header is CheckBox)
            {
                ((CheckBox)_header).Checked = checkedState;
            }
        }
        //конец публичных функций
        //начало функций для получения
        /// <summary>
        /// Функция получения позиции по ОХ
        /// </summary>
        public int GetX()
        {
            return _startX;
        }
        /// <summary>
        /// Функция получения позиции по ОУ
        /// </summary>
        public int GetY()
        {
            return _startY;
        }
        /// <summary>
        /// Функция получения контрола
        /// </summary>
        public Control GetControl()
        {
            return _control;
        }
        /// <summary>
        /// Функция получения заголовка
        /// </summary>
        public Control GetHeader()
        {
            return _header;
        }
        /// <summary>
        /// Функция получения дескриптоов
        /// </summary>
        public PropertyDescriptor[] GetProperties()
        {
            return _properties;
        }
        /// <summary>
        /// Функция получения объектов
        /// </summary>
        public object[] GetPropertyOwners()
        {
            return _propertyOwners;
        }
        /// <summary>
        /// Функция получения ряда с активным свойством
        /// </summary>
        /// <param name="activeProperty">Активное свойство</param>
        public McsVirtualControlsGridRow GetRowWithActiveProperty(int activeProperty)
        {
            // This changes shared state: the returned row is the same instance, and its
            // PropertyDescriptor, PropertyOwner and Value now read at this index.
            _activeProperty = activeProperty;
            return this;
        }
        /// <summary>
        /// Функция получения ширины
        /// </summary>
        public int GetWidth()
        {
            // The middle spacing appears twice, matching the doubled spacing used to place the
            // control.
            return _extendingZone + _leftSpacingBeforeControls + _middleSpacingBeforeControls + _rightSpacingBeforeControls
                + _header.Width + _control.Width + _nestedLevel * _nestedZone + _middleSpacingBeforeControls;
        }
        /// <summary>
        /// Функция получения высоты
        /// </summary>
        public int GetHeight()
        {
            return _topSpacingBeforeControls + _bottomSpacingBeforeControls + _maxHeghtOfBothControls;
        }
        /// <summary>
        /// Функция получения вложенности
        /// </summary>
        public int GetNestedLevel()
        {
            return _nestedLevel;
        }
        /// <summary>
        /// Функция получения состояния открыт
        /// </summary>
        public bool IsOpened()
        {
            return _opened;
        }
        /// <summary>
        /// Функция есть потомков
        /// </summary>
        public bool HasChilds()
        {
            return _hasChilds;
        }
        /// <summary>
        /// Функция получения состояния видимый
        /// </summary>
        public bool IsVisible()
        {
            return _header.Visible;
        }
        /// <summary>
        /// Функция получения родительского ряда
        /// </summary>
        public McsVirtualControlsGridRow GetParentRow()
        {
            return _parentRow;
        }
        /// <summary>
        /// Функция получения состояния активный
        /// </summary>
        public bool IsActive()
        {
            return _isActive;
        }
        /// <summary>
        /// Функция поулчения редактора
        /// </summary>
        public Secondary.McPropertyEditor GetEditor()
        {
            return _editor;
        }
        /// <summary>
        /// Функция проверки, отмечен ли заголовок
        /// </summary>
        public bool IsChecked()
        {
            return _header is CheckBox && ((CheckBox)_header).Checked;
        }
        //конец функций для получения
        //начало функции рисования
        /// <summary>
        /// Функция рисования ряда
        /// </summary>
        /// <param name="e">Графика</param>
        /// <param name="pen">Перо обычной области</param>
        /// <param name="drawUpLefRight">Рисовать вверху слева и справа?</param>
        /// <param name="penMiddleLine">Перо средней линии</param>
        /// <param name="extendingZoneBackBrush">Заполнение фона внутренней зоны</param>
        /// <param name="activeRowBrush">Кисть активного ряда</param>
        /// <param name="activeRowColor">Цвет активного ряда</param>
        /// <param name="ImageList">Список изображений</param>
        public void DrawRow(Graphics e, Pen pen, bool drawUpLefRight, Pen penMiddleLine, Brush extendingZoneBackBrush, Brush activeRowBrush, Color activeRowColor, ImageList ImageList)
        {
            //опредление размеров области рисования
            int width = GetWidth();
            int height = GetHeight();

            int textAriaXCoord = _startX + _extendingZone + _leftSpacingBeforeControls + _nestedLevel * _nestedZone + //левая часть
            _header.Width + _middleSpacingBeforeControls + _middleSpacingBeforeControls - _borderWidth;
            int textAriaYCoord = _startY + _topSpacingBeforeControls + _editor.GetTextAriaYCoord();

            //если ряд активный - закрашиваем под курсор
            if (_isActive)
            {
                //закрашивание активного ряда
                e.FillRectangle(activeRowBrush, _startX + _extendingZone, _startY, //начало 
                _leftSpacingBeforeControls + _header.Width + _middleSpacingBeforeControls + _nestedLevel * _nestedZone, height);

                _header.BackColor = activeRowColor;
                if (ImageList != null)
                {
                    _imageIndex = -1;
                    _parentGrid.OnImageIndexQuery(this, ref _imageIndex);
                    if (-1 != _imageIndex)
                    {
                        var pt = Point.Empty;
                        pt.X = textAriaXCoord;
                        pt.Y = textAriaYCoord;
                        ImageList.Draw(e, pt, _imageIndex);
                        textAriaXCoord = pt.X + ImageList.ImageSize.Width;
                    }
                }
            }
            else
            {
                _header.BackColor = _rowColor;

                //получаем значение из редактора контрола в строку
                string value = _editor.GetValueAsString();
                
                // A null value means the selected owners hold different values; the "undefined"
                // text is painted in gray.
                if (value == null) //не определено значение, для всех
                {
                    e.DrawString(Brilelio.Properties.Resources.mcsPrpGrid_Undefined_str, _control.Font,
                        Brushes.Gray, textAriaXCoord, textAriaYCoord);
                }
                else
                {
                    if (ImageList != null)
                    {
                        _imageIndex = -1;
                        _parentGrid.OnImageIndexQuery(this, ref _imageIndex);
                        if (-1 != _imageIndex)
                        {
                            var pt = Point.Empty;
                            pt.X = textAriaXCoord;
                            pt.Y = textAriaYCoord;
                            ImageList.Draw(e, pt, _imageIndex);
                            textAriaXCoord = pt.X + ImageList.ImageSize.Width;
                        }
                    }

                    // Special drawing for EntityComboBox.
                    if (!_doNotHideControl)
                    {
                        var done = false;
                        if (_editor is Secondary.ComboBoxMcsPropertyEditor)
                        {
                            var cb = (_editor as Secondary.ComboBoxMcsPropertyEditor).TargetControl as Secondary.McEntityComboBox;
                            if (cb != null)
                            {
                                var rect = new Rectangle(textAriaXCoord + 5, textAriaYCoord + 3, width, height);
                                var args = new DrawItemEventArgs(e, _control.Font, rect, cb.SelectedIndex,
                                    DrawItemState.Default, _header.ForeColor, _header.BackColor);
                                // An entity combo box paints its selected item itself, so an
                                // inactive row looks the same as the open drop-down.
                                cb.DrawItem(args);
                                done = true;
                            }

                        }
                        if (!done)
                            e.DrawString(value, _control.Font, _unactiveBrush, textAriaXCoord,
                                textAriaYCoord);
                    }
                }

            }


            //если режим рисования вверх лево право
            if (drawUpLefRight)
            {
                //для схемы
                //верхняя часть
                e.DrawLine(pen, _startX, _startY, _startX + width, _startY);
                //левая часть
                e.DrawLine(pen, _startX, _startY, _startX, _startY + height);
                //правая часть
                e.DrawLine(pen, _startX + width, _startY, _startX + width, _startY + height);
            }

            //нижняя часть
            e.DrawLine(pen, _startX, _startY + height, _startX + width, _startY + height);
            //для всей схемы
            //левая внутренняя часть
            e.DrawLine(pen, _startX + _extendingZone, _startY, _startX + _extendingZone, _startY + height);
            e.DrawLine(penMiddleLine, _startX + _extendingZone + _leftSpacingBeforeControls + _header.Width + _middleSpacingBeforeControls +
                _nestedLevel * _nestedZone,
                _startY, _startX + _extendingZone + _leftSpacingBeforeControls + _header.Width + _middleSpacingBeforeControls +
                _nestedLevel * _nestedZone,
                _startY + height);

            //рисовать фоном левую верхнюю зону
            e.FillRectangle(extendingZoneBackBrush, _startX, _startY, //левая верхняя координата
                _extendingZone, //ширина
                height);//высота

            //если уровень не 0 - рисовать вложенность
            if (_nestedLevel > 0)
            {
                e.DrawLine(_nestedZonePen,
                    _startX + _extendingZone + 3, _startY + height / 2,
                    _extendingZone + _nestedLevel + _nestedZone * _nestedLevel, _startY + height / 2);
            }
            //если есть дочерние элементы
            if (_hasChilds)
            {
                //если он открыт - то рисуем только горизонталь
                if (!_opened)
                {
                    //вертикаль
                    e.DrawLine(_penCross, _startX + 5, _startY + 3, _startX + 5, _startY + 7);
                }
                //горизонталь
                e.DrawLine(_penCross, _startX + 3, _startY + 5, _startX + 7, _startY + 5);
                //левая линия
                e.DrawLine(_penCross, _startX + 1, _startY + 1, _startX + 1, _startY + 9);
                //верхняя линия
                e.DrawLine(_penCross, _startX + 1, _startY + 1, _startX + 9, _startY + 1);
                //нижняя линия
                e.DrawLine(_penCross, _startX + 1, _startY + 9, _startX + 9, _startY + 9);
                //правая линия
                e.DrawLine(_penCross, _startX + 9, _startY + 1, _startX + 9, _startY + 9);
            }
        }
        //конец функции рисования

        //начало видимых событий
        /// <summary>
        /// Переменная - событие при нажатии на строчку
        /// </summary>
        public event MouseDownEventHandler MouseDown;
        /// <summary>
        /// Переменная - событие при отжатии
        /// </summary>
        public event MouseUpEventHandler MouseUp;
        //конец публичных событий

        //начала запускающих событий
        /// <summary>
        /// Функция запуска события нажатия на строчку
        /// </summary>
        /// <param name="e">Аргументы события</param>
        public virtual void OnMouseDownEvent(EventArgs e)
        {
            if (MouseDown != null)
            {
                MouseDown(this, e);
            }
        }
        /// <summary>
        /// Функция запуска события отжатия
        /// </summary>
        /// <param name="e">Аргументы события</param>
        public virtual void OnMouseUpEvent(EventArgs e)
        {
            if (MouseUp != null)
            {
                MouseUp(this, e);
            }
        }
        /// <summary>
        /// Функция нажатия на строчку
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void row_MouseDown(object sender, MouseEventArgs e)
        {
            OnMouseDownEvent(e);
        }
        /// <summary>
        /// Функция отжатия
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void row_MouseUp(object sender, MouseEventArgs e)
        {
            OnMouseUpEvent(e);
        }
        /// <summary>
        /// Функция нажатия на флажок заголовка
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void headerChecked_MouseDown(object sender, MouseEventArgs e)
        {
            //нажатие в зоне флажка
            if (e.X < 20)
            {
                CheckBox checkBox = (CheckBox)_header;
                // This sets Checked in code, because AutoCheck is off. CheckChanged is raised only
                // here, not by SetChecked.
                checkBox.Checked = !checkBox.Checked;
                OnCheckChangedEvent();
            }
        }

        //конец запускающих событий

        //начало видимого события CheckChanged
        /// <summary>
        /// Переменная события состояния CheckChanged если изменилось
        /// </summary>
        public event EventHandler CheckChanged;
        /// <summary>
        /// Функция запуска события - состояние CheckChanged поменялось
        /// </summary>
        public virtual void OnCheckChangedEvent()
        {
            if (CheckChanged != null)
                CheckChanged(this, EventArgs.Empty);
        }
        //конец видимого события CheckChanged

        /// <summary>
        /// Функция рисования невидимой кнопки checked
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void header_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            SolidBrush backBrush = new SolidBrush(_header.BackColor);
            SolidBrush foreBrush = new SolidBrush(_header.ForeColor);

            // This paints over the standard caption from x = 16 so the text takes the row's active
            // or inactive back color; the check glyph to the left is left as it is.
            g.FillRectangle(backBrush, 16, 0, _header.Width, _header.Height);
            g.DrawString(_header.Text, _header.Font, foreBrush, 16, 0);
            backBrush.Dispose();
            foreBrush.Dispose();
        }
    }
}
