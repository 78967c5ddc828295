/*
 * Handles keyboard and mouse input for the RichEdit text editor. Typed characters go from
 * OnKeyPress into InsertTextFromPressedKey, which picks one of three edit branches and records
 * each edit as a pair of lambdas passed to history.ExecuteAndStore: undo first, redo second.
 * OnKeyDown handles caret movement, selection extension, formatting shortcuts, clipboard commands
 * and undo/redo. Every keyboard path shares the Caret's selection model: SelectionStart is the
 * anchor and SelectionLength is signed, so a negative length means the selection runs backwards
 * from the anchor. The mouse handlers share _bMouseSelectionProcess, _bFirstSelMoving,
 * _iClicksCount and _timer to drive drag selection and double and triple clicks.
 */
using System;
using Renlelia.GUI.Controls;
using System.Windows.Forms;
using Renlelia;
using Pelvira;
using System.Collections.Generic;
using System.Linq;

namespace Pelvira.WinForms.Controls
{
    /// <summary>
    /// Контрол текстового редактора
    /// </summary>
    public partial class RichEdit : UserControl
    {
        #region Internal Methods
        /// <summary>
        /// The redo lambda of each branch passes iPos by ref and elemsToDel by out to
        /// RemoveSelectedText. Lambdas capture the variables themselves, not copies, so the undo
        /// lambda later reads the values that the last redo left in them.
        /// </summary>
        void InsertTextFromPressedKey(string sText)
        {
            // The caret position and selection are read once, before any edit. Every later undo or
            // redo replays from this same starting state, even after the caret has moved
            // elsewhere.
            int iPos = Caret.Position;
            int iCurrentSelLength = Caret.SelectionLength;
            int iCurrentSelStart = Caret.SelectionStart;
            // This is a snapshot of the reference bindings taken before the edit. The undo lambdas
            // restore it with SetRefObjectsToPoints, and skip that step when it is null.
            Dictionary<McObjectId, string> dictRefsToPar = GetRefObjectsFromPoints();

            // The list starts empty and is replaced through the out parameter each time a redo
            // runs. The undo lambdas therefore restore the elements that the latest redo removed.
            List<Element> elemsToDel = new List<Element>();
            #region Если нажат Shift + Enter (принудительный перенос строки)
            // OnKeyPress passes a single character, so Enter arrives here as "\r". The
            // two-character forms match only when a caller passes them. Shift is read from the
            // live ModifierKeys, so this test depends on the key state at the moment of the call.
            if (((sText == "\n") || (sText == "\r") || (sText == "\n\r") || (sText == "\r\n")) //перенос строки
                && (ModifierKeys & Keys.Shift) != Keys.None) //нажата клавиша Shift
            {
                // Forced line break: the redo lambda replaces the selection with the break. It
                // then clears the numbering of the paragraph whose delimiter now sits just before
                // the caret.
                history.ExecuteAndStore(
                                        // Действие для кнопки "Отменить"
                                        new Action(() =>
                                        {
                                            // The undo lambda puts the removed selection back at
                                            // the saved position and restores the saved selection
                                            // bounds. The 1 is passed as the count argument of
                                            // RestoreSelectedText.
                                            RestoreSelectedText(iPos, 1, iCurrentSelStart, iCurrentSelLength, elemsToDel);

                                            // вернем ссылки, к которым привязывали текст до всех корректировок
                                            if (dictRefsToPar != null)
                                                SetRefObjectsToPoints(dictRefsToPar);

                                            // Refresh repaints the control after the text has been
                                            // restored. Caret.Redraw then redraws the caret at its
                                            // new place.
                                            Refresh();
                                            Caret.Redraw();
                                        }),

                                        // Действие для кнопки "Повторить"
                                        new Action(() =>
                                        {
                                            // RemoveSelectedText deletes any selected text and may
                                            // change iPos. The caret is moved to iPos only when it
                                            // is not already there, so the break is inserted where
                                            // the selection began.
                                            RemoveSelectedText(ref iPos, out elemsToDel);
                                            if (Caret.Position != iPos)
                                                Caret.Position = iPos;
                                            Caret.Insert(sText);

                                            // При принудительном переносе строки сбрасываем нумерацию предыдущего абзаца
                                            if (Caret.CurrentElementIndex > 0 && Document.Elements[Caret.CurrentElementIndex - 1] is ParagraphDelimiter)
                                            {
                                                // The element before the caret is already known to
                                                // be a ParagraphDelimiter, so this cast cannot give
                                                // null here.
                                                ParagraphDelimiter par = Document.Elements[Caret.CurrentElementIndex - 1] as ParagraphDelimiter;
                                                // Level -1 is the value the code assigns to reset
                                                // numbering. The Enter path below uses the same
                                                // value once a level would drop below 0.
                                                par.Properties.NumerationLevel = -1;
                                                // The event is raised by hand because the level was
                                                // changed directly on Properties, so listeners can
                                                // pick up the new paragraph state.
                                                Caret.OnCurrentParagraphChanged(this, EventArgs.Empty);
                                            }

                                            Refresh();
                                            Caret.Redraw();
                                        })
                                       );

                // Returning here keeps the ordinary-input branch below from inserting the same
                // line break a second time.
                return;
            }

            #endregion
            #region Если нажат Tab (в абзацах с выступом Tab подвигает параграф), Enter или Shift + Enter

            // Ctrl must be up, because Ctrl combinations are handled in OnKeyDown. The index must
            // also be above 0, because the checks below read the element at CurrentElementIndex -
            // 1.
            if ((ModifierKeys & Keys.Control) == Keys.None //Не нажат Control
                && //текущий элемент может быть разделителем абзацев
                Caret.CurrentElementIndex > 0
                )
            {
                // This branch applies only when the caret sits at offset 0 of its element, right
                // after a ParagraphDelimiter whose NumerationDescriptorID is non-zero. In that
                // position Tab and Enter change the list level instead of inserting text. Anywhere
                // else they fall through to ordinary input.
                if ((
                    (sText == "\t") ||
                    (sText == "\n") || (sText == "\r") || (sText == "\n\r") || (sText == "\r\n") //перенос строки
                    )
                    && //курсор находится в нулёвом положении около разделителя абзацев
                    Caret.PositionInElement == 0
                    && 
                    (Document.Elements[Caret.CurrentElementIndex - 1] is ParagraphDelimiter) //текущий Element является разделителем абзацев
                    && //текущий Element имеет нумерацию
                    (Document.Elements[Caret.CurrentElementIndex - 1] as ParagraphDelimiter).Properties.NumerationDescriptorID != 0
                   )
                {

                    #region Действия для Tab
                    // Shift is captured now because the lambdas may run much later, when
                    // ModifierKeys no longer reflects this key press.
                    bool bShiftPressed = ((ModifierKeys & Keys.Shift) != Keys.None);
                    // The redo lambda sets bShiftLowered, and the undo lambda reads it. Undo can
                    // therefore tell whether Shift+Tab actually lowered the level.
                    bool bShiftLowered = false;

                    // Текущий параграф
                    ParagraphDelimiter prevPar = null;
                    // Only Tab is gated by the checks below. Enter at the start of a numbered
                    // paragraph always goes on to the history entry.
                    if (sText == "\t") // при нажатом Shift проверка уровня предыдущего параграфа не выполняется
                    {
                        // The two early returns below leave history untouched and insert no tab
                        // character. The first paragraph never moves, and without Shift a
                        // paragraph is indented only when the paragraph above has the same level.
                        // For example, levels 1 then 1 allow Tab, while 0 then 1 do not.
                        prevPar = Document.Elements[Caret.CurrentElementIndex - 1] as ParagraphDelimiter;

                        // Если это самый первый параграф - то никуда не двигаем его
                        if (prevPar.PrevParagraph == null)
                            return;

                        // Проверяем, нужно ли будет смещать данный параграф.
                        // Если предыдущий параграф имеет тот же уровень нумерованного списка, значит, там погрешность установки 
                        // отступа/выступа может быть вызвана приближением расчетным способом, и надо попробовать его передвинуть
                        if (!bShiftPressed && prevPar.PrevParagraph.Properties.NumerationLevel != prevPar.Properties.NumerationLevel)
                            return;
                    }

                    #endregion

                    //Выполняем переход абзаца
                    history.ExecuteAndStore(
                                            // Действие для кнопки "Отменить"
                                            new Action(() =>
                                            {
                                                // Если выделено больше одной позиции - сбрасываем выделение
                                                if (Caret.SelectionLength > 1)
                                                    Caret.SelectionLength = 0;

                                                // устанавливаем позицию в то место, которое зафиксировано, если она сдвинулась
                                                if (Caret.Position != iPos)
                                                    Caret.Position = iPos;

                                                // The undo lambda looks up the delimiter again at
                                                // the restored caret position, because the object
                                                // captured at key time might no longer precede the
                                                // caret.
                                                ParagraphDelimiter par;

                                                // If the element before the caret is not a
                                                // delimiter, undo stops here and restores nothing.
                                                par = Document.Elements[Caret.CurrentElementIndex - 1] as ParagraphDelimiter;
                                                if (par == null)
                                                    return;

                                                // Each case reverses what the redo lambda did. Tab
                                                // without Shift added 1 to the level, so undo
                                                // subtracts 1.
                                                if (sText == "\t")
                                                {
                                                    // Если нажат Shift - отменяем смещение
                                                    if (bShiftPressed)
                                                    {
                                                        // The level is raised back only if redo really
                                                        // lowered it. With Shift+Tab at level 0, redo leaves
                                                        // 0 and sets bShiftLowered to false, so undo also
                                                        // leaves 0.
                                                        if (bShiftLowered)
                                                            par.Properties.NumerationLevel += 1;
                                                    }
                                                    else par.Properties.NumerationLevel -= 1;
                                                }
                                                else
                                                    //для Enter
                                                {
                                                    // Enter undo: a delimiter that has lost its
                                                    // descriptor is made numbered again through the
                                                    // caret. Otherwise the level goes up by 1, which
                                                    // reverses redo's step down. For example, redo 2→1
                                                    // is undone as 1→2, and redo 0→-1 is undone as -1→0.
                                                    if (par.Properties.NumerationDescriptorID == 0)
                                                    {
                                                        Caret.MakeCurrentParNumerated();
                                                    }
                                                    else
                                                        // сдвигаем вправо на величину отступа
                                                        par.Properties.NumerationLevel += 1;
                                                }


                                                // смещаем данный параграф с номером нумерованного списка
                                                par.Update();


                                                // обновляем все остальные параграфы и их нумерацию
                                                par = par.NextParagraph;
                                                // Every following paragraph is updated in order,
                                                // because a level change in one list item can shift
                                                // the numbers of all items after it.
                                                while (par != null)
                                                {
                                                    par.Update();
                                                    par = par.NextParagraph;
                                                }

                                                // The removed elements go back in first, and only
                                                // then is the saved selection reapplied. The
                                                // selection offsets refer to the document with those
                                                // elements present.
                                                if (elemsToDel != null)
                                                {
                                                    Caret.Undelete(elemsToDel);
                                                    Caret.SelectionStart = iCurrentSelStart;
                                                    Caret.SelectionLength = iCurrentSelLength;
                                                }

                                                // Layout is recomputed before drawing, and caret
                                                // geometry is updated last, so the caret is placed
                                                // against the new line positions.
                                                updateLocations(true);
                                                draw();

                                                Caret.UpdateGeometry();
                                            }),

                                            // Действие для кнопки "Повторить"
                                            new Action(() =>
                                            {
                                                // The redo lambda drops any selection and returns
                                                // the caret to the captured position. It then works
                                                // on the delimiter that precedes the caret there.
                                                RemoveSelectedText(ref iPos, out elemsToDel);
                                                if (Caret.Position != iPos)
                                                    Caret.Position = iPos;

                                                ParagraphDelimiter par = Document.Elements[Caret.CurrentElementIndex - 1] as ParagraphDelimiter;
                                                if (par == null)
                                                    return;

                                                // Tab and Shift+Tab move the level by one. Enter
                                                // lowers the level by one, and at level 0 it sets
                                                // -1, which resets numbering. For example, Enter at
                                                // level 2 gives 1, and Enter at level 0 gives -1.
                                                if (sText == "\t")
                                                {
                                                    if (bShiftPressed)
                                                    {
                                                        // Shift+Tab never takes the level below 0, and the
                                                        // flag records whether it changed anything so that
                                                        // undo can match it.
                                                        bShiftLowered = par.Properties.NumerationLevel > 0;
                                                        if (bShiftLowered)
                                                            par.Properties.NumerationLevel -= 1;
                                                    }
                                                    else
                                                    {
                                                        // Tab without Shift has no upper bound here. Each
                                                        // press raises the level by 1.
                                                        par.Properties.NumerationLevel += 1;
                                                    }
                                                }
                                                
                                                else
                                                    if (par.Properties.NumerationLevel > 0)
                                                        par.Properties.NumerationLevel -= 1;
                                                    else
                                                        par.Properties.NumerationLevel = -1;


                                                // As in undo, the changed paragraph is updated first
                                                // and then every later one, so the numbering
                                                // renumbers down the rest of the list.
                                                par.Update();
                                                par = par.NextParagraph;
                                                while (par != null)
                                                {
                                                    par.Update();
                                                    par = par.NextParagraph;
                                                }

                                                // Locations are recomputed before draw and caret
                                                // geometry is updated after it, in the same order
                                                // the undo lambda uses.
                                                updateLocations(true);
                                                draw();

                                                Caret.UpdateGeometry();
                                            })
                                           );

                    return;

                }
            }

                #endregion

            #region Если обычный ввод текста

            // Ordinary input: the character replaces any selection. If it starts a new paragraph,
            // that paragraph is made numbered and takes the indent of a same-level predecessor.
            history.ExecuteAndStore(
                                           // Действие для кнопки "Отменить"
                                           new Action(() =>
                                           {

                                               // A Tab that reaches this branch is not at the start
                                               // of a numbered paragraph. Both lambdas return at
                                               // once, so nothing is inserted, though an entry is
                                               // still stored in history.
                                               if (sText == "\t")
                                                   return;

                                               // Undo puts back the text that the redo removed,
                                               // along with the saved selection. It then restores
                                               // the reference bindings captured before the edit.
                                               RestoreSelectedText(iPos, 1, iCurrentSelStart, iCurrentSelLength, elemsToDel);

                                               // вернем ссылки, к которым привязывали текст до всех корректировок
                                               if (dictRefsToPar != null)
                                                   SetRefObjectsToPoints(dictRefsToPar);

                                               // Refresh repaints the control, and Caret.Redraw
                                               // redraws the caret after the restore.
                                               Refresh();
                                               Caret.Redraw();
                                           }),

                                           // Действие для кнопки "Повторить"
                                           new Action(() =>
                                           {
                                               // This matches the Tab check in the undo lambda, so
                                               // neither direction touches the document for a Tab.
                                               if (sText == "\t")
                                                   return;

                                               // The selection is removed first, and the caret
                                               // returns to iPos if it had moved, so the character
                                               // goes where the selection began.
                                               RemoveSelectedText(ref iPos, out elemsToDel);
                                               if (Caret.Position != iPos)
                                                   Caret.Position = iPos;

                                               // The paragraph is remembered before the insert, so
                                               // a change of Caret.CurrentParagraph afterwards
                                               // shows that the character (Enter) split off a new
                                               // paragraph.
                                               ParagraphDelimiter par = Caret.CurrentParagraph;

                                               Caret.Insert(sText);
                                               // The new paragraph is numbered only when it has no
                                               // numbering descriptor of its own.
                                               if (par != Caret.CurrentParagraph && Caret.CurrentParagraph.Properties.NumerationDescriptorID == 0)
                                                   Caret.MakeCurrentParNumerated();
                                               //если добавлен новый абзац того же уровня, что и предыдущий, то берём отступ предыдущего абзаца
                                               if (par != Caret.CurrentParagraph && Caret.CurrentParagraph.PrevParagraph != null && Caret.CurrentParagraph.Properties.NumerationLevel == Caret.CurrentParagraph.PrevParagraph.Properties.NumerationLevel)
                                               {
                                                   // When the new paragraph is at the same level as its
                                                   // predecessor, it copies the predecessor's
                                                   // TabIndent. The event is then raised so listeners
                                                   // see the changed properties.
                                                   Caret.CurrentParagraph.Properties.TabIndent = Caret.CurrentParagraph.PrevParagraph.Properties.TabIndent;
                                                   Caret.OnCurrentParagraphChanged(this, EventArgs.Empty);
                                               }


                                               // Refresh and Caret.Redraw repaint the control and
                                               // the caret after the insert.
                                               Refresh();
                                               Caret.Redraw();
                                           })
                                          );

            #endregion
        }

