/*
 * The caret manager's editing half for RichEdit: it works on Parent.Document.Elements, a flat list
 * of text runs, paragraph delimiters and embedded blocks, where the caret is held three ways at
 * once: Position as an absolute offset summed from element lengths, CurrentElementIndex, and
 * m_posInElement inside that element. Most edits first call Split at a selection edge so that the
 * edge falls on an element boundary, then change or remove whole elements and repair paragraph
 * links and numbering. Word navigation and selection scan characters with char.IsLetterOrDigit,
 * and font effects are toggled on whole elements. A background loop blinks the caret by drawing a
 * line on Parent.graphics and erasing it by re-rendering Parent.gbuf.
 */
namespace Pelvira.WinForms.Controls {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Collections;
    using System.Windows.Forms;
    using System.Threading;
    using Pelvira.Text.RTF;
    using Pelvira.Text;
    using Pelvira.DatabaseServices;
    using Renlelia.GUI;
    using Renlelia.GUI.Controls;

    public partial class RichEdit : UserControl, IDisposable {
        public sealed partial class CaretManager : IDisposable {
            /// <summary>
            /// Cuts the current PrintText at m_posInElement into two runs with the same text
            /// properties, the tail placed right after it. For example "hello" with the caret at 2
            /// keeps "he" and inserts "llo" at CurrentElementIndex + 1. When the caret is at either
            /// end of the run, nothing is inserted, so callers can split at a boundary without
            /// effect.
            /// </summary>
            internal void Split() {
                PrintText newPrt = null;
                if( CurrentElementIndex < Parent.Document.Elements.Count && Parent.Document.Elements[CurrentElementIndex] is PrintText ) {
                    PrintText pt = Parent.Document.Elements[CurrentElementIndex] as PrintText;
                    string txt = pt.Text;
                    // An offset of 0 or of the full length is already an element boundary.
                    if( m_posInElement >= txt.Length || m_posInElement <= 0 ) {
                        return;
                    }
                    // The tail's X is computed after the head is shortened, so it uses the head's
                    // Size at that moment.
                    pt.Text = txt.Substring( 0, m_posInElement );
                    newPrt = new PrintText( pt.Parent ) {
                        Text = txt.Substring( m_posInElement ),
                        Location = new PointF( pt.Location.X + pt.Size.Width, pt.Location.Y )
                    };
                    // Each property is copied one by one so the tail keeps the head's font,
                    // visibility, offset, brush and effects.
                    newPrt.TextProperties.Font = pt.TextProperties.Font;
                    newPrt.TextProperties.IsVisible = pt.TextProperties.IsVisible;
                    newPrt.TextProperties.Offset = pt.TextProperties.Offset;
                    newPrt.TextProperties.Brush = pt.TextProperties.Brush;
                    newPrt.TextProperties.FontEffects = pt.TextProperties.FontEffects;
                } else {
                    // When the current element is not text, an empty run is inserted instead, but
                    // only for an offset above 1.
                    if( m_posInElement <= 1 ) {
                        return;
                    }
                    newPrt = new PrintText( Parent.Document ) {
                        Text = String.Empty
                    };
                }
                // With at most one element the new run is appended rather than inserted at an
                // index.
                if( Parent.Document.Elements.Count > 1 ) {
                    Parent.Document.Elements.Insert( CurrentElementIndex + 1, newPrt );
                } else {
                    Parent.Document.Elements.Add( newPrt );
                }
            }

            /// <summary>
            /// Copies numbering from the nearest earlier paragraph that has a numeration ID or any
            /// elements, skipping empty unnumbered ones. A non-empty paragraph with ID 0 therefore
            /// stops the search and copies 0.
            /// </summary>
            public void MakeCurrentParNumerated() {
                var paragraph = CurrentParagraph != null ? CurrentParagraph.PrevParagraph : null;
                while( paragraph != null ) {
                    if( paragraph.Properties.NumerationDescriptorID != 0 || paragraph.Elements.Count != 0 ) {
                        break;
                    } else {
                        paragraph = paragraph.PrevParagraph;
                    }
                }
                if( paragraph != null ) {
                    CurrentParagraph.Properties.NumerationDescriptorID = paragraph.Properties.NumerationDescriptorID;
                    CurrentParagraph.Properties.NumerationLevel = paragraph.Properties.NumerationLevel;
                }
                // Every following paragraph is updated so its numbering is recomputed after the
                // current one changes.
                paragraph = CurrentParagraph;
                if( paragraph != null ) {
                    paragraph = paragraph.NextParagraph;
                    while( paragraph != null ) {
                        paragraph.Update();
                        paragraph = paragraph.NextParagraph;
                    }
                }
            }

