/*
 * Holds the current text format. Default starts from RtfTextFormat.Default and not from a zeroed
 * format.
 */
namespace Pelvira.Text.Rtf
{
	/// <summary>
	/// <see cref="RtfReader"/>が持つ読み取り状態を表現する構造体.
	/// </summary>
	public struct RtfReaderState
	{
		public static readonly RtfReaderState Default = new RtfReaderState
		{
			TextFormat = RtfTextFormat.Default,
		};

		public RtfTextFormat TextFormat;
	}
}
