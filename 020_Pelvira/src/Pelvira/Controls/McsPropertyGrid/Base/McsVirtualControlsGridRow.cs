using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Pelvira.Controls.McsPropertyGrid.Secondary;

namespace Pelvira.Controls.McsPropertyGrid.Base
{
    /// <summary>Строка свойств (грида)</summary>
    public class McsVirtualControlsGridRow : GridItem
    { 
        #region Constructor
        
        
        /// <summary>Конструктор</summary>
        /// <param name="startX">X - начало строки</param>
        /// <param name="startY">Y - начало строки</param>
        /// <param name="widthLeftPart">Ширина левой половины от начала строки</param>
        /// <param name="widthRightPart">Ширина правой половины от начала строки</param>
        /// <param name="editor">Редактор</param>
        /// <param name="header">Контрол заголовка свойства (чаще всего метка)</param>
        /// <param name="properties">Хэш свойств, объект свойства будет ключом, определение свойства в полном виде значением</param>
        /// <param name="parentRow">Родительская строка (если равно null)</param>
        /// <param name="nestedLevel">Уровень вложенности (основная строка - 0)</param>
        /// <param name="hasChilds">Есть подсвойства?</param>
        /// <param name="propertyOwners">Хэш свойств для каждого редактора</param>
        /// <param name="rowColor">Цвет строки</param>
        /// <param name="index">Каноническая позиция строки в списке строк</param>
        /// <param name="editorIndex">Индекс активного свойства в группе</param>
        public McsVirtualControlsGridRow(int startX, int startY, int widthLeftPart,int widthRightPart, IMcsPropertyEditor editor, Control header, PropertyDescriptor[] properties, McsVirtualControlsGridRow parentRow, int nestedLevel, bool hasChilds, object[] propertyOwners, Color rowColor,int index, int editorIndex)
        {
            _parentRow = parentRow;
            _hasChilds = hasChilds;
            _editor = editor;
            _control = editor.GetTargetControl();
            _header = header;
            _properties = properties;
            _index = index;
            _startX = startX;
            _startY = startY;
            // The extending zone on the left is taken out of the left part once here, so
            // _leftPartNotExt never includes it; Split subtracts it the same way.
            widthLeftPart -= _extendingZone;
            _leftPartNotExt = widthLeftPart;
            _rightPart = widthRightPart;

            _nestedLevel = nestedLevel;
            _penCross = Pens.Black;
            _nestedZonePen = Pens.LightGray;
            _childs = new List<McsVirtualControlsGridRow>();
            
            _propertyOwners = propertyOwners;
            _isActive = false;

            _rowColor = rowColor;
            
            //Проверка является ли свойство логическим
            object owner = _propertyOwners[editorIndex];
            // Only the first descriptor decides the row type, while the owner is taken at
            // editorIndex, so a group mixing types is typed by its first property.
            if (McsTypeConverterManager.GetType(_properties[0], owner).ToString() == "System.Boolean")
            {
                _isPropertyBool = true;
            }
            //Проверка свойств на ReadOnly
            bool isReadOly = McsPropertyManager.IsReadOnly(ref _properties);
            if (isReadOly)
            {
                _unactiveBrush = Brushes.Gray; //Серым если только для чтения
            }


            // An empty DisplayName falls back to the property's Name, so the header never stays
            // blank while Name has text.
            if(_properties[0].DisplayName.ToString() != "")
            {
                _header.Text = _properties[0].DisplayName;
            }else
            {
                _header.Text = _properties[0].Name;
            }

            // Header X is start + extending zone + left spacing + 5 per nested level; at startX 0,
            // level 2 that is 0 + 10 + 3 + 10 = 23.
            _header.Left = startX + _extendingZone + _leftSpacingBeforeControls+ (_nestedLevel * _nestedZone);
            _header.Top = startY + _topSpacingBeforeControls;
            // Header width loses the same indent, so deeper rows keep the middle line aligned;
            // with a left part of 150 (140 after the zone) at level 2 it is 140 - 3 - 10 - 10 =
            // 117.
            _header.Width = widthLeftPart - _leftSpacingBeforeControls - _middleSpacingBeforeControls - (_nestedLevel * _nestedZone);
            if (_header is Label)
            {
                // Only a Label header is forced to the standard height less the 3 + 1 spacing;
                // other header controls keep their own height.
                _header.Height = McsPropertyGrid._standartControlHeight - _topSpacingBeforeControls - _bottomSpacingBeforeControls;
            }
            _header.Anchor = AnchorStyles.Left| AnchorStyles.Top;

            // The middle spacing is added twice plus 3, leaving a gap past the separator line
            // drawn at header end + middle spacing.
            _control.Left = (_header.Left + _header.Width + _middleSpacingBeforeControls) + _middleSpacingBeforeControls + 3;
            _control.Top = startY + _topSpacingBeforeControls;
            _control.Width = widthRightPart - _middleSpacingBeforeControls - _rightSpacingBeforeControls;
            if(_control is CheckBox || _control is TextBox || _control is ComboBox || _control is Label || _control is Button)
            {
                // These control types shrink by the 4 pixels of vertical spacing so GetHeight,
                // which adds that spacing back, matches the standard row height.
                _control.Height -= _topSpacingBeforeControls+_bottomSpacingBeforeControls;
            }
            _control.Anchor = AnchorStyles.Left| AnchorStyles.Right | AnchorStyles.Top;
            
            _header.Enabled = !isReadOly;
            _control.Enabled = !isReadOly;
            
            _header.MouseDown += new MouseEventHandler(row_MouseDown);
            // A bool editor stays visible as the value itself, so clicking it must select the row
            // just as a header click does.
            if(_isPropertyBool)
            _control.MouseDown += new MouseEventHandler(row_MouseDown);

            // Row height is the taller of header and editor; it is fixed here and not recomputed
            // after later resizing.
            _maxHeghtOfBothControls = _header.Height;
            if (_header.Height < _control.Height)
            {
                _maxHeghtOfBothControls = _control.Height;
            }


            // Rows start hidden and closed; the grid shows them later through SetVisible.
            SetVisible(false);
            _opened = false;
        }
        #endregion

