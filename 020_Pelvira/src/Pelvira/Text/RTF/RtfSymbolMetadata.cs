using System;

namespace Pelvira.Text.Rtf
{
	/// <summary>
	/// Represents the metadata of a symbol control word.
	/// </summary>
	public class RtfSymbolMetadata : RtfControlWordMetadata
	{
		private string _symbolReplacementText;

		/// <summary>
		/// Initializes a new instance of the <see cref="RtfSymbolMetadata"/> class.
		/// </summary>
		/// <param name="symbolReplacementText">Replacement for the control word.</param>
		public RtfSymbolMetadata(string symbolReplacementText)
			: base(RtfControlWordType.Symbol)
		{
			// Null is stored as an empty string, so expanding the symbol then produces no
			// characters and never fails.
			_symbolReplacementText = (symbolReplacementText != null ? symbolReplacementText : String.Empty);
		}

		/// <summary>
		/// Gets the replacement of this control word.
		/// </summary>
		public string SymbolReplacementText
		{
			get { return _symbolReplacementText; }
		}
	}
}
