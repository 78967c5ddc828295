using System;
using Renlelia.GUI.Controls;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using Renlelia.GUI;
using Pelvira.Text;
using Pelvira.Text.RTF;

namespace Pelvira.WinForms.Controls
{
    public partial class RichEdit : System.Windows.Forms.UserControl, IDisposable
    {
        public sealed partial class RTFDocument
        {
            /// <summary>
            /// Dictionary.Add throws on a repeated key, so registering the same control word twice
            /// would make this static constructor fail and leave the type unusable.
            /// </summary>
            static RTFDocument()
            {
                // Keys are control-word names written without the backslash and matched by the
                // default string comparer, which is exact and case-sensitive; the special names
                // "*", "~" and "" are registered like any other.
                processors = new Dictionary<string, tagProcessor>();

                // Because the field is static, one value is shared by every RTFDocument: \ls
                // writes the latest list number here, and the \par handler reads it to number the
                // next paragraph when that paragraph carries \listtext.
                _currentNumDescrID = 0;

                #region Service tags
                //Service tags
                processors.Add("rtf", delegate(Node node, Tag tag, RtfDocumentState state, RTFDocument p) { return true; });

                // Header and character-set words change nothing in the state and return true.
                processors.Add("ansicpg", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument p ) { return true; });

                processors.Add("ansi", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument p ) { return true; });

                processors.Add("mac", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument p ) { return true; });