        #region GridItemProperties
        
        public override bool Expandable
        {
            get { return HasChilds(); }
        }

        public override System.Windows.Forms.GridItemCollection GridItems
        {
            // No child collection is exposed through GridItem; children are kept only in _childs.
            get { return null; }
        }

        public override System.Windows.Forms.GridItemType GridItemType
        {
            get { return System.Windows.Forms.GridItemType.Property; }
        }

        public override string Label
        {
            get { return _header.Text; }
        }


        public override System.ComponentModel.PropertyDescriptor PropertyDescriptor
        {
            // Reads the slot set by GetRowWithActiveProperty, so call that first to pick a
            // property other than index 0.
            get { return _properties[_activeProperty]; }
        }

        public override GridItem Parent
        {
            get { return _parentRow; }
        }

        public override object Value
        {
            get { 
                object k_val =_propertyOwners[_activeProperty];

                // Owner and descriptor share the same index, so _propertyOwners must be at least
                // as long as _properties.
                return _properties[_activeProperty].GetValue(k_val);
            }
        }

        /// <summary>
        /// Selecting only raises MouseDown; activation itself is left to the subscriber.
        /// </summary>
        public override bool Select()
        {
            OnMouseDownEvent();
            return true;
        }

#endregion
        #region Mouse stuff

        public delegate void MouseDownEventHandler(object sender, EventArgs e);
        public event MouseDownEventHandler MouseDown;

        public virtual void OnMouseDownEvent()
        {
            if (MouseDown != null) {
            	MouseDown(this, EventArgs.Empty); 
            }
        }

        private void row_MouseDown(object sender, MouseEventArgs e)
        {
           
            OnMouseDownEvent();
        }
        #endregion
        #region Control stuff

        /// <summary>Перепозиционирование</summary>
        /// <param name="x">Координата X</param>
        /// <param name="y">Координата Y</param>
        public void SetXY(int x, int y)
        {
            // Both controls move by the offset between old and new start, so positions set
            // relative to the row survive the move.
            _control.Left = _control.Left - (_startX - x);
            _control.Top = _control.Top - (_startY - y);
            _header.Left = _header.Left - (_startX - x);
            _header.Top = _header.Top - (_startY - y);

            // The start is updated after the controls, since the offsets above are taken from the
            // old start.
            _startX = x;
            _startY = y;
        }
                                                                                                                    
        #endregion
        #region GridStuff

        /// <summary>Установка потомкам свойства развернутости</summary>
        /// <param name="isOpened">Свойствам потомкам рекурсивно выказывается полученное свойство</param>
        public void SetChildsOpened(bool isOpened)
        {
            for (int i = 0; i < _childs.Count; i++)
            {
                _childs[i].SetOpened(isOpened);
            }
        }

