/*
 * A user control that holds an RTF document, lays its elements out into wrapped and aligned lines,
 * and paints text with selection highlighting. Setting Rtf or Text builds a new RTFDocument,
 * rebuilds its embedded blocks, resets the caret and calls updateLocations. updateLocations gives
 * every PrintElement a Location on the lower edge of its line and sizes the scroll bars; it uses
 * updateLocations_newLine, calcAlignOffset, updateLocations_tab and getFirstIndexOfNonBreakingText
 * to break lines, align them, add spacing and keep non-breaking runs together. getElemetByPoint
 * and drawText both read those locations and offset them by the scroll bar values. The measuring
 * delegate is stored on the document, so the Rtf setter carries it over to each new document.
 */
using System;
using Renlelia.GUI.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Renlelia;
using Renlelia.GUI;
using Pelvira.DatabaseServices;
using Pelvira.Text.RTF;

namespace Pelvira.WinForms.Controls
{
	public partial class RichEdit : UserControl, IDisposable
	{
		public const string TargetPropertyName = "Text";

		private System.Drawing.Graphics graphics;

		/// <summary>
		/// Off-screen buffer that drawText paints into.
		/// </summary>
		private BufferedGraphics gbuf;

		private IContainer components;

		private HScrollBar hScrollBar;

		private VScrollBar vScrollBar;

		/// <summary>
		/// Returns the smallest power of two that is not below x, e.g. 5 gives 8 and 8 gives 8; any
		/// x of 1 or less gives 1. The long counter avoids overflow, but for x above 2^30 it
		/// reaches 2^31, and the mask turns that into 0.
		/// </summary>
		private static int uptopow2(int x)
		{
			long power = 1L;
			while (power < x)
			{
				power <<= 1;
			}
			return (int)(power & 2147483647L);
		}

		protected List<float> _prevLineSpacingList { get; set; }

		private int _prevPos;

		private bool _bMouseSelectionProcess;

		private PointF _ptStartSel = new PointF(0f, 0f);

		private bool _bFirstSelMoving;

		private int _iClicksCount;

		private Timer _timer = new Timer();

		public int ArabicPointNumDescriptorID { get; set; }

		public int BulletNumDescriptorID { get; set; }

		public int ArabicBracketNumDescriptorID { get; set; }

		public int ArabicSimpleNumDescriptorID { get; set; }

		public int HyphenBulletNumDescriptorID { get; set; }

		public int CustomNumDescriptorID { get; set; }

		/// <summary>
		/// The measuring delegate lives on the Document, so the getter needs a Document to exist.
		/// The setter does nothing while there is no Document or when the value is already set.
		/// </summary>
		private MeasureDelegate _measureDel
		{
			get
			{
				return this.Document.MeasureDelegate;
			}
			set
			{
				if (this.Document != null && this.Document.MeasureDelegate != value)
				{
					this.Document.MeasureDelegate = value;
				}
			}
		}

		/// <summary>
		/// Client area minus whichever scroll bars are visible; wrapping by window, the drawing
		/// cull and the horizontal scroll range are all measured against this size.
		/// </summary>
		private Size _visibleAreaSize
		{
			get
			{
				Size clientSize = base.ClientSize;
				if (this.vScrollBar.Visible)
				{
					clientSize.Width -= this.vScrollBar.Width;
				}
				if (this.hScrollBar.Visible)
				{
					clientSize.Height -= this.hScrollBar.Height;
				}
				return clientSize;
			}
		}

		public OperationHistory History
		{
			get
			{
				return this.history;
			}
		}

		public RTFDocument Document { get; private set; }

		public CaretManager Caret { get; private set; }

		/// <summary>
		/// Without a caret the getter falls back to a cached font of size 10. The setter ignores
		/// null and writes through to the caret, so it needs the caret to exist.
		/// </summary>
		public override Font Font
		{
			get
			{
				if (this.Caret != null)
				{
					return this.Caret.Font;
				}
				return FontCacher.GetFont(new FontDescriptor("CS Standard")
				{
					Size = 10f
				});
			}
			set
			{
				if (value != null)
				{
					this.Caret.Font = value;
				}
			}
		}

		public RichEditContextMenu MainContextMenu { get; set; }

		public McEntity EntityObject { get; set; }

		/// <summary>
		/// Maps the two scroll bars' visibility to and from the ScrollBars flags, e.g. setting Both
		/// shows both bars.
		/// </summary>
		public ScrollBars ScrollBars
		{
			get
			{
				return (this.hScrollBar.Visible ? ScrollBars.Horizontal : ScrollBars.None) | (this.vScrollBar.Visible ? ScrollBars.Vertical : ScrollBars.None);
			}
			set
			{
				this.hScrollBar.Visible = (value & ScrollBars.Horizontal) != ScrollBars.None;
				this.vScrollBar.Visible = (value & ScrollBars.Vertical) != ScrollBars.None;
			}
		}

