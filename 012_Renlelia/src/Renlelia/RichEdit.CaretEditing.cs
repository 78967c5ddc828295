/*
 * Implements the editing operations of the rich edit caret: typing characters, tabs and line
 * breaks, inserting print elements and text blocks, pasting RTF or plain text, restoring deleted
 * elements, deleting the selection, toggling underline and effects, and moving by words. The
 * document is a flat list Parent.document.Elements in which ParagraphDelimiter and PrintText items
 * are both PrintElements with a Length, and the caret is tracked as CurrentElementIndex plus
 * m_posInElement inside that element, alongside the global offset m_position. Most edits first
 * call Split so the caret sits on an element boundary. They then insert at CurrentElementIndex or
 * CurrentElementIndex + 1, update the paragraphs that follow, raise OnTextChanged and finally
 * assign Position. Paste and Undelete walk their source list backwards and insert every element
 * into the same caret-relative slot, so the inserted run ends up in the source order. Push and Pop
 * keep a stack of position and selection snapshots.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using Pelvira.Text;
using Renlelia.GUI;

namespace Renlelia
{
    public partial class RichEdit : UserControl, IDisposable
    {
        public sealed partial class _Caret : IDisposable
        {
            private bool m_drawCursor = true;
            
            /// <summary>
            /// Recomputes the caret point and height from the current element. A caret resting on a
            /// ParagraphDelimiter is moved onto the element after it and placed at that element's X
            /// and the delimiter's Y, so it is drawn at the start of the next line. It then drops a
            /// trailing empty PrintText that merely repeats the effects of the text before it.
            /// </summary>
            internal void UpdateGeometry()
            {
                PrintElement pe = CurrentElement as PrintElement;

                if (pe is ParagraphDelimiter)
                {
                    // When the delimiter is the last element, an empty PrintText is appended
                    // first, so that the increment below always lands on a real element.
                    if (CurrentElementIndex + 1 == Parent.document.Elements.Count)
                    {
                        PrintText defValuesPT = PrintText.CreateEmptyPrintText(Parent.document);
                        Parent.document.Elements.Add(defValuesPT);
                    }

                    CurrentElementIndex++;
                    m_posInElement = 0;
                    // pe still refers to the delimiter here, so the new X comes from the next
                    // element and the Y from the delimiter.
                    m_point = new PointF((CurrentElement as PrintElement).Location.X, pe.Location.Y);
                }
                else
                    m_point = pe.PointFromPosition(m_posInElement);

                List<Element> elements = Parent.document.Elements;
                int count = elements.Count;

                // Requires at least three elements. For example, with [delimiter, "ab", ""] and
                // equal effects, the empty tail is removed; a caret that was on index 2 moves to
                // index 1 with m_posInElement 2, the end of "ab".
                if (count > 2 && elements[count - 2] is PrintText && elements[count - 1] is PrintText)
                {
                    PrintText lastPT = elements[count - 1] as PrintText;
                    Effects lastEffect = lastPT.TextProperties.FontEffects;
                    bool areDifferentEffects = (elements[count - 2] as PrintText).TextProperties.FontEffects != lastEffect;
                    // An empty last PrintText whose FontEffects differ from the previous PrintText
                    // is left in place.
                    if (lastPT.Length == 0 && !areDifferentEffects)
                    {
                        if (CurrentElementIndex == count - 1)
                        {
                            CurrentElementIndex--;
                            m_posInElement = (elements[count - 2] as PrintText).Length;
                        }

                        elements.RemoveAt(count - 1);
                    }
                }

                // In the delimiter case pe is still the delimiter, so the height is taken from it
                // and not from the element the caret moved onto.
                m_height = pe.Size.Height;

                // Empty elements can measure zero high, so the font height is used instead to keep
                // the caret visible.
                if (m_height == 0)
                    m_height = pe.TextProperties.Font.Height;
            }

#region public
            /// <summary>
            /// Stores the owning control, reads the system caret blink interval and starts a
            /// background thread running cursorDrawCicle.
            /// </summary>
            public _Caret(RichEdit parent)
            {
                Parent = parent;
                BlinkTime = NativeMethods.GetCaretBlinkTime();
                new Thread(new ParameterizedThreadStart(cursorDrawCicle)).Start();
            }

            /// <summary>
            /// Aborts the blink thread when one is recorded; the finally block clears the field
            /// even if Abort throws.
            /// </summary>
            public void Dispose()
            {
                if (m_blinkThread != null)
                {
                    try
                    {
                        m_blinkThread.Abort();
                    }
                    finally
                    {
                        m_blinkThread = null;
                    }
                }
            }

            /// <summary>
            /// Inserts pe at the caret, followed by a PrintText holding a single space. Null or
            /// zero-length elements are ignored. The caret ends just after pe and before the space:
            /// at position 10 with a pe of length 1, Position becomes 11.
            /// </summary>
            public void InsertPrintElement(PrintElement pe)
            {
                if (pe == null || pe.Length <= 0)
                    return;

                Split();
                int newPos = m_position;
                int currentElementLength = 0;
                // The one-space PrintText is always placed directly after pe.
                PrintText defValuesPT = new PrintText(Parent.document);
                defValuesPT.Text = " ";

                if (CurrentElement is PrintElement)
                    currentElementLength = (CurrentElement as PrintElement).Length;

                // At the start of a non-empty element, pe goes before that element. Otherwise,
                // after a Split or inside an empty element, it goes after it.
                if ((m_posInElement == 0) && (currentElementLength > 0))
                {
                    Parent.document.Elements.Insert(CurrentElementIndex, pe);
                    Parent.document.Elements.Insert(CurrentElementIndex + 1, defValuesPT);
                }
                else
                {
                    Parent.document.Elements.Insert(CurrentElementIndex + 1, pe);
                    Parent.document.Elements.Insert(CurrentElementIndex + 2, defValuesPT);
                }

                // pe is attached to this document and updated only after it is in the list.
                pe.Parent = Parent.document;
                pe.Update();
                newPos += pe.Length;
                Parent.OnTextChanged(EventArgs.Empty);
                Parent.Refresh();
                Position = newPos;
            }

            /// <summary>
            /// Parses text as RTF first; when that returns null, the text is converted with
            /// plainToRtf and parsed again. The resulting temporary Document supplies the elements
            /// to insert. Nothing happens when it has no elements.
            /// </summary>
            public void Paste(string text)
            {
                bool needNumerate = true;
                string content = text;

                Pelvira.Text.RTF.Node root = Pelvira.Text.RTF.Node.Parse(content, true) ?? Pelvira.Text.RTF.Node.Parse(plainToRtf(content));
                Document tempDocument = new Document(root);

                if (tempDocument.Elements == null || tempDocument.Elements.Count == 0)
                    return;

                // needNumerate is false only when the parsed document starts with a
                // ParagraphDelimiter that is not a list item. It later decides whether that
                // delimiter's line spacing is copied.
                ParagraphDelimiter firstPar = tempDocument.Elements[0] as ParagraphDelimiter;

                if (firstPar != null && firstPar.Properties.ListDescriptorID == 0)
                    needNumerate = false;

                // Pasted elements are measured with this control's measure delegate.
                tempDocument.MeasureDelegate = Parent.document.MeasureDelegate;

                // Split runs before the selection is removed, and both run before newPos is read,
                // so newPos is the offset where the pasted text begins.
                Split();

                if (m_selectionLength != 0)
                    RemoveSelection();

                int newPos = m_position;
                ParagraphDelimiter currPar = CurrentParagraph;
                // textAtBegin as named is true when the caret is past the start of its element. It
                // controls whether an empty pasted PrintText that follows a delimiter is skipped.
                bool textAtBegin = m_posInElement > 0 && CurrentElementIndex <= Parent.document.Elements.Count - 1;

                // вставляем элементы в обратном порядке,
                // т.к. не могут 2 абзаца идти подряд
                for (int iel = tempDocument.Elements.Count - 1; iel > 0; --iel)
                {
                    // Element 0 of the parsed document is never inserted, because the loop stops
                    // at index 1. PrintElements are placed before or after the caret element. An
                    // empty PrintText is skipped when it follows a delimiter while textAtBegin
                    // holds, or when it sits at index 1 between delimiters at indices 0 and 2.
                    if (tempDocument.Elements[iel] is PrintElement)
                    {
                        //проверяем что бы не было пустых элементов spt, iElement = 1
                        if (tempDocument.Elements[iel] is PrintText && (tempDocument.Elements[iel] as PrintText).Length == 0)
                            if ((iel - 1 >= 0 && tempDocument.Elements[iel - 1] is ParagraphDelimiter && textAtBegin) ||
                                (iel == 1 && tempDocument.Elements[0] is ParagraphDelimiter && tempDocument.Elements.Count >= 3 && tempDocument.Elements[2] is ParagraphDelimiter))
                                continue;

                        // A zero-length element is inserted only when it directly follows a
                        // delimiter, so each pasted paragraph keeps an element. Other zero-length
                        // elements are dropped and never attached to the document.
                        if ((tempDocument.Elements[iel] as PrintElement).Length > 0 ||
                            (iel > 0 && tempDocument.Elements[iel - 1] is ParagraphDelimiter))
                        {
                            int currentElementLength = 0;

                            if (CurrentElement is PrintElement)
                                currentElementLength = (CurrentElement as PrintElement).Length;

                            // Uses the same before/after rule as InsertPrintElement: before the
                            // caret element only when the caret is at its start and the element is
                            // not empty.
                            if ((m_posInElement == 0) && (currentElementLength > 0))
                            {
                                Parent.document.Elements.Insert(CurrentElementIndex, tempDocument.Elements[iel]);
                            }
                            else
                            {
                                Parent.document.Elements.Insert(CurrentElementIndex + 1, tempDocument.Elements[iel]);
                            }

                            // A pasted delimiter is linked between the current paragraph and its
                            // successor. If it is a list item, the current paragraph is made
                            // numerated when it is not a list; otherwise the pasted paragraph
                            // takes the current list ID.
                            if (tempDocument.Elements[iel] is ParagraphDelimiter)
                            {
                                ParagraphDelimiter pr = tempDocument.Elements[iel] as ParagraphDelimiter;

                                pr.MakeMiddle(CurrentParagraph, CurrentParagraph.NextParagraph);
                                
                                if (pr.Properties.ListDescriptorID != 0)
                                {
                                    if (CurrentParagraph.Properties.ListDescriptorID == 0)
                                        MakeCurrentParNumerated();
                                    else
                                    {
                                        // The pasted list level is saved and written back after
                                        // the ID assignment, so the level that remains is the
                                        // pasted one.
                                        int prevListLvl = pr.Properties.ListLevel;
                                        pr.Properties.ListDescriptorID = CurrentParagraph.Properties.ListDescriptorID;
                                        pr.Properties.ListLevel = prevListLvl;
                                    }
                                }

                                // Every paragraph from the inserted one to the end of the chain is
                                // updated.
                                while (pr != null)
                                {
                                    pr.Update();
                                    pr = pr.NextParagraph;
                                }
                            }

                            tempDocument.Elements[iel].Parent = Parent.document;
                            (tempDocument.Elements[iel] as PrintElement).Update();
                            // newPos accumulates the lengths of the inserted print elements. With
                            // the caret at 5 and pasted runs of length 2 and 2, the caret ends at
                            // 9, after the pasted content.
                            newPos += (tempDocument.Elements[iel] as PrintElement).Length;
                        }
                    }
                    else
                    {
                        // Elements that are not PrintElements always go directly after the caret
                        // element, whatever the caret offset.
                        Parent.document.Elements.Insert(CurrentElementIndex + 1, tempDocument.Elements[iel]);
                        tempDocument.Elements[iel].Parent = Parent.document;
                    }
                }

                // The caret's original paragraph takes the line spacing of the first pasted
                // paragraph.
                if (needNumerate && currPar != null)
                    currPar.Properties.LineSpacing = (tempDocument.Elements[0] as ParagraphDelimiter).Properties.LineSpacing;

                Parent.OnTextChanged(EventArgs.Empty);
                Parent.Refresh();
                Position = newPos;
            }

            /// <summary>
            /// Reinserts a list of previously removed elements at the caret, in the same way as
            /// Paste. Here textAtBegin is fixed once, before the loop, and alone picks before or
            /// after insertion for every element. textAtEnd plays the role that textAtBegin has in
            /// Paste when empty PrintTexts are skipped.
            /// </summary>
            public void Undelete(List<Element> elemsToUndel)
            {//восстановление удаленного фрагмента
                // The document's delegate is captured here and restored after the loop, because
                // the loop writes the delegate onto each element's current Parent, which may be
                // this document.
                var measureDel = Parent.document.MeasureDelegate;
                int newPos = m_position;
                bool textAtBegin = false;
                if (CurrentElement is PrintElement && m_posInElement == 0)
                    textAtBegin = true;
                bool textAtEnd = (m_posInElement > 0 && CurrentElementIndex <= Parent.document.Elements.Count - 1);
                // вставляем в обратном порядке, т.к. не могут 2 абзаца идти подряд
                for (var iel = elemsToUndel.Count-1; iel > 0; --iel)
                {
                    // Element 0 of the list is never restored. Each element's previous parent
                    // first receives this document's measure delegate.
                    elemsToUndel[iel].Parent.MeasureDelegate = Parent.document.MeasureDelegate;
                    if (elemsToUndel[iel] is PrintElement)
                    {
                        //in undelete spt, iElement = 1 not exist
                        if (elemsToUndel[iel] is PrintText && (elemsToUndel[iel] as PrintText).Length == 0)
                            if ((iel - 1 >= 0 && elemsToUndel[iel - 1] is ParagraphDelimiter && textAtEnd) ||
                                (iel == 1 && elemsToUndel[0] is ParagraphDelimiter && elemsToUndel.Count >= 3 && elemsToUndel[2] is ParagraphDelimiter))
                                continue;

                        if ((elemsToUndel[iel] as PrintElement).Length > 0 ||
                            (iel > 0 && elemsToUndel[iel - 1] is ParagraphDelimiter))
                        {

                            // textAtBegin is true when the caret is at offset 0 of a PrintElement,
                            // even an empty one.
                            if (textAtBegin)
                            {
                                Parent.document.Elements.Insert(CurrentElementIndex, elemsToUndel[iel]);
                            }
                            else
                            {
                                Parent.document.Elements.Insert(CurrentElementIndex + 1, elemsToUndel[iel]);
                            }

                            if (elemsToUndel[iel] is ParagraphDelimiter)
                            {
                                ParagraphDelimiter pr = elemsToUndel[iel] as ParagraphDelimiter;

                                pr.MakeMiddle(CurrentParagraph, CurrentParagraph.NextParagraph);
                                if (pr.Properties.ListDescriptorID != 0)
                                {
                                    if (CurrentParagraph.Properties.ListDescriptorID == 0)
                                        MakeCurrentParNumerated();
                                    else
                                    {
                                        int prevListLvl = pr.Properties.ListLevel;
                                        pr.Properties.ListDescriptorID = CurrentParagraph.Properties.ListDescriptorID;
                                        pr.Properties.ListLevel = prevListLvl;
                                    }
                                }

                                while (pr != null)
                                {
                                    pr.Update();
                                    pr = pr.NextParagraph;
                                }
                            }

                            elemsToUndel[iel].Parent = Parent.document;
                            (elemsToUndel[iel] as PrintElement).Update();
                            // An McEmbededBlock is updated a second time through a reference of
                            // its own type.
                            if( elemsToUndel[iel] is McEmbededBlock )
                                (elemsToUndel[iel] as McEmbededBlock).Update();

                            // The caret ends after the restored print elements, as in Paste.
                            newPos += (elemsToUndel[iel] as PrintElement).Length;
                        }
                        
                    }
                    else
                    {
                        Parent.document.Elements.Insert(CurrentElementIndex + 1, elemsToUndel[iel]);
                        elemsToUndel[iel].Parent = Parent.document;
                    }
                }

                Parent.document.MeasureDelegate = measureDel;
                Parent.OnTextChanged(EventArgs.Empty);
                Parent.Refresh();
                Position = newPos;
            }
#endregion

            /// <summary>
            /// Ensures an element boundary at the caret. Inside a PrintText, the text is cut at
            /// m_posInElement: the current element keeps the prefix, and a new PrintText with the
            /// suffix and copied font, visibility, offset, brush and effects is inserted after it.
            /// For example, "hello" with the caret at 2 becomes "he" and "llo", and the caret stays
            /// at offset 2 of "he". At either end of a PrintText nothing changes.
            /// </summary>
            internal void Split()
            {
                //каждый PrintText должен иметь одинаковый цвет/шрифт
                PrintText newPt = null;
                if (CurrentElementIndex < Parent.document.Elements.Count && Parent.document.Elements[CurrentElementIndex] is PrintText)
                {
                    // разбиваем PrintText
                    PrintText currPt = Parent.document.Elements[CurrentElementIndex] as PrintText;
                    var currString = currPt.Text;

                    if ((m_posInElement >= currString.Length) || (m_posInElement <= 0))
                        return;

                    currPt.Text = currString.Substring(0, m_posInElement);
                    newPt = new PrintText(currPt.Parent) { Text = currString.Substring(m_posInElement), Location = new PointF(currPt.Location.X + currPt.Size.Width, currPt.Location.Y) };
                    newPt.TextProperties.Font = currPt.TextProperties.Font;
                    newPt.TextProperties.IsVisible = currPt.TextProperties.IsVisible;
                    newPt.TextProperties.Offset = currPt.TextProperties.Offset;
                    newPt.TextProperties.Brush = currPt.TextProperties.Brush;
                    newPt.TextProperties.FontEffects = currPt.TextProperties.FontEffects;
                }
                else
                {
                    // The caret is on an element that is not a PrintText, or the index is past the
                    // end. An empty PrintText is inserted after it only when m_posInElement is
                    // above 1.
                    if (m_posInElement <= 1)
                        return;

                    // вставляем новый PrintText перед PrintElement чтобы наши операции были очень простыми
                    newPt = new PrintText(Parent.document) { Text = "" };
                }

                // Appends when the list has at most one element instead of inserting by index.
                if (Parent.document.Elements.Count <= 1)//возможен при выделении всего текста - может не быть элементов
                    Parent.document.Elements.Add(newPt);
                else
                    Parent.document.Elements.Insert(CurrentElementIndex + 1, newPt);
            }            

            /// <summary>
            /// Gives the current paragraph the list ID and level of the nearest earlier paragraph
            /// that is a list item or has elements. The current paragraph itself is checked first.
            /// A plain paragraph with elements also stops the search, so ID 0 can be copied. All
            /// paragraphs after the current one are then updated.
            /// </summary>
            public void MakeCurrentParNumerated()
            {
                ParagraphDelimiter parentPar = CurrentParagraph;
                while (parentPar != null && !(parentPar.Properties.ListDescriptorID != 0) && !(parentPar.Elements.Count > 0))
                    parentPar = parentPar.PrevParagraph;

                if (parentPar != null)
                {
                    CurrentParagraph.Properties.ListDescriptorID = parentPar.Properties.ListDescriptorID;
                    CurrentParagraph.Properties.ListLevel = parentPar.Properties.ListLevel;
                }

                if (CurrentParagraph != null)
                {
                    parentPar = CurrentParagraph.NextParagraph;
                    while (parentPar != null)
                    {
                        parentPar.Update();
                        parentPar = parentPar.NextParagraph;
                    }
                }
            }

            /// <summary>
            /// Inserts one typed string at the caret. A tab becomes a TabElement, any of the four
            /// newline spellings becomes a new paragraph, and anything else becomes text. Null or
            /// empty input is ignored, and a selection is removed first without redrawing.
            /// </summary>
            public void Insert(string str)
            {
                if (string.IsNullOrEmpty(str))
                    return;

                if (m_selectionLength != 0)
                    RemoveSelection(false);

                if (str == "\t")
                {
                    Split();
                    TabElement te = new TabElement(Parent.document);
                    // Before/after placement rule, as in InsertPrintElement.
                    if (m_posInElement == 0 && CurrentElement is PrintElement && (CurrentElement as PrintElement).Length > 0)
                        Parent.document.Elements.Insert(CurrentElementIndex, te);
                    else
                        Parent.document.Elements.Insert(CurrentElementIndex + 1, te);
                }
                else if (str == "\r" || str == "\r\n" || str == "\n\r" || str == "\n")
                {//перевод строки создает новый параграф
                    Split();

                    // находим архетип для нового параграфа (может быть несколько архетипов, т.е. параграф может быть и списком и не быть)
                    ParagraphDelimiter paragraph = null;
                    // Searches backwards from the caret for the nearest delimiter. Its clone,
                    // linked between it and its successor, becomes the new paragraph, so paragraph
                    // and list properties carry over. Without one, a fresh ParagraphDelimiter is
                    // used.
                    int prInd = CurrentElementIndex;
                    while (prInd >= 0 &&
                           !(Parent.document.Elements[prInd] is ParagraphDelimiter))
                        --prInd;

                    if (prInd >= 0 && Parent.document.Elements[prInd] is ParagraphDelimiter)
                    {
                        ParagraphDelimiter prevNodePar = Parent.document.Elements[prInd] as ParagraphDelimiter;
                        paragraph = prevNodePar.Clone() as ParagraphDelimiter;
                        paragraph.MakeMiddle(prevNodePar, prevNodePar.NextParagraph);
                    }
                    else
                        paragraph = new ParagraphDelimiter(Parent.document);

                    int currentElementLength = 0;

                    if (CurrentElement is PrintElement)
                        currentElementLength = (CurrentElement as PrintElement).Length;

                    // Three placements. At the start of a non-empty element, the paragraph goes
                    // before it, and an empty PrintText is added in front when another delimiter
                    // precedes it. When the caret element is last or followed by a delimiter, the
                    // order becomes element, paragraph, empty PrintText. Otherwise only the
                    // paragraph follows the element.
                    if ((m_posInElement == 0) && (currentElementLength > 0))
                    {
                        Parent.document.Elements.Insert(CurrentElementIndex, paragraph);

                        //need add spt element to print \r\n,\r\n simv by simv
                        if (CurrentElementIndex - 1 >= 0 && Parent.document.Elements[CurrentElementIndex - 1] is ParagraphDelimiter)
                            Parent.document.Elements.Insert(CurrentElementIndex, new PrintText(Parent.document));
                    }
                    else if (CurrentElementIndex + 1 <= Parent.document.Elements.Count - 1 && Parent.document.Elements[CurrentElementIndex + 1] is ParagraphDelimiter ||
                        CurrentElementIndex + 1 == Parent.document.Elements.Count)
                    {
                        // Both inserts use the same index, so the paragraph inserted second lands
                        // before the empty PrintText.
                        Parent.document.Elements.Insert(CurrentElementIndex + 1, new PrintText(Parent.document));
                        Parent.document.Elements.Insert(CurrentElementIndex + 1, paragraph);
                    }
                    else
                        Parent.document.Elements.Insert(CurrentElementIndex + 1, paragraph);


                    // The new paragraph and every paragraph after it are updated.
                    paragraph.Update();
                    paragraph = paragraph.NextParagraph;
                    while (paragraph != null)
                    {
                        paragraph.Update();
                        paragraph = paragraph.NextParagraph;
                    }
                }
                else
                {
                    // When the caret index is past the end or not on a PrintText, acceptPosition
                    // is called with the current offset before the element is read.
                    if (CurrentElementIndex >= Parent.document.Elements.Count || !(Parent.document.Elements[CurrentElementIndex] is PrintText))
                        acceptPosition(m_position);

                    PrintText currentElement = Parent.document.Elements[CurrentElementIndex] as PrintText;
                    // Without a PrintText at the caret, a new visible PrintText with offset 0 and
                    // the default brush is created. Its font is built from element 0's font
                    // through FontCacher.
                    if (currentElement == null || Parent.document.Elements.Count <= CurrentElementIndex)
                    {
                        // создаем новый PrintText (изменений в нем не происходит просто создаем новый)
                        PrintText pt = new PrintText(Parent.document) { Text = str, Location = PointF.Empty };
                        pt.TextProperties.IsVisible = true;
                        pt.TextProperties.Offset = 0;
                        pt.TextProperties.Brush = _State.DefaultBrush;

                        if (Parent.document.Elements.Count > 0)
                            pt.TextProperties.Font = FontCacher.GetFont(
                            new FontDescriptor((Parent.document.Elements[0] as PrintElement).TextProperties.Font));

                        Parent.document.Elements.Insert(CurrentElementIndex + 1, pt);
                    }
                    else
                    {
                        string currentElementText = currentElement != null ? currentElement.Text : "";

                        // Если пробельность вводимого символа и начала текущего фрагмента различается,
                        // то создаём новый текстовый фрагмент с введённым символом,
                        // затем если он вставляется в начало текущего фрагмента то вставляем position до, иначе после
                        // Иначе символ вставляется в PrintText.text
                        if (Char.IsWhiteSpace(str[0]) ^ (currentElementText.Length > 0 && Char.IsWhiteSpace(currentElementText[0])))
                        {
                            // Typing whitespace right after a non-space character inside the run
                            // first splits it at the caret, so the new space run is placed at the
                            // caret.
                            if (Char.IsWhiteSpace(str[0]) && m_posInElement > 0 && !Char.IsWhiteSpace(currentElementText[m_posInElement - 1]))
                            {
                                Split();
                            }

                            PrintText pt = new PrintText(Parent.document) { Text = str, Location = new PointF(currentElement.Location.X + currentElement.Size.Width, currentElement.Location.Y) };
                            pt.TextProperties.CopyFrom(currentElement.TextProperties);

                            // The new run copies the current properties and goes before the
                            // current element at offset 0, otherwise after it.
                            if (m_posInElement == 0)
                            {
                                Parent.document.Elements.Insert(CurrentElementIndex, pt);
                            }
                            else
                            {
                                Parent.document.Elements.Insert(CurrentElementIndex + 1, pt);
                            }
                        }
                        else
                            currentElement.Text = currentElementText.Substring(0, m_posInElement) + str + currentElementText.Substring(m_posInElement);
                    }
                }

                // The caret advances by one, the selection collapses, the caret is marked not
                // drawn and TextChanged is raised.
                Position++;
                m_drawed = false;
                SelectionLength = 0;
                m_selectionStart = 0;
                Parent.OnTextChanged(EventArgs.Empty);
            }

            /// <summary>
            /// Toggles underline across the selection. Nothing happens when the caret index is
            /// below 1 or past the end. The first element reached in the range decides the
            /// direction: if it is underlined, underline is removed from every element in the
            /// range, otherwise it is added.
            /// </summary>
            public void SwitchUnderline()
            {
                if (CurrentElementIndex < 1 || CurrentElementIndex >= Parent.document.Elements.Count)
                    return;

                int start = SelectionStart;
                int end = start + SelectionLength;

                // XOR swap that orders the bounds for a negative selection: start 5 and end 2
                // become 2 and 5.
                if (m_selectionLength < 0)
                {
                    start = start ^ end;
                    end = end ^ start;
                    start = start ^ end;
                }

                int currPos = Position;

                // Split is run at both ends so that the selection edges fall on element
                // boundaries. Selection and caret are then restored.
                Position = start;
                Split();
                Position = end;
                Split();

                SelectionStart = start;
                SelectionLength = end - start;
                Position = currPos;

                int iPosition = 1;//открывающий PageBreak

                start = SelectionStart;
                end = start + SelectionLength;

                if (m_selectionLength < 0)
                {
                    start = start ^ end;
                    end = end ^ start;
                    start = start ^ end;
                }

                int setValue = 0;
                bool existUnderline = false;

                // iPosition is an element's starting offset, with element 0 counted as length 1.
                // Elements starting at or after start are changed, delimiters included. With
                // element 1 of length 3 and element 2 of length 4, start 4 and end 8: element 1
                // starts at 1 and is skipped, element 2 starts at 4 and is changed, and the offset
                // reaches 8 and stops the loop.
                for (int i = 1; i < Parent.document.Elements.Count; i++)
                {
                    if (iPosition >= start && Parent.document.Elements[i] is PrintElement)
                    {
                        if (!existUnderline)
                        {
                            if ((Parent.document.Elements[i] as PrintElement).TextProperties.Font.Underline)
                                setValue = 1;
                            else
                                setValue = 2;

                            existUnderline = true;
                        }

                        // Fonts are immutable, so a descriptor with the adjusted style is turned
                        // back into a cached font.
                        FontDescriptor d = new FontDescriptor((Parent.document.Elements[i] as PrintElement).TextProperties.Font);

                        switch (setValue)
                        {
                            case 1://fontStyle = OFF
                                d.Style &= ~FontStyle.Underline;
                                break;
                            case 2://fontStyle = ON
                                d.Style |= FontStyle.Underline;
                                break;
                            default:
                                break;
                        }

                        (Parent.document.Elements[i] as PrintElement).TextProperties.Font = FontCacher.GetFont(d);
                    }

                    if (Parent.document.Elements[i] is PrintElement)
                        iPosition += (Parent.document.Elements[i] as PrintElement).Length;

                    if (iPosition >= end)
                        break;
                }
            }

            /// <summary>
            /// Inserts str as a TextBlock after a Split at the caret. A newline is passed to Insert
            /// instead. A selection is removed first. The control is refreshed and the caret
            /// redrawn.
            /// </summary>
            public void InsertTextBlock(string str)
            {
                if (m_selectionLength != 0)
                    RemoveSelection();

                if (str == "\r" || str == "\r\n" || str == "\n\r" || str == "\n")
                    // для анонимных блоков Enter = Input
                    Insert(str);
                else
                {
                    // Position is reassigned when the caret index is past the end or not on a
                    // PrintText.
                    if (CurrentElementIndex >= Parent.document.Elements.Count || !(Parent.document.Elements[CurrentElementIndex] is PrintText))
                        Position = m_position;

                    Split();
                    TextBlock pt = new TextBlock(Parent.document) { Text = str };

                    pt.TextProperties.IsVisible = true;
                    pt.TextProperties.Offset = 0;
                    pt.TextProperties.Brush = _State.DefaultBrush;

                    Parent.document.Elements.Insert(CurrentElementIndex + 1, pt);
                }

                Parent.Refresh();
                eraseCaret();
                drawCaret();
                m_drawed = false;
            }

            public void SelectAllText()
            {
                SelectionStart = 0;
                // Selects from offset 0 over the whole length of the document.
                SelectionLength = GetEndTextPosition();
                Parent.Refresh();
            }

            /// <summary>
            /// Sums the Length of every PrintElement, delimiters included. Text "ab", a delimiter
            /// of length 1 and "cd" give 5.
            /// </summary>
            public int GetEndTextPosition()
            {
                int ret = 0;

                foreach (Element item in Parent.document.Elements)
                    if (item is PrintElement)
                        ret += (item as PrintElement).Length;

                return ret;
            }

            public bool RemoveSelection()
            {
                return RemoveSelection(true);
            }

            /// <summary>
            /// Deletes the selected range and collapses the caret to its start. Returns false when
            /// nothing is selected. A negative length is normalised: start 10 with length -4 gives
            /// the range 6 to 10.
            /// </summary>
            public bool RemoveSelection(bool redraw)
            {//удаление выделенного текста
                if (m_selectionLength == 0)
                    return false;

                List<Element> elements = Parent.document.Elements;
                bool paragraphWasRemoved = false;
                bool needMergeText = false;
                Effects firstEffect = Effects.None;
                Effects prevEffect = Effects.None;

                // The effects under the caret before deletion are kept so that
                // CurrentElementChanged is raised only if they differ afterwards.
                if (CurrentElement is PrintElement)
                    prevEffect = (CurrentElement as PrintElement).TextProperties.FontEffects;

                int ind1 = Math.Min(m_selectionStart, m_selectionStart + m_selectionLength);
                int ind2 = Math.Max(m_selectionStart, m_selectionStart + m_selectionLength);

                if (Position == ind1)
                    Position = ind1 - 1; // Hack to fix issues if CurrentElementIndex is out of bounds

                Position = ind1;

                // firstIndex is the first element to delete. It moves one element on when the
                // caret is inside or at the end of the current element, because that element keeps
                // the text before the range.
                int firstIndex = CurrentElementIndex;

                if (CurrentElement is PrintElement)
                {
                    PrintElement pe = CurrentElement as PrintElement;
                    if (m_posInElement >= pe.Length)
                        firstIndex++;
                    else
                        if (pe != null && m_posInElement > 0 && pe.Length > 0)
                            firstIndex++;
                }

                Split();

                if (Position == ind2)
                    Position = ind2 - 1; // Hack to fix issues if CurrentElementIndex is out of bounds

                Position = ind2;

                // When the end lies at offset 0 of an element preceded by a delimiter, lastIndex
                // steps back to that delimiter, and the element at the end is kept.
                int lastIndex = CurrentElementIndex;

                if (lastIndex > 1 && m_posInElement == 0 && elements[lastIndex - 1] is ParagraphDelimiter)
                    lastIndex--;

                // A second Split separates the text after ind2 from the range being removed.
                Split();

                bool keepElements = false;

                // Single-character deletes have special cases. Deleting offset 0 of the first
                // element behind a delimiter removes nothing. A range of a delimiter plus its
                // successor removes only the delimiter, and also the following PrintText when that
                // is empty.
                if (m_selectionLength == 1) //иначе не сработает в <DELETE> при вводе одного символа
                {
                    if (ind1 == 0 && firstIndex == 1 && lastIndex == firstIndex && elements[firstIndex - 1] is ParagraphDelimiter)
                        keepElements = true;
                    else if (lastIndex == firstIndex + 1 && elements[firstIndex] is ParagraphDelimiter)
                    {
                        lastIndex = firstIndex;

                        if (elements[firstIndex + 1] is PrintText && (elements[firstIndex + 1] as PrintText).Length == 0)
                            lastIndex = firstIndex + 1;
                    }
                }

                if (!keepElements)
                {
                    //Проверка на то, что первоначально выделенн весь текст на листе, а выделение теперь же последний параграф
                    if (lastIndex == elements.Count - 1 && firstIndex > 0 && firstIndex < elements.Count &&
                        elements[firstIndex - 1] is PrintElement && elements[firstIndex] is PrintElement)
                    {
                        Effects leftEffect = (elements[firstIndex - 1] as PrintElement).TextProperties.FontEffects;
                        firstEffect = (elements[firstIndex] as PrintElement).TextProperties.FontEffects;

                        if (leftEffect != firstEffect)
                            needMergeText = true;
                    }

                    // Removal runs from high to low index so that lower indices stay valid, and it
                    // notes whether any delimiter was removed.
                    for (var i = lastIndex; i >= firstIndex; i--)
                    {
                        if (elements[i] is ParagraphDelimiter)
                            paragraphWasRemoved = true;

                        elements.RemoveAt(i);
                    }

                    // A paragraph left with a delimiter and no following PrintText receives an
                    // empty one, so the caret has text to sit in.
                    if (firstIndex > 0 && elements.Count > 0 && elements[firstIndex - 1] is ParagraphDelimiter && !needMergeText)
                    {
                        if (elements.Count == firstIndex || (elements.Count > firstIndex && !(elements[firstIndex] is PrintText)))
                        {
                            PrintText pt = PrintText.CreateEmptyPrintText(Parent.document);
                            elements.Insert(firstIndex, pt);
                        }
                    }

                    if (needMergeText)
                    {
                        PrintText pt = PrintText.CreateEmptyPrintText(Parent.document);
                        pt.TextProperties.FontEffects = firstEffect;
                        elements.Insert(firstIndex, pt);
                    }
                }

                SelectionStart = ind1;
                SelectionLength = 0;
                m_posInElement = 0;
                // The caret sits at offset 0 of firstIndex, or of the element before it when
                // firstIndex is now past the end.
                CurrentElementIndex = firstIndex < elements.Count ? firstIndex : firstIndex - 1;

                Effects currentEffect = Effects.None;

                if (CurrentElement is PrintElement)
                    currentEffect = (CurrentElement as PrintElement).TextProperties.FontEffects;

                if (currentEffect != prevEffect && CurrentElementChanged != null)
                    CurrentElementChanged(this, new EventArgs());

                Position = ind1;
                
                // After a delimiter is deleted, the current paragraph is relinked to the next
                // remaining delimiter, and that delimiter and all later ones are updated.
                if (paragraphWasRemoved)
                {
                    ParagraphDelimiter paragraph = null;
                    for (int i = firstIndex; i < elements.Count; i++)
                        if (elements[i] is ParagraphDelimiter)
                        {
                            paragraph = elements[i] as ParagraphDelimiter;
                            break;
                        }

                    CurrentParagraph.MakeMiddle(CurrentParagraph.PrevParagraph, paragraph);

                    while (paragraph != null)
                    {
                        paragraph.Update();
                        paragraph = paragraph.NextParagraph;
                    }
                }

                // Redrawing is optional. Insert passes false because it updates the caret
                // afterwards.
                if (redraw)
                {
                    eraseCaret();
                    drawCaret();
                    m_drawed = false;
                }

                return true;
            }

            /// <summary>
            /// Redraws the caret unless refresh is suspended. Any exception from erasing or drawing
            /// is swallowed.
            /// </summary>
            public void Redraw()
            {
                if (Parent.SuspendRefresh)
                    return;

                try
                {
                    eraseCaret();
                    drawCaret();
                }
                catch { }
            }

            /// <summary>
            /// The stack is created on first use. Each call saves position, selection start and
            /// selection length.
            /// </summary>
            public void Push()
            {
                if (m_states == null)
                    m_states = new Stack<state>();

                m_states.Push(new state { Position = m_position, SelectionLength = m_selectionLength, SelectionStart = m_selectionStart });
            }

            /// <summary>
            /// Popping an empty or missing stack does nothing. Position is restored before the
            /// selection.
            /// </summary>
            public void Pop()
            {
                if (m_states == null || m_states.Count == 0)
                    return;

                state s = m_states.Pop();
                Position = s.Position;
                SelectionStart = s.SelectionStart;
                SelectionLength = s.SelectionLength;
            }
#region Move
            /// <summary>
            /// Finds the next word boundary inside the current PrintText. A boundary is a change
            /// between letter-or-digit and any other character. newPos moves by the same amount as
            /// newPosInElement. Returns true when a boundary, or the left edge, is found and false
            /// when the right scan hits the end of the text. For other print elements, newPos moves
            /// to the element's end or start and false is returned.
            /// </summary>
            bool _moveWordBound(bool findLeftBound, ref int newPos, out int newPosInElement)
            {
                // At offset 0 a left search already sits on a boundary.
                if (findLeftBound && m_posInElement == 0)
                {
                    newPosInElement = m_posInElement;
                    return true;
                }

                newPosInElement = m_posInElement;
                int iPosInElement = findLeftBound ? m_posInElement - 1 : m_posInElement;

                if (CurrentElement is PrintText)
                {
                    PrintText pt = CurrentElement as PrintText;

                    // A right search from the end of the text has nothing to scan, so the caller
                    // continues into later elements.
                    if (newPosInElement == pt.Text.Length && !findLeftBound)
                        return false;

                    bool isLetterOrDigitPrevChar = Char.IsLetterOrDigit(pt.Text[iPosInElement]);


                    // Right scan of "ab cd" from 0 steps to "b", then to the space, where the
                    // class changes: it returns true with newPos +2. Left scan from 5 compares
                    // against "d", steps to "c", then reaches the space and returns offset 3. A
                    // left scan of "abc" from 3 reaches index 0 without a change and ends at
                    // offset 0.
                    while (findLeftBound || (iPosInElement < pt.Text.Length && !(iPosInElement < 0)))
                    {
                        // Проверка левой границы (обычно (для findLeftBound == false) через левую границу мы делаем <return false> до цикла)
                        if (findLeftBound)
                        {
                            --newPos;
                            --iPosInElement;
                            --newPosInElement;
                            if (iPosInElement < 0)
                                return true;
                        }
                        else
                        {
                            ++newPos;
                            ++iPosInElement;
                            ++newPosInElement;
                            if (iPosInElement == pt.Text.Length)
                                break;
                        }

                        bool boundFinded = isLetterOrDigitPrevChar ?
                            !Char.IsLetterOrDigit(pt.Text[iPosInElement]) :
                            Char.IsLetterOrDigit(pt.Text[iPosInElement]);

                        if (boundFinded || (findLeftBound && iPosInElement == 0))
                        {
                            // Только если найден символ, индекс полученного символа уже меньше на 1
                            newPos = findLeftBound && !boundFinded ? --newPos : newPos;
                            newPosInElement = findLeftBound && !boundFinded ? --newPosInElement : newPosInElement;
                            return true;
                        }
                    }//end of while
                }
                else if (CurrentElement != null && CurrentElement is PrintElement)
                    if (findLeftBound)
                    {
                        newPos -= (CurrentElement as PrintElement).Length - m_posInElement;
                        newPosInElement = 0;
                    }
                    else
                    {
                        newPos += (CurrentElement as PrintElement).Length - m_posInElement;
                        newPosInElement = 1;
                    }

                return false;
            }

            /// <summary>
            /// Moves to the next word boundary. The current element is tried first. When the end of
            /// the text is reached, following delimiters and whitespace-only PrintTexts are
            /// skipped, with their lengths added, and the caret is put at offset 0 of the first
            /// other element. Past the last element, the index falls back by one.
            /// </summary>
            public int MoveNextWordBegin()
            {
                int newPos = Position;
                int prevCurrentElementIndex = CurrentElementIndex;
                int savedPosInElement = m_posInElement;

                // On the last element there is nowhere further to go, so the in-element result is
                // applied even without a boundary.
                if (_moveWordBound(false, ref newPos, out savedPosInElement) || CurrentElementIndex == Parent.document.Elements.Count - 1)
                {
                    Position = newPos;
                    m_posInElement = savedPosInElement;
                    return Position;
                }
                
                ++prevCurrentElementIndex;

                for (; prevCurrentElementIndex < Parent.document.Elements.Count; ++prevCurrentElementIndex)
                {
                    bool isParagraph = Parent.document.Elements[prevCurrentElementIndex] is ParagraphDelimiter;

                    bool isEmptyText = Parent.document.Elements[prevCurrentElementIndex] is PrintText &&
                        (Parent.document.Elements[prevCurrentElementIndex] as PrintText).Text.IsNullOrWhiteSpace();

                    if (!(isParagraph || isEmptyText))
                        break;

                    newPos += (Parent.document.Elements[prevCurrentElementIndex] as PrintElement).Length;
                }

                Position = newPos;
                CurrentElementIndex = prevCurrentElementIndex < Parent.document.Elements.Count ? prevCurrentElementIndex : CurrentElementIndex - 1;
                m_posInElement = 0;
                return newPos;
            }

            /// <summary>
            /// Moves to the previous word start. When the caret is inside an element, the left scan
            /// within it decides. Otherwise it walks back over delimiters and whitespace-only
            /// PrintTexts, subtracting their lengths, and runs the left scan from the end of the
            /// first other element. Below index 1 the caret only resets its offset.
            /// </summary>
            public int MovePrewWordBegin()
            {
                int newPos = Position;
                int prevCurrentElementIndex = CurrentElementIndex;
                int savedPosInElement = m_posInElement;

                if (m_posInElement > 0 && _moveWordBound(true, ref newPos, out savedPosInElement))
                {
                    Position = newPos;
                    m_posInElement = savedPosInElement;
                    return Position;
                }

                --prevCurrentElementIndex;

                if (prevCurrentElementIndex < 1)
                {
                    m_posInElement = 0;
                    return Position;
                }

                int savedCurrentElementIndex = CurrentElementIndex;
                int savedInternalPosInElement = m_posInElement;

                while (prevCurrentElementIndex > 0)
                {
                    bool isParagraph = Parent.document.Elements[prevCurrentElementIndex] is ParagraphDelimiter;

                    bool isEmptyText = Parent.document.Elements[prevCurrentElementIndex] is PrintText &&
                        (Parent.document.Elements[prevCurrentElementIndex] as PrintText).Text.IsNullOrWhiteSpace();

                    if (isParagraph || isEmptyText)
                    {
                        newPos -= (Parent.document.Elements[prevCurrentElementIndex] as PrintElement).Length;
                        --prevCurrentElementIndex;
                        continue;
                    }

                    // The caret is moved onto the found element at its end only for the left scan.
                    // Index and offset are restored before Position is assigned, and the found
                    // index and offset are written afterwards.
                    CurrentElementIndex = prevCurrentElementIndex;

                    if (CurrentElement is PrintElement)
                        m_posInElement = (CurrentElement as PrintElement).Length;

                    _moveWordBound(true, ref newPos, out savedPosInElement);
                    break;
                }

                CurrentElementIndex = savedCurrentElementIndex;
                m_posInElement = savedInternalPosInElement;

                Position = newPos;
                CurrentElementIndex = prevCurrentElementIndex;
                m_posInElement = savedPosInElement;

                return Position;
            }

#endregion

            /// <summary>
            /// Applies or clears an effect on one element. Setting superscript removes subscript
            /// and the reverse, in either mode. ModeOn ORs the effect in, ModeOff masks it out, and
            /// other modes change nothing else. CurrentElementChanged is raised for any non-null
            /// element.
            /// </summary>
            private void _setEffectToElement(Effects effect, PrintElement elem, EffectMode mode)
            {
                if (elem != null)
                {
                    //отмена сочетания sup-sub
                    if ((effect & Effects.Superscript) != 0 && (elem.TextProperties.FontEffects & Effects.Subscript) != 0)
                        elem.TextProperties.FontEffects &= ~Effects.Subscript;
                    else if ((effect & Effects.Subscript) != 0 && (elem.TextProperties.FontEffects & Effects.Superscript) != 0)
                        elem.TextProperties.FontEffects &= ~Effects.Superscript;

                    switch (mode)
                    {
                        case EffectMode.ModeOn:
                            elem.TextProperties.FontEffects |= effect;
                            break;
                        case EffectMode.ModeOff:
                            elem.TextProperties.FontEffects &= ~effect;
                            break;
                        default:
                            break;
                    }

                    if (CurrentElementChanged != null)
                        CurrentElementChanged(this, new EventArgs());
                }
            }
        }
    }
}
