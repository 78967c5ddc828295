/*
 * Writes embedded items such as hyperlinks, objects and references into the RTF output in one of
 * two dialects. BeginEmbedding opens an embedding by setting _embedding, which makes CurrentBuffer
 * send everything written afterwards into _embeddingValueBuffer. CloseEmbedding clears _embedding,
 * writes the embedding's properties and appends the buffered value around them: as hidden tag
 * markup for CxEdit, or as ignorable destination groups for TT. WriteEmbedding runs both steps
 * around a second RtfReader, which parses the embedding's value as RTF and replays its text and
 * paragraphs through this writer via the two event handlers. BeginEmbedding and WriteEmbedding
 * refuse a second embedding while one is open.
 */
using System;
using System.Collections.Generic;

namespace Pelvira.Text.Rtf
{
	partial class RtfWriter
	{
		/// <summary>
		/// Embedding opened by BeginEmbedding and not yet closed, otherwise null. While it is set,
		/// CurrentBuffer returns _embeddingValueBuffer, so the value's RTF collects there and not
		/// in the main buffer.
		/// </summary>
		RtfEmbedding			_embedding;
		/// <summary>
		/// Holds the RTF written while an embedding is open. CloseEmbedding appends its text to the
		/// main buffer at the right point and then clears it.
		/// </summary>
		readonly McStringBuilder	_embeddingValueBuffer;

		/// <summary>
		/// Per-reader state, kept in RtfReader.Tag so the shared handlers can find it.
		/// </summary>
		class EmbeddingReaderData
		{
			/// <summary>
			/// Set when a paragraph has ended but its \par has not been written yet. The break is
			/// written only if more text or another paragraph follows.
			/// </summary>
			public bool NeedCloseCurrentParagraph;
		}

		/// <summary>
		/// Paragraph ends are deferred by one step. Take a value with paragraphs "A" and "B". The
		/// start of A begins a paragraph, A is written, and the end of A only sets the flag. The
		/// start of B sees the flag, writes \par and begins again. B is written, then the end of B
		/// sets the flag and nothing follows, so no trailing \par is emitted.
		/// </summary>
		void EmbeddingReader_ElementOccurred(object sender, RtfElementOccuredEventArgs e)
		{
			var reader = (RtfReader)sender;
			var readerData = (EmbeddingReaderData)reader.Tag;

			switch (e.ElementType)
			{
				case RtfElementType.Paragraph:
					if (e.ElementEnd)
					{
						// A second end while one is pending writes the earlier break now and
						// leaves the flag set, so one break stays deferred.
						if (readerData.NeedCloseCurrentParagraph)
						{
							CloseCurrentParagraph();
						}
						else
						{
							readerData.NeedCloseCurrentParagraph = true;
						}
					}
					else
					{
						if (readerData.NeedCloseCurrentParagraph)
						{
							CloseCurrentParagraph();
							readerData.NeedCloseCurrentParagraph = false;
						}

						BeginNewParagraph();
					}
					break;
			}
		}

		void EmbeddingReader_TextFragmentOccurred(object sender, RtfTextFragmentOccurredEventArgs e)
		{
			var reader = (RtfReader)sender;
			var readerData = (EmbeddingReaderData)reader.Tag;

			// Text after a deferred end flushes the pending \par first, so the break falls between
			// the two texts.
			if (readerData.NeedCloseCurrentParagraph)
			{
				CloseCurrentParagraph();
				readerData.NeedCloseCurrentParagraph = false;
			}

			// Hands the reader's formatting and feature mask to the writer state before the text
			// is written. Write then calls _state.Fix before escaping the text.
			_state.Set(reader.State, reader.Features);
			Write(e.Text);
		}

