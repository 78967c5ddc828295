namespace LorreVan.Internal
{
	/// <summary>
	/// Отмечает предстоящие задачи.
	/// </summary>
	internal static class ToDoManager
	{
		/// <summary>
		/// Отмечает место, где задача еще не решена. Ничего не выполняет.
		/// </summary>
		public static void Warning()
		{
			// This is intentionally empty; calls only mark places in the code.
			return;
		}
	}
}
