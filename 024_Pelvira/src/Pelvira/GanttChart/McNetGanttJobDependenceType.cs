namespace Pelvira.GanttChart
{
	/// <summary>
	/// Тип зависимости между работами
	/// </summary>
	/// <para>Типы дят начало в тексте, копируемом в MSProject
	/// </para>
	public enum McNetGanttJobDependenceType
	{
		/// <summary>
		/// Implicit values 0 to 3; FinishStart is 0 and the default.
		/// </summary>
		FinishStart,
		StartStart,
		FinishFinish,
		StartFinish
	}
}
