/*
 * Provides caret-level editing for RichEdit: selecting the word at the caret, reading and toggling
 * font effects, Home/End movement, paragraph spacing and indent properties, and walking the
 * selected paragraphs, plus Document members for its element list, word-wrap settings and
 * measuring. The caret works on Parent.document.Elements, a flat list in which PrintElement
 * lengths add up to the character Position. m_posInElement is the offset inside CurrentElement at
 * CurrentElementIndex, and the nearest ParagraphDelimiter at or before an element is treated as
 * that element's paragraph. ApplyEffect and GetSelectedParagraphs move Position temporarily and
 * set it back only when they run to completion. ApplyEffect cuts elements at the selection bounds
 * with Split before flagging them, and hands back an RTF round-trip copy of the selection for
 * restoring.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Pelvira;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Drawing.Printing;
using Multicad.Misc;
using System.Drawing.Imaging;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Multicad.Scaling;
using System.Resources;
using Pelvira.Text;
using System.Drawing.Text;
using System.Drawing.Drawing2D;

namespace Renlelia
{
    public partial class RichEdit : UserControl, IDisposable
    {
        #region caret sub-object

        /// <summary>
        /// Курсор текста
        /// </summary>
        public sealed partial class _Caret : IDisposable
        {
            /// <summary>
            /// Выделить текущее слово
            /// </summary>
            public void SelectCurrentWord()
            {
                // Any existing selection is dropped first, so the word bounds come from the bare
                // caret and the result replaces the old selection.
                if (SelectionLength != 0)
                    RemoveSelection();
                // Works only when the caret is in a PrintText that is not the first element;
                // otherwise nothing is selected.
                if (CurrentElement is PrintText && CurrentElementIndex > 0)
                {
                    // Both bounds start at the caret's character Position; the backward scan
                    // lowers startPosition and the forward scan raises endPosition by one for each
                    // letter or digit.
                    int startPosition = Position, endPosition = Position;
                    Element currentElement;
                    char c;
                    int sim = 0;
                    int index;
                    // At an element start, the character before the caret is the last one of the
                    // previous element, so the scan begins there if that element is text;
                    // otherwise it stays in the current element at offset zero.
                    if (m_posInElement == 0)
                    {
                        index = CurrentElementIndex - 1;
                        currentElement = Parent.document.Elements[index];
                        if (currentElement is PrintText)
                            sim = (currentElement as PrintText).Text.Length - 1;
                        else
                        {
                            index = CurrentElementIndex;
                            currentElement = CurrentElement;
                            sim = m_posInElement;
                        }
                    }
                    else
                    {
                        // Inside the element, the character before the caret is at m_posInElement
                        // - 1.
                        index = CurrentElementIndex;
                        currentElement = CurrentElement;
                        sim = m_posInElement - 1;
                    }
                    c = (currentElement as PrintText).Text[sim];
                    // Each letter or digit moves startPosition one left. When the scan runs off an
                    // element's start, it goes on at the end of the previous text element, and it
                    // stops at the first element, at a non-text element or at any other character.
                    // Example: in "abc def" with the caret between "d" and "e", "d" is counted and
                    // the space stops the scan, so startPosition ends one below Position.
                    while (Char.IsLetterOrDigit(c))
                    {
                        startPosition--;
                        if (sim == 0)
                        {
                            if (index == 0)
                                break;
                            index--;
                            currentElement = Parent.document.Elements[index];
                            if (!(currentElement is PrintText))
                                break;
                            else
                                sim = (currentElement as PrintText).Text.Length;
                        }
                        if (sim > 0)
                            sim--;
                        c = (currentElement as PrintText).Text[sim];
                    }
                    // The forward scan restarts from the caret: the character after it is at
                    // m_posInElement, or at the start of the next element when the caret sits at
                    // the end of its own.
                    currentElement = CurrentElement;
                    if (m_posInElement == (CurrentElement as PrintText).Text.Length)
                    {
                        // With no usable text after the element's end, only the part left of the
                        // caret is selected.
                        if (CurrentElementIndex + 1 == Parent.document.Elements.Count
                            || !(Parent.document.Elements[CurrentElementIndex + 1] is PrintText)
                            || (Parent.document.Elements[CurrentElementIndex + 1] as PrintText).Text.Length == 0)
                        {
                            SelectionStart = startPosition;
                            SelectionLength = endPosition - startPosition;
                            return;
                        }
                        index = CurrentElementIndex + 1;
                        currentElement = Parent.document.Elements[index];
                        sim = 0;
                    }
                    else
                    {
                        index = CurrentElementIndex;
                        currentElement = CurrentElement;
                        sim = m_posInElement;
                    }
                    c = (currentElement as PrintText).Text[sim];
                    // Each letter or digit moves endPosition one right. At an element's last
                    // character the scan moves to the next text element with sim = -1, so the
                    // following increment reads index 0. Continuing the example, "e" and "f" give
                    // endPosition = Position + 2, and the selection is "def" with length 3.
                    while (Char.IsLetterOrDigit(c))
                    {
                        endPosition++;
                        if (sim + 1 == (currentElement as PrintText).Text.Length)
                        {
                            index++;
                            if (index == Parent.document.Elements.Count)
                                break;
                            currentElement = Parent.document.Elements[index];
                            if (!(currentElement is PrintText))
                                break;
                            else
                                sim = -1;
                            // An empty text element has no character to read. The decrement
                            // cancels the increment of the next pass, which moves straight on to
                            // the following element, so empty elements add nothing to the word's
                            // length.
                            if ((currentElement as PrintText).Text.Length == 0)
                            {
                                endPosition--;
                                continue;
                            }
                        }
                        sim++;
                        c = (currentElement as PrintText).Text[sim];
                    }
                    // The selection runs from the word's first character to one past its last.
                    SelectionStart = startPosition;
                    SelectionLength = endPosition - startPosition;
                }
            }

            /// <summary>
            /// Value triple of a caret position and a selection start and length.
            /// </summary>
            private struct state
            {
                public int Position;
                public int SelectionStart;
                public int SelectionLength;
            }

            /// <summary>
            /// Определить является ли элемент, в котором находится каретка надстрочным
            /// </summary>
            public bool IsSuperscript
            {
                get
                {
                    // True only when the caret's element is a PrintElement whose FontEffects has
                    // the Superscript flag; no element or a non-print element gives false. The
                    // four properties below apply the same test with their own flags.
                    if (CurrentElement != null && CurrentElement is PrintElement)
                    {
                        if (((CurrentElement as PrintElement).TextProperties.FontEffects & Effects.Superscript) == 0)
                            return false;
                        return true;
                    }
                    return false;
                }
            }

            /// <summary>
            /// Определить является ли элемент, в котором находится каретка подстрочным
            /// </summary>
            public bool IsSubscript
            {
                get
                {
                    if (CurrentElement != null && CurrentElement is PrintElement)
                    {
                        if (((CurrentElement as PrintElement).TextProperties.FontEffects & Effects.Subscript) == 0)
                            return false;
                        return true;
                    }
                    return false;
                }
            }

            /// <summary>
            /// Определить является ли элемент, в котором находится каретка полужирным
            /// </summary>
            public bool IsBold
            {
                get
                {
                    if (CurrentElement != null && CurrentElement is PrintElement)
                    {
                        if (((CurrentElement as PrintElement).TextProperties.FontEffects & Effects.Bold) == 0)
                            return false;
                        return true;
                    }
                    return false;
                }
            }

            /// <summary>
            /// Определить является ли элемент, в котором находится каретка наклонным
            /// </summary>
            public bool IsItalic
            {
                get
                {
                    if (CurrentElement != null && CurrentElement is PrintElement)
                    {
                        if (((CurrentElement as PrintElement).TextProperties.FontEffects & Effects.Italic) == 0)
                            return false;
                        return true;
                    }
                    return false;
                }
            }
            
            /// <summary>
            /// Определить является ли элемент, в котором находится каретка подчеркнутым
            /// </summary>
            public bool IsUnderline
            {
                get
                {
                    if (CurrentElement != null && CurrentElement is PrintElement)
                    {
                        if (((CurrentElement as PrintElement).TextProperties.FontEffects & Effects.Underline) == 0)
                            return false;
                        return true;
                    }
                    return false;
                }
            }

            /// <summary>
            /// Применить шрифтовой эффект
            /// </summary>
            /// <param name="effect">Эффект</param>
            /// <param name="prewElements">Элементы восстановления</param>
            public void ApplyEffect(Effects effect, out List<Element> prewElements)
            {
                // Always assigned. It stays empty unless a selection is processed; it then holds a
                // copy of the selected content taken before any change.
                prewElements = new List<Element>();
                if (SelectionLength == 0)
                {
                    PrintElement current = CurrentElement as PrintElement;
                    if (current == null)
                        return;
                    bool noLeftWordBorderReached = false, noLetterDigitOnLeft = false,
                        noRightWordBorderReached = false, noLetterDigitOnRight = false,
                        letterDigitNearby = false, exists = false;
                    // An empty text element gets the effect directly, so nothing needs splitting
                    // and text typed there carries the new state.
                    if (CurrentElement is PrintText && (CurrentElement as PrintText).Text == "")
                    {
                        // mode records the flag's current state (ModeOn when set, ModeOff when
                        // not) and is passed with the flag to _setEffectToElement.
                        EffectMode mode = ((CurrentElement as PrintElement).TextProperties.FontEffects & effect) == 0 ? EffectMode.ModeOff : EffectMode.ModeOn;
                        _setEffectToElement(effect, CurrentElement as PrintElement, mode);
                        return;
                    }
                    // Looks at the previous element: exists tells whether it is text, and
                    // letterDigitNearby whether its last character is a letter or digit.
                    if (CurrentElementIndex > 0)
                    {
                        Element element = Parent.document.Elements[CurrentElementIndex - 1];
                        exists = element is PrintText;
                        if (element is PrintText && (element as PrintText).Text.Length > 0)
                            letterDigitNearby = Char.IsLetterOrDigit((element as PrintText).Text[(element as PrintText).Text.Length - 1]);
                    }
                    // The caret is at a left word border when it stands at an element start with
                    // no preceding text, or after text that ends in a non-letter, non-digit.
                    if (m_posInElement == 0 &&
                        (CurrentElementIndex == 0 || !exists || (exists && !letterDigitNearby)))
                        noLeftWordBorderReached = true;
                    // Inside text, a non-letter, non-digit right before the caret also puts the
                    // caret outside a word.
                    if (m_posInElement != 0
                        && CurrentElement is PrintText
                        && !Char.IsLetterOrDigit((CurrentElement as PrintText).Text[m_posInElement - 1]))
                        noLetterDigitOnLeft = true;

                    bool text = false;
                    text = CurrentElement is PrintElement;
                    // Same test on the next element's first character, reusing exists and
                    // letterDigitNearby.
                    if (CurrentElementIndex < Parent.document.Elements.Count && CurrentElementIndex + 1 < Parent.document.Elements.Count)
                    {
                        Element element = Parent.document.Elements[CurrentElementIndex + 1];
                        exists = element is PrintText;
                        if (element is PrintText && (element as PrintText).Text.Length > 0)
                            letterDigitNearby =
                                Char.IsLetterOrDigit((element as PrintText).Text[0]);
                    }
                    // A right border is reached at the end of the element when it is the last one,
                    // or when the next one is not text starting with a letter or digit.
                    if ((text && (CurrentElement as PrintElement).Length == m_posInElement || !text && m_posInElement > 0) &&
                        (CurrentElementIndex + 1 == Parent.document.Elements.Count || !exists || (exists && !letterDigitNearby)))
                        noRightWordBorderReached = true;
                    // Inside text, a non-letter, non-digit right after the caret also counts.
                    if (CurrentElement is PrintText
                        && m_posInElement != (CurrentElement as PrintText).Text.Length
                        && !Char.IsLetterOrDigit((CurrentElement as PrintText).Text[m_posInElement]))
                        noLetterDigitOnRight = true;
                    // If any of the four flags is set, the caret is not inside a word. The element
                    // is then split at the caret, and a new empty PrintText with copied text
                    // properties is inserted after it and made current to take the effect.
                    // Otherwise SelectCurrentWord selects the word, and the branch below changes
                    // all of it; "wo|rd" has letters on both sides, so "word" is changed. If
                    // nothing gets selected, no element changes.
                    if (noLeftWordBorderReached | noLetterDigitOnLeft | noRightWordBorderReached | noLetterDigitOnRight)
                    {
                        PrintText paragraph;
                        if (CurrentElement is PrintText && (CurrentElement as PrintText).Text == "")
                            paragraph = CurrentElement as PrintText;
                        else
                        {
                            Split();
                            paragraph = new PrintText(Parent.document) { Text = "" };
                            paragraph.TextProperties.CopyFrom(current.TextProperties);
                            Parent.document.Elements.Insert(CurrentElementIndex + 1, paragraph);
                            CurrentElementIndex++;
                        }
                        EffectMode mode = ((CurrentElement as PrintElement).TextProperties.FontEffects & effect) == 0 ? EffectMode.ModeOff : EffectMode.ModeOn;
                        _setEffectToElement(effect, CurrentElement as PrintElement, mode);
                        return;
                    }
                    else
                        SelectCurrentWord();
                }
                if (SelectionLength != 0)
                {
                    // mode is taken from the caret's element, so the whole selection follows the
                    // flag's state there; ModeOn is kept when the caret is not on a PrintElement.
                    EffectMode mode = EffectMode.ModeOn;
                    if (CurrentElement is PrintElement)
                        mode = ((CurrentElement as PrintElement).TextProperties.FontEffects & effect) == 0 ? EffectMode.ModeOff : EffectMode.ModeOn;
                    int posInitial = Position, selectionStart, selectionEnd;
                    GetSelectionPositions(out selectionStart, out selectionEnd);
                    // The selected range is exported as RTF and parsed into a separate Document,
                    // whose elements become the restore copy in prewElements.
                    Document pr = new Document(Pelvira.Text.RTF.Node.Parse(Parent.document.GetRtf(selectionStart, selectionEnd)));
                    prewElements.Clear();
                    prewElements.AddRange(pr.Elements);
                    // Splitting at the end first and counting elements shows whether the split at
                    // the start added one. If it did, the caret's element now ends at
                    // selectionStart and the first selected element is the next one.
                    Position = selectionEnd;
                    Split();
                    int elementsLengthEnd = Parent.document.Elements.Count;
                    Position = selectionStart;
                    Split();
                    int i = CurrentElementIndex;
                    // The index also moves on when no split happened but the caret already sits at
                    // the end of an element that is not the last.
                    if ((elementsLengthEnd != Parent.document.Elements.Count
                        || CurrentElementIndex < Parent.document.Elements.Count - 1
                        && CurrentElement is PrintElement
                        && (CurrentElement as PrintElement).Length == m_posInElement
                        && Position == selectionStart))
                        i++;
                    Element el = Parent.document.Elements[i];
                    int sum = Position;
                    // Adds element lengths to sum from the selection start and flags each element
                    // until sum reaches selectionEnd. For a selection 3..10 over elements of
                    // length 4 and 3 starting at 3, sum goes 3, 7, 10 and both elements change. A
                    // non-print element or the list end stops the walk early.
                    while (sum < selectionEnd)
                    {
                        if (!(el is PrintElement))
                            break;
                        _setEffectToElement(effect, el as PrintElement, mode);
                        sum += (el as PrintElement).Length;
                        i++;
                        if (i >= Parent.document.Elements.Count)
                            break;
                        el = Parent.document.Elements[i];
                    }
                    // The caret goes back to where it was, and the selection collapses to an empty
                    // one at m_position.
                    Position = posInitial;
                    SelectionStart = m_position;
                    SelectionLength = 0;
                }
            }

            /// <summary>
            /// Перейти к началу строки
            /// </summary>
            public void Home()
            {
                Element currentElement = CurrentElement;
                if (currentElement == null)
                    return;
                else
                {
                    // Starts from the character position at the current element's end, then
                    // subtracts the length of each print element back to the nearest
                    // ParagraphDelimiter, whose own length is not subtracted. Example: m_position
                    // 7, element length 4 and offset 2 give 9; stepping back over elements of
                    // length 4 and 5 gives 0. This finds the paragraph start in the list, while
                    // End works from Y locations.
                    int newPosition = m_position + (currentElement as PrintElement).Length - m_posInElement;
                    m_posInElement = 0;
                    while (CurrentElement != null && !(CurrentElement is ParagraphDelimiter))
                    {
                        if (CurrentElement is PrintElement)
                            newPosition -= (CurrentElement as PrintElement).Length;
                        CurrentElementIndex--;
                        // Running off the start of the list clamps to the first element and to
                        // position 0.
                        if (CurrentElementIndex < 0)
                        {
                            CurrentElementIndex = 0;
                            newPosition = 0;
                            break;
                        }
                    }
                    Position = newPosition;
                }
            }

            /// <summary>
            /// Перейти к концу строки
            /// </summary>
            public void End()
            {
                PrintElement currentElement = CurrentElement as PrintElement;
                if (currentElement == null)
                    return;
                // Begins at the current element's end, then adds the lengths of following print
                // elements until one for which Util.FGT(its Y, the current element's Y) is true;
                // non-print elements are skipped without ending the scan. Example: m_position 12,
                // offset 2 and length 5 give 15, and a following element of length 3 that does not
                // stop the scan makes it 18.
                int newPosition = m_position - m_posInElement;
                newPosition += currentElement.Length;
                float currentLocation = currentElement.Location.Y;
                int i = CurrentElementIndex + 1;
                while (i < Parent.document.Elements.Count)
                {
                    PrintElement test = Parent.document.Elements[i] as PrintElement;
                    if (test == null)
                    {
                        i++;
                        continue;
                    }
                    if (Util.FGT(test.Location.Y, currentLocation))
                        break;
                    newPosition += test.Length;
                    i++;
                }
                Position = newPosition;
            }

            /// <summary>
            /// Межстрочный интервал
            /// </summary>
            public float LineSpacing
            {
                // Reads from the caret's paragraph. The setter writes there with no selection, and
                // otherwise to each paragraph yielded by GetSelectedParagraphs.
                get { return CurrentParagraph.Properties.LineSpacing; }
                set
                {
                    if (SelectionLength == 0)
                    {
                        if (value != CurrentParagraph.Properties.LineSpacing)
                            CurrentParagraph.Properties.LineSpacing = value;
                    }
                    else
                    {
                        // While the left mouse button is held, setting a value over a selection
                        // changes nothing.
                        if ((MouseButtons & MouseButtons.Left) != MouseButtons.Left)
                        foreach (ParagraphDelimiter paragraph in GetSelectedParagraphs())
                            if (value != paragraph.Properties.LineSpacing)
                                paragraph.Properties.LineSpacing = value;
                    }
                }
            }

            /// <summary>
            /// Отступ строки
            /// </summary>
            public float LineIndent
            {
               get { return CurrentParagraph.Properties.LineIndent; }
              set
                {
                    if (SelectionLength == 0)
                    {
                        if (value != CurrentParagraph.Properties.LineIndent)
                        {
                            // When the old LineIndent is positive, this test passes and
                            // FirstLineIndent shrinks by the change, so the sum of the two stays
                            // the same: with FirstLineIndent 15 and LineIndent 10, setting 12
                            // gives 13 and 12, still 25.
                            if (CurrentParagraph.Properties.FirstLineIndent - CurrentParagraph.Properties.LineIndent
                                < CurrentParagraph.Properties.FirstLineIndent)
                                CurrentParagraph.Properties.FirstLineIndent -= value - CurrentParagraph.Properties.LineIndent;
                            CurrentParagraph.Properties.LineIndent = value;
                        }
                    }
                    else
                        foreach (ParagraphDelimiter paragraph in GetSelectedParagraphs())
                            if (value != paragraph.Properties.LineIndent)
                            {
                                // Each selected paragraph gets the same adjustment as the
                                // single-paragraph case.
                                if (paragraph.Properties.FirstLineIndent - paragraph.Properties.LineIndent
                                    < paragraph.Properties.FirstLineIndent)
                                    paragraph.Properties.FirstLineIndent -= value - paragraph.Properties.LineIndent;
                                paragraph.Properties.LineIndent = value;
                            }
                }
            }

            /// <summary>
            /// Отступ первой строки
            /// </summary>
            public float FirstLineIndent
            {
                get { return CurrentParagraph.Properties.FirstLineIndent; }
              set
                {
                    if (SelectionLength == 0)
                    {
                        // The setter stores the given value minus LineIndent: with LineIndent 10,
                        // setting 25 stores 15. A value equal to the stored figure changes
                        // nothing.
                        if (value != CurrentParagraph.Properties.FirstLineIndent && CurrentParagraph.Properties.FirstLineIndent != value)
                            CurrentParagraph.Properties.FirstLineIndent = value - CurrentParagraph.Properties.LineIndent;
                    }
                    else
                        foreach (ParagraphDelimiter paragraph in GetSelectedParagraphs())
                            if (value != paragraph.Properties.FirstLineIndent && paragraph.Properties.FirstLineIndent != value)
                                paragraph.Properties.FirstLineIndent = value - paragraph.Properties.LineIndent;
                }
            }
            
            /// <summary>
            /// Пройти по циклу выделенных параграфов
            /// </summary>
            /// <returns>Вернуть параграф</returns>
            public IEnumerable<ParagraphDelimiter> GetSelectedParagraphs()
            {
                // As an iterator, this runs only when enumerated, and it yields nothing without a
                // selection. It moves Position to the selection start while running and restores
                // it only after the last item, so a caller that stops early leaves the caret at
                // selectionStart.
                if (m_selectionLength != 0)
                {
                    int initialPosition;
                    int i;
                    int selectionStart, selectionEnd;
                    GetSelectionPositions(out selectionStart, out selectionEnd);
                    initialPosition = Position;
                    Position = selectionStart;
                    // A selection that starts at the end of an element followed directly by a
                    // ParagraphDelimiter is treated as starting at that delimiter.
                    if (CurrentElement is PrintElement && (CurrentElement as PrintElement).Length == m_posInElement
                        && CurrentElementIndex < Parent.document.Elements.Count - 1
                        && Parent.document.Elements[CurrentElementIndex + 1] is ParagraphDelimiter)
                        CurrentElementIndex++;
                    // Scans back to the nearest ParagraphDelimiter at or before the start; that
                    // paragraph is yielded first.
                    for (i = CurrentElementIndex;
                        i > -1 && (!(Parent.document.Elements[i] is ParagraphDelimiter));
                        i--) ;
                    if (i > -1 && Parent.document.Elements[i] is ParagraphDelimiter)
                    {
                        yield return Parent.document.Elements[i] as ParagraphDelimiter;
                        i++;
                    }
                    int sum = selectionStart;
                    bool beforeEnd = false;
                    // When the delimiter directly precedes the caret's element, only the part of
                    // that element after the caret counts toward sum, the character position
                    // reached so far.
                    if (i == CurrentElementIndex)
                    {
                        if (Parent.document.Elements[i] is PrintElement)
                            sum += (Parent.document.Elements[i] as PrintElement).Length - m_posInElement;
                        i++;
                    }
                    // Later delimiters are yielded only while sum is below selectionEnd - 1: with
                    // selectionEnd 20, a delimiter reached at sum 19 is not yielded. beforeEnd is
                    // set once sum reaches selectionEnd, but the current element is still
                    // processed before the loop ends.
                    while (i < Parent.document.Elements.Count && !beforeEnd)
                    {
                        if (sum >= selectionEnd)
                            beforeEnd = true;
                        if ((Parent.document.Elements[i] is ParagraphDelimiter) && !(sum >= selectionEnd - 1))
                        {
                            yield return Parent.document.Elements[i] as ParagraphDelimiter;
                        }
                        if (Parent.document.Elements[i] is PrintElement)
                            sum += (Parent.document.Elements[i] as PrintElement).Length;
                        i++;
                    }
                    Position = initialPosition;
                    yield break;
                }
            }
        }

        #endregion

        #region document sub-object

        /// <summary>
        /// Документ
        /// </summary>
        public sealed partial class Document
        {
            /// <summary>
            /// Static, so one string-keyed table of tagProcessor entries is shared by every
            /// Document.
            /// </summary>
            private static Dictionary<string, tagProcessor> processors;
            /// <summary>
            /// Элементы документа
            /// </summary>
            public List<Element> Elements { get; private set; }
            /// <summary>
            /// Содержит ли документ заголовок
            /// </summary>
            public bool HasHeader
            {
                get
                {
                    // False for a missing or empty list; otherwise true when any
                    // ParagraphDelimiter has the Header paragraph type.
                    if (Elements == null || Elements.Count() == 0)
                        return false;
                    return Elements.FindIndex(delegate(Element x)
                    {
                        return (x is ParagraphDelimiter && (x as ParagraphDelimiter).Properties.Type == ParagraphType.Header);
                    }) > -1;
                }
            }

            private WordWrapMode wordWrap;
            private float wordWrapWidth;
            private MeasureDelegate measureDelegate;

            /// <summary>
            /// Static, so its value is shared by all Document instances.
            /// </summary>
            private static int _currentListID;

            /// <summary>
            /// Режим переноса слов
            /// </summary>
            public WordWrapMode WordWrap
            {
                get { return wordWrap; }
                set
                {
                    // onWordWrapChanged fires only on an actual change; assigning the same mode
                    // raises nothing.
                    if (wordWrap != value)
                    {
                        wordWrap = value;
                        onWordWrapChanged(EventArgs.Empty);
                    }
                }
            }

            /// <summary>
            /// Ширина при переносе слов
            /// </summary>
            public float WordWrapWidth
            {
                get { return wordWrapWidth; }
                set
                {
                    // The float width is compared exactly before onWordWrapWidthChanged is raised.
                    if (wordWrapWidth != value)
                    {
                        wordWrapWidth = value;
                        onWordWrapWidthChanged(EventArgs.Empty);
                    }
                }
            }

            /// <summary>
            /// Функция измерения
            /// </summary>
            public MeasureDelegate MeasureDelegate
            {
                get { return measureDelegate; }
                set
                {
                    // Every assignment, even of the same delegate, calls Update on each
                    // PrintElement; Elements must already be set.
                    measureDelegate = value;
                    for (int i = 0; i < Elements.Count; i++)
                        if (Elements[i] is PrintElement)
                            (Elements[i] as PrintElement).Update();
                }
            }

            /// <summary>
            /// Таблица списков
            /// </summary>
            public SortedDictionary<int, ListDescriptor> ListTable
            {
                // Returns the document's own SortedDictionary, ordered by its int key, so changes
                // made through it change the document's table.
                get { return listTable; }
            }
        }
        #endregion
    }
}
