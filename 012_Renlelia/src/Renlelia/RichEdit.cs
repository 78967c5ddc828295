/*
 * The RichEdit control carries the editing commands here: delete, copy, cut, page up and down,
 * sub/superscript effects, and embedding of geometry, fields and hyperlinks. Each mutating command
 * registers two lambdas with History.Add. The first restores the earlier state and the second
 * performs the edit, and they share captured locals such as elemsToDel so that the edit can record
 * what the restore needs. When the document RTF holds sub- or superscript, every paragraph's line
 * spacing is raised to at least 1.5. The earlier spacings are saved in _prewLineSpacingList and
 * put back once no such effect remains. Page moves compute a target point one visible-area height
 * away, then search the elements backward or forward for one on that row under the X coordinate.
 */
using System;
using Pelvira.WinForms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Media;
using System.Windows.Forms;

using Renlelia.GUI;
using Renlelia.Properties;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Text;
using Pelvira.Text.RTF;

namespace Renlelia
{
    /// <summary>
    /// Control to draw text.
    /// </summary>
    public partial class RichEdit : UserControl
    {
        #region public methods

        /// <summary>
        /// Deletes selection or char in cursor position
        /// </summary>
        public void Delete()
        {
            // Filled by the delete lambda with copies of the removed content and consumed by the
            // restore lambda.
            List<Element> elemsToDel = new List<Element>();
            int startSel = 0;
            int endSel = 0;
            bool saveSelection = false;
            if (Caret.SelectionLength == 0)
            {
                // At the end of the last element there is nothing after the caret to delete.
                if (Caret.CurrentElementIndex == document.Elements.Count - 1 && Caret.CurrentElement is PrintElement && (Caret.CurrentElement as PrintElement).Length == Caret.PositionInElement)
                {
                    return;
                }
                // Without a selection, the one-character range Position..Position+1 is deleted.
                startSel = Caret.Position;
                endSel = Caret.Position + 1;
            }
            else
            {
                // The signed selection is normalised to an ordered range. saveSelection makes the
                // restore reselect that range rather than leave a bare caret.
                startSel = Math.Min(Caret.SelectionStart, Caret.SelectionStart + Caret.SelectionLength);
                endSel = Math.Max(Caret.SelectionStart, Caret.SelectionStart + Caret.SelectionLength);
                saveSelection = true;
            }
            History.Add(() =>
            {
                // Spacings are captured before the content is restored so that they can be saved
                // as the pre-effect values if the restored text brings sub- or superscript back.
                List<float> spces = _getDocLineSpacings();
                // The assignment expression yields startSel itself, not the Position getter, so
                // startSelect is the requested start even if the setter rejected it.
                int startSelect = Caret.Position = startSel;
                Caret.Undelete(elemsToDel);
                int endSelect = Caret.Position;
                Caret.SelectionStart = startSelect;
                Caret.SelectionLength = saveSelection ? endSel - startSel : 0;
                if (this.HasSubscript() || this.HasSuperscript())
                {
                    if (!this.IsLineSpacingIncreased)
                    {
                        _prewLineSpacingList = spces;
                        this.ChangeDocumentMinSpacing(1.5f);
                    }
                }
                Caret.Redraw();
                Refresh();
            },
            () =>
            {
                if (startSel != Caret.Position)
                {
                    Caret.Position = startSel;
                }
                Caret.SelectionStart = startSel;
                Caret.SelectionLength = endSel - startSel;
                // The range is serialised to RTF and parsed into a fresh Document, giving elements
                // that belong to a separate document for the later Undelete.
                Document doc = new Document(Node.Parse(this.document.GetRtf(startSel, endSel)));
                // Cleared first so that repeating the delete does not accumulate elements from
                // earlier runs.
                elemsToDel.Clear();
                elemsToDel.AddRange(doc.Elements);
                Caret.RemoveSelection();
                // If the removal took out the last sub- or superscript, the saved spacings are
                // restored and the flag reset.
                if (_prewLineSpacingList != null && _prewLineSpacingList.Count > 0 && !this.HasSubscript() && !this.HasSuperscript())
                {
                    if (this.IsLineSpacingIncreased)
                    {
                        this.SetLineSpacingToParagraphs(_prewLineSpacingList);
                        this.IsLineSpacingIncreased = false;
                    }
                }
                Caret.Redraw();
                Refresh();
            }, true);
        }

