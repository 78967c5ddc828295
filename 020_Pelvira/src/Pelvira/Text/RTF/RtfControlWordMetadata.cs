namespace Pelvira.Text.Rtf
{
	/// <summary>
	/// Represents metadata of a specific RTF control word.
	/// </summary>
	public class RtfControlWordMetadata
	{
		/// <summary>
		/// Shared by all table entries; subclasses add type-specific data such as replacement text.
		/// </summary>
		private RtfControlWordType _controlWordType;

		/// <summary>
		/// Initializes a new instance of the <see cref="RtfControlWordMetadata"/> class.
		/// </summary>
		/// <param name="controlWordType">The type of control word.</param>
		public RtfControlWordMetadata(RtfControlWordType controlWordType)
		{
			_controlWordType = controlWordType;
		}

		/// <summary>
		/// Gets the type of control word.
		/// </summary>
		public RtfControlWordType ControlWordType
		{
			get { return _controlWordType; }
		}
	}
}