		/// <summary>
		/// Returns false when the document isn't open, when an embedding is already open, when
		/// embedding is null, or when BeginEmbedding refuses. Otherwise it returns CloseEmbedding's
		/// result.
		/// </summary>
		public Boolean WriteEmbedding(RtfEmbedding embedding)
		{
			if (DocumentState != RtfWriterDocumentState.Opened)
			{
				return false;
			}

			if (_embedding != null || embedding == null)
            {
                return false;
            }

			try
			{
				// Pending formatting is written to the outer buffer and then saved.
				// RestorePrevious in the finally block pairs with this SaveCurrent, the same way
				// CloseGroup pairs with BeginGroup, so it also runs on an early return or an
				// exception.
				_state.Fix();
				_state.SaveCurrent();
				_state.Purge();

				if (!BeginEmbedding(embedding))
				{
					return false;
				}

				// The reader parses the value as RTF and reports paragraphs and text fragments to
				// the handlers above, which write through this writer. Because _embedding is set
				// by now, that output goes to _embeddingValueBuffer.
				var reader	= RtfReader.ForString(embedding.Value);
				reader.Features		= RtfFeatures.All;
                reader.Flags		= RtfReaderFlags.None;
                // Tag carries the deferred-paragraph flag that the handlers read back.
                reader.Tag			= new EmbeddingReaderData();

				reader.TextFragmentOccurred 
					+= new EventHandler<RtfTextFragmentOccurredEventArgs>(EmbeddingReader_TextFragmentOccurred);

				reader.ElementOccurred 
					+= new EventHandler<RtfElementOccuredEventArgs>(EmbeddingReader_ElementOccurred);

				reader.Start();

				// Returns formatting to the defaults and writes the needed control words while
				// still inside the embedding buffer, before CloseEmbedding moves that buffer out.
				_state.Set(_state.Defaults, RtfFeatures.All);
				_state.Fix();

				return CloseEmbedding();
			}
			finally
			{
				_state.RestorePrevious();
			}
		}

		/// <summary>
		/// For a format other than CxEdit or TT, returns true without writing anything and without
		/// setting _embedding.
		/// </summary>
		public Boolean BeginEmbedding(RtfEmbedding embedding)
		{
			if (DocumentState != RtfWriterDocumentState.Opened)
			{
				return false;
			}

			if (_embedding != null || embedding == null)
			{
				return false;
			}

			// For CxEdit the value is buffered and later wrapped in hidden "<tag>" markup. The leading
			// space is service text, so it never reaches the plain copy.
			if (Format == RtfFormat.CxEdit)
			{
				// Setting _lastTextIsControlText after Write makes WriteText put a space before
				// the first ASCII character written into the value buffer.
				Write(" ", true);
                _embedding = embedding;
                _lastTextIsControlText = true;
			}
			else if (Format == RtfFormat.TT)
			{
				// Order matters here. The mcembed group and the type word go to the main buffer,
				// and the mcval group opens only after _embedding is set, so "{\mcval" lands in
				// the value buffer. A type not listed below, such as ReferenceTemplate, writes no
				// type word.
				BeginGroup(@"mcembed");

				switch (embedding.Type)
				{
					case RtfEmbeddingType.Hyperlink:
						WriteControlWord(@"mchref");
						break;

					case RtfEmbeddingType.Object:
						WriteControlWord(@"mcobj");
						break;

					case RtfEmbeddingType.Reference:
						WriteControlWord(@"mcref");
						break;

					case RtfEmbeddingType.SpecPositionReference:
						WriteControlWord(@"mcspcref");
						break;
				}
	
				_embedding = embedding;
                		
                BeginGroup(@"mcval");
			}

			return true;
		}