            /// <summary>
            /// Toggles underline across the selection: the first affected element decides the
            /// direction and every later one gets the same change, so a mixed selection ends up
            /// uniform.
            /// </summary>
            public void SwitchUnderline() {
                if( CurrentElementIndex < 1 || CurrentElementIndex >= Parent.Document.Elements.Count ) {
                    return;
                }
                int firstPos = SelectionStart;
                int lastPos = firstPos + SelectionLength;
                // A negative length means the selection runs backwards; the three XORs swap
                // firstPos and lastPos without a temporary.
                if( m_selectionLength < 0 ) {
                    firstPos ^= lastPos;
                    lastPos ^= firstPos;
                    firstPos ^= lastPos;
                }

                // Splitting at both ends makes the selection cover whole elements. The caret and
                // selection are restored because Split is driven by the caret.
                int currentPos = Position;
                Position = firstPos;
                Split();
                Position = lastPos;
                Split();
                SelectionStart = firstPos;
                SelectionLength = lastPos - firstPos;
                Position = currentPos;

                // The running position starts at 1 and the walk starts at element 1, so element 0
                // is skipped.
                currentPos = 1;
                firstPos = SelectionStart;
                lastPos = firstPos + SelectionLength;
                if( m_selectionLength < 0 ) {
                    firstPos ^= lastPos;
                    lastPos ^= firstPos;
                    firstPos ^= lastPos;
                }

                // mode 0 means undecided, 1 means remove underline (the first element was
                // underlined) and 2 means add it.
                int mode = 0;
                for( int i = 1; i < Parent.Document.Elements.Count; i++ ) {
                    if( currentPos >= firstPos && Parent.Document.Elements[i] is PrintElement ) {
                        if( mode == 0 ) {
                            mode = ( ( Parent.Document.Elements[i] as PrintElement ).TextProperties.Font.Underline ) ? 1 : 2;
                        }
                        // The new font comes from FontCacher using a descriptor built from the old
                        // font with only the underline bit changed.
                        Renlelia.GUI.FontDescriptor desc = new Renlelia.GUI.FontDescriptor( ( Parent.Document.Elements[i] as PrintElement ).TextProperties.Font );
                        switch( mode ) {
                            case 1:
                                desc.Style &= ~FontStyle.Underline;
                                break;
                            case 2:
                                desc.Style |= FontStyle.Underline;
                                break;
                        }
                        ( Parent.Document.Elements[i] as PrintElement ).TextProperties.Font = FontCacher.GetFont( desc );
                    }
                    currentPos += ( Parent.Document.Elements[i] as PrintElement ).Length;
                    // The walk stops once the running position reaches the selection end.
                    if( currentPos >= lastPos ) {
                        break;
                    }
                }
            }

            /// <summary>
            /// Selects from 0 to the summed length of all print elements, then refreshes the
            /// control.
            /// </summary>
            public void SelectAllText() {
                SelectionStart = 0;
                SelectionLength = GetEndTextPosition();
                Parent.Refresh();
            }

            /// <summary>
            /// Sums the Length of every PrintElement; other elements add nothing. This total is the
            /// position just after the last character.
            /// </summary>
            public int GetEndTextPosition() {
                int pos = 0;
                foreach( var elem in Parent.Document.Elements ) {
                    if( elem is PrintElement ) {
                        pos += ( elem as PrintElement ).Length;
                    }
                }
                return pos;
            }

