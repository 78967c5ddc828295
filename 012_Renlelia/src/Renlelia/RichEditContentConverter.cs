/*
 * Normalizes rich text by passing it through the RichEdit control: cross-references are converted
 * first, the text is loaded into a new RichEdit, trailing empty paragraphs are removed from the
 * parsed elements, and the control writes the result back as RTF with a 10-point document font.
 */
using System;
using Pelvira.Text;

namespace Renlelia
{
    /// <summary>
    /// Serializable holder for a content string that is fixed at construction.
    /// </summary>
    [Serializable]
    public class RichEditTextFormat
    {
        public const string FORMAT_NAME = "RichEditFormat";

        private string _content;
        public string Content
        {
            get { return _content; }
        }

        public RichEditTextFormat(string content)
        {
            _content = content;
        }
    }

    internal static class RichEditContentConverter
    {
        public static string Convert(string richText)
        {
            richText = McEmbedHelper.ConvertAllCxRefs(richText);

            RichEdit richEdit = new RichEdit();
            var curFontDescriptior = richEdit.DocumentFont;
            // Keeps the control's default font family but sets the size to 10 points.
            curFontDescriptior = new System.Drawing.Font(curFontDescriptior.FontFamily, 10f);

            richEdit.Rtf = richText;

            var curElements = richEdit.document.Elements;
            // Trimming runs only with more than two elements: a delimiter followed by
            // whitespace-only text is removed, then a delimiter left at the end goes too, e.g.
            // [text, delim, delim, " "] ends as [text].
            if (richEdit.document.Elements.Count > 2)
            {
                RichEdit.Element lastEl = richEdit.document.Elements[richEdit.document.Elements.Count - 1];

                if (richEdit.document.Elements[richEdit.document.Elements.Count - 2] is RichEdit.ParagraphDelimiter
                    && lastEl is RichEdit.PrintText
                    && (lastEl as RichEdit.PrintText).Text.IsNullOrWhiteSpace())
                    curElements.RemoveRange(curElements.Count - 2, 2);
                if (richEdit.document.Elements.Count > 0
                    && richEdit.document.Elements[richEdit.document.Elements.Count - 1] is RichEdit.ParagraphDelimiter)
                    curElements.RemoveRange(curElements.Count - 1, 1);
            }

            richEdit.DocumentFont = curFontDescriptior;
            return richEdit.Rtf;
        }
    }
}
