/*
 * Translates between two RTF forms of an embedded field. In the hidden-text (cx-ref) form, the
 * field's XML start and end tags sit in \v text inside \embo and \impr. In the group form, the
 * field is written as {\mcembed ...{\*\mc<attr> value}{\mcval shown text}}. searchAndReplaceCxRefs
 * walks a node's top-level fragments and tracks which toggle tags are on while it gathers the
 * hidden XML; it then reads the attributes with a DataSet, splices in a new \mcembed group and
 * reparses the joined strings. stringifyNode goes the other way for groups marked \mccmptbl,
 * recursing into child groups, while unmarked groups are written back as RTF with only spacing
 * added around \embo and \impr.
 */
using System;
using System.Collections.Generic;

using System.Text;
using System.IO;
using System.Xml;
using System.Data;
using Renlelia;

using Pelvira;

using Pelvira.Text.RTF;
using Pelvira.AplicationServices;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
namespace Pelvira.Text
{
    #region Compatibility
    internal static class Compatibility
    {
        /// <summary>
        /// Serializes a node to RTF text that starts with "{" and gets a closing "}" only when the
        /// node did not turn out to be a value or attribute group. Once cmptbl is set, the \mc tags
        /// are rewritten: \mcembed restarts the output as a hidden "&lt;", and \mcref, \mcprj or
        /// \mcobj supply the element name. Each {\*\mcname value} child becomes ' name="value"',
        /// and the \mcval child supplies the shown text. For example,
        /// {\mcembed\mccmptbl\mcref{\*\mcobj 7}{\mcval ...}} gives \v &lt;ref obj="7"&gt;\embo0\v0,
        /// then the \mcval text, then \v\embo &lt;/ref&gt;\v0.
        /// </summary>
        static internal string stringifyNode(Node node, bool cmptbl)
        {
            // embedded means the hidden closing tag is written after the loop, isEmbedField means
            // an opened quote must be closed, and isValueField means this group's own closing
            // brace is left out.
            bool embedded = false;
            bool isEmbedField = false;
            bool isValueField = false;
            // Element name taken from \mcref, \mcprj or \mcobj and repeated in the closing tag.
            string fType = "";
            // Set by \* so that later \mc tags in this group are read as attribute names instead
            // of field types.
            bool complText = false;
            System.Text.StringBuilder text = new System.Text.StringBuilder("{");
            // A caller that already passes true skips the scan; otherwise one \mccmptbl among the
            // direct fragments switches this node and all its children to rewriting.
            if (!cmptbl)
            {
                foreach (Fragment frgm in node.Fragments)
                {
                    if (frgm is Tag)
                    {
                        if ((frgm as Tag).Name == "mccmptbl")
                        {
                            cmptbl = true;
                            break;
                        }
                    }
                }
            }
            for (int i = 0; i < node.Fragments.Count; i++)
            {
                Fragment frgm = node.Fragments[i];
                if (frgm is Tag)
                {
                    if (!cmptbl)
                    {
                        // Looks two fragments ahead for a compatible embedded field (\mcembed then
                        // \mccmptbl) so that \embo is separated from the preceding word by one
                        // space. The check is skipped when fewer than two fragments follow.
                        if ((frgm as Tag).Name == "embo" && i + 2 < node.Fragments.Count && node.Fragments[i + 2] is Node && ((node.Fragments[i + 2] as Node).Fragments[0] is Tag && ((node.Fragments[i + 2] as Node).Fragments[0] as Tag).Name == "mcembed") && ((node.Fragments[i + 2] as Node).Fragments[1] is Tag && ((node.Fragments[i + 2] as Node).Fragments[1] as Tag).Name == "mccmptbl" && !text.ToString().EndsWith(" ")))
                            text.Append(" ");
                        text.Append(frgm);
                        // Does the same after \impr0 that closes a compatible field two fragments
                        // back. The check is skipped when \impr0 is the first or second
                        // fragment.
                        if ((frgm as Tag).Name == "impr" && (frgm as Tag).StringParameter == "0" && i >= 2 && node.Fragments[i - 2] is Node && ((node.Fragments[i - 2] as Node).Fragments[0] is Tag && ((node.Fragments[i - 2] as Node).Fragments[0] as Tag).Name == "mcembed") && ((node.Fragments[i - 2] as Node).Fragments[1] is Tag && ((node.Fragments[i - 2] as Node).Fragments[1] as Tag).Name == "mccmptbl" && !text.ToString().EndsWith(" ")))
                            text.Append(" ");
                    }
                    else
                    {
                        switch ((frgm as Tag).Name)
                        {
                            case "mccmptbl":
                                break;
                            case "mcembed":
                                // The hidden start tag replaces everything written so far,
                                // including the opening brace, and a following single space is
                                // skipped so the element name follows "<" directly.
                                text.Length = 0;
                                text.Append(@"\v <");
                                embedded = true;
                                isValueField = true;
                                if ((node.Fragments[i + 1] is Plain) && ((node.Fragments[i + 1] as Plain).Text == " "))
                                    i++;
                                break;
                            // The !complText guards mean that inside a {\* ...} group these tags
                            // fall to default and become attributes, so {\*\mcobj 7} becomes '
                            // obj="7"'.
                            case "mcref" when !complText:
                                text.Append("ref");
                                fType = "ref";
                                break;
                            case "mcprj" when !complText:
                                text.Append("prj");
                                fType = "prj";
                                break;
                            case "mcobj" when !complText:
                                text.Append("obj");
                                fType = "obj";
                                break;
                            case "mcval" when !complText:
                                // Only the content of the value group is kept: the "{" written so
                                // far is discarded and no closing brace is added.
                                isValueField = true;
                                text.Length = 0;
                                break;
                            case "embo":
                                // A bare \embo gets a leading space; \embo0 or any other tag with
                                // a parameter is appended as is.
                                if (string.IsNullOrEmpty((frgm as Tag).StringParameter))
                                    text.Append(' ');
                                text.Append(frgm);
                                break;
                            case "impr":
                                text.Append(frgm);
                                break;
                            case "mccode":
                                text.Length = 0;
                                text.Append(" code=\"");
                                // Skips the tag and the separating space and takes every remaining
                                // fragment as the attribute value. Quotes become &quot; so that
                                // the XML attribute stays well formed.
                                i += 2;
                                while (i < node.Fragments.Count)
                                {
                                    text.Append(node.Fragments[i].ToString().Replace("\"", "&quot;"));
                                    i++;
                                }
                                isEmbedField = true;
                                isValueField = true;
                                break;
                            case "*":
                                // \* is kept in the output and arms attribute handling for the
                                // rest of this group only, since each child gets its own flags.
                                complText = true;
                                text.Append(frgm);
                                break;
                            default:
                                // The two-letter mc prefix is stripped, so \mcid becomes ' id="',
                                // followed by the plain text of the group and the closing quote
                                // added after the loop.
                                if (complText && ((frgm as Tag).Name[0] == 'm' && (frgm as Tag).Name[1] == 'c'))
                                {
                                    text.Length = 0;
                                    text.Append(" ");
                                    text.Append((frgm as Tag).Name.Substring(2));
                                    text.Append("=\"");
                                    if (node.Fragments[i + 1] is Plain && (node.Fragments[i + 1] as Plain).Text == " ")
                                        i++;
                                    isEmbedField = true;
                                    isValueField = true;
                                }
                                else
                                    text.Append(frgm);
                                break;
                        }
                    }
                }
                else if (frgm is Node)
                {
                    // The ">" ending the hidden start tag and the switch back to visible text go
                    // just before the last child group, which in this layout is the \mcval group.
                    if (embedded && i + 1 == node.Fragments.Count)
                        text.Append(@">\embo0\v0");
                    // Children inherit cmptbl, so only the outer group needs the \mccmptbl mark.
                    text.Append(stringifyNode(frgm as Node, cmptbl));
                }
                else if (frgm is Plain)
                    text.Append(frgm);
            }
            if (embedded)
            {
                text.Append(@"\v\embo </");
                text.Append(fType);
                text.Append(@">\v0");
            }
            if (isEmbedField)
                text.Append("\"");
            // Attribute and value groups return without braces, so their text merges into the
            // parent's hidden tag or shown text.
            if (!isValueField)
                text.Append("}");

            return text.ToString();
        }

