/*
 * Builds an RTF document and a plain-text copy side by side. The writer moves from Unopened to
 * Opened through OpenDocument and to Closed through CloseDocument, and the write methods do
 * nothing unless it is Opened. Write first has _state flush formatting changes, then escapes each
 * character into CurrentBuffer, which is either the main buffer or the open embedding's buffer.
 * Each group raises a level count and saves formatting that closing it restores. CloseDocument
 * prepends the header with the color table collected through GetColorIndex, closes any open groups
 * and adds the final brace.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Pelvira.Text.Rtf;

namespace Pelvira.Text.Rtf
{
	public partial class RtfWriter
	{
		/// <summary>
		/// Selects the dialect; embeddings are written as hidden tags for CxEdit and as ignorable
		/// destination groups for TT.
		/// </summary>
		readonly RtfFormat						_format;
		/// <summary>
		/// CloseDocument writes this into the header as \mcfts followed by its integer value,
		/// unless it is Default.
		/// </summary>
		RtfFractionTextSize						_fractionTextSize;
		readonly RtfWriterState					_state;
		readonly List<RtfColor>					_colors;
		readonly RtfColorTable					_colorTable;
		int										_iGroupLevel;
		/// <summary>
		/// True when the buffer ends with a control word that has no delimiter. WriteText then puts
		/// a space before the next ASCII character, so writing "x" after a tab gives \tab x rather
		/// than \tabx.
		/// </summary>
		bool									_lastTextIsControlText;
		/// <summary>
		/// Set by groups and control words. A parameterized control word sets it only when its
		/// parameter differs from the default font size.
		/// </summary>
		bool									_containsControlText;
		readonly McStringBuilder				_rtfTextBuffer;
		/// <summary>
		/// Receives the raw non-service text plus paragraph line breaks, unescaped and regardless
		/// of which RTF buffer is current.
		/// </summary>
		readonly McStringBuilder				_unicodeTextBuffer;
		bool									_paragraphClosed;
		RtfWriterDocumentState					_documentState;
		RtfWriterContent						_content;

		public RtfWriter(RtfFormat format)
		{
			_format				= format;
			_state				= new RtfWriterState(this);
			_rtfTextBuffer		= new McStringBuilder();
			_unicodeTextBuffer	= new McStringBuilder();
			_colors				= new List<RtfColor>();
			_colorTable			= new RtfColorTable(_colors);
			_embeddingValueBuffer = new McStringBuilder();
		}

		public RtfFormat Format
		{
			get { return _format; }
		}

		public RtfFractionTextSize FractionTextSize
		{
			get { return _fractionTextSize; }
			set 
			{
				// Ignored after CloseDocument, since the header holding this value has already
				// been written.
				if (DocumentState != RtfWriterDocumentState.Closed)
				{
					_fractionTextSize = value; 
				}
			}
		}

		public RtfWriterDocumentState DocumentState
		{
			get { return _documentState; }
		}

		public RtfColorTable ColorTable
		{
			get { return _colorTable; }
		}

		public int GroupLevel
		{
			get { return _iGroupLevel; }
		}

		public RtfWriterState State
		{
			get { return _state; }
		}

		public Boolean ContainsControlText
		{
			get { return _containsControlText; }
		}

		public RtfWriterContent Content
		{
			get { return _content; }
		}

		public string RtfText
		{
			get { return _rtfTextBuffer.Text; }
		}

		public string UnicodeText
		{
			get { return _unicodeTextBuffer.Text; }
		}

		/// <summary>
		/// All RTF output goes through here, so anything written between BeginEmbedding and
		/// CloseEmbedding lands in the embedding buffer.
		/// </summary>
		McStringBuilder CurrentBuffer
		{
			get 
			{
				if (this._embedding != null)
				{
					return _embeddingValueBuffer;
				}

				return _rtfTextBuffer;
			}
		}
	
		public int BeginGroup()
		{
			return BeginGroup(null);
		}

		public int BeginGroup(string destination)
		{
			return BeginGroup(destination, false);
		}

		/// <summary>
		/// Fix runs before the brace so pending formatting is written outside the group, and
		/// SaveCurrent after it lets CloseGroup's RestorePrevious return to that formatting. For
		/// example, BeginGroup("mcid", true) writes {\*\mcid and returns the new level, while a
		/// null destination writes only the brace.
		/// </summary>
		public int BeginGroup(string destination, bool canBeIgnored)
		{
			if (DocumentState != RtfWriterDocumentState.Opened)
			{
				return -1;
			}

			_state.Fix();

			if (canBeIgnored)
			{
				CurrentBuffer.Append(@"{\*");
			}
            else 
            {
                CurrentBuffer.Append('{');
            }

            _lastTextIsControlText	= false;
            _containsControlText	= true;

            WriteControlWord(destination);

			_state.SaveCurrent();

			return ++_iGroupLevel;
		}

		/// <summary>
		/// Returns the remaining level, or -1 when the document isn't opened or no group is open;
		/// -1 is what ends CloseDocument's loop.
		/// </summary>
		public int CloseGroup()
		{
            if (DocumentState != RtfWriterDocumentState.Opened)
            {
                return -1;
            }

            if (GroupLevel > 0)
			{
                CurrentBuffer.Append('}');

                _lastTextIsControlText	= false;
                _containsControlText	= true;

                _state.RestorePrevious();

				return --_iGroupLevel;
			}

			return -1;
		}

        public Boolean OpenDocument()
        {
            if (DocumentState != RtfWriterDocumentState.Unopened)
            {
                return false;
            }

            SetDocumentState(RtfWriterDocumentState.Opened);
            return true;
        }

		public Boolean CloseDocument()
		{
			if (DocumentState != RtfWriterDocumentState.Opened)
            {
                return false;
            }

            // An open embedding is closed first so its buffered value is moved into the main
            // buffer before the header and braces are added.
            if (_embedding != null)
            {
                CloseEmbedding();
            }

            // The header is built last so the color table includes every color registered through
            // GetColorIndex during writing.
            var rtfHeader = new McStringBuilder();
            
			// add header
			rtfHeader.Append(@"{\rtf1\ansi\deff0{\fonttbl{\f0\fnil\fcharset0 CS Standard;}}");

			if (FractionTextSize != RtfFractionTextSize.Default)
			{
				rtfHeader.Append(@"\mcfts" + (int)FractionTextSize);
			}

			rtfHeader.Append("\r\n");
			// add color table
			if (ColorTable.Count > 0)
            {
                rtfHeader.Append(ColorTable.ToRtf());
				rtfHeader.Append("\r\n");
            }
            _rtfTextBuffer.Insert(0, rtfHeader.Text);

			while (CloseGroup() != -1) {};

			// Closes the \rtf1 group that the header opened.
			_rtfTextBuffer.Append('}');

			SetDocumentState(RtfWriterDocumentState.Closed);

            return true;
		}

		public void NewLine()
		{
			if (DocumentState != RtfWriterDocumentState.Opened)
			{
				return;
			}

			CurrentBuffer.Append("\r\n");
		}

		public void Write(string text)
		{
			Write(text, false);
		}
		
		public void Write(string text, Boolean service)
		{
			if (DocumentState != RtfWriterDocumentState.Opened)
			{
				return;
			}

			if (!String.IsNullOrEmpty(text))
			{
				_state.Fix();

				WriteText(text, service);

				_lastTextIsControlText = false;
			}
		}

		public void Write(Object obj)
		{
			Write(obj, false);
		}

		/// <summary>
		/// A Guid is written in its default hyphenated format, upper-cased; null writes nothing.
		/// </summary>
		public void Write(Object obj, Boolean service)
		{
			if (obj != null)
			{
				if (obj is Guid)
				{
					Write(((Guid)obj).ToString().ToUpper(), service);
				}
				else
				{
					Write(obj.ToString(), service);	
				}				
			}
		}

		/// <summary>
		/// A name ending in a space carries its own delimiter, so only then is the next ASCII
		/// character written without a space before it.
		/// </summary>
		public void WriteControlWord(string controlWordName)
		{
			if (DocumentState != RtfWriterDocumentState.Opened)
			{
				return;
			}

			if (!String.IsNullOrEmpty(controlWordName))
			{
				McStringBuilder currentBuffer = CurrentBuffer;

				currentBuffer.Append('\\');
				currentBuffer.Append(controlWordName);

				_lastTextIsControlText = (controlWordName[controlWordName.Length - 1] != ' ');
				_containsControlText = true;
			}
		}

		public void WriteControlWord(string controlWordName, short parameter)
		{
			WriteControlWord(controlWordName, (int)parameter);
		}

		/// <summary>
		/// For example, ("fs", 24) writes \fs24.
		/// </summary>
		public void WriteControlWord(string controlWordName, int parameter)
		{
			if (DocumentState != RtfWriterDocumentState.Opened)
			{
				return;
			}

			if (!String.IsNullOrEmpty(controlWordName))
			{
				McStringBuilder currentBuffer = CurrentBuffer;

				currentBuffer.Append('\\');
				currentBuffer.Append(controlWordName);
				currentBuffer.Append(parameter);

				_lastTextIsControlText = (controlWordName[controlWordName.Length - 1] != ' ');

				if (parameter != State.TextFormat._defaults.FontSize)
				{
					_containsControlText = true;
				}
			}
		}

		/// <summary>
		/// Flags accumulate with OR, and the combined value is returned.
		/// </summary>
		public RtfWriterContent AddContent(RtfWriterContent content)
		{
			return _content |= content;
		}


		void SetDocumentState(RtfWriterDocumentState documentState)
		{
			if (_documentState != documentState)
			{
				_documentState = documentState;
				State.SetDocumentState(documentState);
			}
		}

		
		/// <summary>
		/// Escapes text for RTF, and first copies non-service text unchanged to UnicodeText.
		/// </summary>
		void WriteText(String text, Boolean service)
		{
			if (DocumentState != RtfWriterDocumentState.Opened)
			{
				return;
			}

			if (String.IsNullOrEmpty(text))
			{
				return;
			}

			if (!service)
			{
				_unicodeTextBuffer.Append(text);
			}

			McStringBuilder currentBuffer = CurrentBuffer;

			// A \r\n pair becomes one \par, because a \n directly after \r is skipped. A lone \r
			// or \n also gives \par.
			bool skipNextLf = false;
			int length = text.Length;
			for (int i = 0; i < length; i++)
			{
				char c = text[i];
				if (skipNextLf)
				{
					skipNextLf = false;
					if (c == '\n')
					{
						continue;
					}
				}

				switch (c)
				{
					case '\\':
					case '{':
					case '}':
                        // Adds a backslash and falls through to the ASCII branch. The flag is
                        // cleared because the backslash itself delimits a preceding control word,
                        // so a { after \tab gives \tab\{.
                        currentBuffer.Append('\\');
						_lastTextIsControlText = false;
						break;

					case '\t':
                        currentBuffer.Append(@"\tab");
						_lastTextIsControlText = true;
						continue;

					case '\r':
                        currentBuffer.Append(@"\par");
						_lastTextIsControlText = true;
						skipNextLf = true;
						continue;

					case '\n':
                        currentBuffer.Append(@"\par");
						_lastTextIsControlText = true;
						continue;

					case '\xA0':
                        currentBuffer.Append(@"\~");
                        _lastTextIsControlText = false;
						continue;

					case '\x91':
                    case '•':
                        currentBuffer.Append(@"\bullet");
                        _lastTextIsControlText = true;
						continue;
				}

				if (c >= ' ' && c <= 127)
				{
					if (_lastTextIsControlText)
					{
                        currentBuffer.Append(' ');
					}

                    currentBuffer.Append(c);
					_lastTextIsControlText = false;
				}
				else
				{
                    currentBuffer.Append(@"\u");
                    currentBuffer.Append(((short)c).ToString(CultureInfo.InvariantCulture));
					currentBuffer.Append('?');
					_lastTextIsControlText = false;
				}
			}
		}

		/// <summary>
		/// Index 0 is reserved for RtfColor.Default, which is added on first use, and a repeated
		/// color returns its existing index. A first call with red gives the list [Default, red]
		/// and returns 1; red again returns 1.
		/// </summary>
		internal int GetColorIndex(RtfColor color)
		{
			if (_colors.Count == 0)
			{
				_colors.Add(RtfColor.Default);
			}

			int colorIndex = _colors.IndexOf(color);
			if (colorIndex == -1)
			{
				_colors.Add(color);
				colorIndex = _colors.Count - 1;
			}

			return colorIndex;
		}
	}
}
