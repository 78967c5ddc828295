namespace Pelvira.Text.Rtf
{
	using System;

	/// <summary>
	/// 施工情報の値を表現するクラス.
	/// </summary>
	public sealed class RtfEmbeddedSpecPositionReference : RtfEmbedding
	{
		/// <summary>
		/// 施工情報の文字郡に対して一意に振られたIDを取得する.
		/// </summary>
		public Guid SpecLeaderId { get; set; }


		/// <summary>
		/// 施工情報の数量に対して一意に振られたIDを取得する.
		/// </summary>
		public Guid SpecObjectId { get; set; }

		/// <summary>
		///	数量の検索結果から何番目の情報かを表現する数値を取得する.
		/// </summary>
		public int RecordId { get; set; }


		/// <summary>
		/// 検索結果に振られた番号を取得する.
		/// </summary>
		public string Position { get; set; }


		/// <summary>
		/// 検索結果のゾーン名を取得する.
		/// </summary>
		public string Zone { get; set; }


		/// <summary>
		/// Always SpecPositionReference, matching this class in the enumeration.
		/// </summary>
		public override RtfEmbeddingType Type
		{
			get
			{
				return RtfEmbeddingType.SpecPositionReference;
			}
		}
	}
}