		/// <summary>
		/// The public position is one less than the caret position, so Position 0 is Caret.Position
		/// 1.
		/// </summary>
		public int Position
		{
			get
			{
				return this.Caret.Position - 1;
			}
			set
			{
				this.Caret.Position = value + 1;
			}
		}

		/// <summary>
		/// The numbering state belongs to the nearest ParagraphDelimiter at or before the caret's
		/// element.
		/// </summary>
		public NumerationMode Numeration
		{
			get
			{
				int i;
				for (i = this.Caret.CurrentElementIndex; i >= 0; i--)
				{
					if (this.Document.Elements[i] is ParagraphDelimiter)
					{
						break;
					}
				}
				// The getter reports Decimal for any paragraph whose nonzero descriptor ID is
				// found in the document, whatever kind of descriptor it is; every other case is
				// None.
				if (i >= 0)
				{
					ParagraphDelimiter paragraphDelimiter = this.Document.Elements[i] as ParagraphDelimiter;
					NumerationDescriptor numerationDescriptor;
					if (paragraphDelimiter.Properties.NumerationDescriptorID != 0 && this.Document.NumerationDescriptors.TryGetValue(paragraphDelimiter.Properties.NumerationDescriptorID, out numerationDescriptor))
					{
						return NumerationMode.Decimal;
					}
				}
				return NumerationMode.None;
			}
			set
			{
				int i;
				for (i = this.Caret.CurrentElementIndex; i >= 0; i--)
				{
					if (this.Document.Elements[i] is ParagraphDelimiter)
					{
						break;
					}
				}
				ParagraphDelimiter paragraphDelimiter = this.Document.Elements[i] as ParagraphDelimiter;
				// None clears the descriptor ID. Any other value keeps a valid existing
				// descriptor. Otherwise the paragraph takes the previous paragraph's ID when that
				// ID is nonzero and registered, or gets a newly generated ID with a new descriptor
				// when the previous paragraph has none. A previous ID that is nonzero but
				// unregistered leaves the paragraph unchanged.
				switch (value)
				{
				case NumerationMode.None:
					paragraphDelimiter.Properties.NumerationDescriptorID = 0;
					break;
				default:
				{
					NumerationDescriptor numerationDescriptor;
					if (paragraphDelimiter.Properties.NumerationDescriptorID == 0 || !this.Document.NumerationDescriptors.TryGetValue(paragraphDelimiter.Properties.NumerationDescriptorID, out numerationDescriptor))
					{
						if (paragraphDelimiter.PrevParagraph != null && paragraphDelimiter.PrevParagraph.Properties.NumerationDescriptorID != 0)
						{
							NumerationDescriptor value2;
							if (this.Document.NumerationDescriptors.TryGetValue(paragraphDelimiter.PrevParagraph.Properties.NumerationDescriptorID, out value2))
							{
								paragraphDelimiter.Properties.NumerationDescriptorID = paragraphDelimiter.PrevParagraph.Properties.NumerationDescriptorID;
							}
						}
						else
						{
							int descriptorId = this.GenerateUniqueNumDescriptorID();
							this.Document.NumerationDescriptors.Add(descriptorId, new NumerationDescriptor());
							paragraphDelimiter.Properties.NumerationDescriptorID = descriptorId;
						}
					}
					break;
				}
				}
				// Update and Refresh run in every case, so the paragraph and the view show the new
				// state.
				paragraphDelimiter.Update();
				this.Refresh();
			}
		}

		public bool SuspendRefresh { get; set; }

