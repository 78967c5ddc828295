namespace Pelvira.GanttChart
{
	/// <summary>
	/// Действие над диаграммой при обновлении имеющихся работ списком новых работ
	/// </summary>
	public enum McNetGanttSetJobsAction
	{
		/// <summary>
		/// Reset is 0 and the default; the other actions follow in the order listed.
		/// </summary>
		Reset,
		Add,
		SelectionErase,
		SelectionMoveUp,
		SelectionMoveDown,
		SelectionMoveLeft,
		SelectionMoveRight,
		Expand,
		Collapse
	}
}
