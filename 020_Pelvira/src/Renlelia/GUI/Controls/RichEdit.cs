/*
 * A user control that shows and edits the parsed RTF document. Setting Rtf parses the text into a
 * _Document, keeps the previous measuring function, resets the caret and lays out every element in
 * updateLocations. draw paints the visible elements and the selection into a back buffer and
 * renders it. Keyboard and mouse input move the caret, change the selection or edit through
 * _Caret, then call Refresh to lay out and paint again. Reading Rtf writes the elements back out,
 * collecting fonts and colors in a _StringifyState to build the header tables.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Pelvira.Text.RTF;

namespace Renlelia.GUI.Controls {
	/// <summary>
	/// Подмножество реализации контрола форматированного текста RichEdit.
	/// Функциональность:
	///  - Формат: MicroSoft Rich Text Format.
	///  - Редактор поддерживает только парсинг документов, в которых атрибуты (теги) не содержащие параметод находятся либо в правой скобке, либо в позиции без скобок в перед параметрами.
	///  - Поддерживаемый форматированный текст: Plain text + Bold + Italic + Underline + Font size + Font family + Font color.
	///  - Поддерживаемая табуляция/отступы: Tab + Left + Left First Line, абзац без отступа.
	///  - Поддерживаемое выравнивание: Left.
	///  - Поддерживаемая нумерация: маркеры.
	///  - Поддерживаемые спецсимволы: 
	///     - Скрытый текст (vN).
	///  - Распознаются тэги MultiCAD mcembed.
	/// </summary>
    public sealed partial class RichEdit : UserControl, IDisposable {
		/// <summary>
		/// Typographic format that measures trailing spaces and neither wraps nor clips. Measuring
		/// and drawing both use it, so the widths used for layout are the widths painted.
		/// </summary>
		static readonly StringFormat stringFormat = new StringFormat(StringFormat.GenericTypographic) {
			FormatFlags =
				StringFormatFlags.FitBlackBox |
				StringFormatFlags.MeasureTrailingSpaces |
				StringFormatFlags.NoWrap |
				StringFormatFlags.NoClip
		};
		/// <summary>
		/// The control's own Graphics. The caret draws on it directly, outside the buffer.
		/// </summary>
		Graphics graphics;
		/// <summary>
		/// Back buffer that draw paints into and renders to the screen. The measuring function also
		/// measures with it.
		/// </summary>
		BufferedGraphics gbuf;

		/// <summary>
		/// Lock shared by measuring and drawing. Measuring changes the shared stringFormat's
		/// ranges.
		/// </summary>
		object syncObject = new Object();

		#region Rich text format.
        /// <summary>
        /// Parsed tree of the last RTF assigned. The document is built from it.
        /// </summary>
        Node rtf;
		//экземпляр документа (форматированный текст)
		_Document document;
		/// <summary>
		/// Forwards to the document. The setter assigns only a different function, because the
		/// document's setter remeasures every element.
		/// </summary>
		MeasureDelegate measureDel {
			get { return document.MeasureDelegate; }
			set { if (document != null && document.MeasureDelegate != value) document.MeasureDelegate = value; }
		}
		#endregion Rich text format.
		
		/// <summary>
		/// Created in the constructor before the first Rtf assignment, which resets its position.
		/// </summary>
		_Caret caret;
		//Положение курсора, используется для выделения
		int prewPos;
		/// <summary>
		/// Set by OnKeyPress so that the position change caused by typing does not extend a
		/// selection while Shift is held for a capital letter.
		/// </summary>
		bool suppressAutoSelect;
		WordWrapMode wordWrap;
		public WordWrapMode WordWrap {
			get { return wordWrap; }
			// Changing the mode lays everything out again, because the wrap width depends on it.
			set {
				if (wordWrap != value) {
					wordWrap = value;
					this.updateLocations(true);
					Refresh(); } }
		}
        /// <summary>
        /// Reads through the caret. Before the caret exists, the default font is returned.
        /// </summary>
        public override Font Font {
            get {
                if (caret != null)
                    return caret.Font;
                return FontCacher.GetFont(new FontDescriptor()) ;
            }
            set {
                caret.Font = value;
            }
        }
		public ScrollBars ScrollBars {
            get { return (hScrollBar1.Visible ? System.Windows.Forms.ScrollBars.Horizontal : System.Windows.Forms.ScrollBars.None) | (vScrollBar1.Visible ? System.Windows.Forms.ScrollBars.Vertical : System.Windows.Forms.ScrollBars.None); }
            set { hScrollBar1.Visible = (value & ScrollBars.Horizontal) != 0;  vScrollBar1.Visible = (value & ScrollBars.Vertical) != 0; }
        }
        public int Position {
			get { return caret.Position; }
			set { caret.Position = value; }
		}
        /// <summary>
        /// Возвращает/устанавливает текущую нумерацию (или маркировку) у текущего абзаца.
        /// При изменении нумерация применяется ко всем абзацам выделения.
        /// </summary>
		public NumerationMode Numeration {
			// Searches back from the caret's element to the nearest delimiter, which holds the
			// paragraph's numeration. Finding none gives None.
			get {
				int i = this.caret.CurrentElementIndex;
				while (i >= 0 && !(this.document.Elements[i] is _ParagraphDelemitter))
					i--;
				if (i >= 0)
					return (this.document.Elements[i] as _ParagraphDelemitter).Properties.Numeration.Mode;
				return NumerationMode.None; }
			// Finds the paragraph at the caret and, when there is a selection, the paragraph at
			// the selection's other end. It walks NextParagraph links from the earlier one to the
			// later one, setting the mode and calling Update on each, because a numeration change
			// alone does not remeasure. The caret is saved before and restored after.
			set {
                caret.Push();
				int i = this.caret.CurrentElementIndex;
				while (i >= 0 && !(this.document.Elements[i] is _ParagraphDelemitter))
					i--;
				_ParagraphDelemitter first = this.document.Elements[i] as _ParagraphDelemitter;
				bool selectionInversed = false;
				if (caret.SelectionLength != 0) {
					// The other end of the selection: SelectionStart plus SelectionLength when the
					// caret sits at SelectionStart, otherwise SelectionStart.
					caret.Position = caret.SelectionStart == caret.Position ? caret.SelectionStart + caret.SelectionLength : caret.SelectionStart;
					selectionInversed = i > caret.CurrentElementIndex;
					i = caret.CurrentElementIndex;
					while (i >= 0 && !(document.Elements[i] is _ParagraphDelemitter))
						i--; }
				_ParagraphDelemitter last = this.document.Elements[i] as _ParagraphDelemitter;
                if (selectionInversed) {
                    for (_ParagraphDelemitter pd = last; ; pd = pd.NextParagraph) {
                        pd.Properties.Numeration.Mode = value;
                        pd.Update();
                        if (pd == first)
                            break;
                    }
                }
                else {
                    for (_ParagraphDelemitter pd = first; ; pd = pd.NextParagraph) {
                        pd.Properties.Numeration.Mode = value;
                        pd.Update();
                        if (pd == last)
                            break;
                    }
                }
                caret.Pop();
				this.Refresh(); }
        }

        //Конструктор по умолчанию.
		public RichEdit()
        {
            #region Comonents
            InitializeComponent();
			vScrollBar1.KeyDown += ScrollBars_KeyDown;
			hScrollBar1.KeyDown += ScrollBars_KeyDown;
			vScrollBar1.KeyPress += ScrollBars_KeyPress;
			hScrollBar1.KeyPress += ScrollBars_KeyPress;
			vScrollBar1.KeyUp += ScrollBars_KeyUp;
			hScrollBar1.KeyUp += ScrollBars_KeyUp;
			wordWrap = WordWrapMode.ByWindow;
			// The caret must exist before Rtf is assigned, because the Rtf setter resets
			// caret.Position and layout reads it.
			caret = new _Caret(this);
			caret.FontChanged += (x, y) => OnFontChanged(y);
			caret.PositionChanging += caret_PositionChanging;
			caret.PositionChanged += caret_PositionChanged;
			// Starts with a one-paragraph document. The measuring function is attached only later,
			// and assigning it measures the elements parsed here.
			this.Rtf = "{\\rtf1 \\par}";
			// Allocates the Graphics and back buffer that the measuring function needs.
			this.OnResize(new EventArgs());
			#endregion Components
			// Measures str as one character range inside an unbounded rectangle. An empty string
			// gets zero width and the font's line height, and the height is never below
			// font.Height. A null font falls back to the caret's font.
			measureDel = (str, font) => {
				lock (syncObject) {
					font = font ?? caret.Font;
					try {
						if (str.Length == 0)
							return new SizeF(0, font.Height);
						CharacterRange[] a = new CharacterRange[] { new CharacterRange(0, str.Length) };
						stringFormat.SetMeasurableCharacterRanges(a);
						var regions = this.gbuf.Graphics.MeasureCharacterRanges(
							str, font, new RectangleF(0, 0, 2147483647, 2147483647), stringFormat);
						if (a.Length == 0)
							return new SizeF(0, font.Height);
						var s = regions[0].GetBounds(this.graphics).Size;
						return new SizeF(s.Width, Math.Max(s.Height, font.Height));
					} catch { throw; }
				}
			}; // RichEdit.measureDelegate.
        }// RichEdit().
        //Обновляет выделение при смещении курсора.
        private void caret_PositionChanged(object sender, EventArgs e) {
			// With Shift held, the selection starts at the new caret position and its length runs
			// back to the anchor prewPos. Moving right from 5 to 8 gives start 8 and length -3.
			if (suppressAutoSelect) {
				suppressAutoSelect = false;
				return; }
			if ((ModifierKeys & Keys.Shift) != 0) {
				caret.SelectionLength = -caret.Position + prewPos;
				caret.SelectionStart = caret.Position;
				draw();
			}
		}
        //Обозначет начальную точку выделения.
		private void caret_PositionChanging(object sender, EventArgs e) {
			// Captures the anchor before the caret moves. With no selection the anchor is the
			// current position. With a selection, it is the end the caret is not at: start 8 with
			// length -3 and the caret at 8 gives 5.
			if ((ModifierKeys & Keys.Shift) != 0) {
				prewPos = caret.Position;
				if (caret.Position == caret.SelectionStart)
					prewPos += caret.SelectionLength;
				else if (caret.SelectionLength != 0)
					prewPos = caret.SelectionStart;
			}
		}
        //Ввод с клавиатуры
		private void ScrollBars_KeyPress(object sender, KeyPressEventArgs e) {
			// Keys typed while a scroll bar has focus are handled as if they were typed in the
			// editor.
			OnKeyPress(e);
			e.Handled = true;
		}
		//Обработка действий с клавиатурой (окончание нажатия).
		private void ScrollBars_KeyUp(object sender, KeyEventArgs e) {
			// Rebuilds the key message for this control and runs it through PreProcessMessage.
			// Keys pressed with a scroll bar focused therefore reach the editor's key handling.
			// KeyDown does the same.
			Message msg = Message.Create(this.Handle, 257, (IntPtr)(int)e.KeyCode, IntPtr.Zero);
			PreProcessMessage(ref msg);
			e.Handled = true;
		}
        //Обработка действий с клавиатурой (нажатие).
		private void ScrollBars_KeyDown(object sender, KeyEventArgs e) {
			Message msg = Message.Create(this.Handle, 256, (IntPtr)(int)e.KeyCode, IntPtr.Zero);
			PreProcessMessage(ref msg);
			e.Handled = true;
		}

		#region Implement IDisposable
		/// <summary>
		/// Component.Dispose calls Dispose(true), which already disposes the caret. The second
		/// caret.Dispose finds blinkThread null.
		/// </summary>
		public void Dispose() {
			base.Dispose();
			caret.Dispose();
		}
		#endregion

		#region	RTF
		#region Stringify
		/// <summary>
		/// Collects, while the elements are written in order, the font and color indices and the
		/// last written color, font, size, indents and numeration. Each element therefore writes
		/// only the control words that changed. Black is preset as color 0, and ColorIndex and
		/// FontIndex start at 0, so black text in the first font writes no \cf or \f. FontSize
		/// starts at 0, so the first text always writes \fs.
		/// </summary>
		class _StringifyState {
			public Dictionary<Font, int> Fonts;
			public Dictionary<Color, int> Colors;
			public int FontIndex;
			public int ColorIndex;
			public FontStyle Style;
			public float FontSize;
			public float VertivalOffset;
			public float FirstLineIndent;
			public float LineIndent;
			public NumerationSettings Numeration;
			public _StringifyState() {
				Fonts = new Dictionary<Font, int>();
				Colors = new Dictionary<Color, int>();
				Colors.Add(Color.Black, 0);
				Style = FontStyle.Regular; } }

        #endregion Stringify
		/// <summary>
		/// Представление в формате RTF.
		/// </summary>
		[Browsable(false)]
		public string Rtf {
			// Writes the elements from index 1, leaving out the seed delimiter whose settings the
			// header's \pard covers. The header is built after the body, because the font and
			// color tables are complete only once every element has registered its font and color.
			get {
				_StringifyState sstate = new _StringifyState();
				StringBuilder rtf = new StringBuilder();
				int o = document.Elements.Count;
				bool pd = false;
				for (int i = 1; i < o; i++) {
					rtf.Append(document.Elements[i].ToRtf(sstate));
					// pd stays true while the output ends in a delimiter followed only by blank
					// texts. Otherwise a final \par is appended.
					pd = document.Elements[i] is _ParagraphDelemitter ||
						(pd && document.Elements[i] is _PrintText && ((document.Elements[i] as _PrintText).Text ?? "").Trim() == ""); }
				if (!pd)
					rtf.Append("\\par");
				StringBuilder result = new StringBuilder("{\\rtf1", rtf.Length);
				result.Append("\\ansi");
				// Code page of the system's default encoding.
				result.Append("\\ansicpg" + Encoding.Default.CodePage);
                result.Append("\\deff0");
				// Language id taken from the current culture's keyboard layout id.
				result.Append("\\deflang" + System.Threading.Thread.CurrentThread.CurrentCulture.KeyboardLayoutId);
				Font[] fts = sstate.Fonts.Keys.ToArray();
				if (fts.Length > 0) {
					result.Append("{\\fonttbl");
					for (int i = 0; i < fts.Length; i++) {
						result.Append("{\\f" + i);
						if (i == 0)
							result.Append("\\fnil");
						result.Append("\\fcharset" + fts[i].GdiCharSet);
						result.Append(" " + fts[i].FontFamily.Name);
						result.Append(";}"); }
					result.Append("}"); }
				List<KeyValuePair<Color, int>> colors = new List<KeyValuePair<Color, int>>(sstate.Colors.Count);
				foreach (var v in sstate.Colors)
					colors.Add(v);
				if (colors.Count > 1) {
					result.Append("{\\colortbl");
					for (int i = 1; i < colors.Count; i++) {
						Color x = colors[i].Key;
						result.Append(";\\red");
						result.Append(x.R);
						result.Append("\\green");
						result.Append(x.G);
						result.Append("\\blue");
						result.Append(x.B); }
					result.Append(";}"); }
				result.Append("\\uc1");
				result.Append("\\pard");
				result.Append(rtf);
				result.Append("}");
				return result.ToString(); }
			set {
				// If the parse with the extra flag yields null, the text is wrapped by plainToRtf
				// as one plain paragraph and parsed again.
				this.rtf = Node.Parse(value, true) ?? Node.Parse(plainToRtf(value));
                MeasureDelegate measureDelegate = null;
                // The new document has no measuring function, so the old one is carried over
                // before the caret and layout use the document.
                if (document != null)
                    measureDelegate = document.MeasureDelegate;
                document = new _Document(rtf);
				if (measureDelegate != null)
                    document.MeasureDelegate = measureDelegate;
                caret.Position = 0;
				updateLocations(true);
			}
		}
		/// <summary>
		/// Wraps plain text in a minimal RTF document with one paragraph, using the same language
		/// and code page words as the Rtf getter.
		/// </summary>
		static string plainToRtf(string plain) {
			StringBuilder result = new StringBuilder("{\\rtf1");
			result.Append("\\ansi");
			result.Append("\\deflang" + System.Threading.Thread.CurrentThread.CurrentCulture.KeyboardLayoutId);
			result.Append("\\ansicpg" + Encoding.Default.CodePage);
			result.Append("\\pard ");
			result.Append(new Plain(plain ?? "").ToString());
			result.Append("\\par}");
			return result.ToString(); }
		#endregion
		//
		//
		//---------------------------------------------------------
		//events begin.
		//
        //События клавиатуры (для текстового контрола).
		public override bool PreProcessMessage(ref Message msg) {
			// Handles the key-down message. Left and Right move the caret one position and clear a
			// selection unless Shift is held. Left stops at 0, and the Position setter clamps
			// Right. WParam is zeroed for the arrows and for Up and Down. Delete is a step right
			// followed by a backspace, so at the end of the text, where the step is clamped,
			// nothing is removed.
			switch (msg.Msg) {
				case 256: {
					Keys kcode = (Keys)(int)msg.WParam;
					switch (kcode) {
						case Keys.Left:
							if ((ModifierKeys & Keys.Shift) == 0 && caret.SelectionLength != 0) {
								caret.SelectionLength = 0;
								draw(); }
							caret.Position = caret.Position > 0 ? caret.Position - 1 : 0;
							caret.Redraw();
							msg.WParam = (IntPtr)0;
							break;
						case Keys.Right:
							if ((ModifierKeys & Keys.Shift) == 0 && caret.SelectionLength != 0) {
								caret.SelectionLength = 0;
								draw(); }
							caret.Position += 1;
							caret.Redraw();
							msg.WParam = (IntPtr)0;
							break;
						case Keys.Up:
						case Keys.Down:
							msg.WParam = (IntPtr)0;
							break; }
					switch (kcode) {
						case Keys.Delete:
							int p = caret.Position;
							caret.Position += 1;
							if (caret.Position != p) {
								caret.RemoveChar();
								Refresh();
								caret.Redraw(); }
							break;
						case Keys.Back:
							caret.RemoveChar();
							Refresh();
							caret.Redraw();
							break; }
					break; } }
			return base.PreProcessMessage(ref msg); }
        //Обновление
		public override void Refresh() {
			// Lays out again when the buffer exists, then paints at once through OnPaint instead
			// of invalidating.
			if (gbuf != null)
				updateLocations(true);
			PaintEventArgs e = new PaintEventArgs(gbuf.Graphics, this.ClientRectangle);
			OnPaint(e);
			e.Dispose(); }
        //Обновление координат текста
		void updateLocations(bool lazy) {
			try {
				if (document == null)
					return;
				List<float> tabStops = null;
                float y = 0f, x = 0f;
                float width = 612;
				int charIndex = 0;
                float lineIndent = 0;
                bool heightIsValid = true;
                float height = 0;
				int prewDragedPos = 0;
				// Wrap width: 612 for ByDocument and ByDefault, the client width minus a visible
				// vertical scroll bar for ByWindow, and no wrapping otherwise.
				float windowWrap = wordWrap == WordWrapMode.ByDocument ? width :
					wordWrap == WordWrapMode.ByWindow ? this.ClientSize.Width - (vScrollBar1.Visible ? vScrollBar1.Width : 0) :
					wordWrap == WordWrapMode.ByDefault ? 612 : float.MaxValue;
				// Moves the elements of the closed line down, starts the next line at the
				// paragraph's left indent, and makes the next element start a fresh height.
				Action<int> dragg = (index) => {
					for (int i = prewDragedPos; i < index; i++)
						if (document.Elements[i] is _PrintElement) {
							(document.Elements[i] as _PrintElement).Location = new PointF(
								(document.Elements[i] as _PrintElement).Location.X,
								(document.Elements[i] as _PrintElement).Location.Y + height); }
                    prewDragedPos = index;
                    y		+= height;
					heightIsValid = false;
					x = lineIndent; };
                // Moves x to the first stop past it, then rounds up to the next multiple of 20: 45
                // becomes 60, and 40 also becomes 60.
                Action nextTab = () => {
                    if (tabStops != null)
						foreach (float i in tabStops) {
							float j = (float)i;
							if (j > x) {
								x = j;
								break; } }
                    x = (float)((Math.Truncate((double)(x / 20f)) + 1.0) * 20.0);
				};
				for (int i = 0; i < document.Elements.Count; i++) {
					_Element el = document.Elements[i];
					// A delimiter closes the previous line. Being itself a block, it is then
					// placed at the paragraph start like any print element, so its bullet and tab
					// come first on the line.
					if (el is _ParagraphDelemitter) {
						dragg(i);
						x = (el as _ParagraphDelemitter).Properties.FirstLineIndent;
						lineIndent = (el as _ParagraphDelemitter).Properties.LineIndent;
						x += lineIndent; }
					if (el is _PrintElement) {
						if (el is _TabElement)
							nextTab();
						_PrintElement pel = el as _PrintElement;

						if (x + pel.Size.Width > windowWrap)
							dragg(i);
						height = Math.Max(heightIsValid ? height : 0, pel.Size.Height);
						heightIsValid = true;
						pel.Location = new PointF(x, y - pel.Size.Height * 0.84f - pel.TextProperties.Offset);
						x += pel.Size.Width;
						if (el is _PrintBlock) {
							foreach (_Element e in (el as _PrintBlock).Elements) {
								if (e is _TabElement)
									nextTab(); } }
						charIndex += pel.Length; } }
                // Closes the last line.
                dragg(document.Elements.Count);
                // Assigning the caret's position again moves its point to the new element
                // locations.
                this.caret.Position = this.caret.Position;
			} catch {
            }
		} // updateLocations().
		/// <summary>
		/// Adds the element's far corner to w and h even when it is off screen, so draw can size
		/// the scroll ranges from the whole content. It paints only elements that overlap the
		/// visible area.
		/// </summary>
		void drawText(_PrintText pt, int printedLength, int selStart, int selLength, Brush selectionBrush, ref float w, ref float h) {
			try {
			PointF pp = pt.Location;
			float x = pp.X - hScrollBar1.Value;
            pp = pt.Location;
            float y = pp.Y - vScrollBar1.Value;
			w = Math.Max(pt.Location.X + pt.Size.Width, w);
			h = Math.Max(pt.Location.Y + pt.Size.Height, h);
            if (y < this.Height) {
				if (y + pt.Size.Height > 0.0) {
					if (x < this.ClientSize.Width - (vScrollBar1.Visible ? vScrollBar1.Width : 0)) {
						if (x + pt.Size.Width > 0.0 && pt.Text != "") {
							// The selection is in document positions, and printedLength is this
							// element's first position. With printedLength 10, "hello" and a
							// selection over 12..20, characters 2..5 are filled, from the width of
							// "he" to the width of "hello".
							if (selLength != 0 && printedLength + pt.Text.Length > selStart && printedLength < selStart + selLength)
							{
								int i = Math.Max(0, selStart - printedLength);
								int j = Math.Min(pt.Text.Length, (selStart + selLength) - printedLength);
								PointF pos = pt.Location;
								float a = pos.X + measureDel(pt.Text.Substring(0, i), pt.TextProperties.Font).Width;
                                pos = pt.Location;
                                float b = pos.X + measureDel(pt.Text.Substring(0, j), pt.TextProperties.Font).Width;
								Graphics g = this.gbuf.Graphics;
								Brush br = selectionBrush;
								br = br ?? new SolidBrush(SystemColors.Highlight);
                                g.FillRectangle(br, a - hScrollBar1.Value, pt.Location.Y - vScrollBar1.Value,
									b - a, pt.Size.Height); }
							// An element starting with whitespace gets its selection fill but no
							// glyphs.
							if (!char.IsWhiteSpace(pt.Text[0]))
								gbuf.Graphics.DrawString(
                                    pt.Text, pt.TextProperties.Font,
									(pt.TextProperties.Brush ?? Brushes.Black), x, y, stringFormat);
                        }
					}
				} }
			} catch { }
		}
		//
		void draw() {
			// Clears the buffer and draws each visible text, including texts inside blocks. It
			// sums every print element's Length into printedLength so each text knows its document
			// position, matching the caret's counting. It then resizes the scroll bars and renders
			// the buffer.
			if (document == null)
				return;
			lock (syncObject) {
				if (gbuf != null)
					gbuf.Graphics.Clear(Color.White);
				int printedLength = 0;
                float maxw = 0, maxh = 0;
				Brush b = null;
				try {
					// A negative length means the selection ends at SelectionStart: start 8 with
					// length -3 covers 5..8.
					int selStart = this.caret.SelectionLength < 0 ? this.caret.SelectionStart + this.caret.SelectionLength : this.caret.SelectionStart;
					int selLength = Math.Abs(this.caret.SelectionLength);
					for (int i = 0; i < document.Elements.Count; i++) {
						_Element el = document.Elements[i];
						if (el is _PrintElement && (el as _PrintElement).TextProperties.Visible) {
							if (el is _PrintText) {
								_PrintText pt = el as _PrintText;
								drawText(pt, printedLength, selStart, selLength, b, ref maxw, ref maxh);
							} else if (el is _PrintBlock) {
								_PrintBlock block = el as _PrintBlock;
								for (int j = 0; j < block.Elements.Count; j++)
									if (block.Elements[j] is _PrintText)
										drawText(block.Elements[j] as _PrintText, printedLength, selStart, selLength, b, ref maxw, ref maxh); } }
						if (el is _PrintElement)
							printedLength += (el as _PrintElement).Length; }
					// The vertical range leaves out half the control height: content 1000 high in
					// a 400-high control gives a maximum of 800.
					if (Math.Max(0, (int)maxh - this.Height / 2) != vScrollBar1.Maximum) {
						vScrollBar1.Maximum = Math.Max(0, (int)maxh - this.Height / 2);
						vScrollBar1.Enabled = vScrollBar1.Maximum != 0; }
					// The horizontal range is the content width minus the visible width, and never
					// below 0.
					if (Math.Max(0, (int)maxw - (this.ClientSize.Width - (vScrollBar1.Visible ? vScrollBar1.Width : 0))) != hScrollBar1.Maximum)
					{
						hScrollBar1.Maximum = Math.Max(0, (int)maxw - (this.ClientSize.Width - (vScrollBar1.Visible ? vScrollBar1.Width : 0)));
						hScrollBar1.Enabled = hScrollBar1.Maximum != 0; }
					if (gbuf != null)
						gbuf.Render();
				} finally {
					if (b != null)
						b.Dispose(); } }
		}
        //
		protected override void OnResize(EventArgs e) {
			// Reallocates the Graphics and back buffer only when none exist yet or the control has
			// grown beyond the current clip. Shrinking keeps the larger buffer.
			if (gbuf == null || graphics == null ||
				this.Width > graphics.VisibleClipBounds.Width ||
				this.Height > graphics.VisibleClipBounds.Height) {
				if (graphics != null)
					graphics.Dispose();
				if (gbuf != null)
					gbuf.Dispose();
				graphics = this.CreateGraphics();
				gbuf = BufferedGraphicsManager.Current.Allocate(graphics, this.ClientRectangle);
				gbuf.Graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
				gbuf.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.Default;
				graphics.TextRenderingHint = gbuf.Graphics.TextRenderingHint;
				graphics.CompositingQuality = gbuf.Graphics.CompositingQuality; }
			// Only window-width wrapping depends on the control's size.
			if (wordWrap == WordWrapMode.ByWindow)
				updateLocations(true);
			draw();
			base.OnResize(e);
		} // RichEdit.OnResize().
        //Последовательность вывода 
		protected override void OnPaint(PaintEventArgs e) {
            draw();
			base.OnPaint(e);
		} // RichEdit.OnPaint().
        //Обработчик ввода с клавиатуры
		protected override void OnKeyPress(KeyPressEventArgs e) {
			base.OnKeyPress(e);
			// Enter arrives as "\r", which is whitespace, so Insert turns it into a new paragraph.
			// Backspace arrives as "\b", a control character, and is left to PreProcessMessage.
			if (char.IsLetterOrDigit(e.KeyChar) || char.IsPunctuation(e.KeyChar) ||
				char.IsSeparator(e.KeyChar) || char.IsSymbol(e.KeyChar) ||
				char.IsWhiteSpace(e.KeyChar)) {
				// Keeps the position change caused by the insert from becoming a selection when
				// Shift is held.
				suppressAutoSelect = true;
				try { caret.Insert(e.KeyChar.ToString()); } catch { }
				Refresh();
				caret.Redraw();
			} // if (Char.IsLetterOrDigit(e.KeyChar) || Char.IsPunctuation(e.KeyChar) || ...
		} // RichEdit.OnKeyPress().
		protected override void OnKeyDown(KeyEventArgs e) {
			if (e == null)
				throw new ArgumentNullException("e");
			// A length of int.MaxValue covers everything, because drawing limits the fill to each
			// element's own characters.
			if (e.KeyCode == Keys.A && e.Control) {
				caret.SelectionStart = 0;
				caret.SelectionLength = int.MaxValue;
				draw();
				return; }
			// End and Home turn a point far right or far left, at the height of the caret
			// element's line, back into a position through pointToTextpos.
			if (e.KeyCode == Keys.End) {
				if (this.caret.SelectionLength != 0) {
					caret.SelectionLength = 0;
					draw();
				}
				if (this.caret.CurrentElement != null) {
					this.caret.Position = this.pointToTextpos(
						new Point(int.MaxValue, (int)(((this.caret.CurrentElement as _PrintElement).Location.Y +
						(this.caret.CurrentElement as _PrintElement).Size.Height - vScrollBar1.Value))));
				}
				this.caret.Redraw();
				return; }
            if (e.KeyCode == Keys.Home) {
                if (this.caret.SelectionLength != 0) {
					caret.SelectionLength = 0;
					draw();
				}
                if (this.caret.CurrentElement != null) {
                    this.caret.Position = this.pointToTextpos(
                        new Point(int.MinValue, (int)(((this.caret.CurrentElement as _PrintElement).Location.Y +
                        (this.caret.CurrentElement as _PrintElement).Size.Height - vScrollBar1.Value))));
                }
                this.caret.Redraw();
                return; }
			if (e.KeyCode == Keys.C)
				return;

			// Pastes the clipboard's RTF text at the caret. Any failure is ignored.
			if (e.KeyCode == Keys.V && e.Control) {
				try {
					String str = Clipboard.GetText(TextDataFormat.Rtf);
					this.caret.Paste(str);
					Refresh();
					caret.Redraw();
				} catch { } } //Paste
			else
				base.OnKeyDown(e);
        }
        /// <summary>
        /// Прокручивает текст колесом мыши.
        /// </summary>
        protected override void OnMouseWheel(System.Windows.Forms.MouseEventArgs e)
        {
            if (e == null)
                throw new ArgumentNullException("e");
            base.OnMouseWheel(e);
            // Scrolls by the wheel delta in pixels, clamped to the bar's range. The ValueChanged
            // handler then repaints.
            vScrollBar1.Value = Math.Min(vScrollBar1.Maximum, Math.Max(vScrollBar1.Minimum, vScrollBar1.Value - e.Delta));
        }
        /// <summary>
        /// Возвращает позицию в тексте, соответствующую точке контрола.
        /// </summary>
        int pointToTextpos(Point pt) {
			// Converts to document coordinates. Every delimiter counts as one position, as in
			// _Caret.Position, consecutive ones of empty paragraphs too, and is not hit-tested.
			float px = (float)pt.X + hScrollBar1.Value;
			float py = pt.Y + vScrollBar1.Value;
			int p = 0;
			List<_Element> el = document.Elements;
			_PrintElement prel = null;
			for (int i = 0; i < el.Count; i++) {
				while (el[i] is _ParagraphDelemitter) {
					p++;
					i++;
					if (i == el.Count)
						break; }
				if (i == el.Count)
					break;
				// Elements come in reading order, so the first element whose top is below the
				// point ends the search with the position just before it.
				if (el[i] is _PrintElement) {
					prel = el[i] as _PrintElement;
					if (prel.Location.Y > py)
						return p - 1;
					// Inside a text element, prefixes are measured until one's right edge, widened
					// by a fraction of the font height, reaches the point. A click inside "abc"
					// that this widened edge of "a" already reaches gives offset 1.
					if (prel.Location.Y < py && prel.Location.Y + prel.Size.Height > py) {
						if (prel.Location.X < px && prel.Location.X + prel.Size.Width > px) {
							if (prel is _PrintText) {
								String str = (prel as _PrintText).Text;
								int j = 0;
								for (; j < str.Length; j++) {
									//используется компенсация неточного вычисления ширины измеренной строки не содержащей кирилицы.
									float test = measureDel(str.Substring(0, j), (prel as _PrintText).TextProperties.Font).Width;
									if (test + (prel as _PrintText).TextProperties.Font.Height * 0.3f + prel.Location.X >= px) {
										break; }
								}
								p += j;
							}
							i = int.MaxValue - 1;
							break; }
						// A point left of an element on its line gives the position at that
						// element's start.
						if (prel.Location.X > px)
							return p; }
					p += prel.Length; } }
			return p; }
		protected override void OnMouseDown(MouseEventArgs e) {
			if (e == null)
				throw new ArgumentNullException("e");
			// A left click moves the caret and anchors the selection start there. It redraws only
			// when a previous selection is cleared.
			if (e.Button == System.Windows.Forms.MouseButtons.Left) {
				caret.Position = pointToTextpos(e.Location);
				caret.SelectionStart = caret.Position;
				if (caret.SelectionLength != 0) {
					caret.SelectionLength = 0;
					draw(); }
				else
					caret.SelectionLength = 0;
			}
			base.OnMouseDown(e); }
		/// <summary>
		/// Обработка перемещения курсора с нажатой кнопкой мыши.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e) {
			// Dragging with the left button moves the caret and sets the length from the anchor,
			// negative when dragging left.
			if (e.Button.HasFlag(System.Windows.Forms.MouseButtons.Left)) {
				caret.Position = pointToTextpos(e.Location);
				int newend = caret.Position;
				if (newend != caret.SelectionStart) {
					int newstart = caret.SelectionStart;
					caret.SelectionLength = newend - newstart;
					draw(); }
			}
			base.OnMouseMove(e); }
		protected override void OnMouseClick(MouseEventArgs e) {
			if (e == null)
				throw new ArgumentNullException("e");
			// A right click opens the context menu, if one is set, at the click point.
			if (e.Button == System.Windows.Forms.MouseButtons.Right) {
				if (this.ContextMenuStrip != null)
					this.ContextMenuStrip.Show(e.Location); }
			base.OnMouseClick(e); }
		//
		//events end.
		//-----------------------------------------------------------

        private void ScrollBars_ValueChanged(object sender, EventArgs e)
        {
            // Refresh lays out and repaints at the new scroll offset.
            Refresh();
        }

        private void hScrollBar1_Enter(object sender, EventArgs e)
        {
        }
    } // class RichEdit.
} // namespace Renlelia.GUI.Controls.