        /// <summary>
        /// The base call comes first so that KeyPress subscribers can set Handled and stop the
        /// insert. The character filter passes letters, digits, punctuation, symbols and
        /// whitespace, including Enter ("\r") and Tab ("\t"). It rejects control characters such as
        /// backspace and the codes that Ctrl+letter produces.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            // If a KeyPress subscriber has already handled the key, no text is inserted.
            if (e.Handled)
                return;

            #region 4-й шаг обработки события клавиши - ввод текста
            // при нажатии клавиши или комбинации клавиш - вставим
            if (char.IsLetterOrDigit(e.KeyChar) || char.IsPunctuation(e.KeyChar) || char.IsSeparator(e.KeyChar) || char.IsSymbol(e.KeyChar) || char.IsWhiteSpace(e.KeyChar))
            {
                // добавили текст в документ
                string sText = e.KeyChar.ToString();

                // Each accepted key becomes a one-character string, and it goes through the same
                // history path as the non-breaking space inserted from OnKeyDown.
                InsertTextFromPressedKey(sText);
            }

            #endregion
        }

        /// <summary>
        /// The base call runs first so that KeyDown subscribers see the key and may set Handled.
        /// Navigation and editing in step 2 run only when Handled is still false afterwards.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e == null)
                return;

            base.OnKeyDown(e);

