using System;
using System.IO;


namespace Pelvira.Text.Rtf
{
    /// <summary>
    /// Provides an RTF to Unicode or RTF to RTF filter.
    /// </summary>
    public sealed partial class RtfFilter : IDisposable
    {
        /// <summary>
        /// By default overline and strikethrough are swapped. Assigning Flags replaces this
        /// default, so callers who set Flags must include the flag themselves if they still want
        /// the swap.
        /// </summary>
        private RtfReaderFlags _flags = RtfReaderFlags.SwapOverlineAndStrikethrough;
        private RtfFeatures _features;
        private RtfFormat _format;
        private TextReader _source;
        private RtfFractionTextSize? _fractionTextSize = null;

        public RtfReader _rtfReader;
        public RtfWriter _rtfWriter;

        private bool _containsControlText;
        private RtfWriterContent _content;
        private string _rtfText;
        private string _unicodeText;
        private bool _ignoreTextFragments;
        private bool _disposed;

        /// <summary>
        /// This is read only when Execute starts, so changing it during a run has no effect.
        /// </summary>
        private int _defaultFontSize = RtfTextFormat.Default.FontSize;


        /// <summary>
        /// Initializes a new <see cref="RtfFilter"/> instance.
        /// </summary>
        public RtfFilter()
        {
            _rtfText = string.Empty;
            _unicodeText = string.Empty;
        }


        /// <summary>
        /// Gets or sets font and paragraph features recognized by the RTF filter.
        /// </summary>
        public RtfFeatures Features
        {
            get { return _features; }
            set { _features = value; }
        }

        /// <summary>
        /// Gets or sets additional input/output flags recognized by the RTF filter.
        /// </summary>
        public RtfReaderFlags Flags
        {
            get { return _flags; }
            set { _flags = value; }
        }

        /// <summary>
        /// Gets or sets the method used for generation of the filtering output.
        /// </summary>
        public RtfFormat Format
        {
            get { return _format; }
            set { _format = value; }
        }

        /// <summary>
        /// Gets or sets the text input.
        /// </summary>
        /// <remarks>
        /// <para>
        /// (the <see cref="RtfFilter"/> instance takes ownership of the specified instance and disposes it when the filter is disposed)
        /// </para>
        /// </remarks>
        public System.IO.TextReader Source
        {
            get { return _source; }
            set { _source = value; }
        }

        /// <summary>
        /// Gets or sets a default font size, which will be used by filtering when font size is not specified with the input RTF.
        /// </summary>
        public int DefaultFontSize
        {
            get { return _defaultFontSize; }
            set { _defaultFontSize = value; }
        }

        /// <summary>
        /// Gets or sets a style of fraction text size. If no value is set, the style detected by the reader is used and stored.
        /// </summary>
        public RtfFractionTextSize? FractionTextSize
        {
            get { return _fractionTextSize; }
            set { _fractionTextSize = value; }
        }

        /// <summary>
        /// Gets or sets an object associated with the <see cref="RtfFilter"/> instance.
        /// </summary>
        public object Tag
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the callback function for output formatting and copying of embedded references.
        /// </summary>
        public RtfEmbeddedReferenceCopyCallback EmbeddedReferenceCopyCallback
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the callback function for updating embedded references.<br/>
        /// (the filter class engine calls this function only when <see cref="RtfReaderFlags.EmbeddingAsIs"/> is specified)
        /// </summary>
        public RtfEmbeddedReferenceUpdateCallback EmbeddedReferenceUpdateCallback
        {
            get;
            set;
        }


        /// <summary>
        /// Returns a value indicating whether the accumulated output contains control text (flags, indices and embedded references).
        /// </summary>
        public bool ContainsControlText
        {
            get { return _containsControlText; }
        }

        /// <summary>
        /// Returns an instance of <see cref="RtfWriterContent"/>, which denotes the content of the accumulated output.
        /// </summary>
        public RtfWriterContent Content
        {
            get { return _content; }
        }

        /// <summary>
        /// Returns the accumulated output text in RTF format.
        /// </summary>
        public string RtfText
        {
            get { return _rtfText; }
        }

        /// <summary>
        /// Returns the accumulated output text in Unicode format.
        /// </summary>
        public string UnicodeText
        {
            get { return _unicodeText; }
        }


