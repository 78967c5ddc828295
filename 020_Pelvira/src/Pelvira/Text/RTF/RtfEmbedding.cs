namespace Pelvira.Text.Rtf
{
	/// <summary>
	/// 埋め込みオブジェクトの種類を表現する列挙型.
	/// </summary>
	public enum RtfEmbeddingType
	{
		/// <summary>
		/// <see cref="RtfEmbeddedHyperlink"/>クラスを表す.
		/// </summary>
		Hyperlink,
		/// <summary>
		/// <see cref="RtfEmbeddedObject"/>クラスを表す.
		/// </summary>
		Object,
		/// <summary>
		/// <see cref="RtfEmbeddedReference"/>クラスを表す.
		/// </summary>
		Reference,
		/// <summary>
		/// <see cref="RtfEmbeddedReferenceTemplate"/>クラスを表す.
		/// </summary>
		ReferenceTemplate,
		/// <summary>
		/// <see cref="RtfEmbeddedSpecPositionReference"/>クラスを表す.
		/// </summary>
		SpecPositionReference
	}

	/// <summary>
	/// RTFテキストに埋め込まれるオブジェクトを表す基底クラス.
	/// </summary>
	public abstract class RtfEmbedding
	{
		/// <summary>
		/// Subclasses report their kind through Type, so callers can switch without type tests.
		/// </summary>
		protected RtfEmbedding()
		{

		}



		/// <summary>
		/// 埋め込みオブジェクトの種類を取得する.
		/// </summary>
		public abstract RtfEmbeddingType Type { get; }

		/// <summary>
		/// Value is shared by every embedding kind.
		/// </summary>
		public string Value { get; set; }
	}
}
