/*
 * Checks RichEdit loading RTF, editing through the caret, formatting, undo and saving; each saved
 * Rtf is reloaded into a new RichEdit to see what was written.
 */
using System.Linq;
using Pelvira.WinForms.Controls;
using Xunit;

namespace WinForms.Tests
{
	public class RichEditTests
	{
		const string source = @"{\rtf1\ansi{\fonttbl{\f0\fnil Arial;}}\f0\fs20 one two\par three}";

		static RichEdit load()
		{
			return new RichEdit { Rtf = source };
		}

		// Text positions: the caret counts the leading paragraph delimiter as one more.
		static void select(RichEdit edit, int start, int length)
		{
			// For select(edit, 4, 3) the position becomes 7 and the caret selects 3 characters
			// from 5, which is "two".
			edit.Position = start + length;
			edit.Caret.SelectionStart = start + 1;
			edit.Caret.SelectionLength = length;
		}

		[Fact]
		public void RtfIsLoadedEditedAndSaved()
		{
			using (RichEdit edit = load())
			{
				Assert.Equal("one two\r\nthree", edit.Text);
				select(edit, 4, 3);
				edit.Delete();
				// Only "two" is gone; the space before it stays.
				Assert.Equal("one \r\nthree", edit.Text);
				using (RichEdit saved = new RichEdit { Rtf = edit.Rtf })
					Assert.Equal("one \r\nthree", saved.Text);
			}
		}

		[Fact]
		public void EffectCoversTheSelectionOnly()
		{
			using (RichEdit edit = load())
			{
				select(edit, 4, 3);
				edit.SetEffect(RichEdit.Effects.Bold);
				using (RichEdit saved = new RichEdit { Rtf = edit.Rtf })
				{
					// Runs of white space only are dropped, leaving one run per word, and only
					// "two" is bold.
					var runs = saved.Document.Elements.OfType<RichEdit.PrintText>().Where(t => t.Text.Trim().Length > 0).ToList();
					Assert.Equal(new[] { "one", "two", "three" }, runs.Select(t => t.Text.Trim()));
					Assert.Equal(new[] { false, true, false }, runs.Select(t => t.TextProperties.Font.Bold));
				}
			}
		}

		[Fact]
		public void UndoRestoresTheText()
		{
			using (RichEdit edit = load())
			{
				// Deleting "one " and undoing once restores the loaded text.
				select(edit, 0, 4);
				edit.Delete();
				Assert.Equal("two\r\nthree", edit.Text);
				edit.History.Undo();
				Assert.Equal("one two\r\nthree", edit.Text);
			}
		}

		[Fact]
		public void PlainTextKeepsBackslashesAndBraces()
		{
			// The Text setter takes plain text, so \b and the braces stay as characters.
			using (RichEdit edit = new RichEdit { Text = @"C:\b{x}" })
				Assert.Equal(@"C:\b{x}", edit.Text);
		}

		[Fact]
		public void TabAtTheStartOfAParagraphGoesBeforeItsText()
		{
			using (RichEdit edit = load())
			{
				// Position 8 is the start of the second paragraph, so the tab goes before "three".
				edit.Position = 8;
				edit.Caret.Insert("\t");
				Assert.Equal("one two\r\n\tthree", edit.Text);
			}
		}

		[Fact]
		public void ColourEntriesWithOtherWordsKeepTheirIndex()
		{
			// Entry 0 of the colour table is empty and entry 1 has an extra \ctint word; \cf2 must
			// still pick the blue entry.
			using (RichEdit edit = new RichEdit { Rtf = @"{\rtf1\ansi{\colortbl;\red255\green0\blue0\ctint128;\red0\green0\blue255;}\cf2 blue}" })
				Assert.Equal(System.Drawing.Color.Blue.ToArgb(), edit.Document.Elements.OfType<RichEdit.PrintText>().Single(t => t.Text == "blue").TextProperties.Brush.Color.ToArgb());
		}

		[Fact]
		public void ListsAreNumberedAsTheirOverridesNameThemAndKeepItWhenSaved()
		{
			const string lists = @"{\rtf1\ansi{\*\listtable{\list\listtemplateid-11{\listlevel\levelnfc0\levelstartat1{\leveltext\'02\'00.;}{\levelnumbers\'01;}}\listid900}"
				+ @"{\list\listtemplateid-22{\listlevel\levelnfc4\levelstartat1{\leveltext\'02\'00);}{\levelnumbers\'01;}}\listid800}}"
				+ @"{\*\listoverridetable{\listoverride\listid800\listoverridecount0\ls1}{\listoverride\listid900\listoverridecount0\ls2}}\pard\ls1 one\par\pard\ls2 two}";
			// \ls1 names list 800 and \ls2 names list 900, the reverse of the list table order, so
			// the numbers follow each override's listid, and the saved copy keeps them.
			using (RichEdit edit = new RichEdit { Rtf = lists })
			using (RichEdit saved = new RichEdit { Rtf = edit.Rtf })
				foreach (RichEdit e in new[] { edit, saved })
					Assert.Equal(new[] { "a", "1" }, e.Document.Elements.OfType<RichEdit.ParagraphDelimiter>().Select(d => d.GetRawNumber()));
		}
	}
}
