/*
 * Turns a parsed RTF tree into a flat list of document elements, and writes such a list back out
 * as RTF text. The RTF constructor walks the tree recursively through process. Each control tag
 * goes to a processor looked up by its name, and each plain-text fragment becomes a PrintText run
 * whose formatting comes from a per-group state object. GetRtf runs the other way: it writes the
 * list table, then the text, and only then the font and color tables, which the elements filled in
 * a shared _StringifyState while they were written. Paragraph delimiters form a doubly linked
 * chain that Update walks backwards to compute list numbers. Printable elements measure themselves
 * through the parent document's measuring delegate.
 */
namespace Renlelia
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;

    using Renlelia.GUI;

    using Pelvira;
    using Pelvira.DatabaseServices;
    using Pelvira.Geometry;
    using Pelvira.Text;
    using Pelvira.Text.RTF;

    /// <summary>
    /// Элемент управления "текстовый редактор"
    /// </summary>
    public partial class RichEdit : UserControl
    {
        /// <summary>
        /// Документ RichEdit-а, расcматриваемый, как набор абзацев и элементов заполнения.
        /// </summary>
        /// <remarks>
        /// Структура RTF-документов становится несбалансированной, поэтому возможна только однократная обработка, 
        /// последующие попытки оказываются неуспешными. Контретное содержание этого документа можно прочитать,
        /// например, здесь: http://msdn.microsoft.com/en-us/library/aa140277(office.10).aspx.
        /// </remarks>
        public sealed partial class Document
        {
            #region Строковое представление

            /// <summary>
            /// Строковое представление документа.
            /// </summary>
            /// <returns>Строковое представление документа.</returns>
            public override string ToString()
            {
                // Concatenates the plain string form of every element in list order. A TabElement
                // contributes "\t", a PrintText its text, and any ControlElement an empty string,
                // so formatting and control data never appear in the result.
                var result = new StringBuilder();
                foreach (var element in this.Elements) result.Append(element.ToString());
                return result.ToString(); 
            }
            #endregion

            #region Обработка тегов RTF

            /// <summary>
            /// Делегат для функции обработки тегов RTF.
            /// </summary>
            /// <param name="node">
            /// Текущий узел RTF-дерева.
            /// </param>
            /// <param name="tag">
            /// RTF-тэг, для обработки которого предназначен делегат.
            /// </param>
            /// <param name="state">
            /// Состояние обработки документа (влияет на обработку тэга).
            /// </param>
            /// <param name="parent">
            /// Обрабатываемый документ.
            /// </param>
            /// <returns>
            /// Значение <see langword="true" /> в случае успешной обработки, <see langword="false" /> в случае ошибки.
            /// </returns>
            [SuppressMessage("StyleCop.CSharp.ReadabilityRules", 
                             "SA1121:UseBuiltInTypeAlias", 
                             Justification = "Длинное имя лучше обозначит делегат.")]
            private delegate bool tagProcessor(Node node, Tag tag, _State state, Document parent);

            /// <summary>
            /// Таблица описателей нумерованных списков.
            /// </summary>
            /// <remarks>
            /// Ключ пары - идентификатор описателя списков, значение - описатель нумерованного списка.
            /// </remarks>
            private SortedDictionary<int, ListDescriptor> listTable = new SortedDictionary<int, ListDescriptor>();
            #endregion
            
            #region Значения по умолчанию

            /// <summary>
            /// Отступ реальных абзацев по умолчанию.
            /// </summary>
            public float LineIndentDefault = 36.0f;

            /// <summary>
            /// Отступ первой строки абзаца по умолчанию.
            /// </summary>
            public float FirstLineIndentDefault = -18.0f;
            #endregion
            
            /// <summary>
            /// Конструктор по умолчанию.
            /// </summary>
            public Document()
            {
                // A fresh document holds exactly a paragraph delimiter at index 0 followed by an
                // empty PrintText. The RTF constructor relies on index 0 being a delimiter, and
                // writeText strips the leading \par only from a delimiter at index 0. process
                // replaces the trailing empty PrintText with the first real text run.
                this.Elements = new List<Element>();
                this.Elements.Add(new ParagraphDelimiter(this));
                this.Elements.Add(new PrintText(this));
            }

            /// <summary>
            /// Конструктор на основе RTF-дерева.
            /// </summary>
            /// <param name="rtf">
            /// RTF дерево.
            /// </param>
            public Document(Pelvira.Text.RTF.Node rtf)
                : this()
            {
                // The initial parse state starts with a fixed default font at size 10 and points
                // back to this document. Tags met during the walk change this state before any
                // text is emitted.
                var state = new _State()
                {
                    FontDescriptor = new FontDescriptor("CS Standard") { Size = 10.0f },
                    Document = this
                };
                // The state works on the document's own element list rather than a separate one,
                // so every element that process or a tag processor adds lands directly in this
                // document.
                state.Elements = this.Elements;
                // The first delimiter is registered as the current paragraph, so paragraph-level
                // tags met before any explicit paragraph break have a delimiter to apply to.
                state.LastParagraphDelemitter = this.Elements[0] as ParagraphDelimiter;
                // If the walk throws, the exception is only written to the console. Elements added
                // before the failure stay in the document, and the word-wrap mode and width keep
                // their previous values because they are copied only after process returns
                // normally.
                try
                {
                    this.process(rtf, state);
                    // The tag processors record the wrap mode and the paper width in the state
                    // during the walk; they reach the document's fields only here.
                    this.wordWrap = state.WordWrapMode;
                    this.wordWrapWidth = state.PaperWidth;
                }
                catch (Exception osme)
                {
                    Console.WriteLine(osme);
                }
            }

            /// <summary>
            /// Обработка RTF-дерева пользователя.
            /// </summary>
            /// <param name="node">
            /// Обрабатываемое (текущее) узел RTF-дерева.
            /// </param>
            /// <param name="state">
            /// Состояние обработки документа и RTF-дерева.
            /// </param>
            private void process(Node node, _State state)
            {
                // A null node or state ends processing of this branch without adding anything.
                if (node == null || state == null) return;

                // фиксация размера списка элементов на начало обработки данного списка узлов дерева
                var originalElementsCount = state.Elements.Count;

                // счётчик обработанных fragments
                var pos = 0;

                // флаг обработанных тегов
                var processed = false;

                // количество фрагментов в данном узле 
                var countFragments = node.Fragments.Count - 1;

                // Fragments are handled strictly in document order. The formatting state a tag
                // sets affects every text fragment after it in the same group, and also the nested
                // groups, which start from a copy of it.
                for (var f = 0; f <= countFragments; f++)
                {
                    // The final "par" tag of the root node is skipped, so the document does not
                    // get an extra empty paragraph at its end. Every other tag counts as processed
                    // even when no processor exists for its name.
                    if (node.Fragments[f] is Tag)
                    {
                        // удаление завершающего тега root узла
                        if (!state.IsRoot || f != countFragments ||
                            ((Tag) node.Fragments[f]).Name != "par")
                        {
                            // AfterU is cleared before each processor runs, so only the tag
                            // processor that handles a Unicode character can leave it set for the
                            // plain fragment that directly follows.
                            state.AfterU = false;

                            var tag = node.Fragments[f] as Tag;
                           
                            tagProcessor processor = null;
                            // If a processor returns false, the rest of this node is abandoned at
                            // once. That includes the mcval fallback below, although elements
                            // added so far are kept.
                            if (processors.TryGetValue(tag.Name, out processor))
                                if (!processor(node, tag, state, this))
                                    return;

                            // After a control tag, a plain fragment consisting of a single space
                            // is taken as the tag's delimiter and is dropped rather than emitted
                            // as text.
                            processed = true;
                        }
                    }
                    else if (node.Fragments[f] is Plain)
                    {
                        // чистый текст 
                        var pl = node.Fragments[f] as Plain;

                        // для alternate char сработает после unicode char
                        if (state.AfterU) pl.Text = pl.Text.Substring(state.UnicodeAlternateLength);

                        // Удаление обрабатываемого символа пробела
                        if (processed && pl.Text == " ")
                        {
                        }
                        else
                        {
                            // Empty text is not emitted. Ordinary spaces are replaced by no-break
                            // spaces (U+00A0), so "a b" is stored as "a", U+00A0, "b".
                            if (!string.IsNullOrEmpty(pl.Text))
                            {
                                // если остаётся только alternate символ, то обработка узла прекращается
                                if (pos != 0 && pl.Text.Length == state.UnicodeAlternateLength) break;

                                // создаём печатный текст для формата RichEdit по данным из RTF
                                var pt = new PrintText(this)
                                {
                                    Text = ((pos != 0)
                                                ? pl.Text.Substring(state.UnicodeAlternateLength)
                                                : pl.Text).Replace(' ', '\u00A0')
                                };
                                // The run takes a snapshot of the formatting currently in the
                                // state: visibility, vertical offset, brush, font and effects.
                                // Later tags do not change runs that have already been created.
                                pt.TextProperties.IsVisible = state.Visible;
                                pt.TextProperties.Offset = state.Offset;
                                pt.TextProperties.Brush = state.Brush;
                                pt.TextProperties.Font = state.CurrentFont;
                                pt.TextProperties.FontEffects = state.Effects;

                                // A trailing empty PrintText, such as the placeholder the default
                                // constructor adds, is replaced by the new run instead of being
                                // left in front of it.
                                if (state.Elements.Count > 0 && state.Elements[state.Elements.Count - 1] is PrintText
                                    && ((PrintText)state.Elements[state.Elements.Count - 1]).Text == "")
                                {
                                    state.Elements.RemoveAt(state.Elements.Count - 1);
                                }

                                // Text runs are appended flat to the shared list. Nesting in the
                                // RTF tree is kept only through the formatting they copied.
                                state.Elements.Add(pt);
                            }
                        }

                        // A text fragment ends the "just after a tag" situation, so a later lone
                        // space is kept as text unless another tag comes first.
                        processed = false;
                        state.AfterU = false;
                    }
                    else if (node.Fragments[f] is Node)
                    {
                        // если в предыдущем фрагменте unicode char, то alternate char вывод не нужен
                        state.AfterU = false;

                        // Each nested group is processed with a new state built from the current
                        // one. Values that the group's tags assign on that new object are not made
                        // on the outer state, which is why processed and AfterU are reset here for
                        // the fragments that follow the group.
                        this.process(node.Fragments[f] as Node, new _State(state));
                        processed = false;
                    }
                }

                // если при обработке узла с тэгом mcval не добавилось ни одного элемента, то в конец добавляется '\u2003'
                if (countFragments > 0 && node.Fragments[0] is Tag
                    && ((Tag)node.Fragments[0]).Name == "mcval" && state.Elements.Count == originalElementsCount)
                {
                    // When a group that starts with an mcval tag and has at least two fragments
                    // added no element at all, an em space (U+2003) with the current formatting is
                    // appended, so the group still occupies one visible position.
                    var pt = new PrintText(this) { Text = '\u2003'.ToString() };
                    pt.TextProperties.IsVisible = state.Visible;
                    pt.TextProperties.Offset = state.Offset;
                    pt.TextProperties.Brush = state.Brush;
                    pt.TextProperties.Font = state.CurrentFont;
                    pt.TextProperties.FontEffects = state.Effects;

                    state.Elements.Add(pt);
                }
            }


            #region Генерация RTF документа
            /// <summary>
            /// RTF-документ, результат сериализации RichEdit-а. 
            /// </summary>
            public string Rtf
            {
                get
                {
                    // Serializes the whole document: start 0 and end int.MaxValue make every
                    // element fall inside the range.
                    return this.GetRtf(0, int.MaxValue);
                }
            }

            /// <summary>
            /// Генерация RTF-документа на основе элементов заполнения.
            /// </summary>
            /// <para>Части указанного документа для включения в дерево сборки.</para>
            /// <param name="startpos">Начальная позиция.</param>
            /// <param name="endpos">Конечная позиция.</param>
            /// <returns>Строковое представление искомого документа.</returns>
            public string GetRtf(int startpos, int endpos)
            {
                // The serialization state collects the fonts, colors and list-id mapping used
                // while elements are written, and it tracks which paragraph and character settings
                // are already in effect.
                var ss = new _StringifyState();

                // The header takes its code page from Encoding.Default and its language from the
                // current thread culture's keyboard layout id, so the same document can produce
                // different headers on different machines.
                var result = new StringBuilder("{\\rtf1");

                result.Append("\\ansi");
                result.Append("\\ansicpg");
                result.Append(Encoding.Default.CodePage);
                result.Append("\\deff0");
                result.Append("\\deflang");
                result.Append(Thread.CurrentThread.CurrentCulture.KeyboardLayoutId);

                // viewkind5 - для режима просмотра с переносом по ширине окна,
                // viewkind1 - для режима просмотра с переносом по ширине страницы.
                result.Append(this.wordWrap == WordWrapMode.ByWindow ? "\\viewkind5" : "\\viewkind1");

                // The wrap width is written in twips, 20 per point and truncated by the int cast;
                // for example, a width of 595.5 gives \paperw11910.
                result.Append("\\paperw" + (int)(this.wordWrapWidth * 20.0f));

                var listDefinition = new StringBuilder();

                // The list table is generated first because it fills ss.ListIds. Paragraph
                // delimiters use that map while the text is written to translate their list ids
                // into \ls numbers.
                this.writeListTbl(ss, listDefinition);
    
                var text = new StringBuilder();

                // The text is generated into its own buffer before the font and color tables are
                // written, because writing the elements is what registers the fonts and colors in
                // ss. The buffer is appended further down, after those tables.
                this.writeText(startpos, endpos, ss, text);

                this.writeFontTbl(ss, result);

                writeColorTbl(ss, result);

                result.Append(listDefinition);

                result.Append("\\uc1");

                result.Append("\\pard");

                // The font-type value written here is whatever ss holds after the text has been
                // generated, not the value it had at the start.
                result.Append("\\mcttf" + (int)ss.FontType);

                result.Append(text);

                result.Append("}");

                return result.ToString();
            }

            /// <summary>
            /// Генерация текстовой состовляющей RTF-документа.
            /// </summary>
            /// <param name="startpos">Начальная позиция.</param>
            /// <param name="endpos">Конечная позиция.</param>
            /// <param name="ss">Состояние генерации RTF-документа.</param>
            /// <param name="text">Текстовая составляющая документа.</param>
            [SuppressMessage(
                "Microsoft.Maintainability", 
                "CA1502:AvoidExcessiveComplexity", 
                Justification = "Не надо мне тут ничего разбивать!")]
            private void writeText(int startpos, int endpos, _StringifyState ss, StringBuilder text)
            {
                // флаг получения пустого абзаца
                var wasEmptyParagraphOnly = false;

                // текущая позиция
                var currentPos = 0;

                // The loop tracks currentPos in character positions, summing each printable
                // element's Length, and uses it to clip elements to the range from startpos to
                // endpos.
                for (var i = 0; i < this.Elements.Count; i++)
                {
                    // The element starts inside the range. It is written whole, unless it is a
                    // text run that extends past endpos.
                    if (currentPos >= startpos)
                    {
                        // если выходим за границу конечной позиции
                        if (this.Elements[i] is PrintText
                            && currentPos + (this.Elements[i] as PrintText).Length > endpos)
                        {
                            // Only the part before endpos is written. For example, currentPos 5, a
                            // run of length 10 and endpos 8 write the first 3 characters and move
                            // currentPos to 8, which ends the loop.
                            var element = this.Elements[i] as PrintText;
                            var substrEnd = endpos - currentPos;
                            var txt = element.Text.Substring(0, substrEnd);
                            var pt = new PrintText(element.Parent, element.TextProperties) { Text = txt };
                            var str = pt.ToRtf(ss);

                            text.Append(str);

                            // The empty-paragraph test looks at the run's full text, not only the
                            // part that was written.
                            wasEmptyParagraphOnly = wasEmptyParagraphOnly && (element.Text ?? "").Trim() == "";

                            currentPos += pt.Length;
                        }
                        else
                        {
                            var str = this.Elements[i].ToRtf(ss);
                            // A delimiter at index 0 opens the first paragraph, which needs no
                            // break. Its RTF starts with the four characters \par, so those are
                            // cut off.
                            if (i == 0 && this.Elements[i] is ParagraphDelimiter) str = str.Substring(4);
                            text.Append(str);

                            // The flag becomes true right after any paragraph delimiter and stays
                            // true only while every following text run is empty or whitespace. Any
                            // other element or any visible text clears it.
                            wasEmptyParagraphOnly = this.Elements[i] is ParagraphDelimiter
                                || (wasEmptyParagraphOnly && this.Elements[i] is PrintText
                                    && ((this.Elements[i] as PrintText).Text ?? "").Trim() == "");

                            currentPos += (this.Elements[i] as PrintElement).Length;
                        }
                    }
                    else
                    {
                        // Elements wholly before startpos are only counted. Non-printable elements
                        // are neither written nor counted here.
                        if (this.Elements[i] is PrintElement)
                        {
                            // если выходим за границу начальной позиции
                            if (currentPos + (this.Elements[i] as PrintElement).Length > startpos)
                            {
                                if (this.Elements[i] is PrintText)
                                {
                                    // The run straddles startpos. For example, a run at position
                                    // 10 with length 8, startpos 12 and endpos 15 gives
                                    // substrStart 2 and substrEnd 3: the characters at run offsets
                                    // 2 to 4 are written, and currentPos becomes 15, which equals
                                    // endpos and stops the loop.
                                    var substrStart = startpos - currentPos;
                                    var element = this.Elements[i] as PrintText;
                                    string txt;
                                    if (endpos < currentPos + element.Length)
                                    {
                                        var substrEnd = endpos - startpos;
                                        txt = element.Text.Substring(substrStart, substrEnd);
                                        currentPos += substrStart + substrEnd;
                                    }
                                    else
                                    {
                                        txt = element.Text.Substring(substrStart);
                                        currentPos += element.Length;
                                    }

                                    var pt = new PrintText(element.Parent, element.TextProperties) { Text = txt };
                                    var str = pt.ToRtf(ss);

                                    text.Append(str);

                                    wasEmptyParagraphOnly = wasEmptyParagraphOnly && (element.Text ?? "").Trim() == "";
                                }
                                else
                                {
                                    // A non-text element that straddles startpos, such as a
                                    // paragraph delimiter, cannot be split, so it is written
                                    // whole.
                                    var str = this.Elements[i].ToRtf(ss);
                                    if (i == 0 && this.Elements[i] is ParagraphDelimiter)
                                        str = str.Substring(4);
                                    text.Append(str);

                                    wasEmptyParagraphOnly = this.Elements[i] is ParagraphDelimiter
                                                            || (wasEmptyParagraphOnly
                                                                && this.Elements[i] is PrintText
                                                                && ((this.Elements[i] as PrintText).Text ?? "").Trim()
                                                                == "");
                                    currentPos += (this.Elements[i] as PrintElement).Length;
                                }
                            }
                            else
                            {
                                // The element ends at or before startpos, so only its length is
                                // added to the position.
                                currentPos += (this.Elements[i] as PrintElement).Length;
                            }
                        }
                    }

                    // The loop stops once the range end is reached. Elements after it are not
                    // visited, and their fonts and colors are not registered in ss.
                    if (currentPos >= endpos) break;
                }

                // A closing \par is added unless the output already ends in an empty paragraph.
                // For example, [delimiter, "abc"] gets \par appended, while [delimiter, "abc",
                // delimiter, ""] does not.
                if (!wasEmptyParagraphOnly) text.Append("\\par");
            }

            /// <summary>
            /// Запись таблицы нумерованных списков.
            /// </summary>
            /// <param name="ss">Состояние генерации RTF-документа.</param>
            /// <param name="result">Результирующая строка.</param>
            [SuppressMessage(
                "Microsoft.Maintainability", 
                "CA1502:AvoidExcessiveComplexity", 
                Justification = "Не надо мне тут ничего разбивать!")]
            private void writeListTbl(_StringifyState ss, StringBuilder result)
            {
                // With no list descriptors, nothing is written and ss.ListIds stays empty, so
                // paragraph delimiters later find no mapping and write no \ls.
                if (this.listTable.Count == 0) return;

                // list descriptioons table
                result.Append("\n{\\*\\listtable ");

                foreach (var list in this.listTable)
                {
                    // Lists are visited in ascending id order because listTable is a
                    // SortedDictionary. The same order decides their \ls numbers further down.
                    result.Append("{").Append("\n\\list")
                        .Append("\\listtemplateid").Append(list.Key);

                    for (var lvli = 0; lvli < list.Value.Levels.Length; lvli++)
                    {
                        // number level
                        var level = list.Value.Levels[lvli];

                        // Each level writes its number format, start value and follow code, then
                        // its number template. In the template, every placeholder {n} is replaced
                        // by the byte escape \'0n, and the leading byte is the template's length
                        // without braces, plus one. For example, "{0}." gives {\leveltext \'03
                        // \'00. ;}.
                        result.Append("\n{\\listlevel")
                            .Append("\\levelnfc").Append((int)level.Mode)
                            .Append("\\leveljc").Append(0)
                            .Append("\\levelstartat").Append(level.StartIndex)
                            .Append("\\levelfollow").Append((int)level.Follow);

                        // действительный текст нумерации
                        result.Append("{")
                            .Append("\\leveltext ").Append("\\'")
                            .Append((level.LevelText.Replace("{", "").Replace("}", "").Length + 1).ToString("x2"))
                            .Append(" ").Append(
                                string.Format(
                                    Pelvira.Util.GetCulture(), 
                                    level.LevelText, 
                                    "\\'00", 
                                    "\\'01", 
                                    "\\'02", 
                                    "\\'03", 
                                    "\\'04", 
                                    "\\'05", 
                                    "\\'06", 
                                    "\\'07", 
                                    "\\'08"))
                            .Append(" ;");
                            
                        result.Append("}"); // конец действительного текста нумерации

                        // последовательность вывода на экран
                        result.Append("{").Append("\\levelnumbers");

                        // \levelnumbers lists the 1-based offset of each placeholder in the level
                        // text; the offset starts at 2, after the length byte. Each complete
                        // placeholder counts as a single position. Tracing "{0}.{1}": "{0}" is at
                        // offset 2 and "." at 3, and "{1}" is at 4, giving \'02\'04.
                        var pos = 2;
                        for (var si = 0; si < level.LevelText.Length; si++, pos++)
                        {
                            // A backslash and the character after it advance the offset by one
                            // together.
                            if (level.LevelText[si] == '\\') si++;
                            else if (level.LevelText[si] == '{')
                            {
                                // After a '{', digits are consumed. If a '}' follows, the group is
                                // a placeholder, and the loop's own increment then steps past the
                                // brace.
                                var start = si;
                                do
                                {
                                    si++;
                                }
                                while (si < level.LevelText.Length && char.IsDigit(level.LevelText[si]));

                                if (si < level.LevelText.Length && level.LevelText[si] == '}')
                                {
                                    result.Append("\\'").Append(pos.ToString("x2"));
                                }
                                else
                                {
                                    // A '{' not closed right after its digits is not a
                                    // placeholder, so every character scanned counts as its own
                                    // position.
                                    pos += si - start;
                                }
                            }
                        }

                        result.Append(";}"); // конец последовательности вывода на экран

                        // Level indents are given in points and written in twips (points × 20).
                        result.Append("\\fi").Append(level.FirstLineIndent * 20);

                        result.Append("\\li").Append(level.LineIndent * 20);

                        result.Append("}"); // конец описания уровня нумерации
                    }

                    result.Append("\\listid").Append(list.Key);

                    result.Append("}"); // конец описания списка нумерации
                }

                result.Append("}"); // конец таблицы описания списков

                // list overriden table
                result.Append("{").Append("\\listoverridetable");
                {
                    // Override numbers start at 1 and follow ascending list id. For example, ids 5
                    // and 9 become \ls1 and \ls2. ss.ListIds records this mapping for the
                    // paragraph delimiters.
                    var i = 1;
                    foreach (var list in this.listTable)
                    {
                        result.Append("{").Append("\\listoverride")
                            .Append("\\listid").Append(list.Key)
                            .Append("\\listoverridecount").Append("0")
                            .Append("\\ls").Append(i);

                        result.Append("}");

                        ss.ListIds.Add(list.Key, i++);
                    }
                }

                result.Append("}"); // конец таблицы переопределения
                result.Append("\n");
            }

            /// <summary>
            /// Запись таблицы цветов документа.
            /// </summary>
            /// <param name="ss">Состояние генерации RTF-документа.</param>
            /// <param name="result">Результирующая строка.</param>
            private static void writeColorTbl(_StringifyState ss, StringBuilder result)
            {
                // With at most one registered color, no table is written. Entry 0 is skipped
                // below, so a single color leaves nothing to list.
                if (ss.Colors.Count <= 1) return;
                
                result.Append("{\\colortbl");
                // The leading ";" before the first \red produces an empty entry at index 0, and
                // the remaining colors follow in the collection's enumeration order. That order
                // has to match the indices the elements wrote while the text was generated.
                foreach (var pair in ss.Colors.Skip(1))
                {
                    result.Append(";\\red");
                    result.Append(pair.Key.R);

                    result.Append("\\green");
                    result.Append(pair.Key.G);

                    result.Append("\\blue");
                    result.Append(pair.Key.B);
                }

                result.Append(";}");
            }

            /// <summary>
            /// Запись таблицы используемых шрифтов.
            /// </summary>
            /// <param name="ss">Состояние генерации RTF-документа.</param>
            /// <param name="result">Результирующая строка.</param>
            private void writeFontTbl(_StringifyState ss, StringBuilder result)
            {
                // Each font's table index is its position in the key sequence of ss.Fonts. Index 0
                // is the default font, because the header declares \deff0.
                var fonts = ss.Fonts.Keys.ToArray();

                // включаем в документ таблицу используемых шрифтов
                if (fonts.Length == 0) return;

                result.Append("{\\fonttbl");
                for (var i = 0; i < fonts.Length; i++)
                {
                    // Only the first font gets the \fnil family. Every entry carries the GDI
                    // character set and the family name of its font.
                    result.Append("{\\f" + i);
                    if (i == 0) result.Append("\\fnil");
                    result.Append("\\fcharset" + fonts[i].GdiCharSet);
                    result.Append(" " + fonts[i].FontFamily.Name);

                    result.Append(";}");
                }

                result.Append("}");
            }

            /// <summary>
            /// Вычисление высоты документа вдоль направления чтения.
            /// </summary>
            /// <returns>Высота документа.</returns>
            public float GetDocumentHeight()
            {
                // высота документа
                var result = 0.0f;
                // A null or empty element list gives height 0.
                if (this.Elements == null) return result;

                if (this.Elements.Count() == 0) return result;

                // поиск высоты элемента
                for (int i = this.Elements.Count - 1; i > -1; i--)
                {
                    // The search runs backwards and stops at the last printable element. The
                    // result is that element's Location.Y, which is 0 if the list has none.
                    if (this.Elements[i] is PrintElement)
                    {
                        result = (this.Elements[i] as PrintElement).Location.Y;
                        break;
                    }
                }

                return result;
            }

            /// <summary>
            /// Событие, генерируемое при изменении способа переноса текста.
            /// </summary>
            public event EventHandler WordWrapChanged;

            private void onWordWrapChanged(EventArgs e)
            {
                // Raises the event with the document as sender. Without subscribers, nothing
                // happens.
                if (this.WordWrapChanged != null) WordWrapChanged(this, e);
            }

            /// <summary>
            /// Событие, генерируемое при изменении ширины переноса текста.
            /// </summary>
            public event EventHandler WordWrapWidthChanged;

            private void onWordWrapWidthChanged(EventArgs e)
            {
                // Raises the event with the document as sender. Without subscribers, nothing
                // happens.
                if (this.WordWrapWidthChanged != null) WordWrapWidthChanged(this, e);
            }
            
            #endregion
        }

        #region Элементы Document-а

        /// <summary>
        /// Общий базовый класс элементов документа.
        /// </summary>
        public abstract class Element
        {
            /// <summary>
            /// Двустороння ссылка на родительский документ.
            /// </summary>
            public Document Parent { get; internal set; }

            /// <summary>
            /// Конструктор элементов.
            /// </summary>
            /// <param name="parent">Ссылка на родительский документ.</param>
            public Element(Document parent)
            {
                // The parent is set on construction and can later be changed only from inside the
                // assembly, as Clone does.
                this.Parent = parent;
            }

            /// <summary>
            /// Код RTF, соответствующий элементу.
            /// </summary>
            /// <param name="sstate">Состояние сериализации в RTF.</param>
            /// <returns>Код RTF, соответствующий элементу.</returns>
            internal abstract string ToRtf(_StringifyState sstate);
        }

        /// <summary>
        /// Элемент управления документом.
        /// </summary>
        public abstract class ControlElement : Element
        {
            /// <summary>
            ///  Конструктор элементов.
            /// </summary>
            /// <param name="parent">Ссылка на родительский документ.</param>
            protected ControlElement(Document parent)
                : base(parent)
            {
            }

            /// <summary>
            /// Строковое представление элемента.
            /// </summary>
            /// <returns>Пустая строка.</returns>
            public override string ToString()
            {
                // Control elements add nothing to the document's plain-text form.
                return "";
            }
        }
        #region Управление

        /// <summary>
        /// Разделитель абзацев, скрытый элемент отображающий начало и конец абзаца.
        /// </summary>
        /// <para>Абзацы составние основу любого документа, верстать документ можно, например, 
        /// таблицами, так что таблица - не обязательный элемент.</para> 
        public class ParagraphDelimiter : PrintBlock, ICloneable
        {
            /// <summary>
            /// Следующий абзац.
            /// </summary>
            public ParagraphDelimiter NextParagraph { get; private set; }

            /// <summary>
            /// Предыдущий абзац.
            /// </summary>
            public ParagraphDelimiter PrevParagraph { get; private set; }
            
            /// <summary>
            /// Настройки текста абзаца.
            /// </summary>
            public ParagraphProperties Properties { get; private set; }

            /// <summary>
            /// Количество видимых символов.
            /// </summary>
            /// <remarks>Разделитель отбивает начало абзаца, соответственно имеет два невидимых (2 x CRLF).</remarks>
            public override int VisibleSymbolsCount
            {
                get
                {
                    // Two positions are added to whatever the block reports for its own content,
                    // and assignments through the setter are ignored.
                    return base.VisibleSymbolsCount + 2;
                }

                protected set
                {
                }
            }

            /// <summary>
            /// Размер элемента.
            /// </summary>
            public override SizeF Size
            {
                // The width is widened to the largest block width among adjacent paragraphs in
                // both directions whose number prefixes have the same total length. Consecutive
                // list items such as "1." and "2." therefore report a common width, while "9."
                // followed by "10." stops the run.
                get
                {
                    // абсолютная длинна разделителя
                    var thisDelimiterAbsoluteLength = this._getDelimiterAbsoluteLength();

                    // размер обрабатываемого элемента
                    var result = this.GetPrintBlockSize();

                    // ширина элемента
                    var locationWidth = result.Width;

                    // перебираем предыдущие элементы
                    var current = this.PrevParagraph;
                    while (current != null)
                    {
                        // Scanning stops at the first neighbour whose prefix length differs;
                        // paragraphs further away are not considered even if they match again.
                        if (current._getDelimiterAbsoluteLength() != thisDelimiterAbsoluteLength)
                        {
                            break;
                        }

                        locationWidth = Math.Max(current.GetPrintBlockSize().Width, locationWidth);
                        current = current.PrevParagraph;
                    }

                    // перебираем последующие элементы
                    current = this.NextParagraph;
                    while (current != null)
                    {
                        if (current._getDelimiterAbsoluteLength() != thisDelimiterAbsoluteLength)
                        {
                            break;
                        }

                        locationWidth = Math.Max(current.GetPrintBlockSize().Width, locationWidth);
                        current = current.NextParagraph;
                    }

                    // запись в результат
                    result = new SizeF(locationWidth, result.Height);
                    return result;
                }

                protected set
                {
                    // Writes go straight to the base size and raise SizeChanged there. The getter
                    // above still recomputes the shared width on every read.
                    base.Size = value;
                }
            }

            /// <summary>
            /// Конструктор по умолчанию.
            /// </summary>
            private ParagraphDelimiter()
                : base(null)
            {
            }

            /// <summary>
            /// Конструктор разделителя абзаца.
            /// </summary>
            /// <param name="parent">Родительский документ.</param>
            public ParagraphDelimiter(Document parent)
                : base(parent)
            {
                // Each delimiter owns its own properties object and is set as that object's owner.
                this.Properties = new ParagraphProperties();
                this.Properties.Owner = this;
            }

            /// <summary>
            /// Конструктор разделителя абзаца.
            /// </summary>
            /// <param name="parent">Родительский документ.</param>
            /// <param name="prew">Предыдущий разделитель.</param>
            public ParagraphDelimiter(Document parent, ParagraphDelimiter prew)
                : base(parent)
            {
                // The new paragraph copies the previous paragraph's settings through Clone and is
                // linked directly after it, with no successor. Linking also renumbers it through
                // Update.
                this.Properties = prew.Properties.Clone() as ParagraphProperties;
                this.Properties.Owner = this;

                this.MakeMiddle(prew, null);
            }

            /// <summary>
            /// Конструктор разделителя абзаца.
            /// </summary>
            /// <param name="parent">Родительский документ.</param>
            /// <param name="type">Тип заполнения абзаца.</param>
            public ParagraphDelimiter(Document parent, ParagraphType type)
                : base(parent)
            {
                // Same as the plain constructor, except that the paragraph type is set on the new
                // properties.
                this.Properties = new ParagraphProperties();
                this.Properties.Owner = this;
                this.Properties.Type = type;
            }

            /// <summary>
            /// Клонирование абзаца.
            /// </summary>
            /// <returns>Абзац, копирующий данный.</returns>
            public object Clone()
            {
                // The copy gets cloned properties but no neighbours. Its Update therefore computes
                // any list number as if it were the first item of its list.
                var result = new ParagraphDelimiter
                    {
                        Parent = this.Parent, Properties = this.Properties.Clone() as ParagraphProperties
                    };
                result.Properties.Owner = result;
                result.Update();

                return result;
            }

            /// <summary>
            /// Строковое представление абзаца для RTF-документа.
            /// </summary>
            /// <param name="sstate">Состояние генерации RTF-дкоумента.</param>
            /// <returns>Строка, включаемая в генерацию RTF-документа.</returns>
            internal override string ToRtf(_StringifyState sstate)
            {
                // Only settings that differ from those already tracked in sstate are written. RTF
                // paragraph formatting carries over across \par, so unchanged values need no
                // repetition; the indents and \sl are written every time.
                var result = new StringBuilder();

                // Superscript or subscript still active from the previous run is switched off
                // before the break, and the tracked effects are cleared, so it does not carry into
                // the new paragraph.
                if ((sstate.FontEffects & (Effects.Superscript | Effects.Subscript)) != 0)
                {
                    result.Append("\\nosupersub ");
                    sstate.FontEffects &= ~(Effects.Superscript | Effects.Subscript);
                }

                result.Append("\\par");

                // A list id with no entry in ss.ListIds writes no \ls, but it is still recorded as
                // current, so it is not looked up again for the following paragraphs.
                if (this.Properties.ListDescriptorID != 0
                    && this.Properties.ListDescriptorID != sstate.ListId)
                {
                    var newId = 0;
                    if (sstate.ListIds.TryGetValue(this.Properties.ListDescriptorID, out newId))
                        result.Append("\\ls").Append(newId);
                    sstate.ListId = this.Properties.ListDescriptorID;
                }

                // The level is compared on its own, so a change of level within the same list
                // writes only \ilvl.
                if (this.Properties.ListLevel != sstate.ListLevel)
                {
                    result.Append("\\ilvl").Append(this.Properties.ListLevel);
                    sstate.ListLevel = this.Properties.ListLevel;
                }

                // The number text is wrapped in a {\listtext} group. Push and Pop around it keep
                // any formatting state changes made by the number elements from affecting the
                // tracking of the paragraph text that follows.
                if (this.Properties.ListDescriptorID != 0)
                {
                    sstate.Push();
                    result.Append("{\\listtext ");

                    for (var i = 0; i < this.Elements.Count; i++) result.Append(this.Elements[i].ToRtf(sstate));

                    result.Append("}");
                    sstate.Pop();
                }

                // The indents are converted from points to twips and truncated. The defaults of 36
                // and -18 would give \li720 and \fi-360.
                result.Append("\\li").Append((int)(this.Properties.LineIndent * 20));
                sstate.LineIndent = this.Properties.LineIndent;

                result.Append("\\fi").Append((int)(this.Properties.FirstLineIndent * 20));
                sstate.FirstLineIndent = this.Properties.FirstLineIndent * 20;

                if (this.Properties.FontType != sstate.FontType)
                {
                    result.Append("\\mcttf" + (int)this.Properties.FontType);
                    sstate.FontType = this.Properties.FontType;
                }

                if (this.Properties.Type != sstate.ParType)
                {
                    result.Append("\\mcheader" + (int)this.Properties.Type);
                    sstate.ParType = this.Properties.Type;
                }

                // Line spacing is written from its raw value on every paragraph, while only the
                // multiplier flag is compared with the tracked state.
                result.Append("\\sl").Append(this.Properties.LineSpacingRaw);
                sstate.LineSpacing = this.Properties.LineSpacing;

                if (this.Properties.LineSpacingMult != sstate.LineSpacingMult)
                {
                    result.Append(this.Properties.LineSpacingMult ? "\\slmult1" : "\\slmult0");
                    sstate.LineSpacingMult = this.Properties.LineSpacingMult;
                }

                // The comparison uses the converted spacing values, but the RTF gets the raw
                // values.
                if (this.Properties.SpacingAfter != sstate.SpacingAfter)
                {
                    result.Append("\\sa").Append(this.Properties.SpacingAfterRaw);
                    sstate.SpacingAfter = this.Properties.SpacingAfter;
                }

                if (this.Properties.SpacingBefore != sstate.SpacingBefore)
                {
                    result.Append("\\sb").Append(this.Properties.SpacingBeforeRaw);
                    sstate.SpacingBefore = this.Properties.SpacingBefore;
                }

                // Only the four listed alignments produce a control word. The tracked alignment is
                // updated in every case.
                if (this.Properties.HorizontalAlignment != sstate.HorizontalAlignment)
                {
                    switch (this.Properties.HorizontalAlignment)
                    {
                        case Pelvira.Text.HorizontalAlignment.Center:
                            result.Append("\\qc");
                            break;
                        case Pelvira.Text.HorizontalAlignment.Left:
                            result.Append("\\ql");
                            break;
                        case Pelvira.Text.HorizontalAlignment.Right:
                            result.Append("\\qr");
                            break;
                        case Pelvira.Text.HorizontalAlignment.Justify:
                            result.Append("\\qj");
                            break;
                    }

                    sstate.HorizontalAlignment = this.Properties.HorizontalAlignment;
                }

                // The trailing newline only makes the output easier to read; RTF readers ignore
                // line breaks in the text.
                return result.Append("\n").ToString();
            }

            /// <summary>
            /// Вставляет данный разделитель абзаца в список, между двумя элементами.
            /// </summary>
            /// <param name="prew">Предыдущий разделитель.</param>
            /// <param name="next">Следующий разделитель.</param>
            /// <remarks>Любой из аргументов функции может быть нулевым.</remarks>
            public void MakeMiddle(ParagraphDelimiter prew, ParagraphDelimiter next)
            {
                // The self checks stop the delimiter from becoming its own neighbour. Either
                // argument may be null, which leaves that side without a neighbour.
                if (prew != this)
                {
                    if (prew != null) prew.NextParagraph = this;
                    
                    this.PrevParagraph = prew;    
                }

                if (next != this)
                {
                    this.NextParagraph = next;

                    if (next != null) next.PrevParagraph = this;
                }

                // Only this paragraph is renumbered; paragraphs after it keep the numbers they
                // had.
                this.Update();
            }

            /// <summary>
            /// Обновление сосотояния элемента.
            /// </summary>
            /// <remarks>Используется передаваемая по умолчанию ссылка на граф измерения.</remarks>
            public override unsafe void Update()
            {
                // для последовательных нумерованных списков 
                if (this.Properties.ListDescriptorID != 0)
                {
                    // Numbering applies only when the list id exists in the parent's list table.
                    // If it does not, the existing number elements are left as they are.
                    ListDescriptor listTemplate = null;
                    if (this.Parent.ListTable.TryGetValue(this.Properties.ListDescriptorID, out listTemplate)
                        && listTemplate != null)
                    {
                        var listLevel = listTemplate.Levels[this.Properties.ListLevel];
                        if (listLevel != null)
                        {
                            // One counter per level from 0 to the paragraph's level, on the stack.
                            // Only the counter at the currently tracked level is ever incremented.
                            var levelIndices = stackalloc int[this.Properties.ListLevel + 1];

                            // анализ предыдущих абзацев
                            var current = this.PrevParagraph;
                            var showDefinedValue = this.Properties.ListLevel;
                            var breakProcessed = false;
                            // The walk goes backwards through all earlier paragraphs; those from
                            // other lists are ignored. A sibling at the tracked level adds one to
                            // that level's counter. A shallower item becomes the new tracked
                            // level. Deeper items are skipped but remembered as a break.
                            while (current != null)
                            {
                                if (current.Properties.ListDescriptorID == this.Properties.ListDescriptorID)
                                {
                                    if (current.Properties.ListLevel <= showDefinedValue)
                                    {
                                        if (current.Properties.ListLevel == showDefinedValue)
                                        {
                                            levelIndices[showDefinedValue]++;
                                            breakProcessed = false;
                                        }
                                        else
                                        {
                                            // A run of deeper items directly above a shallower one
                                            // counts as one position at the tracked level. For
                                            // example, "A" (level 0), then "X" (level 2), then
                                            // this paragraph (level 1) gives counts [0, 1], so
                                            // with start values of 1 and template "{0}.{1}" the
                                            // number is 1.2.
                                            if (breakProcessed) levelIndices[showDefinedValue]++;

                                            showDefinedValue = current.Properties.ListLevel;
                                            breakProcessed = false;
                                        }
                                    }
                                    else
                                    {
                                        // Deeper paragraphs belong to a sibling's sub-list, so
                                        // they are not counted themselves.
                                        breakProcessed = true;
                                    }
                                }

                                current = current.PrevParagraph;
                            }

                            // перепись элементов абзаца
                            var location = this.Location;

                            // Bullet levels ignore the counters: the template is formatted with
                            // "•", in a copy of the paragraph's text properties that uses the
                            // fixed default font.
                            if (listTemplate.Levels[this.Properties.ListLevel].Mode == NumberType.Bullet)
                            {
                                this.Elements.Clear();

                                // Location is cleared while the number elements are rebuilt and
                                // then set back at the end, so the setter runs again with the
                                // saved position once the new elements exist.
                                this.Location = PointF.Empty;
                                var textProperties = new TextProperties();
                                textProperties.CopyFrom(this.TextProperties);
                                textProperties.Font =
                                    FontCacher.GetFont(new FontDescriptor("CS Standard") { Size = 10.0f });
                                var printText =
                                    new PrintText(this.Parent, textProperties)
                                        {
                                            Text =
                                                string.Format(
                                                    Pelvira.Util.GetCulture(), 
                                                    listTemplate.Levels[this.Properties.ListLevel].LevelText, 
                                                    "•")
                                        };
                                this.Elements.Add(printText);
                            }
                            else
                            {
                                // Each level's number is its counter plus that level's start
                                // value. For example, counts [1, 0] with start values of 1 and
                                // template "{0}.{1}" give "2.1".
                                var indices = new object[this.Properties.ListLevel + 1];
                                for (var i = 0; i < indices.Length; i++)
                                {
                                    indices[i] = levelIndices[i] + listTemplate.Levels[i].StartIndex;
                                }

                                this.Elements.Clear();

                                this.Location = PointF.Empty;

                                var printText = new PrintText(this.Parent, this.TextProperties)
                                    {
                                        Text =
                                            string.Format(
                                                Pelvira.Util.GetCulture(), 
                                                listTemplate.Levels[this.Properties.ListLevel].LevelText, 
                                                indices)
                                    };
                                this.Elements.Add(printText);
                            }

                            // After the number, a tab element or a single space is appended,
                            // depending on the level's follow setting. Any other setting adds
                            // nothing.
                            switch (listTemplate.Levels[this.Properties.ListLevel].Follow)
                            {
                                case LevelFollow.Tab:
                                    this.Elements.Add(new TabElement(this.Parent));
                                    break;
                                case LevelFollow.Space:
                                    var printText = new PrintText(this.Parent, this.TextProperties) { Text = " " };
                                    this.Elements.Add(printText);
                                    break;
                                default:
                                    break;
                            }

                            this.Location = location;
                        }
                    }
                }
                else
                {
                    // A non-numbered paragraph has no number text.
                    this.Elements.Clear();
                }

                // The block-level update runs after the number elements are rebuilt, so it sees
                // the new content.
                base.Update();
            }

            /// <summary>
            /// Проверка того, является ли абзац нумерованным.
            /// </summary>
            /// <returns>Результат проверки.</returns>
            public bool IsNumerated()
            {
                // Paragraphs without properties count as not numbered.
                if (Properties == null) return false;

                return this.Properties.ListDescriptorID != 0;
            }

            /// <summary>
            /// Проверка на наличие видимого текста (пробельные символы не считаются).
            /// </summary>
            /// <returns>Результат проверки.</returns>
            public bool HasVisibleText()
            {
                // Only text runs are checked; a tab or other elements never make a paragraph count
                // as having visible text.
                if (this.Elements != null)
                {
                    foreach (var element in this.Elements)
                    {
                        if (element is PrintText && !((PrintText)element).Text.IsNullOrWhiteSpace())
                            return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Вычисление абсолютной величины разделителя.
            /// </summary>
            /// <returns>Длина разделителя. В случае ошибок возвращает 0.</returns>
            /// <remarks>Метод берёт Length, а не ошибочный VisibleSymbolsCount!</remarks>
            private int _getDelimiterAbsoluteLength()
            {
                // Sums the Length of every printable number element, so a prefix "12." followed by
                // a tab gives 3 + 1 = 4. An empty or missing element list gives 0.
                var result = 0;
                if (this.Elements == null) return result;

                if (this.Elements.Count == 0) return result;

                // суммирование длин печатных элементов
                for (int i = 0; i < this.Elements.Count(); i++)
                {
                    if (this.Elements[i] is PrintElement)
                    {
                        result += (this.Elements[i] as PrintElement).Length;
                    }
                }

                return result;
            }
        }
        
        /// <summary>
        /// Табуляции разметки.
        /// </summary>
        public class TabStops : ControlElement
        {
            /// <summary>
            /// Список табуляций.
            /// </summary>
            public List<float> Stops { get; private set; }

            /// <summary>
            /// Конструктор табуляций.
            /// </summary>
            /// <param name="parent">Ссылка на родительский документ.</param>
            public TabStops(Document parent) : base(parent)
            {
                // Stops start empty. They are never written to RTF, and they add nothing to the
                // plain-text form.
                this.Stops = new List<float>();
            }

            /// <summary>
            /// Выдача строки RTF (на данный момент игнорируется).
            /// </summary>
            /// <param name="sstate">Состояние генерации RTF-документа.</param>
            /// <returns>Пустая строка.</returns>
            internal override string ToRtf(_StringifyState sstate)
            {
                // Tab stops produce no RTF output.
                return "";
            }
        }
        #endregion
        #region Печатные элементы документа
        /// <summary>
        /// Печатный элемент документа.
        /// </summary>
        /// <remarks>
        /// Печатные элементы документа обладают шрифтовым оформлением и участвуют в визуализации.
        /// </remarks>
        public abstract class PrintElement : Element
        {
            /// <summary>
            /// Длина печатного элемента.
            /// </summary>
            public abstract int Length { get; protected set; }

            /// <summary>
            /// Количество видимых символов.
            /// </summary>
            public abstract int VisibleSymbolsCount { get; protected set; }
            
            /// <summary>
            /// Размер выделенной области.
            /// </summary>
            private SizeF size;

            /// <summary>
            /// Положение элемента в системе координат.
            /// </summary>
            private PointF location;

            /// <summary>
            /// Событие генерируемое при изменении положения элемента в системе координат.
            /// </summary>
            public event EventHandler LocationChanged;

            /// <summary>
            /// Размер элемента.
            /// </summary>
            public virtual SizeF Size
            {
                get
                {
                    return this.size;
                }

                protected set
                {
                    // SizeChanged is raised on every assignment, even when the value is unchanged.
                    this.size = value;
                    this.OnSizeChanged(this, new EventArgs());
                }
            }

            /// <summary>
            /// Положение элемента в системе координат.
            /// </summary>
            public virtual PointF Location
            {
                get
                {
                    return this.location;
                }

                set
                {
                    // LocationChanged is raised on every assignment, even when the value is
                    // unchanged.
                    this.location = value;
                    this.OnLocationChanged(this, new EventArgs());
                }
            }

            /// <summary>
            /// Настройки текста, отображаемого элементом.
            /// </summary>
            public virtual TextProperties TextProperties { get; protected set; }

            /// <summary>
            /// Конструктор печатного элемента.
            /// </summary>
            /// <param name="parent">Родительский документ.</param>
            /// <param name="textProperties">Настройки текста.</param>
            protected PrintElement(Document parent, TextProperties textProperties)
                : base(parent)
            {
                // The element subscribes to its text properties, so any change to them triggers
                // Update. When several elements share one TextProperties object, as number runs
                // do, one change updates all of them.
                this.TextProperties = textProperties;
                textProperties.Changed += this._onTextPropertiesChanged;
            }

            /// <summary>
            /// Конструктор печатного элемента.
            /// </summary>
            /// <param name="parent">Родительский документ.</param>
            protected PrintElement(Document parent)
                : this(parent, new TextProperties())
            {
            }

            /// <summary>
            /// Получение положения символа 
            /// </summary>
            /// <param name="position">позиция символа</param>
            /// <returns>Положение символа.</returns>
            public abstract PointF PointFromPosition(int position);

            /// <summary>
            /// Обработчик изменения настроек текста.
            /// </summary>
            /// <param name="sender">Отправитель сообщения об изменении.</param>
            /// <param name="e">Параметры собщения об изменении.</param>
            /// <remarks>Эквивалентен вызову <see cref="Update"/>.</remarks>
            private void _onTextPropertiesChanged(object sender, EventArgs e)
            {
                // Forwards to Update.
                this.Update();
            }

            /// <summary>
            /// Событие, генерируемое при изменении размера.
            /// </summary>
            public event EventHandler SizeChanged;

            /// <summary>
            /// Генератор события об обновлении размера элемента.
            /// </summary>
            /// <param name="sender">Отправитель события.</param>
            /// <param name="e">Параметры события.</param>
            protected virtual void OnSizeChanged(object sender, EventArgs e)
            {
                // The sender is passed through, so a subclass can raise the event on behalf of
                // another object.
                if (this.SizeChanged != null) this.SizeChanged(sender, e);
            }

            /// <summary>
            /// Обработчик события о жубновлении местоположения элемента.
            /// </summary>
            /// <param name="sender">Отправитель события.</param>
            /// <param name="e">Аргументы события.</param>
            protected virtual void OnLocationChanged(object sender, EventArgs e)
            {
                if (this.LocationChanged != null) this.LocationChanged(sender, e);
            }

            /// <summary>
            /// Обновление состояния элемента.
            /// </summary>
            public abstract void Update();
        }

        /// <summary>
        /// Печатный текстовый блок, содержоит текст, который отображается на экран.
        /// </summary>
        public partial class PrintText : PrintElement
        {
            /// <summary>
            /// Текст запакованного элемента.
            /// </summary>
            private string text;

            /// <summary>
            /// Конструктор печатного элемента.
            /// </summary>
            /// <param name="parent">Родительский документ.</param>
            /// <param name="textProperties">Настройки текста, присуждаемые по умолчанию.</param>
            public PrintText(Document parent, TextProperties textProperties)
                : base(parent, textProperties)
            {
                // The handler is attached before Text is first assigned, because the Text setter
                // invokes TextChanged without checking for null.
                this.TextChanged += this._PrintText_TextChanged;
                this.Text = "";
            }

            /// <summary>
            /// Конструктор печатного элемента.
            /// </summary>
            /// <param name="parent">Родительский документ.</param>
            public PrintText(Document parent)
                : base(parent)
            {
                this.TextChanged += this._PrintText_TextChanged;
                this.Text = "";
            }

            /// <summary>
            /// Длина печатного элемента.
            /// </summary>
            public override int Length
            {
                get
                {
                    // Length counts characters of the stored text. Every character, no-break
                    // spaces included, is one position for the range logic in writeText.
                    return this.text.Length;
                }

                protected set
                {
                }
            }

            public override PointF PointFromPosition(int position)
            {
                // Position 0 is the run's own location and needs no measuring. Without a measuring
                // delegate, every position maps to that location as well.
                if (position == 0)
                    return this.Location;

                SizeF sizeMeasurement = new SizeF();

                if (this.Parent.MeasureDelegate != null)
                {
                    // Measures the prefix before the position; for "abc", position 2 measures
                    // "ab", and its width becomes the X offset from the run's start.
                    var textBefore = this.text.Substring(0,
                        position > this.text.Length ? this.text.Length - 1 : position);

                    // Superscript and subscript text is measured at 80% of the font size, matching
                    // Update, so a 10-point font is measured at 8 points.
                    if ((this.TextProperties.FontEffects & (Effects.Subscript | Effects.Superscript)) != 0)
                    {
                        sizeMeasurement = this.Parent.MeasureDelegate(textBefore,
                            FontCacher.GetFont(new FontDescriptor(this.TextProperties.Font)
                            {
                                Size = this.TextProperties.Font.Size * 0.8f
                            }));
                    }
                    else
                    {
                        sizeMeasurement = this.Parent.MeasureDelegate(textBefore, this.TextProperties.Font);
                    }
                }

                // Only X moves. Y stays at the run's location, so positions inside a run are
                // treated as lying on one line.
                return new PointF(this.Location.X + sizeMeasurement.Width, this.Location.Y);
            }

            /// <summary>
            /// Количество видимых символов.
            /// </summary>
            public override int VisibleSymbolsCount
            {
                get
                {
                    return this.text.Length;
                }

                protected set
                {
                }
            }

            /// <summary>
            /// Текст запакованного элемента.
            /// </summary>
            public string Text
            {
                get
                {
                    return this.text;
                }

                set
                {
                    // Every assignment raises TextChanged, including an assignment of the same
                    // text.
                    this.text = value;
                    this.TextChanged(this, EventArgs.Empty);
                }
            }

            /// <summary>
            /// Строковое представление печатного элемента.
            /// </summary>
            /// <returns>Строковое представление печатного элемента.</returns>
            public override string ToString()
            {
                return Text;
            }

            /// <summary>
            /// Обновление сосотояния элемента.
            /// </summary>
            public override void Update()
            {
                // The size is recomputed only when the parent document provides a measuring
                // delegate; otherwise the previous size stays.
                if (this.Parent.MeasureDelegate != null)
                {
                    if ((this.TextProperties.FontEffects & (Effects.Subscript | Effects.Superscript)) != 0)
                    {
                        this.Size = this.Parent.MeasureDelegate(this.text,
                            FontCacher.GetFont(new FontDescriptor(this.TextProperties.Font)
                            {
                                Size = this.TextProperties.Font.Size * 0.8f
                            }));
                    }
                    else
                    {
                        this.Size = this.Parent.MeasureDelegate(this.text, this.TextProperties.Font);
                    }
                }
            }

            /// <summary>
            /// Создаёт пустой элемент PrintText с установками по умолчанию.
            /// </summary>
            /// <param name="parent">Ссылка на родительский документ.</param>
            /// <returns>Печатный элемент типа <see cref="PrintText"/>.</returns>
            public static PrintText CreateEmptyPrintText(Document parent)
            {
                // The new run is visible, unshifted and uses the default brush. Its font is chosen
                // below.
                var result = new PrintText(parent) { Text = "", Location = PointF.Empty };
                result.TextProperties.IsVisible = true;
                result.TextProperties.Offset = 0;
                result.TextProperties.Brush = _State.DefaultBrush;

                // The font is copied from the first element of the parent document, which is
                // normally its leading paragraph delimiter. Without a parent or elements, the
                // fixed default font at size 10 is used.
                if (parent != null && parent.Elements.Count > 0)
                {
                    result.TextProperties.Font =
                        FontCacher.GetFont(new FontDescriptor((parent.Elements[0] as PrintElement).TextProperties.Font));
                }
                else
                {
                    result.TextProperties.Font = FontCacher.GetFont(new FontDescriptor("CS Standard") { Size = 10.0f });
                }

                return result;
            }

        }

        /// <summary>
        /// Печатный элемент "Разрыв строки".
        /// </summary>
        /// <remarks>Для искусственного экстенсивного получения новой линии в пределах абзаца.</remarks>
        public class TextBlock : PrintText
        {
            /// <summary>
            /// Длина печатного элемента.
            /// </summary>
            public override int Length
            {
                get
                {
                    // A line break always takes one position, whatever text it holds.
                    return 1;
                }

                protected set
                {
                }
            }

            public override PointF PointFromPosition(int position)
            {
                // Position 0 maps to the start and position 1 to the end of the element's text,
                // because the position is multiplied by the full text length.
                return base.PointFromPosition(base.Length * position);
            }

            public TextBlock(Document parent)
                : base(parent)
            {

            }
        }
        
        /// <summary>
        /// Печатный элемент "Табуляция" .
        /// </summary>
        public sealed class TabElement : PrintElement
        {
            /// <summary>
            /// Длина печатного элемента.
            /// </summary>
            public override int Length
            {
                get
                {
                    // A tab takes one position and counts as one visible symbol.
                    return 1;
                }

                protected set
                {
                }
            }

            /// <summary>
            /// Количество видимых символов.
            /// </summary>
            public override int VisibleSymbolsCount
            {
                get
                {
                    return 1;
                }

                protected set
                {
                }
            }

            public override PointF PointFromPosition(int position)
            {
                // Only positions 0 and 1 are meaningful. Any other position returns the coordinate
                // origin.
                if (position < 0 || position > 1)
                    return new PointF(0.0f, 0.0f);

                if (position == 0)
                    return this.Location;

                return new PointF(this.Location.X + this.Size.Width, this.Location.Y);
            }

            /// <summary>
            /// Конструктор объекта "Табуляция".
            /// </summary>
            /// <param name="parent">Родительский документ.</param>
            public TabElement(Document parent)
                : base(parent)
            {
            }

            /// <summary>
            /// Строковое представление элемента "Табуляция".
            /// </summary>
            /// <returns>Строковое представление элемента "Табуляция".</returns>
            public override string ToString()
            {
                // The plain-text form is a real tab character, so Document.ToString keeps tabs.
                return "\t";
            }

            /// <summary>
            /// Обновление состояния элемента.
            /// </summary>
            public override void Update()
            {
            }

            /// <summary>
            /// Выдача строки RTF, соотвествующей табуляции.
            /// </summary>
            /// <param name="sstate">Состояние генерации RTF-документа.</param>
            /// <returns>Строка RTF.</returns>
            internal override string ToRtf(_StringifyState sstate)
            {
                // The trailing space ends the control word, so text that follows cannot run into
                // it.
                return "\\tab ";
            }
        }
        #endregion
        #endregion
    }
}
