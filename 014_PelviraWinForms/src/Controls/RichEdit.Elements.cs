/*
 * Defines the elements a RichEdit document is made of and the formatting they carry. Every printed
 * element has a location, a measured size, a TextProperties and a Length in caret positions.
 * Changing its TextProperties raises Changed, which calls the element's Update, so the element is
 * measured again through the document's MeasureDelegate. Blocks lay out their child elements in a
 * row and move them along with themselves. Paragraph delimiters form a doubly linked chain,
 * compute their list number by walking it, and show that number as their own child elements, while
 * every element writes itself as RTF through RtfWriteState.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Renlelia.GUI;
using Renlelia.GUI.Controls;
using Pelvira;
using Pelvira.Text;
using Pelvira.Text.RTF;

namespace Pelvira.WinForms.Controls
{
	/// <summary>
	/// Measures a string drawn with a font; the RichEdit hands its own to the document.
	/// </summary>
	public delegate SizeF MeasureDelegate(string str, Font font);

	public delegate void PrintElementClickEventHandler(object sender, EventArgs<RichEdit.PrintElement> element);

	/// <summary>
	/// Gives the caller's context menu items; returns true when the standard items are to be kept.
	/// </summary>
	public delegate bool ContextMenuCommandsDelegate(out List<RichEditContextMenuElement> commandList);

	public enum NonNumeratedParsMode { Exclude = 0, Include = 1 }

	public enum EffectMode { ModeOn, ModeOff }

	public partial class RichEdit
	{
		/// <summary>
		/// Text effects of a run. Bold, Italic, Underline and Strikeout are carried by the run's
		/// font style; Superscript, Subscript and Shadow only by the flags.
		/// </summary>
		[Serializable, Flags]
		public enum Effects : int
		{
			/// <summary>
			/// Single-bit values, so flags combine. TextProperties and RtfDocumentState mask the
			/// four style bits out of the stored flags and read them from the font instead.
			/// </summary>
			None = 0,
			Superscript = 1,
			Subscript = 2,
			Shadow = 4,
			Bold = 8,
			Italic = 16,
			Underline = 32,
			Strikeout = 64
		}

		public enum NumerationMode { None, Bullet, Text, Decimal }

		public enum FractionTextSize { Default = 0, Basic = 1, OneStepLess = 2 }

		public enum ZoomState { NotZoomed, Zoomed }

		public enum StyleOverriding { NoOverride, StyleOverride }

		#region Text and paragraph properties

		/// <summary>
		/// Formatting of one element. Bold, italic, underline and strikeout live only in the Font,
		/// and the effects field keeps the other flags. The setters of Font, FontEffects and Brush
		/// and CopyFrom raise Changed; IsVisible and Offset do not.
		/// </summary>
		public sealed class TextProperties
		{
			const Effects styleEffects = Effects.Bold | Effects.Italic | Effects.Underline | Effects.Strikeout;

			Font font = FontCacher.GetFont(new FontDescriptor("CS Standard") { Size = 10f });
			Effects effects;
			SolidBrush brush = RtfDocumentState.DefaultBrush;

			public event EventHandler Changed;

			public Font Font
			{
				get { return font; }
				set
				{
					// A null font is ignored and raises no Changed.
					if (value == null) return;
					font = value;
					onChanged();
				}
			}

			/// <summary>
			/// The style flags are read from the font and written into it.
			/// </summary>
			public Effects FontEffects
			{
				get { return (effects & ~styleEffects) | styleToEffects(font.Style); }
				set
				{
					// Example: a Regular font set to Bold|Superscript stores Superscript and swaps
					// in the cached bold font. When the style is unchanged the font is kept, but
					// Changed is raised either way.
					effects = value & ~styleEffects;
					FontStyle style = font.Style & ~(FontStyle.Bold | FontStyle.Italic | FontStyle.Underline | FontStyle.Strikeout);
					if ((value & Effects.Bold) != 0) style |= FontStyle.Bold;
					if ((value & Effects.Italic) != 0) style |= FontStyle.Italic;
					if ((value & Effects.Underline) != 0) style |= FontStyle.Underline;
					if ((value & Effects.Strikeout) != 0) style |= FontStyle.Strikeout;
					if (style != font.Style)
						font = FontCacher.GetFont(new FontDescriptor(font) { Style = style });
					onChanged();
				}
			}

			public SolidBrush Brush
			{
				get { return brush; }
				set { brush = value; onChanged(); }
			}

			public bool IsVisible { get; set; } = true;

			public float Offset { get; set; }

			/// <summary>
			/// Switches the given font style on or off.
			/// </summary>
			public void ChangeFontEffects(FontStyle style)
			{
				// XOR toggles each given flag: a Bold|Italic font toggled with Bold becomes
				// Italic.
				Font = FontCacher.GetFont(new FontDescriptor(font) { Style = font.Style ^ style });
			}

			/// <summary>
			/// Takes the other's Font and SolidBrush instances rather than copies, and raises one
			/// Changed for all fields. A null argument is ignored.
			/// </summary>
			public void CopyFrom(TextProperties other)
			{
				if (other == null) return;
				font = other.font;
				effects = other.effects;
				brush = other.brush;
				IsVisible = other.IsVisible;
				Offset = other.Offset;
				onChanged();
			}

			static Effects styleToEffects(FontStyle style)
			{
				Effects result = Effects.None;
				if ((style & FontStyle.Bold) != 0) result |= Effects.Bold;
				if ((style & FontStyle.Italic) != 0) result |= Effects.Italic;
				if ((style & FontStyle.Underline) != 0) result |= Effects.Underline;
				if ((style & FontStyle.Strikeout) != 0) result |= Effects.Strikeout;
				return result;
			}

			void onChanged()
			{
				if (Changed != null) Changed(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Paragraph settings. Indents are in points; LineSpacing is a multiple of the line height
		/// when LineSpacingMult is set and points otherwise.
		/// </summary>
		public sealed class ParagraphProperties : ICloneable
		{
			/// <summary>
			/// Set by the delimiter that owns these properties. Clone clears it, so the copy has no
			/// owner until one assigns itself.
			/// </summary>
			public ParagraphDelimiter Owner { get; internal set; }
			/// <summary>
			/// 0 means the paragraph is not numbered.
			/// </summary>
			public int NumerationDescriptorID { get; set; }
			/// <summary>
			/// Clamped to 0..8 wherever the delimiter looks up its level.
			/// </summary>
			public int NumerationLevel { get; set; }
			public float FirstLineIndent { get; set; }
			public float LineIndent { get; set; }
			public float? TabIndent { get; set; }
			/// <summary>
			/// The defaults give single spacing, written as \slmult1\sl240.
			/// </summary>
			public float LineSpacing { get; set; } = 1f;
			public bool LineSpacingMult { get; set; } = true;
			public float SpacingBefore { get; set; }
			public float SpacingAfter { get; set; }
			public Pelvira.Text.HorizontalAlignment HorizontalAlignment { get; set; }
			public FontType FontType { get; set; }
			public ParagraphType Type { get; set; }

			public object Clone()
			{
				// All other properties are values, so the member-wise copy is independent of the
				// original.
				ParagraphProperties result = (ParagraphProperties)MemberwiseClone();
				result.Owner = null;
				return result;
			}
		}

		public sealed class NumerationLevel
		{
			public NumberType Mode { get; set; }
			public int StartIndex { get; set; } = 1;
			public LevelFollow LevelTextSeparator { get; set; }
			public float FirstLineIndent { get; set; }
			public float LineIndent { get; set; }
			/// <summary>
			/// The number text; {N} stands for the number of level N.
			/// </summary>
			public string LevelText { get; set; }
			public string Postfix { get; set; }
		}

		/// <summary>
		/// A numbered list: one NumerationLevel for each of nine levels. A new descriptor numbers
		/// "1.", "1.1." and so on.
		/// </summary>
		public sealed class NumerationDescriptor
		{
			/// <summary>
			/// The number of levels every descriptor built here has; the counters in formatNumber
			/// follow Levels.Length.
			/// </summary>
			public const int LevelsCount = 9;

			public NumerationLevel[] Levels { get; private set; }

			public NumerationDescriptor()
			{
				Levels = new NumerationLevel[LevelsCount];
				StringBuilder text = new StringBuilder();
				// Example: level 0 shows '{0}.', level 1 '{0}.{1}.' and level 2 '{0}.{1}.{2}.'.
				// LineIndent grows 36, 54, 72, and a FirstLineIndent of -18 hangs the number left
				// of the text.
				for (int i = 0; i < LevelsCount; i++)
				{
					text.Append("{" + i + "}.");
					Levels[i] = new NumerationLevel
					{
						Mode = NumberType.Arabic,
						LevelText = text.ToString(),
						Postfix = ".",
						FirstLineIndent = -18f,
						LineIndent = 36f + 18f * i
					};
				}
			}
		}

		#endregion

		#region Elements

		public abstract class Element
		{
			public RTFDocument Parent { get; set; }

			protected Element(RTFDocument parent)
			{
				Parent = parent;
			}

			/// <summary>
			/// Each element appends its own RTF, with formatting written through the shared state
			/// so that only changes appear.
			/// </summary>
			internal abstract void ToRtf(RtfWriteState state, StringBuilder rtf);
		}

		public abstract class PrintElement : Element
		{
			SizeF size;

			public virtual PointF Location { get; set; }

			public virtual SizeF Size
			{
				get { return size; }
				protected set { size = value; }
			}

			public TextProperties TextProperties { get; private set; }

			/// <summary>
			/// Caret positions taken by the element.
			/// </summary>
			public abstract int Length { get; }

			protected PrintElement(RTFDocument parent) : base(parent)
			{
				TextProperties = new TextProperties();
				// Any TextProperties change measures the element again through its overridden
				// Update.
				TextProperties.Changed += delegate { Update(); };
			}

			public virtual PointF PointFromPosition(int position)
			{
				// Default for elements that take one position: position 0 is the left edge and any
				// later one the right edge.
				return position <= 0 ? Location : new PointF(Location.X + Size.Width, Location.Y);
			}

			public virtual void Update()
			{
			}

			protected SizeF Measure(string text)
			{
				// Without a document or a delegate, the current size is kept.
				if (Parent == null || Parent.MeasureDelegate == null) return Size;
				Font font = TextProperties.Font;
				// Superscript and subscript are measured at 80% of the font size, so 10 pt is
				// measured as 8 pt.
				if ((TextProperties.FontEffects & (Effects.Superscript | Effects.Subscript)) != 0)
					font = FontCacher.GetFont(new FontDescriptor(font) { Size = font.Size * 0.8f });
				return Parent.MeasureDelegate(text, font);
			}
		}

		public class PrintText : PrintElement
		{
			string text = string.Empty;

			public PrintText(RTFDocument parent) : base(parent)
			{
			}

			public string Text
			{
				get { return text; }
				// Null becomes empty, so Length and the text methods never see null; every set
				// measures the run again.
				set { text = value ?? string.Empty; Update(); }
			}

			public override int Length { get { return text.Length; } }

			public bool IsWhiteSpace()
			{
				// Empty text does not count as white space.
				return text.Length > 0 && text.Trim().Length == 0;
			}

			public override PointF PointFromPosition(int position)
			{
				if (position <= 0) return Location;
				SizeF full = Measure(text);
				// The measured prefix is scaled by the laid-out width over the freshly measured
				// width. Example: Size.Width 50, measured width 40 and prefix 16 give X + 20. A
				// position past the end is clamped to the whole text.
				float ratio = full.Width > 0 ? Size.Width / full.Width : 1f;
				return new PointF(Location.X + Measure(text.Substring(0, Math.Min(position, text.Length))).Width * ratio, Location.Y);
			}

			public override void Update()
			{
				Size = Measure(text);
			}

			public override string ToString()
			{
				return text;
			}

			internal override void ToRtf(RtfWriteState state, StringBuilder rtf)
			{
				// An empty run writes nothing, not even its format, so the empty run after a
				// delimiter leaves no trace in the RTF.
				if (text.Length == 0) return;
				state.WriteFormat(TextProperties, rtf);
				rtf.Append(RtfWriteState.Escape(text));
			}

			public static PrintText CreateEmptyPrintText(RTFDocument parent)
			{
				PrintText result = new PrintText(parent);
				result.TextProperties.Brush = RtfDocumentState.DefaultBrush;
				// When the document already has a first element, the run takes a cached copy of
				// that element's font, which the document constructor relies on. Its brush is
				// always the default.
				if (parent != null && parent.Elements.Count > 0 && parent.Elements[0] is PrintElement)
					result.TextProperties.Font = FontCacher.GetFont(new FontDescriptor((parent.Elements[0] as PrintElement).TextProperties.Font));
				return result;
			}
		}

		/// <summary>
		/// Text inserted as one piece (InsertTextBlock): it takes one caret position.
		/// </summary>
		public class TextBlock : PrintText
		{
			public TextBlock(RTFDocument parent) : base(parent)
			{
			}

			/// <summary>
			/// One position however long the text is; GetRtf writes such a block whole and never
			/// splits it.
			/// </summary>
			public override int Length { get { return 1; } }
		}

		public sealed class TabElement : PrintElement
		{
			public TabElement(RTFDocument parent) : base(parent)
			{
			}

			public override int Length { get { return 1; } }

			public override string ToString()
			{
				return "\t";
			}

			internal override void ToRtf(RtfWriteState state, StringBuilder rtf)
			{
				// Written without any format change.
				rtf.Append("\\tab ");
			}
		}

		public sealed class NonBreakingSpaceElement : PrintElement
		{
			public NonBreakingSpaceElement(RTFDocument parent) : base(parent)
			{
			}

			public override int Length { get { return 1; } }

			public override void Update()
			{
				// Takes the width of an ordinary space.
				Size = Measure(" ");
			}

			public override string ToString()
			{
				return "\u00A0";
			}

			internal override void ToRtf(RtfWriteState state, StringBuilder rtf)
			{
				state.WriteFormat(TextProperties, rtf);
				// \~ is the RTF non-breaking space; Escape writes the same for U+00A0 inside text.
				rtf.Append("\\~");
			}
		}

		/// <summary>
		/// An element made of other elements; it takes one caret position.
		/// </summary>
		public class PrintBlock : PrintElement
		{
			public List<Element> Elements { get; private set; }

			public PrintBlock(RTFDocument parent) : base(parent)
			{
				Elements = new List<Element>();
			}

			public override int Length { get { return 1; } }

			public override PointF Location
			{
				get { return base.Location; }
				set
				{
					// Children move by the same offset: a block moved from (10,0) to (15,5) moves
					// a child at (12,0) to (17,5).
					float dx = value.X - base.Location.X, dy = value.Y - base.Location.Y;
					foreach (Element element in Elements)
					{
						PrintElement pe = element as PrintElement;
						if (pe != null) pe.Location = new PointF(pe.Location.X + dx, pe.Location.Y + dy);
					}
					base.Location = value;
				}
			}

			public override void Update()
			{
				// Lays the children out left to right from the block's location, on its top line.
				// Width is their sum and height the tallest child. Each child is given the block's
				// document and updated first, so nested blocks are sized before they are placed.
				float x = Location.X, width = 0, height = 0;
				foreach (Element element in Elements)
				{
					PrintElement pe = element as PrintElement;
					if (pe == null) continue;
					pe.Parent = Parent;
					pe.Update();
					pe.Location = new PointF(x, Location.Y);
					x += pe.Size.Width;
					width += pe.Size.Width;
					height = Math.Max(height, pe.Size.Height);
				}
				Size = new SizeF(width, height);
			}

			public override string ToString()
			{
				StringBuilder result = new StringBuilder();
				foreach (Element element in Elements) result.Append(element.ToString());
				return result.ToString();
			}

			internal override void ToRtf(RtfWriteState state, StringBuilder rtf)
			{
				foreach (Element element in Elements) element.ToRtf(state, rtf);
			}
		}

		/// <summary>
		/// Starts a paragraph: holds its properties, links to its neighbours, and shows the
		/// paragraph's number as its own elements.
		/// </summary>
		public class ParagraphDelimiter : PrintBlock, ICloneable
		{
			/// <summary>
			/// Filled by SetRefObjectsToPoints, which clears every paragraph's list and adds the
			/// IDs whose bound number equals this paragraph's.
			/// </summary>
			readonly List<McObjectId> referencedElems = new List<McObjectId>();

			/// <summary>
			/// Changed only through MakeMiddle.
			/// </summary>
			public ParagraphDelimiter NextParagraph { get; private set; }

			public ParagraphDelimiter PrevParagraph { get; private set; }

			public ParagraphProperties Properties { get; private set; }

			public ParagraphDelimiter(RTFDocument parent) : base(parent)
			{
				// Not linked to any paragraph; the indents come from the document defaults.
				Properties = new ParagraphProperties { Owner = this };
				if (parent != null)
				{
					Properties.LineIndent = parent.LineIndentDefault;
					Properties.FirstLineIndent = parent.FirstLineIndentDefault;
				}
			}

			/// <summary>
			/// A paragraph after prev, with prev's properties.
			/// </summary>
			public ParagraphDelimiter(RTFDocument parent, ParagraphDelimiter prev) : base(parent)
			{
				Properties = prev.Properties.Clone() as ParagraphProperties;
				Properties.Owner = this;
				TextProperties.CopyFrom(prev.TextProperties);
				// Links the new paragraph after prev with no next paragraph; MakeMiddle also
				// rebuilds the number.
				MakeMiddle(prev, null);
			}

			public override int Length { get { return 1; } }

			public object Clone()
			{
				// The copy is unlinked and keeps the same document; its properties and text
				// formatting are copied from this one.
				ParagraphDelimiter result = new ParagraphDelimiter(Parent);
				result.Properties = Properties.Clone() as ParagraphProperties;
				result.Properties.Owner = result;
				result.TextProperties.CopyFrom(TextProperties);
				return result;
			}

			/// <summary>
			/// Links this paragraph between prev and next.
			/// </summary>
			public void MakeMiddle(ParagraphDelimiter prev, ParagraphDelimiter next)
			{
				// A side passed as this paragraph itself is left as it was, so a paragraph never
				// links to itself.
				if (prev != this)
				{
					if (prev != null) prev.NextParagraph = this;
					PrevParagraph = prev;
				}
				if (next != this)
				{
					NextParagraph = next;
					if (next != null) next.PrevParagraph = this;
				}
				// The number is rebuilt for this paragraph only; paragraphs after it are not
				// updated here.
				Update();
			}

			public bool HasVisibleText()
			{
				// Looks only at this delimiter's own elements, which Update fills with the shown
				// number and its separator.
				foreach (Element element in Elements)
				{
					PrintText pt = element as PrintText;
					if (pt != null && pt.Text.Trim().Length > 0) return true;
				}
				return false;
			}

			public bool IsNumerated()
			{
				return Properties != null && Properties.NumerationDescriptorID != 0;
			}

			public List<McObjectId> GetReferencedElems()
			{
				return referencedElems;
			}

			/// <summary>
			/// The paragraph's number as shown, without the separator after it; empty when the
			/// paragraph is not numbered.
			/// </summary>
			public string GetRawNumber()
			{
				// Example: '1.2.' with Postfix '.' gives '1.2'; SetRefObjectsToPoints compares
				// against this value.
				NumerationLevel level = getLevel();
				if (level == null) return string.Empty;
				string text = formatNumber(level);
				if (!string.IsNullOrEmpty(level.Postfix) && text.EndsWith(level.Postfix, StringComparison.Ordinal))
					text = text.Substring(0, text.Length - level.Postfix.Length);
				return text;
			}

			NumerationLevel getLevel()
			{
				NumerationDescriptor descriptor;
				// Null when the paragraph is not numbered, has no document, or its descriptor is
				// missing.
				if (!IsNumerated() || Parent == null || !Parent.NumerationDescriptors.TryGetValue(Properties.NumerationDescriptorID, out descriptor))
					return null;
				return descriptor.Levels[Math.Max(0, Math.Min(Properties.NumerationLevel, descriptor.Levels.Length - 1))];
			}

			string formatNumber(NumerationLevel level)
			{
				NumerationDescriptor descriptor = Parent.NumerationDescriptors[Properties.NumerationDescriptorID];
				int myLevel = Math.Max(0, Math.Min(Properties.NumerationLevel, descriptor.Levels.Length - 1));
				// Counts the paragraphs of the list from its first one down to this one; a
				// paragraph of a level restarts the deeper levels.
				ParagraphDelimiter first = this;
				while (first.PrevParagraph != null) first = first.PrevParagraph;
				// Example: paragraphs of one list at levels 0, 1, 1, 0, 1 leave counters 2 and 1
				// at the fifth, which '{0}.{1}.' with start 1 shows as '2.1.'. Paragraphs of other
				// lists and unnumbered ones are passed over.
				int[] counters = new int[descriptor.Levels.Length];
				// The walk starts at the first paragraph of the chain, so counting covers the
				// whole document up to this paragraph.
				for (ParagraphDelimiter p = first; p != null; p = p.NextParagraph)
				{
					if (p.Properties.NumerationDescriptorID == Properties.NumerationDescriptorID)
					{
						int lvl = Math.Max(0, Math.Min(p.Properties.NumerationLevel, counters.Length - 1));
						counters[lvl]++;
						for (int i = lvl + 1; i < counters.Length; i++) counters[i] = 0;
					}
					if (p == this) break;
				}
				// A bullet level formats its text with the bullet sign as argument 0.
				if (level.Mode == NumberType.Bullet)
					return string.Format(CultureInfo.InvariantCulture, level.LevelText ?? "{0}", "\u2022");
				object[] numbers = new object[descriptor.Levels.Length];
				for (int i = 0; i < numbers.Length; i++)
				{
					// A level not reached yet counts as its start value.
					int value = Math.Max(counters[i] - 1, 0) + descriptor.Levels[i].StartIndex;
					numbers[i] = formatValue(descriptor.Levels[i].Mode, value);
				}
				try
				{
					return string.Format(CultureInfo.InvariantCulture, level.LevelText ?? "{0}", numbers);
				}
				catch (FormatException)
				{
					// Text that is not a valid format string, such as one with an unmatched brace,
					// is shown unchanged.
					return level.LevelText;
				}
			}

			static string formatValue(NumberType mode, int value)
			{
				switch (mode)
				{
					case NumberType.UppercaseLetter:
						// Letters restart after 26, so 28 gives 'B'.
						return ((char)('A' + (value - 1) % 26)).ToString();
					case NumberType.LowercaseLetter:
						return ((char)('a' + (value - 1) % 26)).ToString();
					case NumberType.UppercaseRoman:
						return toRoman(value);
					case NumberType.LowercaseRoman:
						return toRoman(value).ToLowerInvariant();
					default:
						return value.ToString(CultureInfo.InvariantCulture);
				}
			}

			static string toRoman(int value)
			{
				string[] romans = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
				int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
				StringBuilder result = new StringBuilder();
				for (int i = 0; i < values.Length; i++)
					for (; value >= values[i]; value -= values[i]) result.Append(romans[i]);
				return result.ToString();
			}

			/// <summary>
			/// Rebuilds the number shown at the start of the paragraph.
			/// </summary>
			public override void Update()
			{
				// Clears the old number first, so an unnumbered paragraph ends with no child
				// elements and zero size.
				Elements.Clear();
				NumerationLevel level = getLevel();
				if (level != null)
				{
					PrintText number = new PrintText(Parent) { Text = formatNumber(level) };
					// The number uses the delimiter's own text formatting.
					number.TextProperties.CopyFrom(TextProperties);
					Elements.Add(number);
					// Any separator other than tab or space adds nothing after the number.
					switch (level.LevelTextSeparator)
					{
						case LevelFollow.Tab:
							Elements.Add(new TabElement(Parent));
							break;
						case LevelFollow.Space:
							Elements.Add(new PrintText(Parent) { Text = " " });
							break;
					}
				}
				// Lays out the number and its separator from the delimiter's location.
				base.Update();
			}

			public override string ToString()
			{
				// The document's first delimiter gives only its number. Every other one is
				// preceded by CR LF, which WriteParagraph trims for \listtext.
				return PrevParagraph == null && Parent != null && Parent.Elements.Count > 0 && Parent.Elements[0] == this ? base.ToString() : "\r\n" + base.ToString();
			}

			internal override void ToRtf(RtfWriteState state, StringBuilder rtf)
			{
				// Writes with \par. GetRtf writes the first paragraph through WriteParagraph
				// directly so that it has no \par.
				state.WriteParagraph(this, rtf);
			}
		}

		/// <summary>
		/// An embedded object ({\mcembed ...}): its source group is kept and written back as it
		/// is, its visible text is shown as the block's elements.
		/// </summary>
		public class McEmbededBlock : PrintBlock
		{
			/// <summary>
			/// The parsed group. The property setters below change its fields and ToRtf writes it
			/// back, so those changes are kept.
			/// </summary>
			public Node Source { get; private set; }

			public McEmbededBlock(RTFDocument parent, Node source) : base(parent)
			{
				Source = source;
			}

			public static bool IsMcEmbededBlock(Node node)
			{
				// Only the leading tags are searched: a group whose first tags include \mcembed
				// matches, but one with text before it does not.
				if (node == null) return false;
				foreach (Fragment fragment in node.Fragments)
				{
					Tag tag = fragment as Tag;
					if (tag != null && tag.Name == "mcembed") return true;
					if (!(fragment is Tag)) break;
				}
				return false;
			}

			string embedField(string name)
			{
				return McEmbedHelper.GetEmbedFieldInfo(Source, name);
			}

			public McEmbedType EmbedType
			{
				get
				{
					// The type is the tag \mcTYPE that follows \mcembed.
					foreach (Fragment fragment in Source.Fragments)
					{
						// The first tag of the group that matches a type's name is taken; Unknown
						// is never matched by name.
						Tag tag = fragment as Tag;
						if (tag == null || tag.Name == "mcembed") continue;
						foreach (McEmbedType value in Enum.GetValues(typeof(McEmbedType)))
							if (value != McEmbedType.Unknown && tag.Name == "mc" + value.GetEmbedStringType())
								return value;
					}
					return McEmbedType.Unknown;
				}
			}

			public ZoomState Zoomed
			{
				// Only the field value '1' counts as zoomed, and '1' or '0' is written back.
				get { return embedField("mczoom") == "1" ? ZoomState.Zoomed : ZoomState.NotZoomed; }
				set { McEmbedHelper.SetEmbedFieldInfo(Source, "mczoom", value == ZoomState.Zoomed ? "1" : "0"); }
			}

			public StyleOverriding UseOwnStyle
			{
				get { return embedField("mcstyle") == "1" ? StyleOverriding.StyleOverride : StyleOverriding.NoOverride; }
				set { McEmbedHelper.SetEmbedFieldInfo(Source, "mcstyle", value == StyleOverriding.StyleOverride ? "1" : "0"); }
			}

			public VerticalAlignment Alignment
			{
				get
				{
					VerticalAlignment result;
					// A missing or unparsable value falls back to Bottom.
					return Enum.TryParse(embedField("mcalign"), out result) ? result : VerticalAlignment.Bottom;
				}
				set { McEmbedHelper.SetEmbedFieldInfo(Source, "mcalign", value.ToString()); }
			}

			/// <summary>
			/// Replaces the shown elements by the text of the given RTF.
			/// </summary>
			public void UpdateVisibleValue(string rtf)
			{
				// When the text does not parse as RTF, it goes through plainToRtf and is parsed
				// again. Paragraph delimiters of the result are dropped, so the value is laid out
				// in one row.
				RTFDocument visible = new RTFDocument(Node.Parse(rtf, true) ?? Node.Parse(plainToRtf(rtf)));
				Elements.Clear();
				foreach (Element element in visible.Elements)
				{
					if (element is ParagraphDelimiter) continue;
					PrintElement pe = element as PrintElement;
					if (pe != null)
					{
						// Each shown element takes the block's formatting through a copy, then
						// blue and underline; the underline goes into a new cached font.
						TextProperties keep = new TextProperties();
						keep.CopyFrom(TextProperties);
						pe.TextProperties.CopyFrom(keep);
						pe.TextProperties.Brush = new SolidBrush(Color.Blue);
						pe.TextProperties.FontEffects |= Effects.Underline;
					}
					// Elements are moved to this block's document so that they are measured with
					// its delegate.
					element.Parent = Parent;
					Elements.Add(element);
				}
				Update();
			}

			internal override void ToRtf(RtfWriteState state, StringBuilder rtf)
			{
				// The source group is written as it is, so the shown elements never reach the RTF.
				rtf.Append(Source.ToString());
			}
		}

		#endregion
	}
}
