using System.Collections.Generic;
using Pelvira.AplicationServices;

namespace Pelvira.Architecture
{
	/// <summary>
	/// Сообщения не выводит, сначала складывает в список, а затем может вывести их все в другой канал.
	/// </summary>
	internal class CollectingNotifier : INotifier
	{
		/// <summary>
		/// Receives the collected messages when they are passed on.
		/// </summary>
		private readonly INotifier _targetNotifier;
		private readonly List<string> _messages = new List<string>();

		public CollectingNotifier(INotifier targetNotifier)
		{
			_targetNotifier = targetNotifier;
		}

		public bool AlsoNotifyTargetDuringCollecting { get; set; }

		#region INotifier Members

		public void Notify(string message)
		{
			// Messages are always kept, even when they are also forwarded at once.
			_messages.Add(message);
			if (AlsoNotifyTargetDuringCollecting)
			{
				_targetNotifier.Notify(message);
			}
		}

		public void NotifyTargetAboutCollectedNotifications()
		{
			// Does not clear the list, so calling it again repeats the messages unless
			// ResetCollectedMessages is called.
			foreach (var message in _messages)
			{
				_targetNotifier.Notify(message);
			}
		}

		public void ResetCollectedMessages()
		{
			_messages.Clear();
		}

		#endregion
	}
}