            #region 1-й шаг обработки события клавиши
            // обработали нажатия управляющих клавиш. Ниже устанавливается флаг Handled == false, если нажатая клавиша относится к редактированию текста
            switch (e.KeyCode)
            {
                // Up and Down are forced back to unhandled, so the caret movement below runs even
                // if a subscriber marked them handled.
                case Keys.Up:
                case Keys.Down:
                    e.Handled = false;
                    break;
            }
            #endregion

            #region 2-й шаг обработки события клавиши - управление в документе, в навигации по строкам, перемещение в самое начало и конец и т.д.

            // Only keys that no subscriber handled reach the switch, apart from Up and Down, which
            // were reset above.
            if (e.Handled == false)
            {
                switch (e.KeyCode)
                {
                    #region Нажата клавиша End
                    // End without Shift drops any selection. End with Shift keeps the selection
                    // and extends it from its anchor.
                    case Keys.End:
                        if (((ModifierKeys & Keys.Shift) == Keys.None) && (Caret.SelectionLength != 0))
                        {
                            Caret.SelectionLength = 0;
                            draw();
                        }
                        // The anchor is SelectionStart when a selection exists, and the caret
                        // position otherwise.
                        int iStartPoss1 = Caret.SelectionStart;

                        // остался Position откуда выделяли
                        if (Caret.SelectionLength == 0)
                            iStartPoss1 = Caret.Position;

                        // Ctrl+End jumps to the end of the text. Plain End moves to the end of the
                        // current line, but only when there is a current element.
                        if ((ModifierKeys & Keys.Control) != Keys.None) //Ctrl + End
                            Caret.Position = Caret.GetEndTextPosition();
                        else
                            if (Caret.CurrentElement != null)
                                Caret.SetCursorToEnd();

                        if ((ModifierKeys & Keys.Shift) != Keys.None)
                        {
                            Caret.SelectionStart = iStartPoss1;
                            // The length is signed. For example, an anchor at 10 with the caret
                            // moving to 25 gives 15. The same arithmetic on an existing selection
                            // keeps the anchor and only moves the far end.
                            Caret.SelectionLength = Caret.Position - iStartPoss1; // направление важно при выделении куска текста

                            Refresh();
                        }

                        Caret.Redraw();

                        break;
                    #endregion
                    #region Нажата клавиша Home
                    // Home mirrors End: it drops the selection without Shift and extends from the
                    // anchor with Shift.
                    case Keys.Home:
                        if (((ModifierKeys & Keys.Shift) == Keys.None) && (Caret.SelectionLength != 0))
                        {
                            Caret.SelectionLength = 0;
                            draw();
                        }

                        int iStartPosH = Caret.SelectionStart;

                        // остался Position откуда начали выделение
                        if (Caret.SelectionLength == 0)
                            iStartPosH = Caret.Position;

                        // Ctrl+Home goes to position 0. Plain Home moves to the line start through
                        // the caret, but only when there is a current element.
                        if ((ModifierKeys & Keys.Control) != Keys.None) //Ctrl + Home
                            Caret.Position = 0;
                        else  //Home
                            if (Caret.CurrentElement != null)
                                Caret.SetCursorToHome();

                        if ((ModifierKeys & Keys.Shift) != Keys.None)
                        {
                            Caret.SelectionStart = iStartPosH;
                            // Moving backwards gives a negative length. For example, an anchor at
                            // 25 with Home landing at 18 gives -7.
                            Caret.SelectionLength = Caret.Position - iStartPosH; // //направление важно при выделении куска текст                       

                            Refresh();
                        }


                        Caret.Redraw();
                        break;
                #endregion
                        #region Нажата клавиша влево
                    // Without Shift, any selection is cleared first. The later check for a
                    // selection therefore matters only while Shift is held.
                    case Keys.Left:
                        bool isShift = ((ModifierKeys & Keys.Shift) != Keys.None);

                        // если нажат шифт для режима выделения - выделяем текста вперед, иначе ставим выделение в ноль и снимаем его, если было выделение
                        if (!isShift && Caret.SelectionLength != 0)
                            Caret.SelectionLength = 0;

                        // Ctrl+Left jumps to the previous word start. With Shift, the jump
                        // distance is added to the length. For example, from 20 to 14 with no
                        // selection gives anchor 20 and length -6.
                        if ((ModifierKeys & Keys.Control) != Keys.None) //Ctrl + Left
                        {
                            // находим слово слева
                            int iStartSelPos1 = Caret.Position;
                            Caret.SetCursorToPrevWordBeginning();

                            // если шифт зажат и эта клавиша нажата
                            if ((ModifierKeys & Keys.Shift) != Keys.None)
                            {
                                // если выделения не было
                                if (Caret.SelectionLength == 0)
                                    Caret.SelectionStart = iStartSelPos1;
                            
                                Caret.SelectionLength += Caret.Position - iStartSelPos1;
                            }
                        }
                        else
                        {
                            // A plain step left normally moves the caret by one. At the start of
                            // an element that follows a delimiter with visible text, and while
                            // Shift is held, the code may keep the caret still and change only the
                            // length.
                            int iStartPosition = Caret.Position;

                            bool bDecreasePosition = true;

                            //Если мы переходим в начало абзаца, для этого надо переставить курсор на предыдущую строку.
                            //В предыдущей строке может заканчиваться селекшн. Если идет шифт и положение курсора на предыдущей строке
                            //будет находиться в диапазоне селекшена, то не изменять положение курсора и лишь увеличиваем 
                            //Caret.SelectionLength на 1, что равносильно тому, что юзер вторично нажал клавишу
                            //и передвигает лишь курсор, увеличивая селекшн на 1 позицию. Иначе идет
                            //сдвиг курсора назад, но сохраняется длина SelectionLength.
                            if (Caret.PositionInElement == 0 && Caret.CurrentElementIndex > 0
                                && Caret.CurrentElementIndex < Document.Elements.Count)
                            {
                                ParagraphDelimiter elemPrev = Document.Elements[Caret.CurrentElementIndex - 1] as ParagraphDelimiter;

                                if (elemPrev != null && elemPrev.HasVisibleText())
                                {
                                    if (isShift || Caret.SelectionLength != 0)
                                    {
                                        int selectionStart = 0;
                                        int selectionEnd = 0;
                                        Caret.GetSelectionPositions(out selectionStart, out selectionEnd);

                                        int pos1 = Caret.Position - 1;
                                        int pos2 = Caret.Position;
                                        // When the step from Position-1 to Position lies inside
                                        // the current selection and the length is positive, the
                                        // caret stays put. The Shift block below then shrinks the
                                        // length by 1.
                                        if (pos1 >= selectionStart && pos2 <= selectionEnd)
                                        {
                                            if (Caret.SelectionLength > 0)
                                                bDecreasePosition = false;
                                        }
                                        else
                                        {
                                            // Outside the selection with a positive length, the
                                            // length is first raised by 1 and the caret moves. The
                                            // Shift block then takes 1 away again, so a length of
                                            // 3 ends as 3. With no selection, the caret stays and
                                            // the length becomes -1.
                                            if (Caret.SelectionLength > 0)
                                                Caret.SelectionLength += 1;
                                            else bDecreasePosition = false;
                                        }
                                    }
                                }
                            }

                            // отступили влево
                            if (bDecreasePosition)
                                Caret.Position = (Caret.Position > 0) ? Caret.Position - 1 : 0;

                            // Если перемещается Start Position в случае, когда нажимается шифт плюс клавиша
                            if (isShift)
                            {
                                // если выделения нет, то сдвинуть выделение
                                if (Caret.SelectionLength == 0)
                                    Caret.SelectionStart = iStartPosition;

                                // Every Shift+Left step reduces the signed length by one. For
                                // example, anchor 8 with length 0 becomes length -1.
                                Caret.SelectionLength -= 1;
                            }
                        }

                        // The caret moved, so the document is redrawn before the caret is redrawn.
                        draw();

                        Caret.Redraw();

                        // Left is marked handled, so later handlers of this key event see it as
                        // consumed.
                        e.Handled = true;

                        break;
                    #endregion
                        #region Нажата клавиша вправо
                    // Right mirrors Left: without Shift it clears the selection, with Ctrl it
                    // jumps a word, and with Shift it grows the signed length.
                    case Keys.Right:
                        bool isShiftr = ((ModifierKeys & Keys.Shift) != Keys.None);

                        // если нажат шифт для режима выделения - выделяем текста вперед, иначе ставим выделение в ноль и снимаем его, если было выделение
                        if (!isShiftr && Caret.SelectionLength != 0)
                            Caret.SelectionLength = 0;

                        // если зажат ctrl, как и плюс к нему альт и шифт, то ищем слово
                        if ((ModifierKeys & Keys.Control) != Keys.None) //Ctrl + Right
                        {
                            // находим слово справа
                            int iStartSelPos1 = Caret.Position;
                            // Ctrl+Right jumps to the next word start. With Shift, the distance
                            // moved is added to the length.
                            Caret.SetCursorToNextWordBeginning();

                            // если шифт вместе с ctrl
                            if ((ModifierKeys & Keys.Shift) != Keys.None)
                            {
                                // если выделения нет, то сдвинуть выделение
                                if (Caret.SelectionLength == 0)
                                    Caret.SelectionStart = iStartSelPos1;

                                Caret.SelectionLength += Caret.Position - iStartSelPos1;
                            }
                        }
                        else
                        {
                            // при выделении, если выделение в ноль, запоминаем точку вставки
                            int iStartRightSelectionPoint = Caret.Position;

                            // The caret always advances by one here, and the length grows by 1
                            // with Shift. For example, anchor 5 with length 0 becomes length 1 and
                            // the caret sits at 6.
                            Caret.Position++;

                            // если зажат шифт, то выделять
                            if ((ModifierKeys & Keys.Shift) != Keys.None)
                            {
                                // если выделения в ноль - прировнять
                                if (Caret.SelectionLength == 0)
                                    Caret.SelectionStart = iStartRightSelectionPoint;

                                // равняем длину выделения
                                Caret.SelectionLength += 1;
                            }
                        }

                        draw();

                        Caret.Redraw();

                        e.Handled = true;
                        break;
                    #endregion
                        #region Нажата клавиша вниз
                    // Ctrl+Down sets subscript. Plain Down moves to the line below at the caret's
                    // current location.
                    case Keys.Down:

                        // на Ctrl+Down включаем нижний индекс - если не выделен ни один абзац
                        if ((ModifierKeys & Keys.Control) != Keys.None)
                        {
                            // Subscript is applied only when no whole paragraph is selected.
                            if (IsAnyParagraphSelected() == false)
                            {
                                SetEffect(Effects.Subscript);
                                Refresh();
                            }
                        }
                        else
                        { 
                            bool isShiftD = ((ModifierKeys & Keys.Shift) != Keys.None);

                            if (!isShiftD && Caret.SelectionLength != 0)
                            {
                                Caret.SelectionLength = 0;
                                draw();
                            }

                            // при выделении, если выделение в ноль, запоминаем точку вставки
                            int iStartSelectionPoint = Caret.Position;

                            // moveDownToPoint reports whether the caret moved. The selection is
                            // extended only when it did, so Shift+Down on the last line leaves the
                            // selection as it was.
                            bool bMoved = moveDownToPoint(Caret.Location, true);

                            // если зажат шифт, то выделять
                            if (bMoved && (ModifierKeys & Keys.Shift) != Keys.None)
                            {
                                // если выделения в ноль - прировнять
                                if (Caret.SelectionLength == 0)
                                    Caret.SelectionStart = iStartSelectionPoint;

                                // равняем длину выделения
                                Caret.SelectionLength +=  Caret.Position - iStartSelectionPoint;
                                draw();
                                Caret.Redraw();
                            }
                        }

                        e.Handled = true;
                        break;
                    #endregion
                        #region Нажата клавиша вверх
                    // Up mirrors Down: Ctrl sets superscript when no paragraph is selected, and
                    // plain Up moves one line up and extends the selection with Shift.
                    case Keys.Up:

                        // на Ctrl+UP включаем верхний индекс - если не выделен ни один абзац
                        if ((ModifierKeys & Keys.Control) != Keys.None)
                        {
                            if (IsAnyParagraphSelected() == false)
                            {
                                SetEffect(Effects.Superscript);
                                Refresh();
                            }
                        }
                        else
                        {
                            bool isShiftU = ((ModifierKeys & Keys.Shift) != Keys.None);

                            if (!isShiftU && Caret.SelectionLength != 0)
                            {
                                Caret.SelectionLength = 0;
                                draw();
                            }
                            // при выделении, если выделение в ноль, запоминаем точку вставки
                            int iStartSelectionPoint = Caret.Position;

                            // moveUpToPoint reports whether the caret moved. The selection is
                            // extended only when it did, so Shift+Up on the first line changes
                            // nothing.
                            bool bMoved = moveUpToPoint(Caret.Location, true);

                            // если зажат шифт, то выделять
                            if (bMoved && (ModifierKeys & Keys.Shift) != Keys.None)
                            {
                                // если выделения в ноль - прировнять
                                if (Caret.SelectionLength == 0)
                                    Caret.SelectionStart = iStartSelectionPoint;

                                // равняем длину выделения
                                Caret.SelectionLength += Caret.Position - iStartSelectionPoint;
                                draw();
                                Caret.Redraw();
                            }
                        }

                        e.Handled = true;
                        break;
                    #endregion
                        #region Нажата клавиша D5
                    // The strict equality means only Ctrl+5 with no other modifier sets strikeout,
                    // and only while _bAllowStrikeline is true.
                    case Keys.D5:
                        if ((ModifierKeys == Keys.Control) && (_bAllowStrikeline))
                        {
                            SetEffect(Effects.Strikeout);

                            Refresh();
                        }
                        break;
                    #endregion
                        #region Нажата клавиша Back
                    // Ctrl+Backspace first selects back to the previous word start, giving a
                    // negative length from the old position. Backspace is then called with that
                    // selection in place.
                    case Keys.Back:
                        if ((ModifierKeys & Keys.Control) != Keys.None)
                        {
                            // находим слово слева
                            int iStartSelPos1 = Caret.Position;
                            Caret.SetCursorToPrevWordBeginning();

                            if (Caret.SelectionLength == 0)
                                Caret.SelectionStart = iStartSelPos1;

                            Caret.SelectionLength += Caret.Position - iStartSelPos1;
                        }

                        Backspace();
                        break;
                    #endregion
                        #region Нажата клавиша Delete
                    // Ctrl+Delete selects forward to the next word start, and Delete then removes
                    // the selection.
                    case Keys.Delete:
                        if ((ModifierKeys & Keys.Control) != Keys.None)
                        {
                            int iStartSelPos1 = Caret.Position;
                            Caret.SetCursorToNextWordBeginning();

                            //с Ctrl Del можем только выделить кусок, сам DEL удалит.
                            if (Caret.SelectionLength == 0)
                                Caret.SelectionStart = iStartSelPos1;

                            Caret.SelectionLength += Caret.Position - iStartSelPos1;
                        }
                        Delete();
                        break;
                    #endregion
                        #region Нажата клавиша Insert
                    case Keys.Insert:
                        // This key uses the event's own Shift and Control flags, where the other
                        // keys read the static ModifierKeys. Shift is tested first, so
                        // Shift+Ctrl+Insert pastes.
                        if (e.Shift) // Shift + Insert - вставка
                        {
                            ClipboardPaste();
                        }
                        else
                            if (e.Control) // Ctrl + Insert - копирование
                            {
                                Copy();
                            }
                        break;
                    #endregion
                        #region Нажата клавиша PageDown
                    // Ctrl+PageDown is ignored. Otherwise PageDown runs, and with Shift the
                    // selection is extended by the signed distance the caret travelled.
                    case Keys.Next:

                        if ((ModifierKeys & Keys.Control) != Keys.None)
                            break;

                        bool isShiftPageDown = ((ModifierKeys & Keys.Shift) != Keys.None);

                        if (!isShiftPageDown && Caret.SelectionLength != 0)
                        {
                            Caret.SelectionLength = 0;
                            draw();
                        }

                        int iStartSelectionPageDown = Caret.Position;
                        PageDown();

                        // Without Shift, the selection was already cleared above, so no selection
                        // work is needed after the move.
                        if (!isShiftPageDown)
                            break;

                        if (Caret.SelectionLength == 0)
                            Caret.SelectionStart = iStartSelectionPageDown;

                        Caret.SelectionLength += Caret.Position - iStartSelectionPageDown;

                        draw();
                        Caret.Redraw();
                        break;
                    #endregion
                        #region Нажата клавиша PageUp
                    // PageUp mirrors PageDown, and the extension length comes out negative because
                    // the caret moves backwards.
                    case Keys.Prior:

                        if ((ModifierKeys & Keys.Control) != Keys.None)
                            break;

                        bool isShiftPageB = ((ModifierKeys & Keys.Shift) != Keys.None);

                        if (!isShiftPageB && Caret.SelectionLength != 0)
                        {
                            Caret.SelectionLength = 0;
                            draw();
                        }
                        
                        int iStartSelectionPageUp = Caret.Position;
                        PageUp();

                        if (!isShiftPageB)
                            break;

                        if (Caret.SelectionLength == 0)
                            Caret.SelectionStart = iStartSelectionPageUp;

                        Caret.SelectionLength += Caret.Position - iStartSelectionPageUp;

                        draw();
                        Caret.Redraw();
                        break;
                #endregion
                        #region Нажата клавиша Space или ctrl+Space или ctrl+Space+Alt
                    case Keys.Space:
                        {
                            // нажали Ctrl + Shift + Space - вставляем неразрывный пробел
                            if ((ModifierKeys & Keys.Control) != Keys.None && (ModifierKeys & Keys.Shift) != Keys.None)
                            {
                                // Ctrl+Shift+Space inserts U+00A0, the non-breaking space. It goes
                                // through InsertTextFromPressedKey, so it is recorded in history
                                // like typed text.
                                InsertTextFromPressedKey(((char)0xA0).ToString());
                            }

                            break;
                        }
                    #endregion
                    // The remaining shortcuts are tested in order, and the first match wins. Z and
                    // Y use a bitmask test, so Ctrl+Shift+Z also undoes. U requires Ctrl alone and
                    // _bAllowUnderline.
                    default :
                        if (e.KeyCode == Keys.A && e.Control)
                        {
                            Caret.SelectAllText();
                        }
                        else
                            if (e.KeyCode == Keys.V && e.Control)
                            {
                                ClipboardPaste();
                            }
                            else
                                if (e.KeyCode == Keys.X && e.Control)
                                {
                                    Cut();
                                }
                                else
                                    if (e.KeyCode == Keys.C && e.Control)
                                    {
                                        Copy();
                                    }
                                    else
                                        if (e.KeyCode == Keys.Z && (ModifierKeys & Keys.Control) != Keys.None)
                                        {
                                            history.Undo();
                                        }
                                        else
                                            if (e.KeyCode == Keys.Y && (ModifierKeys & Keys.Control) != Keys.None)
                                            {
                                                history.Redo();
                                            }
                                            else
                                                if (e.KeyCode == Keys.U && ModifierKeys == Keys.Control && _bAllowUnderline)
                                                {
                                                    SetEffect(Effects.Underline);
                                                    Refresh();
                                                }
                                                else
                                                    //superscript or subscript
                                                    if (e.KeyCode == Keys.Oemplus && (ModifierKeys & Keys.Control) != Keys.None && !IsAnyParagraphSelected())
                                                    {
                                                        // нажали ctrl и shift +
                                                        if ((ModifierKeys & Keys.Shift) != Keys.None)
                                                        {
                                                            // Ctrl+Shift+plus sets superscript. This shortcut is
                                                            // reached only when no paragraph is selected.
                                                            SetEffect(Effects.Superscript);
                                                        }
                                                        // нажали ctrl +, но не shift +
                                                        else
                                                        {
                                                            // Ctrl+plus without Shift sets subscript.
                                                            SetEffect(Effects.Subscript);
                                                        }

                                                        Refresh();
                                                    }

                        break;
                }
            }

