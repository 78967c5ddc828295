/*
 * Implements the RichEdit control's editing commands: clipboard copy, cut and paste, Backspace and
 * Delete, reference and bracket insertion, text effects, paging and scrolling, paragraph
 * selection, and line-spacing changes for subscripts and superscripts. Most editing commands first
 * capture the caret position, the selection and the paragraph-to-object references from
 * GetRefObjectsFromPoints. They then pass History.ExecuteAndStore an undo lambda and an edit
 * lambda. The edit lambda records values in captured locals, such as removed elements, the
 * inserted length or the updated position, and the undo lambda reads them back. Copy and
 * GetSelectedTextRtf split elements at the selection bounds before asking Document.GetRtf for that
 * range. Refresh recomputes the layout and paints into the gbuf buffer through OnPaint.
 */
using Renlelia;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Text;
using Pelvira.Text.RTF;
using System;
using Renlelia.GUI.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Pelvira.WinForms.Controls
{
    public partial class RichEdit : UserControl, IDisposable
    {
        #region public protected methods

        /// <summary>
        /// Displays the appropriate context menu of any embedded link the cursor is over.
        /// </summary>
        public void CreateAndShowLinkContextMenu(McEmbededBlock embdBlock)
        {
            // A null block shows nothing, and only blocks whose EmbedType is ObGeometry get a
            // menu; any other embed type returns without showing one.
            if (embdBlock == null) return;

            // --- context menu for embedded objects of type geometry ---
            if (embdBlock.EmbedType == Pelvira.Text.McEmbedType.ObGeometry)
            {
                RichEditGeometryObjectContextMenu menuGeomObj = null;

                // The "mcclass" field of the block's source is read only to build a flag: a
                // missing or empty value makes hasClassInfo false.
                string objectClass = McEmbedHelper.GetEmbedFieldInfo(embdBlock.Source, "mcclass");

                bool hasClassInfo = !String.IsNullOrEmpty(objectClass);
                // The block's current zoom, style-override and alignment states are passed to the
                // menu constructor together with the class flag.
                bool isZoomed = embdBlock.Zoomed == RichEdit.ZoomState.Zoomed;
                bool isOwnStyle = embdBlock.UseOwnStyle == RichEdit.StyleOverriding.StyleOverride;
                VerticalAlignment curAlign = embdBlock.Alignment;

                menuGeomObj = new RichEditGeometryObjectContextMenu(
                    hasClassInfo, isZoomed, isOwnStyle, curAlign);

                // Each handler closes over embdBlock, so a click acts on the block this menu was
                // built for even if the caret has moved since.
                menuGeomObj.EditObjectToolStripMenuItem.Click += (sen, args) =>
                {
                    EditEmbedGeometry(embdBlock);
                };

                menuGeomObj.FitInRowToolStripMenuItem.Click += (sen, args) =>
                {
                    // The item's Checked value at the moment the handler runs is passed on as the
                    // requested zoom flag.
                    bool IsZoom = menuGeomObj.FitInRowToolStripMenuItem.Checked;
                    setZoomStateToEmbedObject(embdBlock, IsZoom);
                };

                menuGeomObj.UseOriginalStyleMenuItem.Click += (sen, args) =>
                {
                    // As with zoom, the item's Checked value at click time is passed on as the
                    // style-override flag.
                    bool IsStyle = menuGeomObj.UseOriginalStyleMenuItem.Checked;
                    setStyleOverridingToEmbedObject(embdBlock, IsStyle);
                };

                menuGeomObj.ExtractObjectToolStripMenuItem.Click += (sen, args) =>
                {
                    extractEmbeddedObject(embdBlock);
                };

                // The three alignment items map one-to-one to Bottom, Center and Top on the same
                // block.
                menuGeomObj.AlignBottomToolStripRadioButtonMenuItem.Click += (sen, args) =>
                {
                    setVerticalAlignmemtToEmbedObject(embdBlock, VerticalAlignment.Bottom);
                };

                menuGeomObj.AlignCenterToolStripRadioButtonMenuItem.Click += (sen, args) =>
                {
                    setVerticalAlignmemtToEmbedObject(embdBlock, VerticalAlignment.Center);
                };

                menuGeomObj.AlignTopToolStripRadioButtonMenuItem.Click += (sen, args) =>
                {
                    setVerticalAlignmemtToEmbedObject(embdBlock, VerticalAlignment.Top);
                };

                menuGeomObj.DeleteObjectToolStripMenuItem.Click += (sen, args) =>
                {
                    // With no selection, Delete removes the single position after the caret, so
                    // the caret is moved to the block's start first and the deletion lands on the
                    // embedded object.
                    int startPos = Caret.GetStartEmbeddedObjectPosition(embdBlock);

                    if (Caret.Position != startPos)
                    {
                        Caret.Position = startPos;
                    }

                    Delete();
                };

                // The strip owned by the menu wrapper is shown at the mouse pointer's screen
                // position.
                ContextMenuStrip ctxGeometryObject = menuGeomObj.MainMenuStrip;
                ctxGeometryObject.Show(Cursor.Position);
            }
        }

        /// <summary>
        /// Generate a random numeration descriptor id not yet used in the document
        /// </summary>
        public int GenerateUniqueNumDescriptorID()
        {
            // A new Random is created on every call, and Next(0x00FFFFFF) yields 0 to 16777214, so
            // ids range from 1 to 16777215.
            Random rn = new Random();
            int id = 1 + rn.Next(0x00FFFFFF);

            // The collision check runs only when descriptors exist; otherwise the first draw is
            // returned as is.
            if (Document.NumerationDescriptors != null
                && Document.NumerationDescriptors.Count >= 1)
            {
                // New ids are drawn until one is not already a key of NumerationDescriptors.
                while (Document.NumerationDescriptors.ContainsKey(id))
                {
                    id = 1 + rn.Next(0x00FFFFFF);
                }
            }

            return id;
        }

        public void ScrollToCaret()
        {
            // Without a document or either scrollbar there is nothing to scroll.
            if (Document == null
                || hScrollBar == null
                || vScrollBar == null)
            {
                return;
            }

            // Any exception from layout or from the scrollbar setters ends the method through the
            // empty catch, possibly after only the horizontal bar was changed.
            try
            {
                // Layout is recomputed first so that Caret.Location reflects the current text
                // before it is compared with the scroll values.
                updateLocations(false);
                Size sz = ClientSize;

                PointF cpt = Caret.Location;
                // The caret point is rounded to whole pixels. X comes from the captured cpt and Y
                // is read from Caret.Location again.
                Point pt = new Point((int)Math.Round(cpt.X), (int)Math.Round(Caret.Location.Y));
                int x = hScrollBar.Value;
                if (pt.X < x)
                {
                    // This reduces to pt.X - 10, which puts the caret 10 pixels inside the left
                    // edge; for example, a scroll value of 200 and a caret X of 150 give 140.
                    x = x - (x - pt.X) - 10;
                }
                else
                {
                    // The visible right edge excludes the vertical scrollbar. For example, x 0,
                    // width 500 and a bar width of 17 give xmax 483, and a caret X of 600 scrolls
                    // to 0 + 117 + 10 = 127.
                    int xmax = x + sz.Width - vScrollBar.Width;
                    if (pt.X > xmax)
                    {
                        x = x + (pt.X - xmax) + 10;
                    }
                }
                if (hScrollBar.Value != x)
                {
                    // A negative target is clamped to 0 before it is assigned.
                    hScrollBar.Value = x >= 0 ? x : 0;
                }

                // fontHg serves as the vertical margin of one text line. It stays 0 when Font is
                // null.
                int fontHg = 0;
                if (Font != null)
                {
                    float fHg = Font.GetHeight();
                    fontHg = (int)Math.Round(fHg);
                    // The rounded height is increased by one whenever Util.FEQ with tolerance 0.1
                    // rejects the rounded value against the exact one.
                    if (!Util.FEQ((double)fHg, fontHg, 0.1))
                        fontHg += 1;
                }

                int y = vScrollBar.Value;
                // A caret above the top margin scrolls to pt.Y - fontHg; for example, a value of
                // 300, fontHg 15 and a caret Y of 305 (less than 315) give 290.
                if (pt.Y < y + fontHg)
                {
                    y = y - (y - pt.Y) - fontHg;
                }
                else
                {
                    // The visible bottom excludes the horizontal scrollbar and one line height, so
                    // the caret's line stays fully in view once it scrolls down.
                    int ymax = y + sz.Height - hScrollBar.Height - fontHg;
                    if (pt.Y > ymax)
                    {
                        y = y + (pt.Y - ymax) + fontHg;
                    }
                }
                if (vScrollBar.Value != y)
                {
                    vScrollBar.Value = y >= 0 ? y : 0;
                }
            }
            catch { }
        }

        /// <summary>
        ///  Текст из выделения в rtf-формате
        /// </summary>
        public string GetSelectedTextRtf()
        {
            // An empty selection returns an empty string without touching the caret.
            string rtf = "";
            if (Caret.SelectionLength == 0)
                return rtf;

            // след. 10 строк - копии функции Copy()
            int start = Math.Min(Caret.SelectionStart, Caret.SelectionStart + Caret.SelectionLength);
            int end = Math.Max(Caret.SelectionStart, Caret.SelectionStart + Caret.SelectionLength);
            int selLen = Caret.SelectionLength;
            int selStart = Caret.SelectionStart;
            int pos = Caret.Position;
            Caret.Position = start;
            // Splitting at both bounds makes element boundaries coincide with the selection before
            // GetRtf. Selection and caret are then reassigned from the saved values, so the caller
            // sees them as they were.
            Caret.Split();
            Caret.Position = end;
            Caret.Split();
            Caret.SelectionStart = selStart;
            Caret.SelectionLength = selLen;
            Caret.Position = pos;

            // теперь получаем выделенный текст
            rtf = Document.GetRtf(start, end);
            return rtf;
        }

        /// <summary>
        /// Plain text for the current selection
        /// </summary>
        /// <returns>Selected Text Plain Text</returns>
        public string GetSelectedText()
        {
            // получаем rtf-текст выделения
            string rtf = GetSelectedTextRtf();

            // а теперь его Plain Text для разбора
            Node rootNode = Node.Parse(rtf);
            // The selection's RTF is parsed into a node tree, and its PlainText is what is
            // returned.
            string txtPlain = rootNode.PlainText;

            return txtPlain;
        }

        /// <summary>
        /// Дополнительная функция обработки текста (проверки):
        /// Tab-нажимать в rich-control будем из кода
        /// </summary>
        public override bool PreProcessMessage(ref Message msg)
        {
            // Arrow keys are delivered straight to OnKeyDown, and WParam is then zeroed, so the
            // base processing that follows sees no key.
            if (msg.Msg == 0x100) // WM_KEYDOWN
            {
                Keys keyData = (Keys)msg.WParam;
                switch (keyData)
                {
                    case Keys.Left:
                    case Keys.Right:
                    case Keys.Up:
                    case Keys.Down:
                        OnKeyDown(new KeyEventArgs(keyData));
                        msg.WParam = (IntPtr)0;
                        break;
                    // Tab is zeroed before the base call and raised as a key press with character
                    // 9, so the editor receives it as typed text instead of the base class
                    // handling it as the Tab key.
                    case Keys.Tab:
                        msg.WParam = (IntPtr)0;
                        OnKeyPress(new KeyPressEventArgs((char)Keys.Tab));
                        break;
                    default:
                        break;
                }
            }
            return base.PreProcessMessage(ref msg);
        }

        /// <summary>
        /// override : before paint
        /// </summary>
        public override void Refresh()
        {
            // While SuspendRefresh is set, neither layout nor painting happens.
            if (SuspendRefresh)
                return;

            // Layout update and caret re-acceptance need the back buffer; without gbuf the method
            // returns before painting.
            if (gbuf != null)
            {
                updateLocations(true);
                Caret.AcceptPosition(Caret.Position);
            }

            if (gbuf == null)
                return;

            // Painting is done synchronously into gbuf.Graphics by calling OnPaint directly. The
            // event args are disposed right after.
            PaintEventArgs pe = new PaintEventArgs(gbuf.Graphics, this.ClientRectangle);
            OnPaint(pe);
            pe.Dispose();
        }

        public void Dispose()
        {
            // The base control is disposed first and the caret after it.
            base.Dispose();
            this.Caret.Dispose();
        }

        public void Paste(string text)
        {
            // Delegates directly to the caret with no undo entry, unlike ClipboardPaste.
            Caret.Paste(text);
        }

        /// <summary>
        /// the method is used at doing ClipboardPaste()
        /// </summary>
        /// <returns>clipboard string</returns>
        public virtual string GetClipboardContent()
        {
            // Any exception during the clipboard read leaves the result as it was at that point,
            // which is an empty string if none of the formats were read.
            string clipboardContent = "";
            try
            {
                IDataObject iData = Clipboard.GetDataObject();

                // Formats are tried in priority order: the editor's own "RichEditFormat" object,
                // then RTF, then Unicode text, then ANSI text.
                if (iData.GetDataPresent("RichEditFormat"))
                {
                    RichEditTextFormat format = (Clipboard.GetData("RichEditFormat")) as RichEditTextFormat;
                    clipboardContent = format.Content;
                }
                else if (iData.GetDataPresent(DataFormats.Rtf) && !iData.GetDataPresent(DataFormats.Html))//тут трюк
                {
                    string content = iData.GetData(DataFormats.Rtf).ToString();
                    // Foreign RTF is passed through RichEditContentConverter.Convert, and the
                    // converted string is what gets pasted.
                    clipboardContent = RichEditContentConverter.Convert(content);
                }
                else if (iData.GetDataPresent(DataFormats.UnicodeText))
                {
                    //Текст из исходного кода вставляем без табуляций
                    clipboardContent = iData.GetData(DataFormats.UnicodeText).ToString();
                    // Every tab character is removed; for example, "\tint x;" becomes "int x;".
                    clipboardContent = clipboardContent.Replace("\t", "");
                }
                else if (iData.GetDataPresent(DataFormats.Text))
                {
                    clipboardContent = iData.GetData(DataFormats.Text).ToString();
                }
            }
            catch
            {
            }

            return clipboardContent;
        }

        /// <summary>
        /// метод paste from RichEditFormat или рунета
        /// </summary>
        public virtual void ClipboardPaste()
        {
            // All state is captured before the edit, including the clipboard content, which is
            // read once here, so a later redo pastes the same text even if the clipboard has
            // changed.
            int iPos = Caret.Position;

            int iPastedSelLength = 0;
            int iCurrentSelLength = Caret.SelectionLength;
            int iCurrentSelStart = Caret.SelectionStart;
            Dictionary<McObjectId, string> dictRefsToPar = GetRefObjectsFromPoints();
            List<Element> elemsToDel = new List<Element>();
            string clipboardContent = GetClipboardContent();

            // bHasFractions records whether the document already had sub- or superscripts before
            // the paste. The clipboard test uses plain substring checks, so any control word that
            // starts with these letters also counts.
            bool bHasFractions = HasSubscript() || HasSuperscript();
            bool bClipboardHasFractions = clipboardContent.Contains(@"\sub") || clipboardContent.Contains(@"\super") ||
                                clipboardContent.Contains(@"\up") || clipboardContent.Contains(@"\dn");
            // The current fraction size is saved so that undo can put it back if the paste changed
            // it.
            FractionTextSize ftzCurrentFractionSize = Document.FractionSize;
            ///UNDO/REDO
            History.ExecuteAndStore(() =>
            {
                // Undo hands RestoreSelectedText the values the edit lambda recorded:
                // iPastedSelLength and elemsToDel.
                RestoreSelectedText(iPos, iPastedSelLength, iCurrentSelStart, iCurrentSelLength, elemsToDel);
                // The fraction size is restored only under the same condition that allowed the
                // edit lambda to change it.
                if (bClipboardHasFractions && !bHasFractions && !FractionSizeWasChanged)
                    Document.FractionSize = ftzCurrentFractionSize;
                if (dictRefsToPar != null)
                    SetRefObjectsToPoints(dictRefsToPar);
                Refresh();
            },
            () =>
            {
                // RemoveSelectedText takes iPos by reference and fills elemsToDel, so any
                // selection is removed before pasting and the position may shift.
                RemoveSelectedText(ref iPos, out elemsToDel);

                if (iPos != Caret.Position)
                    Caret.Position = iPos;

                Caret.Paste(clipboardContent);
                // The document's fraction size is adopted from the pasted content only when the
                // clipboard brings fractions, the document had none and FractionSizeWasChanged is
                // false.
                if (bClipboardHasFractions && !bHasFractions && !FractionSizeWasChanged)
                {
                    const string strFSMark = @"\mcfts";
                    // Only the single character after the \mcfts marker is read. For example,
                    // "\mcfts2" gives OneStepLess, 1 gives Basic and any other digit gives
                    // Default; a non-digit leaves the size unchanged.
                    int iFractionSizePos = clipboardContent.IndexOf(strFSMark);
                    if (iFractionSizePos > -1 && iFractionSizePos + strFSMark.Length < clipboardContent.Length)
                    {
                        int iFraqSizeParameter = -1;
                        string strFSParameter = clipboardContent[iFractionSizePos + strFSMark.Length].ToString();
                        if (Int32.TryParse(strFSParameter, out iFraqSizeParameter))
                        {
                            if (iFraqSizeParameter == 1)
                                Document.FractionSize = RichEdit.FractionTextSize.Basic;
                            else if (iFraqSizeParameter == 2)
                                Document.FractionSize = RichEdit.FractionTextSize.OneStepLess;
                            else
                                Document.FractionSize = RichEdit.FractionTextSize.Default;
                        }
                    }
                    else
                        Document.FractionSize = RichEdit.FractionTextSize.Default;
                }
                // The pasted length is how far the caret moved; for example, iPos 40 and a caret
                // at 52 after the paste record 12 for undo.
                iPastedSelLength = Caret.Position - iPos;

                Caret.Redraw();
                Refresh();
            });
            // The redraw and refresh happen again after the history call returns.
            Caret.Redraw();
            Refresh();
        }

        public void InsertBigBrackets()
        {
            // Both bracket strings are single characters built from these two code points.
            string sBigOpenBracket = Convert.ToChar(59229).ToString();
            string sBigCloseBracket = Convert.ToChar(59230).ToString();

            int pos = Caret.Position;
            int selLength = Caret.SelectionLength;
            int iSelStart = 0;
            int iSelEnd = 0;
            bool bInserted = false;
            // iSelStart and iSelEnd are the ordered selection bounds, captured before any change.
            Caret.GetSelectionPositions(out iSelStart, out iSelEnd);
            History.ExecuteAndStore(() =>
            {
                // Undo with a selection removes one character at iSelStart and one at iSelEnd, but
                // only when brackets were inserted and the start is above 0.
                if (iSelStart != iSelEnd)
                {
                    if (iSelStart > 0 && bInserted)
                    {
                        Caret.SelectionStart = iSelStart;
                        Caret.SelectionLength = 1;
                        Caret.RemoveSelection();

                        Caret.SelectionStart = iSelEnd;
                        Caret.SelectionLength = 1;
                        Caret.RemoveSelection();
                    }
                }
                else
                {
                    // Undo without a selection removes selLength characters from pos; the edit
                    // lambda has set selLength to the inserted span, for example 2 for the two
                    // brackets.
                    Caret.Position = pos;
                    Caret.SelectionStart = pos;
                    Caret.SelectionLength = selLength;
                    Caret.RemoveSelection();
                }
                Refresh();
            },
            () =>
            {
                if (pos != Caret.Position)
                    Caret.Position = pos;

                if (selLength != 0)
                {
                    // Brackets are placed around a selection only when IsAnyParagraphSelected is
                    // false; otherwise nothing is inserted and bInserted stays false for undo.
                    bInserted = !IsAnyParagraphSelected();
                    if (bInserted)
                    {
                        Caret.SelectionStart = Caret.Position;
                        Caret.SelectionLength = 0;
                        // With the caret before the end, the opening bracket goes in first, and
                        // the closing one goes at iSelEnd + 1 to allow for the shift. For example,
                        // a selection from 5 to 9 gets "(" at 5 and the closing bracket at 10.
                        if (Caret.Position < iSelEnd)
                        {
                            Caret.Paste(sBigOpenBracket);
                            Caret.Position = iSelEnd + 1;
                            Caret.Paste(sBigCloseBracket);
                        }
                        else
                        {
                            // With the caret at the end, the closing bracket is inserted first, so
                            // the later insertion at iSelStart does not shift its position.
                            Caret.Paste(sBigCloseBracket);
                            Caret.Position = iSelStart;
                            Caret.Paste(sBigOpenBracket);
                        }
                        // The selection moves one place right so it covers the original text
                        // inside the brackets.
                        Caret.SelectionStart = iSelStart + 1;
                        Caret.SelectionLength = selLength;
                        Refresh();
                    }
                }
                else
                {
                    // Without a selection, both brackets are pasted one after the other at the
                    // caret.
                    Caret.Paste(sBigOpenBracket);
                    Caret.Paste(sBigCloseBracket);

                    Refresh();
                }

                // The span from pos to the caret is stored in selLength for undo's no-selection
                // branch, and the visible selection is then cleared.
                Caret.SelectionStart = pos;
                Caret.SelectionLength = Caret.Position - pos;
                selLength = Caret.SelectionLength;
                Caret.SelectionLength = 0;

                Caret.Redraw();
                Refresh();
            });
        }

        public void InsertTextBlock(string text)
        {
            // Passes the text straight to the caret, with no undo entry.
            Caret.InsertTextBlock(text);
        }

        /// <summary>
        /// Inserts an embedded reference at the caret position
        /// </summary>
        /// <param name="embd">embedded reference</param>
        public void InsertReference(McEmbed embd)
        {
            // A null embed inserts nothing and records no history.
            if (embd == null)
                return;

            int iPos = Caret.Position;
            int iCurrentSelLength = Caret.SelectionLength;
            int iCurrentSelStart = Caret.SelectionStart;
            int iPastedSelLength = 0;
            int iAbsPos = 0;
            // Paragraph references are collected up front so they can be reapplied after the
            // document is reloaded from RTF.
            Dictionary<McObjectId, string> dictRefsToPar = GetRefObjectsFromPoints();
            List<Element> elemsToDel = new List<Element>();
            ///UNDO/REDO
            History.ExecuteAndStore(() =>
            {
                RestoreSelectedText(iPos, iPastedSelLength, iCurrentSelStart, iCurrentSelLength, elemsToDel);
                if (dictRefsToPar != null)
                    SetRefObjectsToPoints(dictRefsToPar);
                Refresh();
            },
            () =>
            {
                // Any current selection is removed first, and iPos may be updated by reference.
                RemoveSelectedText(ref iPos, out elemsToDel);

                if (iPos != Caret.Position)
                    Caret.Position = iPos;

                // The insertion point is converted to VisiblePosition, the position used to insert
                // into the parsed RTF tree.
                iAbsPos = Caret.VisiblePosition;
                Node p = Node.Parse(Rtf);
                // If parsing fails, the lambda returns after the selection was already removed,
                // without inserting.
                if (p == null)
                    return;
                // The whole document is rebuilt: the serialized embed goes into the parsed tree,
                // the tree is serialized back and assigned to Rtf, and the references are then
                // reapplied.
                p.InsertAtTextPosition(iAbsPos, Util.ObjectToString(embd));
                Rtf = "";
                Refresh();
                Rtf = Util.ObjectToString(p);
                if (dictRefsToPar != null)
                    SetRefObjectsToPoints(dictRefsToPar);
                // The embed takes one caret position, so the caret goes to iPos + 1 and undo
                // records a pasted length of 1.
                Caret.Position = iPos + 1;
                Caret.Redraw();
                Refresh();
                Caret.SelectionStart = iPos;
                iPastedSelLength = Caret.Position - iPos;
            });
        }

        /// <summary>
        /// Backspace
        /// </summary>
        public void Backspace()
        {
            int iPos = Caret.Position;
            int iCurrentSelLenght = 0;
            int iCurrentSelStart = 0;
            bool saveSelection = false;
            Dictionary<McObjectId, string> dictRefsToPar = GetRefObjectsFromPoints();
            List<Element> elemsToDel = new List<Element>();
            // With no selection, a caret at position 1 or lower leaves nothing to remove, so no
            // history entry is made.
            if (Caret.SelectionLength == 0
                && Caret.Position <= 1)
                return;

            if (Caret.SelectionLength == 0)
            {
                if (Caret.Position > 1)
                {
                    // The single position before the caret is selected; for example, a caret at 8
                    // selects position 7 with length 1.
                    Caret.SelectionStart = Caret.Position - 1;
                    Caret.SelectionLength = 1;
                }
                else
                    return;
            }
            else
                saveSelection = !Caret.ProgramSelection;

            iCurrentSelStart = Caret.SelectionStart;
            iCurrentSelLenght = Caret.SelectionLength;
            ///UNDO/REDO
            History.ExecuteAndStore(() =>
            {
                // Zero is passed as the pasted length because Backspace inserts nothing.
                RestoreSelectedText(iPos, 0, iCurrentSelStart, iCurrentSelLenght, elemsToDel);

                if (dictRefsToPar != null)
                    SetRefObjectsToPoints(dictRefsToPar);

                if (saveSelection == false)
                {
                    Caret.SelectionLength = 0;
                }

                Caret.Redraw();
                Refresh();
            },
            () =>
            {
                // Redo reapplies the captured selection because the caret may have moved since the
                // command first ran.
                Caret.SelectionStart = iCurrentSelStart;
                Caret.SelectionLength = iCurrentSelLenght;
                RemoveSelectedText(ref iPos, out elemsToDel);

                Caret.Redraw();
                Refresh();
            });
        }

        /// <summary>
        /// Delete
        /// </summary>
        public void Delete()
        {
            int iPos = Caret.Position;
            int iCurrentSelLenght = 0;
            int iCurrentSelStart = 0;
            bool saveSelection = false;
            Dictionary<McObjectId, string> dictRefsToPar = GetRefObjectsFromPoints();
            List<Element> elemsToDel = new List<Element>();
            // No-op at the very end: no selection, the caret in the last element, and that element
            // a PrintElement with the caret at its full length.
            if (Caret.SelectionLength == 0
                && Caret.CurrentElementIndex == Document.Elements.Count - 1
                && Caret.CurrentElement is PrintElement
                && (Caret.CurrentElement as PrintElement).Length == Caret.PositionInElement)
                return;

            if (Caret.SelectionLength == 0)
            {
                // The single position after the caret is selected; unlike Backspace, any existing
                // selection sets saveSelection.
                Caret.SelectionStart = Caret.Position;
                Caret.SelectionLength = 1;
            }
            else
                saveSelection = true;

            iCurrentSelStart = Caret.SelectionStart;
            iCurrentSelLenght = Caret.SelectionLength;
            ///UNDO/REDO
            History.ExecuteAndStore(() => //UNDO
            {
                // Zero is passed as the pasted length because Delete inserts nothing.
                RestoreSelectedText(iPos, 0, iCurrentSelStart, iCurrentSelLenght, elemsToDel);

                if (dictRefsToPar != null)
                    SetRefObjectsToPoints(dictRefsToPar);

                if (saveSelection == false)
                {
                    Caret.SelectionLength = 0;
                }

                Caret.Redraw();
                Refresh();
            },
            () => //REDO
            {
                // The selection is reapplied from the captured values so that repeated redo
                // removes the same range.
                Caret.SelectionStart = iCurrentSelStart;
                Caret.SelectionLength = iCurrentSelLenght;
                RemoveSelectedText(ref iPos, out elemsToDel);

                Caret.Redraw();
                Refresh();
            });
        }

        /// <summary>
        /// PageDown
        /// </summary>
        public void PageDown()
        {
            // Page movement needs a PrintElement under the caret to turn its position into
            // coordinates.
            if (Caret.CurrentElement == null) return;
            if (!(Caret.CurrentElement is PrintElement)) return;

            PointF ptOld = (Caret.CurrentElement as PrintElement).PointFromPosition(Caret.PositionInElement);
            PointF ptNew = ptOld;
            // The target is one visible-area height below the caret. If the document ends before
            // that, the target is the document height.
            float bottom = ptOld.Y + _visibleAreaSize.Height;
            float docheight = Document.GetDocumentHeight();
            if (Util.FLT(docheight, bottom)) //если документ заканчивается выше низа следующей страницы
                ptNew.Y = docheight;
            else
            {
                float fStartY = 0;
                if (Document.Elements.Count > 0 && Document.Elements[0] is PrintElement)
                    fStartY = (Document.Elements[0] as PrintElement).Location.Y;

                // Otherwise the target moves down one visible height, minus twice the first
                // element's Y; for example, caret Y 100, height 400 and a first Y of 5 give 490.
                ptNew.Y = ptNew.Y + _visibleAreaSize.Height;
                ptNew.Y -= 2.0f * fStartY;
            }

            // The caret moves only when the target differs from the current point.
            if (Util.FNE(ptNew.Y, ptOld.Y))
            {
                moveDownToPoint(ptNew, false);
            }
        }

        /// <summary>
        /// PageUp
        /// </summary>
        public void PageUp()
        {
            if (Caret.CurrentElement == null) return;
            if (!(Caret.CurrentElement is PrintElement)) return;

            // Same preparation as PageDown, with the target one visible height above the caret.
            PointF ptOld = (Caret.CurrentElement as PrintElement).PointFromPosition(Caret.PositionInElement);
            PointF ptNew = ptOld;
            float top = ptOld.Y - _visibleAreaSize.Height;
            // When that would reach 0 or above the top, the target is the first element's Y; for
            // example, caret Y 300 with height 400 gives -100, which selects this branch.
            if (Util.FLE(top, 0)) //если предыдущая страница выходит за начало документа
            {
                float fStartY = 0;
                if (Document.Elements.Count > 0 && Document.Elements[0] is PrintElement)
                    fStartY = (Document.Elements[0] as PrintElement).Location.Y;

                ptNew.Y = fStartY; 
            }
            else
                ptNew.Y = ptNew.Y - _visibleAreaSize.Height;

            if (Util.FNE(ptNew.Y, ptOld.Y))
            {
                moveUpToPoint(ptNew, false);
            }
        }

        /// <summary>
        /// Copy Selection To Clipboard
        /// </summary>
        public void Copy()
        {
            // An empty selection leaves the clipboard untouched, and the whole body runs in a try
            // whose catch ignores any error.
            if (Caret.SelectionLength != 0)
            {
                try
                {
                    Clipboard.Clear();
                    int start = Math.Min(Caret.SelectionStart, Caret.SelectionStart + Caret.SelectionLength);
                    int end = Math.Max(Caret.SelectionStart, Caret.SelectionStart + Caret.SelectionLength);
                    int selLen = Caret.SelectionLength;
                    int selStart = Caret.SelectionStart;
                    int pos = Caret.Position;
                    // As in GetSelectedTextRtf, elements are split at both bounds so GetRtf covers
                    // exactly the selection, and the caret state is then reassigned.
                    Caret.Position = start;
                    Caret.Split();
                    Caret.Position = end;
                    Caret.Split();
                    Caret.SelectionStart = selStart;
                    Caret.SelectionLength = selLen;
                    Caret.Position = pos;
                    string rtf = Document.GetRtf(start, end);

                    Node rootNode = Node.Parse(rtf);
                    string txtPlain = rootNode.PlainText;
                    // Four formats are offered: the editor's own object, which GetClipboardContent
                    // checks first, Unicode text, ANSI text and raw RTF.
                    RichEditTextFormat format = new RichEditTextFormat(rtf);

                    DataObject dob = new DataObject();
                    dob.SetData("RichEditFormat", format);

                    dob.SetText(txtPlain, TextDataFormat.UnicodeText);
                    dob.SetText(txtPlain, TextDataFormat.Text);

                    dob.SetData(DataFormats.Rtf, rtf);

                    // Запихнем в буфер обмена ссылки
                    if (EntityObject != null)
                    {
                        // When the control is bound to an entity, its references for
                        // TargetPropertyName are added as a stream under "McEditReferencesData",
                        // but only if the stream is non-empty.
                        ReferenceInfoCollection refinfos = EntityObject.DbEntity.GetReferences();
                        if (refinfos != null)
                        {
                            Stream stream = refinfos.ToStream(TargetPropertyName);
                            if (stream != null && stream.Length > 0)
                                dob.SetData("McEditReferencesData", stream);
                        }
                    }

                    Clipboard.SetDataObject(dob);
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Cut Selection To Clipboard
        /// </summary>
        public void Cut()
        {
            int iPos = Caret.Position;
            int iCurrentSelLenght = Caret.SelectionLength;
            int iCurrentSelStart = Caret.SelectionStart;
            Dictionary<McObjectId, string> dictRefsToPar = GetRefObjectsFromPoints();
            List<Element> elemsToDel = new List<Element>();
            // Copy runs before and outside the history entry, so undoing a cut restores the text
            // but the clipboard keeps the cut content.
            Copy();

            ///UNDO/REDO
            History.ExecuteAndStore(() =>
            {
                // Undo restores the removed elements and the references captured before the cut.
                RestoreSelectedText(iPos, 0, iCurrentSelStart, iCurrentSelLenght, elemsToDel);

                if (dictRefsToPar != null)
                    SetRefObjectsToPoints(dictRefsToPar);

                Caret.Redraw();
                Refresh();
            },
            () =>
            {
                // Redo removes the same captured range again.
                Caret.SelectionStart = iCurrentSelStart;
                Caret.SelectionLength = iCurrentSelLenght;
                RemoveSelectedText(ref iPos, out elemsToDel);

                Refresh();
            });
        }

        /// <summary>
        /// Подсчитывает кол-во параграфов в документе
        /// </summary>
        public int GetParagraphsCount(NonNumeratedParsMode mode)
        {
            int count = 0;

            // Only ParagraphDelimiter elements are counted: Include counts all of them, and any
            // other mode counts only numbered ones.
            foreach (Element el in Document.Elements)
            {
                if (el is ParagraphDelimiter)
                {
                    if (mode == NonNumeratedParsMode.Include)
                        ++count;
                    else if ((el as ParagraphDelimiter).IsNumerated())
                        ++count;
                }
            }

            // если параграфов не нашлось, возвращаем хотя бы один параграф
            return count > 0 ? count : 1;
        }

        /// <summary>
        /// Восстанавливает межстрочные интервалы параграфов документа
        /// </summary>
        protected void RestoreLineSpacings()
        {
            // Spacings are restored only when a saved list exists, no sub- or superscripts remain
            // and the spacing was raised earlier.
            if (_prevLineSpacingList != null
                && _prevLineSpacingList.Count() > 0
                && !HasSuperscript()
                && !HasSubscript()
                && IsLineSpacingIncreased)
            {
                // IsLineSpacingIncreased is cleared even when SetLineSpacingToParagraphs returns
                // false because the paragraph count no longer matches the saved list.
                SetLineSpacingToParagraphs(_prevLineSpacingList);
                IsLineSpacingIncreased = false;
            }
        }

        /// <summary>
        /// Увеличивает межстрочный интервал в параграфах документа при наличии верхних|нижних индексов
        /// </summary>
        protected void IncreaseMinLineSpacing()
        {
            if (HasSuperscript() || HasSubscript())
            {
                // The original spacings are saved only before the first increase, so repeated
                // calls cannot overwrite them with already-raised values.
                if (!IsLineSpacingIncreased)
                {
                    _prevLineSpacingList = getDocLineSpacings();
                    // Every paragraph gets a spacing of at least 1.5 while indices are present.
                    ChangeDocumentMinSpacing(1.5f);
                }
            }
        }

        /// <summary>
        /// Задает межстрочные интервалы параграфам
        /// </summary>
        /// <param name="spacings">Список с интервалами</param>
        /// <returns>true - если задано успешно</returns>
        public bool SetLineSpacingToParagraphs(List<float> spacings)
        {
            bool succes = false;

            if (spacings == null)
                return succes;

            // The list must have exactly one entry per paragraph; since GetParagraphsCount never
            // returns less than 1, a one-entry list passes on a document without delimiters.
            if (GetParagraphsCount(NonNumeratedParsMode.Include) != spacings.Count)
                return succes;

            int i = 0;

            // Spacings are applied in list order, starting at Elements[0] and following
            // NextParagraph. If Elements[0] is not a ParagraphDelimiter, nothing is set and true
            // is still returned.
            ParagraphDelimiter pd = Document.Elements[0] as ParagraphDelimiter;
            while (pd != null)
            {
                pd.Properties.LineSpacing = spacings[i];
                pd = pd.NextParagraph;
                ++i;
            }

            return true;
        }

        /// <summary>
        /// Устанавливает межстрочный интервал, не меньший чем minSpacing, для каждого параграфа в документе
        /// </summary>
        /// <param name="minSpacing">Минимальный межстрочный интервал</param>
        public void ChangeDocumentMinSpacing(float minSpacing)
        {
            //Для обработки случая,когда в документе есть нижние и верхние индексы,требуется увеличить межстрочный интервал, чтобы красиво отображать 
            ParagraphDelimiter pd = Document.Elements[0] as ParagraphDelimiter;
            while (pd != null)
            {
                float lineSpacing = pd.Properties.LineSpacing;
                // Spacing is only raised, never lowered; for example, with a minimum of 1.5, a
                // spacing of 1.0 becomes 1.5 and 2.0 stays as it is.
                if (Util.FLT(lineSpacing, minSpacing))
                    pd.Properties.LineSpacing = minSpacing;
                pd = pd.NextParagraph;
            }
            Refresh();
            // The flag is set after the refresh, and it is what RestoreLineSpacings and
            // IncreaseMinLineSpacing check.
            IsLineSpacingIncreased = true;
        }

        /// <summary>
        /// Проверяет наличие верхних индексов в документе
        /// </summary>
        public bool HasSuperscript()
        {
            // A plain substring search over the document's full RTF.
            return Rtf.Contains(@"\super");
        }

        /// <summary>
        /// Проверяет наличие нижних индексов в документе
        /// </summary>
        public bool HasSubscript()
        {
            // A plain substring search, so any control word that starts with \sub also counts.
            return Rtf.Contains(@"\sub");
        }

        /// <summary>
        /// allow Strikeline
        /// </summary>
        public bool AllowStrikeline
        {
            get { return _bAllowStrikeline; }
            set { _bAllowStrikeline = value; }
        }

        /// <summary>
        /// allow Underline
        /// </summary>
        public bool AllowUnderline
        {
            get { return _bAllowUnderline; }
            set { _bAllowUnderline = value; }
        }
        /// <summary>
        /// SetEffect
        /// </summary>
        /// <param name="effect">requested effect</param>
        public void SetEffect(Effects effect)
        {
            int pos = Caret.Position;
            int selLen = Caret.SelectionLength;
            int selStart = Caret.SelectionStart;
            bool saveSelection = Caret.SelectionLength != 0;
            // prewElems starts empty and is filled by ApplyEffect in the edit lambda; undo chooses
            // its path from it.
            List<Element> prewElems = new List<Element>();
            ///UNDO/REDO
            History.ExecuteAndStore(() =>
            {
                Caret.Position = pos;
                Caret.SelectionStart = selStart;
                Caret.SelectionLength = selLen;
                // If the edit yielded no previous elements, undo calls ApplyEffect again with the
                // same effect. Otherwise it removes the selection and puts the saved elements back
                // with Undelete.
                if (prewElems == null || prewElems.Count < 1)
                    Caret.ApplyEffect(effect, out prewElems);
                else
                {
                    Caret.RemoveSelection();
                    Caret.Redraw();
                    Caret.Undelete(prewElems);
                }
                // Undo restores the selection only if there was one originally; otherwise it
                // clears it.
                if (saveSelection == true)
                {
                    Caret.SelectionStart = selStart;
                    Caret.SelectionLength = selLen;
                }
                else
                {
                    Caret.SelectionLength = 0;
                }
                Refresh();
            },
            () =>
            {
                if (Caret.Position != pos)
                    Caret.Position = pos;

                Caret.SelectionStart = selStart;
                Caret.SelectionLength = selLen;
                Caret.ApplyEffect(effect, out prewElems);
                if (selLen != 0)
                {
                    if (saveSelection == true)
                    {
                        Caret.SelectionStart = selStart;
                        Caret.SelectionLength = selLen;
                    }
                }

                // When ApplyEffect returned elements and nothing was selected, the current word is
                // selected only to read its bounds into selStart and selLen, then cleared, so
                // later undo and redo operate on that word.
                if (prewElems != null && prewElems.Count > 0)
                {
                    if (Caret.SelectionLength == 0)
                    {
                        Caret.SelectCurrentWord();
                        selStart = Caret.SelectionStart;
                        selLen = Caret.SelectionLength;
                        Caret.SelectionLength = 0;
                    }
                    else
                    {
                        selStart = Caret.SelectionStart;
                        selLen = Caret.SelectionLength;
                        // With an explicit selection, saveSelection is forced true so that undo
                        // restores it.
                        saveSelection = true;
                    }
                }

                // pos is advanced to the caret after the effect, so the next undo or redo starts
                // from there.
                pos = Caret.Position;

                Refresh();
            });
        }

        //Выделение текущего параграфа в документе
        protected void SelectCurrentParagraph(NonNumeratedParsMode mode)
        {
            // A missing or empty document leaves the selection unchanged.
            if (this.Document == null) return;
            if (this.Document.Elements == null) return;
            if (Document.Elements.Count < 1) return;

            // Decides which delimiter ends the search. With Include only a numbered one stops it,
            // so unnumbered paragraphs join the one around them. In other modes any
            // ParagraphDelimiter stops it.
            Func<int, bool> conditionFunc =
                (j) => mode != NonNumeratedParsMode.Include ? !(Document.Elements[j] is ParagraphDelimiter) : (!(Document.Elements[j] is ParagraphDelimiter) || !(Document.Elements[j] as ParagraphDelimiter).IsNumerated());

            // begin offset calulation
            int absStart = Caret.Position - Caret.PositionInElement;
            int absEnd = 0;

            int i = Caret.CurrentElementIndex - 1;
            // The walk goes backward, subtracting each PrintElement's length until a stopping
            // delimiter is reached; a negative offset aborts without changing the selection.
            while (i > -1 && conditionFunc(i) && absStart >= 0)
            {
                if (Document.Elements[i] is PrintElement)
                {
                    absStart -= (Document.Elements[i] as PrintElement).Length;

                    // защита от отрицательного смещения
                    if (absStart < 0)
                        return;
                }
                --i;
            }

            if (i >= 0 && i < Document.Elements.Count)
            {
                // Добавляем смещение на начало первого Print-элемента предыдущего параграфа (i == Caret.CurrentElementIndex - 1)
                // или на первый элемент в документе
                absStart -= (Document.Elements[i] as PrintElement).Length;

                // прибавляем оставшиеся символы до текущей позиции  (на всякий случай)
                int len = Caret.CurrentElement is PrintElement ? (Caret.CurrentElement as PrintElement).Length - Caret.PositionInElement : 0;
                // absEnd begins at the end of the current element, or at the caret if the current
                // element is not a PrintElement.
                absEnd = Caret.Position + len;

                // Итерация к концу пораграфа (или текста)
                i = Caret.CurrentElementIndex + 1;
                // The walk goes forward, adding PrintElement lengths until a stopping delimiter or
                // the end of the elements.
                while (i < Document.Elements.Count && conditionFunc(i))
                {
                    if (Document.Elements[i] is PrintElement)
                    {
                        absEnd += (Document.Elements[i] as PrintElement).Length;
                    }
                    ++i;
                }
            }
            else
                absStart = absEnd = 0; // защита от минусов 

            // end offset calculation
            Caret.SelectionStart = absStart;
            // The selection covers the computed range; for example, start 20 and end 57 select 37
            // positions.
            Caret.SelectionLength = absEnd - absStart;
        }

        /// <summary>
        /// Собирает объекты, на которые ссылаются параграфы документа
        /// </summary>
        /// <returns> Возвращает словарь: объект - номер ссылающегося на него параграфа</returns>
        public Dictionary<McObjectId, string> GetRefObjectsFromPoints()
        {
            Dictionary<McObjectId, string> referencedObjects = new Dictionary<McObjectId, string>();

            // An empty document, or one whose first element is not a ParagraphDelimiter, yields an
            // empty dictionary.
            if (Document.Elements.Count < 1 || !(Document.Elements[0] is ParagraphDelimiter))
                return referencedObjects;

            for (var pd = Document.Elements[0] as ParagraphDelimiter; pd != null; pd = pd.NextParagraph)
            {
                // Each object referenced by a paragraph is mapped to that paragraph's raw number,
                // the form that SetRefObjectsToPoints later receives.
                List<McObjectId> ids = pd.GetReferencedElems();
                if (ids.Count > 0)
                {
                    string strParNum = pd.GetRawNumber();
                    foreach (McObjectId id in ids)
                    {
                        // Dictionary.Add throws ArgumentException if a second paragraph references
                        // an id that is already in the map.
                        referencedObjects.Add(id, strParNum);
                    }
                }
            }

            return referencedObjects;
        }

        #endregion

    }
}