            public bool RemoveSelection() {
                return RemoveSelection( true );
            }
            /// <summary>
            /// Deletes the selected range by splitting at both ends and removing the whole elements
            /// between them. It keeps a paragraph with a text element, carries over effects and
            /// reflows paragraphs when delimiters were removed. It returns false only when nothing
            /// is selected.
            /// </summary>
            public bool RemoveSelection( bool redraw ) {
                if( m_selectionLength == 0 ) {
                    return false;
                }
                List<Element> elements = Parent.Document.Elements;
                bool newParagraph = false;
                bool newEffect = false;
                // prevEffect holds the effects under the caret before the edit so a change can be
                // reported through cz afterwards.
                Effects elementEffect = Effects.None;
                Effects prevEffect = Effects.None;
                if( CurrentElement is PrintElement ) {
                    prevEffect = ( CurrentElement as PrintElement ).TextProperties.FontEffects;
                }
                int firstPos = Math.Min( m_selectionStart, m_selectionStart + m_selectionLength );
                int lastPos = Math.Max( m_selectionStart, m_selectionStart + m_selectionLength );

                // Stepping back first means the assignment below always changes Position, even
                // when the caret already sits at firstPos.
                if( Position == firstPos ) {
                    Position = firstPos - 1;
                }

                Position = firstPos;
                // firstCX becomes the first element wholly inside the selection. If the caret is
                // at the end of an element, the selection starts in the next one. If it is inside,
                // Split puts the selected tail at the next index.
                int firstCX = CurrentElementIndex;

                if( CurrentElement is PrintElement ) {
                    var pe = CurrentElement as PrintElement;
                    if( m_posInElement >= pe.Length ) {
                        firstCX++;
                    } else if( pe != null && m_posInElement > 0 && pe.Length > 0 ) {
                        firstCX++;
                    }
                }
                Split();

                if( Position == lastPos ) {
                    Position = lastPos - 1;
                }

                Position = lastPos;
                int lastCX = CurrentElementIndex;
                // When lastPos is the start of the element after a paragraph delimiter, lastCX
                // moves back onto the delimiter so that delimiter is the last element removed.
                if( lastCX > 1 && m_posInElement == 0 && elements[lastCX - 1] is ParagraphDelimiter ) {
                    lastCX--;
                }

                Split();
                bool keepElements = false;
                // One-character selections get special handling. Deleting at position 0 right
                // after a leading delimiter removes nothing. Deleting a single delimiter removes
                // just it, plus an empty run after it if there is one.
                if( 1 == m_selectionLength ) {
                    if( firstPos == 0 && firstCX == 1 && lastCX == firstCX && elements[firstCX - 1] is ParagraphDelimiter ) {
                        keepElements = true;
                    } else if( lastCX == firstCX + 1 && elements[firstCX] is ParagraphDelimiter ) {
                        lastCX = firstCX;
                        if( elements[firstCX + 1] is PrintText && ( elements[firstCX + 1] as PrintText ).Length == 0 ) {
                            lastCX = firstCX + 1;
                        }
                    }
                }

                if( !keepElements ) {
                    // When the removal reaches the last element and the effects differ between the
                    // neighbour before and the first removed element, an empty run with the
                    // removed effects is put back so the caret keeps them.
                    if( lastCX == ( elements.Count - 1 ) && firstCX > 0 && firstCX < elements.Count && ( elements[firstCX - 1] is PrintElement && elements[firstCX] is PrintElement ) ) {
                        Effects prev = Effects.None;
                        prev = ( elements[firstCX - 1] as PrintElement ).TextProperties.FontEffects;
                        elementEffect = ( elements[firstCX] as PrintElement ).TextProperties.FontEffects;
                        if( prev != elementEffect ) {
                            newEffect = true;
                        }
                    }
                    // Removing from the highest index down keeps the lower indices valid during
                    // the loop.
                    for( int i = lastCX; i >= firstCX; i-- ) {
                        if( elements[i] is ParagraphDelimiter ) {
                            newParagraph = true;
                        }
                        elements.RemoveAt( i );
                    }

                    // If a delimiter would be followed by nothing or by a non-text element, an
                    // empty PrintText is inserted so the caret has a text run to sit in. This is
                    // skipped when newEffect already inserts one.
                    if( firstCX > 0 && elements.Count > 0 && elements[firstCX - 1] is ParagraphDelimiter && !newEffect ) {
                        if( elements.Count == firstCX || ( elements.Count > firstCX && !( elements[firstCX] is PrintText ) ) ) {
                            var empty = PrintText.CreateEmptyPrintText( Parent.Document );
                            elements.Insert( firstCX, empty );
                        }
                    }
                    if( newEffect ) {
                        var empty = PrintText.CreateEmptyPrintText( Parent.Document );
                        empty.TextProperties.FontEffects = elementEffect;
                        elements.Insert( firstCX, empty );
                    }
                }

                SelectionStart = firstPos;
                SelectionLength = 0;
                m_posInElement = 0;
                // After removal firstCX can equal the list count, so the caret falls back to the
                // last element.
                CurrentElementIndex = firstCX < elements.Count ? firstCX : firstCX - 1;
                Effects nextEffect = Effects.None;
                if( CurrentElement is PrintElement ) {
                    nextEffect = ( CurrentElement as PrintElement ).TextProperties.FontEffects;
                }

                // cz is raised only when the effects at the caret differ from those before the
                // deletion.
                if( ( nextEffect != prevEffect ) && ( cz != null ) ) {
                    cz( this, new EventArgs() );
                }

                Position = firstPos;
                // When delimiters were removed, the current paragraph is re-linked between its
                // previous paragraph and the next delimiter found from firstCX on. Each paragraph
                // from there onward is then updated.
                if( newParagraph ) {
                    ParagraphDelimiter endParagraph = null;
                    for( int i = firstCX; i < elements.Count; i++ ) {
                        if( elements[i] is ParagraphDelimiter ) {
                            endParagraph = elements[i] as ParagraphDelimiter;
                            break;
                        }
                    }
                    CurrentParagraph.MakeMiddle( CurrentParagraph.PrevParagraph, endParagraph );
                    while( endParagraph != null ) {
                        endParagraph.Update();
                        endParagraph = endParagraph.NextParagraph;
                    }
                }

                // drawCaret sets m_drawed to true, and clearing it afterwards makes the next blink
                // tick draw the caret again rather than erase it.
                if( redraw ) {
                    eraseCaret();
                    drawCaret();
                    m_drawed = false;
                }
                return true;
            }

            /// <summary>
            /// Repaints the caret unless refresh is suspended; any exception from drawing is
            /// swallowed.
            /// </summary>
            public void Redraw() {
                if( Parent.SuspendRefresh ) {
                    return;
                }
                try {
                    eraseCaret();
                    drawCaret();
                }
                catch { }
            } //Redraw

            /// <summary>
            /// Saves caret position and selection on a stack created on first use; each Push is
            /// undone by the matching Pop.
            /// </summary>
            public void Push() {
                if( m_states == null ) {
                    m_states = new Stack<state>();
                }
                m_states.Push( new state() {
                    Position = m_position,
                    SelectionLength = m_selectionLength,
                    SelectionStart = m_selectionStart
                } );
            }
            /// <summary>
            /// Pop on an empty or never-created stack does nothing. The saved values are applied as
            /// Position, then SelectionStart, then SelectionLength.
            /// </summary>
            public void Pop() {
                if( m_states == null || m_states.Count == 0 ) {
                    return;
                }
                var s = m_states.Pop();
                Position = s.Position;
                SelectionStart = s.SelectionStart;
                SelectionLength = s.SelectionLength;
            }

