using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Linq;

namespace Pelvira.Text.Rtf
{
	/// <summary>
	/// Represents an RTF parser that can be used to process RTF files.
	/// </summary>
	public class RtfParser : IDisposable
	{
		#region TokenType enumeration

		/// <summary>
		/// Kind of token currently being accumulated; the main loop switches on it for every input
		/// character.
		/// </summary>
		private enum TokenType : int
		{
			Text = 0,
			ControlWordName,
			ControlWordParameter,
		}

		#endregion

		#region Class data

		/// <summary>
		/// Input must start with these characters (a 'u' is tolerated after the first two) or the
		/// whole source is reported as plain text with NotRtf.
		/// </summary>
		const string RtfSignature = @"{\rtf";
		const int TempBufferSize = 256;

		/// <summary>
		/// The dictionary that maps the RTF character set index to the code page of its corresponding encoding.
		/// </summary>
		static Dictionary<int, int> CharsetToCodepageMap = new Dictionary<int, int>()
		{
			{ 0, 1252 }, { 1, 0 }, { 2, 42 }, { 77, 10000 }, { 78, 10001 }, { 79, 10003 }, { 80, 10008 }, { 81, 10002 }, { 83, 10005 }, { 84, 10004 }, { 85, 10006 }, { 86, 10081 }, { 87, 10021 }, { 88, 10029 }, { 89, 10007 }, { 128, 932 }, { 129, 949 }, { 130, 1361 }, { 134, 936 }, { 136, 950 }, { 161, 1253 }, { 162, 1254 }, { 163, 1258 }, { 177, 1255 }, { 178, 1256 }, { 186, 1257 }, { 204, 1251 }, { 222, 874 }, { 238, 1250 }, { 254, 437 }, { 255, 850 }
		};

		/// <summary>
		/// Fallback used after the user table: symbols are expanded to text, listed destinations
		/// make the parser skip their whole group, "bin" skips binary data and "v" toggles hidden
		/// text.
		/// </summary>
		static RtfControlWordsTable DefaultControlWordsTable = new RtfControlWordsTable()
		{
			{ "{",				new RtfSymbolMetadata("{")			},
			{ "}",				new RtfSymbolMetadata("}")			},
			{ "\\",				new RtfSymbolMetadata("\\")			},
			{ "~",				new RtfSymbolMetadata("\x00A0")		},
			{ "-",				new RtfSymbolMetadata("-")			},
			{ "_",				new RtfSymbolMetadata("-")			},

			{ "bullet",			new RtfSymbolMetadata("•")			},
			{ "emdash",			new RtfSymbolMetadata("—")			},
			{ "endash",			new RtfSymbolMetadata("–")			},
			{ "emspace",		new RtfSymbolMetadata("\x2003")		},
			{ "enspace",		new RtfSymbolMetadata("\x2002")		},
			{ "qmspace",		new RtfSymbolMetadata("\x2005")		},
			{ "lquote",			new RtfSymbolMetadata("‘")			},
			{ "rquote",			new RtfSymbolMetadata("’")			},
			{ "ldblquote",		new RtfSymbolMetadata("“")			},
			{ "rdblquote",		new RtfSymbolMetadata("”")			},

			{ "line",			new RtfSymbolMetadata("\r\n")		},
			{ "par",			new RtfSymbolMetadata("\r\n")		},
			{ "sect",			new RtfSymbolMetadata("\r\n")		},
			{ "tab",			new RtfSymbolMetadata("\t")			},

			{ "bin",			RtfControlWordType.Value			},
			{ "v",				RtfControlWordType.Toggle			},

			{ "author",			RtfControlWordType.Destination		},
			{ "buptim",			RtfControlWordType.Destination		},
			{ "colortbl",		RtfControlWordType.Destination		},
			{ "comment",		RtfControlWordType.Destination		},
			{ "creatim",		RtfControlWordType.Destination		},
			{ "doccomm",		RtfControlWordType.Destination		},
			{ "fonttbl",		RtfControlWordType.Destination		},
			{ "footer",			RtfControlWordType.Destination		},
			{ "footerf",		RtfControlWordType.Destination		},
			{ "footerl",		RtfControlWordType.Destination		},
			{ "footerr",		RtfControlWordType.Destination		},
			{ "ftncn",			RtfControlWordType.Destination		},
			{ "ftnsep",			RtfControlWordType.Destination		},
			{ "ftnsepc",		RtfControlWordType.Destination		},
			{ "header",			RtfControlWordType.Destination		},
			{ "headerf",		RtfControlWordType.Destination		},
			{ "headerl",		RtfControlWordType.Destination		},
			{ "headerr",		RtfControlWordType.Destination		},
			{ "keywords",		RtfControlWordType.Destination		},
			{ "operator",		RtfControlWordType.Destination		},
			{ "pict",			RtfControlWordType.Destination		},
			{ "printim",		RtfControlWordType.Destination		},
			{ "revtim",			RtfControlWordType.Destination		},
			{ "rxe",			RtfControlWordType.Destination		},
			{ "stylesheet",		RtfControlWordType.Destination		},
			{ "subject",		RtfControlWordType.Destination		},
			{ "tc",				RtfControlWordType.Destination		},
			{ "title",			RtfControlWordType.Destination		},
			{ "txe",			RtfControlWordType.Destination		},
			{ "xe",				RtfControlWordType.Destination		},
		};

