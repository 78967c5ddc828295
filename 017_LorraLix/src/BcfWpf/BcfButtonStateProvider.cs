namespace BcfWpf
{
/// <summary>
/// Класс предоставляет состояние доступности кнопок
/// </summary>
	public static class BcfButtonStateProvider
	{
		/// <summary>
		/// A single shared instance, so every window reads and changes the same button state.
		/// </summary>
		private static BcfButtonState m_buttonState = new BcfButtonState();

		public static BcfButtonState ButtonState
		{
			get { return m_buttonState; }
		}
	}
}
