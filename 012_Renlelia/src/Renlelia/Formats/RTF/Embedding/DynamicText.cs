/*
 * Embedded object whose value is a text group kept as an mcval child of its own RTF group. Setting
 * Value runs OnUpdate, which may first pass the text through a stored formula. In compatibility
 * mode it then makes sure the document's font table has a font with the default code page. It
 * converts the text into a new mcval group in font 3, leaving out formatting already in effect
 * around the object, and swaps out the old mcval group. Compatibility mode is a flag in Properties
 * under mccmptbl, which the constructor sets when the group carries that tag.
 */
using System;
using System.Text;

namespace Renlelia.Formats.RTF.Embedding
{
    public class DynamicText : EmbeddedObject
    {
        protected override void OnUpdate(string value)
        {
            try
            {
                object formula;
                // Both '##' and '#' are replaced by the value: formula '#*2' with value 5 becomes
                // '5*2', and the text of the evaluated result replaces value. Any failure during
                // evaluation keeps the raw value.
                if (Properties.TryGetValue("formula", out formula))
                {
                    try
                    {
                        value = (new StatementProcessor.Operation(formula.ToString().Replace("##", "#").Replace("#", value)).Process(new StatementProcessor.Context()) as StatementProcessor.Object<object>).Value.ToString();
                    }
                    catch { }
                }
                if (CompatibleMode)
                {
                    Node n = this.Fragment;
                    // The font table is searched from the document root, reached by following
                    // Parent links.
                    while (n.Parent != null)
                        n = n.Parent;

                    for (int i = 0; i < n.Fragments.Length; i++)
                    {
                        if (n.Fragments[i] is Node && (n.Fragments[i] as Node).Fragments[0] is Tag && ((n.Fragments[i] as Node).Fragments[0] as Tag).Name == "fonttbl")
                        {
                            var flag = false;
                            var node = n.Fragments[i] as Node;
                            for (int j = 0; j < node.Fragments.Length && !flag; ++j)
                            {
                                // Only font groups led by an \f tag are checked, and in each only
                                // its first \cpg. The search stops at the first font whose code
                                // page equals Encoding.Default.CodePage.
                                if (node.Fragments[j] is Node && (node.Fragments[j] as Node).Fragments[0] is Tag && ((node.Fragments[j] as Node).Fragments[0] as Tag).Name == "f")
                                {
                                    var fnode = node.Fragments[j] as Node;
                                    for (int r = 0; r < fnode.Fragments.Length; ++r)
                                    {
                                        if (fnode.Fragments[r] is Tag && (fnode.Fragments[r] as Tag).Name == "cpg")
                                        {
                                            flag = (fnode.Fragments[r] as Tag).Parameter == Encoding.Default.CodePage;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (flag) break;
                            (n.Fragments[i] as Node).InsertFragment((n.Fragments[i] as Node).Fragments.Length, Node.Parse("{\\f3\\fprq12\\cpg" + Encoding.Default.CodePage + " CS Standard;}"));
                            break;
                        }
                    }
                }
                var ids = Node.Parse(value);
                Node val;
                if (ids != null)
                {
                    var compatible = CompatibleMode;
                    var pl = ids.PlainTextFragments;
                    // tags is the formatting in effect at this group. Each text run keeps only
                    // those of its own tags that differ in name or parameter, so the surrounding
                    // formatting is not repeated.
                    var tags = this.Fragment.GetActualTags();
                    StringBuilder builder = new StringBuilder("{");
                    for (int i = 0; i < pl.Length; ++i)
                    {
                        // A final \par run is left out, so the value adds no paragraph break.
                        if (i + 1 == pl.Length && (pl[i]).ToString() == "\\par")
                            break;
                        var act = pl[i].GetActualTags();
                        bool flag = false;
                        for (int j = 0; j < act.Length; ++j)
                        {
                            bool f = false;
                            if (compatible)
                                f = (act[j].Name == "embo" || act[j].Name == "impr" || act[j].Name == "v");

                            for (int r = 0; r < tags.Length && !f; ++r)
                                f = tags[r].Name == act[j].Name && tags[r].Parameter == act[j].Parameter;

                            if (!f)
                            {
                                builder.Append(act[j]);
                                flag = true;
                            }
                        }
                        // A space ends the copied control words before the text.
                        if (flag)
                            builder.Append(" ");
                        builder.Append(pl[i]);
                    }
                    builder.Append("}");
                    val = Node.Parse("{\\mcval\\f3 " + builder + "}");
                }
                else
                {
                    // Text that does not parse as RTF is inserted as a single Plain. The prefix
                    // always becomes {\mcval\f3 because the literal ends in 'f', not a digit.
                    var plain = new Plain(value);
                    var font = "{\\mcval\\f";
                    if (!Char.IsDigit(font[font.Length - 1]))
                        font += "3";
                    font += " ";
                    val = Node.Parse(font + plain + "}");
                }
                // The old value group, found by its leading mcval tag, is replaced.
                for (int i = this.Fragment.Fragments.Length - 1; i >= 0; --i)
                    if (this.Fragment.Fragments[i] is Node && (this.Fragment.Fragments[i] as Node).Fragments.Length > 0 && (this.Fragment.Fragments[i] as Node).Fragments[0] is Tag && ((this.Fragment.Fragments[i] as Node).Fragments[0] as Tag).Name == "mcval")
                    {
                        this.Fragment.RemoveFragment(i);
                        break;
                    }
                // Parent is set so that the new group's parent chain leads back into the document.
                val.Parent = this.Fragment;
                this.Fragment.InsertFragment(this.Fragment.Fragments.Length, val);
            }
            catch
            {
            }
            // Errors anywhere in the update are swallowed. base.OnUpdate is still called with
            // value, which is the formula result when one was computed.
            base.OnUpdate(value);
        }

        public string ID
        {
            get => (Properties["id"] as string);
            protected set
            {
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException();
                Properties["id"] = value;
            }
        }

        public string Value
        {
            get
            {
                Fragment[] fr = null;
                // The first child group led by an mcval tag is used, and the text of every
                // fragment after that tag is joined.
                for (int i = 0; i < this.Fragment.Fragments.Length && fr == null; ++i)
                {
                    if (this.Fragment.Fragments[i] is Node)
                    {
                        var n = this.Fragment.Fragments[i] as Node;
                        if (n.Fragments[0] is Tag && (n.Fragments[0] as Tag).Name == "mcval")
                            fr = n.Fragments;
                    }
                }
                string val = "";
                for (int i = 1; i < fr.Length; ++i)
                    val += fr[i].ToString();
                return val;
            }
            set { OnUpdate(value); }
        }

        public bool CompatibleMode
        {
            get
            {
                object res = false;
                Properties.TryGetValue("mccmptbl", out res);
                // A missing key yields null and means false; a stored bool is returned as is, and
                // any other stored value means the marker is present.
                return res is bool b ? b : res != null;
            }
            set
            {
                Properties["mccmptbl"] = value;
            }
        }

        /// <summary>
        /// Compatibility mode is set when any direct fragment is an mccmptbl tag; ExplodedData is
        /// then cleared.
        /// </summary>
        internal DynamicText(Node fragment) : base(fragment)
        {
            Fragment[] frag = fragment.Fragments;
            for (int i = 0; i < frag.Length; ++i)
            {
                if (frag[i] is Tag)
                {
                    switch ((frag[i] as Tag).Name)
                    {
                        case "mccmptbl":
                            CompatibleMode = true;
                            break;
                    }
                }
            }
            ExplodedData = null;
        }
    }
}