            #endregion

        }

        /// <summary>
        /// Wheel scrolling moves the vertical scroll bar by the raw Delta. Changing Value triggers
        /// the window update through the scroll bar.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (e == null)
                return;

            base.OnMouseWheel(e);

            // смещаем скролл - это вызовет обновление Window
            int iNewPos = vScrollBar.Value - e.Delta;

            //выход за границы модифицированного бегунка
            if (iNewPos < vScrollBar.Minimum)
            {
                iNewPos = vScrollBar.Minimum;
            }
            else
            {
                // The upper limit is Maximum - LargeChange, not Maximum. For example, Value 900
                // with Delta -120 on Maximum 1000 and LargeChange 100 gives 1020, which is clamped
                // to 900.
                int maxPos = (vScrollBar.Maximum - vScrollBar.LargeChange);
                if (iNewPos > maxPos)
                {
                    iNewPos = maxPos;
                }
            }

            // A second clamp into the range Minimum to Maximum keeps the assignment in range even
            // if maxPos falls below Minimum.
            vScrollBar.Value = Math.Min(vScrollBar.Maximum, Math.Max(vScrollBar.Minimum, iNewPos));

            // Marking the event handled stops further default processing of this wheel message.
            HandledMouseEventArgs handledArgs = e as HandledMouseEventArgs;
            if (handledArgs != null)
                handledArgs.Handled = true;
        }

        /// <summary>
        /// Обработчик события нажатия кнопки мыши
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A null argument returns early, before the base handler runs.
            if (e == null)
                return;

            #region Нажата правая кнопка мыши
            // A right click on an embedded block shows the link menu, and a right click anywhere
            // else shows the general context menu.
            if (e.Button == MouseButtons.Right)
            {
                // на точке находится элемент
                PrintElement elem = getElemetByPoint(e.Location);

                // The caret is moved to the click point before the link menu opens, because
                // opening the menu first would disturb the selection position.
                if ((elem != null) && (elem is McEmbededBlock))
                {
                    //получить(подвести) курсор к точке - это надо сделать ДО контекстного меню, так как иначе он позицию выделения нарушает
                    changeCursorPositionByMouseDown(e);
                    // создадим контекстное меню для ссылки
                    CreateAndShowLinkContextMenu(elem as McEmbededBlock);
                }
                else
                    CallContextMenu();

            }
            #endregion
            #region Нажата левая кнопка мыши
            // нажата левая кнопка мыши - можно вычислить точку, поместить туда курсор и запомнить, что началась обработка выделения точки
            if (e.Button == MouseButtons.Left)
            {
                // A left click places the caret at the click point through
                // changeCursorPositionByMouseDown.
                changeCursorPositionByMouseDown(e);
            }
            #endregion

            // The base handler runs last, after the caret and menus have been handled.
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Обработчик события движения мыши
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // если не нажата левая кнопка, то выделение мышью закончено
            if ((e.Button & MouseButtons.Left) == MouseButtons.None && _bMouseSelectionProcess)
            {
                // A move without the left button ends any drag selection. This covers a release
                // that OnMouseUp never saw.
                _bMouseSelectionProcess = false;
            }

            #region Процесс выделрения текста
            // While dragging, the caret follows the text position under the mouse, and the length
            // is measured from SelectionStart.
            if (((e.Button & MouseButtons.Left) != MouseButtons.None) && _bMouseSelectionProcess)
            {
                // bSelectionStartGood is set from Util.FNE comparisons of _ptStartSel with the
                // current mouse X and Y.
                bool bSelectionStartGood = false;
                // отмечаем, что были сдвиги выделения мыши
                if (Util.FNE(_ptStartSel.X, e.Location.X) || Util.FNE(_ptStartSel.Y, e.Location.Y))
                    bSelectionStartGood = true;

                bool isIntersectionFound;

                // переходим на отпечаток под курсором
                int iTmpPoss = pointToTextpos(e.Location, out isIntersectionFound);

                // When the point hits a character, the caret goes just after it. For example, a
                // hit at 14 puts the caret at 15.
                if (isIntersectionFound)
                    Caret.Position = iTmpPoss + 1;
                else
                    Caret.Position = iTmpPoss;

                // The length uses iTmpPoss, not the caret. For example, start 10 and a hit at 14
                // give length 4 while the caret is at 15.
                Caret.SelectionLength = iTmpPoss - Caret.SelectionStart;

                   if (isIntersectionFound)
                    {
                        // On the first drag move only, the selection is widened by one position. A
                        // forward selection moves its start back (10 becomes 9 when above 0), and
                        // a backward one lengthens (-3 becomes -4).
                        if ((bSelectionStartGood) && (Caret.SelectionLength != 0) && _bFirstSelMoving)
                        {
                            if (Caret.SelectionLength > 0 && Caret.SelectionStart > 0)
                            {
                                Caret.SelectionStart--;
                            }

                            if (Caret.SelectionLength < 0)
                            {
                                Caret.SelectionLength--;
                            }
                        }

                    }

                // The flag is cleared after the first move, so the adjustment above runs only
                // once.
                _bFirstSelMoving = false;

                // The document is redrawn to show the new selection.
                draw();
            }
            #endregion

            // при движении мыши вычисляем элемент документа под мышью
            PrintElement printElem = getElemetByPoint(e.Location);

            // устанавливаем подходящий к указанному элементу курсор мыши
            setCursorType(printElem);

            // The cursor type is set for the element under the mouse on every move, whether or not
            // a drag is in progress.
            base.OnMouseMove(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (e == null)
                return;

            // вызываем события, если они установлены
            if (_elementClick != null)
            {
                // The click event is raised only when a print element lies under the mouse.
                PrintElement pe = getElemetByPoint(e.Location);
                if (pe != null)
                    _elementClick(this, new EventArgs<PrintElement>(pe));
            }

            base.OnMouseClick(e);
        }

        /// <summary>
        /// Обработчик отжатия кнопки мыши
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Only the left button is handled here. Releasing it ends drag selection and counts
            // one click.
            if ((e.Button & MouseButtons.Left) != MouseButtons.None)
            {
                _bMouseSelectionProcess = false;

                // The timer is stopped so that a pending reset cannot clear the count between this
                // release and the checks below.
                _timer.Stop();
                // процесс выделения закончился, проверим, сколько раз нажималась 
                _iClicksCount++;

                // Три раза - выделить текущий параграф
                if (_iClicksCount == 3)
                {
                    // The third release in a row selects the current paragraph with
                    // NonNumeratedParsMode.Exclude and resets the count. Since 0 is below 2, the
                    // block at the end restarts the timer as well.
                    SelectCurrentParagraph(NonNumeratedParsMode.Exclude);
                    draw();
                    _iClicksCount = 0;
                }

                // The second release selects the current word and starts a 500 ms timer. If no
                // further release comes in that time, the count returns to 0 and the next click is
                // a single click again.
                if (_iClicksCount == 2) // два раза - выделить слово и запустить таймер - через 500 миллисекунд сбрасывается счетчик кликов
                {
                    _timer.Interval = 500;
                    _timer.Start();
                    // The Tick handler stops the timer and clears the count, so only clicks within
                    // 500 ms of each other add up.
                    _timer.Tick += (s, t) => { _timer.Stop(); _iClicksCount = 0; };

                    Caret.SelectCurrentWord();

                    draw();
                } 

                // A first release starts the same 500 ms reset window.
                if (_iClicksCount < 2) // один раз - запустить таймер - через 500 миллисекунд сбрасывается счетчик кликов 
                {
                    _timer.Interval = 500;
                    _timer.Start();
                    _timer.Tick += (s, t) => { _timer.Stop(); _iClicksCount = 0; };
                }
            }

            base.OnMouseUp(e);
        }
        #endregion

        /// <summary>
        /// Возвращает список интерлиньяжей по всем параграфам документа от первого до последнего
        /// </summary>
        protected List<float> getDocLineSpacings()
        {
            // The list holds one line-spacing value per paragraph, in document order.
            List<float> lsLineSpacings = new List<float>();
            // The walk starts from the first element. If that element is not a ParagraphDelimiter,
            // the cast gives null and the list comes back empty.
            ParagraphDelimiter pd = Document.Elements[0] as ParagraphDelimiter;
            while (pd != null)
            {
                float fLineSpacing = pd.Properties.LineSpacing;
                lsLineSpacings.Add(fLineSpacing);

                pd = pd.NextParagraph;
            }

            return lsLineSpacings;
        }

        /// <summary>
        /// Вызывает контекстное меню. Собирает меню и, если в основном контекстном меню есть пункты, показывает его в позиции курсора мыши
        /// </summary>
        public void CallContextMenu()
        {
            // Собираем контекстное меню
            InitializeContextMenu();

            // Есть элементы - присваиваем его нашему контекстному меню
            if ((MainContextMenu != null) && (MainContextMenu.MainMenuStrip != null) && (MainContextMenu.MainMenuStrip.Items != null) && (MainContextMenu.MainMenuStrip.Items.Count > 0))
            {
                // The menu is assigned and shown only when InitializeContextMenu produced at least
                // one item. Show takes screen coordinates, which Cursor.Position supplies.
                ContextMenuStrip = MainContextMenu.MainMenuStrip;                
                // After Show, ContextMenuStrip is replaced by a new empty strip, so the built menu
                // does not stay assigned as the control's default right-click menu.
                ContextMenuStrip.Show(Cursor.Position); // Отрисовываем контекстное меню
            }
            // После показа сбрасываем меню на пустое
            ContextMenuStrip = new ContextMenuStrip();
        }  
    }
}