            /// <summary>
            /// Moves the caret forward to the next word bound inside the current element. Otherwise
            /// it moves to the start of the next element that is neither a delimiter nor blank
            /// text, and returns the new Position.
            /// </summary>
            public int SetCursorToNextWordBeginning() {
                int pos = Position;
                int elemIndex = CurrentElementIndex;

                int newPosInElem = m_posInElement;
                // When getWordBound fails it has already moved pos to the end of the current
                // element, so the skip below counts from there.
                if( getWordBound( false, ref pos, out newPosInElem ) || CurrentElementIndex == Parent.Document.Elements.Count - 1 ) {
                    Position = pos;
                    m_posInElement = newPosInElem;
                    return Position;
                }
                elemIndex++;
                for( ; elemIndex < Parent.Document.Elements.Count; elemIndex++ ) {
                    bool isParagraphDelim = ( Parent.Document.Elements[elemIndex] is ParagraphDelimiter );
                    bool isEmptyPrintText = ( Parent.Document.Elements[elemIndex] is PrintText ) && ( Parent.Document.Elements[elemIndex] as PrintText ).Text.IsNullOrWhiteSpace();
                    if( !isParagraphDelim && !isEmptyPrintText ) {
                        break;
                    }
                    pos += ( Parent.Document.Elements[elemIndex] as PrintElement ).Length;
                }
                Position = pos;
                // If every following element was skipped, the index is clamped to the last
                // element.
                CurrentElementIndex = elemIndex < Parent.Document.Elements.Count ? elemIndex : elemIndex - 1;
                m_posInElement = 0;
                return pos;
            }

            /// <summary>
            /// Moves the caret back to the start of the current word. At an element start it skips
            /// back over delimiters and blank runs and finds the word start inside the previous
            /// text element.
            /// </summary>
            public int SetCursorToPrevWordBeginning() {
                int pos = Position;
                int elemIndex = CurrentElementIndex;
                int newPosInElem = m_posInElement;
                if( m_posInElement > 0 && getWordBound( true, ref pos, out newPosInElem ) ) {
                    Position = pos;
                    m_posInElement = newPosInElem;
                    return Position;
                }
                elemIndex--;
                // With no element before index 1, Position stays and only the in-element offset is
                // reset.
                if( elemIndex < 1 ) {
                    m_posInElement = 0;
                    return Position;
                }
                int oldcx = CurrentElementIndex;
                int oldPosInElem = m_posInElement;
                while( elemIndex > 0 ) {
                    bool isParagraphDelim = ( Parent.Document.Elements[elemIndex] is ParagraphDelimiter );
                    bool isEmptyPrintText = ( Parent.Document.Elements[elemIndex] is PrintText ) && ( Parent.Document.Elements[elemIndex] as PrintText ).Text.IsNullOrWhiteSpace();
                    if( isParagraphDelim || isEmptyPrintText ) {
                        pos -= ( Parent.Document.Elements[elemIndex] as PrintElement ).Length;
                        elemIndex--;
                        continue;
                    }
                    // To reuse getWordBound, the caret state is temporarily placed at the end of
                    // the found element.
                    CurrentElementIndex = elemIndex;
                    if( CurrentElement is PrintElement ) {
                        m_posInElement = ( CurrentElement as PrintElement ).Length;
                    }
                    getWordBound( true, ref pos, out newPosInElem );
                    break;
                }
                // The original element and offset are restored before Position is assigned. The
                // found element and offset are applied only after that assignment.
                CurrentElementIndex = oldcx;
                m_posInElement = oldPosInElem;
                Position = pos;
                CurrentElementIndex = elemIndex;
                m_posInElement = newPosInElem;
                return Position;
            }

            /// <summary>
            /// Selects the run of letters and digits around the caret, which may span adjacent
            /// PrintText elements. For example, in "foo bar" with the caret at 5, the left scan
            /// takes 'b' and the right scan 'a' and 'r', so 4..7 is selected. The scan stops at any
            /// non-letter or non-text element.
            /// </summary>
            public void SelectCurrentWord() {
                if( SelectionLength != 0 ) {
                    SelectionLength = 0;
                }
                if( !( CurrentElement is PrintText ) || CurrentElementIndex <= 0 ) {
                    return;
                }
                int begin = Position;
                int end = Position;
                PrintText lexText;
                int lex = 0;
                int lex_pos = 0;
                // At an element start the left scan begins with the last character of the previous
                // element, if that element is text.
                if( m_posInElement == 0 ) {
                    lex = CurrentElementIndex - 1;
                    lexText = Parent.Document.Elements[lex] as PrintText;
                    if( lexText != null ) {
                        lex_pos = lexText.Text.Length - 1;
                    } else {
                        lex = CurrentElementIndex;
                        lexText = CurrentElement as PrintText;
                        lex_pos = m_posInElement;
                    }
                } else {
                    lex = CurrentElementIndex;
                    lexText = CurrentElement as PrintText;
                    lex_pos = m_posInElement - 1;
                }

                while( lexText != null && lex_pos >= 0 && lex_pos < lexText.Length && char.IsLetterOrDigit( lexText.Text[lex_pos] ) ) {
                    begin--;
                    lex_pos--;
                    // Crossing into an earlier element that is not text sets lexText to null and
                    // ends the scan.
                    if( lex_pos < 0 ) {
                        lex--;
                        if( lex >= 0 ) {
                            lexText = Parent.Document.Elements[lex] as PrintText;
                            if( lexText != null ) {
                                lex_pos = lexText.Length - 1;
                            }
                        }
                    }
                }
                lexText = CurrentElement as PrintText;
                // At the end of the last element there is nothing to the right, so only the left
                // part is selected.
                if( m_posInElement == ( CurrentElement as PrintText ).Text.Length ) {
                    if( CurrentElementIndex + 1 == Parent.Document.Elements.Count ) {
                        SelectionStart = begin;
                        SelectionLength = end - begin;
                        return;
                    }
                    lex = CurrentElementIndex + 1;
                    lexText = Parent.Document.Elements[lex] as PrintText;
                    lex_pos = 0;
                } else {
                    lex = CurrentElementIndex;
                    lex_pos = m_posInElement;
                }
                while( lexText != null && lex_pos >= 0 && lex_pos < lexText.Length && char.IsLetterOrDigit( lexText.Text[lex_pos] ) ) {
                    end++;
                    lex_pos++;
                    if( lex_pos >= lexText.Length ) {
                        lex++;
                        if( lex >= Parent.Document.Elements.Count ) {
                            break;
                        } else {
                            lexText = Parent.Document.Elements[lex] as PrintText;
                            lex_pos = 0;
                        }
                    }
                }

                SelectionStart = begin;
                SelectionLength = end - begin;
            }

