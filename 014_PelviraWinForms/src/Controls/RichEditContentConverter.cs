/*
 * Normalizes rich text through a scratch RichEdit or an RTF node tree. Both methods first convert
 * cross-references with McEmbedHelper. Convert trims trailing empty paragraphs and applies a
 * 10-point font in the document's font family. RemoveEmbds replaces each embedded block with the
 * visible embed's fragments after the first.
 */
using Pelvira.Text;
using Pelvira.Text.RTF;
using System;
using System.Drawing;

namespace Pelvira.WinForms.Controls
{
	internal static class RichEditContentConverter
	{
		static public string Convert(string sRichText)
		{
			sRichText = Pelvira.Text.McEmbedHelper.ConvertAllCxRefs(sRichText);
			var rdWrk = new RichEdit();
			var fnt = new Font(rdWrk.DocumentFont.FontFamily, 10);
			// Turns the Unicode escape for character 9 (tab) into the RTF tab control word.
			sRichText = sRichText.Replace("\\u9?", "\\tab ");
			rdWrk.Rtf = sRichText;
			var elements = rdWrk.Document.Elements;

			if (rdWrk.Document.Elements.Count > 2)
			{
				var Last = rdWrk.Document.Elements[rdWrk.Document.Elements.Count - 1];
				var PrLast = rdWrk.Document.Elements[rdWrk.Document.Elements.Count - 2];
				// For example, [text, delimiter, " "] loses its last two elements, leaving [text].
				if (PrLast is RichEdit.ParagraphDelimiter && Last is RichEdit.PrintText && (Last as RichEdit.PrintText).Text.IsNullOrWhiteSpace())
				{
					elements.RemoveRange(elements.Count - 2, 2);
				}

				if (rdWrk.Document.Elements.Count > 0 && rdWrk.Document.Elements[rdWrk.Document.Elements.Count - 1] is RichEdit.ParagraphDelimiter)
				{
					elements.RemoveRange(elements.Count - 1, 1);
				}
			}

			rdWrk.DocumentFont = fnt;
			return rdWrk.Rtf;
		}

		static public string RemoveEmbds(string sRichText)
		{
			string sResult = string.Empty;

			sRichText = Pelvira.Text.McEmbedHelper.ConvertAllCxRefs(sRichText);
			var node = Pelvira.Text.RTF.Node.Parse(sRichText, true);
			if (node == null)
			{
				// Unparsable input comes back with only its cross-references converted.
				return sRichText;
			}

			for(int i = 0; i < node.Fragments.Count; i++)
			{
				if (node.Fragments[i] is Node && RichEdit.McEmbededBlock.IsMcEmbededBlock(node.Fragments[i] as Pelvira.Text.RTF.Node))
				{
					var visEmbd = McEmbedHelper.GetVisibleEmbedNode(node.Fragments[i] as Pelvira.Text.RTF.Node);
					if (visEmbd != null && visEmbd.Fragments.Count >= 1)
					{
						var listFragmentsInEmbed = new System.Collections.Generic.List<Pelvira.Text.RTF.Fragment>(visEmbd.Fragments).GetRange(1, visEmbd.Fragments.Count - 1);
						node.RemoveFragment(i);
						// Inserting in reverse at the same index keeps the fragments in their
						// original order.
						for (int j = listFragmentsInEmbed.Count - 1; j > -1; j--)
						{
							node.InsertFragment(i, listFragmentsInEmbed[j]);
						}

						// Skips past the inserted fragments. When nothing was inserted, the index
						// steps back one, so the fragment that shifted into i is still checked.
						i = i + listFragmentsInEmbed.Count - 1;
					}
				}
			}

			sResult = node.ToString();

			return sResult;
		}
	}
}
