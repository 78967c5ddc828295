/*
 * Holds the formatting state used while rich text is read into the RichEdit control, as a chain of
 * _State objects where each child points to the state it was made from. Most properties keep a
 * nullable local value and ask the parent when it is unset, so a child sees its ancestors'
 * settings until it overrides them. The root, built by the parameterless constructor, owns the
 * font and color tables and the default brush and font descriptor, and it receives Document and
 * LastParagraphDelemitter writes made through children.
 */
using System;
using System.Text;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;

using BaseTypes;
using Pelvira.Text;
using Renlelia.GUI;
using Renlelia.Properties;
using Multicad.Drawing;

using SysEncoding = System.Text.Encoding;
using McEncoding = Pelvira.Text.Encoding;
using MultilineTextAlignment = Pelvira.Text.HorizontalAlignment;
using Pelvira;

namespace Renlelia
{
    public partial class RichEdit : UserControl
    {
        /// <summary>
        /// Values are powers of two so edges can be combined, e.g. Left | Top gives 5.
        /// </summary>
        [Flags]
        public enum Edge { Left = 1, Right = 2, Top = 4, Bottom = 8 }

        private class _State
        {
            /// <summary>
            /// Shared by every state that has no brush set anywhere up its chain, so one instance
            /// is reused rather than one per state.
            /// </summary>
            public static readonly SolidBrush DefaultBrush = new SolidBrush(Color.Black);

            _State parent;

            /// <summary>
            /// Copies only Visible and UnicodeAlternateLength, as snapshots, so later changes to
            /// the parent do not reach this child; everything else stays unset and is read from the
            /// parent. With a null parent it returns early, so IsRoot is true but none of the root
            /// defaults are set.
            /// </summary>
            public _State(_State parent)
            {
                if (parent == null) return;
                visible = parent.visible;
                unicodeAlternateLength = parent.unicodeAlternateLength;
                this.parent = parent;
            }
            public _State()
            {
                parent = null;
                fdesc = new FontDescriptor();
                brush = DefaultBrush;
                colorTbl = new Dictionary<int, SolidBrush>();
                fontTbl = new Dictionary<int, FontDescriptor>();
                visible = true;
                unicodeAlternateLength = 1;
            }

            public bool IsRoot { get { return parent == null; } }

            float? verticalOffset;

            public float Offset
            {
                // Unset values resolve up the chain, and the result is 0 if no state sets one.
                get { return verticalOffset ?? (parent == null ? 0 : parent.Offset); }
                set { verticalOffset = value; }
            }

            float? firstLineIndent;

            public float FirstLineIndent
            {
                get { return firstLineIndent ?? (parent == null ? 0 : parent.FirstLineIndent); }
                set { firstLineIndent = value; }
            }

            float? indent;

            public float LineIndent
            {
                get { return indent ?? (parent == null ? 0 : parent.LineIndent); }
                set { indent = value; }
            }

            FontType? fontType;

            public FontType FontType
            {
                get { return fontType ?? (parent == null ? FontType.Shx : parent.FontType); }
                set { fontType = value; }
            }

            FontDescriptor fdesc;

            public FontDescriptor FontDescriptor
            {
                // When unset, the parent's descriptor is read; the root gets one in its
                // parameterless constructor.
                get { return fdesc ?? parent.FontDescriptor; }
                set
                {
                    fdesc = value;
                    // Any non-null descriptor assigned has its family name overwritten, so the
                    // object passed in is itself changed and every font built from a state uses
                    // that one family.
                    if (fdesc != null && fdesc.FamilyName != "CS Standard")
                        fdesc.FamilyName = "CS Standard";
                }
            }

            /// <summary>
            /// Resolves the descriptor through the chain and lets FontCacher turn it into a Font.
            /// </summary>
            public Font CurrentFont { get { return FontCacher.GetFont(FontDescriptor); } }


            ParagraphType _parType;

