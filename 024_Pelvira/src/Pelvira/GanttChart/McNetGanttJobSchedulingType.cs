namespace Pelvira.GanttChart
{
	/// <summary>
	/// Начинается ли работа автоматически или нужно её зафиксировать вручную
	/// </summary>
	public enum McNetGanttJobSchedulingType
	{
		/// <summary>
		/// Auto is 0 and therefore the default.
		/// </summary>
		Auto,
		Manual
	}
}