        /// <summary>
        /// Moves the caret up to the element under pEndPoint. iPosition tracks the absolute start
        /// position while walking backward, and the element plus its start are passed to
        /// _setCursorPosInElem. It returns false when the current element is not a PrintElement,
        /// when no element qualifies, or on any exception.
        /// </summary>
        private bool _moveUpToPoint(PointF pEndPoint, bool bMovePrevRow)
        {
            bool bRes = false;
            try
            {
                int iCurrElemIdx = Caret.CurrentElementIndex;
                int iPosition = Caret.Position;
                PrintElement currElement = document.Elements[iCurrElemIdx] as PrintElement;
                if (currElement == null)
                {
                    return bRes;
                }
                // iPosition now points at the start of the current element.
                iPosition -= Caret.PositionInElement;
                iCurrElemIdx--;
                // Elements that are not PrintElement are stepped over without changing iPosition.
                while (iCurrElemIdx > -1)
                {
                    currElement = document.Elements[iCurrElemIdx] as PrintElement;
                    if (currElement != null)
                    {
                        // With bMovePrevRow the element's Y must be strictly above the target;
                        // otherwise the target row itself also qualifies.
                        if (bMovePrevRow ? Util.FLT(currElement.Location.Y, pEndPoint.Y) : Util.FLE(currElement.Location.Y, pEndPoint.Y))
                        {
                            // A match needs the target X strictly inside the element, on one of
                            // its edges, or to the right of an element whose next element is on
                            // the same or a lower row, meaning it ends the row.
                            bool bCondition1 = Util.FLT(currElement.Location.X, pEndPoint.X) ? Util.FGT(currElement.Location.X + currElement.Size.Width, pEndPoint.X) : false;
                            bool bCondition2 = Util.FEQ(currElement.Location.X, pEndPoint.X) || Util.FEQ(currElement.Location.X + currElement.Size.Width, pEndPoint.X);
                            bool b_LastElemCondition = Util.FLT(currElement.Location.X + currElement.Size.Width, pEndPoint.X) // last x coord in current row is less then out x coord 
                                                        && document.Elements[iCurrElemIdx + 1] is PrintElement && Util.FGE((document.Elements[iCurrElemIdx + 1] as PrintElement).Location.Y, currElement.Location.Y);
                            if (bCondition1 || bCondition2 || b_LastElemCondition)
                            {
                                bRes = true;
                                // A matching ParagraphDelimiter sends the caret to the element
                                // after it. iPosition is not reduced then, so it already equals
                                // that element's start.
                                if (currElement is ParagraphDelimiter && iCurrElemIdx + 1 < document.Elements.Count)
                                {
                                    currElement = document.Elements[iCurrElemIdx + 1] as PrintElement;
                                    break;
                                }
                                iPosition -= currElement.Length;
                                break;
                            }
                        }
                        iPosition -= currElement.Length;
                    }
                    iCurrElemIdx--;
                }
                if (bRes)
                {
                    int iCurPos = Caret.Position;
                    _setCursorPosInElem(currElement, iPosition);
                }
                return bRes;
            }
            catch
            {
                return bRes;
            }
        }

