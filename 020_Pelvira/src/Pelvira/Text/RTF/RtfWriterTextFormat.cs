/*
 * Tracks text formatting for RtfWriter in two copies: CurrentProperties, which the setters change,
 * and FixedProperties, which has already been written. Fix compares the two, writes control words
 * through the writer only for the differences, and then makes the current copy the fixed one.
 * Before the document is opened the setters edit _defaults instead, and opening copies those
 * defaults into both copies. Reset schedules a \plain for the next Fix, while Purge resets both
 * copies without writing anything.
 */
using System;

namespace Pelvira.Text.Rtf
{
	public class RtfWriterTextFormat
	{
		/// <summary>
		/// Baseline shift in half-points for "up"/"dn" in the CxEdit dialect.
		/// </summary>
		const int IndexBaselineOffset = 4;
		readonly RtfWriter _rtfWriter;
		RtfWriterDocumentState _documentState;
		/// <summary>
		/// Forces \fs on the first Fix, and on the first Fix after a \plain, even when the size
		/// matches the fixed copy.
		/// </summary>
		bool _bFontSizeHasBeenWrittenAtLeastOnce;


		/// <summary>
		/// The setters edit this while Unopened. It is copied into both property sets when the
		/// document opens, and by Reset and Purge.
		/// </summary>
		internal RtfTextFormat _defaults;
		internal struct Data
		{
			public RtfTextFormat CurrentProperties;
			public RtfTextFormat FixedProperties;
			/// <summary>
			/// Size saved when CxEdit text enters a subscript or superscript, restored when it
			/// returns to the baseline.
			/// </summary>
			public int RegularFontSize;
			/// <summary>
			/// Set by Reset so the next Fix writes \plain.
			/// </summary>
			public bool Reset;
		}
		internal Data _data;
		


		internal RtfWriterTextFormat(RtfWriter rtfWriter)
		{
			_rtfWriter = rtfWriter;

			_defaults = RtfTextFormat.Default;
			_data = new Data();
			_data.CurrentProperties = _defaults;
			_data.FixedProperties = _defaults;
			_data.RegularFontSize = _defaults.FontSize;
		}

		/// <summary>
		/// Like the other properties below, this reads and writes _defaults while Unopened and
		/// CurrentProperties afterwards, including after Closed. Nothing is written until Fix.
		/// </summary>
		public RtfBaselineAlignment BaselineAlignment
		{
			get 
			{				
				if (_documentState == RtfWriterDocumentState.Unopened)
				{
					return _defaults.BaselineAlignment;
				}

				return _data.CurrentProperties.BaselineAlignment; 
			}
			set 
			{
				if (_documentState == RtfWriterDocumentState.Unopened)
				{
					_defaults.BaselineAlignment = value;

					return;
				}

				_data.CurrentProperties.BaselineAlignment = value; 
			}
		}

		public int FontSize
		{
			get 
			{
				if (_documentState == RtfWriterDocumentState.Unopened)
				{
					return _defaults.FontSize;
				}

				return _data.CurrentProperties.FontSize; 
			}
			set 
			{
				if (_documentState == RtfWriterDocumentState.Unopened)
				{
					_defaults.FontSize = value;

					return;
				}
				_data.CurrentProperties.FontSize = value; 
			}
		}

		public RtfTextDecorations TextDecorations
		{
			get 
			{ 
				if (_documentState == RtfWriterDocumentState.Unopened)
				{
					return _defaults.TextDecorations;
				}

				return _data.CurrentProperties.TextDecorations; 
			}
			set 
			{ 
				if (_documentState == RtfWriterDocumentState.Unopened)
				{
					_defaults.TextDecorations = value;

					return;
				}

				_data.CurrentProperties.TextDecorations = value; 
			}
		}

		public Boolean TextHidden
		{
			get 
			{ 
				if (_documentState == RtfWriterDocumentState.Unopened)
				{
					return _defaults.TextHidden;
				}

				return _data.CurrentProperties.TextHidden; 
			}
			set 
			{
				if (_documentState == RtfWriterDocumentState.Unopened)
				{
					_defaults.TextHidden = value;

					return;
				}

				_data.CurrentProperties.TextHidden = value; 
			}
		}

		public RtfColor BackgroundColor
		{
			get
			{
				if (_documentState == RtfWriterDocumentState.Unopened)
				{
					return _defaults.BackgroundColor;
				}

				return _data.CurrentProperties.BackgroundColor;
			}
			set 
			{
				if (_documentState == RtfWriterDocumentState.Unopened)
				{
					_defaults.BackgroundColor = value;

					return;
				}

				_data.CurrentProperties.BackgroundColor = value;
			}
		}

