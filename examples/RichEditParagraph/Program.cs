// Example of the rich-text editor of the WinForms library (014, mapiforms): the RTF file beside
// the program is opened in RichEdit, a paragraph is inserted at the end through the control's
// commands, and the text is saved as RTF. RichEdit is a WinForms control: run it under Xvfb.
using System;
using System.IO;
using Pelvira.WinForms.Controls;

internal static class Program
{
	private static void Main()
	{
		string folder = AppDomain.CurrentDomain.BaseDirectory;
		string saved = Path.Combine(folder, "RichEditParagraph.saved.rtf");
		using (RichEdit edit = new RichEdit { Rtf = File.ReadAllText(Path.Combine(folder, "RichEditParagraph.rtf")) })
		{
			Console.WriteLine("opened: " + edit.Text.Replace("\r\n", " / "));
			edit.Position = edit.Caret.GetEndTextPosition();
			edit.InsertTextBlock("\r");
			edit.InsertTextBlock("Raise the parapet to 1.1 m.");
			Console.WriteLine("edited: " + edit.Text.Replace("\r\n", " / "));
			File.WriteAllText(saved, edit.Rtf);
		}
		Console.WriteLine("saved " + Path.GetFileName(saved));
	}
}
