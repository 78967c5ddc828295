namespace Pelvira.GanttChart
{
	/// <summary>
	/// Тип длительности работ в диаграмме
	/// </summary>
	public enum McNetGanttJobDurationType
	{
		/// <summary>
		/// In seconds for new calendar
		/// </summary>
		AstroSecond,
		
		/// <summary>
		/// In minutes for new calendar
		/// </summary>
		AstroMinute,
		
		/// <summary>
		/// In hours for new calendar
		/// </summary>
		AstroHour,
		
		/// <summary>
		/// In days for new calendar
		/// </summary>
		AstroDay,
		
		/// <summary>
		/// In full weeks
		/// </summary>
		AstroWeek,
		
		/// <summary>
		/// In seconds in Mc scale
		/// </summary>
		NormaSecond,
		/// <summary>
		/// In minutes in Mc scale
		/// </summary>
		NormaMinute,
		/// <summary>
		/// In hours in Mc scale
		/// </summary>
		NormaHour,
		/// <summary>
		/// In days in Mc scale 
		/// </summary>
		NormaDay,
		/// <summary>
		/// In weeks in Mc scale 
		/// </summary>
		NormaWeek,
		/// <summary>
		/// In months in Mc scale 
		/// </summary>
		NormaMonth,
		/// <summary>
		/// In quarters in Mc scale 
		/// </summary>
		NormaQuarter,
		/// <summary>
		/// In years in Mc scale
		/// </summary>
		NormaYear,
		/// <summary>
		/// No unit given (the chart control's result when a duration is not read)
		/// </summary>
		Unset
	}
}