		#endregion

		#region Class members

		/// <summary>
		/// Set by "\*" and cleared when a later control word is recognised; if the word is unknown
		/// to both tables, the current group is skipped instead.
		/// </summary>
		private bool _maySkipGroup;
		private TextReader _source;

		private RtfParserState _state = RtfParserState.Default;
		private bool _formatVerified;
		private int _rtfSignaturePosition;
		/// <summary>
		/// Holds the state of each enclosing group, so a closing brace restores formatting and skip
		/// flags; the outermost group pushes nothing.
		/// </summary>
		private readonly Stack<RtfParserState> _previousStates = new Stack<RtfParserState>();

		private char _c;
		/// <summary>
		/// Starts at -1 so the document's opening brace brings it to 0 and its matching closing
		/// brace back to -1, which ends parsing.
		/// </summary>
		private int _iGroupLevel = -1;
		private bool _ignoreAnyText;
		private bool _ignoreHiddenText;
		/// <summary>
		/// False when the current character ended a control word and must be handled again as the
		/// next token.
		/// </summary>
		private bool _readNextChar = true;
		/// <summary>
		/// Starts at -1, so the first reported character has index 0 because the pre-increment
		/// passes the new value.
		/// </summary>
		private int _characterIndex = -1;

		private readonly StringBuilder _controlWordNameBuffer = new StringBuilder(32);
		private readonly StringBuilder _controlWordParameterBuffer = new StringBuilder(16);
		private TokenType _tokenType;
		private bool _hexDataOccurred;
		private int _hexData;
		/// <summary>
		/// Hex digits still expected for a "\'" escape; it counts down from 2 and the byte is
		/// emitted when it passes 1.
		/// </summary>
		private int _nNibbles;
		/// <summary>
		/// Bytes of "\bin" data still unread; the Read and Skip methods never consume more than
		/// this.
		/// </summary>
		private int _nBytesToSkip;
		private int _nCharsToSkip;

		private readonly Dictionary<int, Encoding> _fontTable = new Dictionary<int, Encoding>();
		private bool _parsingFontTable;
		/// <summary>
		/// Group level at which "fonttbl" appeared; font-table mode ends once a closing brace drops
		/// below it.
		/// </summary>
		private int _iFontTableGroupLevel;
		private Encoding _defaultEncoding = Encoding.Default;
		/// <summary>
		/// Set when the default table skipped the font table; from then on, characters met during
		/// font-table parsing are dropped.
		/// </summary>
		private bool _fontTableSkipped;

		private bool _suspended;
		private RtfParserStopReason _stopReason;
		private bool _disposed;