		/// <summary>
		/// Returns false when no embedding is open, for a type the dialect has no branch for, and
		/// for any other format. Only completed tag or group output records
		/// RtfWriterContent.Embeddings.
		/// </summary>
		public Boolean CloseEmbedding()
		{
			if (DocumentState != RtfWriterDocumentState.Opened)
			{
				return false;
			}

            if (_embedding == null)
            {
                return false;
            }

            var embedding = _embedding;
            var type = _embedding.Type;
           

            if (Format == RtfFormat.CxEdit)
            {
                // Cleared first so the tag and property text below go to the main buffer, not the
                // value buffer.
                _embedding = null;
                string tagName = null;
                List<KeyValuePair<string, object>> properties = null;

                if (type == RtfEmbeddingType.Hyperlink)
                {
                    tagName = "a";
                    var hyperlink = (RtfEmbeddedHyperlink)embedding;
                    var address = hyperlink.Address ?? string.Empty;
                    properties = new List<KeyValuePair<string, object>>
                                     {
                                         new KeyValuePair<string, object>("href", address)
                                     };
                }
                else if (type == RtfEmbeddingType.Object)
                {
                    tagName = "obj";
                    var obj = (RtfEmbeddedObject)embedding;

                    properties = new List<KeyValuePair<string, object>>();

                    var classId = obj.ClassId;
                    if (classId != Guid.Empty)
                    {
                        // The "B" format wraps the GUID in braces, and Write escapes them, so the
                        // attribute reads class="\{...\}".
                        var classIdString = classId.ToString("B").ToUpper();
                        properties.Add(new KeyValuePair<string, object>("class", classIdString));
                    }

                    var stream = obj.EncodedStream ?? string.Empty;
                    properties.Add(new KeyValuePair<string, object>("stream", stream));

                    if (obj.StyleOverridden)
                    {
                        properties.Add(new KeyValuePair<string, object>("style", "-1"));
                    }

                    // Inscribed wins over alignment, so zoom and vert are never both written here.
                    // Bottom, or any alignment other than Top or Center, adds no vert.
                    if (obj.Inscribed)
                    {
                        properties.Add(new KeyValuePair<string, object>("zoom", "-1"));
                    }
                    else if (obj.VerticalAlignment == VerticalAlignment.Top)
                    {
                        properties.Add(new KeyValuePair<string, object>("vert", "top"));
                    }
                    else if (obj.VerticalAlignment == VerticalAlignment.Center)
                    {
                        properties.Add(new KeyValuePair<string, object>("vert", "center"));
                    }
                }
                else if (type == RtfEmbeddingType.Reference)
                {
                    tagName = "ref";
                    var reference = (RtfEmbeddedReference)embedding;
                    properties = new List<KeyValuePair<string, object>>
                                     {
                                         new KeyValuePair<string, object>("id", reference.Id)
                                     };
                }
                else if (type == RtfEmbeddingType.SpecPositionReference)
                {
                    // This type gets no tag in CxEdit; its value is passed through as is.
                    _rtfTextBuffer.Append(_embeddingValueBuffer.Text);
                    // Returns true before AddContent, so Content gains no Embeddings flag for this
                    // type.
                    _embeddingValueBuffer.Clear();
                    return true;
                }
                else if (type == RtfEmbeddingType.ReferenceTemplate)
                {
                    tagName = "ref";
                    var refTemplate = (RtfEmbeddedReferenceTemplate)embedding;
                    properties = new List<KeyValuePair<string, object>>
                                     {
                                        new KeyValuePair<string, object>("type", refTemplate.PropertyType),
                                        new KeyValuePair<string, object>("name", refTemplate.PropertyName),
                                        new KeyValuePair<string, object>("formula", refTemplate.Formula)
                                     };
                    // Class takes priority over node. Whichever applies is inserted first, so it
                    // comes before type, name and formula.
                    if (refTemplate.ClassId != Guid.Empty)
                    {
                        properties.Insert(0, new KeyValuePair<string, object>("class", refTemplate.ClassId.ToString("B").ToUpper()));
                    }
                    else if (refTemplate.NodeId != Guid.Empty)
                    {
                        properties.Insert(0, new KeyValuePair<string, object>("node", refTemplate.NodeId.ToString("B").ToUpper()));
                    }
                }
                else
                {
                    // For an unhandled type the buffered value is written as ordinary text instead
                    // of markup: its RTF is escaped, it is also copied to UnicodeText, and false
                    // is returned.
                    Write(_embeddingValueBuffer.Text);
                    _embeddingValueBuffer.Clear();
                    return false;
                }

                // For a hyperlink with value V the result is \v\embo\impr <a
                // href="address">\v0\embo0V\v\embo </a>\v0\embo0\impr0 followed by a text space.
                // Only the tag text sits under \v.
                _rtfTextBuffer.Append(@"\v\embo\impr ");

                _rtfTextBuffer.Append('<');
                _rtfTextBuffer.Append(tagName);
                // The tag text was appended directly, so the flag is reset to keep Write from
                // inserting a space before each property value.
                _lastTextIsControlText = false;


                foreach (var property in properties)
                {
                    _rtfTextBuffer.Append(' ');
                    _rtfTextBuffer.Append(property.Key);
                    _rtfTextBuffer.Append("=\"");
                    // Values go through Write as service text, so they are escaped into the main
                    // buffer but kept out of UnicodeText.
                    Write(property.Value, true);
                    _rtfTextBuffer.Append('"');
                }

                _rtfTextBuffer.Append(">\\v0\\embo0");

                _rtfTextBuffer.Append(_embeddingValueBuffer.Text);
                _embeddingValueBuffer.Clear();

                _rtfTextBuffer.Append(@"\v\embo ");
                _rtfTextBuffer.Append("</");
                _rtfTextBuffer.Append(tagName);
                _rtfTextBuffer.Append('>');
                // The first of the two spaces ends the \impr0 control word; the second remains as
                // a text space.
                _rtfTextBuffer.Append(@"\v0\embo0\impr0  ");

                _lastTextIsControlText = false;
                _containsControlText = true;
            }
            else if (Format == RtfFormat.TT)
            {
                // Runs while _embedding is still set, so this brace closes the mcval group inside
                // the value buffer.
                CloseGroup();

                // From here on, output goes to the main buffer again. The property groups below
                // are written before the buffered value is appended, giving
                // {\mcembed\mchref{\*\mcaddress ...}{\mcval ...}}.
                _embedding = null;

                if (type == RtfEmbeddingType.Hyperlink)
                {
                    var hyperlink = (RtfEmbeddedHyperlink)embedding;
                    string address = hyperlink.Address;
                    if (!string.IsNullOrEmpty(address))
                    {
                        BeginGroup("mcaddress", true);
                        Write(address, true);
                        CloseGroup();
                    }
                }
                else if (type == RtfEmbeddingType.Object)
                {
                    var obj = (RtfEmbeddedObject)embedding;

                    var classId = obj.ClassId;
                    if (classId != Guid.Empty)
                    {
                        BeginGroup("mcclass", true);
                        Write(classId, true);
                        CloseGroup();
                    }

                    var stream = obj.EncodedStream;
                    if (!string.IsNullOrEmpty(stream))
                    {
                        BeginGroup("mcstream", true);
                        Write(stream, true);
                        CloseGroup();
                    }

                    bool styleOverridden = obj.StyleOverridden;
                    if (styleOverridden)
                    {
                        BeginGroup("mcstyle", true);
                        Write("-1", true);
                        CloseGroup();
                    }

                    var verticalAlignment = obj.VerticalAlignment;
                    // Any alignment other than Bottom gets an mcvert group, left empty for a value
                    // other than Top or Center. Unlike the CxEdit branch, mczoom is written in
                    // addition, not instead.
                    if (verticalAlignment != VerticalAlignment.Bottom)
                    {
                        BeginGroup("mcvert", true);

                        if (verticalAlignment == VerticalAlignment.Top)
                        {
                            Write("top", true);
                        }
                        else if (verticalAlignment == VerticalAlignment.Center)
                        {
                            Write("center", true);
                        }

                        CloseGroup();
                    }

                    bool inscribed = obj.Inscribed;
                    if (inscribed)
                    {
                        BeginGroup("mczoom", true);
                        Write("-1", true);
                        CloseGroup();
                    }
                }
                else if (type == RtfEmbeddingType.Reference)
                {
                    var reference = (RtfEmbeddedReference)embedding;
                    BeginGroup("mcid", true);
                    Write(reference.Id, true);
                    CloseGroup();
                }
                else if (type == RtfEmbeddingType.SpecPositionReference)
                {
                    var reference = (RtfEmbeddedSpecPositionReference)embedding;
                    BeginGroup("mcobj", true);
                    Write(reference.SpecLeaderId, true);
                    CloseGroup();

                    BeginGroup("mcspec", true);
                    Write(reference.SpecObjectId, true);
                    CloseGroup();

                    BeginGroup("mcrecord", true);
                    Write(reference.RecordId, true);
                    CloseGroup();

                    BeginGroup("mcpos", true);
                    Write(reference.Position, true);
                    CloseGroup();

                    var zone = reference.Zone;
                    if (!string.IsNullOrEmpty(zone))
                    {
                        BeginGroup("mczone", true);
                        Write(zone, true);
                        CloseGroup();
                    }
                }
                else
                {
                    // With _embedding already null, this writes the value as escaped ordinary text
                    // and then closes the mcembed group.
                    Write(_embeddingValueBuffer.Text);
                    _embeddingValueBuffer.Clear();
                    CloseGroup();
                    return false;
                }


                // The buffered value, already closed as {\mcval ...}, follows the property groups,
                // and the final CloseGroup closes mcembed.
                _rtfTextBuffer.Append(_embeddingValueBuffer.Text);
                _embeddingValueBuffer.Clear();

                CloseGroup();
            }
            else
			{
				return false;
			}

			AddContent(RtfWriterContent.Embeddings);

			return true;
		}
	}
}