            /// <summary>
            /// Returns the sum of the Length of the print elements before the block, compared by
            /// reference, as its absolute position. It returns -1 when the block or document is
            /// missing or the block is not in the list.
            /// </summary>
            public int GetStartEmbeddedObjectPosition( McEmbededBlock embd ) {
                int s_pos = -1;
                if( embd == null || Parent.Document == null || Parent.Document.Elements == null || Parent.Document.Elements.Count < 1 ) {
                    return s_pos;
                }
                if( !Parent.Document.Elements.Contains( embd ) ) {
                    return s_pos;
                }
                int letter_count = 0;
                for( int i = 0; i < Parent.Document.Elements.Count; i++ ) {
                    if( Object.ReferenceEquals( Parent.Document.Elements[i], embd ) ) {
                        return letter_count;
                    }
                    if( Parent.Document.Elements[i] is PrintElement ) {
                        letter_count += ( Parent.Document.Elements[i] as PrintElement ).Length;
                    }
                }
                return s_pos;
            }

            /// <summary>
            /// Selects one position starting at the embedded block; the old length is cleared
            /// before the start is moved.
            /// </summary>
            public void SelectEmbeddedObject( McEmbededBlock embd ) {
                if( embd == null || Parent.Document == null || Parent.Document.Elements == null || Parent.Document.Elements.Count < 1 ) {
                    return;
                }
                if( !Parent.Document.Elements.Contains( embd ) ) {
                    return;
                }
                SelectionLength = 0;
                SelectionStart = GetStartEmbeddedObjectPosition( embd );
                SelectionLength = 1;
            }