		private RtfControlWordsTable _controlWordsTable;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="RtfParser"/> class which uses the specified <see cref="TextReader"/> as the source RTF stream.
		/// </summary>
		public RtfParser(TextReader source)
		{
			_source = source;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the number of bytes left to be read from the raw <see cref="TextReader"/> stream.
		/// The value of this property can be used to get raw binary data in <see cref="CharacterOccured"/> event handler,
		/// after <see cref="RtfControlWordNames.Bin"/> control word occurred.
		/// </summary>
		public int BytesToRead
		{
			get { return _nBytesToSkip; }
		}

		/// <summary>
		/// Gets or sets the <see cref="RtfControlWordsTable"/> object used to parse RTF.
		/// </summary>
		public RtfControlWordsTable ControlWordsTable
		{
			get { return _controlWordsTable; }
			set { _controlWordsTable = value; }
		}

		/// <summary>
		/// Gets the current group level, zero-based.
		/// </summary>
		public int GroupLevel
		{
			get { return _iGroupLevel; }
		}

		/// <summary>
		/// Gets a value indicating whether this parser has been suspended.
		/// You can call <see cref="Suspend"/> method to suspend the parser.
		/// </summary>
		public bool IsSuspended
		{
			get { return _suspended; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the parser must completely ignore text somewhere in RTF input.
		/// </summary>
		public bool MustIgnoreText
		{
			get { return _ignoreAnyText; }
			set { _ignoreAnyText = value; }
		}

		/// <summary>
		/// Gets the reason that makes this parser stop processing the source RTF text.
		/// </summary>
		public RtfParserStopReason StopReason
		{
			get { return _stopReason; }
		}

		/// <summary>
		/// Gets the source <see cref="TextReader"/> object specified in constructor.
		/// </summary>
		public TextReader Source
		{
			get { return _source; }
		}

		/// <summary>
		/// Gets or sets user data.
		/// </summary>
		public object Tag { get; set; }

		#endregion

		#region Events

		public event EventHandler<RtfCharacterOccuredEventArgs> CharacterOccured;

		private void RaiseCharacterOccuredEvent(RtfCharacterOccuredEventArgs args)
		{
			if (CharacterOccured != null)
				CharacterOccured(this, args);
		}

		protected virtual void OnCharacterOccured(RtfCharacterOccuredEventArgs e)
		{
		}

		public event EventHandler<RtfControlWordOccurredEventArgs> ControlWordOccurred;

		private void RaiseControlWordOccurredEvent(RtfControlWordOccurredEventArgs args)
		{
			if (ControlWordOccurred != null)
				ControlWordOccurred(this, args);
		}

		protected virtual void OnControlWordOccurred(RtfControlWordOccurredEventArgs e)
		{
		}

		public event EventHandler EnterGroup;

		private void RaiseEnterGroupEvent()
		{
			if (EnterGroup != null)
				EnterGroup(this, EventArgs.Empty);
		}

		protected virtual void OnEnterGroup()
		{
		}

		public event EventHandler ExitGroup;

		private void RaiseExitGroupEvent()
		{
			if (ExitGroup != null)
				ExitGroup(this, EventArgs.Empty);
		}

		protected virtual void OnExitGroup()
		{
		}

		public event EventHandler Stop;

		private void RaiseStopEvent()
		{
			if (Stop != null)
				Stop(this, EventArgs.Empty);
		}

		protected virtual void OnStop()
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Creates an instance of the RTF parser initialized with the specified source string.
		/// </summary>
		/// <param name="text">The RTF source text.</param>
		/// <returns>An instance of the RTF parser.</returns>
		public static RtfParser ForString(string text)
		{
			try
			{
				var sr = new StringReader(text);
				return new RtfParser(sr);
			}
			catch (Exception)
			{
			}


			return null;
		}

		/// <summary>
		/// Creates an instance of the RTF parser initialized with the source text from the specified file.
		/// </summary>
		/// <param name="path">The path to a RTF source file.</param>
		/// <returns>An instance of the RTF parser.</returns>
		public static RtfParser ForFile(string path)
		{
			try
			{
				var sr = new StreamReader(path);
				return new RtfParser(sr);
			}
			catch (Exception)
			{
			}


			return null;
		}

		private static Encoding GetEncoding(int codePage)
		{
			Encoding result;

			try
			{
				result = Encoding.GetEncoding(codePage);
			}
			catch
			{
				result = Encoding.Default;
			}

			return result;
		}

		#endregion

		#region IDisposable methods

		/// <summary>
		/// Releases object's internal data.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region Stream-like IO methods

		/// <summary>
		/// Reads a sequence of bytes from the internal stream into a buffer.
		/// </summary>
		/// <param name="bytes">Array of bytes. When this method returns, the bytes array contains the read bytes.</param>
		/// <param name="startIndex">The zero-based offset in the bytes at which to begin writing.</param>
		/// <param name="count">The maximum number of bytes to read.</param>
		/// <returns>The total number of bytes read into the buffer. This can be less than the number of bytes requested if that many bytes are not available.</returns>
		public int Read(byte[] bytes, int startIndex, int count)
		{
			if (bytes == null || count <= 0 || startIndex >= bytes.Length || startIndex + count > bytes.Length)
				return 0;

			// Raw reads work only inside "\bin" data; outside it they return 0.
			if (_nBytesToSkip == 0)
				return 0;

			if (count > _nBytesToSkip)
				count = _nBytesToSkip;

			int bytesRead = 0;

			try
			{
				var buffer = new char[TempBufferSize];
				int localBytesRead = 0;

				// Stops early at end of stream, so fewer than the requested bytes may be returned
				// and BytesToRead stays above zero.
				while (count > 0 && (localBytesRead = _source.Read(buffer, 0, Math.Min(TempBufferSize, count))) > 0)
				{
					int k = 0;
					int j = startIndex;

					while (k < localBytesRead)
					{
						// Each char is cut to its low byte, which assumes the reader produced one
						// char per source byte.
						bytes[j] = (byte)(buffer[k]);
						k++; j++;
					}

					bytesRead += localBytesRead;

					count -= localBytesRead;
					startIndex += localBytesRead;
					_nBytesToSkip -= localBytesRead;
				}
			}
			catch (Exception)
			{
			}

			return bytesRead;
		}

		/// <summary>
		/// Reads a sequence of characters from the internal stream into a buffer.
		/// </summary>
		/// <param name="chars">Array of bytes. When this method returns, the chars array contains the read characters.</param>
		/// <param name="startIndex">The zero-based offset in the chars at which to begin writing.</param>
		/// <param name="count">The maximum number of characters to read.</param>
		/// <returns>The total number of characters read into the buffer. This can be less than the number of characters requested if that many characters are not available.</returns>
		public int Read(char[] chars, int startIndex, int count)
		{
			if (chars == null || count <= 0 || startIndex >= chars.Length || startIndex + count > chars.Length)
				return 0;

			if (_nBytesToSkip == 0)
				return 0;

			if (count > _nBytesToSkip)
				count = _nBytesToSkip;

			int bytesRead = 0;

			try
			{
				bytesRead = _source.Read(chars, startIndex, count);
				_nBytesToSkip -= bytesRead;
			}
			catch (Exception)
			{
			}

			return bytesRead;
		}

		/// <summary>
		/// Skips the specified number of bytes from the internal stream.
		/// </summary>
		/// <param name="nBytes">The number of bytes to skip.</param>
		/// <returns>The total number of bytes skipped. This can be less than the number of bytes requested if that many bytes are not available.</returns>
		public int Skip(int nBytes)
		{
			if (nBytes <= 0 || _nBytesToSkip <= 0)
				return 0;

			if (nBytes > _nBytesToSkip)
				nBytes = _nBytesToSkip;

			int bytesSkipped = 0;

			try
			{
				var buffer = new char[TempBufferSize];
				int localBytesRead = 0;

				while (nBytes > 0 && (localBytesRead = _source.Read(buffer, 0, Math.Min(TempBufferSize, nBytes))) > 0)
				{
					bytesSkipped += localBytesRead;

					nBytes -= localBytesRead;
					_nBytesToSkip -= localBytesRead;
				}
			}
			catch (Exception)
			{
			}

			return bytesSkipped;
		}

		#endregion

		#region RTF parser methods

		/// <summary>
		/// Advices parser to skip text of the current group.
		/// </summary>
		public void SkipGroup()
		{
			_state.SkipGroup = true;
		}

		/// <summary>
		/// Starts parsing the associated <see cref="TextReader"/> specified in the constructor.
		/// </summary>
		/// <returns>True if parsing was completed without errors. False if there was a parsing error.</returns>
		public bool Start()
		{
			// A parser that ended for any reason other than suspension cannot be restarted; it
			// returns false without reading.
			if (_source == null || (_stopReason != RtfParserStopReason.None && _stopReason != RtfParserStopReason.Suspended))
				return false;

			bool result = true;
			bool stopped = false;
			byte[] bytes = new byte[1];
			_stopReason = RtfParserStopReason.None;
			_suspended = false;

			while (!_suspended)
			{
				if (_readNextChar)
				{
					bool shouldReturnFalse = false;

					try
					{
						int c = _source.Read();
						if (c != -1)
							_c = (char)c;
						else
							shouldReturnFalse = true;
					}
					catch
					{
						shouldReturnFalse = true;
					}

					if (shouldReturnFalse)
					{
						// A stream that ends inside the signature still reports the partial
						// signature as text.
						if (!_formatVerified && _rtfSignaturePosition > 0)
							ProcessText(RtfSignature.Substring(0, _rtfSignaturePosition));

						_stopReason = RtfParserStopReason.EndOfStream;
						stopped = true;
						break;
					}
				}
				else
				{
					_readNextChar = true;
				}

				if (!_formatVerified)
				{
					if (_c != RtfSignature[_rtfSignaturePosition])
					{
						// Allows the variant signature where 'u' follows the first two characters;
						// the position is held so the 'u' is consumed without advancing.
						if (_rtfSignaturePosition != 2 || _c != 'u')
						{
							ProcessText(RtfSignature.Substring(0, _rtfSignaturePosition));
							ProcessCharacter(_c);
							ReadAllSourceText();
							_stopReason = RtfParserStopReason.NotRtf;
							result = false;
							stopped = true;
							break;
						}
					}

					if (_rtfSignaturePosition != 2 || _c != 'u')
						_rtfSignaturePosition++;

					if (_rtfSignaturePosition >= RtfSignature.Length)
						_formatVerified = true;
				}

				// Control characters end a control word name; outside one they are dropped, except
				// tab.
				if (_c < ' ')
				{
					if (_tokenType == TokenType.ControlWordName)
						_tokenType = TokenType.ControlWordParameter;
					else
					{
						if (_c != '\t')
							continue;
					}
				}

				// Any character above 127 stops parsing with BadFormat, so 8-bit text must arrive
				// as escapes.
				if (_c > 127)
				{
					_stopReason = RtfParserStopReason.BadFormat;
					result = false;
					stopped = true;
					break;
				}

				switch (_tokenType)
				{
					case TokenType.Text:
						switch (_c)
						{
							case '{':
								_nCharsToSkip = 0;

								// The outermost brace raises no EnterGroup, and nor does a brace
								// opened while the current group is being skipped.
								if (_iGroupLevel >= 0 && !_state.SkipGroup)
								{
									OnEnterGroup();
									RaiseEnterGroupEvent();
								}

								if (_iGroupLevel >= 0)
									_previousStates.Push(_state);

								_iGroupLevel++;
								break;
							case '}':
								_nCharsToSkip = 0;

								if (_iGroupLevel >= 0)
								{
									bool stoppedToSkipGroup = _state.SkipGroup;
									if (_iGroupLevel > 0)
									{
										_state = _previousStates.Pop();

										// ExitGroup is suppressed only when both the closed group
										// and the restored parent are skipped, matching the
										// suppressed EnterGroup.
										if (!stoppedToSkipGroup || !_state.SkipGroup)
										{
											OnExitGroup();
											RaiseExitGroupEvent();
										}
									}

									_iGroupLevel--;

									if (_parsingFontTable && _iGroupLevel < _iFontTableGroupLevel)
										_parsingFontTable = false;

									if (_iGroupLevel == -1)
									{
										_stopReason = RtfParserStopReason.EndOfDocument;
										stopped = true;
										break;
									}
								}
								else
								{
									// A closing brace with no open group is a format error.
									_state = RtfParserState.Default;
									_stopReason = RtfParserStopReason.BadFormat;
									result = false;
									stopped = true;
									break;
								}
								break;
							case '\\':
								_tokenType = TokenType.ControlWordName;
								break;
							default:
								if (_hexDataOccurred)
								{
									if (_c >= '0' && _c <= '9')
									{
										// For example, "\'e9" gives 14, shifted to 224, plus 9 =
										// 233, decoded through the current font's encoding.
										_hexData += _c - 48;
									}
									else if (_c >= 'a' && _c <= 'f')
									{
										_hexData += 10 + _c - 97;
									}
									else if (_c >= 'A' && _c <= 'F')
									{
										_hexData += 10 + _c - 65;
									}
									else
									{
										// A non-hex digit ends the escape with '?' and is reparsed
										// as ordinary text.
										ProcessCharacter('?');
										_hexDataOccurred = false;
										_readNextChar = false;
										break;
									}

									if (--_nNibbles == 1)
									{
										_hexData <<= 4;
									}
									else
									{
										bytes[0] = (byte)_hexData;

										try
										{
											ProcessCharacter(_state.Encoding.GetChars(bytes)[0]);
										}
										catch
										{
										}

										_hexDataOccurred = false;
									}
								}
								else
								{
									ProcessCharacter(_c);
								}
								break;
						}

						break;
					case TokenType.ControlWordName:
						if (_c >= 'a' && _c <= 'z' || _c >= 'A' && _c <= 'Z')
						{
							_controlWordNameBuffer.Append(_c);
							_nCharsToSkip = 0;
						}
						else
						{
							if (_controlWordNameBuffer.Length == 0)
							{
								switch (_c)
								{
									case '\'':
										_hexDataOccurred = true;
										_hexData = 0;
										_nNibbles = 2;
										break;
									case '*':
										// Marks an optional destination: the following control
										// word's group is skipped if no table knows it.
										if (!_state.SkipGroup)
											_maySkipGroup = true;
										_nCharsToSkip = 0;
										break;
									default:
										// Escaped braces and backslash are literal text; other
										// symbols such as "~" become one-character control words.
										if (_c == '{' || _c == '}' || _c == '\\')
											ProcessCharacter(_c);
										else
										{
											_controlWordNameBuffer.Append(_c);
											DispatchControlWord();
											_controlWordNameBuffer.Clear();
										}
										break;
								}

								_tokenType = TokenType.Text;
							}
							else
							{
								// A minus sign starts a negative parameter; any other non-letter
								// is reparsed as the parameter's first character.
								if (_c == '-')
									_controlWordParameterBuffer.Append(_c);
								else
									_readNextChar = false;

								_tokenType = TokenType.ControlWordParameter;
							}
						}
						break;
					case TokenType.ControlWordParameter:
						if (_c >= '0' && _c <= '9')
						{
							_controlWordParameterBuffer.Append(_c);
						}
						else
						{
							// A single space ends the parameter and is consumed; any other
							// delimiter is reparsed.
							if (_c != ' ')
								_readNextChar = false;

							DispatchControlWord();
							_controlWordNameBuffer.Clear();
							_controlWordParameterBuffer.Clear();
							_tokenType = TokenType.Text;
						}
						break;
				}

				if (stopped)
					break;
			}

			if (_suspended && !stopped)
				_stopReason = RtfParserStopReason.Suspended;

			OnStop();
			RaiseStopEvent();

			return result;
		}

		/// <summary>
		/// Suspends text processing by current instance of this parser.
		/// This method can be called, for example, from <see cref="CharacterOccured"/>, <see cref="ControlWordOccurred"/>, <see cref="EnterGroup"/>, or <see cref="ExitGroup"/> event handlers.
		/// To resume text processing, call <see cref="Start"/> method.
		/// </summary>
		public void Suspend()
		{
			_suspended = true;
		}

		#endregion

		#region Dispose pattern

		/// <summary>
		/// Releases object's internal data.
		/// </summary>
		/// <param name="disposing">
		/// True if called from Dispose method.
		/// False is if called from destructor. In this case only unmanaged resources should be released.
		/// </param>
		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					if (_source != null)
						_source.Dispose();
				}
			}

			_disposed = true;
		}