		public RtfColor ForegroundColor
		{
			get
			{
				if (_documentState == RtfWriterDocumentState.Unopened)
				{
					return _defaults.ForegroundColor;
				}

				return _data.CurrentProperties.ForegroundColor;
			}
			set 
			{
				if (_documentState == RtfWriterDocumentState.Unopened)
				{
					_defaults.ForegroundColor = value;

					return;
				}

				_data.CurrentProperties.ForegroundColor = value; 
			}
		}

		public void Fix()
		{
			if (_documentState != RtfWriterDocumentState.Opened)
			{
				return;
			}

			// \plain returns RTF formatting to its built-in state, so the fixed copy becomes
			// RtfTextFormat.Default rather than _defaults, and the font size must be written
			// again.
			if (_data.Reset)
			{
				_rtfWriter.WriteControlWord(@"plain");
				_data.FixedProperties = RtfTextFormat.Default;
				_bFontSizeHasBeenWrittenAtLeastOnce = false;
				_data.Reset = false;
			}

			if (_data.CurrentProperties.BaselineAlignment != _data.FixedProperties.BaselineAlignment)
			{
				bool isIndex = false;

				switch (_rtfWriter.Format)
				{
					// TT switches the baseline with \sub, \super and \nosupersub.
					case RtfFormat.TT:
						switch (_data.CurrentProperties.BaselineAlignment)
						{
							case RtfBaselineAlignment.Baseline:
								_rtfWriter.WriteControlWord(@"nosupersub");
								break;
							case RtfBaselineAlignment.Subscript:
								_rtfWriter.WriteControlWord(@"sub");
								isIndex = true;
								break;
							case RtfBaselineAlignment.Superscript:
								_rtfWriter.WriteControlWord(@"super");
								isIndex = true;
								break;
						}
						break;

					case RtfFormat.CxEdit:
						switch (_data.CurrentProperties.BaselineAlignment)
						{
							case RtfBaselineAlignment.Baseline:
								if (_data.FixedProperties.BaselineAlignment == RtfBaselineAlignment.Subscript)
								{
									_rtfWriter.WriteControlWord("dn", 0);
								}
								else
								{
									_rtfWriter.WriteControlWord("up", 0);
								}
								break;
							case RtfBaselineAlignment.Subscript:
								_rtfWriter.WriteControlWord("dn", IndexBaselineOffset);
								isIndex = true;
								break;
							case RtfBaselineAlignment.Superscript:
								_rtfWriter.WriteControlWord("up", IndexBaselineOffset);
								isIndex = true;
								break;
						}

						// CxEdit also shrinks indices. Entering one from the baseline saves the
						// size and, unless the caller changed it, sets 75 percent: 24 gives 18,
						// and 22 gives 16.5, which Math.Round's default rounding to even makes 16.
						// The FontSize setter changes CurrentProperties here, so the fs step below
						// writes the new size. Going back to the baseline restores the saved size
						// unless it was changed, and moving between sub and super keeps the size.
						if (isIndex)							
						{
							if (_data.FixedProperties.BaselineAlignment == RtfBaselineAlignment.Baseline)
							{
								_data.RegularFontSize = _data.FixedProperties.FontSize;

								if (_data.CurrentProperties.FontSize == _data.FixedProperties.FontSize)
								{
									FontSize = (int)Math.Round(_data.RegularFontSize * 0.75);
								}
							}
						}
						else if (_data.CurrentProperties.FontSize == _data.FixedProperties.FontSize)
						{
							FontSize = _data.RegularFontSize;
						}
						
						break;
				}

				// The Indices flag is recorded for both dialects.
				if (isIndex)				
				{
					_rtfWriter.AddContent(RtfWriterContent.Indices);
				}

			}

			if (!_bFontSizeHasBeenWrittenAtLeastOnce ||
				_data.CurrentProperties.FontSize != _data.FixedProperties.FontSize)
			{
				_rtfWriter.WriteControlWord("fs", _data.CurrentProperties.FontSize);
				_bFontSizeHasBeenWrittenAtLeastOnce = true;
			}

			// Each of the four decorations is compared separately: switched on, its bare control
			// word is written; switched off, the word with 0. Going from Underline to Underline
			// plus Strikethrough writes only \strike.
			if (_data.CurrentProperties.TextDecorations != _data.FixedProperties.TextDecorations)
			{
				RtfTextDecorations fixedDecorations		= _data.FixedProperties.TextDecorations;
				RtfTextDecorations currentDecorations	= _data.CurrentProperties.TextDecorations;

                Boolean fixedOverline					= ((fixedDecorations & RtfTextDecorations.Overline) != 0);
				Boolean currentOverline					= ((currentDecorations & RtfTextDecorations.Overline) != 0);
				
				if (fixedOverline != currentOverline)
				{
					if (currentOverline)
					{
						_rtfWriter.WriteControlWord("mcol");
					}
					else
					{
						_rtfWriter.WriteControlWord("mcol", 0);
					}
				}

                Boolean fixedStrikethrough					= ((fixedDecorations & RtfTextDecorations.Strikethrough) != 0);
				Boolean currentStrikethrough				= ((currentDecorations & RtfTextDecorations.Strikethrough) != 0);

				if (fixedStrikethrough != currentStrikethrough)
				{
					if (currentStrikethrough)
					{
						_rtfWriter.WriteControlWord("strike");
					}
					else
					{
						_rtfWriter.WriteControlWord("strike", 0);
					}
				}

                Boolean fixedUnderline					= ((fixedDecorations & RtfTextDecorations.Underline) != 0);
				Boolean currentUnderline				= ((currentDecorations & RtfTextDecorations.Underline) != 0);

				if (fixedUnderline != currentUnderline)
				{
					if (currentUnderline)
					{
                        _rtfWriter.WriteControlWord("ul");
					}
					else
					{
                        _rtfWriter.WriteControlWord("ul", 0);
					}
				}

                Boolean fixedShadow						= ((fixedDecorations & RtfTextDecorations.Shadow) != 0);
				Boolean currentShadow					= ((currentDecorations & RtfTextDecorations.Shadow) != 0);

				if (fixedShadow != currentShadow)
				{
					if (currentShadow)
					{
						_rtfWriter.WriteControlWord("shad");
					}
					else
					{
						_rtfWriter.WriteControlWord("shad", 0);
					}
				}
			}

			// GetColorIndex adds a new color to the writer's list as a side effect, and that list
			// backs the color table written into the header.
			if (_data.CurrentProperties.ForegroundColor != _data.FixedProperties.ForegroundColor)
			{
				int colorIndex = _rtfWriter.GetColorIndex(_data.CurrentProperties.ForegroundColor);
                _rtfWriter.WriteControlWord(@"cf", colorIndex);
			}

			if (_data.CurrentProperties.BackgroundColor != _data.FixedProperties.BackgroundColor)
			{
				int colorIndex = _rtfWriter.GetColorIndex(_data.CurrentProperties.BackgroundColor);
                _rtfWriter.WriteControlWord(@"cb", colorIndex);
			}
		
			if (_data.CurrentProperties.TextHidden != _data.FixedProperties.TextHidden)
			{
				if (_data.CurrentProperties.TextHidden)
				{
					_rtfWriter.WriteControlWord(@"v");
				}
				else
				{
					_rtfWriter.WriteControlWord(@"v", 0);
				}
			}

			// Everything written now matches, so the next Fix compares against this.
			_data.FixedProperties = _data.CurrentProperties;
		}