        /// <summary>
        ///  Convert cx-refs to mc-refs.
        ///  Only for internal using.
        /// </summary>
        public static Node SearchAndReplaceCxRefs(Node root)
        {
            // Always builds \mccmptbl groups; when nothing is converted the same root instance is
            // returned.
            return searchAndReplaceCxRefs(root, true);
        }
        
        /// <summary>
        ///  Convert cx-refs to mc-refs
        /// </summary>
        /// <param name="isCompatible">
        ///  true - mark embed-field as compatible (\mccmptbl); keep \impr\embo before and after embed-field
        ///  false - remove \impr\embo before and after embed-field
        /// </param>
        static internal Node searchAndReplaceCxRefs(Node root, bool isCompatible)
        {
            // Only the direct fragments of root are scanned; child groups are copied as strings
            // and not searched.
            if (root == null) return null;
            // Holds the tags that are currently on: a tag without a parameter such as \v turns its
            // name on, and one with any parameter such as \v0 turns it off.
            HashSet<string> tagSet = new HashSet<string>();
            // The output as RTF strings. Hidden plain text is never added here, so positions in
            // this list differ from indices in root.
            List<string> fragments =  new List<string>(root.Fragments.Count);
            fragments.Add("{");
            // posStart and posEnd bound the part of the list to replace; each is the list length
            // at the time its text was read.
            int posStart = -1;
            int posEnd = -1;
            // startTag accumulates the hidden XML start tag across plain fragments until it holds
            // ">"; endTag only has to become non-null and is later rebuilt from the element name.
            string endTag = null;
            string startTag = null;
            bool isConverted = false;

            for (int i = 0; i < root.Fragments.Count; i++)
            {
                Fragment frag = root.Fragments[i];
                if (frag is Tag)
                {
                    Tag mctag = frag as Tag;
                    if (string.IsNullOrEmpty(mctag.StringParameter))
                        tagSet.Add(mctag.Name);
                    else
                    {
                        tagSet.Remove(mctag.Name);
                    }
                    // Every \v and \v0 is dropped from the output; visibility is tracked only
                    // through tagSet.
                    if (mctag.Name != "v")
                        fragments.Add(frag.ToString());
                }
                else if (frag is Plain)
                {
                    if (tagSet.Contains("v") == false)
                    {
                        fragments.Add(frag.ToString());
                    }
                    if (startTag == null || startTag.IndexOf('>') == -1) // считываем имя объекта cx-ref	
                    {
                        // Only text inside both \v and \embo is collected, and a lone space before
                        // the first piece is ignored. posStart moves to the list end each time, so
                        // it ends up after the last piece.
                        if (((frag as Plain).Text != " " || startTag != null) && tagSet.Contains("v") && tagSet.Contains("embo"))
                        {
                            startTag += (frag as Plain).ToString();
                            posStart = fragments.Count;
                        }
                    }
                    else if ((frag as Plain).Text != " " && (tagSet.Contains("impr") || tagSet.Contains("embo")))
                    {
                        endTag = (frag as Plain).ToString();
                        posEnd = fragments.Count;
                    }
                }
                else if (frag is Node)
                {
                    fragments.Add(frag.ToString());
                }
                // The replacement waits until \impr is switched off, as by the \impr0 that ends a
                // cx-ref, so the shown text and end tag are both inside the range.
                if (startTag != null && endTag != null && tagSet.Contains("impr")==false)
                {
                    isConverted = true;
                    StringBuilder newTag = new StringBuilder();
                    string object_name = "";
                    int space_pos = startTag.IndexOf(' ');
                    if (space_pos < 0)
                        space_pos = startTag.IndexOf('>');
                    if (space_pos >= 0)
                    {
                        // The element name runs from after '<' to the first space, or to '>' when
                        // there is none. For example, "<ref obj=..." gives "ref".
                        object_name = startTag.Substring(1, space_pos - 1);
                    }
                    // DataSet.ReadXml infers one table from the single element, with its
                    // attributes as columns and one row. Prohibiting DTD processing makes a
                    // DOCTYPE an error, and the null resolver stops external resources from being
                    // fetched.
                    DataSet ds = new DataSet();
                    endTag = "</" + object_name + ">";
                    XmlReaderSettings xmlSettings = new XmlReaderSettings();
                    xmlSettings.DtdProcessing = DtdProcessing.Prohibit;
                    xmlSettings.XmlResolver = null;
                    // A start tag without its closing tag is completed so that it parses as an
                    // element.
                    if (startTag.IndexOf(endTag) == -1)
                    {
                        ds.ReadXml(XmlReader.Create(new StringReader(startTag + endTag), xmlSettings));
                    }
                    else
                    {
                        ds.ReadXml(XmlReader.Create(new StringReader(startTag), xmlSettings));
                    }
                    if (isCompatible == true)
                    {
                        newTag.Append(@"{\mcembed\mccmptbl\mc");
                    }
                    else
                    {
                        newTag.Append(@"{\mcembed\mc");

                    }
                    newTag.Append(object_name);
                    // With no inferred table the empty collections add no attribute groups;
                    // otherwise each column becomes {\*\mc<name> <value>}, so <ref obj="7"> gives
                    // {\*\mcobj 7}.
                    DataColumnCollection columns = ds.Tables.Count > 0 ? ds.Tables[0].Columns : new DataTable().Columns;
                    DataRowCollection rows = ds.Tables.Count > 0 ? ds.Tables[0].Rows : new DataTable().Rows;
                    for (int j = 0; j < columns.Count; j++)
                    {
                        newTag.Append("{\\*\\mc");
                        newTag.Append(columns[j]);
                        newTag.Append(" ");
                        newTag.Append(rows[0][j]);
                        newTag.Append("}");
                    }
                    newTag.Append("{\\mcval");
                    // The fragments between the two positions form the \mcval content, minus the
                    // \embo, \impr and \v toggles.
                    for (int j = posStart; j < posEnd; j++)
                    {
                        switch (fragments[j])
                        {
                            case @"\embo":
                            case @"\embo0":
                            case @"\impr":
                            case @"\impr0":
                            case @"\v":
                            case @"\v0":                                        
                                break;
                            default:
                                newTag.Append(fragments[j]);
                                break;
                        }
                    }
                    newTag.Append("}}");
                    // The posEnd - posStart strings are replaced by the single group string, so
                    // posStart now indexes the group.
                    fragments.RemoveRange(posStart, posEnd - posStart);
                    fragments.Insert(posStart, newTag.ToString());
                    // The non-compatible form drops the toggles around the group: \embo0 and then
                    // \impr0 right after it, then \impr and \embo right before it. posStart is
                    // lowered after each removal before it so that it still points at the group.
                    if (isCompatible==false)
                    {
                        if (posStart + 2 < fragments.Count)
                        {
                            if (fragments[posStart + 1] == @"\embo0")
                                fragments.RemoveAt(posStart + 1);
                            if(fragments[posStart+1]==@"\impr0")
                                fragments.RemoveAt(posStart + 1);
                        }
                        if (posStart > 1)
                        {
                            if (fragments[posStart - 1] == @"\impr")
                            {
                                fragments.RemoveAt(posStart - 1);
                                posStart--;
                            }
                            if (fragments[posStart - 1] == @"\embo")
                            {
                                fragments.RemoveAt(posStart - 1);
                                posStart--;
                            }
                        }
                        // The nearest earlier fragment that starts with a space then loses that
                        // space, unless it is only a space or the search reaches index 0.
                        while(posStart>0 && (string.IsNullOrEmpty(fragments[posStart]) || fragments[posStart][0]!=' '))
                        {
                            posStart--;
                        }
                        if (posStart != 0 && fragments[posStart].Length > 0 && fragments[posStart][0] == ' ' && fragments[posStart].Length > 1)
                            fragments[posStart] = fragments[posStart].Substring(1);
                    }
                    // Skips a single-space plain fragment directly after the cx-ref in root.
                    if (root.Fragments.Count > i + 1)
                    {
                        if (root.Fragments[i + 1] is Plain && (root.Fragments[i + 1] as Plain).Text == " ")
                            i++;
                    }

                    if (isCompatible == false && root.Fragments.Count > i + 1)
                    {
                        // A following plain ending with a space is appended without that trailing
                        // space and then skipped.
                        if ((root.Fragments[i + 1] is Plain) && (root.Fragments[i + 1] as Plain).Text.EndsWith(" "))
                        {
                            string feedback = (root.Fragments[i + 1] as Plain).Text.Substring(0,(root.Fragments[i + 1] as Plain).Text.Length-1);
                            fragments.Add(feedback);
                            i++;
                        }
                    }

                    // State is reset so that several cx-refs in one group are each converted.
                    startTag = null;
                    endTag = null;
                    posStart = -1;
                    posEnd = -1;
                }
            }
            // The joined strings plus a closing brace are parsed into a new node.
            if (isConverted)
            {
                StringBuilder result = new StringBuilder();
                for (int i = 0; i < fragments.Count; i++)
                {
                    result.Append(fragments[i]);
                }
                result.Append("}");

                return Node.Parse(result.ToString());
            }
            else
            {
                return root;
            }
        }
    }
    #endregion
}
