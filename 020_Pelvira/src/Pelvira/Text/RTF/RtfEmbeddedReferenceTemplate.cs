namespace Pelvira.Text.Rtf
{
	using System;

	/// <summary>
	/// テンプレートを表現するクラス.
	/// </summary>
	public sealed class RtfEmbeddedReferenceTemplate : RtfEmbedding
	{
		public Guid ClassId { get; set; }

		public Guid NodeId { get; set; }

		/// <summary>
		/// 式を取得または設定する.
		/// </summary>
		public string Formula { get; set; }


		/// <summary>
		///	プロパティ名を取得または設定する.
		/// </summary>
		public string PropertyName { get; set; }

		/// <summary>
		/// プロパティの種類を表す数値を取得または設定する.
		/// </summary>
		public int PropertyType { get; set; }

		/// <summary>
		/// Always ReferenceTemplate, matching this class in the enumeration.
		/// </summary>
		public override RtfEmbeddingType Type
		{
			get
			{
				return RtfEmbeddingType.ReferenceTemplate;
			}
		}
	}
}