		[Browsable(false)]
		public string Rtf
		{
			get
			{
				return this.Document.Rtf;
			}
			set
			{
				// The input is parsed as RTF first. If that parse returns null, the input is
				// treated as plain text and converted to RTF.
				Node node = Node.Parse(value, true) ?? Node.Parse(RichEdit.plainToRtf(value));
				// The measure delegate lives on the old document, so it is saved here and set on
				// the new one after it is built.
				MeasureDelegate measureDelegate = null;
				if (this.Document != null)
				{
					measureDelegate = this.Document.MeasureDelegate;
				}
				this.Document = new RTFDocument(node);
				// Each embedded block is replaced by a new block built from the same source. Its
				// visible value is produced from the tagged visible text, converted to RTF, and
				// the block keeps the original text properties.
				for (int i = 0; i < this.Document.Elements.Count; i++)
				{
					McEmbededBlock mcEmbededBlock = this.Document.Elements[i] as McEmbededBlock;
					if (mcEmbededBlock != null)
					{
						string visibleEmbedTextWithTags = Pelvira.Text.McEmbedHelper.GetVisibleEmbedTextWithTags(mcEmbededBlock.Source);
						string rtf = RichEdit.plainToRtf(visibleEmbedTextWithTags, false);
						McEmbededBlock mcEmbededBlock2 = new McEmbededBlock(this.Document, mcEmbededBlock.Source);
						mcEmbededBlock2.TextProperties.CopyFrom(mcEmbededBlock.TextProperties);
						mcEmbededBlock2.UpdateVisibleValue(rtf);
						this.Document.Elements[i] = mcEmbededBlock2;
						this.Refresh();
					}
				}
				if (measureDelegate != null)
				{
					this.Document.MeasureDelegate = measureDelegate;
				}
				// The caret returns to the start and the layout is rebuilt before TextChanged
				// fires, so handlers see positions that match the new content.
				this.Caret.Position = 0;
				this.updateLocations(true);
				this.OnTextChanged(EventArgs.Empty);
			}
		}

		public override string Text
		{
			get
			{
				return this.Document.ToString();
			}
			set
			{
				// Plain text reaches the document only through the Rtf setter, so it gets the same
				// rebuild, layout and TextChanged event.
				this.Rtf = RichEdit.plainToRtf(value);
			}
		}

		public Font DocumentFont
		{
			// Starts from a clone of Font. When the first element is a PrintElement, its font is
			// used instead, with bold, italic, underline and strikeout removed, e.g. a bold
			// underlined run yields the plain face at the same size.
			get
			{
				this._documentFont = (this.Font.Clone() as Font);
				if (this.Document.Elements != null && this.Document.Elements.Count > 0 && this.Document.Elements[0] is PrintElement)
				{
					Font font = (this.Document.Elements[0] as PrintElement).TextProperties.Font;
					FontStyle style = font.Style & ~(FontStyle.Bold | FontStyle.Italic | FontStyle.Underline | FontStyle.Strikeout);
					this._documentFont = FontCacher.GetFont(new FontDescriptor(font)
					{
						Style = style
					});
				}
				return this._documentFont;
			}
			set
			{
				// Every PrintElement gets the new font. When the new and old fonts differ in
				// strikeout or underline, that style is also passed to ChangeFontEffects, so the
				// element's effect flags follow the font.
				for (int i = 0; i < this.Document.Elements.Count; i++)
				{
					PrintElement printElement = this.Document.Elements[i] as PrintElement;
					if (printElement != null)
					{
						bool strikeoutAdded = value.Strikeout && !printElement.TextProperties.Font.Strikeout;
						bool strikeoutRemoved = !value.Strikeout && printElement.TextProperties.Font.Strikeout;
						bool underlineAdded = value.Underline && !printElement.TextProperties.Font.Underline;
						bool underlineRemoved = !value.Underline && printElement.TextProperties.Font.Underline;
						printElement.TextProperties.Font = value;
						if (strikeoutAdded || strikeoutRemoved)
						{
							printElement.TextProperties.ChangeFontEffects(FontStyle.Strikeout);
						}
						if (underlineAdded || underlineRemoved)
						{
							printElement.TextProperties.ChangeFontEffects(FontStyle.Underline);
						}
					}
				}
				this.Refresh();
			}
		}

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

		public bool FractionSizeWasChanged
		{
			get
			{
				return this._bFractionSizeWasChanged;
			}
			set
			{
				this._bFractionSizeWasChanged = value;
			}
		}

		private Font _documentFont;

		private bool _isLineSpacingIncreased;

		private bool _bFractionSizeWasChanged;

		private bool _bAllowStrikeline;

		private bool _bAllowUnderline;

		private OperationHistory history = new OperationHistory();

		public ContextMenuCommandsDelegate GetContextMenuCommands;

		private PrintElementClickEventHandler _elementClick;

		public RichEdit(ContextMenuCommandsDelegate cmCommands) : this()
		{
			this.GetContextMenuCommands = cmCommands;
		}

