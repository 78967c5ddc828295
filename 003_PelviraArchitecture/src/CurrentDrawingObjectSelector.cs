using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
	/// <summary>Работает только с объектом в текущем открытом документе.</summary>
	internal class CurrentDrawingObjectSelector : IObjectSelector
	{
		private static CurrentDrawingObjectSelector _Instance;

		#region IObjectSelector Members

		/// <summary>
		/// Помещает пользовательский объект в текущее выделение и, если указано, приближает к нему.
		/// </summary>
		/// <param name="someEntityId">Пользовательский объект для отображения.</param>
		public void SelectObject(McObjectId someEntityId)
		{
			// Replaces the whole current selection with this one object.
			McObjectManager.SelectionSet.SetSelection(new [] { someEntityId });
			// The view moves only when BringToView is true; it is false by default.
			if (BringToView)
			{
				McDocument.ActiveDocument.ActiveView.MakeObjectVisible(someEntityId);
			}
		}

		public bool BringToView { get; set; }

		#endregion

		public static CurrentDrawingObjectSelector Get()
		{
			// A single lazily created instance, with no locking.
			return _Instance ?? (_Instance = new CurrentDrawingObjectSelector());
		}
	}
}