                processors.Add("pc", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument p ) { return true; });

                processors.Add("pca", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument p ) { return true; });

                // These three return false without reading their groups, so no style, metadata or
                // picture content becomes elements or state here.
                processors.Add("stylesheet", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument p ) { return false; });

                processors.Add("info", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument p ) { return false; });

                processors.Add("pict", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument p ) { return false; });

                processors.Add("listtext", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument p)
                {
                    //strikeout
                    Tag strikeout = node.Fragments.OfType<Tag>().Where(x => x.Name == "mcol").FirstOrDefault();
                    // Only tags directly inside the \listtext group are checked. A bare mcol or ul
                    // tag (empty StringParameter) adds its effect to the delimiter created by the
                    // preceding \par, which must exist when either tag is found.
                    if (strikeout != null)
                        if(strikeout.StringParameter==string.Empty)
                            state.LastParagraphDelemitter.TextProperties.FontEffects |= Effects.Strikeout;
                        else if(tag.Parameter==0)
                            state.LastParagraphDelemitter.TextProperties.FontEffects &= ~Effects.Strikeout;
                    //underline
                    Tag underline = node.Fragments.OfType<Tag>().Where(x => x.Name == "ul").FirstOrDefault();
                    if (underline != null)
                        if(underline.StringParameter==string.Empty)
                            state.LastParagraphDelemitter.TextProperties.FontEffects |= Effects.Underline;
                        else if(tag.Parameter==0)
                            state.LastParagraphDelemitter.TextProperties.FontEffects &= ~Effects.Underline;
                                    
                    // Returning false groups \listtext with the table handlers; its text is not
                    // turned into elements here.
                    return false;
                });

                processors.Add("~", delegate(Node node,
                                            Tag t,
                                            RtfDocumentState state,
                                            RTFDocument p)
                {
                    NonBreakingSpaceElement e = new NonBreakingSpaceElement(p);
                    state.Elements.Add(e);

                    e.TextProperties.Font = state.CurrentFont;
                    e.TextProperties.IsVisible = state.Visible;
                    e.TextProperties.Offset = state.Offset;
                    e.TextProperties.Brush = state.Brush;
                    e.TextProperties.FontEffects = state.Effects;

                    return true;
                });

                processors.Add("v", delegate(Node node,
                                            Tag tag,
                                            RtfDocumentState state,
                                            RTFDocument p)
                {
                    state.Visible = string.IsNullOrEmpty(tag.StringParameter) ? false : true;

                    return true;
                });

                processors.Add("par", delegate(Node node,
                                            Tag tag,
                                            RtfDocumentState state,
                                            RTFDocument p)
                {
                    // IndexOf finds the tag among the group's direct fragments. A result of -1
                    // skips the numbering check below, and the numeration id is then left as the
                    // new delimiter already holds it.
                    int tagPos = node.Fragments.IndexOf(tag);
                    // Each \par starts a new delimiter and passes the previous one to its
                    // constructor; later paragraph words such as \li, \ql, \sl and \ilvl write to
                    // this new delimiter.
                    state.LastParagraphDelemitter = new ParagraphDelimiter(p, state.LastParagraphDelemitter);
                    state.LastParagraphDelemitter.TextProperties.Brush = state.Brush;
                    state.LastParagraphDelemitter.TextProperties.FontEffects = state.Effects;

                    if (node.Fragments.Count > tagPos && tagPos > -1)
                    {
                        // One non-group fragment is allowed between \par and the next group. For
                        // fragments [\par, " ", {\listtext...}], tagPos moves from 0 to 1, so the
                        // group at index 2 is the one checked.
                        if (node.Fragments.Count > tagPos + 2 && 
                            !(node.Fragments[tagPos + 1] is Node) &&
                            node.Fragments[tagPos + 2] is Node) tagPos++;

                        // The paragraph is numbered only when the following group directly
                        // contains a \listtext tag; it then takes the id last set by \ls. In every
                        // other case, including an empty group or no group at all, the id is 0.
                        if (node.Fragments.Count > tagPos + 1 && node.Fragments[tagPos + 1] is Node)
                        {
                            Node n = node.Fragments[tagPos + 1] as Node;

                            if (n.Fragments.Count > 0)
                            {
                                IEnumerable<Tag> listTag = n.Fragments.OfType<Tag>().Where(x => x.Name == "listtext");
                                if (listTag == null || !listTag.Any())
                                {
                                    state.LastParagraphDelemitter.Properties.NumerationDescriptorID = 0;
                                }
                                else
                                {
                                    state.LastParagraphDelemitter.Properties.NumerationDescriptorID = _currentNumDescrID; 
                                }
                            }
                            else
                                state.LastParagraphDelemitter.Properties.NumerationDescriptorID = 0;
                        }
                        else
                            state.LastParagraphDelemitter.Properties.NumerationDescriptorID = 0;
                    }

                    // The delimiter is added before the empty PrintText, so each \par adds exactly
                    // these two elements in this order. The mcembed handler keeps an empty
                    // PrintText that directly follows a ParagraphDelimiter.
                    state.Elements.Add(state.LastParagraphDelemitter);

                    PrintText t = new PrintText(p);

                    t.TextProperties.IsVisible = state.Visible;
                    t.TextProperties.Offset = state.Offset;
                    t.TextProperties.Brush = state.Brush;
                    t.TextProperties.FontEffects = state.Effects;

                    state.Elements.Add(t);

                    return true;
                });

                processors.Add("pard", delegate(Node node,
                                                Tag tag,
                                                RtfDocumentState state,
                                                RTFDocument p)
                {
                    // Paragraph indents are reset in both the running state and the current
                    // delimiter, and character effects are cleared; the font descriptor, alignment
                    // and numbering are not touched. Unlike \li, \fi and \tx, this uses
                    // LastParagraphDelemitter without a null check, so a delimiter must already
                    // exist when \pard appears.
                    state.FirstLineIndent = 0;
                    state.LineIndent = 0;
                    state.TabIndent = null;

                    state.LastParagraphDelemitter.Properties.FirstLineIndent = 0;
                    state.LastParagraphDelemitter.Properties.LineIndent = 0;
                    state.LastParagraphDelemitter.Properties.TabIndent = null;

                    state.Effects = Effects.None;

                    return true;
                });

                processors.Add("b", delegate(Node node,
                                            Tag tag,
                                            RtfDocumentState state,
                                            RTFDocument p)
                                            {
                                                // The clone is needed because \f assigns the
                                                // font-table entry itself to state.FontDescriptor.
                                                // Editing Style in place would change that table
                                                // entry and every later \f selection of the same
                                                // font. A bare \b sets bold; any parameter, as in
                                                // \b0, clears it.
                                                state.FontDescriptor = state.FontDescriptor.Clone() as FontDescriptor;
                                                if (string.IsNullOrEmpty(tag.StringParameter)) state.FontDescriptor.Style |= System.Drawing.FontStyle.Bold;
                                                else state.FontDescriptor.Style &= ~System.Drawing.FontStyle.Bold;

                                                return true;
                                            });

                processors.Add("i", delegate(Node node,
                                            Tag tag,
                                            RtfDocumentState state,
                                            RTFDocument p)
                {
                    state.FontDescriptor = state.FontDescriptor.Clone() as FontDescriptor;
                    // Uses the same clone-then-edit pattern as \b, here for italic.
                    if (string.IsNullOrEmpty(tag.StringParameter)) state.FontDescriptor.Style |= System.Drawing.FontStyle.Italic;
                    else state.FontDescriptor.Style &= ~System.Drawing.FontStyle.Italic;

                    return true;
                });

                processors.Add("ulnone", delegate(Node node,
                                            Tag tag,
                                            RtfDocumentState state,
                                            RTFDocument p)
                {
                    // Underline is tracked twice: as a FontStyle flag on the descriptor and as an
                    // Effects flag that elements copy. Both are cleared together so they stay in
                    // step.
                    state.FontDescriptor = state.FontDescriptor.Clone() as FontDescriptor;
                    state.FontDescriptor.Style &= ~System.Drawing.FontStyle.Underline;
                    state.Effects &= ~Effects.Underline;

                    return true;
                });

                processors.Add("ul", delegate(Node node,
                                            Tag tag,
                                            RtfDocumentState state,
                                            RTFDocument p)
                {
                    state.FontDescriptor = state.FontDescriptor.Clone() as FontDescriptor;
                    if (tag.StringParameter != "") processors["ulnone"](node, tag, state, p);
                    else
                    {
                        state.FontDescriptor.Style |= System.Drawing.FontStyle.Underline;
                        state.Effects |= Effects.Underline;
                    }

                    return true;
                });

                processors.Add("fs", delegate(Node node,
                                            Tag tag,
                                            RtfDocumentState state,
                                            RTFDocument p)
                {
                    state.FontDescriptor = state.FontDescriptor.Clone() as FontDescriptor;
                    // \fs is given in half-points, so \fs24 gives Size 12.0, and the float
                    // division keeps odd values: \fs21 gives 10.5.
                    state.FontDescriptor.Size = tag.Parameter / 2.0f;

                    return true;
                });

                processors.Add("cf", delegate(Node node,
                                            Tag tag,
                                            RtfDocumentState state,
                                            RTFDocument p)
                {
                    SolidBrush res = null;
                    // TryGetValue leaves res null for an index missing from the color table, so an
                    // unknown \cf clears the brush to null instead of keeping the previous color.
                    state.ColorTable.TryGetValue(tag.Parameter, out res);
                    state.Brush = res;

                    return true;
                });

                processors.Add("f", delegate(Node node,
                                            Tag tag,
                                            RtfDocumentState state,
                                            RTFDocument p)
                {
                    FontDescriptor fd = null;
                    // The table entry itself is assigned, not a copy; an unknown font number
                    // leaves the current descriptor unchanged.
                    if (state.FontTable.TryGetValue(tag.Parameter, out fd)) state.FontDescriptor = fd;

                    return true;
                });

                processors.Add("uc", delegate(Node node,
                                            Tag tag,
                                            RtfDocumentState state,
                                            RTFDocument p)
                {
                    state.UnicodeAlternateLength = tag.Parameter;

                    return true;
                });

                processors.Add("u", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument p)
                {
                    UInt16 param = (UInt16)tag.Parameter;

                    byte[] charCode = new byte[2] { (byte)(param & 0xFF), (byte)(param >> 8) };
                    string unicodeChar = Encoding.Unicode.GetString(charCode);

                    PrintText t = new PrintText(p)
                    {
                        Text = unicodeChar
                    };

                    // The character takes the same formatting fields as the ~ handler. AfterU is
                    // set after the element is added, and this handler never clears it.
                    t.TextProperties.Font = state.CurrentFont;
                    t.TextProperties.IsVisible = state.Visible;
                    t.TextProperties.Offset = state.Offset;
                    t.TextProperties.Brush = state.Brush;
                    t.TextProperties.FontEffects = state.Effects;

                    state.Elements.Add(t);

                    state.AfterU = true;

                    return true;
                });

                processors.Add("plain", delegate(Node node,
                                            Tag tag,
                                            RtfDocumentState state,
                                            RTFDocument p)
                                            {
                                                // A fresh default descriptor replaces the current
                                                // one, which resets font style flags; Effects,
                                                // brush, offset and visibility are left as they are.
                                                state.FontDescriptor = new FontDescriptor();

                                                return true;
                                            });


                processors.Add("li", delegate(Node node, Tag tag, RtfDocumentState state, RTFDocument p)
                {
                    // \li is given in twips, so dividing by 20 gives points: \li720 gives 36.0.
                    // The value is kept in the state and, when a delimiter exists, also written to
                    // it so the current paragraph takes it.
                    state.LineIndent = tag.Parameter / 20.0f;

                    if (state.LastParagraphDelemitter != null)
                        state.LastParagraphDelemitter.Properties.LineIndent = state.LineIndent;

                    return true;
                });

                processors.Add("fi", delegate(Node node, Tag tag, RtfDocumentState state, RTFDocument p)
                {
                    // Uses the same twips-to-points step as \li; a negative value such as \fi-360
                    // gives -18.0.
                    state.FirstLineIndent = tag.Parameter / 20.0f;

                    if (state.LastParagraphDelemitter != null)
                        state.LastParagraphDelemitter.Properties.FirstLineIndent = state.FirstLineIndent;
                    return true;
                });

                processors.Add("tx", delegate(Node node, Tag tag, RtfDocumentState state, RTFDocument p)
                {
                    // Only one tab position is kept: each \tx overwrites TabIndent, so when
                    // several \tx words appear, the last one wins.
                    state.TabIndent = tag.Parameter / 20.0f;

                    if (state.LastParagraphDelemitter != null)
                        state.LastParagraphDelemitter.Properties.TabIndent = state.TabIndent;

                    return true;
                });

                processors.Add("tab", delegate(Node node, Tag tag, RtfDocumentState state, RTFDocument p)
                {
                    state.Elements.Add(new TabElement(p));

                    return true;
                });
                #endregion


                #region Tables processing
                //TABLES PROCESSING
                {
                    //Color table

                    processors.Add("colortbl", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument p)
                    {
                        // Index 0 is skipped, where the group's own \colortbl word is expected.
                        // Components build up until a Plain fragment whose text is exactly ";",
                        // which stores the entry under the next index and resets the components to
                        // 0. For "\colortbl;\red255\green0\blue0;", index 0 is black and index 1
                        // is red.
                        int number = 0;
                        bool colorIsProread = false;
                        int red = 0, green = 0, blue = 0;

                        for (int i = 1; i < node.Fragments.Count; i++)
                        {
                            // Tags other than red, green or blue are ignored, so the entry is
                            // still stored at its ';'.
                            if (colorIsProread)
                            {
                                colorIsProread = !((node.Fragments[i] is Plain) && ((node.Fragments[i] as Plain).Text == ";"));
                                continue;
                            }

                            if (node.Fragments[i] is Tag)
                            {
                                // The tag parameter variable is reused to hold the current table
                                // tag.
                                tag = node.Fragments[i] as Tag;

                                switch (tag.Name)
                                {
                                    case "red":
                                        red = tag.Parameter;
                                        break;
                                    case "green":
                                        green = tag.Parameter;
                                        break;
                                    case "blue":
                                        blue = tag.Parameter;
                                        break;
                                    default:
                                        break;
                                }
                            }
                            else if (node.Fragments[i] is Plain && (node.Fragments[i] as Plain).Text == ";")
                            {
                                // The indexer overwrites any entry already at this index.
                                // Color.FromArgb throws for a component outside 0 to 255.
                                state.ColorTable[number] = new SolidBrush(Color.FromArgb(red, green, blue));

                                red = 0;
                                green = 0;
                                blue = 0;

                                number++;
                            }
                        }

                        // Returns false because the whole table has been read here.
                        return false;
                    });

                    //Font table
                    processors.Add("fonttbl", delegate(Node node,
                                                        Tag tag,
                                                        RtfDocumentState state,
                                                        RTFDocument p)
                    {
                        //Processing font table
                        for (int i = 1; i < node.Fragments.Count; i++)
                        {
                            // Each nested group is one font entry; fragments of the outer group
                            // that are not groups are ignored.
                            if (node.Fragments[i] is Node)
                            {
                                //read font desription
                                int number = -1;
                                // number stays -1 when an entry has no \f word, and the entry is
                                // then stored under key -1.
                                int charSet = 0;
                                string fontName = null;

                                //processing font description
                                Node fFonttblDescription = node.Fragments[i] as Node;
                                for (int nI = 0; nI < fFonttblDescription.Fragments.Count; nI++)
                                {
                                    if (fFonttblDescription.Fragments[nI] is Tag)
                                    {
                                        Tag tagAux = fFonttblDescription.Fragments[nI] as Tag;

                                        switch (tagAux.Name)
                                        {
                                            // \f gives the key the entry is stored under and
                                            // \fcharset gives its character set; other tags in the
                                            // entry are skipped.
                                            case "f":
                                                number = tagAux.Parameter;
                                                break;
                                            case "fcharset":
                                                charSet = tagAux.Parameter;
                                                break;
                                        }

                                        continue;
                                    }

                                    // All Plain fragments of the entry are joined, so a name split
                                    // across fragments is rebuilt. Nested groups inside the entry
                                    // are neither Tag nor Plain and are skipped.
                                    if (fFonttblDescription.Fragments[nI] is Plain)
                                    {
                                        fontName += (fFonttblDescription.Fragments[nI] as Plain).Text;
                                        continue;
                                    }
                                }

                                // The last character, the ';' terminator, is cut off before
                                // trimming, so " Arial;" becomes "Arial". An entry with no plain
                                // text leads to Substring(0, -1), which throws
                                // ArgumentOutOfRangeException. The fcharset value is truncated to
                                // a byte.
                                state.FontTable[number] = new FontDescriptor() { CharSet = (byte)charSet, FamilyName = (fontName ?? "").Substring(0, (fontName ?? "").Length - 1).Trim() };

                                // Each entry read becomes the current descriptor, so after the
                                // table the last font listed stays current until a \f word selects
                                // another. The state and the table then hold the same object.
                                state.FontDescriptor = state.FontTable[number];

                            }
                        }

                        return false;
                    });

                    //List table
                    processors.Add("listtable", delegate(Node node,
                                                        Tag tag,
                                                        RtfDocumentState state,
                                                        RTFDocument p)
                    {
                        // Fills one NumerationLevel from a \listlevel group. Direct tags set Mode,
                        // StartIndex, LevelTextSeparator and the indents, and nested groups that
                        // open with \leveltext or \levelnumbers build the text pattern.
                        Action<NumerationLevel, Node> addLevelDescriptor = delegate(NumerationLevel level, Node levelnode)
                        {
                            for (int levelI = 0; levelI < levelnode.Fragments.Count; levelI++)
                            {
                                Tag levelTag = levelnode.Fragments[levelI] as Tag;
                                Plain levelPlain = levelnode.Fragments[levelI] as Plain;
                                Node levelNode = levelnode.Fragments[levelI] as Node;

                                if (levelTag != null)
                                {
                                    switch (levelTag.Name)
                                    {
                                        case "levelnfc":
                                            // The raw \levelnfc and \levelfollow parameters are
                                            // cast to the enums, so the member chosen is the one
                                            // whose integer value equals the parameter.
                                            level.Mode = (NumberType)levelTag.Parameter;
                                            break;
                                        case "levelstartat":
                                            level.StartIndex = levelTag.Parameter;
                                            break;
                                        case "levelfollow":
                                            level.LevelTextSeparator = (LevelFollow)levelTag.Parameter;
                                            break;
                                        case "fi":
                                            // Integer division here, unlike the float \fi and \li
                                            // handlers: -360 gives -18, and 370 gives 18.
                                            level.FirstLineIndent = levelTag.Parameter / 20;
                                            break;
                                        case "li":
                                            level.LineIndent = levelTag.Parameter / 20;
                                            break;
                                    }
                                }
                                else if(levelPlain == null && levelNode != null)
                                {
                                    if (levelNode.Fragments.Count > 0)
                                    {
                                        Tag tagAux = levelNode.Fragments[0] as Tag;
                                        if (tagAux != null)
                                        {
                                            switch (tagAux.Name)
                                            {
                                                case "leveltext":
                                                    
                                                    string levelTxt = levelNode.PlainText;
                                                    if (levelTxt.Length > 1)
                                                    {
                                                        levelTxt = levelTxt.Substring(1, levelTxt[0]);

                                                        level.LevelText = levelTxt;
                                                    }

                                                    break;

                                                case "levelnumbers":
                                                    string numbersLevels = levelNode.PlainText;
                    
                                                    // Drops the trailing ';'. An empty group text would
                                                    // make Substring(0, -1) throw.
                                                    numbersLevels = numbersLevels.Substring(0, numbersLevels.Length - 1);
                                                    if (numbersLevels.Length > 0)
                                                    {
                                                        // LevelText is copied into a builder of the same
                                                        // length, so \levelnumbers depends on a \leveltext
                                                        // group having set LevelText earlier in the same
                                                        // level.
                                                        StringBuilder levelLevelText = new StringBuilder();
                                                        levelLevelText.Length += level.LevelText.Length;

                                                        for (int numI = 0; numI < level.LevelText.Length; numI++)
                                                            levelLevelText[numI] = level.LevelText[numI];

                                                        int clsI = numbersLevels.Length;
                                                        while (clsI-- > 0)
                                                        {
                                                            int number = numbersLevels[clsI] - 1;
                                                            int l = levelLevelText[number];
                                                            levelLevelText.Remove(number, 1);
                                                            levelLevelText.Insert(number , "{" + l + "}");
                                                        }

                                                        // The postfix is the pattern's last character unless
                                                        // that is a closing brace: "{0}." gives "." and
                                                        // "{0}" gives "".
                                                        level.LevelText = levelLevelText.ToString().Trim();

                                                        if (string.IsNullOrEmpty(level.LevelText))
                                                            level.Postfix = "";
                                                        else
                                                        {
                                                            string s = level.LevelText[level.LevelText.Length - 1].ToString();
                                                            if(s!="}")
                                                                level.Postfix = s;
                                                            else
                                                                level.Postfix="";
                                                        }
                                                    }
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }
                        };

                        IList<Fragment> frs = node.Fragments;
                        // Scanning starts after the \listtable tag. frs keeps the original
                        // fragment list because node is reassigned to each child group inside the
                        // loop.
                        for (int i = frs.IndexOf(tag) + 1; i < frs.Count; i++)
                        {
                            node = frs[i] as Node;
                            // Only child groups whose first fragment is \list are read. This means
                            // the "list" case runs first, so dscr is set before listid,
                            // listtemplateid or any listlevel uses it.
                            if (node != null && node.Fragments.Count > 0 && node.Fragments[0] is Tag && (node.Fragments[0] as Tag).Name == "list")
                            {
                                //Then read list
                                NumerationDescriptor dscr = null;
                                // lvlI counts \listlevel groups in order, so the n-th group fills
                                // dscr.Levels[n]; Levels must already hold that many entries.
                                int lvlI = 0;
                                for (int j = 0; j < node.Fragments.Count; j++)
                                {
                                    Tag itab = node.Fragments[j] as Tag;
                                    Plain plain = node.Fragments[j] as Plain;
                                    Node n = node.Fragments[j] as Node;

                                    if (itab != null)
                                    {
                                        switch (itab.Name)
                                        {
                                            case "list":
                                                dscr = new NumerationDescriptor();
                                                break;
                                            case "listid":
                                                // Overrides name a list by its list id, so that id
                                                // replaces the template id the list was stored
                                                // under; a list without one keeps its template id.
                                                foreach (int key in p.dictNumerationDescriptors.Where(d => d.Value == dscr).Select(d => d.Key).ToList())
                                                    p.dictNumerationDescriptors.Remove(key);
                                                goto case "listtemplateid";
                                            case "listtemplateid":
                                                // An id already bound to a different
                                                // descriptor ends reading of the whole list table,
                                                // and later lists are not read.
                                                if (p.dictNumerationDescriptors.ContainsKey(itab.Parameter))
                                                    if (p.dictNumerationDescriptors[itab.Parameter] != dscr)
                                                        return false;
                                                // For {\list\listtemplateid5 ... \listid7}, the
                                                // descriptor is first stored under 5. At \listid,
                                                // key 5 is removed and the descriptor is stored
                                                // under 7.
                                                p.dictNumerationDescriptors[itab.Parameter] = dscr;
                                                break;
                                        }
                                    }
                                    else if (plain == null && n != null)
                                    {
                                        // Only nested groups that open with \listlevel fill a
                                        // level; other nested groups of the \list are skipped.
                                        if (n.Fragments.Count > 0 && (n.Fragments[0] as Tag).Name == "listlevel")
                                            addLevelDescriptor(dscr.Levels[lvlI++], n);  
                                    }
                                }
                            }
                        }
                        // Returns false because every list in the table has been read here.
                        return false;
                    });
                }

                processors.Add("ilvl", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument p)
                {
                    // Sets the list level on the current delimiter, which must exist.
                    state.LastParagraphDelemitter.Properties.NumerationLevel = tag.Parameter;

                    return true;
                });

                processors.Add("ls", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument p)
                {
                    // Besides the current delimiter, the id is kept in the static field, so the
                    // next \par followed by a \listtext group is numbered with it.
                    state.LastParagraphDelemitter.Properties.NumerationDescriptorID = tag.Parameter;
                    _currentNumDescrID = tag.Parameter; 

                    return true;
                });

                processors.Add("listoverridetable", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument p)
                {
                    // Returns true without reading the group itself, unlike \listtable.
                    return true;
                });

                processors.Add("listoverride", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument p)
                {
                    // Both default to 0, so an override missing either word is compared against 0.
                    int listid = 0, ls = 0;

                    //find parameters
                    for (int j = 0; j < node.Fragments.Count; j++)
                    {
                        Tag itab = node.Fragments[j] as Tag;
                        if (itab != null)
                        {
                            if (itab.Name == "listid")
                                listid = itab.Parameter;
                            if (itab.Name == "ls")
                                ls = itab.Parameter;
                        }
                    }

                    // When the numbers differ, the descriptor stored under the list id is moved to
                    // the override number, which is the id \ls writes onto paragraphs. For
                    // \listoverride\listid7\ls1, the entry at 7 moves to 1.
                    if (ls != listid)
                    {
                        if (p.dictNumerationDescriptors.ContainsKey(listid))
                        {
                            NumerationDescriptor temp = null;
                            
                            if(p.dictNumerationDescriptors.ContainsKey(ls))
                                temp = p.dictNumerationDescriptors[ls];

                            p.dictNumerationDescriptors[ls] = p.dictNumerationDescriptors[listid];
                            p.dictNumerationDescriptors.Remove(listid);

                            if (temp != null)
                            {
                                // A descriptor already stored under the override number is kept:
                                // it moves to a random unused key from 1 to 16777215 (1 +
                                // Next(0x00FFFFFF)), drawn again until the key is free.
                                Random rndm = new Random();
                                int rndNum = 1 + rndm.Next(0x00FFFFFF);
                                
                                while(p.dictNumerationDescriptors.ContainsKey(rndNum))
                                    rndNum = 1 + rndm.Next(0x00FFFFFF);

                                p.dictNumerationDescriptors.Add(rndNum, temp); 
                            }
                        }
                        else
                        {
                            // When nothing is stored under the list id, the descriptor that
                            // Keys.First() yields in the dictionary's enumeration order is moved
                            // under the override number; an empty dictionary is left as it is.
                            if (p.dictNumerationDescriptors.Count > 0)
                            {
                                int key = p.dictNumerationDescriptors.Keys.First();
                                p.dictNumerationDescriptors[ls] = p.dictNumerationDescriptors[key];
                                p.dictNumerationDescriptors.Remove(key);
                            }
                        }
                    }

                    // Returns false because the override group has been read here.
                    return false;
                });
                #endregion

                #region Mcad extra tags
                //MCAD EXTRA TAGS
                {
                    processors.Add("mcembed", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument p)
                    {
                        // The embedded block is built from the whole group node.
                        McEmbededBlock ce = new McEmbededBlock(p, node);

                        int count = state.Elements.Count;
                        // A trailing empty PrintText is dropped only when at least two elements
                        // exist and the element before it is not a ParagraphDelimiter, so the
                        // empty run that \par adds after its delimiter is kept.
                        if (state.Elements != null && count > 0 && 
                            state.Elements[count - 1] is PrintText && (state.Elements[count - 1] as PrintText).Text == "" &&
                            count > 1 && !(state.Elements[count - 2] is ParagraphDelimiter) ) state.Elements.RemoveAt(count - 1);

                        ce.TextProperties.FontEffects = state.Effects;
                        state.Elements.Add(ce);

                        // From here on, new elements go into the block's own list instead of the
                        // outer one; the outer list still holds the block just added.
                        state.Elements = ce.Elements;

                        return true;
                    });

                    // These numbering-text groups return false without reading their content, so
                    // their text does not become elements here.
                    processors.Add("pntext", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument p)
                    {
                        return false;
                    });

                    processors.Add("pntxta", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument p)
                    {
                        return false;
                    });

                    processors.Add("pntxtb", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument p)
                    {
                        return false;
                    });

                    processors.Add("up", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument p)
                    {
                        state.Offset = tag.Parameter;
                        if (tag.Parameter > 0)
                        {
                            state.Effects &= ~Effects.Subscript;
                            state.Effects |= Effects.Superscript;
                        }
                        if (tag.Parameter == 0) state.Effects &= ~(Effects.Superscript | Effects.Subscript);

                        return true;
                    });

                    processors.Add("dn", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument p)
                    {
                        state.Offset = -tag.Parameter;
                        if (tag.Parameter > 0)
                        {
                            state.Effects &= ~Effects.Superscript;
                            state.Effects |= Effects.Subscript;
                        }
                        if (tag.Parameter == 0) state.Effects &= ~(Effects.Superscript | Effects.Subscript);
                        return true;
                    });

                    processors.Add("*", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument p)
                    {
                        // Reports whether the word right after \* (fragment 1 of the group) has a
                        // handler, so {\*\listtable ...} gives true and an unregistered word gives
                        // false. Fragment 1 must be a Tag.
                        return processors.ContainsKey((node.Fragments[1] as Tag).Name);
                    });

                    processors.Add("", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument p)
                    {
                        // The empty name gets a handler that accepts the tag and changes nothing.
                        return true;
                    });

                    processors.Add("mcol", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument p)
                    {
                        // Keeps the Effects flag and the descriptor's FontStyle in step, cloning
                        // for the reason given at \b. A bare \mcol turns strikeout on, \mcol0
                        // turns it off, and any other parameter changes nothing.
                        if (tag.StringParameter == string.Empty)
                        {
                            state.Effects |= Effects.Strikeout;
                            state.FontDescriptor = state.FontDescriptor.Clone() as FontDescriptor;
                            state.FontDescriptor.Style |= System.Drawing.FontStyle.Strikeout;
                        }
                        else if (tag.Parameter == 0)
                        {
                            state.Effects &= ~Effects.Strikeout;
                            state.FontDescriptor = state.FontDescriptor.Clone() as FontDescriptor;
                            state.FontDescriptor.Style &= ~System.Drawing.FontStyle.Strikeout;
                        }

                        return true;
                    });

                    processors.Add("super", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument p)
                    {
                        state.Effects &= ~Effects.Subscript;
                        state.Effects |= Effects.Superscript;

                        return true;
                    });

                    processors.Add("sub", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument p)
                    {
                        state.Effects &= ~Effects.Superscript;
                        state.Effects |= Effects.Subscript;

                        return true;
                    });

                    processors.Add("nosupersub", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument p)
                    {
                        // Clears both flags, again without changing Offset.
                        state.Effects &= ~(Effects.Superscript | Effects.Subscript);

                        return true;
                    });

                    processors.Add("sl", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument p)
                    {
                        // A negative value switches the paragraph to non-multiple spacing and is
                        // negated on the Tag object itself, so later reads of this Tag see the
                        // positive number. The result is Parameter/240 in multiple mode (\sl360
                        // gives 1.5) or Parameter/50.8 otherwise (\sl-720 gives about 14.17).
                        if (tag.Parameter < 0)
                        {
                            state.LastParagraphDelemitter.Properties.LineSpacingMult = false;
                            tag.Parameter = -tag.Parameter;
                        }

                        state.LastParagraphDelemitter.Properties.LineSpacing = tag.Parameter / 240.0f;
                        
                        if(!state.LastParagraphDelemitter.Properties.LineSpacingMult)
                            state.LastParagraphDelemitter.Properties.LineSpacing = tag.Parameter / 50.8f; 
                        
                        return true;
                    });

                    processors.Add("slmult", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument document)
                    {
                        // Only the flag changes; LineSpacing keeps the divisor that \sl chose, so
                        // the flag in force when \sl ran decides the stored value.
                        state.LastParagraphDelemitter.Properties.LineSpacingMult = tag.Parameter == 1; 
                        return true;
                    });

                    processors.Add("sa", delegate(Node node,Tag tag,RtfDocumentState state,RTFDocument document)
                    {
                        // Uses the same /240 scale as line spacing: \sa120 gives 0.5.
                        state.LastParagraphDelemitter.Properties.SpacingAfter = tag.Parameter / 240.0f;

                        return true;
                    });

                    processors.Add("sb", delegate(Node node, Tag tag, RtfDocumentState state,RTFDocument document)
                    {
                        state.LastParagraphDelemitter.Properties.SpacingBefore = tag.Parameter / 240.0f;

                        return true;
                    });

                    processors.Add("paperw", delegate(Node node, Tag tag, RtfDocumentState state, RTFDocument document)
                    {
                        // Twips to points: \paperw12240 gives 612.0.
                        state.PaperWidth = tag.Parameter / 20.0f;

                        return true;
                    });

                    processors.Add("viewkind", delegate(Node node, Tag tag, RtfDocumentState state, RTFDocument document)
                    {
                        // The parameter text is compared, so only exactly "5" selects ByWindow;
                        // any other value gives ByDocument.
                        string param = tag.StringParameter;
                        if (param == "5")
                            state.WordWrapMode = WordWrapMode.ByWindow;
                        else
                            state.WordWrapMode = WordWrapMode.ByDocument;

                        return true;
                    });

                    processors.Add("qr", delegate(Node node, Tag tag, RtfDocumentState state, RTFDocument document)
                    {
                        // Alignment is written to both the current delimiter and the state; \pard
                        // does not reset the state's copy.
                        state.LastParagraphDelemitter.Properties.HorizontalAlignment = HorizontalAlignment.Right;
                        state.HorizontalAlignment = HorizontalAlignment.Right;

                        return true;
                    });

                    processors.Add("ql", delegate(Node node, Tag tag, RtfDocumentState state, RTFDocument document)
                    {
                        state.LastParagraphDelemitter.Properties.HorizontalAlignment = HorizontalAlignment.Left;
                        state.HorizontalAlignment = HorizontalAlignment.Left;

                        return true;
                    });

                    processors.Add("qc", delegate(Node node, Tag tag, RtfDocumentState state, RTFDocument document)
                    {
                        state.LastParagraphDelemitter.Properties.HorizontalAlignment = HorizontalAlignment.Center;
                        state.HorizontalAlignment = HorizontalAlignment.Center;

                        return true;
                    });

                    processors.Add("qj", delegate(Node node, Tag tag, RtfDocumentState state, RTFDocument document)
                    {
                        state.LastParagraphDelemitter.Properties.HorizontalAlignment = HorizontalAlignment.Justify;
                        state.HorizontalAlignment = HorizontalAlignment.Justify;

                        return true;
                    });

                    // \pnlvl is accepted and changes nothing.
                    processors.Add("pnlvl", delegate(Node node, Tag tag, RtfDocumentState state, RTFDocument document)
                    {
                        return true;
                    });

                    processors.Add("mcttf", delegate(Node node, Tag tag, RtfDocumentState state, RTFDocument document)
                    {
                        // The tag's parameter is not used: the delimiter takes whatever FontType
                        // the state already holds.
                        state.LastParagraphDelemitter.Properties.FontType = state.FontType;
                        return true;
                    });

                    processors.Add("mcfts", delegate(Node node, Tag tag, RtfDocumentState state, RTFDocument document)
                    {
                        // 1 and 2 select the two smaller fraction sizes; any other value resets to
                        // Default.
                        switch (tag.Parameter)
                        {
                            case 1:
                                state.FractionSize = FractionTextSize.Basic;
                                break;
                            case 2:
                                state.FractionSize = FractionTextSize.OneStepLess;
                                break;
                            default:
                                state.FractionSize = FractionTextSize.Default;
                                break;
                        }

                        return true;
                    });
                    processors.Add("mcheader", delegate(Node node, Tag tag, RtfDocumentState state, RTFDocument document)
                    {
                        // Sets the type in both the state and the current delimiter; values other
                        // than 0, 1 and 2 leave both unchanged.
                        switch (tag.Parameter)
                        {
                            case 0:
                                state.ParType = ParagraphType.Regular;
                                state.LastParagraphDelemitter.Properties.Type = ParagraphType.Regular;
                                break;
                            case 1:
                                state.ParType = ParagraphType.Header;
                                state.LastParagraphDelemitter.Properties.Type = ParagraphType.Header;
                                break;
                            case 2:
                                state.ParType = ParagraphType.Footer;
                                state.LastParagraphDelemitter.Properties.Type = ParagraphType.Footer;
                                break;
                        }

                        return true;
                    });
                }
                #endregion
            }
        }
    }
}