            /// <summary>
            /// Toggles a font effect. With no selection, a caret at a word edge gets an empty run
            /// carrying the toggled effect; a caret inside a word makes the whole word the
            /// selection. For a selection, prewElements receives the selected range as parsed from
            /// its RTF before the change.
            /// </summary>
            public void ApplyEffect( Effects effect, out List<Element> prewElements ) {
                prewElements = new List<Element>();
                bool isBeginOrEndOfWord = false;
                bool needSplit = false;
                bool isPrevTextIsNotNull = false;
                bool isPrevTextIsLetterOrDigit = false;
                if( SelectionLength == 0 ) {
                    var pe = CurrentElement as PrintElement;
                    if( pe == null ) {
                        return;
                    }
                    // An empty run under the caret is toggled directly. Any bit of the effect
                    // already set means turn off, none set means turn on.
                    if( CurrentElement is PrintText && ( CurrentElement as PrintText ).Text == "" ) {
                        var curEffMode = ( CurrentElement as PrintElement ).TextProperties.FontEffects & effect;
                        var mode = curEffMode == 0 ? EffectMode.ModeOn : EffectMode.ModeOff;

                        setEffectToElement( effect, CurrentElement as PrintElement, mode );
                        return;
                    }
                    if( CurrentElementIndex > 0 ) {
                        var elem = Parent.Document.Elements[CurrentElementIndex - 1];
                        isPrevTextIsNotNull = elem is PrintText;
                        if( elem is PrintText && ( elem as PrintText ).Text.Length > 0 ) {
                            char lastChar = ( elem as PrintText ).Text[( elem as PrintText ).Text.Length - 1];
                            isPrevTextIsLetterOrDigit = Char.IsLetterOrDigit( lastChar );
                        }
                    }
                    // A caret at the element start is on a word edge if there is no previous text
                    // or its last character is not a letter or digit.
                    if( m_posInElement == 0 ) {
                        if( CurrentElementIndex == 0 || !isPrevTextIsNotNull || ( isPrevTextIsNotNull && !isPrevTextIsLetterOrDigit ) ) {
                            needSplit = true;
                        }
                    }
                    if( m_posInElement != 0 && CurrentElement is PrintText && !Char.IsLetterOrDigit( ( CurrentElement as PrintText ).Text[m_posInElement - 1] ) ) {
                        isBeginOrEndOfWord = true;
                    }

                    bool isPrintElement = false;
                    isPrintElement = ( CurrentElement is PrintElement );
                    // The same two flags are reused here to describe the next element's first
                    // character, for the check at the element end.
                    if( CurrentElementIndex < Parent.Document.Elements.Count && CurrentElementIndex + 1 < Parent.Document.Elements.Count ) {
                        var elem = Parent.Document.Elements[CurrentElementIndex + 1];
                        isPrevTextIsNotNull = elem is PrintText;
                        if( elem is PrintText && ( elem as PrintText ).Text.Length > 0 ) {
                            char firstChar = ( elem as PrintText ).Text[0];
                            isPrevTextIsLetterOrDigit = Char.IsLetterOrDigit( firstChar );
                        }
                    }
                    if( ( isPrintElement && ( CurrentElement as PrintElement ).Length == m_posInElement ) || ( !isPrintElement && m_posInElement > 0 ) ) {
                        if( CurrentElementIndex + 1 == Parent.Document.Elements.Count || !isPrevTextIsNotNull || ( isPrevTextIsNotNull && !isPrevTextIsLetterOrDigit ) ) {
                            needSplit = true;
                        }
                    }

                    if( CurrentElement is PrintText && m_posInElement != ( CurrentElement as PrintText ).Text.Length && !Char.IsLetterOrDigit( ( CurrentElement as PrintText ).Text[m_posInElement] ) ) {
                        isBeginOrEndOfWord = true;
                    }

                    // At a word edge, Split sends the tail to CurrentElementIndex + 1 and the new
                    // empty run is inserted ahead of it. The caret moves into that run, so text
                    // typed next carries the effect.
                    if( needSplit || isBeginOrEndOfWord ) {
                        PrintText newPrt;
                        if( CurrentElement is PrintText && ( CurrentElement as PrintText ).Text == "" ) {
                            newPrt = CurrentElement as PrintText;
                        } else {
                            Split();
                            newPrt = new PrintText( Parent.Document ) {
                                Text = String.Empty
                            };
                            newPrt.TextProperties.CopyFrom( pe.TextProperties );
                            Parent.Document.Elements.Insert( CurrentElementIndex + 1, newPrt );
                            CurrentElementIndex += 1;
                        }

                        var curEffMode = ( CurrentElement as PrintElement ).TextProperties.FontEffects & effect;
                        var mode = curEffMode == 0 ? EffectMode.ModeOn : EffectMode.ModeOff;

                        setEffectToElement( effect, CurrentElement as PrintElement, mode );

                        return;
                    } else {
                        SelectCurrentWord();
                    }
                }

                if( SelectionLength != 0 ) {
                    int currpos = Position;
                    int first, last;
                    GetSelectionPositions( out first, out last );
                    // The selection is serialized to RTF and parsed into a separate RTFDocument so
                    // prewElements holds the elements as they were before the effect is applied.
                    string rtfText = Parent.Document.GetRtf( first, last );
                    var rtfNode = Node.Parse( rtfText );

                    RTFDocument dummyDoc = new RTFDocument( rtfNode );
                    prewElements.Clear();
                    prewElements.AddRange( dummyDoc.Elements );

                    // lastElementsCount is taken between the two splits. If the split at first
                    // adds an element, the selection begins in that new tail one index later.
                    Position = last;
                    Split();
                    int lastElementsCount = Parent.Document.Elements.Count;
                    Position = first;
                    Split();

                    int i = CurrentElementIndex;
                    // A selection starting at position 0 from element 1 begins at element 0 and
                    // counts from 0.
                    bool firstElement = ( i == 1 && first == 0 );
                    if( firstElement ) {
                        i = 0;
                    }

                    // A caret at the end of an element (not the last) also means the selection
                    // starts in the next element.
                    bool emptyStringWithCursorInBegining = ( CurrentElementIndex < Parent.Document.Elements.Count - 1 && CurrentElement is PrintElement && ( CurrentElement as PrintElement ).Length == m_posInElement && Position == first );
                    if( lastElementsCount != Parent.Document.Elements.Count || emptyStringWithCursorInBegining ) {
                        i++;
                    }
                    var element = Parent.Document.Elements[i];
                    var mode = EffectMode.ModeOn;
                    if( element is PrintElement ) {
                        var currEffMode = ( element as PrintElement ).TextProperties.FontEffects & effect;
                        mode = currEffMode == 0 ? EffectMode.ModeOn : EffectMode.ModeOff;
                    }
                    int count = 0;
                    if( firstElement ) {
                        count = 0;
                    } else {
                        count = Position;
                    }
                    // Consecutive print elements get the same mode until their summed lengths
                    // reach last; a non-print element ends the loop early.
                    while( count < last ) {
                        if( element is PrintElement ) {
                            setEffectToElement( effect, element as PrintElement, mode );
                            count += ( element as PrintElement ).Length;
                            i++;
                            if( i >= Parent.Document.Elements.Count ) {
                                break;
                            }
                            element = Parent.Document.Elements[i];
                        } else {
                            break;
                        }
                    }

                    // The caret returns to where it was and the selection collapses onto it.
                    Position = currpos;
                    SelectionStart = m_position;
                    SelectionLength = 0;
                }
            }