		#endregion

		#region Non-public parser methods

		private void DispatchControlWord()
		{
			string controlWord = _controlWordNameBuffer.ToString();
			int? parameter = null;

			if (_controlWordParameterBuffer.Length > 0)
			{
				int tempParameter = 0;
				// A parameter that fails to parse, for example one that overflows int, is passed
				// on as null.
				if (int.TryParse(_controlWordParameterBuffer.ToString(), out tempParameter))
					parameter = tempParameter;
			}

			// Encoding, font and Unicode words are handled first, even inside skipped groups, so
			// font state and "\bin" lengths stay correct.
			if (ProcessControlWordMandatory(controlWord, parameter))
				return;

			if (_state.SkipGroup)
				return;

			if (!ProcessControlWord(controlWord, parameter) && !ProcessControlWordDefault(controlWord, parameter))
			{
				if (_maySkipGroup)
				{
					_state.SkipGroup = true;
					_maySkipGroup = false;
				}
			}
		}

		private bool ProcessControlWordMandatory(string controlWord, int? parameter)
		{
			var l = new Dictionary<string, int>(9) { { "bin", 0 }, { "ansicpg", 1 }, { "cpg", 2 }, { "fcharset", 3 }, { "f", 4 }, { "fonttbl", 5 }, { "plain", 6 }, { "uc", 7 }, { "u", 8 } };
			int intern;

			if (l.TryGetValue(controlWord, out intern))
			{
				switch (intern)
				{
					case 0:
						if (parameter != null)
						{
							// Binary data inside a skipped group is read and dropped at once.
							if (_state.SkipGroup)
							{
								_nBytesToSkip = parameter.Value;
								Skip(_nBytesToSkip);
							}
							else
								_nBytesToSkip = parameter.Value;
						}

						return false;

					case 1:
						if (parameter != null)
						{
							// The parameter is cast to ushort, so a negative value wraps, for
							// example -1 becomes 65535.
							_defaultEncoding = GetEncoding((ushort)parameter.Value);
							_state.Encoding = _defaultEncoding;
						}

						return false;

					case 2:
						if (parameter != null && _parsingFontTable)
							_fontTable[_state.FontKey] = GetEncoding(parameter.Value);

						return false;

					case 3:
						if (parameter != null && _parsingFontTable)
						{
							int codepage = 0;

							if (CharsetToCodepageMap.TryGetValue(parameter.Value, out codepage))
								_fontTable[_state.FontKey] = GetEncoding(codepage);
						}

						return false;

					case 4:
						if (parameter != null)
						{
							_state.FontKey = parameter.Value;

							if (!_parsingFontTable)
							{
								// Fonts missing from the table fall back to the document's default
								// code page.
								if (!_fontTable.TryGetValue(_state.FontKey, out _state.Encoding))
									_state.Encoding = _defaultEncoding;
							}
						}

						return false;

					case 5:
						_iFontTableGroupLevel = _iGroupLevel;
						_parsingFontTable = true;

						return false;

					case 6:
						_state.Encoding = _defaultEncoding;
						_ignoreHiddenText = false;
						return false;

					case 7:
						_state.UnicodeReplacerLength = (parameter != null ? parameter.Value : 0);
						// "uc" and "u" return true so they never reach the user table or the
						// events.
						return true;

					case 8:
						if (parameter != null)
							ProcessCharacter((char)parameter);

						_nCharsToSkip = _state.UnicodeReplacerLength;

						return true;
				}
			}

			return false;
		}