        private bool _moveDownToPoint(PointF pEndPoint, bool bMoveNextRow)
        {
            bool bRes = false;
            try
            {
                int iCurrElemIdx = Caret.CurrentElementIndex;
                int iPosition = Caret.Position;
                PrintElement currElement = document.Elements[iCurrElemIdx] as PrintElement;
                if (currElement == null)
                {
                    return bRes;
                }
                // iPosition becomes the end of the current element, which is the start of the next
                // one.
                iPosition += currElement.Length - Caret.PositionInElement;
                iCurrElemIdx++;
                while (iCurrElemIdx < document.Elements.Count)
                {
                    currElement = document.Elements[iCurrElemIdx] as PrintElement;
                    if (currElement != null)
                    {
                        // With bMoveNextRow the element must be strictly below the target Y;
                        // otherwise the target row also qualifies.
                        if (bMoveNextRow ? Util.FGT(currElement.Location.Y, pEndPoint.Y) : Util.FGE(currElement.Location.Y, pEndPoint.Y))
                        {
                            bool bCondition1 = Util.FLT(currElement.Location.X, pEndPoint.X) ? Util.FGT(currElement.Location.X + currElement.Size.Width, pEndPoint.X) : false;
                            bool bCondition2 = Util.FEQ(currElement.Location.X, pEndPoint.X) || Util.FEQ(currElement.Location.X + currElement.Size.Width, pEndPoint.X);
                            bool b_LastElemCondition = iCurrElemIdx + 1 < document.Elements.Count && document.Elements[iCurrElemIdx + 1] is PrintElement && Util.FGT((document.Elements[iCurrElemIdx + 1] as PrintElement).Location.Y, currElement.Location.Y);
                            // The last element of the document is accepted whatever its X, so
                            // moving past the end lands on it.
                            bool b_LastElemInTextCond = iCurrElemIdx + 1 == document.Elements.Count;

                            if (bCondition1 || bCondition2 || b_LastElemCondition || b_LastElemInTextCond)
                            {
                                // For a matching ParagraphDelimiter the position steps one past
                                // it, and the caret moves to the following element when that
                                // element is a PrintElement.
                                if (currElement is ParagraphDelimiter && iCurrElemIdx + 1 < document.Elements.Count)
                                {
                                    iPosition++;
                                    if (document.Elements[iCurrElemIdx + 1] is PrintElement)
                                    {
                                        currElement = document.Elements[iCurrElemIdx + 1] as PrintElement;
                                    }
                                }
                                bRes = true;
                                break;
                            }
                        }
                        iPosition += currElement.Length;
                    }
                    iCurrElemIdx++;
                }
                iCurrElemIdx--;
                if (bRes)
                {
                    int iCurPos = Caret.Position;
                    _setCursorPosInElem(currElement, iPosition);
                }
                return bRes;
            }
            catch
            {
                return bRes;
            }
        }

        /// <summary>
        /// Makes page down in editor
        /// </summary>
        public void PageDown()
        {
            if (this.Caret.CurrentElement == null)
            {
                return;
            }
            if (!(this.Caret.CurrentElement is PrintElement))
            {
                return;
            }
            // Takes the caret's drawing point so the target keeps the same X.
            PointF curPos = (this.Caret.CurrentElement as PrintElement).PointFromPosition(this.Caret.PositionInElement);
            PointF endPos = curPos;
            float curY = curPos.Y + _visibleAreaSize.Height;
            float fDocHeight = document.GetDocumentHeight();
            // If a full page down would pass the end of the document, the target Y is the document
            // height.
            if (Util.FLT(fDocHeight, curY))
            {
                endPos.Y = fDocHeight;
            }
            else
            {
                float fTopCoord = 0;
                if (document.Elements.Count > 0 && document.Elements[0] is PrintElement)
                {
                    fTopCoord = (document.Elements[0] as PrintElement).Location.Y;
                }
                // Otherwise the target is one visible-area height lower, minus twice the top
                // coordinate of the first element. Example: Y 100, height 400, top 10 gives 480.
                endPos.Y = endPos.Y + _visibleAreaSize.Height;
                endPos.Y -= 2.0f * fTopCoord;
            }
            // No move is attempted when the target Y equals the current one.
            if (Util.FNE(endPos.Y, curPos.Y))
            {
                _moveDownToPoint(endPos, false);
            }
        }