            /// <summary>
            /// Moves the caret to the paragraph start. pos begins at the end of the current element
            /// and each element's length is subtracted while walking back to the delimiter. For a
            /// caret in "cd" after "ab", it drops by 2 twice, landing just after the delimiter.
            /// Running past index 0 gives position 0.
            /// </summary>
            public void SetCursorToHome() {
                var curElement = CurrentElement;
                if( curElement != null ) {
                    int pos = m_position + ( curElement as PrintElement ).Length - m_posInElement;
                    m_posInElement = 0;
                    while( ( CurrentElement != null ) && !( CurrentElement is ParagraphDelimiter ) ) {
                        if( CurrentElement is PrintElement ) {
                            pos -= ( CurrentElement as PrintElement ).Length;
                        }
                        CurrentElementIndex -= 1;
                        if( CurrentElementIndex < 0 ) {
                            CurrentElementIndex = 0;
                            pos = 0;
                            break;
                        }
                    }
                    Position = pos;
                }
            }
            /// <summary>
            /// Moves the caret to the end of the visual line. It adds the lengths of following
            /// print elements until Util.FGT finds one whose Y is below the current element's Y.
            /// Non-print elements are skipped, not counted.
            /// </summary>
            public void SetCursorToEnd() {
                PrintElement curElement = CurrentElement as PrintElement;
                if( curElement != null ) {
                    int pos = m_position - m_posInElement;
                    pos += curElement.Length;
                    float curYpos = curElement.Location.Y;
                    for( int i = CurrentElementIndex + 1; i < Parent.Document.Elements.Count; i++ ) {
                        PrintElement prt = Parent.Document.Elements[i] as PrintElement;
                        if( prt == null ) {
                            continue;
                        }
                        if( Util.FGT( prt.Location.Y, curYpos ) ) {
                            break;
                        }
                        pos += prt.Length;
                    }
                    Position = pos;
                }
            }

            /// <summary>
            /// Finds the delimiter last seen at or before the selection start, then reports true if
            /// another delimiter occurs before the selection end. With no delimiter up to the start
            /// the result is false.
            /// </summary>
            public bool TwoAndMoreParagraphsSelected() {
                bool result = false;
                if( m_selectionLength == 0 ) {
                    return result;
                }
                int firstPos;
                int lastPos;
                GetSelectionPositions( out firstPos, out lastPos );
                int index = 0;
                int pos = 0;
                ParagraphDelimiter pd = null;
                for( ; pos <= firstPos && index < Parent.Document.Elements.Count; index++ ) {
                    Element elem = Parent.Document.Elements[index];
                    if( elem is ParagraphDelimiter ) {
                        pd = elem as ParagraphDelimiter;
                    }
                    if( elem is PrintElement ) {
                        pos += ( elem as PrintElement ).Length;
                    }
                }
                if( pd == null ) {
                    return result;
                }
                while( !result && ( pos < lastPos && index < Parent.Document.Elements.Count ) ) {
                    Element elem = Parent.Document.Elements[index];
                    if( elem is ParagraphDelimiter ) {
                        result = true;
                    }
                    if( elem is PrintElement ) {
                        pos += ( elem as PrintElement ).Length;
                    }
                    index++;
                }
                return result;
            }

            /// <summary>
            /// Draws the caret as a black line shifted by the scroll bars and clamped at 0. In
            /// italic text the lower end moves right by 0.342 × m_height so the caret leans. It
            /// does nothing without focus or when m_drawCursor is off.
            /// </summary>
            private void drawCaret() {
                bool focused = Parent.ContainsFocus;
                if( !focused || !m_drawCursor ) {
                    return;
                }
                try {
                    Parent.graphics.DrawLine(
                        Pens.Black,
                        Math.Max( 0, Location.X - Parent.hScrollBar.Value ),
                        Math.Max( 0, Location.Y - Parent.vScrollBar.Value ),
                        Math.Max( 0, Location.X + ( CurrentElementIndex != -1 && Parent.Document.Elements.Count > CurrentElementIndex && Parent.Document.Elements [CurrentElementIndex] is PrintText && ( Parent.Document.Elements [CurrentElementIndex] as PrintText ).TextProperties.Font.Italic ? 0.342f * m_height : 0 ) - Parent.hScrollBar.Value ),
                        Math.Max( 0, Math.Abs( Location.Y - m_height ) - Parent.vScrollBar.Value )
                        );
                }
                catch {
                }
                finally {
                    // m_drawed is set in finally, so it becomes true even when drawing threw.
                    m_drawed = true;
                }
            }

            /// <summary>
            /// Erases by rendering the back buffer over the caret line. m_drawed is cleared only if
            /// Render succeeds.
            /// </summary>
            private void eraseCaret() {
                if( m_drawed ) {
                    try {
                        Parent.gbuf.Render();
                        m_drawed = false;
                    }
                    catch { }
                }
            }

