/*
 * Checks two things: Node.Parse, which builds a tree whose ToString writes RTF back and whose
 * PlainText gives the visible text; and RtfFilter, which converts between TT text, where
 * embeddings are \mcembed groups, and CxEdit text, where they are hidden \v markup.
 */
using System;
using System.Linq;
using Pelvira.Text.RTF;
using Pelvira.Text.Rtf;
using Xunit;

public class RtfTests
{
    const string Doc = @"{\rtf1\ansi\ansicpg1251{\fonttbl{\f0\fcharset204 Arial;}}\pard Plain \b bold\b0  and \i italic\i0\par \'cf\'f0\u1080?\par{\mcembed\mcref{\*\mcid 42}{\mcval Sheet 3}}\par}";

    [Fact]
    public void TreeReadsFormattingTextAndEmbeddingsAndWritesThemBack()
    {
        Node root = Node.Parse(Doc);

        Tag[] tags = root.Fragments.OfType<Tag>().ToArray();
        Assert.Equal(new[] { "rtf", "ansi", "ansicpg", "pard", "b", "b", "i", "i", "par", "par", "par" }, tags.Select(t => t.Name));
        Assert.Equal("", tags[4].StringParameter);
        // A numeric suffix is split from the name: \b0 gives Parameter 0 and StringParameter "0",
        // while plain \b has an empty StringParameter.
        Assert.Equal(0, tags[5].Parameter);
        Assert.Equal("0", tags[5].StringParameter);
        // \'xx decoded through \ansicpg, \u with its alternate skipped; no font names, no
        // delimiting spaces.
        Assert.Equal("Plain bold and italicПриSheet 3", root.PlainText);
        Node embed = root.Fragments.OfType<Node>().Last();
        Assert.Equal("mcembed", ((Tag)embed.Fragments[0]).Name);
        // Fragment 0 is \mcembed, 1 is \mcref and 2 is the \*\mcid group, which writes itself back
        // unchanged.
        Assert.Equal(@"{\*\mcid 42}", embed.Fragments[2].ToString());

        string written = root.ToString();
        Assert.Equal(written, Node.Parse(written).ToString());
        Assert.Equal(root.PlainText, Node.Parse(written).PlainText);
        Assert.Contains(@"\b bold\b0  and \i italic\i0\par", written);
        Assert.Contains(@"{\mcembed\mcref{\*\mcid 42}{\mcval Sheet 3}}", written);
    }

    [Fact]
    public void PlainTextIsEscapedAndOnlyRtfDocumentsPassTheCheck()
    {
        Node plain = Node.ForceParse(@"a{b}\c ж");
        Assert.Equal(@"{\rtf1 a\{b\}\\c \u1078?}", plain.ToString());
        Assert.Equal(@"a{b}\c ж", plain.PlainText);
        Assert.Equal("x{y}", new Plain(@"x\{y\}", true).Text);

        // With the check flag, Parse returns null unless the input is a closed group opened by
        // \rtf; without it any group parses, but an extra closing brace still throws.
        Assert.Null(Node.Parse("plain text", true));
        Assert.Null(Node.Parse(@"{\rtf1 open", true));
        Assert.Null(Node.Parse(@"{\b group}", true));
        Assert.NotNull(Node.Parse(@"{\b group}"));
        Assert.Throws<FormatException>(() => Node.Parse(@"{\rtf1 a}}"));
    }

    [Fact]
    public void EngineWritesEmbeddingsAndParagraphsInBothFormats()
    {
        string rtf = @"{\rtf1\ansi\pard one\par two{\mcembed\mcobj{\mcval Box}} and {\mcembed\mcref{\*\mcid 42}{\mcval Sheet 3}}\par}";

        // CxEdit writes the reference as hidden \v\embo markup around its visible value, and
        // writes the object embedding as an <obj element.
        string cx = RtfFilter.Filter(rtf, RtfFormat.CxEdit, RtfFeatures.All, RtfReaderFlags.None);
        Assert.Contains(@"\v\embo\impr <ref id=""42"">\v0\embo0 Sheet 3\v\embo </ref>", cx);
        Assert.Contains(@"<obj", cx);

        string tt = RtfFilter.Filter(cx, RtfFormat.TT, RtfFeatures.All, RtfReaderFlags.None);
        Assert.Contains(@"{\mcembed\mcref{\*\mcid 42}{\mcval Sheet 3}}", tt);
        Assert.Contains(@"{\mcembed\mcobj", tt);
        Assert.Contains(@"{\mcval Box}}", tt);
        Assert.Equal(2, tt.Split(new[] { @"\par" }, StringSplitOptions.None).Length - 1);
    }

    [Fact]
    public void PlainTextOfANameHasItsWhiteSpaceCollapsedOnlyWhenAsked()
    {
        string rtf = @"{\rtf1\ansi\pard  Beam \b  B1\b0   \par}";
        // The flag trims both ends and collapses the runs of spaces around \b and \b0.
        Assert.Equal("Beam B1", RtfFilter.Filter(rtf, RtfFormat.TT, RtfFeatures.None, RtfReaderFlags.TrimMultipleWhitespaces));
        Assert.NotEqual("Beam B1", RtfFilter.Filter(rtf, RtfFormat.TT, RtfFeatures.None, RtfReaderFlags.None));
    }

    [Fact]
    public void HiddenTextAtTheEndOfTheInputIsKept()
    {
        // The input ends inside a \v run with no closing brace; HiddenTextAllowed keeps that B1.
        Assert.Equal("Beam B1", RtfFilter.Filter(@"{\rtf1\ansi\pard Beam \v B1", RtfFormat.TT, RtfFeatures.All, RtfReaderFlags.HiddenTextAllowed));
    }

    [Fact]
    public void AHyperlinkWithItsLabelInOneHiddenRunKeepsTheLabelAndEnds()
    {
        // The hidden <a> element becomes an \mchref embedding holding its address and label, and
        // the text after \v0 follows the group.
        string tt = RtfFilter.Filter(@"{\rtf1\ansi\pard See \v<a href=""http://x"">site</a>\v0  now\par}", RtfFormat.TT, RtfFeatures.All, RtfReaderFlags.None);
        Assert.Contains(@"{\mcembed\mchref{\*\mcaddress http://x}{\mcval site}}now", tt);
    }

    [Fact]
    public void TheSpecLeaderOfASpecPositionReferenceIsRead()
    {
        string rtf = @"{\rtf1\ansi\pard No {\mcembed\mcspcref{\*\mcobj 11111111-2222-3333-4444-555555555555}{\*\mcspec 21111111-2222-3333-4444-555555555555}{\*\mcrecord 7}{\*\mcpos 8}{\mcval 4}}\par}";
        Assert.Contains(@"{\*\mcobj 11111111-2222-3333-4444-555555555555}", RtfFilter.Filter(rtf, RtfFormat.TT, RtfFeatures.All, RtfReaderFlags.None));
    }

    [Fact]
    public void TextAfterAReferenceTemplateWrittenAsTTStaysOutsideIt()
    {
        string tt = RtfFilter.Filter(@"{\rtf1\ansi\pard Sheet \v <ref class=""{11111111-2222-3333-4444-555555555555}"" type=""1"" name=""Mark"" formula=""f"">\v0 B1\v </ref>\v0  of 3\par}", RtfFormat.TT, RtfFeatures.All, RtfReaderFlags.None);
        Assert.EndsWith("of 3", RtfFilter.Filter(tt, RtfFormat.TT, RtfFeatures.All, RtfReaderFlags.None));
    }
}
