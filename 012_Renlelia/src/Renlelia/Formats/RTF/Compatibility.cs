/*
 * Converts embedded-object groups in the parsed RTF tree between two forms. stringifyNode walks a
 * group recursively and rewrites an mcembed group as hidden text: an opening '<type name="value"
 * ...>' under \v, the visible value, and a closing '</type>'. Property subgroups become attributes
 * of that opening element. searchAndReplaceCxRefs goes the other way for one group. It tracks
 * which toggle tags are on, collects hidden opening text and the span after it, and rebuilds
 * '{\mcembed\mccmptbl\mc<type>{\*\mc<attr> value}...{\mcval ...}}' groups, reparsing the group
 * only when it rebuilt at least one.
 */
using System;
using System.Data;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Renlelia.Formats.RTF
{
    static class Compatibility
    {
        /// <summary>
        /// Returns the group's text. For example {\mcembed\mcobj{\*\mcclass X}{\mcval V}}, with V
        /// as a single Plain, becomes \v &lt;obj class="X"&gt;\cf0\v0\embo0V\v\embo &lt;/obj&gt;
        /// \v0.
        /// </summary>
        internal static string stringifyNode(Node node)
        {
            // Compat marks an mcembed group. inline marks an attribute subgroup whose value needs
            // a closing quote. closed suppresses the trailing brace. cur holds the type used by
            // the closing element. reading is set by \* so that later mc tags are read as
            // attribute names.
            bool Compat = false;
            bool inline = false;
            bool closed = false;
            string cur = "";
            bool reading = false;
            var c = new StringBuilder("{");
            for (int index = 0; index < node.Fragments.Length; index++)
            {
                Fragment frag = node.Fragments[index];
                if (frag is Tag)
                {
                    switch ((frag as Tag).Name)
                    {
                        // The compatibility marker tag produces no output.
                        case "mccmptbl":
                            continue;
                        case "mcembed":
                            // Clearing the builder drops the opening '{', so the object's text
                            // starts with the hidden opening element. closed keeps the group's
                            // brace off because the hidden form is not a group.
                            c.Length = 0;
                            c.Append("\\v <");
                            Compat = true;
                            closed = true;

                            // A single-space Plain right after the tag is skipped so no space
                            // lands between '<' and the type name.
                            if (node.Fragments[index + 1] is Plain && (node.Fragments[index + 1] as Plain).Text == " ")
                            {
                                ++index;
                            }
                            continue;
                        case "mcref":
                            // Inside a \* destination these tags fall through to the attribute
                            // handling below instead of naming the type.
                            if (reading) break;
                            c.Append("ref");
                            cur = "ref";
                            continue;
                        case "mcprj":
                            if (reading) break;
                            c.Append("prj");
                            cur = "prj";
                            continue;
                        case "mcobj":
                            if (reading) break;
                            c.Append("obj");
                            cur = "obj";
                            continue;
                        case "mcval":
                            if (reading) break;
                            // The value subgroup contributes only its content: its '{' is cleared
                            // and no closing brace is added.
                            closed = true;
                            c.Length = 0;
                            continue;
                        case "embo":
                            // A bare \embo gets a space in front of it, and the tag itself is then
                            // appended below; a parameterised one is appended unchanged.
                            if (!String.IsNullOrEmpty((frag as Tag).StringParameter)) break;
                            c.Append(' ');
                            break;
                        case "impr":
                            // \impr is copied and skips the attribute check below.
                            c.Append(frag);
                            continue;
                        case "*":
                            reading = true;
                            break;
                    }
                    // This turns {\*\mcclass X} into ' class="X"': the builder is reset, the
                    // leading mc is cut from the name, and the quote is closed at the end. Name[1]
                    // is only read once Name[0] is 'm', so the one-character '*' tag is never
                    // indexed past its end.
                    if (reading && (frag as Tag).Name[0] == 'm' && (frag as Tag).Name[1] == 'c')
                    {
                        c.Length = 0;
                        c.Append(" ");
                        c.Append((frag as Tag).Name.Substring(2));
                        c.Append("=\"");
                        if (node.Fragments[index + 1] is Plain && (node.Fragments[index + 1] as Plain).Text == " ")
                            ++index;
                        inline = true;
                        closed = true;
                    }
                    else
                        c.Append(frag);
                }
                else if (frag is Node)
                {
                    // The last child of an mcembed group is treated as its value. The opening
                    // element is closed, and hidden text, colour and \embo are switched off before
                    // the value.
                    if (Compat && index + 1 == node.Fragments.Length)
                        c.Append(">\\cf0\\v0\\embo0");
                    c.Append(stringifyNode(frag as Node));
                }
                else if (frag is Plain)
                {
                    c.Append(frag);
                }
            }
            // The element is closed under hidden text, using the type from the last mcref, mcprj
            // or mcobj tag seen.
            if (Compat)
            {
                c.Append("\\v\\embo </");
                c.Append(cur);
                c.Append("> \\v0");
            }
            if (inline)
                c.Append("\"");
            if (!closed)
                c.Append("}");
            return c.ToString();
        }

        /// <summary>
        /// Returns null for null, root itself when nothing was rebuilt, and otherwise a newly
        /// parsed node. Only root's direct fragments are scanned; child groups are copied as text.
        /// </summary>
        static public Node searchAndReplaceCxRefs(Node root)
        {
            if (root == null)
                return null;
            // Tags holds the toggle tags currently on, and data holds the output pieces as
            // strings, starting with '{'. refStart gathers the hidden opening element and refEnd
            // the last text seen after it. refstart and refend are the data indices that bound the
            // span which becomes the mcval content.
            HashSet<String> Tags = new HashSet<string>();
            List<String> data = new List<string>(root.Fragments.Length);
            data.Add("{");
            String refEnd = null;
            String refStart = null;
            int refstart = -1;
            int refend = -1;
            bool chaged = false;
            for (int i = 0; i < root.Fragments.Length; ++i)
            {
                if (root.Fragments[i] is Tag)
                {
                    var frag = root.Fragments[i] as Tag;
                    // A tag with no string parameter turns its name on; any tag carrying a string
                    // parameter turns it off.
                    if (string.IsNullOrEmpty(frag.StringParameter))
                        Tags.Add(frag.Name);
                    else
                        Tags.Remove(frag.Name);
                    // \v tags are never copied, so the rebuilt text has no hidden-text switches,
                    // and a single space after one is dropped as well.
                    if (frag.Name == "v")
                    {
                        if (root.Fragments[i + 1] is Plain && (root.Fragments[i + 1] as Plain).Text == " ")
                        {
                            ++i;
                        }
                    }
                    else
                        data.Add(frag.ToString());
                }
                else if (root.Fragments[i] is Plain)
                {
                    // Hidden text stays out of data and only feeds refStart.
                    if (!Tags.Contains("v")) data.Add((root.Fragments[i]).ToString());
                    if (refStart == null || refStart.IndexOf('>') == -1)
                    {
                        // Single spaces before the element begins are ignored, but once collection
                        // has started they are kept. Appending to a null refStart yields just the
                        // text. refstart moves on so the span starts after the last hidden piece.
                        if ((root.Fragments[i] as Plain).Text != " " || refStart != null)
                        {
                            if (Tags.Contains("v") && Tags.Contains("embo") && Tags.Contains("impr"))
                            {
                                refStart += ((root.Fragments[i] as Plain)).ToString();
                                refstart = data.Count;
                            }
                        }
                    }
                    else
                    {
                        // After '>' has been seen, each non-space text under \impr moves refend to
                        // the current end of data. Visible text is already added at that point,
                        // but hidden text is not, so refend falls just before the closing element.
                        if ((root.Fragments[i] as Plain).Text != " " && Tags.Contains("impr"))
                        {
                            refEnd = ((root.Fragments[i] as Plain)).ToString();
                            refend = data.Count;
                        }
                    }
                }
                else if (root.Fragments[i] is Node)
                {
                    data.Add(root.Fragments[i].ToString());
                }
                // The object is complete once \impr is off and both ends are known.
                if (refStart != null && refEnd != null && !Tags.Contains("impr"))
                {
                    chaged = true;
                    StringBuilder val = new StringBuilder();
                    // Example: '<obj class="A" stream="B">' gives typeEnd 4 and tag_type obj;
                    // '<obj>' has no space and falls back to the '>' position, with the same
                    // result.
                    int typeEnd = refStart.IndexOf(' ');
                    if (typeEnd == -1)
                        typeEnd = refStart.IndexOf('>');
                    string tag_type = refStart.Substring(1, typeEnd - 1);
                    var Attrs = new DataSet();
                    var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                    // The element is closed and read into a DataSet with DTD processing off and no
                    // resolver. When attributes are present, inference gives one table whose
                    // columns are the attribute names and whose first row holds their values.
                    using (var reader = XmlReader.Create(new StringReader(refStart + "</" + tag_type + ">"), settings))
                        Attrs.ReadXml(reader);
                    // This builds e.g. {\mcembed\mccmptbl\mcobj{\*\mcclass A}{\*\mcstream
                    // B}{\mcval ...}}, the shape that stringifyNode turns back into hidden text.
                    val.Append("{\\mcembed\\mccmptbl\\mc");
                    val.Append(tag_type);
                    var cols = Attrs.Tables.Count > 0 ? Attrs.Tables[0].Columns : new DataTable().Columns;
                    var rows = Attrs.Tables.Count > 0 ? Attrs.Tables[0].Rows : new DataTable().Rows;
                    for (int j = 0; j < cols.Count; ++j)
                    {
                        val.Append("{\\*\\mc");
                        val.Append(cols[j]);
                        val.Append(" ");
                        val.Append(rows[0][j]);
                        val.Append("}");
                    }
                    val.Append("{\\mcval");
                    for (int j = refstart; j < refend; ++j)
                    {
                        // The hidden-text and embedding toggles are stripped so that only the
                        // value and other tags enter the mcval group.
                        if (data[j] != "\\embo" && data[j] != "\\embo0" && data[j] != "\\impr" && data[j] != "\\impr0" && data[j] != "\\v" && data[j] != "\\v0")
                            val.Append(data[j]);
                    }
                    val.Append("}}");
                    // The space after the span is removed first, while the indices up to refend
                    // still refer to the same entries.
                    if (data[(refend + 1)] == " ")
                        data.RemoveAt(refend + 1);
                    data.RemoveRange(refstart, refend - refstart);
                    data.Insert(refstart, val.ToString());
                    // Walks back over the toggle tags before the new group to a space entry and
                    // removes it so no stray separator is left; text in between stops the walk.
                    for (--refstart; refstart > 0 && data[refstart] != " " && data[refstart].StartsWith("\\"); --refstart);
                    if (refstart > 0 && data[refstart] == " ")
                        data.RemoveAt(refstart);
                    // A space fragment right after the \impr switch-off is skipped too.
                    if (root.Fragments.Length > (i + 1) && root.Fragments[(i + 1)] is Plain && (root.Fragments[(i + 1)] as Plain).Text == " ")
                    {
                        ++i;
                    }
                    // Clearing the markers lets a later object in the same group be found.
                    refEnd = null;
                    refStart = null;
                    refstart = -1;
                    refend = -1;
                }
            }
            if (chaged)
            {
                StringBuilder ans = new StringBuilder();
                for (int i = 0; i < data.Count; i++)
                    ans.Append(data[i]);
                ans.Append("}");
                // The pieces plus a closing brace are reparsed into a new node.
                return Node.Parse(ans.ToString());
            }
            return root;
        }
    }
}