		private bool ProcessControlWord(string controlWord, int? parameter)
		{
			RtfControlWordMetadata metadata;

			if (_controlWordsTable != null && _controlWordsTable.TryGetMetadata(controlWord, out metadata))
			{
				_maySkipGroup = false;

				RtfControlWordOccurredEventArgs args = null;
				if (parameter != null)
				{
					args = new RtfControlWordOccurredEventArgs(controlWord, parameter.Value, metadata);
				}
				else if (metadata.ControlWordType == RtfControlWordType.Toggle)
				{
					args = new RtfControlWordOccurredEventArgs(controlWord, 1, metadata);
				}
				else
				{
					args = new RtfControlWordOccurredEventArgs(controlWord, metadata);
				}

				OnControlWordOccurred(args);
				RaiseControlWordOccurredEvent(args);
				return true;
			}

			return false;
		}

		private bool ProcessControlWordDefault(string controlWord, int? parameter)
		{
			RtfControlWordMetadata metadata;

			if (!DefaultControlWordsTable.TryGetMetadata(controlWord, out metadata))
				return false;

			_maySkipGroup = false;

			if (metadata.ControlWordType == RtfControlWordType.Symbol)
			{
				var symbolMetadata = metadata as RtfSymbolMetadata;
				if (symbolMetadata != null)
				{
					string replacementString = symbolMetadata.SymbolReplacementText;
					for (int i = 0; i < replacementString.Length; i++)
					{
						char c = replacementString[i];
						ProcessCharacter(c);
					}
				}

				return true;
			}
			else if (metadata.ControlWordType == RtfControlWordType.Destination)
			{
				switch (controlWord)
				{
					case "fonttbl":
						_fontTableSkipped = true;
						break;
				}

				_state.SkipGroup = true;
				return true;
			}
			else
			{
				switch (controlWord)
				{
					case "bin":
						// Reached only when the user table lacks "bin"; otherwise the handler must
						// read or skip the data itself.
						if (_nBytesToSkip > 0)
							Skip(_nBytesToSkip);
						return true;

					case "v":
						// "\v" and any non-zero parameter hide text; only "\v0" shows it again.
						_ignoreHiddenText = (parameter != null && parameter.Value == 0 ? false : true);
						return true;
				}
			}

			return false;
		}

		private void ProcessCharacter(char c)
		{
			// Skipping takes priority over every other rule, so fallback characters are counted
			// even in skipped or hidden text.
			if (_nCharsToSkip > 0)
			{
				_nCharsToSkip--;
				return;
			}

			if (_parsingFontTable && _fontTableSkipped)
				return;

			if (!_state.SkipGroup && !_ignoreHiddenText && !_ignoreAnyText)
			{
				var args = new RtfCharacterOccuredEventArgs(c, ++_characterIndex);
				OnCharacterOccured(args);
				RaiseCharacterOccuredEvent(args);
			}
		}

		private void ProcessText(string text)
		{
			if (!String.IsNullOrEmpty(text))
			{
				foreach (var c in text)
					ProcessCharacter(c);
			}
		}

		/// <summary>
		/// Used after a failed signature check: the rest of the source is reported unchanged as
		/// characters.
		/// </summary>
		private void ReadAllSourceText()
		{
			try
			{
				int c = 0;
				while ((c = _source.Read()) != -1)
				{
					ProcessCharacter((char)c);
				}
			}
			catch (Exception)
			{
			}
		}

		#endregion
	}
}