		/// <summary>
		/// SuspendRefresh stays set while the control is built and is cleared just before the final
		/// Refresh.
		/// </summary>
		public RichEdit()
		{
			this.InitializeComponent();
			this.SuspendRefresh = true;
			this.vScrollBar.KeyDown += new KeyEventHandler(this.ScrollBars_KeyDown);
			this.hScrollBar.KeyDown += new KeyEventHandler(this.ScrollBars_KeyDown);
			this.vScrollBar.KeyPress += new KeyPressEventHandler(this.ScrollBars_KeyPress);
			this.hScrollBar.KeyPress += new KeyPressEventHandler(this.ScrollBars_KeyPress);
			this.vScrollBar.KeyUp += new KeyEventHandler(this.ScrollBars_KeyUp);
			this.hScrollBar.KeyUp += new KeyEventHandler(this.ScrollBars_KeyUp);
			this.ElementClick += delegate(object sender, EventArgs<PrintElement> args)
			{
				this.ClickOnLink(args);
			};
			// The caret must exist before Rtf is assigned, because the Rtf setter sets
			// Caret.Position.
			this.Caret = new CaretManager(this);
			this.Caret.FontChanged += delegate(object x, EventArgs<Font> y)
			{
				this.OnFontChanged(y);
			};
			this.Caret.PositionChanging += new EventHandler(this.Caret_PositionChanging);
			this.Caret.PositionChanged += new EventHandler(this.Caret_PositionChanged);
			// Assigning Rtf creates the first Document. The measure delegate is installed after
			// this line because its setter writes into an existing Document.
			this.Rtf = "{\\rtf1 \\par}";
			this._prevLineSpacingList = new List<float>();
			this.OnResize(new EventArgs());
			// Measures text with TextRenderer against an unbounded size and removes a size-based
			// allowance from the width, e.g. a 10-point font loses 10^0.9, about 7.94 units. The
			// height is never below the font height. An empty string measures as zero width and
			// one font height. Exceptions are written to the console and rethrown.
			this._measureDel = delegate(string str, Font font)
			{
				font = (font ?? this.Caret.Font);
				System.Drawing.Size size;
				float width;
				try
				{
					if (str.Length == 0)
					{
						size = new System.Drawing.Size(0, font.Height);
					}
					else
					{
						System.Drawing.Size proposedSize = new System.Drawing.Size(int.MaxValue, int.MaxValue);
						size = TextRenderer.MeasureText(str, font, proposedSize, TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
						width = size.Width - (float)Math.Pow((double)font.Size, 0.9);
						return new SizeF(width, Math.Max(size.Height, font.Height));
					}
				}
				catch (System.Exception value)
				{
					Console.WriteLine(value);
					throw;
				}
				width = size.Width;
				return new SizeF(width, Math.Max(size.Height, font.Height));
			};
			this.SuspendRefresh = false;
			this.Refresh();
		}

		/// <summary>
		/// Appends the selected text, or the whole text when nothing is selected, to a command
		/// string from the resources and starts it as a process. The two handlers below follow the
		/// same pattern.
		/// </summary>
		private void normaCSTitleToolStripMenuItem_Click(object sender, EventArgs e)
		{
			string text = "";
			if (this.Caret.SelectionLength != 0)
			{
				text = this.GetSelectedText();
			}
			else
			{
				text = this.Text;
			}
			System.Diagnostics.Process.Start(RichEditResources.NormaCSTitlesSearchProcess + text);
		}

		private void normaCSTextToolStripMenuItem_Click(object sender, EventArgs e)
		{
			string text = "";
			if (this.Caret.SelectionLength != 0)
			{
				text = this.GetSelectedText();
			}
			else
			{
				text = this.Text;
			}
			System.Diagnostics.Process.Start(RichEditResources.NormaCSTextSearchProcess + text);
		}

		private void normaCSSymbolToolStripMenuItem_Click(object sender, EventArgs e)
		{
			string text = "";
			if (this.Caret.SelectionLength != 0)
			{
				text = this.GetSelectedText();
			}
			else
			{
				text = this.Text;
			}
			System.Diagnostics.Process.Start(RichEditResources.NormaCSSymbolSearchProcess + text);
		}

		/// <summary>
		/// Returns how far the line that ends before element index should shift right, where x is
		/// the width used so far. For example, with wrapBound 612 and x 412, Center gives 100 and
		/// Right gives 200. Left alignment and a null pp give 0.
		/// </summary>
		private float calcAlignOffset(ref float x, ref float y, ref int prewDragedPos, float wrapBound, int index, float height, ref bool heightIsValid, ParagraphProperties pp)
		{
			float offset = 0f;
			if (pp != null)
			{
				switch (pp.HorizontalAlignment)
				{
				case Pelvira.Text.HorizontalAlignment.Center:
					offset += (wrapBound - x) * 0.5f;
					break;
				case Pelvira.Text.HorizontalAlignment.Right:
					offset += wrapBound - x;
					break;
				// Justify applies only to a line that is broken before the document end and not at
				// a ParagraphDelimiter, so a paragraph's last line keeps left alignment.
				case Pelvira.Text.HorizontalAlignment.Justify:
				{
					int parCount = this.Document.Elements.Count;
					if (parCount != index && (parCount <= index || !(this.Document.Elements[index] is ParagraphDelimiter)))
					{
						float shift = 0f;
						int spaceCount = 0;
						int spacesSeen = 0;
						offset += wrapBound - x;
						for (int i = prewDragedPos; i < index; i++)
						{
							if (this.Document.Elements[i] != null && this.Document.Elements[i] is PrintText)
							{
								PrintText printText = this.Document.Elements[i] as PrintText;
								if (printText.Text.Length > 0 && char.IsWhiteSpace(printText.Text[0]))
								{
									spaceCount++;
								}
							}
						}
						// The spare width is spread over the whitespace-led text elements. Each
						// element is moved by offset times the number of such elements seen so
						// far, divided by their total, and dropped by the line height. For
						// example, offset 30 with three spaces moves elements by 0, then 10, 20
						// and 30.
						for (int j = prewDragedPos; j < index; j++)
						{
							if (this.Document.Elements[j] != null && this.Document.Elements[j] is PrintElement)
							{
								PrintElement printElement = this.Document.Elements[j] as PrintElement;
								if (printElement is PrintText && (printElement as PrintText).Text.Length > 0 && char.IsWhiteSpace((printElement as PrintText).Text[0]))
								{
									spacesSeen++;
								}
								shift = (spaceCount > 0) ? offset * spacesSeen / spaceCount : 0f;
								printElement.Location = new PointF(printElement.Location.X + shift, printElement.Location.Y + height);
							}
						}
						// Because prewDragedPos now equals index, the caller's own shifting loop
						// runs zero times for this line, so elements are not moved twice.
						prewDragedPos = index;
						heightIsValid = false;
						x = pp.LineIndent;
						return offset;
					}
					break;
				}
				}
			}
			return offset;
		}

		/// <summary>
		/// Closes the line that ends before index. Elements from prewDragedPos up to index get the
		/// alignment offset and are dropped by the line height onto its lower edge. y then advances
		/// by the spacing before the next paragraph plus the line spacing, and x resets to the line
		/// indent.
		/// </summary>
		private void updateLocations_newLine(ref float x, ref float y, ref int prewDragedPos, float wrapBound, int index, float height, ref bool heightIsValid, ParagraphProperties pp)
		{
			float value = this.calcAlignOffset(ref x, ref y, ref prewDragedPos, wrapBound, index, height, ref heightIsValid, pp);
			for (int i = prewDragedPos; i < index; i++)
			{
				PrintElement printElement = this.Document.Elements[i] as PrintElement;
				if (printElement != null)
				{
					printElement.Location = new PointF(printElement.Location.X + value, printElement.Location.Y + height);
				}
			}
			if (pp != null && pp.Owner.NextParagraph != null)
			{
				ParagraphProperties paragraphProperties = pp.Owner.NextParagraph.Properties;
				y += (float)paragraphProperties.SpacingBefore * height;
			}
			prewDragedPos = index;
			// A multiplier LineSpacing scales the line height, e.g. 1.5 with height 20 adds 30.
			// Otherwise LineSpacing acts as a minimum, so 12 with height 20 adds 20. A null pp
			// adds just the height.
			if (pp != null && pp.LineSpacingMult)
			{
				y += height * pp.LineSpacing;
			}
			else
			{
				y += Math.Max((pp == null) ? 0f : pp.LineSpacing, height);
			}
			heightIsValid = false;
			if (pp != null)
			{
				x = pp.LineIndent;
			}
		}

		/// <summary>
		/// Moves x to the next multiple of 20, e.g. 35 goes to 40. A value already on a stop still
		/// advances, so 40 goes to 60.
		/// </summary>
		private void updateLocations_tab(ref float x)
		{
			x = (float)((Math.Truncate((double)(x / 20f)) + 1.0) * 20.0);
		}

		/// <summary>
		/// Walks back from iCurIndex to the start of the current unbreakable run. The walk stops at
		/// a paragraph, a tab, an embedded block or whitespace text, and returns the index just
		/// after that stop, or 0 if none is found.
		/// </summary>
		private int getFirstIndexOfNonBreakingText(int iCurIndex)
		{
			int index = iCurIndex;
			int nonBreakingIndex = -1;
			while (index >= 0)
			{
				if (this.Document.Elements[index] is NonBreakingSpaceElement)
				{
					nonBreakingIndex = index;
				}
				bool isParagraph = this.Document.Elements[index] is ParagraphDelimiter;
				bool isTab = this.Document.Elements[index] is TabElement;
				bool isEmbeded = this.Document.Elements[index] is McEmbededBlock;
				// Whitespace directly before a non-breaking space does not stop the walk. For
				// example, [P, "a", " ", NBSP, "b"] from index 4 passes the space at 2, stops at P
				// and returns 1.
				bool isWhiteSpace = index != nonBreakingIndex - 1 && this.Document.Elements[index] is PrintText && (this.Document.Elements[index] as PrintText).IsWhiteSpace();
				if (isParagraph || isTab || isEmbeded || isWhiteSpace)
				{
					break;
				}
				index--;
			}
			return index + 1;
		}

		private void updateLocations(bool lazy)
		{
			try
			{
				if (this.Document != null)
				{
					float y = 0f;
					float x = 0f;
					float maxWidth = 0f;
					int textLength = 0;
					bool heightIsValid = true;
					float lineHeight = 0f;
					int prewDragedPos = 0;
					bool paragraphHasElements = false;
					bool inNonBreakingRun = false;
					// ByDocument wraps at the document's width, ByWindow at the visible width,
					// ByDefault at 612, and any other mode never wraps.
					float wrapBound = this.Document.WordWrap == WordWrapMode.ByDocument ? this.Document.WordWrapWidth : ((this.Document.WordWrap == WordWrapMode.ByWindow) ? _visibleAreaSize.Width : ((this.Document.WordWrap == WordWrapMode.ByDefault) ? 612f : float.MaxValue));
					ParagraphProperties paragraphProperties = null;
					for (int i = 0; i < this.Document.Elements.Count; i++)
					{
						Element element = this.Document.Elements[i];
						if (element is ParagraphDelimiter)
						{
							// The line before a ParagraphDelimiter is closed with the previous
							// paragraph's properties; only afterwards do the new paragraph's
							// properties and indents take effect.
							this.updateLocations_newLine(ref x, ref y, ref prewDragedPos, wrapBound, i, lineHeight, ref heightIsValid, paragraphProperties);
							paragraphProperties = (element as ParagraphDelimiter).Properties;
							x = (float)paragraphProperties.FirstLineIndent;
							x += (float)paragraphProperties.LineIndent;
							inNonBreakingRun = false;
						}
						if (element is PrintElement)
						{
							if (element is NonBreakingSpaceElement)
							{
								inNonBreakingRun = true;
							}
							if (element is TabElement)
							{
								inNonBreakingRun = false;
								this.updateLocations_tab(ref x);
							}
							if (element is PrintText && (element as PrintText).IsWhiteSpace())
							{
								inNonBreakingRun = false;
							}
							if (element is McEmbededBlock)
							{
								inNonBreakingRun = false;
							}
							PrintElement printElement = element as PrintElement;
							// An element marked as both superscript and subscript has both flags
							// cleared.
							if ((printElement.TextProperties.FontEffects & (Effects.Superscript | Effects.Subscript)) == (Effects.Superscript | Effects.Subscript))
							{
								printElement.TextProperties.FontEffects &= ~(Effects.Superscript | Effects.Subscript);
							}
							bool placed = false;
							// An element that would run past wrapBound breaks the line. Inside a
							// non-breaking run, the break goes before the run's first element
							// instead of before this element.
							if (x + printElement.Size.Width > wrapBound)
							{
								if (inNonBreakingRun)
								{
									int firstIndexOfNonBreakingText = this.getFirstIndexOfNonBreakingText(i);
									this.updateLocations_newLine(ref x, ref y, ref prewDragedPos, wrapBound, firstIndexOfNonBreakingText, lineHeight, ref heightIsValid, paragraphProperties);
									PointF location = printElement.Location;
									// If the element, at its location as it stands, fits after the
									// break, layout restarts from the run's first element, so the
									// whole run moves to the new line.
									if (location.X + printElement.Size.Width < wrapBound)
									{
										element = this.Document.Elements[firstIndexOfNonBreakingText];
										printElement = (this.Document.Elements[firstIndexOfNonBreakingText] as PrintElement);
										i = firstIndexOfNonBreakingText;
									}
									else
									{
										// Otherwise the run cannot fit either way. The finished
										// elements are aligned and dropped, this element takes the
										// Y of the run's first element, y advances one line, and
										// placed keeps it from being repositioned below.
										float value = this.calcAlignOffset(ref x, ref y, ref prewDragedPos, wrapBound, i, lineHeight, ref heightIsValid, paragraphProperties);
										for (int j = prewDragedPos; j < i; j++)
										{
											PrintElement printElement2 = this.Document.Elements[j] as PrintElement;
											if (printElement2 != null)
											{
												printElement2.Location = new PointF(printElement2.Location.X + value, printElement2.Location.Y + lineHeight);
											}
										}
										printElement.Location = new PointF(printElement.Location.X, (this.Document.Elements[firstIndexOfNonBreakingText] as PrintElement).Location.Y);
										prewDragedPos = i;
										y += lineHeight;
										placed = true;
									}
								}
								else
								{
									this.updateLocations_newLine(ref x, ref y, ref prewDragedPos, wrapBound, i, lineHeight, ref heightIsValid, paragraphProperties);
								}
							}
							// A line's height is the tallest element on it; heightIsValid is false right
							// after a line break, which resets the running maximum to this
							// element's height.
							lineHeight = Math.Max(heightIsValid ? lineHeight : 0f, printElement.Size.Height);
							heightIsValid = true;
							if (!placed)
							{
								// TextProperties.Offset raises or lowers the element from the
								// line's top; a later line break adds the line height.
								printElement.Location = new PointF(x, y - printElement.TextProperties.Offset);
								x += printElement.Size.Width;
							}
							// Tabs and non-breaking spaces nested inside a block also move x and
							// change the non-breaking run state, so the text after the block is
							// placed correctly.
							if (element is PrintBlock)
							{
								foreach (Element current in (element as PrintBlock).Elements)
								{
									ParagraphDelimiter paragraphDelimiter = element as ParagraphDelimiter;
									if (current is PrintElement)
									{
										if (current is TabElement)
										{
											if (paragraphDelimiter != null && paragraphDelimiter.Properties.TabIndent != null && Util.FGT((double)(paragraphDelimiter.Properties.TabIndent ?? 0f), (double)x))
											{
												x = paragraphDelimiter.Properties.TabIndent ?? 0f;
											}
											else
											{
												this.updateLocations_tab(ref x);
											}
										}
									}
									else if (current is NonBreakingSpaceElement && !inNonBreakingRun)
									{
										inNonBreakingRun = true;
									}
									else if (inNonBreakingRun && current is PrintText && (current as PrintText).IsWhiteSpace())
									{
										inNonBreakingRun = false;
									}
								}
								paragraphHasElements = true;
							}
							textLength += printElement.Length;
							maxWidth = Math.Max(x, maxWidth);
							paragraphHasElements = true;
						}
						paragraphHasElements &= !(element is ParagraphDelimiter);
					}
					// The last line is closed with index Count, which also keeps Justify from
					// stretching it.
					this.updateLocations_newLine(ref x, ref y, ref prewDragedPos, wrapBound, this.Document.Elements.Count, lineHeight, ref heightIsValid, paragraphProperties);
					maxWidth += 100f;
					int visibleHeight = this.Height;
					if (this.hScrollBar.Visible)
					{
						visibleHeight -= this.hScrollBar.Height;
					}
					// WinForms scroll bars can reach only Maximum minus LargeChange plus one, so
					// LargeChange is added to the overflow. For example, content 1000 high in a
					// 400 view gives SmallChange 50, LargeChange 100 and Maximum 700.
					int overflow = (int)y - visibleHeight;
					if (Math.Max(0, overflow) != this.vScrollBar.Maximum)
					{
						this.vScrollBar.SmallChange = (int)y / 20;
						int largeChange = (int)y / 10;
						this.vScrollBar.LargeChange = largeChange;
						this.vScrollBar.Maximum = Math.Max(0, overflow + largeChange);
					}
					this.vScrollBar.Enabled = (overflow > 0);
					// The horizontal range is the widest line plus a margin of 100, minus the
					// visible width; the bar is enabled only when that range is nonzero.
					if (Math.Max(0, (int)maxWidth - this._visibleAreaSize.Width) != this.hScrollBar.Maximum)
					{
						this.hScrollBar.Maximum = Math.Max(0, (int)maxWidth - this._visibleAreaSize.Width);
						this.hScrollBar.Enabled = (this.hScrollBar.Maximum != 0);
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Client coordinates are turned into document coordinates by adding the scroll values. The
		/// first PrintElement whose box, running up from its Location by its height and across its
		/// width, strictly contains the point is returned. A point on an edge or in empty space
		/// gives null.
		/// </summary>
		private PrintElement getElemetByPoint(Point pt)
		{
			float pointX = pt.X + (float)this.hScrollBar.Value;
			float pointY = pt.Y + (float)this.vScrollBar.Value;
			List<Element> elements = this.Document.Elements;
			PrintElement printElement = null;
			for (int i = 0; i < elements.Count; i++)
			{
				if (elements[i] is PrintElement)
				{
					printElement = (elements[i] as PrintElement);
					PointF location = printElement.Location;
					if (location.Y - printElement.Size.Height < pointY)
					{
						PointF location2 = printElement.Location;
						if (location2.Y > pointY)
						{
							PointF location3 = printElement.Location;
							if (location3.X < pointX && printElement.Location.X + printElement.Size.Width > pointX)
							{
								return printElement;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// printedLength is the number of characters before this element in the document, and
		/// selStart and selLength describe the selection in the same units. Text that lies wholly
		/// outside the visible area, or is empty, is not drawn.
		/// </summary>
		private void drawText(PrintText pt, int printedLength, int selStart, int selLength, Brush selectionBrush, float rYUpperLeft, float rLineSpacingCoef)
		{
			try
			{
				PointF location = pt.Location;
				float screenX = location.X - hScrollBar.Value;
				PointF location2 = pt.Location;
				float screenY = location2.Y - vScrollBar.Value;
				if (screenY <= Height)
				{
					if (screenY + pt.Size.Height > 0f)
					{
						if (screenX < _visibleAreaSize.Width)
						{
							if (screenX + pt.Size.Width > 0f && pt.Text != "")
							{
								// The selection is clipped to this element, e.g. printedLength 10,
								// text length 5, selStart 12 and selLength 10 give characters 2 to
								// 5. The prefix widths are scaled by the laid-out width over the
								// measured width, so the highlight lines up with the laid-out
								// text.
								if (selLength != 0 && printedLength + pt.Text.Length > selStart && printedLength < selStart + selLength)
								{
									int val = selStart - printedLength;
									int selFrom = Math.Max(0, val);
									int val2 = selStart + selLength - printedLength;
									int selTo = Math.Min(pt.Text.Length, val2);
									SizeF size = pt.Size;
									float widthScale = size.Width / this._measureDel(pt.Text, pt.TextProperties.Font).Width;
									PointF location3 = pt.Location;
									float selLeft = location3.X + this._measureDel(pt.Text.Substring(0, selFrom), pt.TextProperties.Font).Width * widthScale;
									float selRight = pt.Location.X + this._measureDel(pt.Text.Substring(0, selTo), pt.TextProperties.Font).Width * widthScale;
									float x = selLeft - hScrollBar.Value - 1f;
									float width = selRight - selLeft + 1f;
									float height = Font.Height * rLineSpacingCoef + 1f;
									rYUpperLeft -= 1f;
									if (selectionBrush == null)
									{
										selectionBrush = new SolidBrush(SystemColors.Highlight);
									}
									this.gbuf.Graphics.FillRectangle(selectionBrush, x, rYUpperLeft, width, height);
								}
								// Text made only of whitespace is drawn only when its font is
								// underlined, since the underline is then visible.
								bool underline = pt.TextProperties.Font.Underline;
								for (int i = 0; i < pt.Text.Length; i++)
								{
									underline |= !char.IsWhiteSpace(pt.Text[i]);
									if (underline)
									{
										break;
									}
								}
								if (underline)
								{
									// Superscript and subscript text is drawn at 0.8 of the font
									// size and moved up or down by 0.2 of the font height. Text
									// without a brush is drawn in black.
									if ((pt.TextProperties.FontEffects & Effects.Superscript) == Effects.Superscript)
									{
										TextRenderer.DrawText(this.gbuf.Graphics, pt.Text, FontCacher.GetFont(new FontDescriptor(pt.TextProperties.Font)
										{
											Size = pt.TextProperties.Font.Size * 0.8f
										}), new Point((int)screenX, (int)(screenY - pt.TextProperties.Font.Height * 0.2f)), (pt.TextProperties.Brush ?? (Brushes.Black as SolidBrush)).Color, TextFormatFlags.Bottom | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
									}
									else if ((pt.TextProperties.FontEffects & Effects.Subscript) == Effects.Subscript)
									{
										TextRenderer.DrawText(this.gbuf.Graphics, pt.Text, FontCacher.GetFont(new FontDescriptor(pt.TextProperties.Font)
										{
											Size = pt.TextProperties.Font.Size * 0.8f
										}), new Point((int)screenX, (int)(screenY + pt.TextProperties.Font.Height * 0.2f)), (pt.TextProperties.Brush ?? (Brushes.Black as SolidBrush)).Color, TextFormatFlags.Bottom | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
									}
									else
									{
										TextRenderer.DrawText(this.gbuf.Graphics, pt.Text, pt.TextProperties.Font, new Point((int)screenX, (int)screenY), (pt.TextProperties.Brush ?? (Brushes.Black as SolidBrush)).Color, TextFormatFlags.Bottom | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
									}
								}
							}
						}
					}
				}
			}
			catch
			{
			}
		}
	}
}
