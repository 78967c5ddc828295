/*
 * Paints the document's visible elements into an off-screen buffer and converts between screen
 * points and character offsets. It also moves the caret to the row above or below, and wires
 * context-menu commands that insert symbols as undoable steps. Every offset is a running sum of
 * PrintElement.Length over Document.Elements, and draw, pointToTextpos, IsAnyParagraphSelected and
 * the move helpers all count this way, so a change to how lengths add up must reach all of them.
 * OnResize creates the screen graphics and the gbuf buffer that draw paints and renders; paints
 * and scrollbar changes then just redraw. Insertions pass a restoring delegate and an applying
 * delegate to History.ExecuteAndStore, and RemoveSelectedText and RestoreSelectedText take out and
 * bring back the replaced text.
 */
using Pelvira.Text.RTF;
using System;
using Renlelia.GUI.Controls;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Text;
using System.Windows.Forms;

namespace Pelvira.WinForms.Controls
{
    // this partial class contains usefull helpers and methods for working with content of control

    public partial class RichEdit : UserControl
    {
        /// <summary>
        /// Draw all visible elements of document into the back buffer
        /// </summary>
        private void draw()
        {
            // Without a document nothing is painted, and the buffer keeps whatever it last showed.
            if (Document == null)
                return;

            // gbuf exists only once OnResize has allocated it, so until then both the clear and
            // the final Render are skipped.
            if (gbuf != null)
                gbuf.Graphics.Clear(Color.White);

            // iStart is the document offset of the current element. It grows at the bottom of the
            // loop by the Length of every PrintElement, hidden ones included, so offsets match
            // caret positions.
            int iStart = 0;
            Brush brushSelected = null;
            // A negative SelectionLength means the selection runs left from SelectionStart, so it
            // is turned into a left edge and a positive length: start 10 and length -4 give left 6
            // and length 4, covering offsets 6 to 9.
            int iSelLeft = Caret.SelectionLength < 0 ? Caret.SelectionStart + Caret.SelectionLength : Caret.SelectionStart;
            int iSelLength = Math.Abs(Caret.SelectionLength);
            // height is the vertical drawing offset of the current row, passed to drawText. It
            // starts at Font.Height and is recomputed whenever a delimiter or a lower element
            // opens a new row.
            float height = Font.Height;
            // lineSpacing carries over from the last delimiter whose spacing passed the Util.FGE
            // test against 1; delimiters with smaller values leave the previous spacing in place.
            float lineSpacing = 1f;
            // lastY holds the Location.Y of the row last seen, so elements on the same row share
            // one height.
            float lastY = 0f;
            for (int i = 0; i < Document.Elements.Count; i++)
            {
                Element elem = Document.Elements[i];
                // Only visible print elements are drawn, but invisible ones still advance iStart
                // below.
                if (elem is PrintElement && (elem as PrintElement).TextProperties.IsVisible)
                {
                    if (elem is ParagraphDelimiter)
                    {
                        var pd = elem as ParagraphDelimiter;
                        if (Util.FGE(pd.Properties.LineSpacing, 1d))
                            lineSpacing = pd.Properties.LineSpacing;
                        // The row offset is the element's Y minus one font height minus the scroll
                        // value, e.g. Y 120, font height 16 and scroll 40 give 64.
                        height = pd.Location.Y - Font.Height - vScrollBar.Value;
                        lastY = pd.Location.Y;
                    }
                    else
                    {
                        var pe = elem as PrintElement;
                        // A plain element only moves the row offset when it lies lower than lastY;
                        // elements on the same row, or higher, keep the current height.
                        if (Util.FGT(pe.Location.Y, lastY))
                        {
                            height = pe.Location.Y - Font.Height - vScrollBar.Value;
                            lastY = pe.Location.Y;
                        }
                    }

                    if (elem is PrintText)
                    {
                        drawText(elem as PrintText, iStart, iSelLeft, iSelLength, brushSelected, height, lineSpacing);
                    }
                    else if (elem is PrintBlock)
                    {
                        int iBlockStart = iStart;
                        int iBlockSelLength = iSelLength;
                        var block = elem as PrintBlock;
                        // The block counts as selected only if its start offset falls inside the
                        // selection: with left 5 and length 10, a block starting at 8 qualifies (5
                        // <= 8 and 15 > 8), one starting at 3 does not.
                        bool bBlockSelected = iSelLength != 0 && iSelLeft <= iBlockStart && iSelLength + iSelLeft > iBlockStart;
                        for (int j = 0; j < block.Elements.Count; j++)
                        {
                            var blockText = block.Elements[j] as PrintText;
                            if (blockText != null)
                            {
                                // For a selected block, the length passed grows by each inner
                                // text's length. With iSelLength 10 and texts of 3 and 4
                                // characters, the calls receive 13 and then 17.
                                iBlockSelLength = bBlockSelected ? iBlockSelLength + blockText.Length : iSelLength;
                                if (bBlockSelected)
                                    drawText(blockText, iBlockStart, iSelLeft, iBlockSelLength, brushSelected, height, lineSpacing);
                                else
                                    drawText(blockText, iBlockStart, 0, 0, brushSelected, height, lineSpacing);
                                // Only PrintText children advance the offset inside the block;
                                // other children add nothing here.
                                iBlockStart += blockText.Length;
                            }
                        }
                    }
                }

                // The block as a whole adds its own Length to iStart once, independent of the
                // inner offsets.
                if (elem is PrintElement)
                    iStart += (elem as PrintElement).Length;
            }

            // Render copies the finished back buffer onto the graphics it was allocated for.
            if (gbuf != null)
                gbuf.Render();
        }