            /// <summary>
            /// Runs on the blink thread. It spins until the handle exists or drawing is enabled,
            /// then alternately erases and draws the caret on the UI thread under a lock on gbuf,
            /// sleeping BlinkTime between ticks until Parent is disposed.
            /// </summary>
            private void cursorDrawCicle( object obj ) {
                m_blinkThread = Thread.CurrentThread;
                while( !( Parent.IsHandleCreated || m_drawCursor ) ) {
                }
                Action action = () => {
                    lock( Parent.gbuf ) {
                        if( m_drawed ) {
                            eraseCaret();
                        } else {
                            if( m_drawCursor ) {
                                drawCaret();
                            }
                        }
                    }
                };
                while( !Parent.IsDisposed ) {
                    try {
                        if( !Parent.IsDisposed && Parent.IsHandleCreated ) {
                            Parent.Invoke( action );
                        }
                    }
                    catch { }
                    try {
                        Thread.Sleep( BlinkTime );
                    }
                    catch( ThreadAbortException ) {
                        return;
                    }
                }
                m_blinkThread = null;
            }
            /// <summary>
            /// Moves newPos to the next change between letter-or-digit and other characters within
            /// the current text element. Leftward it ends at the start of the run before the caret:
            /// for "foo bar" at 7, it steps past 'a' and 'b', stops at ' ' and returns 4. Rightward
            /// from 0 it returns 3. Rightward it returns false after reaching the text end.
            /// </summary>
            private bool getWordBound( bool findLeftBound, ref int newPos, out int newPosInElement ) {
                // A caret already at the element start is a left bound.
                if( findLeftBound && m_posInElement == 0 ) {
                    newPosInElement = m_posInElement;
                    return true;
                }

                newPosInElement = m_posInElement;
                int curPos = findLeftBound ? m_posInElement - 1 : m_posInElement;
                if( CurrentElement is PrintText ) {
                    PrintText pt = CurrentElement as PrintText;
                    if( newPosInElement == pt.Text.Length && !findLeftBound ) {
                        return false;
                    }
                    char c = pt.Text[curPos];
                    bool prevIsLetterOrDigit = Char.IsLetterOrDigit( c );

                    while( findLeftBound ? true : curPos < pt.Text.Length && !( curPos < 0 ) ) {
                        if( findLeftBound ) {
                            newPos--;
                            curPos--;
                            newPosInElement--;
                            if( curPos < 0 ) {
                                return true;
                            }
                        } else {
                            newPos++;
                            curPos++;
                            newPosInElement++;
                            if( curPos == pt.Text.Length ) {
                                break;
                            }
                        }
                        bool isBordered = prevIsLetterOrDigit ? !Char.IsLetterOrDigit( pt.Text[curPos] ) : Char.IsLetterOrDigit( pt.Text[curPos] );
                        // Reaching index 0 without a change means the run starts the element, so
                        // one more step back lands on offset 0.
                        if( isBordered || ( findLeftBound && curPos == 0 ) ) {
                            newPos = findLeftBound && !isBordered ? newPos - 1 : newPos;
                            newPosInElement = findLeftBound && !isBordered ? newPosInElement - 1 : newPosInElement;
                            return true;
                        }
                    }
                } else if( CurrentElement != null && ( CurrentElement is PrintElement ) ) {
                    // A non-text print element is jumped over as a whole. The move ends at its
                    // start or its end, and false is returned.
                    if( findLeftBound ) {
                        newPos -= m_posInElement;
                        newPosInElement = 0;
                    } else {
                        newPos += ( CurrentElement as PrintElement ).Length - m_posInElement;
                        newPosInElement = 1;
                    }
                }
                return false;
            }
            /// <summary>
            /// Sets or clears the effect bits on one element and raises cz. Turning on either
            /// superscript or subscript, or turning it off, first clears the other.
            /// </summary>
            private void setEffectToElement( Effects effect, PrintElement elem, EffectMode mode ) {
                if( elem != null ) {
                    if( ( effect & Effects.Superscript ) != 0 && ( elem.TextProperties.FontEffects & Effects.Subscript ) != 0 ) {
                        elem.TextProperties.FontEffects &= ~Effects.Subscript;
                    } else if( ( effect & Effects.Subscript ) != 0 && ( elem.TextProperties.FontEffects & Effects.Superscript ) != 0 ) {
                        elem.TextProperties.FontEffects &= ~Effects.Superscript;
                    }

                    switch( mode ) {
                        case EffectMode.ModeOff:
                            elem.TextProperties.FontEffects &= ~effect;
                            break;
                        case EffectMode.ModeOn:
                            elem.TextProperties.FontEffects |= effect;
                            break;
                    }
                    if( cz != null ) {
                        cz( this, new EventArgs() );
                    }
                }

            }

            /// <summary>
            /// For a reference embed, looks up the reference ID from its source in the clipboard's
            /// ReferenceInfoCollection. It adds the reference to the entity's database object and,
            /// when that succeeds, writes the new ID into the "mcid" field. The same block is
            /// returned, changed in place, and an ID of 0 leaves it untouched.
            /// </summary>
            public McEmbededBlock MakeNewEmbedFromClipboard( McEmbededBlock embdBlock ) {
                McEmbededBlock retEmbd = embdBlock;

                if( embdBlock.EmbedType == McEmbedType.Reference ) {
                    uint refID = McEmbedHelper.GetEmbedReferenceID( embdBlock.Source );
                    if( refID == 0 ) {
                        return retEmbd;
                    }

                    var refInfoColl = ReferenceInfoCollection.GetFromClipboard();
                    ReferenceInfo refInfo;
                    if( refInfoColl.TryGetValue( refID, out refInfo ) && Parent.EntityObject != null ) {
                        refInfo.TargetPropertyName = TargetPropertyName;
                        uint newRefID;
                        if( Parent.EntityObject.DbEntity.AddReference(refInfo, out newRefID ) ) {
                            McEmbedHelper.SetEmbedFieldInfo( retEmbd.Source, "mcid", newRefID.ToString() );
                        }
                    }
                }
                return retEmbd;
            }

        } //class CaretManager
    } //class RichEdit
} //namespace