        /// <summary>
        /// Assigns a source string to the <see cref="RtfFilter"/> instance.
        /// </summary>
        /// <param name="text">The RTF string to be filtered.</param>
        /// <remarks>
        /// <para>
        /// The <see cref="RtfFilter"/> instance takes ownership of the input reader and disposes it when <see cref="Dispose"/> is called.
        /// </para>
        /// </remarks>
        public void SetSourceText(string text)
        {
          // Replaces Source without disposing the previous reader. Only the reader held at Dispose
          // time is released.
          this.Source = new StringReader(
            !string.IsNullOrEmpty(text)
            ? text
            : string.Empty);
        }
        /// <summary>
        /// Executes RTF to Unicode or RTF to RTF processing.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The properties <see cref="Format"/> and <see cref="Source"/> must be assigned to before <see cref="Execute"/> is called.<br/>
        /// The others are optional and are to be used as needed.
        /// </para>
        /// </remarks>
        public void Execute()
        {
            // Source must be assigned before this point, because the reader is built directly from
            // it.
            _rtfReader = new RtfReader(Source);

            _rtfReader.Features = Features;
            _rtfReader.Flags = Flags;

            _rtfReader.TextFragmentOccurred += new EventHandler<RtfTextFragmentOccurredEventArgs>(RtfReader_TextFragmentOccurred);
            _rtfReader.ElementOccurred += new EventHandler<RtfElementOccuredEventArgs>(RtfReader_ElementOccurred);
            _rtfReader.Stop += new EventHandler(RtfReader_ParsingFinished);

            _rtfWriter = new RtfWriter(Format);

            // The font size has to be set before OpenDocument, so text without an explicit size
            // falls back to DefaultFontSize.
            _rtfWriter.State.TextFormat.FontSize = DefaultFontSize;

            // When OpenDocument returns false, parsing is skipped and the result properties keep
            // their earlier values, which are empty strings on a new instance.
            if (_rtfWriter.OpenDocument())
            {
                // Parsing is synchronous. The handlers below run during this call, and the Stop
                // handler closes the document before the results are copied out.
                _rtfReader.Start();

                _containsControlText = _rtfWriter.ContainsControlText;
                _content = _rtfWriter.Content;
                _rtfText = _rtfWriter.RtfText;
                _unicodeText = _rtfWriter.UnicodeText;
            }

            // The reader is disposed and both fields are cleared. The reader keeps subscriptions
            // to this instance's handlers, so the same filter can run Execute again with fresh
            // objects.
            _rtfReader.Dispose();
            _rtfReader = null;

            _rtfWriter = null;
        }


        private void RtfReader_TextFragmentOccurred(object sender, RtfTextFragmentOccurredEventArgs e)
        {
            // Fragments are dropped while an embedded reference is being read in CxFtEditOutput
            // mode, so the reference's own text never reaches the output.
            if (!_ignoreTextFragments)
            {
                // Formatting is copied from the reader before each write, so every fragment
                // carries the formatting that is current at that point.
                _rtfWriter.State.Set(_rtfReader.State, _features);
                _rtfWriter.Write(e.Text);
            }
        }

        private void RtfReader_ElementOccurred(object sender, RtfElementOccuredEventArgs e)
        {
            switch (e.ElementType)
            {
                case RtfElementType.Embedding:
                {
                    if (e.ElementEnd)
                    {
                        RtfEmbedding embedding = (RtfEmbedding)e.Data;

                        // Embeddings are written whole at their end in two cases: when
                        // EmbeddingAsIs is set, or when CxFtEditOutput is set and the embedding is
                        // a reference. Every other embedding was opened at its start and is only
                        // closed here.
                        if ((_flags & RtfReaderFlags.EmbeddingAsIs) != 0 || ((_flags & RtfReaderFlags.CxFtEditOutput) != 0 && embedding is RtfEmbeddedReference))
                        {
                            if (EmbeddedReferenceUpdateCallback != null && embedding is RtfEmbeddedReference)
                            {
                                EmbeddedReferenceUpdateCallback(this, (RtfEmbeddedReference)embedding);
                            }

                            // Suppression ends here, in step with the start branch that turned it
                            // on for CxFtEditOutput references.
                            _ignoreTextFragments = false;

                            _rtfWriter.State.Set(_rtfReader.State, _features);
                            _rtfWriter.WriteEmbedding(embedding);
                        }
                        else
                        {
                            _rtfWriter.CloseEmbedding();
                        }
                    }
                    else
                    {
                        _rtfWriter.State.Set(_rtfReader.State, _features);

                        RtfEmbedding embedding = (RtfEmbedding)e.Data;

                        // In CxFtEditOutput mode a reference is written at its end, so its inner
                        // text is suppressed until then.
                        if ((_flags & RtfReaderFlags.CxFtEditOutput) != 0 && embedding is RtfEmbeddedReference)
                        {
                            _ignoreTextFragments = true;
                        }
                        else if (!(embedding is RtfEmbeddedReference) || (EmbeddedReferenceCopyCallback == null || EmbeddedReferenceCopyCallback(this, (RtfEmbeddedReference)embedding)))
                        {
                            _rtfWriter.BeginEmbedding(e.Data as RtfEmbedding);
                        }
                    }

                    break;
                }

                case RtfElementType.Paragraph:
                {
                    // Paragraph boundaries inside a suppressed reference are dropped together with
                    // its text.
                    if (!_ignoreTextFragments)
                    {
                        if (e.ElementEnd)
                        {
                            _rtfWriter.CloseCurrentParagraph();
                        }
                        else
                        {
                            _rtfWriter.BeginNewParagraph();
                        }
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// An explicitly set FractionTextSize takes priority. Otherwise the size detected by the
        /// reader is used and stored, so later runs reuse it instead of detecting it again.
        /// </summary>
        private void RtfReader_ParsingFinished(object sender, EventArgs e)
        {
            RtfFractionTextSize? size = FractionTextSize;

            if (size.HasValue)
            {
                _rtfWriter.FractionTextSize = size.Value;
            }
            else
            {
                RtfFractionTextSize s = _rtfReader.FractionTextSize;
                
                _rtfWriter.FractionTextSize = s;
                _fractionTextSize = s;
            }

            _rtfWriter.CloseDocument();
        }


        /// <summary>
        /// Disposes only the Source reader. The filter never sets its reader or writer fields to
        /// anything needing disposal after Execute returns.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                if (_source != null)
                {
                    _source.Dispose();
                }

                _disposed = true;
            }

            GC.SuppressFinalize(this);
        }
    }
}
