/*
 * The caret tracks its place in the document's element list in three linked values: a running
 * Position, the index of the current element, and an offset inside that element. It also tracks
 * the ParagraphDelimiter that precedes that element. Setting Position calls acceptPosition, which
 * either shifts the offset inside the current element or rescans the element list from the start.
 * Position then raises the paragraph and position events. A background loop, cursorDrawCicle,
 * marshals a draw-or-erase toggle onto the control's UI thread every BlinkTime milliseconds.
 * drawCaret paints a line on Parent.graphics and eraseCaret re-renders the gbuf buffer over it. A
 * selection is a start plus a signed length, where a negative length extends backward.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Media;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Input;

using Renlelia.GUI;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Text;



namespace Renlelia
{
    partial class RichEdit
    {
        /// <summary>
        /// Редактор управляется из кода и отображает каретку, которую которая может комуницировать с документом.
        /// </summary>
        public sealed partial class _Caret : IDisposable
        {
            #region events
            /// <summary>
            /// Событие, вызываемое при смене абзаца.
            /// </summary>
            public event EventHandler CurrentParagraphChanged;
            /// <summary>
            /// Событие, вызываемое при смене текущего элемента.
            /// </summary>
            public event EventHandler CurrentElementChanged;

            /// <summary>
            /// Событие, вызываемое при изменении позиции перед изменением.
            /// </summary>
            public event EventHandler PositionChanging;

            /// <summary>
            /// Событие, вызываемое сразу же после измения позиции.
            /// </summary>
            public event EventHandler PositionChanged;

            /// <summary>
            /// Событие, вызываемое при изменении координат курсора.
            /// </summary>
            public event PropertyChangedHandler<PointF> PointChanged;

            /// <summary>
            /// Событие, вызываемое при изменении шрифта.
            /// </summary>
            public event PropertyChangedHandler<Font> FontChanged;

            /// <summary>
            /// Событие, вызываемое при изменении количемтва выделенных элементов.
            /// </summary>
            public event EventHandler SelectionLengthChanged;
            #endregion

            #region properties
            /// <summary>
            /// Абзац, в котором находится курсор.
            /// </summary>
            public ParagraphDelimiter CurrentParagraph
            {
                // acceptPosition assigns this from the nearest ParagraphDelimiter at or before the
                // current element, inserting a new one at index 0 when none exists.
                get;
                private set;
            }

            /// <summary>
            /// Ссылка на контрол, в данный момент содержащий курсор.
            /// </summary>
            public RichEdit Parent
            {
                get;
                private set;
            }

            /// <summary>
            /// Смещение курсора относительно начала элемента
            /// </summary>
            public int PositionInElement
            {
                get
                {
                    return m_posInElement;
                }
            }

            /// <summary>
            /// Текущий элемент
            /// </summary>
            public int CurrentElementIndex
            {
                get
                {
                    return m_idxCurrentElement;
                }
                // A value equal to the current index, or outside 0..Count-1, is dropped silently
                // and raises no event. For example, with 5 elements, setting 7 keeps the old
                // index.
                private set
                {
                    if (m_idxCurrentElement == value)
                    {
                        return;
                    }
                    if (value < 0 || value >= Parent.document.Elements.Count)
                    {
                        return;
                    }
                    m_idxCurrentElement = value;
                    if (CurrentElementChanged != null)
                    {
                        this.CurrentElementChanged(this, new EventArgs());
                    }
                }
            }

            /// <summary>
            /// Re-raises CurrentParagraphChanged with the caret as sender; the incoming sender and
            /// args are ignored.
            /// </summary>
            private void onCurrentParagraphChanged(object sender, EventArgs e)
            {
                if (CurrentParagraphChanged != null)
                {
                    this.CurrentParagraphChanged(this, new EventArgs());
                }
            }

            /// <summary>
            /// Абсолютная позиция курсора
            /// </summary>
            public int AbsolutePosition
            {
                // Starts from Position and adds VisibleSymbolsCount - 1 for each PrintBlock from
                // index 0 through the current index inclusive. It then subtracts 2 when element 0
                // is both a PrintBlock and a ParagraphDelimiter. Example: Position 10, element 0
                // not a PrintBlock, element 1 a PrintBlock with 4 visible symbols, current index
                // 2: the result is 10 + 3 = 13.
                get
                {
                    bool bPassFirstParag = false;
                    int iAbsolutePosition = Position;
                    if ((Parent.document.Elements[0] is PrintBlock) && (Parent.document.Elements[0] is ParagraphDelimiter))
                    {
                        bPassFirstParag = true;
                    }
                    for (int i = 0; i <= CurrentElementIndex; i++)
                    {
                        // Stops if the current index is past the end of the list, so a stale index
                        // does not throw here.
                        if (i >= Parent.document.Elements.Count)
                        {
                            break;
                        }
                        if (Parent.document.Elements[i] is PrintBlock)
                        {
                            iAbsolutePosition += (Parent.document.Elements[i] as PrintBlock).VisibleSymbolsCount - 1;
                        }
                    }
                    return bPassFirstParag ? iAbsolutePosition - 2 : iAbsolutePosition;
                }
            }

            /// <summary>
            /// Абсолютная позиция курсора
            /// </summary>
            public int Position
            {
                get
                {
                    return m_position;
                }
                // The paragraph is captured first so that a change made by acceptPosition can be
                // detected after the try block.
                set
                {
                    ParagraphDelimiter curParag = this.CurrentParagraph;
                    int curPosition = m_position;
                    try
                    {
                        // The return inside try leaves the setter entirely, so negative values and
                        // unchanged values raise no events at all.
                        if (value < 0)
                        {
                            SystemSounds.Beep.Play();
                            return;
                        }
                        if (value == m_position)
                        {
                            return;
                        }
                        // PositionChanging fires before the element index, offset and m_position
                        // are updated by acceptPosition.
                        if (PositionChanging != null)
                            this.PositionChanging(this, new EventArgs());
                        this.acceptPosition(value);
                    }
                    catch
                    {
                        // An exception from acceptPosition is swallowed with a beep. Execution
                        // then continues, so the paragraph check and PositionChanged still run on
                        // whatever state was reached.
                        SystemSounds.Beep.Play();
                    }
                    if (curParag != CurrentParagraph)
                    {
                        // The paragraph event and repaint happen only while the left mouse button
                        // is down or when there is no selection. So moving with a
                        // keyboard-extended selection across paragraphs skips them.
                        if (Mouse.LeftButton == MouseButtonState.Pressed || this.SelectionLength == 0)
                        {
                            onCurrentParagraphChanged(this, EventArgs.Empty);
                            this.Parent.Refresh();
                        }
                    }
                    if (PositionChanged != null)
                    {
                        this.PositionChanged(this, new EventArgs());
                    }
                }
            }

            /// <summary>
            /// Время задержки пиксканирования координат каретки для отрисовки (ms)
            /// </summary>
            public int BlinkTime { get; set; }

            /// <summary>
            /// Текущий элемено
            /// </summary>
            public Element CurrentElement
            {
                // Returns null instead of throwing when the index is out of range, for example
                // after elements have been removed.
                get
                {
                    if (CurrentElementIndex >= 0 && CurrentElementIndex < Parent.document.Elements.Count)
                    {
                        return Parent.document.Elements[CurrentElementIndex];
                    }
                    return null;
                }
            }

            /// <summary>
            /// Координаты курсора в системе окна.
            /// </summary>
            public PointF Location
            {
                get
                {
                    return m_point;
                }
                private set
                {
                    m_point = value;
                    if (PointChanged != null)
                    {
                        this.PointChanged(this, new EventArgs<PointF>(value));
                    }
                }
            }

            /// <summary>
            /// Шрифт.
            /// </summary>
            public Font Font
            {
                // Reads the font of the current element only when it is PrintText. Otherwise it
                // returns a cached "CS Standard" size 10 font.
                get
                {
                    if (CurrentElementIndex >= 0 && CurrentElementIndex < Parent.document.Elements.Count && Parent.document.Elements[CurrentElementIndex] is PrintText)
                    {
                        return (Parent.document.Elements[CurrentElementIndex] as PrintText).TextProperties.Font;
                    }
                    return FontCacher.GetFont(new FontDescriptor("CS Standard") { Size = 10 });
                }
                // A null value is ignored. Only a PrintText current element is changed, and
                // FontChanged is raised only in that case.
                set
                {
                    if (value == null)
                    {
                        return;
                    }
                    if (CurrentElementIndex >= 0 && CurrentElementIndex < Parent.document.Elements.Count && Parent.document.Elements[CurrentElementIndex] is PrintText)
                    {
                        (Parent.document.Elements[CurrentElementIndex] as PrintText).TextProperties.Font = value;
                        this.onFontChanged(value);
                    }
                }
            }

            /// <summary>
            /// Количество выделенных элементов.
            /// </summary>
            public int SelectionLength
            {
                get
                {
                    return m_selectionLength;
                }
                // SelectionLengthChanged fires only on a real change; SelectionStart raises no
                // event.
                set
                {
                    if (m_selectionLength != value)
                    {
                        m_selectionLength = value;
                        if (SelectionLengthChanged != null)
                        {
                            this.SelectionLengthChanged(this, new EventArgs());
                        }
                    }
                }
            }

            /// <summary>
            /// Положение начала выделения.
            /// </summary>
            public int SelectionStart
            {
                get
                {
                    return m_selectionStart;
                }
                set
                {
                    m_selectionStart = value;
                }
            }

            /// <summary>
            /// Программный выбор на true, в случае пользовательского - на false.
            /// </summary>
            public bool ProgramSelection
            {
                get
                {
                    return m_programSelection;
                }
                set
                {
                    m_programSelection = value;
                }
            }

            /// <summary>
            /// Получает позиции начала и конца выделения.
            /// </summary>
            /// <param name="selStart">Начало выделения.</param>
            /// <param name="selEnd">Конец выделения.</param>
            public void GetSelectionPositions(out int selStart, out int selEnd)
            {
                // Normalises the signed selection into an ordered range. Example: start 10, length
                // -4 gives selStart 6 and selEnd 10. A zero length takes the else branch and
                // yields start == end.
                if (this.SelectionLength > 0)
                {
                    selStart = this.SelectionStart;
                    selEnd = selStart + this.SelectionLength;
                }
                else
                {
                    selStart = this.SelectionStart + this.SelectionLength;
                    selEnd = this.SelectionStart;
                }
            }

            /// <summary>
            /// Горизонтальное выравнивание.
            /// </summary>
            public Pelvira.Text.HorizontalAlignment HorizontalAlignment
            {
                // Always reads through to CurrentParagraph, so the field only mirrors it and a
                // null CurrentParagraph throws here.
                get
                {
                    m_horizontalAlignnment = CurrentParagraph.Properties.HorizontalAlignment;
                    return m_horizontalAlignnment;
                }
                set
                {
                    CurrentParagraph.Properties.HorizontalAlignment = value;
                    m_horizontalAlignnment = value;
                }
            }
            #endregion

            #region painting
            // Рисует линию мигающего курсора.
            private void drawCaret()
            {
                // Draws only while the control or a child has focus. The line runs from Location
                // down to |Y - m_height|, shifted by both scroll offsets and clamped at 0. For an
                // italic PrintText element the top end is moved right by 0.342 × m_height.
                if (Parent.ContainsFocus)
                {
                    try
                    {
                        Parent.graphics.DrawLine(
                            Pens.Black,
                            Math.Max(0.0f, Location.X - Parent.hScrollBar.Value),
                            Math.Max(0.0f, Location.Y - Parent.vScrollBar.Value),
                            Math.Max(0.0f, Location.X + ((CurrentElementIndex != -1) && (Parent.document.Elements.Count > CurrentElementIndex) && (Parent.document.Elements[CurrentElementIndex] is PrintText) && (Parent.document.Elements[CurrentElementIndex] as PrintText).TextProperties.Font.Italic ? m_height * 0.342f : 0.0f) - Parent.hScrollBar.Value),
                            Math.Max(0.0f, Math.Abs(Location.Y - m_height) - Parent.vScrollBar.Value));
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    finally
                    {
                        // Set in finally, so it becomes true even when DrawLine threw; the next
                        // blink tick then takes the erase branch.
                        m_drawed = true;
                    }
                }
            }

            // Стирает линию мигающего курсора.
            private void eraseCaret()
            {
                // Erasing works by rendering the whole back buffer gbuf over the caret line.
                // m_drawed is cleared only if Render succeeds, so a failed render is retried on
                // the next tick.
                if (m_drawed)
                {
                    try
                    {
                        Parent.gbuf.Render();
                        m_drawed = false;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            /// <summary>
            /// Рисовать или не рисовать каретку.
            /// </summary>
            public bool DrawCursor
            {
                // When false, the blink loop stops drawing, but a caret that is already drawn is
                // still erased on the next tick.
                get
                {
                    return m_drawCursor;
                }
                set
                {
                    m_drawCursor = value;
                }
            }
            #endregion

            #region thead
            /// <summary>
            /// Holds the blink thread while cursorDrawCicle runs; the loop clears it when it ends
            /// normally.
            /// </summary>
            private Thread m_blinkThread;
            // Поток, мигающий каретукой
            private void cursorDrawCicle(object obj)
            {
                m_blinkThread = Thread.CurrentThread;
                // Spins without sleeping until the control's handle exists or drawing is enabled.
                while (true)
                {
                    if (Parent.IsHandleCreated || m_drawCursor)
                    {
                        break;
                    }
                }
                // Toggles the caret: a drawn caret is erased, otherwise it is drawn if allowed.
                // Locking gbuf serialises this with other code that locks the same buffer.
                System.Action action = delegate
                {
                        lock (Parent.gbuf)
                        {
                            if (m_drawed)
                            {
                                eraseCaret();
                            }
                            else if (m_drawCursor)
                            {
                                drawCaret();
                            }
                        }
                };
                while (!Parent.IsDisposed)
                {
                    try
                    {
                        // Invoke runs the toggle synchronously on the UI thread. Exceptions, such
                        // as the handle being destroyed between the check and the call, are
                        // swallowed so the loop keeps running.
                        if (!(Parent.IsDisposed || !Parent.IsHandleCreated))
                            Parent.Invoke(action);
                    }
                    catch
                    {
                    }
                    try
                    {
                        Thread.Sleep(BlinkTime);
                    }
                    catch (ThreadAbortException)
                    {
                        // An abort ends the thread here, skipping the reset of m_blinkThread
                        // below.
                        return;
                    }
                }
                m_blinkThread = null;
            }
            #endregion

            #region private data
            // Точка старта координат курсора
            private int m_position;

            // Высота буквы, на которой каретка стоит
            private float m_height;

            // Точка отрисовки текущего положения курсора
            private PointF m_point;

            // Смещение курсора относительно начала текущего элемента
            private int m_posInElement;

            // Текущий элемент
            private int m_idxCurrentElement;

            // Выделенная длина.
            private int m_selectionLength;

            // Положение начала выделения.
            private int m_selectionStart;

            // Состояния курсора
            private Stack<state> m_states;

            // Горизонтальное выравнивание
            private Pelvira.Text.HorizontalAlignment m_horizontalAlignnment;

            // Нарисована каретка или нет
            private bool m_drawed;

            // Программа или пользователь изменил выделение.
            internal bool m_programSelection;
        #endregion

            #region methods
            /// <summary>
            /// Событие, вызываемое при смене шрифта.
            /// </summary>
            /// <param name="value">Шрифт.</param>
            private void onFontChanged(System.Drawing.Font value)
            {
                // Wraps the new font in EventArgs<Font> for FontChanged subscribers.
                if (FontChanged != null)
                {
                    this.FontChanged(this, new EventArgs<System.Drawing.Font>(value));
                }
            }

            /// <summary>
            /// Moves the caret to an absolute position value. It updates m_posInElement, the
            /// element index, the paragraph and the drawing point, then sets m_position. An empty
            /// or null element list returns early and leaves all state unchanged.
            /// </summary>
            internal void acceptPosition(int value)
            {
                List<Element> elements = Parent.document.Elements;
                if (elements == null || elements.Count < 1)
                {
                    return;
                }

                // length holds the characters still to consume while scanning elements; whatever
                // is left over at the end is subtracted from value.
                int length = value;
                PrintElement newElement = null;
                // Fast path when the target lies inside the current element: the element starts at
                // m_position - m_posInElement and the new offset must not exceed its Length.
                // Example: m_position 20, offset 5, Length 8: the element covers 15..23, so value
                // 22 gives offset 7.
                if (CurrentElement != null && m_posInElement <= (CurrentElement as PrintElement).Length && value >= m_position - m_posInElement && m_posInElement + value - m_position <= (CurrentElement as PrintElement).Length)
                {
                    length = 0;
                    newElement = CurrentElement as PrintElement;
                    m_posInElement += value - m_position;
                }
                else
                {
                    // Target 0: the caret goes to the first PrintText. The Lengths of non-text
                    // PrintElements before it are added to value, so m_position ends just after
                    // them. For example, one non-text element of Length 1 gives m_position 1 and
                    // offset 0.
                    if (length == 0)
                    {
                        m_posInElement = 0;
                        int i = CurrentElementIndex;
                        for (int j = 0; j < elements.Count; j++)
                        {
                            if (elements[j] is PrintElement)
                            {
                                if (elements[j] is PrintText)
                                {
                                    i = j;
                                    break;
                                }
                                else
                                {
                                    value += (elements[j] as PrintElement).Length;
                                }
                            }
                        }
                        this.CurrentElementIndex = i;

                        // Walks back to the nearest ParagraphDelimiter. If there is none and the
                        // caret is at index 0, a delimiter is inserted at the front and the index
                        // shifted by one, so a paragraph always precedes the caret's element.
                        int k = CurrentElementIndex;
                        while ((k >= 0) && !(elements[k] is ParagraphDelimiter))
                        {
                            k--;
                        }
                        if (k >= 0 && (elements[k] as ParagraphDelimiter) != CurrentParagraph)
                        {
                            CurrentParagraph = elements[k] as ParagraphDelimiter;
                        }
                        else if ((-1 == k) && (CurrentElementIndex == 0))
                        {
                            CurrentParagraph = new ParagraphDelimiter(Parent.document);
                            Parent.document.Elements.Insert(CurrentElementIndex, CurrentParagraph);
                            CurrentElementIndex++;
                        }
                    }
                    else
                    {
                        m_posInElement = 0;
                        int i = CurrentElementIndex;
                        // Consumes the Lengths of PrintElements from the start. Example with
                        // Lengths 1, 5, 3: value 6 stops at element 1 with offset 5, because the
                        // remainder 0 meets a non-empty element. Value 7 lands in element 2 with
                        // offset 2.
                        for (int j = 0; (j < elements.Count) && (length >= 0); j++)
                        {
                            if (elements[j] is PrintElement)
                            {
                                // Zero-length elements met after the remainder reaches 0 are still
                                // taken, so the caret can settle on them.
                                if (length == 0 && (elements[j] as PrintElement).Length != 0)
                                {
                                    break;
                                }
                                newElement = elements[j] as PrintElement;
                                i = j;
                                if (newElement.Length <= length)
                                {
                                    length -= newElement.Length;
                                    m_posInElement = newElement.Length;
                                }
                                else
                                {
                                    m_posInElement = length;
                                    length = 0;
                                    break;
                                }
                            }
                        }
                        this.CurrentElementIndex = i;

                        int k = CurrentElementIndex;
                        while ((k >= 0) && !(elements[k] is ParagraphDelimiter))
                        {
                            k--;
                        }
                        if (k >= 0 && (elements[k] as ParagraphDelimiter) != CurrentParagraph)
                        {
                            CurrentParagraph = elements[k] as ParagraphDelimiter;
                        }
                        else if ((-1 == k) && (CurrentElementIndex == 0))
                        {
                            CurrentParagraph = new ParagraphDelimiter(Parent.document);
                            Parent.document.Elements.Insert(CurrentElementIndex, CurrentParagraph);
                            CurrentElementIndex++;
                        }
                    }
                }

                // When a print element was chosen, UpdateGeometry recomputes the caret's geometry.
                // Otherwise the point is copied from the element's Location into the field
                // directly, so PointChanged is not raised.
                if (newElement != null)
                {
                    UpdateGeometry();
                }
                else
                {
                    m_point = (CurrentElement as PrintElement).Location;
                }

                // Clamps to the document end. Example: with total length 9, value 12 leaves length
                // 3 and m_position becomes 9; in the fast path length is 0 and m_position equals
                // value.
                m_position = value - length;

            }
            #endregion
        }
    }
}