            /// <summary>
            /// Unlike most properties this is not inherited: a child starts with the type's default
            /// value.
            /// </summary>
            public ParagraphType ParType
            {
                get { return _parType; }
                set { _parType = value; }
            }

            SolidBrush brush;

            public SolidBrush Brush
            {
                get { return brush ?? (parent == null ? DefaultBrush : parent.Brush); }
                set { brush = value; }
            }

            Dictionary<int, SolidBrush> colorTbl;

            public Dictionary<int, SolidBrush> ColorTable
            {
                // Children never get their own table, so this returns the root's dictionary and
                // entries added through any level are shared.
                get { return colorTbl ?? (parent ?? this).ColorTable; }
            }

            Dictionary<int, FontDescriptor> fontTbl;

            public Dictionary<int, FontDescriptor> FontTable
            {
                get { return fontTbl ?? (parent ?? this).FontTable; }
            }

            Document document;

            public Document Document
            {
                get { return document ?? (parent == null ? null : parent.Document); }
                set
                {
                    // Writes the immediate parent's field instead of this state's, so the value
                    // outlives this child; the getter then finds it by walking up.
                    if (parent != null) parent.document = value;
                    else document = value;
                }
            }

            public ParagraphDelimiter LastParagraphDelemitter
            {
                get { return lastParDel ?? (parent == null ? null : parent.LastParagraphDelemitter); }
                set
                {
                    // Recurses up to the root, so one last delimiter is recorded for the whole
                    // chain.
                    if (parent != null) parent.LastParagraphDelemitter = value;
                    else
                        lastParDel = value;
                }
            }

            ParagraphDelimiter lastParDel;

            /// <summary>
            /// Not inherited, and the setter ignores writes on non-root states, so a child always
            /// reports 612.
            /// </summary>
            float paperWidth = 612;
            public float PaperWidth
            {
                get { return paperWidth; }
                set
                {
                    if (IsRoot)
                        paperWidth = value;
                }
            }

            public Effects Effects { get; set; }

            /// <summary>
            /// Same rule as PaperWidth: only the root can change it, and children keep ByWindow.
            /// </summary>
            WordWrapMode wordWrapMode = WordWrapMode.ByWindow;
            public WordWrapMode WordWrapMode
            {
                get { return wordWrapMode; }
                set
                {
                    if (IsRoot)
                        wordWrapMode = value;
                }
            }

            MultilineTextAlignment? halign;
            public MultilineTextAlignment HorizontalAlignment {
                get { return halign ?? (parent == null ? MultilineTextAlignment.Left : parent.HorizontalAlignment); }
                set { halign = value; }
            }

            List<Element> elements = null;
            public List<Element> Elements
            {
                get { return elements ?? parent.Elements; }
                set { elements = value; }
            }

            bool visible;

            public bool Visible
            {
                get { return visible; }
                set { visible = value; }
            }

            int unicodeAlternateLength;

            public int UnicodeAlternateLength
            {
                get { return unicodeAlternateLength; }
                set
                {
                    if (unicodeAlternateLength < 0)
                        return;
                    unicodeAlternateLength = value;
                }
            }
            
            public bool AfterU { get; set; }
        }

        #region Nested

        /// <summary>
        /// Each effect is one bit so styles combine; e.g. Bold | Underline is 8 + 32 = 40.
        /// </summary>
        [Serializable, Flags]
        public enum Effects : int
        {
            None = 0,
            Superscript = 1,
            Subscript = 2,
            Shadow = 4,
            Bold = 8,
            Italic = 16,
            Underline = 32
        }

        public enum NumerationMode
        {
            None,
            Bullet,
            Text,
            Decimal,
            Cardinal,
            UppercaseAlphabet,
            UppercaseRoman,
            LowercaseAlphabet,
            LowercaseRoman,
            OrdinalNumbering,
            OrdinalTextNumbering
        }

        #endregion
    }
}