        /// <summary>Установка свойства развернутости строки</summary>
        /// <param name="opened">Если false - свойство развернутости всех потомков данной строки устанавливается равным false</param>
        public void SetOpened(bool opened)
        {
            _opened = opened;
            SetChildsOpened(false);
        }

        /// <summary>Рекурсивная установка видимости строки и всех её подстрок</summary>
        /// <param name="isRowVisible">Если равно false - видимость становится равной false для всех потомков</param>
        public void SetVisible(bool isRowVisible)
        {
            if (isRowVisible)
            {
                // A visible row shows its editor only if it is boolean or active; other values are
                // painted as text by DrawRow.
                _header.Show();
                if (_isPropertyBool)
                {
                    _control.Show();
                }
                else
                {
                    _control.Hide();
                }
                if (_isActive)
                {
                    _control.Show();
                }
            }
            else
            {
                _header.Hide();
                _control.Hide();
            }



            for (int i = 0; i < _childs.Count; i++)
            {
                // Children are always hidden, even when this row is shown; the grid has to show
                // opened children itself.
                _childs[i].SetVisible(false);
            }
        }

        /// <summary>Установка активности строки</summary>
        /// <param name="isActive">Если строка становится активной - её редактор становится видимым, иначе - невидимым, если это не логическое поле</param>
        public void SetActive(bool isActive)
        {
            _isActive = isActive;
            if (isActive)
            {
                // The editor is relaid out on activation because Split skips controls that were
                // hidden when the split moved.
                _control.Show();
                _control.Width = _rightPart - _middleSpacingBeforeControls - _rightSpacingBeforeControls;
                _control.Left = _startX + (_extendingZone + _leftSpacingBeforeControls + (_nestedLevel * _nestedZone) + _header.Width + _middleSpacingBeforeControls) + _middleSpacingBeforeControls;
                _control.Top = _startY + _topSpacingBeforeControls;
            }
            else
            {
                if (_isPropertyBool)
                {
                    _control.Show();
                }
                else
                {
                    _control.Hide();
                }
            }
        }

        #endregion

        #region Split
        /// <summary>Корректировка положения левого и правого контролов, для последующего автоматического выравнивания левых и правых частей столбцов</summary>
        /// <param name="newLeftPart">Новая длина левой половины</param>
        /// <param name="newRightPart">Новая длина правой половины</param>
        public void Split(int newLeftPart, int newRightPart)
        {
            _leftPartNotExt = newLeftPart-_extendingZone;
            _rightPart = newRightPart;
            int _newHeaderWidth = _leftPartNotExt - _leftSpacingBeforeControls - _middleSpacingBeforeControls - (_nestedLevel * _nestedZone);
            _header.Width = _newHeaderWidth;

            // Hidden editors are not moved here; SetActive repositions them when they appear.
            if (_control.Visible)
            {
                _control.Width = _rightPart - _middleSpacingBeforeControls - _rightSpacingBeforeControls;
                _control.Left = (_startX + _extendingZone + _leftSpacingBeforeControls +( _nestedLevel * _nestedZone) + _newHeaderWidth + _middleSpacingBeforeControls) + _middleSpacingBeforeControls;
                _control.Top = _startY + _topSpacingBeforeControls;
            }
        }
        #endregion
        #region Getters

        /// <summary>Получить X данной строки</summary>
        public int GetX()
        {
            return _startX;
        }

        /// <summary>Получить Y данной строки</summary>
        public int GetY()
        {
            return _startY;
        }

        /// <summary>Получить редактируемый контрол</summary>
        public Control GetControl()
        {
            return _control;
        }

        /// <summary>Получить контрол заголовка свойств данной строки</summary>
        public Control GetHeader()
        {
            return _header;
        }

        /// <summary>Получить хэш со всеми параметрами свойств</summary>
        public PropertyDescriptor[] GetProperties()
        {
            return _properties;
        }

        /// <summary>Получить объект редактирования активного свойства в данной строке</summary>
        /// <returns>Один из дочерних элементов IMcsPropertyEditor</returns>
        public IMcsPropertyEditor GetEditor()
        {
            return _editor;
        }

        /// <summary>Получить хэш со всеми параметрами владельцев свойств</summary>
        public Object[] GetPropertyOwners()
        {
            return _propertyOwners;
        }

