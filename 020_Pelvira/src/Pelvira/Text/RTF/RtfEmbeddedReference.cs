/*
 * Embedding of type Reference with a numeric Id. RtfUtils.Concat drops the text inside it and
 * writes it as one embedding.
 */
namespace Pelvira.Text.Rtf
{
	/// <summary>
	/// 参照を表現するクラス.
	/// </summary>
	public sealed class RtfEmbeddedReference : RtfEmbedding
	{
		public RtfEmbeddedReference()
		{

		}



		/// <summary>
		/// 参照テーブルを使うテキストのグループID.
		/// </summary>
		public uint Id { get; set; }


		public override RtfEmbeddingType Type
		{
			get
			{
				return RtfEmbeddingType.Reference;
			}
		}
	}
}
