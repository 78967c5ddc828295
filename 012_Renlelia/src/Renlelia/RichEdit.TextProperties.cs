/*
 * Defines the nested parts of RichEdit that hold text and paragraph formatting, lay out printable
 * elements and turn them into RTF. During serialization each element's ToRtf is given one shared
 * _StringifyState: PrintText reads its TextProperties, registers fonts and colors in the state's
 * tables, and prepends only the control words whose value differs from the state's current value.
 * Block elements lay their children out left to right and emit stored RTF source as is.
 * TextProperties and ParagraphProperties raise Changed only when a value actually changes, and
 * ParagraphProperties first calls its owning delimiter's Update. ListDescriptor and ListLevel
 * describe nine numbering levels whose indents the paragraph properties fall back on.
 */
namespace Renlelia {
    using Renlelia.StandardScripts;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using Multicad.Clipboard;
    using Form = System.Windows.Forms.Form;
    using Label = System.Windows.Forms.Label;
    using TextBox = System.Windows.Forms.TextBox;
    using Button = System.Windows.Forms.Button;
    using Point = System.Drawing.Point;
    using HorizontalAlignment = Pelvira.Text.HorizontalAlignment;
    using System.Windows.Forms.Integration;
    using Renlelia.GUI;
    using Pelvira;
    using Pelvira.Text;


    public partial class RichEdit : UserControl, IDisposable {
        #region Embded classes
        public partial class PrintText : PrintElement {
            /// <summary>
            /// Builds the RTF for this run by comparing its formatting with the running state and
            /// prepending control words only for what changed. The state is updated along the way,
            /// so the next run emits only its own differences.
            /// </summary>
            internal override
            String
            ToRtf(_StringifyState sstate) {
                // An empty run returns nothing and leaves the state untouched, so the current
                // formatting carries over to the next run.
                if (string.IsNullOrEmpty(text)) return "";
                //#Работа со строками ->
                string strData = (new Pelvira.Text.RTF.Plain(text)).ToString();

                //#Цвет текста ->
                var computedColor = (TextProperties.Brush ?? RichEdit._State.DefaultBrush).Color;
                // Colors are numbered in the order they are first met. The state starts with black
                // at 0, so the first other color gets index 1, the next new one 2, and so on.
                var colorIndex = -1;
                // True while nothing has been prepended yet, so strData still begins with plain
                // text and the next control word must end with a space to separate it from that
                // text.
                var hasColorChanged = true;
                if (!sstate.Colors.TryGetValue(computedColor, out colorIndex)) {
                    colorIndex = sstate.Colors.Count;
                    sstate.Colors.Add(computedColor, colorIndex);
                }
                // \cf is written only when the run's color differs from the state's current color.
                // A run in black right after the state is created writes nothing, because
                // ColorIndex starts at 0.
                if (sstate.ColorIndex != colorIndex) {
                    sstate.ColorIndex = colorIndex;
                    strData = @"\cf" + sstate.ColorIndex + " " + strData;
                    hasColorChanged = false;
                }
                //#Шрифт текста ->
                var computedFont = this.TextProperties.Font;
                // Fonts get indices the same way as colors but start at 0. The first font seen
                // therefore matches the initial FontIndex of 0 and writes no \f.
                var fontIndex = -1;
                if (!sstate.Fonts.TryGetValue(computedFont, out fontIndex)) {
                    fontIndex = sstate.Fonts.Count;
                    sstate.Fonts.Add(computedFont, fontIndex);
                }
                if (sstate.FontIndex != fontIndex) {
                    sstate.FontIndex = fontIndex;
                    // Control words are chained in front of the previous ones. For example, a
                    // color change gives "\cf1 text", and a font change then gives "\f2\cf1 text",
                    // with only one space before the text.
                    strData = @"\f" + fontIndex + (hasColorChanged ? " " + strData : strData);
                    hasColorChanged = false;
                }
                //#Размер шрифта ->
                var fSize = computedFont.Size;
                // The state's FontSize starts at 0, so the first non-empty run always writes its
                // size. For example, a 10-unit font gives \fs20, since RTF \fs counts half-points.
                if (fSize != sstate.FontSize) {
                    sstate.FontSize = fSize;
                    strData = $@"\fs{(int)(sstate.FontSize * 2)}" + (hasColorChanged ? " " + strData : strData);
                    hasColorChanged = false;
                }
                //#Sup\sub ->
                if (((int)sstate.FontEffects & 3) != ((int)this.TextProperties.FontEffects & 3)) {
                    if ((TextProperties.FontEffects & (Effects.Superscript | Effects.Subscript)) != 0) {
                        // Superscript is checked before Subscript, so if both flags are set only
                        // \super is written.
                        if ((this.TextProperties.FontEffects & Effects.Superscript) != 0) {
                            //sup
                            strData = @"\super" + (hasColorChanged ? " " + strData : strData);
                            sstate.FontEffects |= Effects.Superscript;
                        } else if ((this.TextProperties.FontEffects & Effects.Subscript) != 0) {
                            //sub
                            strData = @"\sub" + (hasColorChanged ? " " + strData : strData);
                            sstate.FontEffects |= Effects.Subscript;
                        }
                    } else {
                        // Neither flag is set on the run but the state still has one, so
                        // \nosupersub is written and both low bits are cleared in the state.
                        strData = @"\nosupersub" + (hasColorChanged ? " " + strData : strData);
                        sstate.FontEffects = (Effects)((int)sstate.FontEffects & ~3);
                    }
                }
                //#Работа со строками <-
                return strData;
            }

