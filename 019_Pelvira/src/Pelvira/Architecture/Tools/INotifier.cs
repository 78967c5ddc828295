namespace Pelvira.Architecture.Tools
{
	/// <summary> Обозначает интерфейс оповещателя </summary>
	internal interface INotifier
	{
		/// <summary> Делает оповещение о сообщении </summary>
		void Notify(string message);
	}
}