        /// <summary>
        /// Makes page up down in editor
        /// </summary>
        public void PageUp()
        {
            if (this.Caret.CurrentElement == null)
            {
                return;
            }
            if (!(this.Caret.CurrentElement is PrintElement))
            {
                return;
            }
            PointF curPos = (this.Caret.CurrentElement as PrintElement).PointFromPosition(this.Caret.PositionInElement);
            PointF endPos = curPos;
            float curY = curPos.Y - _visibleAreaSize.Height;
            float fDocHeight = document.GetDocumentHeight();
            // When a full page up would reach 0 or above, the target is the top of the first
            // element.
            if (Util.FLE(curY, 0))
            {
                float fTopCoord = 0;
                if (document.Elements.Count > 0 && document.Elements[0] is PrintElement)
                {
                    fTopCoord = (document.Elements[0] as PrintElement).Location.Y;
                }
                endPos.Y = fTopCoord;
            }
            else
            {
                endPos.Y = endPos.Y - _visibleAreaSize.Height;
            }

            // No move is attempted when the target Y equals the current one.
            if (Util.FNE(endPos.Y, curPos.Y))
            {
                _moveUpToPoint(endPos, false);
            }
        }

        /// <summary>
        /// Set when the last Copy with a selection could not put the text on the clipboard.
        /// </summary>
        private bool _copyFailed;

        /// <summary>
        /// copy text to clipboard
        /// </summary>
        public void Copy()
        {
            // With an empty selection nothing is copied and _copyFailed keeps its earlier value.
            if (this.Caret.SelectionLength != 0)
            {
                _copyFailed = false;
                try
                {
                    // The ordered range is computed before the caret moves, because Split calls
                    // below move Position.
                    int iStart = Math.Min(this.Caret.SelectionStart, this.Caret.SelectionStart + this.Caret.SelectionLength);
                    int iEnd = Math.Max(this.Caret.SelectionStart, this.Caret.SelectionStart + this.Caret.SelectionLength);
                    int selLength = this.Caret.SelectionLength;
                    int selStart = this.Caret.SelectionStart;
                    int curPos = this.Caret.Position;
                    // Split is called at each end of the range. The selection and the caret
                    // position are saved first and restored afterwards.
                    this.Caret.Position = iStart;
                    this.Caret.Split();
                    this.Caret.Position = iEnd;
                    this.Caret.Split();
                    this.Caret.SelectionStart = selStart;
                    this.Caret.SelectionLength = selLength;
                    this.Caret.Position = curPos;

                    string szEditFormatRtf = this.document.GetRtf(iStart, iEnd);
                    string plainText = Node.Parse(szEditFormatRtf).PlainText;
                    // The clipboard gets four formats: the custom RichEditFormat object, Unicode
                    // text, ANSI text, and the RTF under "Rich Text Format".
                    System.Windows.Forms.Clipboard.Clear();

                    RichEditTextFormat textFormat = new RichEditTextFormat(szEditFormatRtf);
                    System.Windows.Forms.DataObject clipboard = new System.Windows.Forms.DataObject();
                    clipboard.SetData("RichEditFormat", textFormat);
                    clipboard.SetText(plainText, System.Windows.Forms.TextDataFormat.UnicodeText);
                    clipboard.SetText(plainText, System.Windows.Forms.TextDataFormat.Text);
                    clipboard.SetData("Rich Text Format", szEditFormatRtf);
                    System.Windows.Forms.Clipboard.SetDataObject(clipboard);
                }
                catch
                {
                    // Any failure is recorded so that Cut can refuse to remove text that was not
                    // copied.
                    _copyFailed = true;
                }
            }
        }