            public
            event EventHandler
            TextChanged;
            /// <summary>
            /// Re-runs layout when the run's text changes.
            /// </summary>
            private
            void
            _PrintText_TextChanged(object sender, EventArgs e) {
                Update();
            }
        }
        /// <summary>
        /// Groups child elements into one unit that counts as a single caret position. It is
        /// measured by the bounding box of its printable children.
        /// </summary>
        public
        class
        PrintBlock : PrintElement {
            public
            override
            int
            Length {
                get { return 1; }
                protected set { }
            }
            public
            override
            int
            VisibleSymbolsCount {
                // Counts the characters of the concatenated text of all children, not the single
                // position given by Length.
                get { return this.ToString().Length; }
                protected set { }
            }
            public
            override
            PointF
            PointFromPosition(int position) {
                // Position 0 maps to the block's left edge and position 1 to its right edge at the
                // same Y. Any other position returns the origin.
                if (position < 0 || position > 1) { return new PointF(0, 0); }
                if (position == 0) { return this.Location; } else { return new PointF(this.Location.X + Size.Width, Location.Y); }
            }
            public virtual
            string
            SourceCode { get; private set; }
            public
            List<Element>
            Elements { get; private set; }

            public
            override
            PointF
            Location {
                get { return base.Location; }
                set {
                    // The offset is computed before base.Location is replaced, so each printable
                    // child moves by the same delta and keeps its place relative to the block.
                    float changeX = value.X - Location.X;
                    float changeY = value.Y - Location.Y;
                    for (int i = 0; i < Elements.Count; i++) {
                        if (Elements[i] is PrintElement) {
                            var pt = (Elements[i] as PrintElement);
                            pt.Location = new PointF(pt.Location.X + changeX, pt.Location.Y + changeY);
                        }
                    }
                    base.Location = value;

                }
            }
            public
            override
            SizeF
            Size {
                // Recomputed from the children on every read. A size assigned through the setter
                // is stored in the base but does not affect what the getter returns.
                get { return GetPrintBlockSize(); }
                protected set { base.Size = value; }
            }

            public
            PrintBlock(Document parent, string source) : base(parent) {
                this.SourceCode = source;
                this.Elements = new List<Element>();
            }
            public
            PrintBlock(Document parent) : base(parent) {
                this.Elements = new List<Element>();
            }

            #region Service methods
            /// <summary>
            /// Lays out printable children in a row starting at the block's X, keeping each child's
            /// Y. For example, with the block at X=10 and widths 5 and 7, the children go to 10 and
            /// 15, and last_x ends at 22.
            /// </summary>
            public
            override
            void
            Update() {
                float last_x = Location.X;

                foreach (Element element in Elements) {
                    if (element is PrintElement) {
                        var el = (PrintElement)element;
                        el.Update();
                        //Position
                        el.Location = new PointF(last_x, el.Location.Y);
                        last_x += el.Size.Width;
                    }
                }
            }
            #endregion

            #region Service methods

            // У элемента последовательности ToString вызывается Element.ToString()
            public
            override
            String
            ToString() {
                var sb = new StringBuilder();
                for (int i = 0; i < Elements.Count; i++) {
                    sb.Append(Elements[i].ToString());
                }
                return sb.ToString();
            }
            internal
            override
            String
            ToRtf(_StringifyState sstate) {
                // Returns the stored RTF source as is and does not touch the state. Font and color
                // indices set inside that source are not recorded, so the next PrintText compares
                // against the values from before this block.
                return SourceCode;
            }



            /// <summary>
            /// Takes the smallest and largest edges over all printable children, so the size covers
            /// any gaps between them.
            /// </summary>
            protected
            SizeF
            GetPrintBlockSize() {
                // A block with no children has zero size.
                if (Elements.Count == 0) { return new SizeF(); }
                //#Взять минимальные координаты
                var min_x = Single.MaxValue;
                var max_x = float.MinValue;

                var min_y = float.MaxValue;
                var max_y = float.MinValue;

                for (int i = 0; i < Elements.Count; i++) {
                    if (Elements[i] is PrintElement) {
                        var pt = (Elements[i] as PrintElement);
                        min_x = Math.Min(pt.Location.X, min_x);
                        max_x = Math.Max(pt.Location.X + pt.Size.Width, max_x);

                        min_y = Math.Min(pt.Location.Y, min_y);
                        max_y = Math.Max(pt.Location.Y + pt.Size.Height, max_y);
                    }
                }
                return new SizeF(max_x - min_x, max_y - min_y);
            }
            #endregion Service methods
        }
        /// <summary>
        /// A block built from a parsed RTF node. While active, its children are shown in blue and
        /// underlined, and when serialized the node's text is written back unchanged.
        /// </summary>
        public
        class
        McEmbededBlock : PrintBlock {
            public
            Pelvira.Text.RTF.Node
            Source { get; private set; }

            /// <summary>
            /// Set by the constructor. It controls whether Update restyles the children on each
            /// pass.
            /// </summary>
            bool _isActive = false;
            public
            McEmbededBlock(Document parent, Pelvira.Text.RTF.Node source) : base(parent, source.ToString()) {
                this.Source = source;
                this._isActive = true;
            }

            public
            override
            void
                Update() {
                // Unlike the base Update, the row starts at the first child's current X rather
                // than at the block's Location. Moving the first child therefore moves the whole
                // row.
                float offset = 0;
                float xoffset = 0;
                if (Elements.Count > 0) {
                    if (Elements[0] is PrintElement)
                        xoffset = (Elements[0] as PrintElement).Location.X;
                    foreach (Element element in Elements) {
                        PrintElement el = element as PrintElement;
                        if (el != null) {
                            el.Update();
                            // Restyling happens on every Update while active. The new font starts
                            // from this block's own TextProperties font and adds underline to the
                            // child's current style.
                            if (this._isActive) {
                                el.TextProperties.Brush = new SolidBrush(Color.Blue);
                                var fstyle = el.TextProperties.Font.Style;
                                el.TextProperties.Font = FontCacher.GetFont(new FontDescriptor(TextProperties.Font) { Style = fstyle | FontStyle.Underline });
                            }
                            // Children are placed next to each other from xoffset, and each
                            // child's Y is kept.
                            el.Location = new PointF(xoffset + offset, el.Location.Y);
                            offset += el.Size.Width;
                        }
                    }
                }
            }

            internal
            override
            String
            ToRtf(_StringifyState sstate) {
                // Serializes from the node, not from the SourceCode string captured at
                // construction.
                return Source.ToString();
            }

            /// <summary>
            /// Turns the children back to black, removes underline from their styles and clears the
            /// active flag. Because the flag is cleared first, the final Update only lays the
            /// children out and does not restyle them.
            /// </summary>
            public
            void
            MakeEmbdInactive() {
                if (Elements.Count > 0) {
                    foreach (Element element in Elements) {
                        PrintElement el = element as PrintElement;
                        if (el != null) {
                            el.TextProperties.Brush = new SolidBrush(Color.Black);
                            var fstyle = el.TextProperties.Font.Style;
                            el.TextProperties.Font = FontCacher.GetFont(new FontDescriptor(TextProperties.Font) { Style = fstyle & ~FontStyle.Underline });
                        }
                    }
                }
                this._isActive = false;
                Update();
            }
        }
        /// <summary>
        /// A fraction counts as one position and one visible symbol whatever its contents. Its
        /// numerator and denominator are kept as separate element lists.
        /// </summary>
        public
        class
        Fraction : PrintElement {
            public
            override
            int
            Length {
                get { return 1; }
                protected set { }
            }
            public
            override
            int
            VisibleSymbolsCount {
                get { return 1; }
                protected set { }
            }
            public
            override
            PointF
            PointFromPosition(int position) {
                // Every caret position inside the fraction maps to its top-left corner.
                return Location;
            }
            public
            LinkedList<Element>
            Numerator { get; private set; }
            public
            LinkedList<Element>
            Denomenator { get; private set; }
            /// <summary>
            /// Updates the children of both parts but does not position them; the fraction's own
            /// placement is left to its container.
            /// </summary>
            public
            override
            void
            Update() {
                foreach (Element element in Numerator) {
                    if (element is PrintElement) {
                        var el = (PrintElement)element;
                        el.Update();
                    }
                }
                foreach (Element element in Denomenator) {
                    if (element is PrintElement) {
                        var el = (PrintElement)element;
                        el.Update();
                    }
                }
            }
            public
            Fraction(Document parent) : base(parent) {
                this.Numerator = new LinkedList<Element>();
                this.Denomenator = new LinkedList<Element>();
            }
            public
            override
            String
            ToString() {
                return Numerator + "/" + Denomenator;
            }
            internal
            override
            String
            ToRtf(_StringifyState sstate) {
                // Fractions add nothing to the RTF output.
                return "";
            }
        }
        #region Style extention
        #region Lists
        /// <summary>
        /// Holds the nine numbering levels of one list. Level i uses a format with i+1 placeholders
        /// joined by dots, and each level has a hanging indent.
        /// </summary>
        public
        sealed
        class
        ListDescriptor {
            ListLevel[] levels;
            public
            ListLevel[]
            Levels { get { return this.levels; } }
            /// <summary>
            /// Builds Arabic numbering with a "." after every level.
            /// </summary>
            public
            ListDescriptor() {
                string poatfix = ".";
                this.levels = new ListLevel[] {
                    new ListLevel("{0}",poatfix,NumberType.Arabic),
                    new ListLevel("{0}.{1}",poatfix,NumberType.Arabic),
                    new ListLevel("{0}.{1}.{2}",poatfix,NumberType.Arabic),
                    new ListLevel("{0}.{1}.{2}.{3}",poatfix,NumberType.Arabic),
                    new ListLevel("{0}.{1}.{2}.{3}.{4}",poatfix,NumberType.Arabic),
                    new ListLevel("{0}.{1}.{2}.{3}.{4}.{5}",poatfix,NumberType.Arabic),
                    new ListLevel("{0}.{1}.{2}.{3}.{4}.{5}.{6}",poatfix,NumberType.Arabic),
                    new ListLevel("{0}.{1}.{2}.{3}.{4}.{5}.{6}.{7}",poatfix,NumberType.Arabic),
                    new ListLevel("{0}.{1}.{2}.{3}.{4}.{5}.{6}.{7}.{8}",poatfix,NumberType.Arabic)
                };
                // A hanging indent of 18 for each level, with the body indent growing by 18 per
                // level: level 0 gets 36, level 1 gets 54, and level 8 gets 180.
                for (int i = 0; i < this.levels.Length; i++) {
                    levels[i].FirstLineIndent = -18;
                    levels[i].LineIndent = 18 * (i + 2);
                }
            }
            public
            ListDescriptor(NumberType type, string postfix) {
                // Bullet and None lists ignore the postfix. Every level gets the text "{0}" or an
                // empty text respectively, with no nesting. All other types get the nested dotted
                // formats with the given postfix.
                switch (type) {
                    case NumberType.Bullet:
                        this.levels = new ListLevel[9];
                        var list = new List<ListLevel>();
                        for (int i = 0; i < 9; i++) {
                            list.Add(new ListLevel("{0}", type));
                        }
                        this.levels = list.ToArray();
                        break;
                    case NumberType.None:
                        this.levels = new ListLevel[9];
                        var list1 = new List<ListLevel>();
                        for (int i = 0; i < 9; i++) {
                            list1.Add(new ListLevel("", type));
                        }
                        this.levels = list1.ToArray();
                        break;
                    default:
                        this.levels = new ListLevel[] {
                        new ListLevel("{0}",postfix,type),
                        new ListLevel("{0}.{1}",postfix,type),
                        new ListLevel("{0}.{1}.{2}",postfix,type),
                        new ListLevel("{0}.{1}.{2}.{3}",postfix,type),
                        new ListLevel("{0}.{1}.{2}.{3}.{4}",postfix,type),
                        new ListLevel("{0}.{1}.{2}.{3}.{4}.{5}",postfix,type),
                        new ListLevel("{0}.{1}.{2}.{3}.{4}.{5}.{6}",postfix,type),
                        new ListLevel("{0}.{1}.{2}.{3}.{4}.{5}.{6}.{7}",postfix,type),
                        new ListLevel("{0}.{1}.{2}.{3}.{4}.{5}.{6}.{7}.{8}",postfix,type)
                        };
                        break;
                }
                for (int i = 0; i < this.levels.Length; i++) {
                    levels[i].FirstLineIndent = -18;
                    levels[i].LineIndent = 18 * (i + 2);
                }
            }
            public
            ListDescriptor(NumberType type, List<string> postfixList) {
                var postFixClearList = new List<string>();
                // Postfixes are used only when at least nine are given; the first nine are used
                // and any extras are ignored. A null or shorter list gives every level an empty
                // postfix.
                if (postfixList == null || postfixList.Count < 9) {
                    for (int i = 0; i < 9; i++) {
                        postFixClearList.Add("");
                    }
                } else {
                    for (int i = 0; i < 9; i++) {
                        postFixClearList.Add(postfixList[i]);
                    }
                }
                switch (type) {
                    case NumberType.Bullet:
                        this.levels = new ListLevel[9];
                        var list = new List<ListLevel>();
                        for (int i = 0; i < 9; i++) {
                            list.Add(new ListLevel("{0}", type));
                        }
                        this.levels = list.ToArray();
                        break;
                    case NumberType.None:
                        this.levels = new ListLevel[9];
                        var list1 = new List<ListLevel>();
                        for (int i = 0; i < 9; i++) {
                            list1.Add(new ListLevel("", type));
                        }
                        this.levels = list1.ToArray();
                        break;
                    default:
                        this.levels = new ListLevel[] {
                        new ListLevel("{0}",postFixClearList[0],type),
                        new ListLevel("{0}.{1}",postFixClearList[1],type),
                        new ListLevel("{0}.{1}.{2}",postFixClearList[2],type),
                        new ListLevel("{0}.{1}.{2}.{3}",postFixClearList[3],type),
                        new ListLevel("{0}.{1}.{2}.{3}.{4}",postFixClearList[4],type),
                        new ListLevel("{0}.{1}.{2}.{3}.{4}.{5}",postFixClearList[5],type),
                        new ListLevel("{0}.{1}.{2}.{3}.{4}.{5}.{6}",postFixClearList[6],type),
                        new ListLevel("{0}.{1}.{2}.{3}.{4}.{5}.{6}.{7}",postFixClearList[7],type),
                        new ListLevel("{0}.{1}.{2}.{3}.{4}.{5}.{6}.{7}.{8}",postFixClearList[8],type)
                        };
                        break;
                }
                for (int i = 0; i < this.levels.Length; i++) {
                    levels[i].FirstLineIndent = -18;
                    levels[i].LineIndent = 18 * (i + 2);
                }
            }
            public
            string
            GetLevelPostfix(int levelNumber) {
                // Levels outside 0 to 8 return null instead of throwing.
                if (levelNumber > 8 || levelNumber < 0) { return null; }
                return this.Levels[levelNumber].Postfix;
            }
            /// <summary>
            /// Replaces the indents of every level. The body indent changes by firstLineIndent per
            /// level: with lineIndent 36 and firstLineIndent -18, levels 0, 1 and 2 get 36, 18 and
            /// 0. This differs from the constructors' 18 × (i + 2) rule.
            /// </summary>
            public
            void
            SetLevelIndents(int lineIndent, int firstLineIndent) {
                // Returns without doing anything if the levels array was never assigned.
                if (levels == null) { return; }
                for (int i = 0; i < levels.Length; i++) {
                    levels[i].FirstLineIndent = firstLineIndent;
                    levels[i].LineIndent = lineIndent + firstLineIndent * i;
                }
            }
        }
        /// <summary>
        /// One numbering level: its format text, its start number, its type and its indents.
        /// </summary>
        public
        class
        ListLevel {
            public string LevelText { get; set; }
            public int StartIndex { get; set; }
            public LevelFollow Follow { get; set; }
            public NumberType Mode { get; set; }
            public int LineIndent { get; set; }
            public int FirstLineIndent { get; set; }

            public string Postfix { get; set; }

            public
            ListLevel(string levelText, NumberType type) {
                // Numbering starts at 1 by default.
                this.StartIndex = 1;
                this.LevelText = (levelText ?? "");
                this.Postfix = "";
                this.Mode = type;
            }

            public
            ListLevel(string levelText, string levelPostfix, NumberType type) {
                this.StartIndex = 1;
                // The addition binds tighter than ??, so the postfix is appended to the format,
                // for example "{0}.{1}" + "." gives "{0}.{1}.". A null postfix adds nothing to the
                // text but is stored as null in Postfix.
                this.LevelText = levelText + levelPostfix ?? "";
                this.Postfix = levelPostfix;
                this.Mode = type;
            }
        }
        #endregion
        #region TextProperties
        /// <summary>
        /// Formatting of a text run. Its setters raise Changed only when the stored value actually
        /// changes.
        /// </summary>
        public
        class
        TextProperties {
            #region Attributes
            /// <summary>
            /// Effect flags. Bold, Italic and Underline are mirrored in the style of _font, and the
            /// other flags are only stored here.
            /// </summary>
            Effects _fontEffects = 0;
            float _offset = 0;
            System.Drawing.Font _font;
            System.Drawing.SolidBrush _brush;
            /// <summary>
            /// Starts false, so the constructor's assignment of true passes the change check.
            /// </summary>
            bool _isVisible;
            public
            virtual
            Effects
            FontEffects {
                get { return _fontEffects; }
                // Brings the font into line with the requested Bold, Italic and Underline flags by
                // toggling each style that disagrees. Requires _font to be set, which the
                // constructor ensures.
                set {
                    if (_fontEffects != value) { // Сеттер сработает только при изменении шрифта
                                                 //если применение эффекта texteffects изменяется, то качается FontStyle changeFontEffects
                        if (((value & Effects.Bold) != 0 && !_font.Bold) || ((value & Effects.Bold) == 0 && _font.Bold))
                            ChangeFontEffects(FontStyle.Bold);
                        if (((value & Effects.Italic) != 0 && !_font.Italic) || ((value & Effects.Italic) == 0 && _font.Italic))
                            ChangeFontEffects(FontStyle.Italic);
                        if (((value & Effects.Underline) != 0 && !_font.Underline) || ((value & Effects.Underline) == 0 && _font.Underline))
                            ChangeFontEffects(FontStyle.Underline);

                        // The font is replaced through the field rather than the Font property, so
                        // one assignment raises Changed only once, here.
                        _fontEffects = value;
                        OnChanged(this, EventArgs.Empty);
                    }
                }
            }
            public
            virtual
            float
            Offset {
                get { return _offset; }
                set {
                    if (_offset != value) {
                        _offset = value;
                        OnChanged(this, EventArgs.Empty);
                    }
                }
            }
            public
            virtual
            System.Drawing.Font
            Font {
                get { return _font; }
                set {
                    // System.Drawing.Font defines no == operator, so this compares references.
                    // Another Font object with the same properties still counts as a change.
                    if (_font != value) {
                        _font = value;
                        OnChanged(this, EventArgs.Empty);
                    }
                }
            }
            public
            virtual
            System.Drawing.SolidBrush
            Brush {
                get { return _brush; }
                set {
                    // A null brush is ignored, so Brush cannot be cleared through this setter once
                    // it has a value.
                    if (value == null)
                        return;
                    if (_brush == null || !_brush.Equals(value)) {
                        _brush = value;
                        OnChanged(this, EventArgs.Empty);
                    }
                }
            }
            public
            virtual
            bool
            IsVisible {
                get { return _isVisible; }
                set {
                    if (_isVisible != value) {
                        _isVisible = value;
                        OnChanged(this, EventArgs.Empty);
                    }

                }
            }
            #endregion

            #region Constructors
            // публичного конструктора у класса нет
            internal TextProperties() {
                // Set through the property, which raises Changed, but no handler can be attached
                // yet at this point.
                IsVisible = true;
                _brush = _State.DefaultBrush;
                _font = FontCacher.GetFont(new FontDescriptor("CS Standard") { Size = 10 });
            }
            #endregion

            #region Implementation
            /// <summary>
            /// Toggles a single style flag. If the flag is present it is removed, otherwise it is
            /// added. The replacement font is requested from FontCacher with a descriptor built
            /// from the current font and the new Style.
            /// </summary>
            private
            void
            ChangeFontEffects(FontStyle value) {
                // For example, with the current style Bold|Italic and value Italic, case 1
                // requests Bold. With style Bold and value Italic, case 2 requests Bold|Italic.
                var fstyle = _font.Style;
                switch (((value & _font.Style) != 0) ? 1 : 2) {
                    case 1: _font = FontCacher.GetFont(new FontDescriptor(_font) {       // в этому случае от style отнимается value черех система флагов
                        Style = (FontStyle)((int)fstyle & ~((int)value))
                    }); break;
                    case 2: _font = FontCacher.GetFont(new FontDescriptor(_font) {
                        Style = fstyle | value
                    }); break; // FontStyle style не содержит FontStyle value, сложить значения через логическое "или"
                }
            }
            #endregion

            #region Service methods
            /// <summary>
            /// Copies through the setters, so each differing property raises its own Changed.
            /// FontEffects is applied first and its font toggles are then replaced by the source's
            /// Font. IsVisible is not copied, and a null source brush leaves the current brush as
            /// it is.
            /// </summary>
            public
            void
            CopyFrom(TextProperties textProperties) {
                FontEffects = textProperties.FontEffects;
                Offset = textProperties.Offset;
                Font = textProperties.Font;
                Brush = textProperties.Brush;
            }
            #endregion

            #region Events
            public
            event EventHandler
            Changed;

            public
            virtual
            void
            OnChanged(object sender, EventArgs e) {
                // Passes on the sender given by the caller, not necessarily this instance.
                if (Changed != null)
                    Changed(sender, e);
            }
            #endregion
        }
        #endregion
        #region ParagraphProperties
        /// <summary>
        /// Formatting of a paragraph. Every change notifies the owning paragraph delimiter before
        /// raising Changed. Indents hold NaN while they are derived from the list or from document
        /// defaults.
        /// </summary>
        public
        sealed
        class
        ParagraphProperties : ICloneable {
            /// <summary>
            /// Assigned once. OnChanged calls _owner.Update(), so Owner must be set before any
            /// property changes.
            /// </summary>
            RichEdit.ParagraphDelimiter _owner;
            int _listDescriptorId;
            int _listLevel;
            ParagraphType _type;
            float _firstLineIndent;
            float _lineIndent;
            /// <summary>
            /// Stored in raw units: 240 per line in multiplier mode, otherwise 50.8 per unit.
            /// </summary>
            float _lineSpacing;
            /// <summary>
            /// Stored as 240 per unit, the same scale as the line spacing in multiplier mode.
            /// </summary>
            float _spacingBefore;
            float _spacingAfter;
            bool _lineSpacingMult;
            HorizontalAlignment _halign;
            FontType _fontType;
            public
            RichEdit.ParagraphDelimiter
            Owner {
                get { return _owner; }
                internal set {
                    //#Одноразовый сеттер
                    if (this._owner != null) { return; }
                    this._owner = value;
                }
            }

            #region EditableProperties

            public
            int
            ListDescriptorID {
                get { return _listDescriptorId; }
                set {
                    if (value == _listDescriptorId) { return; }
                    // Ids from -5 to -1 are silently rejected. The value 0 means the paragraph is
                    // not in a list.
                    if (value >= -5 && value <= -1) { return; }
                    this._listDescriptorId = value;
                    // Switching lists resets the level to 0 and sets both indents to NaN, so they
                    // are taken from the new list's level 0.
                    this._listLevel = 0;
                    this._firstLineIndent = Single.NaN;
                    this._lineIndent = Single.NaN;
                    OnChanged(EventArgs.Empty);
                }
            }
            public
            int
            ListLevel {
                get {
                    // Reports 0 when the paragraph is in no list, whatever level is stored.
                    if (this._listDescriptorId == 0) { return 0; }
                    return this._listLevel;
                }
                set {
                    if (_listLevel != value) {
                        // A negative level removes the paragraph from its list. The stored level
                        // then becomes that value, but the getter reports 0 because the id is 0.
                        if (value < 0) {
                            this._listLevel = 0;
                            this._listDescriptorId = 0;
                        } else if (value >= 9) {
                            return;
                        }
                        this._listLevel = value;
                        // A level change makes both indents derived again, so they follow the new
                        // level's indents.
                        this._firstLineIndent = Single.NaN;
                        this._lineIndent = Single.NaN;
                        OnChanged(EventArgs.Empty);
                    }
                }
            }
            public
            ParagraphType
            Type {
                get { return _type; }
                set {
                    if (value != _type) {
                        _type = value;
                        OnChanged(EventArgs.Empty);
                    }
                }
            }
            #endregion
            #region UneditableProperties
            public
            float
            FirstLineIndent {
                get {
                    // NaN means the indent was not set explicitly. The list level's indent is used
                    // first, then the document default, then -18. The list lookup is skipped
                    // when _owner.Parent is null.
                    if (Single.IsNaN(_firstLineIndent)) {
                        ListDescriptor d;
                        if ((this._listDescriptorId != 0) && this._owner.Parent != null && this._owner.Parent.ListTable.TryGetValue(this._listDescriptorId, out d)) { return d.Levels[_listLevel].FirstLineIndent; }
                        if (this._owner.Parent != null) { return this._owner.Parent.FirstLineIndentDefault; }
                        return -18;
                    }
                    return _firstLineIndent;
                }
                set {
                    if (_firstLineIndent != value) { _firstLineIndent = value; OnChanged(EventArgs.Empty); }
                }
            }
            public
            float
            LineIndent {
                get {
                    // Falls back in the same order as FirstLineIndent: the list level's indent,
                    // then the document default, then 36. The list lookup uses _listLevel as an
                    // index into Levels, so it must be between 0 and 8.
                    if (Single.IsNaN(_lineIndent)) {
                        ListDescriptor d;
                        if ((this._listDescriptorId != 0) && this._owner.Parent != null && this._owner.Parent.ListTable.TryGetValue(this._listDescriptorId, out d)) { return d.Levels[_listLevel].LineIndent; }
                        if (this._owner.Parent != null) { return this._owner.Parent.LineIndentDefault; }
                        return 36;
                    }
                    return _lineIndent;
                }
                set {
                    // NaN is never equal to anything, so assigning NaN always raises Changed and
                    // makes the indent derived again.
                    if (_lineIndent != value) { _lineIndent = value; OnChanged(EventArgs.Empty); }
                }
            }
            public
            float
            LineSpacing {
                get {
                    // The raw value is read on the scale of the current mode. For example, raw 360
                    // reads as 1.5 in multiplier mode, and raw 508 reads as 10 in absolute mode.
                    if (_lineSpacingMult) { return _lineSpacing / 240; }
                    return _lineSpacing / 50.8f;
                }
                set {
                    // The early exit compares with the ×240 scale in both modes. Storage then uses
                    // the scale of the current mode, so setting 1.5 in multiplier mode stores 360.
                    if (_lineSpacing != value * 240) {
                        if (_lineSpacingMult) {
                            _lineSpacing = value * 240;
                        } else {
                            _lineSpacing = value * 50.8f;
                        }
                        OnChanged(EventArgs.Empty);
                    }
                }
            }
            public
            int
            SpacingBeforeRaw {
                // Truncates the raw value toward zero.
                get { return (int)_spacingBefore; }
            }
            public
            float
            SpacingBefore {
                get { return _spacingBefore / 240; }
                set {
                    if (_spacingBefore != (value * 240)) {
                        // Values below -50 raw are dropped silently: -0.2 becomes -48 and is kept,
                        // while -0.25 becomes -60 and is ignored. SpacingAfter has no such bound.
                        if ((value * 240) >= -50) {
                            _spacingBefore = value * 240;
                            OnChanged(EventArgs.Empty);
                        }
                    }
                }
            }
            public
            int
            SpacingAfterRaw {
                get { return (int)_spacingAfter; }
            }
            public
            float
            SpacingAfter {
                get { return _spacingAfter / 240; }
                set {
                    if (_spacingAfter != value * 240) { _spacingAfter = value * 240; OnChanged(EventArgs.Empty); }
                }
            }
            [EditorBrowsable(EditorBrowsableState.Never)]
            public int LineSpacingRaw { get { return (int)_lineSpacing; } }
            public
            bool
            LineSpacingMult {
                get { return _lineSpacingMult; }
                set {
                    // Switching modes does not convert _lineSpacing, so the same raw value is read
                    // on the new scale. Raw 240 reads as 1 in multiplier mode and about 4.72 in
                    // absolute mode.
                    if (_lineSpacingMult != value) { _lineSpacingMult = value; OnChanged(EventArgs.Empty); }
                }
            }
            public HorizontalAlignment HorizontalAlignment {
                get {
                    return _halign;
                }
                set {
                    if (value != _halign) {
                        _halign = value; OnChanged(EventArgs.Empty);
                    }
                }
            }
            public
            FontType
            FontType {
                get { return _fontType; }
                set {
                    if (value != _fontType) { _fontType = value; OnChanged(EventArgs.Empty); }
                }
            }
            #endregion
            #region OnChanged
            public
            event EventHandler
            Changed;
            public
            void
            OnChanged(EventArgs e) {
                // Throws if no owner has been assigned, because the delimiter's Update runs before
                // any Changed handler.
                _owner.Update();
                if (Changed != null) {
                    Changed(this, e);
                }
            }
            #endregion
            #region Constructors
            // конструктор для инициализации параметров по умолчанию
            internal
            ParagraphProperties() {
                // The defaults are set explicitly rather than as NaN: body indent 36, hanging
                // first line -18, and single spacing in multiplier mode.
                _lineIndent = 36;
                _firstLineIndent = -18;
                _lineSpacing = 240;
                _spacingBefore = 0;
                _spacingAfter = 0;
                _lineSpacingMult = true;
            }
            #endregion
            #region ICloneable
            public
            object
            Clone() {
                // Copies the fields directly, so no events are raised. The copy has no owner until
                // one is assigned through Owner, and changing its properties before that throws in
                // OnChanged.
                ParagraphProperties r = new ParagraphProperties();
                r._fontType = _fontType;
                r._halign = _halign;
                r._lineIndent = _lineIndent;
                r._firstLineIndent = _firstLineIndent;
                r._lineSpacing = _lineSpacing;
                r._lineSpacingMult = _lineSpacingMult;
                r._spacingAfter = _spacingAfter;
                r._spacingBefore = _spacingBefore;
                r._type = _type;
                r._listDescriptorId = _listDescriptorId;
                r._listLevel = _listLevel;
                return r;
            }
            #endregion
        }
        #endregion
        #region Auto Numeration

