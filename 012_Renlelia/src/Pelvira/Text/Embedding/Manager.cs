/*
 * Defines two kinds of object embedded in an RTF fragment of text. DynamicText holds a computed
 * value: OnUpdate optionally runs the value through a formula expression and rebuilds it as an RTF
 * group led by an mcval tag. That group replaces the previous one in Fragment, and the value is
 * recorded under the "val" property; ID and CompatibleMode are kept both in Properties and as tags
 * in the fragment. Geometry reads serialized geometry, its class id and display flags from
 * Properties. It deserializes the geometry on first access to ExplodedData and caches bounding
 * blocks derived from it. Both constructors are internal and inspect the fragment's leading tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Pelvira.DatabaseServices;
using Pelvira.Geometry;

using Pelvira;
using Pelvira.Text;

using Renlelia.Scripting.Expressions;


namespace Pelvira.Text.Embedding
{
    /// <summary>
    /// Объекты типа ДинТекст
    /// </summary>
    public class DynamicText : EmbeddedObject
    {
        protected override void OnUpdate(String value)
        {
            try
            {
                Object obj;
                // A formula applies only when the "formula" property exists and the incoming value
                // is non-empty. "##" is first collapsed to "#", then every "#" is replaced by the
                // value, so both spellings insert it; for example, formula "#*2" with value "5"
                // becomes the expression "5*2".
                if (Properties.TryGetValue("formula", out obj) && !String.IsNullOrEmpty(value.ToString()))
                {
                    try
                    {
                        // If parsing or evaluation throws, value keeps its original text, because
                        // the assignment happens only after Process returns.
                        value = new Operation(obj.ToString().Replace("##", "#").Replace("#", value)).Process(Context.DefaultContext).Value.ToString();
                    }
                    catch { }
                }

                // In compatible mode the document's font table must contain a font whose cpg code
                // page equals the system default code page. When none does, one is appended as
                // font 3, the font the value group below selects.
                if (CompatibleMode)
                {
                    // Ищем корневой узел и таблицу шрифтов
                    Pelvira.Text.RTF.Node root = Fragment;
                    // Walks up to the root group, since the font table sits at the top of the RTF
                    // document rather than under this fragment.
                    while (root.Parent != null)
                        root = root.Parent;
                    for (int i = 0; i < root.Fragments.Count; ++i)
                    {
                        Pelvira.Text.RTF.Node fontTable = root.Fragments[i] as Pelvira.Text.RTF.Node;
                        // A font table is a group whose first fragment is the fonttbl tag. Only
                        // the first such group is processed, because both paths below end with
                        // break.
                        if (fontTable != null
                         && fontTable.Fragments[0] is Pelvira.Text.RTF.Tag
                         && (fontTable.Fragments[0] as Pelvira.Text.RTF.Tag).Name == "fonttbl")
                        {
                            Boolean found = false;
                            // The search stops at the first font whose cpg parameter matches; a
                            // font without a cpg tag leaves found false and the search goes on.
                            for (int j = 0; j < fontTable.Fragments.Count && !found; ++j)
                            {
                                Pelvira.Text.RTF.Node font = fontTable.Fragments[j] as Pelvira.Text.RTF.Node;
                                if (font != null
                                 && font.Fragments[0] is Pelvira.Text.RTF.Tag
                                 && (font.Fragments[0] as Pelvira.Text.RTF.Tag).Name == "f")
                                {
                                    for (int k = 0; k < font.Fragments.Count; ++k)
                                        if (font.Fragments[k] is Pelvira.Text.RTF.Tag
                                         && (font.Fragments[k] as Pelvira.Text.RTF.Tag).Name == "cpg")
                                        {
                                            found = (font.Fragments[k] as Pelvira.Text.RTF.Tag).Parameter == System.Text.Encoding.Default.CodePage;
                                            break;
                                        }
                                }
                            }
                            if (found)
                                break;
                            // Добавляем шрифт с текущей кодовой страницей
                            fontTable.InsertFragment(fontTable.Fragments.Count, Pelvira.Text.RTF.Node.Parse(@"{\f3\fprq12\cpg" + System.Text.Encoding.Default.CodePage + " CS Standard;}"));
                            break;
                        }
                    }
                }

                // When Parse returns a node, the value is treated as RTF and its formatting is
                // flattened. When it returns null, the value is wrapped as plain text in the else
                // branch.
                Pelvira.Text.RTF.Node node = Pelvira.Text.RTF.Node.Parse(value);

                if (node != null)
                {
                    // Выполняем ВЫЧИСЛЯЕМОЕ ЗНАЧЕНИЕ
                    Boolean isCompatible = CompatibleMode;
                    Pelvira.Text.RTF.Plain[] fragments = node.PlainTextFragments;
                    // These are the formatting tags already in effect at this fragment. Any tag
                    // repeated with the same name and parameter is left out below, so the value
                    // inherits it instead of restating it.
                    Pelvira.Text.RTF.Tag[] parentTags = Fragment.GetActualTags();
                    StringBuilder sb = new StringBuilder("{");
                    // Each plain fragment is rewritten as its own effective formatting tags
                    // followed by its text, all inside one brace group, which removes the parsed
                    // value's nesting.
                    for (int i = 0; i < fragments.Length; ++i)
                    {
                        // Не стираем последний \par
                        if (i + 1 == fragments.Length && fragments[i].ToString() == @"\par")
                            break;
                        Pelvira.Text.RTF.Tag[] formatTags = fragments[i].GetActualTags();
                        Boolean added = false;
                        for (int j = 0; j < formatTags.Length; ++j)
                        {
                            Boolean skipTag = false;
                            // In compatible mode the RTF words embo, impr and v (emboss, engrave,
                            // hidden text) are never copied into the value.
                            if (isCompatible)
                            {
                                skipTag = formatTags[j].Name == "embo"
                                         || formatTags[j].Name == "impr"
                                         || formatTags[j].Name == "v";
                            }
                            // A tag counts as inherited only when both name and parameter match a
                            // parent tag; for example, \fs24 under a parent \fs20 is kept.
                            for (int k = 0; k < parentTags.Length && !skipTag; ++k)
                                skipTag = parentTags[k].Name == formatTags[j].Name
                                         && parentTags[k].Parameter == formatTags[j].Parameter;
                            if (!skipTag)
                            {
                                sb.Append(formatTags[j]);
                                added = true;
                            }

                        }
                        // A space separates the appended control words from the text, so the first
                        // characters of the text are not read as part of the last control word.
                        if (added)
                            sb.Append(" ");
                        sb.Append(fragments[i]);
                    }
                    sb.Append("}");
                    // The flattened group is wrapped in an outer group that starts with the mcval
                    // marker and selects font 3. The Value getter and the removal loop below look
                    // for this marker.
                    node = Pelvira.Text.RTF.Node.Parse(@"{\mcval\f3 " + sb + "}");
                }
                else
                {
                    // Plain text is wrapped the same way, in an mcval group that selects font 3.
                    Pelvira.Text.RTF.Plain fragment = new Pelvira.Text.RTF.Plain(value);
                    String font_tag = @"{\mcval\f";
                    if (!Char.IsDigit(font_tag[font_tag.Length - 1]))
                        font_tag += "3";
                    font_tag += " ";
                    node = Pelvira.Text.RTF.Node.Parse(font_tag + fragment + "}");
                }
                // Removes the previous value node, found by its leading mcval tag, before the
                // new one is appended.
                for (int i = Fragment.Fragments.Count - 1; i >= 0; --i)
                {
                    Pelvira.Text.RTF.Node prev = Fragment.Fragments[i] as Pelvira.Text.RTF.Node;
                    if (prev != null && prev.Fragments.Count > 0
                     && prev.Fragments[0] is Pelvira.Text.RTF.Tag
                     && (prev.Fragments[0] as Pelvira.Text.RTF.Tag).Name == "mcval")
                    {
                        Fragment.RemoveFragment(i);
                        break;
                    }
                }
                // The parent link is set before insertion, so the new node sits as the last child.
                node.Parent = Fragment;
                Fragment.InsertFragment(Fragment.Fragments.Count, node);
                // Stores the final value: the formula result when a formula ran, not the raw
                // input.
                Properties["val"] = value;
            }
            catch
            { }
            // This call sits outside the try, so the base update runs with the possibly rewritten
            // value even when building the RTF failed.
            base.OnUpdate(value);
        }

        public String ID
        {
            get
            {
                return Properties["id"] as String;
            }
            set
            {
                // A null or empty id is rejected before the fragment or Properties change.
                if (String.IsNullOrEmpty(value))
                    throw new ArgumentNullException();
                // Looks for a child group whose second fragment is the mcid tag, the layout
                // produced by the Parse call below. The fragment at index 3 of that group is taken
                // as the id text and replaced in place.
                Int32 i = 0;
                for (; i < Fragment.Fragments.Count; ++i)
                    if (Fragment.Fragments[i]   is Pelvira.Text.RTF.Node
                     && (Fragment.Fragments[i] as Pelvira.Text.RTF.Node).Fragments.Count > 1
                     && (Fragment.Fragments[i] as Pelvira.Text.RTF.Node).Fragments[1] is Pelvira.Text.RTF.Tag
                     && ((Fragment.Fragments[i] as Pelvira.Text.RTF.Node).Fragments[1] as Pelvira.Text.RTF.Tag).Name == "mcid")
                    {
                        (Fragment.Fragments[i] as Pelvira.Text.RTF.Node).RemoveFragment(3);
                        (Fragment.Fragments[i] as Pelvira.Text.RTF.Node).InsertFragment(3, new Pelvira.Text.RTF.Plain(value));
                        break;
                    }
                // The index reaches the end only when no mcid group was found. In that case a new
                // ignorable {\*\mcid ...} destination group is appended.
                if (i == Fragment.Fragments.Count)
                    Fragment.InsertFragment(Fragment.Fragments.Count, Pelvira.Text.RTF.Node.Parse(@"{\*\mcid " + value + "}", 0, false, false));
                Properties["id"] = value;
            }
        }

        public String Value
        {
            get
            {
                // Uses the first child group that starts with the mcval tag. It joins every
                // fragment after that tag, so the result is the RTF text of the stored group
                // rather than the plain value in Properties["val"].
                IList<Pelvira.Text.RTF.Fragment> valNode = null;
                for (int i = 0; i < Fragment.Fragments.Count && valNode == null; ++i)
                    if (Fragment.Fragments[i] is Pelvira.Text.RTF.Node)
                    {
                        Pelvira.Text.RTF.Node frag = Fragment.Fragments[i] as Pelvira.Text.RTF.Node;
                        if (frag.Fragments[0] is Pelvira.Text.RTF.Tag
                         && (frag.Fragments[0] as Pelvira.Text.RTF.Tag).Name == "mcval")
                            valNode = frag.Fragments;
                    }
                String s = "";
                for (int i = 1; i < valNode.Count; ++i)
                    s += valNode[i];
                return s;
            }

            set
            {
                // Properties["val"] is written first. OnUpdate then overwrites it with the formula
                // result when a formula applies.
                Properties["val"] = value;
                this.OnUpdate(value);
            }
        }

        /// <summary>
        /// Совместимый режим ДинТекста с элементами немета
        /// </summary>
        public Boolean CompatibleMode
        {
            get
            {
                object isCompatibleMode = false;
                Properties.TryGetValue(@"mccmptbl", out isCompatibleMode);
                // A stored Boolean is returned as is. A missing key gives false; any other stored
                // value is true unless it is an empty string.
                return isCompatibleMode is Boolean ? (Boolean)isCompatibleMode
                    : isCompatibleMode != null && (isCompatibleMode as String) != "";
            }
            set
            {
                // The setter stores a Boolean, which the getter above reads back as is.
                Properties[@"mccmptbl"] = value;
            }
        }

        // Конструкор. Не для вызова извне
        internal DynamicText(Pelvira.Text.RTF.Node fragment)
            : base(fragment)
        {
            // Compatible mode is switched on when any direct tag of the fragment is mccmptbl. It
            // is never switched off here.
            IList<Pelvira.Text.RTF.Fragment> tags = fragment.Fragments;
            for (int i = 0; i < tags.Count; i++)
            {
                if (tags[i] is Pelvira.Text.RTF.Tag)
                {
                    string tagname = (tags[i] as Pelvira.Text.RTF.Tag).Name;
                    if (tagname == "mccmptbl")
                        CompatibleMode = true;
                }
            }
            ExplodedData = null;
        }
    }

    /// <summary>
    /// Геометрия или аббразец штриховки.
    /// Основной класс для хранения результирующей геометрии и спозиционированного дубля Объекта
    /// </summary>
    public class Geometry : EmbeddedObject
    {
        /// <summary>
        /// Идентификатор сохраненного класса
        /// </summary>
        public Guid ClassGuid
        {
            // The "class" property takes precedence over "guid", and with neither the empty Guid
            // is returned. A stored value that is not a parsable Guid string makes the Guid
            // constructor throw; for example, "" throws FormatException.
            get
            {
                Object o = null;
                if (Properties.TryGetValue("class", out o) == true)
                    return new Guid(o as string ?? "");
                else
                    return Properties.TryGetValue("guid", out o) == true ? (new Guid(o as string ?? "")) : new Guid();
            }
        }

        /// <summary>
        /// Сериализованная геометрия
        /// </summary>
        public String Stream
        {
            get
            {
                Object o = "";
                // The initial "" is replaced by TryGetValue, so the result is null unless a string
                // is stored under "stream".
                Properties.TryGetValue("stream", out o);
                return o as string;
            }
        }

        /// <summary>
        /// Признак обобщения
        /// </summary>
        public ZoomState Zoomed
        {
            get
            {
                Object o = "";
                Properties.TryGetValue("zoom", out o);
                // Only the string "-1" means Zoomed. A null value gives Unknown, and any other
                // value gives None; for example, "0" gives None.
                return o == null ? ZoomState.Unknown : (o as string == "-1" ? ZoomState.Zoomed : ZoomState.None);
            }
        }

        /// <summary>
        /// Признак переопределения стиля
        /// </summary>
        public Boolean StyleOverriden
        {
            get
            {
                Object o = false;
                Properties.TryGetValue("style", out o);
                // As with Zoomed, "-1" is the only value read as true.
                return o == null ? false : (o as string == "-1" ? true : false);
            }
        }

        /// <summary>
        /// Вертикальное выравнивание
        /// </summary>
        public Pelvira.Text.VerticalAlignment VerticalAlign
        {
            get
            {
                Object verticalAlign = "";
                Properties.TryGetValue("vert", out verticalAlign);
                // "center" maps to Middle and "top" to Top. A missing value or any other text
                // gives Baseline.
                return verticalAlign == null ? VerticalAlignment.Baseline : (verticalAlign as string == "center" ? VerticalAlignment.Middle
                            : verticalAlign as string == "top" ? VerticalAlignment.Top : VerticalAlignment.Baseline);
            }
        }

        /// <summary>
        /// Функция доступа к результирующей геометрии
        /// </summary>
        public override EntityGeometry[] ExplodedData
        {
            get
            {
                // The array is deserialized on first access and cached in the base property, so
                // later reads skip deserialization. A null result from Deserialize is not cached,
                // so the next read deserializes again.
                return base.ExplodedData ?? (base.ExplodedData = GeometrySerializator.Deserialize(this.ClassGuid, this.Stream));
            }
            protected set
            {
                base.ExplodedData = value;
            }
        }

        /// <summary>
        /// Функция доступа к цилиндру охвата результирующей геометрии
        /// </summary>
        public override BoundBlock BoundBlock
        {
            get
            {
                // The box is computed once from ExplodedData and cached in the base property. Only
                // parts whose BndBlock is valid contribute; for example, parts spanning x 0..2 and
                // 1..5 give origin x 0 and x extent 5. With no valid parts the minima stay at
                // Double.MaxValue and the maxima at Double.MinValue.
                if (base.BoundBlock == null)
                {
                    EntityGeometry[] geomData = ExplodedData;
                    double bndMinX = Double.MaxValue;
                    double bndMaxX = Double.MinValue;
                    double bndMinY = Double.MaxValue;
                    double bndMaxY = Double.MinValue;
                    double bndMinZ = Double.MaxValue;
                    double bndMaxZ = Double.MinValue;
                    for (int i = 0; i < geomData.Length; i++)
                    {
                        if (geomData[i].BndBlock.IsValid == true)
                        {
                            Point3d minPt = geomData[i].BndBlock.GetMinimumPoint();
                            Point3d maxPt = geomData[i].BndBlock.GetMaximumPoint();
                            bndMinX = Math.Min(bndMinX, minPt.X);
                            bndMaxX = Math.Max(bndMaxX, maxPt.X);
                            bndMinY = Math.Min(bndMinY, minPt.Y);
                            bndMaxY = Math.Max(bndMaxY, maxPt.Y);
                            bndMinZ = Math.Min(bndMinZ, minPt.Z);
                            bndMaxZ = Math.Max(bndMaxZ, maxPt.Z);
                        }
                    }

                    // The result is axis-aligned: an origin at the minimum corner plus one vector
                    // per axis whose length is that axis's extent.
                    base.BoundBlock = new BoundBlock(new Point3d(bndMinX, bndMinY, bndMinZ),
                                              new Vector3d(bndMaxX - bndMinX, 0, 0),
                                              new Vector3d(0, bndMaxY - bndMinY, 0),
                                              new Vector3d(0, 0, bndMaxZ - bndMinZ));
                }
                return base.BoundBlock;
            }
            protected set
            {
                base.BoundBlock = value;
            }
        }

        /// <summary>
        /// Функция доступа к ортогональному цилиндру охвата результирующей геометрии
        /// </summary>
        public override BoundBlock OrthoBoundBlock
        {
            get
            {
                // Same computation as BoundBlock, but over each part's OrthoBndBlock, cached
                // separately.
                if (base.OrthoBoundBlock == null)
                {
                    EntityGeometry[] geomData = ExplodedData;
                    double bndMinX = Double.MaxValue;
                    double bndMaxX = Double.MinValue;
                    double bndMinY = Double.MaxValue;
                    double bndMaxY = Double.MinValue;
                    double bndMinZ = Double.MaxValue;
                    double bndMaxZ = Double.MinValue;
                    for (int i = 0; i < geomData.Length; i++)
                    {
                        if (geomData[i].OrthoBndBlock.IsValid == true)
                        {
                            Point3d minPt = geomData[i].OrthoBndBlock.GetMinimumPoint();
                            Point3d maxPt = geomData[i].OrthoBndBlock.GetMaximumPoint();
                            bndMinX = Math.Min(bndMinX, minPt.X);
                            bndMaxX = Math.Max(bndMaxX, maxPt.X);
                            bndMinY = Math.Min(bndMinY, minPt.Y);
                            bndMaxY = Math.Max(bndMaxY, maxPt.Y);
                            bndMinZ = Math.Min(bndMinZ, minPt.Z);
                            bndMaxZ = Math.Max(bndMaxZ, maxPt.Z);
                        }
                    }

                    base.OrthoBoundBlock = new BoundBlock(new Point3d(bndMinX, bndMinY, bndMinZ),
                                              new Vector3d(bndMaxX - bndMinX, 0, 0),
                                              new Vector3d(0, bndMaxY - bndMinY, 0),
                                              new Vector3d(0, 0, bndMaxZ - bndMinZ));
                }
                return base.OrthoBoundBlock;
            }
            protected set
            {
                base.OrthoBoundBlock = value;
            }
        }

        // Конструктор. Не для вызова извне
        internal Geometry(Pelvira.Text.RTF.Node fragment)
            : base(fragment)
        {
            {
                IList<Pelvira.Text.RTF.Fragment> frags = fragment.Fragments;
                int j = 1;
                // The mcobj tag must be at index 1, or at index 2 when index 1 holds mccmptbl.
                // Otherwise the fragment is rejected with ArgumentException.
                j += (frags[1] as Pelvira.Text.RTF.Tag) != null && (frags[1] as Pelvira.Text.RTF.Tag).Name == @"mccmptbl" ? 1 : 0;
                if ((frags[j] as Pelvira.Text.RTF.Tag) == null || (frags[j] as Pelvira.Text.RTF.Tag).Name != @"mcobj")
                    throw new ArgumentException("Invalid embed type");
            }
        }
    }
}
