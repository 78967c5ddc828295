namespace Pelvira.Text.Rtf
{
	/// <summary>
	/// テキストの書式を表す構造体.
	/// </summary>
	public struct RtfTextFormat
	{
		/// <summary>
		/// 17 is in half-points, so text appears at 8.5 pt; both colours begin as the automatic
		/// default.
		/// </summary>
		public static readonly RtfTextFormat Default = new RtfTextFormat
		{
			FontSize = 17,
			ForegroundColor = RtfColor.Default,
			BackgroundColor = RtfColor.Default,
		};


		/// <summary>
		/// ベースラインの配置を取得または設定する.
		/// </summary>
		public RtfBaselineAlignment BaselineAlignment;


		/// <summary>
		/// フォントサイズを取得または設定する.
		/// </summary>
		/// <remarks>
		/// RTFのフォントサイズはハーフポイントで保持するため、
		/// Wordで表示されるフォントサイズの2倍の大きさになっている。
		/// </remarks>
		public int FontSize;


		/// <summary>
		/// テキスト修飾を取得または設定する.
		/// </summary>
		public RtfTextDecorations TextDecorations;


		/// <summary>
		/// テキストが隠されているかどうかを取得または設定する.
		/// </summary>
		public bool TextHidden;


		/// <summary>
		/// 背景色を取得または設定する.
		/// </summary>
		public RtfColor BackgroundColor;


		/// <summary>
		/// テキストの色を取得または設定する.
		/// </summary>
		public RtfColor ForegroundColor;
	}
}