        /// <summary>
        /// Numbering settings of one paragraph. Changes rebuild the marker text and ask the owning
        /// paragraph's delimiter to update.
        /// </summary>
        [Serializable]
        public
        sealed
        class
        NumerationSettings : ICloneable {
            int index;
            ParagraphProperties owner;
            NumerationMode mode;
            string text;
            Font font;
            int numerationLevel;
            /// <summary>
            /// Возвращает свойства параграфа, в котором находятся текущие установки автонумерации.
            /// </summary>
            public
            ParagraphProperties
            Owner {
                get { return owner; }
            }
            /// <summary>
            /// Возвращает или устанавливает режим автонумерации.
            /// </summary>
            public
            NumerationMode
            Mode {
                get {
                    return mode;
                }
                set {
                    if (mode != value) {
                        mode = value;
                        OnChanged(EventArgs.Empty);
                    }
                }
            }
            /// <summary>
            /// Возвращает текст, используемый для режима автонумерации по тексту(buletitem).
            /// </summary>
            public
            string
            Text {
                get {
                    return text;
                }
            }
            /// <summary>
            /// Возвращает или устанавливает шрифт, используемый для режима автонумерации по тексту(buletitem).
            /// </summary>
            public
            Font
            Font {
                get {
                    return font;
                }
                set {
                    // A first assignment, while the font is still null, always counts as a change.
                    // After that, fonts are compared with Font.Equals, which compares their
                    // properties.
                    if (font == null || !font.Equals(value)) {
                        font = value;
                        OnChanged(EventArgs.Empty);
                    }
                }
            }
            /// <summary>
            /// Возвращает или устанавливает уровень автонумерации (от 0 до 9)
            /// </summary>
            public
            int
            Level {
                get { return this.numerationLevel; }
                set {
                    // Only values of -1 and above that differ from the current level are handled.
                    // -1 turns numbering off by setting the mode to None and the level to 0.
                    // Values from 0 to 9 are stored. A value above 9 leaves the level unchanged
                    // but still raises OnChanged.
                    if (value >= -1 && (this.numerationLevel != value)) {
                        if (value == -1) {
                            this.numerationLevel = 0;
                            this.mode = NumerationMode.None;
                        } else if (value <= 9) {
                            this.numerationLevel = value;
                        }
                        OnChanged(EventArgs.Empty);
                    }
                }
            }
            internal
            NumerationSettings(ParagraphProperties owner) : this() {
                this.owner = owner;
            }

            /// <summary>
            /// Requires the owner paragraph properties to have their own owner, because the update
            /// goes through owner.Owner.
            /// </summary>
            private void OnChanged(EventArgs e) {
                RebuildText();
                owner.Owner.Update();
            }
            internal void RebuildText() {
                switch (mode) {
                    case NumerationMode.None: {
                            text = "";
                            break;
                        }
                    case NumerationMode.Bullet: {
                            // Bullet mode sets the marker text and the default font. It goes
                            // through the Font property, so if the cached font differs from the
                            // stored one, OnChanged runs again.
                            text = "•";
                            this.Font = FontCacher.GetFont(new FontDescriptor("CS Standard") { Size = 10 });
                            break;
                        }
                    // Text and Decimal modes keep whatever text is already stored.
                    case NumerationMode.Text: {
                            break;
                        }
                    case NumerationMode.Decimal: {
                            break;
                        }
                }
                for (ParagraphDelimiter sb = owner.Owner.NextParagraph; sb != null; sb = sb.NextParagraph) {
                }
            }
            /// <summary>
            /// Used by Clone and, through this(), by the owner constructor. Starts with empty text
            /// and a font for a default descriptor.
            /// </summary>
            private NumerationSettings() {
                text = "";
                font = FontCacher.GetFont(new FontDescriptor());
            }
            public override bool Equals(object obj) {
                if (obj == null)
                    return false;
                var ns = obj as NumerationSettings;
                // Settings are equal when their modes and fonts match. The marker text is compared
                // only in Bullet mode, and the level is not compared.
                if (this.mode != ns.mode || !(this.Font.Equals(ns.Font)))
                    return false;
                switch (this.mode) {
                    case NumerationMode.Bullet:
                        if (this.text != ns.text) {
                            return false;
                        }
                        break;
                }
                return true;
            }
            public override int GetHashCode() {
                return base.GetHashCode();
            }

            /// <summary>
            /// Создает копию объекта NumerationSettings.
            /// </summary>
            /// <returns></returns>
            public object Clone() {
                // Copies the state fields but not the owner, so the copy's OnChanged needs an
                // owner before any of its setters are used.
                NumerationSettings numerationSettings = new NumerationSettings();
                numerationSettings.font = this.font;
                numerationSettings.mode = this.mode;
                numerationSettings.numerationLevel = this.numerationLevel;
                numerationSettings.text = this.text;
                numerationSettings.index = this.index;
                return numerationSettings;
            }
        }
        #endregion
        #region Serializators
        /// <summary>
        /// Running state for one RTF serialization pass. It holds the font, color and list tables
        /// collected so far and the formatting currently in effect, which ToRtf compares against to
        /// decide which control words to write.
        /// </summary>
        [Serializable]
        internal
        class
        _StringifyState {
            /// <summary>
            /// Fonts are numbered in the order they are first added. These tables are not part of
            /// the Push/Pop snapshot, so they keep growing over the whole pass.
            /// </summary>
            public readonly Dictionary<Font, Int32> Fonts = new Dictionary<Font, Int32>(); // Таблица шрифтов Dictionary<Font,int> таблица соответствий шрифтов и номера, с которым он входит в RTF-документ

            //# Добавлено - палитра цветов.
            public readonly Dictionary<Color, Int32> Colors = new Dictionary<Color, Int32>();

            public readonly Dictionary<Int32, Int32> ListIds = new Dictionary<Int32, Int32>(); // Таблица списков
            /// <summary>
            /// Starts at 0, so a first font that gets index 0 writes no \f.
            /// </summary>
            public Int32 FontIndex; // Номер шрифта, задействованного сейчас
            /// <summary>
            /// Starts at 0, which matches black's fixed entry in Colors.
            /// </summary>
            public Int32 ColorIndex;
            public FontStyle Style; // FontStyle - определяет используемый шрифт
            /// <summary>
            /// Starts at 0, so the first run with a real size always writes \fs.
            /// </summary>
            public Single FontSize; // Размер текущего шрифта
            public Single VertiсalOffset; // Вертикальное смещение относительно базовой линии
            public Single FirstLineIndent; // Отступ первой строки
            public Single LineIndent; // Отступ всех остальных строк
            public Int32 ListLevel; // Уровень автонумерации
            public FontType FontType;
            public Int32 ListId; // Список, к которому относится
            public Effects FontEffects; // Добавлено верт. смещение, в зависимости от выбранного параметра

            public Single LineSpacing;								  //Межстрочный интервал в твипах
            public Boolean LineSpacingMult;						//Множитель межстрочного интервала
            public Single SpacingBefore;							  //Интервал перед - в твипах
            public Single SpacingAfter;							    //Интервал после - в твипах
            public HorizontalAlignment HorizontalAlignment;		//Выравнивание текста по горизонтали
            public ParagraphType ParType;							  // Тип параграфа
            _StackItem _stack;

            public//Конструктор

            _StringifyState() {
                // Black is registered as color 0 before any text, so new colors start at index 1.
                this.Colors.Add(Color.Black, 0);
                this.Style = FontStyle.Regular;
                this.VertiсalOffset = 0;
                this.FontSize = 0;
                this.FirstLineIndent = 0;
                this.LineIndent = 0;
                this.ListLevel = 0;
                this.ParType = ParagraphType.Regular;

            }
            /// <summary>
            /// Saves the current formatting as a new entry on a linked stack. Each Push should be
            /// matched by a Pop, which restores the formatting saved most recently.
            /// </summary>
            public
            void
            Push() {
                _stack = new _StackItem() {
                    next = _stack,
                    FontIndex = this.FontIndex,
                    ColorIndex = this.ColorIndex,
                    Style = this.Style,
                    FontSize = this.FontSize,
                    VertiсalOffset = this.VertiсalOffset,
                    FirstLineIndent = this.FirstLineIndent,
                    ListId = this.ListId,
                    FontType = this.FontType,
                    LineIndent = this.LineIndent,
                    effects = this.FontEffects,
                    LineSpacing = this.LineSpacing,
                    LineSpacingMult = this.LineSpacingMult,
                    SpacingBefore = this.SpacingBefore,
                    SpacingAfter = this.SpacingAfter,
                    halign = this.HorizontalAlignment,
                    ParType = this.ParType
                };
            }
            public
            void
            Pop() {
                // An empty stack is ignored. FontType is saved by Push but not restored here, and
                // ListLevel is not saved at all, so both keep their current values across a
                // Push/Pop pair.
                if (_stack == null) return;
                this.FontIndex = _stack.FontIndex;
                this.ColorIndex = _stack.ColorIndex;
                this.Style = _stack.Style;
                this.FontSize = _stack.FontSize;
                this.VertiсalOffset = _stack.VertiсalOffset;
                this.FirstLineIndent = _stack.FirstLineIndent;
                this.LineIndent = _stack.LineIndent;
                this.ListId = _stack.ListId;
                this.FontEffects = _stack.effects;
                this.LineSpacing = _stack.LineSpacing;
                this.LineSpacingMult = _stack.LineSpacingMult;
                this.SpacingBefore = _stack.SpacingBefore;
                this.SpacingAfter = _stack.SpacingAfter;
                this.HorizontalAlignment = _stack.halign;
                this.ParType = _stack.ParType;
                _stack = _stack.next;
            }
            /// <summary>
            /// One saved snapshot of the formatting fields, linked to the snapshot below it through
            /// next.
            /// </summary>
            sealed class _StackItem {
                public _StackItem next;
                public int FontIndex;
                public int ColorIndex;
                public FontStyle Style; // FontStyle - определяет используемый шрифт
                public float FontSize; // Размер текущего шрифта
                public float VertiсalOffset; // Вертикальное смещение относительно базовой линии
                public float FirstLineIndent; // Отступ первой строки
                public int ListId; // Список, к которому относится
                public FontType FontType;
                public float LineIndent; // Отступ всех остальных строк
                public float LineSpacing;						//Межстрочный интервал в твипах
                public bool LineSpacingMult;					//Множитель межстрочного интервала
                public float SpacingBefore;					//Интервал перед - в твипах
                public float SpacingAfter;						//Интервал после - в твипах
                public RichEdit.Effects effects;
                public HorizontalAlignment halign;
                public ParagraphType ParType;
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
