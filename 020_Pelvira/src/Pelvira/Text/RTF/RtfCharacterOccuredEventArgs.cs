/*
 * Event data for one character read from RTF input, with its index; both values are set once in
 * the constructor and are read-only after that.
 */
namespace Pelvira.Text.Rtf
{
	using System;
	using Pelvira;

	public class RtfCharacterOccuredEventArgs : EventArgs
	{
		private readonly int _index;
		private readonly char _character;

		public RtfCharacterOccuredEventArgs(char character, int index)
		{
			_character = character;
			_index = index;
		}
		public int Index { get { return _index; } }
		public char Character { get { return _character; } }
	}
}