		/// <summary>
		/// Copies only the selected feature groups from textFormat. Font size and hidden text are
		/// never taken, and both colors go together.
		/// </summary>
		public void Set(RtfTextFormat textFormat, RtfFeatures features)
		{
			if ((features & RtfFeatures.BaselineAlignment) != 0)
			{
				BaselineAlignment = textFormat.BaselineAlignment;
			}

			if ((features & RtfFeatures.TextDecorations) != 0)
			{
				TextDecorations = textFormat.TextDecorations;
			}

			if ((features & RtfFeatures.Colors) != 0)
			{
				BackgroundColor = textFormat.BackgroundColor;
				ForegroundColor = textFormat.ForegroundColor;
			}
		}

		/// <summary>
		/// Does nothing when the current formatting already equals the defaults. Otherwise the next
		/// Fix writes \plain and then whatever differs from RtfTextFormat.Default.
		/// </summary>
		public void Reset()
		{
			if (_documentState != RtfWriterDocumentState.Opened)
			{
				return;
			}

			if (!_data.CurrentProperties.Equals(_defaults))
			{
				_data.CurrentProperties = _defaults;
				_data.RegularFontSize = _defaults.FontSize;
				_data.Reset = true;
			}
		}


		/// <summary>
		/// Sets both copies to the defaults and drops any pending \plain, writing nothing. The next
		/// Fix writes only the differences from these defaults, and \fs only if the size differs or
		/// has not been written yet.
		/// </summary>
		internal void Purge()
		{
			_data.CurrentProperties = _defaults;
			_data.FixedProperties = _defaults;
			_data.RegularFontSize = _defaults.FontSize;
			_data.Reset = false;
		}
		
		
		internal void SetDocumentState(RtfWriterDocumentState newDocumentState)
		{
			if (_documentState != newDocumentState)
			{
				// Defaults set before opening are assumed to be in effect, so Fix writes nothing
				// for them except the first \fs.
				if (_documentState == RtfWriterDocumentState.Unopened &&
					newDocumentState == RtfWriterDocumentState.Opened)
				{
					_data.CurrentProperties = _defaults;
					_data.FixedProperties = _defaults;
					_data.RegularFontSize = _defaults.FontSize;
				}

				_documentState = newDocumentState;
			}
		}
	}
}
