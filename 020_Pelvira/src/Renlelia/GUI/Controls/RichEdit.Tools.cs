/*
 * Turns a parsed RTF tree into a flat list of elements and edits that list at a caret. _Document
 * walks the tree recursively with a chain of _State scopes, where most values are read through the
 * parent scope. It dispatches each control word to a handler in a static table, and the handlers
 * append text, paragraph delimiters, tabs and blocks to the current element list. Print elements
 * measure themselves through their document's MeasureDelegate, and changes to their text or
 * paragraph properties call Update to remeasure. Paragraph delimiters form a doubly linked chain
 * and write themselves back as RTF with a shared _StringifyState. _Caret maps a linear position
 * onto an element index and offset, blinks on a pool thread, and inserts, deletes, splits and
 * pastes directly in the element list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Media;
using System.Text;
using System.Threading;
using Pelvira.Text.RTF;

namespace Renlelia.GUI.Controls {
	/// <summary>
	/// Описывает низкоуровневый функционал редактора текста.
	/// </summary>
	public sealed partial class RichEdit {
		/// <summary>
		/// Сведения о значении и модификаторах высоты символа по шрифту.
		/// </summary>
		delegate SizeF MeasureDelegate(string str, Font font);
        /// <summary>
        /// Флаг связывания сторон прямоугольника.
        /// </summary>
        [Flags]
        public enum Edge
        {
            Left = 1 << 0,
            Right = 1 << 1,
            Top = 1 << 2,
            Bottom = 1 << 3,
        }
        /// <summary>
		/// Задаёт вид нумерации для абзаца.
		/// </summary>
		public enum NumerationMode {
			/// <summary>
			/// Нумерация отсутствует.
			/// </summary>
			None		= 0,
			/// <summary>
			/// Нумерация маркером.
			/// </summary>
			Bullet		= 1,
			/// <summary>
			/// Прибавляет указаную строку ко всем номерам нумерации.
			/// </summary>
			Text		= 2,
			/// <summary>
			/// Десятичная нумерация.
			/// </summary>
			Decimal		= 3,
			/// <summary>
			/// Порядковая нумерация.
			/// </summary>
			Cardinal	= 4,
			/// <summary>
			/// Буквенная нумерация (заглавные буквы).
			/// </summary>
			UppercaseAlphabet	= 5,
			/// <summary>
			/// Цифровая нумерация (заглавные Roman numbers).
			/// </summary>
			UppercaseRoman		= 6,
			/// <summary>
			/// Буквенная нумерация (строчные буквы).
			/// </summary>
			LowercaseAlphabet	= 7,
			/// <summary>
			/// Цифровая нумерация (строчные Roman numbers).
			/// </summary>
			LowercaseRoman		= 8,
			/// <summary>
			/// Порядковая нумерация с окончаниями, например: 1st, 2nd, 3rd, 4th, и т.д.
			/// </summary>
			OrdinalNumbering	= 9,
			/// <summary>
			/// Порядковая нумерация, например: first, second, third, и т.д.
			/// </summary>
			OrdinalTextNumbering = 10
        };
		/// <summary>
		/// Задаёт режим переноса строк.
		/// </summary>
		public enum WordWrapMode {
			/// <summary>
			/// Перенос отсутствует.
			/// </summary>
			None		= 0,
			/// <summary>
			/// Перенос по ширине документа.
			/// </summary>
			ByDocument	= 1,
			/// <summary>
			/// Перенос по ширине по умолчанию.
			/// </summary>
			ByDefault	= 2,
			/// <summary>
			/// Перенос по ширине окна.
			/// </summary>
			ByWindow	= 3
		};
        #region	_State
		/// <summary>
		/// One scope of parser state per RTF group. The root scope, built by the parameterless
		/// constructor, holds the defaults and the only color and font tables. A child scope stores
		/// only what a control word inside its group overrides and reads everything else through
		/// parent. Because of this, a formatting change made in a group disappears when process
		/// returns from that group.
		/// </summary>
		class _State {
			/// <summary>
			/// Shared black brush used as the last fallback by the root scope, by TextProperies and
			/// by serialization, so that elements without an explicit color still have one.
			/// </summary>
			static public readonly SolidBrush DefaultBrush = new SolidBrush(Color.Black);
			/// <summary>
			/// Родительская группа.
			/// </summary>
			_State parent;
            /// <summary>
            /// Вертикальное смещение для текста (смещение на верх: положительные, смещение вниз: отрицательные).
            /// </summary>
            float? verticalOffset;
			/// <summary>
			/// Отступ первой строки 
			/// (значенеи относительно нормального отступа 
			/// для выравнивания: FirstLineIndent = FirstLineIndent {+/-} TextIndent; LeftIndentCurrent = LeftIndent {+/-} TextIndent).
			/// </summary>
            /// <remarks>Значели больше нуля двигают первую строку вправо.</remarks>
			float? firstLineIndent;
			/// <summary>
			/// Левый отступ всего фрагмента.
			/// </summary>
			/// <remarks>Значели больше нуля двигают первую строку вправо.</remarks>
            float? indent;
            /// <summary>
            /// Свойства шрифта при последующем отрисовке текста.
            /// </summary>
            FontDescriptor fdesc;
			/// <summary>
			/// Кисть для отрисовки текста.
			/// </summary>
			SolidBrush brush;
			/// <summary>
			/// /colorTable
			/// </summary>
			Dictionary<int, SolidBrush> colorTbl;
			/// <summary>
			/// /fontTable
			/// </summary>
			Dictionary<int, FontDescriptor> fontTbl;
			/// <summary>
			/// Последний абзац, содержащий свойства шрифта нумератора и признак нумератора.
			/// </summary>
			_ParagraphDelemitter lastParDel;
			/// <summary>
			/// List that handlers append to. It is set on the root by the _Document constructor; a
			/// child scope leaves it null and inherits, unless an mcembed group redirects its
			/// output into a block's own list.
			/// </summary>
			List<_Element> elements;
			/// <summary>
			/// Copied from the parent when the scope is created instead of being looked up later,
			/// so a \v inside a group affects that group and the groups nested after it, but not
			/// the parent.
			/// </summary>
			bool visible;
			/// <summary>
			/// Длина кода Unicode при подстановке.
			/// </summary>
			int unicodeAlternateLength;
            /// <summary>
            /// True only for the root, because the other constructor rejects a null parent. process
            /// uses this to treat a final \par at the top level differently.
            /// </summary>
            public bool IsRoot
            {
                get { return parent == null; }
            }
			/// <summary>
			/// Вертикальное смещение для текста (смещение на верх: положительные, смещение вниз: отрицательные).
			/// </summary>
			public float Offset {
				get { return verticalOffset ?? (parent == null ? 0.0f : parent.Offset); }
				set { verticalOffset = value; } }
			/// <summary>
			/// Отступ первой строки 
			/// (значенеи относительно нормального отступа 
			/// для выравнивания: FirstLineIndent = FirstLineIndent {+/-} TextIndent; LeftIndentCurrent = LeftIndent {+/-} TextIndent).
			/// </summary>
            /// <remarks>Значели больше нуля двигают первую строку вправо.</remarks>
            public float FirstLineIndent
            {
				get { return firstLineIndent ?? (parent == null ? 0.0f : parent.FirstLineIndent); }
				set { firstLineIndent = value; }
            }
			/// <summary>
			/// Левый отступ всего фрагмента.
			/// </summary>
            /// <remarks>Значели больше нуля двигают первую строку вправо.</remarks>
			public float LineIndent {
				get { return indent ?? (parent == null ? 0.0f : parent.LineIndent); }
				set { indent = value; }
            }
            /// <summary>
            /// Возвращает/задаёт описатель шрифта.
            /// </summary>
            public FontDescriptor FontDescriptor {
				// The root constructor always sets fdesc, so this chain ends there. Handlers
				// assign a clone before changing Style or Size, so a change inside a group never
				// alters the descriptor that the parent scope still holds.
				get { return fdesc ?? parent.FontDescriptor; }
                set { fdesc = value; }
            }
            /// <summary>
            /// Возвращает шрифт по текущему состоянию.
            /// </summary>
            public Font CurrentFont {
				// Builds the Font from the effective descriptor through FontCacher on every read.
				get { return FontCacher.GetFont(this.FontDescriptor); } }
			public SolidBrush Brush {
				get {
					// Uses this scope's brush, otherwise the parent's, and DefaultBrush at the
					// root. The getter therefore never returns null, even after the cf handler
					// stores null for an unknown color index.
					SolidBrush b = brush;
					if (b == null) {
						if (parent == null)
							return DefaultBrush;
						b = parent.Brush; }
					return b; }
				set { brush = value; }
			}
			public Dictionary<int, SolidBrush> ColorTable {
				get {
					// Only the root creates the tables, so every child resolves to the root's
					// dictionaries. Entries written by colortbl or fonttbl in a nested group are
					// therefore visible to the whole document.
					Dictionary<int, SolidBrush> tbl = colorTbl;
					if (tbl == null)
						tbl = (parent ?? this).ColorTable;
					return tbl; } }
			public Dictionary<int, FontDescriptor> FontTable {
				get {
					Dictionary<int, FontDescriptor> tbl = fontTbl;
					if (tbl == null)
						tbl = (parent ?? this).FontTable;
					return tbl;
				}
			}
			public _ParagraphDelemitter LastParagraphDelemitter {
				get {
					// Reads up the chain. The setter below always forwards to the root, so there
					// is a single "last paragraph" for the whole parse, however deeply groups are
					// nested.
					_ParagraphDelemitter p = lastParDel;
					if (p == null) {
						if (parent == null)
							return null;
						p = parent.LastParagraphDelemitter; }
					return p; }
				set {
					// Forwarding to the root means that each \par, at any depth, links its new
					// delimiter after the one created by the previous \par.
					if (parent != null) {
						parent.LastParagraphDelemitter = value;
						return; }
					lastParDel = value; }
			}
			public List<_Element> Elements {
				// Child scopes inherit the output list unless a handler gives them their own, as
				// mcembed does.
				get { return elements ?? parent.Elements; }
				set { elements = value; }
			}
			public bool Visible {
				get { return visible; }
				set { visible = value; } }
			public int UnicodeAlternateLength {
				get { return unicodeAlternateLength; }
				set {
					if (unicodeAlternateLength < 0)
						throw new ArgumentOutOfRangeException("value");
					unicodeAlternateLength = value; }
			}
			public bool AfterU { get; set; }
			/// <summary>
			/// Конструктор для создания локальной области видимости.
			/// </summary>
            /// <param name="parent">Родительская область видимости.</param>
            public _State(_State parent) {
				if (parent == null)
					throw new ArgumentNullException();
				// Only these two values are copied by value. Everything else stays null here and
				// resolves through parent on demand.
				this.visible = parent.visible;
				this.unicodeAlternateLength = parent.unicodeAlternateLength;
				this.parent = parent;
			} // RichEdit._state::_state().
			/// <summary>
			/// Конструктор для создания корневой области видимости.
			/// </summary>
			public _State() {
				parent = null;
				// The root holds the values every lookup chain ends with: a default descriptor,
				// the black brush, and empty color and font tables.
				fdesc = new FontDescriptor();
				brush = DefaultBrush;
				colorTbl = new Dictionary<int, SolidBrush>();
				fontTbl = new Dictionary<int, FontDescriptor>();
				//
				visible = true;
				unicodeAlternateLength = 1;
			} // RichEdit._state::_state().
		} // RichEdit._state.
		/// <summary>
		/// Result of parsing one RTF tree: the flat Elements list and the measuring function its
		/// print elements use. The public constructor seeds the list with a delimiter and an empty
		/// text before parsing.
		/// </summary>
		sealed class _Document {
			/// <summary>
			/// Handler signature. A false result makes process stop reading the rest of the current
			/// group, which is how destinations such as fonttbl, colortbl or pict consume or
			/// discard their group.
			/// </summary>
			delegate bool tagProcessor(Node node, Tag tag, 
				_State state, List<_Element> pelements, _Document parent);
			/// <summary>
			/// Содержит коллекцию обработчиков тэгов.
			/// </summary>
			static readonly Dictionary<string, tagProcessor> processors;
			/// <summary>
			/// Содержит выходную последовательность печатаемых и управляющих блоков.
			/// </summary>
			/// <remarks>Данная коллекция является результатом работы парсера.
			/// Response of parse.</remarks>
			public List<_Element> Elements { get; private set; }
			/// <summary>
			/// Null until set. Until then _PrintText.Update leaves sizes unmeasured.
			/// </summary>
			MeasureDelegate measureDelegate;
			/// <summary>
			/// Задаёт функцию необходимую для отрисовки текста и возвращает её.
			/// </summary>
            public MeasureDelegate MeasureDelegate {
				get { return measureDelegate; }
				// Setting the function remeasures every top-level print element at once. Elements
				// held inside blocks are reached through _PrintBlock.Update.
				set {
					measureDelegate = value;
					for (int i = 0; i < Elements.Count; i++)
						if (Elements[i] is _PrintElement)
							(Elements[i] as _PrintElement).Update(); } }
			#region Обработчики тэгов
			/// <summary>
			/// Handlers are keyed by control-word name without the backslash. process ignores names
			/// that are not in this table.
			/// </summary>
			static _Document() {
				processors = new Dictionary<string, tagProcessor>();
				#region	Теги, которые не поддерживаются, но должны игнорироваться.
				// Begin and end of RTF document.
				processors.Add("rtf", new tagProcessor(
					(Node node, Tag tag, _State state, List<_Element> pelements, _Document parent) => {
					// Returning true lets process go on with the next fragment of the same group,
					// and the tag changes no state.
					return true; }));
				// Ansi Code Page
				processors.Add("ansicpg", new tagProcessor(
					(Node node, Tag tag, _State state, List<_Element> pelements, _Document parent) => {
					return true; }));
				// Character set
				processors.Add("ansi", new tagProcessor(
					(Node node, Tag tag, _State state, List<_Element> pelements, _Document parent) => {
					return true; }));
				// Macintosh character set (standard encoding).
				processors.Add("mac", new tagProcessor(
					(Node node, Tag tag, _State state, List<_Element> pelements, _Document parent) => {
					return true; }));
				// Code Page 437 (MS-DOS Latin US).
				processors.Add("pc", new tagProcessor(
					(Node node, Tag tag, _State state, List<_Element> pelements, _Document parent) => {
					return true; }));
				// Code Page 850 (MS-DOS Latin).
				processors.Add("pca", new tagProcessor(
					(Node node, Tag tag, _State state, List<_Element> pelements, _Document parent) => {
					return true; }));
				// Style sheet.
				processors.Add("stylesheet", new tagProcessor(
					(Node node, Tag tag, _State state, List<_Element> pelements, _Document parent) => {
					// Returning false ends processing of the group, so nothing inside the style
					// sheet reaches the output.
					return false; }));
				// Document information.
				processors.Add("info", new tagProcessor(
					(Node node, Tag tag, _State state, List<_Element> pelements, _Document parent) => {
					return false; }));
				// Picture.
				processors.Add("pict", new tagProcessor(
					(Node node, Tag tag, _State state, List<_Element> pelements, _Document parent) => {
					return false; }));
				#endregion
				#region	Игнорирование/текст
				processors.Add("~", new tagProcessor(
					// Non-breaking space
					(Node node, Tag tag, _State state, List<_Element> e, _Document p) => {
						// A non-breaking space becomes its own text element, styled from the
						// current scope like ordinary text.
						_PrintText npt = new _PrintText(p) { Text = "\u00A0" };
						npt.TextProperties.Font = state.CurrentFont;
						npt.TextProperties.Visible = state.Visible;
						npt.TextProperties.Offset = state.Offset;
						npt.TextProperties.Brush = state.Brush;
						e.Add(npt);
						return true; }));
				processors.Add("v", new tagProcessor(
					// Begin/end of hidden text.
					(Node node, Tag tag, _State state, List<_Element> pelements, _Document parent) => {
					// \v without a parameter has an empty StringParameter, so Visible becomes
					// false and the text is hidden. \v0 carries "0", so Visible is true again.
					state.Visible = !String.IsNullOrEmpty(tag.StringParameter);
					return true; }));
				#endregion
				#region	Тэги абзаца
				processors.Add("par", new tagProcessor(
					// [br][/br]
					(Node node, Tag tag, _State state, List<_Element> e, _Document p) => {
						// The new delimiter takes the previous one's numeration through its
						// constructor, becomes the state's last paragraph and receives the current
						// indents. The empty text added after it gives the paragraph the same
						// delimiter-then-text start that the constructor seeds.
						state.LastParagraphDelemitter = new _ParagraphDelemitter(p, state.LastParagraphDelemitter);
						state.LastParagraphDelemitter.Properties.FirstLineIndent = state.FirstLineIndent;
						state.LastParagraphDelemitter.Properties.LineIndent = state.LineIndent;
						state.LastParagraphDelemitter.TextProperties.Brush = state.Brush;
						e.Add(state.LastParagraphDelemitter);
						_PrintText pt = new _PrintText(p);
						pt.TextProperties.Visible = state.Visible;
						pt.TextProperties.Offset = state.Offset;
						pt.TextProperties.Brush = state.Brush;
						e.Add(pt);
						return true; }));
				processors.Add("pard", new tagProcessor(
					// Reset Paragraph properties.
					(Node node, Tag tag, _State state, List<_Element> e, _Document p) => {
						// The indents are reset both in the scope and on the paragraph already
						// created, because that delimiter was built by the preceding \par before
						// this reset.
						state.FirstLineIndent = 0.0f;
						state.LineIndent = 0.0f;
						state.LastParagraphDelemitter.Properties.Numeration.Mode = NumerationMode.None;
						state.LastParagraphDelemitter.Properties.FirstLineIndent = 0.0f;
						state.LastParagraphDelemitter.Properties.LineIndent = 0.0f;
						return true; })); // /pard
				#endregion
				processors.Add("b", new tagProcessor(
					// Bold
					(Node node, Tag tag, _State state, List<_Element> e, _Document p) => {
						// Clones the descriptor first so that the change stays local to this
						// group. \b with no parameter sets bold, while \b0 carries "0" and clears
						// it. \i follows the same pattern.
						state.FontDescriptor = state.FontDescriptor.Clone() as FontDescriptor;
						if (String.IsNullOrEmpty(tag.StringParameter))
							state.FontDescriptor.Style |= FontStyle.Bold;
						else
							state.FontDescriptor.Style &= ~FontStyle.Bold;
						return true; })); // /b
				processors.Add("i", new tagProcessor(
					// Italic
					(Node node, Tag tag, _State state, List<_Element> e, _Document p) => {
						state.FontDescriptor = state.FontDescriptor.Clone() as FontDescriptor;
						if (String.IsNullOrEmpty(tag.StringParameter))
							state.FontDescriptor.Style |= FontStyle.Italic;
						else
							state.FontDescriptor.Style &= ~FontStyle.Italic;
						return true; })); // /i
				processors.Add("ulnone", new tagProcessor(
					// Turn off underlining.
					(Node node, Tag tag, _State state, List<_Element> e, _Document p) => {
						state.FontDescriptor = state.FontDescriptor.Clone() as FontDescriptor;
						state.FontDescriptor.Style &= ~FontStyle.Underline;
						return true; })); // /ulnone
				processors.Add("ul", new tagProcessor(
					// Single underline. (Forces "ulnone" on isu(SystemIsUnderline == true), otherwise withoutply "ulnone".)
					(Node node, Tag tag, _State state, List<_Element> e, _Document p) => {
						state.FontDescriptor = state.FontDescriptor.Clone() as FontDescriptor;
                        if(tag.StringParameter != "")
							processors["ulnone"].Invoke(node, tag, state, e, p);
                        else
							state.FontDescriptor.Style |= FontStyle.Underline;
						return true; })); // /ul
				processors.Add("fs", new tagProcessor(
					// Font size
					(Node node, Tag tag, _State state, List<_Element> e, _Document p) => {
						state.FontDescriptor = state.FontDescriptor.Clone() as FontDescriptor;
						// \fs is in half-points, so \fs24 gives a 12-point size.
						state.FontDescriptor.Size = tag.Parameter / 2.0f; // Points.
						return true; })); // /fs
				processors.Add("cf", new tagProcessor(
					// Foreground color specifier.
					(Node node, Tag tag, _State state, List<_Element> e, _Document p) => {
						SolidBrush c = null;
						// An index missing from the table leaves c null. Storing null makes the
						// Brush getter fall back to the parent scope's brush.
						state.ColorTable.TryGetValue(tag.Parameter, out c);
						state.Brush = c;
						return true; })); // /cf
				processors.Add("f", new tagProcessor(
					// Specifies the font (font number) to use.
					(Node node, Tag tag, _State state, List<_Element> e, _Document p) => {
						FontDescriptor f = null;
						// Stores the table's descriptor itself rather than a copy. Later b, i, ul
						// or fs handlers clone before changing it, so the table entry is left
						// unchanged. An unknown index keeps the current font.
						if (state.FontTable.TryGetValue(tag.Parameter, out f))
							state.FontDescriptor = f;
						return true; })); // /f
				processors.Add("uc", new tagProcessor(
					// UnicodeAlternateLength
					(Node node, Tag tag, _State state, List<_Element> e, _Document p) => {
						state.UnicodeAlternateLength = tag.Parameter;
						return true; })); // /uc
				processors.Add("u", new tagProcessor(
					// Symbol in 16-bit Unicode
					(Node node, Tag tag, _State state, List<_Element> e, _Document p) => {
						int x = tag.Parameter;
						ushort u = (ushort)x;
						byte[] buffer = new byte[] { (byte)(u & 0xFF), (byte)(u >> 8) };
						string str = System.Text.Encoding.Unicode.GetString(buffer);
						_PrintText npt = new _PrintText(p) { Text = str };
						npt.TextProperties.Font = state.CurrentFont;
						npt.TextProperties.Visible = state.Visible;
						npt.TextProperties.Offset = state.Offset;
						npt.TextProperties.Brush = state.Brush;
						e.Add(npt);
						// Tells process to cut the fallback characters from the start of the next
						// plain fragment.
						state.AfterU = true;
						return true; })); // /u
				processors.Add("plain", new tagProcessor(
					// Reset Character properties.
					(Node node, Tag tag, _State state, List<_Element> e, _Document p) => {
						// Resets the font attributes to a fresh default descriptor.
						state.FontDescriptor = new FontDescriptor();
						return true; })); // /plain
				processors.Add("li", new tagProcessor(
					// Left Indent.
					(Node node, Tag tag, _State state, List<_Element> e, _Document p) => {
						// RTF gives \li in twips, and dividing by 20 gives points, so \li720
						// becomes 36. The value is also written to the last delimiter, because an
						// indent that follows \par describes the paragraph that delimiter opens.
						state.LineIndent = tag.Parameter / 20.0f;
						if (state.LastParagraphDelemitter != null)
							state.LastParagraphDelemitter.Properties.LineIndent = state.LineIndent;
						return true; })); // /li
				processors.Add("fi", new tagProcessor(
					// First Line Indent.
					(Node node, Tag tag, _State state, List<_Element> e, _Document p) => {
						// Negative values are kept, e.g. \fi-360 becomes -18, which moves the
						// first line left of the paragraph's indent.
						state.FirstLineIndent = tag.Parameter / 20.0f;
						if (state.LastParagraphDelemitter != null)
							state.LastParagraphDelemitter.Properties.FirstLineIndent = state.FirstLineIndent;
						return true; })); // /fi
				processors.Add("tab", new tagProcessor(
					// Align next char to next stop.
					(Node node, Tag tag, _State state, List<_Element> e, _Document p) => {
						// The tab's position is decided later in layout. The element holds no text
						// and counts as one position.
						e.Add(new _TabElement(p));
						return true; })); // /tab
				processors.Add("colortbl", new tagProcessor(
					// Color table.
					(Node node, Tag tag, _State state, List<_Element> e, _Document p) => {
						// Scans the group after its first fragment, which is the colortbl word
						// itself. Each ";" stores the red, green and blue read so far under the
						// next index and resets them to 0. With ";\red255\green0\blue0;", index 0
						// is therefore black and index 1 red. Any other control word sets
						// skipping, which ignores fragments up to the next ";" and still stores
						// that entry.
						int n = 0;
						bool skipping = false;
                        int R = 0, G = 0, B = 0;
						for (int i = 1; i < node.Fragments.Length; i++) {
							if (skipping) {
								skipping = !(node.Fragments[i] is Plain) || (node.Fragments[i] as Plain).Text != ";";
								if (skipping)
									continue; }
							if (node.Fragments[i] is Tag) {
								tag = node.Fragments[i] as Tag;
								switch (tag.Name) {
									case "red": R = tag.Parameter; continue;
									case "green": G = tag.Parameter; continue;
									case "blue": B = tag.Parameter; continue; } skipping = true; }
							else if (node.Fragments[i] is Plain && (node.Fragments[i] as Plain).Text == ";") {
								state.ColorTable[n] = new SolidBrush(Color.FromArgb(R, G, B));
								R = 0; G = 0; B = 0; n++; } }
						return false; })); // /colortbl
				processors.Add("fonttbl", new tagProcessor(
					// Font table.
					(Node node, Tag tag, _State state, List<_Element> e, _Document p) => {
						// Each child group describes one font: \f gives the index, \fcharset the
						// charset, and the plain fragments are joined into the name. A group
						// without \f is stored under -1.
						for (int i = 1; i < node.Fragments.Length; i++) {
							if (node.Fragments[i] is Node) {
								int fi = -1, fcharset = 0;
								string name = null;
								Node fnode = node.Fragments[i] as Node;
								for (int j = 0; j < fnode.Fragments.Length; j++) {
									if (fnode.Fragments[j] is Tag) {
										Tag ftag = fnode.Fragments[j] as Tag;
										switch (ftag.Name) {
											case "f": fi = ftag.Parameter; continue;
											case "fcharset": fcharset = ftag.Parameter; continue; } }
									else if (fnode.Fragments[j] is Plain)
										name += (fnode.Fragments[j] as Plain).Text; }
								// The name's last character, the ";" terminator, is cut before
								// trimming, so "Arial;" becomes "Arial".
								state.FontTable[fi] = new FontDescriptor() {
									CharSet = (byte)fcharset,
									FamilyName = (name ?? "").Substring(0, (name ?? "").Length - 1).Trim()
								}; } }
						return false; })); // /fonttbl
				processors.Add("mcembed", new tagProcessor(
					// MultiCAD Embedded
					(Node node, Tag tag, _State state, List<_Element> e, _Document p) => {
						// Keeps the group's whole source text, which ToRtf later returns
						// unchanged. It also points this scope's Elements at the block's own list,
						// so the rest of the group's output goes into the block instead of the
						// document.
						_PrintBlock pb = new _PrintBlock(p, node.ToString());
						e.Add(pb);
						state.Elements = pb.Elements;
						return true; })); // /mcembed
				processors.Add("pntext", new tagProcessor(
					// The manually stated numbering text.
					(Node node, Tag tag, _State state, List<_Element> e, _Document p) => {
						// The numbering text written in the file is dropped. Bullet text is
						// rebuilt by _ParagraphDelemitter.Update.
						return false; })); // /pntext
				processors.Add("pn", new tagProcessor(tag_pn)); // /pn
				processors.Add("up", new tagProcessor(
					// Superscript offset.
					(Node node, Tag tag, _State state, List<_Element> e, _Document p) => {
						state.Offset = tag.Parameter;
						return true; })); // /up
				processors.Add("dn", new tagProcessor(
					// Subscript offset.
					(Node node, Tag tag, _State state, List<_Element> e, _Document p) => {
						state.Offset = -tag.Parameter;
						return true; })); // /dn
				processors.Add("*", new tagProcessor(
					// Ignorable destination.
					(Node node, Tag tag, _State state, List<_Element> e, _Document p) => {
						// Looks at the word that follows \*. A \pn destination returns true, so
						// the next fragment reaches the pn handler. Any other starred destination
						// ends the group, which skips content that has no handler.
						string x = (node.Fragments[1] as Tag).Name;
						switch (x) {
							case "pn": return true; }
						return false; })); // /*
				// A control word with an empty name is accepted and has no effect.
				processors.Add("", new tagProcessor(
					(Node node, Tag tag, _State state, List<_Element> e, _Document p) => {
					return true; }));
			}
			#endregion Обработчики тэгов
			/// <summary>
			/// Конструктор корневого форматированого текстового блока.
			/// </summary>
			/// <param name="rtf">Текст в формате RTF.</param>
			public _Document(Node rtf) :
				this() {
				// Elements[0] is always this seed delimiter and Elements[1] an empty text. The Rtf
				// getter starts writing at index 1, and the caret has a text to sit in even when
				// the input is empty.
				_State state = new _State();
				this.Elements.Add(new _ParagraphDelemitter(this));
				this.Elements.Add(new _PrintText(this));
				state.Elements = this.Elements;
				state.LastParagraphDelemitter = this.Elements[0] as _ParagraphDelemitter;
				// Any exception during parsing is swallowed. The document then keeps whatever
				// elements were produced up to that point.
				try { process(rtf, state); } catch { }
			} // _Document.ctor.
			/// <summary>
			/// Конструктор для сохранения ссылки на коллекцию печатаемых элементов.
			/// </summary>
			_Document() {
				this.Elements = new List<_Element>();
			} // _Document.ctor.
			/// <summary>
			/// Производит разбор тэгов.
			/// </summary>
			void process(Node node, _State state) {
				// Walks one group's fragments in order. Control words go to their handlers, and a
				// false result ends the group. Plain text becomes a _PrintText styled from the
				// current scope, with every space stored as U+00A0. Nested groups recurse with a
				// child scope.
				int l = 0;
				bool skipping = false;
				for (int i = 0, j = node.Fragments.Length - 1; i <= j; i++) {
					if (node.Fragments[i] is Tag) {
						// At the root level a final \par is not turned into a delimiter, so input
						// ending in "abc\par}" yields no empty trailing paragraph.
						if (state.IsRoot && i == j && (node.Fragments[i] as Tag).Name == "par")
							continue;
						state.AfterU = false;
						Tag tag = node.Fragments[i] as Tag;
						tagProcessor p = null;
						if (processors.TryGetValue(tag.Name, out p)) {
							List<_Element> e = state.Elements;
							if (!p(node, tag, state, e, this))
								return; }
						// Marks that a control word was just read, whether or not it has a
						// handler. A single space that follows it is its delimiter and is dropped
						// rather than printed.
						skipping = true; continue; }
					else if (node.Fragments[i] is Plain) {
						Plain plain = node.Fragments[i] as Plain;
						if (state.AfterU)
							plain.Text = plain.Text.Substring(state.UnicodeAlternateLength);
						if (skipping && plain.Text == " ") {
							skipping = false;
							state.AfterU = false;
							continue; }
						skipping = false;
						// Text that is empty after the cut produces no element.
						if (string.IsNullOrEmpty(plain.Text)) {
							state.AfterU = false;
							continue; }
						if (l > 0 && plain.Text.Length == state.UnicodeAlternateLength) {
							state.AfterU = false;
							return; }
						_PrintText pt = new _PrintText(this) {
							Text = (l != 0 ? plain.Text.Substring(state.UnicodeAlternateLength) :
								plain.Text).Replace(' ', '\u00A0')
						};
						pt.TextProperties.Visible = state.Visible;
						pt.TextProperties.Offset = state.Offset;
						pt.TextProperties.Brush = state.Brush;
						pt.TextProperties.Font = state.CurrentFont;
						state.Elements.Add(pt);
						skipping = false;
						state.AfterU = false;
						continue; }
					else if (node.Fragments[i] is Node) {
						state.AfterU = false;
						// The child scope is dropped when the recursion returns, which undoes
						// formatting set in the group. The last paragraph and the shared tables
						// still live in the root.
						process(node.Fragments[i] as Node, new _State(state));
						skipping = false;
						continue; }
				}
			}
			/// <summary>
			/// Any \pn group turns the last paragraph into a bullet, whatever numbering kind it
			/// names. Only \pnf is read, to look up the bullet's font in the font table. Returning
			/// false stops the group's remaining fragments from being processed as text.
			/// </summary>
			static bool tag_pn(Node node, Tag tag, _State state, List<_Element> pelements, _Document parent) {
                // Paragraph numbering properties.
                state.LastParagraphDelemitter.Properties.Numeration.Mode = NumerationMode.Bullet;		// Bullet
                for (int j = 0; j < node.Fragments.Length; j++) {
                    if (node.Fragments[j] is Tag) {
                        Tag ptag = node.Fragments[j] as Tag;
                        switch (ptag.Name) {
                            case "pnf":
                                state.LastParagraphDelemitter.Properties.Numeration.Font = FontCacher.GetFont(state.FontTable[ptag.Parameter]);
                                continue; } } }
                return false; } // processors\tag_pn\.
            /// <summary>
            /// Plain-text view: delimiters add their bullet children's text, tabs add "\t", and
            /// control elements add nothing.
            /// </summary>
            public override string ToString() {
				StringBuilder result = new StringBuilder();
				foreach (_Element el in Elements)
					result.Append(el.ToString());
				return result.ToString(); }
		}

		#region _Element.
		/// <summary>
		/// Базовый класс для процедурного хранения текста.
		/// </summary>
		abstract class _Element {
			/// <summary>
			/// Возвращает текст печатаемого элемента в формате RTF.
			/// </summary>
			/// <returns>RTF-код.</returns>
			/// <param name="sstate">Аккумулятор состояний RTF-кода.</param>
			public abstract string ToRtf(_StringifyState sstate);
            /// <summary>
            /// Связывает элемент с родительским документом.
            /// </summary>
			public _Document Parent { get; set; }
            /// <summary>
            /// Parent decides which measuring function the element uses. Paste reassigns it when it
            /// moves elements between documents.
            /// </summary>
            public _Element(_Document parent) {
				Parent = parent;
			} // _Element.ctor.
		} // RichEdit._Element.
        /// <summary>
        /// Элементы, не имеющие отношения к печати и не занимающие место.
        /// (Управляющие фрагменты).
        /// </summary>
        abstract class _ControlElement :
            _Element {
            protected _ControlElement(_Document parent) :
                base(parent) { }
            /// <summary>
            /// Returning an empty string keeps control elements out of the plain-text view.
            /// </summary>
            public override string ToString() {
                return ""; } } // RichEdit._controlElement.
        /// <summary>
        /// Базовый класс для печатаемых элементов (обладает метриками положения и размерами текста).
        /// </summary>
        abstract class _PrintElement :
            _Element {
            SizeF size;
            PointF location;
            /// <summary>
            /// Длина текста.
            /// </summary>
            /// <remarks>Позволяет хранить последовательность символов компактно, не создавая отдельные объекты с зависимыми свойствами.</remarks>
            public abstract int Length { get; protected set; }
            /// <summary>
            /// Recomputes the element's size. It is called when a property changes, when the
            /// document's measuring function is set, and by the caret after edits.
            /// </summary>
            public abstract void Update();
            /// <summary>
            /// Возвращает координаты точки текста на позиции.
            /// </summary>
            /// <param name="position">Длина substring.</param>
            public abstract PointF PointFromPosition(int position);
            /// <summary>
            /// Задаёт размер текста.
            /// </summary>
            public virtual SizeF Size {
                get { return size; }
                // Assigning Size always raises SizeChanged, even when the value is unchanged.
                protected set {
                    size = value;
                    OnSizeChanged(this, new EventArgs()); } }
            /// <summary>
            /// Задаёт координаты отрисовки текста.
            /// </summary>
            public virtual PointF Location {
                get { return location; }
                // Assigning Location always raises LocationChanged. _PrintBlock overrides it to
                // move its children too.
                set {
                    location = value;
                    OnLocationChanged(this, new EventArgs()); }
            }
            /// <summary>
            /// Задаёт набор свойств.
            /// </summary>
            public virtual TextProperies TextProperties {
                get;
                protected set; }
            #region	Events
            public event EventHandler SizeChanged;
            protected virtual void OnSizeChanged(object sender, EventArgs e) {
                if (SizeChanged != null)
                    SizeChanged(sender, e); }

            public event EventHandler LocationChanged;
            protected virtual void OnLocationChanged(object sender, EventArgs e) {
                if (LocationChanged != null)
                    LocationChanged(sender, e); }
            #endregion Events
            protected _PrintElement(_Document parent) :
                base(parent) {
                // Each print element owns its own _TextProperties, and any change to them calls
                // back into this element's Update.
                this.TextProperties = new _TextProperties(this); }
        } // _PrintElement.
        /// <summary>
        /// Блок элементов.
        /// </summary>
        class _PrintBlock :
            _PrintElement {
            /// <summary>
            /// Возвращает исходный код блока или null, если код формируется из печатаемых элементов.
            /// </summary>
            /// <remarks>Создаётся при парсинге тегов.</remarks>
            public virtual string SourceCode { get; private set; }
            /// <summary>
            /// Возвращает последовательность печатаемых элементов, из которых может состоять блок.
            /// </summary>
            public List<_Element> Elements { get; private set; }
            // Выходит не соответствующее число.
            public override int Length { get { return 1; } protected set { } }
            /// <summary>
            /// Возвращает координаты начала (0) или конца (1) блока.
            /// </summary>
            /// <param name="position">Позиция в блоке.</param>
            public override PointF PointFromPosition(int position) {
                // Only two positions exist: 0 is the left edge, and 1 the right edge at Location.X
                // plus the width, on the same Y.
                if (position < 0 || position > 1)
                    throw new ArgumentOutOfRangeException();
                if (position == 0)
                    return Location;
                return new PointF(this.Location.X + this.Size.Width, Location.Y);
            }
            public override PointF Location {
                get { return base.Location; }
                set {
                    // Children are moved by the same delta as the block before the new location is
                    // stored. A block moved from (10,20) to (15,20) shifts each child right by 5.
                    float dx = value.X - this.Location.X;
                    float dy = value.Y - this.Location.Y;
                    for (int i = 0; i < Elements.Count; i++)
                        if (Elements[i] is _PrintElement) {
                            _PrintElement pe = Elements[i] as _PrintElement;
                            pe.Location = new PointF(pe.Location.X + dx, pe.Location.Y + dy); }
                    base.Location = value; }
            }
            public override SizeF Size {
                // The size is computed from the children rather than taken from a stored value. It
                // is the bounding box of the child print elements, so children spanning x 0..30
                // and 40..50 give width 50. An empty block has zero size.
                get {
                    if (Elements.Count == 0)
                        return default(SizeF);
                    float minx = float.MaxValue, maxx = float.MinValue;
                    float miny = float.MaxValue, maxy = float.MinValue;
                    for (int i = 0; i < Elements.Count; i++)
                        if (Elements[i] is _PrintElement) {
                            _PrintElement el = Elements[i] as _PrintElement;
                            minx = Math.Min(el.Location.X, minx); maxx = Math.Max(el.Location.X + el.Size.Width, maxx);
                            miny = Math.Min(el.Location.Y, miny); maxy = Math.Max(el.Location.Y + el.Size.Height, maxy); }
                    return new SizeF(maxx - minx, maxy - miny); }
                protected set { base.Size = value; }
            }
            /// <summary>
            /// Обновить данные элемента печати.
            /// </summary>
            /// <remarks>Влечёт пересчет таких значений, как длина и положение слова.</remarks>
            public override void Update() {
                // Remeasures each child print element. The block's own size follows from them.
                foreach (_Element el in Elements) {
                    if (el is _PrintElement)
                        (el as _PrintElement).Update(); }
            }
            /// <summary>
            /// Устанавливает связь с оригиналом.
            /// </summary>
            public _PrintBlock(_Document parent, string source) :
                base(parent) {
                // A non-null SourceCode makes ToRtf return the source unchanged.
                this.SourceCode = source;
                this.Elements = new List<_Element>(); }
            public _PrintBlock(_Document parent) :
                base(parent) {
                // Used for blocks built from elements, such as delimiters, which leave SourceCode
                // null.
                this.Elements = new List<_Element>(); }
            public override string ToString() {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < Elements.Count; i++)
                    sb.Append(Elements[i].ToString());
                return sb.ToString(); }
            /// <summary>
            /// Повертає початковий код блоку.
            /// </summary>
            /// <returns>Рядок, що містить RTF-код блоку.</returns>
            public override string ToRtf(_StringifyState sstate) {
                // Delimiters override this method. For other blocks, such as mcembed, the stored
                // group is written back as it was read.
                return this.SourceCode; } // _PrintBlock.ToRtf().
        } // RichEdit._Block.
        /// <summary>
        /// Задаёт стандартный символ (последовательность символов), соответствующий разделению абзацев.
        /// </summary>
        sealed class _ParagraphDelemitter :
            _PrintBlock,
            ICloneable {
            /// <summary>
            /// Возвращает следующий за данным абзац в документе или null, если текущий последний.
            /// </summary>
            public _ParagraphDelemitter NextParagraph { get; private set; }
            /// <summary>
            /// Возвращает предыдущий абзац в документе или null, если текущий первый.
            /// </summary>
            public _ParagraphDelemitter PrewParagraph { get; private set; }
            /// <summary>
            /// Содержит набор настроек для текущего абзаца.
            /// </summary>
            public _ParagraphProperties Properties { get; private set; }
            /// <summary>
            /// Нужно, т.к. смена свойств движка не вызывает update.
            /// </summary>
            RichEdit.NumerationMode prewNumMode;
            /// <summary>
            /// Copies only the two indents. The copy starts with default numeration (None) and is
            /// not in the paragraph chain until MakeMiddle is called.
            /// </summary>
            public object Clone() {
                return new _ParagraphDelemitter(this.Parent) {
                    Properties = {
                        LineIndent = this.Properties.LineIndent,
                        FirstLineIndent = this.Properties.FirstLineIndent
                    }
                }; } // RichEdit._ParagraphDelemitter.Clone().
            /// <summary>
            /// First paragraph of a chain, with no neighbours.
            /// </summary>
            public _ParagraphDelemitter(_Document parent) :
                base(parent) {
                this.Properties = new _ParagraphProperties(this); } // RichEdit._ParagraphDelemitter::.ctor()
            public _ParagraphDelemitter(_Document parent, _ParagraphDelemitter prew) :
                base(parent) {
                // Clones the previous paragraph's numeration (mode, text and font), while the
                // indents start at zero. The \li and \fi handlers set them afterwards.
                this.Properties = new _ParagraphProperties(this, prew.Properties);
                // Records the copied mode so that Update can tell whether numbering is being
                // switched off.
                this.prewNumMode = this.Properties.Numeration.Mode;
                prew.NextParagraph = this;
                this.PrewParagraph = prew; } // RichEdit._ParagraphDelemitter.ctor().
            /// <summary>
            /// Writes \par, then the bullet children in a \pntext group when numbering is on, or a
            /// space otherwise. After that it writes \pard when numbering stops, a \pn group when
            /// the numbering differs from the last one written, and \li or \fi when an indent
            /// differs from sstate.
            /// </summary>
            public override string ToRtf(_StringifyState sstate) {
                string r = "\\par";
                if (this.Properties.Numeration.Mode != RichEdit.NumerationMode.None) {
                    r += "{\\pntext";
                    for (int i = 0; i < Elements.Count; i++)
                        r += Elements[i].ToRtf(sstate);
                    r += "}"; }
                else
                    r += " ";
                if (this.Properties.Numeration.Mode == NumerationMode.None) {
                    if (sstate.Numeration != null && sstate.Numeration.Mode != NumerationMode.None)
                        r += "\\pard"; }
                else if (!this.Properties.Numeration.Equals(sstate.Numeration)) {
                    r += "{\\*\\pn";
                    switch (this.Properties.Numeration.Mode) {
                        case NumerationMode.Bullet:
                            r += "\\pnlvlblt"; break; }
                    r += "\\pnindent0";
                    int fontIndex = -1;
                    // A font gets the next free index the first time it is used, and later uses of
                    // the same font share it with _PrintText. The Rtf getter writes the table from
                    // these indices.
                    if (!sstate.Fonts.TryGetValue(Properties.Numeration.Font, out fontIndex)) {
                        fontIndex = sstate.Fonts.Count;
                        sstate.Fonts.Add(Properties.Numeration.Font, fontIndex); }
                    r += "\\pnf" + fontIndex;
                    if (this.Properties.Numeration.Mode == NumerationMode.Bullet)
                        r += "{\\pntxtb " + new Plain(this.Properties.Numeration.Text) + "}";
                    r += "}";
                    // Remembers what was written, so a run of paragraphs with equal numbering
                    // writes the \pn group only once.
                    sstate.Numeration = this.Properties.Numeration; }
                if (this.Properties.LineIndent != sstate.LineIndent) {
                    r += "\\li" + (this.Properties.LineIndent * 20);
                    sstate.LineIndent = this.Properties.LineIndent * 20; }
                if (this.Properties.FirstLineIndent != sstate.FirstLineIndent) {
                    r += "\\fi" + (this.Properties.FirstLineIndent * 20);
                    sstate.FirstLineIndent = this.Properties.FirstLineIndent * 20; }
                return r; } // _ParagraphDelemitter.ToRtf().
            /// <summary>
            /// Inserts this delimiter between two neighbours that must already point to each other,
            /// and throws otherwise. next may be null only when prew is the last paragraph.
            /// </summary>
            public void MakeMiddle(_ParagraphDelemitter prew, _ParagraphDelemitter next) {
                if (prew.NextParagraph != next ||
                    (next != null && next.PrewParagraph != prew))
                    throw new ArgumentException("not bound");
                prew.NextParagraph = this;
                this.PrewParagraph = prew;
                this.NextParagraph = next;
                if (next != null)
                    next.PrewParagraph = this;
            } // _ParagraphDelemitter.MakeMiddle().
            /// <summary>
            /// A bullet rebuilds the block's children as the bullet text in a fixed 9-point font
            /// followed by a tab. It also forces a hanging indent of 36 and -36 and stores that
            /// font as the numeration font used by ToRtf.
            /// </summary>
            public override void Update() {
                switch (this.Properties.Numeration.Mode) {
                    case NumerationMode.Bullet:
                        this.Elements.Clear();
                        // Location is zeroed while the new children are built at the origin and
                        // then restored. The block's Location setter then shifts them by the full
                        // saved position.
                        PointF ml = this.Location;
                        this.Location = Point.Empty;
                        _PrintText t = new _PrintText(Parent) {
                            Text = this.Properties.Numeration.Text
                        };
                        t.TextProperties.Font = FontCacher.GetFont(new FontDescriptor() {
                            CharSet = 0x02,
                            FamilyName = "Symbol",
                            Size = 9
                        });
                        this.Properties.Numeration.Font = t.TextProperties.Font;
                        t.TextProperties.Visible = this.TextProperties.Visible;
                        t.TextProperties.Offset = this.TextProperties.Offset;
                        t.TextProperties.Brush = TextProperties.Brush;
                        this.Elements.Add(t);
                        this.Elements.Add(new _TabElement(Parent));
                        this.Location = ml;
                        this.Properties.LineIndent = 36;
                        this.Properties.FirstLineIndent = -36.0f;
                        this.prewNumMode = NumerationMode.Bullet;
                        break;
                    default:
                        // Only a change from numbered to unnumbered clears the forced bullet
                        // indents. A paragraph that never had numbering keeps the indents it got
                        // from \li and \fi.
                        if (this.prewNumMode != NumerationMode.None) {
                            this.Properties.LineIndent = 0;
                            this.Properties.FirstLineIndent = -0.0f; }
                        this.prewNumMode = NumerationMode.None;
                        this.Elements.Clear();
                        break; }
                // Remeasures the new children, if any.
                base.Update(); } // RichEdit._ParagraphDelemitter.Update().
        } // class RichEdit._ParagraphDelemitter.
        /// <summary>
        /// Представляет контрольный элемент, задающий позиции всех разрывов в группе.
        /// </summary>
        sealed class _TabStops :
            _ControlElement {
            /// <summary>
            /// Возвращает/устанавливает коллекцию позиций разрыва.
            /// </summary>
            /// <remarks>Во-первых значение абсолютное относительно начала страницы.
            /// Во-вторых одно часть относится к начальной позиции абзаца (для первых строк) а другая к левому отступу всего абзаца.
            /// </remarks>
            public List<float> Stops { get; private set; }
            /// <summary>
            /// Конструирует параметры разрыва.
            /// </summary>
            /// <param name="parent">Родительский блок.</param>
            public _TabStops(_Document parent) :
                base(parent) {
                this.Stops = new List<float>(); }
            public override string ToRtf(_StringifyState sstate) {
                throw new NotSupportedException();
            }
        } // RichEdit._Stops.
        /// <summary>
        /// Разделяет одну строку на логические полоски и устанавливает параметры разрыва между ними согласно позиции относительно абзаца.
        /// </summary>
        sealed class _TabElement :
            _PrintElement {
            /// <summary>
            /// Возвращает длину в символах.
            /// </summary>
            public override int Length { get { return 1; } protected set { } }
            /// <summary>
            /// Возвращает координаты точки текста на позиции.
            /// </summary>
            /// <param name="position">Длина substring.</param>
            public override PointF PointFromPosition(int position) {
                if (position < 0 || position > 1)
                    throw new ArgumentOutOfRangeException("position");
                if (position == 0)
                    return Location;
                return new PointF(this.Location.X + this.Size.Width, Location.Y);
            }
            public _TabElement(_Document parent) :
                base(parent) { }
            public override string ToString() {
                // A tab shows as "\t" in the plain-text view.
                return '\t'.ToString(); }
            /// <summary>
            /// Does nothing, so a tab's size stays zero. Its width comes only from the jump that
            /// layout makes to the next stop.
            /// </summary>
            public override void Update() { }
            public override string ToRtf(_StringifyState sstate) {
                return "\\tab"; }
        } // RichEdit._TabElement.
        /// <summary>
        /// Хранит строку с отрисовываемым текстом.
        /// </summary>
        sealed class _PrintText :
            _PrintElement {
            string text;
            /// <summary>
            /// Возвращает длину в символах.
            /// </summary>
            public override int Length {
                get { return text.Length; }
                protected set { }
            }
            /// <summary>
            /// Возващает и устанавливает хранимый текст.
            /// </summary>
            /// <remarks>Хранимые объекты строк текста должны ссылаться на одни и те же свойства и стили, допускать их смену, при этом отрисовывать измененное по ссылке значение.
            /// Это позволяет существенно сократить и упростить код, т.к. в печатаемых фрагментах
            /// хранятся методы, общие для всех строк.</remarks>
            public string Text {
                get { return text; }
                set {
                    text = value;
                    // The constructor subscribes to this event before its first assignment, so
                    // every assignment remeasures the element through Update.
                    TextChanged(this, new PropertyChangedEventArgs<string>(value));
                } } // _PrintText.Text/set.
            #region	Events
            public event PropertyChangedHandler<string> TextChanged;
            #endregion Events
            /// <summary>
            /// Measures the prefix of the given length. Position 3 in "hello" measures "hel" and
            /// returns Location.X plus its width. Position 0 returns Location without measuring.
            /// </summary>
            public override PointF PointFromPosition(int position) {
                if (position == 0)
                    return this.Location;
                if (position > this.text.Length)
                    throw new ArgumentOutOfRangeException();
                SizeF s = this.Parent.MeasureDelegate(this.text.Substring(0, position), TextProperties.Font);
                return new PointF(this.Location.X + s.Width, Location.Y); }
            public override string ToString() {
                return Text; }
            public _PrintText(_Document parent) :
                base(parent) {
                this.TextChanged += new PropertyChangedHandler<string>(_PrintText_TextChanged);
                // The text starts empty, so Length is 0 for a new element.
                this.Text = ""; }
            void _PrintText_TextChanged(object sender, PropertyChangedEventArgs<string> newvalue) {
                this.Update(); }
            /// <summary>
            /// Without a measuring function the size stays as it was. Elements parsed before the
            /// control attaches its function are measured when the function is assigned.
            /// </summary>
            public override void Update() {
                if (this.Parent.MeasureDelegate != null) {
                    Size = this.Parent.MeasureDelegate(this.text, this.TextProperties.Font);
                    OnSizeChanged(this, new EventArgs()); } }
            /// <summary>
            /// Повертає код фрагмента у форматі RTF.
            /// </summary>
            /// <param name="sstate">Накопичений стан кольорів, шрифтів і розміру шрифту.</param>
            public override string ToRtf(_StringifyState sstate) {
                // Adds only the control words whose value differs from sstate, so consecutive runs
                // in the same color, font and size write only their text. Each one is put in front
                // of what has been built so far, which gives the order \fs, \f, \cf, text, e.g.
                // "\fs24\f1\cf2 Hi". While colorChanged is still true, no control word has been
                // added yet, so the first one added gets the separating space.
                if (string.IsNullOrEmpty(text))
                    return "";
                string r = new Plain(text).ToString();
                // Color index 0 is preset to black in _StringifyState, and new colors take the
                // next index.
                Color color = (this.TextProperties.Brush ?? _State.DefaultBrush).Color;
                int colorIndex = -1;
                var colorChanged = true;
                if (!sstate.Colors.TryGetValue(color, out colorIndex)) {
                    colorIndex = sstate.Colors.Count;
                    sstate.Colors.Add(color, colorIndex); }
                if (sstate.ColorIndex != colorIndex) {
                    sstate.ColorIndex = colorIndex;
                    r = "\\cf" + sstate.ColorIndex + " " + r;
                    colorChanged = false; }
                Font font = TextProperties.Font;
                int fontIndex = -1;
                if (!sstate.Fonts.TryGetValue(font, out fontIndex)) {
                    fontIndex = sstate.Fonts.Count;
                    sstate.Fonts.Add(font, fontIndex); }
                if (sstate.FontIndex != fontIndex) {
                    sstate.FontIndex = fontIndex;
                    r = "\\f" + fontIndex + (colorChanged ? " " + r : r);
                    colorChanged = false; }
                if (font.Size != sstate.FontSize) {
                    sstate.FontSize = font.Size;
                    r = "\\fs" + ((int)sstate.FontSize * 2) + (colorChanged ? " " + r : r);
                    colorChanged = false; }
                return r; } // RichEdit._PrintText.ToRtf().
        } // RichEdit._printText.
        /// <summary>
        /// Описывает абстрактную дробь, имеющую числитель и знаменатель в виде печатаемой последовательности элементов.
        /// </summary>
        sealed class _Fraction :
            _PrintElement {
            /// <summary>
            /// Возвращает длину хранимого элемента в символах.
            /// </summary>
            public override int Length { get { return 1; } protected set { } }
            /// <summary>
            /// Возвращает координаты точки в тексте, которая соответствует положению символа в substring
            /// с длиной position.
            /// </summary>
            /// <param name="position">Длина substring.</param>
            public override PointF PointFromPosition(int position) {
                if (position != 0)
                    throw new ArgumentOutOfRangeException();
                return Location; }
            /// <summary>
            /// Содержит печатаемое выражение Числителя.
            /// </summary>
            public LinkedList<_Element> Numerator { get; private set; }
            /// <summary>
            /// Содержит печатаемое выражение знаменателя.
            /// </summary>
            public LinkedList<_Element> Denomenator { get; private set; }
            /// <summary>
            /// Обновляет локальные координаты в набор.
            /// </summary>
            public override void Update() {
                foreach (_Element el in Numerator)
                    if (el is _PrintElement)
                        (el as _PrintElement).Update();
                foreach (_Element el in Denomenator)
                    if (el is _PrintElement)
                        (el as _PrintElement).Update(); }
            public _Fraction(_Document parent) :
                base(parent) { }
            public override string ToString() {
                return Numerator + "/" + Denomenator;
            }
            public override string ToRtf(_StringifyState sstate) {
                throw new NotSupportedException();
            }
        } // RichEdit._Fraction.
        #endregion	_Element
        #region	TextProperties
        /// <summary>
        /// Базовый класс для настроек свойств отображения текста.
        /// </summary>
        /// <remarks>
        ///	Этот класс используется для установления свойств на уровне одного символа или фрагмента текста,
        ///	имет специальное слово "Single text region".
        ///	Данные параметры позволяют переопределить установки  пользовательского  и  стилевого форматирования.
        /// </remarks>
        public abstract class TextProperies {
            /// <summary>
            /// Each setter below changes the field and raises events only when the value really
            /// differs. The On...Changed methods raise Changed first, which _TextProperties uses to
            /// call its element's Update.
            /// </summary>
            Effects effects;
            /// <summary>
            /// Возвращает/устанавливает графические эффекты для положения текста.
            /// </summary>
            public virtual Effects Effects {
                get { return effects; }
                set {
                    if (effects != value) {
                        effects = value;
                        OnEffectsChanged(this, new EventArgs()); } } }
            float offset;
            /// <summary>
            /// Возвращает/устанавливает значение вертикального смещения текста.
            /// </summary>
            public virtual float Offset {
                get { return offset; }
                set {
                    if (offset != value) {
                        offset = value;
                        OnOffsetChanged(this, new EventArgs()); } } }
            Font font;
            /// <summary>
            /// Возвращает/устанавливает шрифт.
            /// </summary>
            public virtual Font Font {
                get { return font; }
                set {
                    if (font != value) {
                        font = value;
                        OnFontChanged(this, new EventArgs()); } } }
            SolidBrush brush;
            /// <summary>
            /// Возвращает/устанавливает кисть для отрисовки текста.
            /// </summary>
            public virtual SolidBrush Brush {
                get { return brush; }
                set {
                    if (value == null)
                        throw new ArgumentNullException("value");
                    // The scope's Brush getter never returns null, so the handlers' assignments
                    // pass this check.
                    if (brush == null || !brush.Equals(value)) {
                        brush = value;
                        OnBrushChanged(this, new EventArgs()); } } }
            bool visible;
            /// <summary>
            /// Возвращает/устанавливает видимость текста.
            /// </summary>
            public virtual bool Visible {
                get { return visible; }
                set {
                    if (visible != value) {
                        visible = value;
                        OnVisibleChanged(this, new EventArgs()); } } }
            #region	Events
            public virtual void OnEffectsChanged(object sender, EventArgs e) {
                OnChanged(sender, e);
                if (EffectsChanged != null)
                    EffectsChanged(sender, e); }
            public virtual void OnOffsetChanged(object sender, EventArgs e) {
                OnChanged(sender, e);
                if (OffsetChanged != null)
                    OffsetChanged(sender, e); }
            public virtual void OnFontChanged(object sender, EventArgs e) {
                OnChanged(sender, e);
                if (FontChanged != null)
                    FontChanged(sender, e); }
            public virtual void OnBrushChanged(object sender, EventArgs e) {
                OnChanged(sender, e);
                if (BrushChanged != null)
                    BrushChanged(sender, e); }
            public virtual void OnVisibleChanged(object sender, EventArgs e) {
                OnChanged(sender, e);
                if (VisibleChanged != null)
                    VisibleChanged(sender, e); }
            public virtual void OnChanged(object sender, EventArgs e) {
                if (Changed != null)
                    Changed(sender, e); }
            public event EventHandler Changed;
            public event EventHandler EffectsChanged;
            public event EventHandler OffsetChanged;
            public event EventHandler FontChanged;
            public event EventHandler BrushChanged;
            public event EventHandler VisibleChanged;
            #endregion Events
            /// <summary>
            /// The brush and font fields are set directly, so only the Visible assignment raises
            /// events. At that point the derived constructor has not yet subscribed to Changed.
            /// </summary>
            protected TextProperies() {
                this.Visible = true;
                this.brush = _State.DefaultBrush;
                this.font = FontCacher.GetFont(new FontDescriptor()); }
        } // RichEdit.TextProperties.
        /// <summary>
        /// Конструктор и свойства для описания вида текста.
        /// </summary>
        sealed class _TextProperties :
            TextProperies {
            _PrintElement parent;
            /// <summary>
            /// Exceptions from Update are swallowed, so a property setter never throws because
            /// remeasuring failed.
            /// </summary>
            void fireUpdate(object s, EventArgs e) {
                try { this.parent.Update(); } catch { } }
            public _TextProperties(_PrintElement parent)
                : base() {
                this.parent = parent;
                Changed += fireUpdate; }
            ~_TextProperties() {
                Changed -= fireUpdate; } } // RichEdit._TextProperties.
        #endregion	TextProperties
        #region	ParagraphProperties
        /// <summary>
        /// Ккласс для определения вида абзаца.
        ///	Предназначен для установки свойств выделенного текста и в конструкторе выходного документа.
        ///	Эти параметры полностью переопределяют свойства абзацов пользователя.
        /// </summary>
        public abstract class ParagraphProperties {
            /// <summary>
            /// Возвращает/задает параметры нумерации.
            /// </summary>
            public virtual NumerationSettings Numeration {
                get; protected set; }
            float firstLineIndent;
            /// <summary>
            /// Возвращает/задает отступ первой строки абзаца.
            /// </summary>
            public virtual float FirstLineIndent {
                get { return firstLineIndent; }
                set {
                    if (firstLineIndent != value) {
                        firstLineIndent = value;
                        OnFirstLineIndentChanged(this, new EventArgs()); } }
            }
            float lineIndent;
            /// <summary>
            /// Возвращает/задает левый отступ абзаца.
            /// </summary>
            public virtual float LineIndent {
                get { return lineIndent; }
                set {
                    if (lineIndent != value) {
                        lineIndent = value;
                        OnLineIndentChanged(this, new EventArgs()); } }
            }
            float lineSpacing;
            /// <summary>
            /// Возвращает/задает межстрочное расстояние.
            /// </summary>
            public virtual float LineSpacing {
                get { return lineSpacing; }
                set {
                    if (lineSpacing != value) {
                        lineSpacing = value;
                        OnLineSpacingChanged(this, new EventArgs()); } }
            }
            float wordWrapWidth;
            /// <summary>
            /// Возвращает/задает ширину переноса строк абзаца.
            /// </summary>
            public virtual float WordWrapWidth {
                get { return wordWrapWidth; }
                set {
                    if (wordWrapWidth != value) {
                        wordWrapWidth = value;
                        OnWordWrapWidthChanged(this, new EventArgs()); } }
            }
            bool wordWrap;
            /// <summary>
            /// Возвращает/задает признак переноса слов в абзице. 
            /// </summary>
            public virtual bool WordWrap {
                get { return wordWrap; }
                set {
                    if (wordWrap != value) {
                        wordWrap = value;
                        OnWordWrapChanged(this, new EventArgs()); } }
            }
            SolidBrush brush;
            /// <summary>
            /// Кисть для закраски текста.
            /// </summary>
            public virtual SolidBrush Brush {
                get { return brush; }
                set {
                    if (value == null)
                        throw new ArgumentNullException("value");
                    if (brush == null || !brush.Equals(value)) {
                        brush = value;
                        OnBrushChanged(this, new EventArgs()); } }
            }
            #region	Events
            public virtual void OnFirstLineIndentChanged(object sender, EventArgs e) {
                OnChanged(sender, e);
                if (FirstLineIndentChanged != null)
                    FirstLineIndentChanged(sender, e); }
            public virtual void OnLineIndentChanged(object sender, EventArgs e) {
                OnChanged(sender, e);
                if (LineIndentChanged != null)
                    LineIndentChanged(sender, e); }
            public virtual void OnLineSpacingChanged(object sender, EventArgs e) {
                OnChanged(sender, e);
                if (LineSpacingChanged != null)
                    LineSpacingChanged(sender, e); }
            public virtual void OnWordWrapWidthChanged(object sender, EventArgs e) {
                OnChanged(sender, e);
                if (WordWrapWidthChanged != null)
                    WordWrapWidthChanged(sender, e); }
            public virtual void OnWordWrapChanged(object sender, EventArgs e) {
                OnChanged(sender, e);
                if (WordWrapChanged != null)
                    WordWrapChanged(sender, e); }
            public virtual void OnBrushChanged(object sender, EventArgs e) {
                OnChanged(sender, e);
                if (BrushChanged != null)
                    BrushChanged(sender, e); }
            public virtual void OnChanged(object sender, EventArgs e) {
                if (Changed != null)
                    Changed(sender, e); }
            public event EventHandler Changed;
            public event EventHandler FirstLineIndentChanged;
            public event EventHandler LineIndentChanged;
            public event EventHandler LineSpacingChanged;
            public event EventHandler WordWrapWidthChanged;
            public event EventHandler WordWrapChanged;
            public event EventHandler BrushChanged;
            #endregion Events
            /// <summary>
            /// Defaults: line spacing 1.5, word wrap on, wrap width 612, black brush, zero indents
            /// and a new numeration with mode None.
            /// </summary>
            protected ParagraphProperties() {
                this.Numeration = new _NumerationSettings();
                this.lineSpacing = 1.5f;
                this.wordWrap = true;
                this.wordWrapWidth = 612;
                this.brush = _State.DefaultBrush; }
            /// <summary>
            /// Only the numeration is taken from proto, and it is cloned so the two paragraphs can
            /// change it separately. Everything else gets the same defaults as the other
            /// constructor.
            /// </summary>
            protected ParagraphProperties(ParagraphProperties proto) {
                this.Numeration = (proto.Numeration as _NumerationSettings).Clone() as _NumerationSettings;
                this.lineSpacing = 1.5f;
                this.lineSpacing = 1.5f;
                this.wordWrap = true;
                this.wordWrapWidth = 612;
                this.brush = _State.DefaultBrush; }
        } // RichEdit.ParagraphProperties.
        /// <summary>
        /// Класс и конструкторы класса для определения свойств абзаца.
        /// </summary>
        sealed class _ParagraphProperties :
            ParagraphProperties {
            _PrintElement parent;
            void fireUpdate(object s, EventArgs e) {
                try { this.parent.Update(); } catch { } }
            /// <summary>
            /// Only this object's own Changed is subscribed. A change to Numeration does not call
            /// Update, so callers such as RichEdit.Numeration call Update themselves.
            /// </summary>
            public _ParagraphProperties(_PrintElement parent) :
                base() {
                this.parent = parent;
                Changed += fireUpdate; }
            public _ParagraphProperties(_PrintElement parent, ParagraphProperties proto) :
                base(proto) {
                this.parent = parent;
                Changed += fireUpdate; }
            ~_ParagraphProperties() {
                Changed -= fireUpdate; } } // RichEdit.ParagraphProperties.
        #endregion	ParagraphProperties
        #region	Numeration
        public abstract class NumerationSettings {
            RichEdit.NumerationMode mode;
            /// <summary>
            /// Возвращает/задает вид нумерации.
            /// </summary>
            public RichEdit.NumerationMode Mode {
                get { return mode; }
                set {
                    if (mode != value) {
                        mode = value;
                        OnModeChanged(this, new EventArgs()); } }
            }
            string text;
            /// <summary>
            /// Возвращает/задает текст нумерации.
            /// </summary>
            public string Text {
                get { return text; }
                set {
                    if (text != value) {
                        text = value;
                        OnTextChanged(this, new EventArgs()); } }
            }
            Font font;
            /// <summary>
            /// Возвращает/задает шрифт для нумерации.
            /// </summary>
            public Font Font {
                get { return font; }
                set {
                    // Compares with Font.Equals. A null current font always counts as a change.
                    if (font == null || !font.Equals(value)) {
                        font = value;
                        OnFontChanged(this, new EventArgs()); } } }
            #region	Events
            public virtual void OnModeChanged(object sender, EventArgs e) {
                OnChanged(sender, e);
                if (ModeChanged != null)
                    ModeChanged(sender, e); }
            public virtual void OnTextChanged(object sender, EventArgs e) {
                OnChanged(sender, e);
                if (TextChanged != null)
                    TextChanged(sender, e); }
            public virtual void OnFontChanged(object sender, EventArgs e) {
                OnChanged(sender, e);
                if (FontChanged != null)
                    FontChanged(sender, e); }
            public virtual void OnChanged(object sender, EventArgs e) {
                if (Changed != null)
                    Changed(sender, e); }
            public event EventHandler ModeChanged;
            public event EventHandler TextChanged;
            public event EventHandler FontChanged;
            public event EventHandler Changed;
            #endregion Events
            /// <summary>
            /// Default bullet text is a middle dot, with the default font. Mode starts at None.
            /// </summary>
            public NumerationSettings() {
                this.Text = "·";
                this.font = FontCacher.GetFont(new FontDescriptor()); }
            /// <summary>
            /// Equal when mode, text and font all match. _ParagraphDelemitter.ToRtf uses this to
            /// decide whether a new \pn group is needed.
            /// </summary>
            public override bool Equals(object obj) {
                if (obj == null)
                    return false;
                NumerationSettings o = obj as NumerationSettings;
                return this.Mode == o.Mode && this.Text == o.Text && this.Font.Equals(o.Font); }
            public override int GetHashCode() {
                return base.GetHashCode(); } } // RichEdit.NumerationSettings.
        /// <summary>
        /// Класс и конструктор для установки параметров нумерации.
        /// </summary>
        sealed class _NumerationSettings :
            NumerationSettings,
            ICloneable {
            public _NumerationSettings() : base() { }
            /// <summary>
            /// The copy is built through the setters and has no event subscribers of its own.
            /// </summary>
            public object Clone() {
                return new _NumerationSettings() {
                    Mode = this.Mode,
                    Text = this.Text,
                    Font = this.Font
                }; } }
        #endregion	Numeration
        /// <summary>
        /// Caret of one control. It keeps the linear position, the element and offset that position
        /// falls in, its drawing point and height, the selection, and a stack of saved states. It
        /// blinks by drawing a line on the control and then re-rendering the back buffer over it.
        /// </summary>
        sealed class _Caret :
            IDisposable {
            /// <summary>
            /// Snapshot that Push saves and Pop restores.
            /// </summary>
            struct state {
                public int Position;
                public int SelectionStart;
                public int SelectionLength;
            } // RichEdit._Caret.state.
            /// <summary>
            /// Почердачный поток мигания курсора.
            /// (позволяет выполнять параллельную отрисовку курсора, например, при перемещении чего-либо).
            /// </summary>
            volatile Thread blinkThread;
            #region	RichEdit._Caret.Position.
            /// <summary>
            /// Linear position: each paragraph delimiter counts as one position and each other
            /// print element as its Length.
            /// </summary>
            int position;
            float height;
            PointF point;
            /// <summary>
            /// Offset inside the element at CurrentElementIndex.
            /// </summary>
            int posInElement;
            Font font;
            int selectionLength;
            int selectionStart;
            Stack<state> states;
            public RichEdit Parent { get; private set; }
            public int PositionInElement {
                get { return posInElement; } }
            public int CurrentElementIndex { get; private set; }
            /// <summary>
            /// Negative values beep and are ignored. Any other value is walked through the
            /// elements, where each delimiter costs 1 and each print element its Length. With
            /// [delimiter, "ab", delimiter, "cde"], value 3 ends at "ab" offset 2, and value 4 ends
            /// at "cde" offset 0. A value past the end leaves n above zero, so position becomes
            /// value - n, the last reachable position: 10 becomes 7 here.
            /// </summary>
            public int Position {
                get { return position; }
                set {
                    try {
                    if (value < 0) {
                        SystemSounds.Beep.Play();
                        return; }
                    if (PositionChanging != null)
                        PositionChanging(this, new EventArgs());
                    List<_Element> el = Parent.document.Elements;

                    int n = value;

                    _PrintElement next = null;
                    posInElement = 0;
                    // Position 0 selects the first text element at offset 0. next stays null, so
                    // the point becomes PointF.Empty.
                    if (n == 0) {
                        for (int i = 0; i < el.Count; i++)
                            if (el[i] is _PrintText) {
                                CurrentElementIndex = i;
                                break; } }
                    else {
                        int i = 0;
                        while (i < el.Count && n > 0) {
                            while (el[i] is _ParagraphDelemitter && n > 0) {
                                n--;
                                i++;
                                if (i == el.Count)
                                    break; }
                            if (i == el.Count)
                                break;
                            if (el[i] is _PrintElement) {
                                next = el[i] as _PrintElement;
                                CurrentElementIndex = i;
                                if (next.Length <= n) {
                                    n -= next.Length;
                                    posInElement = next.Length; }
                                else {
                                    posInElement = n;
                                    n = 0; } }
                            i++; } }
                    // The caret's point and height come from the element it ended in.
                    if (next != null) {
                        point = next.PointFromPosition(posInElement);
                        height = next.Size.Height;
                        // An element with no measured height gives the caret the default font size
                        // as its height, and the point is raised by that height.
                        if (height == 0) {
                            height = FontDescriptor.DefaultFontSize;
                            point = new PointF(point.X, point.Y - height); } }
                    else
                        point = PointF.Empty;
                    // Stores the clamped value. When nothing was left over, this is the requested
                    // value.
                    if (position != value - n)
                        position = value - n;
                    } catch { SystemSounds.Beep.Play(); }
                    // Raised after every non-negative assignment, even when the walk threw, so the
                    // selection handlers always run.
                    if (PositionChanged != null)
                        PositionChanged(this, new EventArgs());
                }
            } // RichEdit._Caret.Position.
            #region	Events
            public event EventHandler PositionChanging;
            public event EventHandler PositionChanged;
            #endregion Events
            /// <summary>
            /// Задаёт длину цикла мигания (в мс).
            /// </summary>
            public int BlinkTime { get; set; }
            #endregion	RichEdit._Caret.Position.
            #region	RichEdit._caret.CurrentElement.
            /// <summary>
            /// Возвращает текущий элемент.
            /// </summary>
            public _Element CurrentElement {
                get {
                    // Null when the index is past the end of the list.
                    if (CurrentElementIndex < Parent.document.Elements.Count)
                        return Parent.document.Elements[CurrentElementIndex];
                    return null; } }
            #endregion	RichEdit._caret.CurrentElement.
            #region	RichEdit._Caret.Point.
            public PointF Point {
                get { return point; }
                private set {
                    point = value;
                    if (PointChanged != null)
                        PointChanged(this, new PropertyChangedEventArgs<PointF>(value));
                }
            } // RichEdit._Caret.Point.
            #region	Events
            public event PropertyChangedHandler<PointF> PointChanged;
            #endregion Events
            #endregion	RichEdit._Caret.Point.
            #region	RichEdit._Caret.Font.
            /// <summary>
            /// Возвращает или устанавливает шрифт.
            /// </summary>
            public Font Font {
                // A font set explicitly wins. Otherwise the caret uses the font of the text
                // element it is in, and the default font when it is not in a text.
                get {
                    if (CurrentElementIndex >= 0 && CurrentElementIndex < Parent.document.Elements.Count &&
                        Parent.document.Elements[CurrentElementIndex] is _PrintText)
                        return font ?? (Parent.document.Elements[CurrentElementIndex] as _PrintText).TextProperties.Font;
                    return font ?? FontCacher.GetFont(new FontDescriptor()); }
				set {
					font = value;
					onFontChanged(value); }
			}
			#region	Events
			public event PropertyChangedHandler<Font> FontChanged;
			#endregion Events
			#endregion	RichEdit._Caret.Font.
			#region	RichEdit._Caret.Selection.
			/// <summary>
			/// Длинна выделения.
			/// </summary>
			public int SelectionLength {
				get { return selectionLength; }
				set { selectionLength = value; }
			}
			/// <summary>
			/// Начало выделения.
			/// </summary>
			public int SelectionStart {
				get { return selectionStart; }
				set { selectionStart = value; }
			} // RichEdit._Caret.Selection.
			#endregion	RichEdit._Caret.Selection.
			bool drawed = false;
			#region	RichEdit._Caret._Action.
			/// <summary>
			/// Draws straight onto the control's Graphics, not the back buffer, so eraseCaret can
			/// remove the line by rendering the buffer again. For italic text the top end is
			/// shifted right by a fraction of the height to follow the slant. Without focus nothing
			/// is drawn, so blinking stops after the next erase.
			/// </summary>
			void drawCaret() {
				bool containsFocus = Parent.ContainsFocus;
				if (containsFocus) {
					try {
						Parent.graphics.DrawLine(Pens.Black,
							this.Point.X +
							(CurrentElementIndex != -1 && Parent.document.Elements.Count > CurrentElementIndex &&
							Parent.document.Elements[CurrentElementIndex] is _PrintText &&
							(Parent.document.Elements[CurrentElementIndex] as _PrintText).TextProperties.Font.Italic ? (height * 0.342f) : 0)
							- Parent.hScrollBar1.Value,
							this.Point.Y - Parent.vScrollBar1.Value,
							this.Point.X - Parent.hScrollBar1.Value,
							this.Point.Y + height - Parent.vScrollBar1.Value);
					} catch { } finally { drawed = true; }
				}
			}
			/// <summary>
			/// Rendering the back buffer over the control covers the line that drawCaret drew.
			/// </summary>
			void eraseCaret() {
				if (drawed) {
					try {
						Parent.gbuf.Render();
						drawed = false;
					} catch { }
				}
			}
			#endregion RichEdit._caret.
			#region	RichEdit._Caret._BlinkThread.
			/// <summary>
			/// Runs on a pool thread. It stores its own thread in blinkThread, which the
			/// constructor waits for, and spins until the control has a window handle. After that
			/// it toggles the caret every BlinkTime milliseconds through Invoke on the UI thread,
			/// until the control is disposed or Dispose aborts the thread during Sleep.
			/// </summary>
			void cursorDrawCicle(object obj) {
				this.blinkThread = Thread.CurrentThread;
				while (!Parent.IsHandleCreated) ;
				// The toggle runs under a lock on the back buffer. Each call either erases a drawn
				// caret or draws a new one.
				Action drawFunc = delegate() {
					lock (Parent.gbuf)
						if (drawed) this.eraseCaret();
						else this.drawCaret(); };
				while (!Parent.IsDisposed) {
					try {
						if (!Parent.IsDisposed && Parent.ParentForm != null &&
							!Parent.ParentForm.IsDisposed && Parent.IsHandleCreated)
							Parent.Invoke(drawFunc);
					} catch { }
					try { Thread.Sleep(BlinkTime); } catch (ThreadAbortException) { return; }
				}
				this.blinkThread = null;
			} // RichEdit._Caret.cursorDraw-Cicle().
			#endregion RichEdit._Caret._BlinkThread.
			void onFontChanged(Font value) {
				if (FontChanged != null)
					FontChanged(this, new PropertyChangedEventArgs<Font>(value));
			} // RichEdit._Caret.onFontChanged().
			#region Implement ctor.
			/// <summary>
			/// Необходимые элементы управления для создания текста.
			/// </summary>
			/// <param name="parent">Элемент управления, над которой производятся операции.</param>
			public _Caret(RichEdit parent) {
				// The constructor blocks until the worker has stored its thread, so Dispose finds
				// it from then on.
				this.Parent = parent;
				this.BlinkTime = NativeMethods.GetCaretBlinkTime();
				ThreadPool.QueueUserWorkItem(this.cursorDrawCicle);
				while (this.blinkThread == null) Thread.Sleep(1);
			} // RichEdit._Caret.ctor().
			#endregion Implement ctor.
			#region Implement IDisposable
			/// <summary>
			/// Aborts the blink thread. The finally block clears the field, so a second call does
			/// nothing.
			/// </summary>
			public void Dispose() {
				if (this.blinkThread != null) {
					try {
						this.blinkThread.Abort();
					} finally {
						this.blinkThread = null; } }
			}
			#endregion Implement IDisposable
			/// <summary>
			/// Parses the text as RTF into a separate document, splits the current text at the
			/// caret and deletes any selection. It then moves the pasted elements in after the
			/// caret's element and moves the caret past the pasted print length.
			/// </summary>
			public void Paste(string text) {
				_Document doc = new _Document(Node.Parse(text));
				this.Split();
				if (this.selectionLength != 0)
					this.RemoveChar();
				int p = this.position;
				// Each element is inserted right after the caret's element, so walking backwards
				// leaves them in their original order. The pasted document's leading delimiter is
				// left out, and empty texts are skipped.
				for (int i = doc.Elements.Count - 1; i > 0; i--) {
					if (doc.Elements[i] is _PrintElement) {
						if ((doc.Elements[i] as _PrintElement).Length > 0) {
							this.Parent.document.Elements.Insert(this.CurrentElementIndex + 1, doc.Elements[i]);
							// The element is re-parented before Update so that it measures with
							// this control's function. The pasted document never had one.
							doc.Elements[i].Parent = this.Parent.document;
							(doc.Elements[i] as _PrintElement).Update();
							p += (doc.Elements[i] as _PrintElement).Length; } }
					else {
						this.Parent.document.Elements.Insert(this.CurrentElementIndex + 1, doc.Elements[i]);
						doc.Elements[i].Parent = this.Parent.document; } }
				this.Position = p;
			}
			/// <summary>
			/// Разделяет текущий элемент при текущей позиции курсора.
			/// </summary>
			public void Split() {
				// Cuts the text under the caret at posInElement. The head stays, and the tail
				// becomes a new element with the same style placed right after it, so "hello" at
				// offset 2 becomes "he" and "llo". When the caret is not in a text, an empty text
				// is inserted instead. The caret's index and offset do not change.
				_PrintText npt = null;
				if (this.CurrentElementIndex < this.Parent.document.Elements.Count &&
					this.Parent.document.Elements[this.CurrentElementIndex] is _PrintText) {
					_PrintText cpt = this.Parent.document.Elements[this.CurrentElementIndex] as _PrintText;
					string str = cpt.Text;
					cpt.Text = str.Substring(0, this.posInElement);
					npt = new _PrintText(cpt.Parent) {
						Text = str.Substring(this.posInElement),
						Location = new PointF(cpt.Location.X + cpt.Size.Width, cpt.Location.Y)
					};
					npt.TextProperties.Font = cpt.TextProperties.Font;
					npt.TextProperties.Visible = cpt.TextProperties.Visible;
					npt.TextProperties.Offset = cpt.TextProperties.Offset;
					npt.TextProperties.Brush = cpt.TextProperties.Brush; }
				else
					npt = new _PrintText(this.Parent.document) { Text = "" };
				// A document with at most one element gets the new text appended at the end.
				if (this.Parent.document.Elements.Count <= 1) {
					this.Parent.document.Elements.Add(npt);
					return; }
				this.Parent.document.Elements.Insert(this.CurrentElementIndex + 1, npt);
			} // RichEdit._caret.Split.
			/// <summary>
			/// Вставляет строку в текущую позицию курсора.
			/// </summary>
			/// <param name="str">Строка для вставки.</param>
			public void Insert(string str) {
				// A line break splits the text and inserts a paragraph delimiter after the caret's
				// element. Other text goes into the current element, or into a new element with
				// the same style when whitespace is involved. The caret then moves one position
				// right.
				if (this.selectionLength != 0)
					this.RemoveChar();
				if (str == "\r" || str == "\r\n" || str == "\n\r" || str == "\n") {
					this.Split();
					_ParagraphDelemitter par = null;
					int i = this.CurrentElementIndex;
					while (i >= 0 && !(this.Parent.document.Elements[i] is _ParagraphDelemitter))
						i--;
					// Finds the paragraph the caret is in, then clones its indents. MakeMiddle
					// links the clone between that paragraph and its successor, and Update applies
					// the clone's (empty) numeration.
					if (i >= 0 && this.Parent.document.Elements[i] is _ParagraphDelemitter) {
						par = this.Parent.document.Elements[i] as _ParagraphDelemitter;
						_ParagraphDelemitter nextPar = par;
						_ParagraphDelemitter prewPar = par.NextParagraph;
						par = par.Clone() as _ParagraphDelemitter;
						par.MakeMiddle(nextPar, prewPar);
						par.Update(); }
					else
						par = new _ParagraphDelemitter(this.Parent.document);
					this.Parent.document.Elements.Insert(this.CurrentElementIndex + 1, par); }
				else {
					// Assigning Position resolves CurrentElementIndex again when it points past
					// the end of the list.
					if (this.CurrentElementIndex >= this.Parent.document.Elements.Count)
						this.Position = this.position;
					_PrintText cpt = this.Parent.document.Elements[this.CurrentElementIndex] as _PrintText;

					if (cpt == null || this.Parent.document.Elements.Count <= this.CurrentElementIndex) {
						_PrintText npt = new _PrintText(this.Parent.document) {
							Text = str,
							Location = PointF.Empty
						};
						npt.TextProperties.Visible = true;
						npt.TextProperties.Offset = 0;
						npt.TextProperties.Brush = _State.DefaultBrush;
						this.Parent.document.Elements.Insert(
							this.CurrentElementIndex + 1,
							npt);
					} else {
						// Whitespace in the inserted text or at the start of the current text goes
						// into a separate element. Layout wraps whole elements, so it can then
						// break a line between them. Otherwise the string is spliced in at
						// posInElement: "helo" at offset 3 plus "l" becomes "hello".
						string ostr = cpt != null ? cpt.Text : "";
						if (char.IsWhiteSpace(str[0]) ||
							(ostr.Length > 0 && char.IsWhiteSpace(ostr[0]))) {
							if (char.IsWhiteSpace(str[0]) &&
								this.posInElement > 0 && !char.IsWhiteSpace(ostr[this.posInElement - 1]))
								this.Split();
							_PrintText npt = new _PrintText(this.Parent.document) {
								Text = str,
								Location = new PointF(cpt.Location.X + cpt.Size.Width, cpt.Location.Y)
							};
							npt.TextProperties.Font = cpt.TextProperties.Font;
							npt.TextProperties.Visible = cpt.TextProperties.Visible;
							npt.TextProperties.Offset = cpt.TextProperties.Offset;
							npt.TextProperties.Brush = cpt.TextProperties.Brush;
							this.Parent.document.Elements.Insert(
								this.CurrentElementIndex + 1,
								npt);
						} else
							cpt.Text = ostr.Substring(0, this.posInElement) + str + ostr.Substring(this.posInElement);
					}
				}
				// Steps past the inserted character. For a line break, the new delimiter is that
				// one position.
				this.Position += 1;
				this.eraseCaret();
				this.drawCaret();
				drawed = false;
			}
			/// <summary>
			/// Удаляет символ на текущей позиции курсора.
			/// </summary>
			public bool RemoveChar() {
				return this.RemoveChar(true);
            }
			/// <summary>
			/// Deletes the character before the caret, as Backspace does. With a selection, a
			/// positive length means the caret is at its left end (see caret_PositionChanged), so
			/// the caret first moves right by that length. It then repeats single deletions, e.g.
			/// three for a length of 3 or -3.
			/// </summary>
			public bool RemoveChar(bool redraw) {
				if (selectionLength != 0) {
					int len = selectionLength;
					if (len > 0)
						Position += len;
					len = Math.Abs(len);
					selectionLength = 0;
					int last;
					do {
						last = len;
						len--;
					} while (last > 0 && RemoveChar(false));
					return true;
				}
				try {
					// Empty text elements just before the caret's element are removed first, and
					// CurrentElementIndex is lowered to match.
					if (this.CurrentElementIndex > 0 && Parent.document.Elements[CurrentElementIndex - 1] is _PrintText && (Parent.document.Elements[CurrentElementIndex - 1] as _PrintText).Length == 0) {
						while (this.CurrentElementIndex > 0 && Parent.document.Elements[CurrentElementIndex - 1] is _PrintText && (Parent.document.Elements[CurrentElementIndex - 1] as _PrintText).Length == 0) {
							Parent.document.Elements.RemoveAt(this.CurrentElementIndex - 1);
							CurrentElementIndex--;
						}
					}
					if (this.CurrentElementIndex > 0 && Parent.document.Elements[this.CurrentElementIndex - 1] is _PrintText && (Parent.document.Elements[this.CurrentElementIndex - 1] as _PrintText).Length != 0) {
						this.Position = this.Position;
					}
					if (this.Parent.document.Elements[this.CurrentElementIndex] is _PrintText) {
						// At the start of a text, a delimiter in front is removed, which joins the
						// two paragraphs, and the position steps back by one. If the element in
						// front is not a delimiter, assigning Position again moves the caret to
						// the end of that element and the deletion is retried. The document's
						// first text, below index 2, beeps instead.
						if (this.posInElement == 0) {
							if (this.CurrentElementIndex >= 2) {
								if (this.Parent.document.Elements[this.CurrentElementIndex - 1] is _ParagraphDelemitter) {
									this.Parent.document.Elements.RemoveAt(this.CurrentElementIndex - 1);
									this.Position -= 1;
								} else {
									this.Position = this.Position;
									this.RemoveChar(redraw);
						}
						}
							else {
								SystemSounds.Beep.Play();
								return false;
						}
						} else {
							_PrintText pt = this.Parent.document.Elements[this.CurrentElementIndex] as _PrintText;
							int last = this.position;
							pt.Text = pt.Text.Substring(0, this.posInElement - 1) + pt.Text.Substring(this.posInElement);
							// updateLocations resolves the caret again and may already have
							// clamped it to the shorter text. Only when the position is unchanged
							// is it stepped back by one.
							this.Parent.updateLocations(true);
							if (last == this.position)
								this.Position -= 1;
						}
					} else if (this.posInElement == 0 && this.Parent.document.Elements.Count > 2) {
						this.Parent.document.Elements.RemoveAt(this.CurrentElementIndex);
						this.Position = this.Position;
						return this.RemoveChar(redraw);
						}
						} catch {
					// Any failure while editing beeps and reports false.
					SystemSounds.Beep.Play();
					return false;
					}
				if (redraw) {
					this.eraseCaret();
					this.drawCaret();
					this.drawed = false;
					}
				return true;
				}
			public void Redraw() {
				try {
					eraseCaret();
					drawCaret();
				} catch { }
			}
			/// <summary>
			/// Saves position and selection, for example around RichEdit.Numeration, which moves
			/// the caret temporarily.
			/// </summary>
			public void Push() {
				if (this.states == null)
					this.states = new Stack<state>();
				this.states.Push(new state {
					Position = this.position,
					SelectionLength = this.selectionLength,
					SelectionStart = this.selectionStart
				});
			}
			/// <summary>
			/// Restores through the setters, so the element index and point are computed again. An
			/// empty stack does nothing.
			/// </summary>
			public void Pop() {
				if (this.states == null || this.states.Count == 0)
					return;
				state s = this.states.Pop();
				this.Position = s.Position;
				this.SelectionStart = s.SelectionStart;
				this.SelectionLength = s.SelectionLength;
			}
		} // class RichEdit._Caret.
        #endregion _State
    } // RichEdit.
} // namespace Renlelia.GUI.Controls.