        /// <summary>Получить ссылку на строку для Х-ного свойства</summary>
        /// <param name="activeProperty">Номер свойства для которого необходимо получить ссылку на текущую строку</param>
        /// <returns>Ссылку на строку для Х-ного свойства</returns>
        public McsVirtualControlsGridRow GetRowWithActiveProperty(int activeProperty)
        {
            // This getter changes state: it sets the active property index that Value and
            // PropertyDescriptor then use.
            _activeProperty = activeProperty;
            return this;
        }
       
        /// <summary>Получить ширину строки</summary>
        public int GetWidth()
        {
            // Full width is zone + left + two middle + right spacing + both controls + indent;
            // with widths 117 and 120 at level 2: 10+3+10+10+3+117+120+10 = 283.
            return (_extendingZone + _leftSpacingBeforeControls + _middleSpacingBeforeControls + _middleSpacingBeforeControls + _rightSpacingBeforeControls + _header.Width + _control.Width + (_nestedLevel * _nestedZone));
        }

        /// <summary>Получить высоту строки</summary>
        public int GetHeight()
        {
            return (_topSpacingBeforeControls + _bottomSpacingBeforeControls+_maxHeghtOfBothControls);
        }

        /// <summary>Получить уровень вложенности строки</summary>
        /// <returns>1 и больше - подстрока, 0 - основная строка</returns>
        public int GetNestedLevel()
        {
            return _nestedLevel;
        }

        /// <summary>Проверка на развернутость данной строки</summary>
        public bool IsOpened()
        {
            return _opened;
        }

        /// <summary>Проверка на наличие подстрок</summary>
        public bool HasChilds()
        {
            return _hasChilds;
        }

        /// <summary>Проверка на видимость строки</summary>
        public bool IsVisible()
        {
            // Visibility follows the header, because the editor is hidden on most inactive rows.
            return _header.Visible;
        }

        /// <summary>Получить родительскую строку</summary>
        /// <returns>Ссылку на родительскую строку или null</returns>
        public McsVirtualControlsGridRow GetParentRow()
        {
            return _parentRow;
        }

        /// <summary>Проверка на активность данной строки</summary>
        public bool IsActive()
        {
            return _isActive;
        }

        /// <summary>Получить каноническую позицию данной строки в линейном списке всех строк</summary>
        public int GetIndex()
        {
            return _index;
        }
        #endregion

