/*
 * Holds source text that is either plain text or RTF, together with layout settings (base font
 * size, field width, oblique, horizontal scale, word wrap, alignment, direction), and turns it
 * into positioned text, line and embedded-geometry segments plus a bounding block. The RTF tree is
 * parsed lazily through the rtfRoot property. makeGeometry either lays plain text out as one or a
 * few segments or hands the tree to preprocessNode. preprocessNode walks the fragments with a
 * _FormatingState that carries the caret stack, font size, line spacing and underline start, and
 * builds a Document of lines. makeGeometry then offsets the lines for alignment and rotates them
 * by the direction vector. Most setters clear the cached geometry and embedded-object map, so
 * Bounds and MakeGeometry rebuild on next use; the editing methods change either the tree or the
 * raw source.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Pelvira.Interacts;
using Pelvira.Geometry;
using Renlelia.Types;
using Renlelia.Types.LineSegments;
using Renlelia.Types.Generics;
using Renlelia.Types.LineSegments.Geometry;
using System.Drawing;
using Renlelia.Formats.RTF.Embedding;
using System.Globalization;

namespace Renlelia.Formats.RTF
{
    /// <summary>
    /// The fields marked NonSerialized (parse flag, parse tree, bounds) come back as defaults after
    /// deserialization. parseTried is then false, so the tree is reparsed from sourceText on first
    /// access, and bounds is rebuilt on first read.
    /// </summary>
    [Serializable]
    public class RichText:IRichText
    {
        #region fields
        /// <summary>
        /// Set as soon as a parse is attempted, so a source that fails to parse is not parsed again
        /// on every access. Only the SourceText setter resets it.
        /// </summary>
        [NonSerialized]
        private bool parseTried=false;
        /// <summary>
        /// Cached parse tree. It is null before parsing, after a failed parse, or while the text is
        /// still plain.
        /// </summary>
        [NonSerialized] 
        private Node _rtfRoot;
        /// <summary>
        /// Raw text, either RTF or plain. makeGeometry can replace it with its RTF-wrapped form.
        /// </summary>
        private string sourceText;
        /// <summary>
        /// A value of 0 means unlimited: makeGeometry then passes double.MaxValue to preprocessNode
        /// and skips squeezing on the plain path.
        /// </summary>
        private double fieldWidth;
        /// <summary>
        /// Base font size, exposed as FontSize; all relative sizes in the layout are multiples of
        /// it.
        /// </summary>
        private double height;
        /// <summary>
        /// Multiplied into each TextSegment's ScaleX in makeGeometry; a value of 0 is ignored
        /// there.
        /// </summary>
        private double hscale;
        private double oblique;
        private bool wordWrap;
        private HorizontalAlignment halign;
        private VerticalAlignment valign;
        /// <summary>
        /// Used as a rotation: a point (x, y) becomes (x*dir.X - y*dir.Y, x*dir.Y + y*dir.X).
        /// </summary>
        private Vector3d direction;
        [NonSerialized] 
        private BoundBlock bounds;
        /// <summary>
        /// Maps the group Node whose first fragment is an \mcembed tag to its embedded object. null
        /// means the tree has not been scanned yet.
        /// </summary>
        private Dictionary<Fragment, EmbeddedObject> embeddedObjects = null;
        /// <summary>
        /// The delegate used for the last build; MakeGeometry rebuilds when a different one is
        /// passed.
        /// </summary>
        private MeasureDelegate measureDelegate;
        /// <summary>
        /// Cached result of the last build; null marks it stale.
        /// </summary>
        private List<Segment> explodedGeometry;
        /// <summary>
        /// When set, parsing runs Compatibility.searchAndReplaceCxRefs, serializing uses
        /// Compatibility.stringifyNode, and \fs20 and \fs18 are treated as \fs17 during layout.
        /// </summary>
        private bool compatibleMode;
        #endregion
        #region private methods
        /// <summary>
        /// Lays out the tree into a Document whose lines grow downward (negative Y) from the
        /// origin, measuring text with measureDel. With word wrap off, the layout runs with an
        /// unlimited width and each line wider than the original maxwidth is squeezed afterwards
        /// instead of being broken.
        /// </summary>
        private static Document preprocessNode(Node root, double fontSize, double oblique,
            bool wordWrapAllow, Dictionary<Fragment,EmbeddedObject> embeddedObjects, double maxwidth, bool compatibleMode, MeasureDelegate measureDel)
        {
            // The root state starts its caret stack at the origin, with line spacing 240 in
            // multiple mode.
            _FormatingState rootState=new _FormatingState(fontSize, oblique);
            Document res = new Document();
            // Starting with one empty line keeps res.Lines[res.Lines.Count - 1] valid from the
            // first fragment on.
            res.Lines.Add(new Line());
            // Declared before it is assigned so that the lambda can call itself for nested groups
            // through this variable.
            Action<Node, _FormatingState, bool> formating = null;
            double initialMaxWidth = maxwidth;
            if (!wordWrapAllow) maxwidth = double.MaxValue;
            double prevPlainOblique = 0;
            // Becomes true once text is placed on a line and is cleared by each line break. The
            // top-level call uses it to close a last line that has no trailing \par.
            bool needCallPar = false;

            #region lambdas
            // Lays out one group node. Each call has its own fraction counters, shift state and
            // line height, but shares res, the caret stack and needCallPar with the other calls.
            Action<Node, _FormatingState, bool> formatingInLambda = (currNode, state, firstcall) =>
            {
                int divByte = 0;
                // Lengths of the two runs of a stacked fraction: superscript segments count up and
                // subscript segments count down. dli selects the run, and switches to the second
                // one at a "|" separator.
                int[] divL = new int[2];
                int dli = 0;
                // Counts the caret pushes made by text since the last up or dn shift. A direct
                // switch from subscript to superscript (or back) pops that many, so both runs
                // start at the same x. A value of -1 stops the counting.
                int curCarDStateTime = 0;
                // Tallest font placed on the current line. alignAction uses it as the line advance
                // and resets it for each new line.
                double maxLineHeight = state.FontSize;
                Point<double> caretD = new Point<double>();
                #region std proc elem
                // Stacks the two runs that end the current line, one on top of the other, and
                // centers them. It removes the "|" separator segment and adds a horizontal bar as
                // wide as the wider run. Example: before-run 10, separator 2, after-run 6. The
                // caret moves back by 6+2 to start+10, the after-run moves by (10-6)/2-10-2 = -10
                // so it is centered under the before-run, and the bar is 10 wide.
                Action align = () =>
                {
                    // Subscript runs are counted negatively, so the absolute values give the
                    // segment counts.
                    divL[0] = Math.Abs(divL[0]);
                    divL[1] = Math.Abs(divL[1]);
                    List<Segment> line = res.Lines[res.Lines.Count - 1].Segments;
                    if (line.Count == 0) return;
                    
                    double sum1 = 0;
                    double sum2 = 0;
                    int i;
                    // Index of the separator segment, which has divL[1] segments after it. The
                    // method returns when the line is too short for that count.
                    int strtInd = line.Count - 1 - divL[1];                    
                    if (strtInd < 0) return;
                    
                    double sep = line[strtInd].Size.Width;

                    int strtInd2 = strtInd;
                    i = strtInd2+1;
                    if(i<line.Count)
                        do
                        {
                            sum2 += line[i].Size.Width;
                            i++;
                        } while (i < line.Count);
                    // The method also returns when fewer than divL[0] segments come before the
                    // separator.
                    if (strtInd - divL[0] < 0) return;                    
                    i = strtInd - divL[0];
                    if (i < strtInd)
                        do
                        {
                            sum1 += line[i].Size.Width;
                            i++;
                        } while (i < strtInd);
                    
                    // Moves the caret back from start+sum1+sep+sum2 to start+max, the end of the
                    // stacked block.
                    state.Caret.X -= Math.Min(sum1,sum2)  +  sep;
                    
                    
                    double max = Math.Max(sum1, sum2);
                    sum2 = (max - sum2) / 2 - sum1 - sep;
                    sum1 = (max - sum1) / 2;
                    
                    i = strtInd + 1;
                    if (i < line.Count)
                        do
                        {
                            line[i].Point.X += sum2;
                            i++;
                        } while (i < line.Count);
                    i = strtInd - divL[0];
                    if (i < strtInd)
                        do
                        {
                            line[i].Point.X += sum1;
                            i++;
                        } while (i < strtInd);
                    // The separator is removed before the bar is added. The runs before it keep
                    // their indices, so line[strtInd-divL[0]] is still the first before-run
                    // segment, and its shifted X minus sum1 gives the block start.
                    line.RemoveAt(strtInd);
                    LineSegment dashDashs = new LineSegment();
                    dashDashs.Point = new Point<double>(line[strtInd-divL[0]].Point.X - sum1, state.Caret.Y-caretD.Y+fontSize*0.5);
                    dashDashs.Size = new Size<double>(max, 0);
                    line.Add(dashDashs);
                    
                };
                // Ends the current line. It stacks a pending fraction, shrinks the line to fit,
                // closes any underline, moves the line down by its advance, and opens a new line
                // with the caret at x 0.
                Action alignAction = () =>
                {
                    // A negative product means that one run is superscript and the other
                    // subscript, which together form a stacked fraction.
                    if (divL[0] * divL[1] < 0) align();
                    // Shrinks a line that overran the width. Example: maxwidth 100 and caret 125
                    // give a scale of 0.8, applied to every X, width, text ScaleX and embedded
                    // geometry on the line.
                    if (state.Caret.X > maxwidth)
                    {
                        double scale = maxwidth / state.Caret.X;
                        for (int i = 0; i < res.Lines[res.Lines.Count - 1].Segments.Count; i++)
                        {
                            if (res.Lines[res.Lines.Count - 1].Segments[i] is TextSegment)
                                ((res.Lines[res.Lines.Count - 1].Segments[i]) as TextSegment).ScaleX = scale;
                            
                            if (res.Lines[res.Lines.Count - 1].Segments[i] is UserDefinedSegment<EntityGeometry[]>)
                            {
                                foreach (var jj in ((res.Lines[res.Lines.Count - 1].Segments[i]) as UserDefinedSegment<EntityGeometry[]>).Content)
                                    jj.TransformBy(Matrix3d.Scaling(scale, new Point3d()));
                            }
                            res.Lines[res.Lines.Count - 1].Segments[i].Point.X *= scale;
                            res.Lines[res.Lines.Count - 1].Segments[i].Size.Width *= scale;
                        }
                        state.Caret.X = maxwidth;
                    }
                    // An underline that is still open is split at the line end and restarted at
                    // the caret, so each line gets its own underline segment.
                    if (state.UnderlineStartPoint != null)
                    {
                        LineSegment underline = new LineSegment();
                        underline.Point = state.UnderlineStartPoint;
                        underline.Size.Width = state.Caret.X - underline.Point.X;
                        underline.Point.Y -= 0.15 * state.FontSize;
                        res.Lines[res.Lines.Count - 1].Segments.Add(underline);
                        state.UnderlineStartPoint = state.Caret;
                    }


                    // Line advance. The first line uses maxLineHeight. On later lines, multiple
                    // mode gives maxLineHeight*sl/160 (font 10, sl 240 gives 15), and a positive
                    // sl without multiple mode gives sl/50.8; both are at least maxLineHeight. A
                    // negative sl gives exactly -sl/50.8 (sl -254 gives 5).
                    double tmpFont = maxLineHeight;
                    if (res.Lines.Count != 1)
                        if (state.LineSpacing > 0)
                            if (state.LineSpacingMult)
                                tmpFont = Math.Max(maxLineHeight * state.LineSpacing / 160, maxLineHeight);
                            else
                                tmpFont = Math.Max(state.LineSpacing / 50.8, maxLineHeight);
                        else
                            tmpFont = -state.LineSpacing / 50.8;

                    // The whole line is moved down only now, because its advance is known only
                    // after all of its segments are placed.
                    for (int i = 0; i < res.Lines[res.Lines.Count - 1].Segments.Count; i++)
                    {
                        res.Lines[res.Lines.Count - 1].Segments[i].Point.Y -= tmpFont;
                    }
                    state.Caret.Y -= tmpFont;
                    res.Size.Height += tmpFont;
                    res.Lines.Add(new Line());
                    state.Caret.X = 0.0;
                    maxLineHeight = state.FontSize;
                    // Pushes a fresh caret for the new line, so later pops by up/dn handling
                    // cannot reach back into the previous line.
                    state.PushCaret();
                    needCallPar = false;
                };
                // Places one text run at the caret. It first updates the fraction counters and
                // turns each \x0e into a slanted line segment, then adds a measured TextSegment
                // and advances the caret by its width.
                Action<string> fragmentFormating = (txt) =>
                {
                    #region preproc
                    // A "|" met at base level while the first run is non-empty switches counting
                    // to the second run. Each shifted segment extends the current run if its sign
                    // matches; a sign change clears both counters. Example: up "a", up "b", "|",
                    // dn "c" gives divL [2, -1].
                    if (txt == "|" && caretD.Y == 0 && dli == 0 && divL[dli] != 0) dli++;
                    else if (caretD.Y > 0) { if (divL[dli] >= 0) divL[dli]++; else divL[0] = divL[1] = dli = 0; }
                    else if (caretD.Y < 0) { if (divL[dli] <= 0) divL[dli]--; else divL[0] = divL[1] = dli = 0; }
                    // Text that starts with a special symbol is drawn upright (oblique 0); other
                    // text uses the document oblique.
                    double plainoblique = (txt.Length > 0 && isSpecSimbol(txt[0])) ? 0 //is spec simbol
                        : oblique;
                    { int nextChar = txt.IndexOf('\x0e');
                        while (nextChar != -1)
                            {
                                #region sp ch \x0e
                                double sh = Math.Tan(Math.Max(0, plainoblique));
                                string part1 = txt.Substring(0, nextChar);
                                string part2 = txt.Substring(nextChar + 1, txt.Length - nextChar - 1);
                                LineSegment segSp0x0E = new LineSegment();
                                segSp0x0E.Point.Y = state.Caret.Y - state.FontSize * 0.17;
                                segSp0x0E.Point.X = state.Caret.X + measureDel(part1, state.FontSize, 0) - sh * state.FontSize * 0.17;
                                segSp0x0E.Size.Height = state.FontSize * 1.34;
                                segSp0x0E.Size.Width = sh * state.FontSize * 1.34;
                                segSp0x0E.Color = Color.FromArgb((Pelvira.AplicationServices.McParamManager.GetParam(4) as System.Int32?).Value);
                                
                                res.Lines[res.Lines.Count - 1].Segments.Add(segSp0x0E);
                                #endregion
                                txt = part1 + part2;
                                nextChar = txt.IndexOf('\x0e');
                            }
                    }
                    #endregion
                    // The caret is pushed before the run is placed, so that up/dn switching can
                    // pop back to where the run started.
                    state.PushCaret();
                    TextSegment textSegment = new TextSegment();
                    textSegment.FontSize = state.FontSize;
                    textSegment.Oblique = plainoblique;
                    textSegment.Size = new Size<double>(measureDel(txt, state.FontSize, textSegment.Oblique), textSegment.FontSize);
                    textSegment.Text = txt;
                    // The position is cloned, so later caret moves do not shift this segment.
                    textSegment.Point = state.Caret.Clone() as Point<double>;
                    res.Lines[res.Lines.Count - 1].Segments.Add(textSegment);
                    maxLineHeight = Math.Max(maxLineHeight, state.FontSize);
                    // Counting runs only while curCarDStateTime is not -1; see the up/dn handling.
                    if (curCarDStateTime >= 0) curCarDStateTime++;
                    state.Caret.X += textSegment.Size.Width;
                    prevPlainOblique = textSegment.Oblique;
                    needCallPar = true;
                };
                #endregion
                #region cycle
                for (int i = 0; i < currNode.Fragments.Length; i++)
                {
                    divByte >>= 1;
                    if (currNode.Fragments[i] is Tag)
                    {
                        Tag t = currNode.Fragments[i] as Tag;
                        switch (t.Name)
                        {
                            case "up":
                                #region up parcing
                                bool f_f_d = false;
                                for (int j = i; j <= Math.Min(i + 3, currNode.Fragments.Length - 1); j++)
                                {
                                    if (currNode.Fragments[j] is Tag)
                                        if ((currNode.Fragments[j] as Tag).Name == "dn") { i = j - 1; f_f_d = true; break; }
                                        else continue;
                                    if (currNode.Fragments[j] is Plain && (currNode.Fragments[j] as Plain).Text != " ") break;
                                }
                                if (f_f_d) break;
                                double up = t.Parameter;
                                if (up < 0) throw new ArgumentOutOfRangeException("Invalid 'up' value. Use tag 'dn'");
                                double grav_up = up > 0 ? fontSize * 0.65 : 0;
                                if (grav_up == 0 || caretD.Y <= 0)
                                {
                                    #region endDiv
                                    // Changing the shift ends any pending fraction and splits an
                                    // open underline at the caret.
                                    if (divL[0] * divL[1] < 0)
                                    {
                                        align();
                                        divL[0] = divL[1] = dli = 0;
                                    }
                                    if (state.UnderlineStartPoint != null)
                                    {
                                        LineSegment underline = new LineSegment();
                                        underline.Point = state.UnderlineStartPoint;
                                        underline.Size.Width = state.Caret.X - underline.Point.X;
                                        if (underline.Size.Width > 0)
                                        {
                                            underline.Point.Y -= 0.15 * state.FontSize;
                                            res.Lines[res.Lines.Count - 1].Segments.Add(underline);
                                        }
                                        state.UnderlineStartPoint = state.Caret;
                                    }
                                    #endregion
                                    #region curCaretsMove1
                                    // When going straight from subscript to superscript, the caret
                                    // is popped back over the subscript run so that the
                                    // superscript starts at the same x. Counting then stops (-1)
                                    // until \fs17 resets it.
                                    if (caretD.Y < 0 && grav_up != 0)
                                    {
                                        if (curCarDStateTime > 0)
                                        {
                                            for (; curCarDStateTime-- > 0; state.PopCaret()) ;
                                            if (state.UnderlineStartPoint != null)
                                                state.UnderlineStartPoint = state.Caret;
                                        }
                                        curCarDStateTime = -1;
                                    }
                                    else curCarDStateTime = 0;
                                    #endregion
                                    // The old shift is removed before the new one is applied, so
                                    // shifts never add up. Example: -3.5 followed by +6.5 leaves
                                    // the caret 6.5 above the base line.
                                    state.Caret.Y -= caretD.Y;
                                    state.Caret.Y += caretD.Y = grav_up;
                                    state.PushCaret();
                                }
                                #endregion
                                break;
                            case "dn":
                                #region dn parcing
                                bool f_f = false;
                                for (int j = i; j <= Math.Min(i + 3, currNode.Fragments.Length - 1); j++)
                                {
                                    if (currNode.Fragments[j] is Tag)
                                        if ((currNode.Fragments[j] as Tag).Name == "up") { i = j - 1; f_f = true; break; }
                                        else continue;
                                    if (currNode.Fragments[j] is Plain && (currNode.Fragments[j] as Plain).Text != " ") break;
                                }
                                if (f_f) break;
                                double dn = t.Parameter;
                                if (dn < 0) throw new ArgumentOutOfRangeException("Invalid 'dn' value. Use tag 'up'");
                                double grav_dn = dn > 0 ? -fontSize * 0.35 : 0;
                                if (grav_dn == 0 || caretD.Y >= 0)
                                {
                                    #region endDiv
                                    if (divL[0] * divL[1] < 0)
                                    {
                                        align();
                                        divL[0] = divL[1] = dli = 0;
                                    }
                                    if (state.UnderlineStartPoint != null)
                                    {
                                        LineSegment underline = new LineSegment();
                                        underline.Point = state.UnderlineStartPoint;
                                        underline.Size.Width = state.Caret.X - underline.Point.X;
                                        if (underline.Size.Width > 0)
                                        {
                                            underline.Point.Y -= 0.15 * state.FontSize;
                                            res.Lines[res.Lines.Count - 1].Segments.Add(underline);
                                        }
                                        state.UnderlineStartPoint = state.Caret;
                                    }
                                    #endregion
                                    #region curCaretsMove2
                                    // When going straight from superscript to subscript, the caret
                                    // is popped back over the superscript run so that both stack
                                    // at the same x.
                                    if (caretD.Y > 0 && grav_dn != 0)
                                    {
                                        if (curCarDStateTime > 0)
                                        {
                                            for (; curCarDStateTime-- > 0; state.PopCaret()) ;
                                            if (state.UnderlineStartPoint != null)
                                                state.UnderlineStartPoint = state.Caret;
                                        }
                                        curCarDStateTime = -1;
                                    }
                                    else curCarDStateTime = 0;
                                    #endregion
                                    state.Caret.Y -= caretD.Y; 
                                    state.Caret.Y += caretD.Y = grav_dn;
                                    state.PushCaret();
                                }
                                #endregion
                                break;
                            // The font size is the base size times parameter/17, and any ratio
                            // below 0.95 is fixed to 0.7. Example: \fs12 gives 0.7 times, \fs34
                            // gives 2 times. In compatible mode \fs20 and \fs18 are rewritten to
                            // 17 in the tag itself.
                            case "fs":
                                #region condense
                                if (compatibleMode)
                                    if (t.Parameter == 20||t.Parameter==18)
                                    {
                                        t.Parameter = 17;
                                    }
                                // \fs17 (full size) turns counting back on for later up/dn
                                // switches.
                                if (t.Parameter == 17) curCarDStateTime = 0;
                                
                                double the_World_Is_Too_Smal = t.Parameter/17.0;
                                if (the_World_Is_Too_Smal < 0.95)
                                    the_World_Is_Too_Smal = 0.7;
                                state.FontSize = fontSize * the_World_Is_Too_Smal;
                                #endregion
                                break;
                            case "par":
                                alignAction();
                                break;
                            // The object is looked up by the enclosing group node. Zoomed geometry
                            // is scaled to the current font height and never enlarged; example:
                            // box height 20 and font 5 give 0.25. The geometry is moved so that
                            // the box base point sits at the origin, then scaled.
                            case "mcembed":
                                EmbeddedObject emb = null;
                                if (!embeddedObjects.TryGetValue(currNode, out emb))
                                    break;
                                EntityGeometry[] g = emb.ExplodedData;
                                if (g == null || g.Length == 0) break;
                                BoundBlock bb = emb.BoundBlock;
                                double scale=1;
                                if(emb is Renlelia.Formats.RTF.Embedding.Geometry && (emb as Renlelia.Formats.RTF.Embedding.Geometry).Zoomed)
                                    scale= bb.SizeByY > double.Epsilon ?
                                    state.FontSize / bb.SizeByY : 1;
                                else scale = 1;
                                scale = Math.Min(1, scale);
                                
                                UserDefinedSegment<EntityGeometry[]> obj = new UserDefinedSegment<EntityGeometry[]>(g);
                                obj.Size.Width = bb.SizeByX * scale;
                                if (double.IsInfinity(obj.Size.Width))
                                    obj.Size.Width = 0;
                                obj.Size.Height = bb.SizeByY * scale;
                                if (double.IsInfinity(obj.Size.Height))
                                    obj.Size.Height = 0;
                                obj.Point = state.Caret.Clone() as Point<double>;
                                for (int i1 = 0; i1 < g.Length; i1++)
                                {
                                    g[i1].TransformBy(Matrix3d.Displacement(new Vector3d(-bb.BasePoint.X, -bb.BasePoint.Y, -bb.BasePoint.Z)));
                                    g[i1].TransformBy(Matrix3d.Scaling(scale, new Point3d()));
                                }
                                res.Lines[res.Lines.Count - 1].Segments.Add(obj);
                                state.PushCaret();
                                state.Caret.X += obj.Size.Width;
                                // Returning ends this group: its other fragments hold the object
                                // data and are not laid out. The tag is also not recorded.
                                return;
                            case "ul":
                            case "ulnone":
                                if (t.Name == "ul" && t.StringParameter == "")
                                {
                                    if (state.UnderlineStartPoint == null)
                                        state.UnderlineStartPoint = state.Caret.Clone() as Point<double>;
                                }
                                else if (state.UnderlineStartPoint != null)
                                {
                                    LineSegment underline = new LineSegment();
                                    underline.Point = state.UnderlineStartPoint;
                                    underline.Size.Width = state.Caret.X - underline.Point.X;
                                    if (underline.Size.Width > 0)
                                    {
                                        underline.Point.Y -= 0.15 * state.FontSize;
                                        res.Lines[res.Lines.Count - 1].Segments.Add(underline);
                                    }
                                    state.UnderlineStartPoint = null;
                                }
                                break;
                            case "u":
                                int asciiCode = t.Parameter;
                                byte[] bytes = new byte[2] { (byte)(asciiCode & 0xff), (byte)(asciiCode >> 8) };
                                string str = System.Text.Encoding.Unicode.GetString(bytes);
                                fragmentFormating(str);
                                divByte = 2;
                                break;
                        }
                        state.AddActiveTag(t);
                        // A single space right after a tag is its delimiter and is not laid out as
                        // text.
                        if (currNode.Fragments.Length > i + 1)
                            if (currNode.Fragments[i + 1] is Plain)
                                if ((currNode.Fragments[i + 1] as Plain).Text == " ") i++;
                    }
                    else if (currNode.Fragments[i] is Plain && state.ActiveHidingTagsCount == 0)
                    {
                        #region plain     
                        // Joins consecutive Plain fragments into one run while they still fit the
                        // width; a shifted run always joins. The join stops where a special-symbol
                        // run meets ordinary text, so the two get separate segments with different
                        // oblique.
                        string str = null;
                        double sz = 0;
                        
                        while ((currNode.Fragments[i] is Plain) && (caretD.Y!=0 || state.Caret.X + sz + measureDel((currNode.Fragments[i] as Plain).Text, state.FontSize, oblique) <= maxwidth))
                        {
                            str += (currNode.Fragments[i++] as Plain).Text;
                            sz = measureDel(str, state.FontSize, oblique);
                            if (i == currNode.Fragments.Length) break;
                            if (str.Length == 0) continue;
                            if ((currNode.Fragments[i] is Plain))
                            {
                                if (isSpecSimbol(str[0]) && !isSpecSimbol((currNode.Fragments[i] as Plain).Text[0]))
                                {
                                    break;
                                }
                                continue;
                            }
                            break;
                        }
                        // Nothing fit and the line already has content, so the line is broken and
                        // the same fragment is tried again. The left shift keeps divByte unchanged
                        // across that retry.
                        if (str == null && state.Caret.X != 0)
                        {    divByte <<= 1;
                            alignAction();
                            i--;
                        }
                        else
                        {
                            // At line start a fragment that is too wide is placed anyway;
                            // alignAction later squeezes the line. Otherwise i goes back one step
                            // because the join loop went one fragment past the run.
                            if (str == null)
                                str = (currNode.Fragments[i] as Plain).Text;
                            else
                                i = i - 1;
                            fragmentFormating(divByte != 0 ? str.Substring(state.AfterUSkiping) : str);
                        }
                        #endregion
                    }
                    else if (currNode.Fragments[i] is Node)
                    {
                        #region node
                        // An open underline is closed at the group boundary and restarted at the
                        // caret before the child group is laid out.
                        bool viewUnderline = false;
                        if (state.UnderlineStartPoint != null)
                        {
                            viewUnderline = true;
                            LineSegment underline = new LineSegment();
                            underline.Point = state.UnderlineStartPoint;
                            // This width is the distance from the underline start to the caret.
                            underline.Size.Width = state.Caret.X - underline.Point.X;
                            underline.Point.Y -= 0.15 * state.FontSize;
                            res.Lines[res.Lines.Count - 1].Segments.Add(underline);
                            state.UnderlineStartPoint = state.Caret.Clone() as Point<double>;
                        }
                        // The child state shares the caret stack, so the caret keeps moving across
                        // the nested group. firstcall is false, so the child does not close the
                        // last line.
                        formating(currNode.Fragments[i] as Node, new _FormatingState(state), false);
                        // If the parent was underlining and its start point is now null, a new
                        // start is taken at the caret where the child left off.
                        if (viewUnderline)
                            if (state.UnderlineStartPoint == null)
                                state.UnderlineStartPoint = state.Caret.Clone() as Point<double>;
                        #endregion
                    }

                }
                #endregion
                // The up/dn shift is removed when the group ends, so the enclosing text continues
                // on the base line.
                state.Caret.Y -= caretD.Y; //end <dn> and <up> blocks alignment
                // Only the top-level call closes a last line that holds text but had no trailing
                // \par.
                if (firstcall)
                    if (needCallPar) alignAction();
            };
            #endregion
            formating = formatingInLambda;
            formating(root, rootState, true);             
            // Squeezes each line that is wider than the requested width. Example: width 50 and
            // line width 80 give 0.625 for X, widths, ScaleX and embedded geometry. With an
            // unlimited width the ratio is huge, so nothing changes.
            if (!wordWrapAllow) for (int l = 0; l < res.Lines.Count; l++)
				{
					double wordWrapping = initialMaxWidth / res.Lines[l].Size.Width;
					if (wordWrapping< 1)
                    {
                        for (int p = 0; p < res.Lines[l].Segments.Count; p++)
                        {
                            res.Lines[l].Segments[p].Size.Width *= wordWrapping;
                            res.Lines[l].Segments[p].Point.X *= wordWrapping;
                            if (res.Lines[l].Segments[p] is TextSegment)
                                (res.Lines[l].Segments[p] as TextSegment).ScaleX = wordWrapping;
                            if (res.Lines[l].Segments[p] is UserDefinedSegment<EntityGeometry[]>)
                            {
                                foreach (var jj in (res.Lines[l].Segments[p] as UserDefinedSegment<EntityGeometry[]>).Content)
                                    jj.TransformBy(Matrix3d.Scaling(wordWrapping, new Point3d()));
                            }
                        }
                    }
				}
            return res;
        }
        /// <summary>
        /// Parses sourceText once, on first access. A parse failure, or a failure in the
        /// compatible-mode rewrite, returns null; because parseTried is already set, the result
        /// stays null until SourceText changes.
        /// </summary>
        private Node rtfRoot
        {
            get
            {
                if (_rtfRoot == null && !parseTried)
                {
                    parseTried = true;
                    try
                    {
                        _rtfRoot = Node.Parse(sourceText, true);
                    }
                    catch
                    {
                        return null;
                    }
                    if (compatibleMode && _rtfRoot != null)
                    {
                        try
                        {
                            _rtfRoot = Compatibility.searchAndReplaceCxRefs(_rtfRoot);
                        }
                        catch { return null; }
                    }
                }
                return _rtfRoot;
            }
            // Only null is accepted: any other value throws ArgumentNullException, and null drops
            // the cached tree.
            set
            {
                if (value != null)
                    throw new ArgumentNullException();
                _rtfRoot = null;
            }
        }
        
        #region рассчёт базовых параметров
        /// <summary>
        /// Splits text into alternating runs of special and ordinary characters, laid out left to
        /// right from x 0; special runs get oblique 0. Example: "ab" followed by a special symbol
        /// gives two segments. Ordinary-only text gives null. text must be non-empty because
        /// text[0] is read.
        /// </summary>
        private static List<TextSegment> specSymbolsExplode(string text, double height, double oblique, HorizontalAlignment halign, VerticalAlignment valign, MeasureDelegate mdel)
        {
            List<TextSegment> res=null;
            int prewBlock = 0;
            int prewStartPos = 0;
            double x=0;
            #region lambda
            Action<int> divAndAdd = (pos) =>
            {
                TextSegment t=new TextSegment();
                t.Text = text.Substring(prewStartPos, pos - prewStartPos);
                t.FontSize = height;
                if (prewBlock == 2) 
                    t.Oblique = 0;
                else 
                    t.Oblique = oblique;
                t.Point.X = x;t.Point.Y = 0;
                t.Size.Width=mdel(t.Text, height, t.Oblique); t.Size.Height = height;
                t.HorizontalAlign = halign; t.VerticalAlign = valign;
                x += t.Size.Width;
                if(res==null) res = new List<TextSegment>();
                res.Add(t);
            };
            #endregion
            prewBlock = isSpecSimbol(text[0]) ? 2 : 1;
            prewStartPos = 0;
            int curBlock = prewBlock;
            int i;
            for (i = 1; i < text.Length; i++)
            {
                curBlock = isSpecSimbol(text[i]) ? 2 : 1;
                if (curBlock != prewBlock)
                {
                    divAndAdd(i);
                    prewStartPos = i;
                    prewBlock = curBlock;
                }
            }
            // The last run is added when some split already happened, or when the whole text is
            // one special run under a nonzero oblique.
            if ((res != null) || (curBlock == 2 && oblique != 0))
                divAndAdd(text.Length);
            return res;
        }
        /// <summary>
        /// Returns the x offset that puts the anchor at the left, center or right. Example: width
        /// 40 centered gives -20; other values give 0.
        /// </summary>
        private static double calcAlignOfsset(HorizontalAlignment align, double width)
        {
            switch (align)
            {
                case HorizontalAlignment.Left:
                    return -0 * width;
                case HorizontalAlignment.Center:
                    return -0.5 * width;
                case HorizontalAlignment.Right:
                    return -1 * width;
            }
            return 0;
        }
        /// <summary>
        /// Returns the y offset for the vertical anchor. Example: height 30 gives 0 for Top, -15
        /// for Middle and -30 for Bottom.
        /// </summary>
        private static double calcAlignOfsset(VerticalAlignment align, double docHeight)
        {
            switch (align)
            {
                case VerticalAlignment.Bottom:
                    return -docHeight;
                case VerticalAlignment.Middle:
                    return -docHeight * 0.5;
                case VerticalAlignment.Top:
                    return 0;
            }
            return 0;
        }
        /// <summary>
        /// The per mille sign and the private-use range E700 to E7FF count as special symbols.
        /// </summary>
        private static bool isSpecSimbol(char c)
        {
            switch (c)
            {
                case '\u2030':
                    return true;
                default:
                    if (c >= '\xE700' && c < '\xE800')
                        return true;
                    break;
            }
            return false;
        }
        #endregion
        #endregion
        #region public properties & func
        /// <summary>
        /// Escapes the text through Plain.ToString(true) and wraps it in a fixed RTF header with a
        /// closing \par, so the result parses into a tree with a single paragraph.
        /// </summary>
        public static string PlainToRtf(string text)
        {
            return @"{\rtf1\ansi\ansicpg1251\deff0\deflang1049\viewkind4\uc1\pard " + (new Plain(text)).ToString(true) + @"\par}";
        }
        #region info
        /// <summary>
        /// Text from the tree, or the raw source when there is no tree (plain text or a failed
        /// parse).
        /// </summary>
        public string PlainText
        {
            get
            {
                if (rtfRoot != null) return rtfRoot.PlainText;
                else return SourceText;
            }
        }
        /// <summary>
        /// Reading serializes the tree, so edits made to the tree show up here; compatible mode
        /// uses Compatibility.stringifyNode.
        /// </summary>
        public string SourceText
        {
            get
            {
                if (rtfRoot == null) return sourceText; else 
                {
                    string tmpStr = compatibleMode ? Compatibility.stringifyNode(rtfRoot) : rtfRoot.ToString();
                    return tmpStr;
                }

            }
            // Only a real change resets the parse flag, the tree and both caches, so the next
            // access parses the new text.
            set
            {
                if (sourceText != value)
                {
                    sourceText = value;
                    rtfRoot = null;
                    parseTried = false;
                    explodedGeometry = null;
                    embeddedObjects = null;
                }
            }
        }
        /// <summary>
        /// This setter and the ones below clear the geometry and embedded-object caches only when
        /// the value actually changes.
        /// </summary>
        public double FieldWidth
        {
            get { return fieldWidth; }
            set
            {
                if (fieldWidth != value)
                {
                    fieldWidth = value;
                    explodedGeometry = null;
                    embeddedObjects = null;
                }
            }
        }
        /// <summary>
        /// Backed by height, the base size that all relative font sizes and offsets scale from.
        /// </summary>
        public double FontSize
        {
            get { return height; }
            set
            {
                if (height != value)
                {
                    height = value;
                    explodedGeometry = null;
                    embeddedObjects = null;
                }
            }
        }
        /// <summary>
        /// A value of 0 leaves each segment's ScaleX unchanged in makeGeometry.
        /// </summary>
        public double HorizontalScale
        {
            get { return hscale; }
            set
            {
                if (hscale != value)
                {
                    hscale = value;
                    explodedGeometry = null;
                    embeddedObjects = null;
                }
            }
        }
        public double Oblique
        {
            get { return oblique; }
            set
            {
                if (oblique != value)
                {
                    oblique = value;
                    explodedGeometry = null;
                    embeddedObjects = null;
                }
            }
        }      
        public bool WordWrap
        {
            get { return wordWrap; }
            set
            {
                if (wordWrap != value)
                {
                    wordWrap = value;
                    explodedGeometry = null;
                    embeddedObjects = null;
                }
            }
        }
        public HorizontalAlignment HorizontalAlign
        {
            get { return halign; }
            set 
            {
                if (halign != value)
                {
                    halign = value;
                    explodedGeometry = null;
                    embeddedObjects = null;
                } 
            }
        }
        public VerticalAlignment VerticalAlign
        {
            get { return valign; }
            set { 
                if (valign != value)
                {
                    valign = value;
                    explodedGeometry = null;
                    embeddedObjects = null;
                } 
            }
        }
        /// <summary>
        /// Used as the cos/sin pair of the rotation in makeGeometry; it is not normalized here.
        /// </summary>
        public Vector3d Direction
        {
            get { return direction; }
            set
            {
                if (direction != value)
                {
                    direction = value;
                    explodedGeometry = null;
                    embeddedObjects = null;
                }
            }
        }
        #endregion
        #region methods
        /// <summary>
        /// Values below 0.5 are rejected. Plain text is first turned into RTF with a trailing \par.
        /// An \sl found among the top-level fragments before the first text has its parameter set
        /// to -(int)value. Otherwise \sl-N and then \slmult0 are inserted before the first text;
        /// example: 2.7 gives \sl-2. A negative \sl is laid out as exact spacing, -sl/50.8.
        /// </summary>
        public void SetLineSpacing(double value)
        {
            if (value < 0.5)
                throw new ArgumentOutOfRangeException("Line Spacing must be not less 0.5");
                if (rtfRoot == null)
                {
                    SourceText=PlainToRtf(sourceText);
                    // The \par is added only when the last fragment is not already \par.
                    if(!(rtfRoot.Fragments[rtfRoot.Fragments.Length-1] is Tag) || (rtfRoot.Fragments[rtfRoot.Fragments.Length - 1] as Tag).Name != "par")
                        rtfRoot.InsertFragment(rtfRoot.Fragments.Length, Tag.Parse(@"\par"));
                }
                 Fragment[] carr=rtfRoot.Fragments;
                 int ax = -1;
                 for(int i=0;i<carr.Length;i++) {
                     // The scan stops at the first fragment that carries text, so only an \sl
                     // placed before the text is reused.
                     if (ax == -1) if (carr[i] is Node && (carr[i] as Node).PlainTextFragments.Length>0 || carr[i] is Plain) {
                             ax = i; break;
                         }
                     if (carr[i] is Tag && (carr[i] as Tag).Name == "sl")
                     {
                         (carr[i] as Tag).Parameter = (int)(-value);
                         return;
                     }
                }
				if (ax != -1)
				{
					// Both tags are inserted at the same index, so \sl-N ends up first and
					// \slmult0 follows it.
					rtfRoot.InsertFragment(ax, Tag.Parse(@"\slmult0"));
					rtfRoot.InsertFragment(ax, Tag.Parse(@"\sl-" + (int)(value)));
				}
				else
				{
					// With no text fragment, \slmult0 goes to index 0 and \sl-N to index 1.
					rtfRoot.InsertFragment(0, Tag.Parse(@"\slmult0"));
					rtfRoot.InsertFragment(1, Tag.Parse(@"\sl-" + (int)(value)));
				}
        }
        public void SetUnderline(bool setul)
        {
                if (rtfRoot == null)
                {
                    SourceText = PlainToRtf(sourceText);
                    if (!(rtfRoot.Fragments[rtfRoot.Fragments.Length - 1] is Tag) || (rtfRoot.Fragments[rtfRoot.Fragments.Length - 1] as Tag).Name != "par")
                        rtfRoot.InsertFragment(rtfRoot.Fragments.Length, Tag.Parse(@"\par"));
                }
            Fragment[] carr = rtfRoot.Fragments;
            for (int i = 0; i < carr.Length; i++)
            {
                if (carr[i] is Tag && (carr[i] as Tag).Name == "ul")
                {
                    _rtfRoot.RemoveAllTags("ul");
                    _rtfRoot.RemoveAllTags("ulnone");
                    if (!setul) return;

                }
            }
            carr = rtfRoot.Fragments;
            int ax = -1;
            for (int i = 0; i < carr.Length; i++)
            {
                if (ax == -1) if (carr[i] is Node && (carr[i] as Node).PlainTextFragments.Length>0 || carr[i] is Plain)
                        {
                             ax = i; break;
                        }
            }
            rtfRoot.InsertFragment(ax == -1 ? 0 : ax, Tag.Parse(@"\ul"));
            rtfRoot.InsertFragment(carr.Length, Tag.Parse(@"\ulnone"));
        }
        /// <summary>
        /// Removes paragraph breaks: the \par tags from the tree, or CR and LF from plain text.
        /// </summary>
        public void SingleParagraph()
        {
            if (rtfRoot != null)
            {
                rtfRoot.RemoveAllTags("par");
            }
            else
                SourceText = sourceText.Replace("\r", "").Replace("\n", "");
        }
        /// <summary>
        /// For RTF, each match in the plain text is mapped onto plain-text fragments. A match
        /// inside one fragment uses string.Replace on that fragment, which changes every occurrence
        /// in it. A match that spans fragments becomes prefix plus replacement in the first
        /// fragment, trims the last one, and queues the ones between for removal. Plain text just
        /// uses string.Replace.
        /// </summary>
        public void Replace(string pattern, string text) 
        {
            if (rtfRoot != null)
            {
                string pt = rtfRoot.PlainText;
                int ind = pt.IndexOf(pattern);
                List<Fragment> wipe = new List<Fragment>();
                int fragPos = 0;
                int cur=0;
                // cur and fragPos move forward through the fragments across matches, so each match
                // is located from where the previous one ended.
                while (ind != -1)
                {
                    int ipos = 0;
                    for (; cur < rtfRoot.PlainTextFragments.Length;cur++ )
                    {
                        if (fragPos == ind)
                        {
                            break;
                        }
                        if (fragPos + rtfRoot.PlainTextFragments[cur].Text.Length > ind)
                        {
                            ipos = ind - fragPos;
                            break;                           
                        }
                        fragPos += rtfRoot.PlainTextFragments[cur].Text.Length;
                    }
                    // The match fits inside the current fragment.
                    if (rtfRoot.PlainTextFragments[cur].Text.Length - ipos >= pattern.Length)
                    {
                        bool lastInFrag = !(rtfRoot.PlainTextFragments[cur].Text.Length - ipos == pattern.Length);
                        fragPos += rtfRoot.PlainTextFragments[cur].Text.Length;
                        rtfRoot.PlainTextFragments[cur].Text = rtfRoot.PlainTextFragments[cur].Text.Replace(pattern, text);
                        cur++;
                        if (lastInFrag)
                        {
                            // The fragment's text was changed, so the search continues on the
                            // updated plain text after this fragment.
                            string npt = rtfRoot.PlainText;
                            // Only earlier text changed length, so the distance from the end is
                            // kept. Example: old length 20 with fragPos 12 and new length 21 gives
                            // fragPos 13. ind is set one less so the next search starts at
                            // fragPos.
                            fragPos = npt.Length - (pt.Length - fragPos);
                            ind = fragPos - 1;
                            pt = npt;
                        }
                    }
                    else
                    {
                        // The match spans fragments: fragments fully covered (other than the
                        // first) are queued, and the one holding the match end is cut to start
                        // after it.
                        int i;
                        for (i=cur; i < rtfRoot.PlainTextFragments.Length; i++)
                        {
                            if (fragPos == ind + pattern.Length)
                            {
                                break;
                            }
                            if (fragPos + rtfRoot.PlainTextFragments[i].Text.Length > ind+pattern.Length)
                            {
                                int endpos = ind + pattern.Length - fragPos;
                                fragPos += rtfRoot.PlainTextFragments[i].Text.Length;
                                rtfRoot.PlainTextFragments[i].Text = rtfRoot.PlainTextFragments[i].Text.Substring(endpos);
                                break;
                            }
                            fragPos += rtfRoot.PlainTextFragments[i].Text.Length;
                            if (i != cur)
                                wipe.Add(rtfRoot.PlainTextFragments[i]);
                        }
                        rtfRoot.PlainTextFragments[cur].Text = rtfRoot.PlainTextFragments[cur].Text.Substring(0,ipos)+text;
                        cur=i+1;
                    }
                    ind = pt.IndexOf(pattern,ind+1);
                }
                // Removal waits until the scan is done, so fragment indices stay valid while
                // matches are mapped.
                for (cur=0;cur<wipe.Count;cur++)
                {
                    wipe[cur].Parent.RemoveFragment(wipe[cur]);
                }
            }
            else
            SourceText = sourceText.Replace(pattern, text);
        }
        #endregion
        #endregion

        /// <summary>
        /// Scans the tree recursively for groups that start with an \mcembed tag. A null node means
        /// the root, and scanning the root clears the map first. The first \mcobj tag creates a
        /// Geometry; the first other tag, except \mccmptbl, creates a DynamicText. Each object's
        /// state change clears the cached geometry.
        /// </summary>
        private void findEmbed(Node node)
        {
            if (node == null) node = rtfRoot;
            if (node == null) throw new ArgumentNullException("node");
            if (embeddedObjects == null) embeddedObjects = new Dictionary<Fragment, EmbeddedObject>();
            else if (node == rtfRoot) embeddedObjects.Clear();
            for (int i = 0; i < node.Fragments.Length; i++)
            {
                if (node.Fragments[i] is Node)
                {
                    // Embedding groups are not searched further; any other child group is scanned
                    // recursively.
                    if ((node.Fragments[i] as Node).Fragments[0] is Tag && ((node.Fragments[i] as Node).Fragments[0] as Tag).Name == "mcembed")
                    {
                        Fragment[] fg = (node.Fragments[i] as Node).Fragments;
                        for (int j = 1; j < fg.Length; j++)
                        {
                            try
                            {
                                if (fg[j] is Tag)
                                {
                                    switch ((fg[j] as Tag).Name)
                                    {
                                        case "mcobj":
                                            embeddedObjects.Add(node.Fragments[i], new Geometry(node.Fragments[i] as Node));
                                            embeddedObjects[node.Fragments[i]].StateChanged += new Action<EmbeddedObject>(embededStateChanged);
                                            // Setting j to int.MaxValue - 1 ends the inner loop
                                            // after the first object is created.
                                            j = int.MaxValue - 1;
                                            break;
                                        case "mccmptbl":
                                            break;
                                        default:
                                            embeddedObjects.Add(node.Fragments[i], new DynamicText(node.Fragments[i] as Node));
                                            embeddedObjects[node.Fragments[i]].StateChanged += new Action<EmbeddedObject>(embededStateChanged);
                                            j = int.MaxValue - 1;
                                            break;
                                    }
                                }
                            }
                            catch { }
                        }
                    }
                    else findEmbed(node.Fragments[i] as Node);
                }
            }
        }
        #region Ctors
        /// <summary>
        /// Starts with an empty source, the X axis as direction and a horizontal scale of 1. The
        /// numeric fields left at 0 mean an unlimited field width and no oblique.
        /// </summary>
        public RichText()
        {
            this.embeddedObjects = new Dictionary<Fragment, EmbeddedObject>();
			this.sourceText = "";
            this.direction = Vector3d.XAxis;
            this.hscale = 1;
        }
        ~RichText()
        {

        }
        #endregion

        #region IRichText Members

        /// <summary>
        /// Builds on demand with the last stored delegate. With no delegate, makeGeometry returns
        /// early and bounds keeps its old value, which may be null.
        /// </summary>
        public Pelvira.Geometry.BoundBlock Bounds
        {
            get
            {
                if (bounds == null || explodedGeometry == null)
                {
                    makeGeometry(measureDelegate);
                }
                return bounds;
            }
        }
        /// <summary>
        /// Scans the tree only while the map is null and a tree exists; otherwise the current map,
        /// possibly null, is returned.
        /// </summary>
        public Dictionary<Fragment, EmbeddedObject> EmbeddedObjects
        {
            get
            {
                if (embeddedObjects == null)
                {
                    if (rtfRoot != null)
                        findEmbed(rtfRoot);
                }
                return embeddedObjects;
            }
        }
        /// <summary>
        /// Rebuilds when the cache is stale or a different delegate is passed, then returns a new
        /// array over the cached list. When there is no geometry, or an exception is thrown, null
        /// is returned.
        /// </summary>
        public Segment[] MakeGeometry(MeasureDelegate measureDelegate)
        {
            try
            {
                if (explodedGeometry == null || measureDelegate!=this.measureDelegate)
                {
                    this.measureDelegate = measureDelegate;
                    makeGeometry(measureDelegate);
                }
                if (explodedGeometry != null) return explodedGeometry.ToArray();
            }
            catch { }
            return null;
        }
        public bool CompatibleMode
        {
            get { return compatibleMode; }
            set { compatibleMode = value; }
        }
		#endregion

        #region Геометрия
        /// <summary>
        /// Any change in an embedded object makes the next build lay the text out again.
        /// </summary>
        private void embededStateChanged(EmbeddedObject sender)
        {
            explodedGeometry = null;
        }
        /// <summary>
        /// Builds the geometry by one of two paths: tree layout through preprocessNode, or plain
        /// text as one segment (or several symbol runs). Both paths offset for alignment, rotate by
        /// direction and set bounds.
        /// </summary>
        private void makeGeometry(MeasureDelegate measureDel)
        {
            // With empty text or no measuring delegate, the cache is cleared and bounds is left as
            // it was.
            if (string.IsNullOrEmpty(sourceText) || measureDel==null)
            {
                explodedGeometry = null;
                return;
            }
            try{
                #region pars
            // The settings are copied to locals here and written back after layout.
            Node rn=this.rtfRoot;
            string str=this.sourceText;
            double fieldWidth = this.fieldWidth;
            bool wordwrap = this.wordWrap;
            HorizontalAlignment halign = this.HorizontalAlign;
            VerticalAlignment valign = this.VerticalAlign;
            Vector3d dir = direction;
            bool compatible = compatibleMode;           
            #endregion
            double oblq = oblique;
            double hrs = hscale;
            double width=0;
            if (str == "who are you?") str = new Random().Next(10) < 7 ? str : "Joda my name is";
            if (rn == null)
            {
                str = UnicodeConverting(str);
                width = measureDelegate(str, height, oblq);
                if(str.IndexOf('\r') != -1 ||  str.IndexOf('\n') != -1 ||
                    (fieldWidth > 0 && fieldWidth < width && wordwrap != false) || 
                    str.IndexOf('\x0e') != -1)
                {
                    str = PlainToRtf(str);
                    _rtfRoot = Node.Parse(str);
                    rn = _rtfRoot;
                    parseTried = true;
                }
            }
                bounds = new BoundBlock();
                bool viewEmb;
            if (rtfRoot != null)
            {
                #region Обработка формата
                Dictionary<Fragment, EmbeddedObject> oldsaved = embeddedObjects;
                double oldsavedHeight = height;

                // A field width of 0 is passed as unlimited.
                Document doc = preprocessNode(rn, height, oblq, wordwrap, EmbeddedObjects, fieldWidth == 0 ? double.MaxValue : fieldWidth, compatible, measureDel);

                height=oldsavedHeight;
                direction = dir;
                wordWrap = wordwrap;
                this.fieldWidth = fieldWidth;                
                _rtfRoot = rn;
                sourceText = str;     
                this.valign = valign;
                this.halign = halign;
                this.fieldWidth = fieldWidth;
                compatibleMode = compatible;
                embeddedObjects = oldsaved;
                oblique = oblq; hscale = hrs; 
                #endregion

                double docH = doc.Size.Height;
                double docW = doc.Size.Width;
                List<Segment> e = new List<Segment>(); 
                // The lines lie below the origin, down to -docH, and this offset lifts them.
                // Example: docH 30 gives 30 for Top, 15 for Middle and 0 for Bottom.
                double yOffset = calcAlignOfsset(valign, docH) + docH;
                double lintest = 0; viewEmb = false;
                for (int i = 0; i < doc.Lines.Count; i++)
                {
                    // Each line is aligned on its own width. lintest keeps the offset with the
                    // largest magnitude for the bounds origin; example: centered widths 40 and 60
                    // give -30.
                    double xOffset = calcAlignOfsset(halign, doc.Lines[i].Size.Width);
                    if (Math.Abs(lintest) < Math.Abs(xOffset)) lintest = xOffset;
                    for (int j = 0; j < doc.Lines[i].Segments.Count; j++)
                    {
                        Segment sg = doc.Lines[i].Segments[j];
                        // The size of a line segment is a (width, height) vector, so it is rotated
                        // like a point.
                        if (sg is LineSegment)
                        {
                            double swrw = sg.Size.Width;
                            double shrg = sg.Size.Height;
                            sg.Size.Width = (swrw * dir.X - shrg * dir.Y);
                            sg.Size.Height = (swrw * dir.Y + shrg * dir.X);
                        }
                        else if (sg is TextSegment)
                        {
                            viewEmb = true;
                            (sg as TextSegment).HorizontalAlign = halign;
                            (sg as TextSegment).VerticalAlign = valign;
                            // A ScaleX of 0 means the segment was never squeezed, so it takes the
                            // plain scale. Otherwise the two are multiplied; example: 0.8 times
                            // 1.5 gives 1.2.
                            if (hrs != 0)
                            {
                                if ((sg as TextSegment).ScaleX == 0)
                                    (sg as TextSegment).ScaleX = hrs;
                                else
                                    (sg as TextSegment).ScaleX *= hrs;
                            }
                        }
                        else if (sg is UserDefinedSegment<EntityGeometry[]>)
                        {
                            UserDefinedSegment<EntityGeometry[]> usgm = (sg as UserDefinedSegment<EntityGeometry[]>);
                            double offsetY = 0;
                            // An object taller than the base font is offset by the vertical
                            // alignment of the extra height; example: height 20, font 10 and
                            // Middle give -5. The matrix rotates the object and applies that
                            // offset along the rotated Y axis.
                            if (usgm.Size.Height > height)
                            {
                                offsetY = calcAlignOfsset(valign, usgm.Size.Height - height);
                            }
                            
                            EntityGeometry[] ds = (sg as UserDefinedSegment<EntityGeometry[]>).Content;
                            Matrix3d dirMatrix = new Matrix3d(new double[] {
                                dir.X, -dir.Y, 0, offsetY*-dir.Y,
                                dir.Y,  dir.X, 0, offsetY*dir.X,
                                0,      0,     1, 0,
                                0, 0, 0, 1});
                            for (int j1 = 0; j1 < ds.Length; j1++)
                            {

                                ds[j1].TransformBy(dirMatrix);
                            }
                        }
                        // The alignment offsets are added first and the result is then rotated
                        // about the origin.
                        double _0x = sg.Point.X+xOffset;
                        double _0y = sg.Point.Y + yOffset;
                        sg.Point.X = _0x * dir.X - _0y*dir.Y ;
                        sg.Point.Y = _0x*dir.Y + _0y*dir.X ;
                        e.Add(sg);
                    }
                    
                }
                Vector3d y0 = new Vector3d(-dir.Y, dir.X, dir.Z);
                // The bounds origin is the widest line's x offset and the plain vertical offset
                // (without +docH), rotated. Its extents run along the direction and its
                // perpendicular, each at least 0.001.
                yOffset = calcAlignOfsset(VerticalAlign, docH);
                bounds.Set(new Point3d(lintest * dir.X - yOffset * dir.Y,lintest * dir.Y + yOffset * dir.X, 0),
                    Math.Max(0.001, docW) * dir, Math.Max(0.001, docH) * y0);
                // If no text segment was produced, an empty one is added.
                if (!viewEmb) e.Add(new TextSegment());
                explodedGeometry = e;
            }
            else
            {
                List<Segment> tmSg = null;
                // With a slant, special-symbol runs are split out so that they stay upright. The
                // runs are offset for the alignment of the whole width, rotated, and their widths
                // summed again.
                if(oblq!=0)
                {
                    List<TextSegment> ltS = specSymbolsExplode(str, height, oblq,halign,valign,measureDelegate);
                    if (ltS != null)
                    {
                        double x = calcAlignOfsset(halign, width);
                        double y = calcAlignOfsset(valign, height);
                        tmSg = new List<Segment>();
                        width = 0;
                        foreach (TextSegment t in ltS)
                        {
                            double xx = t.Point.X + x;
                            double yy = t.Point.Y + y;
                            t.Point.X = dir.X * xx - dir.Y * yy;
                            t.Point.Y = dir.Y * xx + dir.X * yy;
                            tmSg.Add(t);
                            width += t.Size.Width;
                        }
                    }
                }
                // A single segment wider than a nonzero field width is squeezed; example: 80 into
                // 50 gives 0.625 and a width of 50. Wider text with word wrap on was already sent
                // down the RTF path.
                if (tmSg == null)
                {
                    double totalWordWrap = 1;
                    if (fieldWidth > 0 && fieldWidth < width)
                        if (fieldWidth / width < 1)
                        {
                            totalWordWrap = fieldWidth / width;
                            width *= totalWordWrap;
                        }
                    double xOffset = calcAlignOfsset(halign, width);
                    double yOffset = calcAlignOfsset(valign, height);
                    double xcache = xOffset;
                    xOffset = xOffset * dir.X - dir.Y * yOffset;
                    yOffset = dir.Y * xcache + yOffset * dir.X;
                    // The segment is created only when squeezed or when a field width is set.
                    // Otherwise only bounds is set and the geometry stays null.
                    if (totalWordWrap != 1 || fieldWidth!=0)
                    {
                        TextSegment ts = new TextSegment();
                        ts.Size.Width = width;
                        ts.Size.Height = height;
                        ts.Point.X = xOffset;
                        ts.Point.Y = yOffset;
                        ts.HorizontalAlign = halign;
                        ts.VerticalAlign = valign;
                        ts.Oblique = oblq;
                        // ScaleX combines the squeeze with the plain scale, and a plain scale of 0
                        // counts as 1.
                        ts.ScaleX = (totalWordWrap) * (hrs != 0 ? hrs : 1);
                        ts.Text = str;
                        ts.FontSize = height;
                        tmSg = new List<Segment>();
                        tmSg.Add(ts);
                        bounds.Set(new Point3d(tmSg[0].Point.X, tmSg[0].Point.Y, 0),
                            Math.Max(0.001, width) * dir, Math.Max(0.001, height) * dir.GetPerpendicularVector());
                    }
                    else
                    {
                        bounds.Set(new Point3d(xOffset, yOffset, 0),
                        Math.Max(0.001, width) * dir, Math.Max(0.001, height) * dir.GetPerpendicularVector());
                    }
                }
                else
                    bounds.Set(new Point3d(tmSg[0].Point.X, tmSg[0].Point.Y, 0),
                        Math.Max(0.001, width) * dir, Math.Max(0.001, height) * dir.GetPerpendicularVector());
                explodedGeometry = tmSg;
            }
            }
            catch { }
        }
        private static string UnicodeConverting(string str)
        {
            StringBuilder sb = null;
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == '\\' && str.Length - i >= 7)
                {
                    string ysh = str.Substring(i, 7);
                    int Value = 0;
                    if (ysh[1] == 'u' || ysh[1] == 'U')
                    {
                        if (ysh[2] == '+')
                        {
                            if (Int32.TryParse(ysh.Substring(3), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out Value))
                            {
                                if (sb == null)
                                {
                                    sb = new StringBuilder(str.Substring(0, i));
                                }
                                // Only the low 16 bits of the parsed value are used.
                                sb.Append(Encoding.Unicode.GetChars(new byte[] { (byte)(Value & 0xFF), (byte)((Value >> 8) & 0xFF) })[0]);
                                i += 6;
                                continue;
                            }
                        }
                    }
                }
                if (sb != null)
                {
                    sb.Append(str[i]);
                }
            }
            if (sb != null)
                return sb.ToString();
            return str;
        }
        /// <summary>
        /// Rescans from the root, which clears the map, and returns the objects that are not null.
        /// Without a tree it returns an empty array.
        /// </summary>
        public Renlelia.Formats.RTF.Embedding.EmbeddedObject[] GetAllTextEmbed()
        {
            if (rtfRoot != null)
            {
                findEmbed(rtfRoot);
                List<EmbeddedObject> res = new List<EmbeddedObject>();
                foreach (EmbeddedObject item in embeddedObjects.Values)
                {
                    if (item != null) res.Add(item);
                }
                return res.ToArray();
            }
            return new EmbeddedObject[0]; 
        }
        #endregion
        /// <summary>
        /// With a tree, the text is parsed as RTF (with the compatible rewrite if set), or wrapped
        /// as plain text if that yields nothing, and appended. sourceText is then written directly,
        /// so the edited tree is kept. Without a tree, text that parses is appended to the source
        /// converted to RTF; otherwise it is concatenated as plain text.
        /// </summary>
        public void AppendText(string text)
        {
            if (rtfRoot != null)
            {
                Node n;
                n= compatibleMode ? Compatibility.searchAndReplaceCxRefs(Node.Parse(text, true)) : Node.Parse(text, true);

                if (n == null)
                {
                    n = Node.Parse(PlainToRtf(text), true);
                }
                if (n != null)
                    rtfRoot.Append(n);
                sourceText = rtfRoot.ToString();
                explodedGeometry = null;
            }
            else
            {
                Node f = Node.Parse(text, true);
                if (f != null)
                {
                    SourceText = PlainToRtf(sourceText);
                    rtfRoot.Append(f);
                    sourceText = _rtfRoot.ToString();
                }
                else
                    SourceText = sourceText + text;
            }
        }

        #region Nested classes
        /// <summary>
        /// Formatting state for one group. A child shares its parent's caret stack, so caret moves
        /// carry across groups. It copies font size, oblique and line spacing, keeps its own tag
        /// table, and asks its parent for inherited values.
        /// </summary>
        private class _FormatingState
        {
            _FormatingState parent;
            Stack<Point<double>> caret;
            /// <summary>
            /// The top of the stack is the live caret. PushCaret duplicates it, so a later PopCaret
            /// returns to the pushed position.
            /// </summary>
            public Point<double> Caret { get { return caret.Peek(); } }
            bool lineSpacingMult;
            public bool LineSpacingMult
            {
                get { return lineSpacingMult; }
                private set { lineSpacingMult = value; }
            }
            double lineSpacing;
            public double LineSpacing
            {
                get { return lineSpacing; }
                set { lineSpacing = value; }
            }
            Point<double> underlineStartPnt;
            public Point<double> UnderlineStartPoint
            {
                // Falls back to the parent's own field, one level up; the root returns its own
                // field.
                get { return underlineStartPnt ?? (parent ?? this).underlineStartPnt; }
                set { underlineStartPnt = value; }
            }
            Dictionary<string, Tag> activeTags;
            int activeHidingTagsCount;
            public int ActiveHidingTagsCount
            {
                // The hiding count is the sum over this state and all its ancestors, so hidden
                // text stays hidden inside nested groups.
                get { return activeHidingTagsCount + (parent != null ? parent.ActiveHidingTagsCount : 0); }
            }
            double fontSize;
            public double FontSize
            {
                get { return fontSize; }
                // Zero or negative sizes are rejected.
                set { if (value <= 0) throw new ArgumentOutOfRangeException(); fontSize = value; }
            }
            double oblique;
            public double Oblique
            {
                get { return oblique; }
                set { oblique = value; }
            }
            int afterUSkiping;
            public int AfterUSkiping
            {
                get
                {
                    // A value of 0 in a child means "inherit"; the root starts at 1.
                    if (parent != null && afterUSkiping == 0) return parent.AfterUSkiping; else return afterUSkiping;
                }
            }
            public _FormatingState(_FormatingState parent)
            {
				this.parent = parent;
				this.caret = parent.caret;
				this.lineSpacing = parent.lineSpacing;
				this.activeTags = new Dictionary<string, Tag>();
				this.fontSize = parent.fontSize;
				this.oblique = parent.oblique;
				LineSpacingMult = parent.LineSpacingMult;
            }
            /// <summary>
            /// The defaults of 240 in multiple mode give a line advance of 1.5 times the font
            /// (240/160) in alignAction.
            /// </summary>
            public _FormatingState(double fontSize, double oblique)
            {
                this.parent = null;
                caret = new Stack<Point<double>>();
                caret.Push(new Point<double>());
                lineSpacing = 240;
                LineSpacingMult = true;
                afterUSkiping = 1;
                activeTags = new Dictionary<string, Tag>();
                this.fontSize = fontSize;
                this.oblique = oblique;
            }
            public void PushCaret()
            {
                caret.Push(caret.Peek().Clone() as Point<double>);
            }
            public void PopCaret()
            {
                caret.Pop();
            }

            public void AddActiveTag(Tag tag)
            {
                switch (tag.Name)
                {
                    case "colortbl":
                    case "fonttbl":
                    case "stylesheet":
                    case "info":
                    case "*":
                        if (!activeTags.ContainsKey(tag.Name))
                            activeHidingTagsCount++;
                        activeTags.Add(tag.Name, tag);
                        return;
                    case "v":
                        if (tag.StringParameter != "")
                        {
                            if (activeTags.ContainsKey(tag.Name))
                            {
                                activeTags.Remove(tag.Name);
                                activeHidingTagsCount--;
                            }
                        }
                        else if (!activeTags.ContainsKey(tag.Name))
                        {
                            activeTags.Add(tag.Name, tag);
                            activeHidingTagsCount++;
                        }
                        return;
                    case "uc":
                        afterUSkiping = tag.Parameter;
                        if (parent == null && afterUSkiping == 0)
                            afterUSkiping = 1;
                        break;
                    case "slmult":
                        LineSpacingMult = tag.Parameter == 1;
                        break;
                    case "sl":
                        lineSpacing = tag.Parameter;
                        break;
                    default:
                        break;
                }
                activeTags[tag.Name] = tag;
            }
            /// <summary>
            /// Searches this state and then each ancestor, so tags set in an enclosing group count
            /// as active.
            /// </summary>
            public bool IsActiveTag(Tag tag)
            {
                return activeTags.ContainsKey(tag.Name) || (parent != null && parent.IsActiveTag(tag));
            }
            /// <summary>
            /// Returns the nearest definition by name, searching from this group outward, or null
            /// if none exists.
            /// </summary>
            public Tag GetActiveTag(string name)
            {
                if (activeTags.ContainsKey(name))
                    return activeTags[name];
                if (parent != null)
                    return parent.GetActiveTag(name);
                return null;
            }

        }
        #endregion
    }
}
