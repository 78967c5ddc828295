/*
 * Embedding whose Type is always Hyperlink, adding a settable Address next to the inherited Value.
 */
namespace Pelvira.Text.Rtf
{
	/// <summary>
	/// オブジェクトへのリンクを表現するクラス.
	/// </summary>
	public sealed class RtfEmbeddedHyperlink : RtfEmbedding
	{
		public RtfEmbeddedHyperlink()
		{

		}



		public string Address { get; set; }


		public override RtfEmbeddingType Type
		{
			get
			{
				return RtfEmbeddingType.Hyperlink;
			}
		}
	}
}
