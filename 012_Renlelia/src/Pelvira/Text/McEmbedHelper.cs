/*
 * Builds and edits embedded fields in RTF nodes. The Make methods create McEmbed objects for
 * references and hyperlinks, storing attribute values in Fields by name. The field-info methods
 * find a child group of an \mcembed node that starts with a given tag, or with \* and that tag,
 * and then read, replace, append or delete its text, while the visible-text methods read the
 * \mcval group. ConvertMcEmbedToCxRefPropertyRef writes an \mcembed group in the hidden-text
 * cx-ref form, and ConvertAllCxRefs turns the cx-refs at the top level of RTF text back into
 * \mcembed groups through Compatibility.searchAndReplaceCxRefs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing.Text;
using System.Data;
using Renlelia;

using Pelvira;

using Pelvira.Text.RTF;

using Pelvira.AplicationServices;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;

namespace Pelvira.Text
{
    /// <summary>
    /// Helper methods and functions for RTF.Node create and modify.
    /// </summary>
    public static partial class McEmbedHelper
    {
        /// <summary>
        /// Make field reference to viewport. Used in {@link McMText#InsertField McMText.InsertField()}
        /// </summary>
        public static McEmbed MakeFieldRef(uint refID, string embdText)
        {
            // Only the type and the shown text are set; no fields are added.
            McEmbed embd = new McEmbed();
            embd.Type = "ref";
            embd.Value = embdText;
            return embd;
        }

        /// <summary>
        /// Make property reference. Used in {@link McMText#InsertPropertyRef McMText.InsertPropertyRef()}
        /// </summary>
        public static McEmbed MakePropertyRef(string objID, uint refID, string embdText)
        {
            McEmbed embd = new McEmbed();
            embd.Type = "ref";
            embd.Value = embdText;
            // The obj field is set only when objID is not null; the id is formatted with the
            // culture from McContext.GetCulture().
            if (objID != null)
                embd.Fields["obj"] = objID;
            embd.Fields["id"] = refID.ToString(McContext.GetCulture());

            return embd;
        }

        /// <summary>
        /// Used in {@link McMText McMText.class}
        /// </summary>
        public static McEmbed MakeHyperlinkRef(string address, string text)
        {
            McEmbed embd = new McEmbed();
            embd.Type = "href";
            embd.Value = text;
            // The address goes into a field and the link text becomes the shown value.
            embd.Fields["address"] = address;
            return embd;
        }

        /// <summary>
        /// Used in some get/set methods of {@link McMText#SetFieldInfo McMText.SetFieldInfo()}
        /// </summary>
        public static string GetEmbedFieldInfo(Node embdNode, string fieldName)
        {
            // Only a node whose first fragment is \mcembed is searched; any other node, or a
            // missing field, yields an empty string. fieldName is matched against the tag name as
            // written, such as "mcid" for {\*\mcid 5}.
            if (embdNode.Fragments[0] is Tag && (embdNode.Fragments[0] as Tag).Name == "mcembed")
            {
                for (int i = 0; i < embdNode.Fragments.Count; i++)
                {
                    if (embdNode.Fragments[i] is Node)
                    {
                        IList<Fragment> nodeFr = (embdNode.Fragments[i] as Node).Fragments;
                        int fragmOffset = 1;
                        // A matching group needs at least three fragments and starts either with
                        // the field tag or with \* followed by it.
                        bool condition = (nodeFr.Count > 2) &&
                            (((nodeFr[0] is Tag) && ((nodeFr[0] as Tag).Name == "*") &&
                            (nodeFr[1] is Tag && ((nodeFr[1] as Tag).Name == fieldName))) ||
                            ((nodeFr[0] is Tag) && ((nodeFr[0] as Tag).Name == fieldName)));
                        if (condition)
                        {
                            if ((nodeFr[0] is Tag) && ((nodeFr[0] as Tag).Name == "*"))
                                fragmOffset = 2;
                            string fldInfo = "";
                            // Everything after the tag is concatenated and trimmed, so {\*\mcid 5}
                            // gives "5".
                            for (int j = fragmOffset; j < nodeFr.Count; j++)
                                fldInfo += nodeFr[j];
                            return fldInfo.Trim();
                        }
                    }
                }
                return "";
            }
            else return "";
        }

        /// <summary>
        /// Replaces the text of the first matching field group, or appends a new {\*\fieldName
        /// value} group at the end of the embed; a node that is not an \mcembed is left unchanged.
        /// </summary>
        public static void SetEmbedFieldInfo(Node embdNode, string fieldName, string newValue)
        {
            if (embdNode.Fragments[0] is Tag && (embdNode.Fragments[0] as Tag).Name == "mcembed")
            {
                for (int i = 0; i < embdNode.Fragments.Count; i++)
                {
                    if (embdNode.Fragments[i] is Node)
                    {
                        IList<Fragment> nodeFr = (embdNode.Fragments[i] as Node).Fragments;
                        int fragmOffset = 1;
                        bool condition = (nodeFr.Count > 2) &&
                                         (((nodeFr[0] is Tag) && ((nodeFr[0] as Tag).Name == "*") &&
                                           (nodeFr[1] is Tag && ((nodeFr[1] as Tag).Name == fieldName))) ||
                                          ((nodeFr[0] is Tag) && ((nodeFr[0] as Tag).Name == fieldName)));
                        if (condition)
                        {
                            // Braces at either end of the new value are trimmed, and null becomes
                            // a single space.
                            Plain newPlain = new Plain((newValue == null) ? " " : newValue.Trim(new char[] { '}', '{' }));
                            if ((nodeFr[0] is Tag) && ((nodeFr[0] as Tag).Name == "*"))
                                fragmOffset = 2;
                            // Keeps the tag or tags and the one fragment after them, normally the
                            // separating space, drops the rest and inserts the new text after it;
                            // for {\*\mcid 5} the offset is 2, so \*, \mcid and the space stay.
                            while (fragmOffset + 1 < nodeFr.Count)
                                (embdNode.Fragments[i] as Node).RemoveFragment(fragmOffset + 1);
                            (embdNode.Fragments[i] as Node).InsertFragment(fragmOffset + 1, newPlain);
                            return;
                        }
                    }
                }

                // With no matching group, fieldName is used as the tag name and newValue is
                // inserted as given, without trimming braces.
                Node newNode = new Node();
                Tag tagC = Tag.Parse(@"\*");
                Tag tag = Tag.Parse(@"\" + fieldName);
                Plain sep = new Plain(" ");
                Plain plain = new Plain(newValue, true);

                newNode.InsertFragment(newNode.Fragments.Count, tagC);
                newNode.InsertFragment(newNode.Fragments.Count, tag);
                newNode.InsertFragment(newNode.Fragments.Count, sep);
                newNode.InsertFragment(newNode.Fragments.Count, plain);
                embdNode.InsertFragment(embdNode.Fragments.Count, newNode);
            }
        }

        /// <summary>
        /// Removes only the first group that passes the same test as GetEmbedFieldInfo, and returns
        /// false when none does or the node is not an \mcembed.
        /// </summary>
        public static bool DeleteEmbedFieldInfo(Node embdNode, string fieldName)
        {
            if (embdNode.Fragments[0] is Tag && (embdNode.Fragments[0] as Tag).Name == "mcembed")
            {
                for (int i = 0; i < embdNode.Fragments.Count; i++)
                {
                    if (embdNode.Fragments[i] is Node)
                    {
                        IList<Fragment> nodeFr = (embdNode.Fragments[i] as Node).Fragments;
                        bool condition = (nodeFr.Count > 2) &&
                            (((nodeFr[0] is Tag) && ((nodeFr[0] as Tag).Name == "*") &&
                            (nodeFr[1] is Tag && ((nodeFr[1] as Tag).Name == fieldName))) ||
                            ((nodeFr[0] is Tag) && ((nodeFr[0] as Tag).Name == fieldName)));
                        if (condition)
                        {
                            embdNode.RemoveFragment(i);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public static ReferenceInfo GetViewCutsReferenceInfo(string objID, string destinationPropertyName)
        {
            // Delegates with the fixed property name "TT info".
            return GetPropertyReferenceInfo(objID, "TT info", "Text");
        }

        public static ReferenceInfo GetPropertyReferenceInfo(string objID, string propertyName, string destinationPropertyName)
        {
            // The string from Util.ObjectToString must be a Guid in a format the Guid constructor
            // accepts, or that constructor throws. The reference is typed as an Object property
            // with "Text" as its destination.
            McObjectId oID = new McObjectId(new Guid(Util.ObjectToString(objID)));
            return new ReferenceInfo(oID, propertyName, ReferenceInfo.PropertyType.Object, "Text");
        }

        /// <summary>
        /// The id of a reference embed (its "mcid" field); 0 when it has none.
        /// </summary>
        public static uint GetEmbedReferenceID(Node embdNode)
        {
            uint id;
            // A missing field gives an empty string, and that, like non-numeric, negative or too
            // large text, fails TryParse and gives 0.
            return uint.TryParse(GetEmbedFieldInfo(embdNode, "mcid"), out id) ? id : 0;
        }

        /// <summary>
        /// The {\mcval ...} group that holds the shown text of the embed, or null.
        /// </summary>
        public static Node GetVisibleEmbedNode(Node embdNode)
        {
            // Only direct children are checked, and the first \mcval group found is returned.
            foreach (Fragment f in embdNode.Fragments)
            {
                Node n = f as Node;
                if (n != null && n.Fragments.Count > 0 && n.Fragments[0] is Tag && (n.Fragments[0] as Tag).Name == "mcval")
                    return n;
            }
            return null;
        }

        /// <summary>
        /// The shown text of the embed with its RTF tags, without the \mcval group around it.
        /// </summary>
        public static string GetVisibleEmbedTextWithTags(Node embdNode)
        {
            Node visible = GetVisibleEmbedNode(embdNode);
            if (visible == null)
                return string.Empty;
            StringBuilder sb = new StringBuilder();
            // The loop starts at 1 to skip the \mcval tag, and TrimStart removes the space that
            // separates the tag from the text.
            for (int i = 1; i < visible.Fragments.Count; i++)
                sb.Append(visible.Fragments[i].ToString());
            return sb.ToString().TrimStart(' ');
        }

        public static bool EmbedIsHyperlink(Node embdNode)
        {
            // \mchref is looked for among the embed's own fragments and one level of child groups;
            // deeper groups are not searched.
            for (int i = 0; i < embdNode.Fragments.Count; i++)
            {
                if (embdNode.Fragments[i] is Tag && (embdNode.Fragments[i] as Tag).Name == "mchref")
                    return true;
                if (embdNode.Fragments[i] is Node)
                {
                    foreach (Fragment f in (embdNode.Fragments[i] as Node).Fragments)
                        if (f is Tag && (f as Tag).Name == "mchref")
                            return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Writes an \mcembed group in the hidden form that searchAndReplaceCxRefs reads:
        /// \embo\impr\v &lt;type attr="value"&gt;\embo0\v0, then the shown text, then \v\embo
        /// &lt;/type&gt;\v0\embo0\impr0. Unlike stringifyNode, it adds no braces, and each child
        /// group is converted with fresh flags.
        /// </summary>
        public static string ConvertMcEmbedToCxRefPropertyRef(Node embdNode)
        {
            // A null node gives an empty string.
            if (embdNode == null) return string.Empty;
            StringBuilder text = new StringBuilder("");
            bool complText = false;
            bool isEmbedField = false;
            bool complted = false;
            bool embedded = false;
            string fType = "";
            for (int i = 0; i < embdNode.Fragments.Count && complted == false; i++)
            {
                Fragment frgm = embdNode.Fragments[i];
                if (frgm is Tag)
                {
                    switch ((frgm as Tag).Name)
                    {
                        case "mccmptbl":
                            break;
                        case "mcembed":
                            text.Length = 0;
                            // Discards anything written before and starts the hidden start tag; a
                            // single-space fragment after \mcembed is skipped.
                            text.Append(@"\embo\impr\v <");
                            embedded = true;
                            if ((embdNode.Fragments[i + 1] is Plain) && ((embdNode.Fragments[i + 1] as Plain).Text == " "))
                                i++;
                            break;
                        case "mcref" when !complText:
                            fType = "ref";
                            text.Append(fType);
                            break;
                        case "mcprj" when !complText:
                            fType = "prj";
                            text.Append(fType);
                            break;
                        case "mcobj":
                            // \mcobj, with or without \*, stops processing of the group it is in,
                            // so an {\*\mcobj ...} child contributes nothing.
                            complted = true;
                            break;
                        case "mcval" when !complText:
                            text.Length = 0;
                            break;
                        case "mccode":
                            text.Length = 0;
                            text.Append(" code=\"");
                            i += 2;
                            while (i < embdNode.Fragments.Count)
                            {
                                text.Append(embdNode.Fragments[i].ToString().Replace("\"", "&quot;"));
                                i++;
                            }
                            isEmbedField = true;
                            break;
                        // Unlike stringifyNode, \* is not written; it only makes later \mc tags in
                        // this group attribute names.
                        case "*":
                            {
                                complText = true;
                                break;
                            }
                        default:
                            {
                                // Inside \*, \mcid becomes ' id="' followed by the group's text
                                // and the closing quote added after the loop.
                                if (complText && ((frgm as Tag).Name[0] == 'm' && (frgm as Tag).Name[1] == 'c'))
                                {
                                    text.Length = 0;
                                    text.Append(" ");
                                    text.Append((frgm as Tag).Name.Substring(2));
                                    text.Append("=\"");
                                    if (embdNode.Fragments[i + 1] is Plain && (embdNode.Fragments[i + 1] as Plain).Text == " ")
                                        i++;
                                    isEmbedField = true;
                                }
                                else
                                    if ((frgm as Tag).Name != "*") text.Append(frgm);
                                break;
                            }
                    }
                }
                else if (frgm is Node)
                {
                    // The ">" and the switch to visible text go before the last child, which in
                    // this layout is the \mcval group.
                    if (embedded && i + 1 == embdNode.Fragments.Count)
                        text.Append(@">\embo0\v0");
                    text.Append(ConvertMcEmbedToCxRefPropertyRef(frgm as Node));
                }
                else if (frgm is Plain)
                    text.Append((frgm as Plain).ToString()); ;
            }
            if (embedded)
            {
                // Closes the hidden element and then switches off \embo and \impr;
                // searchAndReplaceCxRefs replaces a cx-ref only once \impr is off.
                text.Append(@"\v\embo </");
                text.Append(fType);
                text.Append(@">\v0");
                text.Append(@"\embo0");
                text.Append(@"\impr0");
            }
            if (isEmbedField)
                text.Append("\"");
            return text.ToString();
        }
        public static string ConvertAllCxRefs(string oldRichText)
        {
            // Text that does not parse is returned unchanged. Otherwise the top-level cx-refs
            // become \mcembed groups without \mccmptbl, and the \embo and \impr toggles around
            // them are removed.
            Node node = Node.Parse(oldRichText, true);
            if (node == null)
                return oldRichText;
            
            return Compatibility.searchAndReplaceCxRefs(node, false).ToString();            
        } 
    }
}
