/*
 * _paragraphClosed makes paragraph breaks idempotent: CloseCurrentParagraph writes one \par to the
 * current buffer, and only after that does BeginNewParagraph add one line break to UnicodeText.
 */
namespace Pelvira.Text.Rtf
{
	partial class RtfWriter
	{
		public void BeginNewParagraph()
		{
			if (DocumentState != RtfWriterDocumentState.Opened)
			{
				return;
			}

			if (_paragraphClosed)
			{
				_unicodeTextBuffer.Append("\r\n");
				_paragraphClosed = false;
			}
		}

		public void CloseCurrentParagraph()
		{
			if (DocumentState != RtfWriterDocumentState.Opened)
			{
				return;
			}

			if (!this._paragraphClosed)
			{
				McStringBuilder currentBuffer = CurrentBuffer;

				currentBuffer.Append("\\par\r\n");
				_lastTextIsControlText = false;

				this._paragraphClosed = true;
			}
		}
	}
}
