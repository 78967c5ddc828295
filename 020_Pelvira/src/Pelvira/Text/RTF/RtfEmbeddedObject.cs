namespace Pelvira.Text.Rtf
{
	using System;

	/// <summary>
	/// オブジェクトを表現するクラス.
	/// </summary>
	public sealed class RtfEmbeddedObject : RtfEmbedding
	{
		public Guid ClassId { get; set; }


		/// <summary>
		/// 16進数表現の文字列を取得、または設定する.
		/// </summary>
		public string EncodedStream { get; set; }


		/// <summary>
		/// 埋め込みオブジェクトをその周囲に描くかどうかを取得または設定する.
		/// </summary>
		/// <remarks>
		/// <see langword="true"/>の場合埋め込みオブジェクトの周囲を塗りつぶす。
		/// 塗りつぶしの色は<c>\cfN</c>の設定により決まる。<c>cf</c>が指定されない場合は色テーブルの1番目 (<c>\cf0</c> は <c>\cf1</c>と同じ) が使われる。
		/// </remarks>
		public bool Inscribed { get; set; }


		/// <summary>
		/// 埋め込みオブジェクトの前景色を取得または設定する.
		/// </summary>
		/// <remarks>
		/// 埋め込みオブジェクトを視覚化する際に色を反転させるかどうかを表す。
		/// <see langword="true"/>の場合、反転する。
		/// </remarks>
		public bool StyleOverridden { get; set; }


		/// <summary>
		/// 垂直方向のオブジェクトの配置を取得または設定する.
		/// </summary>
		public VerticalAlignment VerticalAlignment { get; set; }

		/// <summary>
		/// Always Object, matching this class in the enumeration.
		/// </summary>
		public override RtfEmbeddingType Type
		{
			get
			{
				return RtfEmbeddingType.Object;
			}
		}
	}
}