        /// <summary>
        /// Basically we can't write plain text into rtf control - so this method compose given string to rtf format
        /// </summary>
        ///
        /// <param name="plain">
        /// plain text
        /// </param>
        ///
        /// <param name="escape">
        /// false keeps RTF tags in the text, as an embed's visible text carries them
        /// </param>
        ///
        /// <returns>
        /// converted string
        /// </returns>
        protected static string plainToRtf(string plain, bool escape = true)
        {
            // The header is the RTF version, the ansi charset, a default language taken from the
            // current culture's keyboard layout id, the default encoding's code page, and a
            // paragraph reset.
            StringBuilder sb = new StringBuilder(@"{\rtf1");
            sb.Append(@"\ansi");
            sb.Append(@"\deflang");
            // Both header values come from the running thread and process, so the same text can
            // yield different headers on different machines.
            sb.Append(System.Threading.Thread.CurrentThread.CurrentCulture.KeyboardLayoutId);
            sb.Append(@"\ansicpg");
            sb.Append(System.Text.Encoding.Default.CodePage);
            sb.Append(@"\pard ");

            if (!string.IsNullOrEmpty(plain))
            {
                // CRLF is listed before lone CR and LF, so it counts as one break.
                // RemoveEmptyEntries drops blank lines, so "a\r\n\r\nb" gives two paragraphs, not
                // three.
                string[] lines = plain.Split(new string[] { "\r\n", "\n\r", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);

                // Split returns an array, so the closing brace is added for any non-empty input.
                // Input made only of line breaks gives an empty array and ends with just the
                // header and "}".
                if (lines != null)
                {
                    for (int i = 0; i < lines.Length; ++i)
                    {
                        // The space ends the preceding \par control word, so the next line's text
                        // is not read as part of it.
                        if (i > 0)
                            sb.Append(@" ");

                        // With escape set, the line goes through Pelvira.Text.RTF.Plain's string
                        // form; without it, the raw line is appended, so RTF tags inside it stay
                        // active.
                        sb.Append(escape ? new Plain(lines[i]).ToString() : lines[i]);
                        // Every line becomes its own paragraph: "a\nb" yields the header followed
                        // by "a\par b\par}" (text passed through Plain when escaping).
                        sb.Append(@"\par");
                    }

                    sb.Append(@"}");
                }
            }
            else
            {
                // Null or empty input still produces a valid document holding one empty paragraph.
                sb.Append(@"\par}");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Hard method for translating mouse cursor click on control to position of rich edit cursor
        /// </summary>
        ///
        /// <param name="pt">
        /// point in client
        /// </param>
        ///
        /// <param name="outOfParagraph">
        /// variable wich returns "if cursor is out of paragraph"
        /// </param>
        ///
        /// <returns>
        /// int - raw position, 0 at begin
        /// </returns>
        protected int pointToTextpos(Point pt, out bool outOfParagraph)
        {
            // The scrollbar values are added to turn client coordinates into document coordinates.
            outOfParagraph = false;
            float x = pt.X + hScrollBar.Value;
            float y = pt.Y + vScrollBar.Value;

            // Location.Y is used as an element's bottom edge throughout: its top is Location.Y
            // minus Size.Height.
            var elems = Document.Elements;

            //text position
            int result = 0;
            PrintElement element = null;
            for (int i = 0; i < elems.Count; i++)
            {
                if (elems[i] is ParagraphDelimiter)
                {
                    var pd = elems[i] as ParagraphDelimiter;
                    float fElementHeight = pd.Size.Height;
                    // A delimiter with no height gets one from a measured space in its font, or
                    // the font height when no measure delegate is set.
                    if (Util.FLE(fElementHeight, 0d))
                    {
                        if (_measureDel != null)
                            fElementHeight = _measureDel(" ", pd.TextProperties.Font).Height;
                        else
                            fElementHeight = pd.TextProperties.Font.Height;
                    }

                    // A delimiter whose top lies below the click ends the search.
                    if (((elems[i] as ParagraphDelimiter).Location.Y - fElementHeight) > y)
                    {
                        break;
                    }

                    // Each delimiter after the first adds one offset. The index then steps to the
                    // following element, so that element is tested in this same pass, and the loop
                    // stops if the delimiter was last.
                    if (i > 0)
                        result++;
                    i++;
                    if (i == elems.Count)
                        break;
                }

                if (elems[i] is PrintElement)
                {
                    element = elems[i] as PrintElement;
                    // An element whose top lies below the click means the click was above it, so
                    // the search stops.
                    if ((element.Location.Y - element.Size.Height) > y)
                        break;

                    // The click lies on this element's row.
                    if ((element.Location.Y - element.Size.Height <= y) && element.Location.Y > y)
                    {
                        // outOfParagraph reports a click left of the preceding delimiter's X, i.e.
                        // in the margin before the paragraph's start.
                        if (i - 1 >= 0 && elems[i - 1] is ParagraphDelimiter)
                            outOfParagraph = x < (elems[i - 1] as ParagraphDelimiter).Location.X ? true : false;
                        // A click between the preceding delimiter's X and this element's X is
                        // treated as a hit on this element.
                        var outParagraphCond = x < element.Location.X && i - 1 >= 0 && elems[i - 1] is ParagraphDelimiter && (elems[i - 1] as ParagraphDelimiter).Location.X <= x;
                        if (((element.Location.X <= x && element.Location.X + element.Size.Width > x) || outParagraphCond))
                        {
                            // One is added for the hit, then the character index is the first
                            // prefix whose width plus 0.3 of the font height reaches x. With X
                            // 100, font height 20 (slack 6) and prefix widths 0 and 8, a click at
                            // 112 stops at j 1.
                            result++;
                            if (element is PrintText)
                            {
                                var str = (element as PrintText).Text;
                                int j = 0;
                                for (; j < str.Length; j++)
                                {
                                    var size = _measureDel(str.Substring(0, j), (element as PrintText).TextProperties.Font).Width;
                                    if (size + (element as PrintText).TextProperties.Font.Height * 0.3f + element.Location.X >= x)
                                        break;
                                }
                                result += j;
                            }
                            return result;
                        }
                        else if (element.Location.X > x)
                            return result;
                    }
                    // Elements the click lies past add their whole length and the walk goes on.
                    result += element.Length;
                }
            }
            // A click below every element, or one stopped by a lower element, gets one more than
            // the lengths counted.
            result++;

            return result;
        }

        /// <summary>
        /// Check if any block selected (as one or several paragraphs), used for commands
        /// </summary>
        ///
        /// <returns>
        /// true, if AT LEAST ONE PARAGRAPH SELECTED, false otherwise
        /// </returns>
        public bool IsAnyParagraphSelected()
        {
            int count = 0;
            int selLeft = 0;
            int selRight = 0;
            // GetSelectionPositions returns the ordered edges, so the selection's direction does
            // not matter here.
            Caret.GetSelectionPositions(out selLeft, out selRight);
            if (selLeft == selRight)
                return false;

            for (int i = 0; i < Document.Elements.Count; i++)
            {
                // Once the running offset reaches the left edge, any delimiter with visible text
                // met before the right edge makes the answer true.
                if (count >= selLeft)
                {
                    if (Document.Elements[i] is ParagraphDelimiter &&
                        (Document.Elements[i] as ParagraphDelimiter).HasVisibleText())
                        return true;
                    if (Document.Elements[i] is PrintElement)
                        count += (Document.Elements[i] as PrintElement).Length;
                }
                else
                {
                    if (Document.Elements[i] is PrintElement)
                    {
                        // An element that starts before the left edge and runs past the right edge
                        // holds the whole selection, so no paragraph is selected: left 3 and right
                        // 5 inside a 10-character element at offset 0 gives false.
                        if (count + (Document.Elements[i] as PrintElement).Length > selRight)
                            return false;
                        count += (Document.Elements[i] as PrintElement).Length;
                    }
                }
                // Scanning stops as soon as the counted offset covers the right edge.
                if (count >= selRight)
                    break;
            }
            return false;
        }

        /// <summary>
        /// The screen graphics and the back buffer are rebuilt when either is missing or the
        /// control grows beyond the graphics' visible clip. Shrinking keeps the existing buffer,
        /// which is then larger than needed.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (gbuf == null || graphics == null || (Width > graphics.VisibleClipBounds.Width || Height > graphics.VisibleClipBounds.Height))
            {
                // The old graphics and buffer are disposed before replacements are created, so
                // neither is leaked on each growth.
                if (graphics != null)
                    graphics.Dispose();
                if (gbuf != null)
                    gbuf.Dispose();
                graphics = CreateGraphics();
                // The buffer is sized by uptopow2 of each client dimension, not by the exact
                // client size.
                gbuf = BufferedGraphicsManager.Current.Allocate(graphics, new Rectangle(0, 0, uptopow2(ClientSize.Width), uptopow2(ClientSize.Height)));
                gbuf.Graphics.TextRenderingHint = TextRenderingHint.SystemDefault;
                gbuf.Graphics.CompositingQuality = CompositingQuality.Default;
                gbuf.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                // The screen graphics take the same text and compositing settings as the buffer.
                graphics.TextRenderingHint = gbuf.Graphics.TextRenderingHint;
                graphics.CompositingQuality = gbuf.Graphics.CompositingQuality;
            }
            if (Document != null)
            {
                // After a resize the caret is scrolled into view, and vertical scrolling is
                // enabled only while the document is taller than the client area.
                ScrollToCaret();
                vScrollBar.Enabled = Document.GetDocumentHeight() - ClientSize.Height > 0f;
            }
            draw();
            base.OnResize(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The whole buffer is redrawn and rendered on every paint, regardless of
            // e.ClipRectangle.
            draw();
            base.OnPaint(e);
        }

        #region privat methods

        private void ScrollBars_ValueChanged( object sender, EventArgs e )
        {
            // Refresh repaints at once, so OnPaint runs draw with the new scroll offsets.
            Refresh();
        }

        private void Caret_PositionChanged( object sender, EventArgs e )
        {
            ScrollToCaret();
        }

        private void Caret_PositionChanging( object sender, EventArgs e )
        {
            // While Shift is held, _prevPos records the selection end opposite the caret before it
            // moves. With start 4, length 6 and the caret at 4, _prevPos becomes 10.
            if ( (Control.ModifierKeys & Keys.Shift) != 0 )
            {
                _prevPos = Caret.Position;
                if ( Caret.Position == Caret.SelectionStart )
                    _prevPos += Caret.SelectionLength;
            }
        }

        private void ScrollBars_KeyPress( object sender, KeyPressEventArgs e )
        {
            // Keys typed while a scrollbar has focus are handed to the control's own handler, and
            // marking them handled keeps the scrollbar from acting on them too.
            OnKeyPress( e );
            e.Handled = true;
        }

        private void ScrollBars_KeyUp( object sender, KeyEventArgs e )
        {
            // The key code is wrapped in a message addressed to the control's handle and run
            // through PreProcessMessage, so the control's key processing sees it.
            var msg = Message.Create( Handle, 0x101, (IntPtr)(int)e.KeyCode, IntPtr.Zero );
            PreProcessMessage( ref msg );
            e.Handled = true;
        }

        private void ScrollBars_KeyDown( object sender, KeyEventArgs e )
        {
            var msg = Message.Create( Handle, 0x100, (IntPtr)(int)e.KeyCode, IntPtr.Zero );
                PreProcessMessage( ref msg );
            e.Handled = true;
        }

        /// <summary>
        /// newPos must be the offset where pe starts. The caret's current X decides where inside pe
        /// it lands.
        /// </summary>
        private void setCursorPosInElem(PrintElement pe, int newPos)
        {
            PointF lastPositionInRText = pe.Location;
            float newW = lastPositionInRText.X;
            var str = pe is PrintText ? (pe as PrintText).Text : string.Empty;
            float firstPosition = newW;
            // If pe starts right of the caret's X, the caret goes to pe's start.
            if (Util.FGT((pe.Location.X), (Caret.Location).X))
            {
                Caret.Position = newPos;
                Caret.Redraw();
                return;
            }
            // Prefixes are measured until one reaches the caret's X, then the nearer of the two
            // edges wins. With pe at X 50, caret X 62 and prefix widths 5, 10, 15, the edges 60
            // and 65 are 2 and 3 away, so the caret lands two characters in.
            for (int j = 1; j <= str.Length; j++)
            {
                float w = _measureDel(str.Substring(0, j), (pe as PrintText).TextProperties.Font).Width + newW;
                if (Util.FGE(w, (Caret.Location).X))
                {
                    float firstDifference = Math.Abs((Caret.Location).X - firstPosition);
                    float secondDifference = Math.Abs(w - (Caret.Location).X);
                    if (Util.FLT(firstDifference, secondDifference))
                        break;
                    newPos++;
                    break;
                }
                firstPosition = w;
                // If no prefix reaches the caret's X, the caret ends after pe's last character;
                // for a non-text element str is empty and it stays at pe's start.
                newPos++;
            }
            Caret.Position = newPos;
            Caret.Redraw();
        }

        private void setCursorType(PrintElement printElem)
        {
            // A null element leaves the cursor as it is.
            if (printElem == null)
                return;
            var isFigure = printElem is McEmbededBlock;
            var isParWithFigure = printElem is ParagraphDelimiter && (printElem as ParagraphDelimiter).GetReferencedElems().Count > 0;
            if (isFigure || isParWithFigure)
                Cursor.Current = Cursors.Hand;
            else
                Cursor.Current = Cursors.IBeam;
        }

        private void changeCursorPositionByMouseDown(MouseEventArgs e)
        {
            if (e == null)
                return;
            // These fields start mouse-selection tracking for the later mouse-move and mouse-up
            // handling.
            _bFirstSelMoving = true;
            _bMouseSelectionProcess = true;
            _ptStartSel = e.Location;
            bool bIsInPar;
            var pos = pointToTextpos( e.Location, out bIsInPar );
            // When the click was left of the paragraph start, the caret goes one past the computed
            // offset, while the selection still starts at the offset itself with length zero.
            if ( bIsInPar )
                Caret.Position = pos + 1;
            else
                Caret.Position = pos;
            Caret.SelectionStart = pos;
            Caret.SelectionLength = 0;
            draw();
        }

        /// <summary>
        /// Move cursor up if its possible
        /// </summary>
        ///
        /// <param name="pEndPoint">
        /// point in client
        /// </param>
        ///
        /// <param name="bMovePrevRow">
        /// if true - the element must lie strictly above the point
        /// </param>
        ///
        /// <returns>
        /// true - cursor was moved up, false otherwise
        /// </returns>
        private bool moveUpToPoint(PointF pEndPoint, bool bMovePrevRow)
        {
            //we don't know precisely there is row we must be at the right-end elem or point be between two elems or be at the rightmost elem in this row... so 
            bool bPosFound = false;
            // Any exception during the search ends it and returns bPosFound as it stood.
            try
            {
                int currentElementIndex = Caret.CurrentElementIndex;
                int position = Caret.Position;
                PrintElement lastElement = Document.Elements[currentElementIndex] as PrintElement;
                if (lastElement == null)
                    return bPosFound;
                // position starts at the current element's start offset. Each element passed going
                // backward subtracts its length, so position is always the start offset of the
                // element after the one under test.
                position -= Caret.PositionInElement;
                currentElementIndex--;
                while (currentElementIndex > -1)
                {
                    lastElement = Document.Elements[currentElementIndex] as PrintElement;
                    if (lastElement != null)
                    {
                        // With bMovePrevRow the element must lie strictly above the point;
                        // otherwise at the point's height or above.
                        if (bMovePrevRow ? Util.FLT(lastElement.Location.Y, pEndPoint.Y) : Util.FLE((lastElement.Location.Y), (pEndPoint).Y))
                        {
                            // case when point inside element and not deep into element element.location.X + element.Length
                            var b1 = Util.FLT((lastElement.Location).X, (pEndPoint).X) &&
                                Util.FGT((lastElement.Location.X + lastElement.Size.Width), (pEndPoint).X);
                            // case when element on the other side from pEndPoint - no deep into pEndPoint
                            var b2 = Util.FEQ((lastElement.Location).X, (pEndPoint).X) ||
                                Util.FEQ((lastElement.Location.X + lastElement.Size.Width), (pEndPoint).X);

                            // case when pEndPoint in-between elements - ref element are at the right - we should use following elem at left
                            bool b3 = Util.FLT((lastElement.Location.X + lastElement.Size.Width), (pEndPoint).X)
                                && currentElementIndex + 1 < Document.Elements.Count
                                && Document.Elements[currentElementIndex + 1] is PrintElement
                                && Util.FGE(((Document.Elements[currentElementIndex + 1] as PrintElement).Location).Y, lastElement.Location.Y);
                        
                            // b1 is a point strictly inside the element's span, b2 a point on
                            // either edge, and b3 a point right of the element when the next
                            // element is on the same row or lower.
                            if (b1 || b2 || b3)
                            {
                                bPosFound = true;
                                // A matching delimiter hands over to the element after it;
                                // position then already equals that element's start, so nothing is
                                // subtracted.
                                if (lastElement is ParagraphDelimiter && (currentElementIndex + 1) < Document.Elements.Count)
                                {
                                    lastElement = Document.Elements[currentElementIndex + 1] as PrintElement;
                                    break;
                                }
                                position -= lastElement.Length;
                                break;
                            }
                        }
                        position -= lastElement.Length;
                    }
                    currentElementIndex--;
                }

                if (bPosFound)
                {
                    int selLeft = Caret.Position;
                    // position is now the chosen element's start, and setCursorPosInElem places
                    // the caret inside it by the caret's old X.
                    setCursorPosInElem(lastElement, position);
                }
                return bPosFound;
            }
            catch { return bPosFound; }
        }

        /// <summary>
        /// Move cursor down if its possible
        /// </summary>
        ///
        /// <param name="pEndPoint">
        /// point in client
        /// </param>
        ///
        /// <param name="bMoveNextRow">
        /// if true - the element must lie strictly below the point
        /// </param>
        ///
        /// <returns>
        /// true - cursor was moved down, false otherwise
        /// </returns>
        private bool moveDownToPoint(PointF pEndPoint, bool bMoveNextRow)
        {
            //we don't know precisely there is row we must be at the left-end elem or point be between two elems or be at the leftmost elem in this row... so 
            bool bPosFound = false;
            // Any exception during the search ends it and returns bPosFound as it stood.
            try
            {
                int currentElementIndex = Caret.CurrentElementIndex;
                int position = Caret.Position;
                PrintElement lastElement = Document.Elements[currentElementIndex] as PrintElement;
                if (lastElement == null)
                    return bPosFound;
                // position starts at the current element's end offset; each element passed adds
                // its length, so position is always the start offset of the element under test.
                position += lastElement.Length - Caret.PositionInElement;
                currentElementIndex++;
                while (currentElementIndex < Document.Elements.Count)
                {
                    lastElement = Document.Elements[currentElementIndex] as PrintElement;
                    if (lastElement != null)
                    {
                        // With bMoveNextRow the element must lie strictly below the point;
                        // otherwise at the point's height or below.
                        if (bMoveNextRow ? Util.FGT(lastElement.Location.Y, pEndPoint.Y) : Util.FGE((lastElement.Location.Y), (pEndPoint).Y))
                        {
                            // case when point inside element and not deep into element element.location.X + element.Length
                            var b1 = Util.FLT((lastElement.Location).X, (pEndPoint).X) &&
                                Util.FGT((lastElement.Location.X + lastElement.Size.Width), (pEndPoint).X);
                            // case when element on the other side from pEndPoint - no deep into pEndPoint
                            var b2 = Util.FEQ((lastElement.Location).X, (pEndPoint).X) ||
                                            Util.FEQ((lastElement.Location.X + lastElement.Size.Width), (pEndPoint).X);

                            // case when pEndPoint in-between elements - ref element are at the right - we should use following elem at left
                            bool b3 = currentElementIndex + 1 < Document.Elements.Count
                                && Document.Elements[currentElementIndex + 1] is PrintElement
                                && Util.FGT(((Document.Elements[currentElementIndex + 1] as PrintElement).Location).Y, lastElement.Location.Y);

                            // case when lastelement is last elem in doc
                            var b4 = currentElementIndex + 1 == Document.Elements.Count;

                            // A match is accepted when the point is inside or on an edge of the
                            // element, when the next element is on a lower row (the element ends
                            // its row), or when the element is the last in the document.
                            if (b1 || b2 || b3 || b4)
                            {
                                if (lastElement is ParagraphDelimiter && (currentElementIndex + 1) < Document.Elements.Count)
                                {
                                    // On a delimiter, position steps over it by one and the
                                    // element after it becomes the target.
                                    position++;
                                    if (Document.Elements[currentElementIndex + 1] is PrintElement)
                                        lastElement = Document.Elements[currentElementIndex + 1] as PrintElement;
                                }
                                bPosFound = true;
                                break;
                            }
                        }
                        position += lastElement.Length;
                    }
                    currentElementIndex++;
                }
                currentElementIndex--;

                if (bPosFound)
                {
                    int selLeft = Caret.Position;
                    setCursorPosInElem(lastElement, position);
                }
                return bPosFound;
            }
            catch { return bPosFound; }
        }

        #endregion

        #region Context menu

        protected void InitializeContextMenu()
        {
            List<RichEditContextMenuElement> miList = null;
            bool bOwnParams = true;
            // A subscriber to GetContextMenuCommands may supply the items and decides bOwnParams;
            // with no subscriber the list stays null and the standard commands are wired.
            if (GetContextMenuCommands != null)
                bOwnParams = GetContextMenuCommands(out miList); 
            MainContextMenu = new RichEditContextMenu(miList, bOwnParams, true);

            // The menu starts with the document's current fraction size.
            MainContextMenu.FractionSize = Document.FractionSize;
            // bOwnParams = true when other option doesnt works (standart menu used)
            if (bOwnParams)
            {
                MainContextMenu.CutToolStripMenuItem.Click += new EventHandler((sen, args) =>
                {
                    Cut();
                });
                MainContextMenu.CopyToolStripMenuItem.Click += new EventHandler((sen, args) =>
                {
                    Copy();
                });
                MainContextMenu.PasteToolStripMenuItem.Click += new EventHandler((object sen, EventArgs args) =>
                {
                    ClipboardPaste();
                });
                MainContextMenu.DeleteToolStripMenuItem.Click += new EventHandler((sen, args) =>
                {
                    Delete();
                });
                MainContextMenu.SelectAllToolStripMenuItem.Click += new EventHandler((sen, args) =>
                {
                    Caret.SelectAllText();
                });
                MainContextMenu.InsertBigBracketsMenuItem.Click += new EventHandler((sen, args) => 
                {
                    InsertBigBrackets();
                });
                // Each fraction-size item sets the document's size and marks
                // FractionSizeWasChanged; the flag is never cleared here.
                MainContextMenu.FractionSizeDefaultMenuItem.Click += new EventHandler((sen, args) => { Document.FractionSize = FractionTextSize.Default; if (!FractionSizeWasChanged) { FractionSizeWasChanged = true; } });
                MainContextMenu.FractionSizeBasicMenuItem.Click += new EventHandler((sen, args) => { Document.FractionSize = FractionTextSize.Basic; if (!FractionSizeWasChanged) { FractionSizeWasChanged = true;} });
                MainContextMenu.FractionSizeOneStepLessMenuItem.Click += new EventHandler((sen, args) => { Document.FractionSize = FractionTextSize.OneStepLess; if (!FractionSizeWasChanged) { FractionSizeWasChanged = true; } });

                // The symbol items are wired only together with the standard commands.
                InitializeSymbolContextMenu();

                MainContextMenu.NormaCSSymbolToolStripMenuItem.Click += new EventHandler(normaCSSymbolToolStripMenuItem_Click);
                MainContextMenu.NormaCSTextToolStripMenuItem.Click += new EventHandler(normaCSTextToolStripMenuItem_Click);
                MainContextMenu.NormaCSTitleToolStripMenuItem.Click += new EventHandler(normaCSTitleToolStripMenuItem_Click);
            }
        }

        private void InitializeSymbolContextMenu()
        {
            if (MainContextMenu == null)
                return;
            
            // Each item inserts one fixed character through InsertSpecSymbol, so every insertion
            // is a single undoable step.
            MainContextMenu.SymbolToleranceMMenuItem.Click += new EventHandler((sen, args) => 
            {
                InsertSpecSymbol('\uE710'.ToString());
            });
            MainContextMenu.SymbolTolerancePMenuItem.Click += new EventHandler((sen, args) => 
            {
                InsertSpecSymbol('\uE711'.ToString());
            });
            MainContextMenu.SymbolDiameterMenuItem.Click += new EventHandler((sen, args) => 
            {
                InsertSpecSymbol('\uE712'.ToString());
            });
            MainContextMenu.SymbolDegreeMenuItem.Click += new EventHandler((sen, args) => 
            {
                InsertSpecSymbol('\u00B0'.ToString());
            });
            MainContextMenu.SymbolPlusMinusMenuItem.Click += new EventHandler((sen, args) => 
            {
                InsertSpecSymbol('\u00B1'.ToString());
            });
            MainContextMenu.SymbolParagraphMenuItem.Click += new EventHandler((sen, args) => 
            {
                InsertSpecSymbol("\u00A7");
            });
            MainContextMenu.SymbolOpenBracketMenuItem.Click += new EventHandler((sen, args) => 
            {
                InsertSpecSymbol("\u00AB");
            });
            MainContextMenu.SymbolCloseBracketMenuItem.Click += new EventHandler((sen, args) => 
            {
                InsertSpecSymbol("\u00BB");
            });
            MainContextMenu.SymbolNumberMenuItem.Click += new EventHandler((sen, args) => 
            {
                InsertSpecSymbol('\u2116'.ToString());
            });
            MainContextMenu.SymbolGradientLeftMenuItem.Click += new EventHandler((sen, args) => 
            {
                InsertSpecSymbol('\uE714'.ToString());
            });
            MainContextMenu.SymbolGradientRightMenuItem.Click += new EventHandler((sen, args) => 
            {
                InsertSpecSymbol('\uE715'.ToString());
            });
            MainContextMenu.SymbolTaperLeftMenuItem.Click += new EventHandler((sen, args) => 
            {
                InsertSpecSymbol('\uE716'.ToString());
            });
            MainContextMenu.SymbolTaperRightMenuItem.Click += new EventHandler((sen, args) => 
            {
                InsertSpecSymbol('\uE717'.ToString());
            });
            MainContextMenu.SymbolTableMenuItem.Click += new EventHandler((sen, args) => 
            {
                // This item starts an external process instead of inserting text.
                System.Diagnostics.Process.Start("charmap.exe");
            });
        }
        
        private void InsertSpecSymbol(string sSymbol)
        {
            var iPos = Caret.Position;
            var iCurrentSelLength = Caret.SelectionLength;
            var iCurrentSelStart = Caret.SelectionStart;
            // Caret, selection and reference state are captured before the change, so the
            // restoring delegate can return the control to it.
            var dictRefsToPar = GetRefObjectsFromPoints();
            List<Element> elemsToDel = new List<Element>();
            // The delegates capture elemsToDel as a variable, so the restoring delegate reads the
            // list assigned by the most recent run of the applying delegate.
            History.ExecuteAndStore(() => {
                // The length 1 removes exactly the single character the menu items insert at iPos.
                RestoreSelectedText(iPos, 1, iCurrentSelStart, iCurrentSelLength, elemsToDel);
                if (dictRefsToPar != null)
                    SetRefObjectsToPoints(dictRefsToPar);
                Refresh();
            }, () => {
                // Any selection is removed first and iPos follows the caret, so the symbol
                // replaces the selected text.
                RemoveSelectedText(ref iPos, out elemsToDel);
                if (iPos != Caret.Position)
                    Caret.Position = iPos;
                var pos = Caret.Position;
                if (sSymbol != null)
                    Caret.Paste(sSymbol);
                Caret.SelectionStart = iPos;
                Refresh();
            });
        }

        #endregion

        #region Remove/Resotre methods for modelless commands

        /// <summary>
        /// When nothing is selected, deletedElems is empty and iPos is unchanged.
        /// </summary>
        public void RemoveSelectedText(ref int iPos, out List<Element> deletedElems)
        {
            deletedElems = new List<Element>();
            if (Caret.SelectionLength != 0)
            {
                int iLeft = 0, iRight = 0;
                Caret.GetSelectionPositions(out iLeft, out iRight);

                {
                    // The selected range is exported as RTF and parsed into a separate
                    // RTFDocument, so deletedElems holds copies built from that RTF and the
                    // selection can then be removed from the real document.
                    string sDocText = Document.GetRtf(iLeft, iRight);
                    Pelvira.Text.RTF.Node rootNode = Pelvira.Text.RTF.Node.Parse(sDocText);
                    var tempDoc = new RTFDocument(rootNode);
                    deletedElems.Clear();
                    deletedElems.AddRange(tempDoc.Elements);
                    Caret.RemoveSelection();
                    iPos = Caret.Position;
                }
            }
        }

        /// <summary>
        /// This undoes an insertion: it selects iPastedTextLenght characters at iPos and removes
        /// them, then puts the saved elements back at the caret.
        /// </summary>
        public void RestoreSelectedText(int iPos, int iPastedTextLenght, int iNewSelStart, int iNewSelLenght, List<Element> elemsToRestore)
        {
            Caret.Position = iPos;
            Caret.SelectionStart = Caret.Position;
            Caret.SelectionLength = iPastedTextLenght;
            Caret.RemoveSelection();
            if (elemsToRestore != null)
            {
                Caret.Undelete(elemsToRestore);
                // The earlier selection is restored only when there were elements to put back;
                // otherwise the caret stays at iPos with no selection.
                Caret.SelectionStart = iNewSelStart;
                Caret.SelectionLength = iNewSelLenght;
            }
        }

        #endregion
    }
}