        /// <summary>
        /// cut text to clipboard
        /// </summary>
        public void Cut()
        {
            // The range is taken before Copy, which moves the caret while splitting.
            int start = Math.Min(Caret.SelectionStart, Caret.SelectionStart + Caret.SelectionLength);
            int end = Math.Max(Caret.SelectionStart, Caret.SelectionStart + Caret.SelectionLength);
            string clipboardContent = "";
            this.Copy();
            // _copyFailed is only meaningful when there was a selection, hence the start != end
            // check. On failure nothing is removed.
            if (start != end && _copyFailed)
            {
                return;
            }
            // The RTF is read back from the clipboard so the restore lambda can paste it. With no
            // selection it stays empty.
            if (start != end && System.Windows.Forms.Clipboard.ContainsData("RichEditFormat"))
            {
                RichEditTextFormat textFormat = System.Windows.Forms.Clipboard.GetData("RichEditFormat") as RichEditTextFormat;
                clipboardContent = textFormat.Content;
            }
            History.Add(() =>
            {
                // Restore pastes the removed RTF at start and reselects exactly the span the paste
                // covered.
                int startSelect = Caret.Position = start;
                Caret.Paste(clipboardContent);
                int endSelect = Caret.Position;

                int iSelectionLength = endSelect - startSelect;
                Caret.SelectionStart = startSelect;
                Caret.SelectionLength = iSelectionLength;
                Caret.Redraw();
                this.Refresh();
            },
            () =>
            {
                // The redo lambda selects the original range and removes it.
                if (start != Caret.Position)
                {
                    Caret.Position = start;
                }
                Caret.SelectionStart = start;
                Caret.SelectionLength = end - start;
                Caret.RemoveSelection();
                this.Refresh();
            }, true);
        }

        /// <summary>
        /// Calculates and returns paragraphs count (no less than 1).
        /// </summary>
        /// <param name="mode">Paragraphs counting mode</param>
        /// <returns>Paragraphs count</returns>
        public int GetParagraphsCount(NonNumeratedParsMode mode)
        {
            // With Include every ParagraphDelimiter counts; in the other mode only those whose
            // IsNumerated returns true are counted.
            int iParagraphsCount = 0;
            foreach (Element element in document.Elements)
            {
                if (element is ParagraphDelimiter)
                {
                    if (mode == NonNumeratedParsMode.Include)
                    {
                        ++iParagraphsCount;
                    }
                    else
                    {
                        if ((element as ParagraphDelimiter).IsNumerated())
                        {
                            ++iParagraphsCount;
                        }
                    }
                }
            }
            // A document with no counted paragraphs reports 1.
            return iParagraphsCount == 0 ? 1 : iParagraphsCount;
        }

        /// <summary>
        /// Sets line spacings to document paragraphs;
        /// </summary>
        /// <param name="spacings"></param>
        /// <returns></returns>
        public bool SetLineSpacingToParagraphs(List<float> spacings)
        {
            // The list must hold exactly one spacing per ParagraphDelimiter, otherwise nothing
            // changes and false is returned.
            if (spacings == null || this.GetParagraphsCount(NonNumeratedParsMode.Include) != spacings.Count)
            {
                return false;
            }
            int iSpacingCounter = 0;
            // Walks the paragraph chain from element 0 via NextParagraph in the same order
            // _getDocLineSpacings reads it. If element 0 is not a delimiter the loop does nothing
            // but true is still returned.
            for (ParagraphDelimiter parDelim = document.Elements[0] as ParagraphDelimiter; parDelim != null; parDelim = parDelim.NextParagraph)
            {
                parDelim.Properties.LineSpacing = spacings[iSpacingCounter];
                ++iSpacingCounter;
            }
            return true;
        }

        /// <summary>
        /// Flag "is line spacing was increased"
        /// </summary>
        public bool IsLineSpacingIncreased
        {
            get
            {
                return this._isLineSpacingIncreased;
            }
            set
            {
                this._isLineSpacingIncreased = value;
            }
        }

        /// <summary>
        /// Get line spacings of all document paragraphs
        /// </summary>
        /// <returns></returns>
        protected List<float> _getDocLineSpacings()
        {
            List<float> lSpacings = new List<float>();
            // Follows the same chain as SetLineSpacingToParagraphs, so the list can be fed back to
            // it. It is empty when element 0 is not a ParagraphDelimiter.
            for (ParagraphDelimiter parDelim = document.Elements[0] as ParagraphDelimiter; parDelim != null; parDelim = parDelim.NextParagraph)
            {
                float fCurSpacing = parDelim.Properties.LineSpacing;
                lSpacings.Add(fCurSpacing);
            }
            return lSpacings;
        }