        /// <summary>Отрисовка данной строки</summary>
        /// <param name="e">Класс для отрисовки</param>
        /// <param name="pen">Перо для отрисовки границ строки</param>
        /// <param name="drawUpLefRight">Если равно true - рисует верх, левую и правую грани</param>
        /// <param name="penMiddleLine">Перо для отрисовки границы, разделяющей свойства и их значения</param>
        /// <param name="extendingZoneBackBrush">Кисть цвета фона расширительной зоны</param>
        /// <param name="activeRowBrush">Кисть активной строки</param>
        /// <param name="activeRowColor">Цвет активной строки</param>
        public void DrawRow(System.Drawing.Graphics e, Pen pen, bool drawUpLefRight, Pen penMiddleLine, Brush extendingZoneBackBrush, Brush activeRowBrush, Color activeRowColor)
         {
             int _allWidth = GetWidth();
             int _height = GetHeight();

             //если строка активна рисуем с другим фоном и её не перезатеняем надписью
             if (_isActive)
             {
                 // The highlight covers only the label column, from the extending zone to the
                 // middle line, so the editor keeps its own background.
                 e.FillRectangle(activeRowBrush, _startX + _extendingZone, _startY, _leftSpacingBeforeControls + _header.Width + _middleSpacingBeforeControls + (_nestedLevel * _nestedZone), _height);
                _header.BackColor = activeRowColor;
                
             }
             else
             {
                 _header.BackColor = _rowColor;
                 // An inactive row draws its value as text instead of showing the editor; a null
                 // value is drawn as gray "undefined".
                 object val = McsTypeConverterManager.GetValue(_properties, _propertyOwners);
                 int _xval = (_startX + _extendingZone + _leftSpacingBeforeControls + (_nestedLevel * _nestedZone) + _header.Width + _middleSpacingBeforeControls) + _middleSpacingBeforeControls;
                 int _yval = _startY + _topSpacingBeforeControls;
                 if (val == null)
                 {
                     e.DrawString("undefined", _control.Font, Brushes.Gray, _xval, _yval);
                 }
                 else
                 {
                     string _strValue = val.ToString();
                     // Boolean rows skip the text because their check box stays visible.
                     if (!_isPropertyBool)
                     {
                         e.DrawString(_strValue, _control.Font, _unactiveBrush, _xval, _yval);                         
                     }
                 }
             }
           
             // The top, left and right edges are optional so stacked rows do not draw shared edges
             // twice; the bottom edge is always drawn.
             if (drawUpLefRight)
             {
                 e.DrawLine(pen, _startX, _startY, _startX + _allWidth, _startY);
                 e.DrawLine(pen, _startX, _startY, _startX, _startY + _height);
                 e.DrawLine(pen, _startX + _allWidth, _startY, _startX + _allWidth, _startY + _height);
             }
             
             e.DrawLine(pen, _startX, _startY + _height, _startX + _allWidth, _startY + _height);
             
             e.DrawLine(pen, _startX + _extendingZone, _startY, _startX + _extendingZone, _startY + _height);
             e.DrawLine(penMiddleLine, _startX + _extendingZone + _leftSpacingBeforeControls + _header.Width + _middleSpacingBeforeControls + (_nestedLevel * _nestedZone), _startY, _startX + _extendingZone + _leftSpacingBeforeControls + _header.Width + _middleSpacingBeforeControls + (_nestedLevel * _nestedZone), _startY + _height);
             
             // The zone is filled after the lines, so it covers the left border drawn across it.
             e.FillRectangle(extendingZoneBackBrush, _startX, _startY, _extendingZone, _height);
             
             if (_nestedLevel > 0)
             {
                 // The end X of this line does not add _startX, unlike the start point.
                 e.DrawLine(_nestedZonePen, _startX + _extendingZone + 3, _startY + (_height / 2), (_extendingZone + _nestedLevel) + (_nestedZone * _nestedLevel), _startY + (_height / 2));
             }
             
             if (_hasChilds)//если имеет дочерние строки рисуем значок "+" или "-"
             {
                 // The vertical stroke is drawn only when closed, turning "-" into "+"; the 9x9
                 // box sits in the top-left of the extending zone.
                 if (!_opened)
                 {
                     e.DrawLine(_penCross, _startX + 5, _startY + 3, _startX + 5, _startY + 7);
                 }
                 e.DrawLine(_penCross, _startX + 3, _startY + 5, _startX + 7, _startY + 5);

                 e.DrawLine(_penCross, _startX + 1, _startY + 1, _startX + 1, _startY + 9);
                 e.DrawLine(_penCross, _startX + 1, _startY + 1, _startX + 9, _startY + 1);
                 e.DrawLine(_penCross, _startX + 1, _startY + 9, _startX + 9, _startY + 9);
                 e.DrawLine(_penCross, _startX + 9, _startY + 1, _startX + 9, _startY + 9);
             }
         }
        
    
        private int _leftSpacingBeforeControls = 3;
        private int _rightSpacingBeforeControls = 3;
        private int _middleSpacingBeforeControls = 10;
        private int _topSpacingBeforeControls = 3;
        private int _bottomSpacingBeforeControls = 1;

        private int _extendingZone = 10;
        private int _nestedZone = 5;

        private Control _control;
        private Control _header; 
        private IMcsPropertyEditor _editor;
        private PropertyDescriptor[] _properties; 
        private McsVirtualControlsGridRow _parentRow;

        private int _leftPartNotExt;
        private int _rightPart;
        private int _maxHeghtOfBothControls;
        
        private int _startX;// X начала строки
        private int _startY;// Y начала строки
        private int _nestedLevel;// уровень вложенности строки
        private bool _hasChilds;// признак наличия подстрок
        private bool _opened;// признак развернутости строки
        
        private Pen _penCross;// значок "+" или "-"
        private Pen _nestedZonePen;// перо заливки подчиненной зоны
        private Brush _unactiveBrush = Brushes.Black;//Кисть цвета назваия свойства если свойство неактивно
        
        private Object[] _propertyOwners;//хэш свойств для каждого редактора
        private bool _isActive;// признак того что свойство, определенное классом активно (viewer показывает ui-элемент)
        private Color _rowColor; //Цвет строки
        private int _index;//Позиция строки в списке строк
        
        private bool _isPropertyBool;//Свойство является логическим или нет
        
        
        private int _activeProperty;//активное свойство
        /// <summary>
        /// Public and filled by callers; the constructor only creates an empty list.
        /// </summary>
        public List<McsVirtualControlsGridRow> _childs;//подчиненные строки строки
    }
}
