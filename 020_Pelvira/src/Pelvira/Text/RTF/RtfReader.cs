/*
 * Turns RTF read by the base RtfParser into text-fragment and element events, where the elements
 * are paragraph and embedding boundaries. Character, control-word and group callbacks update a
 * current RtfReaderState that is pushed on group entry and popped on exit, and each formatting
 * change first flushes buffered text so it is emitted under the format it was read with. Control
 * words reach their handlers through a table rebuilt from Features. Embeddings come either as a
 * \mcembed group with property subgroups or as hidden-text runs holding XML tags. While one is
 * being recognised, callbacks are queued and replayed once its shape is known.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Pelvira.Text.Rtf
{
    /// <summary>
    /// Uses the base class's GroupLevel, MustIgnoreText and ControlWordsTable. GroupLevel is
    /// compared with _ttEmbeddingGroupLevel to tell the \mcembed group from its property subgroups
    /// one level deeper.
    /// </summary>
    public class RtfReader : RtfParser
    {
        /// <summary>
        /// ControlWordsTable is assigned last, after the collections its bound handlers use exist.
        /// It is built from the Features field's starting value, and assigning a different Features
        /// later replaces it.
        /// </summary>
        public RtfReader(TextReader source)
            : base(source)
        {
            _previousStates = new Stack<RtfReaderState>();
            _fragmentBuffer = new McStringBuilder();
            _colors = new List<RtfColor>();
            _colorTable = new RtfColorTable(_colors);
            _embeddingValueBuffer = new McStringBuilder();
            _hiddenTextBuffer = new McStringBuilder();
            _customsQueue = new Queue<object>();

            ControlWordsTable = CreateControlWordsTable();
        }

        #region Характеристики
        /// <summary>
        /// Built over the same _colors list that ProcessCharacter appends to on each ';' inside
        /// \colortbl; \cf and \cb index into that list.
        /// </summary>
        public RtfColorTable ColorTable
        {
            get { return _colorTable; }
        }

        /// <summary>
        /// Current formatting state. ProcessEnterGroup pushes it and ProcessExitGroup pops it. In
        /// EmbeddingAsIs mode FixState replaces it with Default until the embedding ends.
        /// </summary>
        public RtfReaderState State
        {
            get { return _state; }
        }

        public RtfFeatures Features
        {
            get { return _features; }
            set
            {
                // The comparison avoids a rebuild for an unchanged value. The rebuild is needed
                // because which words get handlers depends only on Features, while Flags are read
                // by the handlers each time they run.
                if (_features != value)
                {
                    _features = value;
                    ControlWordsTable = CreateControlWordsTable();
                }
            }
        }

        public RtfReaderFlags Flags
        {
            get { return _flags; }
            set { _flags = value; }
        }

        public RtfFractionTextSize FractionTextSize
        {
            // Reports Default until a \mcfts with parameter 0, 1 or 2 has been seen; only the
            // first such word counts.
            get { return _fractionTextSize.GetValueOrDefault(RtfFractionTextSize.Default); }
        }

        /// <summary>
        /// True while embeddings are enabled and either form has a part other than Unknown.
        /// _ttEmbeddingPart is only non-Unknown inside a property group, so between property groups
        /// only the hidden-run part can make this true. Process_Embedding checks it to ignore a
        /// \mcembed met during an embedding.
        /// </summary>
        private bool ReadingEmbedding
        {
            get
            {
                return ((_features & RtfFeatures.Embeddings) != RtfFeatures.None)
                    && ((_cxEditEmbeddingPart != CxEditEmbeddingPart.Unknown) || (_ttEmbeddingPart != TTEmbeddingPart.Unknown));
            }
        }
        #endregion

        #region Событие ElementOccurred
        public event EventHandler<RtfElementOccuredEventArgs> ElementOccurred;
        /// <summary>
        /// Virtual hook run before the public event, receiving the same args object; the base
        /// implementation does nothing.
        /// </summary>
        protected virtual void OnElementOccured(RtfElementOccuredEventArgs e)
        {
        }
        /// <summary>
        /// Raises a begin notification. In EmbeddingAsIs mode with an embedding open, paragraph
        /// begins are redirected to the embedding writer and raise no event; other element types go
        /// to the hook and the event.
        /// </summary>
        private void OnElementBeginOccured(RtfElementType elementType, object data)
        {
            // Если нужно просто заменить встраивание блоком RTF, просто начинаем новый параграф
            if ((elementType == RtfElementType.Paragraph) && ((Flags & RtfReaderFlags.EmbeddingAsIs) != RtfReaderFlags.None) && (_embedding != null))
            {
                // Without a writer the paragraph boundary is dropped, still without an event.
                if (_embeddingWriter != null)
                {
                    _embeddingWriter.BeginNewParagraph();
                }

                return;
            }

            // false marks a begin; OnElementEndOccured builds the same args with true.
            RtfElementOccuredEventArgs e = new RtfElementOccuredEventArgs(elementType, false, data);
            OnElementOccured(e);
            if (ElementOccurred != null)
            {
                ElementOccurred(this, e);
            }
        }
        /// <summary>
        /// Mirror of OnElementBeginOccured for ends. Embedding ends still raise events in
        /// EmbeddingAsIs mode, because the redirect applies to paragraphs only, and OnEmbeddingEnd
        /// fills Value before raising one.
        /// </summary>
        private void OnElementEndOccured(RtfElementType elementType, object data)
        {
            // Если нужно просто заменить встраивание блоком RTF, просто завершаем параграф
            if ((elementType == RtfElementType.Paragraph) && ((Flags & RtfReaderFlags.EmbeddingAsIs) != RtfReaderFlags.None) && (_embedding != null))
            {
                if (_embeddingWriter != null)
                {
                    _embeddingWriter.CloseCurrentParagraph();
                }

                return;
            }

            RtfElementOccuredEventArgs e = new RtfElementOccuredEventArgs(elementType, true, data);
            OnElementOccured(e);
            if (ElementOccurred != null)
            {
                ElementOccurred(this, e);
            }
        }
        #endregion

        #region Событие TextFragmentOccurred
        public event EventHandler<RtfTextFragmentOccurredEventArgs> TextFragmentOccurred;
        protected virtual void OnTextFragmentOccurred(RtfTextFragmentOccurredEventArgs e)
        {
        }
        /// <summary>
        /// Final sink for every fragment emitted by ProcessFragment. In EmbeddingAsIs mode with an
        /// embedding open, text goes to the writer rather than to subscribers, and is dropped if no
        /// writer exists.
        /// </summary>
        private void OnTextFragmentOccurred(string textFragment)
        {
            // Если нужно просто заменить встраивание блоком RTF
            if (((Flags & RtfReaderFlags.EmbeddingAsIs) != RtfReaderFlags.None) && (_embedding != null))
            {
                // Пишем фрагмент в буфер блока
                if (_embeddingWriter != null)
                {
                    // The writer is given the current state and features before each write,
                    // pairing every fragment with the formatting in effect when it was flushed.
                    _embeddingWriter.State.Set(_state, _features);
                    _embeddingWriter.Write(textFragment);
                }

                return;
            }

            RtfTextFragmentOccurredEventArgs e = new RtfTextFragmentOccurredEventArgs(textFragment);
            OnTextFragmentOccurred(e);
            if (TextFragmentOccurred != null)
            {
                TextFragmentOccurred(this, e);
            }
        }
        #endregion

        #region Фабричные методы
        /// <summary>
        /// A null text is read as an empty document rather than failing.
        /// </summary>
        public static RtfReader ForString(string text)
        {
            return new RtfReader(new StringReader(text ?? string.Empty));
        }

        /// <summary>
        /// Any exception while opening the file, such as a missing path or denied access, is
        /// swallowed and null returned, so callers must test the result.
        /// </summary>
        public static RtfReader ForFile(string path)
        {
            try
            {
                StreamReader reader = new StreamReader(path);
                return new RtfReader(reader);
            }
            catch (Exception)
            {
            }
            return null;
        }
        #endregion

        #region Копирование аргументов вхождений
        /// <summary>
        /// Queued arguments are new objects built from the event's character and index, so replay
        /// works from values captured at queue time.
        /// </summary>
        private static RtfCharacterOccuredEventArgs CloneCharacterOccuredEventArgs(RtfCharacterOccuredEventArgs e)
        {
            return new RtfCharacterOccuredEventArgs(e.Character, e.Index);
        }
        /// <summary>
        /// Keeps the difference between a word with and without a parameter, which HasParameter
        /// checks such as the one in Process_FractionTextSize depend on.
        /// </summary>
        private static RtfControlWordOccurredEventArgs CloneControlWordOccuredEventArgs(RtfControlWordOccurredEventArgs e)
        {
            if (!e.HasParameter)
            {
                return new RtfControlWordOccurredEventArgs(e.ControlWord, e.ControlWordMetadata);
            }

            return new RtfControlWordOccurredEventArgs(e.ControlWord, e.Parameter, e.ControlWordMetadata);
        }
        #endregion

        #region Создание элемента управления таблицы слов
        /// <summary>
        /// Builds a fresh table from the current Features. par, plain and mcfts are always present,
        /// each feature flag adds its own group of words, and the table is sealed before it is
        /// returned. Several words share one handler that switches on e.ControlWord. The word v is
        /// registered only with Embeddings, so hidden text is tracked only then.
        /// </summary>
        private RtfControlWordsTable CreateControlWordsTable()
        {
            // Создаем общие слова управления
            RtfControlWordsTable result = new RtfControlWordsTable()
            {
                { "par", new RtfReaderControlWordMetadata(RtfControlWordType.Symbol, Process_SpecialCharacter) },
                { "plain", new RtfReaderControlWordMetadata(RtfControlWordType.Flag, Process_ResetTextFormat) },
                { "mcfts", new RtfReaderControlWordMetadata(RtfControlWordType.Value, Process_FractionTextSize) },
            };

            // При наличии поддержки корректировки положения по базовой линии добавляем в таблицу слова
            // вертикального размещения текста
            RtfFeatures features = Features;
            if ((features & RtfFeatures.BaselineAlignment) != RtfFeatures.None)
            {
                result.Add("sub", new RtfReaderControlWordMetadata(RtfControlWordType.Flag, Process_BaselineAlignment));
                result.Add("super", new RtfReaderControlWordMetadata(RtfControlWordType.Flag, Process_BaselineAlignment));
                result.Add("nosupersub", new RtfReaderControlWordMetadata(RtfControlWordType.Flag, Process_BaselineAlignment));
                // dn and up are Value words; the handler uses only the parameter's sign to pick
                // the direction.
                result.Add("dn", new RtfReaderControlWordMetadata(RtfControlWordType.Value, Process_BaselineAlignment));
                result.Add("up", new RtfReaderControlWordMetadata(RtfControlWordType.Value, Process_BaselineAlignment));
            }

            // При наличии поддержки встраиваний добавляем слова встраиваний
            if ((features & RtfFeatures.Embeddings) != RtfFeatures.None)
            {
                // Слова TurboText
                result.Add("v", new RtfReaderControlWordMetadata(RtfControlWordType.Toggle, Process_HiddenText));
                // Destination word that opens a group-form embedding. The embedding's type comes
                // from the mchref, mcobj, mcref or mcspcref word at the same group level.
                result.Add("mcembed", new RtfReaderControlWordMetadata(RtfControlWordType.Destination, Process_Embedding));
                result.Add("mchref", new RtfReaderControlWordMetadata(RtfControlWordType.Flag, Process_TTCreateEmbedding));
                result.Add("mcobj", new RtfReaderControlWordMetadata(RtfControlWordType.Flag, Process_TTCreateEmbedding));
                result.Add("mcref", new RtfReaderControlWordMetadata(RtfControlWordType.Flag, Process_TTCreateEmbedding));
                result.Add("mcspcref", new RtfReaderControlWordMetadata(RtfControlWordType.Flag, Process_TTCreateEmbedding));
                // Property destinations. Process_TTEmbeddingProperty accepts them only one group
                // level below \mcembed, or during replay.
                result.Add("mcaddress", new RtfReaderControlWordMetadata(RtfControlWordType.Destination, Process_TTEmbeddingProperty));
                result.Add("mcclass", new RtfReaderControlWordMetadata(RtfControlWordType.Destination, Process_TTEmbeddingProperty));
                result.Add("mcid", new RtfReaderControlWordMetadata(RtfControlWordType.Destination, Process_TTEmbeddingProperty));
                result.Add("mcstream", new RtfReaderControlWordMetadata(RtfControlWordType.Destination, Process_TTEmbeddingProperty));
                result.Add("mcval", new RtfReaderControlWordMetadata(RtfControlWordType.Destination, Process_TTEmbeddingProperty));
                result.Add("mcstyle", new RtfReaderControlWordMetadata(RtfControlWordType.Destination, Process_TTEmbeddingProperty));
                result.Add("mcvert", new RtfReaderControlWordMetadata(RtfControlWordType.Destination, Process_TTEmbeddingProperty));
                result.Add("mczoom", new RtfReaderControlWordMetadata(RtfControlWordType.Destination, Process_TTEmbeddingProperty));
                result.Add("mcpos", new RtfReaderControlWordMetadata(RtfControlWordType.Destination, Process_TTEmbeddingProperty));
                result.Add("mcrecord", new RtfReaderControlWordMetadata(RtfControlWordType.Destination, Process_TTEmbeddingProperty));
                result.Add("mcspec", new RtfReaderControlWordMetadata(RtfControlWordType.Destination, Process_TTEmbeddingProperty));
                result.Add("mczone", new RtfReaderControlWordMetadata(RtfControlWordType.Destination, Process_TTEmbeddingProperty));
            }

            // При наличии поддержки декораций текста добавляем соответствующие слова
            if ((features & RtfFeatures.TextDecorations) != RtfFeatures.None)
            {
                // Слова TurboText
                result.Add("mcol", new RtfReaderControlWordMetadata(RtfControlWordType.Toggle, Process_TextDecoration));

                // Общие слова
                result.Add("strike", new RtfReaderControlWordMetadata(RtfControlWordType.Toggle, Process_TextDecoration));
                result.Add("shad", new RtfReaderControlWordMetadata(RtfControlWordType.Toggle, Process_TextDecoration));
                result.Add("ul", new RtfReaderControlWordMetadata(RtfControlWordType.Toggle, Process_TextDecoration));
                // ulnone is a Flag rather than a Toggle, so it always turns underline off whatever
                // its parameter.
                result.Add("ulnone", new RtfReaderControlWordMetadata(RtfControlWordType.Flag, Process_TextDecoration));
            }

            // При наличии поддержки цветов добавляем в таблицу слов соответствующие слова
            if ((features & RtfFeatures.Colors) != RtfFeatures.None)
            {
                // colortbl starts reading colour entries, red, green and blue fill the entry under
                // construction, and cb and cf select an entry by index.
                result.Add("colortbl", new RtfReaderControlWordMetadata(RtfControlWordType.Destination, Process_Colors));
                result.Add("red", new RtfReaderControlWordMetadata(RtfControlWordType.Value, Process_Colors));
                result.Add("green", new RtfReaderControlWordMetadata(RtfControlWordType.Value, Process_Colors));
                result.Add("blue", new RtfReaderControlWordMetadata(RtfControlWordType.Value, Process_Colors));
                result.Add("cb", new RtfReaderControlWordMetadata(RtfControlWordType.Value, Process_Colors));
                result.Add("cf", new RtfReaderControlWordMetadata(RtfControlWordType.Value, Process_Colors));
            }

            // Запечатываем таблицу слов и возвращаем ее
            result.Seal();
            return result;
        }
        #endregion

        #region Управление состоянием считывателя
        /// <summary>
        /// Formatting in effect for new text. It is pushed on group entry and popped on exit, so
        /// formatting words inside braces stop applying at the closing brace.
        /// </summary>
        private RtfReaderState _state = RtfReaderState.Default;
        private Stack<RtfReaderState> _previousStates;
        /// <summary>
        /// Snapshot of the state when an embedding began, used outside EmbeddingAsIs mode. While
        /// _stateFixed is true, the colour, baseline and decoration setters and \plain keep this
        /// snapshot's non-default values from being overridden.
        /// </summary>
        private RtfReaderState _fixedState;
        private bool _stateFixed;
        /// <summary>
        /// Marks the start of an embedding. In EmbeddingAsIs mode the outer state is pushed, the
        /// state restarts from Default and a new writer opens a document, so the embedding's
        /// content is rendered on its own. Otherwise the state is only snapshotted.
        /// </summary>
        private void FixState()
        {
            if ((Flags & RtfReaderFlags.EmbeddingAsIs) != RtfReaderFlags.None)
            {
                SaveCurrentState();

                _state = RtfReaderState.Default;
                _embeddingWriter = new RtfWriter(RtfFormat.CxEdit);

                _embeddingWriter.OpenDocument();

                return;
            }

            if (!_stateFixed)
            {
                // A repeated call before UnfixState keeps the earliest snapshot.
                _fixedState = _state;
                _stateFixed = true;
            }
        }
        /// <summary>
        /// Undoes FixState. In EmbeddingAsIs mode it drops the writer and pops the state pushed
        /// there. Otherwise it restores the snapshot taken at the start of the embedding,
        /// discarding formatting changes made inside it.
        /// </summary>
        private void UnfixState()
        {
            if ((Flags & RtfReaderFlags.EmbeddingAsIs) != RtfReaderFlags.None)
            {
                // OnEmbeddingEnd reads the writer's text before calling here.
                _embeddingWriter = null;
                RestorePreviousState();

                return;
            }

            if (_stateFixed)
            {
                _state = _fixedState;
                _stateFixed = false;
            }
        }
        private void SaveCurrentState()
        {
            _previousStates.Push(_state);
        }
        private void RestorePreviousState()
        {
            // An unmatched pop, as from an extra closing brace, leaves the current state unchanged
            // instead of throwing.
            if (_previousStates.Count > 0)
            {
                _state = _previousStates.Pop();
            }
        }
        #endregion

        #region Обработка вхождений элементов управления в текст
        /// <summary>
        /// Colour being assembled from red, green and blue words. It is reset to Default after each
        /// ';', so components an entry omits keep Default's values.
        /// </summary>
        private RtfColor _currentColor = RtfColor.Default;
        private readonly McStringBuilder _fragmentBuffer;
        private readonly List<RtfColor> _colors;
        private readonly RtfColorTable _colorTable;

        /// <summary>
        /// Set by \colortbl and cleared on the next group exit; while set, ';' ends a colour entry
        /// instead of being text.
        /// </summary>
        private bool _readingColorTable;
        /// <summary>
        /// Which group-form property is being read. Any value but Unknown means the incoming text
        /// is the property's value, collected in _fragmentBuffer.
        /// </summary>
        private TTEmbeddingPart _ttEmbeddingPart = TTEmbeddingPart.Unknown;
        /// <summary>
        /// Set when a hidden-run embedding ends; the next buffer flush drops one leading space from
        /// the following text.
        /// </summary>
        private bool _needRemoveFollowingSpace;

        /// <summary>
        /// Non-null only in EmbeddingAsIs mode, between FixState and UnfixState.
        /// </summary>
        private RtfWriter _embeddingWriter;
        /// <summary>
        /// GroupLevel at which \mcembed was seen. It is -1 when no group-form embedding is open,
        /// and OnControlWordOccurred uses that to tell standalone v words from those inside one.
        /// </summary>
        private int _ttEmbeddingGroupLevel = -1;
        private RtfEmbedding _embedding;
        /// <summary>
        /// Text of the open embedding, accumulated across fragments and mirrored into its Value.
        /// </summary>
        private readonly McStringBuilder _embeddingValueBuffer;

        /// <summary>
        /// Characters of the hidden run being collected. ProcessCxEditEmbedding parses them as XML
        /// and clears the buffer.
        /// </summary>
        private readonly McStringBuilder _hiddenTextBuffer;
        /// <summary>
        /// While true, parser callbacks are queued instead of processed.
        /// </summary>
        private bool _fillingCustomsQueue;
        /// <summary>
        /// True during replay. It lets property words apply at any group level and stops
        /// ProcessExitGroup from treating a replayed exit as the end of the \mcembed group.
        /// </summary>
        private bool _processingCustomsQueue;
        private CxEditEmbeddingPart _cxEditEmbeddingPart;
        /// <summary>
        /// Holds RtfCharacterOccuredEventArgs, RtfControlWordOccurredEventArgs and int markers in
        /// arrival order. Replay treats 1 as a group entry and any other int as an exit.
        /// </summary>
        private readonly Queue<object> _customsQueue;

        /// <summary>
        /// Index of the last character seen, reused for the space moved into the queue when a
        /// hidden run starts.
        /// </summary>
        private int _lastOccuredCharacterIndex;
        private RtfFractionTextSize? _fractionTextSize;
        /// <summary>
        /// True after a paragraph end until the next character or control word opens a new
        /// paragraph. It starts false, so the first paragraph gets no begin event.
        /// </summary>
        private bool _paragraphClosed;

        /// <summary>
        /// The default flags enable only the overline/strikethrough swap that
        /// Process_TextDecoration reads.
        /// </summary>
        private RtfReaderFlags _flags = RtfReaderFlags.SwapOverlineAndStrikethrough;

        private RtfFeatures _features;

        /// <summary>
        /// Each character first reopens a paragraph closed earlier, then is either queued as part
        /// of a hidden run or handled at once.
        /// </summary>
        protected override void OnCharacterOccured(RtfCharacterOccuredEventArgs e)
        {
            // Запоминаем место вхождения
            _lastOccuredCharacterIndex = e.Index;

            // Если в предыдущей обработке был закрыт параграф, открываем новый
            if (_paragraphClosed)
            {
                OpenNewParagraph();
            }

            // Если заполняем очередь
            if (_fillingCustomsQueue)
            {
                // A hidden-run character goes both to the XML text buffer and to the queue, so it
                // can be replayed as ordinary text if the run does not parse as an embedding.
                _hiddenTextBuffer.Append(e.Character);
                _customsQueue.Enqueue(CloneCharacterOccuredEventArgs(e));

                return;
            }

            ProcessCharacter(e);
        }
        /// <summary>
        /// Appends text to the fragment buffer. Line breaks and colour-table separators are acted
        /// on instead of appended.
        /// </summary>
        private void ProcessCharacter(RtfCharacterOccuredEventArgs e)
        {
            char currentCharacter = e.Character;
            switch (currentCharacter)
            {
                // Обычная обработка символа (запись в буфер)
                default:
                    _fragmentBuffer.Append(currentCharacter);
                    break;

                // Обработка символа завершения параграфа
                case '\n':
                case '\r':
                    // \r and \n end the paragraph and are not added to the text; with
                    // SingleLineOutput set they are simply dropped.
                    CloseCurrentParagraph();
                    break;

                // Обработка записей таблицы цветов
                case ';':
                    // Inside \colortbl, ';' stores the colour built so far. For example,
                    // {\colortbl;\red255\green0\blue0;} gives the entries Default and (255,0,0),
                    // so \cf1 selects the second. Elsewhere ';' is ordinary text.
                    if (_readingColorTable)
                    {
                        _colors.Add(_currentColor);
                        _currentColor = RtfColor.Default;
                    }
                    else
                    {
                        _fragmentBuffer.Append(currentCharacter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Reopens a closed paragraph. With embeddings enabled it then decides whether the word is
        /// skipped, queued, starts a hidden run or opens a value group, before normal dispatch.
        /// </summary>
        protected override void OnControlWordOccurred(RtfControlWordOccurredEventArgs e)
        {
            // Если в предыдущей обработке был закрыт параграф, открываем новый
            if (_paragraphClosed)
            {
                OpenNewParagraph();
            }

            if ((_features & RtfFeatures.Embeddings) != RtfFeatures.None)
            {
                // При чтении свойства встраивания по формату TurboText (кроме значения) слова управления пропускаем
                if ((_ttEmbeddingPart != TTEmbeddingPart.Unknown) && (_ttEmbeddingPart != TTEmbeddingPart.Value))
                {
                    // Inside a group-form property group other than the value, control words are
                    // dropped so only the property text reaches the buffer.
                    return;
                }

                // Если заполняем очередь
                if (_fillingCustomsQueue)
                {
                    // While a hidden run is collected, every word is queued; only v with parameter
                    // 0 and plain end the collection.
                    _customsQueue.Enqueue(CloneControlWordOccuredEventArgs(e));
                    if (e.ControlWord == "v")
                    {
                        if (e.Parameter == 0)
                        {
                            ProcessCustomsQueue();
                            return;
                        }
                    }
                    else if (e.ControlWord == "plain")
                    {
                        // plain ends the run too. A queued v with parameter 0 is added after it so
                        // the queue ends as an explicit v0 would, and then the replay starts. If v
                        // has no metadata, collection goes on.
                        RtfControlWordMetadata controlWordMetadata = null;
                        if (ControlWordsTable.TryGetMetadata("v", out controlWordMetadata))
                        {
                            _customsQueue.Enqueue(new RtfControlWordOccurredEventArgs("v", 0, controlWordMetadata));
                            ProcessCustomsQueue();
                        }
                    }
                }
                else
                {
                    // Only a v outside any group-form embedding starts or ends the hidden-run
                    // form. A v inside one falls through to Process_HiddenText.
                    if ((e.ControlWord == "v") && (_ttEmbeddingGroupLevel == -1))  // Независимое слово (относящиеся к старому формату)
                    {
                        // Here a v with parameter 0 has no run to close and is dropped. Outside
                        // group-form embeddings, hidden formatting from v therefore takes effect
                        // only when a queue is replayed unparsed.
                        if (e.Parameter != 0)
                        {
                            // Если последний символ буфера фрагмента - пробел, переносим его в очередь,
                            // чтобы он был обработан вместе с записью встраивания
                            int bufferLastCharacterIndex = _fragmentBuffer.Length - 1;
                            // The space is moved into the queue. On an accepted head the replay
                            // skips characters and the space disappears; a rejected run replays it
                            // as ordinary text.
                            if ((bufferLastCharacterIndex >= 0) && (_fragmentBuffer[bufferLastCharacterIndex] == ' '))
                            {
                                _fragmentBuffer.Remove(bufferLastCharacterIndex, 1);
                                _customsQueue.Enqueue(new RtfCharacterOccuredEventArgs(' ', _lastOccuredCharacterIndex));
                            }

                            // Обрабатываем текст до начала записи встраиваемого объекта во избежание нарушения порядка
                            // вхождений элементов
                            if (_cxEditEmbeddingPart == CxEditEmbeddingPart.Unknown)
                            {
                                // At the start of a head, pending visible text is flushed before
                                // the state is fixed, so it keeps its own formatting and comes
                                // before the embedding's events. In the Body part a new run is
                                // instead taken as a possible tail.
                                ProcessFragment(null);
                                FixState();

                                _cxEditEmbeddingPart = CxEditEmbeddingPart.Head;
                            }
                            else if (_cxEditEmbeddingPart == CxEditEmbeddingPart.Body)
                            {
                                // Окончание встраивания определяется данной записью и последующей
                                _cxEditEmbeddingPart = CxEditEmbeddingPart.Tail;
                            }

                            // Откладываем обработку записи и всех последующих
                            _fillingCustomsQueue = true;
                            // The opening v is queued first, so a rejected replay re-applies
                            // hidden formatting before the run's characters.
                            _customsQueue.Enqueue(CloneControlWordOccuredEventArgs(e));
                        }

                        // Every v outside a group-form embedding returns here and never reaches
                        // ProcessControlWord directly.
                        return;
                    }
                    else if ((e.ControlWord == "mcval") && (GroupLevel == (_ttEmbeddingGroupLevel + 1)))  // Запись значения встраивания по формату TurboText
                    {
                        // Разрешаем вывод текста
                        MustIgnoreText = false;
                        // mcval one level below \mcembed lets its text through and switches to
                        // queueing. The value is therefore replayed only after the embedding's
                        // begin event is raised at the group's end.
                        _ttEmbeddingPart = TTEmbeddingPart.Value;

                        // Откладываем обработку записи и всех последующих
                        _fillingCustomsQueue = true;
                        // This group's entry was already processed live. The 1 marker gives the
                        // replay a matching push for the -1 queued when this group closes.
                        _customsQueue.Enqueue(1);
                        _customsQueue.Enqueue(CloneControlWordOccuredEventArgs(e));
                        return;
                    }
                }
            }

            ProcessControlWord(e);
        }
        /// <summary>
        /// Words whose metadata is not RtfReaderControlWordMetadata, or that carry no processor,
        /// are ignored.
        /// </summary>
        private void ProcessControlWord(RtfControlWordOccurredEventArgs e)
        {
            // Вызываем обработчик вхождения слова
            RtfReaderControlWordMetadata readerControlWordMetadata = e.ControlWordMetadata as RtfReaderControlWordMetadata;
            if (readerControlWordMetadata != null)
            {
                Action<RtfControlWordOccurredEventArgs> controlWordProcessor = readerControlWordMetadata.ControlWordProcessor;
                if (controlWordProcessor != null)
                {
                    controlWordProcessor(e);
                }
            }
        }

        /// <summary>
        /// While a run is collected, group boundaries are queued as 1 or -1, keeping their order
        /// relative to queued words and characters.
        /// </summary>
        protected override void OnEnterGroup()
        {
            // Если заполняем очередь действий
            if (_fillingCustomsQueue)
            {
                _customsQueue.Enqueue(1);
            }
            else
            {
                ProcessEnterGroup();
            }
        }
        private void ProcessEnterGroup()
        {
            // Сохраняем текущее состояние
            SaveCurrentState();
        }

        protected override void OnExitGroup()
        {
            // Если заполняем очередь действий
            if (_fillingCustomsQueue)
            {
                _customsQueue.Enqueue(-1);
                // Closing the value group ends collection. The part returns to Unknown and text is
                // suppressed again until the next property group, while the queue waits for the
                // \mcembed group's end.
                if ((GroupLevel == (_ttEmbeddingGroupLevel + 1)) && (_ttEmbeddingPart == TTEmbeddingPart.Value))
                {
                    // Сбрасывам состояние
                    _ttEmbeddingPart = TTEmbeddingPart.Unknown;

                    // Прекращаем заполнение очереди действий
                    _fillingCustomsQueue = false;

                    // Переходим обратно в режим пропуска при записи встраиваний по формату TurboText
                    MustIgnoreText = true;
                }
            }
            else
            {
                ProcessExitGroup();
            }
        }
        /// <summary>
        /// Applies a group exit. It ends colour-table reading, finishes a group-form embedding or
        /// one of its property groups, then pops the state.
        /// </summary>
        private void ProcessExitGroup()
        {
            // Если это глубина прочтения таблицы цветов, то выходим из режима читателя таблицы цветов
            if (_readingColorTable)
            {
                // Any group exit ends colour-table reading, so entries are read only up to the
                // first closing brace after \colortbl.
                _readingColorTable = false;
            }

            // При наличии поддержки встраиваний
            if ((_features & RtfFeatures.Embeddings) != RtfFeatures.None)
            {
                // Если очередь действий не обрабатывается и мы вышли из группы встраивания по формату TurboText -
                // выдаем встраивание и выполняем очередь действий
                if (!_processingCustomsQueue && (GroupLevel == _ttEmbeddingGroupLevel))
                {
                    // Leaving the \mcembed group outside replay raises the begin, replays the
                    // queued value group, then ends the embedding. In EmbeddingAsIs mode no begin
                    // is raised, though OnEmbeddingEnd still raises the end.
                    if ((_embedding != null) && ((Flags & RtfReaderFlags.EmbeddingAsIs) == RtfReaderFlags.None))
                    {
                        OnElementBeginOccured(RtfElementType.Embedding, _embedding);
                    }

                    ProcessCustomsQueue();

                    OnEmbeddingEnd();
                    // Text has been suppressed since \mcembed; output resumes after the group.
                    MustIgnoreText = false;
                }
                else
                {
                    // Обработка конца записи свойства встраивания по формату TurboText
                    if (_ttEmbeddingPart != TTEmbeddingPart.Unknown)
                    {
                        // Closing a property group stores its buffered text into the embedding and
                        // suppresses text again for the rest of the \mcembed group.
                        ProcessTTEmbeddingPropertyValue();

                        MustIgnoreText = true;
                    }
                }
            }

            // Восстанавливаем прежнее состояние
            RestorePreviousState();
        }

        /// <summary>
        /// If the input ends inside a hidden run, the queue is replayed. That path then flushes
        /// _fragmentBuffer afterwards.
        /// </summary>
        protected override void OnStop()
        {
            if (_fillingCustomsQueue)
            {
                ProcessCustomsQueue();
                ProcessFragment(null);
            }
            else
            {
                // A paragraph still open at the end gets no end event here; only the pending
                // buffer is flushed.
                ProcessFragment(null);
            }
        }

        /// <summary>
        /// Emits text. With null it takes and clears _fragmentBuffer, and does nothing if the
        /// buffer is empty; an explicit string bypasses both the buffer and the leading-space trim.
        /// Hidden text is dropped unless HiddenTextAllowed is set, after the buffer has already
        /// been cleared.
        /// </summary>
        private void ProcessFragment(string fragment)
        {
            // Если нужно взять буфер фрагмента
            if (fragment == null)
            {
                if (_needRemoveFollowingSpace)
                {
                    // Only one space is removed, and the request is used up even if the text did
                    // not start with one. For example, " more" becomes "more" and "  x" keeps one
                    // space.
                    if ((_fragmentBuffer.Length > 0) && (_fragmentBuffer[0] == ' '))
                    {
                        _fragmentBuffer.Remove(0, 1);
                    }

                    _needRemoveFollowingSpace = false;
                }

                fragment = _fragmentBuffer.Text;

                // Нет смысла обрабатывать пустую строку
                if (string.IsNullOrEmpty(fragment))
                {
                    return;
                }

                // Очищаем буфер фрагмента для дальнейшего использования
                _fragmentBuffer.Clear();
            }

            // Если текст скрыт и вывод скрытого текста не разрешен
            if (_state.TextFormat.TextHidden && ((_flags & RtfReaderFlags.HiddenTextAllowed) == RtfReaderFlags.None))
            {
                return;
            }

            // При наличии встраивания сохраняем его текстовую часть в буфере
            if (_embedding != null)
            {
                // During an embedding each fragment also extends Value, so Value holds all text
                // seen so far even before the embedding ends.
                _embeddingValueBuffer.Append(fragment);
                _embedding.Value = _embeddingValueBuffer.Text;
            }

            OnTextFragmentOccurred(fragment);
        }
        /// <summary>
        /// Replays queued callbacks. ProcessCxEditEmbedding is consulted first even for group-form
        /// value queues. There the hidden-run part is Unknown, so it returns false and the second
        /// branch replays everything.
        /// </summary>
        private void ProcessCustomsQueue()
        {
            // Взводим флажок
            _processingCustomsQueue = true;

            // Если это формат CxEdit - проверяем встраивание по его условиям
            if (ProcessCxEditEmbedding())
            {
                // Выполняем все записи RTF (вхождения групп и слов) в том порядке, в котором
                // они были встречены ранее. Слова скрытого текста пропускаются
                while (_customsQueue.Count > 0)
                {
                    // For an accepted run the characters were the XML tag and are skipped, as are
                    // v words. Only other formatting words and group boundaries take effect.
                    object item = _customsQueue.Dequeue();
                    if (item is RtfControlWordOccurredEventArgs)
                    {
                        RtfControlWordOccurredEventArgs controlWordEventArgs = (RtfControlWordOccurredEventArgs)item;
                        if (controlWordEventArgs.ControlWord != "v")
                        {
                            ProcessControlWord(controlWordEventArgs);
                        }
                    }
                    else if (item is int)
                    {
                        if (((int)item) == 1)
                        {
                            ProcessEnterGroup();
                        }
                        else
                        {
                            ProcessExitGroup();
                        }
                    }
                }
            }
            // В другом случае запись встраивания невалидна, мы выполняем все записи подряд без обработки встраиваний
            else
            {
                // For a rejected run or a value queue, everything is replayed in order through the
                // normal handlers, including v. An ordinary hidden run therefore becomes hidden
                // text again.
                while (_customsQueue.Count > 0)
                {
                    object item = _customsQueue.Dequeue();
                    if (item is RtfCharacterOccuredEventArgs)
                    {
                        ProcessCharacter((RtfCharacterOccuredEventArgs)item);
                    }
                    else if (item is RtfControlWordOccurredEventArgs)
                    {
                        ProcessControlWord((RtfControlWordOccurredEventArgs)item);
                    }
                    else if (item is int)
                    {
                        if (((int)item) == 1)
                        {
                            ProcessEnterGroup();
                        }
                        else
                        {
                            ProcessExitGroup();
                        }
                    }
                }
            }

            // Сбрасываем флажки
            _fillingCustomsQueue = false;
            _processingCustomsQueue = false;
        }
        #endregion

        #region Обработчики вхождений слов управления
        /// <summary>
        /// Only the first \mcfts with a parameter counts. A parameter outside 0 to 2 leaves the
        /// value unset, so a later valid one can still be taken.
        /// </summary>
        private void Process_FractionTextSize(RtfControlWordOccurredEventArgs e)
        {
            // Запоминаем только первое вхождение
            if (_fractionTextSize.HasValue || !e.HasParameter)
            {
                return;
            }

            switch (e.Parameter)
            {
                case 0: // Размер по умолчанию
                    _fractionTextSize = RtfFractionTextSize.Default;
                    break;
                case 1: // Нормальный размер
                    _fractionTextSize = RtfFractionTextSize.Basic;
                    break;
                case 2: // Меньший размер
                    _fractionTextSize = RtfFractionTextSize.OneStepLess;
                    break;
                default:
                    return;
            }
        }
        /// <summary>
        /// \plain resets text formatting to Default. During a fixed embedding it keeps the
        /// snapshot's colours, baseline and decorations. Buffered text is flushed only if the
        /// format actually changes.
        /// </summary>
        private void Process_ResetTextFormat(RtfControlWordOccurredEventArgs e)
        {
            RtfTextFormat textFormat = RtfTextFormat.Default;

            // Если состояние зафиксировано
            if (_stateFixed)
            {
                // Оставляем цвет фона и шрифта, вертикальное размещение текста и декорации
                textFormat.BackgroundColor = _fixedState.TextFormat.BackgroundColor;
                textFormat.ForegroundColor = _fixedState.TextFormat.ForegroundColor;
                textFormat.BaselineAlignment = _fixedState.TextFormat.BaselineAlignment;
                textFormat.TextDecorations = _fixedState.TextFormat.TextDecorations;
            }

            // Если формат текста изменился
            if (!_state.TextFormat.Equals(textFormat))
            {
                ProcessFragment(null);
            }

            // Устанавливаем формат
            _state.TextFormat = textFormat;
        }
        /// <summary>
        /// par closes the paragraph; with SingleLineOutput set it has no effect.
        /// </summary>
        private void Process_SpecialCharacter(RtfControlWordOccurredEventArgs e)
        {
            switch (e.ControlWord)
            {
                // Конец текущего параграфа
                case "par":
                    CloseCurrentParagraph();
                    break;
            }
        }
        private void Process_BaselineAlignment(RtfControlWordOccurredEventArgs e)
        {
            switch (e.ControlWord)
            {
                // Подстрочные символы
                case "sub":
                    SetBaselineAlignment(RtfBaselineAlignment.Subscript);
                    break;

                // Надстрочные символы
                case "super":
                    SetBaselineAlignment(RtfBaselineAlignment.Superscript);
                    break;

                // Отмена корректировки позиции символа по базовой линии
                case "nosupersub":
                    SetBaselineAlignment(RtfBaselineAlignment.Baseline);
                    break;

                // Подстрочные символы на указанное расстояние
                case "dn":
                    // Only the sign matters. dn with a positive parameter gives subscript, while
                    // zero or a negative value returns to the baseline, so \dn6 and \dn1 behave
                    // alike.
                    if (e.Parameter > 0)
                    {
                        SetBaselineAlignment(RtfBaselineAlignment.Subscript);
                    }
                    else
                    {
                        SetBaselineAlignment(RtfBaselineAlignment.Baseline);
                    }
                    break;

                // Надстрочные символы на указанное расстояние
                case "up":
                    if (e.Parameter > 0)
                    {
                        SetBaselineAlignment(RtfBaselineAlignment.Superscript);
                    }
                    else
                    {
                        SetBaselineAlignment(RtfBaselineAlignment.Baseline);
                    }
                    break;
            }
        }
        /// <summary>
        /// Ignored while a fixed snapshot has a non-default baseline, so an embedding that began in
        /// superscript stays superscript. Text is flushed only when the alignment changes.
        /// </summary>
        private void SetBaselineAlignment(RtfBaselineAlignment alignment)
        {
            if (!_stateFixed || (_fixedState.TextFormat.BaselineAlignment == RtfTextFormat.Default.BaselineAlignment))
            {
                if (_state.TextFormat.BaselineAlignment != alignment)
                {
                    ProcessFragment(null);
                    _state.TextFormat.BaselineAlignment = alignment;
                }
            }
        }

        private void Process_Colors(RtfControlWordOccurredEventArgs e)
        {
            switch (e.ControlWord)
            {
                // Начало таблицы цветов
                case "colortbl":
                    _readingColorTable = true;
                    break;

                // Компоненты цвета
                case "red":
                    // Component words cast the parameter to byte before storing it into the colour
                    // under construction.
                    SetColorComponent((byte)e.Parameter, 0);
                    break;
                case "green":
                    SetColorComponent((byte)e.Parameter, 1);
                    break;
                case "blue":
                    SetColorComponent((byte)e.Parameter, 2);
                    break;

                // Цвет фона текста
                case "cb":
                    SetTextBackgroundColor(e.Parameter);
                    break;

                // Цвет текста
                case "cf":
                    SetTextForegroundColor(e.Parameter);
                    break;
            }
        }
        /// <summary>
        /// componentType 0, 1 and 2 select R, G and B; other values are ignored.
        /// </summary>
        private void SetColorComponent(byte componentValue, int componentType)
        {
            switch (componentType)
            {
                case 0:
                    _currentColor.R = componentValue;
                    break;
                case 1:
                    _currentColor.G = componentValue;
                    break;
                case 2:
                    _currentColor.B = componentValue;
                    break;
            }
        }
        /// <summary>
        /// Changes the background only when there is no fixed snapshot or its background is the
        /// default. Buffered text is flushed even if the colour stays the same. An index outside
        /// the table, such as \cb5 with three entries, resets the background to Default.
        /// </summary>
        private void SetTextBackgroundColor(int colorIndex)
        {
            if (!_stateFixed || (_fixedState.TextFormat.BackgroundColor == RtfTextFormat.Default.BackgroundColor))
            {
                ProcessFragment(null);
                if ((colorIndex >= 0) && (colorIndex < _colors.Count))
                {
                    _state.TextFormat.BackgroundColor = _colors[colorIndex];
                }
                else
                {
                    _state.TextFormat.BackgroundColor = RtfColor.Default;
                }
            }
        }
        /// <summary>
        /// Same rules as SetTextBackgroundColor, applied to the foreground colour.
        /// </summary>
        private void SetTextForegroundColor(int colorIndex)
        {
            if (!_stateFixed || (_fixedState.TextFormat.ForegroundColor == RtfTextFormat.Default.ForegroundColor))
            {
                ProcessFragment(null);
                if ((colorIndex >= 0) && (colorIndex < _colors.Count))
                {
                    _state.TextFormat.ForegroundColor = _colors[colorIndex];
                }
                else
                {
                    _state.TextFormat.ForegroundColor = RtfColor.Default;
                }
            }
        }
        #endregion

        #region Встраивания
        /// <summary>
        /// Property group being read in the \mcembed form; Unknown between property groups.
        /// </summary>
        private enum TTEmbeddingPart
        {
            Unknown = 0,        // не в обработке
            Address,            // mcaddress
            RefId,              // mcid
            ObjectClass,        // mcclass
            ObjectId,           // mcobj
            Position,           // mcpos
            RecordId,           // mcrecord
            SpecId,             // mcspec
            Stream,             // mcstream
            Value,              // mcval
            VerticalAlignment,  // mcvert
            Style,              // mcstyle
            Zone,               // mczone
            Zoom,               // mczoom
        }

        /// <summary>
        /// Progress of the hidden-run form. Head means the first run is being collected, Body means
        /// visible text between runs forms the embedding's content, and Tail means a run that may
        /// hold the closing tag is being collected.
        /// </summary>
        private enum CxEditEmbeddingPart
        {
            Unknown = 0,
            Head,
            Body,
            Tail,
        }

        /// <summary>
        /// Parses the first XML element of a hidden run into an embedding: a gives a hyperlink, obj
        /// an object that needs stream, and ref a reference when id is present or a reference
        /// template otherwise. It returns null for empty text, a first node that is not an element,
        /// an unknown name, a missing stream, or an error before the element is built.
        /// </summary>
        private static RtfEmbedding CreateEmbeddingFromXml(string xml, out bool isEmpty, out bool closed)
        {
            isEmpty = false;
            closed = false;

            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }

            RtfEmbedding result = null;
            try
            {
                StringReader stringReader = new StringReader(xml);
                using (XmlReader reader = XmlReader.Create(stringReader))
                {
                    if (!reader.Read())
                    {
                        return result;
                    }

                    // The element must be the very first node; a first node of any other kind,
                    // such as a declaration, leaves the run unrecognised.
                    if (reader.NodeType != XmlNodeType.Element)
                    {
                        return result;
                    }
                    
                    RtfEmbedding embedding = null;
                    switch (reader.Name)
                    {
                        case "a":
                        {
                            embedding = new RtfEmbeddedHyperlink()
                            {
                                Address = reader.GetAttribute("href"),
                            };
                        }
                        break;

                        case "obj":
                        {
                            string classId = reader.GetAttribute("class");
                            string encodedStream = reader.GetAttribute("stream");
                            if (encodedStream == null)
                            {
                                return result;
                            }

                            string style = reader.GetAttribute("style");
                            // vert values other than top and center, including a missing
                            // attribute, give Bottom.
                            VerticalAlignment verticalAlignment = VerticalAlignment.Bottom;
                            switch (reader.GetAttribute("vert"))
                            {
                                case "top":
                                    verticalAlignment = VerticalAlignment.Top;
                                    break;
                                case "center":
                                    verticalAlignment = VerticalAlignment.Center;
                                    break;
                            }
                            string zoom = reader.GetAttribute("zoom");

                            // A class attribute that is not a valid GUID throws. The catch then
                            // returns null, because result is assigned only after the switch.
                            embedding = new RtfEmbeddedObject()
                            {
                                ClassId = classId != null ? new Guid(classId) : Guid.Empty,
                                EncodedStream = encodedStream,
                                Inscribed = (zoom == "-1"),
                                StyleOverridden = (style == "-1"),
                                VerticalAlignment = verticalAlignment,
                            };
                        }
                        break;

                        case "ref":
                        {
                            // An id attribute selects a plain reference. Its value must parse as
                            // uint, or the catch yields null.
                            if (reader.MoveToAttribute("id"))
                            {
                                string referenceId = reader.GetAttribute("id");

                                embedding = new RtfEmbeddedReference()
                                {
                                    Id = uint.Parse(referenceId),
                                };
                            }
                            else
                            {
                                string classId = reader.GetAttribute("class");
                                string nodeId = reader.GetAttribute("node");
                                string type = reader.GetAttribute("type");
                                string name = reader.GetAttribute("name");
                                string formula = reader.GetAttribute("formula");

                                // A missing class or node gives Guid.Empty, but type goes through
                                // int.Parse, so a missing or non-numeric type yields null through
                                // the catch.
                                embedding = new RtfEmbeddedReferenceTemplate()
                                {
                                    ClassId = classId != null ? new Guid(classId) : Guid.Empty,
                                    NodeId = nodeId != null ? new Guid(nodeId) : Guid.Empty,
                                    Formula = formula,
                                    PropertyName = name,
                                    PropertyType = int.Parse(type),
                                };
                            }
                        }
                        break;

                        default:
                            return result;
                    }

                    // From here on the embedding is returned even if later reads fail, with
                    // isEmpty and closed as far as they were set.
                    result = embedding;

                    // The element's value is read from the text node that follows a non-empty
                    // element. When its end tag does not come next, closed stays false, so the
                    // embedding continues in the Body part.
                    isEmpty = reader.IsEmptyElement;
                    if (!isEmpty)
                    {
                        // For an unterminated tag such as <a href='x'> there is nothing after the
                        // element. Whether this read returns false or throws, the hyperlink comes
                        // back with closed false.
                        if (!reader.Read())
                        {
                            return result;
                        }

                        if (reader.NodeType == XmlNodeType.Text)
                        {
                            result.Value = reader.HasValue ? reader.Value : string.Empty;

                            if (!reader.Read())
                            {
                                return result;
                            }
                        }

                        if (reader.NodeType == XmlNodeType.EndElement)
                        {
                            closed = true;
                        }
                    }
                }
            }
            catch
            {
                // Any exception returns whatever was built: null before the element's embedding
                // exists, the embedding afterwards.
                return result;
            }

            return result;
        }

        /// <summary>
        /// Starts the group form unless an embedding is already in progress. It flushes preceding
        /// text, suppresses text, records the group level and fixes the state. The embedding object
        /// itself is created later by the type word.
        /// </summary>
        private void Process_Embedding(RtfControlWordOccurredEventArgs e)
        {
            if (!ReadingEmbedding)
            {
                // Обрабатываем текст до начала записи встраиваемого объекта во избежание нарушения порядка
                // вхождений элементов
                ProcessFragment(null);

                // Запрещаем вывод оставшегося текста до записи значения встраивания, которое помещается
                // в отдельной контрольной группе
                MustIgnoreText = true;

                // Запоминаем уровень прочтения записи встраивания по формату TurboText
                _ttEmbeddingGroupLevel = GroupLevel;

                // При первом вхождении встраивания по формату TurboText фиксируем состояние
                FixState();
            }
        }
        /// <summary>
        /// Creates the embedding from the first type word found directly in the \mcembed group. An
        /// mcobj one level deeper is the ObjectId property instead. Other words at other levels,
        /// and later type words, are ignored.
        /// </summary>
        private void Process_TTCreateEmbedding(RtfControlWordOccurredEventArgs e)
        {
            // Если слово находится во вложенной группе и это mcobj, то это свойство встраивания, а не его тип.
            // На уровне группы встраивания здесь создаем встраивание
            int currentGroupLevel = GroupLevel;
            if ((currentGroupLevel == (_ttEmbeddingGroupLevel + 1)) && (e.ControlWord == "mcobj"))
            {
                Process_TTEmbeddingProperty(e);
                return;
            }
            else if (currentGroupLevel != _ttEmbeddingGroupLevel)
            {
                return;
            }
            if (_embedding != null)
            {
                return;
            }
            switch (e.ControlWord)
            {
                case "mchref":
                    _embedding = new RtfEmbeddedHyperlink();
                    break;
                case "mcobj":
                    _embedding = new RtfEmbeddedObject();
                    break;
                case "mcref":
                    _embedding = new RtfEmbeddedReference();
                    break;
                case "mcspcref":
                    _embedding = new RtfEmbeddedSpecPositionReference();
                    break;
            }
        }
        private void Process_TTEmbeddingProperty(RtfControlWordOccurredEventArgs e)
        {
            // Outside replay a property needs an existing embedding and the group just below
            // \mcembed. During replay both checks are skipped, since GroupLevel then reflects the
            // live parser position rather than the queued word's.
            if (((_embedding == null) || (GroupLevel != (_ttEmbeddingGroupLevel + 1))) && !_processingCustomsQueue)
            {
                return;
            }

            switch (e.ControlWord)
            {
                case "mcaddress":
                    _ttEmbeddingPart = TTEmbeddingPart.Address;
                    break;
                case "mcclass":
                    _ttEmbeddingPart = TTEmbeddingPart.ObjectClass;
                    break;
                case "mcstream":
                    _ttEmbeddingPart = TTEmbeddingPart.Stream;
                    break;
                case "mcstyle":
                    _ttEmbeddingPart = TTEmbeddingPart.Style;
                    break;
                case "mcvert":
                    _ttEmbeddingPart = TTEmbeddingPart.VerticalAlignment;
                    break;
                case "mczoom":
                    _ttEmbeddingPart = TTEmbeddingPart.Zoom;
                    break;
                case "mcid":
                    _ttEmbeddingPart = TTEmbeddingPart.RefId;
                    break;
                case "mcobj":
                    _ttEmbeddingPart = TTEmbeddingPart.ObjectId;
                    break;
                case "mcpos":
                    _ttEmbeddingPart = TTEmbeddingPart.Position;
                    break;
                case "mcrecord":
                    _ttEmbeddingPart = TTEmbeddingPart.RecordId;
                    break;
                case "mcspec":
                    _ttEmbeddingPart = TTEmbeddingPart.SpecId;
                    break;
                case "mczone":
                    _ttEmbeddingPart = TTEmbeddingPart.Zone;
                    break;
                case "mcval":
                    _ttEmbeddingPart = TTEmbeddingPart.Value;
                    break;
            }

            // Text is let through so the property's content collects in _fragmentBuffer until
            // ProcessExitGroup applies it.
            MustIgnoreText = false;
        }
        /// <summary>
        /// Applies the closing property group's buffered text to the embedding when the property
        /// suits its type. Mismatched properties are ignored, and unparsable numbers or GUIDs leave
        /// the field unchanged. Value text is emitted as a fragment. The buffer and part are reset
        /// unless no embedding exists.
        /// </summary>
        private void ProcessTTEmbeddingPropertyValue()
        {
            if (_embedding == null)
            {
                return;
            }

            // The whole buffer is the value. It is cleared at the end, so each property group
            // starts from empty.
            string propertyValue = _fragmentBuffer.Text;
            switch (_ttEmbeddingPart)
            {
                case TTEmbeddingPart.Address:  // Адрес во встраивании типа гиперссылки
                    if (_embedding.Type == RtfEmbeddingType.Hyperlink)
                    {
                        ((RtfEmbeddedHyperlink)_embedding).Address = propertyValue;
                    }
                    break;

                case TTEmbeddingPart.ObjectClass:  // ClassId объекта, выводимого во встраивании типа объекта
                    if (_embedding.Type == RtfEmbeddingType.Object)
                    {
                        try
                        {
                            ((RtfEmbeddedObject)_embedding).ClassId = new Guid(propertyValue);
                        }
                        catch
                        {
                        }
                    }
                    break;

                case TTEmbeddingPart.Stream:  // Поток данных объекта, выводимого во встраивании типа объекта
                    if (_embedding.Type == RtfEmbeddingType.Object)
                    {
                        ((RtfEmbeddedObject)_embedding).EncodedStream = propertyValue;
                    }
                    break;

                case TTEmbeddingPart.Style:  // Переопределен ли OLE-стиль
                    // Only the exact text -1 sets StyleOverridden; any other text clears it. Zoom
                    // below follows the same rule for Inscribed.
                    if (_embedding.Type == RtfEmbeddingType.Object)
                    {
                        ((RtfEmbeddedObject)_embedding).StyleOverridden = (propertyValue == "-1");
                    }
                    break;

                case TTEmbeddingPart.VerticalAlignment:  // Вертикальное размещение объекта, выводимого во встраивании типа объекта
                    if (_embedding.Type == RtfEmbeddingType.Object)
                    {
                        switch (propertyValue)
                        {
                            case "top":
                                ((RtfEmbeddedObject)_embedding).VerticalAlignment = VerticalAlignment.Top;
                                break;
                            case "center":
                                ((RtfEmbeddedObject)_embedding).VerticalAlignment = VerticalAlignment.Center;
                                break;
                            default:
                                ((RtfEmbeddedObject)_embedding).VerticalAlignment = VerticalAlignment.Bottom;
                                break;
                        }
                    }
                    break;

                case TTEmbeddingPart.Zoom:  // Вписывать ли объект, выводимый во встраивании типа объекта
                    if (_embedding.Type == RtfEmbeddingType.Object)
                    {
                        ((RtfEmbeddedObject)_embedding).Inscribed = (propertyValue == "-1");
                    }
                    break;

                case TTEmbeddingPart.RefId:  // Id объекта, на который ссылается встраивание
                    if (_embedding.Type == RtfEmbeddingType.Reference)
                    {
                        try
                        {
                            ((RtfEmbeddedReference)_embedding).Id = uint.Parse(propertyValue);
                        }
                        catch
                        {
                        }
                    }
                    break;

                case TTEmbeddingPart.ObjectId:  // ID объекта, на который ссылается встраивание
                    if (_embedding.Type == RtfEmbeddingType.SpecPositionReference)
                    {
                        try
                        {
                            ((RtfEmbeddedSpecPositionReference)_embedding).SpecLeaderId = new Guid(propertyValue);
                        }
                        catch
                        {
                        }
                    }
                    break;

                case TTEmbeddingPart.Position:  // Положение в спецификации, в которой находится объект, на который ссылается встраивание
                    if (_embedding.Type == RtfEmbeddingType.SpecPositionReference)
                    {
                        ((RtfEmbeddedSpecPositionReference)_embedding).Position = propertyValue;
                    }
                    break;

                case TTEmbeddingPart.RecordId:  // Номер записи объекта, на который ссылается встраивание
                    if (_embedding.Type == RtfEmbeddingType.SpecPositionReference)
                    {
                        try
                        {
                            ((RtfEmbeddedSpecPositionReference)_embedding).RecordId = int.Parse(propertyValue);
                        }
                        catch
                        {
                        }
                    }
                    break;

                case TTEmbeddingPart.SpecId:  // ID спецификации, в которой находится объект, на который ссылается встраивание
                    if (_embedding.Type == RtfEmbeddingType.SpecPositionReference)
                    {
                        try
                        {
                            ((RtfEmbeddedSpecPositionReference)_embedding).SpecObjectId = new Guid(propertyValue);
                        }
                        catch
                        {
                        }
                    }
                    break;

                case TTEmbeddingPart.Zone:  // Зона, в которой находится объект, на который ссылается встраивание
                    if (_embedding.Type == RtfEmbeddingType.SpecPositionReference)
                    {
                        ((RtfEmbeddedSpecPositionReference)_embedding).Zone = propertyValue;
                    }
                    break;

                case TTEmbeddingPart.Value:  // Содержимое встраивания
                    // The value goes through ProcessFragment, so it lands both in the embedding's
                    // Value buffer and in the fragment event or writer.
                    ProcessFragment(propertyValue);
                    break;
            }

            _fragmentBuffer.Clear();
            _ttEmbeddingPart = TTEmbeddingPart.Unknown;
        }
        /// <summary>
        /// Decides whether the hidden run just collected belongs to a hidden-run embedding; true
        /// means the queue is replayed as an accepted run. Head parses the XML and opens the
        /// embedding, and Tail accepts only the exact closing tag. Body and Unknown parts return
        /// false.
        /// </summary>
        private bool ProcessCxEditEmbedding()
        {
            string embeddingText = _hiddenTextBuffer.Text;
            _hiddenTextBuffer.Clear();

            switch (_cxEditEmbeddingPart)
            {
                case CxEditEmbeddingPart.Head:
                {
                    bool isEmpty = false;
                    bool closed = false;
                    RtfEmbedding embedding = CreateEmbeddingFromXml(embeddingText, out isEmpty, out closed);
                    if (embedding != null)
                    {
                        // Обрабатываем текст до начала записи встраиваемого объекта во избежание нарушения порядка
                        // вхождений элементов
                        ProcessFragment(null);
                        _embedding = embedding;

                        // In EmbeddingAsIs mode no begin event is raised; the end event from
                        // OnEmbeddingEnd still is.
                        if ((Flags & RtfReaderFlags.EmbeddingAsIs) == RtfReaderFlags.None)
                        {
                            OnElementBeginOccured(RtfElementType.Embedding, _embedding);
                        }

                        // Text inside a complete tag, such as <a href='x'>text</a>, is emitted at
                        // once as the embedding's content.
                        if (closed && !string.IsNullOrEmpty(_embedding.Value))
                        {
                            ProcessFragment(_embedding.Value);
                        }

                        // Запись встраивания может содержать всю запись целиком или только ее начало
                        if (isEmpty || closed)
                        {
                            // A self-closed or complete tag ends the embedding at once and marks
                            // one space of the following text for removal.
                            _cxEditEmbeddingPart = CxEditEmbeddingPart.Unknown;
                            _needRemoveFollowingSpace = true;
                            OnEmbeddingEnd();
                        }
                        else
                        {
                            _cxEditEmbeddingPart = CxEditEmbeddingPart.Body;
                        }

                        return true;
                    }
                    else
                    {
                        // Not an embedding. The state fixed at the run's start is released before
                        // the caller replays the run as ordinary text.
                        _cxEditEmbeddingPart = CxEditEmbeddingPart.Unknown;
                        UnfixState();
                        return false;
                    }
                }

                case CxEditEmbeddingPart.Tail:
                {
                    string checkValue = string.Empty;
                    switch (_embedding.Type)
                    {
                        case RtfEmbeddingType.Hyperlink:
                            checkValue = "</a>";
                            break;
                        case RtfEmbeddingType.Object:
                            checkValue = "</obj>";
                            break;
                        case RtfEmbeddingType.Reference:
                        case RtfEmbeddingType.ReferenceTemplate:
                            checkValue = "</ref>";
                            break;
                        // Types with no closing tag listed here, such as the spec-position
                        // reference, cannot be ended by a hidden run, so the part returns to Body.
                        default:
                            _cxEditEmbeddingPart = CxEditEmbeddingPart.Body;
                            return false;
                    }

                    // The whole run text must equal the tag exactly. Extra spaces or other text
                    // keep the embedding open, and the run is replayed as ordinary hidden text.
                    if (embeddingText == checkValue)
                    {
                        // Visible text collected since the head is flushed into the embedding
                        // before it ends.
                        ProcessFragment(null);
                        _cxEditEmbeddingPart = CxEditEmbeddingPart.Unknown;
                        _needRemoveFollowingSpace = true;
                        OnEmbeddingEnd();
                        return true;
                    }
                    else
                    {
                        _cxEditEmbeddingPart = CxEditEmbeddingPart.Body;
                        return false;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Closes whichever embedding is open and resets both forms' tracking. It finalises an
        /// as-is writer into Value, as RTF if control text was written and as plain text otherwise.
        /// It then releases the fixed state, raises the end and clears the embedding.
        /// </summary>
        private void OnEmbeddingEnd()
        {
            _cxEditEmbeddingPart = CxEditEmbeddingPart.Unknown;
            _ttEmbeddingGroupLevel = -1;
            _ttEmbeddingPart = TTEmbeddingPart.Unknown;

            if (_embedding != null)
            {
                if (_embeddingWriter != null)
                {
                    _embeddingWriter.CloseCurrentParagraph();
                    _embeddingWriter.CloseDocument();

                    if (_embeddingWriter.ContainsControlText)
                    {
                        _embedding.Value = _embeddingWriter.RtfText;
                    }
                    else
                    {
                        _embedding.Value = _embeddingWriter.UnicodeText;
                    }
                }

                // The state is released before the end event, so State already shows the outer
                // formatting when subscribers run.
                UnfixState();
                OnElementEndOccured(RtfElementType.Embedding, _embedding);
                _embedding = null;
            }

            _embeddingValueBuffer.Clear();

            // Covers a start whose state was fixed without an embedding object being created, such
            // as a \mcembed group with no type word.
            if (_stateFixed || (_embeddingWriter != null))
            {
                UnfixState();
            }
        }
        #endregion

        #region Обработка скрытого текста
        /// <summary>
        /// A non-zero parameter hides text and zero shows it. This is reached for v inside
        /// group-form embeddings or during a rejected replay.
        /// </summary>
        private void Process_HiddenText(RtfControlWordOccurredEventArgs e)
        {
            SetTextHidden(e.Parameter != 0);
        }
        private void SetTextHidden(bool textHidden)
        {
            if (_state.TextFormat.TextHidden == textHidden)
            {
                return;
            }

            // Pending text is flushed under the old visibility. Text before \v is emitted visibly,
            // while the hidden part is dropped at its own flush unless HiddenTextAllowed is set.
            ProcessFragment(null);
            _state.TextFormat.TextHidden = textHidden;
        }
        #endregion

        #region Обработка однострочного и многострочного вывода
        /// <summary>
        /// Flushes pending text and raises one paragraph end. Calls made while already closed do
        /// nothing, and SingleLineOutput disables paragraph events entirely.
        /// </summary>
        private void CloseCurrentParagraph()
        {
            if (((_flags & RtfReaderFlags.SingleLineOutput) == RtfReaderFlags.None) && !_paragraphClosed)
            {
                ProcessFragment(null);
                OnElementEndOccured(RtfElementType.Paragraph, null);
                _paragraphClosed = true;
            }
        }
        /// <summary>
        /// Raises the begin for the paragraph after a closed one. It is called lazily from the next
        /// character or control word, so a paragraph end with nothing after it opens no new
        /// paragraph.
        /// </summary>
        private void OpenNewParagraph()
        {
            if (((_flags & RtfReaderFlags.SingleLineOutput) == RtfReaderFlags.None) && _paragraphClosed)
            {
                OnElementBeginOccured(RtfElementType.Paragraph, null);
                _paragraphClosed = false;
            }
        }
        #endregion

        #region Обработка декораций текста
        /// <summary>
        /// Maps decoration words to decorations according to the flags. With the default flags,
        /// which set only the swap, mcol gives Strikethrough, shad gives Shadow and strike gives
        /// Overline. With only CxFtEditInput set, mcol gives Shadow and strike stays Strikethrough.
        /// </summary>
        private void Process_TextDecoration(RtfControlWordOccurredEventArgs e)
        {
            switch (e.ControlWord)
            {
                // Надчеркнутый текст (слово TurboText)
                case "mcol":
                    if ((_flags & RtfReaderFlags.SwapOverlineAndStrikethrough) != RtfReaderFlags.None)
                    {
                        TurnTextDecorations(RtfTextDecorations.Strikethrough, e.Parameter != 0);
                    }
                    else if ((_flags & RtfReaderFlags.CxFtEditInput) != RtfReaderFlags.None)
                    {
                        TurnTextDecorations(RtfTextDecorations.Shadow, e.Parameter != 0);
                    }
                    else
                    {
                        TurnTextDecorations(RtfTextDecorations.Overline, e.Parameter != 0);
                    }
                    break;

                // Тень
                case "shad":
                    if ((_flags & RtfReaderFlags.CxFtEditOutput) != RtfReaderFlags.None)
                    {
                        if ((_flags & RtfReaderFlags.SwapOverlineAndStrikethrough) != RtfReaderFlags.None)
                        {
                            TurnTextDecorations(RtfTextDecorations.Strikethrough, e.Parameter != 0);
                        }
                        else
                        {
                            TurnTextDecorations(RtfTextDecorations.Overline, e.Parameter != 0);
                        }
                    }
                    else
                    {
                        TurnTextDecorations(RtfTextDecorations.Shadow, e.Parameter != 0);
                    }
                    break;
                    
                // Перечеркнутый текст (общее слово)
                case "strike":
                    if ((_flags & RtfReaderFlags.CxFtEditInput) != RtfReaderFlags.None)
                    {
                        if ((_flags & RtfReaderFlags.SwapOverlineAndStrikethrough) != RtfReaderFlags.None)
                        {
                            TurnTextDecorations(RtfTextDecorations.Shadow, e.Parameter != 0);
                        }
                        else
                        {
                            TurnTextDecorations(RtfTextDecorations.Strikethrough, e.Parameter != 0);
                        }
                    }
                    else
                    {
                        if ((_flags & RtfReaderFlags.SwapOverlineAndStrikethrough) != RtfReaderFlags.None)
                        {
                            TurnTextDecorations(RtfTextDecorations.Overline, e.Parameter != 0);
                        }
                        else
                        {
                            TurnTextDecorations(RtfTextDecorations.Strikethrough, e.Parameter != 0);
                        }
                    }
                    break;

                // Подчеркнутый текст
                case "ul":
                    TurnTextDecorations(RtfTextDecorations.Underline, e.Parameter != 0);
                    break;

                // Отмена подчеркивания
                case "ulnone":
                    TurnTextDecorations(RtfTextDecorations.Underline, false);
                    break;
            }
        }

        /// <summary>
        /// Turns decoration bits on or off, flushing pending text only when the state actually
        /// changes.
        /// </summary>
        private void TurnTextDecorations(RtfTextDecorations textDecorations, bool on)
        {
            // Если состояние зафиксировано, и мы хотим выключить декорации, то декорации зафиксированного состояния не выключаем
            if (!on && _stateFixed && ((_state.TextFormat.TextDecorations & ~textDecorations) != _fixedState.TextFormat.TextDecorations))
            {
                // Bits of the fixed snapshot stay on. With fixed Underline and state
                // Underline|Strikethrough, turning Underline off empties the request, which
                // returns below. Turning Strikethrough off proceeds unchanged, because the
                // remainder equals the snapshot.
                textDecorations = textDecorations & ~_fixedState.TextFormat.TextDecorations;
            }

            // Если требуется включить уже включенное
            if (on && ((_state.TextFormat.TextDecorations & textDecorations) == textDecorations))
            {
                return;
            }

            // Если требуется выключить уже выключенное
            if (!on && (((~_state.TextFormat.TextDecorations) & textDecorations) == textDecorations))
            {
                // An empty request counts as already off and returns here without flushing.
                return;
            }
        
            ProcessFragment(null);
            if (on)
            {
                _state.TextFormat.TextDecorations |= textDecorations;
            }
            else
            {
                _state.TextFormat.TextDecorations &= ~textDecorations;
            }
        }
        #endregion
    }
}