        /// <summary>
        /// Spacings saved before ChangeDocumentMinSpacing raised them, restored once no sub- or
        /// superscript remains.
        /// </summary>
        protected List<float> _prewLineSpacingList { get; set; }

        /// <summary>
        /// Only spacings below minSpacing are raised. Example: 1.0 becomes 1.5 while 2.0 stays. The
        /// flag is set even when no paragraph changed.
        /// </summary>
        public void ChangeDocumentMinSpacing(float minSpacing)
        {
            for (ParagraphDelimiter parDelim = document.Elements[0] as ParagraphDelimiter; parDelim != null; parDelim = parDelim.NextParagraph)
            {
                if (Util.FLT(parDelim.Properties.LineSpacing, minSpacing))
                {
                    parDelim.Properties.LineSpacing = minSpacing;
                }
            }
            this.Refresh();
            IsLineSpacingIncreased = true;
        }

        public bool HasSuperscript()
        {
            // A plain substring search over the whole document RTF for the superscript control
            // word.
            return this.Rtf.Contains("\\super");
        }


        public bool HasSubscript()
        {
            // A plain substring search over the whole document RTF for the subscript control word.
            return this.Rtf.Contains("\\sub");
        }


        /// <summary>
        /// Adds superscript or subscript effect in our text
        /// </summary>
        /// <param name="effect"></param>
        public void SetEffect(Effects effect)
        {
            // These locals are shared by both lambdas, and the apply lambda overwrites them so
            // that the restore acts on the range the effect actually covered.
            int position = Caret.Position;
            int selLength = Caret.SelectionLength;
            int selStart = Caret.SelectionStart;
            bool saveSelection = Caret.SelectionLength != 0;
            List<Element> prewElems = new List<Element>();
            History.Add(() =>
            {
                Caret.Position = position;
                Caret.SelectionStart = selStart;
                Caret.SelectionLength = selLength;
                // If the apply step recorded no previous elements, ApplyEffect is called again.
                // Otherwise the changed range is removed and the recorded elements are put back.
                if (prewElems == null || prewElems.Count < 1)
                {
                    Caret.ApplyEffect(effect, out prewElems);
                }
                else
                {
                    Caret.RemoveSelection();
                    Caret.Redraw();
                    Caret.Undelete(prewElems);
                }
                if (saveSelection)
                {
                    Caret.SelectionStart = selStart;
                    Caret.SelectionLength = selLength;
                }
                else
                {
                    Caret.SelectionLength = 0;
                }

                // Once the document no longer holds sub- or superscript, the saved spacings are
                // put back.
                if (_prewLineSpacingList != null && _prewLineSpacingList.Count() > 0 && !this.HasSuperscript() && !this.HasSubscript() && this.IsLineSpacingIncreased)
                {
                    SetLineSpacingToParagraphs(_prewLineSpacingList);
                    this.IsLineSpacingIncreased = false;
                }
                this.Refresh();
            },
            () =>
            {
                if (Caret.Position != position)
                {
                    Caret.Position = position;
                }
                Caret.SelectionStart = selStart;
                Caret.SelectionLength = selLength;
                // ApplyEffect fills prewElems with the elements it replaced, which the restore
                // lambda needs.
                Caret.ApplyEffect(effect, out prewElems);
                if (selLength != 0 & saveSelection)
                {
                    Caret.SelectionStart = selStart;
                    Caret.SelectionLength = selLength;
                }
                if (prewElems != null && prewElems.Count > 0)
                {
                    // With no selection the current word is selected only to record its range for
                    // the restore, then the selection is cleared again.
                    if (Caret.SelectionLength == 0)
                    {
                        Caret.SelectCurrentWord();
                        selStart = Caret.SelectionStart;
                        selLength = Caret.SelectionLength;
                        Caret.SelectionLength = 0;
                    }
                    else
                    {
                        selStart = Caret.SelectionStart;
                        selLength = Caret.SelectionLength;
                        saveSelection = true;
                    }
                }

                position = Caret.Position;
                // After the effect is applied, spacing is raised to at least 1.5 once, saving the
                // old values first.
                if (this.HasSuperscript() || this.HasSubscript())
                {
                    if (!this.IsLineSpacingIncreased)
                    {
                        _prewLineSpacingList = _getDocLineSpacings();
                        this.ChangeDocumentMinSpacing(1.5f);
                    }
                }
                this.Refresh();
            }, true);
        }

        /// <summary>
        /// embeds geometry in text
        /// </summary>
        public void EmbedGeometryFromDraw()
        {
            // The user picks a drawing object; a null id inserts nothing, but the form is shown
            // again and refreshed either way.
            McObjectId id = McObjectManager.SelectObject(RichEditResources.ObjectSelection);
            if (!id.IsNull)
            {
                McEmbed emb = McEmbedHelper.MakeGeometryRef(id);
                InsertReference(emb);
            }
            Helpers.ShowForm(this);
            this.Refresh();
        }

        public void EmbedField(McEntity entObject)
        {
            string szXdataFieldName;
            string szPropertyFieldName;
            // Добавить новое поле
            if (!entObject.DbEntity.AddField(IntPtr.Zero, out szXdataFieldName))
            {
                return;
            }
            // Получить значение поля 
            if (!entObject.DbEntity.GetPropertyField(szXdataFieldName, out szPropertyFieldName))
            {
                return;
            }
            if (szPropertyFieldName != "" || szPropertyFieldName != string.Empty)
            {
                McEmbed emb = McEmbedHelper.MakeFieldRef(1, szPropertyFieldName);
                InsertReference(emb);
            }
            Refresh();
        }

        /// <summary>
        /// Embeds hyperlink in text
        /// </summary>
        public void EmbedHyperlink()
        {
            this.hyperlinkForm = new HyperlinkForm();
            // The OK handler inserts the link only when the form reports IsOk, then closes the
            // dialog.
            this.hyperlinkForm.OKButton.Click += delegate(object sender1, EventArgs args)
            {
                if (this.hyperlinkForm.IsOk)
                {
                    McEmbed emb = new McEmbed();
                    emb = McEmbedHelper.MakeHyperlinkRef(this.hyperlinkForm.AddressTextBox.Text, this.hyperlinkForm.TextLinkTextBox.Text);
                    InsertReference(emb);
                    Refresh();
                    this.hyperlinkForm.Close();
                }
            };
            this.hyperlinkForm.Icon = McContext.MainIcon;
            // Shown modally with this control as owner.
            this.hyperlinkForm.ShowDialog(this);
        }

        protected override void Dispose(bool disposing)
        {
            // When disposing, the caret is disposed before the designer components and the base
            // control.
            if (disposing)
            {
                Caret.Dispose();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region private methods

        private void InitializeComponent()
        {
            this.hScrollBar = new System.Windows.Forms.HScrollBar();
            this.vScrollBar = new System.Windows.Forms.VScrollBar();
            this.SuspendLayout();
            // 
            // hScrollBar1
            // 
            this.hScrollBar.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.hScrollBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.hScrollBar.Location = new System.Drawing.Point(0, 133);
            this.hScrollBar.Name = "hScrollBar1";
            this.hScrollBar.Size = new System.Drawing.Size(133, 17);
            this.hScrollBar.TabIndex = 0;
            this.hScrollBar.ValueChanged += new System.EventHandler(this.ScrollBars_ValueChanged);
            // 
            // vScrollBar1
            // 
            this.vScrollBar.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.vScrollBar.Dock = System.Windows.Forms.DockStyle.Right;
            this.vScrollBar.Location = new System.Drawing.Point(133, 0);
            this.vScrollBar.Name = "vScrollBar1";
            this.vScrollBar.Size = new System.Drawing.Size(17, 150);
            this.vScrollBar.TabIndex = 1;
            this.vScrollBar.ValueChanged += new System.EventHandler(this.ScrollBars_ValueChanged);
            // 
            // RichEdit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.hScrollBar);
            this.Controls.Add(this.vScrollBar);
            this.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.Name = "RichEdit";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
